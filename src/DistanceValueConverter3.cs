using System;

/// <summary>
/// Converts distances between the stored kilometre value and the displayed unit; conversion happens
/// only when miles are selected.
/// </summary>
public sealed class DistanceValueConverter3 : FenleLin.Helpers.IValueConverter
{
    private const double MilesPerKilometer = 0.621371192;

    public double DisplayValueToECUValue(double value, double resolution, bool forceConversion = false)
    {
        if (UnitSettings.CurrentUnits == UnitSettings.UnitsDistance.MILE_FEET || forceConversion)
        {
            // Display to stored divides by miles per kilometre, so 100 becomes about 160.9344
            // before rounding; forceConversion applies it even in kilometre mode.
            return Math.Round(value / MilesPerKilometer, GraphicsHelpers.GetDecimalPlaces(resolution));
        }

        return Math.Round(value, GraphicsHelpers.GetDecimalPlaces(resolution));
    }

    public double ECUValueToDisplayValue(double value, double resolution)
    {
        if (UnitSettings.CurrentUnits == UnitSettings.UnitsDistance.MILE_FEET)
        {
            // Inverse direction multiplies, so about 160.9344 goes back to 100, rounded to the places of
            // the resolution.
            return Math.Round(value * MilesPerKilometer, GraphicsHelpers.GetDecimalPlaces(resolution * GetDisplayDecimalAdjustment()));
        }

        return Math.Round(value, GraphicsHelpers.GetDecimalPlaces(resolution * GetDisplayDecimalAdjustment()));
    }

    public bool UnitValid()
    {
        return true;
    }

    public string GetUnit()
    {
        if (UnitSettings.CurrentUnits == UnitSettings.UnitsDistance.MILE_FEET)
        {
            return StringLookup.GetString(-766119406);
        }

        return StringLookup.GetString(-766119388);
    }

    /// <summary>
    /// A factor of one leaves the display resolution equal to the stored resolution.
    /// </summary>
    public double GetDisplayDecimalAdjustment()
    {
        return 1d;
    }
}
