using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Numerics;
using System.Reflection;
using System.Windows.Forms;
using CaltaVex;
using FenleLin.Dialogs;
using FenleLin.ECUCom;
using Xunit;

// The small dialogs main.Main's settings pages open (mounting rotation, power management base
// curve, ECU lock password) and what main.Main does with their answers, plus the log viewer's
// timeslip notes kept in the log file.
public class DialogRulesTests
{
    private const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

    // The accelerometer and power management pages are not built here. Their buttons' Click handlers are main.Main's
    // own code in compiler-made closures over main.Main: the one that opens the given dialog is
    // taken and joined to a shell of main.Main.
    private static EventHandler PageButtonHandler(main.Main shell, string pageMethod, Type dialog)
    {
        foreach (Type closure in typeof(main.Main).GetNestedTypes(BindingFlags.NonPublic))
            foreach (MethodInfo method in closure.GetMethods(Members))
            {
                if (!method.Name.StartsWith("<" + pageMethod + ">") || method.GetMethodBody() == null)
                    continue;
                if (!method.GetMethodBody().LocalVariables.Any(v => v.LocalType == dialog))
                    continue;
                object target = Activator.CreateInstance(closure);
                closure.GetField("<>4__this").SetValue(target, shell);
                return (EventHandler)Delegate.CreateDelegate(typeof(EventHandler), target, method);
            }
        throw new MissingMethodException(pageMethod, dialog.Name);
    }

