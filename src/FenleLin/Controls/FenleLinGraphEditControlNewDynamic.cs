/*
 * Plots one row or column of the linked DynamicTableGrid's current table page as a line graph and
 * lets the user drag the points up and down to change those cell values. Painting and hit testing
 * happen only while linkedGrid is set and its pendingDrag flag is true. The x positions come from
 * the grid's axis table for lastAxis, and the y values are read from and written to the selected
 * table page through GetValueForXPoint and SetValueForXPoint. OnPaint recomputes the y range on
 * each paint, except while a point is held, so the scale stays still under the cursor. The flow is
 * mouse down to pick a point, mouse move to write new values, and mouse up to release it.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace FenleLin.Controls
{
    public class FenleLinGraphEditControlNewDynamic : UserControl
    {
        Font plotValueFont;
        Font plotValueFontSmall;
        Font plotValueFontBold;
        Pen dashLinePen;
        /// <summary>
        /// The red pens draw the edited table and the thinner blue pens draw the optional
        /// comparison table.
        /// </summary>
        Pen GraphPensLine;
        Pen GraphPensMarker;
        Pen GraphPensLineCompare;
        Pen GraphPensMarkerCompare;
        /// <summary>
        /// These are data-unit ranges used by valueToPoint and pointToLoad. OnPaint sets the x
        /// range from the first and last axis cells, and SetMinMaxValues sets the y range, so hit
        /// testing in OnMouseDown uses whatever range the last paint left behind.
        /// </summary>
        double xMinValue, xMaxValue, yMinValue, yMaxValue;
        Brush textBrush = Brushes.White;
        /// <summary>
        /// The plot area is empty until the first OnResize, and every pixel mapping is relative to
        /// it.
        /// </summary>
        Rectangle graphRect = new Rectangle();
        StringFormat textFormatCC = new StringFormat();
        StringFormat textFormatLC = new StringFormat(); // Left Center
        /// <summary>
        /// Holds the distance from the cursor to the top-left of the grabbed point's hit square,
        /// recorded on mouse down so the point doesn't jump to the cursor while dragging.
        /// </summary>
        Point selectOffset;
        /// <summary>
        /// Side of the square hit area in pixels, a little larger than the 7 px marker that is
        /// drawn.
        /// </summary>
        int SelectPtSize = 10;
        /// <summary>
        /// -1 means no point is being dragged; otherwise it holds the axis cell index under the
        /// mouse.
        /// </summary>
        int selectedIndex = -1;
        /// <summary>
        /// While true, SetMinMaxValues leaves the y range unchanged, so dragging a value past the
        /// current range doesn't rescale the axis mid-drag.
        /// </summary>
        bool holdMinMaxUpdate = false;
        private IContainer components = null;


        public FenleLinGraphEditControlNewDynamic()
        {
            InitializeComponent();
            // Double-buffered custom painting keeps the repeated Invalidate calls during a drag
            // from flickering, and ResizeRedraw repaints on every size change.
            this.SetStyle(
                            ControlStyles.UserPaint |
                            ControlStyles.ResizeRedraw |
                            ControlStyles.SupportsTransparentBackColor |
                            ControlStyles.AllPaintingInWmPaint |
                            ControlStyles.OptimizedDoubleBuffer,
                            true);
            textFormatCC.LineAlignment = StringAlignment.Center;
            textFormatCC.Alignment = StringAlignment.Center;
            textFormatLC.LineAlignment = StringAlignment.Center;
            textFormatLC.Alignment = StringAlignment.Far;
            GraphPensLine = new Pen(Color.Red);
            GraphPensLine.Width = 2;
            GraphPensMarker = new Pen(Color.Red);
            GraphPensMarker.Width = 2;
            GraphPensLineCompare = new Pen(Color.Blue);
            GraphPensLineCompare.Width = 1;
            GraphPensMarkerCompare = new Pen(Color.Blue);
            GraphPensMarkerCompare.Width = 1;
            // The normal and bold fonts are created identically; the small font is only used for
            // diagonal x labels.
            plotValueFont = new Font("Inconsolata-ExtraBold", 8);
            plotValueFontSmall = new Font("Inconsolata-ExtraBold", 6);
            plotValueFontBold = new Font("Inconsolata-ExtraBold", 8);
            dashLinePen = new Pen(Color.Gray);
        }

        protected override void OnResize(System.EventArgs e)
        {
            base.OnResize(e);
            // The margins leave 65 px on the left for y labels, 14 px on top for the title, 20 px
            // on the right and 46 px below for x labels and the legend. For example, a 400x300
            // client area gives a plot at (65,14) of size 315x240, ending at Right 380 and Bottom
            // 254.
            graphRect = this.ClientRectangle;
            graphRect.Width = graphRect.Width - 85;
            graphRect.Height = graphRect.Height - 60;
            graphRect.Location = new Point(65, 14);
        }

        #region Properties

        public FenleLin.ECUCom.ECURealtimeDataHandler RealtimeDataHandler
        {
            get;
            set;
        }

        public DynamicTableGrid linkedGrid
        {
            get;
            set;
        }

        public string DataText
        {
            get;
            set;
        }

        #endregion

        #region Capturing user events

        /// <summary>
        /// Passes the data range and the pixel range to interp_2point for each coordinate and
        /// truncates the result to int, with yMinValue mapped to Bottom so larger values sit
        /// higher.
        /// </summary>
        private Point valueToPoint(double xVal, double yVal)
        {
            // Flipped Y
            int x = (int)Misc.MiscStatic.interp_2point(xVal, xMinValue, graphRect.Left, xMaxValue, graphRect.Right);
            int y = (int)Misc.MiscStatic.interp_2point(yVal, yMinValue, graphRect.Bottom, yMaxValue, graphRect.Top);
            return new Point(x, y);
        }

        private Rectangle pointToRect(Point pt, int width, int height)
        {
            // Integer division centres the rectangle, so an odd size is off by one; pt (100,50)
            // with size 7 gives (97,47,7,7).
            return new Rectangle(pt.X - width / 2, pt.Y - height / 2, width, height);
        }

        private Point rectToPoint(Rectangle rect)
        {
            // This is the inverse of pointToRect for even sizes such as SelectPtSize, where the
            // centre comes back exactly.
            return new Point(rect.Left + rect.Width / 2, rect.Top + rect.Height / 2);
        }

        /// <summary>
        /// This is the inverse of the y mapping in valueToPoint: a pixel row becomes a data value,
        /// with no rounding to the table's scale and no clamping.
        /// </summary>
        private double pointToLoad(Point pt)
        {
            // Flipped
            return Misc.MiscStatic.interp_2point(pt.Y, graphRect.Bottom, yMinValue, graphRect.Top, yMaxValue);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            // Outside drag mode the click is passed on untouched and nothing is selected.
            if (linkedGrid == null || linkedGrid.pendingDrag == false)
            {
                base.OnMouseDown(e);
                return;
            }

            var axisSetting = linkedGrid.GetAxisTable(linkedGrid.lastAxis);
            // Each cell's current point is hit-tested in index order, so when hit squares overlap
            // the lowest index wins.
            for (int i = 0; i < axisSetting.AxisCellCount; i++)
            {
                var rpm = GetValueForXPoint(i);

                var pt = valueToPoint(axisSetting[i], rpm);
                var rect = pointToRect(pt, SelectPtSize, SelectPtSize);

                if (rect.Contains(e.Location))
                {
                    selectedIndex = i;
                    holdMinMaxUpdate = true;
                    // The offset is negative or zero inside the square; a cursor at (102,52) over
                    // a square at (95,45) gives (-7,-7).
                    selectOffset = new Point(rect.Location.X - e.Location.X, rect.Location.Y - e.Location.Y);
                    Invalidate();
                    break;
                }
            }
            base.OnMouseDown(e);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            // The release clears the hold on the y range, so the next paint rescales to the edited
            // values.
            if (selectedIndex != -1)
            {
                selectedIndex = -1;
                holdMinMaxUpdate = false;
                Invalidate();
            }
            base.OnMouseUp(e);
        }


        /// <summary>
        /// pt is the top-left corner of a square of objectRect's size, and each test keeps that
        /// square's centre inside rect. With rect.Left 65 and a 10 px square, a pt.X of 50 becomes
        /// 60, which puts the centre on the left edge.
        /// </summary>
        void LimitPointToRectangle(Rectangle rect, Rectangle objectRect, ref Point pt)
        {
            if (rect.Left > pt.X + (objectRect.Width / 2))
                pt.X = rect.Left - (objectRect.Width / 2);

            if (rect.Top > pt.Y + (objectRect.Height / 2))
                pt.Y = rect.Top - (objectRect.Height / 2);

            if (pt.X + (objectRect.Width / 2) > rect.Right)
                pt.X = rect.Right - (objectRect.Width / 2);

            if (pt.Y + (objectRect.Height / 2) > rect.Bottom)
                pt.Y = rect.Bottom - (objectRect.Height / 2);
        }
        protected override void OnMouseMove(MouseEventArgs e)
        {
            if (selectedIndex != -1)
            {
                // Applying the stored offset turns the cursor position back into the top-left of
                // the grabbed hit square.
                var pt = new Point(e.Location.X + selectOffset.X, e.Location.Y + selectOffset.Y);
                var rect = new Rectangle(pt, new Size(SelectPtSize, SelectPtSize));
                // Stop point from traveling outside of graphRect
                LimitPointToRectangle(graphRect, rect, ref pt);

                rect.Location = pt;
                // Only the centre's Y is used, so a point moves vertically only and stays on its
                // axis cell.
                Point centerPt = rectToPoint(rect);
                // The value is written on every mouse move, and each write fires SendLoadedEvent
                // on the current setting.
                SetValueForXPoint(selectedIndex, pointToLoad(centerPt));
                this.Invalidate();
            }
            base.OnMouseMove(e);
        }

        /// <summary>
        /// Rounds value up to a step chosen by scale and adds headroom, comparing scale by exact
        /// double equality, so any other scale falls to the last branch. For example, scale 0.01
        /// with value 3.2 gives 4 + 1 = 5, and scale 0.1 with 23.44 gives 23.5 + 10 = 33.5.
        /// </summary>
        private double getMax(double value, double scale)
        {
            if (scale == 0.1)
            {
                var fValue = 0.1;
                return Math.Ceiling(value / fValue) * fValue + 10;
            }
            else if(scale == 0.01)
            {
                var fValue = 1;
                return Math.Ceiling(value / fValue) * fValue + 1;
            }
            else if (scale == 0.001)
            {
                var fValue = 10;
                return Math.Ceiling(value / fValue) * fValue + 0.1;
            }
            else
            {
                var fValue = 0.01;
                return Math.Ceiling(value / fValue) * fValue + 100;
            }
                
        }

        /// <summary>
        /// This mirrors getMax by rounding down and subtracting the margin; for example, scale
        /// 0.001 with value 0.37 gives floor(0.037) * 10 - 0.1 = -0.1.
        /// </summary>
        private double getMin(double value, double scale)
        {
            if (scale == 0.1)
            {
                var fValue = 0.1;
                return Math.Floor(value / fValue) * fValue - 10;
            }
            else if (scale == 0.01)
            {
                var fValue = 1;
                return Math.Floor(value / fValue) * fValue - 1;
            }
            else if (scale == 0.001)
            {
                var fValue = 10;
                return Math.Floor(value / fValue) * fValue - 0.1;
            }
            else
            {
                var fValue = 0.01;
                return Math.Floor(value / fValue) * fValue - 100;
            }
        }

        private void SetMinMaxValues()
        {
            if (holdMinMaxUpdate)
                return;

            // The seeds cap the minimum at 10000 and keep the maximum at 0 or higher, so a line
            // made only of negative values still gets yMaxValue computed from 0.
            var minVal = 10000.0;
            var maxVal = 0.0;

            var axisSetting = linkedGrid.GetAxisTable(linkedGrid.lastAxis);
            for (int i = 0; i < axisSetting.AxisCellCount; i++)
            {
                var val = GetValueForXPoint(i);
                minVal = System.Math.Min(minVal, val);
                maxVal = System.Math.Max(maxVal, val);
            }

            // A setting minimum of exactly 0 pins the bottom of the graph at 0 instead of rounding
            // it below the data.
            if (linkedGrid.GetCurrentSetting().MinVal == 0)
                yMinValue = 0;
            else
                yMinValue = getMin(minVal, linkedGrid.GetCurrentSetting().Scale);
            yMaxValue = getMax(maxVal, linkedGrid.GetCurrentSetting().Scale);

            // The padded range is clamped to the setting's own MinVal and MaxVal, so the axis
            // never extends past the values a cell may hold.
            if (linkedGrid.GetCurrentSetting().MinVal > yMinValue)
                yMinValue = linkedGrid.GetCurrentSetting().MinVal;

            if (yMaxValue > linkedGrid.GetCurrentSetting().MaxVal)
                yMaxValue = linkedGrid.GetCurrentSetting().MaxVal;
        }

        #endregion

        #region Graph drawing

        protected override void OnPaint(PaintEventArgs e)
        {
            // The empty plot frame is drawn before the early returns, so it also shows when no
            // grid is linked or drag mode is off.
            e.Graphics.FillRectangle(Brushes.DarkGray, graphRect);
            e.Graphics.DrawRectangle(Pens.Black, graphRect);

            e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
            if (linkedGrid == null) return;
            if (linkedGrid.pendingDrag == false) return;
            e.Graphics.DrawString("Section graph view", plotValueFontBold, textBrush, graphRect.Left + 5, 0);


            // The opposite axis index selects the realtime data channel whose formatting, name and
            // unit label the x axis.
            int gridSettingsIndex = linkedGrid.GetOppositeIndex(linkedGrid.lastAxis);
            var axisSetting = linkedGrid.GetAxisTable(linkedGrid.lastAxis);

            xMinValue = axisSetting[0];
            xMaxValue = axisSetting[axisSetting.AxisCellCount-1];

            // Check if Cells can be drawn normal distanced or if we need to make them diagonal
            bool diagonalMode = false;
            // The first pass draws the interior grid lines and decides the label style for the
            // whole axis. Each label may use half the span between its neighbours, with 0 and
            // Right + 100 used at the ends. Neighbours at 100 and 160 allow 30 px, so a single 35
            // px label switches every label to diagonal mode.
            for (int i = 0; i < axisSetting.AxisCellCount; i++)
            {
                var val = axisSetting[i];
                var col = (int)Misc.MiscStatic.interp_2point(val, xMinValue, graphRect.Left, xMaxValue, graphRect.Right);
                if (!((i == 0) || (i == (axisSetting.AxisCellCount - 1))))
                {
                    e.Graphics.DrawLine(dashLinePen, col, graphRect.Top, col, graphRect.Bottom);
                    e.Graphics.DrawLine(Pens.Black, col, graphRect.Top, col, graphRect.Top + 5);
                    e.Graphics.DrawLine(Pens.Black, col, graphRect.Bottom, col, graphRect.Bottom - 5);
                }
                var strValue = RealtimeDataHandler[gridSettingsIndex].FormatAsStringNoUnit(val);
                int startPos = 0;
                if (i != 0)
                {
                    startPos = (int)Misc.MiscStatic.interp_2point(axisSetting[i - 1], xMinValue, graphRect.Left, xMaxValue, graphRect.Right);
                }
                int endPos = graphRect.Right + 100;
                if (i != (axisSetting.AxisCellCount-1))
                {
                    endPos = (int)Misc.MiscStatic.interp_2point(axisSetting[i + 1], xMinValue, graphRect.Left, xMaxValue, graphRect.Right);
                }
                int maxTextSize = (endPos - startPos) / 2;
                if (e.Graphics.MeasureString(strValue, plotValueFont).Width > maxTextSize)
                {
                    diagonalMode = true;
                }
            }

            for (int i = 0; i < axisSetting.AxisCellCount; i++)
            {
                var val = axisSetting[i];
                var col = (int)Misc.MiscStatic.interp_2point(val, xMinValue, graphRect.Left, xMaxValue, graphRect.Right);
                
                string txt = RealtimeDataHandler[gridSettingsIndex].FormatAsStringNoUnit(val);


                // After the reset, the rotation is applied first and the appended translation
                // second, so each label turns 45 degrees about its own centre and then moves to
                // (col, Bottom + 12).
                e.Graphics.ResetTransform();

                Font plotFontToUse = plotValueFont;
                int verticalOffset = graphRect.Bottom + 12;
                if (diagonalMode)
                {
                    e.Graphics.RotateTransform(45);
                    plotFontToUse = plotValueFontSmall;
                }
                e.Graphics.TranslateTransform(col, verticalOffset, MatrixOrder.Append);


                e.Graphics.DrawString(txt, plotFontToUse, textBrush, 
                                       0, 0, textFormatCC);
                e.Graphics.ResetTransform();
            }

            string legendText = RealtimeDataHandler[gridSettingsIndex].Name + " (" + RealtimeDataHandler[gridSettingsIndex].Unit + ")";
            // A zero-size rectangle with centre alignment centres the legend text on that point,
            // half way across the plot.
            Rectangle legendRectangle = new Rectangle(graphRect.Left + (graphRect.Right - graphRect.Left) / 2, 
                                                      graphRect.Bottom + 32, 
                                                      0, 
                                                      0);
            e.Graphics.DrawString(legendText, plotValueFontBold, textBrush, 
                                                   legendRectangle, textFormatCC);


            // Vertical Markings
            var rows = 6;
            var mulWidth = 1;
            var scale = linkedGrid.GetCurrentSetting().Scale;
            // The y range is refreshed here, after the x labels and before the y labels and the
            // graph lines that depend on it.
            SetMinMaxValues();
            for (int i = 0; i < (rows + 1); i++)
            {
                // The height is split into six bands, and the row position uses integer division,
                // so rows may be up to one pixel off.
                var row = graphRect.Top + (graphRect.Height) * i / rows;
                if (!((i == 0) || i == rows))
                {
                    e.Graphics.DrawLine(dashLinePen, graphRect.Left, row, graphRect.Right, row);
                    e.Graphics.DrawLine(Pens.Black, graphRect.Left, row, graphRect.Left + 5, row);
                    e.Graphics.DrawLine(Pens.Black, graphRect.Right, row, graphRect.Right - 5, row);
                }

                // Labels run from top to bottom, so row i shows the value (rows - i) sixths up the
                // range; with a range of 0..60, i = 0 gives 60 and i = 3 gives 30.
                var value = yMinValue + (yMaxValue - yMinValue) * (rows - i) / rows;
                var txt = surface3DMisc.scalingHelper(scale, value);
                var size = e.Graphics.MeasureString(txt, plotValueFont);
                // mulWidth ends up as the widest y label, which is used to place the vertical
                // legend clear of the labels.
                if (size.Width > mulWidth)
                    mulWidth = (int)size.Width;

                // Far alignment in a zero-width rectangle at Left - 4 right-aligns each label so
                // it ends 4 px left of the plot.
                Rectangle numRectangle = new Rectangle(graphRect.Left - 4, row, 0, 0);
                e.Graphics.DrawString(txt, plotValueFont, textBrush,
                                       numRectangle,
                                       textFormatLC);
            }
            // Vertical Legend
            string verLengend = DataText;
            var verLengendSize = e.Graphics.MeasureString(verLengend, plotValueFontBold);
            // Under a -90 degree rotation, a drawing point (x, y) lands on screen at (y, -x), and
            // the text reads bottom to top. The x expression reduces to -(Top + Height/2) -
            // Width/2, which centres the legend on the plot's vertical middle.
            e.Graphics.RotateTransform(-90);
            e.Graphics.DrawString(verLengend, plotValueFontBold, textBrush,
                                          new PointF((-verLengendSize.Width)+verLengendSize.Width/2 - graphRect.Top - graphRect.Height/2,
                                                    graphRect.Left-20- mulWidth));
            e.Graphics.RotateTransform(+90);

            // Step mode follows the flag of the axis other than lastAxis.
            bool stepMode = false;
            if ((linkedGrid.lastAxis == FenleLin.ECUGuiCtrl.Grid.Axis.Y) && (linkedGrid.GetCurrentSetting().DynamicTable.StepModeXAxis == true))
                stepMode = true;
            if ((linkedGrid.lastAxis == FenleLin.ECUGuiCtrl.Grid.Axis.X) && (linkedGrid.GetCurrentSetting().DynamicTable.StepModeYAxis == true))
                stepMode = true;

            // The comparison line is drawn before the edited line so the edited line stays on top,
            // and a failed comparison lookup is only logged and doesn't stop the paint.
            if(linkedGrid.GetSettingsHandler().compareSettingsHandlerValid)
            {
                try
                {
                    var compareAxisSetting = linkedGrid.GetComparisonAxisValues(linkedGrid.lastAxis);
                    DrawGraphLine(e, compareAxisSetting, stepMode, true);
                }
                catch(System.Exception e2)
                {
                    System.Diagnostics.Debug.WriteLine("Draw compare exception: "+e2.ToString());
                }
            }
            
            DrawGraphLine(e, axisSetting, stepMode, false);

            base.OnPaint(e);
        }

        /// <summary>
        /// With compareGraph, the blue pens are used and no markers are drawn, so the comparison
        /// line can't show a selection.
        /// </summary>
        private void DrawGraphLine(PaintEventArgs e, ECUCom.ECUSettingDynamicTable_AxisList AxisSetting, bool stepMode, bool compareGraph)
        {
            Pen graphLine = GraphPensLine;
            Pen graphMarker = GraphPensMarker;
            if(compareGraph==true)
            {
                graphLine = GraphPensLineCompare;
                graphMarker = GraphPensMarkerCompare;
            }

            if (stepMode == true)
            {

                // Each cell becomes a flat segment running from the previous midpoint to the
                // midpoint with the next cell, and vertical risers join the segments. The first
                // segment starts at Left and the last ends at Right; with cells at x = 100, 200
                // and 300, the middle cell spans 150 to 250.
                Point lastPt = new Point(0, 0);
                for (int i = 0; i < AxisSetting.AxisCellCount; i++)
                {
                    var load = GetValueForXPoint(i);
                    if(compareGraph==true)
                        load = GetCompareValueForXPoint(i);
                    Point pt = valueToPoint(AxisSetting[i], load);

                    Point startPt;
                    if (i == 0)
                    {
                        startPt = new Point(graphRect.Left, pt.Y);
                    }
                    else
                    {
                        startPt = new Point(lastPt.X, pt.Y);
                    }

                    Point endPt;
                    if (i == (AxisSetting.AxisCellCount - 1))
                    {
                        endPt = new Point(graphRect.Right, pt.Y);
                    }
                    else
                    {
                        // Only nPt.X is used, so passing this cell's load for the neighbour
                        // doesn't affect the midpoint.
                        Point nPt = valueToPoint(AxisSetting[i + 1], load);
                        endPt = new Point((pt.X + nPt.X) / 2, pt.Y);
                    }
                    
                    e.Graphics.DrawLine(graphLine, startPt, endPt);

                    if (i != 0) e.Graphics.DrawLine(graphLine, lastPt, startPt);

                    lastPt = endPt;
                    if (compareGraph == false)
                    {
                        var rect = pointToRect(pt, 7, 7);
                        // The dragged point is filled orange under its 7 px outline.
                        if (selectedIndex == i) e.Graphics.FillEllipse(Brushes.Orange, rect);
                        e.Graphics.DrawEllipse(graphMarker, rect);
                    }
                }
            }
            else
            {
                Point lastPt = new Point();
                // Without step mode, consecutive cell points are joined by straight segments.
                for (int i = 0; i < AxisSetting.AxisCellCount; i++)
                {
                    var load = GetValueForXPoint(i);
                    if (compareGraph == true)
                        load = GetCompareValueForXPoint(i);
                    Point pt = valueToPoint(AxisSetting[i], load);
                    var rect = pointToRect(pt, 7, 7);

                    if (i != 0) e.Graphics.DrawLine(graphLine, lastPt, pt);
                    if (compareGraph == false)
                    {
                        if (selectedIndex == i) e.Graphics.FillEllipse(Brushes.Orange, rect);
                        e.Graphics.DrawEllipse(graphMarker, rect);
                    }
                    lastPt = pt;
                }
            }

        }

        private double GetValueForXPoint(int xPt)
        {
            // For the X axis, lastSelectedAxisIndex fixes the first table index and xPt walks the
            // second; for Y the roles swap. The page comes from GetSelectedTableIndex.
            if (linkedGrid.lastAxis == ECUGuiCtrl.Grid.Axis.X)
            {
                return linkedGrid.GetCurrentSetting().DynamicTable.TablePages[linkedGrid.GetSelectedTableIndex()][linkedGrid.lastSelectedAxisIndex, xPt];
            }
            else
            {
                return linkedGrid.GetCurrentSetting().DynamicTable.TablePages[linkedGrid.GetSelectedTableIndex()][xPt, linkedGrid.lastSelectedAxisIndex];
            }
        }

        private double GetCompareValueForXPoint(int xPt)
        {
            if (linkedGrid.lastAxis == ECUGuiCtrl.Grid.Axis.X)
            {
                // Looks up the setting with the same Name in the comparison handler. Any failure
                // here reaches the try block in OnPaint.
                return linkedGrid.GetSettingsHandler().compareSettingsHandler[linkedGrid.GetCurrentSetting().Name].DynamicTable.TablePages[linkedGrid.GetSelectedTableIndex()][linkedGrid.lastSelectedAxisIndex, xPt];
            }
            else
            {
                return linkedGrid.GetSettingsHandler().compareSettingsHandler[linkedGrid.GetCurrentSetting().Name].DynamicTable.TablePages[linkedGrid.GetSelectedTableIndex()][xPt, linkedGrid.lastSelectedAxisIndex];
            }
        }

        private void SetValueForXPoint(int xPt, double value)
        {
            if (linkedGrid.lastAxis == ECUGuiCtrl.Grid.Axis.X)
            {
                // The same index order as GetValueForXPoint is used, so a written value shows up
                // in the next read of that point.
                linkedGrid.GetCurrentSetting().DynamicTable.TablePages[linkedGrid.GetSelectedTableIndex()][linkedGrid.lastSelectedAxisIndex, xPt] = value;
            }
            else
            {
                linkedGrid.GetCurrentSetting().DynamicTable.TablePages[linkedGrid.GetSelectedTableIndex()][xPt, linkedGrid.lastSelectedAxisIndex] = value;
            }
            // Fires after each write so other listeners see the edited value while the drag is
            // still in progress.
            linkedGrid.GetCurrentSetting().SendLoadedEvent();
        }

        #endregion

        #region Component Designer generated code

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Only the components container is released, and only on an explicit Dispose; the base
            // class handles the rest.
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            // 
            // FenleLinGraphEditControlNewDynamic
            // 
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Name = "FenleLinGraphEditControlNewDynamic";

        }
        #endregion
    }
}
