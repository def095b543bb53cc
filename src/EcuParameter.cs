/*
 * Models one ECU value channel: how its bytes are decoded, its scale, its limits, its value
 * converter, its labels and its user-editable flags. The constructor fixes the decode code and
 * byte width from the curve type. ReadFromBuffer then decodes a sample into RawValue and slot 0 of
 * a 32-entry history; ShiftHistory and CopyLatestSample maintain that history between reads.
 * Display values are raw × scale factor passed through the IValueConverter, and FormatValue turns
 * them into text through a label map, bit-flag names, or a number plus unit. The converter, text,
 * unit, disabled and present setters raise HasChanged only when the value differs; scale changes
 * from ApplySettingType or CopyFrom also fire the value-changed event.
 */
using FenleLin.ECUCom;
using FenleLin.Helpers;
using System;
using System.Collections.Generic;
using System.Globalization;

public sealed class EcuParameter
{
    protected ushort m_requestID;
    protected ushort DataLength;
    /// <summary>
    /// Decode code from 1 to 6 set by the constructor and switched on in ReadFromBuffer; DataLength
    /// is the number of bytes that code consumes.
    /// </summary>
    protected ushort DataType;
    protected ushort m_resolution;
    protected int Offset;
    public double MinValue;
    public double MaxValue;
    /// <summary>
    /// Last decoded number before scaling; while IsValid is false, GetScaledRawValue and
    /// GetAverageValue return 0 instead of using it.
    /// </summary>
    protected double RawValue;
    protected bool IsValid;

    private string curveURIText;

    private string valueFormattingFunctionName;
    private bool m_isDisabled;
    private string m_textValue;
    private string m_fullyTranslatedUnit;
    private bool m_usesCustomLabel;
    /// <summary>
    /// Multiplier from raw to ECU units; FormatNumber also uses it to pick how many decimals to
    /// show.
    /// </summary>
    private double m_ecuValueToDisplayValueMultiplier;
    private double m_defaultScaleFactor;
    private ECUSettingsHandler.ECUTypes m_ecuType;

    public bool HasChanged;
    public bool IsSymmetric;

    /// <summary>
    /// Set by a "displayasbits" entry in the label text; FormatValue then names each set bit
    /// instead of matching the whole value.
    /// </summary>
    private bool m_decimalDisplayValuesAsBits;
    /// <summary>
    /// Set by ReadFromBuffer and cleared by ShiftHistory, so CopyLatestSample can tell whether this
    /// cycle produced a sample.
    /// </summary>
    private bool m_valueReceived;
    private double m_changeThreshold;

    /// <summary>
    /// Used unless the constructor's converter name is non-empty and replaces it through the
    /// registry.
    /// </summary>
    IValueConverter m_valueConverter = new EcuValueConverter();

    private string m_alias = string.Empty;

    // To support multisample curves
    private int m_multiSampleCount = 1;

    /// <summary>
    /// Sample history with slot 0 as newest; averaging reads only the first m_multiSampleCount
    /// slots.
    /// </summary>
    double[] m_multiSampleReadValues = new double[32];

    private bool m_isPresent = true;

    public string ConverterName = string.Empty;
    public string ValueMapText = string.Empty;
    public int ChoiceIndex = -1;
    public string SourceName = string.Empty;
    public string TargetName = string.Empty;

    /// <summary>
    /// Label keys are either raw-unit values, matched after dividing the display value by the
    /// scale, or powers of two in bit mode.
    /// </summary>
    private Dictionary<double, string> _decimalDisplayValues = new Dictionary<double, string>();

