/*
 * Converts volumes between litres, the ECU value, and the display unit chosen in UnitSettings,
 * dividing or multiplying by 0.264172052 gallons per litre and rounding through
 * GraphicsHelpers.GetDecimalPlaces.
 */
using FenleLin.Helpers;

public sealed class VolumeUnitConverter : IValueConverter
{
    /// <summary>
    /// isUsingGallons forces the gallon path even when the global setting is litres. Example: 10
    /// gal / 0.264172052 ≈ 37.854 l before rounding.
    /// </summary>
    public double DisplayValueToECUValue(double displayValue, double decimalPlaces, bool isUsingGallons = false)
    {
        if (UnitSettings.UnitsVolume.GAL == UnitSettings.VolumeUnit || isUsingGallons)
        {
            // Convert gallons to liters
            return System.Math.Round(displayValue / 0.264172052, GraphicsHelpers.GetDecimalPlaces(decimalPlaces));
        }
        else
        {
            return System.Math.Round(displayValue, GraphicsHelpers.GetDecimalPlaces(decimalPlaces));
        }
    }

    /// <summary>
    /// Only the global setting selects gallons here. The decimal count is multiplied by
    /// GetDisplayDecimalAdjustment, which returns 1.0, so it passes through unchanged.
    /// </summary>
    public double ECUValueToDisplayValue(double displayValue, double decimalPlaces)
    {
        if (UnitSettings.UnitsVolume.GAL == UnitSettings.VolumeUnit)
        {
            // Convert liters to gallons
            return System.Math.Round(displayValue * 0.264172052, GraphicsHelpers.GetDecimalPlaces(decimalPlaces * GetDisplayDecimalAdjustment()));
        }
        else
        {
            return System.Math.Round(displayValue, GraphicsHelpers.GetDecimalPlaces(decimalPlaces * GetDisplayDecimalAdjustment()));
        }
    }

    public bool UnitValid()
    {
        return true;
    }

    public string GetUnit()
    {
        if (UnitSettings.UnitsVolume.GAL == UnitSettings.VolumeUnit)
        {
            return "gal";
        }
        else
        {
            return "l";
        }
    }

    public double GetDisplayDecimalAdjustment()
    {
        return 1.0;
    }
} // End of class VolumeUnitConverter
