using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Xml;

namespace FenleLin.ECUCom
{
    /// <summary>
    /// Holds every ECUSetting by name, found whatever its case. The definitions (type, address,
    /// size, scale, limits) come from Data/ECUDefinitions.xml; values come from tune files, XML
    /// strings and the memory images of the ECU and its PDMs.
    /// </summary>
    public class ECUSettingsHandler
    {
        /// <summary>
        /// ALL (0x3FF) is the OR of the ten bits 0x001..0x200, so a new type needs ALL widened to
        /// include it.
        /// </summary>
        [Flags]
        public enum ECUTypes
        {
            V1 = 0x001,
            PRO = 0x002,
            STREET = 0x004,
            RACE = 0x008,
            SPORT = 0x010,
            MINI = 0x020,
            MS3 = 0x040,
            GEN2_PRO = 0x080,
            GEN2_RACE = 0x100,
            GEN2_SPORT = 0x200,
            ALL = 0x3FF
        }

        /// <summary>
        /// Values of the "HaveCAN PDM1" setting.
        /// </summary>
        public enum HaveCan
        {
            NONE = 0,
            PDM1 = 1,
            PDM1WRONGWAY = 2
        }

        /// <summary>
        /// What is known of the connected unit (or of the unit a loaded tune came from).
        /// </summary>
        public class ECUVersion
        {
            public Version fwVersion = new Version(0, 0);
            public Version fwVersionNoBuild = new Version(0, 0);
            public int hwRevision;
            public string hwSerial = string.Empty;
            public int fwFeatureBits;
            public uint fwChecksum;
            public uint memCardUsableBlocks;
            public int bootloaderVersion;
            public string hwUniqueID = string.Empty;
            public uint serialNumberChecksum;
            public bool hasKeysSet;
            public int flashSectors;

            public override string ToString()
            {
                return fwVersion.ToString();
            }
        }

        public const string TuneFileExtension = ".FenleLin-save";
        private const string RootElementName = "FenleLinSettings";

        // Info of the main ECU, written into log files by LogFileWriterXML.
        public static string EcuSerial = string.Empty;
        public static string EcuHWVersion = string.Empty;
        public static string EcuFWVersion = string.Empty;

        public List<ECUSetting> SettingsList = new List<ECUSetting>();
        /// <summary>
        /// Mirrors SettingsList, keyed without regard to case, so "rpm" finds "RPM". Every add or
        /// replace must update both.
        /// </summary>
        private Dictionary<string, ECUSetting> settingsByName = new Dictionary<string, ECUSetting>(StringComparer.OrdinalIgnoreCase);

        public ECURealtimeDataHandler RTDataHandler { get; set; }

        public DynamicECUMemoryHandler dynamicMemoryHandler;
        public DynamicECUMemoryHandler DynamicMemoryHandler { get { return this.dynamicMemoryHandler; } }

        public ECUSettingsHandler compareSettingsHandler;
        public bool compareSettingsHandlerValid;

        public bool IsLoading;
        public bool IsMainSettingsHandler;
        public bool IsOnline;

        public ECUVersion ecuVersion = new ECUVersion();
        public ECUVersion pdm1Version = new ECUVersion();
        public ECUVersion pdm2Version = new ECUVersion();
        /// <summary>
        /// Same object as pdm1Version, so a write through either is seen by both.
        /// </summary>
        public ECUVersion pdmVersion { get { return this.pdm1Version; } }
        public ECUTypes ECUType = ECUTypes.RACE;

        public Version loadedFileSoftwareVersion = new Version(0, 0);
        public Version loadedFileFWVersion = new Version(0, 0);
        public string loadedFileEditTime = string.Empty;
        /// <summary>
        /// The software version written into saved files. When null, the program's version is
        /// written.
        /// </summary>
        public Version saveAsFileSoftwareVersion;

        private string undoStateXml;
        private string defaultSettingsXml;

        public event EventHandler LoadingCompleted;
        public event EventHandler VersionUpdated;

        public ECUSettingsHandler()
        {
            this.dynamicMemoryHandler = new DynamicECUMemoryHandler(this);
        }

        public ECUSetting this[string name]
        {
            get
            {
                ECUSetting setting;
                if (this.settingsByName.TryGetValue(name, out setting)) return setting;
                throw new KeyNotFoundException("No setting named \"" + name + "\"");
            }
        }

        public int GetItemCount()
        {
            return this.SettingsList.Count;
        }

        //-----------------------------------------------------------------------------------------------
        // ECU type

