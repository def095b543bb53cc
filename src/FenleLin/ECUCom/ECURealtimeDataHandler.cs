using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml;
using FenleLin.Controls.LogPlotControl;

namespace FenleLin.ECUCom
{
    /// <summary>
    /// The live channels of the ECU: their definitions (the RealtimeItems section of the settings
    /// definitions file), groups, sorting and visibility, and the decoding of the realtime image the
    /// ECU sends (command 16: the whole image; command 18: the changes since the last read).
    /// </summary>
    public class ECURealtimeDataHandler
    {
        /// <summary>
        /// Channel indices the code names directly; they match the Index attributes of the
        /// RealtimeItems section.
        /// </summary>
        public enum RTDataItems
        {
            RPM = 61,
            MAP = 20,
            MAINTABLE_CLT = 18,
            MAINTABLE_IAT = 3,
            MAINTABLE_TPS_SLOPE = 4,
            RUNTIME = 69,
            CLOSEDB1_TARGET = 6,
            FPEDALPOSMAX = 7,
            ALPLMOD_TIME = 8
        }

        /// <summary>
        /// Order of groups and channels: RawData keeps the definition order, GroupSortByChannelName
        /// sorts by name, OUTPUT and Value by channel index.
        /// </summary>
        public enum ChannelGroupKind
        {
            RawData,
            GroupSortByChannelName,
            OUTPUT,
            Value
        }

        public enum SortMethod
        {
            SORTED = ChannelGroupKind.GroupSortByChannelName
        }

        private readonly SortedDictionary<int, EcuParameter> itemsByIndex = new SortedDictionary<int, EcuParameter>();
        private readonly Dictionary<string, EcuParameter> itemsByName = new Dictionary<string, EcuParameter>();
        private readonly Dictionary<int, ECUSetting.ControllerId> itemController = new Dictionary<int, ECUSetting.ControllerId>();
        private readonly List<int> groupOrder = new List<int>();
        private readonly Dictionary<int, string> groupNames = new Dictionary<int, string>();
        private readonly HashSet<int> devDataGroups = new HashSet<int>();
        private readonly HashSet<int> hiddenGroups = new HashSet<int>();

        /// <summary>
        /// The last whole image, which the differential reads are applied to.
        /// </summary>
        private byte[] lastImage;
        private bool itemAvailabilityUpdateQueued;

        /// <summary>
        /// All channels in definition order.
        /// </summary>
        public List<EcuParameter> RealtimeDataItemsList = new List<EcuParameter>();

        public int highestIndex = -1;

        /// <summary>
        /// Size in bytes of the realtime image the ECU sends.
        /// </summary>
        public ushort ECUMemAreaSizeGEN1;
        public ushort ECUMemAreaSizeGEN2;

        /// <summary>
        /// Size of the realtime image in 16-bit words.
        /// </summary>
        public int ECUMemAreaSize;

        /// <summary>
        /// Set while no whole image has been decoded; ECUConnection then reads the whole image
        /// instead of the changes.
        /// </summary>
        public bool DoFullECURead = true;

        public List<int> SpeedGroupList = new List<int>();
        public List<int> LambdaGroupList = new List<int>();
        public List<int> EGTGroupList = new List<int>();
        public List<int> BoostGroupList = new List<int>();
        public List<int> TPS1GroupList = new List<int>();
        public List<int> TPS2GroupList = new List<int>();
        public List<int> KnockGroupList = new List<int>();

        public event EventHandler UpdateEvent;
        public event EventHandler ConnectedEvent;
        public event EventHandler DisconnectedEvent;
        public event EventHandler ItemAvailabilityUpdateEvent;

        public EcuParameter this[string name]
        {
            get
            {
                EcuParameter item;
                if (!itemsByName.TryGetValue(name, out item))
                {
                    throw new KeyNotFoundException("Realtime item not defined: " + name);
                }
                return item;
            }
        }

        public EcuParameter this[int index]
        {
            get
            {
                // An unknown channel gives null: the axis and display code test for it.
                EcuParameter item;
                itemsByIndex.TryGetValue(index, out item);
                return item;
            }
        }

        public EcuParameter GetItemFromName(string name)
        {
            EcuParameter item;
            itemsByName.TryGetValue(name, out item);
            return item;
        }

