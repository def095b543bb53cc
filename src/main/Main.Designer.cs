using System;

namespace main
{
	public partial class Main : System.Windows.Forms.Form
	{
		/// Designer-Funktion: Initialisiert die Komponenten der Form
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(main.Main));
			this.panel1 = new System.Windows.Forms.Panel();
			this.statusLabel2 = new System.Windows.Forms.Label();
			this.labelConfigWarnings = new System.Windows.Forms.Label();
			this.pictureHelp = new System.Windows.Forms.PictureBox();
			this.statusLabel = new System.Windows.Forms.Label();
			this.ECUStatusGradient = new main.FenleLinGradientLabel();
			this.gradientRubrikControl_mainRubrik = new main.FenleLinGradientLabel();
			this.pictureBox2 = new System.Windows.Forms.PictureBox();
			this.panel3 = new System.Windows.Forms.Panel();
			this.buttonLogDownload = new System.Windows.Forms.Button();
			this.buttonCompareTunes = new System.Windows.Forms.Button();
			this.buttonStopLog = new System.Windows.Forms.Button();
			this.button3 = new System.Windows.Forms.Button();
			this.ButtonSave = new System.Windows.Forms.Button();
			this.ButtonDisconnect = new System.Windows.Forms.Button();
			this.buttonStartLog = new System.Windows.Forms.Button();
			this.ButtonConnect = new System.Windows.Forms.Button();
			this.ButtonOpenFile = new System.Windows.Forms.Button();
			this.panel2 = new System.Windows.Forms.Panel();
			this.helpProvider = new System.Windows.Forms.HelpProvider();
			this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
			this.fenleLinTabControlLeftBar = new global::CaltaVex.FenleLinTabControl();
			this.tabPage_ECUTuning = new System.Windows.Forms.TabPage();
			this.treeView_ECUTuning = new System.Windows.Forms.TreeView();
			this.tabPage_Shortcuts = new System.Windows.Forms.TabPage();
			this.treeView_Shortcuts = new System.Windows.Forms.TreeView();
			this.fenleLinTabControl2 = new global::CaltaVex.FenleLinTabControl();
			this.tabPage3test = new System.Windows.Forms.TabPage();

			this.fenleLinTabControl1 = new global::CaltaVex.FenleLinTabControl(); // Darunter liegende TabControl

			this.tabPage2 = new System.Windows.Forms.TabPage();
			
			this.realtimeLogCtrl = new FenleLin.Controls.FenleLinLogPlotControl();
			this.tabPage5 = new System.Windows.Forms.TabPage();
			this.fenleLinDataViewControl1 = new FenleLin.Controls.FenleLinDataViewControl();
			
			this.tabPageHelp = new System.Windows.Forms.TabPage();
			this.label5 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();

