/*
 * Holds application-wide values shared across the program: the hardware name, table copy names,
 * font name and sizes, and fixed build constants.
 */
using FenleLin.ECUCom;


namespace main
{
    class Globals
    {
        public static string HardwareName = "FenleLin MTune";
        /// <summary>
        /// Both table copy names start empty and are public static, so any code can set them and
        /// read them.
        /// </summary>
        public static string TableCopy_TableSettingName = "";
        public static string TableCopy_TableTextName = "";

        public const string MTuneFont = "Inconsolata-ExtraBold";
        public const float MTuneFontSizeNormal = 8;
        public const float MTuneFontSizeHeader = 9;
        public const float MTuneFontSizeHeaderExtraLarge = 10;

        public const bool GEN2TEST = true;

        public const ECURealtimeDataHandler.SortMethod sortMethod = ECURealtimeDataHandler.SortMethod.SORTED;
    }
}
