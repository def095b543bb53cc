using System;
using System.Drawing;
using System.Windows.Forms;
using FenleLin.ECUCom;
using FenleLin.ECUGuiCtrl;
using CaltaVex;
using FenleLin.Helpers;

namespace main
{
    public partial class Main : Form
    {

/// <summary>
/// Adds the settings page for starter motor control functions to the settings tab.
/// This page will provide the user interface for configuring and controlling the starter motor, according to the available settings.
/// </summary>
private void AddSettingsPage_StarterCtrlSettings(TreeNode treeNodeParent)
{
    //The settings page is created with a title, the parent form, a help topic name and a group index.
    SettingsPanelPage SettingsPage = new SettingsPanelPage("Starter motor control", this, "output_functions-starter_motor_control", 84);
    //The settings page is added to the settings tree, and a visibility handler is attached to it.
    TreeNode settingsTreeNode = AddSettingsPage(SettingsPage, treeNodeParent);
    // Whether the tree node shows is driven by the output pin assignments registered below, not by
    // the starter settings on this page.
    TabPageHideHandler visibilityHandler = new TabPageHideHandler(treeNodeParent, settingsTreeNode);
    //The visibility handler is configured to check the settings related to the output pins associated with the starter motor control.
    visibilityHandler.AddSettingDependency(allOutputPinsSettingsList, new int[] { (int)ECUSetting.OutputPinIndex.StarterCtrl });

    //This event is triggered when the settings page is created.
    SettingsPage.CreatePageEvent += (a, b) =>
    {
        //An automatic form generator is created for this settings page.
        AutoFormGenerator formGen = new AutoFormGenerator(SettingsPage);
        //A group box is added to the form generator, titled "Starter motor control".
        formGen.AddGroupBox("Starter motor control");

        //A combo box is created and linked to the "StarterCtrl Mode" setting, allowing the user to choose between manual and auto start control.
        LinkedComboBox StarterModeCombo = new LinkedComboBox();
        // The second argument of each option is the raw value stored in the setting, and the
        // visibility handler below compares against these raw values, so changing the numbers here
        // also changes which fields get hidden.
        StarterModeCombo.AddOption("Manual starter control", 0);
        StarterModeCombo.AddOption("Auto engine start button", 1);
        StarterModeCombo.Link(settingsHandler["StarterCtrl Mode"]);

        //A label is added next to the combo box, displaying the name of the starter mode setting.
        formGen.AddOneLineItem(StarterModeCombo, "Control mode");

        //A combo box is created and linked to the "StarterCtrl Interlock" setting, allowing the user to select an interlock input for the starter.
        LinkedComboBox interlockCombo = new LinkedComboBox();
        // Values 0 to 3 are the raw interlock codes; their order in the list sets only the display
        // order, while the value ties each label to its code.
        interlockCombo.AddOption("None", 0);
        interlockCombo.AddOption("Brake input", 1);
        interlockCombo.AddOption("Clutch input", 2);
        interlockCombo.AddOption("Neutral switch input", 3);
        interlockCombo.Link(settingsHandler["StarterCtrl Interlock"]);

        //A label is added next to the combo box, displaying the name of the interlock setting.
        formGen.AddOneLineItem(interlockCombo, "Safety input");

        //A linked numeric text box is created and linked to the "StarterCtrl MaxRPM" setting, allowing the user to set a maximum RPM limit for the starter.
        LinkedNumericTextBox maxRPMText = new LinkedNumericTextBox();
        // Nothing is passed for units here, so the box shows whatever scaling the linked setting
        // provides.
        maxRPMText.Link(settingsHandler["StarterCtrl MaxRPM"]);

        //A label is added next to the text box, displaying the name of the max RPM setting and its unit.
        formGen.AddOneLineItem(maxRPMText, "Stop over RPM", "rpm");

        //A linked numeric text box is created and linked to the "StarterCtrl Timeout" setting, allowing the user to set a timeout for the starter.
        LinkedNumericTextBox timeoutText = new LinkedNumericTextBox();
        timeoutText.Link(settingsHandler["StarterCtrl Timeout"]);

        //A label is added next to the text box, displaying the name of the timeout setting and its unit, placed in item group 1.
        formGen.AddOneLineItem(timeoutText, "Duration", "sec", 1);

        //Another group box is added to the form generator, titled "Starter test".
        formGen.AddGroupBox("Starter test");

        //A button is created and titled "Test starter", allowing the user to test the starter functionality.
        FormGenButton testBtn = new FormGenButton();
        // The caption, the width of 140 and the transparent background are set before the button
        // goes to the form generator, so the layout pass sizes the row from these values.
        testBtn.BackColor = Color.Transparent;
        testBtn.Text = "Test starter";
        testBtn.Width = 140;
        formGen.AddOneLineItem(testBtn, "Test starter");

        //The button has two event handlers: one for mouse down and one for mouse up.
        testBtn.MouseDown += (s, e) =>
        {
            //When the button is pressed, the command send timer is started and the message counter is set.
            startCmdSendTimer.Enabled = true;
            // Arms the message counter each time the button goes down; the counter is not read in
            // this method, so what the value 100 governs lies with whoever handles
            // startCmdSendTimer ticks.
            starterMsgCount = 100;
        };
        // Only MouseUp ends the test; there is no MouseLeave or focus-loss handler here, so the
        // timer keeps running until the mouse button is released over this control.
        testBtn.MouseUp += (s, e) =>
        {
            //When the button is released, the timer is stopped and a command is sent to the ECU.
            startCmdSendTimer.Enabled = false;
            // Releasing the button stops the repeat timer first and then queues one command, so
            // the last message the ECU receives from this button is always this one with both
            // arguments zero, never a leftover timed send.
            AddGeneralECUCommand(4072, 0, 0);
        };

        //This handler updates the visibility of the fields according to the starter mode.
        EventHandler handler = (sender, e) =>
        {
            //Whenever the settings are loaded, or when the selected index of the combo box changes, the handler checks if the settings handler is still in the process of loading.
            if (settingsHandler.IsLoading)
                return;
            //If not, the handler checks the value of the starter mode setting, and shows or hides the fields according to the setting.
            //If the setting is zero, the fields are hidden, otherwise they are shown.
            //Then, the handler calls the arrange controls method of the form generator, which adjusts the size and position of the controls on the form.
            if (StarterModeCombo.Setting.ValueIntNoScaleNativeUnit == 0)
            {
                // Group 1 holds only the Duration field, so with mode 0 (manual control) the
                // timeout is hidden while the control mode, safety input and RPM limit stay
                // visible.
                formGen.HideItemGroup(1);
            }
            else
            {
                formGen.ShowItemGroup(1);
            }
            // Hiding or showing a group does not move the other rows; this pass closes or reopens
            // the gap, so it runs after every visibility change.
            formGen.ArangeControls();
        };
        // Three triggers are needed: the setting being loaded on its own, the user picking a mode,
        // and the end of a full settings load. The IsLoading guard makes the calls made during a
        // bulk load do nothing, and the LoadingCompleted call then applies the final value once.
        StarterModeCombo.Setting.SettingLoaded += handler;
        StarterModeCombo.SelectedIndexChanged += handler;
        // This subscribes to a form-level event from inside the page lambda, so it runs each time
        // the page is created and adds another handler each time.
        settingsHandler.LoadingCompleted += handler;

        //This method is called to finish the layout of the controls on the form.
        formGen.ArangeControls();
        //This method is called to invoke the event handler once, to update the visibility of the fields according to the current settings.
        handler(this, EventArgs.Empty);
    };
}

    
        /// <summary>
        /// Adds the settings page for alternator voltage control functions to the settings tab.
        /// This page will provide the user interface for configuring and controlling the alternator voltage, according to the available settings.
        /// </summary>
        private void AddSettingsPage_AlternatorCtrlSettings(TreeNode treeNodeParent)
        {
            //The settings page is created with a title, the parent form, a help topic name and a group index.
            SettingsPanelPage SettingsPage = new SettingsPanelPage("Alternator control", this, "output_functions-alternator_control", 84);
            //The settings page is added to the settings tree, and a visibility handler is attached to it.
            TreeNode settingsTreeNode = AddSettingsPage(SettingsPage, treeNodeParent);
            // The alternator page has no handler for changing field visibility, so every field
            // always shows once the page exists, and only the tree node is shown or hidden.
            TabPageHideHandler visibilityHandler = new TabPageHideHandler(treeNodeParent, settingsTreeNode);
            //The visibility handler is configured to check the settings related to the output pins associated with the alternator voltage control.
            visibilityHandler.AddSettingDependency(allOutputPinsSettingsList, new int[] { (int)ECUSetting.OutputPinIndex.AltCtrl });

            //This event is triggered when the settings page is created.
            SettingsPage.CreatePageEvent += (a, b) =>
            {
                //An automatic form generator is created for this settings page.
                AutoFormGenerator formGen = new AutoFormGenerator(SettingsPage);
                //A group box is added to the form generator, titled "Alternator Voltage Control".
                formGen.AddGroupBox("Alternator Voltage Control");

                //A combo box is created and linked to the "AltCtrl Enable" setting, allowing the user to enable or disable voltage control.
                LinkedComboBox enableCombo = new LinkedComboBox();
                // 0 is disabled and 1 is enabled; the other fields stay editable whatever this
                // setting holds.
                enableCombo.AddOption("Disabled", 0);
                enableCombo.AddOption("Enabled", 1);
                enableCombo.Link(settingsHandler["AltCtrl Enable"]);

                //A label is added next to the combo box, displaying the name of the enable setting.
                formGen.AddOneLineItem(enableCombo, "Voltage control");

                //A combo box is created and linked to the "AltCtrl Invert" setting, allowing the user to set the output type of the voltage control.
                LinkedComboBox invertCombo = new LinkedComboBox();
                // The label tells the user how the raw value maps to duty polarity; the value 0 or
                // 1 is what gets stored.
                invertCombo.AddOption("Normal, high duty = high power", 0);
                invertCombo.AddOption("Inverted, low duty = high power", 1);
                invertCombo.Link(settingsHandler["AltCtrl Invert"]);

                //A label is added next to the combo box, displaying the name of the invert setting.
                formGen.AddOneLineItem(invertCombo, "Output type");

                //A linked numeric text box is created and linked to the "AltCtrl TargetVoltage" setting, allowing the user to set a target voltage for the voltage control.
                LinkedNumericTextBox targetVoltageText = new LinkedNumericTextBox();
                // The "V" is only a display label; any scaling is left to the linked setting.
                targetVoltageText.Link(settingsHandler["AltCtrl TargetVoltage"]);

                //A label is added next to the text box, displaying the name of the target voltage setting and its unit.
                formGen.AddOneLineItem(targetVoltageText, "Target voltage", "V");

                //A linked numeric text box is created and linked to the "AltCtrl Freq" setting, allowing the user to set a frequency for the voltage control.
                LinkedNumericTextBox freqText = new LinkedNumericTextBox();
                freqText.Link(settingsHandler["AltCtrl Freq"]);

                //A label is added next to the text box, displaying the name of the frequency setting and its unit.
                formGen.AddOneLineItem(freqText, "PWM frequency", "Hz");

                //A linked numeric text box is created and linked to the "AltCtrl MinDuty" setting, allowing the user to set a minimum duty for the voltage control.
                LinkedNumericTextBox minDutyText = new LinkedNumericTextBox();
                // The min and max duty are separate settings, and nothing on this page checks that
                // the minimum stays at or below the maximum.
                minDutyText.Link(settingsHandler["AltCtrl MinDuty"]);

                //A label is added next to the text box, displaying the name of the min duty setting and its unit.
                formGen.AddOneLineItem(minDutyText, "Min control duty", "%");

                //A linked numeric text box is created and linked to the "AltCtrl MaxDuty" setting, allowing the user to set a maximum duty for the voltage control.
                LinkedNumericTextBox maxDutyText = new LinkedNumericTextBox();
                maxDutyText.Link(settingsHandler["AltCtrl MaxDuty"]);

                //A label is added next to the text box, displaying the name of the max duty setting and its unit.
                formGen.AddOneLineItem(maxDutyText, "Max control duty", "%");

                //A linked numeric text box is created and linked to the "AltCtrl P Gain" setting, allowing the user to set a proportional gain for the voltage control.
                LinkedNumericTextBox pGainText = new LinkedNumericTextBox();
                pGainText.Link(settingsHandler["AltCtrl P Gain"]);

                //A label is added next to the text box, displaying the name of the P gain setting and its unit.
                formGen.AddOneLineItem(pGainText, "P Gain", "%/V");

                //A linked numeric text box is created and linked to the "AltCtrl I Gain" setting, allowing the user to set an integral gain for the voltage control.
                LinkedNumericTextBox iGainText = new LinkedNumericTextBox();
                iGainText.Link(settingsHandler["AltCtrl I Gain"]);

                //A label is added next to the text box, displaying the name of the I gain setting and its unit.
                formGen.AddOneLineItem(iGainText, "I Gain", "%/s/v");

                //This method is called to finish the layout of the controls on the form.
                formGen.ArangeControls();
            };
        }

