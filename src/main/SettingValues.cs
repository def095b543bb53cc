namespace main
{
    // The values of list settings that the settings pages name rather than number. Each member is
    // the value the ECU stores for the option of the same name, in the order the pages list them.

    public enum ECUGuiControlOeamBoost_Mode
    {
        OPENLOOP = 0,
        CLOSEDLOOP = 1,
        CLOSEDLOOPEXHAUST = 2,
    }

    public enum ControlOeamBoost_MaxTables
    {
        Value_1 = 1,
        Value_2 = 2,
        Value_3 = 3,
        Mdash_TRIPLE_EXTERN_SELECTION = 4,
    }

    public enum ECUGuiControlOeamBoost_BoostTablePressureMode
    {
        ABSOLUTE_PRESSURE = 0,
        RELATIVE_AIR_INTAKE_PRESSURE = 1,
    }

    public enum ControlOeamBoost_RampMode
    {
        Scalar_1 = 0,
        GearBased_1 = 1,
        Table_1 = 2,
    }

    public enum ControlOemSpeedLimiter_PID_EnableMode
    {
        Value_0 = 0,
        Value_1 = 1,
        Value_2 = 2,
        Value_3 = 3,
    }

    public enum ControlOemSpeedLimiter_PID_FreqAsTable
    {
        Value_0 = 0,
        Value_1 = 1,
    }

    public enum NumAccEnrichEnType
    {
        Disabled = 0,
        Enabled = 1,
        EventBasedEnable = 2,
    }

    public enum NumAccEnrichSource
    {
        SOURCE_TPS = 0,
        SOURCE_ETHROTTLE = 1,
        SOURCE_ETHROTTLE_TARGET = 2,
        SOURCE_MAP = 3,
    }

    public enum OutputTestMode
    {
        IGNITION_ORDER = 0,
        IGNITION_FIREORDER = 1,
        INJECTION_ORDER = 2,
        INJECTION_FIREORDER = 3,
    }

    public enum InjOutputDisableLinkMode
    {
        Inj = 0,
        Ign = 1,
        InjIgn = 2,
    }

    /// <summary>
    /// Page lock ids (see SettingsPage_ID) of pages that are made with these names.
    /// </summary>
    public enum guiFormTypes
    {
        SETTINGS_PAGE_IGNITION_KNOCK_RETARD = 53,
        SETTINGS_PAGE_IGNITION_SPLIT = 54,
    }

    public static class Icons
    {
        public const int TUNING_TABLE = 55;
        public const int TUNING_IGNITION = 56;
        public const int TUNING_KNOCK = 57;
    }

    /// <summary>
    /// Crank/cam trigger patterns of the pattern generator ("PatternGen Pattern").
    /// </summary>
    public static class CrankCamPatternHandler
    {
        public enum CrankPattern
        {
            GTest,
            Volvo_TypeXC70_36m1,
            BMW_M54_75_36m2,
            GMTest,
            GMTest4tooth,
            Mitsubishi_Evo10,
            Honda1,
            Mazda_RX8,
            Suzuki_G16b,
            Kawasaki_STX_1100,
            GM_24x,
            Renix_Twingo,
            Renix_Clio,
            Rover_620T,
            Rover_K,
            Daihatsu_2CYL,
            Daihatsu_4CYL,
            MercuryMarine_BlueFin,
            _1Plus1TEST,
            Fours_Plus_1_tooth_after_edge,
            Fours_Plus_1_tooth_before_edge,
            Sixes_Plus_1_tooth_after_edge,
            Sixes_Plus_1_tooth_49_degree,
            Nissan_VQ30DE,
            Nissan_VQ35DE,
            Fours_Plus_1_cam,
            Nissan_QG18,
            Mazda_Miata,
            V6_Oddfire,
            Subaru05,
            SubaruJM,
            Subaru04_EJ25,
            Polaris,
            Mercedes_36_1,
            G6,
            Mitsubishi_V6,
            YamahaVMAX,
            K1RVET,
            Pattern36_1_1,
            Jeep_Wrangler_36_2_2,
        }
    }

    public static class ECUDLLBridge
    {
        /// <summary>
        /// Values of "IgnitionSplit Enable" (trailing ignition).
        /// </summary>
        public enum EcuIgnSplitModes
        {
            IGN_SPLIT_DISABLE = 0,
            IGN_SPLIT_ENABLE = 1,
            IGN_SPLIT_SIMULTANEOUS = 2,
        }
    }
}
