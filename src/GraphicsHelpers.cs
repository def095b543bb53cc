/*
 * Stateless helpers for WinForms layout, drawing and numeric work. The centering extensions place
 * a control inside a parent's Height and Width using truncated integer halves. HslToColor turns
 * hue, saturation and lightness fractions into an RGB Color, and DrawRotatedText draws a string
 * under a temporary rotation before restoring the prior graphics state. FormatNumber chains
 * GetDecimalPlaces and FormatWithDecimals to print a value to the decimals implied by a precision
 * step. The clamps, MapRange, InterpolateTable and InterpolateBilinear map numbers through ranges,
 * one-dimensional tables and two-dimensional grids.
 */
using System.Windows.Forms;
using System.Drawing;
using System;
using System.Globalization;

public static class GraphicsHelpers
{
    /// <summary>
    /// Each half is truncated separately. Example: parent height 100 and control height 25 give 50
    /// - 12 = 38.
    /// </summary>
    public static int GetVerticalCenterOffset(this Control @this, Control parent)
    {
        int retval;
        retval = parent.Height / 2 - @this.Height / 2;
        return retval;
    }
    
    public static void CenterVertically(this Control @this, Control parent)
    {
        Point point;
        point = @this.Location;
        @this.Location = new Point(point.X, parent.Height / 2 - @this.Height / 2);
    }

    public static void CenterHorizontally(this Control @this, Control parent)
    {
        Point point;
        point = @this.Location;
        @this.Location = new Point(parent.Width / 2 - @this.Width / 2, point.Y);
    }

    public static void CenterInParent(this Control @this, Control parent)
    {
        @this.Location = new Point(parent.Width / 2 - @this.Width / 2, parent.Height / 2 - @this.Height / 2);
    }

    /// <summary>
    /// Inputs are fractions from 0 to 1, with hue as a share of the full circle. temp is the
    /// largest channel and q the smallest; the hue's sextant i picks which channel holds each, and
    /// t1 or t2 carries the rising or falling middle channel. Example: hue 0, saturation 1,
    /// lightness 0.5 give temp 1, q 0, i 0, so red 255, green 0, blue 0.
    /// </summary>
    public static Color HslToColor(double p_hue, double p_saturation, double p_lightness)
    {
        double red;
        double green;
        double blue;
        double temp;
        double t1;
        double t2;
        double t3;
        double q;
        int i;
        red = p_lightness;
        green = p_lightness;
        blue = p_lightness;
        if (p_lightness > 0.5d)
        {
            temp = p_lightness + p_saturation - (p_lightness * p_saturation);
        }
        else
        {
            temp = p_lightness * (1.0d + p_saturation);
        }
        // When temp is not positive, as with lightness 0, all three channels keep the lightness
        // value set above.
        if (temp > 0d)
        {
            q = p_lightness + p_lightness - temp;

            double sat;
            double dr;
            // sat reduces to (temp - q) / temp, so t3 equals (temp - q) * dr: the middle channel's
            // distance from q, growing across the sextant.
            sat = (temp - q) / temp;
            p_hue *= 6.0d;
            i = (int)(p_hue);
            dr = (p_hue - i);
            t3 = temp * sat * dr;
            t1 = q + t3;
            t2 = temp - t3;
            switch (i)
            {
                case 0:
                    {
                        red = temp;
                        green = t1;
                        blue = q;
                        break;
                    }

                case 1:
                    {
                        red = t2;
                        green = temp;
                        blue = q;
                        break;
                    }

                case 2:
                    {
                        red = q;
                        green = temp;
                        blue = t1;
                        break;
                    }

                case 3:
                    {
                        red = q;
                        green = t2;
                        blue = temp;
                        break;
                    }

                case 4:
                    {
                        red = t1;
                        green = q;
                        blue = temp;
                        break;
                    }

                case 5:
                    {
                        red = temp;
                        green = q;
                        blue = t2;
                        break;
                    }

                default: break;
            }
        }

        // Convert.ToByte rounds each scaled channel and throws OverflowException if it falls
        // outside 0 to 255, which inputs outside 0 to 1 can produce.
        return Color.FromArgb((int)Convert.ToByte(red * 255.0d), (int)Convert.ToByte(green * 255.0d), (int)Convert.ToByte(blue * 255.0d));
    }

