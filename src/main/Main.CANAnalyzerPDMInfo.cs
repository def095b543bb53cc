using FenleLin.ECUGuiCtrl;
using CaltaVex;
using SourceGrid.Cells.Controllers;
using SourceGrid.Cells.Views;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;

namespace main
{
    public partial class Main : Form
    {
        /***************************************************************************************************************************/
        /***************************************************************************************************************************/
        /***************************************************************************************************************************/

        void AddSettingsPage_CANAnalyzer(TreeNode treeNodeParent)
        {
            // Adds the CAN Analyzer page: enable setting, reset and save buttons, a live grid with
            // one row per bus and ID that highlights changed data bytes, and an ID filter.
            SettingsPanelPage SettingsPage = new SettingsPanelPage("CAN Analyzer", this, "settings-can-tools-analyzer", 142);
            AddSettingsPage(SettingsPage, treeNodeParent);

            // The page's controls, grid and event handlers are built only when the page is
            // created, and all the handlers below share these local variables.
            SettingsPage.CreatePageEvent += (object a, EventArgs b) =>
            {
                AutoFormGenerator formGenerator = new AutoFormGenerator(SettingsPage);

                formGenerator.AddGroupBox("CAN Analyzer");
                //Log enable combo
                LinkedComboBox logComboBox = new LinkedComboBox();
                logComboBox.AddOption("Disabled", 0);
                logComboBox.AddOption("Enabled, CAN incoming data only", 1);
                logComboBox.AddOption("Enabled, CAN outgoing data only", 2);
                logComboBox.AddOption("Enabled, CAN incoming+outgoing data", 3);
                logComboBox.AddOption("Enabled, BSD", 4);
                // Stores 0 to 4 in "CAN Analyzer Enable", in the order the options are added.
                logComboBox.Link(settingsHandler["CAN Analyzer Enable"]);
                formGenerator.AddOneLineItem(logComboBox, "CAN Analyzer Enable", "(turn off when not used)", new Control[] { });

                //reset
                FormGenButton resetLogButton = new FormGenButton();
                resetLogButton.BackColor = Color.Transparent;
                resetLogButton.Text = "Reset data";
                resetLogButton.Width = 140;
                FormGenButton saveLogButton = new FormGenButton();
                saveLogButton.BackColor = Color.Transparent;
                saveLogButton.Text = "Save data";
                saveLogButton.Width = 140;
                formGenerator.AddOneLineItem(resetLogButton, "", "", new Control[] { saveLogButton });


                SourceGrid.Grid canAnalyzerGrid = new SourceGrid.Grid();
                canAnalyzerGrid.AutoStretchColumnsToFitWidth = true;
                canAnalyzerGrid.BorderStyle = BorderStyle.None;
                canAnalyzerGrid.ClipboardMode = SourceGrid.ClipboardMode.Copy;
                // The 15 columns match header cells 0 to 14 and the cell indexes passed to
                // GetStringForCell.
                canAnalyzerGrid.ColumnsCount = 15;
                // Row 0 stays fixed as the header; every loop over data rows starts at 1.
                canAnalyzerGrid.FixedRows = 1;
                canAnalyzerGrid.SelectionMode = SourceGrid.GridSelectionMode.Row;
                canAnalyzerGrid.Width = 850;
                canAnalyzerGrid.Height = 500;
                formGenerator.AddOneLineItem(canAnalyzerGrid, "", "", new Control[] { });

                SourceGrid.Cells.Views.ColumnHeader columnHeaderView = new SourceGrid.Cells.Views.ColumnHeader();
                DevAge.Drawing.VisualElements.ColumnHeader visualHeadergrayback = new DevAge.Drawing.VisualElements.ColumnHeader();
                visualHeadergrayback.BackColor = Color.Gray;
                visualHeadergrayback.Border = DevAge.Drawing.RectangleBorder.NoBorder;
                columnHeaderView.Background = visualHeadergrayback;
                columnHeaderView.Font = new System.Drawing.Font(errorListGrid.Font, FontStyle.Bold);

                canAnalyzerGrid.Rows.Insert(0);

                canAnalyzerGrid[0, 0] = new SourceGrid.Cells.ColumnHeader("Bus");
                canAnalyzerGrid[0, 1] = new SourceGrid.Cells.ColumnHeader("Dir");
                canAnalyzerGrid[0, 2] = new SourceGrid.Cells.ColumnHeader("ID");
                canAnalyzerGrid[0, 3] = new SourceGrid.Cells.ColumnHeader("Count");
                canAnalyzerGrid[0, 4] = new SourceGrid.Cells.ColumnHeader("Time");
                canAnalyzerGrid[0, 5] = new SourceGrid.Cells.ColumnHeader("Len");

                canAnalyzerGrid[0, 6] = new SourceGrid.Cells.ColumnHeader("D0");
                canAnalyzerGrid[0, 7] = new SourceGrid.Cells.ColumnHeader("D1");
                canAnalyzerGrid[0, 8] = new SourceGrid.Cells.ColumnHeader("D2");
                canAnalyzerGrid[0, 9] = new SourceGrid.Cells.ColumnHeader("D3");
                canAnalyzerGrid[0, 10] = new SourceGrid.Cells.ColumnHeader("D4");
                canAnalyzerGrid[0, 11] = new SourceGrid.Cells.ColumnHeader("D5");
                canAnalyzerGrid[0, 12] = new SourceGrid.Cells.ColumnHeader("D6");
                canAnalyzerGrid[0, 13] = new SourceGrid.Cells.ColumnHeader("D7");

                canAnalyzerGrid[0, 14] = new SourceGrid.Cells.ColumnHeader("Period");

                canAnalyzerGrid[0, 0].View = columnHeaderView;
                canAnalyzerGrid[0, 1].View = columnHeaderView;
                canAnalyzerGrid[0, 2].View = columnHeaderView;
                canAnalyzerGrid[0, 3].View = columnHeaderView;
                canAnalyzerGrid[0, 4].View = columnHeaderView;
                canAnalyzerGrid[0, 5].View = columnHeaderView;
                canAnalyzerGrid[0, 6].View = columnHeaderView;
                canAnalyzerGrid[0, 7].View = columnHeaderView;
                canAnalyzerGrid[0, 8].View = columnHeaderView;
                canAnalyzerGrid[0, 9].View = columnHeaderView;
                canAnalyzerGrid[0, 10].View = columnHeaderView;
                canAnalyzerGrid[0, 11].View = columnHeaderView;
                canAnalyzerGrid[0, 12].View = columnHeaderView;
                canAnalyzerGrid[0, 13].View = columnHeaderView;
                canAnalyzerGrid[0, 14].View = columnHeaderView;

                (canAnalyzerGrid[0, 0] as SourceGrid.Cells.ColumnHeader).SortComparer = new SourceGrid.MultiColumnsComparer(new int[] { 2 });
                (canAnalyzerGrid[0, 1] as SourceGrid.Cells.ColumnHeader).SortComparer = new SourceGrid.MultiColumnsComparer(new int[] { 2 });

                canAnalyzerGrid.Columns[0].Width = 60;
                canAnalyzerGrid.Columns[1].Width = 60;
                canAnalyzerGrid.Columns[2].Width = 90;
                canAnalyzerGrid.Columns[3].Width = 80;
                canAnalyzerGrid.Columns[4].Width = 80;
                canAnalyzerGrid.Columns[5].Width = 80;
                canAnalyzerGrid.Columns[6].Width = 40;
                canAnalyzerGrid.Columns[7].Width = 40;
                canAnalyzerGrid.Columns[8].Width = 40;
                canAnalyzerGrid.Columns[9].Width = 40;
                canAnalyzerGrid.Columns[10].Width = 40;
                canAnalyzerGrid.Columns[11].Width = 40;
                canAnalyzerGrid.Columns[12].Width = 40;
                canAnalyzerGrid.Columns[13].Width = 40;
                canAnalyzerGrid.Columns[14].Width = 80;

                List<string> FilterIDList = new List<string>();

                FenleLin.ECUGuiCtrl.Grid.ClickEventController DataRightClickEventController = new FenleLin.ECUGuiCtrl.Grid.ClickEventController();
                DataRightClickEventController.rightClickEvent += delegate (object sender, MouseEventArgs e)
                {
                    ContextMenuStrip MyCMS = new ContextMenuStrip();

                    ToolStripMenuItem clearAll = new ToolStripMenuItem("Filter selected IDs", FenleLin.Properties.Resources.Delete_Database_16, new EventHandler((object someSender, EventArgs someE) =>
                    {
                        SourceGrid.RangeRegion selected_regions = canAnalyzerGrid.Selection.GetSelectionRegion();
                        int[] selected_I_list = selected_regions.GetRowsIndex();
                        int i = selected_I_list.Length;
                        // Removing a row moves every later row up by one, so the selection is
                        // walked from its end; the remaining indexes stay valid as long as they
                        // come in ascending order.
                        while (i-- > 0)
                        {
                            // Column 2 holds the ID text; filtering compares this exact string,
                            // whatever the bus.
                            FilterIDList.Add(canAnalyzerGrid[selected_I_list[i], 2].Value.ToString());
                            canAnalyzerGrid.Rows.Remove(selected_I_list[i]);
                        }
                    }));

                    // The count is read when the menu is built, and the menu is rebuilt on every
                    // right click.
                    ToolStripMenuItem delAll = new ToolStripMenuItem("Clear all filters (" + FilterIDList.Count.ToString() + " IDs)", FenleLin.Properties.Resources.Delete_16, new EventHandler((object someSender, EventArgs someE) =>
                    {
                        // Rows removed by the filter are not restored here; they come back when
                        // the next frame with that ID arrives.
                        FilterIDList.Clear();
                    }));

                    MyCMS.Items.Add(delAll);
                    MyCMS.Items.Add(clearAll);
                    MyCMS.Show(canAnalyzerGrid, new Point(e.X, e.Y));
                };

                resetLogButton.Click += (object sender, EventArgs e) =>
                {
                    int rowsToDel = canAnalyzerGrid.Rows.Count;
                    int i = rowsToDel;
                    // Stops at 1 so the header in row 0 is kept; rows are removed from the end.
                    while (i-- > 1)
                    {
                        canAnalyzerGrid.Rows.Remove(i);
                    }

                    // Clearing the stored frames restarts Count at 1 and Interval at 0 for every
                    // ID.
                    CANAnalyzerPackages.Clear();
                };

                saveLogButton.Click += (object sender, EventArgs e) =>
                {
                    SaveFileDialog saveFileDialog1 = new SaveFileDialog();
                    saveFileDialog1.Filter = "CSV-file|*.csv";
                    saveFileDialog1.Title = "Save CAN data";
                    DateTime myDateTime = DateTime.Now;
                    // Default name is "candata_" plus the year in four digits, then month and day,
                    // then hour, minute and second, each in two digits.
                    saveFileDialog1.FileName = string.Format("candata_{0:0000}-{1:00}-{2:00}_{3:00}{4:00}{5:00}", myDateTime.Year, myDateTime.Month, myDateTime.Day, myDateTime.Hour, myDateTime.Minute, myDateTime.Second);
                    DialogResult res = saveFileDialog1.ShowDialog();

                    if (saveFileDialog1.FileName != "" && res == DialogResult.OK)
                    {
                        System.IO.StreamWriter logFile;
                        // false overwrites an existing file instead of appending.
                        logFile = new System.IO.StreamWriter(saveFileDialog1.FileName, false);

                        //write header line
                        string line = "";
                        for (int j = 0; j < canAnalyzerGrid.ColumnsCount; j++)
                        {
                            line += canAnalyzerGrid[0, j].Value.ToString();
                            if(j != canAnalyzerGrid.ColumnsCount - 1)
                            {
                                line += ";";
                            }
                        }
                        logFile.WriteLine(line);
                        

                        // The file gets one line per received frame in arrival order, from the
                        // stored list rather than from the grid, which shows one row per bus and
                        // ID.
                        foreach (CANAnalyzerPackageStruct entry in CANAnalyzerPackages)
                        {
                            string linenew = "";
                            // Uses the grid's column count, so the CSV columns follow the same 15
                            // cell indexes as the grid.
                            for (int j = 0; j < canAnalyzerGrid.ColumnsCount; j++)
                            {
                                linenew += entry.GetStringForCell(j);
                                if (j != canAnalyzerGrid.ColumnsCount - 1)
                                {
                                    linenew += ";";
                                }
                            }
                            logFile.WriteLine(linenew);
                        }
                        logFile.Flush();
                        logFile.Close();
                    }
                };

                // White at 0 and pink at 0.5. A changed byte gets a Tag of 0.5, so it starts fully
                // pink and fades to white.
                FenleLin.ECUGuiCtrl.Grid.ColorGradientController colorGradient = new FenleLin.ECUGuiCtrl.Grid.ColorGradientController();
                colorGradient.ColorList.Add(Color.White);
                colorGradient.ColorList.Add(Color.Pink);
                colorGradient.MinValue = 0.0;
                colorGradient.MaxValue = 0.5;

                System.Windows.Forms.Timer tmr1 = new System.Windows.Forms.Timer();
                tmr1.Interval = 100;
                Stopwatch time10kOperations = Stopwatch.StartNew();
                Action updateColors = new Action(() =>
                {

                    bool bStillNeedUpdating = false;

                    // The timer is stopped on every pass and started again only while some cell is
                    // still fading, so it idles once all highlights are at 0.
                    tmr1.Enabled = false;

                    time10kOperations.Stop();

                    //divide by 1000 as we want ticks/sec below
                    float unit = ((float)time10kOperations.ElapsedMilliseconds) / 1000;
                    time10kOperations.Restart();

                    // Row 0 is the header; columns 6 to 13 are data bytes D0 to D7.
                    for (int i = 1; i < canAnalyzerGrid.RowsCount; i++)
                    {
                        for (int j = 6; j <= 13; j ++)
                        {
                            // Only cells given a float Tag fade; cells with empty text never get
                            // one.
                            if (canAnalyzerGrid[i, j].Tag is float)
                            {
                                float val = (float)canAnalyzerGrid[i, j].Tag;
                                // Each data cell gets its own View instance when its row is
                                // created, so changing this BackColor colours only this one cell
                                // and not the whole grid.
                                canAnalyzerGrid[i, j].View.BackColor = colorGradient.getColor(val);
                                canAnalyzerGrid.InvalidateCell(canAnalyzerGrid[i, j]);

                                // Tested before the decrement, so a cell that reaches 0 in this
                                // pass gets one more pass, which paints it in the gradient's 0
                                // colour (white).
                                if(val > 0.0f)
                                    bStillNeedUpdating = true;

                                // Math.Min keeps the Tag from going below 0.
                                val = val - Math.Min(val, unit);
                                canAnalyzerGrid[i, j].Tag = val;
                            }
                        }
                    }
                    if (bStillNeedUpdating)
                    {
                        tmr1.Interval = 100;
                        tmr1.Enabled = true;
                    }
                });
                tmr1.Tick += (sender, e) => updateColors();

                CANAnalyzerDataEvent += (object sender, EventArgs e) =>
                {
                    List<CANAnalyzerPackageStruct> newPackages = new List<CANAnalyzerPackageStruct>();

                    // Input is a whole number of 17-byte records; a buffer of any other length is
                    // dropped as a whole and adds nothing.
                    if (canAnalyzerResultData.Length % 17 == 0)
                    {
                        // The lock is held only while the records are decoded; the grid is updated
                        // after it is released.
                        lock (canAnalyzerResultDataLock)
                        {
                            int numberOfPackages = canAnalyzerResultData.Length / 17;

                            for (int packageI = 0; packageI < numberOfPackages; packageI++)
                            {
                                // Record n starts at byte n*17, e.g. the third record (n = 2)
                                // starts at byte 34.
                                newPackages.Add(CANAnalyzerPackageFromBytes(ref canAnalyzerResultData, packageI * 17));
                            }
                        }
                    }

                    for (int packageI = 0; packageI < newPackages.Count; packageI++)
                    {
                        // Matched by ID only, not by bus: Count and Interval run across all buses
                        // for the same ID. This list is scanned from the end and grows with every
                        // frame until "Reset data" clears it.
                        int index = CANAnalyzerPackages.FindLastIndex(x => x.ID == newPackages[packageI].ID);
                        if (index >= 0)
                        {
                            newPackages[packageI].Interval = newPackages[packageI].Timestamp - CANAnalyzerPackages[index].Timestamp;
                            newPackages[packageI].Count = CANAnalyzerPackages[index].Count + 1;
                        }
                        else
                        {
                            newPackages[packageI].Interval = 0;
                            newPackages[packageI].Count = 1;
                        }

                        // Stored before the filter check, so filtered IDs still count toward Count
                        // and Interval and are still written by "Save data".
                        CANAnalyzerPackages.Add(newPackages[packageI]);


                        bool needToAddNewLine = true;
                        int row = 1;

                        string BUSstring = newPackages[packageI].GetStringForCell(0);
                        string IDstring = newPackages[packageI].GetStringForCell(2);

                        //filtering
                        if (FilterIDList.Contains(IDstring))
                            continue;

                        // Grid rows are keyed by bus and ID strings together, so the same ID on
                        // two buses gets two rows.
                        for (int i = 1; i < canAnalyzerGrid.RowsCount; i++)
                        {
                            if ((canAnalyzerGrid[i, 0].Value.ToString() == BUSstring) && (canAnalyzerGrid[i, 2].Value.ToString() == IDstring))
                            {
                                row = i;
                                needToAddNewLine = false;
                                break;
                            }
                        }
                        if (needToAddNewLine)
                        {
                            // The new row is appended; its index is the row count before the
                            // insert.
                            row = canAnalyzerGrid.RowsCount;
                            canAnalyzerGrid.Rows.Insert(row);
                        }

                        for (int j = 0; j < canAnalyzerGrid.ColumnsCount; j++)
                        {
                            if (needToAddNewLine)
                            {
                                //ROW NOT PREEXISTANT
                                string text = newPackages[packageI].GetStringForCell(j);
                                canAnalyzerGrid[row, j] = new SourceGrid.Cells.Cell(text);
                                //bind that controller events to the cell
                                canAnalyzerGrid[row, j].AddController(DataRightClickEventController);
                                canAnalyzerGrid[row, j].View = new SourceGrid.Cells.Views.Cell();

                                // On a new row every non-empty data byte starts highlighted.
                                if (j >= 6 && j <= 13)
                                    if (text != "")
                                        canAnalyzerGrid[row, j].Tag = 0.5f;
                            }
                            else
                            {
                                string oldText = canAnalyzerGrid[row, j].Value as string;
                                string newText = newPackages[packageI].GetStringForCell(j);
                                canAnalyzerGrid[row, j].Value = newText;
                                //don't apply it ALL the time, as that would be ugly on the display

                                if (oldText != newText)
                                    if (j >= 6 && j <= 13)
                                        if (newText != "")
                                        {
                                            // On an existing row only bytes whose text changed are
                                            // highlighted again.
                                            canAnalyzerGrid[row, j].Tag = 0.5f;
                                        }
                            }
                        }
                    }


                    // Called straight after each batch, so new highlights show at once and the
                    // timer is started again if anything is fading.
                    updateColors();

                };

                // Called after every item has been added to the form generator.
                formGenerator.ArangeControls();



            };
        }

