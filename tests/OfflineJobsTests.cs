using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using FenleLin.Controls;
using FenleLin.Dialogs;
using FenleLin.ECUCom;
using FenleLin.Helpers;
using FenleLin.Misc;
using Xunit;

// The jobs that run without the ECU: tune files, comparing, undo, logs and the calibration
// dialogs, through the classes main.Main joins them with.
public class OfflineJobsTests
{
    private static string TempName()
    {
        return Path.Combine(Path.GetTempPath(), "OfflineJobsTests-" + Guid.NewGuid().ToString("N"));
    }

    [Fact]
    public void PredefinedFuelFileLoadsIntoTheSecondFuelSettings()
    {
        ECUSettingsHandler predef = SettingsTests.NewHandler();
        predef["Fuel Injflow"].ValueIntNoScaleNativeUnit = 620;
        predef["Fuel Injdrv Holdcurrent"].ValueIntNoScaleNativeUnit = 1500;
        string file = predef.SaveSettingsToFile(TempName(), false);
        try
        {
            ECUSettingsHandler open = SettingsTests.NewHandler();
            open["Fuel Injflow"].ValueIntNoScaleNativeUnit = 400;
            // As the staged-injection page loads a predefined injector.
            Assert.True(open.LoadPartialSettingsFromFile(file, "Fuel ", "SecFuel "));

            Assert.Equal(620, open["SecFuel Injflow"].ValueIntNoScaleNativeUnit);
            Assert.Equal(1500, open["SecFuel Injdrv Holdcurrent"].ValueIntNoScaleNativeUnit);
            Assert.Equal(400, open["Fuel Injflow"].ValueIntNoScaleNativeUnit);
        }
        finally
        {
            File.Delete(file);
        }
    }

    [Fact]
    public void FileOfAnotherKindOrNoNameIsNotLoaded()
    {
        ECUSettingsHandler handler = SettingsTests.NewHandler();
        handler["Fuel Injflow"].ValueIntNoScaleNativeUnit = 400;

        Assert.False(handler.LoadSettingsFromFile(ECUSettingsHandler.GetDefinitionsFilePath(), false));
        Assert.False(handler.LoadSettingsFromFile("", false));
        Assert.Equal(400, handler["Fuel Injflow"].ValueIntNoScaleNativeUnit);
    }

    [Fact]
    public void CompressedLogCarriesTheTuneItWasTakenWith()
    {
        ECUSettingsHandler tune = SettingsTests.NewHandler();
        tune["StarterCtrl MaxRPM"].ValueIntNoScaleNativeUnit = 4500;
        string path = TempName() + ".FenleLin-Zip-log";
        try
        {
            LogFileWriter writer = new LogFileWriter();
            Assert.True(writer.CreateAndOpenLog(path, new List<int> { 0 }, tune.RTDataHandler, tune, 0.05));
            writer.LogCurrent(tune.RTDataHandler);
            writer.StopLog();

            // System.IO.Compression is not referenced by the tests: its ZipFile is reached by name.
            string unpacked = TempName();
            Type.GetType("System.IO.Compression.ZipFile, System.IO.Compression.FileSystem, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089", true)
                .GetMethod("ExtractToDirectory", new[] { typeof(string), typeof(string) }).Invoke(null, new object[] { path, unpacked });
            string[] entries = Directory.GetFiles(unpacked);
            ECUSettingsHandler loaded = SettingsTests.NewHandler();
            bool tuneLoaded = loaded.LoadSettingsFromFile(entries.Single(e => e.EndsWith(ECUSettingsHandler.TuneFileExtension)), false);
            Directory.Delete(unpacked, true);
            Assert.Contains(entries, e => e.EndsWith(".FenleLin-Log"));
            Assert.True(tuneLoaded);
            Assert.Equal(4500, loaded["StarterCtrl MaxRPM"].ValueIntNoScaleNativeUnit);
        }
        finally
        {
            File.Delete(path);
        }
    }

    [Fact]
    public void WriterReusedAfterACompressedLogWritesAPlainLog()
    {
        // main.Main keeps one LogFileWriter for every log it starts.
        ECUSettingsHandler tune = SettingsTests.NewHandler();
        LogFileWriter writer = new LogFileWriter();
        string zipped = TempName() + ".FenleLin-Zip-log";
        string plain = TempName() + ".FenleLin-log";
        try
        {
            Assert.True(writer.CreateAndOpenLog(zipped, new List<int> { 0 }, tune.RTDataHandler, tune, 0.05));
            writer.StopLog();
            Assert.True(writer.CreateAndOpenLog(plain, new List<int> { 0, 1 }, tune.RTDataHandler, tune, 0.05));
            writer.LogCurrent(tune.RTDataHandler);
            writer.StopLog();

            string[] lines = File.ReadAllLines(plain);
            Assert.Equal(2, lines.Length);
            Assert.Equal(tune.RTDataHandler[0].Name + " [0]\t" + tune.RTDataHandler[1].Name + " [1]\t", lines[0]);
        }
        finally
        {
            File.Delete(zipped);
            File.Delete(plain);
        }
    }

