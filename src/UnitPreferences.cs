/// <summary>
/// Holds program-wide unit choices for temperature, pressure, speed, volume, distance and fuel
/// consumption as mutable static fields, and fills unit placeholders in text. The placeholder
/// method takes each replacement from a GetUnit call, not from these fields.
/// </summary>
public sealed class UnitPreferences {

    public enum UnitsTemperature {
        CELCIUS,
        FARENHEIT
    }
    public enum UnitsPressure {
        KPA,
        BAR,
        PSI
    }
    public enum UnitsSpeed {
        KMH,
        MPH,
        KNOTS
    }
    public enum UnitsVolume {
        L_CC,
        GAL
    }
    public enum UnitsDistance {
        METER,
        MILE_FEET
    }
    public enum UnitsConsumption {
        L100KM, MPG
    }

    /// <summary>
    /// Defaults start metric. Because these fields are public, static and not readonly, the whole
    /// process shares them and any code may reassign them without locking.
    /// </summary>
    public static UnitsTemperature TemperatureUnit = UnitsTemperature.CELCIUS;
    public static UnitsPressure PressureUnit = UnitsPressure.KPA;
    public static UnitsSpeed SpeedUnit = UnitsSpeed.KMH;
    public static UnitsVolume VolumeUnit = UnitsVolume.L_CC;
    public static UnitsDistance DistanceUnit = UnitsDistance.METER;
    public static UnitsConsumption ConsumptionUnit = UnitsConsumption.L100KM;
    #region

    /// <summary>
    /// Applies eleven replacements in a fixed order, each swapping every ordinal match of its key.
    /// Later steps also scan text that earlier steps inserted, so order matters if a unit string
    /// holds another key. A null e throws NullReferenceException on the first call.
    /// </summary>
    internal static string ReplaceUnitPlaceholders(string e) {
        e = e.Replace(afv.nim(967841898), nn.gen.GetUnit());
        e = e.Replace(afv.nim(967841794), nn.gep.GetUnit());
        e = e.Replace(afv.nim(967841815), nn.ger.GetUnit());
        e = e.Replace(afv.nim(967841840), nn.ges.GetUnit());
        e = e.Replace(afv.nim(967842242), nn.gey.GetUnit());
        e = e.Replace(afv.nim(967842261), nn.gez.GetUnit());
        e = e.Replace(afv.nim(967842278), nn.gfa.GetUnit());
        e = e.Replace(afv.nim(967842299), nn.geu.GetUnit());
        e = e.Replace(afv.nim(967842194), nn.gev.GetUnit());
        e = e.Replace(afv.nim(967842216), nn.gew.GetUnit());
        e = e.Replace(afv.nim(967842239), nn.gex.GetUnit());
        return e;
    }

        #endregion
}
