/*
 * Lets the settings form find and build its tree pages, keep a shared settings cache, sync the ECU
 * type and feature pickers, and test live channel values against rule thresholds. Most pages are
 * made as a DataPanel added to the tree with AddChildTreeNode, and their controls are built later
 * through AddSelectionRequested. RefreshVersionState runs one of two ways: it pushes the picker
 * choices into SettingsHandler, or it shows SettingsHandler's state in the pickers. Either way it
 * then stops matching page controllers, raises the update events and rebuilds the version label.
 * EvaluateCondition and UpdateLatch apply the operator codes that PopulateOptions lists, and latch
 * state is kept per slot in latchStates.
 */
using FenleLin.ECUCom;
using SourceGrid;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;

public sealed partial class SettingsForm2 : System.Windows.Forms.Form
{
    /// <summary>
    /// Returns whatever PageCatalog.Entries yields, with no filtering or sorting.
    /// </summary>
    private List<ItemRegistry.RegistryEntry> GetTreeRootNodes()
    {
        return PageCatalog.Entries;
    }

    /// <summary>
    /// Only sets up the search object and hands it back without enumerating it, so the search runs
    /// when the caller enumerates the result.
    /// </summary>
    private IEnumerable<TreeNode> FindMatchingNodes(TreeNodeCollection parent, string name)
    {
        NodeSearchIterator iterator = new NodeSearchIterator(-2);
        iterator.Nodes = parent;
        iterator.SearchText = name;
        return iterator;
    }

    /// <summary>
    /// Returns null when nothing matches. Otherwise it picks the first match that MatchesPrefix
    /// accepts, and failing that, the match with the shortest Name. For example, with matches
    /// "Boost2" and "Boost" and no prefix hit, "Boost" wins at 5 characters. OrderBy is stable, so
    /// names of equal length keep their search order.
    /// </summary>
    private TreeNode FindBestNode(TreeNodeCollection parent, string name)
    {
        NodeMatcher matcher = new NodeMatcher();
        matcher.Prefix = name;
        // The results are made into a list because they are read twice, once by FirstOrDefault and
        // once by OrderBy. Without the list the tree search would run twice.
        var results = FindMatchingNodes(parent, matcher.Prefix).ToList();
        if (results.Count == 0)
        {
            return null;
        }

        var found = results.FirstOrDefault(matcher.MatchesPrefix);
        if (found != null)
            return found;

        return results.OrderBy(x => x.Name.Length).First();
    }

    /// <summary>
    /// Takes the first page the filter accepts. The null-conditional call makes the result null
    /// when no page matches, instead of calling GetTreeNode on null.
    /// </summary>
    private TreeNode FindPageNode(string path)
    {
        NameMatchFilter filter = new NameMatchFilter();
        filter.ExpectedName = path;
        TreeNode found = pages.FirstOrDefault(filter.MatchesName)?.GetTreeNode();

        return found;
    }

    /// <summary>
    /// Works on static state shared by every instance of the form. It removes the first cached
    /// entry the predicate matches, appends the new setting at the end, then raises the shared
    /// change event with a null sender, since no instance is involved.
    /// </summary>
    public static void UpdateCachedSetting(FenleLin.ECUCom.ECUSetting e)
    {
        NameMatchPredicate predicate = new NameMatchPredicate();
        predicate.Target = e;
        // Only one match is removed, so if the cache already held two entries that match, one of
        // them stays.
        var testFind = settingsCache.FirstOrDefault(predicate.MatchesName);
        if (testFind != null)
            settingsCache.Remove(testFind);

        settingsCache.Add(predicate.Target);

        if (changeHandlers != null)
        {
            changeHandlers(null, EventArgs.Empty);
        }
    }

    public static void ClearSettingsCache()
    {
        settingsCache.Clear();
    }

    /// <summary>
    /// Adds a handler without a lock. Delegates are immutable, so each pass builds a new combined
    /// delegate, and CompareExchange stores it only if changeHandlers still holds the value read
    /// before. If another thread changed the field in between, the loop reads the new value and
    /// tries again.
    /// </summary>
    public static void SubscribeSharedChanged(EventHandler e)
    {
        EventHandler init, newvalue, compare;
        init = changeHandlers;
        do
        {
            compare = init;
            newvalue = (EventHandler)Delegate.Combine(compare, e);
            init = System.Threading.Interlocked.CompareExchange
                (ref changeHandlers, newvalue, compare);
        } while ((object) init != compare);
    }

    /// <summary>
    /// Same retry loop as SubscribeSharedChanged, but with Delegate.Remove. Removing a handler that
    /// was never added leaves the list as it was, and the exchange still succeeds.
    /// </summary>
    public static void UnsubscribeSharedChanged(EventHandler e)
    {
        EventHandler init, newvalue, compare;
        init = changeHandlers;
        do
        {
            compare = init;
            newvalue = (EventHandler)Delegate.Remove(compare, e);
            init = System.Threading.Interlocked.CompareExchange
                (ref changeHandlers, newvalue, compare);
        } while ((object) init != compare);
    }

    /// <summary>
    /// Makes the main data-logging page and its host object. The host gets data-change,
    /// shared-cache-change and loading-completed callbacks, and its grid is filled only when the
    /// page is selected.
    /// </summary>
    private void BuildMainPage(IndexedTreeNode parent)
    {
        ConfigHost host = new ConfigHost();
        host.Owner = this;
        host.Host = new DataPanel(StringLookup.GetString(-766507717), this, StringLookup.GetString(-766507569), 11, 202);
        host.Host.SetHasDataLog(true);
        AddChildTreeNode(host.Host, parent);

        host.Grid = new Grid();
        host.Builder = new SettingsLayout(host.Host);

        host.Host.AddDataChanged(host.OnCounterStep);
        // This goes on the static event, so the host stays subscribed to the shared cache after
        // this call returns.
        SubscribeSharedChanged(host.OnCounterChanged);
        SettingsHandler.LoadingCompleted += host.ShowLoopResult;
        host.Host.AddSelectionRequested(host.BuildGrid);
    }

