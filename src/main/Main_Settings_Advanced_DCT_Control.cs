/*
 * Builds the DCT Control settings page: a red warning label followed by four linked tables for
 * launch, burnout and torque control, all tagged with item group 1. The controls are created
 * inside the page's CreatePageEvent handler. A handler lays the page out once at creation and
 * again whenever settings loading completes.
 */
using FenleLin.ECUCom;
using FenleLin.ECUGuiCtrl;
using FenleLin.Helpers;
using CaltaVex;
using System;
using System.Windows.Forms;

namespace main
{
    partial class Main
    {
        private void AddSettingsPage_DCTControl(TreeNode treeNodeParent)
        {
            // General settings
            SettingsPanelPage SettingsPage = new SettingsPanelPage("DCT Control", this, "settings-dct_control", 20);
            TreeNode treeNode = AddSettingsPage(SettingsPage, treeNodeParent);

            // Create page event
            SettingsPage.CreatePageEvent += (a, b) =>
            {
                AutoFormGenerator formGen = new AutoFormGenerator(SettingsPage);
                formGen.AddGroupBox("Experimental support");
                Label experimental_label = new Label();
                experimental_label.ForeColor = System.Drawing.Color.Red;
                experimental_label.AutoSize = true;
                experimental_label.Text = "Experimental support, use with caution! Read help!!!";
                // The warning label is added without a group number, so it stays fixed at the top
                // of the page.
                formGen.AddOneLineItem(experimental_label);

                formGen.AddGroupBox("Launch / Burnout Torque control");
                // Each table is built from the setting name and tagged with group 1, with RPM as
                // the X axis and load in kPa as the Y axis.
                var TorqDuringLaunchTable = CreateLinkTableHelper("DCT Torque During Launch Table", formGen);
                formGen.AddTableController(TorqDuringLaunchTable, "Torque during launch",
                    "nm", "RPM", "Load (kPa)", 1);

                var BurnoutLaunchRpmTable = CreateLinkTableHelper("DCT Burnout RPM Table", formGen);
                formGen.AddTableController(BurnoutLaunchRpmTable, "Burnout RPM",
                    "rpm", "RPM", "Load (kPa)", 1);

                formGen.AddGroupBox("Torque Control");
                var TorqReqTable = CreateLinkTableHelper("DCT Torque Table", formGen);
                formGen.AddTableController(TorqReqTable, "DCT Torque",
                    "Nm torque", "RPM", "Load (kPa)", 1);

                var TorqReqCorrTable = CreateLinkTableHelper("DCT Torque Adjust", formGen);
                formGen.AddTableController(TorqReqCorrTable, "DCT Torque Correction",
                    "% of normal value", "RPM", "Load (kPa)", 1);

                // This handler only re-arranges the controls; nothing in it hides or shows a
                // group.
                EventHandler EnableDisableUI = (sender, e) =>
                {
                    // The handler returns early during loading, so the layout is redone once,
                    // through LoadingCompleted, rather than during a partial load.
                    if (settingsHandler.IsLoading) return;

                    formGen.ArangeControls();
                };

                // Layout is refreshed after every completed settings load, not only on page
                // creation.
                settingsHandler.LoadingCompleted += EnableDisableUI;
                EnableDisableUI(this, EventArgs.Empty);
            };
        }
    }
}
