using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Windows.Forms;
using CaltaVex;
using FenleLin.Controls;
using FenleLin.ECUCom;
using Xunit;

// The realtime displays and the diagnostics pages' decoding of the ECU's replies, fed the data
// main.Main hands them (no ECU link can be made under Mono).
public class RealtimeViewTests
{
    private const BindingFlags Hidden = BindingFlags.Instance | BindingFlags.NonPublic;

    // Groups "Engine" (1, from RealtimeTests), "Debug" (developer data) and "Air".
    private static ECURealtimeDataHandler LoadHandler()
    {
        return RealtimeTests.LoadHandler(
            "<Group id=\"2\" name=\"Debug\" devData=\"true\"/><Group id=\"3\" name=\"Air\"/>" +
            "<Item name=\"Intake air temp\" index=\"2\" offset=\"4\" type=\"s16\" scale=\"0.1\" unit=\"C\" group=\"3\"/>" +
            "<Item name=\"Boost\" index=\"3\" offset=\"6\" type=\"u16\" scale=\"1\" unit=\"kPa\" group=\"3\"/>" +
            "<Item name=\"Task load\" index=\"4\" offset=\"8\" type=\"u16\" scale=\"1\" unit=\"\" group=\"2\"/>");
    }

    // RPM 3000, coolant -12.5, intake air 25.0, boost 150.
    private static void Frame(ECURealtimeDataHandler handler)
    {
        byte[] image = { 0xB8, 0x0B, 0x83, 0xFF, 0xFA, 0x00, 0x96, 0x00, 0x00, 0x00 };
        handler.LoadValuesFromDataBuffer(ref image, 1.0);
        handler.SendUpdateEvent();
    }

    private static object Call(object target, string method, params object[] args)
    {
        return target.GetType().GetMethod(method, Hidden).Invoke(target, args);
    }

    private static void Mouse(Control control, string handler, MouseButtons button, int x, int y)
    {
        Call(control, handler, new MouseEventArgs(button, 1, x, y, 0));
    }

    private static Bitmap Paint(Control control)
    {
        Bitmap bmp = new Bitmap(control.Width, control.Height);
        control.DrawToBitmap(bmp, new Rectangle(Point.Empty, control.Size));
        return bmp;
    }

    // The data view's lines as last painted: name and value.
    internal static List<string> Lines(FenleLinDataViewControl view)
    {
        Paint(view).Dispose();
        IList items = (IList)typeof(FenleLinDataViewControl).GetField("itemsToDraw", Hidden).GetValue(view);
        return items.Cast<object>().Select(i =>
        {
            string text = (string)i.GetType().GetField("Text").GetValue(i);
            string value = (string)i.GetType().GetField("Value").GetValue(i);
            return value == "" ? text : text + "=" + value;
        }).ToList();
    }

    private static void ClickGroupHeader(FenleLinDataViewControl view, int group)
    {
        List<Rectangle> rects = (List<Rectangle>)typeof(FenleLinDataViewControl).GetField("hitTestRectList", Hidden).GetValue(view);
        List<int> groups = (List<int>)typeof(FenleLinDataViewControl).GetField("hitTestIndexList", Hidden).GetValue(view);
        Rectangle header = rects[groups.IndexOf(group)];
        Mouse(view, "OnMouseClick", MouseButtons.Left, header.X + header.Width / 2, header.Y + header.Height / 2);
    }

    [Fact]
    public void DataViewListsGroupsByNameCollapsedUntilClickedAndValuesOnlyWhileConnected()
    {
        ECURealtimeDataHandler realtime = LoadHandler();
        // As main.Main's Real Time tab holds it.
        FenleLinDataViewControl view = new FenleLinDataViewControl { Size = new Size(1000, 400) };
        view.RtDataHandler = realtime;
        view.ConnectRtEvent();
        Frame(realtime);

        // Developer-data groups are left out; the others are sorted by name and start collapsed.
        Assert.Equal(new[] { "+ Air", "+ Engine" }, Lines(view));

        ClickGroupHeader(view, 1);
        Assert.Equal(new List<int> { 1 }, view.expandedGroups);
        Assert.Equal(new[] { "+ Air", "- Engine", "Coolant temp=---", "RPM=---" }, Lines(view));

        realtime.SendConnectedEvent();
        Assert.Equal(new[] { "+ Air", "- Engine", "Coolant temp=-12.5 C", "RPM=3000 rpm" }, Lines(view));
        realtime.SendDisconnectedEvent();
        Assert.Equal(new[] { "+ Air", "- Engine", "Coolant temp=---", "RPM=---" }, Lines(view));

        ClickGroupHeader(view, 1);
        Assert.Empty(view.expandedGroups);
        Assert.Equal(new[] { "+ Air", "+ Engine" }, Lines(view));
    }

