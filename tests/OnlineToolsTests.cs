using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using EcuStandIn;
using FenleLin.Controls;
using FenleLin.Dialogs;
using FenleLin.ECUCom;
using Xunit;

// The tools main.Main runs against the ECU: the PC log and its log plot, the trigger logger, and
// the ECU and PDM firmware updates, from the window's own buttons and pages, against the ECU
// stand-in. The file dialogs, message boxes and update dialogs they open are answered as a user
// answers them.
[Collection("ECU_STANDIN_PORT")]
public class OnlineToolsTests
{
    private const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

    private static string TempName(string extension)
    {
        return Path.Combine(Path.GetTempPath(), "OnlineToolsTests-" + Guid.NewGuid().ToString("N") + extension);
    }

    // Lets the window work (its timers, the com worker's calls) until done() or the time is up.
    internal static bool WaitFor(Func<bool> done, double seconds)
    {
        Stopwatch clock = Stopwatch.StartNew();
        while (!done())
        {
            if (clock.Elapsed.TotalSeconds > seconds)
                return false;
            Application.DoEvents();
            Thread.Sleep(10);
        }
        return true;
    }

    // Runs the click while answering what it opens: each file dialog gets the next name typed into
    // its file name box and its Open/Save button pressed (Mono's FileDialog), each other modal
    // window goes to onDialog, each message box is closed. Separate timers, as Mono does not fire a
    // timer again while its tick waits. Returns the message boxes' texts.
    private static List<string> Answering(Action click, string[] files, Action<Form> onDialog = null)
    {
        List<string> messages = new List<string>();
        int nextFile = 0;
        Func<Form, bool> isFileDialog = form => form.GetType().FullName == "System.Windows.Forms.CommonDialog+DialogForm";
        Func<Form, bool> isMessageBox = form => form.GetType().Name == "MessageBoxForm";
        System.Windows.Forms.Timer boxes = new System.Windows.Forms.Timer { Interval = 50 };
        boxes.Tick += (sender, e) =>
        {
            Form box = Application.OpenForms.Cast<Form>().FirstOrDefault(form => form.Visible && isMessageBox(form));
            if (box == null)
                return;
            FieldInfo text = box.GetType().GetFields(Members).FirstOrDefault(f => f.FieldType == typeof(string) && f.Name.Contains("text"));
            messages.Add(box.Text + ": " + (text == null ? "" : text.GetValue(box)));
            box.Close();
        };
        System.Windows.Forms.Timer fileDialogs = new System.Windows.Forms.Timer { Interval = 50 };
        fileDialogs.Tick += (sender, e) =>
        {
            Form form = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Visible && isFileDialog(f));
            if (form == null || nextFile == files.Length)
                return;
            FileDialog dialog = TableChartTests.Field<FileDialog>(form, "owner");
            TableChartTests.Field<ComboBox>(dialog, "fileNameComboBox").Text = files[nextFile++];
            TableChartTests.Field<Button>(dialog, "openSaveButton").PerformClick();
        };
        System.Windows.Forms.Timer dialogs = new System.Windows.Forms.Timer { Interval = 50 };
        Form answered = null;
        dialogs.Tick += (sender, e) =>
        {
            Form form = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Visible && f.Modal && !isFileDialog(f) && !isMessageBox(f));
            if (form == null || form == answered || onDialog == null)
                return;
            answered = form;
            onDialog(form);
        };
        boxes.Start();
        fileDialogs.Start();
        dialogs.Start();
        try
        {
            click();
        }
        finally
        {
            dialogs.Dispose();
            fileDialogs.Dispose();
            boxes.Dispose();
        }
        Assert.Equal(files.Length, nextFile);
        return messages;
    }

    // The window connected as its Connect button connects it: the ECU's settings read, "Connected".
    internal static void Connect(main.Main window)
    {
        TableChartTests.Field<Button>(window, "ButtonConnect").PerformClick();
        Assert.True(WaitFor(() => window.ECUConnectedLoadingDone, 20));
        Assert.Equal("Connected", TableChartTests.Field<Control>(window, "ECUStatusGradient").Text);
    }

    internal static void Disconnect(main.Main window)
    {
        TableChartTests.Field<Button>(window, "ButtonDisconnect").PerformClick();
        Assert.True(WaitFor(() => !TableChartTests.Field<bool>(window, "ecuComOnline"), 10));
    }

    // The page shown as a click on its tree node shows it (the node's AfterSelect handler; selecting
    // the node scrolls the tree, which waits forever on Xvfb).
    internal static Control OpenPage(main.Main window, string page)
    {
        typeof(main.Main).GetMethod("HandleTreeViewAfterSelect", Members).Invoke(window, new object[] { page });
        Application.DoEvents();
        Control shown = TableChartTests.Field<Panel>(window, "panelSettingsContainer").Controls.Cast<Control>().Single(control => control.Visible);
        Assert.Equal(page, shown.Name);
        return shown;
    }

    internal static IEnumerable<Control> Descendants(Control control)
    {
        return control.Controls.Cast<Control>().SelectMany(child => new[] { child }.Concat(Descendants(child)));
    }

    internal static Button PageButton(Control page, string text)
    {
        return Descendants(page).OfType<Button>().Single(button => button.Text == text);
    }

    [Fact]
    public void LogStartedAndStoppedFromTheWindowHoldsTheEcusFramesAndOpensInTheLogPlot()
    {
        EcuStandInServer server = EcuStandInTests.StartEcu(ECUSettingsHandler.GetDefinitionsFilePath());
        string log = TempName(".FenleLin-log");
        try
        {
            using (main.Main window = StartTests.OpenMainWindow())
            {
                Connect(window);
                Assert.Empty(Answering(() => TableChartTests.Field<Button>(window, "buttonStartLog").PerformClick(), new[] { log }));
                Assert.True(TableChartTests.Field<Button>(window, "buttonStopLog").Visible);
                WaitFor(() => false, 1.5);
                TableChartTests.Field<Button>(window, "buttonStopLog").PerformClick();
                Assert.True(TableChartTests.Field<Button>(window, "buttonStartLog").Visible);

                // One column per realtime channel, "name [index]", then a row per frame.
                string[] lines = File.ReadAllLines(log);
                int rpmColumn = Array.IndexOf(lines[0].Split('\t'), "RPM [61]");
                Assert.True(rpmColumn >= 0, lines[0]);
                Assert.True(lines.Length > 5, lines.Length + " lines");

                // The window's own "open log" button opens the log plot on the file.
                Assert.Empty(Answering(() => TableChartTests.Field<Button>(window, "button3").PerformClick(), new[] { log }));
                LogViewDlg view = Application.OpenForms.OfType<LogViewDlg>().Single();
                Application.DoEvents();
                FilePlotLogHandler shown = (FilePlotLogHandler)TableChartTests.Field<FenleLinLogPlotControl>(view, "fenleLinLogPlotControl1").LogDataHandler;
                Assert.Equal(lines.Length - 1, shown.DataLength);
                for (int row = 0; row < shown.DataLength; row++)
                {
                    double rpm = double.Parse(lines[row + 1].Split('\t')[rpmColumn], System.Globalization.CultureInfo.InvariantCulture);
                    Assert.InRange(rpm, 830, 4870);
                    Assert.Equal(rpm, shown.GetDataValue(window.realtimeDataHandler["RPM"].Index, row), 3);
                }
                view.Close();
                Disconnect(window);
            }
        }
        finally
        {
            EcuStandInTests.StopEcu(server);
            File.Delete(log);
        }
    }

    [Fact]
    public void TriggerLogReadFromTheEcuIsDrawnAndSavedToAFile()
    {
        // The ECU logs its trigger while its "TriggerLogger Mode" is 1. The page's Start sets it
        // in the window, but connecting reads the ECU's settings over it, so the ECU is set so first.
        EcuStandInServer server = OnlineJobsTests.StartEcuWithTune(tune => tune["TriggerLogger Mode"].ValueIntNoScaleNativeUnit = 1);
        string saved = TempName(".FenleLin-triggerlog");
        try
        {
            using (main.Main window = StartTests.OpenMainWindow())
            {
                Control page = OpenPage(window, "Trigger logger");
                FenleLinTriggerLogCtrl chart = Descendants(page).OfType<FenleLinTriggerLogCtrl>().Single();
                PageButton(page, "Start").PerformClick();
                Connect(window);
                Assert.True(WaitFor(() => TableChartTests.Field<List<uint>>(chart, "ResultDataList").Count >= 64, 10));
                PageButton(page, "Stop").PerformClick();
                List<uint> drawn = TableChartTests.Field<List<uint>>(chart, "ResultDataList").ToList();

                // 36-1 wheel between idle and 4865 rpm: 340..2000 us a tooth, twice that at the gap;
                // in sync, with cam sync: drawn as green bars.
                Assert.All(drawn, word => Assert.Equal(0x03u, word >> 24));
                Assert.All(drawn, word => Assert.InRange(word & 0xFFFFFF, 340u, 4000u));
                using (Bitmap bmp = new Bitmap(chart.Width, chart.Height))
                {
                    chart.DrawToBitmap(bmp, new Rectangle(0, 0, chart.Width, chart.Height));
                    Assert.Contains(Color.Green.ToArgb(), Enumerable.Range(0, bmp.Width).Select(x => bmp.GetPixel(x, bmp.Height - 40).ToArgb()));
                }

                Assert.Empty(Answering(() => PageButton(page, "Save to file").PerformClick(), new[] { saved }));
                Assert.Equal(drawn.Select(word => word + "\t0"), File.ReadAllLines(saved));
                Disconnect(window);
            }
        }
        finally
        {
            EcuStandInTests.StopEcu(server);
            File.Delete(saved);
        }
    }

    // A firmware file as the program reads it (one element a line): the program as Intel HEX at
    // the main program address 0x0800C000, for the given target.
    private static string FirmwareFile(byte[] program, string target)
    {
        System.Text.StringBuilder hex = new System.Text.StringBuilder(":020000040800F2\n");
        for (int offset = 0; offset < program.Length; offset += 16)
        {
            int count = Math.Min(16, program.Length - offset);
            int address = 0xC000 + offset;
            int sum = count + (address >> 8) + (address & 0xFF) + program.Skip(offset).Take(count).Sum(b => b);
            hex.Append(":" + count.ToString("X2") + address.ToString("X4") + "00" + string.Concat(program.Skip(offset).Take(count).Select(b => b.ToString("X2")))
                + ((256 - (sum & 0xFF)) & 0xFF).ToString("X2") + "\n");
        }
        hex.Append(":00000001FF\n");
        string path = TempName(".firmware");
        File.WriteAllText(path, "<Firmware>\n <Version>1.170</Version>\n <Build>5</Build>\n <FWTarget>" + target + "</FWTarget>\n <FirmwareData>"
            + hex + "</FirmwareData>\n</Firmware>\n");
        return path;
    }

    // The update dialog run as a user runs it: Begin update, then Close; gives its progress text.
    private static string RunUpdate(Action click, string file)
    {
        string progress = null;
        Assert.Empty(Answering(click, new[] { file }, dialog =>
        {
            TableChartTests.Field<Button>(dialog, "button_DLFirmware").PerformClick();
            progress = TableChartTests.Field<TextBox>(dialog, "textBox_prog").Text;
            TableChartTests.Field<Button>(dialog, "button_Close").PerformClick();
        }));
        return progress;
    }

    private static uint RunningProgramCrc(ECUConnection.EcuTarget target)
    {
        ECUConnection link = new ECUConnection();
        Assert.Equal(ECUComResult.OK, link.OpenECUPort(ECUConnection.ECUGeneration.ALL));
        ECUConnection.ECUVersionStruct version;
        Assert.Equal(ECUComResult.OK, link.ECUGetVersion(target, out version));
        link.Disconnect();
        return version.checksum;
    }

    [Fact]
    public void EcuFirmwareFromTheManualUpdatePageIsWrittenAndTheEcuRestartsInIt()
    {
        // The switch into the bootloader is a hidden call (no result), so the ECU starts in it.
        EcuStandInServer server = EcuStandInTests.StartEcu(ECUSettingsHandler.GetDefinitionsFilePath(), true);
        byte[] program = new byte[1500];
        new Random(3).NextBytes(program);
        string file = FirmwareFile(program, "ECU");
        try
        {
            using (main.Main window = StartTests.OpenMainWindow())
            {
                Control page = OpenPage(window, "Manual firmware update");
                string progress = RunUpdate(() => PageButton(page, "Manual ECU firmware update...").PerformClick(), file);
                Assert.StartsWith("Update firmware to version 1.170.5\r\n", progress);
                Assert.EndsWith("FIRMWARE UPDATE COMPLETED!", progress);
                Assert.Equal(Crc32.Compute(program, program.Length), RunningProgramCrc(ECUConnection.EcuTarget.Ecu));
            }
        }
        finally
        {
            EcuStandInTests.StopEcu(server);
            File.Delete(file);
        }
    }

    [Fact]
    public void PdmFirmwareFromThePdmVersionPageIsWrittenAndThePdmRestartsInIt()
    {
        EcuStandInServer server = EcuStandInTests.StartEcu(ECUSettingsHandler.GetDefinitionsFilePath());
        server.EnterPdmBootloader();
        byte[] program = new byte[1500];
        new Random(4).NextBytes(program);
        string file = FirmwareFile(program, "PDM");
        // The update first saves the PDM's settings there.
        string backups = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "FenleLin", "Update Backups");
        string[] before = Directory.Exists(backups) ? Directory.GetFiles(backups) : new string[0];
        try
        {
            using (main.Main window = StartTests.OpenMainWindow())
            {
                Control page = OpenPage(window, "PDM Version");
                string progress = RunUpdate(() => PageButton(page, "Manual PDM firmware update...").PerformClick(), file);
                Assert.StartsWith("Update firmware to version 1.170.5\r\n", progress);
                Assert.EndsWith("FIRMWARE UPDATE COMPLETED!", progress);
                Assert.Equal(Crc32.Compute(program, program.Length), RunningProgramCrc(ECUConnection.EcuTarget.Pdm1));
            }
        }
        finally
        {
            EcuStandInTests.StopEcu(server);
            File.Delete(file);
            if (Directory.Exists(backups))
                foreach (string backup in Directory.GetFiles(backups).Except(before))
                    File.Delete(backup);
        }
    }
}
