/*
 * Builds the "Overrun Cut" settings page for overrun fuel cut, linking each control to a named
 * setting in settingsHandler once the page's CreatePageEvent fires. Items are tagged with group
 * ids 10, 11, 100 and 101. One visibility handler first hides all four, then shows the ones the
 * enable, MAP-use and table-mode combos call for. The handler is wired to each of those combos'
 * selection changes and setting loads and to LoadingCompleted, and it is run once at the end of
 * page creation.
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
        private void AddSettingsPage_OverrunFuelCutSettings(TreeNode treeNodeParent)
        {
            SettingsPanelPage SettingsPage =
                new SettingsPanelPage("Overrun Cut", this, "settings-fuel-overrun_fuel_cut", SettingsPage_ID.OverrunFuelCut);

            AddSettingsPage(SettingsPage, treeNodeParent);
            SettingsPage.CreatePageEvent += delegate
            {
                AutoFormGenerator formGen = new AutoFormGenerator(SettingsPage);

                formGen.AddGroupBox("Overrun fuel cut");

                // With value 0 the handler hides groups 10, 11, 100 and 101, which hold every
                // other item on this page.
                LinkedComboBox FuelcutEnableCombo = new LinkedComboBox();
                FuelcutEnableCombo.AddOption("Disabled", 0);
                FuelcutEnableCombo.AddOption("Enabled", 1);
                FuelcutEnableCombo.Link(settingsHandler["OverrunFuelCut Enable"]);
                formGen.AddOneLineItem(FuelcutEnableCombo, "Enable overrun fuel cut", "");
 
                LinkedNumericTextBox D_OverrunMaxTPS = new LinkedNumericTextBox();
                D_OverrunMaxTPS.Link(settingsHandler["OverrunFuelCut MaxTPS"]);
                // Group 10 collects what is shown whenever the cut is enabled: the TPS threshold,
                // MAP choice, delay, ramp times and table type.
                formGen.AddOneLineItem(D_OverrunMaxTPS, "Under TPS", "%", itemGroupId: 10);

                // Option 0 ("Use MAP sensor") is the value that reveals the MAP threshold in group
                // 11; 1 keeps that threshold hidden.
                LinkedComboBox IgnoreMAPCombo = new LinkedComboBox();
                IgnoreMAPCombo.AddOption("Use MAP sensor", 0);
                IgnoreMAPCombo.AddOption("Ignore MAP sensor", 1);
                IgnoreMAPCombo.Link(settingsHandler["OverrunFuelCut IgnoreMAP"]);
                formGen.AddOneLineItem(IgnoreMAPCombo, "Use MAP signal", "", itemGroupId: 10);

                LinkedNumericTextBox D_OverrunMaxMAP = new LinkedNumericTextBox();
                D_OverrunMaxMAP.Link(settingsHandler["OverrunFuelCut MaxMAP"]);
                // Group 11 is shown only when the cut is enabled and the MAP sensor is in use.
                formGen.AddOneLineItem(D_OverrunMaxMAP, "Under MAP", Units.PressureUnit(), itemGroupId: 11);

                LinkedNumericTextBox D_OverrunFuelDelay = new LinkedNumericTextBox();
                D_OverrunFuelDelay.Link(settingsHandler["OverrunFuelCut Delay"]);
                formGen.AddOneLineItem(D_OverrunFuelDelay, "Activation delay", "sec", itemGroupId: 10);

                LinkedNumericTextBox D_OverrunFuelRampIn = new LinkedNumericTextBox();
                D_OverrunFuelRampIn.Link(settingsHandler["Overrun Rampin Time"]);
                formGen.AddOneLineItem(D_OverrunFuelRampIn, "Cut Ramp In Time", "sec", itemGroupId: 10);

                LinkedNumericTextBox D_OverrunFuelRampOut = new LinkedNumericTextBox();
                D_OverrunFuelRampOut.Link(settingsHandler["Overrun Rampout Time"]);
                formGen.AddOneLineItem(D_OverrunFuelRampOut, "Cut Ramp Out Time", "sec", itemGroupId: 10);

                // Picks which RPM table below is shown. 0 shows the CLT-indexed table in group
                // 100, and any other value shows the dynamic RPM/MAP table in group 101.
                LinkedComboBox TableModeCombo = new LinkedComboBox();
                TableModeCombo.AddOption("Fixed CLT dependent (old)", 0);
                TableModeCombo.AddOption("Dynamic table", 1);
                TableModeCombo.Link(settingsHandler["Overrun TableMode"]);
                formGen.AddOneLineItem(TableModeCombo, "Table type", "", itemGroupId: 10);

                // The CLT-indexed table takes its X breakpoints from the CLT points setting and
                // its RPM values from the RPM points setting. The live "Coolant temp" channel
                // index is its X axis source.
                LinkedTableController tableController = new LinkedTableController();
                tableController.XAxisSettObj = settingsHandler["OverrunFuelCut RPM CLTpt"];
                tableController.DataTableSettObj = settingsHandler["OverrunFuelCut RPM RPMpt"];
                tableController.XAxisDataSourceIndex = realtimeDataHandler["Coolant temp"].Index;
                tableController.RealtimeDataHandler = realtimeDataHandler;
                tableController.FormGenerator = formGen;
                tableController.SettingsHandler = settingsHandler;
                tableController.FreezeFrameHandler = freezeFrameHandler;                

                formGen.AddTableController(tableController,
                    "Overrun deactivation RPM", "RPM", "CLT (c)",
                    itemGroupId: 100);

                // This table has the same title as the one above but a separate group, so at most
                // one of the two is visible at a time.
                LinkedTableControllerDynamicTable tableController2 = CreateLinkTableHelper("OverrunFuelCut RPM Table", formGen);

                formGen.AddTableController(tableController2,
                    "Overrun deactivation RPM", "RPM", "RPM", "MAP (kPa)",
                    itemGroupId: 101);
 

                // Worked case: enabled (1), MAP ignored (1) and table mode 1 leave groups 10 and
                // 101 visible, with 11 and 100 hidden. With enable at 0, all four stay hidden.
                EventHandler updateVisibility_event = delegate
                {
                    if (settingsHandler.IsLoading) return;

                    // Hiding all four groups first means each branch below only has to show
                    // groups, and no group stays visible from a previous combination.
                    formGen.HideItemGroup(10);
                    formGen.HideItemGroup(11);
                    formGen.HideItemGroup(100);
                    formGen.HideItemGroup(101);

                    if (FuelcutEnableCombo.Setting.ValueIntNoScaleNativeUnit != 0)
                    {
                        formGen.ShowItemGroup(10);

                        if (IgnoreMAPCombo.Setting.ValueIntNoScaleNativeUnit == 0)
                        {
                            formGen.ShowItemGroup(11);
                        }

                        if (TableModeCombo.Setting.ValueIntNoScaleNativeUnit == 0)
                        {
                            formGen.ShowItemGroup(100);
                        } else
                        {
                            formGen.ShowItemGroup(101);
                        }
                    }

                    formGen.ArangeControls();

                };

                // Each combo is subscribed twice: once for the user's selection and once for its
                // setting being loaded.
                FuelcutEnableCombo.SelectedIndexChanged += updateVisibility_event;
                FuelcutEnableCombo.Setting.SettingLoaded += updateVisibility_event;
                IgnoreMAPCombo.SelectedIndexChanged += updateVisibility_event;
                IgnoreMAPCombo.Setting.SettingLoaded += updateVisibility_event;
                TableModeCombo.SelectedIndexChanged += updateVisibility_event;
                TableModeCombo.Setting.SettingLoaded += updateVisibility_event;
                settingsHandler.LoadingCompleted += updateVisibility_event;
                // Lays out the form here as well, because the handler call below returns before
                // arranging if settings are still loading.
                formGen.ArangeControls();
                updateVisibility_event(this, EventArgs.Empty);
            };






        }

        

    }
}
