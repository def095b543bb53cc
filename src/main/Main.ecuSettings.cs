/*
 * Builds three settings pages of the Main form: filters and error codes, sensor calibration, and
 * power management. Each page is passed to AddSettingsPage straight away but gets its controls
 * only when its CreatePageEvent fires. Each page uses an AutoFormGenerator to lay out group boxes,
 * combo boxes, numeric boxes and table controllers, and binds each control to a named entry of the
 * shared settingsHandler through Link or CreateLinkTableHelper. Many items carry a numeric group
 * tag. A per-page LocalHandler hides every conditional group, shows again the ones the current
 * setting values call for, and then re-arranges the layout. The filters and power management
 * handlers also run on control changes, setting loads and load completion, and they skip work
 * while settings are loading.
 */
#region Using directives

using FenleLin;
using FenleLin.ECUCom;
using FenleLin.ECUGuiCtrl;
using FenleLin.Helpers;
using CaltaVex;
using System;
using System.Windows.Forms;

#endregion

namespace main
{
    public partial class Main : Form
    {
        /// <summary>
        /// Registers the Filters/error codes page under treeNodeParent; the title, key string and
        /// the number 108 are passed unchanged to SettingsPanelPage.
        /// </summary>
        private void AddSettingsPage_Filters(TreeNode treeNodeParent)
        {
            SettingsPanelPage SettingsPage = new SettingsPanelPage("Filters/error codes", this, "settings-advanced_filters_error_codes", 108); //Filters and error codes
            AddSettingsPage(SettingsPage, treeNodeParent);
            // Everything inside this delegate runs when the page raises CreatePageEvent, not when
            // AddSettingsPage_Filters is called, so the generator, the controls and LocalHandler
            // are created at that later moment and captured by the closures below.
            SettingsPage.CreatePageEvent += delegate (object a, EventArgs b)
            {
                AutoFormGenerator formGen = new AutoFormGenerator(SettingsPage);

                formGen.AddGroupBox("Filters/error codes");

                // The warning is a plain Label linked to no setting and added with no group tag,
                // so LocalHandler never hides it.
                Label warningLabel = new Label();
                warningLabel.ForeColor = System.Drawing.Color.White;
                warningLabel.AutoSize = true;
                warningLabel.Text = "This feature filters erratic input values.\nTHIS SHOULD NORMALLY NOT BE USED. \nFilters can cause bad engine transient response.";
                formGen.AddOneLineItem(warningLabel);

                // Each option pairs a display text with the raw value stored in "FilterLevel MAP":
                // the sample options store their sample count, and the last two store 65 and 66;
                // picking "Custom filter settings" stores 66, which LocalHandler tests to show the
                // custom table box.
                LinkedComboBox MAPFilterCombo = new LinkedComboBox();
                MAPFilterCombo.AddOption("None (recommended)", 0); //None (recommended)
                MAPFilterCombo.AddOption("4 samples",4);
                MAPFilterCombo.AddOption("8 samples", 8);
                MAPFilterCombo.AddOption("16 samples", 16);
                MAPFilterCombo.AddOption("32 samples", 32);
                MAPFilterCombo.AddOption("64 samples", 64);
                MAPFilterCombo.AddOption("Engine synchronized", 65);
                MAPFilterCombo.AddOption("Custom filter settings", 66);
                // Link binds the combo to the named setting, and LocalHandler later reads the
                // value back through MAPFilterCombo.Setting rather than through the selected
                // index.
                MAPFilterCombo.Link(settingsHandler["FilterLevel MAP"]);
                formGen.AddOneLineItem(MAPFilterCombo, "MAP filter level", "");

                // RPM options also store sample counts, but include 2 and have no
                // engine-synchronized or custom entry; no visibility rule depends on this combo.
                LinkedComboBox RPMFilterCombo = new LinkedComboBox();
                RPMFilterCombo.AddOption("None (recommended)", 0);
                RPMFilterCombo.AddOption("2 samples",2);
                RPMFilterCombo.AddOption("4 samples",4);
                RPMFilterCombo.AddOption("8 samples", 8);
                RPMFilterCombo.AddOption("16 samples", 16);
                RPMFilterCombo.AddOption("32 samples", 32);
                RPMFilterCombo.AddOption("64 samples", 64);
                RPMFilterCombo.Link(settingsHandler["FilterLevel RPM"]);
                formGen.AddOneLineItem(RPMFilterCombo, "RPM filter level", "");

                LinkedComboBox TPSFilterCombo = new LinkedComboBox();
                TPSFilterCombo.AddOption("None (recommended)", 0);
                TPSFilterCombo.AddOption("4 samples", 4);
                TPSFilterCombo.AddOption("8 samples", 8);
                TPSFilterCombo.AddOption("16 samples", 16);
                TPSFilterCombo.AddOption("32 samples", 32);
                TPSFilterCombo.AddOption("64 samples", 64);
                TPSFilterCombo.Link(settingsHandler["FilterLevel TPS"]);
                formGen.AddOneLineItem(TPSFilterCombo, "TPS filter level", "");

                // Unlike the sample-count combos, this one stores a level from 0 to 2.
                LinkedComboBox TPSRateFilterCombo = new LinkedComboBox();
                TPSRateFilterCombo.AddOption("Normal", 0);
                TPSRateFilterCombo.AddOption("Medium", 1);
                TPSRateFilterCombo.AddOption("Maximum", 2);
                TPSRateFilterCombo.Link(settingsHandler["TPS Rate Filter"]);
                formGen.AddOneLineItem(TPSRateFilterCombo, "TPS rate filter", "");

                // Here 0 turns the battery voltage filter off and 1 turns it on; the recommended
                // choice is the enabled one, the reverse of the other filter combos.
                LinkedComboBox BattFilterCombo = new LinkedComboBox();
                BattFilterCombo.AddOption("None", 0);
                BattFilterCombo.AddOption("Enabled (recommended)", 1);
                BattFilterCombo.Link(settingsHandler["Voltage Filter"]);
                formGen.AddOneLineItem(BattFilterCombo, "Battery voltage filter", "");


                // The 2 tags this box with item group 2, which LocalHandler shows only while the
                // MAP filter value is 66.
                formGen.AddGroupBox("Custom MAP filter settings", 2);
                // CreateLinkTableHelper builds a table controller for the named setting using
                // formGen; the trailing 2 on AddTableController puts the table in the same group
                // as its box, so both appear together.
                LinkedTableControllerDynamicTable MapAvgSamplesTable = CreateLinkTableHelper("MapFilter Custom Avg Table", formGen);
                formGen.AddTableController(MapAvgSamplesTable, "Average filtering", "sample count" , "X", "Y", 2);


                formGen.AddGroupBox("Advanced settings");

                // Disable stores 0 and Enable stores 1 in "DIN Debounce".
                LinkedComboBox DebounceCombo = new LinkedComboBox();
                DebounceCombo.AddOption("Disable", 0);
                DebounceCombo.AddOption("Enable", 1);
                DebounceCombo.Link(settingsHandler["DIN Debounce"]);
                formGen.AddOneLineItem(DebounceCombo, "Debouce digital inputs", "");

                // The suppress option stores 170, not 1, and "No" stores 0; the 12V2 and trigger
                // error combos below use the same 0/170 pair, so keep these stored values exactly
                // as written.
                LinkedComboBox EMICombo = new LinkedComboBox();
                EMICombo.AddOption("No", 0);
                EMICombo.AddOption("Disable EMI warnings", 170);
                EMICombo.Link(settingsHandler["Supress EMI Warning"]);
                formGen.AddOneLineItem(EMICombo, "Disable EMI warning", "");

                LinkedComboBox SEMICombo = new LinkedComboBox();
                SEMICombo.AddOption("No", 0);
                SEMICombo.AddOption("Disable 12V2 warnings", 170);
                SEMICombo.Link(settingsHandler["Supress 12V2 Warning"]);
                // Tagged with group 100, this combo is visible only while settingsHandler.isPRO is
                // true.
                formGen.AddOneLineItem(SEMICombo, "Disable 12V2 warning", "", 100);


                LinkedComboBox TriggerErrorCombo = new LinkedComboBox();
                TriggerErrorCombo.AddOption("No", 0);
                TriggerErrorCombo.AddOption("Hide some trigger errors", 170);
                TriggerErrorCombo.Link(settingsHandler["Ignore Some TriggerErrors"]);
                formGen.AddOneLineItem(TriggerErrorCombo, "Hide some trigger errors", "");

                // Stores the cut voltage itself, 18 or 22, or 0 when the cut is off.
                LinkedComboBox OverVoltageCombo = new LinkedComboBox();
                OverVoltageCombo.AddOption("Disabled", 0);
                OverVoltageCombo.AddOption("Enabled, 18V (12V batteries)", 18);
                OverVoltageCombo.AddOption("Enabled, 22V (16V batteries)", 22);
                OverVoltageCombo.Link(settingsHandler["Voltage Cut Enable"]);
                formGen.AddOneLineItem(OverVoltageCombo, "Over voltage engine cut", "");

                // 0 keeps setting the error code on sensor overheating, 1 ignores it.
                LinkedComboBox SupressLambdaOff = new LinkedComboBox();
                SupressLambdaOff.AddOption("Set error code", 0);
                SupressLambdaOff.AddOption("Ignore lambda sensor overtemperature", 1);
                SupressLambdaOff.Link(settingsHandler["Lambdareg IgnoreOverheat"]);
                formGen.AddOneLineItem(SupressLambdaOff, "Lambda Sensor Overheating ", "");

                formGen.AddGroupBox("Trigger Filters");

                // Mode 0 is off, mode 1 uses one minimum pulse time, and mode 2 adds an RPM
                // threshold and a second time used above it; LocalHandler maps these modes to
                // groups 11 and 12.
                LinkedComboBox TrigFilterCombo = new LinkedComboBox();
                TrigFilterCombo.AddOption("Disable", 0);
                TrigFilterCombo.AddOption("Enable", 1);
                TrigFilterCombo.AddOption("Enable, with RPM threshold", 2);
                TrigFilterCombo.Link(settingsHandler["Trigger Pulse Filter Enable"]);
                formGen.AddOneLineItem(TrigFilterCombo, "Filter short Trigger pulses", "");

                // Group 12 holds this threshold box and the above-RPM pulse time box, so both show
                // only in mode 2.
                LinkedNumericTextBox TrigTimeRPMBox = new LinkedNumericTextBox();
                TrigTimeRPMBox.Link(settingsHandler["Trigger Pulse Filter RPM"]);
                formGen.AddOneLineItem(TrigTimeRPMBox, "Trigger Threshold RPM", "rpm", 12);

                // Group 11 holds the minimum pulse time used by both enabled modes, so it shows
                // for mode 1 and mode 2.
                LinkedNumericTextBox TrigTimeBox = new LinkedNumericTextBox();
                TrigTimeBox.Link(settingsHandler["Trigger Pulse Filter Time"]);
                formGen.AddOneLineItem(TrigTimeBox, "Min Trigger Pulse", "us", 11);

                LinkedNumericTextBox TrigTimeBoxInRPM = new LinkedNumericTextBox();
                TrigTimeBoxInRPM.Link(settingsHandler["Trigger Pulse Filter Time Above RPM"]);
                formGen.AddOneLineItem(TrigTimeBoxInRPM, "Min Trigger Pulse Above RPM", "us", 12);

                // Same three-mode scheme as the trigger filter, with groups 21 and 22 for the
                // home/cam boxes.
                LinkedComboBox HomeFilterCombo = new LinkedComboBox();
                HomeFilterCombo.AddOption("Disable", 0);
                HomeFilterCombo.AddOption("Enable", 1);
                HomeFilterCombo.AddOption("Enable, with RPM threshold", 2);
                HomeFilterCombo.Link(settingsHandler["Home Pulse Filter Enable"]);
                formGen.AddOneLineItem(HomeFilterCombo, "Filter short Home/Cam pulses", "");

                LinkedNumericTextBox HomeTimeRPMBox = new LinkedNumericTextBox();
                HomeTimeRPMBox.Link(settingsHandler["Home Pulse Filter RPM"]);
                formGen.AddOneLineItem(HomeTimeRPMBox, "Home/Cam Threshold RPM", "rpm", 22);

                LinkedNumericTextBox HomeTimeBox = new LinkedNumericTextBox();
                HomeTimeBox.Link(settingsHandler["Home Pulse Filter Time"]);
                formGen.AddOneLineItem(HomeTimeBox, "Min Home/Cam Pulse", "us", 21);

                LinkedNumericTextBox HomeTimeBoxInRPM = new LinkedNumericTextBox();
                HomeTimeBoxInRPM.Link(settingsHandler["Home Pulse Filter Time Above RPM"]);
                formGen.AddOneLineItem(HomeTimeBoxInRPM, "Min Home/Cam Pulse Above RPM", "us", 22);


                // Hides the PRO-only group before the first handler run; LocalHandler decides it
                // again on every run.
                formGen.HideItemGroup(100);

                // Recomputes which optional groups are visible from the current setting values.
                // Each run first hides every conditional group and then shows the ones that apply,
                // so the result depends only on the current values and not on what was visible
                // before. Example: trigger mode changed from 2 to 1 hides 11 and 12, then shows 11
                // again.
                EventHandler LocalHandler = delegate (object sender, EventArgs e)
                {
                    // Skipped while settingsHandler reports loading; the LoadingCompleted
                    // subscription below runs it again once loading ends, so visibility is
                    // recomputed after the load.
                    if (settingsHandler.IsLoading) return;
                    formGen.HideItemGroup(2);

                    // 66 is the value of the "Custom filter settings" option.
                    if (MAPFilterCombo.Setting.ValueIntNoScaleNativeUnit == 66)
                        formGen.ShowItemGroup(2);

                    formGen.HideItemGroup(11);
                    formGen.HideItemGroup(12);
                    formGen.HideItemGroup(21);
                    formGen.HideItemGroup(22);

                    // Mode 1 shows only the minimum pulse time; mode 2 shows it plus group 12; 0
                    // or any other value leaves both hidden.
                    if (TrigFilterCombo.Setting.ValueIntNoScaleNativeUnit == 1)
                        formGen.ShowItemGroup(11);
                    else if (TrigFilterCombo.Setting.ValueIntNoScaleNativeUnit == 2)
                    {
                        formGen.ShowItemGroup(11);
                        formGen.ShowItemGroup(12);
                    }

                    if (HomeFilterCombo.Setting.ValueIntNoScaleNativeUnit == 1)
                        formGen.ShowItemGroup(21);
                    else if (HomeFilterCombo.Setting.ValueIntNoScaleNativeUnit == 2)
                    {
                        formGen.ShowItemGroup(21);
                        formGen.ShowItemGroup(22);
                    }

                    // Checked on every run, so a later VersionUpdated event re-reads isPRO and
                    // shows or hides the 12V2 option.
                    if (settingsHandler.isPRO)
                        formGen.ShowItemGroup(100);
                    else formGen.HideItemGroup(100);

                    // Called last, after every show and hide, so the layout is computed once from
                    // the final visibility.
                    formGen.ArangeControls();
                };
                // Each gating combo triggers the handler both when the user changes the selection
                // and when its linked setting is loaded, so the page follows edits and incoming
                // values alike.
                MAPFilterCombo.SelectedIndexChanged += LocalHandler;
                MAPFilterCombo.Setting.SettingLoaded += LocalHandler;
                TrigFilterCombo.SelectedIndexChanged += LocalHandler;
                TrigFilterCombo.Setting.SettingLoaded += LocalHandler;
                HomeFilterCombo.SelectedIndexChanged += LocalHandler;
                HomeFilterCombo.Setting.SettingLoaded += LocalHandler;
                // VersionUpdated re-runs the handler, which re-reads isPRO for group 100;
                // LoadingCompleted covers runs skipped while IsLoading was true.
                settingsHandler.VersionUpdated += LocalHandler;
                settingsHandler.LoadingCompleted += LocalHandler;

                // Runs once at creation so the page opens with visibility matching the current
                // values rather than with every group shown.
                LocalHandler(this, EventArgs.Empty);
            };
        }