    [Fact]
    public void DataViewSearchListsMatchingChannelsOfCollapsedGroupsFirst()
    {
        ECURealtimeDataHandler realtime = LoadHandler();
        FenleLinDataViewControl view = new FenleLinDataViewControl { Size = new Size(1000, 400) };
        view.RtDataHandler = realtime;
        view.ConnectRtEvent();
        realtime.SendConnectedEvent();
        Frame(realtime);

        // Any case matches; group names are not searched; hits come last group first.
        view.Controls.OfType<TextBox>().Single().Text = "TEMP";
        Assert.Equal(new[] { "Search Results", "Coolant temp=-12.5 C", "Intake air temp=25.0 C", "+ Air", "+ Engine" }, Lines(view));

        view.Controls.OfType<TextBox>().Single().Text = "";
        Assert.Equal(new[] { "+ Air", "+ Engine" }, Lines(view));
    }

    [Fact]
    public void ValueBoxIsDraggedOnlyPastItsNeighboursMiddleAndTheLastBoxStays()
    {
        ECURealtimeDataHandler realtime = LoadHandler();
        FenleLinRTDataControl boxes = new FenleLinRTDataControl { Size = new Size(400, 60) };
        boxes.RtDataHandler = realtime;
        boxes.ItemsIndexList = new List<int> { 0, 1, 2, 3 };
        // Four boxes 100 px apart, each 90 px wide from x = 5 + 100 i.
        Mouse(boxes, "OnMouseDown", MouseButtons.Left, 20, 30);
        Mouse(boxes, "OnMouseMove", MouseButtons.Left, 120, 30);
        Assert.Equal(new[] { 0, 1, 2, 3 }, boxes.ItemsIndexList);
        Mouse(boxes, "OnMouseMove", MouseButtons.Left, 160, 30);
        Assert.Equal(new[] { 1, 0, 2, 3 }, boxes.ItemsIndexList);
        Mouse(boxes, "OnMouseMove", MouseButtons.Left, 260, 30);
        Assert.Equal(new[] { 1, 2, 0, 3 }, boxes.ItemsIndexList);
        // Back left: only past the middle of the box on the left.
        Mouse(boxes, "OnMouseMove", MouseButtons.Left, 180, 30);
        Assert.Equal(new[] { 1, 2, 0, 3 }, boxes.ItemsIndexList);
        Mouse(boxes, "OnMouseMove", MouseButtons.Left, 120, 30);
        Assert.Equal(new[] { 1, 0, 2, 3 }, boxes.ItemsIndexList);
        Mouse(boxes, "OnMouseUp", MouseButtons.Left, 120, 30);
        Mouse(boxes, "OnMouseMove", MouseButtons.Left, 360, 30);
        Assert.Equal(new[] { 1, 0, 2, 3 }, boxes.ItemsIndexList);

        // "Remove item" on the right-clicked box, down to one box, which stays.
        using (Form window = new Form())
        {
            window.Controls.Add(boxes);
            window.Show();
            Mouse(boxes, "OnMouseClick", MouseButtons.Right, 150, 30);
            Call(boxes, "RemoveItemMenuClick", null, EventArgs.Empty);
            Assert.Equal(new[] { 1, 2, 3 }, boxes.ItemsIndexList);
            foreach (int[] left in new[] { new[] { 1, 2 }, new[] { 1 }, new[] { 1 } })
            {
                Mouse(boxes, "OnMouseClick", MouseButtons.Right, boxes.Width - boxes.Width / boxes.ItemsIndexList.Count / 2, 30);
                Call(boxes, "RemoveItemMenuClick", null, EventArgs.Empty);
                Assert.Equal(left, boxes.ItemsIndexList);
            }
        }
    }

    // One trigger logger reply as the ECU sends it: 32-bit words, time in bits 0-23, flags above.
    private static List<uint> TriggerReply(params uint[] words)
    {
        byte[] reply = words.SelectMany(BitConverter.GetBytes).ToArray();
        // As main.Main's TriggerLoggerDataEvent handler converts it for the chart.
        return TelveFen.ECUStatic.byteArrayToUInt32Array(reply).ToList();
    }