    // Answers the modal dialog T when it shows, running the next step on it each time; a message
    // box over it is closed by a timer of its own (Mono does not fire a timer again while its tick
    // waits on a modal box) and its text kept. Returns the message boxes' texts.
    private static List<string> AnswerDialog<T>(Action click, params Action<T>[] steps) where T : Form
    {
        List<string> messages = new List<string>();
        int next = 0;
        Timer closeBox = new Timer { Interval = 50 };
        closeBox.Tick += (sender, e) =>
        {
            Form box = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name == "MessageBoxForm");
            if (box == null || !box.Visible)
                return;
            messages.Add(MessageText(box));
            box.Close();
        };
        Timer answer = new Timer { Interval = 50 };
        answer.Tick += (sender, e) =>
        {
            T dialog = Application.OpenForms.OfType<T>().FirstOrDefault();
            if (dialog == null || !dialog.Visible || next == steps.Length)
                return;
            steps[next++](dialog);
        };
        closeBox.Start();
        answer.Start();
        click();
        answer.Stop();
        closeBox.Stop();
        Assert.Equal(steps.Length, next);
        return messages;
    }

    internal static string MessageText(Form box)
    {
        FieldInfo text = box.GetType().GetFields(Members).FirstOrDefault(f => f.FieldType == typeof(string) && f.Name.Contains("text"));
        return text == null ? box.Text : (string)text.GetValue(box);
    }

    private static void Click(Form dialog, string button)
    {
        dialog.Controls.OfType<Button>().Single(b => b.Text == button).PerformClick();
    }

    private static void StoreMounting(ECUSettingsHandler handler, float x, float y, float z, float w)
    {
        handler["Acc Quaternation X"].ValueDouble = x;
        handler["Acc Quaternation Y"].ValueDouble = y;
        handler["Acc Quaternation Z"].ValueDouble = z;
        handler["Acc Quaternation W"].ValueDouble = w;
    }

    private static float Radians(double degrees)
    {
        return (float)(degrees * Math.PI / 180);
    }

    // Opens the rotation dialog with the page's button and reads its roll, pitch and yaw, then
    // cancels.
    private static decimal[] OpenedMountingAngles(EventHandler rotationSetup)
    {
        decimal[] angles = null;
        AnswerDialog<ECU3DRotationDialog>(() => rotationSetup(null, EventArgs.Empty), dialog =>
        {
            angles = dialog.Controls.OfType<NumericUpDown>().Select(b => b.Value).ToArray();
            Click(dialog, "Cancel");
        });
        return angles;
    }

    [Fact]
    public void StoredMountingRotationOpensAsItsRollPitchAndYaw()
    {
        ECUSettingsHandler handler = SettingsTests.NewHandler();
        EventHandler rotationSetup = PageButtonHandler(ControlsRulesTests.MainWindowShell(handler), "AddSettingsPage_TracModAccelerometerSettings", typeof(ECU3DRotationDialog));

        // Mounted rolled 30, pitched -20 and turned 135 degrees.
        Quaternion mounted = Quaternion.CreateFromYawPitchRoll(Radians(135), Radians(-20), Radians(30));
        StoreMounting(handler, mounted.X, mounted.Y, mounted.Z, mounted.W);
        int[] stored = new[] { "X", "Y", "Z", "W" }.Select(c => handler["Acc Quaternation " + c].ValueIntNoScaleNativeUnit).ToArray();
        Assert.Equal(new[] { 30m, -20m, 135m }, OpenedMountingAngles(rotationSetup));
        // Cancel leaves the stored rotation as it was.
        Assert.Equal(stored, new[] { "X", "Y", "Z", "W" }.Select(c => handler["Acc Quaternation " + c].ValueIntNoScaleNativeUnit));

        // The same rotation stored at twice the length opens at the same angles.
        StoreMounting(handler, 2 * mounted.X, 2 * mounted.Y, 2 * mounted.Z, 2 * mounted.W);
        Assert.Equal(new[] { 30m, -20m, 135m }, OpenedMountingAngles(rotationSetup));

        // A tune that never set it (all zero) opens level.
        StoreMounting(handler, 0, 0, 0, 0);
        Assert.Equal(new[] { 0m, 0m, 0m }, OpenedMountingAngles(rotationSetup));
    }

    [Fact]
    public void AnglesConfirmedInTheRotationDialogAreStoredAsTheMountingQuaternion()
    {
        ECUSettingsHandler handler = SettingsTests.NewHandler();
        EventHandler rotationSetup = PageButtonHandler(ControlsRulesTests.MainWindowShell(handler), "AddSettingsPage_TracModAccelerometerSettings", typeof(ECU3DRotationDialog));
        // What the page's quaternion boxes see when each is told to refresh.
        List<double> seenW = new List<double>();
        foreach (string c in new[] { "X", "Y", "Z", "W" })
            handler["Acc Quaternation " + c].SettingLoaded += (s, e) => seenW.Add(handler["Acc Quaternation W"].ValueDouble);

        AnswerDialog<ECU3DRotationDialog>(() => rotationSetup(null, EventArgs.Empty), dialog =>
        {
            NumericUpDown[] boxes = dialog.Controls.OfType<NumericUpDown>().ToArray();
            boxes[0].Value = -45;
            boxes[1].Value = 10.5m;
            boxes[2].Value = 60;
            Click(dialog, "OK");
        });

        Quaternion expected = Quaternion.CreateFromYawPitchRoll(Radians(60), Radians(10.5), Radians(-45));
        Assert.Equal(expected.X, handler["Acc Quaternation X"].ValueDouble, 4);
        Assert.Equal(expected.Y, handler["Acc Quaternation Y"].ValueDouble, 4);
        Assert.Equal(expected.Z, handler["Acc Quaternation Z"].ValueDouble, 4);
        Assert.Equal(expected.W, handler["Acc Quaternation W"].ValueDouble, 4);
        // Each box is refreshed once, after the whole quaternion is written.
        Assert.Equal(4, seenW.Count);
        Assert.All(seenW, w => Assert.Equal(expected.W, w, 4));
    }

    // A target table over the time after launch (channel 260) at the given times, two rows, the
    // second holding 7s.
    private static ECUSettingDynamicTable TargetTable(ECUSettingsHandler handler, string name, int axisSource, params double[] times)
    {
        ECUSettingDynamicTable table = handler[name].DynamicTable;
        table.XAxis.AxisDataSource = axisSource;
        table.XAxis.AxisCellCount = times.Length;
        table.YAxis.AxisCellCount = 2;
        double[,] cells = new double[times.Length, 2];
        for (int x = 0; x < times.Length; x++)
        {
            table.XAxis[x] = times[x];
            cells[x, 1] = 7;
        }
        table.TablePages[0].SetTableDataAndSize(cells);
        return table;
    }

    private static double[] Row(ECUSettingDynamicTable table, int y)
    {
        return Enumerable.Range(0, table.XAxis.AxisCellCount).Select(x => Math.Round(table.TablePages[0][x, y], 3)).ToArray();
    }

    private static Action<PowerMgmCreateCurveDlg> EnterCurve(string et, string target, string minimum)
    {
        return dialog =>
        {
            dialog.numericTextBoxET.Text = et;
            dialog.numericTextBoxSpeed.Text = target;
            dialog.numericTextBoxMinSpeed.Text = minimum;
            Click(dialog, "OK");
        };
    }

    [Fact]
    public void BaseCurveRisesAsTheRootOfTimeOverTheEtFromTheMinimumToTheTarget()
    {
        ECUSettingsHandler handler = SettingsTests.NewHandler();
        EventHandler createCurve = PageButtonHandler(ControlsRulesTests.MainWindowShell(handler), "AddSettingsPage_TrqMgm", typeof(PowerMgmCreateCurveDlg));
        ECUSettingDynamicTable speed = TargetTable(handler, "TrqMgm Target Table data", 260, 0, 0.5, 2, 8, 12);
        ECUSettingDynamicTable rpm = TargetTable(handler, "TrqMgm Target RPM Table data", 260, 0, 2, 8);
        int loaded = 0;
        handler["TrqMgm Target Table data"].SettingLoaded += (s, e) => loaded++;

        // ET 8 s, target 100, minimum 20, with the target source on wheel speed.
        Assert.Empty(AnswerDialog(() => createCurve(null, EventArgs.Empty), EnterCurve("8", "100", "20")));
        // 100 * sqrt(t / 8), held at 100 from the ET on and never under 20; only the first row.
        Assert.Equal(new[] { 20, 25, 50, 100, 100.0 }, Row(speed, 0));
        Assert.Equal(new[] { 7, 7, 7, 7, 7.0 }, Row(speed, 1));
        Assert.Equal(1, loaded);
        Assert.Equal(new[] { 0, 0, 0.0 }, Row(rpm, 0));

        // With the target source on driveshaft RPM the RPM targets are written instead.
        handler["TrqMgm Use RPM Targets"].ValueIntNoScaleNativeUnit = 1;
        AnswerDialog(() => createCurve(null, EventArgs.Empty), EnterCurve("2", "4000", "500"));
        Assert.Equal(new[] { 500, 4000, 4000.0 }, Row(rpm, 0));
        Assert.Equal(new[] { 20, 25, 50, 100, 100.0 }, Row(speed, 0));
    }

    [Fact]
    public void BaseCurveIsNotWrittenWithoutAnEtNorOverAnotherAxisThanTimeAfterLaunch()
    {
        ECUSettingsHandler handler = SettingsTests.NewHandler();
        EventHandler createCurve = PageButtonHandler(ControlsRulesTests.MainWindowShell(handler), "AddSettingsPage_TrqMgm", typeof(PowerMgmCreateCurveDlg));
        ECUSettingDynamicTable speed = TargetTable(handler, "TrqMgm Target Table data", 260, 0, 2, 8);

        // An ET that is not a number reads as 0: nothing is written and nothing is said.
        Assert.Empty(AnswerDialog(() => createCurve(null, EventArgs.Empty), EnterCurve("fast", "100", "20")));
        Assert.Equal(new[] { 0, 0, 0.0 }, Row(speed, 0));
        // Cancelled: nothing is written.
        AnswerDialog<PowerMgmCreateCurveDlg>(() => createCurve(null, EventArgs.Empty), dialog =>
        {
            dialog.numericTextBoxET.Text = "8";
            dialog.numericTextBoxSpeed.Text = "100";
            Click(dialog, "Cancel");
        });
        Assert.Equal(new[] { 0, 0, 0.0 }, Row(speed, 0));

        // Over another axis (RPM, channel 0) the user is told and the table is left alone.
        speed.XAxis.AxisDataSource = 0;
        List<string> said = AnswerDialog(() => createCurve(null, EventArgs.Empty), EnterCurve("8", "100", "20"));
        Assert.Single(said);
        Assert.Contains("Time after launch", said[0]);
        Assert.Equal(new[] { 0, 0, 0.0 }, Row(speed, 0));
    }

    [Fact]
    public void LockPasswordMustBeTypedTwiceAlikeAndIsStoredWithTheTuner()
    {
        ECUSettingsHandler handler = SettingsTests.NewHandler();
        main.Main shell = ControlsRulesTests.MainWindowShell(handler);
        FieldInfo localPassword = typeof(main.Main).GetField("storedLocalPassword", BindingFlags.Static | BindingFlags.NonPublic);
        object passwordBefore = localPassword.GetValue(null);
        List<SettingsPanelPage> pages = new List<SettingsPanelPage>();
        typeof(main.Main).GetField("settingsPanelList", Members).SetValue(shell, pages);
        typeof(main.Main).GetField("treeView_ECUTuning", Members).SetValue(shell, new TreeView());
        try
        {
            // The ECU Lock page as main.Main builds it; no password is set, so no confirmation is asked.
            typeof(main.Main).GetMethod("AddSettingsPage_ECULock", Members).Invoke(shell, new object[] { new TreeNode("Settings") });
            Control[] onPage = pages.Single().Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(c.Controls.Cast<Control>())).ToArray();
            Button setPassword = onPage.OfType<Button>().Single(b => b.Text == "Set new password...");
            // The page is never laid out here, so the button stays hidden and is clicked through OnClick.
            Action clickSetPassword = () => typeof(Control).GetMethod("OnClick", Members).Invoke(setPassword, new object[] { EventArgs.Empty });
            Func<string, string, string, string, Action<SetPaswordDialog>> enter = (password, repeat, tuner, button) => dialog =>
            {
                TextBox[] boxes = dialog.Controls.OfType<TextBox>().ToArray();
                boxes[0].Text = password;
                boxes[1].Text = repeat;
                boxes[2].Text = tuner;
                Click(dialog, button);
            };

            List<string> said = AnswerDialog(clickSetPassword,
                enter("", "", "Tuner Ltd", "OK"),
                enter("Gr1d!", "Gr1d", "Tuner Ltd", "OK"),
                enter("Gr1d!", "Gr1d!", "Tuner Ltd", "OK"));
            Assert.Equal(new[] { "Enter a password.", "The passwords do not match." }, said);
            Assert.Equal(1, handler["ECU Lock Set"].ValueIntNoScaleNativeUnit);
            Assert.Equal("Gr1d!", handler["ECU Lock Password"].ValueString);
            Assert.Equal("Tuner Ltd", handler["ECU Lock Dealer"].ValueString);
            Assert.Contains(onPage.OfType<Label>(), l => l.Text == "Password set by: Tuner Ltd");

            // Set again (the password was just entered, so it is not asked for) and cancelled: kept.
            AnswerDialog(clickSetPassword,
                enter("other", "other", "Someone", "Cancel"));
            Assert.Equal("Gr1d!", handler["ECU Lock Password"].ValueString);
            Assert.Equal("Tuner Ltd", handler["ECU Lock Dealer"].ValueString);
        }
        finally
        {
            localPassword.SetValue(null, passwordBefore);
        }
    }

    [Fact]
    public void TimeslipNotesSavedWithTheLogReadBackAndUnreadableNotesGiveAnEmptyRecord()
    {
        string path = Path.Combine(Path.GetTempPath(), "DialogRulesTests-" + Guid.NewGuid().ToString("N") + ".log");
        File.WriteAllText(path, "RPM\tCoolant temp\n3000\t85\n");
        try
        {
            ECURealtimeDataHandler realtime = RealtimeTests.LoadHandler("");
            FilePlotLogHandler log = new FilePlotLogHandler(realtime, path);
            // As the log viewer fills the record from its boxes and saves it on closing.
            log.savedNotes.Notes = "Wet track, lane 2\n<late> launch & \"bog\" \u00e5\u00e4\u00f6";
            log.savedNotes.Time60 = 1.234;
            log.savedNotes.Time330 = 4.5;
            log.savedNotes.Time660 = 7.012;
            log.savedNotes.Time1000 = 9.1;
            log.savedNotes.Time1320 = 11.25;
            log.savedNotes.Speed660 = 176.4;
            log.savedNotes.Speed1320 = 201.9;
            log.savedNotes.DataChanged = true;
            log.AddCompareDataToLog();

            // The loader hands each line after the data to EvaluateDataLine.
            FilePlotLogHandler reopened = new FilePlotLogHandler(realtime, path);
            MethodInfo evaluate = typeof(FilePlotLogHandler).GetMethod("EvaluateDataLine", Members);
            string notesLine = File.ReadAllLines(path).Single(l => l.StartsWith("Notes:"));
            Assert.True((bool)evaluate.Invoke(reopened, new object[] { notesLine }));
            FileLogNoteTimeslip read = reopened.savedNotes;
            Assert.Equal(log.savedNotes.Notes, read.Notes);
            Assert.Equal(new[] { 1.234, 4.5, 7.012, 9.1, 11.25, 176.4, 201.9 },
                new[] { read.Time60, read.Time330, read.Time660, read.Time1000, read.Time1320, read.Speed660, read.Speed1320 });
            // Read back unchanged, so closing the viewer again does not rewrite the log.
            Assert.False(read.DataChanged);

            // Notes that cannot be decoded give an empty record, and the load goes on.
            Assert.True((bool)evaluate.Invoke(reopened, new object[] { "Notes:not base64!" }));
            Assert.Equal("", reopened.savedNotes.Notes);
            Assert.Equal(0, reopened.savedNotes.Time60);
        }
        finally
        {
            File.Delete(path);
        }
    }
}
