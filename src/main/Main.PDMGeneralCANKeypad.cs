/*
 * Builds the PDM, wiper, turn signal, brake light, CAN lambda module and CAN keypad settings pages
 * in the main form's settings tree. Each method creates a SettingsPanelPage, adds it under the
 * given tree node, and waits for the page's CreatePageEvent before building controls. Inside that
 * event an AutoFormGenerator lays out combo boxes and numeric boxes, each linked to a named entry
 * in settingsHandler. Most pages also register a TabPageHideHandler that ties the page's tree node
 * to another setting's value, plus a handler that hides or shows numbered item groups from current
 * values and then re-lays out the form. The lambda and keypad write buttons add a general ECU
 * command only while ecuComOnline is true.
 */
using FenleLin;
using FenleLin.ECUCom;
using FenleLin.ECUGuiCtrl;
using CaltaVex;
using System;
using System.CodeDom;
using System.Drawing;
using System.Linq;
using System.Management.Instrumentation;
using System.Windows.Forms;

namespace main
{
    public partial class Main : Form
    {
        #region

        /// <summary>
        /// Adds the PDM general page under treeNodeParent. Unlike the other PDM pages here it
        /// registers no TabPageHideHandler, so nothing in this method ties the page's visibility to
        /// another setting.
        /// </summary>
        private void AddSettingsPage_PDMGeneralSetup(TreeNode treeNodeParent)
        {
            // The fourth argument ties the page to Pdm1. The lambda and keypad setup pages below
            // omit it.
            SettingsPanelPage SettingsPage = new SettingsPanelPage("PDM Settings", this, "settings-pdm-settings", FenleLin.ECUCom.ECUSetting.ControllerId.Pdm1);

            System.Windows.Forms.TreeNode treeNodeTmp;
            treeNodeTmp = AddSettingsPage(SettingsPage, treeNodeParent);

            // All control building runs inside this delegate. formGen and the combos created here
            // are captured by the visibility handler at the end, and stay reachable while that
            // handler is subscribed to settingsHandler.LoadingCompleted.
            SettingsPage.CreatePageEvent += delegate (object a, EventArgs b)
            {

                AutoFormGenerator formGen = new AutoFormGenerator(SettingsPage);

                formGen.AddGroupBox("PDM General Settings");

                FenleLin.ECUGuiCtrl.LinkedComboBox ALWAYS_ON_Activate_Combo = new FenleLin.ECUGuiCtrl.LinkedComboBox();
                ALWAYS_ON_Activate_Combo.AddOption("Always on", 0);
                ALWAYS_ON_Activate_Combo.AddOption("ECU Turn On", 1);
                // The combo is bound to the setting found under this exact name in
                // settingsHandler. The visibility handler later reads values through the combo's
                // Setting property rather than its selected index.
                ALWAYS_ON_Activate_Combo.Link(settingsHandler["PDM1 5V Supply Mode"]);
                formGen.AddOneLineItem(ALWAYS_ON_Activate_Combo, "5V Output Activation", "");

                FenleLin.ECUGuiCtrl.LinkedComboBox resetCombo = new FenleLin.ECUGuiCtrl.LinkedComboBox();
                resetCombo.AddOption("Disabled", 0);
                resetCombo.AddOption("Clear faults when ECU is turned on", 1);
                resetCombo.Link(settingsHandler["PDM1 Auto Fault Reset"]);
                formGen.AddOneLineItem(resetCombo, "Automatic Fault Reset", "");

                FenleLin.ECUGuiCtrl.LinkedComboBox disableECUSupplyCheckCombo = new FenleLin.ECUGuiCtrl.LinkedComboBox();
                disableECUSupplyCheckCombo.AddOption("Enabled", 0);
                // Option numbers need not follow list positions: "Disabled" pairs with 204, not 1.
                // Any new option has to carry the number the setting uses, not its place in the
                // list.
                disableECUSupplyCheckCombo.AddOption("Disabled", 204);
                disableECUSupplyCheckCombo.Link(settingsHandler["PDM1 Disable ECUSupply Check"]);
                formGen.AddOneLineItem(disableECUSupplyCheckCombo, "Force one output to ECU Supply", "");


                //LPM
                formGen.AddGroupBox("PDM Low Power Mode");

                // This combo drives group 20. Its value decides whether the timeout row, both
                // keep-on rows and the note below are shown.
                FenleLin.ECUGuiCtrl.LinkedComboBox LPMModeCombo = new FenleLin.ECUGuiCtrl.LinkedComboBox();
                LPMModeCombo.AddOption("Disabled", 0);
                LPMModeCombo.AddOption("Enabled, wake up from change on PDM input 1-7", 1);
                LPMModeCombo.Link(settingsHandler["PDM1 LPM Mode"]);
                formGen.AddOneLineItem(LPMModeCombo, "Low Power Mode", "");

                // The fourth argument 20, passed when this combo is added below, puts the row in
                // the group the LPM handler hides. The rows in the general group above pass no
                // group number.
                var LPM_1_onTimeout = new FenleLin.ECUGuiCtrl.LinkedComboBox();
                LPM_1_onTimeout.AddOption("1 hour", 0);
                LPM_1_onTimeout.AddOption("12 hours", 1);
                LPM_1_onTimeout.AddOption("1 day", 2);
                LPM_1_onTimeout.AddOption("2 days", 3);
                // The numbering skips 4, so the testing option pairs with 5. Because the stored
                // value is not a list index, inserting an option here does not shift the others.
                LPM_1_onTimeout.AddOption("10 sec (Testing only)", 5);
                LPM_1_onTimeout.Link(settingsHandler["PDM1 LPM Timeout"]);
                formGen.AddOneLineItem(LPM_1_onTimeout, "Enter Low Power Mode after", "", 20);

                var LPM_KeepOn_5V_Combo = new FenleLin.ECUGuiCtrl.LinkedComboBox();
                LPM_KeepOn_5V_Combo.AddOption("Disabled", 0);
                LPM_KeepOn_5V_Combo.AddOption("Enabled", 1);
                LPM_KeepOn_5V_Combo.Link(settingsHandler["PDM1 LPM 5V"]);
                // The third argument is the hint text shown beside the row. The group number 20
                // makes this row follow the Low Power Mode setting.
                formGen.AddOneLineItem(LPM_KeepOn_5V_Combo, "Turn on 5V in LPM", "Briefly turn on output every 2 seconds (for 30ms)", 20);

                var LPM_KeepOn_12V_Combo = new FenleLin.ECUGuiCtrl.LinkedComboBox();
                LPM_KeepOn_12V_Combo.AddOption("Disabled", 0);
                LPM_KeepOn_12V_Combo.AddOption("Enabled", 1);
                LPM_KeepOn_12V_Combo.Link(settingsHandler["PDM1 LPM 12V"]);
                formGen.AddOneLineItem(LPM_KeepOn_12V_Combo, "Turn on \"Always On\" outputs in LPM", "Briefly turn on output every 2 seconds (for 30ms)", 20);

                // This note also goes into group 20 below, so it disappears together with the LPM
                // options when Low Power Mode is disabled.
                Label noteLabel1 = new Label { ForeColor = Color.White, AutoSize = true };

                noteLabel1.Text =
                      "Note that in low power mode the PDM will turn off the CAN-bus and ALL outputs to conserve power." + System.Environment.NewLine
                    + "The PDM can NOT wakeup from CAN-sources such as a keypad." + System.Environment.NewLine
                    + "Only changes on wired inputs can wake up the PDM.";
                formGen.AddOneLineItem(noteLabel1, "", "", 20);




                //CAN
                formGen.AddGroupBox("CAN Settings");

                FenleLin.ECUGuiCtrl.LinkedComboBox canBitrateCombo = new FenleLin.ECUGuiCtrl.LinkedComboBox();
                canBitrateCombo.AddOption("500 kbit (default)", 0);
                // 1 MBit pairs with 68 rather than 1. Keep that number when editing this list,
                // since the setting's value, not the option's position, is what is linked.
                canBitrateCombo.AddOption("1 MBit", 68);
                canBitrateCombo.Link(settingsHandler["PDM1 CAN BitRate"]);
                formGen.AddOneLineItem(canBitrateCombo, "PDM CAN Bitrate", "");

                Label noteLabel2 = new Label { ForeColor = Color.White, AutoSize = true };
                noteLabel2.Text =
                       "Read the manual on how to change the CAN bitrate.";

                // This note passes no group number, so the visibility handler below never hides
                // it.
                formGen.AddOneLineItem(noteLabel2, "", "");




                //EvtHandlerSetup
                EventHandler generalESettingsEvtHandler = delegate (object sender, EventArgs e) {
                    // The handler is skipped while settingsHandler is loading. The
                    // LoadingCompleted subscription below runs it again when loading ends, so
                    // visibility is computed from the finished values.
                    if (settingsHandler.IsLoading) { return; }

                    // Hiding first and then showing conditionally makes the result depend only on
                    // the current value. For example, mode 1 shows group 20, and switching back to
                    // 0 hides it again instead of leaving the rows visible.
                    formGen.HideItemGroup(20);
                    if (LPMModeCombo.Setting.ValueIntNoScaleNativeUnit != 0) {
                        formGen.ShowItemGroup(20);
                    }

                    // Layout is redone on every run that gets past the loading check, whether or
                    // not any group changed.
                    formGen.ArangeControls();
                };

                // The same handler listens to a value loaded into the setting, a changed selection
                // in the combo, and the end of loading. Any of the three recalculates the LPM
                // rows.
                LPMModeCombo.Setting.SettingLoaded += generalESettingsEvtHandler;
                LPMModeCombo.SelectedIndexChanged += generalESettingsEvtHandler;
                settingsHandler.LoadingCompleted += generalESettingsEvtHandler;
                // One direct call so the page starts with the right rows visible. If loading is
                // still in progress, this call returns early and LoadingCompleted does the work.
                generalESettingsEvtHandler.Invoke(this, new EventArgs());
            };
        }

