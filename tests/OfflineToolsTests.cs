using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using CaltaVex;
using FenleLin.Controls;
using FenleLin.Dialogs;
using FenleLin.ECUCom;
using FenleLin.Helpers;
using FenleLin.ECUGuiCtrl;
using SourceGrid;
using Xunit;

// The offline jobs of main.Main's own buttons, pages and menus, on files the program writes:
// the tuning tables and their 3D view, the page axis rescale, a log in the log window, the trigger
// log's files, the calibration dialogs and the help.
public class OfflineToolsTests
{
    private const BindingFlags Any = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;

    private static IEnumerable<T> All<T>(Control root)
    {
        foreach (Control c in root.Controls)
        {
            if (c is T) yield return (T)(object)c;
            foreach (T t in All<T>(c)) yield return t;
        }
    }

    // Opens a page as a click on its tree node does; returns the page shown.
    private static SettingsPanelPage OpenPage(main.Main window, string name)
    {
        TableChartTests.Invoke(window, "HandleTreeViewAfterSelect", name);
        Application.DoEvents();
        return TableChartTests.Field<SettingsPanelPage>(window, "currentSettingsPage");
    }

    private static void Key(Control control, string method, EventArgs e)
    {
        typeof(Control).GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(control, new object[] { e });
    }

    // The tuning pages (the leaves of the "Tuning" node).
    private static List<string> TuningPages(main.Main window)
    {
        TreeNode tuning = TableChartTests.Field<TreeView>(window, "treeView_ECUTuning").Nodes.Cast<TreeNode>().Single(n => n.Text == "Tuning");
        return tuning.Nodes.Cast<TreeNode>().SelectMany(n => n.Nodes.Count == 0 ? new[] { n } : n.Nodes.Cast<TreeNode>()).Select(n => (string)n.Tag).ToList();
    }

    // The page opened and its table editor (the first one shown).
    internal static LinkedTableControllerDynamicTable OpenEditor(main.Main window, string page)
    {
        return All<LinkedTableControllerDynamicTable>(OpenPage(window, page)).First(e => e.Visible);
    }

    [Fact]
    public void EveryTuningTableIsEditedOnItsPageAndShownIn3D()
    {
        using (main.Main window = StartTests.OpenMainWindow())
        {
            string[] tables = { "VE Table 1 data", "Lambda Table 1 data", "IgnAdv Table 1 data", "Extra Fuel Table 1 data", "Extra Fuel Table 2 data", "Extra Fuel Table 3 data",
                "Extra Ign Table 1 data", "Extra Ign Table 2 data", "Extra Ign Table 3 data" };
            // 4 x 3 tables over RPM and load, as a loaded tune gives them.
            foreach (string name in tables)
                TableRulesTests.Fill(window.settingsHandler[name], new double[] { 1000, 2000, 3000, 4000 }, new double[] { 20, 60, 100 }, (x, y) => window.settingsHandler[name].MinVal);
            window.settingsHandler.SendLoadingCompletedEvent();
            List<string> pages = TuningPages(window);
            for (int i = 0; i < pages.Count; i++)
            {
                LinkedTableControllerDynamicTable editor = OpenEditor(window, pages[i]);
                ECUSetting table = editor.DynamicTableSetting;
                Assert.Equal(tables[i], table.Name);
                // A number typed on a cell and confirmed with Enter is written to the table.
                DynamicTableGrid grid = editor.gridTableCtrl;
                Position cell = grid.GetDisplayPosition(new Position(1, 2));
                grid.Selection.Focus(cell, true);
                Key(grid, "OnKeyPress", new KeyPressEventArgs('1'));
                Key(((SourceGrid.Cells.Editors.EditorControlBase)grid[cell.Row, cell.Column].Editor).Control, "OnKeyDown", new KeyEventArgs(Keys.Return));
                Assert.Equal(1, table.DynamicTable.TablePages[0][2, 1], 3);
                if (i == 0)
                {
                    // H fills the selected row between its end cells along the RPM axis.
                    table.DynamicTable.TablePages[0][0, 1] = 10;
                    table.DynamicTable.TablePages[0][3, 1] = 40;
                    Position first = grid.GetDisplayPosition(new Position(1, 0));
                    grid.Selection.Focus(first, true);
                    grid.Selection.SelectRange(new Range(first, grid.GetDisplayPosition(new Position(1, 3))), true);
                    Key(grid, "OnKeyDown", new KeyEventArgs(Keys.H));
                    Assert.Equal(new[] { 10.0, 20, 30, 40 }, Enumerable.Range(0, 4).Select(x => Math.Round(table.DynamicTable.TablePages[0][x, 1], 3)));
                }

                // The 3D button shows the table as a surface.
                Key(editor.grpBox.Controls.Cast<Control>().First(c => c.Text == "3D"), "OnClick", EventArgs.Empty);
                Application.DoEvents();
                FenleLin.Controls.surface3D surface = editor.grpBox.Controls.OfType<FenleLin.Controls.surface3D>().Single();
                Assert.True(surface.Visible);
                TableChartTests.Field<FenleLin.Controls.surface3D.SurfaceDataClass>(surface, "surfaceData").timerUpdate3d.Stop();
            }
            Assert.Equal(tables.Length, pages.Count);
        }
    }

