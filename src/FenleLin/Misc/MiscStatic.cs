using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Linq;

namespace FenleLin.Misc
{
    public static class MiscStatic
    {
        #region Color functions
        /// <summary>
        /// h, sl and l are fractions in 0..1. Any h of 1.0 or more gives sextant 6 or more, which
        /// matches no case and leaves the gray default in r, g and b.
        /// </summary>
        public static Color HSL2RGB(double h, double sl, double l)
        {
            double v;
            double r,g,b;

            r = l;   // default to gray
            g = l;
            b = l;
            // v is the largest channel and m the smallest. v is 0 only when l is 0, which gives
            // black and avoids dividing by v.
            v = (l <= 0.5) ? (l * (1.0 + sl)) : (l + sl - l * sl);
            if (v > 0)
            {
                double m;
                double sv;
                int sextant;
                double fract, vsf, mid1, mid2;

                m = l + l - v;
                sv = (v - m ) / v;
                h *= 6.0;
                sextant = (int)h;
                fract = h - sextant;
                vsf = v * sv * fract;
                mid1 = m + vsf;
                mid2 = v - vsf;
                
                switch (sextant)
                {
                    case 0:
                        r = v;
                        g = mid1;
                        b = m;
                        break;
                    case 1:
                        r = mid2;
                        g = v;
                        b = m;
                        break;
                    case 2:
                        r = m;
                        g = v;
                        b = mid1;
                        break;
                    case 3:
                        r = m;
                        g = mid2;
                        b = v;
                        break;
                    case 4:
                        r = mid1;
                        g = m;
                        b = v;
                        break;
                    case 5:
                        r = v;
                        g = m;
                        b = mid2;
                        break;
                }
            }

            // Convert.ToByte rounds to the nearest byte and throws OverflowException if a channel
            // falls outside 0..255. That happens for inputs above 1.
            return Color.FromArgb(Convert.ToByte(r * 255.0f), Convert.ToByte(g * 255.0f), Convert.ToByte(b * 255.0f));
        }
        #endregion
        #region Drawing routines


        /// <summary>
        /// Draws angled text at a location.
        /// </summary>
        /// <param name="gr">Graphics context.</param>
        /// <param name="angle">Angle in degrees.</param>
        /// <param name="txt">Text to draw.</param>
        /// <param name="x">X-coordinate.</param>
        /// <param name="y">Y-coordinate.</param>
        /// <param name="the_font">Font to use.</param>
        /// <param name="the_brush">Brush to use.</param>
        public static void DrawRotatedTextAt(Graphics gr, float angle, string txt, int x, int y, Font the_font, Brush the_brush)
        {
            // Save the graphics state.
            GraphicsState state = gr.Save();
            // Resetting drops any transform the caller set, so x and y are device coordinates. The
            // saved state is restored afterwards.
            gr.ResetTransform();

            // Rotate.
            gr.RotateTransform(angle);

            // Translate to desired position. Be sure to append the rotation so it occurs after the rotation.
            gr.TranslateTransform(x, y, MatrixOrder.Append);

            // Draw the text at the origin.
            gr.DrawString(txt, the_font, the_brush, 0, 0);

            // Restore the graphics state.
            gr.Restore(state);
        }
        #endregion

        #region Rectangle extension methods
        /// <summary>
        /// Integer division rounds the half-width toward zero, so an odd width of 5 from Left 10
        /// gives 12.
        /// </summary>
        public static int CenterX(this Rectangle rect) { return rect.Left + (rect.Width / 2); }
        public static int CenterY(this Rectangle rect) { return rect.Top + (rect.Height / 2); }
        public static Point Center(this Rectangle rect) { return new Point(rect.CenterX(), rect.CenterY()); }

        public static float CenterX(this RectangleF rect) { return rect.Left + (rect.Width / 2.0f); }
        public static float CenterY(this RectangleF rect) { return rect.Top + (rect.Height / 2.0f); }
        public static PointF Center(this RectangleF rect) { return new PointF(rect.CenterX(), rect.CenterY()); }
        #endregion
        #region 0D,1D and 2D interpolation, bounds check functions
        /// <summary>
        /// Converts scale to number of decimals to use.
        /// </summary>
        /// <param name="scale">Scale to check.</param>
        /// <returns>Number of decimals to display.</returns>
        public static int GetDecimalsFromScale(double scale)
        {
            // Only exact double matches count. A scale computed at run time, such as 1.0 / 10, may
            // not equal the literal 0.1 and would give 0 decimals.
            if (scale == 0.1) return 1;
            else if (scale == 0.01) return 2;
            else if (scale == 0.001) return 3;
            else return 0;
        }


