/*
 * Draws a zoomable chart of multichannel sample data held in the nested ChartData, with
 * per-channel bands, event markers, legends and a hover readout. OnPaint lays out the plot areas
 * and clamps the visible sample window from zoom and viewStart. It then calls DrawPlot for the
 * overview strip (only while zoomed) and for each plot. DrawPlot pulls samples, ranges, flags and
 * names from ChartData. Mouse handlers change zoom, viewStart, splitChannels and channelMask,
 * hit-testing against rectangles stored by the last paint. ChartData decodes 16-bit words from a
 * byte buffer, using the low 12 bits as the value and the high bits as flags.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Diagnostics;
using System.Globalization;
using FenleLin.ECUCom;

/// <summary>
/// Holds the drawing resources, the current layout and the view state shared by painting and mouse
/// handling. Rectangles are rebuilt on every paint and then read by the mouse handlers, so a click
/// only works against the layout that was last drawn.
/// </summary>
public sealed class ChartControl : UserControl {
    /// <summary>
    /// Eleven colours are listed, but only the first eight are turned into pens and brushes, one
    /// per channel index.
    /// </summary>
    List<Color> channelColors = new List<Color>();
    Pen zeroLinePen;
    Pen gridPen;

    /// <summary>
    /// Solid 1.5 px trace pens and 1 px dashed pens, indexed by channel (0–7).
    /// </summary>
    List<Pen> channelPens = new List<Pen>();
    List<Pen> channelDashPens = new List<Pen>();

    /// <summary>
    /// Semi-transparent dark fill, used to dim the parts of the overview outside the current view
    /// and as the legend background.
    /// </summary>
    Brush overlayBrush;
    Brush backgroundBrush;

    /// <summary>
    /// Per-channel band fills: a faint solid colour with a diagonal hatch on top, alternating
    /// direction for even and odd channels.
    /// </summary>
    List<Brush> hatchBrushes = new List<Brush>();
    List<Brush> fillBrushes = new List<Brush>();

    Font smallFont;

    /// <summary>
    /// Eight slots, one per possible split plot; OnPaint overwrites only the first plotCount
    /// entries.
    /// </summary>
    List<Rectangle> plotRects = new List<Rectangle>();
    Rectangle overviewRect;
    /// <summary>
    /// Button hit areas, recomputed in OnPaint next to the first plot's right edge.
    /// </summary>
    Rectangle zoomInRect, zoomOutRect, saveRect, splitRect;

    List<Rectangle> channelButtonRects = new List<Rectangle>();

    /// <summary>
    /// Zoom factor, stepped 1, 2, 4, 8 by the buttons; the visible window is SampleCount / zoom
    /// samples wide.
    /// </summary>
    int zoom = 1;
    /// <summary>
    /// First and last visible sample indices. viewStart is set by overview clicks and may be out of
    /// range until OnPaint clamps both values.
    /// </summary>
    int viewStart;
    int viewEnd;

    /// <summary>
    /// When true, each enabled channel gets its own plot; otherwise all enabled channels share one
    /// plot.
    /// </summary>
    bool splitChannels = true;
    /// <summary>
    /// Bit i enables channel i; 3 starts with channels 0 and 1 shown.
    /// </summary>
    int channelMask = 3;

    /// <summary>
    /// Half-height of the value axis, so plots span -yRange..+yRange. DrawPlot resets it for every
    /// plot before ValueToY is used.
    /// </summary>
    double yRange = 10;

    Point mousePosition = new Point(0, 0);
    /// <summary>
    /// Index into plotRects of the plot under the cursor, or -1; set in OnMouseMove and read in
    /// DrawPlot to decide where to draw the hover line.
    /// </summary>
    int hoverPlotIndex = -1;

    /// <summary>
    /// Starts with an empty default dataset (SampleCount 0), so the first paint shows the
    /// placeholder message until SetData is called.
    /// </summary>
    ChartData data = ChartData.CreateDefault();

    System.ComponentModel.IContainer components;

    public ChartControl() {
        InitializeComponent();

        // User painting with double buffering, plus a repaint on every resize, because the whole
        // layout is derived from ClientRectangle in OnPaint.
        SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.SupportsTransparentBackColor | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);

        smallFont = new Font("Segoe UI", 6.75f);

        BackColor = Color.FromArgb(25, 25, 25);

        backgroundBrush = new SolidBrush(BackColor);
        // Same grey as the background at alpha 150, so content under it stays partly visible.
        overlayBrush = new SolidBrush(Color.FromArgb(150, Color.FromArgb(25, 25, 25)));
        zeroLinePen = new Pen(Color.FromArgb(128, 128, 128));
        gridPen = new Pen(Color.FromArgb(40, 40, 40));
        // Grid lines use a custom 3-on/3-off dash.
        gridPen.DashStyle = System.Drawing.Drawing2D.DashStyle.Custom;
        gridPen.DashPattern = new float[] { 3, 3 };

        channelColors.Add(Color.FromArgb(255, 200, 80));
        channelColors.Add(Color.FromArgb(100, 255, 255));
        channelColors.Add(Color.FromArgb(220, 100, 255));
        channelColors.Add(Color.FromArgb(255, 160, 50));
        channelColors.Add(Color.FromArgb(255, 80, 180));
        channelColors.Add(Color.FromArgb(80, 200, 255));
        channelColors.Add(Color.FromArgb(255, 80, 100));
        channelColors.Add(Color.FromArgb(240, 255, 80));
        channelColors.Add(Color.FromArgb(100, 140, 255));
        channelColors.Add(Color.FromArgb(140, 255, 80));
        channelColors.Add(Color.FromArgb(120, 120, 255));

        // Builds exactly eight pens and brushes, matching the eight-channel maximum that
        // ChannelCount returns.
        for (int i = 0; i < 8; i++) {
            channelPens.Add(new Pen(channelColors[i], 1.5f));
            channelDashPens.Add(new Pen(channelColors[i], 1));
            hatchBrushes.Add(new System.Drawing.Drawing2D.HatchBrush((i % 2 == 0) ? System.Drawing.Drawing2D.HatchStyle.BackwardDiagonal : System.Drawing.Drawing2D.HatchStyle.ForwardDiagonal, Color.FromArgb(50, channelColors[i]), Color.Transparent));
            fillBrushes.Add(new SolidBrush(Color.FromArgb(28, channelColors[i])));
        }

        foreach (Pen dashPen in channelDashPens) {
            dashPen.DashStyle = System.Drawing.Drawing2D.DashStyle.Custom;
            dashPen.DashPattern = new float[] { 3, 3 };
        }

        // Pre-fills eight slots so OnPaint and the mouse code can assign and read by index without
        // growing the lists.
        for (int i = 0; i < 8; i++) {
            channelButtonRects.Add(new Rectangle());
            plotRects.Add(new Rectangle());
        }
    }

    /// <summary>
    /// Converts a data value to a vertical pixel in rect by pairing -yRange with rect.Bottom and
    /// +yRange with rect.Top, so larger values are drawn higher. The current yRange field decides
    /// the scale.
    /// </summary>
    float ValueToY(double value, Rectangle rect) {
        return (float)GraphicsHelpers.MapRange(value, -yRange, rect.Bottom, yRange, rect.Top);
    }

    /// <summary>
    /// Maps a sample index to time centred on zero, after rounding the index down to an even
    /// number. Example: Duration 10, SampleCount 100, sample 7 becomes 6, giving 10*6/100 - 5 =
    /// -4.4; sample 0 gives -5.
    /// </summary>
    double SampleToTime(int sample) {
        sample /= 2;
        sample *= 2;

        return data.Duration * sample / data.SampleCount - data.Duration * 0.5;
    }

    /// <summary>
    /// Paints the control in a fixed order: compute the layout, clamp the view window, draw the
    /// overview and the plots, then draw the side buttons. The view must be clamped before DrawPlot
    /// runs, because the overview shading reads viewStart and viewEnd.
    /// </summary>
    protected override void OnPaint(PaintEventArgs e) {
        Stopwatch sw = Stopwatch.StartNew();

        e.Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
        e.Graphics.FillRectangle(backgroundBrush, ClientRectangle);

        // The overview strip only takes space when zoomed in; at zoom 1 the main plots start near
        // the top.
        bool showOverview = (zoom != 1);

        overviewRect = new Rectangle(ScaleManager.ScaleInt(50), ScaleManager.ScaleInt(10), ClientRectangle.Width - ScaleManager.ScaleInt(80), ScaleManager.ScaleInt(75));

        int top;

        if (showOverview) {
            top = ScaleManager.ScaleInt(115);
        } else {
            top = ScaleManager.ScaleInt(10);
        }
        int height = ClientRectangle.Height - top - ScaleManager.ScaleInt(20);

        // In split mode the plot count equals the number of enabled channels; otherwise it is one.
        // With no channel enabled it is forced to 1 so the division below never divides by zero.
        int plotCount = 0;
        if (splitChannels) {
            for (int i = 0; i < data.ChannelCount(); i++) {
                if ((1 << i & channelMask) != 0) {
                    plotCount++;
                }
            }
        }
        else {
            plotCount = 1;
        }

        if (plotCount == 0) {
            plotCount = 1;
        }

        // Shares the remaining height between the plots after taking 15 px per gap. Example: 570
        // px and two plots gives (570 - 15) / 2 = 277 px each.
        height = (height - 15 * (plotCount - 1)) / plotCount;

        for (int i = 0; i < plotCount; i++) {
            plotRects[i] = new Rectangle(ScaleManager.ScaleInt(50), top + height * i + ScaleManager.ScaleInt(15) * i, ClientRectangle.Width - ScaleManager.ScaleInt(80), height);
        }

        // Clamps the window to the data. Example: SampleCount 1000, zoom 2, viewStart 700 gives
        // viewEnd 1200. That is pulled back to 999, and viewStart becomes 999 - 500 = 499, keeping
        // the width at 500.
        viewEnd = viewStart + data.SampleCount / zoom;

        int visible = viewEnd - viewStart;
        if (visible > data.SampleCount) {
            visible = data.SampleCount;
        }

        if (viewEnd >= data.SampleCount) {
            viewEnd = data.SampleCount - 1;
            viewStart = viewEnd - visible;
        }

        // A negative viewStart, for example from a click near the left edge of the overview, moves
        // the window so it starts at 0 while keeping its width.
        if (0 > viewStart) {
            viewStart = 0;
            viewEnd = visible;
        }

        if (showOverview) {
            // The overview always shows the full data range with every enabled channel, and passes
            // overview = true so markers and the legend are skipped.
            DrawPlot(e.Graphics, overviewRect, 0, data.SampleCount - 1, true, channelMask, true);
        }

        // Each enabled channel is drawn with a single-bit mask in its own plot. Only the last plot
        // gets time labels, so they do not repeat between stacked plots.
        if (splitChannels && plotCount > 1) {
            int plotIndex = 0;
            for (int i = 0; i < data.ChannelCount(); i++) {
                if ((1 << i & channelMask) != 0) {
                    DrawPlot(e.Graphics, plotRects[plotIndex], viewStart, viewEnd, false, 1 << i, plotIndex == plotCount - 1);
                    plotIndex++;
                }
            }
        }
        else {
            DrawPlot(e.Graphics, plotRects[0], viewStart, viewEnd, false, channelMask, true);
        }

        // Button positions are fixed pixel offsets beside the first plot. HandleMouse tests clicks
        // against these stored rectangles.
        zoomInRect = new Rectangle(plotRects[0].Right + 4, 133, 20, 20);
        zoomOutRect = new Rectangle(plotRects[0].Right + 4, 156, 20, 20);
        saveRect = new Rectangle(plotRects[0].Right + 4, 179, 20, 20);
        splitRect = new Rectangle(plotRects[0].Right + 4, 202, 20, 20);

        // zoom never exceeds 8, so the zoom-in icon is drawn at every zoom level, while the
        // zoom-out icon only appears when zoomed in.
        if (10 > zoom) {
            e.Graphics.DrawImage(ImageResources.GetBitmap95(), zoomInRect);
        }

        if (zoom != 1) {
            e.Graphics.DrawImage(ImageResources.GetBitmap97(), zoomOutRect);
        }

        e.Graphics.DrawImage(ImageResources.GetBitmap77(), saveRect);

        // The split button shows a different icon for each state of splitChannels.
        if (splitChannels) {
            e.Graphics.DrawImage(ImageResources.GetBitmap54(), splitRect);
        }
        else {
            e.Graphics.DrawImage(ImageResources.GetBitmap25(), splitRect);
        }

        // Draws one toggle button per channel, green when its bit is set in channelMask, and
        // stores each rectangle for click tests.
        for (int i = 0; i < data.ChannelCount(); i++) {
            channelButtonRects[i] = new Rectangle(plotRects[0].Right + 4, 294 + i * 23, 20, 20);

            bool active = (1 << i & channelMask) != 0;
            e.Graphics.FillRectangle(active ? Brushes.LightGreen : Brushes.Gray, channelButtonRects[i]);

            TextRenderer.DrawText(e.Graphics, StringLookup.GetString(-766000131) + (i + 1), smallFont, channelButtonRects[i], active ? Color.Black : Color.White, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
        }

        base.OnPaint(e);

        // Writes the time the paint took to the console.
        Console.WriteLine(StringLookup.GetString(-766000138) + sw.Elapsed.TotalMilliseconds + StringLookup.GetString(-766000232));
    }

    /// <summary>
    /// Returns the largest element; Max throws on an empty array.
    /// </summary>
    public static double MaxValue(double[] values) {
        return values.Max();
    }

    /// <summary>
    /// Draws one plot of samples first to last-1 for the channels in mask. Layers go in order:
    /// background, grid, bands, markers, traces, overview shading, border, axis labels, legend,
    /// hover readout. Overview mode skips markers and the legend, and showLabels controls the time
    /// labels and scale text.
    /// </summary>
    void DrawPlot(Graphics g, Rectangle rect, int first, int last, bool overview, int mask, bool showLabels) {
        int count = last - first;

        g.FillRectangle(Brushes.Black, rect);
        g.DrawRectangle(Pens.White, rect);

        // With fewer than 10 samples (including the empty default dataset), only a centred message
        // is drawn and nothing later in the method runs.
        if (10 > data.SampleCount) {
            StringFormat sf = new StringFormat();
            sf.LineAlignment = StringAlignment.Center;
            sf.Alignment = StringAlignment.Center;

            g.DrawString(StringLookup.GetString(-766000239), Font, Brushes.White, rect, sf);
            return;
        }

        // Picks the smallest of three fixed scales that covers the largest magnitude among the
        // masked channels. Example: maxRange 3.2 gives yRange 5; 6 gives 10; 1 gives 2.5.
        double maxRange = data.GetMaxRange(mask);
        if (maxRange > 5) {
            yRange = 10;
        }
        else if (maxRange > 2.5) {
            yRange = 5;
        }
        else {
            yRange = 2.5;
        }

        // About one tick per 35 px, at most 11, kept odd and at least 3. Example: a 277 px plot
        // gives 7 ticks; 300 px gives 8, raised to 9; 60 px gives 1, raised to 3. An odd count
        // puts the middle tick midway between -yRange and yRange.
        int yTicks = Math.Min(11, rect.Height / 35);
        if (yTicks % 2 == 0) {
            yTicks++;
        }

        yTicks = Math.Max(3, yTicks);

        for (int tick = 0; tick < yTicks; tick++) {
            double value = GraphicsHelpers.MapRange(tick, 0, -yRange, yTicks - 1, yRange);
            int y = (int)ValueToY(value, rect);

            // The first and last ticks fall on the border, so only the inner grid lines are drawn;
            // a tick value of exactly 0 gets the brighter zero-line pen.
            if (tick != 0 && tick != yTicks - 1) {
                g.DrawLine(value == 0 ? zeroLinePen : gridPen, rect.Left, y, rect.Right - 1, y);
            }
        }

        const int xTicks = 11;

        for (int i = 0; i < xTicks; i++) {
            double value = GraphicsHelpers.MapRange(i, 0, SampleToTime(first), xTicks - 1, SampleToTime(last));
            // The pixel step uses integer division before the conversion to float, so tick
            // positions are whole pixels.
            float x = rect.Left + i * rect.Width / (xTicks - 1);

            if (i != 0 && i != xTicks - 1) {
                g.DrawLine(value == 0 ? zeroLinePen : gridPen, x, rect.Top - 1, x, rect.Bottom);
            }
        }

        // Fills each masked channel's primary range as a horizontal band. Min and Abs handle
        // ranges stored with min above max, as the inverted settings produce.
        for (int i = 0; i < data.ChannelCount(); i++) {
            if ((1 << i & mask) != 0) {
                int y1 = (int)ValueToY(data.GetPrimaryMin(i), rect);
                int y2 = (int)ValueToY(data.GetPrimaryMax(i), rect);
                Rectangle band = new Rectangle(rect.Left, Math.Min(y1, y2), rect.Width, Math.Abs(y2 - y1));

                g.FillRectangle(fillBrushes[i], band);
                g.FillRectangle(hatchBrushes[i], band);
            }
        }

        // Event markers appear only in the main plots. Markers are placed at the band edges, not
        // at the sample value: Home gives a cross at the primary max. InvertedTrigger gives an up
        // arrow at the secondary min, only in a non-zero mode. Trigger gives a down arrow at the
        // secondary max, only in mode 0.
        if (!overview) {
            for (int i = 0; i < data.ChannelCount(); i++) {
                if ((1 << i & mask) != 0) {
                    for (int j = 1; j < count; j++) {
                        ChartData.SampleFlag flag = data.GetFlag(first + j, i);

                        if (flag == ChartData.SampleFlag.Home) {
                            double value = data.GetPrimaryMax(i);

                            int y = (int)ValueToY(value, rect);
                            float x = rect.Left + j * rect.Width / (count - 1);

                            DrawCross(g, (int)x, y, channelPens[i]);
                        } else if (flag == ChartData.SampleFlag.InvertedTrigger && data.GetMode(i) != 0) {
                            int y = (int)ValueToY(data.GetSecondaryMin(i), rect);
                            float x = rect.Left + j * rect.Width / (count - 1);

                            DrawUpArrow(g, (int)x, y, channelPens[i]);
                        } else if (flag == ChartData.SampleFlag.Trigger && data.GetMode(i) == 0) {
                            int y = (int)ValueToY(data.GetSecondaryMax(i), rect);
                            float x = rect.Left + j * rect.Width / (count - 1);

                            DrawDownArrow(g, (int)x, y, channelPens[i]);
                        }
                    }
                }
            }
        }

        for (int i = 0; i < data.ChannelCount(); i++) {
            if ((1 << i & mask) != 0) {
                // One point per visible sample spread across the full width. Max(1, count - 1)
                // avoids a divide by zero when count is 1, and DrawLines is only called with at
                // least two points.
                PointF[] points = new PointF[count];

                for (int j = 0; j < count; j++) {
                    float x = rect.Left + j * rect.Width / Math.Max(1, count - 1);

                    points[j] = new PointF(x, ValueToY(data.GetSample(first + j, i), rect));
                }

                if (points.Length > 1) {
                    g.DrawLines(channelPens[i], points);
                }
            }
        }

        // Dims the parts of the overview outside viewStart..viewEnd and draws a white edge at each
        // boundary. An edge is skipped when the window already touches that end of the data.
        if (overview) {
            if (viewStart != 0) {
                float left = rect.Left;
                float right = rect.Left + viewStart * rect.Width / (data.SampleCount - 1);

                g.FillRectangle(overlayBrush, left, rect.Top, right - left, rect.Height);
                g.DrawLine(Pens.White, right, rect.Top, right, rect.Bottom);
            }

            if (viewEnd != data.SampleCount - 1) {
                float left = rect.Left + viewEnd * rect.Width / (data.SampleCount - 1);
                float right = rect.Right;

                g.FillRectangle(overlayBrush, left, rect.Top, right - left, rect.Height);
                g.DrawLine(Pens.White, left, rect.Top, left, rect.Bottom);
            }
        }

        // The border is drawn again after the traces and bands so they cannot cover it.
        g.DrawRectangle(Pens.White, rect);

        for (int tick = 0; tick < yTicks; tick++) {
            double value = GraphicsHelpers.MapRange(tick, 0, -yRange, yTicks - 1, yRange);
            int y = (int)ValueToY(value, rect);

            // Y labels use the invariant culture so number formatting does not depend on the
            // user's locale.
            string label = string.Format(CultureInfo.InvariantCulture, StringLookup.GetString(-766000061), value);
            SizeF size = g.MeasureString(label, Font);
            PointF position = new PointF(rect.Left - size.Width - 5, y - size.Height / 2);

            g.DrawString(label, Font, Brushes.White, position);
            g.DrawLine(Pens.White, rect.Left - 3, y, rect.Left + 3, y);
        }

        for (int j = 0; j < xTicks; j++) {
            double value = GraphicsHelpers.MapRange(j, 0, SampleToTime(first), xTicks - 1, SampleToTime(last));
            float x = rect.Left + j * rect.Width / (xTicks - 1);

            // In angle mode with a non-zero TimeScale, times are scaled by 360 * TimeScale /
            // 60000. Example: 10 with TimeScale 600 becomes 36.
            if (data.TimeScale != 0 && data.IsAngleDomain) {
                value = value * 360 * data.TimeScale / 60000;
            }

            if (showLabels) {
                string label;
                if (data.IsAngleDomain) {
                    label = string.Format(CultureInfo.InvariantCulture, StringLookup.GetString(-766000045), value);
                } else {
                    label = string.Format(CultureInfo.InvariantCulture, StringLookup.GetString(-766000029), value);
                }

                SizeF size = g.MeasureString(label, Font);
                PointF position = new PointF(x - size.Width / 2, rect.Bottom + 6);

                g.DrawString(label, Font, Brushes.White, position);
            }

            // Tick marks on the bottom edge are drawn even when their labels are hidden.
            g.DrawLine(Pens.White, x, rect.Bottom - 3, x, rect.Bottom + 3);
        }

        if (!overview) {
            // Sizes the legend from the widest channel name plus 32 px for the sample line and
            // padding, with 12 px per row. The legend is placed in the bottom-left corner of the
            // plot.
            int legendCount = 0, legendWidth = 0;
            for (int channel = 0; channel < data.ChannelCount(); channel++) {
                if ((1 << channel & mask) != 0) {
                    legendCount++;
                    legendWidth = Math.Max(legendWidth, (int)g.MeasureString(data.GetChannelName(channel), smallFont).Width);
                }
            }

            int legendHeight = 4 + legendCount * 12;
            Rectangle legendRect = new Rectangle(rect.Left + 14, rect.Bottom - legendHeight - 10, legendWidth + 32, legendHeight);

            g.FillRectangle(overlayBrush, legendRect);
            g.DrawRectangle(Pens.White, legendRect);

            int row = 0;
            for (int channel = 0; channel < data.ChannelCount(); channel++) {
                if ((1 << channel & mask) != 0) {
                    DrawLegendEntry(g, legendRect.Left + 4, legendRect.Top + 8 + row++ * 12, data.GetChannelName(channel), channelPens[channel]);
                }
            }
        }

        // The hover readout is drawn only in the plot whose stored rectangle equals rect, which is
        // the plot hoverPlotIndex points at.
        if (hoverPlotIndex != -1 && plotRects[hoverPlotIndex] == rect) {
            g.DrawLine(zeroLinePen, mousePosition.X, rect.Top - 1, mousePosition.X, rect.Bottom);

            // Maps the cursor X between the plot edges onto the visible time span, with the same
            // angle conversion as the axis labels.
            double time = GraphicsHelpers.MapRange(mousePosition.X, rect.Left, SampleToTime(first), rect.Right, SampleToTime(last));
            if (data.TimeScale != 0 && data.IsAngleDomain) {
                time = time * 360 * data.TimeScale / 60000;
            }

            string text;

            if (data.IsAngleDomain) {
                text = string.Format(CultureInfo.InvariantCulture, StringLookup.GetString(-766000045), time);
            } else {
                text = string.Format(CultureInfo.InvariantCulture, StringLookup.GetString(-766000029), time);
            }

            for (int i = 0; i < data.ChannelCount(); i++) {
                if ((1 << i & mask) != 0) {
                    // Maps the cursor X linearly onto sample indices first..last, and caps the
                    // result at SampleCount before reading the sample.
                    int index = (int)GraphicsHelpers.MapRange(mousePosition.X, rect.Left, first, rect.Right, last);
                    double sample = data.GetSample(Math.Min(data.SampleCount, index), i);
                    text += Environment.NewLine + string.Format(CultureInfo.InvariantCulture, data.GetChannelName(i) + StringLookup.GetString(-766000012), sample);
                }
            }

            StringFormat format = new StringFormat();
            // Far alignment puts the text block to the left of the cursor.
            format.Alignment = StringAlignment.Far;

            g.DrawString(text, smallFont, Brushes.White, mousePosition.X, mousePosition.Y + 2, format);
        }

        // Shows the TimeScale value in the bottom-right corner of main plots that carry time
        // labels.
        if (!overview && showLabels) {
            g.DrawString(string.Format(StringLookup.GetString(-766000121), data.TimeScale), smallFont, Brushes.White, rect.Right - ScaleManager.ScaleInt(70), rect.Bottom - ScaleManager.ScaleInt(16));
        }
    }

    /// <summary>
    /// Draws a 22 px line in the channel's pen with the name 25 px to its right, vertically centred
    /// on y.
    /// </summary>
    private void DrawLegendEntry(Graphics g, int x, int y, string text, Pen pen) {
        SizeF size = g.MeasureString(text, smallFont);

        PointF position = new PointF(x + 25, y - size.Height / 2);
        g.DrawString(text, smallFont, Brushes.White, position);

        g.DrawLine(pen, x, y, x + 22, y);
    }

    /// <summary>
    /// Draws an eight-pointed star, 4 px each way: both diagonals plus a vertical and a horizontal
    /// stroke through (x, y).
    /// </summary>
    private void DrawCross(Graphics g, int x, int y, Pen pen) {
        int size = 4;

        g.DrawLine(pen, x + size, y + size, x - size, y - size);
        g.DrawLine(pen, x + size, y - size, x - size, y + size);
        g.DrawLine(pen, x, y + size, x, y - size);
        g.DrawLine(pen, x + size, y, x - size, y);
    }

    /// <summary>
    /// Draws a horizontal bar at y with two strokes rising from 5 px below to the point (x, y), so
    /// the shape points upward on screen.
    /// </summary>
    private void DrawUpArrow(Graphics g, int x, int y, Pen pen) {
        int size = 5;

        g.DrawLine(pen, x + size, y, x - size, y);
        g.DrawLine(pen, x - size, y + size, x, y);
        g.DrawLine(pen, x + size, y + size, x, y);
    }

    /// <summary>
    /// Mirror of DrawUpArrow: the strokes come from 5 px above down to (x, y), so the shape points
    /// downward.
    /// </summary>
    private void DrawDownArrow(Graphics g, int x, int y, Pen pen) {
        int size = 5;

        g.DrawLine(pen, x + size, y, x - size, y);
        g.DrawLine(pen, x - size, y - size, x, y);
        g.DrawLine(pen, x + size, y - size, x, y);
    }

    /// <summary>
    /// A press is passed on with moving = false, so it can trigger buttons as well as move the
    /// overview window.
    /// </summary>
    protected override void OnMouseDown(MouseEventArgs e) {
        base.OnMouseDown(e);

        HandleMouse(e, false);
    }

    /// <summary>
    /// Moves pass moving = true, so only a left-button drag over the overview acts. After that, the
    /// plot under the cursor is found and the control is repainted for the hover readout.
    /// </summary>
    protected override void OnMouseMove(MouseEventArgs e) {
        base.OnMouseMove(e);
        HandleMouse(e, true);

        hoverPlotIndex = -1;
        // Searches all eight stored plot rectangles and takes the first that contains the cursor.
        for (int i = 0; i < 8; i++) {
            if (plotRects[i].Contains(e.Location)) {
                hoverPlotIndex = i;
                break;
            }
        }

        // The cursor position is only updated while inside a plot, so a readout is drawn only in
        // the plot under the cursor.
        if (hoverPlotIndex != -1) {
            mousePosition = e.Location;
        }

        Invalidate();
    }

    /// <summary>
    /// Applies a left-button press or drag: the overview moves the window, and the buttons change
    /// zoom, split mode and channels. Button actions ignore drags so holding the button over them
    /// does not repeat the action.
    /// </summary>
    private void HandleMouse(MouseEventArgs e, bool moving) {
        if (e.Button == MouseButtons.Left && overviewRect.Contains(e.Location) && zoom != 1) {
            double x = e.X;
            double left = plotRects[0].Left;
            double min = 0;
            double right = plotRects[0].Right;

            // Turns the cursor X into a fraction 0..1 of the plot width and centres the window on
            // it. Example: SampleCount 1000, zoom 4, fraction 0.5 gives 500 - 125 = 375, so the
            // view is 375..625.
            double position = GraphicsHelpers.MapRange(x, left, min, right, 1);
            double clamped = position;

            clamped = GraphicsHelpers.ClampDouble(clamped, 0, 1);

            viewStart = (int)(clamped * data.SampleCount) - data.SampleCount / (2 * zoom);

            Invalidate();
        }

        // Zoom steps 1, 2, 4, 8; the zoom < 8 check stops doubling at 8.
        if (e.Button == MouseButtons.Left && zoomInRect.Contains(e.Location) && zoom < 8 && !moving) {
            zoom *= 2;
            Invalidate();
        }

        if (e.Button == MouseButtons.Left && zoomOutRect.Contains(e.Location) && zoom != 1 && !moving) {
            zoom /= 2;
            Invalidate();
        }

        if (e.Button == MouseButtons.Left && saveRect.Contains(e.Location) && !moving) {
            SaveImage();
        }

        if (e.Button == MouseButtons.Left && splitRect.Contains(e.Location) && !moving) {
            splitChannels = !splitChannels;
            Invalidate();
        }

        // Each matching button flips its channel's bit in channelMask.
        for (int i = 0; i < data.ChannelCount(); i++) {
            if (e.Button == MouseButtons.Left && channelButtonRects[i].Contains(e.Location) && !moving) {
                channelMask ^= (1 << i);
            }
        }
    }

    /// <summary>
    /// Lets the user pick a file, renders the control into a bitmap of its current size and saves
    /// it as PNG. Nothing is written if the dialog is cancelled or the name is empty.
    /// </summary>
    private void SaveImage() {
        SaveFileDialog dialog = new SaveFileDialog();
        dialog.Filter = StringLookup.GetString(-766000107);

        dialog.Title = StringLookup.GetString(-766000071);

        dialog.FileName = StringLookup.GetString(-765999926);

        DialogResult result = dialog.ShowDialog();
        if (dialog.FileName != string.Empty) {
            if (result == DialogResult.OK) {
                Bitmap bitmap = new Bitmap(Width, Height);

                // DrawToBitmap runs the control's own painting, so the image matches what is on
                // screen, including any hover readout.
                DrawToBitmap(bitmap, new Rectangle(new Point(), Size));
                bitmap.Save(dialog.FileName, System.Drawing.Imaging.ImageFormat.Png);
            }
        }
    }

    /// <summary>
    /// Replaces the dataset and repaints. zoom, viewStart and channelMask are kept, and the next
    /// paint clamps the view to the new sample count.
    /// </summary>
    internal void SetData(ChartData chartData) {
        data = chartData;

        Invalidate();
    }

    protected override void Dispose(bool disposing) {
        if (disposing && (components != null)) {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    private void InitializeComponent() {
        components = new System.ComponentModel.Container();

        AutoScaleMode = AutoScaleMode.Font;
    }

    /// <summary>
    /// Holds one capture as raw little blocks of 16-bit words and the display ranges set up from
    /// ECU settings. Sample index i of channel c is read at byte offset 2 * (i * channelCount + c),
    /// so channelCount is the stride. ChannelCount() is the number of channels the chart iterates
    /// over.
    /// </summary>
    public sealed class ChartData {
        public byte[] RawData;
        public int TimeScale;
        public bool IsAngleDomain;
        public double Duration;
        public int SampleCount;
        public bool IsSigned;

        /// <summary>
        /// Words per sample in RawData; set from the GEN2 setting in the constructor, or forced by
        /// the factory methods.
        /// </summary>
        public int channelCount = 2;

        /// <summary>
        /// Per-channel cache of the largest absolute sample, filled on first use by GetMaxAbs.
        /// </summary>
        Dictionary<int, double> maxAbsCache = new Dictionary<int, double>();
        /// <summary>
        /// Per-channel mode, read by DrawPlot to choose between up-arrow and down-arrow markers;
        /// GetMode returns 0 for channels with no entry.
        /// </summary>
        Dictionary<int, int> modes = new Dictionary<int, int>();

        /// <summary>
        /// Primary range per channel: DrawPlot fills it as the band and places Home crosses at its
        /// max. Secondary ranges are used only for arrow positions.
        /// </summary>
        Dictionary<int, double> primaryMin = new Dictionary<int, double>();
        Dictionary<int, double> primaryMax = new Dictionary<int, double>();

        Dictionary<int, double> secondaryMin = new Dictionary<int, double>();
        Dictionary<int, double> secondaryMax = new Dictionary<int, double>();

        ECUSettingsHandler settings;
        ItemRegistry itemRegistry;

        /// <summary>
        /// Stores the capture fields, then derives channelCount, the primary and secondary ranges
        /// and the modes from the settings. If settings, realtime or registry is null it returns
        /// early, so channelCount stays 2, no ranges or modes are set, and every getter returns 0.
        /// </summary>
        public ChartData(byte[] rawData, int timeScale, bool isAngleDomain, double duration, int sampleCount, bool isSigned, ECUSettingsHandler settingsHandler, ECURealtimeDataHandler realtime, ItemRegistry registry) {
            RawData = rawData;
            TimeScale = timeScale;
            IsAngleDomain = isAngleDomain;
            Duration = duration;
            SampleCount = sampleCount;
            IsSigned = isSigned;

            settings = settingsHandler;
            itemRegistry = registry;

            if (settings == null || realtime == null || registry == null) return;

            if (settings.isGEN2) {
                channelCount = 8;
            } else {
                channelCount = 2;
            }

            // For each GEN2 channel: when HomeSens1 is 0, the ranges come from two voltages, with
            // 3.5 and 2 used unless HomeSens2 supplies its own. Otherwise they come from the live
            // TPS percentage. Channel numbers in setting keys start at 1, while the dictionaries
            // use channel - 1.
            if (settings.isGEN2) {
                for (int channel = 1; channel <= channelCount; channel++) {
                    if (settings["RtFlap" + channel + "HomeSens1"].ValueIntNoScaleNativeUnit == 0) {
                        double refVoltage, inducedVoltage;

                        if (settings["RtFlap" + channel + "HomeSens2"].ValueIntNoScaleNativeUnit == 0) {
                            refVoltage = 3.5;
                            inducedVoltage = 2;
                        } else {
                            refVoltage =  settings["RtFlap" + channel + "RefVoltage_HomeSens2"].ValueDouble;
                            inducedVoltage = settings["RtFlap" + channel + "HomeInducedVoltage_HomeSens2"].ValueDouble;
                        }

                        // With Homesens_Inv set to 1 the primary range is stored reversed
                        // (induced, ref), which DrawPlot still draws as the same band. The
                        // secondary range always stays (ref, induced).
                        if (settings["RtFlap" + channel + "Homesens_Inv"].ValueIntNoScaleNativeUnit == 1) {
                            SetPrimaryRange(channel - 1, inducedVoltage, refVoltage);
                        } else {
                            SetPrimaryRange(channel - 1, refVoltage, inducedVoltage);
                        }
                        SetSecondaryRange(channel - 1, refVoltage, inducedVoltage);
                    } else {
                        double tps = realtime[string.Format("TPS{0}Percentage", channel)].GetDisplayValue();
                        double limit = 0;

                        // In inverted mode the TPS value is negated, so the band and limits lie
                        // below zero.
                        if (settings["RtFlap" + channel + "Homesens_Inv"].ValueIntNoScaleNativeUnit == 1) {
                            tps = -tps;
                        }

                        SetPrimaryRange(channel - 1, tps, 0);

                        // HomeSens1 equal to 10 mirrors the limit, giving a secondary range from
                        // tps to -tps. Otherwise the limit is 0. Example: tps 30 gives secondary
                        // (30, -30) with 10, or (30, 0) without.
                        if (settings["RtFlap" + channel + "HomeSens1"].ValueIntNoScaleNativeUnit == 10) {
                            limit = -tps;
                        }

                        if (tps >= 0) {
                            SetSecondaryRange(channel - 1, tps, limit);
                        } else {
                            SetSecondaryRange(channel - 1, limit, tps);
                        }
                    }

                    // The mode is the raw Homesens_Inv setting, so any value other than 0 counts
                    // as non-zero in DrawPlot.
                    modes[channel - 1] = settings["RtFlap" + channel + "Homesens_Inv"].ValueIntNoScaleNativeUnit;
                }
            }
            else {
                // The non-GEN2 path handles two fixed channels. Channel 0 follows the GEN2 rules,
                // except that its TPS primary range is (tps, limit) and not (tps, 0), and its mode
                // is set only in the voltage branch.
                bool firstUsesSensor = settings["RtFlap1HomeSens1"].ValueIntNoScaleNativeUnit == 0;
                bool secondUsesSensor = settings["RtFlap2HomeSens1"].ValueIntNoScaleNativeUnit == 0;

                if (firstUsesSensor) {
                    double refVoltage, inducedVoltage;

                    if (settings["RtFlap1HomeSens2"].ValueIntNoScaleNativeUnit == 0) {
                        refVoltage = 3.5;
                        inducedVoltage = 2;
                    } else {
                        refVoltage = settings["RtFlap1RefVoltage_HomeSens2"].ValueDouble;
                        inducedVoltage = settings["RtFlap1HomeInducedVoltage_HomeSens2"].ValueDouble;
                    }

                    if (settings["RtFlap1Homesens_Inv"].ValueIntNoScaleNativeUnit == 1) {
                        SetPrimaryRange(0, inducedVoltage, refVoltage);
                        modes[0] = 1;
                    } else {
                        SetPrimaryRange(0, refVoltage, inducedVoltage);
                        modes[0] = 0;
                    }

                    SetSecondaryRange(0, refVoltage, inducedVoltage);
                } else {
                    double tps = realtime["TPS1Percentage"].GetDisplayValue();
                    if (settings["RtFlap1Homesens_Inv"].ValueIntNoScaleNativeUnit == 1) {
                        tps = -tps;
                    }

                    double limit = 0;
                    if (settings["RtFlap1HomeSens1"].ValueIntNoScaleNativeUnit == 10) {
                        limit = -tps;
                    }

                    SetPrimaryRange(0, tps, limit);

                    if (tps >= 0) {
                        SetSecondaryRange(0, tps, limit);
                    } else {
                        SetSecondaryRange(0, limit, tps);
                    }
                }

                // When the second channel uses voltages the constructor returns here; otherwise
                // the TPS branch below runs, which has no mirrored limit.
                if (secondUsesSensor) {
                    double refVoltage, inducedVoltage;

                    if (settings["RtFlap2HomeSens2"].ValueIntNoScaleNativeUnit == 0) {
                        refVoltage = 3.5;
                        inducedVoltage = 2;
                    } else {
                        refVoltage = settings["RtFlap2RefVoltage_HomeSens2"].ValueDouble;
                        inducedVoltage = settings["RtFlap2HomeInducedVoltage_HomeSens2"].ValueDouble;
                    }

                    if (settings["RtFlap2Homesens_Inv"].ValueIntNoScaleNativeUnit == 1) {
                        SetPrimaryRange(1, inducedVoltage, refVoltage);
                        modes[1] = 1;
                    } else {
                        SetPrimaryRange(1, refVoltage, inducedVoltage);
                        modes[1] = 0;
                    }

                    SetSecondaryRange(1, refVoltage, inducedVoltage);

                    return;
                }

                double secondTps = realtime["TPS2Percentage"].GetDisplayValue();
                if (settings["RtFlap2Homesens_Inv"].ValueIntNoScaleNativeUnit == 1) {
                    secondTps = -secondTps;
                }

                SetPrimaryRange(1, secondTps, 0);

                if (secondTps >= 0) {
                    SetSecondaryRange(1, secondTps, 0);
                } else {
                    SetSecondaryRange(1, 0, secondTps);
                }
            }
        }

        /// <summary>
        /// Number of channels to draw, chosen by ECU type: 8, 6 or 4 for the GEN2 types, otherwise
        /// 2, and 2 when there are no settings. This is separate from the channelCount stride.
        /// </summary>
        public int ChannelCount() {
            if (settings == null) return 2;

            if (settings.ECUType == ECUSettingsHandler.ECUTypes.GEN2_PRO) {
                return 8;
            }

            if (settings.ECUType == ECUSettingsHandler.ECUTypes.GEN2_RACE) {
                return 6;
            }

            if (settings.ECUType == ECUSettingsHandler.ECUTypes.GEN2_SPORT) {
                return 4;
            }

            return 2;
        }

        /// <summary>
        /// Empty datasets with no settings; the field set only changes the stride. SampleCount is
        /// 0, so DrawPlot shows its placeholder instead of reading samples.
        /// </summary>
        public static ChartData CreateDefault() {
            ChartData ret = new ChartData(null, 0, false, 0, 0, false, null, null, null);
            ret.channelCount = 2;

            return ret;
        }

        public static ChartData CreateGen2Default() {
            ChartData ret = new ChartData(null, 0, false, 0, 0, false, null, null, null);
            ret.channelCount = 8;

            return ret;
        }

        /// <summary>
        /// Converts a 12-bit raw reading to a value clamped to ±10, the largest yRange. Standard
        /// scale: raw 2048 gives 0, raw 2248 gives -1, raw 0 gives 10.24 clamped to 10. Alternate
        /// scale: raw 1120 gives -(10 - 10.1) = 0.1.
        /// </summary>
        double RawToValue(int raw, bool alternateScale) {
            double value;

            if (alternateScale) {
                value = -(raw / 112.0 - 10.1);
            }
            else {
                value = -(raw - 0x800) / 200.0;
            }

            if (value > 10) return 10;
            if (-10 > value) return -10;

            return value;
        }

        /// <summary>
        /// Reads the word for this sample and channel in the machine's byte order. The low 12 bits
        /// are the value, since the upper bits carry flags. The alternate scale applies only to
        /// channel 1 of signed captures.
        /// </summary>
        public double GetSample(int index, int channel) {
            ushort raw = BitConverter.ToUInt16(RawData, index * channelCount * 2 + 2 * channel);
            return RawToValue(raw & 0xFFF, IsSigned && channel == 1);
        }

        public enum SampleFlag {
            None,
            Trigger,
            InvertedTrigger,
            Home
        }

        /// <summary>
        /// GEN2 captures keep the flags in each channel's own word, with 0x4000 checked before
        /// 0x8000. Other captures read the first two words of the sample: 0x2000 in either marks
        /// Home for channel 0, and 0x8000 in either marks Home for channel 1.
        /// </summary>
        public SampleFlag GetFlag(int index, int channel) {
            if (settings.isGEN2) {
                ushort raw = BitConverter.ToUInt16(RawData, 2 * (index * channelCount + channel));

                if ((raw & 0x4000) != 0) return SampleFlag.InvertedTrigger;
                if ((raw & 0x8000) != 0) return SampleFlag.Trigger;

                return SampleFlag.None;
            }
            else {
                ushort first = BitConverter.ToUInt16(RawData, index * 4);
                ushort second = BitConverter.ToUInt16(RawData, index * 4 + 2);

                if (((first | second) & 0x2000) != 0) {
                    if (channel == 0) {
                        return SampleFlag.Home;
                    }
                }

                if (((first | second) & 0x8000) != 0 && channel == 1) {
                    return SampleFlag.Home;
                }

                return SampleFlag.None;
            }
        }

        /// <summary>
        /// Scans every sample of the channel once and caches the largest magnitude. Later calls
        /// return the cached value, even if RawData or SampleCount are changed afterwards.
        /// </summary>
        public double GetMaxAbs(int channel) {
            double cached;

            if (maxAbsCache.TryGetValue(channel, out cached)) {
                return cached;
            }

            double max = 0;
            for (int index = 0; index < SampleCount; index++) {
                if (Math.Abs(GetSample(index, channel)) > max) {
                    max = Math.Abs(GetSample(index, channel));
                }
            }

            maxAbsCache[channel] = max;
            return max;
        }

        public int GetMode(int channel) {
            int mode;
            if (modes.TryGetValue(channel, out mode)) {
                return mode;
            }

            return 0;
        }

        public void SetPrimaryRange(int channel, double min, double max) {
            primaryMin[channel] = min;
            primaryMax[channel] = max;
        }

        public void SetSecondaryRange(int channel, double min, double max) {
            secondaryMin[channel] = min;
            secondaryMax[channel] = max;
        }

        public double GetPrimaryMin(int channel) {
            double value;
            if (primaryMin.TryGetValue(channel, out value)) {
                return value;
            }

            return 0;
        }

        public double GetPrimaryMax(int channel) {
            double value;
            if (primaryMax.TryGetValue(channel, out value)) {
                return value;
            }

            return 0;
        }

        public double GetSecondaryMin(int channel) {
            double value;
            if (secondaryMin.TryGetValue(channel, out value)) {
                return value;
            }

            return 0;
        }

        public double GetSecondaryMax(int channel) {
            double value;
            if (secondaryMax.TryGetValue(channel, out value)) {
                return value;
            }

            return 0;
        }

        /// <summary>
        /// Returns the largest value among the masked channels' peak magnitudes and primary min and
        /// max. Starting at 0 means negative band values never lower the result, which DrawPlot
        /// uses to choose yRange.
        /// </summary>
        public double GetMaxRange(int mask) {
            double max = 0;

            for (int channel = 0; channel < ChannelCount(); channel++) {
                if ((1 << channel & mask) != 0) {
                    max = Math.Max(GetMaxAbs(channel), max);
                    max = Math.Max(GetPrimaryMin(channel), max);
                    max = Math.Max(GetPrimaryMax(channel), max);
                }
            }

            return max;
        }

        /// <summary>
        /// GEN2 names are "RtFlap" plus the 1-based number, followed by the configured name if one
        /// is set, or else a registry display name when the second setting is non-zero. Other ECUs
        /// use fixed lookup strings chosen by channel and the isMINI flag.
        /// </summary>
        public string GetChannelName(int channel) {
            if (settings.isGEN2) {
                string name = "RtFlap" + (channel + 1);

                if (settings["RtFlap" + (channel + 1) + "Name_"].ValueString != string.Empty) {
                    name += ": " + settings["RtFlap" + (channel + 1) + "Name_"].ValueString + StringLookup.GetString(-766025061);
                } else if (settings["RtFlap" + (channel + 1) + StringLookup.GetString(-766000331)].ValueIntNoScaleNativeUnit != 0) {
                    name += ": " + itemRegistry.GetDisplayName(settings["RtFlap" + (channel + 1) + StringLookup.GetString(-766000331)].ValueIntNoScaleNativeUnit) + StringLookup.GetString(-766025061);
                }

                return name;
            }

            if (channel == 0) return StringLookup.GetString(-766000188);
            if (settings.isMINI) return StringLookup.GetString(-766000174);
            return StringLookup.GetString(-766000146);
        }
    }
}
