/*
 * Draws a horizontal strip of equal-width tiles, one for each entry of the setup's RTValues list.
 * Each tile shows one ECU realtime channel as a single value, a linear bar, an arc gauge or an
 * analog dial, and the user can reorder, add, remove and configure tiles. Events from the realtime
 * handler trigger repaints through Invalidate, and every sixth update also appends tiles for
 * channels that the warning source reports. OnPaint lays out each tile with GetRect and dispatches
 * on the tile's type; the analog dial needs DrawAnalogGaugeMarkers to fill the shared marker lists
 * before the hatches are drawn. The mouse handlers share selectedIndex, insertBefore and
 * dragIndex, which GetActiveRectIndex and the context menu set before the menu actions read them.
 */
using FenleLin.Controls.LogPlotControl;
using FenleLin.Dialogs;
using FenleLin.ECUCom;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;

public sealed class LogPlotGraph : UserControl
{
    /// <summary>
    /// Holds the tile list. Displays() returns setup.RTValues itself, so every add, remove and
    /// reorder below changes the setup object directly.
    /// </summary>
    private LogPageGraphSetup setup;
    StringFormat leftFormat = new StringFormat();
    StringFormat centerFormat = new StringFormat();
    /// <summary>
    /// Filled by DrawAnalogGaugeMarkers and read straight afterwards by DrawAnalogGauge in the same
    /// paint, one (point, point) pair per hatch line.
    /// </summary>
    private List<(PointF, PointF)> smallMarkers = new List<(PointF, PointF)>();
    private List<(PointF, PointF)> largeMarkers = new List<(PointF, PointF)>();
    public List<int> SelectedChannels;
    private int cellPadding;
    private int cornerRadius;
    private int borderWidth;
    /// <summary>
    /// Index of the tile under a left-button drag, or -1 when no drag is in progress; it follows
    /// the tile as it moves.
    /// </summary>
    private int dragIndex = -1;
    private bool showLabels;
    private Color penColor;
    private Color backgroundColor;
    private Color textColor;
    /// <summary>
    /// Optional source of warnings: its indexes are turned into new tiles, and its limit check
    /// switches a tile's value text to the highlight brush.
    /// </summary>
    public CaltaVex.IWarningLevelInterface ChannelSource;
    /// <summary>
    /// Flipped every 250 ms by HighlightTimer_Tick. Only paints that happen while it is true show
    /// an over-limit value in red, which makes it blink.
    /// </summary>
    private bool highlightOn;
    /// <summary>
    /// Maps the filter menu text to a sample count. Clicked items are looked up again by their
    /// text, so the key must equal the menu caption.
    /// </summary>
    private Dictionary<string, int> filterOptions = new Dictionary<string, int>();
    private ECURealtimeDataHandler realtimeData;
    private ECUSettingsHandler settingsHandler;
    /// <summary>
    /// Counts realtime updates so that the warning scan in OnRealtimeUpdate runs on one update in
    /// six.
    /// </summary>
    private int updateCounter;
    /// <summary>
    /// Set by the connect and disconnect events. Over-limit highlighting is only evaluated while it
    /// is true.
    /// </summary>
    private bool connected;
    private Pen separatorPen;
    private Brush highlightBrush;
    private Brush backgroundBrush;
    /// <summary>
    /// Set by GetActiveRectIndex: true when the last hit was on the left half of a tile. Drag and
    /// insert both read it.
    /// </summary>
    private bool insertBefore;
    /// <summary>
    /// Tile that the context-menu actions (settings, delete, filter, insert position) apply to. It
    /// is set on right-click, and set to 0 when the click misses every tile.
    /// </summary>
    private int selectedIndex;
    private IContainer components;

    /// <summary>
    /// Wraps a setup. If the setup has no tiles yet, it seeds eleven defaults into the setup
    /// itself: one analog gauge with range 0–7000 and ten single values with the full int range.
    /// </summary>
    public LogPlotGraph(LogPageGraphSetup graphSetup) : this()
    {
        SetSetup(graphSetup);
        if (GetSetup().RTValues.Count < 1)
        {
            GetSetup().RTValues = new List<RTValueDisplay>
            {
                new RTValueDisplay(61, 0, 7000, RTValueDisplay.DisplayType.AnalogGauge),
                new RTValueDisplay(20, int.MinValue, int.MaxValue, RTValueDisplay.DisplayType.SingleValue),
                new RTValueDisplay(19, int.MinValue, int.MaxValue, RTValueDisplay.DisplayType.SingleValue),
                new RTValueDisplay(5, int.MinValue, int.MaxValue, RTValueDisplay.DisplayType.SingleValue),
                new RTValueDisplay(18, int.MinValue, int.MaxValue, RTValueDisplay.DisplayType.SingleValue),
                new RTValueDisplay(79, int.MinValue, int.MaxValue, RTValueDisplay.DisplayType.SingleValue),
                new RTValueDisplay(63, int.MinValue, int.MaxValue, RTValueDisplay.DisplayType.SingleValue),
                new RTValueDisplay(64, int.MinValue, int.MaxValue, RTValueDisplay.DisplayType.SingleValue),
                new RTValueDisplay(60, int.MinValue, int.MaxValue, RTValueDisplay.DisplayType.SingleValue),
                new RTValueDisplay(21, int.MinValue, int.MaxValue, RTValueDisplay.DisplayType.SingleValue),
                new RTValueDisplay(39, int.MinValue, int.MaxValue, RTValueDisplay.DisplayType.SingleValue)
            };
        }
    }

