/*
 * Keeps the chosen display unit for each quantity in static fields shared by the whole program.
 * Each field starts at its enum's zero member: Celsius, kPa, km/h, L_CC, metres and L/100 km. It
 * also replaces unit tokens in text with the current unit strings.
 */
using System;

public sealed class UnitConversion
{
    public enum UnitsTemperature
    {
        CELCIUS = 0,
        FARENHEIT
    };
    public static UnitsTemperature TemperatureUnit;


    public enum UnitsPressure
    {
        KPA = 0,
        BAR,
        PSI
    };
    public static UnitsPressure PressureUnit;

    public enum UnitsSpeed
    {
        KMH = 0,
        MPH,
        KNOTS
    };
    public static UnitsSpeed SpeedUnit;


    public enum UnitsVolume
    {
        L_CC = 0,
        GAL
    };
    public static UnitsVolume VolumeUnit;

    public enum UnitsDistance
    {
        METER = 0,
        MILE_FEET
    };
    public static UnitsDistance DistanceUnit;

    public enum UnitsConsumption
    {
        L100KM = 0,
        MPG
    };
    public static UnitsConsumption ConsumptionUnit;

    /// <summary>
    /// Runs eleven replacements in a fixed order. Each swaps a token from StringLookup for the unit
    /// string UnitRegistry gives. A token missing from the text leaves the text unchanged. A later
    /// token can match text that an earlier replacement put in, so the order matters.
    /// </summary>
    internal static string ReplaceUnitTokens(string xx)
    {
        xx = xx.Replace(StringLookup.nmx(858095997), UnitRegistry.dkx.GetUnit());
        xx = xx.Replace(StringLookup.nmx(858096021), UnitRegistry.dkz.GetUnit());
        xx = xx.Replace(StringLookup.nmx(858096046), UnitRegistry.dlb.GetUnit());
        xx = xx.Replace(StringLookup.nmx(858096071), UnitRegistry.dlc.GetUnit());
        xx = xx.Replace(StringLookup.nmx(858096085), UnitRegistry.dlh.GetUnit());
        xx = xx.Replace(StringLookup.nmx(858096096), UnitRegistry.dli.GetUnit());
        xx = xx.Replace(StringLookup.nmx(858096113), UnitRegistry.dlj.GetUnit());
        xx = xx.Replace(StringLookup.nmx(858095626), UnitRegistry.dld.GetUnit());
        xx = xx.Replace(StringLookup.nmx(858095653), UnitRegistry.dle.GetUnit());
        xx = xx.Replace(StringLookup.nmx(858095679), UnitRegistry.dlf.GetUnit());
        xx = xx.Replace(StringLookup.nmx(858095702), UnitRegistry.dlg.GetUnit());

        return xx;
    }
}
