using System;
using System.Drawing;
using System.Windows.Forms;

namespace main
{
    partial class Main
    {
        /// <summary>
        /// Switched shift points settings page
        /// </summary>
        private void AddSettingsPage_AutoTrans_ShiftPoints2(TreeNode treeNodeParent)
        {
            CaltaVex.SettingsPanelPage SettingsPage = new CaltaVex.SettingsPanelPage("Shift points, switched", this, "settings-transmission_control-shift_points_switched", 17);
            TreeNode settingsPageTreeNode = AddSettingsPage(SettingsPage, treeNodeParent);

            // required outputs enabled
            {
                CaltaVex.TabPageHideHandler tabPageHideHandler = new CaltaVex.TabPageHideHandler(treeNodeParent, settingsPageTreeNode);
                tabPageHideHandler.AddSettingDependency(allOutputPinsSettingsList,
                    170,
                    171,
                    172,
                    170);
            }

            SettingsPage.CreatePageEvent += (a, b) =>
            {
                CaltaVex.AutoFormGenerator formGen = new CaltaVex.AutoFormGenerator(SettingsPage);

                formGen.AddGroupBox("Shift points activated by input");

                FenleLin.ECUGuiCtrl.LinkedComboBox EnableCombo = new FenleLin.ECUGuiCtrl.LinkedComboBox();
                EnableCombo.AddOption("Not used", 0);
                EnableCombo.AddOption("Activated by digital input", 1);
                EnableCombo.Link(settingsHandler["TransCtrl Use Switched Table"]);
                formGen.AddOneLineItem(EnableCombo, "Secondary shift settings");

                FenleLin.ECUGuiCtrl.LinkedComboBox ShiftPointsMinGear = new FenleLin.ECUGuiCtrl.LinkedComboBox();
                ShiftPointsMinGear.AddOption("1", 1);
                ShiftPointsMinGear.AddOption("2", 2);
                ShiftPointsMinGear.AddOption("3", 3);
                ShiftPointsMinGear.Link(settingsHandler["TransCtrl SecondTable MinGear"]);
                formGen.AddOneLineItem(ShiftPointsMinGear, "Lowest used gear", "", 10);

                FenleLin.ECUGuiCtrl.LinkedComboBox ShiftPointsMaxGear = new FenleLin.ECUGuiCtrl.LinkedComboBox();
                ShiftPointsMaxGear.AddOption("1", 1);
                ShiftPointsMaxGear.AddOption("2", 2);
                ShiftPointsMaxGear.AddOption("3", 3);
                ShiftPointsMaxGear.AddOption("4", 4);
                ShiftPointsMaxGear.Link(settingsHandler["TransCtrl SecondTable MaxGear"]);
                formGen.AddOneLineItem(ShiftPointsMaxGear, "Highest used gear", "", 10);

                formGen.AddGroupBox("Shift points");

                FenleLin.Controls.FenleLinShiftControl shiftControlShiftPoints1 = new FenleLin.Controls.FenleLinShiftControl();
                shiftControlShiftPoints1.Width = 750;
                shiftControlShiftPoints1.Height = 400;
                shiftControlShiftPoints1.RealtimeDataHandler = realtimeDataHandler;
                shiftControlShiftPoints1.FreezeFrameHandler = freezeFrameHandler;
                if (FenleLin.Helpers.Units.ImperialUnits)
                {
                    shiftControlShiftPoints1.speedRangeHigh = 200;
                    shiftControlShiftPoints1.xDivs = 10;
                }
                else
                {
                    shiftControlShiftPoints1.speedRangeHigh = 300;
                    shiftControlShiftPoints1.xDivs = 12;
                }
                shiftControlShiftPoints1.rtDataHandler = realtimeDataHandler;
                shiftControlShiftPoints1.loadDataIndex = 19;
                shiftControlShiftPoints1.speedDataIndex = realtimeDataHandler["Transmission speed"].Index;

                shiftControlShiftPoints1.LoadSettings.Add( settingsHandler["Shift pt2 1 Dn TPS"] );
                shiftControlShiftPoints1.SpeedSettings.Add(settingsHandler["Shift pt2 1 Dn Speed"] );
                shiftControlShiftPoints1.GraphNames.Add("2 -> 1");

                shiftControlShiftPoints1.LoadSettings.Add(settingsHandler["Shift pt2 1 Up TPS"] );
                shiftControlShiftPoints1.SpeedSettings.Add(settingsHandler["Shift pt2 1 Up Speed"] );
                shiftControlShiftPoints1.GraphNames.Add("1 -> 2");

                shiftControlShiftPoints1.LoadSettings.Add(settingsHandler["Shift pt2 2 Dn TPS"] );
                shiftControlShiftPoints1.SpeedSettings.Add(settingsHandler["Shift pt2 2 Dn Speed"] );
                shiftControlShiftPoints1.GraphNames.Add("3 -> 2");

                shiftControlShiftPoints1.LoadSettings.Add(settingsHandler["Shift pt2 2 Up TPS"] );
                shiftControlShiftPoints1.SpeedSettings.Add(settingsHandler["Shift pt2 2 Up Speed"] );
                shiftControlShiftPoints1.GraphNames.Add("2 -> 3");

                shiftControlShiftPoints1.LoadSettings.Add(settingsHandler["Shift pt2 3 Dn TPS"] );
                shiftControlShiftPoints1.SpeedSettings.Add(settingsHandler["Shift pt2 3 Dn Speed"] );
                shiftControlShiftPoints1.GraphNames.Add("4 -> 3");

                shiftControlShiftPoints1.LoadSettings.Add(settingsHandler["Shift pt2 3 Up TPS"] );
                shiftControlShiftPoints1.SpeedSettings.Add(settingsHandler["Shift pt2 3 Up Speed"] );
                shiftControlShiftPoints1.GraphNames.Add("3 -> 4");

                formGen.AddOneLineItem(shiftControlShiftPoints1, "", "", 10);

                EventHandler EnablePageControl = (sender, e) =>
                {
                    if (settingsHandler.IsLoading) return;

                    if(EnableCombo.Setting.ValueIntNoScaleNativeUnit != 0)
                    {
                        formGen.ShowItemGroup(10);
                    }
                    else
                    {
                        formGen.HideItemGroup(10);
                    }

                    formGen.ArangeControls();
                };

                EnableCombo.Setting.SettingLoaded += EnablePageControl;
                EnableCombo.SelectedIndexChanged += EnablePageControl;
                settingsHandler.LoadingCompleted += EnablePageControl;
                EnablePageControl(this, System.EventArgs.Empty);

                formGen.ArangeControls();
            };
        }



