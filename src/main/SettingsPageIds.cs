namespace main
{
    /// <summary>
    /// Page lock ids (bit numbers in "ECU Lock Bits", see GetPageLockState) of the settings pages
    /// that are named rather than numbered where they are made. They take ids no other page uses.
    /// </summary>
    public static class SettingsPage_ID
    {
        public const int LambdaCtrl = 46;
        public const int OverrunFuelCut = 47;
        public const int BoostCut = 48;
        public const int RevLimit = 49;
    }

    /// <summary>
    /// Page lock ids shared by all pages of one part of the tree.
    /// </summary>
    public static class SettingsTab
    {
        public const int TAB_PDM = 50;
        public const int TAB_INFORMATION = 51;
    }
}
