/*
 * Builds the settings-tree pages for CAN keypad buttons, OEM CAN buttons, the angle logger and the
 * counters, and copies counter names into realtime data items. Each AddSettingsPage_ method
 * creates a SettingsPanelPage, adds it under a parent tree node, and gives a TabPageHideHandler
 * the setting values that make the page visible. The controls are built in the page's
 * CreatePageEvent handler through an AutoFormGenerator, and each control is linked to a
 * settingsHandler entry found by a composed key string. Rows are placed in numbered item groups,
 * and a local handler recomputes which groups are visible. That handler runs on setting load, on
 * combo selection change, on settingsHandler.LoadingCompleted and once when the page is built, and
 * it returns early while settingsHandler.IsLoading is set. Name helpers build page titles from a
 * text-name setting, and rename handlers keep the tree node and page name in step with that
 * setting.
 */
using FenleLin.ECUCom;
using FenleLin.ECUGuiCtrl;
using CaltaVex;
using SourceGrid.Cells;
using SourceGrid.Cells.Editors;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using static FenleLin.ECUCom.ECUCommandHandler;
using static FenleLin.ECUCom.ECUSetting;
using Helpers = FenleLin.Helpers;

namespace main
{
    public partial class Main
    {

        /// <summary>
        /// Builds a keypad page title of the form "Button N", adds "PDM " in front for Pdm1, and
        /// appends the user text name in parentheses when it is not empty. For example, chNr 3 on
        /// Pdm1 with the name "Horn" gives "PDM Button 3 (Horn)". The name is read from the
        /// "Keypad1 N Textname" key whichever controller is passed.
        /// </summary>
        private string GetKeypadButtonPageName(int chNr, ControllerId ecuIndex)
        {
            var ret = "Button " + chNr.ToString();
            if (ecuIndex == ControllerId.Pdm1)
            {
                ret = "PDM " + ret;
            }

            var nameSetting = settingsHandler["Keypad1 " + chNr.ToString() + " Textname"];
            // With an empty name the title stays bare, for example "Button 3".
            if (nameSetting.ValueString != "")
            {
                ret += " (" + settingsHandler["Keypad1 " + chNr.ToString() + " Textname"].ValueString + ")";
            }

            return ret;
        }