        /// <summary>
        /// Accumulator pressure settings page
        /// </summary>
        private void AddSettingsPage_AutoTrans_Accumulator(TreeNode treeNodeParent)
        {
            CaltaVex.SettingsPanelPage SettingsPage = new CaltaVex.SettingsPanelPage("Accumulator pressure", this, "", 18);
            TreeNode settingsPageTreeNode = AddSettingsPage(SettingsPage, treeNodeParent);

            // required outputs enabled
            {
                CaltaVex.TabPageHideHandler tabPageHideHandler = new CaltaVex.TabPageHideHandler(treeNodeParent, settingsPageTreeNode);
                tabPageHideHandler.AddSettingDependency(allOutputPinsSettingsList,
                    203);
            }

            SettingsPage.CreatePageEvent += (a, b) =>
            {
                CaltaVex.AutoFormGenerator formGen = new CaltaVex.AutoFormGenerator(SettingsPage);

                formGen.AddGroupBox("Accumulator pressure control");

                FenleLin.ECUGuiCtrl.LinkedComboBox accpPressureEnableCombo = new FenleLin.ECUGuiCtrl.LinkedComboBox();
                accpPressureEnableCombo.AddOption("Disable", 0);
                accpPressureEnableCombo.AddOption("Enable", 1);
                accpPressureEnableCombo.Link(settingsHandler["TransCtrl AccPressure Enable"]);
                formGen.AddOneLineItem(accpPressureEnableCombo, "Enable control");

                CaltaVex.LinkedNumericTextBox accpFreq = new CaltaVex.LinkedNumericTextBox();
                accpFreq.Link(settingsHandler["TransCtrl AccPressure Freq"]);
                formGen.AddOneLineItem(accpFreq, "Solenoid frequency", "Hz", 10);

                CaltaVex.LinkedNumericTextBox accpIdleDuty = new CaltaVex.LinkedNumericTextBox();
                accpIdleDuty.Link(settingsHandler["TransCtrl AccPressure IdleDuty"]);
                formGen.AddOneLineItem(accpIdleDuty, "Solenoid idle duty", "%", 10);

                FenleLin.ECUGuiCtrl.LinkedTableControllerDynamicTable accpShiftTimeTableCtrl = this.CreateLinkTableHelper("TransCtrl AccPressure ShiftTime Table", formGen);
                formGen.AddTableController(accpShiftTimeTableCtrl, "Shift time", "sec", "RPM", "Load (kPa)", 10);

                FenleLin.ECUGuiCtrl.LinkedTableControllerDynamicTable accpDutyTableCtrl = this.CreateLinkTableHelper("TransCtrl AccPressure ShiftDuty Table", formGen);
                formGen.AddTableController(accpDutyTableCtrl, "Duty during shift time", "duty %", "RPM", "Load (kPa)", 10);
                
                EventHandler ShowHideAccBasedOnEnable = (sender, e) =>
                {
                    if (settingsHandler.IsLoading) return;

                    if (accpPressureEnableCombo.Setting.ValueIntNoScaleNativeUnit != 0)
                    {
                        formGen.ShowItemGroup(10);
                    }
                    else
                    {
                        formGen.HideItemGroup(10);
                    }

                    formGen.ArangeControls();
                };
                accpPressureEnableCombo.Setting.SettingLoaded += ShowHideAccBasedOnEnable;
                accpPressureEnableCombo.SelectedIndexChanged += ShowHideAccBasedOnEnable;
                settingsHandler.LoadingCompleted += ShowHideAccBasedOnEnable;
                ShowHideAccBasedOnEnable(this, System.EventArgs.Empty);
            };
        }


