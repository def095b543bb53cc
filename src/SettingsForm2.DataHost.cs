/*
 * Builds the controls of several settings panels on SettingsForm2 and wires them so that refresh
 * handlers run as the underlying ECU settings load and change. Each builder method makes a
 * SettingsLayout over a panel and adds groups, combo boxes, inputs and tables. Each control is
 * bound to an entry that Owner.SettingsHandler looks up by a composed key, often a fixed prefix,
 * then a 1-based index, then a suffix. The controls that the refresh wiring needs are stored on a
 * small context object, whose handler is then subscribed to loading-completed, setting-loaded,
 * selection-committed or changed events. Every builder also invokes its handler once at the end,
 * so it runs on the state present at build time without waiting for the first event.
 */
using FenleLin.ECUCom;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

public sealed partial class SettingsForm2 : Form
{
    private sealed partial class FormReferenceHolder
    {
        /// <summary>
        /// Builds the page in a fixed order: a first group of mode and option rows plus a table,
        /// two groups that take an integer, a group of three extra selectors, and then one group
        /// per channel 1 to 3. The selectors that the refresh wiring at the end subscribes to are
        /// kept on the ItemContext rather than in locals. The channel loop relies on
        /// context.Builder already being set, because each ChannelContext reaches the layout only
        /// through its Context.
        /// </summary>
        internal void BuildLayout(object sender, EventArgs e)
        {
            ItemContext context = new ItemContext();
            // The context keeps a back-reference to this holder. Each ChannelContext made below
            // keeps a reference to this context, so all channel handlers share one builder and one
            // set of selectors.
            context.Tracker = this;
            // This one layout over Host receives every group and row of this method, including the
            // per-channel groups that are added through channel.Context.Builder.
            context.Builder = new SettingsLayout(this.Host);
            context.Builder.AddGroup(StringLookup.GetString(-766160349), false, false);

            // Stored on the context because both the mode setting's SettingLoaded event and this
            // combo's committed selections are subscribed to updateMenuItems at the end.
            context.ModeSelector = new SettingComboBox2();
            // The items carry the integer values 0, 1 and 2 in this display order.
            context.ModeSelector.AddItem(StringLookup.GetString(-766160180), 0, (ParameterSlot)null);
            context.ModeSelector.AddItem(StringLookup.GetString(-766299448), 1, (ParameterSlot)null);
            context.ModeSelector.AddItem(StringLookup.GetString(-766296264), 2, (ParameterSlot)null);
            // This key is the same one whose SettingLoaded event is subscribed to updateMenuItems
            // near the end, so loading this setting triggers that refresh.
            context.ModeSelector.BindSetting(this.Owner.SettingsHandler[StringLookup.GetString(-766328425)]);
            context.Builder.AddOneLineControl(context.ModeSelector, StringLookup.GetString(-766328388), string.Empty, Array.Empty<Control>());

            EcuSettingInput firstInput = new EcuSettingInput();
            firstInput.Bind(this.Owner.SettingsHandler[StringLookup.GetString(-766328228)]);
            // Unlike the AddOneLineControl row above, CreateOneLineControl takes an extra integer.
            // The rows in this first group pass 1, the limit row passes 100 and the table passes
            // 101.
            context.Builder.CreateOneLineControl(firstInput, StringLookup.GetString(-766328223), string.Empty, 1, Array.Empty<Control>());

            SettingComboBox2 optionCombo = new SettingComboBox2();
            optionCombo.AddItem(StringLookup.GetString(-765999915), 0, (ParameterSlot)null);
            optionCombo.AddItem(StringLookup.GetString(-765999890), 1, (ParameterSlot)null);
            optionCombo.BindSetting(this.Owner.SettingsHandler[StringLookup.GetString(-766328203)]);
            context.Builder.CreateOneLineControl(optionCombo, StringLookup.GetString(-766328292), string.Empty, 1, Array.Empty<Control>());

            // Kept on the context so that both its bound setting's SettingLoaded event and its
            // committed selections can be subscribed to updateMenuItems.
            context.SecondarySelector = new SettingComboBox2();
            context.SecondarySelector.AddItem(StringLookup.GetString(-766308986), 0, (ParameterSlot)null);
            context.SecondarySelector.AddItem(StringLookup.GetString(-766098867), 1, (ParameterSlot)null);
            context.SecondarySelector.BindSetting(this.Owner.SettingsHandler[StringLookup.GetString(-766328258)]);
            context.Builder.CreateOneLineControl(context.SecondarySelector, StringLookup.GetString(-766312681), string.Empty, 1, Array.Empty<Control>());

            EcuSettingInput limitInput = new EcuSettingInput();
            limitInput.Bind(this.Owner.SettingsHandler[StringLookup.GetString(-766328121)]);
            context.Builder.CreateOneLineControl(limitInput, StringLookup.GetString(-766328086), StringLookup.GetString(-766262326), 100, Array.Empty<Control>());

            // The builder is passed to CreateSettingBinding, so the display control is created
            // against this same layout before AddTableControl places it.
            SettingsDisplayControl table = this.Owner.CreateSettingBinding(StringLookup.GetString(-766328073), context.Builder);
            context.Builder.AddTableControl(table, StringLookup.GetString(-766328170), StringLookup.GetString(-766312534), StringLookup.GetString(-766098938), StringLookup.GetString(-766098914), 101);

            // This AddGroup overload takes an integer before the two flags. Here it is 10,
            // matching the integer given to secondInput below. The next group passes 20, matching
            // thirdInput.
            context.Builder.AddGroup(StringLookup.GetString(-766327991), 10, false, false);

            EcuSettingInput secondInput = new EcuSettingInput();
            secondInput.Bind(this.Owner.SettingsHandler[StringLookup.GetString(-766327984)]);
            context.Builder.CreateOneLineControl(secondInput, StringLookup.GetString(-766327965), StringLookup.GetString(-766119773), 10, Array.Empty<Control>());

            context.Builder.AddGroup(StringLookup.GetString(-766327946), 20, false, false);

            // ThirdSelector offers the five values 0 to 4. It is stored on the context for the
            // same refresh wiring as ModeSelector and SecondarySelector.
            context.ThirdSelector = new SettingComboBox2();
            context.ThirdSelector.AddItem(StringLookup.GetString(-766160180), 0, (ParameterSlot)null);
            context.ThirdSelector.AddItem(StringLookup.GetString(-766299448), 1, (ParameterSlot)null);
            context.ThirdSelector.AddItem(StringLookup.GetString(-766313087), 2, (ParameterSlot)null);
            context.ThirdSelector.AddItem(StringLookup.GetString(-766328034), 3, (ParameterSlot)null);
            context.ThirdSelector.AddItem(StringLookup.GetString(-766327825), 4, (ParameterSlot)null);
            context.ThirdSelector.BindSetting(this.Owner.SettingsHandler[StringLookup.GetString(-766327888)]);
            context.Builder.CreateOneLineControl(context.ThirdSelector, StringLookup.GetString(-766327717), string.Empty, 1, Array.Empty<Control>());

            EcuSettingInput thirdInput = new EcuSettingInput();
            thirdInput.Bind(this.Owner.SettingsHandler[StringLookup.GetString(-766327709)]);
            context.Builder.CreateOneLineControl(thirdInput, StringLookup.GetString(-766327795), StringLookup.GetString(-766119773), 20, Array.Empty<Control>());

            // The list has to exist before the loop below adds to it. It collects the three extra
            // selectors so that the wiring at the end can subscribe to each one.
            context.ExtraSelectors = new List<SettingComboBox2>();

            context.Builder.AddGroup(StringLookup.GetString(-766327789), false, false);

            // Runs for indexes 1, 2 and 3. Each key is the shared prefix, then the index, then a
            // suffix, so index 2 binds prefix + "2" + suffix. The channel loop below reuses the
            // same prefix and index with other suffixes.
            for (int i = 1; i <= 3; ++i)
            {
                int pos = i;

                SettingComboBox2 selector = new SettingComboBox2();
                selector.AddItem(StringLookup.GetString(-766160180), 0, (ParameterSlot)null);
                selector.AddItem(StringLookup.GetString(-766328825), 1, (ParameterSlot)null);
                selector.AddItem(StringLookup.GetString(-766328794), 2, (ParameterSlot)null);
                selector.BindSetting(this.Owner.SettingsHandler[StringLookup.GetString(-766327608)
                    + pos.ToString() + StringLookup.GetString(-766299450)]);
                // The caption is a fixed text followed by the index, so the three rows end in 1, 2
                // and 3.
                context.Builder.CreateOneLineControl(selector, StringLookup.GetString(-766328599) + pos.ToString(),
                    string.Empty, 1, Array.Empty<Control>());

                context.ExtraSelectors.Add(selector);
            }

            // Builds one group per channel 1 to 3. Every row of a channel passes 1000 plus its
            // index to CreateOneLineControl, so channel 2's rows all pass 1002. The group itself
            // is added with the integer 1.
            for (int i = 1; i <= 3; ++i)
            {
                // A new ChannelContext is made on each pass and holds that pass's index and
                // fields. Each channel's handlers therefore work with their own channel rather
                // than the last one built.
                ChannelContext channel = new ChannelContext();
                channel.Context = context;
                channel.Index = i;

                channel.Context.Builder.AddGroup(StringLookup.GetString(-766327587) + channel.Index.ToString(), 1, false, false);

                EcuSettingInput typeInput = new EcuSettingInput();
                typeInput.Bind(this.Owner.SettingsHandler[StringLookup.GetString(-766327608) + channel.Index.ToString() + StringLookup.GetString(-766328664)]);
                channel.Context.Builder.CreateOneLineControl(typeInput, StringLookup.GetString(-766328647), StringLookup.GetString(-766087857), 1000 + channel.Index, Array.Empty<Control>());

                // The selector is given Owner.RealtimeData, the same object whose
                // ItemAvailabilityUpdateEvent is subscribed to below.
                ChannelSelector channelSelector = new ChannelSelector(this.Owner.RealtimeData);
                channelSelector.Bind(this.Owner.SettingsHandler[StringLookup.GetString(-766327608)
                    + channel.Index.ToString() + StringLookup.GetString(-766365574)]);
                channel.Context.Builder.CreateOneLineControl(channelSelector, StringLookup.GetString(-766328503),
                    string.Empty, 1000 + channel.Index, Array.Empty<Control>());

                // MinField and MaxField are stored on the channel context, where its handlers can
                // reach them. The other inputs of this group stay local.
                channel.MinField = new EcuSettingInput();
                channel.MinField.Bind(this.Owner.SettingsHandler[StringLookup.GetString(-766327608) + channel.Index.ToString() + StringLookup.GetString(-766328493)]);
                channel.Context.Builder.CreateOneLineControl(channel.MinField, StringLookup.GetString(-766328477), string.Empty, 1000 + channel.Index, Array.Empty<Control>());

                channel.MaxField = new EcuSettingInput();
                channel.MaxField.Bind(this.Owner.SettingsHandler[StringLookup.GetString(-766327608) + channel.Index.ToString() + StringLookup.GetString(-766328575)]);
                channel.Context.Builder.CreateOneLineControl(channel.MaxField, StringLookup.GetString(-766328559), string.Empty, 1000 + channel.Index, Array.Empty<Control>());

                EcuSettingInput lowInput = new EcuSettingInput();
                lowInput.Bind(this.Owner.SettingsHandler[StringLookup.GetString(-766327608) + channel.Index.ToString() + StringLookup.GetString(-766328513)]);
                channel.Context.Builder.CreateOneLineControl(lowInput, StringLookup.GetString(-766327565), StringLookup.GetString(-766119773), 1000 + channel.Index, Array.Empty<Control>());

                EcuSettingInput highInput = new EcuSettingInput();
                highInput.Bind(this.Owner.SettingsHandler[StringLookup.GetString(-766327608) + channel.Index.ToString() + StringLookup.GetString(-766328349)]);
                channel.Context.Builder.CreateOneLineControl(highInput, StringLookup.GetString(-766327637), StringLookup.GetString(-766119773), 1000 + channel.Index, Array.Empty<Control>());

                // Both delegates are bound to this pass's ChannelContext. Each delegate instance
                // is made once, then both subscribed and invoked directly.
                EventHandler valueChanged = new EventHandler(channel.OnValueChanged);
                EventHandler valueLoaded = new EventHandler(channel.OnValueLoaded);

                // Each pass subscribes its own handler, so one availability update from the
                // realtime data runs OnValueLoaded for all three channels.
                this.Owner.RealtimeData.ItemAvailabilityUpdateEvent += valueLoaded;

                // This key is the same one bound to channelSelector above, so changing the
                // selected channel runs OnValueChanged for this channel only.
                this.Owner.SettingsHandler[StringLookup.GetString(-766327608) + channel.Index.ToString() + StringLookup.GetString(-766365574)].SettingChanged +=
                    valueChanged;

                // Both handlers run once now, the loaded handler before the changed handler, so
                // each channel acts on the current availability and selection.
                valueLoaded.Invoke(this.Owner, EventArgs.Empty);

                valueChanged.Invoke(this.Owner, EventArgs.Empty);
            }

            // One delegate is shared by every subscription below, so each source calls the same
            // UpdateMenuItems on the shared ItemContext.
            EventHandler updateMenuItems = new EventHandler(context.UpdateMenuItems);

            // Same key as the ModeSelector binding, so this listens for the mode setting being
            // loaded.
            this.Owner.SettingsHandler[StringLookup.GetString(-766328425)].SettingLoaded +=
                updateMenuItems;

            // Committed selections are subscribed separately from SettingLoaded, so both a user's
            // choice and a loaded value trigger the refresh.
            context.ModeSelector.AddSelectionCommitted(updateMenuItems);

            context.SecondarySelector.GetSetting().SettingLoaded += updateMenuItems;

            context.SecondarySelector.AddSelectionCommitted(updateMenuItems);

            context.ThirdSelector.GetSetting().SettingLoaded += updateMenuItems;

            context.ThirdSelector.AddSelectionCommitted(updateMenuItems);

            // Each of the three extra selectors is wired the same way as the stored selectors
            // above.
            foreach (SettingComboBox2 selector in context.ExtraSelectors)
            {
                selector.GetSetting().SettingLoaded += updateMenuItems;

                selector.AddSelectionCommitted(updateMenuItems);
            }

            // The refresh also runs when the settings handler reports that loading has completed.
            this.Owner.SettingsHandler.LoadingCompleted += updateMenuItems;

            // Runs once now, after every selector has been created, bound and stored on the
            // context.
            updateMenuItems.Invoke(this.Owner, EventArgs.Empty);
        }
    }

