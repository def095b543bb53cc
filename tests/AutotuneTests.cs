using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using FenleLin.Controls;
using FenleLin.Dialogs;
using FenleLin.ECUCom;
using FenleLin.ECUGuiCtrl;
using Xunit;

/// <summary>
/// The corrections the VE table's tuning jobs rest on: the table-side autotune (the T key and live
/// autotune of the table views), the auto tuner's pass over logged corrections (and the log
/// window's "Autotune VE" that starts it), and the smoothing the table views call.
/// </summary>
public class AutotuneTests
{
    private static object Call(object target, string method, params object[] args)
    {
        return target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(target, args);
    }

    /// <summary>The VE table over RPM and MAP, every cell of every page at value.</summary>
    private static ECUSetting Ve(ECUSettingsHandler handler, double[] rpm, double[] map, double value, int pages = 1)
    {
        ECUSetting ve = handler["VE Table 1 data"];
        TableSetting table = ve.DynamicTable;
        table.XAxis.AxisDataSource = handler.RTDataHandler["RPM"].Index;
        table.YAxis.AxisDataSource = handler.RTDataHandler["MAP"].Index;
        table.XAxis.AxisCellCount = rpm.Length;
        table.YAxis.AxisCellCount = map.Length;
        table.XAxis.SetFromListInDisplayUnits(rpm.ToList());
        table.YAxis.SetFromListInDisplayUnits(map.ToList());
        table.ZAxis.AxisCellCount = pages;
        table.ZAxis.SetFromListInDisplayUnits(Enumerable.Range(0, pages).Select(p => 100.0 * p).ToList());
        while (table.TablePages.Count < pages)
            table.TablePages.Add(table.GetNewClearTablePage);
        foreach (ECUSettingDynamicTable_TableData page in table.TablePages)
        {
            double[,] data = new double[rpm.Length, map.Length];
            for (int x = 0; x < rpm.Length; x++)
                for (int y = 0; y < map.Length; y++)
                    data[x, y] = value;
            page.SetTableDataAndSize(data);
        }
        return ve;
    }

    /// <summary>The page's cells, one array per X point (RPM), rounded.</summary>
    private static double[][] Cells(ECUSetting setting, int page = 0)
    {
        ECUSettingDynamicTable_TableData data = setting.DynamicTable.TablePages[page];
        return Enumerable.Range(0, data.XSize).Select(x => Enumerable.Range(0, data.YSize).Select(y => Math.Round(data[x, y], 6)).ToArray()).ToArray();
    }

    private static double[][] Marks(ECUSetting setting, int page = 0)
    {
        ECUSettingDynamicTable_TableData data = setting.DynamicTable.TablePages[page];
        return Enumerable.Range(0, data.XSize).Select(x => Enumerable.Range(0, data.YSize).Select(y => data.ExtraDataTable1[x, y]).ToArray()).ToArray();
    }

    /// <summary>One realtime image with the named channels at their values (the rest 0), decoded.</summary>
    private static void Live(ECURealtimeDataHandler realtime, params object[] nameAndValue)
    {
        byte[] image = new byte[Math.Max(realtime.ECUMemAreaSizeGEN1, realtime.ECUMemAreaSizeGEN2)];
        for (int i = 0; i < nameAndValue.Length; i += 2)
        {
            EcuParameter item = realtime[(string)nameAndValue[i]];
            int raw = (int)Math.Round(Convert.ToDouble(nameAndValue[i + 1]) / item.GetScaleFactor());
            BitConverter.GetBytes((ushort)raw).CopyTo(image, item.GetOffset());
        }
        realtime.LoadValuesFromDataBuffer(ref image, 0);
    }

