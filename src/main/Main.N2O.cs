/*
 * Builds the nitrous settings pages of the main form: one page per nitrous stage, plus a timer
 * page and a protection page. Each method adds its page to the settings tree right away, but fills
 * it only when the page raises CreatePageEvent, so the controls are built on demand. A filled page
 * links combo boxes, numeric boxes and tables to named entries of settingsHandler and tags items
 * with group numbers. It then installs an arangeEvent closure that hides the conditional groups,
 * re-shows the ones the current setting values call for and lays the form out again. Tables come
 * from CreateLinkTableHelper, which attaches the form's shared realtime, settings, freeze frame
 * and tune marker handlers.
 */
using System;
using System.Linq;
using System.Windows.Forms;

using CaltaVex;
using FenleLin.ECUGuiCtrl;
using FenleLin.ECUCom;

namespace main
{
    public partial class Main : Form
    {
        /// <summary>
        /// Adds the page for one nitrous stage under treeNodeParent. stageNr is turned into text
        /// and spliced into every setting name, so one method serves every stage: stageNr 2 reads
        /// "N2O Stage 2 Fuel Mode" and "N2O JetMode Stage 2". Several names put the number at the
        /// end rather than after "Stage", so a new item must copy the exact key form the settings
        /// use.
        /// </summary>
        private void AddSettingsPage_N2OStage(TreeNode treeNodeParent, int stageNr)
        {
            // Make strings from stage number
            string stageNrStr = stageNr.ToString();

            // Add page and hide callback
            SettingsPanelPage SettingsPage = new SettingsPanelPage("Nitrous Stage " + stageNrStr, this, "settings-nitrous-stages", 118);
            // The node returned here is handed to TabPageHideHandler together with the parent
            // node, which ties this page's tree entry to the dependency registered below.
            TreeNode thisSettingTreeNode = AddSettingsPage(SettingsPage, treeNodeParent);
            TabPageHideHandler pageHandler = new TabPageHideHandler(treeNodeParent, thisSettingTreeNode);
            // Each stage from 1 to 6 registers a dependency on allOutputPinsSettingsList with its
            // own number. Any other stageNr falls through every branch, and its page gets no
            // dependency.
            if (stageNr == 1)
                pageHandler.AddSettingDependency(allOutputPinsSettingsList, 136);
            else if (stageNr == 2)
                pageHandler.AddSettingDependency(allOutputPinsSettingsList, 137);
            else if (stageNr == 3)
                pageHandler.AddSettingDependency(allOutputPinsSettingsList, 180);
            else if (stageNr == 4)
                pageHandler.AddSettingDependency(allOutputPinsSettingsList, 181);
            else if (stageNr == 5)
                pageHandler.AddSettingDependency(allOutputPinsSettingsList, 182);
            else if (stageNr == 6)
                pageHandler.AddSettingDependency(allOutputPinsSettingsList, 183);

            // Everything inside runs when the page raises CreatePageEvent, not when the page is
            // added. The closures below capture stageNr, stageNrStr and the local controls, so
            // each stage page keeps its own set.
            SettingsPage.CreatePageEvent += delegate (object a, EventArgs b)
            {
                // Every item, group box and table on this page goes through this one generator.
                // arangeEvent later hides, shows and lays out items by the group numbers passed to
                // it here.
                AutoFormGenerator formGen = new AutoFormGenerator(SettingsPage);

                //
                // Generic setting
                //
                formGen.AddGroupBox("Stage " + stageNrStr + " settings");

                // Stage Fuel Mode
                LinkedComboBox StageFuelModeCombo = new LinkedComboBox();
                // The option values 0 and 1 are what arangeEvent reads back from the linked
                // setting. A value of 1 (dry) reveals the fuel correction selector in group 11.
                StageFuelModeCombo.AddOption("Wet (no fuel added by the ECU)", 0);
                StageFuelModeCombo.AddOption("Dry (fuel added by the ECU)", 1);
                StageFuelModeCombo.Link(settingsHandler["N2O Stage " + stageNrStr + " Fuel Mode"]);
                formGen.AddOneLineItem(StageFuelModeCombo, "Stage Fuel Mode");

                // Jet setting Mode
                LinkedComboBox JetModeCombo = new LinkedComboBox();
                JetModeCombo.AddOption("Nitrous Jet size and count", 0);
                JetModeCombo.AddOption("Manual Flow setting (PPH value)", 1);
                JetModeCombo.Link(settingsHandler["N2O JetMode Stage " + stageNrStr]);
                // Like the other mode selectors, this one is added without a group number.
                // arangeEvent's hide calls never name it, so it stays visible to switch the groups
                // it controls.
                formGen.AddOneLineItem(JetModeCombo, "Flow setting method");
                {
                    LinkedNumericTextBox linkedControl = new LinkedNumericTextBox();
                    linkedControl.Link(settingsHandler["N2O Stage " + stageNrStr + " Jet Size"]);
                    // Jet size and jet count share group 101, while the manual flow box below uses
                    // group 102. arangeEvent shows 102 when the jet mode value is 1 and 101 for
                    // any other value, so only one way of entering flow is offered at a time.
                    formGen.AddOneLineItem(linkedControl, "Nitrous Jet size", "(thousandths of an inch)", 101);
                }
                {
                    LinkedNumericTextBox linkedControl = new LinkedNumericTextBox();
                    linkedControl.Link(settingsHandler["N2O Stage " + stageNrStr + " Jet Count"]);
                    formGen.AddOneLineItem(linkedControl, "Number of jets", "(for this stage)", 101);
                }
                {
                    LinkedNumericTextBox linkedControl = new LinkedNumericTextBox();
                    linkedControl.Link(settingsHandler["N2O ManFlow Stage " + stageNrStr]);
                    // Group 102 holds only this box. It replaces the jet size and count fields
                    // when the jet mode value is 1.
                    formGen.AddOneLineItem(linkedControl, "Total stage measured flow", "Lb/hr (PPH)", 102);
                }

                // Stage type setting
                LinkedComboBox StagePWMModeCombo = new LinkedComboBox();
                StagePWMModeCombo.AddOption("On/Off", 0);
                StagePWMModeCombo.AddOption("PWM", 1);
                StagePWMModeCombo.Link(settingsHandler["N2O Stage " + stageNrStr + " PWM Mode"]);
                // A value of 1 (PWM) makes arangeEvent show group 21: frequency, opening duty, the
                // duty table, the extra table switch and the retard mode selector. On/Off leaves
                // all of them hidden.
                formGen.AddOneLineItem(StagePWMModeCombo, "Stage Type");
                {
                    LinkedNumericTextBox linkedControl = new LinkedNumericTextBox();
                    linkedControl.Link(settingsHandler["N2O Stage " + stageNrStr + " PWM Freq"]);
                    // PWM frequency and opening duty are both in group 21, so they appear only for
                    // a PWM stage.
                    formGen.AddOneLineItem(linkedControl, "PWM Frequency", "Hz", 21);
                }
                {
                    LinkedNumericTextBox linkedControl = new LinkedNumericTextBox();
                    linkedControl.Link(settingsHandler["N2O Stage " + stageNrStr + " Min Duty"]);
                    formGen.AddOneLineItem(linkedControl, "Opening duty", "%", 21);
                }

                //AddTableController
                LinkedTableControllerDynamicTable Ec1 = CreateLinkTableHelper("N2O Stage " + stageNrStr + " PWMTable", formGen);
                // The helper only builds and wires the table; this call places it on the form in
                // group 21. Its setting name gets " data" appended, so stage 1 binds to "N2O Stage
                // 1 PWMTable data".
                formGen.AddTableController(Ec1, "Solenoid Duty", "(%)", "X", "Y", 21);

                // Extra table enable/disable setting
                LinkedComboBox ExtraTableEnableCombo = new LinkedComboBox();
                ExtraTableEnableCombo.AddOption("Disable", 0);
                ExtraTableEnableCombo.AddOption("Enable", 1);
                ExtraTableEnableCombo.Link(settingsHandler["N2O Stage " + stageNrStr + " Extra Table Enable"]);
                // This switch sits in group 21 as well, so it is hidden whenever the stage is
                // On/Off. Its value is read only inside the PWM branch of arangeEvent.
                formGen.AddOneLineItem(ExtraTableEnableCombo, "Use extra adjustment table", "", 21);

                //
                // Extra adder table
                LinkedTableControllerDynamicTable Ec2 = CreateLinkTableHelper("N2O Stage " + stageNrStr + " Extra Table", formGen);
                // Group 22 is shown only when the stage is PWM and the extra table switch is 1,
                // because arangeEvent nests the second check inside the first.
                formGen.AddTableController(Ec2, "Extra Duty Table", "(+/- %)", "X", "Y", 22);

                //
                // Test solenoid
                //
                formGen.AddGroupBox("Stage " + stageNrStr + " Solenoid test");

                // Stage test enable setting
                LinkedComboBox TestEnableCombo = new LinkedComboBox();
                TestEnableCombo.AddOption("Disabled", 0);
                TestEnableCombo.AddOption("Enabled", 1);
                TestEnableCombo.Link(settingsHandler["N2O Stage " + stageNrStr + " Test Mode"]);
                // Any nonzero value shows group 120, which holds the warning text, test duty, test
                // length and the test button.
                formGen.AddOneLineItem(TestEnableCombo, "Enable test mode");

                // Nitrous Stage Test Warning
                {
                    // The warning label joins group 120, so it appears and disappears together
                    // with the test controls. It is added with an empty caption and unit so the
                    // text stands on its own.
                    Label label = new Label();
                    label.ForeColor = System.Drawing.Color.White; 
                    label.AutoSize = true;
                    label.Text = "Warning!" + Environment.NewLine + "Remove the nozzles from the manifold before testing, " +
                        "or allow time for the nitrous to leave the manifold and intake after testing." +
                        Environment.NewLine + "Failure to do this could result in engine damage from a backfire.";
                    formGen.AddOneLineItem(label, "", "", 120);
                }

                // Stage test settings
                {
                    LinkedNumericTextBox linkedControl = new LinkedNumericTextBox();
                    linkedControl.Link(settingsHandler["N2O Stage " + stageNrStr + " Test Duty"]);
                    formGen.AddOneLineItem(linkedControl, "Test duty", "%", 120);
                }

                {
                    LinkedNumericTextBox linkedControl = new LinkedNumericTextBox();
                    linkedControl.Link(settingsHandler["N2O Stage " + stageNrStr + " Test Time"]);
                    formGen.AddOneLineItem(linkedControl, "Test length", "sec", 120);
                }

                // Stage Test Button
                {
                    FormGenButton testBtn = new FormGenButton();
                    // The button starts hidden and belongs to group 120, which arangeEvent shows
                    // only while test mode is nonzero.
                    testBtn.Visible = false;
                    testBtn.BackColor = System.Drawing.Color.Transparent;
                    testBtn.Text = "Test solenoid";
                    testBtn.Width = 200;
                    formGen.AddOneLineItem(testBtn, "Run test", "", 120);
                    testBtn.Click += delegate (object sender, EventArgs e)
                    {
                        // While ecuComOnline is false a click does nothing: no command is queued
                        // and no message is shown.
                        if (ecuComOnline)
                        {
                            // The command gets a zero-based stage index while stageNr counts from
                            // 1, so stage 3 sends 2. stageNr is captured by the closure, so each
                            // page's button addresses its own stage.
                            AddGeneralECUCommand((ushort)5021, stageNr - 1);
                        }
                    };
                }

                //
                // Ign Ret
                //
                formGen.AddGroupBox("Stage " + stageNrStr + " Ignition retard");

                // Stage Ignition Retard Mode
                {
                    LinkedComboBox linkedControl = new LinkedComboBox();
                    linkedControl.AddOption("Fixed ignition retard", 0);
                    linkedControl.AddOption("Interpolate retard based on solenoid duty", 1);
                    linkedControl.Link(settingsHandler["N2O Stage " + stageNrStr + " Ign Retard Mode"]);
                    // The retard mode selector is in group 21 and shows only for PWM stages. The
                    // retard table below uses group 1, which this page's arangeEvent never hides.
                    formGen.AddOneLineItem(linkedControl, "PWM Stage retard mode", "", 21);
                }

                // Ignition retard table
                LinkedTableControllerDynamicTable Ign1 = CreateLinkTableHelper("N2O Stage " + stageNrStr + " RetardTable", formGen);
                formGen.AddTableController(Ign1, "Ignition retard", "(degrees of retard)", "X", "Y", 1);

                //
                // Fuel correction
                //
                formGen.AddGroupBox("Stage " + stageNrStr + " Fuel");

                // Fuel correction:
                LinkedComboBox FuelCorrEnableCombo = new LinkedComboBox();
                FuelCorrEnableCombo.AddOption("Fueling constant (NFR)", 0);
                FuelCorrEnableCombo.AddOption("Fueling constant (NFR) + Correction table", 1);
                FuelCorrEnableCombo.AddOption("Manual fuel flow table (LB/hr)", 2);
                FuelCorrEnableCombo.Link(settingsHandler["N2O Stage " + stageNrStr + " Enable FlowCorr"]);
                // Group 11 appears only in dry mode. Within it, value 1 adds the correction table
                // (group 51), value 2 adds the fuel flow table (group 52), and value 0 shows
                // neither table.
                formGen.AddOneLineItem(FuelCorrEnableCombo, "Fuel correction", "", 11);

                // Fuel correction table:
                LinkedTableControllerDynamicTable Corr1 = CreateLinkTableHelper("N2O Stage " + stageNrStr + " FlowCorr", formGen);
                formGen.AddTableController(Corr1, "Nitrous flow correction table", "(% of theoretical flow)", "X", "Y", 51);

                LinkedTableControllerDynamicTable Corr2 = CreateLinkTableHelper("N2O Stage " + stageNrStr + " ManualFuel Table", formGen);
                formGen.AddTableController(Corr2, "Fuel flow table", "(lb/hr)", "X", "Y", 52);

                //
                // Lambda target override
                //
                // Target lambda enable/disable
                LinkedComboBox LambdaTableEnableCombo = new LinkedComboBox();
                LambdaTableEnableCombo.AddOption("Main Lambda table", 0);
                LambdaTableEnableCombo.AddOption("Use Nitrous Lambda table (lowest value of all stages)", 1);
                LambdaTableEnableCombo.Link(settingsHandler["N2O Stage " + stageNrStr + " Use LambdaTable"]);
                // This selector uses group 1, which is never hidden. A nonzero value shows the
                // target lambda table in group 133.
                formGen.AddOneLineItem(LambdaTableEnableCombo, "Lambda target", "", 1);

                // Target table:
                LinkedTableControllerDynamicTable targetTable1 = CreateLinkTableHelper("N2O Stage " + stageNrStr + " Lambda Table", formGen);
                // The target table in group 133 stays hidden while the lambda target selector is
                // 0.
                formGen.AddTableController(targetTable1, "Target lambda when active", "(lambda)", "X", "Y", 133);

                //
                // Conditions
                //
                formGen.AddGroupBox("Stage " + stageNrStr + " conditions");

                // Enable/Disable:
                LinkedComboBox PowerStageEnableCombo = new LinkedComboBox();
                PowerStageEnableCombo.AddOption("Disabled", 0);
                PowerStageEnableCombo.AddOption("When conditions are met", 1);
                PowerStageEnableCombo.AddOption("When conditions are met + Stage activation input", 2);
                PowerStageEnableCombo.Link(settingsHandler["N2O Power Enable Stage " + stageNrStr]);
                // Values 1 and 2 both show the condition fields of group 41, because arangeEvent
                // only tests for nonzero. Only 0 hides them.
                formGen.AddOneLineItem(PowerStageEnableCombo, "Stage activation");

                // TPS:
                {
                    LinkedNumericTextBox linkedControl = new LinkedNumericTextBox();
                    linkedControl.Link(settingsHandler["N2O Power Min TPS Stage " + stageNrStr]);
                    // All six condition fields share group 41, so they show and hide together.
                    formGen.AddOneLineItem(linkedControl, "Min TPS", "%", 41);
                }

                // RPM:
                {
                    LinkedNumericTextBox linkedControl = new LinkedNumericTextBox();
                    linkedControl.Link(settingsHandler["N2O Power Min RPM Stage " + stageNrStr]);
                    formGen.AddOneLineItem(linkedControl, "Min RPM", "", 41);
                }

                // MAP:
                {
                    LinkedNumericTextBox linkedControl = new LinkedNumericTextBox();
                    linkedControl.Link(settingsHandler["N2O Power Min MAP Stage " + stageNrStr]);
                    // The unit caption is whatever string Units.PressureUnit() returns at the
                    // moment this page is built.
                    formGen.AddOneLineItem(linkedControl, "Min MAP", FenleLin.Helpers.Units.PressureUnit(), 41);
                }

                // Gear:
                {
                    LinkedNumericTextBox linkedControl = new LinkedNumericTextBox();
                    linkedControl.Link(settingsHandler["N2O Power Min Gear Stage " + stageNrStr]);
                    formGen.AddOneLineItem(linkedControl, "Min Gear", "", 41);
                }

                // VSS:
                {
                    LinkedNumericTextBox linkedControl = new LinkedNumericTextBox();
                    linkedControl.Link(settingsHandler["N2O Power Min VSS Stage " + stageNrStr]);
                    formGen.AddOneLineItem(linkedControl, "Min Speed", FenleLin.Helpers.Units.SpeedUnit(), 41);
                }

                // Timer:
                {
                    LinkedNumericTextBox linkedControl = new LinkedNumericTextBox();
                    linkedControl.Link(settingsHandler["N2O Power Min Timer Stage " + stageNrStr]);
                    formGen.AddOneLineItem(linkedControl, "Min Nitrous Timer", "", 41);
                }

                //
                // Spool settings
                //
                formGen.AddGroupBox("Stage " + stageNrStr + " spool conditions");

                // Enable/Disable:
                LinkedComboBox SpoolStage1Combo = new LinkedComboBox();
                SpoolStage1Combo.AddOption("Disabled", 0);
                SpoolStage1Combo.AddOption("Enabled during launch control", 1);
                SpoolStage1Combo.Link(settingsHandler["N2O Spool Enable Stage " + stageNrStr]);
                // A value of 1 shows the spool fields of group 31 and one of the two max RPM
                // inputs. Any other value hides every spool field except this selector.
                formGen.AddOneLineItem(SpoolStage1Combo, "Stage spool mode activation");

                // Min RPM:
                {
                    LinkedNumericTextBox linkedControl = new LinkedNumericTextBox();
                    linkedControl.Link(settingsHandler["N2O Spool Min RPM Stage " + stageNrStr]);
                    formGen.AddOneLineItem(linkedControl, "Min RPM", "", 31);
                }

                // Max RPM Mode:
                LinkedComboBox SpoolStageFromLaunchCombo = new LinkedComboBox();
                SpoolStageFromLaunchCombo.AddOption("Fixed value", 0);
                SpoolStageFromLaunchCombo.AddOption("From launch ctrl start RPM", 1);
                SpoolStageFromLaunchCombo.Link(settingsHandler["N2O SpoolRPMFromLaunchCtrl Stage " + stageNrStr]);
                // This selector is itself in group 31, so it hides together with the spool fields.
                // Its value picks group 33 (adjustment from the launch control start RPM) when 1,
                // and group 32 (fixed max RPM) otherwise.
                formGen.AddOneLineItem(SpoolStageFromLaunchCombo, "Max RPM", "", 31);

                // Max RPM:
                {
                    LinkedNumericTextBox linkedControl = new LinkedNumericTextBox();
                    linkedControl.Link(settingsHandler["N2O Spool Max From Launch Adjust Stage " + stageNrStr]);
                    formGen.AddOneLineItem(linkedControl, "Max RPM adjustment", "+/- from the Launch CTRL start rpm", 33);
                }

                // Max RPM:
                {
                    LinkedNumericTextBox linkedControl = new LinkedNumericTextBox();
                    linkedControl.Link(settingsHandler["N2O Spool Max RPM Stage " + stageNrStr]);
                    // The fixed max RPM box in group 32 shows when spool mode is 1 and the
                    // from-launch setting is anything other than 1.
                    formGen.AddOneLineItem(linkedControl, "Max RPM", "", 32);
                }

                // Min TPS:
                {
                    LinkedNumericTextBox linkedControl = new LinkedNumericTextBox();
                    linkedControl.Link(settingsHandler["N2O Spool Min TPS Stage " + stageNrStr]);
                    formGen.AddOneLineItem(linkedControl, "Min TPS", "%", 31);
                }

                // Max TPS:
                {
                    LinkedNumericTextBox linkedControl = new LinkedNumericTextBox();
                    linkedControl.Link(settingsHandler["N2O Spool Max TPS Stage " + stageNrStr]);
                    formGen.AddOneLineItem(linkedControl, "Max TPS", "%", 31);
                }

                // Min MAP:
                {
                    LinkedNumericTextBox linkedControl = new LinkedNumericTextBox();
                    linkedControl.Link(settingsHandler["N2O Spool Min MAP Stage " + stageNrStr]);
                    formGen.AddOneLineItem(linkedControl, "Min MAP", FenleLin.Helpers.Units.PressureUnit(), 31);
                }

                // Max MAP:
                {
                    LinkedNumericTextBox linkedControl = new LinkedNumericTextBox();
                    linkedControl.Link(settingsHandler["N2O Spool Max MAP Stage " + stageNrStr]);
                    formGen.AddOneLineItem(linkedControl, "Max MAP", FenleLin.Helpers.Units.PressureUnit(), 31);
                }

                // Event callback helper
                EventHandler arangeEvent = delegate (object sender, EventArgs e)
                {
                    // During a settings load each linked setting raises SettingLoaded. Returning
                    // early skips those partial passes, and the LoadingCompleted subscription
                    // below gives a full pass once loading is done.
                    if (settingsHandler.IsLoading) return;

                    // Every conditional group is hidden first and then the needed ones are
                    // re-shown. Without this, a group shown for an earlier choice would stay
                    // visible. Groups not listed here, such as 1, are never touched.
                    formGen.HideItemGroup(11);
                    formGen.HideItemGroup(21);
                    formGen.HideItemGroup(31);
                    formGen.HideItemGroup(32);
                    formGen.HideItemGroup(33);
                    formGen.HideItemGroup(41);
                    formGen.HideItemGroup(51);
                    formGen.HideItemGroup(52);
                    formGen.HideItemGroup(22);
                    formGen.HideItemGroup(101);
                    formGen.HideItemGroup(102);
                    formGen.HideItemGroup(120);
                    formGen.HideItemGroup(133);

                    // Each check reads the linked setting's integer value, not the combo's
                    // selection, so the same logic works after a user change and after a setting
                    // load.
                    if (LambdaTableEnableCombo.Setting.ValueIntNoScaleNativeUnit != 0)
                        formGen.ShowItemGroup(133);

                    // Jet mode 0, or any value other than 1, falls through to group 101.
                    if (JetModeCombo.Setting.ValueIntNoScaleNativeUnit == 1)
                        formGen.ShowItemGroup(102);
                    else
                        formGen.ShowItemGroup(101);

                    // The choice between groups 33 and 32 is made only when spool is 1. With spool
                    // off, neither max RPM input shows, even if the from-launch setting is 1.
                    if (SpoolStage1Combo.Setting.ValueIntNoScaleNativeUnit == 1)
                    {
                        formGen.ShowItemGroup(31);
                        if (SpoolStageFromLaunchCombo.Setting.ValueIntNoScaleNativeUnit == 1)
                            formGen.ShowItemGroup(33);
                        else
                            formGen.ShowItemGroup(32);
                    }

                    if (TestEnableCombo.Setting.ValueIntNoScaleNativeUnit != 0)
                        formGen.ShowItemGroup(120);

                    // Fuel correction visibility is nested under dry mode. In wet mode (0), groups
                    // 11, 51 and 52 stay hidden whatever the correction setting holds.
                    if (StageFuelModeCombo.Setting.ValueIntNoScaleNativeUnit == 1)
                    {
                        formGen.ShowItemGroup(11);
                        if (FuelCorrEnableCombo.Setting.ValueIntNoScaleNativeUnit == 1)
                            formGen.ShowItemGroup(51);
                        else if (FuelCorrEnableCombo.Setting.ValueIntNoScaleNativeUnit == 2)
                            formGen.ShowItemGroup(52);
                    }

                    // Group 22 needs both PWM mode 1 and extra table 1. With PWM off, the extra
                    // table stays hidden even when it is enabled.
                    if (StagePWMModeCombo.Setting.ValueIntNoScaleNativeUnit == 1)
                    {
                        formGen.ShowItemGroup(21);
                        if (ExtraTableEnableCombo.Setting.ValueIntNoScaleNativeUnit == 1)
                        {
                            formGen.ShowItemGroup(22);
                        }
                    }

                    if (PowerStageEnableCombo.Setting.ValueIntNoScaleNativeUnit != 0)
                        formGen.ShowItemGroup(41);

                    // Layout runs last, after every visibility change, so the form is arranged
                    // once with the final set of shown items.
                    formGen.ArangeControls();
                };

                // Each controlling combo triggers arangeEvent both on a user change and when its
                // setting loads. A combo left out of this list would leave its dependent groups
                // out of date until some other trigger fired.
                SpoolStage1Combo.SelectedIndexChanged += arangeEvent;
                SpoolStage1Combo.Setting.SettingLoaded += arangeEvent;

                StageFuelModeCombo.SelectedIndexChanged += arangeEvent;
                StageFuelModeCombo.Setting.SettingLoaded += arangeEvent;

                StagePWMModeCombo.SelectedIndexChanged += arangeEvent;
                StagePWMModeCombo.Setting.SettingLoaded += arangeEvent;

                PowerStageEnableCombo.SelectedIndexChanged += arangeEvent;
                PowerStageEnableCombo.Setting.SettingLoaded += arangeEvent;

                FuelCorrEnableCombo.SelectedIndexChanged += arangeEvent;
                FuelCorrEnableCombo.Setting.SettingLoaded += arangeEvent;

                SpoolStageFromLaunchCombo.SelectedIndexChanged += arangeEvent;
                SpoolStageFromLaunchCombo.Setting.SettingLoaded += arangeEvent;

                TestEnableCombo.SelectedIndexChanged += arangeEvent;
                TestEnableCombo.Setting.SettingLoaded += arangeEvent;

                ExtraTableEnableCombo.SelectedIndexChanged += arangeEvent;
                ExtraTableEnableCombo.Setting.SettingLoaded += arangeEvent;

                LambdaTableEnableCombo.SelectedIndexChanged += arangeEvent;
                LambdaTableEnableCombo.Setting.SettingLoaded += arangeEvent;

                JetModeCombo.SelectedIndexChanged += arangeEvent;
                JetModeCombo.Setting.SettingLoaded += arangeEvent;

                // The LoadingCompleted handler supplies the pass skipped by the IsLoading guard.
                // The direct call on the next line sets the initial visibility from the values
                // present when the page is built.
                settingsHandler.LoadingCompleted += arangeEvent;
                arangeEvent(this, EventArgs.Empty);
            };
        }

