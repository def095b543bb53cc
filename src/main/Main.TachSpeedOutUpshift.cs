/*
 * Builds three settings pages: tachometer output, speedometer output and sequential upshift
 * control. Each method creates a SettingsPanelPage, adds it under the given tree node and
 * registers setting dependencies with a TabPageHideHandler. The controls themselves are built
 * later, when the page raises CreatePageEvent. An AutoFormGenerator then adds group boxes and
 * controls linked to settingsHandler entries by name, tagging most controls with a numeric group.
 * A local handler shows or hides those groups from the current setting values and then calls
 * ArangeControls; it does nothing while settingsHandler.IsLoading is true and runs again on
 * LoadingCompleted.
 */
namespace main
{
    public partial class Main : System.Windows.Forms.Form
    {



        /// <summary>
        /// Registers the tachometer page. All control creation and event wiring sits in the
        /// CreatePageEvent delegate, so none of it runs until the page is generated.
        /// </summary>
        private void AddSettingsPage_TachSettings(System.Windows.Forms.TreeNode treeNodeParent)
        {
            CaltaVex.SettingsPanelPage SettingsPage = new CaltaVex.SettingsPanelPage("Tach output", this, "output_functions-tach_output", 0x3F); //Force re-gen of page every load
            SettingsPage.ForceGenerationRecreate = true;
            // AddSettingsPage returns the tree node, and the hider uses it together with the
            // parent node to show or hide the page's entry.
            var TreeNode = AddSettingsPage(SettingsPage, treeNodeParent);
            // Both dependencies below are registered on the same hider: one on the output pin list
            // and one on the OEM CAN protocol setting.
            var PageHider = new CaltaVex.TabPageHideHandler(treeNodeParent, TreeNode);
            PageHider.AddSettingDependency(allOutputPinsSettingsList, 0x72); // Tach out = 114
            PageHider.AddSettingDependency(settingsHandler["CAN Protocol OEM"], FenleLin.Helpers.CanProtocols.OEM.VehicleFunctions.TachoRPM);
            // The delegate captures the local SettingsPage and settingsHandler. Every control,
            // closure and subscription it creates belongs to one generation of the page.
            SettingsPage.CreatePageEvent += delegate (object a, System.EventArgs b)
            {
                // Every AddGroupBox, AddOneLineItem, Show/HideItemGroup and ArangeControls call in
                // this page goes through this one generator instance, so the group numbers only
                // mean something within it.
                CaltaVex.AutoFormGenerator formGen = new CaltaVex.AutoFormGenerator(SettingsPage);

                // Group boxes and items are added in order, so the order of these calls is the
                // order on the page.
                formGen.AddGroupBox("Tachometer output");

                // The values given to AddOption are the raw setting values that TachoSetChanged
                // compares against, not the list positions.
                FenleLin.ECUGuiCtrl.LinkedComboBox TachEnableCombo = new FenleLin.ECUGuiCtrl.LinkedComboBox();
                TachEnableCombo.AddOption("Disabled", 0);
                TachEnableCombo.AddOption("Enabled", 1);
                // 0x6F is 111, the value that TachoSetChanged tests for the test-mode branch.
                // Changing one without the other would make test mode fall into the disabled
                // branch.
                TachEnableCombo.AddOption("Test mode", 0x6F);
                TachEnableCombo.Link(settingsHandler["Tach Enable"]);
                // No group number is passed here, and none of the Show/HideItemGroup calls below
                // target this control, so it can always be used to turn the output back on.
                formGen.AddOneLineItem(TachEnableCombo, "Enable tachometer output", "");
                {
                    // The hint text depends only on settingsHandler.isGEN2 at the moment the page
                    // is created. If that flag changes, the text updates only when the page is
                    // regenerated.
                    string strGPO = "";
                    if (settingsHandler.isGEN2)
                        strGPO = "(only for GPO 5)";
                    else
                        strGPO = "(only for GPO 8)";

                    // The voltage selector is placed in group 2, which none of this page's
                    // Show/HideItemGroup calls name, so its visibility is left as the generator
                    // set it.
                    FenleLin.ECUGuiCtrl.LinkedComboBox TachVoltCombo = new FenleLin.ECUGuiCtrl.LinkedComboBox();
                    TachVoltCombo.AddOption("5V", 0);
                    TachVoltCombo.AddOption("12V", 1);
                    TachVoltCombo.Link(settingsHandler["Tach Voltage Sel"]);
                    // strGPO is passed as the description column beside the control.
                    formGen.AddOneLineItem(TachVoltCombo, "Tach output voltage", strGPO, 2);
                }

                // Group 1 holds the items shown in both the enabled and the test-mode branch of
                // TachoSetChanged and hidden otherwise.
                CaltaVex.LinkedNumericTextBox Cyl_EntryTextbox = new CaltaVex.LinkedNumericTextBox();
                Cyl_EntryTextbox.Link(settingsHandler["Tack Cylcount"]);
                formGen.AddOneLineItem(Cyl_EntryTextbox, "Tachometer cyl. count", "", 1);

                // The option values 0, 1 and 2 pick which of groups 0x15 (duty) and 0x16 (dwell)
                // TachoSetChanged reveals.
                FenleLin.ECUGuiCtrl.LinkedComboBox TachOutTypeCombo = new FenleLin.ECUGuiCtrl.LinkedComboBox();
                TachOutTypeCombo.AddOption("Simple (50% duty)", 0);
                TachOutTypeCombo.AddOption("User defined duty %", 1);
                TachOutTypeCombo.AddOption("User defined dwell time", 2);
                TachOutTypeCombo.Link(settingsHandler["Tach Out Type"]);
                formGen.AddOneLineItem(TachOutTypeCombo, "Tachometer wave type", "", 1);

                // Group 0x15 is shown only when the wave type is 1; values 0 and 2 hide it.
                CaltaVex.LinkedNumericTextBox TachOutDutyEntry = new CaltaVex.LinkedNumericTextBox();
                TachOutDutyEntry.Link(settingsHandler["Tach Out Duty"]);
                formGen.AddOneLineItem(TachOutDutyEntry, "Tachometer output duty", "(% high)", 0x15);

                // Group 0x16 is shown only when the wave type is 2.
                CaltaVex.LinkedNumericTextBox TachOutDwellEntry = new CaltaVex.LinkedNumericTextBox();
                TachOutDwellEntry.Link(settingsHandler["Tach Out Dwell"]);
                formGen.AddOneLineItem(TachOutDwellEntry, "Tachometer output dwell", "ms (time low)", 0x16);

                // The sweep option is in group 1, so it follows the enable state and has no
                // separate toggle.
                FenleLin.ECUGuiCtrl.LinkedComboBox TachSweepCombo = new FenleLin.ECUGuiCtrl.LinkedComboBox();
                TachSweepCombo.AddOption("Disabled", 0);
                TachSweepCombo.AddOption("Enabled", 1);
                TachSweepCombo.Link(settingsHandler["Tach Sweep Enable"]);
                formGen.AddOneLineItem(TachSweepCombo, "RPM sweep at ignition on", "", 1);




                // The calibration box holds a single trim value (group 0x97) and a table (group
                // 0x98), and only one of them is visible at a time.
                formGen.AddGroupBox("Tachometer Calibration");

                FenleLin.ECUGuiCtrl.LinkedComboBox TachOutCalibModeCombo = new FenleLin.ECUGuiCtrl.LinkedComboBox();
                TachOutCalibModeCombo.AddOption("Single value", 0);
                TachOutCalibModeCombo.AddOption("Table", 1);
                TachOutCalibModeCombo.Link(settingsHandler["TachoOutput Calib Mode"]);
                formGen.AddOneLineItem(TachOutCalibModeCombo, "Calibration mode", "", 1);

                // The trim entry is shown when the calibration mode is 0.
                CaltaVex.LinkedNumericTextBox TachTrimEntry = new CaltaVex.LinkedNumericTextBox();
                TachTrimEntry.Link(settingsHandler["Tach Trim"]);
                formGen.AddOneLineItem(TachTrimEntry, "Tachometer adjustment", "+/- %", 0x97);

                // CreateLinkTableHelper builds the table controller for the named setting using
                // this form generator. Its row is placed in group 0x98, so it appears only when
                // the calibration mode is not 0.
                FenleLin.ECUGuiCtrl.LinkedTableControllerDynamicTable TachoCalibTableCtrl = CreateLinkTableHelper("TachoOutput Calib Table", formGen);
                formGen.AddTableController(TachoCalibTableCtrl, "Tachometer adjustment table", "(+/- %)", "X", "Y", 0x98);



                // Group 10 is passed to the group box as well as to its single item, so the whole
                // test box is hidden or shown together. TachoSetChanged shows it only in test
                // mode.
                formGen.AddGroupBox("Tachometer test", 10);

                CaltaVex.LinkedNumericTextBox TachoTestEntry = new CaltaVex.LinkedNumericTextBox();
                TachoTestEntry.Link(settingsHandler["Tach Test RPM"]);
                // This test RPM entry is visible only while Tach Enable equals 111.
                formGen.AddOneLineItem(TachoTestEntry, "Output RPM", "", 10);

                // This list keeps the three enable combos in channel order. TachoSetChanged relies
                // on position i matching channel i+1, and so on group 1001+i.
                System.Collections.Generic.List<FenleLin.ECUGuiCtrl.LinkedComboBox> MonitorEnableList = new System.Collections.Generic.List<FenleLin.ECUGuiCtrl.LinkedComboBox>();
                formGen.AddGroupBox("Tachometer Value Presentation");
                // Channels run 1 to 3. The loop bounds must match the group numbers 1001 to 1003
                // that TachoSetChanged hides by hand.
                for (int i = 1; i <= 3; i++)
                {
                    // The for loop shares one variable i across all iterations. Copying it into
                    // chNr gives each closure created below its own channel number; without the
                    // copy, every closure would see 4 after the loop ends.
                    int chNr = i;
                    FenleLin.ECUGuiCtrl.LinkedComboBox AnalogyChannel_Enable_EntryComboBox_Tach = new FenleLin.ECUGuiCtrl.LinkedComboBox();
                    AnalogyChannel_Enable_EntryComboBox_Tach.AddOption("Disabled", 0);
                    AnalogyChannel_Enable_EntryComboBox_Tach.AddOption("Enabled, by value change", 1);
                    AnalogyChannel_Enable_EntryComboBox_Tach.AddOption("Enabled, by digital input", 2);
                    // Setting names are built as "TachMonitor <n> Enable", so channel 2 links to
                    // "TachMonitor 2 Enable". The other per-channel settings follow the same
                    // pattern.
                    AnalogyChannel_Enable_EntryComboBox_Tach.Link(settingsHandler["TachMonitor " + chNr.ToString() + " Enable"]);
                    formGen.AddOneLineItem(AnalogyChannel_Enable_EntryComboBox_Tach, "Value Presentation " + chNr.ToString(), "", 1);
                    MonitorEnableList.Add(AnalogyChannel_Enable_EntryComboBox_Tach);
                }

                // This second loop builds one detail box per channel, placing all of its rows in
                // group 1000+chNr. For example, channel 3's rows use group 1003.
                for (int i = 1; i <= 3; i++)
                {
                    int chNr = i;
                    // The detail box gets group 1, so it also belongs to the group that the tach
                    // enable state toggles.
                    formGen.AddGroupBox("Tachometer Value Presentation " + chNr.ToString(), 1);

                    CaltaVex.LinkedNumericTextBox HoldTimeEntry = new CaltaVex.LinkedNumericTextBox();
                    HoldTimeEntry.Link(settingsHandler["TachMonitor " + chNr.ToString() + " Hold Time"]);
                    // Every row in this channel's box shares group 1000+chNr. TachoSetChanged
                    // hides 1001 to 1003 first and then re-shows only the channels whose enable
                    // value is non-zero.
                    formGen.AddOneLineItem(HoldTimeEntry, "Hold Time", "sec", 1000 + chNr);

                    // The selector is built with realtimeDataHandler, so its choices come from the
                    // realtime item list. The index it stores is what SelectRTChannel reads back.
                    FenleLin.ECUGuiCtrl.LinkedRTSelectControl RT_Index_EntryControl = new FenleLin.ECUGuiCtrl.LinkedRTSelectControl(realtimeDataHandler);
                    RT_Index_EntryControl.Link(settingsHandler["TachMonitor " + chNr.ToString() + " RT Index"]);
                    formGen.AddOneLineItem(RT_Index_EntryControl, "RealTime Data Value", "", 1000 + chNr);

                    CaltaVex.LinkedNumericTextBox MinRTEdit = new CaltaVex.LinkedNumericTextBox();
                    MinRTEdit.Link(settingsHandler["TachMonitor " + chNr.ToString() + " MinRTVal"]);
                    formGen.AddOneLineItem(MinRTEdit, "Min RealTime Data Value", "", 1000 + chNr);

                    CaltaVex.LinkedNumericTextBox MaxRTEdit = new CaltaVex.LinkedNumericTextBox();
                    MaxRTEdit.Link(settingsHandler["TachMonitor " + chNr.ToString() + " MaxRTVal"]);
                    formGen.AddOneLineItem(MaxRTEdit, "Max RealTime Data Value", "", 1000 + chNr);

                    CaltaVex.LinkedNumericTextBox MinRPMEdit = new CaltaVex.LinkedNumericTextBox();
                    MinRPMEdit.Link(settingsHandler["TachMonitor " + chNr.ToString() + " MinRPM"]);
                    formGen.AddOneLineItem(MinRPMEdit, "RPM for MIN RealTime Data Value", "", 1000 + chNr);

                    CaltaVex.LinkedNumericTextBox MaxRPMEntry = new CaltaVex.LinkedNumericTextBox();
                    MaxRPMEntry.Link(settingsHandler["TachMonitor " + chNr.ToString() + " MaxRPM"]);
                    formGen.AddOneLineItem(MaxRPMEntry, "RPM for MAX RealTime Data Value", "", 1000 + chNr);


                    // Runs whenever this channel's RT Index setting changes. It moves the min and
                    // max value fields onto the scale, range and unit of the newly chosen realtime
                    // item.
                    System.EventHandler SelectRTChannel = delegate (object sender, System.EventArgs e)
                    {
                        // The raw stored index is used directly as the key into
                        // realtimeDataHandler.
                        int RTChannel = settingsHandler["TachMonitor " + chNr.ToString() + " RT Index"].ValueIntNoScaleNativeUnit;
                        // If no realtime item exists for the index, nothing is changed, and the
                        // fields keep their previous scale, range and unit text.
                        if (realtimeDataHandler[RTChannel] != null)
                        {
                            // The scale and range are linked before UpdateLink. The refreshed
                            // display and the DoubleValue, MinRange and MaxRange checked below
                            // then use the new item's scale.
                            MinRTEdit.Setting.LinkScaleAndRangeToRTDataItem(realtimeDataHandler[RTChannel]);
                            MaxRTEdit.Setting.LinkScaleAndRangeToRTDataItem(realtimeDataHandler[RTChannel]);
                            formGen.ChangeDescText(MinRTEdit, realtimeDataHandler[RTChannel].Unit);
                            formGen.ChangeDescText(MaxRTEdit, realtimeDataHandler[RTChannel].Unit);
                            // Re-reads both settings into their text boxes under the new scale, so
                            // the range tests below compare current values.
                            MinRTEdit.UpdateLink(this, System.EventArgs.Empty);
                            MaxRTEdit.UpdateLink(this, System.EventArgs.Empty);

                            // A value outside the new range is reset to MinRange. For example,
                            // with range 0 to 100 and a stored 150, the setting becomes 0. During
                            // loading no reset happens, so loaded values are kept as they are.
                            if (((MinRTEdit.DoubleValue > MinRTEdit.MaxRange) || (MinRTEdit.MinRange > MinRTEdit.DoubleValue)) && settingsHandler.IsLoading == false)
                            {
                                // SendLoadedEvent follows the write so that listeners on the
                                // setting's loaded event are notified that the value was replaced.
                                MinRTEdit.Setting.ValueDouble = MinRTEdit.MinRange;
                                MinRTEdit.Setting.SendLoadedEvent();
                            }

                            // The max field uses the same rule and is also reset to MinRange, not
                            // to MaxRange, when it falls outside the range.
                            if (((MaxRTEdit.DoubleValue > MaxRTEdit.MaxRange) || (MaxRTEdit.MinRange > MaxRTEdit.DoubleValue)) && settingsHandler.IsLoading == false)
                            {
                                MaxRTEdit.Setting.ValueDouble = MaxRTEdit.MinRange;
                                MaxRTEdit.Setting.SendLoadedEvent();
                            }
                        }
                    };
                    
                    // A lighter handler for when the set of available realtime items changes. It
                    // only refreshes the unit text and does not touch scale, range or stored
                    // values.
                    System.EventHandler onRTItemsListChangd = delegate (object sender, System.EventArgs e)
                    {
                        int RTChannel = settingsHandler["TachMonitor " + chNr.ToString() + " RT Index"].ValueIntNoScaleNativeUnit;
                        if (realtimeDataHandler[RTChannel] != null)
                        {
                            formGen.ChangeDescText(MinRTEdit, realtimeDataHandler[RTChannel].Unit);
                            formGen.ChangeDescText(MaxRTEdit, realtimeDataHandler[RTChannel].Unit);
                        }
                    };

                    // Subscribes to the shared realtimeDataHandler event. Each page generation
                    // adds one more handler per channel, and each handler closes over that
                    // generation's text boxes.
                    realtimeDataHandler.ItemAvailabilityUpdateEvent += onRTItemsListChangd;
                    settingsHandler["TachMonitor " + chNr.ToString() + " RT Index"].SettingChanged += SelectRTChannel;

                    // Both handlers run once right away, so the unit text and ranges match the
                    // stored index before the user touches the page. The unit refresh runs first,
                    // then the full link.
                    onRTItemsListChangd(this, System.EventArgs.Empty);
                    SelectRTChannel(this, System.EventArgs.Empty);
                }



                // Sets which groups on the tachometer page are visible. Each branch explicitly
                // shows or hides every group it controls, so the result depends only on the
                // current values and not on the previous state, with one exception: a wave type
                // outside 0 to 2 leaves groups 0x15 and 0x16 as they were.
                System.EventHandler TachoSetChanged = delegate (object sender, System.EventArgs e)
                {
                    // While settings are loading, partial values would give the wrong layout. The
                    // LoadingCompleted subscription below runs the handler once loading finishes.
                    if (settingsHandler.IsLoading)
                        return;

                    // The per-channel detail boxes are hidden first in every branch. Only the
                    // enabled branch re-shows them, so test mode and disabled mode both leave them
                    // hidden.
                    formGen.HideItemGroup(1001);
                    formGen.HideItemGroup(1002);
                    formGen.HideItemGroup(1003);

                    // The comparison is on the stored setting value, not on the combo's selected
                    // index, so it reads 1 for "Enabled" whatever position the option has in the
                    // list.
                    if (TachEnableCombo.Setting.ValueIntNoScaleNativeUnit == 1)
                    {
                        formGen.ShowItemGroup(1);
                        // In normal enabled mode the test RPM box (group 10) is hidden, while
                        // every general tach item in group 1 is shown.
                        formGen.HideItemGroup(10);

                        // The wave type comes from the TachOutTypeCombo option values 0, 1 and 2
                        // defined above.
                        if (TachOutTypeCombo.Setting.ValueIntNoScaleNativeUnit == 0) // Simple
                        {
                            formGen.HideItemGroup(0x15);
                            formGen.HideItemGroup(0x16);
                        }
                        else if (TachOutTypeCombo.Setting.ValueIntNoScaleNativeUnit == 1) // Variable duty
                        {
                            formGen.ShowItemGroup(0x15);
                            formGen.HideItemGroup(0x16);
                        }
                        else if (TachOutTypeCombo.Setting.ValueIntNoScaleNativeUnit == 2) // Variable dwell
                        {
                            formGen.HideItemGroup(0x15);
                            formGen.ShowItemGroup(0x16);
                        }

                        // Any calibration mode other than 0 is treated as the table, so an
                        // unexpected value still shows the table.
                        if (TachOutCalibModeCombo.Setting.ValueIntNoScaleNativeUnit == 0) //CalibMode single value
                        {
                            formGen.ShowItemGroup(0x97);
                            formGen.HideItemGroup(0x98);
                        }
                        else // Table
                        {
                            formGen.HideItemGroup(0x97);
                            formGen.ShowItemGroup(0x98);
                        }


                        // Position i in the list is channel i+1. For example, if only channel 2's
                        // enable is non-zero, just group 1002 is re-shown. Both "by value change"
                        // and "by digital input" count as enabled.
                        for (int i = 0; i < MonitorEnableList.Count; i++)
                        {
                            if (MonitorEnableList[i].Setting.ValueIntNoScaleNativeUnit != 0)
                                formGen.ShowItemGroup(1001 + i);
                        }
                    }
                    else if (TachEnableCombo.Setting.ValueIntNoScaleNativeUnit == 111) // Test mode
                    {
                        // Test mode shows the same general items as enabled mode, plus the test
                        // RPM box. It repeats the wave type and calibration choices but leaves the
                        // presentation channels hidden.
                        formGen.ShowItemGroup(1);
                        formGen.ShowItemGroup(10);

                        if (TachOutTypeCombo.Setting.ValueIntNoScaleNativeUnit == 0) // Simple
                        {
                            formGen.HideItemGroup(0x15);
                            formGen.HideItemGroup(0x16);
                        }
                        else if (TachOutTypeCombo.Setting.ValueIntNoScaleNativeUnit == 1) // Variable duty
                        {
                            formGen.ShowItemGroup(0x15);
                            formGen.HideItemGroup(0x16);
                        }
                        else if (TachOutTypeCombo.Setting.ValueIntNoScaleNativeUnit == 2) // Variable dwell
                        {
                            formGen.HideItemGroup(0x15);
                            formGen.ShowItemGroup(0x16);
                        }

                        if (TachOutCalibModeCombo.Setting.ValueIntNoScaleNativeUnit == 0) //CalibMode single value
                        {
                            formGen.ShowItemGroup(0x97);
                            formGen.HideItemGroup(0x98);
                        }
                        else // Table
                        {
                            formGen.HideItemGroup(0x97);
                            formGen.ShowItemGroup(0x98);
                        }
                    }
                    else
                    {
                        // Disabled, or any value other than 1 or 111: every group this handler
                        // manages is hidden, leaving only the enable combo and the ungrouped or
                        // group-2 items.
                        formGen.HideItemGroup(1);
                        formGen.HideItemGroup(10);
                        formGen.HideItemGroup(0x15);
                        formGen.HideItemGroup(0x16);
                        formGen.HideItemGroup(0x97);
                        formGen.HideItemGroup(0x98);
                    }

                    // Re-lays out the page after the visibility changes, so hidden rows leave no
                    // gaps.
                    formGen.ArangeControls();
                };
                // The handler is hooked in three ways for each controlling setting: a value loaded
                // from storage (SettingLoaded), a user edit in the combo (SelectedIndexChanged),
                // and the end of a bulk load (LoadingCompleted).
                settingsHandler["Tach Enable"].SettingLoaded += TachoSetChanged;
                TachEnableCombo.SelectedIndexChanged += TachoSetChanged;
                // This covers loads where the individual SettingLoaded events arrive while
                // IsLoading is still true and are ignored.
                settingsHandler.LoadingCompleted += TachoSetChanged;

                settingsHandler["Tach Out Type"].SettingLoaded += TachoSetChanged;
                TachOutTypeCombo.SelectedIndexChanged += TachoSetChanged;

                // The calibration mode's loaded event is reached through the combo's linked
                // Setting rather than by name, which gives the same setting object the combo was
                // linked to.
                TachOutCalibModeCombo.Setting.SettingLoaded += TachoSetChanged;
                TachOutCalibModeCombo.SelectedIndexChanged += TachoSetChanged;

                // Each presentation channel's enable also drives the layout, because it decides
                // whether group 1001, 1002 or 1003 is shown.
                foreach (var item in MonitorEnableList)
                {
                    item.Setting.SettingLoaded += TachoSetChanged;
                    item.SelectedIndexChanged += TachoSetChanged;
                }

                // A final direct call sets the initial layout for a freshly generated page. It
                // does nothing if a load is in progress, in which case LoadingCompleted handles
                // it.
                TachoSetChanged(this, System.EventArgs.Empty);
            };
        }






