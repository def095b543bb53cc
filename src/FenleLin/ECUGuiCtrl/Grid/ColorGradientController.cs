/*
 * Maps a number to a color by linear interpolation across an ordered list of colors spread evenly
 * from MinValue to MaxValue.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

namespace FenleLin.ECUGuiCtrl.Grid
{
    public class ColorGradientController
    {
        private List<System.Drawing.Color> _colorList = new List<System.Drawing.Color>();
        private double minValue = 0;
        private double maxValue = 100;

        public ColorGradientController()
        {
        }

        public List<System.Drawing.Color> ColorList
        {
            get { return _colorList; }
            set { _colorList = value; }
        }

        public double MinValue
        {
            get
            {
                return minValue;
            }
            set
            {
                minValue = value;
            }
        }

        public double MaxValue
        {
            get
            {
                return maxValue;
            }
            set
            {
                maxValue = value;
            }
        }

        public Color getColor(double val)
        {
            if (ColorList.Count == 0)                               // no colors defined
                return Color.Black;
            else if (ColorList.Count == 1)                          // only 1 color defined
                return ColorList[0];

            // When MinValue equals MaxValue and there are 3 or more colors, the second color is
            // returned. With exactly 2 colors the checks below still avoid a division by zero: a
            // value at or above max gets the last color, and any other value is below min and gets
            // the first.
            if (MinValue == MaxValue)                              // min==max ------> specialcolor
            {
                if (ColorList.Count >= 3)
                    return ColorList[1];
            }
            if (val >= MaxValue)                                        // value is higher than max-> max-color
                return ColorList[ColorList.Count - 1];
            if (MinValue >= val)                                         // value is lower than min  -> min-color
                return ColorList[0];

            // Example with 3 colors, min 0, max 100 and val 75: coef is 0.75, scaled by 2 it is
            // 1.5, so lowerIndex is 1 and coef2 is 0.5. The result blends colors 1 and 2 halfway.
            double coef = (val - minValue) / (maxValue - minValue);     // calculate relative position of the value between min and max   
            // Because val is strictly between min and max here, coef is below 1, so lowerIndex + 1
            // stays inside the list.
            int lowerIndex = (int)Math.Floor(coef * (ColorList.Count - 1));
            double coef2 = coef * (ColorList.Count - 1) - (lowerIndex);
            int R = (int)Math.Abs(((ColorList[(lowerIndex + 1)].R - ColorList[lowerIndex].R) * coef2) + ColorList[lowerIndex].R);
            int G = (int)Math.Abs(((ColorList[(lowerIndex + 1)].G - ColorList[lowerIndex].G) * coef2) + ColorList[lowerIndex].G);
            int B = (int)Math.Abs(((ColorList[(lowerIndex + 1)].B - ColorList[lowerIndex].B) * coef2) + ColorList[lowerIndex].B);
            // Alpha is not blended, so an interpolated color is always opaque, while the end
            // colors returned above keep their own alpha.
            Color info = Color.FromArgb(R, G, B);
            return info;
        }
    }
}
