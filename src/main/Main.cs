/*
 * Builds the extra settings panel when the main window is constructed. Answers whether a
 * controller has been detected, and whether it also has valid communication, by looking it up in
 * the ECUsDetected and ECUsComValid dictionaries. When the window closes, it writes the layout,
 * live-logger setup, shortcuts, data filters and other preferences into the static localSettings
 * store, saves the help definitions next to the executable, and switches the Windows power plan
 * back if it was changed. It also holds the timers, handlers, result buffers, pin-setting lists
 * and command lists that the other members of this partial class share. Nothing is persisted until
 * settingsLoadingComplete is true, so settings must finish loading before a close can save them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;
using SourceGrid;
using CaltaVex;
using System.IO.Compression;
using System.IO;
using System.Runtime.CompilerServices;
using System.Linq.Expressions;
using System.Security;
using System.Diagnostics;
using TelveFen;
using FenleLin;
using FenleLin.ECUCom;
using System.Timers;
using Microsoft.Win32;
using FenleLin.Helpers;
using FenleLin.Controls;
using FenleLin.Controls.LogPlotControl;
using System.Runtime.InteropServices;
using System.Net.Mail;
using System.Collections.Concurrent;
using System.Resources;
using System.Threading;
using static FenleLin.ECUCom.ECUSettingsHandler;
using System.Diagnostics.Eventing.Reader;
using static FenleLin.ECUCom.ECUSetting;
using FenleLin.Dialogs;
using static System.Windows.Forms.LinkLabel;


namespace main
{
    public partial class Main : Form
    {

        /// <summary>
        /// System.Timers.Timer raises Elapsed on a thread-pool thread, so any handler that touches
        /// controls must marshal back to the UI thread.
        /// </summary>
        private System.Timers.Timer ECUComTimer;
        private System.Timers.Timer startCmdSendTimer;

        public FenleLin.ECUCom.ECURealtimeDataHandler realtimeDataHandler;
        public FenleLin.ECUCom.ECUSettingsHandler settingsHandler = null;
        private FenleLin.ECUCom.ECUSettingsHandler settingsHandlerTemp = null;
        
        private TelveFen.SensorHandler sensorHandler;
        private PredefLoader predefHandler;
        private Main.ECUSettingsComWriteObj settCommandWriteHandler = null;
        private Main.ECUSettingsComReadObj settCommandReadHandler = null;
        private FenleLin.ECUCom.FirmwareFileLoader latestECUFwLoader;
        private FenleLin.ECUCom.FirmwareFileLoader latestPDMFwLoader;
        /// <summary>
        /// Each result buffer starts as null, so code that reads one must handle null until a
        /// result has been stored.
        /// </summary>
        private byte[] injectorResitanceTestResultData = null;
        private byte[] triggerLoggerResultData = null;
        private byte[] canAnalyzerResultData = null;
        private byte[] triggerOscResultData = null;
        private byte[] CELResultData = null;
        private byte[] PDMCELResultData = null;
        /// <summary>
        /// Created along with the form, so it is never null, unlike the handlers above that start
        /// as null.
        /// </summary>
        public FenleLin.ECUCom.ECUAutoTune autoTune = new FenleLin.ECUCom.ECUAutoTune();
        private CELCodeHandler celCodeHandler = null;

        

        /// <summary>
        /// Static and initially null. Main_FormClosed dereferences it only after the
        /// settingsLoadingComplete check, so it must be assigned before that flag becomes true.
        /// </summary>
        public static  TelveFen.XmlSettingsSaver localSettings = null;

        /// <summary>
        /// ConcurrentQueue lets one thread enqueue invalidation entries while another dequeues
        /// them, without taking a separate lock.
        /// </summary>
        private ConcurrentQueue<FenleLin.ECUCom.ECUConnection.ECUMemInvalidationStruct> ecuMemoryInvalidationDataList = new ConcurrentQueue<FenleLin.ECUCom.ECUConnection.ECUMemInvalidationStruct>();

        /// <summary>
        /// Main_FormClosed compares these two plan ids and restores powerPlanBeforeOptimized only
        /// when they differ. If neither is ever assigned, both keep the same default Guid value and
        /// nothing is restored.
        /// </summary>
        public static Guid powerPlanBeforeOptimized;
        public static Guid powerPlanAfterOptimized;

        /// <summary>
        /// A dedicated lock object, so that code guarding canAnalyzerResultData can lock on it
        /// rather than on the buffer, which may be null or replaced.
        /// </summary>
        private Object canAnalyzerResultDataLock = new Object();

        private FenleLin.ECUCom.ECUFreezeFrameDataHandler freezeFrameHandler = new FenleLin.ECUCom.ECUFreezeFrameDataHandler();
        private FenleLin.ECUCom.ECUTUneMarkerHandler tuneMarkerHandler = new FenleLin.ECUCom.ECUTUneMarkerHandler();
        private FenleLin.Helpers.HelpHandler helpHandler = new FenleLin.Helpers.HelpHandler();

        private FenleLin.Helpers.LogFileWriter logFileTest = null;

        private Panel panelSettingsContainer;
        private ImageList imageListDrag;
        private ImageList imageListTreeView;
        private System.Timers.Timer autoWriteTimer2;
        private ConfirmECUConnect confirmConnectDlg;
        private ConnectionStatusDlg connectionStatusDlg;
        private bool ecuComEnable;
        private bool ecuComOnline;
        private Main.ECUConStatusEnum lastConStatus;
        private TreeViewAction lastTreeView1Action;
        private System.Timers.Timer ainTestTimer;
        private StreamWriter ainTestResultFile;
        private IContainer components;
        private Button buttonCompareTunes;
        private ToolTip toolTip1;
        private TabPage tabPage3test;
        private CaltaVex.FenleLinTabControl fenleLinTabControl2;
        public PictureBox pictureHelp;
        private HelpProvider helpProvider;
        private Label label1;
        private FenleLinGroupBox fenleLinGroupBox2;
        private LinkLabel linkLabel1;
        private Label ECUTypeLabel;
        private ComboBox ECUTypeCombo;
        private Panel panel2;
        private Label statusLabel;
        private FenleLin.Controls.FenleLinDataViewControl fenleLinDataViewControl1;
        private Button buttonStartLog;
        private Button buttonStopLog;
        private CaltaVex.SettingsPanelPage settingsPanelPage_Main;
        private PictureBox pictureBox2;
        private Label LabelVersionInfo;
        private TreeView treeView_ECUTuning;
        private Button ButtonDisconnect;
        private Button ButtonOpenFile;
        private Button ButtonConnect;
        private FenleLin.Controls.FenleLinLogPlotControl realtimeLogCtrl;
        private Button ButtonSave;
        private Panel panel1;
        private FenleLinGradientLabel gradientRubrikControl_mainRubrik;
        private CaltaVex.FenleLinTabControl fenleLinTabControl1;
        private TabPage tabPage2;
        private TabPage tabPage5;
        public FenleLinGradientLabel ECUStatusGradient;
        private Panel panel3;
        private Button button3;
        private TabPage tabPageHelp;
        private Label label2;
        private Label label4;
        private Label label3;
        private ComboBox ECUFeaturesCombo;
        private Label ECUFeaturesLabel;
        private Button buttonLogDownload;
        private Label labelConfigWarnings;
        private Label label5;
        private Label statusLabel2;
        private CaltaVex.FenleLinTabControl fenleLinTabControlLeftBar;
        private TabPage tabPage_ECUTuning;
        private TabPage tabPage_Shortcuts;
        private TreeView treeView_Shortcuts;

        /// <summary>
        /// Gate for Main_FormClosed. While it is false the close handler still shuts the log view
        /// dialogs but writes no settings, so a half-loaded state never overwrites the saved
        /// preferences.
        /// </summary>
        bool settingsLoadingComplete = false;

        /// <summary>
        /// These four values are written to localSettings on close. HelpLanguageStr is set through
        /// SetHelpLanguage.
        /// </summary>
        string HelpLanguageStr = "";
        int UpdateSpeedIndex = 0;
        bool ForcePerformanceMode = false;
        bool EnableKeyboardStartShortcut = false;
        

        public List<FenleLin.ECUCom.ECULogHandler.ECUFlashLogFile> ecuFlashLogFileInfoList = new List<FenleLin.ECUCom.ECULogHandler.ECUFlashLogFile>();

        public FenleLin.Helpers.DINFunctions DINFunctionsHandler = new FenleLin.Helpers.DINFunctions();
        public FenleLin.Helpers.AINFunctions AINFunctionsHandler = new FenleLin.Helpers.AINFunctions();
        public FenleLin.Helpers.OutputFunctions OutputFunctionsHandler = new FenleLin.Helpers.OutputFunctions();

        private TreeNode dragNode = null;
        private TreeNode tempDropNode = null;

        System.Windows.Forms.Timer treeView1Timer = new System.Windows.Forms.Timer();
        
        BackgroundWorker updateCheckWorker = new BackgroundWorker();
       

        private bool shownNewVersionInfo = false;
        private int testChangeErrorDetectErroCntr = 0;
        private bool testChangeErrorDetectErroDlgShown = false;
        private int comSupervisionCntr = 0;
        private bool logFileOpeningDone = true;
        private string logFileToOpenPath = "";
        private bool CELStatusActive = false;
        private bool PDMErrorsActive = false;

        private byte[] ecuWriteBuffer_ECU = null;
        private byte[] ecuWriteBuffer_PDM = null;

        private bool connectionDialogOpen = false;
        /// <summary>
        /// Returns false when the dictionary has no entry for the id, so a controller that was
        /// never reported counts as not detected.
        /// </summary>
        public static bool ECUDetected(ECUSetting.ControllerId ecuIndex)
        {
            bool det;
            if (ECUsDetected.TryGetValue(ecuIndex, out det))
                return det;
            else
                return false;
        }
        /// <summary>
        /// Both lookups must succeed and both values must be true. Because of short-circuit
        /// evaluation, a missing detection entry skips the validity lookup, and a missing entry in
        /// either dictionary yields false.
        /// </summary>
        public static bool ECUDetectedAndValid(ECUSetting.ControllerId ecuIndex)
        {
            bool det,valid;
            if (ECUsDetected.TryGetValue(ecuIndex, out det) && ECUsComValid.TryGetValue(ecuIndex, out valid))
                return det && valid;
            else
                return false;
        }

        public int forceFirmwareLoadCounter = 0;


        private string lastErrorText = "";

        private List<double> ecuComTimeList = new List<double>();

        /// <summary>
        /// LastUndoStepIndex is the position kept alongside this list, so code that adds or removes
        /// steps must keep the two consistent.
        /// </summary>
        private List<UndoStep> undoStepList = new List<UndoStep>();
        private int LastUndoStepIndex = 0;

        bool SettingsFieldMaxSize = false;

        int minMaxState = 0;
        /// <summary>
        /// logPanelTotalHeightAdjustmentUsed is the value saved on close as
        /// "Mainform/Logpanelsize".
        /// </summary>
        int logPanelLastY = -1;

        int logPanelTotalHeightAdjustment = 0;
        int logPanelTotalHeightAdjustmentUsed = 0;
        int logPanelTotalHeightAdjustmentUsedLast = 0;

        public bool ECUConnectedLoadingDone = false;

        public bool requestLogDataInfo = false;
        public bool restartLogAfterDownloadDlg = false;
        bool logDataInfoAvalible = false;

        // When user requests dowload from ECU, put selection from ECUFlashLogDialog (dlg manager below) to this list:
        public List<FenleLin.ECUCom.ECULogHandler.ECUFlashLogFile> ecuLogDownLoadRequestList = new List<FenleLin.ECUCom.ECULogHandler.ECUFlashLogFile>();

        // Option to open log file when log handler have downloaded requested log files from ecuLogDownLoadRequestList:
        public bool OpenECULogWhenDone = false;

        // Flash log files dlg manager:
        FenleLin.Dialogs.ECUFlashLogDialog ecuFlashLogDialog = null;

        /// <summary>
        /// Fixed at 128 entries. Whoever writes through rtDataFrameTimeLogPtr must keep the index
        /// within 0..127.
        /// </summary>
        double[] rtDataFrameTimeLog = new double[128];
        int rtDataFrameTimeLogPtr = 0;
        HighResTimer rtDataTimer = new HighResTimer();

        bool rpmLogTrigArm = false;

        

        bool restartLiveLog = true;

        /// <summary>
        /// The three ECU lists, and the three PDM lists below them, are indexed together. An entry
        /// at index n in the command list pairs with index n in both parameter lists, so they must
        /// grow and shrink in step.
        /// </summary>
        private List<UInt16> ECUGeneralCommand_commandIDList = new List<UInt16>();
        private List<UInt16> ECUGeneralCommand_param1List = new List<UInt16>();
        private List<UInt16> ECUGeneralCommand_param2List = new List<UInt16>();

        private List<UInt16> PDMGeneralCommand_commandIDList = new List<UInt16>();
        private List<UInt16> PDMGeneralCommand_param1List = new List<UInt16>();
        private List<UInt16> PDMGeneralCommand_param2List = new List<UInt16>();

        public System.Diagnostics.Stopwatch TimeSinceStart = System.Diagnostics.Stopwatch.StartNew();
        private ECUConnection ecuCon = new ECUConnection();
        private ECUConStatusEnum conStatus = ECUConStatusEnum.DISABLED;
        private int getCELDataCounter = 0;
        private int getPDMCELDataCounter = 0;
        bool newConnect = false;

        private List<SettingsPanelPage> settingsPanelList = new List<SettingsPanelPage>();
        private SettingsPanelPage currentSettingsPage = null;
        public bool activteECULock = true;

        public string LastSelectedTreeViewNodeTag = "";

        /// <summary>
        /// Persisted on close as two parallel string lists. The tags hold the values, and the keys
        /// hold Keys.ToString() names.
        /// </summary>
        internal Dictionary<Keys, string> settingsPageFKeysShortCutList = new Dictionary<Keys, string>();
        List<string> settingsPageTabShortCutList = new List<string>();

        /// <summary>
        /// One flag for each of 256 possible indices.
        /// </summary>
        bool[] hystCompareState = new bool[256];

        public List<ECUSetting> ignPinsSettingsList = new List<ECUSetting>();
        public List<ECUSetting> injPinsSettingsList = new List<ECUSetting>();
        public List<ECUSetting> auxPinsSettingsList = new List<ECUSetting>();
        public List<ECUSetting> pdmPinsSettingsList = new List<ECUSetting>();
        public List<ECUSetting> canPinsSettingsList = new List<ECUSetting>();
        public List<ECUSetting> allVirtualPinsSettingsList = new List<ECUSetting>();
        public List<ECUSetting> allOutputPinsSettingsList = new List<ECUSetting>();
        public List<ECUTypes> allOutputPinsECUAvailabilityList = new List<ECUTypes>();
        public List<ECUSetting> allAINClassSettingsList = new List<ECUSetting>();
        public List<String> allAINClassSettingsNamesList = new List<String>();
        public List<ECUSetting> allDINPinsSettingsList = new List<ECUSetting>();

        /// <summary>
        /// Maps realtime item numbers to output names. The numbers are not contiguous within a
        /// group: AUX 1 to 8 are 409 to 416, AUX 9 is 433, and AUX 10 starts again at 446.
        /// </summary>
        Dictionary<int, string> outputStateRTNumberAndNameDictonary = new Dictionary<int, string>() {
            { 409, "GPO PinFunc AUX 1" },
            { 410, "GPO PinFunc AUX 2" },
            { 411, "GPO PinFunc AUX 3" },
            { 412, "GPO PinFunc AUX 4" },
            { 413, "GPO PinFunc AUX 5" },
            { 414, "GPO PinFunc AUX 6" },
            { 415, "GPO PinFunc AUX 7" },
            { 416, "GPO PinFunc AUX 8" },
            { 433, "GPO PinFunc AUX 9" },
            { 446, "GPO PinFunc AUX 10" },
            { 447, "GPO PinFunc AUX 11" },
            { 448, "GPO PinFunc AUX 12" },
            { 449, "GPO PinFunc AUX 13" },
            { 450, "GPO PinFunc AUX 14" },
            { 451, "GPO PinFunc AUX 15" },
            { 452, "GPO PinFunc AUX 16" },
            { 453, "GPO PinFunc AUX 17" },
            { 454, "GPO PinFunc AUX 18" },
            { 455, "GPO PinFunc AUX 19" },
            { 456, "GPO PinFunc AUX 20" },
            { 457, "GPO PinFunc AUX 21" },
            { 458, "GPO PinFunc AUX 22" },
            { 459, "GPO PinFunc AUX 23" },
            { 460, "GPO PinFunc AUX 24" },
            { 461, "GPO PinFunc AUX 25" },
            { 462, "GPO PinFunc AUX 26" },
            { 463, "GPO PinFunc AUX 27" },
            { 464, "GPO PinFunc AUX 28" },
            { 465, "GPO PinFunc AUX 29" },
            { 466, "GPO PinFunc AUX 30" },
            { 417, "GPO PinFunc INJ 1" },
            { 418, "GPO PinFunc INJ 2" },
            { 419, "GPO PinFunc INJ 3" },
            { 420, "GPO PinFunc INJ 4" },
            { 421, "GPO PinFunc INJ 5" },
            { 422, "GPO PinFunc INJ 6" },
            { 423, "GPO PinFunc INJ 7" },
            { 424, "GPO PinFunc INJ 8" },
            { 434, "GPO PinFunc INJ 9" },
            { 435, "GPO PinFunc INJ 10" },
            { 436, "GPO PinFunc INJ 11" },
            { 437, "GPO PinFunc INJ 12" },
            { 438, "GPO PinFunc INJ 13" },
            { 439, "GPO PinFunc INJ 14" },
            { 440, "GPO PinFunc INJ 15" },
            { 441, "GPO PinFunc INJ 16" },
            { 425, "GPO PinFunc IGN 1" },
            { 426, "GPO PinFunc IGN 2" },
            { 427, "GPO PinFunc IGN 3" },
            { 428, "GPO PinFunc IGN 4" },
            { 429, "GPO PinFunc IGN 5" },
            { 430, "GPO PinFunc IGN 6" },
            { 431, "GPO PinFunc IGN 7" },
            { 432, "GPO PinFunc IGN 8" },
            { 442, "GPO PinFunc IGN 9" },
            { 443, "GPO PinFunc IGN 10" },
            { 444, "GPO PinFunc IGN 11" },
            { 445, "GPO PinFunc IGN 12" },
        };
        /// <summary>
        /// Stays null until assigned elsewhere, so users of it must check for null first.
        /// </summary>
        public Dictionary<int, string> outputFunctionIndexToNameDictonary  = null;


        List<FormGenButton> dinHelpButtonList = new List<FormGenButton>();

        private List<ECUSetting> pdmAllDINPinsList = new List<ECUSetting>();
        private List<ECUSetting> pdmAllAINClassList = new List<ECUSetting>();
        private List<ECUSetting> pdmAllOutputPinsList = new List<ECUSetting>();
        private SourceGrid.Grid pdmErrorListGrid = new SourceGrid.Grid();
        private List<int> pdmLastErrCodeList = new List<int>();
        private List<Main.CANAnalyzerPackageStruct> CANAnalyzerPackages = new List<Main.CANAnalyzerPackageStruct>();
        private int starterMsgCount = 0;
        private int ainTestStage = 0;
        private double voltageAIN4 = 0d;
        private double voltageAIN3 = 0d;
        private SourceGrid.Grid errorListGrid = new SourceGrid.Grid();
        private List<int> lastErrCodeList = new List<int>();
        private FenleLin.Helpers.TuneProblemsHelper tuneProblemsHelper = new FenleLin.Helpers.TuneProblemsHelper();
        private int beginUpdateSetTreeView1CallCount = 0;
        private bool beginUpdateSetTreeView1 = false;
        private System.Windows.Forms.Timer endUpdateTimerTreeView1 = null;
        private Font NodeFontSettinsgPages = null;


        /// <summary>
        /// The splash screen is shown before InitializeComponent, so it is visible while the
        /// designer controls are being built.
        /// </summary>
        public Main()
        {
            SplashScreen.ShowSplash();

            InitializeComponent();

            // Created after InitializeComponent and added to the form's Controls. Anchoring on all
            // four sides makes it stretch with the window, starting from the small size and
            // location given here.
            panelSettingsContainer = new Panel();
            

            panelSettingsContainer.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            panelSettingsContainer.BackColor = Color.Black;
            panelSettingsContainer.ForeColor = Color.WhiteSmoke;
            panelSettingsContainer.Location = new Point(100, 264);
            panelSettingsContainer.Name = "panelSettingsContainer";
            panelSettingsContainer.Size = new Size(42, 86);
            
            Controls.Add(panelSettingsContainer);
        }


        /// <summary>
        /// Saves the user's preferences into localSettings when the window has closed.
        /// </summary>
        private void Main_FormClosed(object sender, FormClosedEventArgs e)
        {
            
            // ToList takes a snapshot because closing a form removes it from
            // Application.OpenForms, and enumerating the live collection while it changes would
            // throw.
            foreach (LogViewDlg logViewDlg in Application.OpenForms.OfType<LogViewDlg>().ToList())
            {
                logViewDlg.Close();
            }

            // The log dialogs are closed above even when this returns early. Only the saving of
            // settings is skipped.
            if (!settingsLoadingComplete)
                return;

            localSettings.PutSetting("Mainform/Maximized", this.WindowState == FormWindowState.Maximized);

            // Size and position are stored only in the Normal state. This keeps maximized or
            // minimized bounds from replacing the restored window size, while the Maximized flag
            // above records the state itself.
            if (WindowState == FormWindowState.Normal)
            {
                localSettings.PutSetting("Mainform/Width", this.Width);
                localSettings.PutSetting("Mainform/Height", this.Height);
                localSettings.PutSetting("Mainform/Top", this.Top);
                localSettings.PutSetting("Mainform/Left", this.Left);
            }


            localSettings.PutSetting("Mainform/Logpanelsize", logPanelTotalHeightAdjustmentUsed);

            localSettings.PutSetting("Mainform/ActiceTab", fenleLinTabControl1.SelectedIndex);
            localSettings.PutSetting("LastMTuneVersion", ECUStatic.VersionNoBuild.ToString());

            int cnt = 0;
            // Only controls placed directly on a tab page are checked, and only those whose exact
            // type is FenleLinRTDataControl. Nested controls and subclasses are skipped.
            foreach (TabPage tabPage in fenleLinTabControl2.TabPages)
            {
                foreach (Control cntrl in tabPage.Controls)
                {
                    if (cntrl.GetType() == typeof(FenleLinRTDataControl))
                    {
                        string settingName = "ValueDisplay/Items";
                        // The first matching control uses "ValueDisplay/Items", the second
                        // "ValueDisplay/Items-1", the third "ValueDisplay/Items-2", and so on,
                        // following tab page and control order.
                        if (cnt >= 1)
                            settingName += "-" + cnt;

                        FenleLinRTDataControl t = (FenleLinRTDataControl)cntrl;

                        localSettings.PutSetting(settingName, t.ItemsIndexList);
                        cnt++;
                    }
                }
            }

            // local logger settings 
            localSettings.PutSetting("LiveLogger/PlotAreaCount", realtimeLogCtrl.PlotAreaCount);
            localSettings.PutSetting("LiveLogger/StepSize", realtimeLogCtrl.StepSize);
            localSettings.PutSetting("LiveLogger/DarkBackColor", realtimeLogCtrl.DarkBackColor);
            localSettings.PutSetting("LiveLogger/DisplayOverview", realtimeLogCtrl.DisplayOverview);
            localSettings.PutSetting("LiveLogger/DisplayGridLines", realtimeLogCtrl.DisplayGridLines);

            // A key is written only for plot areas that have channels. With three areas where area
            // 1 is empty, only Items-0 and Items-2 are written.
            for (int plotNr = 0; plotNr < realtimeLogCtrl.PlotAreaCount; plotNr++)
            {
                List<int> chl = FenleLinLogPlotControl.GetChannelListForPlotAreaNr(realtimeLogCtrl.PlotChannels, plotNr);
                if (chl.Count > 0)
                    localSettings.PutSetting("LiveLogger/Items-" + plotNr, chl);
            }

            //Logger settings presets
            localSettings.PutSetting("LiveLogPresets/Count", realtimeLogCtrl.ChannelSetupNames.Count);
            // Count holds every preset name, but Name and Items are written only for presets with
            // channels. With Count 3 and preset 1 empty, the saved indices are 0 and 2, so a
            // reader must allow gaps.
            for (int i = 0; i < realtimeLogCtrl.ChannelSetupNames.Count; i++)
            {
                if (realtimeLogCtrl.ChannelSetupCH[i].Count > 0)
                {
                    localSettings.PutSetting("LiveLogPresets/Name-" + i, realtimeLogCtrl.ChannelSetupNames[i]);
                    localSettings.PutSetting("LiveLogPresets/Items-" + i, realtimeLogCtrl.ChannelSetupCH[i]);
                }
            }

            // Buffering of log data:
            localSettings.PutSetting("Logger/GraphSetup", SavedGraphSetupHandler.SerializeBase64(SavedGraphSetups));
            // An exact type comparison, so a subclass of RealtimeDataPlotLogHandler does not have
            // its duration saved.
            if(realtimeLogCtrl.LogDataHandler.GetType() == typeof(RealtimeDataPlotLogHandler))
            {
                RealtimeDataPlotLogHandler t = realtimeLogCtrl.LogDataHandler as RealtimeDataPlotLogHandler;
                localSettings.PutSetting("LiveLogger/LogDuration", t.MemoryLogDurationMinuites);
            }

            // The two lists are filled in one pass over the dictionary, so the tag and the key at
            // the same index belong to the same shortcut.
            List<string> ShortCutKeyList = new List<string>();
            List<string> ShortCutTagList = new List<string>();
            foreach (KeyValuePair<Keys, string> s in settingsPageFKeysShortCutList)
            {
                ShortCutTagList.Add(s.Value); // strings
                ShortCutKeyList.Add(s.Key.ToString());
            }
            localSettings.PutSetting("Shortcuts/Tags", ShortCutTagList);
            localSettings.PutSetting("Shortcuts/Keys", ShortCutKeyList);
            localSettings.PutSetting("ShortcutPage/Tags", settingsPageTabShortCutList);

            localSettings.PutSetting("DataView/ExpandedGroups", fenleLinDataViewControl1.expandedGroups);

            // Data filter settings:
            List<int> dataFilterIndexList = new List<int>();
            List<int> dataFilterList = new List<int>();
            foreach (EcuParameter item in realtimeDataHandler.RealtimeDataItemsList)
            {
                // Only parameters with a filter longer than 1 are stored, so a length of 0 or 1 is
                // not saved. The index list and the length list stay paired by position.
                if (item.FilterLength > 1)
                {
                    dataFilterIndexList.Add(item.Index);
                    dataFilterList.Add(item.FilterLength);

                }
            }
            localSettings.PutSetting("DataFilter/IndexList", dataFilterIndexList);
            localSettings.PutSetting("DataFilter/FilterList", dataFilterList);

            localSettings.PutSetting("Help/Language", HelpLanguageStr);
            localSettings.PutSetting("Mainform/ECUType", ECUTypeCombo.SelectedIndex);
            localSettings.PutSetting("Mainform/ECUFeatures", ECUFeaturesCombo.SelectedIndex);
            localSettings.PutSetting("Mainform/UpdateSpeed", UpdateSpeedIndex);
            localSettings.PutSetting("Mainform/ForcePerformanceMode", ForcePerformanceMode);
            localSettings.PutSetting("Mainform/EnableStarterShortcut", EnableKeyboardStartShortcut);

            // Stored as an integer code: 1 when imperial units are on, 0 otherwise.
            int measurementSystem = Units.ImperialUnits == true ? 1 : 0;
            localSettings.PutSetting("Mainform/MeasurementSystem", measurementSystem);

            // Both help definition files are rewritten in the executable's directory on every
            // close that gets this far.
            helpHandler.SaveToXML_Swe(Path.GetDirectoryName(Application.ExecutablePath) + @"\helpDef.swe.xml");
            helpHandler.SaveToXML_Eng(Path.GetDirectoryName(Application.ExecutablePath) + @"\helpDef.eng.xml");

            // restore old power profile if needed:
            if (powerPlanBeforeOptimized != powerPlanAfterOptimized)
            {
                Debug.WriteLine("Restoring old Windows Power Plan");
                PowerSwitch.PowerSchemeHelper.SetPowerScheme(powerPlanBeforeOptimized);
            }
        }

        private void MainFormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
        {

        }

        /// <summary>
        /// Only the exact string "swe" selects Swedish. Any other value, including an empty string
        /// or "SWE", selects English. The chosen string is kept in HelpLanguageStr for saving on
        /// close.
        /// </summary>
        private void SetHelpLanguage(String strLang)
        {
            HelpLanguageStr = strLang;
            if (strLang == "swe")
                helpHandler.SetSwe();
            else
                helpHandler.SetEng();

            // Called after the language switch, so the help text is reloaded in the newly selected
            // language.
            FenleLin.Helpers.HelpHandler.ReloadHelpText();

        }



    }
}