        /// <summary>
        /// buttonIndex is zero-based and logicNr is the one-based button number used in every
        /// setting key and label. ECUTextPart chooses between the "CAN ECU ..." and "CAN PDM ..."
        /// key families. Any controller other than MAINECU uses the PDM keys.
        /// </summary>
        private void AddSettingsPage_CANKeypadButton(TreeNode treeNodeParent, ControllerId ecuIndex, int buttonIndex)
        {
            string ECUTextPart;
            int logicNr = buttonIndex + 1;
            if (ecuIndex == ControllerId.MAINECU)
            {
                ECUTextPart = "ECU";
            }
            else
            {
                ECUTextPart = "PDM";
            }

            // The page starts with the title from GetKeypadButtonPageName, so a name that is
            // already set appears before any rename event fires.
            SettingsPanelPage SettingsPage = new SettingsPanelPage(GetKeypadButtonPageName(logicNr, ecuIndex), this, "settings-can_keypad-keypad_settings", 166);
            var thisNode = AddSettingsPage(SettingsPage, treeNodeParent);
            var helpHandler = new TabPageHideHandler(treeNodeParent, thisNode);

            // Enumerable.Range(start, count) yields count values from start. For buttonIndex 2
            // that is Range(3, 14), so the values run from 3 to 16, and the page for button 3
            // shows whenever the keypad button count is 3 or more. For buttonIndex 16 the count is
            // 0, so no value shows the page. A buttonIndex above 16 gives a negative count, and
            // Range throws ArgumentOutOfRangeException for that.
            helpHandler.AddSettingDependency(settingsHandler["CAN " + ECUTextPart + " Keypad 1 Buttoncount"], Enumerable.Range(buttonIndex + 1, 16 - buttonIndex).ToArray());//buttonIndex + 1 to 16 show page

            // Keeps the tree node and page title current when the button name changes. Tag is set
            // first because the page Name is copied from it, and UpdateTreeNodeName then redraws
            // the node.
            settingsHandler["Keypad1 " + logicNr.ToString() + " Textname"].SettingChanged += (a, b) =>
            {
                thisNode.Tag = GetKeypadButtonPageName(logicNr, ecuIndex);
                SettingsPage.Name = thisNode.Tag as string;
                UpdateTreeNodeName(thisNode);
            };
            // Builds the button's form when the page raises CreatePageEvent. Every control links
            // to a key made of the ECU/PDM part and logicNr.
            SettingsPage.CreatePageEvent += (a, b) =>
            {
                var formGen = new AutoFormGenerator(SettingsPage);
                formGen.AddGroupBox("Button " + logicNr.ToString() + " settings");

                {
                    var txtBox = new LinkedTextBox();
                    txtBox.Link(settingsHandler["Keypad1 " + logicNr.ToString() + " Textname"]);

                    formGen.AddOneLineItem(txtBox, "Description", "", 100);
                }

                // Steps values carry meaning for the visibility handler below. 0 means unused, 1
                // to 6 are plain step counts, values from 100 are multi-function modes and values
                // from 110 use three functions. The options from 105 upward are only offered on
                // the PDM.
                var ButtonStepsCombo = new LinkedComboBox();

                ButtonStepsCombo.AddOption("Not used / Used by other ECU/PDM", 0);
                ButtonStepsCombo.AddOption("Momentary ", 1);
                ButtonStepsCombo.AddOption("2 positions ", 2);
                ButtonStepsCombo.AddOption("3 positions ", 3);
                ButtonStepsCombo.AddOption("4 positions ", 4);
                ButtonStepsCombo.AddOption("5 positions ", 5);
                ButtonStepsCombo.AddOption("6 positions ", 6);

                ButtonStepsCombo.AddOption("3 positions, 2 functions (off-func1-func2)", 100);
                ButtonStepsCombo.AddOption("3 positions, 2 functions (hold for second function)", 101);
                ButtonStepsCombo.AddOption("4 positions, 2 functions (off-func1-func2-both)", 102);

                if (ecuIndex == ControllerId.Pdm1)
                {
                    ButtonStepsCombo.AddOption("3 positions, 2 functions (off-func1-func2-hold for off)", 105);
                    ButtonStepsCombo.AddOption("4 positions, 3 functions (off-func1-func2-func3)", 110);
                    ButtonStepsCombo.AddOption("4 positions, 3 functions (off-func1-func2-func3-hold for off)", 111);
                }

                ButtonStepsCombo.Link(settingsHandler["CAN " + ECUTextPart + " Keypad 1 KeySteps " + logicNr.ToString()]);

                // Item group 100 holds the Steps row. The visibility handler always shows it.
                formGen.AddOneLineItem(ButtonStepsCombo, "Steps", "", 100);

                formGen.AddGroupBox("Button " + logicNr.ToString() + " functions");

                {
                    // Function 1 sits in item group 200, which is shown only when the button is in
                    // use. The main ECU lists virtual DIN functions and the PDM lists its own DIN
                    // functions.
                    var Button1_FuncCombo = new LinkedComboBox();
                    if (ecuIndex == ControllerId.MAINECU)
                        AddDINOptions(Button1_FuncCombo, DinType.Virtual);
                    else //PDM
                        AddPDMDinFunctionsToCombo(Button1_FuncCombo);


                    Button1_FuncCombo.Link(settingsHandler["CAN " + ECUTextPart + " Keypad 1 Func " + logicNr.ToString()]);

                    formGen.AddOneLineItem(Button1_FuncCombo, "Function", "", 200);
                }

                {
                    // Function 2 sits in group 300, which is shown only for multi-function step
                    // values of 100 and above. It uses the same option source as Function 1.
                    var Button1_FuncCombo = new LinkedComboBox();
                    if (ecuIndex == ControllerId.MAINECU)
                        AddDINOptions(Button1_FuncCombo, DinType.Virtual);
                    else //PDM
                        AddPDMDinFunctionsToCombo(Button1_FuncCombo);

                    Button1_FuncCombo.Link(settingsHandler["CAN " + ECUTextPart + " Keypad 1 Func2 " + logicNr.ToString()]);

                    formGen.AddOneLineItem(Button1_FuncCombo, "Function 2", "", 300);
                }
                
                // Function 3 exists only on the PDM and sits in group 400. Group 400 is shown for
                // step values of 110 and above, and only the PDM offers those values.
                if (ecuIndex == ControllerId.Pdm1)
                {
                    var Button1_Func3Combo = new LinkedComboBox();
                    AddPDMDinFunctionsToCombo(Button1_Func3Combo);
                    Button1_Func3Combo.Link(settingsHandler["CAN " + ECUTextPart + " Keypad 1 Func3 " + logicNr.ToString()]);

                    formGen.AddOneLineItem(Button1_Func3Combo, "Function 3", "", 400);
                }

                formGen.AddGroupBox("Button " + logicNr.ToString() + " LED");

                {
                    // LED color scheme options. The value 255 means "Not used", and the Motec and
                    // turn signal schemes are added only for the PDM. The row joins group 200, so
                    // it appears and disappears together with Function 1.
                    var ButtonColorCombo = new LinkedComboBox();
                    ButtonColorCombo.AddOption("Blink Marine: Off, Green, Blue, Yellow, Cyan, Purple", 0);
                    ButtonColorCombo.AddOption("Blink Marine: Red, Green, Blue, Yellow, Cyan, Purple", 1);
                    ButtonColorCombo.AddOption("Not used", 255);

                    if (ecuIndex == ControllerId.Pdm1)
                    {
                        ButtonColorCombo.AddOption("Motec: Off, Green", 10);
                        ButtonColorCombo.AddOption("Motec: Off, Green, Orange", 11);
                        ButtonColorCombo.AddOption("Turn signal left", 101);
                        ButtonColorCombo.AddOption("Turn signal right", 102);
                    }

                    ButtonColorCombo.Link(settingsHandler["CAN " + ECUTextPart + " Keypad 1 Colors " + logicNr.ToString()]);

                    formGen.AddOneLineItem(ButtonColorCombo, "Button State Colors", "", 200);
                }

                if (ecuIndex == ControllerId.MAINECU)
                {
                    //nothing
                }
                else
                {
                    // Fault indication is PDM only. The value 10 means any output, and output n
                    // maps to 99 + n, so output 7 is 106 and output 20 is 119. The row is also in
                    // group 200.
                    var FaultIndicationCombo = new LinkedComboBox();

                    FaultIndicationCombo.AddOption("None", 0);
                    FaultIndicationCombo.AddOption("PDM Output fault (any)", 10);
                    FaultIndicationCombo.AddOption("PDM Output 1 fault", 100);
                    FaultIndicationCombo.AddOption("PDM Output 2 fault", 101);
                    FaultIndicationCombo.AddOption("PDM Output 3 fault", 102);
                    FaultIndicationCombo.AddOption("PDM Output 4 fault", 103);
                    FaultIndicationCombo.AddOption("PDM Output 5 fault", 104);
                    FaultIndicationCombo.AddOption("PDM Output 6 fault", 105);
                    FaultIndicationCombo.AddOption("PDM Output 7 fault", 106);
                    FaultIndicationCombo.AddOption("PDM Output 8 fault", 107);

                    FaultIndicationCombo.AddOption("PDM Output 9 fault", 108);
                    FaultIndicationCombo.AddOption("PDM Output 10 fault", 109);
                    FaultIndicationCombo.AddOption("PDM Output 11 fault", 110);
                    FaultIndicationCombo.AddOption("PDM Output 12 fault", 111);
                    FaultIndicationCombo.AddOption("PDM Output 13 fault", 112);
                    FaultIndicationCombo.AddOption("PDM Output 14 fault", 113);
                    FaultIndicationCombo.AddOption("PDM Output 15 fault", 114);
                    FaultIndicationCombo.AddOption("PDM Output 16 fault", 115);

                    FaultIndicationCombo.AddOption("PDM Output 17 fault", 116);
                    FaultIndicationCombo.AddOption("PDM Output 18 fault", 117);
                    FaultIndicationCombo.AddOption("PDM Output 19 fault", 118);
                    FaultIndicationCombo.AddOption("PDM Output 20 fault", 119);

                    FaultIndicationCombo.Link(settingsHandler["CAN " + ECUTextPart + " Keypad 1 FaultIndication " + logicNr.ToString()]);

                    formGen.AddOneLineItem(FaultIndicationCombo, "Fault indication", "", 200);
                }

                // The user color value 255 means "Not used". This same value is what the
                // visibility handler tests to decide whether the Color 1 activation rows appear.
                LinkedComboBox UserColor1Combo = new LinkedComboBox();

                UserColor1Combo.AddOption("Not used", 255);
                UserColor1Combo.AddOption("Off", 0);
                UserColor1Combo.AddOption("Red", 1);
                UserColor1Combo.AddOption("Green", 2);
                UserColor1Combo.AddOption("Blue", 3);
                UserColor1Combo.AddOption("Yellow", 4);
                UserColor1Combo.AddOption("Cyan", 5);
                UserColor1Combo.AddOption("Purple", 6);

                // Links the combo to the "... LED1 Enable" key, so the selected color and the
                // enable state are stored in one setting.
                UserColor1Combo.Link(settingsHandler["CAN " + ECUTextPart + " Keypad 1 " + logicNr.ToString() + " LED1 Enable"]);

                formGen.AddOneLineItem(UserColor1Combo, "User Color 1", "", 200);

                LinkedComboBox UserColor2Combo = new LinkedComboBox();

                UserColor2Combo.AddOption("Not used", 255);
                UserColor2Combo.AddOption("Off", 0);
                UserColor2Combo.AddOption("Red", 1);
                UserColor2Combo.AddOption("Green", 2);
                UserColor2Combo.AddOption("Blue", 3);
                UserColor2Combo.AddOption("Yellow", 4);
                UserColor2Combo.AddOption("Cyan", 5);
                UserColor2Combo.AddOption("Purple", 6);

                UserColor2Combo.Link(settingsHandler["CAN " + ECUTextPart + " Keypad 1 " + logicNr.ToString() + " LED2 Enable"]);

                formGen.AddOneLineItem(UserColor2Combo, "User Color 2", "", 200);

                // Adds the activation-condition rows for the two user colors under item groups
                // 1000 and 1100. Those are the group ids the visibility handler toggles from the
                // user color selections. The flag passed before the last argument is true for any
                // controller other than the main ECU.
                AddGPPWMGPOCondition(formGen, "User LED Color 1 Activation", "CAN " + ECUTextPart + " Keypad 1 " + logicNr.ToString() + " LED1", 1000, ecuIndex != ControllerId.MAINECU, true);
                AddGPPWMGPOCondition(formGen, "User LED Color 2 Activation", "CAN " + ECUTextPart + " Keypad 1 " + logicNr.ToString() + " LED2", 1100, ecuIndex != ControllerId.MAINECU, true);

                // Setup change events to update visible controls
                EventHandler saveEventHandler = (sender, e) =>
                {
                    // While settings are loading, the handler does nothing. The LoadingCompleted
                    // subscription runs it once after the load finishes, which avoids many
                    // relayouts on partial state.
                    if (settingsHandler.IsLoading) return;

                    //Default
                    formGen.ShowItemGroup(100);
                    // Every conditional group is hidden first, and the checks below show only the
                    // ones that apply. This way a group shown for an earlier value never stays
                    // visible after the value changes.
                    formGen.HideItemGroup(200);
                    formGen.HideItemGroup(300);
                    formGen.HideItemGroup(400);
                    formGen.HideItemGroup(300);
                    formGen.HideItemGroup(400);

                    formGen.HideItemGroup(1000);
                    formGen.HideItemGroup(1100);
                    // Both 0 and 255 count as unused, so all function, LED-activation and fault
                    // rows stay hidden. For example, steps 101 shows groups 200 and 300 but hides
                    // 400. Steps 111 shows groups 200, 300 and 400.
                    if (ButtonStepsCombo.Setting.ValueIntNoScaleNativeUnit != 0 && ButtonStepsCombo.Setting.ValueIntNoScaleNativeUnit != 255) //Not set as not used!
                    {
                        formGen.ShowItemGroup(200);
                        if (ButtonStepsCombo.Setting.ValueIntNoScaleNativeUnit >= 100) //We set a multifunction
                            formGen.ShowItemGroup(300);
                        if (ButtonStepsCombo.Setting.ValueIntNoScaleNativeUnit >= 110) //We set three functions
                            formGen.ShowItemGroup(400);

                        // A user color's activation rows need both a used button and a color other
                        // than 255. With steps at 0, they stay hidden even when a color is chosen.
                        if (UserColor1Combo.Setting.ValueIntNoScaleNativeUnit != 255)
                            formGen.ShowItemGroup(1000);
                        if (UserColor2Combo.Setting.ValueIntNoScaleNativeUnit != 255)
                            formGen.ShowItemGroup(1100);
                    }

                    // Re-lays out the page after the visibility changes, so hidden rows leave no
                    // gaps.
                    formGen.ArangeControls();
                };
                // Setting is the setting given to Link, so these subscriptions must follow the
                // Link calls above. Load events cover values set from outside, and
                // SelectedIndexChanged covers user edits.
                ButtonStepsCombo.Setting.SettingLoaded += saveEventHandler;
                ButtonStepsCombo.SelectedIndexChanged += saveEventHandler;

                UserColor1Combo.Setting.SettingLoaded += saveEventHandler;
                UserColor1Combo.SelectedIndexChanged += saveEventHandler;

                UserColor2Combo.Setting.SettingLoaded += saveEventHandler;
                UserColor2Combo.SelectedIndexChanged += saveEventHandler;

                // Runs the handler once loading ends, because it ignores events during the load.
                settingsHandler.LoadingCompleted += saveEventHandler;
                // Sets the first visibility state when the page is built. If a load is in
                // progress, the LoadingCompleted subscription takes over.
                saveEventHandler(this, EventArgs.Empty);// Initial state
            };
        }

