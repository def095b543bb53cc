/*
 * Builds two electronic-throttle settings pages: one for throttle control and one for throttle
 * targets. Each method registers its page at once but builds the controls only when the page's
 * CreatePageEvent fires, so every handler the delegate uses must be assigned by then. Inside, an
 * AutoFormGenerator lays out group boxes and controls, and each control is linked to a named entry
 * in settingsHandler. The trailing numbers passed when adding rows are the item-group ids that a
 * local LocalChangeEvent handler shows and hides, depending on the current setting values. That
 * handler is hooked to combo changes, setting loads and the end of a settings load, and it is also
 * run once right after the controls are built, so the first layout matches the stored values.
 */
using FenleLin;
using FenleLin.ECUGuiCtrl;
using CaltaVex;
using System;
using System.Windows.Forms;

namespace main
{
    public partial class Main
    {
        private void AddSettingsPage_ThrottleCtrl(TreeNode treeNodeParent)
        {
            SettingsPanelPage SettingsPage = new SettingsPanelPage("Throttle control", this, "settings-ethrottle-throttle_control", 114);
            SettingsPage.AutoSelectRTTABName = "E-Throttle";
            // The page is registered here, but everything in the CreatePageEvent delegate runs
            // only when the event fires; each run builds new controls and adds new subscriptions
            // to the shared settingsHandler events.
            this.AddSettingsPage(SettingsPage, treeNodeParent);

            SettingsPage.CreatePageEvent += delegate
            {
                // Trailing numbers on AddOneLineItem and AddTableController match the ids that
                // LocalChangeEvent passes to ShowItemGroup and HideItemGroup, so changing a row's
                // id changes which rule controls its visibility.
                AutoFormGenerator formGen = new AutoFormGenerator(SettingsPage);

                formGen.AddGroupBox("Warning");

                var warnLabel = new Label();
                warnLabel.ForeColor = System.Drawing.Color.White;
                warnLabel.AutoSize = true;
                warnLabel.Text = "Electronic throttle control can be very dangerous if not set up correctly.\n" +
                                    "Refer to the manual on how to install and use this system.\n" +
                                    "This is not a trial-n-error process, you must be 100% sure on how to use this before configuring this system.";
                // This row gets no item-group id, so none of the Show or Hide calls below affect
                // it.
                formGen.AddOneLineItem(warnLabel, "", "");

                formGen.AddGroupBox("Throttle control");

                // Option values are the raw values written to the setting: 0 disabled, 1 enabled,
                // 2 constant-duty test mode.
                var EnableCombo = new LinkedComboBox();
                EnableCombo.AddOption("Disabled", 0);
                EnableCombo.AddOption("Enabled", 1);
                EnableCombo.AddOption("Test mode, constant duty", 2);
                EnableCombo.Link(settingsHandler["DBW Enable"]);
                // Group 1 is shown unconditionally at the start of LocalChangeEvent, so rows in
                // this group stay visible in every mode.
                formGen.AddOneLineItem(EnableCombo, "Throttle 1 enable", "", 1);

                var Enable2Combo = new LinkedComboBox();
                Enable2Combo.AddOption("Disabled", 0);
                Enable2Combo.AddOption("Enabled", 1);
                Enable2Combo.AddOption("Test mode, constant duty", 2);
                // The throttle targets page also reads DBW 2 Enable to decide whether the throttle
                // 2 target rows appear there.
                Enable2Combo.Link(settingsHandler["DBW 2 Enable"]);
                formGen.AddOneLineItem(Enable2Combo, "Throttle 2 enable", "", 1);

                var MotoEnableCombo = new LinkedComboBox();
                MotoEnableCombo.AddOption("Always on", 0);
                MotoEnableCombo.AddOption("Engine running", 1);
                MotoEnableCombo.AddOption("Pedal > 0", 2);
                MotoEnableCombo.Link(settingsHandler["DBW Motor Enable"]);
                formGen.AddOneLineItem(MotoEnableCombo, "Throttle motor activation", "", 1);

                var DisErrCombo = new LinkedComboBox();
                DisErrCombo.AddOption("No", 0);
                DisErrCombo.AddOption("Error checking disabled", 1);
                DisErrCombo.Link(settingsHandler["DBW Disable TPSFPS Errors"]);
                formGen.AddOneLineItem(DisErrCombo, "Disable TPS and pedal errors", "Do not drive with errors disabled!", 1);

                formGen.AddGroupBox("Throttle testing");

                var TestDutyText = new LinkedNumericTextBox();
                TestDutyText.Link(settingsHandler["DBW Test Duty"]);
                formGen.AddOneLineItem(TestDutyText, "Motor test duty", "%", 1);

                formGen.AddGroupBox("Predefined throttle tuning");

                // "User defined" must stay the first entry: the commit handler treats index 0 as
                // manual tuning and sends any other index to GetPredefFile.
                var PreDefCombo = new LinkedComboBox();
                PreDefCombo.AddOption("User defined", 0);
                // The combo is passed by ref after the manual entry is added, and the lookup below
                // uses the same "DBW PID" key with the raw combo index. Both must therefore count
                // the entries the same way.
                this.predefHandler.AddPredefToCombo(ref PreDefCombo, "DBW PID");
                PreDefCombo.Link(settingsHandler["DBW PID Predef"]);

                formGen.AddOneLineItem(PreDefCombo, "Throttle", "", 1);
                // SelectionChangeCommitted is raised by user selection in a WinForms ComboBox, not
                // by programmatic changes, so loading a stored DBW PID Predef value does not load
                // a predef file again.
                PreDefCombo.SelectionChangeCommitted += delegate (object sender, EventArgs e)
                {
                    int selInd = PreDefCombo.GetCurrentlySelectedIndex();
                    if (selInd != 0) //skip manual selection
                    {
                        PredefFile selFile = this.predefHandler.GetPredefFile(selInd, "DBW PID");
                        if (selFile != null)
                        {
                            // Applies the chosen predef file through settingsHandler; with manual
                            // selection (index 0) nothing is loaded and the current PID values
                            // stay as they are.
                            settingsHandler.LoadPartialSettingsFromFile(selFile.FilePath);
                        }
                        else
                        {
                            // Reached when GetPredefFile returns null for a nonzero index; no
                            // settings are loaded and the selection is left as it is.
                            MessageBox.Show("Could not find index " + selInd + "!!!");
                        }
                    }
                };

                formGen.AddGroupBox("Motor PID control");

                var DualPidEnableCombo = new LinkedComboBox();
                DualPidEnableCombo.AddOption("Standard", 0);
                DualPidEnableCombo.AddOption("Dual PID", 1);
                DualPidEnableCombo.AddOption("PID Tables", 2);
                DualPidEnableCombo.Link(settingsHandler["DBW DualPID Enable"]);

                formGen.AddOneLineItem(DualPidEnableCombo, "PID Mode", "", 1);

                var PGainText = new LinkedNumericTextBox();
                PGainText.Link(settingsHandler["DBW P Gain"]);
                // Group 24 is shown at the start of every LocalChangeEvent pass and hidden only
                // when PID Mode is 2 (PID Tables).
                formGen.AddOneLineItem(PGainText, "P gain", "%", 24);

                var IGainText = new LinkedNumericTextBox();
                IGainText.Link(settingsHandler["DBW I Gain"]);
                formGen.AddOneLineItem(IGainText, "I gain", "%", 24);

                var DGainText = new LinkedNumericTextBox();
                DGainText.Link(settingsHandler["DBW D Gain"]);
                formGen.AddOneLineItem(DGainText, "D gain", "%", 24);

                var PidMultiplyCombo = new LinkedComboBox();
                PidMultiplyCombo.AddOption("1x", 0);
                PidMultiplyCombo.AddOption("10x", 1);
                PidMultiplyCombo.Link(settingsHandler["DBW PID Multiply"]);
                formGen.AddOneLineItem(PidMultiplyCombo, "PID Gain Multiplier", "", 1);

                var SpeedCombo = new LinkedComboBox();
                SpeedCombo.AddOption("Slow", 0);
                SpeedCombo.AddOption("Fast", 1);
                SpeedCombo.Link(settingsHandler["DBW PID Speed"]);
                formGen.AddOneLineItem(SpeedCombo, "PID speed", "", 1);

                var ClosedDeadbandText = new LinkedNumericTextBox();
                ClosedDeadbandText.Link(settingsHandler["DBW Deadband"]);
                formGen.AddOneLineItem(ClosedDeadbandText, "Deadband", "%", 1);

                var ClosedHysteresisText = new LinkedNumericTextBox();
                ClosedHysteresisText.Link(settingsHandler["DBW Hysteresis"]);
                formGen.AddOneLineItem(ClosedHysteresisText, "Hysteresis", "%", 1);

                var PWMFreqText = new LinkedNumericTextBox();
                PWMFreqText.Link(settingsHandler["DBW PWM Freq"]);
                formGen.AddOneLineItem(PWMFreqText, "PWM Frequency", "Hz", 1);

                formGen.AddGroupBox("Motor PID control, dual gain");

                // Group 2 rows, the mode and the low gains, are visible only when PID Mode is 1
                // (Dual PID).
                var DualPidModeCombo = new LinkedComboBox();
                DualPidModeCombo.AddOption("Use secondary PID setting below TPS %", 0);
                DualPidModeCombo.AddOption("Use secondary PID when the throttle is closing", 1);
                DualPidModeCombo.Link(settingsHandler["DBW DualPID Mode"]);
                formGen.AddOneLineItem(DualPidModeCombo, "Dual PID mode", "", 2);

                var DualPidSwitchBelowRestCombo = new LinkedComboBox();
                DualPidSwitchBelowRestCombo.AddOption("Disable", 0);
                DualPidSwitchBelowRestCombo.AddOption("Enable", 1);
                DualPidSwitchBelowRestCombo.Link(settingsHandler["DBW DualPID SwitchAtRest"]);
                // Group 22 is shown only with Dual PID and Dual PID mode 1 (secondary PID while
                // closing).
                formGen.AddOneLineItem(DualPidSwitchBelowRestCombo, "Swich PID settings below rest position", "", 22);

                var PIDSwitchTPSText = new LinkedNumericTextBox();
                PIDSwitchTPSText.Link(settingsHandler["DBW DualPID Switch TPS"]);
                // Group 21 appears in Dual PID with mode 0. With mode 1 it appears only if
                // switching below rest is enabled; for example, mode 1 with SwitchAtRest 0 hides
                // it.
                formGen.AddOneLineItem(PIDSwitchTPSText, "PID switch TPS", "%", 21);

                var PGainLowText = new LinkedNumericTextBox();
                PGainLowText.Link(settingsHandler["DBW P GainLow"]);
                formGen.AddOneLineItem(PGainLowText, "P gain low", "%", 2);

                var IGainLowText = new LinkedNumericTextBox();
                IGainLowText.Link(settingsHandler["DBW I GainLow"]);
                formGen.AddOneLineItem(IGainLowText, "I gain low", "%", 2);

                var DGainLowText = new LinkedNumericTextBox();
                DGainLowText.Link(settingsHandler["DBW D GainLow"]);
                formGen.AddOneLineItem(DGainLowText, "D gain low", "%", 2);

                formGen.AddGroupBox("Motor PID control, PID Tables");

                // CreateLinkTableHelper builds a table controller from one named setting; the
                // three gain tables share group 23, which is shown only when PID Mode is 2.
                var PPIDGainLinkedTable = CreateLinkTableHelper("DBW PID P Table", formGen);
                formGen.AddTableController(PPIDGainLinkedTable, "P Gain", "Gain (%)", "", "", 23);

                var IPIDGainLinkedTable = CreateLinkTableHelper("DBW PID I Table", formGen);
                formGen.AddTableController(IPIDGainLinkedTable, "I Gain", "Gain (%)", "", "", 23);

                var DPIDGainLinkedTable = CreateLinkTableHelper("DBW PID D Table", formGen);
                formGen.AddTableController(DPIDGainLinkedTable, "D Gain", "Gain (%)", "", "", 23);

                formGen.AddGroupBox("Integral limiter");

                // 0 hides the integral limiter table (group 31), and any other value shows it.
                var IntegralLimiterCombo = new LinkedComboBox();
                IntegralLimiterCombo.AddOption("Default", 0);
                IntegralLimiterCombo.AddOption("Table", 1);
                IntegralLimiterCombo.Link(settingsHandler["DBW IntegralLimiter Mode"]);
                formGen.AddOneLineItem(IntegralLimiterCombo, "Integral limiter type", "", 1);

                // Unlike the helper-built tables, this controller takes its axis points and its
                // limit values from two separate settings, and it follows the live throttle 1
                // target error channel from realtimeDataHandler.
                var IntLimTableCont = new LinkedTableController();
                IntLimTableCont.XAxisSettObj = settingsHandler["DBW IntegralLimiter ErrorPt"];
                IntLimTableCont.DataTableSettObj = settingsHandler["DBW IntegralLimiter LimitPt"];
                IntLimTableCont.XAxisDataSourceIndex = realtimeDataHandler["Throttle 1 target error"].Index;
                IntLimTableCont.RealtimeDataHandler = realtimeDataHandler;
                IntLimTableCont.FormGenerator = formGen;
                IntLimTableCont.SettingsHandler = settingsHandler;
                IntLimTableCont.FreezeFrameHandler = freezeFrameHandler;
                // This overload takes one axis label for the single axis. The six-argument calls
                // take two axis labels, as the pedal target table's RPM and pedal position show.
                formGen.AddTableController(IntLimTableCont, "Integral limiter", "Limit (%)", "Target error (abs %)", 31);

                formGen.AddGroupBox("Motor Feed forward control/spring compensation");

                // In non-development builds only "Manual" exists; a stored value of 1 then matches
                // no entry, and LocalChangeEvent hides every feed-forward row because it shows
                // them only when this value is 0.
                var FFAutoCombo = new LinkedComboBox();
                FFAutoCombo.AddOption("Manual", 0);


                if (Main.IsDevBuild)
                    FFAutoCombo.AddOption("Automatic throttle setup", 1);

                FFAutoCombo.Link(settingsHandler["DBW FF AutoSetup"]);
                formGen.AddOneLineItem(FFAutoCombo, "Feed forward setup", "", 1);

                var FFEnableCombo = new LinkedComboBox();
                FFEnableCombo.AddOption("Disabled", 0);
                FFEnableCombo.AddOption("Enabled", 1);
                FFEnableCombo.Link(settingsHandler["DBW FF Enable"]);
                // Group 111 holds the enable and mode rows, which LocalChangeEvent shows only when
                // setup is Manual.
                formGen.AddOneLineItem(FFEnableCombo, "Feed forward enable", "", 111);

                // The mode chooses one of three row sets: 0 shows the linear duty and rest fields
                // (group 11), 2 shows the variable table (group 13), and any other value shows the
                // fixed-size table (group 12).
                var FFModeCombo = new LinkedComboBox();
                FFModeCombo.AddOption("Linear (deprecated)", 0);
                FFModeCombo.AddOption("Table (fixed size)", 1);
                FFModeCombo.AddOption("Table", 2);
                FFModeCombo.Link(settingsHandler["DBW FF Mode"]);
                formGen.AddOneLineItem(FFModeCombo, "Feed forward mode", "", 111);

                var FFMaxDutyText = new LinkedNumericTextBox();
                FFMaxDutyText.Link(settingsHandler["DBW FF Max Duty"]);
                // Group 11 rows appear only with Manual setup and Linear mode.
                formGen.AddOneLineItem(FFMaxDutyText, "Feed forward max duty", "%", 11);

                var FFMinDutyText = new LinkedNumericTextBox();
                FFMinDutyText.Link(settingsHandler["DBW FF Min Duty"]);
                formGen.AddOneLineItem(FFMinDutyText, "Feed forward min duty", "%", 11);

                var FFRestPosText = new LinkedNumericTextBox();
                FFRestPosText.Link(settingsHandler["DBW FF Rest Pos"]);
                formGen.AddOneLineItem(FFRestPosText, "Feed forward rest pos", "%", 11);

                // Fixed-size table: axis points and corrections come from two spring-compensation
                // settings, and the live axis follows target throttle position 1. It is shown only
                // in mode 1 (group 12).
                var FFTableCont = new LinkedTableController();
                FFTableCont.XAxisSettObj = settingsHandler["DBW SpringComp TPSPt"];
                FFTableCont.DataTableSettObj = settingsHandler["DBW SpringComp CorrPt"];
                FFTableCont.XAxisDataSourceIndex = realtimeDataHandler["Target throttle position 1"].Index;
                FFTableCont.RealtimeDataHandler = realtimeDataHandler;
                FFTableCont.FormGenerator = formGen;
                FFTableCont.SettingsHandler = settingsHandler;
                FFTableCont.FreezeFrameHandler = freezeFrameHandler;
                formGen.AddTableController(FFTableCont, "Feed forward", "Correction (duty %)", "Target TPS (%)", 12);

                // Helper-built feed-forward table, shown only with Manual setup and mode 2 (group
                // 13).
                var FFTableCont2 = CreateLinkTableHelper("DBW FF Spring Comp Table", formGen);
                formGen.AddTableController(FFTableCont2, "Feed forward", "Correction (duty %)", "", "", 13);

                formGen.AddGroupBox("End Position Behavior");

                // Despite its variable name, this combo edits DBW Neg damper, labelled Negative
                // damping. Options store raw setting values rather than list positions; for
                // example, "8 (slow)" writes 2.
                var PosDamperCombo = new LinkedComboBox();
                PosDamperCombo.AddOption("Disabled", 0);
                PosDamperCombo.AddOption("1 (fast)", 30);
                PosDamperCombo.AddOption("2", 30);
                PosDamperCombo.AddOption("3", 20);
                PosDamperCombo.AddOption("4", 10);
                PosDamperCombo.AddOption("5", 8);
                PosDamperCombo.AddOption("6", 6);
                PosDamperCombo.AddOption("7", 4);
                PosDamperCombo.AddOption("8 (slow)", 2);
                PosDamperCombo.Link(settingsHandler["DBW Neg damper"]);
                formGen.AddOneLineItem(PosDamperCombo, "Negative damping", "", 1);

                // Despite its variable name, this combo edits DBW Pos damper, labelled Positive
                // damping, using the same value list as the negative damper.
                var NegDamperCombo = new LinkedComboBox();
                NegDamperCombo.AddOption("Disabled", 0);
                NegDamperCombo.AddOption("1 (fast)", 30);
                NegDamperCombo.AddOption("2", 30);
                NegDamperCombo.AddOption("3", 20);
                NegDamperCombo.AddOption("4", 10);
                NegDamperCombo.AddOption("5", 8);
                NegDamperCombo.AddOption("6", 6);
                NegDamperCombo.AddOption("7", 4);
                NegDamperCombo.AddOption("8 (slow)", 2);
                NegDamperCombo.Link(settingsHandler["DBW Pos damper"]);
                formGen.AddOneLineItem(NegDamperCombo, "Positive damping", "", 1);

                // Any nonzero value shows the two maximum endstop duty rows (group 401); 0 hides
                // them.
                var PosLimitCombo = new LinkedComboBox();
                PosLimitCombo.AddOption("0.7% - 99.3%, most throttles", 0);
                PosLimitCombo.AddOption("0.0% - 100.0%, endstop PWM duty limiting", 1);
                PosLimitCombo.Link(settingsHandler["DBW PosLimit Type"]);
                formGen.AddOneLineItem(PosLimitCombo, "Endstop limitation", "", 1);

                var NegLimitText = new LinkedNumericTextBox();
                NegLimitText.Link(settingsHandler["DBW PosLimit Neg"]);
                formGen.AddOneLineItem(NegLimitText, "Max Negative Stop PWM duty", "%", 401);

                var PosLimitText = new LinkedNumericTextBox();
                PosLimitText.Link(settingsHandler["DBW PosLimit Pos"]);
                formGen.AddOneLineItem(PosLimitText, "Max Positive Stop PWM duty", "%", 401);


                formGen.AddGroupBox("Idle control");

                var IdleMinPosText = new LinkedNumericTextBox();
                IdleMinPosText.Link(settingsHandler["DBW Idle Min Pos"]);
                formGen.AddOneLineItem(IdleMinPosText, "Idle control min throttle", "%", 1);

                var IdleMaxPosText = new LinkedNumericTextBox();
                IdleMaxPosText.Link(settingsHandler["DBW Idle Max Pos"]);
                formGen.AddOneLineItem(IdleMaxPosText, "Idle control max throttle", "%", 1);

                formGen.AddGroupBox("Error Delays");

                var SensorErrorDelayText = new LinkedNumericTextBox();
                SensorErrorDelayText.Link(settingsHandler["DBW ErrorTime Sensor"]);
                formGen.AddOneLineItem(SensorErrorDelayText, "Sensor Error Delay", "sec", 1);

                var TargetErrorDelayText = new LinkedNumericTextBox();
                TargetErrorDelayText.Link(settingsHandler["DBW ErrorTime Target"]);
                formGen.AddOneLineItem(TargetErrorDelayText, "Target Error Delay", "sec", 1);

                // Recomputes the visibility of every grouped row from the current setting values.
                // It returns early while settingsHandler.IsLoading, and the LoadingCompleted
                // subscription runs it once the load ends.
                EventHandler LocalChangeEvent = delegate
                {
                    if (settingsHandler.IsLoading)
                        return;

                    // Both groups are reset to visible on each pass so that a previous PID Tables
                    // pass, which hid group 24, does not leave the gains hidden.
                    formGen.ShowItemGroup(1);
                    formGen.ShowItemGroup(24);

                    if (DualPidEnableCombo.Setting.ValueIntNoScaleNativeUnit == 0)
                    {
                        formGen.HideItemGroup(21);
                        formGen.HideItemGroup(22);
                        formGen.HideItemGroup(23);
                        formGen.HideItemGroup(2);
                    }
                    else if (DualPidEnableCombo.Setting.ValueIntNoScaleNativeUnit == 2)
                    {
                        formGen.HideItemGroup(21);
                        formGen.HideItemGroup(22);
                        formGen.ShowItemGroup(23);
                        formGen.HideItemGroup(2);

                        formGen.HideItemGroup(24);
                    }
                    else
                    {
                        // Dual PID: the low gains (group 2) are shown, and groups 21 to 23 are
                        // hidden before 21 or 22 is selectively re-shown. For example, mode 1 with
                        // SwitchAtRest 1 ends with 2, 22 and 21 visible.
                        formGen.ShowItemGroup(2);
                        formGen.HideItemGroup(21);
                        formGen.HideItemGroup(22);
                        formGen.HideItemGroup(23);
                        if (DualPidModeCombo.Setting.ValueIntNoScaleNativeUnit == 0)
                        {
                            formGen.ShowItemGroup(21);
                        }
                        else
                        {
                            formGen.ShowItemGroup(22);
                            if (DualPidSwitchBelowRestCombo.Setting.ValueIntNoScaleNativeUnit == 1)
                                formGen.ShowItemGroup(21);
                        }
                    }

                    // All feed-forward groups are hidden first, so at most one of 11, 12 or 13
                    // ends up visible, and none when setup is not Manual.
                    formGen.HideItemGroup(11);
                    formGen.HideItemGroup(12);
                    formGen.HideItemGroup(13);

                    formGen.HideItemGroup(111);

                    if (FFAutoCombo.Setting.ValueIntNoScaleNativeUnit == 0)
                    {
                        formGen.ShowItemGroup(111);
                        if (FFModeCombo.Setting.ValueIntNoScaleNativeUnit == 0)
                        {
                            formGen.ShowItemGroup(11);
                        }
                        else if (FFModeCombo.Setting.ValueIntNoScaleNativeUnit == 2)
                        {
                            formGen.ShowItemGroup(13);
                        }
                        else
                        {
                            formGen.ShowItemGroup(12);
                        }
                    }

                    // Hidden first and re-shown only for a nonzero endstop type, so switching back
                    // to 0 hides the duty rows again.
                    formGen.HideItemGroup(401);
                    if (PosLimitCombo.Setting.ValueIntNoScaleNativeUnit != 0)
                    {
                        formGen.ShowItemGroup(401);
                    }

                    if (IntegralLimiterCombo.Setting.ValueIntNoScaleNativeUnit == 0)
                    {
                        formGen.HideItemGroup(31);
                    }
                    else
                    {
                        formGen.ShowItemGroup(31);
                    }

                    // Layout is recalculated once, after every Show and Hide call, rather than per
                    // group.
                    formGen.ArangeControls();
                };
                // Each combo that drives visibility is hooked twice: to its own selection change
                // for user edits, and to its setting's SettingLoaded for values set by a load.
                // Combos that only store a value are not hooked.
                DualPidEnableCombo.SelectedIndexChanged += LocalChangeEvent;
                DualPidEnableCombo.Setting.SettingLoaded += LocalChangeEvent;
                FFModeCombo.SelectedIndexChanged += LocalChangeEvent;
                FFModeCombo.Setting.SettingLoaded += LocalChangeEvent;
                DualPidModeCombo.SelectedIndexChanged += LocalChangeEvent;
                DualPidModeCombo.Setting.SettingLoaded += LocalChangeEvent;
                IntegralLimiterCombo.SelectedIndexChanged += LocalChangeEvent;
                IntegralLimiterCombo.Setting.SettingLoaded += LocalChangeEvent;
                DualPidSwitchBelowRestCombo.SelectedIndexChanged += LocalChangeEvent;
                DualPidSwitchBelowRestCombo.Setting.SettingLoaded += LocalChangeEvent;
                FFAutoCombo.SelectedIndexChanged += LocalChangeEvent;
                FFAutoCombo.Setting.SettingLoaded += LocalChangeEvent;
                PosLimitCombo.SelectedIndexChanged += LocalChangeEvent;
                PosLimitCombo.Setting.SettingLoaded += LocalChangeEvent;
                // While IsLoading the handler returns early, so this final LoadingCompleted call
                // applies the layout for the freshly loaded values.
                settingsHandler.LoadingCompleted += LocalChangeEvent;

                // The initial run lays out the page for the values already in settingsHandler
                // before any event has fired.
                LocalChangeEvent(this, EventArgs.Empty);
            };
        }