        public bool isGEN2 { get { return (this.ECUType & (ECUTypes.GEN2_PRO | ECUTypes.GEN2_RACE | ECUTypes.GEN2_SPORT)) != 0; } }
        /// <summary>
        /// These tests need ECUType to equal one flag exactly; a combined value such as ALL makes
        /// all of them false. isGEN2 instead tests the three GEN2 bits.
        /// </summary>
        public bool isV1 { get { return this.ECUType == ECUTypes.V1; } }
        public bool isPRO { get { return this.ECUType == ECUTypes.PRO; } }
        public bool isSTREET { get { return this.ECUType == ECUTypes.STREET; } }
        public bool isRACE { get { return this.ECUType == ECUTypes.RACE; } }
        public bool isSPORT { get { return this.ECUType == ECUTypes.SPORT; } }
        public bool isMINI { get { return this.ECUType == ECUTypes.MINI; } }
        public bool isMINIorSTREET { get { return this.isMINI || this.isSTREET; } }

        public string GetECUTypeString()
        {
            return this.ECUType.ToString().Replace('_', ' ');
        }

        /// <summary>
        /// The hardware level reported by the unit, in the order of the ECU type selector.
        /// </summary>
        private static readonly ECUTypes[] typesByHwLevel = { ECUTypes.V1, ECUTypes.PRO, ECUTypes.STREET, ECUTypes.RACE, ECUTypes.SPORT, ECUTypes.MINI, ECUTypes.GEN2_RACE, ECUTypes.GEN2_PRO, ECUTypes.GEN2_SPORT, ECUTypes.MS3 };

        //-----------------------------------------------------------------------------------------------
        // Versions

        public static Version MakeVersionFromECUVersionData(ushort fwVersion)
        {
            // Major is fixed at 1 and the firmware number becomes Minor. For example, 112 with
            // build 5 gives 1.112.5, and without a build gives 1.112.
            return new Version(1, fwVersion);
        }

        public static Version MakeVersionFromECUVersionData(ushort fwVersion, ushort build)
        {
            return new Version(1, fwVersion, build);
        }

        public void SetECUVersionData(ECUSetting.ControllerId ecuIndex, ECUConnection.ECUVersionStruct version)
        {
            this.SetEcuVersion(ecuIndex, version);
        }

        public void SetEcuVersion(ECUSetting.ControllerId ecuIndex, ECUConnection.ECUVersionStruct version)
        {
            ECUVersion target = this.ecuVersion;
            // Controllers other than the main ECU, Pdm1 and Pdm2 are ignored and nothing is
            // written.
            if (ecuIndex == ECUSetting.ControllerId.Pdm1) target = this.pdm1Version;
            else if (ecuIndex == ECUSetting.ControllerId.Pdm2) target = this.pdm2Version;
            else if (ecuIndex != ECUSetting.ControllerId.MAINECU) return;
            target.fwVersion = MakeVersionFromECUVersionData(version.fwVersion, version.build);
            // Kept without the build because Version compares a missing build as lower: 1.112 <
            // 1.112.5.
            target.fwVersionNoBuild = MakeVersionFromECUVersionData(version.fwVersion);
            target.hwRevision = version.hwVersion;
            target.hwSerial = AppUtilities.ToBase36String(version.serial, 0);
            target.fwChecksum = version.checksum;
            target.fwFeatureBits = version.specialFWBits;
            target.memCardUsableBlocks = version.memCardUsableBlocks;
            target.bootloaderVersion = version.bootloaderVersion;
            target.serialNumberChecksum = version.serialChecksum;
            target.hwUniqueID = version.FormatUniqueNumber();
            if (ecuIndex == ECUSetting.ControllerId.MAINECU)
            {
                // hwLevel indexes typesByHwLevel, whose order (GEN2_RACE before GEN2_PRO) differs
                // from the enum bits. A level past the table leaves ECUType as it was: RACE, or
                // the type from a loaded tune.
                if (version.hwLevel < typesByHwLevel.Length) { this.ECUType = typesByHwLevel[version.hwLevel]; }
                // Only the main ECU fills the static info written into log files.
                this.ExportEcuInfoValues(ecuIndex, version);
            }
        }

        public void ExportEcuInfoValues(ECUSetting.ControllerId ecuIndex, ECUConnection.ECUVersionStruct version)
        {
            if (ecuIndex != ECUSetting.ControllerId.MAINECU) return;
            EcuSerial = AppUtilities.ToBase36String(version.serial, 0);
            EcuHWVersion = version.hwVersion.ToString(CultureInfo.InvariantCulture);
            EcuFWVersion = MakeVersionFromECUVersionData(version.fwVersion, version.build).ToString();
        }

        public void SendVersionUpdatedEvent()
        {
            if (this.VersionUpdated != null) { this.VersionUpdated(this, EventArgs.Empty); }
        }

