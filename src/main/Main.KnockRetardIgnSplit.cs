/*
 * Builds two settings pages of the main form: knock retard control and trailing ignition. Each
 * page is registered under a parent tree node, with a hide handler tied to ECU type or output pin
 * settings. Page contents are built later, inside each page's CreatePageEvent lambda, which
 * creates an AutoFormGenerator and adds controls linked to named settingsHandler entries. A
 * per-page show/hide lambda reads the mode setting, toggles item groups and rearranges the layout.
 * It is wired to the setting's load event, the combo's selection change and LoadingCompleted, then
 * called once directly.
 */
using System;
using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;
using Microsoft.VisualBasic.FileIO;
using Microsoft.Win32;
using SourceGrid.Cells.Editors;

using FenleLin.ECUCom;
using FenleLin.ECUGuiCtrl;
using CaltaVex;

using System.Linq.Expressions;

namespace main
{
    public partial class Main : System.Windows.Forms.Form
    {
        // KNOCK RETARD SETTINGS //
        private void AddSettingsPage_KnockRetardSettings(TreeNode treeNodeParent)
        {
            CaltaVex.SettingsPanelPage SettingsPage = new CaltaVex.SettingsPanelPage("Knock Control", this, "settings-ignition-knock_control", (int)guiFormTypes.SETTINGS_PAGE_IGNITION_KNOCK_RETARD);
            // AddSettingsPage returns the tree node for this page, and the hide handler below
            // needs that node, so registration has to come first.
            TreeNode knockRetardTreeNode = AddSettingsPage(SettingsPage, treeNodeParent);

            TabPageHideHandler tabPageHideHandler = new TabPageHideHandler(treeNodeParent, knockRetardTreeNode);
            // The three ECU type flags are combined with bitwise OR into one mask and registered
            // as a single dependency.
            tabPageHideHandler.AddVersionDependency(settingsHandler, ECUSettingsHandler.ECUTypes.PRO | ECUSettingsHandler.ECUTypes.RACE | ECUSettingsHandler.ECUTypes.GEN2_RACE);

            // Add the contents of this tab now when all settings are loaded and controls are setup
            SettingsPage.CreatePageEvent += (a, b) =>
            {
                // Add a form generator with this tab
                AutoFormGenerator formGen = new AutoFormGenerator(SettingsPage);

       

                formGen.AddGroupBox("Knock Control");


                // Knock control enable
                LinkedComboBox EnableCombo = new LinkedComboBox();
                // The option values 0, 1 and 2 are the raw values the show/hide lambda below
                // compares against ValueIntNoScaleNativeUnit, so renumbering them means changing
                // that lambda too.
                EnableCombo.AddOption("Disable", 0);
                EnableCombo.AddOption("Enable, single accumulator (old system)", 1);
                EnableCombo.AddOption("Enable, trim table", 2);
                // The show/hide lambda and its SettingLoaded subscription reach the setting
                // through EnableCombo.Setting, which this link provides.
                EnableCombo.Link(settingsHandler["KnockCtrl Retard Enable"]);
                formGen.AddOneLineItem(EnableCombo, "Enable");

                // Retard max
                LinkedNumericTextBox ControlMaxText = new LinkedNumericTextBox();
                ControlMaxText.Link(settingsHandler["KnockCtrl Retard MaxRet"]);
                // The trailing 100 is the item group number the show/hide lambda toggles, so this
                // field is shown only when the enable value is 1.
                formGen.AddOneLineItem(ControlMaxText, "Max accumulated retard", "degrees", 100);

                // Retard step
                LinkedNumericTextBox ControlRetStepText = new LinkedNumericTextBox();
                ControlRetStepText.Link(settingsHandler["KnockCtrl Retard RetStep"]);
                // Group 1 is shown for both enable values 1 and 2, so the step size stays visible
                // in either knock mode.
                formGen.AddOneLineItem(ControlRetStepText, "Retard step size", "degrees", 1);

                // Retard step mode
                LinkedComboBox ControlRetModeCombo = new LinkedComboBox();
                ControlRetModeCombo.AddOption("Fixed size", 0);
                ControlRetModeCombo.AddOption("Progressive", 1);
                ControlRetModeCombo.Link(settingsHandler["KnockCtrl Retard Mode"]);
                // An empty unit string is passed so the group number 1 can follow as the fourth
                // argument.
                formGen.AddOneLineItem(ControlRetModeCombo, "Retard step mode", "", 1);

                // RETARD MAX
                formGen.AddGroupBox("Retard Range Table");
                // Control rets max table
                LinkedTableControllerDynamicTable tableRetRange = CreateLinkTableHelper("KnockCtrl RetRange", formGen);
                // No group number is passed here, unlike the one-line items tagged 1, 100 or 200
                // that the show/hide lambda toggles by number.
                formGen.AddTableController(tableRetRange, "Max retard", "(degrees retard)", "X", "Y");



                // ADVANCE RATE
                formGen.AddGroupBox("Advance Rate Table");
                Label AdvRateInfoLabel = new Label();
                // Environment.NewLine splits the text over two lines, and AutoSize below lets the
                // label grow to fit both.
                AdvRateInfoLabel.Text = "This is the rate of which the ECU adds timing BACK after timing has been retarded." + Environment.NewLine + "The ignition retard when knock is detected is always instantaneous.";
                AdvRateInfoLabel.AutoSize = true;
                formGen.AddOneLineItem(AdvRateInfoLabel, "");
                // Control rets advance table
                LinkedTableControllerDynamicTable tableAdvRateRange = CreateLinkTableHelper("KnockCtrl AdvRate", formGen);
                formGen.AddTableController(tableAdvRateRange, "Advance rate", "(degrees/second)", "X", "Y");

                // TRIM TABLE
                formGen.AddGroupBox("Trim table");
                // Trim ignition table
                LinkedTableController TrimIgnitionTable = new LinkedTableController();
                // This table is wired by hand rather than through CreateLinkTableHelper: every
                // axis, data, data source, size and interpolation setting is looked up by its
                // exact key in settingsHandler.
                TrimIgnitionTable.XAxisSettObj = settingsHandler["Trim Ignition Table X axis"];
                TrimIgnitionTable.YAxisSettObj = settingsHandler["Trim Ignition Table Y axis"];
                TrimIgnitionTable.DataTableSettObj = settingsHandler["Trim Ignition Table data"];

                TrimIgnitionTable.XAxisDataSourceSettObj = settingsHandler["Trim Ignition Table X dataitem"];
                TrimIgnitionTable.YAxisDataSourceSettObj = settingsHandler["Trim Ignition Table Y dataitem"];

                TrimIgnitionTable.XAxisSizeSettObj = settingsHandler["Trim Ignition Table X size"];
                TrimIgnitionTable.YAxisSizeSettObj = settingsHandler["Trim Ignition Table Y size"];

                TrimIgnitionTable.InterpolateModeSettObj = settingsHandler["Trim Ignition Table InterpolateMode"];

                TrimIgnitionTable.RealtimeDataHandler = realtimeDataHandler;
                TrimIgnitionTable.FormGenerator = formGen;
                TrimIgnitionTable.TableColor = ValueTableGrid.DefaultKind.Gradient;
                TrimIgnitionTable.SettingsHandler = settingsHandler;
                TrimIgnitionTable.FreezeFrameHandler = freezeFrameHandler;
                // The trim table and the reset button below both carry group 200, so they appear
                // together only when the enable value is 2.
                formGen.AddTableController(TrimIgnitionTable, "Ignition Trim Table (UPDATED BY THE ECU)", "(degrees retard)", "X", "Y", 200);

                FormGenButton ResetTrimButton = new FormGenButton();
                ResetTrimButton.Visible = true;
                ResetTrimButton.BackColor = Color.Transparent;
                ResetTrimButton.Text = "Reset trim";
                ResetTrimButton.Width = 140;
                formGen.AddOneLineItem(ResetTrimButton, "", "", 200);
                ResetTrimButton.Click += (object sender, EventArgs e) =>
                {
                    // When the ECU link is offline the click does nothing: no command is queued
                    // and no message is shown.
                    if (ecuComOnline)
                    {
                        AddGeneralECUCommand(73, 0, 0); // FCI_KNOCK_RESET_TRIM_TABLE
                    }
                };

                // The test group and its button exist only in dev builds. No group number is
                // passed for the button, so the show/hide lambda does not address it by number.
                if (IsDevBuild)
                {
                    // TEST
                    formGen.AddGroupBox("test");

                    FormGenButton SimKnockButton = new FormGenButton();
                    SimKnockButton.Visible = true;
                    SimKnockButton.BackColor = Color.Transparent;
                    SimKnockButton.Text = "Simulate knock";
                    SimKnockButton.Width = 140;
                    formGen.AddOneLineItem(SimKnockButton, "", "");
                    SimKnockButton.Click += (object sender, EventArgs e) =>
                    {
                        if (ecuComOnline)
                        {
                            AddGeneralECUCommand(0x3EA, 0, 0); // FCI_SIMULATE_KNOCK
                        }
                    };
                }

                


                EventHandler UpdateShowHideTimingAdvFunction = (object sender, EventArgs e) =>
                {
                    // Layout is not touched while settings are still loading. LoadingCompleted
                    // runs the lambda again once loading ends.
                    if (settingsHandler.IsLoading) return;

                    // hide all by default
                    formGen.HideItemGroup(1);
                    // All three groups are hidden first so every run starts from the same state.
                    // For example, value 2 hides 1, 100 and 200, then shows 1 and 200: the step
                    // settings, trim table and reset button appear, while max accumulated retard
                    // stays hidden. Value 0 leaves all three hidden.
                    formGen.HideItemGroup(100);
                    formGen.HideItemGroup(200);

                    // Show the old system controls for both
                    if (EnableCombo.Setting.ValueIntNoScaleNativeUnit == 1)
                    {
                        formGen.ShowItemGroup(1);
                        formGen.ShowItemGroup(100);
                    }
                    else if (EnableCombo.Setting.ValueIntNoScaleNativeUnit == 2)
                    {
                        formGen.ShowItemGroup(1);
                        formGen.ShowItemGroup(200);
                    }

                    // ArangeControls runs after the visibility changes so the layout is recomputed
                    // for the groups now shown.
                    formGen.ArangeControls();
                };
                EnableCombo.Setting.SettingLoaded += UpdateShowHideTimingAdvFunction;
                EnableCombo.SelectedIndexChanged += UpdateShowHideTimingAdvFunction;
                settingsHandler.LoadingCompleted += UpdateShowHideTimingAdvFunction;

                // The first arrangement happens before the direct call below, which arranges again
                // after applying visibility.
                formGen.ArangeControls();

                // The direct call sets the initial visibility when the page is created after
                // loading has already finished, because in that case none of the three subscribed
                // events fires on its own.
                UpdateShowHideTimingAdvFunction.Invoke(this, EventArgs.Empty);
            };
        }

