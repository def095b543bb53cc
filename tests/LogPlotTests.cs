using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using FenleLin.Controls;
using FenleLin.Controls.LogPlotControl;
using FenleLin.ECUCom;
using Xunit;

// The log plot of the Logger tab's live log (and of the log viewer): its memory log, the channels of
// each plot area, the saved graph setups, channel scaling, zoom, scroll, the cursor and its redraws.
public class LogPlotTests
{
    // RPM [0], coolant [1] (tenths), two exhaust temperatures of the EGT value group [2, 3] and the
    // frame time [498] that the live log takes its time axis from.
    private static ECURealtimeDataHandler LoadHandler()
    {
        return RealtimeTests.LoadHandler(
            "<Item name=\"EGT 1\" index=\"2\" offset=\"4\" type=\"s16\" scale=\"1\" unit=\"C\" group=\"1\" valueGroup=\"EGT\"/>" +
            "<Item name=\"EGT 2\" index=\"3\" offset=\"6\" type=\"s16\" scale=\"1\" unit=\"C\" group=\"1\" valueGroup=\"EGT\"/>" +
            "<Item name=\"Frame time\" index=\"498\" offset=\"8\" type=\"u16\" scale=\"1\" unit=\"ms\" group=\"1\"/>");
    }

    // One realtime image decoded and announced, as ECUConnection and main.Main's OnECURealtimeData do.
    private static void Frame(ECURealtimeDataHandler handler, int rpm, int coolantRaw = 850, int egt1 = 600, int egt2 = 600, int frameMs = 50)
    {
        int[] words = { rpm, coolantRaw, egt1, egt2, frameMs };
        byte[] image = new byte[2 * words.Length];
        for (int i = 0; i < words.Length; i++)
            BitConverter.GetBytes((short)words[i]).CopyTo(image, 2 * i);
        handler.LoadValuesFromDataBuffer(ref image, 0);
        handler.SendUpdateEvent();
    }

    // The live log as main.Main's InitMemLogging joins it, on a control whose plot is 400 px wide
    // (100 samples at the default step of 4 px) with two areas.
    private static FenleLinLogPlotControl LiveLog(ECURealtimeDataHandler realtime, ECUFreezeFrameDataHandler freeze = null)
    {
        RealtimeDataPlotLogHandler live = new RealtimeDataPlotLogHandler(realtime);
        live.AddValueGroup(realtime.EGTGroupList);
        live.AddValueGroup(realtime.SpeedGroupList);
        live.AddValueGroup(realtime.LambdaGroupList);
        live.AddValueGroup(realtime.BoostGroupList);
        FenleLinLogPlotControl logCtrl = new FenleLinLogPlotControl();
        logCtrl.Size = new Size(414, 200);
        logCtrl.freezeFrameHandler = freeze;
        logCtrl.rtDataHandler = realtime;
        logCtrl.LogDataHandler = live;
        return logCtrl;
    }

    /// <summary>"Begin selection" with the pointer over one sample, "End selection" over another (4 px a sample).</summary>
    internal static void SelectSamples(FenleLinLogPlotControl logCtrl, int first, int last)
    {
        Action<int> hover = x => Call(logCtrl, "OnMouseMove", new MouseEventArgs(MouseButtons.None, 0, x, 60, 0));
        hover(5 + 4 * first);
        Call(logCtrl, "StartSelectionMenuItem_Click", null, EventArgs.Empty);
        hover(5 + 4 * last);
        Call(logCtrl, "EndSelectionMenuItem_Click", null, EventArgs.Empty);
    }

    private static object Call(object target, string method, params object[] args)
    {
        return target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(target, args);
    }

    private static object Field(object target, string name)
    {
        return target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(target);
    }

    private static List<int> Area(FenleLinLogPlotControl logCtrl, int area)
    {
        return FenleLinLogPlotControl.GetChannelListForPlotAreaNr(logCtrl.PlotChannels, area);
    }

