/*
 * Holds one named ECU configuration value (a scalar, a fixed-length ASCII string, a list, a 2D
 * map, or one of three block types) in a single object field whose runtime type the constructor
 * fixes from the SettingType, along with the number of bytes the value takes at its memory
 * address. LoadFromMemBuffer and SaveToMemBuffer copy the value in and out of a whole memory-image
 * buffer, and SerializeToXML and DeSerializeFromString turn it into an "item1" text element and
 * parse it back. Scalars are kept as raw integers: Scale turns them into native units, and
 * ValueConverter turns native units into display units. Both the scale and the converter can be
 * replaced from a linked realtime item or from a scale code. Value changes raise SettingChanged,
 * and outside a load the main parent handler is asked to refresh item availability.
 */
using FenleLin.Helpers;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows.Forms.VisualStyles;
using System.Xml;

namespace FenleLin.ECUCom
{
    public partial class ECUSetting
    {
        /// <summary>
        /// Stores the descriptor values, then picks the initial value object and memory size from
        /// the type. Scalars take 1, 2 or 4 bytes, a string takes ArraySizeX bytes, and lists and
        /// tables take two bytes per cell (a 16×12 table takes 16*12*2 = 384 bytes). The three
        /// block types use their classes' own size constants.
        /// </summary>
        public ECUSetting(string Name, SettingType VariableType, double MinVal, double MaxVal, double Scale, ushort ArraySizeX, ushort ArraySizeY, uint ECUMemAddress_, string unitClass, ControllerId ecuIndex, int generation, ECUSettingsHandler parentSettingsHandler)
        {
            this.ParentSettingsHandler = parentSettingsHandler;
            this.settingName = Name;
            this.settingType = VariableType;
            this._MinVal = MinVal;
            this._MaxVal = MaxVal;
            this._Scale = Scale;
            this._ArraySizeX = ArraySizeX;
            this._ArraySizeY = ArraySizeY;
            this.SetECUMemAddress(ECUMemAddress_);
            this.SetECUIndex(ecuIndex);
            this.SetGeneration(generation);
            // An empty unit class keeps the EcuValueConverter created by the field initializer;
            // any other text is looked up by name in the converter registry.
            if (unitClass != String.Empty)
            { this.ValueConverter = ConverterRegistry.ConverterByName(unitClass); }
            // A new setting starts flagged as updated, as LoadFromMemBuffer also leaves it.
            this.IsUpdated = true;

            // The delegate is created once and kept, so LinkScaleAndRangeToRTDataItem removes the
            // same instance it added and does not leave a second subscription behind.
            this.rtDataItemChangedHandler = this.OnRTDataItemChanged;

            // The boxed type stored for each case must match the unboxing casts in every accessor
            // below; for example ValueDoubleNativeUnit unboxes a Byte setting with (byte), so a
            // boxed int there would throw InvalidCastException.
            switch (this.settingType)
            {
                case SettingType.Byte:
                    this._ValueObject = (byte)0;
                    this.SetECUMemSize(1);
                    break;

                case SettingType.UInt16:
                    this._ValueObject = (ushort)0;
                    this.SetECUMemSize(2);
                    break;

                case SettingType.Int16:
                    this._ValueObject = (short)0;
                    this.SetECUMemSize(2);
                    break;

                case SettingType.UInt32:
                    this._ValueObject = (uint)0;
                    this.SetECUMemSize(4);
                    break;

                case SettingType.Int32:
                    // A plain 0 literal boxes as int, which matches the (int) unboxing used for
                    // Int32 settings.
                    this._ValueObject = 0;
                    this.SetECUMemSize(4);
                    break;

                case SettingType.String:
                    this._ValueObject = string.Empty;
                    // The string field includes its NUL terminator, so ValueString keeps at most
                    // ArraySizeX - 1 characters.
                    this.SetECUMemSize(this._ArraySizeX);
                    break;

                case SettingType.List:
                    // The list is built with its cell count and the current scale, and receives
                    // this setting as its owner.
                    this._ValueObject = new EcuTable(this._ArraySizeX, this._Scale, this);
                    this.SetECUMemSize((ushort)(_ArraySizeX * 2));
                    break;

                case SettingType.Table:
                    this._ValueObject = new MapTable(this._ArraySizeX, this._ArraySizeY, this._Scale, this);
                    this.SetECUMemSize((ushort)(_ArraySizeX * _ArraySizeY * 2));
                    break;

                case SettingType.DynamicTable:
                    this._ValueObject = new TableSetting(this);
                    this.SetECUMemSize((ushort)TableSetting.MemSizeForDefinition);
                    break;

                case SettingType.UserScript:
                    this._ValueObject = new ScriptMemory(this);
                    this.SetECUMemSize((uint)ScriptMemory.DefaultSize);
                    break;

                case SettingType.MiniScript:
                    this._ValueObject = new DynamicMemoryBlock(this);
                    this.SetECUMemSize((uint)DynamicMemoryBlock.DefaultBlockAlignment);
                    break;

                default:
                    // Any value outside the named cases, such as an integer cast to the enum, is
                    // rejected, so every constructed setting has a value object and a memory size.
                    throw new ArgumentException("Unknown settingType");
            }
        }

        /// <summary>
        /// Names of the settings IsPreDef reports as predefined. The match is an exact,
        /// case-sensitive string comparison, and the list is static, so all instances share it.
        /// </summary>
        public static List<string> PreDefined = new List<string>() { "OutC5toOutC8_PWM_EN", "ObdIgOut_PWM_EN", "ObdIgOut2_PWM_EN" };

        public ECUSettingsHandler ParentSettingsHandler { get; set; }

        /// <summary>
        /// 255 marks a setting as not used. A predefined setting counts as in use for any raw value
        /// below 255, including 0, while other settings need 1 to 254. For example, raw 0 gives
        /// true for a predefined name and false otherwise. Non-scalar types read as raw 0, and
        /// reading the value can write ForceDisableValue into the setting when ForceDisableFeature
        /// is set.
        /// </summary>
        public bool IsInUse
        {
            get
            {
                if (IsPreDef)
                return ValueIntNoScaleNativeUnit < 255; // 255=NOT_USED
                if (ValueIntNoScaleNativeUnit > 0)
                    return ValueIntNoScaleNativeUnit < 255; // 255=NOT_USED
                return false;
            }
        }

