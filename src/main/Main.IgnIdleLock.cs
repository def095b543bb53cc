/*
 * Builds the settings page for how ignition timing behaves at idle. The page has a mode selector,
 * a choice between a fixed angle and a table, limits on TPS, RPM, MAP and speed, and
 * retard/advance bounds for idle control. Each control is linked to a named setting and tagged
 * with a numeric item group. One visibility handler hides every group and then shows the ones that
 * match the current mode and lock type. The controls are built only when the page raises
 * CreatePageEvent. The handler is then wired to combo changes, setting loads and load completion,
 * and is run once so the first display matches the stored values.
 */
using System;
using System.Windows.Forms;
using FenleLin.Helpers;
using CaltaVex;
using FenleLin.ECUGuiCtrl;

namespace main
{
    partial class Main : Form
    {
        /// <summary>
        /// Add the ignition lock/idle control settings page
        /// </summary>
        /// <param name="treeNodeParent"></param>
        private void AddSettingsPage_IgnIdleLock(TreeNode treeNodeParent)
        {
            SettingsPanelPage SettingsPage = new SettingsPanelPage("Ignition lock/idle control", this,
                "settings-ignition-idle_control", 91);

            AddSettingsPage(SettingsPage, treeNodeParent);
            // The page is created and added to the tree here, but its form contents are built only
            // inside this CreatePageEvent handler.
            SettingsPage.CreatePageEvent += (object a, EventArgs b) =>
            {
                AutoFormGenerator formGen = new AutoFormGenerator(SettingsPage);
                formGen.AddGroupBox("Ignition lock/idle control");

                // Stored values 0, 1 and 2 select the branch in the visibility handler; any value
                // other than 0 or 1 gets the mode 2 layout.
                LinkedComboBox EnableCombo = new LinkedComboBox();
                EnableCombo.AddOption("Disabled", 0);
                EnableCombo.AddOption("Idle ignition locked/by seperate table", 1);
                EnableCombo.AddOption("Idle ignition controlled by the idle control system", 2);
                EnableCombo.Link(settingsHandler["Ign Idlelock Enable"]);
                formGen.AddOneLineItem(EnableCombo, "Idle angle mode");

                LinkedComboBox LockTypeCombo = new LinkedComboBox();
                LockTypeCombo.AddOption("Fixed value", 0);
                LockTypeCombo.AddOption("Table", 1);
                LockTypeCombo.Link(settingsHandler["IdleLockAngle Table Enable"]);
                // From here on, the last argument is the item group that the handler below
                // toggles. Groups 9 and 10 show in mode 1, 98 or 99 picks fixed angle versus
                // table, 10 also shows in mode 2, and 11 shows only in mode 2.
                formGen.AddOneLineItem(LockTypeCombo, "Igniton angle from", "", 9);

                LinkedNumericTextBox idleLockAngleTextBox = new LinkedNumericTextBox();
                idleLockAngleTextBox.Link(settingsHandler["Ign Idlelock Angle"]);
                formGen.AddOneLineItem(idleLockAngleTextBox, "Idle ign angle", "Degrees BTDC", 98);

                LinkedTableControllerDynamicTable lockTable = CreateLinkTableHelper("IdleLockAngle Table", formGen);
                formGen.AddTableController(lockTable, "Idle ignition angle", "Degrees BTDC", "", 99);

                LinkedNumericTextBox maxTpsTextBox = new LinkedNumericTextBox();
                maxTpsTextBox.Link(settingsHandler["Ign Idlelock MaxTPS"]);
                formGen.AddOneLineItem(maxTpsTextBox, "Max TPS", "%", 10);

                LinkedNumericTextBox maxRpmTextBox = new LinkedNumericTextBox();
                maxRpmTextBox.Link(settingsHandler["Ign Idlelock MaxRPM"]);
                formGen.AddOneLineItem(maxRpmTextBox, "Max RPM", "", 10);

                LinkedNumericTextBox maxMapTextBox = new LinkedNumericTextBox();
                maxMapTextBox.Link(settingsHandler["Ign Idlelock MaxMAP"]);
                formGen.AddOneLineItem(maxMapTextBox, "Max MAP", Units.PressureUnit(), 9);

                LinkedNumericTextBox maxSpeedTextBox = new LinkedNumericTextBox();
                maxSpeedTextBox.Link(settingsHandler["Ign Idlelock MaxSpeed"]);
                formGen.AddOneLineItem(maxSpeedTextBox, "Max Speed", Units.SpeedUnit(), 9);

                LinkedNumericTextBox maxRetardTextBox = new LinkedNumericTextBox();
                maxRetardTextBox.Link(settingsHandler["Ign Idle Max Retard"]);
                formGen.AddOneLineItem(maxRetardTextBox, "Idle ctrl max retard angle", "For 0% idle duty (lowest rpm)", 11);

                LinkedNumericTextBox maxAdvanceTextBox = new LinkedNumericTextBox();
                maxAdvanceTextBox.Link(settingsHandler["Ign Idle Max Advance"]);
                formGen.AddOneLineItem(maxAdvanceTextBox, "Idle ctrl max advance angle", "For 100% idle duty (highest rpm)", 11);

                LinkedComboBox allowCombo = new LinkedComboBox();
                allowCombo.AddOption("Disabled", 0);
                allowCombo.AddOption("Enable", 1);
                allowCombo.Link(settingsHandler["Ign UserAdj on idle"]);
                // Shares group 10 with the TPS and RPM limits, so this option stays visible in
                // both mode 1 and mode 2.
                formGen.AddOneLineItem(allowCombo, "Apply adjustments when idle ign active", "", 10);

                EventHandler idleLockAngleMethodEvent = delegate (object sender, EventArgs e)
                {
                    // The handler does nothing while settings are loading, so the layout is not
                    // computed from partly loaded values. The LoadingCompleted subscription below
                    // reruns it once loading ends.
                    if(settingsHandler.IsLoading)
                        return;

                    //Hide all 
                    formGen.HideItemGroup(9);
                    // Hiding every group first means each branch only lists what it shows. In mode
                    // 0 the empty branch leaves only the ungrouped mode combo visible.
                    formGen.HideItemGroup(98);
                    formGen.HideItemGroup(99);
                    formGen.HideItemGroup(10);
                    formGen.HideItemGroup(11);
                    if (EnableCombo.Setting.ValueIntNoScaleNativeUnit == 0)
                    {

                    }
                    else if (EnableCombo.Setting.ValueIntNoScaleNativeUnit == 1)
                    {
                        formGen.ShowItemGroup(9);
                        formGen.ShowItemGroup(10);
                        // Example: mode 1 with lock type 1 shows groups 9, 10 and 99, so the angle
                        // table takes the place of the fixed-angle text box.
                        if (LockTypeCombo.Setting.ValueIntNoScaleNativeUnit == 0)
                        {
                            formGen.ShowItemGroup(98);                           
                        }
                        else
                        {
                            formGen.ShowItemGroup(99);
                        }
                    }
                    else
                    {
                        formGen.ShowItemGroup(10);
                        formGen.ShowItemGroup(11);
                    }
                    formGen.ArangeControls();
                };
                EnableCombo.SelectedIndexChanged += idleLockAngleMethodEvent;
                // The combo events cover user edits, and the SettingLoaded events cover values
                // read into the linked settings.
                settingsHandler["Ign Idlelock Enable"].SettingLoaded += idleLockAngleMethodEvent;
                LockTypeCombo.SelectedIndexChanged += idleLockAngleMethodEvent;
                LockTypeCombo.Setting.SettingLoaded += idleLockAngleMethodEvent;
                settingsHandler.LoadingCompleted += idleLockAngleMethodEvent;
                // A direct call sets the initial visibility from the current values, since none of
                // the subscribed events has fired yet for this page.
                idleLockAngleMethodEvent(this, EventArgs.Empty);
            };
        }
    }
}