    /// <summary>
    /// The scale is set before SetDefaultScaleFactor copies it, so the default starts equal to the
    /// initial scale; building a disabled channel leaves HasChanged true, because SetEnabled sees
    /// the flag flip from its false starting value.
    /// </summary>
    public EcuParameter(string curveType, ushort requestID, string curveUriTxt, string valueFormatting, double minValue, double maxValue, double ecuValMultiplier, ushort resolution, int offset, bool disabled, string decimalDisplayValues, string converterName, int choiceIndex, string sourceName, string targetName, bool symmetric)
    {
        IsValid = false;

        this.m_requestID = requestID;

        this.MinValue = minValue;
        this.MaxValue = maxValue;

        SetScaleFactor(ecuValMultiplier);

        this.curveURIText = curveUriTxt;
        this.valueFormattingFunctionName = valueFormatting;

        this.m_resolution = resolution;
        this.Offset = offset;
        SetEnabled(!disabled);

        SourceName = sourceName;
        TargetName = targetName;
        IsSymmetric = symmetric;

        SetDefaultScaleFactor(GetScaleFactor());
        ChoiceIndex = choiceIndex;

        ParseValueLabels(decimalDisplayValues);
        ValueMapText = decimalDisplayValues;

        SetConverterByName(converterName);
        ConverterName = converterName;

        // Unknown curve types fall back to unsigned 16-bit, the same as CurveDataType_u16: code 2,
        // 2 bytes.
        if (curveType==TableMemoryHandler.CurveDataType_Square)
        {
            DataType = 1;
            DataLength = 1;
        }
        else if (curveType==TableMemoryHandler.CurveDataType_u16)
        {
            DataType = 2;
            DataLength = 2;
        }
        else if (curveType == TableMemoryHandler.CurveDataType_s16)
        {
            DataType = 3;
            DataLength = 2;
        }
        else if (curveType == TableMemoryHandler.CurveDataType_u32)
        {
            DataType = 4;
            DataLength = 4;
        }
        else if (curveType == TableMemoryHandler.CurveDataType_s32)
        {
            DataType = 5;
            DataLength = 4;
        }
        else if (curveType == TableMemoryHandler.CurveDataType_Wu16)
        {
            DataType = 6;
            DataLength = 2;
        }
        else
        {
            DataType = 2;
            DataLength = 2;
        }
    }

    public IValueConverter GetConverter()
    {
        return m_valueConverter;
    }

    /// <summary>
    /// Only a converter of a different class marks the channel changed; swapping in another
    /// instance of the same class does not.
    /// </summary>
    public void SetConverter(IValueConverter vc)
    {
        if (m_valueConverter.GetType() != vc.GetType())
            HasChanged = true;

        this.m_valueConverter = vc;
    }

    public override string ToString()
    {
        return FormatValue(GetDisplayValue());
    }

    public string FormatCurrentValue()
    {
        return FormatValue(GetAverageDisplayValue());
    }

    /// <summary>
    /// Bit mode wins over the value-label map, and the map wins over plain number formatting.
    /// </summary>
    public string FormatValue(double inVal)
    {
        if(m_decimalDisplayValuesAsBits)
        {
            // The cast truncates, and only bits 0 to 15 are examined.
            int val = (int)inVal;
            List<string> decVals = new List<string>();
            //loop ever bit and see if its set
            for (int i = 0;  i < 16; i++)
            {
                if ((val & (1<<i)) != 0)
                {
                    //if it is set lookup 2^i and add decimal value to list
                    foreach (KeyValuePair<double, string> item in _decimalDisplayValues)
                    {
                        if (Object.Equals(item.Key, (double)(1 << i)))
                        {
                            decVals.Add(item.Value);
                            continue;
                        }
                    }


                }
            }
            // When no set bit has a label, the label keyed 0 is used if present, otherwise empty
            // text.
            if (decVals.Count == 0)
            {
                foreach (KeyValuePair<double, string> item in _decimalDisplayValues)
                {
                    if (Object.Equals(item.Key, (double)0))
                    {
                        return item.Value; 
                    }
                }
                return string.Empty;
            }

            string returnVal = string.Empty;
            for (int i = 0; i < decVals.Count; i++)
            {
                returnVal += decVals[i];
                if (i != decVals.Count-1)
                {
                    returnVal += " | ";
                }

            }
            return returnVal;
        }

        if (_decimalDisplayValues.Keys.Count > 0)
        {
            foreach (KeyValuePair<double, string> item in _decimalDisplayValues)
            {
                // Exact double comparison: with scale 0.1, a display value of 2.5 matches key 25.
                if (Object.Equals(item.Key, inVal / GetScaleFactor()))
                {
                    return item.Value;
                }
            }
        }

        string valToReturn = FormatNumber(inVal);

        if (valueFormattingFunctionName != null)
        {
            // A unit is added when the template is non-null and either non-empty or the converter
            // supplies its own unit.
            if (valueFormattingFunctionName != string.Empty || m_valueConverter.UnitValid())
            {
                valToReturn += " " + this.GetUnitLabel();
            }
        }

        return valToReturn;
    }

