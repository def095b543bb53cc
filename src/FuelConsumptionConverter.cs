/*
 * Converts fuel consumption between ECU values and displayed values for the selected unit. In MPG
 * mode, or when isMicroOrBand is set on the way to the ECU, both directions use 378.541178 / (v ×
 * 1.609344), which is its own inverse; otherwise values are only rounded.
 */
using System;
using FenleLin.Helpers;

public sealed class FuelConsumptionConverter : IValueConverter
{
	public double DisplayValueToECUValue(double value, double decimals, bool isMicroOrBand = false)
	{
		if (UnitSettings.ConsumptionUnit == UnitSettings.UnitsConsumption.MPG || isMicroOrBand)
		{
			// Zero stays zero rather than dividing by zero; e.g. 10 becomes 378.541178 / 16.09344
			// ≈ 23.52 before rounding.
			if (value == 0.0)
			{
				return 0.0;
			}
			return Math.Round(378.541178 / (value * 1.609344), GraphicsHelpers.GetDecimalPlaces(decimals));
		}
		return Math.Round(value, GraphicsHelpers.GetDecimalPlaces(decimals));
	}

	public double ECUValueToDisplayValue(double value, double decimals)
	{
		if (UnitSettings.ConsumptionUnit == UnitSettings.UnitsConsumption.MPG)
		{
			if (value == 0.0)
			{
				return 0.0;
			}
			return Math.Round(378.541178 / (value * 1.609344), GraphicsHelpers.GetDecimalPlaces(decimals * GetDisplayDecimalAdjustment()));
		}
		return Math.Round(value, GraphicsHelpers.GetDecimalPlaces(decimals * GetDisplayDecimalAdjustment()));
	}

	public bool UnitValid()
	{
		return true;
	}

	public string GetUnit()
	{
		if (UnitSettings.ConsumptionUnit == UnitSettings.UnitsConsumption.MPG)
		{
			return StringLookup.GetString(-766119502);
		}
		return StringLookup.GetString(-766119348);
	}

	public double GetDisplayDecimalAdjustment()
	{
		return 1.0;
	}
}