    [Fact]
    public void TKeyScalesTheNearestCellByTheLambdaErrorPlusItsCorrectionWithinThirtyPercent()
    {
        ECUSettingsHandler handler = SettingsTests.NewHandler();
        ECURealtimeDataHandler realtime = handler.RTDataHandler;
        ECUSetting ve = Ve(handler, new double[] { 1000, 2000, 3000, 4000 }, new double[] { 20, 40, 60 }, 100);
        TableSetting table = ve.DynamicTable;
        // As the table views do on T: the changes for the live values, applied to the page shown,
        // locked cells kept, changed cells marked.
        Action<object[]> autotune = values =>
        {
            Live(realtime, values);
            table.ApplyChangeList(table.AutotuneAutoTuneCurrentVE(false, 0), 0, true, true);
        };

        // 2600 rpm is past the middle of 2000..3000, 30 kPa exactly at the middle of 20..40 (stays
        // low): the cell (3000, 20) takes 1.05 / 1.00 - 1 plus the 2 % correction, and is marked.
        autotune(new object[] { "RPM", 2600, "MAP", 30, "Lambda", 1.05, "Lambda target", 1.0, "Lambda corr A", 2 });
        Assert.Equal(new[] { 100.0, 100, 100 }, Cells(ve)[1]);
        Assert.Equal(new[] { 107.0, 100, 100 }, Cells(ve)[2]);
        Assert.Equal(new[] { 1.0, 0, 0 }, Marks(ve)[2]);

        // A locked cell is left alone.
        table.TablePages[0].ExtraDataTable1[2, 0] = -1;
        autotune(new object[] { "RPM", 2600, "MAP", 30, "Lambda", 1.05, "Lambda target", 1.0 });
        Assert.Equal(107.0, Cells(ve)[2][0]);

        // Beyond the axes the edge cells are taken (50 kPa, a middle again, stays low); the step
        // is held to +30 % and -30 %.
        autotune(new object[] { "RPM", 9000, "MAP", 90, "Lambda", 1.45, "Lambda target", 1.0 });
        autotune(new object[] { "RPM", 500, "MAP", 50, "Lambda", 0.6, "Lambda target", 1.0 });
        Assert.Equal(new[] { 100.0, 100, 130 }, Cells(ve)[3]);
        Assert.Equal(new[] { 100.0, 70, 100 }, Cells(ve)[0]);

        // A lambda outside 0.5..1.5, or no target, gives no correction: the cell is not even marked.
        autotune(new object[] { "RPM", 2000, "MAP", 40, "Lambda", 1.6, "Lambda target", 1.0 });
        autotune(new object[] { "RPM", 2000, "MAP", 40, "Lambda", 1.1, "Lambda target", 0 });
        Assert.Equal(100.0, Cells(ve)[1][1]);
        Assert.Equal(0.0, Marks(ve)[1][1]);
    }

    [Fact]
    public void LiveAutotuneStepIsHeldToTheChosenLevelHalvedBelow1500RpmAndNoneAtIdleInEnrichmentOrACut()
    {
        ECUSettingsHandler handler = SettingsTests.NewHandler();
        ECURealtimeDataHandler realtime = handler.RTDataHandler;
        ECUSetting ve = Ve(handler, new double[] { 1000, 2000, 3000, 4000 }, new double[] { 20, 40, 60 }, 100);
        TableSetting table = ve.DynamicTable;
        // The multiplier the live autotune gives for the live values at a level (1: 2 %, 2: 4 %,
        // 3: 8 %, any other: 2 %).
        Func<int, object[], double> step = (level, values) =>
        {
            Live(realtime, values);
            return Math.Round(table.AutotuneAutoTuneCurrentVE(true, level).Single().multiplier, 6);
        };
        object[] lean = { "RPM", 3000, "MAP", 40, "Lambda", 1.07, "Lambda target", 1.0 };
        object[] rich = { "RPM", 3000, "MAP", 40, "Lambda", 0.9, "Lambda target", 1.0 };

        Assert.Equal(new[] { 1.02, 1.04, 1.07, 1.02 }, new[] { 1, 2, 3, 0 }.Select(level => step(level, lean)));
        Assert.Equal(new[] { 0.98, 0.96, 0.92 }, new[] { 1, 2, 3 }.Select(level => step(level, rich)));

        // From 600 to 1500 rpm the limits are halved; at 600 rpm and below there is no step.
        Assert.Equal(1.02, step(2, new object[] { "RPM", 1500, "MAP", 40, "Lambda", 1.07, "Lambda target", 1.0 }));
        Assert.Equal(0.96, step(3, new object[] { "RPM", 601, "MAP", 40, "Lambda", 0.9, "Lambda target", 1.0 }));
        Assert.Equal(1.0, step(3, new object[] { "RPM", 600, "MAP", 40, "Lambda", 1.07, "Lambda target", 1.0 }));

        // Nor during acceleration enrichment, a fuel cut or an ignition cut.
        foreach (string state in new[] { "Acc enrichment", "Fuel cut", "Ignition cut" })
        {
            Assert.Equal(1.0, step(3, lean.Concat(new object[] { state, 1 }).ToArray()));
            Assert.Equal(1.0, step(3, rich.Concat(new object[] { state, 1 }).ToArray()));
        }

        // Applied as the live autotune does, a held step leaves the cell as it was and unmarked.
        Live(realtime, lean.Concat(new object[] { "Fuel cut", 1 }).ToArray());
        table.ApplyChangeList(table.AutotuneAutoTuneCurrentVE(true, 3), 0, true, true);
        Assert.Equal(100.0, Cells(ve)[2][1]);
        Assert.Equal(0.0, Marks(ve)[2][1]);
    }

