/*
 * Builds several pages of a Windows Forms settings dialog by stacking labelled editors into
 * SettingsLayout instances. Each editor is bound to an entry of the owner's SettingsHandler, found
 * by a key assembled from looked-up text and builder fields. Each page-load method creates a
 * helper object, fills that helper's layout group by group, then subscribes one refresh handler to
 * selection commits, per-setting SettingLoaded events and the SettingsHandler's LoadingCompleted
 * event. It then calls the handler once directly, so the first display reflects the stored values.
 * Two small handler classes re-lay out a panel only while the SettingsHandler is not loading, and
 * ChannelPageBuilder can queue a command to the main controller from a button that starts hidden.
 * Because every key is built by concatenation, the Name, Prefix and Index fields must be set
 * before the page-load event fires.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using FenleLin.ECUCom;

public sealed partial class SettingsForm2 : Form
{
    private sealed partial class CommandArgs
    {
        /// <summary>
        /// Page-load handler for one indexed entry. It fills a single layout with a type combo, a
        /// mode combo, one value input, a group of four numbered inputs and four per-channel
        /// groups, and then wires ChannelUpdateHandler2.RefreshChannels to every combo that can
        /// change the page. The helper object outlives this call, keeping the layout, the type
        /// combo and the list of channel combos so the refresh handler can reach them later.
        /// </summary>
        internal void OnPageLoad(object e, EventArgs p)
        {
            ChannelUpdateHandler2 update = new ChannelUpdateHandler2();
            // The helper gets a back-reference to this instance, so its handler can read the same
            // Name, Index and owner fields used to build the keys here.
            update.host = this;
            // Every control on this page goes into this one layout, created over this.Connection;
            // AddGroup must come before the rows that belong to that group.
            update.layout = new SettingsLayout(this.Connection);
            update.layout.AddGroup(this.Key, false, false);
            update.cell = new SettingComboBox2();
            // Item values 2, 3 and 4 are offered for every controller type; the extra values 12 to
            // 14 below are added only when ECUType is not MAINECU.
            update.cell.AddItem(StringLookup.GetString(-766429714), 2, (ParameterSlot)null);
            update.cell.AddItem(StringLookup.GetString(-766429816), 3, (ParameterSlot)null);
            update.cell.AddItem(StringLookup.GetString(-766429806), 4, (ParameterSlot)null);
            bool flag = this.ECUType != ECUSetting.ControllerId.MAINECU;
            if (flag)
            {
                update.cell.AddItem(StringLookup.GetString(-766429764), 12, (ParameterSlot)null);
                update.cell.AddItem(StringLookup.GetString(-766429625), 13, (ParameterSlot)null);
                update.cell.AddItem(StringLookup.GetString(-766429598), 14, (ParameterSlot)null);
            }
            // The key is Name + separator text + Index + suffix text, and the same
            // Name/separator/Index prefix recurs in nearly every key on this page. For example,
            // Index 2 yields Name + separator + "2" + suffix. Changing the prefix moves all
            // bindings at once. This combo is kept in update.cell because the refresh handler is
            // attached to its setting further down.
            update.cell.BindSetting(this.Owner.SettingsHandler[this.Name + StringLookup.GetString(-766429683) + this.Index.ToString() + StringLookup.GetString(-766429678)]);
            update.layout.AddOneLineControl(update.cell, StringLookup.GetString(-766429659), string.Empty);
            SettingComboBox2 modeBox = new SettingComboBox2();
            modeBox.AddItem(StringLookup.GetString(-766429641), 0, (ParameterSlot)null);
            modeBox.AddItem(StringLookup.GetString(-766429500), 1, (ParameterSlot)null);
            // Two-item combo with values 0 and 1, bound under the same indexed prefix with its own
            // suffix.
            modeBox.BindSetting(this.Owner.SettingsHandler[this.Name + StringLookup.GetString(-766429683) + this.Index.ToString() + StringLookup.GetString(-766369740)]);
            update.layout.AddOneLineControl(modeBox, StringLookup.GetString(-766429485), string.Empty);
            // On MAINECU the input is bound to a per-index key. On other controllers the key is
            // Name + suffix with no Index, so every index sharing this Name edits one common
            // setting there.
            bool flag2 = this.ECUType == ECUSetting.ControllerId.MAINECU;
            if (flag2)
            {
                EcuSettingInput input = new EcuSettingInput();
                input.Bind(this.Owner.SettingsHandler[this.Name + StringLookup.GetString(-766429683) + this.Index.ToString() + StringLookup.GetString(-766271498)]);
                update.layout.AddOneLineControl(input, StringLookup.GetString(-766429444), StringLookup.GetString(-766087857));
            }
            else
            {
                EcuSettingInput input2 = new EcuSettingInput();
                input2.Bind(this.Owner.SettingsHandler[this.Name + StringLookup.GetString(-766429567)]);
                update.layout.AddOneLineControl(input2, StringLookup.GetString(-766429444), StringLookup.GetString(-766087857));
            }
            // Second group: one value input followed by four numbered inputs.
            update.layout.AddGroup(StringLookup.GetString(-766429525), false, false);
            EcuSettingInput input3 = new EcuSettingInput();
            input3.Bind(this.Owner.SettingsHandler[this.Name + StringLookup.GetString(-766429683) + this.Index.ToString() + StringLookup.GetString(-766429509)]);
            update.layout.AddOneLineControl(input3, StringLookup.GetString(-766429372), StringLookup.GetString(-766429334));
            // Runs num from 1 to 4, stopping when num exceeds 4, and adds one row per pass. The
            // number is inserted into both the key (between two suffixes) and the row label. The
            // last argument, 100 + num, gives 101 to 104. For num = 3, the row gets 103, the same
            // number used for channel 3's combo, control button and two-item combo in the next
            // loop.
            int num = 1;
            while (true)
            {
                int num2 = num;
                int num3 = 4;
                if (num2 > num3)
                {
                    break;
                }
                EcuSettingInput input4 = new EcuSettingInput();
                input4.Bind(this.Owner.SettingsHandler[this.Name + StringLookup.GetString(-766429683) + this.Index.ToString() + StringLookup.GetString(-766299510) + num.ToString() + StringLookup.GetString(-766429340)]);
                update.layout.CreateOneLineControl(input4, StringLookup.GetString(-766350401) + num.ToString() + StringLookup.GetString(-766429322), StringLookup.GetString(-766429334), 100 + num);
                num++;
            }
            // The list is created before the channel loop so that each channel combo can be
            // collected and subscribed to the refresh handler after all rows exist.
            update.cells = new List<SettingComboBox2>();
            int num4 = 1;
            while (true)
            {
                int num5 = num4;
                int num6 = 4;
                if (num5 > num6)
                {
                    break;
                }
                // Each of the four channels gets its own group, titled with fixed text followed by
                // the channel number.
                update.layout.AddGroup(StringLookup.GetString(-766429434) + num4.ToString(), false, false);
                SettingComboBox2 channelBox = new SettingComboBox2();
                // The item source depends on the controller type. MAINECU fills the combo through
                // AddPageEntries with PageKind.Outputs; other types fill it through FillChoices.
                bool flag3 = this.ECUType == ECUSetting.ControllerId.MAINECU;
                if (flag3)
                {
                    this.Owner.AddPageEntries(channelBox, SettingsForm2.PageKind.Outputs);
                }
                else
                {
                    this.Owner.FillChoices(channelBox);
                }
                // Channel keys follow the pattern Name + separator + Index + part + channel number
                // + suffix, so channel 4 of Index 1 ends in "1", part, "4", suffix.
                channelBox.BindSetting(this.Owner.SettingsHandler[this.Name + StringLookup.GetString(-766429683) + this.Index.ToString() + StringLookup.GetString(-766299510) + num4.ToString() + StringLookup.GetString(-766365870)]);
                update.layout.CreateOneLineControl(channelBox, StringLookup.GetString(-766429434) + num4.ToString(), string.Empty, 100 + num4);
                // The control button is given the same layout and the same number (100 + num4) as
                // the channel row it belongs to.
                this.Owner.AddControlButton(channelBox, this.Connection, update.layout, 100 + num4);
                // Only the channel combos are collected; the two-item and status combos below do
                // not trigger the refresh handler.
                update.cells.Add(channelBox);
                SettingComboBox2 polarityBox = new SettingComboBox2();
                polarityBox.AddItem(StringLookup.GetString(-766429418), 0, (ParameterSlot)null);
                polarityBox.AddItem(StringLookup.GetString(-766429382), 1, (ParameterSlot)null);
                polarityBox.BindSetting(this.Owner.SettingsHandler[this.Name + StringLookup.GetString(-766429683) + this.Index.ToString() + StringLookup.GetString(-766299510) + num4.ToString() + StringLookup.GetString(-766429236)]);
                // Shares number 100 + num4 with the channel row and with the numbered input of the
                // same index from the previous loop.
                update.layout.CreateOneLineControl(polarityBox, StringLookup.GetString(-766429219), string.Empty, 100 + num4);
                SettingComboBox2 statusBox = new SettingComboBox2();
                // The combo's items come from WriteStatusLines, called with false. Its row uses
                // 200 + num4 (201 to 204), which keeps it apart from the 101 to 104 rows.
                SettingsForm2.WriteStatusLines(statusBox, false);
                statusBox.BindSetting(this.Owner.SettingsHandler[this.Name + StringLookup.GetString(-766429683) + this.Index.ToString() + StringLookup.GetString(-766299510) + num4.ToString() + StringLookup.GetString(-766429216)]);
                update.layout.CreateOneLineControl(statusBox, StringLookup.GetString(-766248430), string.Empty, 200 + num4);
                num4++;
            }
            // A single delegate instance is reused for every subscription, so the same refresh
            // runs whichever source fires.
            EventHandler eventHandler = new EventHandler(update.RefreshChannels);
            // Both paths are needed. SettingLoaded covers values pushed into the setting, and the
            // selection-commit hook covers the user picking an item in the combo.
            update.cell.GetSetting().SettingLoaded += eventHandler;
            update.cell.AddSelectionCommitted(eventHandler);
            // The enumerator is explicit inside a using block, so it is disposed when the loop
            // ends. Each collected channel combo gets the same two subscriptions as the type
            // combo.
            using (List<SettingComboBox2>.Enumerator enumerator = update.cells.GetEnumerator())
            {
                while (true)
                {
                    bool flag4 = enumerator.MoveNext();
                    if (!flag4)
                    {
                        break;
                    }
                    SettingComboBox2 item = enumerator.Current;
                    item.GetSetting().SettingLoaded += eventHandler;
                    item.AddSelectionCommitted(eventHandler);
                }
            }
            // LoadingCompleted lets the handler run once more after a bulk load, when per-setting
            // events may have arrived while IsLoading was true.
            this.Owner.SettingsHandler.LoadingCompleted += eventHandler;
            // The direct call, with the owner as sender and EventArgs.Empty, computes the initial
            // page state right away instead of waiting for the first event.
            eventHandler(this.Owner, EventArgs.Empty);
        }
    }

    /// <summary>
    /// Pairs a layout with the LaunchNodeState whose owner supplies the SettingsHandler; its
    /// handler only re-lays out the panel.
    /// </summary>
    private sealed class ConfigPanelState
    {
        public SettingsLayout Panel;
        public SettingsForm2.LaunchNodeState Source;

        /// <summary>
        /// Relayout is skipped while SettingsHandler.IsLoading is true, so a burst of load events
        /// does not re-lay out the panel once per setting. It happens on the first call made while
        /// not loading.
        /// </summary>
        internal void OnLoadingCheck(object e, EventArgs p)
        {
            bool isLoading = this.Source.Owner.SettingsHandler.IsLoading;
            if (!isLoading)
            {
                this.Panel.Relayout();
            }
        }
    }

    /// <summary>
    /// Prefix is concatenated into every key and group title built by OnChannelLoad; Index is read
    /// only by OnSelectClick.
    /// </summary>
    private sealed class ChannelPageBuilder
    {
        public DataPanel Connection;
        public string Prefix;
        public SettingsForm2 Owner;
        public int Index;

        /// <summary>
        /// Builds a multi-group page for the channel named by Prefix. Ten selector combos are
        /// stored on the ChannelGroupUpdater (SwitchOne to SwitchTen), and every other editor stays
        /// a local variable. At the end, ChannelGroupUpdater.OnModeChanged is wired to all ten
        /// selectors and to LoadingCompleted, then called once.
        /// </summary>
        internal void OnChannelLoad(object e, EventArgs p)
        {
            ChannelGroupUpdater group = new ChannelGroupUpdater();
            group.Context = this;
            group.Builder = new SettingsLayout(this.Connection);
            // Group titles are fixed text + Prefix + fixed text; each later AddGroup starts a new
            // group using the same pattern.
            group.Builder.AddGroup(StringLookup.GetString(-766410057) + this.Prefix + StringLookup.GetString(-766356495), false, false);
            group.SwitchSix = new SettingComboBox2();
            group.SwitchSix.AddItem(StringLookup.GetString(-766409916), 0, (ParameterSlot)null);
            group.SwitchSix.AddItem(StringLookup.GetString(-766409863), 1, (ParameterSlot)null);
            // Most keys here are fixed text + Prefix + suffix. Some, such as SwitchTwo's below,
            // are fixed text + Prefix with nothing after it, so Prefix must work as both a middle
            // part and an ending of a key.
            group.SwitchSix.BindSetting(this.Owner.SettingsHandler[StringLookup.GetString(-766409957) + this.Prefix + StringLookup.GetString(-766409940)]);
            group.Builder.AddOneLineControl(group.SwitchSix, StringLookup.GetString(-766409923), string.Empty);
            group.SwitchTwo = new SettingComboBox2();
            group.SwitchTwo.AddItem(StringLookup.GetString(-766409789), 0, (ParameterSlot)null);
            group.SwitchTwo.AddItem(StringLookup.GetString(-766409756), 1, (ParameterSlot)null);
            group.SwitchTwo.BindSetting(this.Owner.SettingsHandler[StringLookup.GetString(-766409830) + this.Prefix]);
            group.Builder.AddOneLineControl(group.SwitchTwo, StringLookup.GetString(-766409821), string.Empty);
            EcuSettingInput input = new EcuSettingInput();
            input.Bind(this.Owner.SettingsHandler[StringLookup.GetString(-766409957) + this.Prefix + StringLookup.GetString(-766409651)]);
            // The two inputs share number 101, and the input after them uses 102.
            group.Builder.CreateOneLineControl(input, StringLookup.GetString(-766409635), StringLookup.GetString(-766409628), 101);
            EcuSettingInput input2 = new EcuSettingInput();
            input2.Bind(this.Owner.SettingsHandler[StringLookup.GetString(-766409957) + this.Prefix + StringLookup.GetString(-766409725)]);
            group.Builder.CreateOneLineControl(input2, StringLookup.GetString(-766409708), StringLookup.GetString(-766409671), 101);
            EcuSettingInput input3 = new EcuSettingInput();
            input3.Bind(this.Owner.SettingsHandler[StringLookup.GetString(-766409536) + this.Prefix]);
            group.Builder.CreateOneLineControl(input3, StringLookup.GetString(-766409495), StringLookup.GetString(-766409591), 102);
            group.SwitchEight = new SettingComboBox2();
            group.SwitchEight.AddItem(StringLookup.GetString(-766333807), 0, (ParameterSlot)null);
            group.SwitchEight.AddItem(StringLookup.GetString(-766296557), 1, (ParameterSlot)null);
            group.SwitchEight.BindSetting(this.Owner.SettingsHandler[StringLookup.GetString(-766409957) + this.Prefix + StringLookup.GetString(-766409573)]);
            group.Builder.AddOneLineControl(group.SwitchEight, StringLookup.GetString(-766409557), string.Empty);
            EcuSettingInput input4 = new EcuSettingInput();
            input4.Bind(this.Owner.SettingsHandler[StringLookup.GetString(-766409957) + this.Prefix + StringLookup.GetString(-766334444)]);
            group.Builder.CreateOneLineControl(input4, StringLookup.GetString(-766278117), StringLookup.GetString(-766296420), 21);
            EcuSettingInput input5 = new EcuSettingInput();
            input5.Bind(this.Owner.SettingsHandler[StringLookup.GetString(-766409957) + this.Prefix + StringLookup.GetString(-766336250)]);
            group.Builder.CreateOneLineControl(input5, StringLookup.GetString(-766409540), StringLookup.GetString(-766000775), 21);
            // CreateSettingBinding builds a SettingsDisplayControl for the given key, tied to this
            // layout. AddTableControl then places it with four text arguments and number 21, the
            // same number as the rows around it.
            SettingsDisplayControl table = this.Owner.CreateSettingBinding(StringLookup.GetString(-766409957) + this.Prefix + StringLookup.GetString(-766409393), group.Builder);
            group.Builder.AddTableControl(table, StringLookup.GetString(-766409377), StringLookup.GetString(-766431279), StringLookup.GetString(-766098938), StringLookup.GetString(-766098914), 21);
            group.SwitchNine = new SettingComboBox2();
            group.SwitchNine.AddItem(StringLookup.GetString(-766301270), 0, (ParameterSlot)null);
            group.SwitchNine.AddItem(StringLookup.GetString(-766300574), 1, (ParameterSlot)null);
            group.SwitchNine.BindSetting(this.Owner.SettingsHandler[StringLookup.GetString(-766409957) + this.Prefix + StringLookup.GetString(-766409373)]);
            group.Builder.CreateOneLineControl(group.SwitchNine, StringLookup.GetString(-766409459), string.Empty, 21);
            SettingsDisplayControl table2 = this.Owner.CreateSettingBinding(StringLookup.GetString(-766409957) + this.Prefix + StringLookup.GetString(-766409426), group.Builder);
            group.Builder.AddTableControl(table2, StringLookup.GetString(-766409423), StringLookup.GetString(-766312534), StringLookup.GetString(-766098938), StringLookup.GetString(-766098914), 22);
            group.Builder.AddGroup(StringLookup.GetString(-766410057) + this.Prefix + StringLookup.GetString(-766409256), false, false);
            group.SwitchFive = new SettingComboBox2();
            group.SwitchFive.AddItem(StringLookup.GetString(-766160180), 0, (ParameterSlot)null);
            group.SwitchFive.AddItem(StringLookup.GetString(-766299448), 1, (ParameterSlot)null);
            group.SwitchFive.BindSetting(this.Owner.SettingsHandler[StringLookup.GetString(-766409957) + this.Prefix + StringLookup.GetString(-766409235)]);
            group.Builder.AddOneLineControl(group.SwitchFive, StringLookup.GetString(-766409218), string.Empty);
            // A plain WinForms Label with white text and AutoSize on, holding three looked-up
            // lines joined by Environment.NewLine. It has no key binding and shares number 120
            // with the rows after it.
            Label label = new Label();
            label.ForeColor = Color.White;
            label.AutoSize = true;
            label.Text = StringLookup.GetString(-766409339) + Environment.NewLine + StringLookup.GetString(-766409324) + Environment.NewLine + StringLookup.GetString(-766409171);
            group.Builder.CreateOneLineControl(label, string.Empty, string.Empty, 120);
            EcuSettingInput input6 = new EcuSettingInput();
            input6.Bind(this.Owner.SettingsHandler[StringLookup.GetString(-766409957) + this.Prefix + StringLookup.GetString(-766408987)]);
            group.Builder.CreateOneLineControl(input6, StringLookup.GetString(-766296219), StringLookup.GetString(-766000775), 120);
            EcuSettingInput input7 = new EcuSettingInput();
            input7.Bind(this.Owner.SettingsHandler[StringLookup.GetString(-766409957) + this.Prefix + StringLookup.GetString(-766408970)]);
            group.Builder.CreateOneLineControl(input7, StringLookup.GetString(-766409081), StringLookup.GetString(-766087857), 120);
            // The button starts invisible, has a transparent background and a fixed width of 200,
            // and shares number 120. Its click goes to OnSelectClick.
            AutoSizeButton selectButton = new AutoSizeButton();
            selectButton.Visible = false;
            selectButton.BackColor = Color.Transparent;
            selectButton.Text = StringLookup.GetString(-766409047);
            selectButton.Width = 200;
            group.Builder.CreateOneLineControl(selectButton, StringLookup.GetString(-766409027), string.Empty, 120);
            selectButton.Click += new EventHandler(this.OnSelectClick);
            group.Builder.AddGroup(StringLookup.GetString(-766410057) + this.Prefix + StringLookup.GetString(-766408884), false, false);
            SettingComboBox2 modeBox = new SettingComboBox2();
            modeBox.AddItem(StringLookup.GetString(-766408877), 0, (ParameterSlot)null);
            modeBox.AddItem(StringLookup.GetString(-766408833), 1, (ParameterSlot)null);
            modeBox.BindSetting(this.Owner.SettingsHandler[StringLookup.GetString(-766409957) + this.Prefix + StringLookup.GetString(-766408913)]);
            group.Builder.CreateOneLineControl(modeBox, StringLookup.GetString(-766408906), string.Empty, 21);
            SettingsDisplayControl table3 = this.Owner.CreateSettingBinding(StringLookup.GetString(-766409957) + this.Prefix + StringLookup.GetString(-766408750), group.Builder);
            // This table uses number 1, and the mode combo just above uses 21.
            group.Builder.AddTableControl(table3, StringLookup.GetString(-766388674), StringLookup.GetString(-766391196), StringLookup.GetString(-766098938), StringLookup.GetString(-766098914), 1);
            group.Builder.AddGroup(StringLookup.GetString(-766410057) + this.Prefix + StringLookup.GetString(-766408731), false, false);
            group.SwitchSeven = new SettingComboBox2();
            group.SwitchSeven.AddItem(StringLookup.GetString(-766408719), 0, (ParameterSlot)null);
            group.SwitchSeven.AddItem(StringLookup.GetString(-766408802), 1, (ParameterSlot)null);
            // Unlike the other two-item selectors, SwitchSeven offers three values: 0, 1 and 2.
            group.SwitchSeven.AddItem(StringLookup.GetString(-766408626), 2, (ParameterSlot)null);
            group.SwitchSeven.BindSetting(this.Owner.SettingsHandler[StringLookup.GetString(-766409957) + this.Prefix + StringLookup.GetString(-766408605)]);
            group.Builder.CreateOneLineControl(group.SwitchSeven, StringLookup.GetString(-766323619), string.Empty, 11);
            SettingsDisplayControl table4 = this.Owner.CreateSettingBinding(StringLookup.GetString(-766409957) + this.Prefix + StringLookup.GetString(-766408694), group.Builder);
            group.Builder.AddTableControl(table4, StringLookup.GetString(-766408678), StringLookup.GetString(-766408642), StringLookup.GetString(-766098938), StringLookup.GetString(-766098914), 51);
            SettingsDisplayControl table5 = this.Owner.CreateSettingBinding(StringLookup.GetString(-766409957) + this.Prefix + StringLookup.GetString(-766408484), group.Builder);
            group.Builder.AddTableControl(table5, StringLookup.GetString(-766408476), StringLookup.GetString(-766408566), StringLookup.GetString(-766098938), StringLookup.GetString(-766098914), 52);
            group.SwitchOne = new SettingComboBox2();
            group.SwitchOne.AddItem(StringLookup.GetString(-766408552), 0, (ParameterSlot)null);
            group.SwitchOne.AddItem(StringLookup.GetString(-766408544), 1, (ParameterSlot)null);
            group.SwitchOne.BindSetting(this.Owner.SettingsHandler[StringLookup.GetString(-766409957) + this.Prefix + StringLookup.GetString(-766408340)]);
            group.Builder.CreateOneLineControl(group.SwitchOne, StringLookup.GetString(-765998197), string.Empty, 1);
            SettingsDisplayControl table6 = this.Owner.CreateSettingBinding(StringLookup.GetString(-766409957) + this.Prefix + StringLookup.GetString(-766408333), group.Builder);
            group.Builder.AddTableControl(table6, StringLookup.GetString(-766408441), StringLookup.GetString(-766408409), StringLookup.GetString(-766098938), StringLookup.GetString(-766098914), 133);
            group.Builder.AddGroup(StringLookup.GetString(-766410057) + this.Prefix + StringLookup.GetString(-766408394), false, false);
            // SwitchTen also offers values 0, 1 and 2. Its first item reuses the same looked-up
            // text as the first items of SwitchFive and SwitchThree.
            group.SwitchTen = new SettingComboBox2();
            group.SwitchTen.AddItem(StringLookup.GetString(-766160180), 0, (ParameterSlot)null);
            group.SwitchTen.AddItem(StringLookup.GetString(-766408232), 1, (ParameterSlot)null);
            group.SwitchTen.AddItem(StringLookup.GetString(-766408218), 2, (ParameterSlot)null);
            group.SwitchTen.BindSetting(this.Owner.SettingsHandler[StringLookup.GetString(-766408275) + this.Prefix]);
            group.Builder.AddOneLineControl(group.SwitchTen, StringLookup.GetString(-766408117), string.Empty);
            EcuSettingInput input8 = new EcuSettingInput();
            input8.Bind(this.Owner.SettingsHandler[StringLookup.GetString(-766408110) + this.Prefix]);
            // The inputs of this group all use number 41. Their keys put Prefix at the end, like
            // SwitchTen's.
            group.Builder.CreateOneLineControl(input8, StringLookup.GetString(-766257890), StringLookup.GetString(-766000775), 41);
            EcuSettingInput input9 = new EcuSettingInput();
            input9.Bind(this.Owner.SettingsHandler[StringLookup.GetString(-766408079) + this.Prefix]);
            group.Builder.CreateOneLineControl(input9, StringLookup.GetString(-766278154), string.Empty, 41);
            EcuSettingInput input10 = new EcuSettingInput();
            input10.Bind(this.Owner.SettingsHandler[StringLookup.GetString(-766408176) + this.Prefix]);
            group.Builder.CreateOneLineControl(input10, StringLookup.GetString(-766278899), StringLookup.GetString(-766119691), 41);
            EcuSettingInput input11 = new EcuSettingInput();
            input11.Bind(this.Owner.SettingsHandler[StringLookup.GetString(-766408129) + this.Prefix]);
            group.Builder.CreateOneLineControl(input11, StringLookup.GetString(-766407969), string.Empty, 41);
            EcuSettingInput input12 = new EcuSettingInput();
            input12.Bind(this.Owner.SettingsHandler[StringLookup.GetString(-766407954) + this.Prefix]);
            group.Builder.CreateOneLineControl(input12, StringLookup.GetString(-766408051), StringLookup.GetString(-766119773), 41);
            EcuSettingInput input13 = new EcuSettingInput();
            input13.Bind(this.Owner.SettingsHandler[StringLookup.GetString(-766408035) + this.Prefix]);
            group.Builder.CreateOneLineControl(input13, StringLookup.GetString(-766408002), string.Empty, 41);
            group.Builder.AddGroup(StringLookup.GetString(-766410057) + this.Prefix + StringLookup.GetString(-766407866), false, false);
            group.SwitchThree = new SettingComboBox2();
            group.SwitchThree.AddItem(StringLookup.GetString(-766160180), 0, (ParameterSlot)null);
            group.SwitchThree.AddItem(StringLookup.GetString(-766407826), 1, (ParameterSlot)null);
            group.SwitchThree.BindSetting(this.Owner.SettingsHandler[StringLookup.GetString(-766407934) + this.Prefix]);
            group.Builder.AddOneLineControl(group.SwitchThree, StringLookup.GetString(-766407904), string.Empty);
            EcuSettingInput input14 = new EcuSettingInput();
            input14.Bind(this.Owner.SettingsHandler[StringLookup.GetString(-766407742) + this.Prefix]);
            group.Builder.CreateOneLineControl(input14, StringLookup.GetString(-766278154), string.Empty, 31);
            group.SwitchFour = new SettingComboBox2();
            group.SwitchFour.AddItem(StringLookup.GetString(-766273922), 0, (ParameterSlot)null);
            group.SwitchFour.AddItem(StringLookup.GetString(-766407711), 1, (ParameterSlot)null);
            group.SwitchFour.BindSetting(this.Owner.SettingsHandler[StringLookup.GetString(-766407806) + this.Prefix]);
            group.Builder.CreateOneLineControl(group.SwitchFour, StringLookup.GetString(-766257354), string.Empty, 31);
            EcuSettingInput input15 = new EcuSettingInput();
            input15.Bind(this.Owner.SettingsHandler[StringLookup.GetString(-766407750) + this.Prefix]);
            // In this group most rows use 31, but this input uses 33 and the next uses 32.
            group.Builder.CreateOneLineControl(input15, StringLookup.GetString(-766407576), StringLookup.GetString(-766407567), 33);
            EcuSettingInput input16 = new EcuSettingInput();
            input16.Bind(this.Owner.SettingsHandler[StringLookup.GetString(-766407638) + this.Prefix]);
            group.Builder.CreateOneLineControl(input16, StringLookup.GetString(-766257354), string.Empty, 32);
            EcuSettingInput input17 = new EcuSettingInput();
            input17.Bind(this.Owner.SettingsHandler[StringLookup.GetString(-766407479) + this.Prefix]);
            group.Builder.CreateOneLineControl(input17, StringLookup.GetString(-766257890), StringLookup.GetString(-766000775), 31);
            EcuSettingInput input18 = new EcuSettingInput();
            input18.Bind(this.Owner.SettingsHandler[StringLookup.GetString(-766407448) + this.Prefix]);
            group.Builder.CreateOneLineControl(input18, StringLookup.GetString(-766278829), StringLookup.GetString(-766000775), 31);
            EcuSettingInput input19 = new EcuSettingInput();
            input19.Bind(this.Owner.SettingsHandler[StringLookup.GetString(-766407433) + this.Prefix]);
            group.Builder.CreateOneLineControl(input19, StringLookup.GetString(-766278899), StringLookup.GetString(-766119691), 31);
            EcuSettingInput input20 = new EcuSettingInput();
            input20.Bind(this.Owner.SettingsHandler[StringLookup.GetString(-766407530) + this.Prefix]);
            group.Builder.CreateOneLineControl(input20, StringLookup.GetString(-766278873), StringLookup.GetString(-766119691), 31);
            // Every one of the ten selectors is subscribed through both selection commit and
            // SettingLoaded. Plain inputs and tables on this page never trigger OnModeChanged.
            EventHandler eventHandler = new EventHandler(group.OnModeChanged);
            group.SwitchThree.AddSelectionCommitted(eventHandler);
            group.SwitchThree.GetSetting().SettingLoaded += eventHandler;
            group.SwitchSix.AddSelectionCommitted(eventHandler);
            group.SwitchSix.GetSetting().SettingLoaded += eventHandler;
            group.SwitchEight.AddSelectionCommitted(eventHandler);
            group.SwitchEight.GetSetting().SettingLoaded += eventHandler;
            group.SwitchTen.AddSelectionCommitted(eventHandler);
            group.SwitchTen.GetSetting().SettingLoaded += eventHandler;
            group.SwitchSeven.AddSelectionCommitted(eventHandler);
            group.SwitchSeven.GetSetting().SettingLoaded += eventHandler;
            group.SwitchFour.AddSelectionCommitted(eventHandler);
            group.SwitchFour.GetSetting().SettingLoaded += eventHandler;
            group.SwitchFive.AddSelectionCommitted(eventHandler);
            group.SwitchFive.GetSetting().SettingLoaded += eventHandler;
            group.SwitchNine.AddSelectionCommitted(eventHandler);
            group.SwitchNine.GetSetting().SettingLoaded += eventHandler;
            group.SwitchOne.AddSelectionCommitted(eventHandler);
            group.SwitchOne.GetSetting().SettingLoaded += eventHandler;
            group.SwitchTwo.AddSelectionCommitted(eventHandler);
            group.SwitchTwo.GetSetting().SettingLoaded += eventHandler;
            // LoadingCompleted gives one more run after a bulk load, and the direct call that
            // follows sets the initial state before any event arrives.
            this.Owner.SettingsHandler.LoadingCompleted += eventHandler;
            eventHandler(this.Owner, EventArgs.Empty);
        }

        /// <summary>
        /// Does nothing unless Owner.PollingActive is true. Otherwise it queues command 5021 for
        /// MAINECU with Index - 1 as its argument, so Index 1 sends 0 and Index 4 sends 3. The last
        /// argument is null.
        /// </summary>
        internal void OnSelectClick(object e, EventArgs p)
        {
            bool pollingActive = this.Owner.PollingActive;
            if (pollingActive)
            {
                this.Owner.QueueCommand(ECUSetting.ControllerId.MAINECU, 5021, this.Index - 1, null);
            }
        }
    }

    /// <summary>
    /// Editor is the combo whose value drives visibility, and Panel is the layout it controls. The
    /// SettingsHandler is reached through the PageOwner's own Owner.
    /// </summary>
    private sealed class ModeSwitchHandler
    {
        public SettingComboBox2 Editor;
        public SettingsLayout Panel;
        public SettingsForm2.PageOwner Owner;

        /// <summary>
        /// Ignored while the SettingsHandler is loading. Otherwise it reads the editor's setting
        /// through ValueIntNoScaleNativeUnit: 0 hides group 1, and any other value, negatives
        /// included, shows it. Relayout follows in both cases so the visibility change takes
        /// effect.
        /// </summary>
        internal void OnModeChanged(object e, EventArgs p)
        {
            bool isLoading = this.Owner.Owner.SettingsHandler.IsLoading;
            if (!isLoading)
            {
                bool noMode = this.Editor.GetSetting().ValueIntNoScaleNativeUnit == 0;
                if (noMode)
                {
                    this.Panel.HideGroup(1);
                }
                else
                {
                    this.Panel.ShowGroup(1);
                }
                this.Panel.Relayout();
            }
        }
    }

    private sealed partial class ExtraPageBuilder
    {
        /// <summary>
        /// Connection backs the layout created in OnExtraLoad, and Owner provides the
        /// SettingsHandler, RealtimeData and DefaultTheme.
        /// </summary>
        public DataPanel Connection;
        public SettingsForm2 Owner;

        /// <summary>
        /// Builds a page with an enable combo, two groups of four inputs, a third group with an
        /// input, a mode combo and two EcuSettingPanel tables. Four buttons copy realtime values
        /// into settings. ExtraPageContext.ApplyItemGroups is wired to the mode and enable combos
        /// and to LoadingCompleted, then called once.
        /// </summary>
        internal void OnExtraLoad(object e, EventArgs p)
        {
            ExtraPageContext context = new ExtraPageContext();
            context.Owner = this;
            context.ItemList = new SettingsLayout(this.Connection);
            context.ItemList.AddGroup(StringLookup.GetString(-766387189), false, false);
            SettingComboBox2 enableBox = new SettingComboBox2();
            enableBox.AddItem(StringLookup.GetString(-766387172), 0, (ParameterSlot)null);
            enableBox.AddItem(StringLookup.GetString(-766387154), 1, (ParameterSlot)null);
            enableBox.BindSetting(this.Owner.SettingsHandler[StringLookup.GetString(-766386996)]);
            // The enable row uses number 9999, which no other row on this page uses.
            context.ItemList.CreateOneLineControl(enableBox, StringLookup.GetString(-766387189), string.Empty, 9999);
            // The four buttons share one looked-up text. Each one is attached to a single input
            // row through the extra last argument of CreateOneLineControl, so only the first two
            // rows of each four-input group get a button.
            AutoSizeButton firstButton = new AutoSizeButton();
            firstButton.BackColor = Color.Transparent;
            firstButton.Text = StringLookup.GetString(-766428978);
            firstButton.AutoSize = true;
            AutoSizeButton secondButton = new AutoSizeButton();
            secondButton.BackColor = Color.Transparent;
            secondButton.Text = StringLookup.GetString(-766428978);
            secondButton.AutoSize = true;
            AutoSizeButton thirdButton = new AutoSizeButton();
            thirdButton.BackColor = Color.Transparent;
            thirdButton.Text = StringLookup.GetString(-766428978);
            thirdButton.AutoSize = true;
            AutoSizeButton fourthButton = new AutoSizeButton();
            fourthButton.BackColor = Color.Transparent;
            fourthButton.Text = StringLookup.GetString(-766428978);
            fourthButton.AutoSize = true;
            // The next group and the one after it use the same row labels and unit text, so the
            // groups differ only by title and bound keys.
            context.ItemList.AddGroup(StringLookup.GetString(-766386988), false, false);
            EcuSettingInput input = new EcuSettingInput();
            input.Bind(this.Owner.SettingsHandler[StringLookup.GetString(-766008181)]);
            context.ItemList.CreateOneLineControl(input, StringLookup.GetString(-766387059), StringLookup.GetString(-766205634), 1, firstButton);
            EcuSettingInput input2 = new EcuSettingInput();
            input2.Bind(this.Owner.SettingsHandler[StringLookup.GetString(-766008147)]);
            context.ItemList.CreateOneLineControl(input2, StringLookup.GetString(-766387040), StringLookup.GetString(-766205634), 1, secondButton);
            EcuSettingInput input3 = new EcuSettingInput();
            input3.Bind(this.Owner.SettingsHandler[StringLookup.GetString(-766007987)]);
            context.ItemList.CreateOneLineControl(input3, StringLookup.GetString(-766386879), StringLookup.GetString(-766205634), 1);
            EcuSettingInput input4 = new EcuSettingInput();
            input4.Bind(this.Owner.SettingsHandler[StringLookup.GetString(-766007954)]);
            context.ItemList.CreateOneLineControl(input4, StringLookup.GetString(-766386842), StringLookup.GetString(-766205634), 1);
            context.ItemList.AddGroup(StringLookup.GetString(-766386919), false, false);
            EcuSettingInput input5 = new EcuSettingInput();
            input5.Bind(this.Owner.SettingsHandler[StringLookup.GetString(-766007734)]);
            context.ItemList.CreateOneLineControl(input5, StringLookup.GetString(-766387059), StringLookup.GetString(-766205634), 1, thirdButton);
            EcuSettingInput input6 = new EcuSettingInput();
            input6.Bind(this.Owner.SettingsHandler[StringLookup.GetString(-766007698)]);
            context.ItemList.CreateOneLineControl(input6, StringLookup.GetString(-766387040), StringLookup.GetString(-766205634), 1, fourthButton);
            EcuSettingInput input7 = new EcuSettingInput();
            input7.Bind(this.Owner.SettingsHandler[StringLookup.GetString(-766007808)]);
            context.ItemList.CreateOneLineControl(input7, StringLookup.GetString(-766386879), StringLookup.GetString(-766205634), 1);
            EcuSettingInput input8 = new EcuSettingInput();
            input8.Bind(this.Owner.SettingsHandler[StringLookup.GetString(-766007773)]);
            context.ItemList.CreateOneLineControl(input8, StringLookup.GetString(-766386842), StringLookup.GetString(-766205634), 1);
            context.ItemList.AddGroup(StringLookup.GetString(-766386894), false, false);
            EcuSettingInput input9 = new EcuSettingInput();
            input9.Bind(this.Owner.SettingsHandler[StringLookup.GetString(-766386722)]);
            context.ItemList.CreateOneLineControl(input9, StringLookup.GetString(-766386703), StringLookup.GetString(-766000775), 1);
            // The mode combo offers values 0, 2 and 3; value 1 has no item.
            context.ModeSelector = new SettingComboBox2();
            context.ModeSelector.AddItem(StringLookup.GetString(-766388855), 0, (ParameterSlot)null);
            context.ModeSelector.AddItem(StringLookup.GetString(-766386811), 2, (ParameterSlot)null);
            context.ModeSelector.AddItem(StringLookup.GetString(-766386759), 3, (ParameterSlot)null);
            context.ModeSelector.BindSetting(this.Owner.SettingsHandler[StringLookup.GetString(-766007847)]);
            context.ItemList.CreateOneLineControl(context.ModeSelector, StringLookup.GetString(-766386595), string.Empty, 1);
            // Each panel gets a secondary and a primary setting, a value index taken from a
            // RealtimeData entry via uui(), the realtime and settings handlers, the display
            // options pointing at ItemList, and DefaultTheme as connectionInfo. The second panel
            // below follows the same pattern with other keys.
            EcuSettingPanel panel = new EcuSettingPanel();
            panel.SetSecondarySetting(this.Owner.SettingsHandler[StringLookup.GetString(-766386563)]);
            panel.SetPrimarySetting(this.Owner.SettingsHandler[StringLookup.GetString(-766386667)]);
            panel.SetValueIndex(this.Owner.RealtimeData[StringLookup.GetString(-766386483)].uui());
            panel.realtimeHandler = this.Owner.RealtimeData;
            panel.SetDisplayOptions(context.ItemList);
            panel.settingsHandler = this.Owner.SettingsHandler;
            panel.connectionInfo = this.Owner.DefaultTheme;
            // Added with number 2, and the second panel with 3, while the input rows above use 1.
            context.ItemList.AddTableControl(panel, StringLookup.GetString(-766386450), StringLookup.GetString(-766386555), StringLookup.GetString(-766386519), 2);
            EcuSettingPanel panel2 = new EcuSettingPanel();
            panel2.SetSecondarySetting(this.Owner.SettingsHandler[StringLookup.GetString(-766008051)]);
            panel2.SetPrimarySetting(this.Owner.SettingsHandler[StringLookup.GetString(-766008029)]);
            panel2.SetValueIndex(this.Owner.RealtimeData[StringLookup.GetString(-766008084)].uui());
            panel2.realtimeHandler = this.Owner.RealtimeData;
            panel2.SetDisplayOptions(context.ItemList);
            panel2.settingsHandler = this.Owner.SettingsHandler;
            panel2.connectionInfo = this.Owner.DefaultTheme;
            context.ItemList.AddTableControl(panel2, StringLookup.GetString(-766386506), StringLookup.GetString(-766386323), StringLookup.GetString(-766386317), 3);
            // The buttons are hooked up in order: first to OnFirstClick, second to
            // SyncFirstSetting, third to the inline handler below, and fourth to
            // SyncSecondSetting.
            firstButton.Click += new EventHandler(this.OnFirstClick);
            secondButton.Click += new EventHandler(this.SyncFirstSetting);
            // Writes two realtime values into the settings bound to the first and third rows of
            // the second four-input group; the button sits on the first row. SendLoadedEvent after
            // each write lets the bound editors and SettingLoaded subscribers pick up the new
            // value.
            thirdButton.Click += delegate (object sender, EventArgs args)
            {
                this.Owner.SettingsHandler[StringLookup.GetString(-766007734)].ValueDouble = this.Owner.RealtimeData[StringLookup.GetString(-766007837)].usx();
                this.Owner.SettingsHandler[StringLookup.GetString(-766007734)].SendLoadedEvent();
                this.Owner.SettingsHandler[StringLookup.GetString(-766007808)].ValueDouble = this.Owner.RealtimeData[StringLookup.GetString(-766007935)].usx();
                this.Owner.SettingsHandler[StringLookup.GetString(-766007808)].SendLoadedEvent();
            };
            fourthButton.Click += new EventHandler(this.SyncSecondSetting);
            // The mode setting's SettingLoaded is reached by key lookup rather than GetSetting,
            // using the same key the mode combo was bound to. Both the enable and mode combos are
            // subscribed through commit and load, and LoadingCompleted adds one more run after
            // bulk loads.
            EventHandler eventHandler = new EventHandler(context.ApplyItemGroups);
            context.ModeSelector.AddSelectionCommitted(eventHandler);
            this.Owner.SettingsHandler[StringLookup.GetString(-766007847)].SettingLoaded += eventHandler;
            enableBox.AddSelectionCommitted(eventHandler);
            enableBox.GetSetting().SettingLoaded += eventHandler;
            this.Owner.SettingsHandler.LoadingCompleted += eventHandler;
            // The direct call applies the initial grouping before any event fires.
            eventHandler(this.Owner, EventArgs.Empty);
        }

        /// <summary>
        /// Copies two realtime values, each read via usx(), into the settings bound to the first
        /// and third rows of the first four-input group. Each value is written before its
        /// SendLoadedEvent call, so listeners reading the setting during the event already see the
        /// new value.
        /// </summary>
        internal void OnFirstClick(object e, EventArgs p)
        {
            this.Owner.SettingsHandler[StringLookup.GetString(-766008181)].ValueDouble = this.Owner.RealtimeData[StringLookup.GetString(-766008315)].usx();
            this.Owner.SettingsHandler[StringLookup.GetString(-766008181)].SendLoadedEvent();
            this.Owner.SettingsHandler[StringLookup.GetString(-766007987)].ValueDouble = this.Owner.RealtimeData[StringLookup.GetString(-766008285)].usx();
            this.Owner.SettingsHandler[StringLookup.GetString(-766007987)].SendLoadedEvent();
        }
    }
}
