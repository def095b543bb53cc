/*
 * Replaces unit labels in text with the strings from UnitTypes.GetUnit, and keeps the selected
 * unit for each measurement category in static fields shared by all callers.
 */
using System;
using System.Text.RegularExpressions;

public sealed class UnitsConverterPlusMinus
{  
    internal static string Translate(string text)
    {
        text = text.Replace("°C", UnitTypes.Celsius.GetUnit());
        text = text.Replace("°F", UnitTypes.Fahrenheit.GetUnit());
        text = text.Replace("kPa", UnitTypes.Kpa.GetUnit());
        text = text.Replace("bar", UnitTypes.Bar.GetUnit());
        text = text.Replace("psi", UnitTypes.Psi.GetUnit());
        // This must run before the "km" replacement, or "km/h" would become the kilometer label
        // followed by "/h".
        text = text.Replace("km/h", UnitTypes.Kmh.GetUnit());
        text = text.Replace("mph", UnitTypes.Mph.GetUnit());
        text = text.Replace("knots", UnitTypes.Knots.GetUnit());
        text = text.Replace("km", UnitTypes.Kilometer.GetUnit());
        // The lookarounds replace "mi" only when no letter touches either side, so "5 mi" changes
        // but "mile" and "minute" do not.
        text = Regex.Replace(text, @"(?<!\p{L})mi(?!\p{L})", m => UnitTypes.Mile.GetUnit(), RegexOptions.CultureInvariant);
        text = text.Replace("gal", UnitTypes.Gallon.GetUnit());
        return text;
    }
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
    public enum UnitsDistance
    {
        METER,
        MILE_FEET
    }
    public enum UnitsVolume
    {
        L_CC,
        GAL
    }
    public enum UnitsConsumption
    {
        L100KM,
        MPG
    }
    /// <summary>
    /// Static enum fields start at zero, so the defaults are CELCIUS, KPA, KMH, L_CC, METER and
    /// L100KM.
    /// </summary>
    public static UnitsTemperature unitsTemperature;
    public static UnitsPressure unitsPressure;
    public static UnitsSpeed unitsSpeed;
    public static UnitsVolume unitsVolume;
    public static UnitsDistance unitsDistance;
    public static UnitsConsumption unitsConsumption;
}
