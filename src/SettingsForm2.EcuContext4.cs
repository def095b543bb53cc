/*
 * Builds several settings pages and keeps their layouts in step with setting values. Each small
 * nested class holds the state that one event handler needs: a layout, the combo boxes it reads
 * and a reference back to the form or owner. The BuildPage methods create a SettingsLayout over a
 * DataPanel and add groups, rows and tables bound to settings looked up by key in the form's
 * SettingsHandler. Most of them then subscribe one shared handler to selection commits and
 * setting-loaded events, and invoke it once so the starting state is applied at once. The
 * visibility handlers return early while settings are loading, then hide or show numbered groups
 * and call Relayout, and the button handlers queue a controller command only while polling is
 * active.
 */
using System;
using System.Windows.Forms;
using FenleLin.ECUCom.ECUSetting;

public sealed partial class SettingsForm2 : System.Windows.Forms.Form {
    private sealed partial class ItemContext2 {
        /// <summary>
        /// Builds the page for one item, chosen by ItemIndex. The ChannelUpdateHandler instance
        /// keeps the layout and the six gate combo boxes as fields, so that its OnApplyRules
        /// handler, wired at the end, can still reach them after this method returns.
        /// </summary>
        internal void BuildPage(object sender, System.EventArgs e) {
            ChannelUpdateHandler rules = new ChannelUpdateHandler();
            // Every per-item setting key below is this prefix plus a fixed suffix. For example,
            // ItemIndex 2 puts "2" on the end of the looked-up string, so the same page code binds
            // to a different set of settings for each item. The map tables in the ItemIndex branch
            // further down do not use this prefix.
            string keyPrefix = StringLookup.GetString(-765988542) + ItemIndex.ToString();
            // The layout draws into Source and is stored on rules rather than in a local, because
            // OnApplyRules is given the same layout later.
            rules.Layout = new SettingsLayout(Source);
            rules.Layout.AddGroup(StringLookup.GetString(-766404108), false, false);
            // Each gate combo box offers exactly two entries, added with the integers 0 and 1.
            rules.FirstGatePanel = new SettingComboBox2();
            rules.FirstGatePanel.AddItem(StringLookup.GetString(-766160180), 0, (ParameterSlot)null);
            rules.FirstGatePanel.AddItem(StringLookup.GetString(-766299448), 1, (ParameterSlot)null);
            // The key built here must match the one on the SettingLoaded subscription near the end
            // of the method. If the two differ, loading this setting no longer re-runs the rules.
            rules.FirstGatePanel.BindSetting(Form.SettingsHandler[keyPrefix + StringLookup.GetString(-766299450)]);
            rules.Layout.AddOneLineControl(rules.FirstGatePanel, StringLookup.GetString(-766404108), string.Empty);
            EcuSettingInput firstInput = new EcuSettingInput();
            firstInput.Bind(Form.SettingsHandler[keyPrefix + StringLookup.GetString(-766404218)]);
            // CreateOneLineControl takes a trailing number that AddOneLineControl does not. Rows
            // on this page share the numbers 1, 2, 10, 11, 99, 199 and 299.
            rules.Layout.CreateOneLineControl(firstInput, StringLookup.GetString(-766278154), StringLookup.GetString(-766299934), 1);
            EcuSettingInput secondInput = new EcuSettingInput();
            secondInput.Bind(Form.SettingsHandler[keyPrefix + StringLookup.GetString(-766404203)]);
            rules.Layout.CreateOneLineControl(secondInput, StringLookup.GetString(-766319333), StringLookup.GetString(-766119699), 1);
            EcuSettingInput thirdInput = new EcuSettingInput();
            thirdInput.Bind(Form.SettingsHandler[keyPrefix + StringLookup.GetString(-766404188)]);
            rules.Layout.CreateOneLineControl(thirdInput, StringLookup.GetString(-766404169), StringLookup.GetString(-766119699), 1);
            EcuSettingInput fourthInput = new EcuSettingInput();
            fourthInput.Bind(Form.SettingsHandler[keyPrefix + StringLookup.GetString(-766271527)]);
            rules.Layout.CreateOneLineControl(fourthInput, StringLookup.GetString(-766314888), StringLookup.GetString(-766087857), 1);
            rules.Layout.AddGroup(StringLookup.GetString(-766404015), false, false);
            rules.SixthGatePanel = new SettingComboBox2();
            rules.SixthGatePanel.AddItem(StringLookup.GetString(-766160180), 0, (ParameterSlot)null);
            rules.SixthGatePanel.AddItem(StringLookup.GetString(-766299448), 1, (ParameterSlot)null);
            // The key suffix here is repeated on the SettingLoaded subscription for
            // SixthGatePanel, so both places must change together.
            rules.SixthGatePanel.BindSetting(Form.SettingsHandler[keyPrefix + StringLookup.GetString(-766403973)]);
            rules.Layout.AddOneLineControl(rules.SixthGatePanel, StringLookup.GetString(-766296264), string.Empty);
            EcuSettingInput fifthInput = new EcuSettingInput();
            fifthInput.Bind(Form.SettingsHandler[keyPrefix + StringLookup.GetString(-766404094)]);
            rules.Layout.CreateOneLineControl(fifthInput, StringLookup.GetString(-766404077), StringLookup.GetString(-766404040), 2);
            EcuSettingInput sixthInput = new EcuSettingInput();
            sixthInput.Bind(Form.SettingsHandler[keyPrefix + StringLookup.GetString(-766403846)]);
            rules.Layout.CreateOneLineControl(sixthInput, StringLookup.GetString(-766409081), StringLookup.GetString(-766087857), 2);
            // This button is created with Visible set to false. Its width is fixed at 140 and its
            // background is transparent.
            AutoSizeButton commandButton = new AutoSizeButton();
            commandButton.Visible = false;
            commandButton.BackColor = System.Drawing.Color.Transparent;
            commandButton.Text = StringLookup.GetString(-766200095);
            commandButton.Width = 140;
            rules.Layout.CreateOneLineControl(commandButton, StringLookup.GetString(-766352757), string.Empty, 2);
            // The click goes to OnCommandClick, which uses ItemIndex to choose the command number.
            commandButton.Click += new System.EventHandler(OnCommandClick);
            // This AddGroup overload takes an extra integer (1 here) before the two flags.
            rules.Layout.AddGroup(StringLookup.GetString(-766403955), 1, false, false);
            EcuSettingInput seventhInput = new EcuSettingInput();
            seventhInput.Bind(Form.SettingsHandler[keyPrefix + StringLookup.GetString(-766403952)]);
            rules.Layout.AddOneLineControl(seventhInput, StringLookup.GetString(-766278117), StringLookup.GetString(-766296420));
            EcuSettingInput eighthInput = new EcuSettingInput();
            eighthInput.Bind(Form.SettingsHandler[keyPrefix + StringLookup.GetString(-766336250)]);
            rules.Layout.CreateOneLineControl(eighthInput, StringLookup.GetString(-766322886), StringLookup.GetString(-766000775), 1);
            EcuSettingInput ninthInput = new EcuSettingInput();
            ninthInput.Bind(Form.SettingsHandler[keyPrefix + StringLookup.GetString(-766336013)]);
            rules.Layout.CreateOneLineControl(ninthInput, StringLookup.GetString(-766322710), StringLookup.GetString(-766000775), 1);
            rules.SecondGatePanel = new SettingComboBox2();
            rules.SecondGatePanel.AddItem(StringLookup.GetString(-766160180), 0, (ParameterSlot)null);
            rules.SecondGatePanel.AddItem(StringLookup.GetString(-766299448), 1, (ParameterSlot)null);
            rules.SecondGatePanel.BindSetting(Form.SettingsHandler[keyPrefix + StringLookup.GetString(-766403924)]);
            rules.Layout.CreateOneLineControl(rules.SecondGatePanel, StringLookup.GetString(-766403916), string.Empty, 1);
            // CreateSettingBinding builds a table control for the per-item key and ties it to this
            // layout. AddTableControl then places it with the number 99.
            SettingsDisplayControl firstTable = Form.CreateSettingBinding(keyPrefix + StringLookup.GetString(-766403758), rules.Layout);
            rules.Layout.AddTableControl(firstTable, StringLookup.GetString(-766403719), StringLookup.GetString(-766262326), string.Empty, string.Empty, 99);
            rules.Layout.AddGroup(StringLookup.GetString(-766403839), 1, false, false);
            EcuSettingInput tenthInput = new EcuSettingInput();
            tenthInput.Bind(Form.SettingsHandler[keyPrefix + StringLookup.GetString(-766403818)]);
            rules.Layout.CreateOneLineControl(tenthInput, StringLookup.GetString(-766403778), string.Empty, 1);
            EcuSettingInput eleventhInput = new EcuSettingInput();
            eleventhInput.Bind(Form.SettingsHandler[keyPrefix + StringLookup.GetString(-766403621)]);
            rules.Layout.CreateOneLineControl(eleventhInput, StringLookup.GetString(-766403613), string.Empty, 1);
            rules.Layout.AddGroup(StringLookup.GetString(-766403712), 1, false, false);
            // Unlike the other gates, FifthGatePanel uses its own two labels for the values 0 and
            // 1.
            rules.FifthGatePanel = new SettingComboBox2();
            rules.FifthGatePanel.AddItem(StringLookup.GetString(-766403671), 0, (ParameterSlot)null);
            rules.FifthGatePanel.AddItem(StringLookup.GetString(-766308327), 1, (ParameterSlot)null);
            rules.FifthGatePanel.BindSetting(Form.SettingsHandler[keyPrefix + StringLookup.GetString(-766403651)]);
            rules.Layout.CreateOneLineControl(rules.FifthGatePanel, StringLookup.GetString(-766334297), string.Empty, 1);
            EcuSettingInput firstMapInput = new EcuSettingInput();
            firstMapInput.Bind(Form.SettingsHandler[keyPrefix + StringLookup.GetString(-766403515)]);
            // The three map inputs share the row number 10. The map tables added just below use
            // 11.
            rules.Layout.CreateOneLineControl(firstMapInput, StringLookup.GetString(-766403501), string.Empty, 10);
            EcuSettingInput secondMapInput = new EcuSettingInput();
            secondMapInput.Bind(Form.SettingsHandler[keyPrefix + StringLookup.GetString(-766403484)]);
            rules.Layout.CreateOneLineControl(secondMapInput, StringLookup.GetString(-766403470), string.Empty, 10);
            EcuSettingInput thirdMapInput = new EcuSettingInput();
            thirdMapInput.Bind(Form.SettingsHandler[keyPrefix + StringLookup.GetString(-766403581)]);
            rules.Layout.CreateOneLineControl(thirdMapInput, StringLookup.GetString(-766403567), string.Empty, 10);
            // Items 1 and 3 get one set of three map tables and items 2 and 4 get another. Any
            // other ItemIndex gets no map tables. The map keys have no keyPrefix, so two items
            // that share a branch also share the same map settings.
            if (ItemIndex == 1 || ItemIndex == 3) {
                SettingsDisplayControl firstMap = Form.CreateSettingBinding(StringLookup.GetString(-766403550), rules.Layout);
                rules.Layout.AddTableControl(firstMap, StringLookup.GetString(-766403388), StringLookup.GetString(-766403359), string.Empty, string.Empty, 11);
                SettingsDisplayControl secondMap = Form.CreateSettingBinding(StringLookup.GetString(-766403442), rules.Layout);
                rules.Layout.AddTableControl(secondMap, StringLookup.GetString(-766403424), StringLookup.GetString(-766403359), string.Empty, string.Empty, 11);
                SettingsDisplayControl thirdMap = Form.CreateSettingBinding(StringLookup.GetString(-766403251), rules.Layout);
                rules.Layout.AddTableControl(thirdMap, StringLookup.GetString(-766403217), StringLookup.GetString(-766403359), string.Empty, string.Empty, 11);
            } else if (ItemIndex == 2 || ItemIndex == 4) {
                SettingsDisplayControl firstMap = Form.CreateSettingBinding(StringLookup.GetString(-766403316), rules.Layout);
                rules.Layout.AddTableControl(firstMap, StringLookup.GetString(-766403281), StringLookup.GetString(-766403123), string.Empty, string.Empty, 11);
                SettingsDisplayControl secondMap = Form.CreateSettingBinding(StringLookup.GetString(-766403093), rules.Layout);
                rules.Layout.AddTableControl(secondMap, StringLookup.GetString(-766403186), StringLookup.GetString(-766403123), string.Empty, string.Empty, 11);
                SettingsDisplayControl thirdMap = Form.CreateSettingBinding(StringLookup.GetString(-766403156), rules.Layout);
                rules.Layout.AddTableControl(thirdMap, StringLookup.GetString(-766402993), StringLookup.GetString(-766403123), string.Empty, string.Empty, 11);
            }
            // These rows come after the map branch, so every item gets them whichever branch ran.
            EcuSettingInput selectedInput = new EcuSettingInput();
            selectedInput.Bind(Form.SettingsHandler[keyPrefix + StringLookup.GetString(-766402963)]);
            rules.Layout.CreateOneLineControl(selectedInput, StringLookup.GetString(-766272592), string.Empty, 1);
            rules.ThirdGatePanel = new SettingComboBox2();
            rules.ThirdGatePanel.AddItem(StringLookup.GetString(-766160180), 0, (ParameterSlot)null);
            rules.ThirdGatePanel.AddItem(StringLookup.GetString(-766299448), 1, (ParameterSlot)null);
            rules.ThirdGatePanel.BindSetting(Form.SettingsHandler[keyPrefix + StringLookup.GetString(-766333917)]);
            rules.Layout.CreateOneLineControl(rules.ThirdGatePanel, StringLookup.GetString(-766399594), string.Empty, 1);
            SettingsDisplayControl secondTable = Form.CreateSettingBinding(keyPrefix + StringLookup.GetString(-766333729), rules.Layout);
            rules.Layout.AddTableControl(secondTable, StringLookup.GetString(-766399594), StringLookup.GetString(-766258420), string.Empty, string.Empty, 199);
            // FourthGatePanel is the only gate with three entries: 0, 1 and 2.
            rules.FourthGatePanel = new SettingComboBox2();
            rules.FourthGatePanel.AddItem(StringLookup.GetString(-765987255), 0, (ParameterSlot)null);
            rules.FourthGatePanel.AddItem(StringLookup.GetString(-766402946), 1, (ParameterSlot)null);
            rules.FourthGatePanel.AddItem(StringLookup.GetString(-766403047), 2, (ParameterSlot)null);
            rules.FourthGatePanel.BindSetting(Form.SettingsHandler[keyPrefix + StringLookup.GetString(-766333856)]);
            rules.Layout.CreateOneLineControl(rules.FourthGatePanel, StringLookup.GetString(-766312297), string.Empty, 1);
            SettingsDisplayControl thirdTable = Form.CreateSettingBinding(keyPrefix + StringLookup.GetString(-766333833), rules.Layout);
            // The three per-item tables use the numbers 99, 199 and 299, each next to its own
            // gate.
            rules.Layout.AddTableControl(thirdTable, StringLookup.GetString(-766312297), StringLookup.GetString(-766000775), string.Empty, string.Empty, 299);
            // One handler instance serves all six gates. Each gate calls it when the user commits
            // a selection, and each bound setting calls it when that setting is loaded, so the
            // rules run again in both cases.
            System.EventHandler applyHandler = new System.EventHandler(rules.OnApplyRules);
            rules.FirstGatePanel.AddSelectionCommitted(applyHandler);
            // FirstGatePanel and SixthGatePanel find their setting again by key, while the other
            // gates use GetSetting(). Both forms subscribe to the setting that was bound above.
            Form.SettingsHandler[keyPrefix + StringLookup.GetString(-766299450)].SettingLoaded += applyHandler;
            rules.SixthGatePanel.AddSelectionCommitted(applyHandler);
            Form.SettingsHandler[keyPrefix + StringLookup.GetString(-766403973)].SettingLoaded += applyHandler;
            rules.SecondGatePanel.AddSelectionCommitted(applyHandler);
            rules.SecondGatePanel.GetSetting().SettingLoaded += applyHandler;
            rules.ThirdGatePanel.AddSelectionCommitted(applyHandler);
            rules.ThirdGatePanel.GetSetting().SettingLoaded += applyHandler;
            rules.FifthGatePanel.AddSelectionCommitted(applyHandler);
            rules.FifthGatePanel.GetSetting().SettingLoaded += applyHandler;
            rules.FourthGatePanel.AddSelectionCommitted(applyHandler);
            rules.FourthGatePanel.GetSetting().SettingLoaded += applyHandler;
            // The layout is relaid out before the first run of the rules, so the rules start from
            // a laid-out page.
            rules.Layout.Relayout();
            // This direct call applies the rules once for the current values without waiting for a
            // user change or a load. The form is passed as sender.
            applyHandler.Invoke(Form, System.EventArgs.Empty);
        }

