using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using SourceGrid;
using FenleLin.ECUCom;
using FenleLin.ECUGuiCtrl.Grid;
using CaltaVex;

/// <summary>
/// Grid layout is GetColumnCount()+1 columns by GetRowCount()+1 rows: column 0 carries the Y
/// breakpoints, the bottom row carries the X breakpoints, and the corner cell at (GetRowCount(), 0)
/// is a plain header. Several drawing and position methods return early, or yield 0, when
/// Rows.Count or Columns.Count no longer match these counts.
/// </summary>
public sealed class ValueTableGrid : SourceGrid.Grid
{
    /// <summary>
    /// Sets the order of the three-color ramp built by SetViewMode, where the first color belongs
    /// to the low end of the data range; None turns cell coloring off without clearing the ramp.
    /// </summary>
    public enum DefaultKind
    {
        Gradient = 0,
        GradientInverted = 1,
        None = 2
    }

    /// <summary>
    /// Values colors table cells by their own data range; Cached swaps in a white-to-sky-blue ramp
    /// over a fixed 0 to 5 range and colors cells from cachedValues instead.
    /// </summary>
    public enum PaletteMode
    {
        Values = 0,
        Cached = 1
    }

    /// <summary>
    /// Chosen in AddGuiElements from which axis settings are present: both axes give Table, only X
    /// gives XOnly, only Y gives YOnly.
    /// </summary>
    private enum TableKind
    {
        Table = 0,
        XOnly = 1,
        YOnly = 2
    }

    /// <summary>
    /// Selects how AdjustSelection combines the entered amount with each selected value.
    /// </summary>
    internal enum AdjustMode
    {
        Offset = 0,
        Percent = 1
    }

    /// <summary>
    /// One corner of the bilinear cell returned by GetInterpolationWeights; Position holds a table
    /// (row, column) pair, not a grid position.
    /// </summary>
    public sealed class CellWeight
    {
        public Position Position;
        public double Weight;

        public CellWeight(Position position, double weight)
        {
            Position = position;
            Weight = weight;
        }
    }

    /// <summary>
    /// Links the Y axis list to the header cells in grid column 0; null when there is no Y axis or
    /// only one row.
    /// </summary>
    private LinkedListController m_cColHeadersController;
    /// <summary>
    /// Links the X axis list to the header cells in the bottom grid row; null when there is only
    /// one column.
    /// </summary>
    private LinkedListController m_cRowHeadersController;
    /// <summary>
    /// A LinkedListController for List settings or a LinkedTableController for Table settings;
    /// RefreshCellColors and ApplyEditedValue cast it according to the setting type.
    /// </summary>
    private SourceGrid.Cells.Controllers.ControllerBase m_cCellController;
    /// <summary>
    /// Editor shared by every data cell; AddGuiElements replaces it with a plain whole-number
    /// editor when a list uses the resistance converter.
    /// </summary>
    private NumericRangeEditor m_numericRangeEditor;
    /// <summary>
    /// Read-only editor for the X header cells, bound to the X realtime channel; the Col editor
    /// below does the same for the Y headers.
    /// </summary>
    private NumericRangeEditor m_numericRangeEditorRow;
    private NumericRangeEditor m_numericRangeEditorCol;
    /// <summary>
    /// Freeze-frame source whose values DrawMarkerLine3D marks in red.
    /// </summary>
    private ECUFreezeFrameDataHandler m_cursorOverlay;
    private ECUSetting m_cControllerSettingbase;
    private ECUSetting m_cControllerSettingX;
    private ECUSetting m_cControllerSettingY;
    private ECUSetting m_cControllerIndexX;
    private ECUSetting m_cControllerIndexY;
    private ECUSetting m_cControllerLoadX;
    private ECUSetting m_cControllerLoadY;
    private ECUSetting m_cControllerInterpolation;
    /// <summary>
    /// Indexed [column, row]; read only in Cached palette mode, when allowTableOptions is set and
    /// its dimensions match the current counts.
    /// </summary>
    public double[,] cachedValues;
    public bool allowTableOptions;
    private PaletteMode m_ePaletteMode;
    private ECUSettingsHandler m_cECUSettingsHandler;
    public bool isModified;
    private bool m_bColorsEnabled;
    private DefaultKind m_eViewMode;
    /// <summary>
    /// Fallback channel indexes used by GetXIndex/GetYIndex when no index setting is attached.
    /// </summary>
    private int m_iIndexX;
    private int m_iIndexY;
    /// <summary>
    /// Set through SetSettingsSubscribed; it makes the header controllers editable, keeps the
    /// header click handlers off and suppresses the axis SendLoadedEvent calls in RefreshTable.
    /// </summary>
    private bool m_bInSettingsEditor;
    private bool m_bHasHistory;
    private ECURealtimeDataHandler m_cRealtimeData;
    /// <summary>
    /// Copied from the settings handler on every realtime sample; OnPaint draws the live crosshair
    /// only while it is true.
    /// </summary>
    private bool m_bOnline;
    private bool m_bResistanceConverter;
    /// <summary>
    /// Set by MarkDirty and consumed by the redraw timer, which invalidates at most once per tick.
    /// </summary>
    private bool _dirty;
    private event EventHandler Changed;
    /// <summary>
    /// Microseconds spent drawing the history trail in the last paint that drew one.
    /// </summary>
    public double captureMetric;
    private TableKind m_eTableKind;
    private event EventHandler SelectedChangedEvent;
    /// <summary>
    /// Breakpoint index picked by the last header click; meaningful only while
    /// hasSelectionHighlight is true.
    /// </summary>
    public int selectedIndex;
    public bool hasSelectionHighlight;
    /// <summary>
    /// Border of the most recently built data cell view, restored to every cell by
    /// DeMark3DChartOffset.
    /// </summary>
    private DevAge.Drawing.IBorder m_oGridViewBorder;
    private bool m_bMarkGridOffset;
    private ColorRamp m_colorRamp = new ColorRamp();
    /// <summary>
    /// Recolors on a 500 ms tick once RefreshTable enables it; the constructor only wires the
    /// handler.
    /// </summary>
    private Timer m_reGridTimer = new Timer();
    /// <summary>
    /// History scale read by GetHistoryScale; the sample buffers keep at most scale × 17 entries,
    /// so the default 4 keeps 68 and 0 keeps none.
    /// </summary>
    private int _skipDataTransferCounter = 4;
    /// <summary>
    /// Parallel buffers of recent X and Y channel values, oldest first; they are appended and
    /// trimmed together so their indexes stay paired.
    /// </summary>
    private List<double> m_positionsViewX = new List<double>();
    private List<double> m_positionsViewY = new List<double>();
    private Timer m_redrawTimer = new Timer();
    /// <summary>
    /// Cleared by RequestRedraw and set again at the end of OnPaint, so repeated requests between
    /// two paints collapse into one.
    /// </summary>
    private bool _redrawAllowed = true;
    /// <summary>
    /// Radius in pixels of the marker circle; the crosshair lines stop this far short of the marker
    /// center.
    /// </summary>
    private int m_iMarkRadius = 5;
    /// <summary>
    /// Sentinel sum that the first unforced RefreshCellColors call is compared against;
    /// AddGuiElements resets it before each rebuild.
    /// </summary>
    private double m_cachedDataSum = -1.23123123e+08;
    public Axis highlightAxis = Axis.X;
    private DevAge.Drawing.RectangleBorder m_oOffsetModifierBorder = DevAge.Drawing.RectangleBorder.CreateRaisedBorder(1, Color.Gray, Color.Gray);

    /// <summary>
    /// Both timers get their handlers here, but only the redraw timer starts; it polls _dirty about
    /// 30 times a second. SetViewMode fills the ramp so the first RefreshCellColors call already
    /// has colors.
    /// </summary>
    public ValueTableGrid()
    {
        m_reGridTimer.Tick += m_reGridTimer_Tick;
        m_reGridTimer.Interval = 500;
        m_redrawTimer.Interval = 33;
        m_redrawTimer.Tick += (e, p) => {
            if (!_dirty) return;
            _dirty = false;
            this.Invalidate();
        };
        m_redrawTimer.Enabled = true;
        SetViewMode(DefaultKind.Gradient);
    }

    public ECUFreezeFrameDataHandler GetCursorOverlay()
    {
        return m_cursorOverlay;
    }
    /// <summary>
    /// A null overlay leaves the current one and its subscription untouched; otherwise every update
    /// of the overlay asks for a redraw through OnCursorValueChanged.
    /// </summary>
    public void SetCursorOverlay(ECUFreezeFrameDataHandler overlay)
    {
        if (overlay == null)
            return;
        m_cursorOverlay = overlay;
        EventHandler callback = new EventHandler(OnCursorValueChanged);
        GetCursorOverlay().UpdateEvent += callback;
    }

    public PaletteMode GetPaletteMode()
    {
        return m_ePaletteMode;
    }
    /// <summary>
    /// Cached mode rewrites the ramp directly. Returning to Values rebuilds the ramp through
    /// SetViewMode from the stored view mode, which also switches colors off when that mode is
    /// None. The mode is stored before the forced recolor so RefreshCellColors sees the new one.
    /// </summary>
    public void SetPaletteMode(PaletteMode mode)
    {
        if (mode == PaletteMode.Cached)
        {
            m_colorRamp.GetColors().Clear();
            m_colorRamp.GetColors().Add(Color.White);
            m_colorRamp.GetColors().Add(Color.SkyBlue);
        }
        else
        {
            SetViewMode(m_eViewMode);
        }
        m_ePaletteMode = mode;
        RefreshCellColors(true);
    }

    /// <summary>
    /// Every completed settings load rebuilds the grid through RefreshTable; the handler must not
    /// be null because it is subscribed to at once.
    /// </summary>
    public void SetSettingsHandler(ECUSettingsHandler _h)
    {
        m_cECUSettingsHandler = _h;
        EventHandler callback = new EventHandler(this.m_settingsHandler_LoadingCompleted);
        m_cECUSettingsHandler.LoadingCompleted += callback;
    }

    public ECUSettingsHandler GetSettingsHandler()
    {
        return m_cECUSettingsHandler;
    }

    public DefaultKind GetViewMode()
    {
        return m_eViewMode;
    }
    /// <summary>
    /// None only clears m_bColorsEnabled and leaves the ramp as it was, so RefreshCellColors
    /// returns without touching the cell colors.
    /// </summary>
    public void SetViewMode(DefaultKind mode)
    {
        m_eViewMode = mode;
        if (mode == DefaultKind.None)
        {
            m_bColorsEnabled = false;
            return;
        }
        m_bColorsEnabled = true;
        m_colorRamp.GetColors().Clear();
        if (mode == DefaultKind.Gradient)
        {
            m_colorRamp.GetColors().Add(Color.LightGreen);
            m_colorRamp.GetColors().Add(Color.LightYellow);
            m_colorRamp.GetColors().Add(Color.Pink);
            return;
        }
        if (mode == DefaultKind.GradientInverted)
        {
            m_colorRamp.GetColors().Add(Color.Pink);
            m_colorRamp.GetColors().Add(Color.LightYellow);
            m_colorRamp.GetColors().Add(Color.LightGreen);
        }
    }

    public ECUSetting GetTableSetting()
    {
        return m_cControllerSettingbase;
    }
    /// <summary>
    /// This setter and the ones below ignore null, so an attached setting cannot be detached by
    /// passing null, and each accepted setting is flagged as used.
    /// </summary>
    public void SetTableSetting(ECUSetting _settingsBase)
    {
        if (_settingsBase != null)
        {
            m_cControllerSettingbase = _settingsBase;
            _settingsBase.SettingUsed = true;
        }
    }
    public ECUSetting GetXAxisSetting()
    {
        return m_cControllerSettingX;
    }
    public void SetXAxisSetting(ECUSetting _settingsX)
    {
        if (_settingsX != null)
        {
            m_cControllerSettingX = _settingsX;
            _settingsX.SettingUsed = true;
        }
    }
    public ECUSetting GetYAxisSetting()
    {
        return m_cControllerSettingY;
    }
    public void SetYAxisSetting(ECUSetting _settingsY)
    {
        if (_settingsY != null)
        {
            m_cControllerSettingY = _settingsY;
            _settingsY.SettingUsed = true;
        }
    }
    public ECUSetting GetXIndexSetting()
    {
        return m_cControllerIndexX;
    }
    public void SetXIndexSetting(ECUSetting _settingsIndexX)
    {
        if (_settingsIndexX != null)
        {
            m_cControllerIndexX = _settingsIndexX;
            _settingsIndexX.SettingUsed = true;
        }
    }
    public ECUSetting GetYIndexSetting()
    {
        return m_cControllerIndexY;
    }
    public void SetYIndexSetting(ECUSetting _settingsIndexY)
    {
        if (_settingsIndexY != null)
        {
            m_cControllerIndexY = _settingsIndexY;
            _settingsIndexY.SettingUsed = true;
        }
    }
    public ECUSetting GetColumnCountSetting()
    {
        return m_cControllerLoadX;
    }
    public void SetColumnCountSetting(ECUSetting _settingsLoadX)
    {
        if (_settingsLoadX != null)
        {
            m_cControllerLoadX = _settingsLoadX;
            _settingsLoadX.SettingUsed = true;
        }
    }
    public ECUSetting GetRowCountSetting()
    {
        return m_cControllerLoadY;
    }
    public void SetRowCountSetting(ECUSetting _settingsLoadY)
    {
        if (_settingsLoadY != null)
        {
            m_cControllerLoadY = _settingsLoadY;
            _settingsLoadY.SettingUsed = true;
        }
    }
    public ECUSetting GetInterpolationSetting()
    {
        return m_cControllerInterpolation;
    }
    public void SetInterpolationSetting(ECUSetting _settingsInterpolation)
    {
        if (_settingsInterpolation != null)
        {
            m_cControllerInterpolation = _settingsInterpolation;
            _settingsInterpolation.SettingUsed = true;
        }
    }

