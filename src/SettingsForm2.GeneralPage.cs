/*
 * Builds two settings pages, a general page and a diagnostics page, as tree nodes under a parent
 * node, and fills them with combo boxes and inputs that are each bound to a setting looked up by a
 * string key. Each page keeps its controls on a small state object (EcuGroupHideUpdater or
 * DiagnosticsPageState), whose update methods are wired to selector commits, setting loads and
 * SettingsHandler.VersionUpdated. Every page is built in a fixed order: create the panel, add
 * groups and rows, subscribe the handlers, relayout, then run the handlers once by hand so the
 * first view matches the current settings. The helper factories at the end turn caption keys into
 * selector items, so the item value is either the caption's position or a value passed in, and
 * they attach a version to an item only when a version key is given.
 */
using System;
using System.Windows.Forms;

public sealed partial class SettingsForm2 : Form
{
    /// <summary>
    /// A typed null, so that AddItem receives a ParameterSlot-typed argument and binds to the
    /// overload taking one; used for items that carry no version.
    /// </summary>
    private const ParameterSlot NoSlot = null;

    #region SettingsInit

    /// <summary>
    /// Builds the general page and ties its visibility logic to the selectors on it. The selectors
    /// the updater reads are stored on the state object, while the rest stay local and only trigger
    /// updates when they change.
    /// </summary>
    private void BuildGeneralPage(TreeNode parentNode)
    {
        // The updater must receive its owner and panel before any handler below can run, because
        // both the event subscriptions and the final manual calls use this object.
        var state = new EcuGroupHideUpdater();
        state.Owner = this;

        var page = new DataPanel(StringLookup.GetString(-766452867), this, StringLookup.GetString(-766452977), 101, 953);
        AddChildTreeNode(page, parentNode);
        // The layout wraps the page, so every AddGroup and row call after this line puts its
        // control on this page in the order it is called.
        state.Panel = new SettingsLayout(page);

        state.Panel.AddGroup(StringLookup.GetString(-766452949), false, false);
        // Two caption keys give item values 0 and 1, because CreateSelector uses each caption's
        // position as its value.
        var generalSelector = CreateSelector(-766120693, -766367939, -766367799);
        state.Panel.CreateOneLineControl(generalSelector, StringLookup.GetString(-766452930), string.Empty, 100, Array.Empty<Control>());

        state.Panel.AddGroup(StringLookup.GetString(-766452797), false, false);
        // Three caption keys here give values 0, 1 and 2. Most selectors in this group pass the
        // same two caption keys and so offer only 0 and 1.
        state.Gen2Selector = CreateSelector(-766120648, -766452759, -766452739, -766452859);
        state.Panel.AddOneLineControl(state.Gen2Selector, StringLookup.GetString(-766452818), string.Empty, Array.Empty<Control>());
        state.HighRevSelector = CreateSelector(-766457688, -766452759, -766452814, -766452643);
        state.Panel.AddOneLineControl(state.HighRevSelector, StringLookup.GetString(-766356981), string.Empty, Array.Empty<Control>());
        state.RaceSelector = CreateSelector(-766119869, -766452759, -766452615);
        state.Panel.AddOneLineControl(state.RaceSelector, StringLookup.GetString(-766452727), string.Empty, Array.Empty<Control>());
        state.BoostSelector = CreateSelector(-766251178, -766452759, -766452615);
        state.Panel.AddOneLineControl(state.BoostSelector, StringLookup.GetString(-766452717), string.Empty, Array.Empty<Control>());
        state.IgnitionSelector = CreateSelector(-766119890, -766452759, -766452615);
        state.Panel.AddOneLineControl(state.IgnitionSelector, StringLookup.GetString(-766452700), string.Empty, Array.Empty<Control>());
        state.FuelSelector = CreateSelector(-766251143, -766452759, -766452615);
        state.Panel.AddOneLineControl(state.FuelSelector, StringLookup.GetString(-766452534), string.Empty, Array.Empty<Control>());
        state.IdleSelector = CreateSelector(-766120228, -766452759, -766452615);
        state.Panel.AddOneLineControl(state.IdleSelector, StringLookup.GetString(-766452528), string.Empty, Array.Empty<Control>());

        // These four selectors are not kept on the state object, yet they are still watched
        // further down, so a change to any of them runs the visibility update.
        var extraSelector1 = CreateSelector(-766162166, -766452759, -766452615);
        state.Panel.AddOneLineControl(extraSelector1, StringLookup.GetString(-766452506), string.Empty, Array.Empty<Control>());
        var extraSelector2 = CreateSelector(-766162146, -766452759, -766452615);
        // Unlike extraSelector1, the last three go through CreateOneLineControl, with 200 passed
        // as given.
        state.Panel.CreateOneLineControl(extraSelector2, StringLookup.GetString(-766452593), string.Empty, 200, Array.Empty<Control>());
        var extraSelector3 = CreateSelector(-766162142, -766452759, -766452615);
        state.Panel.CreateOneLineControl(extraSelector3, StringLookup.GetString(-766452568), string.Empty, 200, Array.Empty<Control>());
        var extraSelector4 = CreateSelector(-766162122, -766452759, -766452615);
        state.Panel.CreateOneLineControl(extraSelector4, StringLookup.GetString(-766452559), string.Empty, 200, Array.Empty<Control>());

        state.Panel.AddGroup(StringLookup.GetString(-766452390), false, false);
        state.ModeSelector = CreateSelector(-766482923, -766452759, -766452615);
        state.Panel.AddOneLineControl(state.ModeSelector, StringLookup.GetString(-766452380), string.Empty, Array.Empty<Control>());
        var modeOptionSelector = CreateSelector(-766251233, -766452759, -766452615);
        state.Panel.AddOneLineControl(modeOptionSelector, StringLookup.GetString(-766452361), string.Empty, Array.Empty<Control>());
        // ProSelector is the only selector in this group with three captions, giving values 0, 1
        // and 2.
        state.ProSelector = CreateSelector(-766251252, -766452759, -766452615, -766452451);
        state.Panel.AddOneLineControl(state.ProSelector, StringLookup.GetString(-766452429), string.Empty, Array.Empty<Control>());

        // Each delegate is created once and held in a local, so the instance subscribed to events
        // is the same one called directly at the end.
        EventHandler updateVisibility = state.UpdateGroupVisibility;
        EventHandler updatePanel = state.UpdateEcuPanel;
        // Multicast delegates run in the order they were added, so on a version update the panel
        // update runs before the visibility update.
        SettingsHandler.VersionUpdated += updatePanel;
        SettingsHandler.VersionUpdated += updateVisibility;

        // The three-argument overload finds the setting by key for its SettingLoaded subscription.
        // Here each key is the same one the selector was built with.
        WatchSelector(state.ModeSelector, -766482923, updateVisibility);
        WatchSelector(state.BoostSelector, -766251178, updateVisibility);
        WatchSelector(state.IgnitionSelector, -766119890, updateVisibility);
        WatchSelector(state.FuelSelector, -766251143, updateVisibility);
        WatchSelector(state.IdleSelector, -766120228, updateVisibility);
        WatchSelector(state.ProSelector, -766251252, updateVisibility);
        // The two-argument overload takes the setting from the selector itself through GetSetting.
        WatchSelector(state.RaceSelector, updateVisibility);
        WatchSelector(state.Gen2Selector, updateVisibility);
        WatchSelector(state.HighRevSelector, updateVisibility);
        WatchSelector(extraSelector1, updateVisibility);
        WatchSelector(extraSelector2, updateVisibility);
        WatchSelector(extraSelector3, updateVisibility);
        WatchSelector(extraSelector4, updateVisibility);

        // Runs once all rows exist. The two direct calls then bring visibility and the panel into
        // line with the loaded values, because no event may fire before the page is shown.
        state.Panel.Relayout();
        // This runs before the panel update, which is the reverse of the order the VersionUpdated
        // subscriptions use.
        updateVisibility(this, EventArgs.Empty);
        updatePanel(this, EventArgs.Empty);
    }