        /***************************************************************************************************************************/
        /***************************************************************************************************************************/
        /***************************************************************************************************************************/

        void PDMHandleOutputRTNames()
        {
            // Hooks the 20 output text-name settings so that each output's voltage, current and
            // state items show the user's name.
            List<FenleLin.ECUCom.ECUSetting> sttngs = new List<FenleLin.ECUCom.ECUSetting>();
            for (int itm = 1; itm <= 20; itm++)
            {
                sttngs.Add(settingsHandler["PDM1 Out TextName " + itm.ToString()]);
            }

            EventHandler eventHandlerCcOut = new EventHandler((sender, e) =>
            {
                // Skipped while settings load; LoadingCompleted runs this handler once after the
                // bulk load instead of once per setting.
                if (settingsHandler.IsLoading)
                    return;

                for (int itm = 1; itm <= 20; itm++)
                {
                    realtimeDataHandler["PDM Out " + itm.ToString() + " {x} Voltage"].UserName = settingsHandler["PDM1 Out TextName " + itm.ToString()].ValueString;
                    realtimeDataHandler["PDM Out " + itm.ToString() + " {x} Current"].UserName = settingsHandler["PDM1 Out TextName " + itm.ToString()].ValueString;
                    realtimeDataHandler["PDM Out " + itm.ToString() + " {x} State"].UserName = settingsHandler["PDM1 Out TextName " + itm.ToString()].ValueString;
                }
                // Queued once after all names are set, not once per item.
                realtimeDataHandler.QueSendItemAvailabilityUpdateEvent();
            });

            settingsHandler.LoadingCompleted += eventHandlerCcOut;
            foreach (FenleLin.ECUCom.ECUSetting sttngeleme in sttngs)
            {
                sttngeleme.SettingChanged += eventHandlerCcOut;
            }
        }