        /// <summary>
        /// Adds the settings page for transbrake control functions to the settings tab.
        /// This page will provide the user interface for configuring and controlling the transbrake, according to the available settings.
        /// </summary>
        private void AddSettingsPage_BumpCtrlSettings(TreeNode treeNodeParent)
        {
            // Create a settings panel page with the name, the main form, the help topic, and the group index
            SettingsPanelPage SettingsPage = new SettingsPanelPage("Transbrake control", this, "output_functions-transbrake_solenoid", 84);
            // Add the settings page to the tree view and get its corresponding tree node
            TreeNode settingsTreeNode = AddSettingsPage(SettingsPage, treeNodeParent);
            // Create a tab page hide handler to control the visibility of the settings page based on some conditions
            TabPageHideHandler visibilityHandler = new TabPageHideHandler(treeNodeParent, settingsTreeNode);
            // Add a setting dependency to the visibility handler, specifying the output pins settings list and the bump control index
            visibilityHandler.AddSettingDependency(allOutputPinsSettingsList, new int[] { (int)ECUSetting.OutputPinIndex.BumpCtrl });

            // Define what happens when the settings page is created and loaded
            SettingsPage.CreatePageEvent += (a, b) =>
            {
                // Create an auto form generator for the settings page
                AutoFormGenerator formGen = new AutoFormGenerator(SettingsPage);
                // Add a group box with a title for the transbrake control settings
                formGen.AddGroupBox("Transbrake control (via the \"Transbrake hold button\" input)");

                // Create a linked numeric text box for the transbrake maximum speed setting, which will display the current value and allow the user to edit it
                LinkedNumericTextBox maxSpeedText = new LinkedNumericTextBox();
                // Units.SpeedUnit() is called once, while the page is being built, so the label
                // keeps the unit that was current at that moment.
                maxSpeedText.Link(settingsHandler["Transbrake Max Speed"]);
                // Add a one line item to the auto form generator, which will place the numeric text box next to a label and a unit
                formGen.AddOneLineItem(maxSpeedText, "Disable over speed", Units.SpeedUnit());

                // Create a linked numeric text box for the transbrake release delay setting, which will display the current value and allow the user to edit it
                LinkedNumericTextBox releaseDelayText = new LinkedNumericTextBox();
                releaseDelayText.Link(settingsHandler["Transbrake Off Delay"]);
                // Add a one line item to the auto form generator, which will place the numeric text box next to a label and a unit
                formGen.AddOneLineItem(releaseDelayText, "Release delay", "sec");

                // Create a linked combo box for the transbrake hold control setting, which will display the current value and allow the user to select from a list of options
                LinkedComboBox holdControlCombo = new LinkedComboBox();
                // Raw 0 means the output follows the hold button input, and raw 1 ignores the
                // button and holds the output on.
                holdControlCombo.AddOption("Use the \"Transbrake hold button\" input", 0);
                holdControlCombo.AddOption("Transbrake output always on (external button)", 1);
                holdControlCombo.Link(settingsHandler["Transbrake IgnoreButton"]);
                // Add a one line item to the auto form generator, which will place the combo box next to a label
                formGen.AddOneLineItem(holdControlCombo, "Hold control");

                // Add another group box with a title for the transbrake bump/creep settings
                formGen.AddGroupBox("Transbrake bump/creep (via the \"Transbrake bump/creep button\" input)");

                // Create another linked combo box for the transbrake bump/creep mode setting, which will display the current value and allow the user to select from a list of options
                LinkedComboBox BumpModeCombo = new LinkedComboBox();
                // The handler below hides group 11 only when the raw value is 1 (Creep), so a
                // stored value other than 0 or 1 shows the step fields as it would for Bump.
                BumpModeCombo.AddOption("Bump (one step per button press)", 0);
                BumpModeCombo.AddOption("Creep (moves while the button is pressed)", 1);
                BumpModeCombo.Link(settingsHandler["Bump Mode"]);
                // Add a one line item to the auto form generator, which will place the combo box next to a label
                formGen.AddOneLineItem(BumpModeCombo, "Bump/Creep Mode");

                // Create a linked numeric text box for the transbrake frequency setting, which will display the current value and allow the user to edit it
                LinkedNumericTextBox freqText = new LinkedNumericTextBox();
                // Frequency and stage duty are given no item group, so they stay visible in both
                // bump and creep modes.
                freqText.Link(settingsHandler["Bump Freq"]);
                // Add a one line item to the auto form generator, which will place the numeric text box next to a label and a unit
                formGen.AddOneLineItem(freqText, "Solenoid frequency", "Hz");

                // Create another linked numeric text box for the transbrake stage duty setting, which will display the current value and allow the user to edit it
                LinkedNumericTextBox stageDutyText = new LinkedNumericTextBox();
                // "Stage" is shown for the setting named BigStep, and "Correction step" further
                // down for SmallStep.
                stageDutyText.Link(settingsHandler["Bump BigStep Duty"]);
                // Add a one line item to the auto form generator, which will place the numeric text box next to a label and a unit
                formGen.AddOneLineItem(stageDutyText, "Stage duty", "%");

                // Create another linked numeric text box for the transbrake stage time setting, which will display the current value and allow the user to edit it
                LinkedNumericTextBox stageTimeText = new LinkedNumericTextBox();
                // Group 11 in this page's generator groups the step timing and duty fields; the
                // number is local to this formGen and is not the same group 11 as the one on the
                // pattern generator page.
                stageTimeText.Link(settingsHandler["Bump BigStep Time"]);
                // Add a one line item to the auto form generator, which will place the numeric text box next to a label and a unit, in item group 11
                formGen.AddOneLineItem(stageTimeText, "Stage time", "sec", 11, new Control[] { });

                // Create another linked numeric text box for the transbrake correction step duty setting, which will display the current value and allow the user to edit it
                LinkedNumericTextBox correctionStepDutyText = new LinkedNumericTextBox();
                // The empty Control array adds no extra controls to the row; what it changes
                // compared with the shorter overload lies inside AddOneLineItem.
                correctionStepDutyText.Link(settingsHandler["Bump SmallStep Duty"]);
                // Add a one line item to the auto form generator, which will place the numeric text box next to a label and a unit, in item group 11
                formGen.AddOneLineItem(correctionStepDutyText, "Correction step duty", "%", 11, new Control[] { });

                // Create another linked numeric text box for the transbrake correction step time setting, which will display the current value and allow the user to edit it
                LinkedNumericTextBox correctionStepTimeText = new LinkedNumericTextBox();
                // This is the last field in group 11; any field added to group 11 after it is
                // hidden together with it in creep mode.
                correctionStepTimeText.Link(settingsHandler["Bump SmallStep Time"]);
                // Add a one line item to the auto form generator, which will place the numeric text box next to a label and a unit, in item group 11
                formGen.AddOneLineItem(correctionStepTimeText, "Correction step time", "sec", 11, new Control[] { });

                // Define what happens when the transbrake bump/creep mode setting is loaded or changed
                System.EventHandler handler = (sender, e) =>
                {
                    // Check if the settings handler is still loading, and if so, do nothing
                    if (settingsHandler.IsLoading)
                        return;
                    // Check the value of the transbrake bump/creep mode setting
                    if (BumpModeCombo.Setting.ValueIntNoScaleNativeUnit == 1)
                    {
                        // Hide the item group with the stage time and correction step controls
                        formGen.HideItemGroup(11);
                    }
                    else
                    {
                        // Show the item group with the stage time and correction step controls
                        formGen.ShowItemGroup(11);
                    }
                    // Rearrange the controls inside the auto form generator, according to the new visibility
                    formGen.ArangeControls();
                };

                // Attach the event handler to the transbrake bump/creep mode setting, so that it is called when the setting is loaded or changed
                BumpModeCombo.Setting.SettingLoaded += handler;
                // The same handler is attached to the loaded, changed and load-completed events,
                // as on the starter page, and the IsLoading guard turns the calls made during a
                // bulk load into no-ops.
                BumpModeCombo.SelectedIndexChanged += handler;
                // Attach the event handler to the settings handler, so that it is called when the loading of the settings is completed
                settingsHandler.LoadingCompleted += handler;

                // Rearrange the controls inside the auto form generator
                formGen.ArangeControls();
                // Call the event handler manually to update the visibility
                handler(this, EventArgs.Empty);
            };
        }