    [Fact]
    public void MemoryLogDropsTheOldestRowsPastTheChosenDuration()
    {
        ECURealtimeDataHandler realtime = LoadHandler();
        using (FenleLinLogPlotControl logCtrl = LiveLog(realtime))
        {
            RealtimeDataPlotLogHandler live = (RealtimeDataPlotLogHandler)logCtrl.LogDataHandler;
            // A second memory log whose frame rate main.Main could not measure.
            RealtimeDataPlotLogHandler unmeasured = new RealtimeDataPlotLogHandler(realtime);
            // main.Main measured a frame every 2 s, and the "Log memory duration" menu picks 20 min:
            // 600 rows.
            live.LoggingRate = 2;
            live.LoggingRateValid = true;
            Call(logCtrl, "DurationMenuItem_Click", new ToolStripMenuItem("20 min") { Tag = 20 }, EventArgs.Empty);
            for (int rpm = 0; rpm <= 700; rpm++)
            {
                Frame(realtime, rpm, frameMs: 2000);
                // Ctrl+Space marks the newest frame.
                if (rpm == 150)
                    Call(logCtrl, "MarkCurrentRTData");
            }

            // Checked every 100 frames: at frame 700 the oldest rows went, their times and marks with them.
            Assert.Equal(600, live.DataLength);
            Assert.Equal(101, live.GetDataValue(0, 0), 6);
            Assert.Equal(700, live.GetDataValue(0, 599), 6);
            Assert.Equal(202m, live.GetAccumulatedTime(0));
            Assert.Equal(1400m, live.GetAccumulatedTime(599));
            Assert.Equal(new[] { 49 }, Enumerable.Range(0, live.DataLength).Where(live.GetMarked));
            Assert.Equal(701, unmeasured.DataLength);
        }
    }

    [Fact]
    public void ChannelScaleSpansTheExtremesSeenSharedInAValueGroupUnlessFixed()
    {
        ECURealtimeDataHandler realtime = LoadHandler();
        using (FenleLinLogPlotControl logCtrl = LiveLog(realtime))
        {
            RealtimeDataPlotLogHandler live = (RealtimeDataPlotLogHandler)logCtrl.LogDataHandler;
            FenleLinLogPlotControl.SetChannelListForPlotAreaNr(logCtrl.PlotChannels, live, new List<int> { 0, 1, 2 }, 0);
            Frame(realtime, 3000, coolantRaw: -200, egt1: 700, egt2: 650);
            Frame(realtime, 6500, coolantRaw: 900, egt1: 500, egt2: 900);
            // A frame that comes while paused widens nothing.
            live.SetPause(true);
            Frame(realtime, 9000, coolantRaw: 1200, egt1: 1000);
            live.SetPause(false);
            // "Clear log" drops the rows but keeps the range.
            Call(logCtrl, "ClearLog_Click", new ToolStripMenuItem("Clear log"), EventArgs.Empty);
            Assert.Equal(0, live.DataLength);

            // The range each line is scaled to when drawn: from the log (a range starts at 0), or the
            // channel setup's fixed zero and full scale once automatic range is off.
            Func<LogPlotSeries, double[]> range = series =>
            {
                object[] args = { series, null, null };
                Call(logCtrl, "GetPlotChannelMinMax", args);
                return new[] { (double)args[1], (double)args[2] };
            };
            Assert.Equal(new[] { 0.0, 6500 }, range(logCtrl.PlotChannels[0]));
            Assert.Equal(new[] { -20.0, 90 }, range(logCtrl.PlotChannels[1]));
            Assert.Equal(new[] { 0.0, 900 }, range(logCtrl.PlotChannels[2]));
            logCtrl.PlotChannels[1].GraphSettings.AutoRange = false;
            logCtrl.PlotChannels[1].GraphSettings.ZeroValue = -40;
            logCtrl.PlotChannels[1].GraphSettings.FullScale = 120;
            Assert.Equal(new[] { -40.0, 120 }, range(logCtrl.PlotChannels[1]));
        }
    }

    [Fact]
    public void LiveLogRedrawsForNewFramesAfterClearLog()
    {
        ECURealtimeDataHandler realtime = LoadHandler();
        using (FenleLinLogPlotControl logCtrl = LiveLog(realtime))
        {
            // Every frame asks the plot for a redraw, as main.Main's NewRealtimeData does; the redraw
            // timer then invalidates it, and it paints.
            realtime.UpdateEvent += (s, e) => logCtrl.NewDataAdded();
            logCtrl.CreateControl();
            int redraws = 0;
            logCtrl.Invalidated += (s, e) => redraws++;
            Action tick = () =>
            {
                Call(logCtrl, "RedrawTimer", null, EventArgs.Empty);
                using (Bitmap bmp = new Bitmap(logCtrl.Width, logCtrl.Height))
                    logCtrl.DrawToBitmap(bmp, new Rectangle(Point.Empty, logCtrl.Size));
            };
            Frame(realtime, 1000);
            tick();
            // "Clear log", and the plot paints the empty log.
            Call(logCtrl, "ClearLog_Click", new ToolStripMenuItem("Clear log"), EventArgs.Empty);
            tick();

            redraws = 0;
            Frame(realtime, 2000);
            Call(logCtrl, "RedrawTimer", null, EventArgs.Empty);
            Assert.Equal(1, redraws);
        }
    }