    /// <summary>
    /// ResetTransform drops any transform already on g, so x and y are not shifted by it; the
    /// rotation, in degrees, is applied first and the translation appended after, so the text turns
    /// about its own top-left corner and that corner lands at (x, y). Save and Restore put the
    /// caller's transform back.
    /// </summary>
    public static void DrawRotatedText(System.Drawing.Graphics g, float angle, string text, int x, int y, Font fnt, System.Drawing.Brush brh)
    {
        System.Drawing.Drawing2D.GraphicsState state;
        state = g.Save();
        g.ResetTransform();
        g.RotateTransform(angle);
        g.TranslateTransform(x, y, System.Drawing.Drawing2D.MatrixOrder.Append);
        g.DrawString(text, fnt, brh, 0, 0);
        g.Restore(state);
    }

    /// <summary>
    /// Integer division truncates: a rectangle at left 10 with width 5 gives 12.
    /// </summary>
    public static int RectangleCenterX(this Rectangle @this)
    {
        return @this.Left + @this.Width / 2;
    }

    public static int RectangleCenterY(this Rectangle @this)
    {
        return @this.Top + @this.Height / 2;
    }

    public static Point RectangleCenter(this Rectangle @this)
    {
        return new Point(RectangleCenterX(@this), RectangleCenterY(@this));
    }

    public static float RectangleFCenterX(this RectangleF @this)
    {
        return @this.Left + @this.Width / 2.0f;
    }

    public static float RectangleFCenterY(this RectangleF @this)
    {
        return @this.Top + @this.Height / 2.0f;
    }

    public static PointF RectangleFCenter(this RectangleF @this)
    {
        return new PointF(RectangleFCenterX(@this), RectangleFCenterY(@this));
    }

    /// <summary>
    /// Example: precision 0.01 gives 2 decimals, so 3.14159 prints "3.14"; a precision of 1 or
    /// more, or 0 or less, prints a whole number.
    /// </summary>
    public static string FormatNumber(double precision, double p_value)
    {
        int floatPrec;
        string floatLabel;
        floatPrec = GetDecimalPlaces(precision);
        floatLabel = FormatWithDecimals(floatPrec, p_value);
        return floatLabel;
    }

    public static string FormatWithDecimals(int count, double p_value)
    {
        string format;
        // Three decimals give the pattern "0.000"; invariant culture keeps the decimal separator a
        // dot whatever the machine's locale.
        format = (count > 0) ? "0." + new string('0', count) : "0";
        string retval;
        retval = p_value.ToString(format, CultureInfo.InvariantCulture);
        return retval;
    }

    public static int GetDecimalPlaces(double p_value)
    {
        if (p_value <= 0.0d || p_value >= 1.0d)
        {
            return 0;
        }

        // Rounds the negative base-10 logarithm, so 0.001 gives 3 and 0.05 (about 1.3) gives 1.
        return (int)(Math.Round(-Math.Log10(p_value)));
    }

    /// <summary>
    /// Bounds are inclusive: a value equal to min or max is returned unchanged.
    /// </summary>
    public static int ClampInt(int value, int min, int max)
    {
        if (value > max)
        {
            return max;
        }

        if (min > value)
        {
            return min;
        }

        return value;
    }

    public static double ClampDouble(double value, double min, double max)
    {
        if (value > max)
        {
            return max;
        }

        if (min > value)
        {
            return min;
        }

        return value;
    }

    public static decimal ClampDecimal(decimal value, decimal min, decimal max)
    {
        if (value > max)
        {
            return max;
        }

        if (min > value)
        {
            return min;
        }

        return value;
    }

