/*
 * Draws an editable X–Y chart of table settings. Each visible series pairs an X settings list with
 * a Y settings list and is plotted as connected points inside a plot rectangle, with grid lines,
 * value labels and axis titles taken from the Channels handler. Mouse down hit-tests the points,
 * mouse move writes the dragged point's new values straight back into both lists, and mouse up
 * ends the drag; each step repaints. A bound realtime handler adds a blue crosshair at live
 * values, and a bound log source adds a red one. Plot area coordinates are set only in OnResize,
 * so every value-to-pixel mapping depends on it having run.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using FenleLin.ECUCom;

public sealed class TableGraph : UserControl
{
		/// <summary>
		/// Source for the live crosshair; separate from Channels, which supplies only labels and
		/// formatting.
		/// </summary>
		private ECURealtimeDataHandler realtimeHandler;

		/// <summary>
		/// Set by update or connect events and cleared on disconnect; the live crosshair is drawn
		/// only while true.
		/// </summary>
		private bool realtimeActive;

		private ECUFreezeFrameDataHandler logSource;

		/// <summary>
		/// Must be set before the first paint, since OnPaint indexes it with XChannelIndex and
		/// YChannelIndex for every label and title.
		/// </summary>
		public ECURealtimeDataHandler Channels;

		/// <summary>
		/// Parallel to XValueSettings and SeriesNames: series i uses entry i of all three, and the
		/// X list needs at least ArraySizeX values of the Y setting.
		/// </summary>
		public List<ECUSetting> YValueSettings = new List<ECUSetting>();

		public List<ECUSetting> XValueSettings = new List<ECUSetting>();

		public List<string> SeriesNames = new List<string>();

		/// <summary>
		/// Indexed by series; the constructor adds 16 pens, two per color, the even index dashed
		/// and the odd one solid, so series 0 and 1 are both blue and differ only in dash.
		/// </summary>
		private List<Pen> linePens = new List<Pen>();

		private List<Pen> pointPens = new List<Pen>();

		public double XMax = 1000.0;

		public double YMax = 100.0;

		private StringFormat centerFormat = new StringFormat();

		private StringFormat rightFormat = new StringFormat();

		private StringFormat verticalFormat = new StringFormat();

		private Font labelFont = new Font(StringLookup.GetString(-766021353), 8f);

		private Font boldFont = new Font(StringLookup.GetString(-766021353), 8f, FontStyle.Bold);

		private Pen gridPen = new Pen(Color.Gray);

		public int XDivisions = 10;

		public int YDivisions = 10;

		private int tickLength = 5;

		/// <summary>
		/// Index of the point being dragged within dragSeries, or -1 when no drag is active.
		/// </summary>
		private int dragPoint = -1;

		/// <summary>
		/// Side in pixels of the square hit box around a point, used both for hit testing and for
		/// clamping during a drag.
		/// </summary>
		private int hitSize = 10;

		private int pointSize = 8;

		private Rectangle plotArea = default(Rectangle);

		/// <summary>
		/// Offset from the mouse to the hit box's top-left corner at mouse down, so dragging moves
		/// the point by the mouse delta instead of snapping its corner to the cursor.
		/// </summary>
		private Point dragOffset = default(Point);

		private int dragSeries;

		/// <summary>
		/// Drawing and hit testing use the smaller of this and YValueSettings.Count.
		/// </summary>
		private int visibleSeries = 100;

		private IContainer components;

		public int YChannelIndex;

		public int XChannelIndex;

		public double XMin;

		public double YMin;

		public TableGraph()
		{
			InitializeComponent();
			// Double buffering with all painting in OnPaint keeps repaints during a drag from
			// flickering, and ResizeRedraw repaints the whole control when its size changes.
			SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.SupportsTransparentBackColor | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, value: true);
			centerFormat.LineAlignment = StringAlignment.Center;
			centerFormat.Alignment = StringAlignment.Center;
			rightFormat.LineAlignment = StringAlignment.Center;
			rightFormat.Alignment = StringAlignment.Far;
			verticalFormat.LineAlignment = StringAlignment.Center;
			verticalFormat.Alignment = StringAlignment.Center;
			// Vertical text direction lets the Y axis title run along the left margin.
			verticalFormat.FormatFlags = StringFormatFlags.DirectionVertical;
			gridPen.DashStyle = DashStyle.Dash;
			List<Color> colors = new List<Color>();
			colors.Add(Color.Blue);
			colors.Add(Color.Green);
			colors.Add(Color.Red);
			colors.Add(Color.MediumTurquoise);
			colors.Add(Color.Orange);
			colors.Add(Color.DarkSalmon);
			colors.Add(Color.Purple);
			colors.Add(Color.GreenYellow);
			// Both lists get two pens per color in the same order, so series index s uses color s
			// / 2 in each.
			for (int i = 0; i < 8; i++)
			{
				Pen firstPen = new Pen(colors[i]);
				Pen secondPen = new Pen(colors[i]);
				firstPen.Width = 2f;
				secondPen.Width = 2f;
				firstPen.DashStyle = DashStyle.Dash;
				linePens.Add(firstPen);
				linePens.Add(secondPen);
				firstPen = new Pen(colors[i]);
				secondPen = new Pen(colors[i]);
				firstPen.Width = 2f;
				secondPen.Width = 2f;
				pointPens.Add(firstPen);
				pointPens.Add(secondPen);
			}
		}

		public ECURealtimeDataHandler GetRealtimeHandler()
		{
			return realtimeHandler;
		}

		public void BindRealtimeHandler(ECURealtimeDataHandler handler)
		{
			realtimeHandler = handler;
			// GetRealtimeHandler reads the field just assigned, so the assignment must come first;
			// connecting reuses the update handler, so a connect alone marks live data active.
			EventHandler updated = OnRealtimeUpdated;
			EventHandler disconnected = delegate
			{
				realtimeActive = false;
				Invalidate();
			};
			GetRealtimeHandler().UpdateEvent += updated;
			GetRealtimeHandler().ConnectedEvent += updated;
			GetRealtimeHandler().DisconnectedEvent += disconnected;
		}

		public ECUFreezeFrameDataHandler GetLogSource()
		{
			return logSource;
		}

		public void BindLogSource(ECUFreezeFrameDataHandler source)
		{
			logSource = source;
			// Log updates only repaint; whether a cursor shows is decided in OnPaint from
			// FreezeFrameValid.
			EventHandler eventHandler = OnLogValueChanged;
			GetLogSource().UpdateEvent += eventHandler;
		}

		public int GetVisibleSeries()
		{
			return visibleSeries;
		}

		public void SetVisibleSeries(int count)
		{
			visibleSeries = count;
			Invalidate();
		}

		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);
			// Reserves 65 px left for Y labels and title, 20 px on top, 15 px right and 50 px
			// below; a 400 by 300 client gives a 320 by 230 plot from (65,20) to (385,250).
			plotArea = ClientRectangle;
			plotArea.Width -= 80;
			plotArea.Height -= 70;
			plotArea.Location = new Point(65, 20);
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			// Hit boxes are rebuilt from current values with the same mapping OnPaint uses, so
			// clicks match what was drawn.
			for (int i = 0; i < Math.Min(YValueSettings.Count, GetVisibleSeries()); i++)
			{
				for (int j = 0; j < YValueSettings[i].ArraySizeX; j++)
				{
					Point point = ValueToPoint(XValueSettings[i].GetList()[j], YValueSettings[i].GetList()[j]);
					Rectangle bounds = CenteredRectangle(point, hitSize, hitSize);
					if (bounds.Contains(e.Location))
					{
						dragPoint = j;
						dragSeries = i;
						dragOffset = new Point(bounds.Location.X - e.Location.X, bounds.Location.Y - e.Location.Y);
						Invalidate();
						// The break leaves only the inner loop, so later series are still tested
						// and, where hit boxes overlap, the last series found holds the drag.
						break;
					}
				}
			}
			base.OnMouseDown(e);
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			if (dragPoint != -1)
			{
				dragPoint = -1;
				Invalidate();
			}
			base.OnMouseUp(e);
		}

		/// <summary>
		/// Moves location so the centre of bounds placed there stays inside area; for area.Left 65,
		/// width 10 and location.X 50 the centre 55 lies left of 65, so location.X becomes 60 and
		/// the centre sits on the edge.
		/// </summary>
		private void ClampToArea(Rectangle area, Rectangle bounds, ref Point location)
		{
			if (area.Left > location.X + bounds.Width / 2)
			{
				location.X = area.Left - bounds.Width / 2;
			}
			if (area.Top > location.Y + bounds.Height / 2)
			{
				location.Y = area.Top - bounds.Height / 2;
			}
			if (location.X + bounds.Width / 2 > area.Right)
			{
				location.X = area.Right - bounds.Width / 2;
			}
			if (location.Y + bounds.Height / 2 > area.Bottom)
			{
				location.Y = area.Bottom - bounds.Height / 2;
			}
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			if (dragPoint != -1)
			{
				Point location = new Point(e.Location.X + dragOffset.X, e.Location.Y + dragOffset.Y);
				Rectangle bounds = new Rectangle(location, new Size(hitSize, hitSize));
				// Clamping keeps the dragged values within XMin..XMax and YMin..YMax, since
				// PointToX and PointToY map the plot edges to those limits.
				ClampToArea(plotArea, bounds, ref location);
				bounds.Location = location;
				Point center = GetCenter(bounds);
				// Writes into the lists returned by GetList, so the edit lands in the settings
				// themselves; X and Y are set together from one centre.
				XValueSettings[dragSeries].GetList()[dragPoint] = PointToX(center);
				YValueSettings[dragSeries].GetList()[dragPoint] = PointToY(center);
				Invalidate();
			}
			base.OnMouseMove(e);
		}

		/// <summary>
		/// X maps XMin..XMax onto Left..Right; Y maps YMin to Bottom and YMax to Top, because
		/// screen Y grows downward.
		/// </summary>
		private Point ValueToPoint(double xValue, double yValue)
		{
			int x = (int)GraphicsHelpers.MapRange(xValue, XMin, plotArea.Left, XMax, plotArea.Right);
			int y = (int)GraphicsHelpers.MapRange(yValue, YMin, plotArea.Bottom, YMax, plotArea.Top);
			return new Point(x, y);
		}

		/// <summary>
		/// Reverses the Y mapping of ValueToPoint, turning a pixel row back into a Y value.
		/// </summary>
		private double PointToY(Point point)
		{
			return GraphicsHelpers.MapRange(point.Y, plotArea.Bottom, YMin, plotArea.Top, YMax);
		}

		private double PointToX(Point point)
		{
			return GraphicsHelpers.MapRange(point.X, plotArea.Left, XMin, plotArea.Right, XMax);
		}

		private Rectangle CenteredRectangle(Point center, int width, int height)
		{
			return new Rectangle(center.X - width / 2, center.Y - height / 2, width, height);
		}

		private Point GetCenter(Rectangle bounds)
		{
			return new Point(bounds.Left + bounds.Width / 2, bounds.Top + bounds.Height / 2);
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			e.Graphics.FillRectangle(Brushes.White, e.ClipRectangle);
			e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
			e.Graphics.DrawRectangle(Pens.Black, plotArea);
			for (int i = 0; i < XDivisions + 1; i++)
			{
				// With width 320 and 10 divisions, i = 3 gives x = 65 + 96 = 161. The border
				// rectangle supplies the edge lines, so only inner lines and ticks are drawn.
				int x = plotArea.Left + plotArea.Width * i / XDivisions;
				if (i != 0 && i != XDivisions)
				{
					e.Graphics.DrawLine(gridPen, x, plotArea.Top, x, plotArea.Bottom);
					e.Graphics.DrawLine(Pens.Black, x, plotArea.Top, x, plotArea.Top + tickLength);
					e.Graphics.DrawLine(Pens.Black, x, plotArea.Bottom, x, plotArea.Bottom - tickLength);
				}
				// Labels run from XMin at the left to XMax at the right; with 0..1000 and 10
				// divisions, i = 3 is labelled 300.
				double xValue = XMin + (XMax - XMin) * (double)i / (double)XDivisions;
				string xLabel = Channels[XChannelIndex].FormatAsStringNoUnit(xValue);
				// The zero-size rectangle acts as an anchor point that the format centres the
				// label on, 12 px below the plot.
				Rectangle xLabelBounds = new Rectangle(x, plotArea.Bottom + 12, 0, 0);
				e.Graphics.DrawString(xLabel, labelFont, Brushes.Black, (RectangleF)xLabelBounds, centerFormat);
			}
			for (int j = 0; j < YDivisions + 1; j++)
			{
				int y = plotArea.Top + plotArea.Height * j / YDivisions;
				if (j != 0 && j != YDivisions)
				{
					e.Graphics.DrawLine(gridPen, plotArea.Left, y, plotArea.Right, y);
					e.Graphics.DrawLine(Pens.Black, plotArea.Left, y, plotArea.Left + tickLength, y);
					e.Graphics.DrawLine(Pens.Black, plotArea.Right, y, plotArea.Right - tickLength, y);
				}
				// Rows count down from the top, so j is inverted: j = 0 gets YMax and j =
				// YDivisions gets YMin; with 0..100 and 10 divisions, j = 2 gives 80.
				double yValue = YMin + (YMax - YMin) * (YDivisions - j) / YDivisions;
				string yLabel = Channels[YChannelIndex].FormatAsStringNoUnit(yValue);
				Rectangle yLabelBounds = new Rectangle(plotArea.Left - 4, y, 0, 0);
				e.Graphics.DrawString(yLabel, labelFont, Brushes.Black, (RectangleF)yLabelBounds, rightFormat);
			}
			// Joins the channel's full label and unit label with two looked-up strings.
			string xTitle = Channels[XChannelIndex].GetFullLabel() + StringLookup.GetString(-765987775) + Channels[XChannelIndex].GetUnitLabel() + StringLookup.GetString(-766025061);
			Rectangle xTitleBounds = new Rectangle(plotArea.Left + (plotArea.Right - plotArea.Left) / 2, plotArea.Bottom + 32, 0, 0);
			e.Graphics.DrawString(xTitle, boldFont, Brushes.Black, (RectangleF)xTitleBounds, centerFormat);
			string yTitle = Channels[YChannelIndex].GetFullLabel() + StringLookup.GetString(-765987775) + Channels[YChannelIndex].GetUnitLabel() + StringLookup.GetString(-766025061);
			Rectangle yTitleBounds = new Rectangle(plotArea.Left - 50, plotArea.Top + (plotArea.Bottom - plotArea.Top) / 2, 0, 0);
			e.Graphics.DrawString(yTitle, boldFont, Brushes.Black, (RectangleF)yTitleBounds, verticalFormat);
			// Holds the previous point of the current series for the connecting line; after a
			// series it holds that series' last point, where its name is drawn 13 px above.
			Point previous = default(Point);
			for (int series = 0; series < Math.Min(YValueSettings.Count, GetVisibleSeries()); series++)
			{
				for (int k = 0; k < YValueSettings[series].ArraySizeX; k++)
				{
					Point point = ValueToPoint(XValueSettings[series].GetList()[k], YValueSettings[series].GetList()[k]);
					Rectangle pointBounds = CenteredRectangle(point, pointSize, pointSize);
					if (k != 0)
					{
						e.Graphics.DrawLine(linePens[series], previous, point);
					}
					// The dragged point is filled orange under its outline to mark which one
					// moves.
					if (dragPoint == k && dragSeries == series)
					{
						e.Graphics.FillEllipse(Brushes.Orange, pointBounds);
					}
					e.Graphics.DrawEllipse(pointPens[series], pointBounds);
					previous = point;
				}
				string seriesName = SeriesNames[series];
				Rectangle nameBounds = new Rectangle(previous.X, previous.Y - 13, 0, 0);
				e.Graphics.DrawString(seriesName, labelFont, Brushes.Black, (RectangleF)nameBounds, centerFormat);
			}
			int radius = 4;
			// The crosshair lines stop radius pixels short of the cursor on each side, leaving its
			// circle clear; the half-transparent pens are created and disposed on each paint.
			if (GetRealtimeHandler() != null && realtimeActive)
			{
				double liveX = realtimeHandler[XChannelIndex].GetDisplayValue();
				double liveY = realtimeHandler[YChannelIndex].GetDisplayValue();
				Point livePoint = ValueToPoint(liveX, liveY);
				int cursorX = livePoint.X;
				int cursorY = livePoint.Y;
				Rectangle cursorBounds = new Rectangle(cursorX - radius, cursorY - radius, radius * 2, radius * 2);
				Pen linePen = new Pen(Color.FromArgb(127, 0, 0, 255), 2f);
				Pen circlePen = new Pen(Color.FromArgb(127, 0, 0, 255), 2f);
				e.Graphics.DrawLine(linePen, plotArea.Right, cursorY, cursorX - radius, cursorY);
				e.Graphics.DrawLine(linePen, cursorX + radius, cursorY, plotArea.Left, cursorY);
				e.Graphics.DrawLine(linePen, cursorX, plotArea.Top, cursorX, cursorY - radius);
				e.Graphics.DrawLine(linePen, cursorX, cursorY + radius, cursorX, plotArea.Bottom);
				e.Graphics.DrawEllipse(circlePen, cursorBounds);
				linePen.Dispose();
				circlePen.Dispose();
			}
			// Same crosshair in half-transparent red at the log source's values, drawn only while
			// its frame is marked valid.
			if (logSource != null && logSource.FreezeFrameValid)
			{
				double logX = logSource.GetValue(XChannelIndex);
				double logY = logSource.GetValue(YChannelIndex);
				Point logPoint = ValueToPoint(logX, logY);
				int cursorX = logPoint.X;
				int cursorY = logPoint.Y;
				Rectangle cursorBounds = new Rectangle(cursorX - radius, cursorY - radius, radius * 2, radius * 2);
				Pen linePen = new Pen(Color.FromArgb(127, 255, 0, 0), 2f);
				Pen circlePen = new Pen(Color.FromArgb(127, 255, 0, 0), 2f);
				e.Graphics.DrawLine(linePen, plotArea.Right, cursorY, cursorX - radius, cursorY);
				e.Graphics.DrawLine(linePen, cursorX + radius, cursorY, plotArea.Left, cursorY);
				e.Graphics.DrawLine(linePen, cursorX, plotArea.Top, cursorX, cursorY - radius);
				e.Graphics.DrawLine(linePen, cursorX, cursorY + radius, cursorX, plotArea.Bottom);
				e.Graphics.DrawEllipse(circlePen, cursorBounds);
				linePen.Dispose();
				circlePen.Dispose();
			}
			base.OnPaint(e);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			AutoScaleMode = AutoScaleMode.Font;
			Name = StringLookup.GetString(-766000826);
		}

		/// <summary>
		/// Any update or connect marks live data active and repaints so the crosshair follows the
		/// values.
		/// </summary>
		private void OnRealtimeUpdated(object sender, EventArgs e)
		{
			realtimeActive = true;
			Invalidate();
		}

		private void OnLogValueChanged(object sender, EventArgs e)
		{
			Invalidate();
		}
	}

	/// <summary>
	/// Tree node that carries an integer index, read and written through GetIndex and SetIndex.
	/// </summary>
	internal sealed class IndexedTreeNode : TreeNode
	{
		private int index;

		public int GetIndex()
		{
			return index;
		}

		public void SetIndex(int value)
		{
			index = value;
		}
	}