    /// <summary>
    /// An attached index setting takes precedence over m_iIndexX for both reading and writing; the
    /// same holds for the Y pair below.
    /// </summary>
    public int GetXIndex()
    {
        if (GetXIndexSetting() != null)
            return GetXIndexSetting().ValueIntNoScaleNativeUnit;
        return m_iIndexX;
    }
    public void SetXIndex(int _i)
    {
        if (GetXIndexSetting() != null)
        {
            GetXIndexSetting().ValueIntNoScaleNativeUnit = _i;
            return;
        }
        m_iIndexX = _i;
    }
    public int GetYIndex()
    {
        if (GetYIndexSetting() != null)
            return GetYIndexSetting().ValueIntNoScaleNativeUnit;
        return m_iIndexY;
    }
    public void SetYIndex(int _i)
    {
        if (GetYIndexSetting() != null)
        {
            GetYIndexSetting().ValueIntNoScaleNativeUnit = _i;
            return;
        }
        m_iIndexY = _i;
    }
    /// <summary>
    /// Capacity of the X axis list, which InserValueInBetween uses as the upper limit on active
    /// columns; 1 when there is no X axis.
    /// </summary>
    public int GetXAxisCount()
    {
        if (GetXAxisSetting() == null)
            return 1;
        return GetXAxisSetting().GetList().Size;
    }
    public int GetYAxisCount()
    {
        if (GetYAxisSetting() == null)
            return 1;
        return GetYAxisSetting().GetList().Size;
    }
    /// <summary>
    /// Active column count; without a column count setting every entry of the X axis list is
    /// active.
    /// </summary>
    public int GetColumnCount()
    {
        if (GetColumnCountSetting() == null)
            return GetXAxisCount();
        return GetColumnCountSetting().ValueIntNoScaleNativeUnit;
    }
    /// <summary>
    /// Writes straight to the count setting, so callers must only use it while
    /// GetColumnCountSetting() is attached; SetRowCount has the same rule.
    /// </summary>
    public void SetColumnCount(int iVal)
    {
        ECUSetting cSetting = GetColumnCountSetting();
        cSetting.ValueIntNoScaleNativeUnit = iVal;
    }
    public int GetRowCount()
    {
        if (GetRowCountSetting() == null)
            return GetYAxisCount();
        return GetRowCountSetting().ValueIntNoScaleNativeUnit;
    }
    public void SetRowCount(int iVal)
    {
        ECUSetting cSetting = GetRowCountSetting();
        cSetting.ValueIntNoScaleNativeUnit = iVal;
    }

    /// <summary>
    /// True only when the columns have a count setting and the rows either have one or do not
    /// exist; the insert and delete header menu items depend on it.
    /// </summary>
    public bool CanShowEditMenu()
    {
        if (GetColumnCountSetting() == null)
            return false;
        if (GetRowCountSetting() != null)
            return true;
        return GetYAxisSetting() == null;
    }

    /// <summary>
    /// Only the raw value 161 reads as on; any other value, and a missing setting, read as off.
    /// When on, the marker positions snap to the nearest breakpoint and OnPaint draws an indicator
    /// icon.
    /// </summary>
    public bool IsInterpolating()
    {
        if (GetInterpolationSetting() == null)
            return false;
        if (GetInterpolationSetting().ValueIntNoScaleNativeUnit == 161)
            return true;
        return false;
    }
    /// <summary>
    /// Writes 161 for on and 0 for off, so IsInterpolating reads back what was set; without a
    /// setting nothing changes.
    /// </summary>
    public void SetInterpolating(bool bInterpolating)
    {
        if (GetInterpolationSetting() == null)
            return;
        GetInterpolationSetting().ValueIntNoScaleNativeUnit = bInterpolating ? 161 : 0;
    }

    public bool IsSettingsSubscribed()
    {
        return m_bInSettingsEditor;
    }
    /// <summary>
    /// Only a true argument subscribes; passing false clears the flag but leaves earlier
    /// subscriptions attached. Any change to an index, axis or count setting then triggers
    /// RefreshTable. Call it before RefreshTable, because AddGuiElements reads the flag when it
    /// builds the header controllers.
    /// </summary>
    public void SetSettingsSubscribed(bool bInSettingsEditor)
    {
        m_bInSettingsEditor = bInSettingsEditor;

        if (bInSettingsEditor)
        {
            EventHandler callback = new EventHandler(this.m_settingsX_SettingChanged);
            if (GetXIndexSetting() != null)
                GetXIndexSetting().SettingChanged += callback;
            if (GetYIndexSetting() != null)
                GetYIndexSetting().SettingChanged += callback;
            if (GetXAxisSetting() != null)
                GetXAxisSetting().SettingChanged += callback;
            if (GetYAxisSetting() != null)
                GetYAxisSetting().SettingChanged += callback;
            if (GetColumnCountSetting() != null)
                GetColumnCountSetting().SettingChanged += callback;
            if (GetRowCountSetting() != null)
                GetRowCountSetting().SettingChanged += callback;
        }
    }

    /// <summary>
    /// Same condition as CanShowEditMenu; gates the header menu item that moves an axis to another
    /// channel.
    /// </summary>
    public bool HasSplittableAxis()
    {
        if (GetColumnCountSetting() == null)
            return false;
        if (GetRowCountSetting() != null)
            return true;
        return GetYAxisSetting() == null;
    }

    public bool HasHistory()
    {
        return m_bHasHistory;
    }
    public void SetHasHistory(bool bHasHistory)
    {
        m_bHasHistory = bHasHistory;
    }

    public int GetHistoryScale()
    {
        return _skipDataTransferCounter;
    }
    /// <summary>
    /// Takes effect on the next realtime sample, when the buffers are trimmed to the new cap.
    /// </summary>
    public void SetHistoryScale(int iScale)
    {
        _skipDataTransferCounter = iScale;
    }

    public ECURealtimeDataHandler GetRealtimeData()
    {
        return m_cRealtimeData;
    }
    /// <summary>
    /// sampleHandler reads the X channel on every event and the Y channel only when a Y axis
    /// exists, storing 0 for a missing channel item. Connect and disconnect events reuse it so the
    /// online flag and a fresh sample follow each change. The handler must not be null because it
    /// is subscribed to at once.
    /// </summary>
    public void SetRealtimeData(ECURealtimeDataHandler handler)
    {
        m_cRealtimeData = handler;
        EventHandler sampleHandler = (sender, args) =>
        {
            // m_bOnline is refreshed only here, so OnPaint shows the live crosshair only after at
            // least one event has arrived.
            m_bOnline = GetSettingsHandler().IsOnline;
            double valueX = 0;
            double valueY = 0;
            if (GetRealtimeData()[GetXIndex()] != null)
                valueX = GetRealtimeData()[GetXIndex()].GetScaledRawValue();
            if (GetYAxisSetting() != null && GetRealtimeData()[GetYIndex()] != null)
                valueY = GetRealtimeData()[GetYIndex()].GetScaledRawValue();
            m_positionsViewX.Add(valueX);
            m_positionsViewY.Add(valueY);
            // Example: with scale 4 the cap is 68, so the 69th sample drops the oldest pair; with
            // scale 0 every sample is removed immediately and no trail is drawn.
            while (m_positionsViewX.Count > GetHistoryScale() * 17)
            {
                m_positionsViewX.RemoveAt(0);
                m_positionsViewY.RemoveAt(0);
            }
            // A hidden grid skips the request; RefreshTable hides the grid while it rebuilds.
            if (this.Visible)
                RequestRedraw();
        };
        EventHandler connected = (sender, args) => sampleHandler(this, EventArgs.Empty);
        EventHandler disconnected = (sender, args) => sampleHandler(this, EventArgs.Empty);
        GetRealtimeData().ItemAvailabilityUpdateEvent += sampleHandler;
        GetRealtimeData().UpdateEvent += sampleHandler;
        GetRealtimeData().ConnectedEvent += connected;
        GetRealtimeData().DisconnectedEvent += disconnected;
    }

    public bool UsesResistanceConverter()
    {
        return m_bResistanceConverter;
    }
    public void SetResistanceConverter(bool bResistanceConverter)
    {
        m_bResistanceConverter = bResistanceConverter;
    }

    /// <summary>
    /// Only the first request after a paint marks the grid dirty; later ones return until OnPaint
    /// sets _redrawAllowed again, so bursts of realtime events do not pile up repaints.
    /// </summary>
    public void RequestRedraw()
    {
        if (!_redrawAllowed)
            return;
        _redrawAllowed = false;
        MarkDirty();
    }

    private void MarkDirty()
    {
        _dirty = true;
    }

    /// <summary>
    /// Order matters: counts are clamped before AddGuiElements sizes the grid from them, and
    /// channel indexes are checked before the axes and header editors are linked to realtime items.
    /// The grid stays hidden while cells are replaced, and the 500 ms recolor timer starts only
    /// once cells exist.
    /// </summary>
    public void RefreshTable()
    {
        this.Visible = false;
        if (GetColumnCountSetting() != null)
            AppUtilities.ClampToRange(GetColumnCountSetting());
        if (GetRowCountSetting() != null)
            AppUtilities.ClampToRange(GetRowCountSetting());
        // A channel index with no realtime item falls back to index 61, and a status message names
        // the affected axis.
        if (GetRealtimeData()[GetXIndex()] == null)
        {
            SetXIndex(61);
            main.Main.UpdateConnectionStatusMessage.ShowStatusMessage(StringLookup.GetString(-766035059) + GetXAxisSetting().Name + StringLookup.GetString(-766282841));
        }
        if (GetRealtimeData()[GetYIndex()] == null)
        {
            SetYIndex(61);
            main.Main.UpdateConnectionStatusMessage.ShowStatusMessage(StringLookup.GetString(-766035059) + GetYAxisSetting().Name + StringLookup.GetString(-766282663));
        }
        // Each axis takes its scale and range from its realtime channel before AddGuiElements
        // builds header editors on that channel.
        if (GetXAxisSetting() != null)
            GetXAxisSetting().LinkScaleAndRangeToRTDataItem(GetRealtimeData()[GetXIndex()], false);
        if (GetYAxisSetting() != null)
            GetYAxisSetting().LinkScaleAndRangeToRTDataItem(GetRealtimeData()[GetYIndex()], false);
        AddGuiElements();
        if (!IsSettingsSubscribed())
        {
            if (GetXAxisSetting() != null)
                GetXAxisSetting().SendLoadedEvent();
            if (GetYAxisSetting() != null)
                GetYAxisSetting().SendLoadedEvent();
        }
        // The table setting must be attached; its loaded event is sent on every refresh.
        GetTableSetting().SendLoadedEvent();
        m_reGridTimer.Enabled = true;
        this.Visible = true;
        // Listeners registered through AddChangedHandler hear of every rebuild.
        RaiseChanged();
    }

    public void AddChangedHandler(EventHandler handler)
    {
        Changed += handler;
    }
    public void RemoveChangedHandler(EventHandler handler)
    {
        Changed -= handler;
    }
    public void RaiseChanged()
    {
        Changed?.Invoke(this, EventArgs.Empty);
    }

    #region controllers
    /// <summary>
    /// The type checks are exact, so a subclass of either controller is not unlinked. Unlinking
    /// detaches an old controller from its setting before AddGuiElements builds the replacement.
    /// </summary>
    private void RemoveController(SourceGrid.Cells.Controllers.ControllerBase ctrl)
    {
        if (ctrl != null)
        {
            if (ctrl.GetType() == typeof(LinkedListController))
            {
                ((LinkedListController)ctrl).UnLink();
            }
            else if (ctrl.GetType() == typeof(LinkedTableController))
            {
                ((LinkedTableController)ctrl).UnLink();
            }
        }
    }

