using System;

public sealed class EcuValueConverter : FenleLin.Helpers.IValueConverter
{
    public double DisplayValueToECUValue(double value, double decimalDisplayFormat, bool roundValueForUser = false)
    {
        // Rounds to the decimal places GraphicsHelpers derives from decimalDisplayFormat, without
        // any scaling of the value itself.
        double rounded = Math.Round(value, GraphicsHelpers.GetDecimalPlaces(decimalDisplayFormat));
        return rounded;
    }

    public double ECUValueToDisplayValue(double valueToConvert, double decimalDisplayFormat)
    {
        // The format is multiplied by GetDisplayDecimalAdjustment first, so with its factor of 1
        // both directions round to the same precision.
        double rounded = Math.Round(valueToConvert, GraphicsHelpers.GetDecimalPlaces(decimalDisplayFormat * GetDisplayDecimalAdjustment()));
        return rounded;
    }

    public bool UnitValid()
    {
        // Reports that this converter has no unit to show.
        return false;
    }

    public string GetUnit()
    {
        return string.Empty;
    }

    public double GetDisplayDecimalAdjustment()
    {
        return 1d;
    }
}
