/*
 * Builds the open-loop boost control settings page on the main form. It registers the page as a
 * tree node whose visibility depends on output pin settings, and it builds the page's controls
 * only when the page raises its create event. Each control is linked to a named setting and tagged
 * with a numeric item group: 1–3 for the three duty tables, 21–23 for gear adjustment, 31–33 for
 * TPS adjustment, 41–43 for extra tables, and 100 for solenoid frequency. One shared handler
 * rereads the combo settings and shows or hides these groups whenever a setting loads or a combo
 * changes. A realtime handler marks which duty table group is currently active.
 */
using FenleLin;
using FenleLin.ECUCom;
using FenleLin.ECUGuiCtrl;
using CaltaVex;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace main
{
    public partial class Main : Form
    {


        /// <summary>
        /// Adds the page under treeNodeParent. Every local declared here is captured by the
        /// create-event closure and its nested handlers, so these values persist for as long as
        /// those handlers stay subscribed.
        /// </summary>
        private void AddSettingsPage_BoostCtrl(TreeNode treeNodeParent)
        {
            // Suffix added to a group box title to mark the active table, and removed from the
            // others with Replace. Removal matches this exact text, so it should not appear in a
            // table title for any other reason.
            string activeText = " -ACTIVE-";
            // Last realtime "Active boost table" value that was acted on, shared with the realtime
            // handler. Because it starts at 0, a first reading of 0 counts as no change and leaves
            // the titles unmarked.
            double lastActiveTable = 0;
            SettingsPanelPage SettingsPage = new SettingsPanelPage("Boost control (open loop)", this, "output_functions-boost_solenoid_simple_or_open_loop", 4) { AutoSelectRTTABName = "Boost" };
            TreeNode tn = AddSettingsPage(SettingsPage, treeNodeParent);
            // Makes the page's tree node depend on the output pin settings list, using the two
            // values shown; TabPageHideHandler holds that logic.
            TabPageHideHandler tpHideHandler = new TabPageHideHandler(treeNodeParent, tn);
            tpHideHandler.AddSettingDependency(this.allOutputPinsSettingsList, 107, 108);

            // Nothing below runs until the page raises CreatePageEvent, so the controls, closures
            // and event subscriptions are created lazily rather than when the tree is built.
            SettingsPage.CreatePageEvent += (obj, ea) =>
            {
                AutoFormGenerator FormGen = new CaltaVex.AutoFormGenerator(SettingsPage);
                FormGen.AddGroupBox("Boost control (simple/open loop)");

                LinkedComboBox BoostEnableCombo = new LinkedComboBox();
                BoostEnableCombo.AddOption("Disabled", 0);
                BoostEnableCombo.AddOption("Enable", 1);
                BoostEnableCombo.Link(settingsHandler["BoostCtrl Mode"]);
                // Unlike the items below, this item is added without a group argument, so
                // UpdateControllsEvent never hides it and the mode can always be changed.
                FormGen.AddOneLineItem(BoostEnableCombo, "Boost control mode", "");

                // Values 0–3. UpdateControllsEvent treats 1 as dual, treats 2 and 3 alike as
                // triple, and treats any other value as single.
                LinkedComboBox DualTableEnableCombo = new LinkedComboBox();
                DualTableEnableCombo.AddOption("Single table", 0);
                DualTableEnableCombo.AddOption("Dual (switch activated)", 1);
                DualTableEnableCombo.AddOption("Triple (switch activated)", 2);
                DualTableEnableCombo.AddOption("Triple (controlled from MDash)", 3);
                DualTableEnableCombo.Link(settingsHandler["BoostCtrl Dualtable"]);
                // Group 1 places this and the other table-1 items in the set that
                // UpdateControllsEvent shows only while boost control mode is 1.
                FormGen.AddOneLineItem(DualTableEnableCombo, "Target tables", "", 1);

                LinkedComboBox TPSAdjEnableCombo = new LinkedComboBox();
                TPSAdjEnableCombo.AddOption("Disabled", 0);
                TPSAdjEnableCombo.AddOption("Enabled", 1);
                TPSAdjEnableCombo.Link(settingsHandler["BoostCtrl TPSAdj Enable"]);
                FormGen.AddOneLineItem(TPSAdjEnableCombo, "TPS adjustment", "", 1);

                LinkedComboBox GearAdjEnableCombo = new LinkedComboBox();
                GearAdjEnableCombo.AddOption("Disabled", 0);
                GearAdjEnableCombo.AddOption("Enabled", 1);
                GearAdjEnableCombo.Link(settingsHandler["BoostCtrl GearAdj Enable"]);
                FormGen.AddOneLineItem(GearAdjEnableCombo, "Gear adjustment", "", 1);

                // Values 0–2. The visibility logic only tests for non-zero, so "add" and
                // "multiply" show the same tables.
                LinkedComboBox ExtraTableEnableCombo = new LinkedComboBox();
                ExtraTableEnableCombo.AddOption("Disabled", 0);
                ExtraTableEnableCombo.AddOption("Add % to main table", 1);
                ExtraTableEnableCombo.AddOption("Multiply with main table", 2);
                ExtraTableEnableCombo.Link(settingsHandler["BoostCtrl ExtraTable Enable"]);
                FormGen.AddOneLineItem(ExtraTableEnableCombo, "Extra adjustment table", "", 1);

                // Option 0 is "User defined", and the predefined PWM solenoid entries are added
                // after it. The selection handler below treats 0 as "no file to load".
                LinkedComboBox SolenoidPreDefCombo = new LinkedComboBox();
                SolenoidPreDefCombo.AddOption("User defined", 0);
                predefHandler.AddPredefToCombo(ref SolenoidPreDefCombo, "PWM solenoid");
                SolenoidPreDefCombo.Link(settingsHandler["BoostCtrl Predef Solenoid"]);
                FormGen.AddOneLineItem(SolenoidPreDefCombo, "Solenoid", "", 1);

                LinkedNumericTextBox SolenoidFreqTextBox = new LinkedNumericTextBox();
                SolenoidFreqTextBox.Link(settingsHandler["BoostCtrl Freq"]);
                // Group 100 holds only the frequency box, which is shown only while the predefined
                // solenoid setting is 0 (user defined).
                FormGen.AddOneLineItem(SolenoidFreqTextBox, "Solenoid frequency", "Hz", 100);

                // The returned box is kept because the realtime handler edits its Text to add or
                // remove the active marker.
                DynSettingsGroupBox table1GrpBox = FormGen.AddGroupBox("Boost solenoid duty table 1", 1);
                LinkedTextBox table1desc = new LinkedTextBox();
                table1desc.Link(settingsHandler["BoostCtrl Lvl1 Name"]);
                FormGen.AddOneLineItem(table1desc, "Description", "", 1);

                // CreateLinkTableHelper builds a dynamic 2D table controller from the named
                // setting; this one uses RPM against MAP.
                LinkedTableControllerDynamicTable table1 = CreateLinkTableHelper("BoostCtrl New DC Table 1", FormGen);
                FormGen.AddTableController(table1, "Boost duty", "% duty", "RPM", "MAP (kPa)", 1);

                // One-dimensional adjustment tables are wired by hand. The X axis and data come
                // from settings, the live cursor follows the realtime "Throttle position" channel
                // by index, and all handler references are set before AddTableController adds the
                // control to the form.
                LinkedTableController table1tpsadj = new LinkedTableController();
                table1tpsadj.XAxisSettObj = settingsHandler["BoostCtrl TPSAdj 1 TPS"];
                table1tpsadj.DataTableSettObj = settingsHandler["BoostCtrl TPSAdj 1 Adj"];
                table1tpsadj.XAxisDataSourceIndex = realtimeDataHandler["Throttle position"].Index;
                table1tpsadj.RealtimeDataHandler = realtimeDataHandler;
                table1tpsadj.FormGenerator = FormGen;
                table1tpsadj.SettingsHandler = settingsHandler;
                table1tpsadj.FreezeFrameHandler = freezeFrameHandler;
                // Group 31 follows the numbering scheme: the tens digit gives the adjustment kind
                // (3 = TPS), and the units digit gives the table number.
                FormGen.AddTableController(table1tpsadj, "TPS adjustment", "% of normal duty", "TPS", 31);

                LinkedTableController table1gearadj = new LinkedTableController();
                table1gearadj.XAxisSettObj = settingsHandler["BoostCtrl GearAdj 1 Gear"];
                table1gearadj.DataTableSettObj = settingsHandler["BoostCtrl GearAdj 1 Adj"];
                // The gear table's live X position comes from the realtime "VSS Gear" channel.
                table1gearadj.XAxisDataSourceIndex = realtimeDataHandler["VSS Gear"].Index;
                table1gearadj.RealtimeDataHandler = realtimeDataHandler;
                table1gearadj.FormGenerator = FormGen;
                table1gearadj.SettingsHandler = settingsHandler;
                table1gearadj.FreezeFrameHandler = freezeFrameHandler;
                // Group 21 is gear adjustment for table 1.
                FormGen.AddTableController(table1gearadj, "Gear adjustment", "% of normal duty", "gear", 21);

                LinkedTableControllerDynamicTable table1extradj = CreateLinkTableHelper("Boost Extra 1 Table", FormGen);
                // Group 41 is the extra table for table 1. Unlike the duty table, its axes are
                // labeled RPM against load.
                FormGen.AddTableController(table1extradj, "Extra adjustment table", "adjustment (%)", "RPM", "Load (kPa)", 41);

                // Table 2 repeats the table-1 layout. It uses groups 2, 22, 32 and 42 and its own
                // numbered settings.
                DynSettingsGroupBox table2GrpBox = FormGen.AddGroupBox("Boost solenoid duty table 2", 2);
                LinkedTextBox table2desc = new LinkedTextBox();
                table2desc.Link(settingsHandler["BoostCtrl Lvl2 Name"]);
                FormGen.AddOneLineItem(table2desc, "Description", "", 2);

                LinkedTableControllerDynamicTable table2 = CreateLinkTableHelper("BoostCtrl New DC Table 2", FormGen);
                FormGen.AddTableController(table2, "Boost duty", "% duty", "RPM", "MAP (kPa)", 2);

                LinkedTableController table2tpsadj = new LinkedTableController();
                table2tpsadj.XAxisSettObj = settingsHandler["BoostCtrl TPSAdj 2 TPS"];
                table2tpsadj.DataTableSettObj = settingsHandler["BoostCtrl TPSAdj 2 Adj"];
                table2tpsadj.XAxisDataSourceIndex = realtimeDataHandler["Throttle position"].Index;
                table2tpsadj.RealtimeDataHandler = realtimeDataHandler;
                table2tpsadj.FormGenerator = FormGen;
                table2tpsadj.SettingsHandler = settingsHandler;
                table2tpsadj.FreezeFrameHandler = freezeFrameHandler;
                FormGen.AddTableController(table2tpsadj, "TPS adjustment", "% of normal duty", "TPS", 32);

                LinkedTableController table2gearadj = new LinkedTableController();
                table2gearadj.XAxisSettObj = settingsHandler["BoostCtrl GearAdj 2 Gear"];
                table2gearadj.DataTableSettObj = settingsHandler["BoostCtrl GearAdj 2 Adj"];
                table2gearadj.XAxisDataSourceIndex = realtimeDataHandler["VSS Gear"].Index;
                table2gearadj.RealtimeDataHandler = realtimeDataHandler;
                table2gearadj.FormGenerator = FormGen;
                table2gearadj.SettingsHandler = settingsHandler;
                table2gearadj.FreezeFrameHandler = freezeFrameHandler;
                FormGen.AddTableController(table2gearadj, "Gear adjustment", "% of normal duty", "gear", 22);

                LinkedTableControllerDynamicTable table2extradj = CreateLinkTableHelper("Boost Extra 2 Table", FormGen);
                FormGen.AddTableController(table2extradj, "Extra adjustment table", "adjustment (%)", "RPM", "Load (kPa)", 42);

                // Table 3 repeats the layout again, using groups 3, 23, 33 and 43.
                DynSettingsGroupBox table3GrpBox = FormGen.AddGroupBox("Boost solenoid duty table 3", 3);
                LinkedTextBox table3desc = new LinkedTextBox();
                table3desc.Link(settingsHandler["BoostCtrl Lvl3 Name"]);
                FormGen.AddOneLineItem(table3desc, "Description", "", 3);

                LinkedTableControllerDynamicTable table3 = CreateLinkTableHelper("BoostCtrl New DC Table 3", FormGen);
                FormGen.AddTableController(table3, "Boost duty", "% duty", "RPM", "MAP (kPa)", 3);

                LinkedTableController table3tpsadj = new LinkedTableController();
                table3tpsadj.XAxisSettObj = settingsHandler["BoostCtrl TPSAdj 3 TPS"];
                table3tpsadj.DataTableSettObj = settingsHandler["BoostCtrl TPSAdj 3 Adj"];
                table3tpsadj.XAxisDataSourceIndex = realtimeDataHandler["Throttle position"].Index;
                table3tpsadj.RealtimeDataHandler = realtimeDataHandler;
                table3tpsadj.FormGenerator = FormGen;
                table3tpsadj.SettingsHandler = settingsHandler;
                table3tpsadj.FreezeFrameHandler = freezeFrameHandler;
                FormGen.AddTableController(table3tpsadj, "TPS adjustment", "% of normal duty", "TPS", 33);

                LinkedTableController table3gearadj = new LinkedTableController();
                table3gearadj.XAxisSettObj = settingsHandler["BoostCtrl GearAdj 3 Gear"];
                table3gearadj.DataTableSettObj = settingsHandler["BoostCtrl GearAdj 3 Adj"];
                table3gearadj.XAxisDataSourceIndex = realtimeDataHandler["VSS Gear"].Index;
                table3gearadj.RealtimeDataHandler = realtimeDataHandler;
                table3gearadj.FormGenerator = FormGen;
                table3gearadj.SettingsHandler = settingsHandler;
                table3gearadj.FreezeFrameHandler = freezeFrameHandler;
                FormGen.AddTableController(table3gearadj, "Gear adjustment", "% of normal duty", "gear", 23);

                LinkedTableControllerDynamicTable table3extradj = CreateLinkTableHelper("Boost Extra 3 Table", FormGen);
                FormGen.AddTableController(table3extradj, "Extra adjustment table", "adjustment (%)", "RPM", "Load (kPa)", 43);


                // SelectionChangeCommitted is raised by a user choice in the WinForms ComboBox,
                // not by setting the selection in code. Linking or loading a saved value therefore
                // does not reload a predefined solenoid file.
                SolenoidPreDefCombo.SelectionChangeCommitted += (sender, e) =>
                {
                    // The selected position is passed straight to GetPredefFile with the same
                    // category string used to fill the combo, so the two lists must stay in the
                    // same order.
                    int index = SolenoidPreDefCombo.GetCurrentlySelectedIndex();
                    if (index != 0)
                    {
                        // A choice other than "User defined" loads the matching file's settings
                        // over the current ones. If no file is found for that index, a message box
                        // reports the index and nothing is loaded.
                        PredefFile pef = predefHandler.GetPredefFile(index, "PWM solenoid");
                        if (pef != null)
                            settingsHandler.LoadPartialSettingsFromFile(pef.FilePath);
                        else
                            MessageBox.Show("Could not find index " + index.ToString() + "!!!");
                    }
                };

                // Recomputes which item groups are visible, using the linked settings' raw integer
                // values rather than the combo text. Every branch sets each group it manages
                // explicitly, so the result does not depend on what was visible before.
                EventHandler UpdateControllsEvent = (sender, e) =>
                {
                    // Skipped while settings are loading, because each SettingLoaded would
                    // otherwise trigger a full pass. LoadingCompleted runs the handler once after
                    // loading ends.
                    if (settingsHandler.IsLoading)
                        return;

                    // Only mode 1 counts as enabled; any other value falls through to hide
                    // everything.
                    if (BoostEnableCombo.Setting.ValueIntNoScaleNativeUnit == 1)
                    {
                        FormGen.ShowItemGroup(1);
                        // Dual mode shows tables 1 and 2 and hides table 3 along with all of its
                        // adjustment groups. The adjustment tables for 1 and 2 then follow their
                        // enable combos in pairs.
                        if (DualTableEnableCombo.Setting.ValueIntNoScaleNativeUnit == 1)
                        {
                            FormGen.ShowItemGroup(2);
                            FormGen.HideItemGroup(3);

                            FormGen.HideItemGroup(23);
                            FormGen.HideItemGroup(33);
                            FormGen.HideItemGroup(43);

                            if (GearAdjEnableCombo.Setting.ValueIntNoScaleNativeUnit == 1)
                            {
                                FormGen.ShowItemGroup(21);
                                FormGen.ShowItemGroup(22);
                            }
                            else
                            {
                                FormGen.HideItemGroup(21);
                                FormGen.HideItemGroup(22);
                            }

                            if (TPSAdjEnableCombo.Setting.ValueIntNoScaleNativeUnit == 1)
                            {
                                FormGen.ShowItemGroup(31);
                                FormGen.ShowItemGroup(32);
                            }
                            else
                            {
                                FormGen.HideItemGroup(31);
                                FormGen.HideItemGroup(32);
                            }

                            // Any non-zero extra-table mode shows the extra tables for the visible
                            // duty tables.
                            if (ExtraTableEnableCombo.Setting.ValueIntNoScaleNativeUnit != 0)
                            {
                                FormGen.ShowItemGroup(41);
                                FormGen.ShowItemGroup(42);
                            }
                            else
                            {
                                FormGen.HideItemGroup(41);
                                FormGen.HideItemGroup(42);
                            }

                        }
                        else if (DualTableEnableCombo.Setting.ValueIntNoScaleNativeUnit >= 2)
                        {
                            FormGen.ShowItemGroup(2);
                            FormGen.ShowItemGroup(3);

                            // Triple mode shows all three tables. Each enabled adjustment kind
                            // shows its group for all three tables, for example 21, 22 and 23 for
                            // gear.
                            if (GearAdjEnableCombo.Setting.ValueIntNoScaleNativeUnit == 1)
                            {
                                FormGen.ShowItemGroup(21);
                                FormGen.ShowItemGroup(22);
                                FormGen.ShowItemGroup(23);
                            }
                            else
                            {
                                FormGen.HideItemGroup(21);
                                FormGen.HideItemGroup(22);
                                FormGen.HideItemGroup(23);
                            }

                            if (TPSAdjEnableCombo.Setting.ValueIntNoScaleNativeUnit == 1)
                            {
                                FormGen.ShowItemGroup(31);
                                FormGen.ShowItemGroup(32);
                                FormGen.ShowItemGroup(33);
                            }
                            else
                            {
                                FormGen.HideItemGroup(31);
                                FormGen.HideItemGroup(32);
                                FormGen.HideItemGroup(33);
                            }

                            if (ExtraTableEnableCombo.Setting.ValueIntNoScaleNativeUnit != 0)
                            {
                                FormGen.ShowItemGroup(41);
                                FormGen.ShowItemGroup(42);
                                FormGen.ShowItemGroup(43);
                            }
                            else
                            {
                                FormGen.HideItemGroup(41);
                                FormGen.HideItemGroup(42);
                                FormGen.HideItemGroup(43);
                            }
                        }
                        else
                        {
                            // Single-table mode hides tables 2 and 3 and their second and third
                            // adjustment groups, so only the table-1 groups follow their combos.
                            // Example: with mode 1, targets 0, gear 1, TPS 0 and extra 2, groups
                            // 1, 21 and 41 are shown, and 2, 3, 22, 23, 31, 32, 33, 42 and 43 are
                            // hidden.
                            FormGen.HideItemGroup(2);
                            FormGen.HideItemGroup(3);

                            FormGen.HideItemGroup(23);
                            FormGen.HideItemGroup(33);
                            FormGen.HideItemGroup(42);
                            FormGen.HideItemGroup(43);

                            if (GearAdjEnableCombo.Setting.ValueIntNoScaleNativeUnit == 1)
                            {
                                FormGen.ShowItemGroup(21);
                                FormGen.HideItemGroup(22);
                            }
                            else
                            {
                                FormGen.HideItemGroup(21);
                                FormGen.HideItemGroup(22);
                            }

                            if (TPSAdjEnableCombo.Setting.ValueIntNoScaleNativeUnit == 1)
                            {
                                FormGen.ShowItemGroup(31);
                                FormGen.HideItemGroup(32);

                            }
                            else
                            {
                                FormGen.HideItemGroup(31);
                                FormGen.HideItemGroup(32);
                            }

                            if (ExtraTableEnableCombo.Setting.ValueIntNoScaleNativeUnit != 0)
                            {
                                FormGen.ShowItemGroup(41);
                            }
                            else
                            {
                                FormGen.HideItemGroup(41);
                            }

                        }

                        // The frequency box is shown only for a user-defined solenoid, since a
                        // predefined file supplies that value.
                        if (SolenoidPreDefCombo.Setting.ValueIntNoScaleNativeUnit == 0)
                        {
                            FormGen.ShowItemGroup(100);
                        }
                        else
                        {
                            FormGen.HideItemGroup(100);
                        }
                    }
                    else
                    {
                        // When disabled, every group listed above is hidden, including the
                        // frequency group 100.
                        FormGen.HideItemGroup(1);
                        FormGen.HideItemGroup(2);
                        FormGen.HideItemGroup(100);
                        FormGen.HideItemGroup(21);
                        FormGen.HideItemGroup(22);
                        FormGen.HideItemGroup(31);
                        FormGen.HideItemGroup(32);

                        FormGen.HideItemGroup(3);
                        FormGen.HideItemGroup(23);
                        FormGen.HideItemGroup(33);
                        FormGen.HideItemGroup(41);
                        FormGen.HideItemGroup(42);
                        FormGen.HideItemGroup(43);
                    }

                    // Runs after every branch, so the form is laid out again to match the new
                    // visibility.
                    FormGen.ArangeControls();
                };


                // Updates on realtime data act only when the active table value changes. The new
                // active table's title gets the marker, and the marker is stripped from the
                // others. Example: going from 2 to 3 removes " -ACTIVE-" from table 2's title and
                // appends it to table 3's. Any value other than 1, 2 or 3 strips the marker from
                // all three.
                EventHandler realtimeDataHandler_UpdateEvent = (s, e) =>
                {
                    if(realtimeDataHandler["Active boost table"].Value != lastActiveTable)
                    {
                        // Storing the value before editing the titles means a repeated value never
                        // appends a second marker to the same title.
                        lastActiveTable = realtimeDataHandler["Active boost table"].Value;
                        if (lastActiveTable == 1)
                        {
                            table1GrpBox.Text = table1GrpBox.Text + activeText;
                            table2GrpBox.Text = table2GrpBox.Text.Replace(activeText, "");
                            table3GrpBox.Text = table3GrpBox.Text.Replace(activeText, "");
                        }
                        else if (lastActiveTable == 2)
                        {
                            table1GrpBox.Text = table1GrpBox.Text.Replace(activeText, "");
                            table2GrpBox.Text = table2GrpBox.Text + activeText;
                            table3GrpBox.Text = table3GrpBox.Text.Replace(activeText, "");
                        }
                        else if (lastActiveTable == 3)
                        {
                            table1GrpBox.Text = table1GrpBox.Text.Replace(activeText, "");
                            table2GrpBox.Text = table2GrpBox.Text.Replace(activeText, "");
                            table3GrpBox.Text = table3GrpBox.Text + activeText;
                        }
                        else
                        {
                            table1GrpBox.Text = table1GrpBox.Text.Replace(activeText, "");
                            table2GrpBox.Text = table2GrpBox.Text.Replace(activeText, "");
                            table3GrpBox.Text = table3GrpBox.Text.Replace(activeText, "");
                        }
                    }
                };

                // The remaining lines subscribe the visibility handler to each control that
                // affects it in pairs. SettingLoaded covers values arriving from a file or the
                // ECU, and SelectedIndexChanged covers edits in the combo.
                realtimeDataHandler.UpdateEvent += realtimeDataHandler_UpdateEvent;
                settingsHandler["BoostCtrl Mode"].SettingLoaded += UpdateControllsEvent;
                BoostEnableCombo.SelectedIndexChanged += UpdateControllsEvent;
                SolenoidPreDefCombo.SelectedIndexChanged += UpdateControllsEvent;
                settingsHandler["BoostCtrl Predef Solenoid"].SettingLoaded += UpdateControllsEvent;
                settingsHandler["BoostCtrl Dualtable"].SettingLoaded += UpdateControllsEvent;
                DualTableEnableCombo.SelectedIndexChanged += UpdateControllsEvent;
                settingsHandler["BoostCtrl GearAdj Enable"].SettingLoaded += UpdateControllsEvent;
                GearAdjEnableCombo.SelectedIndexChanged += UpdateControllsEvent;
                settingsHandler["BoostCtrl TPSAdj Enable"].SettingLoaded += UpdateControllsEvent;
                TPSAdjEnableCombo.SelectedIndexChanged += UpdateControllsEvent;
                settingsHandler["BoostCtrl ExtraTable Enable"].SettingLoaded += UpdateControllsEvent;
                ExtraTableEnableCombo.SelectedIndexChanged += UpdateControllsEvent;
                // Reruns the handler once after a load completes, because the IsLoading check
                // skipped the per-setting calls during the load.
                settingsHandler.LoadingCompleted += UpdateControllsEvent;
                // Applies visibility for the current values right away, so the page first appears
                // in its correct state.
                UpdateControllsEvent(this, EventArgs.Empty);
            };
        }




    }
}
