/*
 * Builds the form's settings tree. Each page is listed in settingsPanelList and gets a node whose
 * Name and Tag hold the page name. AddAllSettingsPages first moves the main page into
 * panelSettingsContainer and sets up the icons. It then adds the main node, calls
 * AddSettingsPages, and builds a Tuning folder with subfolders for the extra fuel and ignition
 * tables. UpdateTreeViewNames later walks every node to refresh its name.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Collections.Generic;
using FenleLin.ECUGuiCtrl;
using TelveFen;
using System.Drawing.Imaging;
using System.IO.Compression;

namespace main
{
	public partial class Main : System.Windows.Forms.Form
	{
		void UpdateTreeViewNames()
		{
			List<TreeNode> nodes = ECUStatic.GetAllNodes(treeView_ECUTuning);
			TreeView1_AutoEndUpdateSet();
			foreach (TreeNode treeNode in nodes)
				UpdateTreeNodeName(treeNode);
		}

		TreeNode AddSettingsPage(CaltaVex.SettingsPanelPage newPage, TreeNodeCollection treeNodeCollection)
		{
			// The page is listed before its node exists, so the list keeps the order in which
			// pages were added.
			settingsPanelList.Add(newPage);

			TreeNodeExt treeNode = new TreeNodeExt();
			treeNode.Name = newPage.Name;
			treeNode.Text = newPage.DisplayName;
			treeNode.Tag = newPage.Name;
			treeNodeCollection.Add(treeNode);
			// Saves the position the node got when added, for example 0 for the first root node.
			treeNode.AddedIndex = treeNode.Index;

			return treeNode;
		}

		/// <summary>
		/// Overload for child nodes: it takes the parent's icons and links the page to its node
		/// through MyTreeNode, which the root overload does not do.
		/// </summary>
		TreeNode AddSettingsPage(CaltaVex.SettingsPanelPage newPage, TreeNode treeNodeParent)
		{
			TreeNode treeNode = AddSettingsPage(newPage, treeNodeParent.Nodes);
			treeNode.ImageKey = treeNodeParent.ImageKey;
			treeNode.SelectedImageKey = treeNodeParent.SelectedImageKey;
			newPage.MyTreeNode = treeNode;

			return treeNode;
		}

		void AddAllSettingsPages()
		{
			// The container takes the main page's designer position and size, then is anchored on
			// all sides so it stretches with the form.
			panelSettingsContainer.Anchor = AnchorStyles.None;
			panelSettingsContainer.Location = settingsPanelPage_Main.Location;
			panelSettingsContainer.Size = settingsPanelPage_Main.Size;
			panelSettingsContainer.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			panelSettingsContainer.TabIndex = 1;

			this.Controls.Remove(settingsPanelPage_Main);

			settingsPanelPage_Main.Location = new Point(0, 0);
			settingsPanelPage_Main.AutoScroll = true;
			settingsPanelPage_Main.Dock = DockStyle.Fill;

			panelSettingsContainer.SizeChanged += delegate(object o, EventArgs ea) {

				// Zero width is skipped. Otherwise the right edge is pulled to the parent's edge:
				// with a parent width of 800 and Left of 200, Width becomes 600.
				if (panelSettingsContainer.Width != 0 && panelSettingsContainer.Right != panelSettingsContainer.Parent.ClientRectangle.Width)
				{
					//set width in order to dock correctly
					panelSettingsContainer.Width = panelSettingsContainer.Parent.ClientRectangle.Width - panelSettingsContainer.Left;
				}

			};

			ImageList imageList = new ImageList();
			// 32-bit depth keeps the icons' transparency. The string keys are the names used by
			// ImageKey.
			imageList.ColorDepth = ColorDepth.Depth32Bit;
			imageList.Images.Add("main", FenleLin.Properties.Resources.FenleLin16);
			imageList.Images.Add("fuel", FenleLin.Properties.Resources.injector);
			imageList.Images.Add("ign", FenleLin.Properties.Resources.Spark_Plug_16);
			imageList.Images.Add("limit", FenleLin.Properties.Resources.Restriction_Shield_16);
			imageList.Images.Add("config", FenleLin.Properties.Resources.Settings_16);
			imageList.Images.Add("in", FenleLin.Properties.Resources.Import_16);
			imageList.Images.Add("out", FenleLin.Properties.Resources.Export_16);
			imageList.Images.Add("diag", FenleLin.Properties.Resources.Sonometer_16);
			treeView_ECUTuning.ImageList = imageList;

			TreeNode treeNodeMain = AddSettingsPage(settingsPanelPage_Main,treeView_ECUTuning.Nodes);
			treeNodeMain.ImageKey = "main";
			// Nodes[0] is the main node only if the tree was empty before this call.
			treeView_ECUTuning.SelectedNode = treeView_ECUTuning.Nodes[0];

			AddSettingsPages();

			// This folder is a plain TreeNode with no page in settingsPanelList and no icon key.
			TreeNode treeNodeFuelTuning = new TreeNode("Tuning");
			treeView_ECUTuning.Nodes.Add(treeNodeFuelTuning);
			AddTuningPage_VETable(treeNodeFuelTuning);
			AddTuningPage_LambdaTable(treeNodeFuelTuning);
			AddTuningPage_IgnAngleTable(treeNodeFuelTuning);
			
			//add folder for extra fuel tables
			TreeNode treeNodeExtraFuelTuning = new TreeNode();
			treeNodeExtraFuelTuning.Name = "Extra fuel tables";
			treeNodeExtraFuelTuning.Text = "Extra fuel tables";
			treeNodeExtraFuelTuning.Tag = "Extra fuel tables";
			treeNodeFuelTuning.Nodes.Add(treeNodeExtraFuelTuning);
			AddSettingsPage_ExtraFuelTable1Settings(treeNodeExtraFuelTuning);
			AddSettingsPage_ExtraFuelTable2Settings(treeNodeExtraFuelTuning);
			AddSettingsPage_ExtraFuelTable3Settings(treeNodeExtraFuelTuning);

			//add folder for extra ignition tables
			TreeNode treeNodeExtraIgnTuning = new TreeNode();
			treeNodeExtraIgnTuning.Name = "Extra ignition tables";
			treeNodeExtraIgnTuning.Text = "Extra ignition tables";
			treeNodeExtraIgnTuning.Tag = "Extra ignition tables";
			treeNodeFuelTuning.Nodes.Add(treeNodeExtraIgnTuning);
			AddSettingsPage_ExtraIgnTable1Settings(treeNodeExtraIgnTuning);
			AddSettingsPage_ExtraIgnTable2Settings(treeNodeExtraIgnTuning);
			AddSettingsPage_ExtraIgnTable3Settings(treeNodeExtraIgnTuning);
			// Runs only after all six extra table pages exist.
			ExtraFuelIgnTablesHandleNames();
		}

		/// <summary>
		/// Adds a node built elsewhere at the root and saves its index the same way AddSettingsPage
		/// does, but without listing a page.
		/// </summary>
		void AddMainSettingsNode(TreeNodeExt mainNode)
		{
			treeView_ECUTuning.Nodes.Add(mainNode);
			mainNode.AddedIndex = mainNode.Index;
		}
}
}
