/*
 * Shows a modal, searchable tree of log channels with check boxes and turns the user's checks back
 * into channel selections. The static entry points fill a master tree, pre-check the current
 * selections and show the dialog through DialogShadowHelper. On OK they read the checked
 * second-level nodes, whose Tag holds the data index. Inside the dialog the visible tree is a
 * filtered copy rebuilt from the master by Populate, which first copies check states back into the
 * master by matching node text; OK does the same transfer before closing. Search typing is
 * debounced by a timer, and an optional single-selection mode unchecks other nodes whenever one is
 * checked.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using FenleLin.Controls;
using System.Drawing.Text;
using FenleLin.Controls.LogPlotControl;
using FenleLin.ECUCom;

namespace FenleLin.Dialogs;

/// <summary>
/// Built and shown by the static methods below. OnLoad calls Populate, so the master tree must be
/// filled before the dialog is shown.
/// </summary>
public sealed class SelectLogChannelsDialog : FenleLinDialogBase
{
    /// <summary>
    /// When true, checking a node clears every other checked node in the visible tree except that
    /// node's ancestors.
    /// </summary>
    private bool LimitSingleSelection;
    /// <summary>
    /// Debounce timer: each keystroke restarts it, so the tree is rebuilt once, 175 ms after typing
    /// stops.
    /// </summary>
    readonly Timer filterDelayTimer = new Timer { Interval = 175 };
    /// <summary>
    /// May be null. GetTooltipChannel then builds tooltips from stored parameter text only and
    /// appends no value labels.
    /// </summary>
    private readonly ECURealtimeDataHandler RtDataHandler;

    /// <summary>
    /// Master tree with every candidate channel. Its check states are the ones the static callers
    /// read after OK. It is never displayed.
    /// </summary>
    private CheckTreeView OriginalTreeview;
    private IContainer components;

    private TextBox SearchTextBox;
    private CaltaVex.DialogButton OKButton;
    private CaltaVex.DialogButton CancelButton;
    /// <summary>
    /// The visible tree. Populate rebuilds it from copies of master nodes, so its nodes are never
    /// the master's node objects.
    /// </summary>
    private CheckTreeView ResultTreeView;

    #region Base Functions

    [DllImport("user32.dll", EntryPoint = "SendMessage", CharSet = CharSet.Auto)]
    private static extern int SendMessage(IntPtr hWnd, int msg, int wParam,
        [MarshalAs(UnmanagedType.LPWStr)] string lParam);

    /// <summary>
    /// The handler is kept only for tooltips, and the master tree starts empty until a caller fills
    /// it.
    /// </summary>
    public SelectLogChannelsDialog(ECURealtimeDataHandler rtDataHandler = null)
    {
        InitializeComponent();
        KeyPreview = true;
        OriginalTreeview = new CheckTreeView();
        RtDataHandler = rtDataHandler;
    }

    /// <summary>
    /// Channel indices hidden in PickChannelIndex when the NHRA feature set (bit 64) is on.
    /// </summary>
    public static List<int> HiddenChannelIds = new List<int> {
        88, 89, 76,
        248, 249, 250, 251, 252, 253, 254, 255, 256, 259,
        699, 700,
        391, 392, 1121,
        506,
        504,
        583,
        266,
        570, 571, 775, 776,
        1015, 1016,
        803,
        296, 297, 298, 299, 300, 301, 302, 303, 304, 305, 306, 307,
        759, 760, 761, 762, 763, 764, 765, 766, 767, 768, 769, 770,
        1182, 1183, 1184, 1185, 1186, 1187, 1188, 1189, 1190, 1191, 1192, 1193
    };

    public bool IsCascadeEnabled()
    {
        return LimitSingleSelection;
    }

    public void SetCascadeEnabled(bool allow)
    {
        LimitSingleSelection = allow;
    }

    public CheckTreeView GetChannelTree()
    {
        return OriginalTreeview;
    }

    /// <summary>
    /// Replacing the tree after load leaves the visible copy unchanged until the next Populate.
    /// </summary>
    public void SetChannelTree(CheckTreeView tv)
    {
        OriginalTreeview = tv;
    }

    protected override void OnLoad(EventArgs e)
    {
        base.OnLoad(e);

        // Handlers are attached here rather than in the constructor, so text set before loading
        // does not start a rebuild.
        filterDelayTimer.Tick += FilterDelayTimer_Tick;
        SearchTextBox.TextChanged += SearchTextBox_TextChanged;

        // Escape inside the search box only clears the text. The form's KeyDown, where Escape
        // cancels the dialog, ignores Escape while the search box has focus.
        SearchTextBox.KeyDown += (e1, p) =>
        {
            if (p.KeyCode != Keys.Escape)
                return;
            SearchTextBox.Clear();
            p.Handled = true;
            p.SuppressKeyPress = true;
        };

        Font boldFont = new Font(Font, FontStyle.Bold);

        foreach (TreeNode tn in ResultTreeView.Nodes)
        {
            tn.NodeFont = boldFont;
            tn.ForeColor = Color.White;
            tn.Text = tn.Text; // required to apply new font
        }

        ResultTreeView.Refresh();

        ResultTreeView.MouseMove += DataFieldTreeView_MouseMove;
        ResultTreeView.AfterCheck += DataFieldTreeView_AfterCheck;
        // Builds the visible tree for the first time. Every handler above is already attached, and
        // the master tree has been filled by the caller.
        Populate();

        SendMessage(SearchTextBox.Handle, 0x1501, 0, "Search..."); //Set Textbox hint

        // A one-shot timer: its handler disables it, then moves focus to the search box once the
        // form is on screen.
        var tim1 = new Timer();
        tim1.Interval = 100;
        tim1.Tick += Tim1_Tick;
        tim1.Enabled = true;
    }

    private void DataFieldTreeView_MouseMove(object sender, MouseEventArgs p)
    {
        Point localLocation = default;
        TreeNode NodeAtCursor = ResultTreeView.GetNodeAt(p.X, p.Y);

        if (NodeAtCursor != null && NodeAtCursor.Tag != null)
        {
            // The tooltip is placed two node heights below the cursor so it does not cover the
            // hovered row.
            localLocation = new Point(p.Location.X, p.Location.Y + NodeAtCursor.Bounds.Height * 2);

            // Group nodes with an int tag use the Output parameter text and always show. Other
            // int-tagged nodes use RTValue text and show only when tooltips are enabled.
            if (NodeAtCursor is ChannelGroupNode && (NodeAtCursor.Tag is int))
            {
                int iIndex = (int)NodeAtCursor.Tag;
                HoverTooltip.Show(this, localLocation, GetTooltipChannel(NodeAtCursor.Text, iIndex, ParameterStore.ParameterCategory.Output), null);

                return;
            }

            if (NodeAtCursor.Tag is int index)
            {
                HoverTooltip.ShowIfEnabled(this, localLocation, GetTooltipChannel(NodeAtCursor.Text, index, ParameterStore.ParameterCategory.RTValue), null);
            }
        }
    }

    private MenuEntry GetTooltipChannel(string text, int index, ParameterStore.ParameterCategory parType)
    {
        string sToolTipText = string.Empty;
        // By operator precedence, this returns null for a negative index, or when the text lookup
        // fails and there is no handler. With a handler, a failed lookup still goes on to the
        // value labels.
        if (index < 0
            || !ParameterStore.GetInstance().TryGetTextByKey(index, parType, out sToolTipText)
            && RtDataHandler == null) return null;

        if (RtDataHandler != null)
        {
            // If the channel has no value labels, no tooltip is shown at all, even when the text
            // lookup succeeded.
            string[] lines = RtDataHandler[index].GetValueLabels();
            if (lines.Length < 1)
                return null;

            sToolTipText += "\r\n" + string.Join("\r\n", lines);
        }

        var item = new MenuEntry();
        item.SetPrimaryText(text);
        item.SetSecondaryText(sToolTipText);

        return item;
    }

    /// <summary>
    /// Recurses into children before testing the node itself. Unchecking raises AfterCheck again,
    /// but the handler acts only on checks, so there is no recursion through events.
    /// </summary>
    private void SetChecked(TreeNodeCollection treeNodes, TreeNode ignore)
    {
        foreach (TreeNode node in treeNodes)
        {
            if (node == ignore)
            {
                continue;
            }

            SetChecked(node.Nodes, ignore);

            // Uncheck all nodes unrelated to this node
            if (node.Checked && !IsParentNodeRecursive(node, ignore))
            {
                node.Checked = false;
            }
        }
    }

    /// <summary>
    /// Compares object identity, so it only matches nodes of the same tree.
    /// </summary>
    private bool IsParentNodeRecursive(TreeNode parentNode, TreeNode child)
    {
        TreeNode currentParent = child.Parent;

        while (currentParent != null)
        {
            if (currentParent == parentNode)
                return true;

            currentParent = currentParent.Parent;
        }

        return false;
    }

    private void DataFieldTreeView_AfterCheck(object sender, TreeViewEventArgs p)
    {
        if (IsCascadeEnabled() && p.Node.Checked)
        {
            // Uncheck all parents except the recently checked one (in the current tree view)
            SetChecked(p.Node.TreeView.Nodes, p.Node);

            // Uncheck all parents except the recently checked one (in the master tree view)
            SetChecked(OriginalTreeview.Nodes, p.Node);

            // Solve bug where checked node is collapsed
            p.Node.Expand();

            ResultTreeView.Refresh();
        }
    }

    private void OkButtonClick(object sender, EventArgs p)
    {
        // Copies the final visible checks into the master. Without this, checks made since the
        // last Populate would be lost, because the callers read only the master.
        TransferCheckedChannels(OriginalTreeview.Nodes, ResultTreeView.Nodes);
        
        DialogResult = DialogResult.OK;   
        Close();
    }

    private void CancelButton_Click(object sender, EventArgs p)
    {
        DialogResult = DialogResult.Cancel;
        Close();
    }
    #endregion

    #region Static Functions

    public static DialogResult ShowChannelDialog(List<LogPlotSeries> channelList, int plotArea, ILogPlotDataHandler lmp, List<Color> channelColorList)
    {
        var form1 = new SelectLogChannelsDialog(lmp.RtDataHandler);

        //Get List of Selected Channels
        var selectedChannels = new List<LogPlotSeries>(channelList);
        // Collects the data indices already plotted in this area, or in every area when plotArea
        // is -1, and passes them to the tree filler.
        var added = new List<int>();
        foreach (var chan in channelList)
        {
            if (chan.GraphSettings.PlotArea != plotArea && plotArea != -1) continue;
            added.Add(chan.GraphSettings.DataIndex);
        }

        // The master field is passed by ref, so the filler may replace the tree object itself.
        lmp.FillChannelTreeView(ref form1.OriginalTreeview, added);

        foreach (TreeNode existingNodes1 in form1.GetChannelTree().Nodes)
        {
            foreach (TreeNode existingNodes2 in existingNodes1.Nodes)
            {
                if (existingNodes2.Tag != null && existingNodes2.Tag.GetType() == typeof(int))
                {
                    int pos = (int)existingNodes2.Tag;
                    // Example: with plotArea 2, a series on area 1 with index 5 does not check
                    // node 5, while a series on area 2 with index 7 checks node 7. Only the first
                    // match is used, and its group is expanded.
                    foreach (var chan in channelList.Where(chan => chan.GraphSettings.DataIndex == pos))
                    {
                        // EDGE case - only multiple data allowed on multiple plots
                        if (chan.GraphSettings.PlotArea != plotArea && plotArea != -1) continue;
                        existingNodes2.Checked = true;
                        if (existingNodes1.IsExpanded) break;
                        existingNodes1.Expand();
                        break;
                    }
                }
            } // Level 3
        } // Level 2

        if (form1.GetChannelTree().Nodes.Count != 0)
        {
            form1.GetChannelTree().SelectedNode = form1.GetChannelTree().Nodes[0];
        }
        form1.GetChannelTree().Refresh();

        //Launch the Chooser Form
        var retVal = DialogShadowHelper.ShowShadowedDialog(form1, null, 15, 0.5, 2, null, true);

        if (retVal == DialogResult.OK)
        {
            // Series on other plot areas are kept. Series on this area, or all series when the
            // area is -1, are replaced by the checked leaves in tree order.
            if (plotArea != -1)
            {
                RemoveDataOnPlot(channelList, plotArea);
            }
            else
            {
                channelList.Clear();
            }

            // Now go through the tree and recreate from checked boxes            
            foreach (TreeNode existingNodes1 in form1.GetChannelTree().Nodes)
            {
                foreach (TreeNode existingNodes2 in existingNodes1.Nodes)
                {
                    if (existingNodes2.Tag != null && existingNodes2.Checked &&
                        existingNodes2.Tag.GetType() == typeof(int))
                    {
                        int dataI = (int)existingNodes2.Tag;
                        // New series get the dialog's plotArea, so an area of -1 is passed on as
                        // is.
                        var nCh = new LogPlotSeries(dataI, plotArea, lmp, channelColorList);

                        channelList.Add(nCh);
                    }
                } // Level 3
            } // Level 2
        }

        return retVal;
    }

    private static void RemoveDataOnPlot(List<LogPlotSeries> channelList, int plotArea)
    {
        // first we need to remove all selected channels on same plot area
        int i =  channelList.Count;
        // Walks backward so that removing an item does not shift entries still to be visited.
        while (i > 0)
        {
            i -= 1;
            if (channelList[i].GraphSettings.PlotArea == plotArea)
            {
                channelList.Remove(channelList[i]);
            }
        }
    }

    public static bool AnyIsSupported(ECURealtimeDataHandler lh, List<int> dataPair)
    {
        foreach (int i in dataPair)
        {
            if (IsSupported(lh, i))
                return true;
        }

        return false;
    }

    public static bool AnyIsSpecial(ECURealtimeDataHandler lh, List<int> dataPair)
    {
        foreach (int i in dataPair)
        {
            if (IsSpecial(lh, i))
                return true;
        }

        return false;
    }

    public static bool IsSupported(ECURealtimeDataHandler lh, int dataIndex)
    {            
        // A channel counts as supported only if its full label contains this text.
        return lh[dataIndex].GetFullLabel().Contains("Throttle Position");
    }

    public static bool IsSpecial(ECURealtimeDataHandler lh, int dataIndex)
    {
        // A channel is special if its unit label is one of the three fixed labels or the looked-up
        // string.
        return lh[dataIndex].GetUnitLabel() == ".Mil" 
            || lh[dataIndex].GetUnitLabel() == ".MilFloat"
            || lh[dataIndex].GetUnitLabel() == ".MilFloatCumulative"
            || lh[dataIndex].GetUnitLabel() == StringLookup.GetString(-766087847);
    }

    public static int PickChannelIndex(ECURealtimeDataHandler lh, int currentIndex, string settingName,
                                       ECUSetting.ControllerId eType, List<int> extraItems, bool doFilter)
    {
        int targetItem;
        var form1 = new SelectLogChannelsDialog(lh);

        int group;
        // Builds the tree directly from raw-data groups. Development groups, channels the ECU does
        // not offer for eType, and hidden IDs under the NHRA feature set are skipped.
        foreach (int grp in lh.GetGroupList(ECURealtimeDataHandler.ChannelGroupKind.RawData))
        {
            group = grp;
            if (lh.GetGroupIsDevData(group))
                continue;

            var groupNode = new TreeNode(lh.GetGroupName(group));
            foreach (int dataIndex in lh.GetGroupMatchItemsIndexList(group, false, ECURealtimeDataHandler.ChannelGroupKind.RawData))
            {
                if (!lh.isItemAvailibleInECU(eType, group, dataIndex)) continue;

                if (HiddenChannelIds.Contains(dataIndex) && main.Main.NHRAFeatureSet) continue;
                // Special channels are dropped only when both the NHRA feature set and doFilter are
                // set, and 260 is always kept.
                if (!(main.Main.NHRAFeatureSet && doFilter) || (!IsSpecial(lh, dataIndex)) || (dataIndex == 260))
                {
                    var dataFieldNode = new TreeNode(lh[dataIndex].GetFullLabel())
                    {
                        Tag = dataIndex
                    };

                    groupNode.Nodes.Add(dataFieldNode);
                }
            } // end of For
            
            // Groups left empty by the filters are not added, so the dialog shows no empty
            // headers.
            if (groupNode.Nodes.Count != 0)
                form1.GetChannelTree().Nodes.Add(groupNode);
        } // End of For

        foreach (TreeNode mweTreeView in form1.GetChannelTree().Nodes)
        {
            foreach (TreeNode mweGroups in mweTreeView.Nodes)
            {
                if (mweGroups.Tag != null && mweGroups.Tag.GetType() == typeof(int))
                {
                    group = (int)mweGroups.Tag;
                    // Pre-checks the node whose tag equals currentIndex. A negative or missing
                    // index leaves nothing checked.
                    if (currentIndex == group)
                    {
                        mweGroups.Checked = true;
                        if (mweTreeView.IsExpanded) break;
                        mweTreeView.Expand();
                        break;
                    }
                }
            }
        } // Level 3

        form1.GetChannelTree().Refresh();
        
        // Single selection is turned on, and checking a node clears the others in the visible
        // tree. If several end up checked anyway, the first in tree order is returned.
        form1.SetCascadeEnabled(true);
        form1.Text = StringLookup.GetString(-766087854);
        DialogResult retVal = DialogShadowHelper.ShowShadowedDialog(form1, null, 15, 0.5, 2, null, true);
        if (retVal == DialogResult.OK)
        {
            foreach (TreeNode mweTreeView in form1.GetChannelTree().Nodes)
            {
                foreach (TreeNode mweGroups in mweTreeView.Nodes)
                {
                    if (mweGroups.Tag != null && mweGroups.Checked && mweGroups.Tag.GetType() == typeof(int))
                    {
                        targetItem = (int)mweGroups.Tag;
                        return targetItem;
                    }
                } // Level 3
            } // Level 2                    
        }
        // Returned on Cancel, and also on OK when nothing is checked.
        return -1;
    }

    public static DialogResult OpenMutipleSelectionDialog(ECURealtimeDataHandler lh, ref List<int> listMuxSignals, bool filter, bool stringOnly, int maxChannelCount)
    {
        var form1 = new SelectLogChannelsDialog(lh);
        CheckTreeView treeview = form1.GetChannelTree();

        // Remove selections if they exceed the requirements
        while (listMuxSignals.Count > maxChannelCount)
        {
            listMuxSignals.RemoveAt(listMuxSignals.Count - 1);
        }

        // Fill tree with MUX signals
        var dfc = new RealtimeDataPlotLogHandler(lh);
        dfc.FillChannelTreeView(ref treeview, listMuxSignals);

        foreach (TreeNode mweTreeView in treeview.Nodes)
        {
            foreach (TreeNode mweGroups in mweTreeView.Nodes)
            {
                if (mweGroups.Tag != null && mweGroups.Tag.GetType() == typeof(int))
                {
                    int group = (int)mweGroups.Tag;
                    foreach (int n1 in listMuxSignals)
                    {
                        if (n1 == group)
                        {
                            mweGroups.Checked = true;
                            if (mweTreeView.IsExpanded) break;
                            mweTreeView.Expand();
                            break;
                        }
                    }
                }
            }
        } // Level 3

        // Select first option in list
        if (treeview.Nodes.Count != 0)
        {
            treeview.SelectedNode = treeview.Nodes[0];
        }

        form1.GetChannelTree().Refresh();

        DialogResult retVal = DialogShadowHelper.ShowShadowedDialog(form1, null, 15, 0.5, 2, null, true);
        if (retVal == DialogResult.OK)
        {
            // The list is rebuilt in tree order, not in the user's click order. Any excess is
            // reported, then cut from the end.
            listMuxSignals.Clear();
            foreach (TreeNode mweTreeView in treeview.Nodes)
            {
                foreach (TreeNode mweGroups in mweTreeView.Nodes)
                {
                    if (mweGroups.Tag != null && mweGroups.Checked && mweGroups.Tag.GetType() == typeof(int))
                    {
                        int group = (int)mweGroups.Tag;
                        listMuxSignals.Add(group);
                    }
                } // Level 3
            } // Level 2 
            if (listMuxSignals.Count > maxChannelCount)
            {
                MessageBoxHelper.ShowMessage("Maximum " + maxChannelCount.ToString() + " data signals. Adjust your selection.", string.Empty, 
                    MessageBoxButtons.OK, MessageBoxIcon.Asterisk, string.Empty, string.Empty, string.Empty, null, null, null);
                while (listMuxSignals.Count > maxChannelCount)
                {
                    listMuxSignals.RemoveAt(listMuxSignals.Count - 1);
                }
            }
        }
        return retVal;
    }

    /// <summary>
    /// Example: depth 2 gives four spaces followed by "*- ".
    /// </summary>
    private string GetDepthSpace(int depth)
    {
        string retVal = string.Empty;
        int i = 0;
        while (i < depth)
        {
            retVal += "  ";
            i++;
        }
        return retVal + "*- ";
    }

    /// <summary>
    /// Walks backward so RemoveAt does not shift the nodes still to be checked. A node whose own
    /// text matches keeps its whole subtree. Otherwise its children are filtered, and it is removed
    /// if none of them matched by their own text.
    /// </summary>
    private bool FilterCandidatesRecursive(TreeNodeCollection nodes, string filter, int depth)
    {
        bool foundTop = false;
        for (int nodeIndex = nodes.Count - 1; nodeIndex >= 0; nodeIndex--)
        {
            bool foundMatchOnTop = false;
            if (nodes[nodeIndex].Text.ToLower().Contains(filter.ToLower()))
            {
                foundMatchOnTop = true;
                foundTop = true;
            }

            bool foundMatchInChildren = false;
            if (!foundMatchOnTop)
            {
                foundMatchInChildren = FilterCandidatesRecursive(nodes[nodeIndex].Nodes, filter, depth + 1);
            }

            if (!foundMatchInChildren && !foundMatchOnTop)
            {                    
                nodes.RemoveAt(nodeIndex);
            }
        }
        // True only when a node at this level matched by its own text. Matches further down keep
        // their direct parent but are not reported to the next level up.
        return foundTop;
    }

    #endregion

    private void Tim1_Tick(object sender, EventArgs e)
    {
        Timer tmr = (Timer)sender;
        tmr.Enabled = false;
        // Runs once: the timer is disabled on its first tick.
        bool unused = SearchTextBox.Focus();
    }

    private void SearchTextBox_TextChanged(object sender, EventArgs e)
    {
        // Stopping before starting resets the interval, so every keystroke pushes the rebuild
        // back.
        filterDelayTimer.Stop();
        filterDelayTimer.Start();
    }

    private void FilterDelayTimer_Tick(object sender, EventArgs e)
    {
        filterDelayTimer.Stop();
        Populate();
    }

    /// <summary>
    /// Nodes are paired by Text at each level. The first master node with a given text wins, and
    /// visible nodes without a master match are ignored. Master leaves take the visible check
    /// state, and master branches are descended into.
    /// </summary>
    private void TransferCheckedChannels(TreeNodeCollection source, TreeNodeCollection target)
    {
        Dictionary<string, TreeNode> sourceMap = new Dictionary<string, TreeNode>(source.Count);
        // Avoid possible dupes
        foreach (TreeNode node in source)
        {
            if (sourceMap.ContainsKey(node.Text))
                continue;
            sourceMap.Add(node.Text, node);
        }

        foreach (TreeNode node in target)
        {
            if (sourceMap.TryGetValue(node.Text, out TreeNode match))
            {
                if (match.Nodes.Count == 0)
                {
                    if (match.Checked != node.Checked)
                        match.Checked = node.Checked;
                }
                else
                {
                    TransferCheckedChannels(match.Nodes, node.Nodes);
                }
            }
        }
    }

    private void Populate()
    {
        // Saves the current visible checks first. Nodes hidden by the filter are absent from the
        // visible tree, so their master state stays untouched.
        TransferCheckedChannels(OriginalTreeview.Nodes, ResultTreeView.Nodes);

        string str = SearchTextBox.Text.Trim();
        bool isFiltering = str.Length > 0;

        ResultTreeView.BeginUpdate();
        try
        {
            ResultTreeView.Nodes.Clear();

            foreach (TreeNode item in OriginalTreeview.Nodes)
            {
                // An empty filter passes matchAll, so every node is copied and the tree keeps the
                // same order and shape as the master.
                TreeNode filtered = FilterTreeNode(item, str, !isFiltering);
                if (filtered != null)
                    ResultTreeView.Nodes.Add(filtered);
            }

            // When filtering, all matches are expanded to be seen. Otherwise the master's
            // expansion is restored by position, which works because the unfiltered copy has the
            // same shape.
            if (isFiltering)
                ResultTreeView.ExpandAll();
            else
                CopyExpandedState(OriginalTreeview.Nodes, ResultTreeView.Nodes);

            if (ResultTreeView.Nodes.Count > 0)
            {
                ResultTreeView.SelectedNode = ResultTreeView.Nodes[0];
                ResultTreeView.Nodes[0].EnsureVisible();
            }
        }
        finally
        {
            ResultTreeView.EndUpdate();
        }
    }

    /// <summary>
    /// Passes include down as matchAll, so everything under a matching node is kept. The copy is
    /// made lazily, so a node appears only if it or a descendant matches. Example: filter "rpm"
    /// with a group "Engine" holding "Engine RPM" and "Coolant" yields "Engine" with only "Engine
    /// RPM". With no match, the result is null.
    /// </summary>
    private static TreeNode FilterTreeNode(TreeNode node, string filter, bool matchAll)
    {
        bool include = matchAll || node.Text.IndexOf(filter, StringComparison.OrdinalIgnoreCase) >= 0;

        TreeNode copy = null;
        foreach (TreeNode child in node.Nodes)
        {
            TreeNode filteredChild = FilterTreeNode(child, filter, include);
            if (filteredChild != null)
            {
                if (copy == null)
                    copy = CopyNode(node);
                copy.Nodes.Add(filteredChild);
            }
        }

        if (copy == null && include)
            copy = CopyNode(node);

        return copy;
    }

    /// <summary>
    /// Copies only the listed properties and no children. Checked is included so the rebuilt view
    /// shows the current state.
    /// </summary>
    private static TreeNode CopyNode(TreeNode original) => new TreeNode(original.Text)
    {
        Name = original.Name,
        Tag = original.Tag,
        Checked = original.Checked,
        ImageIndex = original.ImageIndex,
        SelectedImageIndex = original.SelectedImageIndex,
        StateImageIndex = original.StateImageIndex,
        ToolTipText = original.ToolTipText,
        ForeColor = original.ForeColor
    };

    /// <summary>
    /// Pairs nodes by position and stops at the shorter collection, so it is only meaningful when
    /// both trees have the same layout.
    /// </summary>
    private static void CopyExpandedState(TreeNodeCollection original, TreeNodeCollection filter)
    {
        for (int i = 0; i < original.Count && i < filter.Count; i++)
        {
            if (original[i].IsExpanded)
                filter[i].Expand();
            CopyExpandedState(original[i].Nodes, filter[i].Nodes);
        }
    }

    /// <summary> 
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        // Only the designer container is disposed here; base.Dispose handles the form itself.
        if (disposing && (components != null))
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    #region Windows Form Designer generated code

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
        components = new Container();
        ComponentResourceManager resources = new ComponentResourceManager(typeof(SelectLogChannelsDialog));
        SearchTextBox = new TextBox();
        ResultTreeView = new CheckTreeView();
        CancelButton = new CaltaVex.DialogButton();
        OKButton = new CaltaVex.DialogButton();
        SuspendLayout();
        // 
        // SearchTextBox
        // 
        SearchTextBox.Location = new Point(26, 15);
        SearchTextBox.Name = "SearchTextBox";
        SearchTextBox.Size = new Size(127, 20);
        SearchTextBox.TabIndex = 1;
        // 
        // ResultTreeView
        // 
        ResultTreeView.BackColor = Color.FromArgb(25, 25, 25);
        ResultTreeView.BorderStyle = BorderStyle.None;
        ResultTreeView.UseStateCheckBoxes = true;
        ResultTreeView.ForeColor = Color.White;
        ResultTreeView.Location = new Point(13, 43);
        ResultTreeView.Name = "DataFieldTreeView";
        ResultTreeView.Size = new Size(294, 398);
        ResultTreeView.TabIndex = 0;
        // 
        // CancelButton
        // 
        CancelButton.BackColor = Color.FromArgb(220, 53, 69);
        CancelButton.NormalBackColor = Color.FromArgb(220, 53, 69);
        CancelButton.BorderColor = Color.FromArgb(228, 103, 116);
        CancelButton.ContentPadding = 1;
        CancelButton.CornerRadius = 4;
        CancelButton.BorderWidth = 0;
        CancelButton.Cursor = Cursors.Hand;
        CancelButton.FlatAppearance.BorderSize = 0;
        CancelButton.FlatAppearance.MouseDownBackColor = Color.FromArgb(237, 154, 163);
        CancelButton.FlatAppearance.MouseOverBackColor = Color.FromArgb(228, 103, 116);
        CancelButton.FlatStyle = FlatStyle.Flat;
        CancelButton.Font = new Font("Segoe UI", 8F, FontStyle.Bold, GraphicsUnit.Point, 0);
        CancelButton.ForeColor = Color.White;
        CancelButton.Location = new Point(156, 459);
        CancelButton.Name = "CancelButton";
        CancelButton.Size = new Size(75, 28);
        CancelButton.TabIndex = 2;
        CancelButton.Text = "Cancel";
        CancelButton.TextColor = Color.White;
        CancelButton.SetStyle(CaltaVex.DialogButton.ButtonStyle.CloseActive);
        CancelButton.UseVisualStyleBackColor = false;
        CancelButton.Click += CancelButton_Click;
        // 
        // OKButton
        // 
        OKButton.BackColor = Color.FromArgb(0, 192, 0);
        OKButton.NormalBackColor = Color.FromArgb(0, 192, 0);
        OKButton.BorderColor = Color.FromArgb(15, 255, 15);
        OKButton.ContentPadding = 1;
        OKButton.CornerRadius = 4;
        OKButton.BorderWidth = 0;
        OKButton.Cursor = Cursors.Hand;
        OKButton.FlatAppearance.BorderSize = 0;
        OKButton.FlatAppearance.MouseDownBackColor = Color.FromArgb(96, 255, 96);
        OKButton.FlatAppearance.MouseOverBackColor = Color.FromArgb(15, 255, 15);
        OKButton.FlatStyle = FlatStyle.Flat;
        OKButton.Font = new Font("Segoe UI", 8F, FontStyle.Bold, GraphicsUnit.Point, 0);
        OKButton.ForeColor = Color.White;
        OKButton.Location = new Point(237, 459);
        OKButton.Name = "OKButton";
        OKButton.Size = new Size(75, 28);
        OKButton.TabIndex = 0;
        OKButton.Text = "OK";
        OKButton.TextColor = Color.White;
        OKButton.SetStyle(CaltaVex.DialogButton.ButtonStyle.NormalActive);
        OKButton.UseVisualStyleBackColor = false;
        OKButton.Click += OkButtonClick;
        // 
        // SelectLogChannelsDialog
        // 
        AutoScaleDimensions = new SizeF(6F, 13F);
        AutoScaleMode = AutoScaleMode.Font;
        BackColor = Color.FromArgb(25, 25, 25);
        ClientSize = new Size(325, 500);
        Controls.Add(SearchTextBox);
        Controls.Add(ResultTreeView);
        Controls.Add(CancelButton);
        Controls.Add(OKButton);
        Icon = ((Icon)(resources.GetObject("$this.Icon")));
        Name = "DataFieldChooser";
        Text = "Add Data Field";
        KeyDown += (_, p) =>
        {
            if (p.KeyCode == Keys.Escape && !SearchTextBox.Focused)
            {
                p.Handled = true;
                DialogResult = DialogResult.Cancel;
                Close();
            }
        };
        ResumeLayout(false);
        PerformLayout();
    }
    #endregion
}
