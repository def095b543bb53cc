/*
 * Hosts an editable grid for one setting's dynamic table: X axis values run along the bottom row,
 * Y axis values run down column 0 with the highest Y index in the top row, and the selected table
 * page fills the rest. Structural edits (insert, remove, clear, range, paste or channel change of
 * an axis) follow one sequence: read the old axis lists, rewrite the axis, resample every page
 * with ResampleTables, then rebuild through CommitSettings, which calls BuildGrid. Value edits
 * (set, offset, percent, interpolate, smooth, lock) write the current page with its change events
 * held off, then fire the setting's loaded event. OnPaint draws realtime, freeze-frame and marker
 * data over the grid by turning axis values into pixels; redraws are throttled by a 33 ms timer
 * and a flag that each paint re-arms. The setting, settings handler and realtime handler must all
 * be set before CommitSettings runs.
 */
using FenleLin.ECUCom;
using FenleLin.ECUGuiCtrl.Grid;
using CaltaVex;
using SourceGrid;
using SourceGrid.Cells;
using SourceGrid.Cells.Controllers;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Linq;
using System.Media;
using System.Windows.Forms;

/// <summary>
/// Grid used to view and edit a dynamic calibration table with its axes
/// </summary>
public sealed partial class DynamicTableGrid : SourceGrid.Grid, IChartHost
{
    /// <summary>
    /// Axis header controllers. Each stays null when its axis has only one cell, so callers either
    /// test for null or first make sure the axis has several cells.
    /// </summary>
    private DynamicAxisController yAxisController;
    private DynamicAxisController xAxisController;
    /// <summary>
    /// Links the table cells to the setting's dynamic table. BuildGrid replaces it on every
    /// rebuild, and RefreshTableSettings and RefreshCellColors use it without a null check, so
    /// BuildGrid must have run first.
    /// </summary>
    private DynamicTableAreaController tableAreaController;

    /// <summary>
    /// Editors are created in BuildGrid. The two axis editors get EditableMode.None, so axis values
    /// change only through the dialogs opened from the header menus.
    /// </summary>
    private NumericRangeEditor tableEditor;
    private NumericRangeEditor xAxisEditor;
    private NumericRangeEditor yAxisEditor;

    private ECUFreezeFrameDataHandler channelSource;
    private ECUTUneMarkerHandler overlay;
    private ECUSetting setting;
    /// <summary>
    /// Index of the table page being shown. GetSelectedTableIndex clamps it to the last page before
    /// it is used.
    /// </summary>
    public int selectedTableIndex;
    private ECUSettingsHandler settingsHandler;
    private bool colorsEnabled;
    private ValueTableGrid.DefaultKind colorMode;
    private bool showMainLabel;
    private bool showSecondaryLabel;
    private bool heatmapVisible;
    private ECURealtimeDataHandler realtimeData;
    private bool isOnline;
    private EventHandler tableIndexChanged;
    /// <summary>
    /// Set by MarkInvalidated and consumed by the redraw timer, which calls Invalidate at most once
    /// per tick however many requests arrived in between.
    /// </summary>
    private bool invalidatePending;
    /// <summary>
    /// True while CommitSettings has the grid hidden and is rebuilding it.
    /// </summary>
    public bool isRefreshing;
    private EventHandler dataChanged;
    /// <summary>
    /// Time in microseconds the last heatmap trail took to draw, measured in OnPaint.
    /// </summary>
    public double heatmapLevel;
    private bool showTrace;
    /// <summary>
    /// Set while SetSelectedRangeFromValue changes the selection, so OnSelectionChanged does not
    /// report that change back to listeners.
    /// </summary>
    private bool suppressSelectionEvents;
    /// <summary>
    /// Compare-handler validity seen on the previous recolor. When it changes, RefreshCellColors
    /// forces a full recolor.
    /// </summary>
    private bool lastCompareValid;
    private EventHandler selectionStarted;
    private EventHandler<bool> selectionValid;
    private bool selectionRegionValid;
    /// <summary>
    /// Written by OnAxisHeaderClick: the clicked header index, the axis it belongs to (lastAxis),
    /// and whether a whole row or column is highlighted. CommitSettings and OnCancelAxisDrag clear
    /// pendingDrag.
    /// </summary>
    public int lastSelectedAxisIndex;
    public bool pendingDrag;
    /// <summary>
    /// Border of a freshly built table cell view. ClearHighlight puts it back on every cell.
    /// </summary>
    private DevAge.Drawing.IBorder defaultBorder;
    private bool highlightActive;
    public bool showImportMenu = true;
    private ColorRamp colorRamp = new ColorRamp();
    private System.Windows.Forms.Timer colorTimer = new System.Windows.Forms.Timer();
    /// <summary>
    /// Trail length factor. OnRealtimeUpdate keeps at most historyDepth * 17 samples, so the
    /// default 4 keeps 68 points and 0 keeps none.
    /// </summary>
    private int historyDepth = 4;
    /// <summary>
    /// Recent X and Y display values of the operating point. Both lists are appended and trimmed
    /// together, so equal indexes always form a pair.
    /// </summary>
    private List<double> xHistory = new List<double>();
    private List<double> yHistory = new List<double>();
    private System.Windows.Forms.Timer redrawTimer = new System.Windows.Forms.Timer();
    /// <summary>
    /// Cleared by RequestRedraw and set again at the end of OnPaint, so only one throttled redraw
    /// is queued until the next paint happens.
    /// </summary>
    private bool redrawAllowed = true;
    private int markerRadius = 5;
    private bool allowRowInsert = true;
    private bool allowColumnInsert = true;
    public CellRange selectedRange = new CellRange();
    /// <summary>
    /// Sentinel for the last page sum. BuildGrid resets it, and RefreshCellColors compares the
    /// current sum against it to skip recolors when nothing changed.
    /// </summary>
    private double lastSum = -1.23123123e+08;
    public Axis lastAxis = Axis.X;
    /// <summary>
    /// Raised border drawn on the row or column picked by a left click on an axis header.
    /// </summary>
    private DevAge.Drawing.RectangleBorder highlightBorder = DevAge.Drawing.RectangleBorder.CreateRaisedBorder(1, Color.Gray, Color.Gray);

    public event EventHandler<SelectionEventArgs> SelectionRangeChanged;
    public event EventHandler<EventArgs> CellMarksChanged;

    /// <summary>
    /// Constructor
    /// </summary>
    public DynamicTableGrid()
    {
        // The color timer checks for table changes every 500 ms. Only CommitSettings enables it,
        // so no recolor polling runs before the first build.
        colorTimer.Tick += new EventHandler(this.OnColorTimerTick);
        colorTimer.Interval = 500;

        // About 30 checks per second: all invalidation requests made between two ticks collapse
        // into a single Invalidate.
        redrawTimer.Interval = 33;
        redrawTimer.Tick += new EventHandler((p, q) =>
        {
            if (!invalidatePending)
                return;

            invalidatePending = false;
            Invalidate();
        });
        redrawTimer.Enabled = true;

        // Toggles the fixed state of the Y header column once during construction. The Y header's
        // context menu toggles it again later.
        OnToggleFixedColumn(this, EventArgs.Empty);
        SetColorMode(ValueTableGrid.DefaultKind.Gradient);
    }

    public ECUFreezeFrameDataHandler GetChannelSource()
    {
        return this.channelSource;
    }

    /// <summary>
    /// A null source is ignored and the previous one is kept. Each accepted source gets
    /// OnChannelSourceChanged subscribed, which only requests a redraw.
    /// </summary>
    public void SetChannelSource(ECUFreezeFrameDataHandler source)
    {
        if (source == null)
            return;

        this.channelSource = source;
        GetChannelSource().UpdateEvent += new EventHandler(this.OnChannelSourceChanged);
    }

    public ECUTUneMarkerHandler GetOverlay()
    {
        return this.overlay;
    }

    /// <summary>
    /// Same pattern as SetChannelSource: null is ignored, and an accepted marker handler triggers a
    /// redraw whenever it updates.
    /// </summary>
    public void SetOverlay(ECUTUneMarkerHandler logger)
    {
        if (logger == null)
            return;

        this.overlay = logger;
        GetOverlay().UpdateEvent += new EventHandler(this.OnOverlayChanged);
    }

    /// <summary>
    /// Register the setting whose dynamic table is edited
    /// </summary>
    public void SetCurrentSetting(ECUSetting newSetting)
    {
        this.setting = newSetting;
    }

    public ECUSetting GetCurrentSetting()
    {
        return this.setting;
    }

    /// <summary>
    /// Get the selected index for the setting's dynamic table
    /// </summary>
    public int GetSelectedTableIndex()
    {
        // Clamps a stale index down to the last page. For example, index 3 with 2 pages becomes 1.
        // A negative index is not raised.
        if (selectedTableIndex >= GetCurrentSetting().DynamicTable.ZAxis.AxisCellCount)
            selectedTableIndex = GetCurrentSetting().DynamicTable.ZAxis.AxisCellCount - 1;
        return selectedTableIndex;
    }

    public void SetSelectedTableIndex(int newIndex)
    {
        // Stores any index without checking it; the clamp happens later in GetSelectedTableIndex.
        this.selectedTableIndex = newIndex;
    }

    public bool IsAnyCellEditing()
    {
        // Uses the non-short-circuit | operator, so all three editors are read. They exist only
        // after BuildGrid has run.
        return tableEditor.IsEditing | xAxisEditor.IsEditing | yAxisEditor.IsEditing;
    }

    public bool HasMultipleTables()
    {
        return GetCurrentSetting().DynamicTable.ZAxis.AxisCellCount > 1;
    }

    public void SetSettingsHandler(ECUSettingsHandler newHandler)
    {
        // Subscribes to LoadingCompleted, so every finished settings load rebuilds the grid
        // through CommitSettings.
        this.settingsHandler = newHandler;
        this.settingsHandler.LoadingCompleted += new EventHandler(this.OnSettingsLoadingCompleted);
    }

    public ECUSettingsHandler GetSettingsHandler()
    {
        return this.settingsHandler;
    }

    public ValueTableGrid.DefaultKind GetColorMode()
    {
        return this.colorMode;
    }

    public void SetColorMode(ValueTableGrid.DefaultKind mode)
    {
        // None turns coloring off and leaves the ramp untouched. Gradient runs from low to high
        // through light green, light yellow and pink, and GradientInverted reverses that order.
        // Any other mode enables coloring with an empty ramp.
        this.colorMode = mode;

        if (mode == ValueTableGrid.DefaultKind.None)
        {
            colorsEnabled = false;
            return;
        }

        colorsEnabled = true;
        colorRamp.GetColors().Clear();
        if (mode == ValueTableGrid.DefaultKind.Gradient)
        {
            colorRamp.GetColors().Add(Color.LightGreen);
            colorRamp.GetColors().Add(Color.LightYellow);
            colorRamp.GetColors().Add(Color.Pink);
            return;
        }
        if (mode == ValueTableGrid.DefaultKind.GradientInverted)
        {
            colorRamp.GetColors().Add(Color.Pink);
            colorRamp.GetColors().Add(Color.LightYellow);
            colorRamp.GetColors().Add(Color.LightGreen);
        }
    }

    public bool GetShowMainLabel() { return this.showMainLabel; }
    public void SetShowMainLabel(bool set) { this.showMainLabel = set; }

    public bool GetShowSecondaryLabel() { return this.showSecondaryLabel; }
    public void SetShowSecondaryLabel(bool set) { this.showSecondaryLabel = set; }

    /// <summary>
    /// The 'row' accessors refer to the X axis, which is drawn across grid columns. The 'column'
    /// accessors refer to the Y axis, which is drawn down grid rows. Both hold realtime channel
    /// indexes.
    /// </summary>
    public int GetRowSelection()
    {
        return GetCurrentSetting().DynamicTable.XAxis.AxisDataSource;
    }

    public void SetRowSelection(int channel)
    {
        GetCurrentSetting().DynamicTable.XAxis.AxisDataSource = channel;
    }

    public int GetColumnSelection()
    {
        return GetCurrentSetting().DynamicTable.YAxis.AxisDataSource;
    }

    public void SetColumnSelection(int channel)
    {
        GetCurrentSetting().DynamicTable.YAxis.AxisDataSource = channel;
    }

    public int GetMaxRowCount()
    {
        // Axis size limit: 64 cells when the settings handler reports isGEN2, otherwise 32.
        // InsertAxisIndex and EditAxisRange enforce it.
        return GetSettingsHandler().isGEN2 ? 64 : 32;
    }

    public int GetMaxColumnCount()
    {
        return GetSettingsHandler().isGEN2 ? 64 : 32;
    }

    public int GetRowCount()
    {
        // X axis cell count, which equals the number of table columns in the grid (the header
        // column excluded).
        return GetCurrentSetting().DynamicTable.XAxis.AxisCellCount;
    }

    public void SetRowCount(int count)
    {
        GetCurrentSetting().DynamicTable.XAxis.AxisCellCount = count;
    }

    public int GetColumnCount()
    {
        return GetCurrentSetting().DynamicTable.YAxis.AxisCellCount;
    }

    public void SetColumnCount(int count)
    {
        GetCurrentSetting().DynamicTable.YAxis.AxisCellCount = count;
    }

    public bool AllowStructuralEdits()
    {
        return true;
    }

    public bool AllowInsertMenu()
    {
        return true;
    }

    public bool GetHeatmapVisible() { return this.heatmapVisible; }
    public void SetHeatmapVisible(bool set) { this.heatmapVisible = set; }

    public int GetHistoryDepth() { return this.historyDepth; }
    public void SetHistoryDepth(int set) { this.historyDepth = set; }

    public ECURealtimeDataHandler GetRealtimeData()
    {
        return this.realtimeData;
    }

    public void SetRealtimeData(ECURealtimeDataHandler handler)
    {
        // Every realtime event, including connect and disconnect, ends up in OnRealtimeUpdate with
        // this grid as sender. The two lambdas only adapt the sender and arguments.
        this.realtimeData = handler;
        EventHandler relayHandler = new EventHandler(this.OnRealtimeUpdate);
        EventHandler availabilityHandler = (p, q) => relayHandler(this, EventArgs.Empty);
        EventHandler updateHandler = (p, q) => relayHandler(this, EventArgs.Empty);
        GetRealtimeData().ItemAvailabilityUpdateEvent += relayHandler;
        GetRealtimeData().UpdateEvent += relayHandler;
        GetRealtimeData().ConnectedEvent += availabilityHandler;
        GetRealtimeData().DisconnectedEvent += updateHandler;
    }

    private void OnRealtimeUpdate(object sender, EventArgs e)
    {
        // Samples the current X and Y channel values for the trail; a channel with no realtime
        // item contributes 0. isOnline decides whether OnPaint draws the live operating point.
        isOnline = GetSettingsHandler().IsOnline;
        double xValue = 0d;
        double yValue = 0d;
        if (GetRealtimeData()[GetRowSelection()] != null)
            xValue = GetRealtimeData()[GetRowSelection()].GetDisplayValue();
        if (GetRealtimeData()[GetColumnSelection()] != null)
            yValue = GetRealtimeData()[GetColumnSelection()].GetDisplayValue();

        xHistory.Add(xValue);
        yHistory.Add(yValue);
        // Trimming from the front keeps the newest samples. Both lists shrink together, so the
        // pairs stay aligned.
        while (xHistory.Count > GetHistoryDepth() * 17)
        {
            xHistory.RemoveAt(0);
            yHistory.RemoveAt(0);
        }

        // Redraws are only requested while the grid is visible, which also skips the hidden phase
        // inside CommitSettings.
        if (Visible)
            RequestRedraw();
    }

    public void AddTableIndexChangedHandler(EventHandler handler)
    {
        tableIndexChanged += handler;
    }

    public void RemoveTableIndexChangedHandler(EventHandler handler)
    {
        tableIndexChanged -= handler;
    }

    public void RefreshTableSettings()
    {
        // Refreshes cell and header values from the setting without rebuilding rows and columns.
        // It only suits changes that keep the axis counts, and tableAreaController must already
        // exist.
        tableAreaController.UpdateTableFromSettingsController();
        if (xAxisController != null)
            xAxisController.UpdateValuesFromSettingsController();
        if (yAxisController != null)
            yAxisController.UpdateValuesFromSettingsController();
        RefreshCellColors(true);
    }

    public void RequestRedraw()
    {
        // Throttle: after one request, further requests are ignored until OnPaint sets
        // redrawAllowed again. The actual Invalidate happens on the next redraw timer tick.
        if (!redrawAllowed)
            return;

        redrawAllowed = false;
        MarkInvalidated();
    }

    private void MarkInvalidated()
    {
        // Schedules invalidation for the next timer tick without going through the redrawAllowed
        // gate.
        invalidatePending = true;
    }

