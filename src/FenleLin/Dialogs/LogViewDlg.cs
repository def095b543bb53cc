/*
 * Opens a recorded log file and lets the user browse it: a plot with several named graph pages, a
 * list of channel values at the cursor, search highlighting, timeslip notes, scatter-plot setup
 * and access to a tune embedded in the log. OnLoad builds a FilePlotLogHandler from fileNameToOpen
 * and loads it. If loading fails, it sets dontSaveSettings and closes. Otherwise it points the
 * plot and the data view at that handler and restores graph pages, presets and window bounds from
 * localSettings. localSettings, fileNameToOpen, freezeFrameHandler and autoTuner are public fields
 * read in OnLoad, so they must be assigned after construction and before the form is shown.
 * Settings are written back on every deactivation and on closing, and changed notes lead to
 * AddCompareDataToLog on closing.
 */
using FenleLin.Controls;
using FenleLin.ECUCom;
using FenleLin.ECUGuiCtrl;
using FenleLin.Helpers;
using CaltaVex;
using TelveFen;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Windows.Forms;

namespace FenleLin.Dialogs
{
    public class LogViewDlg : Form
    {
        /// <summary>
        /// Shared by the data view, the four channel selectors, the file log handler, the plot and
        /// every scatter-plot window opened from here.
        /// </summary>
        ECURealtimeDataHandler rtDataHandler;
        ECUSettingsHandler settingsHandler;
        /// <summary>
        /// Optional. It is handed to the plot in OnLoad, and on closing it is marked invalid and
        /// told to send an update event, but only when it is not null.
        /// </summary>
        public ECUFreezeFrameDataHandler freezeFrameHandler = null;
        public ECUAutoTune autoTuner = null;

        /// <summary>
        /// Dereferenced in OnLoad and SaveSettings with no null check, so it must be set before the
        /// form loads or deactivates.
        /// </summary>
        public XmlSettingsSaver localSettings;
        public main.Main mainForm;

        /// <summary>
        /// One entry per graph page tab. After UpdateTabs, entry i is tab i, and the menu handlers
        /// use LastClickedTab directly as an index into this list. OnLoad creates at least one page
        /// and removal is refused below two, so the list is never empty after load.
        /// </summary>
        List<LogPageGraphSetup> logGraphPages = new List<LogPageGraphSetup>();
        FilePlotLogHandler fileDataLogHandler;

        /// <summary>
        /// Path of the log to open. It is read once in OnLoad and also shown, reduced to its file
        /// name, in the title on every timer tick.
        /// </summary>
        public string fileNameToOpen = "";

        /// <summary>
        /// After the Z channel is picked the state reaches 4, and plot clicks do nothing more until
        /// the Select in log button sets it back to 1.
        /// </summary>
        int scatterPlotSelectInLogState = 0; //0 normal, 1=Select X,2=Select Y,3=Select Z
        /// <summary>
        /// Set when the file fails to load, so the SaveSettings calls made on deactivation and
        /// closing leave the stored layout untouched instead of saving a half-built form.
        /// </summary>
        bool dontSaveSettings = false;

        #region GUI
        private Label label12;
        private CaltaVex.NumericTextBox numericTextBox660Time;
        private Label label4;
        private CaltaVex.NumericTextBox numericTextBox1000Time;
        private Label label5;
        private CaltaVex.NumericTextBox numericTextBox1320Time;
        private Label label6;
        private CaltaVex.NumericTextBox numericTextBox660Spd;
        private CaltaVex.NumericTextBox numericTextBox1320Spd;
        private Label label7;
        private Label label8;
        private Label label9;
        private Label labelSpd1;
        private Label labelSpd2;
        private Label label1;
        private CaltaVex.NumericTextBox numericTextBox60Time;
        private Label label2;
        private CaltaVex.NumericTextBox numericTextBox330Time;
        private Label label3;
        private TextBox textBoxNotes;
        private TabPage tabPage2;
        private TabPage tabPage1;
        private FenleLinTabControl fenleLinTabControl1;
        private Controls.FenleLinDataViewControl fenleLinDataViewControl1;
        private Controls.FenleLinLogPlotControl fenleLinLogPlotControl1;
        private TabPage tabPage3;
        private LinkedRTSelectControl linkedRTSelectControl_searchValue;
        private TextBox textBox_searchCompareVal;
        private ComboBox comboBox_searchOp;
        private FormGenButton formGenButton_showNext;
        private FormGenButton formGenButton_showPrev;
        private main.FenleLinGroupBox fenleLinGroupBox1;
        private TabPage tabPage4;
        private FormGenButton compareEmbeddedTune;
        private FormGenButton loadEmbeddedTune;
        private Label label10;
        private TabPage tabPage5;
        private FormGenButton formGenButton_scatterPlot_selectInLog;
        private FormGenButton formGenButton_scatterPlot_openNewWindow;
        private Label label15;
        private LinkedRTSelectControl linkedRTSelectControl_ScatterPlotZ;
        private Label label14;
        private LinkedRTSelectControl linkedRTSelectControl_ScatterPlotY;
        private Label label13;
        private Label label11;
        private LinkedRTSelectControl linkedRTSelectControl_ScatterPlotX;
        private TabPage tabPage6;
        private Label labelInfo;
        private Label labelInfo2;
        private Label labelIncTime3;
        private Label labelIncTime1;
        private Label labelIncTime2;

        /// <summary>
        /// Only stores handlers and wires the selectors here. The log file itself is not opened
        /// until OnLoad, because fileNameToOpen is assigned after construction.
        /// </summary>
        public LogViewDlg(ECURealtimeDataHandler rtDataHandler_, ECUSettingsHandler settingsHandler_, main.Main mainForm_)
        {
            InitializeComponent();

            rtDataHandler = rtDataHandler_;
            settingsHandler = settingsHandler_;

            mainForm = mainForm_;

            fenleLinDataViewControl1.RtDataHandler = rtDataHandler;

            //expand these groups from the start
            fenleLinDataViewControl1.expandedGroups.Add(2);
            // These defaults survive only when no saved "LogView/ExpandedGroups" exists, because
            // OnLoad replaces the list with the saved one.
            fenleLinDataViewControl1.expandedGroups.Add(6);
            fenleLinDataViewControl1.expandedGroups.Add(7);

            // Index 2 is the "> (greater than)" entry in the designer list, which UpdateSearch
            // maps to GREATERTHAN.
            comboBox_searchOp.SelectedIndex = 2; //">"

            linkedRTSelectControl_searchValue.rtDataHandler = rtDataHandler_;
            linkedRTSelectControl_ScatterPlotX.rtDataHandler = rtDataHandler_;
            linkedRTSelectControl_ScatterPlotY.rtDataHandler = rtDataHandler_;
            linkedRTSelectControl_ScatterPlotZ.rtDataHandler = rtDataHandler_;

            // Each selector is bound to a named settingsHandler entry, so the chosen search and
            // scatter channels come from and go to that handler rather than localSettings.
            linkedRTSelectControl_searchValue.Link(settingsHandler["MTune Search Value Index"]);
            linkedRTSelectControl_ScatterPlotX.Link(settingsHandler["MTune Scatter X Index"]);
            linkedRTSelectControl_ScatterPlotY.Link(settingsHandler["MTune Scatter Y Index"]);
            linkedRTSelectControl_ScatterPlotZ.Link(settingsHandler["MTune Scatter Z Index"]);
        }
        #endregion GUI

        /// <summary>
        /// True only while UpdateGUIFromSavedNotes fills the controls, so the change handlers it
        /// triggers do not copy half-loaded values back or mark the notes as changed.
        /// </summary>
        bool GUILoading = false;

        #region LOAD_SAVE
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            labelSpd1.Text = Units.SpeedUnit();
            labelSpd2.Text = Units.SpeedUnit();

            // Placeholder tab so the group box has an entry before UpdateTabs replaces the whole
            // list with the page names.
            fenleLinGroupBox1.FakeTabList.Add("..."); //add dummy item
            fenleLinGroupBox1.MouseClick += FenleLinGroupBox1_MouseClick;
            fenleLinGroupBox1.SelectedIndexChanged += FenleLinGroupBox1_SelectedIndexChanged;

            // The channel groups and the channel ranges below are applied before LoadFile, so they
            // are in place when the file's data is read.
            fileDataLogHandler = new FilePlotLogHandler(rtDataHandler, fileNameToOpen);


            //add channel groups to the file log handler
            fileDataLogHandler.AddValueGroup(rtDataHandler.EGTGroupList);
            fileDataLogHandler.AddValueGroup(rtDataHandler.SpeedGroupList);
            fileDataLogHandler.AddValueGroup(rtDataHandler.LambdaGroupList);
            fileDataLogHandler.AddValueGroup(rtDataHandler.BoostGroupList);
            fileDataLogHandler.AddValueGroup(rtDataHandler.KnockGroupList);
            fileDataLogHandler.AddValueGroup(rtDataHandler.TPS1GroupList);
            fileDataLogHandler.AddValueGroup(rtDataHandler.TPS2GroupList);

            // Channels 219, 220 and 221 are given a fixed range of -1 to 1.
            fileDataLogHandler.SetChMaxValue(219, 1);
            fileDataLogHandler.SetChMaxValue(220, 1);
            fileDataLogHandler.SetChMaxValue(221, 1);
            fileDataLogHandler.SetChMinValue(219, -1);
            fileDataLogHandler.SetChMinValue(220, -1);
            fileDataLogHandler.SetChMinValue(221, -1);

