/*
 * Converts in both directions through AppUtilities: display values come from temperatures turned
 * into sensor values, and real values are sensor values turned back into temperatures.
 */
namespace FenleLin.ECUGuiCtrl.Grid
{
	public class ValueConverterResistanceSensor : IValueConverterBase
	{
		public double ToDisplayValue(double val)
		{
            double val2 = val;
			return AppUtilities.ConvertTemperatureToSensorValue(val2);
		}

		public double ToRealValue(double val)
		{
            double val2 = val;
			return AppUtilities.ConvertSensorValueToTemperature(val2);
		}
	}
}