    [Fact]
    public void TunerAddsTheMeanLoggedCorrectionOfTheSamplesNearEachCellExceptLockedOnesAndNeedsAllThreeChannels()
    {
        ECUSettingsHandler handler = SettingsTests.NewHandler();
        ECURealtimeDataHandler realtime = handler.RTDataHandler;
        // The channel the tuner reads the logged corrections from (its name is hidden: here the
        // placeholder), in percent.
        XmlDocument channel = new XmlDocument();
        channel.LoadXml("<RealtimeItems><Item name=\"" + HiddenStringsTests.HiddenString(-766085868) + "\" index=\"1000\" offset=\"2000\" type=\"s16\" scale=\"1\" unit=\"%\" group=\"2\"/></RealtimeItems>");
        realtime.LoadItemsFromXml(channel.DocumentElement);
        ECUSetting ve = Ve(handler, new double[] { 1000, 2000, 3000 }, new double[] { 20, 40, 60 }, 100);
        ve.DynamicTable.TablePages[0].ExtraDataTable1[2, 0] = -1;
        using (Form form = new Form { Width = 1200, Height = 900 })
        using (TableRulesTests.DialogAnswerer answerer = new TableRulesTests.DialogAnswerer((dialog, times) => dialog.DialogResult = DialogResult.OK))
        using (Timer timer = new Timer())
        {
            ECUAutoTune tuner = new ECUAutoTune();
            tuner.VEGrid = TableRulesTests.OpenEditor(form, handler, ve);
            tuner.SetRealtimeDataHandler(realtime);
            int changed = 0;
            tuner.AddTableChangedHandler((s, e) => changed++);
            // Samples of RPM, MAP and the correction [1000].
            double[][] samples =
            {
                new double[] { 1100, 22, 4 }, new double[] { 900, 18, 8 },  // near (1000, 20), and past it
                new double[] { 1500, 30, 50 },                              // in the middle of four cells: none
                new double[] { 3000, 60, -10 }, new double[] { 3500, 70, -20 },
                new double[] { 3000, 20, 10 },                              // the locked cell
                new double[] { 2000, 50, 5 },                               // half way between two cells: both
            };
            tuner.SampleSeries[realtime["RPM"].Index] = samples.Select(v => v[0]).ToList();
            tuner.SampleSeries[realtime["MAP"].Index] = samples.Select(v => v[1]).ToList();

            // Without the correction channel in the log, the user is told and nothing changes.
            timer.Enabled = true;
            Call(tuner, "OnTimerTick", timer, EventArgs.Empty);
            Assert.False(timer.Enabled);
            Assert.Single(answerer.Answered);
            Assert.All(Cells(ve), x => Assert.All(x, cell => Assert.Equal(100.0, cell)));
            Assert.Equal(0, changed);

            // With it, each cell a sample lies near (weight above 0.4) is changed by the mean of
            // those samples' corrections, as a percentage, and marked; locked cells are kept.
            tuner.SampleSeries[1000] = samples.Select(v => v[2]).ToList();
            timer.Enabled = true;
            Call(tuner, "OnTimerTick", timer, EventArgs.Empty);
            Assert.False(timer.Enabled);
            Assert.Single(answerer.Answered);
            Assert.Equal(new[] { new[] { 106.0, 100, 100 }, new[] { 100.0, 105, 105 }, new[] { 100.0, 100, 85 } }, Cells(ve));
            Assert.Equal(new[] { new[] { 1.0, 0, 0 }, new[] { 0.0, 1, 1 }, new[] { -1.0, 0, 1 } }, Marks(ve));
            Assert.Equal(1, changed);
        }
    }

