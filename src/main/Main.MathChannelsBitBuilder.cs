/*
 * Builds the settings pages for math channels, main-ECU bit builders and PDM bit builders, plus a
 * helper that names CAN output pages. Each page builder registers a SettingsPanelPage in the
 * settings tree right away but creates its controls only inside the page's CreatePageEvent
 * handler. Each control is linked to a settingsHandler entry whose key is built from a 1-based
 * channel number. A per-page change handler hides every dependent item group and then shows only
 * the groups the current selections call for. It ignores calls while settings are loading, catches
 * up on LoadingCompleted, and also runs once as soon as the controls exist.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Timers;
using CaltaVex;
using System.IO.Compression;

namespace main
{
    public partial class Main : Form
    {
        /// <summary>
        /// Adds one math channel page under treeNodeParent and wires its tree label to the
        /// channel's name setting; the form itself is created later, when the page's
        /// CreatePageEvent fires.
        /// </summary>
        private void AddSettingsPage_MathChannels(TreeNode treeNodeParent, int rocIndex)
        {
            // rocIndex is 0-based but setting keys and titles are 1-based, so rocIndex 0 reads and
            // writes keys such as "Math 1 TextName".
            int logicNumber = rocIndex + 1;
            SettingsPanelPage SettingsPage = new SettingsPanelPage("Math channel " + logicNumber, this, "settings-advanced-math_channels", 162);
            TreeNode thisNode = AddSettingsPage(SettingsPage, treeNodeParent);
            // This subscription is made at registration, outside CreatePageEvent, so the tree
            // label follows the name setting even if the page is never opened.
            settingsHandler["Math " + logicNumber + " TextName"].SettingChanged += (s, e) =>
            {
                string strName = "Math channel " + logicNumber;
                // An empty name leaves the plain title; for channel 3 named "Boost" the label
                // becomes "Math channel 3 (Boost)".
                if (settingsHandler["Math " + logicNumber + " TextName"].ValueString != "")
                    strName += " (" + settingsHandler["Math " + logicNumber + " TextName"].ValueString + ")";
                // The label is stored in the node's Tag first, then copied to the page name, and
                // only then is UpdateTreeNodeName called with the node.
                thisNode.Tag = strName;
                SettingsPage.Name = thisNode.Tag as string;
                UpdateTreeNodeName(thisNode);
            };
            SettingsPage.CreatePageEvent += delegate
            {
                // A new generator is made each time the page is created, and the change handler
                // below captures this instance, so it always acts on the controls of the page it
                // was built with.
                AutoFormGenerator formGen = new AutoFormGenerator(SettingsPage);
                formGen.AddGroupBox("Math channel " + logicNumber);
                LinkedTextBox ctrlMathChannelX_TextName = new LinkedTextBox(); ctrlMathChannelX_TextName.Link(settingsHandler["Math " + logicNumber + " TextName"]);
                formGen.AddOneLineItem(ctrlMathChannelX_TextName, "Name", "");
                LinkedTextBox ctrlMathChannelX_TextUnit = new LinkedTextBox(); ctrlMathChannelX_TextUnit.Link(settingsHandler["Math " + logicNumber + " TextUnit"]);
                formGen.AddOneLineItem(ctrlMathChannelX_TextUnit, "Unit", "");
                FenleLin.ECUGuiCtrl.LinkedComboBox ctrlMathChannelX_Scale = new FenleLin.ECUGuiCtrl.LinkedComboBox();
                AddScaleSettingsToComboBox(ctrlMathChannelX_Scale);
                ctrlMathChannelX_Scale.Link(settingsHandler["Math " + logicNumber + " Scale"]);
                formGen.AddOneLineItem(ctrlMathChannelX_Scale, "Resolution", "");
                LinkedNumericTextBox ctrlMathChannelX_Smoothing = new LinkedNumericTextBox(); ctrlMathChannelX_Smoothing.Link(settingsHandler["Math " + logicNumber + " Smoothing"]);
                formGen.AddOneLineItem(ctrlMathChannelX_Smoothing, "Smoothing Alpha", "%");
                // Option values are not in display order, and the Function setting stores the
                // value, not the list position: "A-B" stores 12 and "Not used" stores 255. The
                // change handler passes this stored value to getMathChannelTermCount to decide how
                // many term groups to show.
                FenleLin.ECUGuiCtrl.LinkedComboBox EnableCombo = new FenleLin.ECUGuiCtrl.LinkedComboBox(); EnableCombo.AddOption("Not used", 255); EnableCombo.AddOption("A+B", 0); EnableCombo.AddOption("A-B", 12); EnableCombo.AddOption("A+B+C", 1); EnableCombo.AddOption("A+B+C+D", 2); EnableCombo.AddOption("A+B+C+D+E", 3); EnableCombo.AddOption("(A*B)+C", 9); EnableCombo.AddOption("(A*B)/C", 4); EnableCombo.AddOption("(A-B)*C", 13); EnableCombo.AddOption("(A*B*C)/D", 5); EnableCombo.AddOption("(A*B)/(C*D)", 6); EnableCombo.AddOption("((A*B)/C)+D", 10); EnableCombo.AddOption("(A*B+C)/D+E", 7); EnableCombo.AddOption("(A+B)/(C*D)+E", 8); EnableCombo.AddOption("((A*B)/(C*D))*E", 11); EnableCombo.Link(settingsHandler["Math " + logicNumber + " Function"]);
                formGen.AddOneLineItem(EnableCombo, "Function", "");
                formGen.AddGroupBox("Term A");
                // The last AddOneLineItem argument is the item group that the change handler shows
                // and hides: 100 to 104 are the term type rows for A to E, 200 to 204 the constant
                // boxes and 300 to 304 the variable selectors. Rows added without a group id are
                // never touched by the handler.
                FenleLin.ECUGuiCtrl.LinkedComboBox ctrlMathChannelX_TermATypeCombo = new FenleLin.ECUGuiCtrl.LinkedComboBox(); ctrlMathChannelX_TermATypeCombo.AddOption("Constant", 0); ctrlMathChannelX_TermATypeCombo.AddOption("Variable", 1); ctrlMathChannelX_TermATypeCombo.Link(settingsHandler["Math " + logicNumber + " VarType 1"]);
                formGen.AddOneLineItem(ctrlMathChannelX_TermATypeCombo, "Term Type", "", 100);
                // Each variable selector is given realtimeDataHandler before it is linked to its
                // "Var n" setting.
                FenleLin.ECUGuiCtrl.LinkedRTSelectControl ctrlMathChannelX_Term_Var1 = new FenleLin.ECUGuiCtrl.LinkedRTSelectControl(realtimeDataHandler); ctrlMathChannelX_Term_Var1.Link(settingsHandler["Math " + logicNumber + " Var 1"]);
                formGen.AddOneLineItem(ctrlMathChannelX_Term_Var1, "Variable A", "", 300);
                LinkedNumericTextBox ctrlMathChannelX_Term_Const1 = new LinkedNumericTextBox(); ctrlMathChannelX_Term_Const1.Link(settingsHandler["Math " + logicNumber + " Const 1"]);
                formGen.AddOneLineItem(ctrlMathChannelX_Term_Const1, "Constant A", "", 200);
                formGen.AddGroupBox("Term B");
                FenleLin.ECUGuiCtrl.LinkedComboBox ctrlMathChannelX_TermBTypeCombo = new FenleLin.ECUGuiCtrl.LinkedComboBox(); ctrlMathChannelX_TermBTypeCombo.AddOption("Constant", 0); ctrlMathChannelX_TermBTypeCombo.AddOption("Variable", 1); ctrlMathChannelX_TermBTypeCombo.Link(settingsHandler["Math " + logicNumber + " VarType 2"]);
                formGen.AddOneLineItem(ctrlMathChannelX_TermBTypeCombo, "Term Type", "", 101);
                FenleLin.ECUGuiCtrl.LinkedRTSelectControl ctrlMathChannelX_Term_Var2 = new FenleLin.ECUGuiCtrl.LinkedRTSelectControl(realtimeDataHandler); ctrlMathChannelX_Term_Var2.Link(settingsHandler["Math " + logicNumber + " Var 2"]);
                formGen.AddOneLineItem(ctrlMathChannelX_Term_Var2, "Variable B", "", 301);
                LinkedNumericTextBox ctrlMathChannelX_Term_Const2 = new LinkedNumericTextBox(); ctrlMathChannelX_Term_Const2.Link(settingsHandler["Math " + logicNumber + " Const 2"]);
                formGen.AddOneLineItem(ctrlMathChannelX_Term_Const2, "Constant B", "", 201);
                formGen.AddGroupBox("Term C");
                FenleLin.ECUGuiCtrl.LinkedComboBox ctrlMathChannelX_TermCTypeCombo = new FenleLin.ECUGuiCtrl.LinkedComboBox(); ctrlMathChannelX_TermCTypeCombo.AddOption("Constant", 0); ctrlMathChannelX_TermCTypeCombo.AddOption("Variable", 1); ctrlMathChannelX_TermCTypeCombo.Link(settingsHandler["Math " + logicNumber + " VarType 3"]);
                formGen.AddOneLineItem(ctrlMathChannelX_TermCTypeCombo, "Term Type", "", 102);
                FenleLin.ECUGuiCtrl.LinkedRTSelectControl ctrlMathChannelX_Term_Var3 = new FenleLin.ECUGuiCtrl.LinkedRTSelectControl(realtimeDataHandler); ctrlMathChannelX_Term_Var3.Link(settingsHandler["Math " + logicNumber + " Var 3"]);
                formGen.AddOneLineItem(ctrlMathChannelX_Term_Var3, "Variable C", "", 302);
                LinkedNumericTextBox ctrlMathChannelX_Term_Const3 = new LinkedNumericTextBox(); ctrlMathChannelX_Term_Const3.Link(settingsHandler["Math " + logicNumber + " Const 3"]);
                formGen.AddOneLineItem(ctrlMathChannelX_Term_Const3, "Constant C", "", 202);
                formGen.AddGroupBox("Term D");
                FenleLin.ECUGuiCtrl.LinkedComboBox ctrlMathChannelX_TermDTypeCombo = new FenleLin.ECUGuiCtrl.LinkedComboBox(); ctrlMathChannelX_TermDTypeCombo.AddOption("Constant", 0); ctrlMathChannelX_TermDTypeCombo.AddOption("Variable", 1); ctrlMathChannelX_TermDTypeCombo.Link(settingsHandler["Math " + logicNumber + " VarType 4"]);
                formGen.AddOneLineItem(ctrlMathChannelX_TermDTypeCombo, "Term Type", "", 103);
                FenleLin.ECUGuiCtrl.LinkedRTSelectControl ctrlMathChannelX_Term_Var4 = new FenleLin.ECUGuiCtrl.LinkedRTSelectControl(realtimeDataHandler); ctrlMathChannelX_Term_Var4.Link(settingsHandler["Math " + logicNumber + " Var 4"]);
                formGen.AddOneLineItem(ctrlMathChannelX_Term_Var4, "Variable D", "", 303);
                LinkedNumericTextBox ctrlMathChannelX_Term_Const4 = new LinkedNumericTextBox(); ctrlMathChannelX_Term_Const4.Link(settingsHandler["Math " + logicNumber + " Const 4"]);
                formGen.AddOneLineItem(ctrlMathChannelX_Term_Const4, "Constant D", "", 203);
                formGen.AddGroupBox("Term E");
                FenleLin.ECUGuiCtrl.LinkedComboBox ctrlMathChannelX_TermETypeCombo = new FenleLin.ECUGuiCtrl.LinkedComboBox(); ctrlMathChannelX_TermETypeCombo.AddOption("Constant", 0); ctrlMathChannelX_TermETypeCombo.AddOption("Variable", 1); ctrlMathChannelX_TermETypeCombo.Link(settingsHandler["Math " + logicNumber + " VarType 5"]);
                formGen.AddOneLineItem(ctrlMathChannelX_TermETypeCombo, "Term Type", "", 104);
                FenleLin.ECUGuiCtrl.LinkedRTSelectControl ctrlMathChannelX_Term_Var5 = new FenleLin.ECUGuiCtrl.LinkedRTSelectControl(realtimeDataHandler); ctrlMathChannelX_Term_Var5.Link(settingsHandler["Math " + logicNumber + " Var 5"]);
                formGen.AddOneLineItem(ctrlMathChannelX_Term_Var5, "Variable E", "", 304);
                LinkedNumericTextBox ctrlMathChannelX_Term_Const5 = new LinkedNumericTextBox(); ctrlMathChannelX_Term_Const5.Link(settingsHandler["Math " + logicNumber + " Const 5"]);
                formGen.AddOneLineItem(ctrlMathChannelX_Term_Const5, "Constant E", "", 204);
                // The handler recomputes visibility from scratch on every call: it hides all
                // dependent groups first, then shows the ones that apply. The result therefore
                // depends only on the current settings, not on which control raised the event.
                EventHandler ctrlMathChannelX_ChangedHandler = delegate (Object sender, EventArgs e)
                {
                    // While settings are loading, individual SettingLoaded events would act on
                    // half-loaded values, so they are skipped. The LoadingCompleted subscription
                    // below runs the handler once loading has finished.
                    if (settingsHandler.IsLoading)
                        return;
                    //Hide dependent options
                    formGen.HideItemGroup(102);
                    formGen.HideItemGroup(103);
                    formGen.HideItemGroup(104);

                    formGen.HideItemGroup(200);
                    formGen.HideItemGroup(201);
                    formGen.HideItemGroup(202);
                    formGen.HideItemGroup(203);
                    formGen.HideItemGroup(204);

                    formGen.HideItemGroup(300);
                    formGen.HideItemGroup(301);
                    formGen.HideItemGroup(302);
                    formGen.HideItemGroup(303);
                    formGen.HideItemGroup(304);

                    //Check what options to set visible
                    if (ctrlMathChannelX_TermATypeCombo.Setting.ValueIntNoScaleNativeUnit == 0)
                        formGen.ShowItemGroup(200); else formGen.ShowItemGroup(300);
                    // Term B follows the same constant/variable rule, using groups 201 and 301.
                    if (ctrlMathChannelX_TermBTypeCombo.Setting.ValueIntNoScaleNativeUnit == 0)
                        formGen.ShowItemGroup(201); else formGen.ShowItemGroup(301);
                    // Term C is shown for a term count of 3, 4 or 5, term D for 4 or 5, and term E
                    // only for 5. For example, a count of 4 shows C and D but leaves E hidden, and
                    // any other count, such as 2, leaves C to E hidden.
                    if (getMathChannelTermCount(EnableCombo.Setting.ValueIntNoScaleNativeUnit) == 3 ||
                        getMathChannelTermCount(EnableCombo.Setting.ValueIntNoScaleNativeUnit) == 4 ||
                        getMathChannelTermCount(EnableCombo.Setting.ValueIntNoScaleNativeUnit) == 5)
                    {
                        // The C type row (102) is shown first; then its constant or variable
                        // control is picked from the C type setting, the same way as for A.
                        formGen.ShowItemGroup(102);
                        if (ctrlMathChannelX_TermCTypeCombo.Setting.ValueIntNoScaleNativeUnit == 0)
                            formGen.ShowItemGroup(202); else formGen.ShowItemGroup(302);
                    }
                    if (getMathChannelTermCount(EnableCombo.Setting.ValueIntNoScaleNativeUnit) == 4 ||
                        getMathChannelTermCount(EnableCombo.Setting.ValueIntNoScaleNativeUnit) == 5)
                    {
                        // D's type row (103) is shown only when at least four terms are used; its
                        // constant box (203) or variable selector (303) is chosen by the D type
                        // setting.
                        formGen.ShowItemGroup(103);
                        if (ctrlMathChannelX_TermDTypeCombo.Setting.ValueIntNoScaleNativeUnit == 0)
                            formGen.ShowItemGroup(203); else formGen.ShowItemGroup(303);
                    }
                    if (getMathChannelTermCount(EnableCombo.Setting.ValueIntNoScaleNativeUnit) == 5)
                    {
                        // E's type row (104) and its constant or variable control appear only for
                        // five-term functions.
                        formGen.ShowItemGroup(104);
                        if (ctrlMathChannelX_TermETypeCombo.Setting.ValueIntNoScaleNativeUnit == 0)
                            formGen.ShowItemGroup(204); else formGen.ShowItemGroup(304);
                    }
                    // Layout is rebuilt after the visibility changes so that hidden rows leave no
                    // gaps.
                    formGen.ArangeControls();
                };
                // Each combo triggers the handler both when its setting is loaded and when the
                // user changes the selection, so visibility tracks values from either source.
                EnableCombo.Setting.SettingLoaded += ctrlMathChannelX_ChangedHandler; EnableCombo.SelectedIndexChanged += ctrlMathChannelX_ChangedHandler;
                ctrlMathChannelX_TermATypeCombo.Setting.SettingLoaded += ctrlMathChannelX_ChangedHandler; ctrlMathChannelX_TermATypeCombo.SelectedIndexChanged += ctrlMathChannelX_ChangedHandler;
                ctrlMathChannelX_TermBTypeCombo.Setting.SettingLoaded += ctrlMathChannelX_ChangedHandler; ctrlMathChannelX_TermBTypeCombo.SelectedIndexChanged += ctrlMathChannelX_ChangedHandler;
                ctrlMathChannelX_TermCTypeCombo.Setting.SettingLoaded += ctrlMathChannelX_ChangedHandler; ctrlMathChannelX_TermCTypeCombo.SelectedIndexChanged += ctrlMathChannelX_ChangedHandler;
                ctrlMathChannelX_TermDTypeCombo.Setting.SettingLoaded += ctrlMathChannelX_ChangedHandler; ctrlMathChannelX_TermDTypeCombo.SelectedIndexChanged += ctrlMathChannelX_ChangedHandler;
                ctrlMathChannelX_TermETypeCombo.Setting.SettingLoaded += ctrlMathChannelX_ChangedHandler; ctrlMathChannelX_TermETypeCombo.SelectedIndexChanged += ctrlMathChannelX_ChangedHandler;
                // Runs the handler once after a full settings load, when the IsLoading guard no
                // longer blocks it.
                settingsHandler.LoadingCompleted += ctrlMathChannelX_ChangedHandler;
                // The handler is invoked right away so the freshly built page opens with the right
                // rows hidden.
                ctrlMathChannelX_ChangedHandler?.Invoke(this, EventArgs.Empty);
            };
        }

        /// <summary>
        /// Adds one bit builder page whose eight bits are each set to a fixed 0, a fixed 1 or a
        /// user condition, with keys prefixed "BitBuild n".
        /// </summary>
        private void AddSettingsPage_BitBuilder(TreeNode treeNodeParent, int rocIndex)
        {
            // As with math channels, rocIndex 0 maps to logic number 1, for example "BitBuild 1
            // Enable".
            int logicNumber = rocIndex + 1;
            SettingsPanelPage SettingsPage = new SettingsPanelPage("Bit Builder " + logicNumber, this, "settings-advanced-bit_builder_channels", 162);
            TreeNode thisNode = AddSettingsPage(SettingsPage, treeNodeParent);
            SettingsPage.CreatePageEvent += delegate
            {
                AutoFormGenerator formGen = new AutoFormGenerator(SettingsPage);
                formGen.AddGroupBox("Bit Builder " + logicNumber);
                FenleLin.ECUGuiCtrl.LinkedComboBox ctrlBitBuilderX_Enable = new FenleLin.ECUGuiCtrl.LinkedComboBox(); ctrlBitBuilderX_Enable.AddOption("Disabled", 0); ctrlBitBuilderX_Enable.AddOption("Enabled", 1); ctrlBitBuilderX_Enable.Link(settingsHandler["BitBuild " + logicNumber + " Enable"]);
                formGen.AddOneLineItem(ctrlBitBuilderX_Enable, "Enable", "");

                // The bit state combos are collected here so the change handler can read each
                // bit's state by index.
                List<FenleLin.ECUGuiCtrl.LinkedComboBox> EnableComboBoxes = new List<FenleLin.ECUGuiCtrl.LinkedComboBox>();
                // For bit i, the state row uses group i*10+10 and its condition controls use group
                // i*10+11; bit 3, for example, uses groups 40 and 41. The groups never overlap
                // because each bit takes its own block of ten.
                for (int i = 0; i < 8; i++)
                {
                    formGen.AddGroupBox("Bit " + i);
                    // State value 2, "User condition", is the only value for which the handler
                    // shows this bit's condition group.
                    FenleLin.ECUGuiCtrl.LinkedComboBox ctrlBitBuilderX_BitXState = new FenleLin.ECUGuiCtrl.LinkedComboBox(); ctrlBitBuilderX_BitXState.AddOption("Always 0", 0); ctrlBitBuilderX_BitXState.AddOption("Always 1", 1); ctrlBitBuilderX_BitXState.AddOption("User condition", 2); ctrlBitBuilderX_BitXState.Link(settingsHandler["BitBuild " + logicNumber + " Bit " + i + " Enable"]);
                    formGen.AddOneLineItem(ctrlBitBuilderX_BitXState, "Bit state", "", (i * 10) + 10);
                    EnableComboBoxes.Add(ctrlBitBuilderX_BitXState);

                    // AddGPPWMGPOCondition adds the condition controls under the key prefix
                    // "BitBuild n Bit i" in group i*10+11, so the handler can hide or show them as
                    // one group.
                    AddGPPWMGPOCondition(formGen, "Bit Activation", "BitBuild " + logicNumber + " Bit " + i, (i * 10) + 11, false, false);
                }

                // Visibility is recomputed for every bit on each call: the master Enable value
                // gates all rows, and each bit's own state value gates its condition group.
                EventHandler ctrlBitBuilderX_ChangedHandler = delegate (Object sender, EventArgs e)
                {
                    // Skipped during loading for the same reason as the math channel handler;
                    // LoadingCompleted triggers a full pass afterwards.
                    if (settingsHandler.IsLoading)
                        return;
                    //Hide dependent options
                    for (int i = 0; i < EnableComboBoxes.Count; i++)
                    {
                        formGen.HideItemGroup((i * 10) + 10);
                        formGen.HideItemGroup((i * 10) + 11);

                        // A master Enable of 0 leaves both groups hidden for every bit. Any
                        // nonzero value shows the bit's state row, and shows its condition
                        // controls only when that bit is set to "User condition".
                        if (ctrlBitBuilderX_Enable.Setting.ValueIntNoScaleNativeUnit != 0)
                        {
                            formGen.ShowItemGroup((i * 10) + 10);

                            if(EnableComboBoxes[i].Setting.ValueIntNoScaleNativeUnit == 2)
                            {
                                formGen.ShowItemGroup((i * 10) + 11);
                            }
                        }
                    }
                    formGen.ArangeControls();
                };
                // The master combo and each of the eight bit combos are wired to the same handler,
                // on both setting load and user selection.
                ctrlBitBuilderX_Enable.Setting.SettingLoaded += ctrlBitBuilderX_ChangedHandler; ctrlBitBuilderX_Enable.SelectedIndexChanged += ctrlBitBuilderX_ChangedHandler;
                foreach (FenleLin.ECUGuiCtrl.LinkedComboBox linkedComboBox in EnableComboBoxes)
                {
                    linkedComboBox.Setting.SettingLoaded += ctrlBitBuilderX_ChangedHandler; linkedComboBox.SelectedIndexChanged += ctrlBitBuilderX_ChangedHandler;
                }

                // Runs the handler after a complete settings load, followed by an immediate call
                // so the new page starts with the right visibility.
                settingsHandler.LoadingCompleted += ctrlBitBuilderX_ChangedHandler;
                ctrlBitBuilderX_ChangedHandler?.Invoke(this, EventArgs.Empty);
            };
        }

        /// <summary>
        /// Builds the same eight-bit page as AddSettingsPage_BitBuilder, except that every key is
        /// prefixed "PDM1 BitBuild n" and the condition helper receives true as its fourth
        /// argument.
        /// </summary>
        private void AddSettingsPage_PDMBitBuilder(TreeNode treeNodeParent, int rocIndex)
        { 
            int logicNumber = rocIndex + 1;
            // The page title says "PDM Bit Builder n", while the group box inside it is titled
            // "Bit Builder n". The page shares its help key string with the main bit builder page.
            SettingsPanelPage SettingsPage = new SettingsPanelPage("PDM Bit Builder " + logicNumber, this, "settings-advanced-bit_builder_channels", 162);
            TreeNode thisNode = AddSettingsPage(SettingsPage, treeNodeParent);
            SettingsPage.CreatePageEvent += delegate
            {
                AutoFormGenerator formGen = new AutoFormGenerator(SettingsPage);
                formGen.AddGroupBox("Bit Builder " + logicNumber);
                FenleLin.ECUGuiCtrl.LinkedComboBox ctrlBitBuilderX_Enable = new FenleLin.ECUGuiCtrl.LinkedComboBox(); ctrlBitBuilderX_Enable.AddOption("Disabled", 0); ctrlBitBuilderX_Enable.AddOption("Enabled", 1); ctrlBitBuilderX_Enable.Link(settingsHandler["PDM1 BitBuild " + logicNumber + " Enable"]);
                formGen.AddOneLineItem(ctrlBitBuilderX_Enable, "Enable", "");

                List<FenleLin.ECUGuiCtrl.LinkedComboBox> EnableComboBoxes = new List<FenleLin.ECUGuiCtrl.LinkedComboBox>();
                // Same group scheme as the main bit builder: bit i uses group i*10+10 for its
                // state row and i*10+11 for its condition.
                for (int i = 0; i < 8; i++)
                {
                    formGen.AddGroupBox("Bit " + i);
                    FenleLin.ECUGuiCtrl.LinkedComboBox ctrlBitBuilderX_BitXState = new FenleLin.ECUGuiCtrl.LinkedComboBox(); ctrlBitBuilderX_BitXState.AddOption("Always 0", 0); ctrlBitBuilderX_BitXState.AddOption("Always 1", 1); ctrlBitBuilderX_BitXState.AddOption("User condition", 2); ctrlBitBuilderX_BitXState.Link(settingsHandler["PDM1 BitBuild " + logicNumber + " Bit " + i + " Enable"]);
                    formGen.AddOneLineItem(ctrlBitBuilderX_BitXState, "Bit state", "", (i * 10) + 10);
                    EnableComboBoxes.Add(ctrlBitBuilderX_BitXState);

                    // This call differs from the main bit builder's only in the fourth argument,
                    // true here, which AddGPPWMGPOCondition receives together with the "PDM1
                    // BitBuild n Bit i" key prefix.
                    AddGPPWMGPOCondition(formGen, "Bit Activation", "PDM1 BitBuild " + logicNumber + " Bit " + i, (i * 10) + 11, true, false);
                }

                // Same hide-then-show logic as the main bit builder handler: master Enable gates
                // all bit rows, and state 2 gates each bit's condition group.
                EventHandler ctrlBitBuilderX_ChangedHandler = delegate (Object sender, EventArgs e)
                {
                    if (settingsHandler.IsLoading)
                        return;
                    //Hide dependent options
                    for (int i = 0; i < EnableComboBoxes.Count; i++)
                    {
                        formGen.HideItemGroup((i * 10) + 10);
                        formGen.HideItemGroup((i * 10) + 11);

                        if (ctrlBitBuilderX_Enable.Setting.ValueIntNoScaleNativeUnit != 0)
                        {
                            formGen.ShowItemGroup((i * 10) + 10);

                            if(EnableComboBoxes[i].Setting.ValueIntNoScaleNativeUnit == 2)
                            {
                                formGen.ShowItemGroup((i * 10) + 11);
                            }
                        }
                    }
                    formGen.ArangeControls();
                };
                ctrlBitBuilderX_Enable.Setting.SettingLoaded += ctrlBitBuilderX_ChangedHandler; ctrlBitBuilderX_Enable.SelectedIndexChanged += ctrlBitBuilderX_ChangedHandler;
                foreach (FenleLin.ECUGuiCtrl.LinkedComboBox linkedComboBox in EnableComboBoxes)
                {
                    linkedComboBox.Setting.SettingLoaded += ctrlBitBuilderX_ChangedHandler; linkedComboBox.SelectedIndexChanged += ctrlBitBuilderX_ChangedHandler;
                }

                // As on the other pages, the handler runs after settings loading completes and
                // once immediately on page creation.
                settingsHandler.LoadingCompleted += ctrlBitBuilderX_ChangedHandler;
                ctrlBitBuilderX_ChangedHandler?.Invoke(this, EventArgs.Empty);
            };
        }

        /// <summary>
        /// Returns the display name of CAN output page chNr for the given controller. PDM pages get
        /// a "PDM" prefix, and only main ECU pages can carry the user's text name.
        /// </summary>
        string GetUserCANOutPageName(int chNr, FenleLin.ECUCom.ECUSetting.ControllerId ecuIndex)
        {
            string name = "";
            // Pdm1 gets "PDM CAN Output n"; every other controller id, including the main ECU,
            // starts from "CAN Output n".
            if (ecuIndex == FenleLin.ECUCom.ECUSetting.ControllerId.Pdm1)
                name = "PDM CAN Output " + chNr;
            else
                name = "CAN Output " + chNr;

            // The text name is read only for MAINECU, so PDM pages and any other controller id
            // keep the bare name. For example, channel 2 with text name "Dash" gives "CAN Output 2
            // (Dash)", and an empty text name gives "CAN Output 2".
            if (ecuIndex == FenleLin.ECUCom.ECUSetting.ControllerId.MAINECU)//Only set textname for main ECU
            {
                if (settingsHandler["CanOut Textname " + chNr].ValueString != "")
                {
                    name += " (" + settingsHandler["CanOut Textname " + chNr].ValueString + ")";
                }
            }
            return name;
        }
    }
}
