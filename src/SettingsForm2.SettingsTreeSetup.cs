/*
 * Sets up the settings window's layout and navigation tree. detailControl is taken off the form
 * and set to fill and scroll inside its container, while ContentPanel takes over its old bounds. A
 * title label hides itself whenever its text is empty. The tree gets an image list of eight keyed
 * bitmaps, then a root node for detailControl, the nodes from BuildTree, and a second top-level
 * node holding three panels and two groups of pages. WireSixAndThreeSettingsUpdates is called
 * last, after every page is in the tree.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

public sealed partial class SettingsForm2 : Form
{
    private void InitializeLayout()
    {
        // Anchor is cleared before the new bounds are applied and restored afterwards, so the
        // anchor distances are measured from the copied position and size.
        this.ContentPanel.Anchor = AnchorStyles.None;
        this.ContentPanel.Location = this.detailControl.Location;
        this.ContentPanel.Size = this.detailControl.Size;
        this.ContentPanel.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
        this.ContentPanel.TabIndex = 1;
        // With Location reset to zero and Dock set to Fill, detailControl takes the whole area of
        // whatever container holds it and scrolls when its content is larger.
        this.Controls.Remove(this.detailControl);
        this.detailControl.Location = new Point(0, 0);
        this.detailControl.AutoScroll = true;
        this.detailControl.Dock = DockStyle.Fill;
        this.ContentPanel.SizeChanged += this.ResizeHeaderPanel;
        this.TitleLabel = new Label
        {
            Text = string.Empty,
            ForeColor = Color.White,
            AutoSize = false,
            Font = new Font(StringLookup.GetString(-766021353), 10f, FontStyle.Bold)
        };
        // Shows the label only while its text is non-empty.
        this.TitleLabel.TextChanged += delegate (object sender, EventArgs e)
        {
            this.TitleLabel.Visible = !string.IsNullOrEmpty(this.TitleLabel.Text);
        };
        this.Controls.Add(this.TitleLabel);
        // Each image is stored under a key from StringLookup; nodes choose their icon by key, as
        // rootNode does with the first one.
        ImageList imageList = new ImageList();
        imageList.ColorDepth = ColorDepth.Depth32Bit;
		imageList.Images.Add(StringLookup.GetString(-766495255), ImageResources.GetBitmap53());
		imageList.Images.Add(StringLookup.GetString(-766495260), ImageResources.GetBitmap46());
		imageList.Images.Add(StringLookup.GetString(-766495233), ImageResources.GetBitmap82());
		imageList.Images.Add(StringLookup.GetString(-766495351), ImageResources.GetBitmap72());
		imageList.Images.Add(StringLookup.GetString(-766036356), ImageResources.GetBitmap78());
		imageList.Images.Add(StringLookup.GetString(-766032242), ImageResources.GetBitmap45());
		imageList.Images.Add(StringLookup.GetString(-766495355), ImageResources.GetBitmap31());
		imageList.Images.Add(StringLookup.GetString(-766495329), ImageResources.GetBitmap81());
		this.navigationTree.ImageList = imageList;
		this.rootNode = this.AddTreeNode(this.detailControl, this.navigationTree.Nodes);
		this.rootNode.ImageKey = StringLookup.GetString(-766495255);
		this.navigationTree.SelectedNode = this.navigationTree.Nodes[0];
		this.BuildTree();
		// A second top-level node that parents the load, tuning and config panels and the two page
		// groups below.
		TreeNode treeNode = new TreeNode(StringLookup.GetString(-766495318));
		this.navigationTree.Nodes.Add(treeNode);
		this.BuildLoadPanel(treeNode);
		this.BuildTuningPanel(treeNode);
		this.BuildConfigPanel(treeNode);
		// Name, Text and Tag all get the same string.
		TreeNode firstGroupNode = new TreeNode();
		firstGroupNode.Name = StringLookup.GetString(-766495321);
		firstGroupNode.Text = StringLookup.GetString(-766495321);
		firstGroupNode.Tag = StringLookup.GetString(-766495321);
		treeNode.Nodes.Add(firstGroupNode);
		this.AddSeriesAPage(firstGroupNode);
		this.AddSeriesBPage(firstGroupNode);
		this.AddSeriesCPage(firstGroupNode);
		// Indices 4 through 9 add six more pages to this group.
		this.AddIndexedSeriesAPage(firstGroupNode, 4);
		this.AddIndexedSeriesAPage(firstGroupNode, 5);
		this.AddIndexedSeriesAPage(firstGroupNode, 6);
		this.AddIndexedSeriesAPage(firstGroupNode, 7);
		this.AddIndexedSeriesAPage(firstGroupNode, 8);
		this.AddIndexedSeriesAPage(firstGroupNode, 9);
		TreeNode secondGroupNode = new TreeNode();
		secondGroupNode.Name = StringLookup.GetString(-766495153);
		secondGroupNode.Text = StringLookup.GetString(-766495153);
		secondGroupNode.Tag = StringLookup.GetString(-766495153);
		treeNode.Nodes.Add(secondGroupNode);
		this.AddSeriesDPage(secondGroupNode);
		this.AddSeriesEPage(secondGroupNode);
		this.AddSeriesFPage(secondGroupNode);
		// Indices 4 through 6 add three more pages to this group.
		this.AddIndexedSeriesCPage(secondGroupNode, 4);
		this.AddIndexedSeriesCPage(secondGroupNode, 5);
		this.AddIndexedSeriesCPage(secondGroupNode, 6);
		this.WireSixAndThreeSettingsUpdates();
	}

	private void AddNode(IndexedTreeNode node)
	{
		this.navigationTree.Nodes.Add(node);
		// Index is read after the add, so it is the node's position in the tree's top level; with
		// two top-level nodes already present, it is 2.
		node.SetIndex(node.Index);
	}
}
