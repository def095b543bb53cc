/*
 * Builds the Lockup Converter settings page under a parent tree node. The page is shown only when
 * some output pin setting holds the TCC shift-solenoid mode. Its controls are created inside the
 * page's CreatePageEvent handler, and each control is bound to a named ECU setting looked up
 * through settingsHandler. Dependent rows are tagged with item groups 10 and 20. One visibility
 * handler, run on setting load, on selection change and when loading completes, shows group 10
 * only while lockup is not disabled and shows group 20 only while full-throttle lockup is also
 * enabled, then re-lays out the page.
 */
using CaltaVex;
using System;
using System.Windows.Forms;
using FenleLin.Helpers;
using FenleLin.ECUGuiCtrl;
using FenleLin.ECUCom;

namespace main
{
    partial class Main
    {
        private void AddSettingsPage_AutoTrans_Lockup(TreeNode treeNodeParent)
        {
            // General settings
            SettingsPanelPage SettingsPage = new SettingsPanelPage("Lockup Converter", this, "settings-transmission_control-lockup_converter", 20);
            // AddSettingsPage returns the tree node for the page, which the hide handler below
            // needs in order to show or remove the page.
            TreeNode treeNode = AddSettingsPage(SettingsPage, treeNodeParent);

            // The page is shown only when some output pin is the TCC/lockup solenoid.
            TabPageHideHandler cantx_tabpagehide = new TabPageHideHandler(treeNodeParent, treeNode);
            // The enum is cast to int so that its numeric mode value can be matched against each
            // setting in the output-pin list.
            cantx_tabpagehide.AddSettingDependency(allOutputPinsSettingsList,
                (int)OutputFunctions.GPOModes.AUTO_SHIFTSOL_TCC
            );

            // Create page event
            SettingsPage.CreatePageEvent += (a, b) =>
            {
                // The generator adds controls to the page in call order. The trailing number on
                // AddOneLineItem and AddTableController is the item group that ShowItemGroup and
                // HideItemGroup act on.
                AutoFormGenerator formGen = new AutoFormGenerator(SettingsPage);

                formGen.AddGroupBox("Lockup converter control");
                // This master switch is added without a group number, so EnableDisableUI never
                // hides it.
                LinkedComboBox LockupCombo = new LinkedComboBox();
                LockupCombo.AddOption("Disable", 0);
                LockupCombo.AddOption("Enable", 1);
                // Value 2 also counts as enabled for visibility, because the handler tests for a
                // value other than 0 rather than for 1.
                LockupCombo.AddOption("Enable by digital input (Auto transmission lockup enable)", 2);
                LockupCombo.Link(settingsHandler["TransCtrl TCC Enable"]);
                formGen.AddOneLineItem(LockupCombo, "Enable lockup");

                LinkedComboBox ModeCombo = new LinkedComboBox();
                ModeCombo.AddOption("Auto+Manual", 0);
                ModeCombo.AddOption("Auto only", 1);
                ModeCombo.AddOption("Manual only", 2);
                ModeCombo.Link(settingsHandler["TransCtrl TCC Modes"]);
                formGen.AddOneLineItem(ModeCombo, "Use in mode", "", 10);

                LinkedNumericTextBox MinGearTextbox = new LinkedNumericTextBox();
                MinGearTextbox.Link(settingsHandler["TransCtrl TCC Min Gear"]);
                formGen.AddOneLineItem(MinGearTextbox, "Min gear", "", 10);

                LinkedNumericTextBox MinETTextbox = new LinkedNumericTextBox();
                MinETTextbox.Link(settingsHandler["TransCtrl TCC Min EngineT"]);
                formGen.AddOneLineItem(MinETTextbox, "Min engine temperature", Units.TemperatureUnit(), 10);

                formGen.AddGroupBox("Load conditions, partial throttle lockup");
                LinkedNumericTextBox MinTpsTextbox = new LinkedNumericTextBox();
                MinTpsTextbox.Link(settingsHandler["TransCtrl TCC Min TPS"]);
                formGen.AddOneLineItem(MinTpsTextbox, "Min TPS", "%", 10);

                LinkedNumericTextBox MaxTpsTextbox = new LinkedNumericTextBox();
                MaxTpsTextbox.Link(settingsHandler["TransCtrl TCC Max TPS"]);
                formGen.AddOneLineItem(MaxTpsTextbox, "Max TPS", "%", 10);

                LinkedNumericTextBox MinMapTextbox = new LinkedNumericTextBox();
                MinMapTextbox.Link(settingsHandler["TransCtrl TCC Min MAP"]);
                formGen.AddOneLineItem(MinMapTextbox, "Min MAP", Units.PressureUnit(), 10);

                LinkedNumericTextBox MaxMapTextbox = new LinkedNumericTextBox();
                MaxMapTextbox.Link(settingsHandler["TransCtrl TCC Max MAP"]);
                formGen.AddOneLineItem(MaxMapTextbox, "Max MAP", Units.PressureUnit(), 10);

                LinkedNumericTextBox DisableRpmTextbox = new LinkedNumericTextBox();
                DisableRpmTextbox.Link(settingsHandler["TransCtrl TCC Disable RPM"]);
                formGen.AddOneLineItem(DisableRpmTextbox, "Disable RPM", "", 10);

                LinkedNumericTextBox MaxRpmDiffTextbox = new LinkedNumericTextBox();
                MaxRpmDiffTextbox.Link(settingsHandler["TransCtrl TCC Max RPM Diff"]);
                formGen.AddOneLineItem(MaxRpmDiffTextbox, "Max RPM Difference", "(Engine RPM to transmission input shaft speed)", 10);

                // Both RPM and speed enable tables sit in group 10, so they disappear together
                // with the other partial-throttle rows when lockup is disabled.
                var EnableRpmTable = CreateLinkTableHelper("TransCtrl TCC Enable RPM", formGen);
                formGen.AddTableController(EnableRpmTable, "Enable RPM", "(rpm)", "X", "Y", 10);

                var EnableSpdTable = CreateLinkTableHelper("TransCtrl TCC Enable Spd", formGen);
                formGen.AddTableController(EnableSpdTable, "Enable Speed", Units.SpeedUnit(), "X", "Y", 10);

                formGen.AddGroupBox("Load conditions, full throttle lockup");
                // The full-throttle enable combo is itself in group 10, so it hides with lockup
                // disabled. The rows it controls are in group 20.
                LinkedComboBox WOTLockupCombo = new LinkedComboBox();
                WOTLockupCombo.AddOption("Disable", 0);
                WOTLockupCombo.AddOption("Enable", 1);
                WOTLockupCombo.Link(settingsHandler["TransCtrl WOTLockup Enable"]);
                formGen.AddOneLineItem(WOTLockupCombo, "Enable lockup", "", 10);

                LinkedNumericTextBox MinWOTGearTextbox = new LinkedNumericTextBox();
                MinWOTGearTextbox.Link(settingsHandler["TransCtrl WOTLockup Min Gear"]);
                // Group 20 rows depend on two switches: lockup must be enabled (any value other
                // than 0) and full-throttle lockup must be 1.
                formGen.AddOneLineItem(MinWOTGearTextbox, "Min gear", "", 20);

                LinkedNumericTextBox WOTMinTPSTextbox = new LinkedNumericTextBox();
                WOTMinTPSTextbox.Link(settingsHandler["TransCtrl WOTLockup Min TPS"]);
                formGen.AddOneLineItem(WOTMinTPSTextbox, "Min TPS", "%", 20);

                LinkedNumericTextBox WOTMinRpmTextbox = new LinkedNumericTextBox();
                WOTMinRpmTextbox.Link(settingsHandler["TransCtrl WOTLockup Min RPM"]);
                formGen.AddOneLineItem(WOTMinRpmTextbox, "Min RPM", "", 20);

                LinkedNumericTextBox WOTMinSpdTextbox = new LinkedNumericTextBox();
                WOTMinSpdTextbox.Link(settingsHandler["TransCtrl WOTLockup Min Spd"]);
                formGen.AddOneLineItem(WOTMinSpdTextbox, "Min speed", Units.SpeedUnit(), 20);

                formGen.AddGroupBox("Timing");
                // The timing rows are in group 10, so they are shown or hidden with
                // partial-throttle lockup, not with full-throttle lockup.
                LinkedNumericTextBox ShiftToLockTextbox = new LinkedNumericTextBox();
                ShiftToLockTextbox.Link(settingsHandler["TransCtrl TCC ShiftToLock Delay"]);
                formGen.AddOneLineItem(ShiftToLockTextbox, "Shift to lockup delay", "sec", 10);

                LinkedNumericTextBox LockToShiftTextbox = new LinkedNumericTextBox();
                LockToShiftTextbox.Link(settingsHandler["TransCtrl TCC LockToShift Delay"]);
                formGen.AddOneLineItem(LockToShiftTextbox, "Lockup to shift delay", "sec", 10);

                LinkedNumericTextBox LockupDelayTextbox = new LinkedNumericTextBox();
                LockupDelayTextbox.Link(settingsHandler["TransCtrl TCC Delay"]);
                formGen.AddOneLineItem(LockupDelayTextbox, "Lockup activation delay", "sec", 10);

                // Example: with lockup set to 2 and full-throttle lockup set to 0, group 10 is
                // shown and group 20 is hidden. With lockup set to 0, both groups are hidden
                // whatever the full-throttle value is.
                EventHandler EnableDisableUI = (sender, e) =>
                {
                    // While the handler is loading, the combo values may be half-updated, so the
                    // handler skips. LoadingCompleted re-runs it once with the final values.
                    if (settingsHandler.IsLoading) return;

                    if (LockupCombo.Setting.ValueIntNoScaleNativeUnit != 0)
                    {
                        formGen.ShowItemGroup(10);
                        if (WOTLockupCombo.Setting.ValueIntNoScaleNativeUnit != 0)
                        {
                            formGen.ShowItemGroup(20);
                        }
                        else
                        {
                            formGen.HideItemGroup(20);
                        }
                    }
                    else
                    {
                        // Group 20 is hidden here as well, because the full-throttle rows must not
                        // stay visible when their parent switch, in group 10, is hidden.
                        formGen.HideItemGroup(10);
                        formGen.HideItemGroup(20);
                    }

                    // Show and hide only flag the rows, so the layout is recomputed afterwards to
                    // close or open the gaps.
                    formGen.ArangeControls();
                };

                // Subscribing to both SettingLoaded and SelectedIndexChanged refreshes visibility
                // for values loaded from outside and for user edits alike.
                LockupCombo.Setting.SettingLoaded += EnableDisableUI;
                LockupCombo.SelectedIndexChanged += EnableDisableUI;
                WOTLockupCombo.Setting.SettingLoaded += EnableDisableUI;
                WOTLockupCombo.SelectedIndexChanged += EnableDisableUI;
                settingsHandler.LoadingCompleted += EnableDisableUI;
                // One direct call sets the starting visibility from the values that are current
                // when the page is created.
                EnableDisableUI(this, EventArgs.Empty);
            };
        }
    }
}