        /// <summary>
        /// Adds the wiper page. Its form has no conditional rows, so its handler only re-lays out
        /// the controls.
        /// </summary>
        private void AddSettingsPage_PDMWipers(TreeNode treeNodeParent)
        {
            SettingsPanelPage SettingsPage = new SettingsPanelPage("Wiper control", this, "settings-pdm-settings", FenleLin.ECUCom.ECUSetting.ControllerId.Pdm1);

            System.Windows.Forms.TreeNode treeNodeTmp;
            treeNodeTmp = AddSettingsPage(SettingsPage, treeNodeParent);

            // hideHandler ties the visibility of treeNodeTmp, the node just added under
            // treeNodeParent, to setting values.
            TabPageHideHandler hideHandler = new TabPageHideHandler(treeNodeParent, treeNodeTmp);
            // The dependency is on pdmAllDINPinsList with the value list {123}, which the trailing
            // comment links to the wiper function.
            hideHandler.AddSettingDependency(pdmAllDINPinsList, new int[] { 123 }); //If set to wipers

            SettingsPage.CreatePageEvent += delegate (object a, EventArgs b) {

                AutoFormGenerator formGen = new AutoFormGenerator(SettingsPage);

                formGen.AddGroupBox("Wipers Settings");

                FenleLin.ECUGuiCtrl.LinkedComboBox wiperModeCombo = new FenleLin.ECUGuiCtrl.LinkedComboBox();
                wiperModeCombo.AddOption("Low speed output", 0);
                wiperModeCombo.AddOption("High speed output", 1);
                wiperModeCombo.Link(settingsHandler["Wipers Speed"]);
                formGen.AddOneLineItem(wiperModeCombo, "Intermittent mode output", "");

                CaltaVex.LinkedNumericTextBox intermittentTimeTextBox = new CaltaVex.LinkedNumericTextBox();
                intermittentTimeTextBox.Link(settingsHandler["Wipers Delay"]);
                // The third argument is the unit text beside the box, and 1 is the group number
                // passed to AutoFormGenerator.
                formGen.AddOneLineItem(intermittentTimeTextBox, "Intermittent mode time", "sec", 1);


                // No visibility logic here. The early return while loading defers the layout to
                // LoadingCompleted.
                EventHandler generalESettingsEvtHandler = delegate (object sender, EventArgs e) {
                    if (settingsHandler.IsLoading) { return; }

                    formGen.ArangeControls();
                };

                settingsHandler.LoadingCompleted += generalESettingsEvtHandler;
                generalESettingsEvtHandler.Invoke(this, new EventArgs());
            };

        }


