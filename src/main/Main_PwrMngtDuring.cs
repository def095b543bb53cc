/*
 * Builds the "Boost cut" settings page. When CreatePageEvent fires, it creates controls linked to
 * boost-cut settings, tags them with group ids 1, 11, 12 and 101, and installs one handler that
 * decides which groups are visible. The enable combo gates everything, the value-source combo
 * chooses between a fixed MAP level and a limit table, and the reactivation mode decides whether
 * the TPS delta item appears. The handler is hooked to selection changes and setting loads of all
 * three combos and to LoadingCompleted, then run once after an initial layout.
 */
using System;
using System.Linq;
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
        private void AddSettingsPage_BoostLimiterSettings(TreeNode treeNodeParent)
        {
            SettingsPanelPage SettingsPage =
                new SettingsPanelPage("Boost cut", this, "settings-limits-boost_cut", SettingsPage_ID.BoostCut);

            AddSettingsPage(SettingsPage, treeNodeParent);
            SettingsPage.CreatePageEvent += delegate
            {
                AutoFormGenerator formGen = new AutoFormGenerator(SettingsPage);

                //Boost limiter settings
                formGen.AddGroupBox("Boost cut");

                // With value 0 the handler hides groups 1, 11, 12 and 101, which hold every other
                // item on this page.
                LinkedComboBox LimitEnableCombo = new LinkedComboBox();
                LimitEnableCombo.AddOption("Disabled", 0);
                LimitEnableCombo.AddOption("Enabled", 1);
                LimitEnableCombo.Link(settingsHandler["BoostCut Enable"]);
                formGen.AddOneLineItem(LimitEnableCombo, "Boost cut enable", "");
                
                // Value 1 shows the limit table (group 12); any other value shows the fixed level
                // (group 11).
                LinkedComboBox TableEnableCombo = new LinkedComboBox();
                TableEnableCombo.AddOption("Fixed value", 0);
                TableEnableCombo.AddOption("Table", 1);
                TableEnableCombo.Link(settingsHandler["BoostLimiter Use Table"]);
                formGen.AddOneLineItem(TableEnableCombo, "Boost limit value", "", itemGroupId: 1);

                LinkedNumericTextBox D_Limit_BoostSettings = new LinkedNumericTextBox();
                D_Limit_BoostSettings.Link(settingsHandler["BoostCut MAP level"]);
                formGen.AddOneLineItem(D_Limit_BoostSettings, "Boost limit level", Units.PressureUnit(), 
                    itemGroupId: 11);

                LinkedNumericTextBox D_Limit_Delay = new LinkedNumericTextBox();
                D_Limit_Delay.Link(settingsHandler["BoostCut Delay"]);
                // Group 1 collects the items shown whenever boost cut is enabled: the value-source
                // combo, this delay and the two reactivation items below.
                formGen.AddOneLineItem(D_Limit_Delay, "Activation delay", "seconds", itemGroupId: 1);
                
                formGen.AddGroupBox("Boost Limiter Table");
                
                LinkedTableControllerDynamicTable tableController 
                    = CreateLinkTableHelper("BoostLimiter Table", formGen);

                // The data title wraps the text from Units.PressureUnit() in parentheses, while
                // the axes keep the generic titles "X" and "Y".
                formGen.AddTableController(tableController,
                    "Boost limit", "(" + Units.PressureUnit() + ")", "X", "Y",
                    itemGroupId: 12);

                formGen.AddGroupBox("Reactivation");

                // Value 0 leaves only the fixed TPS threshold; any nonzero value also shows the
                // TPS delta item in group 101.
                LinkedComboBox ReactModeCombo = new LinkedComboBox();
                ReactModeCombo.AddOption("Below fixed TPS", 0);
                ReactModeCombo.AddOption("Below fixed TPS or throttle change %", 1);
                ReactModeCombo.Link(settingsHandler["BoostCut React Mode"]);
                formGen.AddOneLineItem(ReactModeCombo, "Reactivation Mode", "", itemGroupId: 1);

                LinkedNumericTextBox D_Limit_ExitTPS = new LinkedNumericTextBox();
                D_Limit_ExitTPS.Link(settingsHandler["BoostCut React TPS"]);
                formGen.AddOneLineItem(D_Limit_ExitTPS, "Reactivate below TPS", "%", 
                    itemGroupId: 1);

                LinkedNumericTextBox D_Limit_RandomResetTPS = new LinkedNumericTextBox();
                D_Limit_RandomResetTPS.Link(settingsHandler["BoostCut React TPS Delta"]);
                formGen.AddOneLineItem(D_Limit_RandomResetTPS, "Reactivate TPS delta", 
                    "% change (from when the error occured)", itemGroupId: 101);

                EventHandler updateVisibility_event = delegate
                {
                    // Skipped while settings are loading; LoadingCompleted runs it again once
                    // loading is done.
                    if (settingsHandler.IsLoading) return;

                    // All four groups are hidden first so each pass rebuilds visibility from the
                    // current combo values alone.
                    formGen.HideItemGroup(1);
                    formGen.HideItemGroup(11);
                    formGen.HideItemGroup(12);
                    formGen.HideItemGroup(101);

                    // Worked case: enabled, table source 1 and reactivation mode 0 show groups 1
                    // and 12. Groups 11 and 101 stay hidden from the reset above.
                    if (LimitEnableCombo.Setting.ValueIntNoScaleNativeUnit != 0)
                    {
                        formGen.ShowItemGroup(1);

                        if (ReactModeCombo.Setting.ValueIntNoScaleNativeUnit != 0)
                        {
                            formGen.ShowItemGroup(101);
                        }

                        if (TableEnableCombo.Setting.ValueIntNoScaleNativeUnit == 1)
                        {
                            formGen.ShowItemGroup(12);
                        } else
                        {
                            formGen.ShowItemGroup(11);
                        }
                    }

                    formGen.ArangeControls();
                };
                TableEnableCombo.Setting.SettingLoaded += updateVisibility_event;
                TableEnableCombo.SelectedIndexChanged += updateVisibility_event;
                
                ReactModeCombo.Setting.SettingLoaded += updateVisibility_event;
                ReactModeCombo.SelectedIndexChanged += updateVisibility_event;

                LimitEnableCombo.Setting.SettingLoaded += updateVisibility_event;
                LimitEnableCombo.SelectedIndexChanged += updateVisibility_event;
                settingsHandler.LoadingCompleted += updateVisibility_event;
                
                // Arranged once here too, since the handler call below returns before arranging if
                // a load is in progress.
                formGen.ArangeControls();
                updateVisibility_event(this, EventArgs.Empty);
            };

            
           
        }
        
        

    }
}
