/*
 * Holds the program-wide unit choices as static fields and fills unit placeholders in text with
 * unit strings from UnitProviders. Callers read and write the fields directly or through two alias
 * properties. ReplaceUnitPlaceholders looks up each placeholder string through StringLookup and
 * replaces it with the matching provider's unit.
 */
using System;

public sealed class UnitSettings
{
    /// <summary>
    /// Each field starts at 0, the first member of its enum: CELCIUS, KPA, KMH, L_CC, METER and
    /// L100KM.
    /// </summary>
    public static UnitsTemperature TemperatureUnit = 0;
    public static UnitsPressure PressureUnit = 0;
    public static UnitsSpeed SpeedUnit = 0;
    public static UnitsVolume VolumeUnit = 0;
    public static UnitsDistance DistanceUnit = 0;
    public static UnitsConsumption ConsumptionUnit = 0;

    /// <summary>
    /// PressureUnit and DistanceUnit under the names the converters read them by.
    /// </summary>
    public static UnitsPressure current { get { return PressureUnit; } set { PressureUnit = value; } }
    public static UnitsDistance CurrentUnits { get { return DistanceUnit; } set { DistanceUnit = value; } }

    internal static string ReplaceUnitPlaceholders(string text)
    {
        // Each Replace works on the result of the one before and replaces every occurrence of its
        // placeholder; text with no placeholders comes back unchanged.
        text = text.Replace(StringLookup.GetString(-133689104), UnitProviders.Temperature.GetUnit());
        text = text.Replace(StringLookup.GetString(-133689144), UnitProviders.Pressure.GetUnit());
        text = text.Replace(StringLookup.GetString(-133688539), UnitProviders.Speed.GetUnit());
        text = text.Replace(StringLookup.GetString(-133688518), UnitProviders.Volume.GetUnit());
        text = text.Replace(StringLookup.GetString(-133688568), UnitProviders.Distance.GetUnit());
        text = text.Replace(StringLookup.GetString(-133688473), UnitProviders.FuelConsumption.GetUnit());
        // The Delta and Trailer providers have their own placeholders, separate from the base unit
        // kinds above.
        text = text.Replace(StringLookup.GetString(-133688460), UnitProviders.TemperatureDelta.GetUnit());
        text = text.Replace(StringLookup.GetString(-133688511), UnitProviders.PressureTrailer.GetUnit());
        text = text.Replace(StringLookup.GetString(-133688488), UnitProviders.SpeedTrailer.GetUnit());
        text = text.Replace(StringLookup.GetString(-133688398), UnitProviders.VolumeTrailer.GetUnit());
        text = text.Replace(StringLookup.GetString(-133688435), UnitProviders.DistanceTrailer.GetUnit());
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
}