    /// <summary>
    /// Holds the combo editor and the layout that RefreshValue acts on. Context is used only to
    /// reach the form's settings handler.
    /// </summary>
    private sealed class ItemPanelContext
    {
        public SettingComboBox2 Editor;

        public SettingsLayout Layout;

        public BankNodeState Context;

        /// <summary>
        /// Shows or hides group 1 of the layout according to the editor's bound setting. A value of
        /// 0 hides the group and any other value shows it, so 2 shows it. It returns with no change
        /// while the settings are loading. Otherwise it recomputes the layout after setting the
        /// group's visibility.
        /// </summary>
        internal void RefreshValue(object sender, EventArgs e)
        {
            // While the handler is loading, nothing is hidden, shown or relaid out.
            if (this.Context.Form.SettingsHandler.IsLoading)
            {
                return;
            }

            // Compares ValueIntNoScaleNativeUnit with 0. Any nonzero value, positive or negative,
            // takes the show branch.
            if (this.Editor.GetSetting().ValueIntNoScaleNativeUnit == 0)
            {
                this.Layout.HideGroup(1);
            }
            else
            {
                this.Layout.ShowGroup(1);
            }

            // Relayout runs in both branches, after the visibility of the group has been set.
            this.Layout.Relayout();
        }
    }

    /// <summary>
    /// Builds a table of 20 numbered rows for one controller, given by Channel. Session is the
    /// panel that the layout is built over, and Owner supplies the settings handler and the command
    /// queue.
    /// </summary>
    private sealed class DataHost
    {
        public DataPanel Session;

