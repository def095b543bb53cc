/*
 * Builds several pages of the main form's settings tree and holds a set of form event handlers.
 * The pages are a tune-problems list, an injector resistance test, and the fuel, ignition and
 * lambda tables. Each page builder creates a SettingsPanelPage, registers it under the given
 * parent node with AddSettingsPage, adds controls through an AutoFormGenerator, and calls
 * ArangeControls last. The tune-problems page polls its helper on a timer and redraws a grid
 * through the tuneProblemsUpdated event. The injector page rebuilds its grid when settingsHandler
 * raises VersionUpdated or LoadingCompleted, and fills the grid when InjResistanceTestDataEvent
 * fires. The other handlers open log and compare dialogs, send status-label clicks to tree nodes,
 * batch tree view updates, owner-draw tree nodes and fill the shortcuts tree.
 */
using FenleLin.ECUCom;
using FenleLin.ECUGuiCtrl;
using CaltaVex;
using FenleLin.Helpers;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Timers;
using System.Windows.Forms;

namespace main
{
    public partial class Main : Form
    {
        #region SettingsPages for variables
        /// <summary>
        /// Builds the diagnostics page that lists tune problems in a four-column grid, and shares
        /// tuneProblemsHelper with settingsHandler. It then keeps the grid in step with
        /// tuneProblemsHelper.ErrorList for the rest of the form's life.
        /// </summary>
        private void AddSettingsPage_TuneProblems(TreeNode treeNodeParent)
        {
            SettingsPanelPage newPage = new SettingsPanelPage("Tune problems", this, "settings-diagnostics-tune_problems", 142);
            AddSettingsPage(newPage, treeNodeParent);
            tuneProblemsHelper.Parent = this;
            tuneProblemsHelper.SettingsHandler = settingsHandler;
            // Polling starts as soon as the page is built, whether or not the page is shown: every
            // 2000 ms the helper re-checks the tune and then tuneProblemsUpdated is raised. A
            // Forms timer ticks on the UI thread, so the grid handler subscribed further down is
            // in place before the first tick can run.
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
            timer.Interval = 2000;
            timer.Enabled = true;
            timer.Tick += (sender, e) => {
                tuneProblemsHelper.DoErrorCheck();
                tuneProblemsUpdated?.Invoke(this, EventArgs.Empty);
            };

            AutoFormGenerator frm = new AutoFormGenerator(newPage);
            frm.AddGroupBox("Tune Problems");

            SourceGrid.Grid tuneProblemsGrid = new SourceGrid.Grid();
            tuneProblemsGrid.AutoStretchColumnsToFitWidth = true;
            tuneProblemsGrid.AutoStretchRowsToFitHeight = false;
            tuneProblemsGrid.SelectionMode = SourceGrid.GridSelectionMode.Row;
            tuneProblemsGrid.ColumnsCount = 4;
            tuneProblemsGrid.FixedRows = 1;
            tuneProblemsGrid.ClipboardMode = SourceGrid.ClipboardMode.Copy;
            tuneProblemsGrid.BorderStyle = System.Windows.Forms.BorderStyle.None;
            tuneProblemsGrid.Width = 850;
            tuneProblemsGrid.Height = 500;
            frm.AddOneLineItem(tuneProblemsGrid, "", "");

            var headerView = new SourceGrid.Cells.Views.ColumnHeader();
            headerView.Background = new DevAge.Drawing.VisualElements.ColumnHeader() {
                BackColor = Color.Gray,
                Border = DevAge.Drawing.RectangleBorder.NoBorder
            };
            headerView.Font = new Font(errorListGrid.Font, FontStyle.Bold);


            // Row 0 holds the column headers, so problem i of ErrorList is always shown in grid
            // row i + 1.
            tuneProblemsGrid.Rows.Insert(0);
            tuneProblemsGrid[0, 0] = new SourceGrid.Cells.ColumnHeader("Type");
            tuneProblemsGrid[0, 1] = new SourceGrid.Cells.ColumnHeader("Description");
            tuneProblemsGrid[0, 2] = new SourceGrid.Cells.ColumnHeader("Resolve");
            tuneProblemsGrid[0, 3] = new SourceGrid.Cells.ColumnHeader("Help");

            tuneProblemsGrid[0, 0].View = headerView;
            tuneProblemsGrid[0, 1].View = headerView;
            tuneProblemsGrid[0, 2].View = headerView;
            tuneProblemsGrid[0, 3].View = headerView;

            // The fixed widths add up to 820 pixels inside the 850-pixel grid, and
            // AutoStretchColumnsToFitWidth can widen them to fill the rest.
            tuneProblemsGrid.Columns[0].Width = 200;
            tuneProblemsGrid.Columns[1].Width = 480;
            tuneProblemsGrid.Columns[2].Width = 70;
            tuneProblemsGrid.Columns[3].Width = 70;



            // Updates the grid in place rather than rebuilding it: missing rows are added, the
            // Resolve cell is replaced only when its text changes, type and description are
            // written on every tick, and surplus rows are trimmed at the end.
            tuneProblemsUpdated += (sender, e) => {
                for (int i = 0; i < tuneProblemsHelper.ErrorList.Count; i++) {
                    int row = i + 1;

                    // The Help cell is built only when a row is first created. The Resolve cell is
                    // rebuilt whenever its text no longer matches the problem in that row.
                    if (row >= tuneProblemsGrid.RowsCount) {
                        tuneProblemsGrid.Rows.Insert(row);
                        tuneProblemsGrid[row, 0] = new SourceGrid.Cells.Cell();
                        tuneProblemsGrid[row, 1] = new SourceGrid.Cells.Cell();
                    }

                    // A null cell value counts as "", so a plain empty Resolve cell matches an
                    // empty ResolveText and is not recreated every two seconds. A button whose
                    // caption equals the current ResolveText is also kept.
                    if (tuneProblemsGrid[row, 2] == null || !Equals(tuneProblemsGrid[row, 2].Value ?? "", tuneProblemsHelper.ErrorList[i].ResolveText)) {
                        if (tuneProblemsHelper.ErrorList[i].ResolveText != "") {
                            tuneProblemsGrid[row, 2] = new SourceGrid.Cells.Button(tuneProblemsHelper.ErrorList[i].ResolveText);
                            var c = new SourceGrid.Cells.Controllers.CustomEvents();
                            // The click looks up the problem by row index when it is clicked, so
                            // it acts on whatever problem is at row - 1 at that moment, not on the
                            // object present when the button was made.
                            c.Click += (a, b) => {
                                tuneProblemsHelper.ErrorList[row - 1].ResolveEvent?.Invoke(this, EventArgs.Empty);
                            };
                            tuneProblemsGrid[row, 2].AddController(c);
                        } else {
                            tuneProblemsGrid[row, 2] = new SourceGrid.Cells.Cell();
                        }
                    }

                    // The Help button is created once per row and reused. Its click also resolves
                    // the problem by index, and the count check stops it from reading past the end
                    // of a list that has shrunk.
                    if (tuneProblemsGrid[row, 3] == null) {
                        tuneProblemsGrid[row, 3] = new SourceGrid.Cells.Button("Help");
                        var helpButton = new SourceGrid.Cells.Controllers.CustomEvents();
                        helpButton.Click += (a, b) => {
                            if (tuneProblemsHelper.ErrorList.Count > (row - 1)) {
                                var url = tuneProblemsHelper.ErrorList[row - 1].HelpLink;
                                Debug.WriteLine($"TuneProblemHelper: {url}");

                                // Opens the topic HelpLink + ".html" inside the form's help
                                // namespace; a HelpLink of "abc" opens topic "abc.html".
                                Help.ShowHelp(this, helpProvider.HelpNamespace, HelpNavigator.Topic, url + ".html");
                            }
                        };
                        tuneProblemsGrid[row, 3].AddController(helpButton);
                    }


                    tuneProblemsGrid[row, 0].Value = tuneProblemsHelper.ErrorList[i].TypeStr;
                    tuneProblemsGrid[row, 1].Value = tuneProblemsHelper.ErrorList[i].DescStr;

                }


                // RowsCount includes the header, so rows 1 to ErrorList.Count are kept. Example:
                // with 5 rows (header plus 4) and 2 problems, rows 4 and then 3 are removed.
                // Walking down from the end keeps the lower indexes stable. An empty list leaves
                // only the header.
                for (int i = tuneProblemsGrid.RowsCount - 1; i > tuneProblemsHelper.ErrorList.Count; i--) {
                    tuneProblemsGrid.Rows.Remove(i);
                }
                tuneProblemsGrid.AutoSizeCells();

            };



            frm.ArangeControls();
        }

