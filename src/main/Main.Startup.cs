using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using FenleLin;
using FenleLin.Controls;
using FenleLin.Controls.LogPlotControl;
using FenleLin.ECUCom;
using FenleLin.Helpers;
using TelveFen;

namespace main
{
    public partial class Main : Form
    {
        private bool settingsChangedSinceECUWrite;

        /// <summary>
        /// Loads what the window works on: the local settings, the setting and realtime
        /// definitions, sensors and predefined files, the settings tree, and the timers that drive
        /// the ECU communication. The window is put back where it was when it was last closed
        /// (Main_FormClosed stores what is read back here).
        /// </summary>
        private void Main_Load(object sender, EventArgs e)
        {
            localSettings = new XmlSettingsSaver();

            // The measurement system is read once at start; a change takes effect after a restart.
            Units.ImperialUnits = localSettings.GetSetting("Mainform/MeasurementSystem", 0) != 0;
            // The help texts Main_FormClosed writes beside the executable, one file per language.
            string helpSwe = Path.GetDirectoryName(Application.ExecutablePath) + @"\helpDef.swe.xml";
            string helpEng = Path.GetDirectoryName(Application.ExecutablePath) + @"\helpDef.eng.xml";
            if (File.Exists(helpSwe))
                helpHandler.LoadFromXML_Swe(helpSwe);
            if (File.Exists(helpEng))
                helpHandler.LoadFromXML_Eng(helpEng);
            SetHelpLanguage(localSettings.GetSetting("Help/Language", "eng"));
            UpdateSpeedIndex = localSettings.GetSetting("Mainform/UpdateSpeed", UpdateSpeedIndex);
            ForcePerformanceMode = localSettings.GetSetting("Mainform/ForcePerformanceMode", ForcePerformanceMode);
            EnableKeyboardStartShortcut = localSettings.GetSetting("Mainform/EnableStarterShortcut", EnableKeyboardStartShortcut);

            UpdateConnectionStatusMessage.mainwin = this;
            UpdateConnectionStatusMessage.OnNewStatusMessage += OnNewConnectionStatusMessage;

            realtimeDataHandler = new ECURealtimeDataHandler();
            realtimeDataHandler.LoadItemsFromXMLFile(ECUSettingsHandler.GetDefinitionsFilePath());

            settingsHandler = new ECUSettingsHandler();
            settingsHandler.RTDataHandler = realtimeDataHandler;
            settingsHandler.LoadItemsFromXMLFile();

            // The communication worker reads the ECU's settings into this handler, and
            // ReadSettingsFromECU takes them over from it.
            settingsHandlerTemp = new ECUSettingsHandler();
            settingsHandlerTemp.RTDataHandler = realtimeDataHandler;
            settingsHandlerTemp.LoadItemsFromXMLFile();

            settCommandReadHandler = new ECUSettingsComReadObj();
            settCommandWriteHandler = new ECUSettingsComWriteObj();

            string appDir = Path.GetDirectoryName(Application.ExecutablePath);
            sensorHandler = new SensorHandler(Path.Combine(appDir, "sensors"));
            predefHandler = new PredefLoader();
            predefHandler.LoadFromFiles();

            logFileTest = new LogFileWriter();

            InitMemLogging();
            AddAllSettingsPages();

            logPanelTotalHeightAdjustment = logPanelTotalHeightAdjustmentUsed = logPanelTotalHeightAdjustmentUsedLast = localSettings.GetSetting("Mainform/Logpanelsize", 0);
            DoLogPanelHeightAdjustment(logPanelTotalHeightAdjustmentUsed);

            // The graph setups come first: each channel put back on the live log takes its stored setup.
            SavedGraphSetups = SavedGraphSetupHandler.Deserialize(localSettings.GetSetting("Logger/GraphSetup", ""));
            realtimeLogCtrl.PlotAreaCount = localSettings.GetSetting("LiveLogger/PlotAreaCount", realtimeLogCtrl.PlotAreaCount);
            realtimeLogCtrl.StepSize = localSettings.GetSetting("LiveLogger/StepSize", realtimeLogCtrl.StepSize);
            realtimeLogCtrl.DarkBackColor = localSettings.GetSetting("LiveLogger/DarkBackColor", realtimeLogCtrl.DarkBackColor);
            realtimeLogCtrl.DisplayOverview = localSettings.GetSetting("LiveLogger/DisplayOverview", realtimeLogCtrl.DisplayOverview);
            realtimeLogCtrl.DisplayGridLines = localSettings.GetSetting("LiveLogger/DisplayGridLines", realtimeLogCtrl.DisplayGridLines);
            for (int plotNr = 0; plotNr < realtimeLogCtrl.PlotAreaCount; plotNr++)
                FenleLinLogPlotControl.SetChannelListForPlotAreaNr(realtimeLogCtrl.PlotChannels, realtimeLogCtrl.LogDataHandler,
                    localSettings.GetSetting("LiveLogger/Items-" + plotNr, FenleLinLogPlotControl.GetChannelListForPlotAreaNr(realtimeLogCtrl.PlotChannels, plotNr)), plotNr);

            // Presets without channels store no name or items, so their index is skipped.
            int logPresetCount = localSettings.GetSetting("LiveLogPresets/Count", 0);
            for (int i = 0; i < logPresetCount; i++)
            {
                List<int> items = localSettings.GetSetting("LiveLogPresets/Items-" + i, new List<int>());
                if (items.Count != 0)
                {
                    realtimeLogCtrl.ChannelSetupNames.Add(localSettings.GetSetting("LiveLogPresets/Name-" + i, ""));
                    realtimeLogCtrl.ChannelSetupCH.Add(items);
                }
            }

            RealtimeDataPlotLogHandler memoryLogHandler = (RealtimeDataPlotLogHandler)realtimeLogCtrl.LogDataHandler;
            memoryLogHandler.MemoryLogDurationMinuites = localSettings.GetSetting("LiveLogger/LogDuration", memoryLogHandler.MemoryLogDurationMinuites);

            // Entry i of the key list belongs to entry i of the tag list.
            List<string> shortCutTagList = localSettings.GetSetting("Shortcuts/Tags", new List<string>());
            List<string> shortCutKeyList = localSettings.GetSetting("Shortcuts/Keys", new List<string>());
            for (int i = 0; i < shortCutTagList.Count; i++)
                settingsPageFKeysShortCutList.Add(KeyFromString(shortCutKeyList[i]), shortCutTagList[i]);
            settingsPageTabShortCutList = localSettings.GetSetting("ShortcutPage/Tags", settingsPageTabShortCutList);
            UpdateTreeViewNames();

            fenleLinDataViewControl1.RtDataHandler = realtimeDataHandler;
            fenleLinDataViewControl1.ConnectRtEvent();
            fenleLinDataViewControl1.expandedGroups = localSettings.GetSetting("DataView/ExpandedGroups", fenleLinDataViewControl1.expandedGroups);

            // Entry i of the filter list is the filter length of the item whose index is entry i of the index list.
            List<int> dataFilterIndexList = localSettings.GetSetting("DataFilter/IndexList", new List<int>());
            List<int> dataFilterList = localSettings.GetSetting("DataFilter/FilterList", new List<int>());
            for (int i = 0; i < dataFilterIndexList.Count; i++)
                realtimeDataHandler[dataFilterIndexList[i]].FilterLength = dataFilterList[i];

            ECUTypeCombo.SelectedIndex = localSettings.GetSetting("Mainform/ECUType", ECUTypeCombo.SelectedIndex);
            ECUFeaturesCombo.SelectedIndex = localSettings.GetSetting("Mainform/ECUFeatures", ECUFeaturesCombo.SelectedIndex);

            int tabIndex = localSettings.GetSetting("Mainform/ActiceTab", 0);
            if (tabIndex >= 0 && tabIndex < fenleLinTabControl1.TabCount)
                fenleLinTabControl1.SelectedIndex = tabIndex;

            int width = localSettings.GetSetting("Mainform/Width", Width);
            int height = localSettings.GetSetting("Mainform/Height", Height);
            int top = localSettings.GetSetting("Mainform/Top", Top);
            int left = localSettings.GetSetting("Mainform/Left", Left);
            if (ECUStatic.IsSomeOnScreen(left, top, width, height))
                Bounds = new Rectangle(left, top, width, height);
            if (localSettings.GetSetting("Mainform/Maximized", false))
                WindowState = FormWindowState.Maximized;

            System.Windows.Forms.Timer undoSaveTimer = new System.Windows.Forms.Timer();
            undoSaveTimer.Interval = 1000;
            undoSaveTimer.Tick += Timer_Tick_UndoSaveTimer;
            undoSaveTimer.Enabled = true;

            startCmdSendTimer = new System.Timers.Timer(100);
            startCmdSendTimer.Elapsed += Timer_Tick_StarterCmdSend;

            ainTestTimer = new System.Timers.Timer(300);
            ainTestTimer.Elapsed += Timer_Tick_AINTest;

            // "Slow" (0) polls the ECU every 50 ms, "Fast" every 20 ms.
            ECUComTimer = new System.Timers.Timer(UpdateSpeedIndex == 0 ? 50 : 20);
            ECUComTimer.Elapsed += ECUCOMWorker;
            ECUComTimer.Enabled = true;

            // While connected, changed settings are written to the ECU (AutoWriteSettingsToECU).
            foreach (ECUSetting setting in settingsHandler.SettingsList)
                setting.SettingChanged += (changed, args) => { if (!settingsHandler.IsLoading) settingsChangedSinceECUWrite = true; };
            autoWriteTimer2 = new System.Timers.Timer(1000);
            autoWriteTimer2.SynchronizingObject = this;
            autoWriteTimer2.Elapsed += AutoWriteSettingsToECU;
            autoWriteTimer2.Enabled = true;

            settingsLoadingComplete = true;
            SplashScreen.RequestClose();
        }

