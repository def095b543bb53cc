/*
 * Keeps process-wide unit choices in static enum fields and rewrites text by swapping placeholder
 * strings for unit labels.
 */
using ns24;
public sealed class UnitSettings
{
	public enum UnitsTemperature
	{
		CELCIUS,
		FARENHEIT
	}

	public enum UnitsPressure
	{
		KPA,
		BAR,
		PSI
	}

	public enum UnitsSpeed
	{
		KMH,
		MPH,
		KNOTS
	}

	public enum UnitsVolume
	{
		L_CC,
		GAL
	}

	public enum UnitsDistance
	{
		METER,
		MILE_FEET
	}

	public enum UnitsConsumption
	{
		L100KM,
		MPG
	}

	/// <summary>
	/// Static, so all code in the process shares one setting; until assigned it holds the enum's
	/// zero value, CELCIUS.
	/// </summary>
	public static UnitsTemperature Temperature;

	public static UnitsPressure Pressure;

	public static UnitsSpeed Speed;

	public static UnitsVolume Volume;

	public static UnitsDistance Distance;

	public static UnitsConsumption Consumption;

	/// <summary>
	/// Runs eleven replacements in a fixed order, each on the previous result, so a label
	/// containing a later placeholder would itself be replaced.
	/// </summary>
	internal static string ReplaceUnitPlaceholders(string text)
	{
		text = text.Replace(ij.dxy(859626332), mu.fsg.GetUnit());
		text = text.Replace(ij.dxy(859626292), mu.fsi.GetUnit());
		text = text.Replace(ij.dxy(859626251), mu.fsk.GetUnit());
		text = text.Replace(ij.dxy(859626722), mu.fsl.GetUnit());
		text = text.Replace(ij.dxy(859626740), mu.fsq.GetUnit());
		text = text.Replace(ij.dxy(859626697), mu.fsr.GetUnit());
		text = text.Replace(ij.dxy(859626712), mu.fss.GetUnit());
		text = text.Replace(ij.dxy(859626671), mu.fsm.GetUnit());
		text = text.Replace(ij.dxy(859626628), mu.fsn.GetUnit());
		text = text.Replace(ij.dxy(859626650), mu.fso.GetUnit());
		text = text.Replace(ij.dxy(859626611), mu.fsp.GetUnit());
		return text;
	}

}
