/*
 * Builds four PDM settings pages for the Main form's settings tree, plus a helper that names
 * general-purpose output pages. Each Add method creates a SettingsPanelPage and registers it under
 * the given tree node. It defers all control building to the page's CreatePageEvent, where an
 * AutoFormGenerator lays out one row per output and links each control to a settingsHandler entry
 * whose key ends in the 1-based output number. The pages share settingsHandler and
 * realtimeDataHandler: edits flow through the linked controls, while event handlers refresh the
 * status labels from live data or from the output text-name settings. Buttons queue device
 * commands through AddGeneralPDMCommand.
 */
using FenleLin.ECUCom;
using CaltaVex;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using FenleLin.ECUGuiCtrl;
using System.Linq;

namespace main
{
    public partial class Main : Form
    {
        /// <summary>
        /// Adds the page where each of the 20 outputs gets a function, a text name, a test button
        /// and a status label that is refreshed from realtime data while the page is showing.
        /// </summary>
        private void AddSettingsPage_PDMOutputFunctions(TreeNode treeNodeParent)
        {

            CaltaVex.SettingsPanelPage SettingsPage = new CaltaVex.SettingsPanelPage("Output functions", this, "settings-pdm-output_functions", 166);
            TreeNode currentNode = AddSettingsPage(SettingsPage, treeNodeParent);


            // Controls are only built when the page fires CreatePageEvent, so every list and
            // handler below belongs to that call and is captured by the closures.
            SettingsPage.CreatePageEvent += delegate (object pageSender, EventArgs pageArgs)
            {

                AutoFormGenerator fg = new AutoFormGenerator(SettingsPage);

                fg.AddGroupBox("Output functions");

                // Collects the status labels so the disconnect and update handlers below can walk
                // them after the loop has finished.
                List<Label> valueLabelList = new List<Label>();
                Label labelOutputFuntion = new Label() { Text = "Function", Width = 300, TextAlign = System.Drawing.ContentAlignment.MiddleLeft};
                Label labelOutputDescription = new Label() { Text = "Description text", Width = 125, TextAlign = System.Drawing.ContentAlignment.MiddleLeft };
                Label labelOutputTest = new Label() { Text = "Test", TextAlign = System.Drawing.ContentAlignment.MiddleLeft };
                Label labelOutputStatus = new Label() { Text = "Status", TextAlign = System.Drawing.ContentAlignment.MiddleLeft };
                // Header row whose second and third arguments take the positions that the output
                // rows fill with "Output N" and an empty string, so the headings sit over the
                // matching columns.
                fg.AddOneLineItem(labelOutputFuntion," ","", labelOutputDescription, labelOutputTest, labelOutputStatus);

                // The loop index i is zero-based and goes to the label and command arguments,
                // while OutCounter is one-based and goes to setting keys and row captions; output
                // 1 is i = 0.
                for (int i = 0; i < 20; i++)
                {
                    int OutCounter = i + 1;

                    // The second argument is the value written to the linked setting. List order
                    // differs from numeric order (17 appears before 8, 51 right after 1, 10 last),
                    // and values such as 2 are never offered.
                    LinkedComboBox functionCombo = new LinkedComboBox();
                    functionCombo.AddOption("Disabled", 0);
                    functionCombo.AddOption("Always on", 1);
                    functionCombo.AddOption("Always on (no wakeup pulse in low power mode)", 51);
                    functionCombo.AddOption("ECU Supply", 3);
                    functionCombo.AddOption("ECU Supply, power hold", 4);
                    functionCombo.AddOption("ECU Auxiliary Supply", 5);
                    functionCombo.AddOption("ECU Auxiliary Supply, power hold", 6);
                    functionCombo.AddOption("Starter motor solenoid", 7);
                    functionCombo.AddOption("Turn signal light, Constant flashing", 17);
                    functionCombo.AddOption("Turn signal light, Left", 8);
                    functionCombo.AddOption("Turn signal light, Right", 9);
                    functionCombo.AddOption("Wipers, Low speed", 11);
                    functionCombo.AddOption("Wipers, High speed", 12);
                    functionCombo.AddOption("Lights, Low Beam", 13);
                    functionCombo.AddOption("Lights, High Beam", 14);
                    functionCombo.AddOption("Lights, Park", 15);
                    functionCombo.AddOption("Lights, Brake", 16);

                    // The six user outputs use values 20 to 25, so value minus 19 gives the user
                    // output number; 23 is User Output 4.
                    functionCombo.AddOption("PDM User Output 1", 20);
                    functionCombo.AddOption("PDM User Output 2", 21);
                    functionCombo.AddOption("PDM User Output 3", 22);
                    functionCombo.AddOption("PDM User Output 4", 23);
                    functionCombo.AddOption("PDM User Output 5", 24);
                    functionCombo.AddOption("PDM User Output 6", 25);

                    // Direct control options follow the same scheme from 40: value minus 39 is the
                    // control number, so 45 is control 6.
                    functionCombo.AddOption("Direct PDM Output control 1", 40);
                    functionCombo.AddOption("Direct PDM Output control 2", 41);
                    functionCombo.AddOption("Direct PDM Output control 3", 42);
                    functionCombo.AddOption("Direct PDM Output control 4", 43);
                    functionCombo.AddOption("Direct PDM Output control 5", 44);
                    functionCombo.AddOption("Direct PDM Output control 6", 45);

                    functionCombo.AddOption("Controlled from ECU", 10);

                    LinkedTextBox textNameTextbox = new LinkedTextBox();
                    // Free-text name per output; the fault, default-state and 3-8 mode pages read
                    // these same keys to label their rows.
                    textNameTextbox.Link(settingsHandler["PDM1 Out TextName " + OutCounter.ToString()]);
                    textNameTextbox.Width = 125;

                    // The update handler below only touches labels whose Tag is an int and derives
                    // its channel numbers from that Tag.
                    Label valueLabel = AddSettingsPage_CreatePDMValueLabel(i);
                    valueLabelList.Add(valueLabel);

                    FormGenButton buttonAlwaysOff = new FormGenButton();
                    buttonAlwaysOff.Visible = false;
                    buttonAlwaysOff.BackColor = Color.Transparent;
                    buttonAlwaysOff.Text = "Test";
                    buttonAlwaysOff.Width = 80;
                    // Copied inside the loop body because the click delegate captures variables,
                    // and a C# for-loop variable is one shared variable; capturing i directly
                    // would make every button send 20, its value after the loop ends.
                    ushort OutPinSelector = (ushort)i;
                    buttonAlwaysOff.Click += delegate (object sender, EventArgs e)
                    {
                        // Queues command 11001 for this zero-based output with 2000 as the third
                        // argument; the button on the row for output 5 sends pin selector 4.
                        AddGeneralPDMCommand(11001, OutPinSelector, 2000);
                    };

                    functionCombo.Link(settingsHandler["PDM1 PinFunction " + OutCounter.ToString()]);
                    functionCombo.Width = 300;
                    // Row layout: function combo first, then the caption "Output N", then the name
                    // box, test button and status label in the columns headed above.
                    fg.AddOneLineItem(functionCombo, "Output " + OutCounter.ToString(), "", textNameTextbox, buttonAlwaysOff, valueLabel);
                }


                // One reset button serves all outputs and sends command 25501 with both other
                // arguments zero, whichever output faulted.
                fg.AddGroupBox("Reset output faults");
                FormGenButton reset_Button = new FormGenButton();
                reset_Button.Visible = false;
                reset_Button.BackColor = Color.Transparent;
                reset_Button.Text = "Reset output faults";
                reset_Button.Width = 200;
                fg.AddOneLineItem(reset_Button, "", "");
                reset_Button.Click += delegate (object sender, EventArgs e)
                {
                    AddGeneralPDMCommand(25501, 0, 0);
                };

                // On disconnect every status label falls back to "---" in white; this runs even
                // when another page is showing, so the labels are already reset when the user
                // returns.
                realtimeDataHandler.DisconnectedEvent += delegate (object sender, EventArgs e)
                {
                    foreach (Label lx in valueLabelList)
                    {
                        lx.Text = "---";
                        lx.ForeColor = Color.White;
                    }
                };

                // Fires on every realtime update; the first check skips all work unless this page
                // is the one currently shown.
                realtimeDataHandler.UpdateEvent += delegate (object sender, EventArgs e)
                {
                    if (!(currentSettingsPage == SettingsPage)) return;
                    foreach (Label lx in valueLabelList)
                    {
                        // Only labels tagged with an int carry an output index; others are left as
                        // they are.
                        if (lx.Tag.GetType() == typeof(int))
                        {
                            // Channel numbers are fixed offsets from the Tag: a Tag of 3 reads
                            // channel 675 for the value tested below and channel 623 for the first
                            // text field.
                            int buttonCurrID = (int)lx.Tag + 672;
                            int buttonFuseState = (int)lx.Tag + 620;

                            double outputCurrent = realtimeDataHandler[buttonCurrID].Value;

                            // The label shows both channels' formatted text side by side,
                            // fuse-state channel first, separated by three spaces.
                            string update = realtimeDataHandler[buttonFuseState].ToString() + "   " + realtimeDataHandler[buttonCurrID].ToString();

                            lx.Text = update;

                            // Colour depends only on the numeric value of the current channel:
                            // below 0 red, exactly 0 white, exactly 100 lime green, anything else
                            // yellow, so both 99.9 and 150 show yellow.
                            if (0 > outputCurrent) lx.ForeColor = Color.Red;
                            else if (outputCurrent == 0) lx.ForeColor = Color.White;
                            else if (outputCurrent == 100) lx.ForeColor = Color.LimeGreen;
                            else lx.ForeColor = Color.Yellow;
                        }
                    }
                };

            };
        }

