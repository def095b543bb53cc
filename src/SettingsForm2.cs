/*
 * Main settings window for an ECU tuning program. It holds the state of the session: timers and
 * background workers, an ECUConnection, raw byte buffers for data blocks, per-controller settings
 * lists, splitter drag state and many static flags that all instances share. The constructor shows
 * a splash screen and builds the designer controls. It then applies the theme font, stores a log
 * file path under the application folder and docks a fill panel into rightPanel. Static helpers
 * answer per-controller questions from the shared ecuPresence and ecuVersionValid dictionaries and
 * map expansion-module ids to names and versions. Closing the form prepares the graph collection
 * and closes the help browser.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Calvato.Collections;
using FenleLin.ECUCom;
using SourceGrid;

public sealed partial class SettingsForm2 : Form {
    /// <summary>
    /// Win32 GetFocus returns the handle of the window that has keyboard focus on the calling
    /// thread's message queue, or zero when that thread owns no focused window; nint carries the
    /// native-sized handle.
    /// </summary>
    [DllImport("user32.dll", EntryPoint = "GetFocus", CharSet = CharSet.Auto)]
    internal static extern nint GetFocus();
    public FuelTableTuner DataSet = new FuelTableTuner();

    /// <summary>
    /// System.Timers.Timer raises Elapsed on a thread-pool thread unless a SynchronizingObject is
    /// set, so a handler that touches controls from it must marshal back to the UI thread.
    /// </summary>
    private System.Timers.Timer pollTimer;

    private System.Timers.Timer refreshTimer;

    /// <summary>
    /// Stays null until something assigns it, unlike statusWorker below, which is created with the
    /// form.
    /// </summary>
    private BackgroundWorker backgroundRefreshWorker;

    private EcuLogDownloader ecuSelector;
    public ECURealtimeDataHandler RealtimeData;

    public ECUSettingsHandler SettingsHandler;

    private ECUSettingsHandler BaselineSettings;

    private ProfileCatalog tuneData;

    private PresetLibrary presetLibrary;

    private PackageLoader gen1Firmware;

    private PackageLoader gen2Firmware;

    private PackageLoader pdmFirmware;

    private PackageLoader ecuSession;

    /// <summary>
    /// ConcurrentQueue lets one thread enqueue data blocks while another dequeues them without an
    /// explicit lock; TryDequeue simply returns false when the queue is empty.
    /// </summary>
    private ConcurrentQueue<ECUConnection.DataBlock> pendingDataQueue = new ConcurrentQueue<ECUConnection.DataBlock>();

    /// <summary>
    /// A private object instance that any lock statement in this class can use as its monitor
    /// without exposing it to outside code.
    /// </summary>
    private object ioLock = new object();

    /// <summary>
    /// The byte-array block buffers here and below start out null and hold no data until they are
    /// assigned.
    /// </summary>
    private byte[] ecuBlock48;

    private byte[] ecuBlock49;

    private byte[] ecuBlock56;

    private ValueStore DefaultTheme = new ValueStore();

    private byte[] ecuBlock50;

    private byte[] mainLogBlock;

    private byte[] pdm1LogBlock;

    private byte[] pdm2LogBlock;

    private byte[] tuneBlock60;

    /// <summary>
    /// Static, so one instance is shared by every SettingsForm2 and by any code that reaches it
    /// through the type.
    /// </summary>
    public static XmlSettings Logger;

    private EcuDataLabels nameLookup;

    private DataLogger DefaultLayout = new DataLogger();

    private LocalizationManager layoutManager = new LocalizationManager();

    public static Guid PrimaryGuid;

    public static Guid SecondaryGuid;

    private DataLogger2 loggingHelper;

    public bool IsActive;

    public List<EcuDataLoader.TableEntry> ExportedRecords = new List<EcuDataLoader.TableEntry>();

    /// <summary>
    /// The primary and secondary flags both start true and are read and written only through the
    /// GetFlagHhg/SetFlagHhg and GetFlagHhi/SetFlagHhi pairs shown below.
    /// </summary>
    private bool primaryFlag = true;

    /// <summary>
    /// Public static flags such as this one hold a single value for the whole process, so changing
    /// one from any form instance changes it for all of them.
    /// </summary>
    public static bool SharedFlagA = false;

    private bool secondaryFlag = true;

    public static bool SharedFlagB = false;

    /// <summary>
    /// Static backing for GetLogFilePath and SetLogFilePath; each new form overwrites it in its
    /// constructor, and every instance sees the latest value.
    /// </summary>
    private static string logFilePath;

    private string currentProfileName = string.Empty;

    public static bool IsTuningUnlocked = false;

    public ItemRegistry PageCatalog = new ItemRegistry();

    public ActuatorTable mapDataSource = new ActuatorTable();

    public SettingCatalog Catalog = new SettingCatalog();

    private bool isInitialized;

    public Panel ContentPanel;

    private int ViewMode;

    private bool IsLogging;

    private bool IsCompact;

    public SettingsCatalog Converter;

    private bool useTwoColumns;

    private EventHandler settingsChangedHandler;

    private int statusCounter;

    private int updateCounter;

    /// <summary>
    /// BackgroundWorker runs its DoWork handler on a thread-pool thread and raises
    /// RunWorkerCompleted on the context that called RunWorkerAsync.
    /// </summary>
    private BackgroundWorker statusWorker = new BackgroundWorker();

    private List<string> pendingMessages = new List<string>();

    private bool fileChanged = true;

    private string loadedFilePath = string.Empty;

    public static string settingsFilePath = string.Empty;

    public static bool ShowAdvancedMenu = false;

    private float fadeLevel;

    private bool isFadingIn = true;

    private bool isBlinkOn;

    private static bool isGen2Type = false;

    public static bool SuppressPrompts = false;

    private static bool isGlobalFlag = true;

    public static bool suppressPrompts = false;

    public static bool SuppressWarnings = false;

    private LogPageManager logPageManager;

    private bool allowUnlock;

    private byte[] ecuSettingsBuffer;

    private byte[] pdm1Command;

    private byte[] pdm2Command;

    private bool reconnectPending;

    private bool reconnectInProgress;

    private UpdateDialog versionPrompt;

    private MessageDialog promptDialog;

    public static bool AutoUpdateOnce = false;

    public static bool SkipUpdatePrompt = false;

    private List<string> promptedSerials = new List<string>();

    private bool ecuUpdateNeeded;

    private bool isSecondPanelHighlighted;

    private bool isThirdPanelHighlighted;

    private bool dialogSuppressed = true;

    private EventHandler settingsApplied;

    private ItemDescriptor activeTarget;

    private FirmwareUploadForm activeDialog;

    /// <summary>
    /// Static list of status messages, so each form instance shares the same log items.
    /// </summary>
    private static ListWithEvents<StatusMessage> LogItems = new ListWithEvents<StatusMessage>();

    private List<double> loopTimes = new List<double>();

    private SampleChartForm floatingWatchWindow;

    private SpinnerContextMenu connectionPanel;

    private List<SettingsSnapshot> undoHistory = new List<SettingsSnapshot>();

    private int undoIndex;

    private bool detailsVisible;

    private int pageToggleIndex;

    private EventHandler settingsChangedHandler2;

    private int activeIndex;

    private bool leftSplitterDragging;

    private Point leftSplitterStartCursor;

    private float leftSplitterStartHeight;

    private float minimumGaugeWidth;

    public List<EcuDataLoader.TableEntry> LogFileQueue = new List<EcuDataLoader.TableEntry>();

    private bool lowerSplitterDragging;

    private Point lowerSplitterStartCursor;

    private float lowerSplitterStartHeight;

    private bool columnSplitterDragging;

    private Point columnSplitterStartCursor;

    private float columnSplitterStartWidth;

    private EventHandler ReadCompleted;

    private EventHandler SettingsLoaded;

    private EventHandler RealtimeStarted;
    /// <summary>
    /// Fixed at 128 samples; any index into it, such as loggingSampleIndex, must stay within 0 to
    /// 127 or an IndexOutOfRangeException follows.
    /// </summary>
    private double[] loggingRateSamples = new double[128];

    private HighResTimer loggingStopwatch = new HighResTimer();

    private bool wasPausedBeforeDisconnect = true;

    private EventHandler LogSaved;

    private EventHandler ConnectionLost;

    private EventHandler ErrorRaised;

    private EventHandler updateHandler;

    public bool SettingsChanged;

    public bool appendMode;

    /// <summary>
    /// Static cache shared across instances; a settings list placed here outlives any one form.
    /// </summary>
    private static List<ECUSetting> settingsCache = new List<ECUSetting>();

    public bool IsFallbackPending;

    public bool IsVersionRequested;

    private List<AppUtilities.ChannelKey> pendingCommands = new List<AppUtilities.ChannelKey>();

    private bool exportDone;

    /// <summary>
    /// Stopwatch.StartNew starts timing when the field initializers run, which is before the
    /// constructor body, so elapsed time also counts the splash and InitializeComponent.
    /// </summary>
    public Stopwatch Uptime = Stopwatch.StartNew();
    /// <summary>
    /// Each form instance creates its own connection object during construction.
    /// </summary>
    private ECUConnection connection = new ECUConnection();

    private LogExportForm plotWindow;

    private List<DataPanel> pages = new List<DataPanel>();

    /// <summary>
    /// These four static feature flags all start false and stay false until something sets them.
    /// </summary>
    public static bool HasFeatureBit64 = false;

    public static bool HasFeatureBit2 = false;

    public static bool HasFeatureBit4 = false;

    public static bool HasFeatureBit8 = false;

    public bool reopenFileOnLoad;

    public string currentFileName = string.Empty;

    /// <summary>
    /// Keys values include modifier bits, so a key pressed with Ctrl and the same key without it
    /// are separate dictionary entries.
    /// </summary>
    public Dictionary<Keys, string> hotkeyBindings = new Dictionary<Keys, string>();

    public List<string> defaultLabels = new List<string>();

    private int loggingSampleIndex;

    private bool pauseLoggingAtHighRpm;

    private EventHandler closingHandler;

    public static string StatusText = string.Empty;

    private bool PollingActive;

    private DataPanel activePanel;

    private ConnectionState connectionState;

    private ConnectionState previousState;

    private int mainPollCounter;

    private int pdm1PollCounter;

    private int pdm2PollCounter;

    private int tuneCounter;

    private bool connectedOnce;

    private TreeViewAction lastTreeAction;

    private bool pendingCommandSend;

    private TreeNode rootNode;

    private int pendingCommandCount;

    /// <summary>
    /// Starts at DateTime.MinValue, so the elapsed time from it to any real clock reading is very
    /// large until the field is first set.
    /// </summary>
    private DateTime lastUpdateTime = DateTime.MinValue;
    public static FenleLin.Controls.LogPlotControl.SavedGraphSetupHandler savedGraphSetup = new FenleLin.Controls.LogPlotControl.SavedGraphSetupHandler();

    public static string currentHelpTopic = string.Empty;

    /// <summary>
    /// One flag for each of the 256 possible indexes from 0 to 255; all start false.
    /// </summary>
    private bool[] latchStates = new bool[256];

    private static EventHandler<bool> globalFlagChanged;

    public List<ECUSetting> primarySettings = new List<ECUSetting>();

    public List<ECUSetting> secondarySettings = new List<ECUSetting>();

    /// <summary>
    /// Static map from controller id to the version structure reported for it, shared by all
    /// instances.
    /// </summary>
    private static Dictionary<ECUSetting.ControllerId, ECUConnection.ECUVersionStruct> ecuVersions = new Dictionary<ECUSetting.ControllerId, ECUConnection.ECUVersionStruct>();

    public List<ECUSetting> ExtraSettings = new List<ECUSetting>();

    public List<ECUSetting> Pdm1Settings = new List<ECUSetting>();

    public List<ECUSetting> Pdm2Settings = new List<ECUSetting>();

    public List<ECUSetting> SharedSettings = new List<ECUSetting>();

    public List<ECUSetting> IndexSettings = new List<ECUSetting>();

    private static EventHandler changeHandlers;

    private int changeCount;

    public List<ECUSetting> AllSettings = new List<ECUSetting>();

    /// <summary>
    /// Static presence map read by IsTrueForBool and IsEnabledForBoth; a controller with no entry
    /// counts as not present.
    /// </summary>
    private static Dictionary<ECUSetting.ControllerId, bool> ecuPresence = new Dictionary<ECUSetting.ControllerId, bool>();

    public List<ECUSettingsHandler.ECUTypes> EcuTypes = new List<ECUSettingsHandler.ECUTypes>();

    /// <summary>
    /// Checked together with ecuPresence by IsEnabledForBoth; both entries must exist and be true
    /// for that method to return true.
    /// </summary>
    private static Dictionary<ECUSetting.ControllerId, bool> ecuVersionValid = new Dictionary<ECUSetting.ControllerId, bool>();

    public List<ECUSetting> FuelSettings = new List<ECUSetting>();

    public List<ECUSetting> BoostSettings = new List<ECUSetting>();

    /// <summary>
    /// Maps numeric channel ids to display strings fetched through StringLookup when each form is
    /// built; the keys fall in 409 to 466 and 1218 to 1229 and are not listed in order. A
    /// collection initializer calls Add for each pair, so a repeated key would throw
    /// ArgumentException and abort construction of the form.
    /// </summary>
    private Dictionary<int, string> ChannelNames = new Dictionary<int, string> {
        {
            409,
            StringLookup.GetString(-766479988)
        },
        {
            410,
            StringLookup.GetString(-766479980)
        },
        {
            411,
            StringLookup.GetString(-766479940)
        },
        {
            412,
            StringLookup.GetString(-766479804)
        },
        {
            413,
            StringLookup.GetString(-766479764)
        },
        {
            414,
            StringLookup.GetString(-766479756)
        },
        {
            415,
            StringLookup.GetString(-766154286)
        },
        {
            416,
            StringLookup.GetString(-766479844)
        },
        {
            433,
            StringLookup.GetString(-766003030)
        },
        {
            446,
            StringLookup.GetString(-766479836)
        },
        {
            447,
            StringLookup.GetString(-766479667)
        },
        {
            448,
            StringLookup.GetString(-766479658)
        },
        {
            449,
            StringLookup.GetString(-766479617)
        },
        {
            450,
            StringLookup.GetString(-766479720)
        },
        {
            451,
            StringLookup.GetString(-766479711)
        },
        {
            452,
            StringLookup.GetString(-766479542)
        },
        {
            453,
            StringLookup.GetString(-766479533)
        },
        {
            454,
            StringLookup.GetString(-766479492)
        },
        {
            455,
            StringLookup.GetString(-766479611)
        },
        {
            456,
            StringLookup.GetString(-766479570)
        },
        {
            457,
            StringLookup.GetString(-766479561)
        },
        {
            458,
            StringLookup.GetString(-766479408)
        },
        {
            459,
            StringLookup.GetString(-766479367)
        },
        {
            460,
            StringLookup.GetString(-766479486)
        },
        {
            461,
            StringLookup.GetString(-766479445)
        },
        {
            462,
            StringLookup.GetString(-766479436)
        },
        {
            463,
            StringLookup.GetString(-766479267)
        },
        {
            464,
            StringLookup.GetString(-766479258)
        },
        {
            465,
            StringLookup.GetString(-766479345)
        },
        {
            466,
            StringLookup.GetString(-766479320)
        },
        {
            417,
            StringLookup.GetString(-766479311)
        },
        {
            418,
            StringLookup.GetString(-766479143)
        },
        {
            419,
            StringLookup.GetString(-766479135)
        },
        {
            420,
            StringLookup.GetString(-766479223)
        },
        {
            421,
            StringLookup.GetString(-766479215)
        },
        {
            422,
            StringLookup.GetString(-766479175)
        },
        {
            423,
            StringLookup.GetString(-766479039)
        },
        {
            424,
            StringLookup.GetString(-766478999)
        },
        {
            434,
            StringLookup.GetString(-766478991)
        },
        {
            435,
            StringLookup.GetString(-766479079)
        },
        {
            436,
            StringLookup.GetString(-766479070)
        },
        {
            437,
            StringLookup.GetString(-766478901)
        },
        {
            438,
            StringLookup.GetString(-766478892)
        },
        {
            439,
            StringLookup.GetString(-766478851)
        },
        {
            440,
            StringLookup.GetString(-766478970)
        },
        {
            441,
            StringLookup.GetString(-766478929)
        },
        {
            425,
            StringLookup.GetString(-766478776)
        },
        {
            426,
            StringLookup.GetString(-766478768)
        },
        {
            427,
            StringLookup.GetString(-766478728)
        },
        {
            428,
            StringLookup.GetString(-766478848)
        },
        {
            429,
            StringLookup.GetString(-766478808)
        },
        {
            430,
            StringLookup.GetString(-766478800)
        },
        {
            431,
            StringLookup.GetString(-766478632)
        },
        {
            432,
            StringLookup.GetString(-766478624)
        },
        {
            442,
            StringLookup.GetString(-766478712)
        },
        {
            443,
            StringLookup.GetString(-766478704)
        },
        {
            444,
            StringLookup.GetString(-766478663)
        },
        {
            445,
            StringLookup.GetString(-766478526)
        },
        {
            1218,
            StringLookup.GetString(-766478485)
        },
        {
            1219,
            StringLookup.GetString(-766478473)
        },
        {
            1220,
            StringLookup.GetString(-766478573)
        },
        {
            1221,
            StringLookup.GetString(-766478529)
        },
        {
            1222,
            StringLookup.GetString(-766478373)
        },
        {
            1223,
            StringLookup.GetString(-766478361)
        },
        {
            1224,
            StringLookup.GetString(-766478461)
        },
        {
            1225,
            StringLookup.GetString(-766478417)
        },
        {
            1226,
            StringLookup.GetString(-766478261)
        },
        {
            1227,
            StringLookup.GetString(-766478249)
        },
        {
            1228,
            StringLookup.GetString(-766478220)
        },
        {
            1229,
            StringLookup.GetString(-766478319)
        }
    };
    /// <summary>
    /// Each of these three arrays has two slots that start null; the List objects must be created
    /// before any element is used, or a NullReferenceException follows.
    /// </summary>
    private List<ECUSetting>[] PdmSettingsPrimary = new List<ECUSetting>[2];

    private List<ECUSetting>[] PdmSettings = new List<ECUSetting>[2];

    private List<ECUSetting>[] PdmSettingsSecondary = new List<ECUSetting>[2];
    private List<AutoSizeButton> autoSizeButtons = new List<AutoSizeButton>();

    private List<ChannelEntry> channelEntries = new List<ChannelEntry>();

    /// <summary>
    /// The SourceGrid grid is created with the form, but it only appears on screen once it is added
    /// to a container's Controls.
    /// </summary>
    private Grid dataGrid = new Grid();

    private List<int> lastChannelIds = new List<int>();

    private SettingsValidator logger = new SettingsValidator();

    public List<LogPlotForm> ChildWindows = new List<LogPlotForm>();

    private TreeNode firstTreeNode;

    private TreeNode pdm2Node;

    private int RemainingPolls;

    public Label TitleLabel;

    private SettingComboBox2 parameterPanel;

    private int pageIndex;

    private TreeNode statusNode;

    private System.Timers.Timer stepTimer;

    private int stepIndex;

    private StreamWriter logWriter;

    private double sweepOffset;

    private double sweepLevel;

    private TreeNode blinkingTreeNode;

    private EventHandler refreshed;

    private int tickCount;

    private bool isUpdating;

    /// <summary>
    /// Unlike the System.Timers timers, this Windows Forms timer raises Tick on the UI thread
    /// through the message loop, so its handler can touch controls directly.
    /// </summary>
    private System.Windows.Forms.Timer pollTimer3;

    /// <summary>
    /// A second thread-pool timer with the same threading rule as pollTimer.
    /// </summary>
    private System.Timers.Timer pollTimer2;

    private bool pollActive;

    private int idleCount;

    private bool isIdle;

    private int cycleCounter;

    private bool pendingNodeSelect;

    private bool pendingNodeExpand;

    private bool infoPending;

    private Font treeFont;

    private bool oldVersionWarned;

    private bool newerFirmware;

    private bool clockSynced;

    /// <summary>
    /// Designer container that holds components such as the tooltip and help provider so the form
    /// can dispose of them together.
    /// </summary>
    private IContainer components;

    private ToolTip infoToolTip;

    public PictureBox logoPictureBox;

    private Label label1;

    private HelpProvider helpProvider;

    private PictureBox pictureBox1;

    public RoundedGradientLabel StatusLabel;

    private Label label2;

    private Label label3;

    private Panel panel1;

    private StyledTabControl styledTabControl1;

    private TabPage tabPage1;

    private Splitter splitter1;

    private DataChartControl dataChartControl1;

    private TabPage tabPage2;

    private ChannelListControl channelListControl1;

    private TabPage tabPage3;

    private Label label4;

    private Label label5;

    private Label label6;

    private Label label7;

    private Splitter splitter2;

    private Panel panel2;

    private DataPanel dataPanel1;

    private SettingComboBox2 settingCombo1;

    private Label label8;

    private SettingComboBox2 settingCombo2;

    private Label label9;

    private LinkLabel linkLabel1;

    private Label label10;

    private Splitter splitter3;

    private Panel panel3;

    private StyledTabControl styledTabControl2;

    private TabPage tabPage4;

    private TreeView settingsTreeView;

    private TabPage tabPage5;

    private TreeView channelTreeView;

    private Panel panel4;

    private LinkedTextControl linkedTextControl1;

    private StyledTabControl styledTabControl3;

    private TabPage tabPage6;

    private TableLayoutPanel mainLayout;

    private StyledTabControl tabControl;

    private TabPage tabPage7;

    private StyledTabControl channelTabControl;

    private TabPage tabPage8;

    private DataChartControl graphCollection;

    private TabPage tabPage9;

    private ChannelListControl displayPanel;

    private TabPage tabPage10;

    private Label label11;

    private Label label12;

    private Label label13;

    private Label label14;

    private StyledTabControl bottomStatusLabel;

    private TabPage tabPage11;

    private ScrollableTreeView navigationTree;

    private TabPage tabPage12;

    private TreeView diagnosticsTreeView;

    private DataPanel detailControl;

    private Label label15;

    private SettingComboBox2 featureSelector;

    private Label featureLabel;

    private SettingComboBox2 ecuTypeSelector;

    private Label ecuTypeLabel;

    private LinkLabel linkLabel2;

    private Label versionLabel;

    private Panel leftPanel;

    private Panel rightPanel;

    private Panel leftPanel2;

    private Panel panel5;

    private Panel lowerSplitterPanel;

    private Panel panel6;

    private Panel panel7;

    private Panel panel8;

    private TableLayoutPanel tableLayoutPanel1;

    private Panel panel9;

    private Button button1;

    private Button button2;

    private Button primaryOverlayButton;

    private Button button3;

    private Button menuButton;

    private Button actionButton;

    private Button tertiaryOverlayButton;

    private Button backgroundPanel;

    private Button button4;
    /// <summary>
    /// Construction order matters: the splash screen comes first, the designer controls are built
    /// next, and the content panel is then added to rightPanel, which this code expects
    /// InitializeComponent to have created.
    /// </summary>
    public SettingsForm2() {
        SplashScreen.ShowSplash();
        InitializeComponent();
        // Controls that do not set their own Font inherit the form's font, so this applies the
        // small theme font across the designer layout.
        Font = ThemeApplier.Fonts.SmallFont;
        // Path.Combine joins the startup folder and the looked-up file name, and the result goes
        // into the static log path that every instance shares.
        SetLogFilePath(Path.Combine(Application.StartupPath, StringLookup.GetString(-766119460)));
        // Set after InitializeComponent, so it overrides any scaling mode the designer code
        // assigned.
        AutoScaleMode = AutoScaleMode.Dpi;
        ContentPanel = new Panel();
        ContentPanel.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
        ContentPanel.BackColor = Color.Transparent;
        ContentPanel.ForeColor = Color.WhiteSmoke;
        ContentPanel.Location = new Point(100, 264);
        ContentPanel.Name = StringLookup.GetString(-766478274);
        ContentPanel.Size = new Size(42, 86);
        // With DockStyle.Fill the panel takes the whole client area of its parent, so the Location
        // and Size set above are replaced once it is added to rightPanel.
        ContentPanel.Dock = DockStyle.Fill;
        rightPanel.Controls.Add(ContentPanel);
    }

    /// <summary>
    /// Before the window closes, the graph collection gets its default page and the help browser is
    /// closed, in that order.
    /// </summary>
    protected override void OnFormClosing(FormClosingEventArgs e) {
        graphCollection.EnsureDefaultPage();
        HelpBrowserForm.CloseBrowser();
    }

    /// <summary>
    /// Static accessor pair for the shared log path; SetLogFilePath replaces the value for every
    /// instance.
    /// </summary>
    private static string GetLogFilePath() {
        return logFilePath;
    }

    private static void SetLogFilePath(string e) {
        logFilePath = e;
    }

    /// <summary>
    /// Returns the primary flag, which starts true.
    /// </summary>
    public bool GetFlagHhg()
    {
        return this.primaryFlag;
    }

    /// <summary>
    /// Overwrites the primary flag with no validation or notification.
    /// </summary>
    public void SetFlagHhg(bool e)
    {
        this.primaryFlag = e;
    }

    /// <summary>
    /// Returns the secondary flag, which also starts true.
    /// </summary>
    public bool GetFlagHhi()
    {
        return this.secondaryFlag;
    }

    public void SetFlagHhi(bool e)
    {
        this.secondaryFlag = e;
    }

    /// <summary>
    /// Opens the help browser at the static currentHelpTopic, so it shows whatever topic was last
    /// stored there.
    /// </summary>
    public static void FlushLogDefault() {
        HelpBrowserForm.ShowPage(currentHelpTopic);
    }

    /// <summary>
    /// Opens the help browser at the given topic string.
    /// </summary>
    public static void FlushLog(string e) {
        HelpBrowserForm.ShowPage(e);
    }

    /// <summary>
    /// Looks up the shared presence map. For example, an id never added returns false, and an id
    /// stored as true returns true.
    /// </summary>
    public static bool IsTrueForBool(ECUSetting.ControllerId e) {
        if (ecuPresence.TryGetValue(e, out var value)) {
            return value;
        }
        return false;
    }

    /// <summary>
    /// Needs entries in both ecuPresence and ecuVersionValid. If an id is present (true) but has no
    /// version-valid entry, the &amp;&amp; short-circuits and the method returns false.
    /// </summary>
    public static bool IsEnabledForBoth(ECUSetting.ControllerId e) {
        if (ecuPresence.TryGetValue(e, out var value) && ecuVersionValid.TryGetValue(e, out var value2)) {
            return value && value2;
        }
        return false;
    }

    /// <summary>
    /// Six controller ids (EXP1 to EXP4, Egt1 and Egt2) have their own names; every other id falls
    /// through to one shared default string.
    /// </summary>
    public static string GetExpModuleName(ECUSetting.ControllerId e) {
        switch (e) {
            case ECUSetting.ControllerId.EXP1:
                return StringLookup.GetString(-766478117);
            case ECUSetting.ControllerId.EXP2:
                return StringLookup.GetString(-766478108);
            case ECUSetting.ControllerId.EXP3:
                return StringLookup.GetString(-766478195);
            case ECUSetting.ControllerId.EXP4:
                return StringLookup.GetString(-766478186);
            case ECUSetting.ControllerId.Egt1:
                return StringLookup.GetString(-766478145);
            case ECUSetting.ControllerId.Egt2:
                return StringLookup.GetString(-766478014);
            default:
                return StringLookup.GetString(-766094640);
        }
    }

    /// <summary>
    /// Returns true on every path. For EXP1 to EXP4 it reads both the module version and the code
    /// from SettingsHandler; for any other id, Egt1 and Egt2 included, exp stays an empty Version
    /// (0.0) and code keeps 8208.
    /// </summary>
    public bool TryGetExpModuleVersion(ECUSetting.ControllerId e, out Version exp, out int code) {
        // Both out values get defaults first, so they are assigned even when the switch below
        // matches no case.
        code = 8208;
        exp = new Version();
        // Each EXP case reads the version property and a setting looked up by name, so
        // SettingsHandler must be non-null here or a NullReferenceException is thrown.
        switch (e) {
            case ECUSetting.ControllerId.EXP1:
                exp = SettingsHandler.ExpModule1Version;
                code = SettingsHandler[StringLookup.GetString(-766358559)].ValueIntNoScaleNativeUnit;
                break;
            case ECUSetting.ControllerId.EXP2:
                exp = SettingsHandler.ExpModule2Version;
                code = SettingsHandler[StringLookup.GetString(-766358647)].ValueIntNoScaleNativeUnit;
                break;
            case ECUSetting.ControllerId.EXP3:
                exp = SettingsHandler.ExpModule3Version;
                code = SettingsHandler[StringLookup.GetString(-766358639)].ValueIntNoScaleNativeUnit;
                break;
            case ECUSetting.ControllerId.EXP4:
                exp = SettingsHandler.ExpModule4Version;
                code = SettingsHandler[StringLookup.GetString(-766358599)].ValueIntNoScaleNativeUnit;
                break;
        }
        // The result does not depend on the id, so callers must check exp and code to tell an
        // unmatched id apart from a real module.
        return true;
    }
}
