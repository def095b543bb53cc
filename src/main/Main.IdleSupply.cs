/*
 * Builds four settings pages of the main form: idle control, idle stepper motor, idle PWM solenoid
 * and ECU supply. Each method creates a SettingsPanelPage, adds it under the given tree node and
 * registers a TabPageHideHandler with the settings or ECU type that decide whether the page is
 * shown. Creating the controls is deferred to the page's CreatePageEvent. Inside that handler an
 * AutoFormGenerator lays out combo boxes, numeric boxes and tables, each bound by name to an entry
 * of settingsHandler, and ArangeControls places them in the order they were added. The idle
 * control page also hides and shows numbered item groups whenever the control mode, after-start
 * mode or secondary PID choice changes, or when loading finishes.
 */
using FenleLin.ECUCom;
using FenleLin.ECUGuiCtrl;
using FenleLin.Helpers;
using Microsoft.VisualBasic;
using System;
using System.Collections.Generic;
using System.Drawing.Printing;
using System.Reflection.Emit;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using System.Xml.Linq;

using CaltaVex;

namespace main
{
    public partial class Main : Form
    {



        


        /// <summary>
        /// Registers the idle control page; its controls are built only when CreatePageEvent fires,
        /// so everything below the handler hookup runs once per page creation, not when this method
        /// is called.
        /// </summary>
        private void AddSettingsPage_IdleSettings(TreeNode treeNodeParent)
        {

            SettingsPanelPage SettingsPage = new SettingsPanelPage("Idle control settings", this, "settings-idle_control-settings", 85);
            SettingsPage.AutoSelectRTTABName = "Idle";
            TreeNode treeNodePage = AddSettingsPage(SettingsPage, treeNodeParent);

            //Hide this page if there are no output pins assigned to idle control
           TabPageHideHandler tabPageHideHandler = new TabPageHideHandler(treeNodeParent, treeNodePage);
            // The page visibility depends on the output pin settings matched against these values;
            // the stepper and PWM pages below use subsets of this same list (102 to 105, and 110
            // and 111).
            tabPageHideHandler.AddSettingDependency(allOutputPinsSettingsList, new int[] { 102, 103, 104, 105, 110, 111, 158, 175, 159, 176 });

            // Further dependencies on the ignition idle lock and DBW settings are registered on
            // the same handler, each with its own matching value.
            tabPageHideHandler.AddSettingDependency(settingsHandler["Ign Idlelock Enable"], new int[] { 2 });
            tabPageHideHandler.AddSettingDependency(settingsHandler["DBW Enable"], new int[] { 1 });
            

            //Add the settings when the page is created
            SettingsPage.CreatePageEvent += delegate (object pageSender, EventArgs pageArgs)
            {
                // A fresh generator per page creation; all controls declared below are locals
                // captured by the formUpdateEvent closure, so they stay reachable as long as that
                // handler is subscribed.
                AutoFormGenerator AutoFormGen = new AutoFormGenerator(SettingsPage);
                AutoFormGen.AddGroupBox("Idle control");

                // The stored setting values are not in list order: dual mode stores 3 and test
                // mode stores 2. formUpdateEvent tests these stored values, not the combo index,
                // so adding an option means picking an unused value and handling it there.
                LinkedComboBox ControlModeCombo = new LinkedComboBox();
                ControlModeCombo.AddOption("Open loop", 0);
                ControlModeCombo.AddOption("Closed loop, single mode (air or ignition)", 1);
                ControlModeCombo.AddOption("Closed loop, dual mode (air AND ignition)", 3);
                ControlModeCombo.AddOption("Test mode", 2);
                // Link binds the combo to the named setting, and formUpdateEvent later reads the
                // value back through ControlModeCombo.Setting.
                ControlModeCombo.Link(settingsHandler["Idle ClosedLoop Enable"]);
                // Added without a group number, so the mode selector stays visible whatever mode
                // is chosen.
                AutoFormGen.AddOneLineItem(ControlModeCombo, "Control");



                LinkedNumericTextBox PercentageEdit19 = new LinkedNumericTextBox();
                PercentageEdit19.Link(settingsHandler["Idle Stepper DutyTest"]);
                // Group 1 is shown only in test mode (stored value 2), so the test duty field
                // appears only in that mode.
                AutoFormGen.AddOneLineItem(PercentageEdit19, "Idle Stepper DutyTest", "%",1);



                LinkedComboBox ComboAfterstartMode = new LinkedComboBox();
                ComboAfterstartMode.AddOption("Fixed values", 0);
                ComboAfterstartMode.AddOption("Table", 1);
                ComboAfterstartMode.Link(settingsHandler["Idle Afterstart Duty"]);
                // Group 2 covers items shown in open loop and both closed loop modes and hidden in
                // test mode.
                AutoFormGen.AddOneLineItem(ComboAfterstartMode, "After start duty mode","",2);

                LinkedNumericTextBox PercentageEdit12 = new LinkedNumericTextBox();
                PercentageEdit12.Link(settingsHandler["Idle Crank Duty"]);
                // Group 21 holds the fixed after-start values; formUpdateEvent shows it only when
                // the after-start mode stores 0 and the control mode is 0, 1 or 3.
                AutoFormGen.AddOneLineItem(PercentageEdit12, "Idle Crank Duty", "%",21);

             
                LinkedNumericTextBox TimeEdit10 = new LinkedNumericTextBox();
                TimeEdit10.Link(settingsHandler["Idle Afterstart Hold Time"]);
                AutoFormGen.AddOneLineItem(TimeEdit10, "Idle Afterstart Hold Time", "s",21);

                
                // Group 22 is the table alternative to group 21; exactly one of the two is shown
                // outside test mode, picked by ComboAfterstartMode.
                LinkedTableControllerDynamicTable GenericPage23Table1 = CreateLinkTableHelper("Afterstart IdleDutyTable", AutoFormGen);
                AutoFormGen.AddTableController(GenericPage23Table1, "After start idle duty", "(idle duty %)", "X", "Y",22);


                LinkedTableControllerDynamicTable GenericPage3Table1 = CreateLinkTableHelper("Idle OpenloopDutyTable", AutoFormGen);
                // The open loop duty table sits in group 2, so it stays visible in the closed loop
                // modes as well and is hidden only in test mode.
                AutoFormGen.AddTableController(GenericPage3Table1, "Open loop idle duty", "(idle duty %)", "X", "Y",2);



                LinkedNumericTextBox PercentageEdit8 = new LinkedNumericTextBox();
                PercentageEdit8.Link(settingsHandler["Idle AC Duty Up"]);
                AutoFormGen.AddOneLineItem(PercentageEdit8, "AC Idle up", "%",2);

                LinkedNumericTextBox PercentageEdit9 = new LinkedNumericTextBox();
                PercentageEdit9.Link(settingsHandler["Idle Clutch Duty Up"]);
                AutoFormGen.AddOneLineItem(PercentageEdit9, "Clutch Idle up", "%",2);

                LinkedNumericTextBox PercentageEdit11 = new LinkedNumericTextBox();
                PercentageEdit11.Link(settingsHandler["Idle RadFan Duty Up"]);
                AutoFormGen.AddOneLineItem(PercentageEdit11, "Radiator Fan Idle up", "%",2);

                LinkedNumericTextBox UnitPressureEdit2 = new LinkedNumericTextBox();
                UnitPressureEdit2.Link(settingsHandler["Idle CloseAboveMap"]);
                // Group 222 is shown only when the control mode is not test mode and DBW Enable
                // stores 0. The unit label comes from Units.PressureUnit(), so it follows the unit
                // selection in effect when the page is created.
                AutoFormGen.AddOneLineItem(UnitPressureEdit2, "Close Above MAP", Units.PressureUnit(), 222);

                // The group box itself carries group 3, so hiding group 3 hides the heading
                // together with its fields.
                AutoFormGen.AddGroupBox("Closed loop", 3);

                LinkedNumericTextBox IntegerEdit9 = new LinkedNumericTextBox();
                IntegerEdit9.Link(settingsHandler["Idle closedloop deadband"]);
                AutoFormGen.AddOneLineItem(IntegerEdit9, "Control deadband", "RPM",3);
                
                LinkedNumericTextBox IntegerEdit10 = new LinkedNumericTextBox();
                IntegerEdit10.Link(settingsHandler["Idle closedloop disable RPM"]);
                // The unit label says this RPM is read as an offset above the idle target.
                AutoFormGen.AddOneLineItem(IntegerEdit10, "Disable over RPM", "target + RPM",3);
                
                LinkedNumericTextBox PercentageEdit17 = new LinkedNumericTextBox();
                PercentageEdit17.Link(settingsHandler["Idle closedloop disable TPS"]);
                AutoFormGen.AddOneLineItem(PercentageEdit17, "Disable over TPS", "%",3);
                
                LinkedNumericTextBox UnitSpeedEdit1 = new LinkedNumericTextBox();
                UnitSpeedEdit1.Link(settingsHandler["Idle closedloop Disable Spd"]);
                AutoFormGen.AddOneLineItem(UnitSpeedEdit1, "Disable over speed", Units.SpeedUnit(), 3);
                
                LinkedNumericTextBox TimeEdit8 = new LinkedNumericTextBox();
                TimeEdit8.Link(settingsHandler["Idle closedloop Act Delay"]);
                AutoFormGen.AddOneLineItem(TimeEdit8, "Activation delay", "sec",3);

                AutoFormGen.AddGroupBox("Closed loop conditions", 3);

                LinkedNumericTextBox UnitTemperatureEdit1 = new LinkedNumericTextBox();
                UnitTemperatureEdit1.Link(settingsHandler["Idle closedloop Min CLT"]);
                AutoFormGen.AddOneLineItem(UnitTemperatureEdit1, "Min CLT", Units.TemperatureUnit(),3);

                
                LinkedNumericTextBox TimeEdit9 = new LinkedNumericTextBox();
                TimeEdit9.Link(settingsHandler["Idle closedloop Min Runtime"]);
                AutoFormGen.AddOneLineItem(TimeEdit9, "Min Runtime", "sec",3);

                AutoFormGen.AddGroupBox("Closed loop ramp down", 3);

                LinkedNumericTextBox TimeEdit7 = new LinkedNumericTextBox();
                TimeEdit7.Link(settingsHandler["Idle closedloop Ramp Time"]);
                AutoFormGen.AddOneLineItem(TimeEdit7, "Ramp down time", "sec",3);
                

                AutoFormGen.AddGroupBox("Closed loop PID", 3);

                LinkedNumericTextBox GainPercentagePer100RPM1 = new LinkedNumericTextBox();
                GainPercentagePer100RPM1.Link(settingsHandler["Idle closedloop P Gain"]);
                AutoFormGen.AddOneLineItem(GainPercentagePer100RPM1, "P Gain", "%/100rpm",3);

                LinkedNumericTextBox GainPercentagePer100RPM2 = new LinkedNumericTextBox();
                GainPercentagePer100RPM2.Link(settingsHandler["Idle closedloop I Gain"]);
                AutoFormGen.AddOneLineItem(GainPercentagePer100RPM2, "I Gain", "%/100rpm/sec",3);

                LinkedNumericTextBox GainPercentagePer100RPM3 = new LinkedNumericTextBox();
                GainPercentagePer100RPM3.Link(settingsHandler["Idle closedloop D Gain"]);
                AutoFormGen.AddOneLineItem(GainPercentagePer100RPM3, "D Gain", "%/100rpm/sec",3);

                AutoFormGen.AddGroupBox("Closed loop control range", 3);

                // Decides whether the min and max PID range below are absolute positions or
                // offsets from the open loop position.
                LinkedComboBox ComboClosedLoopRangeMode= new LinkedComboBox();
                ComboClosedLoopRangeMode.AddOption("Absolute position", 0);
                ComboClosedLoopRangeMode.AddOption("Relative to open loop position", 1);
                ComboClosedLoopRangeMode.Link(settingsHandler["Idle closedloop Range Mode"]);
                AutoFormGen.AddOneLineItem(ComboClosedLoopRangeMode, "Range mode","",3);
                
                LinkedNumericTextBox PercentageEdit18 = new LinkedNumericTextBox();
                PercentageEdit18.Link(settingsHandler["Idle closedloop Min Pos"]);
                AutoFormGen.AddOneLineItem(PercentageEdit18, "Min PID Range", "%",3);
                
                LinkedNumericTextBox PercentageEdit22 = new LinkedNumericTextBox();
                PercentageEdit22.Link(settingsHandler["Idle closedloop Max Pos"]);
                AutoFormGen.AddOneLineItem(PercentageEdit22, "Max PID Range", "%",3);


                //SLOW AIR SETTINGS
                AutoFormGen.AddGroupBox("Closed loop PID, slow air follow",4);

                // The slow air group box uses group 4, which is shown only in dual mode (stored
                // value 3).
                LinkedComboBox EnableSecondaryPID_LinkedCombo = new LinkedComboBox();
                EnableSecondaryPID_LinkedCombo.AddOption("Disabled (fixed air flow)", 0);
                EnableSecondaryPID_LinkedCombo.AddOption("Enabled (corrects air flow)", 1);
                EnableSecondaryPID_LinkedCombo.Link(settingsHandler["Idle closedloop Enable Slow PID"]);
                AutoFormGen.AddOneLineItem(EnableSecondaryPID_LinkedCombo, "Secondary Air PID control", "", 4);


                LinkedNumericTextBox GainPercentagePer100RPM4 = new LinkedNumericTextBox();
                GainPercentagePer100RPM4.Link(settingsHandler["Idle closedloop P Slow Gain"]);
                // Group 44 gains need both dual mode and a non-zero secondary PID selection; the
                // group box alone shows when the selection is 0.
                AutoFormGen.AddOneLineItem(GainPercentagePer100RPM4, "P Gain", "%/%", 44);

                LinkedNumericTextBox GainPercentagePer100RPM5 = new LinkedNumericTextBox();
                GainPercentagePer100RPM5.Link(settingsHandler["Idle closedloop I Slow Gain"]);
                AutoFormGen.AddOneLineItem(GainPercentagePer100RPM5, "I Gain", "%/%/sec", 44);

                //Event that triggers when settings are changed
                EventHandler formUpdateEvent = (object sender, EventArgs e) =>
                {
                    // While settings are loading, values can be partly updated and the handler
                    // would flicker through wrong layouts; LoadingCompleted runs it once more with
                    // the final values.
                    if (settingsHandler.IsLoading) return; //Wait until loading is complete

                    //update all hide/shows
                    AutoFormGen.HideItemGroup(1);
                    AutoFormGen.HideItemGroup(2);

                    AutoFormGen.HideItemGroup(3);
                    AutoFormGen.HideItemGroup(21);
                    AutoFormGen.HideItemGroup(22);
                    AutoFormGen.HideItemGroup(222);


                    // These groups are hidden along with the rest; the show logic below never
                    // shows them.
                    AutoFormGen.HideItemGroup(201);
                    AutoFormGen.HideItemGroup(202);
                    AutoFormGen.HideItemGroup(301);
                    AutoFormGen.HideItemGroup(302);

                    //Slow Air solutions
                    AutoFormGen.HideItemGroup(4);
                    AutoFormGen.HideItemGroup(44);

                    //Control mode
                    if ((ControlModeCombo.Setting.ValueIntNoScaleNativeUnit == 1)| (ControlModeCombo.Setting.ValueIntNoScaleNativeUnit == 3))
                    {
                        // Both closed loop modes (1 and 3) show the open loop items of group 2 as
                        // well as the closed loop items of group 3.
                        AutoFormGen.ShowItemGroup(2);
                        AutoFormGen.ShowItemGroup(3);
                        // DBW Enable is read directly from settingsHandler rather than through a
                        // control on this page, and this handler is not subscribed to it, so a DBW
                        // change shows up here only on the next trigger.
                        if (settingsHandler["DBW Enable"].ValueIntNoScaleNativeUnit == 0) AutoFormGen.ShowItemGroup(222);
                    }
                    else if (ControlModeCombo.Setting.ValueIntNoScaleNativeUnit == 2)
                    {
                        //Test mode
                        AutoFormGen.ShowItemGroup(1);
                    }
                    else
                    {
                        // Reached for open loop (0) and any stored value other than 1, 2 or 3.
                        // Example: mode 0 with DBW 0 shows groups 2 and 222 but not group 3.
                        AutoFormGen.ShowItemGroup(2);
                        if (settingsHandler["DBW Enable"].ValueIntNoScaleNativeUnit == 0)  AutoFormGen.ShowItemGroup(222);
                    }

                    //Secondary PID for slow air
                    if (ControlModeCombo.Setting.ValueIntNoScaleNativeUnit == 3)
                    {
                        // Example: mode 3 with the secondary PID set to 1 shows groups 4 and 44;
                        // with it set to 0 only group 4 shows, hiding the slow gains.
                        AutoFormGen.ShowItemGroup(4);
                        if (EnableSecondaryPID_LinkedCombo.Setting.ValueIntNoScaleNativeUnit != 0)
                        {
                            AutoFormGen.ShowItemGroup(44);
                        }
                    }


                    //Afterstart stuff in open loop mode
                    if ((ControlModeCombo.Setting.ValueIntNoScaleNativeUnit == 0) | (ControlModeCombo.Setting.ValueIntNoScaleNativeUnit == 1) | (ControlModeCombo.Setting.ValueIntNoScaleNativeUnit == 3))
                    {
                        // Mode 2 is left out of the surrounding condition, so in test mode neither
                        // after-start group is shown. Otherwise after-start mode 0 shows group 21
                        // and any other value shows group 22.
                        if (ComboAfterstartMode.Setting.ValueIntNoScaleNativeUnit == 0) AutoFormGen.ShowItemGroup(21);
                        else AutoFormGen.ShowItemGroup(22);
                    }

                    // After visibility changes the remaining controls must be laid out again;
                    // without this call, hidden items would leave gaps in the form.
                    AutoFormGen.ArangeControls(); //re-arange controls after hide/shows
                };


                //This call links the event to the variables for triggering when values are loaded
                settingsHandler["Idle ClosedLoop Enable"].SettingLoaded += formUpdateEvent; //Alternative way of linking
                ControlModeCombo.SelectedIndexChanged += formUpdateEvent;

                ComboAfterstartMode.Setting.SettingLoaded += formUpdateEvent;
                ComboAfterstartMode.SelectedIndexChanged += formUpdateEvent;
                
                EnableSecondaryPID_LinkedCombo.Setting.SettingLoaded += formUpdateEvent;
                EnableSecondaryPID_LinkedCombo.SelectedIndexChanged += formUpdateEvent;

                // Runs the handler once all settings have loaded, covering the updates skipped by
                // the IsLoading guard.
                settingsHandler.LoadingCompleted += formUpdateEvent; //Special event that triggers after all settings are loaded

                // Handlers are attached before this first call, so the page opens with visibility
                // matching the values already present, without waiting for an event.
                formUpdateEvent.Invoke(this, EventArgs.Empty); //Apply the initial visibility
            };

        }