        /// <summary>
        /// Does nothing unless the form is polling. Otherwise it queues one command for the main
        /// controller whose number comes from the item: ItemIndex 1 gives 4999 + 1 = 5000, and
        /// ItemIndex 4 gives 5003. The sum is cast to ushort.
        /// </summary>
        internal void OnCommandClick(object sender, System.EventArgs e) {
            if (Form.PollingActive) {
                Form.QueueCommandWithMask(ControllerId.MAINECU, (ushort)(4999 + ItemIndex), 0, 0, null);
            }
        }
    }

    /// <summary>
    /// Holds a name for a tree-node search predicate. Matches compares TreeNode.Name with
    /// NameToMatch using string equality, which is ordinal and case-sensitive.
    /// </summary>
    private sealed class NodeMatcher2 {
        public string NameToMatch;

        internal bool Matches(TreeNode node) {
            return node.Name == NameToMatch;
        }
    }

    /// <summary>
    /// Holds the state for a visibility handler: the layout (Writer), the combo box whose value
    /// picks the group (ModeSetting) and the owner, which reaches the settings handler through
    /// Owner.Owner.
    /// </summary>
    private sealed class DialogContext2 {
        public SettingsLayout Writer;
        public SettingComboBox2 ModeSetting;
        public PairNodeState Owner;