    /// <summary>
    /// Rebuild the grid from the setting and notify listeners
    /// </summary>
    public void CommitSettings()
    {
        // The grid is hidden during the rebuild so the intermediate row and column changes are not
        // painted.
        isRefreshing = true;
        Visible = false;

        // A pending header selection is dropped and listeners are told through selectionStarted,
        // because the rebuild replaces the highlighted cells.
        if (pendingDrag)
        {
            pendingDrag = false;
            selectionStarted?.Invoke(this, EventArgs.Empty);
        }

        // If an axis channel has no realtime item, that axis falls back to channel index 61 and a
        // status message names the setting. This happens before BuildGrid creates the editors and
        // headers.
        if (GetRealtimeData()[GetRowSelection()] == null)
        {
            SetRowSelection(61);
            main.Main.UpdateConnectionStatusMessage.ShowStatusMessage(StringLookup.GetString(-766035059) + GetCurrentSetting().Name + StringLookup.GetString(-766281492));
        }
        if (GetRealtimeData()[GetColumnSelection()] == null)
        {
            SetColumnSelection(61);
            main.Main.UpdateConnectionStatusMessage.ShowStatusMessage(StringLookup.GetString(-766035059) + GetCurrentSetting().Name + StringLookup.GetString(-766281482));
        }

        BuildGrid();
        isRefreshing = false;

        // Controllers copy the setting's values into the new cells only after BuildGrid. The color
        // timer is switched on here and stays on.
        xAxisController?.UpdateValuesFromSettingsController();
        yAxisController?.UpdateValuesFromSettingsController();
        tableAreaController?.UpdateTableFromSettingsController();
        Visible = true;
        colorTimer.Enabled = true;
        RaiseDataChanged();
    }

    public void AddDataChangedHandler(EventHandler handler)
    {
        dataChanged += handler;
    }

    public void RemoveDataChangedHandler(EventHandler handler)
    {
        dataChanged -= handler;
    }