        /// <summary>
        /// Builds the OEM CAN Buttons page. The page shows only while "CAN Protocol OEM" holds one
        /// of the protocols listed in OEMCANButtons. It has ten button slots, and for slot i the
        /// input function row is in item group 200+i, the latch row in 11000+i and the second
        /// function row in 12000+i.
        /// </summary>
        private void AddSettingsPage_OEMCANButtons(TreeNode treeNodeParent)
        {
            SettingsPanelPage SettingsPage = new SettingsPanelPage("OEM CAN Buttons", this, "settings-inputs-oem_can_buttons", 166);
            var thisNode = AddSettingsPage(SettingsPage, treeNodeParent);
            var helpHandler = new TabPageHideHandler(treeNodeParent, thisNode);

            helpHandler.AddSettingDependency(settingsHandler["CAN Protocol OEM"], Helpers.CanProtocols.OEM.VehicleFunctions.OEMCANButtons);

            SettingsPage.CreatePageEvent += (a, b) =>
            {
                var formGen = new AutoFormGenerator(SettingsPage);

                //Used for enabling/disabling this control
                var ButtonSelectorCombos = new List<LinkedComboBox>(10);
                // One label per slot, passed as an extra control on the "Input function" row. Its
                // text is filled with the protocol-specific button name by the handler below.
                var DescLabels = new List<Label>(10);

                // All ten slots are always created. The handler then hides the slots the selected
                // OEM protocol does not use.
                for (int i = 0; i < 10; i++)
                {
                    var buttonNr = i + 1;
                    formGen.AddGroupBox("Button " + buttonNr.ToString() + " settings");

                    var DescLabel = new Label();
                    DescLabel.TextAlign = ContentAlignment.MiddleLeft;
                    DescLabels.Add(DescLabel);


                    var DINSelectorCombo1 = new LinkedComboBox();
                    AddDINOptions(DINSelectorCombo1, DinType.OEMbuttons);
                    // Key numbers are one-based, so slot i reads "OEMCAN DIN PinFunc i+1".
                    DINSelectorCombo1.Link(settingsHandler["OEMCAN DIN PinFunc " + buttonNr.ToString()]);
                    formGen.AddOneLineItem(DINSelectorCombo1, "Input function", "", 200 + i, DescLabel);

                    var DINSelectorCombo2 = new LinkedComboBox();
                    AddDINOptions(DINSelectorCombo2, DinType.OEMbuttons);
                    DINSelectorCombo2.Link(settingsHandler["OEMCAN DIN PinFunc2 " + buttonNr.ToString()]);
                    formGen.AddOneLineItem(DINSelectorCombo2, "Input function 2", "", 12000 + i);

                    var DINSelectorLatchCombo = new LinkedComboBox();
                    AddECUDinLatchOptions(DINSelectorLatchCombo, true);
                    DINSelectorLatchCombo.Link(settingsHandler["OEMCAN DIN PinLatch " + buttonNr.ToString()]);
                    formGen.AddOneLineItem(DINSelectorLatchCombo, "Latch", "", 11000 + i);

                    // Only the first function and latch combos drive visibility, so only they are
                    // watched. "Input function 2" itself never changes which rows are shown.
                    ButtonSelectorCombos.Add(DINSelectorCombo1);
                    ButtonSelectorCombos.Add(DINSelectorLatchCombo);
                }

                EventHandler eventhandlerCombos = (sender, e) =>
                {
                    // Skipped during loading for the same reason as the keypad handler.
                    // LoadingCompleted reruns it afterwards.
                    if (settingsHandler.IsLoading) return;

                    // Defaults for protocols not matched below: all ten slots stay visible and
                    // their labels get no name text. Each branch sets how many slots the protocol
                    // uses and names them in order.
                    int CountLogicButtons = 10;
                    string[] ButtonNames = new string[10];

                    // The three BMW protocols share one layout of two buttons.
                    if (settingsHandler["CAN Protocol OEM"].ValueIntNoScaleNativeUnit == Helpers.CanProtocols.OEM.BMW_E46_330_MS43 ||
                        settingsHandler["CAN Protocol OEM"].ValueIntNoScaleNativeUnit == Helpers.CanProtocols.OEM.BMW_MS42 ||
                        settingsHandler["CAN Protocol OEM"].ValueIntNoScaleNativeUnit == Helpers.CanProtocols.OEM.BMW_MSS52)
                    {
                        //BMW
                        CountLogicButtons = 2;
                        ButtonNames[0] = "AC request button";
                        ButtonNames[1] = "ESP button";
                    }
                    else if (settingsHandler["CAN Protocol OEM"].ValueIntNoScaleNativeUnit == Helpers.CanProtocols.OEM.Porsche_996_turbo_ME78)
                    {
                        CountLogicButtons = 5;
                        ButtonNames[0] = "AC request button";
                        ButtonNames[1] = "ESP";
                        ButtonNames[2] = "Cruise ABORT";
                        ButtonNames[3] = "Cruise SET ACC";
                        ButtonNames[4] = "Cruise DEC";
                    }
                    else if (settingsHandler["CAN Protocol OEM"].ValueIntNoScaleNativeUnit == Helpers.CanProtocols.OEM.GM_Corvette_C6_E38)
                    {
                        CountLogicButtons = 5;

                        ButtonNames[0] = "AC request button";
                        ButtonNames[1] = "Traction";
                        ButtonNames[2] = "Cruise ON";
                        ButtonNames[3] = "Cruise ACC";
                        ButtonNames[4] = "Cruise SET";
                    }
                    else if (settingsHandler["CAN Protocol OEM"].ValueIntNoScaleNativeUnit == Helpers.CanProtocols.OEM.BMW_E90_M3_MSS60)
                    {
                        CountLogicButtons = 6;

                        ButtonNames[0] = "AC request button";
                        ButtonNames[1] = "Traction";
                        ButtonNames[2] = "Cruise SET";
                        ButtonNames[3] = "Cruise ACC";
                        ButtonNames[4] = "Cruise DEC";
                        ButtonNames[5] = "Cruise ABORT";
                    }
                    else if (settingsHandler["CAN Protocol OEM"].ValueIntNoScaleNativeUnit == Helpers.CanProtocols.OEM.Ford_Mustang_2011)
                    {
                        CountLogicButtons = 2;

                        ButtonNames[0] = "AC request button";
                        ButtonNames[1] = "TC button";
                    }
                    else if (settingsHandler["CAN Protocol OEM"].ValueIntNoScaleNativeUnit == Helpers.CanProtocols.OEM.Audi_MED91)
                    {
                        CountLogicButtons = 8;

                        ButtonNames[0] = "AC request button";
                        ButtonNames[1] = "TC button";
                        ButtonNames[2] = "Cruise Active";
                        ButtonNames[3] = "Cruise SET";
                        ButtonNames[4] = "Cruise ACC";
                        ButtonNames[5] = "Cruise DEC";
                        ButtonNames[6] = "Cruise RESUME";
                        ButtonNames[7] = "Cruise CANCEL";
                    }
                    else if (settingsHandler["CAN Protocol OEM"].ValueIntNoScaleNativeUnit == Helpers.CanProtocols.OEM.Audi_ME711)
                    {
                        CountLogicButtons = 8;

                        ButtonNames[0] = "AC request button";
                        ButtonNames[1] = "TC button";
                    }
                    else if (settingsHandler["CAN Protocol OEM"].ValueIntNoScaleNativeUnit == Helpers.CanProtocols.OEM.Toyota_GT86)
                    {
                        CountLogicButtons = 5;

                        ButtonNames[0] = "AC request button";
                        ButtonNames[1] = "TC button";
                        ButtonNames[2] = "VSC SPORT button";
                        ButtonNames[3] = "SPORT button";
                        ButtonNames[4] = "SNOW button";
                    }
                    else if (settingsHandler["CAN Protocol OEM"].ValueIntNoScaleNativeUnit == Helpers.CanProtocols.OEM.Volvo_ME701_250k)
                    {
                        CountLogicButtons = 7;

                        ButtonNames[0] = "AC request button";
                        ButtonNames[1] = "STC button";
                        ButtonNames[2] = "Cruise Active";
                        ButtonNames[3] = "Cruise ACC";
                        ButtonNames[4] = "Cruise DEC";
                        ButtonNames[5] = "Cruise RESUME";
                        ButtonNames[6] = "Cruise CANCEL";
                    }

                    // Each slot is hidden completely first. Only the first CountLogicButtons slots
                    // get their input function row back. For example, with the Toyota_GT86
                    // protocol, slots 0 to 4 are shown and slots 5 to 9 stay hidden.
                    for (int i = 0; i < 10; i++)
                    {
                        formGen.HideItemGroup(200 + i);
                        formGen.HideItemGroup(12000 + i);
                        formGen.HideItemGroup(11000 + i);

                        if (CountLogicButtons > i)
                        {
                            formGen.ShowItemGroup(200 + i);

                            // Shows the protocol's name for this button next to the input function
                            // combo.
                            DescLabels[i].Text = ButtonNames[i];

                            // Converts the zero-based slot to the one-based number used in the
                            // setting keys.
                            var DINPinNr = i + 1;

                            //Latch and latch 2, if it is a user type
                            if (settingsHandler["OEMCAN DIN PinFunc " + DINPinNr.ToString()].ValueIntNoScaleNativeUnit != 0 &&
                                settingsHandler["OEMCAN DIN PinFunc " + DINPinNr.ToString()].ValueIntNoScaleNativeUnit != 255 && //255 = reserved
                                DINFunctionsHandler.DINFunction_CanHaveDuplicates(settingsHandler["OEMCAN DIN PinFunc " + DINPinNr.ToString()].ValueIntNoScaleNativeUnit))
                            {
                                // The latch row appears only when the input function is neither 0
                                // nor 255 and DINFunctionsHandler reports that the function can
                                // have duplicates. The second function row then also needs latch
                                // value 3. For example, an allowed function with latch 3 shows all
                                // three rows of the slot, and the same function with another latch
                                // shows only two.
                                formGen.ShowItemGroup(11000 + i);
                                if (settingsHandler["OEMCAN DIN PinLatch " + DINPinNr.ToString()].ValueIntNoScaleNativeUnit == 3)//if Multipush mode
                                {
                                    formGen.ShowItemGroup(12000 + i);
                                }
                            }
                        }
                    }

                    formGen.ArangeControls();
                };
                // Each watched combo reruns the handler both when its setting loads and when the
                // user changes it.
                foreach(var c in ButtonSelectorCombos)
                {
                    c.Setting.SettingLoaded += eventhandlerCombos;
                    c.SelectedIndexChanged += eventhandlerCombos;
                }
                // A protocol change alters the slot count and names, so it also reruns the
                // handler.
                settingsHandler["CAN Protocol OEM"].SettingChanged += eventhandlerCombos;
                settingsHandler.LoadingCompleted += eventhandlerCombos;
                // Sets the first state when the page is built.
                eventhandlerCombos(this, EventArgs.Empty);
            };
        }