    /// <summary>
    /// When loading completes, the current picker choices are pushed into SettingsHandler
    /// (applySelection is true), not read back from it.
    /// </summary>
    private void OnLoadingCompleted(object sender, EventArgs e)
    {
        RefreshVersionState(true);
    }

    /// <summary>
    /// Passes a two-item argument array, the form and the action text, to the session's Run. Run
    /// also gets the resource stream and a fixed entry string.
    /// </summary>
    private void InvokeEmbeddedAction(string action)
    {
        object[] args = new object[2];
        args[0] = this;
        args[1] = action;
        ScriptRunner runner = EncryptedResourceLoader.GetSession();
        Stream resource = EncryptedResourceLoader.GetResourceStream();
        runner.Run(resource, "rV#mVo(2A.", args);
    }

    /// <summary>
    /// With applySelection true, the ECU type and feature pickers are copied into SettingsHandler.
    /// With false, SettingsHandler's type and feature bits are shown in the pickers. The shared
    /// tail after the branch stops matching page controllers, sends the version and availability
    /// events, and rebuilds the version label.
    /// </summary>
    private void RefreshVersionState(bool applySelection)
    {
        string info;
        int typeIndex;
        if (applySelection)
        {
            // Picker indexes 6 to 8 are the GEN2 types in the mapping below. Defaults are reloaded
            // only when the generation changes and the current settings still equal the defaults,
            // so settings the user changed are not overwritten.
            bool gen2Selected = ecuTypeSelector.GetSelectedIndex() >= 6;
            if (gen2Selected != isGen2Type)
            {
                if (SettingsHandler.CompareToDefaultIsEqual())
                {
                    LoadDefaultSettings(gen2Selected);
                }
            }

            // Index 0, and any index outside 1 to 8 (such as -1 when nothing is selected), falls
            // to V1 in the final else.
            if (ecuTypeSelector.GetSelectedIndex() == 1)
            {
                SettingsHandler.ECUType = ECUSettingsHandler.ECUTypes.PRO;
            }
            else if (ecuTypeSelector.GetSelectedIndex() == 2)
            {
                SettingsHandler.ECUType = ECUSettingsHandler.ECUTypes.STREET;
            }
            else if (ecuTypeSelector.GetSelectedIndex() == 3)
            {
                SettingsHandler.ECUType = ECUSettingsHandler.ECUTypes.RACE;
            }
            else if (ecuTypeSelector.GetSelectedIndex() == 4)
            {
                SettingsHandler.ECUType = ECUSettingsHandler.ECUTypes.SPORT;
            }
            else if (ecuTypeSelector.GetSelectedIndex() == 5)
            {
                SettingsHandler.ECUType = ECUSettingsHandler.ECUTypes.MINI;
            }
            else if (ecuTypeSelector.GetSelectedIndex() == 6)
            {
                SettingsHandler.ECUType = ECUSettingsHandler.ECUTypes.GEN2_PRO;
            }
            else if (ecuTypeSelector.GetSelectedIndex() == 7)
            {
                SettingsHandler.ECUType = ECUSettingsHandler.ECUTypes.GEN2_RACE;
            }
            else if (ecuTypeSelector.GetSelectedIndex() == 8)
            {
                SettingsHandler.ECUType = ECUSettingsHandler.ECUTypes.GEN2_SPORT;
            }
            else
            {
                SettingsHandler.ECUType = ECUSettingsHandler.ECUTypes.V1;
            }

            // All four flags and fwFeatureBits are cleared first, so at most one flag is set
            // afterwards. fwFeatureBits then holds one bit value, or 0 for picker index 0 or an
            // unknown index.
            HasFeatureBit64 = false;
            HasFeatureBit2 = false;
            HasFeatureBit4 = false;
            HasFeatureBit8 = false;
            SettingsHandler.ecuVersion.fwFeatureBits = 0;
            if (featureSelector.GetSelectedIndex() == 1)
            {
                HasFeatureBit64 = true;
                SettingsHandler.ecuVersion.fwFeatureBits = 64;
            }
            else if (featureSelector.GetSelectedIndex() == 2)
            {
                HasFeatureBit2 = true;
                SettingsHandler.ecuVersion.fwFeatureBits = 2;
            }
            else if (featureSelector.GetSelectedIndex() == 3)
            {
                HasFeatureBit4 = true;
                SettingsHandler.ecuVersion.fwFeatureBits = 4;
            }
            else if (featureSelector.GetSelectedIndex() == 4)
            {
                HasFeatureBit8 = true;
                SettingsHandler.ecuVersion.fwFeatureBits = 8;
            }
        }
        else
        {
            // While PollingActive is true, the type and feature pickers and their labels are
            // hidden. ShowSelectorControls makes them visible again.
            if (PollingActive)
            {
                ecuTypeSelector.Visible = false;
                ecuTypeLabel.Visible = false;
                featureSelector.Visible = false;
                featureLabel.Visible = false;
            }

            // The checks run in order, so the first true flag decides the index. If no flag and no
            // GEN2 type matches, the index stays at the default of 3.
            typeIndex = 3;
            if (SettingsHandler.isV1)
            {
                typeIndex = 0;
            }
            else if (SettingsHandler.isPRO)
            {
                typeIndex = 1;
            }
            else if (SettingsHandler.isSTREET)
            {
                typeIndex = 2;
            }
            else if (SettingsHandler.isRACE)
            {
                typeIndex = 3;
            }
            else if (SettingsHandler.isSPORT)
            {
                typeIndex = 4;
            }
            else if (SettingsHandler.isMINI)
            {
                typeIndex = 5;
            }
            else if (SettingsHandler.ECUType == ECUSettingsHandler.ECUTypes.GEN2_PRO)
            {
                typeIndex = 6;
            }
            else if (SettingsHandler.ECUType == ECUSettingsHandler.ECUTypes.GEN2_RACE)
            {
                typeIndex = 7;
            }
            else if (SettingsHandler.ECUType == ECUSettingsHandler.ECUTypes.GEN2_SPORT)
            {
                typeIndex = 8;
            }

            // Keeps the index inside the picker's list. For example, a GEN2_PRO type gives 6, but
            // a list of six items only goes up to 5, so the index falls back to 3.
            if (typeIndex >= ecuTypeSelector.GetItems().Count)
            {
                typeIndex = 3;
            }
            ecuTypeSelector.SetSelectedIndex(typeIndex);

            HasFeatureBit64 = false;
            HasFeatureBit2 = false;
            HasFeatureBit4 = false;
            HasFeatureBit8 = false;
            // Bits are tested in the order 64, 2, 4, 8, and only the first set bit is shown. For
            // example, fwFeatureBits = 6 (bits 2 and 4) selects picker index 2 and sets only
            // HasFeatureBit2.
            if ((SettingsHandler.ecuVersion.fwFeatureBits & 64) != 0)
            {
                HasFeatureBit64 = true;
                featureSelector.SetSelectedIndex(1);
            }
            else if ((SettingsHandler.ecuVersion.fwFeatureBits & 2) != 0)
            {
                HasFeatureBit2 = true;
                featureSelector.SetSelectedIndex(2);
            }
            else if ((SettingsHandler.ecuVersion.fwFeatureBits & 4) != 0)
            {
                HasFeatureBit4 = true;
                featureSelector.SetSelectedIndex(3);
            }
            else if ((SettingsHandler.ecuVersion.fwFeatureBits & 8) != 0)
            {
                HasFeatureBit8 = true;
                featureSelector.SetSelectedIndex(4);
            }
            else
            {
                featureSelector.SetSelectedIndex(0);
            }
        }

        // Only pages whose IsEcuMatch returns true have their controller stopped, and this happens
        // before the version-updated event goes out.
        foreach (DataPanel page in pages)
        {
            if (page.IsEcuMatch())
            {
                page.StopController();
            }
        }

        // Order: the version event first, then the realtime item visibility for the current type,
        // then a queued availability update for listeners such as the range rows.
        SettingsHandler.SendVersionUpdatedEvent();
        RealtimeData.SetVisibilityForEcuType(SettingsHandler);
        RealtimeData.QueSendItemAvailabilityUpdateEvent();

        info = string.Empty;
        info = info + StringLookup.GetString(-766507549) + AppUtilities.GetProductVersion() + StringLookup.GetString(-766035404);

        string ecuTypeText;
        if (PollingActive)
        {
            ecuTypeText = StringLookup.GetString(-765998033) + ECUSettingsHandler.GetECUTypeString(SettingsHandler.ECUType);
            info = info + StringLookup.GetString(-766507639) + SettingsHandler.ecuVersion.fwVersion.ToString() + StringLookup.GetString(-766035404);
            if (SettingsHandler.isGEN2)
            {
                // flashSectors counts 512-byte sectors, and dividing by 1073741824 (2^30) turns
                // bytes into binary gigabytes. For example, 4194304 sectors × 512 = 2147483648
                // bytes, which is 2.0. The invariant culture keeps the decimal separator the same
                // on every locale.
                double storageSize = SettingsHandler.ecuVersion.flashSectors * 512d / 1073741824d;
                info = info + StringLookup.GetString(-766507630) + SettingsHandler.ecuVersion.hwRevision.ToString() + StringLookup.GetString(-766034436) + ecuTypeText
                    + StringLookup.GetString(-766025078) + storageSize.ToString(StringLookup.GetString(-766507589), CultureInfo.InvariantCulture) + StringLookup.GetString(-766507448);
            }
            else
            {
                info = info + StringLookup.GetString(-766507630) + SettingsHandler.ecuVersion.hwRevision.ToString() + StringLookup.GetString(-766034436) + ecuTypeText + StringLookup.GetString(-766035404);
            }
            info = info + StringLookup.GetString(-766507449) + SettingsHandler.ecuVersion.hwSerial;
            // The hardware serial is also passed to Logger under a key taken from StringLookup.
            Logger.SetString(StringLookup.GetString(-766301991), SettingsHandler.ecuVersion.hwSerial);
        }
        else
        {
            // With polling off, three fixed lookup strings are added in place of the firmware,
            // hardware and serial details.
            info += StringLookup.GetString(-766507409);
            info += StringLookup.GetString(-766507510);
            info += StringLookup.GetString(-766507499);
        }

        versionLabel.Text = info;
        // The handler is removed before it is added, so repeated refreshes leave exactly one click
        // handler. Removing a handler that is not attached does nothing.
        versionLabel.MouseClick -= CopySerialToClipboard;
        versionLabel.MouseClick += CopySerialToClipboard;
    }