        /// <summary>
        /// Adds the nitrous timer page. Unlike the stage pages, it creates no TabPageHideHandler
        /// and registers no output pin dependency.
        /// </summary>
        private void AddSettingsPage_N2OTimer(TreeNode treeNodeParent)
        {
            // Add page and hide callback
            SettingsPanelPage SettingsPage = new SettingsPanelPage("Nitrous Timer", this, "settings-nitrous-timer", 118);
            TreeNode thisSettingTreeNode = AddSettingsPage(SettingsPage, treeNodeParent);

            SettingsPage.CreatePageEvent += delegate (object a, EventArgs b)
            {
                AutoFormGenerator formGen = new AutoFormGenerator(SettingsPage);

                formGen.AddGroupBox("Nitrous Timer");

                // Timer start mode:
                {
                    LinkedComboBox linkedControl = new LinkedComboBox();
                    linkedControl.AddOption("Launch control input release", 0);
                    linkedControl.AddOption("Clutch switch input release", 1);
                    linkedControl.AddOption("Transbrake input release", 2);
                    linkedControl.Link(settingsHandler["N2O Timer Mode"]);
                    formGen.AddOneLineItem(linkedControl, "Nitrous Timer start mode");
                }

                {
                    LinkedNumericTextBox linkedControl = new LinkedNumericTextBox();
                    linkedControl.Link(settingsHandler["N2O Timer Hold TPS"]);
                    formGen.AddOneLineItem(linkedControl, "Hold timer below TPS", "%", 32);
                }

                // This arangeEvent toggles no groups: it only lays out the controls and skips work
                // while settings are loading. The TPS hold box's group 32 is never named on this
                // page.
                EventHandler arangeEvent = delegate (object sender, EventArgs e)
                {
                    if (settingsHandler.IsLoading) return;

                    formGen.ArangeControls();
                };

                settingsHandler.LoadingCompleted += arangeEvent;
                arangeEvent(this, EventArgs.Empty);
            };
        }