    /// <summary>
    /// Valid only after AddGuiElements has created the editor.
    /// </summary>
    public bool IsCellEditing()
    {
        return m_numericRangeEditor.IsEditing;
    }
    #endregion

    #region FunctionsToManuallyEditTables
    /// <summary>
    /// axisXValues and axisYValues are the breakpoints as they stood before an axis edit, while the
    /// settings already hold the new breakpoints and counts. Each new value is InterpolateBilinear
    /// evaluated on the old grid at the new breakpoint coordinates, so table values follow their
    /// axis positions rather than their indexes.
    /// </summary>
    private void SetDataArrays(List<double> axisXValues, List<double> axisYValues)
    {
        // A missing axis becomes two zero breakpoints, so the one-dimensional kinds still hand
        // InterpolateBilinear a grid two lines wide.
        if (axisXValues == null)
        {
            axisXValues = new List<double>();
            axisXValues.Add(0);
            axisXValues.Add(0);
        }
        if (axisYValues == null)
        {
            axisYValues = new List<double>();
            axisYValues.Add(0);
            axisYValues.Add(0);
        }

        // newMainValues uses the new counts and tempData the old ones; they differ by one after an
        // insert or a delete.
        double[,] newMainValues = new double[GetColumnCount(), GetRowCount()];
        double[,] tempData = new double[axisXValues.Count, axisYValues.Count];
        if (m_eTableKind == TableKind.Table)
        {
            for (int x = 0; x < axisXValues.Count; x++)
            {
                for (int y = 0; y < axisYValues.Count; y++)
                {
                    tempData[x, y] = GetTableSetting().GetTable()[x, y];
                }
            }

            for (int x = 0; x < GetColumnCount(); x++)
            {
                for (int y = 0; y < GetRowCount(); y++)
                {
                    newMainValues[x, y] = GraphicsHelpers.InterpolateBilinear(GetXAxisSetting().GetList()[x], GetYAxisSetting().GetList()[y], axisXValues.ToArray(), axisYValues.ToArray(), tempData);
                }
            }
            // The new values are written with change notification off and one SendChangedEvent at
            // the end, instead of one notification per cell.
            GetTableSetting().GetTable().NotifyOnChange = false;
            for (int x = 0; x < GetColumnCount(); x++)
            {
                for (int y = 0; y < GetRowCount(); y++)
                {
                    GetTableSetting().GetTable()[x, y] = newMainValues[x, y];
                }
            }
            GetTableSetting().GetTable().NotifyOnChange = true;
            GetTableSetting().SendChangedEvent();
            return;
        }
        // The X-only list is copied into both Y lines of tempData, whose Y breakpoints are both 0,
        // so sampling at Y = 0 yields an interpolation along X alone.
        if (m_eTableKind == TableKind.XOnly)
        {
            for (int x = 0; x < axisXValues.Count; x++)
            {
                tempData[x, 0] = GetTableSetting().GetList()[x];
                tempData[x, 1] = GetTableSetting().GetList()[x];
            }

            for (int x = 0; x < GetColumnCount(); x++)
            {
                newMainValues[x, 0] = GraphicsHelpers.InterpolateBilinear(GetXAxisSetting().GetList()[x], 0, axisXValues.ToArray(), axisYValues.ToArray(), tempData);
            }

            // List writes are not wrapped in NotifyOnChange and send no changed event here;
            // callers follow with RefreshTable.
            for (int x = 0; x < GetColumnCount(); x++)
            {
                GetTableSetting().GetList()[x] = newMainValues[x, 0];
            }
            return;
        }
        // Mirror of the X-only case, with the list duplicated across both X lines and sampled at X
        // = 0.
        if (m_eTableKind == TableKind.YOnly)
        {
            for (int y = 0; y < axisYValues.Count; y++)
            {
                tempData[0, y] = GetTableSetting().GetList()[y];
                tempData[1, y] = GetTableSetting().GetList()[y];
            }

            for (int y = 0; y < GetRowCount(); y++)
            {
                newMainValues[0, y] = GraphicsHelpers.InterpolateBilinear(0, GetYAxisSetting().GetList()[y], axisXValues.ToArray(), axisYValues.ToArray(), tempData);
            }

            for (int y = 0; y < GetRowCount(); y++)
            {
                GetTableSetting().GetList()[y] = newMainValues[0, y];
            }
        }
    }

    /// <summary>
    /// Column 0 holds the Y headers and the corner cell; every other position, data cells included,
    /// counts as X.
    /// </summary>
    private Axis GetAxisAt(Position position)
    {
        if (position.Column == 0)
            return Axis.Y;
        return Axis.X;
    }

    /// <summary>
    /// Holding Ctrl skips the confirmation. The old breakpoints are captured before the axis list
    /// is shortened so SetDataArrays can resample from them.
    /// </summary>
    private void Del_Line(object sender, EventArgs e)
    {
        if ((Control.ModifierKeys & Keys.Control) != Keys.Control)
        {
            if (MessageBoxHelper.ShowMessage(StringLookup.GetString(-766282629), string.Empty, MessageBoxButtons.OKCancel, MessageBoxIcon.Question, string.Empty, string.Empty, string.Empty, null, null, null) == DialogResult.Cancel)
            {
                return;
            }
        }
        List<double> indexValues;
        int x;
        List<double> valuesTobeShownX = GetXAxisSetting().GetList().createNewList(GetColumnCount());
        List<double> valuesTobeShownY = null;
        if (GetYAxisSetting() != null)
            valuesTobeShownY = GetYAxisSetting().GetList().createNewList(GetRowCount());

        // X headers sit in the bottom row under m_cRowHeadersController, Y headers in column 0
        // under m_cColHeadersController. An axis with a single active breakpoint cannot lose it.
        if (GetAxisAt(Selection.ActivePosition) == Axis.X)
        {
            if (1 >= GetColumnCount())
                return;
            x = m_cRowHeadersController.PositionToIndex(Selection.ActivePosition);
            indexValues = GetXAxisSetting().GetList().createNewList(GetColumnCount());
            // RemoveAt shifts the later breakpoints down one index, and the count setting shrinks
            // to match before the list is written back.
            indexValues.RemoveAt(x);
            SetColumnCount(GetColumnCount() - 1);
            GetXAxisSetting().GetList().setFromList(indexValues);
        }
        else
        {
            if (1 >= GetRowCount())
                return;
            x = m_cColHeadersController.PositionToIndex(Selection.ActivePosition);
            indexValues = GetYAxisSetting().GetList().createNewList(GetRowCount());
            indexValues.RemoveAt(x);
            SetRowCount(GetRowCount() - 1);
            GetYAxisSetting().GetList().setFromList(indexValues);
        }
        SetDataArrays(valuesTobeShownX, valuesTobeShownY);
        RefreshTable();
    }

    private void InsertLine(object sender, EventArgs e)
    {
        InserValueInBetween(true);
    }
    /// <summary>
    /// bDirectionSwitch true inserts after the selected breakpoint, false before it. The old
    /// breakpoints are passed to SetDataArrays so the table is resampled onto the longer axis.
    /// </summary>
    private void InserValueInBetween(bool bDirectionSwitch)
    {
        List<double> indexAxis;
        int pos;
        double newValue = 0;
        List<double> valueAxisX = GetXAxisSetting().GetList().createNewList(GetColumnCount());
        List<double> valueAxisY = null;
        if (GetYAxisSetting() != null)
            valueAxisY = GetYAxisSetting().GetList().createNewList(GetRowCount());

        if (GetAxisAt(Selection.ActivePosition) == Axis.X)
        {
            // The active count cannot exceed the axis list capacity given by GetXAxisCount; the Y
            // branch uses GetYAxisCount.
            if (GetColumnCount() >= GetXAxisCount())
            {
                string message = StringLookup.GetString(-766282724);
                int line = GetXAxisCount();
                MessageBoxHelper.ShowMessage(message + line.ToString() + StringLookup.GetString(-766025016), string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Asterisk, string.Empty, string.Empty, string.Empty, null, null, null);
                return;
            }
            // With a single active breakpoint there is no header controller, so the position is
            // taken as 0.
            if (GetColumnCount() > 1)
                pos = m_cRowHeadersController.PositionToIndex(Selection.ActivePosition);
            else
                pos = 0;
            indexAxis = GetXAxisSetting().GetList().createNewList(GetColumnCount());
        }
        else
        {
            if (GetRowCount() >= GetYAxisCount())
            {
                string message = StringLookup.GetString(-766282533);
                int line = GetYAxisCount();
                MessageBoxHelper.ShowMessage(message + line.ToString() + StringLookup.GetString(-766025016), string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Asterisk, string.Empty, string.Empty, string.Empty, null, null, null);
                return;
            }
            if (GetRowCount() > 1)
                pos = m_cColHeadersController.PositionToIndex(Selection.ActivePosition);
            else
                pos = 0;
            indexAxis = GetYAxisSetting().GetList().createNewList(GetRowCount());
        }

        if (bDirectionSwitch == true) pos += 1;

        // Example with axis [0, 10, 20]: after breakpoint 1 gives pos 2 and the midpoint 15; after
        // breakpoint 2 gives pos 3, past the end, so 20 + (20 − 10) = 30; before breakpoint 0
        // gives pos 0 and a copy of 0.
        if (pos == 0)
        {
            newValue = indexAxis[pos];
        }
        else if (pos >= indexAxis.Count)
        {
            newValue = indexAxis[indexAxis.Count - 1];
            // The last step is added only when at least three breakpoints exist; with fewer, the
            // last value is duplicated.
            if (indexAxis.Count >= 3)
            {
                double lastStep = (indexAxis[indexAxis.Count - 1] - indexAxis[indexAxis.Count - 2]);
                newValue += lastStep;
            }
        }
        else
        {
            newValue = (indexAxis[pos - 1] + indexAxis[pos]) / 2;
        }
        indexAxis.Insert(pos, newValue);
        if (GetAxisAt(Selection.ActivePosition) == Axis.X)
        {
            SetColumnCount(GetColumnCount() + 1);
            GetXAxisSetting().GetList().setFromList(indexAxis);
        }
        else
        {
            SetRowCount(GetRowCount() + 1);
            GetYAxisSetting().GetList().setFromList(indexAxis);
        }
        SetDataArrays(valueAxisX, valueAxisY);
        RefreshTable();
    }

    /// <summary>
    /// Changes only the chosen breakpoint and sends a loaded event; the table is not resampled, so
    /// values stay attached to their indexes. The dialog limits come from the neighbouring
    /// breakpoints, or from the channel's minimum and maximum at either end of the axis.
    /// </summary>
    private void EditAxisPoint(object sender, EventArgs e)
    {
        int index;
        ECUSetting axisSetting;
        int channel, count;
        if (GetAxisAt(Selection.ActivePosition) == Axis.X)
        {
            index = m_cRowHeadersController.PositionToIndex(Selection.ActivePosition);
            axisSetting = GetXAxisSetting();
            channel = GetXIndex();
            count = GetColumnCount();
        }
        else
        {
            index = m_cColHeadersController.PositionToIndex(Selection.ActivePosition);
            axisSetting = GetYAxisSetting();
            channel = GetYIndex();
            count = GetRowCount();
        }
        ValueInputDialog editValue = new ValueInputDialog();
        editValue.SetDisplayValue(axisSetting.GetList()[index]);
        if (index != 0)
            editValue.SetMaxLimit(axisSetting.GetList()[index - 1]);
        else
            editValue.SetMaxLimit(GetRealtimeData()[channel].GetMinValue());
        if (index != count - 1)
            editValue.SetMinLimit(axisSetting.GetList()[index + 1]);
        else
            editValue.SetMinLimit(GetRealtimeData()[channel].GetMaxValue());
        if (DialogShadowHelper.ShowShadowedDialog(editValue, null, 15, 0.5, 2, null, true) == DialogResult.OK)
        {
            axisSetting.GetList()[index] = editValue.GetResult();
            axisSetting.SendLoadedEvent();
        }
    }

