/*
 * Keeps process-wide unit choices in public static fields, each defaulting to a metric option, and
 * rewrites text by substituting unit strings into it. Any caller can change these settings at any
 * time, and the change is seen everywhere.
 */
using System;

namespace FenleLin
{
    public sealed class UnitFormatter
    {
        public enum UnitsTemperature { CELCIUS, FARENHEIT };
        public static UnitsTemperature TemperatureUnit = UnitsTemperature.CELCIUS;
        public enum UnitsPressure { KPA, BAR, PSI };
        public static UnitsPressure PressureUnit = UnitsPressure.KPA;
        public enum UnitsSpeed { KMH, MPH, KNOTS };
        public static UnitsSpeed SpeedUnit = UnitsSpeed.KMH;
        public enum UnitsVolume { L_CC, GAL};
        public static UnitsVolume VolumeUnit = UnitsVolume.L_CC;
        public enum UnitsDistance { METER, MILE_FEET };
        public static UnitsDistance DistanceUnit = UnitsDistance.METER;
        public enum UnitsConsumption { L100KM, MPG };
        public static UnitsConsumption ConsumptionUnit = UnitsConsumption.L100KM;
        /// <summary>
        /// Runs eleven replacements in sequence, each on the previous result, so text put in by an
        /// earlier step is still searched by later ones. A null e throws NullReferenceException at
        /// the first Replace.
        /// </summary>
        internal static string ReplaceUnitTokens(string e)
        {
            e = e.Replace(ud.jdh(-1351866462), zn.lmm.GetUnit());
            e = e.Replace(ud.jdh(-1351866438), zn.lmo.GetUnit());
            e = e.Replace(ud.jdh(-1351866473), zn.lmq.GetUnit());
            e = e.Replace(ud.jdh(-1351866388), zn.lmr.GetUnit());
            e = e.Replace(ud.jdh(-1351866374), zn.lmw.GetUnit());
            e = e.Replace(ud.jdh(-1351866423), zn.lmx.GetUnit());
            e = e.Replace(ud.jdh(-1351866330), zn.lmy.GetUnit());
            e = e.Replace(ud.jdh(-1351866317), zn.lms.GetUnit());
            e = e.Replace(ud.jdh(-1351866358), zn.lmt.GetUnit());
            e = e.Replace(ud.jdh(-1351866268), zn.lmu.GetUnit());
            e = e.Replace(ud.jdh(-1351866241), zn.lmv.GetUnit());

            // The caller's string is left unchanged, because strings are immutable and Replace
            // returns a new one.
            return e;
        }
    }
}
