using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Windows.Forms.DataVisualization.Charting;
using FenleLin.Dialogs;
using FenleLin.ECUCom;
using Xunit;

// The pedal and throttle setup wizards of the E-Throttle pages (main.Main's AddSettingsPage_ThrottlePosition
// and its pedal page, src/main/Main.39.cs), made, joined and shown as the pages' buttons do, stepped
// through with the live voltages the realtime handler holds.
public class EThrottleWizardTests
{
    private const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
    private static double time;

    // One realtime image with the named channels at their values (the rest 0), then one tick of the
    // wizard's timer, as the ECU link and the timer deliver them.
    private static void Tick(Form wizard, ECURealtimeDataHandler realtime, params object[] nameAndValue)
    {
        byte[] image = new byte[Math.Max(realtime.ECUMemAreaSizeGEN1, realtime.ECUMemAreaSizeGEN2)];
        for (int i = 0; i < nameAndValue.Length; i += 2)
        {
            EcuParameter item = realtime[(string)nameAndValue[i]];
            int raw = (int)Math.Round(Convert.ToDouble(nameAndValue[i + 1]) / item.GetScaleFactor());
            BitConverter.GetBytes((ushort)raw).CopyTo(image, item.GetOffset());
        }
        realtime.LoadValuesFromDataBuffer(ref image, ++time);
        wizard.GetType().GetMethod("Timer1Tick", Members).Invoke(wizard, new object[] { null, EventArgs.Empty });
    }

    private static void Step(Form wizard)
    {
        ((Button)wizard.Controls.Find("wizardStepButton", true)[0]).PerformClick();
    }

    private static double[][] Points(Form wizard, string chart, int series)
    {
        return ((Chart)wizard.Controls.Find(chart, true)[0]).Series[series].Points.Select(p => new[] { Math.Round(p.XValue, 3), p.YValues[0] }).ToArray();
    }

    private static double[] List(ECUSettingsHandler handler, string name)
    {
        return Enumerable.Range(0, 6).Select(i => Math.Round(handler[name].GetList()[i], 3)).ToArray();
    }

    [Fact]
    public void PedalWizardSamplesThePressChartsItAndWritesTheEndVoltagesAndBackupTable()
    {
        ECUSettingsHandler handler = SettingsTests.NewHandler();
        ECURealtimeDataHandler realtime = handler.RTDataHandler;
        EThrottleWizard wizard = new EThrottleWizard();
        wizard.SettingsHandler = handler;
        wizard.RtDataHandler = realtime;
        wizard.Show();

        // Released, then pressed in one move: main 0.5-4.5 V, backup 0.3-2.3 V (0, 20, 45, 70, 100 %).
        Step(wizard);
        double[,] press = { { 0.5, 0.3 }, { 1.5, 0.7 }, { 2.5, 1.2 }, { 3.5, 1.7 }, { 4.5, 2.3 } };
        for (int i = 0; i < press.GetLength(0); i++)
            Tick(wizard, realtime, "Main pedal voltage", press[i, 0], "Backup pedal voltage", press[i, 1]);
        Step(wizard);
        Assert.Equal(new[] { new[] { 0.0, 0.5 }, new[] { 100.0, 4.5 } }, Points(wizard, "chart1", 0));
        Assert.Equal(new[] { 0.0, 25, 50, 75, 100 }, Points(wizard, "chart1", 1).Select(p => p[0]));

        Step(wizard);
        Assert.True(wizard.IsDisposed);
        Assert.Equal(0.5, handler["DBW FPS Main Voltage Closed"].ValueDouble, 3);
        Assert.Equal(4.5, handler["DBW FPS Main Voltage Open"].ValueDouble, 3);
        Assert.Equal(0.3, handler["DBW FPS Sub Voltage Closed"].ValueDouble, 3);
        Assert.Equal(2.3, handler["DBW FPS Sub Voltage Open"].ValueDouble, 3);
        Assert.Equal(new[] { 0.0, 25, 50, 75, 100, 100 }, List(handler, "DBW FPS Backup MainTable Backpt"));
        Assert.Equal(new[] { 0.0, 20, 45, 70, 100, 100 }, List(handler, "DBW FPS Backup MainTable Mainpt"));
        Assert.Equal(3, handler["DBW FPS Backup Type"].ValueIntNoScaleNativeUnit);
    }