    /// <summary>
    /// The style flags give owner-drawn, double-buffered painting that repaints on resize, so the
    /// strip redraws fully without flicker.
    /// </summary>
    public LogPlotGraph()
    {
        InitializeComponent();
        SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.SupportsTransparentBackColor | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
        SetCellPadding(4);
        SetCornerRadius(10);
        SetBorderWidth(1);
        leftFormat.Alignment = StringAlignment.Near;
        leftFormat.LineAlignment = StringAlignment.Center;
        centerFormat.Alignment = StringAlignment.Center;
        centerFormat.LineAlignment = StringAlignment.Center;
        SetPenColor(Color.FromArgb(61, 61, 61));
        SetBackgroundColor(Color.Turquoise);
        SetTextColor(Color.White);
        SetShowLabels(true);

        // The timer is kept only by its Tick subscription. It toggles the highlight flag but does
        // not invalidate, so the blink appears at the pace of realtime repaints.
        Timer highlightTimer = new Timer();
        highlightTimer.Tick += HighlightTimer_Tick;
        highlightTimer.Interval = 250;
        highlightTimer.Enabled = true;

        // Four filter choices whose captions come from the string table, mapped to sample counts
        // of 1, 6, 12 and 24.
        filterOptions.Add(StringLookup.GetString(-765999985), 1);
        filterOptions.Add(StringLookup.GetString(-765999974), 6);
        filterOptions.Add(StringLookup.GetString(-765999980), 12);
        filterOptions.Add(StringLookup.GetString(-765999967), 24);

        // The separator pen is built once from the pen colour and border width as they stand here.
        // It must therefore come after the setters above.
        separatorPen = new Pen(GetPenColor(), GetBorderWidth());
        highlightBrush = new SolidBrush(Color.Red);
    }

    /// <summary>
    /// Live view of the setup's tile list, not a copy.
    /// </summary>
    public List<RTValueDisplay> Displays()
    {
        return GetSetup().RTValues;
    }

    public LogPageGraphSetup GetSetup()
    {
        return setup;
    }

    public void SetSetup(LogPageGraphSetup value)
    {
        setup = value;
    }

    public int GetCellPadding()
    {
        return cellPadding;
    }

    public void SetCellPadding(int value)
    {
        cellPadding = value;
    }

    public int GetCornerRadius()
    {
        return cornerRadius;
    }

    public void SetCornerRadius(int value)
    {
        cornerRadius = value;
    }

    public int GetBorderWidth()
    {
        return borderWidth;
    }

    public void SetBorderWidth(int value)
    {
        borderWidth = value;
    }

    public bool GetShowLabels()
    {
        return showLabels;
    }

    public void SetShowLabels(bool value)
    {
        showLabels = value;
    }

    public Color GetPenColor()
    {
        return penColor;
    }

    public void SetPenColor(Color value)
    {
        penColor = value;
    }

    public Color GetBackgroundColor()
    {
        return backgroundColor;
    }

    public void SetBackgroundColor(Color value)
    {
        backgroundColor = value;
    }

    public Color GetTextColor()
    {
        return textColor;
    }

    public void SetTextColor(Color value)
    {
        textColor = value;
    }

    /// <summary>
    /// Alternates the highlight phase on each tick. The next paint reads the phase.
    /// </summary>
    private void HighlightTimer_Tick(object sender, EventArgs e)
    {
        if (highlightOn)
        {
            highlightOn = false;
            return;
        }
        highlightOn = true;
    }

    public ECURealtimeDataHandler GetRealtimeData()
    {
        return realtimeData;
    }

    /// <summary>
    /// Subscribes this control to the handler's update, availability and connection events. Passing
    /// null only clears the field and leaves the control showing its "no data" message.
    /// </summary>
    public void SetRealtimeData(ECURealtimeDataHandler value)
    {
        realtimeData = value;
        if (realtimeData is null)
            return;

        realtimeData.UpdateEvent += OnRealtimeUpdate;
        realtimeData.DisconnectedEvent += OnEcuDisconnected;
        realtimeData.ConnectedEvent += OnEcuConnected;
        // Availability changes go through the same counter and repaint path as value updates.
        realtimeData.ItemAvailabilityUpdateEvent += OnRealtimeUpdate;
    }

    public ECUSettingsHandler GetSettingsHandler()
    {
        return settingsHandler;
    }

    public void SetSettingsHandler(ECUSettingsHandler value)
    {
        settingsHandler = value;
    }

    /// <summary>
    /// Repaints on every update. On every sixth call the counter runs 0→1…5, the sixth sees
    /// previousCount 5 &gt; 4 and resets to 0, and the warning scan runs.
    /// </summary>
    private void OnRealtimeUpdate(object sender, EventArgs e)
    {
        int previousCount;

        previousCount = updateCounter;

        updateCounter = previousCount + 1;
        if (previousCount > 4)
        {
            updateCounter = 0;

            if (ChannelSource is not null)
            {
                // Each channel with a warning that has no tile yet gets a SingleValue tile
                // appended at the end. Channels that already have a tile are skipped, so repeated
                // warnings don't duplicate tiles.
                foreach (var i in ChannelSource.GetListOfIndexesWithWarnings())
                {
                    if (!Displays().Any(display => display.Channel == i))
                    {
                        Displays().Add(new RTValueDisplay(i, int.MinValue, int.MaxValue, RTValueDisplay.DisplayType.SingleValue));
                    }
                }
            }
        }

        Invalidate();
    }

    private void OnEcuDisconnected(object sender, EventArgs e)
    {
        connected = false;
        Invalidate();
    }

    private void OnEcuConnected(object sender, EventArgs e)
    {
        connected = true;
        Invalidate();
    }

    /// <summary>
    /// Runs the connected handler without a live event, so highlighting is evaluated without a
    /// connection.
    /// </summary>
    public void SimulateConnected()
    {
        OnEcuConnected(null, EventArgs.Empty);
    }

    /// <summary>
    /// Binary-searches the largest point size in [minSize, maxSize] whose measured text fits inside
    /// rect. If nothing fits the result is minSize. The result is a new Font except on the early
    /// return, so callers compare references before disposing the base font.
    /// </summary>
    public static Font FitFont(Graphics gg, string text, Font baseFont, Rectangle rect, TextFormatFlags flags, float minSize, float maxSize)
    {
        // Empty text or a zero-sized area returns the caller's own font unchanged.
        if (string.IsNullOrEmpty(text) || rect.Width <= 0 || rect.Height <= 0)
            return baseFont;

        float lo = minSize, hi = maxSize;

        // Halves the interval until it is 0.25 pt or less. For 4–200 the width 196 needs ten
        // halvings (196/1024 ≈ 0.19).
        while (hi - lo > 0.25f)
        {
            var mid = (lo + hi) / 2f;

            using (var testFont = new Font(baseFont.FontFamily, mid, baseFont.Style, GraphicsUnit.Point))
            {
                var sz = TextRenderer.MeasureText(gg, text, testFont, rect.Size, flags);

                // lo only ever holds a size that fitted, or the starting minSize, so it is the
                // safe answer when the loop ends.
                if (sz.Width <= rect.Width && sz.Height <= rect.Height)
                    lo = mid;
                else
                    hi = mid;
            }
        }

        return new Font(baseFont.FontFamily, lo, baseFont.Style, GraphicsUnit.Point);
    }