        /// <summary>
        /// Registers the stepper motor page, shown according to the first four values of the idle
        /// control page's pin list.
        /// </summary>
        private void AddSettingsPage_IdleStepperSettings(TreeNode treeNodeParent)
        {


            //Create a instance of the page object. 
            //This controls the behavior of the settings page and where increases/decreases the treenode level.
            SettingsPanelPage SettingsPage = new SettingsPanelPage("Idle stepper motor",this,"",86);
            SettingsPage.AutoSelectRTTABName = "Idle";
            TreeNode treeNodePage = AddSettingsPage(SettingsPage, treeNodeParent);

            //Hide this page if there are no output pins assigned to idle control
           TabPageHideHandler tabPageHideHandler = new TabPageHideHandler(treeNodeParent, treeNodePage);
            tabPageHideHandler.AddSettingDependency(allOutputPinsSettingsList, new int[] { 102, 103, 104, 105 });

          

            //Add the settings when the page is created
            SettingsPage.CreatePageEvent += delegate (object sender, EventArgs e)
            {
                AutoFormGenerator AutoFormGen = new AutoFormGenerator(SettingsPage);
                AutoFormGen.AddGroupBox("Idle stepper control");

                // Added without a group number; this page never hides or shows groups, so every
                // control added here stays visible.
                LinkedComboBox StepperModeCombo = new LinkedComboBox();
                StepperModeCombo.AddOption("Disable", 0);
                StepperModeCombo.AddOption("Enable", 1);
                StepperModeCombo.Link(settingsHandler["Idle Stepper Enable"]);
                AutoFormGen.AddOneLineItem(StepperModeCombo , "Idle Stepper Enable");

                LinkedComboBox StepperDirModeCombo = new LinkedComboBox();
                StepperDirModeCombo.AddOption("Normal", 0);
                StepperDirModeCombo.AddOption("Inverted", 1);
                StepperDirModeCombo.Link(settingsHandler["Idle Stepper Invert"]);
                AutoFormGen.AddOneLineItem(StepperDirModeCombo, "Motor direction");

                LinkedNumericTextBox IntegerEdit57 = new LinkedNumericTextBox();
                IntegerEdit57.Link(settingsHandler["Idle Stepper Range"]);
                // Group 100 is never shown or hidden in this file; on this page it only tags the
                // item.
                AutoFormGen.AddOneLineItem(IntegerEdit57, "Idle Stepper Range", "steps",100);

                LinkedNumericTextBox IntegerEdit58 = new LinkedNumericTextBox();
                IntegerEdit58.Link(settingsHandler["Idle Stepper Steptime"]);
                AutoFormGen.AddOneLineItem(IntegerEdit58, "Idle Stepper Steptime", "ms (per step)",100);



                // Needed once after all items are added so their vertical positions follow the
                // order in which they were added.
                AutoFormGen.ArangeControls(); //This asserts there the Y location of the controls is correct in the same order as they are added

            };

        }

