/*
 * Runs the settings window's navigation tree and its keyboard shortcuts. DataPanel pages and tree
 * nodes are paired through the shared pages list: AddTreeNode and AddChildTreeNode register each
 * page, and FindItemByName and FindItemByNode look pages up by name, tag or node. Per-page flags
 * are single bits in a list of 16-bit words read from SettingsHandler. ImportSelectedSettings uses
 * those flags to skip pages while it gathers setting names from every page under a node. OnKeyDown
 * sends key presses to node selection, ECU commands, undo and redo, plot pausing and help, and
 * help topics are resolved through HelpTopicMap.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using FenleLin.Controls.LogPlotControl;
using FenleLin.ECUCom;

public sealed partial class SettingsForm2 : Form
{
    /// <summary>
    /// Each entry matches when the input contains the string for Key. When Extra is nonzero, the
    /// input must also contain or lack the Extra string, as ExtraRequired says. Entries are tested
    /// in order and the first match wins, so an earlier, broader entry hides later ones with the
    /// same Key. Several entries share one Topic.
    /// </summary>
    private static readonly (int Key, int Extra, bool ExtraRequired, int Topic)[] HelpTopicMap =
    {
        (-766487228, 0, false, -766487286),
        (-766487246, 0, false, -766487066),
        (-766487124, 0, false, -766486951),
        (-766487026, 0, false, -766486998),
        (-766486841, 0, false, -766486816),
        (-766486887, 0, false, -766486887),
        (-766486853, 0, false, -766486853),
        (-766486690, 0, false, -766486671),
        (-766486748, 0, false, -766486589),
        (-766486543, 0, false, -766486635),
        (-766486460, 0, false, -766486520),
        (-766486469, 0, false, -766486300),
        (-766486356, -766486194, true, -766486164),
        (-766486249, -766486194, true, -766486067),
        (-766486132, 0, false, -766485942),
        (-766485897, 0, false, -766485814),
        (-766485876, 0, false, -766485845),
        (-766485686, 0, false, -766485658),
        (-766485743, 0, false, -766485566),
        (-766485518, 0, false, -766485597),
        (-766485421, 0, false, -766485504),
        (-766485444, 0, false, -766485290),
        (-766485361, 0, false, -766485325),
        (-766485146, 0, false, -766485216),
        (-766485013, 0, false, -766485101),
        (-766484902, 0, false, -766484867),
        (-766484961, 0, false, -766484797),
        (-766484747, 0, false, -766484843),
        (-766484669, 0, false, -766484622),
        (-766484690, 0, false, -766484622),
        (-766484515, 0, false, -766484596),
        (-766484552, 0, false, -766484596),
        (-766500777, 0, false, -766500858),
        (-766500811, 0, false, -766500619),
        (-766500683, 0, false, -766500506),
        (-766500586, 0, false, -766500415),
        (-766500357, 0, false, -766500463),
        (-766500275, 0, false, -766500341),
        (-766500149, -766500114, false, -766500218),
        (-766500170, 0, false, -766500085),
        (-766500033, 0, false, -766499882),
        (-766499956, 0, false, -766499910),
        (-766499740, 0, false, -766500858),
        (-766499835, 0, false, -766499781),
        (-766499632, 0, false, -766499689),
        (-766499493, 0, false, -766499579),
        (-766499378, 0, false, -766499340),
        (-766499399, 0, false, -766499243),
        (-766499328, 0, false, -766499267),
        (-766499095, 0, false, -766499193),
        (-766499148, 0, false, -766498973),
        (-766499054, 0, false, -766498875),
        (-766498825, 0, false, -766498741),
        (-766498805, 0, false, -766498754),
        (-766498576, 0, false, -766498630),
        (-766498461, 0, false, -766498540),
        (-766498364, 0, false, -766498306),
        (-766498392, 0, false, -766500619),
        (-766498200, 0, false, -766498264),
        (-766498088, 0, false, -766498168),
        (-766498137, 0, false, -766497932),
        (-766497990, 0, false, -766497794),
        (-766497877, 0, false, -766497687),
        (-766497773, 0, false, -766497655),
        (-766497625, 0, false, -766497429),
        (-766497509, 0, false, -766497343),
        (-766497294, 0, false, -766497358),
        (-766497181, 0, false, -766497230),
        (-766497052, 0, false, -766497129),
        (-766496954, 0, false, -766496998),
        (-766496820, 0, false, -766496864),
        (-766496676, 0, false, -766498306),
        (-766496754, 0, false, -766496735),
        (-766496573, 0, false, -766496521),
        (-766496602, 0, false, -766496392),
        (-766496467, 0, false, -766496521),
        (-766253604, 0, false, -766496274),
        (-766496354, 0, false, -766496330),
    };

    /// <summary>
    /// Rewrites e to the topic of the first matching entry, or leaves it unchanged if nothing
    /// matches. A non-empty result is then either passed to FlushLog when GetFlagHhg is set, or
    /// opened as a help topic with a fixed suffix appended. e must not be null, because Contains is
    /// called on it directly.
    /// </summary>
    private void MapHelpTopic(string e)
    {
        foreach (var entry in HelpTopicMap)
        {
            if (!e.Contains(StringLookup.GetString(entry.Key)))
                continue;
            // With ExtraRequired true, the entry matches only when both strings are present. With
            // ExtraRequired false, it matches only when the Extra string is absent.
            if (entry.Extra != 0 && e.Contains(StringLookup.GetString(entry.Extra)) != entry.ExtraRequired)
                continue;
            e = StringLookup.GetString(entry.Topic);
            break;
        }

        // An empty string, whether it came in empty or mapped to an empty topic, shows nothing.
        if (e.Length >= 1)
        {
            if (GetFlagHhg())
            {
                FlushLog(e);
                return;
            }
            Help.ShowHelp(this, helpProvider.HelpNamespace, HelpNavigator.Topic, e + StringLookup.GetString(-766013214));
        }
    }

    /// <summary>
    /// Whatever FindBestNode returns is assigned directly, so a null result clears the tree's
    /// selection.
    /// </summary>
    public void SelectTreeNodeByKey(string key)
    {
        TreeNode found = FindBestNode(this.navigationTree.Nodes, key);

        SelectNode(found);
    }

    private void SelectNode(TreeNode found) => this.navigationTree.SelectedNode = found;

    /// <summary>
    /// Records the action at once, then defers the selection work with BeginInvoke so it runs on
    /// the UI thread after the tree finishes its current event. The context object carries the
    /// event arguments and this form into that later call.
    /// </summary>
    private void OnTreeViewActionChanged(object sender, TreeViewEventArgs e)
    {
        TreeActionContext context = new TreeActionContext();
        context.Args = e;
        context.OwnerForm = this;
        lastTreeAction = context.Args.Action;
        BeginInvoke(new Action(context.SelectNode));
    }

    /// <summary>
    /// Returns the first page whose Name or string Tag equals name. Pages with a null Name are
    /// skipped even if their Tag would match, and a null name returns null immediately.
    /// </summary>
    public DataPanel FindItemByName(string name)
    {
        if (name == null)
            return null;

        foreach (var page in pages)
        {
            if (page.Name == null)
                continue;
            if ((page.Name == name) || ((string)page.Tag == name))
            {
                return page;
            }
        }
        return null;
    }
    /// <summary>
    /// Matches by reference against each page's recorded tree node. Pages whose node was never set
    /// cannot be found this way.
    /// </summary>
    public DataPanel FindItemByNode(TreeNode node)
    {
        if (node == null)
            return null;

        foreach (var page in pages)
        {
            if (page.GetTreeNode() == node)
            {
                return page;
            }
        }
        return null;
    }

    /// <summary>
    /// Offsets 0 to 1023 address 64 words of 16 bits each. For example, offset 37 reads word 2 (37
    /// / 16) and tests bit 5 (37 % 16), mask 0x20. Out-of-range offsets, including negative ones,
    /// report false.
    /// </summary>
    private bool IsFlagSet(int offset)
    {
        if (0 > offset)
            return false;
        if (offset >= 1024)
            return false;

        int bit = offset % 16;
        int intoffset = (offset / 16);

        if ((SettingsHandler[StringLookup.GetString(-766385222)].GetList().GetListUINT16(intoffset) & (1 << bit)) != 0)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Read-modify-write of a single word: only the addressed bit changes and the other 15 are
    /// written back unchanged. Out-of-range offsets are silently ignored.
    /// </summary>
    private void SetFlag(int offset, bool yes)
    {
        if (0 > offset)
            return;
        if (offset >= 1024)
            return;

        int bit = offset % 16;
        int intoffset = (offset / 16);

        int currentvalue = SettingsHandler[StringLookup.GetString(-766385222)].GetList().GetListUINT16(intoffset);

        if (yes)
        {
            currentvalue |= (1 << bit);
        }
        else
        {
            currentvalue &= ~(1 << bit);
        }
        SettingsHandler[StringLookup.GetString(-766385222)].GetList().SetListUInt16(intoffset, currentvalue);

    }

    /// <summary>
    /// A page counts as flagged if the bit at either its Row or its Column offset is set.
    /// </summary>
    public bool IsItemFlagged(DataPanel page)
    {
        if (IsFlagSet(page.Row) || IsFlagSet(page.Column))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// When Column is a usable offset (1 to 1023), the flag is kept on Column and the Row bit is
    /// cleared, so only one of the two carries it. Otherwise the Row bit is used, which means a
    /// Column of 0 falls back to Row.
    /// </summary>
    private void SetItemFlag(DataPanel page, bool modified)
    {
        if (page.Column > 0 && 1024 > page.Column)
        {
            SetFlag(page.Column, modified);
            SetFlag(page.Row, false);
        }
        else
        {
            SetFlag(page.Row, modified);
        }
    }

    /// <summary>
    /// Click handling is delegated: the form, sender and event args go to the session's Execute
    /// together with the resource stream and a fixed identifier.
    /// </summary>
    private void OnNodeMouseClick(object sender, TreeNodeMouseClickEventArgs e)
    {
        object[] param = { this, sender, e };

        EncryptedResourceLoader.GetSession().Execute(EncryptedResourceLoader.GetResourceStream(), "V\"aNSo(2?A", param);
    }

    /// <summary>
    /// The node to import under is the tree's selection, unless the call came from a menu item
    /// whose Tag holds a TreeNode; that node then takes precedence.
    /// </summary>
    private void ImportSelectedSettings(object sender, EventArgs e)
    {
        TreeNode source = navigationTree.SelectedNode;
        ToolStripMenuItem source2 = sender as ToolStripMenuItem;
        if (source2 != null)
        {
            TreeNode source3 = source2.Tag as TreeNode;
            if (source3 != null)
            {
                if (source != source3)
                {
                    source = source3;
                }
            }
        }
        if (source == null)
            return;

        // Walks every node returned for the source. Nodes whose tag resolves to a flagged page are
        // skipped, and every other resolved page contributes its setting names.
        List<TreeNode> list = AppUtilities.GetAllNodes(source);
        DataPanel page;

        List<string> settingNames = new List<string>();

        // Ensures the warning box appears at most once per import, however many flagged pages are
        // found.
        bool keyextensionerror = false;
        foreach (var node in list)
        {
            if (node.Tag != null)
            {
                page = FindItemByName(node.Tag.ToString());
                if (page != null)
                {
                    if (IsItemFlagged(page))
                    {
                        if (keyextensionerror == false)
                        {
                            MessageBoxHelper.ShowMessage(StringLookup.GetString(-766495908), string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Asterisk, string.Empty, string.Empty, string.Empty, null, null, null);
                            keyextensionerror = true;
                        }
                    }
                    else
                    {
                        settingNames.AddRange(CollectSettingNames(page));
                    }
                }
            }
        }
        // Called even when no names were collected, for example when every page was flagged.
        SettingsHandler.ImportNamedSettingsFromFileWithDialog(settingNames);
        // Only a leaf source is reselected afterwards; a node with children keeps the current
        // selection.
        if (source.Nodes.Count < 1)
        {
            navigationTree.SelectedNode = source;
        }
    }

    /// <summary>
    /// Gathers the setting names shown on a page. A page that does not match the ECU first gets
    /// RequestSelection. A page without a plotController returns an empty list before page.settings
    /// is read. Types are compared exactly with GetType, so subclasses of these controls add
    /// nothing. Names from page.settings are appended after the control names, so duplicates can
    /// occur.
    /// </summary>
    private List<string> CollectSettingNames(DataPanel page)
    {
        List<string> names = new List<string>();

        if (page == null) { return names; }

        if (!page.IsEcuMatch())
        {
            page.RequestSelection();
        }

        if (page.plotController == null)
        {
            return names;
        }
        foreach (SettingControlBase category in page.plotController.GetDiffList())
        {
            foreach (Control control in category.ControlList)
            {
                if (control.GetType() == typeof(SettingCheckBox))
                {
                    names.Add(((SettingCheckBox)control).GetSetting().Name);
                }
                else if (control.GetType() == typeof(SettingComboBox2))
                {
                    var ctrl = (SettingComboBox2)control;
                    if (ctrl.GetSetting() != null)
                    {
                        names.Add(ctrl.GetSetting().Name);
                    }
                }
                else if (control.GetType() == typeof(SettingTextBox))
                {
                    names.Add(((SettingTextBox)control).GetSetting().Name);
                }
                else if (control.GetType() == typeof(EcuSettingInput))
                {
                    names.Add(((EcuSettingInput)control).GetSetting().Name);
                }
                else if (control.GetType() == typeof(ChannelSelector))
                {
                    names.Add(((ChannelSelector)control).GetSetting().Name);
                }
                else if (control.GetType() == typeof(SettingSelectorControl))
                {
                    names.Add(((SettingSelectorControl)control).GetSetting().Name);
                }
                else if (control.GetType() == typeof(SettingsDisplayControl))
                {
                    names.Add(((SettingsDisplayControl)control).CurrentSetting.Name);
                }
                else if (control.GetType() == typeof(EcuSettingPanel))
                {
                    // Adds up to eight settings in this fixed order, skipping those that are null.
                    var ctrl = (EcuSettingPanel)control;
                    if (ctrl.GetPrimarySetting() != null) names.Add(ctrl.GetPrimarySetting().Name);
                    if (ctrl.GetEighthSetting() != null) names.Add(ctrl.GetEighthSetting().Name);
                    if (ctrl.GetFourthSetting() != null) names.Add(ctrl.GetFourthSetting().Name);
                    if (ctrl.GetSecondarySetting() != null) names.Add(ctrl.GetSecondarySetting().Name);
                    if (ctrl.GetSixthSetting() != null) names.Add(ctrl.GetSixthSetting().Name);
                    if (ctrl.GetFifthSetting() != null) names.Add(ctrl.GetFifthSetting().Name);
                    if (ctrl.GetThirdSetting() != null) names.Add(ctrl.GetThirdSetting().Name);
                    if (ctrl.GetSeventhSetting() != null) names.Add(ctrl.GetSeventhSetting().Name);
                }
            }
        }

        foreach (ECUSetting setting in page.settings)
        {
            names.Add(setting.Name);
        }

        return names;
    }

    /// <summary>
    /// The TryParse result is ignored. Unparsable text yields default(Keys), which is Keys.None.
    /// </summary>
    private Keys ParseKey(string text)
    {
        Keys key;
        Enum.TryParse(text, out key);
        return key;
    }

    /// <summary>
    /// Only pages that do not currently match the ECU are asked to RequestSelection again.
    /// </summary>
    public void RefreshItems()
    {
        foreach (var page in pages)
        {
            if (!page.IsEcuMatch())
                page.RequestSelection();
        }
    }

    /// <summary>
    /// Sends message 11 with wParam 0 straight to the default window procedure, bypassing the
    /// control's own WndProc. Pair it with ResumeRedraw.
    /// </summary>
    public static void SuspendRedraw(Control control)
    {
        Message message = Message.Create(control.Handle, 11, IntPtr.Zero, IntPtr.Zero);
        NativeWindow.FromHandle(control.Handle).DefWndProc(ref message);
    }

    public static void ResumeRedraw(Control control)
    {
        // Sends the same message with wParam 1, then invalidates and refreshes so that changes
        // made in between are repainted at once.
        Message message = Message.Create(control.Handle, 11, new IntPtr(1), IntPtr.Zero);
        NativeWindow.FromHandle(control.Handle).DefWndProc(ref message);
        control.Invalidate();
        control.Refresh();
    }

    /// <summary>
    /// Hands the form and status text to the session's Execute under its own fixed identifier.
    /// </summary>
    public void ReportStatus(string status)
    {
        object[] param = { this, status };

        EncryptedResourceLoader.GetSession().Execute(EncryptedResourceLoader.GetResourceStream(), "RJ6@Ho(2?\"", param);
    }

    public DataPanel CreatePlaceholderItem(DataPanel item)
    {
        PlaceholderContext context = new PlaceholderContext();
        context.Item = item;
        context.Owner = this;
        DataPanel placeholder = new DataPanel(StringLookup.GetString(-766495811), this, string.Empty, -1, 200);
        Label label = new Label();
        label.TextAlign = ContentAlignment.MiddleCenter;
        label.Font = new Font(StringLookup.GetString(-766021353), 20f);
        label.Text = StringLookup.GetString(-766495671);
        label.Click += new EventHandler(context.OnLabelClick);
        context.Item.AddClosed(new EventHandler(context.OnItemClosed));
        placeholder.Controls.Add(label);
        label.Dock = DockStyle.Fill;
        return placeholder;
    }

    /// <summary>
    /// Hands the form and message to the session's Execute under its own fixed identifier.
    /// </summary>
    private void LogMessage(string message)
    {
        object[] param = { this, message };

        EncryptedResourceLoader.GetSession().Execute(EncryptedResourceLoader.GetResourceStream(), "-MR0*o(2>c", param);
    }

    private void ClearStatus(string status)
    {
    }

    /// <summary>
    /// The session's Evaluate result is cast to DataPanel. A null result passes through as null.
    /// </summary>
    private DataPanel GetCurrentItem()
    {
        object[] param = { this };

        return (DataPanel)EncryptedResourceLoader.GetSession().Evaluate(EncryptedResourceLoader.GetResourceStream(), "", param);
    }

    /// <summary>
    /// Releasing any key while pollTimer runs stops it and queues command 4072 to the main ECU
    /// once, before normal key-up handling.
    /// </summary>
    protected override void OnKeyUp(KeyEventArgs e)
    {
        if (pollTimer.Enabled)
        {
            pollTimer.Enabled = false;
            QueueCommandWithMask(ECUSetting.ControllerId.MAINECU, 4072, 0, 0, null);
        }

        base.OnKeyUp(e);
    }
    /// <summary>
    /// Control.FromHandle returns null when the focused window does not belong to a Windows Forms
    /// control, so callers must allow for null.
    /// </summary>
    private Control GetFocusedControl()
    {
        Control control = null;
        IntPtr thisHandle = GetFocus();
        if (thisHandle != IntPtr.Zero)
        {

            control = Control.FromHandle(thisHandle);
        }
        return control;
    }

    /// <summary>
    /// Escape is handled first, so the focus test below already sees the tree as focused.
    /// </summary>
    protected override void OnKeyDown(KeyEventArgs e)
    {
        if (e.KeyCode == Keys.Escape)
        {
            navigationTree.Focus();
        }

        // Decides whether a text-entry control has focus, so that plain P and R can be typed
        // instead of acting as shortcuts. Any failure while checking counts as not focused.
        bool focusedUIControl = false;
        try
        {
            Control control = GetFocusedControl();
            if (control is EcuSettingInput || control is SettingTextBox || control is TextBox)
            {
                focusedUIControl = true;
            }
        }
        catch (Exception)
        {
            focusedUIControl = false;
        }

        // P
        if ((e.KeyCode == Keys.P) && ((!focusedUIControl)))
        {
            // Pausing works only on the first tab and while the graph is unmodified. Pause is the
            // opposite of the current state, and fit-to-window is turned on when resuming and off
            // when pausing.
            if (this.channelTabControl.SelectedIndex == 0 && (!this.graphCollection.GetModified()))
            {
                var Pause = !(this.graphCollection.ActiveLog as RealtimeDataPlotLogHandler).pause_;
                this.graphCollection.SetFitToWindow(!Pause);
                this.graphCollection.RefreshView();
                this.graphCollection.ActiveLog.SetPause(Pause);
            }
        }
        
        // Every binding whose key matches is applied, not just the first one, so the last matching
        // binding decides which node ends up selected.
        foreach (var keyset in hotkeyBindings)
        {
            if (e.KeyCode == keyset.Key)
            {
                SelectNodeByName(keyset.Value);
                e.Handled = true;
            }
        }

        // ctrl + k
        if (e.Control && e.KeyCode == (Keys.K) && PollingActive)
        {
            QueueCommandWithMask(ECUSetting.ControllerId.MAINECU, 5100, 0, 0, null);
            e.Handled = true;
        }

        // ctrl + Z (Undo)
        if (e.Control && e.KeyCode == (Keys.Z))
        {
            Undo();
        }
        // ctrl + R   (Redo)
        if (e.Control && e.KeyCode == (Keys.R))
        {
            Redo();
        }
        // R
        if (!e.Control && e.KeyCode == (Keys.R) && !focusedUIControl)
        {
            if (PollingActive) {
            QueueCommandWithMask(ECUSetting.ControllerId.MAINECU, 11, 0, 0, null);
            }
            ClearGridRows();
        }

        // ctrl + Space
        if (e.Control && e.KeyCode == (Keys.Space))
        {
            // The data-point mark is set only when the active log is exactly a
            // RealtimeDataPlotLogHandler; the snapshot is added either way.
            if (graphCollection.ActiveLog.GetType() == typeof(RealtimeDataPlotLogHandler))
            {
                ((RealtimeDataPlotLogHandler)graphCollection.ActiveLog).MarkLastDataPoint();
            }

            DefaultLayout.AddSnapshot(RealtimeData);
        }

        // ctrl + shift + S
        if (e.Control && e.Shift && e.KeyCode == (Keys.S) && IsCompact)
        {
            // Starts polling with a budget of 100 polls. OnKeyUp stops the timer when a key
            // release reaches this form.
            pollTimer.Enabled = true;
            RemainingPolls = 100;
            e.Handled = true;
        }

        // F1 help
        if (e.KeyCode == Keys.F1)
        {
            // Uses currentHelpTopic as it is, without the HelpTopicMap lookup. An empty topic
            // opens the help table of contents instead.
            if (GetFlagHhg())
            {
                FlushLog(currentHelpTopic);
            }
            else
            {
                if (currentHelpTopic.Length >= 1)
                    Help.ShowHelp(this, helpProvider.HelpNamespace, HelpNavigator.Topic, currentHelpTopic + StringLookup.GetString(-766013214));
                else
                    Help.ShowHelp(this, helpProvider.HelpNamespace, HelpNavigator.TableOfContents);
            }
        }

        base.OnKeyDown(e);
    }

    /// <summary>
    /// Clears IsActive on every page and paints each page's node and all its ancestors white.
    /// </summary>
    public void ResetHighlights()
    {
        BeginTreeUpdate();
        foreach (var page in pages)
        {
            page.IsActive = false;
            SetNodeColor(page.GetTreeNode(), Color.White);
        }
    }

    /// <summary>
    /// Paints only active pages, together with their ancestors, yellow, so it relies on
    /// ResetHighlights to clear earlier highlights.
    /// </summary>
    public void HighlightChanged()
    {
        BeginTreeUpdate();
        foreach (var page in pages)
        {
            if (!page.IsActive)
                continue;
            SetNodeColor(page.GetTreeNode(), Color.Yellow);
        }
    }

    /// <summary>
    /// Recurses up to the root, so one call colours a node's whole ancestor chain.
    /// </summary>
    private void SetNodeColor(System.Windows.Forms.TreeNode node, System.Drawing.Color color)
    {
        if (node == null) return;
        node.ForeColor = color;
        if (node.Parent != null)
        {
            SetNodeColor(node.Parent, color);
        }
    }

    private void UpdateAll()
    {
        foreach (var page in pages)
        {
            page.UpdateTreeText();
        }
    }

    private void OnTreeViewAfterSelect(object sender, TreeViewEventArgs e)
    {
    }

    /// <summary>
    /// Registers the page in pages and copies Name, display key and Tag onto a new node. SetIndex
    /// runs after Add so that Index reflects the node's position in the collection. Only
    /// AddChildTreeNode links the node back to the page through SetTreeNode.
    /// </summary>
    private TreeNode AddTreeNode(DataPanel page, TreeNodeCollection nodes)
    {
        pages.Add(page);
        IndexedTreeNode node = new IndexedTreeNode();
        node.Name = page.Name;
        node.Text = page.GetKey();
        node.Tag = page.Tag;
        nodes.Add(node);
        node.SetIndex(node.Index);
        return node;
    }

    /// <summary>
    /// The child inherits its parent's image keys and is recorded on the page, so FindItemByNode
    /// can find it.
    /// </summary>
    private TreeNode AddChildTreeNode(DataPanel page, TreeNode parent)
    {
        TreeNode node = AddTreeNode(page, parent.Nodes);
        node.ImageKey = parent.ImageKey;
        node.SelectedImageKey = parent.SelectedImageKey;
        page.SetTreeNode(node);
        return node;
    }
}
