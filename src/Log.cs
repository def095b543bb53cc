using System;

using FenleLin.Helpers;

/// <summary>
/// Holds a label, an identifier, an arbitrary payload and a cached validity flag that only Validate
/// refreshes.
/// </summary>
public sealed class KeyedFlag
{
    public string Label;
    public Guid Id;
    public bool IsValid;
    public object Payload;
    /// <summary>
    /// Overwrites IsValid with the PowerSchemes.IsActiveScheme result for Id and returns it, so
    /// reading IsValid without calling this gives the last stored result.
    /// </summary>
    public bool Validate()
    {
        IsValid = PowerSchemes.IsActiveScheme(Id);
        return IsValid;
    }
}

/// <summary>
/// Conversion from ECU value to display Units for Distance (controlled by the selected UnitsDistance)
/// </summary>
public sealed class DistanceValueConverter2 : IValueConverter
{
    /// <summary>
    /// Divides by 0.621371192 when the current units are MILE_FEET, or whenever descale is true
    /// regardless of units, then rounds to the places pPrecision implies; for example, 10 becomes
    /// about 16.09. Unlike ECUValueToDisplayValue, the precision here is not multiplied by
    /// GetDisplayDecimalAdjustment.
    /// </summary>
    public double DisplayValueToECUValue(double eValue, double pPrecision, bool descale = false)
    {
        double value = (UnitSettings.CurrentUnits == UnitSettings.UnitsDistance.MILE_FEET) || descale ? eValue / 0.621371192 : eValue;
        return Math.Round(value, GraphicsHelpers.GetDecimalPlaces(pPrecision));
    }

    /// <summary>
    /// Multiplies by 0.621371192 only for MILE_FEET, so 16.09 gives about 10.0. The precision is
    /// scaled by GetDisplayDecimalAdjustment, which is 1.0, so it currently has no effect.
    /// </summary>
    public double ECUValueToDisplayValue(double tValue, double tPrecision)
    {
        if (UnitSettings.CurrentUnits == UnitSettings.UnitsDistance.MILE_FEET)
        {
            double result = Math.Round((tValue * 0.621371192), GraphicsHelpers.GetDecimalPlaces(tPrecision * GetDisplayDecimalAdjustment()));
            return result;
        }
        return Math.Round(tValue, GraphicsHelpers.GetDecimalPlaces(tPrecision * GetDisplayDecimalAdjustment()));
    }

    /// <summary>
    /// The returned label follows the same unit check as the conversions, so text and numbers stay
    /// consistent.
    /// </summary>
    public string GetUnit()
    {
        if (UnitSettings.CurrentUnits == UnitSettings.UnitsDistance.MILE_FEET)
        {
            return StringLookup.GetString(-766119521);
        }
        return StringLookup.GetString(-766119512);
    }

    public bool UnitValid()
    {
        return true;
    }

    public double GetDisplayDecimalAdjustment()
    {
        return 1.0;
    }
}

public sealed class DiagnosticEntry
{
    private string title;
    private Severity level;
    private int code;
    private int group;
    private string source;
    private string detail;
    /// <summary>
    /// Starts at -1 and keeps that value until SetSlot is called.
    /// </summary>
    private int slot = -1;
    public DiagnosticEntry()
    {
    }
    public string GetTitle()
    {
        return title;
    }
    public void SetTitle(string value)
    {
        title = value;
    }
    public Severity GetLevel()
    {
        return level;
    }
    public void SetLevel(Severity value)
    {
        level = value;
    }
    public int GetCode()
    {
        return code;
    }
    public void SetCode(int value)
    {
        code = value;
    }
    public int GetGroup()
    {
        return group;
    }
    public void SetGroup(int value)
    {
        group = value;
    }
    public int GetSlot()
    {
        return slot;
    }
    public void SetSlot(int value)
    {
        slot = value;
    }
    public string GetSource()
    {
        return source;
    }
    public void SetSource(string value)
    {
        source = value;
    }
    public string GetDetail()
    {
        return detail;
    }
    public void SetDetail(string value)
    {
        detail = value;
    }
    /// <summary>
    /// Warning and Error each get their own level text, and every other level shares one. The
    /// source and detail parts are added only when non-empty, with the detail placed between two
    /// lookup strings.
    /// </summary>
    public override string ToString()
    {
        string unitString = (GetLevel() == Severity.Warning) ? StringLookup.GetString(-766047912) : (GetLevel() == Severity.Error) ? StringLookup.GetString(-766047926) : StringLookup.GetString(-766032249);
        string unitTimeWidthStr = string.IsNullOrEmpty(GetSource()) ? string.Empty : StringLookup.GetString(-766034436) + GetSource();
        string format = string.IsNullOrEmpty(GetDetail()) ? string.Empty : StringLookup.GetString(-766034559) + GetDetail() + StringLookup.GetString(-766034532);
        return StringLookup.GetString(-766025085) + unitString + StringLookup.GetString(-766047916) + GetTitle() + unitTimeWidthStr + format;
    }
}
