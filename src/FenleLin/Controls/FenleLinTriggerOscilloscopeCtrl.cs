using System;
using System.Drawing;
using System.Windows.Forms;
using FenleLin.ECUCom;
using FenleLin.Helpers;

namespace FenleLin.Controls
{
    /// <summary>
    /// Draws one capture of the trigger oscilloscope: the trigger and home input levels over
    /// crank degrees. A capture (TriggerOscResultPage) holds resultCount points; each point starts
    /// with a 32-bit word whose bit 0 is the trigger input and bit 1 the home input (points are 16
    /// bytes on GEN2 ECUs, 4 bytes on others), and the points are degPerPoint hundredths of a
    /// degree apart.
    /// </summary>
    public class FenleLinTriggerOscilloscopeCtrl : UserControl
    {
        public class TriggerOscResultPage
        {
            /// <summary>
            /// Empty has no data and PointCount 0, so the control draws only the frame and a 0°
            /// span.
            /// </summary>
            public static readonly TriggerOscResultPage Empty = new TriggerOscResultPage();

            public readonly byte[] Data = new byte[0];
            public readonly int RPM;
            public readonly bool WasTDC;
            public readonly int DegPerPoint = 200;
            public readonly int PointCount;
            public readonly int PointSize = 4;

            private TriggerOscResultPage()
            {
            }

            public TriggerOscResultPage(byte[] data, int rpm, bool wasTDC, int degPerPoint, int pointCount, bool isMINI,
                ECUSettingsHandler settingsHandler, ECURealtimeDataHandler realtimeDataHandler, DINFunctions dinFunctions)
            {
                // The buffer is copied, since the worker reuses its receive buffer for the next
                // capture.
                Data = (byte[])data.Clone();
                RPM = rpm;
                WasTDC = wasTDC;
                DegPerPoint = degPerPoint;
                PointCount = pointCount;
                // GEN2 points are 16 bytes, and GetLevel reads only the first 32-bit word of each.
                PointSize = settingsHandler.isGEN2 ? 16 : 4;
            }

            public bool GetLevel(int point, int bit)
            {
                // Point 5 starts at byte 80 on a GEN2 ECU and at byte 20 on others.
                uint word = BitConverter.ToUInt32(Data, point * PointSize);
                return ((word >> bit) & 1) != 0;
            }
        }

        private TriggerOscResultPage page = TriggerOscResultPage.Empty;

        public FenleLinTriggerOscilloscopeCtrl()
        {
            SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
            BackColor = Color.FromArgb(25, 25, 25);
        }

        public void SetDataPage(TriggerOscResultPage newPage)
        {
            page = newPage ?? TriggerOscResultPage.Empty;
            Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Graphics g = e.Graphics;
            Rectangle plot = new Rectangle(60, 10, Math.Max(1, Width - 70), Math.Max(1, Height - 40));
            g.FillRectangle(Brushes.Black, plot);
            g.DrawRectangle(Pens.White, plot);

            // DegPerPoint is in hundredths of a degree: 360 points of 200 span 720°.
            double spanDegrees = page.PointCount * page.DegPerPoint / 100.0;
            g.DrawString("0°", Font, Brushes.White, plot.Left, plot.Bottom + 4);
            g.DrawString(spanDegrees.ToString("0.#") + "°", Font, Brushes.White, plot.Right - 40, plot.Bottom + 4);
            if (page.PointCount > 0)
                g.DrawString(page.RPM + " rpm" + (page.WasTDC ? ", from cylinder TDC" : ""), Font, Brushes.White, plot.Left + plot.Width / 2 - 60, plot.Bottom + 4);

            string[] names = { "Trigger", "Home" };
            Pen[] pens = { Pens.Lime, Pens.Orange };
            int laneHeight = plot.Height / names.Length;
            for (int channel = 0; channel < names.Length; channel++)
            {
                int laneTop = plot.Top + channel * laneHeight;
                // High sits a fifth of the way down the lane and low four fifths, so in a 100 px
                // lane they are 20 and 80 px below its top.
                int high = laneTop + laneHeight / 5;
                int low = laneTop + laneHeight * 4 / 5;
                g.DrawString(names[channel], Font, Brushes.White, 4, laneTop + laneHeight / 2 - 6);
                // Fewer than two points draws no trace, which also keeps PointCount - 1 from being
                // zero below.
                if (page.PointCount < 2)
                    continue;

                int lastX = plot.Left;
                int lastY = page.GetLevel(0, channel) ? high : low;
                for (int i = 1; i < page.PointCount; i++)
                {
                    // The long product keeps i × width from overflowing. The first point lands on
                    // plot.Left and the last on plot.Right, e.g. 5 points over 400 px fall at 0,
                    // 100, 200, 300 and 400.
                    int x = plot.Left + (int)((long)i * plot.Width / (page.PointCount - 1));
                    int y = page.GetLevel(i, channel) ? high : low;
                    // Each level is held flat up to the next point, and a vertical edge is drawn
                    // where it changes, giving a square wave.
                    g.DrawLine(pens[channel], lastX, lastY, x, lastY);
                    if (y != lastY)
                        g.DrawLine(pens[channel], x, lastY, x, y);
                    lastX = x;
                    lastY = y;
                }
            }
        }
    }
}