    [Fact]
    public void PageAxisRescaledFromItsMenuSpreadsOverTheEnteredRangeAndRefusesAReversedOne()
    {
        using (main.Main window = StartTests.OpenMainWindow())
        {
            ECUSetting ve = window.settingsHandler["VE Table 1 data"];
            TableRulesTests.Fill(ve, new double[] { 1000, 2000, 3000 }, new double[] { 20, 100 }, (x, y) => 50);
            LinkedTableControllerDynamicTable editor = OpenEditor(window, "Fuel table");
            // The table's "add second table" menu entry makes the page axis (0 and 85).
            TableChartTests.Invoke(editor.gridTableCtrl, "OnAddSecondTable", null, EventArgs.Empty);
            Application.DoEvents();
            Assert.True(editor.gridZAxisCtrl.Visible);
            EcuParameter channel = window.realtimeDataHandler[editor.gridZAxisCtrl.ZAxisDataSourceIndex];

            // "Rescale axis..." opens the dialog on the axis channel's range; a higher value below
            // the lower one is refused with the dialog's message, then a right one is taken.
            List<string> messages = new List<string>();
            double shownMin = double.NaN, shownMax = double.NaN;
            using (new TableRulesTests.DialogAnswerer((dialog, times) =>
            {
                if (!(dialog is main.RescaleAxisDlg))
                {
                    messages.Add(DialogRulesTests.MessageText(dialog));
                    dialog.Close();
                    return;
                }
                NumericTextBox min = (NumericTextBox)dialog.Controls.Find("numericTextBox_minVal", true)[0];
                NumericTextBox max = (NumericTextBox)dialog.Controls.Find("numericTextBox_maxVal", true)[0];
                if (times == 0)
                {
                    shownMin = min.DoubleValue;
                    shownMax = max.DoubleValue;
                }
                min.DoubleValue = 60;
                max.DoubleValue = times == 0 ? 40 : 80;
                ((Button)dialog.Controls.Find("buttonOK", true)[0]).PerformClick();
            }))
                TableChartTests.Invoke(editor.gridZAxisCtrl, "axisMenu_Rescale", null, EventArgs.Empty);

            Assert.Equal(new[] { channel.MinValue, channel.MaxValue }, new[] { shownMin, shownMax });
            Assert.Equal(new[] { "The higher value must be larger than the lower." }, messages);
            Assert.Equal(new[] { 60.0, 80 }, ve.DynamicTable.ZAxis.GetList.Select(v => Math.Round(v, 6)));
        }
    }

