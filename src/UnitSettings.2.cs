/// <summary>
/// Stores the selected unit for six measurement categories as process-wide static fields and
/// rewrites text by substituting unit names. ApplyUnitNames chains eleven string replacements, each
/// swapping the token produced by mb.fjt for the GetUnit result of a beu member.
/// </summary>
public sealed class UnitSettings
{
    public enum UnitsTemperature
    {
        CELCIUS,
        FARENHEIT,
    }

    /// <summary>
    /// Unassigned static enum fields hold their first member, so this reads CELCIUS until set; the
    /// other unit fields likewise start at KPA, KMH, L_CC, METER and L100KM.
    /// </summary>
    public static UnitsTemperature TemperatureUnit;

    public enum UnitsPressure
    {
        KPA,
        BAR,
        PSI,
    }

    public static UnitsPressure PressureUnit;

    public enum UnitsSpeed
    {
        KMH,
        MPH,
        KNOTS,
    }

    public static UnitsSpeed SpeedUnit;

    public enum UnitsVolume
    {
        L_CC,
        GAL,
    }

    public static UnitsVolume VolumeUnit;

    public enum UnitsDistance
    {
        METER,
        MILE_FEET,
    }

    public static UnitsDistance DistanceUnit;

    public enum UnitsConsumption
    {
        L100KM,
        MPG,
    }

    public static UnitsConsumption ConsumptionUnit;

    internal static string ApplyUnitNames(string input)
    {
        // Replacements run in sequence on the accumulated text, so if a GetUnit result contains a
        // token handled by a later line, that token is replaced too.
        string text = input;
        text = text.Replace(mb.fjt(199252969), beu.vvw.GetUnit());
        text = text.Replace(mb.fjt(199252945), beu.vvy.GetUnit());
        text = text.Replace(mb.fjt(199252934), beu.vwa.GetUnit());
        text = text.Replace(mb.fjt(199252783), beu.vwb.GetUnit());
        text = text.Replace(mb.fjt(199252753), beu.vwg.GetUnit());
        text = text.Replace(mb.fjt(199252740), beu.vwh.GetUnit());
        text = text.Replace(mb.fjt(199252853), beu.vwi.GetUnit());
        text = text.Replace(mb.fjt(199252826), beu.vwc.GetUnit());
        text = text.Replace(mb.fjt(199252801), beu.vwd.GetUnit());
        text = text.Replace(mb.fjt(199253175), beu.vwe.GetUnit());
        return text.Replace(mb.fjt(199253150), beu.vwf.GetUnit());
    }
}