        /// <summary>
        /// Builds the Angle logger page. Per the dependency below, it is visible when any DIN pin
        /// setting holds the value 81 or 82. It has two groups with the same reference choices:
        /// value 0 is the trigger angle and values 1 to 8 pick a cylinder. There is no visibility
        /// handler, so the layout is arranged once.
        /// </summary>
        private void AddSettingsPage_AngleLogger(TreeNode treeNodeParent)
        {
            SettingsPanelPage SettingsPage = new SettingsPanelPage("Angle logger", this, "", 37);
            var thisNode = AddSettingsPage(SettingsPage, treeNodeParent);
            var helpHandler = new TabPageHideHandler(treeNodeParent, thisNode);

            helpHandler.AddSettingDependency(allDINPinsSettingsList, 81, 82); //show page, when we have a valid input

            SettingsPage.CreatePageEvent += (a, b) =>
            {
                var formGen = new AutoFormGenerator(SettingsPage);
                formGen.AddGroupBox("Angle logger 1");
                {
                    var AngleLog1Combo = new LinkedComboBox();
                    AngleLog1Combo.AddOption("Trigger angle (degrees after TDC cyl 1)", 0);
                    AngleLog1Combo.AddOption("Cylinder 1 (degrees before TDC cyl 1)", 1);
                    AngleLog1Combo.AddOption("Cylinder 2 (degrees before TDC cyl 2)", 2);
                    AngleLog1Combo.AddOption("Cylinder 3 (degrees before TDC cyl 3)", 3);
                    AngleLog1Combo.AddOption("Cylinder 4 (degrees before TDC cyl 4)", 4);
                    AngleLog1Combo.AddOption("Cylinder 5 (degrees before TDC cyl 5)", 5);
                    AngleLog1Combo.AddOption("Cylinder 6 (degrees before TDC cyl 6)", 6);
                    AngleLog1Combo.AddOption("Cylinder 7 (degrees before TDC cyl 7)", 7);
                    AngleLog1Combo.AddOption("Cylinder 8 (degrees before TDC cyl 8)", 8);

                    // Stores the first logger's reference in "Angle Logger 1 Ref".
                    AngleLog1Combo.Link(settingsHandler["Angle Logger 1 Ref"]);

                    formGen.AddOneLineItem(AngleLog1Combo, "Angle 1 reference", "");
                }
                formGen.AddGroupBox("Angle logger 2");
                {
                    // This block repeats the first one and links to the "Angle Logger 2 Ref" key
                    // instead. Reusing the name AngleLog1Combo is allowed because each braced
                    // block has its own scope.
                    var AngleLog1Combo = new LinkedComboBox();
                    AngleLog1Combo.AddOption("Trigger angle (degrees after TDC cyl 1)", 0);
                    AngleLog1Combo.AddOption("Cylinder 1 (degrees before TDC cyl 1)", 1);
                    AngleLog1Combo.AddOption("Cylinder 2 (degrees before TDC cyl 2)", 2);
                    AngleLog1Combo.AddOption("Cylinder 3 (degrees before TDC cyl 3)", 3);
                    AngleLog1Combo.AddOption("Cylinder 4 (degrees before TDC cyl 4)", 4);
                    AngleLog1Combo.AddOption("Cylinder 5 (degrees before TDC cyl 5)", 5);
                    AngleLog1Combo.AddOption("Cylinder 6 (degrees before TDC cyl 6)", 6);
                    AngleLog1Combo.AddOption("Cylinder 7 (degrees before TDC cyl 7)", 7);
                    AngleLog1Combo.AddOption("Cylinder 8 (degrees before TDC cyl 8)", 8);

                    AngleLog1Combo.Link(settingsHandler["Angle Logger 2 Ref"]);

                    formGen.AddOneLineItem(AngleLog1Combo, "Angle 2 reference", "");
                }

                formGen.ArangeControls();
            };
        }