        /// <summary>
        /// Registers the Calibration page; its controls are built only when CreatePageEvent fires.
        /// </summary>
        private void AddSettingsPage_SensorCalibration(TreeNode treeNodeParent)
        {
            SettingsPanelPage SettingsPage = new SettingsPanelPage("Calibration", this, "settings-advanced-calibration", 108); //Calibration
            AddSettingsPage(SettingsPage, treeNodeParent);
            SettingsPage.CreatePageEvent += delegate (object a, EventArgs b)
            {
                AutoFormGenerator formGen = new AutoFormGenerator(SettingsPage);

                formGen.AddGroupBox("MAP/BARO Calibration");

                // The offset units come from Units.PressureUnit(), read once when the page is
                // built.
                LinkedNumericTextBox MAPOffsetBox = new LinkedNumericTextBox();
                MAPOffsetBox.Link(settingsHandler["MAP Offset"]);
                formGen.AddOneLineItem(MAPOffsetBox, "MAP Sensor Offset", Units.PressureUnit());

                LinkedNumericTextBox BOffsetBox = new LinkedNumericTextBox();
                BOffsetBox.Link(settingsHandler["BARO Offset"]);
                formGen.AddOneLineItem(BOffsetBox, "BARO Sensor Offset", Units.PressureUnit());

                formGen.AddGroupBox("Trigger Input 0V Calibration");
                // Trigger 0V calibration
                FormGenButton CalibrateTriggerButton = new FormGenButton();
                // The button starts with Visible set to false and is tagged with group 150.
                CalibrateTriggerButton.Visible = false;
                CalibrateTriggerButton.BackColor = System.Drawing.Color.Transparent;
                CalibrateTriggerButton.Text = "Calibrate";
                CalibrateTriggerButton.Width = 200;
                formGen.AddOneLineItem(CalibrateTriggerButton, "Calibrate trigger inputs", "", 150);

                // Sends general ECU command 5202 with both arguments 0 only while ecuComOnline is
                // true; offline, a click does nothing and shows no message.
                CalibrateTriggerButton.Click += delegate (object sender, EventArgs e)
                {
                    if (ecuComOnline)
                    {
                        AddGeneralECUCommand(5202, 0, 0);
                    }
                };

                // This page has no conditional groups, so the handler only re-arranges the layout;
                // it is run once here and subscribed to no event.
                EventHandler LocalHandler = delegate (object sender, EventArgs e)
                {
                    if (settingsHandler.IsLoading) return;
                    formGen.ArangeControls();
                };
                LocalHandler(this, EventArgs.Empty);

            };
        }