    /// <summary>
    /// Shrinks a font from startSize until the measured width plus 2 px is under maxPixelWidth. It
    /// returns a new Font that the caller must dispose.
    /// </summary>
    private Font FitCaptionFontToWidth(string family, float startSize, FontStyle style, string text, int maxPixelWidth, Graphics x)
    {
        Font test = null;

        while (true)
        {
            test = new Font(family, startSize, style);
            var sz = x.MeasureString(text, test);
            if (maxPixelWidth > (int)sz.Width + 2)
                return test;

            // Steps are coarse above 12 pt and finer below. Starting from 18 it tries 18, 17.5, …,
            // 12.5, 12, 11.75, …
            if (startSize > 12)
                startSize -= .5f;
            else
                startSize -= .25f;

            // Stops once the next size would be 2 pt or less and returns the last font tried, even
            // if that font is still too wide. Example: 2.25 fails, the size drops to 2, and the
            // 2.25 font is returned.
            if (2 >= startSize)
                return test;

            test.Dispose();
        }
    }

    /// <summary>
    /// Tile rectangle used for drawing and hit tests. Displays must be non-empty because the width
    /// is divided by the count.
    /// </summary>
    private Rectangle GetRect(int j)
    {
        // Multiplying before dividing spreads rounding across tiles. At width 800 with 4 tiles, X
        // starts at 0, 200, 400, 600 and each width is 198.
        var per = j * ClientRectangle.Width / Displays().Count;
        var width = ClientRectangle.Width / Displays().Count - 2;
        Rectangle rect = new Rectangle(per + 1, 0, width, ClientRectangle.Height - 1);
        // Padding is split between the sides: with padding 4 the width drops by 4 and X moves
        // right by 2.
        rect.Width -= GetCellPadding();
        rect.X += GetCellPadding() / 2;
        // Integer division makes a border of 1 give 0, so nothing is inflated. A border of 2 gives
        // -1, which shrinks the rect by 2 px on each side.
        int num = -GetBorderWidth() / 2;
        rect.Inflate(num * 2, num * 2);

        return rect;
    }

    /// <summary>
    /// Full, unpadded slot of tile j. Only its right edge is used, to place the separator line.
    /// </summary>
    private Rectangle GetControlRect(int j)
    {
        var per = j * ClientRectangle.Width / Displays().Count;
        var width = ClientRectangle.Width / Displays().Count;
        return new Rectangle(per, 0, width, ClientRectangle.Height);
    }

    protected override void OnPaint(PaintEventArgs e)
    {
        base.OnPaint(e);

        // The background brush is rebuilt on every paint so that a changed background colour takes
        // effect.
        backgroundBrush?.Dispose();
        backgroundBrush = new SolidBrush(GetBackgroundColor());
        e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;

        // Without a realtime handler, only a centred message on the background colour is drawn.
        if (realtimeData is null)
        {
            e.Graphics.FillRectangle(backgroundBrush, ClientRectangle);
            e.Graphics.DrawString(StringLookup.GetString(-766280259), Font, Brushes.White, ClientRectangle, centerFormat);
            return;
        }

        int j = 0;
        foreach (var i in Displays())
        {
            Rectangle rect = GetRect(j);
            // Rounded outline built from four arcs whose bounding squares are cornerRadius on a
            // side. Linear gauges clip their fill to it.
            var path = new GraphicsPath();

            Rectangle rectCopy = rect;
            GraphicsPath pathCopy = path;
            pathCopy.AddArc(rectCopy.X + rectCopy.Width - GetCornerRadius(), rectCopy.Y, GetCornerRadius(), GetCornerRadius(), 270, 90);
            pathCopy.AddArc(rectCopy.X + rectCopy.Width - GetCornerRadius(), rectCopy.Y + rectCopy.Height - GetCornerRadius(), GetCornerRadius(), GetCornerRadius(), 0, 90);
            pathCopy.AddArc(rectCopy.X, rectCopy.Y + rectCopy.Height - GetCornerRadius(), GetCornerRadius(), GetCornerRadius(), 90, 90);
            pathCopy.AddArc(rectCopy.X, rectCopy.Y, GetCornerRadius(), GetCornerRadius(), 180, 90);
            pathCopy.CloseFigure();

            int itemChannel = i.Channel;
            realtimeData[itemChannel].GetFullLabel();
            if (!string.IsNullOrEmpty(realtimeData[itemChannel].GetTextValue()))
            {
                realtimeData[itemChannel].GetTextValue();
            }

            // By default the value text uses the tile's own text colour; the fill brush only
            // differs when a highlight applies.
            SolidBrush buttonTextColor = new SolidBrush(i.GetTextColor());
            Brush buttonFillColor = buttonTextColor;

            if (connected)
            {
                var value = realtimeData[itemChannel];
                value.FormatCurrentValue();
                value.GetAverageDisplayValue();

                // The value is drawn red only when connected, in the highlight phase, and above
                // the limit that ChannelSource reports for the displayed value.
                if (ChannelSource is not null && highlightOn && ChannelSource.IsAboveLimit(itemChannel, value.GetDisplayValue()))
                    buttonFillColor = highlightBrush;
            }

            // Unknown display types fall back to the single-value rendering.
            switch (i.Type)
            {
                case RTValueDisplay.DisplayType.SingleValue:
                    DrawRT(e.Graphics, buttonTextColor, rect, path, realtimeData[itemChannel], i, buttonFillColor);
                    break;
                case RTValueDisplay.DisplayType.AnalogGauge:
                    DrawAnalogGauge(e.Graphics, buttonTextColor, rect, realtimeData[itemChannel], i, buttonFillColor);
                    break;
                case RTValueDisplay.DisplayType.ArcGauge:
                    DrawArcGauge(e.Graphics, buttonTextColor, rect, realtimeData[itemChannel], i, buttonFillColor);
                    break;
                case RTValueDisplay.DisplayType.LinearGauge:
                    DrawLinearGauge(e.Graphics, buttonTextColor, rect, path, realtimeData[itemChannel], i, buttonFillColor);
                    break;
                default:
                    DrawRT(e.Graphics, buttonTextColor, rect, path, realtimeData[itemChannel], i, buttonFillColor);
                    break;
            }

            // Separators go between tiles only, 4 px short of the top and bottom, so the last tile
            // has none on its right.
            if (j < Displays().Count - 1)
            {
                Rectangle rectControl = GetControlRect(j);
                Point point1 = new Point(rectControl.Right, rectControl.Y + 4);
                Point point2 = new Point(rectControl.Right, rectControl.Bottom - 4);
                e.Graphics.DrawLine(separatorPen, point1, point2);
            }

            buttonTextColor.Dispose();
            path.Dispose();
            j++;
        }
    }