        /// <summary>
        /// Limits a value to a min/max range
        /// </summary>
        /// <param name="val">Value to limit.</param>
        /// <param name="min">Minimum range.</param>
        /// <param name="max">Maximum range.</param>
        /// <returns>val, limited to min/max range.</returns>
        public static int limitRange(int val, int min, int max)
        {
            // The max check runs first, so if min > max the result is max for values above it and
            // min otherwise.
            if (val > max) return max;
            else if (min > val) return min;
            else return val;
        }
        public static double limitRange(double val, double min, double max)
        {
            if (val > max) return max;
            else if (min > val) return min;
            else return val;
        }

        /// <summary>
        /// Interpolate between 2 points.
        /// </summary>
        /// <param name="x">X-parameter to interpolate at.</param>
        /// <param name="xp1">X-coordinate of POINT 1.</param>
        /// <param name="yp1">Y-coordinate of POINT 1.</param>
        /// <param name="xp2">X-coordinate of POINT 2.</param>
        /// <param name="yp2">Y-coordinate of POINT 2.</param>
        /// <returns>Interpolated value at x.</returns>
        public static double interp_2point(double x, double xp1, double yp1, double xp2, double yp2)
        {

            // Equal x points return yp1 for any x. Otherwise x outside the two points extrapolates
            // along the line.
            if (xp1 == xp2) return yp1; // Prevent division by 0
            double locR;
            locR = (yp2 - yp1) * (x - xp1);
            locR /= (xp2 - xp1);
            locR += yp1;
            return locR;
        }

        /// <summary>
        /// 1D table s16 interpolation
        /// </summary>
        /// <param name="xVal">Interpolation point on x-axis.</param>
        /// <param name="x_table">x-axis of the table.</param>
        /// <param name="z_table">z-axis of the table.</param>
        /// <returns>Interpolated value at xVal.</returns>
        public static double interpTable_1Ds16(double xVal, double[] x_table, double[] z_table)
        {
            // Table should be 1D for this!

            int x1;

            double scale, diff, delta;

            int xTableLength = x_table.Length;

            double tableVal;

            // The order is taken only from the first and last entries, so the interior must run
            // the same way. The table must hold at least two entries: one entry sends the bound
            // checks through but makes x1 + 1 go past the end.
            if (x_table[xTableLength - 1] >= x_table[0])
            {
                //
                // Normal. starts low, ends high
                //

                //
                // Check extents then find the low end of the interval.
                //
                if (xVal > x_table[xTableLength - 1])
                {
                    return z_table[xTableLength - 1];
                }
                else if (xVal < x_table[0])
                {
                    return z_table[0];
                }

                // Walks down from the last interval and stops at the first point strictly below
                // xVal. A value equal to a breakpoint therefore uses the interval below it, which
                // gives the same z.
                x1 = xTableLength - 2; // intervals == rows - 1
                for (; x1 > -1; x1--)
                {
                    if (xVal > x_table[x1])
                    {
                        break;
                    }
                }

                //
                // Limit the upper index.
                //
                x1 = xTableLength - 2;
                for (; x1 > -1; x1--)
                {
                    if (xVal > x_table[x1])
                    {
                        break;
                    }
                }

                // Happens only when xVal equals x_table[0]. Clamping to interval 0 keeps x1 + 1
                // inside the table.
                if (x1 < 0)
                {
                    x1 = 0;
                }

                //
                // Scale the input to the two surrounding points
                // ie, find delta.
                //
                scale = x_table[x1 + 1] - x_table[x1];
                // Equal neighbouring x values leave scale at 0, so the result is the lower z value
                // with no division by zero.
                if (scale != 0)
                {
                    diff = xVal - x_table[x1];
                    // Scales the fraction to 0..1024 so it can be divided back out when the value
                    // is interpolated below.
                    diff *= 1024.0;
                    scale = diff / scale;
                }

                //
                // Interpolate the value
                //
                if (z_table[x1 + 1] >= z_table[x1])
                {
                    // The 1024 factor in diff and the /1024 here cancel, so the result is linear
                    // interpolation, but the (int) cast truncates the z difference first. Example:
                    // z 10 to 12.7, halfway gives 10 + 512*2/1024 = 11, not 11.35.
                    tableVal = z_table[x1] + ((scale * (int)(z_table[x1 + 1] - z_table[x1])) / 1024);
                }
                else
                {
                    tableVal = z_table[x1] - ((scale * (int)(z_table[x1] - z_table[x1 + 1])) / 1024);
                } 
            }
            else
            {
                //
                // Reversed Lookup-Table
                // begins hight, ends low
                //

                //
                // Check bounds first
                //
                if (xVal > x_table[xTableLength - 1 - (xTableLength - 1)])
                {
                    // This index is always 0, which is the highest x in a reversed table.
                    return z_table[xTableLength - 1 - (xTableLength - 1)];
                }
                else if (xVal < x_table[xTableLength - 1])
                {
                    return z_table[xTableLength - 1];
                }

                x1 = xTableLength - 2; // intervals == rows - 1
                for (; x1 > -1; x1--)
                {
                    // x1 counts from the low end of a reversed table, so index xTableLength - 1 -
                    // x1 reads it in ascending order. The rest mirrors the normal branch.
                    if (xVal > x_table[xTableLength - 1 - x1])
                    {
                        break;
                    }
                }

                //
                // Limit the upper index.
                //
                x1 = xTableLength - 2;
                for (; x1 > -1; x1--)
                {
                    if (xVal > x_table[xTableLength - 1 - x1])
                    {
                        break;
                    }
                }

                if (x1 < 0)
                {
                    x1 = 0;
                }

                //
                // Scale the input to the two surrounding points
                //
                scale = x_table[xTableLength - 1 - (x1 + 1)] - x_table[xTableLength - 1 - x1];
                if (scale != 0)
                {
                    diff = xVal - x_table[xTableLength - 1 - x1];
                    diff *= 1024.0;
                    scale = diff / scale;
                }

                //
                // Interpolate the value
                //
                if (z_table[xTableLength - 1 - (x1 + 1)] >= z_table[xTableLength - 1 - x1])
                {
                    tableVal = z_table[xTableLength - 1 - x1] + ((scale * (int)(z_table[xTableLength - 1 - (x1 + 1)] - z_table[xTableLength - 1 - x1])) / 1024);
                }
                else
                {
                    tableVal = z_table[xTableLength - 1 - x1] - ((scale * (int)(z_table[xTableLength - 1 - x1] - z_table[xTableLength - 1 - (x1 + 1)])) / 1024);
                }
            }
            return tableVal;
        }