        /// <summary>
        /// Settings of the given controller that are newer than the given version.
        /// </summary>
        public int GetAddedSettingsCount(Version fromVersion, ECUSetting.ControllerId ecuIndex)
        {
            int count = 0;
            foreach (ECUSetting setting in this.SettingsList)
            {
                // A null newInVersion counts as present from the start. The comparison is strict:
                // a setting new in 1.110 counts from 1.109 but not from 1.110.
                if (setting.MatchesEcuIndex(ecuIndex) && setting.newInVersion != null && setting.newInVersion > fromVersion) count++;
            }
            return count;
        }

        //-----------------------------------------------------------------------------------------------
        // Definitions

        public static string GetDefinitionsFilePath()
        {
            return Path.Combine(Path.GetDirectoryName(typeof(ECUSettingsHandler).Assembly.Location), "Data", "ECUDefinitions.xml");
        }

        /// <summary>
        /// Creates every setting from the definitions file. Entries marked legacy="true" describe
        /// the layout of old (pre 1.109) tunes: they are loaded, in place of the entry of the same
        /// name, only when legacyItems is set.
        /// </summary>
        public void LoadItemsFromXMLFile(bool legacyItems = false)
        {
            XmlDocument doc = new XmlDocument();
            // The lists are cleared only after the file has loaded, so a missing or malformed
            // definitions file throws out of here and leaves the old settings in place.
            doc.Load(GetDefinitionsFilePath());

            this.SettingsList.Clear();
            this.settingsByName.Clear();

            XmlNode settingsNode = doc.DocumentElement.SelectSingleNode("Settings");
            foreach (XmlNode node in settingsNode.ChildNodes)
            {
                XmlElement element = node as XmlElement;
                if (element == null || element.Name != "Setting") continue;
                bool legacy = GetBoolAttribute(element, "legacy");
                // Because a non-legacy duplicate is skipped and a legacy one replaces, the legacy
                // entry wins whichever comes first in the file.
                if (legacy && !legacyItems) continue;

                ECUSetting setting = this.CreateSettingFromDefinition(element);
                ECUSetting existing;
                if (this.settingsByName.TryGetValue(setting.Name, out existing))
                {
                    if (!legacy) continue;
                    // Replaced at the same index, since list order is the order settings are saved
                    // and loaded from memory.
                    this.SettingsList[this.SettingsList.IndexOf(existing)] = setting;
                }
                else
                {
                    this.SettingsList.Add(setting);
                }
                // The dictionary is updated after the list branch so both point to the same
                // object.
                this.settingsByName[setting.Name] = setting;
            }

            // A setting whose scale follows another setting's value is updated now and whenever
            // that value changes.
            foreach (ECUSetting setting in this.SettingsList)
            {
                if (string.IsNullOrEmpty(setting.LinkedScaleSettingName)) continue;
                ECUSetting scaleSetting;
                if (!this.settingsByName.TryGetValue(setting.LinkedScaleSettingName, out scaleSetting)) continue;
                ECUSetting target = setting;
                scaleSetting.SettingChanged += delegate { target.SetScaleAndRangeFromScaleSettingValue(scaleSetting.ValueIntNoScaleNativeUnit); };
                // The event fires only on later changes, so the current scale is applied once
                // here.
                target.SetScaleAndRangeFromScaleSettingValue(scaleSetting.ValueIntNoScaleNativeUnit);
            }
        }

