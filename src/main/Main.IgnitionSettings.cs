/*
 * Builds the main ignition settings page. It covers ignition system type and delay, lock angle,
 * cranking angle, dwell control, output polarity and voltage, and manual per-event output
 * assignment. Controls are linked to named settings and tagged with item groups, and two handlers
 * toggle those groups. The first shows the manual distribution rows according to ignition type and
 * cylinder count, and switches the cranking angle between fixed value and table. The second picks
 * the dwell controls for the dwell mode and the ECU hardware. Everything is built in the
 * CreatePageEvent handler, and both handlers are subscribed and then called once at its end.
 */
using System;
using System.Windows.Forms;
using FenleLin.Helpers;
using FenleLin.ECUCom;
using CaltaVex;
using FenleLin.ECUGuiCtrl;

namespace main
{
    partial class Main : Form
    {
        /// <summary>
        /// Add the ignition settings page
        /// </summary>
        /// <param name="treeNodeParent"></param>
        private void AddSettingsPage_IgnSettings(TreeNode treeNodeParent)
        {
            SettingsPanelPage SettingsPage = new SettingsPanelPage("Ignition settings", this,
                "settings-ignition-ignition_settings", 92);

            AddSettingsPage(SettingsPage, treeNodeParent);
            SettingsPage.CreatePageEvent += (object a, EventArgs b) => 
            {
                AutoFormGenerator formGen = new AutoFormGenerator(SettingsPage);

                formGen.AddGroupBox("Ignition settings");


                // Option values do not follow list order: dual distributor is 3 and the
                // 2-stroke/wankel option is 6. The distribution handler tests for stored value 4,
                // the manual mode, not for a list position.
                LinkedComboBox IgnTypeCombo = new LinkedComboBox();
                IgnTypeCombo.AddOption("Distributor", 0);
                IgnTypeCombo.AddOption("Dual distributor", 3);
                IgnTypeCombo.AddOption("Wasted spark", 1);
                IgnTypeCombo.AddOption("Coil-on-plug (sequential)", 2);
                IgnTypeCombo.AddOption("Coil-on-plug (sequential), 2-stroke/wankel", 6);
                IgnTypeCombo.AddOption("Manual ignition distribution (advanced)", 4);
                IgnTypeCombo.Link(settingsHandler["Ign Method"]);
                formGen.AddOneLineItem(IgnTypeCombo, "Ignition system type");

                LinkedNumericTextBox ignDelayTextBox = new LinkedNumericTextBox();
                ignDelayTextBox.Link(settingsHandler["Ign Delay"]);
                formGen.AddOneLineItem(ignDelayTextBox, "Ignition system delay", "µs");

                // Lockangle settings
                formGen.AddGroupBox("Lock angle");

                // The lock angle controls carry no item group, so neither handler hides them.
                LinkedCheckBox ignLockCheckbox = new LinkedCheckBox();
                ignLockCheckbox.Link(settingsHandler["Ign Enable Lock Angle"]);
                formGen.AddOneLineItem(ignLockCheckbox, "Lock ignition angle");
                
                LinkedNumericTextBox angleLockTextBox = new LinkedNumericTextBox();
                angleLockTextBox.Link(settingsHandler["Ign Angle Lock"]);
                formGen.AddOneLineItem(angleLockTextBox, "Ignition lock angle", "degrees BTDC");


                formGen.AddGroupBox("Cranking ignition angle");
                // Crank settings
                LinkedComboBox IgnCrankCombo = new LinkedComboBox();
                IgnCrankCombo.AddOption("Fixed", 0);
                IgnCrankCombo.AddOption("Table", 1);
                
                IgnCrankCombo.Link(settingsHandler["Ign CrankAngle UseTable"]);
                formGen.AddOneLineItem(IgnCrankCombo, "Cranking angle");

                LinkedTableControllerDynamicTable ignCrankTable = CreateLinkTableHelper("Ign CrankAngle Table", formGen);
                // The table is in group 2002 and the fixed angle box is in group 2001. The
                // distribution handler shows exactly one of them, based on the crank combo's
                // value.
                formGen.AddTableController(ignCrankTable, "Cranking angle", "(degrees BTDC)", "X", "Y", 2002);

                LinkedNumericTextBox ignCrankangleTextbox = new LinkedNumericTextBox();
                ignCrankangleTextbox.Link(settingsHandler["Ign Crank Angle"]);
                formGen.AddOneLineItem(ignCrankangleTextbox, "Cranking angle", "degrees BTDC", 2001);

                // Dwell settings
                formGen.AddGroupBox("Dwell settings");
                LinkedComboBox DwellmodeCombo = new LinkedComboBox();
                // Stored values 0, 2 and 1 drive DwellModeEvent; as with the ignition type, list
                // order differs from the values.
                DwellmodeCombo.AddOption("Time (dwell time + adjustments)", 0);
                DwellmodeCombo.AddOption("Time (table)", 2);
                DwellmodeCombo.AddOption("Duty %", 1);
                DwellmodeCombo.Link(settingsHandler["Ign Dwellmode"]);
                formGen.AddOneLineItem(DwellmodeCombo, "Dwell mode");

                
                LinkedNumericTextBox DwelltimeTextBox = new LinkedNumericTextBox();
                DwelltimeTextBox.Link(settingsHandler["Ign Dwelltime"]);
                // Group 1 is shared by the dwell time box and both correction tables, so they show
                // and hide together as the time-plus-adjustments set.
                formGen.AddOneLineItem(DwelltimeTextBox, "Dwell time", "ms", 1);

                LinkedNumericTextBox minDischargeTimtTextBox = new LinkedNumericTextBox();
                minDischargeTimtTextBox.Link(settingsHandler["Ign Minsparktime"]);
                // Group 1001 is shown in time modes 0 and 2 and stays hidden in duty mode.
                formGen.AddOneLineItem(minDischargeTimtTextBox, "Min discharge time", "ms", 1001);

                LinkedNumericTextBox DwellDutyTextBox = new LinkedNumericTextBox();
                DwellDutyTextBox.Link(settingsHandler["Ign Dwellduty"]);
                formGen.AddOneLineItem(DwellDutyTextBox, "Dwell duty", "% charge", 2);

                LinkedComboBox IgnNegQwdInvertCombo = new LinkedComboBox();
                IgnNegQwdInvertCombo.AddOption("Normal", 0);
                IgnNegQwdInvertCombo.AddOption("Inverted (USE ONLY WITH CDI-SYSTEMS)", 0x7B);
                IgnNegQwdInvertCombo.Link(settingsHandler["Ign Invert"]);
                formGen.AddOneLineItem(IgnNegQwdInvertCombo, "Output polarity");

                LinkedComboBox ignOutputVoltageCombo = new LinkedComboBox();
                ignOutputVoltageCombo.AddOption("5V (most coils and modules)", 0x0);
                ignOutputVoltageCombo.AddOption("12V (use with caution)", 0x1);
                ignOutputVoltageCombo.Link(settingsHandler["Ign Output Voltage"]);
                // Group 1233 is shown only when the ECU reports hardware revision 11 or newer, or
                // has the GEN2_RACE type flag.
                formGen.AddOneLineItem(ignOutputVoltageCombo, "Output voltage", "", 1233);

                LinkedTableController IgnVBattTab = new LinkedTableController();
                IgnVBattTab.XAxisSettObj = settingsHandler["Ign Dwell VBattPt"];
                IgnVBattTab.DataTableSettObj = settingsHandler["Ign Dwell BattcorrPt"];
                // The x axis is tied to the live battery voltage channel by its index. The
                // handlers assigned below give the controller access to settings, realtime data
                // and freeze frames.
                IgnVBattTab.XAxisDataSourceIndex = realtimeDataHandler["Battery voltage"].Index;
                IgnVBattTab.RealtimeDataHandler = realtimeDataHandler;
                IgnVBattTab.FormGenerator = formGen;
                IgnVBattTab.SettingsHandler = settingsHandler;
                IgnVBattTab.FreezeFrameHandler = freezeFrameHandler;
                formGen.AddTableController(IgnVBattTab, "Dwell voltage adjustment", "Correction (%)", "Voltage (V)", 1);


                LinkedTableController IgnMAPCorrTab = new LinkedTableController();
                IgnMAPCorrTab.XAxisSettObj = settingsHandler["Ign Dwell MAPcorr MAPPt"];
                IgnMAPCorrTab.DataTableSettObj = settingsHandler["Ign Dwell MAPcorr CorrPt"];
                // Same setup as the voltage table, except that the x axis follows the live MAP
                // channel.
                IgnMAPCorrTab.XAxisDataSourceIndex = realtimeDataHandler["MAP"].Index;
                IgnMAPCorrTab.RealtimeDataHandler = realtimeDataHandler;
                IgnMAPCorrTab.FormGenerator = formGen;
                IgnMAPCorrTab.SettingsHandler = settingsHandler;
                IgnMAPCorrTab.FreezeFrameHandler = freezeFrameHandler;
                formGen.AddTableController(IgnMAPCorrTab, "Dwell MAP adjustment", "Correction (%)", "MAP (kPA)", 1);

                LinkedTableControllerDynamicTable DwellTab = CreateLinkTableHelper("Dwell Table", formGen);
                formGen.AddTableController(DwellTab, "Dwell", "(ms)", "X", "Y", 1000);

                // Manual ignition distribution
                formGen.AddGroupBox("Manual ignition distribution", 100);
                LinkedComboBox IgnSettingMethodCombo = new LinkedComboBox();
                IgnSettingMethodCombo.AddOption("Output number", 0);
                IgnSettingMethodCombo.AddOption("Outputs as bit fields", 1);
                IgnSettingMethodCombo.Link(settingsHandler["IgnOutCtrl E2O EntryMethod"]);
                formGen.AddOneLineItem(IgnSettingMethodCombo, "Output entry method", "", 100);

                LinkedNumericTextBox ignDwellTextBox = new LinkedNumericTextBox();
                ignDwellTextBox.Link(settingsHandler["IgnOutCtrl E2O Dwell"]);
                formGen.AddOneLineItem(ignDwellTextBox, "Max dwell angle", "degrees", 100);

                // Creates twelve rows for events 1 to 12, each linked to "IgnOutCtrl E2O n" and
                // tagged with group 100 + i. For example, i = 5 gives event 6 in group 105.
                for (int i = 0; i < 12; i++)
                {
                    int outputNum = i + 1;
                    LinkedNumericTextBox IgnOutputTextBox = new LinkedNumericTextBox();
                    IgnOutputTextBox.Link(settingsHandler["IgnOutCtrl E2O " + outputNum]);
                    formGen.AddOneLineItem(IgnOutputTextBox, "Event "+ outputNum +" output number", "", 100 + i);
                }

                EventHandler IgnDistributionManuelDisable = delegate(object sender, EventArgs e)
                {
                    // Unlike the dwell handler, this one has no loading check, so it also runs on
                    // each SettingLoaded of the two combos' settings. The cylinder count limits
                    // how many event rows are shown.
                    int CylType = settingsHandler["Engine Cylcount"].ValueIntNoScaleNativeUnit;
                    int i = 0;
                    // Only manual distribution (value 4) shows rows. For any other type, i stays 0
                    // and the second loop hides groups 100 to 111, including the group box.
                    // Example: manual with 6 cylinders shows groups 100 to 105.
                    if (IgnTypeCombo.Setting.ValueIntNoScaleNativeUnit == 4)
                    {
                        for(i = 0; i < CylType; i++)
                        {
                            formGen.ShowItemGroup(100 + i);
                        }
                    }
                    // Continues from where the show loop stopped. In the 6-cylinder example this
                    // hides groups 106 to 111. With a count of 12 or more nothing is hidden here,
                    // and with a count of 0 in manual mode every group, box included, is hidden.
                    for(;i < 12; i++)
                    {
                        formGen.HideItemGroup(100 + i);
                    }
                    // Value 0 means a fixed angle; any other value selects the table.
                    if (IgnCrankCombo.Setting.ValueIntNoScaleNativeUnit == 0)
                    {
                        formGen.ShowItemGroup(2001);
                        formGen.HideItemGroup(2002);
                    }
                    else
                    {
                        formGen.HideItemGroup(2001);
                        formGen.ShowItemGroup(2002);
                    }
                    formGen.ArangeControls();
                };
                // Also subscribed to the cylinder count's change event, because that setting has
                // no control on this page and its changes must still update how many rows are
                // shown.
                settingsHandler["Engine Cylcount"].SettingChanged += IgnDistributionManuelDisable;
                IgnTypeCombo.SelectedIndexChanged += IgnDistributionManuelDisable;
                IgnTypeCombo.Setting.SettingLoaded += IgnDistributionManuelDisable;
                IgnCrankCombo.SelectedIndexChanged += IgnDistributionManuelDisable;
                IgnCrankCombo.Setting.SettingLoaded += IgnDistributionManuelDisable;

                EventHandler DwellModeEvent = delegate(object sender, EventArgs e)
                {
                    // Skipped while settings are loading; the LoadingCompleted subscription below
                    // reruns it afterwards.
                    if (settingsHandler.IsLoading)
                        return;

                    // Starts with the dwell table, min discharge time and output voltage hidden,
                    // so each branch only shows what applies.
                    formGen.HideItemGroup(1000);
                    formGen.HideItemGroup(1001);
                    formGen.HideItemGroup(1233);

                    if (settingsHandler.ecuVersion.hwRevision >= 11 || settingsHandler.ECUType.HasFlag(ECUSettingsHandler.ECUTypes.GEN2_RACE))
                    {
                        formGen.ShowItemGroup(1233);
                    }

                    // Mode 0 (time plus adjustments) shows dwell time, both correction tables
                    // through group 1, and min discharge time; dwell duty is hidden.
                    if (DwellmodeCombo.Setting.ValueIntNoScaleNativeUnit == 0)
                    {
                        formGen.SetGroupHide(1, false);
                        formGen.SetGroupHide(2, true);
                        formGen.ShowItemGroup(1001);
                        formGen.ArangeControls();
                    }
                    else if (DwellmodeCombo.Setting.ValueIntNoScaleNativeUnit == 2)
                    {
                        // Mode 2 (table) shows the dwell table and min discharge time, and hides
                        // the dwell time box, the correction tables and dwell duty.
                        formGen.ShowItemGroup(1000);
                        formGen.ShowItemGroup(1001);
                        formGen.HideItemGroup(2);
                        formGen.HideItemGroup(1);
                        formGen.ArangeControls();
                    }
                    else
                    {
                        // Any other value, including 1 (duty), leaves only the duty box among the
                        // dwell inputs. Min discharge time stays hidden from the reset above.
                        formGen.SetGroupHide(1, true);
                        formGen.SetGroupHide(2, false);
                        formGen.ArangeControls();
                    }
                };
                settingsHandler["Ign Dwellmode"].SettingLoaded += DwellModeEvent;
                DwellmodeCombo.SelectedIndexChanged += DwellModeEvent;

                settingsHandler.LoadingCompleted += DwellModeEvent;
                // DwellModeEvent runs before the distribution handler, and each ends with its own
                // ArangeControls call, so the final layout reflects both.
                DwellModeEvent(this, EventArgs.Empty);
                IgnDistributionManuelDisable(this, EventArgs.Empty);
            };
        }
    }
}