        /// <summary>
        /// Copies the six counter text names into the UserName of the matching realtime data items.
        /// The key forms differ: "Counter2 TextName" feeds "Counter 2 {x}". The handler is tied to
        /// each name setting and to LoadingCompleted, and on each run it rewrites all six names.
        /// </summary>
        private void CounterChannelsHandleNames()
        {
            var nameSettingList = new List<ECUSetting>();
            for (int i = 1; i <= 6; i++)
            {
                nameSettingList.Add(settingsHandler["Counter" + i.ToString() + " TextName"]);
            }

            EventHandler settingChangedHandler = (sender, e) =>
            {
                // Ignored during loading, because LoadingCompleted triggers a full refresh once
                // the load ends.
                if (settingsHandler.IsLoading) return;

                for (int i = 1; i <= 6; i++)
                {
                    realtimeDataHandler["Counter " + i.ToString() + " {x}"].UserName = settingsHandler["Counter" + i.ToString() + " TextName"].ValueString;
                }
                // Queues one availability update after all six names are set, rather than one per
                // counter.
                realtimeDataHandler.QueSendItemAvailabilityUpdateEvent();
            };
            settingsHandler.LoadingCompleted += settingChangedHandler;
            foreach (var setting in nameSettingList)
            {
                setting.SettingChanged += settingChangedHandler;
            }
        }

