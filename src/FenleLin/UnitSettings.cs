/*
 * Holds process-wide unit choices in public static fields and fills unit placeholders in text.
 * ReplaceUnitTags swaps each bracketed tag for the string from the matching ku member's GetUnit
 * call, without reading those fields.
 */
using System;

namespace FenleLin
{
    public sealed class UnitSettings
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
        /// These are mutable statics, so a change made anywhere applies to every later reader; each
        /// default is the metric member of its enum.
        /// </summary>
        public static UnitsTemperature Temperature = UnitsTemperature.CELCIUS;
        public static UnitsPressure Pressure = UnitsPressure.KPA;
        public static UnitsSpeed Speed = UnitsSpeed.KMH;
        public static UnitsVolume Volume = UnitsVolume.L_CC;
        public static UnitsDistance Distance = UnitsDistance.METER;
        public static UnitsConsumption Consumption = UnitsConsumption.L100KM;

        /// <summary>
        /// Matches are literal and case-sensitive, and every occurrence of a tag is replaced; a
        /// null argument throws on the first Replace.
        /// </summary>
        internal static string ReplaceUnitTags(string e)
        {
            e = e.Replace("[unit_temperature]", ku.eud.GetUnit());
            e = e.Replace("[unit_pressure]", ku.euf.GetUnit());
            e = e.Replace("[unit_speed]", ku.euh.GetUnit());
            e = e.Replace("[unit_volume]", ku.eui.GetUnit());
            e = e.Replace("[unit_distance]", ku.eun.GetUnit());
            e = e.Replace("[unit_consumption]", ku.euo.GetUnit());

            // Short tags close with "]" right after the quantity name, so they never match inside
            // these trailer tags; consumption has no trailer tag.
            e = e.Replace("[unit_temperature_trailer]", ku.eup.GetUnit());
            e = e.Replace("[unit_pressure_trailer]", ku.euj.GetUnit());
            e = e.Replace("[unit_speed_trailer]", ku.euk.GetUnit());
            e = e.Replace("[unit_volume_trailer]", ku.eul.GetUnit());
            e = e.Replace("[unit_distance_trailer]", ku.eum.GetUnit());

            return e;
        }
    }
}