        /// <summary>
        /// Adds the turn signal control page. It shows latch time and cancel mode rows only when
        /// the settings that need them are active.
        /// </summary>
        private void AddSettingsPage_PDMIndicators(TreeNode treeNodeParent)
        {
            SettingsPanelPage SettingsPage = new SettingsPanelPage("Turn Signal Control", this, "settings-pdm-turn_signal_control", FenleLin.ECUCom.ECUSetting.ControllerId.Pdm1);

            System.Windows.Forms.TreeNode treeNodeTmp;
            treeNodeTmp = AddSettingsPage(SettingsPage, treeNodeParent);

            TabPageHideHandler hideHandler = new TabPageHideHandler(treeNodeParent, treeNodeTmp);
            // Both 111 and 110 are listed, so the dependency accepts either input value that the
            // trailing comment ties to indicators.
            hideHandler.AddSettingDependency(pdmAllDINPinsList, new int[] { 111, 110 }); //If set to indicator

            SettingsPage.CreatePageEvent += delegate (object a, EventArgs b) {
                AutoFormGenerator formGen = new AutoFormGenerator(SettingsPage);

                formGen.AddGroupBox("Turn Signal Settings");

                // InputModeCombo controls group 102, the latch time row. Only a nonzero value,
                // that is Momentary buttons, shows that row.
                FenleLin.ECUGuiCtrl.LinkedComboBox InputModeCombo = new FenleLin.ECUGuiCtrl.LinkedComboBox();
                InputModeCombo.AddOption("Stalks/Switch", 0);
                InputModeCombo.AddOption("Momentary buttons", 1);
                InputModeCombo.Link(settingsHandler["Blinker ButtonMode"]);
                formGen.AddOneLineItem(InputModeCombo, "Input type", "");

                CaltaVex.LinkedNumericTextBox turningT_TextBox = new CaltaVex.LinkedNumericTextBox();
                turningT_TextBox.Link(settingsHandler["PDM1 Turnsignal LatchTime"]);
                // Group 102 is the latch time row's own group, hidden unless the input type is
                // nonzero.
                formGen.AddOneLineItem(turningT_TextBox, "Latch time", "sec", 102);



                // The option numbers equal the blink counts, and 0 means disabled. Any nonzero
                // value shows group 101, the cancel mode row.
                FenleLin.ECUGuiCtrl.LinkedComboBox OneTouchCombo = new FenleLin.ECUGuiCtrl.LinkedComboBox();
                OneTouchCombo.AddOption("Disabled", 0);
                OneTouchCombo.AddOption("2 blinks", 2);
                OneTouchCombo.AddOption("3 blinks", 3);
                OneTouchCombo.AddOption("4 blinks", 4);
                OneTouchCombo.Link(settingsHandler["Blinker 3Blink"]);
                formGen.AddOneLineItem(OneTouchCombo, "One touch blink", "");


                FenleLin.ECUGuiCtrl.LinkedComboBox CancelMode_Combo = new FenleLin.ECUGuiCtrl.LinkedComboBox();
                CancelMode_Combo.AddOption("Pulse in other direction when in constant blink mode cancels", 0);
                CancelMode_Combo.AddOption("Pulse in other direction when in constant blink mode sets one touch blink", 1);
                CancelMode_Combo.Link(settingsHandler["PDM1 Turnsignal CancelMode"]);
                // Group 101 is shown only while one touch blink is set to 2, 3 or 4 blinks.
                formGen.AddOneLineItem(CancelMode_Combo, "Cancel mode", "", 101);

                CaltaVex.LinkedNumericTextBox blinkerFreqTextBox = new CaltaVex.LinkedNumericTextBox();
                // The constant indicator page links a box to the same "Blinker Rate" name, so both
                // boxes edit the same named setting.
                blinkerFreqTextBox.Link(settingsHandler["Blinker Rate"]);
                formGen.AddOneLineItem(blinkerFreqTextBox, "Signal Frequency", "blinks/min", 1);
                

                EventHandler generalESettingsEvtHandler = delegate (object sender, EventArgs e) {
                    if (settingsHandler.IsLoading) { return; }

                    // Both conditional groups are hidden first, and each is shown again on its own
                    // test. For example, Stalks/Switch (0) with 3 blinks (3) leaves latch time
                    // hidden and cancel mode shown.
                    formGen.HideItemGroup(101);
                    formGen.HideItemGroup(102);
                                         
                    if (InputModeCombo.Setting.ValueIntNoScaleNativeUnit != 0) formGen.ShowItemGroup(102);
                    if (OneTouchCombo.Setting.ValueIntNoScaleNativeUnit != 0) formGen.ShowItemGroup(101);

                    formGen.ArangeControls();
                };

                // Both combos feed the same handler through loaded values and changed selections,
                // so a change to either one recomputes both groups.
                InputModeCombo.Setting.SettingLoaded += generalESettingsEvtHandler;
                InputModeCombo.SelectedIndexChanged  += generalESettingsEvtHandler;
                OneTouchCombo.Setting.SettingLoaded  += generalESettingsEvtHandler;
                OneTouchCombo.SelectedIndexChanged   += generalESettingsEvtHandler;

                // LoadingCompleted and the direct call below cover values that arrive while
                // loading, when the handler returned early.
                settingsHandler.LoadingCompleted += generalESettingsEvtHandler;
                generalESettingsEvtHandler.Invoke(this, new EventArgs());
            };
        }