			this.settingsPanelPage_Main = new CaltaVex.SettingsPanelPage();
			this.ECUFeaturesCombo = new System.Windows.Forms.ComboBox();
			this.ECUFeaturesLabel = new System.Windows.Forms.Label();
			this.fenleLinGroupBox2 = new main.FenleLinGroupBox();
			this.label1 = new System.Windows.Forms.Label();
			this.ECUTypeCombo = new System.Windows.Forms.ComboBox();
			this.ECUTypeLabel = new System.Windows.Forms.Label();
			this.linkLabel1 = new System.Windows.Forms.LinkLabel();
			this.LabelVersionInfo = new System.Windows.Forms.Label();
			this.panel1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureHelp)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).BeginInit();
			this.panel3.SuspendLayout();
			this.fenleLinTabControlLeftBar.SuspendLayout();
			this.tabPage_ECUTuning.SuspendLayout();
			this.tabPage_Shortcuts.SuspendLayout();
			this.fenleLinTabControl2.SuspendLayout();
			this.fenleLinTabControl1.SuspendLayout(); // Darunter liegende TabControl
			this.tabPage2.SuspendLayout();
			this.tabPage5.SuspendLayout();
			this.tabPageHelp.SuspendLayout();
			this.settingsPanelPage_Main.SuspendLayout();
			this.fenleLinGroupBox2.SuspendLayout();
			this.SuspendLayout();
			// 
			// panel1
			// 
			this.panel1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.panel1.Controls.Add(this.statusLabel2);
			this.panel1.Controls.Add(this.labelConfigWarnings);
			this.panel1.Controls.Add(this.pictureHelp);
			this.panel1.Controls.Add(this.statusLabel);
			this.panel1.Controls.Add(this.ECUStatusGradient);
			this.panel1.Controls.Add(this.gradientRubrikControl_mainRubrik);
			this.panel1.Controls.Add(this.pictureBox2);
			this.panel1.Location = new System.Drawing.Point(293, 0);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(811, 60);
			this.panel1.TabIndex = 48;
			// 
			// statusLabel2
			// 
			this.statusLabel2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.statusLabel2.BackColor = System.Drawing.Color.Transparent;
			this.statusLabel2.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
			this.statusLabel2.ForeColor = System.Drawing.Color.White;
			this.statusLabel2.Location = new System.Drawing.Point(294, 25);
			this.statusLabel2.Name = "statusLabel2";
			this.statusLabel2.Size = new System.Drawing.Size(202, 16);
			this.statusLabel2.TabIndex = 49;
			this.statusLabel2.Text = "Status2...";
			this.statusLabel2.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
			this.statusLabel2.Click += new System.EventHandler(this.statusLabel2_Click);
			// 
			// labelConfigWarnings
			// 
			this.labelConfigWarnings.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.labelConfigWarnings.BackColor = System.Drawing.Color.Transparent;
			this.labelConfigWarnings.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
			this.labelConfigWarnings.ForeColor = System.Drawing.Color.White;
			this.labelConfigWarnings.Location = new System.Drawing.Point(294, 5);
			this.labelConfigWarnings.Name = "labelConfigWarnings";
			this.labelConfigWarnings.Size = new System.Drawing.Size(202, 18);
			this.labelConfigWarnings.TabIndex = 48;
			this.labelConfigWarnings.Text = "Config Warnings..";
			this.labelConfigWarnings.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
			this.labelConfigWarnings.Click += new System.EventHandler(this.labelConfigWarnings_Click);
			// 
			// pictureHelp
			// 
			this.pictureHelp.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.pictureHelp.BackColor = System.Drawing.Color.Transparent;
			this.pictureHelp.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("pictureHelp.BackgroundImage")));
			this.pictureHelp.Location = new System.Drawing.Point(758, 6);
			this.pictureHelp.Name = "pictureHelp";
			this.pictureHelp.Size = new System.Drawing.Size(48, 48);
			this.pictureHelp.TabIndex = 47;
			this.pictureHelp.TabStop = false;
			this.pictureHelp.Visible = false;
			this.pictureHelp.Click += new System.EventHandler(this.PictureHelpClick);
			// 
			// statusLabel
			// 
			this.statusLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.statusLabel.BackColor = System.Drawing.Color.Transparent;
			this.statusLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
			this.statusLabel.ForeColor = System.Drawing.Color.White;
			this.statusLabel.Location = new System.Drawing.Point(294, 43);
			this.statusLabel.Name = "statusLabel";
			this.statusLabel.Size = new System.Drawing.Size(202, 16);
			this.statusLabel.TabIndex = 46;
			this.statusLabel.Text = "Status...";
			this.statusLabel.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
			this.statusLabel.Click += new System.EventHandler(this.StatusLabelClick);
			// 
			// ECUStatusGradient
			// 
			this.ECUStatusGradient.BackColor = System.Drawing.Color.Transparent;
			this.ECUStatusGradient.BorderRadius = 10;
			this.ECUStatusGradient.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Bold);
			this.ECUStatusGradient.ForeColor = System.Drawing.Color.DimGray;
			this.ECUStatusGradient.GradientAngle = 180F;
			this.ECUStatusGradient.GradientColor = System.Drawing.Color.GreenYellow;
			this.ECUStatusGradient.Location = new System.Drawing.Point(3, 10);
			this.ECUStatusGradient.Name = "ECUStatusGradient";
			this.ECUStatusGradient.Size = new System.Drawing.Size(285, 23);
			this.ECUStatusGradient.TabIndex = 43;
			this.ECUStatusGradient.Text = "ECU STATUS";
			this.ECUStatusGradient.Click += new System.EventHandler(this.ECUStatusGradientClick);
			// 
			// gradientRubrikControl_mainRubrik
			// 
			this.gradientRubrikControl_mainRubrik.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this.gradientRubrikControl_mainRubrik.BackColor = System.Drawing.Color.Transparent;
			this.gradientRubrikControl_mainRubrik.BorderRadius = 10;
			this.gradientRubrikControl_mainRubrik.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Bold);
			this.gradientRubrikControl_mainRubrik.ForeColor = System.Drawing.Color.White;
			this.gradientRubrikControl_mainRubrik.GradientAngle = 180F;
			this.gradientRubrikControl_mainRubrik.GradientColor = System.Drawing.Color.Transparent;
			this.gradientRubrikControl_mainRubrik.Location = new System.Drawing.Point(3, 38);
			this.gradientRubrikControl_mainRubrik.Name = "gradientRubrikControl_mainRubrik";
			this.gradientRubrikControl_mainRubrik.Size = new System.Drawing.Size(285, 18);
			this.gradientRubrikControl_mainRubrik.TabIndex = 45;
			this.gradientRubrikControl_mainRubrik.Text = "FenleLin Startpage";
			// 
			// pictureBox2
			// 
			this.pictureBox2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.pictureBox2.BackColor = System.Drawing.Color.Transparent;
			this.pictureBox2.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox2.Image")));
			this.pictureBox2.Location = new System.Drawing.Point(502, 7);
			this.pictureBox2.Name = "pictureBox2";
			this.pictureBox2.Size = new System.Drawing.Size(254, 58);
			this.pictureBox2.TabIndex = 37;
			this.pictureBox2.TabStop = false;
			// 
			// panel3
			// 
			this.panel3.BackColor = System.Drawing.Color.Transparent;
			this.panel3.Controls.Add(this.buttonLogDownload);
			this.panel3.Controls.Add(this.buttonCompareTunes);
			this.panel3.Controls.Add(this.buttonStopLog);
			this.panel3.Controls.Add(this.button3);
			this.panel3.Controls.Add(this.ButtonSave);
			this.panel3.Controls.Add(this.ButtonDisconnect);
			this.panel3.Controls.Add(this.buttonStartLog);
			this.panel3.Controls.Add(this.ButtonConnect);
			this.panel3.Controls.Add(this.ButtonOpenFile);
			this.panel3.Location = new System.Drawing.Point(7, 7);
			this.panel3.Name = "panel3";
			this.panel3.Size = new System.Drawing.Size(283, 30);
			this.panel3.TabIndex = 43;
			// 
			// buttonLogDownload
			// 
			this.buttonLogDownload.BackColor = System.Drawing.Color.Black;
			this.buttonLogDownload.BackgroundImage = global::FenleLin.Properties.Resources.below_24;
			this.buttonLogDownload.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
			this.buttonLogDownload.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.buttonLogDownload.Location = new System.Drawing.Point(224, 0);
			this.buttonLogDownload.Name = "buttonLogDownload";
			this.buttonLogDownload.Size = new System.Drawing.Size(30, 30);
			this.buttonLogDownload.TabIndex = 6;
			this.toolTip1.SetToolTip(this.buttonLogDownload, "Download logs from the ECU");
			this.buttonLogDownload.UseVisualStyleBackColor = false;
			this.buttonLogDownload.Click += new System.EventHandler(this.button1_Click);
			// 
			// buttonCompareTunes
			// 
			this.buttonCompareTunes.BackColor = System.Drawing.Color.Transparent;
			this.buttonCompareTunes.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("buttonCompareTunes.BackgroundImage")));
			this.buttonCompareTunes.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
			this.buttonCompareTunes.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.buttonCompareTunes.Location = new System.Drawing.Point(96, 0);
			this.buttonCompareTunes.Name = "buttonCompareTunes";
			this.buttonCompareTunes.Size = new System.Drawing.Size(30, 30);
			this.buttonCompareTunes.TabIndex = 3;
			this.toolTip1.SetToolTip(this.buttonCompareTunes, "Compare the current tune to another file.");
			this.buttonCompareTunes.UseVisualStyleBackColor = false;
			this.buttonCompareTunes.Click += new System.EventHandler(this.ButtonCompareTunesClick);
			// 
			// buttonStopLog
			// 
			this.buttonStopLog.BackColor = System.Drawing.Color.Black;
			this.buttonStopLog.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("buttonStopLog.BackgroundImage")));
			this.buttonStopLog.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
			this.buttonStopLog.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.buttonStopLog.Location = new System.Drawing.Point(192, 0);
			this.buttonStopLog.Name = "buttonStopLog";
			this.buttonStopLog.Size = new System.Drawing.Size(30, 30);
			this.buttonStopLog.TabIndex = 5;
			this.toolTip1.SetToolTip(this.buttonStopLog, "Stops the ECU-log");
			this.buttonStopLog.UseVisualStyleBackColor = false;
			this.buttonStopLog.Visible = false;
			this.buttonStopLog.Click += new System.EventHandler(this.ButtonStopLogClick);
			// 
			// button3
			// 
			this.button3.BackColor = System.Drawing.Color.Transparent;
			this.button3.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("button3.BackgroundImage")));
			this.button3.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
			this.button3.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.button3.Location = new System.Drawing.Point(160, 0);
			this.button3.Name = "button3";
			this.button3.Size = new System.Drawing.Size(30, 30);
			this.button3.TabIndex = 4;
			this.toolTip1.SetToolTip(this.button3, "Open log files.");
			this.button3.UseVisualStyleBackColor = false;
			this.button3.Click += new System.EventHandler(this.Button3Click);
			// 
			// ButtonSave
			// 
			this.ButtonSave.BackColor = System.Drawing.Color.Transparent;
			this.ButtonSave.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("ButtonSave.BackgroundImage")));
			this.ButtonSave.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
			this.ButtonSave.FlatAppearance.BorderSize = 0;
			this.ButtonSave.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.ButtonSave.Location = new System.Drawing.Point(64, 0);
			this.ButtonSave.Name = "ButtonSave";
			this.ButtonSave.Size = new System.Drawing.Size(30, 30);
			this.ButtonSave.TabIndex = 2;
			this.toolTip1.SetToolTip(this.ButtonSave, "Save tune-file.");
			this.ButtonSave.UseVisualStyleBackColor = false;
			this.ButtonSave.Click += new System.EventHandler(this.ButtonSaveClick);
			// 
			// ButtonDisconnect
			// 
			this.ButtonDisconnect.BackColor = System.Drawing.Color.Transparent;
			this.ButtonDisconnect.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("ButtonDisconnect.BackgroundImage")));
			this.ButtonDisconnect.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
			this.ButtonDisconnect.FlatAppearance.BorderSize = 0;
			this.ButtonDisconnect.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.ButtonDisconnect.Location = new System.Drawing.Point(0, 0);
			this.ButtonDisconnect.Name = "ButtonDisconnect";
			this.ButtonDisconnect.Size = new System.Drawing.Size(30, 30);
			this.ButtonDisconnect.TabIndex = 0;
			this.toolTip1.SetToolTip(this.ButtonDisconnect, "Disconnect from the ECU/Work offline");
			this.ButtonDisconnect.UseVisualStyleBackColor = false;
			this.ButtonDisconnect.Visible = false;
			this.ButtonDisconnect.Click += new System.EventHandler(this.ButtonDisconnectClick);
			// 
			// buttonStartLog
			// 
			this.buttonStartLog.BackColor = System.Drawing.Color.Transparent;
			this.buttonStartLog.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("buttonStartLog.BackgroundImage")));
			this.buttonStartLog.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
			this.buttonStartLog.FlatAppearance.BorderSize = 0;
			this.buttonStartLog.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.buttonStartLog.Location = new System.Drawing.Point(192, 0);
			this.buttonStartLog.Name = "buttonStartLog";
			this.buttonStartLog.Size = new System.Drawing.Size(30, 30);
			this.buttonStartLog.TabIndex = 43;
			this.toolTip1.SetToolTip(this.buttonStartLog, "Starts recording a log on the PC.");
			this.buttonStartLog.UseVisualStyleBackColor = false;
			this.buttonStartLog.Click += new System.EventHandler(this.ButtonStartLogClick);
			// 
			// ButtonConnect
			// 
			this.ButtonConnect.BackColor = System.Drawing.Color.Transparent;
			this.ButtonConnect.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("ButtonConnect.BackgroundImage")));
			this.ButtonConnect.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
			this.ButtonConnect.FlatAppearance.BorderSize = 0;
			this.ButtonConnect.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.ButtonConnect.Location = new System.Drawing.Point(0, 0);
			this.ButtonConnect.Name = "ButtonConnect";
			this.ButtonConnect.Size = new System.Drawing.Size(30, 30);
			this.ButtonConnect.TabIndex = 17;
			this.toolTip1.SetToolTip(this.ButtonConnect, "Autoconnect/Work online.");
			this.ButtonConnect.UseVisualStyleBackColor = false;
			this.ButtonConnect.Click += new System.EventHandler(this.ButtonConnectClick);
			// 
			// ButtonOpenFile
			// 
			this.ButtonOpenFile.BackColor = System.Drawing.Color.Transparent;
			this.ButtonOpenFile.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("ButtonOpenFile.BackgroundImage")));
			this.ButtonOpenFile.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
			this.ButtonOpenFile.FlatAppearance.BorderSize = 0;
			this.ButtonOpenFile.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.ButtonOpenFile.Location = new System.Drawing.Point(32, 0);
			this.ButtonOpenFile.Name = "ButtonOpenFile";
			this.ButtonOpenFile.Size = new System.Drawing.Size(30, 30);
			this.ButtonOpenFile.TabIndex = 1;
			this.toolTip1.SetToolTip(this.ButtonOpenFile, "Open tune-file.");
			this.ButtonOpenFile.UseVisualStyleBackColor = false;
			this.ButtonOpenFile.Click += new System.EventHandler(this.ButtonOpenFileClick);
			// 
			// panel2
			// 
			this.panel2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.panel2.BackColor = System.Drawing.Color.Silver;
			this.panel2.Cursor = System.Windows.Forms.Cursors.SizeNS;
			this.panel2.Location = new System.Drawing.Point(201, 411);
			this.panel2.Name = "panel2";
			this.panel2.Size = new System.Drawing.Size(50, 5);
			this.panel2.TabIndex = 64;
			this.panel2.MouseMove += new System.Windows.Forms.MouseEventHandler(this.Panel2MouseMove);
			// 
			// helpProvider
			// 
			this.helpProvider.HelpNamespace = "";
			// 
			//TOOL TIPP
			this.toolTip1.BackColor = System.Drawing.Color.White;
			this.toolTip1.ForeColor = System.Drawing.Color.Black;
			
			///////////////////////////////////////////////////////////////////////////////////////////
			// FENLELIN TAB CONTROL LEFT BAR                                                          //
			//                                                                                       //
			// Linker Rahmen: Bäume und Schnellzugriffsleiste von Tuning Parametern                  //
			///////////////////////////////////////////////////////////////////////////////////////////
             
			this.fenleLinTabControlLeftBar.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
			this.fenleLinTabControlLeftBar.BackColor = System.Drawing.Color.Transparent;
			this.fenleLinTabControlLeftBar.BorderRadius = 10;
			this.fenleLinTabControlLeftBar.BorderSelectedColor = System.Drawing.Color.Red;
			this.fenleLinTabControlLeftBar.BorderUnselectedColor = System.Drawing.Color.FromArgb(25, 25, 25);
			this.fenleLinTabControlLeftBar.BorderWidth = 1;
			this.fenleLinTabControlLeftBar.Controls.Add(this.tabPage_ECUTuning);
			this.fenleLinTabControlLeftBar.Controls.Add(this.tabPage_Shortcuts);
			this.fenleLinTabControlLeftBar.DisplayExtraButton = false;
			this.fenleLinTabControlLeftBar.ExtraButtonText = "";
			this.fenleLinTabControlLeftBar.FillColorSelected = System.Drawing.Color.FromArgb(25, 25, 25);
			this.fenleLinTabControlLeftBar.FillColorUnselected = System.Drawing.Color.FromArgb(25, 25, 25);
			this.fenleLinTabControlLeftBar.ItemSize = new System.Drawing.Size(75, 16);
			this.fenleLinTabControlLeftBar.Location = new System.Drawing.Point(3, 43);
			this.fenleLinTabControlLeftBar.Name = "fenleLinTabControlLeftBar";
			this.fenleLinTabControlLeftBar.SelectedIndex = 0;
			this.fenleLinTabControlLeftBar.Size = new System.Drawing.Size(284, 362);
			this.fenleLinTabControlLeftBar.TabIndex = 65;
			this.fenleLinTabControlLeftBar.TabStop = false;
			this.fenleLinTabControlLeftBar.TextSelectedColor = System.Drawing.Color.WhiteSmoke;
			this.fenleLinTabControlLeftBar.TextUnselectedColor = System.Drawing.Color.WhiteSmoke;
			this.fenleLinTabControlLeftBar.SelectedIndexChanged += new System.EventHandler(this.fenleLinTabControlLeftBar_SelectedIndexChanged);
			// 
			// tabPage_ECUTuning
			// 
			this.tabPage_ECUTuning.BackColor = System.Drawing.Color.FromArgb(25, 25, 25);
			this.tabPage_ECUTuning.Controls.Add(this.treeView_ECUTuning);
			this.tabPage_ECUTuning.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
			this.tabPage_ECUTuning.Location = new System.Drawing.Point(4, 20);
			this.tabPage_ECUTuning.Name = "tabPage_ECUTuning";
			this.tabPage_ECUTuning.Padding = new System.Windows.Forms.Padding(3);
			this.tabPage_ECUTuning.Size = new System.Drawing.Size(276, 338);
			this.tabPage_ECUTuning.TabIndex = 1;
			this.tabPage_ECUTuning.Text = "ECU Tuning";
			// 
			// treeView_ECUTuning
			// 
			this.treeView_ECUTuning.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.treeView_ECUTuning.BackColor = System.Drawing.Color.FromArgb(25, 25, 25);
			this.treeView_ECUTuning.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.treeView_ECUTuning.DrawMode = System.Windows.Forms.TreeViewDrawMode.OwnerDrawText;
			this.treeView_ECUTuning.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold);
			this.treeView_ECUTuning.ForeColor = System.Drawing.Color.WhiteSmoke;
			this.treeView_ECUTuning.HideSelection = false;
			this.treeView_ECUTuning.LineColor = System.Drawing.Color.WhiteSmoke;
			this.treeView_ECUTuning.Location = new System.Drawing.Point(0, 3);
			this.treeView_ECUTuning.Name = "treeView_ECUTuning";
			this.treeView_ECUTuning.Size = new System.Drawing.Size(276, 335);
			this.treeView_ECUTuning.TabIndex = 0;
			this.treeView_ECUTuning.Tag = "Main Tree";
			this.treeView_ECUTuning.DrawNode += new System.Windows.Forms.DrawTreeNodeEventHandler(this.treeView_DrawNodeOptimized);
			this.treeView_ECUTuning.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.TreeView1AfterSelect);
			this.treeView_ECUTuning.NodeMouseClick += new System.Windows.Forms.TreeNodeMouseClickEventHandler(this.TreeView1NodeMouseClick);
			// 
			// tabPage_Shortcuts
			// 
			this.tabPage_Shortcuts.Controls.Add(this.treeView_Shortcuts);
			this.tabPage_Shortcuts.Location = new System.Drawing.Point(4, 20);
			this.tabPage_Shortcuts.Name = "tabPage_Shortcuts";
			this.tabPage_Shortcuts.Size = new System.Drawing.Size(276, 338);
			this.tabPage_Shortcuts.TabIndex = 2;
			this.tabPage_Shortcuts.Text = "Shortcuts";
			// 
			// treeView_Shortcuts
			// 
			this.treeView_Shortcuts.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.treeView_Shortcuts.BackColor = System.Drawing.Color.FromArgb(25, 25, 25);
			this.treeView_Shortcuts.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.treeView_Shortcuts.DrawMode = System.Windows.Forms.TreeViewDrawMode.OwnerDrawText;
			this.treeView_Shortcuts.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold);
			this.treeView_Shortcuts.ForeColor = System.Drawing.Color.WhiteSmoke;
			this.treeView_Shortcuts.HideSelection = false;
			this.treeView_Shortcuts.LineColor = System.Drawing.Color.WhiteSmoke;
			this.treeView_Shortcuts.Location = new System.Drawing.Point(0, 3);
			this.treeView_Shortcuts.Name = "treeView_Shortcuts";
			this.treeView_Shortcuts.Size = new System.Drawing.Size(276, 335);
			this.treeView_Shortcuts.TabIndex = 1;
			this.treeView_Shortcuts.DrawNode += new System.Windows.Forms.DrawTreeNodeEventHandler(this.treeView_DrawNodeOptimized);
			this.treeView_Shortcuts.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.TreeView1AfterSelect);
			this.treeView_Shortcuts.NodeMouseClick += new System.Windows.Forms.TreeNodeMouseClickEventHandler(this.TreeView1NodeMouseClick);
			
			///////////////////////////////////////////////////////////////////////////////////////////
			// FENLELIN TAB CONTROL 2                                                                 //
			///////////////////////////////////////////////////////////////////////////////////////////
			
			this.fenleLinTabControl2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.fenleLinTabControl2.BackColor = System.Drawing.Color.Transparent;
			this.fenleLinTabControl2.BorderRadius = 10;
			this.fenleLinTabControl2.BorderSelectedColor = System.Drawing.Color.Red;
			this.fenleLinTabControl2.BorderUnselectedColor = System.Drawing.Color.FromArgb(25, 25, 25);
			this.fenleLinTabControl2.BorderWidth = 1;
			this.fenleLinTabControl2.Controls.Add(this.tabPage3test);
			this.fenleLinTabControl2.DisplayExtraButton = false;
			this.fenleLinTabControl2.ExtraButtonText = "";
			this.fenleLinTabControl2.FillColorSelected = System.Drawing.Color.FromArgb(25, 25, 25);
			this.fenleLinTabControl2.FillColorUnselected = System.Drawing.Color.FromArgb(25, 25, 25);
			this.fenleLinTabControl2.ItemSize = new System.Drawing.Size(75, 16);
			this.fenleLinTabControl2.Location = new System.Drawing.Point(3, 621);
			this.fenleLinTabControl2.Name = "fenleLinTabControl2";
			this.fenleLinTabControl2.SelectedIndex = 0;
			this.fenleLinTabControl2.Size = new System.Drawing.Size(1095, 82);
			this.fenleLinTabControl2.TabIndex = 3;
			this.fenleLinTabControl2.TabStop = false;
			this.fenleLinTabControl2.TextSelectedColor = System.Drawing.Color.WhiteSmoke;
			this.fenleLinTabControl2.TextUnselectedColor = System.Drawing.Color.WhiteSmoke;

			this.tabPage3test.BackColor = System.Drawing.Color.FromArgb(25, 25, 25);
			this.tabPage3test.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
			this.tabPage3test.Location = new System.Drawing.Point(4, 20);
			this.tabPage3test.Name = "tabPage3test";
			this.tabPage3test.Padding = new System.Windows.Forms.Padding(3);
			this.tabPage3test.Size = new System.Drawing.Size(1087, 58);
			this.tabPage3test.TabIndex = 1;
			this.tabPage3test.Text = "InitTab";
			
			
			///////////////////////////////////////////////////////////////////////////////////////////
			// FENLELIN TAB CONTROL 1                                                                 //
			//                                                                                       //
			// Unten: Logger, Real Time und Shortcuts-Hilfe                                          //
			///////////////////////////////////////////////////////////////////////////////////////////
			
			this.fenleLinTabControl1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.fenleLinTabControl1.BackColor = System.Drawing.Color.Transparent;
			this.fenleLinTabControl1.BorderRadius = 10;
			this.fenleLinTabControl1.BorderSelectedColor = System.Drawing.Color.Red;
			this.fenleLinTabControl1.BorderUnselectedColor = System.Drawing.Color.FromArgb(25, 25, 25);
			this.fenleLinTabControl1.BorderWidth = 1;
			this.fenleLinTabControl1.Controls.Add(this.tabPage2); // Logger
			this.fenleLinTabControl1.Controls.Add(this.tabPage5); // RealTime
			this.fenleLinTabControl1.Controls.Add(this.tabPageHelp);
			this.fenleLinTabControl1.DisplayExtraButton = true;
			this.fenleLinTabControl1.ExtraButtonText = "";
			this.fenleLinTabControl1.FillColorSelected = System.Drawing.Color.FromArgb(25, 25, 25);
			this.fenleLinTabControl1.FillColorUnselected = System.Drawing.Color.FromArgb(25, 25, 25);
			this.fenleLinTabControl1.ItemSize = new System.Drawing.Size(75, 16);
			this.fenleLinTabControl1.Location = new System.Drawing.Point(3, 406);
			this.fenleLinTabControl1.Name = "fenleLinTabControl1";
			this.fenleLinTabControl1.Padding = new System.Drawing.Point(3, 3);
			this.fenleLinTabControl1.SelectedIndex = 0;
			this.fenleLinTabControl1.Size = new System.Drawing.Size(1095, 213);
			this.fenleLinTabControl1.TabIndex = 2;
			this.fenleLinTabControl1.TabStop = false;
			this.fenleLinTabControl1.TextSelectedColor = System.Drawing.Color.WhiteSmoke;
			this.fenleLinTabControl1.TextUnselectedColor = System.Drawing.Color.WhiteSmoke;
			// 
			// tabPage2
			// 
			this.tabPage2.BackColor = System.Drawing.Color.FromArgb(25, 25, 25);
			this.tabPage2.Controls.Add(this.realtimeLogCtrl);
			this.tabPage2.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
			this.tabPage2.Location = new System.Drawing.Point(4, 20);
			this.tabPage2.Name = "tabPage2";
			this.tabPage2.Size = new System.Drawing.Size(1087, 189);
			this.tabPage2.TabIndex = 0;
			this.tabPage2.Text = "Logger";
			// 
			// realtimeLogCtrl
			// 
			this.realtimeLogCtrl.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.realtimeLogCtrl.BackColor = System.Drawing.Color.Transparent;
			this.realtimeLogCtrl.DarkBackColor = false;
			this.realtimeLogCtrl.DisablePauseButton = false;
			this.realtimeLogCtrl.DisplayGridLines = false;
			this.realtimeLogCtrl.DisplayOverview = false;
			this.realtimeLogCtrl.FollowLatestData = true;
			this.realtimeLogCtrl.ForeColor = System.Drawing.Color.Black;
			this.realtimeLogCtrl.FrameColor = System.Drawing.Color.Transparent;
			this.realtimeLogCtrl.Location = new System.Drawing.Point(-3, -3);
			this.realtimeLogCtrl.Margin = new System.Windows.Forms.Padding(5, 4, 5, 0);
			this.realtimeLogCtrl.Name = "realtimeLogCtrl";
			this.realtimeLogCtrl.PlotAreaCount = 2;
			this.realtimeLogCtrl.Size = new System.Drawing.Size(1094, 199);
			this.realtimeLogCtrl.StepSize = 4; 
			this.realtimeLogCtrl.TabIndex = 33;
			// 
			// tabPage5
			// 
			this.tabPage5.BackColor = System.Drawing.Color.FromArgb(25, 25, 25);
			this.tabPage5.Controls.Add(this.fenleLinDataViewControl1);
			this.tabPage5.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
			this.tabPage5.Location = new System.Drawing.Point(4, 20);
			this.tabPage5.Name = "tabPage5";
			this.tabPage5.Size = new System.Drawing.Size(1087, 189);
			this.tabPage5.TabIndex = 1;
			this.tabPage5.Text = "Real Time";
			// 
			// fenleLinDataViewControl1
			// 
			this.fenleLinDataViewControl1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.fenleLinDataViewControl1.AutoScroll = true;
			this.fenleLinDataViewControl1.AutoScrollMinSize = new System.Drawing.Size(4200, 0);
			this.fenleLinDataViewControl1.FileDataLogHandler = null;
			this.fenleLinDataViewControl1.GroupHeaderColor = System.Drawing.Color.Yellow;
			this.fenleLinDataViewControl1.Location = new System.Drawing.Point(3, 6);
			this.fenleLinDataViewControl1.Name = "fenleLinDataViewControl1";
			this.fenleLinDataViewControl1.RtDataHandler = null;
			this.fenleLinDataViewControl1.Size = new System.Drawing.Size(1081, 179);
			this.fenleLinDataViewControl1.TabIndex = 1;
			//
			// tabPageHelp
			//  
			this.tabPageHelp.Controls.Add(this.label5);
            this.tabPageHelp.Controls.Add(this.label4);
            this.tabPageHelp.Controls.Add(this.label3);
            this.tabPageHelp.Controls.Add(this.label2);
            this.tabPageHelp.Location = new System.Drawing.Point(4, 20);
            this.tabPageHelp.Name = "tabPageHelp";
            this.tabPageHelp.Size = new System.Drawing.Size(1087, 189);
            this.tabPageHelp.TabIndex = 2;
            this.tabPageHelp.Text = "Shortcuts";
            // 
            // label5 - RIGHT
            //  
            this.label5.BackColor = System.Drawing.Color.FromArgb(25,25,25);
            this.label5.ForeColor = System.Drawing.Color.WhiteSmoke;
			this.label5.Location = new System.Drawing.Point(853, 9);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(228, 133);
            this.label5.TabIndex = 4;
			this.label5.Text = resources.GetString("label5.Text");
			this.label5.Click += new System.EventHandler(this.label5_Click);
			// 
			// label4 CENTER
			//  
			this.label4.BackColor = System.Drawing.Color.FromArgb(25,25,25);
			this.label4.ForeColor = System.Drawing.Color.WhiteSmoke;
			this.label4.Location = new System.Drawing.Point(659, 9);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(188, 145);
			this.label4.TabIndex = 3;
			this.label4.Text = resources.GetString("label4.Text");
			this.label4.Click += new System.EventHandler(this.label4_Click);
			// 
			// label3 CENTER
			//  
			this.label3.BackColor = System.Drawing.Color.FromArgb(25,25,25);
			this.label3.ForeColor = System.Drawing.Color.WhiteSmoke;
			this.label3.Location = new System.Drawing.Point(324, 9);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(329, 145);
			this.label3.TabIndex = 2;
			this.label3.Text = resources.GetString("label3.Text");
			// 
			// label2 LEFT
			// 
			this.label2.BackColor = System.Drawing.Color.FromArgb(25,25,25);
			this.label2.ForeColor = System.Drawing.Color.WhiteSmoke;
			this.label2.Location = new System.Drawing.Point(6, 9);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(312, 145);
			this.label2.TabIndex = 1;
			this.label2.Text = resources.GetString("label2.Text");
			
			/////////////////////////////////////////////////////////////////////////////////////////////////
			// SETTINGS PANEL PAGE                                                                         //
			/////////////////////////////////////////////////////////////////////////////////////////////////
			
			this.settingsPanelPage_Main.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.settingsPanelPage_Main.AutoScroll = true;
			this.settingsPanelPage_Main.AutoSelectRTTABName = null;
			this.settingsPanelPage_Main.BackColor = System.Drawing.Color.Transparent;
			this.settingsPanelPage_Main.Controls.Add(this.ECUFeaturesCombo);
			this.settingsPanelPage_Main.Controls.Add(this.ECUFeaturesLabel);
			this.settingsPanelPage_Main.Controls.Add(this.fenleLinGroupBox2);
			this.settingsPanelPage_Main.Controls.Add(this.ECUTypeCombo);
			this.settingsPanelPage_Main.Controls.Add(this.ECUTypeLabel);
			this.settingsPanelPage_Main.Controls.Add(this.linkLabel1);
			this.settingsPanelPage_Main.Controls.Add(this.LabelVersionInfo);
			this.settingsPanelPage_Main.DisplayName = "Start";
			this.settingsPanelPage_Main.FocusCtrl = null;
			this.settingsPanelPage_Main.FormGenHeight = 0;
			this.settingsPanelPage_Main.HelpItemName = "";
			this.settingsPanelPage_Main.Location = new System.Drawing.Point(296, 58);
			this.settingsPanelPage_Main.MyTreeNode = null;
			this.settingsPanelPage_Main.Name = "settingsPanelPage_Main";
			this.settingsPanelPage_Main.Size = new System.Drawing.Size(805, 348);
			this.settingsPanelPage_Main.TabIndex = 0;
			// 
			// ECUFeaturesCombo
			// 
			this.ECUFeaturesCombo.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
			this.ECUFeaturesCombo.FormattingEnabled = true;
			this.ECUFeaturesCombo.Items.AddRange(new object[] { "FenleLin Default Features", "NHRA Compliant Features" });
			this.ECUFeaturesCombo.Location = new System.Drawing.Point(100, 138);
			this.ECUFeaturesCombo.Name = "ECUFeaturesCombo";
			this.ECUFeaturesCombo.Size = new System.Drawing.Size(141, 23);
			this.ECUFeaturesCombo.TabIndex = 56;
			this.ECUFeaturesCombo.SelectionChangeCommitted += new System.EventHandler(this.ECUFeaturesCombo_SelectionChangeCommitted);
			// 
			// ECUFeaturesLabel
			// 
			this.ECUFeaturesLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
			this.ECUFeaturesLabel.ForeColor = System.Drawing.Color.White;
			this.ECUFeaturesLabel.Location = new System.Drawing.Point(6, 140);
			this.ECUFeaturesLabel.Name = "ECUFeaturesLabel";
			this.ECUFeaturesLabel.Size = new System.Drawing.Size(100, 13);
			this.ECUFeaturesLabel.TabIndex = 55;
			this.ECUFeaturesLabel.Text = "Features:";
			// 
			// fenleLinGroupBox2
			// 
			this.fenleLinGroupBox2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.fenleLinGroupBox2.BackColor = System.Drawing.Color.Transparent;
			this.fenleLinGroupBox2.BorderColor = System.Drawing.Color.Red;
			this.fenleLinGroupBox2.BorderRadius = 12;
			this.fenleLinGroupBox2.BorderWidth = 1;
			this.fenleLinGroupBox2.Controls.Add(this.label1);
			this.fenleLinGroupBox2.FillColor = System.Drawing.Color.FromArgb(25, 25, 25);
			this.fenleLinGroupBox2.ForeColor = System.Drawing.Color.White;
			this.fenleLinGroupBox2.LastClickedTab = 0;
			this.fenleLinGroupBox2.Location = new System.Drawing.Point(389, 62);
			this.fenleLinGroupBox2.Name = "fenleLinGroupBox2";
			this.fenleLinGroupBox2.SelectedIndex = 0;
			this.fenleLinGroupBox2.Size = new System.Drawing.Size(409, 280);
			this.fenleLinGroupBox2.TabIndex = 54;
			this.fenleLinGroupBox2.TabMode = true;
			this.fenleLinGroupBox2.TabStop = false;
			this.fenleLinGroupBox2.Text = "MTune short-cuts";
			this.fenleLinGroupBox2.Visible = false;
			// 
			// label1
			// 
			this.label1.BackColor = System.Drawing.Color.FromArgb(25, 25, 25);
			this.label1.Location = new System.Drawing.Point(6, 22);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(397, 181);
			this.label1.TabIndex = 0;
			this.label1.Click += new System.EventHandler(this.Label1Click);
			// 
			// ECUTypeCombo
			// 
			this.ECUTypeCombo.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
			this.ECUTypeCombo.FormattingEnabled = true;
			this.ECUTypeCombo.Items.AddRange(new object[] { "V1", "PRO", "STREET", "RACE", "SPORT", "MINI", "GEN2 RACE" });
			this.ECUTypeCombo.Location = new System.Drawing.Point(100, 111);
			this.ECUTypeCombo.Name = "ECUTypeCombo";
			this.ECUTypeCombo.Size = new System.Drawing.Size(141, 23);
			this.ECUTypeCombo.TabIndex = 3;
			this.ECUTypeCombo.SelectedIndexChanged += new System.EventHandler(this.ECUTypeComboSelectedIndexChanged);
			this.ECUTypeCombo.SelectionChangeCommitted += new System.EventHandler(this.ECUTypeComboSelectionChangeCommitted);
			// 
			// ECUTypeLabel
			// 
			this.ECUTypeLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
			this.ECUTypeLabel.ForeColor = System.Drawing.Color.White;
			this.ECUTypeLabel.Location = new System.Drawing.Point(6, 114);
			this.ECUTypeLabel.Name = "ECUTypeLabel";
			this.ECUTypeLabel.Size = new System.Drawing.Size(100, 13);
			this.ECUTypeLabel.TabIndex = 2;
			this.ECUTypeLabel.Text = "ECU Type:";
			// 
			// linkLabel1
			// 
			this.linkLabel1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.linkLabel1.AutoSize = true;
			this.linkLabel1.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
			this.linkLabel1.LinkColor = System.Drawing.Color.DarkOrange;
			this.linkLabel1.Location = new System.Drawing.Point(632, 8);
			this.linkLabel1.Name = "linkLabel1";
			this.linkLabel1.Size = new System.Drawing.Size(114, 15);
			this.linkLabel1.TabIndex = 1;
			this.linkLabel1.TabStop = true;
			this.linkLabel1.Text = "www.engine-vendor.example";
			this.linkLabel1.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabel1_LinkClicked);
			// 
			// LabelVersionInfo
			// 
			this.LabelVersionInfo.BackColor = System.Drawing.Color.Transparent;
			this.LabelVersionInfo.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F);
			this.LabelVersionInfo.ForeColor = System.Drawing.Color.White;
			this.LabelVersionInfo.Location = new System.Drawing.Point(3, 8);
			this.LabelVersionInfo.Name = "LabelVersionInfo";
			this.LabelVersionInfo.Size = new System.Drawing.Size(540, 56);
			this.LabelVersionInfo.TabIndex = 0;
			this.LabelVersionInfo.Text = "Version Info";
			this.LabelVersionInfo.Click += new System.EventHandler(this.LabelVersionInfoClick);
			// 
			// Main
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.Color.Black;

			this.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
			this.ClientSize = new System.Drawing.Size(1100, 705);

			this.Controls.Add(this.fenleLinTabControlLeftBar);
			this.Controls.Add(this.fenleLinTabControl2);
			
			this.Controls.Add(this.panel2);
			this.Controls.Add(this.fenleLinTabControl1); // Logger
			this.Controls.Add(this.panel3);
			this.Controls.Add(this.panel1);
			
			this.Controls.Add(this.settingsPanelPage_Main);
			this.DoubleBuffered = true;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.KeyPreview = true; // findet Shortkeys
			
			this.MinimumSize = new System.Drawing.Size(1116, 744);
			
			this.Name = "Main";
			this.Text = "MTune";
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MainFormClosing);
			this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.Main_FormClosed);
			this.Load += new System.EventHandler(this.Main_Load);
			this.panel1.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.pictureHelp)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).EndInit();
			this.panel3.ResumeLayout(false);
			this.fenleLinTabControlLeftBar.ResumeLayout(false);
			this.tabPage_ECUTuning.ResumeLayout(false);
			this.tabPage_Shortcuts.ResumeLayout(false);
			this.fenleLinTabControl2.ResumeLayout(false); // Untere Bar
			this.fenleLinTabControl1.ResumeLayout(false); // Darunter liegende TabControl
			this.tabPage2.ResumeLayout(false);
			this.tabPage5.ResumeLayout(false);
			this.tabPageHelp.ResumeLayout(false);
			this.settingsPanelPage_Main.ResumeLayout(false);
			this.settingsPanelPage_Main.PerformLayout();
			this.fenleLinGroupBox2.ResumeLayout(false);
			this.ResumeLayout(false);

		}
	}
}