        internal void OnLoadedChanged(object sender, System.EventArgs e) {
            // While the settings handler is loading, this handler leaves the layout alone, so
            // changes made partway through a load cause no hiding, showing or relayout.
            if (Owner.Owner.SettingsHandler.IsLoading) {
                return;
            }

            // Both groups are hidden first, so at most one of them can end up visible.
            Writer.HideGroup(500);
            Writer.HideGroup(501);
            // A value of 10 shows group 501 and a value of 0 shows group 500. For any other value,
            // for example 3, both groups stay hidden.
            if (ModeSetting.GetSetting().ValueIntNoScaleNativeUnit == 10) {
                Writer.ShowGroup(501);
            }

            if (ModeSetting.GetSetting().ValueIntNoScaleNativeUnit == 0) {
                Writer.ShowGroup(500);
            }

            // Relayout runs on every call that gets past the loading check, even when no group
            // changes visibility.
            Writer.Relayout();
        }
    }

    /// <summary>
    /// Holds the panel and form that BuildPage needs, and is the SettingsContext handed to the
    /// ConfigurationSender it creates.
    /// </summary>
    private sealed class EcuContext4 {
        public DataPanel Source;
        public SettingsForm2 ParentForm;

        /// <summary>
        /// Builds a configuration page from many groups of bound controls. The five selectors that
        /// drive SendConfiguration are stored on the ConfigurationSender so that handler can read
        /// them, while the other controls stay local. Unlike ItemContext2.BuildPage, this method
        /// does not call Relayout itself before its first call to the handler.
        /// </summary>
        internal void BuildPage(object sender, System.EventArgs e) {
            ConfigurationSender configuration = new ConfigurationSender();
            configuration.SettingsContext = this;
            configuration.CommandSender = new SettingsLayout(Source);
            configuration.CommandSender.AddGroup(StringLookup.GetString(-766416273), false, false);
            // The loop-mode entries are added with the integers 0, 3, 1, 2, 6, 7 and 4, in that
            // order, so the list order is not the numeric order. Reordering these lines changes
            // only the order the entries appear in.
            configuration.LoopModeSelector = new SettingComboBox2();
            configuration.LoopModeSelector.AddItem(StringLookup.GetString(-766416265), 0, (ParameterSlot)null);
            configuration.LoopModeSelector.AddItem(StringLookup.GetString(-766416359), 3, (ParameterSlot)null);
            configuration.LoopModeSelector.AddItem(StringLookup.GetString(-766416352), 1, (ParameterSlot)null);
            configuration.LoopModeSelector.AddItem(StringLookup.GetString(-766416151), 2, (ParameterSlot)null);
            configuration.LoopModeSelector.AddItem(StringLookup.GetString(-766416252), 6, (ParameterSlot)null);
            configuration.LoopModeSelector.AddItem(StringLookup.GetString(-766416202), 7, (ParameterSlot)null);
            configuration.LoopModeSelector.AddItem(StringLookup.GetString(-766416001), 4, (ParameterSlot)null);
            configuration.LoopModeSelector.BindSetting(ParentForm.SettingsHandler[StringLookup.GetString(-766174066)]);
            configuration.CommandSender.AddOneLineControl(configuration.LoopModeSelector, StringLookup.GetString(-766416110), string.Empty);
            configuration.ExtraSetSelector = new SettingComboBox2();
            configuration.ExtraSetSelector.AddItem(StringLookup.GetString(-766160180), 0, (ParameterSlot)null);
            configuration.ExtraSetSelector.AddItem(StringLookup.GetString(-766416067), 1, (ParameterSlot)null);
            configuration.ExtraSetSelector.AddItem(StringLookup.GetString(-766415933), 2, (ParameterSlot)null);
            configuration.ExtraSetSelector.BindSetting(ParentForm.SettingsHandler[StringLookup.GetString(-766373654)]);
            configuration.CommandSender.AddOneLineControl(configuration.ExtraSetSelector, StringLookup.GetString(-766415883), string.Empty);
            // Adds twelve rows, gear 1 through 12 inclusive. Each row's key and label carry the
            // gear number, and its row number is 4000 + gear. For example, gear 3 binds the key
            // ending in "3" and gets row number 4003, so the rows run from 4001 to 4012.
            for (int gear = 1; gear <= 12; gear++) {
                SettingComboBox2 gearSelector = new SettingComboBox2();
                gearSelector.AddItem(StringLookup.GetString(-766415971), 0, (ParameterSlot)null);
                gearSelector.AddItem(StringLookup.GetString(-766415943), 1, (ParameterSlot)null);
                gearSelector.BindSetting(ParentForm.SettingsHandler[StringLookup.GetString(-766415803) + gear.ToString()]);
                configuration.CommandSender.CreateOneLineControl(gearSelector, StringLookup.GetString(-766376049) + gear.ToString() + StringLookup.GetString(-766353337), string.Empty, 4000 + gear);
            }

            EcuSettingInput selectionInput = new EcuSettingInput();
            selectionInput.Bind(ParentForm.SettingsHandler[StringLookup.GetString(-766415751)]);
            configuration.CommandSender.AddOneLineControl(selectionInput, StringLookup.GetString(-766415863), StringLookup.GetString(-766000800));
            configuration.CommandSender.AddGroup(StringLookup.GetString(-766415851), false, false);
            // A check box bound to its setting, placed on a row with no unit text.
            SettingCheckBox groupingCheck = new SettingCheckBox();
            groupingCheck.BindSetting(ParentForm.SettingsHandler[StringLookup.GetString(-766415834)]);
            configuration.CommandSender.AddOneLineControl(groupingCheck, StringLookup.GetString(-766415678), string.Empty);
            EcuSettingInput selectedInput = new EcuSettingInput();
            selectedInput.Bind(ParentForm.SettingsHandler[StringLookup.GetString(-766415636)]);
            configuration.CommandSender.AddOneLineControl(selectedInput, StringLookup.GetString(-766415631), StringLookup.GetString(-766375147));
            configuration.CommandSender.AddGroup(StringLookup.GetString(-766415717), false, false);
            configuration.SwapOrderSelector = new SettingComboBox2();
            configuration.SwapOrderSelector.AddItem(StringLookup.GetString(-766308339), 0, (ParameterSlot)null);
            configuration.SwapOrderSelector.AddItem(StringLookup.GetString(-766098867), 1, (ParameterSlot)null);
            configuration.SwapOrderSelector.BindSetting(ParentForm.SettingsHandler[StringLookup.GetString(-766415687)]);
            configuration.CommandSender.AddOneLineControl(configuration.SwapOrderSelector, StringLookup.GetString(-766415545), string.Empty);
            // The table and the input below it share one label but use the row numbers 2002 and
            // 2001. This AddTableControl overload takes four strings.
            SettingsDisplayControl helperTable = ParentForm.CreateSettingBinding(StringLookup.GetString(-766415508), configuration.CommandSender);
            configuration.CommandSender.AddTableControl(helperTable, StringLookup.GetString(-766415545), StringLookup.GetString(-766415497), StringLookup.GetString(-766098938), StringLookup.GetString(-766098914), 2002);
            EcuSettingInput copyInput = new EcuSettingInput();
            copyInput.Bind(ParentForm.SettingsHandler[StringLookup.GetString(-766415588)]);
            configuration.CommandSender.CreateOneLineControl(copyInput, StringLookup.GetString(-766415545), StringLookup.GetString(-766375147), 2001);
            configuration.CommandSender.AddGroup(StringLookup.GetString(-766415582), false, false);
            // The output-mode entries are added as 0, 2 and 1, so the second entry in the list
            // holds the value 2.
            configuration.OutputModeSelector = new SettingComboBox2();
            configuration.OutputModeSelector.AddItem(StringLookup.GetString(-766415561), 0, (ParameterSlot)null);
            configuration.OutputModeSelector.AddItem(StringLookup.GetString(-766415379), 2, (ParameterSlot)null);
            configuration.OutputModeSelector.AddItem(StringLookup.GetString(-766330678), 1, (ParameterSlot)null);
            configuration.OutputModeSelector.BindSetting(ParentForm.SettingsHandler[StringLookup.GetString(-766415376)]);
            configuration.CommandSender.AddOneLineControl(configuration.OutputModeSelector, StringLookup.GetString(-766415484), string.Empty);
            EcuSettingInput typeInput = new EcuSettingInput();
            typeInput.Bind(ParentForm.SettingsHandler[StringLookup.GetString(-766415467)]);
            // typeInput and overwriteInput share a unit string but use the row numbers 1 and 1001.
            configuration.CommandSender.CreateOneLineControl(typeInput, StringLookup.GetString(-766415431), StringLookup.GetString(-766000232), 1);
            EcuSettingInput overwriteInput = new EcuSettingInput();
            overwriteInput.Bind(ParentForm.SettingsHandler[StringLookup.GetString(-766415286)]);
            configuration.CommandSender.CreateOneLineControl(overwriteInput, StringLookup.GetString(-766415279), StringLookup.GetString(-766000232), 1001);
            EcuSettingInput unitInput = new EcuSettingInput();
            unitInput.Bind(ParentForm.SettingsHandler[StringLookup.GetString(-766415238)]);
            configuration.CommandSender.CreateOneLineControl(unitInput, StringLookup.GetString(-766415346), StringLookup.GetString(-766415329), 2);
            // The first version selector offers only the values 0 and 123. The next row uses the
            // number 1233.
            SettingComboBox2 firstVersionSelector = new SettingComboBox2();
            firstVersionSelector.AddItem(StringLookup.GetString(-765986108), 0, (ParameterSlot)null);
            firstVersionSelector.AddItem(StringLookup.GetString(-766415314), 123, (ParameterSlot)null);
            firstVersionSelector.BindSetting(ParentForm.SettingsHandler[StringLookup.GetString(-766415143)]);
            configuration.CommandSender.AddOneLineControl(firstVersionSelector, StringLookup.GetString(-766335432), string.Empty);
            SettingComboBox2 secondVersionSelector = new SettingComboBox2();
            secondVersionSelector.AddItem(StringLookup.GetString(-766332655), 0, (ParameterSlot)null);
            secondVersionSelector.AddItem(StringLookup.GetString(-766332621), 1, (ParameterSlot)null);
            secondVersionSelector.BindSetting(ParentForm.SettingsHandler[StringLookup.GetString(-766206557)]);
            configuration.CommandSender.CreateOneLineControl(secondVersionSelector, StringLookup.GetString(-766331842), string.Empty, 1233);
            // Each EcuSettingPanel is given two settings, a value index read through uui() on a
            // realtime data entry, the realtime and settings handlers, this layout for display
            // options and the form's DefaultTheme. It is then added as a table with the number 1.
            EcuSettingPanel firstPanel = new EcuSettingPanel();
            firstPanel.SetSecondarySetting(ParentForm.SettingsHandler[StringLookup.GetString(-766415126)]);
            firstPanel.SetPrimarySetting(ParentForm.SettingsHandler[StringLookup.GetString(-766415118)]);
            firstPanel.SetValueIndex(ParentForm.RealtimeData[StringLookup.GetString(-766198092)].uui());
            firstPanel.realtimeHandler = ParentForm.RealtimeData;
            firstPanel.SetDisplayOptions(configuration.CommandSender);
            firstPanel.settingsHandler = ParentForm.SettingsHandler;
            firstPanel.connectionInfo = ParentForm.DefaultTheme;
            configuration.CommandSender.AddTableControl(firstPanel, StringLookup.GetString(-766415203), StringLookup.GetString(-766415172), StringLookup.GetString(-766008677), 1);
            // Built the same way as firstPanel, but with its own two settings, its own realtime
            // entry and its own labels.
            EcuSettingPanel secondPanel = new EcuSettingPanel();
            secondPanel.SetSecondarySetting(ParentForm.SettingsHandler[StringLookup.GetString(-766415039)]);
            secondPanel.SetPrimarySetting(ParentForm.SettingsHandler[StringLookup.GetString(-766414993)]);
            secondPanel.SetValueIndex(ParentForm.RealtimeData[StringLookup.GetString(-766050317)].uui());
            secondPanel.realtimeHandler = ParentForm.RealtimeData;
            secondPanel.SetDisplayOptions(configuration.CommandSender);
            secondPanel.settingsHandler = ParentForm.SettingsHandler;
            secondPanel.connectionInfo = ParentForm.DefaultTheme;
            configuration.CommandSender.AddTableControl(secondPanel, StringLookup.GetString(-766415090), StringLookup.GetString(-766415172), StringLookup.GetString(-766415063), 1);
            // The paste table reuses the two trailing label strings of helperTable and takes the
            // number 1000.
            SettingsDisplayControl pasteTable = ParentForm.CreateSettingBinding(StringLookup.GetString(-766108808), configuration.CommandSender);
            configuration.CommandSender.AddTableControl(pasteTable, StringLookup.GetString(-766415047), StringLookup.GetString(-766415051), StringLookup.GetString(-766098938), StringLookup.GetString(-766098914), 1000);
            configuration.CommandSender.AddGroup(StringLookup.GetString(-766414912), false, false);
            // Offers the values 0 and 170.
            configuration.Flag170Selector = new SettingComboBox2();
            configuration.Flag170Selector.AddItem(StringLookup.GetString(-765987255), 0, (ParameterSlot)null);
            configuration.Flag170Selector.AddItem(StringLookup.GetString(-766247467), 170, (ParameterSlot)null);
            configuration.Flag170Selector.BindSetting(ParentForm.SettingsHandler[StringLookup.GetString(-766414869)]);
            configuration.CommandSender.AddOneLineControl(configuration.Flag170Selector, StringLookup.GetString(-766414976), string.Empty);
            EcuSettingInput rightUnitInput = new EcuSettingInput();
            rightUnitInput.Bind(ParentForm.SettingsHandler[StringLookup.GetString(-766414935)]);
            // These two inputs share the row number 200.
            configuration.CommandSender.CreateOneLineControl(rightUnitInput, StringLookup.GetString(-766414770), StringLookup.GetString(-766375147), 200);
            EcuSettingInput confirmationInput = new EcuSettingInput();
            confirmationInput.Bind(ParentForm.SettingsHandler[StringLookup.GetString(-766414743)]);
            configuration.CommandSender.CreateOneLineControl(confirmationInput, StringLookup.GetString(-766414835), StringLookup.GetString(-766414825), 200);
            // This group takes the number 100, which the two rows after it and the first of the
            // twelve loop rows also use.
            configuration.CommandSender.AddGroup(StringLookup.GetString(-766416001), 100, false, false);
            SettingComboBox2 tableOptions = new SettingComboBox2();
            tableOptions.AddItem(StringLookup.GetString(-766414790), 0, (ParameterSlot)null);
            tableOptions.AddItem(StringLookup.GetString(-766414642), 1, (ParameterSlot)null);
            tableOptions.BindSetting(ParentForm.SettingsHandler[StringLookup.GetString(-766414614)]);
            configuration.CommandSender.CreateOneLineControl(tableOptions, StringLookup.GetString(-766414709), string.Empty, 100);
            EcuSettingInput tableSelectionInput = new EcuSettingInput();
            tableSelectionInput.Bind(ParentForm.SettingsHandler[StringLookup.GetString(-766414699)]);
            configuration.CommandSender.CreateOneLineControl(tableSelectionInput, StringLookup.GetString(-766414672), StringLookup.GetString(-765993970), 100);
            // index runs from 0 to 11. Keys and labels use number = index + 1, while the row
            // number is 100 + index. For example, index 0 binds the key ending in "1" with row
            // number 100, and index 11 binds the key ending in "12" with row number 111.
            for (int index = 0; index < 12; index++) {
                int number = index + 1;
                EcuSettingInput rowInput = new EcuSettingInput();
                rowInput.Bind(ParentForm.SettingsHandler[StringLookup.GetString(-766414522) + number.ToString()]);
                configuration.CommandSender.CreateOneLineControl(rowInput, StringLookup.GetString(-766414484) + number.ToString() + StringLookup.GetString(-766414471), string.Empty, 100 + index);
            }

            // SendConfiguration is subscribed to the value change of one setting (the same key
            // MonthTabState reads as its row count), to the commit and load events of the five
            // stored selectors, and to the handler's LoadingCompleted and VersionUpdated events.
            // It is then called once directly.
            System.EventHandler sendHandler = new System.EventHandler(configuration.SendConfiguration);
            ParentForm.SettingsHandler[StringLookup.GetString(-766095579)].SettingChanged += sendHandler;
            configuration.LoopModeSelector.AddSelectionCommitted(sendHandler);
            configuration.LoopModeSelector.GetSetting().SettingLoaded += sendHandler;
            configuration.SwapOrderSelector.AddSelectionCommitted(sendHandler);
            configuration.SwapOrderSelector.GetSetting().SettingLoaded += sendHandler;
            configuration.Flag170Selector.AddSelectionCommitted(sendHandler);
            configuration.Flag170Selector.GetSetting().SettingLoaded += sendHandler;
            configuration.ExtraSetSelector.AddSelectionCommitted(sendHandler);
            configuration.ExtraSetSelector.GetSetting().SettingLoaded += sendHandler;
            configuration.OutputModeSelector.AddSelectionCommitted(sendHandler);
            configuration.OutputModeSelector.GetSetting().SettingLoaded += sendHandler;
            // Because of these two subscriptions, the handler also runs after a whole load has
            // finished and after a version update, and not only on single setting events.
            ParentForm.SettingsHandler.LoadingCompleted += sendHandler;
            ParentForm.SettingsHandler.VersionUpdated += sendHandler;
            sendHandler.Invoke(ParentForm, System.EventArgs.Empty);
        }
    }