    /// <summary>
    /// Does nothing when no serial is known. Otherwise it copies the serial to the clipboard and
    /// shows a tooltip at the click point for 2000 ms.
    /// </summary>
    private void CopySerialToClipboard(object sender, MouseEventArgs e)
    {
        string serial = SettingsHandler.ecuVersion.hwSerial;
        if (string.IsNullOrEmpty(serial))
        {
            return;
        }
        Clipboard.SetText(serial);
        Control control = sender as Control;
        infoToolTip.Show(StringLookup.GetString(-766507458) + serial + StringLookup.GetString(-766383752), control, e.X, e.Y, 2000);
    }

    private void ShowSelectorControls()
    {
        ecuTypeSelector.Visible = true;
        ecuTypeLabel.Visible = true;
        featureSelector.Visible = true;
        featureLabel.Visible = true;
    }

    /// <summary>
    /// Adds one channel-rule block to the layout, with three lines. The first is a channel selector
    /// with the first value and hysteresis, the second is a mode combo with the second value and
    /// hysteresis, and the third is an enable combo. Each control is bound to a SettingsHandler
    /// entry whose key is a prefix, then ChannelIndex, then a suffix.
    /// </summary>
    private void AddSettingRow(SettingsLayout layout, int index)
    {
        LinkedRangeHandler handler = new LinkedRangeHandler();
        handler.Owner = this;
        handler.ChannelIndex = index;
        handler.RangeBinder = layout;
        // The group ID is ChannelIndex + 10, so channel 3 gives 13. The first two lines use this
        // same ID, and the enable line uses ChannelIndex + 200, which is 203 here.
        handler.RangeBinder.AddGroup(StringLookup.GetString(-766507316) + handler.ChannelIndex.ToString(), handler.ChannelIndex + 10, true, false);

        ChannelSelector channelSelector = new ChannelSelector(RealtimeData);
        channelSelector.Bind(SettingsHandler[StringLookup.GetString(-765989982) + handler.ChannelIndex.ToString() + StringLookup.GetString(-765989965)]);

        handler.MinMaxRange = new EcuSettingInput();
        handler.MinMaxRange.Bind(SettingsHandler[StringLookup.GetString(-765989982) + handler.ChannelIndex.ToString() + StringLookup.GetString(-766300783)]);
        EcuSettingInput firstHysteresis = new EcuSettingInput();
        firstHysteresis.Bind(SettingsHandler[StringLookup.GetString(-765989982) + handler.ChannelIndex.ToString() + StringLookup.GetString(-766507309)]);

        Label firstValueLabel = new Label();
        firstValueLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
        firstValueLabel.AutoSize = true;
        firstValueLabel.Text = StringLookup.GetString(-766507289);

        Label secondValueLabel = new Label();
        secondValueLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
        secondValueLabel.AutoSize = true;
        secondValueLabel.Text = StringLookup.GetString(-766507379);

        Label firstHysteresisLabel = new Label();
        firstHysteresisLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
        firstHysteresisLabel.Text = StringLookup.GetString(-766507373);
        // Fixed widths go through ScaleManager.ScaleInt instead of being used as raw pixel counts.
        firstHysteresisLabel.Width = ScaleManager.ScaleInt(40);

        Label secondHysteresisLabel = new Label();
        secondHysteresisLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
        secondHysteresisLabel.Text = StringLookup.GetString(-766507373);
        secondHysteresisLabel.Width = ScaleManager.ScaleInt(40);

        Label firstUnitLabel = new Label();
        firstUnitLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
        firstUnitLabel.Text = StringLookup.GetString(-766087857);
        firstUnitLabel.Width = ScaleManager.ScaleInt(26);

        Label secondUnitLabel = new Label();
        secondUnitLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
        secondUnitLabel.Text = StringLookup.GetString(-766087857);
        secondUnitLabel.Width = ScaleManager.ScaleInt(26);

        // The status label starts empty and becomes the description control of the channel
        // selector line below.
        handler.StatusLabel = new Label();
        handler.StatusLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
        handler.StatusLabel.ForeColor = System.Drawing.Color.Lime;
        handler.StatusLabel.AutoSize = true;
        handler.StatusLabel.Text = string.Empty;

        handler.RangeBinder.CreateOneLineControl(channelSelector, StringLookup.GetString(-766200107), string.Empty, handler.ChannelIndex + 10,
            new Control[] { firstValueLabel, handler.MinMaxRange, firstHysteresisLabel, firstHysteresis, firstUnitLabel });
        handler.RangeBinder.SetDescriptionControl(channelSelector, handler.StatusLabel);

        // The mode values are 0 or 1 added to 0, 64, 128 or 192, which gives the eight stored
        // codes.
        SettingComboBox2 modeCombo = new SettingComboBox2();
        modeCombo.AddItem(StringLookup.GetString(-766507345), 0, (ParameterSlot)null);
        modeCombo.AddItem(StringLookup.GetString(-766507331), 1, (ParameterSlot)null);
        modeCombo.AddItem(StringLookup.GetString(-766507188), 128, (ParameterSlot)null);
        modeCombo.AddItem(StringLookup.GetString(-766507182), 129, (ParameterSlot)null);
        modeCombo.AddItem(StringLookup.GetString(-766507143), 64, (ParameterSlot)null);
        modeCombo.AddItem(StringLookup.GetString(-766507233), 65, (ParameterSlot)null);
        modeCombo.AddItem(StringLookup.GetString(-766507210), 192, (ParameterSlot)null);
        modeCombo.AddItem(StringLookup.GetString(-766507036), 193, (ParameterSlot)null);
        modeCombo.BindSetting(SettingsHandler[StringLookup.GetString(-765989982) + handler.ChannelIndex.ToString() + StringLookup.GetString(-765989824)]);

        handler.SecondRange = new EcuSettingInput();
        handler.SecondRange.Bind(SettingsHandler[StringLookup.GetString(-765989982) + handler.ChannelIndex.ToString() + StringLookup.GetString(-766300753)]);
        EcuSettingInput secondHysteresis = new EcuSettingInput();
        secondHysteresis.Bind(SettingsHandler[StringLookup.GetString(-765989982) + handler.ChannelIndex.ToString() + StringLookup.GetString(-766507117)]);

        handler.RangeBinder.CreateOneLineControl(modeCombo, StringLookup.GetString(-766507097), string.Empty, handler.ChannelIndex + 10,
            new Control[] { secondValueLabel, handler.SecondRange, secondHysteresisLabel, secondHysteresis, secondUnitLabel });

        SettingComboBox2 enableCombo = new SettingComboBox2();
        enableCombo.AddItem(StringLookup.GetString(-766301270), 0, (ParameterSlot)null);
        enableCombo.AddItem(StringLookup.GetString(-766300574), 1, (ParameterSlot)null);
        enableCombo.BindSetting(SettingsHandler[StringLookup.GetString(-765989982) + handler.ChannelIndex.ToString() + StringLookup.GetString(-766506936)]);
        handler.RangeBinder.CreateOneLineControl(enableCombo, StringLookup.GetString(-766506919), string.Empty, handler.ChannelIndex + 200, Array.Empty<Control>());

        // The delegates are kept in locals so the same instances are both subscribed and called at
        // once. The two direct calls at the end set the row up from the current state instead of
        // waiting for the first event, with bindings refreshed before the channel link.
        EventHandler linkHandler = handler.LinkRangesToChannel;
        EventHandler refreshHandler = handler.RefreshRangeBindings;
        // Each call to AddSettingRow adds a further set of subscriptions to RealtimeData's events.
        RealtimeData.UpdateEvent += handler.ShowChannelUnit;
        RealtimeData.DisconnectedEvent += handler.ClearStatusText;
        RealtimeData.ItemAvailabilityUpdateEvent += refreshHandler;
        SettingsHandler[StringLookup.GetString(-765989982) + handler.ChannelIndex.ToString() + StringLookup.GetString(-765989965)].SettingChanged += linkHandler;
        refreshHandler(this, EventArgs.Empty);
        linkHandler(this, EventArgs.Empty);
    }