        /// <summary>
        /// Classifies a setting as function-like by testing the lowercased name against substrings
        /// from the lookup table and the literal "_prs" pairings. A null or empty name gives false.
        /// </summary>
        public bool IsFuncation
        {
            get
            {
                if (string.IsNullOrEmpty(this.Name))
                {
                    return false;
                }
                string lowerName = this.Name.ToLower();
                if (lowerName.Contains(StringLookup.GetString(-766049514)) || lowerName.Contains(StringLookup.GetString(-766099280)) || lowerName.Contains(StringLookup.GetString(-766099124)) || ((lowerName.Contains(StringLookup.GetString(-766099108)) || lowerName.Contains(StringLookup.GetString(-766099094))) && lowerName.Contains(StringLookup.GetString(-766099080))) || lowerName.Contains(StringLookup.GetString(-766099084)) || lowerName.Contains(StringLookup.GetString(-766099199)) || (lowerName.Contains("_prs") && lowerName.Contains("in")) || lowerName.Contains(StringLookup.GetString(-766099140)) || (lowerName.Contains("_prs") && lowerName.Contains("_type")))
                {
                    // A name containing "fb_cali" is excluded even when one of the substring tests
                    // matched.
                    return !lowerName.Contains("fb_cali");
                }

                return false;
            }
        }


        /// <summary>
        /// The array sizes are fixed at construction; they size the string, list and table storage
        /// and the memory footprint.
        /// </summary>
        protected ushort _ArraySizeX;
        protected ushort _ArraySizeY;
        protected double _MinVal;
        protected double _MaxVal;
        protected double _Scale;
        /// <summary>
        /// Holds a boxed scalar, a string, or the list, table or block object, as the constructor
        /// chose. Every write in this file keeps that type.
        /// </summary>
        protected object _ValueObject;

        private ECUSetting.SettingType settingType;
        public ushort ArraySizeX { get { return this._ArraySizeX; } }
        public ushort ArraySizeY { get { return this._ArraySizeY; } }
        /// <summary>
        /// Replaced by the constructor for a named unit class, and by SetScaleAndRangeFromRTItem
        /// when a realtime item is linked.
        /// </summary>
        private FenleLin.Helpers.IValueConverter valueConverter = new EcuValueConverter();
        public FenleLin.Helpers.IValueConverter ValueConverter { get { return this.valueConverter; } set { this.valueConverter = value; } }
        /// <summary>
        /// Keeps the last text passed to ValueString before NUL and non-ASCII removal and
        /// truncation.
        /// </summary>
        public string ValueStringUncorrected = String.Empty;

        private string settingName;
        public bool SettingUsed;

        public System.Version newInVersion;
        public bool IsLoadedFromFile;
        /// <summary>
        /// The raw value ValueIntNoScaleNativeUnit forces on both read and write while
        /// ForceDisableFeature is set.
        /// </summary>
        public int ForceDisableValue;
        /// <summary>
        /// DeSerializeFromString multiplies scalar values from files saved by software older than
        /// this version by updateRescaleValue. The defaults (version 0.0 and factor 1) leave loaded
        /// values unchanged.
        /// </summary>
        public System.Version updateRescaleVersion = new System.Version();
        public double updateRescaleValue = 1d;

        /// <summary>
        /// Reused by SaveToMemBuffer; ValueString has already removed non-ASCII characters, so each
        /// character becomes one byte.
        /// </summary>
        private ASCIIEncoding asciiEncoding = new ASCIIEncoding();

        /// <summary>
        /// Explicit delegate fields back the events so the class can test them for null and raise
        /// them directly.
        /// </summary>
        private EventHandler settingLoaded;
        private EventHandler updateComboBox;
        private EventHandler settingChanged;
        private EventHandler scaleChanged;

        public event EventHandler SettingLoaded { add { this.settingLoaded = (EventHandler)Delegate.Combine(this.settingLoaded, value); } remove { this.settingLoaded = (EventHandler)Delegate.Remove(this.settingLoaded, value); } }
        public event EventHandler UpdateComboBox { add { this.updateComboBox = (EventHandler)Delegate.Combine(this.updateComboBox, value); } remove { this.updateComboBox = (EventHandler)Delegate.Remove(this.updateComboBox, value); } }
        public event EventHandler SettingChanged { add { this.settingChanged = (EventHandler)Delegate.Combine(this.settingChanged, value); } remove { this.settingChanged = (EventHandler)Delegate.Remove(this.settingChanged, value); } }
        public event EventHandler ScaleChanged { add { this.scaleChanged = (EventHandler)Delegate.Combine(this.scaleChanged, value); } remove { this.scaleChanged = (EventHandler)Delegate.Remove(this.scaleChanged, value); } }
        /// <summary>
        /// Raises SettingLoaded. Then, only for the main handler and only outside a bulk load, asks
        /// the realtime data handler to send its queued availability update, so a full load does
        /// not trigger one update per setting.
        /// </summary>
        public void SendLoadedEvent()
        { if (this.settingLoaded != null) { this.settingLoaded(this, EventArgs.Empty); } if (!this.ParentSettingsHandler.IsLoading && this.ParentSettingsHandler.IsMainSettingsHandler) { this.ParentSettingsHandler.RTDataHandler.SendQuedItemAvailabilityUpdateEvent(); } }
        /// <summary>
        /// Raises both SettingChanged and UpdateComboBox every time, whether or not the value
        /// changed, unlike the value setters, which raise only on a real change.
        /// </summary>
        public void SendChangedEvent()
        {
            if (this.settingChanged != null) { this.settingChanged(this, EventArgs.Empty); }
            if (this.updateComboBox != null) { this.updateComboBox(this, EventArgs.Empty); }
            if (!this.ParentSettingsHandler.IsLoading && this.ParentSettingsHandler.IsMainSettingsHandler)
            { this.ParentSettingsHandler.RTDataHandler.SendQuedItemAvailabilityUpdateEvent(); }
        }



        private bool noSaveScale;
        public bool NoSaveScale { get { return this.noSaveScale; } set { this.noSaveScale = value; } }

        private double defaultScale;
        public double DefaultScale { get { return this.defaultScale; } set { this.defaultScale = value; } }

        private bool noSave;
        public bool NoSave { get { return this.noSave; } set { this.noSave = value; } }

        private bool ecuUpdated;
        public bool ECUUpdated { get { return this.ecuUpdated; } set { this.ecuUpdated = value; } }

        public ECUSetting.SettingType VariableType { get { return this.settingType; } }

        private bool isUpdated;
        public bool IsUpdated { get { return this.isUpdated; } set { this.isUpdated = value; } }