        /// <summary>
        /// Line pressure settings page
        /// </summary>
        private void AddSettingsPage_AutoTrans_LinePressure(TreeNode treeNodeParent)
        {
            CaltaVex.SettingsPanelPage SettingsPage = new CaltaVex.SettingsPanelPage("Line pressure", this, "settings-transmission_control-line_pressure", 18);
            TreeNode settingsPageTreeNode = AddSettingsPage(SettingsPage, treeNodeParent);

            // required outputs enabled
            {
                CaltaVex.TabPageHideHandler tabPageHideHandler = new CaltaVex.TabPageHideHandler(treeNodeParent, settingsPageTreeNode);
                tabPageHideHandler.AddSettingDependency(allOutputPinsSettingsList,
                    170,
                    171,
                    172,
                    170);
            }

            SettingsPage.CreatePageEvent += (a, b) =>
            {
                CaltaVex.AutoFormGenerator formGen = new CaltaVex.AutoFormGenerator(SettingsPage);

                formGen.AddGroupBox("Line pressure control");

                FenleLin.ECUGuiCtrl.LinkedComboBox linePressTypeCombo = new FenleLin.ECUGuiCtrl.LinkedComboBox();
                linePressTypeCombo.AddOption("Transmission standard", 0);
                linePressTypeCombo.AddOption("User settings", 1);
                linePressTypeCombo.Link(settingsHandler["TransCtrl LineP Type"]);
                formGen.AddOneLineItem(linePressTypeCombo, "Line pressure settings");

                CaltaVex.LinkedNumericTextBox linePressFreq = new CaltaVex.LinkedNumericTextBox();
                linePressFreq.Link(settingsHandler["TransCtrl LineP Freq"]);
                formGen.AddOneLineItem(linePressFreq, "Line pressure solenoid frequency", "Hz", 10);

                CaltaVex.LinkedNumericTextBox linePressMinDuty = new CaltaVex.LinkedNumericTextBox();
                linePressMinDuty.Link(settingsHandler["TransCtrl LineP MinDuty"]);
                formGen.AddOneLineItem(linePressMinDuty, "Solenoid duty for min pressure", "%", 10);

                CaltaVex.LinkedNumericTextBox linePressMaxDuty = new CaltaVex.LinkedNumericTextBox();
                linePressMaxDuty.Link(settingsHandler["TransCtrl LineP MaxDuty"]);
                formGen.AddOneLineItem(linePressMaxDuty, "Solenoid duty for max pressure", "%", 10);

                FenleLin.ECUGuiCtrl.LinkedTableControllerDynamicTable accpDutyTableCtrl = this.CreateLinkTableHelper("TransCtrl LineP Table", formGen);
                formGen.AddTableController(accpDutyTableCtrl, "Line pressure table", "Line pressure", "RPM", "Load (kPa)");

                EventHandler ShowHideLPBasedOnType = (sender, e) =>
                {
                    if (settingsHandler.IsLoading) return;

                    if (linePressTypeCombo.Setting.ValueIntNoScaleNativeUnit != 0)
                    {
                        formGen.ShowItemGroup(10);
                    }
                    else
                    {
                        formGen.HideItemGroup(10);
                    }

                    formGen.ArangeControls();
                };
                linePressTypeCombo.Setting.SettingLoaded += ShowHideLPBasedOnType;
                linePressTypeCombo.SelectedIndexChanged += ShowHideLPBasedOnType;
                settingsHandler.LoadingCompleted += ShowHideLPBasedOnType;
                ShowHideLPBasedOnType(this, System.EventArgs.Empty);
            };
        }




