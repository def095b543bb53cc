/*
 * Draws one slice of a table setting from a linked grid as a line graph and lets the user drag its
 * points to edit the values. OnPaint reads the highlighted axis from linkedGrid and uses the
 * opposite axis's breakpoints as x positions. It reads each slice value through GetValueForXPoint
 * and maps both into graphRect with valueToPoint. The axis ranges and xLength are shared fields
 * recomputed on every paint, so the mouse handlers work against the layout of the last paint. A
 * drag runs through OnMouseDown, which picks an index and freezes the y range, then OnMouseMove,
 * which turns the cursor height back into a value and writes it, then OnMouseUp, which releases
 * it.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using FenleLin.ECUGuiCtrl;

namespace FenleLin.Controls
{
    public class FenleLinGraphEditControl : UserControl
    {
        /// <summary>
        /// OnPaint indexes this by the opposite axis index to format the x tick labels and to build
        /// the x axis title from Name and Unit.
        /// </summary>
        public ECUCom.ECURealtimeDataHandler RealtimeDataHandler { get; set; }
        /// <summary>
        /// Supplies the highlighted axis, the selected row or column, the axis settings and the
        /// edited table setting. While it is null, painting stops after the frame and mouse presses
        /// only reach the base class.
        /// </summary>
        public ValueTableGrid linkedGrid { get; set; }

        private Font plotValueFont;
        private Font plotValueFontBold;

        /// <summary>
        /// Drawn rotated 90 degrees as the y axis title.
        /// </summary>
        public string DataText { get; set; }

        Brush textBrush = Brushes.White;

        Rectangle graphRect = new Rectangle();

        /// <summary>
        /// CC centres text on both axes around zero-size rectangles. LC right-aligns it, so each y
        /// label ends just left of the point it is given.
        /// </summary>
        StringFormat textFormatCC = new StringFormat();
        StringFormat textFormatLC = new StringFormat();

        Pen dashLinePen;
        Pen GraphPensLine;
        Pen GraphPensMarker;

        double xMinValue = 0;
        double xMaxValue = 0;
        double yMinValue = 0;
        double yMaxValue = 0;

        /// <summary>
        /// Number of points in the slice, set in OnPaint from the opposite axis count. It stays 0
        /// until the first highlighted paint, so hit testing and SetMinMaxValues do nothing before
        /// that.
        /// </summary>
        int xLength;

        #region Graph general

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);

            // Resize map rect
            this.graphRect = this.ClientRectangle;
            // Leaves margins of 65 px left for y labels, 20 px right, 14 px top for the title and
            // 46 px bottom for the x labels and x axis title.
            graphRect.Width -= 85;
            this.graphRect.Height -= 60;

            graphRect.Location = new Point(65, 14);

        }

        #endregion

        public FenleLinGraphEditControl()
        {
            InitializeComponent();

            // Enable double buffering
            this.SetStyle(ControlStyles.UserPaint |
                          ControlStyles.ResizeRedraw |
                          ControlStyles.SupportsTransparentBackColor |
                          ControlStyles.AllPaintingInWmPaint |
                          ControlStyles.OptimizedDoubleBuffer, true);

            textFormatCC.LineAlignment = StringAlignment.Center;
            textFormatCC.Alignment = StringAlignment.Center;

            textFormatLC.LineAlignment = StringAlignment.Center;
            textFormatLC.Alignment = StringAlignment.Far;

            GraphPensLine = new Pen(Color.Red);
            GraphPensLine.Width = 2;

            GraphPensMarker = new Pen(Color.Red);
            GraphPensMarker.Width = 2;

            plotValueFont = new Font("Inconsolata-ExtraBold", 8, FontStyle.Regular);
            plotValueFontBold = new Font("Inconsolata-ExtraBold", 8, FontStyle.Regular);

            dashLinePen = new Pen(Color.Gray);
        }

        private Point valueToPoint(double xVal, double yVal)
        {
            // Maps an axis value between xMinValue/xMaxValue onto the frame's left/right edges.
            // The y call pairs yMinValue with the bottom edge, so larger values sit higher.
            int x = (int)Misc.MiscStatic.interp_2point(xVal, xMinValue, graphRect.Left, xMaxValue, graphRect.Right);
            int y = (int)Misc.MiscStatic.interp_2point(yVal, yMinValue, graphRect.Bottom, yMaxValue, graphRect.Top); // y-axis swapped to plot top to bottom
            return new Point(x, y);
        }

        private Rectangle pointToRect(Point pt, int width, int height)
        {
            // Centres a box on pt. For example, (100,50) at 10x10 gives a box at (95,45) of size
            // 10x10.
            return new Rectangle(pt.X - width / 2, pt.Y - height / 2, width, height);
        }

        private Point rectToPoint(Rectangle rect)
        {
            return new Point(rect.Left + rect.Width / 2, rect.Top + rect.Height / 2);
        }

        private double pointToLoad(Point pt)
        {
            // Inverse of the y mapping in valueToPoint. X is ignored, so dragging only changes a
            // point's value, never its axis position.
            return Misc.MiscStatic.interp_2point(pt.Y, graphRect.Bottom, yMinValue, graphRect.Top, yMaxValue);
        }

        /// <summary>
        /// The hit box is 10 px wide, larger than the 7 px marker drawn in OnPaint, which makes
        /// points easier to grab.
        /// </summary>
        int SelectPtSize = 10;
        /// <summary>
        /// -1 means no point is being dragged.
        /// </summary>
        int selectedIndex = -1;
        /// <summary>
        /// Top-left of the hit box minus the cursor at press time, so the point keeps its grab
        /// offset while moving.
        /// </summary>
        Point selectOffset;

        protected override void OnMouseDown(MouseEventArgs e)
        {
            if (linkedGrid == null)
            {
                base.OnMouseDown(e);
                return;
            }

            // Uses xLength and the axis ranges from the last paint, so hits match what is on
            // screen.
            ECUCom.ECUSetting axisConfig = linkedGrid.GetOppositeAxisSetting(linkedGrid.highlightAxis);
            ECUCom.SettingListInt16 axisList = axisConfig.GetList();

            for (int i = 0; i < xLength; i++)
            {
                double yValue = GetValueForXPoint(i);
                Point pointPos = valueToPoint(axisList[i], yValue);

                Rectangle rect = pointToRect(pointPos, SelectPtSize, SelectPtSize);

                // The first point whose box contains the cursor wins because of the break.
                // Overlapping boxes favour the lower index.
                if (rect.Contains(e.Location))
                {
                    selectedIndex = i;
                    // Freezes the y range. Without this, SetMinMaxValues would rescale from the
                    // changing values during the drag and shift the point away from the cursor.
                    holdMinMaxUpdate = true;
                    // For example, a box at (95,45) pressed at (98,47) stores (-3,-2).
                    selectOffset = new Point(rect.Location.X - e.Location.X,
                                             rect.Location.Y - e.Location.Y);

                    this.Invalidate();
                    break;
                }
            }
            base.OnMouseDown(e);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            // Releasing the hold lets the next paint fit the y range to the edited values.
            if (selectedIndex != -1)
            {
                selectedIndex = -1;
                holdMinMaxUpdate = false;
                this.Invalidate();
            }
            base.OnMouseUp(e);
        }

        /// <summary>
        /// Treats pt as the top-left of objectRect and moves it so the box centre stays inside
        /// rect. For example, with rect.Top 14, pt.Y 0 and height 10, the centre 5 lies above 14,
        /// so pt.Y becomes 9.
        /// </summary>
        private void LimitPointToRectangle(Rectangle rect, Rectangle objectRect, ref Point pt)
        {
            if (rect.Left > pt.X + objectRect.Width / 2)
                pt.X = rect.Left - objectRect.Width / 2;

            if (rect.Top > pt.Y + objectRect.Height / 2)
                pt.Y = rect.Top - objectRect.Height / 2;

            if (pt.X + objectRect.Width / 2 > rect.Right)
                pt.X = rect.Right - objectRect.Width / 2;

            if (pt.Y + objectRect.Height / 2 > rect.Bottom)
                pt.Y = rect.Bottom - objectRect.Height / 2;
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            if (selectedIndex != -1)
            {
                // New top-left of the hit box, before clamping.
                Point newLocation = new Point(e.Location.X + selectOffset.X,
                                              e.Location.Y + selectOffset.Y);
                Rectangle newRect = new Rectangle(newLocation, new Size(SelectPtSize, SelectPtSize));

                LimitPointToRectangle(graphRect, newRect, ref newLocation);
                newRect.Location = newLocation;

                // Centre of the clamped box, whose Y becomes the new value.
                Point newPoint = rectToPoint(newRect);

                // Writes on every move event, not only on release.
                SetValueForXPoint(selectedIndex, pointToLoad(newPoint));

                this.Invalidate();
            }
            base.OnMouseMove(e);
        }

        /// <summary>
        /// Rounds up to a step chosen by scale and adds padding. For scale 0.1, 23.44 gives
        /// 23.5+10=33.5. For 0.01, 2.3 gives 3+1=4. For 0.001, 2.3 gives 10+0.1=10.1. Any other
        /// scale rounds up to 0.01 and adds 100.
        /// </summary>
        private double getMax(double value, double scale)
        {
            if (scale == 0.1)
            {
                return Math.Ceiling(value / 0.1) * 0.1 + 10;
            }
            else if (scale == 0.01)
            {
                return Math.Ceiling(value / 1) * 1 + 1;
            }
            else if (scale == 0.001)
            {
                return Math.Ceiling(value / 10) * 10 + .1;
            }
            else
            {
                return Math.Ceiling(value / .01) * .01 + 100;
            }
        }

        /// <summary>
        /// Mirrors getMax with floor and subtraction. For scale 0.1, 23.44 gives 23.4-10=13.4.
        /// </summary>
        private double getMin(double value, double scale)
        {
            if (scale == 0.1)
            {
                return Math.Floor(value / 0.1) * 0.1 - 10;
            }
            else if (scale == 0.01)
            {
                return Math.Floor(value / 1) * 1 - 1;
            }
            else if (scale == 0.001)
            {
                return Math.Floor(value / 10) * 10 - .1;
            }
            else
            {
                return Math.Floor(value / .01) * .01 - 100;
            }
        }

        bool holdMinMaxUpdate = false;

        private void SetMinMaxValues()
        {
            // Keeps the previous range while a point is held.
            if (holdMinMaxUpdate) return;

            // These seeds cap the minimum at 1e4 and keep the maximum at 0 or above. If all values
            // are negative, maxV stays 0.
            double minV = 1e4;
            double maxV = 0;

            for (int i = 0; i < xLength; i++)
            {
                double value = GetValueForXPoint(i);
                minV = Math.Min(minV, value);
                maxV = Math.Max(maxV, value);
            }

            // A table minimum of exactly 0 anchors the graph at 0 instead of padding below the
            // data.
            if (linkedGrid.GetTableSetting().MinVal == 0)
                yMinValue = 0;
            else
                yMinValue = getMin(minV, linkedGrid.GetTableSetting().Scale);

            yMaxValue = getMax(maxV, linkedGrid.GetTableSetting().Scale);



            // Clamping to the setting's MinVal and MaxVal keeps the range, and so any dragged
            // value, within the table's limits.
            if (linkedGrid.GetTableSetting().MinVal > yMinValue)
                yMinValue = linkedGrid.GetTableSetting().MinVal;
            
            if (yMaxValue > linkedGrid.GetTableSetting().MaxVal)
                yMaxValue = linkedGrid.GetTableSetting().MaxVal;
        }

        #region Graph plotting

        /// <summary>
        /// The frame is drawn before the null and highlight checks, so an empty box shows even
        /// without data.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            e.Graphics.FillRectangle(Brushes.DarkGray, graphRect);
            e.Graphics.DrawRectangle(Pens.Black, graphRect);
            e.Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
            
            if (linkedGrid == null) 
                return;

            if (!linkedGrid.hasSelectionHighlight)
                return;

            e.Graphics.DrawString("Section graph view", plotValueFontBold, textBrush, graphRect.Left + 5, 0);

            // xLength must be set here before SetMinMaxValues and the plot loops, which both read
            // it.
            xLength = linkedGrid.GetOppositeAxisCount(linkedGrid.highlightAxis);
            int selectedRangeIndex = linkedGrid.GetOppositeAxisIndex(linkedGrid.highlightAxis);
            ECUCom.ECUSetting axisConfig = linkedGrid.GetOppositeAxisSetting(linkedGrid.highlightAxis);
            ECUCom.SettingListInt16 axisList = axisConfig.GetList();

            // The first and last breakpoints become the left and right frame edges.
            xMinValue = axisList[0];
            xMaxValue = axisList[xLength - 1];
            
            for (int xi = 0; xi < xLength; xi++)
            {
                double xPoint = axisList[xi];
                int xRtCoord = (int)Misc.MiscStatic.interp_2point(xPoint, xMinValue, graphRect.Left, xMaxValue, graphRect.Right);

                // The first and last positions fall on the frame border, which is already drawn.
                if (xi != 0 && xi != xLength - 1)
                { //do not plot same lines twice
                    e.Graphics.DrawLine(dashLinePen, xRtCoord, graphRect.Top, xRtCoord, graphRect.Bottom);

                    //Tick marks
                    e.Graphics.DrawLine(Pens.Black, xRtCoord, graphRect.Top, xRtCoord, graphRect.Top + 5);
                    e.Graphics.DrawLine(Pens.Black, xRtCoord, graphRect.Bottom, xRtCoord, graphRect.Bottom - 5);
                }

                // Labels each breakpoint, centred 12 px below the frame.
                string valueTxt = RealtimeDataHandler[selectedRangeIndex].FormatAsStringNoUnit(xPoint);
                Rectangle valueTextLoc = new Rectangle(xRtCoord, graphRect.Bottom + 12, 0, 0);

                e.Graphics.DrawString(valueTxt, plotValueFont, textBrush, valueTextLoc, textFormatCC);
            }

            // X Axis text
            string xAxisTxt = RealtimeDataHandler[selectedRangeIndex].Name + " (" + RealtimeDataHandler[selectedRangeIndex].Unit + ")";

            // Centred horizontally, 32 px below the frame, under the tick labels.
            Rectangle xAxisTextLoc = new Rectangle(graphRect.Left + (graphRect.Right - graphRect.Left) / 2, graphRect.Bottom + 32, 0, 0);
            e.Graphics.DrawString(xAxisTxt, plotValueFontBold, textBrush, xAxisTextLoc, textFormatCC);

            // Y Axis numbering and lines
            int LineN = 6;
            int yAxisWidthMax = 1;

            double scale = linkedGrid.GetTableSetting().Scale;

            // Must run before the y labels and plots, since both read yMinValue and yMaxValue.
            SetMinMaxValues();

            for (int yLineN = 0; yLineN < LineN + 1; yLineN++)
            {
                // Seven lines split the height into sixths with integer division. A height of 300
                // gives lines every 50 px.
                int yRtCoord = graphRect.Top + graphRect.Height * yLineN / LineN;

                if (yLineN != 0 && yLineN != LineN)
                { //do not plot same lines twice
                    e.Graphics.DrawLine(dashLinePen, graphRect.Left, yRtCoord, graphRect.Right, yRtCoord);

                    //Tick marks
                    e.Graphics.DrawLine(Pens.Black, graphRect.Left, yRtCoord, graphRect.Left + 5, yRtCoord);
                    e.Graphics.DrawLine(Pens.Black, graphRect.Right, yRtCoord, graphRect.Right - 5, yRtCoord);
                }

                double yPoint = yMinValue + (((yMaxValue) - yMinValue) * (LineN - yLineN) / LineN);

                string valueTxt = surface3DMisc.scalingHelper(scale, yPoint);

                SizeF sizeF = e.Graphics.MeasureString(valueTxt, plotValueFont);
                // The widest label sets how far left the rotated y title is placed, so it clears
                // the labels.
                if (sizeF.Width > yAxisWidthMax) yAxisWidthMax = (int)sizeF.Width;

                Rectangle valueTextLoc = new Rectangle(graphRect.Left - 4, yRtCoord, 0, 0);
                e.Graphics.DrawString(valueTxt, plotValueFont, textBrush, valueTextLoc, textFormatLC);
            }
            // Y Axis text
            // what dimensions has text?
            string yAxisTxt = DataText;
            SizeF yAxisTextSize = e.Graphics.MeasureString(yAxisTxt, plotValueFontBold);

            // After rotating by -90, a drawn point (px,py) lands on screen at (py,-px). Screen Y
            // is Top+Height/2 plus half the text width, and the text runs upward, so it is centred
            // on the frame. Screen X is widest-label + 20 px left of the frame.
            e.Graphics.RotateTransform(-90);
            e.Graphics.DrawString(yAxisTxt, plotValueFontBold, textBrush, new PointF((-yAxisTextSize.Width + yAxisTextSize.Width / 2) - graphRect.Top - graphRect.Height / 2, graphRect.Left - 20 - yAxisWidthMax));
            // Restores the transform so the plots below use screen coordinates.
            e.Graphics.RotateTransform(+90);

            //Draw plots
            if (linkedGrid.IsInterpolating())
            {
                // When IsInterpolating returns true, each value is drawn as a flat step from the
                // midpoint with its left neighbour to the midpoint with its right one, joined by
                // vertical lines. Points at x 100, 200 and 300 give steps Left–150, 150–250 and
                // 250–Right.
                Point lastPt2 = new Point(0, 0);

                for (int xi = 0; xi < xLength; xi++)
                {
                    double yValue = GetValueForXPoint(xi);

                    Point pointPos = valueToPoint(axisList[xi], yValue);

                    Point lineStart, lineEnd;

                    // Draw half the rectangle
                    if (xi == 0)
                    {
                        lineStart = new Point(graphRect.Left, pointPos.Y);
                    }
                    else
                    {
                        lineStart = new Point(lastPt2.X, pointPos.Y);
                    }

                    if (xi == xLength - 1)
                    {
                        lineEnd = new Point(graphRect.Right, pointPos.Y);
                    }
                    else
                    {
                        // Only the X of this point is used, to find the midpoint with the next
                        // breakpoint.
                        Point indpp = valueToPoint(axisList[xi + 1], yValue);
                        lineEnd = new Point((pointPos.X + indpp.X) / 2, pointPos.Y);
                    }
                    e.Graphics.DrawLine(GraphPensLine, lineStart, lineEnd);

                    // Vertical join from the previous step's end at the old height to this step's
                    // start at the new height.
                    if (xi != 0)
                        e.Graphics.DrawLine(GraphPensLine, lastPt2, lineStart);


                    lastPt2 = lineEnd;



                    // Markers are 7 px; the point being dragged is also filled orange.
                    Rectangle rect = pointToRect(pointPos, 7, 7);
                    if (selectedIndex == xi) e.Graphics.FillEllipse(Brushes.Orange, rect);
                    e.Graphics.DrawEllipse(GraphPensMarker, rect);
                }
            }
            else
            {
                // Otherwise consecutive points are joined by straight segments.
                Point lastPt = new Point();

                for (int xi = 0; xi < xLength; xi++)
                {
                    double yValue = GetValueForXPoint(xi);

                    Point pointPos = valueToPoint(axisList[xi], yValue);

                    Rectangle rect = pointToRect(pointPos, 7, 7);
                    if (xi != 0)
                        e.Graphics.DrawLine(GraphPensLine, lastPt, pointPos);

                    if (selectedIndex == xi) e.Graphics.FillEllipse(Brushes.Orange, rect);
                    e.Graphics.DrawEllipse(GraphPensMarker, rect);
                    lastPt = pointPos;
                }
            }

            base.OnPaint(e);
        }


        #endregion
        private double GetValueForXPoint(int xPt)
        {

            // A 2D table is read along the selected row or column. Any other setting type is read
            // as a 1D list indexed by xPt.
            if (linkedGrid.GetTableSetting().VariableType == ECUCom.ECUSetting.SettingType.Table)
            {
                MapTable list = linkedGrid.GetTableSetting().GetTable();

                if (linkedGrid.highlightAxis == ECUGuiCtrl.Grid.Axis.X)
                {
                    // With the X axis highlighted, the grid's selectedIndex is the first table
                    // index and xPt the second; otherwise they swap.
                    return list[linkedGrid.selectedIndex, xPt];
                }
                else
                {
                    return list[xPt, linkedGrid.selectedIndex];
                }
            }
            else
            {
                ECUCom.SettingListInt16 list = linkedGrid.GetTableSetting().GetList();

                return list[xPt];
            }
        }

        private void SetValueForXPoint(int xPt, double value)
        {
            if (linkedGrid.GetTableSetting().VariableType == ECUCom.ECUSetting.SettingType.Table)
            {
                MapTable list = linkedGrid.GetTableSetting().GetTable();

                if (linkedGrid.highlightAxis == ECUGuiCtrl.Grid.Axis.X)
                {
                    list[linkedGrid.selectedIndex, xPt] = value;
                }
                else
                {
                    list[xPt, linkedGrid.selectedIndex] = value;
                }
            }
            else
            {
                ECUCom.SettingListInt16 list = linkedGrid.GetTableSetting().GetList();

                list[xPt] = value;
            }

            // Called after every write, so a drag raises it once per mouse move.
            linkedGrid.GetTableSetting().SendLoadedEvent();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "FenleLinGraphEditControl";
        }

        IContainer components = null;
    }
}
