using System;
using System.Collections.Generic;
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
    /// <summary>
    /// Static is included so that Field can read main.Main's static statusList with a null owner.
    /// </summary>
    private const BindingFlags Members = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;

    private static T Field<T>(object owner, string name)
    {
        // The field is always looked up on main.Main. Call instead uses the owner's own type, so
        // it also reaches a LinkedNumericTextBox's members.
        return (T)typeof(main.Main).GetField(name, Members).GetValue(owner);
    }

    private static object Call(object owner, string method, params object[] args)
    {
        return owner.GetType().GetMethod(method, Members).Invoke(owner, args);
    }

    private static void Click(main.Main window, string button)
    {
        Field<Button>(window, button).PerformClick();
    }

    // The Connect button, with the status list emptied first (it is shared by every window).
    private static void Connect(main.Main window)
    {
        // statusList is static, so messages left by an earlier window would otherwise count in
        // this test's checks.
        Call(window, "ClearConnectionStatusList");
        OnlineToolsTests.Connect(window);
    }

    // A stand-in holding the program's default settings (as a unit holds a tune), changed by set.
    internal static EcuStandInServer StartEcuWithTune(Action<ECUSettingsHandler> set)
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

    private static void Online(Action<ECUSettingsHandler> tune, Action<main.Main> job)
    {
        EcuStandInServer server = StartEcuWithTune(tune);
        try
        {
            using (main.Main window = StartTests.OpenMainWindow())
            {
                Connect(window);
                job(window);
                Click(window, "ButtonDisconnect");
                Assert.True(OnlineToolsTests.WaitFor(() => !window.settingsHandler.IsOnline, 15));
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
        return OnlineToolsTests.Descendants(OnlineToolsTests.OpenPage(window, page)).OfType<LinkedNumericTextBox>().Single(b => b.Setting.Name == setting);
    }

    private static List<string> StatusMessages()
    {
        List<string> messages = Field<List<string>>(null, "statusList");
        // Other threads may add messages, so the list is copied under its lock and only the copy
        // is read afterwards.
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
            Assert.True(OnlineToolsTests.WaitFor(() => status.Controls.OfType<ListBox>().Single().Items.Cast<string>().Any(m => m.EndsWith("ECU Connected.")), 3));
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
            // Enter is what commits the typed text to the setting and sends it.
            Call(box, "OnKeyPress", new KeyPressEventArgs('\r'));
            // The write must finish before the disconnect, or the reconnect could read the old
            // value.
            Assert.True(OnlineToolsTests.WaitFor(() => StatusMessages().Any(m => m.Contains("ECU write completed")), 5));

            Click(window, "ButtonDisconnect");
            Assert.True(OnlineToolsTests.WaitFor(() => !window.settingsHandler.IsOnline, 15));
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
            Assert.True(OnlineToolsTests.WaitFor(() => rpm() != first, 3));
            view.Controls.OfType<TextBox>().Single().Text = "";
        });
    }

    [Fact]
    public void ConnectWithNothingListeningGivesTheConnectionsNoTargetMessageAndTheWindowStaysUsable()
    {
        // Port 0 lets the system pick a free port; stopping the listener leaves nothing listening
        // there.
        TcpListener closed = new TcpListener(IPAddress.Loopback, 0);
        closed.Start();
        int port = ((IPEndPoint)closed.LocalEndpoint).Port;
        closed.Stop();
        // These variables point the driver replacement at the port. They are cleared in finally so
        // later tests get their defaults, and the shared collection keeps such tests from running
        // in parallel.
        Environment.SetEnvironmentVariable("ECU_STANDIN_PORT", port.ToString(CultureInfo.InvariantCulture));
        Environment.SetEnvironmentVariable("ECU_STANDIN_SERIAL", "sd25676ea-StandIn");
        try
        {
            using (main.Main window = StartTests.OpenMainWindow())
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
                // The timer closes any box the connect attempt opens and records its text; exactly
                // one, the no-target message, may appear.
                Click(window, "ButtonConnect");
                closeBox.Stop();
                Assert.Equal(new[] { ECUConnection.GetErrorMessage(ECUComResult.ERROR_CONNECT_NOTARGET) }, messages);

                // The worker keeps looking without a word; the user can still stop it.
                OnlineToolsTests.WaitFor(() => false, 0.5);
                Assert.False(window.settingsHandler.IsOnline);
                // Disconnect also stops the worker that is still looking, which brings the Connect
                // button back.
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