    /// <summary>
    /// Calls ApplyLabelsA after loading completes and whenever the setting under this key changes.
    /// The same key is bound to parameterPanel on the diagnostics page.
    /// </summary>
    private void WireLoadHandlers()
    {
        EventHandler handler = ApplyLabelsA;
        SettingsHandler.LoadingCompleted += handler;
        SettingsHandler[StringLookup.GetString(-766120687)].SettingChanged += handler;
    }

    /// <summary>
    /// Calls ApplyLabelsB after loading completes and whenever the setting under this key changes.
    /// The same key is bound to the diagnostics TypeSelector.
    /// </summary>
    private void WireVersionHandlers()
    {
        EventHandler handler = ApplyLabelsB;
        SettingsHandler.LoadingCompleted += handler;
        SettingsHandler[StringLookup.GetString(-766120501)].SettingChanged += handler;
    }

    /// <summary>
    /// Builds the diagnostics page, which has several groups of selectors and inputs plus
    /// version-gated rows. DiagnosticsPageState keeps the controls that its availability and
    /// group-visibility updates read.
    /// </summary>
    private void BuildDiagnosticsPage(TreeNode parentNode)
    {
        var state = new DiagnosticsPageState();
        state.Form = this;

        // Uses the same second string key and the same 101 as the general page, and differs only
        // in the last argument.
        var page = new DataPanel(StringLookup.GetString(-766452261), this, StringLookup.GetString(-766452977), 101, 954);
        AddChildTreeNode(page, parentNode);
        state.ItemList = new SettingsLayout(page);

        state.ItemList.AddGroup(StringLookup.GetString(-766452241), false, false);
        // Built by hand rather than through CreateSelector so its values can be given explicitly,
        // 0 to 3. Only the option with value 2 carries a version.
        state.ModeSelector = new SettingComboBox2();
        AddOption(state.ModeSelector, -766160180, 0);
        AddOption(state.ModeSelector, -766452239, 1);
        AddOption(state.ModeSelector, -766452324, 2, -766017076);
        AddOption(state.ModeSelector, -766452313, 3);
        state.ModeSelector.BindSetting(SettingsHandler[StringLookup.GetString(-766452147)]);
        state.ItemList.AddOneLineControl(state.ModeSelector, StringLookup.GetString(-766452120), string.Empty, Array.Empty<Control>());
        // CreateInput returns an EcuSettingInput already bound to the setting for this key.
        state.ItemList.CreateOneLineControl(CreateInput(-766452098), StringLookup.GetString(-766452207), string.Empty, 1003, Array.Empty<Control>());
        state.ItemList.CreateOneLineControl(CreateSelector(-766452169, -766367939, -766367799), StringLookup.GetString(-766452015), string.Empty, 100, Array.Empty<Control>());
        state.SubModeSelector = CreateSelector(-766452071, -766451983, -766258239);
        state.ItemList.CreateOneLineControl(state.SubModeSelector, StringLookup.GetString(-766363743), string.Empty, 1001, Array.Empty<Control>());
        state.ItemList.CreateOneLineControl(CreateInput(-766452033), StringLookup.GetString(-766451886), StringLookup.GetString(-766296420), 1002, Array.Empty<Control>());
        state.ItemList.CreateOneLineControl(CreateInput(-766451846), StringLookup.GetString(-766451938), StringLookup.GetString(-766296420), 1002, Array.Empty<Control>());

        // Version.Parse throws if the looked-up string is not a valid version. When the running
        // major.minor version is lower, the twelve channel rows are left out entirely.
        if (AppUtilities.GetMajorMinorVersion() >= Version.Parse(StringLookup.GetString(-766017076)))
        {
            // Channels run 1 to 12 inclusive. The setting name and the row label are both a
            // looked-up prefix with the number appended, so channel 3 binds to prefix plus "3" and
            // shows the label prefix plus "3".
            for (int channel = 1; channel <= 12; channel++)
            {
                var channelSelector = new ChannelSelector(RealtimeData, true);
                channelSelector.Bind(SettingsHandler[StringLookup.GetString(-766451930) + channel.ToString()]);
                state.ItemList.CreateOneLineControl(channelSelector, StringLookup.GetString(-766451769) + channel.ToString(), string.Empty, 1001, Array.Empty<Control>());
            }
        }

        state.ItemList.AddGroup(StringLookup.GetString(-766451733), false, false);
        state.ItemList.AddOneLineControl(CreateSelector(-766451720, -766160180, -766299448), StringLookup.GetString(-766451831), string.Empty, Array.Empty<Control>());
        state.ItemList.CreateOneLineControl(CreateSelector(-766451809, -766367939, -766367799), StringLookup.GetString(-766451807), string.Empty, 100, Array.Empty<Control>());

        state.ItemList.AddGroup(StringLookup.GetString(-766468024), false, false);
        state.ItemList.AddOneLineControl(CreateSelector(-766468010, -766160180, -766299448), StringLookup.GetString(-766468072), string.Empty, Array.Empty<Control>());
        state.ItemList.AddOneLineControl(CreateSelector(-766468049, -766160180, -766299448), StringLookup.GetString(-766467886), string.Empty, Array.Empty<Control>());
        state.ItemList.AddOneLineControl(CreateSelector(-766467846, -766160180, -766299448), StringLookup.GetString(-766467949), string.Empty, Array.Empty<Control>());
        state.ItemList.AddOneLineControl(CreateSelector(-766467919, -766160180, -766299448), StringLookup.GetString(-766467744), string.Empty, Array.Empty<Control>());
        state.ItemList.AddOneLineControl(CreateSelector(-766467831, -766160180, -766299448), StringLookup.GetString(-766467784), string.Empty, Array.Empty<Control>());
        state.ItemList.AddOneLineControl(CreateSelector(-766467636, -766160180, -766299448), StringLookup.GetString(-766467588), string.Empty, Array.Empty<Control>());

        // Stored in a form field, not on the state object. It is bound to the key that
        // WireLoadHandlers watches, so changing it triggers ApplyLabelsA.
        parameterPanel = new SettingComboBox2();
        AddOption(parameterPanel, -766160180, 0);
        // The item value is the cast SignalIds member, not the item's position in the list, so the
        // list order can differ from the numeric order of the ids. Items with a fourth argument
        // carry that version.
        AddOption(parameterPanel, -766467707, (int)LookupTables.SignalIds.Id28, -766017115);
        AddOption(parameterPanel, -766467512, (int)LookupTables.SignalIds.Id2);
        AddOption(parameterPanel, -766467460, (int)LookupTables.SignalIds.Id21, -766344289);
        AddOption(parameterPanel, -766467550, (int)LookupTables.SignalIds.Id29, -766017115);
        AddOption(parameterPanel, -766467375, (int)LookupTables.SignalIds.Id23, -766344579);
        AddOption(parameterPanel, -766467455, (int)LookupTables.SignalIds.Id17);
        AddOption(parameterPanel, -766467399, (int)LookupTables.SignalIds.Id18);
        AddOption(parameterPanel, -766467235, (int)LookupTables.SignalIds.Id4);
        AddOption(parameterPanel, -766467215, (int)LookupTables.SignalIds.Id12, -766413170);
        AddOption(parameterPanel, -766467293, (int)LookupTables.SignalIds.Id32, -766015702);
        AddOption(parameterPanel, -766467096, (int)LookupTables.SignalIds.Id7);
        AddOption(parameterPanel, -766467174, (int)LookupTables.SignalIds.Id6);
        AddOption(parameterPanel, -766466997, (int)LookupTables.SignalIds.Id10);
        AddOption(parameterPanel, -766466948, (int)LookupTables.SignalIds.Id53, -766003586);
        AddOption(parameterPanel, -766467030, (int)LookupTables.SignalIds.Id40);
        AddOption(parameterPanel, -766466855, (int)LookupTables.SignalIds.Id1);
        AddOption(parameterPanel, -766466825, (int)LookupTables.SignalIds.Id41);
        AddOption(parameterPanel, -766466907, (int)LookupTables.SignalIds.Id44, -766003586);
        AddOption(parameterPanel, -766466704, (int)LookupTables.SignalIds.Id45, -766003586);
        AddOption(parameterPanel, -766466781, (int)LookupTables.SignalIds.Id59, -766466591);
        AddOption(parameterPanel, -766466563, (int)LookupTables.SignalIds.Id38, -765993504);
        AddOption(parameterPanel, -766466660, (int)LookupTables.SignalIds.Id15);
        AddOption(parameterPanel, -766466639, (int)LookupTables.SignalIds.Id14);
        AddOption(parameterPanel, -766466456, (int)LookupTables.SignalIds.Id37);
        AddOption(parameterPanel, -766466545, (int)LookupTables.SignalIds.Id31);
        AddOption(parameterPanel, -766466522, (int)LookupTables.SignalIds.Id16);
        AddOption(parameterPanel, -766466368, (int)LookupTables.SignalIds.Id43, -766003586);
        AddOption(parameterPanel, -766466424, (int)LookupTables.SignalIds.Id11);
        AddOption(parameterPanel, -766466387, (int)LookupTables.SignalIds.Id13);
        AddOption(parameterPanel, -766466240, (int)LookupTables.SignalIds.Id52, -766003586);
        AddOption(parameterPanel, -766466277, (int)LookupTables.SignalIds.Id26, -766017115);
        AddOption(parameterPanel, -766466110, (int)LookupTables.SignalIds.Id3);
        AddOption(parameterPanel, -766466052, (int)LookupTables.SignalIds.Id20, -766413170);
        AddOption(parameterPanel, -766466146, (int)LookupTables.SignalIds.Id39, -766015100);
        AddOption(parameterPanel, -766466125, (int)LookupTables.SignalIds.Id30, -766017115);
        AddOption(parameterPanel, -766465942, (int)LookupTables.SignalIds.Id24);
        AddOption(parameterPanel, -766466033, (int)LookupTables.SignalIds.Id33, -766344852);
        AddOption(parameterPanel, -766465846, (int)LookupTables.SignalIds.Id35, -766344852);
        AddOption(parameterPanel, -766465807, (int)LookupTables.SignalIds.Id61, -766466591);
        AddOption(parameterPanel, -766465871, (int)LookupTables.SignalIds.Id36, -765993504);
        AddOption(parameterPanel, -766465679, (int)LookupTables.SignalIds.Id25, -766344579);
        AddOption(parameterPanel, -766465736, (int)LookupTables.SignalIds.Id27, -766005057);
        AddOption(parameterPanel, -766465557, (int)LookupTables.SignalIds.Id34, -766344852);
        AddOption(parameterPanel, -766465639, (int)LookupTables.SignalIds.Id22, -766344913);
        AddOption(parameterPanel, -766465611, (int)LookupTables.SignalIds.Id46, -766003586);
        AddOption(parameterPanel, -766465435, (int)LookupTables.SignalIds.Id47, -766003586);
        AddOption(parameterPanel, -766465300, (int)LookupTables.SignalIds.Id48, -766003586);
        AddOption(parameterPanel, -766465374, (int)LookupTables.SignalIds.Id49, -766003586);
        AddOption(parameterPanel, -766465160, (int)LookupTables.SignalIds.Id54, -766003586);
        AddOption(parameterPanel, -766465261, (int)LookupTables.SignalIds.Id55, -766003586);
        AddOption(parameterPanel, -766465073, (int)LookupTables.SignalIds.Id57, -766003586);
        AddOption(parameterPanel, -766465027, (int)LookupTables.SignalIds.Id58, -766003586);
        AddOption(parameterPanel, -766465115, (int)LookupTables.SignalIds.Id56, -766466591);
        AddOption(parameterPanel, -766464941, (int)LookupTables.SignalIds.Id60, -766466591);
        AddOption(parameterPanel, -766465023, (int)LookupTables.SignalIds.Id62, -766466591);
        AddOption(parameterPanel, -766464961, (int)LookupTables.SignalIds.Id63, -766466591);
        AddOption(parameterPanel, -766464787, (int)LookupTables.SignalIds.Id64, -766466591);
        AddOption(parameterPanel, -766464869, (int)LookupTables.SignalIds.Id65, -766466591);
        // Binding happens after all options are added, so the bound value can be matched against
        // the full item list.
        parameterPanel.BindSetting(SettingsHandler[StringLookup.GetString(-766120687)]);
        state.ItemList.AddOneLineControl(parameterPanel, StringLookup.GetString(-766464695), string.Empty, Array.Empty<Control>());

        // Nine captions for the first list and four for the second. They are set on the state
        // object before the lists are created and reset below.
        state.FirstListCaptions = new[]
        {
            StringLookup.GetString(-766464663), StringLookup.GetString(-766464654), StringLookup.GetString(-766464767),
            StringLookup.GetString(-766464752), StringLookup.GetString(-766464721), StringLookup.GetString(-766464706),
            StringLookup.GetString(-766464563), StringLookup.GetString(-766464548), StringLookup.GetString(-766464533)
        };
        state.SecondListCaptions = new[]
        {
            StringLookup.GetString(-766464518), StringLookup.GetString(-766464635), StringLookup.GetString(-766464620),
            StringLookup.GetString(-766464605)
        };

        // ResetFirstList runs before BindSetting, which gives the combo box its items before it is
        // tied to its setting. The second list follows the same order.
        state.FirstList = new SettingComboBox2();
        state.ResetFirstList();
        state.FirstList.BindSetting(SettingsHandler[StringLookup.GetString(-766464590)]);
        state.ItemList.CreateOneLineControl(state.FirstList, StringLookup.GetString(-766464425), string.Empty, 904, Array.Empty<Control>());
        state.SecondList = new SettingComboBox2();
        state.ResetSecondList();
        state.SecondList.BindSetting(SettingsHandler[StringLookup.GetString(-766464393)]);
        state.ItemList.CreateOneLineControl(state.SecondList, StringLookup.GetString(-766464491), string.Empty, 906, Array.Empty<Control>());

        state.ItemList.CreateOneLineControl(CreateInput(-766464450), StringLookup.GetString(-766464290), StringLookup.GetString(-766000775), 901, Array.Empty<Control>());
        state.ItemList.CreateOneLineControl(CreateInput(-766464376), StringLookup.GetString(-766464342), StringLookup.GetString(-766000775), 903, Array.Empty<Control>());
        // CreateVersionedSelector gives every item the same version, parsed from the version key,
        // and gives each item its position as its value.
        state.ItemList.CreateOneLineControl(CreateVersionedSelector(-766120583, -766464329, -766367939, -766367799), StringLookup.GetString(-766464189), string.Empty, 100, Array.Empty<Control>());

        // Values come from the TableCodes members. Each option also carries its own version.
        state.TypeSelector = new SettingComboBox2();
        AddOption(state.TypeSelector, -766160180, 0);
        AddOption(state.TypeSelector, -766464159, (int)LookupTables.TableCodes.Slot1, -766464252);
        AddOption(state.TypeSelector, -766464240, (int)LookupTables.TableCodes.Slot4, -766344852);
        AddOption(state.TypeSelector, -766464051, (int)LookupTables.TableCodes.Slot8, -766302084);
        AddOption(state.TypeSelector, -766464029, (int)LookupTables.TableCodes.Slot5, -766426121);
        AddOption(state.TypeSelector, -766464127, (int)LookupTables.TableCodes.Slot6, -766344852);
        AddOption(state.TypeSelector, -766464081, (int)LookupTables.TableCodes.Slot7, -766344852);
        AddOption(state.TypeSelector, -766463913, (int)LookupTables.TableCodes.Slot3, -766001832);
        AddOption(state.TypeSelector, -766463968, (int)LookupTables.TableCodes.Slot2, -766464252);
        AddOption(state.TypeSelector, -766463780, (int)LookupTables.TableCodes.Slot9, -766003586);
        // Bound to the key that WireVersionHandlers watches, so changing this selector triggers
        // ApplyLabelsB.
        state.TypeSelector.BindSetting(SettingsHandler[StringLookup.GetString(-766120501)]);
        state.ItemList.AddOneLineControl(state.TypeSelector, StringLookup.GetString(-766463841), string.Empty, Array.Empty<Control>());

        // Reuses the version check from the channel rows, evaluated again here. The extra input
        // row exists only when the running version is at least the parsed one.
        if (AppUtilities.GetMajorMinorVersion() >= Version.Parse(StringLookup.GetString(-766017076)))
        {
            state.ItemList.CreateOneLineControl(CreateInput(-766463812), StringLookup.GetString(-766463660), string.Empty, 905, Array.Empty<Control>());
        }
        state.ItemList.CreateOneLineControl(CreateVersionedSelector(-766120633, -766464329, -766367939, -766367799), StringLookup.GetString(-766463743), string.Empty, 100, Array.Empty<Control>());

        state.ItemList.AddGroup(StringLookup.GetString(-766463688), false, false);
        // Local because nothing reads it later. Its values come from ShortCodes, and every option
        // except the first carries a version.
        var codeSelector = new SettingComboBox2();
        AddOption(codeSelector, -766160180, 0);
        AddOption(codeSelector, -766463547, (int)LookupTables.ShortCodes.Code1, -766344579);
        AddOption(codeSelector, -766463614, (int)LookupTables.ShortCodes.Code3, -766017115);
        AddOption(codeSelector, -766463570, (int)LookupTables.ShortCodes.Code2, -766426121);
        AddOption(codeSelector, -766463414, (int)LookupTables.ShortCodes.Code4, -766343577);
        AddOption(codeSelector, -766463374, (int)LookupTables.ShortCodes.Code5, -766003586);
        AddOption(codeSelector, -766463450, (int)LookupTables.ShortCodes.Code6, -766003586);
        codeSelector.BindSetting(SettingsHandler[StringLookup.GetString(-766463235)]);
        state.ItemList.AddOneLineControl(codeSelector, StringLookup.GetString(-766463333), string.Empty, Array.Empty<Control>());
        state.ItemList.CreateOneLineControl(CreateVersionedSelector(-766463311, -766344579, -766367939, -766367799), StringLookup.GetString(-766463149), string.Empty, 100, Array.Empty<Control>());

        state.ItemList.AddGroup(StringLookup.GetString(-766463106), false, false);
        // Offers only value 0 and value 1, and value 1 carries a version.
        var lastSelector = new SettingComboBox2();
        AddOption(lastSelector, -766160180, 0);
        AddOption(lastSelector, -766463208, 1, -766096019);
        lastSelector.BindSetting(SettingsHandler[StringLookup.GetString(-766463196)]);
        state.ItemList.AddOneLineControl(lastSelector, StringLookup.GetString(-766463025), string.Empty, Array.Empty<Control>());
        state.ItemList.CreateOneLineControl(CreateVersionedSelector(-766463006, -766096019, -766367939, -766367799), StringLookup.GetString(-766463103), string.Empty, 100, Array.Empty<Control>());

        // The diagnostics page uses two updates: availability, which reacts to four selectors, and
        // group visibility, which reacts only to TypeSelector.
        EventHandler updateGroupVisibility = state.UpdateGroupVisibility;
        EventHandler updateAvailability = state.UpdateItemAvailability;
        // On a version update, availability runs before group visibility. The manual calls below
        // use the reverse order.
        SettingsHandler.VersionUpdated += updateAvailability;
        SettingsHandler.VersionUpdated += updateGroupVisibility;
        WatchSelector(parameterPanel, updateAvailability);
        WatchSelector(state.TypeSelector, updateAvailability);
        // TypeSelector is subscribed twice, once per handler, so a single commit or load on it
        // runs both updates.
        WatchSelector(state.TypeSelector, updateGroupVisibility);
        WatchSelector(state.ModeSelector, updateAvailability);
        WatchSelector(state.SubModeSelector, updateAvailability);

        // Relayout comes after every row is added. Both updates then run once so the page matches
        // the current settings before any event.
        state.ItemList.Relayout();
        updateGroupVisibility(this, EventArgs.Empty);
        updateAvailability(this, EventArgs.Empty);
    }