    /// <summary>
    /// Horizontal bar whose length is the averaged value's share of the tile's effective range,
    /// with the current value as text below the caption.
    /// </summary>
    private void DrawLinearGauge(Graphics g, Brush buttonTextColor, Rectangle rect, GraphicsPath path, EcuParameter item, RTValueDisplay dt, Brush buttonFillColor)
    {
        Rectangle cR = new Rectangle(rect.X, rect.Y, rect.Width, rect.Height);

        // Scaling
        var sb = dt.GetEffectiveRange(item);
        // Example: range 0–7000 with an average of 3500 gives 0.5, which on a 200 px tile is a 100
        // px bar. Values outside the range are clamped to an empty or full bar.
        double frac = (item.GetAverageDisplayValue() - sb.Item1) / (sb.Item2 - sb.Item1);
        frac = Math.Max(0, Math.Min(1, frac));

        // Fill rectangle
        Rectangle fillRect = new Rectangle(cR.X, cR.Y, (int)(cR.Width * frac), cR.Height);
        Pen fillPen = new Pen(dt.GetColor());
        Region previousClip = g.Clip;
        // Clipping to the rounded outline keeps the square bar inside the tile's corners. The
        // previous clip is saved first and restored afterwards so that the text is not clipped.
        g.SetClip(path);
        using (var fillBrush = new SolidBrush(dt.GetColor()))
        {
            g.FillRectangle(fillBrush, fillRect);
        }
        g.Clip = previousClip;
        previousClip.Dispose();
        fillPen.Dispose();

        // Bottom value
        Rectangle rC = new Rectangle(cR.Location, cR.Size);
        rC.Y = (cR.Y - rC.Height);

        string s1 = item.FormatCurrentValue() ?? string.Empty;
        // The starting size is 10% of the tile height. FitFont then adjusts it to the area below
        // the 14 px caption band.
        Font nmObFont = new(StringLookup.GetString(-766021353), cR.Height * 0.1f, FontStyle.Bold);
        Rectangle r2 = rect;
        r2.Y += GetBorderWidth();
        r2.X += 4;
        r2.Width = rect.Width - 4;
        r2.Height = 14;

        Rectangle r3bottom = rect;
        r3bottom.Y += (r2.Height + 2);
        r3bottom.Height = rect.Height - r3bottom.Y;
        Font fittedFont = FitFont(g, s1, nmObFont, r3bottom, TextFormatFlags.Bottom, 4f, 200f);
        // The base font is disposed only when FitFont returned a different object, so a single
        // font is never disposed twice.
        if (fittedFont != nmObFont)
            nmObFont.Dispose();
        nmObFont = fittedFont;
        g.DrawString(s1, nmObFont, buttonFillColor, r3bottom, centerFormat);
        nmObFont.Dispose();

        // Top caption
        string value = item.GetFullLabel();
        // A non-empty text value replaces the channel label as the caption, in this and every
        // other renderer.
        if (!string.IsNullOrEmpty(item.GetTextValue()))
            value = item.GetTextValue();

        Font valueFont = FitCaptionFontToWidth(StringLookup.GetString(-766021353), 8f, FontStyle.Regular, value, rect.Width - 8, g);
        DrawCaption(g, item, rect, buttonTextColor, valueFont, value);
        valueFont.Dispose();
    }

    // Draw top caption
    private void DrawCaption(Graphics g, EcuParameter item, Rectangle rect, Brush buttonTextColor, Font valueFont,
        string value)
    {
        // Caption band: 14 px high, one border width below the top, inset 4 px, left-aligned and
        // vertically centred.
        Rectangle r2 = rect;
        r2.Y += GetBorderWidth();
        r2.X += 4;
        r2.Width = rect.Width - 4;
        r2.Height = 14;
        g.DrawString(value, valueFont, buttonTextColor, r2, leftFormat);
    }

    /// <summary>
    /// Ring-style gauge: a 270° black track with a coloured arc swept in proportion to the value,
    /// and the value text centred in the square.
    /// </summary>
    private void DrawArcGauge(Graphics g, Brush buttonTextColor, Rectangle rect, EcuParameter item,
                               RTValueDisplay dt, Brush buttonFillColor)
    {
        // Make a square from the smallest dimension
        Rectangle r1 = new Rectangle(rect.X, rect.Y, rect.Width, rect.Height);
        // Uses the largest square centred in the tile. A 200×120 tile gives a 120 px square at
        // X+40.
        int inc = Math.Min(r1.Width, r1.Height);
        r1.Width = inc;
        r1.Height = inc;
        r1.X = rect.X + (rect.Width - r1.Width) / 2;
        r1.Y = rect.Y + (rect.Height - r1.Height) / 2;

        Rectangle r2 = new Rectangle(r1.Location, r1.Size);
        // Insets the track by 7.5% on each side, so that the 10%-wide pen stays inside the square.
        r2.Inflate((int)(inc * -0.075f), (int)(inc * -0.075f));

        inc = Math.Min(r2.Width, r2.Height);

        var factor = inc * 0.1f;
        using (Pen blackPen = new Pen(Color.Black, factor))
        {
            // GDI+ angles run clockwise from the +x axis, so the track starts at the lower left
            // (135°), passes over the top and ends at the lower right (45°).
            g.DrawArc(blackPen, r2, 135, 270);
        }

        // value arc
        var sb = dt.GetEffectiveRange(item);
        double frac = (item.GetAverageDisplayValue() - sb.Item1) / (sb.Item2 - sb.Item1);
        frac = Math.Max(0, Math.Min(1, frac));

        // Example: a fraction of 0.25 gives a 67.5° coloured arc from the start of the track.
        double sweep = frac * 270.0;
        using (Pen valuePen = new Pen(dt.GetColor(), factor))
        {
            g.DrawArc(valuePen, r2, 135, (float)sweep);
        }

        // Bottom value
        var s1 = item.FormatCurrentValue() ?? string.Empty;
        SizeF sNameSize = g.MeasureString(s1, Font);

        // The value font starts at 18 pt and must fit inside the track, less the pen width on both
        // sides.
        Font bFont = FitCaptionFontToWidth(StringLookup.GetString(-766021353), 18f, FontStyle.Bold, s1, r2.Width - ((int)factor * 2), g);

        // Top caption
        string value = item.GetFullLabel();
        if (!string.IsNullOrEmpty(item.GetTextValue()))
            value = item.GetTextValue();

        Font valueFont = FitCaptionFontToWidth(StringLookup.GetString(-766021353), 8f, FontStyle.Regular, value, rect.Width - 8, g);
        DrawCaption(g, item, rect, buttonTextColor, valueFont, value);

        // draw bottom text
        Rectangle r3bottom = r1;
        // These two lines recompute the same position, so the value text is centred in the whole
        // gauge square.
        r3bottom.Y = rect.Y + (rect.Height - r1.Height) / 2;
        r3bottom.X = rect.X + (rect.Width - r1.Width) / 2;

        g.DrawString(s1, bFont, buttonFillColor, r3bottom, centerFormat);
        bFont.Dispose();
        valueFont.Dispose();
    }