        /// <summary>
        /// Builds a counter page title, "Counter N" plus the text name in parentheses when it is
        /// set. For example, counter 4 named "Laps" gives "Counter 4 (Laps)".
        /// </summary>
        private string GetCounterPageName(int dinNumber)
        {
            var ret = "Counter " + dinNumber.ToString();

            var nameSetting = settingsHandler["Counter" + dinNumber.ToString() + " TextName"];
            if (nameSetting.ValueString != "")
            {
                ret += " (" + settingsHandler["Counter" + dinNumber.ToString() + " TextName"].ValueString + ")";
            }

            return ret;
        }

        /// <summary>
        /// counterIndex is zero-based and pinLogicNumber is the one-based counter number used in
        /// keys and titles. The page is visible only while a DIN pin setting holds one of the three
        /// function values listed for that counter.
        /// </summary>
        private void AddSettingsPage_CountersSettings(TreeNode treeNodeParent, int counterIndex)
        {
            var pinLogicNumber = counterIndex + 1;
            SettingsPanelPage SettingsPage = new SettingsPanelPage(GetCounterPageName(pinLogicNumber), this, "input_functions-counters", 38 + counterIndex);
            var thisNode = AddSettingsPage(SettingsPage, treeNodeParent);
            var helpHandler = new TabPageHideHandler(treeNodeParent, thisNode);

            // Each counter has its own triple of DIN function values. For example, counterIndex 2
            // watches 142, 143 and 141. An index outside 0 to 5 registers no dependency.
            if (counterIndex == 0)
                helpHandler.AddSettingDependency(allDINPinsSettingsList, 36, 37, 35); //show page, when we have a valid input
            else if (counterIndex == 1)
                helpHandler.AddSettingDependency(allDINPinsSettingsList, 39, 40, 38); //show page, when we have a valid input
            else if (counterIndex == 2)
                helpHandler.AddSettingDependency(allDINPinsSettingsList, 142, 143, 141); //show page, when we have a valid input
            else if (counterIndex == 3)
                helpHandler.AddSettingDependency(allDINPinsSettingsList, 145, 146, 144); //show page, when we have a valid input
            else if (counterIndex == 4)
                helpHandler.AddSettingDependency(allDINPinsSettingsList, 148, 149, 147); //show page, when we have a valid input
            else if (counterIndex == 5)
                helpHandler.AddSettingDependency(allDINPinsSettingsList, 151, 152, 150); //show page, when we have a valid input

            // Keeps the tree node and page title current when the counter name changes. Tag is set
            // before Name because Name is copied from it.
            settingsHandler["Counter" + pinLogicNumber.ToString() + " TextName"].SettingChanged += (a, b) =>
            {
                thisNode.Tag = GetCounterPageName(pinLogicNumber);
                SettingsPage.Name = thisNode.Tag as string;
                UpdateTreeNodeName(thisNode);
            };
            SettingsPage.CreatePageEvent += (a, b) =>
            {
                var formGen = new AutoFormGenerator(SettingsPage);
                formGen.AddGroupBox("Counter " + pinLogicNumber.ToString());

                {
                    var txtBox = new LinkedTextBox();
                    // The description box links to the "Counter N Textname" key.
                    txtBox.Link(settingsHandler["Counter" + pinLogicNumber.ToString() + " Textname"]);

                    formGen.AddOneLineItem(txtBox, "Description", "");
                }
                {
                    var ModeCombo = new LinkedComboBox();
                    // Mode value 0 counts up to the limits and 1 resets at the limits. Both are
                    // stored in the "Counter N Mode" key.
                    ModeCombo.AddOption("Count to limits", 0);
                    ModeCombo.AddOption("Reset at limits", 1);

                    ModeCombo.Link(settingsHandler["Counter" + pinLogicNumber.ToString() + " Mode"]);

                    formGen.AddOneLineItem(ModeCombo, "Timer mode", "");
                }
                {
                    var SaveCombo = new LinkedComboBox();
                    SaveCombo.AddOption("Disabled", 0);
                    SaveCombo.AddOption("Enable", 1);

                    SaveCombo.Link(settingsHandler["Counter" + pinLogicNumber.ToString() + " Save"]);

                    formGen.AddOneLineItem(SaveCombo, "Save when not powered", "");
                }
                {
                    var NumBox = new LinkedNumericTextBox();

                    NumBox.Link(settingsHandler["Counter" + pinLogicNumber.ToString() + " MinVal"]);

                    // The Min and Max rows are placed in item group 1. No handler on this page
                    // toggles that group.
                    formGen.AddOneLineItem(NumBox, "Min value", "", 1);
                }
                {
                    var NumBox = new LinkedNumericTextBox();

                    NumBox.Link(settingsHandler["Counter" + pinLogicNumber.ToString() + " MaxVal"]);

                    formGen.AddOneLineItem(NumBox, "Max value", "", 1);
                }

                // Arranges the layout once, since nothing on this page changes visibility later.
                formGen.ArangeControls();
            };
        }