        /// <summary>
        /// Builds the injector resistance page: a Measure button sends a test command, and a
        /// results grid shows one resistance per injector output.
        /// </summary>
        private void AddSettingsPage_INJResistanceTest(TreeNode treeNodeParent)
        {        
            SettingsPanelPage newPage = new SettingsPanelPage("Injector resistance", this, "", 143);
            var newTreeNode = AddSettingsPage(newPage, treeNodeParent);
            var tabHideHelper = new TabPageHideHandler(treeNodeParent, newTreeNode);
            // The flags are combined with bitwise OR, so the helper receives every listed ECU type
            // in one value and ties the page's tree node to them.
            tabHideHelper.AddVersionDependency(
                settingsHandler,
                ECUSettingsHandler.ECUTypes.V1 |
                    ECUSettingsHandler.ECUTypes.PRO |
                    ECUSettingsHandler.ECUTypes.RACE |
                    ECUSettingsHandler.ECUTypes.SPORT |
                    ECUSettingsHandler.ECUTypes.GEN2_RACE);

            AutoFormGenerator frm = new AutoFormGenerator(newPage);
            frm.AddGroupBox("Injector resistance measurement");
            FormGenButton startTestButton = new FormGenButton();
            startTestButton.Visible = false;
            startTestButton.BackColor = Color.Transparent;
            startTestButton.Text = "Measure";
            startTestButton.Width = 140;
            frm.AddOneLineItem((Control)startTestButton, "", "");
            Label instructionsLabel = new Label();
            instructionsLabel.ForeColor = Color.White;
            instructionsLabel.AutoSize = true;
            instructionsLabel.Text = "All injector outputs are pulsed, even outputs not configured as injectors.\n\rDisconnect any outputs that can cause problems if they are pulsed (nitrous solenoids for example).";
            frm.AddOneLineItem((Control)instructionsLabel, "", "");
            frm.AddGroupBox("Results");



            SourceGrid.Grid dataGrid = new SourceGrid.Grid();
            dataGrid.AutoStretchColumnsToFitWidth = true;
            dataGrid.SelectionMode = SourceGrid.GridSelectionMode.Column;
            dataGrid.ColumnsCount = 2;
            dataGrid.ClipboardMode = SourceGrid.ClipboardMode.Copy;
            dataGrid.BorderStyle = BorderStyle.FixedSingle;
            dataGrid.Width = 300;
            dataGrid.Height = 360;
            frm.AddOneLineItem((Control)dataGrid, "", "");

            var headerView = new SourceGrid.Cells.Views.Cell();
            headerView.Background = new DevAge.Drawing.VisualElements.BackgroundSolid(Color.LightGreen);
            headerView.Font = new Font(dataGrid.Font, FontStyle.Bold | FontStyle.Underline);


            dataGrid.Rows.Insert(0);
            dataGrid[0, 0] = new SourceGrid.Cells.RowHeader("Output");
            dataGrid[0, 1] = new SourceGrid.Cells.RowHeader("Resistance");

            dataGrid[0, 0].View = headerView;
            dataGrid[0, 1].View = headerView;

            // Sizes the results table for the connected ECU: 16 channels for PRO or GEN2_RACE, 6
            // for SPORT, otherwise 8. It removes every row below the header and adds blank rows
            // labelled "INJ 1" to "INJ n", so earlier results are cleared.
            EventHandler resHandler = (sender, e) => {
                int count = 8;
                if (settingsHandler.isPRO || settingsHandler.ECUType == ECUSettingsHandler.ECUTypes.GEN2_RACE) count = 16;
                else if (settingsHandler.isSPORT) count = 6;

                // RemoveRange starts at 1 so the header row survives; with only the header present
                // nothing is removed.
                if (dataGrid.Rows.Count > 1) {
                    dataGrid.Rows.RemoveRange(1, dataGrid.Rows.Count - 1);
                }

                for (int i = 0; i < count; i++) {
                    int row = dataGrid.RowsCount;
                    dataGrid.Rows.Insert(row);
                    dataGrid[row, 0] = new SourceGrid.Cells.Cell("INJ " + (i + 1).ToString());
                    dataGrid[row, 1] = new SourceGrid.Cells.Cell("");
                }

                // Sets the height to fit every row plus two pixels. Example: with 20-pixel rows, a
                // SPORT unit has 7 rows and gets a height of 7 × 20 + 2 = 142.
                dataGrid.Height = dataGrid.RowsCount * dataGrid.Rows[0].Height + 2;
            };
          


            // Hooked to both events so the channel count follows a version change as well as a
            // finished load. Until either fires, the grid shows only the header.
            settingsHandler.VersionUpdated += resHandler;
            settingsHandler.LoadingCompleted += resHandler;

            // injectorResitanceTestResultData is read as 16-bit values, one per channel, each in
            // hundredths of an ohm, as the division by 100.0 below shows. The channel count is
            // worked out the same way as in resHandler.
            InjResistanceTestDataEvent += (object sender, EventArgs e) => {
                ushort[] resistance = TelveFen.ECUStatic.byteArrayToUInt16Array(injectorResitanceTestResultData);
                int count = 8;
                if (settingsHandler.isPRO || settingsHandler.ECUType == ECUSettingsHandler.ECUTypes.GEN2_RACE) count = 16;
                else if (settingsHandler.isSPORT) count = 6;

                // Only the first min(array length, channel count) values are shown. Extra values
                // are ignored, and a short array leaves the later rows as they were.
                for (int chnl = 0; chnl < Math.Min(resistance.Length, count); chnl++)
                {
                    string text;
                    // 0 shows "< 2 ohm" and anything above 4000 (40.00 ohm) shows "No connection".
                    // Otherwise 1234 becomes 12.34 and shows as "12.3 ohm". Math.Round rounds
                    // halves to even, so 1225 shows "12.2 ohm". ToString uses the current
                    // culture's decimal separator.
                    if (resistance[chnl] == 0) { text = "< 2 ohm"; }
                    else if (resistance[chnl] > 4000) { text = "No connection"; }
                    else
                    {
                        double resistance_data = resistance[chnl] / 100.0;
                        text = Math.Round(resistance_data, 1).ToString() + " ohm";
                    }


                    // Adds the row on demand when a result arrives before resHandler has built the
                    // table, or when it built fewer rows than this channel needs.
                    if (chnl + 1 >= dataGrid.RowsCount) {
                        int row = dataGrid.RowsCount;
                        dataGrid.Rows.Insert(row);
                        dataGrid[row, 0] = new SourceGrid.Cells.Cell("INJ " + (chnl + 1).ToString());
                        dataGrid[row, 1] = new SourceGrid.Cells.Cell("");
                    }
                    dataGrid[chnl + 1, 1].Value = text;
                }

                // Re-enables the button that the click handler disabled, so a new test can be
                // started once results arrive.
                startTestButton.Enabled = true;
            };

            startTestButton.Click += delegate (object sender, EventArgs e)
            {
                // When the ECU is offline the click does nothing and the button stays enabled.
                if (ecuComOnline)
                {
                    AddGeneralECUCommand(2, 0, 0); // Start test
                    // The button stays disabled until InjResistanceTestDataEvent fires; no other
                    // line shown here enables it again.
                    startTestButton.Enabled = false;
                }
            };

            frm.ArangeControls();
        }
        #endregion

