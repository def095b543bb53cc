/*
 * Turns mouse and keyboard input on the chart into view changes, pushes the values at the cursor
 * to Surface, saves options and page layouts to local settings, and keeps GraphSetups in step with
 * the page manager's tabs. A left press stores mouseDownLocation, and HandlePointer uses it to
 * pick the region for the whole drag. Drag moves reach HandlePointer later, through dragTimer.
 * Flags carry state between handlers and timers: isDraggingRightHandle and isAnimating mark a drag
 * of the right or left edge of the visible window, ignoreMouse marks a pan that OnTriggerTick
 * carries out, and selectionChanged marks a hover change that OnHoverTick turns into one refresh.
 * BindPageTabs must run before the page methods, which all go through pageManager.
 */
#pragma warning disable 0169, 0219, 0414
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using FenleLin.Dialogs;
using System.Threading;
using FenleLin.Controls.LogPlotControl;

public sealed partial class DataChartControl : UserControl
{
    /// <summary>
    /// Start and end are pixel offsets from the plot's left edge. They become times at the
    /// whole-log scale, then the view scrolls to the start time and the zoom is set so that span
    /// fills the width. Example: width 1000 and 100 units of log give 10 pixels per unit, so start
    /// 200 and end 400 give x = 20 and width = 20, and 1000 / 20 = 50 pixels per second.
    /// </summary>
    private void ZoomPixelRange(int start, int end)
    {
        // The order and minimum-width checks use the raw values, before clamping.
        if (start > end)
            return;
        if (end - start < 10)
            return;
        start = GraphicsHelpers.ClampInt(start, 0, PlotBounds.Width);
        end = GraphicsHelpers.ClampInt(end, 0, PlotBounds.Width);
        double ps = GetPixelsPerUnit();
        double x = (double)start / ps;
        double width = (double)end / ps - x;
        SetScrollPosition(Log.FindDataPtFromTime((decimal)x));
        SetPixelsPerSecond((double)PlotBounds.Width / width);
    }

    /// <summary>
    /// This is the scale at which the whole log's accumulated time fills the plot width, not the
    /// current zoom. It reads the last sample, so the log needs at least one point.
    /// </summary>
    double GetPixelsPerUnit()
    {
        return (double)PlotBounds.Width / (double)Log.GetAccumulatedTime(Log.DataLength - 1);
    }