        /// <summary>
        /// RPM based shift points settings page
        /// </summary>
        private void AddSettingsPage_AutoTrans_RPMShift(TreeNode treeNodeParent)
        {
            CaltaVex.SettingsPanelPage SettingsPage = new CaltaVex.SettingsPanelPage("Shift points, RPM based", this, "settings-transmission_control-shift_points_rpm_based", 19);
            TreeNode settingsPageTreeNode = AddSettingsPage(SettingsPage, treeNodeParent);

            // required outputs enabled
            {
                CaltaVex.TabPageHideHandler tabPageHideHandler = new CaltaVex.TabPageHideHandler(treeNodeParent, settingsPageTreeNode);
                tabPageHideHandler.AddSettingDependency(allOutputPinsSettingsList,
                    170,
                    171,
                    172,
                    170);
            }

            SettingsPage.CreatePageEvent += (a, b) =>
            {
                CaltaVex.AutoFormGenerator formGen = new CaltaVex.AutoFormGenerator(SettingsPage);

                formGen.AddGroupBox("Wide open throttle RPM based shifting");

                FenleLin.ECUGuiCtrl.LinkedComboBox wotShiftEnableCombo = new FenleLin.ECUGuiCtrl.LinkedComboBox();
                wotShiftEnableCombo.AddOption("Disable", 0);
                wotShiftEnableCombo.AddOption("Enable", 1);
                wotShiftEnableCombo.AddOption("Enabled by digital input", 2);
                wotShiftEnableCombo.Link(settingsHandler["TransCtrl RPMShift Enable"]);
                formGen.AddOneLineItem(wotShiftEnableCombo, "Enable WOT RPM Shifting");

                CaltaVex.LinkedNumericTextBox minTPS_rpmShift = new CaltaVex.LinkedNumericTextBox();
                minTPS_rpmShift.Link(settingsHandler["TransCtrl RPMShift Min TPS"]);
                formGen.AddOneLineItem(minTPS_rpmShift, "Min TPS", "%", 10);

                CaltaVex.LinkedNumericTextBox timeout_rpmShift = new CaltaVex.LinkedNumericTextBox();
                timeout_rpmShift.Link(settingsHandler["TransCtrl RPMShift Timeout"]);
                formGen.AddOneLineItem(timeout_rpmShift, "Shift to shift delay", "sec", 10);

                CaltaVex.LinkedNumericTextBox rpmShift1_rpmShift = new CaltaVex.LinkedNumericTextBox();
                rpmShift1_rpmShift.Link(settingsHandler["TransCtrl RPMShift RPM1"]);
                formGen.AddOneLineItem(rpmShift1_rpmShift, "1->2 Shift RPM", "", 10);

                CaltaVex.LinkedNumericTextBox rpmShift2_rpmShift = new CaltaVex.LinkedNumericTextBox();
                rpmShift2_rpmShift.Link(settingsHandler["TransCtrl RPMShift RPM2"]);
                formGen.AddOneLineItem(rpmShift2_rpmShift, "2->3 Shift RPM", "", 10);

                CaltaVex.LinkedNumericTextBox rpmShift3_rpmShift = new CaltaVex.LinkedNumericTextBox();
                rpmShift3_rpmShift.Link(settingsHandler["TransCtrl RPMShift RPM3"]);
                formGen.AddOneLineItem(rpmShift3_rpmShift, "3->4 Shift RPM", "", 10);

                EventHandler ShowHide = (sender, e) =>
                {
                    if (settingsHandler.IsLoading) return;

                    if (wotShiftEnableCombo.Setting.ValueIntNoScaleNativeUnit != 0)
                    {
                        formGen.ShowItemGroup(10);
                    }
                    else
                    {
                        formGen.HideItemGroup(10);
                    }

                    formGen.ArangeControls();
                };
                wotShiftEnableCombo.Setting.SettingLoaded += ShowHide;
                wotShiftEnableCombo.SelectedIndexChanged += ShowHide;
                settingsHandler.LoadingCompleted += ShowHide;
                ShowHide(this, System.EventArgs.Empty);
            };
        }


