/*
 * Builds two settings pages and keeps the realtime channel list in step with the settings.
 * LayoutBuilder.BuildLayout lays out twelve per-channel groups and some shared groups on a
 * SettingsLayout over Navigator. It then wires a single ChannelSendHandler delegate to loading,
 * version and selection events, and runs it once straight away. UpdateAvailability reads each
 * channel's mode setting and the fuel settings to decide which realtime items are available.
 * DetailsBuilder.BuildDetailsLayout lays out a second page of selectors, inputs and tables, and
 * its buttons copy live realtime readings into settings.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using FenleLin.ECUCom;

public sealed partial class SettingsForm2 : Form
{
    private sealed partial class LayoutBuilder
    {
        /// <summary>
        /// Event-handler shaped, so it can be attached to an event; both arguments are ignored. The
        /// ChannelSendHandler carries the layout builder and the final combo box, so its
        /// OnSendChannels method can be subscribed once and shared by every event wired at the end
        /// of this method.
        /// </summary>
        internal void BuildLayout(object e, EventArgs p)
        {
            ChannelSendHandler handler = new ChannelSendHandler();
            handler.Owner = this;
            handler.Builder = new SettingsLayout(Navigator);
            // Runs for channels 1 to 12 inclusive. Each channel gets its own group with four rows,
            // in this order: mode, polarity, name and function.
            for (int channel = 1; channel <= 12; channel++)
            {
                // The mode row number is 99 for channels 1 to 8 and 100 for channels 9 to 12. For
                // example, channel 8 gives 99 and channel 9 gives 100.
                int modeRow = (channel < 9) ? 99 : 100;
                handler.Builder.AddGroup(StringLookup.GetString(-766418148) + channel.ToString(), false, false);
                SettingComboBox2 modeBox = new SettingComboBox2();
                modeBox.AddItem(StringLookup.GetString(-766052996), 0, (ParameterSlot)null);
                modeBox.AddItem(StringLookup.GetString(-766418130), 1, (ParameterSlot)null);
                modeBox.AddItem(StringLookup.GetString(-766418113), 2, (ParameterSlot)null);
                // The key is built as prefix, then channel number, then suffix. UpdateAvailability
                // reads the same key, and the SettingChanged subscription near the end of
                // BuildLayout uses it too, so all three must stay identical.
                modeBox.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766417984) + channel.ToString() + StringLookup.GetString(-766299450)]);
                handler.Builder.CreateOneLineControl(modeBox, StringLookup.GetString(-766417955) + channel.ToString(), string.Empty, modeRow, Array.Empty<Control>());
                SettingComboBox2 polarityBox = new SettingComboBox2();
                polarityBox.AddItem(StringLookup.GetString(-766417938), 0, (ParameterSlot)null);
                polarityBox.AddItem(StringLookup.GetString(-766418045), 1, (ParameterSlot)null);
                polarityBox.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766418003) + channel.ToString()]);
                // The polarity row number is offset by 100 from the channel. For example, channel
                // 3 gives 103.
                handler.Builder.CreateOneLineControl(polarityBox, StringLookup.GetString(-766417988) + channel.ToString() + StringLookup.GetString(-766417845), string.Empty, channel + 100, Array.Empty<Control>());
                SettingTextBox nameBox = new SettingTextBox();
                // This name setting uses the same prefix as the realtime item keys in
                // UpdateAvailability. Its value is what UpdateAvailability passes to uts for
                // channels whose mode is neither 0 nor 1.
                nameBox.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766197763) + channel.ToString() + StringLookup.GetString(-766417849)]);
                handler.Builder.CreateOneLineControl(nameBox, StringLookup.GetString(-766417955) + channel.ToString() + StringLookup.GetString(-766417833), string.Empty, channel, Array.Empty<Control>());
                SettingComboBox2 functionBox = new SettingComboBox2();
                functionBox.AddItem(StringLookup.GetString(-766417821), 0, (ParameterSlot)null);
                // The list is filled in three steps: the entry with value 0 is added first, then
                // FillTableRows appends the table entries, and then the RemoveItem calls below
                // take out ten of them. BindSetting is only called once the list is in its final
                // form.
                Owner.FillTableRows(functionBox, ActuatorTable.OperandKind.None);
                functionBox.RemoveItem(1);
                functionBox.RemoveItem(103);
                functionBox.RemoveItem(117);
                functionBox.RemoveItem(118);
                functionBox.RemoveItem(119);
                functionBox.RemoveItem(229);
                functionBox.RemoveItem(230);
                functionBox.RemoveItem(144);
                functionBox.RemoveItem(151);
                functionBox.RemoveItem(152);
                functionBox.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766417914) + channel.ToString() + StringLookup.GetString(-766417900)]);
                handler.Builder.CreateOneLineControl(functionBox, StringLookup.GetString(-766417955) + channel.ToString() + StringLookup.GetString(-766417887), string.Empty, channel, Array.Empty<Control>());
            }
            // Shared groups follow the per-channel loop. These rows go through AddOneLineControl,
            // which takes no row number, unlike CreateOneLineControl.
            handler.Builder.AddGroup(StringLookup.GetString(-766417858), false, false);
            SettingComboBox2 sourceBox = new SettingComboBox2();
            sourceBox.AddItem(StringLookup.GetString(-765999985), 0, (ParameterSlot)null);
            sourceBox.AddItem(StringLookup.GetString(-766083571), 1, (ParameterSlot)null);
            sourceBox.AddItem(StringLookup.GetString(-766295616), 2, (ParameterSlot)null);
            sourceBox.AddItem(StringLookup.GetString(-766300408), 3, (ParameterSlot)null);
            sourceBox.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766417726)]);
            handler.Builder.AddOneLineControl(sourceBox, StringLookup.GetString(-766417687), string.Empty, Array.Empty<Control>());
            handler.Builder.AddGroup(StringLookup.GetString(-766417670), false, false);
            SettingComboBox2 enableBox = new SettingComboBox2();
            enableBox.AddItem(StringLookup.GetString(-766301270), 0, (ParameterSlot)null);
            enableBox.AddItem(StringLookup.GetString(-766300574), 1, (ParameterSlot)null);
            enableBox.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766417786)]);
            handler.Builder.AddOneLineControl(enableBox, StringLookup.GetString(-766417749), string.Empty, Array.Empty<Control>());
            handler.Builder.AddGroup(StringLookup.GetString(-766373124), false, false);
            // This box is stored on the handler rather than in a local variable. Its selection
            // commits and its setting's loads are later routed to the same delegate as the channel
            // mode changes.
            handler.Setting = new SettingComboBox2();
            handler.Setting.AddItem(StringLookup.GetString(-765987255), 0, (ParameterSlot)null);
            handler.Setting.AddItem(StringLookup.GetString(-766417740), 1, (ParameterSlot)null);
            handler.Setting.AddItem(StringLookup.GetString(-766417577), 2, (ParameterSlot)null);
            handler.Setting.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766417545)]);
            handler.Builder.AddOneLineControl(handler.Setting, StringLookup.GetString(-766373124), string.Empty, Array.Empty<Control>());
            EcuSettingInput frequencyInput = new EcuSettingInput();
            frequencyInput.Bind(Owner.SettingsHandler[StringLookup.GetString(-766417636)]);
            // The frequency row uses row number 1000. The loops below use 2000 plus the channel
            // number.
            handler.Builder.CreateOneLineControl(frequencyInput, StringLookup.GetString(-766417631), StringLookup.GetString(-766119699), 1000, Array.Empty<Control>());
            // Both loops below give channel N the row number 2000 + N, so channel 5 gets 2005 in
            // each loop. The two loops differ in setting prefix, label suffix and unit string.
            for (int channel = 1; channel <= 12; channel++)
            {
                EcuSettingInput input = new EcuSettingInput();
                input.Bind(Owner.SettingsHandler[StringLookup.GetString(-766417463) + channel.ToString()]);
                handler.Builder.CreateOneLineControl(input, StringLookup.GetString(-766418396) + channel.ToString() + StringLookup.GetString(-766417445), StringLookup.GetString(-766119699), 2000 + channel, Array.Empty<Control>());
            }
            for (int channel = 1; channel <= 12; channel++)
            {
                EcuSettingInput input = new EcuSettingInput();
                input.Bind(Owner.SettingsHandler[StringLookup.GetString(-766417431) + channel.ToString()]);
                handler.Builder.CreateOneLineControl(input, StringLookup.GetString(-766418396) + channel.ToString() + StringLookup.GetString(-766417415), StringLookup.GetString(-766375741), 2000 + channel, Array.Empty<Control>());
            }
            // A single delegate instance is created and subscribed to every trigger below. Any of
            // these events therefore runs the same OnSendChannels call.
            EventHandler eventHandler = new EventHandler(handler.OnSendChannels);
            Owner.SettingsHandler.LoadingCompleted += eventHandler;
            for (int channel = 1; channel <= 12; channel++)
            {
                // The handler is subscribed to the mode setting of each of the twelve channels, so
                // changing any channel's mode fires it.
                Owner.SettingsHandler[StringLookup.GetString(-766417984) + channel.ToString() + StringLookup.GetString(-766299450)].SettingChanged += eventHandler;
            }
            handler.Setting.AddSelectionCommitted(eventHandler);
            handler.Setting.GetSetting().SettingLoaded += eventHandler;
            Owner.SettingsHandler.VersionUpdated += eventHandler;
            // Invoked once directly with Owner as sender, so the current state is applied as soon
            // as the layout is built, without waiting for the first event.
            eventHandler(Owner, EventArgs.Empty);
        }

        /// <summary>
        /// Event-handler shaped; both arguments are ignored. For each of the twelve channels it
        /// calls uue, and sometimes uts, on the channel's realtime item. It then switches three
        /// shared realtime items, and finally queues an availability update event.
        /// </summary>
        internal void UpdateAvailability(object e, EventArgs p)
        {
            // Does nothing while settings are loading, so partly loaded values never drive
            // availability. The LoadingCompleted event gives a later chance to run.
            if (Owner.SettingsHandler.IsLoading)
            {
                return;
            }
            int num = 0;
            List<int> list = new List<int>();
            // Any fuel setting whose raw value lies in 130 to 137 marks a channel number from 1 to
            // 8. For example, 132 maps to channel 3. Channels 9 to 12 can never be marked this
            // way. A repeated value adds a duplicate entry, which is harmless because the list is
            // only used with Contains.
            foreach (ECUSetting setting in Owner.FuelSettings)
            {
                if (setting.ValueIntNoScaleNativeUnit >= 130 && setting.ValueIntNoScaleNativeUnit <= 137)
                {
                    list.Add(setting.ValueIntNoScaleNativeUnit - 129);
                }
            }
            // Loops i from 1 to 12, the same range as BuildLayout. Concatenating the int i yields
            // the same key text as channel.ToString() does there.
            for (int i = 1; i < 13; i++)
            {
                // A channel takes the first branch when its mode is 1 and isMINIorSTREET is false,
                // or when a fuel setting marked it. Such channels get an empty string passed to
                // uts and are counted in num. A fuel-marked channel takes this branch even when
                // isMINIorSTREET is true.
                if ((Owner.SettingsHandler[StringLookup.GetString(-766417984) + i + StringLookup.GetString(-766299450)].ValueIntNoScaleNativeUnit == 1 && !Owner.SettingsHandler.isMINIorSTREET) || list.Contains(i))
                {
                    Owner.RealtimeData[StringLookup.GetString(-766197763) + i + StringLookup.GetString(-766197880)].uue(true);
                    Owner.RealtimeData[StringLookup.GetString(-766197763) + i + StringLookup.GetString(-766197880)].uts(string.Empty);
                    num++;
                }
                else if (Owner.SettingsHandler[StringLookup.GetString(-766417984) + i + StringLookup.GetString(-766299450)].ValueIntNoScaleNativeUnit != 0 && !Owner.SettingsHandler.isMINIorSTREET)
                {
                    Owner.RealtimeData[StringLookup.GetString(-766197763) + i + StringLookup.GetString(-766197880)].uue(true);
                    Owner.RealtimeData[StringLookup.GetString(-766197763) + i + StringLookup.GetString(-766197880)].uts(Owner.SettingsHandler[StringLookup.GetString(-766197763) + i + StringLookup.GetString(-766417849)].ValueString);
                }
                else
                {
                    Owner.RealtimeData[StringLookup.GetString(-766197763) + i + StringLookup.GetString(-766197880)].uue(false);
                }
            }
            // The three shared realtime items take uue(false) only when no channel reached the
            // first branch. A single counted channel is enough to pass true to all three.
            if (num == 0)
            {
                Owner.RealtimeData[StringLookup.GetString(-765997996)].uue(false);
                Owner.RealtimeData[StringLookup.GetString(-766417419)].uue(false);
                Owner.RealtimeData[StringLookup.GetString(-766417510)].uue(false);
            }
            else
            {
                Owner.RealtimeData[StringLookup.GetString(-765997996)].uue(true);
                Owner.RealtimeData[StringLookup.GetString(-766417419)].uue(true);
                Owner.RealtimeData[StringLookup.GetString(-766417510)].uue(true);
            }
            // Queued after all twelve channels and the three shared items have been updated, so a
            // single event reflects the whole pass.
            Owner.RealtimeData.QueSendItemAvailabilityUpdateEvent();
        }

        /// <summary>
        /// Each call adds one more subscription. Calling it twice for the same setting makes
        /// LoadedHandler run twice per change.
        /// </summary>
        internal void SubscribeSettingChanged(ECUSetting e)
        {
            e.SettingChanged += LoadedHandler;
        }
    }

    /// <summary>
    /// Builds the details page. Navigator is the target passed to the SettingsLayout, and Owner
    /// supplies the settings, the realtime data and the theme.
    /// </summary>
    private sealed class DetailsBuilder
    {
        public DataPanel Navigator;
        public SettingsForm2 Owner;

        /// <summary>
        /// Event-handler shaped; both arguments are ignored. The DetailsContext keeps the layout
        /// and the four selector boxes, so its OnSettingChanged method can reach them after this
        /// method returns.
        /// </summary>
        internal void BuildDetailsLayout(object e, EventArgs p)
        {
            DetailsContext context = new DetailsContext();
            context.Owner = this;
            context.Panel = new SettingsLayout(Navigator);
            context.Panel.AddGroup(StringLookup.GetString(-766386402), false, false);
            // Declared here but only assigned near the end, after every control exists. This way
            // no subscriber can fire before the layout is complete.
            EventHandler eventHandler;
            Label label = new Label();
            label.ForeColor = Color.White;
            label.AutoSize = true;
            label.Text = StringLookup.GetString(-766386393);
            context.Panel.AddOneLineControl(label, string.Empty, string.Empty, Array.Empty<Control>());
            AutoSizeButton calibrateButton = new AutoSizeButton();
            // Created hidden. This code never makes it visible, but its Click handler is still
            // attached.
            calibrateButton.Visible = false;
            calibrateButton.BackColor = Color.Transparent;
            calibrateButton.Text = StringLookup.GetString(-766386281);
            calibrateButton.Width = 200;
            context.Panel.AddOneLineControl(calibrateButton, string.Empty, string.Empty, Array.Empty<Control>());
            // Each click creates and shows a new modeless SensorCalibrationForm, so repeated
            // clicks open several windows. ShowPosition does the same steps.
            calibrateButton.Click += delegate
            {
                SensorCalibrationForm form = new SensorCalibrationForm();
                form.SetSettingsHandler(Owner.SettingsHandler);
                form.SetRealtimeHandler(Owner.RealtimeData);
                form.Show();
            };
            context.Panel.AddGroup(StringLookup.GetString(-766387189), false, false);
            context.PrimarySelector = new SettingComboBox2();
            context.PrimarySelector.AddItem(StringLookup.GetString(-766387172), 0, (ParameterSlot)null);
            context.PrimarySelector.AddItem(StringLookup.GetString(-766387154), 1, (ParameterSlot)null);
            context.PrimarySelector.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766386247)]);
            context.Panel.AddOneLineControl(context.PrimarySelector, StringLookup.GetString(-766387189), string.Empty, Array.Empty<Control>());
            // The two buttons share the same text and size. Each is passed as the trailing control
            // of its input's row, and their Click handlers are attached after the layout is built.
            AutoSizeButton primaryButton = new AutoSizeButton();
            primaryButton.BackColor = Color.Transparent;
            primaryButton.Text = StringLookup.GetString(-766428978);
            primaryButton.Width = 140;
            primaryButton.Height = 22;
            AutoSizeButton secondaryButton = new AutoSizeButton();
            secondaryButton.BackColor = Color.Transparent;
            secondaryButton.Text = StringLookup.GetString(-766428978);
            secondaryButton.Width = 140;
            secondaryButton.Height = 22;
            context.Panel.AddGroup(StringLookup.GetString(-766402495), false, false);
            EcuSettingInput primaryInput = new EcuSettingInput();
            // The setting bound here is the one ApplyPrimarySetting overwrites. The primary
            // reference input below is bound to the other setting that method writes.
            primaryInput.Bind(Owner.SettingsHandler[StringLookup.GetString(-766008852)]);
            context.Panel.CreateOneLineControl(primaryInput, StringLookup.GetString(-766402459), StringLookup.GetString(-766205634), 1, new Control[] { primaryButton });
            EcuSettingInput secondaryInput = new EcuSettingInput();
            secondaryInput.Bind(Owner.SettingsHandler[StringLookup.GetString(-766008913)]);
            context.Panel.CreateOneLineControl(secondaryInput, StringLookup.GetString(-766402555), StringLookup.GetString(-766205634), 1, new Control[] { secondaryButton });
            EcuSettingInput primaryReferenceInput = new EcuSettingInput();
            primaryReferenceInput.Bind(Owner.SettingsHandler[StringLookup.GetString(-766008946)]);
            context.Panel.CreateOneLineControl(primaryReferenceInput, StringLookup.GetString(-766402525), StringLookup.GetString(-766205634), 1, Array.Empty<Control>());
            EcuSettingInput secondaryReferenceInput = new EcuSettingInput();
            secondaryReferenceInput.Bind(Owner.SettingsHandler[StringLookup.GetString(-766008753)]);
            context.Panel.CreateOneLineControl(secondaryReferenceInput, StringLookup.GetString(-766402363), StringLookup.GetString(-766205634), 1, Array.Empty<Control>());
            context.Panel.AddGroup(StringLookup.GetString(-766402331), false, false);
            EcuSettingInput limitInput = new EcuSettingInput();
            limitInput.Bind(Owner.SettingsHandler[StringLookup.GetString(-766402431)]);
            context.Panel.CreateOneLineControl(limitInput, StringLookup.GetString(-766386703), StringLookup.GetString(-766000775), 1, Array.Empty<Control>());
            context.SecondarySelector = new SettingComboBox2();
            context.SecondarySelector.AddItem(StringLookup.GetString(-766388855), 0, (ParameterSlot)null);
            // The item values are 0, 2 and 3, with no item for 1. This box's setting is also
            // subscribed for SettingLoaded later, by a key lookup instead of GetSetting.
            context.SecondarySelector.AddItem(StringLookup.GetString(-766386811), 2, (ParameterSlot)null);
            context.SecondarySelector.AddItem(StringLookup.GetString(-766386759), 3, (ParameterSlot)null);
            context.SecondarySelector.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766008774)]);
            context.Panel.CreateOneLineControl(context.SecondarySelector, StringLookup.GetString(-766386595), string.Empty, 1, Array.Empty<Control>());
            // Receives two settings, a value index from the realtime item's uui, both handlers,
            // the layout and the default theme. It is then added as a table control with a final
            // argument of 3; the second panel below uses 2.
            EcuSettingPanel settingPanel = new EcuSettingPanel();
            settingPanel.SetSecondarySetting(Owner.SettingsHandler[StringLookup.GetString(-766008722)]);
            settingPanel.SetPrimarySetting(Owner.SettingsHandler[StringLookup.GetString(-766008828)]);
            settingPanel.SetValueIndex(Owner.RealtimeData[StringLookup.GetString(-766402396)].uui());
            settingPanel.realtimeHandler = Owner.RealtimeData;
            settingPanel.SetDisplayOptions(context.Panel);
            settingPanel.settingsHandler = Owner.SettingsHandler;
            settingPanel.connectionInfo = Owner.DefaultTheme;
            context.Panel.AddTableControl(settingPanel, StringLookup.GetString(-766386506), StringLookup.GetString(-766386323), StringLookup.GetString(-766386317), 3);
            context.ThirdSelector = new SettingComboBox2();
            context.ThirdSelector.AddItem(StringLookup.GetString(-766402226), 0, (ParameterSlot)null);
            context.ThirdSelector.AddItem(StringLookup.GetString(-766260992), 1, (ParameterSlot)null);
            context.ThirdSelector.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766402221)]);
            context.Panel.CreateOneLineControl(context.ThirdSelector, StringLookup.GetString(-766402304), string.Empty, 1, Array.Empty<Control>());
            EcuSettingInput thirdInput = new EcuSettingInput();
            thirdInput.Bind(Owner.SettingsHandler[StringLookup.GetString(-766402260)]);
            // Uses row number 222 and repeats the label of the ThirdSelector row just above.
            context.Panel.CreateOneLineControl(thirdInput, StringLookup.GetString(-766402304), StringLookup.GetString(-766205634), 222, Array.Empty<Control>());
            EcuSettingPanel settingPanel2 = new EcuSettingPanel();
            settingPanel2.SetSecondarySetting(Owner.SettingsHandler[StringLookup.GetString(-766402101)]);
            settingPanel2.SetPrimarySetting(Owner.SettingsHandler[StringLookup.GetString(-766402077)]);
            settingPanel2.SetValueIndex(Owner.RealtimeData[StringLookup.GetString(-766402149)].uui());
            settingPanel2.realtimeHandler = Owner.RealtimeData;
            settingPanel2.SetDisplayOptions(context.Panel);
            settingPanel2.settingsHandler = Owner.SettingsHandler;
            settingPanel2.connectionInfo = Owner.DefaultTheme;
            context.Panel.AddTableControl(settingPanel2, StringLookup.GetString(-766386450), StringLookup.GetString(-766386555), StringLookup.GetString(-766386519), 2);
            context.Panel.AddGroup(StringLookup.GetString(-766402137), false, false);
            context.FourthSelector = new SettingComboBox2();
            context.FourthSelector.AddItem(StringLookup.GetString(-766301270), 0, (ParameterSlot)null);
            context.FourthSelector.AddItem(StringLookup.GetString(-766401974), 1, (ParameterSlot)null);
            context.FourthSelector.AddItem(StringLookup.GetString(-766401964), 2, (ParameterSlot)null);
            context.FourthSelector.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766401928)]);
            context.Panel.AddOneLineControl(context.FourthSelector, StringLookup.GetString(-766402043), string.Empty, Array.Empty<Control>());
            EcuSettingInput fourthInput = new EcuSettingInput();
            fourthInput.Bind(Owner.SettingsHandler[StringLookup.GetString(-766402008)]);
            // Row number 111. The table control added next uses 112 and the same label and unit
            // strings.
            context.Panel.CreateOneLineControl(fourthInput, StringLookup.GetString(-766401996), StringLookup.GetString(-766401849), 111, Array.Empty<Control>());
            // The display control comes from the owner's CreateSettingBinding and is added through
            // the six-argument AddTableControl overload.
            SettingsDisplayControl val = Owner.CreateSettingBinding(StringLookup.GetString(-766401838), context.Panel);
            context.Panel.AddTableControl(val, StringLookup.GetString(-766401996), StringLookup.GetString(-766401849), string.Empty, string.Empty, 112);
            primaryButton.Click += ApplyPrimarySetting;
            secondaryButton.Click += ApplySecondarySetting;
            // A single delegate, subscribed to commits and loads of all four selectors and to
            // LoadingCompleted. The secondary selector's setting is reached through its settings
            // key rather than GetSetting.
            eventHandler = new EventHandler(context.OnSettingChanged);
            context.SecondarySelector.AddSelectionCommitted(eventHandler);
            Owner.SettingsHandler[StringLookup.GetString(-766008774)].SettingLoaded += eventHandler;
            context.FourthSelector.AddSelectionCommitted(eventHandler);
            context.FourthSelector.GetSetting().SettingLoaded += eventHandler;
            context.PrimarySelector.AddSelectionCommitted(eventHandler);
            context.PrimarySelector.GetSetting().SettingLoaded += eventHandler;
            context.ThirdSelector.AddSelectionCommitted(eventHandler);
            context.ThirdSelector.GetSetting().SettingLoaded += eventHandler;
            Owner.SettingsHandler.LoadingCompleted += eventHandler;
            // Run once immediately, with Owner as sender, so the page reflects the current
            // selector values from the start.
            eventHandler(Owner, EventArgs.Empty);
        }

        /// <summary>
        /// Event-handler shaped; both arguments are ignored. Each call opens a new modeless
        /// calibration form, with the same steps as the hidden button's Click handler.
        /// </summary>
        internal void ShowPosition(object e, EventArgs p)
        {
            SensorCalibrationForm form = new SensorCalibrationForm();
            form.SetSettingsHandler(Owner.SettingsHandler);
            form.SetRealtimeHandler(Owner.RealtimeData);
            form.Show();
        }

        /// <summary>
        /// Reads two realtime values through usx and writes them into the primary setting and the
        /// primary reference setting. SendLoadedEvent is raised after each write, so SettingLoaded
        /// subscribers react as they would to a load.
        /// </summary>
        internal void ApplyPrimarySetting(object e, EventArgs p)
        {
            Owner.SettingsHandler[StringLookup.GetString(-766008852)].ValueDouble = Owner.RealtimeData[StringLookup.GetString(-766008636)].usx();
            Owner.SettingsHandler[StringLookup.GetString(-766008852)].SendLoadedEvent();
            Owner.SettingsHandler[StringLookup.GetString(-766008946)].ValueDouble = Owner.RealtimeData[StringLookup.GetString(-766008595)].usx();
            Owner.SettingsHandler[StringLookup.GetString(-766008946)].SendLoadedEvent();
        }

        /// <summary>
        /// Reads the same two realtime items as ApplyPrimarySetting. Only the target settings
        /// differ: the secondary setting and the secondary reference setting.
        /// </summary>
        internal void ApplySecondarySetting(object e, EventArgs p)
        {
            Owner.SettingsHandler[StringLookup.GetString(-766008913)].ValueDouble = Owner.RealtimeData[StringLookup.GetString(-766008636)].usx();
            Owner.SettingsHandler[StringLookup.GetString(-766008913)].SendLoadedEvent();
            Owner.SettingsHandler[StringLookup.GetString(-766008753)].ValueDouble = Owner.RealtimeData[StringLookup.GetString(-766008595)].usx();
            Owner.SettingsHandler[StringLookup.GetString(-766008753)].SendLoadedEvent();
        }
    }

    private sealed partial class ContextHolder3
    {
        /// <summary>
        /// Has the same pair of fields as DetailsBuilder, Navigator and Owner.
        /// </summary>
        public DataPanel Navigator;

        public SettingsForm2 Owner;
    }
}
