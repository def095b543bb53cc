/*
 * Builds the settings pages for digital inputs and pulse inputs in the settings tree, and keeps
 * their names and visible rows in step with the settings behind them. Each page and its tree node
 * are registered at once, with a name taken from the user description or the selected function.
 * The controls themselves are only built when the page's CreatePageEvent fires, using an
 * AutoFormGenerator. Function combos are filled from the DIN function list, filtered by pin type.
 * Rows that depend on other choices are put in numbered item groups, and callbacks hooked to
 * setting-change and loading events hide or show those groups. DINHandleNames copies user-given
 * input names onto the realtime readback items.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using FenleLin;
using FenleLin.ECUCom;
using FenleLin.ECUGuiCtrl;
using FenleLin.Helpers;
using CaltaVex;

namespace main
{
    public partial class Main : Form
    {
        /// <summary>
        /// Adds one help button beside a function combo, placed directly on the page's Controls
        /// rather than in the form generator's layout. masterControl.Tag caches the combo's last
        /// raw function index, and the GUIUpdatedEvent handler reads it back. On every GUI update
        /// the button is moved next to the combo and is visible only when the hide group is visible
        /// and help exists for that function index.
        /// </summary>
        void AddDIN_CreateHelpButtons(Control masterControl, SettingsPanelPage SettingsPage, AutoFormGenerator formGen, int hideGrp)
        {
            //helpbutton is dynamic, only used for DIN pages where we need it due to long text names
            FormGenButton helpButton = new FormGenButton();
            helpButton.Visible = false;
            helpButton.BackColor = Color.Transparent;

            helpButton.Text = "Help";
            helpButton.Width = 80;
            helpButton.Height = 22;
            helpButton.Tag = 0;

            helpButton.Click += new EventHandler((sender, e) =>
            {
                // The help topic is built from the combo's display text. For example, "A / B
                // (x.y)" becomes "A_/_B_(x.y)", then "A__or__B__xy" and finally
                // "input_functions-a_or_b_xy". The "__" replace runs in a single pass, so a run of
                // three underscores still leaves two.
                string link = "input_functions-" + masterControl.Text.Replace(' ', '_').Replace("/", "_or_").Replace("(", "_").Replace(".", "").Replace(")", "").Replace("__", "_").ToLower().ToString();
                // A combo showing "Not used" points at the general "input-functions" topic
                // instead. Because this is a substring replace, it also rewrites any link that
                // merely starts with that text.
                link = link.Replace("input_functions-not_used", "input-functions");
                DropdownSelectionShowHelp(link);
            });

            // Tag starts at 0 so the (int) cast in the GUI update handler works before any change.
            // A master that is not exactly a LinkedComboBox keeps 0 for good.
            masterControl.Tag = 0;
            // This is an exact type match, so a subclass of LinkedComboBox would not get the
            // change handler.
            if (masterControl.GetType() == typeof(LinkedComboBox))
            {
                LinkedComboBox combo = masterControl as LinkedComboBox;
                combo.Setting.SettingChanged += new EventHandler((sender, e) =>
                {
                    //Update the helptext to match the combo when changed
                    masterControl.Tag = combo.Setting.ValueIntNoScaleNativeUnit;
                    // Visibility is re-evaluated right away on a selection change, without waiting
                    // for the next layout pass.
                    helpButton.Visible = formGen.GetHideGrpVisability(hideGrp) && AddDIN_GetHelpButtonVisability(combo.Setting.ValueIntNoScaleNativeUnit);
                });
            }

            SettingsPage.Controls.Add(helpButton);
            // The button is shown here, and its real visibility is then decided on the next
            // GUIUpdatedEvent.
            helpButton.Visible = true;

            formGen.GUIUpdatedEvent += new EventHandler((sender, e) =>
            {
                // The combo's right edge plus 16 px is converted into panel coordinates, because
                // the combo may sit inside a group box while the button belongs to the page.
                helpButton.Location = formGen.CtrlPointToPanelPoint(new Point(masterControl.Right + 16, masterControl.Top), masterControl);
                helpButton.BringToFront();
                helpButton.Visible = formGen.GetHideGrpVisability(hideGrp) && AddDIN_GetHelpButtonVisability((int)masterControl.Tag);
            });
        }

        bool AddDIN_GetHelpButtonVisability(int gpoSetting)
        {
            // Help availability is keyed by the raw function index, for example 5 gives
            // "DINIndex_5" and the 0xFF entry gives "DINIndex_255".
            return DropDownSelectionIsHelpAvailible("DINIndex_" + gpoSetting.ToString());
        }

        void AddDINOptions(LinkedComboBox combo, DinType inputType)
        {
            // Passing 0xFF as the index matches neither 0 nor 1. On non-GEN2 ECUs this drops every
            // DIN1-only and DIN2-only function from the list.
            AddDINOptions(combo, inputType, 0xFF);
        }

        /// <summary>
        /// Fills a function combo. The first entry always has value 0xFF, and its text depends on
        /// whether the pin is an OEM button. After it come every function allowed for this pin type
        /// and input index, sorted by name.
        /// </summary>
        void AddDINOptions(LinkedComboBox combo, DinType inputType, int inputIndex)
        {
            if (inputType == DinType.OEMbuttons)
                combo.AddOption("OEM function",0xFF);
            else
                combo.AddOption("No direct function", 0xFF);

            List<OutputFunctionTextIndex> sortedOptionList = new List<OutputFunctionTextIndex>();

            foreach (DINFunctions.DINInputFunction sf in DINFunctionsHandler.allFunctionsList)
            {
                if (sf.PinRequrements == DINFunctions.PinRequrements.PULSE)
                {
                    // Pulse-capable functions are offered only on TracModVR, TracMod and Internal
                    // inputs.
                    if (inputType != DinType.TracModVR && inputType != DinType.TracMod && inputType != DinType.Internal)
                        continue;
                }
                else if (sf.PinRequrements == DINFunctions.PinRequrements.INTERNALPULSE)
                {
                    // Functions with internal pulse requirements are offered only on Internal
                    // inputs.
                    if (inputType != DinType.Internal)
                        continue;
                }
                else if (sf.PinRequrements == DINFunctions.PinRequrements.DIN1)
                {
                    // On GEN2 hardware DIN1-only functions are allowed on any pin; otherwise only
                    // on inputIndex 0, which is ecuDinID 1 for DIN pages.
                    if (!settingsHandler.isGEN2 && inputIndex != 0)
                        continue;
                }
                else if (sf.PinRequrements == DINFunctions.PinRequrements.DIN2)
                {
                    if (!settingsHandler.isGEN2 && inputIndex != 1)
                        continue;
                }

                // Functions with any other pin requirement are always offered.
                sortedOptionList.Add(new OutputFunctionTextIndex(sf.TextName, sf.Index));
            }

            // Only the collected list is sorted, so the 0xFF entry stays at the top of the combo.
            // List.Sort is not stable, so two functions with the same name may come out in either
            // order.
            sortedOptionList.Sort(
                delegate (OutputFunctionTextIndex p1, OutputFunctionTextIndex p2)
                {
                    return p1.Name.CompareTo(p2.Name);
                }
                );

            foreach (OutputFunctionTextIndex p in sortedOptionList)
            {
                combo.AddOption(p.Name, p.Index);
            }
        }



        /// <summary>
        /// Hooks one shared handler to the DIN text names, the user AIN names and DIN-enable flags,
        /// and the BT switch names, plus LoadingCompleted. When any of them changes, the realtime
        /// readback names are refreshed.
        /// </summary>
        private void DINHandleNames()
        {
            //Add a handler to update the realtime readback names
            
            List<ECUSetting> settings = new List<ECUSetting>();
            for (int i = 0; i < 12; i++)
            {
                settings.Add(settingsHandler["DIN " + (i + 1) + " TextName"]);
            }
            for (int i = 0; i < 22; i++)
            {
                settings.Add(settingsHandler["USERAIN " + (i + 1) + " Name"]);
                settings.Add(settingsHandler["USERAIN " + (i + 1) + " UseInputAsDIN Enable"]);
            }
            for (int i = 0; i < 8; i++)
            {
                settings.Add(settingsHandler["BT Switch Textname " + (i + 1)]);
            }

            EventHandler event_handler = new EventHandler((sender, e) =>
            {
                // During a bulk load every setting would fire this handler, so it is skipped; the
                // LoadingCompleted subscription runs it once at the end instead.
                if (settingsHandler.IsLoading == true)
                    return;

                for (int i = 1; i <= 11; i++)
                {
                    realtimeDataHandler["DIN " + i + " Active {x}"].UserName = settingsHandler["DIN " + i + " TextName"].ValueString;
                }
                for (int i = 1; i <= 22; i++)
                {
                    realtimeDataHandler["AIN " + i + " Active {x}"].UserName = settingsHandler["USERAIN " + i + " Name"].ValueString;
                    // An AIN readback item is shown to the user only while its UseInputAsDIN
                    // Enable raw value is exactly 2.
                    realtimeDataHandler["AIN " + i + " Active {x}"].VisibleToUser = settingsHandler["USERAIN " + i + " UseInputAsDIN Enable"].ValueIntNoScaleNativeUnit == 2;
                }
                for (int i = 1; i <= 8; i++)
                {
                    realtimeDataHandler["BT Switch " + i + " {x}"].UserName = settingsHandler["BT Switch Textname " + i].ValueString;
                }

                // One availability update is queued after all names and visibility flags are
                // written, so listeners refresh once per change.
                realtimeDataHandler.QueSendItemAvailabilityUpdateEvent();

            });

            settingsHandler.LoadingCompleted += event_handler;
            foreach (ECUSetting setting in settings)
            {
                setting.SettingChanged += event_handler;
            }
            
        }


        /// <summary>
        /// Latch values are 0 to 3. Value 3 is only offered when a second function exists, and
        /// selecting 3 is what reveals the Function 2 row on DIN pages.
        /// </summary>
        static private void AddECUDinLatchOptions(LinkedComboBox DINLatchCombo, bool haveSecondFunction)
        {
            DINLatchCombo.AddOption("None (active while the input is active)", 0);
            DINLatchCombo.AddOption("Push: on, Push: off", 1);
            DINLatchCombo.AddOption("Push: on, Long push: off", 2);
            if (haveSecondFunction)
                DINLatchCombo.AddOption("Push: on, Long push: function 2 on, Push: both off", 3);
        }

        /// <summary>
        /// Two numberings are used here: the text name is read by the user DIN number, and the
        /// function by the ECU DIN id. dinNumber 0 keeps the plain name. Otherwise a non-empty
        /// description wins, for example "DIN 3" with text "Horn" gives "DIN 3 (Horn)", and the
        /// short function name is the fallback.
        /// </summary>
        string GetDINPageName(string pageName, int dinNumber, int ecuDinID)
        {
            if (dinNumber == 0)
                return pageName;

            string pageNameFull = pageName;
            if (settingsHandler["DIN " + dinNumber + " TextName"].ValueString != "")
            {
                pageNameFull += " (" + settingsHandler["DIN " + dinNumber + " TextName"].ValueString + ")";
            }
            else
            {
                string functionNameShort = DINFunctionsHandler.GetShortNameFromIndex(settingsHandler["DIN PinFunc " + ecuDinID].ValueIntNoScaleNativeUnit);
                if (functionNameShort != "")
                    pageNameFull += " (" + functionNameShort + ")";
            }

            return pageNameFull;
        }

        /// <summary>
        /// The page and its tree node are created at once so the tree shows the page name. All
        /// controls and their visibility callbacks are built later, inside CreatePageEvent.
        /// </summary>
        void AddSettingsPage_DINPinSettingsNew(TreeNode treeNodeParent, string inputName, DinType pinType, int ecuDinID, int dinNumber, bool haveSelectablePullups, bool haveVRInputs)
        {
            SettingsPanelPage SettingsPage = new SettingsPanelPage(GetDINPageName(inputName, dinNumber, ecuDinID), this, "settings-inputs-digital_inputs", 12);
            TreeNode thisNode = AddSettingsPage(SettingsPage, treeNodeParent);

            TabPageHideHandler hideHandler = new TabPageHideHandler(treeNodeParent, thisNode);

            // Some ECU DIN ids hide their tree node depending on a CAN or AUX setting with the
            // listed raw values, or on the ECU type. Ids not listed get no dependency.
            switch (ecuDinID) //a few of the DINs have special requirements, add common dependancies
            {
                case 7:
                case 8:
                case 9:
                case 10:
                    hideHandler.AddSettingDependency(settingsHandler["HaveCAN Input1"], new int[] { 1, 172, 255 });
                    break;
                case 11:
                case 12:
                case 13:
                case 14:
                case 15:
                case 16:
                    hideHandler.AddSettingDependency(settingsHandler["HaveCAN TracMod"], new int[] { 1, 2, 172, 255 });
                    break;
                case 24:
                case 25:
                    hideHandler.AddVersionDependency(settingsHandler, ECUSettingsHandler.ECUTypes.PRO | ECUSettingsHandler.ECUTypes.RACE);
                    break;
                case 26:
                case 27:
                case 30:
                case 31:
                case 32:
                case 33:
                case 34:
                    hideHandler.AddVersionDependency(settingsHandler, ECUSettingsHandler.ECUTypes.PRO);
                    break;
                case 21:
                    hideHandler.AddSettingDependency(settingsHandler["GPO PinFunc AUX 7"], new int[] { 12 });
                    break;
            }

            if (dinNumber != 0) //a few of the DINs dont have a user DIN, their page name stays fixed
            {
                // The tree node's Tag and the page Name are set to the newly built name before
                // UpdateTreeNodeName is called.
                EventHandler updateNameEventHendler = new EventHandler((sender, e) =>
                {
                    thisNode.Tag = GetDINPageName(inputName, dinNumber, ecuDinID);
                    SettingsPage.Name = thisNode.Tag as String;
                    UpdateTreeNodeName(thisNode);
                });

                settingsHandler["DIN " + dinNumber + " TextName"].SettingChanged += updateNameEventHendler;
                settingsHandler["DIN PinFunc " + ecuDinID].SettingChanged += updateNameEventHendler;
            }


            SettingsPage.CreatePageEvent += delegate
            {
                AutoFormGenerator formGen = new AutoFormGenerator(SettingsPage);

                formGen.AddGroupBox(inputName + " Settings");

                LinkedComboBox DINFunctionCombo = new LinkedComboBox();
                // ecuDinID - 1 is the zero-based input index, so ECU DIN 1 can take DIN1-only
                // functions and ECU DIN 2 can take DIN2-only functions on non-GEN2 hardware.
                AddDINOptions(DINFunctionCombo, pinType, ecuDinID - 1);
                DINFunctionCombo.Link(settingsHandler["DIN PinFunc " + ecuDinID]);
                formGen.AddOneLineItem(DINFunctionCombo, "Function");

                // Hide group 1 is used for the main function's help button; the Function 2 help
                // button follows group 12000, the same group as its row.
                AddDIN_CreateHelpButtons(DINFunctionCombo, SettingsPage, formGen, 1);

                LinkedComboBox DINFunctionSection2Combo = new LinkedComboBox();
                // The Virtual type matches none of the pulse rules and uses index 0xFF, so
                // Function 2 never lists pulse, internal-pulse or, on non-GEN2, DIN1/DIN2-only
                // functions.
                AddDINOptions(DINFunctionSection2Combo, DinType.Virtual);
                DINFunctionSection2Combo.Link(settingsHandler["DIN PinFunc2 " + ecuDinID]);
                formGen.AddOneLineItem(DINFunctionSection2Combo, "Function 2", "", 12000);

                AddDIN_CreateHelpButtons(DINFunctionSection2Combo, SettingsPage, formGen, 12000);

                LinkedComboBox DINLatchCombo = new LinkedComboBox();
                AddECUDinLatchOptions(DINLatchCombo, true);
                DINLatchCombo.Link(settingsHandler["DIN PinLatch " + ecuDinID]);
                formGen.AddOneLineItem(DINLatchCombo, "Latch", "", 11000); //hidden unless the function can have duplicates


                if (dinNumber != 0) //a few of the DINs dont have a user DIN. Dont give this option then
                {
                    LinkedTextBox DINDescriptionBox = new LinkedTextBox();
                    DINDescriptionBox.Link(settingsHandler["DIN " + dinNumber + " TextName"]);
                    formGen.AddOneLineItem(DINDescriptionBox, "Description");
                }


                LinkedComboBox DINLevelCombo = new LinkedComboBox();
                DINLevelCombo.AddOption("Active Low (Falling Edge)", 0);
                DINLevelCombo.AddOption("Active High (Rising Edge)", 1);
                DINLevelCombo.Link(settingsHandler["DIN PinLevel " + ecuDinID]);
                formGen.AddOneLineItem(DINLevelCombo, "Active level");


                if (haveSelectablePullups)
                {
                    LinkedComboBox DINPullupCombo = new LinkedComboBox();
                    DINPullupCombo.AddOption("No pullup resistor", 0);
                    DINPullupCombo.AddOption("5V pullup enabled", 1);
                    // Pullup and VR enable are keyed by the user DIN number, while function, latch
                    // and level are keyed by the ECU DIN id.
                    DINPullupCombo.Link(settingsHandler["DIN " + dinNumber + " Pullup"]);
                    formGen.AddOneLineItem(DINPullupCombo, "Pullup resistor");
                }


                if (haveVRInputs)
                {
                    LinkedComboBox DINVREnableCombo = new LinkedComboBox();
                    DINVREnableCombo.AddOption("Digital input", 0);
                    DINVREnableCombo.AddOption("VR input", 1);
                    DINVREnableCombo.Link(settingsHandler["DIN " + dinNumber + " VREnable"]);
                    formGen.AddOneLineItem(DINVREnableCombo, "Input type", "", 777);
                }


                // Every run first hides the latch, Function 2 and VR groups, then shows only what
                // the current state allows, so a stale group never stays visible. ArangeControls
                // at the end lays the page out again.
                EventHandler OptionFreezeCallback = new EventHandler((sender, e) =>
                {
                    if (settingsHandler.IsLoading == true)
                        return;

                    formGen.HideItemGroup(11000); //latch
                    formGen.HideItemGroup(12000); //function 2
                    formGen.HideItemGroup(777); //VR Combos

                    // The VR row is shown on hardware revision 7 or later, or revision 0, and only
                    // when the ECU is not STREET, SPORT or MINI. For example, revision 5 keeps it
                    // hidden.
                    if (settingsHandler.ecuVersion.hwRevision >= 7 || settingsHandler.ecuVersion.hwRevision == 0)
                        if (settingsHandler.isSTREET == false && settingsHandler.isSPORT == false && settingsHandler.isMINI == false)
                            formGen.ShowItemGroup(777);

                    // Latch is shown only for a real function (neither 0xFF nor 0) that can have
                    // duplicates. Function 2 then also needs latch value 3.
                    if (settingsHandler["DIN PinFunc " + ecuDinID].ValueIntNoScaleNativeUnit != 0xFF && settingsHandler["DIN PinFunc " + ecuDinID].ValueIntNoScaleNativeUnit != 0 &&
                            DINFunctionsHandler.DINFunction_CanHaveDuplicates(settingsHandler["DIN PinFunc " + ecuDinID].ValueIntNoScaleNativeUnit))
                    {
                        formGen.ShowItemGroup(11000);

                        if (settingsHandler["DIN PinLatch " + ecuDinID].ValueIntNoScaleNativeUnit == 3)
                            formGen.ShowItemGroup(12000);
                    }

                    formGen.ArangeControls();
                });

                settingsHandler["DIN PinFunc " + ecuDinID].SettingChanged += OptionFreezeCallback;
                settingsHandler["DIN PinLatch " + ecuDinID].SettingChanged += OptionFreezeCallback;

                settingsHandler.VersionUpdated += OptionFreezeCallback;
                settingsHandler.LoadingCompleted += OptionFreezeCallback;
                // This direct call applies the correct visibility as soon as the page is built,
                // without waiting for a setting event.
                OptionFreezeCallback(this, EventArgs.Empty);

            };
        }


        /// <summary>
        /// Same naming rule as for DIN pages, but every key uses the pulse number and there is no
        /// special case for 0.
        /// </summary>
        string GetPulsePageName(string pageName, int dinNumber)
        {
            string pageNameFull = pageName;
            if (settingsHandler["Pulse " + dinNumber + " TextName"].ValueString != "")
            {
                pageNameFull += " (" + settingsHandler["Pulse " + dinNumber + " TextName"].ValueString + ")";
            }
            else
            {
                string functionNameShort = DINFunctionsHandler.GetShortNameFromIndex(settingsHandler["Pulse " + dinNumber + " PinFunc"].ValueIntNoScaleNativeUnit);
                if (functionNameShort != "")
                    pageNameFull += " (" + functionNameShort + ")";
            }

            return pageNameFull;
        }

        void AddSettingsPage_PulsePinSettings(TreeNode treeNodeParent, string inputName, int dinNumber, bool haveFloatingGnd, bool haveSupply)
        {
            SettingsPanelPage SettingsPage = new SettingsPanelPage(GetPulsePageName(inputName, dinNumber), this, "settings-inputs-digital_inputs", 12);
            SettingsPage.ForceGenerationRecreate = true;
            TreeNode thisNode = AddSettingsPage(SettingsPage, treeNodeParent);

            TabPageHideHandler hideHandler = new TabPageHideHandler(treeNodeParent, thisNode);

            EventHandler updateNameEventHendler = new EventHandler((sender, e) =>
            {
                thisNode.Tag = GetPulsePageName(inputName, dinNumber);
                SettingsPage.Name = thisNode.Tag as String;
                UpdateTreeNodeName(thisNode);
            });

            settingsHandler["Pulse " + dinNumber + " TextName"].SettingChanged += updateNameEventHendler;
            settingsHandler["Pulse " + dinNumber + " PinFunc"].SettingChanged += updateNameEventHendler;


            SettingsPage.CreatePageEvent += delegate
            {
                AutoFormGenerator formGen = new AutoFormGenerator(SettingsPage);

                formGen.AddGroupBox(inputName + " Settings");

                LinkedTextBox PulseDescriptionBox = new LinkedTextBox();
                PulseDescriptionBox.Link(settingsHandler["Pulse " + dinNumber + " TextName"]);
                formGen.AddOneLineItem(PulseDescriptionBox, "Description");

                LinkedComboBox PulseFunctionCombo = new LinkedComboBox();
                // The Internal type admits pulse and internal-pulse functions. Because of the
                // default 0xFF index, DIN1-only and DIN2-only functions appear only on GEN2
                // hardware.
                AddDINOptions(PulseFunctionCombo, DinType.Internal);
                PulseFunctionCombo.Link(settingsHandler["Pulse " + dinNumber + " PinFunc"]);
                formGen.AddOneLineItem(PulseFunctionCombo, "Function");

                AddDIN_CreateHelpButtons(PulseFunctionCombo, SettingsPage, formGen, 1);

                LinkedComboBox PulseLevelCombo = new LinkedComboBox();
                PulseLevelCombo.AddOption("Falling Edge", 0);
                PulseLevelCombo.AddOption("Rising Edge", 1);
                PulseLevelCombo.Link(settingsHandler["Pulse " + dinNumber + " Polarity"]);
                formGen.AddOneLineItem(PulseLevelCombo, "Active level");


                formGen.AddGroupBox("Input Settings");

                LinkedComboBox DINVREnableCombo = new LinkedComboBox();
                DINVREnableCombo.AddOption("Digital input", 0);
                DINVREnableCombo.AddOption("VR input", 1);
                DINVREnableCombo.Link(settingsHandler["Pulse " + dinNumber + " Type"]);
                formGen.AddOneLineItem(DINVREnableCombo, "Input type");


                LinkedComboBox DINPullupCombo = new LinkedComboBox();
                DINPullupCombo.AddOption("No pullup resistor", 0);
                DINPullupCombo.AddOption("5V pullup enabled", 1);
                DINPullupCombo.Link(settingsHandler["Pulse " + dinNumber + " Pullup Enable"]);
                // Group 500 holds digital-only rows, 501 the custom threshold values, 600 the VR
                // threshold mode and 601 the VR arming table.
                formGen.AddOneLineItem(DINPullupCombo, "Pullup resistor", "", 500); //hidden when using VR input


                if (haveFloatingGnd)
                {
                    LinkedComboBox DINFloatingGndCombo = new LinkedComboBox();
                    DINFloatingGndCombo.AddOption("Grounded", 0);
                    DINFloatingGndCombo.AddOption("Floating", 1);
                    DINFloatingGndCombo.Link(settingsHandler["Pulse " + dinNumber + " Floating Enable"]);
                    formGen.AddOneLineItem(DINFloatingGndCombo, "Negative input");
                }

                if (haveSupply)
                {
                    LinkedComboBox DINSupplyVoltCombo = new LinkedComboBox();
                    DINSupplyVoltCombo.AddOption("Supply voltage off", 0);
                    DINSupplyVoltCombo.AddOption("5V supply enabled", 1);
                    DINSupplyVoltCombo.AddOption("12V supply enabled", 2);
                    DINSupplyVoltCombo.Link(settingsHandler["Pulse " + dinNumber + " Supply Enable"]);
                    formGen.AddOneLineItem(DINSupplyVoltCombo, "Supply voltage", "", 500); //hidden when using VR input
                }


                formGen.AddGroupBox("Input Thresholds");

                LinkedComboBox DigitalThresholdsCombo = new LinkedComboBox();
                DigitalThresholdsCombo.AddOption("Default (3.5/2.0V)", 0);
                DigitalThresholdsCombo.AddOption("Custom settings", 1);
                DigitalThresholdsCombo.Link(settingsHandler["Pulse " + dinNumber + " Custom Digital Levels Enable"]);
                formGen.AddOneLineItem(DigitalThresholdsCombo, "Threshold voltages", "", 500); //hidden when using VR input

                LinkedNumericTextBox DinRisingVoltageNumeric = new LinkedNumericTextBox();
                DinRisingVoltageNumeric.Link(settingsHandler["Pulse " + dinNumber + " Rising Voltage"]);
                formGen.AddOneLineItem(DinRisingVoltageNumeric, "Rising edge threshold", "V (must be larger than the falling threshold)", 501); //hidden when default is enabled or using VR input 

                LinkedNumericTextBox DinFallingVoltageNumeric = new LinkedNumericTextBox();
                DinFallingVoltageNumeric.Link(settingsHandler["Pulse " + dinNumber + " Falling Voltage"]);
                formGen.AddOneLineItem(DinFallingVoltageNumeric, "Falling edge threshold", "V", 501); //hidden when default is enabled or using VR input

                LinkedComboBox VRThresholdCombo = new LinkedComboBox();
                VRThresholdCombo.AddOption("Manual Voltage setting", 0);
                VRThresholdCombo.AddOption("Automatic Voltage Tracking", 1);
                VRThresholdCombo.Link(settingsHandler["Pulse " + dinNumber + " Autotracking VR"]);
                formGen.AddOneLineItem(VRThresholdCombo, "Threshold voltage", "", 600);
 
                LinkedTableControllerDynamicTable VRArmingVoltsTable = CreateLinkTableHelper("Pulse " + dinNumber + " Armvoltage Table", formGen);                 
                formGen.AddTableController(VRArmingVoltsTable, "VR Arming voltage", "V", "", "", 601); //hidden when auto track is enabled or using digital input


                // For a digital input (Type 0), group 500 is shown, and 501 too when custom
                // thresholds are on. For a VR input, group 600 is shown, and 601 only for manual
                // voltage. For example, VR with autotracking 1 leaves just the threshold mode row
                // visible.
                EventHandler OptionFreezeCallback = new EventHandler((sender, e) =>
                {
                    if (settingsHandler.IsLoading == true)
                        return;

                    formGen.HideItemGroup(500);
                    formGen.HideItemGroup(501);
                    formGen.HideItemGroup(600);
                    formGen.HideItemGroup(601);

                    if (DINVREnableCombo.Setting.ValueIntNoScaleNativeUnit == 0)
                    {
                        formGen.ShowItemGroup(500);

                        if (DigitalThresholdsCombo.Setting.ValueIntNoScaleNativeUnit != 0)
                            formGen.ShowItemGroup(501);
                    }
                    else
                    {
                        formGen.ShowItemGroup(600);

                        if (VRThresholdCombo.Setting.ValueIntNoScaleNativeUnit == 0)
                            formGen.ShowItemGroup(601);
                    }

                    formGen.ArangeControls();
                });

                // Each combo triggers the callback both when its setting is loaded and when the
                // user changes the selection. The IsLoading guard skips runs during a bulk load,
                // and LoadingCompleted then runs it once.
                DINVREnableCombo.Setting.SettingLoaded += OptionFreezeCallback;
                DINVREnableCombo.SelectedIndexChanged += OptionFreezeCallback;
                DigitalThresholdsCombo.Setting.SettingLoaded += OptionFreezeCallback;
                DigitalThresholdsCombo.SelectedIndexChanged += OptionFreezeCallback;
                VRThresholdCombo.Setting.SettingLoaded += OptionFreezeCallback;
                VRThresholdCombo.SelectedIndexChanged += OptionFreezeCallback;
                settingsHandler.LoadingCompleted += OptionFreezeCallback;
                // This applies the initial visibility as soon as the page's controls exist.
                OptionFreezeCallback(this, EventArgs.Empty);

            };
        }

    }
}
