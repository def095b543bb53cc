namespace FenleLin.Helpers
{
    /// <summary>
    /// The program's choice of metric or imperial display, and the unit names shown for it. The ECU
    /// always works in metric; the value converters (ValueConverterSI) convert when ImperialUnits is
    /// set, and the choice is handed on to UnitSettings, which the other converters read.
    /// </summary>
    public static class Units
    {
        private static bool imperialUnits;

        public static bool ImperialUnits
        {
            get { return imperialUnits; }
            set
            {
                imperialUnits = value;
                UnitSettings.TemperatureUnit = value ? UnitSettings.UnitsTemperature.FARENHEIT : UnitSettings.UnitsTemperature.CELCIUS;
                UnitSettings.PressureUnit = value ? UnitSettings.UnitsPressure.PSI : UnitSettings.UnitsPressure.KPA;
                UnitSettings.SpeedUnit = value ? UnitSettings.UnitsSpeed.MPH : UnitSettings.UnitsSpeed.KMH;
                UnitSettings.VolumeUnit = value ? UnitSettings.UnitsVolume.GAL : UnitSettings.UnitsVolume.L_CC;
                UnitSettings.DistanceUnit = value ? UnitSettings.UnitsDistance.MILE_FEET : UnitSettings.UnitsDistance.METER;
                UnitSettings.ConsumptionUnit = value ? UnitSettings.UnitsConsumption.MPG : UnitSettings.UnitsConsumption.L100KM;
            }
        }

        public static string TemperatureUnit()
        {
            return ImperialUnits ? "°F" : "°C";
        }

        public static string PressureUnit()
        {
            return ImperialUnits ? "psi" : "kPa";
        }

        public static string PressureRampUnit()
        {
            return PressureUnit() + "/s";
        }

        public static string SpeedUnit()
        {
            return ImperialUnits ? "mph" : "km/h";
        }

        public static string KMHPer1000RPMUnit()
        {
            return SpeedUnit() + " per 1000 rpm";
        }

        public static string DistanceKMUnit()
        {
            return ImperialUnits ? "mi" : "km";
        }

        public static string PulsePerKMUnit()
        {
            return "pulses/" + DistanceKMUnit();
        }

        public static string FlowUnit()
        {
            return ImperialUnits ? "gal/h" : "l/h";
        }

        public static string FuelConsUnit()
        {
            return ImperialUnits ? "mpg" : "l/100km";
        }
    }
}