            // The unit flag is passed into the load. A false result covers both unreadable and
            // incompatible files, and this path ends with the form closed.
            if (!(fileDataLogHandler.LoadFile(FenleLin.Helpers.Units.ImperialUnits)))
            {
                MessageBox.Show("Failed to load logfile!" + Environment.NewLine + "The file may be damaged or be of an incompatible format.");

                dontSaveSettings = true;
                // Closing here skips the whole else branch, so the plot and data view are never
                // attached to the handler.
                Close();
            }
            else
            {
                // A compressed log is treated as one that carries an embedded tune. Its info
                // labels are filled here, and the embedded-tune tab is kept only in this case.
                if (fileDataLogHandler.IsCompressed())
                {

                    ECUSettingsHandler tuneSettingHandler = null;
                    bool OK = false;

                    // Without a finished connected load, the embedded tune is opened in the main
                    // form and its details are then read from settingsHandler. With a connected
                    // ECU, the tune is extracted into a separate ECUSettingsHandler instead,
                    // leaving settingsHandler as it is.
                    if (!mainForm.ECUConnectedLoadingDone)
                    {
                        //load currently loaded tune into mtune
                        LoadEmbeddedTuneIntoMTune();
                        tuneSettingHandler = settingsHandler;
                        OK = true;
                    }
                    else
                    {
                        //extract tune
                        string outfile;
                        if (fileDataLogHandler.ExtractEmbeddedTuneFile(out outfile))
                        {
                            //load the file
                            tuneSettingHandler = new ECUSettingsHandler();
                            // A fresh handler needs the realtime handler and its item definitions
                            // loaded before LoadSettingsFromFile can fill it.
                            tuneSettingHandler.RTDataHandler = rtDataHandler;
                            tuneSettingHandler.LoadItemsFromXMLFile();
                            tuneSettingHandler.LoadSettingsFromFile(outfile, false);
                            OK = true;
                        }
                    }
                    // When OK stays false, both info labels keep the designer text "?".
                    if (OK)
                    {
                        //info
                        string str = "";
                        str += "FW Version: " + tuneSettingHandler.loadedFileFWVersion + Environment.NewLine;
                        str += "MTune Version: " + tuneSettingHandler.loadedFileSoftwareVersion + Environment.NewLine;
                        str += Environment.NewLine;
                        str += "ECU Type: " + tuneSettingHandler.ECUType + Environment.NewLine;
                        str += "ECU Serial: " + tuneSettingHandler.ecuVersion.hwSerial + Environment.NewLine;
                        str += "ECU Rev: " + tuneSettingHandler.ecuVersion.hwRevision + Environment.NewLine;

                        labelInfo.Text = str;

                        string str2 = "";

                        str2 += "Download date: " + tuneSettingHandler.loadedFileEditTime + Environment.NewLine;

                        labelInfo2.Text = str2;
                    }
                }
                // A log without an embedded tune loses the tab, so its load and compare buttons
                // cannot be reached.
                if (!fileDataLogHandler.IsCompressed())
                {
                    if (fenleLinTabControl1.TabPages.Contains(tabPage4))
                        fenleLinTabControl1.TabPages.Remove(tabPage4);
                }

                // Notes are shown before the plot is wired. UpdateGUIFromSavedNotes raises
                // GUILoading while it runs, so filling the boxes does not mark the notes as
                // changed.
                UpdateGUIFromSavedNotes();

                fenleLinLogPlotControl1.FollowLatestData = false;
                fenleLinLogPlotControl1.LogDataHandler = fileDataLogHandler;

                fenleLinLogPlotControl1.freezeFrameHandler = freezeFrameHandler;
                fenleLinLogPlotControl1.autoTuner = autoTuner;
                fenleLinLogPlotControl1.rtDataHandler = rtDataHandler;
                fenleLinLogPlotControl1.settingsHandler = settingsHandler;

                fenleLinDataViewControl1.FileDataLogHandler = fileDataLogHandler;

                // Each plot update moves the data view to the frame under the plot's highlight
                // pointer, so the value list follows the cursor.
                fenleLinLogPlotControl1.UpdateEvent += delegate (Object a, EventArgs b)
                {
                    fenleLinDataViewControl1.SetLogFrameToDisplayAndUpdate(fenleLinLogPlotControl1.GraphLineHighlightValuePtr);
                };

                fenleLinLogPlotControl1.MouseClick += FenleLinLogPlotControl1_MouseClick;

                // Every saved setting falls back to the control's current value or to a fixed
                // default when the key is missing.
                fenleLinLogPlotControl1.StepSize = localSettings.GetSetting("LogView/StepSize", fenleLinLogPlotControl1.StepSize);
                fenleLinLogPlotControl1.DarkBackColor = localSettings.GetSetting("LogView/DarkBackColor", fenleLinLogPlotControl1.DarkBackColor);
                fenleLinLogPlotControl1.DisplayOverview = localSettings.GetSetting("LogView/DisplayOverview", true);
                fenleLinLogPlotControl1.DisplayGridLines = localSettings.GetSetting("LogView/DisplayGridLines", true);

                //restore log graph pages (at least one)
                int graphPageCount = localSettings.GetSetting("LogView/GraphPageCount", 1);
                if (graphPageCount == 0)
                    graphPageCount = 1;
                for (int i = 0; i < graphPageCount; i++)
                {
                    logGraphPages.Add(new LogPageGraphSetup());

                    string path = "";
                    // Key scheme example: page 0 uses "LogView/PlotAreaCount" and page 2 uses
                    // "LogView/Page2_PlotAreaCount". SaveSettings builds the same keys, so the two
                    // must be changed together.
                    if (i == 0)
                    {
                        //legacy path (the first graph page)
                        path = "LogView/";
                    }
                    else
                    {
                        path = "LogView/Page" + i + "_";
                    }

                    int graphPageAreaCount = localSettings.GetSetting(path + "PlotAreaCount", fenleLinLogPlotControl1.PlotAreaCount);
                    logGraphPages[i].PlotAreaCount = graphPageAreaCount;

                    string defaultName = "Graph " + (i + 1);
                    logGraphPages[i].PageName = localSettings.GetSetting(path + "Name", defaultName);

                    for (int j = 0; j < graphPageAreaCount; j++)
                    {
                        // For each plot area j, the saved "…Items-j" list is used if present;
                        // otherwise the channels the plot control currently has for area j are
                        // used.
                        List<int> savedCHList = localSettings.GetSetting(path + "Items-" + j, FenleLinLogPlotControl.GetChannelListForPlotAreaNr(fenleLinLogPlotControl1.PlotChannels, j));

                        FenleLinLogPlotControl.SetChannelListForPlotAreaNr(logGraphPages[i].ChannelBindings, fenleLinLogPlotControl1.LogDataHandler, savedCHList, j);
                    }
                }

                // The first page is always the one shown after load, whichever page was active
                // when settings were saved.
                SetCurrentLogGraph(logGraphPages[0]);

                UpdateTabs();

                // Presets whose item list reads back empty are skipped. Skipping shifts the
                // indices: with three saved presets of which number 1 is empty, only two are
                // added, at indices 0 and 1.
                int logPresetCount = localSettings.GetSetting("LogPresetFile/Count", 0);
                for (int i = 0; i < logPresetCount; i++)
                {
                    string name = localSettings.GetSetting("LogPresetFile/Name-" + i, "asd");
                    List<int> items = localSettings.GetSetting("LogPresetFile/Items-" + i, new List<int>());

                    if (items.Count != 0)
                    {
                        fenleLinLogPlotControl1.ChannelSetupNames.Add(name);
                        fenleLinLogPlotControl1.ChannelSetupCH.Add(items);
                    }
                }

                // Replaces the list seeded in the constructor whenever a saved list exists.
                fenleLinDataViewControl1.expandedGroups = localSettings.GetSetting("LogView/ExpandedGroups", fenleLinDataViewControl1.expandedGroups);

                //restore window-pos

                if (ECUStatic.IsSomeOnScreen(localSettings.GetSetting("LogView/Left", this.Left), localSettings.GetSetting("LogView/Top", this.Top),
                                                localSettings.GetSetting("LogView/Width", this.Width), localSettings.GetSetting("LogView/Height", this.Height)))
                {
                    this.Width = localSettings.GetSetting("LogView/Width", this.Width);
                    this.Height = localSettings.GetSetting("LogView/Height", this.Height);
                    this.Top = localSettings.GetSetting("LogView/Top", this.Top);
                    this.Left = localSettings.GetSetting("LogView/Left", this.Left);
                }

                UpdateTitle();

                // Ticks every second to refresh the title, which also picks up a newly chosen
                // compare file and runs the topmost check in UpdateTitle.
                Timer t = new Timer();
                t.Tick += delegate (Object a, EventArgs b)
                {
                    UpdateTitle();
                };
                t.Interval = 1000;
                t.Enabled = true;

                // Gives the plot keyboard focus on open.
                this.ActiveControl = fenleLinLogPlotControl1;
            }
        }

