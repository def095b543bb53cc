/*
 * Converts pressures between the unit chosen in UnitSettings.current and the ECU's scale, and
 * supplies the matching unit label. The factors are kilopascals per psi and per bar, and any other
 * setting passes the value through unchanged, so the ECU scale is kilopascals. Every result is
 * rounded to the decimal places that GraphicsHelpers.GetDecimalPlaces derives from the given
 * rounding step.
 */
using System;
using FenleLin.Helpers;

public sealed class PressureConverter : IValueConverter
{
	public double DisplayValueToECUValue(double value, double round, bool justPsi = false)
	{
		// justPsi forces the psi factor whatever the setting; for example, 10 becomes 68.9475728
		// before rounding.
		if (UnitSettings.current == UnitSettings.UnitsPressure.PSI || justPsi)
		{
			double num = value * 6.89475728 / 1.0;
			return Math.Round(num, GraphicsHelpers.GetDecimalPlaces(round));
		}
		if (UnitSettings.current == UnitSettings.UnitsPressure.BAR)
		{
			return Math.Round(value * 100.0, GraphicsHelpers.GetDecimalPlaces(round));
		}
		return Math.Round(value, GraphicsHelpers.GetDecimalPlaces(round));
	}

	public double ECUValueToDisplayValue(double value, double round)
	{
		if (UnitSettings.current == UnitSettings.UnitsPressure.PSI)
		{
			// The rounding step is multiplied by GetDisplayDecimalAdjustment, so in bar a step of
			// 1 becomes 0.01, matching the hundredfold smaller display value.
			return Math.Round(value / 6.89475728, GraphicsHelpers.GetDecimalPlaces(round * GetDisplayDecimalAdjustment()));
		}
		if (UnitSettings.current == UnitSettings.UnitsPressure.BAR)
		{
			return Math.Round(value / 100.0, GraphicsHelpers.GetDecimalPlaces(round * GetDisplayDecimalAdjustment()));
		}
		return Math.Round(value, GraphicsHelpers.GetDecimalPlaces(round * GetDisplayDecimalAdjustment()));
	}

	public bool UnitValid()
	{
		return true;
	}

	public string GetUnit()
	{
		if (UnitSettings.current == UnitSettings.UnitsPressure.PSI)
		{
			return StringLookup.GetString(-766119304);
		}
		if (UnitSettings.current == UnitSettings.UnitsPressure.BAR)
		{
			return StringLookup.GetString(-766119306);
		}
		return StringLookup.GetString(-766119420);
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