        void PDMHandleVDINRTNames()
        {
            // Text-name settings PDMGPO 7 to 10 name internal outputs 1 to 4.
            List<FenleLin.ECUCom.ECUSetting> sttngs = new List<FenleLin.ECUCom.ECUSetting>();
            for (int itm = 1; itm <= 4; itm++)
            {
                // Offset by 6: itm 1 reads "PDMGPO 7 Textname", itm 4 reads "PDMGPO 10 Textname".
                sttngs.Add(settingsHandler["PDMGPO " + (itm + 6).ToString() + " Textname"]);
            }

            EventHandler eventHandlerCcIn = new EventHandler((sender, e) =>
            {
                if (settingsHandler.IsLoading)
                    return;

                for (int itm = 1; itm <= 4; itm++)
                {
                    realtimeDataHandler["PDM Internal Output " + itm.ToString() + " {x}"].UserName = settingsHandler["PDMGPO " + (itm + 6).ToString() + " Textname"].ValueString;
                }
                realtimeDataHandler.QueSendItemAvailabilityUpdateEvent();
            });

            settingsHandler.LoadingCompleted += eventHandlerCcIn;
            foreach (FenleLin.ECUCom.ECUSetting sttngeleme in sttngs)
            {
                sttngeleme.SettingChanged += eventHandlerCcIn;
            }
        }