        /// <summary>
        /// Adds the fault-settings page: for each output a maximum-current box, an overcurrent
        /// retry policy, an undercurrent mode, a minimum current and a soft-start ramp, with the
        /// row's label showing the output's text name rather than live data.
        /// </summary>
        private void AddSettingsPage_PDMOutputFault(TreeNode treeNodeParent)
        {
            CaltaVex.SettingsPanelPage SettingsPage = new CaltaVex.SettingsPanelPage("Output settings", this, "settings-pdm-output_settings", 166);
            TreeNode currentNode = AddSettingsPage(SettingsPage, treeNodeParent); // currentNode is not used for anything

            SettingsPage.CreatePageEvent += delegate (object pageSender, EventArgs pageArgs) 
            {
                AutoFormGenerator fg = new AutoFormGenerator(SettingsPage);

                fg.AddGroupBox("Output fault settings");

                List<Label> valueLabelList = new List<Label>();
                // Both lists are filled in the same loop pass, so index n in one always belongs to
                // the same output as index n in the other; the visibility handler relies on that
                // pairing.
                List<LinkedNumericTextBox> minCurrentEditBoxesList = new List<LinkedNumericTextBox>();
                List<LinkedComboBox> undercurrentCombosList = new List<LinkedComboBox>();
                Label labelPDMMaxA = new Label() { Text = "Max A", Width = 60, TextAlign = System.Drawing.ContentAlignment.MiddleLeft };
                Label labelPDMDropResets = new Label() { Text = "Overcurrent reset", Width = 170, TextAlign = System.Drawing.ContentAlignment.MiddleLeft };
                Label labelPDMUndercurrentDetection = new Label() { Text = "Undercurrent fault", Width = 170, TextAlign = System.Drawing.ContentAlignment.MiddleLeft };
                Label labelPDMCurrentFaultLimit = new Label() { Text = "Min current", Width = 80, TextAlign = System.Drawing.ContentAlignment.MiddleLeft };
                Label labelPDMSoftstart = new Label() { Text = "Soft start", Width = 150, TextAlign = System.Drawing.ContentAlignment.MiddleLeft };
                Label labelOutputStatus = new Label() { Text = " ", TextAlign = System.Drawing.ContentAlignment.MiddleLeft };
                fg.AddOneLineItem(labelPDMMaxA, " ", "", labelPDMDropResets, labelPDMUndercurrentDetection, labelPDMCurrentFaultLimit, labelPDMSoftstart, labelOutputStatus);

                for (int i = 0; i < 20; i++)
                {
                    int OutCounter = i + 1;

                    LinkedNumericTextBox numberMaxAPin= new LinkedNumericTextBox();
                    numberMaxAPin.Link(settingsHandler["PDM1 PinCurrent " + OutCounter.ToString()]);
                    numberMaxAPin.Width = 60;

                    // Each value's high hex digit matches the label's retry count and its low hex
                    // digit the seconds: 49 is 0x31 for 3 retries at 1 second, 163 is 0xA3 for 10
                    // retries at 3 seconds, and 250 is 0xFA for the endless case.
                    LinkedComboBox pinResetTime = new LinkedComboBox();
                    pinResetTime.AddOption("Manual reset", 0);
                    pinResetTime.AddOption("1 retry, 1 second", 17);
                    pinResetTime.AddOption("1 retry, 3 seconds", 19);
                    pinResetTime.AddOption("3 retrys, 1 second", 49);
                    pinResetTime.AddOption("3 retrys, 3 seconds", 51);
                    pinResetTime.AddOption("5 retrys, 1 second", 81);
                    pinResetTime.AddOption("5 retrys, 3 seconds", 83);
                    pinResetTime.AddOption("10 retrys, 3 seconds", 163);
                    pinResetTime.AddOption("10 retrys, 10 seconds", 170);
                    pinResetTime.AddOption("∞ retrys, 10 seconds", 250);
                    pinResetTime.Width = 170;
                    pinResetTime.Link(settingsHandler["PDM1 FaultReset " + OutCounter.ToString()]);

                    LinkedComboBox pinUndercurrentMode = new LinkedComboBox();
                    // Values are the delay in tenths of a second, so 50 means 5 s; 0 turns
                    // undercurrent faults off and also hides the minimum-current box through the
                    // handler below.
                    pinUndercurrentMode.AddOption("No undercurrent faults", 0);
                    pinUndercurrentMode.AddOption("Enabled, 0.5 sec delay", 5);
                    pinUndercurrentMode.AddOption("Enabled, 1 sec delay", 10);
                    pinUndercurrentMode.AddOption("Enabled, 5 sec delay", 50);
                    pinUndercurrentMode.AddOption("Enabled, 10 sec delay", 100);
                    pinUndercurrentMode.AddOption("Enabled, 20 sec delay", 200);
                    pinUndercurrentMode.Width = 170;
                    pinUndercurrentMode.Link(settingsHandler["PDM1 UndercurrentMode " + OutCounter.ToString()]);
                    undercurrentCombosList.Add(pinUndercurrentMode);


                    LinkedNumericTextBox minCurrentEdit = new LinkedNumericTextBox();
                    minCurrentEdit.Link(settingsHandler["PDM1 MinPinCurrent " + OutCounter.ToString()]);
                    minCurrentEdit.Width = 60;
                    minCurrentEditBoxesList.Add(minCurrentEdit);


                    // Ramp values are also tenths of a second: 25 is 2.5 s and 100 is 10 s.
                    LinkedComboBox pinUndercurrentSoftStart = new LinkedComboBox();
                    pinUndercurrentSoftStart.AddOption("Disabled", 0);
                    pinUndercurrentSoftStart.AddOption("0.2 sec ramp", 2);
                    pinUndercurrentSoftStart.AddOption("0.5 sec ramp", 5);
                    pinUndercurrentSoftStart.AddOption("1.0 sec ramp", 10);
                    pinUndercurrentSoftStart.AddOption("2.5 sec ramp", 25);
                    pinUndercurrentSoftStart.AddOption("5.0 sec ramp", 50);
                    pinUndercurrentSoftStart.AddOption("10 sec ramp", 100);
                    pinUndercurrentSoftStart.Width = 150;
                    pinUndercurrentSoftStart.Link(settingsHandler["PDM1 Softstart " + OutCounter.ToString()]);



                    Label valueLabel = AddSettingsPage_CreatePDMValueLabel(i);

                    valueLabelList.Add(valueLabel);

                    // Row columns follow the header: max current, caption, reset policy,
                    // undercurrent mode, minimum current, soft start, then the name label.
                    fg.AddOneLineItem(numberMaxAPin, "Output " + OutCounter.ToString(), "", pinResetTime, pinUndercurrentMode, minCurrentEdit, pinUndercurrentSoftStart, valueLabel);
                }

                fg.AddGroupBox("Reset output faults");
                FormGenButton reset_Button = new FormGenButton();
                reset_Button.Visible = false;
                reset_Button.BackColor = Color.Transparent;
                reset_Button.Text = "Reset output faults";
                reset_Button.Width = 200;
                fg.AddOneLineItem(reset_Button, "", "");
                reset_Button.Click += delegate (object sender, EventArgs e)
                {
                    AddGeneralPDMCommand(25501, 0, 0);
                }; //end of reset_button click



                // Rewrites all 20 row labels with the outputs' text-name settings. It does nothing
                // while settings are loading, because the LoadingCompleted subscription below
                // triggers a full refresh afterwards.
                EventHandler UpdateButtonText = (a, b) =>
                {
                    if(settingsHandler.IsLoading == false)
                    {
                        for (int i = 0; i < 20; i++)
                        {
                            int OutCounter = i + 1;
                            valueLabelList[i].Text = settingsHandler["PDM1 Out TextName " + OutCounter.ToString()].ValueString;
                        }
                    }
                };

                // Holds the 20 text-name settings so each can be subscribed; renaming any one
                // output then relabels every row.
                List<FenleLin.ECUCom.ECUSetting> LabelSettingList = new List<FenleLin.ECUCom.ECUSetting>();
                for (int OutCounter = 0; OutCounter < 20; OutCounter++)
                {
                    int ObjectCounter = OutCounter + 1;
                    LabelSettingList.Add(settingsHandler["PDM1 Out TextName " + ObjectCounter.ToString()]);
                }

                settingsHandler.LoadingCompleted += UpdateButtonText;


                foreach (FenleLin.ECUCom.ECUSetting setting in LabelSettingList)
                {
                    setting.SettingChanged += UpdateButtonText;
                }


                // Shows the minimum-current box only when that output's undercurrent setting is
                // non-zero, reading the linked setting's integer value rather than the combo text,
                // and returns early while loading. For example, "Enabled, 1 sec delay" stores 10
                // and shows the box, while "No undercurrent faults" stores 0 and hides it.
                EventHandler updateUndercurrentEvent = (a, b) =>
                {
                    if (settingsHandler.IsLoading) return;

                    for(int counter=0; counter< undercurrentCombosList.Count;counter++)
                    {
                        minCurrentEditBoxesList[counter].Visible = undercurrentCombosList[counter].Setting.ValueIntNoScaleNativeUnit != 0;
                    }
                };

                // Hooked to both the setting load and the combo's selection change, so each box
                // follows either a value read in from the device or a user pick.
                foreach (LinkedComboBox undercurrentCombos in undercurrentCombosList)
                {
                    undercurrentCombos.Setting.SettingLoaded += updateUndercurrentEvent;
                    undercurrentCombos.SelectedIndexChanged += updateUndercurrentEvent;
                }
                // Also refreshed after a full load finishes, since the per-setting events are
                // skipped while IsLoading is true.
                settingsHandler.LoadingCompleted += updateUndercurrentEvent;
                // Run once now so the boxes start with the right visibility instead of waiting for
                // the first event.
                updateUndercurrentEvent(this, EventArgs.Empty);

                // Rerun whenever the form generator reports a GUI update.
                fg.GUIUpdatedEvent += updateUndercurrentEvent;

                UpdateButtonText(this, EventArgs.Empty); // do a initial button text refresh to ensure propper labeling
            }; //end of settingspage create
        } // end of AddSettingsPage_PDMOutputFault

