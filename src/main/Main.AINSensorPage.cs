/*
 * Builds the settings form for analog sensor inputs. One method adds the block of controls for a
 * single input, and two page builders call it once per input of the CAN module temperature
 * channels and the 0-5V channels. Each linked control is bound to a setting whose key is made from
 * a base name, the sensor number and a suffix, so the controls, calibration buttons and preset
 * combo all read and write the same per-sensor settings. Controls are placed in numbered item
 * groups derived from the sensor number. One shared handler hides and shows those groups whenever
 * the class, preset, value type, error detection or digital-mode settings change, or when settings
 * loading completes.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Runtime.InteropServices;
using FenleLin;
using CaltaVex;
using TelveFen;
using System.Drawing.Imaging;
using FenleLin.Dialogs;
using System.Linq;
using FenleLin.Helpers;
using FenleLin.Misc;
using FenleLin.ECUGuiCtrl;
using FenleLin.ECUCom;

namespace main
{
    public partial class Main : Form
    {

        /// <summary>
        /// Appends one input's controls to formGen. The digital-input section is added only when
        /// settBaseName is "USERAIN" and SettingsPage is non-null. rawValueRTIndex and
        /// outputValueRTIndex are realtime data indexes handed to the table controllers and
        /// calibration dialogs. Item groups used: sensorNr (preset, resolution, offset), +10
        /// (calibration), +20 (label), +40 (class), +90 (unit), +100 (filter, supply, error
        /// detection), +200 (voltage limits) and +210 (fail safe value). The digital settings use
        /// the fixed groups 10000, 11000 and 12000. With the callers' sensor numbers 1 to 5 the
        /// groups of different sensors on one generator stay distinct: sensor 1 uses 1, 11, 41 and
        /// sensor 2 uses 2, 12, 42.
        /// </summary>
        private void AddAINSensorPage(AutoFormGenerator formGen,
                                      SettingsPanelPage SettingsPage, int sensorNr,
                                      AINFunctions.AINSensorClassInputTypes inputType,
                                      String settBaseName, string descName,
                                      ECUSetting dinDependancySetting,
                                      int rawValueRTIndex, int outputValueRTIndex)
        {
            formGen.AddGroupBox(descName);

            LinkedTextBox textBox = new LinkedTextBox();
            // Every setting lookup in this method builds its key as base name, space, sensor
            // number, space, suffix; for base "CANAIN" and sensor 3 this gives "CANAIN 3 Name".
            textBox.Link(settingsHandler[settBaseName + " " + sensorNr.ToString() + " Name"]);
            formGen.AddOneLineItem(textBox, "Description");

            LinkedComboBox UseAsCombo = null;
            LinkedComboBox DINLatchCombo = null;
            // Callers that pass a null page skip this whole section and leave UseAsCombo and
            // DINLatchCombo null, which the visibility handler and the event wiring below both
            // check for.
            if (settBaseName == "USERAIN" && SettingsPage != null)
            {
                UseAsCombo = new LinkedComboBox();
                // The stored value of the analog option depends on the input type: 0 for a plain
                // 0-5V input, 1 for the pullup variant. Value 2 is the digital mode that the
                // visibility handler tests for.
                if (inputType == AINFunctions.AINSensorClassInputTypes.WIRED_05V)
                    UseAsCombo.AddOption("Analog 0-5V input", 0);
                else
                    UseAsCombo.AddOption("Analog 0-5V input with 2.5k pullup", 1);
                UseAsCombo.AddOption("Digital input", 2);
                UseAsCombo.Link(settingsHandler[settBaseName + " " + sensorNr.ToString() + " UseInputAsDIN Enable"]);
                formGen.AddOneLineItem(UseAsCombo, "Use as");

                formGen.AddGroupBox("Digital input settings");
                LinkedComboBox DINActivLevelCombo = new LinkedComboBox();
                DINActivLevelCombo.AddOption("Active Low (Falling Edge)", 0);
                DINActivLevelCombo.AddOption("Active High (Rising Edge)", 1);
                DINActivLevelCombo.Link(settingsHandler[settBaseName + " " + sensorNr.ToString() + " UseInputAsDIN ActivLevel"]);
                // The digital settings use fixed group numbers that are not offset by sensorNr, so
                // the handler can toggle them as one set: 10000 for active level and function,
                // 11000 for latch, and 12000 for the second function.
                formGen.AddOneLineItem(DINActivLevelCombo, "Active Level", "", 10000);
                LinkedComboBox DINPinFuncCombo = new LinkedComboBox();
                AddDINOptions(DINPinFuncCombo, DinType.Virtual);
                DINPinFuncCombo.Link(settingsHandler[settBaseName + " " + sensorNr.ToString() + " UseInputAsDIN PinFunc"]);
                formGen.AddOneLineItem(DINPinFuncCombo, "Function", "", 10000);
                // The help buttons go into the same group as their combo, so they hide and show
                // together with it.
                AddDIN_CreateHelpButtons(DINPinFuncCombo, SettingsPage, formGen, 10000);
                LinkedComboBox DINPinFunc2Combo = new LinkedComboBox();
                AddDINOptions(DINPinFunc2Combo, DinType.Virtual);
                DINPinFunc2Combo.Link(settingsHandler[settBaseName + " " + sensorNr.ToString() + " UseInputAsDIN PinFunc2"]);
                formGen.AddOneLineItem(DINPinFunc2Combo, "Function 2", "", 12000);
                AddDIN_CreateHelpButtons(DINPinFunc2Combo, SettingsPage, formGen, 12000);
                DINLatchCombo = new LinkedComboBox();
                const bool hasBehavior1PWM = true;                
                AddECUDinLatchOptions(DINLatchCombo, hasBehavior1PWM);
                DINLatchCombo.Link(settingsHandler[settBaseName + " " + sensorNr.ToString() + " UseInputAsDIN Latch"]);
                formGen.AddOneLineItem(DINLatchCombo, "Latch", "", 11000);
            }

            formGen.AddGroupBox("Analog input");
            LinkedComboBox SensorClassCombo = new LinkedComboBox();
            AddSensorClass(SensorClassCombo, inputType);
            SensorClassCombo.Link(settingsHandler[settBaseName + " " + sensorNr.ToString() + " Class"]);
            // The class combo sits in group sensorNr+40. The visibility handler shows this group
            // in every mode except digital use.
            formGen.AddOneLineItem(SensorClassCombo, "Class", "", sensorNr + 40);
            LinkedComboBox SensorPreDefCombo = new LinkedComboBox();
            // The preset list passed to AddSensors depends only on whether this is a temperature
            // input.
            AddSensors(SensorPreDefCombo, inputType == AINFunctions.AINSensorClassInputTypes.WIRED_TEMP);
            SensorPreDefCombo.Link(settingsHandler[settBaseName + " " + sensorNr.ToString() + " Predef"]);
            formGen.AddOneLineItem(SensorPreDefCombo, "Sensor", "", sensorNr);
            // Pullup inputs get neither a unit field nor the supply-tracking combo below.
            if (inputType != AINFunctions.AINSensorClassInputTypes.WIRED_05V_PULLUP)
            {
                LinkedTextBox unitbox = new LinkedTextBox();
                unitbox.Link(settingsHandler[settBaseName + " " + sensorNr.ToString() + " Unit"]);
                formGen.AddOneLineItem(unitbox, "Unit", "", sensorNr + 90);
            }


            formGen.AddGroupBox("Input Settings");
            LinkedComboBox FilterCombo = new LinkedComboBox();
            // "None" stores 255 rather than 0. Every other option stores the number it displays.
            FilterCombo.AddOption("None", 255);
            FilterCombo.AddOption("4", 4);
            FilterCombo.AddOption("8", 8);
            FilterCombo.AddOption("16", 16);
            FilterCombo.AddOption("32", 32);
            FilterCombo.AddOption("64", 64);
            FilterCombo.Link(settingsHandler[settBaseName + " " + sensorNr.ToString() + " Filter"]);
            // The filter shares group sensorNr+100 with the supply combo and the error-detection
            // box, so all of them appear only when an enabled analog class is selected.
            formGen.AddOneLineItem(FilterCombo, "Filter", "", sensorNr + 100);
            if (inputType != AINFunctions.AINSensorClassInputTypes.WIRED_05V_PULLUP)
            {
                LinkedComboBox Use5VSupplyCombo = new LinkedComboBox();
                Use5VSupplyCombo.AddOption("Disabled", 0);
                Use5VSupplyCombo.AddOption("5V Supply", 1);
                Use5VSupplyCombo.AddOption("5V2 Supply", 2);
                Use5VSupplyCombo.Link(settingsHandler[settBaseName + " " + sensorNr.ToString() + " VoltageSource"]);
                formGen.AddOneLineItem(Use5VSupplyCombo, "Sensor supply tracking", "", sensorNr + 100);
            }

            LinkedComboBox ScaleCombo = new LinkedComboBox();
            AddScaleSettingsToComboBox(ScaleCombo);
            ScaleCombo.Link(settingsHandler[settBaseName + " " + sensorNr.ToString() + " Scale"]);
            // Resolution and offset sit in group sensorNr, which is shown only in the handler's
            // "table available" branch. The NTC dialog and the preset combo both reset this Scale
            // setting to 0 before they fill the tables.
            formGen.AddOneLineItem(ScaleCombo, "Resolution", "", sensorNr);
            LinkedNumericTextBox OffsetTextbox = new LinkedNumericTextBox();
            OffsetTextbox.Link(settingsHandler[settBaseName + " " + sensorNr.ToString() + " Offset"]);
            formGen.AddOneLineItem(OffsetTextbox, "Offset adjustment", "", sensorNr);
            Label label2 = new Label();
            label2.AutoSize = true;
            label2.Text = "Used as digital input";
            // This label is in group sensorNr+20, and the visibility handler hides that group in
            // every branch.
            formGen.AddOneLineItem(label2, "", "", sensorNr + 20);

            // The box's group number, 100+sensorNr, is the same as the group of the filter and the
            // error-detection combo, so the heading hides together with them.
            formGen.AddGroupBox("Error detection", 100 + sensorNr);
            LinkedComboBox FailSafeEnableCombo = new LinkedComboBox();
            FailSafeEnableCombo.AddOption("Disabled", 0);
            FailSafeEnableCombo.AddOption("Failsafe value", 1);
            FailSafeEnableCombo.AddOption("Set error code", 2);
            FailSafeEnableCombo.AddOption("Failsafe value+Error code", 3);
            FailSafeEnableCombo.Link(settingsHandler[settBaseName + " " + sensorNr.ToString() + " Failsafe Enable"]);
            // Stored values: 0 turns detection off; any nonzero value shows the voltage limits; 1
            // or 3 also shows the fail safe output value (see the handler's default branch).
            formGen.AddOneLineItem(FailSafeEnableCombo, "Error detection", "", sensorNr + 100);
            LinkedNumericTextBox FSMinTextbox = new LinkedNumericTextBox();
            FSMinTextbox.Link(settingsHandler[settBaseName + " " + sensorNr.ToString() + " Failsafe Min Volt"]);
            formGen.AddOneLineItem(FSMinTextbox, "Error below voltage", "", sensorNr + 200);
            LinkedNumericTextBox FSMaxTextbox = new LinkedNumericTextBox();
            FSMaxTextbox.Link(settingsHandler[settBaseName + " " + sensorNr.ToString() + " Failsafe Max Volt"]);
            formGen.AddOneLineItem(FSMaxTextbox, "Error above voltage", "", sensorNr + 200);
            LinkedNumericTextBox FSDefaultTextbox = new LinkedNumericTextBox();
            FSDefaultTextbox.Link(settingsHandler[settBaseName + " " + sensorNr.ToString() + " Failsafe Default"]);
            formGen.AddOneLineItem(FSDefaultTextbox, "Fail safe output value", "", sensorNr + 210);


            // Group 10+sensorNr holds this box, the value-type combo, the calibration buttons and
            // the table. The handler hides the group when a preset sensor is selected.
            formGen.AddGroupBox("Sensor calibration table", 10 + sensorNr);
            LinkedComboBox ConverterCombo = new LinkedComboBox();
            // Temperature inputs offer only value type 1. Other inputs offer 0, 2 and 3, and value
            // 0 is the case in which the handler shows the unit field.
            if (inputType == AINFunctions.AINSensorClassInputTypes.WIRED_TEMP)
            {
                ConverterCombo.AddOption("Temperature", 1);
            }
            else
            {
                ConverterCombo.AddOption("General purpose/No value conversion", 0);
                ConverterCombo.AddOption("Absolute pressure, enter kPa, display localized (kPa or PSI)", 2);
                ConverterCombo.AddOption("Relative pressure, enter kPa, display localized (kPa or PSI)", 3);

            }
            ConverterCombo.Link(settingsHandler[settBaseName + " " + sensorNr.ToString() + " Converter"]);
            formGen.AddOneLineItem(ConverterCombo, "Value type", "", sensorNr + 10);
            if (inputType == AINFunctions.AINSensorClassInputTypes.WIRED_TEMP)
            {
                FormGenButton calNTCButton = new FormGenButton();
                calNTCButton.BackColor = Color.Transparent;
                calNTCButton.Text = "NTC sensor setup";
                calNTCButton.Width = 160;
                calNTCButton.Height = 22;
                // When the NTC dialog returns OK, the handler resets Scale to 0 and raises its
                // loaded event. It then writes 18 entries: Table Value receives the dialog's
                // temperatures, and Table Voltage receives the dialog's resistances converted by
                // ECUStatic.ResistanceToVoltage.
                calNTCButton.Click += delegate (object sender, EventArgs e)
                {
                    NTCCalDlg calDlg = new NTCCalDlg();
                    if (calDlg.ShowDialog() == DialogResult.OK)
                    {
                        settingsHandler[settBaseName + " " + sensorNr.ToString() + " Scale"].ValueIntNoScaleNativeUnit = 0;
                        settingsHandler[settBaseName + " " + sensorNr.ToString() + " Scale"].SendLoadedEvent();
                        // The count of 18 is fixed. It is used as the index into both dialog lists
                        // and both setting tables, entries 0 to 17.
                        for (int i = 0; i < 18; i++)
                        {
                            settingsHandler[settBaseName + " " + sensorNr.ToString() + " Table Value"].GetList().SetValueNativeUnit(i, calDlg.TempereatureList[i]);
                            settingsHandler[settBaseName + " " + sensorNr.ToString() + " Table Voltage"].GetList().SetValueNativeUnit(i, ECUStatic.ResistanceToVoltage(calDlg.ResistanceList[i]));
                        }
                        // Each table raises its loaded event once, after all entries have been
                        // written, not once per entry.
                        settingsHandler[settBaseName + " " + sensorNr.ToString() + " Table Value"].SendLoadedEvent();
                        settingsHandler[settBaseName + " " + sensorNr.ToString() + " Table Voltage"].SendLoadedEvent();
                    }

                };
                formGen.AddOneLineItem(calNTCButton, "NTC sensor calibration", "", 10 + sensorNr);
                // For temperature inputs the controller's x axis is the Table Value (temperature)
                // setting and its data table is Table Voltage. Resistance-sensor mode is on, and
                // the x-axis realtime source is outputValueRTIndex. The other branch swaps the two
                // table roles and uses rawValueRTIndex.
                LinkedTableController tableController = new LinkedTableController();
                tableController.XAxisSettObj = settingsHandler[settBaseName + " " + sensorNr.ToString() + " Table Value"];
                tableController.DataTableSettObj = settingsHandler[settBaseName + " " + sensorNr.ToString() + " Table Voltage"];
                tableController.XAxisDataSourceIndex = outputValueRTIndex;
                tableController.ResistanceSensor = true;
                tableController.RealtimeDataHandler = this.realtimeDataHandler;
                tableController.FormGenerator = formGen;
                tableController.SettingsHandler = this.settingsHandler;
                formGen.AddTableController(tableController, "Sensor resistance table:", "Resistance (ohm)", "Temperature (°C)", 10 + sensorNr);
            }
            else
            {
                FormGenButton calSimpleButton = new FormGenButton();
                calSimpleButton.BackColor = Color.Transparent;
                calSimpleButton.Text = "2 point calibration";
                calSimpleButton.Width = 120;
                calSimpleButton.Height = 22;
                FormGenButton calSimpleButton2 = new FormGenButton();
                calSimpleButton2.BackColor = Color.Transparent;
                calSimpleButton2.Text = "3 point calibration";
                calSimpleButton2.Width = 120;
                calSimpleButton2.Height = 22;

                // Both calibration buttons share one line. Their click handlers are attached
                // further down, after the table controller has been added.
                formGen.AddOneLineItem(calSimpleButton, "Linear sensor calibration", "", 10 + sensorNr, calSimpleButton2);
                LinkedTableController tableController = new LinkedTableController();
                tableController.XAxisSettObj = settingsHandler[settBaseName + " " + sensorNr.ToString() + " Table Voltage"];
                tableController.DataTableSettObj = settingsHandler[settBaseName + " " + sensorNr.ToString() + " Table Value"];
                tableController.RealtimeDataHandler = this.realtimeDataHandler;
                tableController.FormGenerator = formGen;
                tableController.SettingsHandler = this.settingsHandler;
                tableController.XAxisDataSourceIndex = rawValueRTIndex;
                formGen.AddTableController(tableController, "Sensor voltage to value table:", "Value (*)", "Voltage (V)", 10 + sensorNr);


                // The dialog is seeded with the first and last entries of the current value and
                // voltage tables. Its output range comes from the Table Value setting's MinVal and
                // MaxVal, and it receives the realtime handler and raw-value index.
                calSimpleButton.Click += delegate (object sender, EventArgs e)
                {
                    TwoPointAINCalibDlg calDlg = new TwoPointAINCalibDlg();
                    SettingListInt16 ValueList = settingsHandler[settBaseName + " " + sensorNr.ToString() + " Table Value"].GetList();
                    calDlg.MinValue = ValueList[0];
                    calDlg.MaxValue = ValueList[ValueList.Size - 1];
                    SettingListInt16 VoltageList = settingsHandler[settBaseName + " " + sensorNr.ToString() + " Table Voltage"].GetList();
                    calDlg.MinVoltage = VoltageList[0];
                    // The last voltage entry is indexed with the value list's size, so both tables
                    // are treated as having the same length.
                    calDlg.MaxVoltage = VoltageList[ValueList.Size - 1];
                    calDlg.RtDataHandler = realtimeDataHandler;
                    calDlg.RawValueDataIndex = rawValueRTIndex;
                    calDlg.SetMinMaxOutputRange(settingsHandler[settBaseName + " " + sensorNr.ToString() + " Table Value"].MinVal, settingsHandler[settBaseName + " " + sensorNr.ToString() + " Table Value"].MaxVal);

                    if (calDlg.ShowDialog() == DialogResult.OK)
                    {
                        double StartValue, EndValue, StartVoltage, EndVoltage;
                        // If the dialog's min voltage is above its max voltage, as with a sensor
                        // whose voltage falls as its value rises, the pairs are swapped. This
                        // keeps the voltage axis ascending while each voltage stays with its
                        // value. Example: min 4.5 V at value 0 and max 0.5 V at value 100 become
                        // start 0.5 V at 100 and end 4.5 V at 0.
                        if (calDlg.MinVoltage > calDlg.MaxVoltage)
                        {
                            EndValue = calDlg.MinValue;
                            StartValue = calDlg.MaxValue;
                            EndVoltage = calDlg.MinVoltage;
                            StartVoltage = calDlg.MaxVoltage;
                        }
                        else
                        {
                            StartValue = calDlg.MinValue;
                            EndValue = calDlg.MaxValue;
                            StartVoltage = calDlg.MinVoltage;
                            EndVoltage = calDlg.MaxVoltage;
                        }
                        // Both tables are filled with evenly spaced points, each at fraction
                        // i/(Size-1) of the way from start to end. Example with Size 5, values 0
                        // to 100 and voltages 0.5 to 4.5: entry i=2 gets 50 and 2.5 V.
                        for (int i = 0; i < ValueList.Size; i++)
                        {
                            ValueList[i] = i * (EndValue - StartValue) / (ValueList.Size - 1) + StartValue;
                            VoltageList[i] = i * (EndVoltage - StartVoltage) / (ValueList.Size - 1) + StartVoltage;
                        }
                        settingsHandler[settBaseName + " " + sensorNr.ToString() + " Table Value"].SendLoadedEvent();
                        settingsHandler[settBaseName + " " + sensorNr.ToString() + " Table Voltage"].SendLoadedEvent();
                    }

                };
                // The three-point dialog is seeded exactly like the two-point one. After OK it
                // also supplies a MidValue and a MidVoltage.
                calSimpleButton2.Click += delegate (object sender, EventArgs e)
                {
                    ThreePointAINCalibDlg calDlg = new ThreePointAINCalibDlg();
                    SettingListInt16 ValueList = settingsHandler[settBaseName + " " + sensorNr.ToString() + " Table Value"].GetList();
                    calDlg.MinValue = ValueList[0];
                    calDlg.MaxValue = ValueList[ValueList.Size - 1];
                    SettingListInt16 VoltageList = settingsHandler[settBaseName + " " + sensorNr.ToString() + " Table Voltage"].GetList();
                    calDlg.MinVoltage = VoltageList[0];
                    calDlg.MaxVoltage = VoltageList[ValueList.Size - 1];
                    calDlg.RtDataHandler = realtimeDataHandler;
                    calDlg.RawValueDataIndex = rawValueRTIndex;
                    calDlg.SetMinMaxOutputRange(settingsHandler[settBaseName + " " + sensorNr.ToString() + " Table Value"].MinVal, settingsHandler[settBaseName + " " + sensorNr.ToString() + " Table Value"].MaxVal);

                    if (calDlg.ShowDialog() == DialogResult.OK)
                    {
                        double StartValue, MidValue, EndValue, StartVoltage, MidVoltage, EndVoltage;
                        // This uses the same swap as the two-point case so that voltages ascend.
                        // The middle point stays in the middle either way.
                        if (calDlg.MinVoltage > calDlg.MaxVoltage)
                        {
                            EndValue = calDlg.MinValue;
                            MidValue = calDlg.MidValue;
                            StartValue = calDlg.MaxValue;
                            EndVoltage = calDlg.MinVoltage;
                            MidVoltage = calDlg.MidVoltage;
                            StartVoltage = calDlg.MaxVoltage;
                        }
                        else
                        {
                            StartValue = calDlg.MinValue;
                            MidValue = calDlg.MidValue;
                            EndValue = calDlg.MaxValue;
                            StartVoltage = calDlg.MinVoltage;
                            MidVoltage = calDlg.MidVoltage;
                            EndVoltage = calDlg.MaxVoltage;
                        }
                        // The three calibration points form the lookup that
                        // MiscStatic.interpTable_1Ds16 uses to turn each table voltage into its
                        // value.
                        double[] VoltageTable = { StartVoltage, MidVoltage, EndVoltage };
                        double[] ValueTable = { StartValue, MidValue, EndValue };
                        bool threePointRangeReached = false;
                        // Voltages are spaced evenly as in the two-point case, except that the
                        // first grid voltage above MidVoltage is replaced by MidVoltage, so the
                        // midpoint becomes an exact table entry. The flag limits this replacement
                        // to one entry. Example with Size 5 and points 0.5, 2.0 and 4.5 V: the
                        // grid 0.5, 1.5, 2.5, 3.5, 4.5 becomes 0.5, 1.5, 2.0, 3.5, 4.5.
                        for (int i = 0; i < ValueList.Size; i++)
                        {
                            double InputVoltage = i * (EndVoltage - StartVoltage) / (ValueList.Size - 1) + StartVoltage;
                            if (!threePointRangeReached && InputVoltage > MidVoltage)
                            {
                                InputVoltage = MidVoltage;
                                threePointRangeReached = true;
                            }
                            ValueList[i] = MiscStatic.interpTable_1Ds16(InputVoltage, VoltageTable, ValueTable);
                            VoltageList[i] = InputVoltage;
                        }
                        settingsHandler[settBaseName + " " + sensorNr.ToString() + " Table Value"].SendLoadedEvent();
                        settingsHandler[settBaseName + " " + sensorNr.ToString() + " Table Voltage"].SendLoadedEvent();
                    }

                };
            }
            // Registered on SelectionChangeCommitted, whereas the visibility handler uses
            // SelectedIndexChanged. Index 0 leaves the tables untouched. Any other index resets
            // Scale to 0 and refills the tables from that preset. Temperature presets receive only
            // the two tables; the other presets also receive the name, unit and converter
            // settings.
            SensorPreDefCombo.SelectionChangeCommitted += delegate (object sender, EventArgs e)
            {
                if (SensorPreDefCombo.GetCurrentlySelectedIndex() != 0)
                {
                    settingsHandler[settBaseName + " " + sensorNr.ToString() + " Scale"].ValueIntNoScaleNativeUnit = 0;
                    settingsHandler[settBaseName + " " + sensorNr.ToString() + " Scale"].SendLoadedEvent();
                    if (inputType == AINFunctions.AINSensorClassInputTypes.WIRED_TEMP)
                    {
                        FillPrefedNTCSensorTable(settingsHandler[settBaseName + " " + sensorNr.ToString() + " Table Voltage"], settingsHandler[settBaseName + " " + sensorNr.ToString() + " Table Value"], SensorPreDefCombo.GetCurrentlySelectedIndex());
                    }
                    else
                    {
                        ECUSetting tableV = settingsHandler[settBaseName + " " + sensorNr.ToString() + " Table Voltage"];
                        ECUSetting tableA = settingsHandler[settBaseName + " " + sensorNr.ToString() + " Table Value"];
                        ECUSetting name = settingsHandler[settBaseName + " " + sensorNr.ToString() + " Name"];
                        ECUSetting unit = settingsHandler[settBaseName + " " + sensorNr.ToString() + " Unit"];
                        ECUSetting converter = settingsHandler[settBaseName + " " + sensorNr.ToString() + " Converter"];
                        FillPrefedSensorTable(tableV, tableA, name, unit, converter, SensorPreDefCombo.GetCurrentlySelectedIndex());
                    }
                }
            };

            // The shared visibility handler reads the linked settings rather than the combo
            // display. It first hides every optional group, then shows groups by mode. Digital use
            // shows only the digital groups. Class 0 shows only the class combo. The listed
            // classes add the filter and error box. Any other class shows the full set. It then
            // re-lays out the form.
            EventHandler sensorCombo_SelectedIndexChanged = delegate (object sender, EventArgs e)
            {

                int AINSensorClassSelection = SensorClassCombo.Setting.ValueIntNoScaleNativeUnit;
                formGen.HideItemGroup(sensorNr + 90);
                formGen.HideItemGroup(sensorNr + 100);
                formGen.HideItemGroup(sensorNr + 200);
                formGen.HideItemGroup(sensorNr + 210);
                formGen.HideItemGroup(10000);
                formGen.HideItemGroup(11000);
                formGen.HideItemGroup(12000);
                // Digital use takes priority over the class selection. DINLatchCombo is non-null
                // whenever UseAsCombo is, because both are created in the same branch.
                if (UseAsCombo != null && UseAsCombo.Setting.ValueIntNoScaleNativeUnit == 2)
                {
                    formGen.HideItemGroup(sensorNr);
                    formGen.HideItemGroup(10 + sensorNr);
                    formGen.HideItemGroup(20 + sensorNr);
                    formGen.HideItemGroup(40 + sensorNr);
                    formGen.ShowItemGroup(10000);
                    formGen.ShowItemGroup(11000);
                    // Only latch value 3 shows the second-function group (12000).
                    if (DINLatchCombo.Setting.ValueIntNoScaleNativeUnit == 3)
                        formGen.ShowItemGroup(12000);
                }
                else if (AINSensorClassSelection == 0)
                {
                    //Analog input disabled
                    formGen.HideItemGroup(sensorNr);
                    formGen.HideItemGroup(10 + sensorNr);
                    formGen.HideItemGroup(20 + sensorNr);
                    formGen.ShowItemGroup(40 + sensorNr);
                }
                else
                {
                    // These class values get the class combo plus the filter and error-detection
                    // group, but the resolution, calibration, voltage-limit and fail-safe groups
                    // stay hidden.
                    switch (AINSensorClassSelection)
                    {
                        case 101:
                        case 102:
                        case 120:
                        case 201:
                        case 202:
                        case 203:
                        case 204:
                        case 205:
                        case 206:
                        case 103:
                        case 117:
                        case 118:
                        case 119:
                        case 229:
                        case 230:
                            //Analog input enabled, but no table yet
                            formGen.HideItemGroup(sensorNr);
                            formGen.HideItemGroup(10 + sensorNr);
                            formGen.HideItemGroup(20 + sensorNr);
                            formGen.ShowItemGroup(40 + sensorNr);
                            formGen.ShowItemGroup(100 + sensorNr);
                            break;
                        default:
                            //Analog input enabled, table available
                            formGen.ShowItemGroup(sensorNr);
                            formGen.HideItemGroup(20 + sensorNr);
                            formGen.ShowItemGroup(40 + sensorNr);
                            formGen.ShowItemGroup(100 + sensorNr);

                            // A nonzero error detection setting shows the voltage limits. Values 1
                            // and 3 also show the fail safe output value, matching the option list
                            // above.
                            if (FailSafeEnableCombo.Setting.ValueIntNoScaleNativeUnit != 0)
                                formGen.ShowItemGroup(sensorNr + 200);

                            if (FailSafeEnableCombo.Setting.ValueIntNoScaleNativeUnit == 1 ||
                                FailSafeEnableCombo.Setting.ValueIntNoScaleNativeUnit == 3)
                                formGen.ShowItemGroup(sensorNr + 210);

                            // The unit field appears only for value type 0, the general-purpose
                            // type.
                            if (ConverterCombo.Setting.ValueIntNoScaleNativeUnit == 0)
                                formGen.ShowItemGroup(sensorNr + 90);

                            // A selected preset hides the calibration group, so the calibration
                            // buttons and the editable table appear only when the preset is 0.
                            if (SensorPreDefCombo.Setting.ValueIntNoScaleNativeUnit != 0)
                            {
                                formGen.HideItemGroup(10 + sensorNr);
                            }
                            else
                            {
                                formGen.ShowItemGroup(10 + sensorNr);
                            }
                            break;
                    }
                }

                formGen.ArangeControls();
            };
            // The handler runs on changes to any of the four combos. For digital-capable inputs it
            // also runs on both the loaded events and the changes of the use-as and latch
            // settings.
            SensorClassCombo.SelectedIndexChanged += sensorCombo_SelectedIndexChanged;
            SensorPreDefCombo.SelectedIndexChanged += sensorCombo_SelectedIndexChanged;
            ConverterCombo.SelectedIndexChanged += sensorCombo_SelectedIndexChanged;
            FailSafeEnableCombo.SelectedIndexChanged += sensorCombo_SelectedIndexChanged;
            if (UseAsCombo != null)
            {
                UseAsCombo.Setting.SettingLoaded += sensorCombo_SelectedIndexChanged;
                UseAsCombo.SelectedIndexChanged += sensorCombo_SelectedIndexChanged;
                DINLatchCombo.Setting.SettingLoaded += sensorCombo_SelectedIndexChanged;
                DINLatchCombo.SelectedIndexChanged += sensorCombo_SelectedIndexChanged;
            }

            // Each call of this method adds another handler to the shared LoadingCompleted event,
            // so every sensor's layout is reapplied once loading finishes. The direct call below
            // sets the initial layout right away.
            settingsHandler.LoadingCompleted += sensorCombo_SelectedIndexChanged;
            sensorCombo_SelectedIndexChanged(this, EventArgs.Empty);
            // dinDependancySetting is optional; when one is given, its changes also rerun the
            // layout.
            if (dinDependancySetting != null)
                dinDependancySetting.SettingChanged += sensorCombo_SelectedIndexChanged;
        }

        /// <summary>
        /// Builds the temperature page, with inputs CANTEMP 1 to 4 as temperature inputs. No page
        /// is passed, so there is no digital section, and both realtime indexes are 0.
        /// </summary>
        private void AddSettingsPage_CANInputModuleTemp(TreeNode treeNodeParent)
        {
            SettingsPanelPage SettingsPage = new SettingsPanelPage("CAN In Mod. Temperature", this, "", 128);
            TreeNode page = AddSettingsPage(SettingsPage, treeNodeParent);
            TabPageHideHandler pageHideHandler = new TabPageHideHandler(treeNodeParent, page);
            // The page is shown or hidden through the TabPageHideHandler dependency on "HaveCAN
            // Input1" with the values 1, 172 and 255.
            pageHideHandler.AddSettingDependency(settingsHandler["HaveCAN Input1"], new int[] { 1, 172, 255 });
            // The controls are built only when the page raises CreatePageEvent. ArangeControls
            // runs once, after all four inputs have been added.
            SettingsPage.CreatePageEvent += delegate (object s, EventArgs e)
            {
                AutoFormGenerator formGen = new AutoFormGenerator(SettingsPage);
                AddAINSensorPage(formGen, null, 1, AINFunctions.AINSensorClassInputTypes.WIRED_TEMP, "CANTEMP", "CAN module temperature input", null, 0, 0);
                AddAINSensorPage(formGen, null, 2, AINFunctions.AINSensorClassInputTypes.WIRED_TEMP, "CANTEMP", "CAN module temperature input", null, 0, 0);
                AddAINSensorPage(formGen, null, 3, AINFunctions.AINSensorClassInputTypes.WIRED_TEMP, "CANTEMP", "CAN module temperature input", null, 0, 0);
                AddAINSensorPage(formGen, null, 4, AINFunctions.AINSensorClassInputTypes.WIRED_TEMP, "CANTEMP", "CAN module temperature input", null, 0, 0);
                formGen.ArangeControls();
            };
        }
        /// <summary>
        /// Builds the 0-5V page, with inputs CANAIN 1 to 5. Each input's raw-value index is taken
        /// from the realtime item "CAN ainN input voltage" for its own number.
        /// </summary>
        private void AddSettingsPage_CANInputModuleAIN(TreeNode treeNodeParent)
        {
            SettingsPanelPage SettingsPage = new SettingsPanelPage("CAN In Mod. 0-5V", this, "settings-inputs-ain_0_to_5v", 129);
            TreeNode page = AddSettingsPage(SettingsPage, treeNodeParent);
            TabPageHideHandler pageHideHandler = new TabPageHideHandler(treeNodeParent, page);
            // This page uses the same dependency on "HaveCAN Input1" and the same value set as the
            // temperature page, so both appear under the same settings.
            pageHideHandler.AddSettingDependency(settingsHandler["HaveCAN Input1"], new int[] { 1, 172, 255 });
            SettingsPage.CreatePageEvent += delegate (object s, EventArgs e)
            {
                // A new form generator is created on each CreatePageEvent. All five inputs are
                // added to it before a single ArangeControls call.
                AutoFormGenerator formGen = new AutoFormGenerator(SettingsPage);
                AddAINSensorPage(formGen, null, 1, AINFunctions.AINSensorClassInputTypes.WIRED_05V, "CANAIN", "CAN module analog input", null, realtimeDataHandler["CAN ain1 input voltage"].Index, 0);
                AddAINSensorPage(formGen, null, 2, AINFunctions.AINSensorClassInputTypes.WIRED_05V, "CANAIN", "CAN module analog input", null, realtimeDataHandler["CAN ain2 input voltage"].Index, 0);
                AddAINSensorPage(formGen, null, 3, AINFunctions.AINSensorClassInputTypes.WIRED_05V, "CANAIN", "CAN module analog input", null, realtimeDataHandler["CAN ain3 input voltage"].Index, 0);
                AddAINSensorPage(formGen, null, 4, AINFunctions.AINSensorClassInputTypes.WIRED_05V, "CANAIN", "CAN module analog input", null, realtimeDataHandler["CAN ain4 input voltage"].Index, 0);
                AddAINSensorPage(formGen, null, 5, AINFunctions.AINSensorClassInputTypes.WIRED_05V, "CANAIN", "CAN module analog input", null, realtimeDataHandler["CAN ain5 input voltage"].Index, 0);
                formGen.ArangeControls();
            };
        }
    }
    
}
