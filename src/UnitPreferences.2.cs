/*
 * Holds process-wide unit choices as mutable static fields with metric defaults, and rewrites text
 * by swapping placeholder tokens for unit labels.
 */
using System;

public sealed class UnitPreferences
{
    public enum UnitsTemperature
    {
        CELCIUS, FARENHEIT
    }

    public enum UnitsPressure
    {
        KPA, BAR, PSI
    }

    public enum UnitsSpeed
    {
        KMH, MPH, KNOTS
    }

    public enum UnitsVolume
    {
        L_CC, GAL
    }

    public enum UnitsDistance
    {
        METER, MILE_FEET
    }

    public enum UnitsConsumption
    {
        L100KM, MPG
    }

    /// <summary>
    /// These are public statics, so any caller can change them and every later reader sees the
    /// change; nothing here synchronizes access.
    /// </summary>
    public static UnitsTemperature Temperature = UnitsTemperature.CELCIUS;
    public static UnitsPressure Pressure = UnitsPressure.KPA;
    public static UnitsSpeed Speed = UnitsSpeed.KMH;
    public static UnitsVolume Volume = UnitsVolume.L_CC;
    public static UnitsDistance Distance = UnitsDistance.METER;
    public static UnitsConsumption Consumption = UnitsConsumption.L100KM;

    /// <summary>
    /// Runs eleven Replace calls in order, each feeding the next and replacing every occurrence.
    /// Unit labels are fetched at each call, so output follows current settings. A null e throws.
    /// </summary>
    internal static string ReplaceUnitPlaceholders(string e)
    {
        e = e.Replace(axk.sbu(-1517041785), azh.syb.GetUnit());
        e = e.Replace(axk.sbu(-1517041729), azh.syd.GetUnit());
        e = e.Replace(axk.sbu(-1517041710), azh.syf.GetUnit());
        e = e.Replace(axk.sbu(-1517041715), azh.syg.GetUnit());
        e = e.Replace(axk.sbu(-1517041665), azh.syl.GetUnit());
        e = e.Replace(axk.sbu(-1517043696), azh.sym.GetUnit());
        e = e.Replace(axk.sbu(-1517043709), azh.syn.GetUnit());
        e = e.Replace(axk.sbu(-1517043658), azh.syh.GetUnit());
        e = e.Replace(axk.sbu(-1517043665), azh.syi.GetUnit());
        e = e.Replace(axk.sbu(-1517043643), azh.syj.GetUnit());
        e = e.Replace(axk.sbu(-1517043590), azh.syk.GetUnit());
        return e;
    }
}