    public string FormatNumber(double inVal)
    {
        string AdjustedToDisp;

        // Rounding to 7 places absorbs float error, so a scale of 0.1 and an adjustment of 1 give
        // exactly 0.1 and the "0.0" format; other products such as 0.05 get general formatting.
        double adjAdjDec = Math.Round(GetScaleFactor() * m_valueConverter.GetDisplayDecimalAdjustment(), 7);

        if (adjAdjDec == 0)
        {
            AdjustedToDisp = string.Format(CultureInfo.InvariantCulture, "{0}", inVal);
        }
        else if (adjAdjDec == 0.1)
        {
            AdjustedToDisp = string.Format(CultureInfo.InvariantCulture, "{0:0.0}", inVal);
        }
        else if (adjAdjDec == 0.01)
        {
            AdjustedToDisp = string.Format(CultureInfo.InvariantCulture, "{0:0.00}", inVal);
        }
        else if (adjAdjDec == 0.001)
        {
            AdjustedToDisp = string.Format(CultureInfo.InvariantCulture, "{0:0.000}", inVal);
        }
        else if (adjAdjDec == 0.0001)
        {
            AdjustedToDisp = string.Format(CultureInfo.InvariantCulture, "{0:0.0000}", inVal);
        }
        else
        {
            AdjustedToDisp = string.Format(CultureInfo.InvariantCulture, "{0}", inVal);
        } 

        return AdjustedToDisp;
    }

    public double GetDisplayValue()
    {
        // An invalid reading reaches the converter as 0 rather than as a stale value.
        return GetConverter().ECUValueToDisplayValue(GetScaledRawValue(), GetScaleFactor());
    }

    public double GetScaledRawValue()
    {
        if(IsValid)
        {
            return RawValue * GetScaleFactor();
        }
        else
        {
            return 0;
        }
    }

    public string GetAlias()
    {
        return m_alias;
    }

    public void SetAlias(string alias)
    {
        m_alias = alias;
    }

    public bool GetUsesCustomLabel()
    {
        return m_usesCustomLabel;
    }

    public void SetUsesCustomLabel(bool b)
    {
        m_usesCustomLabel = b;
    }

    public double GetAverageDisplayValue()
    {
        return GetConverter().ECUValueToDisplayValue(GetAverageValue(), GetScaleFactor());
    }

    /// <summary>
    /// Mean of the newest GetSampleCount samples, then scaled; for example 10, 12, 14 and 16 with
    /// scale 0.5 give 13 × 0.5 = 6.5.
    /// </summary>
    public double GetAverageValue()
    {
        if (IsValid)
        {
            double multisampleSum = 0;
            for (int i = 0; i < GetSampleCount(); i++)
            {
                multisampleSum += m_multiSampleReadValues[i];
            }
            multisampleSum /= GetSampleCount();


            return multisampleSum * GetScaleFactor();
        }
        else
        {
            return 0;
        }
    }

    public int GetSampleCount()
    {
        return m_multiSampleCount;
    }

    public void SetSampleCount(int count)
    {
        m_multiSampleCount = count;
    }

    public double GetScaleFactor()
    {
        return m_ecuValueToDisplayValueMultiplier;
    }

    /// <summary>
    /// Private, so the scale changes only through the constructor, ApplySettingType and CopyFrom.
    /// </summary>
    private void SetScaleFactor(double scaler)
    {
        m_ecuValueToDisplayValueMultiplier = scaler;
    }

    public double GetDefaultScaleFactor()
    {
        return m_defaultScaleFactor;
    }

    public void SetDefaultScaleFactor(double scaler)
    {
        m_defaultScaleFactor = scaler;
    }

    /// <summary>
    /// The stored limits are treated as ECU-unit values and converted with the current scale, like
    /// readings.
    /// </summary>
    public double GetMinDisplayValue()
    {
        return GetConverter().ECUValueToDisplayValue(GetMinValue(), GetScaleFactor());
    }

    public double GetMaxDisplayValue()
    {
        return GetConverter().ECUValueToDisplayValue(GetMaxValue(), GetScaleFactor());
    }

    public double GetMinValue()
    {
        return MinValue;
    }

    public double GetMaxValue()
    {
        return MaxValue;
    }

    public ECUSettingsHandler.ECUTypes GetEcuType()
    {
        return m_ecuType;
    }

    public void SetEcuType(ECUSettingsHandler.ECUTypes ecuType)
    {
        m_ecuType = ecuType;
    }

