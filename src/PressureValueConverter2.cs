/*
 * Converts pressure between display values and ECU values according to the global
 * UnitSettings.current unit. PSI and BAR use linear formulas, and any other unit passes the value
 * through unchanged. Every result is rounded to decimal places derived from digitsToDisplay.
 */
using FenleLin.Helpers;

public sealed class PressureValueConverter2 : IValueConverter
{
    public double DisplayValueToECUValue(double value, double digitsToDisplay, bool isIntakeMap = false)
    {
        // isIntakeMap forces the PSI formula whatever unit is selected. Example: a display value
        // of 10 gives 10 * 6.89475728 + 101.32500411216164 = 170.2725769..., before rounding.
        if (UnitSettings.current == UnitSettings.UnitsPressure.PSI || isIntakeMap)
        {
            var returnValue = ((value * 6.89475728) + 101.32500411216164);
            return System.Math.Round(returnValue, GraphicsHelpers.GetDecimalPlaces(digitsToDisplay));
        }
        else if (UnitSettings.current == UnitSettings.UnitsPressure.BAR)
        {
            // BAR example: 1.5 becomes 1.5 * 100 + 100 = 250, and ECUValueToDisplayValue maps 250
            // back to (250 - 100) / 100 = 1.5.
            return System.Math.Round((value * 100 + 100), GraphicsHelpers.GetDecimalPlaces(digitsToDisplay));
        }
        else
        {
            return System.Math.Round(value, GraphicsHelpers.GetDecimalPlaces(digitsToDisplay));
        }
    }

    public double ECUValueToDisplayValue(double value, double digitsToDisplay)
    {
        if (UnitSettings.current == UnitSettings.UnitsPressure.PSI)
        {
            var returnValue = ((value - 101.32500411216164) / 6.89475728);
            // Precision comes from digitsToDisplay times GetDisplayDecimalAdjustment. For BAR, a
            // digitsToDisplay of 1 passes 0.01 to GetDecimalPlaces. DisplayValueToECUValue uses
            // digitsToDisplay unscaled.
            return System.Math.Round(returnValue, GraphicsHelpers.GetDecimalPlaces(digitsToDisplay * GetDisplayDecimalAdjustment()));
        }

        if (UnitSettings.current == UnitSettings.UnitsPressure.BAR)
        {
            return System.Math.Round((value - 100) / 100, GraphicsHelpers.GetDecimalPlaces(digitsToDisplay * GetDisplayDecimalAdjustment()));
        }

        return System.Math.Round(value, GraphicsHelpers.GetDecimalPlaces(digitsToDisplay * GetDisplayDecimalAdjustment()));
    }

    public bool UnitValid()
    {
        return true;
    }

    public string GetUnit()
    {
        if (UnitSettings.current == UnitSettings.UnitsPressure.PSI)
        {
            return StringLookup.GetString(-766119334);
        }

        if (UnitSettings.current == UnitSettings.UnitsPressure.BAR)
        {
            return StringLookup.GetString(-766119340);
        }

        return StringLookup.GetString(-766119314);
    }

    public double GetDisplayDecimalAdjustment()
    {
        if (UnitSettings.current == UnitSettings.UnitsPressure.PSI)
        {
            return 1.0;
        }

        if (UnitSettings.current == UnitSettings.UnitsPressure.BAR)
        {
            return 0.01;
        }

        return 1.0;
    }
}