    /// <summary>
    /// Linear map that does not clamp: x = 5 from 0..10 onto 100..200 gives 150, and x = 20 gives
    /// 300. Equal x0 and x1 return y0 instead of dividing by zero.
    /// </summary>
    public static double MapRange(double x, double x0, double y0, double x1, double y1)
    {
        if (x0 == x1)
        {
            return y0;
        }

        return (y1 - y0) * (x - x0) / (x1 - x0) + y0;
    }

    /// <summary>
    /// Piecewise linear lookup in a table whose inputs run either ascending or descending, told
    /// apart by comparing the last entry with the first. Positions beyond either end return that
    /// end's output. An in-range position needs inputs to have at least two entries, and outputs at
    /// least as many as inputs, or indexing throws.
    /// </summary>
    public static double InterpolateTable(double position, double[] inputs, double[] outputs)
    {
        int idx;
        double range;
        double stepIdx;
        int length;
        double retval;
        length = inputs.Length;
        if (inputs[(length - 1)] >= inputs[0])
        {
            if (position > inputs[(length - 1)])
            {
                return outputs[(length - 1)];
            }

            if (position < inputs[0])
            {
                return outputs[0];
            }

            // Walks down from the second-to-last entry to the first input strictly below position,
            // which starts the segment; a position equal to the first input ends at -1 and is
            // reset to segment 0.
            idx = (length - 2);
            for (; idx > -1; idx--)
            {
                if (position > inputs[idx])
                {
                    break;
                }
            }

            idx = (length - 2);
            for (; idx > -1; idx--)
            {
                if (position > inputs[idx])
                {
                    break;
                }
            }

            if (idx < 0)
            {
                idx = 0;
            }

            // The fraction of the segment is kept scaled by 1024 and divided back out below; equal
            // neighbouring inputs leave range at 0, so the result is outputs[idx]. Example: inputs
            // {0, 10, 20}, outputs {100, 200, 400}, position 15 give idx 1, range 512, and 200 +
            // 512 * 200 / 1024 = 300.
            range = (inputs[(idx + 1)] - inputs[idx]);
            if (range != 0.0d)
            {
                stepIdx = (position - inputs[idx]);
                stepIdx = 1024.0d * stepIdx;
                range = stepIdx / range;
            }

            // Both branches yield the same straight-line value; each subtracts in the order that
            // keeps the difference non-negative.
            if (outputs[(idx + 1)] >= outputs[idx])
            {
                // Output step is scaled by the fraction, keeping fractional output steps.
                // Example: outputs 10 and 12.7 use a step of 2.7.
                retval = (outputs[idx] + range * ((outputs[(idx + 1)] - outputs[idx])) / 1024.0d);
            }
            else
            {
                retval = (outputs[idx] - range * ((outputs[idx] - outputs[(idx + 1)])) / 1024.0d);
            }
        }
        else
        {
            // (length - 1) - (length - 1) is index 0, the largest input in a descending table.
            if (position > inputs[((length - 1) - (length - 1))])
            {
                return outputs[(length - 1) - (length - 1)];
            }

            if (position < inputs[(length - 1)])
            {
                return outputs[(length - 1)];
            }

            // Here idx counts from the end and (length - 1) - idx mirrors it, so the search and
            // segment math match the ascending branch on the reversed table. Example: inputs {20,
            // 10, 0}, outputs {400, 200, 100}, position 15 stop at idx 1, span inputs 10 to 20,
            // and again give 300.
            idx = (length - 2);
            for (; idx > -1; idx--)
            {
                if (position > inputs[(length - 1) - idx])
                {
                    break;
                }
            }

            idx = (length - 2);
            for (; idx > -1; idx--)
            {
                if (position > inputs[(length - 1) - idx])
                {
                    break;
                }
            }

            if (idx < 0)
            {
                idx = 0;
            }

            range = (inputs[((length - 1) - (idx + 1))] - inputs[(length - 1) - idx]);
            if (range != 0.0d)
            {
                stepIdx = (position - inputs[(length - 1) - idx]);
                stepIdx = 1024.0d * stepIdx;
                range = stepIdx / range;
            }

            if (outputs[((length - 1) - (idx + 1))] >= outputs[(length - 1) - idx])
            {
                retval = (outputs[(length - 1) - idx] + range * ((outputs[((length - 1) - (idx + 1))] - outputs[(length - 1) - idx])) / 1024.0d);
            }
            else
            {
                retval = (outputs[(length - 1) - idx] - range * ((outputs[(length - 1) - idx] - outputs[((length - 1) - (idx + 1))])) / 1024.0d);
            }
        }

        return retval;
    }