    /// <summary>
    /// Round dial: black face, red rim, 33 small and 9 large hatches with scale labels, a needle
    /// for the value, an optional second needle for a target channel, then the caption and the
    /// value text.
    /// </summary>
    private void DrawAnalogGauge(Graphics g, Brush buttonTextColor, Rectangle rect, EcuParameter item,
                                  RTValueDisplay dt, Brush buttonFillColor)
    {
        // Top caption
        string value = item.GetFullLabel();
        if (!string.IsNullOrEmpty(item.GetTextValue()))
            value = item.GetTextValue();

        Font valueFont = FitCaptionFontToWidth(StringLookup.GetString(-766021353), 8f, FontStyle.Regular, value, rect.Width - 8, g);

        // Calculate space for the whole graphic (avoid top caption)
        Rectangle fullArea = new Rectangle(rect.X, rect.Y + valueFont.Height, rect.Width, rect.Height - valueFont.Height);

        // Outer square rectangle (gauge)
        Rectangle outer = new Rectangle(fullArea.X, fullArea.Y, fullArea.Width, fullArea.Height);

        // Scale and make square
        int inc = Math.Min(outer.Width, outer.Height);
        // If there is no room left below the caption, the caption font is disposed and nothing is
        // drawn.
        if (inc < 1)
        {
            valueFont.Dispose();
            return;
        }

        outer.Inflate((int)(inc * -0.05), (int)(inc * -0.05));

        // Make square
        outer.Width = inc;
        outer.Height = inc;
        // The dial is a square of side inc, centred in the area below the caption.
        outer.X = fullArea.X + (fullArea.Width - outer.Width) / 2;
        outer.Y = fullArea.Y + (fullArea.Height - outer.Height) / 2;

        // Inner square rectangle (gauge, outer rim)
        Rectangle copyRect = new Rectangle(outer.Location, outer.Size);
        // The face is inset 7.5% on each side. From here on inc is the face size, which sets the
        // pen widths and the needle length.
        copyRect.Inflate((int)(inc * -0.075f), (int)(inc * -0.075f));
        inc = Math.Min(copyRect.Width, copyRect.Height);

        Rectangle cRtop = new Rectangle(outer.Location, outer.Size);
        cRtop.Height = (outer.Height - copyRect.Height);
        cRtop.Y = outer.Bottom - cRtop.Height;

        // Bottom text area
        Rectangle cRbot = new Rectangle(copyRect.Location, copyRect.Size);
        // Value box: 15% of the face high and 50% wide, centred, with its top 1.5 box heights
        // above the face bottom. For a 200 px face it is 100×30 at Bottom−45.
        cRbot.Height = (int)(copyRect.Height * 0.15f);
        cRbot.Width = (int)(copyRect.Height * 0.5f);
        cRbot.X = copyRect.X + (copyRect.Width - cRbot.Width) / 2;
        cRbot.Y = copyRect.Bottom - (int)(cRbot.Height * 1.5);

        // draw gauge background
        g.FillEllipse(Brushes.Black, copyRect);

        // draw outer ring
        using (Pen tPen = new Pen(Color.Red, GetBorderWidth()))
        {
            // The rim pen width follows the control's border width, not the dial size.
            g.DrawEllipse(tPen, copyRect);
        }

        // labels and markers
        DrawAnalogGaugeMarkers(dt, item, copyRect, g);

        // Marker hatches, computed by DrawAnalogGaugeMarkers
        using (Pen smallPen = new Pen(Color.White, inc * 0.01f))
        {
            // Hatch widths scale with the face: 1% of its size for small hatches and 1.5% for
            // large.
            foreach ((PointF InnerS, PointF OuterS) in smallMarkers)  // Small markers
                g.DrawLine(smallPen, InnerS.X, InnerS.Y, OuterS.X, OuterS.Y);
        }
        using (Pen largePen = new Pen(Color.White, inc * 0.015f))
        {
            foreach ((PointF InnerL, PointF OuterL) in largeMarkers)  // Large markers
                g.DrawLine(largePen, InnerL.X, InnerL.Y, OuterL.X, OuterL.Y);
        }

        // Needle
        DrawNeedle(g, item, dt, inc, copyRect, dt.GetColor());

        // Target
        if (dt.TargetChannel != -1)
        {
            // A TargetChannel of -1 means no target. Otherwise that channel's averaged value is
            // drawn as a second needle in the target colour, scaled with this tile's range.
            EcuParameter targetItem = realtimeData[dt.TargetChannel];

            DrawNeedle(g, targetItem, dt, inc, copyRect, dt.GetTargetColor());
        }

        // Top caption
        DrawCaption(g, item, rect, buttonTextColor, valueFont, value);

        string bottomText = item.FormatCurrentValue() ?? string.Empty;
        // The value font starts at 10% of the face size and is then fitted to the value box.
        Font bottomFont = new Font(StringLookup.GetString(-766021353), inc * 0.1f);

        Font fittedFont = FitFont(g, bottomText, bottomFont, cRbot, TextFormatFlags.Bottom, 4f, 200f);
        if (fittedFont != bottomFont)
            bottomFont.Dispose();
        bottomFont = fittedFont;
        g.DrawString(bottomText, bottomFont, buttonFillColor, cRbot, centerFormat);
        bottomFont.Dispose();
        valueFont.Dispose();
    }

