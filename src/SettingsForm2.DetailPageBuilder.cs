/*
 * Builds several settings pages of the form. Each page is a SettingsLayout filled with combo
 * boxes, input fields, tables, a slider and a graph, and each control is bound to a setting looked
 * up by name in Host.SettingsHandler. Each builder method is an event handler that creates a state
 * object (PageState, GroupState, ChartState) to hold the controls its later handlers read. It then
 * subscribes a refresh handler to setting-loaded, selection-committed and loading-completed events
 * and calls that handler once, so the page starts in step with current values. Per-channel
 * ItemBinding objects keep limit inputs tied to the realtime item picked by their channel
 * selector. SpeedWatcher toggles group 100, and AvailabilityBroadcaster pushes six setting strings
 * into realtime items.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using FenleLin.ECUCom.ECUSetting;

public sealed partial class SettingsForm2 : Form
{
    private sealed partial class FormContext4
    {
        /// <summary>
        /// Has the EventHandler signature so it can be attached to an event. Each call builds a
        /// complete new page on ParentHost and adds a new set of subscriptions to Host's settings
        /// and realtime events.
        /// </summary>
        internal void BuildPages(object sender, System.EventArgs e)
        {
            // PageState carries the selectors and the layout that HandleUpdate reads later, so
            // every field it needs must be assigned before the first call of HandleUpdate at the
            // end of this method.
            PageState page = new PageState();
            page.Context = this;
            // The layout is stored as page.Visibility. The ItemBinding handlers reach it through
            // Page to change the descriptions of the limit rows.
            page.Visibility = new SettingsLayout(ParentHost);
            // Opens the first group. Rows added after this call and before the next AddGroup fall
            // under it.
            page.Visibility.AddGroup(StringLookup.GetString(-766313561), false, false);
            page.ModeSelector = new SettingComboBox2();
            // The numbers given to AddItem are the values stored in the bound setting when an item
            // is chosen. Here the values are 0, 1 and 111, not a running index.
            page.ModeSelector.AddItem(StringLookup.GetString(-766160180), 0, (ParameterSlot)null);
            page.ModeSelector.AddItem(StringLookup.GetString(-766299448), 1, (ParameterSlot)null);
            page.ModeSelector.AddItem(StringLookup.GetString(-766296264), 111, (ParameterSlot)null);
            // The setting key used here is looked up again when HandleUpdate is subscribed to
            // SettingLoaded, so both lines must keep the same key.
            page.ModeSelector.BindSetting(Host.SettingsHandler[StringLookup.GetString(-766313393)]);
            // AddOneLineControl takes no trailing number, unlike the CreateOneLineControl calls
            // that follow.
            page.Visibility.AddOneLineControl(page.ModeSelector, StringLookup.GetString(-766313391), string.Empty);
            // Chooses the description text for the next row from isGEN2. That text is passed as
            // the third argument in the CreateOneLineControl call below.
            var ECU2 = Host.SettingsHandler.isGEN2 ? StringLookup.GetString(-766313360) : StringLookup.GetString(-766313465);
            var ecuSelector = new SettingComboBox2();
            ecuSelector.AddItem(StringLookup.GetString(-766313426), 0, (ParameterSlot)null);
            ecuSelector.AddItem(StringLookup.GetString(-766313433), 1, (ParameterSlot)null);
            ecuSelector.BindSetting(Host.SettingsHandler[StringLookup.GetString(-766206388)]);
            // The trailing integer passed to CreateOneLineControl differs between rows (2, 1, 21,
            // 22, 11, 101, 102, ...). Rows that must be treated as one set, such as a channel's
            // rows further down, share the same value.
            page.Visibility.CreateOneLineControl(ecuSelector, StringLookup.GetString(-766313423), ECU2, 2);
            var firstInput = new EcuSettingInput();
            firstInput.Bind(Host.SettingsHandler[StringLookup.GetString(-766313253)]);
            page.Visibility.CreateOneLineControl(firstInput, StringLookup.GetString(-766313233), string.Empty, 1);
            // SubModeSelector is kept on PageState because its setting and its selection commits
            // are wired to HandleUpdate below.
            page.SubModeSelector = new SettingComboBox2();
            page.SubModeSelector.AddItem(StringLookup.GetString(-766313333), 0, (ParameterSlot)null);
            page.SubModeSelector.AddItem(StringLookup.GetString(-766313325), 1, (ParameterSlot)null);
            page.SubModeSelector.AddItem(StringLookup.GetString(-766313283), 2, (ParameterSlot)null);
            page.SubModeSelector.BindSetting(Host.SettingsHandler[StringLookup.GetString(-766313125)]);
            page.Visibility.CreateOneLineControl(page.SubModeSelector, StringLookup.GetString(-766313105), string.Empty, 1);
            var secondInput = new EcuSettingInput();
            secondInput.Bind(Host.SettingsHandler[StringLookup.GetString(-766313206)]);
            // The third argument is a description string placed with the row, in contrast to the
            // string.Empty passed for the earlier inputs.
            page.Visibility.CreateOneLineControl(secondInput, StringLookup.GetString(-766313186), StringLookup.GetString(-766313157), 21);
            var thirdInput = new EcuSettingInput();
            thirdInput.Bind(Host.SettingsHandler[StringLookup.GetString(-766313014)]);
            page.Visibility.CreateOneLineControl(thirdInput, StringLookup.GetString(-766312993), StringLookup.GetString(-766312963), 22);
            // ExtraSelector offers the five values 0 to 4. Its first two labels reuse the same
            // lookups as the first two ModeSelector items.
            page.ExtraSelector = new SettingComboBox2();
            page.ExtraSelector.AddItem(StringLookup.GetString(-766160180), 0, (ParameterSlot)null);
            page.ExtraSelector.AddItem(StringLookup.GetString(-766299448), 1, (ParameterSlot)null);
            page.ExtraSelector.AddItem(StringLookup.GetString(-766313087), 2, (ParameterSlot)null);
            page.ExtraSelector.AddItem(StringLookup.GetString(-766312874), 3, (ParameterSlot)null);
            page.ExtraSelector.AddItem(StringLookup.GetString(-766312958), 4, (ParameterSlot)null);
            page.ExtraSelector.BindSetting(Host.SettingsHandler[StringLookup.GetString(-766312898)]);
            page.Visibility.CreateOneLineControl(page.ExtraSelector, StringLookup.GetString(-766312762), string.Empty, 11);
            // ExtraSubSelector is stored on the page for the same reason as ExtraSelector: both
            // are wired to HandleUpdate after the page is built.
            page.ExtraSubSelector = new SettingComboBox2();
            page.ExtraSubSelector.AddItem(StringLookup.GetString(-766312731), 0, (ParameterSlot)null);
            page.ExtraSubSelector.AddItem(StringLookup.GetString(-766312817), 1, (ParameterSlot)null);
            page.ExtraSubSelector.BindSetting(Host.SettingsHandler[StringLookup.GetString(-766312803)]);
            page.Visibility.CreateOneLineControl(page.ExtraSubSelector, StringLookup.GetString(-766312797), string.Empty, 101);
            var fourthInput = new EcuSettingInput();
            fourthInput.Bind(Host.SettingsHandler[StringLookup.GetString(-766312632)]);
            page.Visibility.CreateOneLineControl(fourthInput, StringLookup.GetString(-766312611), StringLookup.GetString(-766088011), 102);
            // Starts the second group, which holds the channel mode selector, one input and the
            // table.
            page.Visibility.AddGroup(StringLookup.GetString(-766312595), false, false);
            page.ChannelModeSelector = new SettingComboBox2();
            page.ChannelModeSelector.AddItem(StringLookup.GetString(-766308986), 0, (ParameterSlot)null);
            page.ChannelModeSelector.AddItem(StringLookup.GetString(-766098867), 1, (ParameterSlot)null);
            page.ChannelModeSelector.BindSetting(Host.SettingsHandler[StringLookup.GetString(-766312694)]);
            page.Visibility.CreateOneLineControl(page.ChannelModeSelector, StringLookup.GetString(-766312681), string.Empty, 1);
            var fifthInput = new EcuSettingInput();
            fifthInput.Bind(Host.SettingsHandler[StringLookup.GetString(-766312642)]);
            page.Visibility.CreateOneLineControl(fifthInput, StringLookup.GetString(-766312498), StringLookup.GetString(-766262326), 151);
            // CreateSettingBinding turns the named setting into a display control bound to this
            // layout. AddTableControl then adds it with four header strings and the number 152.
            SettingsDisplayControl table = Host.CreateSettingBinding(StringLookup.GetString(-766312470), page.Visibility);
            page.Visibility.AddTableControl(table, StringLookup.GetString(-766312568), StringLookup.GetString(-766312534), StringLookup.GetString(-766098938), StringLookup.GetString(-766098914), 152);
            // This AddGroup overload takes an extra integer (10) before the two flags.
            page.Visibility.AddGroup(StringLookup.GetString(-766312520), 10, false, false);
            var sixthInput = new EcuSettingInput();
            sixthInput.Bind(Host.SettingsHandler[StringLookup.GetString(-766328754)]);
            page.Visibility.CreateOneLineControl(sixthInput, StringLookup.GetString(-766328750), string.Empty, 10);
            // The list collects the three indexed selectors so they can all be wired to
            // HandleUpdate in one loop after the page is built.
            page.IndexedSelectors = new List<SettingComboBox2>();
            page.Visibility.AddGroup(StringLookup.GetString(-766328733), false, false);
            // Builds three selectors for indices 1 to 3. Each setting key is a prefix, the index
            // and a suffix joined together, so i = 2 yields prefix + "2" + suffix.
            for (int i2 = 1; i2 <= 3; i2++)
            {
                var i = i2;
                var panel = new SettingComboBox2();
                panel.AddItem(StringLookup.GetString(-766160180), 0, (ParameterSlot)null);
                panel.AddItem(StringLookup.GetString(-766328825), 1, (ParameterSlot)null);
                panel.AddItem(StringLookup.GetString(-766328794), 2, (ParameterSlot)null);
                // The prefix string used here is shared with the per-channel settings in the next
                // loop. Only the suffix tells the selector setting apart from the channel, limit
                // and extra settings.
                panel.BindSetting(Host.SettingsHandler[StringLookup.GetString(-766328634) + i.ToString() + StringLookup.GetString(-766299450)]);
                // The row label is a looked-up string with the index appended, so the three rows
                // are told apart only by their trailing digit.
                page.Visibility.CreateOneLineControl(panel, StringLookup.GetString(-766328599) + i.ToString(), string.Empty, 1);
                page.IndexedSelectors.Add(panel);
            }
            // Builds one ItemBinding per channel 1 to 3. Its handlers are bound to that instance,
            // so each one knows its own ChannelIndex without any closure.
            for (int i1 = 1; i1 <= 3; i1++)
            {
                var binding = new ItemBinding
                {
                    Page = page,
                    ChannelIndex = i1
                };
                // Each channel gets its own group, titled with the channel number.
                binding.Page.Visibility.AddGroup(StringLookup.GetString(-766328589) + binding.ChannelIndex.ToString(), 1, false, false);
                var slotLabel = new EcuSettingInput();
                slotLabel.Bind(Host.SettingsHandler[StringLookup.GetString(-766328634) + binding.ChannelIndex.ToString() + StringLookup.GetString(-766328664)]);
                // Every row of a channel gets the number 1000 + ChannelIndex, so channel 2's six
                // rows all carry 1002.
                binding.Page.Visibility.CreateOneLineControl(slotLabel, StringLookup.GetString(-766328647), StringLookup.GetString(-766087857), 1000 + binding.ChannelIndex);
                // The channel selector's setting (prefix + index + its suffix) is the one
                // OnItemSettingChanged reads to find the realtime item whose scale the limit boxes
                // follow.
                var channelSelector = new ChannelSelector(Host.RealtimeData);
                channelSelector.Bind(Host.SettingsHandler[StringLookup.GetString(-766328634) + binding.ChannelIndex.ToString() + StringLookup.GetString(-766365574)]);
                binding.Page.Visibility.CreateOneLineControl(channelSelector, StringLookup.GetString(-766328503), string.Empty, 1000 + binding.ChannelIndex);
                // The low and high limit inputs are stored on the binding because its handlers
                // relink their scale and range and rewrite their descriptions.
                binding.LowLimitBox = new EcuSettingInput();
                binding.LowLimitBox.Bind(Host.SettingsHandler[StringLookup.GetString(-766328634) + binding.ChannelIndex.ToString() + StringLookup.GetString(-766328493)]);
                binding.Page.Visibility.CreateOneLineControl(binding.LowLimitBox, StringLookup.GetString(-766328477), string.Empty, 1000 + binding.ChannelIndex);
                binding.HighLimitBox = new EcuSettingInput();
                binding.HighLimitBox.Bind(Host.SettingsHandler[StringLookup.GetString(-766328634) + binding.ChannelIndex.ToString() + StringLookup.GetString(-766328575)]);
                binding.Page.Visibility.CreateOneLineControl(binding.HighLimitBox, StringLookup.GetString(-766328559), string.Empty, 1000 + binding.ChannelIndex);
                var firstExtraBox = new EcuSettingInput();
                firstExtraBox.Bind(Host.SettingsHandler[StringLookup.GetString(-766328634) + binding.ChannelIndex.ToString() + StringLookup.GetString(-766328513)]);
                binding.Page.Visibility.CreateOneLineControl(firstExtraBox, StringLookup.GetString(-766328371), string.Empty, 1000 + binding.ChannelIndex);
                var secondExtraBox = new EcuSettingInput();
                secondExtraBox.Bind(Host.SettingsHandler[StringLookup.GetString(-766328634) + binding.ChannelIndex.ToString() + StringLookup.GetString(-766328349)]);
                binding.Page.Visibility.CreateOneLineControl(secondExtraBox, StringLookup.GetString(-766328335), string.Empty, 1000 + binding.ChannelIndex);
                // The delegates are created once so that the same instances are subscribed and
                // also invoked directly below.
                var AutoSync = new System.EventHandler(binding.OnItemSettingChanged);
                var ItemAvailabilityUpdate = new System.EventHandler(binding.OnItemAvailabilityUpdated);
                // Availability changes only refresh the limit descriptions. Changes to the channel
                // selector's setting also rescale the limits and check their range.
                Host.RealtimeData.ItemAvailabilityUpdateEvent += ItemAvailabilityUpdate;
                // This subscribes to SettingChanged on the channel selector's setting, not
                // SettingLoaded, so a new channel choice triggers the rescale at once.
                Host.SettingsHandler[StringLookup.GetString(-766328634) + binding.ChannelIndex.ToString() + StringLookup.GetString(-766365574)].SettingChanged += AutoSync;
                // Both handlers run once right away, so descriptions and scales match the stored
                // channel before any event arrives.
                ItemAvailabilityUpdate(Host, EventArgs.Empty);
                AutoSync(Host, EventArgs.Empty);
            }

            // A single HandleUpdate delegate is attached to every source below, so any of them
            // refreshes the whole page.
            var SettingLoaded = new System.EventHandler(page.HandleUpdate);
            // Uses the same key that ModeSelector was bound to, so loading that setting refreshes
            // the page.
            Host.SettingsHandler[StringLookup.GetString(-766313393)].SettingLoaded += SettingLoaded;
            page.ModeSelector.AddSelectionCommitted(SettingLoaded);
            // LoadingCompleted gives one more refresh after a whole load. This matters where other
            // handlers skip work while IsLoading is true.
            Host.SettingsHandler.LoadingCompleted += SettingLoaded;
            Host.SettingsHandler[StringLookup.GetString(-766313125)].SettingLoaded += SettingLoaded;
            page.SubModeSelector.AddSelectionCommitted(SettingLoaded);
            // GetSetting returns the setting the selector was bound to, which avoids repeating the
            // key lookup.
            page.ChannelModeSelector.GetSetting().SettingLoaded += SettingLoaded;
            page.ChannelModeSelector.AddSelectionCommitted(SettingLoaded);
            page.ExtraSelector.GetSetting().SettingLoaded += SettingLoaded;
            page.ExtraSelector.AddSelectionCommitted(SettingLoaded);
            page.ExtraSubSelector.GetSetting().SettingLoaded += SettingLoaded;
            page.ExtraSubSelector.AddSelectionCommitted(SettingLoaded);

            // Wires every indexed selector built in the first loop, so the list must be complete
            // before this point.
            foreach (var selector in page.IndexedSelectors)
            {
                selector.GetSetting().SettingLoaded += SettingLoaded;
                selector.AddSelectionCommitted(SettingLoaded);
            }
            // The initial refresh comes last, once every selector on PageState exists and every
            // subscription is in place.
            SettingLoaded(Host, EventArgs.Empty);
        }
    }

    /// <summary>
    /// Holds a layout, a selector and a load context, and shows or hides group 100 of that layout
    /// from the selector's value.
    /// </summary>
    private sealed class SpeedWatcher
    {
        public SettingsLayout Layout;
        public SettingComboBox2 ValuePanel;
        /// <summary>
        /// Gives OnLoadedRefresh access to the form's SettingsHandler so it can check IsLoading.
        /// </summary>
        public LoadContext2 Context;

        /// <summary>
        /// Returns at once while settings are loading. Otherwise it hides group 100 and shows it
        /// again only when the selector's raw value is nonzero: value 0 leaves it hidden, value 3
        /// shows it. Relayout then applies the change.
        /// </summary>
        internal void OnLoadedRefresh(object sender, System.EventArgs e)
        {
            if (Context.Form.SettingsHandler.IsLoading)
            {
                return;
            }
            // Hiding first resets the group on every call, so a nonzero value followed by zero
            // ends up hidden.
            Layout.HideGroup(100);
            if (ValuePanel.GetSetting().ValueIntNoScaleNativeUnit != 0)
            {
                Layout.ShowGroup(100);
            }
            // Relayout runs on both branches so the layout reflects the current visibility.
            Layout.Relayout();
        }
    }

    /// <summary>
    /// Builds a detail page on ParentHost from settings of Host. The cell selector and the slider
    /// are kept on GroupState for its handlers.
    /// </summary>
    private sealed class DetailPageBuilder
    {
        public DataPanel ParentHost;
        public SettingsForm2 Host;

        /// <summary>
        /// Event handler that builds the whole page on each call and ends by running RefreshButtons
        /// once.
        /// </summary>
        internal void BuildDetailPage(object sender, System.EventArgs e)
        {
            // GroupState links back to this builder through host and owns the layout, so its
            // handlers can reach both the form and the layout.
            var state = new GroupState
            {
                host = this,
                layout = new SettingsLayout(ParentHost),
            };
            state.layout.AddGroup(StringLookup.GetString(-766345104), false, false);
            var EmbeddedImage = new SettingComboBox2();
            EmbeddedImage.AddItem(StringLookup.GetString(-766301270), 0, (ParameterSlot)null);
            EmbeddedImage.AddItem(StringLookup.GetString(-766300574), 1, (ParameterSlot)null);
            // Binds the two-item selector to its setting. Its chosen value (0 or 1) is written to
            // that setting.
            EmbeddedImage.BindSetting(Host.SettingsHandler[StringLookup.GetString(-766345200)]);
            state.layout.AddOneLineControl(EmbeddedImage, StringLookup.GetString(-766300574), string.Empty);
            // The cell selector is kept on state because its setting loads and selection commits
            // drive RefreshButtons.
            state.cell = new SettingComboBox2();
            state.cell.AddItem(StringLookup.GetString(-766345160), 0, (ParameterSlot)null);
            // This item passes a Version built from a looked-up string instead of a null
            // ParameterSlot. It has value 3 but is added second, so item order and value order
            // differ.
            state.cell.AddItem(StringLookup.GetString(-766344996), 3, new Version(StringLookup.GetString(-766015100)));
            state.cell.AddItem(StringLookup.GetString(-766344976), 1, (ParameterSlot)null);
            state.cell.AddItem(StringLookup.GetString(-766345075), 2, (ParameterSlot)null);
            state.cell.BindSetting(Host.SettingsHandler[StringLookup.GetString(-766345055)]);
            state.layout.AddOneLineControl(state.cell, StringLookup.GetString(-766316508), string.Empty);
            var serverInfo = new EcuSettingInput();
            serverInfo.Bind(Host.SettingsHandler[StringLookup.GetString(-766344887)]);
            state.layout.AddOneLineControl(serverInfo, StringLookup.GetString(-766257354), string.Empty);
            var fileSelector = new SettingComboBox2();
            // Items are added in a fixed order that is not sorted by value (50, 58, 2, 72, 21,
            // ...), and some values are skipped. Items that pass a Version use the other AddItem
            // overload.
            fileSelector.AddItem(StringLookup.GetString(-766344879), 50, new Version(StringLookup.GetString(-766344852)));
            fileSelector.AddItem(StringLookup.GetString(-766344840), 58, (ParameterSlot)null);
            fileSelector.AddItem(StringLookup.GetString(-766344845), 2, (ParameterSlot)null);
            fileSelector.AddItem(StringLookup.GetString(-766344946), 72, new Version(StringLookup.GetString(-766015100)));
            fileSelector.AddItem(StringLookup.GetString(-766344935), 21, (ParameterSlot)null);
            fileSelector.AddItem(StringLookup.GetString(-766344940), 31, new Version(StringLookup.GetString(-766344913)));
            fileSelector.AddItem(StringLookup.GetString(-766344901), 49, new Version(StringLookup.GetString(-766344852)));
            fileSelector.AddItem(StringLookup.GetString(-766344906), 0, (ParameterSlot)null);
            fileSelector.AddItem(StringLookup.GetString(-766344767), 1, (ParameterSlot)null);
            fileSelector.AddItem(StringLookup.GetString(-766344738), 3, (ParameterSlot)null);
            fileSelector.AddItem(StringLookup.GetString(-766344721), 4, (ParameterSlot)null);
            fileSelector.AddItem(StringLookup.GetString(-766344711), 5, (ParameterSlot)null);
            fileSelector.AddItem(StringLookup.GetString(-766344828), 6, (ParameterSlot)null);
            fileSelector.AddItem(StringLookup.GetString(-766344793), 7, (ParameterSlot)null);
            fileSelector.AddItem(StringLookup.GetString(-766344780), 8, (ParameterSlot)null);
            fileSelector.AddItem(StringLookup.GetString(-766344615), 9, (ParameterSlot)null);
            fileSelector.AddItem(StringLookup.GetString(-766344596), 35, new Version(StringLookup.GetString(-766344579)));
            fileSelector.AddItem(StringLookup.GetString(-766344695), 10, (ParameterSlot)null);
            fileSelector.AddItem(StringLookup.GetString(-766344697), 11, (ParameterSlot)null);
            fileSelector.AddItem(StringLookup.GetString(-766344664), 12, (ParameterSlot)null);
            fileSelector.AddItem(StringLookup.GetString(-766344647), 14, (ParameterSlot)null);
            fileSelector.AddItem(StringLookup.GetString(-766344504), 15, (ParameterSlot)null);
            fileSelector.AddItem(StringLookup.GetString(-766344490), 16, (ParameterSlot)null);
            fileSelector.AddItem(StringLookup.GetString(-766344459), 32, (ParameterSlot)null);
            fileSelector.AddItem(StringLookup.GetString(-766344557), 34, (ParameterSlot)null);
            fileSelector.AddItem(StringLookup.GetString(-766344540), 19, (ParameterSlot)null);
            fileSelector.AddItem(StringLookup.GetString(-766344376), 29, (ParameterSlot)null);
            fileSelector.AddItem(StringLookup.GetString(-766344356), 17, (ParameterSlot)null);
            fileSelector.AddItem(StringLookup.GetString(-766344345), 18, new Version(StringLookup.GetString(-766016214)));
            fileSelector.AddItem(StringLookup.GetString(-766344439), 20, (ParameterSlot)null);
            fileSelector.AddItem(StringLookup.GetString(-766344442), 71, new Version(StringLookup.GetString(-766015100)));
            fileSelector.AddItem(StringLookup.GetString(-766344429), 22, (ParameterSlot)null);
            fileSelector.AddItem(StringLookup.GetString(-766344412), 23, (ParameterSlot)null);
            fileSelector.AddItem(StringLookup.GetString(-766344394), 30, new Version(StringLookup.GetString(-766344913)));
            fileSelector.AddItem(StringLookup.GetString(-766344232), 26, new Version(StringLookup.GetString(-766017064)));
            fileSelector.AddItem(StringLookup.GetString(-766344224), 27, new Version(StringLookup.GetString(-766017064)));
            fileSelector.AddItem(StringLookup.GetString(-766344206), 28, new Version(StringLookup.GetString(-766344289)));
            fileSelector.AddItem(StringLookup.GetString(-766344277), 24, (ParameterSlot)null);
            fileSelector.AddItem(StringLookup.GetString(-766344282), 25, (ParameterSlot)null);
            fileSelector.AddItem(StringLookup.GetString(-766344271), 36, new Version(StringLookup.GetString(-766344579)));
            fileSelector.AddItem(StringLookup.GetString(-766344125), 37, new Version(StringLookup.GetString(-766344579)));
            fileSelector.AddItem(StringLookup.GetString(-766344112), 38, new Version(StringLookup.GetString(-766256989)));
            fileSelector.AddItem(StringLookup.GetString(-766344083), 39, new Version(StringLookup.GetString(-766256989)));
            fileSelector.AddItem(StringLookup.GetString(-766344184), 40, new Version(StringLookup.GetString(-766017115)));
            fileSelector.AddItem(StringLookup.GetString(-766344175), 41, new Version(StringLookup.GetString(-766017115)));
            fileSelector.AddItem(StringLookup.GetString(-766344154), 43, new Version(StringLookup.GetString(-766015702)));
            fileSelector.AddItem(StringLookup.GetString(-766343997), 44, new Version(StringLookup.GetString(-766015702)));
            fileSelector.AddItem(StringLookup.GetString(-766343959), 45, new Version(StringLookup.GetString(-766344852)));
            fileSelector.AddItem(StringLookup.GetString(-766343939), 46, new Version(StringLookup.GetString(-766344852)));
            fileSelector.AddItem(StringLookup.GetString(-766344055), 47, new Version(StringLookup.GetString(-766344852)));
            fileSelector.AddItem(StringLookup.GetString(-766344040), 48, new Version(StringLookup.GetString(-766344852)));
            fileSelector.AddItem(StringLookup.GetString(-766344046), 66, new Version(StringLookup.GetString(-765993504)));
            fileSelector.AddItem(StringLookup.GetString(-766344020), 51, new Version(StringLookup.GetString(-766302084)));
            fileSelector.AddItem(StringLookup.GetString(-766344006), 73, new Version(StringLookup.GetString(-766015100)));
            fileSelector.AddItem(StringLookup.GetString(-766343861), 52, new Version(StringLookup.GetString(-766302084)));
            fileSelector.AddItem(StringLookup.GetString(-766343844), 53, new Version(StringLookup.GetString(-766302084)));
            fileSelector.AddItem(StringLookup.GetString(-766343838), 54, new Version(StringLookup.GetString(-766096019)));
            fileSelector.AddItem(StringLookup.GetString(-766343923), 55, new Version(StringLookup.GetString(-766096019)));
            fileSelector.AddItem(StringLookup.GetString(-766343892), 56, new Version(StringLookup.GetString(-766096019)));
            fileSelector.AddItem(StringLookup.GetString(-766343885), 57, new Version(StringLookup.GetString(-766096019)));
            fileSelector.AddItem(StringLookup.GetString(-766343730), 59, new Version(StringLookup.GetString(-766366570)));
            fileSelector.AddItem(StringLookup.GetString(-766343725), 60, new Version(StringLookup.GetString(-766366570)));
            fileSelector.AddItem(StringLookup.GetString(-766343681), 61, new Version(StringLookup.GetString(-766366570)));
            fileSelector.AddItem(StringLookup.GetString(-766343792), 62, new Version(StringLookup.GetString(-766366570)));
            fileSelector.AddItem(StringLookup.GetString(-766343762), 63, new Version(StringLookup.GetString(-765993504)));
            fileSelector.AddItem(StringLookup.GetString(-766343745), 65, new Version(StringLookup.GetString(-765993504)));
            fileSelector.AddItem(StringLookup.GetString(-766343589), 67, new Version(StringLookup.GetString(-766343577)));
            fileSelector.AddItem(StringLookup.GetString(-766343565), 68, new Version(StringLookup.GetString(-766343577)));
            fileSelector.AddItem(StringLookup.GetString(-766343621), 69, new Version(StringLookup.GetString(-766343577)));
            fileSelector.AddItem(StringLookup.GetString(-766343473), 74, new Version(StringLookup.GetString(-766015100)));
            fileSelector.AddItem(StringLookup.GetString(-766343469), 75, new Version(StringLookup.GetString(-766015100)));
            fileSelector.AddItem(StringLookup.GetString(-766343449), 76, new Version(StringLookup.GetString(-766015100)));
            fileSelector.AddItem(StringLookup.GetString(-766343551), 77, new Version(StringLookup.GetString(-766016056)));
            fileSelector.AddItem(StringLookup.GetString(-766343530), 78, new Version(StringLookup.GetString(-766016056)));
            // Binding comes after all items have been added, so every value is already present
            // when the selector shows the stored one.
            fileSelector.BindSetting(Host.SettingsHandler[StringLookup.GetString(-766343493)]);
            state.layout.AddOneLineControl(fileSelector, StringLookup.GetString(-766343356), string.Empty);
            // The two path selectors offer the same two items but are bound to different settings.
            var firstPathSelector = new SettingComboBox2();
            firstPathSelector.AddItem(StringLookup.GetString(-765986108), 0, (ParameterSlot)null);
            firstPathSelector.AddItem(StringLookup.GetString(-766298536), 1, (ParameterSlot)null);
            firstPathSelector.BindSetting(Host.SettingsHandler[StringLookup.GetString(-766343342)]);
            state.layout.AddOneLineControl(firstPathSelector, StringLookup.GetString(-766343297), string.Empty);
            var secondPathSelector = new SettingComboBox2();
            secondPathSelector.AddItem(StringLookup.GetString(-765986108), 0, (ParameterSlot)null);
            secondPathSelector.AddItem(StringLookup.GetString(-766298536), 1, (ParameterSlot)null);
            secondPathSelector.BindSetting(Host.SettingsHandler[StringLookup.GetString(-766343420)]);
            state.layout.AddOneLineControl(secondPathSelector, StringLookup.GetString(-766343391), string.Empty);
            // Opens the group that holds the slider.
            state.layout.AddGroup(StringLookup.GetString(-766328750), false, false);
            // The TrackBar is 750 pixels wide on a dark background. With Maximum 1000 and
            // TickFrequency 50 it shows 20 tick intervals, and its Minimum keeps the TrackBar
            // default of 0.
            state.slider = new TrackBar();
            state.slider.Width = 750;
            state.slider.BackColor = Color.FromArgb(25, 25, 25);
            state.slider.Maximum = 0;
            state.slider.Maximum = 1000;
            state.slider.TickFrequency = 50;
            // The slider goes in through CreateOneLineControl with the number 11.
            state.layout.CreateOneLineControl(state.slider, StringLookup.GetString(-766088011), string.Empty, 11);
            // lastValue starts at 0 before OnSliderChanged can run.
            state.lastValue = 0;
            // OnSliderChanged is attached to realtime UpdateEvent, so it runs on each realtime
            // update rather than on the slider's own Scroll event.
            Host.RealtimeData.UpdateEvent += new System.EventHandler(state.OnSliderChanged);
            // One RefreshButtons delegate is shared by the cell setting's load event, the cell's
            // selection commits and LoadingCompleted.
            var ll = new System.EventHandler(state.RefreshButtons);
            state.cell.GetSetting().SettingLoaded += ll;
            state.cell.AddSelectionCommitted(ll);
            Host.SettingsHandler.LoadingCompleted += ll;
            // The layout is arranged once before the first RefreshButtons call.
            state.layout.Relayout();
            ll(Host, EventArgs.Empty);
        }
    }

    /// <summary>
    /// Builds the chart page: two inputs, a mode selector, a table and a TableGraph with ten
    /// series. OnProgressTick is the refresh handler.
    /// </summary>
    private sealed class ChartPageBuilder
    {
        public DataPanel ParentHost;
        public SettingsForm2 Host;

        /// <summary>
        /// Event handler that builds the page on each call and runs OnProgressTick once at the end.
        /// </summary>
        internal void BuildChartPage(object sender, System.EventArgs e)
        {
            // ChartState holds the panel, mode selector and graph that OnProgressTick reads, so
            // they are all assigned before the handler first runs.
            ChartState state = new ChartState()
            {
                owner = this
            };
            state.panel = new SettingsLayout(ParentHost);
            state.panel.AddGroup(StringLookup.GetString(-766260412), false, false);
            // handler is declared here but only assigned after the graph is built, because
            // OnProgressTick reads fields set in between.
            System.EventHandler handler;
            // Both inputs go in with the number 10.
            var Ttl = new EcuSettingInput();
            Ttl.Bind(Host.SettingsHandler[StringLookup.GetString(-766260378)]);
            state.panel.CreateOneLineControl(Ttl, StringLookup.GetString(-766260455), string.Empty, 10);
            var defaults = new EcuSettingInput();
            defaults.Bind(Host.SettingsHandler[StringLookup.GetString(-766260448)]);
            state.panel.CreateOneLineControl(defaults, StringLookup.GetString(-766260285), string.Empty, 10);
            // The mode selector has values 0 to 4 and is kept on state so its setting and commits
            // can trigger OnProgressTick.
            state.modeSelector = new SettingComboBox2();
            state.modeSelector.AddItem(StringLookup.GetString(-766260245), 0, (ParameterSlot)null);
            state.modeSelector.AddItem(StringLookup.GetString(-766260236), 1, (ParameterSlot)null);
            state.modeSelector.AddItem(StringLookup.GetString(-766260335), 2, (ParameterSlot)null);
            state.modeSelector.AddItem(StringLookup.GetString(-766098867), 3, (ParameterSlot)null);
            state.modeSelector.AddItem(StringLookup.GetString(-766260290), 4, (ParameterSlot)null);
            state.modeSelector.BindSetting(Host.SettingsHandler[StringLookup.GetString(-766260144)]);
            state.panel.AddOneLineControl(state.modeSelector, StringLookup.GetString(-766260103), string.Empty);
            // The table binding is added with the number 100.
            var Plots = Host.CreateSettingBinding(StringLookup.GetString(-766260220), state.panel);
            state.panel.AddTableControl(Plots, StringLookup.GetString(-766260189), StringLookup.GetString(-766000775), StringLookup.GetString(-766088011), StringLookup.GetString(-766310330), 100);
            state.panel.AddGroup(StringLookup.GetString(-766260173), false, false);
            // The graph is 750 by 400 and reads realtime data and a log source from Host.
            state.progressBar = new TableGraph();
            state.progressBar.Width = 750;
            state.progressBar.Height = 400;
            state.progressBar.BindRealtimeHandler(Host.RealtimeData);
            state.progressBar.BindLogSource(Host.DefaultTheme);
            // The X axis range depends on the speed unit. For MPH, XMax is 0.2 * 1000 = 200 with
            // 10 divisions of 20; otherwise XMax is 300 with 12 divisions of 25.
            if (UnitSettings.xsv == UnitSettings.UnitsSpeed.MPH)
            {
                state.progressBar.XMax = 0.2 * 1000;
                state.progressBar.XDivisions = 10;
            }
            else
            {
                state.progressBar.XMax = 0.3 * 1000;
                state.progressBar.XDivisions = 12;
            }
            state.progressBar.Channels = Host.RealtimeData;
            state.progressBar.YChannelIndex = 1248;
            // The X channel index comes from uui() on the named realtime item, while the Y channel
            // index is the fixed 1248.
            state.progressBar.XChannelIndex = Host.RealtimeData[StringLookup.GetString(-766260026)].uui();
            // Each series is added as a triple of Y setting, X setting and name, ten series in
            // all. Entry k of YValueSettings, XValueSettings and SeriesNames belong together, so
            // the three lists must stay the same length and order.
            state.progressBar.YValueSettings.Add(Host.SettingsHandler[StringLookup.GetString(-766259985)]);
            state.progressBar.XValueSettings.Add(Host.SettingsHandler[StringLookup.GetString(-766259980)]);
            state.progressBar.SeriesNames.Add(StringLookup.GetString(-766260069));
            state.progressBar.YValueSettings.Add(Host.SettingsHandler[StringLookup.GetString(-766260056)]);
            state.progressBar.XValueSettings.Add(Host.SettingsHandler[StringLookup.GetString(-766260035)]);
            state.progressBar.SeriesNames.Add(StringLookup.GetString(-766259900));
            state.progressBar.YValueSettings.Add(Host.SettingsHandler[StringLookup.GetString(-766259887)]);
            state.progressBar.XValueSettings.Add(Host.SettingsHandler[StringLookup.GetString(-766259866)]);
            state.progressBar.SeriesNames.Add(StringLookup.GetString(-766259955));
            state.progressBar.YValueSettings.Add(Host.SettingsHandler[StringLookup.GetString(-766259942)]);
            state.progressBar.XValueSettings.Add(Host.SettingsHandler[StringLookup.GetString(-766259921)]);
            state.progressBar.SeriesNames.Add(StringLookup.GetString(-766259914));
            state.progressBar.YValueSettings.Add(Host.SettingsHandler[StringLookup.GetString(-766259773)]);
            state.progressBar.XValueSettings.Add(Host.SettingsHandler[StringLookup.GetString(-766259736)]);
            state.progressBar.SeriesNames.Add(StringLookup.GetString(-766259713));
            state.progressBar.YValueSettings.Add(Host.SettingsHandler[StringLookup.GetString(-766259828)]);
            state.progressBar.XValueSettings.Add(Host.SettingsHandler[StringLookup.GetString(-766259823)]);
            state.progressBar.SeriesNames.Add(StringLookup.GetString(-766259784));
            state.progressBar.YValueSettings.Add(Host.SettingsHandler[StringLookup.GetString(-766259787)]);
            state.progressBar.XValueSettings.Add(Host.SettingsHandler[StringLookup.GetString(-766259622)]);
            state.progressBar.SeriesNames.Add(StringLookup.GetString(-766259615));
            state.progressBar.YValueSettings.Add(Host.SettingsHandler[StringLookup.GetString(-766259586)]);
            state.progressBar.XValueSettings.Add(Host.SettingsHandler[StringLookup.GetString(-766259709)]);
            state.progressBar.SeriesNames.Add(StringLookup.GetString(-766259670));
            state.progressBar.YValueSettings.Add(Host.SettingsHandler[StringLookup.GetString(-766259673)]);
            state.progressBar.XValueSettings.Add(Host.SettingsHandler[StringLookup.GetString(-766259508)]);
            state.progressBar.SeriesNames.Add(StringLookup.GetString(-766259501));
            state.progressBar.YValueSettings.Add(Host.SettingsHandler[StringLookup.GetString(-766259488)]);
            state.progressBar.XValueSettings.Add(Host.SettingsHandler[StringLookup.GetString(-766259467)]);
            state.progressBar.SeriesNames.Add(StringLookup.GetString(-766259556));
            // The graph row has an empty label and an empty description.
            state.panel.AddOneLineControl(state.progressBar, string.Empty, string.Empty);
            handler = new System.EventHandler(state.OnProgressTick);
            state.modeSelector.GetSetting().SettingLoaded += handler;
            state.modeSelector.AddSelectionCommitted(handler);
            // This setting fires OnProgressTick on SettingChanged rather than SettingLoaded, so
            // edits to it refresh the chart at once.
            Host.SettingsHandler[StringLookup.GetString(-766261402)].SettingChanged += handler;
            Host.SettingsHandler.LoadingCompleted += handler;
            // Initial refresh once all subscriptions are in place.
            handler(Host, EventArgs.Empty);
        }
    }

    /// <summary>
    /// One instance per channel, created in BuildPages. It keeps the limit inputs scaled and
    /// described to match the realtime item chosen by that channel's selector.
    /// </summary>
    private sealed class ItemBinding
    {
        /// <summary>
        /// Channel number 1 to 3, used to rebuild the selector setting key in both handlers.
        /// </summary>
        public int ChannelIndex;
        public EcuSettingInput LowLimitBox;
        public EcuSettingInput HighLimitBox;
        public PageState Page;

        /// <summary>
        /// Reads the channel selector's raw integer and uses it to index RealtimeData. If there is
        /// no item at that index nothing changes. Otherwise both limit settings take that item's
        /// scale and range, both descriptions take its uty() text, and each limit out of range is
        /// reset.
        /// </summary>
        internal void OnItemSettingChanged(object _, EventArgs __)
        {
            var x = this.Page.Context.Host.SettingsHandler[StringLookup.GetString(-766328634) + this.ChannelIndex.ToString() + StringLookup.GetString(-766365574)].ValueIntNoScaleNativeUnit;
            if (this.Page.Context.Host.RealtimeData[x] != null)
            {
                this.LowLimitBox.GetSetting().LinkScaleAndRangeToRTDataItem(this.Page.Context.Host.RealtimeData[x], false);
                this.HighLimitBox.GetSetting().LinkScaleAndRangeToRTDataItem(this.Page.Context.Host.RealtimeData[x], false);
                this.Page.Visibility.SetDescription(LowLimitBox, this.Page.Context.Host.RealtimeData[x].uty());
                this.Page.Visibility.SetDescription(HighLimitBox, this.Page.Context.Host.RealtimeData[x].uty());
                // OnScaleChanged runs after the scale link so the inputs redisplay in the new
                // scale before their values are checked against MinVal and MaxVal.
                this.LowLimitBox.OnScaleChanged(this.Page.Context.Host, System.EventArgs.Empty);
                this.HighLimitBox.OnScaleChanged(this.Page.Context.Host, System.EventArgs.Empty);
                // A value above MaxVal or below MinVal is set to MinVal, not to the nearer bound.
                // With range 0 to 100, a value of 150 becomes 0.
                if (LowLimitBox.GetDoubleValue() > LowLimitBox.GetSetting().MaxVal || LowLimitBox.GetSetting().MinVal > LowLimitBox.GetDoubleValue())
                {
                    // The reset is skipped while settings are loading, so values being loaded are
                    // left as they are.
                    if (!this.Page.Context.Host.SettingsHandler.IsLoading)
                    {
                        LowLimitBox.GetSetting().ValueDouble = LowLimitBox.GetSetting().MinVal;
                        // SendLoadedEvent makes listeners on this setting refresh as if it had
                        // just been loaded.
                        LowLimitBox.GetSetting().SendLoadedEvent();
                    }
                }
                // Same check and reset for the high limit, done on its own so one limit can be
                // reset while the other is left unchanged.
                if (HighLimitBox.GetDoubleValue() > HighLimitBox.GetSetting().MaxVal || HighLimitBox.GetSetting().MinVal > HighLimitBox.GetDoubleValue())
                {
                    if (!this.Page.Context.Host.SettingsHandler.IsLoading)
                    {
                        HighLimitBox.GetSetting().ValueDouble = HighLimitBox.GetSetting().MinVal;
                        HighLimitBox.GetSetting().SendLoadedEvent();
                    }
                }
            }
        }

        /// <summary>
        /// Runs on every realtime availability update. It only refreshes the two descriptions and
        /// leaves the scale and range alone.
        /// </summary>
        internal void OnItemAvailabilityUpdated(object _, EventArgs __)
        {
            var x = this.Page.Context.Host.SettingsHandler[StringLookup.GetString(-766328634) + this.ChannelIndex.ToString() + StringLookup.GetString(-766365574)].ValueIntNoScaleNativeUnit;
            if (this.Page.Context.Host.RealtimeData[x] != null)
            {
                this.Page.Visibility.SetDescription(LowLimitBox, this.Page.Context.Host.RealtimeData[x].uty());
                this.Page.Visibility.SetDescription(HighLimitBox, this.Page.Context.Host.RealtimeData[x].uty());
            }
        }
    }

    /// <summary>
    /// Copies six per-controller setting strings into matching realtime items for one controller.
    /// </summary>
    private sealed class AvailabilityBroadcaster
    {
        public SettingsForm2 Host;
        /// <summary>
        /// Passed both to GetPdmPrefix for the realtime key and as the second indexer argument that
        /// selects this controller's settings.
        /// </summary>
        public FenleLin.ECUCom.ECUSetting.ControllerId Channel;

        /// <summary>
        /// Does nothing while settings are loading. Otherwise, for i = 1 to 6, it writes the
        /// ValueString of the setting keyed prefix + i + suffix for Channel into the realtime item
        /// keyed GetPdmPrefix(Channel) + text + i + text, using uts.
        /// </summary>
        internal void BroadcastAvailability(object _, EventArgs __)
        {
            if (!this.Host.SettingsHandler.IsLoading)
            {
                for (int i = 1; i <= 6; i++)
                {
                    this.Host.RealtimeData[this.Host.GetPdmPrefix(this.Channel) + StringLookup.GetString(-766369609) + i.ToString() + StringLookup.GetString(-766197880)].uts(this.Host.SettingsHandler[StringLookup.GetString(-766369465) + i.ToString() + StringLookup.GetString(-766000347), this.Channel].ValueString);
                }
                // The availability update is queued once after all six items are written, not once
                // per item.
                this.Host.RealtimeData.QueSendItemAvailabilityUpdateEvent();
            }
        }
    }

    private sealed partial class ChannelContext6
    {
        /// <summary>
        /// ParentHost and Host match the field pair of DetailPageBuilder and ChartPageBuilder.
        /// ChannelIndex and Channel add an int index and a ControllerId, the type
        /// AvailabilityBroadcaster uses to pick per-controller settings.
        /// </summary>
        public DataPanel ParentHost;
        public SettingsForm2 Host;
        public int ChannelIndex;
        public FenleLin.ECUCom.ECUSetting.ControllerId Channel;
    }
}