    /// <summary>
    /// Only makes the page and adds it to the tree. BuildConfigPage builds its contents when the
    /// page is selected.
    /// </summary>
    private void AddPageNode(TreeNode parent)
    {
        AddPageState state = new AddPageState();
        state.Form = this;
        state.Store = new DataPanel(StringLookup.GetString(-766506911), this, StringLookup.GetString(-766507007), 1, 203);
        AddChildTreeNode(state.Store, parent);
        state.Store.AddSelectionRequested(state.BuildConfigPage);
    }

    /// <summary>
    /// The item values are the operator codes EvaluateCondition reads. 0 to 5 are plain
    /// comparisons, and 6 and 7 are hysteresis latches, added only with withHysteresis. 8 to 13,
    /// plus 14 and 15 when both flags are set, are reference-channel versions of 0 to 7. 21 to 23
    /// are bitmask tests and are always added. Codes 16 to 20 are never offered.
    /// </summary>
    private void PopulateOptions(SettingComboBox2 comboBox, bool withHysteresis, bool withReference)
    {
        comboBox.AddItem(StringLookup.GetString(-766010359), 0, (ParameterSlot)null);
        comboBox.AddItem(StringLookup.GetString(-766010339), 1, (ParameterSlot)null);
        comboBox.AddItem(StringLookup.GetString(-766010331), 2, (ParameterSlot)null);
        comboBox.AddItem(StringLookup.GetString(-766010164), 3, (ParameterSlot)null);
        comboBox.AddItem(StringLookup.GetString(-766010160), 4, (ParameterSlot)null);
        comboBox.AddItem(StringLookup.GetString(-766010124), 5, (ParameterSlot)null);
        if (withHysteresis)
        {
            comboBox.AddItem(StringLookup.GetString(-766506960), 6, (ParameterSlot)null);
            comboBox.AddItem(StringLookup.GetString(-766506793), 7, (ParameterSlot)null);
        }
        if (withReference)
        {
            comboBox.AddItem(StringLookup.GetString(-766506869), 8, (ParameterSlot)null);
            comboBox.AddItem(StringLookup.GetString(-766506851), 9, (ParameterSlot)null);
            comboBox.AddItem(StringLookup.GetString(-766506833), 10, (ParameterSlot)null);
            comboBox.AddItem(StringLookup.GetString(-766506832), 11, (ParameterSlot)null);
            comboBox.AddItem(StringLookup.GetString(-766506687), 12, (ParameterSlot)null);
            comboBox.AddItem(StringLookup.GetString(-766506669), 13, (ParameterSlot)null);
            if (withHysteresis)
            {
                comboBox.AddItem(StringLookup.GetString(-766506651), 14, (ParameterSlot)null);
                comboBox.AddItem(StringLookup.GetString(-766506745), 15, (ParameterSlot)null);
            }
        }
        comboBox.AddItem(StringLookup.GetString(-766506695), 21, (ParameterSlot)null);
        comboBox.AddItem(StringLookup.GetString(-766506531), 22, (ParameterSlot)null);
        comboBox.AddItem(StringLookup.GetString(-766506508), 23, (ParameterSlot)null);
        comboBox.Width = 220;
        comboBox.SetSavedIndex(220);
    }

