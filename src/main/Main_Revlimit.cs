/*
 * Builds the "Rev limit" settings page once its CreatePageEvent fires, linking combos and numeric
 * boxes to rev-limiter settings in settingsHandler. It covers where the limit RPM comes from (a
 * single value, a switch-selected pair, or an RPM/load table), how the limiter cuts, a second
 * switch-activated setup and a predictive limiter. Items carry group ids 11, 12, 13, 100 and 200.
 * A single visibility handler shows or hides those groups based on the RPM source, predictive and
 * dual-mode combos. The handler is subscribed to their selection changes and setting loads and to
 * LoadingCompleted, and it is called once at the end of page creation.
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
        private void AddSettingsPage_RevLimiterSettings(TreeNode treeNodeParent)
        {
            SettingsPanelPage SettingsPage =
                new SettingsPanelPage("Rev limit", this, "settings-limits-rev_limit", SettingsPage_ID.RevLimit);

            AddSettingsPage(SettingsPage, treeNodeParent);
            SettingsPage.CreatePageEvent += delegate
            {
                AutoFormGenerator formGen = new AutoFormGenerator(SettingsPage);

                formGen.AddGroupBox("Rev limiter");

                // The option value picks what is visible. 0 shows only the single RPM (group 11),
                // 1 adds the secondary RPM and burnout option (group 12), and 2 shows only the
                // table (group 13).
                LinkedComboBox LimitRPMTypeCombo = new LinkedComboBox();
                LimitRPMTypeCombo.AddOption("Single value", 0);
                LimitRPMTypeCombo.AddOption("Two values, switch activated", 1);
                LimitRPMTypeCombo.AddOption("Table", 2);
                LimitRPMTypeCombo.Link(settingsHandler["Revlimit Rpm Type"]);
                formGen.AddOneLineItem(LimitRPMTypeCombo, "Rev limit RPM source", "");
 
                LinkedNumericTextBox D_Limit_MaxRPM = new LinkedNumericTextBox();
                D_Limit_MaxRPM.Link(settingsHandler["Revlimit RPM"]);
                // Group 11 is shown for sources 0 and 1, so the primary RPM stays visible
                // alongside the secondary value.
                formGen.AddOneLineItem(D_Limit_MaxRPM, "Rev limit RPM", "", itemGroupId: 11);

                LinkedNumericTextBox D_Limit_MaxRPMSecondary = new LinkedNumericTextBox();
                D_Limit_MaxRPMSecondary.Link(settingsHandler["Revlimit Secondary RPM"]);
                formGen.AddOneLineItem(D_Limit_MaxRPMSecondary, "Rev limit secondary RPM", "(switch activated)", itemGroupId: 12);

                // This combo shares group 12 with the secondary RPM, so it appears only when the
                // two-value switch source (1) is selected.
                LinkedComboBox RevLimitSecondaryActivatesNosIDComboBox = new LinkedComboBox();
                RevLimitSecondaryActivatesNosIDComboBox.AddOption("No", 0);
                RevLimitSecondaryActivatesNosIDComboBox.AddOption("Yes", 1);
                RevLimitSecondaryActivatesNosIDComboBox.Link(settingsHandler["Revlimit Secondary disable traction"]);
                formGen.AddOneLineItem(RevLimitSecondaryActivatesNosIDComboBox, "Secondary limiter disables TC and PWRMNGT", "(Burnout limiter)", itemGroupId: 12);

                //table setup
                formGen.AddGroupBox("Rev limit table");

                // The table is built by CreateLinkTableHelper from one setting name, with RPM and
                // load axis titles, and is visible only for source 2.
                LinkedTableControllerDynamicTable table = CreateLinkTableHelper("RevLimit Table", formGen);

                formGen.AddTableController(table,
                    "Rev limit RPM table", "Rev limit RPM", "RPM", "Load (kPa)",
                    itemGroupId: 13);
                

                formGen.AddGroupBox("Rev limiter settings");

                // These four options match LimitDualModeType below, so the second setup offers the
                // same cut methods under its own setting.
                LinkedComboBox LimitTypeCombo = new LinkedComboBox();
                LimitTypeCombo.AddOption("Fuel", 0);
                LimitTypeCombo.AddOption("Ignition", 1);
                LimitTypeCombo.AddOption("Fuel + ignition 100 RPM later", 2);
                LimitTypeCombo.AddOption("Ignition + fuel 100 RPM later", 3);
                LimitTypeCombo.Link(settingsHandler["Revlimit Type"]);
                formGen.AddOneLineItem(LimitTypeCombo, "Rev limit type", "");

                LinkedComboBox LimitDualModeCombo = new LinkedComboBox();
                LimitDualModeCombo.AddOption("Disabled", 0);
                LimitDualModeCombo.AddOption("Enabled (activated by digital input)", 1);
                LimitDualModeCombo.Link(settingsHandler["Revlimit DualMode Enable"]);
                formGen.AddOneLineItem(LimitDualModeCombo, "Dual mode rev-limiter", "");

                LinkedComboBox cutPattern = new LinkedComboBox();
                cutPattern.AddOption("Random", 0);
                cutPattern.AddOption("Sequential", 1);
                cutPattern.Link(settingsHandler["Revlimit Cut Type"]);
                formGen.AddOneLineItem(cutPattern, "Cut pattern", "");

                LinkedNumericTextBox D_Limiter_CtrlRange = new LinkedNumericTextBox();
                D_Limiter_CtrlRange.Link(settingsHandler["Revlimit Ctrlrange"]);
                formGen.AddOneLineItem(D_Limiter_CtrlRange, "Rev limit control range", "");

                LinkedNumericTextBox D_Limiter_IgnRetard = new LinkedNumericTextBox();
                D_Limiter_IgnRetard.Link(settingsHandler["Revlimit IgnAdjust New"]);
                formGen.AddOneLineItem(D_Limiter_IgnRetard, "Rev limit ignition retard", "degrees retard");

                LinkedNumericTextBox D_Limiter_AddFuel = new LinkedNumericTextBox();
                D_Limiter_AddFuel.Link(settingsHandler["Revlimit FuelAdjust New"]);
                formGen.AddOneLineItem(D_Limiter_AddFuel, "Rev limit fuel enrichment", "% added");

                // The 200 passed here, and passed positionally to the four items below, is the id
                // the handler shows only when dual mode is 1 and hides otherwise.
                formGen.AddGroupBox("Rev limiter settings, second setup (switch activated)", 200);

                LinkedComboBox LimitDualModeType = new LinkedComboBox();
                LimitDualModeType.AddOption("Fuel", 0);
                LimitDualModeType.AddOption("Ignition", 1);
                LimitDualModeType.AddOption("Fuel + ignition 100 RPM later", 2);
                LimitDualModeType.AddOption("Ignition + fuel 100 RPM later", 3);
                LimitDualModeType.Link(settingsHandler["Revlimit DualMode Type"]);
                formGen.AddOneLineItem(LimitDualModeType, "Rev limit type", "", 200);
                
                LinkedNumericTextBox D_Limiter2_CtrlRange = new LinkedNumericTextBox();
                D_Limiter2_CtrlRange.Link(settingsHandler["Revlimit DualMode Ctrlrange"]);
                formGen.AddOneLineItem(D_Limiter2_CtrlRange, "Rev limit control range", "", 200);

                LinkedNumericTextBox D_Limiter2_IgnRetard = new LinkedNumericTextBox();
                D_Limiter2_IgnRetard.Link(settingsHandler["Revlimit DualMode IgnAdjust New"]);
                formGen.AddOneLineItem(D_Limiter2_IgnRetard, "Rev limit ignition retard", "degrees retard", 200);
                
                LinkedNumericTextBox D_Limiter2_AddFuel = new LinkedNumericTextBox();
                D_Limiter2_AddFuel.Link(settingsHandler["Revlimit DualMode FuelAdjust New"]);
                formGen.AddOneLineItem(D_Limiter2_AddFuel, "Rev limit fuel enrichment", "% added", 200);

                //Predictive limiter
                formGen.AddGroupBox("Predictive limiter");
                
                // Value 1 shows the two predictive items in group 100; 0 hides them.
                LinkedComboBox PredLimitCombo = new LinkedComboBox();
                PredLimitCombo.AddOption("Disable", 0);
                PredLimitCombo.AddOption("Enable", 1);
                PredLimitCombo.Link(settingsHandler["Revlimit Pred Enable"]);
                formGen.AddOneLineItem(PredLimitCombo, "Predictive limiter", "");

                LinkedNumericTextBox D_Limit_PredRPM = new LinkedNumericTextBox();
                D_Limit_PredRPM.Link(settingsHandler["Revlimit Pred RPM"]);
                formGen.AddOneLineItem(D_Limit_PredRPM, "Max limit decrease", "rpm", itemGroupId: 100);

                LinkedNumericTextBox D_Limit_PredRPMFactor = new LinkedNumericTextBox();
                D_Limit_PredRPMFactor.Link(settingsHandler["Revlimit Pred Factor"]);
                formGen.AddOneLineItem(D_Limit_PredRPMFactor, "RPM decrease factor", "% of RPM-rate", itemGroupId: 100);
                
                // Some visibility updates
                EventHandler updateVisibility_event = delegate
                {
                    // Skipped during a load; the LoadingCompleted subscription reruns the handler
                    // once loading ends.
                    if (settingsHandler.IsLoading) return;

                    if (LimitTypeCombo.Setting.ValueIntNoScaleNativeUnit == 4)
                    {
                        formGen.ShowItemGroup(1);
                    }
                    else
                    {
                        formGen.HideItemGroup(1);
                    }
                    
                    // Worked case: source 2 hides groups 11 and 12 and shows 13, so only the table
                    // remains. Any value outside 1 and 2 falls to the last branch and shows the
                    // single RPM alone.
                    if (LimitRPMTypeCombo.Setting.ValueIntNoScaleNativeUnit == 1)
                    {
                        formGen.ShowItemGroup(11);
                        formGen.ShowItemGroup(12);
                        formGen.HideItemGroup(13);
                    } else if (LimitRPMTypeCombo.Setting.ValueIntNoScaleNativeUnit == 2)
                    {
                        formGen.HideItemGroup(11);
                        formGen.HideItemGroup(12);
                        formGen.ShowItemGroup(13);
                    } else
                    {
                        formGen.ShowItemGroup(11);
                        formGen.HideItemGroup(12);
                        formGen.HideItemGroup(13);
                    }

                    // For example, predictive at 1 with dual mode at 0 shows group 100 while group
                    // 200 stays hidden.
                    if (PredLimitCombo.Setting.ValueIntNoScaleNativeUnit == 1)
                    {
                        formGen.ShowItemGroup(100);
                    }
                    else
                    {
                        formGen.HideItemGroup(100);
                    }

                    // Group 200 is hidden unconditionally first and shown again only for dual mode
                    // 1, so any other value leaves the second setup hidden.
                    formGen.HideItemGroup(200);

                    if (LimitDualModeCombo.Setting.ValueIntNoScaleNativeUnit == 1)
                    {
                        formGen.ShowItemGroup(200);
                    }

                    // Re-lays out the form after all the show and hide calls in this pass.
                    formGen.ArangeControls();
                };

                // The type and RPM-source loads are subscribed through settingsHandler by name,
                // while the predictive and dual-mode loads go through each combo's Setting. The
                // selection-change subscriptions cover edits made on the page itself.
                settingsHandler["Revlimit Type"].SettingLoaded += updateVisibility_event;
                LimitTypeCombo.SelectedIndexChanged += updateVisibility_event;
                settingsHandler["Revlimit Rpm Type"].SettingLoaded += updateVisibility_event;
                LimitRPMTypeCombo.SelectedIndexChanged += updateVisibility_event;

                PredLimitCombo.Setting.SettingLoaded += updateVisibility_event;
                PredLimitCombo.SelectedIndexChanged += updateVisibility_event;

                LimitDualModeCombo.Setting.SettingLoaded += updateVisibility_event;
                LimitDualModeCombo.SelectedIndexChanged += updateVisibility_event;
                settingsHandler.LoadingCompleted += updateVisibility_event;
                // Runs once now so the page opens with groups that match the current values.
                updateVisibility_event(this, EventArgs.Empty);
            };
        }

    }
}
