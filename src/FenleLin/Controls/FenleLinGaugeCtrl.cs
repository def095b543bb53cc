/*
 * Draws a round dial gauge for one entry of an ECU realtime data handler, chosen by ItemIndex.
 * Each paint reads that entry's name, unit and value and sizes concentric rings from the control's
 * height. It then draws a background circle, an optional red band, minor and major ticks with
 * labels, the name, the unit, a boxed value and a needle. Values map onto a 270 degree arc that
 * runs clockwise from lower left (MinValue) over the top to lower right (MaxValue). Assigning
 * either handler subscribes to its events, so updates trigger a repaint. The static
 * CalcStepCountFromRange picks a major step count for a given range.
 */
using FenleLin.ECUCom;
using FenleLin.Misc;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace FenleLin.Controls
{
    public class FenleLinGaugeCtrl : UserControl
    {
        /// <summary>
        /// Index passed to the realtime handler's indexer to pick the entry this gauge shows;
        /// OnPaint reads its Name, Unit, Value and ToString text.
        /// </summary>
        public int ItemIndex = 61;
        /// <summary>
        /// Boundary of the red band, in the same units as MinValue and MaxValue; whether it shades
        /// above or below depends on RedLineType.
        /// </summary>
        public double RedLineStart = 2500;
        public double MinValue = 0;
        public double MaxValue = 10000;
        /// <summary>
        /// Divisor applied only to the major tick labels, so with 1000 a tick at 3000 reads "3";
        /// any value other than 1 also appends " x" plus the scale to the unit text.
        /// </summary>
        public double MarkerScale = 1;
        /// <summary>
        /// Number of major intervals, giving StepCount + 1 labelled ticks; SmallStepCount
        /// subdivides each interval, so the defaults give 10 * 5 + 1 = 51 minor ticks.
        /// </summary>
        public int StepCount = 10;
        public int SmallStepCount = 5;
        public RedlineEnum RedLineType = RedlineEnum.Low;

        private ECURealtimeDataHandler _RealtimeDataHandler;

        private Pen BorderPaint = new Pen(Color.Red, 2);
        private Brush FillPaint = new SolidBrush(Color.FromArgb(40, 40, 40));
        private Brush ValueFillPaint = new SolidBrush(Color.FromArgb(70, 70, 70));
        private Brush RedlinePaint = new SolidBrush(Color.FromArgb(200, 0, 0));
        private Brush PointerPaint = new SolidBrush(Color.FromArgb(255, 20, 20));
        private Brush PointerCenterPaint = new SolidBrush(Color.FromArgb(100, 100, 100));
        private Font NameTextPaint = new Font("Inconsolata-ExtraBold", 8);
        private Font MarkerTextPaint = new Font("Inconsolata-ExtraBold", 8, FontStyle.Bold);
        private Font UnitTextPaint = new Font("Inconsolata-ExtraBold", 8);

        /// <summary>
        /// Centres text both horizontally and vertically on the point passed to DrawString, so each
        /// label is placed by its middle rather than its top-left corner.
        /// </summary>
        StringFormat stringFormatCenter = new StringFormat();

        private IContainer components = null;

        /// <summary>
        /// High shades from RedLineStart up to MaxValue, Low shades from MinValue up to
        /// RedLineStart, and None draws no band.
        /// </summary>
        public enum RedlineEnum : int
        {
            None,
            High,
            Low
        }

        private bool drawCurrentValueLines = false;

        /// <summary>
        /// Ring rectangles recomputed on every paint from the client area; each shares the client
        /// centre and differs only in how far it is inset.
        /// </summary>
        Point center = new Point();
        Rectangle markerOuterRect = new Rectangle();
        Rectangle markerMiddleRect = new Rectangle();
        Rectangle redlineInnerRect = new Rectangle();
        Rectangle markerInnerRect = new Rectangle();

        public FenleLinGaugeCtrl()
        {
            InitializeComponent();

            //Increases paint performance
            this.SetStyle(ControlStyles.UserPaint |
                            ControlStyles.ResizeRedraw | 
                            ControlStyles.SupportsTransparentBackColor |
                            ControlStyles.AllPaintingInWmPaint |
                            ControlStyles.OptimizedDoubleBuffer, true);

            // Both alignments are needed so that labels drawn at a single point sit centred on the
            // tick angle and the name and unit sit centred on the vertical axis.
            stringFormatCenter.LineAlignment = StringAlignment.Center;
            stringFormatCenter.Alignment = StringAlignment.Center;
        }

        private ECUFreezeFrameDataHandler freezeFrameHandler = null;

        /// <summary>
        /// Each assignment adds three handlers to the new handler's events, and each of them calls
        /// Invalidate so the gauge repaints on new data or a connection change; OnPaint reads
        /// through this property on every paint.
        /// </summary>
        public ECURealtimeDataHandler RealtimeDataHandler
        {
            get
            {
                return _RealtimeDataHandler;
            }
            set
            {
                _RealtimeDataHandler = value;
                RealtimeDataHandler.UpdateEvent += new EventHandler((sender, e) =>
                {
                    drawCurrentValueLines = true;
                    Invalidate();
                });
                RealtimeDataHandler.ConnectedEvent += new EventHandler((sender, e) =>
                {
                    drawCurrentValueLines = true;
                    Invalidate();
                });
                RealtimeDataHandler.DisconnectedEvent += new EventHandler((sender, e) =>
                {
                    drawCurrentValueLines = false;
                    Invalidate();
                });
            }
        }

        /// <summary>
        /// Assigning a freeze frame handler only adds a repaint on its UpdateEvent; the drawing
        /// itself still reads from RealtimeDataHandler.
        /// </summary>
        public ECUFreezeFrameDataHandler FreezeFrameHandler
        {
            get
            {
                return freezeFrameHandler;
            }
            set
            {
                freezeFrameHandler = value;
                FreezeFrameHandler.UpdateEvent += new EventHandler((sender, e) =>
                {
                    Invalidate();
                });
            }
        }

        // Returns angle in rad between -0.125 * 2 PI and -0.875 * 2 PI corresponding to passed value.
        private double ValueToAngle(double val)
        {
            // Out-of-range values are clamped, so the needle stops at an end of the scale instead
            // of wrapping past the gap at the bottom.
            if (val > MaxValue) val = MaxValue;
            if (MinValue > val) val = MinValue;
            // Example with the defaults 0..10000: 5000 gives t = 0.5, then 0.5 * 0.75 + 0.125 =
            // 0.5, and -2 PI * 0.5 = -PI. Callers use sin for x and cos for y, which puts -PI
            // straight up at the top of the dial.
            double t = (val - MinValue) / (MaxValue - MinValue);
            t *= 0.75;
            t += 0.125;
            return -2 * Math.PI * t;
        }

        /// <summary>
        /// Same mapping as ValueToAngle but takes a fraction 0..1 of the scale directly, without
        /// clamping; the tick loops pass j / count so that the first and last ticks land on the arc
        /// ends.
        /// </summary>
        private double ScaleToAngle(double valScale)
        {
            valScale *= 0.75;
            valScale += 0.125;
            return -2 * Math.PI * valScale;
        }

        //Creates a rounded rectangle path
        public static GraphicsPath RoundedRect(Rectangle bounds, int radius)
        {
            // The arc rectangle is a diameter-sized square that is moved into each corner in turn;
            // the four 90 degree arcs run clockwise from the top-left, and CloseFigure adds the
            // closing left edge.
            int diameter = radius * 2;
            Size size = new Size(diameter, diameter);
            Rectangle arc = new Rectangle(bounds.Location, size);
            GraphicsPath path = new GraphicsPath();

            // A zero radius would give zero-sized arc rectangles, so a plain rectangle is used
            // instead.
            if (radius == 0)
            {
                path.AddRectangle(bounds);
                return path;
            }

            // top left arc  
            path.AddArc(arc, 180, 90);

            // top right arc  
            arc.X = bounds.Right - diameter;
            path.AddArc(arc, 270, 90);

            // bottom right arc  
            arc.Y = bounds.Bottom - diameter;
            path.AddArc(arc, 0, 90);

            // bottom left arc 
            arc.X = bounds.Left;
            path.AddArc(arc, 90, 90);

            path.CloseFigure();
            return path;
        }

        //Returns a font that makes the text fit the passed width
        Font getFontToFitRect(string familyName, float emSize, FontStyle style, string textToFit, int widthToFit, Graphics g)
        {
            Font retFnt = null;
            while (true)
            {
                retFnt = new Font(familyName, emSize, style);
                SizeF fontSize = g.MeasureString(textToFit, retFnt);
                if (widthToFit > (int)(fontSize.Width + 2.0f))
                {
                    return retFnt;
                }
                if (emSize > 12)
                {
                    emSize -= 0.5f;
                }
                else
                {
                    emSize -= 0.25f;
                }
                if (2 >= emSize)
                {
                    return retFnt;
                }
                retFnt.Dispose();
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;

            #region Init variables
            // Null-conditional reads leave these strings null when the handler has no entry at
            // ItemIndex; the same case later ends the paint after the empty dial has been drawn.
            string value = RealtimeDataHandler[ItemIndex]?.ToString();
            string name = RealtimeDataHandler[ItemIndex]?.Name;
            string unit = RealtimeDataHandler[ItemIndex]?.Unit;

            if(MarkerScale != 1)
            {
                unit += " x" + MarkerScale.ToString();
            }
            #endregion

            #region Variable assignment
            Rectangle rect = this.ClientRectangle;
            center = rect.Center();
            // Insets by 2 pixels so that the 2 pixel border pen drawn on this ellipse is not
            // clipped at the control edges.
            rect.Inflate(-2, -2);

            // All sizes scale from the height. With a 200 pixel tall control, diameter is 196, and
            // the rings are inset by 6, 15, 19 and 24 pixels, since fractions are truncated by the
            // int casts.
            float diameter = rect.Height;

            markerOuterRect = rect;
            markerMiddleRect = rect;
            redlineInnerRect = rect;
            markerInnerRect = rect;

            // Outer to inner: the tick outer edge and redline outer edge, the minor tick inner
            // edge, the redline inner edge, and the major tick inner edge, which also anchors the
            // labels.
            markerOuterRect.Inflate((int)(-0.035f * diameter), (int)(-0.035f * diameter));
            markerMiddleRect.Inflate((int)(-0.08f * diameter), (int)(-0.08f * diameter));
            redlineInnerRect.Inflate((int)(-0.1f * diameter), (int)(-0.1f * diameter));
            markerInnerRect.Inflate((int)(-0.125f * diameter), (int)(-0.125f * diameter));
            #endregion

            #region Draw Outer Box
            e.Graphics.FillEllipse(FillPaint, rect);
            e.Graphics.DrawEllipse(BorderPaint, rect);
            #endregion


            // The dial face and border are already drawn at this point, so a missing entry still
            // shows an empty circle.
            if (RealtimeDataHandler[ItemIndex] == null) return;

            #region Redline
            if (RedLineType != RedlineEnum.None)
            {
                double pStart, pEnd;
                if (RedLineType == RedlineEnum.High)
                {
                    pStart = ValueToAngle(RedLineStart);
                    pEnd = ValueToAngle(MaxValue);
                }
                else
                {
                    pStart = ValueToAngle(MinValue);
                    pEnd = ValueToAngle(RedLineStart);
                }

                // ValueToAngle decreases as the value grows, so pEnd is always more negative than
                // pStart here and sweep is negative in both branches.
                double sweep = pEnd - pStart;

                // The band is a ring segment with four corners: the start and end angles on the
                // outer ring and on the redline inner ring.
                Point startOuter = new Point((int)(markerOuterRect.Width * 0.5 * Math.Sin(pStart)) + markerOuterRect.CenterX(), (int)(markerOuterRect.Height * 0.5 * Math.Cos(pStart)) + markerOuterRect.CenterY());
                Point startInner = new Point((int)(redlineInnerRect.Width * 0.5 * Math.Sin(pStart)) + redlineInnerRect.CenterX(), (int)(redlineInnerRect.Height * 0.5 * Math.Cos(pStart)) + redlineInnerRect.CenterY());
                Point endInner = new Point((int)(redlineInnerRect.Width * 0.5 * Math.Sin(pEnd)) + redlineInnerRect.CenterX(), (int)(redlineInnerRect.Height * 0.5 * Math.Cos(pEnd)) + redlineInnerRect.CenterY());
                Point endOuter = new Point((int)(markerOuterRect.Width * 0.5 * Math.Sin(pEnd)) + markerOuterRect.CenterX(), (int)(markerOuterRect.Height * 0.5 * Math.Cos(pEnd)) + markerOuterRect.CenterY());

                GraphicsPath redlinePath = new GraphicsPath();

                // AddArc measures degrees clockwise from the positive x axis, while these points
                // use sin for x and cos for y, so a gauge angle a corresponds to 90 - a degrees.
                // Both branches build a start angle that lands on that position. With the default
                // Low band and RedLineStart 2500, pStart is -45 degrees and pEnd is -112.5, so the
                // inner arc starts at 135 degrees (lower left) and runs 67.5 degrees clockwise.
                if (RedLineType == RedlineEnum.High)
                {
                    // The path runs from outer to inner at the start angle, clockwise along the
                    // inner arc, back out at the end angle, then back along the outer arc, giving
                    // one closed outline for FillPath.
                    redlinePath.AddLine(startOuter, startInner);
                    redlinePath.AddArc(redlineInnerRect, (float)((pEnd + sweep) * 180 / Math.PI), (float)(-sweep * 180 / Math.PI));
                    redlinePath.AddLine(endInner, endOuter);
                    redlinePath.AddArc(markerOuterRect, (float)(pEnd * 180 / Math.PI), (float)(sweep * 180 / Math.PI));
                    redlinePath.CloseFigure();
                }
                else
                {
                    redlinePath.AddLine(startOuter, startInner);
                    redlinePath.AddArc(redlineInnerRect, (float)((pStart - Math.PI) * 180 / Math.PI), (float)(-sweep * 180 / Math.PI));
                    redlinePath.AddLine(endInner, endOuter);
                    redlinePath.AddArc(markerOuterRect, (float)((pEnd - (pStart + pEnd) + (ValueToAngle(MaxValue) - pEnd)) * 180 / Math.PI), (float)(sweep * 180 / Math.PI));
                    redlinePath.CloseFigure();
                }

                e.Graphics.FillPath(RedlinePaint, redlinePath);

                redlinePath.Dispose();
            }
            #endregion

            #region Small Markers
            for (int j = 0; j < (StepCount * SmallStepCount + 1); j++)
            {
                // Each minor tick is a thin quadrilateral between the outer and middle rings,
                // widened by plus and minus 0.005 rad around its angle, rather than a stroked
                // line.
                double rad = ScaleToAngle((double)j / (double)(StepCount * SmallStepCount));
                PointF pointMarkerStart = new PointF((float)(markerOuterRect.Width * 0.5 * Math.Sin(rad - 0.005)) + markerOuterRect.CenterX(), (float)(markerOuterRect.Height * 0.5 * Math.Cos(rad - 0.005)) + markerOuterRect.CenterY());
                PointF pointMarkerMiddle = new PointF((float)(markerOuterRect.Width * 0.5 * Math.Sin(rad + 0.005)) + markerMiddleRect.CenterX(), (float)(markerOuterRect.Height * 0.5 * Math.Cos(rad + 0.005)) + markerMiddleRect.CenterY());
                PointF pointMarkerMiddle2 = new PointF((float)(markerMiddleRect.Width * 0.5 * Math.Sin(rad + 0.005)) + markerMiddleRect.CenterX(), (float)(markerMiddleRect.Height * 0.5 * Math.Cos(rad + 0.005)) + markerMiddleRect.CenterY());
                PointF pointMarkerMiddle3 = new PointF((float)(markerMiddleRect.Width * 0.5 * Math.Sin(rad - 0.005)) + markerMiddleRect.CenterX(), (float)(markerMiddleRect.Height * 0.5 * Math.Cos(rad - 0.005)) + markerMiddleRect.CenterY());

                GraphicsPath tickPath = new GraphicsPath();
                tickPath.AddLine(pointMarkerStart, pointMarkerMiddle);
                tickPath.AddLine(pointMarkerMiddle, pointMarkerMiddle2);
                tickPath.AddLine(pointMarkerMiddle2, pointMarkerMiddle3);
                tickPath.CloseFigure();
                e.Graphics.FillPath(Brushes.White, tickPath);
                tickPath.Dispose();
            }
            #endregion

            #region Big Markers
            // The 1.33 factor roughly converts the pixel-based size into points for the Font
            // constructor; the label font is then fitted to MaxValue's text so that every label
            // shares one size.
            float fontSize = diameter * 0.03f * 1.33f;

            Font MarkerTextPaintCalculated = getFontToFitRect("Inconsolata-ExtraBold", fontSize, FontStyle.Regular, MaxValue.ToString(), (int)(diameter * 0.2f), e.Graphics);
            for (int j = 0; j < (StepCount + 1); j++)
            {
                double rad = ScaleToAngle((double)j / (double)(StepCount));
                // Major ticks use the same quadrilateral shape as the minor ticks but are wider
                // (plus and minus 0.02 rad) and run deeper, to the inner marker ring.
                PointF pointMarkerStart = new PointF((float)(markerOuterRect.Width * 0.5 * Math.Sin(rad - 0.02)) + markerOuterRect.CenterX(), (float)(markerOuterRect.Height * 0.5 * Math.Cos(rad - 0.02)) + markerOuterRect.CenterY());
                PointF pointMarkerMiddle = new PointF((float)(markerOuterRect.Width * 0.5 * Math.Sin(rad + 0.02)) + markerMiddleRect.CenterX(), (float)(markerOuterRect.Height * 0.5 * Math.Cos(rad + 0.02)) + markerMiddleRect.CenterY());
                PointF pointMarkerMiddle2 = new PointF((float)(markerInnerRect.Width * 0.5 * Math.Sin(rad + 0.02)) + markerMiddleRect.CenterX(), (float)(markerInnerRect.Height * 0.5 * Math.Cos(rad + 0.02)) + markerMiddleRect.CenterY());
                PointF pointMarkerMiddle3 = new PointF((float)(markerInnerRect.Width * 0.5 * Math.Sin(rad - 0.02)) + markerMiddleRect.CenterX(), (float)(markerInnerRect.Height * 0.5 * Math.Cos(rad - 0.02)) + markerMiddleRect.CenterY());

                GraphicsPath tickPath = new GraphicsPath();
                tickPath.AddLine(pointMarkerStart, pointMarkerMiddle);
                tickPath.AddLine(pointMarkerMiddle, pointMarkerMiddle2);
                tickPath.AddLine(pointMarkerMiddle2, pointMarkerMiddle3);
                tickPath.CloseFigure();
                e.Graphics.FillPath(Brushes.White, tickPath);
                tickPath.Dispose();


                // Label for tick j: with StepCount 10, range 0..10000 and MarkerScale 1000, j = 2
                // gives 2000 / 1000 = "2".
                double val = (((double)j / (double)StepCount) * (MaxValue - MinValue)) + MinValue;
                val /= MarkerScale;
                // Labels sit at 0.4 times the inner ring's width from its centre, which is 80
                // percent of its radius, inside the ends of the major ticks.
                Point markerPos = new Point((int)(markerInnerRect.Width * 0.4 * Math.Sin(rad)) + markerInnerRect.CenterX(), (int)(markerInnerRect.Height * 0.4 * Math.Cos(rad)) + markerInnerRect.CenterY());
                e.Graphics.DrawString(val.ToString(), MarkerTextPaintCalculated, Brushes.White, markerPos, stringFormatCenter);
            }
            MarkerTextPaintCalculated.Dispose();

            #endregion

            #region Name
            // The name sits 0.15 diameter above the centre and the unit 0.16 below it; both are
            // fitted to 0.3 diameter in width.
            Point namePoint = new Point(rect.CenterX(), rect.CenterY() - (int)(diameter * 0.15f));
            float nameFontSize = diameter * 0.05f * 1.33f;
            Font NameTextPaintCalculated = getFontToFitRect("Inconsolata-ExtraBold", nameFontSize, FontStyle.Regular, name, (int)(diameter * 0.3f), e.Graphics);
            e.Graphics.DrawString(name, NameTextPaintCalculated, Brushes.White, namePoint, stringFormatCenter);
            NameTextPaintCalculated.Dispose();
            #endregion

            #region Unit
            Point unitPoint = new Point(rect.CenterX(), rect.CenterY() + (int)(diameter * 0.16f));
            float unitFontSize = diameter * 0.05f * 1.33f;
            Font UnitTextPaintCalculated = getFontToFitRect("Inconsolata-ExtraBold", unitFontSize, FontStyle.Regular, unit, (int)(diameter * 0.3f), e.Graphics);
            e.Graphics.DrawString(unit, UnitTextPaintCalculated, Brushes.White, unitPoint, stringFormatCenter);
            UnitTextPaintCalculated.Dispose();
            #endregion

            #region Value Background
            // A zero-size rectangle at 0.36 diameter below centre is inflated outward, giving a
            // box 0.38 by 0.12 diameter centred on that point.
            Rectangle bgrect = new Rectangle(rect.CenterX(), rect.CenterY() + (int)(diameter * 0.36f), 0, 0);
            bgrect.Inflate((int)(diameter * 0.19f), (int)(diameter * 0.06f));
            GraphicsPath valueBackgroundPath = RoundedRect(bgrect, (int)(diameter * 0.018f));
            e.Graphics.FillPath(ValueFillPaint, valueBackgroundPath);
            e.Graphics.DrawPath(BorderPaint, valueBackgroundPath);
            valueBackgroundPath.Dispose();
            #endregion

            #region Value
            float fontSizeVal = diameter * 0.06f * 1.33f;

            // Fitted to the box width minus 4 so that the value text stays inside the rounded
            // border.
            Font renderFont = getFontToFitRect("Inconsolata-ExtraBold", fontSizeVal, FontStyle.Bold, value, bgrect.Width - 4, e.Graphics);
            e.Graphics.DrawString(value, renderFont, Brushes.White, bgrect.Center(), stringFormatCenter);
            renderFont.Dispose();
            #endregion


            #region ECU value position
            // The needle angle comes from the same clamped mapping as the ticks, so it points
            // exactly at the matching position on the scale.
            double needleAngle = ValueToAngle(RealtimeDataHandler[ItemIndex].Value);
            // The tip is two points just past the middle ring (0.52 of its width, a little over
            // its radius) at plus and minus 0.014 rad. The base is two points near the centre,
            // spread by plus and minus 0.4 rad, which makes the needle taper.
            PointF ecuValuePos1 = new PointF((float)(markerMiddleRect.Width * 0.52 * Math.Sin(needleAngle - 0.014)) + rect.CenterX(), (float)(markerMiddleRect.Height * 0.52 * Math.Cos(needleAngle - 0.014)) + rect.CenterY());
            PointF ecuValuePos2 = new PointF((float)(markerMiddleRect.Width * 0.52 * Math.Sin(needleAngle + 0.014)) + rect.CenterX(), (float)(markerMiddleRect.Height * 0.52 * Math.Cos(needleAngle + 0.014)) + rect.CenterY());
            PointF ecuValuePos3 = new PointF((float)(markerMiddleRect.Width * 0.05 * Math.Sin(needleAngle + 0.4)) + rect.CenterX(), (float)(markerMiddleRect.Height * 0.05 * Math.Cos(needleAngle + 0.4)) + rect.CenterY());
            PointF ecuValuePos4 = new PointF((float)(markerMiddleRect.Width * 0.05 * Math.Sin(needleAngle - 0.4)) + rect.CenterX(), (float)(markerMiddleRect.Height * 0.05 * Math.Cos(needleAngle - 0.4)) + rect.CenterY());

            GraphicsPath ecuPointPath = new GraphicsPath();
            ecuPointPath.AddLine(ecuValuePos1, ecuValuePos2);
            ecuPointPath.AddLine(ecuValuePos2, ecuValuePos3);
            ecuPointPath.AddLine(ecuValuePos3, ecuValuePos4);
            ecuPointPath.CloseFigure();
            e.Graphics.FillPath(PointerPaint, ecuPointPath);


            float centerCircleDiameter = diameter * 0.1f;
            // The hub circle is drawn after the needle so that it covers the needle's base.
            e.Graphics.FillEllipse(PointerCenterPaint, rect.CenterX() - centerCircleDiameter * 0.5f, rect.CenterY() - centerCircleDiameter * 0.5f, centerCircleDiameter, centerCircleDiameter);
            ecuPointPath.Dispose();
            #endregion

        }

        /// <summary>
        /// Calculates how many steps (steps) to show on the gauge from the range. 
        /// Noone likes 1250,25 on a gauge and one whole value and one empty would't fit.
        /// </summary>
        /// <param name="minValue">Number to be the minimum in the gauge.</param>
        /// <param name="maxValue">Number to be the maximum in the gauge.</param>
        /// <param name="scale">Divisor to be applied to the values.</param>
        public static int CalcStepCountFromRange(double minValue, double maxValue, double scale)
        {
            // The loop tests step counts 5 through 13, since the post-increment runs before each
            // body, adding one score per count to stepValues in that order.
            int stepCount = 4;
            List<double> stepValues = new List<double>();

            while (stepCount++ < 13)
            {
                List<string> values = new List<string>();
                for (int j = 0; j < (stepCount + 1); j++)
                {
                    double val = ((double)j / (double)stepCount) * (maxValue - minValue) + minValue;
                    val /= scale;
                    // Each tick value is formatted with a fixed width, so 1250.25 becomes
                    // "01250.250", which lets character positions be compared directly across
                    // labels.
                    values.Add(String.Format("{0:00000.000}", val));
                }

                double neededchars = 0;

                // Counts the positions that differ over every ordered pair of labels, so ranges
                // whose labels share more leading and trailing digits score lower.
                foreach (string v1 in values)
                {
                    foreach (string v2 in values)
                    {
                        for (int i = 0; i < Math.Min(v1.Length, v2.Length); i++)
                        {
                            if (v1[i] != v2[i])
                            {
                                neededchars++;
                            }
                        }
                    }
                }

                // Differing characters per step, minus twice the step count; more steps lower the
                // score, which offsets the extra pairs they add.
                double stepMeasure = neededchars / (double)(stepCount) - (double)(stepCount * 2);

                stepValues.Add(stepMeasure);

                Console.WriteLine(stepCount + " " + neededchars + " " + stepMeasure);
            }

            // Picks the first index whose score is not greater than any other, meaning the
            // earliest minimum; adding 5 turns that index back into a step count between 5 and 13.
            for (int i = 0; i < stepValues.Count; i++)
            {
                bool beaten = false;
                for (int j = 0; j < stepValues.Count; j++)
                {
                    if (stepValues[i] > stepValues[j] && i != j)
                    {
                        beaten = true;
                        break;
                    }
                }

                if (!beaten)
                {
                    stepCount = i;
                    break;
                }
            }
            stepCount = stepCount + 5;
            Console.WriteLine("Lägst: " + stepCount);
            return stepCount;
        }

        /// <summary>
        /// Only the designer component container is disposed here; the base class then releases the
        /// control itself.
        /// </summary>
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
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Name = "FenleLinGaugeCtrl";
        }
    }
}