        /// <summary>
        /// Cruise control settings page
        /// </summary>
        private void AddSettingsPage_CruiseControl(TreeNode treeNodeParent)
        {
            CaltaVex.SettingsPanelPage SettingsPage = new CaltaVex.SettingsPanelPage("Cruise Control", this, "settings-ethrottle-cruise_control", 20);
            TreeNode settingsPageTreeNode = AddSettingsPage(SettingsPage, treeNodeParent);

            // required inputs or CAN functions enabled
            {
                CaltaVex.TabPageHideHandler tabPageHideHandler = new CaltaVex.TabPageHideHandler(treeNodeParent, settingsPageTreeNode);
                tabPageHideHandler.AddSettingDependency(allDINPinsSettingsList,
                    90);
                tabPageHideHandler.AddSettingDependency(settingsHandler["CAN Protocol OEM"],
                    FenleLin.Helpers.CanProtocols.OEM.VehicleFunctions.CruiceControl);
                tabPageHideHandler.AddSettingDependency(settingsHandler["CAN Protocol Powertrain"],
                    FenleLin.Helpers.CanProtocols.Powertrain.VehicleFunctions.CruiceControl);
            }

            SettingsPage.CreatePageEvent += (a, b) =>
            {
                CaltaVex.AutoFormGenerator formGen = new CaltaVex.AutoFormGenerator(SettingsPage);

                formGen.AddGroupBox("Cruise Control");

                FenleLin.ECUGuiCtrl.LinkedComboBox cruiseEnableCombo = new FenleLin.ECUGuiCtrl.LinkedComboBox();
                cruiseEnableCombo.AddOption("Disable", 0);
                cruiseEnableCombo.AddOption("Enable", 1);
                cruiseEnableCombo.AddOption("Enabled by \"Cruise control, Enable Switch\" input", 2);
                cruiseEnableCombo.Link(settingsHandler["Cruise Enable"]);
                formGen.AddOneLineItem(cruiseEnableCombo, "Enable Cruise Control");

                CaltaVex.LinkedNumericTextBox cruiseCtrlMinSpeed = new CaltaVex.LinkedNumericTextBox();
                cruiseCtrlMinSpeed.Link(settingsHandler["Cruise Min Speed"]);
                formGen.AddOneLineItem(cruiseCtrlMinSpeed, "Min speed", FenleLin.Helpers.Units.SpeedUnit(), 10);


				CaltaVex.LinkedNumericTextBox cruiseCtrlMaxSpeed = new CaltaVex.LinkedNumericTextBox();
				cruiseCtrlMaxSpeed.Link(settingsHandler["Cruise Max Speed"]);
				formGen.AddOneLineItem(cruiseCtrlMaxSpeed, "Max speed", FenleLin.Helpers.Units.SpeedUnit(), 10);


				CaltaVex.LinkedNumericTextBox cruiseCtrlMaxRPM = new CaltaVex.LinkedNumericTextBox();
                cruiseCtrlMaxRPM.Link(settingsHandler["Cruise Max RPM"]);
                formGen.AddOneLineItem(cruiseCtrlMaxRPM, "Max RPM", "RPM", 10);

                CaltaVex.LinkedNumericTextBox cruiseCtrlMaxRPMChange = new CaltaVex.LinkedNumericTextBox();
                cruiseCtrlMaxRPMChange.Link(settingsHandler["Cruise Max RPM Diff"]);
                formGen.AddOneLineItem(cruiseCtrlMaxRPMChange, "Max RPM change", "RPM", 10);

                CaltaVex.LinkedNumericTextBox cruiseP = new CaltaVex.LinkedNumericTextBox();
                cruiseP.Link(settingsHandler["Cruise PID P Gain"]);
                formGen.AddOneLineItem(cruiseP, "P Gain", "%/10km/h", 10);

                CaltaVex.LinkedNumericTextBox cruiseI = new CaltaVex.LinkedNumericTextBox();
                cruiseI.Link(settingsHandler["Cruise PID I Gain"]);
                formGen.AddOneLineItem(cruiseI, "I Gain", "%/10km/h/sec", 10);

                CaltaVex.LinkedNumericTextBox cruiseD = new CaltaVex.LinkedNumericTextBox();
                cruiseD.Link(settingsHandler["Cruise PID D Gain"]);
                formGen.AddOneLineItem(cruiseD, "D Gain", "%/10km/h/sec", 10);

                FenleLin.ECUGuiCtrl.LinkedTableControllerDynamicTable accpShiftTimeTableCtrl = this.CreateLinkTableHelper("Cruise MaxTPS Table", formGen);
                formGen.AddTableController(accpShiftTimeTableCtrl, "Max Cruise Throttle", "% throttle", "RPM", "Load (kPa)", 10);

                EventHandler ShowHide = (sender, e) =>
                {
                    if (settingsHandler.IsLoading == true) return;
                    
                    formGen.HideItemGroup(10);

                    if (cruiseEnableCombo.Setting.ValueIntNoScaleNativeUnit != 0)
                    {
                        formGen.ShowItemGroup(10);
                    }

                    formGen.ArangeControls();
                };
                cruiseEnableCombo.Setting.SettingLoaded += ShowHide;
                cruiseEnableCombo.SelectedIndexChanged += ShowHide;
                settingsHandler.LoadingCompleted += ShowHide;
                ShowHide(this, System.EventArgs.Empty);
            };
        }



