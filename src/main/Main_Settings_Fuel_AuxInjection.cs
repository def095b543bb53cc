/*
 * Registers the auxiliary injection settings page and, when the page raises its creation event,
 * builds a form of combos, numeric boxes and tables, each linked to a setting by name. Conditional
 * controls carry item group numbers. One shared handler hides all of those groups, re-shows the
 * ones that the pulse mode, the peak-hold switch and the unit type call for, then rearranges the
 * form. It runs once at build time and again on relevant changes, setting loads, load completion
 * and version updates.
 */
using System;
using CaltaVex;
using FenleLin.ECUGuiCtrl;
using System.Windows.Forms;

namespace main
{
    public partial class Main
    {
        private void AddSettingsPage_AuxInjection(TreeNode treeNodeParent)
        {
            SettingsPanelPage SettingsPage = new SettingsPanelPage("Aux injection", this, "settings-fuel-aux_injection", 97);
            TreeNode thisTreeNode = AddSettingsPage(SettingsPage, treeNodeParent);

            // Visibility of this page's tree node is tied to the output-pin settings list with
            // value 13 and to realtime group 60, both passed as given.
            TabPageHideHandler tabPageHideHandler = new TabPageHideHandler(treeNodeParent, thisTreeNode);
            tabPageHideHandler.AddSettingDependency(allOutputPinsSettingsList, 13);
            tabPageHideHandler.AddRTGroupLink(realtimeDataHandler, 60);

            // Controls are built only inside this handler, so the combos and formGen captured by
            // the closures below belong to the created page rather than to registration.
            SettingsPage.CreatePageEvent += delegate {
                AutoFormGenerator formGen = new AutoFormGenerator(SettingsPage);

                formGen.AddGroupBox("Auxiliary Injection settings");

                // Each option pairs a label with the raw value written to the linked setting, so
                // choosing Enable stores 1.
                LinkedComboBox EnableCombo = new LinkedComboBox();
                EnableCombo.AddOption("Disable", 0);
                EnableCombo.AddOption("Enable", 1);
                EnableCombo.Link(settingsHandler["AuxInj Enable"]);
                formGen.AddOneLineItem(EnableCombo, "Enable");

                LinkedComboBox InjTypeCombo = new LinkedComboBox();
                InjTypeCombo.AddOption("Pulsewidth (ms)", 0);
                InjTypeCombo.AddOption("Duty (%)", 1);
                InjTypeCombo.Link(settingsHandler["AuxInj Pulse Mode"]);
                formGen.AddOneLineItem(InjTypeCombo, "Injection Type");

                formGen.AddGroupBox("Corrections");

                LinkedComboBox InjCorrClt = new LinkedComboBox();
                InjCorrClt.AddOption("Disabled", 0);
                InjCorrClt.AddOption("Enabled", 1);
                InjCorrClt.Link(settingsHandler["AuxInj CLT Corr Enable"]);
                formGen.AddOneLineItem(InjCorrClt, "CLT Correction");

                LinkedComboBox InjCorrIat = new LinkedComboBox();
                InjCorrIat.AddOption("Disabled", 0);
                InjCorrIat.AddOption("Enabled", 1);
                InjCorrIat.Link(settingsHandler["AuxInj IAT Corr Enable"]);
                formGen.AddOneLineItem(InjCorrIat, "IAT Correction");

                LinkedComboBox InjCorrAse = new LinkedComboBox();
                InjCorrAse.AddOption("Disabled", 0);
                InjCorrAse.AddOption("Enabled", 1);
                InjCorrAse.Link(settingsHandler["AuxInj ASE Corr Enable"]);
                formGen.AddOneLineItem(InjCorrAse, "ASE Correction");

                LinkedComboBox InjCorrLambda = new LinkedComboBox();
                InjCorrLambda.AddOption("Disabled", 0);
                InjCorrLambda.AddOption("Enabled", 1);
                InjCorrLambda.Link(settingsHandler["AuxInj Lambda Corr Enable"]);
                formGen.AddOneLineItem(InjCorrLambda, "Lambda Correction");

                formGen.AddGroupBox("Peak/Hold settings");

                LinkedComboBox InjUsePHCombo = new LinkedComboBox();
                InjUsePHCombo.AddOption("Disabled", 0);
                InjUsePHCombo.AddOption("Enabled", 1);
                InjUsePHCombo.Link(settingsHandler["AuxInj Injdrv Use PHDriver"]);
                // The last argument tags an item group used by the visibility handler: 61 is this
                // peak-hold switch, 62 the two current boxes, 41 and 42 the pulse-width and duty
                // tables. The untagged dead-time table always stays visible.
                formGen.AddOneLineItem(InjUsePHCombo, "Peak-Hold drivers", "", 61);

                LinkedNumericTextBox textInjdrvPeakCurrent = new LinkedNumericTextBox();
                textInjdrvPeakCurrent.Link(settingsHandler["AuxInj Injdrv Peakcurrent"]);
                formGen.AddOneLineItem(textInjdrvPeakCurrent, "Peak current", "mA", 62);

                LinkedNumericTextBox textInjdrvHoldCurrent = new LinkedNumericTextBox();
                textInjdrvHoldCurrent.Link(settingsHandler["AuxInj Injdrv Holdcurrent"]);
                formGen.AddOneLineItem(textInjdrvHoldCurrent, "Hold current", "mA", 62);

                formGen.AddGroupBox("Injector settings");

                LinkedTableControllerDynamicTable AuxInjDeadtimeTable = CreateLinkTableHelper("AuxInj Deadtime Table", formGen);
                formGen.AddTableController(AuxInjDeadtimeTable, "Dead time", "(ms)", "X", "Y");

                formGen.AddGroupBox("Injection Pulse Width");

                LinkedTableControllerDynamicTable PWtable = CreateLinkTableHelper("AuxInj PulseWidth Table", formGen);
                formGen.AddTableController(PWtable, "Pulse Width", "(ms)", "X", "Y", 41);

                formGen.AddGroupBox("Injection Duty");

                LinkedTableControllerDynamicTable Dutytable = CreateLinkTableHelper("AuxInj Duty Table", formGen);
                formGen.AddTableController(Dutytable, "Duty", "(%)", "X", "Y", 42);

                // Does nothing while settings are loading; the LoadingCompleted hook below re-runs
                // it once loading ends.
                EventHandler HandleItemsEvent = delegate(object sender, EventArgs e) {
                    if (settingsHandler.IsLoading)
                        return;

                    // All tagged groups are hidden first so each branch below only has to show
                    // what applies; otherwise a group shown under an earlier value would stay
                    // visible.
                    formGen.HideItemGroup(61);
                    formGen.HideItemGroup(62);

                    formGen.HideItemGroup(41);
                    formGen.HideItemGroup(42);

                    // Pulse mode 0 shows the pulse-width table; any other value, such as 1 for
                    // duty, shows the duty table, so exactly one of the two is visible.
                    if (InjTypeCombo.Setting.ValueIntNoScaleNativeUnit == 0)
                    {
                        formGen.ShowItemGroup(41);
                    }
                    else
                    {
                        formGen.ShowItemGroup(42);
                    }

                    // On STREET or MINI units the peak-hold controls stay hidden whatever their
                    // values. Elsewhere the switch is shown, and the current boxes appear only for
                    // a nonzero switch value: 1 shows group 62, 0 leaves it hidden.
                    if (settingsHandler.isSTREET || settingsHandler.isMINI)
                    {
                        formGen.HideItemGroup(61);
                        formGen.HideItemGroup(62);
                    }
                    else
                    {
                        formGen.ShowItemGroup(61);
                        if(InjUsePHCombo.Setting.ValueIntNoScaleNativeUnit != 0)
                        {
                            formGen.ShowItemGroup(62);
                        }
                    }

                    // Reflows the form after the show and hide calls so the layout matches the new
                    // visibility.
                    formGen.ArangeControls();
                };

                // The combo's SelectedIndexChanged and its setting's SettingLoaded are both
                // hooked, so user edits and loaded values both refresh visibility;
                // LoadingCompleted and VersionUpdated re-run it as well.
                InjUsePHCombo.SelectedIndexChanged += HandleItemsEvent;
                InjUsePHCombo.Setting.SettingLoaded += HandleItemsEvent;
                InjTypeCombo.SelectedIndexChanged += HandleItemsEvent;
                InjTypeCombo.Setting.SettingLoaded += HandleItemsEvent;
                settingsHandler.LoadingCompleted += HandleItemsEvent;
                settingsHandler.VersionUpdated += HandleItemsEvent;
                // Called directly once so the page opens with visibility matching the current
                // values.
                HandleItemsEvent(this, new EventArgs());
            };
        }
    }
}
