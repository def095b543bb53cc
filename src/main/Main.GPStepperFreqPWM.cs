/*
 * Builds the settings-tree pages for the e-wastegate, two user stepper motors, two user
 * frequency/duty outputs and numbered user PWM channels, plus helpers that compose the PWM and PID
 * page titles. Each AddSettingsPage_ method follows the same order: it creates a
 * SettingsPanelPage, inserts it under the parent tree node, ties it to the output pin settings
 * through a TabPageHideHandler, and subscribes a CreatePageEvent handler that builds the form with
 * an AutoFormGenerator. Inside that handler the input controls are linked to named entries in the
 * shared settingsHandler. A local layout handler then shows or hides numbered item groups from
 * combo values, doing nothing while settingsHandler.IsLoading is true. Pages that have a user
 * description also rename their tree node whenever that text setting changes.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using CaltaVex;
using SourceGrid;
using FenleLin.ECUCom;
using ECUGuiCtrl = FenleLin.ECUGuiCtrl;


namespace main
{
    public partial class Main
    {
        /// <summary>
        /// Adds the e-wastegate page under treeNodeParent and returns nothing. The form itself is
        /// deferred to CreatePageEvent, so only the tree node and its hide dependency exist until
        /// the page is first created.
        /// </summary>
        private void AddSettingsPage_EWastegate(TreeNode treeNodeParent)
        {
            SettingsPanelPage SettingsPage = new SettingsPanelPage("E-wastegate", this, "output_functions-user_stepper_motor", 74);
            TreeNode thisNode = AddSettingsPage(SettingsPage, treeNodeParent);
            TabPageHideHandler hideHandler = new TabPageHideHandler(treeNodeParent, thisNode);
            // Registers all four listed values against the output pin settings list in a single
            // call, for the hide handler built on this page's node.
            hideHandler.AddSettingDependency(allOutputPinsSettingsList, new int[] { 216, 217, 214, 215 });
            // Controls are built only when the page raises CreatePageEvent, not when the tree node
            // is added. Everything created inside is captured by the closures below, so formGen
            // and the combos stay reachable from the layout handler for the life of the page.
            SettingsPage.CreatePageEvent += new System.EventHandler((a, b)=>
            {
                AutoFormGenerator formGen = new AutoFormGenerator(SettingsPage);

                formGen.AddGroupBox("E-wastegate");

                // Each option is paired with the integer given to AddOption, 0 to 4 here. The two
                // enable combos use identical lists and differ only in the setting they are linked
                // to.
                ECUGuiCtrl.LinkedComboBox Wastegate1Combo = new ECUGuiCtrl.LinkedComboBox();
                Wastegate1Combo.AddOption("Disabled", 0);
                Wastegate1Combo.AddOption("Enabled, always on", 1);
                Wastegate1Combo.AddOption("Enabled, on when rpm > 2000", 2);
                Wastegate1Combo.AddOption("Test Mode, Set Duty %", 3);
                Wastegate1Combo.AddOption("Test Mode, Set Target Position %", 4);
                Wastegate1Combo.Link(settingsHandler["EWastegate Enable 1"]);
                formGen.AddOneLineItem(Wastegate1Combo, "Wastegate 1 Enable", "");

                ECUGuiCtrl.LinkedComboBox Wastegate2Combo = new ECUGuiCtrl.LinkedComboBox();
                Wastegate2Combo.AddOption("Disabled", 0);
                Wastegate2Combo.AddOption("Enabled, always on", 1);
                Wastegate2Combo.AddOption("Enabled, on when rpm > 2000", 2);
                Wastegate2Combo.AddOption("Test Mode, Set Duty %", 3);
                Wastegate2Combo.AddOption("Test Mode, Set Target Position %", 4);
                Wastegate2Combo.Link(settingsHandler["EWastegate Enable 2"]);
                formGen.AddOneLineItem(Wastegate2Combo, "Wastegate 2 Enable", "");

                formGen.AddGroupBox("Test duty/position");
                // Added without an item-group number, so no HideItemGroup call on this page
                // affects the test value row.
                LinkedNumericTextBox testnm = new LinkedNumericTextBox();
                testnm.Link(settingsHandler["EWastegate TestValue"]);
                formGen.AddOneLineItem(testnm, "Test mode value", "duty %/position %");

                formGen.AddGroupBox("Position Control");
                LinkedNumericTextBox pnm = new LinkedNumericTextBox();
                pnm.Link(settingsHandler["EWastegate Pos P Gain"]);
                // The trailing 1 places each gain row in item group 1, which this page's layout
                // handler never hides.
                formGen.AddOneLineItem(pnm, "P Gain", "%", 1);

                LinkedNumericTextBox inm = new LinkedNumericTextBox();
                inm.Link(settingsHandler["EWastegate Pos I Gain"]);
                formGen.AddOneLineItem(inm, "I Gain", "%", 1);

                LinkedNumericTextBox dnm = new LinkedNumericTextBox();
                dnm.Link(settingsHandler["EWastegate Pos D Gain"]);
                formGen.AddOneLineItem(dnm, "D Gain", "%", 1);

                // Layout handler shared by every trigger below. It returns early while settings
                // are still loading, because LoadingCompleted runs it again once loading ends.
                // Otherwise it hides item group 10 and re-flows the form with ArangeControls; it
                // does not read either combo's value.
                EventHandler eh = new EventHandler(delegate (object sender, EventArgs e)
                {
                    if (settingsHandler.IsLoading)
                        return;
                    formGen.HideItemGroup(10);
                    formGen.ArangeControls();
                });

                // Subscribing to both the setting's SettingLoaded and the combo's
                // SelectedIndexChanged reruns the layout whether a value arrives through the
                // setting or is picked by the user.
                Wastegate1Combo.Setting.SettingLoaded += eh;
                Wastegate1Combo.SelectedIndexChanged += eh;
                Wastegate2Combo.Setting.SettingLoaded += eh;
                Wastegate2Combo.SelectedIndexChanged += eh;
                settingsHandler.LoadingCompleted += eh;
                // Runs the handler once right away so the first layout matches the current values
                // instead of waiting for an event.
                eh(this,EventArgs.Empty);
            });

        }
        /// <summary>
        /// Adds the first user stepper page. The Mode setting decides which rows appear: in step
        /// mode (value 0) the step count and manual homing rows in group 10 are shown, and in
        /// closed loop (value 1) the measured position and deadband rows in group 20 are shown
        /// instead.
        /// </summary>
        private void AddSettingsPage_GPStepper(TreeNode treeNodeParent)
        {
            SettingsPanelPage SettingsPage = new SettingsPanelPage("User Stepper Motor", this, "output_functions-user_stepper_motor", 74);
            TreeNode thisNode = AddSettingsPage(SettingsPage, treeNodeParent);
            TabPageHideHandler hideHandler = new TabPageHideHandler(treeNodeParent, thisNode);
            // The four values are registered in one call, the same way as the e-wastegate page.
            hideHandler.AddSettingDependency(allOutputPinsSettingsList, new int[] { 195, 196, 197, 198 });
            SettingsPage.CreatePageEvent += new System.EventHandler((a, b) =>
            {
                AutoFormGenerator formGen = new AutoFormGenerator(SettingsPage);


                formGen.AddGroupBox("User Stepper Motor");

                // Enable is not watched by the layout handler, so switching it leaves the visible
                // rows unchanged.
                ECUGuiCtrl.LinkedComboBox macroCombo = new ECUGuiCtrl.LinkedComboBox();
                macroCombo.AddOption("Disabled", 0);
                macroCombo.AddOption("Enabled", 1);
                macroCombo.Link(settingsHandler["Stepper Enable"]);
                formGen.AddOneLineItem(macroCombo, "Enable", "");

                ECUGuiCtrl.LinkedComboBox ModeCombo = new ECUGuiCtrl.LinkedComboBox();
                ModeCombo.AddOption("Step mode (no feedback)", 0);
                ModeCombo.AddOption("Closed loop (analog position feedback)", 1);
                ModeCombo.Link(settingsHandler["Stepper Mode"]);
                formGen.AddOneLineItem(ModeCombo, "Mode", "");


                formGen.AddGroupBox("Stepper Motor settings");
                LinkedNumericTextBox txtStepperMaxDuty = new LinkedNumericTextBox();
                txtStepperMaxDuty.Link(settingsHandler["Stepper MaxDuty"]);
                // Group 1 holds rows that the mode handler never touches, so motor current, step
                // rate and the target table stay visible in both modes.
                formGen.AddOneLineItem(txtStepperMaxDuty, "Motor Current", "% PWM Duty", 1);

                ECUGuiCtrl.LinkedComboBox txtInvert = new ECUGuiCtrl.LinkedComboBox();
                txtInvert.AddOption("Normal", 0);
                txtInvert.AddOption("Reverse", 1);
                txtInvert.Link(settingsHandler["Stepper Invert"]);
                formGen.AddOneLineItem(txtInvert, "Direction", "");

                // The step order combo stores 0 to 5, one value per listed phase order with A kept
                // first.
                ECUGuiCtrl.LinkedComboBox cbOrder = new ECUGuiCtrl.LinkedComboBox();
                cbOrder.AddOption("Normal (ABCD)", 0);
                cbOrder.AddOption("ABDC", 1);
                cbOrder.AddOption("ACBD", 2);
                cbOrder.AddOption("ACDB", 3);
                cbOrder.AddOption("ADBC", 4);
                cbOrder.AddOption("ADCB", 5);
                cbOrder.Link(settingsHandler["Stepper Steporder"]);
                formGen.AddOneLineItem(cbOrder, "Step order", "");

                LinkedNumericTextBox txtSteps = new LinkedNumericTextBox();
                txtSteps.Link(settingsHandler["Stepper Steps"]);
                // Group 10 makes the step count visible only in step mode, together with the
                // homing button below.
                formGen.AddOneLineItem(txtSteps, "Step count", "steps (full steps)", 10);

                LinkedNumericTextBox txtSpeed = new LinkedNumericTextBox();
                txtSpeed.Link(settingsHandler["Stepper Steprate"]);
                formGen.AddOneLineItem(txtSpeed, "Step rate", "steps/sec", 1);

                

                // The homing button starts with Visible false and belongs to group 10. It is not
                // linked to any setting; its only effect is the command sent on click.
                FormGenButton btnHome = new FormGenButton();
                btnHome.Visible = false;
                btnHome.BackColor = Color.Transparent;
                btnHome.Text = "Home stepper motor";
                btnHome.Width = 200;
                formGen.AddOneLineItem(btnHome, "Manual homing", "", 10);
                btnHome.Click += new System.EventHandler((sender, e) =>
                {
                    // The command is queued only while ecuComOnline is true. When offline the
                    // click does nothing and nothing is kept to send later.
                    if (ecuComOnline)
                    {
                        AddGeneralECUCommand(5022, 0, 0);
                    }
                });

       
                formGen.AddGroupBox("Target");
                // The selector is built over realtimeDataHandler, and its choice is stored through
                // the linked 'Stepper TargetRT' setting. Group 20 makes it visible only in closed
                // loop mode.
                ECUGuiCtrl.LinkedRTSelectControl ctrlInputValue = new ECUGuiCtrl.LinkedRTSelectControl(realtimeDataHandler, true);
                ctrlInputValue.Link(settingsHandler["Stepper TargetRT"]);
                formGen.AddOneLineItem(ctrlInputValue, "Measured position", "0.0 - 100.0%", 20);

                LinkedNumericTextBox textBoxDeadband = new LinkedNumericTextBox();
                textBoxDeadband.Link(settingsHandler["Stepper Deadband"]);
                formGen.AddOneLineItem(textBoxDeadband, "Control deadband", "%", 20);

                // CreateLinkTableHelper returns a table controller for the named table setting.
                // AddTableController then places it with its titles and axis labels in group 1.
                ECUGuiCtrl.LinkedTableControllerDynamicTable tableTarget = CreateLinkTableHelper("Stepper TargetTable", formGen);
                formGen.AddTableController(tableTarget, "Target position", "Target %", "X", "Y", 1);
             

                // Hides both mode groups first and then shows exactly one, so a mode change never
                // leaves rows from both modes visible. Any mode value other than 0 takes the
                // closed loop branch.
                EventHandler eh = new EventHandler(delegate (object sender, EventArgs e)
                {
                    if (settingsHandler.IsLoading)
                        return;

                    formGen.HideItemGroup(10);
                    formGen.HideItemGroup(20);
                    // Example: with 'Stepper Mode' at 1 this test fails, so group 20 is shown
                    // while the step count and homing rows stay hidden.
                    if (ModeCombo.Setting.ValueIntNoScaleNativeUnit == 0)
                        formGen.ShowItemGroup(10);
                    else
                        formGen.ShowItemGroup(20);

                    formGen.ArangeControls();                    
                });

                // Only the mode combo drives this handler, through both its setting load and its
                // user selection, plus the global LoadingCompleted.
                ModeCombo.Setting.SettingLoaded += eh;
                ModeCombo.SelectedIndexChanged += eh;
                settingsHandler.LoadingCompleted += eh;
                eh(this, EventArgs.Empty);
            });
        }

        /// <summary>
        /// Adds the second user stepper page. It is built like the first, but it uses 'Stepper2'
        /// setting names, has an idle duty row in place of motor current and an output type combo
        /// in place of the feedback mode, and has no realtime position or deadband rows.
        /// </summary>
        private void AddSettingsPage_GPStepper2(TreeNode treeNodeParent)
        {
            SettingsPanelPage SettingsPage = new SettingsPanelPage("User Stepper Motor 2", this, "output_functions-user_stepper_motor", 74);
            TreeNode thisNode = AddSettingsPage(SettingsPage, treeNodeParent);
            TabPageHideHandler hideHandler = new TabPageHideHandler(treeNodeParent, thisNode);
            hideHandler.AddSettingDependency(allOutputPinsSettingsList, new int[] { 87, 88, 89, 90 });
            SettingsPage.CreatePageEvent += new System.EventHandler((a, b) =>
            {
                AutoFormGenerator formGen = new AutoFormGenerator(SettingsPage);


                formGen.AddGroupBox("User Stepper Motor");

                ECUGuiCtrl.LinkedComboBox macroCombo = new ECUGuiCtrl.LinkedComboBox();
                macroCombo.AddOption("Disabled", 0);
                macroCombo.AddOption("Enabled", 1);
                macroCombo.Link(settingsHandler["Stepper2 Enable"]);
                formGen.AddOneLineItem(macroCombo, "Enable", "");

                ECUGuiCtrl.LinkedComboBox ModeCombo = new ECUGuiCtrl.LinkedComboBox();
                ModeCombo.AddOption("4-phase stepper", 0);
                ModeCombo.AddOption("Step/Dir (not implemented)", 1);
                // The output type combo plays the role of the mode combo in the layout handler
                // below: value 0 shows group 10, and any other value shows group 20.
                ModeCombo.Link(settingsHandler["Stepper2 OutputType"]);

                formGen.AddOneLineItem(ModeCombo, "Output Type", "");


                formGen.AddGroupBox("Stepper Motor settings");

                LinkedNumericTextBox txtStepperIdle = new LinkedNumericTextBox();
                txtStepperIdle.Link(settingsHandler["Stepper2 IdleDuty"]);
                formGen.AddOneLineItem(txtStepperIdle, "Idle Duty", "% PWM Duty", 1);

                ECUGuiCtrl.LinkedComboBox txtInvert = new ECUGuiCtrl.LinkedComboBox();
                txtInvert.AddOption("Normal", 0);
                txtInvert.AddOption("Reverse", 1);
                txtInvert.Link(settingsHandler["Stepper2 Invert"]);
                formGen.AddOneLineItem(txtInvert, "Direction", "");

                ECUGuiCtrl.LinkedComboBox cbOrder = new ECUGuiCtrl.LinkedComboBox();
                cbOrder.AddOption("Normal (ABCD)", 0);
                cbOrder.AddOption("ABDC", 1);
                cbOrder.AddOption("ACBD", 2);
                cbOrder.AddOption("ACDB", 3);
                cbOrder.AddOption("ADBC", 4);
                cbOrder.AddOption("ADCB", 5);
                cbOrder.Link(settingsHandler["Stepper2 StepOrder"]);
                formGen.AddOneLineItem(cbOrder, "Step order", "");

                LinkedNumericTextBox txtSteps = new LinkedNumericTextBox();
                txtSteps.Link(settingsHandler["Stepper2 Steps"]);
                // Step count and the homing button sit in group 10, so they appear only while the
                // output type is 0.
                formGen.AddOneLineItem(txtSteps, "Step count", "steps", 10);

                LinkedNumericTextBox txtSpeed = new LinkedNumericTextBox();
                txtSpeed.Link(settingsHandler["Stepper2 Steprate"]);
                formGen.AddOneLineItem(txtSpeed, "Step rate", "steps/sec", 1);

                FormGenButton btnHome = new FormGenButton();
                btnHome.Visible = false;
                btnHome.BackColor = Color.Transparent;
                btnHome.Text = "Home stepper motor";
                btnHome.Width = 200;
                formGen.AddOneLineItem(btnHome, "Manual homing", "", 10);
                btnHome.Click += new System.EventHandler((sender, e) =>
                {
                    // As on the first stepper page, the homing command is queued only while the
                    // ECU link is online.
                    if (ecuComOnline)
                    {
                        AddGeneralECUCommand(5022, 0, 0);
                    }
                });

                formGen.AddGroupBox("Target");
                ECUGuiCtrl.LinkedTableControllerDynamicTable tableTarget = CreateLinkTableHelper("Stepper2 Target Table", formGen);
                formGen.AddTableController(tableTarget, "Target position", "Target %", "X", "Y", 1);

                EventHandler eh = new EventHandler(delegate (object sender, EventArgs e)
                {
                    if (settingsHandler.IsLoading)
                        return;

                    formGen.HideItemGroup(10);
                    formGen.HideItemGroup(20);
                    // Example: output type 1 fails this test, so group 20 is shown and the step
                    // count and homing rows stay hidden.
                    if (ModeCombo.Setting.ValueIntNoScaleNativeUnit == 0)
                        formGen.ShowItemGroup(10);
                    else
                        formGen.ShowItemGroup(20);

                    formGen.ArangeControls();
                });

                ModeCombo.Setting.SettingLoaded += eh;
                ModeCombo.SelectedIndexChanged += eh;
                settingsHandler.LoadingCompleted += eh;
                eh(this, EventArgs.Empty);
            });
        }
        /// <summary>
        /// Adds the first user frequency/duty page. Its title comes from GetGPFREQPageName(1), and
        /// an empty help key is passed to the page.
        /// </summary>
        private void AddSettingsPage_GPFreq1Settings(TreeNode treeNodeParent)
        {
            SettingsPanelPage SettingsPage = new SettingsPanelPage(GetGPFREQPageName(1), this, "", 74);
            TreeNode thisNode = AddSettingsPage(SettingsPage, treeNodeParent);
            TabPageHideHandler hideHandler = new TabPageHideHandler(treeNodeParent, thisNode);
            // Makes two separate dependency calls with one value each, where the stepper pages
            // pass all of their values in one array.
            hideHandler.AddSettingDependency(allOutputPinsSettingsList, new int[] { 163 });
            hideHandler.AddSettingDependency(allOutputPinsSettingsList, new int[] { 164 });

            // This subscription sits outside CreatePageEvent, so the tree node is renamed as soon
            // as the description setting changes, even if the page has never been opened. The new
            // title is stored in thisNode.Tag and copied to the page name before
            // UpdateTreeNodeName refreshes the node, so Tag must be set first.
            settingsHandler["GPFreq1 Textname"].SettingChanged += delegate (object a, EventArgs b)
            {
                 thisNode.Tag = GetGPFREQPageName(1);
                SettingsPage.Name = thisNode.Tag as string;
                UpdateTreeNodeName(thisNode);
            };
            SettingsPage.CreatePageEvent += new System.EventHandler((a, b) =>
            {
                AutoFormGenerator formGen = new AutoFormGenerator(SettingsPage);



                formGen.AddGroupBox("User Freq/Duty 1");

                LinkedTextBox txtName = new LinkedTextBox();
                txtName.Link(settingsHandler["GPFreq1 Textname"]);
                formGen.AddOneLineItem(txtName, "Description", "");

                // The duty mode value picks whether the duty table is shown, as traced in the
                // layout handler below.
                ECUGuiCtrl.LinkedComboBox DutyModeCombo = new ECUGuiCtrl.LinkedComboBox();
                DutyModeCombo.AddOption("Fixed 50% duty", 0);
                DutyModeCombo.AddOption("Duty by table", 1);
                DutyModeCombo.Link(settingsHandler["GPFreq1 DutyMode"]);
                formGen.AddOneLineItem(DutyModeCombo, "Duty mode", "");

              

                formGen.AddGroupBox("Output frequency");
                // The frequency table is added without a group number, so it is visible in both
                // duty modes.
                ECUGuiCtrl.LinkedTableControllerDynamicTable tableFreq = CreateLinkTableHelper("GPFreq1 FreqTable 1", formGen);
                formGen.AddTableController(tableFreq, "Frequency", "(Hz)");

                formGen.AddGroupBox("Output duty");
                ECUGuiCtrl.LinkedTableControllerDynamicTable tableDuty = CreateLinkTableHelper("GPFreq1 DutyTable 1", formGen);

                // The trailing 1 puts the duty table in item group 1, the group the duty mode
                // handler toggles.
                formGen.AddTableController(tableDuty, "Duty", "duty (%)", "X", "Y", 1);

                EventHandler eh = new EventHandler(delegate (object sender, EventArgs e)
                {
                    if (settingsHandler.IsLoading)
                        return;

                    // Example: 'GPFreq1 DutyMode' at 0 (fixed 50% duty) hides the duty table, and
                    // at 1 it is shown. Any nonzero value shows it.
                    if (DutyModeCombo.Setting.ValueIntNoScaleNativeUnit == 0)
                        formGen.HideItemGroup(1);
                    else
                        formGen.ShowItemGroup(1);

                    formGen.ArangeControls();
                });

                // The layout reruns when the duty mode is loaded or picked, and once more after
                // loading completes.
                DutyModeCombo.Setting.SettingLoaded += eh;
                DutyModeCombo.SelectedIndexChanged += eh;
                settingsHandler.LoadingCompleted += eh;
                eh(this, EventArgs.Empty);
            });
        }
        /// <summary>
        /// Adds the second frequency/duty page. It is identical to the first except for the
        /// 'GPFreq2' setting names, channel 2 in the title, its own pin dependency values, and 75
        /// as the numeric page argument.
        /// </summary>
        private void AddSettingsPage_GPFreq2Settings(TreeNode treeNodeParent)
        {
            SettingsPanelPage SettingsPage = new SettingsPanelPage(GetGPFREQPageName(2), this, "", 75);
            TreeNode thisNode = AddSettingsPage(SettingsPage, treeNodeParent);
            TabPageHideHandler hideHandler = new TabPageHideHandler(treeNodeParent, thisNode);
            hideHandler.AddSettingDependency(allOutputPinsSettingsList, new int[] { 165 });
            hideHandler.AddSettingDependency(allOutputPinsSettingsList, new int[] { 166 });

            // Keeps the tree title in step with the 'GPFreq2 Textname' setting whether or not the
            // page has been built.
            settingsHandler["GPFreq2 Textname"].SettingChanged += delegate (object a, EventArgs b)
            {
                thisNode.Tag = GetGPFREQPageName(2);
                SettingsPage.Name = thisNode.Tag as string;
                UpdateTreeNodeName(thisNode);
            };
            SettingsPage.CreatePageEvent += new System.EventHandler((a, b) =>
            {
                AutoFormGenerator formGen = new AutoFormGenerator(SettingsPage);



                formGen.AddGroupBox("User Freq/Duty 2");

                LinkedTextBox txtName = new LinkedTextBox();
                txtName.Link(settingsHandler["GPFreq2 Textname"]);
                formGen.AddOneLineItem(txtName, "Description", "");

                ECUGuiCtrl.LinkedComboBox DutyModeCombo = new ECUGuiCtrl.LinkedComboBox();
                DutyModeCombo.AddOption("Fixed 50% duty", 0);
                DutyModeCombo.AddOption("Duty by table", 1);
                DutyModeCombo.Link(settingsHandler["GPFreq2 DutyMode"]);
                formGen.AddOneLineItem(DutyModeCombo, "Duty mode", "");



                formGen.AddGroupBox("Output frequency");
                ECUGuiCtrl.LinkedTableControllerDynamicTable tableFreq = CreateLinkTableHelper("GPFreq2 FreqTable 1", formGen);
                formGen.AddTableController(tableFreq, "Frequency", "(Hz)");

                formGen.AddGroupBox("Output duty");
                ECUGuiCtrl.LinkedTableControllerDynamicTable tableDuty = CreateLinkTableHelper("GPFreq2 DutyTable 1", formGen);

                formGen.AddTableController(tableDuty, "Duty", "duty (%)", "X", "Y", 1);

                EventHandler eh = new EventHandler(delegate (object sender, EventArgs e)
                {
                    if (settingsHandler.IsLoading)
                        return;

                    // Example: a duty mode of 1 shows the duty table, and 0 hides it.
                    if (DutyModeCombo.Setting.ValueIntNoScaleNativeUnit == 0)
                        formGen.HideItemGroup(1);
                    else
                        formGen.ShowItemGroup(1);

                    formGen.ArangeControls();
                });

                DutyModeCombo.Setting.SettingLoaded += eh;
                DutyModeCombo.SelectedIndexChanged += eh;
                settingsHandler.LoadingCompleted += eh;
                eh(this, EventArgs.Empty);
            });
        }


        /// <summary>
        /// Builds the tree and page title for PWM channel chNr. Example: chNr 3 with 'GPPWM3
        /// Textname' holding 'Fan' gives 'User PWM 3 (Fan)', and with an empty description it gives
        /// 'User PWM 3'.
        /// </summary>
        private string GetGPPWMPageName(int chNr)
        {
            // The empty initial value is always replaced by the next assignment.
            string sNM = "";

            // Name
            sNM = "User PWM " + chNr.ToString();
            // The description is read through the indexer twice, once for the test and once to
            // append it. Both keys are built from the same chNr as the title.
            if (settingsHandler["GPPWM" + chNr.ToString() + " Textname"].ValueString != "")
                sNM += " (" + settingsHandler["GPPWM" + chNr.ToString() + " Textname"].ValueString + ")";
            return sNM;
        }
        /// <summary>
        /// Adds the page for PWM channel chNr. One method serves every channel by building setting
        /// names as 'GPPWM' plus the number, so chNr 2 reads 'GPPWM2 Frequency', 'GPPWM2 Table 1'
        /// and so on.
        /// </summary>
        private void AddSettingsPage_GPPWMSettings(TreeNode treeNodeParent, int chNr)
        {
            // The numeric argument grows with the channel: chNr 1 passes 76 and chNr 4 passes 79.
            SettingsPanelPage SettingsPage = new SettingsPanelPage(GetGPPWMPageName(chNr), this, "output_functions-user_pwm", (76 + chNr - 1));
            TreeNode thisNode = AddSettingsPage(SettingsPage, treeNodeParent);
            TabPageHideHandler hideHandler = new TabPageHideHandler(treeNodeParent, thisNode);
            
            // Channels 1 to 5 each get their own pair of dependency values. Any other number,
            // including 0, 6 or higher, falls to the final else branch and its pair.
            if(chNr==1)
            {
                hideHandler.AddSettingDependency(allOutputPinsSettingsList, new int[] { 142 });
                hideHandler.AddSettingDependency(allOutputPinsSettingsList, new int[] { 143 });
            }
            else if (chNr == 2)
            {
                hideHandler.AddSettingDependency(allOutputPinsSettingsList, new int[] { 144 });
                hideHandler.AddSettingDependency(allOutputPinsSettingsList, new int[] { 145 });
            }
            else if (chNr == 3)
            {
                hideHandler.AddSettingDependency(allOutputPinsSettingsList, new int[] { 146 });
                hideHandler.AddSettingDependency(allOutputPinsSettingsList, new int[] { 147 });
            }
            else if (chNr == 4)
            {
                hideHandler.AddSettingDependency(allOutputPinsSettingsList, new int[] { 148 });
                hideHandler.AddSettingDependency(allOutputPinsSettingsList, new int[] { 149 });
            }
            else if (chNr == 5)
            {
                hideHandler.AddSettingDependency(allOutputPinsSettingsList, new int[] { 150 });
                hideHandler.AddSettingDependency(allOutputPinsSettingsList, new int[] { 97 });
            }
            else
            {
                hideHandler.AddSettingDependency(allOutputPinsSettingsList, new int[] { 98 });
                hideHandler.AddSettingDependency(allOutputPinsSettingsList, new int[] { 99 });
            }

            // Registered outside CreatePageEvent so that renaming the channel updates the tree at
            // once. The closure captures this call's chNr, so each channel's handler rebuilds only
            // its own title.
            settingsHandler["GPPWM" + chNr.ToString() + " Textname"].SettingChanged += delegate (object a, EventArgs b)
            {
                thisNode.Tag = GetGPPWMPageName(chNr);
                SettingsPage.Name = thisNode.Tag as string;
                UpdateTreeNodeName(thisNode);
            };
            SettingsPage.CreatePageEvent += new System.EventHandler((a, b) =>
            {
                AutoFormGenerator formGen = new AutoFormGenerator(SettingsPage);



                formGen.AddGroupBox("User PWM " + chNr.ToString());

                LinkedTextBox txtName = new LinkedTextBox();
                txtName.Link(settingsHandler["GPPWM" + chNr.ToString() + " Textname"]);
                formGen.AddOneLineItem(txtName, "Description", "");

                // Rate setting picks which of the next two rows is visible: the frequency row in
                // group 101 when 0, and the period row in group 102 otherwise.
                ECUGuiCtrl.LinkedComboBox PeriodModeCombo = new ECUGuiCtrl.LinkedComboBox();
                PeriodModeCombo.AddOption("Frequency (hz)", 0);
                PeriodModeCombo.AddOption("Period (ms)", 1);
                PeriodModeCombo.Link(settingsHandler["GPPWM" + chNr.ToString() + " PeriodMode"]);
                formGen.AddOneLineItem(PeriodModeCombo, "Rate setting", "");


                LinkedNumericTextBox txtFreq = new LinkedNumericTextBox();
                txtFreq.Link(settingsHandler["GPPWM" + chNr.ToString() + " Frequency"]);
                formGen.AddOneLineItem(txtFreq, "Frequency", "Hz", 101);

                LinkedNumericTextBox txtPer = new LinkedNumericTextBox();
                txtPer.Link(settingsHandler["GPPWM" + chNr.ToString() + " PeriodTime"]);
                formGen.AddOneLineItem(txtPer, "Period", "ms", 102);

                formGen.AddGroupBox("Activation condition");

                LinkedNumericTextBox txtMinDuty = new LinkedNumericTextBox();
                txtMinDuty.Link(settingsHandler["GPPWM" + chNr.ToString() + " Min Duty"]);
                // The minimum duty row belongs to no item group, so it stays visible whatever the
                // combos hold.
                formGen.AddOneLineItem(txtMinDuty, "Off below duty", "%");



                ECUGuiCtrl.LinkedComboBox EnableOnCondCombo = new ECUGuiCtrl.LinkedComboBox();
                EnableOnCondCombo.AddOption("Always active", 0);
                EnableOnCondCombo.AddOption("User condition", 1);
                EnableOnCondCombo.Link(settingsHandler["GPPWM" + chNr.ToString() + " On Cond Enable"]);
                formGen.AddOneLineItem(EnableOnCondCombo, "On condition", "");

                // The group number 10 passed here is the one the layout handler toggles from the
                // On condition combo, and the 'GPPWM' plus channel plus ' On' prefix is handed to
                // the helper with it.
                AddGPPWMGPOCondition(formGen, "Activation condition", "GPPWM" + chNr.ToString() + " On", 10, false, false);

                formGen.AddGroupBox("100% condition");
                LinkedNumericTextBox txtMaxDuty = new LinkedNumericTextBox();
                txtMaxDuty.Link(settingsHandler["GPPWM" + chNr.ToString() + " Max Duty"]);
                formGen.AddOneLineItem(txtMaxDuty, "100% above duty", "%");

              

                ECUGuiCtrl.LinkedComboBox EnableMaxCondCombo = new ECUGuiCtrl.LinkedComboBox();
                EnableMaxCondCombo.AddOption("Not used", 0);
                EnableMaxCondCombo.AddOption("Enabled", 1);
                EnableMaxCondCombo.Link(settingsHandler["GPPWM" + chNr.ToString() + " Max Cond Enable"]);
                formGen.AddOneLineItem(EnableMaxCondCombo, "100% condition", "");
                // Uses the same helper for the 100% condition with group 11, which is toggled from
                // the Max Cond Enable combo.
                AddGPPWMGPOCondition(formGen, "100% condition", "GPPWM" + chNr.ToString() + " Max", 11, false, false);
                

                formGen.AddGroupBox("Duty table");
                ECUGuiCtrl.LinkedTableControllerDynamicTable table = CreateLinkTableHelper("GPPWM" + chNr.ToString() + " Table 1", formGen);
                // The duty table has no group, so it is shown in every combination of the combos.
                formGen.AddTableController(table, "PWM Duty", "duty (%)");


                // Three independent toggles run in sequence, and the form is re-flowed once at the
                // end. Each toggle reads the linked setting's stored value rather than the combo's
                // index.
                EventHandler eh = new EventHandler(delegate (object sender, EventArgs e)
                {
                    if (settingsHandler.IsLoading)
                        return;

                    // Example: 'Always active' (0) hides the activation condition rows in group
                    // 10, and 'User condition' (1) shows them.
                    if (EnableOnCondCombo.Setting.ValueIntNoScaleNativeUnit == 0)
                        formGen.HideItemGroup(10);
                    else
                        formGen.ShowItemGroup(10);

                    if (EnableMaxCondCombo.Setting.ValueIntNoScaleNativeUnit == 0)
                        formGen.HideItemGroup(11);
                    else
                        formGen.ShowItemGroup(11);

                    // Both rate rows are hidden before one is shown, so exactly one of frequency
                    // or period is visible. Example: PeriodMode 1 shows only the Period (ms) row.
                    formGen.HideItemGroup(101);
                    formGen.HideItemGroup(102);
                    if (PeriodModeCombo.Setting.ValueIntNoScaleNativeUnit == 0)
                        formGen.ShowItemGroup(101);
                    else
                        formGen.ShowItemGroup(102);

                    formGen.ArangeControls();
                });

                // Each of the three combos reruns the layout both when its setting is loaded and
                // when the user changes the selection.
                EnableOnCondCombo.Setting.SettingLoaded += eh;
                EnableOnCondCombo.SelectedIndexChanged += eh;
                EnableMaxCondCombo.Setting.SettingLoaded += eh;
                EnableMaxCondCombo.SelectedIndexChanged += eh;
                PeriodModeCombo.Setting.SettingLoaded += eh;
                PeriodModeCombo.SelectedIndexChanged += eh;
           
                settingsHandler.LoadingCompleted += eh;
                eh(this, EventArgs.Empty);
            });

        }

        /// <summary>
        /// Builds the User PID title the same way as GetGPPWMPageName: 'User PID 2' when the
        /// description is empty, or 'User PID 2' followed by the description in parentheses when
        /// one is set.
        /// </summary>
        string GetGPPIDPageName(int chNr)
        {
            string sNM = "";

            // Name
            sNM = "User PID " + chNr.ToString();
            if (settingsHandler["GPPID" + chNr.ToString() + " Textname"].ValueString != "")
                sNM += " (" + settingsHandler["GPPID" + chNr.ToString() + " Textname"].ValueString + ")";
            return sNM;
        }        
    }
}
