using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Windows.Forms.DataVisualization.Charting;
using EcuStandIn;
using FenleLin.Dialogs;
using FenleLin.ECUCom;
using Xunit;

// The pedal and throttle setup wizards of the E-Throttle pages (src/main/Main.ThrottlePositionPedal.cs), made as the
// pages' buttons make them in the window connected to the ECU stand-in, and stepped through with
// the live voltages the stand-in sends: its throttle follows the test duty the wizard commands,
// its pedal is pressed by the test.
[Collection("ECU_STANDIN_PORT")]
public class EThrottleWizardTests
{
    private const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;


    // The page's wizard button is hidden (nothing shows it): its Click handler runs as a click runs it.
    private static T OpenWizard<T>(main.Main window, string page, string button) where T : Form
    {
        Control shown = OnlineToolsTests.OpenPage(window, page);
        Button wizardButton = OnlineToolsTests.PageButton(shown, button);
        typeof(Control).GetMethod("OnClick", Members).Invoke(wizardButton, new object[] { EventArgs.Empty });
        return Application.OpenForms.OfType<T>().Single();
    }

    private static Button StepButton(Form wizard)
    {
        return (Button)wizard.Controls.Find("wizardStepButton", true)[0];
    }

    private static double[][] Points(Form wizard, string chart, int series)
    {
        return ((Chart)wizard.Controls.Find(chart, true)[0]).Series[series].Points.Select(p => new[] { Math.Round(p.XValue, 3), p.YValues[0] }).ToArray();
    }