    /// <summary>
    /// latchStates[slot] keeps its value between calls. Mode 0 sets it when value reaches threshold
    /// and clears it only once value falls below threshold - hysteresis. For example, with
    /// threshold 100 and hysteresis 5: 100 sets it, 97 keeps it, 94.9 clears it. Mode 1 works the
    /// other way: it sets below threshold and clears at threshold + hysteresis or above. Any other
    /// mode leaves the state as it is.
    /// </summary>
    private bool UpdateLatch(double value, int mode, double threshold, double hysteresis, int slot)
    {
        if (mode == 0)
        {
            if (!latchStates[slot] && value >= threshold)
            {
                latchStates[slot] = true;
            }
            else if (latchStates[slot] && threshold - hysteresis > value)
            {
                latchStates[slot] = false;
            }
        }
        else if (mode == 1)
        {
            if (!latchStates[slot] && value < threshold)
            {
                latchStates[slot] = true;
            }
            else if (latchStates[slot] && threshold + hysteresis <= value)
            {
                latchStates[slot] = false;
            }
        }
        return latchStates[slot];
    }

    /// <summary>
    /// Returns false when the channel is missing or op matches no branch.
    /// </summary>
    private bool EvaluateCondition(int channel, int op, double threshold, double hysteresis, int slot, int referenceChannel)
    {
        if (RealtimeData[channel] == null)
        {
            return false;
        }

        // For codes 8 to 20, and only when the reference channel exists, the code is mapped back
        // to its base operator and the threshold is replaced by the reference's value × scale. For
        // example, op 12 becomes 4 (>=) against that reference. If the reference is missing, op
        // stays in 8 to 20, no branch matches, and the result is false.
        if (op >= 8 && 20 >= op && RealtimeData[referenceChannel] != null)
        {
            op -= 8;
            threshold = RealtimeData[referenceChannel].GetValue() * RealtimeData[referenceChannel].GetScale();
        }

        if (op == 0)
        {
            return RealtimeData[channel].GetValue() == threshold;
        }
        if (op == 1)
        {
            return RealtimeData[channel].GetValue() != threshold;
        }
        if (op == 2)
        {
            return RealtimeData[channel].GetValue() > threshold;
        }
        if (op == 3)
        {
            return RealtimeData[channel].GetValue() < threshold;
        }
        if (op == 4)
        {
            return RealtimeData[channel].GetValue() >= threshold;
        }
        if (op == 5)
        {
            return RealtimeData[channel].GetValue() <= threshold;
        }
        if (op == 6)
        {
            return UpdateLatch(RealtimeData[channel].GetValue(), 0, threshold, hysteresis, slot);
        }
        if (op == 7)
        {
            return UpdateLatch(RealtimeData[channel].GetValue(), 1, threshold, hysteresis, slot);
        }
        // For codes 21 to 23, both threshold and live value are divided by the channel scale and
        // cut to int before the bitwise AND. 21 is true if any mask bit is set, 22 only if all are
        // set, and 23 only if none are. For example, with scale 1, threshold 6 and value 4: 4 & 6
        // = 4, so 21 is true and 22 and 23 are false.
        if (op == 21)
        {
            int mask = (int)(threshold / RealtimeData[channel].GetScale());
            return ((int)(RealtimeData[channel].GetValue() / RealtimeData[channel].GetScale()) & mask) != 0;
        }
        if (op == 22)
        {
            int mask = (int)(threshold / RealtimeData[channel].GetScale());
            return ((int)(RealtimeData[channel].GetValue() / RealtimeData[channel].GetScale()) & mask) == mask;
        }
        if (op == 23)
        {
            int mask = (int)(threshold / RealtimeData[channel].GetScale());
            return ((int)(RealtimeData[channel].GetValue() / RealtimeData[channel].GetScale()) & mask) == 0;
        }
        return false;
    }

