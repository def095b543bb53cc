/*
 * Draws one row or column of the selected table page as a line or step curve over its axis cells,
 * with labeled axes and an optional comparison curve from a second settings set, and lets the user
 * drag points vertically to edit the table. OnResize fixes the plot rectangle. OnPaint reads the
 * axis cells, sets the x range and calls UpdateValueRange for the y range, then draws. The mouse
 * handlers hit-test point handles and write new values back through SetValue. Mapping between
 * screen and data in both directions uses xMin, xMax, yMin and yMax, which only OnPaint sets, so a
 * drag relies on the scale of the last paint. An active context and data handler must be set
 * before the control paints with pendingDrag set or receives a mouse press.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Windows.Forms;
using FenleLin.ECUGuiCtrl.Grid;

public sealed class TableGraphControl : UserControl
{
    private Brush textBrush = Brushes.White;
    private Font labelFont;
    private Font smallLabelFont;
    private Font titleFont;
    private StringFormat centerFormat = new StringFormat();
    private StringFormat rightFormat = new StringFormat();
    private Pen gridPen;
    private Pen linePen;
    private Pen pointPen;
    private Pen compareLinePen;
    private Pen comparePointPen;
    private Rectangle plotArea;
    /// <summary>
    /// Side in pixels of the square hit area around each point; the drawn markers are smaller, at 7
    /// pixels.
    /// </summary>
    private const int HandleSize = 10;
    /// <summary>
    /// Index of the axis cell being dragged, or -1 when no drag is active; DrawCurve fills that
    /// point's marker orange.
    /// </summary>
    private int dragIndex = -1;
    /// <summary>
    /// Indexed by channel in OnPaint to format axis labels and build the axis title.
    /// </summary>
    private FenleLin.ECUCom.ECURealtimeDataHandler dataHandler;
    /// <summary>
    /// Source of all table data, axis cells, current setting and comparison settings; most methods
    /// dereference it without a null check.
    /// </summary>
    private DynamicTableGrid activeContext;
    private string caption;
    private double xMin;
    private double xMax;
    private double yMin;
    private double yMax;
    /// <summary>
    /// Offset from the mouse position to the top-left of the grabbed handle, so moving keeps the
    /// cursor at the same spot on the handle.
    /// </summary>
    private Point dragOffset;
    /// <summary>
    /// Freezes yMin and yMax during a drag; OnMouseDown sets it and OnMouseUp clears it.
    /// </summary>
    private bool fixedRange;
    private IContainer components;
    public TableGraphControl()
    {
        InitializeComponent();
        // Double buffering with all painting in WM_PAINT avoids flicker while a drag repaints on
        // every mouse move.
        SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.SupportsTransparentBackColor | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, value: true);
        centerFormat.LineAlignment = StringAlignment.Center;
        centerFormat.Alignment = StringAlignment.Center;
        rightFormat.LineAlignment = StringAlignment.Center;
        rightFormat.Alignment = StringAlignment.Far;
        // Red pens draw the edited curve and its markers; the thinner blue pens below draw the
        // comparison curve.
        linePen = new Pen(Color.Red);
        linePen.Width = 2f;
        pointPen = new Pen(Color.Red);
        pointPen.Width = 2f;
        compareLinePen = new Pen(Color.Blue);
        compareLinePen.Width = 1f;
        comparePointPen = new Pen(Color.Blue);
        comparePointPen.Width = 1f;
        labelFont = new Font(StringLookup.GetString(-766021353), 8f);
        smallLabelFont = new Font(StringLookup.GetString(-766021353), 6f);
        titleFont = new Font(StringLookup.GetString(-766021353), 8f);
        gridPen = new Pen(Color.Gray);
    }

    /// <summary>
    /// Margins are fixed: 65 pixels left and 14 top, with 20 right and 46 bottom left over for
    /// labels. A 400 by 300 client gives a plot from (65,14) of 315 by 240, so Right is 380 and
    /// Bottom 254.
    /// </summary>
    protected override void OnResize(EventArgs e)
    {
        base.OnResize(e);
        plotArea = ClientRectangle;
        plotArea.Width -= 85;
        plotArea.Height -= 60;
        plotArea.Location = new Point(65, 14);
    }

    public FenleLin.ECUCom.ECURealtimeDataHandler GetDataHandler()
    {
        return dataHandler;
    }

    public void SetDataHandler(FenleLin.ECUCom.ECURealtimeDataHandler handler)
    {
        dataHandler = handler;
    }

    public DynamicTableGrid GetActiveContext()
    {
        return activeContext;
    }

    public void SetActiveContext(DynamicTableGrid context)
    {
        activeContext = context;
    }

    public string GetCaption()
    {
        return caption;
    }

    public void SetCaption(string text)
    {
        caption = text;
    }

    /// <summary>
    /// Maps an axis value linearly from xMin..xMax to Left..Right and a table value from yMin..yMax
    /// to Bottom..Top, so larger values sit higher on screen.
    /// </summary>
    private Point ToScreenPoint(double axisValue, double value)
    {
        int x = (int)GraphicsHelpers.MapRange(axisValue, xMin, plotArea.Left, xMax, plotArea.Right);
        int y = (int)GraphicsHelpers.MapRange(value, yMin, plotArea.Bottom, yMax, plotArea.Top);
        return new Point(x, y);
    }

    private Rectangle GetCenteredRectangle(Point center, int width, int height)
    {
        // Integer halving puts odd sizes one pixel off centre: a 7 pixel box around x = 100 spans
        // 97 to 104.
        return new Rectangle(center.X - width / 2, center.Y - height / 2, width, height);
    }

    private Point GetCenter(Rectangle rectangle)
    {
        return new Point(rectangle.Left + rectangle.Width / 2, rectangle.Top + rectangle.Height / 2);
    }

    /// <summary>
    /// Inverse of the vertical mapping in ToScreenPoint; only the Y of the point matters, so a
    /// dragged point never changes its axis cell.
    /// </summary>
    private double ToValue(Point point)
    {
        return GraphicsHelpers.MapRange(point.Y, plotArea.Bottom, yMin, plotArea.Top, yMax);
    }

    protected override void OnMouseDown(MouseEventArgs e)
    {
        // Tests handles in axis order and takes the first hit, so where handles overlap the lower
        // index wins.
        for (int i = 0; i < GetActiveContext().GetAxisTable(GetActiveContext().lastAxis).AxisCellCount; i++)
        {
            double value = GetValue(i);
            Point point = ToScreenPoint(GetActiveContext().GetAxisTable(GetActiveContext().lastAxis)[i], value);
            Rectangle rectangle = GetCenteredRectangle(point, HandleSize, HandleSize);
            if (rectangle.Contains(e.Location))
            {
                dragIndex = i;
                // Freezing the range keeps the scale still while the value changes, otherwise the
                // point would jump away from the cursor.
                fixedRange = true;
                dragOffset = new Point(rectangle.Location.X - e.Location.X, rectangle.Location.Y - e.Location.Y);
                Invalidate();
                break;
            }
        }
        base.OnMouseDown(e);
    }

    protected override void OnMouseUp(MouseEventArgs e)
    {
        if (dragIndex != -1)
        {
            // Clearing fixedRange lets the next paint recompute the value range around the edited
            // curve.
            dragIndex = -1;
            fixedRange = false;
            Invalidate();
        }
        base.OnMouseUp(e);
    }

    /// <summary>
    /// Location is the handle's top-left, and the checks keep the handle centre inside bounds. With
    /// a 10 pixel handle and bounds.Left 65, a location X of 50 puts the centre at 55, so X becomes
    /// 60 and the centre sits at 65.
    /// </summary>
    private void ClampToBounds(Rectangle bounds, Rectangle handle, ref Point location)
    {
        if (bounds.Left > location.X + handle.Width / 2)
        {
            location.X = bounds.Left - handle.Width / 2;
        }
        if (bounds.Top > location.Y + handle.Height / 2)
        {
            location.Y = bounds.Top - handle.Height / 2;
        }
        if (location.X + handle.Width / 2 > bounds.Right)
        {
            location.X = bounds.Right - handle.Width / 2;
        }
        if (location.Y + handle.Height / 2 > bounds.Bottom)
        {
            location.Y = bounds.Bottom - handle.Height / 2;
        }
    }

    protected override void OnMouseMove(MouseEventArgs e)
    {
        if (dragIndex != -1)
        {
            Point location = e.Location;
            // Adds dragOffset back to the cursor to get the handle's top-left as it was at the
            // press.
            Point point = new Point(location.X + dragOffset.X, e.Location.Y + dragOffset.Y);
            Rectangle handle = new Rectangle(point, new Size(HandleSize, HandleSize));
            ClampToBounds(plotArea, handle, ref point);
            handle.Location = point;
            Point center = GetCenter(handle);
            // The clamped centre is converted to a value and written into the table on every move,
            // not only on release.
            double value = ToValue(center);
            SetValue(dragIndex, value);
            Invalidate();
        }
        base.OnMouseMove(e);
    }

    /// <summary>
    /// The rounding step and the padding are chosen by exact equality on scale; any other scale
    /// takes the last branch. Scale 0.1 with 23.44 gives 23.5 + 10 = 33.5, scale 0.01 with 2.37
    /// gives 3 + 1 = 4, scale 0.001 with 0.456 gives 1, and others with 512.3 give 612.3.
    /// </summary>
    private double CalculateUpperBound(double value, double scale)
    {
        if (scale == 0.1)
        {
            return Math.Ceiling(value / 0.1) * 0.1 + 10.0;
        }
        if (scale == 0.01)
        {
            return Math.Ceiling(value / 1.0) + 1.0;
        }
        if (scale == 0.001)
        {
            return Math.Ceiling(value);
        }
        return Math.Ceiling(value / 0.01) * 0.01 + 100.0;
    }

    /// <summary>
    /// Mirrors CalculateUpperBound with floor and subtraction; scale 0.1 with 12 gives 12 - 10 = 2.
    /// </summary>
    private double CalculateLowerBound(double value, double scale)
    {
        if (scale == 0.1)
        {
            return Math.Floor(value / 0.1) * 0.1 - 10.0;
        }
        if (scale == 0.01)
        {
            return Math.Floor(value / 1.0) - 1.0;
        }
        if (scale == 0.001)
        {
            return Math.Floor(value);
        }
        return Math.Floor(value / 0.01) * 0.01 - 100.0;
    }

    /// <summary>
    /// Recomputes yMin and yMax from the current curve unless fixedRange is set. It is set while a
    /// point is dragged, so the scale holds under the cursor until the button is released.
    /// </summary>
    private void UpdateValueRange()
    {
        if (fixedRange)
        {
            return;
        }
        // With these starting values the minimum is at most 10000 and the maximum at least 0,
        // whatever the curve holds.
        double min = 10000.0;
        double max = 0.0;
        FenleLin.ECUCom.ECUSettingDynamicTable_AxisList axisValues = GetActiveContext().GetAxisTable(GetActiveContext().lastAxis);
        for (int i = 0; i < axisValues.AxisCellCount; i++)
        {
            double a = GetValue(i);
            min = Math.Min(min, a);
            max = Math.Max(max, a);
        }
        // A setting whose MinVal is 0 always keeps 0 at the bottom of the scale.
        if (GetActiveContext().GetCurrentSetting().MinVal == 0.0)
        {
            yMin = 0.0;
        }
        else
        {
            yMin = CalculateLowerBound(min, GetActiveContext().GetCurrentSetting().Scale);
        }
        yMax = CalculateUpperBound(max, GetActiveContext().GetCurrentSetting().Scale);
        // The padded range is then clipped to the setting's MinVal and MaxVal. Scale 0.1 with
        // values 12 to 48, MinVal -40 and MaxVal 200 gives yMin 2 and yMax 58.
        if (GetActiveContext().GetCurrentSetting().MinVal > yMin)
        {
            yMin = GetActiveContext().GetCurrentSetting().MinVal;
        }
        if (yMax > GetActiveContext().GetCurrentSetting().MaxVal)
        {
            yMax = GetActiveContext().GetCurrentSetting().MaxVal;
        }
    }

    protected override void OnPaint(PaintEventArgs e)
    {
        // The empty plot frame is drawn before the early returns, so it shows even without data.
        e.Graphics.FillRectangle(Brushes.DarkGray, plotArea);
        e.Graphics.DrawRectangle(Pens.Black, plotArea);
        e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
        if (GetActiveContext() == null)
        {
            return;
        }
        if (!GetActiveContext().pendingDrag)
        {
            return;
        }
        e.Graphics.DrawString(StringLookup.GetString(-765987912), titleFont, textBrush, plotArea.Left + 5, 0f);
        // Labels and the axis title use the channel for the opposite index of lastAxis, formatted
        // through the data handler.
        int axisChannel = GetActiveContext().GetOppositeIndex(GetActiveContext().lastAxis);
        FenleLin.ECUCom.ECUSettingDynamicTable_AxisList axisValues = GetActiveContext().GetAxisTable(GetActiveContext().lastAxis);
        // The x range spans the first to the last axis cell, so those two sit on the plot's left
        // and right edges.
        xMin = axisValues[0];
        xMax = axisValues[axisValues.AxisCellCount - 1];
        bool rotateLabels = false;
        // First pass draws grid lines at interior cells and checks whether any label is wider than
        // half the gap between its neighbours. With neighbours at 100 and 160 the limit is 30
        // pixels, so a 34 pixel label turns on rotation for every label.
        for (int i = 0; i < axisValues.AxisCellCount; i++)
        {
            double axisValue = axisValues[i];
            int tickX = (int)GraphicsHelpers.MapRange(axisValue, xMin, plotArea.Left, xMax, plotArea.Right);
            if (i != 0 && i != axisValues.AxisCellCount - 1)
            {
                e.Graphics.DrawLine(gridPen, tickX, plotArea.Top, tickX, plotArea.Bottom);
                e.Graphics.DrawLine(Pens.Black, tickX, plotArea.Top, tickX, plotArea.Top + 5);
                e.Graphics.DrawLine(Pens.Black, tickX, plotArea.Bottom, tickX, plotArea.Bottom - 5);
            }
            string text = GetDataHandler()[axisChannel].FormatValue(axisValue);
            // The first cell measures from x = 0 and the last toward Right + 100, giving end
            // labels a wider limit.
            int previousX = 0;
            if (i != 0)
            {
                previousX = (int)GraphicsHelpers.MapRange(axisValues[i - 1], xMin, plotArea.Left, xMax, plotArea.Right);
            }
            int nextX = plotArea.Right + 100;
            if (i != axisValues.AxisCellCount - 1)
            {
                nextX = (int)GraphicsHelpers.MapRange(axisValues[i + 1], xMin, plotArea.Left, xMax, plotArea.Right);
            }
            int width = (nextX - previousX) / 2;
            if (e.Graphics.MeasureString(text, labelFont).Width > (float)width)
            {
                rotateLabels = true;
            }
        }
        for (int j = 0; j < axisValues.AxisCellCount; j++)
        {
            double axisValue = axisValues[j];
            int labelX = (int)GraphicsHelpers.MapRange(axisValue, xMin, plotArea.Left, xMax, plotArea.Right);
            string label = GetDataHandler()[axisChannel].FormatValue(axisValue);
            e.Graphics.ResetTransform();
            Font font = labelFont;
            int labelY = plotArea.Bottom + 12;
            if (rotateLabels)
            {
                // With Append, the 45 degree rotation is applied about the label's own centre
                // before the translation moves it under its tick.
                e.Graphics.RotateTransform(45f);
                font = smallLabelFont;
            }
            e.Graphics.TranslateTransform(labelX, labelY, MatrixOrder.Append);
            e.Graphics.DrawString(label, font, textBrush, 0f, 0f, centerFormat);
            e.Graphics.ResetTransform();
        }
        string axisTitle = GetDataHandler()[axisChannel].GetFullLabel() + StringLookup.GetString(-765987775) + GetDataHandler()[axisChannel].GetUnitLabel() + StringLookup.GetString(-766025061);
        double tickValue;
        FenleLin.ECUCom.ECUSettingDynamicTable_AxisList comparisonValues;
        // A zero-size rectangle with centre alignment centres the title on that point, midway
        // along the plot and 32 pixels below it.
        Rectangle axisTitleRect = new Rectangle(plotArea.Left + (plotArea.Right - plotArea.Left) / 2, plotArea.Bottom + 32, 0, 0);
        e.Graphics.DrawString(axisTitle, titleFont, textBrush, axisTitleRect, centerFormat);
        int valueTickCount = 6;
        int widestTickLabel = 1;
        double scale = GetActiveContext().GetCurrentSetting().Scale;
        // Must run before the tick loop and DrawCurve, since both read yMin and yMax.
        UpdateValueRange();
        for (int k = 0; k < valueTickCount + 1; k++)
        {
            int tickY = plotArea.Top + plotArea.Height * k / valueTickCount;
            if (k != 0 && k != valueTickCount)
            {
                e.Graphics.DrawLine(gridPen, plotArea.Left, tickY, plotArea.Right, tickY);
                e.Graphics.DrawLine(Pens.Black, plotArea.Left, tickY, plotArea.Left + 5, tickY);
                e.Graphics.DrawLine(Pens.Black, plotArea.Right, tickY, plotArea.Right - 5, tickY);
            }
            // Ticks run from yMax at k = 0 down to yMin at k = 6. With yMin 2 and yMax 58, k = 3
            // gives 2 + 56 * 3 / 6 = 30.
            tickValue = yMin + (yMax - yMin) * (double)(valueTickCount - k) / (double)valueTickCount;
            string tickLabel = GraphicsHelpers.FormatNumber(scale, tickValue);
            System.Drawing.SizeF labelSize = e.Graphics.MeasureString(tickLabel, labelFont);
            if (labelSize.Width > (float)widestTickLabel)
            {
                // The widest tick label sets how far left the rotated caption is placed.
                widestTickLabel = (int)labelSize.Width;
            }
            Rectangle valueRect = new Rectangle(plotArea.Left - 4, tickY, 0, 0);
            e.Graphics.DrawString(tickLabel, labelFont, textBrush, valueRect, rightFormat);
        }
        string captionText = UnitSettings.ReplaceUnitPlaceholders(GetCaption());
        System.Drawing.SizeF sizeF = e.Graphics.MeasureString(captionText, titleFont);
        // After a -90 degree rotation, drawing x is the negated screen y and drawing y is screen
        // x. The x expression reduces to minus half the text width minus the plot's vertical
        // middle, centring the caption along the plot height, left of the tick labels.
        e.Graphics.RotateTransform(-90f);
        e.Graphics.DrawString(captionText, titleFont, textBrush, new PointF((0f - sizeF.Width) + sizeF.Width / 2f - (float)plotArea.Top - (float)(plotArea.Height / 2), plotArea.Left - 20 - widestTickLabel));
        e.Graphics.RotateTransform(90f);
        bool stepped = false;
        // Step or nearest mode on the axis in view makes the curve draw as steps, not straight
        // lines between points.
        if (GetActiveContext().lastAxis == Axis.Y)
        {
            if (GetActiveContext().GetCurrentSetting().DynamicTable.StepModeYAxis || GetActiveContext().GetCurrentSetting().DynamicTable.GetNearestModeYAxis())
            {
                stepped = true;
            }
        }
        else if (GetActiveContext().lastAxis == Axis.X && (GetActiveContext().GetCurrentSetting().DynamicTable.StepModeXAxis || GetActiveContext().GetCurrentSetting().DynamicTable.GetNearestModeXAxis()))
        {
            stepped = true;
        }
        if (GetActiveContext().GetSettingsHandler().compareSettingsHandlerValid)
        {
            // The comparison curve draws first so the edited curve lies on top; any exception
            // while reading or drawing it skips only that curve.
            try
            {
                comparisonValues = GetActiveContext().GetComparisonAxisValues(GetActiveContext().lastAxis);
                DrawCurve(e, comparisonValues, stepped, isComparison: true);
            }
            catch (Exception)
            {
            }
        }
        DrawCurve(e, axisValues, stepped);
        base.OnPaint(e);
    }

    /// <summary>
    /// Draws one curve over the given axis cells, with Y values from GetValue or, for a comparison,
    /// GetCompareValue; only the edited curve gets markers.
    /// </summary>
    private void DrawCurve(PaintEventArgs e, FenleLin.ECUCom.ECUSettingDynamicTable_AxisList axisValues, bool stepped, bool isComparison = false)
    {
        Pen pen = linePen;
        Pen markerPen = pointPen;
        if (isComparison)
        {
            pen = compareLinePen;
            markerPen = comparePointPen;
        }
        if (stepped)
        {
            Point previousEnd = new Point(0, 0);
            for (int i = 0; i < axisValues.AxisCellCount; i++)
            {
                double value = GetValue(i);
                if (isComparison)
                {
                    value = GetCompareValue(i);
                }
                Point screenPoint = ToScreenPoint(axisValues[i], value);
                // Each point gets a flat segment from the midpoint with its previous neighbour to
                // the midpoint with its next one; the first starts at the plot's left edge and the
                // last ends at its right edge.
                Point stepStart = ((i != 0) ? new Point(previousEnd.X, screenPoint.Y) : new Point(plotArea.Left, screenPoint.Y));
                Point stepEnd = ((i == axisValues.AxisCellCount - 1) ? new Point(plotArea.Right, screenPoint.Y) : new Point((screenPoint.X + ToScreenPoint(axisValues[i + 1], value).X) / 2, screenPoint.Y));
                e.Graphics.DrawLine(pen, stepStart, stepEnd);
                if (i != 0)
                {
                    // A vertical connector joins the previous step's end to this step's start at
                    // the shared midpoint X.
                    e.Graphics.DrawLine(pen, previousEnd, stepStart);
                }
                previousEnd = stepEnd;
                if (!isComparison)
                {
                    Rectangle marker = GetCenteredRectangle(screenPoint, 7, 7);
                    if (dragIndex == i)
                    {
                        e.Graphics.FillEllipse(Brushes.Orange, marker);
                    }
                    e.Graphics.DrawEllipse(markerPen, marker);
                }
            }
            return;
        }
        Point previous = default(Point);
        for (int j = 0; j < axisValues.AxisCellCount; j++)
        {
            double value = GetValue(j);
            if (isComparison)
            {
                value = GetCompareValue(j);
            }
            Point screenPoint = ToScreenPoint(axisValues[j], value);
            Rectangle marker = GetCenteredRectangle(screenPoint, 7, 7);
            if (j != 0)
            {
                // Straight segments join consecutive points, with none before the first.
                e.Graphics.DrawLine(pen, previous, screenPoint);
            }
            if (!isComparison)
            {
                if (dragIndex == j)
                {
                    e.Graphics.FillEllipse(Brushes.Orange, marker);
                }
                e.Graphics.DrawEllipse(markerPen, marker);
            }
            previous = screenPoint;
        }
    }

    private double GetValue(int index)
    {
        double result;
        // With lastAxis X the first index is held at lastSelectedAxisIndex and the cell index
        // walks the second; with Y the roles swap, so the curve is one slice of the selected page.
        if (GetActiveContext().lastAxis == Axis.X)
        {
            result = GetActiveContext().GetCurrentSetting().DynamicTable.TablePages[GetActiveContext().GetSelectedTableIndex()][GetActiveContext().lastSelectedAxisIndex, index];
        }
        else
        {
            result = GetActiveContext().GetCurrentSetting().DynamicTable.TablePages[GetActiveContext().GetSelectedTableIndex()][index, GetActiveContext().lastSelectedAxisIndex];
        }
        return result;
    }

    private double GetCompareValue(int index)
    {
        if (GetActiveContext().lastAxis == Axis.X)
        {
            // Reads the same slice from the comparison settings set, looking up the setting by the
            // current setting's Name.
            return GetActiveContext().GetSettingsHandler().compareSettingsHandler[GetActiveContext().GetCurrentSetting().Name].DynamicTable.TablePages[GetActiveContext().GetSelectedTableIndex()][GetActiveContext().lastSelectedAxisIndex, index];
        }
        return GetActiveContext().GetSettingsHandler().compareSettingsHandler[GetActiveContext().GetCurrentSetting().Name].DynamicTable.TablePages[GetActiveContext().GetSelectedTableIndex()][index, GetActiveContext().lastSelectedAxisIndex];
    }

    /// <summary>
    /// Writes the same cell GetValue reads, then calls SendLoadedEvent on the setting, which
    /// happens on every mouse move of a drag.
    /// </summary>
    private void SetValue(int index, double value)
    {
        if (GetActiveContext().lastAxis == Axis.X)
        {
            GetActiveContext().GetCurrentSetting().DynamicTable.TablePages[GetActiveContext().GetSelectedTableIndex()][GetActiveContext().lastSelectedAxisIndex, index] = value;
        }
        else
        {
            GetActiveContext().GetCurrentSetting().DynamicTable.TablePages[GetActiveContext().GetSelectedTableIndex()][index, GetActiveContext().lastSelectedAxisIndex] = value;
        }
        GetActiveContext().GetCurrentSetting().SendLoadedEvent();
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            // Disposes the component container when one is present; the pens and fonts are not
            // passed to it here.
            components?.Dispose();
        }
        base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
        AutoScaleMode = AutoScaleMode.Font;
        Name = StringLookup.GetString(-765987720);
    }
}
