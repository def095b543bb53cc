/*
 * Builds the settings pages for sequential downshift, shift light, AC clutch, PWM fuel pump, water
 * pump, power hold, pulse outputs and actuator control, as part of the main form. Each page
 * follows the same path: it is created, added under the parent tree node by AddSettingsPage, and
 * given dependencies on pin or setting values through a TabPageHideHandler. Its controls are built
 * only inside the page's CreatePageEvent handler, using an AutoFormGenerator, with each control
 * linked to an entry of the shared settingsHandler. Pages with conditional fields tag rows with
 * item group numbers and use a handler that hides and shows those groups and then rearranges the
 * layout. That handler returns while settingsHandler.IsLoading, runs again on LoadingCompleted,
 * and is invoked once right after it is wired up.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using FenleLin.ECUCom;
using FenleLin.ECUGuiCtrl;
using FenleLin.Helpers;
using CaltaVex;
using static FenleLin.Helpers.CanProtocols;

namespace main
{
    public partial class Main : Form
    {
        #region Seq trans settings
        /// <summary>
        /// Registers the downshift page and its dependencies now; the solenoid time, shift delay
        /// and blip rows are built only when CreatePageEvent fires.
        /// </summary>
        private void AddSettingsPage_SeqTransDownshiftSettings(TreeNode treeNodeParent)
        {
            SettingsPanelPage SettingsPage = new SettingsPanelPage("Downshift control", this, "", 66);
            // AddSettingsPage places the page under treeNodeParent and returns its node, which is
            // passed with the parent to the TabPageHideHandler below.
            TreeNode tn = AddSettingsPage(SettingsPage, treeNodeParent);

            TabPageHideHandler tabHandler = new TabPageHideHandler(treeNodeParent, tn);

            // Ties this page to output pin settings holding value 168 and to DIN pin settings
            // holding 29; the DIN call passes its value as an explicit int array.
            tabHandler.AddSettingDependency(allOutputPinsSettingsList, 168);
            tabHandler.AddSettingDependency(allDINPinsSettingsList, new int[] { 29 });

            // A new AutoFormGenerator bound to this page is created each time this handler runs,
            // and it owns the group numbers used by the visibility handler.
            SettingsPage.CreatePageEvent += delegate (object a, EventArgs b)
            {
                AutoFormGenerator formGen = new AutoFormGenerator(SettingsPage);

                #region Solenoid time

                formGen.AddGroupBox("Sequential downshift control");
                LinkedNumericTextBox ShiftTime = new LinkedNumericTextBox();
                ShiftTime.Link(settingsHandler["Downshift Solenoid Time"]);
                // The last argument is the item group used by HideItemGroup/ShowItemGroup; this
                // row shares group 1 with the 2->1 delay, and the gear-count handler never hides
                // group 1, so both stay visible.
                formGen.AddOneLineItem(ShiftTime, "Solenoid activation time", "sec", 1);

                #endregion

                // Exclusive upper bound of the hide loop, so groups 3 through 6 are hidden before
                // the applicable ones are shown again.
                int maxGearCount = 7;

                #region ShiftLag table

                // Each delay row's group equals the lower gear of its shift, so row "N+1->N" is in
                // group N and is shown only while N is below the gear count.
                formGen.AddGroupBox("Shift delay (from input to shift solenoid activation)");

                LinkedNumericTextBox ShiftLag1 = new LinkedNumericTextBox();
                ShiftLag1.Link(settingsHandler["Downshift ShiftLag 1"]);
                formGen.AddOneLineItem(ShiftLag1, "Shift delay 2->1", "sec", 1);

                LinkedNumericTextBox ShiftLag2 = new LinkedNumericTextBox();
                ShiftLag2.Link(settingsHandler["Downshift ShiftLag 2"]);
                formGen.AddOneLineItem(ShiftLag2, "Shift delay 3->2", "sec", 2);

                LinkedNumericTextBox ShiftLag3 = new LinkedNumericTextBox();
                ShiftLag3.Link(settingsHandler["Downshift ShiftLag 3"]);
                formGen.AddOneLineItem(ShiftLag3, "Shift delay 4->3", "sec", 3);

                LinkedNumericTextBox ShiftLag4 = new LinkedNumericTextBox();
                ShiftLag4.Link(settingsHandler["Downshift ShiftLag 4"]);
                formGen.AddOneLineItem(ShiftLag4, "Shift delay 5->4", "sec", 4);

                LinkedNumericTextBox ShiftLag5 = new LinkedNumericTextBox();
                ShiftLag5.Link(settingsHandler["Downshift ShiftLag 5"]);
                formGen.AddOneLineItem(ShiftLag5, "Shift delay 6->5", "sec", 5);

                #endregion

                #region Blip table

                // The blip rows reuse the delay rows' group numbers, so the delay and blip rows of
                // one shift appear and disappear together.
                formGen.AddGroupBox("Throttle blip delay (from shift solenoid activation to blip, can be negative)");

                LinkedNumericTextBox BlipOffset1 = new LinkedNumericTextBox();
                BlipOffset1.Link(settingsHandler["Downshift BlipOffset 1"]);
                formGen.AddOneLineItem(BlipOffset1, "Blip delay 2->1", "sec", 1);

                LinkedNumericTextBox BlipOffset2 = new LinkedNumericTextBox();
                BlipOffset2.Link(settingsHandler["Downshift BlipOffset 2"]);
                formGen.AddOneLineItem(BlipOffset2, "Blip delay 3->2", "sec", 2);

                LinkedNumericTextBox BlipOffset3 = new LinkedNumericTextBox();
                BlipOffset3.Link(settingsHandler["Downshift BlipOffset 3"]);
                formGen.AddOneLineItem(BlipOffset3, "Blip delay 4->3", "sec", 3);

                LinkedNumericTextBox BlipOffset4 = new LinkedNumericTextBox();
                BlipOffset4.Link(settingsHandler["Downshift BlipOffset 4"]);
                formGen.AddOneLineItem(BlipOffset4, "Blip delay 5->4", "sec", 4);

                LinkedNumericTextBox BlipOffset5 = new LinkedNumericTextBox();
                BlipOffset5.Link(settingsHandler["Downshift BlipOffset 5"]);
                formGen.AddOneLineItem(BlipOffset5, "Blip delay 6->5", "sec", 5);

                #endregion

                // Recomputes which per-gear rows apply from the current gear count; it is shared
                // by three setting-change events and LoadingCompleted.
                EventHandler UpdateBasedOnGearCount = delegate (object sender, EventArgs e)
                {
                    // Values may be incomplete during loading, so it returns and relies on the
                    // LoadingCompleted subscription below to run once loading ends.
                    if (settingsHandler.IsLoading) return;

                    // Everything is hidden first so rows shown for a larger gear count do not stay
                    // visible when the count drops.
                    for (int i = 3; i < maxGearCount; i++)
                    {
                        formGen.HideItemGroup(i);
                    }

                    int gearCount = getGearCount();


                    // Example: mode 4 with "Dragtrans Gearcount" 4 shows only group 3, leaving the
                    // 2->1, 3->2 and 4->3 rows visible and hiding 5->4 and 6->5; a count of 3 or
                    // less shows none of groups 3 and up.
                    for (int i = 3; i < gearCount; i++)
                    {
                        formGen.ShowItemGroup(i);
                    }

                    // Called once after all hide and show calls so the layout reflects the final
                    // visibility.
                    formGen.ArangeControls();
                };

                // These are the three settings getGearCount reads, so a change to any of them
                // reruns the handler.
                settingsHandler["VSS gear enable"].SettingChanged += UpdateBasedOnGearCount;
                settingsHandler["Analog Gearsensor GearCount"].SettingChanged += UpdateBasedOnGearCount;
                settingsHandler["Dragtrans Gearcount"].SettingChanged += UpdateBasedOnGearCount;

                settingsHandler.LoadingCompleted += UpdateBasedOnGearCount;
                // Runs once now so visibility is set when the page is built, not only after the
                // next change or load.
                UpdateBasedOnGearCount.Invoke(this, EventArgs.Empty);

            };
        }

        /// <summary>
        /// Picks the gear count by the "VSS gear enable" mode: 4 reads "Dragtrans Gearcount", 5
        /// takes "Analog Gearsensor GearCount" minus 2 (a value of 8 gives 6), and any other mode
        /// gives 6.
        /// </summary>
        private int getGearCount()
        {
            int mode = settingsHandler["VSS gear enable"].ValueIntNoScaleNativeUnit;

            if (mode == 4) return settingsHandler["Dragtrans Gearcount"].ValueIntNoScaleNativeUnit;
            else if (mode == 5) return settingsHandler["Analog Gearsensor GearCount"].ValueIntNoScaleNativeUnit - 2;
            else return 6;
        }

        #endregion

        #region ShiftLight
        /// <summary>
        /// Registers the shift light page, which offers either one RPM value or one RPM per gear
        /// change, chosen by the mode combo.
        /// </summary>
        private void AddSettingsPage_ShiftLightSettings(TreeNode treeNodeParent)
        {
            SettingsPanelPage SettingsPage = new SettingsPanelPage("Shift light", this, "", 67);
            TreeNode tn = AddSettingsPage(SettingsPage, treeNodeParent);

            TabPageHideHandler tabHandler = new TabPageHideHandler(treeNodeParent, tn);

            // The page depends on output pin settings holding value 141.
            tabHandler.AddSettingDependency(allOutputPinsSettingsList, 141);


            SettingsPage.CreatePageEvent += delegate (object a, EventArgs b)
            {
                AutoFormGenerator formGen = new AutoFormGenerator(SettingsPage);

                formGen.AddGroupBox("Shift light");

                LinkedComboBox ModeCombo = new LinkedComboBox();
                ModeCombo.AddOption("Single value", 0);
                ModeCombo.AddOption("Gear based", 1);
                ModeCombo.Link(settingsHandler["Shiftlight Mode"]);
                // Added without a group number, so the visibility handler never hides the mode
                // selector.
                formGen.AddOneLineItem(ModeCombo, "Shift light points", "");

                LinkedNumericTextBox SLRpm = new LinkedNumericTextBox();
                SLRpm.Link(settingsHandler["Shiftlight RPM"]);
                // The single RPM row is in group 10, shown only when the mode is 0.
                formGen.AddOneLineItem(SLRpm, "Shift light RPM", "rpm", 10);

                // Creates five rows for i = 2 to 6, all in group 20; i = 3 links "Shiftlight Gear
                // 3" and labels it "2-->3".
                for (int i = 2; i < 7; i++)
                {
                    // The previous and current gear numbers only build the row label.
                    int g1 = i - 1;
                    int g2 = i;

                    LinkedNumericTextBox NT = new LinkedNumericTextBox();
                    NT.Link(settingsHandler["Shiftlight Gear " + i]);
                    formGen.AddOneLineItem(NT, g1 + "-->" + g2 + " Shift light RPM", "rpm", 20);
                }


                // Hides both groups and then shows group 10 for mode 0 or group 20 for any other
                // value, so exactly one of the two sets is visible.
                EventHandler visHandler = delegate (object sender, EventArgs e)
                {
                    if (settingsHandler.IsLoading) return;

                    formGen.HideItemGroup(10);
                    formGen.HideItemGroup(20);

                    if (ModeCombo.Setting.ValueIntNoScaleNativeUnit == 0)
                    {
                        formGen.ShowItemGroup(10);
                    }
                    else
                    {
                        formGen.ShowItemGroup(20);
                    }

                    formGen.ArangeControls();
                };

                // Both a selection in the combo and a load of its setting trigger the handler, so
                // user edits and loaded values both update the rows.
                ModeCombo.SelectedIndexChanged += visHandler;
                ModeCombo.Setting.SettingLoaded += visHandler;

                settingsHandler.LoadingCompleted += visHandler;
                visHandler.Invoke(this, EventArgs.Empty);
            };
        }
        #endregion

        #region AC clutch
        /// <summary>
        /// Registers the AC clutch page; its form has no conditional rows, so it is laid out once
        /// by the ArangeControls call at the end of the handler.
        /// </summary>
        private void AddSettingsPage_ACClutch(TreeNode treeNodeParent)
        {
            SettingsPanelPage SettingsPage = new SettingsPanelPage("AirCon Control", this, "output_functions-ac_magnetic_clutch", 68);
            TreeNode tn = AddSettingsPage(SettingsPage, treeNodeParent);

            TabPageHideHandler tabHandler = new TabPageHideHandler(treeNodeParent, tn);

            tabHandler.AddSettingDependency(allOutputPinsSettingsList, 152);
            // Besides output pin value 152, the page depends on the OEM and Powertrain CAN
            // protocol settings, using the AC vehicle function values from CanProtocols.
            tabHandler.AddSettingDependency(settingsHandler["CAN Protocol OEM"], OEM.VehicleFunctions.AC);
            tabHandler.AddSettingDependency(settingsHandler["CAN Protocol Powertrain"], Powertrain.VehicleFunctions.AC);

            SettingsPage.CreatePageEvent += delegate (object a, EventArgs b)
            {
                AutoFormGenerator formGen = new AutoFormGenerator(SettingsPage);

                formGen.AddGroupBox("AC Magnetic Clutch");

                LinkedNumericTextBox TPSDisableThreshold = new LinkedNumericTextBox();
                TPSDisableThreshold.Link(settingsHandler["ACClutch Disable TPS"]);
                formGen.AddOneLineItem(TPSDisableThreshold, "Disable above TPS", "%");

                LinkedNumericTextBox ACRPMMin = new LinkedNumericTextBox();
                ACRPMMin.Link(settingsHandler["ACClutch Min RPM"]);
                formGen.AddOneLineItem(ACRPMMin, "Min Engine RPM", "rpm");

                LinkedNumericTextBox ACClutchOnDelay = new LinkedNumericTextBox();
                ACClutchOnDelay.Link(settingsHandler["ACClutch On delay"]);
                formGen.AddOneLineItem(ACClutchOnDelay, "Activation delay", "sec");

                LinkedNumericTextBox ACClutchHoldTime = new LinkedNumericTextBox();
                // The "Reactivation delay" row is linked to the "ACClutch Activation delay"
                // setting, while "Activation delay" above uses "ACClutch On delay"; match rows by
                // setting key when changing them.
                ACClutchHoldTime.Link(settingsHandler["ACClutch Activation delay"]);
                formGen.AddOneLineItem(ACClutchHoldTime, "Reactivation delay", "sec");

                LinkedNumericTextBox AcPressMin = new LinkedNumericTextBox();
                AcPressMin.Link(settingsHandler["AC Min Pressure"]);
                formGen.AddOneLineItem(AcPressMin, "Min AC pressure", "");

                LinkedNumericTextBox AcPressMax = new LinkedNumericTextBox();
                AcPressMax.Link(settingsHandler["AC Max Pressure"]);
                formGen.AddOneLineItem(AcPressMax, "Max AC pressure", "");

                formGen.ArangeControls();

            };
        }
        #endregion

        #region FP PWM setting page
        /// <summary>
        /// Registers the fuel pump PWM page, a fixed list of rows with no visibility handler,
        /// arranged once at the end.
        /// </summary>
        private void AddSettingsPage_PWMFuelPump(TreeNode treeNodeParent)
        {
            SettingsPanelPage SettingsPage = new SettingsPanelPage("Fuelpump PWM Ctrl", this, "", 70);
            TreeNode tn = AddSettingsPage(SettingsPage, treeNodeParent);

            TabPageHideHandler tabHandler = new TabPageHideHandler(treeNodeParent, tn);

            // Passes two values, 157 and 161, to one dependency call on the output pin settings.
            tabHandler.AddSettingDependency(allOutputPinsSettingsList, 157, 161);

            SettingsPage.CreatePageEvent += delegate (object a, EventArgs b)
            {
                AutoFormGenerator formGen = new AutoFormGenerator(SettingsPage);

                formGen.AddGroupBox("Fuelpump PWM Control");

                LinkedNumericTextBox PWMFPCrankDuty = new LinkedNumericTextBox();
                PWMFPCrankDuty.Link(settingsHandler["FP PWM CrankDuty"]);
                formGen.AddOneLineItem(PWMFPCrankDuty, "Cranking PWM duty", "%");

                LinkedNumericTextBox PWMFPMinDuty = new LinkedNumericTextBox();
                PWMFPMinDuty.Link(settingsHandler["PWMFPCtrl MinDuty"]);
                formGen.AddOneLineItem(PWMFPMinDuty, "Min pump PWM duty", "%");

                LinkedNumericTextBox PWMFPMaxDuty = new LinkedNumericTextBox();
                PWMFPMaxDuty.Link(settingsHandler["PWMFPCtrl MaxDuty"]);
                formGen.AddOneLineItem(PWMFPMaxDuty, "Max pump PWM duty", "%");

                LinkedNumericTextBox PWMFPMinMAP = new LinkedNumericTextBox();
                PWMFPMinMAP.Link(settingsHandler["PWMFPCtrl MinMAP"]);
                // The unit label comes from Units.PressureUnit() when the form is created.
                formGen.AddOneLineItem(PWMFPMinMAP, "Low pump speed MAP", Units.PressureUnit());

                LinkedNumericTextBox PWMFPMaxMAP = new LinkedNumericTextBox();
                PWMFPMaxMAP.Link(settingsHandler["PWMFPCtrl MaxMAP"]);
                formGen.AddOneLineItem(PWMFPMaxMAP, "High pump speed MAP", Units.PressureUnit());

                LinkedNumericTextBox PWMFPFreq = new LinkedNumericTextBox();
                PWMFPFreq.Link(settingsHandler["FP PWM Freq"]);
                formGen.AddOneLineItem(PWMFPFreq, "PWM Frequency", "Hz");

                formGen.ArangeControls();
            };
        }
        #endregion

        #region Water PWM setting page
        /// <summary>
        /// Registers the water pump page, whose output type and duty rows depend on pin
        /// assignments, the BSD1 enable setting and the selected PWM type.
        /// </summary>
        private void AddSettingsPage_PWMWaterPump(TreeNode treeNodeParent)
        {
            SettingsPanelPage SettingsPage = new SettingsPanelPage("Waterpump Control", this, "output_functions-electric_waterpump_control_pwm", 71);
            TreeNode tn = AddSettingsPage(SettingsPage, treeNodeParent);

            TabPageHideHandler tabHandler = new TabPageHideHandler(treeNodeParent, tn);
            tabHandler.AddSettingDependency(allOutputPinsSettingsList, 134, 138);
            // Adds the BSD1 enable setting with value 1 as a further dependency beside the output
            // pin values 134 and 138.
            tabHandler.AddSettingDependency(settingsHandler["BSD1 Waterpump Enable"], 1);



            SettingsPage.CreatePageEvent += delegate (object a, EventArgs b)
            {

                AutoFormGenerator formGen = new AutoFormGenerator(SettingsPage);

                #region Control

                // Target temperature, control band and the warmup method combo have no group and
                // stay visible; type, min duty and warmup duty are in group 2 and frequency is in
                // group 3.
                formGen.AddGroupBox("Waterpump Control");

                LinkedNumericTextBox PWMWaterPumpTargetTemp = new LinkedNumericTextBox();
                PWMWaterPumpTargetTemp.Link(settingsHandler["PWM Waterpump Target Temp"]);
                formGen.AddOneLineItem(PWMWaterPumpTargetTemp, "Target temperature", Units.TemperatureUnit());

                LinkedNumericTextBox PWMWaterPumpControlBand = new LinkedNumericTextBox();
                PWMWaterPumpControlBand.Link(settingsHandler["PWM Waterpump Control Band"]);
                formGen.AddOneLineItem(PWMWaterPumpControlBand, "Control band", "+/- " + Units.TemperatureUnit());

                LinkedComboBox ModeCombo = new LinkedComboBox();
                ModeCombo.AddOption("Regular PWM", 0);
                ModeCombo.AddOption("Pierburg CWA400", 1);
                ModeCombo.AddOption("Pierburg CWA400 Inverted", 2);
                ModeCombo.AddOption("BSD-bus control", 3);
                ModeCombo.Link(settingsHandler["PWM Waterpump PWM Type"]);
                // The stored type runs from 0 to 3, and any value other than 0 hides the frequency
                // row.
                formGen.AddOneLineItem(ModeCombo, "PWM Output Type", "", 2);

                LinkedNumericTextBox PWMWaterPumpFrequency = new LinkedNumericTextBox();
                PWMWaterPumpFrequency.Link(settingsHandler["PWM Waterpump Freq"]);
                formGen.AddOneLineItem(PWMWaterPumpFrequency, "PWM Frequency", "Hz", 3);

                LinkedNumericTextBox PWMWaterPumpMinDuty = new LinkedNumericTextBox();
                PWMWaterPumpMinDuty.Link(settingsHandler["PWM Waterpump Min Duty"]);
                formGen.AddOneLineItem(PWMWaterPumpMinDuty, "Min PWM duty", "%", 2);


                #endregion

                #region Warmup

                formGen.AddGroupBox("Warmup");

                LinkedComboBox WarmupCombo = new LinkedComboBox();
                WarmupCombo.AddOption("Pulse on/off", 0);
                WarmupCombo.AddOption("Constant duty", 1);
                WarmupCombo.Link(settingsHandler["PWM Waterpump Cold Run Type"]);
                formGen.AddOneLineItem(WarmupCombo, "Warmup method", "");

                LinkedNumericTextBox PWMWaterPumpColdDuty = new LinkedNumericTextBox();
                PWMWaterPumpColdDuty.Link(settingsHandler["PWM Waterpump Cold Duty"]);
                formGen.AddOneLineItem(PWMWaterPumpColdDuty, "Warmup PWM duty", "%", 2);


                #endregion

                // Decides visibility from the pin assignments, the BSD1 enable setting and the
                // selected type.
                EventHandler visHandler = delegate (object sender, EventArgs e)
                {
                    if (settingsHandler.IsLoading) return;
                    //Hide all dependent Items

                    formGen.HideItemGroup(2);
                    formGen.HideItemGroup(3);

                    // The condition checks output pins for value 134 only, or a non-zero BSD1
                    // enable; if neither holds, groups 2 and 3 stay hidden.
                    if (allOutputPinsSettingsList.Any(x => x.ValueIntNoScaleNativeUnit == 134) || settingsHandler["BSD1 Waterpump Enable"].ValueIntNoScaleNativeUnit != 0)
                    {
                        formGen.ShowItemGroup(2);
                        formGen.ShowItemGroup(3);

                        // Example: with a pin set to 134 and type 1, the type, min duty and warmup
                        // duty rows show while frequency is hidden; type 0 shows all of them.
                        if (ModeCombo.Setting.ValueIntNoScaleNativeUnit != 0) formGen.HideItemGroup(3);
                    }


                    formGen.ArangeControls();
                };

                ModeCombo.Setting.SettingLoaded += visHandler;
                ModeCombo.SelectedIndexChanged += visHandler;
                settingsHandler["BSD1 Waterpump Enable"].SettingChanged += visHandler;
                // The handler is subscribed to every output pin setting because its condition
                // reads all of them.
                allOutputPinsSettingsList.ForEach(x => x.SettingChanged += visHandler);

                settingsHandler.LoadingCompleted += visHandler;
                visHandler.Invoke(this, EventArgs.Empty);
            };
        }
        #endregion

        #region Power Hold
        /// <summary>
        /// Registers the power hold page, where a combo chooses between a fixed duration field and
        /// a duration table.
        /// </summary>
        private void AddSettingsPage_PowerHold(TreeNode treeNodeParent)
        {
            SettingsPanelPage SettingsPage = new SettingsPanelPage("Power hold", this, "output_functions-ecu_power_hold_relay", 73);
            TreeNode tn = AddSettingsPage(SettingsPage, treeNodeParent);

            TabPageHideHandler tabHandler = new TabPageHideHandler(treeNodeParent, tn);

            tabHandler.AddSettingDependency(allDINPinsSettingsList, 2);
            // Depends on DIN pin settings holding 2 and on "HaveCAN PDM1" holding 1 or 2.
            tabHandler.AddSettingDependency(settingsHandler["HaveCAN PDM1"], 1, 2);

            SettingsPage.CreatePageEvent += delegate (object a, EventArgs b)
            {
                AutoFormGenerator formGen = new AutoFormGenerator(SettingsPage);

                #region TPS Abort

                formGen.AddGroupBox("ECU Power Hold");

                LinkedComboBox TpsAbortEnable = new LinkedComboBox();
                TpsAbortEnable.AddOption("Disable", 0);
                TpsAbortEnable.AddOption("Enable", 1);
                TpsAbortEnable.Link(settingsHandler["User PowerHold Abort Enable"]);
                // This combo has no group, so it is always shown.
                formGen.AddOneLineItem(TpsAbortEnable, "Abort power hold by throttle", "");

                #endregion

                #region PowerHold Time

                LinkedComboBox TableModeCombo = new LinkedComboBox();
                TableModeCombo.AddOption("Fixed value", 0);
                TableModeCombo.AddOption("Table", 1);
                TableModeCombo.Link(settingsHandler["User PowerHold Duration UseTable"]);

                // The mode combo has no group either, so it stays visible while it switches groups
                // 1 and 2.
                formGen.AddOneLineItem(TableModeCombo, "Additional ECU power hold duration", "");

                LinkedNumericTextBox PowerHoldDuration = new LinkedNumericTextBox();
                PowerHoldDuration.Link(settingsHandler["User PowerHold Duration"]);
                formGen.AddOneLineItem(PowerHoldDuration, "Additional ECU power hold duration", "sec", 1);

                // CreateLinkTableHelper builds the table control for the named setting with this
                // form generator; it is then added in group 2 with X and Y axis labels.
                LinkedTableControllerDynamicTable TBL = CreateLinkTableHelper("User PowerHold Duration Table", formGen);

                formGen.AddTableController(TBL, "Additional ECU power hold duration", "(sec)", "X", "Y", 2);

                #endregion

                // Mode 0 shows the fixed-value row (group 1) and hides the table (group 2); any
                // other value does the reverse.
                EventHandler visHandler = delegate (object sender, EventArgs e)
                {
                    if (settingsHandler.IsLoading) return;

                    if (TableModeCombo.Setting.ValueIntNoScaleNativeUnit == 0)
                    {
                        formGen.HideItemGroup(2);
                        formGen.ShowItemGroup(1);
                    }
                    else
                    {
                        formGen.ShowItemGroup(2);
                        formGen.HideItemGroup(1);
                    }

                    formGen.ArangeControls();
                };

                TableModeCombo.Setting.SettingLoaded += visHandler;
                TableModeCombo.SelectedIndexChanged += visHandler;

                settingsHandler.LoadingCompleted += visHandler;


                // This layout pass also covers the case where visHandler returns early because
                // settings are still loading.
                formGen.ArangeControls();
                visHandler.Invoke(this, EventArgs.Empty);
            };
        }
        #endregion

        /// <summary>
        /// Builds a page title from the channel number and appends the channel's text name in
        /// parentheses when it is not empty; channel 3 named "Boost" gives "User Freq/Duty 3
        /// (Boost)".
        /// </summary>
        private string GetGPFREQPageName(int chNr)
        {
            string Name_Setting_TextEdit = "";
            Name_Setting_TextEdit = "User Freq/Duty " + chNr;

            // The name setting key is built from the channel number, such as "GPFreq3 Textname"
            // for channel 3.
            if (settingsHandler["GPFreq" + chNr + " Textname"].ValueString != "")
            {
                Name_Setting_TextEdit += " (" + settingsHandler["GPFreq" + chNr + " Textname"].ValueString + ")";
            }
            return Name_Setting_TextEdit;
        }

        #region PulseCtrl

        /// <summary>
        /// outputNr shifts both the page number and the pin value: output 1 uses 149 and 186,
        /// output 3 uses 151 and 188.
        /// </summary>
        private void AddSettingsPage_PulseCtrl(TreeNode treeNodeParent, int outputNr)
        {
            SettingsPanelPage SettingsPage = new SettingsPanelPage("Pulse Output " + outputNr, this, "output_functions-pulse_output", 149 + outputNr - 1);
            TreeNode tn = AddSettingsPage(SettingsPage, treeNodeParent);

            TabPageHideHandler tabHandler = new TabPageHideHandler(treeNodeParent, tn);

            tabHandler.AddSettingDependency(allOutputPinsSettingsList, 186 + outputNr - 1);

            SettingsPage.CreatePageEvent += delegate (object a, EventArgs b)
            {
                AutoFormGenerator formGen = new AutoFormGenerator(SettingsPage);

                formGen.AddGroupBox("Pulse Output " + outputNr);
                LinkedComboBox TriggerEdge = new LinkedComboBox();
                // The stored values do not follow list order: rising edge stores 2, falling edge 1
                // and both 3.
                TriggerEdge.AddOption("Rising edge", 2);
                TriggerEdge.AddOption("Falling edge", 1);
                TriggerEdge.AddOption("Both", 3);
                TriggerEdge.Link(settingsHandler["PulseOut " + outputNr + " Edge"]);
                formGen.AddOneLineItem(TriggerEdge, "Trigger Edge", "");

                LinkedNumericTextBox PulseTime = new LinkedNumericTextBox();
                // Setting keys are built from outputNr, such as "PulseOut 2 Time" for output 2.
                PulseTime.Link(settingsHandler["PulseOut " + outputNr + " Time"]);
                formGen.AddOneLineItem(PulseTime, "Pulse length", "sec");

                formGen.ArangeControls();
            };
        }

        #endregion

        #region Actuator Ctrl
        /// <summary>
        /// Registers the actuator control page; the two output pin values 184 and 185 are added in
        /// separate dependency calls.
        /// </summary>
        private void AddSettingsPage_ActuatorCtrl1(TreeNode treeNodeParent)
        {
            SettingsPanelPage SettingsPage = new SettingsPanelPage("Actuator Control 1", this, "output_functions-actuator_control", 148);
            TreeNode tn = AddSettingsPage(SettingsPage, treeNodeParent);

            TabPageHideHandler tabHandler = new TabPageHideHandler(treeNodeParent, tn);
            tabHandler.AddSettingDependency(allOutputPinsSettingsList, 184);
            tabHandler.AddSettingDependency(allOutputPinsSettingsList, 185);

            #region TAB
            SettingsPage.CreatePageEvent += delegate (object a, EventArgs b)
            {
                AutoFormGenerator formGen = new AutoFormGenerator(SettingsPage);

                #region TAB: General
                formGen.AddGroupBox("Actuator Control 1");

                LinkedNumericTextBox Timeout = new LinkedNumericTextBox();
                Timeout.Link(settingsHandler["Actuator 1 Timeout"]);
                formGen.AddOneLineItem(Timeout, "Output timeout", "sec");
                #endregion
                #region TAB: Current Limit
                formGen.AddGroupBox("Current limit/end of travel detection");

                // Value 0 turns current detection off, and 1 or 2 chooses which DBW current input
                // it uses.
                LinkedComboBox CurrentLimitCombo = new LinkedComboBox();
                CurrentLimitCombo.AddOption("Disable", 0);
                CurrentLimitCombo.AddOption("Enable, use \"DBW Current 1\"", 1);
                CurrentLimitCombo.AddOption("Enable, use \"DBW Current 2\"", 2);
                CurrentLimitCombo.Link(settingsHandler["Actuator 1 Currentlimit Enable"]);
                formGen.AddOneLineItem(CurrentLimitCombo, "Current detection", "");

                LinkedNumericTextBox CurrentLimit = new LinkedNumericTextBox();
                CurrentLimit.Link(settingsHandler["Actuator 1 Currentlimit Current"]);
                // The max current row is in group 2, the only group the handler below switches.
                formGen.AddOneLineItem(CurrentLimit, "Max current", "A", 2);
                #endregion

                // Hides the max current row when detection is off (0) and shows it for either
                // enabled option, then rearranges.
                EventHandler visHandler = delegate (object sender, EventArgs e)
                {
                    if (settingsHandler.IsLoading) return;

                    if (CurrentLimitCombo.Setting.ValueIntNoScaleNativeUnit == 0)
                    {
                        formGen.HideItemGroup(2);
                    }
                    else
                    {
                        formGen.ShowItemGroup(2);
                    }

                    formGen.ArangeControls();
                };


                CurrentLimitCombo.Setting.SettingLoaded += visHandler;
                CurrentLimitCombo.SelectedIndexChanged += visHandler;

                settingsHandler.LoadingCompleted += visHandler;
                visHandler.Invoke(this, EventArgs.Empty);
            };

            #endregion
        }
        #endregion
    }
}