    /// <summary>
    /// Turns a fraction of the whole log's duration into a sample index, e.g. 0.25 of a 60-unit log
    /// looks up the point at time 15.
    /// </summary>
    int FindIndexAtFraction(double fraction)
    {
        return Log.FindDataPtFromTime(Log.GetAccumulatedTime(Log.DataLength - 1) * (decimal)fraction);
    }
    /// <summary>
    /// Takes the channel's extremes from Log and widens them with CompareLog when that log has the
    /// channel. A series with AutoRange off ignores both and uses its ZeroValue and FullScale.
    /// </summary>
    private void GetChannelRange(LogPlotSeries series, out double min, out double max)
    {
        min = Log.GetMinValue(series.Settings.DataIndex);
        max = Log.GetMaxValue(series.Settings.DataIndex);
        if (CompareLog != null)
        {
            if (CompareLog.IsChValid(series.Settings.DataIndex))
            {
                min = Math.Min(min, CompareLog.GetMinValue(series.Settings.DataIndex));
                max = Math.Max(max, CompareLog.GetMaxValue(series.Settings.DataIndex));
            }
        }
        // Override
        if (!series.Settings.AutoRange)
        {
            min = series.Settings.ZeroValue;
            max = series.Settings.FullScale;
        }
    }
    /// <summary>
    /// Expects a value already scaled to 0..1 and fits it into the band between MinSizeProcent and
    /// MaxSizeProcent of the area, with 1 at the top. Example: 20 and 80 percent with value 0.5
    /// give 0.5 * 0.6 + 0.2 = 0.5, so in a 101-pixel area y = 50 + area.Y.
    /// </summary>
    private float ValueToY(LogPlotSeries series, Rectangle area, double value)
    {
        double x0 = series.Settings.MinSizeProcent * 0.01;
        double x1 = series.Settings.MaxSizeProcent * 0.01;
        value = value * (x1 - x0) + x0;
        value = GraphicsHelpers.ClampDouble(value, 0, 1);
        // The int cast snaps the result to a whole pixel, even though the method returns float.
        return (int)((1 - value) * (area.Height - 1)) + area.Y;

    }
    /// <summary>
    /// The offset is the time that maps to the left edge of the first plot area. Later samples lie
    /// to the right at GetPixelsPerSecond pixels per time unit.
    /// </summary>
    private float TimeToX(FenleLin.Controls.LogPlotControl.ILogPlotDataHandler data, int index, decimal offset)
    {
        float q = (float)((double)(data.GetAccumulatedTime(index) - offset) * GetPixelsPerSecond());
        return q + plotAreaBounds[0].X;
    }
    internal void FindPreviousTrigger()
    {
        SearchTrigger(false);
    }
    internal void FindNextTrigger()
    {
        SearchTrigger(true);
    }
    /// <summary>
    /// Walks from the current index forward or back, testing channel SampleCount against Comparison
    /// and ConditionValue, and moves the view and cursor to the first hit. If nothing matches
    /// before either end, nothing changes.
    /// </summary>
    void SearchTrigger(bool forward)
    {
        int i = GetCurrentIndex();
        if (HasSelectedChannel)
        {
            if (Log.IsChValid(SampleCount))
            {
                // The match flag skips the run of matching samples that starts at the current
                // index. A hit must follow a non-matching sample, so repeated calls step from one
                // trigger to the next instead of staying put.
                bool match = false;
                for (int j = i; (j < Log.DataLength) && (j >= 0);)
                {
                    double value = Log.GetDataValue(SampleCount, j);
                    if (Compare(value, Comparison, ConditionValue))
                    {
                        if (j == i)
                            match = true;

                        if (!match)
                        {
                            ScrollToIndex(GraphicsHelpers.ClampInt(j, 0, Log.DataLength - 1));
                            CursorIndex = GraphicsHelpers.ClampInt(j, 0, Log.DataLength - 1);
                            RefreshView();
                            RequestRepaint();
                            return;
                        }
                    }
                    else match = false;
                    if (forward)
                        j++;
                    else
                        j--;
                }
            }
        }
    }
    /// <summary>
    /// Any release ends a handle drag or pan. A release inside a series' plot bounds also toggles
    /// that series' visibility, whatever button was used.
    /// </summary>
    protected override void OnMouseUp(System.Windows.Forms.MouseEventArgs e)
    {
        ignoreMouse = false;
        isAnimating = false;
        isDraggingRightHandle = false;
        IsResized = true;
        LogPlotSeries series = PlotSeries.FirstOrDefault(p => p.GetPlotBounds().Contains(e.Location));
        if (series != null)
        {
            series.SetVisible(!series.IsVisible());
            RefreshView();
            RequestRepaint();
        }
        base.OnMouseUp(e);
    }
    /// <summary>
    /// Maps a screen x to a data index through the cached screen points of seriesList[0]. minOffset
    /// turns a position into a data index. Returns 0 when either list is empty.
    /// </summary>
    private int GetIndexAtX(int x)
    {
        var timer = new HighResTimer();
        timer.Start();
        int index = 0;
        if (PlotSeries.Count > 0)
        {
            if (seriesList.Count > 0)
            {
                float f = 0;
                // Scans the first series' screen points until the distance to x starts growing,
                // and returns the sample just before that point, which is the closest one. If the
                // distance never grows, the result is the last point.
                for (int j = 0; j < seriesList[0].positions.Length; j++)
                {
                    float diff = Math.Abs(seriesList[0].positions[j].X - x);
                    if (diff > f && j != 0)
                    {
                        // Example: points at x 10, 20, 30 and x = 22 give distances 12, 2, 8. The
                        // scan stops at the third point and returns minOffset + 1.
                        index = seriesList[0].minOffset + j - 1;
                        break;
                    }
                    f = diff;
                    index = seriesList[0].minOffset + j;
                }
            }
        }
        timer.Sample();
        return index;
    }
    /// <summary>
    /// OnMouseMove restarts this timer on every left-drag move, so it fires only after the pointer
    /// pauses. Stopping it makes each firing a one-shot that handles the latest drag location as a
    /// move.
    /// </summary>
    void OnDragTimerTick(object sender, EventArgs e)
    {
        this.dragTimer.Stop();
        this.lastMouseMoveTime = DateTime.Now;
        this.HandlePointer(this.dragLocation, true, false);
        return;
    }