        void PDMHandleDINRTNames()
        {
            // Unit and AIN class settings are hooked as well as names, because the handler also
            // reads them.
            List<FenleLin.ECUCom.ECUSetting> sttngs = new List<FenleLin.ECUCom.ECUSetting>();
            for (int itm = 1; itm <= 7; itm++)
            {
                sttngs.Add(settingsHandler["PDM1 In TextName " + itm.ToString()]);
                sttngs.Add(settingsHandler["PDM1 Input " + itm.ToString() + " Unit"]);
                sttngs.Add(settingsHandler["PDM1 Input " + itm.ToString() + " AIN Class"]);
            }

            EventHandler eventHandlerCcIn = new EventHandler((sender, e) =>
            {
                if (settingsHandler.IsLoading)
                    return;

                for (int itm = 1; itm <= 7; itm++)
                {
                    realtimeDataHandler["PDM In " + itm.ToString() + " {x} Voltage"].UserName = settingsHandler["PDM1 In TextName " + itm.ToString()].ValueString;
                    realtimeDataHandler["PDM AIN" + itm.ToString() + " {x}"].UserName = settingsHandler["PDM1 In TextName " + itm.ToString()].ValueString;
                    realtimeDataHandler["PDM AIN" + itm.ToString() + " {x}"].UserUnit = settingsHandler["PDM1 Input " + itm.ToString() + " Unit"].ValueString;
                    // An AIN item is shown only when its class setting is 1.
                    realtimeDataHandler["PDM AIN" + itm.ToString() + " {x}"].VisibleToUser = settingsHandler["PDM1 Input " + itm.ToString() + " AIN Class"].ValueIntNoScaleNativeUnit == 1;
                }
                realtimeDataHandler.QueSendItemAvailabilityUpdateEvent();
            });

            settingsHandler.LoadingCompleted += eventHandlerCcIn;
            foreach (FenleLin.ECUCom.ECUSetting sttngeleme in sttngs)
            {
                sttngeleme.SettingChanged += eventHandlerCcIn;
            }
        }