        /// <summary>
        /// Registers the speedometer page. It follows the same pattern as the tach page: tree node,
        /// hide handler dependency, then lazy control creation in CreatePageEvent.
        /// </summary>
        private void AddSettingsPage_SpeedOutSettings(System.Windows.Forms.TreeNode treeNodeParent)
        {
            // Unlike the tach page, ForceGenerationRecreate is not set here.
            CaltaVex.SettingsPanelPage SettingsPage = new CaltaVex.SettingsPanelPage("Speedometer output", this, "", 64);
            var TreeNode = AddSettingsPage(SettingsPage, treeNodeParent);
            var PageHider = new CaltaVex.TabPageHideHandler(treeNodeParent, TreeNode);
            // The page is tied to the output pin settings list with the value 160.
            PageHider.AddSettingDependency(allOutputPinsSettingsList, 160);
            SettingsPage.CreatePageEvent += delegate (object a, System.EventArgs b)
            {
                CaltaVex.AutoFormGenerator formGen = new CaltaVex.AutoFormGenerator(SettingsPage);

                formGen.AddGroupBox("Speedometer output");

                // Enable values are 0, 1 and 2, with 2 as test mode. SpdOutSetChanged compares
                // against these raw values.
                FenleLin.ECUGuiCtrl.LinkedComboBox SpdEnableCombo = new FenleLin.ECUGuiCtrl.LinkedComboBox();
                SpdEnableCombo.AddOption("Disabled", 0);
                SpdEnableCombo.AddOption("Enabled", 1);
                SpdEnableCombo.AddOption("Test mode", 2);
                SpdEnableCombo.Link(settingsHandler["Spd Out Enable"]);
                formGen.AddOneLineItem(SpdEnableCombo, "Enable Speedometer output", "");

                CaltaVex.LinkedNumericTextBox SpdOutPulseEntry = new CaltaVex.LinkedNumericTextBox();
                SpdOutPulseEntry.Link(settingsHandler["Spd Out Pulses"]);
                // The row label comes from FenleLin.Helpers.Units.PulsePerKMUnit(), and the row
                // belongs to group 1, which follows the enable state.
                formGen.AddOneLineItem(SpdOutPulseEntry, FenleLin.Helpers.Units.PulsePerKMUnit(), "", 1);

                FenleLin.ECUGuiCtrl.LinkedComboBox SpdOutMultiCombo = new FenleLin.ECUGuiCtrl.LinkedComboBox();
                SpdOutMultiCombo.AddOption("1x", 0);
                SpdOutMultiCombo.AddOption("10x", 1);
                SpdOutMultiCombo.Link(settingsHandler["Spd Out Multiply"]);
                // The multiplier is stored as 0 or 1, shown as 1x or 10x.
                formGen.AddOneLineItem(SpdOutMultiCombo, "Output frequency multiplier", "", 1);


                FenleLin.ECUGuiCtrl.LinkedComboBox SpdOutCalibModeCombo = new FenleLin.ECUGuiCtrl.LinkedComboBox();
                SpdOutCalibModeCombo.AddOption("Single value", 0);
                SpdOutCalibModeCombo.AddOption("Table", 1);
                SpdOutCalibModeCombo.Link(settingsHandler["Spd Out Calib Mode"]);
                formGen.AddOneLineItem(SpdOutCalibModeCombo, "Calibration mode", "", 1);

                CaltaVex.LinkedNumericTextBox SpdOutTrimEntry = new CaltaVex.LinkedNumericTextBox();
                SpdOutTrimEntry.Link(settingsHandler["Spd Out Trim"]);
                // The single trim value uses group 0x64 and the table uses 0x65. SpdOutSetChanged
                // shows at most one of them.
                formGen.AddOneLineItem(SpdOutTrimEntry, "Speedometer adjustment", "+/- %", 0x64);

                FenleLin.ECUGuiCtrl.LinkedTableControllerDynamicTable SpdOutCalibTableCtrl = CreateLinkTableHelper("SpdOut Calibration Table", formGen);
                formGen.AddTableController(SpdOutCalibTableCtrl, "Speedometer adjustment table", "(+/- %)", "X", "Y", 0x65);



                // The test box and its entry share group 10, which is shown only when the enable
                // value is 2.
                formGen.AddGroupBox("Speedometer Test", 10);

                CaltaVex.LinkedNumericTextBox SpdOutTestEntry = new CaltaVex.LinkedNumericTextBox();
                SpdOutTestEntry.Link(settingsHandler["Spd Out Test"]);
                formGen.AddOneLineItem(SpdOutTestEntry, "Output Speed", FenleLin.Helpers.Units.SpeedUnit(), 10);


                // The sweep box and its max-speed entry use group 20, while the sweep on/off combo
                // below stays in group 1, so the combo can be reached to turn the sweep on.
                formGen.AddGroupBox("Speedometer Sweep", 20);

                FenleLin.ECUGuiCtrl.LinkedComboBox SpdOutSweepCombo = new FenleLin.ECUGuiCtrl.LinkedComboBox();
                SpdOutSweepCombo.AddOption("Disabled", 0);
                SpdOutSweepCombo.AddOption("Enabled", 1);
                SpdOutSweepCombo.Link(settingsHandler["Spd Out Sweep Enable"]);
                formGen.AddOneLineItem(SpdOutSweepCombo, "Sweep Speedometer", "", 1);

                CaltaVex.LinkedNumericTextBox SpdOutSweepSpeedEntry = new CaltaVex.LinkedNumericTextBox();
                SpdOutSweepSpeedEntry.Link(settingsHandler["Spd Out Sweep Speed"]);
                // The speed unit label comes from FenleLin.Helpers.Units.SpeedUnit(), as for the
                // test speed.
                formGen.AddOneLineItem(SpdOutSweepSpeedEntry, "Sweep Max Speed", FenleLin.Helpers.Units.SpeedUnit(), 20);


                // Sets which groups on the speedometer page are visible. It first handles groups 1
                // and 10 from the enable value, then hides calibration and sweep and re-shows them
                // only when enable is non-zero.
                System.EventHandler SpdOutSetChanged = delegate (object sender, System.EventArgs e)
                {
                    // Ignored during loading. The LoadingCompleted subscription runs it once the
                    // load is done.
                    if (settingsHandler.IsLoading)
                        return;

                    //Show/hide generation
                    if (SpdEnableCombo.Setting.ValueIntNoScaleNativeUnit == 1)
                    {
                        // Enabled (1): the main items are shown and the test box is hidden.
                        formGen.ShowItemGroup(1);
                        formGen.HideItemGroup(10);
                    }
                    else if (SpdEnableCombo.Setting.ValueIntNoScaleNativeUnit == 2)
                    {
                        // Test mode (2) shows both the main items and the test box.
                        formGen.ShowItemGroup(1);
                        formGen.ShowItemGroup(10);
                    }
                    else
                    {
                        // Disabled, or any other value: the main items and the test box are
                        // hidden.
                        formGen.HideItemGroup(1);
                        formGen.HideItemGroup(10);
                    }

                    // The calibration and sweep groups are always hidden first. This clears a
                    // stale choice, such as the table staying visible after switching back to a
                    // single value.
                    formGen.HideItemGroup(0x64);
                    formGen.HideItemGroup(0x65);

                    formGen.HideItemGroup(20);

                    // The test is non-zero rather than equal to 1, so calibration and sweep
                    // settings stay visible in test mode too. For example, enable 2, calibration
                    // mode 1 and sweep 1 shows groups 1, 10, 0x65 and 20.
                    if (SpdEnableCombo.Setting.ValueIntNoScaleNativeUnit != 0)
                    {
                        if (SpdOutCalibModeCombo.Setting.ValueIntNoScaleNativeUnit == 0)
                            formGen.ShowItemGroup(0x64);
                        else
                            formGen.ShowItemGroup(0x65);


                        // The sweep max speed appears only when the sweep combo's stored value is
                        // non-zero.
                        if (SpdOutSweepCombo.Setting.ValueIntNoScaleNativeUnit != 0)
                            formGen.ShowItemGroup(20);
                    }

                    // Re-arranges the layout once all show and hide calls are done.
                    formGen.ArangeControls();
                };

                // Like the tach page, every controlling setting triggers a re-layout on both load
                // and user change.
                settingsHandler["Spd Out Enable"].SettingLoaded += SpdOutSetChanged;
                SpdEnableCombo.SelectedIndexChanged += SpdOutSetChanged;

                SpdOutCalibModeCombo.Setting.SettingLoaded += SpdOutSetChanged;
                SpdOutCalibModeCombo.SelectedIndexChanged += SpdOutSetChanged;

                SpdOutSweepCombo.Setting.SettingLoaded += SpdOutSetChanged;
                SpdOutSweepCombo.SelectedIndexChanged += SpdOutSetChanged;

                // Covers loads where the individual loaded events arrived while IsLoading was true
                // and were ignored.
                settingsHandler.LoadingCompleted += SpdOutSetChanged;

                // The initial call sets up the layout of the freshly generated page.
                SpdOutSetChanged(this, System.EventArgs.Empty);
            };
        }