    /// <summary>
    /// Holds the form and the timer for a tick handler that fires once.
    /// </summary>
    private sealed class RefreshTimerHandler {
        public SettingsForm2 ParentForm;
        public System.Windows.Forms.Timer RefreshTimer;

        /// <summary>
        /// Each tick sets IsFallbackPending on the form and then disables the timer. One enable
        /// therefore gives at most one tick, and the timer has to be enabled again to fire again.
        /// </summary>
        internal void OnTick(object sender, System.EventArgs e) {
            ParentForm.IsFallbackPending = true;
            RefreshTimer.Enabled = false;
        }
    }

    /// <summary>
    /// Holds the state for a handler that shows or hides numbered row groups: group 1 with rows
    /// 101–112 and 201–212, picked by ModeSetting, and group 2 with rows 301–312, switched by
    /// SecondSetting.
    /// </summary>
    private sealed class MonthTabState {
        public SettingsLayout Writer;
        public SettingComboBox2 ModeSetting;
        public SettingComboBox2 SecondSetting;
        public GridPageBuilder2 Owner;

        internal void OnSettingsChanged(object sender, System.EventArgs e) {
            // Skips the whole update while the settings handler is loading.
            if (Owner.Owner.SettingsHandler.IsLoading) {
                return;
            }
            // count is how many rows to show. index is declared outside the loops because its
            // value after the show loop tells the following while loop where to start hiding.
            int count = Owner.Owner.SettingsHandler[StringLookup.GetString(-766095579)].ValueIntNoScaleNativeUnit;
            int index = 0;
            Writer.HideGroup(1);
            // When ModeSetting is 0, index stays 0 and the while loop hides all of 101–112 and
            // 201–212. When it is 1, rows 101 onward are shown and their 201 partners hidden. When
            // it is 2, the reverse happens. Any other non-zero value shows group 1 but leaves
            // those rows as they were.
            if (ModeSetting.GetSetting().ValueIntNoScaleNativeUnit != 0) {
                Writer.ShowGroup(1);
                // For example, count 3 with mode 1 shows 101–103 and hides 201–203, and the while
                // loop then hides 104–112 and 204–212. If count is 12 or more, the while loop does
                // nothing and the ids shown run up to 100 + count. A count of zero or less shows
                // no rows.
                for (index = 0; index < count; index++) {
                    if (ModeSetting.GetSetting().ValueIntNoScaleNativeUnit == 1) {
                        Writer.ShowGroup(index + 101);
                        Writer.HideGroup(index + 201);
                    }

                    if (ModeSetting.GetSetting().ValueIntNoScaleNativeUnit == 2) {
                        Writer.HideGroup(index + 101);
                        Writer.ShowGroup(index + 201);
                    }
                }
            }

            while (index < 12) {
                Writer.HideGroup(index + 101);
                Writer.HideGroup(index + 201);
                index++;
            }

            // index is reset so the second block counts rows for SecondSetting on its own.
            index = 0;
            Writer.HideGroup(2);
            // A non-zero SecondSetting shows group 2 and rows 301 up to 300 + count. Whatever the
            // value, rows from 301 + index up to 312 are hidden afterwards.
            if (SecondSetting.GetSetting().ValueIntNoScaleNativeUnit != 0) {
                Writer.ShowGroup(2);
                for (index = 0; index < count; index++) {
                    Writer.ShowGroup(index + 301);
                }
            }

            while (index < 12) {
                Writer.HideGroup(index + 301);
                index++;
            }

            // Relayout runs once after both blocks, so the two sets of changes are drawn together.
            Writer.Relayout();
        }
    }

