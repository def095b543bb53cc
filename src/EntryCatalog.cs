/*
 * Builds a fixed catalog of descriptor entries from strings resolved through
 * StringLookup.GetString, and carries the target range and position for a selection event.
 * GetAllEntries makes a fresh list each call. It holds one Keyword entry per base key, followed by
 * the mode, function and macro entries from three static lists. LookupLabel maps five keys to
 * their paired strings and returns null for any other key. The five keys in LookupLabel use the
 * same lookup ids as the five macro entries in FlagEntries, so the two must be changed together.
 */
using System;
using System.Collections.Generic;


public static class EntryCatalog
{
    /// <summary>
    /// Tests the key against five lookup strings in a fixed order, and the first match decides the
    /// result. The == operator on strings is an ordinal, case-sensitive comparison. A null key
    /// therefore matches a branch only if that branch's lookup string is itself null.
    /// </summary>
    public static string LookupLabel(string key)
    {
        string result;
        // For example, a key equal to the string for id -766032139 returns the string for
        // -766034100, and the later branches are never evaluated.
        if (key == StringLookup.GetString(-766032139))
        {
            result = StringLookup.GetString(-766034100);
        }
        else
        {
            if (key == StringLookup.GetString(-766034049))
            {
                result = StringLookup.GetString(-766034126);
            }
            else
            {
                if (key == StringLookup.GetString(-766290639))
                {
                    result = StringLookup.GetString(-766050199);
                }
                else
                {
                    if (key == StringLookup.GetString(-766032249))
                    {
                        result = StringLookup.GetString(-766290555);
                    }
                    else
                    {
                        if (key == StringLookup.GetString(-766048011))
                        {
                            result = StringLookup.GetString(-766290524);
                        }
                        else
                        {
                            // Any key outside the five known ones falls through to here, so
                            // callers must be ready for a null result.
                            result = null;
                        }
                    }
                }
            }
        }
        return result;
    }

    /// <summary>
    /// Builds a new list on every call, in a fixed order: base keywords, then modes, then
    /// functions, then macros. With the current tables that is 10 + 5 + 23 + 5 = 43 entries. The
    /// static lists are copied into the result, not handed out, so callers can add to or remove
    /// from the returned list without changing the catalog.
    /// </summary>
    public static List<ChannelDescriptor> GetAllEntries()
    {
        List<ChannelDescriptor> list = new List<ChannelDescriptor>();
        foreach (string key in EntryCatalog.BaseKeys)
        {
            // The second argument is a shared prefix string followed by the key itself. Keyword
            // entries get no fourth argument.
            list.Add(new ChannelDescriptor(key, StringLookup.GetString(-766290360) + key, EntryKind.Keyword, null));
        }
        // The AddRange order sets the order of entries in the returned list, so anything that
        // relies on entry positions depends on this sequence.
        list.AddRange(EntryCatalog.ModeEntries);
        list.AddRange(EntryCatalog.TypeEntries);
        list.AddRange(EntryCatalog.FlagEntries);
        return list;
    }

    /// <summary>
    /// There are ten base keys. The ids -766032139 and -766032249 also appear in FlagEntries, so
    /// the combined list from GetAllEntries can hold those keys twice, once as Keyword and once as
    /// Macro.
    /// </summary>
    public static readonly string[] BaseKeys = new string[]
    {
            StringLookup.GetString(-766032139),
            StringLookup.GetString(-766032038),
            StringLookup.GetString(-766032322),
            StringLookup.GetString(-766032349),
            StringLookup.GetString(-766032181),
            StringLookup.GetString(-766032249),
            StringLookup.GetString(-766032051),
            StringLookup.GetString(-766032380),
            StringLookup.GetString(-766032217),
            StringLookup.GetString(-766032211)
    };

    /// <summary>
    /// These are the five Mode entries, each with a key and a second string and no fourth argument.
    /// </summary>
    public static readonly List<ChannelDescriptor> ModeEntries = new List<ChannelDescriptor>
    {
            new ChannelDescriptor(StringLookup.GetString(-766018744), StringLookup.GetString(-766292280), EntryKind.Mode, null),
            new ChannelDescriptor(StringLookup.GetString(-766018752), StringLookup.GetString(-766292254), EntryKind.Mode, null),
            new ChannelDescriptor(StringLookup.GetString(-766088676), StringLookup.GetString(-766292324), EntryKind.Mode, null),
            new ChannelDescriptor(StringLookup.GetString(-766280023), StringLookup.GetString(-766292298), EntryKind.Mode, null),
            new ChannelDescriptor(StringLookup.GetString(-766280031), StringLookup.GetString(-766292128), EntryKind.Mode, null)
    };