    /// <summary>
    /// Spaces the selected axis evenly between two values from the dialog, rounds each to the
    /// decimal places of the channel resolution, then resamples the table from the old breakpoints.
    /// Example: five breakpoints from 0 to 100 become 0, 25, 50, 75 and 100.
    /// </summary>
    private void SpreadAxisPoints(object sender, EventArgs e)
    {
        List<double> indexAxis;
        StepRangeDialog rangeDialog;
        int channel = 0;
        double start = 0;
        double end = 0;
        List<double> valuesX = null;
        List<double> valuesY = null;
        if (GetXAxisSetting() != null)
            valuesX = GetXAxisSetting().GetList().createNewList(GetColumnCount());
        if (GetYAxisSetting() != null)
            valuesY = GetYAxisSetting().GetList().createNewList(GetRowCount());
        if (GetAxisAt(Selection.ActivePosition) == Axis.X)
        {
            indexAxis = GetXAxisSetting().GetList().createNewList(GetColumnCount());
            channel = GetXIndex();
        }
        else
        {
            indexAxis = GetYAxisSetting().GetList().createNewList(GetRowCount());
            channel = GetYIndex();
        }
        rangeDialog = new StepRangeDialog();
        rangeDialog.SetRange(GetRealtimeData()[channel]);
        rangeDialog.SetStepCount(indexAxis.Count);
        if (DialogShadowHelper.ShowShadowedDialog(rangeDialog, null, 15, 0.5, 2, null, true) == DialogResult.OK)
        {
            start = rangeDialog.GetStartValue();
            end = rangeDialog.GetEndValue();
        }
        else
        {
            return;
        }
        for (int i = 0; i < indexAxis.Count; i++)
        {
            double value = i * (end - start) / (indexAxis.Count - 1) + start;
            indexAxis[i] = Math.Round(value, GraphicsHelpers.GetDecimalPlaces(GetRealtimeData()[channel].GetResolution()));
        }
        if (GetAxisAt(Selection.ActivePosition) == Axis.X)
            GetXAxisSetting().GetList().setFromList(indexAxis);
        else
            GetYAxisSetting().GetList().setFromList(indexAxis);
        SetDataArrays(valuesX, valuesY);
        RefreshTable();
    }

    private void InterpolateX(object sender, EventArgs e)
    {
        Interpolate(Axis.X);
    }
    private void InterpolateY(object sender, EventArgs e)
    {
        Interpolate(Axis.Y);
    }
    /// <summary>
    /// Runs Y first, then X, so the X pass interpolates each row between end cells that the Y pass
    /// may already have rewritten.
    /// </summary>
    private void InterpolateBoth(object sender, EventArgs e)
    {
        Interpolate(Axis.Y);
        Interpolate(Axis.X);
    }

    /// <summary>
    /// Needs exactly one selected rectangle at least three cells long along the chosen axis. For
    /// each line across the other axis the two end cells stay fixed, and every interior cell
    /// becomes GraphicsHelpers.MapRange of its breakpoint between the end breakpoints and the end
    /// values, so uneven breakpoints give values in proportion to their spacing.
    /// </summary>
    private void Interpolate(Axis axis)
    {
        if (Selection.GetSelectionRegion().Count != 1)
        {
            System.Media.SystemSounds.Beep.Play();
            return;
        }
        int start, length, line;
        ECUSetting axisSetting;
        double valueStart, valueEnd, newval, axisStart, axisEnd;
        Range r = Selection.GetSelectionRegion()[0];
        int lineStart = 0;
        int lineCount = 0;
        if (axis == Axis.X)
        {
            axisSetting = GetXAxisSetting();
            // Grid column c holds table column c − 1.
            start = r.Start.Column - 1;
            length = r.ColumnsCount;
            // Grid rows run opposite to table rows, so the bottom selected row gives the lowest
            // table row: with 8 rows, a selection starting at grid row 2 and 3 rows tall gives
            // ToTableRow(2) − 3 + 1 = 3, covering table rows 3 to 5.
            lineStart = ToTableRow(r.Start.Row) - r.RowsCount + 1;
            lineCount = r.RowsCount;
        }
        else
        {
            axisSetting = GetYAxisSetting();
            // A Y-only list is laid out top-down by its list controller, so grid rows equal list
            // indexes.
            if (m_eTableKind == TableKind.YOnly)
                start = r.Start.Row;
            else
                start = ToTableRow(r.Start.Row) - r.RowsCount + 1;
            length = r.RowsCount;
            lineStart = r.Start.Column - 1;
            lineCount = r.ColumnsCount;
        }
        // Two or fewer cells leave nothing between the ends to rewrite.
        if (2 >= length)
        {
            System.Media.SystemSounds.Beep.Play();
            return;
        }
        if (m_eTableKind == TableKind.Table)
            m_cControllerSettingbase.GetTable().NotifyOnChange = false;
        for (int i = 0; i < lineCount; i++)
        {
            line = i + lineStart;
            axisStart = axisSetting.GetList()[start];
            axisEnd = axisSetting.GetList()[start + length - 1];
            if (m_eTableKind == TableKind.Table)
            {
                if (axis == Axis.X)
                {
                    valueStart = m_cControllerSettingbase.GetTable()[start, line];
                    valueEnd = m_cControllerSettingbase.GetTable()[start + length - 1, line];
                }
                else
                {
                    valueStart = m_cControllerSettingbase.GetTable()[line, start];
                    valueEnd = m_cControllerSettingbase.GetTable()[line, start + length - 1];
                }
            }
            else
            {
                valueStart = m_cControllerSettingbase.GetList()[start];
                valueEnd = m_cControllerSettingbase.GetList()[start + length - 1];
            }
            for (int j = 0; j < length - 2; j++)
            {
                int t = j + start + 1;
                newval = GraphicsHelpers.MapRange(axisSetting.GetList()[t], axisStart, valueStart, axisEnd, valueEnd);
                if (m_eTableKind == TableKind.Table)
                {
                    if (axis == Axis.X)
                        m_cControllerSettingbase.GetTable()[t, line] = newval;
                    else
                        m_cControllerSettingbase.GetTable()[line, t] = newval;
                }
                else
                {
                    m_cControllerSettingbase.GetList()[t] = newval;
                }
            }
        }
        if (m_eTableKind == TableKind.Table)
        {
            m_cControllerSettingbase.GetTable().NotifyOnChange = true;
            m_cControllerSettingbase.SendChangedEvent();
        }
        m_cControllerSettingbase.SendLoadedEvent();
    }

    private void AddSettingName(ECUSetting setting, ref List<string> names)
    {
        if (setting != null)
            names.Add(setting.Name);
    }

    /// <summary>
    /// Prefills the dialog with the first selected cell's value and writes the result to every
    /// selected cell; DeselectHeaders removed the header cells from the selection when the menu
    /// opened.
    /// </summary>
    private void SetSelectedValue(object sender, EventArgs e)
    {
        if (Selection.GetSelectionRegion().Count == 0)
        {
            System.Media.SystemSounds.Beep.Play();
            return;
        }
        Range r = Selection.GetSelectionRegion()[0];
        Position pos = r.Start;
        int cellX = ToTableColumn(pos.Column);
        r = Selection.GetSelectionRegion()[0];
        pos = r.Start;
        int cellY = ToTableRow(pos.Row);
        ValueInputDialog editValue = new ValueInputDialog();
        editValue.SetDisplayValue(m_cControllerSettingbase.GetTable()[cellX, cellY]);
        editValue.SetMaxLimit(m_cControllerSettingbase.MinVal);
        editValue.SetMinLimit(m_cControllerSettingbase.MaxVal);
        if (DialogShadowHelper.ShowShadowedDialog(editValue, null, 15, 0.5, 2, null, true) == DialogResult.OK)
        {
            PositionCollection positions = Selection.GetSelectionRegion().GetCellsPositions();
            // Change notification is suspended only when a Y axis exists, matching the single
            // SendChangedEvent afterwards.
            if (GetYAxisSetting() != null)
            {
                m_cControllerSettingbase.GetTable().NotifyOnChange = false;
            }
            foreach (Position cEle in positions)
            {
                Position absolutPos = ToTablePosition(cEle);
                m_cControllerSettingbase.GetTable()[absolutPos.Column, absolutPos.Row] = editValue.GetResult();
            }
            if (GetYAxisSetting() != null)
            {
                m_cControllerSettingbase.GetTable().NotifyOnChange = true;
                m_cControllerSettingbase.SendChangedEvent();
            }
            m_cControllerSettingbase.SendLoadedEvent();
        }
    }

    private void AddOffset_Click(object sender, EventArgs e)
    {
        AdjustSelection(AdjustMode.Offset);
    }
    private void AddPercent_Click(object sender, EventArgs e)
    {
        AdjustSelection(AdjustMode.Percent);
    }

    /// <summary>
    /// Example: with Offset, 3 turns 50 into 53; with Percent, 10 turns 50 into 55 and −10 turns it
    /// into 45. Each result passes through ClampDouble with the setting's MinVal and MaxVal before
    /// it is stored.
    /// </summary>
    private void AdjustSelection(AdjustMode mode)
    {
        if (Selection.GetSelectionRegion().Count == 0)
        {
            System.Media.SystemSounds.Beep.Play();
            return;
        }
        double value;
        ValueInputDialog editValue = new ValueInputDialog();
        editValue.SetDisplayValue(0);
        if (mode == AdjustMode.Offset)
            editValue.Text = StringLookup.GetString(-766282219);
        else if (mode == AdjustMode.Percent)
            editValue.Text = StringLookup.GetString(-766282178);
        if (DialogShadowHelper.ShowShadowedDialog(editValue, null, 15, 0.5, 2, null, true) == DialogResult.OK)
        {
            PositionCollection positions = Selection.GetSelectionRegion().GetCellsPositions();
            double amount = editValue.GetResult();
            if (GetYAxisSetting() != null)
            {
                m_cControllerSettingbase.GetTable().NotifyOnChange = false;
            }
            foreach (Position cEle in positions)
            {
                Position absolutPos = ToTablePosition(cEle);
                value = m_cControllerSettingbase.GetTable()[absolutPos.Column, absolutPos.Row];
                if (mode == AdjustMode.Offset)
                    value += amount;
                else if (mode == AdjustMode.Percent)
                    value += amount * value * 0.01;
                m_cControllerSettingbase.GetTable()[absolutPos.Column, absolutPos.Row] = GraphicsHelpers.ClampDouble(value, m_cControllerSettingbase.MinVal, m_cControllerSettingbase.MaxVal);
            }
            if (GetYAxisSetting() != null)
            {
                m_cControllerSettingbase.GetTable().NotifyOnChange = true;
                m_cControllerSettingbase.SendChangedEvent();
            }
            m_cControllerSettingbase.SendLoadedEvent();
        }
    }
    #endregion

    /// <summary>
    /// Position takes (row, column); rows are mirrored and the Y header column is dropped. Example
    /// with four rows: grid (0, 1) becomes table (3, 0).
    /// </summary>
    public Position ToTablePosition(Position position)
    {
        return new Position(ToTableRow(position.Row), ToTableColumn(position.Column));
    }
    /// <summary>
    /// Inverse of ToTablePosition; the row mirror is its own inverse, so with four rows table (0,
    /// 0) maps to grid (3, 1), the bottom-left data cell.
    /// </summary>
    public Position ToGridPosition(Position position)
    {
        return new Position(ToGridRow(position.Row), ToGridColumn(position.Column));
    }

    /// <summary>
    /// Clamps x and y to the axis ends, finds the breakpoint interval holding each, and returns the
    /// four surrounding table cells with bilinear weights that sum to 1. Needs both axes with at
    /// least two active breakpoints.
    /// </summary>
    public List<CellWeight> GetInterpolationWeights(double x, double y)
    {
        int row, column;
        List<double> xValues = GetXAxisSetting().GetList().createNewList(GetColumnCount());
        List<double> yValues = GetYAxisSetting().GetList().createNewList(GetRowCount());
        List<CellWeight> weights = new List<CellWeight>();
        if (x > xValues[xValues.Count - 1])
            x = xValues[xValues.Count - 1];
        else if (x < xValues[0])
            x = xValues[0];
        if (y > yValues[yValues.Count - 1])
            y = yValues[yValues.Count - 1];
        else if (y < yValues[0])
            y = yValues[0];

        // Scans down from the second-to-last breakpoint for the last one strictly below the value,
        // so a value equal to breakpoint k lands in interval k − 1 with fraction 1.
        for (row = yValues.Count - 2; row > -1; row--)
        {
            if (y > yValues[row])
                break;
        }
        if (row < 0)
            row = 0;
        for (column = xValues.Count - 2; column > -1; column--)
        {
            if (x > xValues[column])
                break;
        }
        if (column < 0)
            column = 0;

        // A zero-width interval keeps fraction 0 instead of dividing by zero, putting all weight
        // on the lower breakpoint.
        double rowFraction = yValues[row + 1] - yValues[row];
        if (rowFraction != 0)
            rowFraction = (y - yValues[row]) / rowFraction;
        double columnFraction = xValues[column + 1] - xValues[column];
        if (columnFraction != 0)
            columnFraction = (x - xValues[column]) / columnFraction;

        // Example: X axis [0, 10, 20] with x = 15 gives column 1 and fraction 0.5; Y axis [0, 100]
        // with y = 25 gives row 0 and fraction 0.25; the weights are 0.375 at (0,1), 0.125 at
        // (1,1), 0.375 at (0,2) and 0.125 at (1,2).
        weights.Add(new CellWeight(new Position(row, column), (1 - rowFraction) * (1 - columnFraction)));
        weights.Add(new CellWeight(new Position(row + 1, column), rowFraction * (1 - columnFraction)));
        weights.Add(new CellWeight(new Position(row, column + 1), columnFraction * (1 - rowFraction)));
        weights.Add(new CellWeight(new Position(row + 1, column + 1), rowFraction * columnFraction));
        return weights;
    }

