using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Windows.Forms;
using CaltaVex;
using EcuStandIn;
using FenleLin.Controls;
using FenleLin.ECUCom;
using Xunit;

// The online jobs from main.Main's own buttons and pages, against the ECU stand-in reached
// through the FTDI driver replacement.
[Collection("ECU_STANDIN_PORT")]
public class OnlineJobsTests
{
    private const BindingFlags Members = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;

    private static T Field<T>(object owner, string name)
    {
        return (T)typeof(main.Main).GetField(name, Members).GetValue(owner);
    }

    private static object Call(object owner, string method, params object[] args)
    {
        return owner.GetType().GetMethod(method, Members).Invoke(owner, args);
    }

    // Runs the window's messages until the condition holds (the link runs on its timer thread).
    private static bool Until(Func<bool> condition, int milliseconds = 15000)
    {
        Stopwatch watch = Stopwatch.StartNew();
        while (!condition() && watch.ElapsedMilliseconds < milliseconds)
        {
            Application.DoEvents();
            System.Threading.Thread.Sleep(10);
        }
        return condition();
    }

    private static void Click(main.Main window, string button)
    {
        Field<Button>(window, button).PerformClick();
    }

    // The Connect button, with the status list emptied first (it is shared by every window).
    private static void Connect(main.Main window)
    {
        Call(window, "ClearConnectionStatusList");
        Click(window, "ButtonConnect");
        Assert.True(Until(() => window.ECUConnectedLoadingDone && window.ECUStatusGradient.Text == "Connected"));
    }

    // A stand-in holding the program's default settings (as a unit holds a tune), changed by set.
    private static EcuStandInServer StartEcuWithTune(Action<ECUSettingsHandler> set)
    {
        EcuStandInServer server = EcuStandInTests.StartEcu(ECUSettingsHandler.GetDefinitionsFilePath());
        ECUSettingsHandler tune = SettingsTests.NewHandler();
        set(tune);
        byte[] image = new byte[tune.ECUMemAreaSize];
        tune.SaveSettingsToDataBuffer(ECUSetting.ControllerId.MAINECU, image);
        ECUConnection connection = new ECUConnection();
        Assert.Equal(ECUComResult.OK, connection.OpenECUPort(ECUConnection.ECUGeneration.ALL));
        Assert.Equal(ECUComResult.OK, connection.WriteSettings(ECUSetting.ControllerId.MAINECU, image));
        connection.Disconnect();
        return server;
    }

    // The main window as the program opens it, once its splash screen has closed: the splash runs
    // its own message loop on another thread, and Mono's X11 driver can hand that thread an
    // event the window's thread waits for.
    private static main.Main OpenWindow()
    {
        main.Main window = StartTests.OpenMainWindow();
        Until(() => !Application.OpenForms.OfType<SplashScreen>().Any(), 3000);
        Until(() => false, 300);
        return window;
    }

    private static void Online(Action<ECUSettingsHandler> tune, Action<main.Main> job)
    {
        EcuStandInServer server = StartEcuWithTune(tune);
        try
        {
            using (main.Main window = OpenWindow())
            {
                Connect(window);
                job(window);
                Click(window, "ButtonDisconnect");
                Assert.True(Until(() => !window.settingsHandler.IsOnline));
                Assert.Equal("Not connected", window.ECUStatusGradient.Text);
            }
        }
        finally
        {
            EcuStandInTests.StopEcu(server);
        }
    }

    // The page's own box for the setting, the page opened as a click on its tree node opens it.
    private static LinkedNumericTextBox OpenPageBox(main.Main window, string page, string setting)
    {
        Call(window, "HandleTreeViewAfterSelect", page);
        Control panel = Field<Control>(window, "panelSettingsContainer");
        Func<LinkedNumericTextBox> box = () => Descendants(panel).OfType<LinkedNumericTextBox>().SingleOrDefault(b => b.Setting.Name == setting);
        Assert.True(Until(() => box() != null, 3000));
        return box();
    }

    private static IEnumerable<Control> Descendants(Control parent)
    {
        foreach (Control child in parent.Controls)
        {
            yield return child;
            foreach (Control grandChild in Descendants(child))
                yield return grandChild;
        }
    }

    private static List<string> StatusMessages()
    {
        List<string> messages = Field<List<string>>(null, "statusList");
        lock (((Calvato.Collections.ListWithEvents<string>)messages).SyncRoot)
            return messages.ToList();
    }