        private ECUSetting CreateSettingFromDefinition(XmlElement element)
        {
            string name = element.GetAttribute("name");
            // The type name is matched without regard to case; an unknown name throws.
            ECUSetting.SettingType type = (ECUSetting.SettingType)Enum.Parse(typeof(ECUSetting.SettingType), element.GetAttribute("type"), true);
            double scale = GetDoubleAttribute(element, "scale", 1);
            // The limits default to the type's raw limits times scale; for example, raw limits 0
            // and 255 with scale 0.1 give 0 and 25.5.
            double min = GetDoubleAttribute(element, "min", ECUSetting.GetMinValueFromSettingType(type) * scale);
            double max = GetDoubleAttribute(element, "max", ECUSetting.GetMaxValueFromSettingType(type) * scale);
            // Sizes and addresses are read as invariant decimal doubles and cast, so fractions are
            // cut off and hex text does not parse.
            ushort sizeX = (ushort)GetDoubleAttribute(element, "sizeX", 1);
            ushort sizeY = (ushort)GetDoubleAttribute(element, "sizeY", 1);
            uint addr = (uint)GetDoubleAttribute(element, "addr", 0);
            ECUSetting.ControllerId ecuIndex = ECUSetting.ControllerId.MAINECU;
            if (element.HasAttribute("ecu")) { ecuIndex = (ECUSetting.ControllerId)Enum.Parse(typeof(ECUSetting.ControllerId), element.GetAttribute("ecu"), true); }
            int generation = (int)GetDoubleAttribute(element, "gen", 1);

            ECUSetting setting = new ECUSetting(name, type, min, max, scale, sizeX, sizeY, addr, element.GetAttribute("unit"), ecuIndex, generation, this);
            setting.DefaultScale = GetDoubleAttribute(element, "defaultScale", scale);
            setting.NoSave = GetBoolAttribute(element, "noSave");
            setting.NoSaveScale = GetBoolAttribute(element, "noSaveScale");
            if (element.HasAttribute("newIn")) { setting.newInVersion = Version.Parse(element.GetAttribute("newIn")); }
            if (element.HasAttribute("rescaleBefore"))
            {
                setting.updateRescaleVersion = Version.Parse(element.GetAttribute("rescaleBefore"));
                setting.updateRescaleValue = GetDoubleAttribute(element, "rescaleFactor", 1);
            }
            if (element.HasAttribute("linkedScale")) { setting.SetLinkedScaleSettingName(element.GetAttribute("linkedScale")); }
            if (element.HasAttribute("linkedScaleRT")) { setting.SetLinkedScaleRTSettingName(element.GetAttribute("linkedScaleRT")); }
            if (element.HasAttribute("value"))
            {
                if (type == ECUSetting.SettingType.String) { setting.ValueString = element.GetAttribute("value"); }
                else { setting.DeSerializeFromString(element.GetAttribute("value"), new Version(0, 0)); }
            }
            // Values from the definitions count as defaults, not loads, so they raise no loaded
            // event later.
            setting.IsUpdated = false;
            return setting;
        }

        private static bool GetBoolAttribute(XmlElement element, string name)
        {
            // bool.Parse accepts only "true" or "false" in any case; "1" or "yes" throws.
            return element.HasAttribute(name) && bool.Parse(element.GetAttribute(name));
        }

        private static double GetDoubleAttribute(XmlElement element, string name, double defaultValue)
        {
            if (!element.HasAttribute(name)) return defaultValue;
            // The invariant culture makes "0.1" parse the same on machines that use a comma as the
            // decimal separator.
            return double.Parse(element.GetAttribute(name), CultureInfo.InvariantCulture);
        }

        //-----------------------------------------------------------------------------------------------
        // Memory images

        /// <summary>
        /// The main ECU image holds the fixed settings and, behind them, the dynamic memory area
        /// of the tables and scripts.
        /// </summary>
        public int ECUMemAreaSize
        {
            // The image must reach the end of the last fixed setting and of the dynamic area,
            // whichever lies further.
            get { return Math.Max(this.GetMemAreaEnd(ECUSetting.ControllerId.MAINECU), this.DynamicMemoryHandler.DynamicMemoryStartAddr + this.DynamicMemoryHandler.TotalDynamicMemorySize); }
        }

        public int PDMMemAreaSize
        {
            get { return Math.Max(this.GetMemAreaEnd(ECUSetting.ControllerId.Pdm1), this.GetMemAreaEnd(ECUSetting.ControllerId.Pdm2)); }
        }

        private int GetMemAreaEnd(ECUSetting.ControllerId ecuIndex)
        {
            int end = 0;
            foreach (ECUSetting setting in this.SettingsList)
            {
                if (setting.ECUIndex != ecuIndex) continue;
                // Generation 2 settings do not count on other units, so ECUType must be set before
                // an image is sized.
                if (setting.Generation >= 2 && !this.isGEN2) continue;
                // The end is address plus size; for example, address 100 with size 4 gives 104.
                end = Math.Max(end, (int)(setting.ECUMemAddress + setting.ECUMemSize));
            }
            return end;
        }

        public bool LoadSettingsFromDataBuffer(ECUSetting.ControllerId ecuIndex, byte[] buffer)
        {
            bool success = true;
            this.IsLoading = true;
            try
            {
                foreach (ECUSetting setting in this.SettingsList)
                {
                    // &= keeps the loop going after a failure, so every setting still gets its
                    // value and the result reports any failure.
                    success &= setting.LoadFromMemBuffer(ecuIndex, buffer);
                }
            }
            finally
            {
                this.IsLoading = false;
            }
            // Sent even when some settings failed, but not when one threw.
            this.SendLoadingCompletedEvent();
            return success;
        }

        public void SaveSettingsToDataBuffer(ECUSetting.ControllerId ecuIndex, byte[] buffer)
        {
            // If a setting replaces the array, the caller of this overload keeps the old one; use
            // the ref overload when the buffer may be replaced.
            this.SaveSettingsToDataBuffer(ecuIndex, ref buffer);
        }