    // Answers the file dialog the program opens (Mono's FileDialog form) as the user does: the
    // name typed into its file name box, then its Open/Save button.
    private static void AnswerFileDialog(Form dialog, string path)
    {
        FileDialog owner = TableChartTests.Field<FileDialog>(dialog, "owner");
        TableChartTests.Field<ComboBox>(owner, "fileNameComboBox").Text = path;
        TableChartTests.Field<Button>(owner, "openSaveButton").PerformClick();
    }

    // A log the program's LogFileWriter writes of RPM [0], MAP [1] (a tenth of the RPM), coolant
    // [2] (-12.5) and the tuner's correction channel (5), one row per RPM value given.
    internal static string WriteLog(main.Main window, params int[] rpms)
    {
        ECURealtimeDataHandler realtime = window.realtimeDataHandler;
        EcuParameter correction = realtime[HiddenStringsTests.HiddenString(-766085868)];
        string path = Path.Combine(Path.GetTempPath(), "OfflineToolsTests-" + Guid.NewGuid().ToString("N") + ".FenleLin-log");
        LogFileWriter writer = new LogFileWriter();
        // The log's columns: RPM, MAP, coolant and the correction.
        Assert.True(writer.CreateAndOpenLog(path, new List<int> { realtime["RPM"].Index, realtime["MAP"].Index, realtime["Coolant temp"].Index, correction.Index }, realtime, window.settingsHandler, 0.05));
        foreach (int rpm in rpms)
        {
            byte[] image = new byte[realtime.ECUMemAreaSizeGEN1];
            BitConverter.GetBytes((ushort)rpm).CopyTo(image, realtime["RPM"].GetOffset());
            BitConverter.GetBytes((ushort)(rpm / 10)).CopyTo(image, realtime["MAP"].GetOffset());
            BitConverter.GetBytes((short)-125).CopyTo(image, realtime["Coolant temp"].GetOffset());
            BitConverter.GetBytes((ushort)5).CopyTo(image, correction.GetOffset());
            realtime.LoadValuesFromDataBuffer(ref image, 1.0);
            writer.LogCurrent(realtime);
        }
        writer.StopLog();
        return path;
    }

    // main.Main's "open log" button with the file chosen in its dialog; the log window it opens, or
    // the messages shown when none.
    internal static LogViewDlg OpenLog(main.Main window, string path, List<string> messages)
    {
        using (new TableRulesTests.DialogAnswerer((dialog, times) =>
        {
            if (dialog.GetType().Name == "DialogForm")
                AnswerFileDialog(dialog, path);
            else
            {
                messages.Add(DialogRulesTests.MessageText(dialog));
                dialog.Close();
            }
        }))
        {
            TableChartTests.Invoke(window, "Button3Click", null, EventArgs.Empty);
            for (int i = 0; i < 20; i++)
                Application.DoEvents();
        }
        return Application.OpenForms.OfType<LogViewDlg>().LastOrDefault(f => f.Visible);
    }

