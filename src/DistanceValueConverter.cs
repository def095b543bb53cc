/*
 * Converts distances between the displayed value and the stored value, using 3.2808399 feet per
 * metre when mile/feet units are selected, and rounds to the places GraphicsHelpers derives.
 */
using FenleLin.Helpers;
using System;

public sealed class DistanceValueConverter : IValueConverter
{
    public double DisplayValueToECUValue(double valueToConvert, double decimalPlaces, bool shortDistUnit = false)
    {
        var convertToImperial = UnitSettings.CurrentUnits == UnitSettings.UnitsDistance.MILE_FEET;

        // shortDistUnit forces the division even in metric mode, while the reverse method has no
        // such flag. For example, 100 becomes 30.48.
        if (convertToImperial || shortDistUnit)
        {
            return Math.Round(valueToConvert / 3.2808399, GraphicsHelpers.GetDecimalPlaces(decimalPlaces));
        }

        return Math.Round(valueToConvert, GraphicsHelpers.GetDecimalPlaces(decimalPlaces));
    }

    public double ECUValueToDisplayValue(double valueToConvert, double decimalPlaces)
    {
        if (UnitSettings.CurrentUnits == UnitSettings.UnitsDistance.MILE_FEET)
        {
            // GetDisplayDecimalAdjustment returns 1, so the decimal places passed in are used
            // unchanged.
            return Math.Round(valueToConvert * 3.2808399, GraphicsHelpers.GetDecimalPlaces(decimalPlaces * GetDisplayDecimalAdjustment()));
        }

        return Math.Round(valueToConvert, GraphicsHelpers.GetDecimalPlaces(decimalPlaces * GetDisplayDecimalAdjustment()));
    }

    public bool UnitValid()
    {
        return true;
    }

    public string GetUnit()
    {
        if (UnitSettings.CurrentUnits == UnitSettings.UnitsDistance.MILE_FEET)
        {
            return StringLookup.GetString(-766119519);
        }

        return StringLookup.GetString(-766119494);
    }

    public double GetDisplayDecimalAdjustment()
    {
        return 1;
    }
}