        /// <summary>
        /// Adds the blinker output page. It depends on pdmAllOutputPinsList value 17 rather than on
        /// an input pin, and only exposes the shared Blinker Rate setting.
        /// </summary>
        private void AddSettingsPage_PDMConstantIndicators(TreeNode treeNodeParent)
        {
            SettingsPanelPage SettingsPage = new SettingsPanelPage("Turn Signal Blinker", this, "settings-pdm-turn_signal_control", FenleLin.ECUCom.ECUSetting.ControllerId.Pdm1);

            System.Windows.Forms.TreeNode treeNodeTmp;
            treeNodeTmp = AddSettingsPage(SettingsPage, treeNodeParent);

            TabPageHideHandler hideHandler = new TabPageHideHandler(treeNodeParent, treeNodeTmp);
            // Value 17 in the output pin list is the only match, per the trailing comment for the
            // left/right indicator output.
            hideHandler.AddSettingDependency(pdmAllOutputPinsList, new int[] { 17 }); //LeftRightIndicator

            SettingsPage.CreatePageEvent += delegate (object a, EventArgs b) {
                AutoFormGenerator formGen = new AutoFormGenerator(SettingsPage);

                formGen.AddGroupBox("Turn Signal Settings");

                CaltaVex.LinkedNumericTextBox blinkerFreqTextBox = new CaltaVex.LinkedNumericTextBox();
                blinkerFreqTextBox.Link(settingsHandler["Blinker Rate"]);
                formGen.AddOneLineItem(blinkerFreqTextBox, "Signal Frequency", "blinks/min", 1);

                // Only re-lays out controls; no row on this page changes visibility.
                EventHandler generalESettingsEvtHandler = delegate (object sender, EventArgs e) {
                    if (settingsHandler.IsLoading) { return; }

                    formGen.ArangeControls();
                };

                settingsHandler.LoadingCompleted += generalESettingsEvtHandler;
                generalESettingsEvtHandler.Invoke(this, new EventArgs());
            };

        }

        /// <summary>
        /// Adds the brake light page. The minimum runtime row appears only while the stall warning
        /// is enabled.
        /// </summary>
        private void AddSettingsPage_PDMBrakeSettings(TreeNode treeNodeParent)
        {
            SettingsPanelPage SettingsPage = new SettingsPanelPage("Brake Light Settings", this, "settings-pdm-brake_light_settings", FenleLin.ECUCom.ECUSetting.ControllerId.Pdm1);

            System.Windows.Forms.TreeNode treeNodeTmp;
            treeNodeTmp = AddSettingsPage(SettingsPage, treeNodeParent);

            TabPageHideHandler hideHandler = new TabPageHideHandler(treeNodeParent, treeNodeTmp);
            // Tied to pdmAllOutputPinsList value 16, which the trailing comment names as the brake
            // output.
            hideHandler.AddSettingDependency(pdmAllOutputPinsList, new int[] { 16 }); //Break

            SettingsPage.CreatePageEvent += delegate (object a, EventArgs b) {
                AutoFormGenerator formGen = new AutoFormGenerator(SettingsPage);

                formGen.AddGroupBox("Brake Light Settings");

                FenleLin.ECUGuiCtrl.LinkedComboBox StallWarningEnableCombo = new FenleLin.ECUGuiCtrl.LinkedComboBox();
                StallWarningEnableCombo.AddOption("Disabled", 0);
                StallWarningEnableCombo.AddOption("Enabled", 1);
                StallWarningEnableCombo.Link(settingsHandler["Brake Stall Warning Enable"]);
                formGen.AddOneLineItem(StallWarningEnableCombo, "Engine Stall Warning", "");
                CaltaVex.LinkedNumericTextBox MinTimetextBox = new CaltaVex.LinkedNumericTextBox();
                MinTimetextBox.Link(settingsHandler["Brake Stall Warning MinTime"]);
                // Groups.AsInCheckBoxRow marks this row as dependent on the enable combo above it.
                // The handler below hides and shows rows by this group.
                formGen.AddOneLineItem(MinTimetextBox, "Min engine runtime", "sec", (int)AutoFormGenerator.Groups.AsInCheckBoxRow);

                EventHandler generalESettingsEvtHandler = delegate (object sender, EventArgs e) {
                    if (settingsHandler.IsLoading) { return; }

                    /*At the beggining hide the checkbox dependent elements.*/
                    formGen.HideItemGroup((int)AutoFormGenerator.Groups.AsInCheckBoxRow);

                    // Example: Enabled (1) shows Min engine runtime; Disabled (0) leaves it hidden
                    // after the group was hidden above.
                    if (StallWarningEnableCombo.Setting.ValueIntNoScaleNativeUnit != 0)
                    {
                        formGen.ShowItemGroup((int)AutoFormGenerator.Groups.AsInCheckBoxRow);
                    }


                    formGen.ArangeControls();
                };

                // Loaded values, changed selections and the end of loading all rerun the handler,
                // so the runtime row follows the enable setting however it changes.
                StallWarningEnableCombo.Setting.SettingLoaded += generalESettingsEvtHandler;
                StallWarningEnableCombo.SelectedIndexChanged += generalESettingsEvtHandler;
                settingsHandler.LoadingCompleted += generalESettingsEvtHandler;
                generalESettingsEvtHandler.Invoke(this, new EventArgs());
            };
        }

