/*
 * Converts pressure values between display units and ECU values, choosing the conversion from the
 * global UnitSettings.current. PSI uses the factor 6.89475728 and BAR uses 100; any other unit
 * passes the value through. GetDecimalPlaces sets the rounding digits. The reverse path first
 * scales places by GetDisplayDecimalAdjustment.
 */
using System;
using FenleLin.Helpers;

public sealed class PressureValueConverter : IValueConverter {
    public double DisplayValueToECUValue(double value, double places, bool force = false) {
        var isPsi = UnitSettings.current == UnitSettings.UnitsPressure.PSI;
        // force applies the PSI factor whatever unit is selected.
        if (isPsi || force) {
    		// ECUValue = DisplayValue * (6.89 475 728) 
            return Math.Round(value * 6.89475728, GraphicsHelpers.GetDecimalPlaces(places));
        } else if (UnitSettings.current == UnitSettings.UnitsPressure.BAR) {
            // For example, 2.5 bar becomes 250.
            return Math.Round(value * 100L, GraphicsHelpers.GetDecimalPlaces(places));
        }
        else {
            return Math.Round(value, GraphicsHelpers.GetDecimalPlaces(places));
        }
    }

    public double ECUValueToDisplayValue(double value, double places) {
        if (UnitSettings.current == UnitSettings.UnitsPressure.PSI) {
            // For example, 100 becomes about 14.5038 before rounding.
            return Math.Round(value / 6.89475728, GraphicsHelpers.GetDecimalPlaces(places * GetDisplayDecimalAdjustment()));
        }
        if (UnitSettings.current == UnitSettings.UnitsPressure.BAR) {
            // places is scaled by 0.01 here (1 becomes 0.01) before the digit count is derived.
            return Math.Round(value / 100, GraphicsHelpers.GetDecimalPlaces(places * GetDisplayDecimalAdjustment()));
        }
        else {
            return Math.Round(value, GraphicsHelpers.GetDecimalPlaces(places * GetDisplayDecimalAdjustment()));
        }
    }

    public bool UnitValid() {
        return true;
    }

    public string GetUnit() {
        // Each unit has its own lookup key; anything other than PSI or BAR gets the last key.
        if (UnitSettings.current == UnitSettings.UnitsPressure.PSI) return StringLookup.GetString(-766119334);
        if (UnitSettings.current == UnitSettings.UnitsPressure.BAR) return StringLookup.GetString(-766119340);
        return StringLookup.GetString(-766119314);
    }

    public double GetDisplayDecimalAdjustment() {
        if (UnitSettings.current == UnitSettings.UnitsPressure.PSI) return 1;
        if (UnitSettings.current == UnitSettings.UnitsPressure.BAR) return 0.01;
        return 1;
    }
}
