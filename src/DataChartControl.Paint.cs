/*
 * Paints the chart control. OnPaint draws, in order: the background, the plot areas, the range and
 * condition highlights, the curves and markers, the cursor with its timestamp callouts, the
 * legend, the overview strip and the live-data label. Almost every step maps a sample to a pixel
 * with TimeToX against one shared accTime, the time of the first visible sample. DrawLegend and
 * DrawTimeMarkers read and write shared fields (LabelBelow, LabelChannel, ReferenceFrame), so the
 * order of calls in OnPaint matters. The flags IsResized and ForceRender gate the costlier
 * overlays and the overview bitmap, and they are cleared at the end of each full paint.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using FenleLin.Dialogs;
using FenleLin.Controls.LogPlotControl;
using System.Threading.Tasks;
using System.Diagnostics;

public sealed partial class DataChartControl : UserControl
{
    protected override void OnPaint(PaintEventArgs e)
    {
        // Restarted at the start of each paint, so FrameTimer measures the time since the current
        // frame began.
        FrameTimer.Restart();

        // Once a file log is seen, IsFileLog stays true; nothing in this method ever sets it back
        // to false.
        if (Log is FilePlotLogHandler)
            IsFileLog = true;
        HighResTimer paintTimer = new HighResTimer();
        paintTimer.Start();
        Brush backBrush = new SolidBrush(GetPlotColor());
        // The whole client area is filled with the plot color before base.OnPaint, so any handler
        // attached to Paint draws over a clean background.
        e.Graphics.FillRectangle(backBrush, ClientRectangle);
        backBrush.Dispose();
        base.OnPaint(e);

        e.Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;

        Brush brushFore = new SolidBrush(ForeColor);
        Pen penFore = new Pen(ForeColor);
        Brush brushCursor = new SolidBrush(GetBackgroundColor());
        Pen penWhite = new Pen(GetForeColor());
        Brush plotAreasShadow = new SolidBrush(Color.FromArgb(200, GetBackgroundColor()));

        foreach (var p in plotAreaBounds)
        {
            // An angle of 90 degrees makes the gradient run vertically, from grid color at the top
            // to background color at the bottom, inside each plot area.
            var plotAreaGradBrush = new LinearGradientBrush(p, GetGridColor(), GetBackgroundColor(), 90);
            e.Graphics.FillRectangle(plotAreaGradBrush, p);
            // The border is offset by one pixel on every side, so it frames the gradient without
            // covering its edge pixels.
            e.Graphics.DrawRectangle(penWhite, p.X - 1, p.Y - 1, p.Width + 1, p.Height + 1);
            plotAreaGradBrush.Dispose();
        }

        // A log that exists but has no samples still gets the centered NoDataText, yet painting
        // goes on after it; only a null log stops the paint below.
        if (Log == null || Log.DataLength == 0)
        {
            Font fnt = new Font("Arial", 14);
            Brush fntBrush = new SolidBrush(GetForeColor());

            foreach (var p in plotAreaBounds)
            {
                StringFormat sf = new StringFormat();
                sf.LineAlignment = StringAlignment.Center;
                sf.Alignment = StringAlignment.Center;
                e.Graphics.DrawString(NoDataText, fnt, fntBrush, p, sf);
            }
            fnt.Dispose();
            fntBrush.Dispose();
        }

        if (Log == null)
            return;

        Stopwatch chrono = new Stopwatch();
        chrono.Start();

        //make sure index is within bounds
        if (GetFitToWindow())
        {
            // In fit-to-window mode the view follows the newest sample. The cursor is pinned to
            // the last index and then bounded to 0..DataLength-1, which turns the -1 of an empty
            // log into 0.
            ScrollToIndex(Log.DataLength - 1);
            CursorIndex = Log.DataLength - 1;
            CursorIndex = GraphicsHelpers.ClampInt(CursorIndex, 0, Log.DataLength - 1);
        }

        DrawScrollBar(e, brushFore, penWhite);

        //accumulated time starting at front marker (first visible)
        decimal accTime = Log.GetAccumulatedTime(GetScrollPosition());
        //frame nr next to front marker (last visible)
        int lastFrame = ActiveLog.FindDataPtFromTime(accTime + (decimal)GetVisibleTimeSpan()) - GetScrollPosition();

        //  determine substraction of time when front marker not on first index
        if (GetScrollPosition() != 0 && GetFitToWindow())
        {
            // This shifts accTime so the window ends exactly at the last sample. Example: last
            // sample at 100 s, accTime 58 s and span 40 s give timeErr = 2, so accTime becomes 60
            // and the view covers 60–100 s.
            decimal timeErr = Log.GetAccumulatedTime(Log.DataLength - 1) - accTime - (decimal)GetVisibleTimeSpan();
            accTime += timeErr;
        }

        DrawRangeHighlight(e, accTime);
        RebuildLayers(accTime);

        UpdateTimeOffset(accTime);

        // The selection range is drawn into the per-area ChannelBitmaps, indexed in plotAreaBounds
        // order, and not onto the screen. It is drawn only on a paint that follows a resize, after
        // RebuildLayers has run for this accTime.
        if (RangeEnd > RangeStart && IsResized && IsFileLog)
        {
            int n = 0;

            foreach (var p in plotAreaBounds)
            {
                // The highlight starts at whichever comes later, the first visible sample or
                // RangeStart, and is cut off at the last sample of the log.
                int index = Math.Max(GetScrollPosition(), RangeStart);
                int endIndex = Math.Min(Log.DataLength - 1, RangeEnd);

                var x1 = (int)TimeToX(Log, index, accTime);
                var x2 = (int)TimeToX(Log, endIndex, accTime) - x1;

                Rectangle rect = new Rectangle(x1, -1, x2, p.Height);

                Brush selectArea = new SolidBrush(Color.FromArgb(80, Color.Gray));

                Graphics graph = Graphics.FromImage(ChannelBitmaps[n]);
                graph.FillRectangle(selectArea, rect);
                graph.DrawRectangle(Pens.Black, rect);
                selectArea.Dispose();
                n++;
            }
        }

        // This scans the visible frames for runs where SampleCount's channel satisfies Comparison
        // against ConditionValue, and shades each run red in the channel bitmaps.
        if (HasSelectedChannel && Log.IsChValid(SampleCount) && IsResized && IsFileLog)
        {
            bool wasMatching = false;
            bool isMatching = false;
            int matchStart = 0;
            for (int i = 0; i < lastFrame; i++)
            {
                int index = i + GetScrollPosition();
                if (index >= Log.DataLength)
                    break;

                double value = Log.GetDataValue(SampleCount, index);
                // A run opens on the first matching sample after a non-match, and matchStart
                // records its frame offset. Example: samples 2–4 match and 5 does not, so at i=5 a
                // rectangle spans TimeToX(scroll+2) to TimeToX(scroll+5).
                if (Compare(value, Comparison, ConditionValue))
                {
                    if (!wasMatching)
                    {
                        isMatching = true;
                        matchStart = i;
                    }
                }
                else
                {
                    isMatching = false;
                }
                // Forcing the state to "not matching" on the last visible frame closes a run that
                // is still open, so a match reaching the right edge is still drawn.
                if (i == lastFrame - 1)
                    isMatching = false;

                if (!isMatching && wasMatching)
                {
                    int n = 0;
                    foreach (var p in plotAreaBounds)
                    {
                        int x1 = (int)TimeToX(Log, matchStart + GetScrollPosition(), accTime);
                        int width = (int)TimeToX(Log, i + GetScrollPosition(), accTime) - x1;
                        Graphics graph = Graphics.FromImage(ChannelBitmaps[n]);
                        Rectangle rect = new Rectangle(x1, 0, width, p.Height);
                        Brush matchArea = new SolidBrush(Color.FromArgb(50, Color.Red));
                        graph.FillRectangle(matchArea, rect);
                        graph.DrawRectangle(Pens.Black, rect);
                        matchArea.Dispose();
                        n++;
                    }
                }
                wasMatching = isMatching;
            }
        }

        DrawLogCurves(e, accTime, lastFrame);
        DrawCurves(e, accTime, lastFrame);
        DrawTraces(e, accTime, lastFrame);
        DrawValueTicks(e);
        DrawTimeMarkers(e, accTime);
        // The exact type is compared, so a subclass of RealtimeDataPlotLogHandler would not get
        // marker lines.
        if (Log.GetType() == typeof(RealtimeDataPlotLogHandler) && GetPlotAreaCount() != 0)
        {
            var log = Log as RealtimeDataPlotLogHandler;
            Pen redPen = new Pen(Color.Red);
            for (int i = 0; i < lastFrame; i++)
            {
                // Every marked sample in the visible frames gets a red vertical line through all
                // plot areas at its x position.
                if (log.GetMarked(GetScrollPosition() + i))
                {
                    int x = (int)TimeToX(Log, GetScrollPosition() + i, accTime);
                    foreach (var p in plotAreaBounds)
                    {
                        e.Graphics.DrawLine(redPen, x, p.Y, x, p.Bottom - 1);
                    }
                }
            }
            redPen.Dispose();
        }
        int CursorX = (int)TimeToX(Log, GetCurrentIndex(), accTime);
        foreach (var p in plotAreaBounds)
        {
            // Coordinates beyond ±100000 pixels stop the paint right here, so the callouts,
            // legend, overview strip and the flag resets at the end are not reached in that frame.
            if (CursorX > 100000 || -100000 > CursorX || p.Y > 100000 || -100000 > p.Y || p.Bottom > 100000 || -100000 > p.Bottom )
                return;
            e.Graphics.DrawLine(Pens.Turquoise, CursorX, p.Y, CursorX, p.Bottom - 1);
        }
        {
            string startSlider = Log.GetTimestamp(GetScrollPosition());
            string endSlider = Log.GetTimestamp(GetScrollPosition() + lastFrame - 1);
            string cursorTime = Log.GetTimestamp(GetCurrentIndex());
            // The start and end timestamp callouts are hidden when the cursor is within 120 px of
            // that edge, so they do not overlap the cursor callout.
            if (startSlider != string.Empty && CursorX > 120)
            {
                DrawCallout(e.Graphics, new Point(plotAreaBounds[0].Left, plotAreaBounds[plotAreaBounds.Count - 1].Bottom), startSlider, false);
            }
            if (endSlider != string.Empty && Width - CursorX > 120)
            {
                DrawCallout(e.Graphics, new Point(plotAreaBounds[0].Right, plotAreaBounds[plotAreaBounds.Count - 1].Bottom), endSlider, true);
            }
            if (cursorTime != string.Empty)
            {
                // Past a third of the client width, the cursor callout uses the same flag as the
                // right-edge callout; otherwise it uses the flag of the left-edge callout.
                if (CursorX > ClientRectangle.Width * 0.33)
                {
                    DrawCallout(e.Graphics, new Point(CursorX, plotAreaBounds[plotAreaBounds.Count - 1].Bottom), cursorTime, true);
                }
                else
                {
                    DrawCallout(e.Graphics, new Point(CursorX, plotAreaBounds[plotAreaBounds.Count - 1].Bottom), cursorTime, false);
                }
            }
        }
        DrawLegend(e, penWhite, plotAreasShadow);


        Rectangle CursorBox = GetVisibleWindow();

        // A change in the visible window's X position or width marks the cached overview bitmap
        // stale, so it is rendered again below.
        if (LastLegendBounds.Width != CursorBox.Width || LastLegendBounds.X != CursorBox.X)
        {
            BitmapDirty = true;
        }
        LastLegendBounds = CursorBox;

        // With panning allowed and more than 10 samples, the strip shows the visible window as a
        // box. Otherwise it shows a solid bar, plus a red 5 px reference mark when ReferenceFrame
        // is inside the log.
        if (GetAllowPan() && Log.DataLength > 10)
        {
            e.Graphics.FillRectangle(Brushes.Gray, PlotBounds);
            e.Graphics.DrawRectangle(penWhite, PlotBounds);
            e.Graphics.FillRectangle(brushCursor, CursorBox);
            e.Graphics.DrawRectangle(penWhite, CursorBox.X, CursorBox.Y, CursorBox.Width, CursorBox.Height);
        }
        else
        {
            e.Graphics.FillRectangle(Brushes.WhiteSmoke, PlotBounds);
            e.Graphics.DrawRectangle(penWhite, PlotBounds);
            e.Graphics.FillRectangle(brushFore, CursorBox.X, PlotBounds.Y + 1, CursorBox.Width, PlotBounds.Height - 2);
            if (ReferenceFrame > 0 && Log.DataLength > ReferenceFrame)
            {
                // Multiplying before dividing keeps integer precision. Example: a width of 400,
                // ReferenceFrame 250 and DataLength 1000 give 100 px from the strip's left edge.
                int widthUserPos = (PlotBounds.Width * ReferenceFrame / Log.DataLength);
                e.Graphics.FillRectangle(Brushes.Red, (widthUserPos + PlotBounds.X), PlotBounds.Y + 1, 5, PlotBounds.Height - 2);
            }
        }

        if (GetAllowPan() && Log.DataLength > 10 && Log is FilePlotLogHandler)
        {
            // The overview image is rendered again only when it is stale or forced; otherwise the
            // bitmap cached from an earlier paint is drawn as it is.
            if (BitmapDirty || ForceRender)
            {
                var renderJob = new BitmapRenderJob();
                BitmapDirty = false;
                renderJob.LogHandler = Log as FilePlotLogHandler;
                if (PlotImage != null)
                    PlotImage.Dispose();
                PlotImage = new Bitmap(PlotBounds.Width, PlotBounds.Height);
                Graphics gf = Graphics.FromImage(PlotImage);
                gf.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
                gf.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.NearestNeighbor;
                gf.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.None;
                Point[] points = new Point[PlotBounds.Width];
                renderJob.DataPointIndices = new int[PlotBounds.Width];
                renderJob.TimeStep = GetPixelsPerUnit();

                // FillDataPointIndex runs in parallel for each pixel column 0..Width-1. The loop
                // below then reads DataPointIndices[xpos] as the log index shown at that column.
                Parallel.For(0, PlotBounds.Width, renderJob.FillDataPointIndex);

                foreach (LogPlotSeries item in PlotSeries)
                {
                    int i = item.Settings.DataIndex;

                    // Only series on plot area 0 appear in the overview. The points array is
                    // reused and overwritten for each series.
                    if (item.Settings.PlotArea == 0)
                    {
                        Pen p = new Pen(BrightenColor(item.GetEffectiveLineColor()), 1.5f);

                        double dataMin;
                        double dataMax;
                        GetChannelRange(item, out dataMin, out dataMax);

                        for (int xpos = 0; xpos < PlotBounds.Width; xpos++)
                        {
                            int x = renderJob.DataPointIndices[xpos];

                            if (x >= Log.DataLength)
                                break;

                            double percentY;
                            // Each value is normalized to 0..1 over the channel's range. A flat
                            // channel, where min equals max, is drawn at 0 so that it never
                            // divides by zero.
                            if (dataMin == dataMax)
                                percentY = 0d;
                            else
                                percentY = (Log.GetDataValue(i, x) - dataMin) / (dataMax - dataMin);
                            points[xpos].X = xpos + PlotBounds.X;
                            points[xpos].Y = (int)ValueToY(item, PlotBounds, percentY);
                        }
                        gf.DrawLines(p, points);
                        p.Dispose();
                    }
                }
                var sfile = ActiveLog as FilePlotLogHandler;
                if (sfile != null && sfile.RefTimeFrameNr != 0)
                {
                    // The reference line sits at the reference frame's accumulated time scaled by
                    // pixels per unit, measured from the strip's left edge.
                    double pos = (double)sfile.GetAccumulatedTime(sfile.RefTimeFrameNr) * GetPixelsPerUnit() + PlotBounds.X;

                    gf.DrawLine(Pens.DarkGray, (int)pos, PlotBounds.Top + 1, (int)pos, PlotBounds.Bottom - 2);
                }
                gf.Dispose();
            }
            e.Graphics.DrawImage(PlotImage, PlotBounds);
        }

        if (Log.SupportRTData())
        {
            // The label width is 95 px for "Hist. series" and 60 px for the others, inset 5 px
            // from the top-right corner of the first plot area. ButtonBounds is kept in a field,
            // so the rectangle outlives this paint.
            int xOffset = 0;
            if (GetModified())
            {
                xOffset = 95;
                ButtonBounds = new Rectangle(plotAreaBounds[0].Right - xOffset - 5, plotAreaBounds[0].Top + 5, xOffset, 18);
                DrawRoundedLabel(e.Graphics, ButtonBounds, "Hist. series");
            }
            else if (GetFitToWindow())
            {
                xOffset = 60;
                ButtonBounds = new Rectangle(plotAreaBounds[0].Right - xOffset - 5, plotAreaBounds[0].Top + 5, xOffset, 18);
                DrawRoundedLabel(e.Graphics, ButtonBounds, "File RT");
            }
            else
            {
                xOffset = 60;
                ButtonBounds = new Rectangle(plotAreaBounds[0].Right - xOffset - 5, plotAreaBounds[0].Top + 5, xOffset, 18);
                DrawRoundedLabel(e.Graphics, ButtonBounds, "Logging");
            }
        }

        brushFore.Dispose();
        brushCursor.Dispose();
        penFore.Dispose();
        plotAreasShadow.Dispose();

        paintTimer.Sample();
        PaintedOnce = true;
        // Clearing these flags means the range and match overlays, and a forced overview render,
        // happen once per request and not on every paint.
        IsResized = false;
        ForceRender = false;
    }

    private void UpdateTimeOffset(decimal accTime)
    {
    }

    /// <summary>
    /// Draws a legend box in the top-left corner of each plot area. Each box lists the series that
    /// belong to that area, with their current values, an optional reference value from CompareLog,
    /// and a hover tooltip for the highlighted channel.
    /// </summary>
    private void DrawLegend(System.Windows.Forms.PaintEventArgs e, Pen p, Brush backColor)
    {
        // axisNr tracks which plot area the current box belongs to. Without LabelBelow, the areas
        // are sorted bottom-first and axisNr counts down from the last one; with it, the list
        // keeps its order and axisNr counts up from 0.
        int axisNr = plotAreaBounds.Count - 1;
        List<Rectangle> sortedPlotAreas;
        if (!LabelBelow)
            sortedPlotAreas = plotAreaBounds.OrderByDescending(x => x.Y).ToList();
        else
            sortedPlotAreas = plotAreaBounds;
        // LabelBelow is copied before the loop because the loop body rewrites it, and the
        // direction of axisNr must stay fixed during one pass.
        bool labelBelow = LabelBelow;
        if (labelBelow)
            axisNr = 0;

        foreach (var o in sortedPlotAreas)
        {
            GraphSeriesList graphPositions = new GraphSeriesList();

            int currentIndex = GetCurrentIndex();
            int lineNr = -1;
            if (CompareLog != null)
            {
                // The compare log's row is found at the cursor's time shifted by CompareOffset.
                // lineNr stays -1 when that time is before 0 or past the main log's end, and then
                // no "(R:...)" value is added.
                decimal compareTime = Log.GetAccumulatedTime(currentIndex) + CompareOffset;
                if (compareTime >= decimal.Zero && Log.GetAccumulatedTime(Log.DataLength - 1) >= compareTime)
                    lineNr = CompareLog.FindDataPtFromTime(compareTime);
            }

            for (int i = 0; i < PlotSeries.Count; i++)
            {
                var item = PlotSeries[i];
                if (item.Settings.PlotArea == axisNr)
                {
                    string valStr = Log.GetDataValueString(item.Settings.DataIndex, currentIndex);
                    string name = Log.GetChName(item.Settings.DataIndex);
                    if (CompareLog != null && CompareLog.IsChValid(item.Settings.DataIndex) && lineNr >= 0 && CompareLog.DataLength > lineNr)
                    {
                        valStr = valStr + " (R:" + CompareLog.GetDataValueString(item.Settings.DataIndex, lineNr) + ")";
                    }
                    SizeF v = e.Graphics.MeasureString(valStr, LabelFont);
                    int fontBoxValWidth = (int)v.Width;
                    SizeF n = e.Graphics.MeasureString(name, NameFont);
                    int fontBoxNameWidth = (int)Math.Round(n.Width);

                    graphPositions.AddSeries(name, valStr, fontBoxNameWidth, fontBoxValWidth, BrightenColor(item.GetEffectiveLineColor()), item.Settings.DataIndex);
                }
            }
            // Each series is given 17 scaled pixels, capped at the area's height. Example at scale
            // 1: 5 series need 85 px, so in a 60 px area the box is 59 px high and hasScrollOption
            // becomes true.
            int boxheight = Math.Min(graphPositions.Series.Count * ScaleManager.ScaleInt(17), o.Height) - ScaleManager.ScaleInt(1);
            bool hasScrollOption = ((graphPositions.Series.Count * ScaleManager.ScaleInt(17)) > o.Height);
            Rectangle graphSelectionBox = new Rectangle(o.Left + ScaleManager.ScaleInt(1), o.Top + ScaleManager.ScaleInt(1),
                                                        graphPositions.MaxRow() + ScaleManager.ScaleInt(13) + graphPositions.MaxColumn(),
                                                        boxheight);
            // On hover the box grows to its full height. If it then reaches below its area, this
            // area claims LabelChannel; if it passes the control's bottom, it is shifted up and
            // LabelBelow is set for the next paint.
            if (graphSelectionBox.Contains(MouseLocation))
            {
                graphSelectionBox = new Rectangle(graphSelectionBox.X, graphSelectionBox.Y, graphSelectionBox.Width, graphPositions.Series.Count * ScaleManager.ScaleInt(17));
                LabelBelow = false;
                if (graphSelectionBox.Bottom > o.Bottom)
                {
                    LabelChannel = axisNr;
                }
                if (graphSelectionBox.Bottom > this.Bottom)
                {
                    graphSelectionBox.Y = (graphSelectionBox.Y - (graphSelectionBox.Bottom - o.Bottom));
                    LabelBelow = true;
                    LabelChannel = axisNr;
                }
            }
            else if (LabelChannel == axisNr)
            {
                LabelChannel = -1;
                LabelBelow = false;
            }
            e.Graphics.FillRectangle(backColor, graphSelectionBox);
            e.Graphics.DrawRectangle(p, graphSelectionBox);
            {
                int position = 0;
                bool allLabelsWritten = false;
                foreach (var gPos in graphPositions.Series)
                {
                    var drawingBrush = new SolidBrush(gPos.Color);

                    // Names are right-aligned at MaxColumn, and the values start 10 scaled pixels
                    // to the right of that column. Rows step by 14 scaled pixels.
                    int tempX = graphSelectionBox.Left + graphPositions.MaxColumn() - gPos.Column;
                    int tempY = (position * ScaleManager.ScaleInt(14)) + graphSelectionBox.Top + ScaleManager.ScaleInt(2);

                    int HotSpot2_X = graphSelectionBox.Left + graphPositions.MaxColumn() + ScaleManager.ScaleInt(10);
                    int HotSpot2_Y = (position * ScaleManager.ScaleInt(14)) + graphSelectionBox.Top + ScaleManager.ScaleInt(2);

                    // The series is found by line color, so the first series with that color
                    // receives the label's bounds through SetPlotBounds.
                    var plotObj = PlotSeries.FirstOrDefault(x => x.GetEffectiveLineColor() == gPos.Color);
                    if (plotObj != null)
                        plotObj.SetPlotBounds(new Rectangle(graphSelectionBox.Left, tempY,
                            graphSelectionBox.Width, TextRenderer.MeasureText(gPos.Name, NameFont).Height));

                    position++;
                    // When the next row would not fit in a box that is too short and not hovered,
                    // the last row shows the highlighted channel, or "..." if there is none. The
                    // rest of the rows are then suppressed.
                    if ((((position * ScaleManager.ScaleInt(14)) + graphSelectionBox.Top + NameFont.Height) > graphSelectionBox.Bottom) && hasScrollOption
                        && !graphSelectionBox.Contains(MouseLocation))
                    {
                        var hoveredFun = graphPositions.Series.FirstOrDefault(x => x.PageId == HighlightChannel);
                        if (!allLabelsWritten)
                        {
                            if (hoveredFun != null)
                            {
                                drawingBrush = new SolidBrush(hoveredFun.Color);
                                e.Graphics.DrawString(hoveredFun.Name, NameFont, drawingBrush, graphSelectionBox.Left + graphPositions.MaxColumn() - hoveredFun.Column, graphSelectionBox.Bottom - NameFont.Height);
                                e.Graphics.DrawString(hoveredFun.Unit, LabelFont, drawingBrush, graphSelectionBox.Left + graphPositions.MaxColumn() + ScaleManager.ScaleInt(10), graphSelectionBox.Bottom - NameFont.Height);
                            }
                            else
                            {
                                SizeF s = e.Graphics.MeasureString("                         ...", NameFont);
                                float sSize = s.Width;
                                e.Graphics.DrawString("                         ...", NameFont, GetAllowZoom() ? Brushes.White : Brushes.Black, (graphSelectionBox.Left + graphPositions.MaxColumn()) - sSize, graphSelectionBox.Bottom - NameFont.Height);
                            }
                        }
                        allLabelsWritten = true;
                    }
                    // Series that are not visible are drawn at half alpha (125), so they stay
                    // listed but look dimmed.
                    if (plotObj != null && !plotObj.IsVisible())
                    {
                        drawingBrush = new SolidBrush(Color.FromArgb(125, gPos.Color));
                    }
                    if (!allLabelsWritten)
                    {
                        e.Graphics.DrawString(gPos.Name, NameFont, drawingBrush, tempX, tempY);
                        e.Graphics.DrawString(gPos.Unit, LabelFont, drawingBrush, HotSpot2_X, HotSpot2_Y);
                    }
                    // The highlighted channel gets a frame around its row and a value tooltip next
                    // to the mouse. Neither is drawn in fit-to-window mode.
                    if (HighlightChannel == gPos.PageId && !GetFitToWindow())
                    {
                        int cursorMarker_Y = tempY;
                        if (allLabelsWritten)
                            cursorMarker_Y = graphSelectionBox.Bottom - NameFont.Height;
                        Rectangle markerBox = new Rectangle(tempX, cursorMarker_Y,
                                                            gPos.Column + gPos.Row + ScaleManager.ScaleInt(13),
                                                            ScaleManager.ScaleInt(14));
                        e.Graphics.DrawRectangle(p, markerBox);
                        if (Log.IsChValid(HighlightChannel) && Log.DataLength > CursorIndex)
                        {
                            string cursorPos = Log.GetDataValueString(HighlightChannel, CursorIndex);
                            string cursorPlotTriggerData = string.Empty;
                            // Min, max and average are added only when the cursor lies inside the
                            // selection range (after RangeStart, up to RangeEnd).
                            if (RangeEnd > RangeStart && CursorIndex > RangeStart && RangeEnd >= CursorIndex)
                            {
                                int startIndex = Math.Max(GetScrollPosition(), RangeStart);
                                int endIndex = Math.Min(Log.DataLength - 1, RangeEnd);
                                double minValue = 999999999.0;
                                double maxValue = -999999999.0;
                                double avgValue = 0;
                                // The end index is exclusive, and the average is built up as value
                                // divided by count. Example: the values 2, 4 and 6 over 3 samples
                                // add up to an average of 4. The ±999999999 start values are
                                // replaced by the first sample.
                                for (int i = startIndex; i < endIndex; i++)
                                {
                                    double dataValue = Log.GetDataValue(HighlightChannel, i);
                                    if (minValue > dataValue)
                                        minValue = dataValue;
                                    if (dataValue > maxValue)
                                        maxValue = dataValue;
                                    avgValue += dataValue / (endIndex - startIndex);
                                }
                                cursorPlotTriggerData = " Min:" + RealtimeData[HighlightChannel].FormatValue(minValue)
                                                                + " Max:" + RealtimeData[HighlightChannel].FormatValue(maxValue)
                                                                + " Avg:" + RealtimeData[HighlightChannel].FormatValue(avgValue);
                            }
                            SizeF cPos = e.Graphics.MeasureString(cursorPos, LabelFont);
                            SizeF cPlottriggerData = e.Graphics.MeasureString(cursorPlotTriggerData, DetailFont);
                            Point pPos = MouseLocation;
                            // The tooltip moves to the left of the mouse when it would come within
                            // 20 scaled pixels of the area's right edge.
                            if ((pPos.X + cPos.Width + ScaleManager.ScaleInt(20)) > o.Right)
                                pPos = new Point((MouseLocation.X - (int)cPos.Width) - ScaleManager.ScaleInt(10), MouseLocation.Y);
                            else
                                pPos = new Point(MouseLocation.X + ScaleManager.ScaleInt(15), MouseLocation.Y);

                            float bw = Math.Max(cPos.Width, cPlottriggerData.Width);
                            float bh = cPos.Height;
                            if (cursorPlotTriggerData != string.Empty)
                                bh = bh + cPlottriggerData.Height + ScaleManager.ScaleFloat(2f);

                            Rectangle valueBox = new Rectangle(pPos, new Size((int)bw, (int)bh));
                            valueBox.Inflate(ScaleManager.ScaleInt(2), ScaleManager.ScaleInt(2));
                            e.Graphics.FillRectangle(backColor, valueBox);
                            e.Graphics.DrawRectangle(p, valueBox);

                            e.Graphics.DrawString(cursorPos, LabelFont, drawingBrush, pPos);
                            if (cursorPlotTriggerData != string.Empty)
                                e.Graphics.DrawString(cursorPlotTriggerData, DetailFont, drawingBrush, pPos.X, pPos.Y + cPos.Height + ScaleManager.ScaleFloat(2f));
                        }
                    }
                    drawingBrush.Dispose();
                }
                // While another area holds the expanded label, this box is painted over with the
                // background, so its text does not show through the overlapping list.
                if (LabelChannel != axisNr && LabelChannel != -1)
                {
                    e.Graphics.FillRectangle(backColor, graphSelectionBox);
                }
            }
            if (labelBelow)
                axisNr++;
            else
                axisNr--;
        }
    }

    /// <summary>
    /// Draws vertical distance markers for file logs: the reference point and the 60, 330, 1/8
    /// mile, 1000 and 1/4 mile times taken from savedNotes. A second, dashed pass draws the same
    /// markers for CompareLog.
    /// </summary>
    private void DrawTimeMarkers(System.Windows.Forms.PaintEventArgs e, decimal accTime)
    {
        if (Log.GetType() == typeof(FilePlotLogHandler) && GetPlotAreaCount() != 0)
        {
            var f = Log as FilePlotLogHandler;
            // ReferenceFrame is set here, before OnPaint draws the overview strip, so the red
            // reference mark there uses the value from this frame.
            ReferenceFrame = f.RefTimeFrameNr;

            for (int frame = 0; frame < 2; frame++ )
            {
                var supplFile = f;
                Pen mDataForText = new Pen(Color.Gray);

                if (frame == 1)
                {
                    // The compare pass is skipped when there is no compare log or when it has no
                    // valid channel at the main file's RefTimeDataItem.
                    if (CompareLog == null || !CompareLog.IsChValid(supplFile.RefTimeDataItem))
                        continue;

                    supplFile = CompareLog;
                    mDataForText.DashPattern = new float[] { 2, 2 };
                }

                for (int i = 0; i < 6; i++)
                {
                    double time = 0;
                    string Text = string.Empty;
                    switch (i)
                    {
                        case 0:
                            time = 0;
                            Text = "Ref";
                            break;
                        case 1:
                            time = supplFile.savedNotes.Time60;
                            Text = "   60 @ " + time + "s";
                            break;
                        case 2:
                            time = supplFile.savedNotes.Time330;
                            Text = "  330 @ " + time + "s";
                            break;
                        case 3:
                            time = supplFile.savedNotes.Time660;
                            Text = "1/8 mile @ " + time + "s/" + supplFile.savedNotes.Speed660.ToString() + ConverterRegistry.ThresholdConverter.GetUnit();
                            break;
                        case 4:
                            time = supplFile.savedNotes.Time1000;
                            Text = " 1000 @ " + time + "s";
                            break;
                        case 5:
                            time = supplFile.savedNotes.Time1320;
                            Text = "1/4 mile @ " + time + "s/" + supplFile.savedNotes.Speed1320.ToString() + ConverterRegistry.ThresholdConverter.GetUnit();
                            break;
                    }
                    // A time of zero means the distance was not reached and is skipped; only "Ref"
                    // is drawn at time zero.
                    if (time == 0 && i != 0)
                        continue;

                    // Markers are placed relative to the file's own reference frame. Example: the
                    // reference frame at x=150, 100 px/s and a time of 4.2 s put the line at
                    // x=570.
                    float x = TimeToX(supplFile, supplFile.RefTimeFrameNr, accTime) + (float)(GetPixelsPerSecond() * time);
                    if (x < plotAreaBounds[0].X || x > plotAreaBounds[0].Right) //outside of view
                        continue;
                    foreach (var p in plotAreaBounds)
                    {
                        e.Graphics.DrawLine(mDataForText, (int)x, p.Y, (int)x, p.Bottom - 1);

                        SizeF txtSizePos = e.Graphics.MeasureString(Text, TimeFont);
                        // The labels sit 4 px below the last plot area, and the compare pass moves
                        // down a further 16 px so the two rows do not overlap.
                        var sp = new Point((int)x - ((int)txtSizePos.Width / 2), plotAreaBounds[GetPlotAreaCount() - 1].Bottom + 4 + ((16 * frame)));

                        var fontBoxPos = new Rectangle(sp, txtSizePos.ToSize());
                        fontBoxPos.Inflate(1, 1);
                        e.Graphics.FillRectangle(Brushes.WhiteSmoke, fontBoxPos);
                        e.Graphics.DrawRectangle(Pens.Black, fontBoxPos);
                        e.Graphics.DrawString(Text, TimeFont, Brushes.Black, sp);
                    }
                }
                mDataForText.Dispose();
            }
        }
    }
}
