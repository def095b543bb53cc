// Stand-in for the ECU device: what it knows of its own memory, read at start from the same
// settings definitions file the program loads (Data/ECUDefinitions.xml; its top comment
// documents the format): where each setting lies in which image, and the realtime channels'
// layout (the RealtimeItems section).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;

namespace EcuStandIn
{
    public sealed class StandInDefinitions
    {
        public sealed class SettingPlace
        {
            public string Name;
            public bool OnPdm;
            public int Address;
            public int Size;
        }

        public sealed class Channel
        {
            public string Name;
            public int Offset;
            public string Type;
            public double Scale;
            public double Min;
            public double Max;
        }

        public readonly List<SettingPlace> Settings = new List<SettingPlace>();
        public readonly List<Channel> Channels = new List<Channel>();

        /// <summary>Bytes of the realtime image a Gen1 unit sends (sizeGen1, else the end of the last channel, even).</summary>
        public int RealtimeSize;

        public static StandInDefinitions Load(string path)
        {
            StandInDefinitions definitions = new StandInDefinitions();
            XmlDocument document = new XmlDocument();
            document.Load(path);
            foreach (XmlElement element in document.SelectNodes("//Settings/Setting[not(@legacy='true')]"))
            {
                string ecu = Text(element, "ecu", "MAINECU");
                definitions.Settings.Add(new SettingPlace
                {
                    Name = element.GetAttribute("name"),
                    OnPdm = ecu.StartsWith("Pdm", StringComparison.OrdinalIgnoreCase),
                    Address = (int)Number(element, "addr", 0),
                    Size = SizeOf(element.GetAttribute("type"), (int)Number(element, "sizeX", 1), (int)Number(element, "sizeY", 1)),
                });
            }
            int end = 0;
            XmlElement realtime = document.SelectSingleNode("//RealtimeItems") as XmlElement;
            if (realtime != null)
            {
                foreach (XmlElement element in realtime.SelectNodes("Item"))
                {
                    Channel channel = new Channel
                    {
                        Name = element.GetAttribute("name"),
                        Offset = (int)Number(element, "offset", 0),
                        Type = Text(element, "type", "u16"),
                        Scale = Number(element, "scale", 1),
                        Min = Number(element, "min", 0),
                        Max = Number(element, "max", 65535),
                    };
                    definitions.Channels.Add(channel);
                    end = Math.Max(end, channel.Offset + LengthOf(channel.Type));
                }
                definitions.RealtimeSize = (int)Number(realtime, "sizeGen1", (end + 1) / 2 * 2);
            }
            return definitions;
        }

        /// <summary>Bytes a setting takes, as the program's ECUSetting counts them.</summary>
        private static int SizeOf(string type, int sizeX, int sizeY)
        {
            switch (type)
            {
                case "Byte": return 1;
                case "UInt16": case "Int16": return 2;
                case "UInt32": case "Int32": return 4;
                case "String": return sizeX;
                case "List": return sizeX * 2;
                case "Table": return sizeX * sizeY * 2;
                case "DynamicTable": return 21;
                case "UserScript": return 64;
                case "MiniScript": return 16;
                default: return 0;
            }
        }

        public static int LengthOf(string channelType)
        {
            switch (channelType)
            {
                case "u8": return 1;
                case "u32": case "s32": return 4;
                default: return 2;
            }
        }

        private static string Text(XmlElement element, string name, string otherwise)
        {
            return element.HasAttribute(name) ? element.GetAttribute(name) : otherwise;
        }

        private static double Number(XmlElement element, string name, double otherwise)
        {
            return element.HasAttribute(name) ? double.Parse(element.GetAttribute(name), CultureInfo.InvariantCulture) : otherwise;
        }
    }
}