        /// <summary>
        /// Adds the page that writes setup values into a CAN lambda module. It has no ControllerId
        /// argument and no visibility handler, and lays out its controls once at the end of page
        /// creation.
        /// </summary>
        private void AddSettingsPage_CANLambdaSetup(TreeNode treeNodeParent)
        {
            SettingsPanelPage SettingsPage = new SettingsPanelPage("CAN Lambda Module Setup", this, "settings-can_lambda_module_setup");

            System.Windows.Forms.TreeNode treeNodeTmp;
            treeNodeTmp = AddSettingsPage(SettingsPage, treeNodeParent);

            TabPageHideHandler hideHandler = new TabPageHideHandler(treeNodeParent, treeNodeTmp);
            // The page is tied to "HaveCAN Lambda1" having the value 1 only.
            hideHandler.AddSettingDependency(settingsHandler["HaveCAN Lambda1"], new int[] { 1 }); //if Lambda CAN is the first LC is different

            SettingsPage.CreatePageEvent += delegate (object a, EventArgs b)
            {
                AutoFormGenerator formGen = new AutoFormGenerator(SettingsPage);

                formGen.AddGroupBox("Info");

                Label noteLabel1 = new Label { ForeColor = Color.White, AutoSize = true };
                noteLabel1.Text =
                      "This is used to write settings that are saved in the Lambda Module." + Environment.NewLine
                    + "Only have one module connected when changing a modules ID.";

                // The info label and write button use Groups.CheckboxRow, which no handler in this
                // file passes to HideItemGroup.
                formGen.AddOneLineItem(noteLabel1, "", "", (int)AutoFormGenerator.Groups.CheckboxRow);




                formGen.AddGroupBox("Module ID/Package Setup");

                FenleLin.ECUGuiCtrl.LinkedComboBox LambdaModuleIDCombo = new FenleLin.ECUGuiCtrl.LinkedComboBox();
                // Each label's module number is one higher than its paired number: Module 1 pairs
                // with 0, and Module 8 with 7.
                LambdaModuleIDCombo.AddOption("Module 1", 0);
                LambdaModuleIDCombo.AddOption("Module 2", 1);
                LambdaModuleIDCombo.AddOption("Module 3", 2);
                LambdaModuleIDCombo.AddOption("Module 4", 3);
                LambdaModuleIDCombo.AddOption("Module 5", 4);
                LambdaModuleIDCombo.AddOption("Module 6", 5);
                LambdaModuleIDCombo.AddOption("Module 7", 6);
                LambdaModuleIDCombo.AddOption("Module 8", 7);
                LambdaModuleIDCombo.Link(settingsHandler["CANLambda Setup ID"]);
                formGen.AddOneLineItem(LambdaModuleIDCombo, "Module ID", "");

                FenleLin.ECUGuiCtrl.LinkedComboBox LambdaModulePackageCombo = new FenleLin.ECUGuiCtrl.LinkedComboBox();
                LambdaModulePackageCombo.AddOption("FenleLin Default", 0);
                LambdaModulePackageCombo.AddOption("FenleLin Reduced", 1);
                LambdaModulePackageCombo.Link(settingsHandler["CANLambda Setup Package"]);
                formGen.AddOneLineItem(LambdaModulePackageCombo, "Package Type", "");

                FenleLin.ECUGuiCtrl.LinkedComboBox LambdaModuleSensorCombo = new FenleLin.ECUGuiCtrl.LinkedComboBox();
                LambdaModuleSensorCombo.AddOption("LSU 4.2", 0);
                LambdaModuleSensorCombo.AddOption("LSU 4.9", 1);
                LambdaModuleSensorCombo.Link(settingsHandler["CANLambda Setup SensorType"]);
                formGen.AddOneLineItem(LambdaModuleSensorCombo, "Sensor Type", "");

                FenleLin.ECUGuiCtrl.LinkedComboBox LambdaModuleBitrateCombo = new FenleLin.ECUGuiCtrl.LinkedComboBox();
                LambdaModuleBitrateCombo.AddOption("500Kbit (default)", 0);
                // 1Mbit pairs with 172 here, not the 68 used by the PDM bitrate combo, so the two
                // bitrate settings do not share numbering.
                LambdaModuleBitrateCombo.AddOption("1Mbit", 172);
                LambdaModuleBitrateCombo.Link(settingsHandler["CANLambda Setup BitRate"]);
                formGen.AddOneLineItem(LambdaModuleBitrateCombo, "Module Bitrate", "(Can only be changed on FW2.0 and above)");

                FormGenButton WriteBtn = new FormGenButton();
                WriteBtn.Visible = true;
                WriteBtn.BackColor = Color.Transparent;
                WriteBtn.Text = "Write to Module";
                WriteBtn.Width = 140;
                formGen.AddOneLineItem(WriteBtn, "", "", (int)AutoFormGenerator.Groups.CheckboxRow);

                // The click only acts when ecuComOnline is true. Offline it is ignored, with no
                // message to the user.
                WriteBtn.Click += delegate (object sender, EventArgs e) {
                    if (ecuComOnline)
                    {

                        // The command carries only its code and two zero arguments; none of the
                        // module values chosen above are passed in this call.
                        AddGeneralECUCommand((ushort)ECUCommandHandler.ECUCOMMAND_CANKEYPAD.ECUCOMMAND_CANLAMBDA_SETUP, (ushort)0, (ushort)0);

                        // The message appears right after the command is added. Nothing here waits
                        // for or checks a reply from the module.
                        MessageBox.Show("Write completed! Restart the module.");
                    }
                };

                // Layout is done once here, since no control on this page changes visibility.
                formGen.ArangeControls();
            };

        }