    [Fact]
    public void ConnectShowsTheEcuAndReadsItsSettingsIntoThePagesAndDisconnectEndsTheLink()
    {
        Online(tune => tune["StarterCtrl MaxRPM"].ValueIntNoScaleNativeUnit = 4500, window =>
        {
            // The stand-in's version block: firmware 1.163 build 27500, hardware 3, hwLevel 1
            // (PRO), serial 100001 (255T in base 36); the unit's type replaces the manual selector.
            string info = Field<Label>(window, "LabelVersionInfo").Text;
            Assert.Contains("Firmware version: 1.163.27500", info);
            Assert.Contains("Hardware version: 3  - PRO", info);
            Assert.Contains("Hardware serial: 255T", info);
            Assert.False(Field<ComboBox>(window, "ECUTypeCombo").Visible);
            Assert.Equal(1, Field<ComboBox>(window, "ECUTypeCombo").SelectedIndex);

            Assert.Equal("4500", OpenPageBox(window, "Starter motor control", "StarterCtrl MaxRPM").Text);
            // Every table of the Gen1 image came over the FTDI link.
            Assert.DoesNotContain(StatusMessages(), message => message.Contains("FAILED TO LOAD PAGE"));

            // The "Status..." label opens the link's messages while the link runs.
            Call(window, "StatusLabelClick", window, EventArgs.Empty);
            main.ConnectionStatusDlg status = Application.OpenForms.OfType<main.ConnectionStatusDlg>().Single();
            Assert.True(Until(() => status.Controls.OfType<ListBox>().Single().Items.Cast<string>().Any(m => m.EndsWith("ECU Connected.")), 3000));
            status.Close();
        });
    }

    [Fact]
    public void SettingEditedOnAPageWhileConnectedReachesTheEcuAndAReconnectReadsItBack()
    {
        Online(tune => { }, window =>
        {
            LinkedNumericTextBox box = OpenPageBox(window, "Starter motor control", "StarterCtrl MaxRPM");
            box.Text = "5100";
            Call(box, "OnKeyPress", new KeyPressEventArgs('\r'));
            Assert.True(Until(() => StatusMessages().Any(m => m.Contains("ECU write completed")), 5000));

            Click(window, "ButtonDisconnect");
            Assert.True(Until(() => !window.settingsHandler.IsOnline));
            window.settingsHandler["StarterCtrl MaxRPM"].ValueIntNoScaleNativeUnit = 3000;
            Connect(window);
            Assert.Equal("5100", box.Text);
        });
    }

    [Fact]
    public void RealTimeTabShowsTheEcusLiveValuesChanging()
    {
        Online(tune => { }, window =>
        {
            FenleLinDataViewControl view = Field<FenleLinDataViewControl>(window, "fenleLinDataViewControl1");
            view.Controls.OfType<TextBox>().Single().Text = "RPM";
            Func<string> rpm = () => RealtimeViewTests.Lines(view).First(line => line.StartsWith("RPM="));
            string first = rpm();
            Assert.EndsWith(" rpm", first);
            Assert.True(Until(() => rpm() != first, 3000));
            view.Controls.OfType<TextBox>().Single().Text = "";
        });
    }

    [Fact]
    public void ConnectWithNothingListeningGivesTheConnectionsNoTargetMessageAndTheWindowStaysUsable()
    {
        TcpListener closed = new TcpListener(IPAddress.Loopback, 0);
        closed.Start();
        int port = ((IPEndPoint)closed.LocalEndpoint).Port;
        closed.Stop();
        Environment.SetEnvironmentVariable("ECU_STANDIN_PORT", port.ToString(CultureInfo.InvariantCulture));
        Environment.SetEnvironmentVariable("ECU_STANDIN_SERIAL", "sd25676ea-StandIn");
        try
        {
            using (main.Main window = OpenWindow())
            {
                List<string> messages = new List<string>();
                Timer closeBox = new Timer { Interval = 50 };
                closeBox.Tick += (sender, e) =>
                {
                    Form box = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name == "MessageBoxForm");
                    if (box == null || !box.Visible)
                        return;
                    messages.Add(DialogRulesTests.MessageText(box));
                    box.Close();
                };
                closeBox.Start();
                Click(window, "ButtonConnect");
                closeBox.Stop();
                Assert.Equal(new[] { ECUConnection.GetErrorMessage(ECUComResult.ERROR_CONNECT_NOTARGET) }, messages);

                // The worker keeps looking without a word; the user can still stop it.
                Until(() => false, 500);
                Assert.False(window.settingsHandler.IsOnline);
                Click(window, "ButtonDisconnect");
                Assert.True(Field<Button>(window, "ButtonConnect").Visible);
                Assert.Equal("Not connected", window.ECUStatusGradient.Text);
            }
        }
        finally
        {
            Environment.SetEnvironmentVariable("ECU_STANDIN_PORT", null);
            Environment.SetEnvironmentVariable("ECU_STANDIN_SERIAL", null);
        }
    }
}