        /// <summary>
        /// DSG Settings page
        /// </summary>
        private void AddSettingsPage_DSGSettings(TreeNode treeNodeParent)
        {
            CaltaVex.SettingsPanelPage SettingsPage = new CaltaVex.SettingsPanelPage("DSG Settings", this, "settings-dsg_settings", 20);
            TreeNode settingsPageTreeNode = AddSettingsPage(SettingsPage, treeNodeParent);

            SettingsPage.CreatePageEvent += (a, b) =>
            {
                CaltaVex.AutoFormGenerator formGen = new CaltaVex.AutoFormGenerator(SettingsPage);

                formGen.AddGroupBox("Experimental support");

                Label lbl = new Label();
                lbl.ForeColor = Color.Red;
                lbl.AutoSize = true;
                lbl.Text = "Experimental support, use with caution! Read help!!!";
                formGen.AddOneLineItem(lbl, "");


                formGen.AddGroupBox("DSG Settings");

                FenleLin.ECUGuiCtrl.LinkedComboBox gearboxType = new FenleLin.ECUGuiCtrl.LinkedComboBox();
				gearboxType.AddOption("DQ250", 0);
				gearboxType.AddOption("DQ500", 1, new Version("1.143"));
				gearboxType.Link(settingsHandler["DSG Gearbox Type"]);
                formGen.AddOneLineItem(gearboxType, "Gearbox Type");

                FenleLin.ECUGuiCtrl.LinkedComboBox shifterType = new FenleLin.ECUGuiCtrl.LinkedComboBox();
                shifterType.AddOption("OEM DSG Shifter", 0);
                if (IsDevBuild) shifterType.AddOption("Shifter emulation (use digital inputs)", 1, new Version("1.144"));
                shifterType.Link(settingsHandler["DSG Shifter Type"]);
                formGen.AddOneLineItem(shifterType, "Shifter Type");

                FenleLin.ECUGuiCtrl.LinkedComboBox paddleType = new FenleLin.ECUGuiCtrl.LinkedComboBox();
                paddleType.AddOption("OEM DSG Paddles (with CAN steering ECU)", 0);
                paddleType.AddOption("FenleLin digital inputs", 1);
                paddleType.Link(settingsHandler["DSG Paddle Type"]);
                formGen.AddOneLineItem(paddleType, "Paddle Type");

                FenleLin.ECUGuiCtrl.LinkedComboBox canEmulation = new FenleLin.ECUGuiCtrl.LinkedComboBox();
                canEmulation.AddOption("No emulation (DSG donor vehicle CAN is present)", 0);
                canEmulation.AddOption("Full emulation (used as a standalone controller)", 1);
                canEmulation.Link(settingsHandler["DSG CAN Emulation"]);
                formGen.AddOneLineItem(canEmulation, "CAN emulation");

                FenleLin.ECUGuiCtrl.LinkedComboBox blipDelay = new FenleLin.ECUGuiCtrl.LinkedComboBox();
                blipDelay.AddOption("No blip signal delay (not recommended)", 0);
				blipDelay.AddOption("10ms blip delay", 1);
				blipDelay.AddOption("20ms blip delay", 2);
				blipDelay.AddOption("30ms blip delay", 3);
				blipDelay.AddOption("40ms blip delay", 4);
				blipDelay.AddOption("50ms blip delay", 5);
				blipDelay.AddOption("60ms blip delay", 6);
				blipDelay.AddOption("70ms blip delay", 7);
				blipDelay.AddOption("80ms blip delay", 8);
				blipDelay.AddOption("90ms blip delay", 9);
				blipDelay.AddOption("100ms blip delay", 10);
				blipDelay.Link(settingsHandler["DSG Blip Delay"]);
                formGen.AddOneLineItem(blipDelay, "Blip delay", "Recommended XX - XXms");
                
            };
        }