    /// <summary>
    /// Bilinear lookup in a grid where map[x, y] holds the value at xTable[x] and yTable[y]; both
    /// tables are read as ascending, and each input is first clamped to its table's ends. The
    /// grid's first dimension must cover xTable and its second yTable.
    /// </summary>
    public static double InterpolateBilinear(double xValue, double yValue, double[] xTable, double[] yTable, double[,] map)
    {
        int xIdx;
        int yIdx;
        double xRangeRatio;
        double yRangeRatio;
        double retval;

        xIdx = 0;
        yIdx = 0;
        retval = 0.0d;

        if (xValue > xTable[xTable.Length - 1])
        {
            xValue = xTable[xTable.Length - 1];
        }
        else if (xValue < xTable[0])
        {
            xValue = xTable[0];
        }

        if (yValue > yTable[yTable.Length - 1])
        {
            yValue = yTable[yTable.Length - 1];
        }
        else if (yValue < yTable[0])
        {
            yValue = yTable[0];
        }

        // A single-entry table leaves the ratio at 0, so the weighting below never reads index 1
        // on that axis.
        if (yTable.Length > 1)
        {
            yIdx = yTable.Length - 2;
            for (; yIdx > -1; yIdx--)
            {
                if (yValue > yTable[yIdx])
                {
                    break;
                }
            }

            if (yIdx < 0)
            {
                yIdx = 0;
            }

            yRangeRatio = yTable[yIdx + 1] - yTable[yIdx];
            if (yRangeRatio != 0.0d)
            {
                yRangeRatio = (yValue - yTable[yIdx]) / yRangeRatio;
            }
        }
        else
        {
            yRangeRatio = 0.0d;
            yIdx = 0;
        }

        if (xTable.Length > 1)
        {
            xIdx = xTable.Length - 2;
            for (; xIdx > -1; xIdx--)
            {
                if (xValue > xTable[xIdx])
                {
                    break;
                }
            }

            if (xIdx < 0)
            {
                xIdx = 0;
            }

            xRangeRatio = xTable[xIdx + 1] - xTable[xIdx];
            if (xRangeRatio != 0.0d)
            {
                xRangeRatio = (xValue - xTable[xIdx]) / xRangeRatio;
            }
        }
        else
        {
            xRangeRatio = 0.0d;
            xIdx = 0;
        }

        // Each corner is weighted by the opposite fractions, and corners with zero weight are
        // skipped. Example: tables {0, 10} with map [0,0]=0, [0,1]=10, [1,0]=20, [1,1]=30 at (5,
        // 5) give each corner weight 0.25 and a result of 15.
        retval += (1.0d - yRangeRatio) * (1.0d - xRangeRatio) * (map[(xIdx), (yIdx)]);

        if (yRangeRatio != 0.0d)
        {
            retval += yRangeRatio * (1.0d - xRangeRatio) * (map[(xIdx), (yIdx + 1)]);
        }

        if (xRangeRatio != 0.0d)
        {
            retval += xRangeRatio * (1.0d - yRangeRatio) * (map[(xIdx + 1), (yIdx)]);
        }

        if (yRangeRatio != 0.0d)
        {
            if (xRangeRatio != 0.0d)
            {
                retval += yRangeRatio * xRangeRatio * (map[(xIdx + 1), (yIdx + 1)]);
            }
        }

        return retval;
    }
}