    /// <summary>
    /// Draws a line from the centre towards the value's angle on the 270° dial. It uses the same
    /// angles and clamping as the markers, so the needle lines up with the scale.
    /// </summary>
    private static void DrawNeedle(Graphics g, EcuParameter item, RTValueDisplay dt, int size, Rectangle copyRect, Color needleColor)
    {
        using (Pen p = new Pen(needleColor, size * 0.02f))
        {
            const float x1_deg = 135.0f;
            // The needle sweeps from 135° to 405°, which is 45° past one full turn, that is the
            // lower right.
            float x2_deg = 270.0f + x1_deg;

            var sB = dt.GetEffectiveRange(item);
            double frac = (item.GetAverageDisplayValue() - sB.Item1) / (sB.Item2 - sB.Item1);
            frac = Math.Max(0, Math.Min(1, frac));
            // Example: a fraction of 0.5 gives 270°, where cos is 0 and sin is −1, so with screen
            // y pointing down the needle points straight up.
            double rads = (x1_deg + frac * (x2_deg - x1_deg)) * (float)Math.PI / 180.0;

            // The tip stops 10% of the size short of the half-size. For a size of 200 that is 100
            // − 20 = 80 px from the centre.
            int inset = (int)(size * 0.1);
            int needleStart = 0;

            g.DrawLine(
                p,
                GraphicsHelpers.RectangleCenterX(copyRect) + (float)Math.Cos(rads) * (size / 2 - inset),
                GraphicsHelpers.RectangleCenterY(copyRect) + (float)Math.Sin(rads) * (size / 2 - inset),
                GraphicsHelpers.RectangleCenterX(copyRect) + (float)Math.Cos(rads) * needleStart,
                GraphicsHelpers.RectangleCenterY(copyRect) + (float)Math.Sin(rads) * needleStart
                );
        }
    }

    // Computes the marker lines and draws the scale labels
    private void DrawAnalogGaugeMarkers(RTValueDisplay dt, EcuParameter item, Rectangle copyRect, Graphics g)
    {
        // Clearing first is required: both lists are fields, and without this each paint would add
        // another set of hatches.
        smallMarkers.Clear();
        largeMarkers.Clear();

        // Scaling
        int divisions = 4; // small markers per label step
        int labels = 8;
        // 8 label steps of 4 subdivisions each give 32 intervals, so 33 small hatches including
        // both ends.
        int totalMarkers = labels * divisions;

        float x1_deg = 135.0f;
        float x2_deg = 270.0f + x1_deg;

        var sb = dt.GetEffectiveRange(item);

        int inc = Math.Min(copyRect.Width, copyRect.Height);
        if (inc < 1)
            return;

        // Integer halving comes first. A face of 200 gives an outer radius of 95, small hatches
        // 9.5 long, and large hatches twice that after the doubling below.
        float radiusOut = (inc / 2) * 0.95f;
        float radiusIn = radiusOut * 0.2f;
        radiusIn *= .5f;

        // Calculate marker points
        for (int j = 0; j < totalMarkers + 1; j++)
        {
            // The range terms cancel, so this reduces to j/32 and the small hatches are always
            // evenly spaced whatever the range. Every fourth one falls on a label position.
            double f = (((double)j / (double)(totalMarkers)) * (sb.Item2 - sb.Item1) + sb.Item1 - sb.Item1) / (sb.Item2 - sb.Item1);
            f = Math.Max(0, Math.Min(1, f));
            double rads = (x1_deg + (f * (x2_deg - x1_deg))) * (float)Math.PI / 180.0;

            float outerArc_x = GraphicsHelpers.RectangleCenterX(copyRect) + (float)Math.Cos(rads) * radiusOut;
            float outerArc_y = GraphicsHelpers.RectangleCenterY(copyRect) + (float)Math.Sin(rads) * radiusOut;
            float innerArc_x = GraphicsHelpers.RectangleCenterX(copyRect) + (float)Math.Cos(rads) * (radiusOut - radiusIn);
            float innerArc_y = GraphicsHelpers.RectangleCenterY(copyRect) + (float)Math.Sin(rads) * (radiusOut - radiusIn);
            // Pairs are stored as (outer point, inner point). The drawing loop only joins the two
            // points, so the order does not matter.
            smallMarkers.Add((
                new PointF(outerArc_x, outerArc_y),
                new PointF(innerArc_x, innerArc_y)
                ));
        }

        // Labels and large marker points
        radiusIn *= 2;

        // Scale label font: 5% of the face size, disposed in the finally block even if drawing
        // throws.
        Font scaleFont = new Font(StringLookup.GetString(-766021353), inc * 0.05f);
        try
        {
            for (int j = 0; j <= labels; j++)
            {
                double ratio = (double)j / (double)labels;

                // Label value at step j. For a range of 0–7000, j = 4 gives 3500 at 270°, the top
                // of the dial.
                double textValue = sb.Item1 + ratio * (sb.Item2 - sb.Item1);

                double rad = (x1_deg + ratio * (x2_deg - x1_deg)) * Math.PI / 180.0;
                float outerArc_x = GraphicsHelpers.RectangleCenterX(copyRect);
                float outerArc_y = GraphicsHelpers.RectangleCenterY(copyRect);
                float outerM_x = outerArc_x + (float)(Math.Cos(rad) * radiusOut);
                float outerM_y = outerArc_y + (float)(Math.Sin(rad) * radiusOut);
                float innerM_x = outerArc_x + (float)(Math.Cos(rad) * (radiusOut - radiusIn));
                float innerM_y = outerArc_y + (float)(Math.Sin(rad) * (radiusOut - radiusIn));
                largeMarkers.Add((
                    new PointF(outerM_x, outerM_y),
                    new PointF(innerM_x, innerM_y)
                    ));

                // MarkerScaling divides the label values only, for example to show smaller numbers
                // on a wide range. The needle and hatches still use the unscaled values.
                textValue = textValue / dt.MarkerScaling;
                string strV = string.Format(StringLookup.GetString(-766280098), textValue);
                SizeF size = g.MeasureString(strV, scaleFont);

                // Go to correct radius position
                float labelRadius = radiusOut * 0.8f - radiusIn;
                // Labels sit inside the large hatches, at 0.8 of the outer radius minus the hatch
                // length (76 − 19 = 57 px for a face of 200). Subtracting half the measured size
                // centres each label on that point.
                float textX = outerArc_x + (float)(Math.Cos(rad) * labelRadius) - size.Width / 2f;
                float textY = outerArc_y + (float)(Math.Sin(rad) * labelRadius) - size.Height / 2f;

                g.DrawString(strV, scaleFont, Brushes.White, textX, textY);
            }
        }
        finally
        {
            scaleFont.Dispose();
        }
    }

