using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.IO.Ports;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Text.Json;


using FenleLin.Dialogs;

public sealed partial class SettingsForm2 : Form
{
    private void InitializeComponent()
    {
        components = new System.ComponentModel.Container();
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SettingsForm2));
        FenleLin.Dialogs.LogPageGraphSetup logPageGraphSetup1 = new FenleLin.Dialogs.LogPageGraphSetup();
        FenleLin.Dialogs.LogPageGraphSetup logPageGraphSetup2 = new FenleLin.Dialogs.LogPageGraphSetup();
        statusTextLabel = new System.Windows.Forms.Label();
        errorLabel = new System.Windows.Forms.Label();
        pendingSelectionLabel = new System.Windows.Forms.Label();
        helpProvider = new System.Windows.Forms.HelpProvider();
        infoToolTip = new System.Windows.Forms.ToolTip(components);
        versionCheckButton = new System.Windows.Forms.Button();
        openFileButton = new System.Windows.Forms.Button();
        primaryOverlayButton = new System.Windows.Forms.Button();
        asyncLoadButton = new System.Windows.Forms.Button();
        menuButton = new System.Windows.Forms.Button();
        actionButton = new System.Windows.Forms.Button();
        tertiaryOverlayButton = new System.Windows.Forms.Button();
        backgroundPanel = new System.Windows.Forms.Button();
        loadSettingsButton = new System.Windows.Forms.Button();
        spacerPanel = new System.Windows.Forms.Panel();
        spareInfoTabPage = new System.Windows.Forms.TabPage();
        spareInfoLabel4 = new System.Windows.Forms.Label();
        spareInfoLabel3 = new System.Windows.Forms.Label();
        spareInfoLabel2 = new System.Windows.Forms.Label();
        spareInfoLabel1 = new System.Windows.Forms.Label();
        bottomSplitter = new System.Windows.Forms.Splitter();
        rightDetailPanel = new System.Windows.Forms.Panel();
        rightSplitter = new System.Windows.Forms.Splitter();
        treePanel = new System.Windows.Forms.Panel();
        oldLayoutPanel = new System.Windows.Forms.Panel();
        mainLayout = new System.Windows.Forms.TableLayoutPanel();
        headerLayout = new System.Windows.Forms.TableLayoutPanel();
        headerPictureBox = new System.Windows.Forms.PictureBox();
        toolbarPanel = new System.Windows.Forms.Panel();
        logoPictureBox = new System.Windows.Forms.PictureBox();
        navigationPanel = new System.Windows.Forms.Panel();
        columnSplitterPanel = new System.Windows.Forms.Panel();
        navigationTabPanel = new System.Windows.Forms.Panel();
        lowerPanel = new System.Windows.Forms.Panel();
        lowerSplitterPanel = new System.Windows.Forms.Panel();
        leftPanel = new System.Windows.Forms.Panel();
        leftPanel2 = new System.Windows.Forms.Panel();
        rightPanel = new System.Windows.Forms.Panel();
        StatusLabel = new RoundedGradientLabel();
        bottomStatusLabel = new StyledTabControl();
        navigationTabPage = new System.Windows.Forms.TabPage();
        navigationTree = new ScrollableTreeView();
        diagnosticsTabPage = new System.Windows.Forms.TabPage();
        diagnosticsTreeView = new System.Windows.Forms.TreeView();
        tabControl = new StyledTabControl();
        bottomTabPage = new System.Windows.Forms.TabPage();
        channelTabControl = new StyledTabControl();
        graphTabPage = new System.Windows.Forms.TabPage();
        graphCollection = new DataChartControl();
        channelListTabPage = new System.Windows.Forms.TabPage();
        displayPanel = new ChannelListControl();
        infoTabPage = new System.Windows.Forms.TabPage();
        infoLabel4 = new System.Windows.Forms.Label();
        infoLabel3 = new System.Windows.Forms.Label();
        infoLabel2 = new System.Windows.Forms.Label();
        infoLabel1 = new System.Windows.Forms.Label();
        detailControl = new DataPanel();
        moreInfoLabel = new System.Windows.Forms.Label();
        featureSelector = new SettingComboBox2();
        featureLabel = new System.Windows.Forms.Label();
        ecuTypeSelector = new SettingComboBox2();
        ecuTypeLabel = new System.Windows.Forms.Label();
        helpLinkLabel = new System.Windows.Forms.LinkLabel();
        versionLabel = new System.Windows.Forms.Label();
        rightDataPanel = new DataPanel();
        rightFeatureSelector = new SettingComboBox2();
        rightFeatureLabel = new System.Windows.Forms.Label();
        rightEcuTypeSelector = new SettingComboBox2();
        rightEcuTypeLabel = new System.Windows.Forms.Label();
        rightHelpLink = new System.Windows.Forms.LinkLabel();
        rightVersionLabel = new System.Windows.Forms.Label();
        treeTabControl = new StyledTabControl();
        settingsTabPage = new System.Windows.Forms.TabPage();
        settingsTreeView = new System.Windows.Forms.TreeView();
        channelsTabPage = new System.Windows.Forms.TabPage();
        channelTreeView = new System.Windows.Forms.TreeView();
        helpTabControl = new StyledTabControl();
        helpTabPage = new System.Windows.Forms.TabPage();
        helpTextControl = new LinkedTextControl();
        spareTabControl = new StyledTabControl();
        spareGraphTabPage = new System.Windows.Forms.TabPage();
        spareSplitter = new System.Windows.Forms.Splitter();
        spareChart = new DataChartControl();
        spareChannelsTabPage = new System.Windows.Forms.TabPage();
        spareChannelList = new ChannelListControl();
        spareInfoTabPage.SuspendLayout();
        rightDetailPanel.SuspendLayout();
        treePanel.SuspendLayout();
        oldLayoutPanel.SuspendLayout();
        mainLayout.SuspendLayout();
        headerLayout.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)(headerPictureBox)).BeginInit();
        toolbarPanel.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)(logoPictureBox)).BeginInit();
        navigationPanel.SuspendLayout();
        navigationTabPanel.SuspendLayout();
        lowerPanel.SuspendLayout();
        leftPanel.SuspendLayout();
        rightPanel.SuspendLayout();
        bottomStatusLabel.SuspendLayout();
        navigationTabPage.SuspendLayout();
        diagnosticsTabPage.SuspendLayout();
        tabControl.SuspendLayout();
        channelTabControl.SuspendLayout();
        graphTabPage.SuspendLayout();
        channelListTabPage.SuspendLayout();
        infoTabPage.SuspendLayout();
        detailControl.SuspendLayout();
        rightDataPanel.SuspendLayout();
        treeTabControl.SuspendLayout();
        settingsTabPage.SuspendLayout();
        channelsTabPage.SuspendLayout();
        helpTabControl.SuspendLayout();
        helpTabPage.SuspendLayout();
        spareTabControl.SuspendLayout();
        spareGraphTabPage.SuspendLayout();
        spareChannelsTabPage.SuspendLayout();
        SuspendLayout();
        // 
        // statusTextLabel
        // 
        statusTextLabel.BackColor = System.Drawing.Color.Transparent;
        statusTextLabel.Dock = System.Windows.Forms.DockStyle.Fill;
        statusTextLabel.Font = new System.Drawing.Font(StringLookup.GetString(-766021353), 9F);
        statusTextLabel.ForeColor = System.Drawing.Color.White;
        statusTextLabel.Location = new System.Drawing.Point(678, 0);
        statusTextLabel.Name = StringLookup.GetString(-766468844);
        statusTextLabel.Size = new System.Drawing.Size(194, 16);
        statusTextLabel.TabIndex = 49;
        statusTextLabel.Text = StringLookup.GetString(-766468825);
        statusTextLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
        statusTextLabel.Click += new System.EventHandler(OnStatusChanged);
        // 
        // errorLabel
        // 
        errorLabel.BackColor = System.Drawing.Color.Transparent;
        errorLabel.Dock = System.Windows.Forms.DockStyle.Fill;
        errorLabel.Font = new System.Drawing.Font(StringLookup.GetString(-766021353), 9F);
        errorLabel.ForeColor = System.Drawing.Color.White;
        errorLabel.Location = new System.Drawing.Point(478, 16);
        errorLabel.Name = StringLookup.GetString(-766468664);
        errorLabel.Size = new System.Drawing.Size(194, 17);
        errorLabel.TabIndex = 48;
        errorLabel.Text = StringLookup.GetString(-766480377);
        errorLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
        errorLabel.Click += new System.EventHandler(OnErrorRequested);
        // 
        // pendingSelectionLabel
        // 
        pendingSelectionLabel.BackColor = System.Drawing.Color.Transparent;
        pendingSelectionLabel.Dock = System.Windows.Forms.DockStyle.Fill;
        pendingSelectionLabel.Font = new System.Drawing.Font(StringLookup.GetString(-766021353), 9F);
        pendingSelectionLabel.ForeColor = System.Drawing.Color.White;
        pendingSelectionLabel.Location = new System.Drawing.Point(478, 0);
        pendingSelectionLabel.Name = StringLookup.GetString(-766468654);
        pendingSelectionLabel.Size = new System.Drawing.Size(194, 16);
        pendingSelectionLabel.TabIndex = 46;
        pendingSelectionLabel.Text = StringLookup.GetString(-766468636);
        pendingSelectionLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
        pendingSelectionLabel.Click += new System.EventHandler(HandlePendingSelection);
        // 
        // helpProvider
        // 
        helpProvider.HelpNamespace = "";
        // 
        // infoToolTip
        // 
        infoToolTip.BackColor = System.Drawing.Color.White;
        infoToolTip.ForeColor = System.Drawing.Color.Black;
        // 
        // versionCheckButton
        // 
        versionCheckButton.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom))));
        versionCheckButton.BackColor = System.Drawing.Color.Black;
        versionCheckButton.BackgroundImage = (System.Drawing.Image)(resources.GetObject(StringLookup.GetString(-766191758)));
        versionCheckButton.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
        versionCheckButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
        versionCheckButton.Location = new System.Drawing.Point(218, 5);
        versionCheckButton.Name = StringLookup.GetString(-766468620);
        versionCheckButton.Size = new System.Drawing.Size(36, 24);
        versionCheckButton.TabIndex = 6;
        infoToolTip.SetToolTip(versionCheckButton, StringLookup.GetString(-766468708));
        versionCheckButton.UseVisualStyleBackColor = false;
        versionCheckButton.Click += new System.EventHandler(delegate (System.Object e, System.EventArgs p)
        {
            CheckEcuVersion();
        });
        // 
        // openFileButton
        // 
        openFileButton.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom))));
        openFileButton.BackColor = System.Drawing.Color.Black;
        openFileButton.BackgroundImage = (System.Drawing.Image)(resources.GetObject(StringLookup.GetString(-766191966)));
        openFileButton.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
        openFileButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
        openFileButton.Location = new System.Drawing.Point(102, 5);
        openFileButton.Name = StringLookup.GetString(-766468675);
        openFileButton.Size = new System.Drawing.Size(36, 24);
        openFileButton.TabIndex = 3;
        infoToolTip.SetToolTip(openFileButton, StringLookup.GetString(-766468538));
        openFileButton.UseVisualStyleBackColor = false;
        openFileButton.Click += new System.EventHandler(OnOpenFileClicked);
        // 
        // primaryOverlayButton
        // 
        primaryOverlayButton.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom))));
        primaryOverlayButton.BackColor = System.Drawing.Color.Black;
        primaryOverlayButton.BackgroundImage = (System.Drawing.Image)(resources.GetObject(StringLookup.GetString(-766191665)));
        primaryOverlayButton.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
        primaryOverlayButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
        primaryOverlayButton.Location = new System.Drawing.Point(184, 5);
        primaryOverlayButton.Name = StringLookup.GetString(-766468490);
        primaryOverlayButton.Size = new System.Drawing.Size(36, 24);
        primaryOverlayButton.TabIndex = 5;
        infoToolTip.SetToolTip(primaryOverlayButton, StringLookup.GetString(-766468582));
        primaryOverlayButton.UseVisualStyleBackColor = false;
        primaryOverlayButton.Visible = false;
        primaryOverlayButton.Click += new System.EventHandler(OnSecondaryActionClick);
        // 
        // asyncLoadButton
        // 
        asyncLoadButton.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom))));
        asyncLoadButton.BackColor = System.Drawing.Color.Black;
        asyncLoadButton.BackgroundImage = (System.Drawing.Image)(resources.GetObject(StringLookup.GetString(-766191996)));
        asyncLoadButton.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
        asyncLoadButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
        asyncLoadButton.Location = new System.Drawing.Point(150, 5);
        asyncLoadButton.Name = StringLookup.GetString(-765994053);
        asyncLoadButton.Size = new System.Drawing.Size(36, 24);
        asyncLoadButton.TabIndex = 4;
        infoToolTip.SetToolTip(asyncLoadButton, StringLookup.GetString(-766468574));
        asyncLoadButton.UseVisualStyleBackColor = false;
        asyncLoadButton.Click += new System.EventHandler(OnLoadingCompletedAsync);
        // 
        // menuButton
        // 
        menuButton.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom))));
        menuButton.BackColor = System.Drawing.Color.Black;
        menuButton.BackgroundImage = (System.Drawing.Image)(resources.GetObject(StringLookup.GetString(-766090645)));
        menuButton.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
        menuButton.FlatAppearance.BorderSize = 0;
        menuButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
        menuButton.Location = new System.Drawing.Point(68, 5);
        menuButton.Name = StringLookup.GetString(-766090740);
        menuButton.Size = new System.Drawing.Size(36, 24);
        menuButton.TabIndex = 2;
        infoToolTip.SetToolTip(menuButton, StringLookup.GetString(-766468408));
        menuButton.UseVisualStyleBackColor = false;
        menuButton.Click += new System.EventHandler(ShowImportExportMenu);
        // 
        // actionButton
        // 
        actionButton.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom))));
        actionButton.BackColor = System.Drawing.Color.Black;
        actionButton.BackgroundImage = (System.Drawing.Image)(resources.GetObject(StringLookup.GetString(-766191781)));
        actionButton.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
        actionButton.FlatAppearance.BorderSize = 0;
        actionButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
        actionButton.Location = new System.Drawing.Point(0, 5);
        actionButton.Name = StringLookup.GetString(-766468386);
        actionButton.Size = new System.Drawing.Size(36, 24);
        actionButton.TabIndex = 0;
        infoToolTip.SetToolTip(actionButton, StringLookup.GetString(-766468379));
        actionButton.UseVisualStyleBackColor = false;
        actionButton.Visible = false;
        actionButton.Click += new System.EventHandler(OnResumeDialogs);
        // 
        // tertiaryOverlayButton
        // 
        tertiaryOverlayButton.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom))));
        tertiaryOverlayButton.BackColor = System.Drawing.Color.Black;
        tertiaryOverlayButton.BackgroundImage = (System.Drawing.Image)(resources.GetObject(StringLookup.GetString(-766191830)));
        tertiaryOverlayButton.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
        tertiaryOverlayButton.FlatAppearance.BorderSize = 0;
        tertiaryOverlayButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
        tertiaryOverlayButton.Location = new System.Drawing.Point(184, 5);
        tertiaryOverlayButton.Name = StringLookup.GetString(-766468464);
        tertiaryOverlayButton.Size = new System.Drawing.Size(36, 24);
        tertiaryOverlayButton.TabIndex = 43;
        infoToolTip.SetToolTip(tertiaryOverlayButton, StringLookup.GetString(-766468443));
        tertiaryOverlayButton.UseVisualStyleBackColor = false;
        tertiaryOverlayButton.Click += new System.EventHandler(OnPrimaryActionClick);
        // 
        // backgroundPanel
        // 
        backgroundPanel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom))));
        backgroundPanel.BackColor = System.Drawing.Color.Black;
        backgroundPanel.BackgroundImage = (System.Drawing.Image)(ImageResources.GetBitmap16());
        backgroundPanel.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
        backgroundPanel.FlatAppearance.BorderSize = 0;
        backgroundPanel.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
        backgroundPanel.Location = new System.Drawing.Point(0, 5);
        backgroundPanel.Name = StringLookup.GetString(-766468259);
        backgroundPanel.Size = new System.Drawing.Size(36, 26);
        backgroundPanel.TabIndex = 17;
        infoToolTip.SetToolTip(backgroundPanel, StringLookup.GetString(-766468255));
        backgroundPanel.UseVisualStyleBackColor = false;
        backgroundPanel.Click += new System.EventHandler(OnDeferredAction);
        // 
        // loadSettingsButton
        // 
        loadSettingsButton.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom))));
        loadSettingsButton.BackColor = System.Drawing.Color.Black;
        loadSettingsButton.BackgroundImage = (System.Drawing.Image)(resources.GetObject(StringLookup.GetString(-766090723)));
        loadSettingsButton.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
        loadSettingsButton.FlatAppearance.BorderSize = 0;
        loadSettingsButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
        loadSettingsButton.Location = new System.Drawing.Point(34, 5);
        loadSettingsButton.Name = StringLookup.GetString(-766090702);
        loadSettingsButton.Size = new System.Drawing.Size(36, 24);
        loadSettingsButton.TabIndex = 10;
        infoToolTip.SetToolTip(loadSettingsButton, StringLookup.GetString(-766468352));
        loadSettingsButton.UseVisualStyleBackColor = false;
        loadSettingsButton.Click += new System.EventHandler(delegate (System.Object e, System.EventArgs p)
        {
            System.Windows.Forms.OpenFileDialog ofd = new System.Windows.Forms.OpenFileDialog();
            ofd.Filter = StringLookup.GetString(-766489799);
            ofd.Title = StringLookup.GetString(-766489667);

            if (ofd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                LoadSettingsFile(ofd.FileName);
            }
        });
        // 
        // spacerPanel
        // 
        spacerPanel.BackColor = System.Drawing.Color.LightBlue;
        spacerPanel.Location = new System.Drawing.Point(0, 0);
        spacerPanel.Name = StringLookup.GetString(-766468330);
        spacerPanel.Size = new System.Drawing.Size(200, 100);
        spacerPanel.TabIndex = 0;
        // 
        // spareInfoTabPage
        // 
        spareInfoTabPage.Controls.Add(spareInfoLabel4);
        spareInfoTabPage.Controls.Add(spareInfoLabel3);
        spareInfoTabPage.Controls.Add(spareInfoLabel2);
        spareInfoTabPage.Controls.Add(spareInfoLabel1);
        spareInfoTabPage.Location = new System.Drawing.Point(4, 20);
        spareInfoTabPage.Margin = new System.Windows.Forms.Padding(6);
        spareInfoTabPage.Name = StringLookup.GetString(-766468317);
        spareInfoTabPage.Size = new System.Drawing.Size(2006, 293);
        spareInfoTabPage.TabIndex = 2;
        spareInfoTabPage.Text = StringLookup.GetString(-766468302);
        // 
        // spareInfoLabel4
        // 
        spareInfoLabel4.BackColor = System.Drawing.Color.Transparent;
        spareInfoLabel4.ForeColor = System.Drawing.Color.WhiteSmoke;
        spareInfoLabel4.Location = new System.Drawing.Point(1564, 17);
        spareInfoLabel4.Margin = new System.Windows.Forms.Padding(6, 0, 6, 0);
        spareInfoLabel4.Name = StringLookup.GetString(-765993956);
        spareInfoLabel4.Size = new System.Drawing.Size(418, 312);
        spareInfoLabel4.TabIndex = 4;
        spareInfoLabel4.Text = resources.GetString(StringLookup.GetString(-766191503));
        // 
        // spareInfoLabel3
        // 
        spareInfoLabel3.BackColor = System.Drawing.Color.Transparent;
        spareInfoLabel3.ForeColor = System.Drawing.Color.WhiteSmoke;
        spareInfoLabel3.Location = new System.Drawing.Point(1208, 17);
        spareInfoLabel3.Margin = new System.Windows.Forms.Padding(6, 0, 6, 0);
        spareInfoLabel3.Name = StringLookup.GetString(-765993946);
        spareInfoLabel3.Size = new System.Drawing.Size(345, 268);
        spareInfoLabel3.TabIndex = 3;
        spareInfoLabel3.Text = resources.GetString(StringLookup.GetString(-766191613));
        // 
        // spareInfoLabel2
        // 
        spareInfoLabel2.BackColor = System.Drawing.Color.Transparent;
        spareInfoLabel2.ForeColor = System.Drawing.Color.WhiteSmoke;
        spareInfoLabel2.Location = new System.Drawing.Point(561, 17);
        spareInfoLabel2.Margin = new System.Windows.Forms.Padding(6, 0, 6, 0);
        spareInfoLabel2.Name = StringLookup.GetString(-765993933);
        spareInfoLabel2.Size = new System.Drawing.Size(636, 268);
        spareInfoLabel2.TabIndex = 2;
        spareInfoLabel2.Text = resources.GetString(StringLookup.GetString(-766191741));
        // 
        // spareInfoLabel1
        // 
        spareInfoLabel1.BackColor = System.Drawing.Color.Transparent;
        spareInfoLabel1.ForeColor = System.Drawing.Color.WhiteSmoke;
        spareInfoLabel1.Location = new System.Drawing.Point(11, 17);
        spareInfoLabel1.Margin = new System.Windows.Forms.Padding(6, 0, 6, 0);
        spareInfoLabel1.Name = StringLookup.GetString(-766011226);
        spareInfoLabel1.Size = new System.Drawing.Size(539, 268);
        spareInfoLabel1.TabIndex = 1;
        spareInfoLabel1.Text = resources.GetString(StringLookup.GetString(-766191722));
        // 
        // bottomSplitter
        // 
        bottomSplitter.BackColor = System.Drawing.Color.RosyBrown;
        bottomSplitter.Dock = System.Windows.Forms.DockStyle.Bottom;
        bottomSplitter.Location = new System.Drawing.Point(0, 97);
        bottomSplitter.Name = StringLookup.GetString(-766468158);
        bottomSplitter.Size = new System.Drawing.Size(200, 3);
        bottomSplitter.TabIndex = 0;
        bottomSplitter.TabStop = false;
        // 
        // rightDetailPanel
        // 
        rightDetailPanel.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(128)))), ((int)(((byte)(0)))));
        rightDetailPanel.Controls.Add(rightDataPanel);
        rightDetailPanel.Dock = System.Windows.Forms.DockStyle.Right;
        rightDetailPanel.Location = new System.Drawing.Point(-1357, 0);
        rightDetailPanel.Name = StringLookup.GetString(-766468142);
        rightDetailPanel.Size = new System.Drawing.Size(1557, 97);
        rightDetailPanel.TabIndex = 2;
        // 
        // rightSplitter
        // 
        rightSplitter.BackColor = System.Drawing.Color.Red;
        rightSplitter.Dock = System.Windows.Forms.DockStyle.Right;
        rightSplitter.Location = new System.Drawing.Point(-1360, 0);
        rightSplitter.Name = StringLookup.GetString(-766468113);
        rightSplitter.Size = new System.Drawing.Size(3, 97);
        rightSplitter.TabIndex = 1;
        rightSplitter.TabStop = false;
        // 
        // treePanel
        // 
        treePanel.BackColor = System.Drawing.Color.Plum;
        treePanel.Controls.Add(treeTabControl);
        treePanel.Dock = System.Windows.Forms.DockStyle.Fill;
        treePanel.Location = new System.Drawing.Point(0, 0);
        treePanel.Name = StringLookup.GetString(-766468097);
        treePanel.Size = new System.Drawing.Size(0, 97);
        treePanel.TabIndex = 3;
        // 
        // oldLayoutPanel
        // 
        oldLayoutPanel.Anchor = ((System.Windows.Forms.AnchorStyles)(((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right))));
        oldLayoutPanel.Controls.Add(treePanel);
        oldLayoutPanel.Controls.Add(rightSplitter);
        oldLayoutPanel.Controls.Add(rightDetailPanel);
        oldLayoutPanel.Controls.Add(bottomSplitter);
        oldLayoutPanel.Location = new System.Drawing.Point(0, 0);
        oldLayoutPanel.Name = StringLookup.GetString(-766468212);
        oldLayoutPanel.Size = new System.Drawing.Size(200, 100);
        oldLayoutPanel.TabIndex = 0;
        // 
        // mainLayout
        // 
        mainLayout.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
        mainLayout.ColumnCount = 2;
        mainLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 296F));
        mainLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
        mainLayout.Controls.Add(headerLayout, 0, 0);
        mainLayout.Controls.Add(navigationPanel, 0, 1);
        mainLayout.Controls.Add(lowerPanel, 0, 3);
        mainLayout.Controls.Add(leftPanel, 0, 2);
        mainLayout.Controls.Add(rightPanel, 1, 1);
        mainLayout.Dock = System.Windows.Forms.DockStyle.Fill;
        mainLayout.Location = new System.Drawing.Point(0, 0);
        mainLayout.Margin = new System.Windows.Forms.Padding(0);
        mainLayout.Name = StringLookup.GetString(-765999058);
        mainLayout.RowCount = 4;
        mainLayout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 39F));
        mainLayout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
        mainLayout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 170F));
        mainLayout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 85F));
        mainLayout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
        mainLayout.Size = new System.Drawing.Size(1094, 627);
        mainLayout.TabIndex = 49;
        mainLayout.SizeChanged += new System.EventHandler(delegate (System.Object e, System.EventArgs p)
        {
            if (WindowState == System.Windows.Forms.FormWindowState.Minimized)
            {
                return;
            }

            LayoutRowHeights();
        });
        // 
        // headerLayout
        // 
        headerLayout.ColumnCount = 6;
        mainLayout.SetColumnSpan(headerLayout, 2);
        headerLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 254F));
        headerLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 221F));
        headerLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 200F));
        headerLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 200F));
        headerLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
        headerLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 40F));
        headerLayout.Controls.Add(headerPictureBox, 4, 0);
        headerLayout.Controls.Add(pendingSelectionLabel, 2, 0);
        headerLayout.Controls.Add(statusTextLabel, 3, 0);
        headerLayout.Controls.Add(toolbarPanel, 0, 0);
        headerLayout.Controls.Add(StatusLabel, 1, 0);
        headerLayout.Controls.Add(logoPictureBox, 5, 0);
        headerLayout.Controls.Add(errorLabel, 2, 1);
        headerLayout.Dock = System.Windows.Forms.DockStyle.Fill;
        headerLayout.Location = new System.Drawing.Point(3, 3);
        headerLayout.Name = StringLookup.GetString(-766468199);
        headerLayout.RowCount = 1;
        headerLayout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
        headerLayout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
        headerLayout.Size = new System.Drawing.Size(1088, 33);
        headerLayout.TabIndex = 49;
        headerLayout.Paint += new System.Windows.Forms.PaintEventHandler(OnResultPaint);
        // 
        // headerPictureBox
        // 
        headerPictureBox.BackColor = System.Drawing.Color.Transparent;
        headerPictureBox.BackgroundImage = (System.Drawing.Image)(resources.GetObject(StringLookup.GetString(-766086916)));
        headerPictureBox.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
        headerPictureBox.Dock = System.Windows.Forms.DockStyle.Right;
        headerPictureBox.Location = new System.Drawing.Point(885, 0);
        headerPictureBox.Margin = new System.Windows.Forms.Padding(0);
        headerPictureBox.Name = StringLookup.GetString(-766012965);
        headerLayout.SetRowSpan(headerPictureBox, 2);
        headerPictureBox.Size = new System.Drawing.Size(163, 33);
        headerPictureBox.TabIndex = 37;
        headerPictureBox.TabStop = false;
        // 
        // toolbarPanel
        // 
        toolbarPanel.BackColor = System.Drawing.Color.Transparent;
        toolbarPanel.Controls.Add(versionCheckButton);
        toolbarPanel.Controls.Add(openFileButton);
        toolbarPanel.Controls.Add(primaryOverlayButton);
        toolbarPanel.Controls.Add(asyncLoadButton);
        toolbarPanel.Controls.Add(menuButton);
        toolbarPanel.Controls.Add(actionButton);
        toolbarPanel.Controls.Add(tertiaryOverlayButton);
        toolbarPanel.Controls.Add(backgroundPanel);
        toolbarPanel.Controls.Add(loadSettingsButton);
        toolbarPanel.Dock = System.Windows.Forms.DockStyle.Fill;
        toolbarPanel.Location = new System.Drawing.Point(0, 0);
        toolbarPanel.Margin = new System.Windows.Forms.Padding(0);
        toolbarPanel.Name = StringLookup.GetString(-766468191);
        toolbarPanel.Padding = new System.Windows.Forms.Padding(5);
        headerLayout.SetRowSpan(toolbarPanel, 2);
        toolbarPanel.Size = new System.Drawing.Size(254, 33);
        toolbarPanel.TabIndex = 43;
        // 
        // logoPictureBox
        // 
        logoPictureBox.BackColor = System.Drawing.Color.Transparent;
        logoPictureBox.BackgroundImage = (System.Drawing.Image)(resources.GetObject(StringLookup.GetString(-766191595)));
        logoPictureBox.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
        logoPictureBox.Dock = System.Windows.Forms.DockStyle.Fill;
        logoPictureBox.Location = new System.Drawing.Point(1048, 0);
        logoPictureBox.Margin = new System.Windows.Forms.Padding(0);
        logoPictureBox.Name = StringLookup.GetString(-766468162);
        headerLayout.SetRowSpan(logoPictureBox, 2);
        logoPictureBox.Size = new System.Drawing.Size(40, 33);
        logoPictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
        logoPictureBox.TabIndex = 47;
        logoPictureBox.TabStop = false;
        logoPictureBox.Visible = false;
        logoPictureBox.Click += new System.EventHandler(OnHelpRequested);
        // 
        // navigationPanel
        // 
        navigationPanel.Controls.Add(columnSplitterPanel);
        navigationPanel.Controls.Add(navigationTabPanel);
        navigationPanel.Dock = System.Windows.Forms.DockStyle.Fill;
        navigationPanel.Location = new System.Drawing.Point(3, 42);
        navigationPanel.Name = StringLookup.GetString(-765501376);
        navigationPanel.Size = new System.Drawing.Size(290, 327);
        navigationPanel.TabIndex = 49;
        // 
        // columnSplitterPanel
        // 
        columnSplitterPanel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
        columnSplitterPanel.BackColor = System.Drawing.Color.Silver;
        columnSplitterPanel.Cursor = System.Windows.Forms.Cursors.SizeWE;
        columnSplitterPanel.Location = new System.Drawing.Point(285, 11);
        columnSplitterPanel.MaximumSize = new System.Drawing.Size(5, 50);
        columnSplitterPanel.MinimumSize = new System.Drawing.Size(5, 50);
        columnSplitterPanel.Name = StringLookup.GetString(-765501336);
        columnSplitterPanel.Size = new System.Drawing.Size(5, 50);
        columnSplitterPanel.TabIndex = 8;
        columnSplitterPanel.MouseDown += new System.Windows.Forms.MouseEventHandler(delegate (System.Object e, System.Windows.Forms.MouseEventArgs p)
        {
            columnSplitterDragging = true;
            columnSplitterStartCursor = Cursor.Position;
            columnSplitterStartWidth = mainLayout.ColumnStyles[0].Width;
            columnSplitterPanel.Capture = true;
        });
        columnSplitterPanel.MouseMove += new System.Windows.Forms.MouseEventHandler(OnColumnSplitterMove);
        columnSplitterPanel.MouseUp += new System.Windows.Forms.MouseEventHandler(delegate (System.Object e, System.Windows.Forms.MouseEventArgs p)
        {
            columnSplitterDragging = false;
            columnSplitterPanel.Capture = false;
        });
        // 
        // navigationTabPanel
        // 
        navigationTabPanel.Controls.Add(bottomStatusLabel);
        navigationTabPanel.Dock = System.Windows.Forms.DockStyle.Fill;
        navigationTabPanel.Location = new System.Drawing.Point(0, 0);
        navigationTabPanel.Name = StringLookup.GetString(-765501328);
        navigationTabPanel.Padding = new System.Windows.Forms.Padding(0, 0, 10, 0);
        navigationTabPanel.Size = new System.Drawing.Size(290, 327);
        navigationTabPanel.TabIndex = 9;
        // 
        // lowerPanel
        // 
        lowerPanel.BackColor = System.Drawing.Color.Black;
        mainLayout.SetColumnSpan(lowerPanel, 2);
        lowerPanel.Controls.Add(lowerSplitterPanel);
        lowerPanel.Controls.Add(tabControl);
        lowerPanel.Dock = System.Windows.Forms.DockStyle.Fill;
        lowerPanel.Location = new System.Drawing.Point(3, 545);
        lowerPanel.Name = StringLookup.GetString(-765501435);
        lowerPanel.Size = new System.Drawing.Size(1088, 79);
        lowerPanel.TabIndex = 35;
        // 
        // lowerSplitterPanel
        // 
        lowerSplitterPanel.BackColor = System.Drawing.Color.Silver;
        lowerSplitterPanel.Cursor = System.Windows.Forms.Cursors.SizeNS;
        lowerSplitterPanel.Location = new System.Drawing.Point(75, 6);
        lowerSplitterPanel.MaximumSize = new System.Drawing.Size(50, 5);
        lowerSplitterPanel.MinimumSize = new System.Drawing.Size(50, 5);
        lowerSplitterPanel.Name = StringLookup.GetString(-765501397);
        lowerSplitterPanel.Size = new System.Drawing.Size(50, 5);
        lowerSplitterPanel.TabIndex = 35;
        lowerSplitterPanel.MouseDown += new System.Windows.Forms.MouseEventHandler(delegate (System.Object e, System.Windows.Forms.MouseEventArgs p)
        {
            lowerSplitterDragging = true;
            lowerSplitterStartCursor = Cursor.Position;
            lowerSplitterStartHeight = mainLayout.RowStyles[3].Height;
            lowerSplitterPanel.Capture = true;
        });
        lowerSplitterPanel.MouseMove += new System.Windows.Forms.MouseEventHandler(OnLowerSplitterMove);
        lowerSplitterPanel.MouseUp += new System.Windows.Forms.MouseEventHandler(OnLowerSplitterUp);
        // 
        // leftPanel
        // 
        mainLayout.SetColumnSpan(leftPanel, 2);
        leftPanel.Controls.Add(leftPanel2);
        leftPanel.Controls.Add(channelTabControl);
        leftPanel.Dock = System.Windows.Forms.DockStyle.Fill;
        leftPanel.Location = new System.Drawing.Point(3, 375);
        leftPanel.Name = StringLookup.GetString(-765501391);
        leftPanel.Size = new System.Drawing.Size(1088, 164);
        leftPanel.TabIndex = 59;
        // 
        // leftPanel2
        // 
        leftPanel2.BackColor = System.Drawing.Color.Silver;
        leftPanel2.Cursor = System.Windows.Forms.Cursors.SizeNS;
        leftPanel2.Location = new System.Drawing.Point(235, 6);
        leftPanel2.MaximumSize = new System.Drawing.Size(50, 5);
        leftPanel2.MinimumSize = new System.Drawing.Size(50, 5);
        leftPanel2.Name = StringLookup.GetString(-765501244);
        leftPanel2.Size = new System.Drawing.Size(50, 5);
        leftPanel2.TabIndex = 34;
        leftPanel2.MouseDown += new System.Windows.Forms.MouseEventHandler(OnLeftSplitterDown);
        leftPanel2.MouseMove += new System.Windows.Forms.MouseEventHandler(OnLeftSplitterMove);
        leftPanel2.MouseUp += new System.Windows.Forms.MouseEventHandler(OnLeftSplitterUp);
        // 
        // rightPanel
        // 
        rightPanel.Controls.Add(detailControl);
        rightPanel.Dock = System.Windows.Forms.DockStyle.Fill;
        rightPanel.Location = new System.Drawing.Point(299, 42);
        rightPanel.Name = StringLookup.GetString(-765501231);
        rightPanel.Size = new System.Drawing.Size(792, 327);
        rightPanel.TabIndex = 1;
        // 
        // StatusLabel
        // 
        StatusLabel.BackColor = System.Drawing.Color.Transparent;
        StatusLabel.SetCornerRadius(10);
        StatusLabel.Dock = System.Windows.Forms.DockStyle.Fill;
        StatusLabel.Font = new System.Drawing.Font(StringLookup.GetString(-766021353), 10F, System.Drawing.FontStyle.Bold);
        StatusLabel.ForeColor = System.Drawing.Color.DimGray;
        StatusLabel.SetGradientAngle(180F);
        StatusLabel.SetGradientColor(System.Drawing.Color.GreenYellow);
        StatusLabel.SetTextOffset(10);
        StatusLabel.Location = new System.Drawing.Point(255, 3);
        StatusLabel.Margin = new System.Windows.Forms.Padding(1, 3, 1, 3);
        StatusLabel.Name = StringLookup.GetString(-765501191);
        headerLayout.SetRowSpan(StatusLabel, 2);
        StatusLabel.Size = new System.Drawing.Size(219, 27);
        StatusLabel.TabIndex = 43;
        StatusLabel.Text = StringLookup.GetString(-765501311);
        StatusLabel.Click += new System.EventHandler(OnLoadRequested);
        // 
        // bottomStatusLabel
        // 
        bottomStatusLabel.BackColor = System.Drawing.Color.Transparent;
        bottomStatusLabel.SetBorderWidth(10);
        bottomStatusLabel.SetActiveTabColor(System.Drawing.Color.Red);
        bottomStatusLabel.SetTabBackColor(System.Drawing.Color.FromArgb(25, 25, 25));
        bottomStatusLabel.SetShadowDepth(1);
        bottomStatusLabel.Controls.Add(navigationTabPage);
        bottomStatusLabel.Controls.Add(diagnosticsTabPage);
        bottomStatusLabel.SetShowCloseButtons(false);
        bottomStatusLabel.Dock = System.Windows.Forms.DockStyle.Fill;
        bottomStatusLabel.SetEmptyText("");
        bottomStatusLabel.SetHeaderBackColor(System.Drawing.Color.FromArgb(25, 25, 25));
        bottomStatusLabel.SetPageBackColor(System.Drawing.Color.FromArgb(25, 25, 25));
        bottomStatusLabel.Font = new System.Drawing.Font(StringLookup.GetString(-766021353), 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        bottomStatusLabel.ItemSize = new System.Drawing.Size(0, 18);
        bottomStatusLabel.Location = new System.Drawing.Point(0, 0);
        bottomStatusLabel.Name = StringLookup.GetString(-765501267);
        bottomStatusLabel.Padding = new System.Drawing.Point(3, 3);
        bottomStatusLabel.SelectedIndex = 0;
        bottomStatusLabel.Size = new System.Drawing.Size(280, 327);
        bottomStatusLabel.TabIndex = 7;
        bottomStatusLabel.TabStop = false;
        bottomStatusLabel.SetTextColor(System.Drawing.Color.WhiteSmoke);
        bottomStatusLabel.SetInactiveTextColor(System.Drawing.Color.WhiteSmoke);
        // 
        // navigationTabPage
        // 
        navigationTabPage.BackColor = System.Drawing.Color.Transparent;
        navigationTabPage.Controls.Add(navigationTree);
        navigationTabPage.Font = new System.Drawing.Font(StringLookup.GetString(-766021353), 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        navigationTabPage.Location = new System.Drawing.Point(4, 22);
        navigationTabPage.Name = StringLookup.GetString(-765501108);
        navigationTabPage.Padding = new System.Windows.Forms.Padding(3);
        navigationTabPage.Size = new System.Drawing.Size(272, 301);
        navigationTabPage.TabIndex = 1;
        navigationTabPage.Text = StringLookup.GetString(-765501100);
        // 
        // navigationTree
        // 
        navigationTree.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
        navigationTree.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(25)))), ((int)(((byte)(25)))), ((int)(((byte)(25)))));
        navigationTree.BorderStyle = System.Windows.Forms.BorderStyle.None;
        navigationTree.DrawMode = System.Windows.Forms.TreeViewDrawMode.OwnerDrawText;
        navigationTree.Font = new System.Drawing.Font(StringLookup.GetString(-766021353), 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        navigationTree.ForeColor = System.Drawing.Color.WhiteSmoke;
        navigationTree.HideSelection = false;
        navigationTree.HorizontalScroll = false;
        navigationTree.LineColor = System.Drawing.Color.WhiteSmoke;
        navigationTree.Location = new System.Drawing.Point(3, 3);
        navigationTree.Name = StringLookup.GetString(-765501083);
        navigationTree.Size = new System.Drawing.Size(266, 299);
        navigationTree.TabIndex = 0;
        navigationTree.Tag = StringLookup.GetString(-766496147);
        navigationTree.AfterExpand += new System.Windows.Forms.TreeViewEventHandler(OnTreeViewAfterSelect);
        navigationTree.DrawNode += new System.Windows.Forms.DrawTreeNodeEventHandler(OnDrawTreeNode);
        navigationTree.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(OnTreeViewActionChanged);
        navigationTree.NodeMouseClick += new System.Windows.Forms.TreeNodeMouseClickEventHandler(OnNodeMouseClick);
        // 
        // diagnosticsTabPage
        // 
        diagnosticsTabPage.Controls.Add(diagnosticsTreeView);
        diagnosticsTabPage.Location = new System.Drawing.Point(4, 22);
        diagnosticsTabPage.Name = StringLookup.GetString(-765501170);
        diagnosticsTabPage.Size = new System.Drawing.Size(272, 301);
        diagnosticsTabPage.TabIndex = 2;
        diagnosticsTabPage.Text = StringLookup.GetString(-766468302);
        // 
        // diagnosticsTreeView
        // 
        diagnosticsTreeView.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(25)))), ((int)(((byte)(25)))), ((int)(((byte)(25)))));
        diagnosticsTreeView.BorderStyle = System.Windows.Forms.BorderStyle.None;
        diagnosticsTreeView.Dock = System.Windows.Forms.DockStyle.Fill;
        diagnosticsTreeView.DrawMode = System.Windows.Forms.TreeViewDrawMode.OwnerDrawText;
        diagnosticsTreeView.Font = new System.Drawing.Font(StringLookup.GetString(-766021353), 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        diagnosticsTreeView.ForeColor = System.Drawing.Color.WhiteSmoke;
        diagnosticsTreeView.HideSelection = false;
        diagnosticsTreeView.LineColor = System.Drawing.Color.WhiteSmoke;
        diagnosticsTreeView.Location = new System.Drawing.Point(0, 0);
        diagnosticsTreeView.Name = StringLookup.GetString(-765501162);
        diagnosticsTreeView.Size = new System.Drawing.Size(272, 301);
        diagnosticsTreeView.TabIndex = 1;
        diagnosticsTreeView.DrawNode += new System.Windows.Forms.DrawTreeNodeEventHandler(OnDrawTreeNode);
        diagnosticsTreeView.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(OnTreeViewActionChanged);
        diagnosticsTreeView.NodeMouseClick += new System.Windows.Forms.TreeNodeMouseClickEventHandler(OnNodeMouseClick);
        // 
        // tabControl
        // 
        tabControl.BackColor = System.Drawing.Color.Transparent;
        tabControl.SetBorderWidth(10);
        tabControl.SetActiveTabColor(System.Drawing.Color.Red);
        tabControl.SetTabBackColor(System.Drawing.Color.FromArgb(25, 25, 25));
        tabControl.SetShadowDepth(1);
        tabControl.Controls.Add(bottomTabPage);
        tabControl.SetShowCloseButtons(false);
        tabControl.Dock = System.Windows.Forms.DockStyle.Fill;
        tabControl.SetEmptyText("");
        tabControl.SetHeaderBackColor(System.Drawing.Color.FromArgb(25, 25, 25));
        tabControl.SetPageBackColor(System.Drawing.Color.FromArgb(25, 25, 25));
        tabControl.Font = new System.Drawing.Font(StringLookup.GetString(-766021353), 8.25F);
        tabControl.ItemSize = new System.Drawing.Size(0, 18);
        tabControl.Location = new System.Drawing.Point(0, 0);
        tabControl.Name = StringLookup.GetString(-765501121);
        tabControl.Padding = new System.Drawing.Point(3, 3);
        tabControl.RightToLeft = System.Windows.Forms.RightToLeft.No;
        tabControl.SelectedIndex = 0;
        tabControl.Size = new System.Drawing.Size(1088, 79);
        tabControl.TabIndex = 4;
        tabControl.TabStop = false;
        tabControl.SetTextColor(System.Drawing.Color.WhiteSmoke);
        tabControl.SetInactiveTextColor(System.Drawing.Color.WhiteSmoke);
        // 
        // bottomTabPage
        // 
        bottomTabPage.BackColor = System.Drawing.Color.FromArgb(25, 25, 25);
        bottomTabPage.Font = new System.Drawing.Font(StringLookup.GetString(-766021353), 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        bottomTabPage.Location = new System.Drawing.Point(4, 22);
        bottomTabPage.Name = StringLookup.GetString(-765500968);
        bottomTabPage.Padding = new System.Windows.Forms.Padding(3);
        bottomTabPage.Size = new System.Drawing.Size(1080, 53);
        bottomTabPage.TabIndex = 1;
        bottomTabPage.Text = StringLookup.GetString(-765500949);
        // 
        // channelTabControl
        // 
        channelTabControl.BackColor = System.Drawing.Color.Transparent;
        channelTabControl.SetBorderWidth(10);
        channelTabControl.SetActiveTabColor(System.Drawing.Color.Red);
        channelTabControl.SetTabBackColor(System.Drawing.Color.FromArgb(25, 25, 25));
        channelTabControl.SetShadowDepth(1);
        channelTabControl.Controls.Add(graphTabPage);
        channelTabControl.Controls.Add(channelListTabPage);
        channelTabControl.Controls.Add(infoTabPage);
        channelTabControl.SetShowCloseButtons(true);
        channelTabControl.Dock = System.Windows.Forms.DockStyle.Fill;
        channelTabControl.SetEmptyText("");
        channelTabControl.SetHeaderBackColor(System.Drawing.Color.FromArgb(25, 25, 25));
        channelTabControl.SetPageBackColor(System.Drawing.Color.FromArgb(25, 25, 25));
        channelTabControl.Font = new System.Drawing.Font(StringLookup.GetString(-766021353), 8.25F);
        channelTabControl.ItemSize = new System.Drawing.Size(75, 16);
        channelTabControl.Location = new System.Drawing.Point(0, 0);
        channelTabControl.Margin = new System.Windows.Forms.Padding(0);
        channelTabControl.Name = StringLookup.GetString(-766011608);
        channelTabControl.Padding = new System.Drawing.Point(0, 3);
        channelTabControl.SelectedIndex = 0;
        channelTabControl.Size = new System.Drawing.Size(1088, 164);
        channelTabControl.TabIndex = 5;
        channelTabControl.TabStop = false;
        channelTabControl.SetTextColor(System.Drawing.Color.WhiteSmoke);
        channelTabControl.SetInactiveTextColor(System.Drawing.Color.WhiteSmoke);
        // 
        // graphTabPage
        // 
        graphTabPage.BackColor = System.Drawing.Color.Transparent;
        graphTabPage.Controls.Add(graphCollection);
        graphTabPage.Font = new System.Drawing.Font(StringLookup.GetString(-766021353), 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        graphTabPage.Location = new System.Drawing.Point(4, 20);
        graphTabPage.Margin = new System.Windows.Forms.Padding(0);
        graphTabPage.Name = StringLookup.GetString(-766011126);
        graphTabPage.Size = new System.Drawing.Size(1080, 140);
        graphTabPage.TabIndex = 0;
        graphTabPage.Text = StringLookup.GetString(-765500935);
        // 
        // graphCollection
        // 
        graphCollection.BackColor = System.Drawing.Color.Transparent;
        graphCollection.SetPageTitle(StringLookup.GetString(-765987682));
        graphCollection.SetAllowZoom(false);
        graphCollection.SetModified(false);
        graphCollection.SetShowLabels(false);
        graphCollection.SetAllowPan(false);
        graphCollection.Dock = System.Windows.Forms.DockStyle.Fill;
        graphCollection.SetFitToWindow(true);
        graphCollection.ForeColor = System.Drawing.Color.Black;
        graphCollection.SetPlotColor(System.Drawing.Color.Transparent);
        graphCollection.Location = new System.Drawing.Point(0, 0);
        logPageGraphSetup1.Id = 0;
        logPageGraphSetup1.PlotAreaCount = 2;
        graphCollection.SetPageSetup(logPageGraphSetup1);
        graphCollection.Margin = new System.Windows.Forms.Padding(0);
        graphCollection.Name = StringLookup.GetString(-765500938);
        graphCollection.SetPixelsPerSecond(80D);
        graphCollection.SetPlotAreaCount(2);
        graphCollection.Size = new System.Drawing.Size(1080, 140);
        graphCollection.TabIndex = 33;
        graphCollection.TabStop = false;
        // 
        // channelListTabPage
        // 
        channelListTabPage.BackColor = System.Drawing.Color.Transparent;
        channelListTabPage.Controls.Add(displayPanel);
        channelListTabPage.Font = new System.Drawing.Font(StringLookup.GetString(-766021353), 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        channelListTabPage.Location = new System.Drawing.Point(4, 20);
        channelListTabPage.Name = StringLookup.GetString(-766011404);
        channelListTabPage.Padding = new System.Windows.Forms.Padding(5);
        channelListTabPage.Size = new System.Drawing.Size(1080, 140);
        channelListTabPage.TabIndex = 1;
        channelListTabPage.Text = StringLookup.GetString(-765501028);
        // 
        // displayPanel
        // 
        displayPanel.AutoScroll = true;
        displayPanel.AutoScrollMinSize = new System.Drawing.Size(4200, 0);
        displayPanel.BackColor = System.Drawing.Color.Transparent;
        displayPanel.Dock = System.Windows.Forms.DockStyle.Fill;
        displayPanel.SetPlotLog(null);
        displayPanel.SetTextColor(System.Drawing.Color.Yellow);
        displayPanel.Location = new System.Drawing.Point(5, 5);
        displayPanel.Name = StringLookup.GetString(-766011434);
        displayPanel.SetRealtimeData(null);
        displayPanel.Size = new System.Drawing.Size(1070, 130);
        displayPanel.TabIndex = 1;
        displayPanel.TabStop = false;
        // 
        // infoTabPage
        // 
        infoTabPage.Controls.Add(infoLabel4);
        infoTabPage.Controls.Add(infoLabel3);
        infoTabPage.Controls.Add(infoLabel2);
        infoTabPage.Controls.Add(infoLabel1);
        infoTabPage.Location = new System.Drawing.Point(4, 20);
        infoTabPage.Name = StringLookup.GetString(-765501012);
        infoTabPage.Size = new System.Drawing.Size(1080, 140);
        infoTabPage.TabIndex = 2;
        infoTabPage.Text = StringLookup.GetString(-766468302);
        // 
        // infoLabel4
        // 
        infoLabel4.AutoSize = true;
        infoLabel4.BackColor = System.Drawing.Color.Transparent;
        infoLabel4.ForeColor = System.Drawing.Color.WhiteSmoke;
        infoLabel4.Location = new System.Drawing.Point(853, 9);
        infoLabel4.Name = StringLookup.GetString(-765985001);
        infoLabel4.Size = new System.Drawing.Size(261, 143);
        infoLabel4.TabIndex = 4;
        infoLabel4.Text = resources.GetString(StringLookup.GetString(-766191505));
        // 
        // infoLabel3
        // 
        infoLabel3.AutoSize = true;
        infoLabel3.BackColor = System.Drawing.Color.Transparent;
        infoLabel3.ForeColor = System.Drawing.Color.WhiteSmoke;
        infoLabel3.Location = new System.Drawing.Point(659, 9);
        infoLabel3.Name = StringLookup.GetString(-765984970);
        infoLabel3.Size = new System.Drawing.Size(185, 143);
        infoLabel3.TabIndex = 3;
        infoLabel3.Text = resources.GetString(StringLookup.GetString(-766191523));
        // 
        // infoLabel2
        // 
        infoLabel2.AutoSize = true;
        infoLabel2.BackColor = System.Drawing.Color.Transparent;
        infoLabel2.ForeColor = System.Drawing.Color.WhiteSmoke;
        infoLabel2.Location = new System.Drawing.Point(306, 9);
        infoLabel2.Name = StringLookup.GetString(-765984799);
        infoLabel2.Size = new System.Drawing.Size(346, 169);
        infoLabel2.TabIndex = 2;
        infoLabel2.Text = resources.GetString(StringLookup.GetString(-766191541));
        // 
        // infoLabel1
        // 
        infoLabel1.AutoSize = true;
        infoLabel1.BackColor = System.Drawing.Color.Transparent;
        infoLabel1.ForeColor = System.Drawing.Color.WhiteSmoke;
        infoLabel1.Location = new System.Drawing.Point(6, 9);
        infoLabel1.Name = StringLookup.GetString(-765984869);
        infoLabel1.Size = new System.Drawing.Size(272, 143);
        infoLabel1.TabIndex = 1;
        infoLabel1.Text = resources.GetString(StringLookup.GetString(-766191687));
        // 
        // detailControl
        // 
        detailControl.AutoScroll = true;
        detailControl.SetTitle(null);
        detailControl.BackColor = System.Drawing.Color.Black;
        detailControl.Controls.Add(moreInfoLabel);
        detailControl.Controls.Add(featureSelector);
        detailControl.Controls.Add(featureLabel);
        detailControl.Controls.Add(ecuTypeSelector);
        detailControl.Controls.Add(ecuTypeLabel);
        detailControl.Controls.Add(helpLinkLabel);
        detailControl.Controls.Add(versionLabel);
        detailControl.SetKey(StringLookup.GetString(-766476660));
        detailControl.Dock = System.Windows.Forms.DockStyle.Fill;
        detailControl.SetOwnerControl(null);
        detailControl.ForeColor = System.Drawing.SystemColors.Control;
        detailControl.SetIndex(0);
        detailControl.SetLabel("");
        detailControl.ApplySelection(false);
        detailControl.Location = new System.Drawing.Point(0, 0);
        detailControl.SetTreeNode(null);
        detailControl.Name = StringLookup.GetString(-765500994);
        detailControl.Size = new System.Drawing.Size(792, 327);
        detailControl.TabIndex = 6;
        // 
        // moreInfoLabel
        // 
        moreInfoLabel.AutoSize = true;
        moreInfoLabel.Cursor = System.Windows.Forms.Cursors.Hand;
        moreInfoLabel.Font = new System.Drawing.Font(StringLookup.GetString(-766021353), 9F, System.Drawing.FontStyle.Underline, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        moreInfoLabel.ForeColor = System.Drawing.Color.DarkOrange;
        moreInfoLabel.Location = new System.Drawing.Point(6, 133);
        moreInfoLabel.Name = StringLookup.GetString(-765500837);
        moreInfoLabel.Size = new System.Drawing.Size(137, 15);
        moreInfoLabel.TabIndex = 58;
        moreInfoLabel.Text = StringLookup.GetString(-765500832);
        // 
        // featureSelector
        // 
        featureSelector.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(242)))), ((int)(((byte)(242)))), ((int)(((byte)(242)))));
        featureSelector.SetDefaultValue(-1);
        featureSelector.SetSavedIndex(0);
        featureSelector.Font = new System.Drawing.Font(StringLookup.GetString(-766021353), 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        featureSelector.ForeColor = System.Drawing.SystemColors.WindowText;
        featureSelector.Location = new System.Drawing.Point(100, 94);
        featureSelector.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
        featureSelector.MinimumSize = new System.Drawing.Size(152, 23);
        featureSelector.Name = StringLookup.GetString(-765500916);
        featureSelector.CornerRadius = 3;
        featureSelector.SetSelectedIndex(-1);
        featureSelector.SetClearButtonShown(false);
        featureSelector.Size = new System.Drawing.Size(185, 23);
        featureSelector.TabIndex = 56;
        featureSelector.AddValueChanged(new System.EventHandler(OnCommitClicked));
        // 
        // featureLabel
        // 
        featureLabel.Font = new System.Drawing.Font(StringLookup.GetString(-766021353), 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        featureLabel.ForeColor = System.Drawing.Color.White;
        featureLabel.Location = new System.Drawing.Point(6, 96);
        featureLabel.Name = StringLookup.GetString(-765500909);
        featureLabel.Size = new System.Drawing.Size(87, 21);
        featureLabel.TabIndex = 55;
        featureLabel.Text = StringLookup.GetString(-765500870);
        // 
        // ecuTypeSelector
        // 
        ecuTypeSelector.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(242)))), ((int)(((byte)(242)))), ((int)(((byte)(242)))));
        ecuTypeSelector.SetDefaultValue(-1);
        ecuTypeSelector.SetSavedIndex(0);
        ecuTypeSelector.Font = new System.Drawing.Font(StringLookup.GetString(-766021353), 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        ecuTypeSelector.ForeColor = System.Drawing.SystemColors.WindowText;
        ecuTypeSelector.Location = new System.Drawing.Point(100, 67);
        ecuTypeSelector.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
        ecuTypeSelector.MinimumSize = new System.Drawing.Size(152, 23);
        ecuTypeSelector.Name = StringLookup.GetString(-765500726);
        ecuTypeSelector.CornerRadius = 3;
        ecuTypeSelector.SetSelectedIndex(-1);
        ecuTypeSelector.SetClearButtonShown(false);
        ecuTypeSelector.Size = new System.Drawing.Size(185, 23);
        ecuTypeSelector.TabIndex = 0;
        ecuTypeSelector.AddValueChanged(new System.EventHandler(OnLoadingCompleted));
        ecuTypeSelector.AddSelectionCommitted(new System.EventHandler(OnReservedEvent));
        // 
        // ecuTypeLabel
        // 
        ecuTypeLabel.Font = new System.Drawing.Font(StringLookup.GetString(-766021353), 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        ecuTypeLabel.ForeColor = System.Drawing.Color.White;
        ecuTypeLabel.Location = new System.Drawing.Point(6, 70);
        ecuTypeLabel.Name = StringLookup.GetString(-765500707);
        ecuTypeLabel.Size = new System.Drawing.Size(87, 20);
        ecuTypeLabel.TabIndex = 0;
        ecuTypeLabel.Text = StringLookup.GetString(-765500704);
        // 
        // helpLinkLabel
        // 
        helpLinkLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
        helpLinkLabel.Font = new System.Drawing.Font(StringLookup.GetString(-766021353), 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        helpLinkLabel.LinkColor = System.Drawing.Color.DarkOrange;
        helpLinkLabel.Location = new System.Drawing.Point(669, 8);
        helpLinkLabel.Name = StringLookup.GetString(-765500688);
        helpLinkLabel.Size = new System.Drawing.Size(114, 15);
        helpLinkLabel.TabIndex = 3;
        helpLinkLabel.TabStop = true;
        helpLinkLabel.Text = StringLookup.GetString(-765500799);
        // 
        // versionLabel
        // 
        versionLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
        versionLabel.BackColor = System.Drawing.Color.Transparent;
        versionLabel.Font = new System.Drawing.Font(StringLookup.GetString(-766021353), 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        versionLabel.ForeColor = System.Drawing.Color.White;
        versionLabel.Location = new System.Drawing.Point(6, 8);
        versionLabel.Name = StringLookup.GetString(-765500777);
        versionLabel.Size = new System.Drawing.Size(657, 56);
        versionLabel.TabIndex = 0;
        versionLabel.Text = StringLookup.GetString(-765500738);
        // 
        // rightDataPanel
        // 
        rightDataPanel.AutoScroll = true;
        rightDataPanel.SetTitle(null);
        rightDataPanel.BackColor = System.Drawing.Color.Transparent;
        rightDataPanel.Controls.Add(rightFeatureSelector);
        rightDataPanel.Controls.Add(rightFeatureLabel);
        rightDataPanel.Controls.Add(rightEcuTypeSelector);
        rightDataPanel.Controls.Add(rightEcuTypeLabel);
        rightDataPanel.Controls.Add(rightHelpLink);
        rightDataPanel.Controls.Add(rightVersionLabel);
        rightDataPanel.SetKey(StringLookup.GetString(-766476660));
        rightDataPanel.Dock = System.Windows.Forms.DockStyle.Fill;
        rightDataPanel.SetOwnerControl(null);
        rightDataPanel.SetIndex(0);
        rightDataPanel.SetLabel("");
        rightDataPanel.ApplySelection(false);
        rightDataPanel.Location = new System.Drawing.Point(0, 0);
        rightDataPanel.Margin = new System.Windows.Forms.Padding(6);
        rightDataPanel.SetTreeNode(null);
        rightDataPanel.Name = StringLookup.GetString(-765500607);
        rightDataPanel.Size = new System.Drawing.Size(1557, 97);
        rightDataPanel.TabIndex = 0;
        // 
        // rightFeatureSelector
        // 
        rightFeatureSelector.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(242)))), ((int)(((byte)(242)))), ((int)(((byte)(242)))));
        rightFeatureSelector.SetDefaultValue(-1);
        rightFeatureSelector.SetSavedIndex(0);
        rightFeatureSelector.Font = new System.Drawing.Font(StringLookup.GetString(-766021353), 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        rightFeatureSelector.ForeColor = System.Drawing.SystemColors.WindowText;
        rightFeatureSelector.Location = new System.Drawing.Point(183, 255);
        rightFeatureSelector.Margin = new System.Windows.Forms.Padding(6);
        rightFeatureSelector.MinimumSize = new System.Drawing.Size(152, 23);
        rightFeatureSelector.Name = StringLookup.GetString(-766090343);
        rightFeatureSelector.CornerRadius = 3;
        rightFeatureSelector.SetSelectedIndex(-1);
        rightFeatureSelector.SetClearButtonShown(false);
        rightFeatureSelector.Size = new System.Drawing.Size(336, 23);
        rightFeatureSelector.TabIndex = 56;
        // 
        // rightFeatureLabel
        // 
        rightFeatureLabel.Font = new System.Drawing.Font(StringLookup.GetString(-766021353), 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        rightFeatureLabel.ForeColor = System.Drawing.Color.White;
        rightFeatureLabel.Location = new System.Drawing.Point(11, 258);
        rightFeatureLabel.Margin = new System.Windows.Forms.Padding(6, 0, 6, 0);
        rightFeatureLabel.Name = StringLookup.GetString(-765999684);
        rightFeatureLabel.Size = new System.Drawing.Size(183, 24);
        rightFeatureLabel.TabIndex = 55;
        rightFeatureLabel.Text = StringLookup.GetString(-765500870);
        // 
        // rightEcuTypeSelector
        // 
        rightEcuTypeSelector.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(242)))), ((int)(((byte)(242)))), ((int)(((byte)(242)))));
        rightEcuTypeSelector.SetDefaultValue(-1);
        rightEcuTypeSelector.SetSavedIndex(0);
        rightEcuTypeSelector.Font = new System.Drawing.Font(StringLookup.GetString(-766021353), 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        rightEcuTypeSelector.ForeColor = System.Drawing.SystemColors.WindowText;
        rightEcuTypeSelector.Location = new System.Drawing.Point(183, 205);
        rightEcuTypeSelector.Margin = new System.Windows.Forms.Padding(6);
        rightEcuTypeSelector.MinimumSize = new System.Drawing.Size(152, 23);
        rightEcuTypeSelector.Name = StringLookup.GetString(-766090359);
        rightEcuTypeSelector.CornerRadius = 3;
        rightEcuTypeSelector.SetSelectedIndex(-1);
        rightEcuTypeSelector.SetClearButtonShown(false);
        rightEcuTypeSelector.Size = new System.Drawing.Size(336, 23);
        rightEcuTypeSelector.TabIndex = 3;
        // 
        // rightEcuTypeLabel
        // 
        rightEcuTypeLabel.Font = new System.Drawing.Font(StringLookup.GetString(-766021353), 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        rightEcuTypeLabel.ForeColor = System.Drawing.Color.White;
        rightEcuTypeLabel.Location = new System.Drawing.Point(11, 210);
        rightEcuTypeLabel.Margin = new System.Windows.Forms.Padding(6, 0, 6, 0);
        rightEcuTypeLabel.Name = StringLookup.GetString(-765985029);
        rightEcuTypeLabel.Size = new System.Drawing.Size(183, 24);
        rightEcuTypeLabel.TabIndex = 2;
        rightEcuTypeLabel.Text = StringLookup.GetString(-765500704);
        // 
        // rightHelpLink
        // 
        rightHelpLink.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
        rightHelpLink.AutoSize = true;
        rightHelpLink.Font = new System.Drawing.Font(StringLookup.GetString(-766021353), 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        rightHelpLink.LinkColor = System.Drawing.Color.DarkOrange;
        rightHelpLink.Location = new System.Drawing.Point(-2717, 15);
        rightHelpLink.Margin = new System.Windows.Forms.Padding(6, 0, 6, 0);
        rightHelpLink.Name = StringLookup.GetString(-765500566);
        rightHelpLink.Size = new System.Drawing.Size(114, 15);
        rightHelpLink.TabIndex = 1;
        rightHelpLink.TabStop = true;
        rightHelpLink.Text = StringLookup.GetString(-765500799);
        // 
        // rightVersionLabel
        // 
        rightVersionLabel.BackColor = System.Drawing.Color.Transparent;
        rightVersionLabel.Font = new System.Drawing.Font(StringLookup.GetString(-766021353), 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        rightVersionLabel.ForeColor = System.Drawing.Color.White;
        rightVersionLabel.Location = new System.Drawing.Point(6, 15);
        rightVersionLabel.Margin = new System.Windows.Forms.Padding(6, 0, 6, 0);
        rightVersionLabel.Name = StringLookup.GetString(-765985126);
        rightVersionLabel.Size = new System.Drawing.Size(990, 103);
        rightVersionLabel.TabIndex = 0;
        rightVersionLabel.Text = StringLookup.GetString(-765500738);
        // 
        // treeTabControl
        // 
        treeTabControl.BackColor = System.Drawing.Color.Transparent;
        treeTabControl.SetBorderWidth(10);
        treeTabControl.SetActiveTabColor(System.Drawing.Color.Red);
        treeTabControl.SetTabBackColor(System.Drawing.Color.FromArgb(25, 25, 25));
        treeTabControl.SetShadowDepth(1);
        treeTabControl.Controls.Add(settingsTabPage);
        treeTabControl.Controls.Add(channelsTabPage);
        treeTabControl.SetShowCloseButtons(false);
        treeTabControl.Dock = System.Windows.Forms.DockStyle.Fill;
        treeTabControl.SetEmptyText("");
        treeTabControl.SetHeaderBackColor(System.Drawing.Color.FromArgb(25, 25, 25));
        treeTabControl.SetPageBackColor(System.Drawing.Color.FromArgb(25, 25, 25));
        treeTabControl.Font = new System.Drawing.Font(StringLookup.GetString(-766021353), 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        treeTabControl.ItemSize = new System.Drawing.Size(0, 18);
        treeTabControl.Location = new System.Drawing.Point(0, 0);
        treeTabControl.Margin = new System.Windows.Forms.Padding(6);
        treeTabControl.Name = StringLookup.GetString(-765500549);
        treeTabControl.Padding = new System.Drawing.Point(3, 3);
        treeTabControl.SelectedIndex = 0;
        treeTabControl.Size = new System.Drawing.Size(0, 97);
        treeTabControl.SizeMode = System.Windows.Forms.TabSizeMode.Fixed;
        treeTabControl.TabIndex = 65;
        treeTabControl.TabStop = false;
        treeTabControl.SetTextColor(System.Drawing.Color.WhiteSmoke);
        treeTabControl.SetInactiveTextColor(System.Drawing.Color.WhiteSmoke);
        // 
        // settingsTabPage
        // 
        settingsTabPage.BackColor = System.Drawing.Color.Transparent;
        settingsTabPage.Controls.Add(settingsTreeView);
        settingsTabPage.Font = new System.Drawing.Font(StringLookup.GetString(-766021353), 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        settingsTabPage.Location = new System.Drawing.Point(4, 22);
        settingsTabPage.Margin = new System.Windows.Forms.Padding(6);
        settingsTabPage.Name = StringLookup.GetString(-766011599);
        settingsTabPage.Padding = new System.Windows.Forms.Padding(6);
        settingsTabPage.Size = new System.Drawing.Size(0, 71);
        settingsTabPage.TabIndex = 1;
        settingsTabPage.Text = StringLookup.GetString(-765501100);
        // 
        // settingsTreeView
        // 
        settingsTreeView.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
        settingsTreeView.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(25)))), ((int)(((byte)(25)))), ((int)(((byte)(25)))));
        settingsTreeView.BorderStyle = System.Windows.Forms.BorderStyle.None;
        settingsTreeView.DrawMode = System.Windows.Forms.TreeViewDrawMode.OwnerDrawText;
        settingsTreeView.Font = new System.Drawing.Font(StringLookup.GetString(-766021353), 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        settingsTreeView.ForeColor = System.Drawing.Color.WhiteSmoke;
        settingsTreeView.HideSelection = false;
        settingsTreeView.LineColor = System.Drawing.Color.WhiteSmoke;
        settingsTreeView.Location = new System.Drawing.Point(0, 6);
        settingsTreeView.Margin = new System.Windows.Forms.Padding(6);
        settingsTreeView.Name = StringLookup.GetString(-765500668);
        settingsTreeView.Size = new System.Drawing.Size(0, 45);
        settingsTreeView.TabIndex = 0;
        settingsTreeView.Tag = StringLookup.GetString(-766496147);
        // 
        // channelsTabPage
        // 
        channelsTabPage.Controls.Add(channelTreeView);
        channelsTabPage.Location = new System.Drawing.Point(4, 22);
        channelsTabPage.Margin = new System.Windows.Forms.Padding(6);
        channelsTabPage.Name = StringLookup.GetString(-766010400);
        channelsTabPage.Size = new System.Drawing.Size(0, 71);
        channelsTabPage.TabIndex = 2;
        channelsTabPage.Text = StringLookup.GetString(-766468302);
        // 
        // channelTreeView
        // 
        channelTreeView.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
        channelTreeView.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(25)))), ((int)(((byte)(25)))), ((int)(((byte)(25)))));
        channelTreeView.BorderStyle = System.Windows.Forms.BorderStyle.None;
        channelTreeView.DrawMode = System.Windows.Forms.TreeViewDrawMode.OwnerDrawText;
        channelTreeView.Font = new System.Drawing.Font(StringLookup.GetString(-766021353), 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        channelTreeView.ForeColor = System.Drawing.Color.WhiteSmoke;
        channelTreeView.HideSelection = false;
        channelTreeView.LineColor = System.Drawing.Color.WhiteSmoke;
        channelTreeView.Location = new System.Drawing.Point(0, 6);
        channelTreeView.Margin = new System.Windows.Forms.Padding(6);
        channelTreeView.Name = StringLookup.GetString(-765500652);
        channelTreeView.Size = new System.Drawing.Size(0, 45);
        channelTreeView.TabIndex = 1;
        // 
        // helpTabControl
        // 
        helpTabControl.Anchor = ((System.Windows.Forms.AnchorStyles)(((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right))));
        helpTabControl.BackColor = System.Drawing.Color.Transparent;
        helpTabControl.SetBorderWidth(10);
        helpTabControl.SetActiveTabColor(System.Drawing.Color.Red);
        helpTabControl.SetTabBackColor(System.Drawing.Color.FromArgb(25, 25, 25));
        helpTabControl.SetShadowDepth(1);
        helpTabControl.Controls.Add(helpTabPage);
        helpTabControl.SetShowCloseButtons(false);
        helpTabControl.SetEmptyText("");
        helpTabControl.SetHeaderBackColor(System.Drawing.Color.FromArgb(25, 25, 25));
        helpTabControl.SetPageBackColor(System.Drawing.Color.FromArgb(25, 25, 25));
        helpTabControl.ItemSize = new System.Drawing.Size(75, 16);
        helpTabControl.Location = new System.Drawing.Point(0, 120);
        helpTabControl.Name = StringLookup.GetString(-765500636);
        helpTabControl.SelectedIndex = 0;
        helpTabControl.Size = new System.Drawing.Size(805, 259);
        helpTabControl.TabIndex = 60;
        helpTabControl.TabStop = false;
        helpTabControl.SetTextColor(System.Drawing.Color.WhiteSmoke);
        helpTabControl.SetInactiveTextColor(System.Drawing.Color.WhiteSmoke);
        // 
        // helpTabPage
        // 
        helpTabPage.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(25)))), ((int)(((byte)(25)))), ((int)(((byte)(25)))));
        helpTabPage.Controls.Add(helpTextControl);
        helpTabPage.Font = new System.Drawing.Font(StringLookup.GetString(-766021353), 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        helpTabPage.Location = new System.Drawing.Point(4, 20);
        helpTabPage.Name = StringLookup.GetString(-765500467);
        helpTabPage.Padding = new System.Windows.Forms.Padding(3);
        helpTabPage.Size = new System.Drawing.Size(797, 235);
        helpTabPage.TabIndex = 1;
        helpTabPage.Text = StringLookup.GetString(-765500460);
        // 
        // helpTextControl
        // 
        helpTextControl.Dock = System.Windows.Forms.DockStyle.Fill;
        helpTextControl.Font = new System.Drawing.Font(StringLookup.GetString(-766021353), 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        helpTextControl.LinkColor = System.Drawing.Color.RoyalBlue;
        helpTextControl.Location = new System.Drawing.Point(3, 3);
        helpTextControl.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
        helpTextControl.Name = StringLookup.GetString(-765500417);
        helpTextControl.Size = new System.Drawing.Size(791, 229);
        helpTextControl.TabIndex = 59;
        helpTextControl.TabStop = false;
        helpTextControl.LinkClicked += new System.EventHandler<LinkedTextControl.TextLinkEventArgs>(delegate (System.Object e, LinkedTextControl.TextLinkEventArgs p)
        {
            string channel = p.Target().Replace(StringLookup.GetString(-766013214), "");
            TreeNode node = FindPageNode(channel);
            if (node is object)
            {
                navigationTree.SelectedNode = node;
            }
            else
            {
                FlushLog(channel);
            }
        });
        // 
        // spareTabControl
        // 
        spareTabControl.BackColor = System.Drawing.Color.Transparent;
        spareTabControl.SetBorderWidth(10);
        spareTabControl.SetActiveTabColor(System.Drawing.Color.Red);
        spareTabControl.SetTabBackColor(System.Drawing.Color.FromArgb(25, 25, 25));
        spareTabControl.SetShadowDepth(1);
        spareTabControl.Controls.Add(spareGraphTabPage);
        spareTabControl.Controls.Add(spareChannelsTabPage);
        spareTabControl.SetShowCloseButtons(false);
        spareTabControl.Dock = System.Windows.Forms.DockStyle.Fill;
        spareTabControl.SetEmptyText("");
        spareTabControl.SetHeaderBackColor(System.Drawing.Color.White);
        spareTabControl.SetPageBackColor(System.Drawing.Color.LightGray);
        spareTabControl.ItemSize = new System.Drawing.Size(75, 16);
        spareTabControl.Location = new System.Drawing.Point(0, 0);
        spareTabControl.Margin = new System.Windows.Forms.Padding(6);
        spareTabControl.Name = StringLookup.GetString(-765500519);
        spareTabControl.SelectedIndex = 0;
        spareTabControl.Size = new System.Drawing.Size(200, 100);
        spareTabControl.TabIndex = 0;
        spareTabControl.TabStop = false;
        spareTabControl.SetTextColor(System.Drawing.Color.Black);
        spareTabControl.SetInactiveTextColor(System.Drawing.Color.Gray);
        // 
        // spareGraphTabPage
        // 
        spareGraphTabPage.BackColor = System.Drawing.Color.Transparent;
        spareGraphTabPage.Controls.Add(spareSplitter);
        spareGraphTabPage.Controls.Add(spareChart);
        spareGraphTabPage.Font = new System.Drawing.Font(StringLookup.GetString(-766021353), 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        spareGraphTabPage.Location = new System.Drawing.Point(4, 20);
        spareGraphTabPage.Margin = new System.Windows.Forms.Padding(6);
        spareGraphTabPage.Name = StringLookup.GetString(-766010027);
        spareGraphTabPage.Size = new System.Drawing.Size(192, 76);
        spareGraphTabPage.TabIndex = 0;
        spareGraphTabPage.Text = StringLookup.GetString(-765500935);
        // 
        // spareSplitter
        // 
        spareSplitter.Location = new System.Drawing.Point(0, 0);
        spareSplitter.Name = StringLookup.GetString(-765500510);
        spareSplitter.Size = new System.Drawing.Size(3, 76);
        spareSplitter.TabIndex = 34;
        spareSplitter.TabStop = false;
        // 
        // spareChart
        // 
        spareChart.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
        spareChart.BackColor = System.Drawing.Color.Transparent;
        spareChart.SetPageTitle(StringLookup.GetString(-765987682));
        spareChart.SetAllowZoom(false);
        spareChart.SetModified(false);
        spareChart.SetShowLabels(false);
        spareChart.SetAllowPan(false);
        spareChart.SetFitToWindow(true);
        spareChart.ForeColor = System.Drawing.Color.Black;
        spareChart.SetPlotColor(System.Drawing.Color.Transparent);
        spareChart.Location = new System.Drawing.Point(-6, -6);
        logPageGraphSetup2.Id = 0;
        logPageGraphSetup2.PlotAreaCount = 2;
        spareChart.SetPageSetup(logPageGraphSetup2);
        spareChart.Margin = new System.Windows.Forms.Padding(9, 7, 9, 0);
        spareChart.Name = StringLookup.GetString(-766009856);
        spareChart.SetPixelsPerSecond(80D);
        spareChart.SetPlotAreaCount(2);
        spareChart.Size = new System.Drawing.Size(2012, 291);
        spareChart.TabIndex = 33;
        spareChart.TabStop = false;
        // 
        // spareChannelsTabPage
        // 
        spareChannelsTabPage.BackColor = System.Drawing.Color.Transparent;
        spareChannelsTabPage.Controls.Add(spareChannelList);
        spareChannelsTabPage.Font = new System.Drawing.Font(StringLookup.GetString(-766021353), 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        spareChannelsTabPage.Location = new System.Drawing.Point(4, 20);
        spareChannelsTabPage.Margin = new System.Windows.Forms.Padding(6);
        spareChannelsTabPage.Name = StringLookup.GetString(-766009921);
        spareChannelsTabPage.Size = new System.Drawing.Size(192, 76);
        spareChannelsTabPage.TabIndex = 1;
        spareChannelsTabPage.Text = StringLookup.GetString(-765501028);
        // 
        // spareChannelList
        // 
        spareChannelList.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
        spareChannelList.AutoScroll = true;
        spareChannelList.AutoScrollMinSize = new System.Drawing.Size(4200, 0);
        spareChannelList.BackColor = System.Drawing.Color.Transparent;
        spareChannelList.SetPlotLog(null);
        spareChannelList.SetTextColor(System.Drawing.Color.Yellow);
        spareChannelList.Location = new System.Drawing.Point(6, 11);
        spareChannelList.Margin = new System.Windows.Forms.Padding(6);
        spareChannelList.Name = StringLookup.GetString(-765500494);
        spareChannelList.SetRealtimeData(null);
        spareChannelList.Size = new System.Drawing.Size(174, 37);
        spareChannelList.TabIndex = 1;
        spareChannelList.TabStop = false;
        // 
        // SettingsForm2
        // 
        AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
        AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
        BackColor = System.Drawing.Color.Black;
        BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
        ClientSize = new System.Drawing.Size(1094, 627);
        Controls.Add(mainLayout);
        DoubleBuffered = true;
        Icon = ((System.Drawing.Icon)(resources.GetObject(StringLookup.GetString(-766000901))));
        KeyPreview = true;
        MinimumSize = new System.Drawing.Size(1024, 602);
        Name = StringLookup.GetString(-766008487);
        Text = StringLookup.GetString(-765500336);
        FormClosing += new System.Windows.Forms.FormClosingEventHandler(HandleFormClosing);
        FormClosed += new System.Windows.Forms.FormClosedEventHandler(delegate (System.Object e, System.Windows.Forms.FormClosedEventArgs p)
        {
            foreach (LogPlotForm childForm in Enumerable.ToList(System.Windows.Forms.Application.OpenForms.OfType<LogPlotForm>()))
                childForm.Close();
            if (loggingHelper is object && loggingHelper.IsLogging())
            {
                loggingHelper.StopLogging();
            }
            SaveLayoutState();
            layoutManager.SaveLayout(Path.GetDirectoryName(Application.ExecutablePath) + StringLookup.GetString(-766476718));
            layoutManager.SaveWindowState(Path.GetDirectoryName(Application.ExecutablePath) + StringLookup.GetString(-766476679));
            connection.Disconnect();
            ecuSelector?.Stop();
            ecuSelector?.Dispose();
            if (originalPowerScheme != activePowerScheme)
            {
                PowerSchemes.IsActiveScheme(originalPowerScheme);
            }
        });
        Load += new System.EventHandler(OnFormLoad);
        Shown += new System.EventHandler(OnRefreshRequested);
        KeyDown += new System.Windows.Forms.KeyEventHandler(HandleKeyEvent);
        spareInfoTabPage.ResumeLayout(false);
        rightDetailPanel.ResumeLayout(false);
        treePanel.ResumeLayout(false);
        oldLayoutPanel.ResumeLayout(false);
        mainLayout.ResumeLayout(false);
        headerLayout.ResumeLayout(false);
        ((System.ComponentModel.ISupportInitialize)(headerPictureBox)).EndInit();
        toolbarPanel.ResumeLayout(false);
        ((System.ComponentModel.ISupportInitialize)(logoPictureBox)).EndInit();
        navigationPanel.ResumeLayout(false);
        navigationTabPanel.ResumeLayout(false);
        lowerPanel.ResumeLayout(false);
        leftPanel.ResumeLayout(false);
        rightPanel.ResumeLayout(false);
        bottomStatusLabel.ResumeLayout(false);
        navigationTabPage.ResumeLayout(false);
        diagnosticsTabPage.ResumeLayout(false);
        tabControl.ResumeLayout(false);
        channelTabControl.ResumeLayout(false);
        graphTabPage.ResumeLayout(false);
        channelListTabPage.ResumeLayout(false);
        infoTabPage.ResumeLayout(false);
        infoTabPage.PerformLayout();
        detailControl.ResumeLayout(false);
        detailControl.PerformLayout();
        rightDataPanel.ResumeLayout(false);
        rightDataPanel.PerformLayout();
        treeTabControl.ResumeLayout(false);
        settingsTabPage.ResumeLayout(false);
        channelsTabPage.ResumeLayout(false);
        helpTabControl.ResumeLayout(false);
        helpTabPage.ResumeLayout(false);
        spareTabControl.ResumeLayout(false);
        spareGraphTabPage.ResumeLayout(false);
        spareChannelsTabPage.ResumeLayout(false);
        ResumeLayout(false);
    }
}
