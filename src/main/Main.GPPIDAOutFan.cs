/*
 * Builds the lazily created settings pages for the user PID channels, ignition output modes,
 * analog outputs, TracMod analog outputs and radiator fan control, plus a reusable condition row
 * and a timer tick that repeats a starter command. Each page method creates a page, adds it under
 * the parent tree node, and ties the node's visibility to other settings or the ECU type. The
 * page's controls are only built when CreatePageEvent fires, and they link straight to entries in
 * the shared settingsHandler. Pages with optional fields use a visibility handler that hides every
 * conditional group, shows those the current values allow, and then re-lays out the form. That
 * handler does nothing while settings are loading and runs again on LoadingCompleted.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;
using FenleLin.ECUCom;
using FenleLin.ECUGuiCtrl;
using CaltaVex;
using FenleLin.Helpers;
using System.Diagnostics;
using SourceGrid;
using System.Timers;

namespace main
{
    public partial class Main : Form
    {
        /// <summary>
        /// Adds the page for user PID channel chNr, including its tree-node rename handling, its
        /// visibility dependencies and its deferred form layout.
        /// </summary>
        private void AddSettingsPage_GPPIDSettings(TreeNode treeNodeParent, int chNr)
        {
            // The last argument is offset by channel, so chNr 1 gives 76 and chNr 4 gives 79. The
            // page name comes from GetGPPIDPageName, which is called again on every rename.
            SettingsPanelPage SettingsPage = new SettingsPanelPage(GetGPPIDPageName(chNr), this, "output_functions-user_pid", 76 + chNr-1);
            TreeNode thisNode = AddSettingsPage(SettingsPage, treeNodeParent);
            //manage page hide/show
            TabPageHideHandler hideHandler = new TabPageHideHandler(treeNodeParent, thisNode);

            // Only channels 1 to 4 get dependencies. Any other chNr leaves hideHandler with none.
            // Each channel is tied to two output-pin values taken from allOutputPinsSettingsList.
            if (chNr == 1)
            {
                hideHandler.AddSettingDependency(allOutputPinsSettingsList, 191);
                hideHandler.AddSettingDependency(allOutputPinsSettingsList, 193);
            } else if (chNr == 2)
            {
                hideHandler.AddSettingDependency(allOutputPinsSettingsList, 192);
                hideHandler.AddSettingDependency(allOutputPinsSettingsList, 194);
            }
            else if (chNr == 3)
            {
                hideHandler.AddSettingDependency(allOutputPinsSettingsList, 225);
                hideHandler.AddSettingDependency(allOutputPinsSettingsList, 227);
            }
            else if (chNr == 4)
            {
                hideHandler.AddSettingDependency(allOutputPinsSettingsList, 226);
                hideHandler.AddSettingDependency(allOutputPinsSettingsList, 228);
            }

            // This is registered outside CreatePageEvent, so the tree label follows the
            // description text even if the page has never been opened. Tag is set first because
            // the page Name is copied from it.
            settingsHandler[$"GPPID{chNr} Textname"].SettingChanged += delegate (object a, EventArgs b) {
                thisNode.Tag = GetGPPIDPageName(chNr);
                SettingsPage.Name = thisNode.Tag as string;
                UpdateTreeNodeName(thisNode);
            };

            // The controls are built only when the page is first created. The closures capture
            // chNr, SettingsPage and formGen, so each channel's controls read and write only that
            // channel's "GPPID{chNr} ..." settings.
            SettingsPage.CreatePageEvent += delegate (object a, EventArgs b) {
                AutoFormGenerator formGen = new AutoFormGenerator(SettingsPage);

                formGen.AddGroupBox($"User PID {chNr}");
                {
                    LinkedTextBox LTB = new LinkedTextBox();
                    LTB.Link(settingsHandler[$"GPPID{chNr} Textname"]);
                    formGen.AddOneLineItem(LTB, "Description");
                }

                // This is declared outside its brace block so visHandler can read it later. The
                // option values are not sequential: test mode is 100, not 3, and visHandler tests
                // for that exact value.
                LinkedComboBox EnableCombo = new LinkedComboBox();
                {
                    EnableCombo.AddOption("Disabled", 0);
                    EnableCombo.AddOption("Test mode (set duty)", 100);
                    EnableCombo.AddOption("Enabled, always active", 1);
                    EnableCombo.AddOption("Enabled, with enable input", 2);
                    EnableCombo.Link(settingsHandler[$"GPPID{chNr} Enable"]);
                    formGen.AddOneLineItem(EnableCombo, "Control enabled");
                }

                {
                    LinkedNumericTextBox LTB = new LinkedNumericTextBox();
                    LTB.Link(settingsHandler[$"GPPID{chNr} TestDuty"]);
                    // Item group 104 holds the test duty field, which visHandler shows only for
                    // the Disabled (0) and Test mode (100) choices.
                    formGen.AddOneLineItem(LTB, "Test duty", "%", 104);
                }
                
                formGen.AddGroupBox("Controller settings");
                {
                    LinkedRTSelectControl RTSelect = new LinkedRTSelectControl(realtimeDataHandler, true);
                    RTSelect.Link(settingsHandler[$"GPPID{chNr} Process RT Index"]);
                    formGen.AddOneLineItem(RTSelect, "Process variable");
                }
                // Mode value 0 (Solenoid Control) is the only case in which visHandler shows group
                // 103, the solenoid deadtime field.
                LinkedComboBox ModeCombo = new LinkedComboBox();
                {
                    ModeCombo.AddOption("Solenoid Control", 0);
                    ModeCombo.AddOption("Motor Control", 1);
                    ModeCombo.Link(settingsHandler[$"GPPID{chNr} Mode"]);
                    formGen.AddOneLineItem(ModeCombo, "Mode");
                }

                formGen.AddGroupBox("Target Value");
                {
                    // CreateLinkTableHelper builds the table controller from the named setting,
                    // and this group box receives it.
                    LinkedTableControllerDynamicTable LTC = CreateLinkTableHelper($"GPPID{chNr} Setpoint Table", formGen);
                    formGen.AddTableController(LTC, "Target Value", "", "X", "Y");
                }

                formGen.AddGroupBox("PWM Output");
                {
                    LinkedNumericTextBox LTB = new LinkedNumericTextBox();
                    LTB.Link(settingsHandler[$"GPPID{chNr} PWM Freq"]);
                    formGen.AddOneLineItem(LTB, "PWM Frequency", "Hz");
                }

                {
                    LinkedNumericTextBox LTB = new LinkedNumericTextBox();
                    LTB.Link(settingsHandler[$"GPPID{chNr} Deadtime"]);
                    // Group 103 is shown only in solenoid mode, as decided in visHandler.
                    formGen.AddOneLineItem(LTB, "Solenoid Deadtime", "ms", 103);
                }

                {
                    LinkedNumericTextBox LTB = new LinkedNumericTextBox();
                    LTB.Link(settingsHandler[$"GPPID{chNr} MinDuty"]);
                    formGen.AddOneLineItem(LTB, "Min duty", "%");
                }

                {
                    LinkedNumericTextBox LTB = new LinkedNumericTextBox();
                    LTB.Link(settingsHandler[$"GPPID{chNr} MaxDuty"]);
                    formGen.AddOneLineItem(LTB, "Max duty", "%");
                }


                formGen.AddGroupBox("PID Controller Settings");
                {
                    LinkedNumericTextBox LTB = new LinkedNumericTextBox();
                    LTB.Link(settingsHandler[$"GPPID{chNr} PID Freq"]);
                    formGen.AddOneLineItem(LTB, "PID Frequency", "Hz");
                }

                {
                    LinkedNumericTextBox LTB = new LinkedNumericTextBox();
                    LTB.Link(settingsHandler[$"GPPID{chNr} PGain"]);
                    formGen.AddOneLineItem(LTB, "P Gain", "%/100");
                }

                {
                    LinkedNumericTextBox LTB = new LinkedNumericTextBox();
                    LTB.Link(settingsHandler[$"GPPID{chNr} IGain"]);
                    formGen.AddOneLineItem(LTB, "I Gain", "%/s/100");
                }

                {
                    LinkedNumericTextBox LTB = new LinkedNumericTextBox();
                    LTB.Link(settingsHandler[$"GPPID{chNr} DGain"]);
                    formGen.AddOneLineItem(LTB, "D Gain", "%/100/s");
                }

                {
                    LinkedComboBox DTermFilterCombo = new LinkedComboBox();
                    DTermFilterCombo.AddOption("No filter", 0);
                    DTermFilterCombo.AddOption("Low (fast processes)", 1);
                    DTermFilterCombo.AddOption("Medium", 2);
                    DTermFilterCombo.AddOption("High (slow processes)", 3);
                    DTermFilterCombo.Link(settingsHandler[$"GPPID{chNr} DTerm Filter"]);
                    formGen.AddOneLineItem(DTermFilterCombo, "D Filter");
                }

                LinkedComboBox ILimiterEnableCombo = new LinkedComboBox();
                {
                    ILimiterEnableCombo.AddOption("Disabled", 0);
                    ILimiterEnableCombo.AddOption("Enabled", 1);
                    ILimiterEnableCombo.Link(settingsHandler[$"GPPID{chNr} ILimiter Enable"]);
                    formGen.AddOneLineItem(ILimiterEnableCombo, "I Limiter Table Enabled");
                }
                {
                    LinkedTableControllerDynamicTable LTC = CreateLinkTableHelper($"GPPID{chNr} ILimiter Table", formGen);
                    formGen.AddTableController(LTC, "I Limiter Table", "%", "X", "Y", 101);
                }

                // A nonzero feed-forward enable value shows the feed-forward table in group 102.
                LinkedComboBox FFEnableCombo = new LinkedComboBox();
                {
                    FFEnableCombo.AddOption("Disabled", 0);
                    FFEnableCombo.AddOption("Enabled", 1);
                    FFEnableCombo.Link(settingsHandler[$"GPPID{chNr} FF Enable"]);
                    formGen.AddOneLineItem(FFEnableCombo, "Feed-forward enabled");
                }
                
                {
                    LinkedTableControllerDynamicTable LTC = CreateLinkTableHelper($"GPPID{chNr} FF Table", formGen);
                    formGen.AddTableController(LTC, "Feed-forward", "%", "X", "Y", 102);
                }

                //events for hiding
                EventHandler visHandler = delegate (Object sender, EventArgs e) {
                    // During a settings load the values can be half-applied, so the handler skips
                    // its work. The LoadingCompleted subscription below reruns it once everything
                    // is in place.
                    if (settingsHandler.IsLoading) return;
                    // Hiding all four groups first makes each group's visibility depend only on
                    // the current values, never on what the previous run showed.
                    formGen.HideItemGroup(101);
                    formGen.HideItemGroup(102);
                    formGen.HideItemGroup(103);
                    formGen.HideItemGroup(104);
                    if (ILimiterEnableCombo.Setting.ValueIntNoScaleNativeUnit != 0) formGen.ShowItemGroup(101);
                    if (FFEnableCombo.Setting.ValueIntNoScaleNativeUnit != 0) formGen.ShowItemGroup(102);
                    if (ModeCombo.Setting.ValueIntNoScaleNativeUnit == 0) formGen.ShowItemGroup(103);
                    // For example, an Enable value of 2 (with enable input) leaves group 104
                    // hidden, while 0 or 100 shows the test duty field.
                    if ((EnableCombo.Setting.ValueIntNoScaleNativeUnit == 0) || (EnableCombo.Setting.ValueIntNoScaleNativeUnit == 100)) formGen.ShowItemGroup(104);
                    // Re-layout is needed after show/hide so the remaining rows close up without
                    // gaps.
                    formGen.ArangeControls();
                };
                // Each combo is hooked both to its setting's load event and to its own selection
                // change, so values read from a file and edits made by the user both refresh
                // visibility.
                ILimiterEnableCombo.Setting.SettingLoaded += visHandler;
                ILimiterEnableCombo.SelectedIndexChanged += visHandler;
                FFEnableCombo.Setting.SettingLoaded += visHandler;
                FFEnableCombo.SelectedIndexChanged += visHandler;
                ModeCombo.Setting.SettingLoaded += visHandler;
                ModeCombo.SelectedIndexChanged += visHandler; 
                EnableCombo.Setting.SettingLoaded += visHandler;
                EnableCombo.SelectedIndexChanged += visHandler;
                settingsHandler.LoadingCompleted += visHandler;
                //hide
                visHandler(this, EventArgs.Empty);
            };
        }

        /// <summary>
        /// Adds one activation-condition row: a realtime variable selector, a compare operator, a
        /// compare value and a live Active/Inactive label. createGroup false appends the row to the
        /// current group box, and hideID is given to both the group and the row.
        /// </summary>
        private void AddGPPWMGPOCondition(AutoFormGenerator formGen, string condName, string condPrefix, int hideID = 0, bool forPDM = false, bool createGroup = true)
        {
            if (createGroup) formGen.AddGroupBox(condName, hideID);
            //activation condition
            LinkedRTSelectControl rtSelectCtrl = new LinkedRTSelectControl(realtimeDataHandler);
            // forPDM limits the selector to PDM items.
            rtSelectCtrl.ShowOnlyPDMItems = forPDM;
            // All three controls link to settings formed from condPrefix plus " ID", " Op" and "
            // Compare", so the caller's prefix must match existing settings.
            rtSelectCtrl.Link(settingsHandler[$"{condPrefix} ID"]);

            LinkedComboBox AOperatorCombo = new LinkedComboBox();
            AddOperationOptionsToGPOCombo(AOperatorCombo, false, false);
            AOperatorCombo.Link(settingsHandler[$"{condPrefix} Op"]);

            LinkedNumericTextBox ACompareValueEdit = new LinkedNumericTextBox();
            ACompareValueEdit.Link(settingsHandler[$"{condPrefix} Compare"]);

            Label statusLabel = new Label();
            statusLabel.Text = "[Inactive]";
            statusLabel.ForeColor = Color.Red;
            statusLabel.TextAlign = ContentAlignment.MiddleLeft;
            // The operator combo and compare box are passed as extra controls, so they sit on the
            // same line as the variable selector.
            formGen.AddOneLineItem(rtSelectCtrl, "Variable", "", hideID, AOperatorCombo, ACompareValueEdit);
            formGen.AddControlAfterDescText(rtSelectCtrl, statusLabel);

            // Runs when the selected variable ID changes. It rescales the compare setting to the
            // chosen realtime item, shows that item's unit, and pulls the value back into range.
            // It does nothing if the ID matches no realtime item.
            EventHandler changeCompTypeHandler = delegate (object sender, EventArgs e) {
                int SelRTIDOffset = settingsHandler[$"{condPrefix} ID"].ValueIntNoScaleNativeUnit;

                EcuParameter Item = realtimeDataHandler[SelRTIDOffset];

                if (Item == null) return;

                //scale to RT data item
                settingsHandler[$"{condPrefix} Compare"].LinkScaleAndRangeToRTDataItem(Item);
                // The unit shown next to the variable selector follows the selected realtime item.
                formGen.ChangeDescText(rtSelectCtrl, Item.Unit);

                //update range limits
                ACompareValueEdit.UpdateLink(this, EventArgs.Empty);
                // For example, if the new item's range is 0 to 100 and the stored compare value is
                // 150, the value is reset to 0, which is MinRange. During loading no reset
                // happens, so loaded values are kept as they are.
                if (((ACompareValueEdit.DoubleValue > ACompareValueEdit.MaxRange)
                   || (ACompareValueEdit.MinRange > ACompareValueEdit.DoubleValue))
                    && (!settingsHandler.IsLoading)
                    ) {
                    ACompareValueEdit.Setting.ValueDouble = ACompareValueEdit.MinRange;
                    // The loaded event is raised so controls linked to this setting show the reset
                    // value.
                    ACompareValueEdit.Setting.SendLoadedEvent();
                }
            };

            // Refreshes the compare box's unit text when realtime item availability changes. If
            // the selected ID has no item yet, the text is left unchanged.
            EventHandler unitUpdateHandler = delegate (object sender, EventArgs e) {
                int SelRTIDOffset = settingsHandler[$"{condPrefix} ID"].ValueIntNoScaleNativeUnit; 
                if (realtimeDataHandler[SelRTIDOffset] != null) {
                    formGen.ChangeDescText(ACompareValueEdit, realtimeDataHandler[SelRTIDOffset].Unit); 
                }
            };
            // oldValue is captured separately for each condition row. It starts false to match the
            // initial "[Inactive]" label, so the label is only rewritten when the evaluated state
            // flips.
            bool oldValue = false;
            realtimeDataHandler.UpdateEvent += delegate (object sender, EventArgs e) {
                // The state is evaluated from the current UI selections on every realtime update.
                // Comparing it with oldValue avoids repainting the label each time.
                bool value_Ch = GPOutput_EvalCH(rtSelectCtrl.SelectedIndex, AOperatorCombo.SelectedIndex, ACompareValueEdit.DoubleValue, 0.0, 0,0);
                if (value_Ch != oldValue) {
                    if (value_Ch)
                    {
                        statusLabel.Text = "[Active]";
                        statusLabel.ForeColor = Color.Lime;
                    }
                    else
                    {
                        statusLabel.Text = "[Inactive]";
                        statusLabel.ForeColor = Color.Red;
                    }
                    oldValue = value_Ch;
                }
            };
            realtimeDataHandler.ItemAvailabilityUpdateEvent += unitUpdateHandler;
            // Subscribing to the ID setting's change event keeps the compare scale and range in
            // step with the chosen variable.
            settingsHandler[$"{condPrefix} ID"].SettingChanged += changeCompTypeHandler;

            //trigger an update to refresh limits and format of displayed text for compare conditions
            unitUpdateHandler(this, EventArgs.Empty);
            // Running both handlers once at build time sets the units and limits before any event
            // has fired.
            changeCompTypeHandler(this, EventArgs.Empty);
        }

        //*********************************************************************************************************************
        private void AddSettingsPage_GEN2IgnModeSettings(TreeNode treeNodeParent)
        {
            // Builds a page with twelve ignition output mode selectors, shown only for the
            // GEN2_RACE ECU type.
            SettingsPanelPage SettingsPage = new SettingsPanelPage("Ignition output modes", this, "", 79);
            TreeNode thisNode = AddSettingsPage(SettingsPage, treeNodeParent);
            //manage page hide/show
            TabPageHideHandler hideHandler = new TabPageHideHandler(treeNodeParent, thisNode);
            hideHandler.AddVersionDependency(settingsHandler, ECUSettingsHandler.ECUTypes.GEN2_RACE);


            SettingsPage.CreatePageEvent += delegate (object a, EventArgs b) {
                AutoFormGenerator formGen = new AutoFormGenerator(SettingsPage);

                formGen.AddGroupBox("Ignition output modes");

                {
                    Label labelFrame = new Label();
                    labelFrame.ForeColor = Color.White;
                    labelFrame.AutoSize = true;
                    labelFrame.Text = "5/12V driving is used for 99% of all ignition\u00A0systems." + Environment.NewLine +
                        "Switch to ground is used for some older ignition\u00A0systems, and is used for driving other functions than ignition." + Environment.NewLine +
                        "\"Switch to ground\" should NOT be used to drive ignition coils directly. This can damage the ECU.";
                    formGen.AddOneLineItem(labelFrame, "");
                }

                // Outputs 1 to 12 each get a combo linked to "IgnOut {i} Mode" and their own item
                // group i+100, so 101 to 112. Nothing on this page hides those groups.
                for (int i = 1; i <= 12; i++) {
                    LinkedComboBox IgnOutModeCombo = new LinkedComboBox();
                    IgnOutModeCombo.AddOption("5/12V push pull", 0);
                    IgnOutModeCombo.AddOption("Switch to ground", 1);
                    IgnOutModeCombo.Link(settingsHandler[$"IgnOut {i} Mode"]);
                    formGen.AddOneLineItem(IgnOutModeCombo, $"Ignition out  {i} mode", "", i+100);
                }
                formGen.ArangeControls();
            };
        }

        /// <summary>
        /// Adds the Pro analog output page for aoutNr, holding one output-voltage table, shown only
        /// for the PRO ECU type.
        /// </summary>
        private void AddSettingsPage_ProAOUTSettings(TreeNode treeNodeParent, int aoutNr)
        {
            string PageName = $"Analog output {aoutNr}";
            // Output 3 is labelled as the 5-10V supply output, and every other number is labelled
            // 0-5V.
            if (aoutNr == 3) PageName += " (5-10V supply)";
            else PageName += " (0-5V)";

            // The last argument is offset by output number: output 1 gives 79, 2 gives 80 and 3
            // gives 81.
            SettingsPanelPage SettingsPage = new SettingsPanelPage(PageName, this, "", 79+aoutNr-1);
            TreeNode thisNode = AddSettingsPage(SettingsPage, treeNodeParent);
            //manage page hide/show
            TabPageHideHandler hideHandler = new TabPageHideHandler(treeNodeParent, thisNode);
            hideHandler.AddVersionDependency(settingsHandler, ECUSettingsHandler.ECUTypes.PRO);


            SettingsPage.CreatePageEvent += delegate (object a, EventArgs b) {
                AutoFormGenerator formGen = new AutoFormGenerator(SettingsPage);

                formGen.AddGroupBox($"Analog output {aoutNr}");
                {
                    // The table setting name includes aoutNr, so each page edits its own "Pro AOUT
                    // {aoutNr} Table".
                    LinkedTableControllerDynamicTable LTC = CreateLinkTableHelper($"Pro AOUT {aoutNr} Table", formGen);
                    formGen.AddTableController(LTC, "Output voltage", "voltage (V)", "X", "Y");
                }
                formGen.ArangeControls();
            };
        }

        /// <summary>
        /// Adds the page for TracMod analog output 1, with an enable combo and an output-voltage
        /// table.
        /// </summary>
        private void AddSettingsPage_TracModAOUT1Settings(TreeNode treeNodeParent)
        {
            string PageName = $"TracMod Analog output 1";

            SettingsPanelPage SettingsPage = new SettingsPanelPage(PageName, this, "", 82);
            TreeNode thisNode = AddSettingsPage(SettingsPage, treeNodeParent);
            //manage page hide/show
            TabPageHideHandler hideHandler = new TabPageHideHandler(treeNodeParent, thisNode);
            // The page's visibility is tied to the "HaveCAN TracMod" setting, using the listed
            // values as they stand.
            hideHandler.AddSettingDependency(settingsHandler["HaveCAN TracMod"], 1, 2, 172, 255);

            SettingsPage.CreatePageEvent += delegate (object a, EventArgs b) {
                AutoFormGenerator formGen = new AutoFormGenerator(SettingsPage);

                formGen.AddGroupBox($"TracMod Analog output 1");
                {
                    LinkedComboBox EnableCombo = new LinkedComboBox();
                    EnableCombo.AddOption("Disabled", 0);
                    EnableCombo.AddOption("Enabled", 1);
                    EnableCombo.Link(settingsHandler[$"TracMod AOUT 1 Enable"]);
                    formGen.AddOneLineItem(EnableCombo, $"Enable");
                }
                {
                    LinkedTableControllerDynamicTable LTC = CreateLinkTableHelper($"TracMod AOUT 1 Table", formGen);
                    formGen.AddTableController(LTC, "Output voltage", "voltage (V)", "X", "Y");
                }
                formGen.ArangeControls();
            };
        }

        /// <summary>
        /// Matches the output 1 page except for the setting names, which use 2, and the page index
        /// 83.
        /// </summary>
        private void AddSettingsPage_TracModAOUT2Settings(TreeNode treeNodeParent)
        {
            string PageName = $"TracMod Analog output 2";

            SettingsPanelPage SettingsPage = new SettingsPanelPage(PageName, this, "", 83);
            TreeNode thisNode = AddSettingsPage(SettingsPage, treeNodeParent);
            //manage page hide/show
            TabPageHideHandler hideHandler = new TabPageHideHandler(treeNodeParent, thisNode);
            // This uses the same visibility dependency as output 1, so both TracMod pages appear
            // and disappear together.
            hideHandler.AddSettingDependency(settingsHandler["HaveCAN TracMod"], 1, 2, 172, 255);

            SettingsPage.CreatePageEvent += delegate (object a, EventArgs b) {
                AutoFormGenerator formGen = new AutoFormGenerator(SettingsPage);

                formGen.AddGroupBox($"TracMod Analog output 2");
                {
                    LinkedComboBox EnableCombo = new LinkedComboBox();
                    EnableCombo.AddOption("Disabled", 0);
                    EnableCombo.AddOption("Enabled", 1);
                    EnableCombo.Link(settingsHandler[$"TracMod AOUT 2 Enable"]);
                    formGen.AddOneLineItem(EnableCombo, $"Enable");
                }
                {
                    LinkedTableControllerDynamicTable LTC = CreateLinkTableHelper($"TracMod AOUT 2 Table", formGen);
                    formGen.AddTableController(LTC, "Output voltage", "voltage (V)", "X", "Y");
                }
                formGen.ArangeControls();
            };
        }

        /// <summary>
        /// Adds the radiator fan page. Its fields are shown or hidden according to which fan output
        /// functions are assigned to output pins and whether post-shutdown cooling is enabled.
        /// </summary>
        private void AddSettingsPage_FanCtrlSettings(TreeNode treeNodeParent)
        {
            SettingsPanelPage SettingsPage = new SettingsPanelPage("Radiator fan control", this, "output_functions-engine_fan", 84);
            TreeNode thisNode = AddSettingsPage(SettingsPage, treeNodeParent);
            //manage page hide/show
            TabPageHideHandler hideHandler = new TabPageHideHandler(treeNodeParent, thisNode);
            // The tree node depends on the output pins being assigned either of the two listed
            // values, and visHandler uses the same two values for groups 2 and 3.
            hideHandler.AddSettingDependency(allOutputPinsSettingsList, 109, 156);

            SettingsPage.CreatePageEvent += delegate (object a, EventArgs b) {
                AutoFormGenerator formGen = new AutoFormGenerator(SettingsPage);

                formGen.AddGroupBox("Radiator fan control");

                {
                    LinkedNumericTextBox LTB = new LinkedNumericTextBox();
                    LTB.Link(settingsHandler["Fan Ctrl Temp"]);
                    // Group 2: the first start temperature is shown only when some output pin has
                    // value 109.
                    formGen.AddOneLineItem(LTB, "Start temperature 1", Units.TemperatureUnit(), 2);
                }

                {
                    LinkedNumericTextBox LTB = new LinkedNumericTextBox();
                    LTB.Link(settingsHandler["Fan Ctrl Temp2"]);
                    // Group 3: the second start temperature is shown only when some output pin has
                    // value 156.
                    formGen.AddOneLineItem(LTB, "Start temperature 2", Units.TemperatureUnit(), 3);
                }

                {
                    LinkedNumericTextBox LTB = new LinkedNumericTextBox();
                    LTB.Link(settingsHandler["Fan Ctrl Hysteresis"]);
                    // Hysteresis, maximum speed, AC and engine-off options are in no item group,
                    // so they are always visible.
                    formGen.AddOneLineItem(LTB, "Hysteresis", Units.TemperatureUnit());
                }

                {
                    LinkedNumericTextBox LTB = new LinkedNumericTextBox();
                    LTB.Link(settingsHandler["RadiatorFan MaxSpeed"]);
                    formGen.AddOneLineItem(LTB, "Disable above speed", Units.SpeedUnit());
                }

                {
                    LinkedComboBox ACComboBox = new LinkedComboBox();
                    ACComboBox.AddOption("Disable", 0);
                    ACComboBox.AddOption("Enable", 1);
                    ACComboBox.Link(settingsHandler["Radiator Fan on AC"]);
                    formGen.AddOneLineItem(ACComboBox, "Run fan on AC");
                }

                {
                    LinkedComboBox AftercoolComboBox = new LinkedComboBox();
                    AftercoolComboBox.AddOption("No", 0);
                    AftercoolComboBox.AddOption("Yes", 1);
                    AftercoolComboBox.Link(settingsHandler["Radiator Fan not when off"]);
                    formGen.AddOneLineItem(AftercoolComboBox, "Disable fan when engine off");
                }

                {
                    LinkedComboBox DualFanModeComboBox = new LinkedComboBox();
                    DualFanModeComboBox.AddOption("One output on at a time", 0);
                    DualFanModeComboBox.AddOption("Both outputs can be on simultaneously", 1);
                    DualFanModeComboBox.Link(settingsHandler[$"Fan Ctrl DualFanMode"]);
                    // Dual fan mode shares group 3 with the second start temperature, so it
                    // appears only with value 156.
                    formGen.AddOneLineItem(DualFanModeComboBox, "Dual Fan Mode", "", 3);
                }


                formGen.AddGroupBox("Post shutdown cooling (Requires ECU Power Hold Relay)");

                // This is declared outside its block so visHandler can read it. A nonzero value
                // shows group 1, the duration and coolant threshold.
                LinkedComboBox AfterFanEnableCombo = new LinkedComboBox();
                {
                    AfterFanEnableCombo.AddOption("Disable", 0);
                    AfterFanEnableCombo.AddOption("Enable", 1);
                    AfterFanEnableCombo.Link(settingsHandler["Fan Ctrl Aftercool Enable"]);
                    formGen.AddOneLineItem(AfterFanEnableCombo, "Post key cooldown");
                }

                {
                    LinkedNumericTextBox LTB = new LinkedNumericTextBox();
                    LTB.Link(settingsHandler["Fan Ctrl Aftercool Time"]);
                    formGen.AddOneLineItem(LTB, "Duration", "sec", 1);
                }

                {
                    LinkedNumericTextBox LTB = new LinkedNumericTextBox();
                    LTB.Link(settingsHandler["Fan Ctrl Aftercool CLT"]);
                    formGen.AddOneLineItem(LTB, "Active above coolant temp", Units.TemperatureUnit(), 1);
                }


                //visibility handlers
                EventHandler visHandler = delegate (Object sender, EventArgs e) {
                    // While loading, the handler skips its work. LoadingCompleted reruns it.
                    if (settingsHandler.IsLoading) return;
                    formGen.HideItemGroup(1);
                    formGen.HideItemGroup(2);
                    formGen.HideItemGroup(3);
                    if (AfterFanEnableCombo.Setting.ValueIntNoScaleNativeUnit != 0) formGen.ShowItemGroup(1);
                    // Any() checks every output pin setting. For example, if only one pin holds
                    // 156, groups 3 and 1 can be visible while group 2 stays hidden.
                    if (allOutputPinsSettingsList.Any(x => x.ValueIntNoScaleNativeUnit == 109)) formGen.ShowItemGroup(2);
                    if (allOutputPinsSettingsList.Any(x => x.ValueIntNoScaleNativeUnit == 156)) formGen.ShowItemGroup(3);
                    formGen.ArangeControls();
                };
                settingsHandler["Fan Ctrl Aftercool Enable"].SettingLoaded += visHandler;
                AfterFanEnableCombo.SelectedIndexChanged += visHandler;
                // Every output pin setting triggers the handler when it changes, so assigning a
                // fan function on another page updates this page's fields.
                allOutputPinsSettingsList.ForEach(x => x.SettingChanged += visHandler);
                settingsHandler.LoadingCompleted += visHandler;
                // The layout is arranged here as well, because the visHandler call below returns
                // early if settings are still loading.
                formGen.ArangeControls();

                visHandler(this, EventArgs.Empty);
            };
        }

        /// <summary>
        /// Timer tick that sends the starter command a limited number of times, counting down
        /// starterMsgCount and stopping the timer when the count runs out.
        /// </summary>
        public void Timer_Tick_StarterCmdSend(object sender, EventArgs eArgs)
        {
            // The count is decremented before it is tested. Starting from 3, the first two ticks
            // send (leaving 2 and then 1) and the third tick stops the timer at 0, so a count of N
            // sends at most N-1 messages.
            starterMsgCount--;

            // A count that is already zero or negative also disables the timer, so stray ticks
            // stop it.
            if (!(starterMsgCount > 0))
            {
                startCmdSendTimer.Enabled = false;
            }
            else
            {
                // While offline, a tick sends nothing but still uses up one count, so the
                // countdown is not extended until the link returns.
                if (ecuComOnline)
                {
                    AddGeneralECUCommand(4072, 0, 0);
                    Console.WriteLine("STARTER MSG");
                }
            }

        }
    }
    
}