    protected override void OnMouseLeave(EventArgs e)
    {
        // (-1, -1) marks the pointer as being outside the control.
        this.MouseLocation = new Point(-1, -1);
        base.OnMouseLeave(e);
        return;
    }
    /// <summary>
    /// A left drag only records the location and re-arms dragTimer. Any other move is a hover: it
    /// cancels drags, highlights the nearest visible channel line and, inside plotBounds, moves the
    /// cursor to the sample under the pointer.
    /// </summary>
    protected override void OnMouseMove(MouseEventArgs e)
    {
        base.OnMouseMove(e);
        if (this.Log == null)
            return;

        if (e.Button == MouseButtons.Left)
        {
            this.dragLocation = e.Location;
            this.dragTimer.Stop();
            this.dragTimer.Start();
            this.lastMouseMoveTime = DateTime.Now;
        }
        else
        {
            this.ignoreMouse = false;
            this.isAnimating = false;
            this.isDraggingRightHandle = false;
            // Highlight selected log channel
            double f = 10000;
            int index = -1;
            int pos = 0;
            if (this.PlotSeries.Count > 0)
            {
                if (this.seriesList.Count > 0)
                {
                    pos = this.GetIndexAtX(e.Location.X);
                    foreach (ChannelMetadata j in this.seriesList)
                    {
                        var series = this.PlotSeries.FirstOrDefault(p => p.Settings.DataIndex == j.dataIndex);
                        if ((series == null || series.IsVisible()) && j.positions != null)
                        {
                            // Only about 10 segments on each side of the pointer's sample are
                            // tested, which keeps hover cheap. k stops one short of the end so k +
                            // 1 is valid. Example: pos 500 and minOffset 480 test k = 10 to 29.
                            for (int k = Math.Max(0, pos - j.minOffset - 10); k < Math.Min(j.positions.Length - 1, pos - j.minOffset + 10); k++)
                            {
                                double distance = AxisMath.DistanceToSegment(e.Location, j.positions[k], j.positions[k + 1]);
                                if (f > distance)
                                {
                                    f = distance;
                                    index = j.dataIndex;
                                }
                            }
                        }
                    }
                    // A line more than 10 pixels away is not highlighted.
                    if (f > 10)
                        index = -1;
                    if (this.plotBounds.Contains(e.Location))
                    {
                        this.CursorIndex = pos;
                        // selectionChanged is left for OnHoverTick, which refreshes once per
                        // change instead of once per mouse event.
                        if (currentPageIndex != CursorIndex || lastHoverIndex != HighlightChannel)
                        {
                            currentPageIndex = CursorIndex;
                            lastHoverIndex = HighlightChannel;
                            this.selectionChanged = true;
                        }
                    }
                }
            }
            this.HighlightChannel = index;
            this.MouseLocation = e.Location;
        }
        Rectangle area = this.GetVisibleWindow();
        // The handle hit zones are 8-pixel strips centered on each edge of the visible window.
        // HandlePointer uses the same strips.
        Rectangle left = new Rectangle(area.Left - 4, area.Top, 8, area.Height);
        Rectangle right = new Rectangle(area.Right - 4, area.Top, 8, area.Height);
        if (left.Contains(e.Location) || right.Contains(e.Location))
        {
            this.Cursor = Cursors.SizeWE;
        }
        else
        {
            this.Cursor = Cursors.Default;
        }
        return;
    }
    /// <summary>
    /// A left press records mouseDownLocation, which decides the region for this press and for
    /// every later drag move. Other buttons cancel any drag.
    /// </summary>
    protected override void OnMouseDown(MouseEventArgs e)
    {
        base.OnMouseDown(e);
        if (this.Log == null)
            return;
        if (e.Button == MouseButtons.Left)
        {
            this.mouseDownLocation = e.Location;
            this.HandlePointer(this.mouseDownLocation, false, false);
        }
        else
        {
            this.ignoreMouse = false;
            this.isAnimating = false;
            this.isDraggingRightHandle = false;
        }
        return;
    }
    /// <summary>
    /// f is the pointer's fraction of plot width, clamped to 0..1 and kept in lastZoom. Example:
    /// plot at X 50, width 400 and pointer at 150 give f = 0.25. The order of the branches decides
    /// which region wins when they overlap.
    /// </summary>
    void HandlePointer(Point location, bool isMove, bool relative)
    {
        var message = $"{location.X}";
        Console.WriteLine(message);
        double f = ((double)location.X - (double)plotBounds.X) / (double)plotBounds.Width;
        if (relative)
            f = this.lastZoom + ((double)location.X - (double)plotBounds.X) / (double)plotBounds.Width;

        if (f > 1)
            f = 1;
        if (0 > f)
            f = 0;
        this.lastZoom = f;
        bool panning = false;

        Rectangle area = this.GetVisibleWindow();
        Rectangle left = new Rectangle(area.Left - 4, area.Top, 8, area.Height);
        Rectangle right = new Rectangle(area.Right - 4, area.Top, 8, area.Height);

        // The button acts only on press and only when GetModified is false. Leaving fit-to-window
        // pauses the log so the frozen view holds, and entering it resumes the log.
        if (ButtonBounds.Contains(this.mouseDownLocation))
        {
            if (isMove)
                return;
            if (!GetModified())
            {
                SetFitToWindow(!GetFitToWindow());
                LoadData();
                if (!GetFitToWindow())
                {
                    Log.SetPause(true);
                    RefreshView();
                }
                else
                {
                    Log.SetPause(false);
                    RefreshView();
                }
            }
        }
        else if ((right.Contains(location) || this.isDraggingRightHandle) && !this.isAnimating)
        {
            if (isMove)
            {
                if (this.isDraggingRightHandle)
                {
                    this.ZoomPixelRange(this.leftHandleStart, location.X - this.PlotBounds.X);
                    this.RequestRepaint();
                }
            }
            else
            {
                // The left edge is stored as a fixed start, and later moves zoom from it to the
                // pointer.
                this.leftHandleStart = area.Left - this.PlotBounds.Left;
                this.isDraggingRightHandle = true;
            }
        }
        else if ((left.Contains(location) || this.isAnimating) && !this.isDraggingRightHandle)
        {
            if (isMove)
            {
                if (this.isAnimating)
                {
                    this.ZoomPixelRange(location.X - this.PlotBounds.X, this.minVisibleIndex);
                    this.RequestRepaint();
                }
            }
            else
            {
                // minVisibleIndex holds the right edge's pixel offset as the fixed end while the
                // left edge follows the pointer.
                this.minVisibleIndex = area.Right - this.PlotBounds.Left;
                this.isAnimating = true;
            }
        }
        else if (this.PlotBounds.Contains(this.mouseDownLocation))
        {
            // Here the plot acts as an overview of the whole log: f picks the time, and the view
            // and cursor jump there.
            int index = this.FindIndexAtFraction(f);
            this.ScrollToIndex(index);
            this.CursorIndex = index;
            this.CursorIndex = GraphicsHelpers.ClampInt(this.CursorIndex, 0, this.Log.DataLength - 1);
            this.RefreshView();
            this.RequestRepaint();
        }
        else if (this.ScrollBarBounds.Contains(this.mouseDownLocation))
        {
            decimal f_min = this.GetFileTimeOffset();
            decimal f_max = this.GetLogEndTime();
            // The fraction is inverted, so the left end of the bar gives the largest offset.
            // Example: range 0 to 100 and f = 0.25 give 75.
            this.CompareOffset = (decimal)((1 - f) * (double)(f_max - f_min)) + f_min;
            this.RequestRepaint();
        }
        else if (this.plotBounds.Contains(this.mouseDownLocation))
        {
            if ((ModifierKeys & Keys.Shift) != 0)
            {
                // The first shift-click starts a one-sample range and shows it. Later clicks move
                // whichever end is on the click's side of the midpoint. Example: range 100 to 200
                // has midpoint 150, so 170 moves RangeEnd and 120 moves RangeStart.
                int index = this.GetIndexAtX(location.X);
                if (!this.cursorVisible)
                {
                    this.cursorVisible = true;
                    this.RangeStart = index;
                    this.RangeEnd = index;
                }
                else
                    if (index > (this.RangeStart + ((this.RangeEnd - this.RangeStart) / 2)))
                    this.RangeEnd = index;
                else
                    this.RangeStart = index;
                this.RefreshView();
                this.RequestRepaint();
            }
            else
                if (isMove)
            {
                // We can pan if we move the mouse here.
                this.dragOffset = (location.X - this.mouseDownLocation.X) / 5;
                // Five pixels of drag become one sample per OnTriggerTick, e.g. a 50-pixel drag to
                // the right scrolls 10 samples a tick.
                panning = true;
            }
            else
            {

                int index = this.GetIndexAtX(location.X);
                this.ScrollToIndex(index);
                this.CursorIndex = index;
                this.CursorIndex = GraphicsHelpers.ClampInt(this.CursorIndex, 0, this.Log.DataLength - 1);
                this.RefreshView();
                this.RequestRepaint();
            }
        }
        // Every path except a pan move clears ignoreMouse, so OnTriggerTick keeps scrolling only
        // while the drag goes on.
        this.ignoreMouse = panning;
        this.IsResized = true;
    }
    /// <summary>
    /// A double click hides the range cursor and resets both ends to 0.
    /// </summary>
    protected override void OnMouseDoubleClick(MouseEventArgs e)
    {
        this.cursorVisible = false;
        this.RangeStart = 0;
        this.RangeEnd = 0;
        this.RequestRepaint();
        base.OnMouseDoubleClick(e);
        return;
    }
    /// <summary>
    /// Returning true marks a key as handled so it is not processed further. Y and other unlisted
    /// keys return false.
    /// </summary>
    protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
    {
        bool shiftIsDown = (keyData & Keys.Shift) != 0;
        bool ctrlIsDown = (keyData & Keys.Control) != 0;
        Keys keys = keyData & Keys.KeyCode;
        if (keys == Keys.Left || keys == Keys.Right)
        {
            // f is a time step used for the compare offset and j is a sample step for the cursor.
            // Shift makes them larger, at 10 logging-rate units and 20 samples.
            decimal f = 0;
            int j = 0;
            if (shiftIsDown)
            {
                f = (decimal)this.Log.LoggingRate * 10;
                j = 20;
            }
            else
            {
                f = (decimal)this.Log.LoggingRate * 2;
                j = 1;
            }
            var diff = (DateTime.Now - this.lastClickTime).TotalMilliseconds;
            // Presses less than 100 ms apart grow keyRepeatScale by 10% each time, up to 1 /
            // LoggingRate, and its whole part replaces the step, shift or not. Example: after 8
            // quick presses the scale is about 2.14, so j = 2.
            if (diff < 100)
            {
                this.keyRepeatScale *= 1.1f;
                if (keyRepeatScale > 1d / Log.LoggingRate)
                    keyRepeatScale = (float)(1d / Log.LoggingRate);
                Console.WriteLine("multiplier = " + keyRepeatScale);
                j = (int)keyRepeatScale;
            }
            else
            {
                this.keyRepeatScale = (float)1;
            }
            this.lastClickTime = DateTime.Now;
            if (keys == Keys.Left)
            {
                f = -f;
                j = -j;
            }
            if (f != 0)
            {
                // With Ctrl and a compare log, the keys shift CompareOffset against the arrow's
                // direction, within the file's time range. Otherwise they move the cursor and
                // scroll to it.
                if (ctrlIsDown && CompareLog != null)
                {
                    decimal f_min = this.GetFileTimeOffset();
                    decimal f_max = this.GetLogEndTime();
                    f = 0 - f;
                    this.CompareOffset = GraphicsHelpers.ClampDecimal(f + this.CompareOffset, f_min, f_max);
                }
                else
                {
                    this.CursorIndex = GraphicsHelpers.ClampInt(j + this.CursorIndex, 0, this.Log.DataLength - 1);
                    this.ScrollToIndex(this.CursorIndex);
                }
                this.RefreshView();
                this.RequestRepaint();
                if (this.Log is FilePlotLogHandler)
                {
                    // File-backed logs need their bitmap redrawn after the view moves.
                    this.BitmapDirty = true;
                    this.IsResized = true;
                }
                return true;
            }
        }
        else if (keys == Keys.End)
        {
            this.CursorIndex = this.Log.DataLength - 1;
            this.ScrollToIndex(this.Log.DataLength - 1);
            this.RefreshView();
            this.RequestRepaint();
            if (this.Log is FilePlotLogHandler)
            {
                this.BitmapDirty = true;
                this.IsResized = true;
            }
            return true;

        }
        else if (keys == Keys.Home)
        {
            this.CursorIndex = 0;
            this.ScrollToIndex(0);
            this.RefreshView();
            this.RequestRepaint();
            if (this.Log is FilePlotLogHandler)
            {
                this.BitmapDirty = true;
                this.IsResized = true;
            }
            return true;
        }
        else
        {
            // Down widens the visible span by 30% while it is below 250, and Up narrows it by 25%
            // while it is above 0.5. Example: a span of 10 becomes 13 or 7.5. At a limit the key
            // is still consumed.
            double f = GetVisibleTimeSpan();
            if (keys == Keys.Down)
            {
                if (f < 250)
                {
                    f *= 1.3;
                    this.ZoomPlot(f);
                    this.RequestRepaint();
                }
                if (this.Log is FilePlotLogHandler)
                {
                    this.BitmapDirty = true;
                    this.IsResized = true;
                }

                return true;
            }
            else if (keys == Keys.Up)
            {
                if (f > 0.5)
                {
                    f *= 0.75f;
                    this.ZoomPlot(f);
                    this.RequestRepaint();
                }
                if (this.Log is FilePlotLogHandler)
                {
                    this.BitmapDirty = true;
                    this.IsResized = true;
                }
                return true;
            }
            else if (keys == Keys.Y)
            {
                FilePlotLogHandler fileLog = this.Log as FilePlotLogHandler;
                if (fileLog != null)
                {
                    // Only file logs have a reference time. Ctrl+Y clears it and Y sets it.
                    if (ctrlIsDown)
                        this.ClearReferenceTime(fileLog);
                    else
                        this.SetReferenceTime(fileLog);
                }
            }
        }

        return false;
    }
    protected override void OnKeyUp(KeyEventArgs e)
    {
        this.hasPendingClick = false;
        base.OnKeyUp(e);
        return;
    }