    /// <summary>
    /// These 23 Function entries are the only ones in the catalog that pass a non-null fourth
    /// argument to ChannelDescriptor.
    /// </summary>
    public static readonly List<ChannelDescriptor> TypeEntries = new List<ChannelDescriptor>
    {
            new ChannelDescriptor(StringLookup.GetString(-766294912), StringLookup.GetString(-766292198), EntryKind.Function, StringLookup.GetString(-766292168)),
            new ChannelDescriptor(StringLookup.GetString(-766294886), StringLookup.GetString(-766292171), EntryKind.Function, StringLookup.GetString(-766291992)),
            new ChannelDescriptor(StringLookup.GetString(-766294892), StringLookup.GetString(-766291995), EntryKind.Function, StringLookup.GetString(-766292070)),
            new ChannelDescriptor(StringLookup.GetString(-766294866), StringLookup.GetString(-766292073), EntryKind.Function, StringLookup.GetString(-766291891)),
            new ChannelDescriptor(StringLookup.GetString(-766294856), StringLookup.GetString(-766291878), EntryKind.Function, StringLookup.GetString(-766291931)),
            new ChannelDescriptor(StringLookup.GetString(-766294861), StringLookup.GetString(-766291917), EntryKind.Function, StringLookup.GetString(-766291734)),
            new ChannelDescriptor(StringLookup.GetString(-766294707), StringLookup.GetString(-766291737), EntryKind.Function, StringLookup.GetString(-766291640)),
            new ChannelDescriptor(StringLookup.GetString(-766294713), StringLookup.GetString(-766291643), EntryKind.Function, StringLookup.GetString(-766291588)),
            new ChannelDescriptor(StringLookup.GetString(-766294701), StringLookup.GetString(-766291701), EntryKind.Function, StringLookup.GetString(-766291665)),
            new ChannelDescriptor(StringLookup.GetString(-766294674), StringLookup.GetString(-766291651), EntryKind.Function, StringLookup.GetString(-766291497)),
            new ChannelDescriptor(StringLookup.GetString(-766294662), StringLookup.GetString(-766291482), EntryKind.Function, StringLookup.GetString(-766291557)),
            new ChannelDescriptor(StringLookup.GetString(-766294667), StringLookup.GetString(-766291543), EntryKind.Function, StringLookup.GetString(-766291377)),
            new ChannelDescriptor(StringLookup.GetString(-766294783), StringLookup.GetString(-766291362), EntryKind.Function, StringLookup.GetString(-766291338)),
            new ChannelDescriptor(StringLookup.GetString(-766294757), StringLookup.GetString(-766291450), EntryKind.Function, StringLookup.GetString(-766291394)),
            new ChannelDescriptor(StringLookup.GetString(-766294763), StringLookup.GetString(-766291250), EntryKind.Function, StringLookup.GetString(-766291228)),
            new ChannelDescriptor(StringLookup.GetString(-766294737), StringLookup.GetString(-766291212), EntryKind.Function, StringLookup.GetString(-766291295)),
            new ChannelDescriptor(StringLookup.GetString(-766294725), StringLookup.GetString(-766291128), EntryKind.Function, StringLookup.GetString(-766291101)),
            new ChannelDescriptor(StringLookup.GetString(-766294730), StringLookup.GetString(-766291081), EntryKind.Function, StringLookup.GetString(-766290997)),
            new ChannelDescriptor(StringLookup.GetString(-766294592), StringLookup.GetString(-766290984), EntryKind.Function, StringLookup.GetString(-766291067)),
            new ChannelDescriptor(StringLookup.GetString(-766294566), StringLookup.GetString(-766291051), EntryKind.Function, StringLookup.GetString(-766290876)),
            new ChannelDescriptor(StringLookup.GetString(-766050317), StringLookup.GetString(-766290862), EntryKind.Function, StringLookup.GetString(-766290725)),
            new ChannelDescriptor(StringLookup.GetString(-766294558), StringLookup.GetString(-766290698), EntryKind.Function, StringLookup.GetString(-766290613)),
            new ChannelDescriptor(StringLookup.GetString(-766294571), StringLookup.GetString(-766290597), EntryKind.Function, StringLookup.GetString(-766290648))
    };

    /// <summary>
    /// The keys here use exactly the five ids that LookupLabel tests, in the same order. Adding or
    /// removing an entry here without matching LookupLabel leaves a macro key with no label, or a
    /// label with no entry.
    /// </summary>
    public static readonly List<ChannelDescriptor> FlagEntries = new List<ChannelDescriptor>
    {
            new ChannelDescriptor(StringLookup.GetString(-766032139), StringLookup.GetString(-766034297), EntryKind.Macro, null),
            new ChannelDescriptor(StringLookup.GetString(-766034049), StringLookup.GetString(-766034167), EntryKind.Macro, null),
            new ChannelDescriptor(StringLookup.GetString(-766290639), StringLookup.GetString(-766290482), EntryKind.Macro, null),
            new ChannelDescriptor(StringLookup.GetString(-766032249), StringLookup.GetString(-766290455), EntryKind.Macro, null),
            new ChannelDescriptor(StringLookup.GetString(-766048011), StringLookup.GetString(-766290446), EntryKind.Macro, null)
    };
}
/// <summary>
/// Event data for a selection, holding a CellRange and an int position. Both can be changed after
/// construction through their setters, so a handler can rewrite them.
/// </summary>
public sealed class SelectionEventArgs : EventArgs
{
    private CellRange target;

    /// <summary>
    /// The position is not set by the constructor, so it stays 0 until SetPosition is called.
    /// </summary>
    private int position;

    /// <summary>
    /// Stores the range through SetTarget. The range is kept as passed, with no null check.
    /// </summary>
    public SelectionEventArgs(CellRange range)
    {
        this.SetTarget(range);
    }

    public CellRange GetTarget()
    {
        return this.target;
    }

    public void SetTarget(CellRange range)
    {
        this.target = range;
    }

    public int GetPosition()
    {
        return this.position;
    }

    /// <summary>
    /// Any int is accepted here, including negative values; no range is enforced.
    /// </summary>
    public void SetPosition(int value)
    {
        this.position = value;
    }
}
