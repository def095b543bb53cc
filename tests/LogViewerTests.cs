using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using FenleLin.Dialogs;
using FenleLin.ECUCom;
using FenleLin.Helpers;
using Xunit;

public class LogViewerTests
{
    // A compressed log, the save dialog's first choice.
    [Fact]
    public void LogWrittenWhileLoggingOpensInTheLogViewer()
    {
        ECURealtimeDataHandler handler = RealtimeTests.LoadHandler("");
        string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".FenleLin-Zip-log");
        try
        {
            LogFileWriter writer = new LogFileWriter();
            // A compressed log carries the tune it was taken with.
            Assert.True(writer.CreateAndOpenLog(path, new List<int> { 0, 1 }, handler, SettingsTests.NewHandler(), 0.05));
            // RPM 3000 and coolant -12.5, then RPM 3500 and coolant 90.
            byte[] first = { 0xB8, 0x0B, 0x83, 0xFF };
            handler.LoadValuesFromDataBuffer(ref first, 1.0);
            writer.LogCurrent(handler);
            byte[] second = { 0xAC, 0x0D, 0x84, 0x03 };
            handler.LoadValuesFromDataBuffer(ref second, 2.0);
            writer.LogCurrent(handler);
            writer.StopLog();

            FilePlotLogHandler log = new FilePlotLogHandler(handler, path);
            Assert.True(log.LoadFile(false));
            Assert.Equal(2, log.DataLength);
            Assert.Equal("RPM", log.GetChName(0));
            Assert.Equal(3000, log.GetDataValue(0, 0), 6);
            Assert.Equal(-12.5, log.GetDataValue(1, 0), 6);
            Assert.Equal(3500, log.GetDataValue(0, 1), 6);
            Assert.Equal(90, log.GetDataValue(1, 1), 6);
        }
        finally
        {
            File.Delete(path);
        }
    }

    // A plain log keeps the viewer's settings in lines after its rows; the background loader (a log
    // opened for comparison) reads them back as settings, not as rows of zeros.
    [Fact]
    public async System.Threading.Tasks.Task SettingsSavedAfterAPlainLogsRowsAreReadBackByTheBackgroundLoader()
    {
        ECURealtimeDataHandler handler = RealtimeTests.LoadHandler("");
        string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".log");
        File.WriteAllText(path, "RPM[0]\tCoolant temp[1]\n3000\t85\n3500\t90\n");
        try
        {
            FilePlotLogHandler log = new FilePlotLogHandler(handler, path);
            log.RefTimeDataItem = 0;
            log.LoggingRate = 0.1;
            log.AddCompareDataToLog();

            FilePlotLogHandler compared = new FilePlotLogHandler(handler, path);
            Assert.True(await compared.LoadFileAsync(false, System.Threading.CancellationToken.None));
            Assert.Equal(2, compared.DataLength);
            Assert.Equal(0, compared.RefTimeDataItem);
            Assert.Equal(0.1, compared.LoggingRate);
        }
        finally
        {
            File.Delete(path);
        }
    }

    // A compressed log the program writes, opened with main.Main's "open log" button while no ECU is
    // connected: the tune it carries is extracted and opened in the window, with no message.
    [Fact]
    public void CompressedLogOpensInTheLogWindowWithItsEmbeddedTune()
    {
        using (main.Main window = StartTests.OpenMainWindow())
        {
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".FenleLin-Zip-log");
            List<string> messages = new List<string>();
            main.Main.ActiveSaveFileValid = false;
            try
            {
                LogFileWriter writer = new LogFileWriter();
                Assert.True(writer.CreateAndOpenLog(path, new List<int> { 0, 1 }, window.realtimeDataHandler, window.settingsHandler, 0.05));
                writer.LogCurrent(window.realtimeDataHandler);
                writer.LogCurrent(window.realtimeDataHandler);
                writer.StopLog();

                using (LogViewDlg log = OfflineToolsTests.OpenLog(window, path, messages))
                {
                    Assert.Equal(2, TableChartTests.Field<FenleLin.Controls.FenleLinLogPlotControl>(log, "fenleLinLogPlotControl1").LogDataHandler.DataLength);
                    log.Close();
                }
                Assert.Empty(messages);
                Assert.True(main.Main.ActiveSaveFileValid);
                Assert.StartsWith("Embedded Tune ", Path.GetFileName(main.Main.ActiveSaveFile));
            }
            finally
            {
                File.Delete(path);
                if (main.Main.ActiveSaveFileValid)
                    File.Delete(main.Main.ActiveSaveFile);
                main.Main.ActiveSaveFileValid = false;
            }
        }
    }

    // A tune file opened as a log by mistake is refused, and closing the viewer leaves it as it was
    // (Mono's close validates every box, which marked the notes changed and appended them to the file).
    [Fact]
    public void RefusedTuneFileIsLeftUnchangedByTheLogViewer()
    {
        using (main.Main window = StartTests.OpenMainWindow())
        {
            string tune = window.settingsHandler.SaveSettingsToFile(Path.Combine(Path.GetTempPath(), "LogViewerTests-" + Guid.NewGuid().ToString("N")), false);
            List<string> messages = new List<string>();
            try
            {
                byte[] before = File.ReadAllBytes(tune);
                Assert.Null(OfflineToolsTests.OpenLog(window, tune, messages));
                Assert.StartsWith("Failed to load logfile!", Assert.Single(messages));
                Assert.Equal(before, File.ReadAllBytes(tune));
            }
            finally
            {
                File.Delete(tune);
            }
        }
    }

    // A recorded log compared with another, a second earlier: the comparison curves go into the
    // plot's layer bitmaps, and a later repaint (no new render, no resize) draws the same picture,
    // not the curves again over the plot.
    [Fact]
    public void ComparisonCurvesAreNotDrawnAgainOnARepaintOfARecordedLog()
    {
        ECURealtimeDataHandler handler = RealtimeTests.LoadHandler("");
        string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".log");
        File.WriteAllText(path, "RPM[0]\tCoolant temp[1]\n" + string.Concat(Enumerable.Range(0, 400).Select(i => (i * 37 % 6000) + "\t85\n")));
        try
        {
            FilePlotLogHandler log = new FilePlotLogHandler(handler, path);
            Assert.True(log.LoadFile(false));
            using (DataChartControl chart = new DataChartControl { Size = new Size(400, 300) })
            {
                chart.ActiveLog = log;
                chart.SetFitToWindow(false);
                chart.SetPixelsPerSecond(20);
                DataChartControl.ReassignSeries(chart.PageSetup, log, new List<int> { 0 }, 0);
                typeof(DataChartControl).GetField("CompareLog", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(chart, log);
                typeof(DataChartControl).GetField("CompareOffset", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(chart, -1m);
                typeof(DataChartControl).GetMethod("LayoutPlotAreas", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(chart, null);
                Func<Bitmap> paint = () =>
                {
                    Bitmap bmp = new Bitmap(chart.Width, chart.Height);
                    chart.DrawToBitmap(bmp, new Rectangle(Point.Empty, chart.Size));
                    return bmp;
                };
                using (Bitmap first = paint())
                using (Bitmap second = paint())
                {
                    Func<Bitmap, int, Color> pixel = (bmp, n) => bmp.GetPixel(n % bmp.Width, n / bmp.Width);
                    Assert.Empty(Enumerable.Range(0, first.Width * first.Height).Where(n => pixel(first, n) != pixel(second, n)));
                }
            }
        }
        finally
        {
            File.Delete(path);
        }
    }
}
