/*
 * Writes ECU channel data to text files whose paths and fixed lines all come from StringLookup.
 * ExportSettingsAndChannels writes two files from the realtime item list. The first is a table
 * with one slot per resolution, filled by FormatChannelEntry using the settings handler carried in
 * a ChannelMemoryHolder. The second pairs each item's sanitized upper-case label with its
 * resolution. ExportRealtimeChannels writes a third file with one line per ChoiceIndex slot. Each
 * writer opens with append set to false, so every call replaces the earlier file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using FenleLin.ECUCom;

public static class ConfigExporter
{
    public static void ExportSettingsAndChannels(ECUSettingsHandler settings, ECURealtimeDataHandler realtimeData)
    {
        ChannelMemoryHolder holder;
        // The struct local counts as definitely assigned only once its single field is set, which
        // is what lets it be passed by ref below.
        holder.ChannelConfigSettings = settings;

        using (StreamWriter writer = new StreamWriter(StringLookup.GetString(-766022109), false))
        {
            writer.WriteLine(StringLookup.GetString(-766021939));
            writer.WriteLine(StringLookup.GetString(-766021946));
            writer.WriteLine(StringLookup.GetString(-766021920));
            writer.WriteLine(StringLookup.GetString(-766021897));
            // The 2400 slots are pre-filled with the same lookup string FormatChannelEntry returns
            // for a 0.1 scale, so empty slots still produce a line. Each item's resolution, cast
            // to int, picks its slot and must lie in 0..2399 or the indexer throws. When items
            // share a resolution, only the last one stays.
            List<string> lines = Enumerable.ToList(Enumerable.Repeat(StringLookup.GetString(-766021823), 2400));
            foreach (EcuParameter item in realtimeData.RealtimeDataItemsList)
            {
                lines[(int)item.GetResolution()] = FormatChannelEntry(item, ref holder) + StringLookup.GetString(-766021778) + item.GetLabel();
            }

            for (int i = 0; i < 1700; i++)
            {
                writer.WriteLine(lines[i]);
            }

            // Slots 0..1699 and 1700..2399 are written in order with one lookup line between them.
            writer.WriteLine(StringLookup.GetString(-766021767));
            for (int i = 1700; i < 2400; i++)
            {
                writer.WriteLine(lines[i]);
            }

            writer.WriteLine(StringLookup.GetString(-766021886));
            writer.WriteLine(StringLookup.GetString(-766021857));
        }

        using (StreamWriter writer = new StreamWriter(StringLookup.GetString(-766021848), false))
        {
            writer.WriteLine(StringLookup.GetString(-766021939));
            writer.WriteLine(StringLookup.GetString(-766021838));
            writer.WriteLine(StringLookup.GetString(-766021920));
            foreach (EcuParameter item in realtimeData.RealtimeDataItemsList)
            {
                // For example, the three Replace calls turn "Air-Fuel Ratio" into
                // "Air_Fuel_Ratio". After the removal and regex steps, whose patterns come from
                // StringLookup, Trim drops leading and trailing underscores and ToUpperInvariant
                // upper-cases the name without regard to the current culture.
                string name = item.GetLabel().Replace(' ', '_').Replace('/', '_').Replace('-', '_');
                name = name.Replace(StringLookup.GetString(-766021677), string.Empty);
                name = Regex.Replace(name, StringLookup.GetString(-766021651), StringLookup.GetString(-766021639));
                name = name.Trim('_');
                name = name.ToUpperInvariant();
                writer.WriteLine(StringLookup.GetString(-766021647) + name + StringLookup.GetString(-766021745) + item.GetResolution().ToString());
            }

            writer.WriteLine(StringLookup.GetString(-766021857));
        }
    }

    public static void ExportSettingsOnly(ECUSettingsHandler settings, ECURealtimeDataHandler realtimeData)
    {
        SettingsMemoryHolder holder;
        holder.ConfigSettings = settings;
    }

    public static void ExportRealtimeChannels(ECURealtimeDataHandler realtimeData)
    {
        using (StreamWriter writer = new StreamWriter(StringLookup.GetString(-766021753), false))
        {
            int maxIndex = 0;
            foreach (EcuParameter item in realtimeData.RealtimeDataItemsList)
            {
                if (item.ChoiceIndex > maxIndex)
                {
                    maxIndex = item.ChoiceIndex;
                }
            }

            List<string> lines = Enumerable.ToList(Enumerable.Repeat(string.Empty, maxIndex + 1));
            foreach (EcuParameter item in realtimeData.RealtimeDataItemsList)
            {
                if (item.ChoiceIndex != -1)
                {
                    lines[item.ChoiceIndex] = item.GetResolution().ToString() + StringLookup.GetString(-766021728) + item.GetLabel();
                }
            }

            foreach (string value in lines)
            {
                writer.WriteLine(value);
            }
        }
    }

    /// <summary>
    /// Items with a source name get their settings entry's memory address, formatted through a
    /// lookup format string. Other items compare their scale factor by exact double equality
    /// against five values, so a computed value such as 0.1000000001 falls through to the final
    /// default.
    /// </summary>
    private static string FormatChannelEntry(EcuParameter item, ref ChannelMemoryHolder holder)
    {
        if (!string.IsNullOrEmpty(item.SourceName))
        {
            uint address = holder.ChannelConfigSettings[item.SourceName].ECUMemAddress;
            return string.Format(StringLookup.GetString(-766021700), address);
        }

        double scale = item.GetScaleFactor();
        if (scale == 10.0)
            return StringLookup.GetString(-766021526);
        if (scale == 1.0)
            return StringLookup.GetString(-766021513);
        if (scale == 0.1)
            return StringLookup.GetString(-766021823);
        if (scale == 0.01)
            return StringLookup.GetString(-766021613);
        if (scale == 0.001)
            return StringLookup.GetString(-766021583);
        return StringLookup.GetString(-766021424);
    }

    private static string FormatSettingEntry(EcuParameter item, ref SettingsMemoryHolder holder)
    {
        if (!string.IsNullOrEmpty(item.SourceName))
        {
            uint address = holder.ConfigSettings[item.SourceName].ECUMemAddress;
            return string.Format(StringLookup.GetString(-766021397), address);
        }

        return StringLookup.GetString(-766021501);
    }

    [StructLayout(LayoutKind.Auto)]
    private struct ChannelMemoryHolder
    {
        public ECUSettingsHandler ChannelConfigSettings;
    }

    [StructLayout(LayoutKind.Auto)]
    private struct SettingsMemoryHolder
    {
        public ECUSettingsHandler ConfigSettings;
    }
}