    protected override void OnKeyDown(KeyEventArgs e)
    {
        // hasPendingClick stays true while a key is held down.
        this.hasPendingClick = true;
        if (e.KeyCode == Keys.Q || e.KeyCode == Keys.W || e.KeyCode == Keys.PageUp || e.KeyCode == Keys.PageDown || e.KeyCode == Keys.Add || e.KeyCode == Keys.Subtract || e.KeyCode == Keys.OemMinus || e.KeyCode == Keys.Oemplus)
        {
            e.SuppressKeyPress = true;
            double f = 1;
            // W, PageUp, Add and Oemplus give +1 and Q, PageDown, Subtract and OemMinus give -1.
            // Shift multiplies the step by 5, and Surface receives it as a change request.
            if (e.KeyCode != Keys.W && e.KeyCode != Keys.PageUp && e.KeyCode != Keys.Add && e.KeyCode != Keys.Oemplus)
                f = -f;
            if (e.Shift)
                f *= 5;
            if (this.Surface != null)
            {
                this.Surface.ChangeRequestValue = f;
                this.Surface.SendChangeRequestEvent();
            }
        }
        else if (this.Focused && e.KeyCode == Keys.C)
        {
            ResetPlotState(null, EventArgs.Empty);
            if (this.Log is FilePlotLogHandler)
            {
                this.IsResized = true;
                this.BitmapDirty = true;
            }
        }
        base.OnKeyDown(e);
        return;
    }
    /// <summary>
    /// While a pan is active, each tick moves both the view's last visible index and the cursor by
    /// dragOffset samples, clamped to the log.
    /// </summary>
    void OnTriggerTick(object sender, EventArgs e)
    {
        if (this.ignoreMouse)
        {
            this.ScrollToIndex(GraphicsHelpers.ClampInt(this.dragOffset + this.GetLastVisibleIndex(), 0, this.Log.DataLength - 1));
            this.CursorIndex = GraphicsHelpers.ClampInt(this.dragOffset + this.CursorIndex, 0, this.Log.DataLength - 1);
            this.RefreshView();
            this.RequestRepaint();
        }
    }
    /// <summary>
    /// Turns any number of hover changes since the last tick into one refresh. changeCount counts
    /// those refreshes.
    /// </summary>
    void OnHoverTick(object sender, EventArgs e)
    {
        if (this.selectionChanged)
        {
            this.selectionChanged = false;
            this.RefreshView();
            this.RequestRepaint();
            this.changeCount++;
        }
        return;
    }
    public void RefreshView()
    {
        if (this.Surface == null)
            return;
        // With fit-to-window on or an empty log there is no frozen index, so the freeze frame is
        // marked invalid and ViewChanged is not raised.
        if (this.GetFitToWindow() || this.Log.DataLength == 0)
        {
            this.Surface.FreezeFrameValid = false;
            this.Surface.SendUpdateEvent();
            return;
        }
        this.Surface.FreezeFrameValid = true;
        List<int> channels = this.Log.GetAllChannels();
        int index = this.GetCurrentIndex();
        // Clamps the index to the last sample so a current index past the end still reads a value.
        if (index >= this.Log.DataLength)
            index = this.Log.DataLength - 1;
        foreach (int channel in channels)
        {
            this.Surface.SetValue(channel, this.Log.GetDataValue(channel, index));
        }
        this.Surface.SendUpdateEvent();
        this.RaiseViewChanged();
    }
    /// <summary>
    /// Adds a handler without a lock: when another thread swaps the field between the read and the
    /// write, CompareExchange returns a different delegate and the combine is retried, so no
    /// concurrent add or remove is lost.
    /// </summary>
    public void AddViewChanged(EventHandler handler)
    {
        EventHandler current = this.selectionHandler;
        while(true)
        {
            EventHandler original = current;
            EventHandler combined = (EventHandler)Delegate.Combine(original, handler);
            current = Interlocked.CompareExchange<EventHandler>(ref this.selectionHandler, combined, original);
            if (object.ReferenceEquals(current, original))
                return;
        }
    }
    /// <summary>
    /// Same retry loop as AddViewChanged, removing instead of combining.
    /// </summary>
    public void RemoveViewChanged(EventHandler handler)
    {
        EventHandler current = this.selectionHandler;
        while(true)
        {
            EventHandler original = current;
            EventHandler remaining = (EventHandler)Delegate.Remove(original, handler);
            current = Interlocked.CompareExchange<EventHandler>(ref this.selectionHandler, remaining, original);
            if (object.ReferenceEquals(current, original))
                return;
        }
    }
    public void RaiseViewChanged()
    {
        // Copying the field first means a removal on another thread after the null check cannot
        // leave a null to invoke.
        EventHandler handler = this.selectionHandler;
        if (handler != null)
        {
                handler(this, EventArgs.Empty);
        }
        return;
    }
    /// <summary>
    /// Reads the PlotNumericValues setting into FollowLatest with true as the default. If the read
    /// throws, FollowLatest becomes false.
    /// </summary>
    public void LoadOptions()
    {
        try
        {
            this.FollowLatest = main.Main.localSettings.GetSetting("PlotNumericValues", true);
        }
        catch (Exception)
        {
            this.FollowLatest = false;
        }
        return;
    }
    /// <summary>
    /// A failed write is dropped without a report.
    /// </summary>
    void SaveOptions()
    {
        try
        {
            main.Main.localSettings.PutSetting("PlotNumericValues", this.FollowLatest);
        }
        catch (Exception)
        {
            return;
        }
        return;
    }
    /// <summary>
    /// Stores PlotPageCount, the id of the first standard page (0 if none) and, for each page i,
    /// keys prefixed "Plotpage{i}_" holding its area count, its name and, per area j, the channel
    /// bindings followed by the secondary bindings. Example key: "Plotpage0_Area1". Areas with no
    /// channels write nothing.
    /// </summary>
    void SavePageSetups()
    {
        main.Main.localSettings.PutSetting("PlotPageCount", this.GraphSetups.Count);
        main.Main.localSettings.PutSetting("PlotActivePage", this.GraphSetups.FirstOrDefault(s => s.IsStandard)?.Id ?? 0);
        // Save all page setups individually
        for (int i = 0; i < this.GraphSetups.Count; i++)
        {
            var idx = "Plotpage" + i.ToString() + "_";
            main.Main.localSettings.PutSetting(idx + "PlotAreaCount", this.GraphSetups[i].PlotAreaCount);
            main.Main.localSettings.PutSetting(idx + "PageName", this.GraphSetups[i].PageName);
            for (int j = 0; j < this.GraphSetups[i].PlotAreaCount; j++)
            {
                var ch = GetDataIndexes(this.GraphSetups[i].ChannelBindings, j);
                ch.AddRange(GetDataIndexes(this.GraphSetups[i].SecondaryBindings, j));
                if (ch.Count > 0)
                    main.Main.localSettings.PutSetting(idx + "Area" + j.ToString(), ch);
            }
        }
    }
    public bool GetAllowZoom()
    {
        return allowZoom;
    }
    public void SetAllowZoom(bool verticalsplit)
    {
        allowZoom = verticalsplit;
    }
    public bool GetAllowPan()
    {
        return allowPan;
    }
    public void SetAllowPan(bool fitting)
    {
        allowPan = fitting;
    }
    public bool GetShowLabels()
    {
        return isSynced;
    }
    public void SetShowLabels(bool colors)
    {
        isSynced = colors;
    }

