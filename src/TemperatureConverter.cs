/*
 * Converts between ECU temperatures on a Celsius-based scale and the display unit, using F = C ×
 * 1.8 + 32 when Fahrenheit is selected and passing values through otherwise. Example: ECU 100
 * shows as 212, and 212 entered converts back to 100. Setting isDisplayUnit forces the
 * Fahrenheit-to-ECU conversion whatever unit is selected. Rounding uses
 * GraphicsHelpers.GetDecimalPlaces, and the decimal adjustment is 1, so it leaves defaultDecimals
 * unchanged.
 */
using System;
using System.Windows.Forms;
using FenleLin.Helpers;
#pragma warning disable CS0168

#pragma warning disable CS0618

public sealed class TemperatureConverter : IValueConverter
{
	public double DisplayValueToECUValue(double displayValue, double defaultDecimals, bool isDisplayUnit = false)
	{
		if (UnitSettings.TemperatureUnit == UnitSettings.UnitsTemperature.FARENHEIT || isDisplayUnit)
		{
			return Math.Round((displayValue - 32.0) / 1.8, GraphicsHelpers.GetDecimalPlaces(defaultDecimals));
		}
		return Math.Round(displayValue, GraphicsHelpers.GetDecimalPlaces(defaultDecimals));
	}

	public double ECUValueToDisplayValue(double ECUValue, double defaultDecimals)
	{
		if (UnitSettings.TemperatureUnit == UnitSettings.UnitsTemperature.FARENHEIT)
		{
			return Math.Round(ECUValue * 1.8 + 32.0, GraphicsHelpers.GetDecimalPlaces(defaultDecimals * GetDisplayDecimalAdjustment()));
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
