/*
 * Handles settings-form events by showing and hiding numbered control groups in settings layouts
 * according to the current values of bound settings, then calling Relayout so the change is drawn.
 * Most handlers return at once while the form's settings handler reports IsLoading, so group
 * visibility is only worked out after loading finishes. ChannelPageHandler picks groups from
 * FirstOption, SecondOption and several selectors, or from the isGEN2 and isMINI flags.
 * LinkedRangeHandler ties two range inputs to a realtime data item chosen by a channel setting and
 * resets values that fall outside the new range. ChannelRowBuilder3 builds a per-channel dialog
 * and wires one update handler to three events.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using FenleLin.ECUCom;

public sealed partial class SettingsForm2 : System.Windows.Forms.Form
{
    private sealed partial class ChannelPageHandler
    {
        /// <summary>
        /// Works by reset-then-show. It first hides every group that a branch below may show. It
        /// then runs a chain of value tests on FirstOption, adds extra overrides and calls Relayout
        /// once at the end. For example, FirstOption 1 with SecondOption 166 gives these results:
        /// group 40 stays hidden because 166 is excluded; 31 is hidden; 32, 33 and 34 are visible;
        /// 111, 1000001 and 99001 are shown.
        /// </summary>
        internal void ApplyModeLayout(object e, System.EventArgs p)
        {
            // During loading the method returns before touching any group or calling Relayout.
            // Layout is worked out on the next event after loading.
            if (DataSource.Owner.SettingsHandler.IsLoading)
            {
                return;
            }
            // Without this reset, a group shown for an earlier FirstOption value would stay
            // visible after the value changes, because the branches below only show groups. Groups
            // 31–35, 123 and 241 are not reset here. They are set explicitly by the branches or at
            // the end.
            LayoutPanel.HideGroup(12211);
            LayoutPanel.HideGroup(111);
            LayoutPanel.HideGroup(99001);
            LayoutPanel.HideGroup(99101);
            LayoutPanel.HideGroup(99102);
            LayoutPanel.HideGroup(99103);
            LayoutPanel.HideGroup(99104);
            LayoutPanel.HideGroup(1000001);
            LayoutPanel.HideGroup(40);
            // Group 40 needs four things at once: FirstOption in this list, SecondOption not 0,
            // 131, 128 or 166, the first looked-up setting equal to 0, and the second looked-up
            // setting even. Example: FirstOption 87, SecondOption 5 and the two settings 0 and 4
            // show group 40; with 3 as the second it stays hidden. A negative odd value gives -1
            // under C# %, so it also stays hidden.
            if (FirstOption.GetSetting().ValueIntNoScaleNativeUnit == 1 || FirstOption.GetSetting().ValueIntNoScaleNativeUnit == 87 || FirstOption.GetSetting().ValueIntNoScaleNativeUnit == 27 || FirstOption.GetSetting().ValueIntNoScaleNativeUnit == 121 || FirstOption.GetSetting().ValueIntNoScaleNativeUnit == 120 || FirstOption.GetSetting().ValueIntNoScaleNativeUnit == 122 || FirstOption.GetSetting().ValueIntNoScaleNativeUnit == 130 || FirstOption.GetSetting().ValueIntNoScaleNativeUnit == 131 || FirstOption.GetSetting().ValueIntNoScaleNativeUnit == 132 || FirstOption.GetSetting().ValueIntNoScaleNativeUnit == 133 || FirstOption.GetSetting().ValueIntNoScaleNativeUnit == 134 || FirstOption.GetSetting().ValueIntNoScaleNativeUnit == 135 || FirstOption.GetSetting().ValueIntNoScaleNativeUnit == 136 || FirstOption.GetSetting().ValueIntNoScaleNativeUnit == 137 || FirstOption.GetSetting().ValueIntNoScaleNativeUnit == 138 || FirstOption.GetSetting().ValueIntNoScaleNativeUnit == 139 || FirstOption.GetSetting().ValueIntNoScaleNativeUnit == 28)
            {
                if (SecondOption.GetSetting().ValueIntNoScaleNativeUnit != 0 && SecondOption.GetSetting().ValueIntNoScaleNativeUnit != 131 && SecondOption.GetSetting().ValueIntNoScaleNativeUnit != 128 && SecondOption.GetSetting().ValueIntNoScaleNativeUnit != 166 && DataSource.Owner.SettingsHandler[StringLookup.GetString(-766422723)].ValueIntNoScaleNativeUnit == 0 && DataSource.Owner.SettingsHandler[StringLookup.GetString(-766095579)].ValueIntNoScaleNativeUnit % 2 == 0)
                {
                    LayoutPanel.ShowGroup(40);
                }
            }
            // Each FirstOption value falls into at most one branch of this chain. A value in none
            // of the lists, such as 3, leaves groups 31–35, 123 and HeaderPanel.Visible as an
            // earlier call left them, and 111 stays hidden from the reset.
            if (FirstOption.GetSetting().ValueIntNoScaleNativeUnit == 0)
            {
                // Value 0 hides groups 31–35, 123 and the header. Group 111 is not shown here, so
                // it stays hidden from the reset above.
                LayoutPanel.SetGroupHidden(31, true);
                LayoutPanel.SetGroupHidden(32, true);
                LayoutPanel.SetGroupHidden(33, true);
                LayoutPanel.SetGroupHidden(34, true);
                LayoutPanel.HideGroup(35);
                LayoutPanel.HideGroup(123);
                HeaderPanel.Visible = false;
            }
            else if (FirstOption.GetSetting().ValueIntNoScaleNativeUnit == 1 || FirstOption.GetSetting().ValueIntNoScaleNativeUnit == 37)
            {
                // Values 1 and 37 share this branch and differ only in group 32, which is hidden
                // for 37 and shown for 1. This is also the only branch that can show the 99xxx
                // group family.
                LayoutPanel.SetGroupHidden(31, true);
                if (FirstOption.GetSetting().ValueIntNoScaleNativeUnit == 37)
                {
                    LayoutPanel.HideGroup(32);
                }
                else
                {
                    LayoutPanel.ShowGroup(32);
                }
                LayoutPanel.SetGroupHidden(33, false);
                LayoutPanel.SetGroupHidden(34, false);
                LayoutPanel.HideGroup(35);
                LayoutPanel.HideGroup(123);
                LayoutPanel.ShowGroup(111);
                HeaderPanel.Visible = false;
                // Group 1000001 appears only for FirstOption 1 together with SecondOption 166.
                // FirstOption 37 never shows it.
                if (FirstOption.GetSetting().ValueIntNoScaleNativeUnit == 1 && SecondOption.GetSetting().ValueIntNoScaleNativeUnit == 166)
                {
                    LayoutPanel.ShowGroup(1000001);
                }
                // Group 99001 is shown for both 1 and 37. The sub-groups below depend on
                // EnableSelector being exactly 1; any other value leaves 99101–99104 hidden from
                // the reset.
                LayoutPanel.ShowGroup(99001);
                if (EnableSelector.GetSetting().ValueIntNoScaleNativeUnit == 1)
                {
                    LayoutPanel.ShowGroup(99101);
                    // FourthOption 3 or 5 shows 99102, 6 shows 99104, and any other value shows
                    // neither. FifthOption is checked separately, so EnableSelector 1,
                    // FourthOption 5 and FifthOption 1 show 99101, 99102 and 99103 together.
                    if (FourthOption.GetSetting().ValueIntNoScaleNativeUnit == 3 || FourthOption.GetSetting().ValueIntNoScaleNativeUnit == 5)
                    {
                        LayoutPanel.ShowGroup(99102);
                    }
                    else if (FourthOption.GetSetting().ValueIntNoScaleNativeUnit == 6)
                    {
                        LayoutPanel.ShowGroup(99104);
                    }
                    if (FifthOption.GetSetting().ValueIntNoScaleNativeUnit == 1)
                    {
                        LayoutPanel.ShowGroup(99103);
                    }
                }
            }
            else if (FirstOption.GetSetting().ValueIntNoScaleNativeUnit == 35 || FirstOption.GetSetting().ValueIntNoScaleNativeUnit == 25 || FirstOption.GetSetting().ValueIntNoScaleNativeUnit == 31 || FirstOption.GetSetting().ValueIntNoScaleNativeUnit == 27 || FirstOption.GetSetting().ValueIntNoScaleNativeUnit == 27 || FirstOption.GetSetting().ValueIntNoScaleNativeUnit == 66 || FirstOption.GetSetting().ValueIntNoScaleNativeUnit == 43 || FirstOption.GetSetting().ValueIntNoScaleNativeUnit == 67 || FirstOption.GetSetting().ValueIntNoScaleNativeUnit == 100 || FirstOption.GetSetting().ValueIntNoScaleNativeUnit == 106 || FirstOption.GetSetting().ValueIntNoScaleNativeUnit == 116 || FirstOption.GetSetting().ValueIntNoScaleNativeUnit == 117 || FirstOption.GetSetting().ValueIntNoScaleNativeUnit == 120 || FirstOption.GetSetting().ValueIntNoScaleNativeUnit == 121 || FirstOption.GetSetting().ValueIntNoScaleNativeUnit == 122 || FirstOption.GetSetting().ValueIntNoScaleNativeUnit == 130 || FirstOption.GetSetting().ValueIntNoScaleNativeUnit == 131 || FirstOption.GetSetting().ValueIntNoScaleNativeUnit == 132 || FirstOption.GetSetting().ValueIntNoScaleNativeUnit == 133 || FirstOption.GetSetting().ValueIntNoScaleNativeUnit == 134 || FirstOption.GetSetting().ValueIntNoScaleNativeUnit == 135 || FirstOption.GetSetting().ValueIntNoScaleNativeUnit == 136 || FirstOption.GetSetting().ValueIntNoScaleNativeUnit == 137 || FirstOption.GetSetting().ValueIntNoScaleNativeUnit == 138 || FirstOption.GetSetting().ValueIntNoScaleNativeUnit == 139 || FirstOption.GetSetting().ValueIntNoScaleNativeUnit == 68 || FirstOption.GetSetting().ValueIntNoScaleNativeUnit == 85 || FirstOption.GetSetting().ValueIntNoScaleNativeUnit == 87 || FirstOption.GetSetting().ValueIntNoScaleNativeUnit == 113 || FirstOption.GetSetting().ValueIntNoScaleNativeUnit == 83 || FirstOption.GetSetting().ValueIntNoScaleNativeUnit == 40 || FirstOption.GetSetting().ValueIntNoScaleNativeUnit == 52 || FirstOption.GetSetting().ValueIntNoScaleNativeUnit == 115 || FirstOption.GetSetting().ValueIntNoScaleNativeUnit == 50 || FirstOption.GetSetting().ValueIntNoScaleNativeUnit == 41 || FirstOption.GetSetting().ValueIntNoScaleNativeUnit == 49 || FirstOption.GetSetting().ValueIntNoScaleNativeUnit == 45 || FirstOption.GetSetting().ValueIntNoScaleNativeUnit == 80 || FirstOption.GetSetting().ValueIntNoScaleNativeUnit == 86 || FirstOption.GetSetting().ValueIntNoScaleNativeUnit == 103 || FirstOption.GetSetting().ValueIntNoScaleNativeUnit == 104 || FirstOption.GetSetting().ValueIntNoScaleNativeUnit == 60 || FirstOption.GetSetting().ValueIntNoScaleNativeUnit == 28 || FirstOption.GetSetting().ValueIntNoScaleNativeUnit == 114 || FirstOption.GetSetting().ValueIntNoScaleNativeUnit == 73 || FirstOption.GetSetting().ValueIntNoScaleNativeUnit == 53 || FirstOption.GetSetting().ValueIntNoScaleNativeUnit == 59)
            {
                // This branch unhides group 32 and shows 111. The check after the chain hides 111
                // again for many of these values. For example, 87 ends with 111 hidden, while 35
                // is not in that later list and keeps 111 shown.
                LayoutPanel.SetGroupHidden(31, true);
                LayoutPanel.SetGroupHidden(32, false);
                LayoutPanel.SetGroupHidden(33, true);
                LayoutPanel.SetGroupHidden(34, true);
                LayoutPanel.HideGroup(35);
                LayoutPanel.HideGroup(123);
                LayoutPanel.ShowGroup(111);
                HeaderPanel.Visible = false;
            }
            else if (FirstOption.GetSetting().ValueIntNoScaleNativeUnit == 36 || FirstOption.GetSetting().ValueIntNoScaleNativeUnit == 51 || FirstOption.GetSetting().ValueIntNoScaleNativeUnit == 54 || FirstOption.GetSetting().ValueIntNoScaleNativeUnit == 71 || FirstOption.GetSetting().ValueIntNoScaleNativeUnit == 62 || FirstOption.GetSetting().ValueIntNoScaleNativeUnit == 105 || FirstOption.GetSetting().ValueIntNoScaleNativeUnit == 111)
            {
                // This branch makes group 31 visible. Values 105 and 111 later lose group 111
                // through the check after the chain, while 36, 51, 54, 71 and 62 keep it.
                LayoutPanel.SetGroupHidden(31, false);
                LayoutPanel.SetGroupHidden(32, true);
                LayoutPanel.SetGroupHidden(33, true);
                LayoutPanel.SetGroupHidden(34, true);
                LayoutPanel.HideGroup(35);
                LayoutPanel.HideGroup(123);
                LayoutPanel.ShowGroup(111);
                HeaderPanel.Visible = false;
            }
            else if (FirstOption.GetSetting().ValueIntNoScaleNativeUnit == 2)
            {
                // Value 2 is the only branch that makes both 31 and 33 visible.
                LayoutPanel.SetGroupHidden(31, false);
                LayoutPanel.SetGroupHidden(32, true);
                LayoutPanel.SetGroupHidden(33, false);
                LayoutPanel.SetGroupHidden(34, true);
                LayoutPanel.HideGroup(35);
                LayoutPanel.HideGroup(123);
                LayoutPanel.ShowGroup(111);
                HeaderPanel.Visible = false;
            }
            else if (FirstOption.GetSetting().ValueIntNoScaleNativeUnit == 17)
            {
                // Value 17 shows only group 123 from this set. Group 111 is not shown, so it
                // remains hidden from the reset.
                LayoutPanel.HideGroup(31);
                LayoutPanel.HideGroup(32);
                LayoutPanel.HideGroup(33);
                LayoutPanel.HideGroup(34);
                LayoutPanel.HideGroup(35);
                LayoutPanel.ShowGroup(123);
                HeaderPanel.Visible = false;
            }
            else if (FirstOption.GetSetting().ValueIntNoScaleNativeUnit == 18)
            {
                // Value 18 is the only value that shows group 12211. It also shows group 35 and
                // makes the header panel visible.
                LayoutPanel.HideGroup(31);
                LayoutPanel.HideGroup(32);
                LayoutPanel.HideGroup(33);
                LayoutPanel.HideGroup(34);
                LayoutPanel.ShowGroup(35);
                LayoutPanel.HideGroup(123);
                LayoutPanel.ShowGroup(12211);
                HeaderPanel.Visible = true;
            }
            else if (FirstOption.GetSetting().ValueIntNoScaleNativeUnit == 34)
            {
                // Value 34 matches value 18 except that group 12211 stays hidden from the reset.
                LayoutPanel.HideGroup(31);
                LayoutPanel.HideGroup(32);
                LayoutPanel.HideGroup(33);
                LayoutPanel.HideGroup(34);
                LayoutPanel.ShowGroup(35);
                LayoutPanel.HideGroup(123);
                HeaderPanel.Visible = true;
            }
            else if (FirstOption.GetSetting().ValueIntNoScaleNativeUnit == 82)
            {
                // Value 82 shows group 35 like 18 and 34 but keeps the header panel hidden.
                LayoutPanel.HideGroup(31);
                LayoutPanel.HideGroup(32);
                LayoutPanel.HideGroup(33);
                LayoutPanel.HideGroup(34);
                LayoutPanel.ShowGroup(35);
                LayoutPanel.HideGroup(123);
                HeaderPanel.Visible = false;
            }
            else if (FirstOption.GetSetting().ValueIntNoScaleNativeUnit == 19 || FirstOption.GetSetting().ValueIntNoScaleNativeUnit == 20 || FirstOption.GetSetting().ValueIntNoScaleNativeUnit == 65 || FirstOption.GetSetting().ValueIntNoScaleNativeUnit == 21 || FirstOption.GetSetting().ValueIntNoScaleNativeUnit == 22 || FirstOption.GetSetting().ValueIntNoScaleNativeUnit == 30 || FirstOption.GetSetting().ValueIntNoScaleNativeUnit == 23 || FirstOption.GetSetting().ValueIntNoScaleNativeUnit == 47 || FirstOption.GetSetting().ValueIntNoScaleNativeUnit == 69 || FirstOption.GetSetting().ValueIntNoScaleNativeUnit == 70 || FirstOption.GetSetting().ValueIntNoScaleNativeUnit == 72 || FirstOption.GetSetting().ValueIntNoScaleNativeUnit == 97 || FirstOption.GetSetting().ValueIntNoScaleNativeUnit == 24 || FirstOption.GetSetting().ValueIntNoScaleNativeUnit == 98 || FirstOption.GetSetting().ValueIntNoScaleNativeUnit == 57 || FirstOption.GetSetting().ValueIntNoScaleNativeUnit == 58 || FirstOption.GetSetting().ValueIntNoScaleNativeUnit == 48 || FirstOption.GetSetting().ValueIntNoScaleNativeUnit == 44 || FirstOption.GetSetting().ValueIntNoScaleNativeUnit == 99 || FirstOption.GetSetting().ValueIntNoScaleNativeUnit == 112 || FirstOption.GetSetting().ValueIntNoScaleNativeUnit == 84 || FirstOption.GetSetting().ValueIntNoScaleNativeUnit == 107 || FirstOption.GetSetting().ValueIntNoScaleNativeUnit == 101 || FirstOption.GetSetting().ValueIntNoScaleNativeUnit == 61 || FirstOption.GetSetting().ValueIntNoScaleNativeUnit == 81 || FirstOption.GetSetting().ValueIntNoScaleNativeUnit == 55 || FirstOption.GetSetting().ValueIntNoScaleNativeUnit == 102 || FirstOption.GetSetting().ValueIntNoScaleNativeUnit == 118 || FirstOption.GetSetting().ValueIntNoScaleNativeUnit == 119 || FirstOption.GetSetting().ValueIntNoScaleNativeUnit == 123 || FirstOption.GetSetting().ValueIntNoScaleNativeUnit == 124 || FirstOption.GetSetting().ValueIntNoScaleNativeUnit == 125 || FirstOption.GetSetting().ValueIntNoScaleNativeUnit == 126 || FirstOption.GetSetting().ValueIntNoScaleNativeUnit == 127 || FirstOption.GetSetting().ValueIntNoScaleNativeUnit == 128 || FirstOption.GetSetting().ValueIntNoScaleNativeUnit == 129 || FirstOption.GetSetting().ValueIntNoScaleNativeUnit == 56 || FirstOption.GetSetting().ValueIntNoScaleNativeUnit == 63 || FirstOption.GetSetting().ValueIntNoScaleNativeUnit == 88 || FirstOption.GetSetting().ValueIntNoScaleNativeUnit == 96 || FirstOption.GetSetting().ValueIntNoScaleNativeUnit == 89 || FirstOption.GetSetting().ValueIntNoScaleNativeUnit == 29 || FirstOption.GetSetting().ValueIntNoScaleNativeUnit == 108 || FirstOption.GetSetting().ValueIntNoScaleNativeUnit == 64 || FirstOption.GetSetting().ValueIntNoScaleNativeUnit == 32)
            {
                // This branch hides 31–35 and 123 and shows 111. Values that also appear in the
                // check after the chain, such as 97 or 88, end with 111 hidden again; values such
                // as 19 or 20 keep it.
                LayoutPanel.HideGroup(31);
                LayoutPanel.HideGroup(32);
                LayoutPanel.HideGroup(33);
                LayoutPanel.HideGroup(34);
                LayoutPanel.HideGroup(35);
                LayoutPanel.HideGroup(123);
                LayoutPanel.ShowGroup(111);
                HeaderPanel.Visible = false;
            }
            else if (FirstOption.GetSetting().ValueIntNoScaleNativeUnit == 33 || FirstOption.GetSetting().ValueIntNoScaleNativeUnit == 38 || FirstOption.GetSetting().ValueIntNoScaleNativeUnit == 39)
            {
                // Values 33, 38 and 39 hide every group in this set and leave 111 hidden from the
                // reset.
                LayoutPanel.HideGroup(31);
                LayoutPanel.HideGroup(32);
                LayoutPanel.HideGroup(33);
                LayoutPanel.HideGroup(34);
                LayoutPanel.HideGroup(35);
                LayoutPanel.HideGroup(123);
                HeaderPanel.Visible = false;
            }
            // This check runs after the chain, so it has the last word on group 111. Any listed
            // value ends with 111 hidden even if its branch called ShowGroup(111). Moving this
            // check above the chain would let the branch win.
            if (FirstOption.GetSetting().ValueIntNoScaleNativeUnit == 83 || FirstOption.GetSetting().ValueIntNoScaleNativeUnit == 96 || FirstOption.GetSetting().ValueIntNoScaleNativeUnit == 86 || FirstOption.GetSetting().ValueIntNoScaleNativeUnit == 87 || FirstOption.GetSetting().ValueIntNoScaleNativeUnit == 113 || FirstOption.GetSetting().ValueIntNoScaleNativeUnit == 85 || FirstOption.GetSetting().ValueIntNoScaleNativeUnit == 60 || FirstOption.GetSetting().ValueIntNoScaleNativeUnit == 99 || FirstOption.GetSetting().ValueIntNoScaleNativeUnit == 100 || FirstOption.GetSetting().ValueIntNoScaleNativeUnit == 106 || FirstOption.GetSetting().ValueIntNoScaleNativeUnit == 66 || FirstOption.GetSetting().ValueIntNoScaleNativeUnit == 97 || FirstOption.GetSetting().ValueIntNoScaleNativeUnit == 81 || FirstOption.GetSetting().ValueIntNoScaleNativeUnit == 47 || FirstOption.GetSetting().ValueIntNoScaleNativeUnit == 27 || FirstOption.GetSetting().ValueIntNoScaleNativeUnit == 70 || FirstOption.GetSetting().ValueIntNoScaleNativeUnit == 69 || FirstOption.GetSetting().ValueIntNoScaleNativeUnit == 57 || FirstOption.GetSetting().ValueIntNoScaleNativeUnit == 55 || FirstOption.GetSetting().ValueIntNoScaleNativeUnit == 102 || FirstOption.GetSetting().ValueIntNoScaleNativeUnit == 103 || FirstOption.GetSetting().ValueIntNoScaleNativeUnit == 104 || FirstOption.GetSetting().ValueIntNoScaleNativeUnit == 105 || FirstOption.GetSetting().ValueIntNoScaleNativeUnit == 111 || FirstOption.GetSetting().ValueIntNoScaleNativeUnit == 49 || FirstOption.GetSetting().ValueIntNoScaleNativeUnit == 50 || FirstOption.GetSetting().ValueIntNoScaleNativeUnit == 58 || FirstOption.GetSetting().ValueIntNoScaleNativeUnit == 43 || FirstOption.GetSetting().ValueIntNoScaleNativeUnit == 89 || FirstOption.GetSetting().ValueIntNoScaleNativeUnit == 39 || FirstOption.GetSetting().ValueIntNoScaleNativeUnit == 68 || FirstOption.GetSetting().ValueIntNoScaleNativeUnit == 67 || FirstOption.GetSetting().ValueIntNoScaleNativeUnit == 45 || FirstOption.GetSetting().ValueIntNoScaleNativeUnit == 52 || FirstOption.GetSetting().ValueIntNoScaleNativeUnit == 115 || FirstOption.GetSetting().ValueIntNoScaleNativeUnit == 40 || FirstOption.GetSetting().ValueIntNoScaleNativeUnit == 73 || FirstOption.GetSetting().ValueIntNoScaleNativeUnit == 28 || FirstOption.GetSetting().ValueIntNoScaleNativeUnit == 31 || FirstOption.GetSetting().ValueIntNoScaleNativeUnit == 25 || FirstOption.GetSetting().ValueIntNoScaleNativeUnit == 59 || FirstOption.GetSetting().ValueIntNoScaleNativeUnit == 53 || FirstOption.GetSetting().ValueIntNoScaleNativeUnit == 98 || FirstOption.GetSetting().ValueIntNoScaleNativeUnit == 64 || FirstOption.GetSetting().ValueIntNoScaleNativeUnit == 72 || FirstOption.GetSetting().ValueIntNoScaleNativeUnit == 41 || FirstOption.GetSetting().ValueIntNoScaleNativeUnit == 80 || FirstOption.GetSetting().ValueIntNoScaleNativeUnit == 112 || FirstOption.GetSetting().ValueIntNoScaleNativeUnit == 23 || FirstOption.GetSetting().ValueIntNoScaleNativeUnit == 114 || FirstOption.GetSetting().ValueIntNoScaleNativeUnit == 116 || FirstOption.GetSetting().ValueIntNoScaleNativeUnit == 117 || FirstOption.GetSetting().ValueIntNoScaleNativeUnit == 118 || FirstOption.GetSetting().ValueIntNoScaleNativeUnit == 119 || FirstOption.GetSetting().ValueIntNoScaleNativeUnit == 123 || FirstOption.GetSetting().ValueIntNoScaleNativeUnit == 124 || FirstOption.GetSetting().ValueIntNoScaleNativeUnit == 125 || FirstOption.GetSetting().ValueIntNoScaleNativeUnit == 126 || FirstOption.GetSetting().ValueIntNoScaleNativeUnit == 127 || FirstOption.GetSetting().ValueIntNoScaleNativeUnit == 128 || FirstOption.GetSetting().ValueIntNoScaleNativeUnit == 129 || FirstOption.GetSetting().ValueIntNoScaleNativeUnit == 88)
            {
                LayoutPanel.HideGroup(111);
            }
            // Value 120 falls into the branch above that marks 33 and 34 hidden. This later
            // ShowGroup makes both visible for 120 alone.
            if (FirstOption.GetSetting().ValueIntNoScaleNativeUnit == 120)
            {
                LayoutPanel.ShowGroup(33);
                LayoutPanel.ShowGroup(34);
            }
            // Group 241 depends only on SecondOption. It is not part of the reset, so both
            // outcomes are set explicitly on every call that gets past the loading check.
            if (SecondOption.GetSetting().ValueIntNoScaleNativeUnit == 128 || SecondOption.GetSetting().ValueIntNoScaleNativeUnit == 131)
            {
                LayoutPanel.ShowGroup(241);
            }
            else
            {
                LayoutPanel.HideGroup(241);
            }
            // All the show and hide calls above happen before this single Relayout, so the panel
            // is laid out once per event rather than once per group change.
            LayoutPanel.Relayout();
        }

        /// <summary>
        /// Chooses between two group sets with the isGEN2 flag and calls Relayout after either
        /// path. Within each path later calls override earlier ones, so the final state of a group
        /// is whatever the last call on it set.
        /// </summary>
        internal void RebuildGenerationLayout(object e, System.EventArgs p)
        {
            if (DataSource.Owner.SettingsHandler.IsLoading)
            {
                return;
            }
            // The GEN2 path hides the whole first-generation set, including 17 and 27. Those two
            // come back only if the scan below finds a matching indexed setting.
            if (DataSource.Owner.SettingsHandler.isGEN2)
            {
                LayoutPanel.HideGroup(10);
                LayoutPanel.HideGroup(11);
                LayoutPanel.HideGroup(1111);
                LayoutPanel.HideGroup(12);
                LayoutPanel.HideGroup(13);
                LayoutPanel.HideGroup(25);
                LayoutPanel.HideGroup(20);
                LayoutPanel.HideGroup(21);
                LayoutPanel.HideGroup(211);
                LayoutPanel.HideGroup(1211);
                LayoutPanel.HideGroup(22);
                LayoutPanel.HideGroup(23);
                LayoutPanel.HideGroup(24);
                LayoutPanel.HideGroup(17);
                LayoutPanel.HideGroup(27);
                // Scans indexed settings 1 to 8, with the key formatted from i. Value 60 shows
                // group 17 and fills FirstCaption and FirstTagSource; value 71 does the same for
                // group 27 and the Second controls. A later match overwrites an earlier one. If
                // indices 2 and 5 both hold 60, the captions use 5.
                for (int i = 1; i <= 8; i++)
                {
                    if (DataSource.Owner.SettingsHandler[string.Format(StringLookup.GetString(-766422029), i)].ValueIntNoScaleNativeUnit == 60)
                    {
                        LayoutPanel.ShowGroup(17);
                        FirstCaption.Text = string.Format(StringLookup.GetString(-766422117), i);
                        FirstTagSource.Text = string.Format(StringLookup.GetString(-766421937), i);
                        FirstTagSource.Tag = string.Format(StringLookup.GetString(-766421912), i);
                    }
                    if (DataSource.Owner.SettingsHandler[string.Format(StringLookup.GetString(-766422029), i)].ValueIntNoScaleNativeUnit == 71)
                    {
                        LayoutPanel.ShowGroup(27);
                        SecondCaption.Text = string.Format(StringLookup.GetString(-766421896), i);
                        SecondTagSource.Text = string.Format(StringLookup.GetString(-766421937), i);
                        SecondTagSource.Tag = string.Format(StringLookup.GetString(-766421912), i);
                    }
                }
            }
            else
            {
                // The non-GEN2 path starts by showing a broad set and then narrows it. For
                // example, 25, 211 and 1211 are shown here but hidden again just below unless the
                // MINI or CountSelector branches show them.
                LayoutPanel.ShowGroup(10);
                LayoutPanel.ShowGroup(11);
                LayoutPanel.ShowGroup(12);
                LayoutPanel.ShowGroup(13);
                LayoutPanel.ShowGroup(25);
                LayoutPanel.ShowGroup(20);
                LayoutPanel.ShowGroup(21);
                LayoutPanel.ShowGroup(211);
                LayoutPanel.ShowGroup(1211);
                LayoutPanel.ShowGroup(22);
                LayoutPanel.ShowGroup(23);
                LayoutPanel.ShowGroup(24);
                LayoutPanel.HideGroup(1111);
                LayoutPanel.HideGroup(17);
                LayoutPanel.HideGroup(27);
                // LayoutSelector 0 shows 11, hides 12 and 13, and adds 1111 only when
                // ExtraFlagSelector is 1. Any other value swaps to 12 and hides 13 whenever
                // EighthOption is not 0.
                if (LayoutSelector.GetSetting().ValueIntNoScaleNativeUnit == 0)
                {
                    LayoutPanel.ShowGroup(11);
                    LayoutPanel.HideGroup(12);
                    LayoutPanel.HideGroup(13);
                    if (ExtraFlagSelector.GetSetting().ValueIntNoScaleNativeUnit == 1)
                    {
                        LayoutPanel.ShowGroup(1111);
                    }
                }
                else
                {
                    LayoutPanel.HideGroup(11);
                    LayoutPanel.ShowGroup(12);
                    LayoutPanel.SetGroupHidden(13, EighthOption.GetSetting().ValueIntNoScaleNativeUnit != 0);
                }
                LayoutPanel.ShowGroup(20);
                LayoutPanel.HideGroup(25);
                LayoutPanel.HideGroup(1211);
                LayoutPanel.HideGroup(211);
                // isMINI is tested before CountSelector, so on MINI the count value is ignored
                // here. Groups 20 and 25 are shown and 21–24 are hidden.
                if (DataSource.Owner.SettingsHandler.isMINI)
                {
                    LayoutPanel.ShowGroup(20);
                    LayoutPanel.HideGroup(21);
                    LayoutPanel.HideGroup(22);
                    LayoutPanel.HideGroup(23);
                    LayoutPanel.HideGroup(24);
                    LayoutPanel.ShowGroup(25);
                }
                else if (CountSelector.GetSetting().ValueIntNoScaleNativeUnit == 0)
                {
                    // CountSelector 0 shows 21, 22 and 211, and adds 1211 when SubCountSelector is
                    // 1. Groups 23 and 24 stay hidden.
                    LayoutPanel.ShowGroup(21);
                    LayoutPanel.ShowGroup(22);
                    LayoutPanel.HideGroup(23);
                    LayoutPanel.HideGroup(24);
                    LayoutPanel.ShowGroup(211);
                    if (SubCountSelector.GetSetting().ValueIntNoScaleNativeUnit == 1)
                    {
                        LayoutPanel.ShowGroup(1211);
                    }
                }
                else if (CountSelector.GetSetting().ValueIntNoScaleNativeUnit == 1)
                {
                    // CountSelector 1 shows 21 and 23 instead of 22. Group 24 is hidden whenever
                    // EleventhOption is not 0.
                    LayoutPanel.ShowGroup(21);
                    LayoutPanel.HideGroup(22);
                    LayoutPanel.ShowGroup(23);
                    LayoutPanel.SetGroupHidden(24, EleventhOption.GetSetting().ValueIntNoScaleNativeUnit != 0);
                }
                else if (CountSelector.GetSetting().ValueIntNoScaleNativeUnit == 3)
                {
                    // CountSelector 3 hides 21–24.
                    LayoutPanel.HideGroup(21);
                    LayoutPanel.HideGroup(22);
                    LayoutPanel.HideGroup(23);
                    LayoutPanel.HideGroup(24);
                }
                else
                {
                    // Any CountSelector value other than 0, 1 or 3 also hides 21–24.
                    LayoutPanel.HideGroup(21);
                    LayoutPanel.HideGroup(22);
                    LayoutPanel.HideGroup(23);
                    LayoutPanel.HideGroup(24);
                }
                // On MINI, values 0 and 1 are disabled in CountSelector. These are the two values
                // whose branches above show count-specific groups. This assignment sits only in
                // the non-GEN2 path, so the GEN2 path leaves DisabledValues as it was.
                if (DataSource.Owner.SettingsHandler.isMINI)
                {
                    CountSelector.DisabledValues = new List<int>(new int[2] { 0, 1 });
                }
                else
                {
                    CountSelector.DisabledValues = new List<int>();
                }
            }
            // Shared by both paths, so Relayout runs once whichever generation flag is set.
            LayoutPanel.Relayout();
        }

        /// <summary>
        /// Applies the same MINI rule for CountSelector.DisabledValues as the method above, but has
        /// no IsLoading check and no Relayout. It therefore also runs during loading and changes no
        /// group visibility.
        /// </summary>
        internal void ResetChannelList(object e, System.EventArgs p)
        {
            if (DataSource.Owner.SettingsHandler.isMINI)
            {
                CountSelector.DisabledValues = new List<int>(new int[2] { 0, 1 });
            }
            else
            {
                CountSelector.DisabledValues = new List<int>();
            }
        }
    }

    /// <summary>
    /// Ties two range inputs to the realtime data item selected by a per-channel setting. It also
    /// refreshes their descriptions and the unit label when that selection or its data changes.
    /// </summary>
    private sealed class LinkedRangeHandler
    {
        public SettingsForm2 Owner;

        /// <summary>
        /// Inserted between two looked-up strings to build the keys of this channel's selector
        /// setting and its two range settings.
        /// </summary>
        public int ChannelIndex;

        /// <summary>
        /// Layout whose SetDescription labels both range inputs.
        /// </summary>
        public SettingsLayout RangeBinder;

        public EcuSettingInput MinMaxRange;

        public EcuSettingInput SecondRange;

        /// <summary>
        /// Written by ShowChannelUnit and emptied by ClearStatusText.
        /// </summary>
        public System.Windows.Forms.Label StatusLabel;

        /// <summary>
        /// Reads the channel setting as an index into RealtimeData and does nothing when that entry
        /// is null. Otherwise it links two range settings to the item, copies its description onto
        /// both inputs, notifies them of the scale change and then checks each value against its
        /// setting's limits.
        /// </summary>
        internal void LinkRangesToChannel(object e, System.EventArgs p)
        {
            // The same key form (prefix, ChannelIndex, suffix) is rebuilt by RefreshRangeBindings
            // and ShowChannelUnit, so all three read the same selector setting.
            int num = Owner.SettingsHandler[StringLookup.GetString(-765989982) + ChannelIndex + StringLookup.GetString(-765989965)].ValueIntNoScaleNativeUnit;
            if (Owner.RealtimeData[num] != null)
            {
                Owner.SettingsHandler[StringLookup.GetString(-765989982) + ChannelIndex + StringLookup.GetString(-766300783)].LinkScaleAndRangeToRTDataItem(Owner.RealtimeData[num], false);
                Owner.SettingsHandler[StringLookup.GetString(-765989982) + ChannelIndex + StringLookup.GetString(-766300753)].LinkScaleAndRangeToRTDataItem(Owner.RealtimeData[num], false);
                RangeBinder.SetDescription(MinMaxRange, Owner.RealtimeData[num].GetDescription());
                RangeBinder.SetDescription(SecondRange, Owner.RealtimeData[num].GetDescription());
                // Runs after the link and description steps and before the range checks below, so
                // the checks happen after both inputs have been notified of the new scale.
                MinMaxRange.OnScaleChanged(Owner, System.EventArgs.Empty);
                SecondRange.OnScaleChanged(Owner, System.EventArgs.Empty);
                // A value above MaxVal or below MinVal is reset to MinVal, not clamped to the
                // nearest limit. Example: MinVal 0, MaxVal 100 and value 150 gives 0, and value -5
                // also gives 0. SendLoadedEvent then announces the changed value.
                if (MinMaxRange.GetValue() > MinMaxRange.GetSetting().MaxVal || MinMaxRange.GetSetting().MinVal > MinMaxRange.GetValue())
                {
                    // While loading, out-of-range values are left alone, so values read in during
                    // load are not overwritten by this reset.
                    if (!Owner.SettingsHandler.IsLoading)
                    {
                        MinMaxRange.GetSetting().ValueDouble = MinMaxRange.GetSetting().MinVal;
                        MinMaxRange.GetSetting().SendLoadedEvent();
                    }
                }
                if (SecondRange.GetValue() > SecondRange.GetSetting().MaxVal || SecondRange.GetSetting().MinVal > SecondRange.GetValue())
                {
                    if (!Owner.SettingsHandler.IsLoading)
                    {
                        SecondRange.GetSetting().ValueDouble = SecondRange.GetSetting().MinVal;
                        SecondRange.GetSetting().SendLoadedEvent();
                    }
                }
            }
        }

        /// <summary>
        /// Lighter version of LinkRangesToChannel: it only refreshes both descriptions from the
        /// selected realtime item. It does no linking, scale notification or range reset, and does
        /// nothing when the entry is null.
        /// </summary>
        internal void RefreshRangeBindings(object e, System.EventArgs p)
        {
            int num = Owner.SettingsHandler[StringLookup.GetString(-765989982) + ChannelIndex + StringLookup.GetString(-765989965)].ValueIntNoScaleNativeUnit;
            if (Owner.RealtimeData[num] != null)
            {
                RangeBinder.SetDescription(MinMaxRange, Owner.RealtimeData[num].GetDescription());
                RangeBinder.SetDescription(SecondRange, Owner.RealtimeData[num].GetDescription());
            }
        }

        /// <summary>
        /// Sets the label to a looked-up prefix followed by the selected item's unit. When the
        /// entry is null the label keeps whatever text it had before.
        /// </summary>
        internal void ShowChannelUnit(object e, System.EventArgs p)
        {
            int num = Owner.SettingsHandler[StringLookup.GetString(-765989982) + ChannelIndex + StringLookup.GetString(-765989965)].ValueIntNoScaleNativeUnit;
            if (Owner.RealtimeData[num] != null)
            {
                StatusLabel.Text = StringLookup.GetString(-766300739) + Owner.RealtimeData[num].GetUnit();
            }
        }

        internal void ClearStatusText(object e, System.EventArgs p)
        {
            StatusLabel.Text = string.Empty;
        }
    }

    /// <summary>
    /// Shows or hides one group of a layout depending on a selector setting.
    /// </summary>
    private sealed class RegisterValueHandler
    {
        public SettingComboBox2 EnabledSelector;

        /// <summary>
        /// Used directly as the group number passed to HideGroup and ShowGroup.
        /// </summary>
        public int RegisterIndex;

        /// <summary>
        /// Supplies both the IsLoading flag, through Config.Form.SettingsHandler, and the Builder
        /// layout whose group is toggled.
        /// </summary>
        public SettingsForm2.ConfigHolder ItemOwner;

        /// <summary>
        /// Selector value 255 hides group RegisterIndex; every other value, 0 included, shows it.
        /// Relayout follows either way, unless the settings handler is still loading.
        /// </summary>
        internal void ApplyRegisterValue(object e, System.EventArgs p)
        {
            if (ItemOwner.Config.Form.SettingsHandler.IsLoading)
            {
                return;
            }
            if (EnabledSelector.GetSetting().ValueIntNoScaleNativeUnit == 255)
            {
                ItemOwner.Builder.HideGroup(RegisterIndex);
            }
            else
            {
                ItemOwner.Builder.ShowGroup(RegisterIndex);
            }
            ItemOwner.Builder.Relayout();
        }
    }

    /// <summary>
    /// Holds per-channel data for one row. It decides whether the channel applies, renames its
    /// panel and builds the channel's settings dialog.
    /// </summary>
    private sealed class ChannelRowBuilder3
    {
        public SettingsForm2 Form;

        /// <summary>
        /// Prefix for the setting read by MatchesSetting.
        /// </summary>
        public string SettingPrefix;

        public int ChannelNumber;

        public DataPanel ParentPanel;

        public int GroupNumber;

        public ECUSetting.ControllerId SettingDescriptor;

        /// <summary>
        /// Prefix, followed by ChannelNumber and a suffix, for the settings bound in
        /// ShowChannelDialog.
        /// </summary>
        public string KeyPrefix;

        /// <summary>
        /// Passes the prefixed setting's value through GetRecordTypeCode and compares the result
        /// with ChannelNumber. Example: a code of 4 matches channels 1 to 4, and channel 5 does not
        /// match.
        /// </summary>
        internal bool MatchesSetting(ECUSetting e)
        {
            return SettingsForm2.GetRecordTypeCode(Form.SettingsHandler[SettingPrefix + StringLookup.GetString(-766356527)].ValueIntNoScaleNativeUnit) >= ChannelNumber;
        }

        /// <summary>
        /// Renames ParentPanel to the key that BuildAltSettingKey builds from this row's channel,
        /// group and descriptor.
        /// </summary>
        internal void NotifyValueChanged(object e, System.EventArgs p)
        {
            ParentPanel.Rename(Form.BuildAltSettingKey(ChannelNumber, GroupNumber, SettingDescriptor));
        }

        /// <summary>
        /// Builds a new SettingsLayout on ParentPanel with one group holding five bound controls.
        /// The text box key uses GroupNumber and ChannelNumber; the others use KeyPrefix and
        /// ChannelNumber. The method then wires UpdateProgress. Each call creates another layout
        /// and adds another set of event subscriptions.
        /// </summary>
        internal void ShowChannelDialog(object e, System.EventArgs p)
        {
            SettingsLayout obj = new SettingsLayout(ParentPanel);
            obj.AddGroup(StringLookup.GetString(-766354691) + ChannelNumber + StringLookup.GetString(-766356495), false, false);
            SettingTextBox c = new SettingTextBox();
            c.BindSetting(Form.SettingsHandler[StringLookup.GetString(-766354804) + GroupNumber + StringLookup.GetString(-766034436) + ChannelNumber + StringLookup.GetString(-766299592)]);
            obj.AddOneLineControl(c, StringLookup.GetString(-766071907), string.Empty);
            SettingComboBox2 c2 = new SettingComboBox2();
            // The first combo offers values 0 and 1. The second combo below offers 0, 1 and 2.
            // Each list is built before BindSetting is called.
            c2.AddItem(StringLookup.GetString(-766354799), 0, (ParameterSlot)null);
            c2.AddItem(StringLookup.GetString(-766354756), 1, (ParameterSlot)null);
            c2.BindSetting(Form.SettingsHandler[KeyPrefix + ChannelNumber + StringLookup.GetString(-766000882)]);
            obj.AddOneLineControl(c2, StringLookup.GetString(-766354623), string.Empty);
            EcuSettingInput c3 = new EcuSettingInput();
            c3.Bind(Form.SettingsHandler[KeyPrefix + ChannelNumber + StringLookup.GetString(-766354604)]);
            obj.CreateOneLineControl(c3, StringLookup.GetString(-766356094), string.Empty, 100);
            SettingComboBox2 c4 = new SettingComboBox2();
            c4.AddItem(StringLookup.GetString(-766354591), 0, (ParameterSlot)null);
            c4.AddItem(StringLookup.GetString(-766354574), 1, (ParameterSlot)null);
            c4.AddItem(StringLookup.GetString(-766354686), 2, (ParameterSlot)null);
            c4.BindSetting(Form.SettingsHandler[KeyPrefix + ChannelNumber + StringLookup.GetString(-766354665)]);
            obj.CreateOneLineControl(c4, StringLookup.GetString(-766354653), string.Empty, 100);
            EcuSettingInput c5 = new EcuSettingInput();
            c5.Bind(Form.SettingsHandler[KeyPrefix + ChannelNumber + StringLookup.GetString(-766354635)]);
            obj.CreateOneLineControl(c5, StringLookup.GetString(-766354489), string.Empty, 100);
            // The closure keeps this builder, the new layout and the first combo together, so
            // UpdateProgress can reach them when one of the events below fires.
            ProgressClosure closure = new ProgressClosure();
            closure.Host = this;
            closure.Layout = obj;
            closure.Editor = c2;
            EventHandler eventHandler = closure.UpdateProgress;
            // Three triggers share one handler: the combo's setting being loaded, a committed
            // selection, and the settings handler finishing a load. The direct call right after
            // applies the current state without waiting for any of them.
            c2.GetSetting().SettingLoaded += eventHandler;
            c2.AddSelectionCommitted(eventHandler);
            Form.SettingsHandler.LoadingCompleted += eventHandler;
            eventHandler(Form, System.EventArgs.Empty);
        }
    }

    /// <summary>
    /// Shows one of two option groups, plus an optional third, in OptionGrid according to two flag
    /// selectors.
    /// </summary>
    private sealed class OptionPageHandler
    {
        public SettingsLayout OptionGrid;

        public SettingComboBox2 FirstFlagSelector;

        public SettingComboBox2 SecondFlagSelector;

        public SettingsForm2.PanelBuilder2 DataContext;

        /// <summary>
        /// Resets groups 10, 20 and 21 to hidden, then shows by flag. A first flag of 0 shows only
        /// 10. Otherwise 20 is shown, and 21 is added when the second flag is not 0. Example: flags
        /// 1 and 0 show only 20. During loading nothing changes.
        /// </summary>
        internal void ApplyOptionLayout(object e, System.EventArgs p)
        {
            if (DataContext.Owner.SettingsHandler.IsLoading)
            {
                return;
            }
            OptionGrid.HideGroup(10);
            OptionGrid.HideGroup(20);
            OptionGrid.HideGroup(21);
            if (FirstFlagSelector.GetSetting().ValueIntNoScaleNativeUnit == 0)
            {
                OptionGrid.ShowGroup(10);
            }
            else
            {
                OptionGrid.ShowGroup(20);
                if (SecondFlagSelector.GetSetting().ValueIntNoScaleNativeUnit != 0)
                {
                    OptionGrid.ShowGroup(21);
                }
            }
            // Runs once after the reset and the show calls, so the grid is laid out with the final
            // group set.
            OptionGrid.Relayout();
        }
    }

    private sealed partial class DisplayContext
    {
        public SettingsLayout MaskGroup;

        public SettingComboBox2 RowSelector;

        public SettingsForm2.DisplayPanelBuilder2 Loader;
    }
}