    [Fact]
    public void SettingAnAreasChannelsReplacesOnlyThatAreaAndSkipsUnknownOnes()
    {
        ECURealtimeDataHandler realtime = LoadHandler();
        using (FenleLinLogPlotControl logCtrl = LiveLog(realtime))
        {
            // main.Main's start puts back each area's saved list.
            FenleLinLogPlotControl.SetChannelListForPlotAreaNr(logCtrl.PlotChannels, logCtrl.LogDataHandler, new List<int> { 0, 1 }, 0);
            FenleLinLogPlotControl.SetChannelListForPlotAreaNr(logCtrl.PlotChannels, logCtrl.LogDataHandler, new List<int> { 2 }, 1);
            // A list for area 0 again, with a channel past this ECU's definitions.
            FenleLinLogPlotControl.SetChannelListForPlotAreaNr(logCtrl.PlotChannels, logCtrl.LogDataHandler, new List<int> { 3, 9999, 0 }, 0);

            Assert.Equal(new[] { 3, 0 }, Area(logCtrl, 0));
            Assert.Equal(new[] { 2 }, Area(logCtrl, 1));
        }
    }

    [Fact]
    public void GraphSetupsSavedOnExitComeBackOnTheChannelsAtTheNextStart()
    {
        SavedGraphSetupHandler before = main.Main.SavedGraphSetups;
        ECURealtimeDataHandler realtime = LoadHandler();
        try
        {
            // The channel setup dialog's OK puts each channel's settings; a later OK replaces them.
            SavedGraphSetupHandler setups = new SavedGraphSetupHandler();
            setups.PutSetup(new SavedGraphSettings(1, 1, Color.Blue, 0, 100, 0, 100, true, -1));
            setups.PutSetup(new SavedGraphSettings(0, 0, Color.Transparent, 0, 100, 0, 100, true, -1));
            setups.PutSetup(new SavedGraphSettings(1, 1, Color.FromArgb(128, 10, 20, 30), 50, 100, -40, 120, false, -1));
            // main.Main stores them on exit and reads them back at the next start.
            main.Main.SavedGraphSetups = SavedGraphSetupHandler.Deserialize(SavedGraphSetupHandler.SerializeBase64(setups));
            Assert.Equal(2, main.Main.SavedGraphSetups.SetupList.Count);

            using (FenleLinLogPlotControl logCtrl = LiveLog(realtime))
            {
                // Channel 275 has no stored setup: its default is a narrow band of the area.
                FenleLinLogPlotControl.SetChannelListForPlotAreaNr(logCtrl.PlotChannels, logCtrl.LogDataHandler, new List<int> { 0, 1, 275 }, 0);
                SavedGraphSettings coolant = logCtrl.PlotChannels[1].GraphSettings;
                Assert.Equal(new object[] { 0, false, -40.0, 120.0, 50.0, 100.0 },
                    new object[] { coolant.PlotArea, coolant.AutoRange, coolant.ZeroValue, coolant.FullScale, coolant.MinSizeProcent, coolant.MaxSizeProcent });
                Assert.Equal(Color.FromArgb(128, 10, 20, 30).ToArgb(), logCtrl.PlotChannels[1].LineColor.ToArgb());
                // No colour of its own: the palette's colour for its channel.
                Assert.Equal(Color.FromArgb(207, 0, 0).ToArgb(), logCtrl.PlotChannels[0].LineColor.ToArgb());
                Assert.Equal(new[] { 42.0, 47 }, new[] { logCtrl.PlotChannels[2].GraphSettings.MinSizeProcent, logCtrl.PlotChannels[2].GraphSettings.MaxSizeProcent });
            }

            // Saved text that does not read back starts with no setups.
            Assert.Empty(SavedGraphSetupHandler.Deserialize("not a setup").SetupList);
        }
        finally
        {
            main.Main.SavedGraphSetups = before;
        }
    }