    [Fact]
    public void LogWrittenByTheProgramOpensInTheLogWindowAndItsChannelsArePlotted()
    {
        using (main.Main window = StartTests.OpenMainWindow())
        {
            string path = WriteLog(window, 1000, 2000, 3000), tune = null;
            List<string> messages = new List<string>();
            try
            {
                using (LogViewDlg log = OpenLog(window, path, messages))
                {
                    FenleLinLogPlotControl plot = TableChartTests.Field<FenleLinLogPlotControl>(log, "fenleLinLogPlotControl1");
                    Assert.Equal(3, plot.LogDataHandler.DataLength);
                    ECURealtimeDataHandler realtime = window.realtimeDataHandler;
                    int rpm = realtime["RPM"].Index, map = realtime["MAP"].Index;
                    Assert.Equal(new[] { 1000.0, 2000, 3000 }, Enumerable.Range(0, 3).Select(r => plot.LogDataHandler.GetDataValue(rpm, r)));
                    Assert.Equal(new[] { 10.0, 20, 30 }, Enumerable.Range(0, 3).Select(r => Math.Round(plot.LogDataHandler.GetDataValue(map, r), 6)));
                    Assert.Equal(-12.5, plot.LogDataHandler.GetDataValue(realtime["Coolant temp"].Index, 0), 6);

                    // "Select channels..." on the first plot area: RPM and MAP ticked and confirmed.
                    using (new TableRulesTests.DialogAnswerer((dialog, times) =>
                    {
                        TreeView tree = dialog.Controls.OfType<TreeView>().Single();
                        foreach (TreeNode channel in tree.Nodes.Cast<TreeNode>().SelectMany(g => g.Nodes.Cast<TreeNode>()))
                            channel.Checked = channel.Text == "RPM" || channel.Text == "MAP";
                        dialog.Controls.OfType<Button>().Single(b => b.Name == "OKButton").PerformClick();
                    }))
                        TableChartTests.Invoke(plot, "DisplayAddDialog", null, EventArgs.Empty);
                    Assert.Equal(new[] { map, rpm }, FenleLinLogPlotControl.GetChannelListForPlotAreaNr(plot.PlotChannels, 0).OrderBy(c => c));
                    log.Close();
                }
                Assert.Empty(messages);

                // A file of another kind (a tune file the program wrote) is refused with the window's message.
                tune = window.settingsHandler.SaveSettingsToFile(Path.Combine(Path.GetTempPath(), "OfflineToolsTests-" + Guid.NewGuid().ToString("N")), false);
                Assert.Null(OpenLog(window, tune, messages));
                Assert.Equal("Failed to load logfile!" + Environment.NewLine + "The file may be damaged or be of an incompatible format.", messages[0]);
            }
            finally
            {
                File.Delete(path);
                if (tune != null)
                    File.Delete(tune);
            }
        }
    }