        // SPLIT TIMING SETTINGS //
        private void AddSettingsPage_IgnitionSplitSettings(TreeNode treeNodeParent)
        {
            CaltaVex.SettingsPanelPage SettingsPage = new CaltaVex.SettingsPanelPage("Trailing ignition", this, "settings-ignition-trailing_ignition", (int)guiFormTypes.SETTINGS_PAGE_IGNITION_SPLIT);
            TreeNode treeNode = AddSettingsPage(SettingsPage, treeNodeParent);

            TabPageHideHandler tabPageHideHandler = new TabPageHideHandler(treeNodeParent, treeNode);
            // Page visibility depends on six entries of allOutputPinsSettingsList, indices 21
            // through 26, each registered separately.
            tabPageHideHandler.AddSettingDependency(allOutputPinsSettingsList, 21);
            tabPageHideHandler.AddSettingDependency(allOutputPinsSettingsList, 22);
            tabPageHideHandler.AddSettingDependency(allOutputPinsSettingsList, 23);
            tabPageHideHandler.AddSettingDependency(allOutputPinsSettingsList, 24);
            tabPageHideHandler.AddSettingDependency(allOutputPinsSettingsList, 25);
            tabPageHideHandler.AddSettingDependency(allOutputPinsSettingsList, 26);


            // Add the contents of this tab now when all settings are loaded and controls are setup
            SettingsPage.CreatePageEvent += (a, b) =>
            {
                // Add a form generator with this tab
                AutoFormGenerator formGen = new AutoFormGenerator(SettingsPage);

                // Table control existing timing ended
                formGen.AddGroupBox("Trailing ignition");

                LinkedComboBox Table1Func = new LinkedComboBox();
                // Option values come from EcuIgnSplitModes cast to int, the same casts the
                // show/hide lambda compares against, so both sides stay in step if the enum values
                // change.
                Table1Func.AddOption("Disable (no spark on trailing coils)", (int)ECUDLLBridge.EcuIgnSplitModes.IGN_SPLIT_DISABLE);
                Table1Func.AddOption("Fire primary and trailing coils simultaneous", (int)ECUDLLBridge.EcuIgnSplitModes.IGN_SPLIT_SIMULTANEOUS);
                Table1Func.AddOption("Enable (use table for trailing delay)", (int)ECUDLLBridge.EcuIgnSplitModes.IGN_SPLIT_ENABLE);
                Table1Func.Link(settingsHandler["IgnitionSplit Enable"]);
                formGen.AddOneLineItem(Table1Func, "Trailing ignition");

                LinkedTableControllerDynamicTable tableTrailMap = CreateLinkTableHelper("IgnitionSplit Table", formGen);
                formGen.AddTableController(tableTrailMap, "Trailing ignition angle", "Degrees after primary ignition", "X", "Y");

                EventHandler UpdateShowHideTimingAdvFunction = (object sender, EventArgs e) =>
                {
                    if (settingsHandler.IsLoading) return;

                    // Group 1 is hidden for DISABLE or SIMULTANEOUS. ENABLE, or any other raw
                    // value, falls through to the else branch and shows it.
                    if (Table1Func.Setting.ValueIntNoScaleNativeUnit == (int)ECUDLLBridge.EcuIgnSplitModes.IGN_SPLIT_DISABLE || Table1Func.Setting.ValueIntNoScaleNativeUnit == (int)ECUDLLBridge.EcuIgnSplitModes.IGN_SPLIT_SIMULTANEOUS)
                    {
                        formGen.HideItemGroup(1);
                    }
                    else
                    {
                        formGen.ShowItemGroup(1);
                    }


                    // The layout is recomputed after each visibility change, as on the knock page.
                    formGen.ArangeControls();
                };
                Table1Func.Setting.SettingLoaded += UpdateShowHideTimingAdvFunction;
                Table1Func.SelectedIndexChanged += UpdateShowHideTimingAdvFunction;
                // Three triggers cover a setting being loaded, a user selection and the end of a
                // full settings load.
                settingsHandler.LoadingCompleted += UpdateShowHideTimingAdvFunction;
                

                formGen.ArangeControls();

                // Applies the initial visibility once, since the page may be created after all
                // load events have already fired.
                UpdateShowHideTimingAdvFunction.Invoke(this, EventArgs.Empty);

            };
        }
    }
}