        /// <summary>
        /// Adds the page that sets, for each output, its state during CAN errors and whether it is
        /// forced off when the key is off; as on the fault page, the row labels show text names.
        /// </summary>
        private void AddSettingsPage_PDMOutputDefaultStates(TreeNode treeNodeParent)
        {

            CaltaVex.SettingsPanelPage SettingsPage = new CaltaVex.SettingsPanelPage("Output default states", this, "settings-pdm-output_default_states", 166);
            TreeNode currentNode = AddSettingsPage(SettingsPage, treeNodeParent);


            SettingsPage.CreatePageEvent += delegate (object sender, EventArgs e)
            {
                AutoFormGenerator fg = new AutoFormGenerator(SettingsPage);

                fg.AddGroupBox("Output default states");

                List<Label> valueLabelList = new List<Label>();
                Label labelOutputDefaultState = new Label() { Text = "State during CAN-errors", Width = 140, TextAlign = System.Drawing.ContentAlignment.MiddleLeft };
                Label labelOutputCurrentState = new Label() { Text = "Force off when key off", Width = 140, TextAlign = System.Drawing.ContentAlignment.MiddleLeft };
                Label labelOutputStatus = new Label() { Text = " ", TextAlign = System.Drawing.ContentAlignment.MiddleLeft };
                fg.AddOneLineItem(labelOutputDefaultState, " ", "", labelOutputCurrentState, labelOutputStatus);

                for (int i = 0; i < 20; i++)
                {
                    int OutCounter = i + 1;

                    LinkedComboBox pinDefaultModeCombo = new LinkedComboBox();
                    // Off, on and keep state are stored as 0, 1 and 2 in the output's DefaultState
                    // setting.
                    pinDefaultModeCombo.AddOption("Off", 0);
                    pinDefaultModeCombo.AddOption("--ON--", 1);
                    pinDefaultModeCombo.AddOption("Keep state", 2);
                    pinDefaultModeCombo.Width = 140;
                    pinDefaultModeCombo.Link(settingsHandler["PDM1 Out DefaultState " + OutCounter.ToString()]);


                    LinkedComboBox pinForceOffCombo = new LinkedComboBox();
                    pinForceOffCombo.AddOption("Disabled", 0);
                    pinForceOffCombo.AddOption("Force Off", 1);
                    pinForceOffCombo.Width = 140;
                    pinForceOffCombo.Link(settingsHandler["PDM1 Out ForceOff " + OutCounter.ToString()]);


                    Label valueLabel = AddSettingsPage_CreatePDMValueLabel(i);
                    valueLabelList.Add(valueLabel);

                    fg.AddOneLineItem(pinDefaultModeCombo, "Output " + OutCounter.ToString(), "", pinForceOffCombo , valueLabel);
                } //end of output loop

                // Same text-name refresh as on the fault page; each page keeps its own handler and
                // label list, so the rows of every created page follow a rename.
                EventHandler UpdateButtonText = (a, b) =>
                {
                    if (settingsHandler.IsLoading == false)
                    {
                        for (int i = 0; i < 20; i++)
                        {
                            int OutCounter = i + 1;
                            valueLabelList[i].Text = settingsHandler["PDM1 Out TextName " + OutCounter.ToString()].ValueString;
                        }
                    }
                };

                List<FenleLin.ECUCom.ECUSetting> LabelSettingList = new List<FenleLin.ECUCom.ECUSetting>();
                for (int OutCounter = 0; OutCounter < 20; OutCounter++)
                {
                    int ObjectCounter = OutCounter + 1;
                    LabelSettingList.Add(settingsHandler["PDM1 Out TextName " + ObjectCounter.ToString()]);
                }

                settingsHandler.LoadingCompleted += UpdateButtonText;

                foreach (FenleLin.ECUCom.ECUSetting setting in LabelSettingList)
                {
                    setting.SettingChanged += UpdateButtonText;
                }

                UpdateButtonText(this, EventArgs.Empty); // do a initial button text refresh to ensure propper labeling

            }; //end of settingspage create
        } // end of AddSettingsPage_PDMOutputDefaultStates

