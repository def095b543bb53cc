/*
 * Plots one or more curves of paired speed and load values on a speed (X) by load (Y) grid and
 * lets the user drag their points with the mouse, writing the new values straight back into the
 * ECUSetting lists. Curve j takes its X values from SpeedSettings[j] and its Y values from
 * LoadSettings[j], with the point count taken from LoadSettings[j].ArraySizeX, so both lists must
 * stay aligned and equally long. OnResize fixes the plot area that every value-to-pixel conversion
 * uses, and the mouse handlers share the selection state that OnPaint highlights. Axis labels and
 * titles come from rtDataHandler, while a blue crosshair follows RealtimeDataHandler and a red one
 * the freeze frame snapshot.
 */
using FenleLin.ECUCom;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using FenleLin.Misc;

namespace FenleLin.Controls
{
	public class FenleLinShiftControl : UserControl
	{
		/// <summary>
		/// Backing field for RealtimeDataHandler; OnPaint reads the live speed and load values from
		/// it directly.
		/// </summary>
		private ECURealtimeDataHandler _RealtimeDataHandler;

		/// <summary>
		/// Used only for axis label formatting and axis titles in OnPaint, which indexes it without
		/// a null check, so it must be set before the control first paints.
		/// </summary>
		public ECURealtimeDataHandler rtDataHandler;

		/// <summary>
		/// Channel index used in rtDataHandler, RealtimeDataHandler and the freeze frame alike to
		/// select the load value drawn on the Y axis; speedDataIndex does the same for X.
		/// </summary>
		public int loadDataIndex;

		public int speedDataIndex;

		/// <summary>
		/// Set true by any update or connect event of RealtimeDataHandler and false by its
		/// disconnect event; it gates the blue crosshair.
		/// </summary>
		private bool drawCurrentValueLines = false;

		private ECUFreezeFrameDataHandler freezeFrameHandler = null;

		/// <summary>
		/// Offset from the mouse to the top-left of the grabbed point's hit square, saved on mouse
		/// down so a drag keeps the point where it was grabbed instead of snapping its corner to
		/// the cursor.
		/// </summary>
		private Point selectOffset;

		public System.Collections.Generic.List<ECUSetting> LoadSettings = new System.Collections.Generic.List<ECUSetting>();

		public System.Collections.Generic.List<ECUSetting> SpeedSettings = new System.Collections.Generic.List<ECUSetting>();

		/// <summary>
		/// One label per curve, drawn above the curve's last point; OnPaint indexes it by curve, so
		/// it needs an entry for each LoadSettings entry.
		/// </summary>
		public System.Collections.Generic.List<string> GraphNames = new System.Collections.Generic.List<string>();

		/// <summary>
		/// Two pens per palette color, dashed then solid, indexed by curve number: curve 0 is
		/// dashed blue, curve 1 solid blue, curve 2 dashed green, and so on, giving pens for up to
		/// 16 curves.
		/// </summary>
		private System.Collections.Generic.List<Pen> GraphPensLine = new System.Collections.Generic.List<Pen>();

		private System.Collections.Generic.List<Pen> GraphPensMarker = new System.Collections.Generic.List<Pen>();

		/// <summary>
		/// Value ranges mapped onto the plot edges, with the low ends at the left and bottom.
		/// </summary>
		public double speedRangeLow = 0.0;

		public double speedRangeHigh = 1000.0;

		public double loadRangeLow = 0.0;

		public double loadRangeHigh = 100.0;

		/// <summary>
		/// Plot area in client pixels, set only in OnResize; value-to-pixel mapping, the drag clamp
		/// and all drawing read it.
		/// </summary>
		private Rectangle graphRect = default(Rectangle);

		private StringFormat textFormatCC = new StringFormat();

		private StringFormat textFormatLC = new StringFormat();

		private StringFormat textFormatVert = new StringFormat();

		private Font plotValueFont = new Font("Inconsolata-ExtraBold", 8f);

		private Font plotValueFontBold = new Font("Inconsolata-ExtraBold", 8f, FontStyle.Bold);

