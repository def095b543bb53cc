/*
 * Builds the widgets for one row of the special Outputs settings page and keeps realtime output
 * captions in step with the output function settings. For each output number, a hidden Test button
 * sends an ECU command for that output. A hidden Help button reads the linked output-select
 * control's current value when clicked and opens the matching help topic. The buttons and the
 * control are tagged with the output number and appended to lists the caller owns. Other helpers
 * give a row's value label, help availability and driver type, and relabel realtime channels
 * through a cached index-to-name dictionary built on first use.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace main{
    public partial class Main:Form{

        // Add one row of buttons for special setting pages (<page name="Outputs"> in the xml file)
        // The special page is used to be able to change what physical ECU output each span are drawn.
        private void AddSettingsPage_CreateTestAndHelpButtons(int outputNr,List<CaltaVex.FormGenButton> testButtonList, List<CaltaVex.FormGenButton> helpButtonList,List<Control> linkedControlList, Control masterControl) {
            // The Test button starts hidden, so some other code must make it visible before it can
            // be clicked; the same holds for the Help button below.
            CaltaVex.FormGenButton testButton = new CaltaVex.FormGenButton();
            testButton.Visible = false;
            testButton.BackColor = System.Drawing.Color.Transparent;
            testButton.Text = "Test";
            testButton.Width = 50;
            testButton.Height = 22;
            // Tagging with the output number lets code that only holds the control find its row;
            // the label and the master control get the same tag.
            testButton.Tag = outputNr;

            // The lambda captures outputNr, so each button keeps its own output number even though
            // many rows are built by repeated calls.
            testButton.Click += (sender, e) => {
                Console.WriteLine("Outut Test outputid="+outputNr.ToString());
                // The cast to ushort wraps any value outside 0..65535; for example -1 becomes
                // 65535. The output number is passed as the command's second argument and 0 as the
                // third.
                AddGeneralECUCommand(5101,(ushort) outputNr, 0);
            };

            // Built like the Test button but without any ECU traffic; its click only opens a help
            // topic.
            CaltaVex.FormGenButton helpButton = new CaltaVex.FormGenButton();
            helpButton.Visible = false;
            helpButton.BackColor = System.Drawing.Color.Transparent;
            helpButton.Text = "Help";
            helpButton.Width = 50;
            helpButton.Height = 22;
            helpButton.Tag = outputNr;

            // The lookup runs when the button is clicked, not when it is built, so the help
            // reflects whatever function is selected in the master control at that moment.
            helpButton.Click += (sender, e) => {
                // The check compares exact types, so a subclass of LinkedOutputSelectControl or
                // any other control type makes the click do nothing at all.
                if (masterControl.GetType()==typeof(FenleLin.ECUGuiCtrl.LinkedOutputSelectControl)) {
                    FenleLin.ECUGuiCtrl.LinkedOutputSelectControl temp=masterControl as FenleLin.ECUGuiCtrl.LinkedOutputSelectControl;
                    // The raw setting value, unscaled and in native units, selects the help key.
                    // Several values share one topic, and any value not listed falls through to
                    // the generic output_functions topic.
                    switch (temp.Setting.ValueIntNoScaleNativeUnit) {
                    case 0:
                        // Value 0 has no topic of its own, so the setting's name decides. Contains
                        // is case-sensitive and INJ is tested first; a name holding both INJ and
                        // IGN gets the injector help.
                        if      (temp.Setting.Name.Contains("INJ")) DropdownSelectionShowHelp("output_functions-injector_output");
                        else if (temp.Setting.Name.Contains("IGN")) DropdownSelectionShowHelp("output_functions-ignition_output");
                        else DropdownSelectionShowHelp("output_functions");
                        break;
                    // Values 61-68 and 83-86 all open the primary injector topic; the case groups
                    // are not contiguous ranges, so a new value must be added to its group
                    // explicitly.
                    case 61:
                    case 62:
                    case 63:
                    case 64:
                    case 65:
                    case 66:
                    case 67:
                    case 68:
                    case 83:
                    case 84:
                    case 85:
                    case 86:
                        DropdownSelectionShowHelp("output_functions-primary_injector");
                        break;
                    case 71:
                    case 72:
                    case 73:
                    case 74:
                    case 75:
                    case 76:
                    case 77:
                    case 78:
                    case 79:
                    case 80:
                    case 81:
                    case 82:
                        DropdownSelectionShowHelp("output_functions-secondary_injector");
                        break;
                    case 51:
                    case 52:
                    case 53:
                    case 54:
                    case 55:
                    case 56:
                    case 57:
                    case 58:
                    case 59:
                    case 60:
                    case 69:
                    case 70:
                        DropdownSelectionShowHelp("output_functions-ignition_output_cylinder");
                        break;
                    case 21:
                    case 22:
                    case 23:
                    case 24:
                    case 25:
                    case 26:
                        DropdownSelectionShowHelp("output_functions-trailing_ignition");
                        break;
                    case 11:
                        DropdownSelectionShowHelp("output_functions-always_on");
                        break;
                    case 152:
                        DropdownSelectionShowHelp("output_functions-ac_magnetic_clutch");
                        break;
                    case 12:
                        DropdownSelectionShowHelp("output_functions-use_as_digital_input3");
                        break;
                    case 10:
                        DropdownSelectionShowHelp("output_functions-disabled");
                        break;
                    case 31:
                    case 32:
                    case 33:
                    case 34:
                    case 35:
                    case 36:
                    case 37:
                    case 38:
                        DropdownSelectionShowHelp("output_functions-vvt_exhaust_intake_cam_solenoid");
                        break;
                    case 91:
                    case 92:
                        DropdownSelectionShowHelp("output_functions-internal_lambda_sensor_heater");
                        break;
                    case 101:
                        DropdownSelectionShowHelp("output_functions-fuel_pump_relay");
                        break;
                    case 102:
                    case 103:
                    case 104:
                    case 105:
                        DropdownSelectionShowHelp("output_functions-idle_stepper_x_5_or_6_wire");
                        break;
                    case 106:
                        DropdownSelectionShowHelp("output_functions-check_engine_light");
                        break;
                    case 107:
                        DropdownSelectionShowHelp("output_functions-boost_solenoid_simple_or_open_loop");
                        break;
                    case 108:
                        DropdownSelectionShowHelp("output_functions-boost_solenoid_simple_or_open_loop_inverted");
                        break;
                    case 109:
                    case 156:
                        DropdownSelectionShowHelp("output_functions-engine_fan");
                        break;
                    case 110:
                    case 111:
                        DropdownSelectionShowHelp("output_functions-idle-pwm-solenoid");
                        break;
                    // Two separate blocks, 115-124 and 218-223, share the user output topic.
                    case 114:
                        DropdownSelectionShowHelp("output_functions-tach_output");
                        break;
                    case 115:
                    case 116:
                    case 117:
                    case 118:
                    case 119:
                    case 120:
                    case 121:
                    case 122:
                    case 123:
                    case 124:
                    case 218:
                    case 219:
                    case 220:
                    case 221:
                    case 222:
                    case 223:
                        DropdownSelectionShowHelp("output_functions-user_output");
                        break;
                    case 131:
                        DropdownSelectionShowHelp("output_functions-ecu_power_hold_relay");
                        break;
                    case 132:
                        DropdownSelectionShowHelp("output_functions-warning_light");
                        break;
                    case 133:
                        DropdownSelectionShowHelp("output_functions-launch_control_light");
                        break;
                    case 134:
                        DropdownSelectionShowHelp("output_functions-pwm_fuel_pump_control");
                        break;
                    case 135:
                        DropdownSelectionShowHelp("output_functions-traction_control_light");
                        break;
                    case 136:
                    case 137:
                    case 180:
                    case 181:
                    case 182:
                    case 183:
                        DropdownSelectionShowHelp("output_functions-nitrous_stage_solenoid");
                        break;
                    case 138:
                        DropdownSelectionShowHelp("output_functions-electric_waterpump_control_on_or_off");
                        break;
                    case 139:
                        DropdownSelectionShowHelp("output_functions-sequential_transmission_shift_solenoid");
                        break;
                    // Value 168 has its own case, but it opens the same topic as 139.
                    case 168:
                        DropdownSelectionShowHelp("output_functions-sequential_transmission_shift_solenoid");
                        break;
                    case 140:
                        DropdownSelectionShowHelp("output_functions-anti-lag_air_solenoid");
                        break;
                    case 141:
                        DropdownSelectionShowHelp("output_functions-shiftlight");
                        break;
                    case 142:
                    case 143:
                    case 144:
                    case 145:
                    case 146:
                    case 147:
                    case 148:
                    case 149:
                    case 150:
                    case 97:
                    case 98:
                    case 99:
                        DropdownSelectionShowHelp("output_functions-user_pwm");
                        break;
                    case 151:
                        DropdownSelectionShowHelp("output_functions-supra_2jz-gte_fuel_pump_control");
                        break;
                    case 153:
                    case 154:
                        DropdownSelectionShowHelp("output_functions-warning_system_light_level");
                        break;
                    case 155:
                        DropdownSelectionShowHelp("output_functions-pwm_test_20hz_50_percent_duty");
                        break;
                    case 157:
                        DropdownSelectionShowHelp("output_functions-pwm_fuel_pump_control");
                        break;
                    case 158:
                    case 159:
                        DropdownSelectionShowHelp("output_functions-e_throttle_motor");
                        break;
                    case 160:
                        DropdownSelectionShowHelp("output_functions-speedometer_output");
                        break;
                    case 161:
                        DropdownSelectionShowHelp("output_functions-pwm_fuel_pump_control");
                        break;
                    case 162:
                        DropdownSelectionShowHelp("output_functions-boost_solenoid_closed_loop");
                        break;
                    case 224:
                        DropdownSelectionShowHelp("output_functions-boost_solenoid_closed_loop_inverted");
                        break;
                    case 163:
                    case 164:
                    case 165:
                    case 166:
                        DropdownSelectionShowHelp("output_functions-user_frequency_or_duty");
                        break;
                    case 167:
                        DropdownSelectionShowHelp("output_functions-boost_solenoid_closed_loop_decrease_solenoid");
                        break;
                    case 169:
                        DropdownSelectionShowHelp("output_functions-blip_valve ");
                        break;
                    case 170:
                        DropdownSelectionShowHelp("output_functions-transmission_line_pressure_solenoid");
                        break;
                    case 171:
                    case 172:
                        DropdownSelectionShowHelp("output_functions-transmission_shift_solenoid");
                        break;
                    case 173:
                        DropdownSelectionShowHelp("output_functions-transmission_lockup_solenoid");
                        break;
                    case 174:
                        DropdownSelectionShowHelp("output_functions-transmission_4L60E_3_2_acc_solenoid");
                        break;
                    case 200:
                        DropdownSelectionShowHelp("output_functions-honda_s2000_clt_signal");
                        break;
                    case 186:
                    case 187:
                    case 188:
                    case 189:
                        DropdownSelectionShowHelp("output_functions-pulse_output");
                        break;
                    case 185:
                    case 184:
                        DropdownSelectionShowHelp("output_functions-actuator_control");
                        break;

                    // The case labels in a group need not be in order; 191-194 all resolve to the
                    // user PID topic.
                    case 193:
                    case 194:
                    case 191:
                    case 192:
                        DropdownSelectionShowHelp("output_functions-user_pid");
                        break;

                    case 178:
                    case 179:
                        DropdownSelectionShowHelp("output_functions-trigger_pattern_generator");
                        break;
                    case 195:
                    case 196:
                    case 197:
                    case 198:
                        DropdownSelectionShowHelp("output_functions-user_stepper_motor");
                        break;
                    case 95:
                        DropdownSelectionShowHelp("output_functions-nitrous_purge");
                        break;
                    case 204:
                    case 205:
                    case 206:
                    case 207:
                    case 93:
                        DropdownSelectionShowHelp("output_functions-direct_ecu_output_control");
                        break;
                    case 208:
                    case 209:
                    case 210:
                    case 211:
                    case 212:
                    case 213:
                        DropdownSelectionShowHelp("output_functions-direct_output_control_from_pdm1");
                        break;
                    case 13:
                    case 14:
                    case 15:
                    case 16:
                    case 17:
                    case 18:
                    case 19:
                    case 20:
                        DropdownSelectionShowHelp("output_functions-aux_injector");
                        break;
                    // Any unlisted value, including new function values, ends up at the general
                    // output functions topic, so help never fails to open for a valid integer.
                    default:
                        DropdownSelectionShowHelp("output_functions");
                        break;
                    }
                }
            };
            // The master control is tagged with the same output number as its two buttons, linking
            // all three by that value.
            masterControl.Tag = outputNr;
            // One entry is appended to each of the three lists per call, so after n calls the
            // lists hold n entries each, in call order. Index i refers to the same output only if
            // the caller always passes the same three lists together.
            testButtonList.Add(testButton);
            helpButtonList.Add(helpButton);
            linkedControlList.Add(masterControl);
        }

        // special setting page '<page name="Outputs">'
        private Label AddSettingsPage_CreateValueLabel(int outputNr){
            // Returns a new label for one output's live value; the caller must add it to a
            // container, since it is not placed anywhere here.
            Label Output_Value = new Label();
            // "---" stays until something else writes a value into the label.
            Output_Value.Text = "---";
            Output_Value.Width = 60;
            Output_Value.Height = 20;
            Output_Value.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // The tag lets code that updates values find the label belonging to a given output
            // number.
            Output_Value.Tag=outputNr;
            return Output_Value;
        }

        //special setting page '<page name="Outputs">'
        private bool AddSettingsPage_GetHelpButtonVisability(int gpoSetting){
            // The help key is "GPOIndex_" followed by the decimal setting value; for example, a
            // setting of 101 checks "GPOIndex_101".
            return DropDownSelectionIsHelpAvailible("GPOIndex_"+gpoSetting.ToString());
        }
        
        /// <summary>
        /// Maps a 1-based output number to its driver type text. The layout depends on
        /// settingsHandler.isGEN2, and any number outside a layout's range, such as 0 or a
        /// negative, returns "???".
        /// </summary>
        private string GetOutputTypeFromNr(int i) {
            // The GEN2 layout covers 16 outputs: 1-8 switch to ground, 9-12 drive 12V and 13-16
            // are H-bridges. For example, 9 gives "12V driving" here but "Switch to GND" in the
            // other layout.
            if (settingsHandler.isGEN2) {
                switch (i) {
                    case 1: return "Switch to GND";
                    case 2: return "Switch to GND";
                    case 3: return "Switch to GND";
                    case 4: return "Switch to GND";
                    case 5: return "Switch to GND";
                    case 6: return "Switch to GND";
                    case 7: return "Switch to GND";
                    case 8: return "Switch to GND";

                    case 9:  return "12V driving";
                    case 10: return "12V driving";
                    case 11: return "12V driving";
                    case 12: return "12V driving";

                    case 13: return "H-bridge";
                    case 14: return "H-bridge";
                    case 15: return "H-bridge";
                    case 16: return "H-bridge";
                    default: return "???";
                }
            } else {
                // The other layout covers 30 outputs in four blocks: 1-10 ground-switching, 11-14
                // H-bridge, 15-22 12V driving and 23-30 ground-switching again. For example, 17
                // returns "12V driving", while 17 under GEN2 would return "???".
                switch (i) {
                    case 1: return "Switch to GND";
                    case 2: return "Switch to GND";
                    case 3: return "Switch to GND";
                    case 4: return "Switch to GND";
                    case 5: return "Switch to GND";
                    case 6: return "Switch to GND";
                    case 7: return "Switch to GND";
                    case 8: return "Switch to GND";
                    case 9: return "Switch to GND";
                    case 10: return "Switch to GND";

                    case 11: return "H-bridge";
                    case 12: return "H-bridge";
                    case 13: return "H-bridge";
                    case 14: return "H-bridge";

                    case 15: return "12V driving";
                    case 16: return "12V driving";
                    case 17: return "12V driving";
                    case 18: return "12V driving";
                    case 19: return "12V driving";
                    case 20: return "12V driving";
                    case 21: return "12V driving";
                    case 22: return "12V driving";

                    case 23: return "Switch to GND";
                    case 24: return "Switch to GND";
                    case 25: return "Switch to GND";
                    case 26: return "Switch to GND";
                    case 27: return "Switch to GND";
                    case 28: return "Switch to GND";
                    case 29: return "Switch to GND";
                    case 30: return "Switch to GND";

                    default: return "???";
                }
            }
        }

        // This is used to update the realtime value captions for all the GPO output labels with the captions from the current GPO setting
        private void UpdateOutputStateRTValueNames() {
            // The index-to-name map is built only on the first call and reused afterwards. If the
            // function list would change later, for example through settingsHandler, the cached
            // names are not refreshed here.
            if (outputFunctionIndexToNameDictonary == null) {
                // SHOWALL asks for the full function list, so every index a setting might hold can
                // have a name, not just the ones valid for a particular pin class.
                List<FenleLin.Helpers.OutputFunctionTextIndex> l = OutputFunctionsHandler.OutputPinFunctionsList(FenleLin.Helpers.OutputFunctions.OutputPinClass.SHOWALL,settingsHandler);
                outputFunctionIndexToNameDictonary = new Dictionary<int, string>();
                foreach (FenleLin.Helpers.OutputFunctionTextIndex n in l) {
                    // Dictionary.Add throws ArgumentException on a repeated key, so the function
                    // list must not contain two entries with the same Index.
                    outputFunctionIndexToNameDictonary.Add(n.Index, n.Name);
                }
            }

            // Each entry pairs a realtime data index (the key) with the name of the output setting
            // that drives it (the value).
            foreach (KeyValuePair<int, string> entry in outputStateRTNumberAndNameDictonary) {
                // This reads the raw function number of the output setting, the same kind of value
                // the Help button switches on.
                int outputState = settingsHandler[entry.Value].ValueIntNoScaleNativeUnit;
                if (outputFunctionIndexToNameDictonary.ContainsKey(outputState)) {
                    // A known function number becomes the realtime channel's display name; for
                    // example, a setting holding index 101 gets whatever name the function list
                    // gives index 101.
                    realtimeDataHandler[entry.Key].UserName = outputFunctionIndexToNameDictonary[outputState];
                }
                else{
                    // An unknown function number clears the caption instead of leaving an older
                    // name in place, so a stale label never survives a change to an unlisted
                    // value.
                    realtimeDataHandler[entry.Key].UserName = "";
                }
            }
        }
    }
}
