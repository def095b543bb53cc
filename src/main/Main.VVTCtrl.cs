/*
 * Builds the variable valve timing pages of the settings tree. The per-unit page holds combos,
 * numeric boxes and tables, each linked to a setting named "VVT<n> ...". Two more pages hold the
 * intake and exhaust target tables. Each page is registered with AddSettingsPage first, and its
 * controls are built later, when its CreatePageEvent fires. On the per-unit page, one shared
 * handler hides and shows item groups from the enable settings and re-lays out the form, running
 * on user changes, on setting loads and once at creation.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;
using FenleLin;
using FenleLin.ECUGuiCtrl;
using FenleLin.ECUCom;
using CaltaVex;
using Helpers = FenleLin.Helpers;

namespace main
{
    public partial class Main : Form
    {

        



        /// <summary>
        /// iNr is the unit number used in every setting key and in the page number. It gives page
        /// number 121 + (iNr - 1), so iNr 1 gives 121 and iNr 2 gives 122. It also forms keys such
        /// as "VVT2 Enable".
        /// </summary>
        void AddSettingsPage_VVTCtrl(TreeNode treeNodeParent, int iNr, string pageName)
        {
            SettingsPanelPage SettingsPage = new SettingsPanelPage(pageName, this, "settings-vvt-control_intake_or_exhaust_cam", 121 + (iNr - 1));
            SettingsPage.AutoSelectRTTABName = "VVT";
            AddSettingsPage(SettingsPage, treeNodeParent);
            // The controls below are created only when the page raises CreatePageEvent. The lambda
            // captures iNr, SettingsPage and settingsHandler, so each unit's page links to its own
            // "VVT<n>" settings.
            SettingsPage.CreatePageEvent += (object a, EventArgs b) =>
            {
                AutoFormGenerator generator = new AutoFormGenerator(SettingsPage);
                
                /* Settings */
                generator.AddGroupBox("VVT control");

                // Option values 0 and 1 are what the linked setting stores; updateControls treats
                // any nonzero stored value as enabled.
                LinkedComboBox EnableCombo = new LinkedComboBox();
                EnableCombo.AddOption("Disabled", 0);
                EnableCombo.AddOption("Enabled", 1);
                EnableCombo.Link(settingsHandler["VVT" + iNr.ToString() + " Enable"]);
                generator.AddOneLineItem(EnableCombo, "VVT control", "");

                LinkedNumericTextBox MinRPMText = new LinkedNumericTextBox();
                MinRPMText.Link(settingsHandler["VVT" + iNr.ToString() + " Min RPM"]);
                // The trailing 1 puts the row in item group 1, which updateControls shows only
                // while this unit's VVT enable setting is nonzero.
                generator.AddOneLineItem(MinRPMText, "Min RPM", "rpm", 1);

                LinkedNumericTextBox MinCLTText = new LinkedNumericTextBox();
                MinCLTText.Link(settingsHandler["VVT" + iNr.ToString() + " Min CLT"]);
                // The unit label comes from Helpers.Units.TemperatureUnit() when the page is
                // built, not from a fixed string.
                generator.AddOneLineItem(MinCLTText, "Min CLT", Helpers.Units.TemperatureUnit(), 1);

                LinkedNumericTextBox FreqText = new LinkedNumericTextBox();
                FreqText.Link(settingsHandler["VVT" + iNr.ToString() + " Freq"]);
                generator.AddOneLineItem(FreqText, "PWM Frequency", "Hz");

                /* Testmode */
                generator.AddGroupBox("Solenoid pulse test");

                // Group 2 below is toggled by this combo alone, independent of the main VVT
                // enable.
                LinkedComboBox TestModeEnableCombo = new LinkedComboBox();
                TestModeEnableCombo.AddOption("Disabled", 0);
                TestModeEnableCombo.AddOption("Enabled", 1);
                TestModeEnableCombo.Link(settingsHandler["VVT" + iNr.ToString() + " Enable Testmode"]);
                generator.AddOneLineItem(TestModeEnableCombo, "Test mode", "");

                LinkedNumericTextBox TestDutyText = new LinkedNumericTextBox();
                TestDutyText.Link(settingsHandler["VVT" + iNr.ToString() + " Test duty"]);
                // Group 2 holds the test duty, test length and start button, so they appear
                // together only while test mode is enabled.
                generator.AddOneLineItem(TestDutyText, "Test mode duty", "% (-100 = retard solenoid, 0 = off, 100 = advance solenoid)", 2);

                LinkedNumericTextBox TestLengthText = new LinkedNumericTextBox();
                TestLengthText.Link(settingsHandler["VVT" + iNr.ToString() + " Test length"]);
                generator.AddOneLineItem(TestLengthText, "Test length", "sec", 2);

                // The button is not linked to a setting; it only sends a command, and it starts
                // hidden until updateControls runs ShowItemGroup(2).
                FormGenButton testBtn = new FormGenButton();
                testBtn.Visible = false;
                testBtn.BackColor = System.Drawing.Color.Transparent;
                testBtn.Text = "Start test";
                testBtn.Width = 140;
                generator.AddOneLineItem(testBtn, "Test", "", 2);
                testBtn.Click += (sender, e) => 
                {
                    // When the ECU connection is offline the click does nothing; nothing is queued
                    // for later.
                    if (ecuComOnline)
                    {
                        // The command number is 4999 + iNr, so unit 1 sends 5000 and unit 2 sends
                        // 5001, both with zero arguments.
                        AddGeneralECUCommand((ushort)(4999 + iNr), 0, 0);
                    }
                };


                /* Regulator settings */
                generator.AddGroupBox("Regulator Settings", 1);

                // Min and max duty share group 1 with the other regulator rows, so all of them
                // disappear together when VVT is disabled.
                LinkedNumericTextBox MinDutyText = new LinkedNumericTextBox();
                MinDutyText.Link(settingsHandler["VVT" + iNr.ToString() + " Min Duty"]);
                generator.AddOneLineItem(MinDutyText, "Min PWM duty", "%", 1);

                LinkedNumericTextBox MaxDutyText = new LinkedNumericTextBox();
                MaxDutyText.Link(settingsHandler["VVT" + iNr.ToString() + " Max Duty"]);
                generator.AddOneLineItem(MaxDutyText, "Max PWM duty", "%", 1);

                /* Duty comp. */
                LinkedComboBox DutyCorrEnableCombo = new LinkedComboBox();
                DutyCorrEnableCombo.AddOption("Disabled", 0);
                DutyCorrEnableCombo.AddOption("Enabled", 1);
                DutyCorrEnableCombo.Link(settingsHandler["VVT" + iNr.ToString() + " Duty Corr Enable"]);
                generator.AddOneLineItem(DutyCorrEnableCombo, "Duty % correction table", "", 1);

                // Group 99 shows only when both the VVT enable and the duty correction enable are
                // nonzero; updateControls checks them nested.
                LinkedTableControllerDynamicTable DutyCorrTable = CreateLinkTableHelper("VVT" + iNr.ToString() + " Duty Corr Table", generator);
                generator.AddTableController(DutyCorrTable, "Duty % correction", "+/- %", "", "", 99);

                /* Regulator settings */
                generator.AddGroupBox("Regulator Settings", 1);

                // This second box uses the same title and group 1 as the one above, so both boxes
                // follow the main enable setting.
                LinkedNumericTextBox MinTargetAngleText = new LinkedNumericTextBox();
                MinTargetAngleText.Link(settingsHandler["VVT" + iNr.ToString() + " Min Target Angle"]);
                generator.AddOneLineItem(MinTargetAngleText, "Min controllable angle", "", 1);

                LinkedNumericTextBox MaxTargetAngleText = new LinkedNumericTextBox();
                MaxTargetAngleText.Link(settingsHandler["VVT" + iNr.ToString() + " Max Target Angle"]);
                generator.AddOneLineItem(MaxTargetAngleText, "Max controllable angle", "", 1);

                LinkedNumericTextBox PGainText = new LinkedNumericTextBox();
                PGainText.Link(settingsHandler["VVT" + iNr.ToString() + " P Gain"]);
                generator.AddOneLineItem(PGainText, "PID P gain", "", 1);

                LinkedNumericTextBox IGainText = new LinkedNumericTextBox();
                IGainText.Link(settingsHandler["VVT" + iNr.ToString() + " I Gain"]);
                generator.AddOneLineItem(IGainText, "PID I gain", "", 1);

                LinkedNumericTextBox DGainText = new LinkedNumericTextBox();
                DGainText.Link(settingsHandler["VVT" + iNr.ToString() + " D Gain"]);
                generator.AddOneLineItem(DGainText, "PID D gain", "", 1);


                /* FF */
                LinkedComboBox FFEnableCombo = new LinkedComboBox();
                FFEnableCombo.AddOption("Disabled", 0);
                FFEnableCombo.AddOption("Enabled", 1);
                FFEnableCombo.Link(settingsHandler["VVT" + iNr.ToString() + " FF Enable"]);
                generator.AddOneLineItem(FFEnableCombo, "Feed forward", "", 1);

                // Group 199 is nested the same way: the feed forward table shows only with VVT
                // enabled and feed forward enabled.
                LinkedTableControllerDynamicTable FFTable = CreateLinkTableHelper("VVT" + iNr.ToString() + " FF Table", generator);
                generator.AddTableController(FFTable, "Feed forward", "duty %", "", "", 199);


                // Groups 1, 99 and 199 are hidden first and then re-shown from the current values,
                // so a stale group never stays visible. For example, with Enable 0 and FF Enable
                // 1, group 199 stays hidden because the FF check sits inside the Enable check.
                // Group 2 is set on its own, and ArangeControls then reflows the form so hidden
                // rows leave no gaps.
                EventHandler updateControls = (object sender, EventArgs e) =>
                {
                    generator.HideItemGroup(1);
                    generator.HideItemGroup(99);
                    generator.HideItemGroup(199);
                    if (EnableCombo.Setting.ValueIntNoScaleNativeUnit != 0)
                    {
                        generator.ShowItemGroup(1);

                        if (DutyCorrEnableCombo.Setting.ValueIntNoScaleNativeUnit != 0)
                        {
                            generator.ShowItemGroup(99);
                        }

                        if (FFEnableCombo.Setting.ValueIntNoScaleNativeUnit != 0)
                        {
                            generator.ShowItemGroup(199);
                        }
                    }
            

                    if (TestModeEnableCombo.Setting.ValueIntNoScaleNativeUnit != 0) generator.ShowItemGroup(2); else generator.HideItemGroup(2);

                    generator.ArangeControls();
                };
                // Each enable setting gets two subscriptions. SelectedIndexChanged covers edits in
                // the page, and SettingLoaded covers values that arrive when settings are loaded,
                // so the visible groups follow either source.
                EnableCombo.SelectedIndexChanged += updateControls;
                settingsHandler["VVT" + iNr.ToString() + " Enable"].SettingLoaded += updateControls;
                TestModeEnableCombo.SelectedIndexChanged += updateControls;
                settingsHandler["VVT" + iNr.ToString() + " Enable Testmode"].SettingLoaded += updateControls;
                DutyCorrEnableCombo.SelectedIndexChanged += updateControls;
                // DutyCorrEnableCombo.Setting is the setting the combo was linked to, so this
                // matches the direct settingsHandler lookups used for Enable and Enable Testmode.
                DutyCorrEnableCombo.Setting.SettingLoaded += updateControls;
                FFEnableCombo.SelectedIndexChanged += updateControls;
                FFEnableCombo.Setting.SettingLoaded += updateControls;

                // After the initial layout, updateControls runs once directly, so the groups match
                // the current setting values before any event fires.
                generator.ArangeControls();
                updateControls(this, new EventArgs());
            };
        }

        /// <summary>
        /// The intake target page is fixed as page 125, after the per-unit pages that start at 121.
        /// It holds one table of target degrees over RPM and load in kPa.
        /// </summary>
        void AddTuningPage_VVT_IN_Table(TreeNode treeNodeParent)
        {
            SettingsPanelPage SettingsPage = new SettingsPanelPage("VVT intake cam target position", this, "settings-vvt-control_intake_or_exhaust_cam", 125);
            SettingsPage.AutoSelectRTTABName = "VVT";
            AddSettingsPage(SettingsPage, treeNodeParent);
            SettingsPage.CreatePageEvent += (object a, EventArgs b) =>
            {
                /* Setup parameters */
                AutoFormGenerator generator = new AutoFormGenerator(SettingsPage);
                generator.AddGroupBox("VVT intake cam target position");

                LinkedTableControllerDynamicTable MainControlTable = CreateLinkTableHelper("VVT Intake Target Table", generator);
                generator.AddTableController(MainControlTable, "VVT target", "degrees", "RPM", "Load (kPa)");

                // FocusCtrl is set to the table, so the page has a control to focus when it is
                // shown.
                SettingsPage.FocusCtrl = MainControlTable;

                /* Arange controls */
                generator.ArangeControls();
            };
        }

        /// <summary>
        /// The exhaust page has the same layout as the intake page, with page number 126 and the
        /// "VVT Exhaust Target Table" setting.
        /// </summary>
        void AddTuningPage_VVT_EX_Table(TreeNode treeNodeParent)
        {
            SettingsPanelPage SettingsPage = new SettingsPanelPage("VVT exhaust cam target position", this, "settings-vvt-control_intake_or_exhaust_cam", 126);
            SettingsPage.AutoSelectRTTABName = "VVT";
            AddSettingsPage(SettingsPage, treeNodeParent);
            SettingsPage.CreatePageEvent += (object a, EventArgs b) =>
            {
                /* Setup parameters */
                AutoFormGenerator generator = new AutoFormGenerator(SettingsPage);
                generator.AddGroupBox("VVT exhaust cam target position");

                LinkedTableControllerDynamicTable MainControlTable = CreateLinkTableHelper("VVT Exhaust Target Table", generator);
                generator.AddTableController(MainControlTable, "VVT target", "degrees", "RPM", "Load (kPa)");

                SettingsPage.FocusCtrl = MainControlTable;

                /* Arange controls */
                generator.ArangeControls();
            };
        }
        
        /// <summary>
        /// Appends one option per sensor that sensorHandler lists under "NTC". Each option shows
        /// SensorName and stores SensorIndex as its value. Existing options are kept, and an empty
        /// list adds none.
        /// </summary>
        void AddNTCSensorsToCombo(ref LinkedComboBox combo)
        {
            List<TelveFen.SensorDef> sensorList = sensorHandler.GetSensorList("NTC");
            foreach (TelveFen.SensorDef sensor in sensorList)
            {
                combo.AddOption(sensor.SensorName, sensor.SensorIndex);
            }
        }

    }
}