        /// <summary>
        /// Registers the PWM solenoid page, whose visibility depends on the output pin settings
        /// matched against 110 and 111.
        /// </summary>
        private void AddSettingsPage_IdlePWMSettings(TreeNode treeNodeParent)
        {

            //Create a instance of the page object. 
            //This controls the behavior of the settings page and where increases/decreases the treenode level.
            SettingsPanelPage SettingsPage = new SettingsPanelPage("Idle PWM solenoid", this, "output_functions-idle-pwm-solenoid", 87);
            SettingsPage.AutoSelectRTTABName = "Idle";
            TreeNode treeNodePage = AddSettingsPage(SettingsPage, treeNodeParent);

            //Hide this page if there are no output pins assigned to idle control
            TabPageHideHandler tabPageHideHandler = new TabPageHideHandler(treeNodeParent, treeNodePage);
            tabPageHideHandler.AddSettingDependency(allOutputPinsSettingsList, new int[] { 110, 111 });



            //Add the settings when the page is created
            SettingsPage.CreatePageEvent += delegate (object sender, EventArgs e)
            {
                AutoFormGenerator AutoFormGen = new AutoFormGenerator(SettingsPage);
                AutoFormGen.AddGroupBox("Idle control valve (PWM)");


                LinkedNumericTextBox IntegerEdit101 = new LinkedNumericTextBox();
                IntegerEdit101.Link(settingsHandler["Idle PWM Freq"]);
                // Tagged with group 200, which nothing on this page shows or hides.
                AutoFormGen.AddOneLineItem(IntegerEdit101, "PWM frequency", "Hz",200);

                AutoFormGen.ArangeControls(); //This asserts there the Y location of the controls is correct in the same order as they are added
            };

        }


