/*
 * Builds the "Lambda Control" settings page, which edits the closed-loop lambda settings through
 * controls linked to named entries in settingsHandler. The page is registered under the given tree
 * node right away, but its controls are built only when its CreatePageEvent fires. Each item
 * carries a group id, and one shared handler shows or hides groups 1, 2 and 3 based on the
 * selected controller type, then re-lays out the form. That handler runs when the type setting
 * loads, when the combo selection changes, when all settings finish loading, and once at the end
 * of page creation.
 */
using System;
using System.Windows.Forms;
using FenleLin.ECUCom;
using FenleLin.ECUGuiCtrl;
using FenleLin.Helpers;
using CaltaVex;
using SourceGrid.Cells;
using SourceGrid.Cells.Controllers;
using SourceGrid.Cells.Editors;
using Button = System.Windows.Forms.Button;
using DataGridView = System.Windows.Forms.DataGridView;
using Label = System.Windows.Forms.Label;
using MenuItem = System.Windows.Forms.MenuItem;
using Panel = System.Windows.Forms.Panel;
using TabControl = System.Windows.Forms.TabControl;
using TextBox = System.Windows.Forms.TextBox;

namespace main
{
    public partial class Main
    {        
        private void AddSettingsPage_LambdaCtrlSettings(TreeNode treeNodeParent)
        {
            SettingsPanelPage SettingsPage =
                new SettingsPanelPage("Lambda Control", this, "settings-fuel-lambda_control", SettingsPage_ID.LambdaCtrl);

            AddSettingsPage(SettingsPage, treeNodeParent);
            // Everything in this delegate runs each time the page raises CreatePageEvent, so the
            // form generator, controls and visibility handler are created then and not at
            // registration.
            SettingsPage.CreatePageEvent += delegate
            {
                AutoFormGenerator formGen = new AutoFormGenerator(SettingsPage);
                formGen.AddGroupBox("Closed loop lambda regulator");

                // The integers passed to AddOption are the raw values the visibility handler reads
                // back. 0 hides every regulator group, 1 selects the narrowband layout and 2
                // selects the wideband layout.
                LinkedComboBox RegTypeCombo = new LinkedComboBox();
                RegTypeCombo.AddOption("Disabled", 0);
                RegTypeCombo.AddOption("Narrow band (stoich)", 1);
                RegTypeCombo.AddOption("Wideband (target=lambda table)", 2);
                RegTypeCombo.Link(settingsHandler["Lambdareg Type"]);
                // It gets no itemGroupId, unlike the items below, so none of the handler's group
                // toggles name it.
                formGen.AddOneLineItem(RegTypeCombo, "Lambda controller type", "");
 
                //Enable-conditions
                formGen.AddGroupBox("Lambda feedback conditions", 1);

                LinkedNumericTextBox D_Regulator_Control_MaxTPSDelta = new LinkedNumericTextBox();
                D_Regulator_Control_MaxTPSDelta.Link(settingsHandler["Lambdareg Max TPS Delta"]);
                // Group 1 holds the feedback conditions, the frequency table and both correction
                // tables, and the handler shows it for both sensor types.
                formGen.AddOneLineItem(D_Regulator_Control_MaxTPSDelta, "Max TPS delta", "%/cycle", itemGroupId: 1);

                LinkedNumericTextBox D_Regulator_Control_MaxMAPDelta = new LinkedNumericTextBox();
                D_Regulator_Control_MaxMAPDelta.Link(settingsHandler["Lambdareg Max Map Delta"]);
                formGen.AddOneLineItem(D_Regulator_Control_MaxMAPDelta, "Max MAP delta", "kPa/cycle", itemGroupId: 1);

                LinkedNumericTextBox D_VDE_MinCLT = new LinkedNumericTextBox();
                D_VDE_MinCLT.Link(settingsHandler["Lambdareg MinCLT"]);
                formGen.AddOneLineItem(D_VDE_MinCLT, "Min CLT", Units.TemperatureUnit(), itemGroupId: 1);

                LinkedNumericTextBox D_VDE_MinRuntime = new LinkedNumericTextBox();
                D_VDE_MinRuntime.Link(settingsHandler["Lambdareg MinRuntime"]);
                formGen.AddOneLineItem(D_VDE_MinRuntime, "Min run time", "sec", itemGroupId: 1);

                LinkedNumericTextBox D_VDE_ReactTimer = new LinkedNumericTextBox();
                D_VDE_ReactTimer.Link(settingsHandler["Lambdareg ReactTimer"]);
                formGen.AddOneLineItem(D_VDE_ReactTimer, "Reactivation delay", "sec", itemGroupId: 1);

                //Freq and gain/stepsize
                formGen.AddGroupBox("Lambda regulator", 1);

                // Only an X axis is set, matching the single "RPM" axis title given to
                // AddTableController. The breakpoints come from the RPM points setting, the values
                // come from the frequency points, and the live source index comes from the "RPM"
                // channel.
                LinkedTableController tableControllerFreq = new LinkedTableController();
                tableControllerFreq.XAxisSettObj = settingsHandler["Lambdareg NB Freq RPMPt"];
                tableControllerFreq.DataTableSettObj = settingsHandler["Lambdareg NB Freq FreqPt"];
                tableControllerFreq.XAxisDataSourceIndex = realtimeDataHandler["RPM"].Index;
                tableControllerFreq.FormGenerator = formGen;
                tableControllerFreq.RealtimeDataHandler = realtimeDataHandler;
                tableControllerFreq.SettingsHandler = settingsHandler;
                tableControllerFreq.FreezeFrameHandler = freezeFrameHandler;

                formGen.AddTableController(
                    tableControllerFreq,
                    "Controller frequency", "Frequency (cycles/sec)", "RPM", itemGroupId: 1);

                // Step size sits in group 2, which is shown only for the narrowband type (1).
                LinkedNumericTextBox D_Regulator_Control_StepSize = new LinkedNumericTextBox();
                D_Regulator_Control_StepSize.Link(settingsHandler["Lambdareg NB StepSize"]);
                formGen.AddOneLineItem(D_Regulator_Control_StepSize, "Step size", "%/step (narrowband sensor)", itemGroupId: 2);

                // Gain sits in group 3, which is shown only for the wideband type (2), so step
                // size and gain are never visible together.
                LinkedNumericTextBox D_Lambdareg_WBGain = new LinkedNumericTextBox();
                D_Lambdareg_WBGain.Link(settingsHandler["Lambdareg WB Gain"]);
                formGen.AddOneLineItem(D_Lambdareg_WBGain, "Regulator gain", "%/λ err/step (wideband sensor)", itemGroupId: 3);

                //max/min corr settings
                formGen.AddGroupBox("Regulator correction range", 1);

                // Both correction maps are built by CreateLinkTableHelper from a single setting
                // name and titled with RPM and MAP axes.
                LinkedTableControllerDynamicTable tableControllerMinMap = CreateLinkTableHelper("Lambda min corr Table", formGen);

                formGen.AddTableController(
                    tableControllerMinMap,
                    "Max negative correction", "lambda fuel correction (%)", "RPM", "MAP (kPa)",
                    itemGroupId: 1);

                LinkedTableControllerDynamicTable tableControllerMaxMap = CreateLinkTableHelper("Lambda max corr Table", formGen);

                formGen.AddTableController(
                    tableControllerMaxMap,
                    "Max positive correction", "lambda fuel correction (%)", "RPM", "MAP (kPa)",
                    itemGroupId: 1);
                

                // Worked case: with "Lambdareg Type" at 2, groups 1 and 3 are shown and group 2 is
                // hidden. That leaves the conditions, frequency table, gain and correction tables
                // visible, without the step size. Any value other than 1 or 2, including 0, hides
                // all three groups.
                EventHandler updateGuiVisibility = delegate
                {
                    // While settings are loading, each SettingLoaded call returns here without
                    // touching the layout; LoadingCompleted runs the handler again afterwards.
                    if (settingsHandler.IsLoading) return;

                    if (RegTypeCombo.Setting.ValueIntNoScaleNativeUnit == 1)
                    {
                        formGen.ShowItemGroup(1);
                        formGen.ShowItemGroup(2);
                        formGen.HideItemGroup(3);
                    } else if (RegTypeCombo.Setting.ValueIntNoScaleNativeUnit == 2)
                    {
                        formGen.ShowItemGroup(1);
                        formGen.HideItemGroup(2);
                        formGen.ShowItemGroup(3);
                    } else
                    {
                        formGen.HideItemGroup(1);
                        formGen.HideItemGroup(2);
                        formGen.HideItemGroup(3);
                    }

                    // Called after every show/hide pass so the layout reflects the new set of
                    // visible groups.
                    formGen.ArangeControls();
                };

                settingsHandler["Lambdareg Type"].SettingLoaded += updateGuiVisibility;
                RegTypeCombo.SelectedIndexChanged += updateGuiVisibility;
                settingsHandler.LoadingCompleted += updateGuiVisibility;

                // Runs once immediately so the new page opens with the right groups visible
                // instead of waiting for the first event.
                updateGuiVisibility(this, EventArgs.Empty);
            };
        }

        

    }
}
