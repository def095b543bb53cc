/*
 * Keeps the program-wide unit choices for temperature, pressure, speed, volume, distance and
 * consumption in static fields, along with the enums of allowed values. ReplaceUnitLabels rewrites
 * fixed unit labels in a string using labels from GetUnit.
 */
using System;
using System.Drawing.Design;

namespace Clarion
{
    public sealed class UnitConversion // Unit conversion class
{
        /// <summary>
        /// Static enum fields start at their first member until assigned: CELCIUS, KPA, KMH, L_CC,
        /// METER and L100KM.
        /// </summary>
        public static UnitsTemperature
            TemperatureUnit;

        public static UnitsPressure
            PressureUnit;

        public static UnitsSpeed
            SpeedUnit;

        public static UnitsVolume
            VolumeUnit;

        public static UnitsDistance
            DistanceUnit;

        public static UnitConversion.UnitsConsumption
            ConsumptionUnit;

        /// <summary>
        /// Replacements run in sequence, so a later pattern also scans text inserted by an earlier
        /// GetUnit call.
        /// </summary>
        internal static string ReplaceUnitLabels(string e)
        {
            e = e.Replace("M/S", adi.khc.GetUnit());
            e = e.Replace("MPH", adi.khe.GetUnit());
            e = e.Replace("Km/H", adi.khg.GetUnit());
            // Replace is ordinal and case-sensitive, so "KM" skips "Km/H" but matches inside "KMH"
            // or "KM/L".
            e = e.Replace("KM", adi.khh.GetUnit());
            e = e.Replace("°C", adi.khm.GetUnit());
            e = e.Replace("kPa", adi.khn.GetUnit());
            e = e.Replace("bar", adi.kho.GetUnit());
            e = e.Replace("psi", adi.khi.GetUnit());
            e = e.Replace("°F", adi.khj.GetUnit());
            e = e.Replace("liter", adi.khk.GetUnit());
            e = e.Replace("gal", adi.khl.GetUnit());

            return e;
        }

        public enum UnitsTemperature
        {
            CELCIUS,
            FARENHEIT,
        }

        public enum UnitsPressure
        {
            KPA,
            BAR,
            PSI,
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
}