        /// <summary>
        /// 2D table s16 interpolation
        /// </summary>
        /// <param name="xVal">X-coordinate used for interpolation.</param>
        /// <param name="yVal">Y-coordinate used for interpolation.</param>
        /// <param name="x_table">1D x-table</param>
        /// <param name="y_table">1D y-table</param>
        /// <param name="z_table">2D z-table</param>
        /// <returns>Interpolated value at (xVal, yVal).</returns>
        public static double interpTable_2Ds16(double xVal, double yVal, double[] x_table, double[] y_table, double[,] z_table)
        {
            int x1 = 0, y1 = 0;
            double yScale;
            double xScale = 0;

            // Clamping to the ends means the result never extrapolates past the table. Both axes
            // must be ascending for these checks and the search below.
            if (xVal > x_table[x_table.Length - 1]) xVal = x_table[x_table.Length - 1];
            else if (xVal < x_table[0]) xVal = x_table[0];

            if (yVal > y_table[y_table.Length - 1]) yVal = y_table[y_table.Length - 1];
            else if (yVal < y_table[0]) yVal = y_table[0];

            //
            // Y first
            //
            if (y_table.Length > 1)
            {
                y1 = y_table.Length - 2; // intervals == rows - 1
                for (; y1 > -1; y1--)
                {
                    if (yVal > y_table[y1])
                    {
                        break;
                    }
                }
                if (y1 < 0) y1 = 0; // Prevent negative index
                yScale = y_table[y1 + 1] - y_table[y1];
                if (yScale != 0)
                {
                    // This is the 0..1 fraction across the interval. It stays 0 when the two
                    // breakpoints are equal.
                    yScale = (yVal - y_table[y1]) / yScale;
                }
            }
            else
            {
                // A single breakpoint makes this axis constant, so only index 0 is used.
                yScale = 0;
                y1 = 0;
            }

            //
            // Then X
            //
            if (x_table.Length > 1)
            {
                x1 = x_table.Length - 2; // intervals == rows - 1
                for (; x1 > -1; x1--)
                {
                    if (xVal > x_table[x1])
                    {
                        break;
                    }
                }
                if (x1 < 0) x1 = 0; // Prevent negative index
                xScale = x_table[x1 + 1] - x_table[x1];
                if (xScale != 0)
                {
                    xScale = (xVal - x_table[x1]) / xScale;
                }
            }
            else
            {
                xScale = 0;
                x1 = 0;
            }

            //
            // Now use pretty maths to figure out the value at the point
            //
            double t = 0;
            // This is bilinear weighting of the four corners. A zero fraction skips the neighbour
            // row or column, so a single-entry axis never indexes past the table. Example: xScale
            // 0.5, yScale 0.25 gives weights 0.375, 0.125, 0.375, 0.125.
            t += ((1.0 - yScale) * (1.0 - xScale)) * (z_table[x1, y1]);
            if (yScale != 0) t += (yScale * (1.0 - xScale)) * (z_table[x1, y1 + 1]);
            if (xScale != 0) t += (xScale * (1.0 - yScale)) * (z_table[x1 + 1, y1]);
            if (yScale != 0 && xScale != 0) t += (yScale * xScale) * (z_table[x1 + 1, y1 + 1]);

            return t;
        }
        #endregion
    }
}