    public string GetTextValue()
    {
        return m_textValue;
    }

    public void SetTextValue(string txt)
    {
        if (m_textValue != txt)
            HasChanged = true;

        m_textValue = txt;
    }

    public string GetUnitName()
    {
        return m_fullyTranslatedUnit;
    }

    public void SetUnitName(string unitName)
    {
        if (m_fullyTranslatedUnit != unitName)
            HasChanged = true;

        m_fullyTranslatedUnit = unitName;
    }

    /// <summary>
    /// Starts from the same choice as GetLabel, then either removes the looked-up placeholder or
    /// replaces it with the user text between a looked-up prefix and suffix; the text is left out
    /// when it is empty or the channel is disabled or absent.
    /// </summary>
    public string GetFullLabel()
    {
        string label = curveURIText;
        if (GetUsesCustomLabel())
        {
            if (GetAlias() != string.Empty)
            {
                label = GetAlias();
            }
        }

        if (GetTextValue() == string.Empty || !IsEnabled())
        {
            return label.Replace(StringLookup.GetString(-766021677), string.Empty);
        }
        return label.Replace(StringLookup.GetString(-766021677), StringLookup.GetString(-766025085) + m_textValue + StringLookup.GetString(-766025061));
    }

    public string GetLabel()
    {
        string label = curveURIText;
        if (GetUsesCustomLabel())
        {
            if (GetAlias() != string.Empty)
            {
                label = GetAlias();
            }
        }
        return label;
    }

    public string GetFormatTemplate()
    {
        return valueFormattingFunctionName;
    }

    /// <summary>
    /// The converter's own unit takes priority; otherwise the template's placeholder token is
    /// replaced with the translated unit name.
    /// </summary>
    public string GetUnitLabel()
    {
        if (m_valueConverter.UnitValid())
        {
            return m_valueConverter.GetUnit();
        }
        else
        {
            return valueFormattingFunctionName.Replace("ECUeditVar", this.m_fullyTranslatedUnit);
        }
    }

    public ushort GetId()
    {
        return m_requestID;
    }

    public int GetOffset()
    {
        return Offset;
    }

    public bool GetIsDisabled()
    {
        return m_isDisabled;
    }

    public void SetIsDisabled(bool b)
    {
        if (m_isDisabled != b)
            HasChanged = true;

        m_isDisabled = b;
    }

    /// <summary>
    /// Enabled means both not disabled by the user and present.
    /// </summary>
    public bool IsEnabled()
    {
        if (m_isDisabled)
        {
            return false;
        }
        return GetIsPresent();
    }

    public void SetEnabled(bool enable)
    {
        // The equality test is true exactly when the new state differs from the current one,
        // because m_isDisabled is the inverse of enable.
        if (m_isDisabled == enable)
            HasChanged = true;

        m_isDisabled = !enable;
    }

    public bool GetIsPresent()
    {
        return m_isPresent;
    }

    public void SetIsPresent(bool b)
    {
        if (m_isPresent != b)
            HasChanged = true;

        m_isPresent = b;
    }

    public ushort GetDataLength()
    {
        return DataLength;
    }

    public ushort GetResolution()
    {
        return m_resolution;
    }

    /// <summary>
    /// Input is semicolon-separated "key=text" entries with invariant-culture numeric keys, e.g.
    /// "0=Off;1=On" gives {0: Off, 1: On}. Entries without exactly one '=' or with an unparsable
    /// key are skipped, and a repeated key makes Dictionary.Add throw.
    /// </summary>
    public void ParseValueLabels(string decimalDisplayValues)
    {
        // Empty input returns before the clear, so earlier labels and bit mode are kept.
        if (decimalDisplayValues == string.Empty)
        {
            return;
        }

        _decimalDisplayValues.Clear();
        m_decimalDisplayValuesAsBits = false;
        string[] subStrings = decimalDisplayValues.Split(new char[] { ';' });
        for (int i = 0; i < subStrings.Length; i++)
        {
            if (subStrings[i].ToLower() == "displayasbits")
            {
                m_decimalDisplayValuesAsBits = true;
                continue;
            }
            string[] subSubStrings = subStrings[i].Split(new char[] { '=' });
            if (subSubStrings.Length == 2)
            {

                double intKey = 0;

                if (Double.TryParse(subSubStrings[0], NumberStyles.Float, CultureInfo.InvariantCulture, out intKey))
                {
                    _decimalDisplayValues.Add(intKey, subSubStrings[1]);
                }
                
            }
        }
    }