        /// <summary>
        /// Adds the settings page for controlling the pattern of the trigger signal and RPM output of the ECU.
        /// </summary>
        private void AddSettingsPage_PatternGeneratorSettings(TreeNode treeNodeParent)
        {
            // Create the settings page object
            SettingsPanelPage SettingsPage = new SettingsPanelPage("Trigger pattern generator", this, "output_functions-trigger_pattern_generator", 84);
            // Add the settings page to the tree view
            TreeNode settingsTreeNode = AddSettingsPage(SettingsPage, treeNodeParent);
            // Create a visibility handler for the settings page
            TabPageHideHandler visibilityHandler = new TabPageHideHandler(treeNodeParent, settingsTreeNode);
            // Add the settings that control the visibility of the settings page
            // The settings page will be visible only if the trigger output or the camera output is enabled on any of the output pins
            visibilityHandler.AddSettingDependency(allOutputPinsSettingsList, new int[] { (int)ECUSetting.OutputPinIndex.Trig, (int)ECUSetting.OutputPinIndex.Cam1 });

            // Create a handler for the event that occurs when the settings page is created
            SettingsPage.CreatePageEvent += (a, b) =>
            {
                // Create an auto form generator for the settings page
                AutoFormGenerator formGen = new AutoFormGenerator(SettingsPage);
                // Add a group box to the form generator with the title "Trigger pattern generator"
                formGen.AddGroupBox("Trigger pattern generator");

                // Create a combo box for the enable setting
                LinkedComboBox enableCombo = new LinkedComboBox();
                // Add the options "Disable" and "Enable" to the combo box with their corresponding values 0 and 1
                enableCombo.AddOption("Disable", 0);
                // Enable is stored but does not hide any field; only the RPM source controls what
                // is visible on this page.
                enableCombo.AddOption("Enable", 1);
                // Link the combo box to the enable setting
                enableCombo.Link(settingsHandler["PatternGen Enable"]);
                // Add the combo box to the form generator with a label "Enable"
                formGen.AddOneLineItem(enableCombo, "Enable");

                // Create a combo box for the RPM source setting
                LinkedComboBox RPMSourceCombo = new LinkedComboBox();
                // Add the options "Analog input" and "Slider" to the combo box with their corresponding values 0 and 1
                RPMSourceCombo.AddOption("Analog input", 0);
                // The raw value 1 (Slider) is the one the handler below checks to show the RPM
                // track bar.
                RPMSourceCombo.AddOption("Slider", 1);
                // Link the combo box to the RPM source setting
                RPMSourceCombo.Link(settingsHandler["PatternGen Source"]);
                // Add the combo box to the form generator with a label "RPM Source"
                formGen.AddOneLineItem(RPMSourceCombo, "RPM Source");

                // Create a numeric text box for the max RPM setting
                LinkedNumericTextBox maxRPMText = new LinkedNumericTextBox();
                // Link the text box to the max RPM setting
                maxRPMText.Link(settingsHandler["PatternGen MaxRPM"]);
                // Add the text box to the form generator with a label "Max RPM"
                formGen.AddOneLineItem(maxRPMText, "Max RPM");

                // Create a combo box for the pattern setting
                LinkedComboBox patternCombo = new LinkedComboBox();
                // Add all the available pattern options to the combo box with their corresponding values
                patternCombo.AddOption("24-2", (int)CrankCamPatternHandler.CrankPattern.GTest);
                // Each option stores the numeric value of its CrankPattern enum member, so the
                // pattern saved to the ECU follows the enum numbering, not the position in this
                // list.
                patternCombo.AddOption("36-1", (int)CrankCamPatternHandler.CrankPattern.Volvo_TypeXC70_36m1);
                // Options given a Version argument are tied to that version number; how the combo
                // box uses it is decided inside AddOption.
                patternCombo.AddOption("36-2", (int)CrankCamPatternHandler.CrankPattern.BMW_M54_75_36m2, new Version("1.140"));
                patternCombo.AddOption("60-2", (int)CrankCamPatternHandler.CrankPattern.GMTest);
                // This option is only added when IsDevBuild is true, so in other builds a saved
                // value of GMTest4tooth has no matching entry in the list.
                if (IsDevBuild) patternCombo.AddOption("60-2 4 tooth test", (int)CrankCamPatternHandler.CrankPattern.GMTest4tooth, new Version("1.142"));
                // Options without a Version are added without that argument.
                patternCombo.AddOption("Evo 10", (int)CrankCamPatternHandler.CrankPattern.Mitsubishi_Evo10);
                patternCombo.AddOption("Honda 12+1", (int)CrankCamPatternHandler.CrankPattern.Honda1);
                patternCombo.AddOption("RX8", (int)CrankCamPatternHandler.CrankPattern.Mazda_RX8);
                patternCombo.AddOption("Suzuki G16B (on cam)", (int)CrankCamPatternHandler.CrankPattern.Suzuki_G16b);
                patternCombo.AddOption("Kawasaki JET SKI 1100 DI STX", (int)CrankCamPatternHandler.CrankPattern.Kawasaki_STX_1100);
                patternCombo.AddOption("GM 24x", (int)CrankCamPatternHandler.CrankPattern.GM_24x);
                patternCombo.AddOption("Renix 66-2-2-2", (int)CrankCamPatternHandler.CrankPattern.Renix_Twingo);
                patternCombo.AddOption("Renix 44-2-2", (int)CrankCamPatternHandler.CrankPattern.Renix_Clio);
                patternCombo.AddOption("Rover 620T", (int)CrankCamPatternHandler.CrankPattern.Rover_620T, new Version("1.142"));
                patternCombo.AddOption("Rover K", (int)CrankCamPatternHandler.CrankPattern.Rover_K);
                patternCombo.AddOption("Mira 3 cyl", (int)CrankCamPatternHandler.CrankPattern.Daihatsu_2CYL);
                patternCombo.AddOption("Mira 4 cyl", (int)CrankCamPatternHandler.CrankPattern.Daihatsu_4CYL);
                // The display names are free text; only the enum values need to stay in step with
                // the ECU's numbering.
                patternCombo.AddOption("Mercury Marine BBC 60-1x6", (int)CrankCamPatternHandler.CrankPattern.MercuryMarine_BlueFin);
                patternCombo.AddOption("1+1 TEST", (int)CrankCamPatternHandler.CrankPattern._1Plus1TEST);
                patternCombo.AddOption("4+1 (extra tooth after)", (int)CrankCamPatternHandler.CrankPattern.Fours_Plus_1_tooth_after_edge);
                patternCombo.AddOption("4+1 (extra tooth before)", (int)CrankCamPatternHandler.CrankPattern.Fours_Plus_1_tooth_before_edge);
                patternCombo.AddOption("6+1 (extra tooth after)", (int)CrankCamPatternHandler.CrankPattern.Sixes_Plus_1_tooth_after_edge);
                patternCombo.AddOption("6+1 Vortec", (int)CrankCamPatternHandler.CrankPattern.Sixes_Plus_1_tooth_49_degree);
                patternCombo.AddOption("Nissan VQ30DE", (int)CrankCamPatternHandler.CrankPattern.Nissan_VQ30DE);
                patternCombo.AddOption("Nissan VQ35DE", (int)CrankCamPatternHandler.CrankPattern.Nissan_VQ35DE);
                patternCombo.AddOption("4 on crank, 1 on cam", (int)CrankCamPatternHandler.CrankPattern.Fours_Plus_1_cam);
                patternCombo.AddOption("Nissan QG18", (int)CrankCamPatternHandler.CrankPattern.Nissan_QG18, new Version("1.129"));
                patternCombo.AddOption("Mx5 NA", (int)CrankCamPatternHandler.CrankPattern.Mazda_Miata);
                patternCombo.AddOption("V6 Oddfire", (int)CrankCamPatternHandler.CrankPattern.V6_Oddfire);
                patternCombo.AddOption("Subaru MY06", (int)CrankCamPatternHandler.CrankPattern.Subaru05);
                patternCombo.AddOption("Subaru EZ30", (int)CrankCamPatternHandler.CrankPattern.SubaruJM, new Version("1.140"));
                patternCombo.AddOption("Subaru EJ25 early", (int)CrankCamPatternHandler.CrankPattern.Subaru04_EJ25, new Version("1.136"));
                patternCombo.AddOption("Polaris 6-1", (int)CrankCamPatternHandler.CrankPattern.Polaris, new Version("1.136"));
                patternCombo.AddOption("36+1 (MBA 36+1, OM501)", (int)CrankCamPatternHandler.CrankPattern.Mercedes_36_1, new Version("1.137"));
                patternCombo.AddOption("6G72", (int)CrankCamPatternHandler.CrankPattern.G6);
                patternCombo.AddOption("6G75", (int)CrankCamPatternHandler.CrankPattern.Mitsubishi_V6);
                patternCombo.AddOption("Yamaha VMAX", (int)CrankCamPatternHandler.CrankPattern.YamahaVMAX, new Version("1.142"));
                patternCombo.AddOption("1KRVET", (int)CrankCamPatternHandler.CrankPattern.K1RVET, new Version("1.142"));
                patternCombo.AddOption("36-1-1", (int)CrankCamPatternHandler.CrankPattern.Pattern36_1_1, new Version("1.143"));
                // New patterns go at the end or anywhere in the list, as order affects display
                // only; the enum value and the version are what matter.
                patternCombo.AddOption("Jeep Wrangler 36-2-2", (int)CrankCamPatternHandler.CrankPattern.Jeep_Wrangler_36_2_2, new Version("1.143"));
                // Link the combo box to the pattern setting
                patternCombo.Link(settingsHandler["PatternGen Pattern"]);
                // Add the combo box to the form generator with a label "Pattern"
                formGen.AddOneLineItem(patternCombo, "Pattern");

                // Create a combo box for the trigger invert setting
                LinkedComboBox TrigInvertCombo = new LinkedComboBox();
                // Add the options "Normal" and "Inverted" to the combo box with their corresponding values 0 and 1
                TrigInvertCombo.AddOption("Normal", 0);
                // Trigger and cam inversion are separate settings, each with 0 for normal and 1
                // for inverted.
                TrigInvertCombo.AddOption("Inverted", 1);
                // Link the combo box to the trigger invert setting
                TrigInvertCombo.Link(settingsHandler["PatternGen Invert Trig"]);
                // Add the combo box to the form generator with a label "Invert Trigger"
                formGen.AddOneLineItem(TrigInvertCombo, "Invert Trigger");

                // Create a combo box for the cam invert setting
                LinkedComboBox Cam1InvertCombo = new LinkedComboBox();
                // Add the options "Normal" and "Inverted" to the combo box with their corresponding values 0 and 1
                Cam1InvertCombo.AddOption("Normal", 0);
                Cam1InvertCombo.AddOption("Inverted", 1);
                // Link the combo box to the cam invert setting
                Cam1InvertCombo.Link(settingsHandler["PatternGen Invert Cam1"]);
                // Add the combo box to the form generator with a label "Invert Cam"
                formGen.AddOneLineItem(Cam1InvertCombo, "Invert Cam");

                // Add a group box to the form generator with the title "Output RPM"
                formGen.AddGroupBox("Output RPM");
                // Create a track bar for the slider setting
                TrackBar trackBar = new TrackBar();
                // Set the width and back color of the track bar
                trackBar.Width = 750;
                // Assigning Maximum = 0 before 1000 makes the range change start from zero. The
                // bar runs from 0 to 1000 with a tick every 50, which gives 21 ticks; the raw bar
                // value is sent as it is, with no RPM scaling shown here.
                trackBar.BackColor = Color.FromArgb(25, 25, 25);
                // Reset the maximum value of the track bar
                trackBar.Maximum = 0;
                // Set the maximum value of the track bar to 1000
                trackBar.Maximum = 1000;
                // Set the tick frequency of the track bar to 50
                trackBar.TickFrequency = 50;
                // Add the track bar to the form generator with a label "RPM", in item group 11
                formGen.AddOneLineItem(trackBar, "RPM", "", 11);

                // Declare a variable to store the last value of the track bar
                int lastValue = 0;
                // Create a handler for the update event of the real time data handler
                realtimeDataHandler.UpdateEvent += (sender, e) =>
                {
                    // Compare the current value of the track bar with the last value
                    if (trackBar.Value != lastValue)
                    {
                        // Send a command to the ECU to update the RPM output with the new value
                        AddGeneralECUCommand(5111, trackBar.Value);
                        // Update the last value with the current value
                        lastValue = trackBar.Value;
                    }
                };

                // Create a handler for the changes in the RPM source setting
                EventHandler handler = (sender, e) =>
                {
                    // Do nothing if the settings are still loading
                    if (settingsHandler.IsLoading)
                        return;

                    // Hide the track bar by default
                    formGen.HideItemGroup(11);
                    // Show the track bar if the RPM source is set to "Slider"
                    if (RPMSourceCombo.Setting.ValueIntNoScaleNativeUnit == 1)
                    {
                        // The group is hidden first and then shown only when the source is 1, so
                        // any other source value, including 0 (analog), leaves the slider hidden.
                        formGen.ShowItemGroup(11);
                    }
                    // Arrange the controls on the form
                    formGen.ArangeControls();
                };

                // Attach the handler to the events that indicate the RPM source setting has changed
                RPMSourceCombo.Setting.SettingLoaded += handler;
                // On this page the handler reads the RPM source rather than the enable setting, so
                // the slider can show even while the generator is disabled.
                RPMSourceCombo.SelectedIndexChanged += handler;
                // As on the other pages, this is a form-level subscription made each time the page
                // is created.
                settingsHandler.LoadingCompleted += handler;

                // Arrange the controls on the form
                formGen.ArangeControls();
                // Invoke the handler to set the initial state of the track bar
                handler(this, EventArgs.Empty);
            };
        }