    /// <summary>
    /// Adds one item per caption key, with its position as the value and no version, then binds the
    /// selector to the setting named by settingKey. For example, keys (a, b) give items with values
    /// 0 and 1. An empty captionKeys array gives a bound selector with no items.
    /// </summary>
    private SettingComboBox2 CreateSelector(int settingKey, params int[] captionKeys)
    {
        var selector = new SettingComboBox2();
        for (int index = 0; index < captionKeys.Length; index++)
        {
            selector.AddItem(StringLookup.GetString(captionKeys[index]), index, NoSlot);
        }
        selector.BindSetting(SettingsHandler[StringLookup.GetString(settingKey)]);
        return selector;
    }

    /// <summary>
    /// Same as CreateSelector, except each item carries a version parsed from versionKey. The
    /// version string is looked up and parsed again for every item, so each item gets its own
    /// Version instance.
    /// </summary>
    private SettingComboBox2 CreateVersionedSelector(int settingKey, int versionKey, params int[] captionKeys)
    {
        var selector = new SettingComboBox2();
        for (int index = 0; index < captionKeys.Length; index++)
        {
            // The Version(string) constructor throws if the looked-up string is not a valid
            // version, which would abort building the page.
            selector.AddItem(StringLookup.GetString(captionKeys[index]), index, new Version(StringLookup.GetString(versionKey)));
        }
        selector.BindSetting(SettingsHandler[StringLookup.GetString(settingKey)]);
        return selector;
    }