        #region Tuning pages
        /// <summary>
        /// Gives the 3D surface the main form's realtime and freeze-frame handlers, and takes the
        /// dynamic table setting from the 2D controller so both views show the same table.
        /// </summary>
        private void CopyPropertiesFrom2DTableTo3D(ref FenleLin.Controls.surface3D ctrl3d, ref LinkedTableControllerDynamicTable ctrl2d)
        {
            ctrl3d.RealtimeDataHandler = realtimeDataHandler;
            ctrl3d.FreezeFrameHandler = freezeFrameHandler;
            ctrl3d.DynamicTableSetting = ctrl2d.DynamicTableSetting;
        }

        /// <summary>
        /// Builds the fuel (VE) table page and also connects the auto tuner to its table
        /// controller. autoTune.VEGrid is set only here, so the auto tuner has no grid until this
        /// page exists.
        /// </summary>
        private void AddTuningPage_VETable(TreeNode treeNodeParent)
        {
            SettingsPanelPage newPage = new SettingsPanelPage("Fuel table", this, "mtune_tuning_operations", 144);
            AddSettingsPage(newPage, treeNodeParent);
            AutoFormGenerator frm = new AutoFormGenerator(newPage);
            DynSettingsGroupBox g = frm.AddGroupBox("Main fuel table");
            LinkedTableControllerDynamicTable ctrl1 = CreateLinkTableHelper("VE Table 1", frm);
            // Shows lambda on the table as well as VE values; AutoFocusTable and FocusCtrl make
            // the table take focus when the page is shown.
            ctrl1.DisplayLambda = true;
            ctrl1.AutoFocusTable = true;

            // The auto tuner works on the main VE table controller and the main handlers, and uses
            // this form as its parent.
            autoTune.parentForm = this;
            autoTune.VEGrid = ctrl1;
            autoTune.SetRealtimeDataHandler(realtimeDataHandler);
            autoTune.SetSettingsHandler(settingsHandler);

            frm.AddTableController(
                ctrl1,
                "VE Table 1", "VE (%)", "RPM", "Load (kPa)", 10);

            newPage.FocusCtrl = ctrl1;
            frm.ArangeControls();
        }