    private void DrawProgressBar(PaintEventArgs e, Brush dataText, Rectangle rect, GraphicsPath path,
                                 List<int> expressionChannels, Brush actualBrush)
    {
        Rectangle cRect = new Rectangle(rect.X, rect.Y, rect.Width, rect.Height);

        int inc = Math.Min(cRect.Width, cRect.Height);

        cRect.Width = inc;
        cRect.Height = inc;
        cRect.X = rect.X + (rect.Width - cRect.Width) / 2;
        cRect.Y = rect.Y + (rect.Height - cRect.Height) / 2;

        Rectangle r1 = new Rectangle(cRect.Location, cRect.Size);
        r1.Inflate((int)(inc * -0.075f), (int)(inc * -0.075f));

        inc = Math.Min(r1.Width, r1.Height);

        var size = inc * 0.02f;
        r1.Y = cRect.Top + (int)(size / 1.5);

        foreach (var channel in expressionChannels)
            realtimeData[channel].GetTextValue();
    }

    /// <summary>
    /// Plain tile: caption in the 14 px band, with the formatted current value below it in the
    /// largest bold size up to 18 pt that fits the width.
    /// </summary>
    private void DrawRT(Graphics g, Brush buttonTextColor, Rectangle rect,
                         GraphicsPath path, EcuParameter item, RTValueDisplay dt, Brush buttonFillColor)
    {
        string name = item.GetFullLabel();
        if (!string.IsNullOrEmpty(item.GetTextValue()))
            name = item.GetTextValue();

        Font nmObFont = FitCaptionFontToWidth(StringLookup.GetString(-766021353), 8f, FontStyle.Regular, name, rect.Width - 8, g);

        var s1 = item.FormatCurrentValue() ?? string.Empty;

        // The value font may use the whole tile width less the border on both sides, while the
        // caption leaves 8 px.
        Font bFont = FitCaptionFontToWidth(StringLookup.GetString(-766021353), 18f, FontStyle.Bold, s1, rect.Width - GetBorderWidth() * 2, g);

        Rectangle r2 = rect;
        r2.Y += GetBorderWidth();
        r2.X += 4;
        r2.Width = rect.Width - 4;
        r2.Height = 14;

        g.DrawString(name, nmObFont, buttonTextColor, r2, leftFormat);

        // The value area starts 2 px below the caption band and runs to the bottom of the tile.
        Rectangle r3 = rect;
        r3.Y += (r2.Height + 2);
        r3.Height = rect.Height - r3.Y;

        // The value uses the fill brush, so it turns red when highlighted while the caption keeps
        // the text colour.
        g.DrawString(s1, bFont, buttonFillColor, r3, centerFormat);
        nmObFont.Dispose();
        bFont.Dispose();
    }

    /// <summary>
    /// Returns the tile under the point, or -1. The padding gaps between tiles count as misses. A
    /// hit also records which half was hit in insertBefore, and a miss leaves insertBefore
    /// unchanged.
    /// </summary>
    private int GetActiveRectIndex(Point clientMouse)
    {
        for (int i = 0; i < Displays().Count; i++)
        {
            Rectangle rect = GetRect(i);
            if (rect.Contains(clientMouse))
            {
                // Example: a tile at X 2, 194 px wide, has its midpoint at 99, so x = 100 counts
                // as the right half and sets insertBefore to false.
                if (clientMouse.X > rect.X + rect.Width / 2)
                    insertBefore = false;
                else
                    insertBefore = true;
                return i;
            }
        }
        return -1;
    }

    /// <summary>
    /// A right-click builds a fresh menu each time. Insert is always offered, while settings and
    /// delete are only offered over a tile.
    /// </summary>
    protected override void OnMouseClick(MouseEventArgs e)
    {
        base.OnMouseClick(e);

        if (e.Button == MouseButtons.Right)
        {
            var activeRectIndex = GetActiveRectIndex(e.Location);

            var cms = new ContextMenuStrip();

            var insertItem = new ToolStripMenuItem(StringLookup.GetString(-766280084))
            {
                Image = ImageResources.GetBitmap64()
            };
            insertItem.Click += InsertItemOnClick;
            cms.Items.Add(insertItem);

            if (activeRectIndex != -1)
            {
                selectedIndex = activeRectIndex;
                var activeValue = Displays()[selectedIndex];

                if (activeValue != null)
                {
                    var settingsItem = new ToolStripMenuItem(StringLookup.GetString(-765999850) + realtimeData[activeValue.Channel].GetFullLabel())
                    {
                        Image = ImageResources.GetBitmap78()
                    };
                    // The lambda captures the tile object rather than its index, and looks the
                    // index up again on OK, so a drag in between still updates the right tile.
                    settingsItem.Click += (_sender, _e) =>
                    {
                        var displayForm = new RTValueDisplayForm(activeValue, realtimeData);
                        if (DialogShadowHelper.ShowShadowedDialog(displayForm, null, 15, 0.5, 2, null, true) == DialogResult.OK)
                        {
                            var index = Displays().IndexOf(activeValue);

                            // Copies the edited values into the existing tile and applies its
                            // filter as the channel's sample count, so the averaging matches the
                            // new setting.
                            Displays()[index].CopyFrom(displayForm.GetValueDisplay());
                            realtimeData[Displays()[index].Channel].SetSampleCount(Displays()[index].Filter);

                            Invalidate();
                        }
                    };

                    var deleteItem = new ToolStripMenuItem(StringLookup.GetString(-766280065) + realtimeData[activeValue.Channel].GetFullLabel())
                    {
                        Image = ImageResources.GetBitmap20()
                    };
                    deleteItem.Click += DeleteItemOnClick;

                    cms.Items.Add(settingsItem);
                    cms.Items.Add(deleteItem);
                }
            }
            else
            {
                // A click outside every tile makes the first tile the target of later menu
                // actions.
                selectedIndex = 0;
            }

            cms.Show(this, new Point(e.X, e.Y));
        }
    }