    public void RaiseDataChanged()
    {
        dataChanged?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// Matches exact runtime types only, so a subclass of either controller would stay linked.
    /// BuildGrid calls this before dropping its references to the old controllers.
    /// </summary>
    private void UnlinkController(ControllerBase controller)
    {
        if (controller == null)
            return;

        if (controller.GetType() == typeof(DynamicAxisController))
        {
            ((DynamicAxisController)controller).UnLink();
            return;
        }
        if (controller.GetType() == typeof(DynamicTableAreaController))
            ((DynamicTableAreaController)controller).UnLink();
    }

    /// <summary>
    /// Resample all tables from the old axes onto the current axes
    /// </summary>
    private void ResampleTables(List<double> oldX, List<double> oldY)
    {
        // A null old axis is treated as two zero breakpoints, so the interpolation always has an
        // axis to work with.
        if (oldX == null)
        {
            oldX = new List<double>();
            oldX.Add(0d);
            oldX.Add(0d);
        }
        if (oldY == null)
        {
            oldY = new List<double>();
            oldY.Add(0d);
            oldY.Add(0d);
        }

        // Pages still hold their old data at this point. Each page is copied into an array sized
        // by the old axes and then bilinearly interpolated at every pair of current breakpoints.
        // Example: old X [0, 100] with values 10 and 30, plus a new breakpoint at 50, gives 20
        // there. The caller must already have written the new counts and axis values.
        TableSetting dynamicTable = GetCurrentSetting().DynamicTable;
        double[,] resampled = new double[GetRowCount(), GetColumnCount()];
        double[,] source = new double[oldX.Count, oldY.Count];
        for (int t = 0; t < dynamicTable.TablePages.Count; t++)
        {
            for (int x = 0; x < oldX.Count; x++)
            {
                for (int y = 0; y < oldY.Count; y++)
                    source[x, y] = dynamicTable.TablePages[t][x, y];
            }

            for (int x = 0; x < GetRowCount(); x++)
            {
                for (int y = 0; y < GetColumnCount(); y++)
                    resampled[x, y] = GraphicsHelpers.InterpolateBilinear(dynamicTable.XAxis[x], dynamicTable.YAxis[y], oldX.ToArray(), oldY.ToArray(), source);
            }

            // Change events stay off while a page takes its new data and size, then are switched
            // back on. A single SendChangedEvent on the setting follows at the end.
            dynamicTable.TablePages[t].SendChangedEvents = false;
            dynamicTable.TablePages[t].SetTableDataAndSize(resampled);
            dynamicTable.TablePages[t].SendChangedEvents = true;
        }

        // The dynamic memory handler is asked to refit the table only when the cell count changed.
        // If the refit fails, a message is shown but the resampled data stays.
        if (oldX.Count != GetRowCount() || oldY.Count != GetColumnCount())
        {
            if (!GetSettingsHandler().DynamicMemoryHandler.RefitTableAfterResize(dynamicTable))
                MessageBoxHelper.ShowMessage(StringLookup.GetString(-766006944), string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Asterisk, string.Empty, string.Empty, string.Empty, null, null, null);
        }

        GetCurrentSetting().SendChangedEvent();
    }

    /// <summary>
    /// Column 0 holds the Y headers and the last row holds the X headers. Column is tested first,
    /// so the bottom-left corner counts as Y; any table cell gives None.
    /// </summary>
    private Axis GetAxisAt(Position position)
    {
        if (position.Column == 0)
            return Axis.Y;
        if (position.Row == RowsCount - 1)
            return Axis.X;
        return Axis.None;
    }

    private void OnRemoveAxisIndex(object sender, EventArgs e)
    {
        // Removes the breakpoint under the active header. Holding Ctrl skips the confirmation, and
        // an axis with a single value is left alone.
        if ((ModifierKeys & Keys.Control) != Keys.Control)
        {
            if (MessageBoxHelper.ShowMessage(StringLookup.GetString(-766281584), string.Empty, MessageBoxButtons.OKCancel, MessageBoxIcon.Question, string.Empty, string.Empty, string.Empty, null, null, null) == DialogResult.Cancel)
                return;
        }

        // Any pending header selection and its highlight are cleared before the axis changes.
        OnCancelAxisDrag(null, null);

        List<double> values;
        int index;
        int count;
        // The old axes are read before anything changes, so ResampleTables can map the data from
        // the old breakpoints.
        List<double> oldX = GetCurrentSetting().DynamicTable.XAxis.GetList;
        List<double> oldY = GetCurrentSetting().DynamicTable.YAxis.GetList;

        // Any position that is not an X header takes the Y branch.
        if (GetAxisAt(Selection.ActivePosition) == Axis.X)
        {
            if (1 >= GetRowCount())
                return;
            if (!xAxisController.IsValidAxisPosition(Selection.ActivePosition))
                return;

            index = xAxisController.PositionToIndex(Selection.ActivePosition);
            values = GetCurrentSetting().DynamicTable.XAxis.GetList;
            values.RemoveAt(index);
            count = GetRowCount();
            // The count is set before the shortened list is written back. Every structural edit
            // here uses this order, followed by resampling and a rebuild.
            SetRowCount(count - 1);
            GetCurrentSetting().DynamicTable.XAxis.SetFromListInDisplayUnits(values);
        }
        else
        {
            if (1 >= GetColumnCount())
                return;
            if (!yAxisController.IsValidAxisPosition(Selection.ActivePosition))
                return;

            index = yAxisController.PositionToIndex(Selection.ActivePosition);
            values = GetCurrentSetting().DynamicTable.YAxis.GetList;
            values.RemoveAt(index);
            count = GetColumnCount();
            SetColumnCount(count - 1);
            GetCurrentSetting().DynamicTable.YAxis.SetFromListInDisplayUnits(values);
        }

        ResampleTables(oldX, oldY);
        CommitSettings();
    }

    private void OnClearAxis(object sender, EventArgs e)
    {
        // Keeps only the first breakpoint of the active axis, collapsing it to one cell. Ctrl
        // skips the confirmation, and an axis that already has one value is unchanged.
        if ((ModifierKeys & Keys.Control) != Keys.Control)
        {
            if (MessageBoxHelper.ShowMessage(StringLookup.GetString(-766281364), string.Empty, MessageBoxButtons.OKCancel, MessageBoxIcon.Question, string.Empty, string.Empty, string.Empty, null, null, null) == DialogResult.Cancel)
                return;
        }

        OnCancelAxisDrag(null, null);

        List<double> values;
        List<double> oldX = GetCurrentSetting().DynamicTable.XAxis.GetList;
        List<double> oldY = GetCurrentSetting().DynamicTable.YAxis.GetList;

        if (GetAxisAt(Selection.ActivePosition) == Axis.X)
        {
            if (1 >= GetRowCount())
                return;
            if (!xAxisController.IsValidAxisPosition(Selection.ActivePosition))
                return;

            values = GetCurrentSetting().DynamicTable.XAxis.GetList;
            // Example: [500, 1000, 2000] becomes [500].
            values.RemoveRange(1, values.Count - 1);
            SetRowCount(1);
            GetCurrentSetting().DynamicTable.XAxis.SetFromListInDisplayUnits(values);
        }
        else
        {
            if (1 >= GetColumnCount())
                return;
            if (!yAxisController.IsValidAxisPosition(Selection.ActivePosition))
                return;

            values = GetCurrentSetting().DynamicTable.YAxis.GetList;
            values.RemoveRange(1, values.Count - 1);
            SetColumnCount(1);
            GetCurrentSetting().DynamicTable.YAxis.SetFromListInDisplayUnits(values);
        }

        ResampleTables(oldX, oldY);
        CommitSettings();
    }

    private void OnSelectAxisChannel(object sender, EventArgs e)
    {
        OnChangeAxisChannel(null, null);
    }

    private void OnInsertAxisIndexAfter(object sender, EventArgs e)
    {
        InsertAxisIndex(true);
    }

    /// <summary>
    /// Inserts a breakpoint before the active header, or after it when after is true. The new count
    /// must stay within the GEN-dependent limit, and the memory handler must confirm that the
    /// enlarged table fits with the current page count. Otherwise a message is shown and nothing
    /// changes.
    /// </summary>
    private void InsertAxisIndex(bool after)
    {
        List<double> values;
        int index;
        double newValue = 0d;
        double maxValue = 0d;
        List<double> oldX = GetCurrentSetting().DynamicTable.XAxis.GetList;
        List<double> oldY = GetCurrentSetting().DynamicTable.YAxis.GetList;

        if (GetAxisAt(Selection.ActivePosition) == Axis.X)
        {
            if (GetRowCount() >= GetMaxRowCount())
            {
                int maxCount = GetMaxRowCount();
                MessageBoxHelper.ShowMessage(StringLookup.GetString(-766282724) + maxCount.ToString() + StringLookup.GetString(-766025016), string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Asterisk, string.Empty, string.Empty, string.Empty, null, null, null);
                return;
            }
            if (!GetSettingsHandler().DynamicMemoryHandler.CheckIfNewSizeFits(GetRowCount() + 1, GetColumnCount(), GetCurrentSetting().DynamicTable.ZAxis.AxisCellCount, GetCurrentSetting().Name))
            {
                MessageBoxHelper.ShowMessage(StringLookup.GetString(-766281438), string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Asterisk, string.Empty, string.Empty, string.Empty, null, null, null);
                return;
            }

            // With a single cell there is no axis controller, so index 0 is used.
            if (GetRowCount() > 1)
            {
                if (!xAxisController.IsValidAxisPosition(Selection.ActivePosition))
                    return;
                index = xAxisController.PositionToIndex(Selection.ActivePosition);
            }
            else
            {
                index = 0;
            }
            values = GetCurrentSetting().DynamicTable.XAxis.GetList;
            // The channel's maximum display value caps a value extrapolated past the end.
            maxValue = GetRealtimeData()[GetRowSelection()].GetMaxDisplayValue();
        }
        else
        {
            if (GetColumnCount() >= GetMaxColumnCount())
            {
                int maxCount = GetMaxColumnCount();
                MessageBoxHelper.ShowMessage(StringLookup.GetString(-766282533) + maxCount.ToString() + StringLookup.GetString(-766025016), string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Asterisk, string.Empty, string.Empty, string.Empty, null, null, null);
                return;
            }
            if (!GetSettingsHandler().DynamicMemoryHandler.CheckIfNewSizeFits(GetRowCount(), GetColumnCount() + 1, GetCurrentSetting().DynamicTable.ZAxis.AxisCellCount, GetCurrentSetting().Name))
            {
                MessageBoxHelper.ShowMessage(StringLookup.GetString(-766281438), string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Asterisk, string.Empty, string.Empty, string.Empty, null, null, null);
                return;
            }

            if (GetColumnCount() > 1)
            {
                if (!yAxisController.IsValidAxisPosition(Selection.ActivePosition))
                    return;
                index = yAxisController.PositionToIndex(Selection.ActivePosition);
            }
            else
            {
                index = 0;
            }
            values = GetCurrentSetting().DynamicTable.YAxis.GetList;
            maxValue = GetRealtimeData()[GetColumnSelection()].GetMaxDisplayValue();
        }

        // Inserting after a header means inserting at the next index.
        if (after)
            index++;

        // The new value depends on where it lands. Example with [0, 10, 20, 30]: at index 0 it
        // copies 0; at index 2 it is the midpoint 15; at index 4 it is 30 plus the last step of
        // 10, giving 40 unless the channel maximum is lower.
        if (index == 0)
        {
            newValue = values[index];
        }
        else if (index >= values.Count)
        {
            //Extend past the end using the last step
            newValue = values[values.Count - 1];
            // With fewer than three values no step is added, so the new end value repeats the last
            // one: [0, 10] becomes [0, 10, 10].
            if (values.Count >= 3)
            {
                double step = values[values.Count - 1] - values[values.Count - 2];
                newValue += step;
                if (newValue > maxValue)
                    newValue = maxValue;
            }
        }
        else
        {
            newValue = (values[index - 1] + values[index]) / 2d;
        }
        values.Insert(index, newValue);

        // The active position is read again to choose which axis receives the enlarged list. Then
        // resampling and a rebuild follow.
        if (GetAxisAt(Selection.ActivePosition) == Axis.X)
        {
            int count = GetRowCount();
            SetRowCount(count + 1);
            GetCurrentSetting().DynamicTable.XAxis.SetFromListInDisplayUnits(values);
        }
        else
        {
            int count = GetColumnCount();
            SetColumnCount(count + 1);
            GetCurrentSetting().DynamicTable.YAxis.SetFromListInDisplayUnits(values);
        }

        ResampleTables(oldX, oldY);
        CommitSettings();
    }

    private void OnCopyAxisSource(object sender, EventArgs e)
    {
        // Records the current setting's name and the parent's text in the shared ThemeApplier
        // properties. The copy menu and the paste handlers read them back, so one copied source
        // serves every grid that uses them.
        ThemeApplier.PrefixText = GetCurrentSetting().Name;
        ThemeApplier.SuffixText = Parent.Text;
    }

    private void OnPasteYAxis(object sender, EventArgs e)
    {
        // Pastes only the Y axis of the recorded setting. An empty record or a name the handler
        // does not know does nothing.
        if (ThemeApplier.PrefixText == string.Empty || GetSettingsHandler()[ThemeApplier.PrefixText] == null)
            return;

        ApplyAxesFrom(Axis.Y, GetSettingsHandler()[ThemeApplier.PrefixText]);
    }

    private void ApplyAxesFrom(Axis axes, ECUSetting source)
    {
        // Copies the count, breakpoints and channel of the chosen axes from another setting. Axis
        // is tested as flags, so Axis.Both copies both.
        List<double> oldX = GetCurrentSetting().DynamicTable.XAxis.GetList;
        List<double> oldY = GetCurrentSetting().DynamicTable.YAxis.GetList;

        // When a copied axis uses a different channel from the current one, a different
        // confirmation text is shown. Cancelling either dialog leaves everything unchanged.
        if ((axes & Axis.X) == Axis.X && GetRowSelection() != source.DynamicTable.XAxis.AxisDataSource || (axes & Axis.Y) == Axis.Y && GetColumnSelection() != source.DynamicTable.YAxis.AxisDataSource)
        {
            if (MessageBoxHelper.ShowMessage(StringLookup.GetString(-766281275), string.Empty, MessageBoxButtons.OKCancel, MessageBoxIcon.Question, string.Empty, string.Empty, string.Empty, null, null, null) == DialogResult.Cancel)
                return;
        }
        else if (MessageBoxHelper.ShowMessage(StringLookup.GetString(-766282617), string.Empty, MessageBoxButtons.OKCancel, MessageBoxIcon.Question, string.Empty, string.Empty, string.Empty, null, null, null) == DialogResult.Cancel)
        {
            return;
        }

        if ((axes & Axis.X) == Axis.X)
        {
            // The count is set before the values are written, the same order as the other
            // structural edits. Resampling and a rebuild follow.
            SetRowCount(source.DynamicTable.XAxis.AxisCellCount);
            List<double> values = source.DynamicTable.XAxis.GetList;
            SetRowSelection(source.DynamicTable.XAxis.AxisDataSource);
            GetCurrentSetting().DynamicTable.XAxis.SetFromListInDisplayUnits(values);
        }
        if ((axes & Axis.Y) == Axis.Y)
        {
            SetColumnCount(source.DynamicTable.YAxis.AxisCellCount);
            List<double> values = source.DynamicTable.YAxis.GetList;
            SetColumnSelection(source.DynamicTable.YAxis.AxisDataSource);
            GetCurrentSetting().DynamicTable.YAxis.SetFromListInDisplayUnits(values);
        }

        ResampleTables(oldX, oldY);
        CommitSettings();
    }

    private void OnChangeAxisChannel(object sender, EventArgs e)
    {
        // Lets the user pick a new realtime channel for the active axis. The channels already used
        // by X, Y and, with several pages, the table axis are passed to the picker. The restricted
        // flag is set for two specific setting names. A result of -1 means no choice was made.
        int currentIndex;
        if (GetAxisAt(Selection.ActivePosition) == Axis.X)
            currentIndex = GetRowSelection();
        else
            currentIndex = GetColumnSelection();

        List<int> usedChannels = new List<int>() { GetCurrentSetting().DynamicTable.XAxis.AxisDataSource, GetCurrentSetting().DynamicTable.YAxis.AxisDataSource };
        if (HasMultipleTables())
            usedChannels.Add(GetCurrentSetting().DynamicTable.ZAxis.AxisDataSource);

        bool restricted = false;
        if (GetCurrentSetting().Name == StringLookup.GetString(-766057830) || GetCurrentSetting().Name == StringLookup.GetString(-766057462))
            restricted = true;

        int newIndex = FenleLin.Dialogs.SelectLogChannelsDialog.PickChannelIndex(GetRealtimeData(), currentIndex, null, ECUSetting.ControllerId.ANY, usedChannels, restricted);
        if (newIndex != -1)
        {
            // Picking the same channel on an axis with several breakpoints changes nothing. On a
            // single-cell axis it still opens the range dialog.
            if (newIndex == currentIndex && HasMultipleAxisValues())
                return;

            if (GetAxisAt(Selection.ActivePosition) == Axis.X)
                SetRowSelection(newIndex);
            else
                SetColumnSelection(newIndex);

            // The range dialog runs with commit set to true, so an accepted range always rebuilds
            // the grid.
            if (!EditAxisRange(true))
            {
                //Restore the previous channel when the range dialog is cancelled
                if (GetAxisAt(Selection.ActivePosition) == Axis.X)
                {
                    SetRowSelection(currentIndex);
                    return;
                }
                SetColumnSelection(currentIndex);
            }
        }
    }

    private bool IsFixedColumn()
    {
        // The Y header column is fixed when FixedColumns is 1. Painting then clips and translates
        // past it, and pixel positions leave out its width.
        return FixedColumns == 1;
    }

    private void OnToggleFixedColumn(object sender, EventArgs e)
    {
        // Flips the Y header column between fixed and scrollable.
        if (FixedColumns == 1)
        {
            FixedColumns = 0;
            return;
        }
        FixedColumns = 1;
    }

    private void OnEditAxisValue(object sender, EventArgs e)
    {
        // Edits one breakpoint through a value dialog. It is reached by double click or from the
        // header menu, and only beeps outside an axis header.
        int index;
        ValueInputDialog dialog;
        ECUSettingDynamicTable_AxisList axisValues;
        int channel, count;
        Axis axis = GetAxisAt(Selection.ActivePosition);

        if (axis == Axis.X)
        {
            if (!xAxisController.IsValidAxisPosition(Selection.ActivePosition))
                return;
            index = xAxisController.PositionToIndex(Selection.ActivePosition);
            axisValues = GetCurrentSetting().DynamicTable.XAxis;
            channel = GetRowSelection();
            count = GetRowCount();
        }
        else if (axis == Axis.Y)
        {
            if (!yAxisController.IsValidAxisPosition(Selection.ActivePosition))
                return;
            index = yAxisController.PositionToIndex(Selection.ActivePosition);
            axisValues = GetCurrentSetting().DynamicTable.YAxis;
            channel = GetColumnSelection();
            count = GetColumnCount();
        }
        else
        {
            SystemSounds.Beep.Play();
            return;
        }

        dialog = new ValueInputDialog();
        dialog.SetDisplayValue(axisValues[index]);
        // The neighbouring breakpoints are handed to the dialog as limits; at either end of the
        // axis, the channel's own range is used instead.
        if (index != 0)
            dialog.SetMaxLimit(axisValues[index - 1]);
        else
            dialog.SetMaxLimit(GetRealtimeData()[channel].GetMinDisplayValue());

        if (index != count - 1)
            dialog.SetMinLimit(axisValues[index + 1]);
        else
            dialog.SetMinLimit(GetRealtimeData()[channel].GetMaxDisplayValue());

        // On OK the value is written directly and SendLoadedEvent fires. The axis count is
        // unchanged, so no resampling or rebuild happens.
        if (DialogShadowHelper.ShowShadowedDialog(dialog, null, 15, 0.5, 2, null, true) == DialogResult.OK)
        {
            axisValues[index] = dialog.GetResult();
            axisValues.ParentSetting.SendLoadedEvent();
        }
    }

    /// <summary>
    /// Let the user set start, end and step count of the active axis
    /// </summary>
    private bool EditAxisRange(bool commit)
    {
        StepRangeDialog dialog;
        List<double> values;
        int channel = 0;
        double startValue = 0d;
        int maxSteps;
        double endValue = 0d;
        // Old axes are captured for ResampleTables before the range is applied.
        List<double> oldX = GetCurrentSetting().DynamicTable.XAxis.GetList;
        List<double> oldY = GetCurrentSetting().DynamicTable.YAxis.GetList;

        if (GetAxisAt(Selection.ActivePosition) == Axis.X)
        {
            values = GetCurrentSetting().DynamicTable.XAxis.GetList;
            maxSteps = GetMaxRowCount();
            channel = GetRowSelection();
        }
        else
        {
            values = GetCurrentSetting().DynamicTable.YAxis.GetList;
            maxSteps = GetMaxColumnCount();
            channel = GetColumnSelection();
        }

        dialog = new StepRangeDialog();
        // A single-value axis opens in step mode with 6 steps spanning the channel's minimum to
        // maximum. Otherwise the dialog starts from the current count and the first and last
        // values, with step mode off.
        if (1 >= values.Count)
        {
            dialog.SetRange(GetRealtimeData()[channel]);
            dialog.SetStepCount(6);
            dialog.StepsChanged = true;
            dialog.StepControlsVisible = true;
            dialog.StepModeChecked = true;
            dialog.SetEndValue(GetRealtimeData()[channel].GetMaxDisplayValue());
            dialog.SetStartValue(GetRealtimeData()[channel].GetMinDisplayValue());
        }
        else
        {
            dialog.SetRange(GetRealtimeData()[channel]);
            dialog.SetStepCount(values.Count);
            dialog.StepControlsVisible = true;
            dialog.StepModeChecked = false;
            dialog.SetEndValue(values.Last());
            dialog.SetStartValue(values.First());
        }
        dialog.MaxSteps = maxSteps;

        // Cancel returns false. OnChangeAxisChannel uses that result to restore the previous
        // channel.
        if (DialogShadowHelper.ShowShadowedDialog(dialog, null, 15, 0.5, 2, null, true) == DialogResult.OK)
        {
            startValue = dialog.GetStartValue();
            endValue = dialog.GetEndValue();
        }
        else
        {
            return false;
        }

        // A changed step count replaces the list with that many zeros before it is filled;
        // otherwise the existing count is kept.
        if (dialog.StepsChanged)
            values = Enumerable.Repeat(0d, dialog.GetStepCount()).ToList();

        // Values are spread evenly from start to end and rounded to the number of decimals of the
        // channel's scale factor. Example: start 0, end 100 and 6 values give 0, 20, 40, 60, 80,
        // 100.
        for (int i = 0; i < values.Count; i++)
        {
            double value = i * (endValue - startValue) / (values.Count - 1) + startValue;
            values[i] = Math.Round(value, GraphicsHelpers.GetDecimalPlaces(GetRealtimeData()[channel].GetScaleFactor()));
        }

        if (GetAxisAt(Selection.ActivePosition) == Axis.X)
        {
            SetRowCount(values.Count);
            GetCurrentSetting().DynamicTable.XAxis.SetFromListInDisplayUnits(values);
        }
        else
        {
            SetColumnCount(values.Count);
            GetCurrentSetting().DynamicTable.YAxis.SetFromListInDisplayUnits(values);
        }

        // Pages are resampled either way. A changed count or a commit request needs a full
        // rebuild; an unchanged count only refreshes the values.
        ResampleTables(oldX, oldY);
        if (dialog.StepsChanged || commit)
            CommitSettings();
        else
            RefreshTableSettings();
        return true;
    }

    private void OnEditAxisRange(object sender, EventArgs e)
    {
        EditAxisRange(false);
    }

    private void OnInterpolateX(object sender, EventArgs e)
    {
        InterpolateSelection(Axis.X);
    }

    private void OnInterpolateY(object sender, EventArgs e)
    {
        InterpolateSelection(Axis.Y);
    }

    private void OnInterpolateBoth(object sender, EventArgs e)
    {
        // Interpolates along Y first, then along X, on the same selection.
        InterpolateSelection(Axis.Y);
        InterpolateSelection(Axis.X);
    }

    private void OnSmooth(object sender, EventArgs e)
    {
        SmoothSelection();
    }

    private void OnApplyLinkedTables(object sender, EventArgs e)
    {
        ApplyLinkedTableChanges(GetSettingsHandler(), GetRealtimeData(), GetSelectedTableIndex());
    }

    public static bool ApplyLinkedTableChanges(ECUSettingsHandler handler, ECURealtimeDataHandler realtime, int tableIndex)
    {
        // Asks for confirmation, then folds one correction table into its target for the given
        // page. A second pair is folded in only when a further setting reads 1. Returns false when
        // the user declines.
        if (MessageBoxHelper.ShowMessage(StringLookup.GetString(-766281139) + Environment.NewLine + Environment.NewLine + StringLookup.GetString(-766281163), StringLookup.GetString(-766281004), MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk, string.Empty, string.Empty, string.Empty, null, null, null) != DialogResult.Yes)
            return false;

        ApplyCorrectionTable(handler, realtime, tableIndex, StringLookup.GetString(-766094103), StringLookup.GetString(-766280964));
        if (handler[StringLookup.GetString(-766085610)].ValueIntNoScaleNativeUnit == 1)
            ApplyCorrectionTable(handler, realtime, tableIndex, StringLookup.GetString(-766281086), StringLookup.GetString(-766281069));
        return true;
    }

    /// <summary>
    /// Apply a percentage correction table onto a target table and clear the corrections
    /// </summary>
    private static void ApplyCorrectionTable(ECUSettingsHandler handler, ECURealtimeDataHandler realtime, int tableIndex, string targetPrefix, string sourcePrefix)
    {
        // Target and source settings share a name suffix and differ only by prefix. The source's
        // axis counts, channels and breakpoints come from other settings named with the source
        // prefix.
        string tableSuffix = StringLookup.GetString(-766055342);
        ECUSetting target = handler[targetPrefix + tableSuffix];
        ECUSetting source = handler[sourcePrefix + tableSuffix];

        // Only the target page's change events are held off during the writes. The source table is
        // zeroed with its events on, and both settings fire a loaded event at the end.
        target.DynamicTable.TablePages[tableIndex].SendChangedEvents = false;

        int xCount = handler[sourcePrefix + StringLookup.GetString(-766281030)].ValueIntNoScaleNativeUnit;
        int yCount = handler[sourcePrefix + StringLookup.GetString(-766280888)].ValueIntNoScaleNativeUnit;
        int xChannel = handler[sourcePrefix + StringLookup.GetString(-766280890)].ValueIntNoScaleNativeUnit;
        int yChannel = handler[sourcePrefix + StringLookup.GetString(-766280856)].ValueIntNoScaleNativeUnit;

        double[] xAxis = new double[xCount];
        double[] yAxis = new double[yCount];
        double[,] corrections = new double[xCount, yCount];
        // Breakpoints are stored as raw integers. Each one is multiplied by the channel scale
        // factor and converted to display units so it matches the target axes. The Y axis is
        // rebuilt on every X iteration and gets the same values each time.
        for (int x = 0; x < xCount; x++)
        {
            xAxis[x] = handler[sourcePrefix + StringLookup.GetString(-766280838)].GetList().ValueIntNoScaleNativeUnit(x) * realtime[xChannel].GetScaleFactor();
            xAxis[x] = realtime[xChannel].GetConverter().ECUValueToDisplayValue(xAxis[x], 0.001);
            for (int y = 0; y < yCount; y++)
            {
                yAxis[y] = handler[sourcePrefix + StringLookup.GetString(-766280952)].GetList().ValueIntNoScaleNativeUnit(y) * realtime[yChannel].GetScaleFactor();
                yAxis[y] = realtime[yChannel].GetConverter().ECUValueToDisplayValue(yAxis[y], 0.001);
                corrections[x, y] = source.GetTable()[x, y];
            }
        }

        // Each target cell gets the correction bilinearly interpolated at its X and Y breakpoints
        // and applied as a percentage: a value of 50 with a correction of 4 becomes 52.
        for (int row = 0; row < target.DynamicTable.XAxis.AxisCellCount; row++)
        {
            for (int column = 0; column < target.DynamicTable.YAxis.AxisCellCount; column++)
            {
                double xValue = target.DynamicTable.XAxis[row];
                double yValue = target.DynamicTable.YAxis[column];
                bool outside = false;
                // A cell counts as outside when it lies beyond the first breakpoint or beyond the
                // last of the first six source breakpoints. It is skipped only when a mode setting
                // reads 2; otherwise it still gets the interpolated correction.
                if (xValue > xAxis[Math.Min(6, xCount) - 1] || xAxis[0] > xValue || yValue > yAxis[Math.Min(6, yCount) - 1] || yAxis[0] > yValue)
                {
                    if (handler[StringLookup.GetString(-766280954)].ValueIntNoScaleNativeUnit == 2)
                        outside = true;
                }

                double correction = GraphicsHelpers.InterpolateBilinear(xValue, yValue, xAxis, yAxis, corrections);
                // A zero correction leaves the cell untouched.
                if (correction != 0d && !outside)
                {
                    ECUSettingDynamicTable_TableData table = target.DynamicTable.TablePages[tableIndex];
                    table[row, column] = table[row, column] + table[row, column] * correction * 0.01;
                }
            }
        }

        target.DynamicTable.TablePages[tableIndex].SendChangedEvents = true;

        // Every correction is reset to 0 after being applied, so running this again adds nothing
        // until new corrections are stored.
        for (int x = 0; x < xCount; x++)
        {
            for (int y = 0; y < yCount; y++)
                source.GetTable()[x, y] = 0d;
        }

        target.SendLoadedEvent();
        source.SendLoadedEvent();
    }

    private void SmoothSelection()
    {
        // Smoothing needs exactly one selected range, which is turned into table indexes. Grid
        // rows run opposite to Y, so the lowest Y index is the inverted top row minus the height
        // plus 1: with 10 Y cells and rows 2 to 4 selected, the Y indexes are 5 to 7.
        if (Selection.GetSelectionRegion().Count != 1)
        {
            SystemSounds.Beep.Play();
            return;
        }

        Range range = Selection.GetSelectionRegion()[0];
        int width = range.ColumnsCount;
        int height = range.RowsCount;
        int startX = range.Start.Column - 1;
        int startY = InvertRow(range.Start.Row) - range.RowsCount + 1;
        SmoothTableArea(startX, startY, width, height, GetCurrentSetting(), GetSelectedTableIndex());
    }

    /// <summary>
    /// Pull each inner cell towards the line through its neighbours, first along X then along Y
    /// </summary>
    public static void SmoothTableArea(int startX, int startY, int width, int height, ECUSetting setting, int tableIndex)
    {
        // Beeps only when the range is under three cells in both directions. A range three wide
        // but one tall is smoothed along X only, because the Y pass then has no inner cells.
        if (3 > width && 3 > height)
        {
            SystemSounds.Beep.Play();
            return;
        }

        ECUSettingDynamicTable_TableData table = setting.DynamicTable.TablePages[tableIndex];
        ECUSettingDynamicTable_AxisList xAxis = setting.DynamicTable.XAxis;
        ECUSettingDynamicTable_AxisList yAxis = setting.DynamicTable.YAxis;
        // Each inner cell moves 35% of the way toward the straight line through its two
        // neighbours, taken at its own axis position. Neighbours 10 and 20 at axis 0 and 2, with
        // the cell at 30 on axis 1, give a target of 15 and a new value of 24.75.
        double smoothing = 0.35;

        table.SendChangedEvents = false;
        for (int y = 0; y < height; y++)
        {
            // Two passes per line. Pass 0 moves the even inner cells using odd neighbours that
            // have not changed yet; pass 1 then moves the odd cells using the updated even ones.
            // The edge cells of the range never change.
            for (int pass = 0; pass < 2; pass++)
            {
                for (int x = 0; x < width; x++)
                {
                    if (x != 0 && x < width - 1 && x % 2 == pass)
                    {
                        double value = table[x + startX, y + startY];
                        double delta = GraphicsHelpers.MapRange(xAxis[x + startX], xAxis[x + startX - 1], table[x + startX - 1, y + startY], xAxis[x + startX + 1], table[x + startX + 1, y + startY]) - value;
                        value += delta * smoothing;
                        // Locked cells, marked -1 in ExtraDataTable1, keep their value.
                        if (table.ExtraDataTable1[x + startX, y + startY] != -1d)
                            table[x + startX, y + startY] = value;
                    }
                }
            }
        }

        // The Y pass runs on the results of the X pass.
        for (int x = 0; x < width; x++)
        {
            for (int pass = 0; pass < 2; pass++)
            {
                for (int y = 0; y < height; y++)
                {
                    if (y != 0 && y < height - 1 && y % 2 == pass)
                    {
                        double value = table[x + startX, y + startY];
                        double delta = GraphicsHelpers.MapRange(yAxis[y + startY], yAxis[y + startY - 1], table[x + startX, y + startY - 1], yAxis[y + startY + 1], table[x + startX, y + startY + 1]) - value;
                        value += delta * smoothing;
                        if (table.ExtraDataTable1[x + startX, y + startY] != -1d)
                            table[x + startX, y + startY] = value;
                    }
                }
            }
        }
        // Change events are switched back on before a single loaded event reports the whole
        // smoothing.
        table.SendChangedEvents = true;
        setting.SendLoadedEvent();
    }

    /// <summary>
    /// Linear interpolation between the outer cells of the selection along one axis
    /// </summary>
    private void InterpolateSelection(Axis axis)
    {
        // Needs exactly one selected range. With fewer than three cells along the axis there is no
        // inner cell, and the method returns quietly.
        if (Selection.GetSelectionRegion().Count != 1)
        {
            SystemSounds.Beep.Play();
            return;
        }

        Range range = Selection.GetSelectionRegion()[0];
        ECUSettingDynamicTable_AxisList axisValues;
        int start, length;
        int crossStart = 0;
        int crossCount = 0;

        // For X, the span is the selected table columns and the cross lines are the selected Y
        // rows; for Y it is the other way round. Rows are inverted as in SmoothSelection.
        if (axis == Axis.X)
        {
            axisValues = GetCurrentSetting().DynamicTable.XAxis;
            start = range.Start.Column - 1;
            length = range.ColumnsCount;
            crossStart = InvertRow(range.Start.Row) - range.RowsCount + 1;
            crossCount = range.RowsCount;
        }
        else
        {
            axisValues = GetCurrentSetting().DynamicTable.YAxis;
            start = InvertRow(range.Start.Row) - range.RowsCount + 1;
            length = range.RowsCount;
            crossStart = range.Start.Column - 1;
            crossCount = range.ColumnsCount;
        }

        if (2 >= length)
            return;

        ECUSettingDynamicTable_TableData table = GetCurrentSetting().DynamicTable.TablePages[GetSelectedTableIndex()];
        table.SendChangedEvents = false;
        // Each cross line keeps its two end values and fills the cells between them by linear
        // interpolation over the axis breakpoints. X breakpoints 1000, 2000, 3000, 4000 with end
        // values 10 and 40 give 20 and 30.
        for (int i = 0; i < crossCount; i++)
        {
            int cross = i + crossStart;
            double firstAxis = axisValues[start];
            double lastAxis = axisValues[start + length - 1];
            double firstValue, lastValue;
            if (axis == Axis.X)
            {
                firstValue = table[start, cross];
                lastValue = table[start + length - 1, cross];
            }
            else
            {
                firstValue = table[cross, start];
                lastValue = table[cross, start + length - 1];
            }

            for (int j = 0; j < length - 2; j++)
            {
                int index = j + start + 1;
                double value = GraphicsHelpers.MapRange(axisValues[index], firstAxis, firstValue, lastAxis, lastValue);
                if (axis == Axis.X)
                    table[index, cross] = value;
                else
                    table[cross, index] = value;
            }
        }
        table.SendChangedEvents = true;
        GetCurrentSetting().SendLoadedEvent();
    }

    private void OnExecuteTableAction(object sender, EventArgs e)
    {
        GetCurrentSetting().DynamicTable.eer();
    }

    private void OnSetSelectionValue(object sender, EventArgs e)
    {
        // The first cell of the first range seeds the dialog. The entered value is then written to
        // every selected position in all ranges, with the page's change events held off until
        // done.
        if (Selection.GetSelectionRegion().Count == 0)
        {
            SystemSounds.Beep.Play();
            return;
        }

        Range range = Selection.GetSelectionRegion()[0];
        int column = ToTableColumn(range.Start.Column);
        int row = InvertRow(range.Start.Row);

        ECUSettingDynamicTable_TableData table = GetCurrentSetting().DynamicTable.TablePages[GetSelectedTableIndex()];
        ValueInputDialog dialog = new ValueInputDialog();
        dialog.SetDisplayValue(table[column, row]);
        dialog.SetMaxLimit(GetCurrentSetting().MinVal);
        dialog.SetMinLimit(GetCurrentSetting().MaxVal);
        if (DialogShadowHelper.ShowShadowedDialog(dialog, null, 15, 0.5, 2, null, true) != DialogResult.OK)
            return;

        PositionCollection positions = Selection.GetSelectionRegion().GetCellsPositions();
        table.SendChangedEvents = false;
        foreach (Position position in positions)
        {
            Position tablePosition = ToTablePosition(position);
            table[tablePosition.Column, tablePosition.Row] = dialog.GetResult();
        }
        table.SendChangedEvents = true;
        GetCurrentSetting().SendLoadedEvent();
    }

    private void OnAddToSelection(object sender, EventArgs e)
    {
        AdjustSelection(ValueTableGrid.AdjustMode.Offset);
    }

    private void OnPercentSelection(object sender, EventArgs e)
    {
        AdjustSelection(ValueTableGrid.AdjustMode.Percent);
    }

    private void AdjustSelection(ValueTableGrid.AdjustMode mode)
    {
        // Adds an amount or a percentage to every selected cell and clamps the result to the
        // setting's MinVal and MaxVal. Percent 10 turns 50 into 55; Offset -5 turns 50 into 45. An
        // empty selection only beeps.
        if (Selection.GetSelectionRegion().Count == 0)
        {
            SystemSounds.Beep.Play();
            return;
        }

        ValueInputDialog dialog = new ValueInputDialog();
        dialog.SetDisplayValue(0d);
        if (mode == ValueTableGrid.AdjustMode.Offset)
            dialog.Text = StringLookup.GetString(-766282219);
        else if (mode == ValueTableGrid.AdjustMode.Percent)
            dialog.Text = StringLookup.GetString(-766282178);

        if (DialogShadowHelper.ShowShadowedDialog(dialog, null, 15, 0.5, 2, null, true) == DialogResult.OK)
        {
            PositionCollection positions = Selection.GetSelectionRegion().GetCellsPositions();
            double amount = dialog.GetResult();
            ECUSettingDynamicTable_TableData table = GetCurrentSetting().DynamicTable.TablePages[GetSelectedTableIndex()];
            table.SendChangedEvents = false;
            foreach (Position position in positions)
            {
                Position tablePosition = ToTablePosition(position);
                double value = table[tablePosition.Column, tablePosition.Row];
                if (mode == ValueTableGrid.AdjustMode.Offset)
                    value += amount;
                else if (mode == ValueTableGrid.AdjustMode.Percent)
                    value += amount * value * 0.01;
                table[tablePosition.Column, tablePosition.Row] = GraphicsHelpers.ClampDouble(value, GetCurrentSetting().MinVal, GetCurrentSetting().MaxVal);
            }
            table.SendChangedEvents = true;
            GetCurrentSetting().SendLoadedEvent();
        }
    }

    private void OnLockCells(object sender, EventArgs e)
    {
        SetCellsLocked(true);
    }

    private void OnUnlockCells(object sender, EventArgs e)
    {
        SetCellsLocked(false);
    }

    private void SetCellsLocked(bool locked)
    {
        // Lock state lives in the page's ExtraDataTable1: -1 means locked and 0 unlocked. Selected
        // header positions fall outside the table and are skipped. Unlocking writes 0, which also
        // clears the value 1 that RefreshCellColors shows as marked.
        ECUSettingDynamicTable_TableData table = GetCurrentSetting().DynamicTable.TablePages[GetSelectedTableIndex()];
        foreach (Position position in Selection.GetSelectionRegion().GetCellsPositions())
        {
            Position tablePosition = ToTablePosition(position);
            if (!IsInsideTable(tablePosition))
                continue;
            table.ExtraDataTable1[tablePosition.Column, tablePosition.Row] = locked ? -1d : 0d;
        }
        RefreshCellColors(true);
        CellMarksChanged?.Invoke(this, new EventArgs());
    }

    private bool SelectionHasLockedCells()
    {
        // True when any selected table cell holds the lock value -1. It decides whether the unlock
        // item appears in the cell menu.
        ECUSettingDynamicTable_TableData table = GetCurrentSetting().DynamicTable.TablePages[GetSelectedTableIndex()];
        foreach (Position position in Selection.GetSelectionRegion().GetCellsPositions())
        {
            Position tablePosition = ToTablePosition(position);
            if (!IsInsideTable(tablePosition) || table.ExtraDataTable1[tablePosition.Column, tablePosition.Row] != -1d)
                continue;
            return true;
        }
        return false;
    }

    private bool HasMarkedCells()
    {
        // True when any cell of the current page holds the mark value 1. Here 'row' runs over the
        // Y cells and 'column' over the X cells, matching the [x, y] indexing.
        for (int row = 0; row < GetColumnCount(); row++)
        {
            for (int column = 0; column < GetRowCount(); column++)
            {
                if (GetCurrentSetting().DynamicTable.TablePages[GetSelectedTableIndex()].ExtraDataTable1[column, row] == 1d)
                    return true;
            }
        }
        return false;
    }

    private bool IsInsideTable(Position position)
    {
        // In table positions, Column is the X index and Row the Y index, so X is checked against
        // the X count and Y against the Y count.
        return position.Column >= 0 && GetRowCount() > position.Column && position.Row >= 0 && GetColumnCount() > position.Row;
    }

    public Position ToTablePosition(Position position)
    {
        // Converts a grid position to a table position. The header column is dropped (column - 1)
        // and the row is flipped, because the top grid row holds the highest Y index. With 8 Y
        // cells, grid row 0, column 1 becomes Y index 7, X index 0.
        return new Position(InvertRow(position.Row), ToTableColumn(position.Column));
    }

    public Position GetDisplayPosition(Position position)
    {
        // Inverse of ToTablePosition, from table indexes back to a grid cell.
        return new Position(ToGridRow(position.Row), ToGridColumn(position.Column));
    }

    /// <summary>
    /// Write the edited value (or apply a multiply command) to every selected cell
    /// </summary>
    public void ApplyEditedValueToSelection(CellContext context)
    {
        // Non-double values are ignored. For a NumericRangeEditor, the multiply command is read
        // and then cleared, and a failed validation or an aborted edit stops the method here.
        if (context.Value.GetType() != typeof(double))
            return;

        bool multiply = false;
        double factor = 0d;
        if (context.Cell.Editor is NumericRangeEditor)
        {
            NumericRangeEditor editor = context.Cell.Editor as NumericRangeEditor;
            multiply = editor.SpecialCMDMultilpy;
            factor = editor.specialCMDValue;
            editor.SpecialCMDMultilpy = false;
            if (!editor.ValidatedPassed)
                return;
            if (editor.EditAborted)
                return;
        }

        double value = (double)context.Value;
        PositionCollection positions = Selection.GetSelectionRegion().GetCellsPositions();
        ECUSettingDynamicTable_TableData table = GetCurrentSetting().DynamicTable.TablePages[GetSelectedTableIndex()];
        table.SendChangedEvents = false;
        foreach (Position position in positions)
        {
            // Without a multiply command, the edited cell already holds its value, so only the
            // other selected cells are set. With one, every selected cell, the edited one
            // included, is scaled by the factor and clamped to MinVal..MaxVal: factor 1.1 turns 40
            // into 44. Header cells fall outside the table and are skipped.
            if (position != context.Position || multiply)
            {
                Position tablePosition = ToTablePosition(position);
                if (IsInsideTable(tablePosition))
                {
                    if (multiply)
                    {
                        double scaled = table[tablePosition.Column, tablePosition.Row] * factor;
                        table[tablePosition.Column, tablePosition.Row] = GraphicsHelpers.ClampDouble(scaled, GetCurrentSetting().MinVal, GetCurrentSetting().MaxVal);
                    }
                    else
                    {
                        table[tablePosition.Column, tablePosition.Row] = value;
                    }
                }
            }
        }
        table.SendChangedEvents = true;
        GetCurrentSetting().SendLoadedEvent();
    }

    private void OnHistoryDepthSelected(object sender, EventArgs e)
    {
        if (sender.GetType() == typeof(ToolStripMenuItem))
        {
            int depth;
            // Menu texts are a number followed by a fixed suffix; removing the suffix and parsing
            // gives the depth. An item whose text does not parse sets depth 0, which empties the
            // history on the next realtime update.
            if (int.TryParse(((ToolStripMenuItem)sender).Text.Replace(StringLookup.GetString(-765986662), string.Empty), out depth))
            {
                SetHistoryDepth(depth);
                return;
            }
            SetHistoryDepth(0);
        }
    }

    private void OnXAxisStepMode(object sender, EventArgs e)
    {
        // The position code checks nearest before step, so turning on step mode while nearest is
        // on keeps the nearest behaviour. The linear handlers clear both.
        GetCurrentSetting().DynamicTable.StepModeXAxis = true;
        RaiseDataChanged();
    }

    private void OnXAxisLinearMode(object sender, EventArgs e)
    {
        GetCurrentSetting().DynamicTable.SetNearestModeXAxis(false);
        GetCurrentSetting().DynamicTable.StepModeXAxis = false;
        RaiseDataChanged();
    }

    private void OnYAxisNearestMode(object sender, EventArgs e)
    {
        GetCurrentSetting().DynamicTable.SetNearestModeYAxis(true);
        RaiseDataChanged();
    }

    private void OnYAxisStepMode(object sender, EventArgs e)
    {
        GetCurrentSetting().DynamicTable.StepModeYAxis = true;
        RaiseDataChanged();
    }

    private void OnTableNearestMode(object sender, EventArgs e)
    {
        GetCurrentSetting().DynamicTable.SetNearestModeZAxis(true);
        RaiseDataChanged();
    }

    private void OnTableLinearMode(object sender, EventArgs e)
    {
        GetCurrentSetting().DynamicTable.SetNearestModeZAxis(false);
        GetCurrentSetting().DynamicTable.StepModeZAxis = false;
        RaiseDataChanged();
    }

    public ToolStripMenuItem CreateInterpolationMenu()
    {
        // Offers to remove every page but the first when several pages exist; otherwise offers to
        // add a second page.
        ToolStripMenuItem menuItem = new ToolStripMenuItem(StringLookup.GetString(-765997380), ImageResources.GetBitmap79());
        if (HasMultipleTables())
        {
            ToolStripMenuItem removeItem = new ToolStripMenuItem(StringLookup.GetString(-766280924), ImageResources.GetBitmap20(), new EventHandler(this.OnRemoveExtraTables));
            menuItem.DropDownItems.Add(removeItem);
        }
        else
        {
            ToolStripMenuItem addItem = new ToolStripMenuItem(StringLookup.GetString(-766280759), ImageResources.GetBitmap1(), new EventHandler(this.OnAddSecondTable));
            menuItem.DropDownItems.Add(addItem);
        }
        return menuItem;
    }

    private void OnRemoveExtraTables(object sender, EventArgs e)
    {
        // Keeps page 0 only, sets the table axis to one cell, and asks the table to recreate its
        // pages.
        List<ECUSettingDynamicTable_TableData> tables = GetCurrentSetting().DynamicTable.TablePages;
        tables.RemoveRange(1, GetCurrentSetting().DynamicTable.TablePages.Count - 1);
        GetCurrentSetting().DynamicTable.ZAxis.AxisCellCount = 1;
        GetCurrentSetting().DynamicTable.SendRecreateTablesEvent();
    }

    private void OnAddSecondTable(object sender, EventArgs e)
    {
        // The second page is inserted before breakpoints 0 and 1 of the table axis are written.
        // The recreate event comes last.
        GetCurrentSetting().DynamicTable.ZAxis.AxisDataSource = 246;
        AxisTableGrid.InsertTableRow(0, true, GetCurrentSetting());
        GetCurrentSetting().DynamicTable.ZAxis[0] = 0d;
        GetCurrentSetting().DynamicTable.ZAxis[1] = 85d;
        GetCurrentSetting().DynamicTable.SendRecreateTablesEvent();
    }

    private int GetXPixel(double value)
    {
        double fraction;
        return GetXPixel(value, out fraction);
    }

    /// <summary>
    /// Horizontal pixel position of an X axis value
    /// </summary>
    private int GetXPixel(double value, out double fraction)
    {
        // fraction returns the unsnapped position between the two bracketing breakpoints, from 0
        // to 1, before nearest or step mode is applied. The trace arrow uses it.
        int position = 0;
        fraction = 0.5;
        double ratio;

        // With one X cell, the result comes from the first two column widths rather than from the
        // axis value.
        if (GetRowCount() == 1)
        {
            if (Columns.Count >= 2)
            {
                if (!IsFixedColumn())
                {
                    int? firstColumn = Columns.FirstVisibleScrollableColumn;
                    if (firstColumn == 0)
                        return Columns[0].Width + Columns[1].Width / 2;
                }
                return Columns[0].Width / 2;
            }
            return 0;
        }

        // The header width is counted only when the Y header column is not fixed, because painting
        // is translated past it only when it is fixed. A grid whose column count no longer matches
        // the axis gives 0.
        int offset = 1;
        if (!IsFixedColumn())
            position = Columns[0].Width;
        if (Columns.Count != GetRowCount() + offset)
            return 0;

        ECUSettingDynamicTable_AxisList xValues = GetCurrentSetting().DynamicTable.XAxis;
        int index = 0;
        // Walks right, adding column widths, until the next breakpoint is at or above the value.
        // Position then ends at the right edge of the bracketing cell, and subtracting half its
        // width gives its centre. The span reaches the centre of the next cell.
        for (; index < GetRowCount() - 1; index++)
        {
            position += Columns[index + offset].Width;
            if (xValues[index + 1] >= value)
                break;
        }
        if (index >= GetRowCount() - 1)
            index = GetRowCount() - 2;

        position -= Columns[index + offset].Width / 2;
        int span = Columns[index + offset].Width / 2 + Columns[index + offset + 1].Width / 2;

        // Example, not fixed, all columns 46 px, X = [0, 1000, 2000], value 1500: the walk stops
        // at index 1 with position 138, the centre is 115, span 46 and ratio 0.5, so the result is
        // 138 before scrolling. Values at or below the first breakpoint give ratio 0, values at or
        // above the last give 1.
        if (xValues[index + 1] == xValues[index])
            ratio = 0d;
        else
            ratio = (value - xValues[index]) / (xValues[index + 1] - xValues[index]);

        if (xValues[0] >= value)
            ratio = 0d;
        else if (value >= xValues[GetRowCount() - 1])
            ratio = 1d;

        fraction = ratio;
        // Nearest mode snaps to whichever breakpoint is closer and step mode to the lower one;
        // nearest wins when both are set.
        if (GetCurrentSetting().DynamicTable.GetNearestModeXAxis())
        {
            if (ratio > 0.5)
                ratio = 1d;
            else
                ratio = 0d;
        }
        else if (GetCurrentSetting().DynamicTable.StepModeXAxis)
        {
            ratio = 0d;
        }
        position += (int)(ratio * span);

        // Widths of the columns scrolled out of view are subtracted, counting from column 0.
        int scroll = 0;
        if (HScrollBarVisible)
            scroll = HScrollBar.Value;
        int scrolledWidth = 0;
        for (int i = 0; i < scroll; i++)
            scrolledWidth += Columns[i].Width;
        position -= scrolledWidth;
        return position;
    }

    private int GetYPixel(double value)
    {
        double fraction;
        return GetYPixel(value, out fraction);
    }

    private bool FindXCell(double value, out int first, out int second, out double fraction)
    {
        // Same search as GetXPixel, but returns the grid columns of the two bracketing X cells
        // (table index plus 1) and the snapped fraction. One X cell gives column 1 twice; a
        // mismatched grid returns false.
        ECUSettingDynamicTable_AxisList values = GetCurrentSetting().DynamicTable.XAxis;
        if (GetRowCount() == 1)
        {
            second = 1;
            first = 1;
            fraction = 0d;
            return Columns.Count >= 2;
        }

        second = 0;
        first = 0;
        fraction = 0d;
        if (Columns.Count != GetRowCount() + 1)
            return false;

        int index = 0;
        for (; index < GetRowCount() - 1; index++)
        {
            if (values[index + 1] >= value)
                break;
        }
        if (index >= GetRowCount() - 1)
            index = GetRowCount() - 2;

        double low = values[index];
        double high = values[index + 1];
        double ratio = high == low ? 0d : (value - low) / (high - low);
        if (values[0] >= value)
            ratio = 0d;
        else if (value >= values[GetRowCount() - 1])
            ratio = 1d;

        if (GetCurrentSetting().DynamicTable.GetNearestModeXAxis())
            ratio = ratio > 0.5 ? 1d : 0d;
        else if (GetCurrentSetting().DynamicTable.StepModeXAxis)
            ratio = 0d;

        first = index + 1;
        second = index + 1 + 1;
        fraction = ratio;
        return true;
    }

    private bool FindYCell(double value, out int first, out int second, out double fraction)
    {
        // Returns the grid rows of the two bracketing Y cells, upper row first, and the fraction
        // measured from the lower row's value toward the upper one. Rows start at the highest Y
        // index at the top, so InvertRow turns a row into its Y index. One Y cell gives row 0 with
        // fraction 1.
        ECUSettingDynamicTable_AxisList values = GetCurrentSetting().DynamicTable.YAxis;
        if (GetColumnCount() == 1)
        {
            second = 0;
            first = 0;
            fraction = 1d;
            return true;
        }

        second = 0;
        first = 0;
        fraction = 0d;
        if (Rows.Count != GetColumnCount() + 1)
            return false;

        int index = 0;
        for (; index < GetColumnCount() - 1; index++)
        {
            if (value >= values[InvertRow(index + 1)])
                break;
        }
        if (index >= GetColumnCount() - 1)
            index = GetColumnCount() - 2;

        double upper = values[InvertRow(index)];
        double lower = values[InvertRow(index + 1)];
        double ratio;
        if (upper == lower)
            ratio = 0d;
        else
            ratio = (value - lower) / (upper - lower);

        if (values[0] >= value)
            ratio = 0d;
        else if (value >= values[GetColumnCount() - 1])
            ratio = 1d;

        if (GetCurrentSetting().DynamicTable.GetNearestModeYAxis())
            ratio = ratio > 0.5 ? 1d : 0d;
        else if (GetCurrentSetting().DynamicTable.StepModeYAxis)
            ratio = 0d;

        first = index;
        second = index + 1;
        fraction = ratio;
        return true;
    }

    private int GetColumnLeft(int column)
    {
        // Left edge of a grid column in paint coordinates. The header width is included only when
        // column 0 is not fixed, since fixed painting is translated instead, and scrolled-off
        // columns are subtracted.
        int left = IsFixedColumn() ? 0 : Columns[0].Width;
        for (int i = 1; i < column; i++)
            left += Columns[i].Width;

        if (HScrollBarVisible)
        {
            for (int i = 0; i < HScrollBar.Value; i++)
                left -= Columns[i].Width;
        }
        return left;
    }

    private int GetRowTop(int row)
    {
        // Top edge of a grid row. No vertical scroll offset is applied.
        int top = 0;
        int i = 0;
        while (i < row)
        {
            top += Rows[i].Height;
            i++;
        }
        return top;
    }

    /// <summary>
    /// Vertical pixel position of a Y axis value
    /// </summary>
    private int GetYPixel(double value, out double fraction)
    {
        fraction = 0.5;
        // With one Y cell, the point is at the centre of the first row.
        if (GetColumnCount() == 1)
            return Rows[0].Height / 2;

        int position = 0;
        if (Rows.Count != GetColumnCount() + 1)
            return 0;

        ECUSettingDynamicTable_AxisList yValues = GetCurrentSetting().DynamicTable.YAxis;
        int index = 0;
        // Walks down from the top row, which holds the highest Y, until the next row's value is at
        // or below the value. Position is then the bottom of the bracketing row, and half a height
        // back is its centre.
        for (; index < GetColumnCount() - 1; index++)
        {
            position += Rows[index].Height;
            if (value >= yValues[InvertRow(index + 1)])
                break;
        }
        if (index >= GetColumnCount() - 1)
            index = GetColumnCount() - 2;

        position -= Rows[index].Height / 2;
        int span = Rows[index].Height / 2 + Rows[index + 1].Height / 2;

        double ratio;
        // The ratio is 1 at the upper row's value and 0 at the lower one's, and it is inverted
        // below because pixels grow downward. Example with 20 px rows and Y = [0, 50, 100]: value
        // 75 stops at row 0, centre 10, ratio 0.5, result 20.
        if (yValues[InvertRow(index + 1)] == yValues[InvertRow(index)])
            ratio = 0d;
        else
            ratio = (yValues[InvertRow(index + 1)] - value) / (yValues[InvertRow(index + 1)] - yValues[InvertRow(index)]);

        if (yValues[0] >= value)
            ratio = 0d;
        else if (value >= yValues[GetColumnCount() - 1])
            ratio = 1d;

        fraction = ratio;
        // After the inversion, step mode's ratio of 0 points at the lower row, which is the lower
        // breakpoint, as it is for X.
        if (GetCurrentSetting().DynamicTable.GetNearestModeYAxis())
        {
            if (ratio > 0.5)
                ratio = 1d;
            else
                ratio = 0d;
        }
        else if (GetCurrentSetting().DynamicTable.StepModeYAxis)
        {
            ratio = 0d;
        }
        ratio = 1d - ratio;
        position += (int)(ratio * span);
        return position;
    }

    private Point ValueToPoint(double xValue, double yValue)
    {
        // Converts an X/Y value pair to a snapped pixel point; used for the trail segments.
        return new Point(GetXPixel(xValue), GetYPixel(yValue));
    }

    private int InvertRow(int row)
    {
        // Grid row to Y index; the mapping is its own inverse, so ToGridRow is the same formula.
        // With 8 Y cells, row 0 is Y index 7 and row 7 is Y index 0; the X header row maps to -1.
        return GetColumnCount() - row - 1;
    }

    private int ToTableColumn(int column)
    {
        // Grid column to X index: column 0 is the Y header, so the X index is column - 1.
        return column - 1;
    }

    private int ToGridRow(int row)
    {
        return GetColumnCount() - row - 1;
    }

    private int ToGridColumn(int column)
    {
        return column + 1;
    }

    protected override void OnPaint(PaintEventArgs e)
    {
        // Draws the freeze-frame marker and the overlay crosses over the base grid, then, while
        // online, the live operating point. The shape checks skip drawing whenever rows and
        // columns do not match the axis counts, for example during a rebuild.
        base.OnPaint(e);
        DrawChannelSourceMarker(e.Graphics);
        DrawOverlay(e.Graphics);

        if (isOnline)
        {
            if (Rows == null)
                return;
            if (Columns == null)
                return;
            if (Rows.Count != GetColumnCount() + 1)
                return;
            if (Columns.Count != GetRowCount() + 1)
                return;

            double yValue = GetRealtimeData()[GetColumnSelection()].GetDisplayValue();
            double xValue = GetRealtimeData()[GetRowSelection()].GetDisplayValue();
            double xFraction, yFraction;
            int x = GetXPixel(xValue, out xFraction);
            int y = GetYPixel(yValue, out yFraction);

            Rectangle marker = new Rectangle(x - markerRadius, y - markerRadius, markerRadius * 2, markerRadius * 2);
            Region oldClip = e.Graphics.Clip;
            Matrix oldTransform = e.Graphics.Transform;
            Rectangle tableArea = new Rectangle(Columns[0].Width, 0, Width, Height);
            // With the Y header column fixed, drawing is clipped to the area right of it and
            // translated by its width, so that pixel positions computed without that width line
            // up. Clip and transform are restored at the end.
            if (IsFixedColumn())
            {
                e.Graphics.SetClip(tableArea, CombineMode.Replace);
                e.Graphics.TranslateTransform(tableArea.X, tableArea.Y);
            }

            // Trail segments are drawn oldest first onto a transparent bitmap. Alpha rises by 400
            // / sample count per segment, capped at 200: with 68 samples each step adds about 5.9,
            // so the newest half is drawn at 200.
            if (GetHeatmapVisible())
            {
                //Fading trail of the recent operating points
                HighResTimer timer = new HighResTimer();
                timer.Start();
                Bitmap trail = new Bitmap(ClientRectangle.Width, ClientRectangle.Height, PixelFormat.Format32bppArgb);
                Graphics trailGraphics = Graphics.FromImage(trail);
                double alpha = 0d;
                for (int i = 0; i < xHistory.Count - 1; i++)
                {
                    Point from = ValueToPoint(xHistory[i], yHistory[i]);
                    Point to = ValueToPoint(xHistory[i + 1], yHistory[i + 1]);
                    alpha += 400d / xHistory.Count;
                    if (alpha > 200d)
                        alpha = 200d;
                    Pen trailPen = new Pen(Color.FromArgb((int)alpha, 0, 0, 255), 2f);
                    trailGraphics.DrawLine(trailPen, from, to);
                    trailPen.Dispose();
                }
                // SourceCopy makes the fill replace pixels with transparency instead of blending,
                // so the trail stops at the edge of the marker circle.
                trailGraphics.CompositingMode = CompositingMode.SourceCopy;
                Brush clearBrush = new SolidBrush(Color.Transparent);
                trailGraphics.FillEllipse(clearBrush, marker);
                e.Graphics.DrawImage(trail, 0, 0);
                trailGraphics.Dispose();
                trail.Dispose();
                clearBrush.Dispose();
                timer.Sample();
                heatmapLevel = timer.ElapsedMicroseconds();
            }

            Pen linePen = new Pen(Color.FromArgb(90, 0, 0, 0), 2f);
            Pen circlePen = new Pen(Color.FromArgb(90, 0, 0, 0), 2f);
            bool linesDrawn = false;
            // The horizontal line is drawn only with more than one Y cell, and the vertical line
            // only with more than one X cell. Each leaves a gap of markerRadius around the point,
            // and the circle appears once at least one line was drawn.
            if (GetColumnCount() > 1)
            {
                int left = 0;
                if (!IsFixedColumn())
                {
                    int? firstColumn = Columns.FirstVisibleScrollableColumn;
                    if (firstColumn == 0)
                        left = Columns[0].Width;
                }
                e.Graphics.DrawLine(linePen, left, y, x - markerRadius, y);
                e.Graphics.DrawLine(linePen, x + markerRadius, y, Width, y);
                linesDrawn = true;
            }
            if (GetRowCount() > 1)
            {
                // The vertical line stops above the X header row.
                int bottom = Height - Rows[GetColumnCount()].Height - 2;
                e.Graphics.DrawLine(linePen, x, 0, x, y - markerRadius);
                e.Graphics.DrawLine(linePen, x, y + markerRadius, x, bottom);
                linesDrawn = true;
            }
            if (linesDrawn)
                e.Graphics.DrawEllipse(circlePen, marker);

            if (GetShowTrace())
            {
                Pen arrowPen = new Pen(Color.FromArgb(128, 0, 0, 0), 2f);
                arrowPen.CustomEndCap = new AdjustableArrowCap(5f, 5f);
                // Fractions above 0.5 are shifted by -1, giving the signed distance from the
                // nearer breakpoint, between -0.5 and 0.5. Scaled by 250 and clamped to ±100 px,
                // this sets where the arrow tail starts before it points into the marker:
                // xFraction 0.8 becomes -0.2, so dx is -50.
                if (xFraction > 0.5)
                    xFraction--;
                if (yFraction > 0.5)
                    yFraction--;
                int dx = (int)(xFraction * 250d);
                int dy = (int)(yFraction * 250d);
                dx = GraphicsHelpers.ClampInt(dx, -100, 100);
                dy = GraphicsHelpers.ClampInt(dy, -100, 100);
                e.Graphics.DrawLine(arrowPen, x + dx, y - dy, x, y);
                arrowPen.Dispose();
            }

            // Labels sit beside the marker and show named realtime items. The secondary label also
            // needs a further setting to be non-zero.
            if (GetShowMainLabel())
                DrawLabel(e, string.Concat(StringLookup.GetString(-765998159), GetRealtimeData()[StringLookup.GetString(-765998004)].FormatCurrentValue()), new Point(marker.X + marker.Width, marker.Y + marker.Height));
            if (GetShowSecondaryLabel() && GetSettingsHandler()[StringLookup.GetString(-766280741)].ValueIntNoScaleNativeUnit != 0)
                DrawLabel(e, string.Concat(StringLookup.GetString(-765997991), GetRealtimeData()[StringLookup.GetString(-765997996)].FormatCurrentValue()), new Point(marker.X + marker.Width, marker.Y - marker.Height - 3));

            linePen.Dispose();
            circlePen.Dispose();
            e.Graphics.Transform = oldTransform;
            e.Graphics.SetClip(oldClip, CombineMode.Replace);
        }
        // Re-armed on every paint, online or not, so the next RequestRedraw can queue another
        // redraw.
        redrawAllowed = true;

        void DrawLabel(PaintEventArgs args, string text, Point location)
        {
            // Bold white text on a translucent dark box sized to the measured text and shifted 2
            // px right.
            Font font = new Font(Font, FontStyle.Bold);
            Brush textBrush = new SolidBrush(Color.FromArgb(255, Color.White));
            Brush backBrush = new SolidBrush(Color.FromArgb(80, Color.Black));
            SizeF size = args.Graphics.MeasureString(text, font);
            Rectangle background = new Rectangle(location, size.ToSize());
            background.Inflate(1, 1);
            background.Offset(2, 0);
            args.Graphics.FillRectangle(backBrush, background);
            args.Graphics.DrawString(text, font, textBrush, location.X, location.Y);
            font.Dispose();
            textBrush.Dispose();
            backBrush.Dispose();
        }
    }

    private void DrawOverlay(Graphics g)
    {
        // Same grid-shape guard as OnPaint, so marks are skipped while rows and columns do not
        // match the axis counts.
        if (Rows == null)
            return;
        if (Columns == null)
            return;
        if (Rows.Count != GetColumnCount() + 1)
            return;
        if (Columns.Count != GetRowCount() + 1)
            return;

        // Draws a red X at each marker, using the marker's values for the current X and Y
        // channels.
        if (GetOverlay() != null && GetOverlay().MarkCount != 0)
        {
            Pen crossPen = new Pen(Color.FromArgb(90, 255, 0, 0), 2f);
            int i = 0;
            while (i < GetOverlay().MarkCount)
            {
                double xValue = GetOverlay().GetMarkValue(i, GetRowSelection());
                double yValue = GetOverlay().GetMarkValue(i, GetColumnSelection());
                int x = GetXPixel(xValue);
                int y = GetYPixel(yValue);
                g.DrawLine(crossPen, x - markerRadius, y - markerRadius, x + markerRadius, y + markerRadius);
                g.DrawLine(crossPen, x + markerRadius, y - markerRadius, x - markerRadius, y + markerRadius);
                i++;
            }
            crossPen.Dispose();
        }
    }

    private void DrawChannelSourceMarker(Graphics g)
    {
        // For a valid freeze frame, draws a blue box around the one or two cells per direction
        // that bracket the frame's X and Y values, and red lines from the box edges to the point.
        if (Rows == null)
            return;
        if (Columns == null)
            return;
        if (Rows.Count != GetColumnCount() + 1)
            return;
        if (Columns.Count != GetRowCount() + 1)
            return;

        Region oldClip = g.Clip;
        Matrix oldTransform = g.Transform;
        Rectangle tableArea = new Rectangle(Columns[0].Width, 0, Width, Height);
        if (IsFixedColumn())
        {
            g.SetClip(tableArea, CombineMode.Replace);
            g.TranslateTransform(tableArea.X, tableArea.Y);
        }

        if (channelSource != null && channelSource.FreezeFrameValid)
        {
            int radius = 1;
            double xValue = channelSource.GetValue(GetRowSelection());
            double yValue = channelSource.GetValue(GetColumnSelection());
            int x = GetXPixel(xValue, out _);
            int y = GetYPixel(yValue, out _);
            Rectangle marker = new Rectangle(x - radius, y - radius, radius * 2, radius * 2);

            Pen pen = new Pen(Color.FromArgb(90, 255, 0, 0), 2f);
            int yFirst, ySecond, xFirst, xSecond;
            double yRatio, xRatio;
            FindYCell(yValue, out yFirst, out ySecond, out yRatio);
            FindXCell(xValue, out xFirst, out xSecond, out xRatio);
            // A fraction at either end collapses the pair to the cell at that end: Y fraction 1
            // keeps only the upper row and 0 only the lower; X fraction 1 keeps only the right
            // column and 0 only the left. In the snapped modes this outlines a single cell.
            if (yRatio >= 1d)
                ySecond = yFirst;
            else if (yRatio <= 0d)
                yFirst = ySecond;
            if (xRatio >= 1d)
                xFirst = xSecond;
            else if (xRatio <= 0d)
                xSecond = xFirst;

            int cellWidth = Columns[xFirst].Width + (xSecond != xFirst ? Columns[xSecond].Width : 0);
            int cellHeight = Rows[yFirst].Height + (ySecond != yFirst ? Rows[ySecond].Height : 0);
            Rectangle cellArea = new Rectangle(GetColumnLeft(xFirst), GetRowTop(yFirst), cellWidth, cellHeight);
            g.DrawRectangle(Pens.Blue, cellArea);
            g.DrawLine(pen, cellArea.Left, y, x - radius, y);
            g.DrawLine(pen, x + radius, y, cellArea.Right, y);
            g.DrawLine(pen, x, cellArea.Bottom, x, y - radius);
            g.DrawLine(pen, x, y + radius, x, cellArea.Top);
            g.DrawLine(pen, x - radius, y, x + radius, y);
            g.DrawLine(pen, x, y - radius, x, y + radius);

            // Labels use freeze-frame values 5 and 136 when present; the second is drawn only when
            // its value is non-zero.
            if (GetShowMainLabel() && GetChannelSource().HaveValue(5))
            {
                Font font = new Font(Font, FontStyle.Bold);
                Brush brush = new SolidBrush(Color.FromArgb(255, 255, 0, 0));
                double labelValue = GetChannelSource().GetValue(5);
                g.DrawString(StringLookup.GetString(-765998159) + labelValue.ToString(), font, brush, marker.X + marker.Width, marker.Y + marker.Height);
                font.Dispose();
                brush.Dispose();
            }
            if (GetShowSecondaryLabel() && GetChannelSource().HaveValue(136) && GetChannelSource().GetValue(136) != 0d)
            {
                Font font = new Font(Font, FontStyle.Bold);
                Brush brush = new SolidBrush(Color.FromArgb(255, 255, 0, 0));
                double labelValue = GetChannelSource().GetValue(136);
                g.DrawString(StringLookup.GetString(-765997991) + labelValue.ToString(), font, brush, marker.X + marker.Width, marker.Y - marker.Height - 3);
                font.Dispose();
                brush.Dispose();
            }
            pen.Dispose();
        }

        g.Transform = oldTransform;
        g.SetClip(oldClip, CombineMode.Replace);
    }

    private bool HasXAxisHeader()
    {
        // Both headers are always present in this grid, yet BuildGrid and the menus still branch
        // on these two checks.
        return true;
    }

    private bool HasYAxisHeader()
    {
        return true;
    }

    public bool GetShowTrace() { return this.showTrace; }
    public void SetShowTrace(bool set) { this.showTrace = set; }

    public bool GetAllowRowInsert() { return this.allowRowInsert; }
    public void SetAllowRowInsert(bool set) { this.allowRowInsert = set; }

    public bool GetAllowColumnInsert() { return this.allowColumnInsert; }
    public void SetAllowColumnInsert(bool set) { this.allowColumnInsert = set; }

    private bool HasMultipleAxisValues()
    {
        // True when the active header belongs to an axis with more than one cell. A table cell or
        // the corner gives false unless its axis test matches.
        if (GetAxisAt(Selection.ActivePosition) == Axis.X && GetRowCount() > 1)
            return true;
        if (GetAxisAt(Selection.ActivePosition) == Axis.Y && GetColumnCount() > 1)
            return true;
        return false;
    }

    /// <summary>
    /// Create rows, columns, cells, editors and controllers for the current setting
    /// </summary>
    private void BuildGrid()
    {
        // Size is reset to 200 x 200 before the layout. The grid gets one column per X cell plus
        // the Y header column, and one row per Y cell plus the X header row.
        Width = 200;
        Height = 200;

        int columnOffset = 0;
        int columnCount = GetRowCount();
        int rowCount = GetColumnCount();
        if (HasYAxisHeader())
            columnOffset = 1;
        if (HasXAxisHeader())
            rowCount++;
        columnCount += columnOffset;

        ColumnsCount = columnCount;
        BorderStyle = BorderStyle.FixedSingle;
        EnableSort = false;
        Selection.EnableMultiSelection = true;
        ClipboardMode = ClipboardMode.None;
        SourceGrid.Selection.SelectionBase selectionView = Selection as SourceGrid.Selection.SelectionBase;
        selectionView.FocusBackColor = Color.FromArgb(48, Color.Blue);
        selectionView.BackColor = Color.FromArgb(48, Color.Blue);
        SpecialKeys = GridSpecialKeys.Arrows | GridSpecialKeys.Tab | GridSpecialKeys.Enter | GridSpecialKeys.Escape | GridSpecialKeys.Control | GridSpecialKeys.Shift;

        // Row and column sizes follow ShowAllSettings: 24 px rows and 60 px columns, otherwise 20
        // and 46, each scaled by ScaleManager.
        Rows.Clear();
        for (int row = 0; row < rowCount; row++)
        {
            Rows.Insert(row);
            if (main.Main.ShowAllSettings)
                Rows.SetHeight(row, ScaleManager.ScaleInt(24));
            else
                Rows.SetHeight(row, ScaleManager.ScaleInt(20));
        }
        for (int column = 0; column < columnCount; column++)
        {
            if (main.Main.ShowAllSettings)
                Columns[column].Width = ScaleManager.ScaleInt(60);
            else
                Columns[column].Width = ScaleManager.ScaleInt(46);
        }

        // Editors and controllers are created fresh on every build and shared by all cells of the
        // same kind.
        tableEditor = new NumericRangeEditorSettingsLinked(GetCurrentSetting());
        xAxisEditor = new NumericRangeEditorRTHandlerLinked(GetRealtimeData(), GetCurrentSetting().DynamicTable.XAxis.LinkedRealtimeDataItem.Index);
        xAxisEditor.EditableMode = EditableMode.None;
        yAxisEditor = new NumericRangeEditorRTHandlerLinked(GetRealtimeData(), GetCurrentSetting().DynamicTable.YAxis.LinkedRealtimeDataItem.Index);
        yAxisEditor.EditableMode = EditableMode.None;

        NumericInputController numericController = new NumericInputController();

        CellEventController headerClickController = new CellEventController();
        headerClickController.FocusOnRightClick = true;
        headerClickController.AddClickHandler(new EventHandler(this.OnAxisHeaderClick));

        CellEventController axisMenuController = new CellEventController();
        axisMenuController.FocusOnRightClick = true;
        axisMenuController.AddRightMouseUpHandler(new MouseEventHandler(this.OnAxisRightMouseUp));
        axisMenuController.AddInsertKeyDownHandler(new EventHandler(this.OnAxisInsertKey));
        axisMenuController.AddDeleteKeyDownHandler(new EventHandler(this.OnAxisDeleteKey));

        CellEventController axisDoubleClickController = new CellEventController();
        axisDoubleClickController.FocusOnRightClick = true;
        axisDoubleClickController.AddDoubleClickHandler(new EventHandler(this.OnAxisDoubleClick));

        CellEventController cellController = new CellEventController();
        cellController.AddClickHandler(new EventHandler(this.OnCancelAxisDrag));
        cellController.AddRightMouseUpHandler(new MouseEventHandler(this.OnTableCellRightMouseUp));
        cellController.AddIKeyDownHandler(new EventHandler(this.OnInterpolateBothKey));
        cellController.AddHKeyDownHandler(new EventHandler(this.OnInterpolateXKey));
        cellController.AddVKeyDownHandler(new EventHandler(this.OnInterpolateYKey));
        cellController.AddMKeyDownHandler(new EventHandler(this.OnPercentKey));
        cellController.AddSKeyDownHandler(new EventHandler(this.OnSmoothKey));
        cellController.AddAKeyDownHandler(new EventHandler((p, q) =>
        {
            SetShowTrace(!GetShowTrace());
        }));
        cellController.AddPageUpKeyDownHandler(new EventHandler(this.OnNextTable));
        // Page Down steps to the previous page only from index 1 upward, then notifies the
        // tableIndexChanged listeners.
        cellController.AddPageDownKeyDownHandler(new EventHandler((p, q) =>
        {
            if (GetSelectedTableIndex() > 0)
            {
                int index = GetSelectedTableIndex();
                SetSelectedTableIndex(index - 1);
                tableIndexChanged?.Invoke(this, EventArgs.Empty);
            }
        }));

        // Old controllers are unlinked before the new ones are made, so the replaced controllers
        // do not stay linked to the setting's table.
        UnlinkController(tableAreaController);
        UnlinkController(xAxisController);
        UnlinkController(yAxisController);
        tableAreaController = null;

        DynamicTableAreaController areaController = new DynamicTableAreaController(this);
        // The table area runs from grid row Y count - 1 (lowest Y) at the first table column to
        // row 0 at the last X column.
        areaController.SetLowHighIndexPosition(new Position(GetColumnCount() - 1, columnOffset), new Position(0, GetRowCount() + columnOffset - 1));
        areaController.Link(GetCurrentSetting().DynamicTable);
        tableAreaController = areaController;

        // Replaces the default mouse selection with the linked selection controller, which is
        // added only once across rebuilds.
        Controller.RemoveController(MouseSelection.Default);
        if (Controller.FindController(typeof(LinkedGridSelectionController)) == null)
            Controller.AddController(LinkedGridSelectionController.Default);

        for (int row = 0; row < GetColumnCount(); row++)
        {
            for (int column = 0; column < GetRowCount(); column++)
            {
                // Cells start at 0 and get their values from the area controller after the build.
                // defaultBorder keeps the border of the last view created, for use by
                // ClearHighlight.
                this[row, column + columnOffset] = new SourceGrid.Cells.Cell(0d, typeof(double));
                this[row, column + columnOffset].Editor = tableEditor;
                this[row, column + columnOffset].AddController(tableAreaController);
                SourceGrid.Cells.Views.Cell view = new SourceGrid.Cells.Views.Cell();
                view.TextAlignment = DevAge.Drawing.ContentAlignment.MiddleCenter;
                this[row, column + columnOffset].View = view;
                defaultBorder = view.Border;
                this[row, column + columnOffset].AddController(cellController);
                this[row, column + columnOffset].AddController(numericController);
            }
        }

        yAxisController = null;
        // Y headers exist only when there is more than one Y cell. Otherwise row 0 of column 0
        // gets a plain header that still opens the axis menu and reacts to clicks.
        if (HasYAxisHeader() && GetColumnCount() > 1)
        {
            yAxisController = new DynamicAxisController(this, Axis.Y, false);
            yAxisController.SetLowHighIndexPosition(new Position(GetColumnCount() - 1, 0), new Position(0, 0));
            yAxisController.Link(GetCurrentSetting().DynamicTable.YAxis);
            for (int row = 0; row < GetColumnCount(); row++)
            {
                SourceGrid.Cells.RowHeader header = new SourceGrid.Cells.RowHeader(0d);
                header.ResizeEnabled = false;
                header.View = new SourceGrid.Cells.Views.Cell();
                this[row, 0] = header;
                this[row, 0].AddController(yAxisController);
                this[row, 0].Editor = yAxisEditor;
                this[row, 0].View.TextAlignment = DevAge.Drawing.ContentAlignment.MiddleCenter;
                // Removing Unselectable lets header cells take the selection, so
                // Selection.ActivePosition can point at them for the axis handlers.
                this[row, 0].RemoveController(Unselectable.Default);
                this[row, 0].AddController(axisMenuController);
                this[row, 0].AddController(axisDoubleClickController);
                this[row, 0].AddController(headerClickController);
            }
        }
        else
        {
            SourceGrid.Cells.Header header = new SourceGrid.Cells.Header();
            this[0, 0] = header;
            this[0, 0].RemoveController(Unselectable.Default);
            this[0, 0].AddController(axisMenuController);
            this[0, 0].AddController(headerClickController);
        }

        // Bottom-left corner cell, shared by the header column and the header row.
        SourceGrid.Cells.Header corner = new SourceGrid.Cells.Header();
        this[GetColumnCount(), 0] = corner;

        xAxisController = null;
        if (HasXAxisHeader() && GetRowCount() > 1)
        {
            xAxisController = new DynamicAxisController(this, Axis.X, false);
            // X headers sit in the last grid row, starting at the first table column.
            xAxisController.SetLowHighIndexPosition(new Position(GetColumnCount(), columnOffset), new Position(GetColumnCount(), GetRowCount() + columnOffset));
            xAxisController.Link(GetCurrentSetting().DynamicTable.XAxis);
            for (int column = 0; column < GetRowCount(); column++)
            {
                SourceGrid.Cells.ColumnHeader header = new SourceGrid.Cells.ColumnHeader(0d);
                header.ResizeEnabled = false;
                header.View = new SourceGrid.Cells.Views.Cell();
                this[RowsCount - 1, column + columnOffset] = header;
                this[RowsCount - 1, column + columnOffset].AddController(xAxisController);
                this[RowsCount - 1, column + columnOffset].Editor = xAxisEditor;
                this[RowsCount - 1, column + columnOffset].View.TextAlignment = DevAge.Drawing.ContentAlignment.MiddleCenter;
                this[RowsCount - 1, column + columnOffset].RemoveController(Unselectable.Default);
                this[RowsCount - 1, column + columnOffset].AddController(axisMenuController);
                this[RowsCount - 1, column + columnOffset].AddController(axisDoubleClickController);
                this[RowsCount - 1, column + columnOffset].AddController(headerClickController);
            }
        }
        else
        {
            SourceGrid.Cells.Header header = new SourceGrid.Cells.Header();
            this[RowsCount - 1, columnOffset] = header;
            this[RowsCount - 1, columnOffset].RemoveController(Unselectable.Default);
            this[RowsCount - 1, columnOffset].AddController(axisMenuController);
            this[RowsCount - 1, columnOffset].AddController(headerClickController);
        }

        // Resetting lastSum and forcing a recolor gives the new cells their colors immediately.
        // The selection handler is removed before it is added, so repeated rebuilds do not stack
        // subscriptions. The initial selection is table cell (0, 0), the bottom-left table cell.
        lastSum = -1.23123123e+08;
        RefreshCellColors(true);
        Selection.SelectionChanged -= new RangeRegionChangedEventHandler(this.OnSelectionChanged);
        Selection.SelectionChanged += new RangeRegionChangedEventHandler(this.OnSelectionChanged);
        Selection.ResetSelection(false);
        Selection.SelectCell(GetDisplayPosition(new Position(0, 0)), true);
    }

    private void OnTableCellRightMouseUp(object sender, MouseEventArgs e)
    {
        // Axis headers are dropped from the selection first, so the menu actions work on table
        // cells only.
        DeselectAxisCells();

        ContextMenuStrip menu = new ContextMenuStrip();
        menu.Items.Add(new ToolStripMenuItem(StringLookup.GetString(-766281861), ImageResources.GetBitmap30(), new EventHandler(this.OnSetSelectionValue)));
        menu.Items.Add(new ToolStripMenuItem(StringLookup.GetString(-766281970), ImageResources.GetBitmap52(), new EventHandler(this.OnAddToSelection)));
        menu.Items.Add(new ToolStripMenuItem(StringLookup.GetString(-766281961), ImageResources.GetBitmap52(), new EventHandler(this.OnPercentSelection)));
        menu.Items.Add(new ToolStripMenuItem(StringLookup.GetString(-765996624), ImageResources.GetBitmap50(), new EventHandler(this.OnLockCells)));
        if (SelectionHasLockedCells())
            menu.Items.Add(new ToolStripMenuItem(StringLookup.GetString(-765996437), ImageResources.GetBitmap89(), new EventHandler(this.OnUnlockCells)));
        if (HasMarkedCells())
        {
            // Clears every mark (value 1) on the current page and leaves locks (-1) in place.
            menu.Items.Add(new ToolStripMenuItem(StringLookup.GetString(-765996514), ImageResources.GetBitmap6(), new EventHandler((p, q) =>
            {
                ECUSettingDynamicTable_TableData table = GetCurrentSetting().DynamicTable.TablePages[GetSelectedTableIndex()];
                for (int row = 0; row < GetColumnCount(); row++)
                {
                    for (int column = 0; column < GetRowCount(); column++)
                    {
                        if (table.ExtraDataTable1[column, row] == 1d)
                            table.ExtraDataTable1[column, row] = 0d;
                    }
                }
                CellMarksChanged?.Invoke(this, new EventArgs());
                RefreshCellColors(true);
            })));
        }

        // The linked-table item appears only for one specific setting, and is enabled only when a
        // further setting reads 1.
        if (GetCurrentSetting().Name.ToString() == StringLookup.GetString(-766053648))
        {
            ToolStripMenuItem linkedItem = new ToolStripMenuItem(StringLookup.GetString(-766280497), ImageResources.GetBitmap1(), new EventHandler(this.OnApplyLinkedTables));
            linkedItem.Enabled = GetSettingsHandler()[StringLookup.GetString(-766280479)].ValueIntNoScaleNativeUnit == 1;
            menu.Items.Add(linkedItem);
        }

        AddAxisCopyMenu(menu);

        ToolStripMenuItem interpolateXMenu = new ToolStripMenuItem(StringLookup.GetString(-766281924), ImageResources.GetBitmap68(), new EventHandler(this.OnInterpolateX));
        ToolStripMenuItem interpolateYMenu = new ToolStripMenuItem(StringLookup.GetString(-766281761), ImageResources.GetBitmap69(), new EventHandler(this.OnInterpolateY));
        ToolStripMenuItem interpolateBothMenu = new ToolStripMenuItem(StringLookup.GetString(-766281744), ImageResources.GetBitmap67(), new EventHandler(this.OnInterpolateBoth));
        ToolStripMenuItem smoothMenu = new ToolStripMenuItem(StringLookup.GetString(-766280568), ImageResources.GetBitmap80(), new EventHandler(this.OnSmooth));
        interpolateXMenu.Enabled = false;
        interpolateYMenu.Enabled = false;
        interpolateBothMenu.Enabled = false;
        smoothMenu.Enabled = false;
        // Interpolation needs a single range at least three cells long in its direction, because
        // the end cells stay fixed; 'both' needs both directions. Smoothing only needs a single
        // range and checks the size itself.
        if (Selection.GetSelectionRegion().Count == 1)
        {
            if (Selection.GetSelectionRegion()[0].ColumnsCount >= 3)
                interpolateXMenu.Enabled = true;
            if (Selection.GetSelectionRegion()[0].RowsCount >= 3)
                interpolateYMenu.Enabled = true;
            interpolateBothMenu.Enabled = interpolateXMenu.Enabled && interpolateYMenu.Enabled;
            smoothMenu.Enabled = true;
        }
        menu.Items.Add(interpolateXMenu);
        // Y interpolation items are offered only when the Y axis has more than one cell.
        if (GetColumnCount() > 1)
        {
            menu.Items.Add(interpolateYMenu);
            menu.Items.Add(interpolateBothMenu);
        }
        menu.Items.Add(smoothMenu);

        if (GetHeatmapVisible())
        {
            ToolStripMenuItem historyMenu = new ToolStripMenuItem(StringLookup.GetString(-766281827), ImageResources.GetBitmap49());
            ToolStripMenuItem historyOffItem = new ToolStripMenuItem(StringLookup.GetString(-765995513), ImageResources.GetBitmap5(), new EventHandler(this.OnHistoryDepthSelected));
            if (GetHistoryDepth() == 0)
                historyOffItem.Checked = true;
            historyMenu.DropDownItems.Add(historyOffItem);

            // Depth choices double from 1 to 32 over six items, and the item matching the current
            // depth is checked.
            int depth = 1;
            for (int i = 0; i < 6; i++)
            {
                ToolStripMenuItem depthItem = new ToolStripMenuItem(depth.ToString() + StringLookup.GetString(-765986662), ImageResources.GetBitmap5(), new EventHandler(this.OnHistoryDepthSelected));
                if (GetHistoryDepth() == depth)
                    depthItem.Checked = true;
                historyMenu.DropDownItems.Add(depthItem);
                depth *= 2;
            }
            menu.Items.Add(historyMenu);
        }

        if (GetOverlay() != null && GetOverlay().MarkCount != 0)
        {
            ToolStripMenuItem resetOverlayItem = new ToolStripMenuItem(StringLookup.GetString(-766280549), ImageResources.GetBitmap20(), new EventHandler((p, q) =>
            {
                GetOverlay().ClearAllMarks();
            }));
            menu.Items.Add(resetOverlayItem);
        }

        TableSetting dynamicTable = GetCurrentSetting().DynamicTable;
        ToolStripMenuItem modesMenu = new ToolStripMenuItem(StringLookup.GetString(-766281645), ImageResources.GetBitmap83());
        // Each axis submenu's icon shows whether the axis is in a snapped mode. The checked item
        // reflects the current mode, where linear means neither nearest nor step.
        ToolStripMenuItem xModeMenu = new ToolStripMenuItem(StringLookup.GetString(-766053561), dynamicTable.GetNearestModeXAxis() || dynamicTable.StepModeXAxis ? ImageResources.GetBitmap83() : ImageResources.GetBitmap48());
        ToolStripMenuItem yModeMenu = new ToolStripMenuItem(StringLookup.GetString(-766280529), dynamicTable.GetNearestModeYAxis() || dynamicTable.StepModeYAxis ? ImageResources.GetBitmap83() : ImageResources.GetBitmap48());
        ToolStripMenuItem tableModeMenu = new ToolStripMenuItem(StringLookup.GetString(-766280516), dynamicTable.GetNearestModeZAxis() || dynamicTable.StepModeZAxis ? ImageResources.GetBitmap83() : ImageResources.GetBitmap48());

        if (HasXAxisHeader())
        {
            ToolStripMenuItem linearItem = new ToolStripMenuItem(StringLookup.GetString(-766281614), ImageResources.GetBitmap48(), new EventHandler(this.OnXAxisLinearMode));
            linearItem.Checked = !dynamicTable.GetNearestModeXAxis() && !dynamicTable.StepModeXAxis;
            xModeMenu.DropDownItems.Add(linearItem);

            ToolStripMenuItem nearestItem = new ToolStripMenuItem(StringLookup.GetString(-766281707), ImageResources.GetBitmap83(), new EventHandler((p, q) =>
            {
                GetCurrentSetting().DynamicTable.SetNearestModeXAxis(true);
                RaiseDataChanged();
            }));
            nearestItem.Checked = dynamicTable.GetNearestModeXAxis();
            xModeMenu.DropDownItems.Add(nearestItem);

            ToolStripMenuItem stepItem = new ToolStripMenuItem(StringLookup.GetString(-766280375), ImageResources.GetBitmap83(), new EventHandler(this.OnXAxisStepMode));
            stepItem.Checked = dynamicTable.StepModeXAxis;
            xModeMenu.DropDownItems.Add(stepItem);

            modesMenu.DropDownItems.Add(xModeMenu);
        }

        if (HasYAxisHeader())
        {
            ToolStripMenuItem linearItem = new ToolStripMenuItem(StringLookup.GetString(-766281614), ImageResources.GetBitmap48(), new EventHandler((p, q) =>
            {
                GetCurrentSetting().DynamicTable.SetNearestModeYAxis(false);
                GetCurrentSetting().DynamicTable.StepModeYAxis = false;
                RaiseDataChanged();
            }));
            linearItem.Checked = !dynamicTable.GetNearestModeYAxis() && !dynamicTable.StepModeYAxis;
            yModeMenu.DropDownItems.Add(linearItem);

            ToolStripMenuItem nearestItem = new ToolStripMenuItem(StringLookup.GetString(-766281707), ImageResources.GetBitmap83(), new EventHandler(this.OnYAxisNearestMode));
            nearestItem.Checked = dynamicTable.GetNearestModeYAxis();
            yModeMenu.DropDownItems.Add(nearestItem);

            ToolStripMenuItem stepItem = new ToolStripMenuItem(StringLookup.GetString(-766280375), ImageResources.GetBitmap83(), new EventHandler(this.OnYAxisStepMode));
            stepItem.Checked = dynamicTable.StepModeYAxis;
            yModeMenu.DropDownItems.Add(stepItem);

            modesMenu.DropDownItems.Add(yModeMenu);
        }

        if (HasMultipleTables())
        {
            ToolStripMenuItem linearItem = new ToolStripMenuItem(StringLookup.GetString(-766281614), ImageResources.GetBitmap48(), new EventHandler(this.OnTableLinearMode));
            linearItem.Checked = !dynamicTable.GetNearestModeZAxis() && !dynamicTable.StepModeZAxis;
            tableModeMenu.DropDownItems.Add(linearItem);

            ToolStripMenuItem nearestItem = new ToolStripMenuItem(StringLookup.GetString(-766281707), ImageResources.GetBitmap83(), new EventHandler(this.OnTableNearestMode));
            nearestItem.Checked = dynamicTable.GetNearestModeZAxis();
            tableModeMenu.DropDownItems.Add(nearestItem);

            ToolStripMenuItem stepItem = new ToolStripMenuItem(StringLookup.GetString(-766280375), ImageResources.GetBitmap83(), new EventHandler((p, q) =>
            {
                GetCurrentSetting().DynamicTable.StepModeZAxis = true;
                RaiseDataChanged();
            }));
            stepItem.Checked = dynamicTable.StepModeZAxis;
            tableModeMenu.DropDownItems.Add(stepItem);

            modesMenu.DropDownItems.Add(tableModeMenu);
        }
        menu.Items.Add(modesMenu);

        // Import reads only this setting from a file through the handler and rebuilds on success.
        if (showImportMenu)
        {
            menu.Items.Add(new ToolStripMenuItem(StringLookup.GetString(-766281532), ImageResources.GetBitmap57(), new EventHandler((p, q) =>
            {
                List<string> settingNames = new List<string>();
                settingNames.Add(GetCurrentSetting().Name);
                if (GetSettingsHandler().ImportNamedSettingsFromFileWithDialog(settingNames))
                    CommitSettings();
            })));
        }

        menu.Items.Add(CreateInterpolationMenu());
        menu.Items.Add(new ToolStripMenuItem(StringLookup.GetString(-766280325), ImageResources.GetBitmap20(), new EventHandler(this.OnExecuteTableAction)));
        menu.Items.Add(new ToolStripMenuItem(StringLookup.GetString(-766280423), ImageResources.GetBitmap26(), new EventHandler((p, q) =>
        {
            GetCurrentSetting().DynamicTable.ees();
        })));

        menu.Show(this, new Point(e.X, e.Y));
    }

    private void AddAxisCopyMenu(ContextMenuStrip menu)
    {
        // Copy is always offered. The three paste items appear only after a copy has stored both a
        // setting name and a source text.
        ToolStripMenuItem copyMenu = new ToolStripMenuItem(StringLookup.GetString(-766280736), ImageResources.GetBitmap8());
        copyMenu.DropDownItems.Add(new ToolStripMenuItem(StringLookup.GetString(-766280713), ImageResources.GetBitmap5(), new EventHandler(this.OnCopyAxisSource)));
        if (ThemeApplier.PrefixText != string.Empty)
        {
            if (ThemeApplier.SuffixText != string.Empty)
            {
                copyMenu.DropDownItems.Add(new ToolStripMenuItem(StringLookup.GetString(-766280801) + ThemeApplier.SuffixText + StringLookup.GetString(-766035059), ImageResources.GetBitmap5(), new EventHandler((p, q) =>
                {
                    if (ThemeApplier.PrefixText == string.Empty || GetSettingsHandler()[ThemeApplier.PrefixText] == null)
                        return;
                    ApplyAxesFrom(Axis.X, GetSettingsHandler()[ThemeApplier.PrefixText]);
                })));
                copyMenu.DropDownItems.Add(new ToolStripMenuItem(StringLookup.GetString(-766280774) + ThemeApplier.SuffixText + StringLookup.GetString(-766035059), ImageResources.GetBitmap5(), new EventHandler(this.OnPasteYAxis)));
                copyMenu.DropDownItems.Add(new ToolStripMenuItem(StringLookup.GetString(-766280635) + ThemeApplier.SuffixText + StringLookup.GetString(-766035059), ImageResources.GetBitmap5(), new EventHandler((p, q) =>
                {
                    if (ThemeApplier.PrefixText == string.Empty || GetSettingsHandler()[ThemeApplier.PrefixText] == null)
                        return;
                    ApplyAxesFrom(Axis.Both, GetSettingsHandler()[ThemeApplier.PrefixText]);
                })));
            }
        }
        menu.Items.Add(copyMenu);
    }

    private void OnSelectionChanged(object sender, RangeRegionChangedEventArgs e)
    {
        // Header highlights are refreshed on every selection change. A selection touching a header
        // row or column converts to a negative table index and is not reported.
        RefreshCellColors(true);
        if (Selection.GetSelectionRegion().Count == 0)
            return;
        if (suppressSelectionEvents)
            return;

        int regionCount = Selection.GetSelectionRegion().Count;
        Range range = Selection.GetSelectionRegion()[0];
        int startColumn = ToTableColumn(range.Start.Column);
        int startRow = InvertRow(range.Start.Row);
        int endColumn = ToTableColumn(range.End.Column);
        int endRow = InvertRow(range.End.Row);
        if (0 > startColumn || 0 > startRow || 0 > endColumn || 0 > endRow)
            return;

        // Listeners get selectionValid with whether more than one range is selected, and
        // SelectionRangeChanged only when the first range differs from selectedRange.
        SetSelectionRegionValid(regionCount > 1);
        selectionValid?.Invoke(this, GetSelectionRegionValid());

        // The start row comes from the top grid row, so it is the higher Y index of the range.
        CellRange newRange = new CellRange(startColumn, startRow, endColumn, endRow);
        if (selectedRange != newRange)
        {
            selectedRange = newRange;
            SelectionRangeChanged?.Invoke(this, new SelectionEventArgs(newRange));
        }
    }

    public void SetSelectedRangeFromValue(CellRange range)
    {
        // Selects a table range from outside without reporting it back. The row ends are swapped
        // because grid rows run opposite to Y. A range equal to selectedRange is ignored.
        if (selectedRange == range)
            return;

        suppressSelectionEvents = true;
        Selection.ResetSelection(false);
        Position start = new Position(ToGridRow(range.GetEndRow()), ToGridColumn(range.GetStartColumn()));
        Position end = new Position(ToGridRow(range.GetStartRow()), ToGridColumn(range.GetEndColumn()));
        Selection.SelectRange(new Range(start, end), true);
        suppressSelectionEvents = false;
    }

    public void RefreshColors()
    {
        RefreshCellColors(true);
    }

    protected override void OnLostFocus(EventArgs e)
    {
        base.OnLostFocus(e);
    }

    private double SumTableValues(out double min, out double max)
    {
        // Min, max and sum of the current page. Min and max set the color ramp range, and the sum
        // serves as a change check in RefreshCellColors.
        min = 1e+06;
        max = -1e+06;
        double sum = 0d;
        ECUSettingDynamicTable_TableData table = GetCurrentSetting().DynamicTable.TablePages[GetSelectedTableIndex()];
        for (int row = 0; row < GetColumnCount(); row++)
        {
            for (int column = 0; column < GetRowCount(); column++)
            {
                if (table[column, row] > max)
                    max = table[column, row];
                if (min > table[column, row])
                    min = table[column, row];
                sum += table[column, row];
            }
        }
        return sum;
    }

    /// <summary>
    /// Recolor table cells and highlight the axis headers of the selection
    /// </summary>
    public void RefreshCellColors(bool force)
    {
        // Mode None disables coloring and also the header highlighting below.
        if (!colorsEnabled)
            return;

        double min, max;
        double sum = SumTableValues(out min, out max);
        // The ramp spans the current page's own min and max, so colors are relative to that page.
        colorRamp.SetRangeStart(min);
        colorRamp.SetRangeEnd(max);

        TableSetting compareTable = null;
        if (GetSettingsHandler().compareSettingsHandlerValid)
            compareTable = GetSettingsHandler().compareSettingsHandler[GetCurrentSetting().Name].DynamicTable;

        // A change in compare-handler validity forces a full recolor.
        if (lastCompareValid != GetSettingsHandler().compareSettingsHandlerValid)
        {
            lastCompareValid = GetSettingsHandler().compareSettingsHandlerValid;
            force = true;
        }

        // Unforced calls, such as the 500 ms timer, recolor only when the page sum differs from
        // the last one.
        if (!force)
        {
            if (sum == lastSum)
                return;
            lastSum = sum;
        }

        ECUSettingDynamicTable_TableData table = GetCurrentSetting().DynamicTable.TablePages[GetSelectedTableIndex()];
        for (int row = 0; row < GetColumnCount(); row++)
        {
            for (int column = 0; column < GetRowCount(); column++)
            {
                Position position = tableAreaController.IndexToPosition(new Position(row, column));
                if (this[position] != null)
                {
                    Color color;
                    // Color priority: locked cells are gray, marked cells light blue, the rest
                    // take the ramp color. A difference from the compare table overrides any of
                    // these with yellow.
                    if (table.ExtraDataTable1[column, row] == -1d)
                        color = Color.LightGray;
                    else if (table.ExtraDataTable1[column, row] == 1d)
                        color = Color.LightSkyBlue;
                    else
                        color = colorRamp.GetColorAt(table[column, row]);

                    // A cell is compared only when the compare table has that cell and the current
                    // page.
                    if (GetSettingsHandler().compareSettingsHandlerValid && compareTable.XAxis.AxisCellCount > column && compareTable.YAxis.AxisCellCount > row && compareTable.ZAxis.AxisCellCount > GetSelectedTableIndex())
                    {
                        double current = table[column, row];
                        double compare = compareTable.TablePages[GetSelectedTableIndex()][column, row];
                        if (current != compare)
                            color = Color.Yellow;
                    }
                    this[position].View.BackColor = color;
                }
            }
        }

        // Y headers whose rows fall inside the first selected range, and X headers whose columns
        // do, are shaded darker; all others return to WhiteSmoke. With no selection, every header
        // gets the normal color.
        if (RowsCount > 1 && ColumnsCount > 1)
        {
            int startRow = -1;
            int endRow = -1;
            int startColumn = -1;
            int endColumn = -1;
            Color normalColor = Color.WhiteSmoke;
            Color selectedColor = Color.FromArgb(180, 180, 180);
            if (Selection.GetSelectionRegion().Count != 0)
            {
                Range range = Selection.GetSelectionRegion()[0];
                startRow = range.Start.Row;
                endRow = range.End.Row;
                startColumn = range.Start.Column;
                endColumn = range.End.Column;
            }

            for (int row = 0; row < RowsCount - 1; row++)
            {
                if (row >= startRow && endRow >= row)
                    this[row, 0].View.BackColor = selectedColor;
                else
                    this[row, 0].View.BackColor = normalColor;
            }
            for (int column = 1; column < ColumnsCount; column++)
            {
                if (column >= startColumn && endColumn >= column)
                    this[RowsCount - 1, column].View.BackColor = selectedColor;
                else
                    this[RowsCount - 1, column].View.BackColor = normalColor;
            }
        }
        // Bypasses the redrawAllowed gate, so a recolor always reaches the next timer tick.
        MarkInvalidated();
    }

    private void DeselectAxisCells()
    {
        // Removes from the selection any cell in column 0 or in the last row, which are the axis
        // header positions.
        foreach (Position position in Selection.GetSelectionRegion().GetCellsPositions())
        {
            if (position.Column == 0)
            {
                Selection.SelectCell(position, false);
                continue;
            }
            if (position.Row == Rows.Count - 1)
                Selection.SelectCell(position, false);
        }
    }

    public void AddSelectionStartedHandler(EventHandler handler)
    {
        selectionStarted += handler;
    }

    public void RemoveSelectionStartedHandler(EventHandler handler)
    {
        selectionStarted -= handler;
    }

    public void AddSelectionValidHandler(EventHandler<bool> handler)
    {
        selectionValid += handler;
    }

    public void RemoveSelectionValidHandler(EventHandler<bool> handler)
    {
        selectionValid -= handler;
    }

    public bool GetSelectionRegionValid()
    {
        return this.selectionRegionValid;
    }

    private void SetSelectionRegionValid(bool set)
    {
        this.selectionRegionValid = set;
    }

    private void OnAxisHeaderClick(object sender, EventArgs e)
    {
        // Left click on an axis header. When the other axis has more than one cell, it records the
        // header index and axis and highlights the whole column above an X header or the row
        // beside a Y header. selectionStarted fires either way.
        if ((e as MouseEventArgs).Button != MouseButtons.Left)
            return;

        int index;
        if (GetAxisAt(Selection.ActivePosition) == Axis.X)
        {
            if (xAxisController != null)
            {
                if (!xAxisController.IsValidAxisPosition(Selection.ActivePosition))
                    return;
                index = xAxisController.PositionToIndex(Selection.ActivePosition);
            }
            else
            {
                index = 0;
            }
        }
        else if (yAxisController != null)
        {
            if (!yAxisController.IsValidAxisPosition(Selection.ActivePosition))
                return;
            index = yAxisController.PositionToIndex(Selection.ActivePosition);
        }
        else
        {
            index = 0;
        }

        if (GetAxisAt(Selection.ActivePosition) == Axis.X && GetColumnCount() > 1 || GetAxisAt(Selection.ActivePosition) == Axis.Y && GetRowCount() > 1)
        {
            lastSelectedAxisIndex = index;
            lastAxis = GetAxisAt(Selection.ActivePosition);
            pendingDrag = true;
        }
        else
        {
            pendingDrag = false;
        }

        ClearHighlight();
        if (pendingDrag)
        {
            if (GetAxisAt(Selection.ActivePosition) == Axis.X)
            {
                for (int row = 0; row < Rows.Count - 1; row++)
                    this[row, Selection.ActivePosition.Column].View.Border = highlightBorder;
            }
            else
            {
                for (int column = 1; column < Columns.Count; column++)
                    this[Selection.ActivePosition.Row, column].View.Border = highlightBorder;
            }
            highlightActive = true;
        }

        selectionStarted?.Invoke(this, EventArgs.Empty);
        MarkInvalidated();
    }

    private void OnCancelAxisDrag(object sender, EventArgs e)
    {
        // Drops a pending header selection and its highlight, and tells listeners through
        // selectionStarted.
        pendingDrag = false;
        selectionStarted?.Invoke(this, EventArgs.Empty);
        ClearHighlight();
    }

    private void ClearHighlight()
    {
        // Only when a highlight was drawn, resets the border of every cell, headers included, to
        // the default table border.
        if (highlightActive)
        {
            for (int row = 0; row < Rows.Count; row++)
            {
                for (int column = 0; column < Columns.Count; column++)
                    this[row, column].View.Border = defaultBorder;
            }
            highlightActive = false;
        }
    }

    public Axis GetOppositeAxis(Axis axis)
    {
        // X maps to Y; anything else maps to X.
        return axis == Axis.X ? Axis.Y : Axis.X;
    }

    public int GetSelectionIndex(Axis axis)
    {
        if (axis == Axis.X)
            return GetRowSelection();
        return GetColumnSelection();
    }

    public int GetOppositeIndex(Axis axis)
    {
        return GetSelectionIndex(GetOppositeAxis(axis));
    }

    public ECUSettingDynamicTable_AxisList GetAxisValues(TableSetting table, Axis axis)
    {
        if (axis == Axis.X)
            return table.XAxis;
        return table.YAxis;
    }

    public ECUSettingDynamicTable_AxisList GetAxisTable(Axis axis)
    {
        // Values of the axis opposite to the given one, from the current setting.
        return GetAxisValues(GetCurrentSetting().DynamicTable, GetOppositeAxis(axis));
    }

    public ECUSettingDynamicTable_AxisList GetComparisonAxisValues(Axis axis)
    {
        // Same as GetAxisTable but from the compare handler, which must hold a setting of this
        // name.
        ECUSettingsHandler compareHandler = GetSettingsHandler().compareSettingsHandler;
        return GetAxisValues(compareHandler[GetCurrentSetting().Name].DynamicTable, GetOppositeAxis(axis));
    }

    private void OnChannelSourceChanged(object sender, EventArgs e)
    {
        RequestRedraw();
    }

    private void OnOverlayChanged(object sender, EventArgs e)
    {
        RequestRedraw();
    }

    private void OnSettingsLoadingCompleted(object sender, EventArgs e)
    {
        // Every finished settings load rebuilds the grid.
        CommitSettings();
    }

    private void OnColorTimerTick(object sender, EventArgs e)
    {
        // Timer poll, unforced, so unchanged pages are not recolored.
        RefreshCellColors(false);
    }

    private void OnAxisRightMouseUp(object sender, MouseEventArgs e)
    {
        // Header menu. Value and range edits and insert or remove need an axis with several cells;
        // a single-cell axis offers channel selection instead. The Y header also toggles the fixed
        // column. Channel change appears only when inserts are allowed for that axis and the axis
        // has several cells.
        ContextMenuStrip menu = new ContextMenuStrip();
        if (HasMultipleAxisValues())
        {
            menu.Items.Add(new ToolStripMenuItem(StringLookup.GetString(-766282026), ImageResources.GetBitmap30(), new EventHandler(this.OnEditAxisValue)));
            menu.Items.Add(new ToolStripMenuItem(StringLookup.GetString(-766282012), ImageResources.GetBitmap22(), new EventHandler(this.OnEditAxisRange)));
        }

        if (AllowStructuralEdits())
        {
            if (HasMultipleAxisValues())
            {
                menu.Items.Add(new ToolStripMenuItem(StringLookup.GetString(-766282102), ImageResources.GetBitmap21(), new EventHandler(this.OnRemoveAxisIndex)));
                menu.Items.Add(new ToolStripMenuItem(StringLookup.GetString(-766280602), ImageResources.GetBitmap20(), new EventHandler(this.OnClearAxis)));
                menu.Items.Add(new ToolStripMenuItem(StringLookup.GetString(-766282094), ImageResources.GetBitmap1(), new EventHandler((p, q) =>
                {
                    InsertAxisIndex(false);
                })));
                menu.Items.Add(new ToolStripMenuItem(StringLookup.GetString(-766282063), ImageResources.GetBitmap1(), new EventHandler(this.OnInsertAxisIndexAfter)));
            }
            else
            {
                menu.Items.Add(new ToolStripMenuItem(StringLookup.GetString(-766280696), ImageResources.GetBitmap64(), new EventHandler(this.OnSelectAxisChannel)));
            }

            if (GetAxisAt(Selection.ActivePosition) == Axis.Y)
                menu.Items.Add(new ToolStripMenuItem(IsFixedColumn() ? StringLookup.GetString(-766280670) : StringLookup.GetString(-766280697), IsFixedColumn() ? ImageResources.GetBitmap21() : ImageResources.GetBitmap1(), new EventHandler(this.OnToggleFixedColumn)));
        }

        AddAxisCopyMenu(menu);

        bool allowInsert = AllowInsertMenu();
        if (GetAxisAt(Selection.ActivePosition) == Axis.X)
        {
            if (!GetAllowRowInsert())
                allowInsert = false;
        }
        if (GetAxisAt(Selection.ActivePosition) == Axis.Y && !GetAllowColumnInsert())
            allowInsert = false;

        if (allowInsert && HasMultipleAxisValues())
            menu.Items.Add(new ToolStripMenuItem(StringLookup.GetString(-766281889), ImageResources.GetBitmap59(), new EventHandler(this.OnChangeAxisChannel)));

        ToolStripMenuItem tablesMenu = CreateInterpolationMenu();
        menu.Items.Add(tablesMenu);
        menu.Show(this, new Point(e.X, e.Y));
    }

    private void OnAxisInsertKey(object sender, EventArgs e)
    {
        // The Insert key adds a breakpoint after the active header.
        InsertAxisIndex(true);
    }

    private void OnAxisDeleteKey(object sender, EventArgs e)
    {
        // The Delete key removes a breakpoint only when the axis has more than one value.
        if (HasMultipleAxisValues())
            OnRemoveAxisIndex(null, null);
    }

    private void OnAxisDoubleClick(object sender, EventArgs e)
    {
        OnEditAxisValue(sender, null);
    }

    private void OnInterpolateBothKey(object sender, EventArgs e)
    {
        OnInterpolateBoth(null, null);
    }

    private void OnInterpolateXKey(object sender, EventArgs e)
    {
        OnInterpolateX(null, null);
    }

    private void OnInterpolateYKey(object sender, EventArgs e)
    {
        OnInterpolateY(null, null);
    }

    private void OnPercentKey(object sender, EventArgs e)
    {
        OnPercentSelection(null, null);
    }

    private void OnSmoothKey(object sender, EventArgs e)
    {
        OnSmooth(null, null);
    }

    private void OnNextTable(object sender, EventArgs e)
    {
        // Page Up moves to the next page while one exists, then notifies the tableIndexChanged
        // listeners.
        if (GetCurrentSetting().DynamicTable.ZAxis.AxisCellCount > GetSelectedTableIndex() + 1)
        {
            int index = GetSelectedTableIndex();
            SetSelectedTableIndex(index + 1);
            tableIndexChanged?.Invoke(this, EventArgs.Empty);
        }
    }

    public sealed class PositionValue
    {
        public Position Point;
        public double Value;

        public PositionValue(Position point, double value)
        {
            Point = point;
            Value = value;
        }
    }
}