        /// <summary>
        /// Builds the ignition angle table page. Unlike the fuel page it also turns on the EGT
        /// display, and it does not involve the auto tuner.
        /// </summary>
        private void AddTuningPage_IgnAngleTable(TreeNode treeNodeParent)
        {
            SettingsPanelPage newPage = new SettingsPanelPage("Ignition angle table", this, "mtune_tuning_operations", 146);
            AddSettingsPage(newPage, treeNodeParent);
            AutoFormGenerator frm = new AutoFormGenerator(newPage);
            DynSettingsGroupBox g = frm.AddGroupBox("Ignition angle");
            LinkedTableControllerDynamicTable ctrl1 = CreateLinkTableHelper("IgnAdv Table 1", frm);
            ctrl1.DisplayLambda = true;
            ctrl1.DisplayEGT = true;
            ctrl1.AutoFocusTable = true;

            frm.AddTableController(
                ctrl1,
            "Ignition angle table 1", "degrees BTDC", "RPM", "Load (kPa)", 10);

            newPage.FocusCtrl = ctrl1;
            frm.ArangeControls();
        }

        /// <summary>
        /// Builds the lambda target table page; it sets neither DisplayLambda nor DisplayEGT on its
        /// controller.
        /// </summary>
        private void AddTuningPage_LambdaTable(TreeNode treeNodeParent)
        {
            SettingsPanelPage newPage = new SettingsPanelPage("Lambda table", this, "mtune_tuning_operations", 147);
            AddSettingsPage(newPage, treeNodeParent);
            AutoFormGenerator frm = new AutoFormGenerator(newPage);
            DynSettingsGroupBox g = frm.AddGroupBox("Lambda target");
            LinkedTableControllerDynamicTable ctrl1 = CreateLinkTableHelper("Lambda Table 1", frm);
            ctrl1.AutoFocusTable = true;

            frm.AddTableController(
                ctrl1,
                "Lambda table 1", "Lambda (0.5-1.5)", "RPM", "Load (kPa)", 10);

            newPage.FocusCtrl = ctrl1;
            frm.ArangeControls();
        }