    [Fact]
    public void TriggerLogChartSavedAsImageShowsItsBars()
    {
        // The trigger logger page saves the chart through DrawToBitmap to a PNG file.
        FenleLinTriggerLogCtrl chart = new FenleLinTriggerLogCtrl();
        chart.Size = new Size(900, 400);
        string empty = TempName() + ".png";
        string filled = TempName() + ".png";
        try
        {
            SaveChart(chart, empty);
            chart.AddNewData(Enumerable.Range(1, 50).Select(i => (uint)(1000 + 20 * i)).ToList());
            SaveChart(chart, filled);
            Assert.NotEqual(File.ReadAllBytes(empty), File.ReadAllBytes(filled));
        }
        finally
        {
            File.Delete(empty);
            File.Delete(filled);
        }
    }

    private static void SaveChart(Control chart, string file)
    {
        using (Bitmap bmp = new Bitmap(chart.Width, chart.Height))
        {
            chart.DrawToBitmap(bmp, new Rectangle(new Point(0, 0), chart.Size));
            bmp.Save(file, System.Drawing.Imaging.ImageFormat.Png);
        }
    }

    [Fact]
    public void NtcCalibrationPassesThroughItsReferencePoints()
    {
        NTCCalDlg dialog = new NTCCalDlg();
        // Its Save button closes it once the 18 points are made.
        dialog.Show();
        ((Button)dialog.Controls.Find("button1", true)[0]).PerformClick();

        Assert.Equal(DialogResult.OK, dialog.DialogResult);
        Assert.Equal(18, dialog.TempereatureList.Count);
        // Coldest first, -40 to 130 degrees in steps of 10.
        Assert.Equal(-40, dialog.TempereatureList[0], 0);
        Assert.Equal(130, dialog.TempereatureList[17], 0);
        Assert.Equal(2336, dialog.ResistanceList[dialog.TempereatureList.FindIndex(t => Math.Abs(t) < 0.5)], 0);
        Assert.Equal(164, dialog.ResistanceList[dialog.TempereatureList.FindIndex(t => Math.Abs(t - 100) < 0.5)], 0);
    }

    [Fact]
    public void ThreePointCalibrationFollowsBothSlopes()
    {
        // The sensor page fills the value table from the three points with this interpolation.
        double[] voltages = { 0.5, 2.2, 4.5 };
        double[] values = { 0, 100, 150 };
        Assert.Equal(50, MiscStatic.interpTable_1Ds16(1.35, voltages, values), 6);
        Assert.Equal(125, MiscStatic.interpTable_1Ds16(3.35, voltages, values), 6);
    }

    [Fact]
    public void WheelCircumferenceFromTireSize()
    {
        WheelCircumferenceDialog dialog = new WheelCircumferenceDialog();
        NumericUpDown[] boxes = dialog.Controls.OfType<NumericUpDown>().ToArray();
        boxes[0].Value = 195;
        boxes[1].Value = 65;
        boxes[2].Value = 15;
        // (15 * 25.4 + 2 * 195 * 0.65) * pi mm
        Assert.Equal(1993.3, dialog.WheelCircumference, 6);
    }

    [Fact]
    public void EngineDisplacementFromBoreAndStroke()
    {
        CalcEngineCC dialog = new CalcEngineCC();
        NumericUpDown[] boxes = dialog.Controls.OfType<NumericUpDown>().ToArray();
        boxes[0].Value = 81;
        boxes[1].Value = 77.4m;
        boxes[2].Value = 4;
        Assert.Equal(1595.4, dialog.EngineDisplacement, 6);
    }

