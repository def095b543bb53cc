/*
 * Holds process-wide unit choices for temperature, pressure, speed, volume, distance and fuel
 * consumption, and rewrites text by swapping tag strings from amj.ocf for the unit text returned
 * by GetUnit.
 */
using System;
using ECU3dViewControl;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;
using InTheHand.Net.Sockets;
using System.Xml.XPath;
using System.Windows.Forms;
using System.Windows.Forms.DataVisualization.Charting;
using K4os.Compression.LZ4;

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
	/// Static enum fields start at value 0, so until assigned the units read CELCIUS, KPA, KMH,
	/// L_CC, METER and L100KM, shared by every caller.
	/// </summary>
	public static UnitsTemperature Temperature;

	public static UnitsPressure Pressure;

	public static UnitsSpeed Speed;

	public static UnitsVolume Volume;

	public static UnitsDistance Distance;

	public static UnitsConsumption Consumption;

	/// <summary>
	/// Each Replace swaps every occurrence, and the eleven passes run in order, so later passes
	/// also scan unit text inserted earlier; null input throws on the first call.
	/// </summary>
	internal static string ReplaceUnitTags(string e)
	{
		e = e.Replace(amj.ocf(580799825L), qo.hyn.GetUnit());
		e = e.Replace(amj.ocf(580799849L), qo.hyp.GetUnit());
		e = e.Replace(amj.ocf(580799870L), qo.hyr.GetUnit());
		e = e.Replace(amj.ocf(580799767L), qo.hys.GetUnit());
		e = e.Replace(amj.ocf(580799785L), qo.hyx.GetUnit());
		e = e.Replace(amj.ocf(580799804L), qo.hyy.GetUnit());
		e = e.Replace(amj.ocf(580799949L), qo.hyz.GetUnit());
		e = e.Replace(amj.ocf(580799970L), qo.hyt.GetUnit());
		e = e.Replace(amj.ocf(580799993L), qo.hyu.GetUnit());
		e = e.Replace(amj.ocf(580799887L), qo.hyv.GetUnit());
		e = e.Replace(amj.ocf(580799910L), qo.hyw.GetUnit());
		return e;
	}
}
