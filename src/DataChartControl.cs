/*
 * A WinForms control that draws logged channel data in a column of stacked plot areas, with a
 * strip above them and, when a comparison log is loaded, a scroll bar. Repaints are batched:
 * RequestRepaint only raises repaintPending, and a 33 ms timer turns that flag into one
 * Invalidate. The horizontal view is a data index (scrollPosition) plus a zoom in pixels per
 * second. The visible time span is the first plot area's width divided by that zoom.
 * LayoutPlotAreas must therefore have filled plotAreaBounds, and ActiveLog must be set, before any
 * scroll or span method runs.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;
using FenleLin.Dialogs;
using FenleLin.ECUCom;
using FenleLin.Controls.LogPlotControl;

public sealed partial class DataChartControl : UserControl
{
    /// <summary>
    /// Windows message id for the horizontal mouse wheel, caught in WndProc while
    /// horizontalWheelEnabled is true.
    /// </summary>
    private const int WM_MOUSEHWHEEL = 0x020E;

    private static List<Color> ColorPalette = new List<Color>();

    private bool modified = false;

    public ECUFreezeFrameDataHandler Surface = null;

    public ECUAutoTune DataApi = null;

    public ECUSettingsHandler EcuSettings = null;

    public ECURealtimeDataHandler RealtimeData = null;

    /// <summary>
    /// Seventeen factors running down from 1.0 to 0.2 in steps of 0.05.
    /// </summary>
    private static readonly double[] ScaleFactors = new double[17]
    {
        1.0, 0.95, 0.9, 0.85, 0.8, 0.75, 0.7, 0.65, 0.6, 0.55,
        0.5, 0.45, 0.4, 0.35, 0.3, 0.25, 0.2
    };

    /// <summary>
    /// Holds the plot area count and the channel bindings; GetPlotAreaCount and PlotSeries read
    /// through whatever setup is currently assigned here.
    /// </summary>
    public LogPageGraphSetup PageSetup = new LogPageGraphSetup();

    private bool horizontalWheelEnabled = true;

    private List<Bitmap> ChannelBitmaps = new List<Bitmap>();

    /// <summary>
    /// Returned and replaced as the page title by GetPageTitle and SetPageTitle.
    /// </summary>
    private string NoDataText = "DefaultPage";

    private bool fitToWindow = true;

    /// <summary>
    /// Stays true until the first LoadData call, which makes the body of LoadData run only once.
    /// </summary>
    private bool PaintedOnce = true;

    private FilePlotLogHandler CompareLog = null;

    private decimal CompareOffset = 0.0m;

    private Bitmap PlotImage = null;

    private FenleLin.Controls.LogPlotControl.ILogPlotDataHandler Log = null;

    private Color plotColor;

    /// <summary>
    /// Set by RequestRepaint and cleared by the repaint timer, so many requests within one 33 ms
    /// tick produce a single Invalidate.
    /// </summary>
    private bool repaintPending;

    public FenleLin.Controls.FenleLinLogPlotControl.HightlightOperators Comparison = FenleLin.Controls.FenleLinLogPlotControl.HightlightOperators.LESSTHAN;

    public double ConditionValue = 2000.0;

    public int SampleCount = 61;

    private Font DetailFont = new Font("Arial", 6.75f);

    private Font LabelFont = new Font("Arial", 8f);

    private Font strikeoutFont = new Font("Arial", 8f, FontStyle.Strikeout);

    private Font NameFont = new Font("Arial", 8f, FontStyle.Bold);

    private Font disabledFont = new Font("Arial", 8f, FontStyle.Strikeout);

    private Font TimeFont = new Font("Arial", 6.75f);

    /// <summary>
    /// Horizontal zoom; SetPixelsPerSecond keeps it at 1 or more, so GetVisibleTimeSpan never
    /// divides by zero.
    /// </summary>
    private double pixelsPerSecond = 80.0;

    /// <summary>
    /// Index of the first visible sample, kept within range by SetScrollPosition.
    /// </summary>
    private int scrollPosition = 0;

    /// <summary>
    /// One rectangle per plot area, rebuilt by LayoutPlotAreas; the width of entry 0 sets the
    /// visible time span.
    /// </summary>
    private List<Rectangle> plotAreaBounds = new List<Rectangle>();

    /// <summary>
    /// Whole rectangle that contains all plot areas. Not the same field as PlotBounds, which is the
    /// strip above them.
    /// </summary>
    private Rectangle plotBounds = new Rectangle(0, 0, 0, 0);

    private Rectangle ButtonBounds = new Rectangle(0, 0, 0, 0);

    /// <summary>
    /// Stays empty unless a comparison log is set; otherwise it is an 8 px strip under the top
    /// strip.
    /// </summary>
    private Rectangle ScrollBarBounds = new Rectangle(0, 0, 0, 0);

    private Rectangle PlotBounds = new Rectangle(0, 0, 0, 0);

    private List<ChannelMetadata> seriesList = new List<ChannelMetadata>();

    public int HighlightChannel = -1;

    private bool ForceRender = true;

    private Rectangle LastLegendBounds = new Rectangle(-1, -1, -1, -1);

    private Stopwatch FrameTimer = new Stopwatch();

    private int LabelChannel = -1;

    public bool HasSelectedChannel = false;

    public bool FollowLatest = false;

    public int CursorIndex = 0;

    private int ReferenceFrame = 0;

    /// <summary>
    /// Raised together with IsResized whenever the scroll index changes, and by LoadData for file
    /// logs.
    /// </summary>
    private bool BitmapDirty = false;

    private bool IsResized = false;

    private bool IsFileLog = false;

    private bool LabelBelow = false;

    private int dragStartX = 0;

    private int hoverX = 0;

    private int cursorStep = 0;

    private long tickCounter = 0L;

    private int deletedPlotArea = 0;

    private System.Windows.Forms.Timer slowTimer = new System.Windows.Forms.Timer();

    private System.Windows.Forms.Timer animationTimer = new System.Windows.Forms.Timer();

    private System.Windows.Forms.Timer repaintTimer = new System.Windows.Forms.Timer();

    private int currentPageIndex = -1;

    private int lastHoverIndex = -1;

    private Point MouseLocation = new Point(0, 0);

    private Timer dragTimer;

    private Point dragLocation = new Point(0, 0);

    private Point mouseDownLocation = new Point(0, 0);

    private int dragOffset = 0;

    private bool ignoreMouse = false;

    private bool cursorVisible = false;

    private bool isAnimating = false;

    private bool isDraggingRightHandle = false;

    private int minVisibleIndex = 0;

    private int leftHandleStart = 0;

    private DateTime lastMouseMoveTime = DateTime.Now;

    private double lastZoom;

    private int RangeStart = 0;

    private int RangeEnd = 0;

    private float keyRepeatScale = 1f;

    private bool hasPendingClick = false;

    private int changeCount;

    private bool selectionChanged = false;

    private EventHandler selectionHandler = null;

    private bool allowZoom = false;

    private bool allowPan = false;

    private bool isSynced;

    private DateTime lastClickTime = DateTime.MinValue;

    private LogPageManager pageManager;

    private IContainer components;

    public List<string> Labels = new List<string>();

    public List<List<int>> AreaDataIndexes = new List<List<int>>();

    public List<LogPageGraphSetup> GraphSetups = new List<LogPageGraphSetup>();

    private string currentPageName = "Graph";

    public string Description = string.Empty;

    private int selectedPoint = -1;

    public DataChartControl()
    {
        InitializeComponent();
        // OptimizedDoubleBuffer with AllPaintingInWmPaint removes separate background erasing, and
        // ResizeRedraw repaints the whole control on every size change.
        SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.UserMouse | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
        // Also runs LayoutPlotAreas, so plotAreaBounds holds two entries even before the control
        // is first resized.
        SetPlotAreaCount(2);
        SetPlotColor(Color.Green);
        // Appends thirteen colors to the static palette that ReassignSeries passes to every new
        // LogPlotSeries.
        ColorPalette.Add(Color.FromArgb(207, 0, 0));
        ColorPalette.Add(Color.FromArgb(0, 207, 138));
        ColorPalette.Add(Color.FromArgb(165, 0, 207));
        ColorPalette.Add(Color.FromArgb(207, 110, 0));
        ColorPalette.Add(Color.FromArgb(0, 193, 207));
        ColorPalette.Add(Color.FromArgb(207, 0, 138));
        ColorPalette.Add(Color.FromArgb(207, 165, 0));
        ColorPalette.Add(Color.FromArgb(0, 138, 207));
        ColorPalette.Add(Color.FromArgb(207, 0, 55));
        ColorPalette.Add(Color.FromArgb(193, 207, 0));
        ColorPalette.Add(Color.FromArgb(0, 83, 207));
        ColorPalette.Add(Color.FromArgb(83, 207, 0));
        ColorPalette.Add(Color.FromArgb(0, 28, 207));
        // The 100 ms timer drives OnTriggerTick and the 33 ms timer drives OnHoverTick; both start
        // at once.
        slowTimer.Interval = 100;
        slowTimer.Tick += OnTriggerTick;
        slowTimer.Enabled = true;
        animationTimer.Interval = 33;
        animationTimer.Tick += OnHoverTick;
        animationTimer.Enabled = true;
        repaintTimer.Interval = 33;
        repaintTimer.Tick += (object sender, EventArgs e) =>
        {
            if (!repaintPending)
            {
                return;
            }
            repaintPending = false;
            Invalidate();
        };
        repaintTimer.Enabled = true;
        // Created with a 10 ms interval but left disabled, so OnDragTimerTick runs only after
        // other code enables it.
        dragTimer = new System.Windows.Forms.Timer();
        dragTimer.Interval = 10;
        dragTimer.Tick += OnDragTimerTick;
    }

    public bool GetModified()
    {
        return modified;
    }

    public void SetModified(bool value)
    {
        modified = value;
    }

    public LogPageGraphSetup GetPageSetup()
    {
        return PageSetup;
    }

    public void SetPageSetup(LogPageGraphSetup setup)
    {
        PageSetup = setup;
    }

    public int GetPlotAreaCount()
    {
        return GetPageSetup().PlotAreaCount;
    }

    public void SetPlotAreaCount(int count)
    {
        GetPageSetup().PlotAreaCount = count;
        // Layout is redone immediately because plotAreaBounds must hold one rectangle per area.
        LayoutPlotAreas();
    }

    [Browsable(false)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public List<LogPlotSeries> PlotSeries
    {
        get
        {
            return GetPageSetup().ChannelBindings;
        }
        set
        {
            GetPageSetup().ChannelBindings = value;
        }
    }

    protected override void WndProc(ref Message m)
    {
        if (horizontalWheelEnabled && m.Msg == WM_MOUSEHWHEEL)
        {
            // The wheel delta is the high word of WParam read as a signed 16-bit value; for
            // example 0x00780000 gives 120 and 0xFF880000 gives -120.
            int delta = (short)(m.WParam.ToInt64() >> 16);
            HandleHorizontalWheel(delta);
            // The result is cleared, but the message still reaches base.WndProc afterwards.
            m.Result = IntPtr.Zero;
        }
        base.WndProc(ref m);
    }

    private void HandleHorizontalWheel(int delta)
    {
        // Turns a horizontal wheel step into a simulated pointer event. The press point is placed
        // at the top-left of PlotBounds and the pointer X is half the delta, so one 120 notch
        // becomes 60.
        mouseDownLocation = new Point(PlotBounds.X, PlotBounds.Y);
        HandlePointer(new Point(delta / 2, 4), false, true);
    }

    public string GetPageTitle()
    {
        return NoDataText;
    }

    public void SetPageTitle(string title)
    {
        NoDataText = title;
        RequestRepaint();
    }

    /// <summary>
    /// Replaces every binding of one plot area. Removal runs backwards so that removing an item
    /// does not skip the next one. Each index is then added to ChannelBindings if the log reports
    /// the channel as valid, and to SecondaryBindings otherwise.
    /// </summary>
    public static void ReassignSeries(LogPageGraphSetup setup, FenleLin.Controls.LogPlotControl.ILogPlotDataHandler log, List<int> dataIndexes, int plotArea)
    {
        for (int i = setup.ChannelBindings.Count - 1; i >= 0; i--)
        {
            if (setup.ChannelBindings[i].Settings.PlotArea == plotArea)
            {
                setup.ChannelBindings.Remove(setup.ChannelBindings[i]);
            }
        }
        foreach (int dataIndex in dataIndexes)
        {
            if (log.IsChValid(dataIndex))
            {
                setup.ChannelBindings.Add(new LogPlotSeries(dataIndex, plotArea, log, ColorPalette));
            }
            else
            {
                setup.SecondaryBindings.Add(new LogPlotSeries(dataIndex, plotArea, log, ColorPalette));
            }
        }
    }

    /// <summary>
    /// Collects the data index of every series drawn in the given area, in list order; this mirrors
    /// what ReassignSeries builds.
    /// </summary>
    public static List<int> GetDataIndexes(List<LogPlotSeries> series, int plotArea)
    {
        List<int> result = new List<int>();
        foreach (LogPlotSeries item in series)
        {
            if (item.Settings.PlotArea == plotArea)
            {
                result.Add(item.Settings.DataIndex);
            }
        }
        return result;
    }

    [Browsable(false)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public FenleLin.Controls.LogPlotControl.ILogPlotDataHandler ActiveLog
    {
        get
        {
            return Log;
        }
        set
        {
            // A null assignment is ignored and the previous log stays active.
            if (value == null)
            {
                return;
            }
            Log = value;
        }
    }

    public bool GetFitToWindow()
    {
        return fitToWindow;
    }

    public void SetFitToWindow(bool value)
    {
        fitToWindow = value;
    }

    public Color GetPlotColor()
    {
        return plotColor;
    }

    public void SetPlotColor(Color color)
    {
        plotColor = color;
    }

    /// <summary>
    /// Only the first call has any effect: it asks for a repaint and, for a file log, marks the
    /// cached bitmap as needing a rebuild.
    /// </summary>
    public void LoadData()
    {
        if (PaintedOnce)
        {
            PaintedOnce = false;
            RequestRepaint();
            if (Log is FilePlotLogHandler)
            {
                BitmapDirty = true;
                IsResized = true;
            }
        }
    }

    private void RequestRepaint()
    {
        repaintPending = true;
    }

    /// <summary>
    /// Applies one highlight operator to a sample against the threshold using exact double
    /// comparisons, so EQUAL matches only identical values.
    /// </summary>
    private bool Compare(double value, FenleLin.Controls.FenleLinLogPlotControl.HightlightOperators op, double threshold)
    {
        if (op == FenleLin.Controls.FenleLinLogPlotControl.HightlightOperators.EQUAL)
        {
            // An unknown operator gives false.
            return value == threshold;
        }
        if (op == FenleLin.Controls.FenleLinLogPlotControl.HightlightOperators.NOTEQUAL)
        {
            return value != threshold;
        }
        if (op == FenleLin.Controls.FenleLinLogPlotControl.HightlightOperators.GREATERTHAN)
        {
            return value > threshold;
        }
        if (op == FenleLin.Controls.FenleLinLogPlotControl.HightlightOperators.LESSTHAN)
        {
            return value < threshold;
        }
        if (op == FenleLin.Controls.FenleLinLogPlotControl.HightlightOperators.GRATHEROREQUAL)
        {
            return value >= threshold;
        }
        if (op == FenleLin.Controls.FenleLinLogPlotControl.HightlightOperators.LESSORQEUAL)
        {
            return value <= threshold;
        }
        return false;
    }

    public double GetPixelsPerSecond()
    {
        return pixelsPerSecond;
    }

    /// <summary>
    /// Values below 1, including negative infinity, become 1. Positive infinity falls back to the
    /// default of 80 pixels per second.
    /// </summary>
    public void SetPixelsPerSecond(double value)
    {
        if (1.0 > value)
        {
            pixelsPerSecond = 1.0;
        }
        else if (double.IsInfinity(value))
        {
            pixelsPerSecond = 80.0;
        }
        else
        {
            pixelsPerSecond = value;
        }
    }

    private int GetScrollPosition()
    {
        return scrollPosition;
    }

    /// <summary>
    /// The bitmap flags are raised whenever the requested index differs from the current one, even
    /// if clamping leaves the position unchanged. The index is then clamped so that the last page
    /// fills the view. For example, in a 100 s log with a 10 s view, maxStart is the sample at 90
    /// s, and any later request snaps back to it.
    /// </summary>
    private void SetScrollPosition(int index)
    {
        if (index != scrollPosition)
        {
            IsResized = true;
            BitmapDirty = true;
        }
        if (0 > index)
        {
            scrollPosition = 0;
            return;
        }
        if (index >= Log.DataLength)
        {
            index = Log.DataLength - 1;
        }
        decimal d = Log.GetAccumulatedTime(Log.DataLength - 1);
        int maxStart = Log.FindDataPtFromTime(d - (decimal)GetVisibleTimeSpan());
        if (0 > maxStart)
        {
            maxStart = 0;
        }
        if (index > maxStart)
        {
            scrollPosition = maxStart;
        }
        else
        {
            scrollPosition = index;
        }
    }

    /// <summary>
    /// Returns the sample at the scroll start time plus half the visible span. With a 10 s view
    /// that starts at 40 s, that is the sample at 45 s.
    /// </summary>
    private int GetLastVisibleIndex()
    {
        decimal startTime = Log.GetAccumulatedTime(GetScrollPosition());
        return Log.FindDataPtFromTime(startTime + (decimal)(GetVisibleTimeSpan() * 0.5));
    }

    /// <summary>
    /// Centers the given sample. If it lies at 50 s and the view spans 10 s, scrolling starts at
    /// the sample found for 45 s, and SetScrollPosition then clamps that start.
    /// </summary>
    private void ScrollToIndex(int index)
    {
        decimal startTime = Log.GetAccumulatedTime(index) - (decimal)(GetVisibleTimeSpan() * 0.5);
        SetScrollPosition(Log.FindDataPtFromTime(startTime));
    }

    /// <summary>
    /// For example, an 800 px wide first area at 80 pixels per second shows 10 s.
    /// </summary>
    private double GetVisibleTimeSpan()
    {
        return (double)plotAreaBounds[0].Width / GetPixelsPerSecond();
    }

    /// <summary>
    /// Gives minus the comparison log's last timestamp plus one, so a log ending at 30 s yields
    /// -29. It requires CompareLog to be set.
    /// </summary>
    private decimal GetFileTimeOffset()
    {
        decimal result = 0.0m;
        result -= CompareLog.GetAccumulatedTime(CompareLog.DataLength - 1) - 1m;
        return result;
    }

    private decimal GetLogEndTime()
    {
        return Log.GetAccumulatedTime(Log.DataLength - 1) - 1m;
    }

    protected override void OnResize(EventArgs e)
    {
        base.OnResize(e);
        IsResized = true;
        LayoutPlotAreas();
    }

    /// <summary>
    /// Stacks the layout from the top. First the strip: 70 px at y = 2 when panning is allowed,
    /// otherwise 8 px at y = 5. Next comes the optional 8 px comparison scroll bar. The plot
    /// rectangle takes what remains, leaving 5 px plus a bottom reserve of 20 px, or 30 px with a
    /// comparison log. A 400 px high control without pan or comparison gives a plot height of 400 -
    /// 18 - 5 - 20 = 357.
    /// </summary>
    private void LayoutPlotAreas()
    {
        Rectangle clientRectangle = ClientRectangle;
        plotAreaBounds.Clear();
        int y = 2;
        int bottomReserve = 20;
        int left = 5;
        int top;
        if (GetAllowPan())
        {
            top = 70;
            PlotBounds = new Rectangle(left, y, clientRectangle.Width - 12, top);
            y += top + 5;
        }
        else
        {
            top = 8;
            y += 3;
            PlotBounds = new Rectangle(left, y, clientRectangle.Width - 12, top);
            y += top + 5;
        }
        if (CompareLog == null)
        {
            ScrollBarBounds = new Rectangle(0, 0, 0, 0);
        }
        else
        {
            ScrollBarBounds = new Rectangle(left, y, clientRectangle.Width - 12, 8);
            y += 13;
        }
        if (CompareLog != null)
        {
            bottomReserve += 10;
        }
        Rectangle rectangle = new Rectangle(left, y, clientRectangle.Width - 14, clientRectangle.Height - y - 5 - bottomReserve);
        int spacing = 0;
        int margin = 4;
        int minHeight = 50;
        int available = rectangle.Height - spacing * (GetPlotAreaCount() - 1);
        available = Math.Max(available, 0);
        int[] seriesCounts = new int[GetPlotAreaCount()];
        int totalSeries = 0;
        int area;
        for (area = 0; area < GetPlotAreaCount(); area++)
        {
            seriesCounts[area] = PlotSeries.Count((LogPlotSeries c) => c.Settings.PlotArea == area);
            totalSeries += seriesCounts[area];
        }
        int[] heights = new int[GetPlotAreaCount()];
        for (int i = 0; i < GetPlotAreaCount(); i++)
        {
            // Both branches give 50, so every area starts from the same minimum height whether or
            // not it has series.
            heights[i] = ((seriesCounts[i] > 0) ? minHeight : minHeight);
        }
        int total = heights.Sum();
        // When the minimums do not fit, they are scaled down and floored, and the pixels lost to
        // rounding go one each to the first areas. For example, 100 px over three areas gives 33
        // each, plus 1 for area 0.
        if (total > available)
        {
            double scale = (double)available / (double)total;
            for (int j = 0; j < GetPlotAreaCount(); j++)
            {
                heights[j] = (int)Math.Floor((double)heights[j] * scale);
            }
            int remainder = available - heights.Sum();
            for (int k = 0; remainder > 0 && k < GetPlotAreaCount(); k++, remainder--)
            {
                heights[k]++;
            }
            total = heights.Sum();
        }
        int extra = available - total;
        int[] finalHeights = (int[])heights.Clone();
        // In this mode spare height is shared in proportion to each area's series count, and the
        // leftover pixels go to the largest fractional shares. With 100 spare px and counts 1 and
        // 2, the shares are 33.3 and 66.7, which become 33 and 66; the final pixel goes to area 1.
        if (FollowLatest && totalSeries > 0)
        {
            if (extra > 0 && totalSeries > 0)
            {
                double[] fractions = new double[GetPlotAreaCount()];
                int distributed = 0;
                for (int n = 0; n < GetPlotAreaCount(); n++)
                {
                    double share = (double)extra * ((double)seriesCounts[n] / (double)totalSeries);
                    int whole = (int)Math.Floor(share);
                    finalHeights[n] += whole;
                    distributed += whole;
                    fractions[n] = share - (double)whole;
                }
                int leftover = extra - distributed;
                if (leftover > 0)
                {
                    int[] order = Enumerable.Range(0, GetPlotAreaCount()).OrderByDescending((int index) => fractions[index]).ToArray();
                    for (int l = 0; l < leftover; l++)
                    {
                        finalHeights[order[l % order.Length]]++;
                    }
                }
            }
            plotAreaBounds.Clear();
            int areaTop = rectangle.Top;
            int areaIndex = 0;
            while (areaIndex < GetPlotAreaCount())
            {
                int slot = finalHeights[areaIndex];
                // Each slot loses the 4 px margin as a gap below its area, and areas follow one
                // another with no spacing.
                int height = Math.Max(0, slot - margin);
                Rectangle item = new Rectangle(rectangle.Left, areaTop, rectangle.Width, height);
                plotAreaBounds.Add(item);
                areaTop += slot + spacing;
                areaIndex++;
            }
        }
        else
        {
            // Splits the height equally with a floor of 50 px, even if that overflows the
            // rectangle. A 357 px rectangle with two areas gives slots of 178 px: areas 174 px
            // high at offsets 0 and 178.
            for (int m = 0; m < GetPlotAreaCount(); m++)
            {
                int height = rectangle.Height / GetPlotAreaCount();
                if (50 > height)
                {
                    height = 50;
                }
                Rectangle areaRect = new Rectangle(rectangle.Left, rectangle.Top + height * m, rectangle.Width, height - 4);
                plotAreaBounds.Add(areaRect);
            }
        }
        // Saved last, so it describes the space the areas were fitted into, not their total
        // height.
        plotBounds = rectangle;
    }

    /// <summary>
    /// When GetAllowZoom is false the colors are a light theme; otherwise the background is black,
    /// the grid dark and the text white.
    /// </summary>
    private Color GetBackgroundColor()
    {
        if (!GetAllowZoom())
        {
            return Color.WhiteSmoke;
        }
        return Color.FromArgb(0, 0, 0);
    }

    private Color GetGridColor()
    {
        if (!GetAllowZoom())
        {
            return Color.FromArgb(220, 220, 220);
        }
        return Color.FromArgb(32, 32, 32);
    }

    private Color GetForeColor()
    {
        if (!GetAllowZoom())
        {
            return Color.Black;
        }
        return Color.White;
    }

    /// <summary>
    /// In fit-to-window mode this is the last sample; otherwise it is CursorIndex, and a cursor
    /// beyond the data falls back to 0. With an empty log in fit-to-window mode the result is -1.
    /// </summary>
    private int GetCurrentIndex()
    {
        int index = 0;
        if (GetFitToWindow())
        {
            index = Log.DataLength - 1;
        }
        else
        {
            index = CursorIndex;
        }
        if (index >= Log.DataLength)
        {
            index = 0;
        }
        return index;
    }

    /// <summary>
    /// The absolute cross product equals the perpendicular distance to the infinite line through
    /// both points multiplied by the segment length. Points beyond either end can therefore match,
    /// and radius is compared against that product. For the line from (0,0) to (10,0) and the point
    /// (5,2), the value is 20.
    /// </summary>
    private static bool IsPointNearLine(PointF point, PointF lineStart, PointF lineEnd, float radius)
    {
        float distance = Math.Abs((lineStart.Y - point.Y) * (lineEnd.X - lineStart.X) - (lineStart.X - point.X) * (lineEnd.Y - lineStart.Y));
        return distance < radius;
    }
}