    /// <summary>
    /// Builds a fixed page of two action buttons, a status input and three combo boxes. It wires no
    /// visibility handler and calls Relayout once at the end.
    /// </summary>
    private sealed class ActionPageBuilder {
        public DataPanel Source;
        public SettingsForm2 ParentForm;

        internal void BuildPage(object sender, System.EventArgs e) {
            SettingsLayout layout = new SettingsLayout(Source);
            layout.AddGroup(StringLookup.GetString(-766434272), false, false);
            AutoSizeButton firstActionButton = new AutoSizeButton();
            firstActionButton.Visible = true;
            firstActionButton.BackColor = System.Drawing.Color.Transparent;
            firstActionButton.Text = StringLookup.GetString(-766434102);
            firstActionButton.Width = 140;
            // Both buttons are visible, 140 wide and placed on rows with empty label and unit.
            layout.AddOneLineControl(firstActionButton, string.Empty, string.Empty);
            firstActionButton.Click += new System.EventHandler(OnFirstActionClick);
            AutoSizeButton secondActionButton = new AutoSizeButton();
            secondActionButton.Visible = true;
            secondActionButton.BackColor = System.Drawing.Color.Transparent;
            secondActionButton.Text = StringLookup.GetString(-766434072);
            secondActionButton.Width = 140;
            layout.AddOneLineControl(secondActionButton, string.Empty, string.Empty);
            secondActionButton.Click += new System.EventHandler(OnSecondActionClick);
            layout.AddGroup(StringLookup.GetString(-766434059), false, false);
            EcuSettingInput statusInput = new EcuSettingInput();
            statusInput.Bind(ParentForm.SettingsHandler[StringLookup.GetString(-766434172)]);
            // The same looked-up string is used as both the setting key and the row label.
            layout.AddOneLineControl(statusInput, StringLookup.GetString(-766434172), StringLookup.GetString(-766119554));
            layout.AddGroup(StringLookup.GetString(-766434134), false, false);
            SettingComboBox2 axleType = new SettingComboBox2();
            axleType.AddItem(StringLookup.GetString(-766434127), 0, (ParameterSlot)null);
            axleType.AddItem(StringLookup.GetString(-766273689), 1, (ParameterSlot)null);
            axleType.AddItem(StringLookup.GetString(-766274901), 2, (ParameterSlot)null);
            axleType.BindSetting(ParentForm.SettingsHandler[StringLookup.GetString(-766433977)]);
            layout.AddOneLineControl(axleType, StringLookup.GetString(-766433939), string.Empty);
            SettingComboBox2 frontAxleRatio = new SettingComboBox2();
            // The units are checked only while the page is being built, so the label of the first
            // entry does not follow a units change made after that. Only the label differs: its
            // value is 0 in both cases.
            if (UnitSettings.CurrentUnits == UnitSettings.UnitsDistance.MILE_FEET) {
                frontAxleRatio.AddItem(StringLookup.GetString(-766433933), 0, (ParameterSlot)null);
            } else {
                frontAxleRatio.AddItem(StringLookup.GetString(-766434026), 0, (ParameterSlot)null);
            }

            frontAxleRatio.AddItem(StringLookup.GetString(-766433995), 1, (ParameterSlot)null);
            frontAxleRatio.AddItem(StringLookup.GetString(-766433839), 2, (ParameterSlot)null);
            frontAxleRatio.AddItem(StringLookup.GetString(-766330517), 3, (ParameterSlot)null);
            frontAxleRatio.BindSetting(ParentForm.SettingsHandler[StringLookup.GetString(-766433796)]);
            layout.AddOneLineControl(frontAxleRatio, StringLookup.GetString(-766433895), string.Empty);
            layout.AddGroup(StringLookup.GetString(-766433882), false, false);
            SettingComboBox2 teethSelector = new SettingComboBox2();
            teethSelector.AddItem(StringLookup.GetString(-766433720), 0, (ParameterSlot)null);
            teethSelector.AddItem(StringLookup.GetString(-766433706), 1, (ParameterSlot)null);
            teethSelector.BindSetting(ParentForm.SettingsHandler[StringLookup.GetString(-766433678)]);
            layout.AddOneLineControl(teethSelector, StringLookup.GetString(-766433763), string.Empty);
            layout.Relayout();
        }