        void PDMHandleKeypadRTNames()
        {
            // Hooks the 15 keypad text names, which feed both the "PDM Button" and the "Button"
            // state items.
            List<FenleLin.ECUCom.ECUSetting> sttngs = new List<FenleLin.ECUCom.ECUSetting>();
            for (int itm = 1; itm <= 15; itm++)
            {
                sttngs.Add(settingsHandler["Keypad1 " + itm.ToString() + " TextName"]);
            }

            EventHandler eventHandlerCcIn = new EventHandler((sender, e) =>
            {
                if (settingsHandler.IsLoading)
                    return;

                for (int itm = 1; itm <= 15; itm++)
                {
                    realtimeDataHandler["PDM Button " + itm.ToString() + " {x} State"].UserName = settingsHandler["Keypad1 " + itm.ToString() + " TextName"].ValueString;
                    realtimeDataHandler["Button " + itm.ToString() + " {x} State"].UserName = settingsHandler["Keypad1 " + itm.ToString() + " TextName"].ValueString;

                }
                realtimeDataHandler.QueSendItemAvailabilityUpdateEvent();
            });

            settingsHandler.LoadingCompleted += eventHandlerCcIn;
            foreach (FenleLin.ECUCom.ECUSetting sttngeleme in sttngs)
            {
                sttngeleme.SettingChanged += eventHandlerCcIn;
            }
        }