        /// <summary>
        /// Adds a settings page for idle control target RPM.
        /// </summary>
        private void AddSettingsPage_IdleCtrlRPM(TreeNode treeNodeParent)
        {
            // Group index 85 sets this page apart from the output-function pages above, which all
            // use 84.
            SettingsPanelPage SettingsPage = new SettingsPanelPage("Idle control target RPM", this, "settings-idle_control_target_RPM", 85);
            // Names the realtime tab to select with this page; which tab gets picked depends on
            // that tab name existing.
            SettingsPage.AutoSelectRTTABName = "Idle";
            // The node has to exist before the TabPageHideHandler that wraps it is created.
            TreeNode settingsTreeNode = AddSettingsPage(SettingsPage, treeNodeParent);

            // Create a visibility handler for the settings page
            TabPageHideHandler visibilityHandler = new TabPageHideHandler(treeNodeParent, settingsTreeNode);

            // Hide if no idle output settings configured
            visibilityHandler.AddSettingDependency(allOutputPinsSettingsList,
                new int[] {
                    (int)ECUSetting.OutputPinIndex.IdleAir,
                    (int)ECUSetting.OutputPinIndex.IdleUp,
                    (int)ECUSetting.OutputPinIndex.IdleCoolfanLow,
                    (int)ECUSetting.OutputPinIndex.IdleCoolfanHigh,
                    (int)ECUSetting.OutputPinIndex.IdleFuelup,
                    (int)ECUSetting.OutputPinIndex.IdleLockSol,
                    (int)ECUSetting.OutputPinIndex.DBW,
                    (int)ECUSetting.OutputPinIndex.ThrottleAct,
                    (int)ECUSetting.OutputPinIndex.IdleAirDC,
                    (int)ECUSetting.OutputPinIndex.ThrottleActDC
                });

            // Hide if ignition idle lock not enabled
            visibilityHandler.AddSettingDependency(settingsHandler["Ign Idlelock Enable"],
                new int[] { 1, 2 });

            // Hide if no DBW enabled
            visibilityHandler.AddSettingDependency(settingsHandler["DBW Enable"], new int[] { 1 });

            // Everything below is built only when the page is created, so the table and text boxes
            // do not exist until then.
            SettingsPage.CreatePageEvent += (a, b) =>
            {
                // This page defines no visibility handler for its fields, so the table and both
                // RPM offsets always show.
                AutoFormGenerator formGen = new AutoFormGenerator(SettingsPage);
                // All three controls are put in group 3, so they can be hidden or shown together
                // by group.
                formGen.AddGroupBox("Idle control target RPM");

                // The table controller is created through the helper with this generator, so it is
                // tied to the "Idle ClosedloopTargetTable" setting by name; a name that does not
                // match would leave the link up to how the helper handles it.
                LinkedTableControllerDynamicTable tableControl = CreateLinkTableHelper("Idle ClosedloopTargetTable", formGen);
                // "X" and "Y" are the axis labels as given, and "(rpm)" is the unit shown for the
                // table values.
                formGen.AddTableController(tableControl, "Idle RPM Target", "(rpm)", "X", "Y", 3);

                // The AC idle up value is its own setting, separate from the target table.
                LinkedNumericTextBox AcIdleUpTxt = new LinkedNumericTextBox();
                AcIdleUpTxt.Link(settingsHandler["Idle closedloop AC RPM"]);
                formGen.AddOneLineItem(AcIdleUpTxt, "AC idle up RPM", "RPM", 3);

                // The clutch idle up value is also kept apart from the target table.
                LinkedNumericTextBox ClutchIdleUpTxt = new LinkedNumericTextBox();
                ClutchIdleUpTxt.Link(settingsHandler["Idle closedloop Clutch RPM"]);
                formGen.AddOneLineItem(ClutchIdleUpTxt, "Clutch idle up RPM", "RPM", 3);

                // This is the only layout pass; with no handler here, the page is laid out once
                // when it is created.
                formGen.ArangeControls();
            };
        }

    }
}
