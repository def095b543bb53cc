/*
 * Nested helper classes for SettingsForm2 keep the state that its event handlers need. They build
 * settings pages, show or hide layout groups from selector values, copy realtime values into
 * settings or labels, send controller commands, and search a tree view. Most of them reach the
 * same owner form and use its SettingsHandler and RealtimeData. Several handlers return early
 * while SettingsHandler.IsLoading is true, so they only act on changes made after loading. Their
 * public fields must be set before a handler is subscribed. The page builders attach one shared
 * refresh delegate to several events and then call it once so the first view matches the current
 * settings.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using FenleLin.ECUCom;

public sealed partial class SettingsForm2 : Form
{
    private sealed partial class ExtraPageBuilder
    {
        /// <summary>
        /// Copies two realtime values, each read through usx(), into two settings as doubles.
        /// SendLoadedEvent is called on each setting right after it is written, so SettingLoaded
        /// subscribers only see the new value. Each setting is looked up again by the same key for
        /// that call.
        /// </summary>
        internal void SyncFirstSetting(object e, EventArgs p)
        {
            ECUSetting setting = this.Owner.SettingsHandler[StringLookup.GetString(-766008147)];
            setting.ValueDouble = this.Owner.RealtimeData[StringLookup.GetString(-766008315)].usx();
            this.Owner.SettingsHandler[StringLookup.GetString(-766008147)].SendLoadedEvent();
            this.Owner.SettingsHandler[StringLookup.GetString(-766007954)].ValueDouble = this.Owner.RealtimeData[StringLookup.GetString(-766008285)].usx();
            this.Owner.SettingsHandler[StringLookup.GetString(-766007954)].SendLoadedEvent();
        }

        /// <summary>
        /// Works like SyncFirstSetting but uses a different set of two realtime items and two
        /// settings. The order is the same: write one setting, raise its loaded event, then the
        /// next.
        /// </summary>
        internal void SyncSecondSetting(object e, EventArgs p)
        {
            ECUSetting setting = this.Owner.SettingsHandler[StringLookup.GetString(-766007698)];
            setting.ValueDouble = this.Owner.RealtimeData[StringLookup.GetString(-766007837)].usx();
            this.Owner.SettingsHandler[StringLookup.GetString(-766007698)].SendLoadedEvent();
            this.Owner.SettingsHandler[StringLookup.GetString(-766007773)].ValueDouble = this.Owner.RealtimeData[StringLookup.GetString(-766007935)].usx();
            this.Owner.SettingsHandler[StringLookup.GetString(-766007773)].SendLoadedEvent();
        }
    }

    /// <summary>
    /// Holds the target panel and the owner form for BuildPage, which fills the panel when it is
    /// raised as an event handler.
    /// </summary>
    private sealed class PageBuilder
    {
        /// <summary>
        /// Panel that BuildPage wraps in a SettingsLayout; every control and group is added to it.
        /// </summary>
        public DataPanel Page;

        /// <summary>
        /// Source of SettingsHandler, RealtimeData, DefaultTheme and the command queue used by the
        /// handlers below.
        /// </summary>
        public SettingsForm2 Owner;

        /// <summary>
        /// Builds the page top to bottom as groups of one-line controls, tables and two
        /// EcuSettingPanel editors, then two action buttons. Each control is bound to the setting
        /// it edits before it is placed. The two switches are kept on the context because
        /// ApplyState, the shared refresh handler, reads them later. That handler is wired to the
        /// switches' loaded and commit events, to one more setting's SettingChanged and to
        /// LoadingCompleted. It is then called once directly so the page starts in the state that
        /// matches the current values.
        /// </summary>
        internal void BuildPage(object e, EventArgs p)
        {
            // The context owns the layout and the two switches for as long as the handlers stay
            // subscribed, so it outlives this method.
            PageContext context = new PageContext();
            context.Owner = this;
            context.Builder = new SettingsLayout(this.Page);
            context.Builder.AddGroup(StringLookup.GetString(-766428501), false, false);
            context.PrimarySwitch = new SettingComboBox2();
            context.PrimarySwitch.AddItem(StringLookup.GetString(-766301270), 0, (ParameterSlot)null);
            context.PrimarySwitch.AddItem(StringLookup.GetString(-766300574), 1, (ParameterSlot)null);
            context.PrimarySwitch.AddItem(StringLookup.GetString(-766300545), 2, (ParameterSlot)null);
            context.PrimarySwitch.BindSetting(this.Owner.SettingsHandler[StringLookup.GetString(-766280479)]);
            context.Builder.AddOneLineControl(context.PrimarySwitch, StringLookup.GetString(-766428342), string.Empty, Array.Empty<Control>());
            SettingComboBox2 modeCombo = new SettingComboBox2();
            modeCombo.AddItem(StringLookup.GetString(-766428336), 0, (ParameterSlot)null);
            modeCombo.AddItem(StringLookup.GetString(-766428399), 1, (ParameterSlot)null);
            modeCombo.AddItem(StringLookup.GetString(-766428215), 2, (ParameterSlot)null);
            modeCombo.BindSetting(this.Owner.SettingsHandler[StringLookup.GetString(-766280954)]);
            context.Builder.CreateOneLineControl(modeCombo, StringLookup.GetString(-766428178), string.Empty, 100, Array.Empty<Control>());
            EcuSettingInput firstInput = new EcuSettingInput();
            firstInput.Bind(this.Owner.SettingsHandler[StringLookup.GetString(-766428280)]);
            context.Builder.CreateOneLineControl(firstInput, StringLookup.GetString(-766428272), StringLookup.GetString(-766119699), 100, Array.Empty<Control>());
            EcuSettingInput secondInput = new EcuSettingInput();
            secondInput.Bind(this.Owner.SettingsHandler[StringLookup.GetString(-766428229)]);
            context.Builder.CreateOneLineControl(secondInput, StringLookup.GetString(-766428093), StringLookup.GetString(-766119699), 100, Array.Empty<Control>());
            EcuSettingInput thirdInput = new EcuSettingInput();
            thirdInput.Bind(this.Owner.SettingsHandler[StringLookup.GetString(-766428052)]);
            context.Builder.CreateOneLineControl(thirdInput, StringLookup.GetString(-766428044), StringLookup.GetString(-766119699), 100, Array.Empty<Control>());
            EcuSettingInput fourthInput = new EcuSettingInput();
            fourthInput.Bind(this.Owner.SettingsHandler[StringLookup.GetString(-766428131)]);
            context.Builder.CreateOneLineControl(fourthInput, StringLookup.GetString(-766428103), StringLookup.GetString(-766087857), 100, Array.Empty<Control>());
            context.SecondarySwitch = new SettingComboBox2();
            context.SecondarySwitch.AddItem(StringLookup.GetString(-766427962), 0, (ParameterSlot)null);
            context.SecondarySwitch.AddItem(StringLookup.GetString(-766427905), 1, (ParameterSlot)null);
            context.SecondarySwitch.BindSetting(this.Owner.SettingsHandler[StringLookup.GetString(-766427989)]);
            context.Builder.CreateOneLineControl(context.SecondarySwitch, StringLookup.GetString(-766427825), string.Empty, 100, Array.Empty<Control>());
            context.Builder.AddGroup(StringLookup.GetString(-766427818), false, false);
            SettingsDisplayControl firstTable = this.Owner.CreateSettingBinding(StringLookup.GetString(-766427790), context.Builder);
            context.Builder.AddTableControl(firstTable, StringLookup.GetString(-766427876), StringLookup.GetString(-766000775), StringLookup.GetString(-766098938), StringLookup.GetString(-766098914), 200);
            SettingsDisplayControl secondTable = this.Owner.CreateSettingBinding(StringLookup.GetString(-766427846), context.Builder);
            context.Builder.AddTableControl(secondTable, StringLookup.GetString(-766427708), StringLookup.GetString(-766000775), StringLookup.GetString(-766098938), StringLookup.GetString(-766098914), 200);
            context.Builder.AddGroup(StringLookup.GetString(-766427678), false, false);
            SettingsDisplayControl thirdTable = this.Owner.CreateSettingBinding(StringLookup.GetString(-766427763), context.Builder);
            context.Builder.AddTableControl(thirdTable, StringLookup.GetString(-766427736), StringLookup.GetString(-766427714), StringLookup.GetString(-766098938), StringLookup.GetString(-766098914), 100);
            context.Builder.AddGroup(StringLookup.GetString(-766427570), false, false);
            // Both panels get eight settings, the realtime handler, the layout for display
            // options, the settings handler and the theme. All of this happens before
            // AddTableControl places the panel.
            EcuSettingPanel firstPanel = new EcuSettingPanel();
            firstPanel.SetSecondarySetting(this.Owner.SettingsHandler[StringLookup.GetString(-766427540)]);
            firstPanel.SetThirdSetting(this.Owner.SettingsHandler[StringLookup.GetString(-766427639)]);
            firstPanel.SetPrimarySetting(this.Owner.SettingsHandler[StringLookup.GetString(-766427626)]);
            firstPanel.SetFourthSetting(this.Owner.SettingsHandler[StringLookup.GetString(-766427599)]);
            firstPanel.SetFifthSetting(this.Owner.SettingsHandler[StringLookup.GetString(-766427438)]);
            firstPanel.SetSixthSetting(this.Owner.SettingsHandler[StringLookup.GetString(-766427405)]);
            firstPanel.SetSeventhSetting(this.Owner.SettingsHandler[StringLookup.GetString(-766427504)]);
            firstPanel.SetEighthSetting(this.Owner.SettingsHandler[StringLookup.GetString(-766427459)]);
            firstPanel.realtimeHandler = this.Owner.RealtimeData;
            firstPanel.SetDisplayOptions(context.Builder);
            firstPanel.SetEditorMode(default(ValueTableGrid.DefaultKind));
            firstPanel.settingsHandler = this.Owner.SettingsHandler;
            firstPanel.connectionInfo = this.Owner.DefaultTheme;
            context.Builder.AddTableControl(firstPanel, StringLookup.GetString(-766427309), StringLookup.GetString(-766427386), StringLookup.GetString(-766098938), StringLookup.GetString(-766098914), 100);
            context.Builder.AddGroup(StringLookup.GetString(-766427352), false, false);
            EcuSettingPanel secondPanel = new EcuSettingPanel();
            secondPanel.SetSecondarySetting(this.Owner.SettingsHandler[StringLookup.GetString(-766427338)]);
            secondPanel.SetThirdSetting(this.Owner.SettingsHandler[StringLookup.GetString(-766427180)]);
            secondPanel.SetPrimarySetting(this.Owner.SettingsHandler[StringLookup.GetString(-766427150)]);
            secondPanel.SetFourthSetting(this.Owner.SettingsHandler[StringLookup.GetString(-766427234)]);
            secondPanel.SetFifthSetting(this.Owner.SettingsHandler[StringLookup.GetString(-766427216)]);
            secondPanel.SetSixthSetting(this.Owner.SettingsHandler[StringLookup.GetString(-766443438)]);
            secondPanel.SetSeventhSetting(this.Owner.SettingsHandler[StringLookup.GetString(-766443408)]);
            secondPanel.SetEighthSetting(this.Owner.SettingsHandler[StringLookup.GetString(-766443490)]);
            secondPanel.realtimeHandler = this.Owner.RealtimeData;
            secondPanel.SetDisplayOptions(context.Builder);
            secondPanel.SetEditorMode(default(ValueTableGrid.DefaultKind));
            secondPanel.settingsHandler = this.Owner.SettingsHandler;
            secondPanel.connectionInfo = this.Owner.DefaultTheme;
            context.Builder.AddTableControl(secondPanel, StringLookup.GetString(-766443467), StringLookup.GetString(-766427386), StringLookup.GetString(-766098938), StringLookup.GetString(-766098914), 110);
            context.Builder.AddGroup(StringLookup.GetString(-766443272), false, false);
            AutoSizeButton settingsButton = new AutoSizeButton();
            settingsButton.Visible = true;
            settingsButton.BackColor = Color.Transparent;
            settingsButton.Text = StringLookup.GetString(-766373671);
            settingsButton.Width = 140;
            context.Builder.CreateOneLineControl(settingsButton, string.Empty, string.Empty, 100, Array.Empty<Control>());
            // Click handlers are attached after each button is placed. A click sends the command
            // through OnSettingsClick or OnApplyClick.
            settingsButton.Click += new EventHandler(this.OnSettingsClick);
            AutoSizeButton applyButton = new AutoSizeButton();
            applyButton.Visible = true;
            applyButton.BackColor = Color.Transparent;
            applyButton.Text = StringLookup.GetString(-766443386);
            applyButton.Width = 180;
            context.Builder.CreateOneLineControl(applyButton, string.Empty, string.Empty, 100, Array.Empty<Control>());
            applyButton.Click += new EventHandler(this.OnApplyClick);
            // One delegate instance is shared by every subscription, so each of these events runs
            // the same ApplyState.
            EventHandler value = new EventHandler(context.ApplyState);
            context.PrimarySwitch.GetSetting().SettingLoaded += value;
            context.PrimarySwitch.AddSelectionCommitted(value);
            context.SecondarySwitch.GetSetting().SettingLoaded += value;
            context.SecondarySwitch.AddSelectionCommitted(value);
            this.Owner.SettingsHandler[StringLookup.GetString(-766085610)].SettingChanged += value;
            this.Owner.SettingsHandler.LoadingCompleted += value;
            // Runs the refresh once now, because none of the subscribed events may fire before the
            // user first sees the page.
            value(this.Owner, EventArgs.Empty);
        }

        /// <summary>
        /// Queues command 72 to the main controller, but only while the owner is polling. If
        /// polling is off, the click does nothing.
        /// </summary>
        internal void OnSettingsClick(object e, EventArgs p)
        {
            if (this.Owner.PollingActive)
            {
                this.Owner.QueueCommandWithMask(ECUSetting.ControllerId.MAINECU, 72, 0, 0, default(Action<int>));
            }
        }

        /// <summary>
        /// Refuses to apply when the value from DynamicTable.ecy().ten() is above 1. In that case
        /// it shows an information box and stops without changing anything.
        /// </summary>
        internal void OnApplyClick(object e, EventArgs p)
        {
            if (this.Owner.SettingsHandler[StringLookup.GetString(-766053648)].DynamicTable.ecy().ten() > 1)
            {
                MessageBoxHelper.ShowMessage(StringLookup.GetString(-766443335) + Environment.NewLine + StringLookup.GetString(-766443172), string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Asterisk,
                    string.Empty, string.Empty, string.Empty, null, null, null);
                return;
            }
            // Applies linked table changes with the owner's settings and realtime data. It then
            // queues the same command 72 that OnSettingsClick sends, again only while polling.
            DynamicTableGrid.ApplyLinkedTableChanges(this.Owner.SettingsHandler, this.Owner.RealtimeData, 0);
            if (this.Owner.PollingActive)
            {
                this.Owner.QueueCommandWithMask(ECUSetting.ControllerId.MAINECU, 72, 0, 0, default(Action<int>));
            }
        }
    }

    /// <summary>
    /// Keeps the layout that must be re-laid out when OnLayoutLoaded is raised.
    /// </summary>
    private sealed class ConfigDialogState
    {
        public SettingsLayout Layout;

        internal void OnLayoutLoaded(object e, EventArgs p)
        {
            this.Layout.Relayout();
        }
    }

    /// <summary>
    /// Drives a list of labels from realtime data for one channel page. ResetLabels clears them,
    /// and RefreshLabels fills them with current values.
    /// </summary>
    private sealed class DeviceLink
    {
        /// <summary>
        /// Labels whose Tag, when it is an int, is an item number that RefreshLabels turns into
        /// realtime indexes.
        /// </summary>
        public List<Label> Labels;

        public ChannelPageBuilder2 Source;

        /// <summary>
        /// Sets every label back to one fixed text in white, whatever its Tag holds.
        /// </summary>
        internal void ResetLabels(object e, EventArgs p)
        {
            foreach (Label label in this.Labels)
            {
                label.Text = StringLookup.GetString(-765987975);
                label.ForeColor = Color.White;
            }
        }

        /// <summary>
        /// Updates the labels only while the source page's context is the form's current
        /// layoutInfo. A reference comparison is used, so updates for any other page are skipped.
        /// </summary>
        internal void RefreshLabels(object e, EventArgs p)
        {
            Label label = default(Label);
            int valueIndex = default(int);
            if (!object.ReferenceEquals(this.Source.Form.layoutInfo, this.Source.Context))
            {
                return;
            }
            double value;
            int nameIndex;
            string text;
            foreach (Label item in this.Labels)
            {
                label = item;
                // Labels whose Tag is not a boxed int are left unchanged.
                if (!(label.Tag.GetType() == typeof(int)))
                {
                    continue;
                }
                // The channel sets the index bases. For Pdm2 the value index is Tag+1465 and the
                // name index is Tag+1430; for other channels they are Tag+672 and Tag+620. For
                // example, Tag 3 on Pdm2 reads value item 1468 and name item 1433.
                if (this.Source.Channel == ECUSetting.ControllerId.Pdm2)
                {
                    valueIndex = (int)label.Tag + 1465;
                    nameIndex = (int)label.Tag + 1430;
                }
                else
                {
                    valueIndex = (int)label.Tag + 672;
                    nameIndex = (int)label.Tag + 620;
                }
                value = this.Source.Form.RealtimeData[valueIndex].usx();
                // The label text is the name item's string, a fixed separator and then the value
                // item's string. The numeric value read above is only used to pick the color.
                text = this.Source.Form.RealtimeData[nameIndex].ToString() + StringLookup.GetString(-766083625) + this.Source.Form.RealtimeData[valueIndex].ToString();
                label.Text = text;
                // The color follows the value: below zero is red, exactly zero is white, exactly
                // 100 is lime green, and anything else, including values above 100, is yellow.
                if (0.0 > value)
                {
                    label.ForeColor = Color.Red;
                }
                else if (value == 0.0)
                {
                    label.ForeColor = Color.White;
                }
                else if (value == 100.0)
                {
                    label.ForeColor = Color.LimeGreen;
                }
                else
                {
                    label.ForeColor = Color.Yellow;
                }
            }
        }
    }

    /// <summary>
    /// Shows or hides fixed layout groups from two selector settings, for a dialog hosted by
    /// ModeHost2.
    /// </summary>
    private sealed class GroupDialogContext
    {
        public SettingsLayout Layout;

        public SettingComboBox2 ModeSelector;

        public SettingComboBox2 SubModeSelector;

        public ModeHost2 Host;

        /// <summary>
        /// Does nothing while settings are loading, so groups only change after loading ends. It
        /// first hides all five groups so that only the ones picked below end up visible.
        /// </summary>
        internal void OnModeChanged(object e, EventArgs p)
        {
            if (this.Host.Owner.SettingsHandler.IsLoading)
            {
                return;
            }
            this.Layout.HideGroup(9);
            this.Layout.HideGroup(98);
            this.Layout.HideGroup(99);
            this.Layout.HideGroup(10);
            this.Layout.HideGroup(11);

            // Mode 0 leaves all five groups hidden. Mode 1 shows 9 and 10, plus 98 when the sub
            // mode is 0 or 99 for any other sub mode. Any other mode shows 10 and 11. For example,
            // mode 1 with sub mode 2 shows groups 9, 10 and 99.
            if (this.ModeSelector.GetSetting().ValueIntNoScaleNativeUnit != 0)
            {
                if (this.ModeSelector.GetSetting().ValueIntNoScaleNativeUnit == 1)
                {
                    this.Layout.ShowGroup(9);
                    this.Layout.ShowGroup(10);

                    if (this.SubModeSelector.GetSetting().ValueIntNoScaleNativeUnit == 0)
                    {
                        this.Layout.ShowGroup(98);
                    }
                    else
                    {
                        this.Layout.ShowGroup(99);
                    }
                }
                else
                {
                    this.Layout.ShowGroup(10);
                    this.Layout.ShowGroup(11);
                }
            }

            // Relayout runs on every non-loading call, including mode 0, so hidden groups free
            // their space.
            this.Layout.Relayout();
        }
    }

    /// <summary>
    /// Lazily searches a tree view's nodes for a text: a node whose Text equals the query, ignoring
    /// case, or starts with it is yielded. The search is depth-first with an explicit stack. Roots
    /// and children are pushed in collection order, so the last sibling is visited first. A matched
    /// node is returned before its children are pushed, and its subtree is searched on the next
    /// MoveNext. Nodes with empty Text are never yielded, but their children are still searched. A
    /// null or whitespace query yields nothing.
    /// </summary>
    private sealed class NodeSearchIterator : IEnumerable<TreeNode>, IEnumerable, IEnumerator<TreeNode>, IDisposable, IEnumerator
    {
        /// <summary>
        /// Values used here: -2 is an enumerable that has not yet handed out an enumerator, 0 is
        /// ready to start, -1 is running or finished, and 1 or 2 means a match was just returned
        /// and its children are still to be pushed.
        /// </summary>
        private int state;

        private TreeNode current;

        /// <summary>
        /// Thread that created the object. GetEnumerator only reuses this instance from the same
        /// thread.
        /// </summary>
        private int initialThreadId;

        /// <summary>
        /// Private copies taken by GetEnumerator, so changing SearchText or Nodes later does not
        /// affect an enumerator that is already running.
        /// </summary>
        private string query;

        public string SearchText;

        private TreeNodeCollection roots;

        public TreeNodeCollection Nodes;

        /// <summary>
        /// Nodes waiting to be checked. It is created on the first MoveNext.
        /// </summary>
        private Stack<TreeNode> pending;

        /// <summary>
        /// Node just popped from the stack. PushChildren pushes its children and then clears it.
        /// </summary>
        private TreeNode currentNode;

        [DebuggerHidden]
        public NodeSearchIterator(int state)
        {
            this.state = state;
            this.initialThreadId = Environment.CurrentManagedThreadId;
        }

        [DebuggerHidden]
        void IDisposable.Dispose()
        {
            this.pending = null;
            this.currentNode = null;
            this.state = -2;
        }

        /// <summary>
        /// The first call checks the query and pushes all roots. A call after a match first pushes
        /// the matched node's children. The loop then pops nodes until one matches, setting the
        /// state to 1 for an exact match or 2 for a prefix match, and returns false once the stack
        /// is empty.
        /// </summary>
        bool IEnumerator.MoveNext()
        {
            switch (this.state)
            {
                case 0:
                    this.state = -1;
                    // Returning before the stack is created keeps the loop below from running on
                    // an empty query.
                    if (string.IsNullOrWhiteSpace(this.query))
                    {
                        return false;
                    }
                    this.pending = new Stack<TreeNode>();
                    foreach (TreeNode node in this.roots)
                    {
                        this.pending.Push(node);
                    }
                    break;
                case 1:
                case 2:
                    this.state = -1;
                    this.PushChildren();
                    break;
                default:
                    return false;
            }
            while (this.pending.Count > 0)
            {
                this.currentNode = this.pending.Pop();
                if (!string.IsNullOrEmpty(this.currentNode.Text))
                {
                    // The exact-match test comes first because any exact match would also pass the
                    // prefix test. Both states then resume the same way.
                    if (string.Equals(this.currentNode.Text, this.query, StringComparison.OrdinalIgnoreCase))
                    {
                        this.current = this.currentNode;
                        this.state = 1;
                        return true;
                    }
                    if (this.currentNode.Text.StartsWith(this.query, StringComparison.OrdinalIgnoreCase))
                    {
                        this.current = this.currentNode;
                        this.state = 2;
                        return true;
                    }
                }
                // Non-matching nodes have their children pushed at once, so the whole tree is
                // walked.
                this.PushChildren();
            }
            return false;
        }

        /// <summary>
        /// Pushes the current node's children in collection order and then clears the node so it is
        /// not expanded twice.
        /// </summary>
        private void PushChildren()
        {
            foreach (TreeNode child in this.currentNode.Nodes)
            {
                this.pending.Push(child);
            }
            this.currentNode = null;
        }

        TreeNode IEnumerator<TreeNode>.Current
        {
            [DebuggerHidden]
            get
            {
                return this.current;
            }
        }

        [DebuggerHidden]
        void IEnumerator.Reset()
        {
            throw new NotSupportedException();
        }

        object IEnumerator.Current
        {
            [DebuggerHidden]
            get
            {
                return this.current;
            }
        }

        [DebuggerHidden]
        IEnumerator<TreeNode> IEnumerable<TreeNode>.GetEnumerator()
        {
            NodeSearchIterator iterator;
            if (this.state == -2 && this.initialThreadId == Environment.CurrentManagedThreadId)
            {
                this.state = 0;
                iterator = this;
            }
            else
            {
                iterator = new NodeSearchIterator(0);
            }
            iterator.roots = this.Nodes;
            iterator.query = this.SearchText;
            return iterator;
        }

        [DebuggerHidden]
        IEnumerator IEnumerable.GetEnumerator()
        {
            return ((IEnumerable<TreeNode>)this).GetEnumerator();
        }
    }

    /// <summary>
    /// Shows or hides three groups for one item whose group ids are shifted by Offset. This lets
    /// the same handler serve several items on one layout.
    /// </summary>
    private sealed class ItemLayoutBuilder
    {
        public SettingsLayout Layout;

        /// <summary>
        /// Added to the base ids 10, 20 and 30. With Offset 2 the groups are 12, 22 and 32.
        /// </summary>
        public int Offset;

        public SettingComboBox2 ModeSelector;

        public SettingComboBox2 SubModeSelector;

        /// <summary>
        /// Unlike GroupDialogContext, this does not check IsLoading and runs on every call. Group
        /// 30+Offset is hidden first and only shown again when the sub mode is in its list.
        /// </summary>
        internal void OnLayoutChanged(object e, EventArgs p)
        {
            this.Layout.HideGroup(30 + this.Offset);
            // Mode 0 hides all three groups. Any other mode shows 10+Offset and picks the other
            // two from the sub mode.
            if (this.ModeSelector.GetSetting().ValueIntNoScaleNativeUnit == 0)
            {
                this.Layout.HideGroup(10 + this.Offset);
                this.Layout.HideGroup(20 + this.Offset);
            }
            else
            {
                this.Layout.ShowGroup(10 + this.Offset);
                // Group 20+Offset is shown only for sub modes 0 or 22, and group 30+Offset only
                // for 0, 5, 8, 28 or 47. For example, with Offset 2 and sub mode 5, groups 12 and
                // 32 are shown and group 22 is hidden.
                if (this.SubModeSelector.GetSetting().ValueIntNoScaleNativeUnit == 0 || this.SubModeSelector.GetSetting().ValueIntNoScaleNativeUnit == 22)
                {
                    this.Layout.ShowGroup(20 + this.Offset);
                }
                else
                {
                    this.Layout.HideGroup(20 + this.Offset);
                }
                if (this.SubModeSelector.GetSetting().ValueIntNoScaleNativeUnit == 0 || this.SubModeSelector.GetSetting().ValueIntNoScaleNativeUnit == 5 || this.SubModeSelector.GetSetting().ValueIntNoScaleNativeUnit == 8 || this.SubModeSelector.GetSetting().ValueIntNoScaleNativeUnit == 28 || this.SubModeSelector.GetSetting().ValueIntNoScaleNativeUnit == 47)
                {
                    this.Layout.ShowGroup(30 + this.Offset);
                }
            }
            this.Layout.Relayout();
        }
    }

    /// <summary>
    /// Pushes per-channel settings into realtime items for the controller given by Kind.
    /// </summary>
    private sealed class ChannelWatchContext
    {
        public SettingsForm2 Owner;

        public ECUSetting.ControllerId Kind;

        /// <summary>
        /// Skipped while settings are loading. Otherwise it runs for indexes 1 through 7. The
        /// realtime keys start with GetPdmPrefix(Kind) and end with the index and a fixed suffix,
        /// and the settings are looked up by name together with Kind.
        /// </summary>
        internal void RefreshItems(object e, EventArgs p)
        {
            if (this.Owner.SettingsHandler.IsLoading)
            {
                return;
            }
            for (int index = 1; index <= 7; index++)
            {
                // The same setting's ValueString is passed through uts to two different realtime
                // items. The second item also gets values through utu, and through uue it gets a
                // flag that is true only when another setting's value is exactly 1.
                this.Owner.RealtimeData[this.Owner.GetPdmPrefix(this.Kind) + StringLookup.GetString(-766299510) + index.ToString() + StringLookup.GetString(-766198554)].uts(this.Owner.SettingsHandler[StringLookup.GetString(-766350260) + index.ToString(), this.Kind].ValueString);
                this.Owner.RealtimeData[this.Owner.GetPdmPrefix(this.Kind) + StringLookup.GetString(-766348188) + index.ToString() + StringLookup.GetString(-766197880)].uts(this.Owner.SettingsHandler[StringLookup.GetString(-766350260) + index.ToString(), this.Kind].ValueString);
                this.Owner.RealtimeData[this.Owner.GetPdmPrefix(this.Kind) + StringLookup.GetString(-766348188) + index.ToString() + StringLookup.GetString(-766197880)].utu(this.Owner.SettingsHandler[StringLookup.GetString(-766350233) + index.ToString() + StringLookup.GetString(-766349633), this.Kind].ValueString);
                this.Owner.RealtimeData[this.Owner.GetPdmPrefix(this.Kind) + StringLookup.GetString(-766348188) + index.ToString() + StringLookup.GetString(-766197880)].uue(this.Owner.SettingsHandler[StringLookup.GetString(-766350233) + index.ToString() + StringLookup.GetString(-766349681), this.Kind].ValueIntNoScaleNativeUnit == 1);
            }
            // Raised once after all seven indexes are written, not once per item.
            this.Owner.RealtimeData.QueSendItemAvailabilityUpdateEvent();
        }
    }

    /// <summary>
    /// Holds a setting to compare against, so MatchesName can be used as a predicate.
    /// </summary>
    private sealed class NameMatchPredicate
    {
        public ECUSetting Target;

        /// <summary>
        /// Compares names with string equality, which is ordinal and case-sensitive. Two null names
        /// count as equal.
        /// </summary>
        internal bool MatchesName(ECUSetting e)
        {
            return e.Name == this.Target.Name;
        }
    }

    /// <summary>
    /// Keeps a pair of min and max inputs in line with whichever realtime item the channel's
    /// selector setting points to.
    /// </summary>
    private sealed class ChannelContext
    {
        /// <summary>
        /// Channel number placed inside the selector setting's name, so each channel reads its own
        /// selector.
        /// </summary>
        public int Index;

        public EcuSettingInput MinField;

        public EcuSettingInput MaxField;

        public ItemContext Context;

        /// <summary>
        /// The selector setting's integer value is used as a RealtimeData index. Nothing happens
        /// when that item is null. Scale and range are linked before the bounds check, so the check
        /// uses the new item's limits.
        /// </summary>
        internal void OnValueChanged(object e, EventArgs p)
        {
            SettingsForm2 owner = this.Context.Tracker.Owner;
            int itemIndex = owner.SettingsHandler[StringLookup.GetString(-766327608) + this.Index.ToString() + StringLookup.GetString(-766365574)].ValueIntNoScaleNativeUnit;
            if (owner.RealtimeData[itemIndex] != null)
            {
                this.MinField.GetSetting().LinkScaleAndRangeToRTDataItem(owner.RealtimeData[itemIndex], false);
                this.MaxField.GetSetting().LinkScaleAndRangeToRTDataItem(owner.RealtimeData[itemIndex], false);
                this.Context.Builder.SetDescription(this.MinField, owner.RealtimeData[itemIndex].uty());
                this.Context.Builder.SetDescription(this.MaxField, owner.RealtimeData[itemIndex].uty());
                this.MinField.OnScaleChanged(owner, EventArgs.Empty);
                this.MaxField.OnScaleChanged(owner, EventArgs.Empty);
                // A value above MaxVal or below MinVal is replaced by MinVal, and the loaded event
                // is raised. This is skipped while loading, so values read from the device are not
                // overwritten. For example, with range 0 to 5, a value of 7 becomes 0.
                if (this.MinField.GetDoubleValue() > this.MinField.GetSetting().MaxVal || this.MinField.GetSetting().MinVal > this.MinField.GetDoubleValue())
                {
                    if (!owner.SettingsHandler.IsLoading)
                    {
                        this.MinField.GetSetting().ValueDouble = this.MinField.GetSetting().MinVal;
                        this.MinField.GetSetting().SendLoadedEvent();
                    }
                }
                if (this.MaxField.GetDoubleValue() > this.MaxField.GetSetting().MaxVal || this.MaxField.GetSetting().MinVal > this.MaxField.GetDoubleValue())
                {
                    if (!owner.SettingsHandler.IsLoading)
                    {
                        this.MaxField.GetSetting().ValueDouble = this.MaxField.GetSetting().MinVal;
                        this.MaxField.GetSetting().SendLoadedEvent();
                    }
                }
            }
        }

        /// <summary>
        /// On load, only the descriptions are refreshed from the selected item. Range linking and
        /// the bounds check are left to OnValueChanged.
        /// </summary>
        internal void OnValueLoaded(object e, EventArgs p)
        {
            SettingsForm2 owner = this.Context.Tracker.Owner;
            int itemIndex = owner.SettingsHandler[StringLookup.GetString(-766327608) + this.Index.ToString() + StringLookup.GetString(-766365574)].ValueIntNoScaleNativeUnit;
            if (owner.RealtimeData[itemIndex] != null)
            {
                this.Context.Builder.SetDescription(this.MinField, owner.RealtimeData[itemIndex].uty());
                this.Context.Builder.SetDescription(this.MaxField, owner.RealtimeData[itemIndex].uty());
            }
        }
    }

    /// <summary>
    /// Owns the panel for one numbered entry and builds its editor. All setting keys include Index,
    /// so each entry edits its own settings.
    /// </summary>
    private sealed class EcuConnectionHolder
    {
        public DataPanel Layout;

        public SettingsForm2 Owner;

        public int Index;

        /// <summary>
        /// Renames the panel with the label text that the owner builds for this Index.
        /// </summary>
        internal void OnUpdateItem(object e, EventArgs p)
        {
            this.Layout.Rename(this.Owner.BuildLabelSeriesC(this.Index));
        }

        /// <summary>
        /// Adds the entry's controls in a fixed order and keeps the two selectors on the context,
        /// where RefreshIgnitionList reads them. As in BuildPage, one delegate is wired to the
        /// selectors' loaded and commit events and to LoadingCompleted, then called once so the
        /// first view is correct.
        /// </summary>
        internal void BuildEditor(object e, EventArgs p)
        {
            EditorContext2 context = new EditorContext2();
            context.EcuConnection = this;
            context.ParameterList = new SettingsLayout(this.Layout);
            context.ParameterList.AddGroup(StringLookup.GetString(-766377959) + this.Index.ToString() + StringLookup.GetString(-766356495), false, false);
            context.FlagSelector = new SettingComboBox2();
            context.FlagSelector.AddItem(StringLookup.GetString(-766160180), 0, (ParameterSlot)null);
            context.FlagSelector.AddItem(StringLookup.GetString(-766299448), 1, (ParameterSlot)null);
            context.FlagSelector.BindSetting(this.Owner.SettingsHandler[StringLookup.GetString(-766377941) + this.Index.ToString() + StringLookup.GetString(-766299450)]);
            context.ParameterList.AddOneLineControl(context.FlagSelector, StringLookup.GetString(-766300574), string.Empty, Array.Empty<Control>());
            SettingTextBox textBox = new SettingTextBox();
            textBox.BindSetting(this.Owner.SettingsHandler[StringLookup.GetString(-766377924) + this.Index.ToString() + StringLookup.GetString(-766000347)]);
            context.ParameterList.CreateOneLineControl(textBox, StringLookup.GetString(-765988722), string.Empty, 100, Array.Empty<Control>());
            SettingTextBox textBox2 = new SettingTextBox();
            textBox2.BindSetting(this.Owner.SettingsHandler[StringLookup.GetString(-766377924) + this.Index.ToString() + StringLookup.GetString(-766366137)]);
            context.ParameterList.CreateOneLineControl(textBox2, StringLookup.GetString(-766349493), string.Empty, 100, Array.Empty<Control>());
            SettingComboBox2 streamCombo = new SettingComboBox2();
            SettingsForm2.ConfigureStreamFields(streamCombo);
            streamCombo.BindSetting(this.Owner.SettingsHandler[StringLookup.GetString(-766377924) + this.Index.ToString() + StringLookup.GetString(-766352871)]);
            context.ParameterList.CreateOneLineControl(streamCombo, StringLookup.GetString(-766352874), string.Empty, 100, Array.Empty<Control>());
            context.OptionSelector = new SettingComboBox2();
            context.OptionSelector.AddItem(StringLookup.GetString(-766160180), 0, (ParameterSlot)null);
            context.OptionSelector.AddItem(StringLookup.GetString(-766299448), 1, (ParameterSlot)null);
            context.OptionSelector.BindSetting(this.Owner.SettingsHandler[StringLookup.GetString(-766377780) + this.Index.ToString() + StringLookup.GetString(-766377764)]);
            context.ParameterList.CreateOneLineControl(context.OptionSelector, StringLookup.GetString(-766377756), string.Empty, 100, Array.Empty<Control>());
            EcuSettingInput input = new EcuSettingInput();
            input.Bind(this.Owner.SettingsHandler[StringLookup.GetString(-766377780) + this.Index.ToString() + StringLookup.GetString(-766377740)]);
            context.ParameterList.CreateOneLineControl(input, StringLookup.GetString(-766365532), StringLookup.GetString(-766000775), 101, Array.Empty<Control>());
            // The list starts with one fixed item. FillTableRows then adds the output rows, and
            // two items are removed with RemoveItem before the setting is bound.
            SettingComboBox2 tableCombo = new SettingComboBox2();
            tableCombo.AddItem(StringLookup.GetString(-766377829), 0, (ParameterSlot)null);
            this.Owner.FillTableRows(tableCombo, ActuatorTable.OperandKind.Output);
            tableCombo.RemoveItem(1);
            tableCombo.RemoveItem(2);
            tableCombo.BindSetting(this.Owner.SettingsHandler[StringLookup.GetString(-766377924) + this.Index.ToString() + StringLookup.GetString(-766377823)]);
            context.ParameterList.CreateOneLineControl(tableCombo, StringLookup.GetString(-766377807), string.Empty, 100, Array.Empty<Control>());
            context.ParameterList.AddGroup(StringLookup.GetString(-766377959) + this.Index.ToString(), false, false);
            SettingsDisplayControl display = this.Owner.CreateSettingBinding(StringLookup.GetString(-766377924) + this.Index.ToString(), context.ParameterList);
            context.ParameterList.AddTableControl(display, StringLookup.GetString(-766377941) + this.Index.ToString(), StringLookup.GetString(-766377644), StringLookup.GetString(-766098938), StringLookup.GetString(-766098914), 100);
            EventHandler value = new EventHandler(context.RefreshIgnitionList);
            context.FlagSelector.GetSetting().SettingLoaded += value;
            context.FlagSelector.AddSelectionCommitted(value);
            context.OptionSelector.GetSetting().SettingLoaded += value;
            context.OptionSelector.AddSelectionCommitted(value);
            this.Owner.SettingsHandler.LoadingCompleted += value;
            value(this.Owner, EventArgs.Empty);
        }
    }

    private sealed partial class CommandContext
    {
        /// <summary>
        /// Whether the start command was sent most recently. OnToggleClick flips between the two
        /// commands based on this.
        /// </summary>
        public bool Active;

        public AutoSizeButton ToggleButton;

        public SettingComboBox2 ModeSelector;

        public List<Button> ControlShortcutButtons;

        public List<Button> AltShortcutButtons;

        public SettingsLayout Builder;

        public ConfigurationHost Host;

        /// <summary>
        /// When inactive and polling, it sends command 4002, marks the button and sets the flag.
        /// Any other click, including one made while not polling, sends 4001 and restores the
        /// button. A second click therefore always returns to the inactive state.
        /// </summary>
        internal void OnToggleClick(object e, EventArgs p)
        {
            if (!this.Active && this.Host.Form.PollingActive)
            {
                this.Active = true;
                this.Host.Form.QueueCommandWithMask(ECUSetting.ControllerId.MAINECU, 4002, 0, 0, default(Action<int>));
                this.ToggleButton.Text = StringLookup.GetString(-766200168);
                this.ToggleButton.BackColor = Color.Yellow;
                return;
            }
            this.Active = false;
            this.Host.Form.QueueCommandWithMask(ECUSetting.ControllerId.MAINECU, 4001, 0, 0, default(Action<int>));
            this.ToggleButton.Text = StringLookup.GetString(-766200095);
            this.ToggleButton.BackColor = Color.Transparent;
        }

        /// <summary>
        /// Acts only while the host's context is the form's current layout and the mode setting is
        /// 5. In every other case the key passes through unchanged.
        /// </summary>
        internal void OnKeyDown2(object e, KeyEventArgs p)
        {
            if (!object.ReferenceEquals(this.Host.Form.layoutInfo, this.Host.Context))
            {
                return;
            }
            if (this.ModeSelector.GetSetting().ValueIntNoScaleNativeUnit != 5)
            {
                return;
            }
            // Digits follow keyboard order: 1 through 9 map to slots 0 through 8, and 0 maps to
            // slot 9. This is the same on the top row and the number pad. Any other key leaves the
            // slot at -1, and nothing is clicked.
            int num = -1;
            if (p.KeyCode == Keys.D1 || p.KeyCode == Keys.NumPad1)
            {
                num = 0;
            }
            else if (p.KeyCode == Keys.D2 || p.KeyCode == Keys.NumPad2)
            {
                num = 1;
            }
            else if (p.KeyCode == Keys.D3 || p.KeyCode == Keys.NumPad3)
            {
                num = 2;
            }
            else if (p.KeyCode == Keys.D4 || p.KeyCode == Keys.NumPad4)
            {
                num = 3;
            }
            else if (p.KeyCode == Keys.D5 || p.KeyCode == Keys.NumPad5)
            {
                num = 4;
            }
            else if (p.KeyCode == Keys.D6 || p.KeyCode == Keys.NumPad6)
            {
                num = 5;
            }
            else if (p.KeyCode == Keys.D7 || p.KeyCode == Keys.NumPad7)
            {
                num = 6;
            }
            else if (p.KeyCode == Keys.D8 || p.KeyCode == Keys.NumPad8)
            {
                num = 7;
            }
            else if (p.KeyCode == Keys.D9 || p.KeyCode == Keys.NumPad9)
            {
                num = 8;
            }
            else if (p.KeyCode == Keys.D0 || p.KeyCode == Keys.NumPad0)
            {
                num = 9;
            }
            // Ctrl clicks a button from the control list and Alt one from the alt list. Each list
            // needs a button at the chosen slot. If both modifiers are held, both buttons are
            // clicked. Marking the key handled and suppressed stops it from reaching the focused
            // control.
            if (p.Control && num != -1)
            {
                this.ControlShortcutButtons[num].PerformClick();
                p.Handled = true;
                p.SuppressKeyPress = true;
            }
            if (p.Alt && num != -1)
            {
                this.AltShortcutButtons[num].PerformClick();
                p.Handled = true;
                p.SuppressKeyPress = true;
            }
        }
    }
}