        public SettingsForm2 Owner;

        /// <summary>
        /// Passed with every settings lookup in BuildTable and with the reset command, so one host
        /// reads and writes a single controller's key set.
        /// </summary>
        public ECUSetting.ControllerId Channel;

        /// <summary>
        /// Builds a header row, 20 data rows and a reset button that starts hidden, then wires two
        /// refresh handlers. The updater's three lists are filled in step inside the row loop, so
        /// position i in each list belongs to row i + 1. Keep that pairing if rows are added or
        /// reordered.
        /// </summary>
        internal void BuildTable(object sender, EventArgs e)
        {
            // The updater gets its back-reference and its lists before any handler on it is
            // subscribed or invoked.
            LabelVisibilityUpdater updater = new LabelVisibilityUpdater();

            updater.DataHost = this;

            SettingsLayout layout = new SettingsLayout(Session);

            layout.AddGroup(StringLookup.GetString(-766351542), false, false);

            updater.Labels = new List<Label>();

            updater.ValueBoxes = new List<EcuSettingInput>();

            updater.ValueSettings = new List<SettingComboBox2>();

            // The header labels use the same widths as the data controls beneath them in the
            // channel, source, mode and rate columns: 60, 170, 170 and 150.
            Label channelHeader = new Label();

            channelHeader.Text = StringLookup.GetString(-766351530);

            channelHeader.Width = 60;

            channelHeader.TextAlign = ContentAlignment.MiddleLeft;

            Label sourceHeader = new Label();

            sourceHeader.Text = StringLookup.GetString(-766351518);

            sourceHeader.Width = 170;

            sourceHeader.TextAlign = ContentAlignment.MiddleLeft;

            Label modeHeader = new Label();

            modeHeader.Text = StringLookup.GetString(-766351606);

            modeHeader.Width = 170;

            modeHeader.TextAlign = ContentAlignment.MiddleLeft;

            Label valueHeader = new Label();

            valueHeader.Text = StringLookup.GetString(-766351597);

            valueHeader.Width = 80;

            valueHeader.TextAlign = ContentAlignment.MiddleLeft;

            Label rateHeader = new Label();

            rateHeader.Text = StringLookup.GetString(-766351579);

            rateHeader.Width = 150;

            rateHeader.TextAlign = ContentAlignment.MiddleLeft;

            // The last header is given no explicit width.
            Label lastHeader = new Label();

            lastHeader.Text = StringLookup.GetString(-766034436);

            lastHeader.TextAlign = ContentAlignment.MiddleLeft;

            // The header is a single row. channelHeader comes first and the other five labels
            // follow in the extra-controls array, mirroring the five extra controls of each data
            // row.
            layout.AddOneLineControl(channelHeader, StringLookup.GetString(-766034436), string.Empty,
                new Control[] { sourceHeader, modeHeader, valueHeader, rateHeader, lastHeader });

            // i runs from 0 to 19. indexNumber = i + 1 is used in every key and row caption, so
            // the first row uses prefix + "1". Only CreateCaptionLabel receives the zero-based i.
            for (int i = 0; i < 20; ++i)
            {
                int indexNumber = i + 1;

                EcuSettingInput channelInput = new EcuSettingInput();

                // This form of the indexer takes the controller id as a second argument, so the
                // key is resolved for Channel.
                channelInput.Bind(Owner.SettingsHandler[StringLookup.GetString(-766351562)
                    + indexNumber.ToString(), Channel]);

                channelInput.Width = 60;

                SettingComboBox2 sourceCombo = new SettingComboBox2();

                // The source items are listed with non-consecutive values in this display order.
                sourceCombo.AddItem(StringLookup.GetString(-766351395), 0, (ParameterSlot)null);

                sourceCombo.AddItem(StringLookup.GetString(-766351392), 17, (ParameterSlot)null);

                sourceCombo.AddItem(StringLookup.GetString(-766351480), 19, (ParameterSlot)null);

                sourceCombo.AddItem(StringLookup.GetString(-766351471), 49, (ParameterSlot)null);

                sourceCombo.AddItem(StringLookup.GetString(-766351430), 51, (ParameterSlot)null);

                sourceCombo.AddItem(StringLookup.GetString(-766351292), 81, (ParameterSlot)null);

                sourceCombo.AddItem(StringLookup.GetString(-766351251), 81, (ParameterSlot)null);

                sourceCombo.AddItem(StringLookup.GetString(-766351241), 163, (ParameterSlot)null);

                sourceCombo.AddItem(StringLookup.GetString(-766351342), 170, (ParameterSlot)null);

                sourceCombo.AddItem(StringLookup.GetString(-766351298), 250, (ParameterSlot)null);

                sourceCombo.Width = 170;

                sourceCombo.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766351123)
                    + indexNumber.ToString(), Channel]);