        /// <summary>
        /// Registers the Power management page; its controls, the curve button and the visibility
        /// handler are built only when CreatePageEvent fires.
        /// </summary>
        private void AddSettingsPage_TrqMgm(TreeNode treeNodeParent)
        {
            SettingsPanelPage SettingsPage = new SettingsPanelPage("Power management", this, "settings-motorsport-power_management", 110); //Torque Management
            AddSettingsPage(SettingsPage, treeNodeParent);
            SettingsPage.CreatePageEvent += delegate (object a, EventArgs b)
            {
                AutoFormGenerator formGen = new AutoFormGenerator(SettingsPage);

                formGen.AddGroupBox("Power management"); //Torque Management

                // Enable
                LinkedComboBox EnableCombo = new LinkedComboBox();
                // This combo ("TrqMgm EnableMode") gates the whole page: any non-zero value shows
                // group 2, and every other conditional group is shown only inside that branch.
                EnableCombo.AddOption("Disabled", 0);
                EnableCombo.AddOption("Enabled, always on", 1);
                EnableCombo.AddOption("Enabled, by digital input", 2);
                EnableCombo.Link(settingsHandler["TrqMgm EnableMode"]);
                formGen.AddOneLineItem(EnableCombo, "Enable", "");

            
                // No group tag, so the timer start mode stays visible even while power management
                // is disabled.
                LinkedComboBox TimerStartcombo = new LinkedComboBox();
                TimerStartcombo.AddOption("Launch control input release", 0);
                TimerStartcombo.AddOption("Clutch switch input release", 1);
                TimerStartcombo.AddOption("Transbrake input release", 2);
                TimerStartcombo.AddOption("Sensed speed after launch ctrl", 3);
                TimerStartcombo.Link(settingsHandler["TrqMgm TimerMode"]);
                formGen.AddOneLineItem(TimerStartcombo, "Time After Launch Timer start mode", "");

                formGen.AddGroupBox("Power management settings");

                // Openloop
                LinkedComboBox EnableOpenloopCombo = new LinkedComboBox();
                // Part of group 2, shown once management is enabled; a non-zero value here also
                // shows group 9, the time-after-launch tables.
                EnableOpenloopCombo.AddOption("Disabled", 0);
                EnableOpenloopCombo.AddOption("Enabled", 1);
                EnableOpenloopCombo.Link(settingsHandler["TrqMgm Use Openloop"]);
                formGen.AddOneLineItem(EnableOpenloopCombo, "Time after launch power limit", "",2);

                // Closedloop
                LinkedComboBox EnableClosedloopCombo = new LinkedComboBox();
                // A non-zero value shows group 20: target source, curve button, cut and retard
                // tables, and the correction and power adder enable combos.
                EnableClosedloopCombo.AddOption("Disabled", 0);
                EnableClosedloopCombo.AddOption("Enabled", 1);
                EnableClosedloopCombo.Link(settingsHandler["TrqMgm Use Closedloop"]);
                formGen.AddOneLineItem(EnableClosedloopCombo, "Speed based active power management", "", 2);

                LinkedComboBox CutTypeCombo = new LinkedComboBox();
                CutTypeCombo.AddOption("Ignition", 0);
                CutTypeCombo.AddOption("Fuel", 1);
                CutTypeCombo.Link(settingsHandler["ALPL LimitType"]);
                formGen.AddOneLineItem(CutTypeCombo, "Cut method", "", 2);

                // The speed limit box below shows Units.SpeedUnit(), read when the page is built.
                LinkedNumericTextBox MaxGearBox = new LinkedNumericTextBox();
                MaxGearBox.Link(settingsHandler["TrqMgm Max Gear"]);
                formGen.AddOneLineItem(MaxGearBox, "Disable above gear", "", 2);

                LinkedNumericTextBox MaxSpeedBox = new LinkedNumericTextBox();
                MaxSpeedBox.Link(settingsHandler["TrqMgm Max Speed"]);
                formGen.AddOneLineItem(MaxSpeedBox, "Disable above speed", Units.SpeedUnit(), 2);

                LinkedComboBox AllowAdvanceCombo = new LinkedComboBox();
                AllowAdvanceCombo.AddOption("No (Only retard the ignition angle)", 0);
                AllowAdvanceCombo.AddOption("Enable (The system can add MORE advance than in the base igniton table!)", 1);
                AllowAdvanceCombo.Link(settingsHandler["PwrMgm Allow Advance"]);
                formGen.AddOneLineItem(AllowAdvanceCombo, "Allow ignition advance", "", 2);

                // Torque Management Openloop
                formGen.AddGroupBox("Time after launch power limit"); //Openloop (time after launch) table

                // Both open-loop tables share group 9, so they appear and disappear together.
                LinkedTableControllerDynamicTable TableCutOpenloop = CreateLinkTableHelper("TrqMgm Openloop Cut Table", formGen);
                formGen.AddTableController(TableCutOpenloop, "Cut table", "(% cut)", "X", "Y", 9);

                LinkedTableControllerDynamicTable TableRetardOpenloop = CreateLinkTableHelper("TrqMgm Openloop Retard Table", formGen);
                formGen.AddTableController(TableRetardOpenloop, "Retard table", "(degrees of retard)", "X", "Y", 9);


                // Torque management closedloop
                // Speed or RPM
                formGen.AddGroupBox("Speed based active power management (target speed)"); //Closedloop targets

                // 0 selects wheel speed targets (group 1020 tables) and 1 driveshaft RPM targets
                // (group 2020); the handler treats any non-zero value as RPM.
                LinkedComboBox UseRPMTargetEnable = new LinkedComboBox();
                UseRPMTargetEnable.AddOption("Driven wheel speed (recommenced)", 0);
                UseRPMTargetEnable.AddOption("Driveshaft RPM", 1);
                UseRPMTargetEnable.Link(settingsHandler["TrqMgm Use RPM Targets"]);
                formGen.AddOneLineItem(UseRPMTargetEnable, "Target source", "", 20);

                FormGenButton CreateSpeedBaseCurve = new FormGenButton();
                CreateSpeedBaseCurve.Visible = false;
                CreateSpeedBaseCurve.BackColor = System.Drawing.Color.Transparent;
                CreateSpeedBaseCurve.Text = "Create base speed curve...";
                CreateSpeedBaseCurve.Width = 200;
                formGen.AddOneLineItem(CreateSpeedBaseCurve, "", "", 20);

                // Fills the active target table from three dialog inputs: InputET, a target value
                // and a floor. Each X-axis value t becomes target * min(1, sqrt(t / InputET)),
                // then is raised to at least the floor. Example: InputET 2, target 100, floor 20:
                // t 0 gives 0, raised to 20; t 0.5 gives 50; t 3 gives sqrt(1.5) capped at 1, so
                // 100.
                CreateSpeedBaseCurve.Click += delegate (object sender, EventArgs e)
                {
                    FenleLin.Dialogs.PowerMgmCreateCurveDlg CreatedlgCurve = new FenleLin.Dialogs.PowerMgmCreateCurveDlg();
                    // Cancelling the dialog leaves the table untouched.
                    if (CreatedlgCurve.ShowDialog() == DialogResult.OK)
                    {
                        double InputET = CreatedlgCurve.numericTextBoxET.DoubleValue;
                        double InputTargetSpeed = CreatedlgCurve.numericTextBoxSpeed.DoubleValue;
                        double InputMinTargetSpeed = CreatedlgCurve.numericTextBoxMinSpeed.DoubleValue;

                        // A zero InputET would make curval / InputET a division by zero, so the
                        // handler returns without changes.
                        if (InputET == 0) return;

                        string TargetTableName = "";
                        // Reads the stored setting, not the combo, so it follows the saved target
                        // source: 1 picks the RPM table, any other value the speed table.
                        if (settingsHandler["TrqMgm Use RPM Targets"].ValueIntNoScaleNativeUnit == 1)
                            TargetTableName = "TrqMgm Target RPM Table data"; //RPM based
                        else
                            TargetTableName = "TrqMgm Target Table data"; //Speed based

                        // The curve treats X values as times, so it runs only when the axis source
                        // is 260, which the message names "Time after launch"; otherwise the table
                        // is left as it was.
                        if (settingsHandler[TargetTableName].DynamicTable.XAxis.AxisDataSource != 260)
                        {
                            MessageBox.Show("The X axis of the Power Managment table needs to be \"Time after launch\" for this function to work");
                        }
                        else
                        {
                            // One cell per X-axis cell is written, into page 0 with second index
                            // 0, so only cells at that second index change.
                            for (int i = 0; i < settingsHandler[TargetTableName].DynamicTable.XAxis.AxisCellCount; i++)
                            {
                                double curval = settingsHandler[TargetTableName].DynamicTable.XAxis[i];
                                // Math.Min(1, ...) caps the curve at the target once the axis
                                // value reaches InputET.
                                double newval = InputTargetSpeed * Math.Min(1, Math.Sqrt((curval / InputET)));

                                newval = Math.Max(InputMinTargetSpeed, newval);

                                settingsHandler[TargetTableName].DynamicTable.TablePages[0][i, 0] = newval;
                            }
                            // The loaded notification is sent once, after the loop has written
                            // every cell, not once per cell.
                            settingsHandler[TargetTableName].SendLoadedEvent();
                        }
                    }
                };

                // Speed targets sit in group 1020 and RPM targets in group 2020; the target source
                // combo decides which one of the pair is shown.
                LinkedTableControllerDynamicTable TableTargetSpeed = CreateLinkTableHelper("TrqMgm Target Table", formGen);
                formGen.AddTableController(TableTargetSpeed, "Target speed", "(" + Units.SpeedUnit() + ")", "X", "Y", 1020);

                LinkedTableControllerDynamicTable TableTargetRPM = CreateLinkTableHelper("TrqMgm Target RPM Table", formGen);
                formGen.AddTableController(TableTargetRPM, "Target RPM", "(RPM)", "X", "Y", 2020);

                // The correction tables (groups 1021 and 2021) follow the same speed/RPM split and
                // also need this combo to be non-zero.
                LinkedComboBox SpeedCorrEnable = new LinkedComboBox();
                SpeedCorrEnable.AddOption("Not used", 0);
                SpeedCorrEnable.AddOption("Enable", 1);
                SpeedCorrEnable.Link(settingsHandler["TrqMgm EnableSpeedCorr"]);
                formGen.AddOneLineItem(SpeedCorrEnable, "Target speed correction table ", "", 20);

                LinkedTableControllerDynamicTable TableTargetSpeedCorr = CreateLinkTableHelper("TrqMgm TargetCorr Table", formGen);
                formGen.AddTableController(TableTargetSpeedCorr, "Target speed correction", "(+/-"+ Units.SpeedUnit()+")", "X", "Y", 1021);

                LinkedTableControllerDynamicTable TableTargetRPMCorr = CreateLinkTableHelper("TrqMgm TargetRPM Corr Table", formGen);
                formGen.AddTableController(TableTargetRPMCorr, "Target RPM correction", "(+/-RPM)", "X", "Y", 2021);

                // Speed based PM
                formGen.AddGroupBox("Speed based active power management (power cut)");

                // Group 20 items, shown together with speed based management.
                LinkedTableControllerDynamicTable TableCutPM = CreateLinkTableHelper("TrqMgm Cut Table", formGen);
                formGen.AddTableController(TableCutPM, "Cut table", "(% cut)", "X", "Y", 20);

                LinkedTableControllerDynamicTable TableRetardPM = CreateLinkTableHelper("TrqMgm Retard Table", formGen);
                formGen.AddTableController(TableRetardPM, "Retard table", "(degrees of retard)", "X", "Y", 20);

                // Speed based PM PowerAdder
                formGen.AddGroupBox("Speed based active power management (power adder control)"); //PowerAdder

                // A non-zero value shows the four tables in group 2030.
                LinkedComboBox AdderCtrlEnable = new LinkedComboBox();
                AdderCtrlEnable.AddOption("Not used", 0);
                AdderCtrlEnable.AddOption("Enable", 1);
                AdderCtrlEnable.Link(settingsHandler["PwrMgm Enable Power Adder Ctrl"]);
                formGen.AddOneLineItem(AdderCtrlEnable, "Power Adder Control ", "(Nitrous/Boost)", 20);

                LinkedTableControllerDynamicTable TableAdderMax = CreateLinkTableHelper("PwrMgm Adder Max Table", formGen);
                formGen.AddTableController(TableAdderMax, "Max value", "", "X", "Y", 2030);

                LinkedTableControllerDynamicTable TableAdderMin = CreateLinkTableHelper("PwrMgm Adder Min Table", formGen);
                formGen.AddTableController(TableAdderMin, "Min value", "", "X", "Y", 2030);

                LinkedTableControllerDynamicTable TableAdderUp = CreateLinkTableHelper("PwrMgm Adder Ramp Up Table", formGen);
                formGen.AddTableController(TableAdderUp, "Ramp up speed", "per second", "X", "Y", 2030);

                LinkedTableControllerDynamicTable TableAdderDown = CreateLinkTableHelper("PwrMgm Adder Ramp Down Table", formGen);
                formGen.AddTableController(TableAdderDown, "Ramp down speed", "per second", "X", "Y", 2030);

                // Same hide-all-then-show pattern as the Filters page, with nested conditions so a
                // setting only matters while its parents are on. Example: EnableMode 1, closed
                // loop 1, target source 1, correction 1 shows groups 2, 20, 2020 and 2021 and
                // keeps 1020 and 1021 hidden. With EnableMode 0, no tagged group shows, whatever
                // the other values.
                EventHandler LocalHandler = delegate (object sender, EventArgs e)
                {
                    if (settingsHandler.IsLoading) return;
                    formGen.HideItemGroup(2);

         
                    formGen.HideItemGroup(9);
                    formGen.HideItemGroup(10);
                    formGen.HideItemGroup(11);
            


                    formGen.HideItemGroup(20);
                    formGen.HideItemGroup(1020);
                    formGen.HideItemGroup(1021);
                    formGen.HideItemGroup(2020);
                    formGen.HideItemGroup(2021);
                    formGen.HideItemGroup(2030);

                    if (EnableCombo.Setting.ValueIntNoScaleNativeUnit != 0)
                    {
                        formGen.ShowItemGroup(2);

                        //Openloop
                        if (EnableOpenloopCombo.Setting.ValueIntNoScaleNativeUnit != 0)
                        {
                            formGen.ShowItemGroup(9);
                        }

                        //Closedloop
                        if (EnableClosedloopCombo.Setting.ValueIntNoScaleNativeUnit != 0)
                        {
                            formGen.ShowItemGroup(20);

                            //Targets, speed or rpm
                            if (UseRPMTargetEnable.Setting.ValueIntNoScaleNativeUnit != 0)
                            {
                                formGen.ShowItemGroup(2020);
                            }
                            else
                            {
                                formGen.ShowItemGroup(1020);
                            }
                            if (AdderCtrlEnable.Setting.ValueIntNoScaleNativeUnit != 0)
                            {
                                formGen.ShowItemGroup(2030);
                            }

                            // Correction uses the same target-source test as the targets, so the
                            // correction table shown always matches the target table shown.
                            if (SpeedCorrEnable.Setting.ValueIntNoScaleNativeUnit != 0)
                            {
                                if (UseRPMTargetEnable.Setting.ValueIntNoScaleNativeUnit != 0)
                                {
                                    formGen.ShowItemGroup(2021);
                                }
                                else
                                {
                                    formGen.ShowItemGroup(1021);
                                }
                            }
                        }
                    }
                    formGen.ArangeControls();
                };
                // Only the combos that gate visibility are subscribed; gear, speed, cut type and
                // the tables change no visibility and need no handler.
                EnableCombo.SelectedIndexChanged += LocalHandler;
                EnableCombo.Setting.SettingLoaded += LocalHandler;
                EnableOpenloopCombo.SelectedIndexChanged += LocalHandler;
                EnableOpenloopCombo.Setting.SettingLoaded += LocalHandler;
                EnableClosedloopCombo.SelectedIndexChanged += LocalHandler;
                EnableClosedloopCombo.Setting.SettingLoaded += LocalHandler;
                SpeedCorrEnable.SelectedIndexChanged += LocalHandler;
                SpeedCorrEnable.Setting.SettingLoaded += LocalHandler;
                UseRPMTargetEnable.SelectedIndexChanged += LocalHandler;
                UseRPMTargetEnable.Setting.SettingLoaded += LocalHandler;
                AdderCtrlEnable.SelectedIndexChanged += LocalHandler;
                AdderCtrlEnable.Setting.SettingLoaded += LocalHandler;

                // Re-runs after loading ends, covering changes skipped while IsLoading was true.
                settingsHandler.LoadingCompleted += LocalHandler;
                LocalHandler(this, EventArgs.Empty);
            };
        }
    }
}