        #endregion

        /// <summary>
        /// Reuses the connection-status double-click handler, passing null for both arguments, so
        /// that handler must not depend on sender or event args.
        /// </summary>
        void ECUStatusGradientClick(object sender, EventArgs e)
        {
            LabelConnectionStatusMouseDoubleClick(null, null);
        }

        void Button3Click(object sender, EventArgs e)
        {
            OpenFileDialog frm = new OpenFileDialog();
            // The open dialog's file filter comes from LogFileWriter, so it lists the same log
            // extensions the writer uses.
            frm.Filter = FenleLin.Helpers.LogFileWriter.GetLogFileFileDialogExtentionFilerText(true);
            frm.Title = "Open Log-file";
            if (frm.ShowDialog() == DialogResult.OK)
            {
                OpenLogFileWindow(frm.FileName);
            }
        }

        /// <summary>
        /// Each call opens a new, non-modal log viewer for the given path. The viewer shares the
        /// form's realtime, settings, freeze-frame and auto-tune objects.
        /// </summary>
        public void OpenLogFileWindow(string fileName)
        {
            FenleLin.Dialogs.LogViewDlg f = new FenleLin.Dialogs.LogViewDlg(realtimeDataHandler, settingsHandler, this);
            f.localSettings = localSettings;
            f.fileNameToOpen = fileName;
            f.freezeFrameHandler = freezeFrameHandler;
            f.autoTuner = autoTune;
            f.Show();
        }