    /// <summary>
    /// Copies a value just committed in one cell to every other selected cell; the edited cell
    /// itself is skipped. Non-double values are ignored. For lists the value goes back through the
    /// list controller's ValueConverter, which matters when the resistance converter is active.
    /// </summary>
    public void ApplyEditedValue(CellContext context)
    {
        int changed = 0;
        if (context.Value.GetType() != typeof(double))
            return;
        double value = (double)context.Value;
        PositionCollection positions = Selection.GetSelectionRegion().GetCellsPositions();
        if (m_eTableKind == TableKind.Table)
        {
            m_cControllerSettingbase.GetTable().NotifyOnChange = false;
        }
        foreach (Position position in positions)
        {
            if (position != context.Position)
            {
                if (m_eTableKind == TableKind.Table)
                {
                    Position absolutPos = ToTablePosition(position);
                    m_cControllerSettingbase.GetTable()[absolutPos.Column, absolutPos.Row] = value;
                }
                else if (m_cCellController.GetType() == typeof(LinkedListController))
                {
                    LinkedListController listController = m_cCellController as LinkedListController;
                    m_cControllerSettingbase.GetList()[listController.PositionToIndex(position)] = listController.ValueConverter.ToRealValue(value);
                }
                changed++;
            }
        }
        if (m_eTableKind == TableKind.Table)
        {
            m_cControllerSettingbase.GetTable().NotifyOnChange = true;
            m_cControllerSettingbase.SendChangedEvent();
        }
        // The loaded event fires only when another cell changed, so a single-cell edit sends none
        // from here.
        if (changed != 0)
            m_cControllerSettingbase.SendLoadedEvent();
    }

    /// <summary>
    /// History-scale menu items are labeled with a number plus a fixed suffix; stripping the suffix
    /// and parsing recovers 1, 2, 4, 8, 16 or 32. The global item does not parse and sets the scale
    /// to 0.
    /// </summary>
    private void NumChartElements(object sender, EventArgs e)
    {
        if (sender.GetType() == typeof(ToolStripMenuItem))
        {
            if (int.TryParse(((ToolStripMenuItem)sender).Text.Replace(StringLookup.GetString(-765986662), string.Empty), out int scale))
            {
                SetHistoryScale(scale);
                return;
            }
            SetHistoryScale(0);
        }
    }

    private void CompactIcon_Click(object sender, EventArgs e)
    {
        SetPaletteMode(PaletteMode.Values);
    }

    private void NormalIcon_Click(object sender, EventArgs e)
    {
        SetPaletteMode(PaletteMode.Cached);
    }

    /// <summary>
    /// Switches to stepped display, where markers snap to breakpoints, and asks for a repaint.
    /// </summary>
    private void DeleteIcon_Click(object sender, EventArgs e)
    {
        SetInterpolating(true);
        MarkDirty();
    }

    /// <summary>
    /// Returns the client x pixel of an X value: breakpoint k sits at the center of data column k,
    /// values between two breakpoints are placed linearly between their centers, and the
    /// scrolled-out width is subtracted. Returns 0 while the column layout disagrees with
    /// GetColumnCount().
    /// </summary>
    private int GetHorizontalPosition(double value)
    {
        int index;
        int position = 0;
        // A single column puts the marker at the center of its one data column.
        if (GetColumnCount() == 1)
        {
            if (Columns.Count >= 2)
                return Columns[0].Width + Columns[1].Width / 2;
            return 0;
        }
        double fraction;
        int offset = 1;
        position = Columns[0].Width;
        if (Columns.Count != GetColumnCount() + offset)
            return 0;
        if (GetXAxisSetting() == null)
            return 0;
        // Stops at the first interval whose upper breakpoint reaches the value, leaving position
        // at the right edge of the lower breakpoint's column; subtracting half its width then
        // gives that breakpoint's center.
        for (index = 0; index < GetColumnCount() - 1; index++)
        {
            position += Columns[index + offset].Width;
            if (GetXAxisSetting().GetList()[index + 1] >= value)
                break;
        }
        if (index >= GetColumnCount() - 1)
            index = GetColumnCount() - 2;
        position -= Columns[index + offset].Width / 2;
        // Example: header column 40 px, data columns 45 px, axis [0, 10, 20], value 15: the scan
        // stops at index 1 with position 130, the center is 108, span 44 and fraction 0.5, giving
        // 130.
        int span = Columns[index + offset].Width / 2 + Columns[index + offset + 1].Width / 2;
        if (GetXAxisSetting().GetList()[index + 1] == GetXAxisSetting().GetList()[index])
            fraction = 0;
        else
            fraction = (value - GetXAxisSetting().GetList()[index]) / (GetXAxisSetting().GetList()[index + 1] - GetXAxisSetting().GetList()[index]);
        // Values at or beyond the axis ends are pinned to the first or last breakpoint center.
        if (GetXAxisSetting().GetList()[0] >= value)
            fraction = 0;
        else if (value >= GetXAxisSetting().GetList()[GetColumnCount() - 1])
            fraction = 1;
        if (IsInterpolating())
        {
            if (fraction > 0.5)
                fraction = 1;
            else
                fraction = 0;
        }
        position += (int)(fraction * span);
        // Each column scrolled out of view, the header column included in the sum, shifts the
        // result left by its width.
        int scrollColumns = 0;
        if (HScrollBarVisible)
            scrollColumns = HScrollBar.Value;
        int scrolled = 0;
        for (int i = 0; i < scrollColumns; i++)
        {
            scrolled += Columns[i].Width;
        }
        position -= scrolled;
        return position;
    }

    /// <summary>
    /// Returns the client y pixel of a Y value. Grid row 0 shows the last breakpoint, so the scan
    /// walks down the rows through ToTableRow. Example: three 20 px rows showing 100, 50 and 0:
    /// value 75 gives index 0, center 10, span 20 and fraction 0.5, so y = 20; value 90 gives
    /// fraction 0.8, flipped to 0.2, so y = 14.
    /// </summary>
    private int GetVerticalPosition(double value)
    {
        if (GetRowCount() == 1)
            return Rows[0].Height / 2;
        if (GetYAxisSetting() == null)
            return 0;
        int index;
        int position = 0;
        // Every kind, including a Y-only curve, has one extra bottom row for the X headers.
        if (Rows.Count != GetRowCount() + 1)
        {
            return 0;
        }
        for (index = 0; index < GetRowCount() - 1; index++)
        {
            position += Rows[index].Height;
            if (value >= GetYAxisSetting().GetList()[ToTableRow(index + 1)])
                break;
        }
        if (index >= GetRowCount() - 1)
            index = GetRowCount() - 2;
        position -= Rows[index].Height / 2;
        int span = Rows[index].Height / 2 + Rows[index + 1].Height / 2;
        double fraction;
        if (GetYAxisSetting().GetList()[ToTableRow(index + 1)] == GetYAxisSetting().GetList()[ToTableRow(index)])
            fraction = 0;
        else
            fraction = (GetYAxisSetting().GetList()[ToTableRow(index + 1)] - value) / (GetYAxisSetting().GetList()[ToTableRow(index + 1)] - GetYAxisSetting().GetList()[ToTableRow(index)]);
        // Values at or beyond the axis ends are pinned to the bottom or top breakpoint row center.
        if (GetYAxisSetting().GetList()[0] >= value)
            fraction = 0;
        else if (value >= GetYAxisSetting().GetList()[GetRowCount() - 1])
            fraction = 1;
        if (IsInterpolating())
        {
            if (fraction > 0.5)
                fraction = 1;
            else
                fraction = 0;
        }
        // The fraction runs from the lower row's breakpoint toward the row above, while pixels
        // grow downward from that upper row, so it is inverted.
        fraction = 1 - fraction;
        position += (int)(fraction * span);
        return position;
    }

    private Point GetPosition(double x, double y)
    {
        return new Point(GetHorizontalPosition(x), GetVerticalPosition(y));
    }

    /// <summary>
    /// ToTableRow and ToGridRow share the same mirror formula and undo each other; columns shift by
    /// the one header column.
    /// </summary>
    private int ToTableRow(int row)
    {
        return GetRowCount() - row - 1;
    }
    private int ToTableColumn(int column)
    {
        return column - 1;
    }
    private int ToGridRow(int row)
    {
        return GetRowCount() - row - 1;
    }
    private int ToGridColumn(int column)
    {
        return column + 1;
    }