    /// <summary>
    /// The setup must be set first because the following steps read it back through GetPageSetup.
    /// LoadData runs last so the data is loaded with the new area count.
    /// </summary>
    public void SelectPage(LogPageGraphSetup plotPage)
    {
        this.SetPageSetup(plotPage);

        this.SetPlotAreaCount(this.GetPageSetup().PlotAreaCount);

        currentPageName = GetPageSetup().PageName;

        this.pageManager.OnPageAdded(this.GetPageSetup());

        this.LoadData();

    }

    private void OnAddPageClicked(object sender, EventArgs e)
    {
        this.EnsureDefaultPage();
    }
    /// <summary>
    /// Only an empty page list gets a "Home" page built from the current setup. The manager saves
    /// every time.
    /// </summary>
    public void EnsureDefaultPage()
    {
        if (GraphSetups.Count == 0)
        {
            var t = new LogPageGraphSetup("Home", this.GetPageSetup());

            GraphSetups.Add(t);
        }

        this.pageManager.SaveAll();
    }

    /// <summary>
    /// Hands the page's id to the manager's MarkStandardPage and saves all pages. This method
    /// leaves GraphSetups itself unchanged.
    /// </summary>
    private void RemovePage(LogPageGraphSetup setup)
    {
        this.pageManager.MarkStandardPage(setup.Id);
        this.pageManager.SaveAll();
    }