        /// <summary>
        /// Native value = raw integer × Scale; for example raw 150 with Scale 0.1 gives 15.0.
        /// Non-scalar types read as 0.
        /// </summary>
        public double ValueDoubleNativeUnit
        {
            get
            {
                switch (this.settingType)
                {
                    case SettingType.Byte:
                        return ((byte)this._ValueObject) * this._Scale;
                    case SettingType.UInt16:
                        return ((ushort)this._ValueObject) * this._Scale;
                    case SettingType.Int16:
                        return ((short)this._ValueObject) * this._Scale;
                    case SettingType.UInt32:
                        return ((uint)this._ValueObject) * this._Scale;
                    case SettingType.Int32:
                        return ((int)this._ValueObject) * this._Scale;
                    default:
                        return 0;
                }
            }
            // Divides by Scale and converts with Convert, which rounds to the nearest integer with
            // ties going to even; for example 15.04 / 0.1 = 150.4 stores 150. A result outside the
            // type's range throws OverflowException, which is caught, so the previous raw value
            // stays. Non-scalar types are left untouched.
            set
            {
                SettingType variableType = ECUSetting.SettingType.Int32;
                double newVal = ValueDouble;
                try
                {
                    variableType = this.settingType;
                    switch (variableType)
                    {
                        case SettingType.Byte:
                            this._ValueObject = Convert.ToByte(value / this._Scale);
                            break;

                        case SettingType.UInt16:
                            this._ValueObject = Convert.ToUInt16(value / this._Scale);
                            break;

                        case SettingType.Int16:
                            this._ValueObject = Convert.ToInt16(value / this._Scale);
                            break;

                        case SettingType.UInt32:
                            this._ValueObject = Convert.ToUInt32(value / this._Scale);
                            break;

                        case SettingType.Int32:
                            this._ValueObject = Convert.ToInt32(value / this._Scale);
                            break;
                    }
                }
                catch (Exception) { }
                if (this.settingChanged != null && newVal != this.ValueDoubleNativeUnit) { this.settingChanged(this, EventArgs.Empty); }
            }
        }

        /// <summary>
        /// Display value = ValueConverter applied to the native value with the current Scale.
        /// Writing goes the other way: display value through the converter to native units, then
        /// through the native setter's division and rounding to a raw integer.
        /// </summary>
        public double ValueDouble
        {
            get
            {
                return this.ValueConverter.ECUValueToDisplayValue(this.ValueDoubleNativeUnit, this.Scale);
            }
            set
            {
                this.ValueDoubleNativeUnit = this.ValueConverter.DisplayValueToECUValue(value, this.Scale, false);
            }
        }


        /// <summary>
        /// Returns the stored integer with no scale applied. While ForceDisableFeature is set, the
        /// getter first overwrites the stored value with ForceDisableValue, so a read changes
        /// state. A UInt32 value is reinterpreted as int, so 0xFFFFFFFF reads back as -1, matching
        /// the wrap in the setter.
        /// </summary>
        public int ValueIntNoScaleNativeUnit
        {
            get
            {
                switch (this.settingType)
                {
                    case SettingType.Byte:
                        if (this.ForceDisableFeature) this._ValueObject = (byte)ForceDisableValue;
                        return ((byte)this._ValueObject);
                    case SettingType.UInt16:
                        if (this.ForceDisableFeature) this._ValueObject = (ushort)ForceDisableValue;
                        return ((ushort)this._ValueObject);
                    case SettingType.Int16:
                        if (this.ForceDisableFeature) this._ValueObject = (short)ForceDisableValue;
                        return ((short)this._ValueObject);
                    case SettingType.UInt32:
                        if (this.ForceDisableFeature) this._ValueObject = (uint)ForceDisableValue;
                        return (int)((uint)this._ValueObject);
                    case SettingType.Int32:
                        if (this.ForceDisableFeature) this._ValueObject = ForceDisableValue;
                        return (int)this._ValueObject;
                    default:
                        return 0;
                }
            }
            set
            {
                // Force-disable overrides any incoming value, so the setter can only ever store
                // ForceDisableValue while the flag is on.
                if (this.ForceDisableFeature)
                    if (value != ForceDisableValue)
                        value = ForceDisableValue;

                // The old value is read through the getter, so the change check compares
                // force-disabled values on both sides.
                int oldValue = ValueIntNoScaleNativeUnit;
                switch (this.settingType)
                {
                    case SettingType.Byte:
                        // Clamping first keeps Convert from throwing: 300 stored in a Byte setting
                        // becomes 255, and -5 becomes 0. The Int16 case limits values the same
                        // way, to -32768 through 32767.
                        this._ValueObject = Convert.ToByte(GraphicsHelpers.ClampInt(value, 0, 255));
                        break;

                    case SettingType.UInt16:
                        this._ValueObject = Convert.ToUInt16(GraphicsHelpers.ClampInt(value, 0, 65535));
                        break;

                    case SettingType.Int16:
                        this._ValueObject = Convert.ToInt16(GraphicsHelpers.ClampInt(value, -32768, 32767));
                        break;

                    case SettingType.UInt32:
                        // No clamp is applied here. A negative int wraps to the matching uint,
                        // mirroring the getter. For example, -1 is stored as 0xFFFFFFFF.
                        this._ValueObject = unchecked((uint)value);
                        break;

                    case SettingType.Int32:
                        // An int always fits an Int32 setting, so no clamp is needed.
                        this._ValueObject = Convert.ToInt32(value);
                        break;
                }
                // SettingChanged fires only when the raw value really changed, for example not
                // when a clamp leaves it where it was.
                if (this.settingChanged != null) { if (oldValue != this.ValueIntNoScaleNativeUnit) { this.settingChanged(this, EventArgs.Empty); } }
                this.UpdateInputSummary();
            }
        }

        /// <summary>
        /// Requires a name and the main settings handler. Predefined settings that are in use
        /// qualify, as do function-like settings that are in use and whose lowercased name lacks
        /// "function". Apart from those, only names containing the case-sensitive text "obd_ext__"
        /// qualify.
        /// </summary>
        public bool ValidForInputSummary()
        {
            if (string.IsNullOrEmpty(this.Name)) return false;
            if (!this.ParentSettingsHandler.IsMainSettingsHandler) return false;
            if (IsPreDef && IsInUse) return true;
            if (IsFuncation && IsInUse && !this.Name.ToLower().Contains("function")) return true;
            if (!(this.Name.Contains("obd_ext__"))) return false;
            return true;
        }

        private void UpdateInputSummary()
        {
            // The input summary cache this fed belongs to the other version's main window
            // (SettingsForm2), which is not built; main.Main keeps no such summary.
            if (this.ValidForInputSummary())
            {
            }
        }

        /// <summary>
        /// One builder per setting, cleared and reused by each list or table serialization to avoid
        /// a new allocation per call.
        /// </summary>
        private StringBuilder stringBuilder = new StringBuilder();
        /// <summary>
        /// Only String settings carry text; every other type reads as empty and ignores writes.
        /// </summary>
        public string ValueString
        {
            get
            {
                if (this.settingType == SettingType.String)
                {
                    return (string)this._ValueObject;
                }
                return string.Empty;
            }
            set
            {
                if (this.settingType == SettingType.String)
                {
                    string oldValue = this.ValueString;
                    string SX = value;
                    this.ValueStringUncorrected = value;

                    try
                    {
                        // Removes embedded NUL characters, then every character outside
                        // U+0000–U+007F, so each remaining character encodes to exactly one ASCII
                        // byte.
                        SX = value.Replace(Convert.ToChar(0).ToString(), string.Empty);
                        SX = System.Text.RegularExpressions.Regex.Replace(SX, @"[^\u0000-\u007F]", string.Empty);
                    }
                    catch (Exception) { }

                    // One byte is kept free for the NUL terminator. With ArraySizeX 8,
                    // "ABCDEFGHIJ" is stored as "ABCDEFG".
                    if (SX.Length > this._ArraySizeX - 1)
                    {
                        this._ValueObject = SX.Substring(0, this._ArraySizeX - 1);
                    }
                    else
                    {
                        this._ValueObject = SX;
                    }
                    // SettingChanged fires only when the stored text differs after cleaning and
                    // truncation.
                    if (this.settingChanged != null) { if (oldValue != this.ValueString) { this.settingChanged(this, EventArgs.Empty); } }
                }
            }
        }