        /// <summary>
        /// Registers the ECU supply page, whose visibility depends on the ECU type reported by
        /// settingsHandler rather than on pin settings.
        /// </summary>
        private void AddSettingsPage_SupplySettings(TreeNode treeNodeParent)
        {
            SettingsPanelPage SettingsPage = new SettingsPanelPage("ECU Supply", this, "output_functions-idle-pwm-solenoid", 87);
            TreeNode treeNodePage = AddSettingsPage(SettingsPage, treeNodeParent);

            //Hide this page for Gen1 based ECU's
            TabPageHideHandler tabPageHideHandler = new TabPageHideHandler(treeNodeParent, treeNodePage);
            // Ties page visibility to the GEN2_RACE ECU type; this page has no setting
            // dependencies.
            tabPageHideHandler.AddVersionDependency(settingsHandler, ECUSettingsHandler.ECUTypes.GEN2_RACE);


            //Add the settings when the page is created
            SettingsPage.CreatePageEvent += delegate (object sender, EventArgs e)
            {
                AutoFormGenerator AutoFormGen = new AutoFormGenerator(SettingsPage);
                AutoFormGen.AddGroupBox("ECU Supply Settings");


                //Secondary 12V Supply function
                LinkedComboBox Input12VSupply2FunctionCombo = new LinkedComboBox();
                Input12VSupply2FunctionCombo.AddOption("Not used", 0);
                Input12VSupply2FunctionCombo.AddOption("Ignition Key 12V Supply (power hold)", 1);
                Input12VSupply2FunctionCombo.AddOption("Constant 12V Supply", 2);
                Input12VSupply2FunctionCombo.Link(settingsHandler["12V2 Function"]);
                AutoFormGen.AddOneLineItem(Input12VSupply2FunctionCombo, "12V 2 Supply Function");


                //Second constant 12V supply 
                LinkedComboBox Input12VSupply3FunctionCombo = new LinkedComboBox();
                Input12VSupply3FunctionCombo.AddOption("Not used", 0);
                Input12VSupply3FunctionCombo.AddOption("Constant 12V Supply", 1);
                // Both supply combos are independent; no handler on this page reacts to their
                // values, so choosing an option only writes the linked setting.
                Input12VSupply3FunctionCombo.Link(settingsHandler["12V3 Function"]);
                AutoFormGen.AddOneLineItem(Input12VSupply3FunctionCombo, "12V 3 Supply Function");


                AutoFormGen.ArangeControls(); //This asserts there the Y location of the controls is correct in the same order as they are added
            };
        }


    }
}