    private static void Run(Action<main.Main, EcuStandInServer> steps)
    {
        EcuStandInServer server = EcuStandInTests.StartEcu(ECUSettingsHandler.GetDefinitionsFilePath());
        bool devBuild = main.Main.IsDevBuild;
        try
        {
            using (main.Main window = StartTests.OpenMainWindow())
            {
                OnlineToolsTests.Connect(window);
                steps(window, server);
                OnlineToolsTests.Disconnect(window);
            }
        }
        finally
        {
            main.Main.IsDevBuild = devBuild;
            foreach (Form wizard in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Namespace == "FenleLin.Dialogs").ToList())
                wizard.Dispose();
            EcuStandInTests.StopEcu(server);
        }
    }

    [Fact]
    public void PedalWizardSamplesThePressAndWritesTheEndVoltagesAndBackupTable()
    {
        Run((window, ecu) =>
        {
            EThrottleWizard wizard = OpenWizard<EThrottleWizard>(window, "Pedal position", "Pedal setup");
            StepButton(wizard).PerformClick();
            // Released, then pressed in one move: main 0.75-4.25 V, backup half of it.
            foreach (double pedal in new[] { 0, 25, 50, 75, 100 })
            {
                ecu.SetPedal(pedal);
                Assert.True(OnlineToolsTests.WaitFor(() => TableChartTests.Field<List<double>>(wizard, "MainSampleBuffer").Any(volts => Math.Abs(volts - (0.75 + 0.035 * pedal)) < 0.01), 10));
            }
            StepButton(wizard).PerformClick();
            Assert.Equal(new[] { new[] { 0.0, 0.75 }, new[] { 100.0, 4.25 } }, Points(wizard, "chart1", 0));
            StepButton(wizard).PerformClick();

            Assert.True(wizard.IsDisposed);
            ECUSettingsHandler settings = window.settingsHandler;
            Assert.Equal(new[] { 0.75, 4.25, 0.375, 2.125 }, new[] { "Main Voltage Closed", "Main Voltage Open", "Sub Voltage Closed", "Sub Voltage Open" }.Select(n => Math.Round(settings["DBW FPS " + n].ValueDouble, 3)));
            // The first sample at or past 20, 40, 60 and 80 %: 25, 50, 75 and 100 %; the backup sensor reads the same.
            foreach (string table in new[] { "Backpt", "Mainpt" })
                Assert.Equal(new[] { 0.0, 25, 50, 75, 100, 100 }, Enumerable.Range(0, 6).Select(i => Math.Round(settings["DBW FPS Backup MainTable " + table].GetList()[i], 1)));
            Assert.Equal(3, settings["DBW FPS Backup Type"].ValueIntNoScaleNativeUnit);
        });
    }

    [Fact]
    public void PedalWizardStartsOverWhenTheSecondPressComesBeforeAnySample()
    {
        Run((window, ecu) =>
        {
            EThrottleWizard wizard = OpenWizard<EThrottleWizard>(window, "Pedal position", "Pedal setup");
            // Both presses before the timer's first tick: nothing was sampled.
            StepButton(wizard).PerformClick();
            StepButton(wizard).PerformClick();
            Assert.False(wizard.IsDisposed);
            Assert.StartsWith("Release the accelerator pedal", wizard.Controls.Find("labelWizardText", true)[0].Text);
        });
    }

    [Fact]
    public void ThrottleWizardMeasuresTheSpringOfThrottle2()
    {
        Run((window, ecu) =>
        {
            main.Main.IsDevBuild = true;
            EThrottleThrottleWizard wizard = OpenWizard<EThrottleThrottleWizard>(window, "Throttle position", "Throttle setup, Throttle 2");
            Timer answer = new Timer { Interval = 50 };
            answer.Tick += (sender, e) => Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name == "MessageBoxForm")?.Controls.OfType<Button>().First(b => b.Text.Contains("Yes")).PerformClick();
            answer.Start();
            StepButton(wizard).PerformClick();
            Assert.True(OnlineToolsTests.WaitFor(() => StepButton(wizard).Text == "Save settings & continue", 30));
            answer.Dispose();

            // The spring test reads throttle 2's position, which moves as throttle 1's does in the stand-in.
            StepButton(wizard).PerformClick();
            Assert.True(OnlineToolsTests.WaitFor(() => StepButton(wizard).Text == "Save settings & Close", 40));
            Assert.Equal(new[] { new[] { 0.0, -2 }, new[] { 5.0, -1 }, new[] { 10.0, 0 }, new[] { 40.0, 1 }, new[] { 70.0, 2 }, new[] { 100.0, 3 } }, Points(wizard, "chart2", 0));
        });
    }

    [Fact]
    public void ThrottleWizardSweepsTheThrottleThenMeasuresTheSpringAndWritesBothSetups()
    {
        Run((window, ecu) =>
        {
            // The throttle wizard's group is built in developer builds only.
            main.Main.IsDevBuild = true;
            EThrottleThrottleWizard wizard = OpenWizard<EThrottleThrottleWizard>(window, "Throttle position", "Throttle setup, Throttle 1");
            Timer answer = new Timer { Interval = 50 };
            answer.Tick += (sender, e) =>
            {
                Form box = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name == "MessageBoxForm");
                box?.Controls.OfType<Button>().First(b => b.Text.Contains("Yes")).PerformClick();
            };
            answer.Start();
            // The sweep closes the throttle until its current passes 1 A, then opens it until it passes it again.
            StepButton(wizard).PerformClick();
            Assert.True(OnlineToolsTests.WaitFor(() => StepButton(wizard).Text == "Save settings & continue", 30));
            answer.Dispose();
            Assert.Equal(new[] { new[] { 0.0, 0.5 }, new[] { 100.0, 4.5 } }, Points(wizard, "chart1", 0));

            // Spring test from rest at 10 %: the throttle moves 5 % per % of duty closing, 30 % opening.
            StepButton(wizard).PerformClick();
            Assert.True(OnlineToolsTests.WaitFor(() => StepButton(wizard).Text == "Save settings & Close", 40));
            Assert.Equal(new[] { new[] { 0.0, -2 }, new[] { 5.0, -1 }, new[] { 10.0, 0 }, new[] { 40.0, 1 }, new[] { 70.0, 2 }, new[] { 100.0, 3 } }, Points(wizard, "chart2", 0));
            StepButton(wizard).PerformClick();

            Assert.True(wizard.IsDisposed);
            ECUSettingsHandler settings = window.settingsHandler;
            Assert.Equal(new[] { 0.5, 4.5, 4.5, 0.5 }, new[] { "Main Voltage Closed", "Main Voltage Open", "Sub Voltage Closed", "Sub Voltage Open" }.Select(n => Math.Round(settings["DBW TPS " + n].ValueDouble, 3)));
            // The first sweep sample at or past 20, 40, 60 and 80 %, read alike by both sensors.
            double[] mainSensor = Enumerable.Range(0, 6).Select(i => settings["DBW TPS Backup MainTable Backpt"].GetList()[i]).ToArray();
            double[] backup = Enumerable.Range(0, 6).Select(i => settings["DBW TPS Backup MainTable Mainpt"].GetList()[i]).ToArray();
            Assert.Equal(mainSensor.Select(v => Math.Round(v)), backup.Select(v => Math.Round(v)));
            Assert.All(new[] { 0, 20, 40, 60, 80, 100 }.Zip(mainSensor, (least, value) => value - least), past => Assert.InRange(past, 0, 100));
            Assert.Equal(3, settings["DBW TPS Backup Type"].ValueIntNoScaleNativeUnit);
            TableSetting table = settings["DBW FF Spring Comp Table data"].DynamicTable;
            Assert.Equal(new[] { 0.0, 5, 10, 40, 70, 100 }, table.XAxis.GetList.Select(v => Math.Round(v, 3)));
            Assert.Equal(new[] { -2.0, -1, 0, 1, 2, 3 }, Enumerable.Range(0, 6).Select(i => Math.Round(table.TablePages[0][i, 0], 3)));
            Assert.Equal(new[] { 1, 1, 2 }, new[] { "DBW FF AutoSetup", "DBW FF Enable", "DBW FF Mode" }.Select(n => settings[n].ValueIntNoScaleNativeUnit));
        });
    }
}
