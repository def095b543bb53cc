// Stands in for System.Windows.Forms.DataVisualization.Charting (the framework's Chart control), whose
// Mono build throws NotImplementedException from Chart.BeginInit. It is a renderer, so this stand-in
// holds what the program sets on it (chart areas and their axis limits and titles, legends, series
// and their points) for the code to read back, and draws each series as plain lines in its first
// chart area's axis limits; titles, legends, labels and grid are not drawn. Only the members the
// program calls (the e-throttle wizards, the sensor calibration form).
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Linq;

namespace System.Windows.Forms.DataVisualization.Charting
{
    public enum ChartColorPalette
    {
        None,
        Fire,
    }

    public enum LegendStyle
    {
        Column,
    }

    public enum SeriesChartType
    {
        Line,
    }

    public class LabelStyle
    {
        public double Interval { get; set; }
    }

    public class Axis
    {
        public double Minimum { get; set; } = double.NaN;
        public double Maximum { get; set; } = double.NaN;
        public double Interval { get; set; }
        public string Title { get; set; } = "";
        public Font TitleFont { get; set; }
        public LabelStyle LabelStyle { get; } = new LabelStyle();
    }

    public class ChartArea
    {
        public string Name { get; set; } = "";
        public Axis AxisX { get; } = new Axis();
        public Axis AxisY { get; } = new Axis();
    }

    public class Legend
    {
        public string Name { get; set; } = "";
        public Color BackColor { get; set; }
        public Color BorderColor { get; set; }
        public string DockedToChartArea { get; set; } = "";
        public Font Font { get; set; }
        public bool IsTextAutoFit { get; set; } = true;
        public LegendStyle LegendStyle { get; set; }
    }

    public class DataPoint
    {
        public DataPoint(double xValue, double yValue)
        {
            XValue = xValue;
            YValues = new[] { yValue };
        }

        public double XValue { get; set; }
        public double[] YValues { get; set; }
    }

    public class DataPointCollection : Collection<DataPoint>
    {
        internal Control Owner;

        public int AddXY(double xValue, double yValue)
        {
            Add(new DataPoint(xValue, yValue));
            return Count - 1;
        }

        protected override void InsertItem(int index, DataPoint item)
        {
            base.InsertItem(index, item);
            Owner?.Invalidate();
        }

        protected override void ClearItems()
        {
            base.ClearItems();
            Owner?.Invalidate();
        }
    }

    public class Series
    {
        public string Name { get; set; } = "";
        public string ChartArea { get; set; } = "";
        public SeriesChartType ChartType { get; set; }
        public int BorderWidth { get; set; } = 1;
        public Color Color { get; set; } = Color.Empty;
        public string Legend { get; set; } = "";
        public string LegendText { get; set; } = "";
        public string LegendToolTip { get; set; } = "";
        public bool IsVisibleInLegend { get; set; } = true;
        public DataPointCollection Points { get; } = new DataPointCollection();
    }

    public class SeriesCollection : Collection<Series>
    {
        internal Control Owner;

        protected override void InsertItem(int index, Series item)
        {
            item.Points.Owner = Owner;
            base.InsertItem(index, item);
        }
    }

    public class Chart : Control, ISupportInitialize
    {
        /// <summary>
        /// Series with no colour set take these five in turn by their index, whatever Palette
        /// holds; the real Chart picks them from the palette named in Palette.
        /// </summary>
        private static readonly Color[] FirePalette = { Color.Gold, Color.Red, Color.DarkOrange, Color.Firebrick, Color.Orange };

        public Chart()
        {
            Series = new SeriesCollection { Owner = this };
            BackColor = Color.White;
            SetStyle(ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw, true);
        }

        public Collection<ChartArea> ChartAreas { get; } = new Collection<ChartArea>();
        public Collection<Legend> Legends { get; } = new Collection<Legend>();
        public SeriesCollection Series { get; }
        public ChartColorPalette Palette { get; set; }

        /// <summary>
        /// This is empty, so it never throws the NotImplementedException that the Mono build does.
        /// The real Chart marks itself as initialising until EndInit is called.
        /// </summary>
        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Rectangle plot = new Rectangle(4, 4, Width - 9, Height - 9);
            if (plot.Width <= 0 || plot.Height <= 0)
                return;
            e.Graphics.DrawRectangle(Pens.Gray, plot);
            Axis x = ChartAreas.Count > 0 ? ChartAreas[0].AxisX : new Axis();
            Axis y = ChartAreas.Count > 0 ? ChartAreas[0].AxisY : new Axis();
            Func<DataPoint, bool> finite = p => !double.IsNaN(p.XValue + p.YValues[0]) && !double.IsInfinity(p.XValue + p.YValues[0]);
            DataPoint[] all = Series.SelectMany(s => s.Points).Where(finite).ToArray();
            if (all.Length == 0)
                return;
            double x0 = double.IsNaN(x.Minimum) ? all.Min(p => p.XValue) : x.Minimum;
            double x1 = double.IsNaN(x.Maximum) ? all.Max(p => p.XValue) : x.Maximum;
            double y0 = double.IsNaN(y.Minimum) ? all.Min(p => p.YValues[0]) : y.Minimum;
            double y1 = double.IsNaN(y.Maximum) ? all.Max(p => p.YValues[0]) : y.Maximum;
            if (x1 <= x0) x1 = x0 + 1;
            if (y1 <= y0) y1 = y0 + 1;
            for (int i = 0; i < Series.Count; i++)
            {
                PointF[] line = Series[i].Points.Where(finite).Select(p => new PointF(
                    plot.Left + (float)((p.XValue - x0) / (x1 - x0) * plot.Width),
                    plot.Bottom - (float)((p.YValues[0] - y0) / (y1 - y0) * plot.Height))).ToArray();
                if (line.Length < 2)
                    continue;
                Color color = Series[i].Color.IsEmpty ? FirePalette[i % FirePalette.Length] : Series[i].Color;
                using (Pen pen = new Pen(color, Series[i].BorderWidth))
                    e.Graphics.DrawLines(pen, line);
            }
        }
    }
}
