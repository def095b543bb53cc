/*
 * Draws its own checkbox glyphs as state images on a tree view, replacing the native checkboxes,
 * so nodes can show checked, unchecked, mixed and disabled states. Each node's StateImageIndex
 * stores its check state, with an offset of 3 for dimmed channel groups. Checking a node through a
 * click, Space or code raises AfterCheck, which pushes the value down the subtree and recomputes
 * each ancestor from its children. suppressCheckEvents stops the Checked writes made during that
 * work from starting propagation again. Refresh re-applies the image indexes whenever the layout,
 * the handle or the expansion changes.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using System.ComponentModel;

public sealed class CheckTreeView : TreeView
{
    private readonly ImageList checkImages;
    private bool showCheckBoxes;
    private bool suppressCheckEvents;
    private bool triState = true;

    public CheckTreeView()
    {
        int itemHeight = ScaleManager.ScaleInt(16);
        // item height and checkbox image are scaled together.
        ItemHeight = itemHeight;

        DrawMode = TreeViewDrawMode.OwnerDrawText;
        // Native checkboxes stay off because check state is shown only through StateImageList.
        CheckBoxes = false;

        checkImages = new ImageList
        {
            ImageSize = new Size(itemHeight, itemHeight),
            ColorDepth = ColorDepth.Depth32Bit,
            TransparentColor = Color.Transparent
        };
        // The array order sets the image indexes: 0 unchecked, 1 checked, 2 mixed, then the same
        // three disabled at 3 to 5. GetCheckState and SetCheckState rely on this layout.
        CheckBoxState[] states = new[]
        {
            CheckBoxState.UncheckedNormal,
            CheckBoxState.CheckedNormal,
            CheckBoxState.MixedNormal,
            CheckBoxState.UncheckedDisabled,
            CheckBoxState.CheckedDisabled,
            CheckBoxState.MixedDisabled,
        };
        foreach (var state in states)
        {
            using var bitmap = new Bitmap(itemHeight, itemHeight);
            {
                using var graphics = Graphics.FromImage(bitmap);
                {
                    graphics.Clear(Color.Transparent);
                    var glyphSize = CheckBoxRenderer.GetGlyphSize(graphics, state);
                    // Centres the glyph in the square and clamps the offset at 0 if the glyph is
                    // larger. Example: height 16 and glyph 13 give an offset of (16-13)/2 = 1.
                    var origin = new Point(Math.Max(0, (itemHeight - glyphSize.Width) / 2), Math.Max(0, (itemHeight - glyphSize.Height) / 2));
                    CheckBoxRenderer.DrawCheckBox(graphics, origin, state);
                }
                checkImages.Images.Add(bitmap);
                _ = checkImages.Handle;
            }
        }
    }

    [Category("Appearance"), DefaultValue(false), Description("Sets tree view to display checkboxes or not.")]
    public bool UseStateCheckBoxes
    {
        get
        {
            return showCheckBoxes;
        }
        set
        {
            // Native checkboxes are forced off even when enabling, because the images take their
            // place; Refresh then re-syncs every node's index.
            showCheckBoxes = value;
            CheckBoxes = false;
            StateImageList = value ? checkImages : null;
            Refresh();
        }
    }

    [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public ImageList CheckImageList
    {
        get
        {
            return StateImageList;
        }
        set
        {
            StateImageList = value;
        }
    }

    [Category("Appearance"), DefaultValue(true), Description("Sets tree view to use tri-state checkboxes or not.")]
    public bool UseTriStateCheckBoxes
    {
        get
        {
            return triState;
        }
        set
        {
            // Skips the full recalculation when the value does not change.
            if (triState == value)
            {
                return;
            }
            triState = value;
            RecalculateStates();
            Refresh();
        }
    }

    private static bool IsDisabledNode(TreeNode node)
    {
        return node is ChannelGroupNode group && group.IsDimmed;
    }

    private static int GetCheckState(TreeNode node)
    {
        // Indexes 0 to 5 map to 0 unchecked, 1 checked or 2 mixed, whether disabled or not; for
        // example 5 gives 2. Any other index falls back to Checked.
        var index = node.StateImageIndex;
        if ((index >= 0) && (index < 6))
        {
            return index % 3;
        }
        return node.Checked ? 1 : 0;
    }

    private static void SetCheckState(TreeNode node, int state)
    {
        // Adds the disabled offset, so for example a mixed state (2) on a dimmed group is stored
        // as 5.
        var index = state + (IsDisabledNode(node) ? 3 : 0);
        if (node.StateImageIndex != index)
        {
            node.StateImageIndex = index;
        }
    }

    /// <summary>
    /// Walks the subtree depth-first with a stack and returns it in pre-order, with the root first.
    /// Every node comes before all of its descendants, so walking the list backwards handles
    /// children before parents.
    /// </summary>
    private static List<TreeNode> CollectSubtree(TreeNode root)
    {
        var result = new List<TreeNode>();
        var stack = new Stack<TreeNode>();
        stack.Push(root);
        while (stack.Count > 0)
        {
            var current = stack.Pop();
            result.Add(current);
            foreach (TreeNode child in current.Nodes)
            {
                stack.Push(child);
            }
        }
        return result;
    }

    public override void Refresh()
    {
        // Skips the sync while the image list has not yet been built during construction.
        // Otherwise it re-stores each node's state with the current disabled offset, so a node
        // that becomes dimmed or undimmed switches image set and keeps checked or mixed.
        if (checkImages is not null)
        {
            foreach (TreeNode root in Nodes)
            {
                foreach (var node in CollectSubtree(root))
                {
                    var state = GetCheckState(node);
                    SetCheckState(node, state);
                }
            }
        }
        base.Refresh();
    }

    public string GetNodeDisplayText(TreeNode treeNode)
    {
        var node = treeNode;
        return node is ChannelGroupNode group ? group.GetDescription() : null;
    }

    protected override void OnHandleCreated(EventArgs e)
    {
        base.OnHandleCreated(e);
        Refresh();
    }

    protected override void OnLayout(LayoutEventArgs e)
    {
        base.OnLayout(e);
        Refresh();
    }

    protected override void OnAfterExpand(TreeViewEventArgs e)
    {
        base.OnAfterExpand(e);
        Refresh();
    }

    protected override void OnBeforeCheck(TreeViewCancelEventArgs e)
    {
        base.OnBeforeCheck(e);
        // Cancelling here stops any change to Checked on a dimmed group, whether it comes from the
        // user or from code.
        if (IsDisabledNode(e.Node))
        {
            e.Cancel = true;
        }
    }

    protected override void OnAfterCheck(TreeViewEventArgs e)
    {
        base.OnAfterCheck(e);
        // Propagation sets Checked itself, and the flag keeps those changes from starting
        // propagation again.
        if (!suppressCheckEvents)
        {
            PropagateCheck(e.Node, e.Node.Checked);
        }
    }

    protected override void OnNodeMouseClick(TreeNodeMouseClickEventArgs e)
    {
        base.OnNodeMouseClick(e);
        if (!UseStateCheckBoxes || (e.Button != MouseButtons.Left) || IsDisabledNode(e.Node))
        {
            return;
        }
        var hit = HitTest(e.Location);
        // A click on the glyph toggles any node. A click on the label toggles only leaf nodes, so
        // a click on a parent's label just selects it.
        var onStateImage = (hit.Location & TreeViewHitTestLocations.StateImage) != 0;
        var onLeafLabel = (e.Node.Nodes.Count == 0) && ((hit.Location & TreeViewHitTestLocations.Label) != 0);
        if (onStateImage || onLeafLabel)
        {
            e.Node.Checked = !e.Node.Checked;
        }
    }

    protected override void OnKeyDown(KeyEventArgs e)
    {
        base.OnKeyDown(e);
        if (e.Handled || !UseStateCheckBoxes || (e.KeyCode != Keys.Space) || (SelectedNode is null))
        {
            return;
        }
        // Space is marked handled even on a dimmed node, so the default handling never toggles it.
        e.Handled = true;
        e.SuppressKeyPress = true;
        if (!IsDisabledNode(SelectedNode))
        {
            SelectedNode.Checked = !SelectedNode.Checked;
        }
    }

    private void PropagateCheck(TreeNode node, bool isChecked)
    {
        if (IsDisabledNode(node))
        {
            return;
        }
        suppressCheckEvents = true;
        BeginUpdate();
        try
        {
            // Enabled nodes in the subtree take the new value. Dimmed ones keep theirs, which can
            // leave a parent mixed: checking a parent whose only other child is dimmed and
            // unchecked gives state 2 in tri-state mode or 1 in two-state mode.
            foreach (TreeNode item in CollectSubtree(node))
            {
                if (!IsDisabledNode(item))
                {
                    item.Checked = isChecked;
                    SetCheckState(item, item.Checked ? 1 : 0);
                }
            }
            // Nodes are recomputed in reverse pre-order, so each child is final before its parent
            // reads it. After that the walk climbs through the ancestors.
            var subtree = CollectSubtree(node);
            for (var i = subtree.Count - 1; i >= 0; i--)
            {
                UpdateNodeState(subtree[i]);
            }
            for (var parent = node.Parent; parent is not null; parent = parent.Parent)
            {
                UpdateNodeState(parent);
            }
        }
        finally
        {
            suppressCheckEvents = false;
            EndUpdate();
        }
        Invalidate();
    }

    private void UpdateNodeState(TreeNode node)
    {
        if (IsDisabledNode(node))
        {
            // A dimmed node keeps its stored state and only gets the disabled offset.
            SetCheckState(node, GetCheckState(node));
            return;
        }
        if (node.Nodes.Count == 0)
        {
            SetCheckState(node, node.Checked ? 1 : 0);
            return;
        }
        var allChecked = true;
        var allUnchecked = true;
        // The children's states combine as all checked to 1, all unchecked to 0, and anything
        // else, including a mixed child, to mixed.
        foreach (TreeNode child in node.Nodes)
        {
            var childState = GetCheckState(child);
            allChecked &= (childState == 1);
            allUnchecked &= (childState == 0);
        }
        int state;
        if (allChecked)
        {
            state = 1;
        }
        else if (allUnchecked)
        {
            state = 0;
        }
        else
        {
            state = UseTriStateCheckBoxes ? 2 : 1; // tri-state mixed (2) or two-state checked (1)
        }
        node.Checked = (state != 0); // 1 or 2
        if (node.Checked != (state != 0))
        {
            state = node.Checked ? 1 : 0;
        }
        SetCheckState(node, state);
    }

    private void RecalculateStates()
    {
        // Restores the earlier value instead of clearing it, so a call made while the flag is
        // already set leaves it set.
        var previous = suppressCheckEvents;
        suppressCheckEvents = true;
        BeginUpdate();
        try
        {
            foreach (TreeNode root in Nodes)
            {
                var subtree = CollectSubtree(root);
                for (var i = subtree.Count - 1; i >= 0; i--)
                {
                    UpdateNodeState(subtree[i]);
                }
            }
        }
        finally
        {
            suppressCheckEvents = previous;
            EndUpdate();
        }
    }

    protected override void OnDrawNode(DrawTreeNodeEventArgs e)
    {
        if (!IsDisabledNode(e.Node))
        {
            e.DrawDefault = true;
            base.OnDrawNode(e);
            return;
        }

        // Dimmed nodes are painted by hand: background, grey text, and a focus rectangle.
        e.DrawDefault = false;

        Color background;
        // A selected row gets the highlight colour when the view is focused. When it is unfocused
        // with HideSelection off, it gets the control colour.
        if (((e.State & TreeNodeStates.Selected) != 0) && (Focused || !HideSelection))
        {
            background = Focused ? SystemColors.Highlight : SystemColors.Control;
        }
        else
        {
            background = e.Node.BackColor.IsEmpty ? BackColor : e.Node.BackColor;
        }

        {
            using var brush = new SolidBrush(background);
            e.Graphics.FillRectangle(brush, e.Bounds);
        }
        var flags = TextFormatFlags.NoPrefix | TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter | TextFormatFlags.NoPadding;
        if (RightToLeft == RightToLeft.Yes)
        {
            flags |= TextFormatFlags.Right | TextFormatFlags.RightToLeft;
        }
        TextRenderer.DrawText(
            e.Graphics,
            e.Node.Text,
            e.Node.NodeFont ?? Font,
            e.Bounds,
            SystemColors.GrayText,
            flags);
        if (Focused && ShowFocusCues && ((e.State & TreeNodeStates.Focused) != 0))
        {
            ControlPaint.DrawFocusRectangle(
                e.Graphics,
                e.Bounds,
                SystemColors.GrayText,
                background);
        }
        base.OnDrawNode(e);
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            // The control builds the glyph image list itself, so it disposes of it.
            if (checkImages is not null)
            {
                checkImages.Dispose();
            }
        }
        base.Dispose(disposing);
    }
}