    /// <summary>
    /// Returns an input already bound to the setting for the key, ready for a row.
    /// </summary>
    private EcuSettingInput CreateInput(int settingKey)
    {
        var input = new EcuSettingInput();
        input.Bind(SettingsHandler[StringLookup.GetString(settingKey)]);
        return input;
    }

    /// <summary>
    /// Adds one item with an explicit value and no version.
    /// </summary>
    private static void AddOption(SettingComboBox2 selector, int captionKey, int value)
    {
        selector.AddItem(StringLookup.GetString(captionKey), value, NoSlot);
    }

    /// <summary>
    /// Adds one item with an explicit value and a version parsed from versionKey. It throws if that
    /// string does not parse as a version.
    /// </summary>
    private static void AddOption(SettingComboBox2 selector, int captionKey, int value, int versionKey)
    {
        selector.AddItem(StringLookup.GetString(captionKey), value, new Version(StringLookup.GetString(versionKey)));
    }

    /// <summary>
    /// Runs the handler both when the user commits a selection and when the setting under
    /// settingKey finishes loading. Either way the handler is called with that control's sender.
    /// </summary>
    private void WatchSelector(SettingComboBox2 selector, int settingKey, EventHandler handler)
    {
        selector.AddSelectionCommitted(handler);
        SettingsHandler[StringLookup.GetString(settingKey)].SettingLoaded += handler;
    }

    /// <summary>
    /// Same as the keyed overload, but it subscribes to the setting the selector is bound to, so it
    /// must be called only after BindSetting.
    /// </summary>
    private static void WatchSelector(SettingComboBox2 selector, EventHandler handler)
    {
        selector.AddSelectionCommitted(handler);
        selector.GetSetting().SettingLoaded += handler;
    }

    #endregion
}
