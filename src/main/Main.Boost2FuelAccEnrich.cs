/*
 * Builds two settings pages for the main form: closed-loop boost control and fuel acceleration
 * enrichment. Each method registers its page with AddSettingsPage and builds the controls only
 * when the page's CreatePageEvent fires. An AutoFormGenerator then lays out combo boxes, numeric
 * boxes and table controllers, each linked to a named entry in settingsHandler and tagged with a
 * numeric item-group number. A visibility handler hides and shows those groups from the current
 * setting values, then re-arranges the layout. That handler is hooked to setting-loaded,
 * selection-changed and loading-completed events and is also run once on creation. The boost page
 * also listens to realtime data to mark which target table the ECU reports as active.
 */
using FenleLin.ECUGuiCtrl;
using CaltaVex;
using System;
using System.IO.Compression;
using System.IO.Ports;
using System.Linq;
using System.Xml.Linq;
using FenleLin;
using FenleLin.ECUCom;
using FenleLin.Helpers;
using FTD2XX_NET;
using SourceGrid;
using FontStyle = System.Drawing.FontStyle;
using MessageBox = System.Windows.Forms.MessageBox;
using System.Xml.XPath;
using static System.Net.Mime.MediaTypeNames;
using System.Windows.Forms.DataVisualization.Charting;
using System.Windows.Forms;

namespace main
{
    public partial class Main : Form
    {

        #region BoostCtrl