        public void SaveSettingsToDataBuffer(ECUSetting.ControllerId ecuIndex, ref byte[] buffer)
        {
            // Tables and scripts must not overlap in the dynamic area before they are written.
            if (ecuIndex == ECUSetting.ControllerId.MAINECU) { this.DynamicMemoryHandler.CheckAndCorrectMemPlacment(false); }
            foreach (ECUSetting setting in this.SettingsList)
            {
                setting.SaveToMemBuffer(ecuIndex, ref buffer);
            }
        }

        //-----------------------------------------------------------------------------------------------
        // Tune files

        public static string GetDefaultFilePath(bool isGEN2)
        {
            return Path.Combine(Path.GetDirectoryName(Application.ExecutablePath), isGEN2 ? "default_gen2" + TuneFileExtension : "default" + TuneFileExtension);
        }

        /// <summary>
        /// Files saved encrypted carry another root element (or are no XML at all). This build
        /// writes and reads plain tunes only.
        /// </summary>
        public static bool isEncryptedFile(string fileName)
        {
            // The extension alone decides first, so such files are never opened here.
            if (fileName.EndsWith(".FenleLin-encrypted-save", StringComparison.OrdinalIgnoreCase)) return true;
            try
            {
                using (XmlReader reader = XmlReader.Create(fileName))
                {
                    reader.MoveToContent();
                    // Any XML whose root is not RootElementName counts as encrypted, including
                    // other kinds of XML document.
                    return reader.Name != RootElementName;
                }
            }
            catch (XmlException) { return true; }
        }

        /// <summary>
        /// A complete encrypted save is forced for tunes that were read encrypted. This build reads
        /// plain tunes only (LoadTuneDocument turns encrypted files away), so it never is.
        /// </summary>
        public bool GetForceCompleteSaveEncryption()
        {
            return false;
        }

        /// <summary>
        /// A file that this build does not read as a tune (another kind, or encrypted) is no tune
        /// of an old format either: it counts as of the program's own version, so that opening it
        /// runs no old-format conversion over the open tune.
        /// </summary>
        public static Version GetSoftwareVFromFile(string fileName)
        {
            if (isEncryptedFile(fileName)) return AppUtilities.GetMajorMinorVersion();
            using (StreamReader reader = new StreamReader(fileName))
            {
                return GetVersionAttribute(reader, "SoftwareVersion");
            }
        }

        public static Version GetFirmwareVFromFile(StreamReader reader)
        {
            // Takes ownership of the reader and disposes it.
            using (reader)
            {
                return GetVersionAttribute(reader, "FWVersion");
            }
        }

        private static Version GetVersionAttribute(TextReader textReader, string attribute)
        {
            try
            {
                using (XmlReader reader = XmlReader.Create(textReader))
                {
                    reader.MoveToContent();
                    Version version;
                    // A missing attribute makes GetAttribute return null, TryParse then fails, and
                    // 0.0 is returned.
                    if (Version.TryParse(reader.GetAttribute(attribute), out version)) return version;
                }
            }
            catch (XmlException) { }
            return new Version(0, 0);
        }

        public bool LoadSettingsFromFile(string fileName, bool sendLoadedEvents)
        {
            return this.LoadSettingsFromFile(fileName, sendLoadedEvents, true, false);
        }

        public bool LoadSettingsFromFile(string fileName, bool sendLoadedEvents, bool sendLoadingCompletedEvent, bool sendVersionUpdatedEvent)
        {
            XmlDocument doc = LoadTuneDocument(fileName);
            if (doc == null) return false;
            // Only a full load takes the header; the other loads keep the versions and ECU type of
            // the open tune.
            this.ReadTuneHeader(doc.DocumentElement);
            bool success = this.LoadSettingsFromDocument(doc, null, ECUSetting.ControllerId.ANY, false, null, null, null);
            this.AfterLoad(sendLoadedEvents, sendLoadingCompletedEvent);
            if (sendVersionUpdatedEvent) { this.SendVersionUpdatedEvent(); }
            return success;
        }

        /// <summary>
        /// With onlyAddedSettings, only the settings newer than fromVersion are taken from the file
        /// (the defaults of settings a firmware update added, or that an old tune lacks).
        /// </summary>
        public bool LoadSettingsFromFile(string fileName, Version fromVersion, ECUSetting.ControllerId ecuIndex, bool onlyAddedSettings, bool sendLoadedEvents = false, bool sendLoadingCompletedEvent = false)
        {
            XmlDocument doc = LoadTuneDocument(fileName);
            if (doc == null) return false;
            bool success = this.LoadSettingsFromDocument(doc, fromVersion, ecuIndex, onlyAddedSettings, null, null, null);
            this.AfterLoad(sendLoadedEvents, sendLoadingCompletedEvent);
            return success;
        }

