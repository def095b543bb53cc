/*
 * Adds a settings tree page for one general-purpose output number and builds its form only when
 * the page's CreatePageEvent fires. The form has five conditions, A to E, each bound to settings
 * named "GPO n In X ...", plus a final operation, delays, inversion, flashing and virtual input
 * rows. Each condition's status label is redrawn from realtime updates. One shared visibility
 * handler uses the final operation and the operator choices to decide which condition rows,
 * hysteresis rows and expression box are shown. The file also starts log downloads, pausing active
 * logging first if the user agrees, and turns a channel's log rate limit into display text.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;
using CaltaVex;
using FenleLin.ECUGuiCtrl;
using FenleLin.ECUCom;
using Microsoft.Win32;

namespace main
{
    public partial class Main : Form
    {
        /// <summary>
        /// gpoNr picks the setting names, such as "GPO 3 Textname", and, through the switch, which
        /// pin setting entries control whether this page's node is shown; no controls exist until
        /// the page is created.
        /// </summary>
        private void AddSettingsPage_GPOCtrlPage(TreeNode treeNodeParent, int gpoNr)
        {
            // The last argument is 148 + gpoNr - 1, so output 1 passes 148 and output 28 passes
            // 175. The page name comes from GetGPOPageName, so it follows the user's description
            // text.
            SettingsPanelPage SettingsPage = new SettingsPanelPage(GetGPOPageName(gpoNr), this, "output_functions-user_output", 148 + gpoNr - 1);
            TreeNode thisNode = AddSettingsPage(SettingsPage, treeNodeParent);        

            // Outputs 1 to 10 depend on one output-pin entry, 115 for output 1 counting up to 124
            // for output 10, and on virtual-pin entry gpoNr - 1. Outputs 23 to 28 depend only on
            // entries 218 to 223. There is no default case, so any other number gets no dependency
            // here.
            TabPageHideHandler thThreeCondControl = new TabPageHideHandler(treeNodeParent, thisNode);
            switch (gpoNr)
            {
                case 1:
                    thThreeCondControl.AddSettingDependency(allOutputPinsSettingsList, new int[] { 115 });
                    thThreeCondControl.AddSettingDependency(allVirtualPinsSettingsList, new int[] { gpoNr - 1 });
                    break;
                case 2:
                    thThreeCondControl.AddSettingDependency(allOutputPinsSettingsList, new int[] { 116 });
                    thThreeCondControl.AddSettingDependency(allVirtualPinsSettingsList, new int[] { gpoNr - 1 });
                    break;
                case 3:
                    thThreeCondControl.AddSettingDependency(allOutputPinsSettingsList, new int[] { 117 });
                    thThreeCondControl.AddSettingDependency(allVirtualPinsSettingsList, new int[] { gpoNr - 1 });
                    break;
                case 4:
                    thThreeCondControl.AddSettingDependency(allOutputPinsSettingsList, new int[] { 118 });
                    thThreeCondControl.AddSettingDependency(allVirtualPinsSettingsList, new int[] { gpoNr - 1 });
                    break;
                case 5:
                    thThreeCondControl.AddSettingDependency(allOutputPinsSettingsList, new int[] { 119 });
                    thThreeCondControl.AddSettingDependency(allVirtualPinsSettingsList, new int[] { gpoNr - 1 });
                    break;
                case 6:
                    thThreeCondControl.AddSettingDependency(allOutputPinsSettingsList, new int[] { 120 });
                    thThreeCondControl.AddSettingDependency(allVirtualPinsSettingsList, new int[] { gpoNr - 1 });
                    break;
                case 7:
                    thThreeCondControl.AddSettingDependency(allOutputPinsSettingsList, new int[] { 121 });
                    thThreeCondControl.AddSettingDependency(allVirtualPinsSettingsList, new int[] { gpoNr - 1 });
                    break;
                case 8:
                    thThreeCondControl.AddSettingDependency(allOutputPinsSettingsList, new int[] { 122 });
                    thThreeCondControl.AddSettingDependency(allVirtualPinsSettingsList, new int[] { gpoNr - 1 });
                    break;
                case 9:
                    thThreeCondControl.AddSettingDependency(allOutputPinsSettingsList, new int[] { 123 });
                    thThreeCondControl.AddSettingDependency(allVirtualPinsSettingsList, new int[] { gpoNr - 1 });
                    break;
                case 10:
                    thThreeCondControl.AddSettingDependency(allOutputPinsSettingsList, new int[] { 124 });
                    thThreeCondControl.AddSettingDependency(allVirtualPinsSettingsList, new int[] { gpoNr - 1 });
                    break;
                case 23:
                    thThreeCondControl.AddSettingDependency(allOutputPinsSettingsList, new int[] { 218 });
                    break;
                case 24:
                    thThreeCondControl.AddSettingDependency(allOutputPinsSettingsList, new int[] { 219 });
                    break;
                case 25:
                    thThreeCondControl.AddSettingDependency(allOutputPinsSettingsList, new int[] { 220 });
                    break;
                case 26:
                    thThreeCondControl.AddSettingDependency(allOutputPinsSettingsList, new int[] { 221 });
                    break;
                case 27:
                    thThreeCondControl.AddSettingDependency(allOutputPinsSettingsList, new int[] { 222 });
                    break;
                case 28:
                    thThreeCondControl.AddSettingDependency(allOutputPinsSettingsList, new int[] { 223 });
                    break;
            }

            // When the description changes, Tag is set first, and the page Name is copied from it
            // before the tree label is updated, so all three show the same text.
            settingsHandler["GPO " + gpoNr + " Textname"].SettingChanged += delegate (object a, EventArgs b)
            {
                thisNode.Tag = GetGPOPageName(gpoNr);
                SettingsPage.Name = thisNode.Tag as string;
                UpdateTreeNodeName(thisNode);
            };

            // Everything below runs only when the page is created. The closures capture gpoNr,
            // SettingsPage and formGen, so each page's handlers stay bound to that output.
            SettingsPage.CreatePageEvent += delegate (object a, EventArgs b)
            {
                AutoFormGenerator formGen = new AutoFormGenerator(SettingsPage);

                formGen.AddGroupBox("Function name");
                LinkedTextBox generalFuncNameTextBox = new LinkedTextBox();
                generalFuncNameTextBox.Link(settingsHandler["GPO " + gpoNr + " Textname"]);
                formGen.AddOneLineItem(generalFuncNameTextBox, "Description");
                
                // The four lists are filled in step, one entry per condition, so index i in each
                // list is condition A+i. The visibility handler relies on this alignment when it
                // looks controls up by index.
                List<LinkedComboBox> operationComboBoxesList = new List<LinkedComboBox>();
                List<LinkedNumericTextBox> compareValueEditList = new List<LinkedNumericTextBox>();
                List<SettingGUIOneLineControl> onelineCtrlsList = new List<SettingGUIOneLineControl>();
                List<LinkedRTSelectControl> rtSelectCtrlSecondVarsList = new List<LinkedRTSelectControl>();

                // groupBaseNr, from 1 to 5, is the item group of the condition's main row.
                // groupBaseNr + 10000 is the group of its hysteresis row, which lets the two be
                // shown or hidden separately.
                for (int condNr = 0; condNr < 5; condNr++)
                {
                    int groupBaseNr = condNr + 1;                    

                    string condCH = "";
                    switch (condNr)
                    {
                        case 0: condCH = "A"; break;
                        case 1: condCH = "B"; break;
                        case 2: condCH = "C"; break;
                        case 3: condCH = "D"; break;
                        case 4: condCH = "E"; break;
                    }

                    formGen.AddGroupBox("Condition " + condCH, groupBaseNr);

                    LinkedRTSelectControl rtSelectCtrl = new LinkedRTSelectControl(realtimeDataHandler);
                    rtSelectCtrl.Link(settingsHandler["GPO " + gpoNr + " In " + condCH + " ID"]);

                    LinkedComboBox OperatorCombo = new LinkedComboBox();
                    // The first flag is true for A, B and C (condNr < 3) and the second only for
                    // A. This is the same split used below for the hysteresis box (A to C) and the
                    // second variable selector (A only).
                    AddOperationOptionsToGPOCombo(OperatorCombo, condNr < 3, condNr == 0);
                    OperatorCombo.Link(settingsHandler["GPO " + gpoNr + " In " + condCH + " Op"]);
                    operationComboBoxesList.Add(OperatorCombo);

                    LinkedNumericTextBox CompareValueEdit = new LinkedNumericTextBox();
                    CompareValueEdit.Link(settingsHandler["GPO " + gpoNr + " In " + condCH + " Compare"]);
                    compareValueEditList.Add(CompareValueEdit);

                    Label statusLabel = new Label();
                    statusLabel.Text = "[Inactive]";
                    statusLabel.ForeColor = Color.Red;
                    statusLabel.TextAlign = ContentAlignment.MiddleLeft;

                    // The operator combo and compare box sit on the same row as the variable
                    // selector. The row is kept in onelineCtrlsList so that the compare box can
                    // later be swapped for the second variable selector.
                    SettingGUIOneLineControl oneLine = formGen.AddOneLineItem(rtSelectCtrl, "Variable", "", groupBaseNr, new Control[] { OperatorCombo, CompareValueEdit });
                    // The label starts as red "[Inactive]", which matches oldValue starting false
                    // below, so it is redrawn only once a condition first evaluates true.
                    formGen.AddControlAfterDescText(rtSelectCtrl, statusLabel);
                    onelineCtrlsList.Add(oneLine);

                    // Only condition A gets a second variable selector, bound to "GPO n In A
                    // Second Var ID". The other conditions add null so the list indexes stay
                    // aligned.
                    LinkedRTSelectControl rtSelectCtrlSecondVar = null;
                    if (condNr == 0)
                    {
                        rtSelectCtrlSecondVar = new LinkedRTSelectControl(realtimeDataHandler);
                        rtSelectCtrlSecondVar.Link(settingsHandler["GPO " + gpoNr + " In " + condCH + " Second Var ID"]);
                    }
                    rtSelectCtrlSecondVarsList.Add(rtSelectCtrlSecondVar);

                    LinkedNumericTextBox HysteresisValueEdit = null;
                    if (condNr < 3)
                    {
                        HysteresisValueEdit = new LinkedNumericTextBox();
                        HysteresisValueEdit.Link(settingsHandler["GPO " + gpoNr + " In " + condCH + " Hysteresis"]);
                        formGen.AddOneLineItem(HysteresisValueEdit, "Hysteresis", "", groupBaseNr + 10000);
                    }

                    // Re-links the compare and hysteresis settings to the scale and range of the
                    // realtime item picked by the condition's ID setting, and shows that item's
                    // unit beside the controls. If the ID has no realtime item, it returns early,
                    // and the previous unit and range stay.
                    EventHandler UpdateUnits = delegate (object sender, EventArgs e)
                    {
                        int rtDataIndex = settingsHandler["GPO " + gpoNr + " In " + condCH + " ID"].ValueIntNoScaleNativeUnit;
                        if (realtimeDataHandler[rtDataIndex] == null)
                        {
                            return;
                        }

                        settingsHandler["GPO " + gpoNr + " In " + condCH + " Compare"].LinkScaleAndRangeToRTDataItem(realtimeDataHandler[rtDataIndex]);
                        formGen.ChangeDescText(rtSelectCtrl, realtimeDataHandler[rtDataIndex].Unit);
                        CompareValueEdit.UpdateLink(this, EventArgs.Empty);

                        // Outside loading, an out-of-range compare value is reset to the new
                        // minimum. For example, if the range becomes 0 to 100 and the stored value
                        // is 150, it becomes 0. During loading the stored value is kept as it is.
                        if ((CompareValueEdit.DoubleValue > CompareValueEdit.MaxRange || CompareValueEdit.MinRange > CompareValueEdit.DoubleValue) && !settingsHandler.IsLoading)
                        {
                            CompareValueEdit.Setting.ValueDouble = CompareValueEdit.MinRange;
                            CompareValueEdit.Setting.SendLoadedEvent(); // User did some actions (e.g. changed the range or unit), send loaded event because changed event does otherwise not update the gui option
                        }

                        // Only A to C have a hysteresis box, and it follows the same rescaling and
                        // reset-to-minimum rule as the compare value.
                        if (HysteresisValueEdit != null)
                        {
                            settingsHandler["GPO " + gpoNr + " In " + condCH + " Hysteresis"].LinkScaleAndRangeToRTDataItem(realtimeDataHandler[rtDataIndex]);
                            formGen.ChangeDescText(HysteresisValueEdit, realtimeDataHandler[rtDataIndex].Unit);
                            HysteresisValueEdit.UpdateLink(this, EventArgs.Empty);

                            if ((HysteresisValueEdit.DoubleValue > HysteresisValueEdit.MaxRange || HysteresisValueEdit.MinRange > HysteresisValueEdit.DoubleValue) && !settingsHandler.IsLoading)
                            {
                                HysteresisValueEdit.Setting.ValueDouble = HysteresisValueEdit.MinRange;
                                HysteresisValueEdit.Setting.SendLoadedEvent(); // User did some actions (e.g. changed the range or unit), send loaded event because changed event does otherwise not update the gui option
                            }
                        }
                    };

                    // oldValue is captured separately for each condition, so each label keeps its
                    // own last state and is touched only when its result flips.
                    bool oldValue = false;
                    // Runs on every realtime update and evaluates the condition from the controls'
                    // current selections and values, not from the saved settings.
                    realtimeDataHandler.UpdateEvent += delegate (object sender, EventArgs e)
                    {
                        int SelectedIndexOp1 = 0;
                        double Hysteresis = 0.0f;
                        if (rtSelectCtrlSecondVar != null)
                            SelectedIndexOp1 = rtSelectCtrlSecondVar.SelectedIndex;

                        // Only conditions A to C have a hysteresis box, so HysteresisValueEdit
                        // is non-null only for them; D and E pass 0.
                        if (HysteresisValueEdit != null)
                        {
                            Hysteresis = HysteresisValueEdit.DoubleValue;
                        }

                        // The fifth argument is gpoNr * 3 + groupBaseNr - 1; for output 2 this
                        // gives 6 for A and 8 for C. The last argument is the second variable's
                        // selected index for A and 0 for the other conditions.
                        bool expressionResult = GPOutput_EvalCH(rtSelectCtrl.SelectedIndex, OperatorCombo.SelectedIndex, 
                            CompareValueEdit.DoubleValue, Hysteresis, gpoNr * 3 + groupBaseNr - 1, SelectedIndexOp1);
                        if (expressionResult != oldValue)
                        {
                            if (expressionResult)
                            {
                                statusLabel.Text = "[Active]";
                                statusLabel.ForeColor = Color.Lime;
                            }
                            else
                            {
                                statusLabel.Text = "[Inactive]";
                                statusLabel.ForeColor = Color.Red;
                            }
                            oldValue = expressionResult;
                        }
                    };

                    // UpdateUnits runs when realtime item availability changes, when this
                    // condition's ID setting changes, and once right away so the page opens with
                    // the current unit and range.
                    realtimeDataHandler.ItemAvailabilityUpdateEvent += UpdateUnits;
                    settingsHandler["GPO " + gpoNr + " In " + condCH + " ID"].SettingChanged += UpdateUnits;
                    UpdateUnits.Invoke(this, EventArgs.Empty);
                }

                // Only conditions A, B and C are passed to AddGPOCondition, with group numbers 1
                // to 3; D and E are not.
                AddGPOCondition(formGen, gpoNr, "A", 1);
                AddGPOCondition(formGen, gpoNr, "B", 2);
                AddGPOCondition(formGen, gpoNr, "C", 3);

                formGen.AddGroupBox("Output configuration");

                // The option values are not sequential. Values 0 to 6 combine A to C, 10 is
                // set/reset, 21 and 22 use four conditions, 31 and 32 use five, and 102 to 105 are
                // custom expressions. The visibility handler maps these values to the number of
                // condition groups it shows.
                var FinalEvalCombo = new LinkedComboBox();
                FinalEvalCombo.AddOption("A", 0);
                FinalEvalCombo.AddOption("A or B", 1);
                FinalEvalCombo.AddOption("A and B", 2);
                FinalEvalCombo.AddOption("A or B or C", 3);
                FinalEvalCombo.AddOption("A and B and C", 4);
                FinalEvalCombo.AddOption("(A and B) or C", 5);
                FinalEvalCombo.AddOption("(A or B) and C", 6);
                FinalEvalCombo.AddOption("A = set, B = reset", 10);
                FinalEvalCombo.AddOption("A or B or C or D", 21);
                FinalEvalCombo.AddOption("A and B and C and D", 22);
                FinalEvalCombo.AddOption("A or B or C or D or E", 31);
                FinalEvalCombo.AddOption("A and B and C and D and E", 32);

                // The custom expression options exist only for outputs 1 to 5 and 11 to 15. The
                // same test guards the Expression box below, so the options and the box always
                // appear together.
                if ((gpoNr >= 1 && gpoNr <= 5) || (gpoNr >= 11 && gpoNr <= 14) || gpoNr == 15)
                {
                    FinalEvalCombo.AddOption("Custom Expression, 2 variables", 102);
                    FinalEvalCombo.AddOption("Custom Expression, 3 variables", 103);
                    FinalEvalCombo.AddOption("Custom Expression, 4 variables", 104);
                    FinalEvalCombo.AddOption("Custom Expression, 5 variables", 105);
                }

                FinalEvalCombo.Link(settingsHandler["GPO " + gpoNr + " Final Op"]);
                formGen.AddOneLineItem(FinalEvalCombo, "Output function");

                LinkedTextBox customExpressionTextBox = null;
                if ((gpoNr >= 1 && gpoNr <= 5) || (gpoNr >= 11 && gpoNr <= 14) || gpoNr == 15)
                {
                    customExpressionTextBox = new LinkedTextBox();
                    customExpressionTextBox.Link(settingsHandler["GPO " + gpoNr + " Expression"]);
                    // Group 2001 holds only this box, so the visibility handler can show it just
                    // for Final Op values 102 to 105.
                    formGen.AddOneLineItem(customExpressionTextBox, "Expression", "", 2001);
                }

                var OutputOnDelay = new LinkedNumericTextBox();
                OutputOnDelay.Link(settingsHandler["GPO " + gpoNr + " On Delay"]);
                formGen.AddOneLineItem(OutputOnDelay, "Turn on delay", "s");

                var OutputOffDelay = new LinkedNumericTextBox();
                OutputOffDelay.Link(settingsHandler["GPO " + gpoNr + " Off Delay"]);
                formGen.AddOneLineItem(OutputOffDelay, "Turn off delay", "s");

                var OutputInverted = new LinkedComboBox();
                OutputInverted.AddOption("Normal", 0);
                OutputInverted.AddOption("Inverted", 1);
                OutputInverted.Link(settingsHandler["GPO " + gpoNr + " Output Invert"]);
                formGen.AddOneLineItem(OutputInverted, "Output");

                var OutputBlink = new LinkedComboBox();
                OutputBlink.AddOption("No", 0);
                OutputBlink.AddOption("Slow flash when output active", 1);
                OutputBlink.AddOption("Fast flash when output active", 2);
                OutputBlink.AddOption("Slow flash when output inactive", 3);
                OutputBlink.AddOption("Fast flash when output inactive", 4);
                OutputBlink.Link(settingsHandler["GPO " + gpoNr + " Output Blink"]);
                formGen.AddOneLineItem(OutputBlink, "Output flash");

                // Outputs 1 to 10 get only the additional input group, outputs 23 to 28 get
                // neither group, and every other number gets both.
                bool hasVirtualInput = false;
                bool hasSecondVirutalInput = false;
                switch (gpoNr)
                {
                    case 1:
                    case 2:
                    case 3:
                    case 4:
                    case 5:
                    case 6:
                    case 7:
                    case 8:
                    case 9:
                    case 10:
                        hasVirtualInput = false;
                        hasSecondVirutalInput = true;
                        break;
                    case 23:
                    case 24:
                    case 25:
                    case 26:
                    case 27:
                    case 28:
                        hasVirtualInput = false;
                        hasSecondVirutalInput = false;
                        break;
                    default:
                        hasVirtualInput = true;
                        hasSecondVirutalInput = true;
                        break;
                }

                if (hasVirtualInput)
                {
                    formGen.AddGroupBox("Input to control");
                    var VDIN = new LinkedComboBox();
                    AddDINOptions(VDIN, DinType.Virtual);
                    VDIN.Link(settingsHandler["GPO " + gpoNr + " VDIN Func"]);
                    formGen.AddOneLineItem(VDIN, "Input function");
                    AddDIN_CreateHelpButtons(VDIN, SettingsPage, formGen, 1111);
                }

                if (hasSecondVirutalInput)
                {
                    formGen.AddGroupBox("Additional input to control");
                    var VDIN2 = new LinkedComboBox();
                    AddDINOptions(VDIN2, DinType.Virtual);
                    VDIN2.Link(settingsHandler["GPO " + gpoNr + " VDIN Func 2"]);
                    formGen.AddOneLineItem(VDIN2, "Input function");
                    AddDIN_CreateHelpButtons(VDIN2, SettingsPage, formGen, 1111);
                }

                // Hides every condition group, the hysteresis groups and the expression box, shows
                // back only what the final operation uses, and then lays the form out again. It
                // does nothing while loading; the LoadingCompleted subscription below runs it once
                // loading ends.
                EventHandler UpdateOptionsVisibility = delegate (object sender, EventArgs e)
                {
                    if (settingsHandler.IsLoading)
                    {
                        return;
                    }

                    formGen.HideItemGroup(1);
                    formGen.HideItemGroup(2);
                    formGen.HideItemGroup(3);
                    formGen.HideItemGroup(4);
                    formGen.HideItemGroup(5);

                    formGen.HideItemGroup(10001);
                    formGen.HideItemGroup(10002);
                    formGen.HideItemGroup(10003);

                    // Final Op value 0 shows 1 condition; 1, 2, 10 and 102 show 2; 21, 22 and 104
                    // show 4; 31, 32 and 105 show 5. Any other value, such as 3 to 6 or 103, shows
                    // 3.
                    int customConditionExprCount = 0;
                    if (FinalEvalCombo.Setting.ValueIntNoScaleNativeUnit == 0)
                    {
                        customConditionExprCount = 1;
                    }
                    else if (FinalEvalCombo.Setting.ValueIntNoScaleNativeUnit == 1 || FinalEvalCombo.Setting.ValueIntNoScaleNativeUnit == 2 || FinalEvalCombo.Setting.ValueIntNoScaleNativeUnit == 10 || FinalEvalCombo.Setting.ValueIntNoScaleNativeUnit == 102)
                    {
                        customConditionExprCount = 2;
                    }
                    else if (FinalEvalCombo.Setting.ValueIntNoScaleNativeUnit == 21 || FinalEvalCombo.Setting.ValueIntNoScaleNativeUnit == 22 || FinalEvalCombo.Setting.ValueIntNoScaleNativeUnit == 104)
                    {
                        customConditionExprCount = 4;
                    }
                    else if (FinalEvalCombo.Setting.ValueIntNoScaleNativeUnit == 31 || FinalEvalCombo.Setting.ValueIntNoScaleNativeUnit == 32 || FinalEvalCombo.Setting.ValueIntNoScaleNativeUnit == 105)
                    {
                        customConditionExprCount = 5;
                    }
                    else
                    {
                        customConditionExprCount = 3;
                    }

                    formGen.HideItemGroup(2001);
                    if (FinalEvalCombo.Setting.ValueIntNoScaleNativeUnit == 102 || FinalEvalCombo.Setting.ValueIntNoScaleNativeUnit == 103
                        || FinalEvalCombo.Setting.ValueIntNoScaleNativeUnit == 104 || FinalEvalCombo.Setting.ValueIntNoScaleNativeUnit == 105)
                    {
                        formGen.ShowItemGroup(2001);
                    }

                    // Each shown condition's group becomes visible, and its hysteresis group
                    // cnrCtrlIndex + 10001 is shown only for operator values 6, 7, 14 or 15. For
                    // example, Final Op 2 with B's operator at 7 shows groups 1, 2 and 10002.
                    for (int cnrCtrlIndex = 0; cnrCtrlIndex < customConditionExprCount; cnrCtrlIndex++)
                    {
                        formGen.ShowItemGroup(cnrCtrlIndex + 1);

                        if (operationComboBoxesList[cnrCtrlIndex].Setting.ValueIntNoScaleNativeUnit == 6 || operationComboBoxesList[cnrCtrlIndex].Setting.ValueIntNoScaleNativeUnit == 7 ||
                            operationComboBoxesList[cnrCtrlIndex].Setting.ValueIntNoScaleNativeUnit == 14 || operationComboBoxesList[cnrCtrlIndex].Setting.ValueIntNoScaleNativeUnit == 15)
                            formGen.ShowItemGroup(cnrCtrlIndex + 10000 + 1);

                        // Only condition A has a second variable selector. An operator value of 8
                        // or more puts the selector where the compare box was, and smaller values
                        // put the compare box back.
                        if (cnrCtrlIndex == 0)
                        {
                            if (operationComboBoxesList[cnrCtrlIndex].Setting.ValueIntNoScaleNativeUnit >= 8)
                            {
                                onelineCtrlsList[cnrCtrlIndex].ReplaceExtraControl(compareValueEditList[cnrCtrlIndex], rtSelectCtrlSecondVarsList[cnrCtrlIndex]);
                            }
                            else
                            {
                                onelineCtrlsList[cnrCtrlIndex].ReplaceExtraControl(rtSelectCtrlSecondVarsList[cnrCtrlIndex], compareValueEditList[cnrCtrlIndex]);
                            }
                        }
                    }

                    // Re-lays out the form after the show and hide calls so the visible rows close
                    // up.
                    formGen.ArangeControls();
                };

                // The handler is re-run when the Final Op setting loads or its combo changes, when
                // any operator setting loads or its combo changes, and when loading completes. It
                // is called once now for the first layout.
                settingsHandler["GPO " + gpoNr + " Final Op"].SettingLoaded += UpdateOptionsVisibility;

                FinalEvalCombo.SelectedIndexChanged += UpdateOptionsVisibility;
                foreach (var val in operationComboBoxesList)
                {
                    val.Setting.SettingLoaded += UpdateOptionsVisibility;
                    val.SelectedIndexChanged += UpdateOptionsVisibility;
                }

                settingsHandler.LoadingCompleted += UpdateOptionsVisibility;
                UpdateOptionsVisibility.Invoke(this, EventArgs.Empty);
            };
        }

        /// <summary>
        /// Does nothing but show a message when the ECU is offline. If the "Log status" value is
        /// non-zero, the user chooses: OK turns "Logging Enable" off, sends the loaded event so the
        /// GUI shows the change, and sets restartLogAfterDownloadDlg; Cancel leaves without
        /// requesting log data.
        /// </summary>
        void DoLogDownloadRequest()
        {
            if (ecuComOnline)
            {
                if (realtimeDataHandler["Log status"].Value != 0)
                {
                    DialogResult dlgResult = MessageBox.Show("The ECU is currently logging.\nThe logging will be disabled during the download.", "Logging active", MessageBoxButtons.OKCancel, MessageBoxIcon.Question);
                    if (dlgResult == DialogResult.OK)
                    {
                        settingsHandler["Logging Enable"].ValueIntNoScaleNativeUnit = 0;
                        settingsHandler["Logging Enable"].SendLoadedEvent();
                        restartLogAfterDownloadDlg = true;
                    }
                    else
                    {
                        return;
                    }
                }

                // restartLogAfterDownloadDlg is a field and is not cleared here, so it may still
                // be true from an earlier request even when no dialog was shown; the delayed path
                // is taken then too.
                if (restartLogAfterDownloadDlg)
                {
                    // Slight delay required before starting the data. When starting the data to fast, the data will be cleared again when the settings are updated to the ecu
                    Timer delayTimer = new Timer();
                    // A one-shot Windows Forms timer: its Tick runs on the UI thread after 500 ms,
                    // sets requestLogDataInfo and disables itself, so the request is raised once.
                    delayTimer.Tick += delegate (object a, EventArgs b)
                    {
                        requestLogDataInfo = true;
                        delayTimer.Enabled = false;
                    };
                    delayTimer.Interval = 500;
                    delayTimer.Enabled = true;
                } else
                {
                    // Logging was not stopped, so requestLogDataInfo is set immediately with no
                    // delay.
                    requestLogDataInfo = true;
                }
            } 
            else
            {
                MessageBox.Show("The ECU is offline. Connect to the ECU to download logs.");
            }
        }

        /// <summary>
        /// Returns the display text for a channel's "LoggingV2 RateLimit CH" setting. The limit is
        /// compared with 1000 divided by the actual rate, using integer division. If
        /// GetActualLogRate returns 50, actualLogRate is 20, so a limit of 10 is treated as 0 and
        /// shows "Full", while a limit of 50 shows "Limit to 20Hz".
        /// </summary>
        private string GetLogRateText(int channel)
        {
            int rateLimitMS = settingsHandler["LoggingV2 RateLimit CH" + channel].ValueIntNoScaleNativeUnit;

            int actualLogRate = 1000 / ECULogHandler.GetActualLogRate(settingsHandler["Logging Frequency"].ValueIntNoScaleNativeUnit);
            if (actualLogRate >= rateLimitMS)
                rateLimitMS = 0; //Log rate is already slower than set rate limit in settings

            switch (rateLimitMS)
            {
                case 10:
                    return "Limit to 100Hz";
                case 20:
                    return "Limit to 50Hz";
                case 50:
                    return "Limit to 20Hz";
                case 100:
                    return "Limit to 10Hz";
                case 0:
                    return "Full";
            }

            // Any value outside 0, 10, 20, 50 and 100, such as 30, is written back to the setting
            // as 0 and shown as "Full", so reading the text can change the setting. A limit forced
            // to 0 by the comparison above returns at case 0 and leaves the setting as it is.
            settingsHandler["LoggingV2 RateLimit CH" + channel].ValueIntNoScaleNativeUnit = 0;
            return "Full";
        }
    }
}
