using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using FenleLin.Dialogs;
using FenleLin.ECUCom;
using FenleLin.Helpers;
using Xunit;

// The jobs that run without the ECU: tune files, comparing, undo, logs and the calibration
// dialogs, through the classes main.Main joins them with.
public class OfflineJobsTests
{
    /// <summary>
    /// Guid "N" gives 32 hex digits without hyphens, so each call names a new path; callers add any
    /// extension they need.
    /// </summary>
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
            // Fuel Injflow differs from the file's 620, so the last assert can show that the
            // partial load writes only to the renamed "SecFuel " settings.
            open["Fuel Injflow"].ValueIntNoScaleNativeUnit = 400;
            // As the staged-injection page loads a predefined injector.
            Assert.True(open.LoadPartialSettingsFromFile(file, "Fuel ", "SecFuel "));

            Assert.Equal(620, open["SecFuel Injflow"].ValueIntNoScaleNativeUnit);
            Assert.Equal(1500, open["SecFuel Injdrv Holdcurrent"].ValueIntNoScaleNativeUnit);
            Assert.Equal(400, open["Fuel Injflow"].ValueIntNoScaleNativeUnit);
        }
        finally
        {
            // The path the save returned is the one deleted, as that is the file the load read.
            File.Delete(file);
        }
    }

    [Fact]
    public void FileOfAnotherKindOrNoNameIsNotLoaded()
    {
        ECUSettingsHandler handler = SettingsTests.NewHandler();
        handler["Fuel Injflow"].ValueIntNoScaleNativeUnit = 400;

        // The definitions file is not a tune, and an empty name is no file; both loads fail, and
        // the value set before them stays 400.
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
            // Single fails the test when the archive holds no tune file or more than one.
            bool tuneLoaded = loaded.LoadSettingsFromFile(entries.Single(e => e.EndsWith(ECUSettingsHandler.TuneFileExtension)), false);
            // The folder is removed before the asserts, so a failing assert leaves nothing behind.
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
            // Two lines: the header and the one row LogCurrent wrote. The header gives each
            // channel's name, its index in brackets and a tab, as "Name [0]\tName [1]\t", ending
            // in a tab.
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
    public void EngineDisplacementFromBoreAndStroke()
    {
        CalcEngineCC dialog = new CalcEngineCC();
        // The boxes are taken in Controls order as bore (mm), stroke (mm) and cylinders. π/4 × 81²
        // × 77.4 × 4 mm³ ≈ 1595.37 cc, so the dialog's value must be rounded to one decimal to
        // equal 1595.4 at six places.
        NumericUpDown[] boxes = dialog.Controls.OfType<NumericUpDown>().ToArray();
        boxes[0].Value = 81;
        boxes[1].Value = 77.4m;
        boxes[2].Value = 4;
        Assert.Equal(1595.4, dialog.EngineDisplacement, 6);
    }

    [Fact]
    public void HelpTextEditedOnASettingIsSavedAndLoadsBack()
    {
        HelpHandler help = new HelpHandler();
        // A fresh name has no help text yet, so the label starts gray.
        string settingName = "OfflineJobsTests " + Guid.NewGuid().ToString("N");
        string sweFile = TempName() + ".xml";
        string engFile = TempName() + ".xml";
        bool devBuild = main.Main.IsDevBuild;
        // IsDevBuild is static, so its old value is kept and put back in finally for the tests
        // that follow.
        main.Main.IsDevBuild = true;
        try
        {
            Label label = new Label();
            HelpHandler.AddDynamicHelpToolTipToCtrl(label, settingName);
            Assert.Equal(Color.Gray, label.ForeColor);

            // Ctrl+click on the setting's label opens the editor; the timer types both texts and confirms.
            Timer fill = new Timer { Interval = 50 };
            // The editor is modal, so a timer ticking inside its message loop fills it in; ticks
            // before it shows do nothing.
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
            // Marks Ctrl as held in the filter's table, as no real key is pressed.
            KeyMessageFilter.KeyTable[Keys.ControlKey] = true;
            // OnMouseClick is protected, so reflection raises the click a user's mouse would.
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
