/*
 * Builds three fuel settings pages (IAT trim, fuel priming and baro trim) and registers each under
 * the given tree node. A page's controls are built only when its CreatePageEvent fires, through an
 * AutoFormGenerator that lays out group boxes and controls linked to named entries in
 * settingsHandler. The priming and baro pages also wire a handler that shows or hides group 1 from
 * the value of their enable combo, both on user changes and on settings loads.
 */
using System;
using System.Windows.Forms;

using CaltaVex;
using FenleLin.ECUCom;
using FenleLin.ECUGuiCtrl;

namespace main
{
    public partial class Main : System.Windows.Forms.Form
    {
        private void AddSettingsPage_FuelIATTrim(TreeNode treeNodeParent)
        {
            SettingsPanelPage SettingsPage = new SettingsPanelPage("IAT Trim", this, "settings-fuel-fuel_iat_trim", 7);
            AddSettingsPage(SettingsPage, treeNodeParent);
            // The delegate runs when the page is created, so formGen and the linked controls exist
            // only from then on.
            SettingsPage.CreatePageEvent += delegate
            {
                AutoFormGenerator formGen = new AutoFormGenerator(SettingsPage);

                formGen.AddGroupBox("Fuel IAT trim");
                
                // The helper builds the controller for the named table; the two axis labels, X and
                // Y, are passed on the next line.
                LinkedTableControllerDynamicTable tableCtrl = CreateLinkTableHelper("Fuel IATCorr Table", formGen);
                formGen.AddTableController(tableCtrl, "IAT trim", "Trim (+/- %)", "X", "Y");
                
                // Called after all controls are added, so the layout covers the full set.
                formGen.ArangeControls();
            };
        }

        private void AddSettingsPage_FuelPrimePulse(TreeNode treeNodeParent)
        {
            SettingsPanelPage SettingsPage = new SettingsPanelPage("Fuel priming", this, "settings-fuel-fuel_prime", 8);
            AddSettingsPage(SettingsPage, treeNodeParent);
            SettingsPage.CreatePageEvent += delegate
            {
                AutoFormGenerator formGen = new AutoFormGenerator(SettingsPage);

                formGen.AddGroupBox("Fuel pump priming");
                LinkedNumericTextBox loopTimer = new LinkedNumericTextBox();
                loopTimer.Link(settingsHandler["Pump Prime Time"]);
                formGen.AddOneLineItem(loopTimer, "Fuel pump priming time", "seconds", 1);
                

                formGen.AddGroupBox("Pre start fuel prime pulse");
                LinkedComboBox EnableCombo = new LinkedComboBox();
                // The option values 0 and 1 are the stored values that the show/hide check below
                // compares against.
                EnableCombo.AddOption("Disabled", 0);
                EnableCombo.AddOption("Enabled", 1);
                EnableCombo.Link(settingsHandler["Primepulse Enable"]);
                formGen.AddOneLineItem(EnableCombo, "Enable prime pulse", "");
                
                
                LinkedTableControllerDynamicTable tableCtrl = CreateLinkTableHelper("Primepulse Fuel Table", formGen);
                // The trailing 1 is the same group number that the show/hide handler toggles.
                formGen.AddTableController(tableCtrl, "Prime pulse fuel", "% of base fuel", "X", "Y", 1);
                
                EventHandler ShowOrHideEvent = delegate
                {
                    // During a bulk load the handler does nothing, and LoadingCompleted then fires
                    // it once with the final value.
                    if (settingsHandler.IsLoading) return;

                    // Only a stored 1 shows the group, so 0 or any other value hides it.
                    if (EnableCombo.Setting.ValueIntNoScaleNativeUnit == 1)
                    {
                        formGen.SetGroupHide(1, false);
                        formGen.ArangeControls();
                    }
                    else
                    {
                        formGen.SetGroupHide(1, true);
                        formGen.ArangeControls();
                    }
                };
                // Four triggers keep visibility in step: a reload of this one setting, a user
                // change in the combo, the end of a full load, and the direct call below for the
                // value already present when the page is built.
                settingsHandler["Primepulse Enable"].SettingLoaded += ShowOrHideEvent;
                EnableCombo.SelectedIndexChanged += ShowOrHideEvent;
                settingsHandler.LoadingCompleted += ShowOrHideEvent;
                ShowOrHideEvent(this, EventArgs.Empty);
            };
        }

        private void AddSettingsPage_FuelBaroTrim(TreeNode treeNodeParent)
        {
            SettingsPanelPage SettingsPage = new SettingsPanelPage("Baro Trim", this, "settings-fuel-fuel_baro_trim", 9);
            AddSettingsPage(SettingsPage, treeNodeParent);
            SettingsPage.CreatePageEvent += delegate
            {
                AutoFormGenerator formGen = new AutoFormGenerator(SettingsPage);

                formGen.AddGroupBox("Fuel baro trim");
                LinkedComboBox BaroEnableCombo = new LinkedComboBox();
                BaroEnableCombo.AddOption("Disabled", 0);
                BaroEnableCombo.AddOption("Enabled", 1);
                BaroEnableCombo.Link(settingsHandler["Barocorr Enable"]);
                formGen.AddOneLineItem(BaroEnableCombo, "Enable baro trim", "");

                // Unlike the other two pages, this controller is set up by hand with a single
                // axis, so only one axis label is passed below.
                LinkedTableController tableCtrl = new LinkedTableController();
                tableCtrl.XAxisSettObj = settingsHandler["Barocorr BaroPT"];
                tableCtrl.DataTableSettObj = settingsHandler["Barocorr TrimPT"];
                // The X axis is tied to the realtime "Baro pressure" channel by its index in
                // realtimeDataHandler.
                tableCtrl.XAxisDataSourceIndex = realtimeDataHandler["Baro pressure"].Index;
                tableCtrl.RealtimeDataHandler = realtimeDataHandler;
                tableCtrl.FormGenerator = formGen;
                tableCtrl.SettingsHandler = settingsHandler;
                // The controller gets the same settings, realtime and freeze-frame handlers that
                // the form uses.
                tableCtrl.FreezeFrameHandler = freezeFrameHandler;
                formGen.AddTableController(tableCtrl, "Baro Fuel Trim", "Trim (+/- %)", "Atmospheric pressure (kPa)", 1);
                
                
                
                EventHandler ShowOrHideEvent = delegate
                {
                    if (settingsHandler.IsLoading) return;

                    if (BaroEnableCombo.Setting.ValueIntNoScaleNativeUnit == 1)
                    {
                        formGen.SetGroupHide(1, false);
                        formGen.ArangeControls();
                    }
                    else
                    {
                        formGen.SetGroupHide(1, true);
                        formGen.ArangeControls();
                    }
                };
                settingsHandler["Barocorr Enable"].SettingLoaded += ShowOrHideEvent;
                BaroEnableCombo.SelectedIndexChanged += ShowOrHideEvent;
                settingsHandler.LoadingCompleted += ShowOrHideEvent;
                // Same trigger set as the priming page, keyed to "Barocorr Enable", so the baro
                // table group is hidden unless the stored value is 1.
                ShowOrHideEvent(this, EventArgs.Empty);
            };
        }

    }
}