        /// <summary>
        /// Hands out the live list object, not a copy, so edits made through it change this
        /// setting. Any other type gives null.
        /// </summary>
        public void GetListReference(ref EcuTable list)
        {
            if (this.settingType == SettingType.List)
            {
                list = (EcuTable)this._ValueObject;
            }
            else
            {
                list = null;
            }
        }

        /// <summary>
        /// Same live list as GetListReference, returned directly; null unless the type is List.
        /// </summary>
        public EcuTable GetList()
        {
            if (this.settingType == SettingType.List)
            {
                return (EcuTable)this._ValueObject;
            }
            else
            {
                return null;
            }
        }


        /// <summary>
        /// Hands out the live table object for Table settings and null for all others.
        /// </summary>
        public void GetTableReference(ref MapTable list)
        {
            if (this.settingType == SettingType.Table)
            {
                list = (MapTable)this._ValueObject;
            }
            else
            {
                list = null;
            }
        }

        public MapTable GetTable()
        {
            if (this.settingType == SettingType.Table)
            {
                return (MapTable)this._ValueObject;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Copies cells into a new array of the size the caller asks for, indexed [x, y] in the
        /// table's order. The sizes are not checked against ArraySizeX/ArraySizeY here, so bounds
        /// handling is left to the MapTable indexer. Non-table settings give null.
        /// </summary>
        public double[,] GetTableAsArray(int XSize, int YSize)
        {
            if (this.settingType == SettingType.Table)
            {
                MapTable tableValue = (MapTable)this._ValueObject;

                double[,] theArray = new double[XSize, YSize];
                for (int x = 0; x < XSize; x++)
                {
                    for (int y = 0; y < YSize; y++)
                    {
                        theArray[x, y] = tableValue[x, y];
                    }
                }

                return theArray;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// These typed views return the block object only for the matching type and null otherwise.
        /// The load, save and XML paths use them only inside a switch on that type.
        /// </summary>
        public TableSetting DynamicTable
        {
            get
            {
                if (this.settingType == SettingType.DynamicTable)
                {
                    return (TableSetting)this._ValueObject;
                }
                return null;
            }
        }


        public ScriptMemory UserScript
        {
            get
            {
                if (this.settingType == SettingType.UserScript)
                {
                    return (ScriptMemory)this._ValueObject;
                }
                return null;
            }
        }

        public DynamicMemoryBlock MiniScript
        {
            get
            {
                if (this.settingType == SettingType.MiniScript)
                {
                    return (DynamicMemoryBlock)this._ValueObject;
                }
                return null;
            }
        }

        public string Name
        {
            get
            {
                return this.settingName;
            }
            set
            {

            }
        }


        /// <summary>
        /// The setter raises no event. Changing Scale reinterprets the stored raw value: raw 150
        /// reads as 15 at Scale 0.1 and as 150 at Scale 1. The SetScaleAndRange methods compare old
        /// and new values and raise ScaleChanged themselves.
        /// </summary>
        public double Scale
        {
            get
            {
                return this._Scale;
            }
            set
            {
                this._Scale = value;
            }
        }

        /// <summary>
        /// Offset of the value inside the memory-image buffer used by LoadFromMemBuffer and
        /// SaveToMemBuffer; set only by the constructor.
        /// </summary>
        private uint ecuMemAddress;
        public uint ECUMemAddress { get { return this.ecuMemAddress; } }


        private void SetECUMemAddress(uint value) { this.ecuMemAddress = value; }

        /// <summary>
        /// Byte footprint chosen by the constructor from the type; it is not used by the load and
        /// save paths in this class.
        /// </summary>
        private uint ecuMemSize;
        public uint ECUMemSize { get { return this.ecuMemSize; } }

        private void SetECUMemSize(uint value) { this.ecuMemSize = value; }

        /// <summary>
        /// The range limits are stored in native units. MinVal and MaxVal convert them to and from
        /// display units with the current converter and Scale, and none of the value setters shown
        /// here clamp against them.
        /// </summary>
        public double MinValNativeUnits
        {
            get
            {
                return this._MinVal;
            }
            set
            {
                this._MinVal = value;
            }
        }

        public double MaxValNativeUnits
        {
            get
            {
                return this._MaxVal;
            }
            set
            {
                this._MaxVal = value;
            }
        }

        public double MinVal
        {
            get
            {
                return this.ValueConverter.ECUValueToDisplayValue(this.MinValNativeUnits, this.Scale);
            }
            set
            {
                this.MinValNativeUnits = this.ValueConverter.DisplayValueToECUValue(value, this.Scale, false);
            }
        }

        public double MaxVal
        {
            get
            {
                return this.ValueConverter.ECUValueToDisplayValue(this.MaxValNativeUnits, this.Scale);
            }
            set
            {
                this.MaxValNativeUnits = this.ValueConverter.DisplayValueToECUValue(value, this.Scale, false);
            }
        }


        /// <summary>
        /// The names take the implicit values 0 to 10. The constructor switch and the accessor
        /// switches must be extended together when a type is added, or the constructor throws.
        /// </summary>
        public enum SettingType
        {
            Byte,
            UInt16,
            Int16,
            UInt32,
            Int32,
            String,
            List,
            Table,
            DynamicTable,
            UserScript,
            MiniScript
        }

        /// <summary>
        /// Output functions a pin setting can select. The callers compare pin setting values with
        /// these.
        /// </summary>
        public enum OutputPinIndex
        {
            NotUsed = 0,
            Trig = 1,
            Cam1 = 2,
            IdleAir = 3,
            IdleAirDC = 4,
            IdleUp = 5,
            IdleLockSol = 6,
            IdleFuelup = 7,
            IdleCoolfanLow = 8,
            IdleCoolfanHigh = 9,
            ThrottleAct = 10,
            ThrottleActDC = 11,
            DBW = 12,
            StarterCtrl = 13,
            AltCtrl = 14,
            BumpCtrl = 15
        }

        /// <summary>
        /// ANY (255) is the wildcard accepted by MatchesEcuIndex. LoadFromMemBuffer and
        /// SaveToMemBuffer compare IDs exactly, so ANY matches there only a setting created with
        /// ANY.
        /// </summary>
        public enum ControllerId
        {
            MAINECU = 0,
            Pdm1 = 1,
            Pdm2 = 2,
            EXP1 = 3,
            EXP2 = 4,
            EXP3 = 5,
            EXP4 = 6,
            Egt1 = 7,
            Egt2 = 8,
            ANY = 255
        }



        private ECUSetting.ControllerId ecuIndex;
        public ECUSetting.ControllerId ECUIndex { get { return this.ecuIndex; } }

        private void SetECUIndex(ControllerId value) { this.ecuIndex = value; }

        /// <summary>
        /// Settings of generation 2 or above are skipped by the load and save paths when the parent
        /// handler is not GEN2.
        /// </summary>
        private int generation;
        public int Generation { get { return this.generation; } }

        private void SetGeneration(int value) { this.generation = value; }

        private bool forceDisableFeature;
        public bool ForceDisableFeature { get { return this.forceDisableFeature; } set { this.forceDisableFeature = value; } }

        /// <summary>
        /// The linked scale names are only stored here, set through the internal setters; this
        /// class does not read them.
        /// </summary>
        private string linkedScaleSettingName;
        public string LinkedScaleSettingName { get { return this.linkedScaleSettingName; } }
        internal void SetLinkedScaleSettingName(string value) { this.linkedScaleSettingName = value; }

        private string linkedScaleRTSettingName;
        public string LinkedScaleRTSettingName { get { return this.linkedScaleRTSettingName; } }
        internal void SetLinkedScaleRTSettingName(string value) { this.linkedScaleRTSettingName = value; }


        /// <summary>
        /// Exact, case-sensitive membership test against the shared PreDefined list.
        /// </summary>
        public bool IsPreDef { get { return PreDefined.Contains(this.Name); } }

        /// <summary>
        /// Case-sensitive substring test, the same one ValidForInputSummary uses as its final
        /// check.
        /// </summary>
        public bool IsOBD2Setting { get { return (this.Name.Contains("obd_ext__"))? true: false; } }


        /// <summary>
        /// At most one realtime item is linked at a time, and rtDataItemChangedHandler is the
        /// subscription placed on it.
        /// </summary>
        private EcuParameter linkedRTDataItem;
        private EventHandler rtDataItemChangedHandler;
        private bool useRelativeValueConverter;
        /// <summary>
        /// Any earlier link is removed first, so only one subscription ever exists; passing null
        /// just unlinks. The new item's values are applied at once, so scale and range match it
        /// without waiting for its first change.
        /// </summary>
        public void LinkScaleAndRangeToRTDataItem(EcuParameter rtDataItem, bool useRelativeValueConverter = false)
        {
            if (this.linkedRTDataItem != null)
            {
                this.linkedRTDataItem.RemoveValueChanged(this.rtDataItemChangedHandler);
                this.linkedRTDataItem = null;
            }
            if (rtDataItem == null)
                return;
            this.linkedRTDataItem = rtDataItem;
            this.useRelativeValueConverter = useRelativeValueConverter;
            this.linkedRTDataItem.AddValueChanged(this.rtDataItemChangedHandler);
            this.OnRTDataItemChanged(this, EventArgs.Empty);
        }

        
        /// <summary>
        /// Events arriving after an unlink are ignored.
        /// </summary>
        private void OnRTDataItemChanged(object sender, EventArgs e)
        {
            if (linkedRTDataItem == null) return;
            SetScaleAndRangeFromRTItem(this.linkedRTDataItem);
        }

        /// <summary>
        /// With the relative flag set and a temperature converter on the item, the registry's
        /// ScaleConverter is used instead of the item's converter. The converter and Scale are set
        /// before MinVal and MaxVal because those setters convert display values to native units
        /// through them. ScaleChanged fires only when the scale factor changed; a change of
        /// converter alone raises nothing.
        /// </summary>
        public void SetScaleAndRangeFromRTItem(EcuParameter rtItem)
        {
            if ((this.useRelativeValueConverter) && (rtItem.GetConverter() is TemperatureConverter))
                { this.ValueConverter = ConverterRegistry.ScaleConverter; }
            else
                { this.ValueConverter = rtItem.GetConverter(); }
            double oldValue = this.Scale;
            this.Scale = rtItem.GetScaleFactor();
            this.MinVal = rtItem.GetMinDisplayValue();
            this.MaxVal = rtItem.GetMaxDisplayValue();
            if (oldValue != this.Scale)
            { this.SendScaleChangedEvent(); }
        }

        /// <summary>
        /// Takes the scale from a code, then sets the range to the type's raw limits × the new
        /// scale, assigned as display values through the unchanged converter. For example, an Int16
        /// setting with scale 0.1 gets -3276.8 to 3276.7.
        /// </summary>
        public void SetScaleAndRangeFromScaleSettingValue(int newScaleSetting)
        {
            double oldValue = this.Scale;
            this.Scale = AppUtilities.GetScaleForCode(newScaleSetting);
            this.MinVal = GetMinValueFromSettingType(this.settingType) * this.Scale;
            this.MaxVal = GetMaxValueFromSettingType(this.settingType) * this.Scale;
            if (oldValue != this.Scale)
            { this.SendScaleChangedEvent(); }
        }

        public void SendScaleChangedEvent()
        {
            if (this.scaleChanged == null) { return; }
            this.scaleChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// Only Pdm1 and Pdm2 map to a zero-based index, 0 and 1; any other controller throws.
        /// GetPDMNumberFromECUIndex adds one to give 1 or 2.
        /// </summary>
        public static int GetPDMIndexFromECUIndex(ECUSetting.ControllerId ecuIndex)
        {
            if (ecuIndex == ECUSetting.ControllerId.Pdm1) { return 0; }
            if (ecuIndex == ECUSetting.ControllerId.Pdm2) { return 1; }
            throw new ArgumentOutOfRangeException("ecuIndex");
        }

        public static int GetPDMNumberFromECUIndex(ECUSetting.ControllerId ecuIndex)
        {
            return GetPDMIndexFromECUIndex(ecuIndex) + 1;
        }

        /// <summary>
        /// Returns true without reading for a setting of another controller, or of generation 2 or
        /// above under a non-GEN2 handler, so a caller can pass one buffer to every setting. Only
        /// the three block types can report false. The buffer must cover ECUMemAddress plus the
        /// value's size, or indexing throws.
        /// </summary>
        public bool LoadFromMemBuffer(ECUSetting.ControllerId ecuIndex, byte[] buffer)
        {
            if (ecuIndex != this.ECUIndex) return true;
            if (this.Generation >= 2 && !this.ParentSettingsHandler.isGEN2) return true;

            bool success = true;

            switch (settingType)
            {
                case SettingType.Byte:
                    _ValueObject = buffer[ECUMemAddress];
                    break;
                case SettingType.UInt16:
                    // BitConverter reads in host byte order, which on little-endian hosts matches
                    // the WriteLittleEndian calls in SaveToMemBuffer.
                    _ValueObject = BitConverter.ToUInt16(buffer, (int)ECUMemAddress);
                    break;
                case SettingType.Int16:
                    _ValueObject = BitConverter.ToInt16(buffer, (int)ECUMemAddress);
                    break;
                case SettingType.UInt32:
                    _ValueObject = BitConverter.ToUInt32(buffer, (int)ECUMemAddress);
                    break;
                case SettingType.Int32:
                    _ValueObject = BitConverter.ToInt32(buffer, (int)ECUMemAddress);
                    break;
                case SettingType.String:
                    // Decodes the whole ArraySizeX-byte field and keeps the text before the first
                    // NUL; for example bytes "RPM\0xx" give "RPM". Assigning through ValueString
                    // applies its cleaning and truncation and may already raise SettingChanged.
                    string tempStr = new ASCIIEncoding().GetString(buffer, (int)ECUMemAddress, _ArraySizeX);
                    if (tempStr.IndexOf("\0") != -1)
                    {
                        tempStr = tempStr.Substring(0, tempStr.IndexOf("\0"));
                    }
                    tempStr = tempStr.TrimEnd('\0');
                    ValueString = tempStr;
                    break;
                case SettingType.List:
                    EcuTable vlist = null;
                    // The live list object loads its cells in place from the buffer.
                    GetListReference(ref vlist);
                    vlist.LoadFromByteArray(ref buffer, ECUMemAddress);
                    break;
                case SettingType.Table:
                    MapTable vtable = null;
                    GetTableReference(ref vtable);
                    vtable.LoadFromBytes(ref buffer, ECUMemAddress);
                    break;
                case SettingType.DynamicTable:
                    success = DynamicTable.LoadFromByteArray(ref buffer, (int)ECUMemAddress);
                    break;
                case SettingType.UserScript:
                    success = UserScript.LoadFromBuffer(ref buffer, (int)ECUMemAddress);
                    break;
                case SettingType.MiniScript:
                    success = MiniScript.LoadFromBuffer(ref buffer, (int)ECUMemAddress);
                    break;
                default:
                    break;
            }
            // After any load, SettingChanged is raised even if nothing changed, and the setting is
            // marked updated.
            this.UpdateInputSummary();
            if (this.settingChanged != null) { this.settingChanged(this, EventArgs.Empty); }
            this.IsUpdated = true;
            return success;
        }

        /// <summary>
        /// Uses the same controller and generation skip rules as LoadFromMemBuffer, so a save
        /// writes exactly the fields a load would read.
        /// </summary>
        public void SaveToMemBuffer(ECUSetting.ControllerId ecuIndex, ref byte[] buffer)
        {
            if (ecuIndex != this.ECUIndex) return;
            if (this.Generation >= 2 && !this.ParentSettingsHandler.isGEN2) return;

            switch (settingType)
            {
                case SettingType.Byte:
                    buffer[ECUMemAddress] = (byte)_ValueObject;
                    break;
                case SettingType.UInt16:
                    // Scalars are written little-endian at ECUMemAddress, through the same
                    // unboxing casts the constructor's types require.
                    AppUtilities.WriteLittleEndian((ushort)this._ValueObject, buffer, ECUMemAddress);
                    break;
                case SettingType.Int16:
                    AppUtilities.WriteLittleEndian((short)this._ValueObject, buffer, ECUMemAddress);
                    break;
                case SettingType.UInt32:
                    AppUtilities.WriteLittleEndian((uint)this._ValueObject, buffer, ECUMemAddress);
                    break;
                case SettingType.Int32:
                    AppUtilities.WriteLittleEndian((int)this._ValueObject, buffer, ECUMemAddress);
                    break;
                case SettingType.String:
                    string tempStr = (string)_ValueObject;
                    // Writes at most ArraySizeX - 1 characters, then zero-fills the rest of the
                    // field, so a terminator is always present and stale bytes are cleared. With
                    // ArraySizeX 8 and "AB", the field becomes 'A', 'B' and six zeros.
                    int tempArrayIndex = Math.Min(_ArraySizeX - 1, tempStr.Length);
                    asciiEncoding.GetBytes(tempStr, 0, tempArrayIndex, buffer, (int)ECUMemAddress);
                    
                    for (int i = tempArrayIndex; i < _ArraySizeX; i++)
                    {
                        buffer[ECUMemAddress + i] = 0;
                    }
                    break;
                case SettingType.List:
                    EcuTable vlist = null;
                    GetListReference(ref vlist);
                    vlist.SaveToByteArray(ref buffer, (int)ECUMemAddress);
                    break;
                case SettingType.Table:
                    MapTable vtable = null;
                    GetTableReference(ref vtable);
                    vtable.SaveToBytes(ref buffer, ECUMemAddress);
                    break;
                case SettingType.DynamicTable:
                    DynamicTable.SaveToByteArray(ref buffer, (int)ECUMemAddress);
                    break;
                case SettingType.UserScript:
                    UserScript.WriteToBuffer(ref buffer, (int)ECUMemAddress);
                    break;
                case SettingType.MiniScript:
                    MiniScript.WriteToBuffer(ref buffer, (int)ECUMemAddress);
                    break;
                default:
                    break;
            }
        }

        //-----------------------------------------------------------------------------------------------
        public void SerializeToXML(XmlWriter writer)
        {
            string s = string.Empty;

            if (this.VariableType == SettingType.DynamicTable)
            {
                DynamicTable.SerializeToXML(writer);
                return;
            }

            if (this.VariableType == SettingType.UserScript)
            {
                if (!ParentSettingsHandler.isGEN2)
                    return;

                this.UserScript.WriteXml(writer);
                return;
            }

            if (this.VariableType == SettingType.MiniScript)
            {
                this.MiniScript.WriteXml(writer);
                return;
            }

            if (this.VariableType == SettingType.Byte || this.VariableType == SettingType.UInt16 || this.VariableType == SettingType.Int16 || this.VariableType == SettingType.UInt32 || this.VariableType == SettingType.Int32)
            {
                if (NoSaveScale)
                {
                    // With NoSaveScale the raw integer is written as-is.
                    s = Convert.ToString(this.ValueIntNoScaleNativeUnit);
                }
                else
                {
                    // Native / (Scale / DefaultScale) equals raw × DefaultScale, so the saved
                    // number does not depend on the current Scale; raw 150 with DefaultScale 0.1
                    // saves as 15. InvariantCulture keeps '.' as the decimal separator.
                    s = Convert.ToString(this.ValueDoubleNativeUnit / (this.Scale / this.DefaultScale), CultureInfo.InvariantCulture);
                }
            }
            else if (this.VariableType == SettingType.String)
            {
                s = this.ValueString;
            }
            else if (this.VariableType == SettingType.List || this.VariableType == SettingType.Table)
            {
                if (this.VariableType == SettingType.List)
                {
                    EcuTable vList = this.GetList();
                    stringBuilder.Clear();
                    // List cells are joined with commas in index order, using the same raw or
                    // default-scale rule as scalars.
                    for (int i = 0; i < vList.Size; i++)
                    {
                        if (NoSaveScale) stringBuilder.Append(Convert.ToString(vList.ValueIntNoScaleNativeUnit(i)));
                        else stringBuilder.Append(Convert.ToString(vList.ValueNativeUnit(i) / (this.Scale / this.DefaultScale), CultureInfo.InvariantCulture));
                        if (i != vList.Size - 1) { stringBuilder.Append(','); }
                    }
                    s = stringBuilder.ToString();
                }
                else if (this.VariableType == SettingType.Table)
                {
                    MapTable vTable = this.GetTable();
                    stringBuilder.Clear();
                    // Each table row (height index j) becomes one line of comma-separated cells
                    // across the width, with lines joined by CRLF; cells are read as (column k,
                    // row j).
                    for (int j = 0; j < vTable.GetHeight(); j++)
                    {
                        for (int k = 0; k < vTable.GetWidth(); k++)
                        {
                            if (NoSaveScale) stringBuilder.Append(Convert.ToString(vTable.GetRawValue(k, j)));
                            else stringBuilder.Append(Convert.ToString(vTable.GetScaledValue(k, j) / (this.Scale / this.DefaultScale), CultureInfo.InvariantCulture));
                            if (k != vTable.GetWidth() - 1) { stringBuilder.Append(','); }
                        }
                        if (j != vTable.GetHeight() - 1) { stringBuilder.Append("\r\n"); }
                    }
                    s = stringBuilder.ToString();
                }
            }

            // Written as an "item1" element whose name attribute identifies the setting and whose
            // text is the value built above.
            writer.WriteStartElement("item1");
            writer.WriteAttributeString("name", this.Name);
            writer.WriteString(s);
            writer.WriteEndElement();

        }

        //-----------------------------------------------------------------------------------------------

        public void DeSerializeFromString(string settingValueString, System.Version loadedFileSoftwareVersion)
        {

            // Reverses SerializeToXML for scalars: parsed × (Scale / DefaultScale) gives native
            // units, and the native setter divides by Scale, so raw = saved / DefaultScale (saved
            // 15 with DefaultScale 0.1 gives raw 150). Parse failures are not caught here.
            if (this.VariableType == SettingType.Byte || this.VariableType == SettingType.UInt16 || this.VariableType == SettingType.Int16 || this.VariableType == SettingType.UInt32 || this.VariableType == SettingType.Int32)
            {
                if (NoSaveScale) { this.ValueIntNoScaleNativeUnit = (Int32.Parse(settingValueString)); }
                else
                {
                    double newValue = Double.Parse(settingValueString, CultureInfo.InvariantCulture) * (this.Scale / this.DefaultScale);

                    // A file from software older than updateRescaleVersion gets its value
                    // multiplied by the factor; a factor of 2 turns native 15 into 30.
                    if (updateRescaleVersion > loadedFileSoftwareVersion && updateRescaleValue != 1)
                    {
                        double finalValue = newValue * updateRescaleValue;
                        this.ValueDoubleNativeUnit = finalValue;
                    }
                    else
                    {
                        this.ValueDoubleNativeUnit = newValue;
                    }
                }
            }
            else if (this.VariableType == SettingType.String)
            {
                // String text passes through ValueString's cleaning and truncation.
                this.ValueString = (settingValueString);
            }
            else if (this.VariableType == SettingType.List || this.VariableType == SettingType.Table)
            {
                if (this.VariableType == SettingType.List)
                {
                    // Items may be separated by the lookup-table separators, commas or newlines,
                    // and empty entries are dropped. Only the first min(item count, list size)
                    // items are applied: extra items are ignored and missing ones keep their old
                    // cell values.
                    string[] valArray = settingValueString.Split(new string[] { StringLookup.GetString(-766034436), StringLookup.GetString(-765997539), StringLookup.GetString(-766004847), ",", "\r\n", "\n" }, System.StringSplitOptions.RemoveEmptyEntries);
                    ushort num = Math.Min((ushort)valArray.Length, (ushort)this.GetList().Size);
                    EcuTable vList = null;
                    this.GetListReference(ref vList);
                    for (ushort i = 0; i < num; i += 1)
                    {
                        if (NoSaveScale)
                        {
                            this.ValueIntNoScaleNativeUnit = (Int32.Parse(valArray[(int)i]));
                            // NoSaveScale lists hold raw integers, turned into native units by
                            // multiplying with Scale.
                            vList.SetValueNativeUnit(i, Int32.Parse(valArray[(int)i]) * this.Scale);
                        }
                        else
                        {
                            double newValue = Double.Parse(valArray[(int)i], CultureInfo.InvariantCulture) * (this.Scale / this.DefaultScale);
                            this.ValueDoubleNativeUnit = newValue;
                            vList.SetValueNativeUnit(i, newValue);
                        }
                    }
                }
                else if (this.VariableType == SettingType.Table)
                {
                    // Rows are split on newlines and cells on the separators. Cells past the table
                    // width and rows past its height are ignored, so three rows of five values
                    // loaded into a 4×2 table use the first four values of the first two rows.
                    string[] tableArray = settingValueString.Split(new string[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries);
                    ushort tableX = (ushort)this.GetTable().GetWidth();
                    ushort tableY = (ushort)this.GetTable().GetHeight();
                    MapTable vTable = null;
                    this.GetTableReference(ref vTable);
                    // Per-cell notifications are off while filling; they are turned back on
                    // afterwards and SendChangedEvent raises a single change for the whole table.
                    vTable.NotifyOnChange = false;
                    for (ushort j = 0; j < tableArray.Length; j = (ushort)(j + 1))
                    {
                        string[] lineArray = tableArray[(int)j].Split(new string[] { StringLookup.GetString(-766034436), StringLookup.GetString(-765997539), StringLookup.GetString(-766004847), "," }, StringSplitOptions.RemoveEmptyEntries);

                        for (ushort i2 = 0; i2 < lineArray.Length; i2 = (ushort)(i2 + 1))
                        {
                            if (i2 < tableX)
                            {
                                if (j < tableY)
                                {
                                    if (NoSaveScale)
                                    {
                                        this.ValueIntNoScaleNativeUnit = (Int32.Parse(lineArray[(int)i2]));
                                        vTable.SetScaledValue(i2, j, Int32.Parse(lineArray[(int)i2]) * this.Scale);
                                    }
                                    else
                                    {
                                        double newValue = Double.Parse(lineArray[(int)i2], CultureInfo.InvariantCulture) * (this.Scale / this.DefaultScale);
                                        this.ValueDoubleNativeUnit = newValue;
                                        vTable.SetScaledValue(i2, j, newValue);
                                    }
                                }
                            }
                        }
                    }
                    vTable.NotifyOnChange = true;
                    this.SendChangedEvent();
                }
            }
        }

        /// <summary>
        /// ANY matches every setting; any other ID must equal this setting's controller.
        /// </summary>
        internal bool MatchesEcuIndex(ControllerId ecuIndex)
        {
            if (ecuIndex == ControllerId.ANY) return true;
            return ecuIndex == this.ECUIndex;
        }

        //-----------------------------------------------------------------------------------------------

        public bool EqualTo(ECUSetting compareSetting)
        {
            if (compareSetting.VariableType != this.VariableType) return true;
            if (!compareSetting.IsLoadedFromFile) return true;

            // Scalars compare raw integers, and the getter applies force-disable on both sides.
            if (this.VariableType == SettingType.Byte || this.VariableType == SettingType.UInt16 || this.VariableType == SettingType.Int16 || this.VariableType == SettingType.UInt32 || this.VariableType == SettingType.Int32)
            {
                if (this.ValueIntNoScaleNativeUnit != compareSetting.ValueIntNoScaleNativeUnit) return false;
            }
            else if (this.VariableType == SettingType.String && this.ValueString != compareSetting.ValueString)
            {
                return false;
            }
            else if (this.VariableType == SettingType.List)
            {
                EcuTable list1 = this.GetList();
                EcuTable list2 = compareSetting.GetList();
                // Cells are compared over this list's size, index by index.
                for (int x = 0; x < list1.Size; x++)
                {
                    if (list1[x] != list2[x])
                    {
                        return false;
                    }
                }
            }
            else if (this.VariableType == SettingType.Table)
            {
                return true;
            }
            else if (this.VariableType == SettingType.DynamicTable)
            {
                // Dynamic tables must agree on the axis cell counts, the axis data sources and the
                // axis values in ECU units before any page cells are compared.
                if (DynamicTable.XAxis.AxisCellCount != compareSetting.DynamicTable.XAxis.AxisCellCount) return false;
                if (DynamicTable.YAxis.AxisCellCount != compareSetting.DynamicTable.YAxis.AxisCellCount) return false;
                if (DynamicTable.ZAxis.AxisCellCount != compareSetting.DynamicTable.ZAxis.AxisCellCount) return false;

                if (DynamicTable.XAxis.AxisDataSource != compareSetting.DynamicTable.XAxis.AxisDataSource) return false;
                if (DynamicTable.YAxis.AxisDataSource != compareSetting.DynamicTable.YAxis.AxisDataSource) return false;
                if (DynamicTable.ZAxis.AxisDataSource != compareSetting.DynamicTable.ZAxis.AxisDataSource) return false;


                if (!DynamicTable.XAxis.GetListECUUnits.SequenceEqual(compareSetting.DynamicTable.XAxis.GetListECUUnits)) return false;
                if (!DynamicTable.YAxis.GetListECUUnits.SequenceEqual(compareSetting.DynamicTable.YAxis.GetListECUUnits)) return false;
                if (!DynamicTable.ZAxis.GetListECUUnits.SequenceEqual(compareSetting.DynamicTable.ZAxis.GetListECUUnits)) return false;

                // Each Z axis cell has its own page, and every [x, y] cell of every page must
                // match.
                for (int z = 0; z < DynamicTable.ZAxis.AxisCellCount; z++)
                {
                    int valX = DynamicTable.XAxis.AxisCellCount;
                    int valY = DynamicTable.YAxis.AxisCellCount;
                    for (int x = 0; x < valX; x++)
                    {
                        for (int y = 0; y < valY; y++)
                        {
                            if (DynamicTable.TablePages[z][x, y] != compareSetting.DynamicTable.TablePages[z][x, y]) return false;
                        }
                    }
                }

            }
            else if (this.VariableType == SettingType.UserScript)
            {
                return false;
            }
            else if (this.VariableType == SettingType.MiniScript)
            {
                return false;
            }
            return true;
        }
        
        public override string ToString()
        {
            if (this.VariableType == SettingType.Byte || this.VariableType == SettingType.UInt16 || this.VariableType == SettingType.Int16 || this.VariableType == SettingType.UInt32 || this.VariableType == SettingType.Int32)
            {
                // Scalars show their display value, formatted through GraphicsHelpers.FormatNumber
                // together with Scale; the other types return fixed placeholders.
                return GraphicsHelpers.FormatNumber(this.Scale, this.ValueDouble);
            }
            else if (this.VariableType == SettingType.String)
            {
                return this.ValueString;
            }
            else if (this.VariableType == SettingType.List)
            {
                return "< list >";
            }
            else if (this.VariableType == SettingType.Table)
            {
                return "< table >";
            }
            else if (this.VariableType == SettingType.DynamicTable)
            {
                return "< dynamic table >";
            }
            else if (this.VariableType == SettingType.UserScript)
            {
                return "< user script >";
            }
            else if (this.VariableType == SettingType.MiniScript)
            {
                return "< mini script >";
            }
            return string.Empty;
        }

        /// <summary>
        /// Raw lower limits used by SetScaleAndRangeFromScaleSettingValue. Lists and tables use the
        /// Int16 range, matching their two-byte cells. Any type not listed gives 0.
        /// </summary>
        public static double GetMinValueFromSettingType(SettingType varType)
        {
            switch (varType)
            {
                case SettingType.Byte: return 0;
                case SettingType.UInt16: return 0;
                case SettingType.Int16: return Int16.MinValue;
                case SettingType.UInt32: return 0;
                case SettingType.Int32: return Int32.MinValue;
                case SettingType.String: return 0;
                case SettingType.List: return Int16.MinValue;
                case SettingType.Table: return Int16.MinValue;
                case SettingType.DynamicTable: return Int16.MinValue;
            }
            return 0;
        }

        /// <summary>
        /// Raw upper limits that pair with GetMinValueFromSettingType. String and any type not
        /// listed give 100, so a String or unlisted type has the range 0 to 100.
        /// </summary>
        public static double GetMaxValueFromSettingType(SettingType varType)
        {
            switch (varType)
            {
                case SettingType.Byte: return Byte.MaxValue;
                case SettingType.UInt16: return UInt16.MaxValue;
                case SettingType.Int16: return Int16.MaxValue;
                case SettingType.UInt32: return UInt32.MaxValue;
                case SettingType.Int32: return Int32.MaxValue;
                case SettingType.String: return 100;
                case SettingType.List: return Int16.MaxValue;
                case SettingType.Table: return Int16.MaxValue;
                case SettingType.DynamicTable: return Int16.MaxValue;
            }
            return 100;
        }
    }
}
