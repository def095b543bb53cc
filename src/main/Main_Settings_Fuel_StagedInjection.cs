/*
 * Registers the staged injection page, shown in the tree according to the "SecFuel Enable"
 * setting. On page creation it builds the secondary-injector form: staging mode, secondary fuel
 * type and density, injector choice, peak-hold drivers, flow, fuel pressure, dead time and
 * pulse-width adder. Choosing a predefined injector imports its settings from a file, then forces
 * the dead-time type to list and raises a loaded event. One visibility handler hides all tagged
 * groups and re-shows them from the current values, showing injector-detail controls only for a
 * user-defined injector.
 */
using System;
using CaltaVex;
using FenleLin;
using FenleLin.ECUGuiCtrl;
using System.Windows.Forms;
using System.Drawing;

namespace main
{
    public partial class Main
    {
        private void AddSettingsPage_StagedInjection(TreeNode treeNodeParent)
        {
            SettingsPanelPage SettingsPage = new SettingsPanelPage("Staged injection", this, "settings-fuel-staged_injection", 97);
            TreeNode thisTreeNode = AddSettingsPage(SettingsPage, treeNodeParent);

            TabPageHideHandler tabPageHideHandler = new TabPageHideHandler(treeNodeParent, thisTreeNode);
            // Tree visibility depends on the "SecFuel Enable" setting, with the values 1 and 255
            // passed as given.
            tabPageHideHandler.AddSettingDependency(settingsHandler["SecFuel Enable"], 1, 255);

            SettingsPage.CreatePageEvent += delegate {
                AutoFormGenerator formGen = new AutoFormGenerator(SettingsPage);

                // The warning label is added with no group tag, so the visibility handler never
                // hides it.
                formGen.AddGroupBox("Warning");
                Label label = new Label();
                label.ForeColor = Color.White;
                label.AutoSize = true;
                label.Text = "Incorrect settings of the injection staging system can cause the engine to run lean.\nDouble-check all settings and test the engine under controlled conditions.\nPeak-Hold injectors can only be used as secondarys on FenleLin REV7 units and above.";
                formGen.AddOneLineItem(label);

                formGen.AddGroupBox("Injector staging settings");
                // Staging mode values 0 to 2 are only stored here; nothing on this page changes
                // visibility based on them.
                LinkedComboBox ComboStageType = new LinkedComboBox();
                ComboStageType.AddOption("Auto transition", 0);
                ComboStageType.AddOption("Manual control of secondary injectors (extra fuel table 1)", 1);
                ComboStageType.AddOption("Primary/secondary injector changeover (extra fuel table 1)", 2);
                ComboStageType.Link(settingsHandler["SecFuel StageType"]);
                formGen.AddOneLineItem(ComboStageType, "Staging mode");

                formGen.AddGroupBox("Fuel type");
                // Fixed fuels store the stoichiometric AFR times ten: Gasoline 14.7 is stored as
                // 147 and Methanol 6.4 as 64. The small values 1 (flex fuel) and 2 (custom) act as
                // mode markers that the visibility handler tests.
                LinkedComboBox SecFuelStoichAFRCombo = new LinkedComboBox();
                SecFuelStoichAFRCombo.AddOption("Gasoline (14.7)", 147);
                SecFuelStoichAFRCombo.AddOption("E100 (9.0)", 90);
                SecFuelStoichAFRCombo.AddOption("E85 (9.7)", 97);
                SecFuelStoichAFRCombo.AddOption("E75 (10.2)", 102);
                SecFuelStoichAFRCombo.AddOption("E10 (14.1)", 141);
                SecFuelStoichAFRCombo.AddOption("Methanol (6.4)", 64);
                SecFuelStoichAFRCombo.AddOption("Flex fuel (requires ethanol sensor)", 1);
                SecFuelStoichAFRCombo.AddOption("Custom setting", 2);
                SecFuelStoichAFRCombo.Link(settingsHandler["SecFuel StoichAFR"]);
                formGen.AddOneLineItem(SecFuelStoichAFRCombo, "Secondary injectors fuel stoich AFR");

                // Group 900 (custom AFR table) and groups 901 and 902 (density switch and density
                // table) are shown only for the flex or custom choices, as handled below.
                LinkedTableControllerDynamicTable SecFuelAFRTable = CreateLinkTableHelper("SecFuel AFR Table", formGen);
                formGen.AddTableController(SecFuelAFRTable, "Fuel stoich AFR", "(AFR)", "X", "Y", 900);

                LinkedComboBox FuelDensityEnableCombo = new LinkedComboBox();
                FuelDensityEnableCombo.AddOption("Disabled", 0);
                FuelDensityEnableCombo.AddOption("Enabled", 1);
                FuelDensityEnableCombo.Link(settingsHandler["Fuel Secondary Density Enable"]);
                formGen.AddOneLineItem(FuelDensityEnableCombo, "Density Correction", "", 901);

                LinkedTableControllerDynamicTable SecDensityTable = CreateLinkTableHelper("Fuel Secondary Density Table", formGen);
                formGen.AddTableController(SecDensityTable, "Fuel Density", "kg/m3", "X", "Y", 902);
        
                formGen.AddGroupBox("Secondary injector settings");
                // Index 0 is "User defined"; the remaining options come from predefHandler's
                // injector entries, and the selected index is later passed back to GetPredefFile
                // to find the matching file.
                LinkedComboBox PredefsCombo = new LinkedComboBox();
                PredefsCombo.AddOption("User defined", 0);
                predefHandler.AddPredefToCombo(ref PredefsCombo, "injector");
                PredefsCombo.Link(settingsHandler["SecFuel InjectorPredef"]);
                formGen.AddOneLineItem(PredefsCombo, "Injector");

                // The peak-hold switch (61) and the current boxes (62) use the same tagging as on
                // the auxiliary page, including being hidden on STREET and MINI units.
                LinkedComboBox InjUsePHCombo = new LinkedComboBox();
                InjUsePHCombo.AddOption("Disabled", 0);
                InjUsePHCombo.AddOption("Enabled", 1);
                InjUsePHCombo.Link(settingsHandler["SecFuel Injdrv Use PHDriver"]);
                formGen.AddOneLineItem(InjUsePHCombo, "Peak-Hold drivers", "", 61);

                LinkedNumericTextBox textInjdrvPeakCurrent = new LinkedNumericTextBox();
                textInjdrvPeakCurrent.Link(settingsHandler["SecFuel Injdrv Peakcurrent"]);
                formGen.AddOneLineItem(textInjdrvPeakCurrent, "Peak current", "mA", 62);

                LinkedNumericTextBox textInjdrvHoldCurrent = new LinkedNumericTextBox();
                textInjdrvHoldCurrent.Link(settingsHandler["SecFuel Injdrv Holdcurrent"]);
                formGen.AddOneLineItem(textInjdrvHoldCurrent, "Hold current", "mA", 62);

                // Stored values equal the counts, so "2 injectors per output" writes 2.
                LinkedComboBox InjPerOutputCombo = new LinkedComboBox();
                InjPerOutputCombo.AddOption("1 injector per output", 1);
                InjPerOutputCombo.AddOption("2 injectors per output", 2);
                InjPerOutputCombo.AddOption("3 injectors per output", 3);
                InjPerOutputCombo.Link(settingsHandler["SecFuel Injectors Per Output"]);
                formGen.AddOneLineItem(InjPerOutputCombo, "Injectors per output", "(number of secondary injectors on each output)");

                LinkedComboBox InjPerCylinderCombo = new LinkedComboBox();
                InjPerCylinderCombo.AddOption("1 injector per cylinder", 1);
                InjPerCylinderCombo.AddOption("2 injectors per cylinder", 2);
                InjPerCylinderCombo.AddOption("3 injectors per cylinder", 3);
                InjPerCylinderCombo.Link(settingsHandler["SecFuel Injectors Per Cylinder"]);
                formGen.AddOneLineItem(InjPerCylinderCombo, "Injectors per cylinder", "(number of secondary injectors per cylinder)");

                formGen.AddGroupBox("Injector flow settings");
                // Flow source picks which control is visible: 0 shows the fixed-flow box (group
                // 23), 1 the flow/pressure list table (24), 2 the flow table (25). The source
                // combo itself shares group 2 with the dead-time and adder switches.
                LinkedComboBox InjFlowSrcCombo = new LinkedComboBox();
                InjFlowSrcCombo.AddOption("Fixed flow with default pressure compensation", 0);
                InjFlowSrcCombo.AddOption("Flow/pressure list", 1);
                InjFlowSrcCombo.AddOption("Flow table", 2);
                InjFlowSrcCombo.Link(settingsHandler["Secondary Injectors Flow Source"]);
                formGen.AddOneLineItem(InjFlowSrcCombo, "Injector flow", "", 2);

                LinkedNumericTextBox textInjflow = new LinkedNumericTextBox();
                textInjflow.Link(settingsHandler["SecFuel Injflow"]);
                formGen.AddOneLineItem(textInjflow, "Injector flow", "cc/min (@ 3bar/43.5psi fuel pressure)", 23);

                // The list table uses pressure breakpoints as X and flow values as data, with the
                // X axis tied to the "Secondary fuel pressure" realtime channel; its axis caption
                // uses the current pressure unit.
                LinkedTableController SecInjFlowTable = new LinkedTableController();
                SecInjFlowTable.XAxisSettObj = settingsHandler["Secondary Injector Flow Pressure Pt"];
                SecInjFlowTable.DataTableSettObj = settingsHandler["Secondary Injector Flow Flow Pt"];
                SecInjFlowTable.XAxisDataSourceIndex = realtimeDataHandler["Secondary fuel pressure"].Index;
                SecInjFlowTable.RealtimeDataHandler = realtimeDataHandler;
                SecInjFlowTable.FormGenerator = formGen;
                SecInjFlowTable.SettingsHandler = settingsHandler;
                SecInjFlowTable.FreezeFrameHandler = freezeFrameHandler;

                formGen.AddTableController(SecInjFlowTable, "Injector flow", "Flow (cc/min)", "Fuel pressure (" + FenleLin.Helpers.Units.PressureUnit() + ")", 24);

                LinkedTableControllerDynamicTable SecInjFlowTableT = CreateLinkTableHelper("Secondary Injector Flow Flow Table", formGen);
                formGen.AddTableController(SecInjFlowTableT, "Injector flow", "Flow (cc/min)", "X", "Y", 25);

                LinkedComboBox FuelPressureSrcCombo = new LinkedComboBox();
                // Stored values do not follow display order: "Fixed value, fixed pressure" stores
                // 3. Both fixed options, 0 and 3, make the pressure box (group 22) visible.
                FuelPressureSrcCombo.AddOption("Fixed value, vacuum/boost tracking", 0);
                FuelPressureSrcCombo.AddOption("Fixed value, fixed pressure", 3);
                FuelPressureSrcCombo.AddOption("Fuel pressure sensor 1 tracking", 1);
                FuelPressureSrcCombo.AddOption("Fuel pressure sensor 2 tracking", 2);
                FuelPressureSrcCombo.Link(settingsHandler["Secondary Injectors FuelPressure Source"]);
                formGen.AddOneLineItem(FuelPressureSrcCombo, "Fuel pressure", "", 21);

                LinkedNumericTextBox textFuelPressureAdj = new LinkedNumericTextBox();
                textFuelPressureAdj.Link(settingsHandler["SecFuel pressureadj"]);
                formGen.AddOneLineItem(textFuelPressureAdj, "Fuel pressure", "bar", 22);

                formGen.AddGroupBox("Injector deadtime settings");
                // Entry method 0 shows the battery-voltage list (group 3); 1 shows the dead-time
                // table (group 4).
                LinkedComboBox DeadTimeTypeCombo = new LinkedComboBox();
                DeadTimeTypeCombo.AddOption("List (voltage dependant)", 0);
                DeadTimeTypeCombo.AddOption("Table (voltage + fuel pressure dependant)", 1);
                DeadTimeTypeCombo.Link(settingsHandler["Secondary Injectors Deadtime Type"]);
                formGen.AddOneLineItem(DeadTimeTypeCombo, "Dead time entry method", "", 2);

                // The X axis holds battery-voltage breakpoints tied to the "Battery voltage"
                // realtime channel.
                LinkedTableController SecInjDeadtimeTable = new LinkedTableController();
                SecInjDeadtimeTable.XAxisSettObj = settingsHandler["SecFuel Injdeadtime BattVPt"];
                SecInjDeadtimeTable.DataTableSettObj = settingsHandler["SecFuel Injdeadtime TimePt"];
                SecInjDeadtimeTable.XAxisDataSourceIndex = realtimeDataHandler["Battery voltage"].Index;
                SecInjDeadtimeTable.RealtimeDataHandler = realtimeDataHandler;
                SecInjDeadtimeTable.FormGenerator = formGen;
                SecInjDeadtimeTable.SettingsHandler = settingsHandler;
                SecInjDeadtimeTable.FreezeFrameHandler = freezeFrameHandler;

                formGen.AddTableController(SecInjDeadtimeTable, "Injector deadtime", "Deadtime (ms)", "Voltage (V)", 3);

                LinkedTableControllerDynamicTable SecInjDeadtimeTableT = CreateLinkTableHelper("InjDeadTime Secondary Table", formGen);
                formGen.AddTableController(SecInjDeadtimeTableT, "Dead time", "(ms)", "X", "Y", 4);

                // A nonzero adder value shows the added-time table (group 41).
                LinkedComboBox AdderEnableCombo = new LinkedComboBox();
                AdderEnableCombo.AddOption("None", 0);
                AdderEnableCombo.AddOption("Enabled", 1);
                AdderEnableCombo.Link(settingsHandler["SecFuel PW Adder Enable"]);
                formGen.AddOneLineItem(AdderEnableCombo, "Pulsewidth adder", "", 2);

                LinkedTableControllerDynamicTable SecInjPWAdderTable = CreateLinkTableHelper("SecFuel PW Adder Table", formGen);
                formGen.AddTableController(SecInjPWAdderTable, "Added time", "(ms)", "X", "Y", 41);

                // Hooked only to SelectionChangeCommitted, which WinForms raises for user
                // selections, so programmatic changes to the predef setting do not trigger an
                // import.
                EventHandler LoadSettings_Eventhandler = delegate(object sender, EventArgs e) {
                    int InjPredefIndex = PredefsCombo.GetCurrentlySelectedIndex();

                    // Index 0 (User defined) imports nothing, leaving hand-entered values as they
                    // are.
                    if(InjPredefIndex != 0)
                    {
                        PredefFile predefFile = predefHandler.GetPredefFile(InjPredefIndex, "injector");
                        if (predefFile != null)
                        {
                            // Reads part of the predef file into the current settings, passing the
                            // name prefixes "Fuel " and "SecFuel ". SendLoadedEvent then raises
                            // the setting's SettingLoaded, which is hooked to HandleItemsEvent
                            // below, so the layout refreshes for the forced list type.
                            settingsHandler.LoadPartialSettingsFromFile(predefFile.FilePath, "Fuel ", "SecFuel ");

                            // do not import dead time table if a predef is chosen so set type to list instead of table
                            DeadTimeTypeCombo.Setting.ValueIntNoScaleNativeUnit = 0;
                            DeadTimeTypeCombo.Setting.SendLoadedEvent();
                        }
                        else
                        {
                            // A predef index with no file only reports that index in a message
                            // box; no settings are changed.
                            MessageBox.Show("Could not find index " + InjPredefIndex + "!!!");
                        }
                    }
                };
                PredefsCombo.SelectionChangeCommitted += LoadSettings_Eventhandler;


                // Returns early during loading; the LoadingCompleted hook re-runs it afterwards.
                EventHandler HandleItemsEvent = delegate(object sender, EventArgs e) {
                    if (settingsHandler.IsLoading)
                        return;

                    // Every conditional group is reset before the checks below, so only groups
                    // matching the current values end up visible; group 21, the pressure-source
                    // combo, is the one always shown.
                    formGen.HideItemGroup(61);
                    formGen.HideItemGroup(62);

                    formGen.HideItemGroup(2);

                    formGen.HideItemGroup(3);
                    formGen.HideItemGroup(4);

                    formGen.HideItemGroup(23);
                    formGen.HideItemGroup(24);
                    formGen.HideItemGroup(25);

                    formGen.ShowItemGroup(21);
                    formGen.HideItemGroup(22);

                    formGen.HideItemGroup(41);

                    // All injector-detail groups (2, 3 or 4, 23 to 25, 41, 61 and 62) appear only
                    // with "User defined" (0); with a predef selected they stay hidden. Example:
                    // predef 0, dead-time type 1, flow source 2 and adder 1 show groups 2, 61, 4,
                    // 25 and 41, plus 62 if peak-hold is enabled.
                    if (PredefsCombo.Setting.ValueIntNoScaleNativeUnit == 0)
                    {
                        formGen.ShowItemGroup(2);
                        formGen.ShowItemGroup(61);

                        if(InjUsePHCombo.Setting.ValueIntNoScaleNativeUnit == 0)
                        {
                            formGen.HideItemGroup(62);
                        }
                        else
                        {
                            formGen.ShowItemGroup(62);
                        }

                        if (DeadTimeTypeCombo.Setting.ValueIntNoScaleNativeUnit == 0)
                        {
                            formGen.ShowItemGroup(3);
                        }
                        else
                        {
                            formGen.ShowItemGroup(4);
                        }

                        if (InjFlowSrcCombo.Setting.ValueIntNoScaleNativeUnit == 1)
                            formGen.ShowItemGroup(24);
                        else if (InjFlowSrcCombo.Setting.ValueIntNoScaleNativeUnit == 2)
                            formGen.ShowItemGroup(25);
                        else
                            formGen.ShowItemGroup(23);

                        if (AdderEnableCombo.Setting.ValueIntNoScaleNativeUnit != 0)
                            formGen.ShowItemGroup(41);
                    }

                    // The pressure box is checked outside the predef branch, so it follows the
                    // pressure source even when a predef injector is chosen.
                    if (FuelPressureSrcCombo.Setting.ValueIntNoScaleNativeUnit == 0 || FuelPressureSrcCombo.Setting.ValueIntNoScaleNativeUnit == 3)
                        formGen.ShowItemGroup(22);

                    // Runs after the predef branch so it overrides any peak-hold groups shown
                    // there.
                    if (settingsHandler.isSTREET || settingsHandler.isMINI)
                    {
                        formGen.HideItemGroup(61);
                        formGen.HideItemGroup(62);
                    }

                    // Custom AFR (2) shows the AFR table. Flex (1) or custom (2) shows the density
                    // switch, and the density table only when that switch is nonzero. Gasoline
                    // (147) hides all three.
                    formGen.HideItemGroup(900);
                    if (SecFuelStoichAFRCombo.Setting.ValueIntNoScaleNativeUnit == 2)
                        formGen.ShowItemGroup(900);

                    formGen.HideItemGroup(901);
                    formGen.HideItemGroup(902);
                    if (SecFuelStoichAFRCombo.Setting.ValueIntNoScaleNativeUnit == 1 || SecFuelStoichAFRCombo.Setting.ValueIntNoScaleNativeUnit == 2)
                    {
                        formGen.ShowItemGroup(901);
                        if (FuelDensityEnableCombo.Setting.ValueIntNoScaleNativeUnit != 0)
                            formGen.ShowItemGroup(902);
                    }

                    formGen.ArangeControls();
                };

                // Each relevant control is hooked by its change event and by its setting's
                // SettingLoaded, so both user edits and loaded values refresh the layout. The
                // peak-hold and predef settings are looked up by name through settingsHandler
                // rather than through the combo.
                InjUsePHCombo.SelectedIndexChanged += HandleItemsEvent;
                settingsHandler["SecFuel Injdrv Use PHDriver"].SettingLoaded += HandleItemsEvent;
                PredefsCombo.SelectedIndexChanged += HandleItemsEvent;
                settingsHandler["SecFuel InjectorPredef"].SettingLoaded += HandleItemsEvent;
                DeadTimeTypeCombo.SelectedIndexChanged += HandleItemsEvent;
                DeadTimeTypeCombo.Setting.SettingLoaded += HandleItemsEvent;
                InjFlowSrcCombo.SelectedIndexChanged += HandleItemsEvent;
                InjFlowSrcCombo.Setting.SettingLoaded += HandleItemsEvent;
                FuelPressureSrcCombo.SelectedIndexChanged += HandleItemsEvent;
                FuelPressureSrcCombo.Setting.SettingLoaded += HandleItemsEvent;
                SecFuelStoichAFRCombo.SelectedIndexChanged += HandleItemsEvent;
                SecFuelStoichAFRCombo.Setting.SettingLoaded += HandleItemsEvent;
                FuelDensityEnableCombo.SelectedIndexChanged += HandleItemsEvent;
                FuelDensityEnableCombo.Setting.SettingLoaded += HandleItemsEvent;
                AdderEnableCombo.SelectedIndexChanged += HandleItemsEvent;
                AdderEnableCombo.Setting.SettingLoaded += HandleItemsEvent;

                // Version updates and load completion also re-run the handler, and the direct call
                // sets the starting layout.
                settingsHandler.VersionUpdated += HandleItemsEvent;
                settingsHandler.LoadingCompleted += HandleItemsEvent;
                HandleItemsEvent(this, new EventArgs());
            };
        }
    }
}
