/*
 * Converts temperature differences rather than absolute temperatures, so only the 1.8 factor
 * applies and the 32 offset is dropped. Example: an ECU delta of 10 shows as 18 in Fahrenheit, and
 * 18 converts back to 10. isDisplayUnit again forces the Fahrenheit path on input. The unit
 * strings match those used by TemperatureConverter.
 */
using System;
using System.Windows.Forms;
using FenleLin.Helpers;
#pragma warning disable CS0168

#pragma warning disable CS0618

public sealed class TemperatureDeltaConverter : IValueConverter
{
	public double DisplayValueToECUValue(double displayValue, double defaultDecimals, bool isDisplayUnit = false)
	{
		if (UnitSettings.TemperatureUnit == UnitSettings.UnitsTemperature.FARENHEIT || isDisplayUnit)
		{
			return Math.Round(displayValue / 1.8, GraphicsHelpers.GetDecimalPlaces(defaultDecimals));
		}
		return Math.Round(displayValue, GraphicsHelpers.GetDecimalPlaces(defaultDecimals));
	}

	public double ECUValueToDisplayValue(double ECUValue, double defaultDecimals)
	{
		if (UnitSettings.TemperatureUnit == UnitSettings.UnitsTemperature.FARENHEIT)
		{
			return Math.Round(ECUValue * 1.8, GraphicsHelpers.GetDecimalPlaces(defaultDecimals * GetDisplayDecimalAdjustment()));
		}
		return Math.Round(ECUValue, GraphicsHelpers.GetDecimalPlaces(defaultDecimals * GetDisplayDecimalAdjustment()));
	}

	public bool UnitValid()
	{
		return true;
	}

	public string GetUnit()
	{
		if (UnitSettings.TemperatureUnit == UnitSettings.UnitsTemperature.FARENHEIT)
		{
			return StringLookup.GetString(-766089090);
		}
		return StringLookup.GetString(-766089097);
	}

	public double GetDisplayDecimalAdjustment()
	{
		return 1.0;
	}
}