        /// <summary>
        /// PDM version of the counter name copy. It reads "PDM1 Counter{i} TextName" and writes to
        /// the "PDM Counter {i} {x}" realtime items for i from 1 to 6, then queues one availability
        /// update. Like the ECU version, it runs on any name change and on LoadingCompleted, but
        /// not while loading.
        /// </summary>
        private void PDMCounterChannelsHandleNames()
        {
            var nameSettingList = new List<ECUSetting>();
            for (int i = 1; i <= 6; i++)
            {
                nameSettingList.Add(settingsHandler["PDM1 Counter" + i.ToString() + " TextName"]);
            }

            EventHandler settingChangedHandler = (sender, e) =>
            {
                if (settingsHandler.IsLoading) return;

                for (int i = 1; i <= 6; i++)
                {
                    realtimeDataHandler["PDM Counter " + i.ToString() + " {x}"].UserName = settingsHandler["PDM1 Counter" + i.ToString() + " TextName"].ValueString;
                }
                realtimeDataHandler.QueSendItemAvailabilityUpdateEvent();
            };
            settingsHandler.LoadingCompleted += settingChangedHandler;
            foreach (var setting in nameSettingList)
            {
                setting.SettingChanged += settingChangedHandler;
            }
        }

        /// <summary>
        /// Builds the PDM counter page title, for example "PDM Counter 2 (Fan)" when counter 2 is
        /// named "Fan". An empty name leaves the bare "PDM Counter 2".
        /// </summary>
        private string GetPDMCounterPageName(int dinNumber)
        {
            var ret = "PDM Counter " + dinNumber.ToString();

            var nameSetting = settingsHandler["PDM1 Counter" + dinNumber.ToString() + " TextName"];
            if (nameSetting.ValueString != "")
            {
                ret += " (" + settingsHandler["PDM1 Counter" + dinNumber.ToString() + " TextName"].ValueString + ")";
            }

            return ret;
        }
    }
}