    // Picks an entry of the context menu the program pops up (Mono runs it in a loop of its own,
    // which takes posted calls): once it is up, it is closed and the entry clicked.
    private static void ClickMenuItem(Control owner, string text, Action popUp)
    {
        Action pick = () =>
        {
            Hashtable windows = (Hashtable)typeof(Form).Assembly.GetType("System.Windows.Forms.Hwnd").GetField("windows", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
            Control popup = windows.Keys.Cast<IntPtr>().Select(Control.FromHandle).First(c => c != null && c.GetType().Name == "PopUpWindow" && c.Visible);
            Menu menu = TableChartTests.Field<Menu>(popup, "menu");
            TableChartTests.Invoke(TableChartTests.Field<object>(menu, "tracker"), "Deactivate");
            menu.MenuItems.Cast<MenuItem>().Single(item => item.Text == text).PerformClick();
        };
        using (new System.Threading.Timer(state => owner.BeginInvoke(pick), null, 300, System.Threading.Timeout.Infinite))
            popUp();
    }

    [Fact]
    public void TriggerLogIsSavedToAFileThatOpensBackAndItsChartIsSavedAsAnImage()
    {
        using (main.Main window = StartTests.OpenMainWindow())
        {
            SettingsPanelPage page = OpenPage(window, "Trigger logger");
            Func<string, Button> button = text => All<Button>(page).Single(b => b.Text == text);
            FenleLinTriggerLogCtrl chart = All<FenleLinTriggerLogCtrl>(page).Single();
            Func<List<uint>> shown = () => (List<uint>)TableChartTests.Invoke(chart, "GetResultList");
            string log = Path.Combine(Path.GetTempPath(), "OfflineToolsTests-" + Guid.NewGuid().ToString("N") + ".FenleLin-triggerlog");
            string image = Path.ChangeExtension(log, ".png");
            try
            {
                button("Start").PerformClick();
                Assert.Equal(1, window.settingsHandler["TriggerLogger Mode"].ValueIntNoScaleNativeUnit);
                // A packet of times between trigger signals, as the realtime loop reads it from the ECU.
                uint[] times = Enumerable.Range(0, 50).Select(i => (uint)(1000 + 20 * i)).ToArray();
                typeof(main.Main).GetField("triggerLoggerResultData", Any).SetValue(window, times.SelectMany(BitConverter.GetBytes).ToArray());
                TableChartTests.Field<EventHandler>(window, "TriggerLoggerDataEvent")(window, EventArgs.Empty);
                Assert.Equal(times, shown());

                // "Save to file" writes one time a line; "Clear" empties the chart and "Open file" reads the file back.
                using (new TableRulesTests.DialogAnswerer((dialog, n) => AnswerFileDialog(dialog, log)))
                    button("Save to file").PerformClick();
                Assert.Equal(times.Select(t => t + "\t0"), File.ReadAllLines(log));
                button("Clear").PerformClick();
                Assert.Empty(shown());
                using (new TableRulesTests.DialogAnswerer((dialog, n) => AnswerFileDialog(dialog, log)))
                    button("Open file").PerformClick();
                Assert.Equal(times, shown());

                // The chart's right-click menu saves it as a PNG image.
                using (new TableRulesTests.DialogAnswerer((dialog, n) => AnswerFileDialog(dialog, image)))
                    ClickMenuItem(chart, "Save as image...", () => TableChartTests.Invoke(chart, "OnMouseClick", new MouseEventArgs(MouseButtons.Right, 1, 100, 100, 0)));
                using (Bitmap saved = new Bitmap(image))
                {
                    Assert.Equal(chart.Size, saved.Size);
                    Assert.True(Enumerable.Range(0, saved.Width).Select(x => saved.GetPixel(x, saved.Height / 2)).Distinct().Count() > 1);
                }
            }
            finally
            {
                File.Delete(log);
                File.Delete(image);
            }
        }
    }

    // Clicks the page's button with this text (the first), answering the dialogs it opens with answer.
    private static void ClickAnswering(SettingsPanelPage page, string text, Action<Form, int> answer)
    {
        using (new TableRulesTests.DialogAnswerer(answer))
            All<Button>(page).First(b => b.Text == text && b.Visible).PerformClick();
    }

    [Fact]
    public void NtcSetupOnTheSensorPageStoresTheDialogsCurveAsVoltagesAfterRefusingOneItCannotFit()
    {
        using (main.Main window = StartTests.OpenMainWindow())
        {
            SettingListInt16 temperatures = window.settingsHandler["IATSensor Output Temperature"].GetList();
            SettingListInt16 voltages = window.settingsHandler["IATSensor Input Voltage"].GetList();
            NTCCalDlg ntc = null;
            List<string> messages = new List<string>();
            ClickAnswering(OpenPage(window, "Sensors (CLT,IAT,TPS)"), "NTC sensor setup", (dialog, times) =>
            {
                if (!(dialog is NTCCalDlg))
                {
                    messages.Add(DialogRulesTests.MessageText(dialog));
                    dialog.Close();
                    return;
                }
                ntc = (NTCCalDlg)dialog;
                // First two points at one resistance, which no curve passes through; then the defaults
                // (2336 ohm at 0, 1000 at 25, 164 at 100 degrees).
                ((NumericTextBox)dialog.Controls.Find("numericTextBox_R2", true)[0]).DoubleValue = times == 0 ? 2336 : 1000;
                ((Button)dialog.Controls.Find("button1", true)[0]).PerformClick();
            });
            Assert.Equal(new[] { "Failed to generate resistance data. Check the input values." }, messages);
            // The IAT table holds the 18 points from -40 to 130 degrees, each resistance as the
            // voltage it gives on the input.
            Assert.Equal(Enumerable.Range(0, 18).Select(i => -40.0 + 10 * i), Enumerable.Range(0, 18).Select(i => Math.Round(temperatures.ValueNativeUnit(i), 6)));
            for (int i = 0; i < 18; i++)
                Assert.Equal(TelveFen.ECUStatic.ResistanceToVoltage(ntc.ResistanceList[i]), voltages.ValueNativeUnit(i), 2);
            Assert.Equal(164, ntc.ResistanceList[ntc.TempereatureList.FindIndex(t => Math.Abs(t - 100) < 0.5)], 0);
        }
    }

    [Fact]
    public void ThreePointCalibrationOnTheInputPageFillsTheTableThroughItsMiddlePointAfterRefusingEqualEnds()
    {
        using (main.Main window = StartTests.OpenMainWindow())
        {
            SettingListInt16 voltages = window.settingsHandler["USERAIN 5 Table Voltage"].GetList();
            SettingListInt16 values = window.settingsHandler["USERAIN 5 Table Value"].GetList();
            List<string> messages = new List<string>();
            // "AIN 5": the input set to a user-defined sensor, which shows its calibration table.
            SettingsPanelPage page = OpenPage(window, "AIN 5 (0-5V)");
            LinkedComboBox sensorClass = All<LinkedComboBox>(page).Single(c => c.Setting != null && c.Setting.Name == "USERAIN 5 Class");
            sensorClass.SelectByIndex(1);
            TableChartTests.Invoke(sensorClass, "OnListClick", null, EventArgs.Empty);
            ClickAnswering(page, "3 point calibration", (dialog, times) =>
            {
                if (!(dialog is ThreePointAINCalibDlg))
                {
                    messages.Add(DialogRulesTests.MessageText(dialog));
                    dialog.Close();
                    return;
                }
                ThreePointAINCalibDlg points = (ThreePointAINCalibDlg)dialog;
                // 0.5 V is 0, 2.5 V is 100 and 4.5 V (at first 0.5 V, the same as the lowest) is 150.
                points.MinVoltage = 0.5;
                points.MidVoltage = 2.5;
                points.MaxVoltage = times == 0 ? 0.5 : 4.5;
                points.MinValue = 0;
                points.MidValue = 100;
                points.MaxValue = 150;
                ((Button)dialog.Controls.Find("buttonOK", true)[0]).PerformClick();
            });
            Assert.Equal(new[] { "Input error: MinValue = MaxValue" }, messages);
            // Evenly from 0.5 to 4.5 V, the point past 2.5 V pulled onto it; values along both slopes.
            int size = voltages.Size;
            Assert.Equal(0.5, voltages.ValueNativeUnit(0), 2);
            Assert.Equal(4.5, voltages.ValueNativeUnit(size - 1), 2);
            Assert.Contains(Enumerable.Range(0, size), i => Math.Abs(voltages.ValueNativeUnit(i) - 2.5) < 0.005 && Math.Abs(values.ValueNativeUnit(i) - 100) < 0.05);
            for (int i = 0; i < size; i++)
            {
                double v = voltages.ValueNativeUnit(i);
                Assert.Equal(v <= 2.5 ? 50 * (v - 0.5) : 100 + 25 * (v - 2.5), values.ValueNativeUnit(i), 0);
            }
        }
    }

    [Fact]
    public void WheelCircumferenceCalculatedFromTheTireSizeIsStoredForTheTransmissionControl()
    {
        using (main.Main window = StartTests.OpenMainWindow())
        {
            ClickAnswering(OpenPage(window, "General settings"), "Calculate...", (dialog, times) =>
            {
                NumericUpDown[] tire = dialog.Controls.OfType<NumericUpDown>().ToArray();
                tire[0].Value = 195;
                tire[1].Value = 65;
                tire[2].Value = 15;
                dialog.Controls.OfType<Button>().Single(b => b.Text == "OK").PerformClick();
            });
            // (15 * 25.4 + 2 * 195 * 0.65) * pi = 1993.3 mm, stored in whole mm for the transmission control's wheel.
            Assert.Equal(1993, window.settingsHandler["TransCtrl WheelCirumference"].ValueDouble, 6);
        }
    }

    // The text of a message the program shows (its own MessageDialog2 or a message box).
    private static string Message(Form dialog)
    {
        return dialog is MessageDialog2 ? TableChartTests.Field<Label>(dialog, "messageLabel").Text : DialogRulesTests.MessageText(dialog);
    }

    [Fact]
    public void HelpTextFromTheHelpFileShowsOnTheSettingsRowOfItsPage()
    {
        // The help files main.Main writes beside the program as it closes, one per language.
        string[] files = { "helpDef.swe.xml", "helpDef.eng.xml" };
        foreach (string file in files)
            File.WriteAllText(Path.Combine(Path.GetDirectoryName(Application.ExecutablePath), file),
                "<FenleLinHelpfile><HelpDef name=\"IATSensor Predef\">The intake air temperature sensor fitted</HelpDef></FenleLinHelpfile>");
        try
        {
            using (main.Main window = StartTests.OpenMainWindow())
            {
                SettingsPanelPage page = OpenPage(window, "Sensors (CLT,IAT,TPS)");
                // The row's help marker is shown in blue, with the text as the tooltip HelpHandler
                // gives it (its MouseEnter handler's).
                HelpLabel marker = All<HelpLabel>(page).Single(l => l.Visible);
                Assert.Equal(Color.DeepSkyBlue, marker.ForeColor);
                Delegate enter = ((System.ComponentModel.EventHandlerList)typeof(System.ComponentModel.Component).GetProperty("Events", Any).GetValue(marker))[
                    typeof(Control).GetField("MouseEnterEvent", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null)];
                ToolTip tip = enter.GetInvocationList().Where(h => h.Target != null).SelectMany(h => h.Target.GetType().GetFields().Where(f => f.FieldType == typeof(ToolTip)).Select(f => (ToolTip)f.GetValue(h.Target))).Single();
                Assert.Equal("The intake air temperature sensor fitted", tip.GetToolTip(marker));
            }
        }
        finally
        {
            foreach (string file in files)
                File.Delete(Path.Combine(Path.GetDirectoryName(Application.ExecutablePath), file));
        }
    }

    [Fact]
    public void PagesHelpTopicOpensInTheHelpWindowFromItsHelpFolderAndAMissingOneIsReported()
    {
        using (main.Main window = StartTests.OpenMainWindow())
        {
            // The topic the page's help link carries. (main.Main's own link hands it to
            // Help.ShowHelp; the help window is HelpBrowserForm.)
            OpenPage(window, "Sensors (CLT,IAT,TPS)");
            string topic = main.Main.helpID;
            Assert.Equal("settings-inputs-sensors", topic);
            string folder = Path.Combine(Application.StartupPath, HiddenStringsTests.HiddenString(-766013239));
            string file = Path.Combine(folder, topic + HiddenStringsTests.HiddenString(-766013214));
            List<string> messages = new List<string>();
            Action<string> show = page =>
            {
                using (new TableRulesTests.DialogAnswerer((dialog, times) => { messages.Add(Message(dialog)); dialog.Close(); }))
                {
                    HelpBrowserForm.ShowPage(page);
                    for (int i = 0; i < 20; i++)
                        Application.DoEvents();
                }
            };
            try
            {
                // No page file: the help window's message names the file it looked for.
                show(topic);
                Assert.Equal(new[] { HiddenStringsTests.HiddenString(-766013335) + file }, messages);
                Assert.DoesNotContain(Application.OpenForms.Cast<Form>(), f => f is HelpBrowserForm && f.Visible);

                // With the page file the window opens on it (the anchor kept). WebView2 has no
                // runtime here, so the page goes to the fallback WebBrowser, which Mono runs
                // without an engine: it is shown, with nothing in it.
                Directory.CreateDirectory(folder);
                File.WriteAllText(file, "<html><body><h1>Sensors</h1></body></html>");
                show(topic + "#iat");
                HelpBrowserForm help = Application.OpenForms.OfType<HelpBrowserForm>().Single();
                Assert.True(help.Visible);
                Assert.Equal(new Uri(file).AbsoluteUri + "#iat", TableChartTests.Field<string>(help, "currentUrl"));
                Assert.True(TableChartTests.Field<WebBrowser>(help, "fallbackBrowser").Visible);
                Assert.Single(messages);
            }
            finally
            {
                HelpBrowserForm.CloseBrowser();
                if (Directory.Exists(folder))
                    Directory.Delete(folder, true);
            }
        }
    }
}
