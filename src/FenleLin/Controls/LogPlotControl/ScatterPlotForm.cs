using System;
using System.Drawing;
using System.Windows.Forms;
using FenleLin.ECUCom;
using TelveFen;

namespace FenleLin.Controls.LogPlotControl
{
    /// <summary>
    /// The log viewer's scatter plot window: one point per log sample, the X channel across, the Y
    /// channel up, coloured from blue (lowest) to red (highest) by the Z channel. The window's
    /// size and place are kept in the local settings.
    /// </summary>
    public class ScatterPlotForm : Form
    {
        public ScatterPlotControl scatterPlotControl1;
        private readonly XmlSettingsSaver localSettings;

        public ScatterPlotForm(ILogPlotDataHandler logDataHandler, ECURealtimeDataHandler rtDataHandler, XmlSettingsSaver localSettings)
        {
            this.localSettings = localSettings;
            scatterPlotControl1 = new ScatterPlotControl();
            scatterPlotControl1.LogDataHandler = logDataHandler;
            scatterPlotControl1.Dock = DockStyle.Fill;
            Text = "Scatter plot";
            StartPosition = FormStartPosition.Manual;
            Size = new Size(640, 480);
            if (localSettings != null)
            {
                Location = new Point(localSettings.GetSetting("ScatterPlot/Left", 100), localSettings.GetSetting("ScatterPlot/Top", 100));
                Size = new Size(localSettings.GetSetting("ScatterPlot/Width", 640), localSettings.GetSetting("ScatterPlot/Height", 480));
            }
            Controls.Add(scatterPlotControl1);
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // Bounds are saved only in the normal state, since a minimized or maximized window's
            // bounds are not the size to restore.
            if (localSettings != null && WindowState == FormWindowState.Normal)
            {
                localSettings.PutSetting("ScatterPlot/Left", Left);
                localSettings.PutSetting("ScatterPlot/Top", Top);
                localSettings.PutSetting("ScatterPlot/Width", Width);
                localSettings.PutSetting("ScatterPlot/Height", Height);
            }
            base.OnFormClosing(e);
        }
    }

    /// <summary>
    /// Draws the samples of LogDataHandler as points (XChannelIndex, YChannelIndex), each coloured
    /// by ZChannelIndex between the channel's minimum and maximum. An invalid X or Y channel draws
    /// nothing; an invalid Z channel draws every point in the fore colour.
    /// </summary>
    public class ScatterPlotControl : Control
    {
        private const int Margin_ = 40;

        public ILogPlotDataHandler LogDataHandler;
        public int XChannelIndex = -1;
        public int YChannelIndex = -1;
        public int ZChannelIndex = -1;

        public ScatterPlotControl()
        {
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.UserPaint, true);
            BackColor = Color.FromArgb(30, 30, 30);
            ForeColor = Color.White;
        }

        /// <summary>Blue at 0, through green, to red at 1.</summary>
        public static Color ColorForFraction(double fraction)
        {
            // Fractions are clamped to 0..1, so values outside the channel's range get the end
            // colours.
            fraction = Math.Max(0.0, Math.Min(1.0, fraction));
            if (fraction < 0.5)
            {
                // A fraction of 0.25 gives green 127 and blue 128.
                int g = (int)(fraction * 2 * 255);
                return Color.FromArgb(0, g, 255 - g);
            }
            // A fraction of 0.5 gives pure green (0, 255, 0), and 0.75 gives (127, 128, 0).
            int r = (int)((fraction - 0.5) * 2 * 255);
            return Color.FromArgb(r, 255 - r, 0);
        }

        private static double Fraction(double value, double min, double max)
        {
            // A channel whose minimum equals its maximum has no spread, so every point is placed
            // at the middle.
            return max > min ? (value - min) / (max - min) : 0.5;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (LogDataHandler == null || !LogDataHandler.IsChValid(XChannelIndex) || !LogDataHandler.IsChValid(YChannelIndex))
            {
                return;
            }
            // Margin_ 40 leaves 40 px at the left and bottom for labels and 20 px at the top and
            // right, so a 400×300 control plots into 340×240 from (40, 20).
            Rectangle area = new Rectangle(Margin_, Margin_ / 2, Width - Margin_ * 3 / 2, Height - Margin_ * 3 / 2);
            // A control under 60 px in either direction draws nothing but the background.
            if (area.Width <= 0 || area.Height <= 0)
            {
                return;
            }
            double xMin = LogDataHandler.GetMinValue(XChannelIndex), xMax = LogDataHandler.GetMaxValue(XChannelIndex);
            double yMin = LogDataHandler.GetMinValue(YChannelIndex), yMax = LogDataHandler.GetMaxValue(YChannelIndex);
            bool useZ = LogDataHandler.IsChValid(ZChannelIndex);
            double zMin = useZ ? LogDataHandler.GetMinValue(ZChannelIndex) : 0, zMax = useZ ? LogDataHandler.GetMaxValue(ZChannelIndex) : 0;

            using (Pen axisPen = new Pen(ForeColor))
            using (Brush textBrush = new SolidBrush(ForeColor))
            {
                e.Graphics.DrawRectangle(axisPen, area);
                e.Graphics.DrawString(LogDataHandler.GetChName(XChannelIndex), Font, textBrush, area.Left, area.Bottom + 4);
                e.Graphics.DrawString(xMax.ToString("0.##"), Font, textBrush, area.Right - 40, area.Bottom + 4);
                e.Graphics.DrawString(LogDataHandler.GetChName(YChannelIndex), Font, textBrush, 2, 2);
                e.Graphics.DrawString(yMax.ToString("0.##"), Font, textBrush, 2, area.Top + 12);
            }
            for (int i = 0; i < LogDataHandler.DataLength; i++)
            {
                double fx = Fraction(LogDataHandler.GetDataValue(XChannelIndex, i), xMin, xMax);
                double fy = Fraction(LogDataHandler.GetDataValue(YChannelIndex, i), yMin, yMax);
                Color color = useZ ? ColorForFraction(Fraction(LogDataHandler.GetDataValue(ZChannelIndex, i), zMin, zMax)) : ForeColor;
                int px = area.Left + (int)(fx * area.Width);
                // Screen Y grows downward, so the fraction is measured up from the bottom edge.
                int py = area.Bottom - (int)(fy * area.Height);
                using (Brush pointBrush = new SolidBrush(color))
                {
                    // Each sample is a 3×3 square centred on its point, and a sample at a
                    // channel's maximum sits on the right or top edge of the frame.
                    e.Graphics.FillRectangle(pointBrush, px - 1, py - 1, 3, 3);
                }
            }
        }
    }
}
