/*
 * Shows the selected table of a setting's dynamic table as a rotatable 3D surface, lets the user
 * select and edit its cells by key and context menu, and tracks live channel values with markers.
 * InitializeComponent builds the controls. The chart's Load handler then tunes the chart per
 * setting name, wires the menus and starts an 80 ms timer. RealtimeData_Update sets
 * isAutoRefreshOn, and while that holds each tick runs UpdateLiveMarker. Edits write cells of
 * edt()[GetSelectedTable()] and call SendLoadedEvent and SendChangedEvent; the SettingLoaded and
 * SettingChanged subscribers added on Load call RefreshIfEnabled. Every handler shares the one
 * ChartState in state.
 */
using FenleLin.ECUCom;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using CrossingChartsLibrary;

/// <summary>
/// The control's own painting is empty, so everything visible comes from chartPanel and its
/// children. Behaviour is driven by WinForms events, the refresh timer and key-repeat callbacks,
/// which coordinate only through the fields of state.
/// </summary>
public sealed class TableChartControl : UserControl, IChartHost
{
    /// <summary>
    /// Per-instance view state that event handlers, the refresh timer, the Load handler and
    /// KeyNavigationHandler read and write. It has no logic of its own, so each field's meaning
    /// comes from the methods that use it.
    /// </summary>
    public sealed class ChartState
    {
        /// <summary>
        /// Set to true only at the end of the chart's Load handler. Until then RedrawChart,
        /// UpdateLiveMarker, RealtimeData_Update and OnEcuValueChanged return early, so nothing
        /// reads the setting before the axes and limits are configured.
        /// </summary>
        public bool isInitialized;
        /// <summary>
        /// Paint counter shown in the debug box; Chart_Paint bumps it only while that box is
        /// visible and wraps it to 0 on reaching short.MaxValue.
        /// </summary>
        public short counter;
        public int spareCounter;
        /// <summary>
        /// The eight angle limits are set per setting name in the Load handler. Chart_BeginPaint
        /// and the vertical-rotation menu clamp chart rotation to them, using the Normal set when
        /// invertXAxis is false and the Inverted set when it is true.
        /// </summary>
        public float yAngleMaxNormal;
        public float yAngleMinNormal;
        public float xAngleMinNormal;
        public float xAngleMaxNormal;
        public float yAngleMaxInverted;
        public float yAngleMinInverted;
        public float xAngleMinInverted;
        public float xAngleMaxInverted;
        /// <summary>
        /// When true, UpdateLiveMarker starts the live marker label with the formatted X and Z
        /// channel values. ValueLabels_CheckedChanged and RedrawChart copy it from the static
        /// ShowMarkerLabels preference.
        /// </summary>
        public bool showMarkerLabelsFlag;
        public bool spareFlagA;
        /// <summary>
        /// Mirrors quickSelectMenuItem while live data is flowing. Either this or ctrlHeld makes
        /// UpdateLiveMarker drive the selection as a grown block around the live cell.
        /// </summary>
        public bool followCursor;
        public bool hasAutoSelect;
        public int spareIntA;
        public bool isChartActive;
        /// <summary>
        /// Number of surface cells, X length times Z length, set on every full rebuild in
        /// RedrawChart. For a 16 by 12 table it is 192, and GrowSelection stops once the selection
        /// reaches it.
        /// </summary>
        public int totalCellCount;
        /// <summary>
        /// Set by the PreviewKeyDown handler on Control or Space while live data runs, and cleared
        /// on key-up of ControlKey or Space.
        /// </summary>
        public bool ctrlHeld;
        /// <summary>
        /// Ring position from 0 to 9 into traceDurations; UpdateLiveMarker advances it after each
        /// timing sample.
        /// </summary>
        public int traceIndex;
        public int spareIndexB;
        /// <summary>
        /// Cached pixel width of the live marker label. Zero forces UpdateLiveMarker to measure the
        /// label again on its next run.
        /// </summary>
        public float labelWidth;
        public bool labelNeedsRefresh;
        public bool invertXAxis;
        /// <summary>
        /// True while the live marker owns the selection. Every KeyNavigationHandler move, grow,
        /// reduce and table step does nothing while it is set, so keyboard edits cannot fight the
        /// follow mode.
        /// </summary>
        public bool isDragSelecting;
        /// <summary>
        /// Gate for live updates: RealtimeData_Update sets it only when the chart is initialized,
        /// enabled, visible and active, and a disconnect clears it. The timer calls
        /// UpdateLiveMarker only while it is true.
        /// </summary>
        public bool isAutoRefreshOn;
        /// <summary>
        /// Set by SmoothSelection and cleared on key-up of S. FillSelection checks it, so a held S
        /// with key repeat smooths only once per press.
        /// </summary>
        public bool isCopyPending;
        /// <summary>
        /// Created in the Load handler inside the components container, so Dispose releases it with
        /// the other components.
        /// </summary>
        public Timer refreshTimer;
        /// <summary>
        /// The chartPanel VisibleChanged handler hides the chart when this is set and shows it when
        /// clear, flipping it each time; Chart_Enter and Chart_Leave also write it.
        /// </summary>
        public bool isVisibleLatched;
        /// <summary>
        /// Guards the H and V keys so that a repeating key does not start a second interpolation;
        /// the interpolation methods clear it when done, and Chart_KeyUp clears it on release.
        /// </summary>
        public bool isInterpolatingH;
        public bool isInterpolatingV;
        /// <summary>
        /// Toggled with T only while the sequence change item is checked. While set,
        /// UpdateLiveMarker applies autotune deltas to the selected table every few calls.
        /// </summary>
        public bool isLocked;
        /// <summary>
        /// Counts UpdateLiveMarker calls while isLocked holds. Deltas are applied once the count
        /// exceeds pointSizeSetting, and the count then restarts.
        /// </summary>
        public int ticksBeforeRefresh;
        public int updateTicks;
        /// <summary>
        /// Weighted sum of both axis breakpoint arrays from the last RedrawChart. A differing sum
        /// means the axes changed and forces a full series rebuild.
        /// </summary>
        public double lastDataSum;
        /// <summary>
        /// Weighted sum of the ecy() values from the last UpdateTableList call. Starting at 0
        /// guarantees that the first call builds the buttons.
        /// </summary>
        public double lastTableSum;
        /// <summary>
        /// Written by each timer tick from the parent controller's display mode; UpdateTableList
        /// shows the table list box only while it is true.
        /// </summary>
        public bool isTableListVisible;
        public bool spareFlagB;
        /// <summary>
        /// Rectangle stored by RestoreSelection. RedrawChart selects it again after a rebuild when
        /// the chart held no selection, looping rows over series and columns over items.
        /// </summary>
        public int rangeMinCol;
        public int rangeMinRow;
        public int rangeMaxCol;
        public int rangeMaxRow;
        /// <summary>
        /// Anchor cell of the selection, with X as the series (ecx) index and Z as the item (ecw)
        /// index. Starts at (1, 1) and is added to the chart on Load.
        /// </summary>
        public int selectedX = 1;
        public int selectedZ = 1;
        /// <summary>
        /// Value steps for W and Q with Ctrl, with no modifier and with Shift. KeyNavigationHandler
        /// multiplies each by the setting's Scale times 10 before applying it.
        /// </summary>
        public double zoomStepCtrl = 0.1;
        public double zoomStepNormal = 1;
        public double zoomStepShift = 5.0d;
        /// <summary>
        /// While false, RefreshIfEnabled and RedrawChart skip redrawing. Edit routines clear it
        /// around batches of cell writes so the setting events they fire do not redraw once per
        /// cell.
        /// </summary>
        public bool isRefreshEnabled = true;
        public string unitX = string.Empty;
        public string unitZ = string.Empty;
        /// <summary>
        /// GrowSelection grows the selection only while it holds fewer than this many cells.
        /// </summary>
        public int maxSelectionCount = 120;
        /// <summary>
        /// The value 32000 means no extra channel. Any other value makes UpdateEcuMarker append
        /// ecuConnection.GetValue of this channel to marker 0's label; the Load handler sets it per
        /// setting name.
        /// </summary>
        public int valueChannelId = 32000;
        public Font labelFont = new Font(StringLookup.GetString(-766021353), 12F, FontStyle.Bold, GraphicsUnit.Point);
        public int secondaryMarkerSize = 10;
        public Color normalMarkerColor = Color.Blue;
        public int primaryMarkerSize = 10;
        public Color primaryMarkerColor = Color.Red;
        public Color labelTextColor = Color.Black;
        public Color labelBackColor = Color.WhiteSmoke;
        public Color labelBorderColor = Color.Transparent;
        public Color highlightColor = Color.DarkSlateGray;
        public Color spareColorA = Color.Blue;
        public Color outOfRangeColor = Color.Red;
        public Color selectionMarkerColor = Color.Yellow;
        public Color labelFillColor = Color.Blue;
        public Color labelShadowColor = Color.Transparent;
        public Color lockedCellColor = Color.DarkRed;
        public Color markedCellColor = Color.Blue;
        public Color traceColor = Color.Blue;
        /// <summary>
        /// Last ten QuickRefresh times in milliseconds, averaged into averageTimeLabel. Slots start
        /// at zero, so the average reads low until ten samples exist.
        /// </summary>
        public float[] traceDurations = new float[10];
        /// <summary>
        /// The four cells around the live point, written by UpdateLiveMarker on each run in the
        /// same corner order as its local arrays.
        /// </summary>
        public int[] selectedItemsX = new int[4];
        public int[] selectedItemsZ = new int[4];
        /// <summary>
        /// Set to 4, 8 or 12 by the min step menu. UpdateLiveMarker uses it as the tick threshold
        /// for locked autotune, so larger values apply deltas less often.
        /// </summary>
        public int pointSizeSetting = 8;
        /// <summary>
        /// Set to 1, 2 or 3 by the max step menu and passed to GetAutotuneDeltas on each locked
        /// autotune pass.
        /// </summary>
        public int modeSetting = 2;
    }

    /// <summary>
    /// Static, so these choices are shared by every TableChartControl in the process.
    /// ChartStyleMode holds 1 or 3 for ApplyColorScheme, and TraceLength holds 0, 2, 4 or 8.
    /// </summary>
    public sealed class ChartPreferences
    {
        public static int ChartStyleMode = 3;
        public static bool ShowMarkerLabels = true;
        /// <summary>
        /// RedrawChart maps any TraceLength other than 2, 4 or 8 to 0 and disables the trace line.
        /// </summary>
        public static int TraceLength = 4;
    }

    private bool showStatus = false;
    /// <summary>
    /// Each table button is named with this prefix plus its table index; TableButton_Click strips
    /// the prefix to recover the index.
    /// </summary>
    private readonly string buttonNamePrefix = StringLookup.GetString(-765998461);
    private ECUSettingsHandler settingsHandler = null;
    private ECURealtimeDataHandler realtimeData = null;
    private ValueStore ecuConnection = null;
    private DataLogger dataProvider = null;
    private ECUSetting ecuSetting = null;
    /// <summary>
    /// Public field, so callers can write any value. GetSelectedTable clamps it to the last table
    /// on each read.
    /// </summary>
    public int selectedTable;
    private bool showUnits;
    private bool showDelta;
    /// <summary>
    /// True only inside RestoreSelection; while it is set, RaiseSelectionRange updates the info box
    /// but raises no event, so restoring a range from outside does not echo back.
    /// </summary>
    private bool isRestoringSelection;
    private ChartState state = new ChartState();
    private VerticalLabel tableAxisLabel = new VerticalLabel();
    /// <summary>
    /// Fixed at 12 slots; UpdateTableList stores the button for table i in slot i and recolors the
    /// slots in place on later calls.
    /// </summary>
    private Button[] tableButtons = new Button[12];
    /// <summary>
    /// RaiseSelectionRange compares each new range against this with != and raises
    /// SelectionRangeChanged only when they differ.
    /// </summary>
    private CellRange lastSelectionRange = new CellRange();

    private Label averageTimeLabel;
    private Label refreshTimeLabel;
    private Label totalTimeLabel;
    private Label selectionInfoLabel;
    private main.FenleLinGroupBox selectionInfoBox;
    private Label statusLabel;
    private Label counterCaptionLabel;
    private Label counterLabel;
    private CrossingChartsLibrary.CrossingCharts chart;
    private Label spareLabelA;
    private Label spareLabelB;
    private Panel chartPanel;
    private main.FenleLinGroupBox debugInfoBox;
    private Label cellLabel;
    private Label cellCaptionLabel;
    private main.FenleLinGroupBox tableListBox;

    private ContextMenuStrip chartContextMenu;
    private ToolStripMenuItem select1x1MenuItem;
    private ToolStripMenuItem verticalRotationMenuItem;
    private ToolStripMenuItem valueLabelsMenuItem;
    private ToolStripMenuItem maxOnLeftMenuItem;
    private ToolStripMenuItem quickSelectMenuItem;
    private ToolStripMenuItem coloredByValueMenuItem;
    private ToolStripMenuItem sequenceChangeMenuItem;
    private ToolStripMenuItem displayCellValuesMenuItem;

    private ToolStripMenuItem select1x3MenuItem;
    private ToolStripMenuItem select3x3MenuItem;
    private ToolStripMenuItem vInterpolationMenuItem;
    private ToolStripMenuItem lockSelectionMenuItem2;
    private ToolStripMenuItem unlockSelectionMenuItem2;
    private ToolStripMenuItem coloredByValueMenuItem2;
    private ToolStripMenuItem hInterpolateMenuItem;
    private ToolStripMenuItem vInterpolateMenuItem;
    private ToolStripMenuItem lockSelectionMenuItem;
    private ToolStripMenuItem unlockSelectionMenuItem;
    private ToolStripMenuItem resetMenuItem;
    private ToolStripMenuItem traceSpeedMenuItem;
    private ToolStripMenuItem traceDisabledMenuItem;
    private ToolStripMenuItem traceNormalMenuItem;
    private ToolStripMenuItem traceSlowMenuItem;
    private ToolStripMenuItem traceFastMenuItem;
    private Label updateCounterLabel;

    private ToolStripMenuItem stepOptionsMenuItem;
    private ToolStripMenuItem minStepMenuItem;
    private ToolStripMenuItem minStepSmallMenuItem;
    private ToolStripMenuItem minStepStandardMenuItem;
    private ToolStripMenuItem minStepLargeMenuItem;
    private ToolStripMenuItem maxStepMenuItem;
    private ToolStripMenuItem maxStepSmallMenuItem;
    private ToolStripMenuItem maxStepStandardMenuItem;
    private ToolStripMenuItem maxStepLargeMenuItem;

    /// <summary>
    /// Enables user painting with double buffering while OnPaint is left empty, so only child
    /// controls draw. KeyRepeatHandler routes held-key events from the chart to Chart_KeyRepeat,
    /// which is the only keyboard editing path; KeyUp and PreviewKeyDown are wired in
    /// InitializeComponent.
    /// </summary>
    public TableChartControl()
    {
        InitializeComponent();

        this.SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.SupportsTransparentBackColor | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);

