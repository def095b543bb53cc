/*
 * Builds the settings pages and event handlers for one section of a settings form, using small
 * nested helper classes that each keep the state their handlers need. A build method creates the
 * controls through a SettingsLayout and binds each control to a setting looked up by a composed
 * key, often also indexed by a controller id. It then subscribes a refresh or sync handler to
 * setting-changed, loading and realtime events. Finally it calls that handler once, so the page
 * reflects the current values before any event fires. Most refresh handlers return early while
 * SettingsHandler.IsLoading is true and otherwise show or hide numbered layout groups and call
 * Relayout.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using FenleLin.ECUCom.ECUSetting;
using CaltaVex;

public sealed partial class SettingsForm2 : Form
{
    private sealed partial class DelayedValueSender
    {
        /// <summary>
        /// Builds the whole page for this Channel in four steps: a name box, five numbered slot
        /// groups, a block of fixed settings (plus an extra group when Channel is above 6), and
        /// finally the RefreshItems wiring. Every setting key is formed by putting Channel between
        /// a fixed prefix and a suffix, and the Channel2 indexer picks the per-controller copy.
        /// </summary>
        internal void BuildPage(object e, EventArgs p)
        {
            // The handler keeps the layout builder and the control lists that RefreshItems reads
            // later, so it must be filled before the handler is first called at the end of this
            // method.
            SettingsForm2.ListRefreshHandler handler = new SettingsForm2.ListRefreshHandler();
            handler.State = this;
            handler.Builder = new SettingsLayout(this.PageHost);
            handler.Builder.AddGroup(StringLookup.GetString(-766301285), false, false);
            SettingTextBox nameBox = new SettingTextBox();
            // The key is the prefix, then Channel as text, then a suffix. AvailabilityRefresher
            // reads keys of this same shape for channels 7 to 16.
            nameBox.BindSetting(this.Form.SettingsHandler[string.Concat(StringLookup.GetString(-766350417), this.Channel.ToString(), StringLookup.GetString(-766299592)), this.Channel2]);
            handler.Builder.AddOneLineControl(nameBox, StringLookup.GetString(-766071907), string.Empty, new Control[0]);
            // These four lists gain one entry per slot in slot order 0 to 4, so the same index in
            // each list refers to the same slot. SecondaryControls holds null for slots 1 to 4 so
            // that its positions stay aligned with the others.
            handler.Selectors = new List<SettingComboBox2>();
            handler.PrimaryControls = new List<EcuSettingInput>();
            handler.ControlList = new List<SettingGUIOneLineControl>();
            handler.SecondaryControls = new List<ChannelSelector>();
            // All five slot objects point to this one context. Its Count is the loop counter, so
            // once the loop ends it reads 5 from any slot. Each slot's own values are kept in the
            // fields of its sync object.
            SettingsForm2.ChannelContext2 context = new SettingsForm2.ChannelContext2();
            context.Source = handler;
            context.Count = 0;
            while (context.Count < 5)
            {
                SettingsForm2.ChannelValueSync sync = new SettingsForm2.ChannelValueSync();
                sync.Context = context;
                // Layout group number for the slot: slot 0 uses group 1 and slot 4 uses group 5.
                // The secondary row below adds 10000 to this number.
                int group = sync.Context.Count + 1;
                sync.Channel = string.Empty;
                // Chooses the channel text that both the group title and every per-slot setting
                // key use. It stays empty only for a Count outside 0 to 4, which this loop never
                // reaches.
                switch (sync.Context.Count)
                {
                    case 0:
                        sync.Channel = StringLookup.GetString(-766018744);
                        break;
                    case 1:
                        sync.Channel = StringLookup.GetString(-766018752);
                        break;
                    case 2:
                        sync.Channel = StringLookup.GetString(-766088676);
                        break;
                    case 3:
                        sync.Channel = StringLookup.GetString(-766280023);
                        break;
                    case 4:
                        sync.Channel = StringLookup.GetString(-766280031);
                        break;
                }
                sync.Context.Source.Builder.AddGroup(string.Concat(StringLookup.GetString(-766299399), sync.Channel), group, false, false);
                sync.key = new ChannelSelector(this.Form.RealtimeData);
                sync.key.SelectionMode = this.Channel2;
                sync.key.Bind(this.Form.SettingsHandler[string.Concat(new object[] { StringLookup.GetString(-766350417), this.Channel.ToString(), StringLookup.GetString(-766299510), sync.Channel, StringLookup.GetString(-766299515) }), this.Channel2]);
                sync.Status = new SettingComboBox2();
                // The flags depend on the slot. Slot 0 passes (true, true), slots 1 and 2 pass
                // (true, false), and slots 3 and 4 pass (false, false).
                this.Form.PopulateOptions(sync.Status, 3 > sync.Context.Count, sync.Context.Count == 0);
                sync.Status.BindSetting(this.Form.SettingsHandler[string.Concat(new object[] { StringLookup.GetString(-766350417), this.Channel.ToString(), StringLookup.GetString(-766299510), sync.Channel, StringLookup.GetString(-766299489) }), this.Channel2]);
                sync.Context.Source.Selectors.Add(sync.Status);
                sync.PrimaryBox = new EcuSettingInput();
                sync.PrimaryBox.Bind(this.Form.SettingsHandler[string.Concat(new object[] { StringLookup.GetString(-766350417), this.Channel.ToString(), StringLookup.GetString(-766299510), sync.Channel, StringLookup.GetString(-766299479) }), this.Channel2]);
                sync.Context.Source.PrimaryControls.Add(sync.PrimaryBox);
                this.PageHost.settings.Add(sync.PrimaryBox.GetSetting());
                sync.StatusLabel = new Label();
                sync.StatusLabel.Text = StringLookup.GetString(-766299464);
                sync.StatusLabel.ForeColor = Color.Red;
                sync.StatusLabel.TextAlign = ContentAlignment.MiddleLeft;
                // One row in the slot's group, with the key selector as the main control and the
                // status combo and primary input placed beside it. The returned row is kept in
                // ControlList at the same index as the slot.
                SettingGUIOneLineControl item = sync.Context.Source.Builder.CreateOneLineControl(sync.key, StringLookup.GetString(-766299319), string.Empty, group, new Control[]
                {
                    sync.Status,
                    sync.PrimaryBox
                });
                sync.Context.Source.Builder.SetDescriptionControl(sync.key, sync.StatusLabel);
                sync.Context.Source.ControlList.Add(item);
                sync.IndexSource = null;
                // Only slot 0 gets an index source selector. The other slots leave IndexSource
                // null, and that null is still added to SecondaryControls to keep the list
                // positions aligned.
                if (sync.Context.Count == 0)
                {
                    sync.IndexSource = new ChannelSelector(this.Form.RealtimeData);
                    sync.IndexSource.SelectionMode = this.Channel2;
                    sync.IndexSource.Bind(this.Form.SettingsHandler[string.Concat(new object[] { StringLookup.GetString(-766350417), this.Channel.ToString(), StringLookup.GetString(-766299510), sync.Channel, StringLookup.GetString(-766299304) }), this.Channel2]);
                    this.PageHost.settings.Add(sync.IndexSource.GetSetting());
                }
                sync.Context.Source.SecondaryControls.Add(sync.IndexSource);
                sync.SecondaryBox = null;
                // Slots 0, 1 and 2 get a secondary input on its own row in group group + 10000.
                // For example, slot 1 uses group 2, so its row goes in group 10002. That row is
                // not added to ControlList.
                if (3 > sync.Context.Count)
                {
                    sync.SecondaryBox = new EcuSettingInput();
                    sync.SecondaryBox.Bind(this.Form.SettingsHandler[string.Concat(new object[] { StringLookup.GetString(-766350417), this.Channel.ToString(), StringLookup.GetString(-766299510), sync.Channel, StringLookup.GetString(-766299283) }), this.Channel2]);
                    sync.Context.Source.Builder.CreateOneLineControl(sync.SecondaryBox, StringLookup.GetString(-766299265), string.Empty, group + 10000, new Control[0]);
                }
                // One delegate instance is used for both subscriptions and the first direct call.
                // LastState is reset to false before that call.
                EventHandler syncHandler = new EventHandler(sync.SyncLinkedValues);
                sync.LastState = false;
                // RefreshStatus runs on every realtime update. SyncLinkedValues runs when item
                // availability changes and when the key selector's setting changes.
                this.Form.RealtimeData.UpdateEvent += new EventHandler(sync.RefreshStatus);
                this.Form.RealtimeData.ItemAvailabilityUpdateEvent += syncHandler;
                this.Form.SettingsHandler[string.Concat(new object[] { StringLookup.GetString(-766350417), this.Channel.ToString(), StringLookup.GetString(-766299510), sync.Channel, StringLookup.GetString(-766299515) }), this.Channel2].SettingChanged += syncHandler;
                // The direct call brings the slot's linked values in line with the current data
                // without waiting for an event.
                syncHandler(this.Form, EventArgs.Empty);
                context.Count = context.Count + 1;
            }
            // Configures the rows of the first three slots. It passes the same channel texts as
            // cases 0, 1 and 2 together with their group numbers 1, 2 and 3.
            this.Form.ConfigureRow(handler.Builder, this.Channel, StringLookup.GetString(-766018744), 1);
            this.Form.ConfigureRow(handler.Builder, this.Channel, StringLookup.GetString(-766018752), 2);
            this.Form.ConfigureRow(handler.Builder, this.Channel, StringLookup.GetString(-766088676), 3);
            handler.Builder.AddGroup(StringLookup.GetString(-766299392), false, false);
            // The items carry the values 0 to 6, 10, 21 to 24 and 31 to 35, so the values are not
            // contiguous. A new option is a new AddItem call placed where it should appear in the
            // list.
            handler.CountSelector = new SettingComboBox2();
            handler.CountSelector.AddItem(StringLookup.GetString(-766018744), 0, (ParameterSlot)null);
            handler.CountSelector.AddItem(StringLookup.GetString(-766299349), 1, (ParameterSlot)null);
            handler.CountSelector.AddItem(StringLookup.GetString(-766299336), 2, (ParameterSlot)null);
            handler.CountSelector.AddItem(StringLookup.GetString(-766299338), 3, (ParameterSlot)null);
            handler.CountSelector.AddItem(StringLookup.GetString(-766299176), 4, (ParameterSlot)null);
            handler.CountSelector.AddItem(StringLookup.GetString(-766299156), 5, (ParameterSlot)null);
            handler.CountSelector.AddItem(StringLookup.GetString(-766299151), 6, (ParameterSlot)null);
            handler.CountSelector.AddItem(StringLookup.GetString(-766299258), 10, (ParameterSlot)null);
            handler.CountSelector.AddItem(StringLookup.GetString(-766299217), 21, (ParameterSlot)null);
            handler.CountSelector.AddItem(StringLookup.GetString(-766299210), 22, (ParameterSlot)null);
            handler.CountSelector.AddItem(StringLookup.GetString(-766299056), 23, (ParameterSlot)null);
            handler.CountSelector.AddItem(StringLookup.GetString(-766299013), 24, (ParameterSlot)null);
            handler.CountSelector.AddItem(StringLookup.GetString(-766299131), 31, (ParameterSlot)null);
            handler.CountSelector.AddItem(StringLookup.GetString(-766299103), 32, (ParameterSlot)null);
            handler.CountSelector.AddItem(StringLookup.GetString(-766298943), 33, (ParameterSlot)null);
            handler.CountSelector.AddItem(StringLookup.GetString(-766298910), 34, (ParameterSlot)null);
            handler.CountSelector.AddItem(StringLookup.GetString(-766299006), 35, (ParameterSlot)null);
            handler.CountSelector.BindSetting(this.Form.SettingsHandler[string.Concat(StringLookup.GetString(-766350417), this.Channel.ToString(), StringLookup.GetString(-766298827)), this.Channel2]);
            handler.Builder.AddOneLineControl(handler.CountSelector, StringLookup.GetString(-766298683), string.Empty, new Control[0]);
            // Both inputs are given the same third text argument.
            EcuSettingInput firstInput = new EcuSettingInput();
            firstInput.Bind(this.Form.SettingsHandler[string.Concat(StringLookup.GetString(-766350417), this.Channel.ToString(), StringLookup.GetString(-766298738)), this.Channel2]);
            handler.Builder.AddOneLineControl(firstInput, StringLookup.GetString(-766298722), StringLookup.GetString(-765987528), new Control[0]);
            EcuSettingInput secondInput = new EcuSettingInput();
            secondInput.Bind(this.Form.SettingsHandler[string.Concat(StringLookup.GetString(-766350417), this.Channel.ToString(), StringLookup.GetString(-766298718)), this.Channel2]);
            handler.Builder.AddOneLineControl(secondInput, StringLookup.GetString(-766298701), StringLookup.GetString(-765987528), new Control[0]);
            // Mode options carry the values 0, 1, 101 and 102.
            SettingComboBox2 modeBox = new SettingComboBox2();
            modeBox.AddItem(StringLookup.GetString(-765986108), 0, (ParameterSlot)null);
            modeBox.AddItem(StringLookup.GetString(-766298536), 1, (ParameterSlot)null);
            modeBox.AddItem(StringLookup.GetString(-766298537), 101, (ParameterSlot)null);
            modeBox.AddItem(StringLookup.GetString(-766298616), 102, (ParameterSlot)null);
            modeBox.BindSetting(this.Form.SettingsHandler[string.Concat(StringLookup.GetString(-766350417), this.Channel.ToString(), StringLookup.GetString(-766298578)), this.Channel2]);
            handler.Builder.AddOneLineControl(modeBox, StringLookup.GetString(-766298573), string.Empty, new Control[0]);
            SettingComboBox2 typeBox = new SettingComboBox2();
            typeBox.AddItem(StringLookup.GetString(-766013126), 0, (ParameterSlot)null);
            typeBox.AddItem(StringLookup.GetString(-766298432), 1, (ParameterSlot)null);
            typeBox.AddItem(StringLookup.GetString(-766298396), 2, (ParameterSlot)null);
            typeBox.AddItem(StringLookup.GetString(-766298472), 3, (ParameterSlot)null);
            typeBox.AddItem(StringLookup.GetString(-766298434), 4, (ParameterSlot)null);
            typeBox.BindSetting(this.Form.SettingsHandler[string.Concat(StringLookup.GetString(-766350417), this.Channel.ToString(), StringLookup.GetString(-766298284)), this.Channel2]);
            handler.Builder.AddOneLineControl(typeBox, StringLookup.GetString(-766298248), string.Empty, new Control[0]);
            // This extra group is added only for channels 7 and above.
            if (this.Channel > 6)
            {
                handler.Builder.AddGroup(StringLookup.GetString(-766298357), false, false);
                SettingComboBox2 extraChoice = new SettingComboBox2();
                this.Form.FillChoices(extraChoice);
                extraChoice.BindSetting(this.Form.SettingsHandler[string.Concat(StringLookup.GetString(-766350417), this.Channel.ToString(), StringLookup.GetString(-766298350)), this.Channel2]);
                handler.Builder.AddOneLineControl(extraChoice, StringLookup.GetString(-766298333), string.Empty, new Control[0]);
            }
            handler.Builder.AddGroup(StringLookup.GetString(-766298168), false, false);
            SettingComboBox2 lastChoice = new SettingComboBox2();
            this.Form.FillChoices(lastChoice);
            lastChoice.BindSetting(this.Form.SettingsHandler[string.Concat(StringLookup.GetString(-766350417), this.Channel.ToString(), StringLookup.GetString(-766298134)), this.Channel2]);
            handler.Builder.AddOneLineControl(lastChoice, StringLookup.GetString(-766298333), string.Empty, new Control[0]);
            // RefreshItems re-runs when the count setting loads, when the count selector commits a
            // selection, and when any of the five slot status selectors loads or commits. It also
            // runs when loading completes, and it is called once directly so the first display
            // matches the loaded values.
            EventHandler refresh = new EventHandler(handler.RefreshItems);
            this.Form.SettingsHandler[string.Concat(StringLookup.GetString(-766350417), this.Channel.ToString(), StringLookup.GetString(-766298827)), this.Channel2].SettingLoaded += refresh;
            handler.CountSelector.AddSelectionCommitted(refresh);
            foreach (SettingComboBox2 selector in handler.Selectors)
            {
                selector.GetSetting().SettingLoaded += refresh;
                selector.AddSelectionCommitted(refresh);
            }
            this.Form.SettingsHandler.LoadingCompleted += refresh;
            refresh(this.Form, EventArgs.Empty);
        }
    }

    /// <summary>
    /// Holds what one item's detail page needs and builds that page: a source selector, a page
    /// selector and a status selector, a name box when ItemCode is not zero, an active selector and
    /// up to two optional rows. The visible rows are then kept in step by a HardwareOutputsUpdater.
    /// </summary>
    private sealed class ItemDetailPanelBuilder
    {
        public DataPanel PageHost;
        public SettingsForm2 Owner;
        public string ItemName;
        /// <summary>
        /// Zero means the item has no code, and BuildDetailPage then leaves out the name box.
        /// </summary>
        public int ItemCode;
        /// <summary>
        /// Used as is in the setting keys, and minus one when passed to AddFilteredPageEntries.
        /// </summary>
        public int ChannelIndex;
        public SettingsForm2.PageKind Placement;
        /// <summary>
        /// When true, BuildDetailPage adds an extra row bound to a key formed from ItemCode.
        /// </summary>
        public bool HasSecondaryRow;
        /// <summary>
        /// When true, BuildDetailPage adds another row, in group 777.
        /// </summary>
        public bool HasTertiaryRow;
        /// <summary>
        /// Renames the page with the label that BuildSettingLabel forms from the item's name, code
        /// and ChannelIndex.
        /// </summary>
        internal void SendItemValue(object e, EventArgs p)
        {
            this.PageHost.Rename(this.Owner.BuildSettingLabel(this.ItemName, this.ItemCode, this.ChannelIndex));
        }
        /// <summary>
        /// Creates the controls in groups 1, 12000, 11000 and 777 and binds them to keys formed
        /// from ChannelIndex or ItemCode. It then subscribes the updater's OnLoaded handler and
        /// calls it once.
        /// </summary>
        internal void BuildDetailPage(object e, EventArgs p)
        {
            SettingsForm2.HardwareOutputsUpdater updater = new SettingsForm2.HardwareOutputsUpdater();
            updater.Context = this;
            updater.Outputs = new SettingsLayout(this.PageHost);
            updater.Outputs.AddGroup(this.ItemName + StringLookup.GetString(-766248522), false, false);
            SettingComboBox2 sourceBox = new SettingComboBox2();
            // The entries are filtered by Placement and a channel index that is one less than
            // ChannelIndex, while the key on the next line uses ChannelIndex unchanged.
            this.Owner.AddFilteredPageEntries(sourceBox, this.Placement, this.ChannelIndex - 1);
            sourceBox.BindSetting(this.Owner.SettingsHandler[StringLookup.GetString(-766248378) + this.ChannelIndex.ToString()]);
            updater.Outputs.CreateOneLineControl(sourceBox, StringLookup.GetString(-766301285), string.Empty, 1, new Control[0]);
            this.Owner.AddControlButton(sourceBox, this.PageHost, updater.Outputs, 1);
            SettingComboBox2 pageBox = new SettingComboBox2();
            this.Owner.AddPageEntries(pageBox, SettingsForm2.PageKind.Outputs);
            pageBox.BindSetting(this.Owner.SettingsHandler[StringLookup.GetString(-766248343) + this.ChannelIndex.ToString()]);
            updater.Outputs.CreateOneLineControl(pageBox, StringLookup.GetString(-766248323), string.Empty, 12000, new Control[0]);
            this.Owner.AddControlButton(pageBox, this.PageHost, updater.Outputs, 12000);
            SettingComboBox2 statusBox = new SettingComboBox2();
            SettingsForm2.WriteStatusLines(statusBox, true);
            statusBox.BindSetting(this.Owner.SettingsHandler[StringLookup.GetString(-766248434) + this.ChannelIndex.ToString()]);
            updater.Outputs.CreateOneLineControl(statusBox, StringLookup.GetString(-766248430), string.Empty, 11000, new Control[0]);
            // Only items with a non-zero code get a name box, because the key is formed from
            // ItemCode.
            if (this.ItemCode != 0)
            {
                SettingTextBox nameBox = new SettingTextBox();
                nameBox.BindSetting(this.Owner.SettingsHandler[StringLookup.GetString(-766301262) + this.ItemCode.ToString() + StringLookup.GetString(-766000347)]);
                updater.Outputs.CreateOneLineControl(nameBox, StringLookup.GetString(-766071907), string.Empty, 1, new Control[0]);
            }
            SettingComboBox2 activeBox = new SettingComboBox2();
            activeBox.AddItem(StringLookup.GetString(-766248402), 0, (ParameterSlot)null);
            activeBox.AddItem(StringLookup.GetString(-766248242), 1, (ParameterSlot)null);
            activeBox.BindSetting(this.Owner.SettingsHandler[StringLookup.GetString(-766248210) + this.ChannelIndex.ToString()]);
            updater.Outputs.CreateOneLineControl(activeBox, StringLookup.GetString(-766248206), string.Empty, 1, new Control[0]);
            if (this.HasSecondaryRow)
            {
                SettingComboBox2 secondaryBox = new SettingComboBox2();
                secondaryBox.AddItem(StringLookup.GetString(-766248315), 0, (ParameterSlot)null);
                secondaryBox.AddItem(StringLookup.GetString(-766248274), 1, (ParameterSlot)null);
                secondaryBox.BindSetting(this.Owner.SettingsHandler[StringLookup.GetString(-766301262) + this.ItemCode.ToString() + StringLookup.GetString(-766248266)]);
                updater.Outputs.CreateOneLineControl(secondaryBox, StringLookup.GetString(-766248124), string.Empty, 1, new Control[0]);
            }
            if (this.HasTertiaryRow)
            {
                SettingComboBox2 tertiaryBox = new SettingComboBox2();
                tertiaryBox.AddItem(StringLookup.GetString(-766248086), 0, (ParameterSlot)null);
                tertiaryBox.AddItem(StringLookup.GetString(-766248066), 1, (ParameterSlot)null);
                tertiaryBox.BindSetting(this.Owner.SettingsHandler[StringLookup.GetString(-766301262) + this.ItemCode.ToString() + StringLookup.GetString(-766248179)]);
                updater.Outputs.CreateOneLineControl(tertiaryBox, StringLookup.GetString(-766248163), string.Empty, 777, new Control[0]);
            }
            // OnLoaded re-runs when the source setting or the status setting changes, when the
            // settings version updates, and when loading completes. The direct call sets the
            // initial state.
            EventHandler loaded = new EventHandler(updater.OnLoaded);
            this.Owner.SettingsHandler[StringLookup.GetString(-766248378) + this.ChannelIndex.ToString()].SettingChanged += loaded;
            this.Owner.SettingsHandler[StringLookup.GetString(-766248434) + this.ChannelIndex.ToString()].SettingChanged += loaded;
            this.Owner.SettingsHandler.VersionUpdated += loaded;
            this.Owner.SettingsHandler.LoadingCompleted += loaded;
            loaded(this.Owner, EventArgs.Empty);
        }
    }

    /// <summary>
    /// Queues one command with CommandValue for the channel of the parent's source.
    /// </summary>
    private sealed class CommandSender
    {
        public ushort CommandValue;
        public SettingsForm2.DeviceLink Parent;
        internal void SendCommand(object e, EventArgs p)
        {
            // Uses the fixed values 11001 and 2000 together with a null final argument.
            this.Parent.Source.Form.QueueCommandWithMask(this.Parent.Source.Channel, 11001, this.CommandValue, 2000, null);
        }
    }

    /// <summary>
    /// Keeps two toggle combos and the layout they control, so SyncLimitFlags can show a group for
    /// each toggle that is set.
    /// </summary>
    private sealed class EcuPageContext
    {
        public SettingsLayout PanelBuilder;
        public SettingComboBox2 ToggleA;
        public SettingComboBox2 ToggleB;
        public SettingsForm2.ChangeSource Source;
        /// <summary>
        /// Skips the work while settings are loading. Otherwise it hides groups 101 and 102 first,
        /// so a toggle that was cleared also hides its group. ToggleA then shows group 102 and
        /// ToggleB shows group 101. For example, with ToggleA at 1 and ToggleB at 0, only group 102
        /// is visible.
        /// </summary>
        internal void SyncLimitFlags(object e, EventArgs p)
        {
            if (this.Source.Owner.SettingsHandler.IsLoading)
            {
                return;
            }
            this.PanelBuilder.HideGroup(101);
            this.PanelBuilder.HideGroup(102);
            if (this.ToggleA.GetSetting().ValueIntNoScaleNativeUnit != 0)
            {
                this.PanelBuilder.ShowGroup(102);
            }
            if (this.ToggleB.GetSetting().ValueIntNoScaleNativeUnit != 0)
            {
                this.PanelBuilder.ShowGroup(101);
            }
            this.PanelBuilder.Relayout();
        }
    }

    /// <summary>
    /// Keeps the tree node click that opened a context menu, so the menu handlers can act on that
    /// node and its subtree later.
    /// </summary>
    private sealed class ShortcutHost
    {
        public TreeNodeMouseClickEventArgs ClickArgs;
        public SettingsForm2 Owner;
        /// <summary>
        /// Sets the item flag to true on the panel of each node that GetAllNodes returns for the
        /// clicked node, skipping nodes that have no panel. It then updates the whole form.
        /// </summary>
        internal void CheckNodeTree(object e, EventArgs p)
        {
            foreach (TreeNode treeNode in AppUtilities.GetAllNodes(this.ClickArgs.Node))
            {
                DataPanel panel = this.Owner.FindItemByNode(treeNode);
                if (panel != null)
                {
                    this.Owner.SetItemFlag(panel, true);
                }
            }
            this.Owner.UpdateAll();
            // Selecting the first root node and then the clicked node makes the selection actually
            // change, because assigning the node that is already selected does not raise the
            // TreeView selection events.
            this.ClickArgs.Node.TreeView.SelectedNode = this.ClickArgs.Node.TreeView.Nodes[0];
            this.ClickArgs.Node.TreeView.SelectedNode = this.ClickArgs.Node;
        }
        internal void UncheckNodeTree(object e, EventArgs p)
        {
            // The flags are cleared only when SendSettingsFlag returns true. Otherwise nothing
            // changes and the selection is left alone.
            if (SettingsForm2.SendSettingsFlag(this.Owner.SettingsHandler, true))
            {
                foreach (TreeNode treeNode in AppUtilities.GetAllNodes(this.ClickArgs.Node))
                {
                    DataPanel panel = this.Owner.FindItemByNode(treeNode);
                    if (panel != null)
                    {
                        this.Owner.SetItemFlag(panel, false);
                    }
                }
                this.Owner.UpdateAll();
                this.ClickArgs.Node.TreeView.SelectedNode = this.ClickArgs.Node.TreeView.Nodes[0];
                this.ClickArgs.Node.TreeView.SelectedNode = this.ClickArgs.Node;
            }
        }
        /// <summary>
        /// BeginInvoke posts OpenTaggedItem to the form's UI thread queue, so it runs after the
        /// current event handler has returned.
        /// </summary>
        internal void InvokeAsync(object e, EventArgs p)
        {
            this.Owner.BeginInvoke(new Action(OpenTaggedItem));
        }
        internal void OpenTaggedItem()
        {
            // Reports the node's tag only when the node exists and its tag is a string. Any other
            // tag is ignored.
            if (this.ClickArgs.Node != null && this.ClickArgs.Node.Tag != null && this.ClickArgs.Node.Tag is string)
            {
                this.Owner.ReportStatus(this.ClickArgs.Node.Tag as string);
            }
        }
    }

    /// <summary>
    /// Fills a page with one settings table and makes that table the page's owner control.
    /// </summary>
    private sealed class SettingsExporter
    {
        public DataPanel PageHost;
        public SettingsForm2 Owner;
        internal void ExportSettings(object e, EventArgs p)
        {
            SettingsLayout layout = new SettingsLayout(this.PageHost);
            layout.AddGroup(StringLookup.GetString(-766402838), false, false);
            SettingsDisplayControl item = this.Owner.CreateSettingBinding(StringLookup.GetString(-766101836), layout);
            layout.AddTableControl(item, StringLookup.GetString(-766402855), StringLookup.GetString(-765993970), StringLookup.GetString(-766088011), StringLookup.GetString(-766310330));
            // The table must be set as the page's owner control before Relayout sizes the layout.
            this.PageHost.SetOwnerControl(item);
            layout.Relayout();
        }
    }

    /// <summary>
    /// Copies the name settings of channels 7 to 16 into ten realtime items that belong to the PDM
    /// prefix of Channel.
    /// </summary>
    private sealed class AvailabilityRefresher
    {
        public SettingsForm2 Owner;
        public ControllerId Channel;
        internal void RefreshAvailability(object e, EventArgs p)
        {
            if (this.Owner.SettingsHandler.IsLoading)
            {
                return;
            }
            // The realtime item number runs from 1 to 10, and the settings channel is six higher.
            // For example, item 1 takes the name of channel 7 and item 10 the name of channel 16.
            for (int num = 1; num <= 10; num++)
            {
                int num2 = num + 6;
                this.Owner.RealtimeData[this.Owner.GetPdmPrefix(this.Channel) + StringLookup.GetString(-766348196) + num.ToString() + StringLookup.GetString(-766197880)].uts(this.Owner.SettingsHandler[StringLookup.GetString(-766350417) + num2.ToString() + StringLookup.GetString(-766299592), this.Channel].ValueString);
            }
            // Queued once after all ten writes, so a single availability notice covers the whole
            // batch.
            this.Owner.RealtimeData.QueSendItemAvailabilityUpdateEvent();
        }
    }

    private sealed class FormClosedState
    {
        public LogPlotForm Target;
        /// <summary>
        /// Two log plot forms match when their session ids are equal, which suits predicate lookups
        /// such as List.Find or RemoveAll.
        /// </summary>
        internal bool MatchesTarget(LogPlotForm e)
        {
            return e.GetSessionId() == this.Target.GetSessionId();
        }
    }

    private sealed class DiagnosticsContext
    {
        public SettingTextBox HeaderLabel;
        public SettingsLayout PanelBuilder;
        public SettingsForm2.DiagnosticsPageLoader Source;
        /// <summary>
        /// Writes the text that NameGuard.rpd returns into the header box.
        /// </summary>
        internal void SetHeaderFromResource(object e, EventArgs p)
        {
            string str = NameGuard.rpd(12, false);
            this.HeaderLabel.SetValueText(str);
        }
        /// <summary>
        /// Skips the work while settings are loading. Otherwise group 11 is visible only when the
        /// handler reports isGEN2, and group 12 only when IsGlobalFlagSet returns true.
        /// </summary>
        internal void UpdateGeneration(object e, EventArgs p)
        {
            if (this.Source.Owner.SettingsHandler.IsLoading)
            {
                return;
            }
            this.PanelBuilder.SetGroupVisible(11, this.Source.Owner.SettingsHandler.isGEN2);
            this.PanelBuilder.SetGroupVisible(12, SettingsForm2.IsGlobalFlagSet());
            this.PanelBuilder.Relayout();
        }
    }

    private sealed class DisplayPageState
    {
        public DataPanel PageHost;
        public SettingsForm2 Owner;
        /// <summary>
        /// Builds a page with a two-option selector with values 0 and 1, and a settings panel wired
        /// to two settings, the realtime data and the theme. ApplyScaleUnit then re-applies the
        /// selector's choice.
        /// </summary>
        internal void BuildToolPanel(object e, EventArgs p)
        {
            SettingsForm2.ScaleUnitHandler handler = new SettingsForm2.ScaleUnitHandler();
            handler.Context = this;
            handler.Layout = new SettingsLayout(this.PageHost);
            handler.Layout.AddGroup(StringLookup.GetString(-766304852), false, false);
            handler.Selector = new SettingComboBox2();
            handler.Selector.AddItem(StringLookup.GetString(-766160180), 0, (ParameterSlot)null);
            handler.Selector.AddItem(StringLookup.GetString(-766299448), 1, (ParameterSlot)null);
            handler.Selector.BindSetting(this.Owner.SettingsHandler[StringLookup.GetString(-766304847)]);
            handler.Layout.AddOneLineControl(handler.Selector, StringLookup.GetString(-766304697), string.Empty, new Control[0]);
            EcuSettingPanel panel = new EcuSettingPanel();
            panel.SetSecondarySetting(this.Owner.SettingsHandler[StringLookup.GetString(-766304658)]);
            panel.SetPrimarySetting(this.Owner.SettingsHandler[StringLookup.GetString(-766304652)]);
            // The panel's value index comes from the current realtime value at the time the page
            // is built. It is not read again here.
            panel.SetValueIndex(this.Owner.RealtimeData[StringLookup.GetString(-766198114)].uui());
            panel.realtimeHandler = this.Owner.RealtimeData;
            panel.SetDisplayOptions(handler.Layout);
            panel.settingsHandler = this.Owner.SettingsHandler;
            panel.connectionInfo = this.Owner.DefaultTheme;
            handler.Layout.AddTableControl(panel, StringLookup.GetString(-766304742), StringLookup.GetString(-766305375), StringLookup.GetString(-766304721), 1);
            // ApplyScaleUnit runs when the selector's setting loads, when a selection is committed
            // and when loading completes. It is also called once directly for the first display.
            EventHandler apply = new EventHandler(handler.ApplyScaleUnit);
            this.Owner.SettingsHandler[StringLookup.GetString(-766304847)].SettingLoaded += apply;
            handler.Selector.AddSelectionCommitted(apply);
            this.Owner.SettingsHandler.LoadingCompleted += apply;
            apply(this.Owner, EventArgs.Empty);
        }
    }

    /// <summary>
    /// Works like EcuPageContext, except that ToggleA controls group 100 and ToggleB controls group
    /// 200.
    /// </summary>
    private sealed class EditorContext
    {
        public SettingsLayout PanelBuilder;
        public SettingComboBox2 ToggleA;
        public SettingComboBox2 ToggleB;
        public SettingsForm2.PdmSecondaryFlagContext Source;
        /// <summary>
        /// Hides both groups and then shows each one whose toggle value is not zero. For example,
        /// with both toggles set, both groups 100 and 200 are visible after Relayout.
        /// </summary>
        internal void SyncLimitPair(object e, EventArgs p)
        {
            if (this.Source.Owner.SettingsHandler.IsLoading)
            {
                return;
            }
            this.PanelBuilder.HideGroup(100);
            this.PanelBuilder.HideGroup(200);
            if (this.ToggleA.GetSetting().ValueIntNoScaleNativeUnit != 0)
            {
                this.PanelBuilder.ShowGroup(100);
            }
            if (this.ToggleB.GetSetting().ValueIntNoScaleNativeUnit != 0)
            {
                this.PanelBuilder.ShowGroup(200);
            }
            this.PanelBuilder.Relayout();
        }
    }

    /// <summary>
    /// Builds a page with a three-option row selector with values 0, 1 and 2, and seven inputs in
    /// group 10. The context's OnLoaded handler then refreshes the page.
    /// </summary>
    private sealed class DisplayPanelBuilder2
    {
        public DataPanel PageHost;
        public SettingsForm2 Owner;
        internal void BuildDisplayPanel(object e, EventArgs p)
        {
            SettingsForm2.DisplayContext context = new SettingsForm2.DisplayContext();
            context.Loader = this;
            context.MaskGroup = new SettingsLayout(this.PageHost);
            context.MaskGroup.AddGroup(StringLookup.GetString(-766405484), false, false);
            context.RowSelector = new SettingComboBox2();
            context.RowSelector.AddItem(StringLookup.GetString(-766160180), 0, (ParameterSlot)null);
            context.RowSelector.AddItem(StringLookup.GetString(-766405455), 1, (ParameterSlot)null);
            context.RowSelector.AddItem(StringLookup.GetString(-766405289), 2, (ParameterSlot)null);
            context.RowSelector.BindSetting(this.Owner.SettingsHandler[StringLookup.GetString(-766383587)]);
            context.MaskGroup.AddOneLineControl(context.RowSelector, StringLookup.GetString(-766405263), string.Empty, new Control[0]);
            context.MaskGroup.AddGroup(StringLookup.GetString(-766314661), false, false);
            EcuSettingInput input1 = new EcuSettingInput();
            input1.Bind(this.Owner.SettingsHandler[StringLookup.GetString(-766405358)]);
            // All seven inputs go into group 10, so showing or hiding that group affects all of
            // them together.
            context.MaskGroup.CreateOneLineControl(input1, StringLookup.GetString(-766278154), StringLookup.GetString(-766088011), 10, new Control[0]);
            EcuSettingInput input2 = new EcuSettingInput();
            input2.Bind(this.Owner.SettingsHandler[StringLookup.GetString(-766405314)]);
            context.MaskGroup.CreateOneLineControl(input2, StringLookup.GetString(-766408051), StringLookup.GetString(-766119773), 10, new Control[0]);
            context.MaskGroup.AddGroup(StringLookup.GetString(-766405156), false, false);
            EcuSettingInput input3 = new EcuSettingInput();
            input3.Bind(this.Owner.SettingsHandler[StringLookup.GetString(-766405148)]);
            context.MaskGroup.CreateOneLineControl(input3, StringLookup.GetString(-766271910), StringLookup.GetString(-765993970), 10, new Control[0]);
            EcuSettingInput input4 = new EcuSettingInput();
            input4.Bind(this.Owner.SettingsHandler[StringLookup.GetString(-766405245)]);
            context.MaskGroup.CreateOneLineControl(input4, StringLookup.GetString(-766405201), StringLookup.GetString(-766000775), 10, new Control[0]);
            EcuSettingInput input5 = new EcuSettingInput();
            input5.Bind(this.Owner.SettingsHandler[StringLookup.GetString(-766405194)]);
            context.MaskGroup.CreateOneLineControl(input5, StringLookup.GetString(-766405014), StringLookup.GetString(-766000775), 10, new Control[0]);
            EcuSettingInput input6 = new EcuSettingInput();
            input6.Bind(this.Owner.SettingsHandler[StringLookup.GetString(-766404997)]);
            context.MaskGroup.CreateOneLineControl(input6, StringLookup.GetString(-766405094), StringLookup.GetString(-766405085), 10, new Control[0]);
            EcuSettingInput input7 = new EcuSettingInput();
            input7.Bind(this.Owner.SettingsHandler[StringLookup.GetString(-766404926)]);
            context.MaskGroup.CreateOneLineControl(input7, StringLookup.GetString(-766404895), StringLookup.GetString(-766404982), 10, new Control[0]);
            // OnLoaded runs when a row selection is committed, when the selector's setting loads
            // and when loading completes. It is also called once so the page starts out
            // consistent.
            EventHandler loaded = new EventHandler(context.OnLoaded);
            context.RowSelector.AddSelectionCommitted(loaded);
            context.RowSelector.GetSetting().SettingLoaded += loaded;
            this.Owner.SettingsHandler.LoadingCompleted += loaded;
            loaded(this.Owner, EventArgs.Empty);
        }
    }

    private sealed partial class FormLoadContext2
    {
        public DataPanel Model;
        public SettingsForm2 Owner;
    }
}