        /// <summary>
        /// Adds the page for the drive mode of outputs 3 to 8 only, with a warning note about
        /// H-bridge wiring above the table.
        /// </summary>
        private void AddSettingsPage_PDMOutputTypes(TreeNode treeNodeParent)
        {

            CaltaVex.SettingsPanelPage SettingsPage = new CaltaVex.SettingsPanelPage("Output 3-8 modes", this, "settings-pdm-output_3_8_modes", 166);
            TreeNode currentNode = AddSettingsPage(SettingsPage, treeNodeParent);


            SettingsPage.CreatePageEvent += delegate (object sender, EventArgs e)
            {
                AutoFormGenerator fg = new AutoFormGenerator(SettingsPage);

                fg.AddGroupBox("Note");                
                // AutoSize lets the long warning take its full width instead of a fixed one.
                Label labelNote = new Label() { ForeColor = Color.White, AutoSize = true, Text = "Outputs set to H-bridge should NOT be parallel wired, and should NOT be used to drive any electronic loads!"};                
                fg.AddOneLineItem(labelNote, "", "");



                fg.AddGroupBox("Output 3-8 Modes");

                List<Label> valueLabelList = new List<Label>();
                Label labelOutputDefaultState = new Label() { Text = "Output type", Width = 140, TextAlign = System.Drawing.ContentAlignment.MiddleLeft };
                Label labelOutputStatus = new Label() { Text = " ", TextAlign = System.Drawing.ContentAlignment.MiddleLeft };
                fg.AddOneLineItem(labelOutputDefaultState, " ", "", labelOutputStatus);

                // Loops over output numbers 3 to 8 directly, so keys and captions use i while list
                // positions use i - 3: output 3 is position 0 and output 8 is position 5.
                for (int i = 3; i <= 8; i++)
                {

                    LinkedComboBox outputTypeCombo = new LinkedComboBox();
                    outputTypeCombo.AddOption("12V driving", 0);
                    outputTypeCombo.AddOption("H-bridge", 1);
                    outputTypeCombo.AddOption("12V driving with wiper park grounding", 2);
                    outputTypeCombo.Width = 140;
                    outputTypeCombo.Link(settingsHandler["PDM1 OutputType " + i.ToString()]);


                    // Passes 0 to 5 for outputs 3 to 8.
                    Label valueLabel = AddSettingsPage_CreatePDMValueLabel(i - 3);
                    valueLabelList.Add(valueLabel);

                    fg.AddOneLineItem(outputTypeCombo, "Output " + i.ToString(), "", valueLabel);
                } //end of output loop

                // Label positions are i - 3 because only six rows exist; indexing with i would run
                // past the end of the list from output 6 on.
                EventHandler UpdateButtonText = (a, b) =>
                {
                    if (settingsHandler.IsLoading == false)
                    {
                        for (int i = 3; i <= 8; i++)
                        {
                            valueLabelList[i - 3].Text = settingsHandler["PDM1 Out TextName " + i.ToString()].ValueString;
                        }
                    }
                };

                List<FenleLin.ECUCom.ECUSetting> LabelSettingList = new List<FenleLin.ECUCom.ECUSetting>();
                for (int i = 3; i <= 8; i++)
                {
                    LabelSettingList.Add(settingsHandler["PDM1 Out TextName " + i.ToString()]);
                }

                settingsHandler.LoadingCompleted += UpdateButtonText;

                foreach (FenleLin.ECUCom.ECUSetting setting in LabelSettingList)
                {
                    setting.SettingChanged += UpdateButtonText;
                }

                UpdateButtonText(this, EventArgs.Empty); // do a initial button text refresh to ensure propper labeling

            }; //end of settingspage create
        } // end of AddSettingsPage_PDMOutputTypes

