/// <summary>
/// Holds one calibration entry: a number and channel, name, code, unit and description text, a
/// decimal minimum, maximum and default, and an integer precision. The constructor fills every
/// field through the public setters. Each getter and setter reads or writes one field with no
/// checks, so a record can be changed after creation and keeps whatever values it was given.
/// </summary>
public sealed class CalibrationRecord
{
    private int number;
    private int channel;
    private string name;
    private string unit;
    private string description;
    private string code;
    /// <summary>
    /// Minimum, maximum and default are stored as given; nothing here makes min ≤ default ≤ max, so
    /// callers must check the range themselves.
    /// </summary>
    private decimal minValue;
    private decimal maxValue;
    private decimal defaultValue;
    private int precision;

    /// <summary>
    /// Four string parameters sit near each other in different roles (name, code, then description
    /// before unit), so swapped arguments still compile without error.
    /// </summary>
    public CalibrationRecord(int iNumber, int iChannel, string sName, string sCode, decimal dMin, decimal dMax, decimal dDefault, int iPrecision, string sDescription, string sUnit)
    {
        this.SetNumber(iNumber);
        this.SetChannel(iChannel);
        this.SetName(sName);
        this.SetCode(sCode);
        this.SetMinValue(dMin);
        this.SetMaxValue(dMax);
        this.SetDefaultValue(dDefault);
        this.SetPrecision(iPrecision);
        this.SetUnit(sUnit);
        this.SetDescription(sDescription);
    }

    public int GetNumber()
    {
        return this.number;
    }

    public void SetNumber(int value)
    {
        this.number = value;
    }

    public int GetChannel()
    {
        return this.channel;
    }

    public void SetChannel(int value)
    {
        this.channel = value;
    }

    public string GetName()
    {
        return this.name;
    }

    public void SetName(string name)
    {
        this.name = name;
    }

    public string GetUnit()
    {
        return this.unit;
    }

    public void SetUnit(string unit)
    {
        this.unit = unit;
    }

    public string GetDescription()
    {
        return this.description;
    }

    public void SetDescription(string description)
    {
        this.description = description;
    }

    public string GetCode()
    {
        return this.code;
    }

    public void SetCode(string code)
    {
        this.code = code;
    }

    public decimal GetMinValue()
    {
        return this.minValue;
    }

    public void SetMinValue(decimal value)
    {
        this.minValue = value;
    }

    public decimal GetMaxValue()
    {
        return this.maxValue;
    }

    public void SetMaxValue(decimal value)
    {
        this.maxValue = value;
    }

    public decimal GetDefaultValue()
    {
        return this.defaultValue;
    }

    public void SetDefaultValue(decimal value)
    {
        this.defaultValue = value;
    }

    public int GetPrecision()
    {
        return this.precision;
    }

    public void SetPrecision(int value)
    {
        this.precision = value;
    }
}