    private void ConfigureRow(SettingsLayout layout, int row, string name, int index)
    {
    }

    /// <summary>
    /// Watches 24 settings, indexes 11 to 22 and 29 to 40, all built with the same suffix.
    /// CopySettingsSet1 runs when any of them changes and again when loading completes.
    /// </summary>
    private void SubscribeSettingChanges()
    {
        List<ECUSetting> watchedSettings = new List<ECUSetting>();
        for (int i = 0; i < 12; i++)
        {
            watchedSettings.Add(SettingsHandler[StringLookup.GetString(-766299603) + (i + 11).ToString() + StringLookup.GetString(-766000347)]);
            watchedSettings.Add(SettingsHandler[StringLookup.GetString(-766299603) + (i + 29).ToString() + StringLookup.GetString(-766000347)]);
        }

        EventHandler handler = CopySettingsSet1;
        SettingsHandler.LoadingCompleted += handler;
        foreach (ECUSetting curSet in watchedSettings)
        {
            curSet.SettingChanged += handler;
        }
    }

    /// <summary>
    /// Labels index with one of two prefixes and a renumbered count. 1 to 10 use the first prefix
    /// as they are. 23 to 28 use the first prefix as 11 to 16. 11 to 22 use the second prefix as 1
    /// to 12. 29 and up use the second prefix as index - 16, so 29 gives 13. The test for 29 and up
    /// must come before the test for 23 and up.
    /// </summary>
    private string BuildSettingLabel(int index)
    {
        string ret = string.Empty;

        if (10 >= index)
        {
            ret = StringLookup.GetString(-766506583) + index.ToString();
        }
        else if (index >= 29)
        {
            ret = StringLookup.GetString(-766506564) + (index - 28 + 12).ToString();
        }
        else if (index >= 23)
        {
            ret = StringLookup.GetString(-766506583) + (index - 12).ToString();
        }
        else
        {
            ret = StringLookup.GetString(-766506564) + (index - 10).ToString();
        }

        // A non-empty stored value for this index is appended between two lookup strings. An empty
        // value leaves just the numbered label.
        if (SettingsHandler[StringLookup.GetString(-766299603) + index.ToString() + StringLookup.GetString(-766299592)].ValueString != string.Empty)
        {
            ret = ret + StringLookup.GetString(-765987775) + SettingsHandler[StringLookup.GetString(-766299603) + index.ToString() + StringLookup.GetString(-766299592)].ValueString + StringLookup.GetString(-766025061);
        }
        return ret;
    }