    [Fact]
    public void ArrowKeysStepTheCursorAndUpDownZoomAroundIt()
    {
        ECURealtimeDataHandler realtime = LoadHandler();
        ECUFreezeFrameDataHandler freeze = new ECUFreezeFrameDataHandler();
        using (FenleLinLogPlotControl logCtrl = LiveLog(realtime, freeze))
        {
            for (int i = 0; i < 1000; i++)
                Frame(realtime, i);
            logCtrl.FollowLatestData = false;
            logCtrl.GraphLineHighlightValuePtr = 260;
            Func<Keys, bool> key = keyData =>
            {
                object[] args = { new Message(), keyData };
                return (bool)Call(logCtrl, "ProcessCmdKey", args);
            };

            // Right moves the cursor one sample; with Shift, 10 px worth (2 samples at 4 px each). The
            // view moves along with it.
            Assert.True(key(Keys.Right));
            Assert.True(key(Keys.Right | Keys.Shift));
            Assert.Equal(263, logCtrl.GraphLineHighlightValuePtr);
            Assert.Equal(3, (int)Field(logCtrl, "firstPt"));
            Assert.Equal(263, freeze.GetValue(0), 6);

            // Up zooms in to the next standard step, Down out to the one below; the view is put with
            // the cursor in its middle (25 samples in at 8 px, 100 at 2 px).
            key(Keys.Up);
            Assert.Equal(8, logCtrl.StepSize);
            Assert.Equal(263 - 25, (int)Field(logCtrl, "firstPt"));
            key(Keys.Down);
            key(Keys.Down);
            Assert.Equal(2, logCtrl.StepSize);
            Assert.Equal(263 - 100, (int)Field(logCtrl, "firstPt"));
            Assert.Equal(263, logCtrl.GraphLineHighlightValuePtr);
        }
    }

