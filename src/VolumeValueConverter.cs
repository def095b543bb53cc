/*
 * Converts volume values between the ECU's stored form and what the user sees. When UnitSettings
 * selects GAL, it multiplies by 0.264172052 for display and divides by it on the way back. Results
 * are rounded to the decimal places GraphicsHelpers derives from the resolution.
 */
using System;
using FenleLin.Helpers;

public sealed class VolumeValueConverter : IValueConverter
{
    public double DisplayValueToECUValue(double displayValue, double resolution, bool forceConversion = false)
    {
        bool flag = UnitSettings.VolumeUnit == UnitSettings.UnitsVolume.GAL;

        // forceConversion applies the division even when the display unit is not GAL.
        if (flag | forceConversion)
        {
            double num = displayValue / 0.264172052;
            return Math.Round(num, GraphicsHelpers.GetDecimalPlaces(resolution));
        }

        return Math.Round(displayValue, GraphicsHelpers.GetDecimalPlaces(resolution));
    }

    public double ECUValueToDisplayValue(double ecuValue, double resolution)
    {
        if (UnitSettings.VolumeUnit == UnitSettings.UnitsVolume.GAL)
        {
            double num = ecuValue * 0.264172052;
            return Math.Round(num, GraphicsHelpers.GetDecimalPlaces(resolution * GetDisplayDecimalAdjustment()));
        }

        return Math.Round(ecuValue, GraphicsHelpers.GetDecimalPlaces(resolution * GetDisplayDecimalAdjustment()));
    }

    public bool UnitValid()
    {
        return true;
    }

    public string GetUnit()
    {
        if (UnitSettings.VolumeUnit == UnitSettings.UnitsVolume.GAL)
        {
            return StringLookup.GetString(-766119238);
        }

        return StringLookup.GetString(-766119244);
    }

    public double GetDisplayDecimalAdjustment()
    {
        return 1.0;
    }
}