                SettingComboBox2 modeCombo = new SettingComboBox2();

                modeCombo.AddItem(StringLookup.GetString(-766351116), 0, (ParameterSlot)null);

                modeCombo.AddItem(StringLookup.GetString(-766351215), 5, (ParameterSlot)null);

                modeCombo.AddItem(StringLookup.GetString(-766351170), 10, (ParameterSlot)null);

                modeCombo.AddItem(StringLookup.GetString(-766351015), 50, (ParameterSlot)null);

                modeCombo.AddItem(StringLookup.GetString(-766351004), 50, (ParameterSlot)null);

                modeCombo.AddItem(StringLookup.GetString(-766351104), 200, (ParameterSlot)null);

                modeCombo.Width = 170;

                modeCombo.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766351060)
                    + indexNumber.ToString(), Channel]);

                // Only the mode combo, the value input and the caption label of each row are
                // collected for the updater. The source combo, channel input and rate combo are
                // not collected.
                updater.ValueSettings.Add(modeCombo);

                EcuSettingInput valueInput = new EcuSettingInput();

                valueInput.Bind(Owner.SettingsHandler[StringLookup.GetString(-766350903)
                    + indexNumber.ToString(), Channel]);

                valueInput.Width = 60;

                updater.ValueBoxes.Add(valueInput);

                SettingComboBox2 rateCombo = new SettingComboBox2();

                rateCombo.AddItem(StringLookup.GetString(-766160180), 0, (ParameterSlot)null);

                rateCombo.AddItem(StringLookup.GetString(-766350893), 2, (ParameterSlot)null);

                rateCombo.AddItem(StringLookup.GetString(-766350874), 5, (ParameterSlot)null);

                rateCombo.AddItem(StringLookup.GetString(-766350967), 10, (ParameterSlot)null);

                rateCombo.AddItem(StringLookup.GetString(-766350948), 25, (ParameterSlot)null);

                rateCombo.AddItem(StringLookup.GetString(-766350929), 50, (ParameterSlot)null);

                rateCombo.AddItem(StringLookup.GetString(-766350926), 100, (ParameterSlot)null);

                rateCombo.Width = 150;

                rateCombo.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766350780)
                    + indexNumber.ToString(), Channel]);

                Label captionLabel = Owner.CreateCaptionLabel(i);

                updater.Labels.Add(captionLabel);

                layout.AddOneLineControl(channelInput, StringLookup.GetString(-766351726) + indexNumber.ToString(),
                    string.Empty, new Control[] { sourceCombo, modeCombo, valueInput, rateCombo, captionLabel });
            }

            // The group heading and the button text use the same lookup id.
            layout.AddGroup(StringLookup.GetString(-766351712), false, false);

            AutoSizeButton resetButton = new AutoSizeButton();

            // The button is created hidden, and nothing in this method sets Visible to true.
            resetButton.Visible = false;
            resetButton.BackColor = Color.Transparent;
            resetButton.Text = StringLookup.GetString(-766351712);
            resetButton.Width = 200;

            layout.AddOneLineControl(resetButton, string.Empty, string.Empty, Array.Empty<Control>());

            // A click runs RequestReset, which queues a command for this host's controller.
            resetButton.Click += new EventHandler(this.RequestReset);

            EventHandler textRefresh = new EventHandler(updater.OnTextRefresh);

            // Collects 20 settings under another key prefix, indexes 1 to 20, so that textRefresh
            // can be subscribed to each one's SettingChanged event.
            List<ECUSetting> settings = new List<ECUSetting>();

            for (int i = 0; i < 20; ++i)
            {
                int pos = i + 1;

                settings.Add(Owner.SettingsHandler[StringLookup.GetString(-766351735) + pos.ToString(), Channel]);
            }

            // textRefresh runs when loading completes and whenever any of the 20 collected
            // settings changes.
            Owner.SettingsHandler.LoadingCompleted += textRefresh;

            foreach (ECUSetting setting in settings)
            {
                setting.SettingChanged += textRefresh;
            }

            // visibilityRefresh is tied to the mode combos through each combo's loaded setting and
            // committed selection. It is also tied to loading completion and to the layout's
            // changed handler.
            EventHandler visibilityRefresh = new EventHandler(updater.OnVisibilityRefresh);

            foreach (SettingComboBox2 combo in updater.ValueSettings)
            {
                combo.GetSetting().SettingLoaded += visibilityRefresh;

                combo.AddSelectionCommitted(visibilityRefresh);
            }

            Owner.SettingsHandler.LoadingCompleted += visibilityRefresh;
            // Invoked once before AddChangedHandler registers it with the layout. textRefresh is
            // invoked last, after every row and subscription exists.
            visibilityRefresh.Invoke(Owner, EventArgs.Empty);

            layout.AddChangedHandler(visibilityRefresh);

            textRefresh.Invoke(Owner, EventArgs.Empty);
        }

        /// <summary>
        /// Ignores sender and e. Each click queues command 25501 for Channel with the same two zero
        /// arguments and null.
        /// </summary>
        internal void RequestReset(object sender, EventArgs e)
        {
            Owner.QueueCommandWithMask(Channel, 25501, 0, 0, null);
        }
    }

    /// <summary>
    /// Builds a three-input panel for one controller. Its layout is applied when settings loading
    /// completes.
    /// </summary>
    private sealed class ModePanelBuilder
    {
        public DataPanel Session;

        public SettingsForm2 Owner;

        public ECUSetting.ControllerId Channel;

        /// <summary>
        /// The three inputs are bound through the indexer with Channel, so their keys are resolved
        /// per controller. The handler holds the layout and a back-reference to this builder.
        /// ApplyLayout runs when the settings handler reports that loading has completed, and once
        /// right away.
        /// </summary>
        internal void BuildModePanel(object sender, EventArgs e)
        {
            LayoutRefreshHandler handler = new LayoutRefreshHandler();

            handler.Context = this;

            handler.Layout = new SettingsLayout(this.Session);

            handler.Layout.AddGroup(StringLookup.GetString(-766346528), false, false);

            EcuSettingInput firstInput = new EcuSettingInput();

            firstInput.Bind(this.Owner.SettingsHandler[StringLookup.GetString(-766346614), this.Channel]);

            handler.Layout.CreateOneLineControl(firstInput, StringLookup.GetString(-766278117),
                StringLookup.GetString(-766296420), 100, Array.Empty<Control>());

            EcuSettingInput secondInput = new EcuSettingInput();

            secondInput.Bind(this.Owner.SettingsHandler[StringLookup.GetString(-766346603), this.Channel]);
            handler.Layout.CreateOneLineControl(secondInput, StringLookup.GetString(-766346572),
                StringLookup.GetString(-766000775), 100, Array.Empty<Control>());

            EcuSettingInput thirdInput = new EcuSettingInput();

            thirdInput.Bind(this.Owner.SettingsHandler[StringLookup.GetString(-766346407), this.Channel]);

            handler.Layout.CreateOneLineControl(thirdInput, StringLookup.GetString(-766346375),
                StringLookup.GetString(-766000775), 100, Array.Empty<Control>());

            EventHandler applyLayout = new EventHandler(handler.ApplyLayout);

            this.Owner.SettingsHandler.LoadingCompleted += applyLayout;

            applyLayout.Invoke(this.Owner, EventArgs.Empty);
        }
    }

    /// <summary>
    /// Builds the panel for the channel numbered ChannelIndex on Session. It also renames Session
    /// from that channel's name setting through PublishName.
    /// </summary>
    private sealed class ChannelRowBuilder2
    {
        public SettingsForm2 Owner;

        public DataPanel Session;

        public int ChannelIndex;

        /// <summary>
        /// Starts from a fixed text followed by the index. When the channel's name setting holds
        /// text, that text is appended between two fixed texts, so index 3 with a stored name gives
        /// base + "3" + opening text + name + closing text. An empty ValueString leaves the plain
        /// numbered name.
        /// </summary>
        internal string BuildDisplayName(int index)
        {
            string name = string.Empty;

            name = StringLookup.GetString(-766334733) + index.ToString();

            // The name setting is read twice, once for the test and once to append. Both reads use
            // the key that BuildChannelPanel binds to its name text box.
            if (Owner.SettingsHandler[StringLookup.GetString(-766334845)
                    + index.ToString() + StringLookup.GetString(-766299592)
                ].ValueString != string.Empty)
            {
                name = name + StringLookup.GetString(-765987775)
                    + Owner.SettingsHandler[StringLookup.GetString(-766334845)
                        + index.ToString() + StringLookup.GetString(-766299592)
                    ].ValueString + StringLookup.GetString(-766025061);
            }

            return name;
        }

        /// <summary>
        /// Uses ChannelIndex rather than anything from sender or e, so it always renames Session
        /// with this builder's own channel name.
        /// </summary>
        internal void PublishName(object sender, EventArgs e)
        {
            this.Session.Rename(this.BuildDisplayName(this.ChannelIndex));
        }

        /// <summary>
        /// Every key here is the shared prefix, then ChannelIndex, then a suffix. The combos whose
        /// values drive the refresh are stored on RowLayoutContext as FirstSetting to FifthSetting.
        /// FourthSetting exists only for channels 1 and 2 and stays null otherwise, which is why
        /// its subscription is guarded. OnSettingChanged is subscribed to each stored combo's
        /// loaded setting and committed selection, and to loading completion. It is then called
        /// once at the end.
        /// </summary>
        internal void BuildChannelPanel(object sender, EventArgs e)
        {
            RowLayoutContext context = new RowLayoutContext();

            context.Host = this;

            context.Layout = new SettingsLayout(this.Session);

            context.Layout.AddGroup(StringLookup.GetString(-766334733) + this.ChannelIndex.ToString(), false, false);

            SettingTextBox nameBox = new SettingTextBox();

            nameBox.BindSetting(this.Owner.SettingsHandler[StringLookup.GetString(-766334845)
                + this.ChannelIndex.ToString() + StringLookup.GetString(-766299592)]);

            context.Layout.AddOneLineControl(nameBox, StringLookup.GetString(-766071907), string.Empty, Array.Empty<Control>());

            // FifthSetting's items are listed with the values 0, 100, 1 and 2, so display order
            // differs from value order.
            context.FifthSetting = new SettingComboBox2();

            context.FifthSetting.AddItem(StringLookup.GetString(-766160180), 0, (ParameterSlot)null);

            context.FifthSetting.AddItem(StringLookup.GetString(-766334817), 100, (ParameterSlot)null);

            context.FifthSetting.AddItem(StringLookup.GetString(-766326419), 1, (ParameterSlot)null);

            context.FifthSetting.AddItem(StringLookup.GetString(-766334790), 2, (ParameterSlot)null);

            context.FifthSetting.BindSetting(this.Owner.SettingsHandler[StringLookup.GetString(-766334845)
                + this.ChannelIndex.ToString() + StringLookup.GetString(-766299450)]);

            context.Layout.AddOneLineControl(context.FifthSetting, StringLookup.GetString(-766296563), string.Empty, Array.Empty<Control>());

            EcuSettingInput delayInput = new EcuSettingInput();

            delayInput.Bind(this.Owner.SettingsHandler[StringLookup.GetString(-766334845)
                + this.ChannelIndex.ToString() + StringLookup.GetString(-766334629)]);

            context.Layout.CreateOneLineControl(delayInput, StringLookup.GetString(-766296219), StringLookup.GetString(-766000775), 104, Array.Empty<Control>());

            context.Layout.AddGroup(StringLookup.GetString(-766334613), false, false);

            ChannelSelector channelSelector = new ChannelSelector(this.Owner.RealtimeData, true);

            channelSelector.Bind(this.Owner.SettingsHandler[StringLookup.GetString(-766334845)
                + this.ChannelIndex.ToString() + StringLookup.GetString(-766334603)]);

            context.Layout.AddOneLineControl(channelSelector, StringLookup.GetString(-766334691), string.Empty, Array.Empty<Control>());

            SettingComboBox2 directionCombo = new SettingComboBox2();

            directionCombo.AddItem(StringLookup.GetString(-766334684), 0, (ParameterSlot)null);

            directionCombo.AddItem(StringLookup.GetString(-766334496), 1, (ParameterSlot)null);

            directionCombo.BindSetting(this.Owner.SettingsHandler[StringLookup.GetString(-766334845)
                + this.ChannelIndex.ToString() + StringLookup.GetString(-766334546)]);

            context.Layout.AddOneLineControl(directionCombo, StringLookup.GetString(-766321043), string.Empty, Array.Empty<Control>());

            context.ThirdSetting = new SettingComboBox2();

            context.ThirdSetting.AddItem(StringLookup.GetString(-766334529), 0, (ParameterSlot)null);

            context.ThirdSetting.AddItem(StringLookup.GetString(-766334394), 1, (ParameterSlot)null);

            context.ThirdSetting.BindSetting(this.Owner.SettingsHandler[StringLookup.GetString(-766334845)
                + this.ChannelIndex.ToString() + StringLookup.GetString(-766369740)]);

            context.Layout.AddOneLineControl(context.ThirdSetting, StringLookup.GetString(-766309853), string.Empty, Array.Empty<Control>());

            context.Layout.AddGroup(StringLookup.GetString(-766334358), false, false);

            // The table is created against context.Layout before it is added to that same layout.
            SettingsDisplayControl firstTable = this.Owner.CreateSettingBinding(StringLookup.GetString(-766334845)
                + this.ChannelIndex.ToString() + StringLookup.GetString(-766334339), context.Layout);

            context.Layout.AddTableControl(firstTable, StringLookup.GetString(-766334358), string.Empty, StringLookup.GetString(-766098938), StringLookup.GetString(-766098914));

            context.Layout.AddGroup(StringLookup.GetString(-766334461), false, false);

            EcuSettingInput firstInput = new EcuSettingInput();

            firstInput.Bind(this.Owner.SettingsHandler[StringLookup.GetString(-766334845)
                + this.ChannelIndex.ToString() + StringLookup.GetString(-766334444)]);

            // This row passes a unit text but no integer. secondInput below uses
            // CreateOneLineControl with 103.
            context.Layout.AddOneLineControl(firstInput, StringLookup.GetString(-766278117), StringLookup.GetString(-766296420), Array.Empty<Control>());

            EcuSettingInput secondInput = new EcuSettingInput();

            secondInput.Bind(this.Owner.SettingsHandler[StringLookup.GetString(-766334845)
                + this.ChannelIndex.ToString() + StringLookup.GetString(-766334428)]);

            context.Layout.CreateOneLineControl(secondInput, StringLookup.GetString(-766308178),
                StringLookup.GetString(-766000232), 103, Array.Empty<Control>());

            EcuSettingInput thirdInput = new EcuSettingInput();

            thirdInput.Bind(this.Owner.SettingsHandler[StringLookup.GetString(-766334845)
                + this.ChannelIndex.ToString() + StringLookup.GetString(-766334412)]);

            context.Layout.AddOneLineControl(thirdInput, StringLookup.GetString(-766307954), StringLookup.GetString(-766000775), Array.Empty<Control>());

            EcuSettingInput fourthInput = new EcuSettingInput();

            fourthInput.Bind(this.Owner.SettingsHandler[StringLookup.GetString(-766334845)
                + this.ChannelIndex.ToString() + StringLookup.GetString(-766334269)]);

            context.Layout.AddOneLineControl(fourthInput, StringLookup.GetString(-766307906), StringLookup.GetString(-766000775), Array.Empty<Control>());

            context.Layout.AddGroup(StringLookup.GetString(-766334254), false, false);

            EcuSettingInput fifthInput = new EcuSettingInput();

            fifthInput.Bind(this.Owner.SettingsHandler[StringLookup.GetString(-766334845)
                + this.ChannelIndex.ToString() + StringLookup.GetString(-766334224)]);

            context.Layout.AddOneLineControl(fifthInput, StringLookup.GetString(-766272592),
                StringLookup.GetString(-766296420), Array.Empty<Control>());

            // Set to null explicitly so that the check before wiring can tell which channels lack
            // this selector.
            context.FourthSetting = null;

            // Only channels 1 and 2 get this selector and its three tables. For any other
            // ChannelIndex the whole block is skipped.
            if (this.ChannelIndex == 1 || this.ChannelIndex == 2)
            {
                context.FourthSetting = new SettingComboBox2();

                context.FourthSetting.AddItem(StringLookup.GetString(-766308339), 0, (ParameterSlot)null);

                context.FourthSetting.AddItem(StringLookup.GetString(-766334336), 1, (ParameterSlot)null);

                context.FourthSetting.BindSetting(this.Owner.SettingsHandler[StringLookup.GetString(-766334845)
                    + this.ChannelIndex.ToString() + StringLookup.GetString(-766334319)]);

                context.Layout.AddOneLineControl(context.FourthSetting, StringLookup.GetString(-766334297),
                    string.Empty, Array.Empty<Control>());

                // All three tables pass 112 and share their second text. The inputs after the
                // block pass 111.
                SettingsDisplayControl gainTable = this.Owner.CreateSettingBinding(StringLookup.GetString(-766334845)
                    + this.ChannelIndex.ToString() + StringLookup.GetString(-766334281), context.Layout);

                context.Layout.AddTableControl(gainTable, StringLookup.GetString(-766309596),
                    StringLookup.GetString(-766334118), StringLookup.GetString(-766098938),
                    StringLookup.GetString(-766098914), 112);

                SettingsDisplayControl modeTable = this.Owner.CreateSettingBinding(StringLookup.GetString(-766334845)
                    + this.ChannelIndex.ToString() + StringLookup.GetString(-766334122), context.Layout);

                context.Layout.AddTableControl(modeTable, StringLookup.GetString(-766309414),
                    StringLookup.GetString(-766334118), StringLookup.GetString(-766098938),
                    StringLookup.GetString(-766098914), 112);

                SettingsDisplayControl limitTable = this.Owner.CreateSettingBinding(StringLookup.GetString(-766334845)
                    + this.ChannelIndex.ToString() + StringLookup.GetString(-766334087), context.Layout);

                context.Layout.AddTableControl(limitTable, StringLookup.GetString(-766309392),
                    StringLookup.GetString(-766334118), StringLookup.GetString(-766098938),
                    StringLookup.GetString(-766098914), 112);
            }

            // These three inputs are added for every channel, after the optional tables. Their
            // captions match the captions of those three tables, in the same order.
            EcuSettingInput gainInput = new EcuSettingInput();

            gainInput.Bind(this.Owner.SettingsHandler[StringLookup.GetString(-766334845)
                + this.ChannelIndex.ToString() + StringLookup.GetString(-766334196)]);

            context.Layout.CreateOneLineControl(gainInput, StringLookup.GetString(-766309596),
                StringLookup.GetString(-766334118), 111, Array.Empty<Control>());

            EcuSettingInput modeInput = new EcuSettingInput();

            modeInput.Bind(this.Owner.SettingsHandler[StringLookup.GetString(-766334845)
                + this.ChannelIndex.ToString() + StringLookup.GetString(-766334183)]);

            context.Layout.CreateOneLineControl(modeInput, StringLookup.GetString(-766309414),
                StringLookup.GetString(-766334186), 111, Array.Empty<Control>());

            EcuSettingInput limitInput = new EcuSettingInput();

            limitInput.Bind(this.Owner.SettingsHandler[StringLookup.GetString(-766334845)
                + this.ChannelIndex.ToString() + StringLookup.GetString(-766334172)]);

            context.Layout.CreateOneLineControl(limitInput, StringLookup.GetString(-766309392),
                StringLookup.GetString(-766334159), 111, Array.Empty<Control>());

            SettingComboBox2 optionCombo = new SettingComboBox2();

            optionCombo.AddItem(StringLookup.GetString(-766334001), 0, (ParameterSlot)null);

            optionCombo.AddItem(StringLookup.GetString(-766333985), 1, (ParameterSlot)null);

            optionCombo.AddItem(StringLookup.GetString(-766295616), 2, (ParameterSlot)null);

            optionCombo.AddItem(StringLookup.GetString(-766300408), 3, (ParameterSlot)null);

            optionCombo.AddItem(StringLookup.GetString(-766300416), 4, (ParameterSlot)null);

            optionCombo.AddItem(StringLookup.GetString(-766333960), 5, (ParameterSlot)null);

            optionCombo.BindSetting(this.Owner.SettingsHandler[StringLookup.GetString(-766334845)
                + this.ChannelIndex.ToString() + StringLookup.GetString(-766334079)]);

            context.Layout.AddOneLineControl(optionCombo, StringLookup.GetString(-766334059), string.Empty, Array.Empty<Control>());

            // FirstSetting is followed by a table that passes 101. SecondSetting follows with a
            // table that passes 102.
            context.FirstSetting = new SettingComboBox2();

            context.FirstSetting.AddItem(StringLookup.GetString(-766334044), 0, (ParameterSlot)null);

            context.FirstSetting.AddItem(StringLookup.GetString(-766333879), 1, (ParameterSlot)null);

            context.FirstSetting.AddItem(StringLookup.GetString(-766333861), 2, (ParameterSlot)null);

            context.FirstSetting.BindSetting(this.Owner.SettingsHandler[StringLookup.GetString(-766334845)
                + this.ChannelIndex.ToString() + StringLookup.GetString(-766333856)]);

            context.Layout.AddOneLineControl(context.FirstSetting, StringLookup.GetString(-766309194), string.Empty, Array.Empty<Control>());

            SettingsDisplayControl firstModeTable = this.Owner.CreateSettingBinding(StringLookup.GetString(-766334845)
                + this.ChannelIndex.ToString() + StringLookup.GetString(-766333833), context.Layout);

            context.Layout.AddTableControl(firstModeTable, StringLookup.GetString(-766333923), StringLookup.GetString(-766000775), StringLookup.GetString(-766098938), StringLookup.GetString(-766098914), 101);

            context.SecondSetting = new SettingComboBox2();

            context.SecondSetting.AddItem(StringLookup.GetString(-766160180), 0, (ParameterSlot)null);

            context.SecondSetting.AddItem(StringLookup.GetString(-766299448), 1, (ParameterSlot)null);

            context.SecondSetting.BindSetting(this.Owner.SettingsHandler[StringLookup.GetString(-766334845)
                + this.ChannelIndex.ToString() + StringLookup.GetString(-766333917)]);

            context.Layout.AddOneLineControl(context.SecondSetting, StringLookup.GetString(-766333900), string.Empty, Array.Empty<Control>());

            SettingsDisplayControl secondModeTable = this.Owner.CreateSettingBinding(StringLookup.GetString(-766334845)
                + this.ChannelIndex.ToString() + StringLookup.GetString(-766333729), context.Layout);

            context.Layout.AddTableControl(secondModeTable, StringLookup.GetString(-766312180), StringLookup.GetString(-766000775), StringLookup.GetString(-766098938), StringLookup.GetString(-766098914), 102);

            // One delegate serves all stored combos, so every change calls the same
            // OnSettingChanged on the shared RowLayoutContext.
            EventHandler settingChanged = new EventHandler(context.OnSettingChanged);

            context.FirstSetting.GetSetting().SettingLoaded += settingChanged;

            context.FirstSetting.AddSelectionCommitted(settingChanged);

            context.SecondSetting.GetSetting().SettingLoaded += settingChanged;

            context.SecondSetting.AddSelectionCommitted(settingChanged);

            context.ThirdSetting.GetSetting().SettingLoaded += settingChanged;

            context.ThirdSetting.AddSelectionCommitted(settingChanged);

            context.FifthSetting.GetSetting().SettingLoaded += settingChanged;

            context.FifthSetting.AddSelectionCommitted(settingChanged);

            // FourthSetting is null for channels other than 1 and 2, so it is wired only when
            // present.
            if (context.FourthSetting != null)
            {
                context.FourthSetting.GetSetting().SettingLoaded += settingChanged;

                context.FourthSetting.AddSelectionCommitted(settingChanged);
            }

            this.Owner.SettingsHandler.LoadingCompleted += settingChanged;

            // Runs once now, after all five slots are either filled or left null.
            settingChanged.Invoke(this.Owner, EventArgs.Empty);
        }
    }

    private sealed partial class PageLayoutBuilder2
    {
        /// <summary>
        /// The panel and the owning form for this builder, following the Session and Owner pairing
        /// used by the builders above.
        /// </summary>
        public DataPanel ConfigSource;

        public SettingsForm2 Owner;
    }
}