		private Pen dashLinePen = new Pen(Color.Gray);

		/// <summary>
		/// Number of grid intervals per axis; labels are drawn at xDivs + 1 positions, both edges
		/// included.
		/// </summary>
		public int xDivs = 10;

		public int yDivs = 10;

		/// <summary>
		/// Length in pixels of the tick marks drawn inward from the plot border at each inner grid
		/// line.
		/// </summary>
		private int fnuttLength = 5;

		private int selectedListIndex = 0;

		/// <summary>
		/// -1 while nothing is being dragged; otherwise the point index within curve
		/// selectedListIndex.
		/// </summary>
		private int selectedIndex = -1;

		/// <summary>
		/// The hit square is 2 pixels larger than the drawn marker circle (DrawPtSize), so a point
		/// can be grabbed slightly outside its outline.
		/// </summary>
		private int SelectPtSize = 10;

		private int DrawPtSize = 8;

		private System.ComponentModel.IContainer components = null;

		public FenleLinShiftControl()
		{
			this.InitializeComponent();
			base.SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.SupportsTransparentBackColor | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
			this.textFormatCC.LineAlignment = StringAlignment.Center;
			this.textFormatCC.Alignment = StringAlignment.Center;
			this.textFormatLC.LineAlignment = StringAlignment.Center;
			this.textFormatLC.Alignment = StringAlignment.Far;
			this.textFormatVert.LineAlignment = StringAlignment.Center;
			this.textFormatVert.Alignment = StringAlignment.Center;
			this.textFormatVert.FormatFlags = StringFormatFlags.DirectionVertical;
			this.dashLinePen.DashStyle = DashStyle.Dash;
			System.Collections.Generic.List<Color> colors = new System.Collections.Generic.List<Color>();
			colors.Add(Color.Blue);
			colors.Add(Color.Green);
			colors.Add(Color.Red);
			colors.Add(Color.MediumTurquoise);
			colors.Add(Color.Orange);
			colors.Add(Color.DarkSalmon);
			colors.Add(Color.Purple);
			colors.Add(Color.GreenYellow);

			// Builds 16 pens of each kind from 8 colors; only the first line pen of each pair is
			// dashed, so neighbouring curves share a color but differ in line style.
			for (int i = 0; i < 8; i++)
			{
				Pen evenPen = new Pen(colors[i]);
				Pen oddPen = new Pen(colors[i]);
				evenPen.Width = 2f;
				oddPen.Width = 2f;

				evenPen.DashStyle = DashStyle.Dash;

				GraphPensLine.Add(evenPen);
				GraphPensLine.Add(oddPen);

				evenPen = new Pen(colors[i]);
				oddPen = new Pen(colors[i]);
				evenPen.Width = 2f;
				oddPen.Width = 2f;

				GraphPensMarker.Add(evenPen);
				GraphPensMarker.Add(oddPen);
			}
		}

		public ECURealtimeDataHandler RealtimeDataHandler
		{
			get
			{
				return this._RealtimeDataHandler;
			}

			set
			{
				this._RealtimeDataHandler = value;
				// Update events also run this handler, so the crosshair turns on again with the
				// next data update even if no connect event was seen.
				EventHandler onconnect = (object sender, EventArgs e) =>
				{
					this.drawCurrentValueLines = true;
					this.Invalidate();
				};
				EventHandler ondisconnect = (object sender, EventArgs e) =>
				{
					this.drawCurrentValueLines = false;
					this.Invalidate();
				};
				RealtimeDataHandler.UpdateEvent += onconnect;
				RealtimeDataHandler.ConnectedEvent += onconnect;
				RealtimeDataHandler.DisconnectedEvent += ondisconnect;
			}
		}

		public ECUFreezeFrameDataHandler FreezeFrameHandler
		{
			get
			{
				return this.freezeFrameHandler;
			}

			set
			{
				// Repaints on each freeze frame update so the red marker follows the snapshot.
				this.freezeFrameHandler = value;
				EventHandler updateEvt = (object sender, EventArgs e) =>
				{
					this.Invalidate();
				};
				FreezeFrameHandler.UpdateEvent += updateEvt;
			}
		}

		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);