    /// <summary>
    /// Rebuilds entries in the form ParseValueLabels reads, with the bit-mode marker last.
    /// </summary>
    public string[] GetValueLabels()
    {
        List<string> vals = new List<string>();
        foreach (KeyValuePair<double, string> item in _decimalDisplayValues)
        {
            vals.Add(item.Key.ToString(CultureInfo.InvariantCulture) + "=" + item.Value);
        }
        if(m_decimalDisplayValuesAsBits)
        {
            vals.Add("displayasbits");
        }
        return vals.ToArray();
    }

    private void SetConverterByName(string converterName)
    {
        if (converterName != string.Empty)
        {
            m_valueConverter = ConverterRegistry.ConverterByName(converterName);
        }
    }

    public double GetChangeThreshold()
    {
        return m_changeThreshold;
    }

    private void SetChangeThreshold(double threshold)
    {
        m_changeThreshold = threshold;
    }

    public void ReadFromBuffer(ref byte[] RawData, int startbyte, double scaler)
    {
        // An out-of-range read only marks the channel invalid; RawValue, the history and the
        // received flag stay as they were.
        if (startbyte + DataLength > RawData.Length)
        {
            IsValid = false;
            return;
        }
        IsValid = true;

        double oldValue = RawValue;

        switch (DataType)
        {
            case 1:
                RawValue = RawData[startbyte]; 
                break;
            case 2:
                // BitConverter reads in the machine's byte order.
                RawValue = BitConverter.ToUInt16(RawData, startbyte);
                break;
            case 3:
                RawValue = BitConverter.ToInt16(RawData, startbyte);
                break;
            case 4:
                RawValue = BitConverter.ToUInt32(RawData, startbyte);
                break;
            case 5:
                RawValue = BitConverter.ToInt32(RawData, startbyte);  
                break;
            case 6:
                UInt16 t_inV = BitConverter.ToUInt16(RawData, startbyte);
                // The top bit marks a ×10 value: 0x8005 decodes to 5 × 10 = 50, while 0x0005 stays
                // 5.
                if((t_inV & 0x8000)!=0)//simple and stupid way to decode the the value since it only contains 15 bits as the 16th is switched
                {
                    t_inV = (UInt16)(t_inV & ~(0x8000));
                    RawValue = t_inV * 10;
                }
                else
                {
                    RawValue = t_inV;
                }

                break;
            default:
                IsValid = true;
                break;
        }

        // The threshold is taken from the caller's scaler only when the decoded value changed.
        if (oldValue!= RawValue)
        {
            SetChangeThreshold(scaler);
        }

        m_multiSampleReadValues[0] = RawValue;

        m_valueReceived = true;
    }

    /// <summary>
    /// Moves every sample one slot older and drops slot 31; clearing the flag lets CopyLatestSample
    /// fill slot 0 if no read follows.
    /// </summary>
    public void ShiftHistory()
    {
        m_valueReceived = false;
        for (int i = 31; i > 0; i--)//start at 31 we dont need to move 0 since it will be overwritten
        {
            m_multiSampleReadValues[i] = m_multiSampleReadValues[i - 1];
        }
    }

    /// <summary>
    /// Without a new read, slot 0 repeats the previous sample, so the average is not pulled toward
    /// a stale slot-0 value.
    /// </summary>
    public void CopyLatestSample()
    {
        if (!m_valueReceived)
        {
            m_multiSampleReadValues[0] = m_multiSampleReadValues[1];
        }
    }

    public void MarkInvalid()
    {
        IsValid = false;
    }

    #region EventStuff
    private EventHandler ValueChangedEvent;

    /// <summary>
    /// Lock-free add: the delegate is swapped in only if no other thread changed it meanwhile,
    /// otherwise the loop retries with the newer value.
    /// </summary>
    public void AddValueChanged(EventHandler eh)
    {
        EventHandler ev = ValueChangedEvent;
        EventHandler assumedValue;
        do
        {
            assumedValue = ev;
            EventHandler newValue = (EventHandler)Delegate.Combine(assumedValue, eh);
            ev = System.Threading.Interlocked.CompareExchange<EventHandler>(ref ValueChangedEvent, newValue, assumedValue);
        } while (ev != assumedValue);
    }