    [Fact]
    public void ThrottleWizardSweepsTheThrottleThenMeasuresTheSpringAndWritesBothSetups()
    {
        ECUSettingsHandler handler = SettingsTests.NewHandler();
        ECURealtimeDataHandler realtime = handler.RTDataHandler;
        main.Main shell = ControlsRulesTests.MainWindowShell(handler);
        shell.realtimeDataHandler = realtime;
        foreach (string queue in new[] { "ECUGeneralCommand_commandIDList", "ECUGeneralCommand_param1List", "ECUGeneralCommand_param2List" })
            typeof(main.Main).GetField(queue, Members).SetValue(shell, new List<ushort>());
        EThrottleThrottleWizard wizard = new EThrottleThrottleWizard(shell, 1);
        wizard.SettingsHandler = handler;
        wizard.RtDataHandler = realtime;
        wizard.Show();

        // The sweep closes until the current passes 1 A, then opens 0.3 % a tick until it passes it again.
        Step(wizard);
        double[,] sweep = { { 0.5, 0.3, 1.5 }, { 1.5, 0.7, 0 }, { 2.5, 1.2, 0 }, { 3.5, 1.7, 0 }, { 4.5, 2.3, 1.5 } };
        Timer answer = new Timer { Interval = 50 };
        answer.Tick += (sender, e) =>
        {
            Form box = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name == "MessageBoxForm");
            box?.Controls.OfType<Button>().First(b => b.Text.Contains("Yes")).PerformClick();
        };
        answer.Start();
        for (int i = 0; i < sweep.GetLength(0); i++)
            Tick(wizard, realtime, "Main throttle 1 voltage", sweep[i, 0], "Backup throttle 1 voltage", sweep[i, 1], "DBW Current 1", sweep[i, 2]);
        answer.Stop();
        Assert.Equal(new[] { new[] { 0.0, 0.5 }, new[] { 100.0, 4.5 } }, Points(wizard, "chart1", 0));
        Assert.Equal(new[] { 0.0, 25, 50, 75, 100 }, Points(wizard, "chart1", 1).Select(p => p[0]));
        List<ushort> sent = (List<ushort>)typeof(main.Main).GetField("ECUGeneralCommand_param1List", Members).GetValue(shell);
        Assert.Equal(new ushort[] { 0, 3, 6 }, sent.Take(3));

        Step(wizard);
        Assert.Equal(0.5, handler["DBW TPS Main Voltage Closed"].ValueDouble, 3);
        Assert.Equal(4.5, handler["DBW TPS Main Voltage Open"].ValueDouble, 3);
        Assert.Equal(0.3, handler["DBW TPS Sub Voltage Closed"].ValueDouble, 3);
        Assert.Equal(2.3, handler["DBW TPS Sub Voltage Open"].ValueDouble, 3);
        Assert.Equal(new[] { 0.0, 25, 50, 75, 100, 100 }, List(handler, "DBW TPS Backup MainTable Backpt"));
        Assert.Equal(new[] { 0.0, 20, 45, 70, 100, 100 }, List(handler, "DBW TPS Backup MainTable Mainpt"));
        Assert.Equal(3, handler["DBW TPS Backup Type"].ValueIntNoScaleNativeUnit);

        // Spring test from rest at 10 %: a 4 % push moves it, 1 % less still moves it to 8 % (kept)
        // with the current over 1 A, so it turns to opening; 4 % opening does not move it, over 1 A: done.
        double[,] spring = { { 10, 0 }, { 5, 0 }, { 10, 0 }, { 10, 0 }, { 8, 1.5 }, { 10, 1.5 }, { 10, 1.5 }, { 10, 1.5 } };
        for (int i = 0; i < spring.GetLength(0); i++)
            Tick(wizard, realtime, "Main throttle 1 position", spring[i, 0], "DBW Current 1", spring[i, 1]);
        Assert.Equal(new[] { new[] { 8.0, -1 }, new[] { 10.0, 0 } }, Points(wizard, "chart2", 0));

        Step(wizard);
        Assert.True(wizard.IsDisposed);
        TableSetting table = handler["DBW FF Spring Comp Table data"].DynamicTable;
        Assert.Equal(new[] { 8.0, 10 }, table.XAxis.GetList.Select(v => Math.Round(v, 3)));
        Assert.Equal(-1, table.TablePages[0][0, 0], 3);
        Assert.Equal(new[] { 1, 1, 2 }, new[] { "DBW FF AutoSetup", "DBW FF Enable", "DBW FF Mode" }.Select(n => handler[n].ValueIntNoScaleNativeUnit));
    }
}
