/*
 * Fills the boost and fuel setting lists from SettingsHandler and supplies helpers for the
 * per-channel settings UI: navigation buttons and labels, unit text, key names, native-unit
 * display text and a data panel wired to handler events. Every key is assembled from strings
 * returned by StringLookup.GetString, sometimes combined with a channel or table number. The
 * helpers for unit text and key names branch on SettingsHandler.isGEN2, ECUType and
 * isMINIorSTREET, so their results depend on the ECU state held when they are called.
 * AddNavigationButtons and OpenLoadingDialog put state into NavContext and LayoutRefresher objects
 * whose methods then serve as event handlers.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using FenleLin.ECUCom;

public sealed partial class SettingsForm2 : Form
{
    /// <summary>
    /// Each id is resolved through StringLookup.GetString and the result is used as a
    /// SettingsHandler key; LoadSettingLists appends them in array order, after the numbered pairs,
    /// so reordering this array reorders BoostSettings.
    /// </summary>
    private static readonly int[] BoostSettingIds = new int[]
    {
        -766504060, -766504029, -766503870, -766503839, -766503936, -766503889,
        -766075940, -766076005, -766075814, -766075879, -766075688, -766075769, -766075578, -766075643,
        -766381713, -766381706, -766381795, -766381788, -766381621, -766381614, -766381575, -766381696,
        -766381673, -766381634, -766381499, -766381460, -766381427, -766381420, -766381381, -766381246,
        -766381207, -766381200, -766381305, -766381266, -766381259, -766381092, -766381085, -766381174,
        -766381167, -766381127, -766380991, -766380951, -766380943, -766381031, -766381023, -766380855,
        -766380847, -766380807, -766380926, -766380885, -766380876, -766380707, -766380698, -766380785,
        -766380760, -766380751, -766380582, -766380573, -766380660, -766380651, -766380348, -766380307,
        -766380298, -766380385, -766380360, -766380223, -766380182, -766380173, -766380260, -766380251,
        -766380082, -766380073,
        -766503730, -766503700, -766503798, -766503768, -766503754, -766503596, -766503566, -766503664,
        -766503618, -766503460, -766503429, -766503526, -766503495, -766503336, -766503321, -766503418,
        -766503387, -766503228, -766503197, -766503294, -766503263, -766503104, -766503057, -766503154,
        -766503123, -766502963, -766502931, -766503027, -766502995, -766502835, -766502803, -766502901,
        -766502871, -766502857, -766502699, -766502669, -766502767, -766502721, -766502563, -766502533,
        -766502630, -766502599, -766502440, -766502425, -766502522, -766502491, -766502332, -766502301,
        -766502398, -766502367, -766502208, -766502161, -766502258, -766502227, -766502068, -766502036,
        -766502132, -766502100, -766501940, -766501908, -766502004, -766501993, -766501966, -766501795,
        -766501768, -766501885, -766501842, -766501687, -766501676, -766501633, -766501733, -766501721,
        -766501565, -766501521, -766501621, -766501609, -766501581, -766501409, -766501381, -766501497,
        -766501468, -766501299, -766501290, -766501249, -766501352, -766501343, -766501174, -766501165,
        -766501124, -766501243, -766501201, -766501047, -766501037, -766500995, -766501113, -766501087,
        -766500917, -766500907, -766500865, -766500967, -766500957,
        -766451635, -766451625, -766451599, -766451685, -766451675, -766451505, -766451479, -766451469,
        -766451555, -766451545, -766451391, -766451349, -766451339, -766451425, -766451399, -766451261,
        -766451219, -766451209, -766451311, -766451269, -766451131, -766451089, -766451191, -766451181,
        -766451139, -766450984, -766450973, -766451058, -766451031, -766451020, -766450849, -766450822,
        -766450939, -766450912, -766450741, -766450730, -766450703, -766450788, -766450777, -766450622,
        -766450579, -766450680, -766450669, -766450626, -766450471, -766450460, -766450545, -766450518,
        -766450507, -766450352, -766450309,
        -766154892, -766154970, -766154776, -766154854, -766154676, -766154626, -766154720, -766154542,
        -766154620, -766154570, -766154374, -766154450,
        -766001859, -766001457, -766001199, -766017309,
        -766075452, -766075505, -766075318, -766075275, -766075344, -766075141, -766075208, -766075035,
        -766075102, -766074897, -766074964,
        -766156695, -766156778, -766156589, -766156656, -766156451, -766156518, -766156345, -766156412,
        -766156223,
        -766001574, -766001300, -766017410, -766017280,
        -766156274, -766156084, -766156150, -766155960, -766155914, -766155980, -766155788, -766155852,
        -766155660, -766155724, -766155532, -766155596, -766155404, -766155468, -766155276, -766155340,
        -766155148, -766155212, -766155020, -766155084,
        -766076356, -766076208, -766076172, -766076248, -766076084, -766076064, -766076156, -766076104,
        -766154246, -766154318, -766154230, -766154046, -766154086, -766153902, -766153942, -766153758
    };

    /// <summary>
    /// Resolved and appended like BoostSettingIds, but into FuelSettings, after the 24 numbered
    /// entries and before the per-table entries.
    /// </summary>
    private static readonly int[] FuelSettingIds = new int[]
    {
        -766070613, -766070421, -766070485, -766070293, -766070357, -766070165, -766070229, -766070037,
        -766070101, -766069932, -766069987, -766069818, -766069873, -766069688, -766069647, -766069702,
        -766069533, -766069588, -766069417, -766069486, -766069283, -766069352, -766069181, -766069234,
        -766069047, -766069004, -766069057, -766068870, -766068955, -766068768, -766068821, -766068650,
        -766068719, -766068516, -766068601, -766068414, -766068467, -766068280, -766068235, -766068302,
        -766068097, -766068164, -766067975, -766068058, -766067869, -766067936, -766067731, -766067798,
        -766067625, -766067692, -766067503, -766067554, -766067365, -766067432, -766067259, -766067326,
        -766067121, -766067188, -766066999, -766066954, -766067021, -766066832, -766066883, -766066694,
        -766066777,
        -766083005, -766082961, -766083061, -766083049, -766082863, -766082917, -766082747, -766082801,
        -766082761, -766082561, -766082649, -766082449
    };

    /// <summary>
    /// Adds to BoostSettings and FuelSettings without clearing them first, so a second call appends
    /// another full copy; the position of each entry is fixed by the order of the steps below.
    /// </summary>
    private void LoadSettingLists()
    {
        // Adds 68 entries, alternating between two prefixes for each number from 1 to 34: first
        // prefix with 1, second prefix with 1, first prefix with 2, and so on.
        for (int i = 0; i < 34; i++)
        {
            int num = i + 1;
            string key = StringLookup.GetString(-766248378) + num.ToString();
            string key2 = StringLookup.GetString(-766248343) + num.ToString();
            BoostSettings.Add(SettingsHandler[key]);
            BoostSettings.Add(SettingsHandler[key2]);
        }
        foreach (int id in BoostSettingIds)
        {
            BoostSettings.Add(SettingsHandler[StringLookup.GetString(id)]);
        }
        // For each j from 1 to 4, adds 24 alternating entries from two format strings filled with
        // (j, 1) to (j, 12), then 4 entries from a third format with (j, 1) to (j, 4): 28 per j
        // and 112 in all.
        for (int j = 1; j <= 4; j++)
        {
            for (int k = 1; k <= 12; k++)
            {
                BoostSettings.Add(SettingsHandler[string.Format(StringLookup.GetString(-766450426), j, k)]);
                BoostSettings.Add(SettingsHandler[string.Format(StringLookup.GetString(-766450379), j, k)]);
            }
            for (int l = 1; l <= 4; l++)
            {
                BoostSettings.Add(SettingsHandler[string.Format(StringLookup.GetString(-766247246), j, l)]);
            }
        }
        // The number sits between a prefix and a suffix, giving 24 keys numbered 1 to 24; the same
        // suffix closes the per-table and final grouped keys further down.
        for (int m = 0; m < 24; m++)
        {
            int num2 = m + 1;
            string key3 = StringLookup.GetString(-766482962) + num2.ToString() + StringLookup.GetString(-766417900);
            FuelSettings.Add(SettingsHandler[key3]);
        }
        foreach (int id in FuelSettingIds)
        {
            FuelSettings.Add(SettingsHandler[StringLookup.GetString(id)]);
        }
        // Adds 48 entries, table by table: for n = 2 and num3 = 0 the key is the format string
        // filled with 2, then the separator, then "1", then the suffix.
        for (int n = 1; n <= 4; n++)
        {
            for (int num3 = 0; num3 < 12; num3++)
            {
                int num4 = num3 + 1;
                string text = string.Format(StringLookup.GetString(-766508685), n);
                FuelSettings.Add(SettingsHandler[text + StringLookup.GetString(-766034436) + num4.ToString() + StringLookup.GetString(-766417900)]);
            }
        }
        // Four keys that share one fixed prefix with the separator and suffix used above, numbered
        // 1 to 4.
        for (int num5 = 0; num5 < 4; num5++)
        {
            int num6 = num5 + 1;
            FuelSettings.Add(SettingsHandler[StringLookup.GetString(-766492692) + StringLookup.GetString(-766034436) + num6.ToString() + StringLookup.GetString(-766417900)]);
        }
        // A single entry that always ends FuelSettings.
        FuelSettings.Add(SettingsHandler[StringLookup.GetString(-766079633)]);
    }

    /// <summary>
    /// Each call appends exactly one edit button, one apply button and the given control, and tags
    /// all three with PNo, so click handlers and later code can tell which feature they belong to.
    /// </summary>
    private void AddNavigationButtons(int PNo, List<AutoSizeButton> editButtons, List<AutoSizeButton> applyButtons, List<Control> controls, Control control)
    {
        // A single NavContext per call holds PNo, the form and the control, and both buttons share
        // it through their click handlers: edit calls SendOverride and apply calls
        // HandleUnitChanged.
        SettingsForm2.NavContext k = new SettingsForm2.NavContext();
        k.FeatureIndex = PNo;
        k.Owner = this;
        k.Sender = control;
        AutoSizeButton editButton = new AutoSizeButton();
        // Both buttons start hidden; nothing in this method makes them visible.
        editButton.Visible = false;
        editButton.BackColor = Color.Transparent;
        editButton.Text = StringLookup.GetString(-766352757);
        // The base size of 50 by 22 goes through ScaleManager.ScaleInt, as the label sizes below
        // do.
        editButton.Width = ScaleManager.ScaleInt(50);
        editButton.Height = ScaleManager.ScaleInt(22);
        editButton.Tag = k.FeatureIndex;
        editButton.Click += k.SendOverride;
        AutoSizeButton applyButton = new AutoSizeButton();
        applyButton.Visible = false;
        applyButton.BackColor = Color.Transparent;
        applyButton.Text = StringLookup.GetString(-766013323);
        applyButton.Width = ScaleManager.ScaleInt(50);
        applyButton.Height = ScaleManager.ScaleInt(22);
        applyButton.Tag = k.FeatureIndex;
        applyButton.Click += k.HandleUnitChanged;
        // Any earlier Tag on the passed control is overwritten with PNo.
        k.Sender.Tag = k.FeatureIndex;
        editButtons.Add(editButton);
        applyButtons.Add(applyButton);
        controls.Add(k.Sender);
    }

    /// <summary>
    /// The label's Tag holds SetIDX, not PNo, and its text is a single fixed lookup string.
    /// </summary>
    private Label CreateLabel(int PNo, int SetIDX)
    {
        Label label = new Label();
        label.Text = StringLookup.GetString(-765987975);
        label.Width = ScaleManager.ScaleInt(60);
        label.Height = ScaleManager.ScaleInt(20);
        label.TextAlign = ContentAlignment.MiddleLeft;
        label.Tag = SetIDX;
        return label;
    }

    /// <summary>
    /// True when CanOpenFile accepts the string made from a fixed prefix and PNo, for example the
    /// prefix followed by "3" for channel 3.
    /// </summary>
    private bool HasSetting(int PNo)
    {
        return CanOpenFile(StringLookup.GetString(-766450203) + PNo.ToString());
    }

    /// <summary>
    /// Maps a channel number to one of four unit strings, with different ranges per ECU generation.
    /// GEN2: 1–8, 9–12, 13–16, anything else to the default. Other ECUs: 1–10 and 23–30 share the
    /// first string, 11–14 and 15–22 take the other two, in reverse order to GEN2. So PNo 12 gets
    /// different strings on the two generations, while 0, negative numbers and numbers past the
    /// listed ranges get the default.
    /// </summary>
    private string GetChannelUnit(int PNo)
    {
        if (SettingsHandler.isGEN2)
        {
            switch (PNo)
            {
                case 1:
                case 2:
                case 3:
                case 4:
                case 5:
                case 6:
                case 7:
                case 8:
                    return StringLookup.GetString(-766450187);
                case 9:
                case 10:
                case 11:
                case 12:
                    return StringLookup.GetString(-766350389);
                case 13:
                case 14:
                case 15:
                case 16:
                    return StringLookup.GetString(-766350371);
                default:
                    return StringLookup.GetString(-766094640);
            }
        }
        else
        {
            switch (PNo)
            {
                case 1:
                case 2:
                case 3:
                case 4:
                case 5:
                case 6:
                case 7:
                case 8:
                case 9:
                case 10:
                case 23:
                case 24:
                case 25:
                case 26:
                case 27:
                case 28:
                case 29:
                case 30:
                    return StringLookup.GetString(-766450187);
                case 11:
                case 12:
                case 13:
                case 14:
                    return StringLookup.GetString(-766350371);
                case 15:
                case 16:
                case 17:
                case 18:
                case 19:
                case 20:
                case 21:
                case 22:
                    return StringLookup.GetString(-766350389);
                default:
                    return StringLookup.GetString(-766094640);
            }
        }
    }

    /// <summary>
    /// Builds prefix + PNo + separator + one of three suffixes. On GEN2 the choice depends on
    /// ECUType and PNo: for GEN2_RACE, PNo 9 takes the first suffix while PNo 8 takes the GEN2
    /// default. On other ECUs isMINIorSTREET takes that same first suffix and the rest take a third
    /// one.
    /// </summary>
    private string BuildSettingKey(int PNo)
    {
        string text = StringLookup.GetString(-766450279) + PNo.ToString() + StringLookup.GetString(-766034436);
        if (SettingsHandler.isGEN2)
        {
            if (SettingsHandler.ECUType == ECUSettingsHandler.ECUTypes.GEN2_RACE && PNo > 8)
            {
                return text + StringLookup.GetString(-766450264);
            }
            return text + StringLookup.GetString(-766450242);
        }
        else
        {
            if (SettingsHandler.isMINIorSTREET)
            {
                return text + StringLookup.GetString(-766450264);
            }
            return text + StringLookup.GetString(-766450090);
        }
    }

    /// <summary>
    /// Uses the same prefix, PNo, separator layout as BuildSettingKey. On GEN2 a per-channel
    /// setting, found through a format filled with PNo, is checked first and wins if its raw value
    /// is exactly 1. Otherwise, and always on other ECUs, a single shared mode setting chooses
    /// between two further suffixes.
    /// </summary>
    private string BuildEnabledKey(int PNo)
    {
        string text = StringLookup.GetString(-766450058) + PNo.ToString() + StringLookup.GetString(-766034436);
        if (SettingsHandler.isGEN2)
        {
            ECUSetting eCUSetting = SettingsHandler[string.Format(StringLookup.GetString(-766206563), PNo)];
            // The raw value must be exactly 1; 0 or any other value falls through to the shared
            // mode check below.
            if (eCUSetting.ValueIntNoScaleNativeUnit == 1)
            {
                return text + StringLookup.GetString(-766450264);
            }
        }
        ECUSetting modeSetting = SettingsHandler[StringLookup.GetString(-766206557)];
        if (modeSetting.ValueIntNoScaleNativeUnit == 1)
        {
            return text + StringLookup.GetString(-766450171);
        }
        return text + StringLookup.GetString(-766450136);
    }

    /// <summary>
    /// For each ChannelNames entry, reads the raw value of the setting named by the entry's value
    /// and pushes a display string to the RealtimeData item under the entry's key.
    /// </summary>
    private void ApplyNativeUnits()
    {
        foreach (KeyValuePair<int, string> current in ChannelNames)
        {
            int valueIntNoScaleNativeUnit = SettingsHandler[current.Value].ValueIntNoScaleNativeUnit;
            SettingDescriptor descriptor = null;
            string text = string.Empty;
            SettingsCatalog.SettingScope scope = SettingsCatalog.SettingScope.Right;
            // The scope comes from substrings of the setting name: the Left test runs before the
            // Center test, so a name holding both gets Left, and a name holding neither stays
            // Right.
            if (current.Value.Contains(StringLookup.GetString(-766071648)))
            {
                scope = SettingsCatalog.SettingScope.Left;
            }
            else if (current.Value.Contains(StringLookup.GetString(-766071622)))
            {
                scope = SettingsCatalog.SettingScope.Center;
            }
            // A raw value of 10 skips the lookup; the value is cast to SettingsCatalog.SettingId
            // and looked up together with the scope.
            if (valueIntNoScaleNativeUnit != 10 && Converter.TryGetItem((SettingsCatalog.SettingId)valueIntNoScaleNativeUnit, out descriptor, scope))
            {
                text = descriptor.GetDisplayValue();
            }
            // Called for every channel, so when the value is 10 or the lookup fails the empty
            // string replaces whatever text was shown before.
            RealtimeData[current.Key].uts(text);
        }
    }

    /// <summary>
    /// Each call creates a new DataPanel and LayoutRefresher and subscribes that refresher to four
    /// sources. Converter changes call OnRefreshClicked, SettingsHandler.LoadingCompleted calls
    /// OnReloadClicked, VersionUpdated calls RefreshLayoutIfVisible, and selection requests from
    /// the panel call BuildLayout.
    /// </summary>
    private void OpenLoadingDialog(TreeNode e)
    {
        SettingsForm2.LayoutRefresher k = new SettingsForm2.LayoutRefresher();
        k.Owner = this;
        k.Panel = new DataPanel(StringLookup.GetString(-766450118), this, StringLookup.GetString(-766449970), 11, 213);
        k.Panel.SetHasDataLog(true);
        // The panel is set up and attached under node e before any of the event handlers are
        // wired.
        AddChildTreeNode(k.Panel, e);
        Converter.AddChangedHandler(new EventHandler(k.OnRefreshClicked));
        SettingsHandler.LoadingCompleted += new EventHandler(k.OnReloadClicked);
        SettingsHandler.VersionUpdated += new EventHandler(k.RefreshLayoutIfVisible);
        k.Panel.AddSelectionRequested(new EventHandler(k.BuildLayout));
    }
}