        /// <summary>
        /// Registers the upshift page. It has per-gear delay rows whose visibility follows the gear
        /// count returned by getGearCount.
        /// </summary>
        private void AddSettingsPage_SeqTransUpshiftSettings(System.Windows.Forms.TreeNode treeNodeParent)
        {
            // The page is keyed 65 with no help identifier string.
            CaltaVex.SettingsPanelPage SettingsPage = new CaltaVex.SettingsPanelPage("Upshift control", this, "", 65);
            var TreeNode = AddSettingsPage(SettingsPage, treeNodeParent);
            var PageHider = new CaltaVex.TabPageHideHandler(treeNodeParent, TreeNode);
            // Two dependencies are added, one on the output pin list and one on the digital input
            // pin list.
            PageHider.AddSettingDependency(allOutputPinsSettingsList, 139); // seq Upshift Lampe = 139
            PageHider.AddSettingDependency(allDINPinsSettingsList, 28); // seq Upshift custom input = 28
            SettingsPage.CreatePageEvent += delegate (object a, System.EventArgs b)
            {
                // Group numbers on this page are gear indices. Delay and cut rows for the same
                // transition share a group, so they appear and disappear together.
                CaltaVex.AutoFormGenerator formGen = new CaltaVex.AutoFormGenerator(SettingsPage);

                formGen.AddGroupBox("Sequential upshift control");

                CaltaVex.LinkedNumericTextBox ActiveTimeEntry = new CaltaVex.LinkedNumericTextBox();
                ActiveTimeEntry.Link(settingsHandler["Dragtrans Solenoid Time"]);
                // The solenoid time uses group 1, which the handler below never hides.
                formGen.AddOneLineItem(ActiveTimeEntry, "Solenoid activation time", "sec", 1);


                // This delay box and the cut box below each hold five rows, one for each
                // transition from 1->2 to 5->6, in groups 1 to 5.
                formGen.AddGroupBox("Shift delay (from input to shift solenoid activation)");
                CaltaVex.LinkedNumericTextBox ShiftLag1Entry = new CaltaVex.LinkedNumericTextBox();
                ShiftLag1Entry.Link(settingsHandler["Dragtrans ShiftLag 1"]);
                formGen.AddOneLineItem(ShiftLag1Entry, "Shift delay 1->2", "sec", 1);
                CaltaVex.LinkedNumericTextBox ShiftLag2Entry = new CaltaVex.LinkedNumericTextBox();
                ShiftLag2Entry.Link(settingsHandler["Dragtrans ShiftLag 2"]);
                // Row 2->3 uses group 2, which is outside the 3 to 6 range that the handler hides,
                // so the first two transitions are always visible.
                formGen.AddOneLineItem(ShiftLag2Entry, "Shift delay 2->3", "sec", 2);
                CaltaVex.LinkedNumericTextBox ShiftLag3Entry = new CaltaVex.LinkedNumericTextBox();
                ShiftLag3Entry.Link(settingsHandler["Dragtrans ShiftLag 3"]);
                formGen.AddOneLineItem(ShiftLag3Entry, "Shift delay 3->4", "sec", 3);
                CaltaVex.LinkedNumericTextBox ShiftLag4Entry = new CaltaVex.LinkedNumericTextBox();
                ShiftLag4Entry.Link(settingsHandler["Dragtrans ShiftLag 4"]);
                formGen.AddOneLineItem(ShiftLag4Entry, "Shift delay 4->5", "sec", 4);
                CaltaVex.LinkedNumericTextBox ShiftLag5Entry = new CaltaVex.LinkedNumericTextBox();
                ShiftLag5Entry.Link(settingsHandler["Dragtrans ShiftLag 5"]);
                formGen.AddOneLineItem(ShiftLag5Entry, "Shift delay 5->6", "sec", 5);


                // The cut delay is an offset from solenoid activation, and the box title states it
                // can be negative.
                formGen.AddGroupBox("Shift cut delay (from shift solenoid activation to cut, can be negative)");
                CaltaVex.LinkedNumericTextBox ShiftCut1Entry = new CaltaVex.LinkedNumericTextBox();
                ShiftCut1Entry.Link(settingsHandler["Dragtrans CutOffset 1"]);
                formGen.AddOneLineItem(ShiftCut1Entry, "Cut delay 1->2", "sec", 1);
                CaltaVex.LinkedNumericTextBox ShiftCut2Entry = new CaltaVex.LinkedNumericTextBox();
                ShiftCut2Entry.Link(settingsHandler["Dragtrans CutOffset 2"]);
                formGen.AddOneLineItem(ShiftCut2Entry, "Cut delay 2->3", "sec", 2);
                CaltaVex.LinkedNumericTextBox ShiftCut3Entry = new CaltaVex.LinkedNumericTextBox();
                ShiftCut3Entry.Link(settingsHandler["Dragtrans CutOffset 3"]);
                formGen.AddOneLineItem(ShiftCut3Entry, "Cut delay 3->4", "sec", 3);
                CaltaVex.LinkedNumericTextBox ShiftCut4Entry = new CaltaVex.LinkedNumericTextBox();
                ShiftCut4Entry.Link(settingsHandler["Dragtrans CutOffset 4"]);
                formGen.AddOneLineItem(ShiftCut4Entry, "Cut delay 4->5", "sec", 4);
                CaltaVex.LinkedNumericTextBox ShiftCut5Entry = new CaltaVex.LinkedNumericTextBox();
                ShiftCut5Entry.Link(settingsHandler["Dragtrans CutOffset 5"]);
                formGen.AddOneLineItem(ShiftCut5Entry, "Cut delay 5->6", "sec", 5);


                // Shows one delay row and one cut row per transition the configured gearbox has,
                // based on getGearCount.
                System.EventHandler onSensorSettingChanged = delegate (object sender, System.EventArgs e)
                {
                    // Skipped while loading. The LoadingCompleted subscription re-runs it
                    // afterwards.
                    if (settingsHandler.IsLoading)
                        return;

                    // Hides groups 3, 4, 5 and 6. Groups 1 and 2 are never touched, so transitions
                    // 1->2 and 2->3 are always shown.
                    for (int i = 3; i < 7; i++)
                    {
                        formGen.HideItemGroup(i);
                    }

                    // getGearCount is called on every run, so any of the three settings subscribed
                    // below can change the result.
                    int count = getGearCount();
                    // Groups 3 up to count-1 are shown. For example, a count of 5 shows groups 3
                    // and 4 (up to 4->5) and leaves 5 hidden. A count of 3 or less shows nothing
                    // extra.
                    for (int i = 3; i < count; i++)
                    {
                        formGen.ShowItemGroup(i);
                    }

                    formGen.ArangeControls();

                };

                // Re-runs the gear check when any of these three settings changes. Unlike the
                // other pages, it subscribes to SettingChanged rather than SettingLoaded.
                settingsHandler["VSS gear enable"].SettingChanged += onSensorSettingChanged;
                settingsHandler["Analog Gearsensor GearCount"].SettingChanged += onSensorSettingChanged;
                settingsHandler["Dragtrans Gearcount"].SettingChanged += onSensorSettingChanged;
                // Loading suppresses the SettingChanged calls, so this subscription refreshes the
                // rows once the load completes.
                settingsHandler.LoadingCompleted += onSensorSettingChanged;

                // The initial call sets the row visibility of the freshly generated page.
                onSensorSettingChanged(this, System.EventArgs.Empty);
            };
        }

    }
}