    /// <summary>
    /// The list entry is renamed and reported to the manager only on OK. currentPageName is
    /// refreshed either way.
    /// </summary>
    private void RenamePage(LogPageGraphSetup plotPage)
    {
        TextInputDialog i = new TextInputDialog();
        i.Text = "Page Label";
        i.SetText(plotPage.PageName);
        if (DialogResult.OK == DialogShadowHelper.ShowShadowedDialog(i, null, 15, 0.5, 2, null, true))
        {
            int ind = this.GraphSetups.IndexOf(plotPage);
            this.GraphSetups[ind].PageName = i.GetText();
            this.pageManager.OnPageModified(this.GraphSetups[ind]);
        }
        currentPageName = plotPage.PageName;
        return;
    }
    /// <summary>
    /// Links the control and the manager both ways, so the manager can reach the chart through
    /// PlotGraph and its four events reach the handlers below.
    /// </summary>
    public void BindPageTabs(LogPageManager manager)
    {
        manager.PlotGraph = this;
        this.pageManager = manager;
        this.pageManager.AddPageIndexChanged(new EventHandler<int>(this.OnTabSelected));
        this.pageManager.AddTabPageRemoved(new EventHandler<TabPage>(this.OnTabAdded));
        this.pageManager.AddTabPageSelected(new EventHandler<TabPage>(this.OnTabTextChanged));
        this.pageManager.AddPageDeleted(new EventHandler<int>(this.OnTabRemoved));
    }
    /// <summary>
    /// Copies the tab's text into the page whose id matches the tab's int Tag. Tabs without an int
    /// tag are ignored.
    /// </summary>
    private void OnTabTextChanged(object sender, TabPage page)
    {
        object tag = page.Tag;
        if (tag is int)
        {
            int id = (int)tag;
            LogPageGraphSetup setup = this.GraphSetups.FirstOrDefault(s => s.Id == id);

            setup.PageName = page.Text;
        }
        return;
    }
    /// <summary>
    /// An unknown id leaves the list unchanged.
    /// </summary>
    private void OnTabRemoved(object sender, int id)
    {
        LogPageGraphSetup setup = this.GraphSetups.FirstOrDefault(s => s.Id == id);
        if (setup != null)
        {
            this.GraphSetups.Remove(setup);
        }
        return;
    }
    private void OnTabAdded(object sender, TabPage page)
    {
        // A tab without an int tag gets an id one above the current highest, or 1 when there are
        // no pages.
        int id = (page.Tag as int?) ?? this.GraphSetups.Select(s => s.Id).DefaultIfEmpty().Max() + 1;

        var i = new LogPageGraphSetup(page.Text, id);
        this.GraphSetups.Add(i);
        return;
    }
    /// <summary>
    /// An unknown id leaves the current page selected.
    /// </summary>
    void OnTabSelected(object sender, int id)
    {
        LogPageGraphSetup setup = this.GraphSetups.FirstOrDefault(s => s.Id == id);
        if (setup != null)
        {
            this.SelectPage(setup);
        }
        return;
    }
    /// <summary>
    /// Leaves the reset of channel lists and plots to the page manager.
    /// </summary>
    internal void ResetPageTabs()
    {
        this.pageManager.ResetChannelListAndPlots();
    }



}

#pragma warning restore 0169, 0219, 0414