    [Fact]
    public void TriggerBarsAreColouredBySyncAndDiscontinuitiesOrOverlongTimesAreGaps()
    {
        const uint InSync = 0x02u << 24, Discontinuous = 0x80u << 24;
        FenleLinTriggerLogCtrl chart = new FenleLinTriggerLogCtrl { Size = new Size(900, 400) };
        // Oldest first; the newest is drawn at the right.
        chart.AddNewData(TriggerReply(InSync | 500, 500, Discontinuous | InSync | 500, 2000000, InSync | 1500));

        using (Bitmap bmp = Paint(chart))
        {
            // Graph 50..890 x 10..370, bars 8.4 px apart with their centres from x = 884 leftwards.
            Color newest = bmp.GetPixel(884, 360), overlong = bmp.GetPixel(876, 200), discontinuous = bmp.GetPixel(868, 200);
            Color notInSync = bmp.GetPixel(859, 365), oldest = bmp.GetPixel(851, 365);
            Assert.Equal(Color.Green.ToArgb(), newest.ToArgb());
            Assert.Equal(Color.Orange.ToArgb(), notInSync.ToArgb());
            Assert.Equal(Color.Green.ToArgb(), oldest.ToArgb());
            Assert.Equal(Color.FromArgb(25, 25, 25).ToArgb(), overlong.ToArgb());
            Assert.Equal(Color.FromArgb(25, 25, 25).ToArgb(), discontinuous.ToArgb());
            // The scale ignores the overlong time: 1500 of 2000 fills three quarters of the height.
            Assert.Equal(Color.Green.ToArgb(), bmp.GetPixel(884, 103).ToArgb());
            Assert.Equal(Color.Black.ToArgb(), bmp.GetPixel(884, 97).ToArgb());
        }
    }

    [Fact]
    public void TriggerLogWithFewerTimesThanBarsLabelsOnlyItsOwnBars()
    {
        const uint InSync = 0x02u << 24;
        FenleLinTriggerLogCtrl chart = new FenleLinTriggerLogCtrl { Size = new Size(900, 400) };
        chart.AddNewData(TriggerReply(InSync | 500, InSync | 500, InSync | 500, InSync | 500, InSync | 500));
        Paint(chart).Dispose();
        // A left click on the oldest of the five bars (the fifth from the right) makes it the reference.
        Mouse(chart, "OnMouseDown", MouseButtons.Left, 850, 200);

        using (Bitmap bmp = Paint(chart))
        {
            // The index labels stand below the graph (which ends at y = 370): "0" under the reference bar,
            // nothing under the empty slots to its left.
            Func<int, int, bool> labelled = (left, right) => Enumerable.Range(left, right - left)
                .Any(x => Enumerable.Range(372, 26).Any(y => bmp.GetPixel(x, y).GetBrightness() > 0.5f));
            Assert.True(labelled(842, 858));
            Assert.False(labelled(60, 838));
        }
    }

    [Fact]
    public void TriggerLogScrollsOnlyPastOnePageAndNewDataShowsTheNewest()
    {
        FenleLinTriggerLogCtrl chart = new FenleLinTriggerLogCtrl { Size = new Size(900, 400) };
        Func<uint> newestShown = () => (uint)Call(chart, "GetSampleTime", 0);
        chart.AddNewData(TriggerReply(Enumerable.Range(1, 60).Select(i => (uint)i).ToArray()));
        // One page (100 bars) or less does not scroll.
        chart.SetScrollPosition(0);
        Assert.Equal(60u, newestShown());

        chart.AddNewData(TriggerReply(Enumerable.Range(61, 90).Select(i => (uint)i).ToArray()));
        Assert.Equal(150u, newestShown());
        // The track bar's 0..1000 as main.Main passes it: the first full page to the end.
        chart.SetScrollPosition(0 / 1000.0);
        Assert.Equal(100u, newestShown());
        chart.SetScrollPosition(500 / 1000.0);
        Assert.Equal(125u, newestShown());
        chart.SetScrollPosition(1000 / 1000.0);
        Assert.Equal(150u, newestShown());

        chart.SetScrollPosition(0);
        chart.AddNewData(TriggerReply(151));
        Assert.Equal(151u, newestShown());
        chart.ClearData();
        Assert.Equal(0u, newestShown());
    }

