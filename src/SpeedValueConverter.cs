/*
 * Converts speeds between the ECU's km/h values and the unit chosen in UnitSettings; the default
 * branch passes values through unchanged and GetUnit labels them km/h. Display values are ECU
 * values multiplied by 0.621371192 for mph or 0.539957 for knots, and converting back divides by
 * the same factor.
 */
using System;

public sealed class SpeedValueConverter : FenleLin.Helpers.IValueConverter
{
    #region RealtimeValueConverter
    /// <summary>
    /// round sets the number of decimal places through GetDecimalPlaces, and selectspecific forces
    /// the mph factor whatever the setting. For example, 62.14 mph / 0.621371192 gives about
    /// 100.0046 km/h before rounding.
    /// </summary>
    public double DisplayValueToECUValue(double Value, double round, bool selectspecific = false)
    { 
            if (UnitSettings.SpeedUnit == UnitSettings.UnitsSpeed.MPH || selectspecific == true)
                return Math.Round((Value / 0.621371192), GraphicsHelpers.GetDecimalPlaces(round));
            else if (UnitSettings.SpeedUnit == UnitSettings.UnitsSpeed.KNOTS)
                return Math.Round((Value / 0.539957), GraphicsHelpers.GetDecimalPlaces(round));
            else
                return Math.Round((Value), GraphicsHelpers.GetDecimalPlaces(round));
    }

    /// <summary>
    /// GetDisplayDecimalAdjustment returns 1, so round reaches GetDecimalPlaces unchanged.
    /// </summary>
    public double ECUValueToDisplayValue(double Value, double round)
    {
            if (UnitSettings.SpeedUnit == UnitSettings.UnitsSpeed.MPH)
                return Math.Round((Value * 0.621371192), GraphicsHelpers.GetDecimalPlaces(round * GetDisplayDecimalAdjustment()));
            else if (UnitSettings.SpeedUnit == UnitSettings.UnitsSpeed.KNOTS)
                return Math.Round((Value * 0.539957), GraphicsHelpers.GetDecimalPlaces(round * GetDisplayDecimalAdjustment()));
            else
                return Math.Round((Value), GraphicsHelpers.GetDecimalPlaces(round * GetDisplayDecimalAdjustment()));
    }

    public bool UnitValid()
    {
        return true;
    }

    public string GetUnit()
    {
            if (UnitSettings.SpeedUnit == UnitSettings.UnitsSpeed.MPH)
                return "mph";
            else if (UnitSettings.SpeedUnit == UnitSettings.UnitsSpeed.KNOTS)
                return "knots";
            else
                return "km/h";
    }

    public double GetDisplayDecimalAdjustment()
    {
        return 1;
    }
    #endregion
}