        /// <summary>
        /// Reads the channel definitions from the settings definitions file.
        /// </summary>
        public void LoadItemsFromXMLFile()
        {
            LoadItemsFromXMLFile(ECUSettingsHandler.GetDefinitionsFilePath());
        }

        /// <summary>
        /// Reads the channel definitions from the RealtimeItems section of a definitions file.
        /// </summary>
        public void LoadItemsFromXMLFile(string fileName)
        {
            XmlDocument document = new XmlDocument();
            document.Load(fileName);
            XmlNode section = document.SelectSingleNode("//RealtimeItems");
            if (section != null)
            {
                LoadItemsFromXml(section);
            }
        }

        /// <summary>
        /// Reads the Group and Item elements of a RealtimeItems section. An Item names its channel
        /// (name), its index, its byte offset in the realtime image (offset), its type (u8, u16, s16,
        /// u32, s32, wu16), scale, min, max, the unit template (unit), group, and optionally ecu (the
        /// controller it belongs to), ecuTypes, converter, labels, valueGroup, hidden, scaleLink (the
        /// setting that selects its scale) and mdashIndex (its place in the dash display's names).
        /// </summary>
        public void LoadItemsFromXml(XmlNode section)
        {
            foreach (XmlNode node in section.SelectNodes("Group"))
            {
                int id = ReadInt(node, "id", 0);
                if (!groupNames.ContainsKey(id))
                {
                    groupOrder.Add(id);
                }
                groupNames[id] = ReadString(node, "name", string.Empty);
                if (ReadString(node, "devData", "false").ToLowerInvariant() == "true")
                {
                    devDataGroups.Add(id);
                }
            }

            int imageSize = 0;
            foreach (XmlNode node in section.SelectNodes("Item"))
            {
                string name = ReadString(node, "name", string.Empty);
                int index = ReadInt(node, "index", highestIndex + 1);
                int offset = ReadInt(node, "offset", 0);
                string type = ReadString(node, "type", TableMemoryHandler.CurveDataType_u16);
                double scale = ReadDouble(node, "scale", 1);
                // Without min and max, the limits are the raw range of the type times the scale.
                ECUSetting.SettingType range = type == TableMemoryHandler.CurveDataType_s16 ? ECUSetting.SettingType.Int16 : type == TableMemoryHandler.CurveDataType_Square ? ECUSetting.SettingType.Byte
                    : type == TableMemoryHandler.CurveDataType_u32 ? ECUSetting.SettingType.UInt32 : type == TableMemoryHandler.CurveDataType_s32 ? ECUSetting.SettingType.Int32 : ECUSetting.SettingType.UInt16;
                EcuParameter item = new EcuParameter(
                    type,
                    (ushort)index,
                    name,
                    ReadString(node, "unit", string.Empty),
                    ReadDouble(node, "min", ECUSetting.GetMinValueFromSettingType(range) * scale),
                    ReadDouble(node, "max", ECUSetting.GetMaxValueFromSettingType(range) * scale),
                    scale,
                    (ushort)ReadInt(node, "resolution", 0),
                    offset,
                    ReadString(node, "hidden", "false").ToLowerInvariant() == "true",
                    ReadString(node, "labels", string.Empty),
                    ReadString(node, "converter", string.Empty),
                    -1,
                    string.Empty,
                    string.Empty,
                    false);
                item.SetEcuType((ECUSettingsHandler.ECUTypes)Enum.Parse(typeof(ECUSettingsHandler.ECUTypes), ReadString(node, "ecuTypes", ECUSettingsHandler.ECUTypes.ALL.ToString())));
                item.HasChanged = false;

                RealtimeDataItemsList.Add(item);
                itemsByIndex[index] = item;
                itemsByName[name] = item;
                item.Group = ReadInt(node, "group", 0);
                item.ScaleLinkSettingName = ReadString(node, "scaleLink", string.Empty);
                item.MDashNameItemIndex = ReadInt(node, "mdashIndex", 0);
                itemController[index] = (ECUSetting.ControllerId)Enum.Parse(typeof(ECUSetting.ControllerId), ReadString(node, "ecu", ECUSetting.ControllerId.MAINECU.ToString()), true);
                highestIndex = Math.Max(highestIndex, index);
                imageSize = Math.Max(imageSize, offset + item.GetDataLength());

                switch (ReadString(node, "valueGroup", string.Empty))
                {
                    case "Speed": SpeedGroupList.Add(index); break;
                    case "Lambda": LambdaGroupList.Add(index); break;
                    case "EGT": EGTGroupList.Add(index); break;
                    case "Boost": BoostGroupList.Add(index); break;
                    case "TPS1": TPS1GroupList.Add(index); break;
                    case "TPS2": TPS2GroupList.Add(index); break;
                    case "Knock": KnockGroupList.Add(index); break;
                }
            }

            imageSize = (imageSize + 1) / 2 * 2;
            ECUMemAreaSizeGEN1 = (ushort)ReadInt(section, "sizeGen1", imageSize);
            ECUMemAreaSizeGEN2 = (ushort)ReadInt(section, "sizeGen2", imageSize);
            ECUMemAreaSize = Math.Max(ECUMemAreaSizeGEN1, ECUMemAreaSizeGEN2) / 2;
        }

