/*
 * Builds the Downshift Lockout settings page, tied to digital input pins set to the transmission
 * downshift mode. Inside CreatePageEvent it adds a gear count, eight gear ratio rows, reverse and
 * neutral lockout options, a throttle limit and a max RPM entry method with its table. Ratio rows
 * are tagged with groups 1001 to 1008, and the table with group 12. A visibility handler shows as
 * many ratio rows as the gear count setting asks for, and hides the table when the entry method is
 * 1.
 */
using CaltaVex;
using System;
using System.Windows.Forms;
using FenleLin.Helpers;
using FenleLin.ECUGuiCtrl;

namespace main
{
    partial class Main
    {
        /// <summary>
        /// Builds the Downshift Lockout page. It appears only when a digital input pin is set to
        /// the transmission downshift input. The help id is empty.
        /// </summary>
        private void AddSettingsPage_DownshiftLockout(TreeNode treeNodeParent)
        {
            SettingsPanelPage SettingsPage = new SettingsPanelPage("Downshift Lockout", this, "", 21);
            TreeNode treeNode = AddSettingsPage(SettingsPage, treeNodeParent);
            TabPageHideHandler cantx_tabpagehide = new TabPageHideHandler(treeNodeParent, treeNode);
            // The hide handler checks every digital input pin setting for the downshift mode
            // value.
            cantx_tabpagehide.AddSettingDependency(allDINPinsSettingsList,
                (int)DINFunctions.INPUTPINModes.TRANSMISSION_DOWNSHIFT);

            // Create page event
            SettingsPage.CreatePageEvent += (a, b) =>
            {
                AutoFormGenerator formGen = new AutoFormGenerator(SettingsPage);

                formGen.AddGroupBox("Gear ratios");
                LinkedComboBox GearCountCombo = new LinkedComboBox();
                // Option values match the gear counts shown, 3 to 8, and the visibility loop below
                // uses the stored value directly as the last gear row to show.
                GearCountCombo.AddOption("3", 3);
                GearCountCombo.AddOption("4", 4);
                GearCountCombo.AddOption("5", 5);
                GearCountCombo.AddOption("6", 6);
                GearCountCombo.AddOption("7", 7);
                GearCountCombo.AddOption("8", 8);
                GearCountCombo.Link(settingsHandler["ShiftLockout GearCount"]);
                formGen.AddOneLineItem(GearCountCombo, "Gear count", "(number of forward gears)");

                // All eight ratio rows are always created. The row for gear i is bound to setting
                // "ShiftLockout Ratio i" and tagged with group 1000 + i, so visibility can be set
                // per gear by its number.
                for (int i = 1; i <= 8; i++)
                {
                    // The switch covers i from 1 to 8, which is the full range of the loop, so
                    // every row gets a label.
                    string gearName = "";
                    switch (i)
                    {
                        case 1: gearName = "1st gear"; break;
                        case 2: gearName = "2nd gear"; break;
                        case 3: gearName = "3rd gear"; break;
                        case 4: gearName = "4th gear"; break;
                        case 5: gearName = "5th gear"; break;
                        case 6: gearName = "6th gear"; break;
                        case 7: gearName = "7th gear"; break;
                        case 8: gearName = "8th gear"; break;
                    }

                    LinkedNumericTextBox RatioTextbox = new LinkedNumericTextBox();
                    RatioTextbox.Link(settingsHandler["ShiftLockout Ratio " + i.ToString()]);
                    formGen.AddOneLineItem(RatioTextbox, gearName + " ratio", "", 1000 + i);
                }

                formGen.AddGroupBox("Reverse lockout");

                LinkedComboBox ReverseClutchCombo = new LinkedComboBox();
                ReverseClutchCombo.AddOption("Disable", 0);
                ReverseClutchCombo.AddOption("Enable", 1);
                ReverseClutchCombo.Link(settingsHandler["ShiftLockout Reverse Clutch"]);
                formGen.AddOneLineItem(ReverseClutchCombo, "Reverse requires clutch", "(uses the clutch switch input)");

                LinkedNumericTextBox ReverseSpeedTextbox = new LinkedNumericTextBox();
                ReverseSpeedTextbox.Link(settingsHandler["ShiftLockout Reverse Speed"]);
                formGen.AddOneLineItem(ReverseSpeedTextbox, "Reverse lockout speed", Units.SpeedUnit());

                formGen.AddGroupBox("Neutral lockout");

                LinkedComboBox NeutralClutchCombo = new LinkedComboBox();
                NeutralClutchCombo.AddOption("Disable", 0);
                NeutralClutchCombo.AddOption("Enable", 1);
                NeutralClutchCombo.Link(settingsHandler["ShiftLockout Neutral Clutch"]);
                formGen.AddOneLineItem(NeutralClutchCombo, "Neutral requires clutch", "(uses the clutch switch input)");

                LinkedNumericTextBox NeutralSpeedTextbox = new LinkedNumericTextBox();
                NeutralSpeedTextbox.Link(settingsHandler["ShiftLockout Neutral Speed"]);
                formGen.AddOneLineItem(NeutralSpeedTextbox, "Neutral lockout speed", Units.SpeedUnit());

                formGen.AddGroupBox("Downshift conditions");
                LinkedNumericTextBox MaxTPSTextbox = new LinkedNumericTextBox();
                MaxTPSTextbox.Link(settingsHandler["ShiftLockout Min TPS"]);
                formGen.AddOneLineItem(MaxTPSTextbox, "Max TPS", "%");

                formGen.AddGroupBox("Max resulting engine RPM");
                LinkedComboBox MaxResRPMCombo = new LinkedComboBox();
                MaxResRPMCombo.AddOption("Table", 0);
                MaxResRPMCombo.AddOption("Current Rev limiter", 1);
                MaxResRPMCombo.Link(settingsHandler["ShiftLockout RPM Method"]);
                formGen.AddOneLineItem(MaxResRPMCombo, "Entry method");

                // The table is tagged with group 12, which is the only group tied to the entry
                // method combo.
                var MaxResRPMTable = CreateLinkTableHelper("ShiftLockout Max RPM", formGen);
                formGen.AddTableController(MaxResRPMTable, "Max resulting engine RPM", "(rpm)", "X", "Y", 12);

                // Logic
                EventHandler EnableDisableUI = (sender, e) =>
                {
                    if (settingsHandler.IsLoading) return;

                    // Value 1, the current rev limiter, makes the table unnecessary, so group 12
                    // is hidden. Any other value shows it.
                    if (MaxResRPMCombo.Setting.ValueIntNoScaleNativeUnit == 1)
                    {

                        formGen.HideItemGroup(12);
                    }
                    else
                    {
                        formGen.ShowItemGroup(12);
                    }

                    // i is declared outside the loops so that the second loop continues from where
                    // the first one stopped.
                    int i = 0;
                    // Example: with a gear count of 5, this loop shows groups 1000 to 1005, which
                    // hold the 1st to 5th gear ratios, and leaves i at 6.
                    for (i = 0; i <= GearCountCombo.Setting.ValueIntNoScaleNativeUnit; i++)
                        formGen.ShowItemGroup(1000 + i);

                    // Continuing the same example, groups 1006 to 1010 are hidden. With a gear
                    // count of 8, only groups 1009 and 1010 are hidden.
                    for (; i < 11; i++)
                        formGen.HideItemGroup(1000 + i);

                    // The layout is recomputed once both the table visibility and the ratio row
                    // visibility have been set.
                    formGen.ArangeControls();
                };

                // Both combos re-run the handler, whether their values come from a load or from a
                // user edit.
                MaxResRPMCombo.Setting.SettingLoaded += EnableDisableUI;
                MaxResRPMCombo.SelectedIndexChanged += EnableDisableUI;
                GearCountCombo.Setting.SettingLoaded += EnableDisableUI;
                GearCountCombo.SelectedIndexChanged += EnableDisableUI;
                settingsHandler.LoadingCompleted += EnableDisableUI;
                // One direct call sets the starting visibility from the values that are current
                // when the page is created.
                EnableDisableUI(this, EventArgs.Empty);
            };
        }
    }
}