    [Fact]
    public void RescaledPageAxisIsSpreadEvenlyOverTheEnteredRange()
    {
        ECUSettingsHandler handler = SettingsTests.NewHandler();
        ECUSetting table = handler["AccEnrichment Table data"];
        table.DynamicTable.ZAxis.AxisCellCount = 5;
        CaltaVex.LinkedGridDynamicZAxis grid = new CaltaVex.LinkedGridDynamicZAxis();
        grid.DynamicTableSetting = table;
        grid.RealtimeDataHandler = handler.RTDataHandler;
        grid.SettingsHandler = handler;
        grid.CreateTable();
        double channelMin = double.NaN, channelMax = double.NaN;
        // The axis menu's "Rescale axis..." opens the dialog modally; the timer fills it in and confirms.
        Timer fill = new Timer { Interval = 50 };
        fill.Tick += (sender, e) =>
        {
            main.RescaleAxisDlg dialog = Application.OpenForms.OfType<main.RescaleAxisDlg>().FirstOrDefault();
            if (dialog == null || !dialog.Visible)
                return;
            fill.Stop();
            CaltaVex.NumericTextBox min = (CaltaVex.NumericTextBox)dialog.Controls.Find("numericTextBox_minVal", true)[0];
            CaltaVex.NumericTextBox max = (CaltaVex.NumericTextBox)dialog.Controls.Find("numericTextBox_maxVal", true)[0];
            channelMin = min.DoubleValue;
            channelMax = max.DoubleValue;
            min.DoubleValue = 20;
            max.DoubleValue = 100;
            ((Button)dialog.Controls.Find("buttonOK", true)[0]).PerformClick();
        };
        fill.Start();
        typeof(CaltaVex.LinkedGridDynamicZAxis).GetMethod("axisMenu_Rescale", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(grid, new object[] { null, EventArgs.Empty });

        EcuParameter channel = handler.RTDataHandler[grid.ZAxisDataSourceIndex];
        Assert.Equal(channel.MinValue, channelMin, 6);
        Assert.Equal(channel.MaxValue, channelMax, 6);
        Assert.Equal(new[] { 20.0, 40, 60, 80, 100 }, table.DynamicTable.ZAxis.GetList.Select(v => Math.Round(v, 6)));
    }

    [Fact]
    public void HelpTextEditedOnASettingIsSavedAndLoadsBack()
    {
        HelpHandler help = new HelpHandler();
        string settingName = "OfflineJobsTests " + Guid.NewGuid().ToString("N");
        string sweFile = TempName() + ".xml";
        string engFile = TempName() + ".xml";
        bool devBuild = main.Main.IsDevBuild;
        main.Main.IsDevBuild = true;
        try
        {
            Label label = new Label();
            HelpHandler.AddDynamicHelpToolTipToCtrl(label, settingName);
            Assert.Equal(Color.Gray, label.ForeColor);

            // Ctrl+click on the setting's label opens the editor; the timer types both texts and confirms.
            Timer fill = new Timer { Interval = 50 };
            fill.Tick += (sender, e) =>
            {
                EditHelpDlg dialog = Application.OpenForms.OfType<EditHelpDlg>().FirstOrDefault();
                if (dialog == null || !dialog.Visible)
                    return;
                fill.Stop();
                TextBox[] texts = dialog.Controls.OfType<TextBox>().ToArray();
                texts[0].Text = "Varvtal d\u00e4r startmotorn sl\u00e4pps";
                texts[1].Text = "Engine speed where the starter is released";
                dialog.Controls.OfType<Button>().First(b => b.Text == "OK").PerformClick();
            };
            fill.Start();
            KeyMessageFilter.KeyTable[Keys.ControlKey] = true;
            typeof(Control).GetMethod("OnMouseClick", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                .Invoke(label, new object[] { new MouseEventArgs(MouseButtons.Left, 1, 1, 1, 0) });
            Assert.Equal(Color.DeepSkyBlue, label.ForeColor);

            // As main.Main saves both languages on closing, and the texts are read back in.
            help.SaveToXML_Swe(sweFile);
            help.SaveToXML_Eng(engFile);
            help.LoadFromXML_Eng(sweFile);
            help.LoadFromXML_Swe(engFile);
            EditHelpDlg reopened = null;
            fill = new Timer { Interval = 50 };
            fill.Tick += (sender, e) =>
            {
                reopened = Application.OpenForms.OfType<EditHelpDlg>().FirstOrDefault();
                if (reopened == null || !reopened.Visible)
                    return;
                fill.Stop();
                reopened.Controls.OfType<Button>().First(b => b.Text == "Cancel").PerformClick();
            };
            fill.Start();
            KeyMessageFilter.KeyTable[Keys.ControlKey] = true;
            typeof(Control).GetMethod("OnMouseClick", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                .Invoke(label, new object[] { new MouseEventArgs(MouseButtons.Left, 1, 1, 1, 0) });
            // The files were loaded crosswise, so the languages have changed places.
            Assert.Equal("Engine speed where the starter is released", reopened.helpTextSwe);
            Assert.Equal("Varvtal d\u00e4r startmotorn sl\u00e4pps", reopened.helpTextEng);
        }
        finally
        {
            main.Main.IsDevBuild = devBuild;
            File.Delete(sweFile);
            File.Delete(engFile);
        }
    }
}
