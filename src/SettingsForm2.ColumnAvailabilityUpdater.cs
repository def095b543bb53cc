/*
 * Builds several settings pages inside a DataPanel and keeps their visibility in step with the
 * current settings. Each builder method has an event-handler signature. It creates a
 * SettingsLayout, adds groups, and binds SettingComboBox2 and EcuSettingInput controls to entries
 * of Owner.SettingsHandler, which it looks up by keys assembled from StringLookup strings and row,
 * channel or section numbers. ColumnAvailabilityUpdater and SectionBuilder hand their layout and
 * key controls to an updater object. They subscribe that updater's OnSettingChanged to selection,
 * load and loading-completed events, then call it once directly. ChannelMaskUpdater and
 * DeferredLayoutHandler skip their work while SettingsHandler.IsLoading is true, and run Relayout
 * only once loading has finished.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using FenleLin.ECUCom.ECUSetting;

public sealed partial class SettingsForm2 : Form
{
    /// <summary>
    /// Builds one settings page and supplies the two correction buttons on it. It shares its
    /// GroupUpdater with the controls that later drive group visibility.
    /// </summary>
    private sealed class ColumnAvailabilityUpdater
    {
        /// <summary>
        /// Form whose SettingsHandler and RealtimeData are read by every method here. It must be
        /// set before BuildLayout or either correction handler runs.
        /// </summary>
        public SettingsForm2 Owner;
        /// <summary>
        /// Panel that receives the SettingsLayout created in BuildLayout.
        /// </summary>
        public DataPanel Context;
        /// <summary>
        /// Adds every group and control in one fixed order, then wires the shared handler and fires
        /// it once. The sender and event arguments are ignored, so the method can be attached to
        /// any EventHandler event.
        /// </summary>
        internal void BuildLayout(object e, EventArgs p)
        {
            // The updater points back to this builder and keeps the layout and the combos that it
            // later reacts to. Its fields are filled in as the controls are created below.
            GroupUpdater updater = new GroupUpdater();
            updater.Owner = this;
            updater.Mask = new SettingsLayout(Context);
            updater.Mask.AddGroup(StringLookup.GetString(-766340655), false, false);
            // SettingB offers values 0 through 7, each with its own label. It is kept on the
            // updater because it is one of the controls whose changes call the handler.
            updater.SettingB = new SettingComboBox2();
            updater.SettingB.AddItem(StringLookup.GetString(-766340611), 0, (ParameterSlot)null);
            updater.SettingB.AddItem(StringLookup.GetString(-766340735), 1, (ParameterSlot)null);
            updater.SettingB.AddItem(StringLookup.GetString(-766340695), 2, (ParameterSlot)null);
            updater.SettingB.AddItem(StringLookup.GetString(-766340679), 3, (ParameterSlot)null);
            updater.SettingB.AddItem(StringLookup.GetString(-766340535), 4, (ParameterSlot)null);
            updater.SettingB.AddItem(StringLookup.GetString(-766340519), 5, (ParameterSlot)null);
            updater.SettingB.AddItem(StringLookup.GetString(-766340503), 6, (ParameterSlot)null);
            updater.SettingB.AddItem(StringLookup.GetString(-766340487), 7, (ParameterSlot)null);
            // The key used here is subscribed separately for SettingLoaded further down, through
            // the indexer rather than through GetSetting.
            updater.SettingB.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766340780)]);
            updater.Mask.AddOneLineControl(updater.SettingB, StringLookup.GetString(-766340655), string.Empty);
            // Collects the eight per-channel combos so that each one can later be hooked to the
            // shared handler.
            updater.ItemSettings = new List<SettingComboBox2>();
            // Runs eight times. Each pass builds one channel combo, binds it to the key suffixed 1
            // to 8, labels it with a letter A to H, and tags it 1001 to 1008.
            for (int index = 0; 8 > index; index++)
            {
                int number = index + 1;
                // The character code 65 + index gives 'A' for index 0 and 'H' for index 7.
                string letter = char.ToString((char)(65 + index));
                SettingComboBox2 source = new SettingComboBox2();
                // Value 0 is always the first entry on every channel.
                source.AddItem(StringLookup.GetString(-765999985), 0, (ParameterSlot)null);
                // Only the first two channels get this pair of labels, with their values swapped.
                // Channel 1 maps the first label to 1 and the second to 92, while channel 2 maps
                // them to 91 and 1. Channels 3 to 8 get neither label.
                if (0 == index)
                {
                    source.AddItem(StringLookup.GetString(-766340599), 1, (ParameterSlot)null);
                    source.AddItem(StringLookup.GetString(-766340575), 92, (ParameterSlot)null);
                }
                else if (1 == index)
                {
                    source.AddItem(StringLookup.GetString(-766340599), 91, (ParameterSlot)null);
                    source.AddItem(StringLookup.GetString(-766340575), 1, (ParameterSlot)null);
                }
                // Every channel gets these entries, from value 101 onward, in this order. The list
                // order is not the order of the values.
                source.AddItem(StringLookup.GetString(-766340391), 101, (ParameterSlot)null);
                source.AddItem(StringLookup.GetString(-766340353), 102, (ParameterSlot)null);
                source.AddItem(StringLookup.GetString(-766340459), 103, (ParameterSlot)null);
                source.AddItem(StringLookup.GetString(-766340277), 104, (ParameterSlot)null);
                source.AddItem(StringLookup.GetString(-766340255), 105, (ParameterSlot)null);
                source.AddItem(StringLookup.GetString(-766340345), 106, (ParameterSlot)null);
                source.AddItem(StringLookup.GetString(-766340291), 107, (ParameterSlot)null);
                source.AddItem(StringLookup.GetString(-766340141), 108, (ParameterSlot)null);
                source.AddItem(StringLookup.GetString(-766340215), 3, (ParameterSlot)null);
                source.AddItem(StringLookup.GetString(-766340207), 18, (ParameterSlot)null);
                source.AddItem(StringLookup.GetString(-766340171), 19, (ParameterSlot)null);
                source.AddItem(StringLookup.GetString(-766339979), 4, (ParameterSlot)null);
                source.AddItem(StringLookup.GetString(-766340038), 14, (ParameterSlot)null);
                source.AddItem(StringLookup.GetString(-766339843), 7, (ParameterSlot)null);
                source.AddItem(StringLookup.GetString(-766339907), 8, (ParameterSlot)null);
                source.AddItem(StringLookup.GetString(-766339717), 9, (ParameterSlot)null);
                source.AddItem(StringLookup.GetString(-766339783), 10, (ParameterSlot)null);
                source.AddItem(StringLookup.GetString(-766339609), 11, (ParameterSlot)null);
                source.AddItem(StringLookup.GetString(-766339676), 2, (ParameterSlot)null);
                source.AddItem(StringLookup.GetString(-766339479), 13, (ParameterSlot)null);
                source.AddItem(StringLookup.GetString(-766339559), 5, (ParameterSlot)null);
                source.AddItem(StringLookup.GetString(-766339378), 6, (ParameterSlot)null);
                source.AddItem(StringLookup.GetString(-766339340), 15, (ParameterSlot)null);
                // Channels 1 and 2 get extra entries whose labels end with the channel number. For
                // channel 2, for example, the label string is followed by "2".
                if (2 > index)
                {
                    source.AddItem(StringLookup.GetString(-766339398) + number, 16, (ParameterSlot)null);
                    source.AddItem(StringLookup.GetString(-766339228) + number, 21, (ParameterSlot)null);
                    source.AddItem(StringLookup.GetString(-766339284) + number, 12, (ParameterSlot)null);
                    // True only for index 0, so value 22 is offered on the first channel alone.
                    if (1 > index)
                    {
                        source.AddItem(StringLookup.GetString(-766339101), 22, (ParameterSlot)null);
                    }
                    source.AddItem(StringLookup.GetString(-766339154) + number, 23, (ParameterSlot)null);
                    source.AddItem(StringLookup.GetString(-766338963) + number, 20, (ParameterSlot)null);
                }
                // Values 25 and 17 are offered on channels 1 to 4 only.
                if (4 > index)
                {
                    source.AddItem(StringLookup.GetString(-766339031) + number, 25, (ParameterSlot)null);
                    source.AddItem(StringLookup.GetString(-766338858) + number, 17, (ParameterSlot)null);
                }
                // Value 24 is added after the 25 and 17 entries, so on channels 1 and 2 it comes
                // last.
                if (2 > index)
                {
                    source.AddItem(StringLookup.GetString(-766338926) + number, 24, (ParameterSlot)null);
                }
                // Each channel binds to its own numbered key. Index 0 uses suffix 1, so the keys
                // run from 1 to 8 and match number, not index.
                source.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766338727) + number]);
                // The fourth argument is the row's numeric tag, 1000 + number. The tags therefore
                // run from 1001 to 1008.
                updater.Mask.CreateOneLineControl(source, StringLookup.GetString(-766338706) + letter, string.Empty, 1000 + number);
                updater.ItemSettings.Add(source);
            }
            // This group and several that follow use the overload that also takes a number: 3
            // here, and 111, 1 and 1 below.
            updater.Mask.AddGroup(StringLookup.GetString(-766338701), 3, false, false);
            // Loops from 1 through 16 inclusive, so there are sixteen rows. Each one binds to
            // prefix + num + suffix and is tagged 2001 to 2016.
            for (int num = 1; 16 >= num; num++)
            {
                SettingComboBox2 output = new SettingComboBox2();
                output.AddItem(StringLookup.GetString(-766338773), 0, (ParameterSlot)null);
                output.AddItem(StringLookup.GetString(-766338609), 1, (ParameterSlot)null);
                output.AddItem(StringLookup.GetString(-766338589), 2, (ParameterSlot)null);
                output.AddItem(StringLookup.GetString(-766338681), 3, (ParameterSlot)null);
                output.AddItem(StringLookup.GetString(-766338629), 4, (ParameterSlot)null);
                output.AddItem(StringLookup.GetString(-766338465), 5, (ParameterSlot)null);
                output.AddItem(StringLookup.GetString(-766338445), 6, (ParameterSlot)null);
                output.AddItem(StringLookup.GetString(-766338537), 7, (ParameterSlot)null);
                // Besides values 0 to 7, each row also offers 255 as its last entry.
                output.AddItem(StringLookup.GetString(-766052996), 255, (ParameterSlot)null);
                output.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766338357) + num + StringLookup.GetString(-766338343)]);
                // The label is built the same way as the settings key, by putting num between two
                // lookup strings.
                updater.Mask.CreateOneLineControl(output, StringLookup.GetString(-766376049) + num + StringLookup.GetString(-766338325), string.Empty, 2000 + num);
            }
            updater.Mask.AddGroup(StringLookup.GetString(-766338320), 111, false, false);
            // The four inputs in this group all share tag 111, the same number passed to the group
            // itself. Their second and fourth inputs use the same unit string, and so do the first
            // and third.
            EcuSettingInput firstInput = new EcuSettingInput();
            firstInput.Bind(Owner.SettingsHandler[StringLookup.GetString(-766338408)]);
            updater.Mask.CreateOneLineControl(firstInput, StringLookup.GetString(-766338388), StringLookup.GetString(-766205634), 111);
            EcuSettingInput secondInput = new EcuSettingInput();
            secondInput.Bind(Owner.SettingsHandler[StringLookup.GetString(-766338382)]);
            updater.Mask.CreateOneLineControl(secondInput, StringLookup.GetString(-766338216), StringLookup.GetString(-766338195), 111);
            EcuSettingInput thirdInput = new EcuSettingInput();
            thirdInput.Bind(Owner.SettingsHandler[StringLookup.GetString(-766338182)]);
            updater.Mask.CreateOneLineControl(thirdInput, StringLookup.GetString(-766338290), StringLookup.GetString(-766205634), 111);
            EcuSettingInput fourthInput = new EcuSettingInput();
            fourthInput.Bind(Owner.SettingsHandler[StringLookup.GetString(-766338284)]);
            updater.Mask.CreateOneLineControl(fourthInput, StringLookup.GetString(-766338246), StringLookup.GetString(-766338195), 111);
            updater.Mask.AddGroup(StringLookup.GetString(-766338097), 1, false, false);
            // ModeSetting takes values 0 to 2. It is kept on the updater and later subscribed for
            // both commit and load.
            updater.ModeSetting = new SettingComboBox2();
            updater.ModeSetting.AddItem(StringLookup.GetString(-766338092), 0, (ParameterSlot)null);
            updater.ModeSetting.AddItem(StringLookup.GetString(-766338074), 1, (ParameterSlot)null);
            updater.ModeSetting.AddItem(StringLookup.GetString(-766338165), 2, (ParameterSlot)null);
            updater.ModeSetting.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766338159)]);
            updater.Mask.AddOneLineControl(updater.ModeSetting, StringLookup.GetString(-766338137), string.Empty);
            // This combo is bound and shown, tagged 202, but it is not connected to the shared
            // handler.
            SettingComboBox2 optionCombo = new SettingComboBox2();
            optionCombo.AddItem(StringLookup.GetString(-766337973), 0, (ParameterSlot)null);
            optionCombo.AddItem(StringLookup.GetString(-766337952), 1, (ParameterSlot)null);
            optionCombo.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766338041)]);
            updater.Mask.CreateOneLineControl(optionCombo, StringLookup.GetString(-766338002), string.Empty, 202);
            // The form creates the display control, given this page's layout. It is then added as
            // a table with three strings and tag 201.
            SettingsDisplayControl firstDisplay = Owner.CreateSettingBinding(StringLookup.GetString(-766337996), updater.Mask);
            updater.Mask.AddTableControl(firstDisplay, StringLookup.GetString(-766337838), StringLookup.GetString(-766337797), StringLookup.GetString(-765997792), 201);
            updater.Mask.AddGroup(StringLookup.GetString(-766337890), 1, false, false);
            // This label is not bound to any setting. Its two lookup strings are joined by
            // Environment.NewLine so that it shows two lines.
            Label infoLabel = new Label();
            infoLabel.ForeColor = System.Drawing.Color.White;
            infoLabel.AutoSize = true;
            infoLabel.Text = StringLookup.GetString(-766337859) + Environment.NewLine + StringLookup.GetString(-766337669);
            updater.Mask.CreateOneLineControl(infoLabel, string.Empty, string.Empty, 25);
            // The first sensor combo has values 0 and 1, while the second adds a value 2 with its
            // own label. Both use the same unit string and are tagged 101 and 102.
            SettingComboBox2 firstSensorType = new SettingComboBox2();
            firstSensorType.AddItem(StringLookup.GetString(-766337592), 0, (ParameterSlot)null);
            firstSensorType.AddItem(StringLookup.GetString(-766359936), 1, (ParameterSlot)null);
            firstSensorType.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766337584)]);
            updater.Mask.CreateOneLineControl(firstSensorType, StringLookup.GetString(-766337563), StringLookup.GetString(-766337545), 101);
            SettingComboBox2 secondSensorType = new SettingComboBox2();
            secondSensorType.AddItem(StringLookup.GetString(-766337592), 0, (ParameterSlot)null);
            secondSensorType.AddItem(StringLookup.GetString(-766359936), 1, (ParameterSlot)null);
            secondSensorType.AddItem(StringLookup.GetString(-766337626), 2, (ParameterSlot)null);
            secondSensorType.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766337612)]);
            updater.Mask.CreateOneLineControl(secondSensorType, StringLookup.GetString(-766337442), StringLookup.GetString(-766337545), 102);
            // LinkSetting is one of the combos that call the handler, and it shares its label
            // string with extraCombo below. The rows are tagged 10 and 12.
            updater.LinkSetting = new SettingComboBox2();
            updater.LinkSetting.AddItem(StringLookup.GetString(-766337439), 0, (ParameterSlot)null);
            updater.LinkSetting.AddItem(StringLookup.GetString(-766337531), 1, (ParameterSlot)null);
            updater.LinkSetting.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766337479)]);
            updater.Mask.CreateOneLineControl(updater.LinkSetting, StringLookup.GetString(-766312681), string.Empty, 10);
            SettingComboBox2 extraCombo = new SettingComboBox2();
            extraCombo.AddItem(StringLookup.GetString(-766337333), 0, (ParameterSlot)null);
            extraCombo.AddItem(StringLookup.GetString(-766337324), 56746, (ParameterSlot)null);
            extraCombo.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766337282)]);
            updater.Mask.CreateOneLineControl(extraCombo, StringLookup.GetString(-766312681), string.Empty, 12);
            // The note label shares tag 12 with extraCombo.
            Label noteLabel = new Label();
            noteLabel.ForeColor = System.Drawing.Color.White;
            noteLabel.AutoSize = true;
            noteLabel.Text = StringLookup.GetString(-766337402);
            updater.Mask.CreateOneLineControl(noteLabel, string.Empty, string.Empty, 12);
            // The two buttons are 140 wide and tagged 11 and 13. These are the same tags as
            // firstFactor and secondFactor, which each button rescales.
            AutoSizeButton firstButton = new AutoSizeButton();
            firstButton.Visible = true;
            firstButton.BackColor = System.Drawing.Color.Transparent;
            firstButton.Text = StringLookup.GetString(-766337159);
            firstButton.Width = 140;
            updater.Mask.CreateOneLineControl(firstButton, string.Empty, string.Empty, 11);
            // Subscribing after CreateOneLineControl still takes effect, because Click is raised
            // only when the user presses the button.
            firstButton.Click += ApplyLambdaCorrection;
            AutoSizeButton secondButton = new AutoSizeButton();
            secondButton.Visible = true;
            secondButton.BackColor = System.Drawing.Color.Transparent;
            secondButton.Text = StringLookup.GetString(-766337278);
            secondButton.Width = 140;
            updater.Mask.CreateOneLineControl(secondButton, string.Empty, string.Empty, 13);
            secondButton.Click += ApplySecondaryLambdaCorrection;
            // firstFactor and secondFactor are bound to the same keys that ApplyLambdaCorrection
            // and ApplySecondaryLambdaCorrection multiply. Each button therefore changes the value
            // shown in the input with its tag.
            EcuSettingInput firstFactor = new EcuSettingInput();
            firstFactor.Bind(Owner.SettingsHandler[StringLookup.GetString(-766337237)]);
            updater.Mask.CreateOneLineControl(firstFactor, StringLookup.GetString(-766337230), StringLookup.GetString(-766000775), 11);
            EcuSettingInput secondFactor = new EcuSettingInput();
            secondFactor.Bind(Owner.SettingsHandler[StringLookup.GetString(-766337060)]);
            updater.Mask.CreateOneLineControl(secondFactor, StringLookup.GetString(-766337049), StringLookup.GetString(-766000775), 13);
            updater.Mask.AddGroup(StringLookup.GetString(-766337126), false, false);
            // FlagSetting takes values 0 and 1. Its two inputs below are both tagged 401.
            updater.FlagSetting = new SettingComboBox2();
            updater.FlagSetting.AddItem(StringLookup.GetString(-766160180), 0, (ParameterSlot)null);
            updater.FlagSetting.AddItem(StringLookup.GetString(-766299448), 1, (ParameterSlot)null);
            updater.FlagSetting.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766337095)]);
            updater.Mask.AddOneLineControl(updater.FlagSetting, StringLookup.GetString(-766418880), string.Empty);
            EcuSettingInput flagInputA = new EcuSettingInput();
            flagInputA.Bind(Owner.SettingsHandler[StringLookup.GetString(-766418840)]);
            updater.Mask.CreateOneLineControl(flagInputA, StringLookup.GetString(-766418830), StringLookup.GetString(-766338195), 401);
            EcuSettingInput flagInputB = new EcuSettingInput();
            flagInputB.Bind(Owner.SettingsHandler[StringLookup.GetString(-766418937)]);
            updater.Mask.CreateOneLineControl(flagInputB, StringLookup.GetString(-766320763), StringLookup.GetString(-766087857), 401);
            updater.Mask.AddGroup(StringLookup.GetString(-766418899), false, false);
            // SettingA offers only the values 0 and 172.
            updater.SettingA = new SettingComboBox2();
            updater.SettingA.AddItem(StringLookup.GetString(-766418889), 0, (ParameterSlot)null);
            updater.SettingA.AddItem(StringLookup.GetString(-766418725), 172, (ParameterSlot)null);
            updater.SettingA.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766418814)]);
            updater.Mask.AddOneLineControl(updater.SettingA, StringLookup.GetString(-766418759), string.Empty);
            // This list is local and serves only the subscription loop further down. The combos
            // themselves stay alive inside the layout.
            List<SettingComboBox2> channelCombos = new List<SettingComboBox2>();
            for (int index = 0; 8 > index; index++)
            {
                int number = index + 1;
                string letter = char.ToString((char)(65 + index));
                // These eight combos each offer values 0 to 7. They bind to keys suffixed 1 to 8
                // and are tagged 311 to 318.
                SettingComboBox2 channel = new SettingComboBox2();
                channel.AddItem(StringLookup.GetString(-765999985), 0, (ParameterSlot)null);
                channel.AddItem(StringLookup.GetString(-766418623), 1, (ParameterSlot)null);
                channel.AddItem(StringLookup.GetString(-766418577), 2, (ParameterSlot)null);
                channel.AddItem(StringLookup.GetString(-766418668), 3, (ParameterSlot)null);
                channel.AddItem(StringLookup.GetString(-766418471), 4, (ParameterSlot)null);
                channel.AddItem(StringLookup.GetString(-766418546), 5, (ParameterSlot)null);
                channel.AddItem(StringLookup.GetString(-766418504), 6, (ParameterSlot)null);
                channel.AddItem(StringLookup.GetString(-766418350), 7, (ParameterSlot)null);
                channel.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766418420) + number]);
                // The label wraps the letter between two lookup strings. Index 2, for example,
                // yields 'C'.
                updater.Mask.CreateOneLineControl(channel, StringLookup.GetString(-766418396) + letter + StringLookup.GetString(-766418382), string.Empty, 310 + number);
                channelCombos.Add(channel);
            }
            // Created like the first table, then added with tag 301 and an empty third string.
            SettingsDisplayControl secondDisplay = Owner.CreateSettingBinding(StringLookup.GetString(-766418236), updater.Mask);
            updater.Mask.AddTableControl(secondDisplay, StringLookup.GetString(-766418182), StringLookup.GetString(-766262326), string.Empty, 301);
            // One delegate is reused for every subscription, so each event below calls the same
            // updater method.
            EventHandler handler = updater.OnSettingChanged;
            // Listens for a load of SettingB's key through the indexer, while the combo's own
            // commits are hooked on the next line.
            Owner.SettingsHandler[StringLookup.GetString(-766340780)].SettingLoaded += handler;
            updater.SettingB.AddSelectionCommitted(handler);
            // Each channel combo calls the handler both when the user commits a choice and when
            // its bound setting is loaded.
            foreach (SettingComboBox2 item in updater.ItemSettings)
            {
                item.AddSelectionCommitted(handler);
                item.GetSetting().SettingLoaded += handler;
            }
            updater.ModeSetting.AddSelectionCommitted(handler);
            updater.ModeSetting.GetSetting().SettingLoaded += handler;
            updater.LinkSetting.AddSelectionCommitted(handler);
            updater.LinkSetting.GetSetting().SettingLoaded += handler;
            updater.FlagSetting.AddSelectionCommitted(handler);
            updater.FlagSetting.GetSetting().SettingLoaded += handler;
            updater.SettingA.AddSelectionCommitted(handler);
            updater.SettingA.GetSetting().SettingLoaded += handler;
            foreach (SettingComboBox2 item in channelCombos)
            {
                item.AddSelectionCommitted(handler);
                item.GetSetting().SettingLoaded += handler;
            }
            // This key is not bound by any control built here. Only its SettingChanged event is
            // used, so the handler also reruns when that value changes.
            Owner.SettingsHandler[StringLookup.GetString(-766095579)].SettingChanged += handler;
            // Version updates and the end of loading also rerun the handler, so the page reflects
            // values that arrive after it is built.
            Owner.SettingsHandler.VersionUpdated += handler;
            Owner.SettingsHandler.LoadingCompleted += handler;
            // Called directly once, with Owner as sender, so the updater sees the state right
            // after the layout is built, without waiting for an event.
            handler(Owner, EventArgs.Empty);
        }
        /// <summary>
        /// Reads one realtime value and rescales the first factor setting by 20.95 divided by that
        /// reading. The new value is then announced as loaded.
        /// </summary>
        internal void ApplyLambdaCorrection(object e, EventArgs p)
        {
            double num = Owner.RealtimeData[StringLookup.GetString(-766418302)].ToDouble();
            // Readings below 3.0, including zero and negative values, stop the method after a
            // message and leave the factor unchanged. This also keeps the divisor at 3.0 or more.
            if (3.0 > num)
            {
                MessageBoxHelper.ShowMessage(StringLookup.GetString(-766418288), string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Asterisk, string.Empty, string.Empty, string.Empty, default(StyledButton.ButtonStyle?), default(StyledButton.ButtonStyle?), default(StyledButton.ButtonStyle?));
                return;
            }
            // For example, a reading of 20.0 gives 20.95 / 20.0 = 1.0475, so a factor of 1.0
            // becomes 1.0475. A reading of 3.0 gives about 6.98.
            double num2 = 20.95 / num;
            // The factor setting is multiplied in place, so repeated clicks compound. Two clicks
            // at a reading of 20.0 multiply it by about 1.097.
            Owner.SettingsHandler[StringLookup.GetString(-766337237)].ValueDouble *= num2;
            // SendLoadedEvent follows the change so that listeners on SettingLoaded are notified
            // of the new value.
            Owner.SettingsHandler[StringLookup.GetString(-766337237)].SendLoadedEvent();
        }
        /// <summary>
        /// Works the same way as ApplyLambdaCorrection. It uses a different realtime entry and
        /// writes to the second factor key, the one bound to secondFactor, but shows the same
        /// message when the reading is below 3.0.
        /// </summary>
        internal void ApplySecondaryLambdaCorrection(object e, EventArgs p)
        {
            double num = Owner.RealtimeData[StringLookup.GetString(-766418059)].ToDouble();
            if (3.0 > num)
            {
                MessageBoxHelper.ShowMessage(StringLookup.GetString(-766418288), string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Asterisk, string.Empty, string.Empty, string.Empty, default(StyledButton.ButtonStyle?), default(StyledButton.ButtonStyle?), default(StyledButton.ButtonStyle?));
                return;
            }
            double num2 = 20.95 / num;
            Owner.SettingsHandler[StringLookup.GetString(-766337060)].ValueDouble *= num2;
            Owner.SettingsHandler[StringLookup.GetString(-766337060)].SendLoadedEvent();
        }
    }
    /// <summary>
    /// Builds a small group for one numbered row: a mode combo and two inputs, each bound to a key
    /// that contains RowIndex.
    /// </summary>
    private sealed class PageStateA38
    {
        public DataPanel Context;
        /// <summary>
        /// Used both in the group title and in every settings key below. The form must set it
        /// before BuildRow runs.
        /// </summary>
        public int RowIndex;
        public SettingsForm2 Owner;
        /// <summary>
        /// Creates its own layout on Context, adds one group and three controls, and ends with
        /// Relayout. Nothing is subscribed to events, so the controls are not shown or hidden later
        /// from here.
        /// </summary>
        internal void BuildRow(object e, EventArgs p)
        {
            SettingsLayout layout = new SettingsLayout(Context);
            layout.AddGroup(StringLookup.GetString(-766430214) + RowIndex, false, false);
            SettingComboBox2 modeCombo = new SettingComboBox2();
            // The values are added in the order 0, 6, 5, 1, 2, 3, so the list order and the stored
            // value differ for most entries.
            modeCombo.AddItem(StringLookup.GetString(-766430330), 0, (ParameterSlot)null);
            modeCombo.AddItem(StringLookup.GetString(-766430129), 6, (ParameterSlot)null);
            modeCombo.AddItem(StringLookup.GetString(-766430198), 5, (ParameterSlot)null);
            modeCombo.AddItem(StringLookup.GetString(-766430007), 1, (ParameterSlot)null);
            modeCombo.AddItem(StringLookup.GetString(-766429953), 2, (ParameterSlot)null);
            modeCombo.AddItem(StringLookup.GetString(-766430041), 3, (ParameterSlot)null);
            // Each key is the prefix, then the row number, then a per-control suffix. All three
            // controls use the same prefix and differ only in suffix.
            modeCombo.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766429853) + RowIndex + StringLookup.GetString(-766000882)]);
            layout.AddOneLineControl(modeCombo, StringLookup.GetString(-766429833), string.Empty);
            EcuSettingInput firstInput = new EcuSettingInput();
            firstInput.Bind(Owner.SettingsHandler[StringLookup.GetString(-766429853) + RowIndex + StringLookup.GetString(-766430422)]);
            layout.AddOneLineControl(firstInput, StringLookup.GetString(-766417631), StringLookup.GetString(-766119691));
            EcuSettingInput secondInput = new EcuSettingInput();
            secondInput.Bind(Owner.SettingsHandler[StringLookup.GetString(-766429853) + RowIndex + StringLookup.GetString(-766429931)]);
            layout.AddOneLineControl(secondInput, StringLookup.GetString(-766429917), StringLookup.GetString(-766429751));
            // Called once after all three controls are added.
            layout.Relayout();
        }
    }
    /// <summary>
    /// Defers a relayout until the settings handler has finished loading.
    /// </summary>
    private sealed class DeferredLayoutHandler
    {
        public SettingsLayout Layout;
        public ChannelHost Source;
        /// <summary>
        /// Returns without effect while loading is in progress. A call made after loading ends
        /// performs the Relayout.
        /// </summary>
        internal void CompleteLayoutWhenReady(object e, EventArgs p)
        {
            // The loading flag is reached through Source.Owner, so Source must be set when the
            // event fires.
            if (Source.Owner.SettingsHandler.IsLoading)
            {
                return;
            }
            Layout.Relayout();
        }
    }
    /// <summary>
    /// Builds one numbered section with selectors, an identifier input and eight byte inputs, plus
    /// a button that queues a command for this section.
    /// </summary>
    private sealed class SectionBuilder
    {
        public DataPanel Context;
        /// <summary>
        /// Numbers the group title and every settings key in the section.
        /// </summary>
        public int Index;
        public SettingsForm2 Owner;
        /// <summary>
        /// Added to 5030 to form the command sent by SendEcuRequest. It is independent of Index.
        /// </summary>
        public int Offset;
        /// <summary>
        /// Builds the layout through a BitmaskUpdater, wires its handler to three events, and then
        /// calls it once directly.
        /// </summary>
        internal void BuildSection(object e, EventArgs p)
        {
            // As in ColumnAvailabilityUpdater, the updater gets this builder as Owner and keeps
            // the layout and the controls it reacts to.
            BitmaskUpdater updater = new BitmaskUpdater();
            updater.Owner = this;
            updater.Mask = new SettingsLayout(Context);
            updater.Mask.AddGroup(StringLookup.GetString(-766363050) + Index, false, false);
            updater.EnableSetting = new SettingComboBox2();
            // The first entry is 255, followed by 5, 4, 0, 1, 2, 3 and 6.
            updater.EnableSetting.AddItem(StringLookup.GetString(-766363019), 255, (ParameterSlot)null);
            updater.EnableSetting.AddItem(StringLookup.GetString(-766367374), 5, (ParameterSlot)null);
            updater.EnableSetting.AddItem(StringLookup.GetString(-766367476), 4, (ParameterSlot)null);
            updater.EnableSetting.AddItem(StringLookup.GetString(-766367482), 0, (ParameterSlot)null);
            updater.EnableSetting.AddItem(StringLookup.GetString(-766367471), 1, (ParameterSlot)null);
            updater.EnableSetting.AddItem(StringLookup.GetString(-766367444), 2, (ParameterSlot)null);
            updater.EnableSetting.AddItem(StringLookup.GetString(-766363939), 3, (ParameterSlot)null);
            updater.EnableSetting.AddItem(StringLookup.GetString(-766363927), 6, (ParameterSlot)null);
            // All keys in this section are the same prefix, then Index, then a suffix. Section 2,
            // for example, puts "2" between the prefix and each suffix.
            updater.EnableSetting.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766363134) + Index + StringLookup.GetString(-766276232)]);
            updater.Mask.AddOneLineControl(updater.EnableSetting, StringLookup.GetString(-766363116), string.Empty);
            SettingComboBox2 val = new SettingComboBox2();
            val.AddItem(StringLookup.GetString(-766367939), 0, (ParameterSlot)null);
            val.AddItem(StringLookup.GetString(-766367799), 1, (ParameterSlot)null);
            val.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766363134) + Index + StringLookup.GetString(-766367803)]);
            updater.Mask.AddOneLineControl(val, StringLookup.GetString(-766367792), string.Empty);
            SettingComboBox2 secondCombo = new SettingComboBox2();
            secondCombo.AddItem(StringLookup.GetString(-765987668), 0, (ParameterSlot)null);
            secondCombo.AddItem(StringLookup.GetString(-766364060), 1, (ParameterSlot)null);
            secondCombo.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766363134) + Index + StringLookup.GetString(-766364045)]);
            updater.Mask.AddOneLineControl(secondCombo, StringLookup.GetString(-766364156), string.Empty);
            EcuSettingInput idInput = new EcuSettingInput();
            // Hex mode is switched on before Bind, for this identifier and for each byte input
            // below.
            idInput.SetHexMode(true);
            idInput.Bind(Owner.SettingsHandler[StringLookup.GetString(-766363134) + Index + StringLookup.GetString(-766367762)]);
            updater.Mask.AddOneLineControl(idInput, StringLookup.GetString(-766367749), string.Empty);
            updater.Mask.AddGroup(StringLookup.GetString(-766366762), false, false);
            // CountSetting is kept on the updater. Its SettingChanged event, not SettingLoaded, is
            // what calls the handler.
            updater.CountSetting = new EcuSettingInput();
            updater.CountSetting.Bind(Owner.SettingsHandler[StringLookup.GetString(-766363134) + Index + StringLookup.GetString(-766363100)]);
            updater.Mask.AddOneLineControl(updater.CountSetting, StringLookup.GetString(-765993671), string.Empty);
            // Loops from 1 to 8 inclusive. Each byte binds to a key ending in num, but its label
            // shows num - 1, so key 1 is labelled 0 and key 8 is labelled 7. The tags run from 101
            // to 108.
            for (int num = 1; 8 >= num; num++)
            {
                EcuSettingInput byteInput = new EcuSettingInput();
                byteInput.SetHexMode(true);
                byteInput.Bind(Owner.SettingsHandler[StringLookup.GetString(-766363134) + Index + StringLookup.GetString(-766363086) + num]);
                updater.Mask.CreateOneLineControl(byteInput, StringLookup.GetString(-766280023) + (num - 1), string.Empty, 100 + num);
            }
            updater.Mask.AddGroup(StringLookup.GetString(-766362929), false, false);
            // A button, 140 wide and tagged 10, that sends this section's command when clicked.
            AutoSizeButton on = new AutoSizeButton();
            on.Visible = true;
            on.BackColor = System.Drawing.Color.Transparent;
            on.Text = StringLookup.GetString(-766362918);
            on.Width = 140;
            updater.Mask.CreateOneLineControl(on, string.Empty, string.Empty, 10);
            on.Click += SendEcuRequest;
            // Runs after a load of or commit to EnableSetting, after a change to CountSetting, and
            // once loading is complete.
            EventHandler handler = updater.OnSettingChanged;
            updater.EnableSetting.GetSetting().SettingLoaded += handler;
            updater.EnableSetting.AddSelectionCommitted(handler);
            updater.CountSetting.GetSetting().SettingChanged += handler;
            Owner.SettingsHandler.LoadingCompleted += handler;
            // Called once directly so that the updater's first pass does not wait for an event.
            handler(Owner, EventArgs.Empty);
        }
        /// <summary>
        /// Queues a single command to the main controller, but only while the form's polling is
        /// active. Otherwise a click does nothing.
        /// </summary>
        internal void SendEcuRequest(object e, EventArgs p)
        {
            if (Owner.PollingActive)
            {
                // The command number is 5030 + Offset cast to ushort, so Offset 3 sends 5033. The
                // two zero values and the null are passed as they stand.
                Owner.QueueCommandWithMask(ControllerId.MAINECU, (ushort)(5030 + Offset), (ushort)0, (ushort)0, null);
            }
        }
    }
    /// <summary>
    /// Shows and hides numbered layout groups based on the current values of the mode, source,
    /// primary, channel and stage combos, then relays out.
    /// </summary>
    private sealed class ChannelMaskUpdater
    {
        public SettingComboBox2 ModeSwitch;
        public SettingsLayout Layout;
        public SettingComboBox2 SourceSwitch;
        public SettingComboBox2 PrimarySwitch;
        public SettingComboBox2 ChannelSwitchA;
        public SettingComboBox2 ChannelSwitchB;
        public SettingComboBox2 ChannelSwitchC;
        public SettingComboBox2 StageSwitchA;
        public SettingComboBox2 StageSwitchB;
        public SettingComboBox2 StageSwitchC;
        public SettingComboBox2 StageSwitchD;
        /// <summary>
        /// Gives access to the form, and through it to the loading flag checked first in
        /// ApplyChannelMask.
        /// </summary>
        public DeviceHost Device;
        /// <summary>
        /// Every combo field and Layout must be set before this runs, because each value is read
        /// through GetSetting().ValueIntNoScaleNativeUnit.
        /// </summary>
        internal void ApplyChannelMask(object e, EventArgs p)
        {
            // Defaults to 1. It becomes 2 for mode 1 or 2 and 3 for mode 3, and decides below
            // whether the second and third stage groups appear.
            int stageCount = 1;
            // Returns while settings are loading, before any group is touched, so a later call
            // after loading must do the update.
            if (Device.Form.SettingsHandler.IsLoading)
            {
                return;
            }
            if (ModeSwitch.GetSetting().ValueIntNoScaleNativeUnit == 1 || ModeSwitch.GetSetting().ValueIntNoScaleNativeUnit == 2)
            {
                stageCount = 2;
            }
            else if (ModeSwitch.GetSetting().ValueIntNoScaleNativeUnit == 3)
            {
                stageCount = 3;
            }
            // Group 17 is hidden on every pass. It reappears only when the source is nonzero and
            // ChannelSwitchC is 4.
            Layout.HideGroup(17);
            // Source 0 hides the primary, stage and channel groups. Because the block below
            // requires a nonzero source, the pair groups hidden at 459 to 466 and group 19 all
            // stay hidden too.
            if (SourceSwitch.GetSetting().ValueIntNoScaleNativeUnit == 0)
            {
                Layout.HideGroup(10);
                Layout.HideGroup(20);
                Layout.HideGroup(30);
                Layout.HideGroup(11);
                Layout.HideGroup(12);
                Layout.HideGroup(13);
                Layout.HideGroup(14);
                Layout.HideGroup(22);
                Layout.HideGroup(23);
                Layout.HideGroup(24);
                Layout.HideGroup(32);
                Layout.HideGroup(33);
                Layout.HideGroup(34);
            }
            else if (PrimarySwitch.GetSetting().ValueIntNoScaleNativeUnit == 0 || PrimarySwitch.GetSetting().ValueIntNoScaleNativeUnit == 2)
            {
                // Primary 0 or 2 shows both 10 and 11. Value 0 never reaches the next test, so in
                // practice only primary 3 leads to the second branch, which shows the same two
                // groups.
                Layout.ShowGroup(10);
                Layout.ShowGroup(11);
            }
            else if (PrimarySwitch.GetSetting().ValueIntNoScaleNativeUnit == 0 || PrimarySwitch.GetSetting().ValueIntNoScaleNativeUnit == 3)
            {
                Layout.ShowGroup(10);
                Layout.ShowGroup(11);
            }
            else
            {
                // Any other primary value, such as 1, shows group 10 but hides 11.
                Layout.ShowGroup(10);
                Layout.HideGroup(11);
            }
            // Group 19 needs mode exactly 1, not 2, together with a nonzero source.
            if (ModeSwitch.GetSetting().ValueIntNoScaleNativeUnit == 1 && SourceSwitch.GetSetting().ValueIntNoScaleNativeUnit != 0)
            {
                Layout.ShowGroup(19);
            }
            else
            {
                Layout.HideGroup(19);
            }
            // These pairs are cleared first so that each pair has at most one member shown
            // afterwards. A value not tested below leaves both members of its pair hidden.
            Layout.HideGroup(15);
            Layout.HideGroup(16);
            Layout.HideGroup(151);
            Layout.HideGroup(161);
            Layout.HideGroup(26);
            Layout.HideGroup(261);
            Layout.HideGroup(36);
            Layout.HideGroup(361);
            // Everything inside runs only for a nonzero source. For example, mode 3, source 1,
            // primary 1, ChannelSwitchA 2, ChannelSwitchB 0, ChannelSwitchC 3, stage values 1, 2,
            // 0 and 5 give groups 10, 15, 161, 14, 20, 26, 23, 30, 361 and 32.
            if (SourceSwitch.GetSetting().ValueIntNoScaleNativeUnit != 0)
            {
                // Value 2 shows 15, value 3 shows 151, and any other value shows neither.
                if (ChannelSwitchA.GetSetting().ValueIntNoScaleNativeUnit == 2)
                {
                    Layout.ShowGroup(15);
                }
                else if (ChannelSwitchA.GetSetting().ValueIntNoScaleNativeUnit == 3)
                {
                    Layout.ShowGroup(151);
                }
                // Value 1 shows 16, value 0 shows 161, and any other value shows neither.
                if (ChannelSwitchB.GetSetting().ValueIntNoScaleNativeUnit == 1)
                {
                    Layout.ShowGroup(16);
                }
                else if (ChannelSwitchB.GetSetting().ValueIntNoScaleNativeUnit == 0)
                {
                    Layout.ShowGroup(161);
                }
                // Value 4 hides 12, 13 and 14 and shows 17. Values 2 and 3 show 13 and 14
                // respectively. Any other value shows 12, so exactly one of 12 to 14 is visible
                // unless the value is 4.
                if (ChannelSwitchC.GetSetting().ValueIntNoScaleNativeUnit == 4)
                {
                    Layout.HideGroup(13);
                    Layout.HideGroup(12);
                    Layout.HideGroup(14);
                    Layout.ShowGroup(17);
                }
                else if (ChannelSwitchC.GetSetting().ValueIntNoScaleNativeUnit == 2)
                {
                    Layout.ShowGroup(13);
                    Layout.HideGroup(12);
                    Layout.HideGroup(14);
                }
                else if (ChannelSwitchC.GetSetting().ValueIntNoScaleNativeUnit == 3)
                {
                    Layout.HideGroup(13);
                    Layout.HideGroup(12);
                    Layout.ShowGroup(14);
                }
                else
                {
                    Layout.ShowGroup(12);
                    Layout.HideGroup(13);
                    Layout.HideGroup(14);
                }
                // The second stage group 20 and its subgroups appear only for modes 1 to 3. For
                // mode 0 or an unknown mode they are hidden.
                if (stageCount >= 2)
                {
                    Layout.ShowGroup(20);
                    // StageSwitchA follows the same rule as ChannelSwitchB: 1 shows 26, 0 shows
                    // 261, and any other value shows neither.
                    if (StageSwitchA.GetSetting().ValueIntNoScaleNativeUnit == 1)
                    {
                        Layout.ShowGroup(26);
                    }
                    else if (StageSwitchA.GetSetting().ValueIntNoScaleNativeUnit == 0)
                    {
                        Layout.ShowGroup(261);
                    }
                    // StageSwitchB follows the same rule as ChannelSwitchC, but without a case for
                    // 4. It shows 23 for 2, 24 for 3, and 22 otherwise.
                    if (StageSwitchB.GetSetting().ValueIntNoScaleNativeUnit == 2)
                    {
                        Layout.ShowGroup(23);
                        Layout.HideGroup(22);
                        Layout.HideGroup(24);
                    }
                    else if (StageSwitchB.GetSetting().ValueIntNoScaleNativeUnit == 3)
                    {
                        Layout.HideGroup(23);
                        Layout.HideGroup(22);
                        Layout.ShowGroup(24);
                    }
                    else
                    {
                        Layout.ShowGroup(22);
                        Layout.HideGroup(23);
                        Layout.HideGroup(24);
                    }
                }
                else
                {
                    Layout.HideGroup(20);
                    Layout.HideGroup(22);
                    Layout.HideGroup(23);
                    Layout.HideGroup(24);
                }
                // The third stage needs stageCount 3, which mode 3 alone gives. StageSwitchC and
                // StageSwitchD map to groups 36/361 and 32 to 34 with the same rules as the second
                // stage.
                if (stageCount >= 3)
                {
                    Layout.ShowGroup(30);
                    if (StageSwitchC.GetSetting().ValueIntNoScaleNativeUnit == 1)
                    {
                        Layout.ShowGroup(36);
                    }
                    else if (StageSwitchC.GetSetting().ValueIntNoScaleNativeUnit == 0)
                    {
                        Layout.ShowGroup(361);
                    }
                    if (StageSwitchD.GetSetting().ValueIntNoScaleNativeUnit == 2)
                    {
                        Layout.ShowGroup(33);
                        Layout.HideGroup(32);
                        Layout.HideGroup(34);
                    }
                    else if (StageSwitchD.GetSetting().ValueIntNoScaleNativeUnit == 3)
                    {
                        Layout.HideGroup(33);
                        Layout.HideGroup(32);
                        Layout.ShowGroup(34);
                    }
                    else
                    {
                        Layout.ShowGroup(32);
                        Layout.HideGroup(33);
                        Layout.HideGroup(34);
                    }
                }
                else
                {
                    Layout.HideGroup(30);
                    Layout.HideGroup(32);
                    Layout.HideGroup(33);
                    Layout.HideGroup(34);
                }
            }
            // Runs on every call made outside loading, including when the source is 0, so all the
            // visibility changes above take effect together.
            Layout.Relayout();
        }
    }
    /// <summary>
    /// Carries a layout, four combo references and an EcuContext as public fields, with no behavior
    /// of its own.
    /// </summary>
    private sealed class OutputGroupUpdater2
    {
        public SettingsLayout Layout;
        public SettingComboBox2 PanelA;
        public SettingComboBox2 PanelB;
        public SettingComboBox2 PanelC;
        public SettingComboBox2 PanelD;
        public EcuContext Context;
    }
}