        /// <summary>
        /// DSG Controls
        /// </summary>
        private void AddSettingsPage_DSGControl(TreeNode treeNodeParent)
        {
            CaltaVex.SettingsPanelPage SettingsPage = new CaltaVex.SettingsPanelPage("DSG Control", this, "settings-dsg_control", 20);
            TreeNode settingsPageTreeNode = AddSettingsPage(SettingsPage, treeNodeParent);

            SettingsPage.CreatePageEvent += (a, b) =>
            {
                CaltaVex.AutoFormGenerator formGen = new CaltaVex.AutoFormGenerator(SettingsPage);

                formGen.AddGroupBox("Experimental support");

                Label lbl = new Label();
                lbl.ForeColor = Color.Red;
                lbl.AutoSize = true;
                lbl.Text = "Experimental support, use with caution! Read help!!!";
                formGen.AddOneLineItem(lbl, "");


                formGen.AddGroupBox("Torque Control");

                FenleLin.ECUGuiCtrl.LinkedTableControllerDynamicTable table = this.CreateLinkTableHelper("DSG Torque Table", formGen);
                formGen.AddTableController(table, "DSG Torque", "Nm torque", "RPM", "Load (kPa)", 1);

                EventHandler ShowHide = (sender, e) =>
                {
                    if (settingsHandler.IsLoading == true) return;
                    formGen.ArangeControls();
                };
                settingsHandler.LoadingCompleted += ShowHide;
                ShowHide(this, System.EventArgs.Empty);
            };
        }

    }


}
