/*
 * Builds three settings pages for the main form: fuel at start, warmup and afterstart; general
 * fuel injection; and distance counters. Each method creates a SettingsPanelPage and registers it
 * under the given tree node. The controls themselves are built inside a CreatePageEvent handler,
 * where an AutoFormGenerator lays out group boxes, linked combo boxes, numeric boxes and table
 * controllers, each bound to a named entry in settingsHandler. The fuel injection page tags items
 * with numeric item-group ids. Two handlers then show or hide those groups from the current
 * setting values, rerunning on both user selection changes and setting-load events. The distance
 * page sends general ECU commands from its reset buttons.
 */
using FenleLin;
using FenleLin.ECUCom;
using FenleLin.ECUGuiCtrl;
using FenleLin.Helpers;
using CaltaVex;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace main
{
    public partial class Main : Form
    {
        /// <summary>
        /// Registers the start/warmup/ASE page. Its controls are created by the CreatePageEvent
        /// handler, not at registration.
        /// </summary>
        private void AddSettingsPage_FuelStartWarmup(TreeNode treeNodeParent)
        {
            SettingsPanelPage SettingsPage = new SettingsPanelPage("Start/warmup/ase", this, "settings-fuel-fuel_start_warmup_ase", 94);

            AddSettingsPage(SettingsPage, treeNodeParent);

            SettingsPage.CreatePageEvent += delegate (Object a, EventArgs b)
            {
                AutoFormGenerator FormGen = new AutoFormGenerator(SettingsPage);

                //========================== START FUEL
                FormGen.AddGroupBox("Start fuel");
                
                // Each dynamic table is found by its settings name through CreateLinkTableHelper
                // and placed under the group box added just before it. The "X"/"Y" axis captions
                // are passed as given.
                LinkedTableControllerDynamicTable StartFuelLTCDT = CreateLinkTableHelper("Fuel Crank Table", FormGen);
                FormGen.AddTableController(StartFuelLTCDT, "Cranking fuel", "% of normal fueling", "X", "Y");

                //========================== WARMUP 
                FormGen.AddGroupBox("Warmup enrichment");

                LinkedTableControllerDynamicTable FuelWarmupLTCDT = CreateLinkTableHelper("Fuel Warmup Table", FormGen);
                FormGen.AddTableController(FuelWarmupLTCDT, "Warmup fuel", "Trim (+/- %)", "X", "Y");

                //========================== ASE 
                FormGen.AddGroupBox("Afterstart enrichment (ASE)");
                
                LinkedTableControllerDynamicTable FuelASELTCDT = CreateLinkTableHelper("Fuel ASE Table", FormGen);
                FormGen.AddTableController(FuelASELTCDT, "Afterstart enrichment", "Trim (+/- %)", "X", "Y");

                // Called once, after every group box and table has been added, so the layout
                // covers the whole page.
                FormGen.ArangeControls();
            };
        }

        /// <summary>
        /// Registers the general fuel injection page. When the page is created, its handlers decide
        /// which item groups are visible from the injector, flow, dead time, pressure, AFR and
        /// hardware settings.
        /// </summary>
        private void AddSettingsPage_FuelInjGeneral(TreeNode treeNodeParent)
        {
            SettingsPanelPage SettingsPage = new SettingsPanelPage("Fuel general", this, "settings-fuel-fuel_inj_general", 95);

            AddSettingsPage(SettingsPage, treeNodeParent);

            SettingsPage.CreatePageEvent += delegate (Object a, EventArgs b)
            {
                AutoFormGenerator FormGen = new AutoFormGenerator(SettingsPage);
                FormGen.AddGroupBox("General fuel injection settings");

                //========================== FUEL INJECTION METHOD
                LinkedComboBox FuelInjMethodCombo = new LinkedComboBox();

                // The option values are the stored setting codes, not list positions, and they are
                // not in display order: disabled is 255 and "Group 360°" is 7. The distribution
                // handler below tests the stored value 5 for manual distribution.
                FuelInjMethodCombo.AddOption("Fuel injection disabled", 255);
                FuelInjMethodCombo.AddOption("Simultaneous 720°", 0);
                FuelInjMethodCombo.AddOption("Group 720°", 1);
                FuelInjMethodCombo.AddOption("Group 360°", 7);
                FuelInjMethodCombo.AddOption("Group 180°", 8);
                FuelInjMethodCombo.AddOption("Sequential 360° (4-stroke)", 2);
                FuelInjMethodCombo.AddOption("Sequential 360° (2-stroke/wankel)", 6);
                FuelInjMethodCombo.AddOption("Sequential 720°", 3);
                FuelInjMethodCombo.AddOption("Sequential 720° without sync", 4);
                FuelInjMethodCombo.AddOption("Manual injection distribution (advanced)", 5);
        
                // Linking gives the combo its Setting object, which the visibility handlers read
                // later in this delegate.
                FuelInjMethodCombo.Link(settingsHandler["Fuel Injmethod"]);

                FormGen.AddOneLineItem(FuelInjMethodCombo, "Injection method");

                //========================== MULTIPLY LAMBDA
                LinkedComboBox EnrMulNormEnable = new LinkedComboBox();
                EnrMulNormEnable.AddOption("Disable", 0);
                EnrMulNormEnable.AddOption("Enable", 1);
                EnrMulNormEnable.Link(settingsHandler["Multiply Lambda"]);
               
                FormGen.AddOneLineItem(EnrMulNormEnable, "Multiply lambda");

                //========================== USE MAP SENSOR
                LinkedComboBox UseMAPSensor = new LinkedComboBox();
                UseMAPSensor.AddOption("Yes", 0);
                // The stored value is 0 when the sensor is used; the disable choice writes 170,
                // not 1.
                UseMAPSensor.AddOption("Disable MAP sensor (only for TPS-based fuel)", 170);

                UseMAPSensor.Link(settingsHandler["Fuel Multiply MAP disable"]);

                FormGen.AddOneLineItem(UseMAPSensor, "Use MAP-sensor");

                //========================== STAGED FUEL
                LinkedComboBox FuelSecFuelEnableCombo = new LinkedComboBox();
                FuelSecFuelEnableCombo.AddOption("Disable", 0);
                FuelSecFuelEnableCombo.AddOption("Enable", 1);
                FuelSecFuelEnableCombo.Link(settingsHandler["SecFuel Enable"]);
                FormGen.AddOneLineItem(FuelSecFuelEnableCombo, "Staged injection");

                //========================== FUEL TYPE
                FormGen.AddGroupBox("Fuel type");

                LinkedComboBox FuelStoichAFRCombo = new LinkedComboBox();
                // Fixed fuels store the stoichiometric AFR times ten, for example 14.7 becomes 147
                // and 9.0 becomes 90. The two mode entries that follow use the codes 1 and 2
                // instead.
                FuelStoichAFRCombo.AddOption("Gasoline (14.7)", 147);
                FuelStoichAFRCombo.AddOption("E100 (9.0)", 90);
                FuelStoichAFRCombo.AddOption("E85 (9.7)", 97);
                FuelStoichAFRCombo.AddOption("E75 (10.2)", 102);
                FuelStoichAFRCombo.AddOption("E10 (14.1)", 141);
                FuelStoichAFRCombo.AddOption("Methanol (6.4)", 64);

                FuelStoichAFRCombo.AddOption("Flex fuel (requires ethanol sensor)", 1);
                FuelStoichAFRCombo.AddOption("Custom setting", 2);

                FuelStoichAFRCombo.Link(settingsHandler["Fuel StoichAFR"]);

                FormGen.AddOneLineItem(FuelStoichAFRCombo, "Fuel stoich AFR");

                // Item group 900: InjectorPeakHoldUpdate shows this table only when the stored AFR
                // code is 2 (custom setting).
                LinkedTableControllerDynamicTable FuelStoichAFRTable = CreateLinkTableHelper("MainFuel Fuel AFR Table", FormGen);
                FormGen.AddTableController(FuelStoichAFRTable, "Fuel stoich AFR", "(AFR)", "X", "Y", 900);

                //========================== FUELDENSITY CORR
                LinkedComboBox FuelDensityEnableCombo = new LinkedComboBox();
                FuelDensityEnableCombo.AddOption("Disabled", 0);
                FuelDensityEnableCombo.AddOption("Enabled", 1);
                FuelDensityEnableCombo.Link(settingsHandler["Fuel Primary Density Enable"]);
                // Item group 901: the density switch is shown only for AFR code 1 (flex fuel) or 2
                // (custom).
                FormGen.AddOneLineItem(FuelDensityEnableCombo, "Density Correction", "", 901);

                LinkedTableControllerDynamicTable FuelDensityTable = CreateLinkTableHelper("Fuel Primary Density Table", FormGen);
                // Item group 902 is shown only when group 901 is visible and density correction is
                // non-zero.
                FormGen.AddTableController(FuelDensityTable, "Fuel Density", "kg/m3", "X", "Y", 902);

                FormGen.AddGroupBox("Note about FenleLin MINI/STREET and low impedance injectors");
                // The note sits in item group 55, which InjectorPeakHoldUpdate shows only when
                // settingsHandler reports STREET or MINI hardware.
                Label FuelMAXXSTREETInjectorInfo = new Label();
                FuelMAXXSTREETInjectorInfo.ForeColor = Color.White;
                FuelMAXXSTREETInjectorInfo.AutoSize = true;
                FuelMAXXSTREETInjectorInfo.Text = "When low impedance injectors (<8ohm) are used with FenleLin MINI/STREET power resistors \nmust be fitted in series with the injectors, otherwise the injectors can be damaged.\nRefer to the manual on when and how to do this.";
     
                FormGen.AddOneLineItem(FuelMAXXSTREETInjectorInfo, "", "", 55);

                FormGen.AddGroupBox("Injector settings");
                // "User defined" is stored as 0. Any other value means a predefined injector,
                // which hides the manual injector detail groups and triggers a load from the
                // injector's predef file when the user commits a choice.
                LinkedComboBox InjPreDefCombo = new LinkedComboBox();
                InjPreDefCombo.AddOption("User defined", 0x00);
                predefHandler.AddPredefToCombo(ref InjPreDefCombo, "injector");
                InjPreDefCombo.Link(settingsHandler["Fuel InjectorPredef"]);

                FormGen.AddOneLineItem(InjPreDefCombo, "Injector");

                // Placed after the combo's description text and empty by default.
                // InjectorPeakHoldUpdate fills it with a warning in one hardware case.
                Label injTypeLabel = new Label();
                injTypeLabel.Text = "";
                injTypeLabel.ForeColor = Color.OrangeRed;
                injTypeLabel.Width = 500;
                FormGen.AddControlAfterDescText(InjPreDefCombo, injTypeLabel);

                //========================== USE PEAK-HOLD
                LinkedComboBox InjUsePHCombo = new LinkedComboBox();
                InjUsePHCombo.AddOption("Disabled", 0);
                InjUsePHCombo.AddOption("Enabled", 1);
                InjUsePHCombo.Link(settingsHandler["Fuel Injdrv Use PHDriver"]);

                // Item group 61 is shown only for a user-defined injector, and is hidden again on
                // STREET or MINI hardware.
                FormGen.AddOneLineItem(InjUsePHCombo, "Peak-Hold drivers", "", 61);

                //========================== PEAK/HOLD
                LinkedNumericTextBox InjPeakCurrentEdit = new LinkedNumericTextBox();
                
                InjPeakCurrentEdit.Link(settingsHandler["Fuel Injdrv Peakcurrent"]);

                // Peak and hold current share item group 62, so they appear together only when
                // peak-hold drivers are enabled on a user-defined injector.
                FormGen.AddOneLineItem(InjPeakCurrentEdit, "Peak current", "mA", 62);

                LinkedNumericTextBox InjHoldCurrentEdit = new LinkedNumericTextBox();
                
                InjHoldCurrentEdit.Link(settingsHandler["Fuel Injdrv Holdcurrent"]);

                FormGen.AddOneLineItem(InjHoldCurrentEdit, "Hold current", "mA", 62);

                //========================== INJECTORS PER OUTPUT
                LinkedComboBox InjFlowSplitCombo = new LinkedComboBox();
                InjFlowSplitCombo.AddOption("1 injector per output", 1);
                InjFlowSplitCombo.AddOption("2 injectors per output", 2);
                InjFlowSplitCombo.AddOption("3 injectors per output", 3);
                InjFlowSplitCombo.Link(settingsHandler["MainFuel Injectors Per Output"]);

                FormGen.AddOneLineItem(InjFlowSplitCombo, "Injectors per output", "(number of primary injectors on each output)");

                //========================== INJFLOW/CYL
                LinkedComboBox InjFlowCountCylCombo = new LinkedComboBox();
                InjFlowCountCylCombo.AddOption("1 injector per cylinder", 1);
                InjFlowCountCylCombo.AddOption("2 injectors per cylinder", 2);
                InjFlowCountCylCombo.AddOption("3 injectors per cylinder", 3);

                InjFlowCountCylCombo.Link(settingsHandler["MainFuel Injectors Per Cylinder"]);

                FormGen.AddOneLineItem(InjFlowCountCylCombo, "Injectors per cylinder", "(number of primary injectors per cylinder)");

                //========================== INJECTOR FLOW
                FormGen.AddGroupBox("Injector flow settings");

                // The stored source code picks the visible flow entry in InjectorPeakHoldUpdate. 1
                // shows the pressure list (group 24) and 2 shows the flow table (group 25); 0 or
                // any other value shows the single flow box (group 23).
                LinkedComboBox InjFlowSrcCombo = new LinkedComboBox();
                InjFlowSrcCombo.AddOption("Fixed flow with default pressure compensation", 0);
                InjFlowSrcCombo.AddOption("Flow/pressure list", 1);
                InjFlowSrcCombo.AddOption("Flow table", 2);

                InjFlowSrcCombo.Link(settingsHandler["Primary Injectors Flow Source"]);

                // Item group 2 is shared by this combo, the dead time method combo and the
                // pulsewidth adder combo, so all three appear together, only for a user-defined
                // injector.
                FormGen.AddOneLineItem(InjFlowSrcCombo, "Injector flow tracking", "", 2);

          
                LinkedNumericTextBox AFRMaintFlow = new LinkedNumericTextBox();
                AFRMaintFlow.Link(settingsHandler["Fuel Injflow"]);

                FormGen.AddOneLineItem(AFRMaintFlow, "Injector flow", "cc/min (@ 3bar/43.5psi fuel pressure)", 23);

                // Unlike the dynamic tables, this list controller is built from two separate
                // settings, one for the pressure points on the X axis and one for the flow points,
                // plus the handlers it is given below. It is item group 24.
                LinkedTableController AFRMaintFlowTable = new LinkedTableController();
                AFRMaintFlowTable.XAxisSettObj = settingsHandler["Primary Injector Flow Pressure Pt"];
                AFRMaintFlowTable.DataTableSettObj = settingsHandler["Primary Injector Flow Flow Pt"];
                AFRMaintFlowTable.XAxisDataSourceIndex = realtimeDataHandler["Primary fuel pressure"].Index; // Use primary fuel pressure sensor
                AFRMaintFlowTable.RealtimeDataHandler = realtimeDataHandler;
                AFRMaintFlowTable.FormGenerator = FormGen;
                AFRMaintFlowTable.SettingsHandler = settingsHandler;
                AFRMaintFlowTable.FreezeFrameHandler = freezeFrameHandler;
            
                // The axis caption takes Units.PressureUnit() once, at page creation.
                FormGen.AddTableController(AFRMaintFlowTable, "Injector flow", "Flow (cc/min)", "Fuel pressure (" + Units.PressureUnit() + ")", 24);

                LinkedTableControllerDynamicTable MainFuelFlowLTCDT = CreateLinkTableHelper("Primary Injector Flow Flow Table", FormGen);
                FormGen.AddTableController(MainFuelFlowLTCDT, "Injector flow", "Flow (cc/min)", "X", "Y", 25);

                //========================== RAIL PRESSURE SOURCE
                LinkedComboBox RailPressureSrcCombo = new LinkedComboBox();
                // Codes 0 and 3 are the fixed-value modes; InjectorPeakHoldUpdate shows the fuel
                // pressure box (group 22) only for these two. The tracking selector's own group 21
                // is always shown.
                RailPressureSrcCombo.AddOption("Fixed value, vacuum/boost tracking", 0);
                RailPressureSrcCombo.AddOption("Fixed value, fixed pressure", 3);
                RailPressureSrcCombo.AddOption("Fuel pressure sensor 1 tracking", 1);
                RailPressureSrcCombo.AddOption("Fuel pressure sensor 2 tracking", 2);

                RailPressureSrcCombo.Link(settingsHandler["Primary Injectors FuelPressure Source"]);

                FormGen.AddOneLineItem(RailPressureSrcCombo, "Fuel pressure tracking", "", 21);

                //========================== FUEL RAIL PRESSURE
                LinkedNumericTextBox FuelPressure = new LinkedNumericTextBox();
                FuelPressure.Link(settingsHandler["Fuel pressureadj"]);

                FormGen.AddOneLineItem(FuelPressure, "Fuel pressure", "bar", 22);

                //========================== DEADTIME
                FormGen.AddGroupBox("Injector dead time settings");

                LinkedComboBox DeadTimeTypeCombo = new LinkedComboBox();
                // Stored 0 shows the voltage list (group 3); any non-zero value shows the voltage
                // and pressure table (group 4).
                DeadTimeTypeCombo.AddOption("List (voltage dependant)", 0);
                DeadTimeTypeCombo.AddOption("Table (voltage + fuel pressure dependant)", 1);

                DeadTimeTypeCombo.Link(settingsHandler["Primary Injectors Deadtime Type"]);

                FormGen.AddOneLineItem(DeadTimeTypeCombo, "Dead time entry method", "", 2);
                
                LinkedTableController InjDeadTimeLTC = new LinkedTableController();
                InjDeadTimeLTC.XAxisSettObj = settingsHandler["Fuel Injdeadtime BattVPt"];
                InjDeadTimeLTC.DataTableSettObj = settingsHandler["Fuel Injdeadtime TimePt"];
                InjDeadTimeLTC.XAxisDataSourceIndex = realtimeDataHandler["Battery voltage"].Index; // Use "Battery voltage" data
                InjDeadTimeLTC.RealtimeDataHandler = realtimeDataHandler;
                InjDeadTimeLTC.FormGenerator = FormGen;
                InjDeadTimeLTC.SettingsHandler = settingsHandler;
                InjDeadTimeLTC.FreezeFrameHandler = freezeFrameHandler;
                FormGen.AddTableController(InjDeadTimeLTC, "Injector dead time", "Dead time (ms)", "Voltage (V)", 3);

                // Item group 4, the table form of the dead time.
                LinkedTableControllerDynamicTable InjDeadTimeLTCDT = CreateLinkTableHelper("InjDeadTime Primary Table", FormGen);
                FormGen.AddTableController(InjDeadTimeLTCDT, "Dead time", "(ms)", "X", "Y", 4);

                //========================== ADDER
                LinkedComboBox FuelPWAdderEnableCombo = new LinkedComboBox();
                // Item group 41 (the added-time table) is shown only when this is non-zero and the
                // injector is user defined.
                FuelPWAdderEnableCombo.AddOption("None", 0);
                FuelPWAdderEnableCombo.AddOption("Enabled", 1);
                FuelPWAdderEnableCombo.Link(settingsHandler["Fuel PW Adder Enable"]);
                
                FormGen.AddOneLineItem(FuelPWAdderEnableCombo, "Pulsewidth adder", "", 2);

                LinkedTableControllerDynamicTable FuelPWAdderLTCDT = CreateLinkTableHelper("Fuel PW Adder Table", FormGen);
                FormGen.AddTableController(FuelPWAdderLTCDT, "Added time", "(ms)", "X", "Y", 41);

                //========================== INJECTION ANGLE
                FormGen.AddGroupBox("Injection event angle");

                LinkedComboBox FuelInjEventAngleRef = new LinkedComboBox();
                FuelInjEventAngleRef.AddOption("Before TDC", 0);
                FuelInjEventAngleRef.AddOption("After TDC", 1);

                FuelInjEventAngleRef.Link(settingsHandler["Inj Event Ref"]);

                FormGen.AddOneLineItem(FuelInjEventAngleRef, "Angle Reference");

                LinkedComboBox FuelInjEventAngleEdge = new LinkedComboBox();
                FuelInjEventAngleEdge.AddOption("Start of injection", 0);
                FuelInjEventAngleEdge.AddOption("End of injection", 1);
                FuelInjEventAngleEdge.AddOption("Center of injection", 2);

                FuelInjEventAngleEdge.Link(settingsHandler["Inj Event Edge"]);

                FormGen.AddOneLineItem(FuelInjEventAngleEdge, "Event edge");

                LinkedTableControllerDynamicTable FuelInjAngleLTCDT = CreateLinkTableHelper("Fuel Injangle Angle Table", FormGen);
                FormGen.AddTableController(FuelInjAngleLTCDT, "Injection angle", "Angle", "X", "Y");

                //========================== MANUAL FUEL INJECTOR DISTRIBUTION
                FormGen.AddGroupBox("Manual injection distribution", 100);

                LinkedComboBox FuelE2OEntryCombo = new LinkedComboBox();
                FuelE2OEntryCombo.AddOption("Output number", 0);
                FuelE2OEntryCombo.AddOption("Outputs as bit fields", 1);

                FuelE2OEntryCombo.Link(settingsHandler["FuelInjCtrl E2O EntryMethod"]);

                FormGen.AddOneLineItem(FuelE2OEntryCombo, "Output entry method", "", 100);

                LinkedComboBox FuelE2OPerCycleCombo = new LinkedComboBox();
                FuelE2OPerCycleCombo.AddOption("1 injection per 720 degrees", 1);
                FuelE2OPerCycleCombo.AddOption("2 injections per 720 degrees", 2);
                FuelE2OPerCycleCombo.AddOption("3 injections per 720 degrees", 3);
                FuelE2OPerCycleCombo.AddOption("4 injections per 720 degrees", 4);

                FuelE2OPerCycleCombo.Link(settingsHandler["FuelInjCtrl E2O InjDiv"]);

                FormGen.AddOneLineItem(FuelE2OPerCycleCombo, "Fuel injection cycle", "", 100);

                // Creates twelve event rows bound to settings "FuelInjCtrl E2O 1" through
                // "FuelInjCtrl E2O 12", each in its own item group 100 + i. For example, i = 0
                // gives event 1 in group 100 and i = 11 gives event 12 in group 111.
                for (int i = 0; i < 12; i++)
                {
                    int injNumber = i + 1;


                    LinkedNumericTextBox LNumText = new LinkedNumericTextBox();
                    LNumText.Link(settingsHandler["FuelInjCtrl E2O " + injNumber.ToString()]);

                    FormGen.AddOneLineItem(LNumText, "Event " + injNumber.ToString() + " output number", "", (100 + i));
                }

                // Shows one event row per cylinder when the injection method code is 5 and hides
                // the rest of the twelve. For example, cylCount 4 shows groups 100–103 and then
                // hides 104–111; any other method hides all twelve. The show loop leaves injidx at
                // cylCount, which is where the hide loop resumes.
                EventHandler EnableDisableInjectionDistributionGroup = delegate (object sender, EventArgs e)
                {
                    int cylCount = settingsHandler["Engine Cylcount"].ValueIntNoScaleNativeUnit;
                    int injidx;

                    if (FuelInjMethodCombo.Setting.ValueIntNoScaleNativeUnit == 5)
                    {
                        for (injidx = 0; injidx < cylCount; injidx++)
                        {
                            FormGen.ShowItemGroup(injidx + 100);
                        }
                    }
                    else
                    {
                        // Starting the hide loop at 0 hides every row, including group 100 and
                        // with it the distribution group box and combos.
                        injidx = 0;
                    }

                    for (; injidx < 12; injidx++)
                    {
                        FormGen.HideItemGroup(injidx + 100);
                    }

                    FormGen.ArangeControls();
                };

                // Reruns on cylinder count changes, user selection of the method and loading of
                // the method setting, so the rows follow both edits and loaded files.
                settingsHandler["Engine Cylcount"].SettingChanged += EnableDisableInjectionDistributionGroup;
                FuelInjMethodCombo.SelectedIndexChanged += EnableDisableInjectionDistributionGroup;
                FuelInjMethodCombo.Setting.SettingLoaded += EnableDisableInjectionDistributionGroup;

                // Acts only on a user-committed choice. Index 0 (user defined) loads nothing. Any
                // other index loads that predef file's partial settings and then forces the dead
                // time method to 0 (list). The loaded event is raised afterwards so subscribers,
                // including InjectorPeakHoldUpdate, refresh from the new values. An index with no
                // predef file shows a message box instead.
                InjPreDefCombo.SelectionChangeCommitted += delegate (object sender, EventArgs e)
                {
                    int selindex = InjPreDefCombo.GetCurrentlySelectedIndex();

                    if (selindex != 0)
                    {
                        PredefFile pf = predefHandler.GetPredefFile(selindex, "injector");

                        if (pf != null)
                        {
                            settingsHandler.LoadPartialSettingsFromFile(pf.FilePath);
                            //Set deadtime type
                            DeadTimeTypeCombo.Setting.ValueIntNoScaleNativeUnit = 0;
                            DeadTimeTypeCombo.Setting.SendLoadedEvent();
                        }
                        else
                        {
                            MessageBox.Show("Could not find index " + selindex + "!!!");
                        }
                    }
                };

                // Recomputes visibility for the injector, flow, dead time, pressure, AFR and
                // hardware items: it hides them first, then shows those the current values call
                // for. It returns early while settings are loading; the LoadingCompleted
                // subscription below reruns it when loading finishes. For example, a user-defined
                // injector with peak-hold on, list dead time, flow source 1 and adder off shows
                // groups 2, 61, 62, 3 and 24.
                EventHandler InjectorPeakHoldUpdate = delegate (Object a, EventArgs b)
                {
                    if (settingsHandler.IsLoading) return;

                    FormGen.HideItemGroup(61);
                    FormGen.HideItemGroup(62);
                    FormGen.HideItemGroup(2);
                    FormGen.HideItemGroup(3);
                    FormGen.HideItemGroup(4);
                    FormGen.HideItemGroup(23);
                    FormGen.HideItemGroup(24);
                    FormGen.HideItemGroup(25);
                    // The pressure-tracking selector (group 21) stays visible in every case.
                    FormGen.ShowItemGroup(21);
                    FormGen.HideItemGroup(22);
                    FormGen.HideItemGroup(41);

                    // With a predefined injector, this block is skipped and the injector detail
                    // groups stay hidden.
                    if (InjPreDefCombo.Setting.ValueIntNoScaleNativeUnit == 0)
                    {
                        FormGen.ShowItemGroup(2);
                        FormGen.ShowItemGroup(61);

                        if (InjUsePHCombo.Setting.ValueIntNoScaleNativeUnit == 0)
                            FormGen.HideItemGroup(62);        
                        else
                            FormGen.ShowItemGroup(62);

                      
                        if (DeadTimeTypeCombo.Setting.ValueIntNoScaleNativeUnit == 0)
                        {
                            FormGen.ShowItemGroup(3);
                        }
                        else
                        {
                            FormGen.ShowItemGroup(4);
                        }

                        if (InjFlowSrcCombo.Setting.ValueIntNoScaleNativeUnit == 1)
                            FormGen.ShowItemGroup(24);
                        else if (InjFlowSrcCombo.Setting.ValueIntNoScaleNativeUnit == 2)
                            FormGen.ShowItemGroup(25);
                        else
                            FormGen.ShowItemGroup(23);

                        if (FuelPWAdderEnableCombo.Setting.ValueIntNoScaleNativeUnit != 0)
                            FormGen.ShowItemGroup(41);

                    }

                    //Fuel pressure source
                    if (RailPressureSrcCombo.Setting.ValueIntNoScaleNativeUnit == 0 || RailPressureSrcCombo.Setting.ValueIntNoScaleNativeUnit == 3)
                        FormGen.ShowItemGroup(22);

                    // Applied after the user-defined branch, so on STREET or MINI hardware the
                    // peak-hold items are hidden even if they were just shown.
                    if (settingsHandler.isSTREET || settingsHandler.isMINI)
                    {
                        FormGen.HideItemGroup(61);
                        FormGen.HideItemGroup(62);
                    }
                    // Hidden first and then re-shown only for AFR code 2, so switching away from
                    // "Custom setting" removes the table.
                    FormGen.HideItemGroup(900);
                    if (FuelStoichAFRCombo.Setting.ValueIntNoScaleNativeUnit == 2)
                        FormGen.ShowItemGroup(900);

                    FormGen.HideItemGroup(901);
                    FormGen.HideItemGroup(902);

                    // Both flex fuel (1) and custom (2) show the density switch; the density table
                    // also needs the switch to be non-zero.
                    if (FuelStoichAFRCombo.Setting.ValueIntNoScaleNativeUnit == 1 ||
                        FuelStoichAFRCombo.Setting.ValueIntNoScaleNativeUnit == 2)
                    {
                        FormGen.ShowItemGroup(901);

                        if (FuelDensityEnableCombo.Setting.ValueIntNoScaleNativeUnit != 0)
                            FormGen.ShowItemGroup(902);
                    }

                    // The entry limits are copied from each setting's MaxVal on every run,
                    // including after VersionUpdated, so they follow the current setting limits.
                    InjPeakCurrentEdit.MaxRange = settingsHandler["Fuel Injdrv Peakcurrent"].MaxVal;
                    InjHoldCurrentEdit.MaxRange = settingsHandler["Fuel Injdrv Holdcurrent"].MaxVal;

                    if (settingsHandler.isSTREET || settingsHandler.isMINI)
                        FormGen.ShowItemGroup(55);
                    else
                        FormGen.HideItemGroup(55);

                    injTypeLabel.Text = "";

                    // The warning needs all three conditions together: peak-hold stored as
                    // non-zero, a predefined injector, and STREET or MINI hardware. On that
                    // hardware the peak-hold combo is hidden, but its stored value still counts.
                    if (InjUsePHCombo.Setting.ValueIntNoScaleNativeUnit != 0 &&
                        InjPreDefCombo.Setting.ValueIntNoScaleNativeUnit != 0 &&
                        (settingsHandler.isSTREET || settingsHandler.isMINI))
                    {
                        injTypeLabel.Text = "This injector probably needs power resistors, refer to the manual.";
                    }

                    FormGen.ArangeControls();
                };

                // Each combo is hooked both to its UI selection change and to its setting's load
                // event, so visibility follows user edits and loaded values alike.
                InjUsePHCombo.SelectedIndexChanged += InjectorPeakHoldUpdate;
                settingsHandler["Fuel Injdrv Use PHDriver"].SettingLoaded += InjectorPeakHoldUpdate;

                InjPreDefCombo.SelectedIndexChanged += InjectorPeakHoldUpdate;
                settingsHandler["Fuel InjectorPredef"].SettingLoaded += InjectorPeakHoldUpdate;

                DeadTimeTypeCombo.SelectedIndexChanged += InjectorPeakHoldUpdate;
                DeadTimeTypeCombo.Setting.SettingLoaded += InjectorPeakHoldUpdate;

                RailPressureSrcCombo.SelectedIndexChanged += InjectorPeakHoldUpdate;
                RailPressureSrcCombo.Setting.SettingLoaded += InjectorPeakHoldUpdate;

                InjFlowSrcCombo.SelectedIndexChanged += InjectorPeakHoldUpdate;
                InjFlowSrcCombo.Setting.SettingLoaded += InjectorPeakHoldUpdate;

                FuelStoichAFRCombo.SelectedIndexChanged += InjectorPeakHoldUpdate;
                FuelStoichAFRCombo.Setting.SettingLoaded += InjectorPeakHoldUpdate;

                FuelDensityEnableCombo.SelectedIndexChanged += InjectorPeakHoldUpdate;
                FuelDensityEnableCombo.Setting.SettingLoaded += InjectorPeakHoldUpdate;

                FuelPWAdderEnableCombo.SelectedIndexChanged += InjectorPeakHoldUpdate;
                FuelPWAdderEnableCombo.Setting.SettingLoaded += InjectorPeakHoldUpdate;

                // LoadingCompleted reruns the handler after the loads it skipped during IsLoading;
                // VersionUpdated reruns it so the limits and hardware-dependent items refresh.
                settingsHandler.LoadingCompleted += InjectorPeakHoldUpdate;
                settingsHandler.VersionUpdated += InjectorPeakHoldUpdate;

                // Both handlers run once at creation so the first view matches the current
                // settings; each ends with its own ArangeControls call.
                InjectorPeakHoldUpdate(this, new EventArgs());
                EnableDisableInjectionDistributionGroup(this, new EventArgs());
            };
        }

        /// <summary>
        /// Registers the distance counter page, which holds the trip and odometer reset buttons and
        /// the distance source and reset options.
        /// </summary>
        private void AddSettingsPage_OdometerDistanceCounter(TreeNode treeNodeParent)
        {
            SettingsPanelPage SettingsPage = new SettingsPanelPage("Distance counters", this, "settings-wheel_transmission_speed-distance_counters", 96);

            AddSettingsPage(SettingsPage, treeNodeParent);

            SettingsPage.CreatePageEvent += delegate (Object a, EventArgs b)
            {
                AutoFormGenerator FormGen = new AutoFormGenerator(SettingsPage);

                FormGen.AddGroupBox("Reset trip/odometer");

                FormGenButton TripmeterResetButton = new FormGenButton();
                TripmeterResetButton.Visible = true;
                TripmeterResetButton.BackColor = Color.Transparent;
                TripmeterResetButton.Text = "Reset Tripmeter to zero";
                TripmeterResetButton.Width = 140;
        
                FormGen.AddOneLineItem(TripmeterResetButton, "");

                // Queues general ECU command 65 only while ecuComOnline is true. A click while
                // offline does nothing and shows no message.
                TripmeterResetButton.Click += delegate (object sender, EventArgs e)
                {
                    if (ecuComOnline)
                    {
                        AddGeneralECUCommand(65, 0, 0); //Reset to zero
                    }
                };

                FormGenButton OdometerResetButton = new FormGenButton();
                OdometerResetButton.Visible = true;
                OdometerResetButton.BackColor = Color.Transparent;
                OdometerResetButton.Text = "Reset Odometer to zero";
                OdometerResetButton.Width = 140;

                FormGen.AddOneLineItem(OdometerResetButton, "");

                // Same pattern as the trip button, with command 66.
                OdometerResetButton.Click += delegate (object sender, EventArgs e)
                {
                    if (ecuComOnline)
                    {
                        AddGeneralECUCommand(66, 0, 0); //Reset to zero
                    }
                };

                FormGen.AddGroupBox("Distance counter");

                LinkedComboBox DistSrcCombo = new LinkedComboBox();
                DistSrcCombo.AddOption("Undriven wheels", 0);
                DistSrcCombo.AddOption("Driven wheels", 1);
                DistSrcCombo.AddOption("VSS (old system)", 2);
                DistSrcCombo.Link(settingsHandler["Distance Source"]);

                FormGen.AddOneLineItem(DistSrcCombo, "Distance source");

                LinkedComboBox DistRstCombo = new LinkedComboBox();
                // The rollover caption follows Units.ImperialUnits at page creation (50 km is
                // about 31 miles). The stored value is 0 in both cases.
                if (Units.ImperialUnits)
                    DistRstCombo.AddOption("Never (rollover at 31 miles)", 0);
                else
                {
                    DistRstCombo.AddOption("Never (rollover at 50km)", 0);
                }
                DistRstCombo.AddOption("Stationary over 2 sec", 1);
                DistRstCombo.AddOption("Launch control input", 2);
                DistRstCombo.AddOption("Clutch input", 3);

                DistRstCombo.Link(settingsHandler["Distance Counter Reset"]);

                FormGen.AddOneLineItem(DistRstCombo, "Distance counter reset");

                // Lays out the page once every button and combo has been added.
                FormGen.ArangeControls();
            };
        }
    }
}