    /// <summary>
    /// Panel IDs follow the index: 148 + index - 1 and 795 + index - 1, so index 1 gives 148 and
    /// 795. Indexes 1 to 10 are bound to AllSettings value 114 + index and to IndexSettings value
    /// index - 1. Indexes 23 to 28 are bound to AllSettings 195 + index only. Any other index gets
    /// no value binding.
    /// </summary>
    private void AddChannelNode(TreeNode parent, int index)
    {
        ChannelNodeState2 state = new ChannelNodeState2();
        state.ParentForm = this;
        state.PageIndex = index;
        state.TargetPanel = new DataPanel(BuildSettingLabel(state.PageIndex), this, StringLookup.GetString(-766254483), 148 + state.PageIndex - 1, 795 + state.PageIndex - 1);
        TreeNode node = AddChildTreeNode(state.TargetPanel, parent);
        SettingBinder binder = new SettingBinder(parent, node, false);

        switch (state.PageIndex)
        {
            case 1:
                binder.BindSettingsToValues(AllSettings, new int[] { 115 });
                binder.BindSettingsToValues(IndexSettings, new int[] { state.PageIndex - 1 });
                break;
            case 2:
                binder.BindSettingsToValues(AllSettings, new int[] { 116 });
                binder.BindSettingsToValues(IndexSettings, new int[] { state.PageIndex - 1 });
                break;
            case 3:
                binder.BindSettingsToValues(AllSettings, new int[] { 117 });
                binder.BindSettingsToValues(IndexSettings, new int[] { state.PageIndex - 1 });
                break;
            case 4:
                binder.BindSettingsToValues(AllSettings, new int[] { 118 });
                binder.BindSettingsToValues(IndexSettings, new int[] { state.PageIndex - 1 });
                break;
            case 5:
                binder.BindSettingsToValues(AllSettings, new int[] { 119 });
                binder.BindSettingsToValues(IndexSettings, new int[] { state.PageIndex - 1 });
                break;
            case 6:
                binder.BindSettingsToValues(AllSettings, new int[] { 120 });
                binder.BindSettingsToValues(IndexSettings, new int[] { state.PageIndex - 1 });
                break;
            case 7:
                binder.BindSettingsToValues(AllSettings, new int[] { 121 });
                binder.BindSettingsToValues(IndexSettings, new int[] { state.PageIndex - 1 });
                break;
            case 8:
                binder.BindSettingsToValues(AllSettings, new int[] { 122 });
                binder.BindSettingsToValues(IndexSettings, new int[] { state.PageIndex - 1 });
                break;
            case 9:
                binder.BindSettingsToValues(AllSettings, new int[] { 123 });
                binder.BindSettingsToValues(IndexSettings, new int[] { state.PageIndex - 1 });
                break;
            case 10:
                binder.BindSettingsToValues(AllSettings, new int[] { 124 });
                binder.BindSettingsToValues(IndexSettings, new int[] { state.PageIndex - 1 });
                break;
            case 23:
                binder.BindSettingsToValues(AllSettings, new int[] { 218 });
                break;
            case 24:
                binder.BindSettingsToValues(AllSettings, new int[] { 219 });
                break;
            case 25:
                binder.BindSettingsToValues(AllSettings, new int[] { 220 });
                break;
            case 26:
                binder.BindSettingsToValues(AllSettings, new int[] { 221 });
                break;
            case 27:
                binder.BindSettingsToValues(AllSettings, new int[] { 222 });
                break;
            case 28:
                binder.BindSettingsToValues(AllSettings, new int[] { 223 });
                break;
        }

        // Changes to this index's setting reach the page state through ApplyPageValue, and the
        // page itself is built only when selected.
        SettingsHandler[StringLookup.GetString(-766299603) + state.PageIndex.ToString() + StringLookup.GetString(-766299592)].SettingChanged += state.ApplyPageValue;
        state.TargetPanel.AddSelectionRequested(state.BuildPage);
    }

    /// <summary>
    /// Groups type codes into categories 1, 2, 4 and 5. Any type not listed, such as 3 or 101, gets
    /// category 3.
    /// </summary>
    private static int GetCategoryCode(int type)
    {
        int ret = 0;
        if (type == 0)
        {
            ret = 1;
        }
        else if (type == 1 || type == 2 || type == 10 || type == 102)
        {
            ret = 2;
        }
        else if (type == 21 || type == 22 || type == 23 || type == 24 || type == 104)
        {
            ret = 4;
        }
        else if (type == 31 || type == 32 || type == 33 || type == 34 || type == 35 || type == 105)
        {
            ret = 5;
        }
        else
        {
            ret = 3;
        }
        return ret;
    }

