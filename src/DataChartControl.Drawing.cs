/*
 * Draws the chart's plot areas. It renders value grid lines and labels for the highlighted
 * channel, the traces of the main log and of an optional comparison log, a shaded selection range,
 * a scroll bar for the comparison offset, and small labels and callouts. In file-log mode, curves
 * are drawn into one bitmap per plot area (ChannelBitmaps) only when ForceRender or IsResized is
 * set. RebuildLayers recreates those bitmaps and must therefore run before DrawCurves and
 * DrawLogCurves paint into them. DrawTraces then copies the bitmaps to the screen on every paint.
 * In the other mode, curves go straight onto the paint Graphics each time. DrawCurves also fills
 * seriesList with each series' screen positions.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Linq;
using System.Windows.Forms;
using FenleLin.Controls.LogPlotControl;

public sealed partial class DataChartControl : UserControl
{
    /// <summary>
    /// Draws dashed horizontal grid lines and right-aligned value labels for the one channel whose
    /// DataIndex equals HighlightChannel, and only if it is visible. Tick values come from the
    /// channel's display range rounded by GetMinMaxRangeFromValues. Each tick is placed by
    /// normalizing against the channel range (min/max), not the rounded tick range, so rounded
    /// ticks can fall outside the plot area.
    /// </summary>
    private void DrawValueTicks(PaintEventArgs e)
    {
        if (GetShowLabels())
        {
            Pen p;
            Brush b;

            foreach (LogPlotSeries series in PlotSeries)
            {
                // Series assigned to a plot area index at or beyond GetPlotAreaCount() are not
                // drawn.
                if (series.Settings.PlotArea >= GetPlotAreaCount())
                {
                    continue;
                }

                Rectangle pos = plotAreaBounds[series.Settings.PlotArea];

                if (HighlightChannel != series.Settings.DataIndex)
                {
                    continue;
                }

                if (series.IsVisible())
                {
                    // min and max are the channel's display range; every normalized value below is
                    // taken against them.
                    GetChannelRange(series, out double min, out double max);

                    // Tall plot areas (over 250 px) get 8 intervals, others 5; this is only the
                    // starting count.
                    int ticCount = 5;
                    if (pos.Height > 250)
                    {
                        ticCount = 8;
                    }

                    // ticCount is passed by ref, so the helper may change it; the loop below uses
                    // the updated count and draws ticCount + 1 values.
                    FenleLin.Controls.FenleLinLogPlotControl.GetMinMaxRangeFromValues(min, max, out double minTick, out double maxTick, ref ticCount, RealtimeData[series.Settings.DataIndex]);

                    for (int n = 0; n <= ticCount; n++)
                    {
                        // Evenly spaced ticks: with minTick 0, maxTick 10 and ticCount 5, the step
                        // is 2 and the values are 0, 2, 4, 6, 8, 10.
                        double val = minTick + (((maxTick - minTick) / ticCount) * n);

                        double normalizedValue = 0;

                        // A flat channel (min == max) would divide by zero, so every tick stays at
                        // normalized 0.
                        if (min != max)
                        {
                            normalizedValue = (val - min) / (max - min);
                        }

                        int yPos = (int)ValueToY(series, pos, normalizedValue);
                        string valueText = RealtimeData[series.Settings.DataIndex].FormatValue(val);

                        SizeF stringRect = e.Graphics.MeasureString(valueText, DetailFont);

                        // Only interior ticks get a grid line; the first and last ticks get just
                        // their label.
                        if (n != 0 && n != ticCount)
                        {
                            p = new Pen(Color.Gray);

                            // Values of exactly 0 or 1 keep a solid line; all other interior ticks
                            // use a dash of 3 px on and 3 px off.
                            if (val != 0 && val != 1)
                            {
                                p.DashStyle = DashStyle.Custom;
                                p.DashPattern = new float[] { 3, 3 };
                            }

                            e.Graphics.DrawLine(p, pos.Left + 1, yPos, pos.Right - 2, yPos);
                            p.Dispose();
                        }

                        // Labels are drawn only for ticks that lie inside the channel range, i.e.
                        // normalized between 0 and 1 inclusive.
                        if (normalizedValue <= 1 && normalizedValue >= 0)
                        {
                            b = new SolidBrush(Color.Gray);

                            // The label normally sits just above its tick line. If that would push
                            // it past the top of the plot area, it is moved down one text height
                            // to sit below the line. Example: Top 100, yPos 105, text height 12
                            // gives 93, which is above 100, so the label is drawn at 105.
                            float storeDataHeight = yPos - stringRect.Height;

                            if (pos.Top > storeDataHeight)
                            {
                                storeDataHeight += stringRect.Height;
                            }

                            // The x coordinate right-aligns the label 2 px inside the plot area's
                            // right edge.
                            e.Graphics.DrawString(
                                valueText,
                                DetailFont,
                                b,
                                pos.Right - stringRect.Width - 2,
                                storeDataHeight);
                            b.Dispose();
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// File-log mode only. It copies each plot area's prerendered bitmap to the screen, then
    /// overlays the highlighted channel as a 4 px foreground-coloured line. The overlay uses the
    /// same per-column min/max reduction as DrawCurves, but in control coordinates rather than
    /// bitmap coordinates. Nothing is drawn outside file-log mode.
    /// </summary>
    private void DrawTraces(PaintEventArgs e, decimal minOffset, int plotW)
    {
        if (IsFileLog)
        {
            for (int i = 0; i < plotAreaBounds.Count; i++)
            {
                // Bitmaps are drawn at x 0 and at the area's own Y, and are sized to the area by
                // RebuildLayers.
                e.Graphics.DrawImage(ChannelBitmaps[i], 0, plotAreaBounds[i].Y);
            }

            if (HighlightChannel != -1)
            {
                // The filter is on DataIndex, so every visible series sharing the highlighted
                // index gets its own overlay.
                foreach (LogPlotSeries series in PlotSeries.Where(s => s.Settings.DataIndex == HighlightChannel && s.IsVisible()))
                {
                    if (series == null)
                    {
                        continue;
                    }

                    Pen p = new Pen(GetForeColor(), 4);
                    p.LineJoin = LineJoin.Bevel;
                    List<Point> points = new List<Point>();

                    GetChannelRange(series, out double min, out double max);

                    int dataIndex = series.Settings.DataIndex;
                    Rectangle pos = plotAreaBounds[series.Settings.PlotArea];

                    // The sentinels mark that no sample has been seen in the current pixel column;
                    // storedX -1 means no column has started yet.
                    int maxY = int.MinValue;
                    int minY = int.MaxValue;
                    int storedX = -1;

                    // One sample is read per horizontal pixel, starting at the scroll position,
                    // and the loop stops at the end of the log data.
                    for (int i = 0; i < plotW; i++)
                    {
                        int n = i + GetScrollPosition();
                        double normalizedValue = 0;

                        if (n >= Log.DataLength)
                        {
                            break;
                        }

                        if (min != max)
                        {
                            normalizedValue = (Log.GetDataValue(dataIndex, n) - min) / (max - min);
                        }

                        Point currentPoint = new Point((int)TimeToX(Log, n, minOffset), (int)ValueToY(series, pos, normalizedValue));

                        // When the x column changes, the finished column is emitted as its
                        // vertical extent. If the new sample lies at or below the column's lowest
                        // point (larger Y), the column is emitted top then bottom, otherwise
                        // bottom then top, so the line leaves the column from the end nearest the
                        // next sample. Example: column x 10 held Y 40 and 55; a next Y of 60 emits
                        // (10,40),(10,55), while a next Y of 30 emits (10,55),(10,40).
                        if (storedX != currentPoint.X && storedX != -1 && maxY != int.MinValue)
                        {
                            Point oldPoint = new Point(storedX, minY);
                            Point extraPoint = new Point(storedX, maxY);

                            if (maxY != minY)
                            {
                                if ((int)ValueToY(series, pos, normalizedValue) >= extraPoint.Y)
                                {
                                    points.Add(oldPoint);
                                    points.Add(extraPoint);
                                }
                                else
                                {
                                    points.Add(extraPoint);
                                    points.Add(oldPoint);
                                }
                            }
                            else
                            {
                                points.Add(oldPoint);
                            }

                            // Resetting both bounds starts a fresh column, so the current sample
                            // is counted into the new one just below.
                            minY = int.MaxValue;
                            maxY = int.MinValue;
                        }

                        if (maxY < currentPoint.Y)
                        {
                            maxY = currentPoint.Y;
                        }
                        if (minY > currentPoint.Y)
                        {
                            minY = currentPoint.Y;
                        }

                        storedX = currentPoint.X;
                    }

                    // Reduces the polyline by popping the newest kept point for as long as
                    // IsPointNearLine, given the two newest kept points and the incoming point
                    // with tolerance 1e-6, returns true. The existing comments treat such a point
                    // as a duplicate.
                    List<Point> filteredList = new List<Point>();
                    foreach (Point p3 in points)
                    {
                        while (filteredList.Count >= 2 // 2 dots or more
                            && IsPointNearLine(
                                filteredList[filteredList.Count - 2],
                                filteredList[filteredList.Count - 1],
                                p3,
                                1e-6F))
                        {
                            filteredList.RemoveAt(filteredList.Count - 1); // remove duplicate point
                        }

                        filteredList.Add(p3);
                    }

                    // DrawLines needs at least two points.
                    if (filteredList.Count > 1)
                    {
                        e.Graphics.DrawLines(p, filteredList.ToArray());
                    }
                    p.Dispose();
                }
            }
        }
    }

    /// <summary>
    /// File-log mode only, and only when ForceRender or IsResized is set. It disposes the old layer
    /// bitmaps and creates one cleared 32-bit ARGB bitmap per plot area, sized to that area. At
    /// other times the bitmaps, and whatever DrawCurves and DrawLogCurves drew into them, are kept
    /// across paints.
    /// </summary>
    private void RebuildLayers(decimal minOffset)
    {
        if (IsFileLog)
        {
            if (ForceRender || IsResized)
            {
                // Bitmaps hold GDI resources, so they are disposed before the list is cleared
                // rather than just dropped.
                foreach (Bitmap old in ChannelBitmaps)
                    old.Dispose();
                ChannelBitmaps.Clear();

                for (int i = 0; i < plotAreaBounds.Count; i++)
                {
                    Rectangle area = plotAreaBounds[i];

                    Bitmap bitmap = new Bitmap(area.Width, area.Height, PixelFormat.Format32bppArgb);
                    Graphics g = Graphics.FromImage(bitmap);
                    g.SmoothingMode = SmoothingMode.AntiAlias;
                    g.InterpolationMode = InterpolationMode.NearestNeighbor;
                    g.PixelOffsetMode = PixelOffsetMode.None;
                    // Each layer starts filled with the chart background, so when a bitmap is
                    // drawn onto the screen it covers the whole area.
                    g.Clear(GetBackgroundColor());
                    g.Dispose();

                    ChannelBitmaps.Add(bitmap);
                }
            }
        }
    }

    /// <summary>
    /// Shades the selected sample range [RangeStart, RangeEnd] in every plot area with translucent
    /// gray (alpha 80) and a black outline. This happens only outside file-log mode and only when
    /// the range is non-empty.
    /// </summary>
    private void DrawRangeHighlight(PaintEventArgs e, decimal minOffset)
    {
        if (!IsFileLog && RangeEnd > RangeStart)
        {
            foreach (Rectangle area in plotAreaBounds)
            {
                // The range is clipped to what can be shown. Example: RangeStart 100, scroll 150,
                // RangeEnd 400 and DataLength 300 give start 150 and end 299.
                int start = Math.Max(GetScrollPosition(), RangeStart);
                int end = Math.Min(Log.DataLength - 1, RangeEnd);

                int x = (int)TimeToX(Log, start, minOffset);
                int width = (int)TimeToX(Log, end, minOffset) - x;

                Rectangle rangeRect = new Rectangle(x, area.Top, width, area.Height);

                SolidBrush brush = new SolidBrush(Color.FromArgb(80, Color.Gray));
                e.Graphics.FillRectangle(brush, rangeRect);
                e.Graphics.DrawRectangle(Pens.Black, rangeRect);
                brush.Dispose();
            }
        }
    }

    /// <summary>
    /// Draws the comparison-offset bar only when a comparison log is loaded. A 10 px cursor moves
    /// across the bar's width minus the cursor.
    /// </summary>
    private void DrawScrollBar(PaintEventArgs e, Brush cursorBrush, Pen borderPen)
    {
        if (CompareLog != null)
        {
            e.Graphics.FillRectangle(Brushes.WhiteSmoke, ScrollBarBounds);
            e.Graphics.DrawRectangle(borderPen, ScrollBarBounds);

            int cursorW = 10;

            decimal min = GetFileTimeOffset();
            decimal max = GetLogEndTime();

            int remainingW = ScrollBarBounds.Width - cursorW;

            // The position is reversed: CompareOffset at the log end time puts the cursor at the
            // left, and at the file time offset puts it at the right. Example: min 0, max 100,
            // offset 25 and bar width 110 give remainingW 100, p 0.75 and x 75.
            double p = 1.0 - ((double)(CompareOffset - min) / (double)(max - min));
            int x = (int)(remainingW * p);

            e.Graphics.FillRectangle(cursorBrush, x + ScrollBarBounds.X, ScrollBarBounds.Y + 1, cursorW, (ScrollBarBounds.Height - 2));
        }
    }

    /// <summary>
    /// Plots every series of the main log and records its per-pixel screen positions in seriesList.
    /// In file-log mode it redraws the layer bitmaps only on ForceRender or IsResized, in
    /// bitmap-local coordinates and with per-column min/max reduction. Otherwise it draws every
    /// sample directly on each paint, with the highlighted channel underlaid by a 4 px foreground
    /// pen.
    /// </summary>
    private void DrawCurves(PaintEventArgs e, decimal minOffset, int plotW)
    {
        if (IsFileLog)
        {
            if (ForceRender || IsResized)
            {
                // Clear must come before setting Capacity, because List throws if Capacity is set
                // below the current Count.
                seriesList.Clear();
                seriesList.Capacity = PlotSeries.Count;

                for (int layer = 0; layer < plotAreaBounds.Count; layer++)
                {
                    // ChannelBitmaps must already hold a bitmap for every plot area, which
                    // RebuildLayers provides under the same flags.
                    Graphics g = Graphics.FromImage(ChannelBitmaps[layer]);
                    g.SmoothingMode = SmoothingMode.AntiAlias;
                    g.InterpolationMode = InterpolationMode.NearestNeighbor;
                    g.PixelOffsetMode = PixelOffsetMode.None;

                    // Each bitmap receives only the series assigned to its own plot area.
                    foreach (LogPlotSeries series in PlotSeries.Where(s => s.Settings.PlotArea == layer))
                    {
                        if (series.Settings.PlotArea >= GetPlotAreaCount())
                        {
                            continue;
                        }

                        // Plots narrower than 5 px draw nothing and add no metadata for the
                        // series.
                        if (plotW >= 5)
                        {
                            int dataIndex = series.Settings.DataIndex;

                            Rectangle pos = plotAreaBounds[series.Settings.PlotArea];

                            Color dataCamColor = BrightenColor(series.GetEffectiveLineColor());

                            Pen p = new Pen(dataCamColor, 1.5f);

                            // Hidden series are still processed and drawn, but with alpha 0, so
                            // their positions still reach seriesList.
                            if (!series.IsVisible())
                            {
                                p.Color = Color.FromArgb(0, dataCamColor);
                            }

                            GetChannelRange(series, out double min, out double max);

                            List<Point> points = new List<Point>();
                            // Holds one point per pixel; entries past the end of the data keep
                            // their default (0,0).
                            PointF[] ptList = new PointF[plotW];

                            int maxY = int.MinValue;
                            int minY = int.MaxValue;
                            int storedX = -1;

                            for (int i = 0; i < plotW; i++)
                            {
                                int n = i + GetScrollPosition();
                                double pt = 0;
                                if (n >= Log.DataLength)
                                {
                                    break;
                                }

                                if (min != max)
                                {
                                    pt = (Log.GetDataValue(dataIndex, n) - min) / (max - min);
                                }

                                // Y is made relative to the plot area's top, because the bitmap's
                                // origin is that top edge.
                                Point currentPoint = new Point((int)TimeToX(Log, n, minOffset), (int)ValueToY(series, pos, pt) - pos.Y);

                                if (storedX != currentPoint.X && storedX != -1 && maxY != int.MinValue)
                                {
                                    Point oldPoint = new Point(storedX, minY);
                                    Point extraPoint = new Point(storedX, maxY);

                                    if (maxY != minY)
                                    {
                                        if ((int)ValueToY(series, pos, pt) - pos.Y >= extraPoint.Y)
                                        {
                                            points.Add(oldPoint);
                                            points.Add(extraPoint);
                                        }
                                        else
                                        {
                                            points.Add(extraPoint);
                                            points.Add(oldPoint);
                                        }
                                    }
                                    else
                                    {
                                        points.Add(oldPoint);
                                    }

                                    minY = int.MaxValue;
                                    maxY = int.MinValue;
                                }

                                if (maxY < currentPoint.Y)
                                {
                                    maxY = currentPoint.Y;
                                }
                                if (minY > currentPoint.Y)
                                {
                                    minY = currentPoint.Y;
                                }

                                storedX = currentPoint.X;

                                // ptList stores control coordinates (no pos.Y subtraction), unlike
                                // the bitmap points above.
                                ptList[i].X = TimeToX(Log, n, minOffset);
                                ptList[i].Y = ValueToY(series, pos, pt);
                            }

                            List<Point> filteredList = new List<Point>();
                            foreach (Point p3 in points)
                            {
                                while (filteredList.Count >= 2 // 2 dots or more
                                    && IsPointNearLine(
                                        filteredList[filteredList.Count - 2],
                                        filteredList[filteredList.Count - 1],
                                        p3,
                                        1e-6F))
                                {
                                    filteredList.RemoveAt(filteredList.Count - 1); // remove duplicate point
                                }

                                filteredList.Add(p3);
                            }

                            // minOffset here receives the scroll position, a sample index, not the
                            // time offset parameter.
                            seriesList.Add(new ChannelMetadata
                            {
                                dataIndex = dataIndex,
                                paIndex = layer,
                                minOffset = GetScrollPosition(),
                                positions = ptList
                            });

                            if (plotW > 1)
                            {
                                try
                                {
                                    g.DrawLines(p, filteredList.ToArray());
                                }
                                catch (Exception)
                                {
                                }
                            }

                            p.Dispose();
                        }
                    }

                    g.Dispose();
                }
            }
        }
        else
        {
            // In direct mode the metadata and curves are rebuilt on every call.
            seriesList.Clear();
            seriesList.Capacity = PlotSeries.Count;

            foreach (LogPlotSeries series in PlotSeries)
            {
                if (series.Settings.PlotArea < GetPlotAreaCount() && plotW >= 5)
                {
                    int dataIndex = series.Settings.DataIndex;

                    Rectangle pos = plotAreaBounds[series.Settings.PlotArea];

                    Color dataCamColor = BrightenColor(series.GetEffectiveLineColor());

                    Pen p = new Pen(dataCamColor, 1.5f);

                    if (!series.IsVisible())
                    {
                        p.Color = Color.FromArgb(0, dataCamColor);
                    }

                    // The 4 px foreground pen is used only when this series is the highlighted
                    // channel; hidden series make it transparent as well.
                    Pen selectedCamPen = new Pen(GetForeColor(), 4);

                    if (!series.IsVisible())
                    {
                        selectedCamPen.Color = Color.FromArgb(0, dataCamColor);
                    }

                    selectedCamPen.LineJoin = LineJoin.Bevel;

                    GetChannelRange(series, out double min, out double max);

                    // Every sample is drawn unreduced, one point per pixel of plot width.
                    PointF[] ptList = new PointF[plotW];

                    for (int i = 0; i < plotW; i++)
                    {
                        int n = i + GetScrollPosition();
                        double pt = 0;
                        if (n >= Log.DataLength)
                        {
                            break;
                        }

                        if (min != max)
                        {
                            pt = (Log.GetDataValue(dataIndex, n) - min) / (max - min);
                        }

                        ptList[i].X = TimeToX(Log, n, minOffset);
                        ptList[i].Y = ValueToY(series, pos, pt);
                    }

                    seriesList.Add(new ChannelMetadata
                    {
                        dataIndex = dataIndex,
                        minOffset = GetScrollPosition(),
                        positions = ptList,
                        paIndex = series.Settings.PlotArea
                    });

                    if (plotW > 1)
                    {
                        // The thick highlight is drawn first, so the thin coloured curve stays
                        // visible on top of it.
                        if (HighlightChannel == dataIndex)
                        {
                            e.Graphics.DrawLines(selectedCamPen, ptList);
                        }

                        e.Graphics.DrawLines(p, ptList);
                    }

                    selectedCamPen.Dispose();
                    p.Dispose();
                }
            }
        }
    }

    /// <summary>
    /// Overlays the comparison log as dotted (1 px on, 1 px off) curves in the same colours and
    /// value scales as the main series. Its samples are found by shifting the visible time window
    /// by CompareOffset. They are placed on x by TimeToX with the same shift, which lines them up
    /// with the main log. Channels that CompareLog.IsChValid rejects are skipped.
    /// </summary>
    private void DrawLogCurves(PaintEventArgs e, decimal minOffset, int plotW)
    {
        if (CompareLog != null)
        {
            // cPos and cEnd are the comparison log's sample indices at the start and end of the
            // visible window, both shifted by CompareOffset.
            int cPos = CompareLog.FindDataPtFromTime(minOffset + CompareOffset);
            int cEnd = CompareLog.FindDataPtFromTime(minOffset + (decimal)GetVisibleTimeSpan() + CompareOffset);

            if (IsFileLog)
            {
                if (ForceRender || IsResized)
                {
                    for (int layer = 0; layer < plotAreaBounds.Count; layer++)
                    {
                        Graphics g = Graphics.FromImage(ChannelBitmaps[layer]);
                        g.SmoothingMode = SmoothingMode.AntiAlias;
                        g.InterpolationMode = InterpolationMode.NearestNeighbor;
                        g.PixelOffsetMode = PixelOffsetMode.None;

                        foreach (LogPlotSeries series in PlotSeries.Where(s => s.Settings.PlotArea == layer))
                        {
                            int dataIndex = series.Settings.DataIndex;

                            if (series.Settings.PlotArea >= GetPlotAreaCount())
                            {
                                continue;
                            }

                            // Both a usable plot width and a channel present in the comparison log
                            // are required.
                            if (plotW >= 5 && CompareLog.IsChValid(dataIndex))
                            {
                                Rectangle pos = plotAreaBounds[series.Settings.PlotArea];

                                Color dataCamColor = BrightenColor(series.GetEffectiveLineColor());

                                Pen p = new Pen(dataCamColor, 1.5f);

                                if (!series.IsVisible())
                                {
                                    p.Color = Color.FromArgb(0, dataCamColor);
                                }

                                // Setting DashPattern makes the comparison curve dotted so it can
                                // be told apart from the main trace.
                                p.DashPattern = new float[] { 1, 1 };

                                GetChannelRange(series, out double min, out double max);

                                List<Point> points = new List<Point>();

                                int maxY = int.MinValue;
                                int minY = int.MaxValue;
                                int storedX = -1;

                                for (int i = cPos; i < cEnd; i++)
                                {
                                    double pt = 0;
                                    if (i >= CompareLog.DataLength)
                                    {
                                        break;
                                    }

                                    if (min != max)
                                    {
                                        pt = (CompareLog.GetDataValue(dataIndex, i) - min) / (max - min);
                                    }

                                    // Points are bitmap-local, like those in DrawCurves, so they
                                    // land in the right place in the layer bitmap.
                                    Point currentPoint = new Point((int)TimeToX(CompareLog, i, minOffset + CompareOffset), (int)ValueToY(series, pos, pt) - pos.Y);

                                    if (storedX != currentPoint.X && storedX != -1 && maxY != int.MinValue)
                                    {
                                        Point oldPoint = new Point(storedX, minY);
                                        Point extraPoint = new Point(storedX, maxY);

                                        if (maxY != minY)
                                        {
                                            if ((int)ValueToY(series, pos, pt) - pos.Y >= extraPoint.Y)
                                            {
                                                points.Add(oldPoint);
                                                points.Add(extraPoint);
                                            }
                                            else
                                            {
                                                points.Add(extraPoint);
                                                points.Add(oldPoint);
                                            }
                                        }
                                        else
                                        {
                                            points.Add(oldPoint);
                                        }

                                        minY = int.MaxValue;
                                        maxY = int.MinValue;
                                    }

                                    if (maxY < currentPoint.Y)
                                    {
                                        maxY = currentPoint.Y;
                                    }
                                    if (minY > currentPoint.Y)
                                    {
                                        minY = currentPoint.Y;
                                    }

                                    storedX = currentPoint.X;
                                }

                                List<Point> filteredList = new List<Point>();
                                foreach (Point p3 in points)
                                {
                                    while (filteredList.Count >= 2 // 2 dots or more
                                        && IsPointNearLine(
                                            filteredList[filteredList.Count - 2],
                                            filteredList[filteredList.Count - 1],
                                            p3,
                                            1e-6F))
                                    {
                                        filteredList.RemoveAt(filteredList.Count - 1); // remove duplicate point
                                    }

                                    filteredList.Add(p3);
                                }

                                if (plotW > 1)
                                {
                                    try
                                    {
                                        g.DrawLines(p, filteredList.ToArray());
                                    }
                                    catch (Exception)
                                    {
                                    }
                                }

                                p.Dispose();
                            }
                        }

                        g.Dispose();
                    }
                }

                // File-log mode stops here so the comparison curves are not also drawn directly;
                // between rebuilds they appear only through the bitmaps.
                return;
            }

            foreach (LogPlotSeries series in PlotSeries)
            {
                int dataIndex = series.Settings.DataIndex;

                if (series.Settings.PlotArea < GetPlotAreaCount() && plotW >= 5 && CompareLog.IsChValid(dataIndex))
                {
                    Rectangle pos = plotAreaBounds[series.Settings.PlotArea];

                    Pen p = new Pen(BrightenColor(series.GetEffectiveLineColor()), 1.5f);
                    p.DashPattern = new float[] { 1, 1 };

                    GetChannelRange(series, out double min, out double max);

                    // A list is used because the number of samples, cEnd - cPos, depends on the
                    // offset and the window.
                    List<PointF> ptList = new List<PointF>();
                    for (int i = cPos; i < cEnd; i++)
                    {
                        double pt = 0;

                        if (min != max)
                        {
                            pt = (CompareLog.GetDataValue(dataIndex, i) - min) / (max - min);
                        }

                        PointF pointToAdd = new PointF(0, 0);
                        pointToAdd.X = TimeToX(CompareLog, i, minOffset + CompareOffset);
                        pointToAdd.Y = ValueToY(series, pos, pt);

                        ptList.Add(pointToAdd);
                    }

                    // Fewer than two points cannot form a line, so nothing is drawn.
                    if (ptList.Count > 1)
                    {
                        e.Graphics.DrawLines(p, ptList.ToArray());
                    }

                    p.Dispose();
                }
            }
        }
    }

    /// <summary>
    /// Draws text centred in a rounded box whose fill shows state, all at alpha 200: yellow when
    /// GetModified() is true, otherwise lime green when fit-to-window is on, otherwise hot pink.
    /// The border and text use ForeColor.
    /// </summary>
    private void DrawRoundedLabel(Graphics g, Rectangle rect, string text)
    {
        Brush textBrush = new SolidBrush(this.ForeColor);
        Pen borderPen = new Pen(this.ForeColor);

        GraphicsPath path = new GraphicsPath();
        // AddArc takes the size of the ellipse's bounding box, so 6 produces corners of radius 3.
        int radius = 6;
        // Arcs are added clockwise from the top-right corner; the path fills in the straight edges
        // between them, and CloseFigure joins the last arc back to the first.
        path.AddArc(rect.X + rect.Width - radius, rect.Y, radius, radius, 270, 90);
        path.AddArc(rect.X + rect.Width - radius, rect.Y + rect.Height - radius, radius, radius, 0, 90);
        path.AddArc(rect.X, rect.Y + rect.Height - radius, radius, radius, 90, 90);
        path.AddArc(rect.X, rect.Y, radius, radius, 180, 90);
        path.CloseFigure();

        if (GetModified())
        {
            SolidBrush fill = new SolidBrush(Color.FromArgb(200, Color.Yellow));
            g.FillPath(fill, path);
            fill.Dispose();
        }
        else if (GetFitToWindow())
        {
            SolidBrush fill = new SolidBrush(Color.FromArgb(200, Color.LimeGreen));
            g.FillPath(fill, path);
            fill.Dispose();
        }
        else
        {
            SolidBrush fill = new SolidBrush(Color.FromArgb(200, Color.HotPink));
            g.FillPath(fill, path);
            fill.Dispose();
        }

        g.DrawPath(borderPen, path);

        StringFormat format = new StringFormat();
        format.Alignment = StringAlignment.Center;
        format.LineAlignment = StringAlignment.Center;

        g.DrawString(text, LabelFont, textBrush, rect, format);

        format.Dispose();
        textBrush.Dispose();
        borderPen.Dispose();
        path.Dispose();
    }

    /// <summary>
    /// Draws a leader line from location, 2 px down then 10 px down, then 5 px sideways, ending at
    /// a 14 px-high box that holds the text. alignLeft sends the leader left and places the box so
    /// its right edge sits at the leader's end. Example: location (100,50), text width 30 and
    /// alignLeft give end (95,62) and box (61,55,34,14).
    /// </summary>
    private void DrawCallout(Graphics g, Point location, string text, bool alignLeft)
    {
        SizeF textSize = g.MeasureString(text, LabelFont);

        Point start = location;
        start.Y += 2;

        Point corner = start;
        corner.Y += 10;

        Point end = corner;
        if (alignLeft)
        {
            end.X -= 5;
        }
        else
        {
            end.X += 5;
        }

        Rectangle box;
        if (alignLeft)
        {
            box = new Rectangle(end.X - (int)textSize.Width - 4, end.Y - 7, (int)textSize.Width + 4, 14);
        }
        else
        {
            box = new Rectangle(end.X, end.Y - 7, (int)textSize.Width + 4, 14);
        }

        Brush textBrush = new SolidBrush(this.ForeColor);
        Pen linePen = new Pen(Color.WhiteSmoke);
        Brush fillBrush = new SolidBrush(Color.WhiteSmoke);

        g.DrawLine(linePen, start, corner);
        g.DrawLine(linePen, corner, end);
        g.FillRectangle(fillBrush, box);
        g.DrawRectangle(linePen, box);

        StringFormat format = new StringFormat();
        format.LineAlignment = StringAlignment.Center;
        format.Alignment = StringAlignment.Center;

        g.DrawString(text, LabelFont, textBrush, box, format);

        textBrush.Dispose();
        linePen.Dispose();
        fillBrush.Dispose();
        format.Dispose();
    }

    /// <summary>
    /// Brightens line colours by 30%, capped at 255, only when the background's red component is 0;
    /// alpha is kept. Example: (100,200,50) becomes (130,255,65).
    /// </summary>
    private Color BrightenColor(Color color)
    {
        if (GetBackgroundColor().R == 0)
        {
            return Color.FromArgb(
                Math.Min((int)color.A, 255),
                Math.Min((int)(color.R * 1.3), 255),
                Math.Min((int)(color.G * 1.3), 255),
                Math.Min((int)(color.B * 1.3), 255));
        }

        return color;
    }

    /// <summary>
    /// Gives the visible part of the log as a rectangle in PlotBounds, or the whole PlotBounds when
    /// the log is empty. x is the accumulated time at the scroll position times pixels per unit.
    /// The width is the seconds that fit in the plot (Width / pixels per second) times pixels per
    /// unit. Example: width 500, 50 px/s and 2 px/unit give 10 s and a width of 20.
    /// </summary>
    private Rectangle GetVisibleWindow()
    {
        if (Log.DataLength == 0)
        {
            return PlotBounds;
        }

        double pixelsPerUnit = GetPixelsPerUnit();
        int x = (int)((double)Log.GetAccumulatedTime(GetScrollPosition()) * pixelsPerUnit);
        int width = (int)(pixelsPerUnit * PlotBounds.Width / GetPixelsPerSecond());

        return new Rectangle(PlotBounds.Left + x, PlotBounds.Top, width, PlotBounds.Height);
    }
}