    #region override
    /// <summary>
    /// Draws over the cells after the base paint: the stepped-mode icon, the freeze-frame cursor,
    /// then, while online and with a layout that matches the counts, the history trail and the live
    /// crosshair. Reaching the end re-enables RequestRedraw.
    /// </summary>
    protected override void OnPaint(PaintEventArgs e)
    {
        base.OnPaint(e);
        if (IsInterpolating())
        {
            e.Graphics.DrawImage(ImageResources.GetBitmap83(), 14, this.Height - 20);
        }
        DrawMarkerLine3D(e.Graphics);
        if (m_bOnline)
        {
            if (Rows == null)
                return;
            if (Columns == null)
                return;
            if (m_eTableKind == TableKind.XOnly)
            {
                if (Columns.Count != GetColumnCount() + 1)
                    return;
            }
            else if (m_eTableKind == TableKind.YOnly)
            {
                if (Rows.Count != GetRowCount() + 1)
                    return;
            }
            else
            {
                if (Rows.Count != GetRowCount() + 1)
                    return;
                if (Columns.Count != GetColumnCount() + 1)
                    return;
            }

            // Live channel values are read only for axes that exist; a missing axis stays at 0.
            double col = 0;
            double row = 0;
            if (GetYAxisSetting() != null)
                row = GetRealtimeData()[GetYIndex()].GetScaledRawValue();
            if (GetXAxisSetting() != null)
                col = GetRealtimeData()[GetXIndex()].GetScaledRawValue();
            int x = GetHorizontalPosition(col);
            int y = GetVerticalPosition(row);

            Rectangle rectTarget = new Rectangle(x - m_iMarkRadius, y - m_iMarkRadius, m_iMarkRadius * 2, m_iMarkRadius * 2);

            // The trail is drawn only for two-dimensional tables, on an offscreen ARGB bitmap so a
            // transparent hole can be cut at the marker before compositing.
            if (HasHistory())
            {
                if (m_eTableKind == TableKind.Table)
                {
                    HighResTimer time = new HighResTimer();
                    time.Start();
                    Bitmap result = new Bitmap(this.ClientRectangle.Width, this.ClientRectangle.Height, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
                    Graphics g = Graphics.FromImage(result);
                    double val = 0;
                    for (int i = 0; i < m_positionsViewX.Count - 1; i++)
                    {
                        Point start = GetPosition(m_positionsViewX[i], m_positionsViewY[i]);
                        Point end = GetPosition(m_positionsViewX[i + 1], m_positionsViewY[i + 1]);
                        // Alpha climbs by 400 / sample count per segment and stops at 200, so
                        // older segments are faint and the newer half of the buffer is at the cap;
                        // with 68 samples each step adds about 5.9.
                        val += 400.0 / m_positionsViewX.Count;
                        if (val > 200)
                            val = 200;
                        Pen thing2 = new Pen(Color.FromArgb((int)val, 0, 0, 255), 2);
                        g.DrawLine(thing2, start, end);
                        thing2.Dispose();
                    }
                    // SourceCopy makes the transparent fill replace bitmap pixels rather than
                    // blend with them, clearing the trail inside the marker circle.
                    g.CompositingMode = System.Drawing.Drawing2D.CompositingMode.SourceCopy;
                    Brush blank2 = new SolidBrush(Color.Transparent);
                    g.FillEllipse(blank2, rectTarget);
                    e.Graphics.DrawImage(result, 0, 0);
                    g.Dispose();
                    result.Dispose();
                    blank2.Dispose();
                    time.Sample();
                    captureMetric = time.ElapsedMicroseconds();
                }
            }
            Pen thing = new Pen(Color.FromArgb(90, 0, 0, 0), 2);
            Pen thick = new Pen(Color.FromArgb(90, 0, 0, 0), 2);
            bool one = false;

            // The horizontal line starts after the Y header column and is split around the marker;
            // it is drawn only with more than one row.
            if (GetRowCount() > 1)
            {
                int off = 0;
                if (GetYAxisSetting() != null)
                    off = Columns[0].Width;
                e.Graphics.DrawLine(thing, off, y, x - m_iMarkRadius, y);
                e.Graphics.DrawLine(thing, x + m_iMarkRadius, y, this.Width, y);
                one = true;
            }
            if (GetColumnCount() > 1)
            {
                // The vertical line ends just above the X header row.
                int posYold = this.Height - Rows[GetRowCount()].Height - 2;
                e.Graphics.DrawLine(thing, x, 0, x, y - m_iMarkRadius);
                e.Graphics.DrawLine(thing, x, y + m_iMarkRadius, x, posYold);
                one = true;
            }
            // The circle appears only when at least one line was drawn.
            if (one == true)
                e.Graphics.DrawEllipse(thick, rectTarget);
            thing.Dispose();
            thick.Dispose();
        }
        _redrawAllowed = true;
    }

    /// <summary>
    /// Draws a red crosshair at the freeze-frame values of the X and Y channels while the overlay
    /// holds a valid frame, using the same layout checks and position math as the live crosshair;
    /// the horizontal line is drawn only when a Y axis exists.
    /// </summary>
    private void DrawMarkerLine3D(Graphics gObj)
    {
        if (Rows == null)
            return;
        if (Columns == null)
            return;
        if (GetYAxisSetting() == null)
        {
            if (Columns.Count != GetColumnCount() + 1)
                return;
        }
        else
        {
            if (Rows.Count != GetRowCount() + 1)
                return;
            if (Columns.Count != GetColumnCount() + 1)
                return;
        }

        if (m_cursorOverlay != null && m_cursorOverlay.FreezeFrameValid)
        {
            double col = m_cursorOverlay.GetValue(GetXIndex());
            double row = 0;
            if (GetYAxisSetting() != null)
                row = m_cursorOverlay.GetValue(GetYIndex());
            int x = GetHorizontalPosition(col);
            int y = GetVerticalPosition(row);

            Rectangle rectTarget = new Rectangle(x - m_iMarkRadius, y - m_iMarkRadius, m_iMarkRadius * 2, m_iMarkRadius * 2);
            int off = 0;
            int posYold = this.Height - Rows[GetRowCount()].Height - 2;
            if (GetYAxisSetting() != null)
                off = Columns[0].Width;

            Pen thing = new Pen(Color.FromArgb(90, 255, 0, 0), 2);
            Pen thick = new Pen(Color.FromArgb(127, 255, 0, 0), 2);

            if (GetYAxisSetting() != null)
            {
                gObj.DrawLine(thing, off, y, x - m_iMarkRadius, y);
                gObj.DrawLine(thing, x + m_iMarkRadius, y, this.Width, y);
            }
            gObj.DrawLine(thing, x, 0, x, y - m_iMarkRadius);
            gObj.DrawLine(thing, x, y + m_iMarkRadius, x, posYold);
            gObj.DrawEllipse(thick, rectTarget);
            thing.Dispose();
            thick.Dispose();
        }
    }
    #endregion

    private bool UseRowHeaders()
    {
        return true;
    }

    private bool UseColHeaders()
    {
        return true;
    }

    /// <summary>
    /// Rebuilds every cell and controller from the current settings and counts; RefreshTable calls
    /// it after clamping counts and fixing channel indexes. The control must already have a Parent,
    /// which sizes it and gains a SizeChanged subscription on each call.
    /// </summary>
    private void AddGuiElements()
    {
        this.Width = 200;
        this.Height = 200;

        // With neither axis a message is shown and m_eTableKind keeps its previous value.
        if (GetXAxisSetting() != null && GetYAxisSetting() != null)
        {
            m_eTableKind = TableKind.Table;
        }
        else if (GetXAxisSetting() != null && GetYAxisSetting() == null)
        {
            m_eTableKind = TableKind.XOnly;
        }
        else if (GetXAxisSetting() == null && GetYAxisSetting() != null)
        {
            m_eTableKind = TableKind.YOnly;
        }
        else
        {
            MessageBoxHelper.ShowMessage(StringLookup.GetString(-766282035), string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Asterisk, string.Empty, string.Empty, string.Empty, null, null, null);
        }

        int countColHeader = GetColumnCount();
        int countRowHeader = GetRowCount();
        int leftSkip = 0;

        // leftSkip is the one Y header column on the left; the extra row is the X header row at
        // the bottom.
        if (UseColHeaders())
            leftSkip = 1;
        if (UseRowHeaders())
            ++countRowHeader;
        countColHeader += leftSkip;
        this.ColumnsCount = countColHeader;

        this.BorderStyle = BorderStyle.FixedSingle;
        this.EnableSort = false;
        this.Selection.EnableMultiSelection = true;
        this.ClipboardMode = ClipboardMode.None;
        SourceGrid.Selection.SelectionBase selection = this.Selection as SourceGrid.Selection.SelectionBase;
        selection.FocusBackColor = Color.FromArgb(48, Color.Blue);
        selection.BackColor = Color.FromArgb(48, Color.Blue);

        this.Rows.Clear();
        for (int iRowCount = 0; iRowCount < countRowHeader; iRowCount++)
        {
            this.Rows.Insert(iRowCount);
            // ShowAllSettings selects taller rows and wider columns; both pass through
            // ScaleManager.ScaleInt.
            if (main.Main.ShowAllSettings)
            {
                this.Rows.SetHeight(iRowCount, ScaleManager.ScaleInt(24));
            }
            else
            {
                this.Rows.SetHeight(iRowCount, ScaleManager.ScaleInt(20));
            }
        }

        for (int iColCount = 0; iColCount < countColHeader; iColCount++)
        {
            if (main.Main.ShowAllSettings)
            {
                this.Columns[iColCount].Width = ScaleManager.ScaleInt(60);
            }
            else
            {
                this.Columns[iColCount].Width = ScaleManager.ScaleInt(45);
            }
        }

        // Data cells edit the table setting; header editors follow the realtime channels and are
        // read-only.
        m_numericRangeEditor = new NumericRangeEditorSettingsLinked(GetTableSetting());
        m_numericRangeEditorRow = null;
        m_numericRangeEditorCol = null;
        if (GetXAxisSetting() != null)
        {
            m_numericRangeEditorRow = new NumericRangeEditorRTHandlerLinked(GetRealtimeData(), GetXIndex());
            m_numericRangeEditorRow.EditableMode = EditableMode.None;
        }
        if (GetYAxisSetting() != null)
        {
            m_numericRangeEditorCol = new NumericRangeEditorRTHandlerLinked(GetRealtimeData(), GetYIndex());
            m_numericRangeEditorCol.EditableMode = EditableMode.None;
        }

        CellEventController headerSelectClickHandler = new CellEventController();
        headerSelectClickHandler.FocusOnRightClick = true;
        headerSelectClickHandler.AddClickHandler(new EventHandler(OnHeaderClick));
        CellEventController headerSelectMouseUpHandler = new CellEventController();
        headerSelectMouseUpHandler.FocusOnRightClick = true;
        headerSelectMouseUpHandler.AddRightMouseUpHandler(new MouseEventHandler(OnHeaderRightMouseUp));
        CellEventController headerSelectDoubleClickHandler = new CellEventController();
        headerSelectDoubleClickHandler.FocusOnRightClick = true;
        headerSelectDoubleClickHandler.AddDoubleClickHandler(new EventHandler(OnHeaderDoubleClick));
        // Replaces SourceGrid's default mouse selection with LinkedGridSelectionController, added
        // only when not already present.
        this.Controller.RemoveController(SourceGrid.Cells.Controllers.MouseSelection.Default);
        if (this.Controller.FindController(typeof(LinkedGridSelectionController)) == null)
        {
            this.Controller.AddController(LinkedGridSelectionController.Default);
        }
        CellEventController cCellSelectionEventHandler = new CellEventController();
        cCellSelectionEventHandler.AddClickHandler(new EventHandler(OnCellClick));
        cCellSelectionEventHandler.AddRightMouseUpHandler(new MouseEventHandler(OnCellRightMouseUp));
        cCellSelectionEventHandler.AddIKeyDownHandler(new EventHandler((e, p) =>
        {
            InterpolateBoth(null, null);
        }));
        cCellSelectionEventHandler.AddHKeyDownHandler(new EventHandler(OnHKeyDown));
        cCellSelectionEventHandler.AddVKeyDownHandler(new EventHandler((e, p) =>
        {
            InterpolateY(null, null);
        }));

        // Old controllers are unlinked from their settings before the new ones replace them.
        RemoveController(m_cCellController);
        RemoveController(m_cRowHeadersController);
        RemoveController(m_cColHeadersController);
        m_cCellController = null;

        if (GetTableSetting().VariableType == ECUSetting.SettingType.List)
        {
            LinkedListController listController;
            // An X-only list runs along grid row 0 from column 1; any other list runs down grid
            // column 1 from row 0.
            if (m_eTableKind == TableKind.XOnly)
            {
                listController = new LinkedListController(this, Axis.X, false);
                listController.SetLowHighIndexPosition(new Position(0, 1), new Position(0, GetColumnCount()));
            }
            else
            {
                listController = new LinkedListController(this, Axis.Y, false);
                listController.SetLowHighIndexPosition(new Position(0, 1), new Position(GetRowCount() - 1, 1));
            }
            listController.Link(GetTableSetting(), -1);
            // With the resistance converter, the cell editor becomes a whole-number editor whose
            // limits are the converter's display values for 0.05 and 4.91.
            if (UsesResistanceConverter())
            {
                ValueConverterResistanceSensor converter = new ValueConverterResistanceSensor();
                listController.ValueConverter = converter;
                m_numericRangeEditor = new NumericRangeEditor();
                m_numericRangeEditor.DisplayDecimals = 0;
                m_numericRangeEditor.MinValue = converter.ToDisplayValue(0.05);
                m_numericRangeEditor.MaxValue = converter.ToDisplayValue(4.91);
            }
            m_cCellController = listController;
        }
        else if (GetTableSetting().VariableType == ECUSetting.SettingType.Table)
        {
            LinkedTableController tableController = new LinkedTableController(this);
            // The low corner is the bottom-left data cell and the high corner the top-right,
            // matching the mirrored rows.
            tableController.SetLowHighIndexPosition(new Position(GetRowCount() - 1, leftSkip), new Position(0, GetColumnCount() + leftSkip - 1));
            tableController.Link(GetTableSetting());
            m_cCellController = tableController;
        }

        this.Controller.RemoveController(SourceGrid.Cells.Controllers.MouseSelection.Default);
        if (this.Controller.FindController(typeof(LinkedGridSelectionController)) == null)
        {
            this.Controller.AddController(LinkedGridSelectionController.Default);
        }

        NumericInputController inputController = new NumericInputController();
        // Here x is the grid row and y the data column; every data cell gets the editor, the
        // linked controller, a centered view and the click, menu and key handlers.
        for (int x = 0; x < GetRowCount(); x++)
        {
            for (int y = 0; y < GetColumnCount(); y++)
            {
                this[x, y + leftSkip] = new SourceGrid.Cells.Cell(0.0, typeof(double));
                this[x, y + leftSkip].Editor = m_numericRangeEditor;
                this[x, y + leftSkip].AddController(m_cCellController);
                SourceGrid.Cells.Views.Cell mainTableView = new SourceGrid.Cells.Views.Cell();
                mainTableView.TextAlignment = DevAge.Drawing.ContentAlignment.MiddleCenter;
                this[x, y + leftSkip].View = mainTableView;
                // Keeps the last view's border so DeMark3DChartOffset can restore the unmarked
                // look.
                m_oGridViewBorder = mainTableView.Border;
                this[x, y + leftSkip].AddController(inputController);
                this[x, y + leftSkip].AddController(cCellSelectionEventHandler);
            }
        }

        m_cColHeadersController = null;
        // Y headers exist only with a Y axis and more than one row; otherwise the top of the left
        // column gets a plain header. For a Y-only list the headers run top-down like the list,
        // for a table bottom-up like the mirrored rows.
        if (UseColHeaders() && GetYAxisSetting() != null && GetRowCount() > 1)
        {
            m_cColHeadersController = new LinkedListController(this, Axis.Y, IsSettingsSubscribed());
            if (m_eTableKind == TableKind.YOnly)
            {
                m_cColHeadersController.SetLowHighIndexPosition(new Position(0, 0), new Position(GetRowCount() - 1, 0));
            }
            else
            {
                m_cColHeadersController.SetLowHighIndexPosition(new Position(GetRowCount() - 1, 0), new Position(0, 0));
            }
            m_cColHeadersController.Link(GetYAxisSetting(), GetYIndex());

            for (int i = 0; i < GetRowCount(); i++)
            {
                SourceGrid.Cells.RowHeader hack = new SourceGrid.Cells.RowHeader(0.0);
                hack.ResizeEnabled = false;
                this[i, 0] = hack;
                if (GetRowCount() > 1)
                {
                    this[i, 0].AddController(m_cColHeadersController);
                    this[i, 0].Editor = m_numericRangeEditorCol;
                }
                else
                {
                    hack.Value = string.Empty;
                }
                this[i, 0].View.TextAlignment = DevAge.Drawing.ContentAlignment.MiddleCenter;
                // While subscribed, headers get none of the selection, double-click and menu
                // handlers.
                if (!IsSettingsSubscribed())
                {
                    this[i, 0].RemoveController(SourceGrid.Cells.Controllers.Unselectable.Default);
                    this[i, 0].AddController(headerSelectMouseUpHandler);
                    this[i, 0].AddController(headerSelectDoubleClickHandler);
                    this[i, 0].AddController(headerSelectClickHandler);
                }
            }
        }
        else
        {
            SourceGrid.Cells.Header hack = new SourceGrid.Cells.Header();
            this[0, 0] = hack;
            this[0, 0].RemoveController(SourceGrid.Cells.Controllers.Unselectable.Default);
            this[0, 0].AddController(headerSelectMouseUpHandler);
            this[0, 0].AddController(headerSelectClickHandler);
        }

        SourceGrid.Cells.Header corner = new SourceGrid.Cells.Header();
        this[GetRowCount(), 0] = corner;

        m_cRowHeadersController = null;
        // X headers fill the bottom row only when there is more than one column; otherwise a plain
        // header sits under the first data column.
        if (UseRowHeaders() && GetColumnCount() > 1)
        {
            m_cRowHeadersController = new LinkedListController(this, Axis.X, IsSettingsSubscribed());
            m_cRowHeadersController.SetLowHighIndexPosition(new Position(GetRowCount(), leftSkip), new Position(GetRowCount(), GetColumnCount() + leftSkip));
            m_cRowHeadersController.Link(GetXAxisSetting(), GetXIndex());

            for (int i = 0; i < GetColumnCount(); i++)
            {
                SourceGrid.Cells.ColumnHeader hack = new SourceGrid.Cells.ColumnHeader(0.0);
                hack.ResizeEnabled = false;
                this[this.RowsCount - 1, i + leftSkip] = hack;

                this[this.RowsCount - 1, i + leftSkip].AddController(m_cRowHeadersController);
                this[this.RowsCount - 1, i + leftSkip].Editor = m_numericRangeEditorRow;
                this[this.RowsCount - 1, i + leftSkip].View.TextAlignment = DevAge.Drawing.ContentAlignment.MiddleCenter;
                if (!IsSettingsSubscribed())
                {
                    this[this.RowsCount - 1, i + leftSkip].RemoveController(SourceGrid.Cells.Controllers.Unselectable.Default);
                    this[this.RowsCount - 1, i + leftSkip].AddController(headerSelectMouseUpHandler);
                    this[this.RowsCount - 1, i + leftSkip].AddController(headerSelectDoubleClickHandler);
                    this[this.RowsCount - 1, i + leftSkip].AddController(headerSelectClickHandler);
                }
            }
        }
        else
        {
            SourceGrid.Cells.Header hack = new SourceGrid.Cells.Header();
            this[this.RowsCount - 1, leftSkip] = hack;
            this[this.RowsCount - 1, leftSkip].RemoveController(SourceGrid.Cells.Controllers.Unselectable.Default);
            this[this.RowsCount - 1, leftSkip].AddController(headerSelectMouseUpHandler);
            this[this.RowsCount - 1, leftSkip].AddController(headerSelectClickHandler);
        }

        // Resetting the sentinel and forcing the recolor gives the new cells their colors at once.
        m_cachedDataSum = -1.23123123e+08;
        RefreshCellColors(true);
        DataChangedFunction();

        this.Parent.SizeChanged += new EventHandler(this.Parent_SizeChanged);
        this.Selection.ResetSelection(false);
        // Starts with table cell (0, 0), the bottom-left data cell, selected.
        this.Selection.SelectCell(ToGridPosition(new Position(0, 0)), true);
    }

    /// <summary>
    /// Fits the control to its columns, leaving 40 px of the parent's width free, and to its rows
    /// plus the horizontal scrollbar.
    /// </summary>
    private void DataChangedFunction()
    {
        this.Width = Math.Min(this.Columns.GetRight(this.Columns.Count - 1) + 2, this.Parent.Width - 40);
        this.Height = this.Rows.GetBottom(this.Rows.Count - 1) + 2 + this.HScrollBar.Height;
    }

    protected override void OnLostFocus(EventArgs e)
    {
        base.OnLostFocus(e);
    }

    /// <summary>
    /// Returns the sum of all active values and reports their minimum and maximum;
    /// RefreshCellColors uses the sum as a change check. Minimum and maximum start at 1,000,000 and
    /// −1,000,000 and are both 0 for any other setting type.
    /// </summary>
    private double updateMinMax(out double minVal, out double maxVal)
    {
        minVal = 1000000.0;
        maxVal = -1000000.0;
        double dataSum = 0;
        if (GetTableSetting().VariableType == ECUSetting.SettingType.List)
        {
            EcuTable list = GetTableSetting().GetList();
            for (int i = 0; i < GetListLength(); i++)
            {
                if (list[i] > maxVal)
                    maxVal = list[i];
                if (minVal > list[i])
                    minVal = list[i];
                dataSum += list[i];
            }
        }
        else if (GetTableSetting().VariableType == ECUSetting.SettingType.Table)
        {
            MapTable table = GetTableSetting().GetTable();
            for (int i = 0; i < GetRowCount(); i++)
            {
                for (int j = 0; j < GetColumnCount(); j++)
                {
                    if (table[j, i] > maxVal)
                        maxVal = table[j, i];
                    if (minVal > table[j, i])
                        minVal = table[j, i];
                    dataSum += table[j, i];
                }
            }
        }
        else
        {
            minVal = 0;
            maxVal = 0;
        }
        return dataSum;
    }

    /// <summary>
    /// Length of the active list: columns for an X-only curve, rows otherwise.
    /// </summary>
    private int GetListLength()
    {
        if (m_eTableKind == TableKind.XOnly)
            return GetColumnCount();
        return GetRowCount();
    }

    /// <summary>
    /// While colors are enabled, the ramp range follows the current data on every call, but an
    /// unforced call recolors only when the data sum differs from the last one it saw, so an edit
    /// that keeps the sum, such as swapping two values, waits for a forced refresh. Cells are found
    /// through the cell controller's IndexToPosition.
    /// </summary>
    public void RefreshCellColors(bool forced)
    {
        if (!m_bColorsEnabled)
            return;
        double minVal, maxVal;
        Position e;
        double dataSum = updateMinMax(out minVal, out maxVal);
        m_colorRamp.SetRangeStart(minVal);
        m_colorRamp.SetRangeEnd(maxVal);
        if (!forced)
        {
            if (dataSum == m_cachedDataSum)
                return;
            m_cachedDataSum = dataSum;
        }

        if (GetTableSetting().VariableType == ECUSetting.SettingType.List)
        {
            LinkedListController listController = (LinkedListController)m_cCellController;
            for (int y = 0; y < GetListLength(); y++)
            {
                e = listController.IndexToPosition(y);
                if (this[e] != null)
                {
                    this[e].View.BackColor = m_colorRamp.GetColorAt(GetTableSetting().GetList()[y]);
                }
            }
            MarkDirty();
            return;
        }
        if (GetTableSetting().VariableType == ECUSetting.SettingType.Table)
        {
            LinkedTableController cellController = (LinkedTableController)m_cCellController;
            // Cached mode overrides the data range with a fixed 0 to 5.
            if (GetPaletteMode() == PaletteMode.Cached)
            {
                m_colorRamp.SetRangeStart(0);
                m_colorRamp.SetRangeEnd(5);
            }
            for (int x = 0; x < GetRowCount(); x++)
            {
                for (int y = 0; y < GetColumnCount(); y++)
                {
                    e = cellController.IndexToPosition(new Position(x, y));
                    if (GetPaletteMode() == PaletteMode.Cached)
                    {
                        // cachedValues is indexed [column, row]; when the flag is off or the
                        // dimensions differ, cells keep their previous colors.
                        if (this[e] != null && allowTableOptions && GetRowCount() == cachedValues.GetLength(1) && GetColumnCount() == cachedValues.GetLength(0))
                        {
                            this[e].View.BackColor = m_colorRamp.GetColorAt(cachedValues[y, x]);
                        }
                    }
                    else if (this[e] != null)
                    {
                        this[e].View.BackColor = m_colorRamp.GetColorAt(GetTableSetting().GetTable()[y, x]);
                    }
                }
            }
            MarkDirty();
        }
    }

    /// <summary>
    /// Drops header cells from the selection before the cell menu opens so bulk edits touch only
    /// data. An X-only curve has one data row, so its X headers are grid row 1; other lists and all
    /// tables lose column 0, and tables also lose the bottom row.
    /// </summary>
    private void DeselectHeaders()
    {
        foreach (Position position in Selection.GetSelectionRegion().GetCellsPositions())
        {
            if (GetTableSetting().VariableType == ECUSetting.SettingType.List)
            {
                if (m_eTableKind == TableKind.XOnly)
                {
                    if (position.Row == 1)
                        Selection.SelectCell(position, false);
                }
                else
                {
                    if (position.Column == 0)
                        Selection.SelectCell(position, false);
                }
            }
            else
            {
                if (position.Column == 0)
                    Selection.SelectCell(position, false);
                else if (position.Row == Rows.Count - 1)
                    Selection.SelectCell(position, false);
            }
        }
    }

    public void AddSelectionChangedHandler(EventHandler handler)
    {
        SelectedChangedEvent += handler;
    }
    public void RemoveSelectionChangedHandler(EventHandler handler)
    {
        SelectedChangedEvent -= handler;
    }

    /// <summary>
    /// Left clicks only. An X header marks its grid column and a Y header its grid row with a
    /// raised border, provided the other axis has more than one line; selectedIndex and
    /// highlightAxis tell SelectedChangedEvent listeners which breakpoint was chosen.
    /// </summary>
    private void OnHeaderClick(object sender, EventArgs e)
    {
        if ((e as MouseEventArgs).Button != MouseButtons.Left)
            return;
        int index;
        if (GetAxisAt(Selection.ActivePosition) == Axis.X)
        {
            if (m_cRowHeadersController != null)
                index = m_cRowHeadersController.PositionToIndex(Selection.ActivePosition);
            else
                index = 0;
        }
        else if (m_cColHeadersController != null)
        {
            index = m_cColHeadersController.PositionToIndex(Selection.ActivePosition);
        }
        else
        {
            index = 0;
        }
        if (GetAxisAt(Selection.ActivePosition) == Axis.X && GetRowCount() > 1 || GetAxisAt(Selection.ActivePosition) == Axis.Y && GetColumnCount() > 1)
        {
            selectedIndex = index;
            highlightAxis = GetAxisAt(Selection.ActivePosition);
            hasSelectionHighlight = true;
        }
        else
        {
            hasSelectionHighlight = false;
        }
        SelectedChangedEvent?.Invoke(this, EventArgs.Empty);
        DeMark3DChartOffset();
        if (hasSelectionHighlight)
        {
            if (GetAxisAt(Selection.ActivePosition) == Axis.X)
            {
                // Every row except the bottom X header row is marked.
                for (int i = 0; i < Rows.Count - 1; i++)
                {
                    this[i, this.Selection.ActivePosition.Column].View.Border = m_oOffsetModifierBorder;
                }
            }
            else
            {
                // Starting at column 1 skips the Y header column.
                for (int i = 1; i < Columns.Count; i++)
                {
                    this[this.Selection.ActivePosition.Row, i].View.Border = m_oOffsetModifierBorder;
                }
            }
            m_bMarkGridOffset = true;
        }
        MarkDirty();
    }

    /// <summary>
    /// Any data cell click drops the header highlight and tells the listeners.
    /// </summary>
    private void OnCellClick(object sender, EventArgs e)
    {
        hasSelectionHighlight = false;
        SelectedChangedEvent?.Invoke(this, EventArgs.Empty);
        DeMark3DChartOffset();
    }

    /// <summary>
    /// Resets the border of every cell, headers included, to the saved data cell border.
    /// </summary>
    private void DeMark3DChartOffset()
    {
        if (m_bMarkGridOffset)
        {
            for (int i = 0; i < Rows.Count; i++)
            {
                for (int j = 0; j < Columns.Count; j++)
                {
                    this[i, j].View.Border = m_oGridViewBorder;
                }
            }
            m_bMarkGridOffset = false;
        }
    }

    /// <summary>
    /// These helpers let callers work on either axis, or on the other one, by passing an Axis
    /// value.
    /// </summary>
    public Axis GetOppositeAxis(Axis axis)
    {
        if (axis == Axis.X)
            return Axis.Y;
        return Axis.X;
    }
    public int GetAxisCount(Axis axis)
    {
        if (axis == Axis.X)
            return GetColumnCount();
        return GetRowCount();
    }
    public int GetOppositeAxisCount(Axis axis)
    {
        return GetAxisCount(GetOppositeAxis(axis));
    }
    public int GetAxisIndex(Axis axis)
    {
        if (axis == Axis.X)
            return GetXIndex();
        return GetYIndex();
    }
    public int GetOppositeAxisIndex(Axis axis)
    {
        return GetAxisIndex(GetOppositeAxis(axis));
    }
    public ECUSetting GetAxisSetting(Axis axis)
    {
        if (axis == Axis.X)
            return GetXAxisSetting();
        return GetYAxisSetting();
    }
    public ECUSetting GetOppositeAxisSetting(Axis axis)
    {
        return GetAxisSetting(GetOppositeAxis(axis));
    }

    private void OnCursorValueChanged(object sender, EventArgs e)
    {
        RequestRedraw();
    }

    private void m_settingsHandler_LoadingCompleted(object sender, EventArgs e)
    {
        RefreshTable();
    }

    private void m_settingsX_SettingChanged(object sender, EventArgs e)
    {
        RefreshTable();
    }

    private void m_reGridTimer_Tick(object sender, EventArgs e)
    {
        RefreshCellColors(false);
    }

    /// <summary>
    /// Builds a fresh context menu on each right-click on a header. Edit and spread appear when the
    /// clicked header's axis exists and has more than one breakpoint; insert before and after
    /// appear whenever CanShowEditMenu allows, and delete only when both hold.
    /// </summary>
    private void OnHeaderRightMouseUp(object sender, MouseEventArgs e)
    {
        ContextMenuStrip paste = new ContextMenuStrip();
        bool showAdd = false;
        if (GetXAxisSetting() != null)
        {
            if (GetAxisAt(Selection.ActivePosition) == Axis.X && GetColumnCount() > 1)
            {
                showAdd = true;
            }
        }
        if (GetYAxisSetting() != null && GetAxisAt(Selection.ActivePosition) == Axis.Y && GetRowCount() > 1)
        {
            showAdd = true;
        }
        if (showAdd)
        {
            paste.Items.Add(new ToolStripMenuItem(StringLookup.GetString(-766282026), ImageResources.GetBitmap30(), new EventHandler(EditAxisPoint)));
            paste.Items.Add(new ToolStripMenuItem(StringLookup.GetString(-766282012), ImageResources.GetBitmap22(), new EventHandler(SpreadAxisPoints)));
        }

        if (CanShowEditMenu())
        {
            if (showAdd)
            {
                paste.Items.Add(new ToolStripMenuItem(StringLookup.GetString(-766282102), ImageResources.GetBitmap21(), new EventHandler(Del_Line)));
            }
            paste.Items.Add(new ToolStripMenuItem(StringLookup.GetString(-766282094), ImageResources.GetBitmap1(), new EventHandler((s, a) =>
            {
                InserValueInBetween(false);
            })));
            paste.Items.Add(new ToolStripMenuItem(StringLookup.GetString(-766282063), ImageResources.GetBitmap1(), new EventHandler(InsertLine)));
        }

        if (HasSplittableAxis() & showAdd)
        {
            // Moves the axis to another realtime channel: after the channel picker and the range
            // dialog, the index changes, the axis takes the channel's scale and its breakpoints
            // are spaced evenly over the chosen range. A picker result of −1 or the same channel
            // ends without changes. The table is not resampled, so each cell keeps its value at
            // its index.
            paste.Items.Add(new ToolStripMenuItem(StringLookup.GetString(-766281889), ImageResources.GetBitmap59(), new EventHandler((s, a) =>
            {
                List<double> indexAxis;
                StepRangeDialog rangeDialog;
                int channel = 0;
                if (GetAxisAt(Selection.ActivePosition) == Axis.X)
                {
                    indexAxis = GetXAxisSetting().GetList().createNewList(GetColumnCount());
                    channel = GetXIndex();
                }
                else
                {
                    indexAxis = GetYAxisSetting().GetList().createNewList(GetRowCount());
                    channel = GetYIndex();
                }
                int newChannel = FenleLin.Dialogs.SelectLogChannelsDialog.PickChannelIndex(GetRealtimeData(), channel, null, ECUSetting.ControllerId.ANY, new List<int>() { GetXIndex(), GetYIndex() }, false);
                if (newChannel == -1)
                    return;
                if (newChannel == channel)
                    return;
                double start = 0;
                double end = 0;
                rangeDialog = new StepRangeDialog();
                rangeDialog.SetRange(GetRealtimeData()[newChannel]);
                rangeDialog.SetStepCount(indexAxis.Count);
                if (DialogShadowHelper.ShowShadowedDialog(rangeDialog, null, 15, 0.5, 2, null, true) == DialogResult.OK)
                {
                    start = rangeDialog.GetStartValue();
                    end = rangeDialog.GetEndValue();
                }
                else
                {
                    return;
                }
                if (GetAxisAt(Selection.ActivePosition) == Axis.X)
                {
                    SetXIndex(newChannel);
                    GetXAxisSetting().LinkScaleAndRangeToRTDataItem(GetRealtimeData()[GetXIndex()], false);
                }
                else
                {
                    SetYIndex(newChannel);
                    GetYAxisSetting().LinkScaleAndRangeToRTDataItem(GetRealtimeData()[GetYIndex()], false);
                }
                for (int i = 0; i < indexAxis.Count; i++)
                {
                    double value = i * (end - start) / (indexAxis.Count - 1) + start;
                    indexAxis[i] = Math.Round(value, GraphicsHelpers.GetDecimalPlaces(GetRealtimeData()[newChannel].GetResolution()));
                }
                if (GetAxisAt(Selection.ActivePosition) == Axis.X)
                    GetXAxisSetting().GetList().setFromList(indexAxis);
                else
                    GetYAxisSetting().GetList().setFromList(indexAxis);
                RefreshTable();
            })));
        }

        paste.Show(this, new Point(e.X, e.Y));
    }

    private void OnHeaderDoubleClick(object sender, EventArgs e)
    {
        EditAxisPoint(sender, null);
    }

    /// <summary>
    /// DeselectHeaders runs first so the offered edits apply only to data cells.
    /// </summary>
    private void OnCellRightMouseUp(object sender, MouseEventArgs e)
    {
        DeselectHeaders();
        ContextMenuStrip paste = new ContextMenuStrip();
        if (GetRowCount() > 1)
        {
            paste.Items.Add(new ToolStripMenuItem(StringLookup.GetString(-766281861), ImageResources.GetBitmap30(), new EventHandler(SetSelectedValue)));
        }
        if (GetRowCount() > 1)
        {
            paste.Items.Add(new ToolStripMenuItem(StringLookup.GetString(-766281970), ImageResources.GetBitmap52(), new EventHandler(AddOffset_Click)));
            paste.Items.Add(new ToolStripMenuItem(StringLookup.GetString(-766281961), ImageResources.GetBitmap52(), new EventHandler(AddPercent_Click)));
        }
        ToolStripMenuItem interpolateX = new ToolStripMenuItem(StringLookup.GetString(-766281924), ImageResources.GetBitmap68(), new EventHandler(InterpolateX));
        ToolStripMenuItem interpolateY = new ToolStripMenuItem(StringLookup.GetString(-766281761), ImageResources.GetBitmap69(), new EventHandler(InterpolateY));
        ToolStripMenuItem interpolateBoth = new ToolStripMenuItem(StringLookup.GetString(-766281744), ImageResources.GetBitmap67(), new EventHandler(InterpolateBoth));
        interpolateX.Enabled = false;
        interpolateY.Enabled = false;
        interpolateBoth.Enabled = false;
        // The interpolate items mirror Interpolate's own check: one rectangle at least three cells
        // along the axis, and both directions for the combined item.
        if (Selection.GetSelectionRegion().Count == 1)
        {
            if (Selection.GetSelectionRegion()[0].ColumnsCount >= 3)
                interpolateX.Enabled = true;
            if (Selection.GetSelectionRegion()[0].RowsCount >= 3)
                interpolateY.Enabled = true;
            interpolateBoth.Enabled = interpolateX.Enabled && interpolateY.Enabled;
        }
        paste.Items.Add(interpolateX);
        if (GetRowCount() > 1)
        {
            paste.Items.Add(interpolateY);
            paste.Items.Add(interpolateBoth);
        }

        if (HasHistory())
        {
            ToolStripMenuItem cb = new ToolStripMenuItem(StringLookup.GetString(-766281827), ImageResources.GetBitmap49());
            ToolStripMenuItem cbGlobal = new ToolStripMenuItem(StringLookup.GetString(-765995513), ImageResources.GetBitmap5(), new EventHandler(NumChartElements));
            // Scale 0 belongs to the global item; the others are 1, 2, 4, 8, 16 and 32, and the
            // current scale is checked.
            if (GetHistoryScale() == 0)
                cbGlobal.Checked = true;
            cb.DropDownItems.Add(cbGlobal);

            int x = 1;
            for (int i = 0; i < 6; i++)
            {
                ToolStripMenuItem cy = new ToolStripMenuItem(x.ToString() + StringLookup.GetString(-765986662), ImageResources.GetBitmap5(), new EventHandler(NumChartElements));
                if (GetHistoryScale() == x)
                    cy.Checked = true;
                cb.DropDownItems.Add(cy);
                x *= 2;
            }
            paste.Items.Add(cb);
        }

        if (allowTableOptions)
        {
            ToolStripMenuItem palette = new ToolStripMenuItem(StringLookup.GetString(-766281820), ImageResources.GetBitmap6());
            palette.DropDownItems.Add(new ToolStripMenuItem(StringLookup.GetString(-766200107), ImageResources.GetBitmap5(), new EventHandler(CompactIcon_Click)));
            palette.DropDownItems.Add(new ToolStripMenuItem(StringLookup.GetString(-766281654), ImageResources.GetBitmap5(), new EventHandler(NormalIcon_Click)));
            paste.Items.Add(palette);
        }

        // Smooth writes off and stepped writes on through SetInterpolating; the checks show the
        // current state.
        if (GetInterpolationSetting() != null)
        {
            ToolStripMenuItem interpolation = new ToolStripMenuItem(StringLookup.GetString(-766281645), ImageResources.GetBitmap83());
            ToolStripMenuItem smooth = new ToolStripMenuItem(StringLookup.GetString(-766281614), ImageResources.GetBitmap48(), new EventHandler((s, a) =>
            {
                SetInterpolating(false);
                MarkDirty();
            }));
            smooth.Checked = !IsInterpolating();
            interpolation.DropDownItems.Add(smooth);
            ToolStripMenuItem stepped = new ToolStripMenuItem(StringLookup.GetString(-766281707), ImageResources.GetBitmap83(), new EventHandler(DeleteIcon_Click));
            stepped.Checked = IsInterpolating();
            interpolation.DropDownItems.Add(stepped);
            paste.Items.Add(interpolation);
        }

        // Loads only this grid's settings from a file, matched by name. It does nothing when the
        // settings handler forces complete saves with encryption, refuses encrypted files and asks
        // for confirmation before loading and rebuilding the grid.
        paste.Items.Add(new ToolStripMenuItem(StringLookup.GetString(-766281532), ImageResources.GetBitmap57(), new EventHandler((s, a) =>
        {
            if (GetSettingsHandler().GetForceCompleteSaveEncryption())
                return;
            List<string> names = new List<string>();
            AddSettingName(GetColumnCountSetting(), ref names);
            AddSettingName(GetRowCountSetting(), ref names);
            AddSettingName(GetXIndexSetting(), ref names);
            AddSettingName(GetYIndexSetting(), ref names);
            AddSettingName(GetTableSetting(), ref names);
            AddSettingName(GetXAxisSetting(), ref names);
            AddSettingName(GetYAxisSetting(), ref names);
            OpenFileDialog openDialog = new OpenFileDialog();
            openDialog.Filter = StringLookup.GetString(-766282451);
            openDialog.Title = StringLookup.GetString(-766282250);
            if (openDialog.ShowDialog() == DialogResult.OK)
            {
                if (openDialog.FileName != string.Empty)
                {
                    if (ECUSettingsHandler.isEncryptedFile(openDialog.FileName))
                    {
                        MessageBoxHelper.ShowMessage(StringLookup.GetString(-766282323), string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Asterisk, string.Empty, string.Empty, string.Empty, null, null, null);
                        return;
                    }
                    if (MessageBoxHelper.ShowMessage(StringLookup.GetString(-766282158), StringLookup.GetString(-766282239), MessageBoxButtons.OKCancel, MessageBoxIcon.Asterisk, string.Empty, string.Empty, string.Empty, null, null, null) == DialogResult.OK)
                    {
                        GetSettingsHandler().LoadSelectedSettingsFromFile(openDialog.FileName, names);
                        RefreshTable();
                    }
                }
            }
        })));

        paste.Show(this, new Point(e.X, e.Y));
    }

    private void OnHKeyDown(object sender, EventArgs e)
    {
        InterpolateX(null, null);
    }

    /// <summary>
    /// Refits the size when the parent resizes, since the width is capped by the parent's width.
    /// </summary>
    private void Parent_SizeChanged(object sender, EventArgs e)
    {
        DataChangedFunction();
    }
}