        /// <summary>
        /// Builds a display name from a general-purpose output number: numbers below 7 are user
        /// outputs, higher ones are internal outputs renumbered from 1, and a non-empty text-name
        /// setting is appended in parentheses. For example, 3 gives "PDM User Output 3", 8 gives
        /// "PDM Internal Output 2", and 3 with the text name "Horn" gives "PDM User Output 3
        /// (Horn)".
        /// </summary>
        private string GetPDMGPOPageName(int gpoNr)
        {
            string strPageName = "";
            // The boundary puts 6 as the last user output and makes 7 Internal Output 1; 0 and
            // negative numbers also take the user branch.
            if (gpoNr < 7) // user
                strPageName = "PDM User Output " + gpoNr.ToString();
            else // Internal
                strPageName = "PDM Internal Output " + (gpoNr - 6).ToString();

            // The key format differs from the PDM1 keys, with the number in the middle and
            // "Textname" spelled with a lower-case n; the same setting is looked up once for the
            // test and again to append it.
            if (settingsHandler["PDMGPO " + gpoNr.ToString() + " Textname"].ValueString != "")
            {
                strPageName += " (" + settingsHandler["PDMGPO " + gpoNr.ToString() + " Textname"].ValueString + ")";
            }

            return strPageName;
        }
    } //end of class Main
} //end of namespace
