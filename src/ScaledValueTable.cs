/*
 * Keeps count values in raw form and shows them through one realtime channel, chosen by
 * channelIndex. The indexer multiplies raw values by the ratio of that channel's current to
 * default scale factor and passes them through the channel's converter with its scale factor.
 * SetChannelIndex rebinds the change handler, so channel updates raise the setting's scale-changed
 * event. WriteXml and ReadXml store the raw values as invariant-culture text.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Xml;
using FenleLin.ECUCom;

public sealed class ScaledValueTable
{
    private string name;

    private ECUSetting ecuSetting;

    private EcuParameter realtimeChannel;

    /// <summary>
    /// Kept in a field so the same delegate is passed to AddValueChanged and later to
    /// RemoveValueChanged.
    /// </summary>
    private EventHandler valueChangedHandler;

    private bool optionFlag;

    private int count = 1;

    private int channelIndex = 61;

    private double[] rawValues = new double[1];

    private StringBuilder textBuilder = new StringBuilder();

    public ScaledValueTable(string tableName, ECUSetting setting)
    {
        SetName(tableName);
        SetEcuSetting(setting);

        valueChangedHandler = OnChannelValueChanged;
    }

    public string GetName()
    {
        return name;
    }

    private void SetName(string tableName)
    {
        name = tableName;
    }

    public ECUSetting GetEcuSetting()
    {
        return ecuSetting;
    }

    public void SetEcuSetting(ECUSetting setting)
    {
        ecuSetting = setting;
    }

    public int GetCount()
    {
        return count;
    }

    public void SetCount(int newCount)
    {
        if (newCount != rawValues.Length)
        {
            Array.Resize(ref rawValues, newCount);
        }

        count = newCount;
    }

    public int GetChannelIndex()
    {
        return channelIndex;
    }

    /// <summary>
    /// An index whose RTDataHandler entry is null falls back to 61, the initial value; the handler
    /// is rebound either way.
    /// </summary>
    public void SetChannelIndex(int index)
    {
        if (GetEcuSetting().ParentSettingsHandler.RTDataHandler[index] == null)
        {
            channelIndex = 61;
        }
        else
        {
            channelIndex = index;
        }

        RebindRealtimeChannel();
    }

    /// <summary>
    /// Detaches from the previous channel before attaching to the current one, so repeated calls do
    /// not leave a handler on a channel no longer in use.
    /// </summary>
    public void RebindRealtimeChannel()
    {
        if (realtimeChannel != null)
        {
            realtimeChannel.RemoveValueChanged(valueChangedHandler);
            realtimeChannel = null;
        }

        realtimeChannel = GetRealtimeChannel();
        GetRealtimeChannel().AddValueChanged(valueChangedHandler);
    }

    private void OnChannelValueChanged(object sender, EventArgs args)
    {
        if (realtimeChannel != null)
        {
            GetEcuSetting().SendScaleChangedEvent();
        }
    }

    public EcuParameter GetRealtimeChannel()
    {
        return GetEcuSetting().ParentSettingsHandler.RTDataHandler[GetChannelIndex()];
    }

    /// <summary>
    /// The getter scales the raw value by GetScaleRatio and converts it for display; the setter
    /// converts back to ECU form and divides by the ratio. With a scale factor of 0.5 and a default
    /// of 0.25, the ratio is 2, so raw 10 reaches the converter as 20.
    /// </summary>
    public double this[int index]
    {
        get
        {
            return GetRealtimeChannel().GetConverter().ECUValueToDisplayValue(rawValues[index] * GetScaleRatio(), GetRealtimeChannel().GetScaleFactor());
        }
        set
        {
            rawValues[index] = GetRealtimeChannel().GetConverter().DisplayValueToECUValue(value, GetRealtimeChannel().GetScaleFactor(), false) / GetScaleRatio();
        }
    }

    public List<double> GetScaledValues()
    {
        List<double> list = new List<double>();
        for (int i = 0; i < GetCount(); i++)
        {
            list.Add(this[i]);
        }

        return list;
    }

    /// <summary>
    /// Each value becomes raw times ratio divided by the channel's scale factor, clamped to the
    /// short range before Convert.ToInt16, which rounds to the nearest integer. Raw 100 with ratio
    /// 2 and factor 0.5 gives 400; a result of 40000 becomes 32767.
    /// </summary>
    public List<short> GetRawValues()
    {
        List<short> list = new List<short>();
        for (int i = 0; i < GetCount(); i++)
        {
            double num = 1.0;
            if (GetRealtimeChannel() != null)
            {
                num = GetRealtimeChannel().GetScaleFactor();
            }

            double num2 = rawValues[i] * GetScaleRatio() / num;
            num2 = GraphicsHelpers.ClampDouble(num2, -32768.0, 32767.0);
            list.Add(Convert.ToInt16(num2));
        }

        return list;
    }

    /// <summary>
    /// Writes through the indexer, so values are in display form; the list must not hold more
    /// entries than the array.
    /// </summary>
    public void SetScaledValues(List<double> values)
    {
        for (int i = 0; i < values.Count; i++)
        {
            this[i] = values[i];
        }
    }

    /// <summary>
    /// Divides by the ratio only and skips the converter, so values must already be in ECU form.
    /// </summary>
    public void SetRawFromScaled(List<double> values)
    {
        for (int i = 0; i < values.Count; i++)
        {
            rawValues[i] = values[i] / GetScaleRatio();
        }
    }

    public void SetValuesFromSource(EcuTable table, int index)
    {
        SetRawFromScaled(table.GetScaledValues(index));
    }

    public void WriteXml(XmlWriter writer)
    {
        writer.WriteStartElement(StringLookup.GetString(-766098582));

        writer.WriteAttributeString(StringLookup.GetString(-766047362), GetName());
        writer.WriteAttributeString(StringLookup.GetString(-766098489), count.ToString());
        writer.WriteAttributeString(StringLookup.GetString(-766098453), GetChannelIndex().ToString());
        writer.WriteAttributeString(StringLookup.GetString(-766098448), optionFlag.ToString());

        writer.WriteString(FormatRawValues());

        writer.WriteEndElement();
    }

    /// <summary>
    /// Convert gives 0 and false for missing attributes. count is set directly, while
    /// ParseValueText sizes the array and reads at most count values.
    /// </summary>
    public void ReadXml(XmlReader reader)
    {
        count = Convert.ToInt32(reader.GetAttribute(StringLookup.GetString(-766098489)));
        SetChannelIndex(Convert.ToInt32(reader.GetAttribute(StringLookup.GetString(-766098453))));
        optionFlag = Convert.ToBoolean(reader.GetAttribute(StringLookup.GetString(-766098448)));

        string text = reader.ReadElementString();
        if (text != null)
        {
            ParseValueText(text, count);
        }
    }

    /// <summary>
    /// The invariant culture keeps the decimal point independent of locale; values are joined by
    /// commas with no trailing comma.
    /// </summary>
    private string FormatRawValues()
    {
        textBuilder.Clear();
        for (int i = 0; i < GetCount(); i++)
        {
            textBuilder.Append(Convert.ToString(rawValues[i], CultureInfo.InvariantCulture));

            if (i != GetCount() - 1)
            {
                textBuilder.Append(',');
            }
        }

        return textBuilder.ToString();
    }

    /// <summary>
    /// Splits on any of the separator strings, dropping empty entries, and keeps at most maxCount
    /// values, resizing the array to that number. For three values and maxCount 2, rawValues gets
    /// two entries. A non-numeric entry makes double.Parse throw.
    /// </summary>
    public void ParseValueText(string text, int maxCount)
    {
        string[] separator = new string[5]
        {
            StringLookup.GetString(-766034436), StringLookup.GetString(-765997539), StringLookup.GetString(-766004847), StringLookup.GetString(-766035404), StringLookup.GetString(-766035397)
        };
        string[] array = text.Split(separator, StringSplitOptions.RemoveEmptyEntries);
        int num = Math.Min(maxCount, array.Length);
        if (num != rawValues.Length)
        {
            rawValues = new double[num];
        }

        for (int i = 0; i < num; i++)
        {
            rawValues[i] = double.Parse(array[i], CultureInfo.InvariantCulture);
        }
    }

    /// <summary>
    /// Without a channel, the ratio is 1, so raw values are used unscaled.
    /// </summary>
    private double GetScaleRatio()
    {
        if (GetRealtimeChannel() == null)
        {
            return 1.0;
        }

        return GetRealtimeChannel().GetScaleFactor() / GetRealtimeChannel().GetDefaultScaleFactor();
    }
}
