/*
 * Registers the EGT fuel correction page, which stays out of the tree unless the ECU type and the
 * analog-input class settings match. When the page is created, it builds an enable switch, two
 * activation thresholds and a one-axis correction table bound to settings. A handler shows the
 * thresholds and the table, all tagged group 10, only while the correction is enabled.
 */
using System;
using CaltaVex;
using FenleLin.ECUGuiCtrl;
using System.Windows.Forms;
using FenleLin.Helpers;

namespace main
{
    public partial class Main
    {
        private void AddSettingsPage_FuelEGTCorr(TreeNode treeNodeParent)
        {
            SettingsPanelPage SettingsPage = new SettingsPanelPage("EGT Correction", this, "settings-fuel-egt_correction", 98);
            TreeNode thisTreeNode = AddSettingsPage(SettingsPage, treeNodeParent);

            TabPageHideHandler tabPageHideHandler = new TabPageHideHandler(treeNodeParent, thisTreeNode);
            // The ECU type flags are OR-ed into one combined set of V1, PRO and RACE; the
            // analog-input dependency takes the eight listed values as given.
            tabPageHideHandler.AddVersionDependency(settingsHandler, FenleLin.ECUCom.ECUSettingsHandler.ECUTypes.V1 | FenleLin.ECUCom.ECUSettingsHandler.ECUTypes.PRO | FenleLin.ECUCom.ECUSettingsHandler.ECUTypes.RACE);
            tabPageHideHandler.AddSettingDependency(allAINClassSettingsList, 130, 131, 132, 133, 134, 135, 136, 137);

            SettingsPage.CreatePageEvent += delegate {
                AutoFormGenerator formGen = new AutoFormGenerator(SettingsPage);

                formGen.AddGroupBox("Fuel EGT correction");

                LinkedComboBox FuelEGTCombo = new LinkedComboBox();
                FuelEGTCombo.AddOption("Disable", 0);
                FuelEGTCombo.AddOption("Enable", 1);
                FuelEGTCombo.Link(settingsHandler["EGT Fuelcorr Enable"]);
                formGen.AddOneLineItem(FuelEGTCombo, "Fuel EGT correction");

                formGen.AddGroupBox("Conditions");

                LinkedNumericTextBox textActRPM = new LinkedNumericTextBox();
                textActRPM.Link(settingsHandler["EGT Fuelcorr MinRPM"]);
                formGen.AddOneLineItem(textActRPM, "Activate above RPM", "", 10);

                LinkedNumericTextBox textActMAP  = new LinkedNumericTextBox();
                textActMAP.Link(settingsHandler["EGT Fuelcorr MinMAP"]);
                formGen.AddOneLineItem(textActMAP, "Activate above MAP", Units.PressureUnit(), 10);

                formGen.AddGroupBox("Correction table");

                // The X axis comes from the EGT breakpoint setting and the data from the
                // correction-point setting. The X axis is tied by index to the realtime channel
                // "EGT Highest", and the remaining handlers are handed to the controller for its
                // own use.
                LinkedTableController FuelCorrTable = new LinkedTableController();
                FuelCorrTable.XAxisSettObj = settingsHandler["EGT Fuelcorr EGTpt"];
                FuelCorrTable.DataTableSettObj = settingsHandler["EGT Fuelcorr Corrpt"];
                FuelCorrTable.XAxisDataSourceIndex = realtimeDataHandler["EGT Highest"].Index;
                FuelCorrTable.RealtimeDataHandler = realtimeDataHandler;
                FuelCorrTable.FormGenerator = formGen;
                FuelCorrTable.SettingsHandler = settingsHandler;
                FuelCorrTable.FreezeFrameHandler = freezeFrameHandler;

                formGen.AddTableController(FuelCorrTable, "Fuel EGT correction", "Correction (+/-%)", "EGT", 10);

                EventHandler HandleItemsEvent = delegate(object sender, EventArgs e) {
                    if (settingsHandler.IsLoading)
                        return;

                    // Group 10 is hidden first and re-shown only for a nonzero enable value, so
                    // switching to Disable (0) hides both thresholds and the table.
                    formGen.HideItemGroup(10);

                    if (FuelEGTCombo.Setting.ValueIntNoScaleNativeUnit != 0)
                    {
                        formGen.ShowItemGroup(10);
                    }

                    formGen.ArangeControls();
                };

                // User selection, a load of the enable setting and completion of loading each
                // re-evaluate visibility; the direct call sets the starting state.
                FuelEGTCombo.SelectedIndexChanged += HandleItemsEvent;
                FuelEGTCombo.Setting.SettingLoaded += HandleItemsEvent;
                settingsHandler.LoadingCompleted += HandleItemsEvent;
                HandleItemsEvent(this, new EventArgs());
            };
        }
    }
}