    [Fact]
    public void AutotuneVeOnALogSelectionChangesTheCellsItsRowsHitByTheirMeanCorrection()
    {
        using (main.Main window = StartTests.OpenMainWindow())
        {
            ECUSetting ve = Ve(window.settingsHandler, new double[] { 1000, 3000, 5000 }, new double[] { 20, 100 }, 100);
            // The fuel table page gives the tuner its table.
            Assert.Same(OfflineToolsTests.OpenEditor(window, "Fuel table"), window.autoTune.VEGrid);
            // Rows of 1000 to 6000 rpm, a hundredth of that in kPa, and a correction of 5 %.
            string path = OfflineToolsTests.WriteLog(window, 1000, 2000, 3000, 4000, 5000, 6000);
            List<string> messages = new List<string>();
            try
            {
                using (LogViewDlg log = OfflineToolsTests.OpenLog(window, path, messages))
                using (new TableRulesTests.DialogAnswerer((dialog, times) => { messages.Add(DialogRulesTests.MessageText(dialog)); dialog.Close(); }))
                {
                    FenleLinLogPlotControl plot = TableChartTests.Field<FenleLinLogPlotControl>(log, "fenleLinLogPlotControl1");
                    // "Begin selection" with the pointer over row 1, "End selection" over row 4, then "Autotune VE".
                    Rectangle area = TableChartTests.Field<Rectangle>(plot, "hitTestArea");
                    foreach (int row in new[] { 1, 4 })
                    {
                        int x = area.X + (int)((row - TableChartTests.Field<int>(plot, "firstPt")) * plot.StepSize);
                        TableChartTests.Invoke(plot, "OnMouseMove", new MouseEventArgs(MouseButtons.None, 0, x, area.Y + 10, 0));
                        TableChartTests.Invoke(plot, row == 1 ? "StartSelectionMenuItem_Click" : "EndSelectionMenuItem_Click", null, EventArgs.Empty);
                    }
                    TableChartTests.Invoke(plot, "AutoTuneSelMenuClick", null, EventArgs.Empty);
                    Assert.True(OnlineToolsTests.WaitFor(() => Marks(ve).Any(x => x.Contains(1.0)), 5));
                    log.Close();
                }
                // Rows 1 to 3 (the end row left out): 2000 rpm at 20 kPa lies half way between
                // the first two cells at 20 kPa, 3000 rpm at 30 kPa near the second; 4000 rpm at
                // 40 kPa near none. Those two cells take the rows' mean correction, the rest stay.
                Assert.Empty(messages);
                Assert.Equal(new[] { new[] { 105.0, 100 }, new[] { 105.0, 100 }, new[] { 100.0, 100 } }, Cells(ve));
            }
            finally
            {
                File.Delete(path);
            }
        }
    }

    [Fact]
    public void SmoothingAColumnPullsItsInnerCellsTowardTheLineAlongTheYAxisOnTheGivenPageOnly()
    {
        ECUSettingsHandler handler = SettingsTests.NewHandler();
        ECUSetting ve = Ve(handler, new double[] { 1000, 2000, 3000, 4000 }, new double[] { 20, 40, 60, 100, 120 }, 0, 2);
        ECUSettingDynamicTable_TableData page = ve.DynamicTable.TablePages[1];
        page[3, 0] = 500;
        page[3, 3] = 120;
        page[3, 4] = 500;

        // As the 3D views call it for a selection of one column, rows 1 to 3 (40, 60 and 100 kPa).
        DynamicTableGrid.SmoothTableArea(3, 1, 1, 3, ve, 1);

        // At 60 kPa the line from 0 (40 kPa) to 120 (100 kPa) gives 40, and the cell moves 35 % of
        // the way; the cells around it and outside the selection stay.
        Assert.Equal(new[] { 500.0, 0, 14, 120, 500 }, Cells(ve, 1)[3]);
        Assert.All(Cells(ve, 0), x => Assert.All(x, cell => Assert.Equal(0.0, cell)));
    }
}