        /// <summary>
        /// Opens a fixed web page through the shell. Any exception from Process.Start is discarded,
        /// so a failure to launch leaves the form running with no message.
        /// </summary>
        void linkLabel1_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            try
            {
                string url = "http://www.vendor.example/product/";
                System.Diagnostics.Process.Start(url);
            }
            catch (Exception)
            {
            }
        }

        void linkLabel2_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
        }

        void ECUTypeComboSelectedIndexChanged(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// With no helpID set, the help file opens at its table of contents; otherwise it opens
        /// topic helpID + ".html".
        /// </summary>
        void PictureHelpClick(object sender, System.EventArgs e)
        {
            if (helpID.Length < 1)
                System.Windows.Forms.Help.ShowHelp(this, helpProvider.HelpNamespace, HelpNavigator.TableOfContents);
            else
                System.Windows.Forms.Help.ShowHelp(this, helpProvider.HelpNamespace, HelpNavigator.Topic, helpID + ".html");
        }

        void Label1Click(object sender, EventArgs e)
        {

        }

        void LabelVersionInfoClick(object sender, EventArgs e)
        {

        }

        void ButtonCompareTunesClick(object sender, EventArgs e)
        {
            OpenFileDialog dlg = new OpenFileDialog();
            // The first filter entry matches both the plain and the encrypted save extensions, and
            // the next two entries each match only one.
            dlg.Filter = "All FenleLin save files|*.FenleLin-encrypted-save;*.FenleLin-save|FenleLin save files|*.FenleLin-save|FenleLin Encrypted save files|*.FenleLin-encrypted-save";
            dlg.Title = "Compare current tune to another file";
            if (dlg.ShowDialog() == DialogResult.OK)
            {
                CompareTuneFile(dlg.FileName);
            }
        }

        /// <summary>
        /// Does nothing when the file does not exist. Otherwise it builds every settings page
        /// first, then hands settingsPanelList and the main handlers to a non-modal compare dialog.
        /// </summary>
        public void CompareTuneFile(string comparePath)
        {
            if (File.Exists(comparePath))
            {
                CreateAllSettingsPages();
                var dlg = new FenleLin.Dialogs.CompareTuneDialog();
                dlg.settingsHandler = settingsHandler;
                dlg.settingsPanelList = settingsPanelList;
                dlg.rtDataHandler = realtimeDataHandler;
                dlg.CompareFilePath = comparePath;
                dlg.mainForm = this;
                dlg.Show();
            }
        }

        void ECUFeaturesCombo_SelectionChangeCommitted(object sender, System.EventArgs e)
        {
            // Passes true to HWVersionUpdate each time the user commits a new feature selection in
            // the combo.
            HWVersionUpdate(true);
        }

        void button1_Click(object sender, System.EventArgs e)
        {
            DoLogDownloadRequest();
        }

        void labelConfigWarnings_Click(object sender, System.EventArgs e)
        {
            // Matches the page by its displayed text, which must stay equal to the title given to
            // the tune-problems page above.
            SelectNodeByText("Tune problems");
        }

        void label4_Click(object sender, System.EventArgs e)
        {

        }

        void statusLabel2_Click(object sender, System.EventArgs e)
        {
            // Jumps to the PDM error page only while PDM errors are active; otherwise the click is
            // ignored.
            if (PDMErrorsActive)
                SelectNodeByText("PDM Error codes");
        }

        /// <summary>
        /// Batches changes to the tuning tree. The first call after an EndUpdate calls BeginUpdate
        /// and sets a flag, and every call starts a 50 ms timer and counts itself. On the tick the
        /// timer stops, EndUpdate runs, the flag clears and the count is logged, for example
        /// "ENDUPDATE 30 calls", then reset to zero.
        /// </summary>
        internal void TreeView1_AutoEndUpdateSet()
        {
            if (beginUpdateSetTreeView1==false){
                Console.WriteLine("BEGINUPDATE");
                treeView_ECUTuning.BeginUpdate();
                beginUpdateSetTreeView1 = true;
            }
            // The timer is created only once, on the first call, and reused for every later batch.
            if (endUpdateTimerTreeView1==null){
                endUpdateTimerTreeView1 = new System.Windows.Forms.Timer();
                endUpdateTimerTreeView1.Tick += (a, b) => {
                    endUpdateTimerTreeView1.Stop();
                    treeView_ECUTuning.EndUpdate();
                    beginUpdateSetTreeView1 = false;
                    Console.WriteLine(string.Format("ENDUPDATE {0} calls", beginUpdateSetTreeView1CallCount));
                    beginUpdateSetTreeView1CallCount = 0;
                };
                endUpdateTimerTreeView1.Interval = 50;
            }
            endUpdateTimerTreeView1.Start();
            beginUpdateSetTreeView1CallCount++; 
        }

        /// <summary>
        /// Owner-draws tuning tree nodes: leaf nodes use a cached regular font and parent nodes use
        /// the tree's own font. A selected node is drawn on dark red; other nodes are drawn on the
        /// tree's background.
        /// </summary>
        private void treeView_DrawNodeOptimized(object sender, DrawTreeNodeEventArgs e)
        {            
            TreeNodeStates state = e.State;

            // The leaf font is created once and then kept in NodeFontSettinsgPages for every later
            // draw.
            if (NodeFontSettinsgPages == null)
                NodeFontSettinsgPages = new Font(treeView_ECUTuning.Font, FontStyle.Regular);

            Font f = e.Node.TreeView.Font;
            if (e.Node.Nodes.Count == 0)
                f = NodeFontSettinsgPages;

            Color c = Color.White;
            // An unset node colour is Color.Empty, whose Name is "0", so nodes with no colour of
            // their own are drawn in white.
            if (e.Node.ForeColor.Name != "0")
                c = e.Node.ForeColor;


            if ((state & TreeNodeStates.Selected) == TreeNodeStates.Selected)
            {
                SolidBrush backgroundBrush = new SolidBrush(Color.DarkRed);
                e.Graphics.FillRectangle(backgroundBrush, e.Bounds);
                backgroundBrush.Dispose();

                // NoPrefix draws "&" literally in selected nodes. The unselected call leaves it
                // out, so there an "&" is treated as a mnemonic prefix.
                TextRenderer.DrawText(e.Graphics,
                    e.Node.Text,
                    f, e.Bounds, c,
                    TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix | TextFormatFlags.SingleLine);
            }
            else
            {
                // Mono fills an owner-drawn label white first; Windows leaves it in the tree's own BackColor.
                SolidBrush backgroundBrush = new SolidBrush(e.Node.TreeView.BackColor);
                e.Graphics.FillRectangle(backgroundBrush, e.Bounds);
                backgroundBrush.Dispose();

                TextRenderer.DrawText(e.Graphics, e.Node.Text, f, e.Bounds, c, TextFormatFlags.EndEllipsis | TextFormatFlags.SingleLine);
            }
        }

        /// <summary>
        /// Rebuilds the shortcuts tree from settingsPageTabShortCutList, copying the text of the
        /// tuning-tree node whose Tag matches each entry. Entries with no matching node are
        /// skipped, and the result is sorted by text and its build time logged.
        /// </summary>
        private void UpdateShortcutsTreeView()
        {
            Stopwatch sw = new Stopwatch();
            sw.Start();
            treeView_Shortcuts.BeginUpdate();
            treeView_Shortcuts.Nodes.Clear();
            var allNodes = TelveFen.ECUStatic.GetAllNodes(treeView_ECUTuning);
            foreach (var thisTag in settingsPageTabShortCutList)
            {
                // SingleOrDefault throws if two nodes carry the same tag, and the string cast
                // throws for a tag that is neither a string nor null.
                var settingNode = allNodes.SingleOrDefault(x => (string)x.Tag == thisTag);
                if(settingNode!=null)
                {
                    TreeNode newNode = new TreeNode(settingNode.Text);
                    newNode.Tag = thisTag;
                    treeView_Shortcuts.Nodes.Add(newNode);
                }

            }
            treeView_Shortcuts.Sort();
            treeView_Shortcuts.EndUpdate();
            sw.Stop();
            Console.WriteLine("UpdateShortcutsTreeView() elapsed (ms): {0}", sw.Elapsed.TotalMilliseconds);
        }

        void label5_Click(object sender, System.EventArgs e)
        {

        }

        private void fenleLinTabControlLeftBar_SelectedIndexChanged(object sender, EventArgs e)
        {
            
            // Tab index 1 holds the shortcuts tree, so it is rebuilt each time that tab is
            // selected and follows the current tuning tree.
            if(fenleLinTabControlLeftBar.SelectedIndex == 1){
                UpdateShortcutsTreeView();
            }
        }

        /// <summary>
        /// Disposes the designer's component container only when disposing is true, then lets the
        /// base form release its own resources.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
