/*
 * Keeps a list of ScaledValue channels and finds one by name or by id with a linear scan.
 * GetChannels returns the list itself, so the indexers see any channel a caller adds to it.
 */
using System;
using System.Collections.Generic;

public sealed class ChannelCollection
{
    private List<ScaledValue> channels = new List<ScaledValue>();

    public List<ScaledValue> GetChannels()
    {
        return this.channels;
    }

    public ScaledValue this[string name]
    {
        get
        {
            // Stays null when the list is empty or nothing matches.
            ScaledValue result = null;
            foreach (ScaledValue item in channels)
            {
                // Ordinal ignore-case, so "RPM" matches "rpm".
                if (item.GetName().Equals(name, StringComparison.OrdinalIgnoreCase))
                {
                    result = item;
                    // Stopping here returns the first of any duplicates.
                    break;
                }
            }

            return result;
        }
    }

    public ScaledValue this[int id]
    {
        get
        {
            ScaledValue result = null;
            foreach (ScaledValue item in channels)
            {
                if (item.GetId() == id)
                {
                    result = item;
                    break;
                }
            }

            return result;
        }
    }
}