        /// <summary>
        /// Builds the throttle targets page: the main pedal-to-throttle table, the optional
        /// user-table multiply and add adjustments, and an optional separate target table for
        /// throttle 2, whose visibility depends on the throttle 2 enable setting from the control
        /// page.
        /// </summary>
        private void AddSettingsPage_PedalToThrottleTable(TreeNode treeNodeParent)
        {
            SettingsPanelPage SettingsPage = new SettingsPanelPage("Throttle targets", this, "settings-ethrottle-throttle_targets", 115);
            SettingsPage.AutoSelectRTTABName = "E-Throttle";
            this.AddSettingsPage(SettingsPage, treeNodeParent);

            SettingsPage.CreatePageEvent += delegate
            {
                AutoFormGenerator formGen = new AutoFormGenerator(SettingsPage);
                formGen.AddGroupBox("Main throttle target");

                var PGainLinkedTable = CreateLinkTableHelper("DBW PedalToThrottleTable Table", formGen);
                // This table and the adjustment rows get no item-group id, so they remain visible
                // regardless of LocalChangeEvent.
                formGen.AddTableController(PGainLinkedTable, "Main throttle target table", "Throttle target position (%)", "RPM", "Pedal position (%)");



                formGen.AddGroupBox("Extra adjustments");

                var ApplyIdleCombo = new LinkedComboBox();
                ApplyIdleCombo.AddOption("Disabled", 0);
                ApplyIdleCombo.AddOption("Enabled", 1);
                ApplyIdleCombo.Link(settingsHandler["DBW Target Apply Idle"]);
                formGen.AddOneLineItem(ApplyIdleCombo, "Apply idle control", "");

                // Each option value equals the user table number, and 0 disables the adjustment;
                // the add combo below uses the same mapping.
                var MultiplyTableCombo = new LinkedComboBox();
                MultiplyTableCombo.AddOption("Disabled", 0);
                MultiplyTableCombo.AddOption("User table 1", 1);
                MultiplyTableCombo.AddOption("User table 2", 2);
                MultiplyTableCombo.AddOption("User table 3", 3);
                MultiplyTableCombo.AddOption("User table 4", 4);
                MultiplyTableCombo.AddOption("User table 5", 5);
                MultiplyTableCombo.AddOption("User table 6", 6);
                MultiplyTableCombo.AddOption("User table 7", 7);
                MultiplyTableCombo.AddOption("User table 8", 8);
                MultiplyTableCombo.AddOption("User table 9", 9);
                MultiplyTableCombo.AddOption("User table 10", 10);
                MultiplyTableCombo.AddOption("User table 11", 11);
                MultiplyTableCombo.AddOption("User table 12", 12);
                MultiplyTableCombo.AddOption("User table 13", 13);
                MultiplyTableCombo.AddOption("User table 14", 14);
                MultiplyTableCombo.AddOption("User table 15", 15);
                MultiplyTableCombo.AddOption("User table 16", 16);
                MultiplyTableCombo.AddOption("User table 17", 17);
                MultiplyTableCombo.AddOption("User table 18", 18);
                MultiplyTableCombo.AddOption("User table 19", 19);
                MultiplyTableCombo.AddOption("User table 20", 20);
                MultiplyTableCombo.Link(settingsHandler["DBW ExtraAjd Multiply"]);
                formGen.AddOneLineItem(MultiplyTableCombo, "Multiply throttle by table %", "");

                var AddTableCombo = new LinkedComboBox();
                AddTableCombo.AddOption("Disabled", 0);
                AddTableCombo.AddOption("User table 1", 1);
                AddTableCombo.AddOption("User table 2", 2);
                AddTableCombo.AddOption("User table 3", 3);
                AddTableCombo.AddOption("User table 4", 4);
                AddTableCombo.AddOption("User table 5", 5);
                AddTableCombo.AddOption("User table 6", 6);
                AddTableCombo.AddOption("User table 7", 7);
                AddTableCombo.AddOption("User table 8", 8);
                AddTableCombo.AddOption("User table 9", 9);
                AddTableCombo.AddOption("User table 10", 10);
                AddTableCombo.AddOption("User table 11", 11);
                AddTableCombo.AddOption("User table 12", 12);
                AddTableCombo.AddOption("User table 13", 13);
                AddTableCombo.AddOption("User table 14", 14);
                AddTableCombo.AddOption("User table 15", 15);
                AddTableCombo.AddOption("User table 16", 16);
                AddTableCombo.AddOption("User table 17", 17);
                AddTableCombo.AddOption("User table 18", 18);
                AddTableCombo.AddOption("User table 19", 19);
                AddTableCombo.AddOption("User table 20", 20);
                AddTableCombo.Link(settingsHandler["DBW ExtraAjd Add"]);
                formGen.AddOneLineItem(AddTableCombo, "Add table to throttle %", "");



                formGen.AddGroupBox("Secondary throttle target");

                var SecThrottleTargetCombo = new LinkedComboBox();
                SecThrottleTargetCombo.AddOption("Same as throttle 1", 0);
                SecThrottleTargetCombo.AddOption("Seperate table", 1);
                SecThrottleTargetCombo.Link(settingsHandler["DBW Target Use Secondary Table"]);
                // Group 100 is visible only when throttle 2 is enabled; value 1 also reveals the
                // separate throttle 2 table in group 101.
                formGen.AddOneLineItem(SecThrottleTargetCombo, "Throttle 2 target", "", 100);

                var PGainLinkedTable2 = CreateLinkTableHelper("DBW Target2 Table", formGen);
                formGen.AddTableController(PGainLinkedTable2, "Throttle 2 target table", "Throttle 2 target position (%)", "RPM", "Pedal position (%)", 101);


                // Both throttle 2 groups are hidden first. Any nonzero DBW 2 Enable, including 2
                // for test mode, re-shows the target row; for example, Enable 0 hides both groups
                // even if a separate table is selected.
                EventHandler LocalChangeEvent = delegate
                {
                    if (settingsHandler.IsLoading)
                        return;

                    formGen.HideItemGroup(100);
                    formGen.HideItemGroup(101);
                    if (settingsHandler["DBW 2 Enable"].ValueIntNoScaleNativeUnit != 0)
                    {
                        formGen.ShowItemGroup(100);
                        if (SecThrottleTargetCombo.Setting.ValueIntNoScaleNativeUnit == 1)
                        {
                            formGen.ShowItemGroup(101);
                        }
                    }

                    formGen.ArangeControls();
                };
                SecThrottleTargetCombo.SelectedIndexChanged += LocalChangeEvent;
                SecThrottleTargetCombo.Setting.SettingLoaded += LocalChangeEvent;
                // DBW 2 Enable is edited on the throttle control page, so its SettingChanged event
                // is hooked directly to update this page when that value changes.
                settingsHandler["DBW 2 Enable"].SettingChanged += LocalChangeEvent;
                settingsHandler.LoadingCompleted += LocalChangeEvent;

                // The initial run applies the current throttle 2 settings before any change or
                // load event arrives.
                LocalChangeEvent(this, EventArgs.Empty);
            };
        }
    }
}