    /// <summary>
    /// When polling is off, this only shows a message. When polling is on and the looked-up
    /// realtime value is nonzero, newer firmware gets command 2001 queued. Older firmware has a
    /// setting set to 0 and its loaded event raised. Both paths mark the version as requested.
    /// </summary>
    private void CheckEcuVersion()
    {
        RefreshTimerHandler handler = new RefreshTimerHandler();
        handler.ParentForm = this;
        if (PollingActive)
        {
            if (RealtimeData[StringLookup.GetString(-766506429)].GetValue() != 0d)
            {
                if (SettingsHandler.ecuVersion.fwVersionNoBuild >= Version.Parse(StringLookup.GetString(-765993504)))
                {
                    QueueCommandWithMask(ECUSetting.ControllerId.MAINECU, 2001, 0, 0, null);
                }
                else
                {
                    SettingsHandler[StringLookup.GetString(-765993476)].ValueIntNoScaleNativeUnit = 0;
                    SettingsHandler[StringLookup.GetString(-765993476)].SendLoadedEvent();
                }
                IsVersionRequested = true;
            }

            // IsVersionRequested may already be true from an earlier call, and then a 500 ms timer
            // starts even if no request was made this time. If no request exists at all,
            // IsFallbackPending is set instead.
            if (IsVersionRequested)
            {
                handler.RefreshTimer = new Timer();
                handler.RefreshTimer.Tick += handler.OnTick;
                handler.RefreshTimer.Interval = 500;
                handler.RefreshTimer.Enabled = true;
                return;
            }

            IsFallbackPending = true;
            return;
        }

        MessageBoxHelper.ShowMessage(StringLookup.GetString(-766506412), string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Asterisk,
            string.Empty, string.Empty, string.Empty, null, null, null);
    }

    /// <summary>
    /// Rates that the base update rate already covers are treated as 0. For example, if the decoded
    /// interval is 20, 1000 / 20 = 50, so a rate of 50 becomes 0 and a rate of 100 stays 100.
    /// </summary>
    private string GetRateLabel(int index)
    {
        int rate = SettingsHandler[StringLookup.GetString(-766016936) + index.ToString()].ValueIntNoScaleNativeUnit;
        if (1000 / EcuDataLoader.DecodeUpdateInterval(SettingsHandler[StringLookup.GetString(-766297702)].ValueIntNoScaleNativeUnit) >= rate)
        {
            rate = 0;
        }

        switch (rate)
        {
            case 10:
                return StringLookup.GetString(-766506477);
            case 20:
                return StringLookup.GetString(-766506440);
            case 50:
                return StringLookup.GetString(-766506292);
            case 100:
                return StringLookup.GetString(-766506288);
            case 250:
                return StringLookup.GetString(-766506268);
            case 0:
                return StringLookup.GetString(-766506249);
            // Any rate not listed is written back to the setting as 0, so reading a label can
            // change the stored value.
            default:
                SettingsHandler[StringLookup.GetString(-766016936) + index.ToString()].ValueIntNoScaleNativeUnit = 0;
                return StringLookup.GetString(-766506249);
        }
    }

    /// <summary>
    /// Adds 340 settings in pairs, alternating the two key prefixes for i = 1 to 170. Each numbered
    /// pair sits next to each other in the list.
    /// </summary>
    private void AddAllSettingsNode(TreeNode parent)
    {
        HeaderPanelBuilder builder = new HeaderPanelBuilder();
        builder.Owner = this;
        builder.Record = new DataPanel(StringLookup.GetString(-766298043), this, StringLookup.GetString(-766506366), 3, 204);
        AddChildTreeNode(builder.Record, parent);
        for (int i = 1; i <= 170; i++)
        {
            builder.Record.settings.Add(SettingsHandler[StringLookup.GetString(-766002640) + i.ToString()]);
            builder.Record.settings.Add(SettingsHandler[StringLookup.GetString(-766016936) + i.ToString()]);
        }
        builder.Record.AddSelectionRequested(builder.BuildHeaderPanel);
    }

    /// <summary>
    /// Binds the node to AllSettings value 244 and builds its panels when selected. The alternate
    /// flags node binds to the same value but uses panel ID 1020 rather than 1019.
    /// </summary>
    private void AddFlagsNode(TreeNode parent)
    {
        EcuContextHolder holder = new EcuContextHolder();
        holder.Owner = this;
        holder.Context = new DataPanel(StringLookup.GetString(-766506316), this, StringLookup.GetString(-766506147), 4, 1020);
        TreeNode node = AddChildTreeNode(holder.Context, parent);
        SettingBinder binder = new SettingBinder(parent, node, false);
        binder.BindSettingsToValues(AllSettings, new int[] { 244 });
        holder.Context.AddSelectionRequested(holder.BuildPanels);
    }

    /// <summary>
    /// Shares value 244 with AddFlagsNode but uses panel ID 1019 and its own options page builder.
    /// </summary>
    private void AddAlternateFlagsNode(TreeNode parent)
    {
        AlternateFlagsPageState state = new AlternateFlagsPageState();
        state.Owner = this;
        state.Panel = new DataPanel(StringLookup.GetString(-766506228), this, StringLookup.GetString(-766506220), 4, 1019);
        TreeNode node = AddChildTreeNode(state.Panel, parent);
        SettingBinder binder = new SettingBinder(parent, node, false);
        binder.BindSettingsToValues(AllSettings, new int[] { 244 });
        state.Panel.AddSelectionRequested(state.BuildOptionsPage);
    }
}