        /// <summary>
        /// Registers the closed-boost page under treeNodeParent; everything visual is deferred to
        /// CreatePageEvent, and every local declared inside that handler is captured by the
        /// closures wired at its end.
        /// </summary>
        private void AddSettingsPage_Boost2Ctrl(TreeNode treeNodeParent)
        {
            // Marker appended to and stripped from the three target group box titles; its leading
            // space keeps it apart from the title, and Replace removes exactly this text.
            string activeText = " -ACTIVE-";
            // Last seen "Active boost table" value, shared with the realtime closure. Starting at
            // 0 means a first reading of 1, 2 or 3 counts as a change and marks a box, while a
            // first reading of 0 changes nothing.
            double lastActiveTable = 0;
            SettingsPanelPage SettingsPage = new SettingsPanelPage("Boost control (closed loop)", this, "output_functions-boost_solenoid_closed_loop", 5);
            SettingsPage.AutoSelectRTTABName = "Boost";
            TreeNode newTreeNode = AddSettingsPage(SettingsPage, treeNodeParent);

            // Ties the page's tree node to the output pin settings: the dependency lists the three
            // closed-boost output modes, so the node's visibility follows whether any pin uses one
            // of them.
            TabPageHideHandler tabPageHideHandler = new TabPageHideHandler(treeNodeParent, newTreeNode);
            tabPageHideHandler.AddSettingDependency(allOutputPinsSettingsList, new int[] { (int)OutputFunctions.GPOModes.CLOSEDBOOST, (int)OutputFunctions.GPOModes.CLOSEDBOOSTINV, (int)OutputFunctions.GPOModes.CLOSEDBOOSTNEG });

            SettingsPage.CreatePageEvent += (a, b) =>
            {
                AutoFormGenerator formGen = new AutoFormGenerator(SettingsPage);

                formGen.AddGroupBox("Boost control (closed loop)");

                LinkedComboBox ModeCombo = new LinkedComboBox();
                ModeCombo.AddOption("Open loop (base table tuning)", (int)ECUGuiControlOeamBoost_Mode.OPENLOOP);
                ModeCombo.AddOption("Closed loop", (int)ECUGuiControlOeamBoost_Mode.CLOSEDLOOP);
                ModeCombo.AddOption("Closed loop (wastegate back pressure control)", (int)ECUGuiControlOeamBoost_Mode.CLOSEDLOOPEXHAUST);
                // Link binds the combo to the setting, so the integer passed with each option is
                // the value stored and later compared by the visibility handler.
                ModeCombo.Link(settingsHandler["ClosedBoost Mode"]);
                formGen.AddOneLineItem(ModeCombo, "Mode");

                LinkedComboBox TablesCombo = new LinkedComboBox();
                TablesCombo.AddOption("Single", (int)ControlOeamBoost_MaxTables.Value_1);
                TablesCombo.AddOption("Dual (switch activated)", (int)ControlOeamBoost_MaxTables.Value_2);
                TablesCombo.AddOption("Triple (switch activated)", (int)ControlOeamBoost_MaxTables.Value_3);
                TablesCombo.AddOption("Triple (controlled from MDash)", (int)ControlOeamBoost_MaxTables.Mdash_TRIPLE_EXTERN_SELECTION);
                TablesCombo.Link(settingsHandler["ClosedBoost TargetTables"]);
                formGen.AddOneLineItem(TablesCombo, "Target tables");

                LinkedComboBox BoostTablePressureMode = new LinkedComboBox();
                BoostTablePressureMode.AddOption("Above absolute vacuum", (int)ECUGuiControlOeamBoost_BoostTablePressureMode.ABSOLUTE_PRESSURE);
                BoostTablePressureMode.AddOption("Above air pressure", (int)ECUGuiControlOeamBoost_BoostTablePressureMode.RELATIVE_AIR_INTAKE_PRESSURE);
                BoostTablePressureMode.Link(settingsHandler["ClosedBoost BoostTablePressureMode"]);
                formGen.AddOneLineItem(BoostTablePressureMode, "Target boost reference");

                LinkedComboBox GearRampEnableCombo = new LinkedComboBox();
                // Disabled stores 0xFF rather than a ramp-mode member; the switch in the
                // visibility handler has no case for it, so all three ramp groups stay hidden.
                GearRampEnableCombo.AddOption("Disabled", 0xFF);
                GearRampEnableCombo.AddOption("Fixed", (int)ControlOeamBoost_RampMode.Scalar_1);
                GearRampEnableCombo.AddOption("Gear based", (int)ControlOeamBoost_RampMode.GearBased_1);
                GearRampEnableCombo.AddOption("Table", (int)ControlOeamBoost_RampMode.Table_1);
                GearRampEnableCombo.Link(settingsHandler["ClosedBoost GearRampEnable"]);
                formGen.AddOneLineItem(GearRampEnableCombo, "Boost ramping");

                formGen.AddGroupBox("PID");

                LinkedNumericTextBox PText = new LinkedNumericTextBox();
                PText.Link(settingsHandler["ClosedBoost P Gain"]);
                // Group 99 holds the PID gains, ILimiter, deadband and PID frequency; it is hidden
                // in open loop and shown in both closed-loop modes.
                formGen.AddOneLineItem(PText, "P Gain", "%", 99);

                LinkedNumericTextBox IText = new LinkedNumericTextBox();
                IText.Link(settingsHandler["ClosedBoost I Gain"]);
                formGen.AddOneLineItem(IText, "I Gain", "%", 99);

                LinkedNumericTextBox DText = new LinkedNumericTextBox();
                DText.Link(settingsHandler["ClosedBoost D Gain"]);
                formGen.AddOneLineItem(DText, "D Gain", "%", 99);

                LinkedComboBox DualPIDCombo = new LinkedComboBox();
                DualPIDCombo.AddOption("Disabled", 0);
                DualPIDCombo.AddOption("Enabled", 1);
                DualPIDCombo.Link(settingsHandler["ClosedBoost DualPID"]);
                // Group 198 is shown only in the wastegate back-pressure mode, and group 199 (the
                // decrease gains below) additionally needs this combo to be non-zero.
                formGen.AddOneLineItem(DualPIDCombo, "Seperate PID for decrease solenoid", "", 198);

                LinkedNumericTextBox PAlt = new LinkedNumericTextBox();
                PAlt.Link(settingsHandler["ClosedBoost P Gain Alt"]);
                formGen.AddOneLineItem(PAlt, "P Gain Decrease", "%", 199);

                LinkedNumericTextBox IAlt = new LinkedNumericTextBox();
                IAlt.Link(settingsHandler["ClosedBoost I Gain Alt"]);
                formGen.AddOneLineItem(IAlt, "I Gain Decrease", "%", 199);

                LinkedNumericTextBox DAlt = new LinkedNumericTextBox();
                DAlt.Link(settingsHandler["ClosedBoost D Gain Alt"]);
                formGen.AddOneLineItem(DAlt, "D Gain Decrease", "%", 199);

                LinkedComboBox ILimiterText = new LinkedComboBox();
                ILimiterText.AddOption("None", 0);
                ILimiterText.AddOption("Active", 1);
                ILimiterText.Link(settingsHandler["ClosedBoost ILimiter"]);
                formGen.AddOneLineItem(ILimiterText, "ILimiter", "", 99);

                LinkedNumericTextBox DeadbandText = new LinkedNumericTextBox();
                DeadbandText.Link(settingsHandler["ClosedBoost Deadband"]);
                formGen.AddOneLineItem(DeadbandText, "Deadband", Units.PressureUnit(), 99);

                LinkedNumericTextBox SpoolThreshText = new LinkedNumericTextBox();
                SpoolThreshText.Link(settingsHandler["ClosedBoost Spool Threshold"]);
                // Group 66 is shown in open loop and plain closed loop but hidden in back-pressure
                // mode.
                formGen.AddOneLineItem(SpoolThreshText, "Spooled Threshold", Units.PressureUnit(), 66);

                LinkedNumericTextBox CtrlThreshText = new LinkedNumericTextBox();
                CtrlThreshText.Link(settingsHandler["ClosedBoost Control Threshold"]);
                // Group 77 is shown only in plain closed loop (or any mode value other than open
                // loop and back-pressure).
                formGen.AddOneLineItem(CtrlThreshText, "Control Threshold", Units.PressureUnit(), 77);

                LinkedNumericTextBox PIDFreqText = new LinkedNumericTextBox();
                PIDFreqText.Link(settingsHandler["ClosedBoost PID Freq"]);
                formGen.AddOneLineItem(PIDFreqText, "PID Control Frequency", "Hz", 99);

                LinkedNumericTextBox BoostRampRateText = new LinkedNumericTextBox();
                BoostRampRateText.Link(settingsHandler["ClosedBoost BoostRampRate"]);
                // Group 662 is shown only when the ramp mode is Scalar_1, giving one fixed ramp
                // rate.
                formGen.AddOneLineItem(BoostRampRateText, "Target Boost ramp rate", Units.PressureRampUnit() + " (0=instant)", 662);


                formGen.AddGroupBox("Boost Ramp");


                // Gear-based ramp table built by hand instead of through CreateLinkTableHelper:
                // its X axis and data come from two separate settings, and its live cursor follows
                // the "VSS Gear" realtime channel by index. It sits in group 661, shown only for
                // GearBased_1.
                LinkedTableController boostRampController = new LinkedTableController();
                boostRampController.XAxisSettObj = settingsHandler["ClosedBoost GearRampGearPT"];
                boostRampController.DataTableSettObj = settingsHandler["ClosedBoost GearRampRampPT"];
                boostRampController.XAxisDataSourceIndex = realtimeDataHandler["VSS Gear"].Index;
                boostRampController.RealtimeDataHandler = realtimeDataHandler;
                boostRampController.FormGenerator = formGen;
                boostRampController.SettingsHandler = settingsHandler;
                boostRampController.FreezeFrameHandler = freezeFrameHandler;
                formGen.AddTableController(boostRampController, "Target Boost ramp", Units.PressureRampUnit() + " (0=instant)", "Gear", 661);

                // Table-mode ramp rate from a single dynamic-table setting, in group 663, shown
                // only for Table_1.
                LinkedTableControllerDynamicTable boostRampController2 = CreateLinkTableHelper("ClosedBoost Target Ramp Table", formGen);
                formGen.AddTableController(boostRampController2, "Target Boost ramp rate", Units.PressureRampUnit() + " (0=instant)", "X", "Y", 663);

                formGen.AddGroupBox("Solenoid");

                LinkedComboBox SolenoidEnCombo = new LinkedComboBox();
                SolenoidEnCombo.AddOption("Always active", (int)ControlOemSpeedLimiter_PID_EnableMode.Value_0);
                SolenoidEnCombo.AddOption("Active when engine is running", (int)ControlOemSpeedLimiter_PID_EnableMode.Value_1);
                SolenoidEnCombo.AddOption("Target boost above 0", (int)ControlOemSpeedLimiter_PID_EnableMode.Value_2);
                SolenoidEnCombo.AddOption("With digital input", (int)ControlOemSpeedLimiter_PID_EnableMode.Value_3);
                SolenoidEnCombo.Link(settingsHandler["ClosedBoost EnableMode"]);
                // Group 1 is never hidden by the boost visibility handler, so this enable mode,
                // the solenoid choice and the table 1 items always stay visible.
                formGen.AddOneLineItem(SolenoidEnCombo, "Control enable", "", 1);

                LinkedComboBox SolenoidPreDefCombo = new LinkedComboBox();
                SolenoidPreDefCombo.AddOption("User defined", 0);
                // Predefined "PWM solenoid" entries are appended after "User defined" at 0; the
                // same selected index is later handed back to GetPredefFile to find the file.
                predefHandler.AddPredefToCombo(ref SolenoidPreDefCombo, "PWM solenoid");
                SolenoidPreDefCombo.Link(settingsHandler["ClosedBoost Predef Solenoid"]);
                formGen.AddOneLineItem(SolenoidPreDefCombo, "Solenoid", "", 1);

                LinkedComboBox FreqAsTableCombo = new LinkedComboBox();
                FreqAsTableCombo.AddOption("Fixed", (int)ControlOemSpeedLimiter_PID_FreqAsTable.Value_0);
                FreqAsTableCombo.AddOption("Table", (int)ControlOemSpeedLimiter_PID_FreqAsTable.Value_1);
                FreqAsTableCombo.Link(settingsHandler["ClosedBoost FreqAsTable"]);
                // Group 100 (this choice, deadtime, min and max duty) is shown only while the
                // solenoid is "User defined", i.e. stored value 0.
                formGen.AddOneLineItem(FreqAsTableCombo, "PWM Frequency", "", 100);

                LinkedNumericTextBox FreqText = new LinkedNumericTextBox();
                FreqText.Link(settingsHandler["ClosedBoost PWM Freq"]);
                // Group 101 is shown only for a user-defined solenoid with a fixed frequency.
                formGen.AddOneLineItem(FreqText, "Solenoid PWM Frequency", "Hz", 101);

                LinkedNumericTextBox DeadTimeText = new LinkedNumericTextBox();
                DeadTimeText.Link(settingsHandler["ClosedBoost Deadtime"]);
                formGen.AddOneLineItem(DeadTimeText, "Solenoid Deadtime", "ms", 100);

                LinkedNumericTextBox MinDutyText = new LinkedNumericTextBox();
                MinDutyText.Link(settingsHandler["ClosedBoost Min Duty"]);
                formGen.AddOneLineItem(MinDutyText, "Solenoid Min Duty", "%", 100);

                LinkedNumericTextBox MaxDutyText = new LinkedNumericTextBox();
                MaxDutyText.Link(settingsHandler["ClosedBoost Max Duty"]);
                formGen.AddOneLineItem(MaxDutyText, "Solenoid Max Duty", "%", 100);


                LinkedTableControllerDynamicTable ovrrideTableCtrl = CreateLinkTableHelper("ClosedBoost PWM Freq Table", formGen);
                // Group 102 is shown for a user-defined solenoid whose frequency comes from a
                // table; the max duty table below shares 102, so the two tables appear and
                // disappear together.
                formGen.AddTableController(ovrrideTableCtrl, "Solenoid PWM Frequency", "Hz", "X", "Y", 102);


                LinkedTableControllerDynamicTable ovrrideTableCtrlMaxDuty = CreateLinkTableHelper("ClosedBoost Max Duty Table", formGen);
                formGen.AddTableController(ovrrideTableCtrlMaxDuty, "Max duty", "% duty", "X", "Y", 102);


                formGen.AddGroupBox("Open loop duty");

                LinkedTableControllerDynamicTable refTableCtrl = CreateLinkTableHelper("ClosedBoost Duty Table", formGen);
                // Group 1234 is shown by default and hidden only in back-pressure mode.
                formGen.AddTableController(refTableCtrl, "Open loop duty", "% duty", "RPM", "Target MAP (kPa)", 1234);



                // The group box is kept in a local so the realtime closure can rewrite its title;
                // number 1 places it with the always-visible group.
                DynSettingsGroupBox table1GrpBox = formGen.AddGroupBox("Boost target 1", 1);
                LinkedTextBox DescriptionText1 = new LinkedTextBox();
                DescriptionText1.Link(settingsHandler["BoostCtrl Lvl1 Name"]);
                formGen.AddOneLineItem(DescriptionText1, "Description", "" , 1);
                LinkedTableControllerDynamicTable targetBoostTableCtrl = CreateLinkTableHelper("ClosedBoost Target1 Table", formGen);
                formGen.AddTableController(targetBoostTableCtrl, "Target Boost table 1", "Target (" + Units.PressureUnit() + ")", "X", "Y", 1);

                LinkedComboBox ExtraTable1EnableCombo = new LinkedComboBox();
                ExtraTable1EnableCombo.AddOption("Disable", 0);
                ExtraTable1EnableCombo.AddOption("Enable", 1);
                ExtraTable1EnableCombo.Link(settingsHandler["ClosedBoost Extra Table 1 Enable"]);
                formGen.AddOneLineItem(ExtraTable1EnableCombo, "Target 1 Extra table", "", 1);
                LinkedTableControllerDynamicTable targetBoostTableGainCtrl = CreateLinkTableHelper("ClosedBoost Extra Table 1", formGen);
                // Group 11 is shown whenever extra table 1 is enabled, whatever the table count;
                // 21 and 31 below also need tables 2 and 3 to be in use.
                formGen.AddTableController(targetBoostTableGainCtrl, "Target Boost table 1 extra adjustment table", "+/-  (" + Units.PressureUnit() + ")", "X", "Y", 11);

                // Group 2 is hidden when the table count is Single; group 3 below is shown only
                // for the triple options or any other count value.
                DynSettingsGroupBox table2GrpBox = formGen.AddGroupBox("Boost target 2", 2);
                LinkedTextBox DescriptionText2 = new LinkedTextBox();
                DescriptionText2.Link(settingsHandler["BoostCtrl Lvl2 Name"]);
                formGen.AddOneLineItem(DescriptionText2, "Description", "", 2);
                LinkedTableControllerDynamicTable targetBoostTableCtrla = CreateLinkTableHelper("ClosedBoost Target2 Table", formGen);
                formGen.AddTableController(targetBoostTableCtrla, "Target Boost table 2", "Target (" + Units.PressureUnit() + ")", "X", "Y", 2);

                LinkedComboBox ExtraTable2EnableCombo = new LinkedComboBox();
                ExtraTable2EnableCombo.AddOption("Disable", 0);
                ExtraTable2EnableCombo.AddOption("Enable", 1);
                ExtraTable2EnableCombo.Link(settingsHandler["ClosedBoost Extra Table 2 Enable"]);
                formGen.AddOneLineItem(ExtraTable2EnableCombo, "Target 2 Extra table", "", 2);
                LinkedTableControllerDynamicTable targetBoostTableGainCtrla = CreateLinkTableHelper("ClosedBoost Extra Table 2", formGen);
                formGen.AddTableController(targetBoostTableGainCtrla, "Target Boost table 2 extra adjustment table", "+/-  (" + Units.PressureUnit() + ")", "X", "Y", 21);

                DynSettingsGroupBox table3GrpBox = formGen.AddGroupBox("Boost target 3", 3);
                LinkedTextBox DescriptionText3 = new LinkedTextBox();
                DescriptionText3.Link(settingsHandler["BoostCtrl Lvl3 Name"]);
                formGen.AddOneLineItem(DescriptionText3, "Description", "", 3);
                LinkedTableControllerDynamicTable targetBoostTableCtrlb = CreateLinkTableHelper("ClosedBoost Target3 Table", formGen);
                formGen.AddTableController(targetBoostTableCtrlb, "Target Boost table 3", "Target  (" + Units.PressureUnit() + ")", "X", "Y", 3);

                LinkedComboBox ExtraTable3EnableCombo = new LinkedComboBox();
                ExtraTable3EnableCombo.AddOption("Disable", 0);
                ExtraTable3EnableCombo.AddOption("Enable", 1);
                ExtraTable3EnableCombo.Link(settingsHandler["ClosedBoost Extra Table 3 Enable"]);
                formGen.AddOneLineItem(ExtraTable3EnableCombo, "Target 3 Extra table", "", 3);
                LinkedTableControllerDynamicTable targetBoostTableGainCtrlb = CreateLinkTableHelper("ClosedBoost Extra Table 3", formGen);
                formGen.AddTableController(targetBoostTableGainCtrlb, "Target Boost table 3 extra adjustment table", "+/-  (" + Units.PressureUnit() + ")", "X", "Y", 31);

                // SelectionChangeCommitted is raised for a user's choice, not for values set in
                // code, so loading a settings file does not also reload the predefined solenoid
                // file.
                SolenoidPreDefCombo.SelectionChangeCommitted += (sender, e) =>
                {
                    int index = SolenoidPreDefCombo.GetCurrentlySelectedIndex();

                    // Index 0 is "User defined", so nothing is loaded and the user's own solenoid
                    // values stay.
                    if (index != 0)
                    {
                        PredefFile FoundPredef = predefHandler.GetPredefFile(index, "PWM solenoid");

                        if (FoundPredef != null)
                        {
                            // Values found in the predefined file replace the current ones; the
                            // file decides which settings change.
                            settingsHandler.LoadPartialSettingsFromFile(FoundPredef.FilePath);
                        }
                        else
                        {
                            // A non-zero index without a matching predefined file is only
                            // reported; no settings change.
                            System.Windows.Forms.MessageBox.Show("Could not find index " + index + "!!!");
                        }
                    }
                };


                // Recomputes which item groups are visible from the current raw values of the
                // linked combos, then re-lays out the page.
                EventHandler ModeVisUpdateEv = (sender, e) =>
                {


                    // While settings are loading the values are in flux; the LoadingCompleted
                    // subscription below runs this handler again once loading ends.
                    if (settingsHandler.IsLoading)
                        return;

                    // Every group this handler controls is first put into its default state, so
                    // each branch below only has to show what applies; hiding after showing would
                    // lose those choices.
                    formGen.HideItemGroup(100);
                    formGen.HideItemGroup(101);
                    formGen.HideItemGroup(102);
                    formGen.ShowItemGroup(1234);
                    formGen.HideItemGroup(198);
                    formGen.HideItemGroup(199);


                    // ValueIntNoScaleNativeUnit is the raw stored integer, compared directly with
                    // the option values given to AddOption; 0 here means "User defined".
                    if (SolenoidPreDefCombo.Setting.ValueIntNoScaleNativeUnit == 0)
                    {
                        formGen.ShowItemGroup(100);
                        if (FreqAsTableCombo.Setting.ValueIntNoScaleNativeUnit == 0)
                        {
                            formGen.ShowItemGroup(101);
                        }
                        else
                        {
                            formGen.ShowItemGroup(102);
                        }
                    }


                    // Example: back-pressure mode with dual PID set to 1 shows 99, 198 and 199 and
                    // hides 66, 77 and 1234; open loop shows only 66 of these.
                    if (ModeCombo.Setting.ValueIntNoScaleNativeUnit == (int)ECUGuiControlOeamBoost_Mode.OPENLOOP)
                    {
                        formGen.HideItemGroup(99);
                        formGen.ShowItemGroup(66);
                        formGen.HideItemGroup(77);


                    }
                    else if (ModeCombo.Setting.ValueIntNoScaleNativeUnit == (int)ECUGuiControlOeamBoost_Mode.CLOSEDLOOPEXHAUST)
                    {
                        formGen.ShowItemGroup(99);
                        formGen.HideItemGroup(66);
                        formGen.HideItemGroup(77);
                        formGen.HideItemGroup(1234);
                        
                        formGen.ShowItemGroup(198);
                        if (DualPIDCombo.Setting.ValueIntNoScaleNativeUnit != 0)
                                formGen.ShowItemGroup(199);

                    }
                    else
                    {
                        formGen.ShowItemGroup(99);
                        formGen.ShowItemGroup(66);
                        formGen.ShowItemGroup(77);
                    }

                    // Ramp groups are hidden together and at most one is shown again; Disabled
                    // (0xFF) or an unknown value leaves all three hidden.
                    formGen.HideItemGroup(661);
                    formGen.HideItemGroup(662);
                    formGen.HideItemGroup(663);

                    switch (GearRampEnableCombo.Setting.ValueIntNoScaleNativeUnit)
                    {
                        case (int)ControlOeamBoost_RampMode.Scalar_1:
                            formGen.ShowItemGroup(662); //scalar
                            break;

                        case (int)ControlOeamBoost_RampMode.GearBased_1: //gear
                            formGen.ShowItemGroup(661);
                            break;

                        case (int)ControlOeamBoost_RampMode.Table_1:
                            formGen.ShowItemGroup(663);
                            break;
                    }


                    // Extra-table groups start hidden and are shown only for tables that are in
                    // use and enabled.
                    formGen.HideItemGroup(11);
                    formGen.HideItemGroup(21);
                    formGen.HideItemGroup(31);

                    // Example: Dual with extra table 1 off and extra table 2 on shows group 2,
                    // hides group 3 and shows only 21 among the extras.
                    if (TablesCombo.Setting.ValueIntNoScaleNativeUnit == (int)ControlOeamBoost_MaxTables.Value_1)
                    {
                        formGen.HideItemGroup(2);
                        formGen.HideItemGroup(3);
                        if(ExtraTable1EnableCombo.Setting.ValueIntNoScaleNativeUnit != 0)
                            formGen.ShowItemGroup(11);
                    }
                    else if (TablesCombo.Setting.ValueIntNoScaleNativeUnit == (int)ControlOeamBoost_MaxTables.Value_2)
                    {
                        formGen.ShowItemGroup(2);
                        formGen.HideItemGroup(3);
                        if (ExtraTable1EnableCombo.Setting.ValueIntNoScaleNativeUnit != 0)
                            formGen.ShowItemGroup(11);
                        if (ExtraTable2EnableCombo.Setting.ValueIntNoScaleNativeUnit != 0)
                            formGen.ShowItemGroup(21);
                    }
                    else
                    {
                        formGen.ShowItemGroup(2);
                        formGen.ShowItemGroup(3);
                        if (ExtraTable1EnableCombo.Setting.ValueIntNoScaleNativeUnit != 0)
                            formGen.ShowItemGroup(11);
                        if (ExtraTable2EnableCombo.Setting.ValueIntNoScaleNativeUnit != 0)
                            formGen.ShowItemGroup(21);
                        if (ExtraTable3EnableCombo.Setting.ValueIntNoScaleNativeUnit != 0)
                            formGen.ShowItemGroup(31);
                    }


                    // Re-arranging is needed after the show and hide calls so the remaining
                    // controls close up the gaps.
                    formGen.ArangeControls();
                };



                // Runs on every realtime update but acts only when "Active boost table" changes,
                // comparing the double exactly with the last value.
                EventHandler ModeVisUpdateev2 = (sender, e) =>
                {
                    if (realtimeDataHandler["Active boost table"].Value != lastActiveTable)
                    {
                        lastActiveTable = realtimeDataHandler["Active boost table"].Value;
                        // Only the box matching the reported table gets the marker and the others
                        // are stripped; because this runs only on a change, a title never receives
                        // the marker twice in a row.
                        if (lastActiveTable == 1) {
                            table1GrpBox.Text = table1GrpBox.Text + activeText;
                            table2GrpBox.Text = table2GrpBox.Text.Replace(activeText, "");
                            table3GrpBox.Text = table3GrpBox.Text.Replace(activeText, "");
                        } else if(lastActiveTable == 2) {
                            table1GrpBox.Text = table1GrpBox.Text.Replace(activeText, "");
                            table2GrpBox.Text = table2GrpBox.Text + activeText;
                            table3GrpBox.Text = table3GrpBox.Text.Replace(activeText, "");
                        } else if (lastActiveTable == 3) {
                            table1GrpBox.Text = table1GrpBox.Text.Replace(activeText, "");
                            table2GrpBox.Text = table2GrpBox.Text.Replace(activeText, "");
                            table3GrpBox.Text = table3GrpBox.Text + activeText;
                        } else {
                            table1GrpBox.Text = table1GrpBox.Text.Replace(activeText, "");
                            table2GrpBox.Text = table2GrpBox.Text.Replace(activeText, "");
                            table3GrpBox.Text = table3GrpBox.Text.Replace(activeText, "");
                        }
                    }
                };

                realtimeDataHandler.UpdateEvent += ModeVisUpdateev2;

                // Each combo's visibility is refreshed both when its setting is loaded and when
                // the user changes the selection.
                SolenoidPreDefCombo.Setting.SettingLoaded += ModeVisUpdateEv;
                SolenoidPreDefCombo.SelectedIndexChanged += ModeVisUpdateEv;

                TablesCombo.Setting.SettingLoaded += ModeVisUpdateEv;
                TablesCombo.SelectedIndexChanged += ModeVisUpdateEv;

                ModeCombo.Setting.SettingLoaded += ModeVisUpdateEv;
                ModeCombo.SelectedIndexChanged += ModeVisUpdateEv;

                GearRampEnableCombo.Setting.SettingLoaded += ModeVisUpdateEv;
                GearRampEnableCombo.SelectedIndexChanged += ModeVisUpdateEv;

                FreqAsTableCombo.Setting.SettingLoaded += ModeVisUpdateEv;
                FreqAsTableCombo.SelectedIndexChanged += ModeVisUpdateEv;

                DualPIDCombo.Setting.SettingLoaded += ModeVisUpdateEv;
                DualPIDCombo.SelectedIndexChanged += ModeVisUpdateEv;

                ExtraTable1EnableCombo.Setting.SettingLoaded += ModeVisUpdateEv;
                ExtraTable1EnableCombo.SelectedIndexChanged += ModeVisUpdateEv;

                ExtraTable2EnableCombo.Setting.SettingLoaded += ModeVisUpdateEv;
                ExtraTable2EnableCombo.SelectedIndexChanged += ModeVisUpdateEv;

                ExtraTable3EnableCombo.Setting.SettingLoaded += ModeVisUpdateEv;
                ExtraTable3EnableCombo.SelectedIndexChanged += ModeVisUpdateEv;

                // Catches up after a load, since every event raised during loading returns early
                // in the handler.
                settingsHandler.LoadingCompleted += ModeVisUpdateEv;

                // Sets the initial visibility as soon as the controls exist, before any event has
                // fired.
                ModeVisUpdateEv(this, EventArgs.Empty);
            };
        }