        /// <summary>
        /// Drives the scatter-plot "select in log" mode. A click only counts when the plot's
        /// highlighted line is a valid channel, and each such click moves the state on by one: 1
        /// sets X, 2 sets Y, 3 sets Z and then opens the plot window. Clicks in state 0 or 4 fall
        /// through with no effect.
        /// </summary>
        private void FenleLinLogPlotControl1_MouseClick(object sender, MouseEventArgs e)
        {
            if (fenleLinLogPlotControl1.LogDataHandler.IsChValid(fenleLinLogPlotControl1.GraphLineToHighlight))
            {
                if (scatterPlotSelectInLogState == 1)
                {
                    scatterPlotSelectInLogState++;
                    linkedRTSelectControl_ScatterPlotX.SelectByIndex(fenleLinLogPlotControl1.GraphLineToHighlight);
                }
                else if (scatterPlotSelectInLogState == 2)
                {
                    scatterPlotSelectInLogState++;
                    linkedRTSelectControl_ScatterPlotY.SelectByIndex(fenleLinLogPlotControl1.GraphLineToHighlight);
                }
                else if (scatterPlotSelectInLogState == 3)
                {
                    scatterPlotSelectInLogState++;
                    linkedRTSelectControl_ScatterPlotZ.SelectByIndex(fenleLinLogPlotControl1.GraphLineToHighlight);

                    //select done, open plot window
                    formGenButton_scatterPlot_openNewWindow_Click(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Finds the page by comparing names with the selected tab's text, not by index. If two
        /// pages share a name, each match is set in turn and the last one stays shown.
        /// </summary>
        private void FenleLinGroupBox1_SelectedIndexChanged(object sender, EventArgs e)
        {
            foreach (LogPageGraphSetup a in logGraphPages)
            {
                string cmp = fenleLinGroupBox1.FakeTabList[fenleLinGroupBox1.SelectedIndex];

                if (a.PageName == cmp)
                {
                    SetCurrentLogGraph(a);
                }
            }
        }

        /// <summary>
        /// The setup is assigned before the area count, and NewDataAdded then makes the plot redraw
        /// with the new page.
        /// </summary>
        private void SetCurrentLogGraph(LogPageGraphSetup g)
        {
            fenleLinLogPlotControl1.LogGraphSetup = g;

            fenleLinLogPlotControl1.PlotAreaCount = g.PlotAreaCount;

            fenleLinLogPlotControl1.NewDataAdded();
        }

        /// <summary>
        /// Right-click menu. "Add" is always offered, while rename and remove appear only when
        /// LastClickedTab is not -1.
        /// </summary>
        private void FenleLinGroupBox1_MouseClick(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                //show context menu
                ContextMenuStrip ctx_menu = new ContextMenuStrip();

                //add
                ToolStripMenuItem t = new ToolStripMenuItem("Add graph page...");
                t.Image = Properties.Resources.Plus_16;
                t.Click += AddDialog_Click;
                ctx_menu.Items.Add(t);

                if (fenleLinGroupBox1.LastClickedTab != -1)
                {
                    //rename
                    t = new ToolStripMenuItem("Rename graph page...");
                    t.Image = Properties.Resources.Settings_16;
                    t.Click += RenameDialog_Click;
                    ctx_menu.Items.Add(t);
                }

                if (fenleLinGroupBox1.LastClickedTab != -1)
                {
                    //remove
                    t = new ToolStripMenuItem("Remove graph page");
                    t.Image = Properties.Resources.Delete_16;
                    t.Click += RemoveDialog_Click;
                    ctx_menu.Items.Add(t);
                }
                ctx_menu.Show(this, new Point(e.X, e.Y));
            }
        }

        private void RenameDialog_Click(object sender, EventArgs e)
        {
            int idx = fenleLinGroupBox1.LastClickedTab;
            // Guards against -1 and an index past the end of the list. Renaming to an existing
            // page's name makes the name-based tab switching above ambiguous.
            if (idx != -1 && logGraphPages.Count > idx)
            {
                TextInputDialog d = new TextInputDialog();
                d.Text = "Enter name";

                d.SetText(logGraphPages[idx].PageName);

                if (d.ShowDialog() == DialogResult.OK)
                {
                    logGraphPages[idx].PageName = d.GetText();

                    // The tab texts are rebuilt so the new name appears.
                    UpdateTabs();
                }
            }
        }

        private void RemoveDialog_Click(object sender, EventArgs e)
        {
            int idx = fenleLinGroupBox1.LastClickedTab;
            // At least two pages are required, so the last remaining page can never be removed.
            if (idx != -1 && logGraphPages.Count > idx && logGraphPages.Count >= 2)
            {
                // If the shown page is being removed, the plot first switches to the page before
                // it, or to index 1 when removing index 0. Example: with pages [A,B,C] showing A,
                // removing index 0 shows B, and the list becomes [B,C].
                if (logGraphPages[idx] == fenleLinLogPlotControl1.LogGraphSetup)
                {
                    //go to another one
                    int tt = idx - 1;
                    if (idx == 0)
                        tt = 1;

                    SetCurrentLogGraph(logGraphPages[tt]);
                }

                logGraphPages.RemoveAt(idx);

                UpdateTabs();
            }
        }

        private void AddDialog_Click(object sender, EventArgs e)
        {
            int idx = fenleLinGroupBox1.LastClickedTab;
            // With no clicked tab, the new page goes after the last one.
            if (idx == -1)
                idx = logGraphPages.Count - 1;

            if (logGraphPages.Count > idx)
            {
                TextInputDialog d = new TextInputDialog();
                d.Text = "Enter name";

                d.SetText("Graph name");

                if (d.ShowDialog() == DialogResult.OK)
                {
                    // Inserts right after the reference page and builds the new page from the
                    // entered name and that page. Example: with pages [A,B] and tab 0 clicked, the
                    // result is [A,new,B]. The new page is not made current.
                    logGraphPages.Insert(idx + 1, new LogPageGraphSetup(d.GetText(), logGraphPages[idx]));

                    UpdateTabs();
                }
            }
        }

        /// <summary>
        /// Rebuilds the tab texts in list order so tab index equals logGraphPages index, then
        /// repaints the box.
        /// </summary>
        private void UpdateTabs()
        {
            fenleLinGroupBox1.FakeTabList.Clear();

            foreach (LogPageGraphSetup a in logGraphPages)
            {
                fenleLinGroupBox1.FakeTabList.Add(a.PageName);
            }

            fenleLinGroupBox1.Invalidate();
        }

        //set title + turn off topmost when the main form can't take focus
        private void UpdateTitle()
        {
            Text = "Mtune Log Viewer - " + Path.GetFileName(fileNameToOpen);

            // Only the part after the last backslash is shown. With no backslash, LastIndexOf
            // returns -1 and the full string is kept.
            if (fenleLinLogPlotControl1.CompareLogFileName != "")
                Text += " (compared to: " + fenleLinLogPlotControl1.CompareLogFileName.Substring(fenleLinLogPlotControl1.CompareLogFileName.LastIndexOf('\\') + 1) + ")";

            // Runs on every timer tick, so a stuck topmost state is cleared within about a second.
            if (!mainForm.CanFocus && TopMost)
            {
                TopMost = false;
                Console.WriteLine("Resetting LogView topmost!");

                mainForm.Focus();
            }
        }

        /// <summary>
        /// Settings are saved each time the window loses activation, not only on close.
        /// </summary>
        protected override void OnDeactivate(EventArgs e)
        {
            SaveSettings();
            base.OnDeactivate(e);
        }

        /// <summary>
        /// Writes the same keys OnLoad reads, and does nothing at all when dontSaveSettings is set.
        /// </summary>
        void SaveSettings()
        {
            Debug.WriteLine("LogViewer save settings");
            if (!dontSaveSettings)
            {
                localSettings.PutSetting("LogView/StepSize", fenleLinLogPlotControl1.StepSize);
                localSettings.PutSetting("LogView/DarkBackColor", fenleLinLogPlotControl1.DarkBackColor);
                localSettings.PutSetting("LogView/DisplayOverview", fenleLinLogPlotControl1.DisplayOverview);
                localSettings.PutSetting("LogView/DisplayGridLines", fenleLinLogPlotControl1.DisplayGridLines);
                localSettings.PutSetting("LogView/ExpandedGroups", fenleLinDataViewControl1.expandedGroups);

                localSettings.PutSetting("LogView/GraphPageCount", logGraphPages.Count);
                for (int i = 0; i < logGraphPages.Count; i++)
                {
                    string path = "";
                    if (i == 0)
                    {
                        //legacy path (the first graph page)
                        path = "LogView/";
                    }
                    else
                    {
                        path = "LogView/Page" + i + "_";
                    }

                    localSettings.PutSetting(path + "PlotAreaCount", logGraphPages[i].PlotAreaCount);
                    localSettings.PutSetting(path + "Name", logGraphPages[i].PageName);

                    // An empty area writes nothing, so any list stored earlier under that key
                    // stays and is what OnLoad reads back.
                    for (int j = 0; j < logGraphPages[i].PlotAreaCount; j++)
                    {
                        List<int> savedCHList = FenleLinLogPlotControl.GetChannelListForPlotAreaNr(logGraphPages[i].ChannelBindings, j);
                        if (savedCHList.Count != 0)
                            localSettings.PutSetting(path + "Items-" + j, savedCHList);
                    }
                }

                // Bounds are saved only in the Normal state, so maximised or minimised sizes never
                // replace the stored window rectangle.
                if (this.WindowState == System.Windows.Forms.FormWindowState.Normal)
                {
                    localSettings.PutSetting("LogView/Width", this.Width);
                    localSettings.PutSetting("LogView/Height", this.Height);
                    localSettings.PutSetting("LogView/Top", this.Top);
                    localSettings.PutSetting("LogView/Left", this.Left);
                }

                localSettings.PutSetting("LogView/TopMost", this.TopMost);

                //presets
                localSettings.PutSetting("LogPresetFile/Count", fenleLinLogPlotControl1.ChannelSetupNames.Count);
                for (int i = 0; i < fenleLinLogPlotControl1.ChannelSetupNames.Count; i++)
                {
                    if (fenleLinLogPlotControl1.ChannelSetupCH[i].Count != 0)
                    {
                        localSettings.PutSetting("LogPresetFile/Name-" + i, fenleLinLogPlotControl1.ChannelSetupNames[i]);
                        localSettings.PutSetting("LogPresetFile/Items-" + i, fenleLinLogPlotControl1.ChannelSetupCH[i]);
                    }
                }
            }
        }

        /// <summary>
        /// Settings are saved first. Changed notes then trigger AddCompareDataToLog, and the freeze
        /// frame is invalidated last, before the base closing logic.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            SaveSettings();
            //save notes

            if (fileDataLogHandler.savedNotes.DataChanged)
            {
                fileDataLogHandler.AddCompareDataToLog();
            }

            if (freezeFrameHandler != null)
            {
                freezeFrameHandler.FreezeFrameValid = false;
                freezeFrameHandler.SendUpdateEvent();
            }

            base.OnClosing(e);
        }

        /// <summary>
        /// Wired to the notes box's TextChanged and each numeric box's Validated. It copies every
        /// notes field, not just the sender's, so savedNotes always matches all controls. It then
        /// flags DataChanged and recomputes the split labels.
        /// </summary>
        void GUIDataChanged(object sender, EventArgs e)
        {
            if (GUILoading)
                return;
            // Mono's Form close validates every child: only a box the user changed marks the notes changed.
            if (sender is TextBox box && !box.Modified)
                return;

            fileDataLogHandler.savedNotes.Notes = textBoxNotes.Text;

            fileDataLogHandler.savedNotes.Time60 = numericTextBox60Time.DoubleValue;
            fileDataLogHandler.savedNotes.Time330 = numericTextBox330Time.DoubleValue;
            fileDataLogHandler.savedNotes.Time660 = numericTextBox660Time.DoubleValue;
            fileDataLogHandler.savedNotes.Time1000 = numericTextBox1000Time.DoubleValue;
            fileDataLogHandler.savedNotes.Time1320 = numericTextBox1320Time.DoubleValue;

            fileDataLogHandler.savedNotes.Speed660 = numericTextBox660Spd.DoubleValue;
            fileDataLogHandler.savedNotes.Speed1320 = numericTextBox1320Spd.DoubleValue;

            fileDataLogHandler.savedNotes.DataChanged = true;

            UpdateCalculatedFields();
        }

        /// <summary>
        /// Raises GUILoading around the control updates so GUIDataChanged ignores them. DataChanged
        /// is cleared afterwards so a freshly loaded log counts as unchanged.
        /// </summary>
        void UpdateGUIFromSavedNotes()
        {
            GUILoading = true;
            // Bare "\n" line breaks become "\r\n" so the multiline box shows them as separate
            // lines.
            textBoxNotes.Text = fileDataLogHandler.savedNotes.Notes.Replace("\n", "\r\n");

            numericTextBox60Time.DoubleValue = fileDataLogHandler.savedNotes.Time60;
            numericTextBox330Time.DoubleValue = fileDataLogHandler.savedNotes.Time330;
            numericTextBox660Time.DoubleValue = fileDataLogHandler.savedNotes.Time660;
            numericTextBox1000Time.DoubleValue = fileDataLogHandler.savedNotes.Time1000;
            numericTextBox1320Time.DoubleValue = fileDataLogHandler.savedNotes.Time1320;

            numericTextBox660Spd.DoubleValue = fileDataLogHandler.savedNotes.Speed660;
            numericTextBox1320Spd.DoubleValue = fileDataLogHandler.savedNotes.Speed1320;

            fileDataLogHandler.savedNotes.DataChanged = false;

            UpdateCalculatedFields();
            GUILoading = false;
        }

        /// <summary>
        /// Fills the three split labels from differences of the stored times; the 1000' time plays
        /// no part. Example: Time60 1.5 and Time330 4.25 give t1 2.75, shown as "60'-330': 2.75 s".
        /// A zero or negative difference blanks the label, for example when a later time is still
        /// 0.
        /// </summary>
        void UpdateCalculatedFields()
        {
            double t1 = fileDataLogHandler.savedNotes.Time330 - fileDataLogHandler.savedNotes.Time60;
            double t2 = fileDataLogHandler.savedNotes.Time660 - fileDataLogHandler.savedNotes.Time330;
            double t3 = fileDataLogHandler.savedNotes.Time1320 - fileDataLogHandler.savedNotes.Time660;

            if (t1 > 0)
                labelIncTime1.Text = "60'-330': " + string.Format(CultureInfo.InvariantCulture, "{0}", t1) + " s";
            else
                labelIncTime1.Text = "";

            if (t2 > 0)
                labelIncTime2.Text = "330'-1/8: " + string.Format(CultureInfo.InvariantCulture, "{0}", t2) + " s";
            else
                labelIncTime2.Text = "";

            if (t3 > 0)
                labelIncTime3.Text = "1/8-1/4: " + string.Format(CultureInfo.InvariantCulture, "{0}", t3) + " s";
            else
                labelIncTime3.Text = "";
        }
        #endregion LOAD_SAVE

        #region SEARCH

        /// <summary>
        /// Text that does not parse with invariant culture, including empty text, turns
        /// highlighting off. Indices 0 to 4 map in combo order, and any other index, including -1,
        /// falls through to LESSORQEUAL.
        /// </summary>
        void UpdateSearch()
        {
            if (Double.TryParse(textBox_searchCompareVal.Text, NumberStyles.Float, CultureInfo.InvariantCulture, out double compVal))
            {
                FenleLinLogPlotControl.HightlightOperators op;
                if (comboBox_searchOp.SelectedIndex == 0)
                    op = FenleLinLogPlotControl.HightlightOperators.EQUAL;
                else if (comboBox_searchOp.SelectedIndex == 1)
                    op = FenleLinLogPlotControl.HightlightOperators.NOTEQUAL;
                else if (comboBox_searchOp.SelectedIndex == 2)
                    op = FenleLinLogPlotControl.HightlightOperators.GREATERTHAN;
                else if (comboBox_searchOp.SelectedIndex == 3)
                    op = FenleLinLogPlotControl.HightlightOperators.LESSTHAN;
                else if (comboBox_searchOp.SelectedIndex == 4)
                    op = FenleLinLogPlotControl.HightlightOperators.GRATHEROREQUAL;
                else
                    op = FenleLinLogPlotControl.HightlightOperators.LESSORQEUAL;

                fenleLinLogPlotControl1.HightlightEnable = true;
                // The channel to test is whatever the search selector currently holds. Every
                // change to text, operator or channel reapplies all four settings.
                fenleLinLogPlotControl1.HightlightCHIndex = linkedRTSelectControl_searchValue.SelectedIndex;
                fenleLinLogPlotControl1.HighlightOperator = op;
                fenleLinLogPlotControl1.HighlightCompareValue = compVal;
            }
            else
            {
                fenleLinLogPlotControl1.HightlightEnable = false;
            }

            fenleLinLogPlotControl1.Invalidate();
        }

        private void textBox_searchCompareVal_TextChanged(object sender, EventArgs e)
        {
            UpdateSearch();
        }

        private void comboBox_searchOp_SelectedIndexChanged(object sender, EventArgs e)
        {
            UpdateSearch();
        }

        private void linkedRTSelectControl_searchValue_IndexChangedEvent(object sender, EventArgs e)
        {
            UpdateSearch();
        }

        /// <summary>
        /// Does nothing unless the search currently has highlighting enabled.
        /// </summary>
        private void formGenButton_showPrev_Click(object sender, EventArgs e)
        {
            if (fenleLinLogPlotControl1.HightlightEnable)
                fenleLinLogPlotControl1.ShowPreviusHightlight();
        }

        private void formGenButton_showNext_Click(object sender, EventArgs e)
        {
            if (fenleLinLogPlotControl1.HightlightEnable)
                fenleLinLogPlotControl1.ShowNextHightlight();
        }
        #endregion SEARCH

        #region EMBEDDED_TUNE
        /// <summary>
        /// Extracts the embedded tune to a file and hands its path to the main form to open. On
        /// failure only a message is shown. OnLoad also calls this for the not-yet-connected case.
        /// </summary>
        void LoadEmbeddedTuneIntoMTune()
        {
            string outfile;
            if (!fileDataLogHandler.ExtractEmbeddedTuneFile(out outfile))
            {
                MessageBox.Show("Failed to extract tune file!");
            }
            else
            {
                Debug.WriteLine(outfile);

                mainForm.OpenTuneFile(outfile);
            }
        }

        private void loadEmbeddedTune_Click(object sender, EventArgs e)
        {
            LoadEmbeddedTuneIntoMTune();
        }

        /// <summary>
        /// Same extraction as loading, but the main form compares the file against the current tune
        /// instead of opening it.
        /// </summary>
        private void compareEmbeddedTune_Click(object sender, EventArgs e)
        {
            string outfile;
            if (!fileDataLogHandler.ExtractEmbeddedTuneFile(out outfile))
            {
                MessageBox.Show("Failed to extract tune file!");
            }
            else
            {
                Debug.WriteLine(outfile);

                mainForm.CompareTuneFile(outfile);
            }
        }
        #endregion EMBEDDED_TUNE

        #region ScatterPlot
        /// <summary>
        /// Arms select mode. The next three valid plot clicks choose X, Y and Z in that order.
        /// </summary>
        private void formGenButton_scatterPlot_selectInLog_Click(object sender, EventArgs e)
        {
            scatterPlotSelectInLogState = 1;
        }

        /// <summary>
        /// Opens a new, non-modal window on every call, built from the current X, Y and Z selector
        /// indices. Also called from the plot click handler once Z is chosen.
        /// </summary>
        private void formGenButton_scatterPlot_openNewWindow_Click(object sender, EventArgs e)
        {
            Controls.LogPlotControl.ScatterPlotForm ss = new Controls.LogPlotControl.ScatterPlotForm(fileDataLogHandler, rtDataHandler, localSettings);

            ss.scatterPlotControl1.XChannelIndex = linkedRTSelectControl_ScatterPlotX.SelectedIndex;
            ss.scatterPlotControl1.YChannelIndex = linkedRTSelectControl_ScatterPlotY.SelectedIndex;
            ss.scatterPlotControl1.ZChannelIndex = linkedRTSelectControl_ScatterPlotZ.SelectedIndex;

            ss.Show();
        }

        #endregion ScatterPlot

        #region Designer
        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// Disposes the component container when disposing, then lets the base form release its
        /// controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds and lays out all controls. The numeric timeslip boxes report changes on
        /// Validated, while the notes box reports on TextChanged, and both feed GUIDataChanged.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LogViewDlg));
            this.fenleLinGroupBox1 = new main.FenleLinGroupBox();
            this.fenleLinLogPlotControl1 = new FenleLin.Controls.FenleLinLogPlotControl();
            this.fenleLinTabControl1 = new CaltaVex.FenleLinTabControl();
            this.tabPage1 = new System.Windows.Forms.TabPage();
            this.fenleLinDataViewControl1 = new FenleLin.Controls.FenleLinDataViewControl();
            this.tabPage5 = new System.Windows.Forms.TabPage();
            this.formGenButton_scatterPlot_selectInLog = new CaltaVex.FormGenButton();
            this.formGenButton_scatterPlot_openNewWindow = new CaltaVex.FormGenButton();
            this.label15 = new System.Windows.Forms.Label();
            this.linkedRTSelectControl_ScatterPlotZ = new FenleLin.ECUGuiCtrl.LinkedRTSelectControl();
            this.label14 = new System.Windows.Forms.Label();
            this.linkedRTSelectControl_ScatterPlotY = new FenleLin.ECUGuiCtrl.LinkedRTSelectControl();
            this.label13 = new System.Windows.Forms.Label();
            this.label11 = new System.Windows.Forms.Label();
            this.linkedRTSelectControl_ScatterPlotX = new FenleLin.ECUGuiCtrl.LinkedRTSelectControl();
            this.tabPage2 = new System.Windows.Forms.TabPage();
            this.label12 = new System.Windows.Forms.Label();
            this.labelSpd2 = new System.Windows.Forms.Label();
            this.labelSpd1 = new System.Windows.Forms.Label();
            this.label9 = new System.Windows.Forms.Label();
            this.label8 = new System.Windows.Forms.Label();
            this.label7 = new System.Windows.Forms.Label();
            this.numericTextBox1320Spd = new CaltaVex.NumericTextBox();
            this.numericTextBox660Spd = new CaltaVex.NumericTextBox();
            this.label6 = new System.Windows.Forms.Label();
            this.numericTextBox1320Time = new CaltaVex.NumericTextBox();
            this.label5 = new System.Windows.Forms.Label();
            this.numericTextBox1000Time = new CaltaVex.NumericTextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.numericTextBox660Time = new CaltaVex.NumericTextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.numericTextBox330Time = new CaltaVex.NumericTextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.numericTextBox60Time = new CaltaVex.NumericTextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.textBoxNotes = new System.Windows.Forms.TextBox();
            this.tabPage3 = new System.Windows.Forms.TabPage();
            this.formGenButton_showNext = new CaltaVex.FormGenButton();
            this.formGenButton_showPrev = new CaltaVex.FormGenButton();
            this.textBox_searchCompareVal = new System.Windows.Forms.TextBox();
            this.comboBox_searchOp = new System.Windows.Forms.ComboBox();
            this.linkedRTSelectControl_searchValue = new FenleLin.ECUGuiCtrl.LinkedRTSelectControl();
            this.tabPage4 = new System.Windows.Forms.TabPage();
            this.compareEmbeddedTune = new CaltaVex.FormGenButton();
            this.loadEmbeddedTune = new CaltaVex.FormGenButton();
            this.label10 = new System.Windows.Forms.Label();
            this.tabPage6 = new System.Windows.Forms.TabPage();
            this.labelInfo2 = new System.Windows.Forms.Label();
            this.labelInfo = new System.Windows.Forms.Label();
            this.labelIncTime2 = new System.Windows.Forms.Label();
            this.labelIncTime1 = new System.Windows.Forms.Label();
            this.labelIncTime3 = new System.Windows.Forms.Label();
            this.fenleLinGroupBox1.SuspendLayout();
            this.fenleLinTabControl1.SuspendLayout();
            this.tabPage1.SuspendLayout();
            this.tabPage5.SuspendLayout();
            this.tabPage2.SuspendLayout();
            this.tabPage3.SuspendLayout();
            this.tabPage4.SuspendLayout();
            this.tabPage6.SuspendLayout();
            this.SuspendLayout();
            // 
            // fenleLinGroupBox1
            // 
            this.fenleLinGroupBox1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.fenleLinGroupBox1.BackColor = System.Drawing.Color.Black;
            this.fenleLinGroupBox1.BorderColor = System.Drawing.Color.Red;
            this.fenleLinGroupBox1.BorderRadius = 10;
            this.fenleLinGroupBox1.BorderWidth = 1;
            this.fenleLinGroupBox1.Controls.Add(this.fenleLinLogPlotControl1);
            this.fenleLinGroupBox1.FillColor = System.Drawing.Color.FromArgb(((int)(((byte)(25)))), ((int)(((byte)(25)))), ((int)(((byte)(25)))));
            this.fenleLinGroupBox1.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.fenleLinGroupBox1.ForeColor = System.Drawing.Color.White;
            this.fenleLinGroupBox1.LastClickedTab = 0;
            this.fenleLinGroupBox1.Location = new System.Drawing.Point(0, 3);
            this.fenleLinGroupBox1.Name = "fenleLinGroupBox1";
            this.fenleLinGroupBox1.SelectedIndex = 0;
            this.fenleLinGroupBox1.Size = new System.Drawing.Size(724, 269);
            this.fenleLinGroupBox1.TabIndex = 4;
            this.fenleLinGroupBox1.TabMode = true;
            this.fenleLinGroupBox1.TabStop = false;
            this.fenleLinGroupBox1.Text = "Log Graph 1";
            // 
            // fenleLinLogPlotControl1
            // 
            this.fenleLinLogPlotControl1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.fenleLinLogPlotControl1.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(25)))), ((int)(((byte)(25)))), ((int)(((byte)(25)))));
            this.fenleLinLogPlotControl1.DarkBackColor = false;
            this.fenleLinLogPlotControl1.DisablePauseButton = false;
            this.fenleLinLogPlotControl1.DisplayGridLines = false;
            this.fenleLinLogPlotControl1.DisplayOverview = false;
            this.fenleLinLogPlotControl1.FollowLatestData = true;
            this.fenleLinLogPlotControl1.ForeColor = System.Drawing.Color.Black;
            this.fenleLinLogPlotControl1.FrameColor = System.Drawing.Color.Transparent;
            this.fenleLinLogPlotControl1.Location = new System.Drawing.Point(4, 20);
            this.fenleLinLogPlotControl1.Name = "fenleLinLogPlotControl1";
            this.fenleLinLogPlotControl1.PlotAreaCount = 2;
            this.fenleLinLogPlotControl1.Size = new System.Drawing.Size(716, 248);
            this.fenleLinLogPlotControl1.StepSize = 4;
            this.fenleLinLogPlotControl1.TabIndex = 0;
            // 
            // fenleLinTabControl1
            // 
            this.fenleLinTabControl1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.fenleLinTabControl1.BackColor = System.Drawing.Color.Black;
            this.fenleLinTabControl1.BorderRadius = 10;
            this.fenleLinTabControl1.BorderSelectedColor = System.Drawing.Color.Red;
            this.fenleLinTabControl1.BorderUnselectedColor = System.Drawing.Color.Gray;
            this.fenleLinTabControl1.BorderWidth = 1;
            this.fenleLinTabControl1.Controls.Add(this.tabPage1);
            this.fenleLinTabControl1.Controls.Add(this.tabPage5);
            this.fenleLinTabControl1.Controls.Add(this.tabPage2);
            this.fenleLinTabControl1.Controls.Add(this.tabPage3);
            this.fenleLinTabControl1.Controls.Add(this.tabPage4);
            this.fenleLinTabControl1.Controls.Add(this.tabPage6);
            this.fenleLinTabControl1.DisplayExtraButton = false;
            this.fenleLinTabControl1.ExtraButtonText = "";
            this.fenleLinTabControl1.FillColorSelected = System.Drawing.Color.FromArgb(((int)(((byte)(25)))), ((int)(((byte)(25)))), ((int)(((byte)(25)))));
            this.fenleLinTabControl1.FillColorUnselected = System.Drawing.Color.FromArgb(((int)(((byte)(25)))), ((int)(((byte)(25)))), ((int)(((byte)(25)))));
            this.fenleLinTabControl1.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.fenleLinTabControl1.ItemSize = new System.Drawing.Size(75, 16);
            this.fenleLinTabControl1.Location = new System.Drawing.Point(0, 271);
            this.fenleLinTabControl1.Name = "fenleLinTabControl1";
            this.fenleLinTabControl1.SelectedIndex = 0;
            this.fenleLinTabControl1.Size = new System.Drawing.Size(724, 148);
            this.fenleLinTabControl1.TabIndex = 3;
            this.fenleLinTabControl1.TextSelectedColor = System.Drawing.Color.White;
            this.fenleLinTabControl1.TextUnselectedColor = System.Drawing.Color.White;
            // 
            // tabPage1
            // 
            this.tabPage1.Controls.Add(this.fenleLinDataViewControl1);
            this.tabPage1.Location = new System.Drawing.Point(4, 20);
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage1.Size = new System.Drawing.Size(716, 124);
            this.tabPage1.TabIndex = 0;
            this.tabPage1.Text = "All logged data";
            // 
            // fenleLinDataViewControl1
            // 
            this.fenleLinDataViewControl1.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(25)))), ((int)(((byte)(25)))), ((int)(((byte)(25)))));
            this.fenleLinDataViewControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.fenleLinDataViewControl1.FileDataLogHandler = null;
            this.fenleLinDataViewControl1.GroupHeaderColor = System.Drawing.Color.Yellow;
            this.fenleLinDataViewControl1.Location = new System.Drawing.Point(3, 3);
            this.fenleLinDataViewControl1.Name = "fenleLinDataViewControl1";
            this.fenleLinDataViewControl1.RtDataHandler = null;
            this.fenleLinDataViewControl1.Size = new System.Drawing.Size(710, 118);
            this.fenleLinDataViewControl1.TabIndex = 1;
            // 
            // tabPage5
            // 
            this.tabPage5.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(25)))), ((int)(((byte)(25)))), ((int)(((byte)(25)))));
            this.tabPage5.Controls.Add(this.formGenButton_scatterPlot_selectInLog);
            this.tabPage5.Controls.Add(this.formGenButton_scatterPlot_openNewWindow);
            this.tabPage5.Controls.Add(this.label15);
            this.tabPage5.Controls.Add(this.linkedRTSelectControl_ScatterPlotZ);
            this.tabPage5.Controls.Add(this.label14);
            this.tabPage5.Controls.Add(this.linkedRTSelectControl_ScatterPlotY);
            this.tabPage5.Controls.Add(this.label13);
            this.tabPage5.Controls.Add(this.label11);
            this.tabPage5.Controls.Add(this.linkedRTSelectControl_ScatterPlotX);
            this.tabPage5.Location = new System.Drawing.Point(4, 20);
            this.tabPage5.Name = "tabPage5";
            this.tabPage5.Size = new System.Drawing.Size(716, 124);
            this.tabPage5.TabIndex = 4;
            this.tabPage5.Text = "Scatter Plot";
            // 
            // formGenButton_scatterPlot_selectInLog
            // 
            this.formGenButton_scatterPlot_selectInLog.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.formGenButton_scatterPlot_selectInLog.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F);
            this.formGenButton_scatterPlot_selectInLog.ForeColor = System.Drawing.Color.DarkGray;
            this.formGenButton_scatterPlot_selectInLog.Location = new System.Drawing.Point(239, 23);
            this.formGenButton_scatterPlot_selectInLog.Name = "formGenButton_scatterPlot_selectInLog";
            this.formGenButton_scatterPlot_selectInLog.Size = new System.Drawing.Size(113, 29);
            this.formGenButton_scatterPlot_selectInLog.TabIndex = 11;
            this.formGenButton_scatterPlot_selectInLog.Text = "Select in log";
            this.formGenButton_scatterPlot_selectInLog.UseVisualStyleBackColor = true;
            this.formGenButton_scatterPlot_selectInLog.Click += new System.EventHandler(this.formGenButton_scatterPlot_selectInLog_Click);
            // 
            // formGenButton_scatterPlot_openNewWindow
            // 
            this.formGenButton_scatterPlot_openNewWindow.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.formGenButton_scatterPlot_openNewWindow.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F);
            this.formGenButton_scatterPlot_openNewWindow.ForeColor = System.Drawing.Color.DarkGray;
            this.formGenButton_scatterPlot_openNewWindow.Location = new System.Drawing.Point(239, 58);
            this.formGenButton_scatterPlot_openNewWindow.Name = "formGenButton_scatterPlot_openNewWindow";
            this.formGenButton_scatterPlot_openNewWindow.Size = new System.Drawing.Size(113, 49);
            this.formGenButton_scatterPlot_openNewWindow.TabIndex = 10;
            this.formGenButton_scatterPlot_openNewWindow.Text = "Open new plot window...";
            this.formGenButton_scatterPlot_openNewWindow.UseVisualStyleBackColor = true;
            this.formGenButton_scatterPlot_openNewWindow.Click += new System.EventHandler(this.formGenButton_scatterPlot_openNewWindow_Click);
            // 
            // label15
            // 
            this.label15.AutoSize = true;
            this.label15.ForeColor = System.Drawing.Color.White;
            this.label15.Location = new System.Drawing.Point(8, 91);
            this.label15.Name = "label15";
            this.label15.Size = new System.Drawing.Size(17, 15);
            this.label15.TabIndex = 9;
            this.label15.Text = "Z:";
            // 
            // linkedRTSelectControl_ScatterPlotZ
            // 
            this.linkedRTSelectControl_ScatterPlotZ.BackColor = System.Drawing.Color.Transparent;
            this.linkedRTSelectControl_ScatterPlotZ.Location = new System.Drawing.Point(34, 87);
            this.linkedRTSelectControl_ScatterPlotZ.Name = "linkedRTSelectControl_ScatterPlotZ";
            this.linkedRTSelectControl_ScatterPlotZ.SelectedIndex = 0;
            this.linkedRTSelectControl_ScatterPlotZ.Size = new System.Drawing.Size(187, 20);
            this.linkedRTSelectControl_ScatterPlotZ.TabIndex = 8;
            // 
            // label14
            // 
            this.label14.AutoSize = true;
            this.label14.ForeColor = System.Drawing.Color.White;
            this.label14.Location = new System.Drawing.Point(8, 65);
            this.label14.Name = "label14";
            this.label14.Size = new System.Drawing.Size(17, 15);
            this.label14.TabIndex = 7;
            this.label14.Text = "Y:";
            // 
            // linkedRTSelectControl_ScatterPlotY
            // 
            this.linkedRTSelectControl_ScatterPlotY.BackColor = System.Drawing.Color.Transparent;
            this.linkedRTSelectControl_ScatterPlotY.Location = new System.Drawing.Point(34, 61);
            this.linkedRTSelectControl_ScatterPlotY.Name = "linkedRTSelectControl_ScatterPlotY";
            this.linkedRTSelectControl_ScatterPlotY.SelectedIndex = 0;
            this.linkedRTSelectControl_ScatterPlotY.Size = new System.Drawing.Size(187, 20);
            this.linkedRTSelectControl_ScatterPlotY.TabIndex = 6;
            // 
            // label13
            // 
            this.label13.AutoSize = true;
            this.label13.ForeColor = System.Drawing.Color.White;
            this.label13.Location = new System.Drawing.Point(8, 39);
            this.label13.Name = "label13";
            this.label13.Size = new System.Drawing.Size(18, 15);
            this.label13.TabIndex = 5;
            this.label13.Text = "X:";
            // 
            // label11
            // 
            this.label11.AutoSize = true;
            this.label11.ForeColor = System.Drawing.Color.White;
            this.label11.Location = new System.Drawing.Point(3, 10);
            this.label11.Name = "label11";
            this.label11.Size = new System.Drawing.Size(124, 15);
            this.label11.TabIndex = 4;
            this.label11.Text = "Scatter plot channels:";
            // 
            // linkedRTSelectControl_ScatterPlotX
            // 
            this.linkedRTSelectControl_ScatterPlotX.BackColor = System.Drawing.Color.Transparent;
            this.linkedRTSelectControl_ScatterPlotX.Location = new System.Drawing.Point(34, 35);
            this.linkedRTSelectControl_ScatterPlotX.Name = "linkedRTSelectControl_ScatterPlotX";
            this.linkedRTSelectControl_ScatterPlotX.SelectedIndex = 0;
            this.linkedRTSelectControl_ScatterPlotX.Size = new System.Drawing.Size(187, 20);
            this.linkedRTSelectControl_ScatterPlotX.TabIndex = 1;
            // 
            // tabPage2
            // 
            this.tabPage2.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(25)))), ((int)(((byte)(25)))), ((int)(((byte)(25)))));
            this.tabPage2.Controls.Add(this.labelIncTime3);
            this.tabPage2.Controls.Add(this.labelIncTime1);
            this.tabPage2.Controls.Add(this.labelIncTime2);
            this.tabPage2.Controls.Add(this.label12);
            this.tabPage2.Controls.Add(this.labelSpd2);
            this.tabPage2.Controls.Add(this.labelSpd1);
            this.tabPage2.Controls.Add(this.label9);
            this.tabPage2.Controls.Add(this.label8);
            this.tabPage2.Controls.Add(this.label7);
            this.tabPage2.Controls.Add(this.numericTextBox1320Spd);
            this.tabPage2.Controls.Add(this.numericTextBox660Spd);
            this.tabPage2.Controls.Add(this.label6);
            this.tabPage2.Controls.Add(this.numericTextBox1320Time);
            this.tabPage2.Controls.Add(this.label5);
            this.tabPage2.Controls.Add(this.numericTextBox1000Time);
            this.tabPage2.Controls.Add(this.label4);
            this.tabPage2.Controls.Add(this.numericTextBox660Time);
            this.tabPage2.Controls.Add(this.label3);
            this.tabPage2.Controls.Add(this.numericTextBox330Time);
            this.tabPage2.Controls.Add(this.label2);
            this.tabPage2.Controls.Add(this.numericTextBox60Time);
            this.tabPage2.Controls.Add(this.label1);
            this.tabPage2.Controls.Add(this.textBoxNotes);
            this.tabPage2.Location = new System.Drawing.Point(4, 20);
            this.tabPage2.Name = "tabPage2";
            this.tabPage2.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage2.Size = new System.Drawing.Size(716, 124);
            this.tabPage2.TabIndex = 1;
            this.tabPage2.Text = "Notes/Timeslip";
            // 
            // label12
            // 
            this.label12.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label12.ForeColor = System.Drawing.Color.White;
            this.label12.Location = new System.Drawing.Point(582, 8);
            this.label12.Name = "label12";
            this.label12.Size = new System.Drawing.Size(126, 111);
            this.label12.TabIndex = 19;
            this.label12.Text = "To highlight the times, log channel \"Time after launch\", or \"Engine runtime\".\r\nRig" +
    "ht click the launch position in the log and select Time Reference->Set 0.";
            // 
            // labelSpd2
            // 
            this.labelSpd2.ForeColor = System.Drawing.Color.White;
            this.labelSpd2.Location = new System.Drawing.Point(430, 104);
            this.labelSpd2.Name = "labelSpd2";
            this.labelSpd2.Size = new System.Drawing.Size(52, 18);
            this.labelSpd2.TabIndex = 18;
            this.labelSpd2.Text = "<spd>";
            // 
            // labelSpd1
            // 
            this.labelSpd1.ForeColor = System.Drawing.Color.White;
            this.labelSpd1.Location = new System.Drawing.Point(430, 57);
            this.labelSpd1.Name = "labelSpd1";
            this.labelSpd1.Size = new System.Drawing.Size(52, 18);
            this.labelSpd1.TabIndex = 17;
            this.labelSpd1.Text = "<spd>";
            // 
            // label9
            // 
            this.label9.ForeColor = System.Drawing.Color.White;
            this.label9.Location = new System.Drawing.Point(372, 80);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(52, 18);
            this.label9.TabIndex = 16;
            this.label9.Text = "s";
            // 
            // label8
            // 
            this.label8.ForeColor = System.Drawing.Color.White;
            this.label8.Location = new System.Drawing.Point(372, 32);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(52, 18);
            this.label8.TabIndex = 15;
            this.label8.Text = "s";
            // 
            // label7
            // 
            this.label7.ForeColor = System.Drawing.Color.White;
            this.label7.Location = new System.Drawing.Point(372, 8);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(52, 18);
            this.label7.TabIndex = 14;
            this.label7.Text = "s";
            // 
            // numericTextBox1320Spd
            // 
            this.numericTextBox1320Spd.DisplayScale = 0D;
            this.numericTextBox1320Spd.DoubleValue = 0D;
            this.numericTextBox1320Spd.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.numericTextBox1320Spd.Hexadecimal = false;
            this.numericTextBox1320Spd.IntValue = 0;
            this.numericTextBox1320Spd.Location = new System.Drawing.Point(372, 102);
            this.numericTextBox1320Spd.Name = "numericTextBox1320Spd";
            this.numericTextBox1320Spd.Size = new System.Drawing.Size(52, 20);
            this.numericTextBox1320Spd.TabIndex = 13;
            this.numericTextBox1320Spd.Text = "0";
            this.numericTextBox1320Spd.Validated += new System.EventHandler(this.GUIDataChanged);
            // 
            // numericTextBox660Spd
            // 
            this.numericTextBox660Spd.DisplayScale = 0D;
            this.numericTextBox660Spd.DoubleValue = 0D;
            this.numericTextBox660Spd.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.numericTextBox660Spd.Hexadecimal = false;
            this.numericTextBox660Spd.IntValue = 0;
            this.numericTextBox660Spd.Location = new System.Drawing.Point(372, 54);
            this.numericTextBox660Spd.Name = "numericTextBox660Spd";
            this.numericTextBox660Spd.Size = new System.Drawing.Size(52, 20);
            this.numericTextBox660Spd.TabIndex = 12;
            this.numericTextBox660Spd.Text = "0";
            this.numericTextBox660Spd.Validated += new System.EventHandler(this.GUIDataChanged);
            // 
            // label6
            // 
            this.label6.ForeColor = System.Drawing.Color.White;
            this.label6.Location = new System.Drawing.Point(256, 105);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(52, 18);
            this.label6.TabIndex = 11;
            this.label6.Text = "1/4:";
            this.label6.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // numericTextBox1320Time
            // 
            this.numericTextBox1320Time.DisplayScale = 0D;
            this.numericTextBox1320Time.DoubleValue = 0D;
            this.numericTextBox1320Time.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.numericTextBox1320Time.Hexadecimal = false;
            this.numericTextBox1320Time.IntValue = 0;
            this.numericTextBox1320Time.Location = new System.Drawing.Point(314, 102);
            this.numericTextBox1320Time.Name = "numericTextBox1320Time";
            this.numericTextBox1320Time.Size = new System.Drawing.Size(52, 20);
            this.numericTextBox1320Time.TabIndex = 10;
            this.numericTextBox1320Time.Text = "0";
            this.numericTextBox1320Time.Validated += new System.EventHandler(this.GUIDataChanged);
            // 
            // label5
            // 
            this.label5.ForeColor = System.Drawing.Color.White;
            this.label5.Location = new System.Drawing.Point(256, 81);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(52, 18);
            this.label5.TabIndex = 9;
            this.label5.Text = "1000\':";
            this.label5.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // numericTextBox1000Time
            // 
            this.numericTextBox1000Time.DisplayScale = 0D;
            this.numericTextBox1000Time.DoubleValue = 0D;
            this.numericTextBox1000Time.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.numericTextBox1000Time.Hexadecimal = false;
            this.numericTextBox1000Time.IntValue = 0;
            this.numericTextBox1000Time.Location = new System.Drawing.Point(314, 78);
            this.numericTextBox1000Time.Name = "numericTextBox1000Time";
            this.numericTextBox1000Time.Size = new System.Drawing.Size(52, 20);
            this.numericTextBox1000Time.TabIndex = 8;
            this.numericTextBox1000Time.Text = "0";
            this.numericTextBox1000Time.Validated += new System.EventHandler(this.GUIDataChanged);
            // 
            // label4
            // 
            this.label4.ForeColor = System.Drawing.Color.White;
            this.label4.Location = new System.Drawing.Point(256, 57);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(52, 18);
            this.label4.TabIndex = 7;
            this.label4.Text = "1/8:";
            this.label4.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // numericTextBox660Time
            // 
            this.numericTextBox660Time.DisplayScale = 0D;
            this.numericTextBox660Time.DoubleValue = 0D;
            this.numericTextBox660Time.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.numericTextBox660Time.Hexadecimal = false;
            this.numericTextBox660Time.IntValue = 0;
            this.numericTextBox660Time.Location = new System.Drawing.Point(314, 54);
            this.numericTextBox660Time.Name = "numericTextBox660Time";
            this.numericTextBox660Time.Size = new System.Drawing.Size(52, 20);
            this.numericTextBox660Time.TabIndex = 6;
            this.numericTextBox660Time.Text = "0";
            this.numericTextBox660Time.Validated += new System.EventHandler(this.GUIDataChanged);
            // 
            // label3
            // 
            this.label3.ForeColor = System.Drawing.Color.White;
            this.label3.Location = new System.Drawing.Point(256, 33);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(52, 18);
            this.label3.TabIndex = 5;
            this.label3.Text = "330\':";
            this.label3.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // numericTextBox330Time
            // 
            this.numericTextBox330Time.DisplayScale = 0D;
            this.numericTextBox330Time.DoubleValue = 0D;
            this.numericTextBox330Time.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.numericTextBox330Time.Hexadecimal = false;
            this.numericTextBox330Time.IntValue = 0;
            this.numericTextBox330Time.Location = new System.Drawing.Point(314, 30);
            this.numericTextBox330Time.Name = "numericTextBox330Time";
            this.numericTextBox330Time.Size = new System.Drawing.Size(52, 20);
            this.numericTextBox330Time.TabIndex = 4;
            this.numericTextBox330Time.Text = "0";
            this.numericTextBox330Time.Validated += new System.EventHandler(this.GUIDataChanged);
            // 
            // label2
            // 
            this.label2.ForeColor = System.Drawing.Color.White;
            this.label2.Location = new System.Drawing.Point(256, 9);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(52, 18);
            this.label2.TabIndex = 3;
            this.label2.Text = "60\':";
            this.label2.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // numericTextBox60Time
            // 
            this.numericTextBox60Time.DisplayScale = 0D;
            this.numericTextBox60Time.DoubleValue = 0D;
            this.numericTextBox60Time.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.numericTextBox60Time.Hexadecimal = false;
            this.numericTextBox60Time.IntValue = 0;
            this.numericTextBox60Time.Location = new System.Drawing.Point(314, 6);
            this.numericTextBox60Time.Name = "numericTextBox60Time";
            this.numericTextBox60Time.Size = new System.Drawing.Size(52, 20);
            this.numericTextBox60Time.TabIndex = 2;
            this.numericTextBox60Time.Text = "0";
            this.numericTextBox60Time.Validated += new System.EventHandler(this.GUIDataChanged);
            // 
            // label1
            // 
            this.label1.ForeColor = System.Drawing.Color.White;
            this.label1.Location = new System.Drawing.Point(8, 3);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(100, 13);
            this.label1.TabIndex = 1;
            this.label1.Text = "Notes:";
            // 
            // textBoxNotes
            // 
            this.textBoxNotes.AcceptsReturn = true;
            this.textBoxNotes.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.textBoxNotes.Location = new System.Drawing.Point(8, 19);
            this.textBoxNotes.Multiline = true;
            this.textBoxNotes.Name = "textBoxNotes";
            this.textBoxNotes.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.textBoxNotes.Size = new System.Drawing.Size(242, 101);
            this.textBoxNotes.TabIndex = 0;
            this.textBoxNotes.TextChanged += new System.EventHandler(this.GUIDataChanged);
            // 
            // tabPage3
            // 
            this.tabPage3.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(25)))), ((int)(((byte)(25)))), ((int)(((byte)(25)))));
            this.tabPage3.Controls.Add(this.formGenButton_showNext);
            this.tabPage3.Controls.Add(this.formGenButton_showPrev);
            this.tabPage3.Controls.Add(this.textBox_searchCompareVal);
            this.tabPage3.Controls.Add(this.comboBox_searchOp);
            this.tabPage3.Controls.Add(this.linkedRTSelectControl_searchValue);
            this.tabPage3.Location = new System.Drawing.Point(4, 20);
            this.tabPage3.Name = "tabPage3";
            this.tabPage3.Size = new System.Drawing.Size(716, 124);
            this.tabPage3.TabIndex = 2;
            this.tabPage3.Text = "Search";
            // 
            // formGenButton_showNext
            // 
            this.formGenButton_showNext.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.formGenButton_showNext.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F);
            this.formGenButton_showNext.ForeColor = System.Drawing.Color.DarkGray;
            this.formGenButton_showNext.Location = new System.Drawing.Point(353, 53);
            this.formGenButton_showNext.Name = "formGenButton_showNext";
            this.formGenButton_showNext.Size = new System.Drawing.Size(96, 23);
            this.formGenButton_showNext.TabIndex = 4;
            this.formGenButton_showNext.Text = "Show Next";
            this.formGenButton_showNext.UseVisualStyleBackColor = true;
            this.formGenButton_showNext.Click += new System.EventHandler(this.formGenButton_showNext_Click);
            // 
            // formGenButton_showPrev
            // 
            this.formGenButton_showPrev.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.formGenButton_showPrev.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F);
            this.formGenButton_showPrev.ForeColor = System.Drawing.Color.DarkGray;
            this.formGenButton_showPrev.Location = new System.Drawing.Point(249, 53);
            this.formGenButton_showPrev.Name = "formGenButton_showPrev";
            this.formGenButton_showPrev.Size = new System.Drawing.Size(98, 23);
            this.formGenButton_showPrev.TabIndex = 3;
            this.formGenButton_showPrev.Text = "Show Previous";
            this.formGenButton_showPrev.UseVisualStyleBackColor = true;
            this.formGenButton_showPrev.Click += new System.EventHandler(this.formGenButton_showPrev_Click);
            // 
            // textBox_searchCompareVal
            // 
            this.textBox_searchCompareVal.Location = new System.Drawing.Point(343, 15);
            this.textBox_searchCompareVal.Name = "textBox_searchCompareVal";
            this.textBox_searchCompareVal.Size = new System.Drawing.Size(100, 21);
            this.textBox_searchCompareVal.TabIndex = 2;
            this.textBox_searchCompareVal.TextChanged += new System.EventHandler(this.textBox_searchCompareVal_TextChanged);
            // 
            // comboBox_searchOp
            // 
            this.comboBox_searchOp.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox_searchOp.FormattingEnabled = true;
            this.comboBox_searchOp.Items.AddRange(new object[] {
            "== (equal to)",
            "!= (not equal to)",
            "> (greater than)",
            "< (less than)",
            ">= (greater than or equal to)",
            "<= (less than or equal to)"});
            this.comboBox_searchOp.Location = new System.Drawing.Point(201, 15);
            this.comboBox_searchOp.Name = "comboBox_searchOp";
            this.comboBox_searchOp.Size = new System.Drawing.Size(136, 23);
            this.comboBox_searchOp.TabIndex = 1;
            this.comboBox_searchOp.SelectedIndexChanged += new System.EventHandler(this.comboBox_searchOp_SelectedIndexChanged);
            // 
            // linkedRTSelectControl_searchValue
            // 
            this.linkedRTSelectControl_searchValue.BackColor = System.Drawing.Color.Transparent;
            this.linkedRTSelectControl_searchValue.Location = new System.Drawing.Point(8, 16);
            this.linkedRTSelectControl_searchValue.Name = "linkedRTSelectControl_searchValue";
            this.linkedRTSelectControl_searchValue.SelectedIndex = 0;
            this.linkedRTSelectControl_searchValue.Size = new System.Drawing.Size(187, 20);
            this.linkedRTSelectControl_searchValue.TabIndex = 0;
            this.linkedRTSelectControl_searchValue.IndexChangedEvent += new System.EventHandler(this.linkedRTSelectControl_searchValue_IndexChangedEvent);
            // 
            // tabPage4
            // 
            this.tabPage4.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(25)))), ((int)(((byte)(25)))), ((int)(((byte)(25)))));
            this.tabPage4.Controls.Add(this.compareEmbeddedTune);
            this.tabPage4.Controls.Add(this.loadEmbeddedTune);
            this.tabPage4.Controls.Add(this.label10);
            this.tabPage4.Location = new System.Drawing.Point(4, 20);
            this.tabPage4.Name = "tabPage4";
            this.tabPage4.Size = new System.Drawing.Size(716, 124);
            this.tabPage4.TabIndex = 3;
            this.tabPage4.Text = "Embedded Tune-file";
            // 
            // compareEmbeddedTune
            // 
            this.compareEmbeddedTune.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.compareEmbeddedTune.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F);
            this.compareEmbeddedTune.ForeColor = System.Drawing.Color.DarkGray;
            this.compareEmbeddedTune.Location = new System.Drawing.Point(8, 54);
            this.compareEmbeddedTune.Name = "compareEmbeddedTune";
            this.compareEmbeddedTune.Size = new System.Drawing.Size(239, 23);
            this.compareEmbeddedTune.TabIndex = 6;
            this.compareEmbeddedTune.Text = "Compare embedded tune with current tune";
            this.compareEmbeddedTune.UseVisualStyleBackColor = true;
            this.compareEmbeddedTune.Click += new System.EventHandler(this.compareEmbeddedTune_Click);
            // 
            // loadEmbeddedTune
            // 
            this.loadEmbeddedTune.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.loadEmbeddedTune.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F);
            this.loadEmbeddedTune.ForeColor = System.Drawing.Color.DarkGray;
            this.loadEmbeddedTune.Location = new System.Drawing.Point(8, 25);
            this.loadEmbeddedTune.Name = "loadEmbeddedTune";
            this.loadEmbeddedTune.Size = new System.Drawing.Size(239, 23);
            this.loadEmbeddedTune.TabIndex = 5;
            this.loadEmbeddedTune.Text = "Load embedded tune into MTune";
            this.loadEmbeddedTune.UseVisualStyleBackColor = true;
            this.loadEmbeddedTune.Click += new System.EventHandler(this.loadEmbeddedTune_Click);
            // 
            // label10
            // 
            this.label10.AutoSize = true;
            this.label10.ForeColor = System.Drawing.Color.White;
            this.label10.Location = new System.Drawing.Point(8, 9);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(229, 15);
            this.label10.TabIndex = 2;
            this.label10.Text = "This log contains an embedded tune-file.";
            // 
            // tabPage6
            // 
            this.tabPage6.Controls.Add(this.labelInfo2);
            this.tabPage6.Controls.Add(this.labelInfo);
            this.tabPage6.Location = new System.Drawing.Point(4, 20);
            this.tabPage6.Name = "tabPage6";
            this.tabPage6.Size = new System.Drawing.Size(716, 124);
            this.tabPage6.TabIndex = 5;
            this.tabPage6.Text = "Log info";
            // 
            // labelInfo2
            // 
            this.labelInfo2.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelInfo2.ForeColor = System.Drawing.Color.White;
            this.labelInfo2.Location = new System.Drawing.Point(226, 9);
            this.labelInfo2.Name = "labelInfo2";
            this.labelInfo2.Size = new System.Drawing.Size(280, 108);
            this.labelInfo2.TabIndex = 1;
            this.labelInfo2.Text = "?";
            // 
            // labelInfo
            // 
            this.labelInfo.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelInfo.ForeColor = System.Drawing.Color.White;
            this.labelInfo.Location = new System.Drawing.Point(8, 9);
            this.labelInfo.Name = "labelInfo";
            this.labelInfo.Size = new System.Drawing.Size(212, 108);
            this.labelInfo.TabIndex = 0;
            this.labelInfo.Text = "?";
            // 
            // labelIncTime2
            // 
            this.labelIncTime2.ForeColor = System.Drawing.Color.White;
            this.labelIncTime2.Location = new System.Drawing.Point(477, 57);
            this.labelIncTime2.Name = "labelIncTime2";
            this.labelIncTime2.Size = new System.Drawing.Size(99, 18);
            this.labelIncTime2.TabIndex = 20;
            this.labelIncTime2.Text = "xxxxx";
            // 
            // labelIncTime1
            // 
            this.labelIncTime1.ForeColor = System.Drawing.Color.White;
            this.labelIncTime1.Location = new System.Drawing.Point(477, 33);
            this.labelIncTime1.Name = "labelIncTime1";
            this.labelIncTime1.Size = new System.Drawing.Size(99, 18);
            this.labelIncTime1.TabIndex = 21;
            this.labelIncTime1.Text = "xxxxx";
            // 
            // labelIncTime3
            // 
            this.labelIncTime3.ForeColor = System.Drawing.Color.White;
            this.labelIncTime3.Location = new System.Drawing.Point(477, 103);
            this.labelIncTime3.Name = "labelIncTime3";
            this.labelIncTime3.Size = new System.Drawing.Size(99, 18);
            this.labelIncTime3.TabIndex = 22;
            this.labelIncTime3.Text = "xxxxx";
            // 
            // LogViewDlg
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.Black;
            this.ClientSize = new System.Drawing.Size(724, 420);
            this.Controls.Add(this.fenleLinGroupBox1);
            this.Controls.Add(this.fenleLinTabControl1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "LogViewDlg";
            this.Text = "Mtune Log Viewer";
            this.fenleLinGroupBox1.ResumeLayout(false);
            this.fenleLinTabControl1.ResumeLayout(false);
            this.tabPage1.ResumeLayout(false);
            this.tabPage5.ResumeLayout(false);
            this.tabPage5.PerformLayout();
            this.tabPage2.ResumeLayout(false);
            this.tabPage2.PerformLayout();
            this.tabPage3.ResumeLayout(false);
            this.tabPage3.PerformLayout();
            this.tabPage4.ResumeLayout(false);
            this.tabPage4.PerformLayout();
            this.tabPage6.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion Designer
    }
}