			// Leaves 65 px on the left and 20 px on top for labels, and 15 px on the right and 50
			// px below for the speed labels and axis title.
			graphRect = this.ClientRectangle;
			graphRect.Width -= 80;
			graphRect.Height -= 70;
			graphRect.Location = new Point(65, 20);
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			// Hit-tests every point of every curve; break leaves only the inner loop, so when
			// squares overlap across curves, the last curve checked wins.
			for (int j = 0; j < LoadSettings.Count; j++)
			{
				for (int i = 0; i < LoadSettings[j].ArraySizeX; i++)
				{
					Point graphPt = valueToPoint(SpeedSettings[j].GetList()[i], LoadSettings[j].GetList()[i]);
					Rectangle selectRect = pointToRect(graphPt, SelectPtSize, SelectPtSize);
					if (selectRect.Contains(e.Location))
					{
						selectedIndex = i;
						selectedListIndex = j;
						selectOffset = new Point(selectRect.Location.X - e.Location.X, selectRect.Location.Y - e.Location.Y);
						this.Invalidate();
						break;
					}
				}
			}

			base.OnMouseDown(e);
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			// Releasing the button ends any drag; resetting to -1 removes the orange fill on the
			// next repaint.
			if (selectedIndex != -1)
			{
				selectedIndex = -1;
				this.Invalidate();
			}
			base.OnMouseUp(e);
		}

		/// <summary>
		/// Clamps pt, the top-left corner of objectRect, so the object's center stays inside rect;
		/// e.g. with rect.Left 65 and a 10 px object, pt.X below 60 becomes 60, which puts the
		/// center on 65.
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
				// p is the new top-left of the hit square; it is clamped so its center stays on
				// the plot, and that center is then converted back to speed and load and stored in
				// the curve's lists, changing the ECUSetting data itself.
				Point p = new Point(e.Location.X + selectOffset.X, e.Location.Y + selectOffset.Y);

				Rectangle objRect = new Rectangle(p, new Size(SelectPtSize, SelectPtSize));
				LimitPointToRectangle(graphRect, objRect, ref p);
				objRect.Location = p;

				Point graphPt = rectToPoint(objRect);
				SpeedSettings[selectedListIndex].GetList()[selectedIndex] = pointToSpeed(graphPt);
				LoadSettings[selectedListIndex].GetList()[selectedIndex] = pointToLoad(graphPt);

				this.Invalidate();
			}
			base.OnMouseMove(e);
		}

		/// <summary>
		/// Load maps from bottom to top because screen Y grows downward; the results are truncated
		/// to whole pixels.
		/// </summary>
		private Point valueToPoint(double speed, double load)
		{
			int x = (int)MiscStatic.interp_2point(speed, speedRangeLow, graphRect.Left, speedRangeHigh, graphRect.Right);
			int y = (int)MiscStatic.interp_2point(load, loadRangeLow, graphRect.Bottom, loadRangeHigh, graphRect.Top);
			return new Point(x, y);
		}

		/// <summary>
		/// Inverse of the Y mapping in valueToPoint, so a dragged point reads back as the value it
		/// is drawn at.
		/// </summary>
		private double pointToLoad(Point pt)
		{
			return MiscStatic.interp_2point(pt.Y, graphRect.Bottom, loadRangeLow, graphRect.Top, loadRangeHigh);
		}

		private double pointToSpeed(Point pt)
		{
			return MiscStatic.interp_2point(pt.X, graphRect.Left, speedRangeLow, graphRect.Right, speedRangeHigh);
		}

		/// <summary>
		/// pointToRect and rectToPoint convert between a center and a square around it: width 10
		/// around (100,50) starts at (95,45), and rectToPoint gives (100,50) again.
		/// </summary>
		private Rectangle pointToRect(Point pt, int width, int height)
		{
			return new Rectangle(pt.X - width / 2, pt.Y - height / 2, width, height);
		}

		private Point rectToPoint(Rectangle rect)
		{
			return new Point(rect.Left + rect.Width / 2, rect.Top + rect.Height / 2);
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			e.Graphics.FillRectangle(Brushes.White, e.ClipRectangle);
			e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
			e.Graphics.DrawRectangle(Pens.Black, this.graphRect);

			// Draws dashed grid lines and ticks only at inner divisions, since the border
			// rectangle already draws the edges, but draws labels at every position.
			for (int xDiv = 0; xDiv < xDivs + 1; xDiv++)
			{
				// Integer math: with graphRect.Width 320 and xDivs 10, division 3 lands at Left +
				// 96.
				int x = graphRect.Left + (graphRect.Width * xDiv) / xDivs;
				if (xDiv != 0 && xDiv != xDivs)
				{
					e.Graphics.DrawLine(dashLinePen, x, graphRect.Top, x, graphRect.Bottom);
					e.Graphics.DrawLine(Pens.Black, x, graphRect.Top, x, graphRect.Top + fnuttLength);
					e.Graphics.DrawLine(Pens.Black, x, graphRect.Bottom, x, graphRect.Bottom - fnuttLength);
				}
				// Label value for the division: the default range 0..1000 with 10 divisions gives
				// 300 at xDiv 3, formatted by the speed channel without its unit.
				double speed = speedRangeLow + (speedRangeHigh - speedRangeLow) * xDiv / xDivs;
				string labelString = rtDataHandler[speedDataIndex].FormatAsStringNoUnit(speed);
				Rectangle drawAreaString = new Rectangle(x, graphRect.Bottom + 12, 0, 0);
				e.Graphics.DrawString(labelString, plotValueFont, Brushes.Black, drawAreaString, textFormatCC);
			}
			for (int yDiv = 0; yDiv < yDivs + 1; yDiv++)
			{
				int y = graphRect.Top + (graphRect.Height * yDiv) / yDivs;
				if (yDiv != 0 && yDiv != yDivs)
				{
					e.Graphics.DrawLine(dashLinePen, graphRect.Left, y, graphRect.Right, y);
					e.Graphics.DrawLine(Pens.Black, graphRect.Left, y, graphRect.Left + fnuttLength, y);
					e.Graphics.DrawLine(Pens.Black, graphRect.Right, y, graphRect.Right - fnuttLength, y);
				}
				// Reversed because yDiv 0 is the top edge: with 0..100, yDiv 0 labels 100 and yDiv
				// 10 labels 0.
				double load = loadRangeLow + (loadRangeHigh - loadRangeLow) * (yDivs - yDiv) / yDivs;
				string labelString = rtDataHandler[loadDataIndex].FormatAsStringNoUnit(load);
				// textFormatLC right-aligns, so each label ends 4 px left of the plot.
				Rectangle drawAreaString = new Rectangle(graphRect.Left - 4, y, 0, 0);
				e.Graphics.DrawString(labelString, plotValueFont, Brushes.Black, drawAreaString, textFormatLC);
			}

			String unit;
			unit = rtDataHandler[speedDataIndex].Name + " (" + rtDataHandler[speedDataIndex].Unit + ")";
			Rectangle drawArea = new Rectangle(graphRect.Left + (graphRect.Right - graphRect.Left) / 2, graphRect.Bottom + 32, 0, 0);
			e.Graphics.DrawString(unit, plotValueFontBold, Brushes.Black, drawArea, textFormatCC);

			unit = rtDataHandler[loadDataIndex].Name + " (" + rtDataHandler[loadDataIndex].Unit + ")";
			Rectangle unitArea = new Rectangle(graphRect.Left - 50, graphRect.Top + (graphRect.Bottom - graphRect.Top) / 2, 0, 0);
			e.Graphics.DrawString(unit, plotValueFontBold, Brushes.Black, unitArea, textFormatVert);

			// lastGraphPt links each point to the previous one of the same curve (i != 0 skips the
			// link for a curve's first point), and afterwards places the curve's name 13 px above
			// its last point.
			Point lastGraphPt = new Point();
			for (int j = 0; j < LoadSettings.Count; j++)
			{
				for (int i = 0; i < LoadSettings[j].ArraySizeX; i++)
				{
					Point graphPt = valueToPoint(SpeedSettings[j].GetList()[i], LoadSettings[j].GetList()[i]);
					Rectangle graphPtRect = pointToRect(graphPt, DrawPtSize, DrawPtSize);
					if (i != 0)
						e.Graphics.DrawLine(GraphPensLine[j], lastGraphPt, graphPt);

					// The orange fill shows only while dragging, because mouse up resets
					// selectedIndex.
					if (selectedIndex == i && selectedListIndex == j)
						e.Graphics.FillEllipse(Brushes.Orange, graphPtRect);
					e.Graphics.DrawEllipse(GraphPensMarker[j], graphPtRect);


					lastGraphPt = graphPt;
				}

				string graphName = GraphNames[j];
				Rectangle graphNameArea = new Rectangle(lastGraphPt.X, lastGraphPt.Y - 13, 0, 0);
				e.Graphics.DrawString(graphName, plotValueFont, Brushes.Black, graphNameArea, textFormatCC);
			}

			int markerSizeX = 4;
			// Blue crosshair at the live speed and load: four half-transparent lines run from the
			// plot edges toward the point and stop markerSizeX short of it, leaving the marker
			// circle open.
			if (RealtimeDataHandler != null)
			{
				if (drawCurrentValueLines)
				{
					double s = _RealtimeDataHandler[speedDataIndex].Value;
					double l = _RealtimeDataHandler[loadDataIndex].Value;

					Point p = valueToPoint(s, l);
					int x = p.X;
					int y = p.Y;

					Rectangle markerRect = new Rectangle(x - markerSizeX, y - markerSizeX, markerSizeX * 2, markerSizeX * 2);
					Pen currentValuePen = new Pen(Color.FromArgb(127, 0, 0, 255), 2);
					Pen currentMarkerPen = new Pen(Color.FromArgb(127, 0, 0, 255), 2);

					e.Graphics.DrawLine(currentValuePen, graphRect.Right, y, x - markerSizeX, y);
					e.Graphics.DrawLine(currentValuePen, x + markerSizeX, y, graphRect.Left, y);
					e.Graphics.DrawLine(currentValuePen, x, graphRect.Top, x, y - markerSizeX);
					e.Graphics.DrawLine(currentValuePen, x, y + markerSizeX, x, graphRect.Bottom);
					e.Graphics.DrawEllipse(currentMarkerPen, markerRect);

					currentValuePen.Dispose();
					currentMarkerPen.Dispose();
				}
			}

			// Same crosshair in red for the freeze frame snapshot, drawn only while
			// FreezeFrameValid; both crosshairs can show at once.
			if (freezeFrameHandler != null)
			{
				if (freezeFrameHandler.FreezeFrameValid)
				{
					double s = freezeFrameHandler.GetValue(speedDataIndex);
					double l = freezeFrameHandler.GetValue(loadDataIndex);

					Point p = valueToPoint(s, l);
					int x = p.X;
					int y = p.Y;

					Rectangle markerRect = new Rectangle(x - markerSizeX, y - markerSizeX, markerSizeX * 2, markerSizeX * 2);
					Pen currentValuePen = new Pen(Color.FromArgb(127, 255, 0, 0), 2);
					Pen currentMarkerPen = new Pen(Color.FromArgb(127, 255, 0, 0), 2);

					e.Graphics.DrawLine(currentValuePen, graphRect.Right, y, x - markerSizeX, y);
					e.Graphics.DrawLine(currentValuePen, x + markerSizeX, y, graphRect.Left, y);
					e.Graphics.DrawLine(currentValuePen, x, graphRect.Top, x, y - markerSizeX);
					e.Graphics.DrawLine(currentValuePen, x, y + markerSizeX, x, graphRect.Bottom);
					e.Graphics.DrawEllipse(currentMarkerPen, markerRect);

					currentValuePen.Dispose();
					currentMarkerPen.Dispose();
				}
			}

			base.OnPaint(e);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (this.components != null)
				{
					this.components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Name = "FenleLinShiftControl";
		}
	}
}