    public void RemoveValueChanged(EventHandler eh)
    {
        EventHandler ev = ValueChangedEvent;
        EventHandler assumedValue;
        do
        {
            assumedValue = ev;
            EventHandler newValue = (EventHandler)Delegate.Remove(assumedValue, eh);
            ev = System.Threading.Interlocked.CompareExchange<EventHandler>(ref ValueChangedEvent, newValue, assumedValue);
        } while (ev != assumedValue);
    }
    #endregion

    /// <summary>
    /// The limits are reset to the UInt16 setting-type range times the new scale even when the
    /// scale is unchanged; the event fires only when it changed.
    /// </summary>
    public void ApplySettingType(int code)
    {
        double oldScale = GetScaleFactor();
        SetScaleFactor(AppUtilities.GetScaleForCode(code));

        MinValue = ECUSetting.GetMinValueFromSettingType(ECUSetting.SettingType.UInt16) * GetScaleFactor();
        MaxValue = ECUSetting.GetMaxValueFromSettingType(ECUSetting.SettingType.UInt16) * GetScaleFactor();

        if (GetScaleFactor() != oldScale)
        {
            HasChanged = true;
            ValueChangedEvent?.Invoke(this, EventArgs.Empty);
        }
    }

    public void CopyFrom(EcuParameter other)
    {
        double oldScale = GetScaleFactor();
        SetScaleFactor(other.GetScaleFactor());

        // Symmetric channels mirror the other channel's maximum: a max of 100 gives −100 to 100,
        // ignoring its minimum.
        if (IsSymmetric)
        {
            MinValue = -other.GetMaxValue();
            MaxValue = other.GetMaxValue();
        }
        else
        {
            MinValue = other.GetMinValue();
            MaxValue = other.GetMaxValue();
        }

        if (GetScaleFactor() != oldScale)
        {
            HasChanged = true;
            ValueChangedEvent?.Invoke(this, EventArgs.Empty);
        }
    }

    #region Names the realtime handler's callers use
    /// <summary>
    /// Time (seconds since the program started) of the realtime image this value was last read from.
    /// </summary>
    public double LastUpdatedTimestamp;

    /// <summary>
    /// Widens the ushort request ID to int.
    /// </summary>
    public int Index { get { return GetId(); } }

    /// <summary>
    /// The group the channel is listed under.
    /// </summary>
    public int Group;

    /// <summary>
    /// The name the channel is defined and looked up by.
    /// </summary>
    public string NameFromXML { get { return curveURIText; } }

    /// <summary>
    /// Name of the setting whose value selects this channel's scale (ApplySettingType); empty when
    /// the scale is fixed.
    /// </summary>
    public string ScaleLinkSettingName = string.Empty;

    /// <summary>
    /// Position of the channel's name in the dash display's name table.
    /// </summary>
    public int MDashNameItemIndex;

    public string Name { get { return GetFullLabel(); } }

    /// <summary>
    /// The text put in place of the name's placeholder.
    /// </summary>
    public string UserName { get { return GetTextValue(); } set { SetTextValue(value); } }

    public string Unit { get { return GetUnitLabel(); } }

    public string UserUnit { get { return GetUnitName(); } set { SetUnitName(value); } }

    public bool HideToUser { get { return GetIsDisabled(); } set { SetIsDisabled(value); } }

    public bool VisibleToUser { get { return IsEnabled(); } set { SetEnabled(value); } }

    public double Value { get { return GetDisplayValue(); } }

    public double ValueNativeUnit { get { return GetScaledRawValue(); } }

    public double ValueFiltered { get { return GetAverageDisplayValue(); } }

    public double Scale { get { return GetScaleFactor(); } }

    public double DefaultScale { get { return GetDefaultScaleFactor(); } }

    public IValueConverter ValueConverter { get { return GetConverter(); } set { SetConverter(value); } }

    public int FilterLength { get { return GetSampleCount(); } set { SetSampleCount(value); } }

    /// <summary>
    /// Uses the same handler list that ApplySettingType and CopyFrom invoke.
    /// </summary>
    public event EventHandler ScaleChanged { add { AddValueChanged(value); } remove { RemoveValueChanged(value); } }

    public string FormatAsString(double value)
    {
        return FormatValue(value);
    }

    public string FormatAsStringNoUnit(double value)
    {
        return FormatNumber(value);
    }

    public string ToStringFiltered()
    {
        return FormatCurrentValue();
    }
    #endregion
}