        /// <summary>
        /// Queues command 65 for the main controller only while the form is polling. Otherwise the
        /// click does nothing.
        /// </summary>
        internal void OnFirstActionClick(object sender, System.EventArgs e) {
            if (ParentForm.PollingActive) {
                ParentForm.QueueCommandWithMask(ControllerId.MAINECU, 65, 0, 0, null);
            }
        }

        /// <summary>
        /// Queues command 66 for the main controller under the same polling condition.
        /// </summary>
        internal void OnSecondActionClick(object sender, System.EventArgs e) {
            if (ParentForm.PollingActive) {
                ParentForm.QueueCommandWithMask(ControllerId.MAINECU, 66, 0, 0, null);
            }
        }
    }

    /// <summary>
    /// Holds the layout and the owner for a reload handler.
    /// </summary>
    private sealed class DialogContext3 {
        public SettingsLayout Writer;
        public LoadingPanelBuilder Owner;

        /// <summary>
        /// Returns at once while the settings handler is loading. Otherwise it relays out the page
        /// without changing which groups are shown.
        /// </summary>
        internal void OnReload(object sender, System.EventArgs e) {
            if (Owner.Owner.SettingsHandler.IsLoading) {
                return;
            }

            Writer.Relayout();
        }
    }

    private sealed partial class ControlGroup {
        /// <summary>
        /// Shared state: three combo boxes, the layout they are placed in (Target) and a Host
        /// reference.
        /// </summary>
        public SettingComboBox2 FirstPanel;
        public SettingsLayout Target;
        public SettingComboBox2 SecondPanel;
        public SettingComboBox2 ThirdPanel;
        public ControlRefs Host;
    }
}