    protected override void OnMouseDown(MouseEventArgs e)
    {
        base.OnMouseDown(e);
        if (e.Button == MouseButtons.Left)
        {
            // Records which tile the drag starts on, or -1 when the press misses every tile.
            dragIndex = GetActiveRectIndex(e.Location);
        }
    }

    protected override void OnMouseUp(MouseEventArgs e)
    {
        base.OnMouseUp(e);
        if (e.Button == MouseButtons.Left)
        {
            dragIndex = -1;
        }
    }

    /// <summary>
    /// Moves the dragged tile one step at a time. It only moves once the cursor reaches the far
    /// half of another tile, which stops it flipping back and forth at a boundary.
    /// </summary>
    protected override void OnMouseMove(MouseEventArgs e)
    {
        base.OnMouseMove(e);
        if (e.Button != MouseButtons.Left || dragIndex == -1)
            return;

        int targetIndex = GetActiveRectIndex(e.Location);
        if (targetIndex == -1)
            return;

        // Moving right requires the right half of the target tile, and moving left requires the
        // left half.
        if (targetIndex > dragIndex)
        {
            if (!insertBefore)
            {
                // dragIndex is moved to the new index so that the same tile keeps following the
                // cursor.
                MoveDisplay(dragIndex, targetIndex);
                Invalidate();
                dragIndex = targetIndex;
            }
        }
        else if (dragIndex > targetIndex && insertBefore)
        {
            MoveDisplay(dragIndex, targetIndex);
            Invalidate();
            dragIndex = targetIndex;
        }
    }

    /// <summary>
    /// Removes, then inserts at toIndex in the shortened list. [A,B,C,D] with 0→2 gives [B,C,A,D],
    /// and with 3→1 gives [A,D,B,C].
    /// </summary>
    private void MoveDisplay(int fromIndex, int toIndex)
    {
        RTValueDisplay display = Displays()[fromIndex];
        Displays().RemoveAt(fromIndex);
        Displays().Insert(toIndex, display);
    }

    /// <summary>
    /// Appends one item per filter option to the given menu and ticks the one that matches the
    /// selected tile's current sample count. Existing items are not removed.
    /// </summary>
    public void BuildFilterMenu(ref ToolStripMenuItem intFilter)
    {
        foreach (var kLog in filterOptions)
        {
            ToolStripMenuItem ts = new ToolStripMenuItem(kLog.Key);
            // Clicking applies the chosen count to the tile at selectedIndex, both as its stored
            // Filter and as the channel's sample count.
            ts.Click += delegate (object sender, EventArgs e)
            {
                if (sender.GetType() == typeof(ToolStripMenuItem))
                {
                    var item = (ToolStripMenuItem)sender;
                    var value = 1;
                    filterOptions.TryGetValue(item.Text, out value);

                    if (Displays().Count > 0)
                    {
                        Displays()[selectedIndex].Filter = value;
                        realtimeData[Displays()[selectedIndex].Channel].SetSampleCount(value);
                    }
                }
            };

            // When there are no tiles, items are added without ticks and clicks do nothing.
            if (Displays().Count > 0)
            {
                if (realtimeData[Displays()[selectedIndex].Channel].GetSampleCount() == kLog.Value)
                {
                    ts.Checked = true;
                }
            }

            intFilter.DropDownItems.Add(ts);
        }
    }

    /// <summary>
    /// Opens a multi-select channel dialog preloaded with the shown channels, limited to 32. It
    /// then adds newly picked channels next to the selected tile and removes tiles whose channels
    /// were deselected.
    /// </summary>
    private void InsertItemOnClick(object sender, EventArgs e)
    {
        int macSelectedChannels = 32;

        List<int> pickedChannels = Displays().Select(r => r.Channel).ToList();

        try
        {
            if (SelectLogChannelsDialog.OpenMutipleSelectionDialog(realtimeData, ref pickedChannels, false, false, macSelectedChannels) == DialogResult.OK)
            {
                // Inserts after the selected tile when the last hit was on its right half.
                // Example: [A,B,C] with selectedIndex 1 and the right half gives position 2, so
                // the result is [A,B,N,C].
                var insertPosition = 0;
                if (!insertBefore)
                {
                    insertPosition = 1;
                }

                // This query is lazy. It is enumerated into newRT before the list changes;
                // enumerating it after the insert would find every pick already shown.
                IEnumerable<int> newSelectedChannels = pickedChannels.Where(i => !Displays().Select(r => r.Channel).Contains(i));
                List<RTValueDisplay> newRT = new List<RTValueDisplay>();
                foreach (var i in newSelectedChannels)
                {
                    newRT.Add(new RTValueDisplay(i, int.MinValue, int.MaxValue, RTValueDisplay.DisplayType.SingleValue));
                }

                if (Displays().Count < 1)
                    Displays().AddRange(newRT);
                else
                    Displays().InsertRange(selectedIndex + insertPosition, newRT);

                // ToList takes a snapshot before removal, so the list is not modified while it is
                // being enumerated.
                Displays()
                    .Where(r => !pickedChannels.Contains(r.Channel))
                    .ToList()
                    .ForEach(r => Displays().Remove(r));
                Invalidate();
            }
        }
        catch (Exception)
        { }
    }

    private void DeleteItemOnClick(object sender, EventArgs e)
    {
        int minimumDisplayedItems = 2;

        // Deletes only when at least two tiles exist, so the strip always keeps one tile.
        if (Displays().Count >= minimumDisplayedItems)
        {
            Displays().RemoveAt(selectedIndex);
            // The selected tile is gone: the first tile is the target again, as after a click outside every tile.
            selectedIndex = 0;
            Invalidate();
        }
    }

    /// <summary>
    /// Looks up a channel by name and returns its GetResolution() value, or 0 when the name is not
    /// found.
    /// </summary>
    public int GetChannelIdByName(string channelName)
    {
        EcuParameter ic = realtimeData.GetItemFromName(channelName);
        if (ic != null)
            return ic.GetResolution();

        return 0;
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && components != null)
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    /// <summary>
    /// Sets font-based autoscaling and a control name taken from the string table.
    /// </summary>
    private void InitializeComponent()
    {
        AutoScaleMode = AutoScaleMode.Font;
        Name = StringLookup.GetString(-766280179);
    }
}
