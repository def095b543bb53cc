/*
 * Builds the output configuration settings page. Each time the page is created, it generates one
 * dropdown row, linked to an ECU setting, for each entry in the GPO, INJ and IGN pin setting
 * lists. It also adds rows for the outputs of optional CAN modules: PWM, E-Throttle, CAN output,
 * Trac and PDM. The rows get test and help buttons, kept in three parallel lists, and the pin rows
 * also get value labels fed from realtime data. Event handlers rerun on setting changes, load
 * completion and version updates: they hide rows and groups ruled out by the ECU type or module
 * settings, position and show the buttons, and refresh dropdown texts after renames. The handlers
 * do nothing while settings are loading, and the realtime subscriptions are made on the first
 * build only.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using FenleLin.ECUGuiCtrl;
using FenleLin.Helpers;
using CaltaVex;

namespace main
{
    partial class Main
    {
        /// <summary>
        /// Registers the output configuration page under the given tree node. The page content is
        /// not built here but inside the CreatePageEvent handler, which can run more than once.
        /// </summary>
        private void AddSettingsPage_GPOFunctionSettings(TreeNode treeNodeParent)
        {
            SettingsPanelPage SettingsPage = new SettingsPanelPage("Output Config", this, "settings-outputs-config", 11) { ForceGenerationRecreate = true };
            // The page is hooked into the tree under treeNodeParent before it has any content.
            AddSettingsPage(SettingsPage, treeNodeParent);
            // This subscription sits outside the CreatePageEvent handler. It is made once per call
            // of this method and refreshes the realtime value names after every load, even if the
            // page has never been built.
            settingsHandler.LoadingCompleted += (a, b) => UpdateOutputStateRTValueNames();
            // The realtime handlers are subscribed on the first build only and always update the
            // value labels of the latest build.
            List<Label> currentValueLabels = null;
            // Builds the whole page. Everything declared inside is local to one run: a new
            // AutoFormGenerator, new button and label lists, and new handlers, each closing over
            // that run's lists. The setting handlers below are subscribed to settingsHandler
            // events on every run; only the two realtimeDataHandler subscriptions are guarded by
            // firstBuild.
            SettingsPage.CreatePageEvent += (a, b) =>
            {
                // formGen lays out the rows and group boxes on SettingsPage. The integer ids
                // passed to AddGroupBox and AddOneLineItem are what SetVisability, ShowItemGroup
                // and HideItemGroup address later, so the ids used here and in visibilityHandler
                // must match.
                AutoFormGenerator formGen = new AutoFormGenerator(SettingsPage);

                //List of buttons test and help buttons
                List<FormGenButton> testButtonList = new List<FormGenButton>();
                // testButtonList, helpButtonList and buttonMasterList are read with the same index
                // in buttonPosHandler and auxPinUpdateHandler, so entry i of each must belong to
                // the same select control. All three are passed together to every
                // AddSettingsPage_CreateTestAndHelpButtons call.
                List<FormGenButton> helpButtonList = new List<FormGenButton>();
                // Only the GPO, INJ and IGN rows get a value label. The CAN module rows are added
                // without one, so the realtime handlers never touch them.
                List<Label> valueLabelList = new List<Label>();
                // Holds the control that each button pair is positioned next to. The update
                // handlers skip entries that are not exactly LinkedOutputSelectControl.
                List<Control> buttonMasterList = new List<Control>();

                // The GPO group box has no id, so it is not shown or hidden as a group. Its rows
                // are shown or hidden one by one through the ids 11000 plus the index.
                formGen.AddGroupBox("GPO output functions");
                // One row per entry of auxPinsSettingsList. The pin number is the index plus one;
                // the caption, pin class and value number depend on both the index and whether the
                // ECU is GEN2.
                for (int i = 0; i < auxPinsSettingsList.Count; i++)
                {
                    int pinNr = i + 1;
                    string name = "GPO out " + pinNr + " function";
                    // nameCorrect starts as the plain name and may get a suffix after the pin
                    // number. string.Replace swaps every occurrence, which works because the pin
                    // number is the only run of digits in the name: GEN2 pin 5 gives "GPO out 5 /
                    // Tach output function".
                    string nameCorrect = name;

                    // Defaults to LOCALGPO. Only the four pins picked out below switch to BIPOLAR,
                    // which changes the list of functions offered for that row.
                    OutputFunctions.OutputPinClass pinClass = OutputFunctions.OutputPinClass.LOCALGPO;

                    //Fixing nameText
                    if (settingsHandler.isGEN2)
                    {
                        // On GEN2 the BIPOLAR pins are 13 to 16, and the suffixes below are keyed
                        // by the one-based pin number.
                        switch (pinNr)
                        {
                            case 13:
                            case 14:
                            case 15:
                            case 16:
                                pinClass = OutputFunctions.OutputPinClass.BIPOLAR;
                                break;
                        }

                        // GEN2 suffixes: pin 5 is tach, pins 7 and 8 are the lambda heaters, pins
                        // 13 and 14 are Motor 1 and pins 15 and 16 are Motor 2. Other pins keep
                        // the bare name.
                        if (pinNr == 5) nameCorrect = nameCorrect.Replace("5", "5 / Tach output");
                        else if (pinNr == 7) nameCorrect = nameCorrect.Replace("7", "7 / Internal lambda heater");
                        else if (pinNr == 8) nameCorrect = nameCorrect.Replace("8", "8 / Internal lambda heater 2");
                        else if (pinNr == 13) nameCorrect = nameCorrect.Replace("13", "13 / Motor 1");
                        else if (pinNr == 14) nameCorrect = nameCorrect.Replace("14", "14 / Motor 1");
                        else if (pinNr == 15) nameCorrect = nameCorrect.Replace("15", "15 / Motor 2");
                        else if (pinNr == 16) nameCorrect = nameCorrect.Replace("16", "16 / Motor 2");
                    }
                    else
                    {
                        // Without GEN2 the same roles sit three pins higher and are keyed by the
                        // zero-based index. Index 7 is pin 8 (tach), indices 8 and 9 are pins 9
                        // and 10 (lambda heaters), and indices 10 to 13 are pins 11 to 14
                        // (motors). The text passed to Replace is therefore the index plus one.
                        if (i == 7) nameCorrect = nameCorrect.Replace("8", "8 / Tach output");
                        else if (i == 8) nameCorrect = nameCorrect.Replace("9", "9 / Internal lambda heater");
                        else if (i == 9) nameCorrect = nameCorrect.Replace("10", "10 / Internal lambda heater 2");
                        else if (i == 10) nameCorrect = nameCorrect.Replace("11", "11 / Motor 1");
                        else if (i == 11) nameCorrect = nameCorrect.Replace("12", "12 / Motor 1");
                        else if (i == 12) nameCorrect = nameCorrect.Replace("13", "13 / Motor 2");
                        else if (i == 13) nameCorrect = nameCorrect.Replace("14", "14 / Motor 2");

                        // The non-GEN2 BIPOLAR rows are indices 10 to 13, i.e. pins 11 to 14,
                        // matching the motor captions above. The order of the case labels has no
                        // effect.
                        switch (i)
                        {
                            case 13:
                            case 10:
                            case 11:
                            case 12:
                                pinClass = OutputFunctions.OutputPinClass.BIPOLAR;
                                break;
                        }
                    }

                    // Each row gets a new select control. Its function list is set before Link
                    // binds it to the pin setting.
                    LinkedOutputSelectControl selectControl = new LinkedOutputSelectControl();
                    // The choices come from the pin class picked above, so a BIPOLAR row is
                    // offered a different list from a LOCALGPO row.
                    var lst = OutputFunctionsHandler.OutputPinFunctionsList(pinClass, settingsHandler);
                    // Non-GEN2 index 6 is pin 7. That row gets one extra entry with value 12
                    // appended after the list returned for its class.
                    if (i == 6 && !settingsHandler.isGEN2) lst.Add(new OutputFunctionTextIndex("", "Use as digital input 3 (not on MINI/STREET/SPORT)", 12)); //Add digital input function for pin 7
                    selectControl.SelectableOutputItems = lst;

                    //Gui item ID:
                    int guiInt = 11000 + i;

                    // The number chosen here is used for the row's value label and for its test
                    // and help buttons.
                    int valueLabelTmp;

                    // Indices 0 to 7 map to themselves and index 8 maps to 24. Higher indices map
                    // to 28 plus the index, so index 9 gives 37 and index 13 gives 41.
                    if (i == 8) valueLabelTmp = 24;
                    else if (i > 8) valueLabelTmp = 28 + i;
                    else valueLabelTmp = i; //Out 1-8

                    // The caption replaces the word "function" with the output type in brackets
                    // from GetOutputTypeFromNr, keyed by the one-based pin number. The pin suffix
                    // added above stays in front of it.
                    string nameCorrect2 = nameCorrect.Replace("function", "(" + GetOutputTypeFromNr(pinNr) + ")");

                    //Create value label
                    Label valueLabel = AddSettingsPage_CreateValueLabel(valueLabelTmp);
                    // Labels are added in row order, so after all three pin loops the list holds
                    // the GPO labels, then the INJ labels, then the IGN labels.
                    valueLabelList.Add(valueLabel);

                    //Link
                    selectControl.Link(auxPinsSettingsList[i]);
                    // The row is registered with id guiInt (11000 plus the index), which
                    // visibilityHandler uses to show or hide it per ECU type. The value label is
                    // passed so it is laid out on the same line.
                    formGen.AddOneLineItem(selectControl,
                        nameCorrect2,
                        "",
                        guiInt, valueLabel);
                    // Buttons are created after the row exists. The select control passed here
                    // becomes the anchor whose position and setting the handlers read.
                    AddSettingsPage_CreateTestAndHelpButtons(valueLabelTmp, testButtonList, helpButtonList, buttonMasterList, selectControl);

                }
                // The INJ rows follow the same pattern with the FUEL pin class and no
                // per-generation renaming.
                formGen.AddGroupBox("INJ output functions");
                for (int i = 0; i < injPinsSettingsList.Count; i++)
                {
                    int pinNr = i + 1;
                    string name = "INJ out " + pinNr + " function";

                    LinkedOutputSelectControl selectControl = new LinkedOutputSelectControl();
                    selectControl.SelectableOutputItems = OutputFunctionsHandler.OutputPinFunctionsList(OutputFunctions.OutputPinClass.FUEL, settingsHandler);
                    //Link
                    selectControl.Link(injPinsSettingsList[i]);

                    // Row id 12000 plus the index, matched by the INJ loop in visibilityHandler.
                    int guiInt = 12000 + i;

                    int valueLabelTmp;
                    // INJ value numbers: indices 0 to 7 map to 8 to 15, and later indices add 17,
                    // so index 8 gives 25.
                    if (i < 8) valueLabelTmp = i + 8;
                    else valueLabelTmp = i + 17;

                    // Caption example: index 0 gives "INJ out 1 (Switch to GND)".
                    string nameCorrect = name.Replace("function", "(Switch to GND)");
                    Label valueLabel = AddSettingsPage_CreateValueLabel(valueLabelTmp);
                    valueLabelList.Add(valueLabel);

                    formGen.AddOneLineItem(selectControl,
                    nameCorrect,
                    "",
                    guiInt, valueLabel);
                    AddSettingsPage_CreateTestAndHelpButtons(valueLabelTmp, testButtonList, helpButtonList, buttonMasterList, selectControl);
                }
                // The IGN rows repeat the INJ pattern with the IGN pin class and ids 13000 plus
                // the index.
                formGen.AddGroupBox("IGN output functions");
                for (int i = 0; i < ignPinsSettingsList.Count; i++)
                {
                    int pinNr = i + 1;
                    string name = "IGN out " + pinNr + " function";

                    LinkedOutputSelectControl selectControl = new LinkedOutputSelectControl();
                    selectControl.SelectableOutputItems = OutputFunctionsHandler.OutputPinFunctionsList(OutputFunctions.OutputPinClass.IGN, settingsHandler);
                    //Link
                    selectControl.Link(ignPinsSettingsList[i]);

                    int guiInt = 13000 + i;

                    int valueLabelTmp;
                    // IGN value numbers: indices 0 to 7 map to 16 to 23, and later indices add 25,
                    // so index 8 gives 33.
                    if (i < 8) valueLabelTmp = i + 16;
                    else valueLabelTmp = i + 25;

                    // Caption example: index 2 gives "IGN out 3 (5V driving)".
                    string nameCorrect = name.Replace("function", "(5V driving)");
                    Label valueLabel = AddSettingsPage_CreateValueLabel(valueLabelTmp);
                    valueLabelList.Add(valueLabel);

                    formGen.AddOneLineItem(selectControl,
                    nameCorrect,
                    "",
                    guiInt, valueLabel);
                    AddSettingsPage_CreateTestAndHelpButtons(valueLabelTmp, testButtonList, helpButtonList, buttonMasterList, selectControl);
                }
                //PWM 1
                formGen.AddGroupBox("PWM Module", 1);
                bool hidePwm1 = true;
                string pwm01Name = "PWM Module output function";

                // Each PWM module is a group with its own id (1, 5, 6, 7) holding one row that
                // carries the same id. CAN module rows use the CANGPO pin class.
                LinkedOutputSelectControl selectControlPWM1 = new LinkedOutputSelectControl();
                selectControlPWM1.SelectableOutputItems = OutputFunctionsHandler.OutputPinFunctionsList(OutputFunctions.OutputPinClass.CANGPO, settingsHandler);
                //Link
                selectControlPWM1.Link(settingsHandler["CANMOD PWM Output Func"]);
                // Row id 1 equals the group box id given just above. visibilityHandler toggles id
                // 1 from the HaveCAN PWM1 setting.
                formGen.AddOneLineItem(selectControlPWM1,
                pwm01Name,
                "",
                1);
                // Button number 128. Across the CAN modules the numbers form one run: 128 for PWM
                // 1, 129 and 130 for E-Throttle, 131 to 138 for the CAN output module, 139 to 146
                // for Trac, 147 to 149 for PWM 2 to 4, and 150 to 169 for PDM 1.
                AddSettingsPage_CreateTestAndHelpButtons(128, testButtonList, helpButtonList, buttonMasterList, selectControlPWM1);

                //PWM 2
                formGen.AddGroupBox("PWM Module 2", 5);
                bool hidePwm2 = true;
                string pwm02Name = "PWM Module 2 output function";

                LinkedOutputSelectControl selectControlPWM2 = new LinkedOutputSelectControl();
                selectControlPWM2.SelectableOutputItems = OutputFunctionsHandler.OutputPinFunctionsList(OutputFunctions.OutputPinClass.CANGPO, settingsHandler);
                //Link
                selectControlPWM2.Link(settingsHandler["CANMOD PWM Output Func2"]);
                formGen.AddOneLineItem(selectControlPWM2,
                pwm02Name,
                "",
                5);
                // 147 continues after the Trac numbers (139 to 146) rather than following 128.
                AddSettingsPage_CreateTestAndHelpButtons(147, testButtonList, helpButtonList, buttonMasterList, selectControlPWM2);

                //PWM 3
                formGen.AddGroupBox("PWM Module 3", 6);
                bool hidePwm3 = true;
                string pwm03Name = "PWM Module 3 output function";

                LinkedOutputSelectControl selectControlPWM3 = new LinkedOutputSelectControl();
                selectControlPWM3.SelectableOutputItems = OutputFunctionsHandler.OutputPinFunctionsList(OutputFunctions.OutputPinClass.CANGPO, settingsHandler);
                //Link
                selectControlPWM3.Link(settingsHandler["CANMOD PWM Output Func3"]);
                // Row id 6 matches this group and is toggled from HaveCAN PWM3.
                formGen.AddOneLineItem(selectControlPWM3,
                pwm03Name,
                "",
                6);
                AddSettingsPage_CreateTestAndHelpButtons(148, testButtonList, helpButtonList, buttonMasterList, selectControlPWM3);

                //PWM 4
                formGen.AddGroupBox("PWM Module 4", 7);
                bool hidePwm4 = true;
                string pwm04Name = "PWM Module 4 output function";

                LinkedOutputSelectControl selectControlPWM4 = new LinkedOutputSelectControl();
                selectControlPWM4.SelectableOutputItems = OutputFunctionsHandler.OutputPinFunctionsList(OutputFunctions.OutputPinClass.CANGPO, settingsHandler);
                //Link
                selectControlPWM4.Link(settingsHandler["CANMOD PWM Output Func4"]);
                // Row id 7 matches this group and is toggled from HaveCAN PWM4.
                formGen.AddOneLineItem(selectControlPWM4,
                pwm04Name,
                "",
                7);
                AddSettingsPage_CreateTestAndHelpButtons(149, testButtonList, helpButtonList, buttonMasterList, selectControlPWM4);

                //Dbw
                formGen.AddGroupBox("E-Throttle Module", 2);
                bool hideDbw = true;

                // The E-Throttle module has two rows, + and -, both BIPOLAR and both under id 2,
                // so the single HaveCAN DBW1 setting controls them together.
                LinkedOutputSelectControl selectControlDBW1 = new LinkedOutputSelectControl();
                selectControlDBW1.SelectableOutputItems = OutputFunctionsHandler.OutputPinFunctionsList(OutputFunctions.OutputPinClass.BIPOLAR, settingsHandler);
                //Link
                selectControlDBW1.Link(settingsHandler["CANMOD DBW Output Func 1"]);
                formGen.AddOneLineItem(selectControlDBW1,
                "E-Throttle Module + output function",
                "",
                2);

                LinkedOutputSelectControl selectControlDBW2 = new LinkedOutputSelectControl();
                selectControlDBW2.SelectableOutputItems = OutputFunctionsHandler.OutputPinFunctionsList(OutputFunctions.OutputPinClass.BIPOLAR, settingsHandler);
                //Link
                selectControlDBW2.Link(settingsHandler["CANMOD DBW Output Func 2"]);
                formGen.AddOneLineItem(selectControlDBW2,
                "E-Throttle Module - output function",
                "",
                2);
                // Buttons for both E-Throttle rows are created after both rows exist, DBW1 first.
                // The list order is therefore DBW1 then DBW2, with numbers 129 and 130.
                AddSettingsPage_CreateTestAndHelpButtons(129, testButtonList, helpButtonList, buttonMasterList, selectControlDBW1);
                AddSettingsPage_CreateTestAndHelpButtons(130, testButtonList, helpButtonList, buttonMasterList, selectControlDBW2);

                //CAN Module out 8
                formGen.AddGroupBox("CAN Output Module", 3);
                bool hideOut8 = true;


                // Eight CAN output rows, shown in the reverse of the setting numbering.
                for (int i = 0; i < 8; i++)
                {
                    int pinNr = i + 1;
                    // inverseName maps displayed pin 1 to setting 8 and pin 8 to setting 1, so the
                    // caption and the linked setting run in opposite directions.
                    int inverseName = 9 - pinNr;
                    string name = "CAN module out " + pinNr + " function";
                    string extName = "CANMOD OUT8 Output Func " + inverseName;

                    LinkedOutputSelectControl selectControl = new LinkedOutputSelectControl();
                    selectControl.SelectableOutputItems = OutputFunctionsHandler.OutputPinFunctionsList(OutputFunctions.OutputPinClass.CANGPO, settingsHandler);
                    //Link
                    selectControl.Link(settingsHandler[extName]);

                    formGen.AddOneLineItem(selectControl,
                    name,
                    "",
                    3);
                    // The button number follows the setting number, not the displayed pin. Index 0
                    // (pin 1, Func 8) gives 138 and index 7 (pin 8, Func 1) gives 131, i.e. 130
                    // plus the Func number.
                    AddSettingsPage_CreateTestAndHelpButtons(7 - i + 131, testButtonList, helpButtonList, buttonMasterList, selectControl);
                }

                //CAN Trac Module
                formGen.AddGroupBox("CAN Trac Module", 4);
                bool hideTrac = true;

                // Eight Trac rows, linked in the order they are shown, all under group id 4.
                for (int i = 0; i < 8; i++)
                {
                    int pinNr = i + 1;
                    string name = "CAN TracMod out " + pinNr + " function";
                    string extName = "CANMOD Trac Output Func " + pinNr;

                    LinkedOutputSelectControl selectControl = new LinkedOutputSelectControl();

                    selectControl.SelectableOutputItems = OutputFunctionsHandler.OutputPinFunctionsList(OutputFunctions.OutputPinClass.CANGPO, settingsHandler);
                    //Link
                    selectControl.Link(settingsHandler[extName]);

                    formGen.AddOneLineItem(selectControl,
                    name,
                    "",
                    4);
                    // Index plus 139: pin 1 gives 139 and pin 8 gives 146.
                    AddSettingsPage_CreateTestAndHelpButtons(i + 129 + 10, testButtonList, helpButtonList, buttonMasterList, selectControl);
                }

                //PDM 1
                formGen.AddGroupBox("PDM 1", 300);
                bool hidePDM1 = true;

                // Twenty PDM rows. The group has id 300 and each row its own id from 301 to 320,
                // so visibilityHandler can hide single rows as well as the whole group.
                for (int i = 0; i < 20; i++)
                {
                    int pinNr = i + 1;
                    string name = "PDM out " + pinNr + " function";
                    string extName = "CANMOD PDM1 Output Func " + pinNr;

                    LinkedOutputSelectControl selectControl = new LinkedOutputSelectControl();

                    selectControl.SelectableOutputItems = OutputFunctionsHandler.OutputPinFunctionsList(OutputFunctions.OutputPinClass.CANGPO, settingsHandler);
                    //Link
                    selectControl.Link(settingsHandler[extName]);
                    // The row id is 300 plus the pin number, so pin 1 is 301 and pin 20 is 320,
                    // matching ShowItemGroup and HideItemGroup in visibilityHandler.
                    formGen.AddOneLineItem(selectControl,
                    name,
                    "",
                    300 + i + 1);
                    // Index plus 150: pin 1 gives 150 and pin 20 gives 169.
                    AddSettingsPage_CreateTestAndHelpButtons(i + 129 + 21, testButtonList, helpButtonList, buttonMasterList, selectControl);
                }


                //Set buttons to page
                foreach (FormGenButton button in testButtonList)
                {
                    // Buttons are added to the page itself, outside the generated layout, and made
                    // visible. auxPinUpdateHandler then hides the ones that do not apply.
                    SettingsPage.Controls.Add(button);
                    button.Visible = true;
                }

                foreach (FormGenButton button in helpButtonList)
                {
                    SettingsPage.Controls.Add(button);
                    button.Visible = true;
                }


                //Place all the buttons
                EventHandler buttonPosHandler = (sender, e) =>
                {
                    // Test button i goes 70 pixels right of its anchor's right edge, level with
                    // the anchor's top. CtrlPointToPanelPoint converts the point from the anchor's
                    // coordinates to the page's, since the buttons are page children.
                    for (int i = 0; i < testButtonList.Count; i++)
                    {
                        testButtonList[i].Location = formGen.CtrlPointToPanelPoint(new Point(buttonMasterList[i].Right + 70, buttonMasterList[i].Top), buttonMasterList[i]);
                        testButtonList[i].BringToFront();
                    }
                    for (int i = 0; i < helpButtonList.Count; i++)
                    {
                        // Help buttons sit 136 pixels (16 + 120) right of the anchor, to the right
                        // of the test button. BringToFront keeps both above the generated
                        // controls.
                        helpButtonList[i].Location = formGen.CtrlPointToPanelPoint(new Point(buttonMasterList[i].Right + 16 + 120, buttonMasterList[i].Top), buttonMasterList[i]);
                        helpButtonList[i].BringToFront();
                    }
                    Debug.WriteLine("buttonPosHandler");
                };

                // Positions are recomputed whenever formGen raises GUIUpdatedEvent, so the buttons
                // follow their rows when the layout changes.
                formGen.GUIUpdatedEvent += buttonPosHandler;



                // Does nothing while settings are loading; LoadingCompleted runs it afterwards. It
                // shows pin rows per ECU type, module groups per their HaveCAN setting and single
                // PDM rows per pin function, then calls ArangeControls to redo the layout.
                EventHandler visibilityHandler = (sender, e) =>
                {
                    //Aux pin visability check
                    if (!settingsHandler.IsLoading)
                    {
                        for (int i = 0; i < auxPinsSettingsList.Count; i++)
                        {
                            // A pin's availability is found by looking its setting up in
                            // allOutputPinsSettingsList and using that position in
                            // allOutputPinsECUAvailabilityList. Both lists must be in the same
                            // order and contain every aux, INJ and IGN setting. HasFlag is true
                            // when every bit of the current ECUType is set in that pin's entry.
                            formGen.SetVisability(11000 + i, allOutputPinsECUAvailabilityList[allOutputPinsSettingsList.IndexOf(auxPinsSettingsList[i])].HasFlag(settingsHandler.ECUType));
                        }
                        for (int i = 0; i < injPinsSettingsList.Count; i++)
                        {
                            formGen.SetVisability(12000 + i, allOutputPinsECUAvailabilityList[allOutputPinsSettingsList.IndexOf(injPinsSettingsList[i])].HasFlag(settingsHandler.ECUType));
                        }
                        for (int i = 0; i < ignPinsSettingsList.Count; i++)
                        {
                            formGen.SetVisability(13000 + i, allOutputPinsECUAvailabilityList[allOutputPinsSettingsList.IndexOf(ignPinsSettingsList[i])].HasFlag(settingsHandler.ECUType));
                        }

                        //CAN modulle visibility check
                        formGen.SetVisability(1, (settingsHandler["HaveCAN PWM1"].ValueIntNoScaleNativeUnit != 0));
                        // A module group is shown when its HaveCAN value is non-zero; a value of
                        // zero hides it.
                        formGen.SetVisability(5, (settingsHandler["HaveCAN PWM2"].ValueIntNoScaleNativeUnit != 0));
                        formGen.SetVisability(6, (settingsHandler["HaveCAN PWM3"].ValueIntNoScaleNativeUnit != 0));
                        formGen.SetVisability(7, (settingsHandler["HaveCAN PWM4"].ValueIntNoScaleNativeUnit != 0));
                        formGen.SetVisability(2, (settingsHandler["HaveCAN DBW1"].ValueIntNoScaleNativeUnit != 0));
                        formGen.SetVisability(3, (settingsHandler["HaveCAN Out8"].ValueIntNoScaleNativeUnit != 0));
                        formGen.SetVisability(4, (settingsHandler["HaveCAN TracMod"].ValueIntNoScaleNativeUnit != 0));

                        // PDM 1 uses group id 300, and its rows are handled one by one below.
                        formGen.SetVisability(300, (settingsHandler["HaveCAN PDM1"].ValueIntNoScaleNativeUnit != 0));

                        //CAN PDM1 pin visability check
                        for (int i = 0; i < 20; i++)
                        {
                            int pinNr = i + 1;
                            // A PDM row is shown only when that pin's PinFunction setting equals
                            // 10 and PDM 1 is present. Any other value, or an absent PDM 1, hides
                            // row 301 plus the index.
                            if (settingsHandler["PDM1 PinFunction " + pinNr].ValueIntNoScaleNativeUnit == 10 && settingsHandler["HaveCAN PDM1"].ValueIntNoScaleNativeUnit != 0)
                            {
                                formGen.ShowItemGroup(301 + i);
                            }
                            else
                            {
                                formGen.HideItemGroup(301 + i);
                            }
                        }

                        //Update gui
                        formGen.ArangeControls();
                    }
                };

                // Module presence changes, a finished load and a version update all rerun the
                // visibility pass.
                settingsHandler["HaveCAN PWM1"].SettingChanged += visibilityHandler;
                settingsHandler["HaveCAN PWM2"].SettingChanged += visibilityHandler;
                settingsHandler["HaveCAN PWM3"].SettingChanged += visibilityHandler;
                settingsHandler["HaveCAN PWM4"].SettingChanged += visibilityHandler;
                settingsHandler["HaveCAN DBW1"].SettingChanged += visibilityHandler;
                settingsHandler["HaveCAN Out8"].SettingChanged += visibilityHandler;
                settingsHandler["HaveCAN TracMod"].SettingChanged += visibilityHandler;
                settingsHandler["HaveCAN PDM1"].SettingChanged += visibilityHandler;
                settingsHandler.LoadingCompleted += visibilityHandler;
                settingsHandler.VersionUpdated += visibilityHandler;

                // Each PDM pin function change reruns it too, since single row visibility depends
                // on those values.
                settingsHandler["PDM1 PinFunction 1"].SettingChanged += visibilityHandler;
                settingsHandler["PDM1 PinFunction 2"].SettingChanged += visibilityHandler;
                settingsHandler["PDM1 PinFunction 3"].SettingChanged += visibilityHandler;
                settingsHandler["PDM1 PinFunction 4"].SettingChanged += visibilityHandler;
                settingsHandler["PDM1 PinFunction 5"].SettingChanged += visibilityHandler;
                settingsHandler["PDM1 PinFunction 6"].SettingChanged += visibilityHandler;
                settingsHandler["PDM1 PinFunction 7"].SettingChanged += visibilityHandler;
                settingsHandler["PDM1 PinFunction 8"].SettingChanged += visibilityHandler;
                settingsHandler["PDM1 PinFunction 9"].SettingChanged += visibilityHandler;
                settingsHandler["PDM1 PinFunction 10"].SettingChanged += visibilityHandler;
                settingsHandler["PDM1 PinFunction 11"].SettingChanged += visibilityHandler;
                settingsHandler["PDM1 PinFunction 12"].SettingChanged += visibilityHandler;
                settingsHandler["PDM1 PinFunction 13"].SettingChanged += visibilityHandler;
                settingsHandler["PDM1 PinFunction 14"].SettingChanged += visibilityHandler;
                settingsHandler["PDM1 PinFunction 15"].SettingChanged += visibilityHandler;
                settingsHandler["PDM1 PinFunction 16"].SettingChanged += visibilityHandler;
                settingsHandler["PDM1 PinFunction 17"].SettingChanged += visibilityHandler;
                settingsHandler["PDM1 PinFunction 18"].SettingChanged += visibilityHandler;
                settingsHandler["PDM1 PinFunction 19"].SettingChanged += visibilityHandler;
                settingsHandler["PDM1 PinFunction 20"].SettingChanged += visibilityHandler;

                //Aux pin update check
                EventHandler auxPinUpdateHandler = (sender, e) =>
                {
                    // Refreshes the realtime value names, then sets each button pair's visibility
                    // and the help button's Tag from the anchor's setting. Like the visibility
                    // pass, it skips its work while settings are loading.
                    if (!settingsHandler.IsLoading)
                    {
                        UpdateOutputStateRTValueNames();
                        // The loop runs over testButtonList but indexes helpButtonList and
                        // buttonMasterList with the same i, relying on the three lists having
                        // matching entries.
                        for (int i = 0; i < testButtonList.Count; i++)
                        {
                            // Comparing GetType with typeof matches only that exact class, not
                            // subclasses. Buttons of other anchors keep whatever visibility they
                            // have.
                            if (buttonMasterList[i].GetType() == typeof(LinkedOutputSelectControl))
                            {
                                LinkedOutputSelectControl selectControl = buttonMasterList[i] as LinkedOutputSelectControl;
                                // The module flags are read again on each pass through the loop; a
                                // value of zero means the module is absent.
                                bool isNotCANOut8 = settingsHandler["HaveCAN Out8"].ValueIntNoScaleNativeUnit == 0;
                                bool isNotCANTrac = settingsHandler["HaveCAN TracMod"].ValueIntNoScaleNativeUnit == 0;
                                bool isNotCANPDM1 = settingsHandler["HaveCAN PDM1"].ValueIntNoScaleNativeUnit == 0;

                                // The help button's Tag is set to the selected function value
                                // whatever visibility follows.
                                helpButtonList[i].Tag = selectControl.Setting.ValueIntNoScaleNativeUnit;

                                // Both buttons are hidden in three cases: the anchor is a module
                                // row whose module is absent; its row is hidden (guiItem.Hide); or
                                // it is a PDM row where PDM 1 is absent and that pin's function is
                                // 10. Both E-Throttle rows follow HaveCAN DBW1. GPO, INJ and IGN
                                // rows reach this branch only through guiItem.Hide.
                                if ((selectControl.Setting.Name == "CANMOD PWM Output Func" && settingsHandler["HaveCAN PWM1"].ValueIntNoScaleNativeUnit == 0) ||
                                (selectControl.Setting.Name == "CANMOD PWM Output Func2" && settingsHandler["HaveCAN PWM2"].ValueIntNoScaleNativeUnit == 0) ||
                                (selectControl.Setting.Name == "CANMOD PWM Output Func3" && settingsHandler["HaveCAN PWM3"].ValueIntNoScaleNativeUnit == 0) ||
                                (selectControl.Setting.Name == "CANMOD PWM Output Func4" && settingsHandler["HaveCAN PWM4"].ValueIntNoScaleNativeUnit == 0) ||
                                (selectControl.Setting.Name == "CANMOD DBW Output Func 1" && settingsHandler["HaveCAN DBW1"].ValueIntNoScaleNativeUnit == 0) ||
                                (selectControl.Setting.Name == "CANMOD DBW Output Func 2" && settingsHandler["HaveCAN DBW1"].ValueIntNoScaleNativeUnit == 0) ||
                                (selectControl.Setting.Name == "CANMOD OUT8 Output Func 1" && isNotCANOut8) ||
                                (selectControl.Setting.Name == "CANMOD OUT8 Output Func 2" && isNotCANOut8) ||
                                (selectControl.Setting.Name == "CANMOD OUT8 Output Func 3" && isNotCANOut8) ||
                                (selectControl.Setting.Name == "CANMOD OUT8 Output Func 4" && isNotCANOut8) ||
                                (selectControl.Setting.Name == "CANMOD OUT8 Output Func 5" && isNotCANOut8) ||
                                (selectControl.Setting.Name == "CANMOD OUT8 Output Func 6" && isNotCANOut8) ||
                                (selectControl.Setting.Name == "CANMOD OUT8 Output Func 7" && isNotCANOut8) ||
                                (selectControl.Setting.Name == "CANMOD OUT8 Output Func 8" && isNotCANOut8) ||
                                (selectControl.Setting.Name == "CANMOD Trac Output Func 1" && isNotCANTrac) ||
                                (selectControl.Setting.Name == "CANMOD Trac Output Func 2" && isNotCANTrac) ||
                                (selectControl.Setting.Name == "CANMOD Trac Output Func 3" && isNotCANTrac) ||
                                (selectControl.Setting.Name == "CANMOD Trac Output Func 4" && isNotCANTrac) ||
                                (selectControl.Setting.Name == "CANMOD Trac Output Func 5" && isNotCANTrac) ||
                                (selectControl.Setting.Name == "CANMOD Trac Output Func 6" && isNotCANTrac) ||
                                (selectControl.Setting.Name == "CANMOD Trac Output Func 7" && isNotCANTrac) ||
                                (selectControl.Setting.Name == "CANMOD Trac Output Func 8" && isNotCANTrac) ||
                                (selectControl.Setting.Name == "CANMOD PDM1 Output Func 1" && isNotCANPDM1 && settingsHandler["PDM1 PinFunction 1"].ValueIntNoScaleNativeUnit == 10) ||
                                (selectControl.Setting.Name == "CANMOD PDM1 Output Func 2" && isNotCANPDM1 && settingsHandler["PDM1 PinFunction 2"].ValueIntNoScaleNativeUnit == 10) ||
                                (selectControl.Setting.Name == "CANMOD PDM1 Output Func 3" && isNotCANPDM1 && settingsHandler["PDM1 PinFunction 3"].ValueIntNoScaleNativeUnit == 10) ||
                                (selectControl.Setting.Name == "CANMOD PDM1 Output Func 4" && isNotCANPDM1 && settingsHandler["PDM1 PinFunction 4"].ValueIntNoScaleNativeUnit == 10) ||
                                (selectControl.Setting.Name == "CANMOD PDM1 Output Func 5" && isNotCANPDM1 && settingsHandler["PDM1 PinFunction 5"].ValueIntNoScaleNativeUnit == 10) ||
                                (selectControl.Setting.Name == "CANMOD PDM1 Output Func 6" && isNotCANPDM1 && settingsHandler["PDM1 PinFunction 6"].ValueIntNoScaleNativeUnit == 10) ||
                                (selectControl.Setting.Name == "CANMOD PDM1 Output Func 7" && isNotCANPDM1 && settingsHandler["PDM1 PinFunction 7"].ValueIntNoScaleNativeUnit == 10) ||
                                (selectControl.Setting.Name == "CANMOD PDM1 Output Func 8" && isNotCANPDM1 && settingsHandler["PDM1 PinFunction 8"].ValueIntNoScaleNativeUnit == 10) ||
                                (selectControl.Setting.Name == "CANMOD PDM1 Output Func 9" && isNotCANPDM1 && settingsHandler["PDM1 PinFunction 9"].ValueIntNoScaleNativeUnit == 10) ||
                                (selectControl.Setting.Name == "CANMOD PDM1 Output Func 10" && isNotCANPDM1 && settingsHandler["PDM1 PinFunction 10"].ValueIntNoScaleNativeUnit == 10) ||
                                (selectControl.Setting.Name == "CANMOD PDM1 Output Func 11" && isNotCANPDM1 && settingsHandler["PDM1 PinFunction 11"].ValueIntNoScaleNativeUnit == 10) ||
                                (selectControl.Setting.Name == "CANMOD PDM1 Output Func 12" && isNotCANPDM1 && settingsHandler["PDM1 PinFunction 12"].ValueIntNoScaleNativeUnit == 10) ||
                                (selectControl.Setting.Name == "CANMOD PDM1 Output Func 13" && isNotCANPDM1 && settingsHandler["PDM1 PinFunction 13"].ValueIntNoScaleNativeUnit == 10) ||
                                (selectControl.Setting.Name == "CANMOD PDM1 Output Func 14" && isNotCANPDM1 && settingsHandler["PDM1 PinFunction 14"].ValueIntNoScaleNativeUnit == 10) ||
                                (selectControl.Setting.Name == "CANMOD PDM1 Output Func 15" && isNotCANPDM1 && settingsHandler["PDM1 PinFunction 15"].ValueIntNoScaleNativeUnit == 10) ||
                                (selectControl.Setting.Name == "CANMOD PDM1 Output Func 16" && isNotCANPDM1 && settingsHandler["PDM1 PinFunction 16"].ValueIntNoScaleNativeUnit == 10) ||
                                (selectControl.Setting.Name == "CANMOD PDM1 Output Func 17" && isNotCANPDM1 && settingsHandler["PDM1 PinFunction 17"].ValueIntNoScaleNativeUnit == 10) ||
                                (selectControl.Setting.Name == "CANMOD PDM1 Output Func 18" && isNotCANPDM1 && settingsHandler["PDM1 PinFunction 18"].ValueIntNoScaleNativeUnit == 10) ||
                                (selectControl.Setting.Name == "CANMOD PDM1 Output Func 19" && isNotCANPDM1 && settingsHandler["PDM1 PinFunction 19"].ValueIntNoScaleNativeUnit == 10) ||
                                (selectControl.Setting.Name == "CANMOD PDM1 Output Func 20" && isNotCANPDM1 && settingsHandler["PDM1 PinFunction 20"].ValueIntNoScaleNativeUnit == 10) ||
                                selectControl.guiItem.Hide
                                )
                                {
                                    testButtonList[i].Visible = false;
                                    helpButtonList[i].Visible = false;
                                }
                                else if (selectControl.Setting.ValueIntNoScaleNativeUnit >= 100 || selectControl.Setting.ValueIntNoScaleNativeUnit == 10)
                                {
                                    // A function value of 100 or more, or exactly 10, shows the
                                    // test button. For example, 120 shows it and 3 does not. Help
                                    // visibility is decided by
                                    // AddSettingsPage_GetHelpButtonVisability from the same value.
                                    testButtonList[i].Visible = true;
                                    testButtonList[i].BringToFront();
                                    helpButtonList[i].Visible = AddSettingsPage_GetHelpButtonVisability(selectControl.Setting.ValueIntNoScaleNativeUnit);
                                    helpButtonList[i].BringToFront();
                                }
                                else
                                {
                                    // Other values hide the test button, while help visibility
                                    // still comes from the value.
                                    testButtonList[i].Visible = false;
                                    helpButtonList[i].Visible = AddSettingsPage_GetHelpButtonVisability(selectControl.Setting.ValueIntNoScaleNativeUnit);
                                    helpButtonList[i].BringToFront();
                                }
                            }
                        }
                    }
                };

                // Any change to an output pin setting reruns the button pass.
                foreach (FenleLin.ECUCom.ECUSetting setting in allOutputPinsSettingsList)
                {
                    setting.SettingChanged += auxPinUpdateHandler;
                }

                // As with the visibility pass, a finished load or a version update reruns it.
                settingsHandler.LoadingCompleted += auxPinUpdateHandler;
                settingsHandler.VersionUpdated += auxPinUpdateHandler;

                // The PDM pin functions feed the PDM hide condition above, so their changes rerun
                // the pass as well.
                settingsHandler["PDM1 PinFunction 1"].SettingChanged += auxPinUpdateHandler;
                settingsHandler["PDM1 PinFunction 2"].SettingChanged += auxPinUpdateHandler;
                settingsHandler["PDM1 PinFunction 3"].SettingChanged += auxPinUpdateHandler;
                settingsHandler["PDM1 PinFunction 4"].SettingChanged += auxPinUpdateHandler;
                settingsHandler["PDM1 PinFunction 5"].SettingChanged += auxPinUpdateHandler;
                settingsHandler["PDM1 PinFunction 6"].SettingChanged += auxPinUpdateHandler;
                settingsHandler["PDM1 PinFunction 7"].SettingChanged += auxPinUpdateHandler;
                settingsHandler["PDM1 PinFunction 8"].SettingChanged += auxPinUpdateHandler;
                settingsHandler["PDM1 PinFunction 9"].SettingChanged += auxPinUpdateHandler;
                settingsHandler["PDM1 PinFunction 10"].SettingChanged += auxPinUpdateHandler;
                settingsHandler["PDM1 PinFunction 11"].SettingChanged += auxPinUpdateHandler;
                settingsHandler["PDM1 PinFunction 12"].SettingChanged += auxPinUpdateHandler;
                settingsHandler["PDM1 PinFunction 13"].SettingChanged += auxPinUpdateHandler;
                settingsHandler["PDM1 PinFunction 14"].SettingChanged += auxPinUpdateHandler;
                settingsHandler["PDM1 PinFunction 15"].SettingChanged += auxPinUpdateHandler;
                settingsHandler["PDM1 PinFunction 16"].SettingChanged += auxPinUpdateHandler;
                settingsHandler["PDM1 PinFunction 17"].SettingChanged += auxPinUpdateHandler;
                settingsHandler["PDM1 PinFunction 18"].SettingChanged += auxPinUpdateHandler;
                settingsHandler["PDM1 PinFunction 19"].SettingChanged += auxPinUpdateHandler;
                settingsHandler["PDM1 PinFunction 20"].SettingChanged += auxPinUpdateHandler;

                //Refresh on values
                bool firstBuild = currentValueLabels == null;
                // firstBuild is taken before this assignment, so it is true only while
                // currentValueLabels is still null, i.e. on the first run of CreatePageEvent.
                currentValueLabels = valueLabelList;
                // On disconnect, every current label shows "---" in white.
                if (firstBuild) realtimeDataHandler.DisconnectedEvent += (s, e) =>
                {
                    foreach (Label label in currentValueLabels)
                    {
                        label.Text = "---";
                        label.ForeColor = Color.White;
                    }
                };

                // UpdateEvent refreshes every current label from realtime data.
                if (firstBuild) realtimeDataHandler.UpdateEvent += (e, t) =>
                {
                    foreach (Label label in currentValueLabels)
                    {
                        // Labels whose Tag is not an int are left as they are.
                        if (label.Tag.GetType() == typeof(int))
                        {
                            // The realtime channel is the label's Tag plus 409, so a Tag of 8
                            // reads channel 417.
                            int id = (int)label.Tag + 409;
                            double value = realtimeDataHandler[id].Value;
                            string valueText = realtimeDataHandler[id].ToString();
                            label.Text = valueText;
                            // Colour rule: 0 is white, exactly 100 is lime green, and anything
                            // else, including values between 0 and 100, is yellow.
                            if (value == 0) label.ForeColor = Color.White;
                            else if (value == 100) label.ForeColor = Color.LimeGreen;
                            else label.ForeColor = Color.Yellow;
                        }

                    }
                };

                //Output naming update handler
                EventHandler outputNamingUpdateHandler = (sender, e) =>
                {
                    // Reruns UpdateText on every select control anchor so the shown texts pick up
                    // renamed outputs. Skipped while settings are loading.
                    if (!settingsHandler.IsLoading)
                    {
                        // Anchors are taken from buttonMasterList, the same list the button
                        // handlers use.
                        for (int i = 0; i < buttonMasterList.Count; i++)
                        {
                            if (buttonMasterList[i].GetType() == typeof(LinkedOutputSelectControl))
                            {
                                LinkedOutputSelectControl selectControl = buttonMasterList[i] as LinkedOutputSelectControl;
                                selectControl.UpdateText();
                            }
                        }
                    }
                };

                // Subscribed to the Textname settings of the general-purpose outputs, so renaming
                // one refreshes the dropdown texts on this page.
                settingsHandler["GPPID1 Textname"].SettingChanged += outputNamingUpdateHandler;
                settingsHandler["GPPID1 Textname"].SettingChanged += outputNamingUpdateHandler;
                settingsHandler["GPPID2 Textname"].SettingChanged += outputNamingUpdateHandler;
                settingsHandler["GPPID2 Textname"].SettingChanged += outputNamingUpdateHandler;
                settingsHandler["GPO 1 Textname"].SettingChanged += outputNamingUpdateHandler;
                settingsHandler["GPO 2 Textname"].SettingChanged += outputNamingUpdateHandler;
                settingsHandler["GPO 3 Textname"].SettingChanged += outputNamingUpdateHandler;
                settingsHandler["GPO 4 Textname"].SettingChanged += outputNamingUpdateHandler;
                settingsHandler["GPO 5 Textname"].SettingChanged += outputNamingUpdateHandler;
                settingsHandler["GPO 6 Textname"].SettingChanged += outputNamingUpdateHandler;
                settingsHandler["GPO 7 Textname"].SettingChanged += outputNamingUpdateHandler;
                settingsHandler["GPO 8 Textname"].SettingChanged += outputNamingUpdateHandler;
                settingsHandler["GPO 9 Textname"].SettingChanged += outputNamingUpdateHandler;
                settingsHandler["GPO 10 Textname"].SettingChanged += outputNamingUpdateHandler;
                settingsHandler["GPPWM1 Textname"].SettingChanged += outputNamingUpdateHandler;
                settingsHandler["GPPWM2 Textname"].SettingChanged += outputNamingUpdateHandler;
                settingsHandler["GPPWM3 Textname"].SettingChanged += outputNamingUpdateHandler;
                settingsHandler["GPFreq1 Textname"].SettingChanged += outputNamingUpdateHandler;
                settingsHandler["GPFreq2 Textname"].SettingChanged += outputNamingUpdateHandler;

                // After a load the names are refreshed once more.
                settingsHandler.LoadingCompleted += outputNamingUpdateHandler;

                //Update visability and aux pin handler
                visibilityHandler.Invoke(this, EventArgs.Empty);
                // These direct calls bring the newly built page in line with the current settings.
                // Both handlers return early while settings are loading, in which case
                // LoadingCompleted runs them later.
                auxPinUpdateHandler.Invoke(this, EventArgs.Empty);


            };
        }
    }
}