        /// <summary>
        /// Loads the values in the file over the current ones and leaves the header data (versions,
        /// ECU type) of the open tune as it is. With prefixes, a value saved as fromPrefix + X is
        /// loaded into toPrefix + X, and other values are left out.
        /// </summary>
        public bool LoadPartialSettingsFromFile(string fileName, string fromPrefix = null, string toPrefix = null)
        {
            XmlDocument doc = LoadTuneDocument(fileName);
            if (doc == null) return false;
            bool success = this.LoadSettingsFromDocument(doc, null, ECUSetting.ControllerId.ANY, false, null, fromPrefix, toPrefix);
            this.AfterLoad(true, true);
            return success;
        }

        public bool ImportNamedSettingsFromFile(string fileName, List<string> names)
        {
            XmlDocument doc = LoadTuneDocument(fileName);
            if (doc == null) return false;
            bool success = this.LoadSettingsFromDocument(doc, null, ECUSetting.ControllerId.ANY, false, names, null, null);
            this.AfterLoad(true, true);
            return success;
        }

        public bool LoadSelectedSettingsFromFile(string fileName, List<string> names)
        {
            return this.ImportNamedSettingsFromFile(fileName, names);
        }

        public bool ImportNamedSettingsFromFileWithDialog(List<string> names)
        {
            using (OpenFileDialog openDialog = new OpenFileDialog())
            {
                openDialog.Filter = "FenleLin save files|*" + TuneFileExtension;
                if (openDialog.ShowDialog() != DialogResult.OK) return false;
                return this.ImportNamedSettingsFromFile(openDialog.FileName, names);
            }
        }

        public bool LoadSettingsFromXMLString(string xml, Version fromVersion, ECUSetting.ControllerId ecuIndex, bool sendLoadedEvents)
        {
            XmlDocument doc = new XmlDocument();
            doc.PreserveWhitespace = true;
            doc.LoadXml(xml);
            bool success = this.LoadSettingsFromDocument(doc, fromVersion, ecuIndex, false, null, null, null);
            this.AfterLoad(sendLoadedEvents, true);
            return success;
        }

        private static XmlDocument LoadTuneDocument(string fileName)
        {
            // Returns null for a missing or encrypted file, but malformed XML still throws from
            // Load.
            if (!File.Exists(fileName) || isEncryptedFile(fileName))
            {
                System.Diagnostics.Debug.WriteLine("Tune file missing or not readable: " + fileName);
                return null;
            }
            XmlDocument doc = new XmlDocument();
            // Whitespace is kept so InnerText of string values keeps its leading and trailing
            // spaces.
            doc.PreserveWhitespace = true;
            doc.Load(fileName);
            return doc;
        }

        private void ReadTuneHeader(XmlElement root)
        {
            Version version;
            // A missing or unreadable version becomes 0.0, which is older than any real version.
            this.loadedFileSoftwareVersion = Version.TryParse(root.GetAttribute("SoftwareVersion"), out version) ? version : new Version(0, 0);
            this.loadedFileFWVersion = Version.TryParse(root.GetAttribute("FWVersion"), out version) ? version : new Version(0, 0);
            this.loadedFileEditTime = root.GetAttribute("EditTime");
            ECUTypes type;
            if (Enum.TryParse(root.GetAttribute("ECUType"), out type)) { this.ECUType = type; }
            // While online, the serial and revision of the connected unit are kept over those in
            // the file.
            if (!this.IsOnline)
            {
                this.ecuVersion.hwSerial = root.GetAttribute("HWSerial");
                int revision;
                if (int.TryParse(root.GetAttribute("HWRevision"), out revision)) { this.ecuVersion.hwRevision = revision; }
            }
        }