        #endregion

        #region FuelEnrichment
        /// <summary>
        /// Registers the acceleration enrichment page; as with the boost page, its controls are
        /// built only when CreatePageEvent fires.
        /// </summary>
        private void AddSettingsPage_FuelAccEnrich(TreeNode treeNodeParent)
        {
            SettingsPanelPage SettingsPage = new SettingsPanelPage("Acceleration Enrichment", this, "settings-fuel-fuel_acc_enrich", 6);

            TreeNode newTreeNode = AddSettingsPage(SettingsPage, treeNodeParent);

            SettingsPage.CreatePageEvent += (a, b) =>
            {
                AutoFormGenerator formGen = new AutoFormGenerator(SettingsPage);

                formGen.AddGroupBox("Fuel acceleration enrichment");

                LinkedComboBox AccEnableCombo = new LinkedComboBox();
                // Disabled hides every group this page's handler controls; the two enabled modes
                // each add their own timing fields.
                AccEnableCombo.AddOption("Disabled", (int)NumAccEnrichEnType.Disabled);
                AccEnableCombo.AddOption("Enabled (Time based)", (int)NumAccEnrichEnType.Enabled);
                AccEnableCombo.AddOption("Enabled (Event based, recommended)", (int)NumAccEnrichEnType.EventBasedEnable);
                AccEnableCombo.Link(settingsHandler["AccEnrichment Enable"]);
                formGen.AddOneLineItem(AccEnableCombo, "Enable acceleration enrichment");

                LinkedComboBox AccSourceCombo = new LinkedComboBox();
                AccSourceCombo.AddOption("Mechanical TPS/E-Throttle Pedal", (int)NumAccEnrichSource.SOURCE_TPS);
                AccSourceCombo.AddOption("E-Throttle", (int)NumAccEnrichSource.SOURCE_ETHROTTLE);
                AccSourceCombo.AddOption("E-Throttle Target", (int)NumAccEnrichSource.SOURCE_ETHROTTLE_TARGET);
                AccSourceCombo.AddOption("MAP", (int)NumAccEnrichSource.SOURCE_MAP);
                AccSourceCombo.Link(settingsHandler["AccEnrichment Source"]);
                formGen.AddOneLineItem(AccSourceCombo, "Acceleration source");

                LinkedNumericTextBox HoldTimeText = new LinkedNumericTextBox();
                HoldTimeText.Link(settingsHandler["AccEnrichment HoldTime"]);
                // Group 11 holds the seconds-based hold and decay times, shown only for time-based
                // enrichment.
                formGen.AddOneLineItem(HoldTimeText, "Hold time", "seconds", 11);

                LinkedNumericTextBox DecayTimeText = new LinkedNumericTextBox();
                DecayTimeText.Link(settingsHandler["AccEnrichment DecayTime"]);
                formGen.AddOneLineItem(DecayTimeText, "Decay time", "seconds", 11);

                LinkedNumericTextBox HoldTextEvents = new LinkedNumericTextBox();
                HoldTextEvents.Link(settingsHandler["AccEnrichment Hold Events"]);
                // Group 12 holds the event-count hold and per-event decay rate, shown only for
                // event-based enrichment.
                formGen.AddOneLineItem(HoldTextEvents, "Hold events", "fuel injection events", 12);

                LinkedNumericTextBox DecayRateText = new LinkedNumericTextBox();
                DecayRateText.Link(settingsHandler["AccEnrichment Decay Rate"]);
                formGen.AddOneLineItem(DecayRateText, "Decay rate", "% per fuel injection event", 12);


                LinkedNumericTextBox MinTpsDotText = new LinkedNumericTextBox();
                MinTpsDotText.Link(settingsHandler["AccEnrichment MinTpsDot"]);
                // Group 1 covers this trigger rate, both table group boxes and all three tables;
                // it is shown in either enabled mode.
                formGen.AddOneLineItem(MinTpsDotText, "Min TPS rate", "%/sec (to trigger acc enrichment)", 1);

                formGen.AddGroupBox("Fuel acceleration enrichment table", 1);

                LinkedTableControllerDynamicTable tableCtr = CreateLinkTableHelper("AccEnrichment Table", formGen);
                // Enrichment amount looked up by RPM and TPS rate, given as a percentage of base
                // fuel.
                formGen.AddTableController(tableCtr, "Acceleration fuel table", "% fuel added (of base fuel)", "RPM", "TPS Rate (%/sec)", 1);


                formGen.AddGroupBox("Fuel acceleration enrichment correction", 1);
                LinkedTableControllerDynamicTable tableCtr1 = CreateLinkTableHelper("AccEnrichment CLTCorr Table", formGen);
                formGen.AddTableController(tableCtr1, "Enrichment Correction", "Correction (+/- %)", "X", "Y", 1);

                LinkedTableControllerDynamicTable tableCtr2 = CreateLinkTableHelper("AccEnrichment Corr2 Table", formGen);
                formGen.AddTableController(tableCtr2, "Enrichment Correction 2", "Correction (+/- %)", "X", "Y", 1);

                // Visibility for the enrichment page, skipped while loading for the same reason as
                // on the boost page.
                EventHandler AccVisUpdateEv = (sender, e) =>
                {
                    if (settingsHandler.IsLoading)
                        return;

                    // All three groups start hidden. Example: event-based mode shows groups 1 and
                    // 12, giving hold events, decay rate, trigger rate and the tables; time-based
                    // mode shows 1 and 11 instead.
                    formGen.HideItemGroup(1);
                    formGen.HideItemGroup(11);
                    formGen.HideItemGroup(12);


                    if (AccEnableCombo.Setting.ValueIntNoScaleNativeUnit == (int)NumAccEnrichEnType.Enabled)
                    {
                        formGen.ShowItemGroup(1);
                        formGen.ShowItemGroup(11);
                    }
                    else if (AccEnableCombo.Setting.ValueIntNoScaleNativeUnit == (int)NumAccEnrichEnType.EventBasedEnable)
                    {
                        formGen.ShowItemGroup(1);
                        formGen.ShowItemGroup(12);
                    }



                    // Re-lays out so hidden fields leave no gaps.
                    formGen.ArangeControls();
                };

                // Refreshes when the enable setting is loaded, when the user picks a mode, and
                // once loading completes.
                settingsHandler["AccEnrichment Enable"].SettingLoaded += AccVisUpdateEv;
                AccEnableCombo.SelectedIndexChanged += AccVisUpdateEv;
                settingsHandler.LoadingCompleted += AccVisUpdateEv;

                // Applies the initial visibility when the page is first built.
                AccVisUpdateEv(this, EventArgs.Empty);
            };
        }


        #endregion
    }
}