        private void StatusLabelClick(object sender, EventArgs e)
        {
            OpenConnectionStatusWindow();
        }

        /// <summary>
        /// Switches the connection to the ECU on or off; the communication worker connects while
        /// it is on.
        /// </summary>
        private void SetAutoConnect(bool connect)
        {
            // With nothing to connect to, the worker waits without a word on every tick
            // (ERROR_CONNECT_NOTARGET); the click that asked for the connection gets the
            // connection's own message for it once.
            if (connect)
            {
                ECUConnection probe = new ECUConnection();
                ECUComResult res = probe.OpenECUPort(ECUConnection.ECUGeneration.ALL);
                probe.Disconnect();
                if (res == ECUComResult.ERROR_CONNECT_NOTARGET)
                    MessageBox.Show(ECUConnection.GetErrorMessage(res), "Connect", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            ecuComEnable = connect;
            ButtonConnect.Visible = !connect;
            ButtonDisconnect.Visible = connect;
            if (!connect)
                SetDisplayConnectionStatus(DisplayConStatus.NOTCONNECTED);
        }

        private void SetDisplayConnectionStatus(DisplayConStatus status)
        {
            switch (status)
            {
                case DisplayConStatus.CONNECTED:
                    ECUStatusGradient.Text = "Connected";
                    ECUStatusGradient.GradientColor = Color.GreenYellow;
                    break;
                case DisplayConStatus.ERROR:
                    ECUStatusGradient.Text = "Communication error";
                    ECUStatusGradient.GradientColor = Color.Red;
                    break;
                case DisplayConStatus.BUSY:
                    ECUStatusGradient.Text = "Busy...";
                    ECUStatusGradient.GradientColor = Color.Yellow;
                    break;
                case DisplayConStatus.WRITECOMPLETE:
                    ECUStatusGradient.Text = "Write complete";
                    ECUStatusGradient.GradientColor = Color.GreenYellow;
                    break;
                default:
                    ECUStatusGradient.Text = "Not connected";
                    ECUStatusGradient.GradientColor = Color.DimGray;
                    break;
            }
        }

        /// <summary>
        /// Has the communication worker read the settings of the connected ECU (and PDM), and
        /// takes them over into settingsHandler.
        /// </summary>
        private void ReadSettingsFromECU()
        {
            SetDisplayConnectionStatus(DisplayConStatus.BUSY);
            ECUComResult res = settCommandReadHandler.ReadCommand();
            if (res != ECUComResult.OK)
            {
                SetDisplayConnectionStatus(DisplayConStatus.ERROR);
                return;
            }

            settingsHandler.LoadSettingsFromXMLString(settingsHandlerTemp.SaveSettingsToXMLString(false), new Version(0, 0), ECUSetting.ControllerId.ANY, false);
            settingsHandler.PostLoadSettingsCorrections();
            ClearUndoBuffer();
            SendLoadedEvents();
            // The ECU holds these settings now: the auto-write writes what is changed from here on.
            settingsChangedSinceECUWrite = false;
            ECUConnectedLoadingDone = true;
            SetDisplayConnectionStatus(DisplayConStatus.CONNECTED);
        }

        /// <summary>
        /// Has the communication worker write the settings to the ECU (and to the PDM when one
        /// is connected).
        /// </summary>
        private void WriteSettingsToECU(bool waitForResult)
        {
            ecuWriteBuffer_ECU = new byte[settingsHandler.ECUMemAreaSize];
            settingsHandler.SaveSettingsToDataBuffer(ECUSetting.ControllerId.MAINECU, ref ecuWriteBuffer_ECU);
            if (ECUDetectedAndValid(ECUSetting.ControllerId.Pdm1))
            {
                ecuWriteBuffer_PDM = new byte[settingsHandler.PDMMemAreaSize];
                settingsHandler.SaveSettingsToDataBuffer(ECUSetting.ControllerId.Pdm1, ref ecuWriteBuffer_PDM);
            }

            if (waitForResult)
                SetDisplayConnectionStatus(DisplayConStatus.BUSY);
            ECUComResult res = settCommandWriteHandler.WriteCommand(waitForResult);
            if (waitForResult)
                SetDisplayConnectionStatus(res == ECUComResult.OK ? DisplayConStatus.WRITECOMPLETE : DisplayConStatus.ERROR);
        }

        /// <summary>
        /// Tick of the auto-write timer: once the connected ECU's settings are read, settings
        /// changed since then are written (WriteSettings sends only the blocks that differ from
        /// what the ECU holds).
        /// </summary>
        private void AutoWriteSettingsToECU(object sender, System.Timers.ElapsedEventArgs e)
        {
            if (!ecuComOnline || !ECUConnectedLoadingDone || !settingsChangedSinceECUWrite || settCommandWriteHandler.GetWritePending())
                return;
            settingsChangedSinceECUWrite = false;
            WriteSettingsToECU(false);
        }

        /// <summary>
        /// Tells every control linked to a setting that its value was loaded, then that loading
        /// is complete.
        /// </summary>
        private void SendLoadedEvents()
        {
            TreeView1_AutoEndUpdateSet();
            settingsHandler.SendLoadedEventForAllUpdatedSettings();
            settingsHandler.SendLoadingCompletedEvent();
        }

        /// <summary>
        /// Selects the settings page whose name is given (the tree node's Tag holds the page
        /// name; its Text may carry a shortcut or lock mark).
        /// </summary>
        private void SelectNodeByText(string pageName)
        {
            foreach (TreeNode node in ECUStatic.GetAllNodes(treeView_ECUTuning))
            {
                if ((node.Tag as string) == pageName || node.Text == pageName)
                {
                    treeView_ECUTuning.SelectedNode = node;
                    return;
                }
            }
        }
    }
}