    [Fact]
    public void OscilloscopePointsAreReadAtTheirGenerationsStrideFromACopyOfTheReply()
    {
        ECUSettingsHandler settings = SettingsTests.NewHandler();
        // Levels per point: trigger (bit 0), home (bit 1); the reply ends with degrees per point.
        uint[] levels = { 1, 2, 3, 0 };
        foreach (ECUSettingsHandler.ECUTypes type in new[] { ECUSettingsHandler.ECUTypes.RACE, ECUSettingsHandler.ECUTypes.GEN2_RACE })
        {
            settings.ECUType = type;
            int stride = settings.isGEN2 ? 16 : 4;
            byte[] reply = Enumerable.Repeat((byte)0xFF, stride * levels.Length + 2).ToArray();
            for (int p = 0; p < levels.Length; p++)
                BitConverter.GetBytes(levels[p]).CopyTo(reply, p * stride);

            FenleLinTriggerOscilloscopeCtrl.TriggerOscResultPage page = new FenleLinTriggerOscilloscopeCtrl.TriggerOscResultPage(
                reply, 3000, false, 200, levels.Length, false, settings, settings.RTDataHandler, null);
            // The worker reuses its receive buffer for the next capture.
            Array.Clear(reply, 0, reply.Length);

            Assert.Equal(new[] { true, false, true, false }, Enumerable.Range(0, 4).Select(p => page.GetLevel(p, 0)));
            Assert.Equal(new[] { false, true, true, false }, Enumerable.Range(0, 4).Select(p => page.GetLevel(p, 1)));
        }
    }

    [Fact]
    public void CanAnalyzerRecordsDecodeToTheirRowCells()
    {
        // 17-byte records: length and flag bits, ID, timestamp in microseconds, eight data bytes.
        byte[] reply = new byte[34];
        reply[0] = 0x10 | 3;                             // bus 2, 3 data bytes
        BitConverter.GetBytes(0x1A0u).CopyTo(reply, 1);
        BitConverter.GetBytes(1250000u).CopyTo(reply, 5);
        new byte[] { 0x0A, 0xFF, 0x01, 0x77, 0x77, 0x77, 0x77, 0x77 }.CopyTo(reply, 9);
        reply[17] = 0x40 | 0x20 | 0x10 | 15;             // BSD and bus 2, outgoing, length field past 8
        BitConverter.GetBytes(0x18FEF100u).CopyTo(reply, 18);
        BitConverter.GetBytes(2500042u).CopyTo(reply, 22);
        new byte[] { 1, 2, 3, 4, 5, 6, 7, 8 }.CopyTo(reply, 26);

        // As main.Main's CAN analyzer page decodes each record of the reply.
        MethodInfo decode = typeof(main.Main).GetMethod("CANAnalyzerPackageFromBytes", BindingFlags.Static | BindingFlags.NonPublic);
        Func<int, string[]> row = offset =>
        {
            object package = decode.Invoke(null, new object[] { reply, offset });
            MethodInfo cell = package.GetType().GetMethod("GetStringForCell");
            return Enumerable.Range(0, 15).Where(c => c != 3 && c != 14).Select(c => (string)cell.Invoke(package, new object[] { c })).ToArray();
        };

        Assert.Equal(new[] { "CAN 2", "In", "0x1A0", "1.2500", "3", "0A", "FF", "01", "", "", "", "", "" }, row(0));
        Assert.Equal(new[] { "BSD 1", "Out", "0x18FEF100", "2.5000", "8", "01", "02", "03", "04", "05", "06", "07", "08" }, row(17));
    }

    // main.Main cannot be made under Mono; the page reads its settings handler and page list.
    private static main.Main MainWindowShell(ECUSettingsHandler handler)
    {
        main.Main shell = ControlsRulesTests.MainWindowShell(handler);
        typeof(main.Main).GetField("settingsPanelList", Hidden).SetValue(shell, new List<SettingsPanelPage>());
        return shell;
    }

    private static IEnumerable<Control> AllControls(Control parent)
    {
        foreach (Control child in parent.Controls)
        {
            yield return child;
            foreach (Control inner in AllControls(child))
                yield return inner;
        }
    }