        void AddSettingsPage_PDMVersionInfo(TreeNode treeNodeParent)
        {
            // Adds the PDM Version page with firmware, hardware and serial labels and a manual
            // firmware update button.
            SettingsPanelPage SettingsPage = new SettingsPanelPage("PDM Version", this, "settings-pdm_version", 166);
            TreeNode node = AddSettingsPage(SettingsPage, treeNodeParent);
            SettingsPage.CreatePageEvent += (object a, EventArgs b) =>
            {
                AutoFormGenerator formGenerator = new AutoFormGenerator(SettingsPage);

                formGenerator.AddGroupBox("PDM Firmware Info");
                Label labelPDMFWVersion = new Label();
                labelPDMFWVersion.Text = "?";
                labelPDMFWVersion.AutoSize = true;
                labelPDMFWVersion.Font = new System.Drawing.Font(this.Font, FontStyle.Bold);
                formGenerator.AddOneLineItem(labelPDMFWVersion, "Firmware version", "", 210, new Control[] { });
                Label labelPDMHWVersion = new Label();
                labelPDMHWVersion.Text = "?";
                labelPDMHWVersion.AutoSize = true;
                labelPDMHWVersion.Font = new System.Drawing.Font(this.Font, FontStyle.Bold);
                formGenerator.AddOneLineItem(labelPDMHWVersion, "Hardware revision", "", 210, new Control[] { });
                Label labelPDMSerial = new Label();
                labelPDMSerial.Text = "?";
                labelPDMSerial.AutoSize = true;
                labelPDMSerial.Font = new System.Drawing.Font(this.Font, FontStyle.Bold);
                formGenerator.AddOneLineItem(labelPDMSerial, "Hardware serial", "", 210, new Control[] { });

                formGenerator.AddGroupBox("Manual PDM Firmware update");
                FormGenButton manualStuffUpdate = new FormGenButton();
                // Created hidden; nothing on this page shows it.
                manualStuffUpdate.Visible = false;
                manualStuffUpdate.BackColor = Color.Transparent;
                manualStuffUpdate.Text = "Manual PDM firmware update...";
                manualStuffUpdate.Width = 200;
                formGenerator.AddOneLineItem(manualStuffUpdate, "", "", 210, new Control[] { });

                manualStuffUpdate.Click += (object sender, EventArgs e) =>
                {
                    OpenFileDialog openFileDialog1 = new OpenFileDialog();

                    openFileDialog1.Filter = "Firmware file (*.firmware)|*.firmware";
                    openFileDialog1.Title = "Select Firmware File";
                    // Opens in the "firmware" folder beside the executable.
                    openFileDialog1.InitialDirectory = Path.GetDirectoryName(Application.ExecutablePath) + @"\firmware\";
                    if (openFileDialog1.ShowDialog() == DialogResult.OK)
                    {
                        FenleLin.ECUCom.FirmwareFileLoader updateFile = new FenleLin.ECUCom.FirmwareFileLoader();
                        updateFile.LoadFromXMLFile(openFileDialog1.FileName);

                        // Only files whose target is "PDM" go on to the update dialog.
                        if (updateFile.fwFile.target != "PDM")
                        {
                            MessageBox.Show("Invalid firmware file for this target CPU.");
                            return;
                        }
                        else
                            FirmwareUpdatePDMDlg(updateFile);
                    }
                };



                EventHandler eventHandlerVersionUpdated = new EventHandler((sedr, even) =>
                {
                    labelPDMFWVersion.Text = settingsHandler.pdmVersion.fwVersion.ToString();
                    labelPDMHWVersion.Text = settingsHandler.pdmVersion.hwRevision.ToString();
                    labelPDMSerial.Text = settingsHandler.pdmVersion.hwSerial;
                });

                settingsHandler.VersionUpdated += eventHandlerVersionUpdated;
                // Run once at once so the labels show the version already known instead of "?"
                // until the next VersionUpdated.
                eventHandlerVersionUpdated(this, new EventArgs());
            };
        }
    }
}