        KeyRepeatHandler keyHandler = new KeyRepeatHandler(this.chart);
        keyHandler.AddKeyHeldHandler(new EventHandler<KeyEventArgs>(this.Chart_KeyRepeat));
    }

    /// <summary>
    /// Handles only schemes 1 and 3; any other value leaves chart and state untouched. Besides the
    /// chart surface and axis styling, it writes the marker and label colors in state that
    /// UpdateLiveMarker and UpdateEcuMarker read, so marker colors change on their next update.
    /// </summary>
    private void ApplyColorScheme(int schemeType)
    {
        switch (schemeType)
        {
            case 1:
                {
                    // Scheme 1 first sets single-color values and then overrides them with a
                    // two-stop gradient; the later assignments are the ones that take effect.
                    this.chart.SurfaceWireOnly = false;
                    this.chart.SurfaceGradientType = CrossingChartsLibrary.SURFACE_GRADIENT_TYPE.COLOR_SINGLE;
                    this.chart.SurfaceGradientColors = null;
                    this.chart.SurfaceBrushStyle = new SolidBrush(Color.FromArgb(220, Color.LightBlue));
                    this.chart.SurfaceGradientSmooth = false;

                    this.chart.SurfaceGradientType = CrossingChartsLibrary.SURFACE_GRADIENT_TYPE.COLOR_MULTIPLE;
                    this.chart.SurfaceGradientColors = new List<Color>();
                    this.chart.SurfaceGradientColors.AddRange(new Color[] { Color.LightBlue, Color.DarkBlue });

                    this.chart.XAxisColor = Color.WhiteSmoke;
                    this.chart.ZAxisColor = Color.WhiteSmoke;

                    this.state.normalMarkerColor = Color.Yellow;
                    this.state.selectionMarkerColor = Color.Yellow;

                    this.state.labelFillColor = Color.Blue;
                    this.state.labelShadowColor = Color.Transparent;

                    this.state.outOfRangeColor = Color.Red;
                    this.state.primaryMarkerColor = Color.Red;

                    this.state.labelTextColor = Color.Black;
                    this.state.labelBackColor = Color.WhiteSmoke;
                    this.state.labelBorderColor = Color.Transparent;

                    this.state.highlightColor = Color.Blue;

                    this.chart.SetAllSeriesLineStyle(new Pen(Color.WhiteSmoke));

                    // The highlight color written here is also used for the hot spot outline pen
                    // two lines below.
                    this.state.highlightColor = Color.GreenYellow;
                    this.chart.SelectionAutoHighlightColor = this.state.highlightColor;

                    this.chart.HotSpotOutlineStyle = new Pen(this.state.highlightColor);

                    this.state.traceColor = Color.Yellow;
                    this.chart.TraceLineColor = this.state.traceColor;

                    this.chart.GridLineStyle = new Pen(Color.Transparent);
                    break;
                }
            case 3:
                {
                    // Scheme 3 uses a smooth four-color gradient across the surface, with blue
                    // normal markers and a blue trace line.
                    this.chart.SurfaceWireOnly = false;
                    this.chart.SurfaceGradientType = CrossingChartsLibrary.SURFACE_GRADIENT_TYPE.COLOR_MULTIPLE;
                    this.chart.SurfaceGradientColors = new List<Color>();
                    this.chart.SurfaceGradientColors.AddRange(new Color[] { Color.LightBlue, Color.Green, Color.Yellow, Color.Red });
                    this.chart.SurfaceGradientSmooth = true;

                    this.chart.XAxisColor = Color.WhiteSmoke;
                    this.chart.ZAxisColor = Color.WhiteSmoke;

                    this.state.normalMarkerColor = Color.Blue;
                    this.state.selectionMarkerColor = Color.Yellow;
                    this.state.labelFillColor = Color.Blue;
                    this.state.labelShadowColor = Color.Transparent;

                    this.state.outOfRangeColor = Color.Red;
                    this.state.primaryMarkerColor = Color.Red;
                    this.state.labelTextColor = Color.Black;
                    this.state.labelBackColor = Color.WhiteSmoke;
                    this.state.labelBorderColor = Color.Transparent;

                    this.chart.SetAllSeriesLineStyle(new Pen(Color.GhostWhite));

                    this.chart.GridLineStyle = new Pen(Color.Transparent);
                    this.state.highlightColor = Color.DarkSlateGray;
                    this.chart.SelectionAutoHighlightColor = this.state.highlightColor;
                    this.chart.HotSpotOutlineStyle = new Pen(this.state.highlightColor);

                    this.state.traceColor = Color.Blue;
                    this.chart.TraceLineColor = this.state.traceColor;
                    break;
                }
        }

        return;
    }

    /// <summary>
    /// Places marker 0 at the freeze-frame point held by ecuConnection. The X and Z coordinates
    /// come from the channels bound to ecx() and ecw(), and the height is interpolated from the
    /// selected table. Without a valid freeze frame the marker is reset instead.
    /// </summary>
    private void UpdateEcuMarker(double value)
    {
        // Does nothing before AttachEcuConnection has been called.
        if (ecuConnection != null)
        {
            if (ecuConnection.FreezeFrameValid)
            {
                // Holds the freeze-frame X and Z so its distance methods can serve as OrderBy keys
                // against the breakpoints.
                var finder = new MarkerDistanceFinder();
                finder.xValue = ecuConnection.GetValue(this.GetXAxisIndex());
                finder.zValue = ecuConnection.GetValue(this.GetZAxisIndex());

                // InterpolateBilinear takes the Z value first and the X value second, then the
                // scaled ecw() and ecx() breakpoints and the selected table's pkn(), in the same
                // order that UpdateLiveMarker uses.
                var result = GraphicsHelpers.InterpolateBilinear(ecuConnection.GetValue(this.GetZAxisIndex()), ecuConnection.GetValue(this.GetXAxisIndex()), GetEcuSetting().DynamicTable.ecw().GetScaledValues().ToArray(), GetEcuSetting().DynamicTable.ecx().GetScaledValues().ToArray(), GetEcuSetting().DynamicTable.edt()[this.GetSelectedTable()].pkn());
                var marker = chart.AdditionalMarkersManager.SetMarker(0, ecuConnection.GetValue(this.GetXAxisIndex()), result, ecuConnection.GetValue(this.GetZAxisIndex()), CrossingChartsLibrary.STYLEPOINT.NONE, this.state.primaryMarkerColor, this.state.primaryMarkerSize, true);
                var labelText = string.Empty;
                // The optional label text is built in sections: the units section when
                // GetShowUnits is true, then the delta section, separated only when both appear.
                if (this.GetShowUnits())
                {
                    labelText = StringLookup.GetString(-765998159) + this.GetRealtimeData()[StringLookup.GetString(-765998004)].FormatNumber(this.GetEcuConnection().GetValue(5)) + StringLookup.GetString(-765987775) + this.GetRealtimeData()[StringLookup.GetString(-765998197)].FormatNumber(this.GetEcuConnection().GetValue(81)) + StringLookup.GetString(-766025061);
                }

                if (this.GetShowDelta())
                {
                    if (this.GetShowUnits())
                    {
                        labelText += StringLookup.GetString(-766034436);
                    }

                    // The delta section is added only when channel 136 reads non-zero.
                    if (this.GetEcuConnection().GetValue(136) != 0)
                    {
                        labelText = labelText + StringLookup.GetString(-765997991) + Convert.ToDouble(this.GetEcuConnection().GetValue(136)).ToString().Replace(StringLookup.GetString(-766034436), string.Empty) + this.GetRealtimeData()[StringLookup.GetString(-765997996)].GetUnitLabel();
                    }
                }

                // Both label variants show the X and Z values with their unit labels; the first
                // also appends the valueChannelId reading with the unit of the unitX channel.
                if (state.valueChannelId != 32000)
                {
                    marker.SetLabel(labelText + StringLookup.GetString(-766034436) + Convert.ToDouble(finder.xValue).ToString().Replace(StringLookup.GetString(-766034436), string.Empty) + this.GetRealtimeData()[GetXAxisIndex()].GetUnitLabel() + StringLookup.GetString(-766034436) + Convert.ToDouble(finder.zValue).ToString().Replace(StringLookup.GetString(-766034436), string.Empty) + this.GetRealtimeData()[GetZAxisIndex()].GetUnitLabel() + StringLookup.GetString(-766034436) + ecuConnection.GetValue(state.valueChannelId).ToString() + GetRealtimeData()[state.unitX].GetUnitLabel(), state.labelFont, 8, -16, state.labelTextColor, state.labelBackColor, state.labelBorderColor, 0, Color.Black);
                }
                else
                {
                    marker.SetLabel(labelText + StringLookup.GetString(-766034436) + Convert.ToDouble(finder.xValue).ToString().Replace(StringLookup.GetString(-766034436), string.Empty) + this.GetRealtimeData()[GetXAxisIndex()].GetUnitLabel() + StringLookup.GetString(-766034436) + Convert.ToDouble(finder.zValue).ToString().Replace(StringLookup.GetString(-766034436), string.Empty) + this.GetRealtimeData()[GetZAxisIndex()].GetUnitLabel(), state.labelFont, 8, -16, state.labelTextColor, state.labelBackColor, state.labelBorderColor, 0, Color.Black);
                }

                if (GetEcuSetting().Name.Contains(StringLookup.GetString(-765998272)))
                {
                    if (value != 0d)
                    {
                        {
                            var dynamicTable = GetEcuSetting().DynamicTable;
                            var xBreakpoints = new float[this.GetXAxisLength()];
                            var zBreakpoints = new float[this.GetZAxisLength()];

                            for (int x = 0; x < this.GetXAxisLength(); x++)
                            {
                                for (int z = 0; z < this.GetZAxisLength(); z++)
                                    zBreakpoints[z] = (float)dynamicTable.ecw()[z];
                                xBreakpoints[x] = (float)dynamicTable.ecx()[x];
                            }

                            var nearestX = Array.IndexOf(xBreakpoints, xBreakpoints.OrderBy(finder.GetXDistance).First());
                            var nearestZ = Array.IndexOf(zBreakpoints, zBreakpoints.OrderBy(finder.GetZDistance).First());
                        }
                    }
                }

                chart.AdditionalMarkersManager.QuickRefresh();
            }
            else
            {
                // Without a valid freeze frame, marker 0 is moved to the origin with its last flag
                // false, the same reset used on disconnect and on leaving the chart.
                chart.AdditionalMarkersManager.SetMarker(0, 0d, 0d, 0d, CrossingChartsLibrary.STYLEPOINT.TRIANGLE, Color.Yellow, this.state.primaryMarkerSize, false);
                chart.AdditionalMarkersManager.QuickRefresh();
            }
        }
    }

    /// <summary>
    /// Main live-update routine, run by the 80 ms timer while isAutoRefreshOn holds, and also from
    /// SetShowStatus and Chart_VisibleChanged. It runs locked autotune, updates the status label,
    /// finds the breakpoints nearest the live values, drives the follow-mode selection, places
    /// marker 1 clamped to the axis range, builds its label and records timing in the debug box.
    /// </summary>
    private void UpdateLiveMarker()
    {
        // Returns before any work unless the chart is initialized, enabled and visible, and again
        // when it is not active, for example between MouseDown and MouseUp.
        if (!state.isInitialized || !state.isRefreshEnabled || !chart.Visible)
            return;
        if (state.isChartActive == false) return;

        double markerValue;
        var totalWatch = Stopwatch.StartNew();

        // With pointSizeSetting 8 the counter runs 1 to 8 with the label cleared, reaches 9, and
        // on the next call 9 > 8 applies the deltas, resets to 0 and is bumped back to 1. Deltas
        // are therefore applied on every ninth call.
        if (this.state.isLocked)
        {
            if (this.state.ticksBeforeRefresh <= this.state.pointSizeSetting)
            {
                this.statusLabel.Text = string.Empty;
            }
            else
            {
                this.statusLabel.Text = StringLookup.GetString(-765997978);
                var dynamicTable = GetEcuSetting().DynamicTable;
                // Autotune deltas are computed with modeSetting from the max step menu and applied
                // to the selected table only.
                List<TableSetting.TableCellDelta> deltas = dynamicTable.GetAutotuneDeltas(true, this.state.modeSetting);
                dynamicTable.ApplyDeltas(deltas, this.GetSelectedTable(), true, true);
                this.state.ticksBeforeRefresh = 0;
            }

            this.state.ticksBeforeRefresh = this.state.ticksBeforeRefresh + 1;
        }
        else
        {
            this.statusLabel.Text = string.Empty;
        }

        // When showStatus is set, its text is appended to any autotune text, joined by a
        // separator.
        if (showStatus == true)
        {
            var statusText = StringLookup.GetString(-765998070);

            if (this.statusLabel.Text != string.Empty)
            {
                this.statusLabel.Text = this.statusLabel.Text + StringLookup.GetString(-765998033) + statusText;
            }
            else
            {
                this.statusLabel.Text = statusText;
            }
        }

        // The label is hidden whenever it ends up empty, so no empty box is drawn over the chart.
        if (string.IsNullOrEmpty(this.statusLabel.Text))
        {
            this.statusLabel.Visible = false;
        }
        else
        {
            this.statusLabel.Visible = true;
        }

        var selection = chart.SelectionItems;

        // Copies the ecx() and ecw() breakpoints into float arrays so the index of the nearest one
        // can be found by value.
        var xBreakpoints = new float[this.GetXAxisLength()];
        var zBreakpoints = new float[this.GetZAxisLength()];
        for (int x = 0; x < this.GetXAxisLength(); x++)
        {
            for (int z = 0; z < this.GetZAxisLength(); z++)
                zBreakpoints[z] = (float)GetEcuSetting().DynamicTable.ecw()[z];
            xBreakpoints[x] = (float)GetEcuSetting().DynamicTable.ecx()[x];
        }

        // Ranks breakpoints by absolute distance from the live value and takes the index of the
        // closest. With X breakpoints 1000, 2000 and 3000 and a live 2400, the distances are 1400,
        // 400 and 600, so nearestX is 1. OrderBy keeps ties in order, and First throws on an empty
        // axis.
        var nearestX = Array.IndexOf(xBreakpoints, xBreakpoints.OrderBy((float e) => Math.Abs(this.GetRealtimeData()[this.GetXAxisIndex()].GetDisplayValue() - e)).First());
        var nearestZ = Array.IndexOf(zBreakpoints, zBreakpoints.OrderBy(this.GetZDistance).First());

        // In follow mode the selection becomes the nearest cell grown by one ring, so a 3 by 3
        // block in the interior. It is rebuilt only when the cell moved or the count is not 9,
        // which avoids clearing and re-adding on every tick.
        if ((state.ctrlHeld || state.followCursor) && state.isChartActive == true)
        {
            state.isDragSelecting = true;
            chart.SelectionDisabled = true;
            if (selection.Count != 9 || nearestX != state.selectedX || nearestZ != state.selectedZ)
            {
                chart.SelectionClear();
                chart.SelectionAddItem(nearestX, nearestZ);
                chart.SelectionGrow(1);
                state.selectedX = nearestX;
                state.selectedZ = nearestZ;
            }
        }
        else
        {
            // When follow mode ends, a selection larger than one cell collapses to the anchor
            // cell, and drag-select stays on while followCursor is still set.
            if (state.isDragSelecting)
            {
                if (selection.Count > 1)
                {
                    chart.SelectionClear();
                    chart.SelectionAddItem(state.selectedX, state.selectedZ);
                }

                if (!state.followCursor)
                {
                    state.isDragSelecting = false;
                }
            }
            else
            {
                chart.SelectionDisabled = false;
            }
        }

        var unitText = string.Empty;
        // With unitX set, the average of that channel and its unit label are appended to the
        // marker label.
        if (state.unitX.Length > 0)
        {
            unitText = StringLookup.GetString(-766025078) + this.GetRealtimeData()[state.unitX].GetAverageDisplayValue().ToString() + this.GetRealtimeData()[state.unitX].GetUnitLabel();
        }

        if (state.isChartActive != true && state.hasAutoSelect == false) return;

        // Marker height is the table bilinearly interpolated at the live Z and X values, in the
        // same argument order as in UpdateEcuMarker.
        markerValue = GraphicsHelpers.InterpolateBilinear(this.GetRealtimeData()[this.GetZAxisIndex()].GetDisplayValue(), this.GetRealtimeData()[this.GetXAxisIndex()].GetDisplayValue(), GetEcuSetting().DynamicTable.ecw().GetScaledValues().ToArray(), GetEcuSetting().DynamicTable.ecx().GetScaledValues().ToArray(), GetEcuSetting().DynamicTable.edt()[this.GetSelectedTable()].pkn());

        bool isOutOfRange = false;
        var marker = new CrossingChartsLibrary.AdditionalMarker();
        double zValue = this.GetRealtimeData()[this.GetZAxisIndex()].GetDisplayValue();
        double xValue = this.GetRealtimeData()[this.GetXAxisIndex()].GetDisplayValue();

        // A live value outside the calculated axis scale is clamped to the nearer bound and
        // flagged. With a Z scale of 500 to 6500 and a live 7000, zValue becomes 6500 and the
        // marker is drawn at the edge in outOfRangeColor.
        if (this.GetRealtimeData()[this.GetZAxisIndex()].GetDisplayValue() < chart.ZAxisScaleMinimumCalculated || this.GetRealtimeData()[this.GetZAxisIndex()].GetDisplayValue() > chart.ZAxisScaleMaximumCalculated)
        {
            if (this.GetRealtimeData()[this.GetZAxisIndex()].GetDisplayValue() < chart.ZAxisScaleMinimumCalculated)
                zValue = chart.ZAxisScaleMinimumCalculated;
            else
                zValue = chart.ZAxisScaleMaximumCalculated;
            isOutOfRange = true;
        }

        if (this.GetRealtimeData()[this.GetXAxisIndex()].GetDisplayValue() < chart.XAxisScaleMinimumCalculated || this.GetRealtimeData()[this.GetXAxisIndex()].GetDisplayValue() > chart.XAxisScaleMaximumCalculated)
        {
            if (this.GetRealtimeData()[this.GetXAxisIndex()].GetDisplayValue() < chart.XAxisScaleMinimumCalculated)
                xValue = chart.XAxisScaleMinimumCalculated;
            else
                xValue = chart.XAxisScaleMaximumCalculated;
            isOutOfRange = true;
        }

        if (isOutOfRange == true)
        {
            // After clamping, the height is interpolated again at the clamped point so the marker
            // sits on the surface edge.
            markerValue = GraphicsHelpers.InterpolateBilinear(zValue, xValue, GetEcuSetting().DynamicTable.ecw().GetScaledValues().ToArray(), GetEcuSetting().DynamicTable.ecx().GetScaledValues().ToArray(), GetEcuSetting().DynamicTable.edt()[this.GetSelectedTable()].pkn());
        }

        if (isOutOfRange == true)
        {
            marker = chart.AdditionalMarkersManager.SetMarker(1, xValue, markerValue, zValue, CrossingChartsLibrary.STYLEPOINT.NONE, this.state.outOfRangeColor, this.state.secondaryMarkerSize, true);
        }
        else
        {
            marker = chart.AdditionalMarkersManager.SetMarker(1, xValue, markerValue, zValue, CrossingChartsLibrary.STYLEPOINT.NONE, this.state.normalMarkerColor, this.state.secondaryMarkerSize, true);
        }

        // Builds the four corners of the cell that holds the live point: the nearest breakpoint
        // plus one step toward the live value on each axis. With nearestX 3 below the live X and
        // nearestZ 5 above the live Z, the corners are (3,5), (3,4), (4,4) and (4,5).
        int[] cornersX = new int[4];
        int[] cornersZ = new int[4];

        cornersX[0] = nearestX;
        cornersZ[0] = nearestZ;

        if (this.GetRealtimeData()[this.GetXAxisIndex()].GetDisplayValue() > (double)GetEcuSetting().DynamicTable.ecx()[nearestX])
        {
            cornersX[1] = nearestX;
            cornersX[2] = nearestX + 1;
            cornersX[3] = nearestX + 1;
            if (this.GetRealtimeData()[this.GetZAxisIndex()].GetDisplayValue() > (double)GetEcuSetting().DynamicTable.ecw()[nearestZ])
            {
                cornersZ[1] = nearestZ + 1;
                cornersZ[2] = nearestZ + 1;
                cornersZ[3] = nearestZ;
            }
            else
            {
                cornersZ[1] = nearestZ - 1;
                cornersZ[2] = nearestZ - 1;
                cornersZ[3] = nearestZ;
            }
        }
        else
        {
            cornersX[1] = nearestX;
            cornersX[2] = nearestX - 1;
            cornersX[3] = nearestX - 1;

            if (this.GetRealtimeData()[this.GetZAxisIndex()].GetDisplayValue() > (double)GetEcuSetting().DynamicTable.ecw()[nearestZ])
            {
                cornersZ[1] = nearestZ + 1;
                cornersZ[2] = nearestZ + 1;
                cornersZ[3] = nearestZ;
            }
            else
            {
                cornersZ[1] = nearestZ - 1;
                cornersZ[2] = nearestZ - 1;
                cornersZ[3] = nearestZ;
            }
        }

        // Keeps the corner indices on the grid when the nearest breakpoint is at an axis end; a
        // step to -1 becomes 0.
        for (int corner = 0; corner < 4; corner++)
        {
            if (cornersZ[corner] < 0)
                cornersZ[corner] = 0;
            if (cornersZ[corner] > this.GetZAxisLength())
                cornersZ[corner] = this.GetZAxisLength();
            if (cornersX[corner] < 0)
                cornersX[corner] = 0;
            if (cornersX[corner] > this.GetXAxisLength() - 1)
                cornersX[corner] = this.GetXAxisLength() - 1;
        }

        for (int corner = 0; corner < 4; corner++)
        {
            state.selectedItemsX[corner] = cornersX[corner];
            state.selectedItemsZ[corner] = cornersZ[corner];
        }

        string markerText = string.Empty;
        if (this.state.showMarkerLabelsFlag)
        {
            markerText = this.GetRealtimeData()[this.GetXAxisIndex()].FormatCurrentValue().Replace(StringLookup.GetString(-766034436), string.Empty) + StringLookup.GetString(-766025078) + this.GetRealtimeData()[this.GetZAxisIndex()].FormatCurrentValue().Replace(StringLookup.GetString(-766034436), string.Empty) + unitText + StringLookup.GetString(-766035404);
        }

        // Picks one of two arrow characters from the sign of the relative difference between two
        // channels, rounded to two decimals. A zero first channel gives an infinite or NaN ratio,
        // and NaN compares false, which selects the second arrow.
        string trendArrow;
        if (Math.Round((this.GetRealtimeData()[StringLookup.GetString(-765998004)].GetDisplayValue() - this.GetRealtimeData()[StringLookup.GetString(-765998197)].GetDisplayValue()) / this.GetRealtimeData()[StringLookup.GetString(-765998004)].GetDisplayValue(), 2) * 100 < 0)
        {
            trendArrow = char.ConvertFromUtf32(8595);
        }
        else
        {
            trendArrow = char.ConvertFromUtf32(8593);
        }

        if (this.GetShowUnits())
        {
            markerText = markerText + StringLookup.GetString(-765998159) + this.GetRealtimeData()[StringLookup.GetString(-765998004)].FormatCurrentValue() + StringLookup.GetString(-765987775) + this.GetRealtimeData()[StringLookup.GetString(-765998197)].FormatCurrentValue() + StringLookup.GetString(-766047916) + trendArrow;
        }

        // The delta text appears only when that channel's average is positive.
        if (this.GetShowDelta() && this.GetRealtimeData()[StringLookup.GetString(-765997996)].GetAverageDisplayValue() > 0)
        {
            if (this.GetShowUnits())
                markerText += StringLookup.GetString(-766034436);

            markerText = markerText + StringLookup.GetString(-765997991) + this.GetRealtimeData()[StringLookup.GetString(-765997996)].FormatCurrentValue().Replace(StringLookup.GetString(-766034436), string.Empty);
        }

        marker.labelAlignment = StringAlignment.Near;
        marker.labelPosition = CrossingChartsLibrary.MARKER_LABEL_POSITION.CENTER;

        // Label text takes outOfRangeColor when the point was clamped, so an out-of-range reading
        // is visible even though the marker sits at the edge.
        if (isOutOfRange == true)
        {
            marker.SetLabel(markerText, this.state.labelFont, 8, 8, this.state.outOfRangeColor, this.state.labelFillColor, this.state.labelShadowColor, 0, Color.Black);
        }
        else
        {
            marker.SetLabel(markerText, this.state.labelFont, 8, 8, this.state.selectionMarkerColor, this.state.labelFillColor, this.state.labelShadowColor, 0, Color.Black);
        }

        // Zero width limits let the label size to its text, so the measurement below gets the
        // natural width.
        marker.labelMinWidth = 0;
        marker.labelMaxWidth = 0;

        // The width is measured once, after a label toggle or on first use, padded by 14 pixels
        // and then fixed as both minimum and maximum, so the label box keeps a steady size while
        // its digits change.
        if (state.labelNeedsRefresh || state.labelWidth == 0)
        {
            chart.AdditionalMarkersManager.QuickRefresh();
            state.labelNeedsRefresh = false;
            state.labelWidth = marker.labelScreenRect.Width + 14;
        }

        marker.labelMinWidth = (int)state.labelWidth;
        marker.labelMaxWidth = (int)state.labelWidth;
        marker.traceLine = true;
        // Only the final QuickRefresh is timed separately; totalWatch covers the whole routine.
        var refreshWatch = Stopwatch.StartNew();
        chart.AdditionalMarkersManager.QuickRefresh();
        refreshWatch.Stop();
        totalWatch.Stop();
        this.totalTimeLabel.Text = StringLookup.GetString(-765998023) + totalWatch.ElapsedMilliseconds.ToString() + StringLookup.GetString(-766000232);
        this.refreshTimeLabel.Text = StringLookup.GetString(-765997878) + refreshWatch.ElapsedMilliseconds.ToString() + StringLookup.GetString(-766000232);
        // Stores the refresh time in the ring of ten and averages all ten slots. A first sample of
        // 20 ms with the other slots still zero shows an average of 2.
        this.state.traceDurations[this.state.traceIndex] = refreshWatch.ElapsedMilliseconds;
        double durationSum = 0;
        for (int index = 0; index < 10; index++)
            durationSum += this.state.traceDurations[index];
        this.averageTimeLabel.Text = StringLookup.GetString(-765997861) + (durationSum / 10).ToString() + StringLookup.GetString(-766000232);
        if (state.traceIndex < 9)
            state.traceIndex = state.traceIndex + 1;
        else
            state.traceIndex = 0;
    }

    /// <summary>
    /// Handler for each realtime update. It bumps the debug update counter, enables the
    /// quick-select item and sets isAutoRefreshOn only when the chart is initialized, enabled,
    /// visible and active; the timer reads that flag to decide whether to run UpdateLiveMarker.
    /// </summary>
    private void RealtimeData_Update(object e, EventArgs p)
    {
        updateCounterLabel.Text = StringLookup.GetString(-765997856) + state.updateTicks++;
        // updateTicks is an int, but the counter still wraps at short.MaxValue.
        if (state.updateTicks >= short.MaxValue)
            state.updateTicks = 0;

        quickSelectMenuItem.Enabled = true;

        if (!state.isInitialized || !state.isRefreshEnabled || !chart.Visible || !(state.isChartActive == true))
        {
            state.isAutoRefreshOn = false;
            return;
        }

        state.isAutoRefreshOn = true;
    }

    /// <summary>
    /// Forwards ECU value changes to UpdateEcuMarker only once the chart is visible and
    /// initialized.
    /// </summary>
    private void OnEcuValueChanged(double value)
    {
        if (!(chart.Visible && state.isInitialized))
            return;
        UpdateEcuMarker(value);
    }

    /// <summary>
    /// Stops live updates and disables the quick-select item. If follow mode was on, it collapses
    /// the selection to the anchor cell and redraws. Marker 1 is then reset, but only while the
    /// chart is visible and initialized.
    /// </summary>
    private void RealtimeData_Disconnected(object e, EventArgs p)
    {
        this.state.isAutoRefreshOn = false;
        if (this.quickSelectMenuItem.Checked == true)
        {
            this.state.followCursor = false;
            this.state.isDragSelecting = false;
            this.quickSelectMenuItem.Enabled = false;
            this.chart.SelectionClear();
            this.chart.SelectionAddItem(this.state.selectedX, this.state.selectedZ);
            this.chart.AdditionalMarkersManager.SetMarker(1, 0, 0, 0, CrossingChartsLibrary.STYLEPOINT.TRIANGLE, Color.Yellow, state.secondaryMarkerSize, false);
            this.chart.RefreshChart();
        }
        else
        {
            this.quickSelectMenuItem.Enabled = false;
        }

        if (!chart.Visible || !this.state.isInitialized)
            return;

        chart.AdditionalMarkersManager.SetMarker(1, 0, 0, 0, CrossingChartsLibrary.STYLEPOINT.TRIANGLE, Color.Yellow, this.state.secondaryMarkerSize, false);
        chart.AdditionalMarkersManager.QuickRefresh();
    }

    public ECUSettingsHandler GetSettingsHandler()
    {
        return this.settingsHandler;
    }

    public void SetSettingsHandler(ECUSettingsHandler value)
    {
        this.settingsHandler = value;
    }

    public ECURealtimeDataHandler GetRealtimeData()
    {
        return this.realtimeData;
    }

    /// <summary>
    /// Stores the handler and subscribes the update, disconnect, availability and connect events.
    /// The update event reaches both RealtimeData_Update and an Invalidate handler. Each call adds
    /// another set of subscriptions; nothing here removes them.
    /// </summary>
    public void AttachRealtimeData(ECURealtimeDataHandler value)
    {
        this.realtimeData = value;
        EventHandler changedHandler = new EventHandler(this.RealtimeData_Changed);
        EventHandler lostHandler = new EventHandler(this.RealtimeData_Lost);
        this.GetRealtimeData().UpdateEvent += RealtimeData_Update;
        this.GetRealtimeData().DisconnectedEvent += RealtimeData_Disconnected;
        this.GetRealtimeData().ItemAvailabilityUpdateEvent += changedHandler;
        this.GetRealtimeData().UpdateEvent += changedHandler;
        this.GetRealtimeData().ConnectedEvent += changedHandler;
        this.GetRealtimeData().DisconnectedEvent += lostHandler;
    }

    public ValueStore GetEcuConnection()
    {
        return this.ecuConnection;
    }

    /// <summary>
    /// Update events call OnEcuValueChanged with 0, while change requests pass the connection's
    /// ChangeRequestValue. Until this is called, UpdateEcuMarker does nothing and
    /// Chart_VisibleChanged has no connection to read.
    /// </summary>
    public void AttachEcuConnection(ValueStore value)
    {
        this.ecuConnection = value;
        EventHandler valueChangedHandler = new EventHandler(this.EcuConnection_ValueChanged);
        this.GetEcuConnection().UpdateEvent += valueChangedHandler;
        EventHandler changedHandler = (sender, args) =>
        {
            this.OnEcuValueChanged(this.ecuConnection.ChangeRequestValue);
        };
        this.GetEcuConnection().ChangeRequestEvent += changedHandler;
    }

    public DataLogger GetDataProvider()
    {
        return this.dataProvider;
    }

    internal void SetDataProvider(DataLogger value)
    {
        this.dataProvider = value;
    }

    public void SetEcuSetting(ECUSetting value)
    {
        this.ecuSetting = value;
    }

    public ECUSetting GetEcuSetting()
    {
        return this.ecuSetting;
    }

    /// <summary>
    /// Clamps the stored index down to the last table and writes it back. With three tables and
    /// selectedTable 5 it returns 2; with no tables the result is -1.
    /// </summary>
    public int GetSelectedTable()
    {
        if (this.selectedTable >= GetEcuSetting().DynamicTable.ecy().GetCount())
        {
            this.selectedTable = GetEcuSetting().DynamicTable.ecy().GetCount() - 1;
        }

        return this.selectedTable;
    }

    public void SetSelectedTable(int value)
    {
        this.selectedTable = value;
    }

    /// <summary>
    /// Channel index bound to ecw(); it indexes the realtime data for the Z value in marker
    /// placement, distance ranking and axis titles.
    /// </summary>
    public int GetZAxisIndex()
    {
        return GetEcuSetting().DynamicTable.ecw().GetChannelIndex();
    }

    public void SetZAxisIndex(int value)
    {
        GetEcuSetting().DynamicTable.ecw().SetChannelIndex(value);
    }

    /// <summary>
    /// Channel index bound to ecx(), used the same way for X.
    /// </summary>
    public int GetXAxisIndex()
    {
        return GetEcuSetting().DynamicTable.ecx().GetChannelIndex();
    }

    public void SetXAxisIndex(int value)
    {
        GetEcuSetting().DynamicTable.ecx().SetChannelIndex(value);
    }

    /// <summary>
    /// Axis lengths are the counts of ecw() and ecx(). Every cell loop in this control runs Z over
    /// the first table index and X over the second, as in edt()[t][z, x].
    /// </summary>
    public int GetZAxisLength()
    {
        return GetEcuSetting().DynamicTable.ecw().GetCount();
    }

    public void SetZAxisLength(int value)
    {
        GetEcuSetting().DynamicTable.ecw().SetCount(value);
    }

    public int GetXAxisLength()
    {
        return GetEcuSetting().DynamicTable.ecx().GetCount();
    }

    public void SetXAxisLength(int value)
    {
        GetEcuSetting().DynamicTable.ecx().SetCount(value);
    }

    public bool GetShowUnits()
    {
        return this.showUnits;
    }

    public void SetShowUnits(bool value)
    {
        this.showUnits = value;
    }

    /// <summary>
    /// Raised by RaiseSelectionRange with columns as item (Z) indices and rows as series (X)
    /// indices.
    /// </summary>
    public event EventHandler<SelectionEventArgs> SelectionRangeChanged;

    /// <summary>
    /// Raised after lock, unlock and reset of cell marks, even when no cell actually changed.
    /// </summary>
    public event EventHandler<EventArgs> DataEdited;

    /// <summary>
    /// Raised by TableButton_Click with the clamped index after a table button is pressed.
    /// </summary>
    public event EventHandler<IndexChangedEventArgs> TableIndexChanged;

    public bool GetShowDelta()
    {
        return this.showDelta;
    }

    public void SetShowDelta(bool value)
    {
        this.showDelta = value;
    }

    /// <summary>
    /// Left empty so the control draws nothing of its own; chartPanel and the chart paint
    /// everything.
    /// </summary>
    protected override void OnPaint(PaintEventArgs e)
    {
    }

    /// <summary>
    /// Redraws the surface. A full rebuild of series, axes, color scheme and trace settings runs
    /// when refresh is true or the weighted axis sum changed; otherwise values are updated in
    /// place. Both paths then repaint cell lock and mark colors from pka, redraw and refresh the
    /// selection info.
    /// </summary>
    public void RedrawChart(bool refresh)
    {
        var totalWatch = Stopwatch.StartNew();
        var debugText = StringLookup.GetString(-765997825);

        if (!state.isInitialized || !state.isRefreshEnabled || !chart.Visible)
            return;

        var listWatch = Stopwatch.StartNew();

        // The table list is refreshed before the early work so its buttons track the selected
        // table even when only values change.
        this.UpdateTableList();

        listWatch.Stop();
        debugText += StringLookup.GetString(-765997936) + listWatch.ElapsedMilliseconds.ToString() + StringLookup.GetString(-766000232);

        var selection = chart.SelectionItems;

        // The change check weights each breakpoint by AxisWeights.Weights, which must be assigned
        // and at least as long as each axis. The Z sum is added once per X column, so with two
        // columns, Z values 10 and 20 and weights 1 and 3 it adds up to 140.
        var xSum = 0d; var zSum = 0d;
        for (int x = 0; x < this.GetXAxisLength(); x++)
        {
            for (int z = 0; z < this.GetZAxisLength(); z++)
                zSum += GetEcuSetting().DynamicTable.ecw()[z] * AxisWeights.Weights[z];
            xSum += GetEcuSetting().DynamicTable.ecx()[x] * AxisWeights.Weights[x];
        }

        bool hasChanged = default;
        if ((this.state.lastDataSum == (zSum + xSum)))
        {
            hasChanged = false;
        }
        else
        {
            hasChanged = true;
        }

        this.state.lastDataSum = (zSum + xSum);
        if (hasChanged == true | refresh == true)
        {
            var buildWatch = Stopwatch.StartNew();
            // The current selection is copied before ApplyTo replaces the series, so it can be
            // added back afterwards.
            var selectedSeries = new int[selection.Count];
            var selectedItems = new int[selection.Count];
            var factory = new CrossingChartsLibrary.SeriesFactory();
            var xValues = new double[this.GetXAxisLength()];
            var zValues = new double[this.GetZAxisLength()];

            // One series per X column, each holding a point (x breakpoint, table value at [z, x],
            // z breakpoint) for every Z row.
            for (int x = 0; x < this.GetXAxisLength(); x++)
            {
                factory.NewSerie();
                for (int z = 0; z < this.GetZAxisLength(); z++)
                {
                    factory.AddPoint(GetEcuSetting().DynamicTable.ecx()[x], GetEcuSetting().DynamicTable.edt()[this.GetSelectedTable()][z, x], GetEcuSetting().DynamicTable.ecw()[z]);
                    zValues[z] = GetEcuSetting().DynamicTable.ecw()[z];
                }

                xValues[x] = GetEcuSetting().DynamicTable.ecx()[x];
            }

            var selectedCount = 0;

            if (selection.Count >= 1)
            {
                selectedCount = 0;
                while (selectedCount < selection.Count)
                {
                    var caption = (CrossingChartsLibrary.ValueCaption)selection[selectedCount];
                    selectedSeries[selectedCount] = caption.seriesIndex;
                    selectedItems[selectedCount] = caption.itemIndex;
                    selectedCount += 1;
                }
            }

            factory.ApplyTo(chart);
            buildWatch.Stop();

            debugText += StringLookup.GetString(-765997909) + buildWatch.ElapsedMilliseconds.ToString();

            // Axes use manual scales with the breakpoint values themselves and one divider fewer
            // than the breakpoints.
            chart.XAxisDividersCount = this.GetXAxisLength() - 1;
            chart.XAxisTitle = StringLookup.GetString(-765997894) + this.GetRealtimeData()[this.GetXAxisIndex()].GetFullLabel() + StringLookup.GetString(-766025061);
            chart.XAxisScaleMode = CrossingChartsLibrary.SCALEMODE.MANUAL;
            chart.XAxisValues = xValues;

            if (!(this.state.invertXAxis == true))
            {
                chart.XAxisDirection = 1;
            }
            else
            {
                chart.XAxisDirection = -1;
            }

            chart.ZAxisDividersCount = this.GetZAxisLength() - 1;
            chart.ZAxisTitle = this.GetRealtimeData()[this.GetZAxisIndex()].GetFullLabel();
            chart.ZAxisScaleMode = CrossingChartsLibrary.SCALEMODE.MANUAL;
            chart.ZAxisValues = zValues;

            // Adds the saved selection back. When nothing was selected it falls back to the
            // rectangle stored by RestoreSelection, looping rows over series and columns over
            // items.
            if (selectedCount >= 1)
            {
                for (int index = 0; index < selectedCount; index++)
                {
                    chart.SelectionAddItem(selectedSeries[index], selectedItems[index]);
                }
            }
            else
            {
                for (int row = this.state.rangeMinRow; row <= this.state.rangeMaxRow; row++)
                {
                    for (int col = this.state.rangeMinCol; col <= this.state.rangeMaxCol; col++)
                    {
                        chart.SelectionAddItem(row, col);
                    }
                }
            }

            this.state.totalCellCount = this.GetXAxisLength() * this.GetZAxisLength();
            // The static preferences are applied on every rebuild, so a change made in one
            // instance reaches others on their next full redraw.
            this.ApplyColorScheme(ChartPreferences.ChartStyleMode);

            if (ChartPreferences.ChartStyleMode == 1)
            {
                this.coloredByValueMenuItem.Checked = true;
            }
            else
            {
                this.coloredByValueMenuItem.Checked = false;
            }

            // Syncs the trace menu with the static TraceLength, normalizing any value other than
            // 8, 4 or 2 to disabled.
            if (ChartPreferences.TraceLength == 8)
            {
                chart.TraceLineEnabled = true;
                chart.TraceLineDuration = (float)ChartPreferences.TraceLength;
                traceDisabledMenuItem.Checked = false;
                traceFastMenuItem.Checked = false;
                traceNormalMenuItem.Checked = false;
                traceSlowMenuItem.Checked = true;
                ChartPreferences.TraceLength = 8;
            }
            else if (ChartPreferences.TraceLength == 4)
            {
                chart.TraceLineEnabled = true;
                chart.TraceLineDuration = (float)ChartPreferences.TraceLength;
                traceDisabledMenuItem.Checked = false;
                traceFastMenuItem.Checked = false;
                traceNormalMenuItem.Checked = true;
                traceSlowMenuItem.Checked = false;
                ChartPreferences.TraceLength = 4;
            }
            else if (ChartPreferences.TraceLength == 2)
            {
                chart.TraceLineEnabled = true;
                chart.TraceLineDuration = (float)ChartPreferences.TraceLength;
                traceDisabledMenuItem.Checked = false;
                traceFastMenuItem.Checked = true;
                traceNormalMenuItem.Checked = false;
                traceSlowMenuItem.Checked = false;
                ChartPreferences.TraceLength = 2;
            }
            else
            {
                chart.TraceLineEnabled = false;
                chart.TraceLineDuration = 0f;
                traceDisabledMenuItem.Checked = true;
                traceFastMenuItem.Checked = false;
                traceNormalMenuItem.Checked = false;
                traceSlowMenuItem.Checked = false;
                ChartPreferences.TraceLength = 0;
            }

            chart.TraceLineColor = this.state.traceColor;
            chart.TraceLineLength = 200;
            chart.TraceLineWidth = 2f;
            chart.TraceLineMaxStepDistance = 80;
            if (ChartPreferences.ShowMarkerLabels == true)
            {
                this.state.showMarkerLabelsFlag = true;
                valueLabelsMenuItem.Checked = true;
            }
            else
            {
                this.state.showMarkerLabelsFlag = false;
                valueLabelsMenuItem.Checked = false;
            }
        }
        else
        {
            // Fast path when the axes did not change: updates each point in place with the same
            // [z, x] value order as the rebuild.
            var updateWatch = Stopwatch.StartNew();
            for (int x = 0; x < this.GetXAxisLength(); x++)
            {
                for (int z = 0; z < this.GetZAxisLength(); z++)
                    chart.UpdateValueXYZ(x, z, GetEcuSetting().DynamicTable.edt()[this.GetSelectedTable()][z, x], true);
            }

            updateWatch.Stop();
            debugText = debugText + StringLookup.GetString(-765997897) + updateWatch.ElapsedMilliseconds.ToString();
        }

        // Reflects the per-cell pka marks on the chart: -1 colors and locks the cell, 1 only
        // colors it, and any other value removes a color only if it is one of those two. Chart
        // exceptions for a cell are swallowed so one bad cell does not stop the loop.
        for (int x = 0; x < this.GetXAxisLength(); x++)
        {
            for (int z = 0; z < this.GetZAxisLength(); z++)
            {
                if (GetEcuSetting().DynamicTable.edt()[this.GetSelectedTable()].pka[z, x] == -1)
                {
                    try
                    {
                        chart.ItemsLineWidth = 3;
                        chart.ItemColorSet(x, z, this.state.lockedCellColor);
                        chart.ItemLockedSet(x, z, true);
                    }
                    catch
                    {
                    }
                }
                else if (GetEcuSetting().DynamicTable.edt()[this.GetSelectedTable()].pka[z, x] == 1)
                {
                    try
                    {
                        chart.ItemsLineWidth = 3;
                        chart.ItemColorSet(x, z, this.state.markedCellColor);
                    }
                    catch
                    {
                    }
                }
                else
                {
                    try
                    {
                        // Checking the color first leaves any other item colors set on the chart
                        // untouched.
                        if (chart.ItemColorGet(x, z) == this.state.lockedCellColor | chart.ItemColorGet(x, z) == this.state.markedCellColor)
                        {
                            chart.ItemColorRemove(x, z);
                            chart.ItemLockedSet(x, z, false);
                        }
                    }
                    catch
                    {
                    }
                }
            }
        }

        chart.RefreshChart();

        totalWatch.Stop();
        // Runs after the repaint so the info box reflects the cells as they now stand.
        UpdateSelectionInfo();
    }

    /// <summary>
    /// Subscribed to SettingLoaded in the Load handler.
    /// </summary>
    private void Setting_Loaded(object e, EventArgs p)
    {
        RefreshIfEnabled();
    }

    /// <summary>
    /// Shared by the SettingLoaded and SettingChanged subscribers. Edit routines clear
    /// isRefreshEnabled to keep these events from redrawing during batch writes.
    /// </summary>
    private void RefreshIfEnabled()
    {
        if (state.isRefreshEnabled)
        {
            this.RedrawChart(false);
        }
    }

    /// <summary>
    /// The four trace items are kept mutually exclusive by hand; each handler also writes the
    /// static TraceLength, which RedrawChart reads back on the next full rebuild.
    /// </summary>
    private void TraceFast_Click(object e, EventArgs p)
    {
        this.traceDisabledMenuItem.Checked = false;
        this.traceFastMenuItem.Checked = true;
        this.traceNormalMenuItem.Checked = false;
        this.traceSlowMenuItem.Checked = false;
        ChartPreferences.TraceLength = 2;
        chart.TraceLineEnabled = true;
        chart.TraceLineDuration = 2;
        chart.RefreshChart();
    }

    private void TraceSlow_Click(object e, EventArgs p)
    {
        this.traceDisabledMenuItem.Checked = false;
        this.traceFastMenuItem.Checked = false;
        this.traceNormalMenuItem.Checked = false;
        this.traceSlowMenuItem.Checked = true;
        ChartPreferences.TraceLength = 8;
        chart.TraceLineEnabled = true;
        chart.TraceLineDuration = 8;
        chart.RefreshChart();
    }

    /// <summary>
    /// Clears the mark (value 1) from selected cells, leaving locked cells as they are. pkb is held
    /// false for all but the last cell and set true just before that cell is written.
    /// </summary>
    private void ResetMarked_Click(object e, EventArgs p)
    {
        var selection = chart.SelectionItems;

        if (selection.Count >= 1)
        {
            GetEcuSetting().DynamicTable.edt()[this.GetSelectedTable()].pkb = false;
            for (int index = 0; index < selection.Count; index++)
            {
                var caption = (CrossingChartsLibrary.ValueCaption)selection[index];
                if (index + 1 == selection.Count)
                {
                    GetEcuSetting().DynamicTable.edt()[this.GetSelectedTable()].pkb = true;
                }

                if (GetEcuSetting().DynamicTable.edt()[this.GetSelectedTable()].pka[caption.itemIndex, caption.seriesIndex] == 1d)
                {
                    GetEcuSetting().DynamicTable.edt()[this.GetSelectedTable()].pka[caption.itemIndex, caption.seriesIndex] = 0d;
                    chart.ItemColorRemove(caption.seriesIndex, caption.itemIndex);
                }
            }

            DataEdited?.Invoke(this, new EventArgs());
        }
    }

    /// <summary>
    /// Locks every selected cell by writing -1 to pka and coloring and locking it on the chart,
    /// with the same pkb sequence as ResetMarked_Click, then redraws.
    /// </summary>
    private void LockSelection_Click(object e, EventArgs p)
    {
        var selection = chart.SelectionItems;

        if (selection.Count >= 1)
        {
            GetEcuSetting().DynamicTable.edt()[this.GetSelectedTable()].pkb = false;
            for (int index = 0; index < selection.Count; index++)
            {
                var caption = (CrossingChartsLibrary.ValueCaption)selection[index];
                if (index + 1 == selection.Count)
                {
                    GetEcuSetting().DynamicTable.edt()[this.GetSelectedTable()].pkb = true;
                }

                GetEcuSetting().DynamicTable.edt()[this.GetSelectedTable()].pka[caption.itemIndex, caption.seriesIndex] = -1d;
                chart.ItemColorSet(caption.seriesIndex, caption.itemIndex, this.state.lockedCellColor);
                chart.ItemLockedSet(caption.seriesIndex, caption.itemIndex, true);
            }

            DataEdited?.Invoke(this, new EventArgs());

            chart.RefreshChart();
        }
    }

    private void VInterpolate_Click(object e, EventArgs p)
    {
        InterpolateVertical();
    }

    private void DisplayCellValues_CheckedChanged(object e, EventArgs p)
    {
        if (this.displayCellValuesMenuItem.Checked == true)
        {
            this.debugInfoBox.Visible = true;
        }
        else
        {
            this.debugInfoBox.Visible = false;
        }
    }

    /// <summary>
    /// Unchecking the item also ends any running locked autotune.
    /// </summary>
    private void SequenceChange_CheckedChanged(object e, EventArgs p)
    {
        if (!this.sequenceChangeMenuItem.Checked)
        {
            this.state.isLocked = false;
        }
    }

    /// <summary>
    /// Without live data, follow mode is forced off whatever the menu says. Otherwise followCursor
    /// follows the check state, which PreviewKeyDown and KeyUp also set through the item.
    /// </summary>
    private void QuickSelect_CheckedChanged(object e, EventArgs p)
    {
        if (state.isAutoRefreshOn == false)
        {
            state.followCursor = false;
            state.isDragSelecting = false;
            return;
        }

        // The flag takes the menu's checked state on each change.
        state.followCursor = this.quickSelectMenuItem.Checked;

        chart.RefreshChart();
    }

    /// <summary>
    /// Clearing labelWidth and setting labelNeedsRefresh makes UpdateLiveMarker measure the label
    /// again, since its content just changed.
    /// </summary>
    private void ValueLabels_CheckedChanged(object e, EventArgs p)
    {
        if (valueLabelsMenuItem.Checked)
        {
            state.showMarkerLabelsFlag = true;
            ChartPreferences.ShowMarkerLabels = true;
        }
        else
        {
            state.showMarkerLabelsFlag = false;
            ChartPreferences.ShowMarkerLabels = false;
        }

        state.labelWidth = 0;
        state.labelNeedsRefresh = true;
    }

    /// <summary>
    /// A full rebuild is needed because XAxisDirection is set only on the rebuild path of
    /// RedrawChart.
    /// </summary>
    private void MaxOnLeft_CheckedChanged(object e, EventArgs p)
    {
        if (maxOnLeftMenuItem.Checked == true)
        {
            state.invertXAxis = true;
        }
        else
        {
            state.invertXAxis = false;
        }

        this.RedrawChart(true);
    }

    /// <summary>
    /// Checked selects scheme 1 and unchecked scheme 3. The choice is stored in the static
    /// preference, so RedrawChart reapplies it and other instances pick it up on their next
    /// rebuild.
    /// </summary>
    private void ColoredByValue_Click(object e, EventArgs p)
    {
        if (this.coloredByValueMenuItem.Checked == true)
        {
            ApplyColorScheme(1);
            ChartPreferences.ChartStyleMode = 1;
            this.RedrawChart(true);
        }
        else
        {
            ApplyColorScheme(3);
            ChartPreferences.ChartStyleMode = 3;
            this.RedrawChart(true);
        }
    }

    /// <summary>
    /// The min step items set pointSizeSetting to 4, 8 or 12, the autotune tick threshold in
    /// UpdateLiveMarker.
    /// </summary>
    private void MinStepStandard_Click(object e, EventArgs p)
    {
        state.pointSizeSetting = 8;
        minStepSmallMenuItem.Checked = false;
        minStepStandardMenuItem.Checked = true;
        minStepLargeMenuItem.Checked = false;
    }

    private void MinStepLarge_Click(object e, EventArgs p)
    {
        state.pointSizeSetting = 12;
        minStepSmallMenuItem.Checked = false;
        minStepStandardMenuItem.Checked = false;
        minStepLargeMenuItem.Checked = true;
    }

    /// <summary>
    /// The max step items set modeSetting to 1, 2 or 3, which is passed to GetAutotuneDeltas.
    /// </summary>
    private void MaxStepSmall_Click(object e, EventArgs p)
    {
        state.modeSetting = 1;
        maxStepSmallMenuItem.Checked = true;
        maxStepStandardMenuItem.Checked = false;
        maxStepLargeMenuItem.Checked = false;
    }

    private void MaxStepStandard_Click(object e, EventArgs p)
    {
        state.modeSetting = 2;
        maxStepSmallMenuItem.Checked = false;
        maxStepStandardMenuItem.Checked = true;
        maxStepLargeMenuItem.Checked = false;
    }

    private void ContextMenu_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
    {
        ToolStripItemClickedEventArgs arg = e;
        ToolStripItem sendItem = arg.ClickedItem;
    }

    /// <summary>
    /// Debug readout of the anchor cell and a paint counter that wraps at short.MaxValue; both
    /// update only while the debug box is visible.
    /// </summary>
    private void Chart_Paint(object sender, PaintEventArgs e)
    {
        if (this.debugInfoBox.Visible)
        {
            this.cellLabel.Text = state.selectedX.ToString() + StringLookup.GetString(-766025078) + state.selectedZ.ToString();
            this.counterLabel.Text = state.counter.ToString();
            state.counter = (short)(state.counter + 1);
            if (state.counter >= short.MaxValue)
                state.counter = 0;
        }
    }

    /// <summary>
    /// With one cell selected, shows the anchor's Z and X breakpoints with units, the X channel
    /// label and the cell value, and sizes the box to the text plus 10 pixels. With several cells
    /// it shows fixed text; with none it leaves the box unchanged. The single-cell text reads
    /// state.selectedX and selectedZ, not the selection item.
    /// </summary>
    public void UpdateSelectionInfo()
    {
        var selection = chart.SelectionItems;
        selection.Count.ToString();

        if (selection.Count == 1)
        {
            if (!selectionInfoBox.Visible)
            {
                selectionInfoBox.Visible = true;
            }

            this.selectionInfoLabel.Text = GetEcuSetting().DynamicTable.ecw()[state.selectedZ] + StringLookup.GetString(-766034436) + this.GetRealtimeData()[this.GetZAxisIndex()].GetUnitLabel() + StringLookup.GetString(-766025078) + GetEcuSetting().DynamicTable.ecx()[state.selectedX] + StringLookup.GetString(-766034436) + this.GetRealtimeData()[this.GetXAxisIndex()].GetUnitLabel() + StringLookup.GetString(-766034436) + this.GetRealtimeData()[this.GetXAxisIndex()].GetFullLabel().ToString() + StringLookup.GetString(-766025078) + GetEcuSetting().DynamicTable.edt()[this.GetSelectedTable()][state.selectedZ, state.selectedX].ToString() + state.unitZ;
            var textSize = TextRenderer.MeasureText(this.selectionInfoLabel.Text, this.selectionInfoLabel.Font);
            this.selectionInfoBox.Width = textSize.Width + 10;
        }
        else if (selection.Count > 1)
        {
            if (!this.selectionInfoBox.Visible)
            {
                this.selectionInfoBox.Visible = true;
            }

            this.selectionInfoLabel.Text = StringLookup.GetString(-765987975);
        }
    }

    /// <summary>
    /// Adds a step to every selected cell of the selected table, clamped to MinVal and MaxVal. The
    /// step is scaled by Scale times 10, so with Scale 0.1 a step of 5 adds 5, and a cell at 98
    /// with MaxVal 100 ends at 100. Refresh is suspended during the writes and the setting events,
    /// then enabled again.
    /// </summary>
    public void ShiftSelectedValues(double value)
    {
        value *= GetEcuSetting().Scale * 10d;
        var selection = chart.SelectionItems;
        var selectedSeries = new int[selection.Count];
        var selectedItems = new int[selection.Count];
        int index = 0;
        state.isRefreshEnabled = false;

        if (selection.Count >= 1)
        {
            // pkb is held false for all but the last cell and set true just before that cell is
            // written.
            GetEcuSetting().DynamicTable.edt()[this.GetSelectedTable()].pkb = false;
            for (index = 0; index < selection.Count; index++)
            {
                if (index + 1 == selection.Count)
                {
                    GetEcuSetting().DynamicTable.edt()[this.GetSelectedTable()].pkb = true;
                }

                var caption = (CrossingChartsLibrary.ValueCaption)selection[index];
                var table = GetEcuSetting().DynamicTable.edt()[this.GetSelectedTable()];
                // Only the bound in the direction of travel is checked: a negative step is clamped
                // at MinVal and a positive one at MaxVal.
                if (value < 0d)
                {
                    if ((table[caption.itemIndex, caption.seriesIndex] + value) < GetEcuSetting().MinVal)
                    {
                        table[caption.itemIndex, caption.seriesIndex] = GetEcuSetting().MinVal;
                    }
                    else
                    {
                        table[caption.itemIndex, caption.seriesIndex] = table[caption.itemIndex, caption.seriesIndex] + value;
                    }
                }
                else if ((table[caption.itemIndex, caption.seriesIndex] + value) > GetEcuSetting().MaxVal)
                {
                    table[caption.itemIndex, caption.seriesIndex] = GetEcuSetting().MaxVal;
                }
                else
                {
                    table[caption.itemIndex, caption.seriesIndex] = table[caption.itemIndex, caption.seriesIndex] + value;
                }

                selectedSeries[index] = caption.seriesIndex;
                selectedItems[index] = caption.itemIndex;
            }
        }

        // The setting events fire while isRefreshEnabled is still false, so RefreshIfEnabled skips
        // the redraw; the chart already shows the change through SelectionOpAdd in
        // KeyNavigationHandler.
        GetEcuSetting().SendLoadedEvent();
        GetEcuSetting().SendChangedEvent();
        this.UpdateSelectionInfo();

        state.isRefreshEnabled = true;
    }

    /// <summary>
    /// Interpolates along Z within a rectangular selection. For each selected series, every item
    /// between the first and last selected items gets MapRange of its ecw() breakpoint between the
    /// two end breakpoints and the two end values; the end cells stay as they are. It needs at
    /// least two selected cells.
    /// </summary>
    public void InterpolateHorizontal()
    {
        var dynamicTable = GetEcuSetting().DynamicTable;
        var selection = chart.SelectionItems;

        if (selection.Count > 1)
        {
            state.isInterpolatingH = true;

            var seriesIndices = new int[selection.Count];
            var itemIndices = new int[selection.Count];

            for (int index = 0; index < selection.Count; index++)
            {
                var caption = (CrossingChartsLibrary.ValueCaption)selection[index];
                seriesIndices[index] = caption.seriesIndex;
                itemIndices[index] = caption.itemIndex;
            }

            // The rectangle is recovered from sorted indices. With two series and three items, the
            // sorted items [0,0,1,1,2,2] taken every second entry give [0,1,2], and the sorted
            // series [4,4,4,5,5,5] taken every third entry give [4,5]. This holds only when every
            // row has the same number of cells.
            var seriesCount = seriesIndices.Distinct().Count();
            var itemCount = itemIndices.Distinct().Count();

            Array.Sort(itemIndices);
            Array.Sort(seriesIndices);

            var items = new int[itemCount];
            for (int index = 0; index < itemCount; index++)
                items[index] = itemIndices[index * seriesCount];

            var series = new int[seriesCount];
            for (int index = 0; index < seriesCount; index++)
                series[index] = seriesIndices[index * itemCount];
            // pkb stays false for the whole pass and is set true once after every cell is written.
            dynamicTable.edt()[this.GetSelectedTable()].pkb = false;
            for (int column = 0; column < seriesCount; column++)
            {
                for (int row = 1; row < itemCount - 1; row++)
                {
                    var x1 = dynamicTable.edt()[this.GetSelectedTable()][items[0], series[column]];
                    var x2 = dynamicTable.edt()[this.GetSelectedTable()][items[itemCount - 1], series[column]];
                    var cur = items[row];
                    var min = items[0];
                    var max = items[itemCount - 1];
                    var interpolated = GraphicsHelpers.MapRange(dynamicTable.ecw()[cur], dynamicTable.ecw()[min], x1, dynamicTable.ecw()[max], x2);
                    dynamicTable.edt()[this.GetSelectedTable()][items[row], series[column]] = interpolated;
                }
            }

            dynamicTable.edt()[this.GetSelectedTable()].pkb = true;

            GetEcuSetting().SendLoadedEvent();
            GetEcuSetting().SendChangedEvent();

            // Redraws with refresh false, so the values update in place when the axes are
            // unchanged.
            this.RedrawChart(false);
            state.isInterpolatingH = false;
        }
    }

    /// <summary>
    /// Same as InterpolateHorizontal with the axes swapped: along X for each selected item, using
    /// the ecx() breakpoints and keeping the first and last selected series.
    /// </summary>
    public void InterpolateVertical()
    {
        var dynamicTable = GetEcuSetting().DynamicTable;

        var selection = chart.SelectionItems;
        if (selection.Count > 1)
        {
            state.isInterpolatingV = true;

            var seriesIndices = new int[selection.Count];
            var itemIndices = new int[selection.Count];

            for (int index = 0; index < selection.Count; index++)
            {
                var caption = (CrossingChartsLibrary.ValueCaption)selection[index];
                seriesIndices[index] = caption.seriesIndex;
                itemIndices[index] = caption.itemIndex;
            }

            var seriesCount = seriesIndices.Distinct().Count();
            var itemCount = itemIndices.Distinct().Count();

            Array.Sort(itemIndices);
            Array.Sort(seriesIndices);

            var items = new int[itemCount];
            for (int index = 0; index < itemCount; index++)
                items[index] = itemIndices[index * seriesCount];

            var series = new int[seriesCount];
            for (int index = 0; index < seriesCount; index++)
                series[index] = seriesIndices[index * itemCount];

            dynamicTable.edt()[this.GetSelectedTable()].pkb = false;
            for (int row = 0; row < itemCount; row++)
            {
                for (int column = 1; column < seriesCount - 1; column++)
                {
                    var x1 = dynamicTable.edt()[this.GetSelectedTable()][items[row], series[0]];
                    var x2 = dynamicTable.edt()[this.GetSelectedTable()][items[row], series[seriesCount - 1]];
                    var cur = series[column];
                    var min = series[0];
                    var max = series[seriesCount - 1];
                    var interpolated = GraphicsHelpers.MapRange(dynamicTable.ecx()[cur], dynamicTable.ecx()[min], x1, dynamicTable.ecx()[max], x2);
                    dynamicTable.edt()[this.GetSelectedTable()][items[row], series[column]] = interpolated;
                }
            }

            dynamicTable.edt()[this.GetSelectedTable()].pkb = true;

            GetEcuSetting().SendLoadedEvent();
            GetEcuSetting().SendChangedEvent();

            this.RedrawChart(false);
            state.isInterpolatingV = false;
        }
    }

    // Keys for chart
    private void Chart_KeyRepeat(object e, KeyEventArgs args)
    {
        // A fresh handler per key event captures the key arguments, the edit scale and the
        // selection, and its methods run through Invoke on the control's thread.
        var handler = new KeyNavigationHandler();
        handler.owner = this;
        handler.keyArgs = args;
        // F1 is ignored before refresh is suspended.
        if (handler.keyArgs.KeyCode == Keys.F1)
            return;

        // Refresh stays off while the key action runs so the setting events raised by edits do not
        // redraw mid-action.
        this.state.isRefreshEnabled = false;
        handler.scale = GetEcuSetting().Scale * 10d;
        if (!state.isChartActive)
            return;

        handler.selectionItems = chart.SelectionItems;
        var selectedSeries = new int[handler.selectionItems.Count];
        var selectedItems = new int[handler.selectionItems.Count];
        if (handler.selectionItems.Count >= 1)
        {
            for (int index = 0; index < handler.selectionItems.Count; index++)
            {
                var caption = (CrossingChartsLibrary.ValueCaption)handler.selectionItems[index];
                selectedSeries[index] = caption.seriesIndex;
                selectedItems[index] = caption.itemIndex;
            }
        }

        // W or plus raises and Q or minus lowers the selected values. Arrows move the selection,
        // or resize it with Shift. C resets it, S smooths it unless Ctrl is held, and G grows and
        // B shrinks it. Page Up and Page Down step tables, and T toggles locked autotune.
        switch (handler.keyArgs.KeyCode)
        {
            case Keys.W:
            case Keys.Oemplus:
                this.Invoke(new MethodInvoker(handler.ZoomIn));
                break;
            case Keys.Q:
            case Keys.OemMinus:
                this.Invoke(new MethodInvoker(handler.ZoomOut));
                break;
            case Keys.Up:
                this.Invoke(new MethodInvoker(handler.MoveUp));
                break;
            case Keys.Down:
                this.Invoke(new MethodInvoker(handler.MoveDown));
                break;
            case Keys.Left:
                this.Invoke(new MethodInvoker(handler.MoveLeft));
                break;
            case Keys.Right:
                this.Invoke(new MethodInvoker(handler.MoveRight));
                break;
            case Keys.C:
                this.Invoke(new MethodInvoker(handler.ResetSelection));
                break;
            case Keys.S:
                if (!handler.keyArgs.Control)
                {
                    this.Invoke(new MethodInvoker(handler.FillSelection));
                }

                break;
            case Keys.G:
                this.Invoke(new MethodInvoker(handler.GrowSelection));
                break;
            case Keys.B:
                this.Invoke(new MethodInvoker(handler.ReduceSelection));
                break;
            case Keys.PageUp:
                this.Invoke(new MethodInvoker(handler.NextTable));
                break;
            case Keys.PageDown:
                this.Invoke(new MethodInvoker(handler.PreviousTable));
                break;
            case Keys.T:
                this.Invoke(new MethodInvoker(handler.ToggleSelectionLock));
                break;
        }

        // Runs after every key, including keys that match no case; RefreshSelection acts only
        // while live updates are off.
        this.Invoke(new MethodInvoker(handler.RefreshSelection));
        state.isRefreshEnabled = true;
    }

    /// <summary>
    /// Releases the key-held flags: Ctrl or Space ends quick select, H and V end interpolation
    /// guards, and S allows the next smoothing. With follow mode active on a name-matched setting,
    /// releasing T applies one autotune pass with mode 0 when the load channel reads non-zero.
    /// </summary>
    private void Chart_KeyUp(object sender, KeyEventArgs e)
    {
        if (e.KeyCode == Keys.ControlKey | e.KeyCode == Keys.Space)
        {
            state.ctrlHeld = false;
            quickSelectMenuItem.Checked = false;
        }

        if (e.KeyCode == Keys.H)
        {
            state.isInterpolatingH = false;
        }

        if (e.KeyCode == Keys.V)
        {
            state.isInterpolatingV = false;
        }

        if (e.KeyCode == Keys.Shift)
        {
            chart.SelectionDisabled = false;
        }

        if (e.KeyCode == Keys.S)
        {
            state.isCopyPending = false;
        }

        if ((state.followCursor | state.isDragSelecting))
        {
            if (e.KeyCode == Keys.T)
            {
                if (GetEcuSetting().Name.Contains(StringLookup.GetString(-765998272)))
                {
                    if (state.isChartActive)
                    {
                        this.GetRealtimeData()[StringLookup.GetString(-765998004)].GetDisplayValue();
                        var loadValue = GetRealtimeData()[StringLookup.GetString(-765998197)].GetDisplayValue();
                        this.GetRealtimeData()[StringLookup.GetString(-765997756)].GetDisplayValue();
                        if (loadValue != 0d)
                        {
                            var dynamicTable = GetEcuSetting().DynamicTable;
                            List<TableSetting.TableCellDelta> deltas = dynamicTable.GetAutotuneDeltas(false, 0);
                            dynamicTable.ApplyDeltas(deltas, this.GetSelectedTable(), true, true);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Runs before each chart paint and clamps the rotation angles to the per-setting limits,
    /// unless the vertical rotation item is checked. With a normal Y maximum of 1.25, a drag to 1.4
    /// is pulled back to 1.25 before drawing.
    /// </summary>
    private void Chart_BeginPaint(CustomGraphics graphics)
    {
        if (!verticalRotationMenuItem.Checked)
        {
            if (state.invertXAxis)
            {
                if (chart.YAxisAngle > state.yAngleMaxInverted)
                {
                    chart.YAxisAngle = (double)state.yAngleMaxInverted;
                }
                else if (chart.YAxisAngle < state.yAngleMinInverted)
                {
                    chart.YAxisAngle = (double)state.yAngleMinInverted;
                }

                if (chart.XAxisAngle < state.xAngleMinInverted)
                {
                    chart.XAxisAngle = (double)state.xAngleMinInverted;
                }
                else if (chart.XAxisAngle > state.xAngleMaxInverted)
                {
                    chart.XAxisAngle = (double)state.xAngleMaxInverted;
                }
            }
            else
            {
                if (chart.YAxisAngle > state.yAngleMaxNormal)
                {
                    chart.YAxisAngle = (double)state.yAngleMaxNormal;
                }
                else if (chart.YAxisAngle < state.yAngleMinNormal)
                {
                    chart.YAxisAngle = (double)state.yAngleMinNormal;
                }

                if ((chart.XAxisAngle < state.xAngleMinNormal))
                {
                    chart.XAxisAngle = (double)state.xAngleMinNormal;
                }
                else if ((chart.XAxisAngle > state.xAngleMaxNormal))
                {
                    chart.XAxisAngle = (double)state.xAngleMaxNormal;
                }
            }
        }
    }

    /// <summary>
    /// Pauses live updates by marking the chart inactive until MouseUp. On a right click it enables
    /// the menu items that fit the selected cells: reset only if any cell is marked with 1, unlock
    /// only if any is locked with -1, and lock always. It then shows the menu at the click point.
    /// </summary>
    private void Chart_MouseDown(object e, MouseEventArgs args)
    {
        var debugText = StringLookup.GetString(-765997720);
        if (chart.ActiveItem != null)
        {
            debugText += StringLookup.GetString(-765997708) + this.chart.ActiveItem.seriesIndex + StringLookup.GetString(-766025078);
        }
        else
        {
            debugText += StringLookup.GetString(-765997817);
        }

        var selection = chart.SelectionItems;
        var selectedSeries = new int[selection.Count];
        var selectedItems = new int[selection.Count];
        if (selection.Count >= 1)
        {
            for (int index = 0; index < selection.Count; index++)
            {
                var caption = (CrossingChartsLibrary.ValueCaption)selection[index];
                selectedSeries[index] = caption.seriesIndex;
                selectedItems[index] = caption.itemIndex;
                debugText += selectedSeries[index] + StringLookup.GetString(-765997792) + selectedItems[index] + StringLookup.GetString(-766025078);
            }

            for (int index = 0; index < selection.Count; index++)
                chart.SelectionAddItem(selectedSeries[index], selectedItems[index]);
        }

        debugText += StringLookup.GetString(-765997768) + selection.Count;

        // UpdateLiveMarker returns early while this is false, so the live selection does not
        // overwrite a mouse drag.
        state.isChartActive = false;
        if (args.Button == MouseButtons.Right)
        {
            var dynamicTable = GetEcuSetting().DynamicTable;
            var currentSelection = chart.SelectionItems;

            resetMenuItem.Enabled = false;
            lockSelectionMenuItem.Enabled = true;
            unlockSelectionMenuItem.Enabled = false;
            if (currentSelection.Count >= 1)
            {
                for (int index = 0; index < currentSelection.Count; index++)
                {
                    var caption = (CrossingChartsLibrary.ValueCaption)currentSelection[index];
                    if (dynamicTable.edt()[this.GetSelectedTable()].pka[caption.itemIndex, caption.seriesIndex] == 1d)
                    {
                        resetMenuItem.Enabled = true;
                    }

                    if (dynamicTable.edt()[this.GetSelectedTable()].pka[caption.itemIndex, caption.seriesIndex] == -1d)
                    {
                        lockSelectionMenuItem.Enabled = true;
                        unlockSelectionMenuItem.Enabled = true;
                    }
                }
            }

            this.chartContextMenu.Show(chartPanel, new Point(args.X, args.Y));
        }

        chart.RefreshChart();
    }

    /// <summary>
    /// Reactivates live updates and takes focus and capture for key handling. It makes the clicked
    /// item the anchor, then reports the selection's bounding range through UpdateSelectionRange
    /// and redraws.
    /// </summary>
    private void Chart_MouseUp(object e, MouseEventArgs p)
    {
        this.Focus();
        this.chart.Capture = true;
        state.isChartActive = true;
        var debugText = StringLookup.GetString(-765997770);
        if (chart.ActiveItem != null)
        {
            debugText = debugText + StringLookup.GetString(-765997708) + this.chart.ActiveItem.seriesIndex + StringLookup.GetString(-766025078);
        }
        else
        {
            debugText = debugText + StringLookup.GetString(-765997817);
        }

        var selection = chart.SelectionItems;
        var selectedSeries = new int[selection.Count];
        var selectedItems = new int[selection.Count];
        if (selection.Count >= 1)
        {
            for (int index = 0; index < selection.Count; index++)
            {
                var caption = (CrossingChartsLibrary.ValueCaption)selection[index];
                selectedSeries[index] = caption.seriesIndex;
                selectedItems[index] = caption.itemIndex;
                debugText = debugText + selectedSeries[index] + StringLookup.GetString(-765997792) + selectedItems[index] + StringLookup.GetString(-766025078);
            }

            for (int index = 0; index < selection.Count; index++)
                chart.SelectionAddItem(selectedSeries[index], selectedItems[index]);
        }

        debugText = debugText + StringLookup.GetString(-765997616) + selection.Count;

        state.isRefreshEnabled = true;

        try
        {
            // Reading through ActiveItem throws when no item is under the pointer, which sends
            // control to the catch before the anchor changes.
            chart.ActiveItem.seriesIndex.ToString();
            chart.ActiveItem.itemIndex.ToString();
            state.selectedX = chart.ActiveItem.seriesIndex;
            state.selectedZ = chart.ActiveItem.itemIndex;
        }
        catch
        {
            // Fallback when no item is active: the anchor becomes the first selected cell and a
            // one-cell range for it is raised.
            var currentSelection = chart.SelectionItems;
            var currentSeries = new int[currentSelection.Count];
            var currentItems = new int[currentSelection.Count];
            if (currentSelection.Count >= 1)
            {
                for (int index = 0; index < currentSelection.Count; index++)
                {
                    var caption = (CrossingChartsLibrary.ValueCaption)currentSelection[index];
                    currentSeries[index] = caption.seriesIndex;
                    currentItems[index] = caption.itemIndex;
                }

                for (int index = 0; index < currentSelection.Count; index++)
                    chart.SelectionAddItem(currentSeries[index], currentItems[index]);
            }

            if (currentSelection.Count >= 1)
            {
                state.selectedX = currentSeries[0];
                state.selectedZ = currentItems[0];
            }

            RaiseSelectionRange(state.selectedZ, state.selectedX, state.selectedZ, state.selectedX);
        }

        UpdateSelectionRange();

        chart.RefreshChart();
    }

    private void Chart_AfterPaint(CustomGraphics graphics)
    {
    }

    /// <summary>
    /// On show it enables the chart, places marker 0 from the freeze frame or resets it, refreshes
    /// the status, and rebuilds fully unless the chart has focus. Reading FreezeFrameValid needs
    /// AttachEcuConnection to have run first. On hide it stops updates and fires the setting
    /// events.
    /// </summary>
    private void Chart_VisibleChanged(object e, EventArgs p)
    {
        if (this.chart.Visible)
        {
            this.chart.Enabled = true;
            state.isRefreshEnabled = true;
            state.isChartActive = true;
            if (ecuConnection.FreezeFrameValid)
            {
                this.UpdateEcuMarker(0);
            }
            else
            {
                chart.AdditionalMarkersManager.SetMarker(0, 0, 0, 0, CrossingChartsLibrary.STYLEPOINT.TRIANGLE, Color.Yellow, this.state.primaryMarkerSize, false);
                chart.AdditionalMarkersManager.QuickRefresh();
            }
            if (showStatus == true && state.isAutoRefreshOn == false)
            {
                UpdateLiveMarker();
            }

            if (!chart.Focused)
            {
                this.RedrawChart(true);
            }
        }
        else
        {
            state.isRefreshEnabled = false;
            state.isChartActive = false;

            GetEcuSetting().SendLoadedEvent();
            GetEcuSetting().SendChangedEvent();
        }

        if (state.isVisibleLatched == false)
        {
            state.isVisibleLatched = true;
        }
    }

    /// <summary>
    /// Hides the chart, stops live updates and resets marker 1 when focus leaves the chart; the
    /// next chartPanel paint makes the chart visible again.
    /// </summary>
    private void Chart_Leave(object e, EventArgs p)
    {
        state.isVisibleLatched = false;
        if (this.tableListBox.Visible)
        {
            this.tableListBox.Visible = false;
        }

        this.chart.Visible = false;
        state.isChartActive = false;
        state.isRefreshEnabled = false;
        chart.AdditionalMarkersManager.SetMarker(1, 0, 0, 0, CrossingChartsLibrary.STYLEPOINT.TRIANGLE, Color.Yellow, state.secondaryMarkerSize, false);
        chart.AdditionalMarkersManager.QuickRefresh();

        if (state.isVisibleLatched == true)
        {
            state.isVisibleLatched = false;
        }
        else
        {
            state.isVisibleLatched = true;
        }
    }

    /// <summary>
    /// Every panel paint forces the chart visible, which restores it after Chart_Leave hid it.
    /// </summary>
    private void ChartPanel_Paint(object e, PaintEventArgs p)
    {
        this.chart.Visible = true;
    }

    /// <summary>
    /// Entering the chart closes the table list, reactivates live updates and rebuilds the surface
    /// fully.
    /// </summary>
    private void Chart_Enter(object e, EventArgs p)
    {
        if (this.tableListBox.Visible)
        {
            this.tableListBox.Visible = false;
        }

        state.isChartActive = true;
        state.isVisibleLatched = true;
        this.RedrawChart(true);
    }

    private void Chart_MouseMove(object sender, MouseEventArgs e)
    {
    }

    private void ChartPanel_Validated(object sender, EventArgs e)
    {
    }

    /// <summary>
    /// Keeps a column of table buttons in tableListBox when there is more than one table. A
    /// weighted ecy() sum decides between rebuilding and only recoloring, and a zero old or new sum
    /// always rebuilds. Visibility then follows isTableListVisible.
    /// </summary>
    private void UpdateTableList()
    {
        if (GetEcuSetting().DynamicTable.ecy().GetCount() > 1)
        {
            var needsRebuild = false;
            var remaining = GetEcuSetting().DynamicTable.ecy().GetCount();
            var tableSum = 0d;
            int tableIndex = 0;

            while (remaining != 0)
            {
                tableIndex = remaining - 1;
                tableSum += GetEcuSetting().DynamicTable.ecy()[tableIndex] * AxisWeights.Weights[tableIndex];
                remaining -= 1;
            }

            if (this.state.lastTableSum != tableSum || tableSum == 0 || this.state.lastTableSum == 0)
            {
                needsRebuild = true;
            }
            else
            {
                needsRebuild = false;
            }

            this.state.lastTableSum = tableSum;

            string axisTitle = this.GetRealtimeData()[GetEcuSetting().DynamicTable.ecy().GetChannelIndex()].GetFullLabel() + StringLookup.GetString(-765987775) + this.GetRealtimeData()[GetEcuSetting().DynamicTable.ecy().GetChannelIndex()].GetUnitLabel() + StringLookup.GetString(-766025061);

            // The rebuild stacks buttons from the last table down, so the last table sits at the
            // top and table 0 at the bottom, 24 scaled pixels apart. The selected table is pink
            // and the others gray.
            if (needsRebuild)
            {
                if (tableListBox.Controls.Count > 1)
                {
                    tableListBox.Controls.Clear();
                }

                tableAxisLabel = new VerticalLabel();
                tableAxisLabel.Text = axisTitle;
                tableAxisLabel.TextOrigin = CaptionAlignment.Vertical;
                var textSize = TextRenderer.MeasureText(tableAxisLabel.Text, tableAxisLabel.Font);
                tableAxisLabel.Height = textSize.Width + ScaleManager.ScaleInt(10);
                tableAxisLabel.Width = ScaleManager.ScaleInt(16);
                tableAxisLabel.Visible = true;
                tableAxisLabel.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left);
                tableAxisLabel.Left = ScaleManager.ScaleInt(7);
                tableAxisLabel.BackColor = Color.Transparent;
                tableAxisLabel.ForeColor = Color.WhiteSmoke;

                tableListBox.Controls.Add(this.tableAxisLabel);

                var buttonCount = GetEcuSetting().DynamicTable.ecy().GetCount();
                var buttonIndex = 0;
                var buttonTop = ScaleManager.ScaleInt(16);

                while (buttonCount != 0)
                {
                    buttonIndex = buttonCount - 1;
                    tableButtons[buttonIndex] = new Button();
                    {
                        var button = tableButtons[buttonIndex];
                        button.Name = this.buttonNamePrefix + buttonIndex;
                        button.Text = GetEcuSetting().DynamicTable.ecy()[buttonIndex].ToString();
                        button.AutoSize = false;
                        button.Location = new Point(ScaleManager.ScaleInt(20), buttonTop);
                        button.Size = new Size(tableListBox.Width - (this.tableAxisLabel.Width * 2), ScaleManager.ScaleInt(22));
                        button.FlatStyle = FlatStyle.Popup;
                        button.TextAlign = ContentAlignment.MiddleLeft;
                        if (this.GetSelectedTable() == buttonIndex)
                        {
                            button.BackColor = Color.LightPink;
                        }
                        else
                        {
                            button.BackColor = Color.LightGray;
                        }

                        button.ForeColor = Color.Black;
                        button.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
                        button.Click += this.TableButton_Click;
                    }

                    tableListBox.Controls.Add(tableButtons[buttonIndex]);
                    buttonTop += ScaleManager.ScaleInt(24);

                    buttonCount -= 1;
                }

                // The box is sized to fit the taller of label and buttons. With three tables and
                // no scaling, buttonTop ends at 16 + 3 × 24 = 88, so the height is 108 unless the
                // label is taller.
                if (this.tableAxisLabel.Height > buttonTop)
                {
                    tableListBox.Height = this.tableAxisLabel.Height + ScaleManager.ScaleInt(32);
                }
                else
                {
                    tableListBox.Height = buttonTop + ScaleManager.ScaleInt(20);
                }

                if (tableListBox.Height > this.tableAxisLabel.Height)
                {
                    this.tableAxisLabel.Height = tableListBox.Height;
                }

                this.tableAxisLabel.Top = tableListBox.Height - this.tableAxisLabel.Height - ScaleManager.ScaleInt(7);
            }
            else
            {
                // Recolor-only path: it reuses the buttons from the last rebuild, which the first
                // call always creates because lastTableSum starts at 0.
                var buttonCount = GetEcuSetting().DynamicTable.ecy().GetCount();
                var buttonIndex = 0;
                while (buttonCount != 0)
                {
                    buttonIndex = buttonCount - 1;
                    if (this.GetSelectedTable() == buttonIndex)
                    {
                        tableButtons[buttonIndex].BackColor = Color.LightPink;
                    }
                    else
                    {
                        tableButtons[buttonIndex].BackColor = Color.LightGray;
                    }

                    buttonCount -= 1;
                }
            }

            if (state.isTableListVisible == true)
            {
                if (!this.tableListBox.Visible)
                {
                    this.tableListBox.Visible = true;
                }
            }
            else if (this.tableListBox.Visible)
            {
                this.tableListBox.Visible = false;
            }
        }
        else
        {
            this.tableListBox.Visible = false;
        }
    }

    /// <summary>
    /// Recovers the table index from the button name by stripping the prefix and parsing the rest
    /// as a 16-bit integer, then raises TableIndexChanged and rebuilds the surface.
    /// </summary>
    private void TableButton_Click(object e, EventArgs p)
    {
        int tableIndex = Convert.ToInt16((e as Button).Name.Replace(this.buttonNamePrefix, string.Empty));
        this.SetSelectedTable(tableIndex);
        TableIndexChanged?.Invoke(this, new IndexChangedEventArgs(this.GetSelectedTable()));

        this.RedrawChart(true);
    }

    private void CheckHotSpot(CustomGraphics graphics, int seriesIndex, int itemIndex, ref bool hotSpotInPosition)
    {
    }

    /// <summary>
    /// Adds the current selection back, or the anchor when it is empty, then raises the bounding
    /// range with items as columns and series as rows. Cells at (series 2, item 3), (3, 3) and (2,
    /// 4) give RaiseSelectionRange(3, 2, 4, 3). With an empty selection Min throws, the catch
    /// swallows it and nothing is raised.
    /// </summary>
    private void UpdateSelectionRange()
    {
        string debugText = StringLookup.GetString(-765997594);
        var selection = chart.SelectionItems;
        var selectedSeries = new int[selection.Count];
        var selectedItems = new int[selection.Count];
        if (selection.Count >= 1)
        {
            for (int index = 0; index < selection.Count; index++)
            {
                var caption = (CrossingChartsLibrary.ValueCaption)selection[index];
                selectedSeries[index] = caption.seriesIndex;
                selectedItems[index] = caption.itemIndex;
                debugText += selectedSeries[index] + StringLookup.GetString(-765997792) + selectedItems[index] + StringLookup.GetString(-766025078);
            }

            for (int index = 0; index < selection.Count; index++)
                chart.SelectionAddItem(selectedSeries[index], selectedItems[index]);
        }
        else
        {
            chart.SelectionAddItem(state.selectedX, state.selectedZ);
        }

        try
        {
            int minSeries = selectedSeries.Min();
            int maxSeries = selectedSeries.Max();
            int minItem = selectedItems.Min();
            int maxItem = selectedItems.Max();
            RaiseSelectionRange(minItem, minSeries, maxItem, maxSeries);
        }
        catch
        {
        }
    }

    /// <summary>
    /// Refreshes the info box on every call, then raises SelectionRangeChanged only when not
    /// restoring, when no bound is negative and when the range differs from the last one raised.
    /// </summary>
    private void RaiseSelectionRange(int startColumn, int startRow, int endColumn, int endRow)
    {
        UpdateSelectionInfo();
        if (isRestoringSelection)
        {
            return;
        }

        if (0 > startColumn | 0 > startRow | 0 > endColumn | 0 > endRow)
        {
            return;
        }

        var range = new CellRange(startColumn, startRow, endColumn, endRow);
        if (lastSelectionRange != range)
        {
            lastSelectionRange = range;
            SelectionRangeChanged?.Invoke(this, new SelectionEventArgs(range));
        }
    }

    /// <summary>
    /// Applies a range from outside, with rows taken as series (X) and columns as items (Z), the
    /// reverse of the mapping in RaiseSelectionRange. The start corner becomes the anchor, and the
    /// rectangle is stored for RedrawChart to reselect after a rebuild.
    /// </summary>
    public void RestoreSelection(CellRange value)
    {
        var watch = Stopwatch.StartNew();
        isRestoringSelection = true;
        state.selectedZ = 0;
        state.selectedX = 0;
        chart.SelectionClear();
        state.selectedX = value.GetStartRow();
        state.selectedZ = value.GetStartColumn();
        for (int row = value.GetStartRow(); row <= value.GetEndRow(); row++)
        {
            for (int column = value.GetStartColumn(); column <= value.GetEndColumn(); column++)
                chart.SelectionAddItem(row, column);
        }

        state.rangeMinCol = value.GetStartColumn();
        state.rangeMinRow = value.GetStartRow();
        state.rangeMaxCol = value.GetEndColumn();
        state.rangeMaxRow = value.GetEndRow();
        this.UpdateSelectionInfo();
        chart.SelectionRefresh();
        Console.WriteLine(StringLookup.GetString(-765997653) + value.GetStartColumn() + StringLookup.GetString(-766034436) + value.GetStartRow() + StringLookup.GetString(-766034436) + value.GetEndColumn() + StringLookup.GetString(-766034436) + value.GetEndRow() + StringLookup.GetString(-765997633) + value.GetStartColumn() + StringLookup.GetString(-765997492) + value.GetStartRow() + StringLookup.GetString(-765997478) + value.GetEndColumn() + StringLookup.GetString(-765997463) + value.GetEndRow() + StringLookup.GetString(-765997448));
        watch.Stop();
        isRestoringSelection = false;
    }

    public void RefreshChartView()
    {
        chart.RefreshChart();
    }

    /// <summary>
    /// Redraws only when the table actually changes. Refresh is false, so with unchanged axes the
    /// new table's values are updated in place.
    /// </summary>
    public void SelectTable(int tableIndex)
    {
        if (tableIndex != this.GetSelectedTable())
        {
            this.SetSelectedTable(tableIndex);
            this.RedrawChart(false);
        }
        this.SetSelectedTable(tableIndex);
    }

    /// <summary>
    /// Smooths the rectangle of selected cells through SmoothTableArea, starting at the lowest item
    /// and series and spanning the distinct item and series counts. Refresh is enabled while the
    /// setting events fire, so they redraw, and is off again on exit; Chart_KeyRepeat enables it
    /// once the key action ends.
    /// </summary>
    private void SmoothSelection()
    {
        int itemCount = 0;
        int seriesCount = 0;
        state.isCopyPending = true;
        state.isRefreshEnabled = true;
        var selection = chart.SelectionItems;
        var selectedSeries = new int[selection.Count];
        var selectedItems = new int[selection.Count];
        if (selection.Count >= 1)
        {
            for (int index = 0; index < selection.Count; index++)
            {
                var caption = (CrossingChartsLibrary.ValueCaption)selection[index];
                selectedSeries[index] = caption.seriesIndex;
                selectedItems[index] = caption.itemIndex;
                if ((caption.itemIndex >= itemCount || itemCount == 0))
                {
                    itemCount = itemCount + 1;
                }

                if ((caption.seriesIndex >= seriesCount || seriesCount == 0))
                {
                    seriesCount = seriesCount + 1;
                }
            }

            for (int index = 0; index < selection.Count; index++)
                chart.SelectionAddItem(selectedSeries[index], selectedItems[index]);
        }
        else
        {
            chart.SelectionAddItem(state.selectedX, state.selectedZ);
        }

        var distinctItems = selectedItems.Distinct();
        Console.WriteLine(StringLookup.GetString(-765997455) + string.Join(StringLookup.GetString(-765997539), distinctItems));
        var distinctSeries = selectedSeries.Distinct();
        Console.WriteLine(StringLookup.GetString(-765997547) + string.Join(StringLookup.GetString(-765997539), distinctSeries));
        // The counts used are the distinct indices; the tallies from the loop above are replaced
        // here.
        itemCount = distinctItems.Count();
        seriesCount = distinctSeries.Count();
        var minItem = selectedItems.Min();
        var minSeries = selectedSeries.Min();
        DynamicTableGrid.SmoothTableArea(minItem, minSeries, itemCount, seriesCount, GetEcuSetting(), this.GetSelectedTable());
        GetEcuSetting().SendLoadedEvent();
        GetEcuSetting().SendChangedEvent();
        state.isRefreshEnabled = false;
    }

    private void ContextMenu_MouseDown(object sender, MouseEventArgs e)
    {
    }

    private void SelectionInfoBox_Enter(object sender, EventArgs e)
    {
    }

    private void StatusLabel_Click(object sender, EventArgs e)
    {
    }

    private void Chart_MouseHover(object sender, EventArgs e)
    {
    }

    private void ContextMenu_Opening(object sender, CancelEventArgs e)
    {
    }

    private void LockSelectionMenu_Click(object sender, EventArgs e)
    {
    }

    private void StepOptions_Click(object e, EventArgs p)
    {
    }

    private void TraceMenu_Click(object sender, EventArgs e)
    {
    }

    /// <summary>
    /// Applies the status flag at once when the timer is not already running live updates.
    /// </summary>
    internal void SetShowStatus(bool value)
    {
        showStatus = value;
        if (state.isAutoRefreshOn == false)
        {
            UpdateLiveMarker();
        }
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && (components != null))
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    private IContainer components;

    /// <summary>
    /// Builds every control and wires events. The chartPanel VisibleChanged handler flips the
    /// chart's visibility by isVisibleLatched. The chart's Load handler subscribes the setting
    /// events, creates the 80 ms timer, tunes angles, units, valueChannelId and invertXAxis by
    /// setting name, sets isInitialized, starts the timer and wires the menus. Each tick shows the
    /// table list in the parent's parent's 3D mode and runs UpdateLiveMarker while live updates
    /// flow. PreviewKeyDown turns on quick select for Ctrl or Space during live data and starts H
    /// or V interpolation unless one is running.
    /// </summary>
    private void InitializeComponent()
    {
        components = new Container();
        var resources = new ComponentResourceManager(typeof(TableChartControl));
        this.spareLabelA = new Label();
        this.spareLabelB = new Label();
        this.chartPanel = new Panel();
        this.tableListBox = new main.FenleLinGroupBox();
        this.selectionInfoBox = new main.FenleLinGroupBox();
        this.selectionInfoLabel = new Label();
        this.statusLabel = new Label();
        this.debugInfoBox = new main.FenleLinGroupBox();
        this.updateCounterLabel = new Label();
        this.averageTimeLabel = new Label();
        this.refreshTimeLabel = new Label();
        this.totalTimeLabel = new Label();
        this.counterLabel = new Label();
        this.counterCaptionLabel = new Label();
        this.cellCaptionLabel = new Label();
        this.cellLabel = new Label();
        this.chart = new CrossingChartsLibrary.CrossingCharts();
        this.chartContextMenu = new ContextMenuStrip(this.components);
        this.hInterpolateMenuItem = new ToolStripMenuItem();
        this.vInterpolateMenuItem = new ToolStripMenuItem();
        this.lockSelectionMenuItem = new ToolStripMenuItem();
        this.unlockSelectionMenuItem = new ToolStripMenuItem();
        this.resetMenuItem = new ToolStripMenuItem();
        this.valueLabelsMenuItem = new ToolStripMenuItem();
        this.coloredByValueMenuItem = new ToolStripMenuItem();
        this.quickSelectMenuItem = new ToolStripMenuItem();
        this.verticalRotationMenuItem = new ToolStripMenuItem();
        this.maxOnLeftMenuItem = new ToolStripMenuItem();
        this.stepOptionsMenuItem = new ToolStripMenuItem();
        this.minStepMenuItem = new ToolStripMenuItem();
        this.minStepSmallMenuItem = new ToolStripMenuItem();
        this.minStepStandardMenuItem = new ToolStripMenuItem();
        this.minStepLargeMenuItem = new ToolStripMenuItem();
        this.maxStepMenuItem = new ToolStripMenuItem();
        this.maxStepSmallMenuItem = new ToolStripMenuItem();
        this.maxStepStandardMenuItem = new ToolStripMenuItem();
        this.maxStepLargeMenuItem = new ToolStripMenuItem();
        this.sequenceChangeMenuItem = new ToolStripMenuItem();
        this.displayCellValuesMenuItem = new ToolStripMenuItem();
        this.traceSpeedMenuItem = new ToolStripMenuItem();
        this.traceDisabledMenuItem = new ToolStripMenuItem();
        this.traceFastMenuItem = new ToolStripMenuItem();
        this.traceNormalMenuItem = new ToolStripMenuItem();
        this.traceSlowMenuItem = new ToolStripMenuItem();
        this.select1x1MenuItem = new ToolStripMenuItem();
        this.select1x3MenuItem = new ToolStripMenuItem();
        this.select3x3MenuItem = new ToolStripMenuItem();
        this.vInterpolationMenuItem = new ToolStripMenuItem();
        this.lockSelectionMenuItem2 = new ToolStripMenuItem();
        this.unlockSelectionMenuItem2 = new ToolStripMenuItem();
        this.coloredByValueMenuItem2 = new ToolStripMenuItem();
        this.chartPanel.SuspendLayout();
        this.selectionInfoBox.SuspendLayout();
        this.debugInfoBox.SuspendLayout();
        this.chartContextMenu.SuspendLayout();
        this.SuspendLayout();
        // 
        // spareLabelA
        // 
        this.spareLabelA.Location = new Point(0, 0);
        this.spareLabelA.Name = StringLookup.GetString(-765997519);
        this.spareLabelA.Size = new Size(100, 23);
        this.spareLabelA.TabIndex = 0;
        // 
        // spareLabelB
        // 
        this.spareLabelB.Location = new Point(0, 0);
        this.spareLabelB.Name = StringLookup.GetString(-765997357);
        this.spareLabelB.Size = new Size(100, 23);
        this.spareLabelB.TabIndex = 0;
        // 
        // chartPanel
        // 
        this.chartPanel.BackColor = Color.FromArgb(64, 64, 64);
        this.chartPanel.Controls.Add(this.tableListBox);
        this.chartPanel.Controls.Add(this.selectionInfoBox);
        this.chartPanel.Controls.Add(this.statusLabel);
        this.chartPanel.Controls.Add(this.debugInfoBox);
        this.chartPanel.Controls.Add(this.chart);
        this.chartPanel.Dock = DockStyle.Fill;
        this.chartPanel.ForeColor = Color.WhiteSmoke;
        this.chartPanel.Location = new Point(0, 0);
        this.chartPanel.Margin = new Padding(0);
        this.chartPanel.Name = StringLookup.GetString(-765997322);
        this.chartPanel.Size = new Size(925, 500);
        this.chartPanel.TabIndex = 0;
        this.chartPanel.VisibleChanged += new EventHandler((object sender, EventArgs e) =>
        {
            if (state.isVisibleLatched)
            {
                this.chart.Visible = false;
                state.isChartActive = false;
                state.isRefreshEnabled = false;
                state.isVisibleLatched = false;
            }
            else if (!state.isVisibleLatched)
            {
                this.chart.Visible = true;
                state.isChartActive = true;
                state.isRefreshEnabled = true;
                state.isVisibleLatched = true;
            }

            if (!this.chartPanel.Visible)
            {
                state.isChartActive = false;
                state.isRefreshEnabled = false;
            }
        });
        this.chartPanel.Paint += new PaintEventHandler(this.ChartPanel_Paint);
        this.chartPanel.Validated += new EventHandler(this.ChartPanel_Validated);
        // 
        // tableListBox
        // 
        this.tableListBox.Anchor = AnchorStyles.Top | AnchorStyles.Right;
        this.tableListBox.BackColor = Color.FromArgb(64, 64, 64);
        this.tableListBox.SetBorderColor(Color.WhiteSmoke);
        this.tableListBox.CornerRadius = 12;
        this.tableListBox.BorderWidth = 1;
        this.tableListBox.SetFillColor(Color.FromArgb(64, 64, 64));
        this.tableListBox.ForeColor = Color.White;
        this.tableListBox.SetHoverIndex(0);
        this.tableListBox.Location = new Point(855, 2);
        this.tableListBox.Margin = new Padding(0);
        this.tableListBox.Name = StringLookup.GetString(-765997424);
        this.tableListBox.Padding = new Padding(0);
        this.tableListBox.SetSelectedIndex(0);
        this.tableListBox.Size = new Size(70, 170);
        this.tableListBox.TabIndex = 9999;
        this.tableListBox.SetTabbed(false);
        this.tableListBox.TabStop = false;
        this.tableListBox.Text = StringLookup.GetString(-765997380);
        this.tableListBox.Visible = false;
        // 
        // selectionInfoBox
        // 
        this.selectionInfoBox.BackColor = Color.Transparent;
        this.selectionInfoBox.SetBorderColor(Color.WhiteSmoke);
        this.selectionInfoBox.CornerRadius = 12;
        this.selectionInfoBox.BorderWidth = 1;
        this.selectionInfoBox.Controls.Add(this.selectionInfoLabel);
        this.selectionInfoBox.SetFillColor(Color.FromArgb(64, 64, 64));
        this.selectionInfoBox.ForeColor = Color.White;
        this.selectionInfoBox.SetHoverIndex(0);
        this.selectionInfoBox.Location = new Point(0, 1);
        this.selectionInfoBox.Margin = new Padding(0);
        this.selectionInfoBox.Name = StringLookup.GetString(-765997238);
        this.selectionInfoBox.Padding = new Padding(0);
        this.selectionInfoBox.SetSelectedIndex(0);
        this.selectionInfoBox.Size = new Size(320, 38);
        this.selectionInfoBox.TabIndex = 10;
        this.selectionInfoBox.SetTabbed(false);
        this.selectionInfoBox.TabStop = false;
        this.selectionInfoBox.Text = StringLookup.GetString(-765997204);
        this.selectionInfoBox.Visible = false;
        this.selectionInfoBox.Enter += new EventHandler(this.SelectionInfoBox_Enter);
        // 
        // selectionInfoLabel
        // 
        this.selectionInfoLabel.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
        this.selectionInfoLabel.AutoSize = true;
        this.selectionInfoLabel.Font = new Font(StringLookup.GetString(-766021353), 9F, FontStyle.Bold, GraphicsUnit.Point, 0);
        this.selectionInfoLabel.ForeColor = Color.WhiteSmoke;
        this.selectionInfoLabel.Location = new Point(3, 15);
        this.selectionInfoLabel.Name = StringLookup.GetString(-765997185);
        this.selectionInfoLabel.Size = new Size(120, 13);
        this.selectionInfoLabel.TabIndex = 5;
        this.selectionInfoLabel.Text = StringLookup.GetString(-765997305);
        // 
        // statusLabel
        // 
        this.statusLabel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
        this.statusLabel.BackColor = Color.Transparent;
        this.statusLabel.Font = new Font(StringLookup.GetString(-766021353), 9F, FontStyle.Bold, GraphicsUnit.Point, 0);
        this.statusLabel.ForeColor = Color.Red;
        this.statusLabel.Location = new Point(377, 483);
        this.statusLabel.Name = StringLookup.GetString(-765997269);
        this.statusLabel.RightToLeft = RightToLeft.No;
        this.statusLabel.Size = new Size(548, 17);
        this.statusLabel.TabIndex = 7;
        this.statusLabel.TextAlign = ContentAlignment.MiddleRight;
        this.statusLabel.Click += new EventHandler(this.StatusLabel_Click);
        // 
        // debugInfoBox
        // 
        this.debugInfoBox.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
        this.debugInfoBox.BackColor = Color.Transparent;
        this.debugInfoBox.SetBorderColor(Color.WhiteSmoke);
        this.debugInfoBox.CornerRadius = 12;
        this.debugInfoBox.BorderWidth = 1;
        this.debugInfoBox.Controls.Add(this.updateCounterLabel);
        this.debugInfoBox.Controls.Add(this.averageTimeLabel);
        this.debugInfoBox.Controls.Add(this.refreshTimeLabel);
        this.debugInfoBox.Controls.Add(this.totalTimeLabel);
        this.debugInfoBox.Controls.Add(this.counterLabel);
        this.debugInfoBox.Controls.Add(this.counterCaptionLabel);
        this.debugInfoBox.Controls.Add(this.cellCaptionLabel);
        this.debugInfoBox.Controls.Add(this.cellLabel);
        this.debugInfoBox.SetFillColor(Color.FromArgb(64, 64, 64));
        this.debugInfoBox.ForeColor = Color.White;
        this.debugInfoBox.SetHoverIndex(0);
        this.debugInfoBox.Location = new Point(0, 394);
        this.debugInfoBox.Margin = new Padding(0);
        this.debugInfoBox.Name = StringLookup.GetString(-765997250);
        this.debugInfoBox.Padding = new Padding(0);
        this.debugInfoBox.SetSelectedIndex(0);
        this.debugInfoBox.Size = new Size(125, 106);
        this.debugInfoBox.TabIndex = 4;
        this.debugInfoBox.SetTabbed(false);
        this.debugInfoBox.TabStop = false;
        this.debugInfoBox.Text = StringLookup.GetString(-765997095);
        this.debugInfoBox.Visible = false;
        this.debugInfoBox.Enter += new EventHandler(this.DebugInfoBox_Enter);
        // 
        // updateCounterLabel
        // 
        this.updateCounterLabel.Font = new Font(StringLookup.GetString(-766021353), 9F, FontStyle.Regular, GraphicsUnit.Point, 0);
        this.updateCounterLabel.Location = new Point(3, 86);
        this.updateCounterLabel.Name = StringLookup.GetString(-765997099);
        this.updateCounterLabel.Size = new Size(114, 15);
        this.updateCounterLabel.TabIndex = 13;
        this.updateCounterLabel.Text = StringLookup.GetString(-765997061);
        // 
        // averageTimeLabel
        // 
        this.averageTimeLabel.Font = new Font(StringLookup.GetString(-766021353), 9F, FontStyle.Regular, GraphicsUnit.Point, 0);
        this.averageTimeLabel.Location = new Point(3, 71);
        this.averageTimeLabel.Name = StringLookup.GetString(-765997172);
        this.averageTimeLabel.Size = new Size(136, 15);
        this.averageTimeLabel.TabIndex = 12;
        this.averageTimeLabel.Text = StringLookup.GetString(-765997154);
        // 
        // refreshTimeLabel
        // 
        this.refreshTimeLabel.Font = new Font(StringLookup.GetString(-766021353), 9F, FontStyle.Regular, GraphicsUnit.Point, 0);
        this.refreshTimeLabel.Location = new Point(3, 56);
        this.refreshTimeLabel.Name = StringLookup.GetString(-765997147);
        this.refreshTimeLabel.Size = new Size(138, 15);
        this.refreshTimeLabel.TabIndex = 11;
        this.refreshTimeLabel.Text = StringLookup.GetString(-765997129);
        // 
        // totalTimeLabel
        // 
        this.totalTimeLabel.Font = new Font(StringLookup.GetString(-766021353), 9F, FontStyle.Regular, GraphicsUnit.Point, 0);
        this.totalTimeLabel.Location = new Point(3, 41);
        this.totalTimeLabel.Name = StringLookup.GetString(-765996962);
        this.totalTimeLabel.Size = new Size(138, 15);
        this.totalTimeLabel.TabIndex = 10;
        this.totalTimeLabel.Text = StringLookup.GetString(-765996960);
        // 
        // counterLabel
        // 
        this.counterLabel.Font = new Font(StringLookup.GetString(-766021353), 9F, FontStyle.Regular, GraphicsUnit.Point, 0);
        this.counterLabel.ForeColor = Color.SteelBlue;
        this.counterLabel.Location = new Point(85, 27);
        this.counterLabel.Name = StringLookup.GetString(-765996941);
        this.counterLabel.Size = new Size(49, 16);
        this.counterLabel.TabIndex = 6;
        this.counterLabel.Text = StringLookup.GetString(-765997031);
        // 
        // counterCaptionLabel
        // 
        this.counterCaptionLabel.Font = new Font(StringLookup.GetString(-766021353), 9F, FontStyle.Regular, GraphicsUnit.Point, 0);
        this.counterCaptionLabel.ForeColor = Color.WhiteSmoke;
        this.counterCaptionLabel.Location = new Point(3, 27);
        this.counterCaptionLabel.Name = StringLookup.GetString(-765999684);
        this.counterCaptionLabel.Size = new Size(61, 16);
        this.counterCaptionLabel.TabIndex = 4;
        this.counterCaptionLabel.Text = StringLookup.GetString(-765997035);
        // 
        // cellCaptionLabel
        // 
        this.cellCaptionLabel.Font = new Font(StringLookup.GetString(-766021353), 9F, FontStyle.Regular, GraphicsUnit.Point, 0);
        this.cellCaptionLabel.Location = new Point(2, 13);
        this.cellCaptionLabel.Name = StringLookup.GetString(-765984869);
        this.cellCaptionLabel.Size = new Size(84, 16);
        this.cellCaptionLabel.TabIndex = 1;
        this.cellCaptionLabel.Text = StringLookup.GetString(-765997018);
        // 
        // cellLabel
        // 
        this.cellLabel.Font = new Font(StringLookup.GetString(-766021353), 9F, FontStyle.Regular, GraphicsUnit.Point, 0);
        this.cellLabel.Location = new Point(85, 13);
        this.cellLabel.Name = StringLookup.GetString(-765996856);
        this.cellLabel.Size = new Size(49, 16);
        this.cellLabel.TabIndex = 2;
        this.cellLabel.Text = StringLookup.GetString(-765996846);
        // 
        // chart
        // 
        this.chart.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
        this.chart.AutoRefresh = false;
        this.chart.BackColor = Color.Black;
        this.chart.BackgroundImageLayout = ImageLayout.None;
        this.chart.BackStyle = CrossingChartsLibrary.STYLEBACKGROUND.NOTHING;
        this.chart.BorderColor = Color.FromArgb(64, 64, 64);
        this.chart.BubbleMaxRadius = 100;
        this.chart.BuiltinDialogAllowed = true;
        this.chart.BuiltinDialogLanguage = CrossingChartsLibrary.LANGUAGE.ENGLISH;
        this.chart.Calculation = CrossingChartsLibrary.CALCULATION.NONE;
        this.chart.CastShadows = true;
        this.chart.CausesValidation = false;
        this.chart.ChartInnerRectangle = new Rectangle(0, 0, 0, 0);
        this.chart.ClipChartArea = false;
        this.chart.CompositeMode = false;
        this.chart.DataSource = null;
        this.chart.DataSourceMode = CrossingChartsLibrary.DATASOURCE_SCHEME.SERIES_IN_ROWS;
        this.chart.DataTableAdditionalRowTitle = null;
        this.chart.DataTableAdditionalRowValues = null;
        this.chart.DataTableBackColor = Color.Black;
        this.chart.DataTableColor = Color.Black;
        this.chart.DataTableFont = new Font(StringLookup.GetString(-766021353), 11F);
        this.chart.DataTableLastIndex = 0;
        this.chart.DataTableStartIndex = 0;
        this.chart.DataTableText = StringLookup.GetString(-765996820);
        this.chart.Depth = 30;
        this.chart.EnableDragItems = false;
        this.chart.EnableDragItemsWithControlKey = false;
        this.chart.EnableDragItemsWithoutSelection = true;
        this.chart.EnableRectangularSelectionOnDrag = false;
        this.chart.EnableRotationOnSurfaceArea = true;
        this.chart.EnableSelectItemsWithSHIFTKey = true;
        this.chart.Font = new Font(StringLookup.GetString(-766021353), 8F, FontStyle.Regular, GraphicsUnit.Point, 0);
        this.chart.ForeColor = Color.Black;
        this.chart.FrontLayerColor = Color.GreenYellow;
        this.chart.GanttSetToday = new DateTime(2015, 7, 29, 22, 57, 47, 312);
        this.chart.GanttSetTodayLabel = StringLookup.GetString(-765996803);
        this.chart.GaugeBackStyle = null;
        this.chart.GaugeBigTickStyle = null;
        this.chart.GaugeBorderStyle = null;
        this.chart.GaugeCentralCircleBackStyle = null;
        this.chart.GaugeCentralCircleBorderStyle = null;
        this.chart.GaugeCentralCircleRadius = null;
        this.chart.GaugeMarginFactor = 0.1F;
        this.chart.GaugeNeedleStyle = null;
        this.chart.GaugeRangeColors = null;
        this.chart.GaugesDividersCount = null;
        this.chart.GaugeSmallTickStyle = null;
        this.chart.GaugesNumericFormat = null;
        this.chart.GaugesScaleMaximum = null;
        this.chart.GaugesScaleMinimum = null;
        this.chart.GaugesScaleMode = null;
        this.chart.GaugeTitles = null;
        this.chart.GaugeTitlesFont = new Font(StringLookup.GetString(-766021353), 10F);
        this.chart.GridBackgroundImage = null;
        this.chart.GridBackgroundImageTransparency = 0;
        this.chart.HoleSize = 40;
        this.chart.HotSpotBackColor = Color.FromArgb(220, 255, 255, 64);
        this.chart.HotSpotColor = Color.FromArgb(0, 0, 128);
        this.chart.HotSpotDateTimeFormat = StringLookup.GetString(-765996919);
        this.chart.HotSpotLabelEnabled = true;
        this.chart.HotSpotLabelOffset = ((PointF)(resources.GetObject(StringLookup.GetString(-765996927))));
        this.chart.HotSpotLabelShadowColor = Color.Black;
        this.chart.HotSpotLabelShadowOffset = 2;
        this.chart.HotSpotLabelStyle = CrossingChartsLibrary.HOTSPOT_LABEL_STYLE.DEFAULT;
        this.chart.HotSpotNumericFormat = StringLookup.GetString(-766034768);
        this.chart.HotSpotOutlineEnabled = true;
        this.chart.HotSpotsEnabled = true;
        this.chart.HotSpotsHitTestPrecision = 10;
        this.chart.HotSpotShowCross = false;
        this.chart.HotSpotTooltips = null;
        this.chart.Image = ((Bitmap)(resources.GetObject(StringLookup.GetString(-765996870))));
        this.chart.ItemsColors = null;
        this.chart.ItemsHighlight = null;
        this.chart.ItemsLegend = null;
        this.chart.ItemsLineWidth = 2F;
        this.chart.LegendAlignment = CrossingChartsLibrary.STYLEALIGNMENT.TOP;
        this.chart.LegendBackColor = Color.Black;
        this.chart.LegendColor = Color.Black;
        this.chart.LegendColorChartSteps = 5;
        this.chart.LegendFont = new Font(StringLookup.GetString(-766021353), 12F);
        this.chart.LegendInnerPadding = 0;
        this.chart.LegendText = StringLookup.GetString(-765996730);
        this.chart.LicenseeIdentifier = StringLookup.GetString(-765998420);
        this.chart.Location = new Point(0, 0);
        this.chart.Margin = new Padding(0);
        this.chart.MarginBottom = 20;
        this.chart.MarginLeft = 20;
        this.chart.MarginRight = 20;
        this.chart.MarginTop = 20;
        this.chart.MarkHighest = false;
        this.chart.MarkLowest = false;
        this.chart.Name = StringLookup.GetString(-765996717);
        this.chart.PointSize = 4;
        this.chart.PointStyle = CrossingChartsLibrary.STYLEPOINT.DIAMOND;
        this.chart.Quality = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
        this.chart.QualityMarkers = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
        this.chart.Resolution = 72;
        this.chart.SelectionAutoHighlight = false;
        this.chart.SelectionAutoHighlightBounded = true;
        this.chart.SelectionAutoHighlightColor = Color.Yellow;
        this.chart.SelectionAutoHighlightLineWidth = 2F;
        this.chart.SelectionClearOnMouseClick = true;
        this.chart.SelectionDisabled = false;
        this.chart.SelectionMaxCount = 99999999;
        this.chart.Series = null;
        this.chart.SeriesBorderStyle = null;
        this.chart.SeriesColor = null;
        this.chart.SeriesFillStyle = null;
        this.chart.SeriesGap = 0.25D;
        this.chart.SeriesLegend = null;
        this.chart.SeriesLineStyle = null;
        this.chart.SeriesPictures = null;
        this.chart.SeriesPointColor = null;
        this.chart.SeriesPointSize = null;
        this.chart.SeriesPointStyle = null;
        this.chart.ShadowColored = false;
        this.chart.ShadowOffset = 5;
        this.chart.ShadowSmooth = true;
        this.chart.ShowDataTable = true;
        this.chart.ShowDividersX = false;
        this.chart.ShowDividersY = true;
        this.chart.ShowDividersZ = true;
        this.chart.ShowFrontLayer = false;
        this.chart.ShowItemsLegend = false;
        this.chart.ShowLegend = true;
        this.chart.ShowLegendInDataTable = true;
        this.chart.ShowPoints = true;
        this.chart.ShowSolidColors = false;
        this.chart.ShowSurface = true;
        this.chart.ShowValues = true;
        this.chart.ShowValuesMax = double.MaxValue;
        this.chart.ShowValuesMin = 0D;
        this.chart.ShowXAxis = true;
        this.chart.ShowYAxis = true;
        this.chart.ShowZAxis = true;
        this.chart.Size = new Size(930, 500);
        this.chart.SlantX = 30D;
        this.chart.SlantY = 30D;
        this.chart.Style = CrossingChartsLibrary.STYLE2D3D.Surface3d;
        this.chart.SurfaceBrushMaxBrightness = 1D;
        this.chart.SurfaceBrushMinBrightness = 0D;
        this.chart.SurfaceGradientColors = null;
        this.chart.SurfaceGradientHueEnd = null;
        this.chart.SurfaceGradientHueStart = null;
        this.chart.SurfaceGradientSmooth = false;
        this.chart.SurfaceGradientType = CrossingChartsLibrary.SURFACE_GRADIENT_TYPE.COLOR_SINGLE;
        this.chart.SurfaceHideEmptyValues = false;
        this.chart.SurfaceWireOnly = false;
        this.chart.TabIndex = 0;
        this.chart.Thickness = 0.85F;
        this.chart.Title = StringLookup.GetString(-765996679);
        this.chart.TitleColor = Color.Black;
        this.chart.TitleFont = new Font(StringLookup.GetString(-766021353), 14F, FontStyle.Bold);
        this.chart.TraceLineColor = Color.Blue;
        this.chart.TraceLineDuration = 2F;
        this.chart.TraceLineEnabled = false;
        this.chart.TraceLineLength = 30;
        this.chart.TraceLineMaxStepDistance = 100F;
        this.chart.TraceLineWidth = 2F;
        this.chart.ValuesAlignment = StringAlignment.Far;
        this.chart.ValuesBackColor = Color.FromArgb(192, 255, 255);
        this.chart.ValuesCaptions = new string[] { string.Empty };
        this.chart.ValuesColor = Color.Black;
        this.chart.ValuesFont = new Font(StringLookup.GetString(-766021353), 11F);
        this.chart.ValuesFormat = StringLookup.GetString(-766034768);
        this.chart.ValuesLocationStyle = CrossingChartsLibrary.STYLECAPTIONLOCATION.TOP;
        this.chart.ValuesStyle = CrossingChartsLibrary.STYLECAPTION.VALUE;
        this.chart.Visible = false;
        this.chart.WallsBackColorPrincipal = Color.FromArgb(228, 249, 255);
        this.chart.WallsBackColorSecondary = Color.FromArgb(201, 243, 255);
        this.chart.WallsBackStyle = CrossingChartsLibrary.STYLEWALLBACKGROUND.GRADIENT;
        this.chart.WallStyle = CrossingChartsLibrary.STYLEWALLS.NONE;
        this.chart.XAxisAngle = 0.3141593F;
        this.chart.XAxisColor = Color.Black;
        this.chart.XAxisDirection = 1;
        this.chart.XAxisDividersCount = 0L;
        this.chart.XAxisHeight = 1000;
        this.chart.XAxisLabelsDockToChart = false;
        this.chart.XAxisLabelsRotated = false;
        this.chart.XAxisLabelsRotated90 = false;
        this.chart.XAxisNumericFormat = StringLookup.GetString(-766034768);
        this.chart.XAxisRotationEnabled = true;
        this.chart.XAxisScaleMaximum = 0D;
        this.chart.XAxisScaleMaximumDateTime = new DateTime(0L);
        this.chart.XAxisScaleMinimum = 0D;
        this.chart.XAxisScaleMinimumDateTime = new DateTime(0L);
        this.chart.XAxisScaleMode = CrossingChartsLibrary.SCALEMODE.AUTO;
        this.chart.XAxisTickLength = 5;
        this.chart.XAxisTitle = string.Empty;
        this.chart.XAxisTitleFont = new Font(StringLookup.GetString(-766021353), 11F, FontStyle.Bold);
        this.chart.XAxisTitlePadding = 0F;
        this.chart.XAxisValues = null;
        this.chart.XAxisValuesFont = new Font(StringLookup.GetString(-766021353), 11F);
        this.chart.YAxisAngle = 0.6283185F;
        this.chart.YAxisColor = Color.Black;
        this.chart.YAxisDirection = 1;
        this.chart.YAxisDividersCount = 10L;
        this.chart.YAxisIndicators = null;
        this.chart.YAxisLabelsRotated = false;
        this.chart.YAxisLeftWidth = 0;
        this.chart.YAxisLocation = CrossingChartsLibrary.STYLEYAXISLOCATION.LEFT;
        this.chart.YAxisNumericFormat = StringLookup.GetString(-766034768);
        this.chart.YAxisRightWidth = 0;
        this.chart.YAxisRotationEnabled = true;
        this.chart.YAxisScaleMaximum = 0D;
        this.chart.YAxisScaleMinimum = 0D;
        this.chart.YAxisScaleMode = CrossingChartsLibrary.SCALEMODE.AUTO;
        this.chart.YAxisTickLength = 5;
        this.chart.YAxisTitle = string.Empty;
        this.chart.YAxisTitleFont = new Font(StringLookup.GetString(-766021353), 11F, FontStyle.Bold);
        this.chart.YAxisValues = null;
        this.chart.YAxisValuesFont = new Font(StringLookup.GetString(-766021353), 11F);
        this.chart.ZAxisAngle = 0D;
        this.chart.ZAxisColor = Color.Black;
        this.chart.ZAxisDirection = 1;
        this.chart.ZAxisDividersCount = 0L;
        this.chart.ZAxisLabelsDockToChart = false;
        this.chart.ZAxisLabelsRotated = false;
        this.chart.ZAxisNumericFormat = StringLookup.GetString(-766034768);
        this.chart.ZAxisScaleMaximum = 0D;
        this.chart.ZAxisScaleMinimum = 0D;
        this.chart.ZAxisScaleMode = CrossingChartsLibrary.SCALEMODE.AUTO;
        this.chart.ZAxisShowDividers = true;
        this.chart.ZAxisTickLength = 5;
        this.chart.ZAxisTitle = string.Empty;
        this.chart.ZAxisTitleFont = new Font(StringLookup.GetString(-766021353), 11F, FontStyle.Bold);
        this.chart.ZAxisTitlePadding = 0F;
        this.chart.ZAxisValues = null;
        this.chart.ZAxisValuesFont = new Font(StringLookup.GetString(-766021353), 11F);
        this.chart.ZoomEnabled = false;
        this.chart.ZoomFactor = 1D;
        this.chart.ZoomInterval = 0.1F;
        this.chart.ZoomMode = CrossingChartsLibrary.ZOOM_MODE.NORMAL;
        this.chart.ZoomOffsetX = 0D;
        this.chart.ZoomOffsetY = 0D;
        this.chart.ZoomOffsetZ = 0D;
        this.chart.BeginPaint += new CrossingChartsLibrary.CrossingCharts.BeginPaintEventHandler(this.Chart_BeginPaint);
        this.chart.AfterPaint += new CrossingChartsLibrary.CrossingCharts.AfterPaintEventHandler(this.Chart_AfterPaint);
        this.chart.SelectionDragStart += new CrossingChartsLibrary.CrossingCharts.SelectionDragStartEventHandler((CustomGraphics graphics) => { });
        this.chart.SelectionDragEnd += new CrossingChartsLibrary.CrossingCharts.SelectionDragEndEventHandler((CustomGraphics graphics) => { });
        this.chart.Load += new EventHandler((object sender, EventArgs e) =>
        {
            GetEcuSetting().SettingLoaded += this.Setting_Loaded;
            GetEcuSetting().SettingChanged += (obj, args) => { this.RefreshIfEnabled(); };
            this.chartContextMenu.LostFocus += (eventSender, args) =>
            {
                this.chart.Capture = true;
                bool result = chart.Focus();
            };

            state.refreshTimer = new Timer(this.components);
            state.refreshTimer.Interval = 80;
            this.state.refreshTimer.Tick += (timerSender, args) =>
            {
                this.state.isTableListVisible = false;

                if (this.Parent.Parent.GetType() == typeof(FenleLin.ECUGuiCtrl.LinkedTableControllerDynamicTable))
                {
                    if ((this.Parent.Parent as FenleLin.ECUGuiCtrl.LinkedTableControllerDynamicTable).DisplayModes == FenleLin.ECUGuiCtrl.LinkedTableControllerDynamicTable.TableDisplayModes.MODE_3D)
                    {
                        state.isTableListVisible = true;
                        if (!this.tableListBox.Visible)
                        {
                            UpdateTableList();
                        }
                    }
                    else
                    {
                        state.isTableListVisible = false;
                        if (this.tableListBox.Visible)
                        {
                            tableListBox.Visible = false;
                        }
                    }
                }

                if (state.isAutoRefreshOn == true && this.chart.Visible)
                {
                    UpdateLiveMarker();
                }
            };

            chart.LicenseeIdentifier = StringLookup.GetString(-765998420);
            chart.AutoRefresh = false;
            chart.Title = GetEcuSetting().Name.ToString() + StringLookup.GetString(-765998403);
            chart.Title = string.Empty;
            chart.TitleColor = Color.WhiteSmoke;
            chart.ShowDataTable = false;
            chart.ShowValues = false;
            chart.ShowLegend = false;
            chart.BackStyle = CrossingChartsLibrary.STYLEBACKGROUND.NOTHING;
            chart.BackColor = Color.FromArgb(64, 64, 64);
            chart.WallsBackStyle = CrossingChartsLibrary.STYLEWALLBACKGROUND.NOTHING;
            chart.WallsBackColorPrincipal = Color.WhiteSmoke;
            chart.BuiltinDialogAllowed = false;
            chart.ZoomEnabled = false;
            chart.BorderColor = Color.FromArgb(64, 64, 64);
            chart.CastShadows = false;
            chart.ShowValuesMin = -100000;
            chart.Quality = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
            chart.QualityMarkers = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
            chart.ShadowColored = false;

            chart.XAxisRotationEnabled = true;
            chart.YAxisRotationEnabled = true;
            chart.ZoomEnabled = false;

            chart.EnableRectangularSelectionOnDrag = true;
            chart.SelectionClearOnMouseClick = true;
            chart.SelectionAutoHighlightBounded = true;
            chart.ShowXAxis = true;
            chart.ShowDividersX = false;
            chart.XAxisColor = Color.WhiteSmoke;
            chart.XAxisNumericFormat = StringLookup.GetString(-766023756);

            chart.XAxisLabelsDockToChart = true;
            chart.ShowYAxis = false;
            chart.ShowDividersY = true;
            chart.YAxisColor = Color.WhiteSmoke;
            chart.YAxisNumericFormat = StringLookup.GetString(-766023756);
            chart.ShowZAxis = true;
            chart.ShowDividersZ = true;
            chart.ZAxisColor = Color.WhiteSmoke;
            chart.ZAxisNumericFormat = StringLookup.GetString(-766023756);
            chart.ZAxisLabelsDockToChart = true;
            chart.HotSpotsEnabled = true;
            chart.HotSpotOutlineStyle = new Pen(this.state.highlightColor);
            chart.PointSize = 8;
            chart.PointStyle = CrossingChartsLibrary.STYLEPOINT.NONE;
            chart.HotSpotLabelEnabled = false;
            chart.HotSpotLabelStyle = CrossingChartsLibrary.HOTSPOT_LABEL_STYLE.VALUE;
            chart.HotSpotLabelOffset = new PointF(0, -8);
            chart.HotSpotLabelShadowOffset = 0;
            chart.HotSpotOutlineEnabled = true;
            chart.MarginRight = 45;
            chart.MarginLeft = 25;
            chart.MarginBottom = 5;
            chart.MarginTop = 0;

            if (GetEcuSetting().Name.Contains(StringLookup.GetString(-765998272)))
            {
                chart.YAxisAngle = 0.58F;
                chart.XAxisAngle = 0.38F;

                state.yAngleMaxNormal = 1.25f;
                state.yAngleMinNormal = -0.6f;
                state.xAngleMinNormal = -0.4f;
                state.xAngleMaxNormal = 1.345f;
                state.yAngleMaxInverted = 1.4f;
                state.yAngleMinInverted = -0.6f;
                state.xAngleMinInverted = 0.1f;
                state.xAngleMaxInverted = 1;
                chart.YAxisNumericFormat = StringLookup.GetString(-765986688);

                state.valueChannelId = 32000;
                state.invertXAxis = false;
                sequenceChangeMenuItem.Enabled = true;
                sequenceChangeMenuItem.Visible = true;
            }
            else if (GetEcuSetting().Name.ToString() == StringLookup.GetString(-765998241) || GetEcuSetting().Name.ToString() == StringLookup.GetString(-765998215) || GetEcuSetting().Name.ToString() == StringLookup.GetString(-765998330) || GetEcuSetting().Name.ToString() == StringLookup.GetString(-765998301))
            {
                chart.YAxisAngle = 0.47F;
                chart.XAxisAngle = 0.13F;

                state.yAngleMaxNormal = 1;
                state.yAngleMinNormal = -0.32f;
                state.xAngleMinNormal = -0.25f;
                state.xAngleMaxNormal = 1.22f;
                state.yAngleMaxInverted = 1.2f;
                state.yAngleMinInverted = -0.6f;
                state.xAngleMinInverted = -0.2f;
                state.xAngleMaxInverted = 0.8f;

                chart.YAxisNumericFormat = StringLookup.GetString(-765986688);
                state.unitX = StringLookup.GetString(-765998144);
                state.unitZ = StringLookup.GetString(-765998123);
                state.valueChannelId = 60;
                state.invertXAxis = true;
            }
            else if (GetEcuSetting().Name.ToString() == StringLookup.GetString(-765998111))
            {
                chart.YAxisAngle = 0.61F;
                chart.XAxisAngle = 0.15F;

                state.yAngleMaxNormal = 1.169f;
                state.yAngleMinNormal = -0.229f;
                state.xAngleMinNormal = -0.1f;
                state.xAngleMaxNormal = 1.467f;
                state.yAngleMaxInverted = 1;
                state.yAngleMinInverted = -0.2f;
                state.xAngleMinInverted = 0;
                state.xAngleMaxInverted = 1.5f;
                chart.YAxisNumericFormat = StringLookup.GetString(-765986688);
                state.unitX = StringLookup.GetString(-765998197);
                state.unitZ = StringLookup.GetString(-765998177);
                state.valueChannelId = 81;
                state.invertXAxis = true;
            }
            else
            {
                chart.YAxisAngle = 0.31F;
                chart.XAxisAngle = 0.54F;

                state.yAngleMaxNormal = 0.8f;
                state.yAngleMinNormal = -0.6f;
                state.xAngleMinNormal = -0.4f;
                state.xAngleMaxNormal = 1.345f;
                state.yAngleMaxInverted = 1.2f;
                state.yAngleMinInverted = -0.6f;
                state.xAngleMinInverted = 0.1f;
                state.xAngleMaxInverted = 1;
                chart.YAxisNumericFormat = StringLookup.GetString(-765986688);
                state.unitX = string.Empty;
                state.unitZ = StringLookup.GetString(-765998152);
                state.valueChannelId = 32000;
                state.invertXAxis = false;
            }

            if (state.invertXAxis)
            {
                maxOnLeftMenuItem.Checked = true;
            }
            else
            {
                maxOnLeftMenuItem.Checked = false;
            }

            if (!state.invertXAxis)
            {
                chart.XAxisDirection = 1;
            }
            else
            {
                chart.XAxisDirection = -1;
            }

            chart.EnableSelectItemsWithSHIFTKey = false;
            chart.EnableRotationOnSurfaceArea = false;
            chart.EnableDragItemsWithControlKey = false;
            chart.HotSpotsHitTestPrecision = -20;
            chart.SelectionAutoHighlight = true;
            chart.SelectionAutoHighlightColor = Color.FromArgb(128, 255, 255, 0);
            chart.SelectionAutoHighlightLineWidth = 2;

            chart.XAxisTitlePadding = 5f;
            chart.ZAxisTitlePadding = 5f;

            state.isInitialized = true;
            this.UpdateSelectionInfo();
            chart.SelectionAddItem(state.selectedX, state.selectedZ);
            this.state.refreshTimer.Start();

            coloredByValueMenuItem.Click += this.ColoredByValue_Click;
            verticalRotationMenuItem.Click += (clickSender, args) =>
            {
                if (state.invertXAxis)
                {
                    if (chart.YAxisAngle > state.yAngleMaxInverted)
                    {
                        chart.YAxisAngle = (double)state.yAngleMaxInverted;
                    }
                    else if (chart.YAxisAngle < state.yAngleMinInverted)
                    {
                        chart.YAxisAngle = (double)state.yAngleMinInverted;
                    }

                    if (chart.XAxisAngle < state.xAngleMinInverted)
                    {
                        chart.XAxisAngle = (double)state.xAngleMinInverted;
                    }
                    else if (chart.XAxisAngle > state.xAngleMaxInverted)
                    {
                        chart.XAxisAngle = (double)state.xAngleMaxInverted;
                    }
                }
                else
                {
                    if (chart.YAxisAngle > state.yAngleMaxNormal)
                    {
                        chart.YAxisAngle = (double)state.yAngleMaxNormal;
                    }
                    else if (chart.YAxisAngle < state.yAngleMinNormal)
                    {
                        chart.YAxisAngle = (double)state.yAngleMinNormal;
                    }

                    if (chart.XAxisAngle < state.xAngleMinNormal)
                    {
                        chart.XAxisAngle = (double)state.xAngleMinNormal;
                    }
                    else if (chart.XAxisAngle > state.xAngleMaxNormal)
                    {
                        chart.XAxisAngle = (double)state.xAngleMaxNormal;
                    }
                }

                chart.RefreshChart();
            };
            maxOnLeftMenuItem.Click += (clickSender, args) => { };
            maxOnLeftMenuItem.CheckedChanged += this.MaxOnLeft_CheckedChanged;
            valueLabelsMenuItem.CheckedChanged += this.ValueLabels_CheckedChanged;
            quickSelectMenuItem.CheckedChanged += this.QuickSelect_CheckedChanged;
            sequenceChangeMenuItem.CheckedChanged += this.SequenceChange_CheckedChanged;
            displayCellValuesMenuItem.CheckedChanged += this.DisplayCellValues_CheckedChanged;
            hInterpolateMenuItem.Click += (clickSender, args) =>
            {
                InterpolateHorizontal();
            };
            vInterpolateMenuItem.Click += this.VInterpolate_Click;
            lockSelectionMenuItem.Click += this.LockSelection_Click;
            unlockSelectionMenuItem.Click += (clickSender, args) =>
            {
                var selection = chart.SelectionItems;
                if (selection.Count >= 1)
                {
                    GetEcuSetting().DynamicTable.edt()[this.GetSelectedTable()].pkb = false;
                    for (int index = 0; index < selection.Count; index++)
                    {
                        var caption = (CrossingChartsLibrary.ValueCaption)selection[index];
                        if (index + 1 == selection.Count)
                        {
                            GetEcuSetting().DynamicTable.edt()[this.GetSelectedTable()].pkb = true;
                        }

                        if (GetEcuSetting().DynamicTable.edt()[this.GetSelectedTable()].pka[caption.itemIndex, caption.seriesIndex] == -1d)
                        {
                            GetEcuSetting().DynamicTable.edt()[this.GetSelectedTable()].pka[caption.itemIndex, caption.seriesIndex] = 0d;
                            chart.ItemColorRemove(caption.seriesIndex, caption.itemIndex);
                            chart.ItemLockedSet(caption.seriesIndex, caption.itemIndex, false);
                        }
                    }

                    DataEdited?.Invoke(this, new EventArgs());
                    chart.RefreshChart();
                }
            };
            resetMenuItem.Click += this.ResetMarked_Click;
            traceDisabledMenuItem.Click += (clickSender, args) =>
            {
                traceDisabledMenuItem.Checked = true;
                traceFastMenuItem.Checked = false;
                traceNormalMenuItem.Checked = false;
                traceSlowMenuItem.Checked = false;
                ChartPreferences.TraceLength = 0;
                chart.TraceLineEnabled = false;
                chart.TraceLineDuration = 0;
                chart.RefreshChart();
            };
            traceFastMenuItem.Click += this.TraceFast_Click;
            traceNormalMenuItem.Click += (clickSender, args) =>
            {
                traceDisabledMenuItem.Checked = false;
                traceFastMenuItem.Checked = false;
                traceNormalMenuItem.Checked = true;
                traceSlowMenuItem.Checked = false;
                ChartPreferences.TraceLength = 4;
                chart.TraceLineEnabled = true;
                chart.TraceLineDuration = 4;
                chart.RefreshChart();
            };
            traceSlowMenuItem.Click += this.TraceSlow_Click;
            minStepSmallMenuItem.Click += (clickSender, args) =>
            {
                state.pointSizeSetting = 4;
                minStepSmallMenuItem.Checked = true;
                minStepStandardMenuItem.Checked = false;
                minStepLargeMenuItem.Checked = false;
            };
            minStepStandardMenuItem.Click += this.MinStepStandard_Click;
            minStepLargeMenuItem.Click += this.MinStepLarge_Click;
            maxStepSmallMenuItem.Click += this.MaxStepSmall_Click;
            maxStepStandardMenuItem.Click += this.MaxStepStandard_Click;
            maxStepLargeMenuItem.Click += (clickSender, args) =>
            {
                state.modeSetting = 3;
                maxStepSmallMenuItem.Checked = false;
                maxStepStandardMenuItem.Checked = false;
                maxStepLargeMenuItem.Checked = true;
            };
            maxStepStandardMenuItem.Checked = true;
            minStepStandardMenuItem.Checked = true;
        });

        this.chart.EnabledChanged += new EventHandler(
            (object sender, EventArgs e) =>
            {
            }
        );

        this.chart.VisibleChanged += new EventHandler(this.Chart_VisibleChanged);
        this.chart.Paint += new PaintEventHandler(this.Chart_Paint);
        this.chart.Enter += new EventHandler(this.Chart_Enter);
        this.chart.KeyUp += new KeyEventHandler(this.Chart_KeyUp);
        this.chart.Leave += new EventHandler(this.Chart_Leave);
        this.chart.MouseDown += new MouseEventHandler(this.Chart_MouseDown);
        this.chart.MouseHover += new EventHandler(this.Chart_MouseHover);
        this.chart.MouseMove += new MouseEventHandler(this.Chart_MouseMove);
        this.chart.MouseUp += new MouseEventHandler(this.Chart_MouseUp);
        this.chart.PreviewKeyDown += new PreviewKeyDownEventHandler(
            (object sender, PreviewKeyDownEventArgs e) =>
            {
                if (e.Control | e.KeyCode == Keys.Space)
                {
                    if (state.isAutoRefreshOn)
                    {
                        state.ctrlHeld = true;
                        this.quickSelectMenuItem.Checked = true;
                    }
                }

                if (e.KeyCode == Keys.H)
                {
                    if ((!state.isInterpolatingH & !state.isInterpolatingV))
                    {
                        this.InterpolateHorizontal();
                    }
                }

                if (e.KeyCode == Keys.V)
                {
                    if ((!state.isInterpolatingV & !state.isInterpolatingH))
                    {
                        this.InterpolateVertical();
                    }
                }
            }
            );
        this.chart.Validated += new EventHandler(
            (object sender, EventArgs e) =>
            {
            }
            );

        // 
        // chartContextMenu
        // 
        this.chartContextMenu.ImageScalingSize = new Size(24, 24);
        this.chartContextMenu.Items.AddRange(new ToolStripItem[] {
        this.hInterpolateMenuItem,
        this.vInterpolateMenuItem,
        this.lockSelectionMenuItem,
        this.unlockSelectionMenuItem,
        this.resetMenuItem,
        this.valueLabelsMenuItem,
        this.coloredByValueMenuItem,
        this.quickSelectMenuItem,
        this.verticalRotationMenuItem,
        this.maxOnLeftMenuItem,
        this.stepOptionsMenuItem,
        this.sequenceChangeMenuItem,
        this.displayCellValuesMenuItem,
        this.traceSpeedMenuItem});
        this.chartContextMenu.Name = StringLookup.GetString(-765996791);
        this.chartContextMenu.ShowItemToolTips = false;
        this.chartContextMenu.Size = new Size(217, 334);
        this.chartContextMenu.Opening += new CancelEventHandler(this.ContextMenu_Opening);
        this.chartContextMenu.MouseDown += new MouseEventHandler(this.ContextMenu_MouseDown);
        // 
        // hInterpolateMenuItem
        // 
        this.hInterpolateMenuItem.Name = StringLookup.GetString(-765996782);
        this.hInterpolateMenuItem.Size = new Size(216, 22);
        this.hInterpolateMenuItem.Text = StringLookup.GetString(-765996746);
        // 
        // vInterpolateMenuItem
        // 
        this.vInterpolateMenuItem.Name = StringLookup.GetString(-765996585);
        this.vInterpolateMenuItem.Size = new Size(216, 22);
        this.vInterpolateMenuItem.Text = StringLookup.GetString(-765996663);
        // 
        // lockSelectionMenuItem
        // 
        this.lockSelectionMenuItem.Name = StringLookup.GetString(-765996632);
        this.lockSelectionMenuItem.Size = new Size(216, 22);
        this.lockSelectionMenuItem.Text = StringLookup.GetString(-765996624);
        this.lockSelectionMenuItem.Click += new EventHandler(this.LockSelectionMenu_Click);
        // 
        // unlockSelectionMenuItem
        // 
        this.unlockSelectionMenuItem.Name = StringLookup.GetString(-765996479);
        this.unlockSelectionMenuItem.Size = new Size(216, 22);
        this.unlockSelectionMenuItem.Text = StringLookup.GetString(-765996437);
        // 
        // resetMenuItem
        // 
        this.resetMenuItem.Name = StringLookup.GetString(-765996418);
        this.resetMenuItem.Size = new Size(216, 22);
        this.resetMenuItem.Text = StringLookup.GetString(-765996514);
        // 
        // valueLabelsMenuItem
        // 
        this.valueLabelsMenuItem.CheckOnClick = true;
        this.valueLabelsMenuItem.Name = StringLookup.GetString(-765996488);
        this.valueLabelsMenuItem.Size = new Size(216, 22);
        this.valueLabelsMenuItem.Text = StringLookup.GetString(-765996349);
        // 
        // coloredByValueMenuItem
        // 
        this.coloredByValueMenuItem.CheckOnClick = true;
        this.coloredByValueMenuItem.Name = StringLookup.GetString(-765996309);
        this.coloredByValueMenuItem.Size = new Size(216, 22);
        this.coloredByValueMenuItem.Text = StringLookup.GetString(-765996297);
        // 
        // quickSelectMenuItem
        // 
        this.quickSelectMenuItem.CheckOnClick = true;
        this.quickSelectMenuItem.Enabled = false;
        this.quickSelectMenuItem.Name = StringLookup.GetString(-765996376);
        this.quickSelectMenuItem.Size = new Size(216, 22);
        this.quickSelectMenuItem.Text = StringLookup.GetString(-765996366);
        // 
        // verticalRotationMenuItem
        // 
        this.verticalRotationMenuItem.CheckOnClick = true;
        this.verticalRotationMenuItem.Name = StringLookup.GetString(-765996196);
        this.verticalRotationMenuItem.Size = new Size(216, 22);
        this.verticalRotationMenuItem.Text = StringLookup.GetString(-765996163);
        // 
        // maxOnLeftMenuItem
        // 
        this.maxOnLeftMenuItem.CheckOnClick = true;
        this.maxOnLeftMenuItem.Name = StringLookup.GetString(-765996264);
        this.maxOnLeftMenuItem.Size = new Size(216, 22);
        this.maxOnLeftMenuItem.Text = StringLookup.GetString(-765996249);
        // 
        // stepOptionsMenuItem
        // 
        this.stepOptionsMenuItem.DropDownItems.AddRange(new ToolStripItem[] {
        this.minStepMenuItem,
        this.maxStepMenuItem});
        this.stepOptionsMenuItem.Name = StringLookup.GetString(-765996096);
        this.stepOptionsMenuItem.Size = new Size(216, 22);
        this.stepOptionsMenuItem.Text = StringLookup.GetString(-765996061);
        this.stepOptionsMenuItem.Click += new EventHandler(this.StepOptions_Click);
        // 
        // minStepMenuItem
        // 
        this.minStepMenuItem.DropDownItems.AddRange(new ToolStripItem[] {
        this.minStepSmallMenuItem,
        this.minStepStandardMenuItem,
        this.minStepLargeMenuItem});
        this.minStepMenuItem.Name = StringLookup.GetString(-765996160);
        this.minStepMenuItem.Size = new Size(159, 22);
        this.minStepMenuItem.Text = StringLookup.GetString(-765996124);
        // 
        // minStepSmallMenuItem
        // 
        this.minStepSmallMenuItem.CheckOnClick = true;
        this.minStepSmallMenuItem.Name = StringLookup.GetString(-765995960);
        this.minStepSmallMenuItem.Size = new Size(203, 22);
        this.minStepSmallMenuItem.Text = StringLookup.GetString(-765995936);
        // 
        // minStepStandardMenuItem
        // 
        this.minStepStandardMenuItem.CheckOnClick = true;
        this.minStepStandardMenuItem.Name = StringLookup.GetString(-765995909);
        this.minStepStandardMenuItem.Size = new Size(203, 22);
        this.minStepStandardMenuItem.Text = StringLookup.GetString(-765996011);
        // 
        // minStepLargeMenuItem
        // 
        this.minStepLargeMenuItem.CheckOnClick = true;
        this.minStepLargeMenuItem.Name = StringLookup.GetString(-765995984);
        this.minStepLargeMenuItem.Size = new Size(203, 22);
        this.minStepLargeMenuItem.Text = StringLookup.GetString(-765995800);
        // 
        // maxStepMenuItem
        // 
        this.maxStepMenuItem.DropDownItems.AddRange(new ToolStripItem[] {
        this.maxStepSmallMenuItem,
        this.maxStepStandardMenuItem,
        this.maxStepLargeMenuItem});
        this.maxStepMenuItem.Name = StringLookup.GetString(-765995805);
        this.maxStepMenuItem.Size = new Size(159, 22);
        this.maxStepMenuItem.Text = StringLookup.GetString(-765995902);
        // 
        // maxStepSmallMenuItem
        // 
        this.maxStepSmallMenuItem.CheckOnClick = true;
        this.maxStepSmallMenuItem.Name = StringLookup.GetString(-765995864);
        this.maxStepSmallMenuItem.Size = new Size(203, 22);
        this.maxStepSmallMenuItem.Text = StringLookup.GetString(-765995712);
        // 
        // maxStepStandardMenuItem
        // 
        this.maxStepStandardMenuItem.CheckOnClick = true;
        this.maxStepStandardMenuItem.Name = StringLookup.GetString(-765995672);
        this.maxStepStandardMenuItem.Size = new Size(203, 22);
        this.maxStepStandardMenuItem.Text = StringLookup.GetString(-765996011);
        // 
        // maxStepLargeMenuItem
        // 
        this.maxStepLargeMenuItem.CheckOnClick = true;
        this.maxStepLargeMenuItem.Name = StringLookup.GetString(-765995773);
        this.maxStepLargeMenuItem.Size = new Size(203, 22);
        this.maxStepLargeMenuItem.Text = StringLookup.GetString(-765995717);
        // 
        // sequenceChangeMenuItem
        // 
        this.sequenceChangeMenuItem.CheckOnClick = true;
        this.sequenceChangeMenuItem.Enabled = false;
        this.sequenceChangeMenuItem.Name = StringLookup.GetString(-765995581);
        this.sequenceChangeMenuItem.Size = new Size(216, 22);
        this.sequenceChangeMenuItem.Text = StringLookup.GetString(-765995548);
        this.sequenceChangeMenuItem.Visible = false;
        // 
        // displayCellValuesMenuItem
        // 
        this.displayCellValuesMenuItem.CheckOnClick = true;
        this.displayCellValuesMenuItem.Name = StringLookup.GetString(-765995642);
        this.displayCellValuesMenuItem.Size = new Size(216, 22);
        this.displayCellValuesMenuItem.Text = StringLookup.GetString(-765995602);
        // 
        // traceSpeedMenuItem
        // 
        this.traceSpeedMenuItem.DropDownItems.AddRange(new ToolStripItem[] {
        this.traceDisabledMenuItem,
        this.traceFastMenuItem,
        this.traceNormalMenuItem,
        this.traceSlowMenuItem});
        this.traceSpeedMenuItem.Name = StringLookup.GetString(-765995585);
        this.traceSpeedMenuItem.Size = new Size(216, 22);
        this.traceSpeedMenuItem.Text = StringLookup.GetString(-765995428);
        this.traceSpeedMenuItem.Click += new EventHandler(this.TraceMenu_Click);
        // 
        // traceDisabledMenuItem
        // 
        this.traceDisabledMenuItem.Name = StringLookup.GetString(-765995422);
        this.traceDisabledMenuItem.Size = new Size(100, 22);
        this.traceDisabledMenuItem.Text = StringLookup.GetString(-765995513);
        // 
        // traceFastMenuItem
        // 
        this.traceFastMenuItem.Name = StringLookup.GetString(-765995503);
        this.traceFastMenuItem.Size = new Size(100, 22);
        this.traceFastMenuItem.Text = StringLookup.GetString(-765995465);
        // 
        // traceNormalMenuItem
        // 
        this.traceNormalMenuItem.Checked = true;
        this.traceNormalMenuItem.CheckState = CheckState.Checked;
        this.traceNormalMenuItem.Name = StringLookup.GetString(-765995325);
        this.traceNormalMenuItem.Size = new Size(100, 22);
        this.traceNormalMenuItem.Text = StringLookup.GetString(-765995271);
        // 
        // traceSlowMenuItem
        // 
        this.traceSlowMenuItem.Name = StringLookup.GetString(-765995275);
        this.traceSlowMenuItem.Size = new Size(100, 22);
        this.traceSlowMenuItem.Text = StringLookup.GetString(-765995349);
        // 
        // select1x1MenuItem
        // 
        this.select1x1MenuItem.Name = StringLookup.GetString(-765995353);
        this.select1x1MenuItem.Size = new Size(180, 22);
        this.select1x1MenuItem.Text = StringLookup.GetString(-765995353);
        // 
        // select1x3MenuItem
        // 
        this.select1x3MenuItem.Name = StringLookup.GetString(-765995200);
        this.select1x3MenuItem.Size = new Size(180, 22);
        this.select1x3MenuItem.Text = StringLookup.GetString(-765986918);
        // 
        // select3x3MenuItem
        // 
        this.select3x3MenuItem.Name = StringLookup.GetString(-765995159);
        this.select3x3MenuItem.Size = new Size(176, 22);
        this.select3x3MenuItem.Text = StringLookup.GetString(-765995150);
        // 
        // vInterpolationMenuItem
        // 
        this.vInterpolationMenuItem.Name = StringLookup.GetString(-765995235);
        this.vInterpolationMenuItem.Size = new Size(184, 22);
        this.vInterpolationMenuItem.Text = StringLookup.GetString(-765995226);
        // 
        // lockSelectionMenuItem2
        // 
        this.lockSelectionMenuItem2.Name = StringLookup.GetString(-765995070);
        this.lockSelectionMenuItem2.Size = new Size(184, 22);
        this.lockSelectionMenuItem2.Text = StringLookup.GetString(-765996624);
        // 
        // unlockSelectionMenuItem2
        // 
        this.unlockSelectionMenuItem2.Name = StringLookup.GetString(-765995029);
        this.unlockSelectionMenuItem2.Size = new Size(195, 22);
        this.unlockSelectionMenuItem2.Text = StringLookup.GetString(-765996437);
        // 
        // coloredByValueMenuItem2
        // 
        this.coloredByValueMenuItem2.Name = StringLookup.GetString(-765995020);
        this.coloredByValueMenuItem2.Size = new Size(195, 22);
        this.coloredByValueMenuItem2.Text = StringLookup.GetString(-765995107);
        // 
        // TableChartControl
        // 
        this.AutoScaleDimensions = new SizeF(6F, 13F);
        this.AutoScaleMode = AutoScaleMode.Font;
        this.BackColor = Color.FromArgb(25, 25, 25);
        this.Controls.Add(this.chartPanel);
        this.Name = StringLookup.GetString(-765995077);
        this.Size = new Size(925, 500);
        this.chartPanel.ResumeLayout(false);
        this.selectionInfoBox.ResumeLayout(false);
        this.selectionInfoBox.PerformLayout();
        this.debugInfoBox.ResumeLayout(false);
        this.chartContextMenu.ResumeLayout(false);
        this.ResumeLayout(false);
    }

    private void DebugPanel_Paint(object sender, PaintEventArgs e)
    {
    }

    /// <summary>
    /// Toggles the debug info box on each click.
    /// </summary>
    private void DebugPanel_MouseClick(object sender, MouseEventArgs e)
    {
        if (this.debugInfoBox.Visible)
        {
            this.debugInfoBox.Visible = false;
        }
        else
        {
            this.debugInfoBox.Visible = true;
        }
    }

    /// <summary>
    /// The debug box hides itself as soon as it receives focus.
    /// </summary>
    private void DebugInfoBox_Enter(object sender, EventArgs e)
    {
        this.debugInfoBox.Visible = false;
    }

    /// <summary>
    /// OrderBy key for the Z breakpoints in UpdateLiveMarker: absolute distance from the live Z
    /// channel value.
    /// </summary>
    private double GetZDistance(float zValue)
    {
        return Math.Abs(this.GetRealtimeData()[this.GetZAxisIndex()].GetDisplayValue() - zValue);
    }

    /// <summary>
    /// Both Invalidate handlers repaint only this control, whose OnPaint draws nothing.
    /// </summary>
    private void RealtimeData_Changed(object sender, EventArgs e)
    {
        Invalidate();
    }

    private void RealtimeData_Lost(object sender, EventArgs e)
    {
        Invalidate();
    }

    private void EcuConnection_ValueChanged(object sender, EventArgs e)
    {
        this.OnEcuValueChanged(0d);
    }

    /// <summary>
    /// Captures one X and Z pair so its two methods can serve as OrderBy keys when ranking
    /// breakpoints by distance.
    /// </summary>
    private sealed class MarkerDistanceFinder
    {
        public double xValue;
        public double zValue;

        internal double GetXDistance(float value)
        {
            return Math.Abs(this.xValue - value);
        }

        internal double GetZDistance(float value)
        {
            return Math.Abs(this.zValue - value);
        }
    }

    /// <summary>
    /// Static weights shared by RedrawChart and UpdateTableList for their change sums. The array
    /// must be assigned, and be at least as long as the longest axis and the table count, before
    /// either runs.
    /// </summary>
    public static class AxisWeights
    {
        public static int[] Weights;
    }

    /// <summary>
    /// Short-lived helper created per key event in Chart_KeyRepeat. Its methods read and write the
    /// owner's state and chart directly. Up and Down move along series (X), swapped when
    /// invertXAxis is set; Left and Right move along items (Z).
    /// </summary>
    private sealed class KeyNavigationHandler
    {
        public TableChartControl owner;
        public KeyEventArgs keyArgs;
        public double scale;
        public ArrayList selectionItems;

        /// <summary>
        /// Raises the selection by one step: Shift gives 5, Ctrl 0.1 and otherwise 1, each times
        /// Scale times 10. SelectionOpAdd shows the change on the chart, clamped to MinVal and
        /// MaxVal, and ShiftSelectedValues writes the table, scaling the unscaled step itself. The
        /// trace is off during the edit and restored from TraceLength.
        /// </summary>
        internal void ZoomIn()
        {
            this.owner.chart.TraceLineEnabled = false;
            this.owner.chart.TraceLineDuration = 0;
            var watch = Stopwatch.StartNew();

            if (this.keyArgs.Shift)
            {
                this.owner.chart.SelectionOpAdd(0, this.owner.state.zoomStepShift * this.scale, double.MinValue, double.MaxValue, this.owner.GetEcuSetting().MinVal, this.owner.GetEcuSetting().MaxVal);
                this.owner.ShiftSelectedValues(this.owner.state.zoomStepShift);
            }
            else if (this.keyArgs.Control)
            {
                this.owner.chart.SelectionOpAdd(0, this.owner.state.zoomStepCtrl * this.scale, double.MinValue, double.MaxValue, this.owner.GetEcuSetting().MinVal, this.owner.GetEcuSetting().MaxVal);
                this.owner.ShiftSelectedValues(this.owner.state.zoomStepCtrl);
            }
            else
            {
                this.owner.chart.SelectionOpAdd(0, this.owner.state.zoomStepNormal * this.scale, double.MinValue, double.MaxValue, this.owner.GetEcuSetting().MinVal, this.owner.GetEcuSetting().MaxVal);
                this.owner.ShiftSelectedValues(this.owner.state.zoomStepNormal);
            }

            this.owner.chart.TraceLineDuration = ChartPreferences.TraceLength;
            this.owner.chart.TraceLineEnabled = true;
        }

        /// <summary>
        /// Mirror of ZoomIn with negated steps; ShiftSelectedValues then clamps each cell at
        /// MinVal.
        /// </summary>
        internal void ZoomOut()
        {
            this.owner.chart.TraceLineEnabled = false;
            this.owner.chart.TraceLineDuration = 0;
            if (this.keyArgs.Shift)
            {
                this.owner.chart.SelectionOpAdd(0, -this.owner.state.zoomStepShift * this.scale, double.MinValue, double.MaxValue, this.owner.GetEcuSetting().MinVal, this.owner.GetEcuSetting().MaxVal);
                this.owner.ShiftSelectedValues(-this.owner.state.zoomStepShift);
            }
            else if (this.keyArgs.Control)
            {
                this.owner.chart.SelectionOpAdd(0, -this.owner.state.zoomStepCtrl * this.scale, double.MinValue, double.MaxValue, this.owner.GetEcuSetting().MinVal, this.owner.GetEcuSetting().MaxVal);
                this.owner.ShiftSelectedValues(-this.owner.state.zoomStepCtrl);
            }
            else
            {
                this.owner.chart.SelectionOpAdd(0, -this.owner.state.zoomStepNormal * this.scale, double.MinValue, double.MaxValue, this.owner.GetEcuSetting().MinVal, this.owner.GetEcuSetting().MaxVal);
                this.owner.ShiftSelectedValues(-this.owner.state.zoomStepNormal);
            }

            this.owner.chart.TraceLineDuration = ChartPreferences.TraceLength;
            this.owner.chart.TraceLineEnabled = true;
        }

        /// <summary>
        /// Unless follow mode owns the selection, Up moves the selection one series right and
        /// raises selectedX to at most X length minus 1; with Shift it widens the selection
        /// instead. With invertXAxis the direction is mirrored to match the flipped axis.
        /// </summary>
        internal void MoveUp()
        {
            if (!this.owner.state.isDragSelecting)
            {
                if (!this.owner.state.invertXAxis)
                {
                    try
                    {
                        if (this.keyArgs.KeyCode == Keys.Up & this.keyArgs.Shift)
                        {
                            this.owner.chart.SelectionResize(0, 1, 0, 0);
                            this.owner.UpdateSelectionRange();
                        }
                        else
                        {
                            if (this.owner.GetXAxisLength() - 1 > this.owner.state.selectedX)
                            {
                                this.owner.state.selectedX += 1;
                            }

                            this.owner.chart.SelectionMoveRight(1, false);
                            this.owner.UpdateSelectionRange();
                        }
                    }
                    catch
                    {
                    }
                }
                else
                {
                    if (this.keyArgs.KeyCode == Keys.Up & this.keyArgs.Shift)
                    {
                        this.owner.chart.SelectionResize(0, -1, 0, 0);
                        this.owner.UpdateSelectionRange();
                    }
                    else
                    {
                        if (this.owner.state.selectedX != 0)
                        {
                            this.owner.state.selectedX -= 1;
                        }

                        this.owner.chart.SelectionMoveLeft(1, false);
                        this.owner.UpdateSelectionRange();
                    }
                }
            }
        }

        /// <summary>
        /// Mirror of MoveUp: one series left, with selectedX kept at or above 0, and Shift shrinks
        /// instead of widening.
        /// </summary>
        internal void MoveDown()
        {
            if (!this.owner.state.isDragSelecting)
            {
                if (!this.owner.state.invertXAxis)
                {
                    try
                    {
                        if (this.keyArgs.KeyCode == Keys.Down & this.keyArgs.Shift)
                        {
                            this.owner.chart.SelectionResize(0, -1, 0, 0);
                            this.owner.UpdateSelectionRange();
                        }
                        else
                        {
                            if (this.owner.state.selectedX != 0)
                            {
                                this.owner.state.selectedX -= 1;
                            }

                            this.owner.chart.SelectionMoveLeft(1, false);
                            this.owner.UpdateSelectionRange();
                        }
                    }
                    catch
                    {
                    }
                }
                else
                {
                    if (this.keyArgs.KeyCode == Keys.Down & this.keyArgs.Shift)
                    {
                        this.owner.chart.SelectionResize(0, 1, 0, 0);
                        this.owner.UpdateSelectionRange();
                    }
                    else
                    {
                        if (this.owner.GetXAxisLength() - 1 > this.owner.state.selectedX)
                        {
                            this.owner.state.selectedX += 1;
                        }

                        this.owner.chart.SelectionMoveRight(1, false);
                        this.owner.UpdateSelectionRange();
                    }
                }
            }
        }

        /// <summary>
        /// Moves the selection one item down along Z with selectedZ kept at or above 0; with Shift
        /// it resizes on that axis instead.
        /// </summary>
        internal void MoveLeft()
        {
            if (!this.owner.state.isDragSelecting)
            {
                try
                {
                    if (this.keyArgs.KeyCode == Keys.Left & this.keyArgs.Shift)
                    {
                        this.owner.chart.SelectionResize(0, 0, -1, 0);
                        this.owner.UpdateSelectionRange();
                    }
                    else
                    {
                        if (this.owner.state.selectedZ != 0)
                        {
                            this.owner.state.selectedZ -= 1;
                        }

                        this.owner.chart.SelectionMoveDown(1, false);
                        this.owner.UpdateSelectionRange();
                    }
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Moves one item up along Z with selectedZ capped at Z length minus 1; with Shift it grows
        /// on that axis instead.
        /// </summary>
        internal void MoveRight()
        {
            if (!this.owner.state.isDragSelecting)
            {
                try
                {
                    if (this.keyArgs.KeyCode == Keys.Right & this.keyArgs.Shift)
                    {
                        this.owner.chart.SelectionResize(0, 0, 1, 0);
                        this.owner.UpdateSelectionRange();
                    }
                    else
                    {
                        if (this.owner.GetZAxisLength() - 1 > this.owner.state.selectedZ)
                        {
                            this.owner.state.selectedZ += 1;
                        }

                        this.owner.chart.SelectionMoveUp(1, false);
                        this.owner.UpdateSelectionRange();
                    }
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Collapses the selection to the anchor cell unless follow mode owns it.
        /// </summary>
        internal void ResetSelection()
        {
            if (!this.owner.state.isDragSelecting)
            {
                this.owner.chart.SelectionClear();
                this.owner.chart.SelectionAddItem(this.owner.state.selectedX, this.owner.state.selectedZ);
            }
        }

        /// <summary>
        /// Smooths once per key press: SmoothSelection sets isCopyPending, and only the S key-up
        /// clears it.
        /// </summary>
        internal void FillSelection()
        {
            if (!this.owner.state.isDragSelecting & !this.owner.state.isCopyPending)
            {
                this.owner.SmoothSelection();
            }
        }

        /// <summary>
        /// Grows one ring only without Ctrl, while the selection is smaller than the whole grid and
        /// below maxSelectionCount.
        /// </summary>
        internal void GrowSelection()
        {
            if (!this.owner.state.isDragSelecting & !this.keyArgs.Control & this.owner.state.totalCellCount > this.selectionItems.Count)
            {
                if (this.selectionItems.Count < this.owner.state.maxSelectionCount)
                {
                    this.owner.chart.SelectionGrow(1);
                }
            }
        }

        /// <summary>
        /// Shrinks one ring while more than one cell is selected and Ctrl is not held, then adds
        /// the anchor back if the selection ended up empty, so at least one cell always stays
        /// selected.
        /// </summary>
        internal void ReduceSelection()
        {
            if (!this.owner.state.isDragSelecting)
            {
                if (this.selectionItems.Count > 1 & !this.keyArgs.Control)
                {
                    this.owner.chart.SelectionReduce();
                }

                this.selectionItems = this.owner.chart.SelectionItems;
                if (this.selectionItems.Count < 1)
                {
                    this.owner.chart.SelectionAddItem(this.owner.state.selectedX, this.owner.state.selectedZ);
                }
            }
        }

        /// <summary>
        /// Steps to the next table and rebuilds. From the last of three tables it sets 3, and the
        /// next GetSelectedTable clamps that back to 2.
        /// </summary>
        internal void NextTable()
        {
            if (!this.owner.state.isDragSelecting & this.owner.GetSelectedTable() < this.owner.GetEcuSetting().DynamicTable.ecy().GetCount())
            {
                int tableIndex = this.owner.GetSelectedTable();
                this.owner.SetSelectedTable(tableIndex + 1);
                this.owner.RedrawChart(true);
            }
        }

        /// <summary>
        /// Steps to the previous table and rebuilds, but never below table 0.
        /// </summary>
        internal void PreviousTable()
        {
            if (!this.owner.state.isDragSelecting & this.owner.GetSelectedTable() >= 1)
            {
                int tableIndex = this.owner.GetSelectedTable();
                this.owner.SetSelectedTable(tableIndex - 1);
                this.owner.RedrawChart(true);
            }
        }

        /// <summary>
        /// Toggles locked autotune only while the sequence change item is checked; the Load handler
        /// shows and enables that item only for name-matched settings.
        /// </summary>
        internal void ToggleSelectionLock()
        {
            if (this.owner.sequenceChangeMenuItem.Checked == true)
            {
                if (this.owner.state.isLocked)
                {
                    this.owner.state.isLocked = false;
                }
                else
                {
                    this.owner.state.isLocked = true;
                }
            }
        }

        /// <summary>
        /// Refreshes the selection highlight only while live updates are off.
        /// </summary>
        internal void RefreshSelection()
        {
            if (!this.owner.state.isAutoRefreshOn)
            {
                var watch = Stopwatch.StartNew();
                this.owner.chart.SelectionRefresh();
                watch.Stop();
            }
        }
    }
}