    [Fact]
    public void InjectorResistanceReplyIsShownForThisUnitsInjectors()
    {
        new FenleLin.Helpers.HelpHandler();
        ECUSettingsHandler handler = SettingsTests.NewHandler();
        handler.ECUType = ECUSettingsHandler.ECUTypes.SPORT;
        main.Main shell = MainWindowShell(handler);
        typeof(main.Main).GetMethod("AddSettingsPage_INJResistanceTest", Hidden).Invoke(shell, new object[] { new TreeNode("Diagnostics") });
        SettingsPanelPage page = ((List<SettingsPanelPage>)typeof(main.Main).GetField("settingsPanelList", Hidden).GetValue(shell)).Single();
        SourceGrid.Grid grid = AllControls(page).OfType<SourceGrid.Grid>().Single();
        // The reply as main.Main's ECU poll stores it, then its event.
        Action<ushort[]> reply = hundredthsOfOhm =>
        {
            typeof(main.Main).GetField("injectorResitanceTestResultData", Hidden).SetValue(shell, hundredthsOfOhm.SelectMany(BitConverter.GetBytes).ToArray());
            ((EventHandler)typeof(main.Main).GetField("InjResistanceTestDataEvent", Hidden).GetValue(shell))(shell, EventArgs.Empty);
        };
        Func<string[]> results = () => Enumerable.Range(1, grid.RowsCount - 1).Select(r => grid[r, 0].Value + " " + grid[r, 1].Value).ToArray();

        // Six injectors on this unit: the reply's further values are not shown.
        handler.SendVersionUpdatedEvent();
        reply(new ushort[] { 0, 1234, 4001, 4000, 200, 199, 555, 666 });
        Assert.Equal(new[] { "INJ 1 < 2 ohm", "INJ 2 12.3 ohm", "INJ 3 No connection", "INJ 4 40 ohm", "INJ 5 2 ohm", "INJ 6 2 ohm" }, results());

        // Sixteen on a PRO unit, rebuilt empty; a short reply fills only its own outputs.
        handler.ECUType = ECUSettingsHandler.ECUTypes.PRO;
        handler.SendVersionUpdatedEvent();
        reply(new ushort[] { 1050, 0 });
        Assert.Equal(16, results().Length);
        Assert.Equal(new[] { "INJ 1 10.5 ohm", "INJ 2 < 2 ohm", "INJ 3 " }, results().Take(3));
        Assert.Equal("INJ 16 ", results().Last());
    }

    // The realtime tile strip of a log page repaints on every realtime update; each repaint lets go
    // of the brush the one before it made.
    [Fact]
    public void TileStripReleasesTheBrushOfTheRepaintBefore()
    {
        ECURealtimeDataHandler realtime = LoadHandler();
        FenleLin.Dialogs.LogPageGraphSetup setup = new FenleLin.Dialogs.LogPageGraphSetup();
        setup.RTValues.Add(new FenleLin.Controls.LogPlotControl.RTValueDisplay(0));
        using (LogPlotGraph strip = new LogPlotGraph(setup) { Size = new Size(400, 80) })
        using (Bitmap target = new Bitmap(1, 1))
        using (Graphics g = Graphics.FromImage(target))
        {
            strip.SetRealtimeData(realtime);
            Paint(strip).Dispose();
            Brush before = (Brush)typeof(LogPlotGraph).GetField("backgroundBrush", Hidden).GetValue(strip);
            Frame(realtime);
            Paint(strip).Dispose();
            Assert.Throws<ArgumentException>(() => g.FillRectangle(before, 0, 0, 1, 1));
        }
    }

    // "Delete" on the right-clicked last tile; the filter menu then acts on the first tile.
    [Fact]
    public void TileStripFilterMenuAfterTheLastTileIsDeletedActsOnTheFirstTile()
    {
        ECURealtimeDataHandler realtime = LoadHandler();
        FenleLin.Dialogs.LogPageGraphSetup setup = new FenleLin.Dialogs.LogPageGraphSetup();
        foreach (int channel in new[] { 0, 1, 2 })
            setup.RTValues.Add(new FenleLin.Controls.LogPlotControl.RTValueDisplay(channel));
        using (Form window = new Form())
        {
            LogPlotGraph strip = new LogPlotGraph(setup) { Size = new Size(300, 80) };
            strip.SetRealtimeData(realtime);
            window.Controls.Add(strip);
            window.Show();
            Mouse(strip, "OnMouseClick", MouseButtons.Right, 250, 40);
            Call(strip, "DeleteItemOnClick", null, EventArgs.Empty);
            Assert.Equal(new[] { 0, 1 }, strip.Displays().Select(d => d.Channel));

            ToolStripMenuItem filter = new ToolStripMenuItem();
            strip.BuildFilterMenu(ref filter);
            Assert.Equal(new[] { true, false, false, false }, filter.DropDownItems.Cast<ToolStripMenuItem>().Select(i => i.Checked));
            filter.DropDownItems[2].PerformClick();
            Assert.Equal(12, strip.Displays()[0].Filter);
            Assert.Equal(12, realtime[0].GetSampleCount());
        }
    }
}
