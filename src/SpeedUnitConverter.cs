/// <summary>
/// Converts speeds between the unit the ECU value uses and the unit selected in
/// UnitSettings.SpeedUnit, rounding each result to the decimal places
/// GraphicsHelpers.GetDecimalPlaces derives from a resolution, and supplies the matching unit
/// label.
/// </summary>
public sealed class SpeedUnitConverter : FenleLin.Helpers.IValueConverter {
    public double DisplayValueToECUValue(double value, double resolution, bool forceMph = false) {
        // The non-short-circuit | evaluates both operands, and forceMph selects the MPH divisor
        // whatever unit is set; dividing 62.1371192 by 0.621371192 gives back 100.
        if (UnitSettings.SpeedUnit == UnitSettings.UnitsSpeed.MPH | forceMph) {
            return System.Math.Round(value / 0.621371192, GraphicsHelpers.GetDecimalPlaces(resolution));
        }
        if (UnitSettings.SpeedUnit == UnitSettings.UnitsSpeed.KNOTS) {
            return System.Math.Round(value / 0.539957, GraphicsHelpers.GetDecimalPlaces(resolution));
        }
        return System.Math.Round(value, GraphicsHelpers.GetDecimalPlaces(resolution));
    }
    public double ECUValueToDisplayValue(double value, double resolution) {
        if (UnitSettings.SpeedUnit == UnitSettings.UnitsSpeed.MPH) {
            // Multiplying reverses the division above: 100 becomes 62.1371192 for MPH or 53.9957
            // for KNOTS before rounding.
            return System.Math.Round(value * 0.621371192, GraphicsHelpers.GetDecimalPlaces(resolution * GetDisplayDecimalAdjustment()));
        }
        if (UnitSettings.SpeedUnit == UnitSettings.UnitsSpeed.KNOTS) {
            return System.Math.Round(value * 0.539957, GraphicsHelpers.GetDecimalPlaces(resolution * GetDisplayDecimalAdjustment()));
        }
        return System.Math.Round(value, GraphicsHelpers.GetDecimalPlaces(resolution * GetDisplayDecimalAdjustment()));
    }
    public bool UnitValid() {
        return true;
    }
    public string GetUnit() {
        if (UnitSettings.SpeedUnit == UnitSettings.UnitsSpeed.MPH) {
            return StringLookup.GetString(-766119211);
        }
        if (UnitSettings.SpeedUnit == UnitSettings.UnitsSpeed.KNOTS) {
            return StringLookup.GetString(-766119175);
        }
        return StringLookup.GetString(-766119281);
    }
    public double GetDisplayDecimalAdjustment() {
        // Always 1, so display rounding uses the same resolution as the reverse conversion.
        return 1d;
    }
}