        /// <summary>
        /// Returns false when a value in the document could not be read.
        /// </summary>
        private bool LoadSettingsFromDocument(XmlDocument doc, Version fromVersion, ECUSetting.ControllerId ecuIndex, bool onlyAddedSettings, List<string> names, string fromPrefix, string toPrefix)
        {
            bool success = true;
            // The document's own version is used when it has one; otherwise the version from the
            // last header read is used.
            Version fileVersion = this.loadedFileSoftwareVersion;
            Version rootVersion;
            if (Version.TryParse(doc.DocumentElement.GetAttribute("SoftwareVersion"), out rootVersion)) { fileVersion = rootVersion; }

            this.IsLoading = true;
            try
            {
                foreach (XmlNode node in doc.DocumentElement.ChildNodes)
                {
                    XmlElement element = node as XmlElement;
                    if (element == null) continue;
                    string name = element.GetAttribute("name");
                    // Elements without a "name" attribute are looked up under a second attribute
                    // name.
                    if (name.Length == 0) { name = element.GetAttribute(StringLookup.GetString(-766047362)); }
                    if (fromPrefix != null)
                    {
                        if (!name.StartsWith(fromPrefix, StringComparison.Ordinal)) continue;
                        // For example, fromPrefix "Left" and toPrefix "Right" load "LeftTrim" into
                        // "RightTrim". A null toPrefix just strips the prefix.
                        name = toPrefix + name.Substring(fromPrefix.Length);
                    }
                    // The filter sees the renamed name and List.Contains compares
                    // case-sensitively, unlike the lookup below.
                    if (names != null && !names.Contains(name)) continue;

                    ECUSetting setting;
                    if (!this.settingsByName.TryGetValue(name, out setting)) continue;
                    // NoSave settings are never taken from a file, even when the file holds them.
                    if (setting.NoSave) continue;
                    if (!setting.MatchesEcuIndex(ecuIndex)) continue;
                    // Same rule as GetAddedSettingsCount: only settings strictly newer than
                    // fromVersion pass.
                    if (onlyAddedSettings && !(setting.newInVersion != null && setting.newInVersion > fromVersion)) continue;

                    // A value that cannot be read is left as it was; the others still load.
                    try
                    {
                        using (XmlNodeReader reader = new XmlNodeReader(element))
                        {
                            reader.MoveToContent();
                            switch (setting.VariableType)
                            {
                                case ECUSetting.SettingType.DynamicTable:
                                    setting.DynamicTable.DeSerializeFromXML(reader);
                                    break;
                                case ECUSetting.SettingType.UserScript:
                                    setting.UserScript.ReadXml(reader);
                                    break;
                                case ECUSetting.SettingType.MiniScript:
                                    setting.MiniScript.ReadXml(reader);
                                    break;
                                default:
                                    setting.DeSerializeFromString(element.InnerText, fileVersion);
                                    break;
                            }
                        }
                    }
                    catch (Exception ex) when (ex is FormatException || ex is OverflowException)
                    {
                        System.Diagnostics.Debug.WriteLine("Could not read the value of " + name);
                        success = false;
                        continue;
                    }
                    // The flags are set only after a successful read, so a failed element leaves
                    // them as they were.
                    setting.IsLoadedFromFile = true;
                    setting.IsUpdated = true;
                }
            }
            finally
            {
                this.IsLoading = false;
            }
            return success;
        }

        private void AfterLoad(bool sendLoadedEvents, bool sendLoadingCompletedEvent)
        {
            if (sendLoadedEvents) { this.SendLoadedEventForAllUpdatedSettings(); }
            if (sendLoadingCompletedEvent) { this.SendLoadingCompletedEvent(); }
        }

        /// <summary>
        /// Writes the tune and returns the path written. A name without extension gets
        /// TuneFileExtension. Encrypted saves are not made by this build: the file is always plain
        /// XML, whatever allowEncryptedSave says.
        /// </summary>
        public string SaveSettingsToFile(string fileName, bool allowEncryptedSave)
        {
            // An "extension" containing a space counts as none; for example, "tune 1.5 bar" gets
            // TuneFileExtension appended.
            if (Path.GetExtension(fileName).Length == 0 || Path.GetExtension(fileName).Contains(" "))
            {
                fileName += TuneFileExtension;
            }
            XmlWriterSettings writerSettings = new XmlWriterSettings();
            writerSettings.Indent = true;
            // UTF-8 without a byte order mark.
            writerSettings.Encoding = new UTF8Encoding(false);
            using (XmlWriter writer = XmlWriter.Create(fileName, writerSettings))
            {
                this.WriteTune(writer);
            }
            return fileName;
        }

        public string SaveSettingsToXMLString(bool allowEncryptedSave)
        {
            StringBuilder builder = new StringBuilder();
            XmlWriterSettings writerSettings = new XmlWriterSettings();
            writerSettings.Indent = true;
            using (XmlWriter writer = XmlWriter.Create(builder, writerSettings))
            {
                this.WriteTune(writer);
            }
            return builder.ToString();
        }

