/*
 * Builds several pages of a WinForms settings form. Each nested builder's load handler creates a
 * SettingsLayout over its DataPanel and adds titled groups of rows, each a combo box or input
 * bound to an entry of the owning form's SettingsHandler. It keeps the selectors that matter in a
 * helper object, hooks that helper's refresh method to setting-loaded, selection-committed and
 * loading-completed events, and calls it once so the page starts out matching the current values.
 * The controller Mode decides which choices and rows a channel page gets. PageState toggles
 * numbered groups from selector values, and StateFlags only holds sixteen booleans.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using FenleLin.ECUCom;

public sealed partial class SettingsForm2 : Form
{
    private sealed partial class ChannelSource
    {
        /// <summary>
        /// Builds the page for one channel, identified by Index. The updater object outlives this
        /// method and carries the grid and the three selectors that its UpdateFlags method reads
        /// whenever a value changes.
        /// </summary>
        internal void HandleLoad(object sender, EventArgs e)
        {
            // Source lets UpdateFlags reach back to this channel. Grid is the layout that every
            // row below is added to, in the order shown.
            ChannelStateUpdater updater = new ChannelStateUpdater();
            updater.Source = this;
            updater.Grid = new SettingsLayout(Device);
            // The group title puts Index between two fixed pieces, so each channel page gets its
            // own title. The same pattern is used for the two later group titles.
            updater.Grid.AddGroup(StringLookup.GetString(-766356509) + Index + StringLookup.GetString(-766356495), false, false);

            SettingTextBox nameBox = new SettingTextBox();
            // The name key is built from PageId and Index, not from KeyPrefix like the other rows.
            // Any key built here has to match an entry the handler already holds, character for
            // character.
            nameBox.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766356981) + PageId + StringLookup.GetString(-766034436) + Index + StringLookup.GetString(-766299592)]);
            // The trailing number is passed as this row's id; rows on this page use 100, 110, 200,
            // 300 and 400.
            updater.Grid.CreateOneLineControl(nameBox, StringLookup.GetString(-766071907), string.Empty, 100);

            // The primary selector always offers values 0–6 and 100–102. The stored integer is
            // matched against these item values.
            updater.PrimarySetting = new SettingComboBox2();
            updater.PrimarySetting.AddItem(StringLookup.GetString(-766356607), 0, (ParameterSlot)null);
            updater.PrimarySetting.AddItem(StringLookup.GetString(-766356552), 1, (ParameterSlot)null);
            updater.PrimarySetting.AddItem(StringLookup.GetString(-766356407), 2, (ParameterSlot)null);
            updater.PrimarySetting.AddItem(StringLookup.GetString(-766356388), 3, (ParameterSlot)null);
            updater.PrimarySetting.AddItem(StringLookup.GetString(-766356369), 4, (ParameterSlot)null);
            updater.PrimarySetting.AddItem(StringLookup.GetString(-766356366), 5, (ParameterSlot)null);
            updater.PrimarySetting.AddItem(StringLookup.GetString(-766356475), 6, (ParameterSlot)null);
            updater.PrimarySetting.AddItem(StringLookup.GetString(-766356440), 100, (ParameterSlot)null);
            updater.PrimarySetting.AddItem(StringLookup.GetString(-766356263), 101, (ParameterSlot)null);
            updater.PrimarySetting.AddItem(StringLookup.GetString(-766356349), 102, (ParameterSlot)null);
            // Only non-Main controllers get three more choices, 105, 110 and 111, so the same
            // setting has a wider set of choices on those controllers.
            if (Mode != ECUSetting.ControllerId.Main)
            {
                updater.PrimarySetting.AddItem(StringLookup.GetString(-766356151), 105, (ParameterSlot)null);
                updater.PrimarySetting.AddItem(StringLookup.GetString(-766356105), 110, (ParameterSlot)null);
                updater.PrimarySetting.AddItem(StringLookup.GetString(-766356162), 111, (ParameterSlot)null);
            }
            // In this key Index comes last, after KeyPrefix and a fixed piece. The protocol key
            // below puts Index before its suffix, so the two orders must not be swapped.
            updater.PrimarySetting.BindSetting(Owner.SettingsHandler[KeyPrefix + StringLookup.GetString(-766355982) + Index]);
            updater.Grid.CreateOneLineControl(updater.PrimarySetting, StringLookup.GetString(-766356094), string.Empty, 100);

            // The protocol selector has only values 0 and 1 and is the one row on this page tagged
            // 110.
            SettingComboBox2 protocolBox = new SettingComboBox2();
            protocolBox.AddItem(StringLookup.GetString(-766356066), 0, (ParameterSlot)null);
            protocolBox.AddItem(StringLookup.GetString(-766356041), 1, (ParameterSlot)null);
            protocolBox.BindSetting(Owner.SettingsHandler[KeyPrefix + Index + StringLookup.GetString(-766355859)]);
            updater.Grid.CreateOneLineControl(protocolBox, StringLookup.GetString(-766350642), string.Empty, 110);

            updater.Grid.AddGroup(StringLookup.GetString(-766356509) + Index + StringLookup.GetString(-766355842), false, false);

            // The first source's choices depend on Mode. Main fills them from the owner's Output
            // page entries, and any other controller uses the owner's FillChoices list.
            SettingComboBox2 firstSource = new SettingComboBox2();
            if (Mode == ECUSetting.ControllerId.Main)
            {
                Owner.AddPageEntries(firstSource, PageKind.Output);
            }
            else
            {
                Owner.FillChoices(firstSource);
            }
            firstSource.BindSetting(Owner.SettingsHandler[KeyPrefix + StringLookup.GetString(-766355953) + Index]);
            updater.Grid.CreateOneLineControl(firstSource, StringLookup.GetString(-766301285), string.Empty, 200);

            // The second source is filled the same way as the first but binds its own key and is
            // tagged 300.
            SettingComboBox2 secondSource = new SettingComboBox2();
            if (Mode == ECUSetting.ControllerId.Main)
            {
                Owner.AddPageEntries(secondSource, PageKind.Output);
            }
            else
            {
                Owner.FillChoices(secondSource);
            }
            secondSource.BindSetting(Owner.SettingsHandler[KeyPrefix + StringLookup.GetString(-766355941) + Index]);
            updater.Grid.CreateOneLineControl(secondSource, StringLookup.GetString(-766248323), string.Empty, 300);

            // A third source row exists only for non-Main controllers and is tagged 400.
            if (Mode != ECUSetting.ControllerId.Main)
            {
                SettingComboBox2 thirdSource = new SettingComboBox2();
                Owner.FillChoices(thirdSource);
                thirdSource.BindSetting(Owner.SettingsHandler[KeyPrefix + StringLookup.GetString(-766355928) + Index]);
                updater.Grid.CreateOneLineControl(thirdSource, StringLookup.GetString(-766350155), string.Empty, 400);
            }

            updater.Grid.AddGroup(StringLookup.GetString(-766356509) + Index + StringLookup.GetString(-766355931), false, false);

            // The action selector always offers 0, 1 and 255. Non-Main controllers also get 10,
            // 11, 101 and 102.
            SettingComboBox2 actionBox = new SettingComboBox2();
            actionBox.AddItem(StringLookup.GetString(-766355920), 0, (ParameterSlot)null);
            actionBox.AddItem(StringLookup.GetString(-766355717), 1, (ParameterSlot)null);
            actionBox.AddItem(StringLookup.GetString(-766052996), 255, (ParameterSlot)null);
            if (Mode != ECUSetting.ControllerId.Main)
            {
                actionBox.AddItem(StringLookup.GetString(-766355802), 10, (ParameterSlot)null);
                actionBox.AddItem(StringLookup.GetString(-766355634), 11, (ParameterSlot)null);
                actionBox.AddItem(StringLookup.GetString(-766355602), 101, (ParameterSlot)null);
                actionBox.AddItem(StringLookup.GetString(-766355595), 102, (ParameterSlot)null);
            }
            actionBox.BindSetting(Owner.SettingsHandler[KeyPrefix + StringLookup.GetString(-766355683) + Index]);
            updater.Grid.CreateOneLineControl(actionBox, StringLookup.GetString(-766355669), string.Empty, 200);

            // The target selector exists only for non-Main controllers. It offers 0, 10 and the
            // consecutive range 100–119, which is 22 items in all.
            if (Mode != ECUSetting.ControllerId.Main)
            {
                SettingComboBox2 targetBox = new SettingComboBox2();
                targetBox.AddItem(StringLookup.GetString(-765999985), 0, (ParameterSlot)null);
                targetBox.AddItem(StringLookup.GetString(-766355659), 10, (ParameterSlot)null);
                targetBox.AddItem(StringLookup.GetString(-766355502), 100, (ParameterSlot)null);
                targetBox.AddItem(StringLookup.GetString(-766355461), 101, (ParameterSlot)null);
                targetBox.AddItem(StringLookup.GetString(-766355580), 102, (ParameterSlot)null);
                targetBox.AddItem(StringLookup.GetString(-766355539), 103, (ParameterSlot)null);
                targetBox.AddItem(StringLookup.GetString(-766355530), 104, (ParameterSlot)null);
                targetBox.AddItem(StringLookup.GetString(-766355361), 105, (ParameterSlot)null);
                targetBox.AddItem(StringLookup.GetString(-766355336), 106, (ParameterSlot)null);
                targetBox.AddItem(StringLookup.GetString(-766355455), 107, (ParameterSlot)null);
                targetBox.AddItem(StringLookup.GetString(-766355414), 108, (ParameterSlot)null);
                targetBox.AddItem(StringLookup.GetString(-766355405), 109, (ParameterSlot)null);
                targetBox.AddItem(StringLookup.GetString(-766355235), 110, (ParameterSlot)null);
                targetBox.AddItem(StringLookup.GetString(-766355225), 111, (ParameterSlot)null);
                targetBox.AddItem(StringLookup.GetString(-766355327), 112, (ParameterSlot)null);
                targetBox.AddItem(StringLookup.GetString(-766355285), 113, (ParameterSlot)null);
                targetBox.AddItem(StringLookup.GetString(-766355275), 114, (ParameterSlot)null);
                targetBox.AddItem(StringLookup.GetString(-766355105), 115, (ParameterSlot)null);
                targetBox.AddItem(StringLookup.GetString(-766355079), 116, (ParameterSlot)null);
                targetBox.AddItem(StringLookup.GetString(-766355197), 117, (ParameterSlot)null);
                targetBox.AddItem(StringLookup.GetString(-766355155), 118, (ParameterSlot)null);
                targetBox.AddItem(StringLookup.GetString(-766355145), 119, (ParameterSlot)null);
                targetBox.BindSetting(Owner.SettingsHandler[KeyPrefix + StringLookup.GetString(-766354991) + Index]);
                updater.Grid.CreateOneLineControl(targetBox, StringLookup.GetString(-766354952), string.Empty, 200);
            }

            // Secondary and Tertiary get the same item list: 255 first, then 0–6. The 255 item
            // reuses the label lookup from the action selector.
            updater.SecondarySetting = new SettingComboBox2();
            updater.SecondarySetting.AddItem(StringLookup.GetString(-766052996), 255, (ParameterSlot)null);
            updater.SecondarySetting.AddItem(StringLookup.GetString(-765995513), 0, (ParameterSlot)null);
            updater.SecondarySetting.AddItem(StringLookup.GetString(-766355057), 1, (ParameterSlot)null);
            updater.SecondarySetting.AddItem(StringLookup.GetString(-766355047), 2, (ParameterSlot)null);
            updater.SecondarySetting.AddItem(StringLookup.GetString(-766355051), 3, (ParameterSlot)null);
            updater.SecondarySetting.AddItem(StringLookup.GetString(-766355040), 4, (ParameterSlot)null);
            updater.SecondarySetting.AddItem(StringLookup.GetString(-766355011), 5, (ParameterSlot)null);
            updater.SecondarySetting.AddItem(StringLookup.GetString(-766354872), 6, (ParameterSlot)null);
            // This key and the Tertiary key are KeyPrefix + Index + suffix, and only their
            // suffixes differ.
            updater.SecondarySetting.BindSetting(Owner.SettingsHandler[KeyPrefix + Index + StringLookup.GetString(-766354875)]);
            updater.Grid.CreateOneLineControl(updater.SecondarySetting, StringLookup.GetString(-766354840), string.Empty, 200);

            updater.TertiarySetting = new SettingComboBox2();
            updater.TertiarySetting.AddItem(StringLookup.GetString(-766052996), 255, (ParameterSlot)null);
            updater.TertiarySetting.AddItem(StringLookup.GetString(-765995513), 0, (ParameterSlot)null);
            updater.TertiarySetting.AddItem(StringLookup.GetString(-766355057), 1, (ParameterSlot)null);
            updater.TertiarySetting.AddItem(StringLookup.GetString(-766355047), 2, (ParameterSlot)null);
            updater.TertiarySetting.AddItem(StringLookup.GetString(-766355051), 3, (ParameterSlot)null);
            updater.TertiarySetting.AddItem(StringLookup.GetString(-766355040), 4, (ParameterSlot)null);
            updater.TertiarySetting.AddItem(StringLookup.GetString(-766355011), 5, (ParameterSlot)null);
            updater.TertiarySetting.AddItem(StringLookup.GetString(-766354872), 6, (ParameterSlot)null);
            updater.TertiarySetting.BindSetting(Owner.SettingsHandler[KeyPrefix + Index + StringLookup.GetString(-766354821)]);
            updater.Grid.CreateOneLineControl(updater.TertiarySetting, StringLookup.GetString(-766354930), string.Empty, 200);

            // The owner adds two more editors to the grid under ids 1000 and 1100. Their keys
            // follow the KeyPrefix + Index + suffix pattern, and Mode is passed along with true.
            Owner.AddSettingEditor(updater.Grid, StringLookup.GetString(-766354927), KeyPrefix + Index + StringLookup.GetString(-766354893), 1000, Mode, true);
            Owner.AddSettingEditor(updater.Grid, StringLookup.GetString(-766354737), KeyPrefix + Index + StringLookup.GetString(-766354719), 1100, Mode, true);

            // One delegate serves every trigger: each selector's loaded event and committed
            // selection, plus the handler finishing a load. The first call here uses Owner as
            // sender and EventArgs.Empty, so the flags are right before the user touches anything.
            // Nothing in this file unsubscribes these handlers.
            EventHandler refresh = updater.UpdateFlags;
            updater.PrimarySetting.GetSetting().SettingLoaded += refresh;
            updater.PrimarySetting.AddSelectionCommitted(refresh);
            updater.SecondarySetting.GetSetting().SettingLoaded += refresh;
            updater.SecondarySetting.AddSelectionCommitted(refresh);
            updater.TertiarySetting.GetSetting().SettingLoaded += refresh;
            updater.TertiarySetting.AddSelectionCommitted(refresh);
            Owner.SettingsHandler.LoadingCompleted += refresh;
            refresh(Owner, EventArgs.Empty);
        }
    }

    /// <summary>
    /// Holds a layout and its selectors so that HandleUpdate can recompute which numbered groups
    /// are visible. It resets all managed groups to hidden and then shows only the ones the current
    /// values call for.
    /// </summary>
    private sealed class PageState
    {
        /// <summary>
        /// The layout whose groups are shown and hidden by number.
        /// </summary>
        public SettingsLayout Visibility;
        /// <summary>
        /// Its value picks the branch in HandleUpdate: 1 and 111 show content, and any other value
        /// leaves every managed group hidden.
        /// </summary>
        public SettingComboBox2 ModeSelector;
        /// <summary>
        /// Read in ApplySubModes to choose between groups 21 and 22.
        /// </summary>
        public SettingComboBox2 SubModeSelector;
        /// <summary>
        /// Read in ApplySubModes: 0 shows group 151, and any other value shows 152.
        /// </summary>
        public SettingComboBox2 ChannelModeSelector;
        /// <summary>
        /// When nonzero under mode 1, group 101 is shown and ExtraSubSelector is consulted.
        /// </summary>
        public SettingComboBox2 ExtraSelector;
        public SettingComboBox2 ExtraSubSelector;
        /// <summary>
        /// Entry i controls group 1001 + i. For example, entry 2 with a nonzero value shows group
        /// 1003. The reset list covers 1001–1003.
        /// </summary>
        public List<SettingComboBox2> IndexedSelectors;
        /// <summary>
        /// Reached only through Context.Host.SettingsHandler, to test whether a load is running.
        /// </summary>
        public FormContext4 Context;

        /// <summary>
        /// Recomputes group visibility from the current selector values and lays the page out
        /// again.
        /// </summary>
        internal void HandleUpdate(object sender, EventArgs e)
        {
            // While the handler is loading, the call returns without touching visibility, so the
            // layout keeps its previous state until a later call.
            if (Context.Host.SettingsHandler.IsLoading)
            {
                return;
            }

            // Every group any branch below can show is hidden first. Without this, groups from a
            // previously chosen mode would stay visible after switching.
            int[] groups = { 1001, 1002, 1003, 1, 10, 11, 21, 22, 151, 152, 101, 102 };
            foreach (int group in groups)
            {
                Visibility.HideGroup(group);
            }

            // Mode 1 shows groups 1 and 11, the sub-mode groups, the extras and the indexed
            // groups. Mode 111 shows groups 1 and 10 and the sub-mode groups. Any other value
            // keeps everything hidden.
            int mode = ModeSelector.GetSetting().ValueIntNoScaleNativeUnit;
            if (mode == 1)
            {
                Visibility.ShowGroup(1);
                Visibility.HideGroup(10);
                Visibility.ShowGroup(11);
                ApplySubModes();

                // Group 102 depends on both selectors. For example, extra = 1 and sub = 0 shows
                // only 101, and extra = 0 shows neither, whatever the sub value is.
                if (ExtraSelector.GetSetting().ValueIntNoScaleNativeUnit != 0)
                {
                    Visibility.ShowGroup(101);
                    if (ExtraSubSelector.GetSetting().ValueIntNoScaleNativeUnit != 0)
                    {
                        Visibility.ShowGroup(102);
                    }
                }

                // Only under mode 1 does each nonzero indexed selector reveal its own group.
                for (int i = 0; i < IndexedSelectors.Count; i++)
                {
                    if (IndexedSelectors[i].GetSetting().ValueIntNoScaleNativeUnit != 0)
                    {
                        Visibility.ShowGroup(1001 + i);
                    }
                }
            }
            else if (mode == 111)
            {
                // Mode 111 shows group 10 but not 11, and it skips the extras and indexed groups.
                Visibility.ShowGroup(1);
                Visibility.ShowGroup(10);
                ApplySubModes();
            }

            // Relayout runs once, after all the toggles, so the page is arranged for the final set
            // of visible groups.
            Visibility.Relayout();
        }

        /// <summary>
        /// Shared by modes 1 and 111. It shows at most one of groups 21 and 22, and exactly one of
        /// groups 151 and 152.
        /// </summary>
        private void ApplySubModes()
        {
            // Sub-mode 0 hides both 21 and 22, 1 shows only 21, and 2 shows only 22. Any other
            // value changes neither, and both are already hidden by the reset.
            int subMode = SubModeSelector.GetSetting().ValueIntNoScaleNativeUnit;
            if (subMode == 0)
            {
                Visibility.HideGroup(21);
                Visibility.HideGroup(22);
            }
            else if (subMode == 1)
            {
                Visibility.ShowGroup(21);
                Visibility.HideGroup(22);
            }
            else if (subMode == 2)
            {
                Visibility.HideGroup(21);
                Visibility.ShowGroup(22);
            }

            // Zero shows 151 and hides 152. Every nonzero value does the reverse.
            if (ChannelModeSelector.GetSetting().ValueIntNoScaleNativeUnit == 0)
            {
                Visibility.ShowGroup(151);
                Visibility.HideGroup(152);
            }
            else
            {
                Visibility.HideGroup(151);
                Visibility.ShowGroup(152);
            }
        }
    }

    /// <summary>
    /// Builds the buttons page. Device is the panel the layout is built on, Owner supplies the
    /// settings handler, and Mode selects which controller's copy of each setting is bound.
    /// </summary>
    private sealed class ButtonGroupBuilder
    {
        public DataPanel Device;
        public SettingsForm2 Owner;
        public ECUSetting.ControllerId Mode;

        /// <summary>
        /// The ButtonsContext keeps the layout and the first selector so that its OnLoadCompleted
        /// method can refresh the page after any change.
        /// </summary>
        internal void HandleButtonGroupLoad(object sender, EventArgs e)
        {
            ButtonsContext buttons = new ButtonsContext();
            buttons.context = this;
            buttons.panel = new SettingsLayout(Device);
            buttons.panel.AddGroup(StringLookup.GetString(-766361022), false, false);

            buttons.control = new SettingComboBox2();
            buttons.control.AddItem(StringLookup.GetString(-766360981), 0, (ParameterSlot)null);
            buttons.control.AddItem(StringLookup.GetString(-766360968), 1, (ParameterSlot)null);
            // This indexer takes Mode as well as the key, so every row on this page binds the
            // setting of the chosen controller.
            buttons.control.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766361073), Mode]);
            buttons.panel.AddOneLineControl(buttons.control, StringLookup.GetString(-766248163), string.Empty);

            EcuSettingInput delayInput = new EcuSettingInput();
            delayInput.Bind(Owner.SettingsHandler[StringLookup.GetString(-766361042), Mode]);
            // Unlike AddOneLineControl, CreateOneLineControl also takes a second text and a
            // numeric id, 102 here.
            buttons.panel.CreateOneLineControl(delayInput, StringLookup.GetString(-766361378), StringLookup.GetString(-766087857), 102);

            buttons.panel.AddGroup(StringLookup.GetString(-766360884), false, false);

            SettingComboBox2 typeBox = new SettingComboBox2();
            // The type selector's values start at 1 (1 and 2), unlike the 0-based selectors
            // elsewhere.
            typeBox.AddItem(StringLookup.GetString(-766360880), 1, (ParameterSlot)null);
            typeBox.AddItem(StringLookup.GetString(-766360836), 2, (ParameterSlot)null);
            typeBox.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766360920), Mode]);
            buttons.panel.AddOneLineControl(typeBox, StringLookup.GetString(-766360906), string.Empty);

            EcuSettingInput firstInput = new EcuSettingInput();
            firstInput.Bind(Owner.SettingsHandler[StringLookup.GetString(-766360752), Mode]);
            // Both type-dependent inputs share id 200.
            buttons.panel.CreateOneLineControl(firstInput, StringLookup.GetString(-766360708), StringLookup.GetString(-766360818), 200);

            EcuSettingInput secondInput = new EcuSettingInput();
            secondInput.Bind(Owner.SettingsHandler[StringLookup.GetString(-766360802), Mode]);
            buttons.panel.CreateOneLineControl(secondInput, StringLookup.GetString(-766360773), string.Empty, 200);

            // The refresh runs on loads and committed changes of the first selector and the type
            // selector, when the handler finishes loading, and once right away.
            EventHandler refresh = buttons.OnLoadCompleted;
            buttons.control.GetSetting().SettingLoaded += refresh;
            buttons.control.AddSelectionCommitted(refresh);
            typeBox.GetSetting().SettingLoaded += refresh;
            typeBox.AddSelectionCommitted(refresh);
            Owner.SettingsHandler.LoadingCompleted += refresh;
            refresh(Owner, EventArgs.Empty);
        }
    }

    /// <summary>
    /// Builds the status page. Its keys are plain strings with no Mode, so it binds a single shared
    /// set of settings.
    /// </summary>
    private sealed class StatusPanelBuilder
    {
        public DataPanel Device;
        public SettingsForm2 Owner;

        internal void HandleStatusPanelLoad(object sender, EventArgs e)
        {
            // PairUpdater keeps the layout (Mask) and EnableSetting for its OnSettingChanged
            // refresh.
            PairUpdater pair = new PairUpdater();
            pair.Owner = this;
            pair.Mask = new SettingsLayout(Device);
            pair.Mask.AddGroup(StringLookup.GetString(-766171791), false, false);

            SettingComboBox2 sourceBox = new SettingComboBox2();
            sourceBox.AddItem(StringLookup.GetString(-766160180), 0, (ParameterSlot)null);
            sourceBox.AddItem(StringLookup.GetString(-766410559), 1, (ParameterSlot)null);
            sourceBox.AddItem(StringLookup.GetString(-766410513), 2, (ParameterSlot)null);
            sourceBox.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766410584)]);
            pair.Mask.AddOneLineControl(sourceBox, StringLookup.GetString(-766410567), string.Empty);

            EcuSettingInput rateInput = new EcuSettingInput();
            rateInput.Bind(Owner.SettingsHandler[StringLookup.GetString(-766410427)]);
            pair.Mask.CreateOneLineControl(rateInput, StringLookup.GetString(-766257354), StringLookup.GetString(-766299934), 1);

            pair.Mask.AddGroup(StringLookup.GetString(-766410387), false, false);

            // EnableSetting offers 0, 1 and 2 and is the only selector on this page that triggers
            // a refresh.
            pair.EnableSetting = new SettingComboBox2();
            pair.EnableSetting.AddItem(StringLookup.GetString(-766410381), 0, (ParameterSlot)null);
            pair.EnableSetting.AddItem(StringLookup.GetString(-766410449), 1, (ParameterSlot)null);
            pair.EnableSetting.AddItem(StringLookup.GetString(-766410297), 2, (ParameterSlot)null);
            pair.EnableSetting.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766410253)]);
            pair.Mask.AddOneLineControl(pair.EnableSetting, StringLookup.GetString(-766410362), StringLookup.GetString(-766410321));

            EcuSettingInput lowInput = new EcuSettingInput();
            lowInput.Bind(Owner.SettingsHandler[StringLookup.GetString(-766410162)]);
            // The low and high inputs are tagged 101 and 102. The other inputs here are tagged 1.
            pair.Mask.CreateOneLineControl(lowInput, StringLookup.GetString(-766323619), StringLookup.GetString(-766410136), 101);

            EcuSettingInput highInput = new EcuSettingInput();
            highInput.Bind(Owner.SettingsHandler[StringLookup.GetString(-766410224)]);
            pair.Mask.CreateOneLineControl(highInput, StringLookup.GetString(-766410203), StringLookup.GetString(-766410034), 102);

            EcuSettingInput delayInput = new EcuSettingInput();
            delayInput.Bind(Owner.SettingsHandler[StringLookup.GetString(-766410024)]);
            pair.Mask.CreateOneLineControl(delayInput, StringLookup.GetString(-766410004), StringLookup.GetString(-766087857), 1);

            pair.Mask.AddGroup(StringLookup.GetString(-766409999), false, false);

            EcuSettingInput holdInput = new EcuSettingInput();
            holdInput.Bind(Owner.SettingsHandler[StringLookup.GetString(-766410088)]);
            pair.Mask.CreateOneLineControl(holdInput, StringLookup.GetString(-766410080), StringLookup.GetString(-766087857), 1);

            // Changes to the source selector do not trigger a refresh. Only EnableSetting changes,
            // its loads and the handler's loading-completed event do, plus the call right away.
            EventHandler refresh = pair.OnSettingChanged;
            pair.EnableSetting.AddSelectionCommitted(refresh);
            pair.EnableSetting.GetSetting().SettingLoaded += refresh;
            Owner.SettingsHandler.LoadingCompleted += refresh;
            refresh(Owner, EventArgs.Empty);
        }
    }

    /// <summary>
    /// Sixteen independent booleans, each false until set, exposed through get/set method pairs
    /// with no other logic.
    /// </summary>
    private sealed class StateFlags
    {
        private bool stateFlag01;
        private bool stateFlag02;
        private bool stateFlag03;
        private bool stateFlag04;
        private bool stateFlag05;
        private bool stateFlag06;
        private bool stateFlag07;
        private bool stateFlag08;
        private bool stateFlag09;
        private bool stateFlag10;
        private bool stateFlag11;
        private bool stateFlag12;
        private bool stateFlag13;
        private bool stateFlag14;
        private bool stateFlag15;
        private bool stateFlag16;

        public bool GetStateFlag01() { return stateFlag01; }
        public void SetStateFlag01(bool value) { stateFlag01 = value; }
        public bool GetStateFlag02() { return stateFlag02; }
        public void SetStateFlag02(bool value) { stateFlag02 = value; }
        public bool GetStateFlag03() { return stateFlag03; }
        public void SetStateFlag03(bool value) { stateFlag03 = value; }
        public bool GetStateFlag04() { return stateFlag04; }
        public void SetStateFlag04(bool value) { stateFlag04 = value; }
        public bool GetStateFlag05() { return stateFlag05; }
        public void SetStateFlag05(bool value) { stateFlag05 = value; }
        public bool GetStateFlag06() { return stateFlag06; }
        public void SetStateFlag06(bool value) { stateFlag06 = value; }
        public bool GetStateFlag07() { return stateFlag07; }
        public void SetStateFlag07(bool value) { stateFlag07 = value; }
        public bool GetStateFlag08() { return stateFlag08; }
        public void SetStateFlag08(bool value) { stateFlag08 = value; }
        public bool GetStateFlag09() { return stateFlag09; }
        public void SetStateFlag09(bool value) { stateFlag09 = value; }
        public bool GetStateFlag10() { return stateFlag10; }
        public void SetStateFlag10(bool value) { stateFlag10 = value; }
        public bool GetStateFlag11() { return stateFlag11; }
        public void SetStateFlag11(bool value) { stateFlag11 = value; }
        public bool GetStateFlag12() { return stateFlag12; }
        public void SetStateFlag12(bool value) { stateFlag12 = value; }
        public bool GetStateFlag13() { return stateFlag13; }
        public void SetStateFlag13(bool value) { stateFlag13 = value; }
        public bool GetStateFlag14() { return stateFlag14; }
        public void SetStateFlag14(bool value) { stateFlag14 = value; }
        public bool GetStateFlag15() { return stateFlag15; }
        public void SetStateFlag15(bool value) { stateFlag15 = value; }
        public bool GetStateFlag16() { return stateFlag16; }
        public void SetStateFlag16(bool value) { stateFlag16 = value; }
    }

    /// <summary>
    /// Builds a page of an enable selector, a mode selector, one value input and a settings table.
    /// </summary>
    private sealed class DialogBuilder
    {
        public DataPanel Device;
        public SettingsForm2 Owner;

        internal void HandleDialogLoad(object sender, EventArgs e)
        {
            // DialogContext keeps the layout and ModeSelector for UpdateVisibility.
            DialogContext dialog = new DialogContext();
            dialog.Owner = this;
            dialog.Layout = new SettingsLayout(Device);
            dialog.Layout.AddGroup(StringLookup.GetString(-766322342), false, false);

            SettingComboBox2 enableBox = new SettingComboBox2();
            enableBox.AddItem(StringLookup.GetString(-766301270), 0, (ParameterSlot)null);
            enableBox.AddItem(StringLookup.GetString(-766300574), 1, (ParameterSlot)null);
            enableBox.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766322321)]);
            dialog.Layout.AddOneLineControl(enableBox, StringLookup.GetString(-766322431), string.Empty);

            dialog.ModeSelector = new SettingComboBox2();
            dialog.ModeSelector.AddItem(StringLookup.GetString(-766273922), 0, (ParameterSlot)null);
            dialog.ModeSelector.AddItem(StringLookup.GetString(-766098867), 1, (ParameterSlot)null);
            dialog.ModeSelector.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766322396)]);
            dialog.Layout.AddOneLineControl(dialog.ModeSelector, StringLookup.GetString(-766322213), string.Empty);

            EcuSettingInput valueInput = new EcuSettingInput();
            valueInput.Bind(Owner.SettingsHandler[StringLookup.GetString(-766322188)]);
            // The value input reuses the mode selector's label lookup and is tagged 1.
            dialog.Layout.CreateOneLineControl(valueInput, StringLookup.GetString(-766322213), StringLookup.GetString(-766087857), 1);

            // The owner builds the table from a key and this layout. It is then added with three
            // more texts and a trailing 2.
            SettingsDisplayControl table = Owner.CreateSettingBinding(StringLookup.GetString(-766322286), dialog.Layout);
            dialog.Layout.AddTableControl(table, StringLookup.GetString(-766322213), StringLookup.GetString(-766277797), StringLookup.GetString(-766098938), StringLookup.GetString(-766098914), 2);

            // Only the mode selector's loads and commits, plus loading-completed, drive
            // UpdateVisibility.
            EventHandler refresh = dialog.UpdateVisibility;
            dialog.ModeSelector.GetSetting().SettingLoaded += refresh;
            dialog.ModeSelector.AddSelectionCommitted(refresh);
            Owner.SettingsHandler.LoadingCompleted += refresh;
            // Unlike the other builders, this one lays the page out before the first refresh.
            dialog.Layout.Relayout();
            refresh(Owner, EventArgs.Empty);
        }
    }

    /// <summary>
    /// Builds the range page. Its helper RangeFillHandler reacts to the Mode and MaxSetting
    /// selectors through FillRangeItems.
    /// </summary>
    private sealed class RangeHost
    {
        public DataPanel Device;
        public SettingsForm2 Owner;

        internal void HandleReportLoad(object sender, EventArgs e)
        {
            RangeFillHandler range = new RangeFillHandler();
            range.Host = this;
            range.Builder = new SettingsLayout(Device);
            range.Builder.AddGroup(StringLookup.GetString(-766260894), false, false);

            range.MaxSetting = new SettingComboBox2();
            // MaxSetting offers values 3 through 8, six items. A value of 1 or 2 cannot be chosen
            // from this list.
            range.MaxSetting.AddItem(StringLookup.GetString(-766300408), 3, (ParameterSlot)null);
            range.MaxSetting.AddItem(StringLookup.GetString(-766300416), 4, (ParameterSlot)null);
            range.MaxSetting.AddItem(StringLookup.GetString(-766300392), 5, (ParameterSlot)null);
            range.MaxSetting.AddItem(StringLookup.GetString(-766300400), 6, (ParameterSlot)null);
            range.MaxSetting.AddItem(StringLookup.GetString(-766300376), 7, (ParameterSlot)null);
            range.MaxSetting.AddItem(StringLookup.GetString(-766300384), 8, (ParameterSlot)null);
            range.MaxSetting.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766277531)]);
            range.Builder.AddOneLineControl(range.MaxSetting, StringLookup.GetString(-766277630), StringLookup.GetString(-766277613));

            // All eight step rows are always created, whatever MaxSetting holds. Step n binds the
            // key prefix followed by n, for example prefix + "5", and is tagged 1000 + n, so
            // 1001–1008.
            for (int step = 1; step <= 8; step++)
            {
                // The switch covers every step from 1 to 8, so the empty default is always
                // replaced.
                string label = string.Empty;
                switch (step)
                {
                    case 1: label = StringLookup.GetString(-766277581); break;
                    case 2: label = StringLookup.GetString(-766277438); break;
                    case 3: label = StringLookup.GetString(-766277423); break;
                    case 4: label = StringLookup.GetString(-766277408); break;
                    case 5: label = StringLookup.GetString(-766277377); break;
                    case 6: label = StringLookup.GetString(-766277490); break;
                    case 7: label = StringLookup.GetString(-766277475); break;
                    case 8: label = StringLookup.GetString(-766277460); break;
                }

                EcuSettingInput stepInput = new EcuSettingInput();
                stepInput.Bind(Owner.SettingsHandler[StringLookup.GetString(-766277445) + step]);
                // The shown label is the step label plus a fixed suffix.
                range.Builder.CreateOneLineControl(stepInput, label + StringLookup.GetString(-766260781), string.Empty, 1000 + step);
            }

            range.Builder.AddGroup(StringLookup.GetString(-766277307), false, false);

            // The two enable selectors use the same off/on item pair (0 and 1) as the dialog
            // page's enable selector.
            SettingComboBox2 firstEnable = new SettingComboBox2();
            firstEnable.AddItem(StringLookup.GetString(-766301270), 0, (ParameterSlot)null);
            firstEnable.AddItem(StringLookup.GetString(-766300574), 1, (ParameterSlot)null);
            firstEnable.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766277269)]);
            range.Builder.AddOneLineControl(firstEnable, StringLookup.GetString(-766277363), string.Empty);

            EcuSettingInput firstValue = new EcuSettingInput();
            firstValue.Bind(Owner.SettingsHandler[StringLookup.GetString(-766277319)]);
            range.Builder.AddOneLineControl(firstValue, StringLookup.GetString(-766277158), StringLookup.GetString(-766119773));

            range.Builder.AddGroup(StringLookup.GetString(-766277146), false, false);

            SettingComboBox2 secondEnable = new SettingComboBox2();
            secondEnable.AddItem(StringLookup.GetString(-766301270), 0, (ParameterSlot)null);
            secondEnable.AddItem(StringLookup.GetString(-766300574), 1, (ParameterSlot)null);
            secondEnable.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766277236)]);
            range.Builder.AddOneLineControl(secondEnable, StringLookup.GetString(-766277202), string.Empty);

            EcuSettingInput secondValue = new EcuSettingInput();
            secondValue.Bind(Owner.SettingsHandler[StringLookup.GetString(-766277030)]);
            range.Builder.AddOneLineControl(secondValue, StringLookup.GetString(-766276997), StringLookup.GetString(-766119773));

            range.Builder.AddGroup(StringLookup.GetString(-766277113), false, false);

            SettingComboBox2 outputBox = new SettingComboBox2();
            outputBox.AddItem(StringLookup.GetString(-766277086), 0, (ParameterSlot)null);
            outputBox.AddItem(StringLookup.GetString(-766276900), 1, (ParameterSlot)null);
            outputBox.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766276989)]);
            // The output selector is the only row in these later groups added with an id, tagged
            // 1.
            range.Builder.CreateOneLineControl(outputBox, StringLookup.GetString(-766248163), string.Empty, 1);

            EcuSettingInput outputValue = new EcuSettingInput();
            outputValue.Bind(Owner.SettingsHandler[StringLookup.GetString(-766276945)]);
            range.Builder.AddOneLineControl(outputValue, StringLookup.GetString(-766278829), StringLookup.GetString(-766000775));

            range.Builder.AddGroup(StringLookup.GetString(-766276790), false, false);

            // range.Mode offers 0 and 1 and is kept on the helper so FillRangeItems can read it.
            range.Mode = new SettingComboBox2();
            range.Mode.AddItem(StringLookup.GetString(-766098867), 0, (ParameterSlot)null);
            range.Mode.AddItem(StringLookup.GetString(-766276759), 1, (ParameterSlot)null);
            range.Mode.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766276749)]);
            range.Builder.AddOneLineControl(range.Mode, StringLookup.GetString(-766276847), string.Empty);

            // The table is built by the owner from its own key and added to the layout with a
            // trailing 12.
            SettingsDisplayControl table = Owner.CreateSettingBinding(StringLookup.GetString(-766093562), range.Builder);
            range.Builder.AddTableControl(table, StringLookup.GetString(-766276790), StringLookup.GetString(-766278493), StringLookup.GetString(-766098938), StringLookup.GetString(-766098914), 12);

            // FillRangeItems runs when Mode or MaxSetting loads or changes, after the handler
            // finishes loading, and once right away.
            EventHandler refresh = range.FillRangeItems;
            range.Mode.GetSetting().SettingLoaded += refresh;
            range.Mode.AddSelectionCommitted(refresh);
            range.MaxSetting.GetSetting().SettingLoaded += refresh;
            range.MaxSetting.AddSelectionCommitted(refresh);
            Owner.SettingsHandler.LoadingCompleted += refresh;
            refresh(Owner, EventArgs.Empty);
        }
    }

    private sealed partial class AlarmPageState
    {
        /// <summary>
        /// Device and Owner are the same pair of fields the other builders carry: the panel to lay
        /// out and the owning form.
        /// </summary>
        public DataPanel Device;
        public SettingsForm2 Owner;
    }
}