        private static string ReadString(XmlNode node, string name, string defaultValue)
        {
            XmlAttribute attribute = node.Attributes?[name];
            return attribute == null ? defaultValue : attribute.Value;
        }

        private static int ReadInt(XmlNode node, string name, int defaultValue)
        {
            XmlAttribute attribute = node.Attributes?[name];
            return attribute == null ? defaultValue : int.Parse(attribute.Value, CultureInfo.InvariantCulture);
        }

        private static double ReadDouble(XmlNode node, string name, double defaultValue)
        {
            XmlAttribute attribute = node.Attributes?[name];
            return attribute == null ? defaultValue : double.Parse(attribute.Value, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Decodes every channel from a whole realtime image, each at its byte offset.
        /// </summary>
        public void LoadValuesFromDataBuffer(ref byte[] buffer, double timestamp)
        {
            if (lastImage == null || lastImage.Length != buffer.Length)
            {
                lastImage = new byte[buffer.Length];
            }
            Array.Copy(buffer, lastImage, buffer.Length);
            foreach (EcuParameter item in RealtimeDataItemsList)
            {
                item.ShiftHistory();
                item.ReadFromBuffer(ref buffer, item.GetOffset(), item.GetScaleFactor());
                item.CopyLatestSample();
                item.LastUpdatedTimestamp = timestamp;
            }
            SendQuedItemAvailabilityUpdateEvent();
        }

        /// <summary>
        /// Applies the changes since the last read to the last whole image and decodes it. The
        /// changes are records of four bytes: the byte offset of a changed 16-bit word and its new
        /// value, both little-endian. Without a whole image to apply them to, the next read is made
        /// a whole one.
        /// </summary>
        public void LoadValuesFromDifferentrialDataBuffer(ref byte[] buffer, double timestamp)
        {
            if (lastImage == null)
            {
                DoFullECURead = true;
                return;
            }
            byte[] image = new byte[lastImage.Length];
            Array.Copy(lastImage, image, image.Length);
            for (int i = 0; i + 4 <= buffer.Length; i += 4)
            {
                int offset = BitConverter.ToUInt16(buffer, i);
                if (offset + 2 > image.Length)
                {
                    DoFullECURead = true;
                    return;
                }
                image[offset] = buffer[i + 2];
                image[offset + 1] = buffer[i + 3];
            }
            LoadValuesFromDataBuffer(ref image, timestamp);
        }

        public List<int> GetAllItemsIndexList()
        {
            return itemsByIndex.Keys.ToList();
        }

        public List<int> GetGroupList(SortMethod sortMethod)
        {
            return GetGroupList((ChannelGroupKind)sortMethod);
        }

        public List<int> GetGroupList(ChannelGroupKind kind)
        {
            switch (kind)
            {
                case ChannelGroupKind.GroupSortByChannelName:
                    return groupOrder.OrderBy(group => GetGroupName(group), StringComparer.CurrentCultureIgnoreCase).ToList();
                case ChannelGroupKind.OUTPUT:
                case ChannelGroupKind.Value:
                    return groupOrder.OrderBy(group => group).ToList();
                default:
                    return new List<int>(groupOrder);
            }
        }

        public string GetGroupName(int group)
        {
            string name;
            return groupNames.TryGetValue(group, out name) ? name : string.Empty;
        }

        public bool GetGroupIsDevData(int group)
        {
            return devDataGroups.Contains(group);
        }

        public void SetGroupHide(int group, bool hide)
        {
            if (hide)
            {
                hiddenGroups.Add(group);
            }
            else
            {
                hiddenGroups.Remove(group);
            }
        }

        /// <summary>
        /// The channels of a group. Hidden channels, and all channels of a hidden group, are left out
        /// unless includeHidden is set.
        /// </summary>
        public List<int> GetGroupMatchItemsIndexList(int group, bool includeHidden, SortMethod sortMethod)
        {
            return GetGroupMatchItemsIndexList(group, includeHidden, (ChannelGroupKind)sortMethod);
        }

        public List<int> GetGroupMatchItemsIndexList(int group, bool includeHidden, ChannelGroupKind kind)
        {
            if (!includeHidden && hiddenGroups.Contains(group))
            {
                return new List<int>();
            }
            IEnumerable<EcuParameter> items = RealtimeDataItemsList.Where(item => item.Group == group && (includeHidden || item.IsEnabled()));
            switch (kind)
            {
                case ChannelGroupKind.GroupSortByChannelName:
                    items = items.OrderBy(item => item.GetFullLabel(), StringComparer.CurrentCultureIgnoreCase);
                    break;
                case ChannelGroupKind.OUTPUT:
                case ChannelGroupKind.Value:
                    items = items.OrderBy(item => item.GetId());
                    break;
            }
            return items.Select(item => (int)item.GetId()).ToList();
        }

        public bool isItemAvailibleInECU(ECUSetting.ControllerId controller, int group, int dataIndex)
        {
            ECUSetting.ControllerId itemOwner;
            if (!itemController.TryGetValue(dataIndex, out itemOwner) || itemsByIndex[dataIndex].Group != group)
            {
                return false;
            }
            return controller == ECUSetting.ControllerId.ANY || itemOwner == controller;
        }

        /// <summary>
        /// Marks each channel present or absent for the ECU type the settings describe.
        /// </summary>
        public void SetVisibilityForEcuType(ECUSettingsHandler settingsHandler)
        {
            foreach (EcuParameter item in RealtimeDataItemsList)
            {
                item.SetIsPresent(item.GetEcuType().HasFlag(settingsHandler.ECUType));
            }
            QueSendItemAvailabilityUpdateEvent();
        }

        /// <summary>
        /// Drops the entries whose channel is not defined.
        /// </summary>
        public void RemoveInvalidItemsFromList(List<RTValueDisplay> list)
        {
            list.RemoveAll(entry => entry.HasChannel() && !itemsByIndex.ContainsKey(entry.Channel));
        }

        public void SendUpdateEvent()
        {
            UpdateEvent?.Invoke(this, EventArgs.Empty);
        }

        public void SendConnectedEvent()
        {
            DoFullECURead = true;
            ConnectedEvent?.Invoke(this, EventArgs.Empty);
        }

        public void SendDisconnectedEvent()
        {
            foreach (EcuParameter item in RealtimeDataItemsList)
            {
                item.MarkInvalid();
            }
            DisconnectedEvent?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Queues the availability event; it is sent when the next realtime image is decoded, or by
        /// SendQuedItemAvailabilityUpdateEvent.
        /// </summary>
        public void QueSendItemAvailabilityUpdateEvent()
        {
            itemAvailabilityUpdateQueued = true;
        }

        public void SendQuedItemAvailabilityUpdateEvent()
        {
            if (!itemAvailabilityUpdateQueued)
            {
                return;
            }
            itemAvailabilityUpdateQueued = false;
            ItemAvailabilityUpdateEvent?.Invoke(this, EventArgs.Empty);
        }
    }

    /// <summary>
    /// The names of the value types a realtime channel is defined with (the Type attribute).
    /// </summary>
    public static class TableMemoryHandler
    {
        public const string CurveDataType_Square = "u8";
        public const string CurveDataType_u16 = "u16";
        public const string CurveDataType_s16 = "s16";
        public const string CurveDataType_u32 = "u32";
        public const string CurveDataType_s32 = "s32";
        public const string CurveDataType_Wu16 = "wu16";
    }
}