        private void WriteTune(XmlWriter writer)
        {
            Version softwareVersion = this.saveAsFileSoftwareVersion;
            if (softwareVersion == null) { softwareVersion = AppUtilities.GetMajorMinorVersion(); }
            writer.WriteStartDocument();
            writer.WriteStartElement(RootElementName);
            writer.WriteAttributeString("SoftwareVersion", softwareVersion.ToString());
            writer.WriteAttributeString("FWVersion", this.ecuVersion.fwVersion.ToString());
            // Local time in a fixed invariant format.
            writer.WriteAttributeString("EditTime", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture));
            writer.WriteAttributeString("ECUType", this.ECUType.ToString());
            writer.WriteAttributeString("HWSerial", this.ecuVersion.hwSerial);
            writer.WriteAttributeString("HWRevision", this.ecuVersion.hwRevision.ToString(CultureInfo.InvariantCulture));
            foreach (ECUSetting setting in this.SettingsList)
            {
                if (setting.NoSave) continue;
                setting.SerializeToXML(writer);
            }
            writer.WriteEndElement();
            writer.WriteEndDocument();
        }

        //-----------------------------------------------------------------------------------------------
        // Events

        public void SendLoadedEventForAllUpdatedSettings()
        {
            this.IsLoading = true;
            try
            {
                foreach (ECUSetting setting in this.SettingsList)
                {
                    if (!setting.IsUpdated) continue;
                    // Cleared before the event, so a handler that marks the setting again leaves
                    // it for the next batch.
                    setting.IsUpdated = false;
                    setting.SendLoadedEvent();
                }
            }
            finally
            {
                this.IsLoading = false;
            }
            // One availability update for the whole batch (ECUSetting leaves it out while loading).
            if (this.IsMainSettingsHandler && this.RTDataHandler != null) { this.RTDataHandler.SendQuedItemAvailabilityUpdateEvent(); }
        }

        public void SendLoadingCompletedEvent()
        {
            if (this.LoadingCompleted != null) { this.LoadingCompleted(this, EventArgs.Empty); }
        }

        /// <summary>
        /// Corrections made after a tune is loaded: tables and scripts that overlap in the dynamic
        /// memory area are moved apart.
        /// </summary>
        public void PostLoadSettingsCorrections()
        {
            this.DynamicMemoryHandler.CheckAndCorrectMemPlacment(false);
        }

        //-----------------------------------------------------------------------------------------------
        // Comparing tunes, undo

        public bool CompareIsEqual(ECUSettingsHandler other)
        {
            foreach (ECUSetting setting in this.SettingsList)
            {
                ECUSetting otherSetting;
                if (!other.settingsByName.TryGetValue(setting.Name, out otherSetting)) continue;
                if (!otherSetting.EqualTo(setting)) return false;
            }
            return true;
        }

        public void SaveCurrentAsDefaultSettings()
        {
            this.defaultSettingsXml = this.SaveSettingsToXMLString(false);
        }

        /// <summary>
        /// Compares with the values kept by SaveCurrentAsDefaultSettings, or else with the default
        /// tune that ships with the program.
        /// </summary>
        public bool CompareToDefaultIsEqual()
        {
            ECUSettingsHandler defaults = new ECUSettingsHandler();
            defaults.RTDataHandler = this.RTDataHandler;
            defaults.ECUType = this.ECUType;
            // A fresh handler, so the comparison never touches this tune's values or undo state.
            defaults.LoadItemsFromXMLFile();
            if (this.defaultSettingsXml != null)
            {
                defaults.LoadSettingsFromXMLString(this.defaultSettingsXml, new Version(0, 0), ECUSetting.ControllerId.ANY, false);
            }
            else if (!defaults.LoadSettingsFromFile(GetDefaultFilePath(this.isGEN2), false, false, false))
            {
                // Without the default tune file, the tune counts as differing from the defaults.
                return false;
            }
            // Only settings present in both handlers are compared.
            return this.CompareIsEqual(defaults);
        }

        public void SettingsChangedSinceLastUndoSave_SaveCurrentState()
        {
            this.undoStateXml = this.GetValuesXml();
        }

        /// <summary>
        /// A change reported here counts as saved: the caller takes its undo step of it.
        /// </summary>
        public bool IsSettingsChangedSinceLastUndoSave()
        {
            string valuesXml = this.GetValuesXml();
            if (valuesXml == this.undoStateXml) return false;
            // The check itself stores the new state, so a second call with no change in between
            // returns false.
            this.undoStateXml = valuesXml;
            return true;
        }

        /// <summary>
        /// The values alone, without the header (whose edit time changes on every write).
        /// </summary>
        private string GetValuesXml()
        {
            StringBuilder builder = new StringBuilder();
            XmlWriterSettings writerSettings = new XmlWriterSettings();
            // Fragment allows the settings to be written one after another without a root element.
            writerSettings.ConformanceLevel = ConformanceLevel.Fragment;
            using (XmlWriter writer = XmlWriter.Create(builder, writerSettings))
            {
                foreach (ECUSetting setting in this.SettingsList)
                {
                    if (!setting.NoSave) { setting.SerializeToXML(writer); }
                }
            }
            return builder.ToString();
        }
    }
}