    [Fact]
    public void ClickPutsTheCursorOnTheSampleUnderTheMouseAndFreezesItsValues()
    {
        ECURealtimeDataHandler realtime = LoadHandler();
        ECUFreezeFrameDataHandler freeze = new ECUFreezeFrameDataHandler();
        using (FenleLinLogPlotControl logCtrl = LiveLog(realtime, freeze))
        {
            for (int i = 0; i < 1000; i++)
                Frame(realtime, i, coolantRaw: i % 500);
            // The live button pauses the log.
            logCtrl.FollowLatestData = false;
            logCtrl.LogDataHandler.SetPause(true);
            Action<int, int> click = (x, y) => Call(logCtrl, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, x, y, 0));

            // The plot starts 5 px in; 245 px is 60 samples of 4 px.
            click(245, 60);
            Assert.Equal(60, logCtrl.GraphLineHighlightValuePtr);
            Assert.Equal(10, (int)Field(logCtrl, "firstPt"));
            Assert.True(freeze.FreezeFrameValid);
            Assert.Equal(new[] { 60, 6.0 }, new[] { freeze.GetValue(0), freeze.GetValue(1) });

            // In the overview bar above the plots, a click jumps to that share of the log; the far right
            // is the last sample, shown at the right edge.
            click(205, 9);
            Assert.Equal(499, logCtrl.GraphLineHighlightValuePtr);
            click(406, 9);
            Assert.Equal(999, logCtrl.GraphLineHighlightValuePtr);
            Assert.Equal(899, (int)Field(logCtrl, "firstPt"));
            Assert.Equal(new[] { 999, 49.9 }, new[] { freeze.GetValue(0), freeze.GetValue(1) });
        }
    }

    [Fact]
    public void PlotAreaMenusActOnTheAreaRightClicked()
    {
        ECURealtimeDataHandler realtime = LoadHandler();
        using (FenleLinLogPlotControl logCtrl = LiveLog(realtime))
        {
            FenleLinLogPlotControl.SetChannelListForPlotAreaNr(logCtrl.PlotChannels, logCtrl.LogDataHandler, new List<int> { 0 }, 0);
            FenleLinLogPlotControl.SetChannelListForPlotAreaNr(logCtrl.PlotChannels, logCtrl.LogDataHandler, new List<int> { 1 }, 1);
            // A preset saved in an earlier session, as main.Main's start reads them back.
            logCtrl.ChannelSetupNames.Add("Exhaust");
            logCtrl.ChannelSetupCH.Add(new List<int> { 2, 3 });
            FieldInfo menuArea = typeof(FenleLinLogPlotControl).GetField("lastMenuPlotArea", BindingFlags.Instance | BindingFlags.NonPublic);
            Action<string, int> preset = (handler, area) =>
            {
                menuArea.SetValue(logCtrl, area);
                Call(logCtrl, handler, new ToolStripMenuItem { Tag = "Exhaust" }, EventArgs.Empty);
            };

            // Channel presets > Exhaust: "Set channels to area", "Add channels to area", "Add to new area".
            preset("ChannelSetupSetToArea", 0);
            preset("ChannelSetupAddToArea", 1);
            preset("ChannelSetupNewArea", 0);
            Assert.Equal(3, logCtrl.PlotAreaCount);
            Assert.Equal(new[] { new[] { 2, 3 }, new[] { 1, 2, 3 }, new[] { 2, 3 } }, Enumerable.Range(0, 3).Select(a => Area(logCtrl, a).ToArray()));

            // "Remove plot area" on area 0 drops its channels and moves the later areas up; the last
            // area left is not removed.
            menuArea.SetValue(logCtrl, 0);
            Call(logCtrl, "RemovePlotAreaMenuClick", null, EventArgs.Empty);
            Assert.Equal(2, logCtrl.PlotAreaCount);
            Assert.Equal(new[] { new[] { 1, 2, 3 }, new[] { 2, 3 } }, Enumerable.Range(0, 2).Select(a => Area(logCtrl, a).ToArray()));
            Call(logCtrl, "RemovePlotAreaMenuClick", null, EventArgs.Empty);
            Call(logCtrl, "RemovePlotAreaMenuClick", null, EventArgs.Empty);
            Assert.Equal(1, logCtrl.PlotAreaCount);
            Assert.Equal(new[] { 2, 3 }, Area(logCtrl, 0));

            preset("ChannelSetupRemovePreset", 0);
            Assert.Empty(logCtrl.ChannelSetupNames);
            Assert.Empty(logCtrl.ChannelSetupCH);
        }
    }

    [Fact]
    public void PowerManagementImportFillsTheTargetTableFromTheSelectedRows()
    {
        ECUSettingsHandler settings = SettingsTests.NewHandler();
        ECURealtimeDataHandler realtime = settings.RTDataHandler;
        ECUSetting targets = settings["TrqMgm Target Table data"];
        // A target table over channel 260 (the position), four cells.
        targets.DynamicTable.XAxis.AxisDataSource = 260;
        targets.DynamicTable.XAxis.AxisCellCount = 4;
        targets.DynamicTable.YAxis.AxisCellCount = 1;
        targets.DynamicTable.TablePages[0].SetTableDataAndSize(new double[4, 1]);
        double[] cells = { 0.4, 0.6, 1.0, 1.5 };
        for (int x = 0; x < 4; x++)
            targets.DynamicTable.XAxis[x] = cells[x];
        using (FenleLinLogPlotControl logCtrl = LiveLog(realtime))
        {
            logCtrl.settingsHandler = settings;
            // Frames with the position [260] 0.4 higher each, and the target the import reads [255] 10
            // higher each from 100.
            byte[] image = new byte[Math.Max(realtime.ECUMemAreaSizeGEN1, realtime.ECUMemAreaSizeGEN2)];
            for (int i = 0; i < 6; i++)
            {
                BitConverter.GetBytes((short)(400 * i)).CopyTo(image, realtime[260].GetOffset());
                BitConverter.GetBytes((short)(1000 + 100 * i)).CopyTo(image, realtime[255].GetOffset());
                realtime.LoadValuesFromDataBuffer(ref image, 0);
                realtime.SendUpdateEvent();
            }
            logCtrl.FollowLatestData = false;

            // Hover over sample 1, "Begin selection"; over sample 4, "End selection".
            SelectSamples(logCtrl, 1, 4);
            Call(logCtrl, "TrqMgmMenuClick", null, EventArgs.Empty);

            // Rows 1 to 3 (the end row is left out) give the pairs (0.4, 110), (0.8, 120), (1.2, 130);
            // each cell is interpolated from them and held at the last pair past it.
            Assert.Equal(new[] { 110, 115, 125, 130.0 }, Enumerable.Range(0, 4).Select(x => Math.Round(targets.DynamicTable.TablePages[0][x, 0], 3)));
        }
    }

    [Fact]
    public void AxisRangeRoundsOutwardAndSpansZeroEvenly()
    {
        ECURealtimeDataHandler realtime = LoadHandler();
        double min, max;
        // Grid lines of a channel read 0 to 7500: 0 to 8000 in 4 steps of 2000.
        int lines = 5;
        FenleLinLogPlotControl.GetMinMaxRangeFromValues(0, 7500, out min, out max, ref lines, realtime[0]);
        Assert.Equal(new[] { 0, 8000, 4.0 }, new[] { min, max, lines }.Select(v => Math.Round(v, 6)));
        // One read -30 to 10 gets a range even about zero, -40 to 40 in steps of 20.
        lines = 5;
        FenleLinLogPlotControl.GetMinMaxRangeFromValues(-30, 10, out min, out max, ref lines, realtime[1]);
        Assert.Equal(new[] { -40, 40, 4.0 }, new[] { min, max, lines }.Select(v => Math.Round(v, 6)));
    }
}