        /// <summary>
        /// Adds the nitrous protection page. The EGT fields (group 2) and the lambda fields (group
        /// 3) show only when their enable settings are nonzero; the general items use group 1,
        /// which stays visible.
        /// </summary>
        private void AddSettingsPage_N2OProtection(TreeNode treeNodeParent)
        {
            // Add page and hide callback
            SettingsPanelPage SettingsPage = new SettingsPanelPage("Nitrous Protection", this, "settings-nitrous-protection", 118);
            TreeNode thisSettingTreeNode = AddSettingsPage(SettingsPage, treeNodeParent);

            SettingsPage.CreatePageEvent += delegate (object a, EventArgs b)
            {
                AutoFormGenerator formGen = new AutoFormGenerator(SettingsPage);

                formGen.AddGroupBox("Nitrous Protection");
                {
                    LinkedNumericTextBox linkedControl = new LinkedNumericTextBox();
                    linkedControl.Link(settingsHandler["N2O Min CLT"]);
                    // The temperature caption is the string Units.TemperatureUnit() returns when
                    // the page is built.
                    formGen.AddOneLineItem(linkedControl, "Min CLT", FenleLin.Helpers.Units.TemperatureUnit(), 1);
                }

                // Disable at RPM limit
                {
                    LinkedComboBox linkedControl = new LinkedComboBox();
                    linkedControl.AddOption("No", 0);
                    linkedControl.AddOption("Yes", 1);
                    linkedControl.Link(settingsHandler["N2O Safety RPM Limit disable"]);
                    // The two on/off safety switches have no group number, so this page's
                    // arangeEvent leaves them visible.
                    formGen.AddOneLineItem(linkedControl, "Disable Nitrous at rev-limit");
                }

                // Disable at cuts:
                {
                    LinkedComboBox linkedControl = new LinkedComboBox();
                    linkedControl.AddOption("No", 0);
                    linkedControl.AddOption("Yes", 1);
                    linkedControl.Link(settingsHandler["N2O Safety Cut disable"]);
                    formGen.AddOneLineItem(linkedControl, "Disable Nitrous at fuel/ign cuts", "(Launch control and power mgm.)");
                }

                {
                    LinkedNumericTextBox linkedControl = new LinkedNumericTextBox();
                    linkedControl.Link(settingsHandler["N2O React Delay"]);
                    formGen.AddOneLineItem(linkedControl, "Safety reactivation delay", "sec", 1);
                }

                formGen.AddGroupBox("Nitrous EGT Protection");

                // EGT protection Enable
                LinkedComboBox EGTProtEnableCombo = new LinkedComboBox();
                EGTProtEnableCombo.AddOption("Disabled", 0);
                EGTProtEnableCombo.AddOption("Enabled", 1);
                EGTProtEnableCombo.Link(settingsHandler["N2O EgtProt Enable"]);
                // The enable combo has no group number and stays visible. A nonzero value reveals
                // the max temperature and delay fields of group 2.
                formGen.AddOneLineItem(EGTProtEnableCombo, "EGT Protection Enable");

                // EGT 
                {
                    LinkedNumericTextBox linkedControl = new LinkedNumericTextBox();
                    linkedControl.Link(settingsHandler["N2O EgtProt Temp"]);
                    formGen.AddOneLineItem(linkedControl, "Max temperature", FenleLin.Helpers.Units.TemperatureUnit(), 2);
                }

                // EGT Prot Delay:
                {
                    LinkedNumericTextBox linkedControl = new LinkedNumericTextBox();
                    linkedControl.Link(settingsHandler["N2O EgtProt Delay"]);
                    formGen.AddOneLineItem(linkedControl, "Activation delay", "sec", 2);
                }

                // Lambda protection
                formGen.AddGroupBox("Nitrous Lambda Protection");

                // Lambda protection Enable
                LinkedComboBox LambdaProtEnableCombo = new LinkedComboBox();
                LambdaProtEnableCombo.AddOption("Disabled", 0);
                LambdaProtEnableCombo.AddOption("Enabled", 1);
                LambdaProtEnableCombo.Link(settingsHandler["N2O LambdaProt Enable"]);
                // Works the same way for lambda: a nonzero value reveals the max lambda and delay
                // fields of group 3.
                formGen.AddOneLineItem(LambdaProtEnableCombo, "Lambda Protection Enable");

                // LambdaProt Lambda:
                {
                    LinkedNumericTextBox linkedControl = new LinkedNumericTextBox();
                    linkedControl.Link(settingsHandler["N2O LambdaProt Lambda"]);
                    formGen.AddOneLineItem(linkedControl, "Max lambda", "", 3);
                }

                // LambdaProt Delay:
                {
                    LinkedNumericTextBox linkedControl = new LinkedNumericTextBox();
                    linkedControl.Link(settingsHandler["N2O LambdaProt Delay"]);
                    formGen.AddOneLineItem(linkedControl, "Activation delay", "sec", 3);
                }

                // As on the stage pages, a pass that runs during loading is skipped. Otherwise
                // groups 2 and 3 are recomputed from the two enable settings.
                EventHandler arangeEvent = delegate (object sender, EventArgs e)
                {
                    if (settingsHandler.IsLoading) return;

                    // Both optional groups are hidden before being re-shown, so turning a
                    // protection off removes its fields on the next pass.
                    formGen.HideItemGroup(2);
                    formGen.HideItemGroup(3);

                    if (EGTProtEnableCombo.Setting.ValueIntNoScaleNativeUnit != 0)
                        formGen.ShowItemGroup(2);

                    if (LambdaProtEnableCombo.Setting.ValueIntNoScaleNativeUnit != 0)
                        formGen.ShowItemGroup(3);

                    formGen.ArangeControls();
                };

                // Same wiring as the stage page: user changes and setting loads trigger a pass,
                // LoadingCompleted triggers one more, and the call below runs one straight away.
                EGTProtEnableCombo.SelectedIndexChanged += arangeEvent;
                EGTProtEnableCombo.Setting.SettingLoaded += arangeEvent;

                LambdaProtEnableCombo.SelectedIndexChanged += arangeEvent;
                LambdaProtEnableCombo.Setting.SettingLoaded += arangeEvent;

                settingsHandler.LoadingCompleted += arangeEvent;
                arangeEvent(this, EventArgs.Empty);
            };
        }

        // Create linked table helper functions
        private LinkedTableControllerDynamicTable CreateLinkTableHelper(string baseName, AutoFormGenerator formGen)
        {
            // Builds a table control bound to the setting named baseName plus " data"; "N2O Stage
            // 2 FlowCorr" gives "N2O Stage 2 FlowCorr data". It hands the table the form's shared
            // realtime, settings, freeze frame and tune marker handlers and the page's generator.
            // It does not place the table on the form; callers pass the result to
            // AddTableController, which also sets its group number.
            LinkedTableControllerDynamicTable nt = new LinkedTableControllerDynamicTable();
            nt.DynamicTableSetting = settingsHandler[baseName + " data"];
            nt.RealtimeDataHandler = realtimeDataHandler;
            nt.FormGenerator = formGen;
            nt.SettingsHandler = settingsHandler;
            nt.FreezeFrameHandler = freezeFrameHandler;
            nt.TuneMarkerHandler = tuneMarkerHandler;
            // HistoryLines is switched on for every table this helper builds, so each caller gets
            // the same table setup.
            nt.HistoryLines = true;
            return nt;
        }
    }
}
