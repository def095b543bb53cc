/*
 * A WinForms control plots one row or column of a ValueTableGrid's setting as a curve against the
 * values of the grid's opposite axis, and lets the user drag points up and down to edit them.
 * OnResize sets the plot rectangle. OnPaint then refreshes the point count and the x range from
 * the grid and rescales the y range. The mouse handlers reuse those cached values to hit-test and
 * map the cursor back to a value, so dragging only works after a paint that found a highlighted
 * selection. ColorRamp turns a number into a color by blending linearly between neighbouring
 * entries of a color list.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using FenleLin.ECUCom;
using FenleLin.ECUGuiCtrl.Grid;

public sealed class CurveEditor : UserControl
{
    private Font labelFont;
    private Font titleFont;
    private Pen gridPen;
    private Pen curvePen;
    private Pen pointPen;
    private Brush textBrush = Brushes.White;
    private StringFormat centerFormat = new StringFormat();
    private StringFormat rightFormat = new StringFormat();
    /// <summary>
    /// Side in pixels of the square hit box used to grab a point; the drawn markers are only 7 by
    /// 7.
    /// </summary>
    private int handleSize = 10;
    /// <summary>
    /// Index of the point being dragged, or -1 when no drag is active; OnPaint fills this point's
    /// marker orange.
    /// </summary>
    private int dragIndex = -1;
    private Rectangle plotArea;
    private ECURealtimeDataHandler realtimeData;
    private ValueTableGrid tableSource;
    private string title;
    private double xMin;
    private double xMax;
    private double yMin;
    private double yMax;
    /// <summary>
    /// Set only by OnPaint and read by the mouse handlers and UpdateVerticalRange, so it stays zero
    /// until a paint finds a highlighted selection.
    /// </summary>
    private int pointCount;
    /// <summary>
    /// Offset from the cursor to the handle's top-left corner at grab time, so the point does not
    /// jump to the cursor when the drag starts.
    /// </summary>
    private Point dragOffset;
    /// <summary>
    /// True while dragging, so the y axis does not rescale under the cursor as the dragged value
    /// changes.
    /// </summary>
    private bool lockVerticalRange;
    private System.ComponentModel.IContainer components;

    public CurveEditor()
    {
        InitializeComponent();
        SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.SupportsTransparentBackColor | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer,
            true);
        centerFormat.LineAlignment = StringAlignment.Center;
        centerFormat.Alignment = StringAlignment.Center;
        rightFormat.LineAlignment = StringAlignment.Center;
        rightFormat.Alignment = StringAlignment.Far;
        curvePen = new Pen(Color.Red)
        {
            Width = 2f
        };
        pointPen = new Pen(Color.Red)
        {
            Width = 2f
        };
        labelFont = new Font("Arial", 8f);
        titleFont = new Font("Arial", 8f);
        gridPen = new Pen(Color.Gray);
    }

    protected override void OnResize( EventArgs e)
    {
        base.OnResize(e);
        // The margins leave 65 px on the left for value labels and the rotated title, 14 px on
        // top, 20 px on the right and 46 px at the bottom; for example a 400 by 300 client gives a
        // plot of (65, 14, 315, 240).
        plotArea = ClientRectangle;
        plotArea.Width -= 85;
        plotArea.Height -= 60;
        plotArea.Location = new Point(65, 14);
    }

    public ECURealtimeDataHandler GetRealtimeData()
    {
        return realtimeData;
    }

    public void SetRealtimeData(ECURealtimeDataHandler e)
    {
        realtimeData = e;
    }

    public ValueTableGrid GetTableSource()
    {
        return tableSource;
    }

    public void SetTableSource(ValueTableGrid e)
    {
        tableSource = e;
    }

    public string GetTitle()
    {
        return title;
    }

    public void SetTitle(string e)
    {
        title = e;
    }

    /// <summary>
    /// Maps xMin..xMax onto Left..Right and yMin..yMax onto Bottom..Top, so larger values sit
    /// higher; it uses the ranges cached by the last paint and truncates to whole pixels.
    /// </summary>
    private Point ToScreen(double xValue, double yValue)
    {
        var x = (int) GraphicsHelpers.MapRange(xValue, xMin, plotArea.Left, xMax, plotArea.Right);
        var y = (int) GraphicsHelpers.MapRange(yValue, yMin, plotArea.Bottom, yMax, plotArea.Top);
        return new Point(x, y);
    }

    /// <summary>
    /// Integer halving makes the box start half a size up and left of the center; with width 7 and
    /// center x 100 it spans 97 to 103.
    /// </summary>
    private Rectangle CenteredRectangle(Point center, int width, int height)
    {
        var centerX = center.X;
        var left = centerX - width / 2;
        var centerY = center.Y;
        var top = centerY - height / 2;
        return new Rectangle(left, top, width, height);
    }

    private Point GetCenter(Rectangle e)
    {
        return new Point(e.Left + (e.Width / 2), e.Top + (e.Height / 2));
    }

    /// <summary>
    /// Inverts only the vertical part of ToScreen, pairing Bottom with yMin and Top with yMax,
    /// because dragging never changes a point's axis position.
    /// </summary>
    private double ScreenToValue(Point e)
    {
        var screenY = e.Y;
        var bottom = plotArea.Bottom;
        var bottomValue = yMin;
        var top = plotArea.Top;
        var topValue = yMax;
        return GraphicsHelpers.MapRange(screenY, bottom, bottomValue, top, topValue);
    }

    protected override void OnMouseDown( MouseEventArgs e)
    {
        if (GetTableSource() != null)
        {
            var axisValues = GetTableSource().GetOppositeAxisSetting(GetTableSource().highlightAxis).GetList();
            // Handles are tested in index order and the loop stops at the first box that contains
            // the click, so where boxes overlap the lower index wins.
            for (var i = 0; i < pointCount; i++)
            {
                var pointValue = GetPointValue(i);
                var position = ToScreen(axisValues[i], pointValue);
                var rectangle = CenteredRectangle(position, handleSize, handleSize);
                if (!rectangle.Contains(e.Location))
                {
                    continue;
                }
                dragIndex = i;
                lockVerticalRange = true;
                dragOffset = new Point(rectangle.Location.X - e.Location.X, rectangle.Location.Y - e.Location.Y);
                Invalidate();
                break;
            }
        }

        base.OnMouseDown(e);
    }

    protected override void OnMouseUp( MouseEventArgs e)
    {
        // Ending the drag also unlocks the y range, so the repaint requested here rescales the
        // axis to the edited values.
        if ( -1 != dragIndex)
        {
            dragIndex = -1;
            lockVerticalRange = false;
            Invalidate();
        }

        base.OnMouseUp(e);
    }

    /// <summary>
    /// Keeps the center of a box of p's size inside e by moving point, which is p's top-left
    /// corner; only p's size is used. With e.Left 65 and a width of 10, any X below 60 becomes 60,
    /// which puts the center on 65.
    /// </summary>
    private void ClampToArea(Rectangle e, Rectangle p, ref Point point)
    {
        if (e.Left > point.X + (p.Width / 2))
        {
            point.X = e.Left - (p.Width / 2);
        }

        if (e.Top > point.Y + (p.Height / 2))
        {
            point.Y = e.Top - (p.Height / 2);
        }

        if (point.X + (p.Width / 2) > e.Right)
        {
            point.X = e.Right - (p.Width / 2);
        }

        if (point.Y + (p.Height / 2) > e.Bottom)
        {
            point.Y = e.Bottom - (p.Height / 2);
        }
    }

    protected override void OnMouseMove( MouseEventArgs e)
    {
        if ( -1 != dragIndex)
        {
            var location = e.Location;
            // Cursor plus the grab offset gives the handle's new top-left corner; it is clamped
            // before its center is turned into a value, so a drag past the frame stops at yMin or
            // yMax.
            var point = new Point(location.X + dragOffset.X, location.Y + dragOffset.Y);
            var rectangle = new Rectangle(point, new Size(handleSize, handleSize));
            ClampToArea(plotArea, rectangle, ref point);
            rectangle.Location = point;
            var center = GetCenter(rectangle);
            SetPointValue(dragIndex, ScreenToValue(center));
            Invalidate();
        }

        base.OnMouseMove(e);
    }

    /// <summary>
    /// Rounds e up to a step chosen by scale and adds a margin. Scale is compared by exact
    /// equality, so any other scale takes the last branch. Examples: scale 0.1 with 23.44 gives
    /// 23.5 + 10 = 33.5; scale 0.01 with 5.3 gives 6 + 1 = 7; scale 0.001 with 0.42 gives 10 + 0.1
    /// = 10.1; scale 1 with 7 gives 7 + 100 = 107.
    /// </summary>
    private double RoundUpLimit(double e, double p)
    {
        var scale = p;
        double result;
        if (0.1 == scale)
        {
            result = Math.Ceiling(e / 0.1) * 0.1 + 10.0;
        }
        else if (0.01 == scale)
        {
            result = Math.Ceiling(e / 1.0) + 1.0;
        }
        else if (0.001 == scale)
        {
            result = Math.Ceiling(e / 10.0) * 10.0 + 0.1;
        }
        else
        {
            result = Math.Ceiling(e / 0.01) * 0.01 + 100.0;
        }

        return result;
    }

    /// <summary>
    /// Mirror of RoundUpLimit using floor and subtracting the margin; for example scale 0.1 with
    /// 23.44 gives 23.4 - 10 = 13.4.
    /// </summary>
    private double RoundDownLimit(double e, double p)
    {
        var scale = p;
        double result;
        if (0.1 == scale)
        {
            result = Math.Floor(e / 0.1) * 0.1 - 10.0;
        }
        else if (0.01 == scale)
        {
            result = Math.Floor(e / 1.0) - 1.0;
        }
        else if (0.001 == scale)
        {
            result = Math.Floor(e / 10.0) * 10.0 - 0.1;
        }
        else
        {
            result = Math.Floor(e / 0.01) * 0.01 - 100.0;
        }

        return result;
    }

    private void UpdateVerticalRange()
    {
        if (lockVerticalRange)
        {
            return;
        }

        // The running minimum starts at 10000 and the maximum at 0, so values all above 10000
        // leave the minimum at 10000, and values all negative leave the maximum at 0.
        var minValue = 10000.0;
        var maxValue = 0.0;
        for (var i = 0; i < pointCount; i++)
        {
            var pointValue = GetPointValue(i);
            minValue = Math.Min(minValue, pointValue);
            maxValue = Math.Max(maxValue, pointValue);
        }

        // A setting whose minimum is exactly zero pins the axis at zero instead of rounding down.
        // The result is then clipped to the setting's limits. For example, values 20 to 80 with
        // scale 1, MinVal 0 and MaxVal 255 give yMin 0 and yMax 80 + 100 = 180.
        if (0.0 == GetTableSource().GetTableSetting().MinVal)
        {
            yMin = 0.0;
        }
        else
        {
            yMin = RoundDownLimit(minValue, GetTableSource().GetTableSetting().Scale);
        }

        yMax = RoundUpLimit(maxValue, GetTableSource().GetTableSetting().Scale);
        if (GetTableSource().GetTableSetting().MinVal > yMin)
        {
            yMin = GetTableSource().GetTableSetting().MinVal;
        }

        if (yMax > GetTableSource().GetTableSetting().MaxVal)
        {
            yMax = GetTableSource().GetTableSetting().MaxVal;
        }
    }

    protected override void OnPaint( PaintEventArgs e)
    {
        // The background and frame are drawn before the early returns, so an empty frame still
        // shows when nothing is selected.
        e.Graphics.FillRectangle(Brushes.DarkGray, plotArea);
        e.Graphics.DrawRectangle(Pens.Black, plotArea);
        e.Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
        if (GetTableSource() == null)
        {
            return;
        }

        if (!GetTableSource().hasSelectionHighlight)
        {
            return;
        }

        e.Graphics.DrawString(StringLookup.GetString(-765987912), titleFont, textBrush, plotArea.Left + 5, 0f);
        pointCount = GetTableSource().GetOppositeAxisCount(GetTableSource().highlightAxis);
        var axisIndex = GetTableSource().GetOppositeAxisIndex(GetTableSource().highlightAxis);
        var axisValues = GetTableSource().GetOppositeAxisSetting(GetTableSource().highlightAxis).GetList();
        xMin = axisValues[0];
        xMax = axisValues[pointCount - 1];
        for (var i = 0; i < pointCount; i++)
        {
            var axisValue = axisValues[i];
            var x = (int) GraphicsHelpers.MapRange(axisValue, xMin, plotArea.Left, xMax, plotArea.Right);
            // Grid lines and tick marks are skipped at the first and last axis value because those
            // fall on the frame edges; every value still gets a label.
            if (0 != i && pointCount - 1 != i)
            {
                e.Graphics.DrawLine(gridPen, x, plotArea.Top, x, plotArea.Bottom);
                e.Graphics.DrawLine(Pens.Black, x, plotArea.Top, x, plotArea.Top + 5);
                e.Graphics.DrawLine(Pens.Black, x, plotArea.Bottom, x, plotArea.Bottom - 5);
            }

            var label = GetRealtimeData()[axisIndex].FormatAsStringNoUnit(axisValue);
            // A zero-size layout rectangle with centered alignment centers the label on the point
            // (x, Bottom + 12).
            var layoutRectangle = new Rectangle(x, plotArea.Bottom + 12, 0, 0);
            e.Graphics.DrawString(label, labelFont, textBrush, layoutRectangle, centerFormat);
        }

        var axisTitle = GetRealtimeData()[axisIndex].GetFullLabel() + " " + GetRealtimeData()[axisIndex].GetUnitLabel() + StringLookup.GetString(-766025061);
        var axisTitleRectangle = new Rectangle(plotArea.Left + ((plotArea.Right - plotArea.Left) / 2), plotArea.Bottom + 32, 0, 0);
        e.Graphics.DrawString(axisTitle, titleFont, textBrush, axisTitleRectangle, centerFormat);
        var divisions = 6;
        var maxLabelWidth = 1;
        var scale = GetTableSource().GetTableSetting().Scale;
        // Must run before the value labels and the curve are drawn, since both use yMin and yMax.
        UpdateVerticalRange();
        for (var j = 0; j < divisions + 1; j++)
        {
            var y = plotArea.Top + (plotArea.Height * j / divisions);
            if (0 != j && divisions != j)
            {
                e.Graphics.DrawLine(gridPen, plotArea.Left, y, plotArea.Right, y);
                e.Graphics.DrawLine(Pens.Black, plotArea.Left, y, plotArea.Left + 5, y);
                e.Graphics.DrawLine(Pens.Black, plotArea.Right, y, plotArea.Right - 5, y);
            }

            // Row 0 is the top of the plot, so it gets yMax and row 6 gets yMin; with a range of 0
            // to 180, row 1 reads 150.
            var value = yMin + (((yMax - yMin) * ( divisions - j)) / ( divisions));
            var text = GraphicsHelpers.FormatNumber(scale, value);
            // The widest label decides how far left of the plot the rotated title is placed.
            var size = e.Graphics.MeasureString(text, labelFont);
            if (size.Width > maxLabelWidth)
            {
                maxLabelWidth = (int) size.Width;
            }

            var valueRectangle = new Rectangle(plotArea.Left - 4, y, 0, 0);
            e.Graphics.DrawString(text, labelFont, textBrush, valueRectangle, rightFormat);
        }

        var titleText = GetTitle();
        var titleSize = e.Graphics.MeasureString(titleText, titleFont);
        // After a -90 degree rotation, drawing x runs along negative screen y and drawing y along
        // screen x. The x expression centers the title on the plot's vertical middle, and the y
        // expression places it 20 px left of the widest value label. The rotation is undone right
        // after, so later drawing uses normal coordinates.
        e.Graphics.RotateTransform(-90f);
        e.Graphics.DrawString(titleText, titleFont, textBrush,
            new PointF(-titleSize.Width + (titleSize.Width / 2f) - plotArea.Top - (plotArea.Height / 2), plotArea.Left - 20 - maxLabelWidth));
        e.Graphics.RotateTransform(90f);
        // In interpolating mode each value is drawn as a flat step. A step reaches from the
        // midpoint with the previous point to the midpoint with the next one, and vertical joins
        // are drawn at the midpoints. The first step starts at the plot's left edge and the last
        // ends at its right edge.
        if (GetTableSource().IsInterpolating())
        {
            var previousEnd = new Point(0, 0);
            for (var k = 0; k < pointCount; k++)
            {
                var pointValue = GetPointValue(k);
                var position = ToScreen(axisValues[k], pointValue);
                var segmentStart = 0 != k ? new Point(previousEnd.X, position.Y) : new Point(plotArea.Left, position.Y);
                // The midpoint uses this point's own value for both x lookups, so only the x
                // coordinate of the next axis value matters here.
                var segmentEnd = pointCount - 1 != k ? new Point((position.X + ToScreen(axisValues[k + 1], pointValue).X) / 2, position.Y) : new Point(plotArea.Right, position.Y);
                e.Graphics.DrawLine(curvePen, segmentStart, segmentEnd);
                if (0 != k)
                {
                    e.Graphics.DrawLine(curvePen, previousEnd, segmentStart);
                }

                previousEnd = segmentEnd;
                var rect = CenteredRectangle(position, 7, 7);
                if (dragIndex == k)
                {
                    e.Graphics.FillEllipse(Brushes.Orange, rect);
                }

                e.Graphics.DrawEllipse(pointPen, rect);
            }
        }
        else
        {
            // Otherwise neighbouring points are joined by straight lines.
            var previousPoint = default(Point);
            for (var l = 0; l < pointCount; l++)
            {
                var pointValue = GetPointValue(l);
                var position = ToScreen(axisValues[l], pointValue);
                var rect2 = CenteredRectangle(position, 7, 7);
                if (0 != l)
                {
                    e.Graphics.DrawLine(curvePen, previousPoint, position);
                }

                if (dragIndex == l)
                {
                    e.Graphics.FillEllipse(Brushes.Orange, rect2);
                }

                e.Graphics.DrawEllipse(pointPen, rect2);
                previousPoint = position;
            }
        }

        base.OnPaint(e);
    }

    /// <summary>
    /// Reads point e of the selected row or column for table settings, and entry e of the list for
    /// other setting types.
    /// </summary>
    private double GetPointValue(int e)
    {
        double result;
        if (GetTableSource().GetTableSetting().VariableType == FenleLin.ECUCom.ECUSetting.SettingType.Table)
        {
            var table = GetTableSource().GetTableSetting().GetTable();
            if (GetTableSource().highlightAxis == Axis.X)
            {
                // The table is indexed as [selectedIndex, point] when the X axis is highlighted,
                // and as [point, selectedIndex] otherwise.
                result = table[GetTableSource().selectedIndex, e];
            }
            else
            {
                result = table[e, GetTableSource().selectedIndex];
            }
        }
        else
        {
            var list = GetTableSource().GetTableSetting().GetList();
            result = list[e];
        }

        return result;
    }

    /// <summary>
    /// Writes the value in the same orientation GetPointValue reads it, then calls SendLoadedEvent;
    /// during a drag this happens on every mouse move.
    /// </summary>
    private void SetPointValue(int e, double p)
    {
        if (GetTableSource().GetTableSetting().VariableType == FenleLin.ECUCom.ECUSetting.SettingType.Table)
        {
            var table = GetTableSource().GetTableSetting().GetTable();
            if (GetTableSource().highlightAxis == Axis.X)
            {
                table[GetTableSource().selectedIndex, e] = p;
            }
            else
            {
                table[e, GetTableSource().selectedIndex] = p;
            }
        }
        else
        {
            var list = GetTableSource().GetTableSetting().GetList();
            list[e] = p;
        }

        GetTableSource().GetTableSetting().SendLoadedEvent();
    }

    protected override void Dispose(bool e)
    {
        if (e && components != null)
        {
            components.Dispose();
        }

        base.Dispose(e);
    }

    private void InitializeComponent()
    {
        AutoScaleMode = AutoScaleMode.Font;
        Name = "CurveViewControl";
    }
}

/// <summary>
/// Colors are spread evenly across the range from rangeStart to rangeEnd, which defaults to 0 to
/// 100.
/// </summary>
public sealed class ColorRamp
{
    private double rangeStart;
    private List<Color> colors = new List<Color>();
    private double rangeEnd = 100.0;

    public ColorRamp()
    {
    }

    public List<Color> GetColors()
    {
        return colors;
    }

    public void SetColors( List<Color> e)
    {
        colors = e;
    }

    public double GetRangeStart()
    {
        return rangeStart;
    }

    public void SetRangeStart(double e)
    {
        rangeStart = e;
    }

    public double GetRangeEnd()
    {
        return rangeEnd;
    }

    public void SetRangeEnd(double e)
    {
        rangeEnd = e;
    }

    public Color GetColorAt(double e)
    {
        if (0 == GetColors().Count)
        {
            return Color.Black;
        }

        if (1 == GetColors().Count)
        {
            return GetColors()[0];
        }

        // When the range is empty, three or more colors yield the second one. With two colors,
        // either the upper or the lower bound test below matches, so the division further down is
        // never reached with a zero range.
        if (GetRangeStart() == GetRangeEnd() && GetColors().Count >= 3)
        {
            return GetColors()[1];
        }

        if (e >= GetRangeEnd())
        {
            var allColors = GetColors();
            return allColors[allColors.Count - 1];
        }

        if (GetRangeStart() >= e)
        {
            return GetColors()[0];
        }

        // The bound checks above put position strictly between 0 and 1, so index is at most Count
        // - 2 and index + 1 stays in the list. For example, with black, red and white over 0 to
        // 100, the value 75 gives position 0.75, index 1 and fraction 0.5, halfway from red to
        // white: (255, 127, 127).
        var position = (e - rangeStart) / (rangeEnd - rangeStart);
        var index = (int) Math.Floor(position * (GetColors().Count - 1));
        var fraction = (position * (GetColors().Count - 1)) - index;
        var startR = GetColors()[index].R;
        var endR = GetColors()[index + 1].R;
        var red = (int) Math.Abs((((endR - startR) * fraction) + startR));
        var endG = GetColors()[index + 1].G;
        var startG = GetColors()[index].G;
        var green = (int) Math.Abs((((endG - startG) * fraction) + startG));
        var endB = GetColors()[index + 1].B;
        var startB = GetColors()[index].B;
        var blue = (int) Math.Abs((((endB - startB) * fraction) + startB));
        return Color.FromArgb(red, green, blue);
    }
}