        /// <summary>
        /// Adds the keypad setup page, with a write button for baudrate, backlight and LED show,
        /// and a separate protocol section with its own button.
        /// </summary>
        private void AddSettingsPage_CANKeypadSetup(TreeNode treeNodeParent)
        {
            SettingsPanelPage SettingsPage = new SettingsPanelPage("Keypad Setup", this, "settings-can_keypad_setup");

            System.Windows.Forms.TreeNode treeNodeTmp;
            treeNodeTmp = AddSettingsPage(SettingsPage, treeNodeParent);

            TabPageHideHandler hideHandler = new TabPageHideHandler(treeNodeParent, treeNodeTmp);
            // Both 1 and 2 for "HaveCAN Keypad1" make this page eligible.
            hideHandler.AddSettingDependency(settingsHandler["HaveCAN Keypad1"], new int[] { 1, 2 }); //if keypad is first keypad is different

            SettingsPage.CreatePageEvent += delegate (object a, EventArgs b)
            {
                AutoFormGenerator formGen = new AutoFormGenerator(SettingsPage);

                formGen.AddGroupBox("Info");

                Label noteLabel1 = new Label { ForeColor = Color.White, AutoSize = true };
                noteLabel1.Text =
                      "This is used to write settings that are saved in the Keypad." + Environment.NewLine
                    + "If you have multiple keypads connected, program them one at a time.";

                formGen.AddOneLineItem(noteLabel1, "", "", (int)AutoFormGenerator.Groups.CheckboxRow);


                formGen.AddGroupBox("Keypad Setup");




                FenleLin.ECUGuiCtrl.LinkedComboBox CanKeypadBaudrateCombo = new FenleLin.ECUGuiCtrl.LinkedComboBox();
                // The options are listed 250kbit then 500kbit but pair with 3 and 2. The pairing,
                // not the list order, decides the setting's value.
                CanKeypadBaudrateCombo.AddOption("250kbit", 3);
                CanKeypadBaudrateCombo.AddOption("500kbit (FenleLin Default)", 2);
                CanKeypadBaudrateCombo.Link(settingsHandler["CAN Keypad Baudrate"]);
                formGen.AddOneLineItem(CanKeypadBaudrateCombo, "Bus Baudrate", "");

                FenleLin.ECUGuiCtrl.LinkedComboBox CankeypadBacklightColorCombo = new FenleLin.ECUGuiCtrl.LinkedComboBox();
                CankeypadBacklightColorCombo.AddOption("Off", 0);
                // The colour numbers jump from 0 to 7, 8 and 9. Keep these numbers exactly when
                // adding or reordering colours.
                CankeypadBacklightColorCombo.AddOption("White", 7);
                CankeypadBacklightColorCombo.AddOption("Amber", 8);
                CankeypadBacklightColorCombo.AddOption("Yellow/Green", 9);
                CankeypadBacklightColorCombo.Link(settingsHandler["CAN Keypad Backcolor"]);
                formGen.AddOneLineItem(CankeypadBacklightColorCombo, "Backlight color", "");

                FenleLin.ECUGuiCtrl.LinkedComboBox StartupLedShowCombo = new FenleLin.ECUGuiCtrl.LinkedComboBox();
                StartupLedShowCombo.AddOption("Off", 0);
                StartupLedShowCombo.AddOption("Led show", 1);
                StartupLedShowCombo.AddOption("Flash", 2);
                StartupLedShowCombo.Link(settingsHandler["CAN Keypad Ledshow"]);
                formGen.AddOneLineItem(StartupLedShowCombo, "Startup Led Show", "");

                FormGenButton WriteToKeypadBtn = new FormGenButton();
                WriteToKeypadBtn.Visible = true;
                WriteToKeypadBtn.BackColor = Color.Transparent;
                WriteToKeypadBtn.Text = "Write to Keypad";
                WriteToKeypadBtn.Width = 140;
                formGen.AddOneLineItem(WriteToKeypadBtn, "", "", (int)AutoFormGenerator.Groups.CheckboxRow);

                WriteToKeypadBtn.Click += delegate (object sender, EventArgs e) {
                    if (ecuComOnline)
                    {

                        // This button sends ECUCOMMAND_CANKEYPAD_SETUP. It is gated on
                        // ecuComOnline and confirmed with a message in the same way as the lambda
                        // page.
                        AddGeneralECUCommand((ushort)ECUCommandHandler.ECUCOMMAND_CANKEYPAD.ECUCOMMAND_CANKEYPAD_SETUP, (ushort)0, (ushort)0);

                        MessageBox.Show("Command sent! Restart the keypad to apply the new settings.");
                    }
                };


                formGen.AddGroupBox("Keypad Protocol setup");

                FenleLin.ECUGuiCtrl.LinkedComboBox ProtocolCombo = new FenleLin.ECUGuiCtrl.LinkedComboBox();
                ProtocolCombo.AddOption("J1939", 0);
                ProtocolCombo.AddOption("CANOpen", 1);
                ProtocolCombo.Link(settingsHandler["CAN Keypad Protocol"]);
                formGen.AddOneLineItem(ProtocolCombo, "Keypad Protocol", "");

                CaltaVex.LinkedNumericTextBox VoltageOut1TextBox = new CaltaVex.LinkedNumericTextBox();
                // Hexadecimal is set so the ID box works in hex, which matches the "0x15 default"
                // hint.
                VoltageOut1TextBox.Hexadecimal = true;
                VoltageOut1TextBox.Link(settingsHandler["CAN Keypad CANOpenID"]);
                // This row is in Groups.AsInCheckBoxRow, so the protocol handler below hides or
                // shows it.
                formGen.AddOneLineItem(VoltageOut1TextBox, "Current CANOpen ID", "(0x15 default)", (int)AutoFormGenerator.Groups.AsInCheckBoxRow);

                Label noteLabel2 = new Label { ForeColor = Color.White, AutoSize = true };
                noteLabel2.Text =
                      "This changes what protocol the keypad uses. FenleLin always uses J1939." + Environment.NewLine
                    + "Use this function to reprogram the keypad from CAN-Open to J1939 if needed.";

                // The note and the button below use Groups.CheckboxRow, so the protocol handler
                // leaves them visible whichever protocol is chosen.
                formGen.AddOneLineItem(noteLabel2, "", "", (int)AutoFormGenerator.Groups.CheckboxRow);

                FormGenButton WriteToKeypad2Btn = new FormGenButton();
                WriteToKeypad2Btn.Visible = true;
                WriteToKeypad2Btn.BackColor = Color.Transparent;
                WriteToKeypad2Btn.Text = "Write to Keypad";
                WriteToKeypad2Btn.Width = 140;
                formGen.AddOneLineItem(WriteToKeypad2Btn, "", "", (int)AutoFormGenerator.Groups.CheckboxRow);

                WriteToKeypad2Btn.Click += delegate (object sender, EventArgs e) {
                    if (ecuComOnline)
                    {

                        // The protocol section sends ECUCOMMAND_CANKEYPAD_RESET, a different
                        // command code from the setup button above, again with two zero arguments.
                        AddGeneralECUCommand((ushort)ECUCommandHandler.ECUCOMMAND_CANKEYPAD.ECUCOMMAND_CANKEYPAD_RESET, (ushort)0, (ushort)0);

                        MessageBox.Show("Command sent! Restart the keypad to apply the new settings.");
                    }
                };



                //EvtHandlerSetup
                EventHandler generalESettingsEvtHandler = delegate (object sender, EventArgs e) {
                    if (settingsHandler.IsLoading) { return; }

                    /*At the beginning hide the checkbox dependent elements.*/
                    formGen.HideItemGroup((int)AutoFormGenerator.Groups.AsInCheckBoxRow);

                    // Example: J1939 (0) shows the Current CANOpen ID row; CANOpen (1) leaves it
                    // hidden after the hide call above.
                    if (ProtocolCombo.Setting.ValueIntNoScaleNativeUnit == 0) /*0:J1939*/
                    {
                        formGen.ShowItemGroup((int)AutoFormGenerator.Groups.AsInCheckBoxRow);
                    }


                    formGen.ArangeControls();
                };

                // Loaded values, changed selections and the end of loading all rerun the handler,
                // and the direct call sets the starting state.
                ProtocolCombo.Setting.SettingLoaded += generalESettingsEvtHandler;
                ProtocolCombo.SelectedIndexChanged += generalESettingsEvtHandler;
                settingsHandler.LoadingCompleted += generalESettingsEvtHandler;
                generalESettingsEvtHandler.Invoke(this, new EventArgs());
            };

        }
        /// <summary>
        /// Adds the keypad 1 page for either the main ECU or a PDM, and is the only method in this
        /// file that returns its tree node. Setting names are built from ecuIndex; for example,
        /// Pdm1 gives "CAN PDM Keypad 1 Buttoncount" and MAINECU gives "CAN ECU Keypad 1
        /// Buttoncount".
        /// </summary>
        private TreeNode AddSettingsPage_CANKeypadGeneral(TreeNode treeNodeParent, ECUSetting.ControllerId ecuIndex)
        {
            string ECUTextPart;
            // Every id other than MAINECU, not only Pdm1, gets the "PDM" text in its setting
            // names.
            if (ecuIndex == ECUSetting.ControllerId.MAINECU) ECUTextPart = "ECU";
            else ECUTextPart = "PDM";

            string titleText = "Keypad 1 settings";
            // Only Pdm1 gets the "PDM " title prefix. Any other non-MAINECU id keeps the plain
            // title but still uses "PDM" setting names.
            if (ecuIndex == ECUSetting.ControllerId.Pdm1) titleText = "PDM " + titleText;

            SettingsPanelPage SettingsPage = new SettingsPanelPage(titleText, this, "settings-can_keypad-keypad_settings");

            System.Windows.Forms.TreeNode treeNodeTmp;
            treeNodeTmp = AddSettingsPage(SettingsPage, treeNodeParent);

            // Both branches register the same dependency on "HaveCAN Keypad1" with values 1 and 2,
            // so the page's visibility does not depend on ecuIndex.
            if (ecuIndex == ECUSetting.ControllerId.Pdm1)
            {
                TabPageHideHandler hideHandlerPdm = new TabPageHideHandler(treeNodeParent, treeNodeTmp);
                hideHandlerPdm.AddSettingDependency(settingsHandler["HaveCAN Keypad1"], new int[] { 1, 2 }); //if keypad is first keypad is different
            }
            else
            {
                TabPageHideHandler hideHandlerE = new TabPageHideHandler(treeNodeParent, treeNodeTmp);
                hideHandlerE.AddSettingDependency(settingsHandler["HaveCAN Keypad1"], new int[] { 1, 2 }); //if keypad is first keypad is different
            }

            SettingsPage.CreatePageEvent += delegate (object a, EventArgs b)
            {
                AutoFormGenerator formGen = new AutoFormGenerator(SettingsPage);

                formGen.AddGroupBox("Keypad 1 settings");

                FenleLin.ECUGuiCtrl.LinkedComboBox KeypadTypeCombo = new FenleLin.ECUGuiCtrl.LinkedComboBox();
                KeypadTypeCombo.AddOption("Not used", 0);
                KeypadTypeCombo.AddOption("Blink Marine, 4-buttons", 4);
                KeypadTypeCombo.AddOption("Blink Marine, 6-buttons", 6);
                KeypadTypeCombo.AddOption("Blink Marine, 8-buttons", 8);
                KeypadTypeCombo.AddOption("Blink Marine, 12-buttons", 12);
                // The Blink Marine 15-button option pairs with 16, while Motec 15-buttons pairs
                // with 15. This keeps the two 15-button choices distinct values.
                KeypadTypeCombo.AddOption("Blink Marine, 15-buttons", 16);
                // The Motec option is offered only on the Pdm1 page.
                if (ecuIndex == ECUSetting.ControllerId.Pdm1)
                {
                    KeypadTypeCombo.AddOption("Motec, 15-buttons", 15);
                }
                KeypadTypeCombo.Link(settingsHandler["CAN " + ECUTextPart + " Keypad 1 Buttoncount"]);
                formGen.AddOneLineItem(KeypadTypeCombo, "Keypad", "");

                // The backlight rows exist only on the Pdm1 page; for any other id the page holds
                // just the keypad type combo.
                if (ecuIndex == ECUSetting.ControllerId.Pdm1)
                {
                    FenleLin.ECUGuiCtrl.LinkedComboBox KeypadBacklightControl = new FenleLin.ECUGuiCtrl.LinkedComboBox();
                    // The numbers 0, 60 and 300 match the off delays in their labels counted in
                    // seconds. "Always on" pairs with 65535.
                    KeypadBacklightControl.AddOption("Always on", 65535);
                    KeypadBacklightControl.AddOption("On/Off with Ignition on (no off delay)", 0);
                    KeypadBacklightControl.AddOption("On/Off with Ignition on (1 min off delay)", 60);
                    KeypadBacklightControl.AddOption("On/Off with Ignition on (5 min off delay)", 300);
                    KeypadBacklightControl.Link(settingsHandler["CAN " + ECUTextPart + " Keypad 1 Offdelay"]);
                    formGen.AddOneLineItem(KeypadBacklightControl, "Backlight control", "");

                    CaltaVex.LinkedNumericTextBox BacklightLOFF = new CaltaVex.LinkedNumericTextBox();
                    BacklightLOFF.Link(settingsHandler["CAN " + ECUTextPart + " Keypad 1 Backlight LOFF"]);
                    // "0-63" is only hint text beside the box; nothing in this method checks the
                    // entered value against that range.
                    formGen.AddOneLineItem(BacklightLOFF, "Backlight level, lights off", "0-63");

                    CaltaVex.LinkedNumericTextBox BacklightLON = new CaltaVex.LinkedNumericTextBox();
                    BacklightLON.Link(settingsHandler["CAN " + ECUTextPart + " Keypad 1 Backlight LON"]);
                    formGen.AddOneLineItem(BacklightLON, "Backlight level, lights on", "0-63");
                }


                // The handler only re-lays out controls, since none of this page's rows change
                // visibility.
                EventHandler generalESettingsEvtHandler = delegate (object sender, EventArgs e) {
                    if (settingsHandler.IsLoading) { return; }
                    formGen.ArangeControls();
                };

                settingsHandler.LoadingCompleted += generalESettingsEvtHandler;
                generalESettingsEvtHandler.Invoke(this, new EventArgs());
            };

            // The caller gets the node that was added under treeNodeParent.
            return treeNodeTmp;
        }
        #endregion
    }
}
