/*
 * Draws a scatter plot in which each sample is placed by two channel values and coloured by a
 * third, beside a vertical colour bar with three draggable markers that reshape the colour
 * mapping. OnPaint computes the plot rectangle, the colour-bar rectangle and each sample's screen
 * position, and stores them. The mouse handlers hit-test markers and hover points against that
 * stored geometry, so input always reflects the last paint. GetColor turns a normalised value into
 * a colour using the thresholds, the out-of-range mode and the scheme picked from the right-click
 * menu. The file also holds comctl32 drag-image imports, a designer-laid form with a grid, and a
 * table-driven 32-bit checksum over 4-byte words.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using FenleLin;
using FenleLin.ECUCom;

/// <summary>
/// Sample values and per-channel minima and maxima come from data, while axis labels and value text
/// come from DataHandler indexed by channel. OnPaint therefore needs DataHandler set whenever data
/// holds samples.
/// </summary>
public sealed class GradientColorBarChart : UserControl
{
	/// <summary>
	/// Names the threshold marker that follows the mouse; None while nothing is being dragged.
	/// </summary>
	private enum DragHandle
	{
		None,
		Lower,
		Upper,
		Middle
	}

	/// <summary>
	/// White and Transparent give values outside lower..upper a fixed colour. Clamp and Default
	/// both fall through to the scheme mapping, which clamps. The context menu offers only the
	/// first three, so Default can be set only from code.
	/// </summary>
	public enum OutOfRangeMode
	{
		White,
		Transparent,
		Clamp,
		Default
	}

	/// <summary>
	/// The context menu stores each entry's index as its Tag and casts it back to this enum, so the
	/// member order must match the menu order.
	/// </summary>
	public enum ColorScheme
	{
		BlueToRed,
		RedToBlue,
		GreenToRed,
		RedToGreen,
		BlueWhiteOrange,
		OrangeWhiteBlue
	}

	private IContainer components;

	private FenleLin.Controls.LogPlotControl.ILogPlotDataHandler data;

	private Font smallFont = new Font(StringLookup.GetString(-766021353), 6.75f);

	private Font normalFont = new Font(StringLookup.GetString(-766021353), 8f);

	private Font boldFont = new Font(StringLookup.GetString(-766021353), 8f, FontStyle.Bold);

	private Rectangle plotRect;

	private Rectangle colorBarRect;

	/// <summary>
	/// Channel indices used with both data and DataHandler; these are public fields, so changing
	/// one does not repaint.
	/// </summary>
	public int xChannel = 61;

	public int yChannel = 20;

	public int zChannel = 5;

	/// <summary>
	/// Rectangles of the colour-bar labels already drawn in the current paint, used to skip later
	/// labels that would overlap them.
	/// </summary>
	private List<RectangleF> labelRects = new List<RectangleF>();

	/// <summary>
	/// Index of the sample under the mouse, or -1 for none.
	/// </summary>
	private int hoverIndex = -1;

	public ECURealtimeDataHandler DataHandler = null;

	private DragHandle dragHandle;

	/// <summary>
	/// The thresholds are fractions of the colour-bar height (0 bottom, 1 top). MoveThreshold keeps
	/// lower &lt; middle &lt; upper, but assigning these fields directly skips that check.
	/// </summary>
	public double lowerThreshold = 0.4;

	public double upperThreshold = 0.8;

	public double middleThreshold = 0.6;

	public OutOfRangeMode rangeMode = OutOfRangeMode.Clamp;

	public ColorScheme scheme = ColorScheme.BlueWhiteOrange;

	/// <summary>
	/// Holds one entry per sample in data order, so a list index equals a sample index. Hidden
	/// samples get (-2000,-2000), which the hover search never reaches.
	/// </summary>
	private List<Point> pointPositions = new List<Point>();

	[Browsable(false)]
	[EditorBrowsable(EditorBrowsableState.Never)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	public FenleLin.Controls.LogPlotControl.ILogPlotDataHandler Data
	{
		get
		{
			return data;
		}
		// A null value is ignored, so once assigned the source cannot be cleared, and assigning
		// does not repaint.
		set
		{
			if (value != null)
			{
				data = value;
			}
		}
	}

	public GradientColorBarChart()
	{
		InitializeComponent();
		// ResizeRedraw is needed because the whole layout is derived from the client size on each
		// paint.
		SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, value: true);
	}

	/// <summary>
	/// Fraction 0 maps to the bottom row and 1 to the top, after clamping. Example: rect Y=10,
	/// Height=101, fraction 0.25 gives (int)(0.75*100)+10 = 85.
	/// </summary>
	private int ValueToY(Rectangle rect, double fraction)
	{
		fraction = GraphicsHelpers.ClampDouble(fraction, 0.0, 1.0);
		return (int)((1.0 - fraction) * (double)(rect.Height - 1)) + rect.Y;
	}

	/// <summary>
	/// Fraction 0 maps to the left column and 1 to the right. Example: X=70, Width=201, fraction
	/// 0.5 gives 100+70 = 170.
	/// </summary>
	private int ValueToX(Rectangle rect, double fraction)
	{
		fraction = GraphicsHelpers.ClampDouble(fraction, 0.0, 1.0);
		return (int)(fraction * (double)(rect.Width - 1)) + rect.X;
	}

	protected override void OnPaint(PaintEventArgs e)
	{
		e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
		// The pink fill shows that no data source is assigned; with zero samples the control is
		// left unpainted.
		if (data == null)
		{
			e.Graphics.FillRectangle(Brushes.Pink, ClientRectangle);
			return;
		}
		if (data.DataLength == 0)
		{
			return;
		}
		Pen borderPen = new Pen(Color.Gray);
		Brush textBrush = new SolidBrush(Color.White);
		Brush plotBrush = new SolidBrush(Color.Black);
		Brush backgroundBrush = new SolidBrush(Color.FromArgb(25, 25, 25));
		Pen gridPen = new Pen(Color.Gray);
		gridPen.DashStyle = DashStyle.Custom;
		gridPen.DashPattern = new float[2] { 3f, 3f };
		e.Graphics.FillRectangle(backgroundBrush, ClientRectangle);
		// Leaves 70 px on the left for Y ticks, about 80 px on the right for the colour bar and Z
		// label, and 35 px below for X ticks and label. Example: a 600x400 client gives a 450x355
		// plot at (70,10).
		plotRect = ClientRectangle;
		plotRect.Location = new Point(70, 10);
		plotRect.Size = new Size(ClientRectangle.Width - 150, ClientRectangle.Height - 45);
		e.Graphics.FillRectangle(plotBrush, plotRect);
		e.Graphics.DrawRectangle(borderPen, plotRect);
		// Points are scaled against these data minima and maxima; the axis ranges computed below
		// only choose tick values.
		double minX = data.GetMinValue(xChannel);
		double maxX = data.GetMaxValue(xChannel);
		double minY = data.GetMinValue(yChannel);
		double maxY = data.GetMaxValue(yChannel);
		double minZ = data.GetMinValue(zChannel);
		double maxZ = data.GetMaxValue(zChannel);
		string xLabel = DataHandler[xChannel].GetFullLabel();
		SizeF labelSize = e.Graphics.MeasureString(xLabel, boldFont);
		e.Graphics.DrawString(xLabel, boldFont, textBrush, (float)plotRect.Left + (float)plotRect.Width * 0.5f - labelSize.Width * 0.5f, plotRect.Bottom + 17);
		string yLabel = DataHandler[yChannel].GetFullLabel();
		labelSize = e.Graphics.MeasureString(yLabel, boldFont);
		GraphicsHelpers.DrawRotatedText(e.Graphics, -90f, yLabel, 4, (int)((double)plotRect.Top + (double)plotRect.Height * 0.5 + (double)labelSize.Width * 0.5), boldFont, textBrush);
		string zLabel = DataHandler[zChannel].GetFullLabel();
		labelSize = e.Graphics.MeasureString(zLabel, boldFont);
		GraphicsHelpers.DrawRotatedText(e.Graphics, -90f, zLabel, ClientRectangle.Right - (int)labelSize.Height - 4, (int)((double)plotRect.Top + (double)plotRect.Height * 0.5 + (double)labelSize.Width * 0.5), boldFont, textBrush);
		int tickCount = 13;
		// GetMinMaxRangeFromValues may widen the axis past the data range and change tickCount. Ticks are
		// still placed against the data min/max, so some fall outside 0..1.
		FenleLin.Controls.FenleLinLogPlotControl.GetMinMaxRangeFromValues(minY, maxY, out var yAxisMin, out var yAxisMax, ref tickCount, DataHandler[yChannel]);
		// Runs tickCount+1 times, covering both ends. The first and last grid lines are skipped
		// because the border is drawn there.
		for (int i = 0; i <= tickCount; i++)
		{
			double tickValue = yAxisMin + ((yAxisMax - yAxisMin) / (double)tickCount * (double)i);
			double fraction = 0.0;
			// When all Y values are equal the fraction stays 0, which avoids division by zero and
			// puts every tick on the bottom edge.
			if (minY != maxY)
			{
				fraction = (tickValue - minY) / (maxY - minY);
			}
			int tickY = ValueToY(plotRect, fraction);
			string tickText = DataHandler[yChannel].FormatValue(tickValue);
			SizeF tickSize = e.Graphics.MeasureString(tickText, smallFont);
			if (i != 0 && i != tickCount)
			{
				e.Graphics.DrawLine(gridPen, plotRect.Left + 1, tickY, plotRect.Right - 2, tickY);
			}
			// Only ticks that fall inside the data range get text.
			if (!(1.0 < fraction) && !(fraction < 0.0))
			{
				float textY = (float)tickY - tickSize.Height * 0.5f;
				// The lowest tick is raised another half height so its text stays above the bottom
				// edge, where the X labels sit.
				if (i == 0)
				{
					textY -= tickSize.Height * 0.5f;
				}
				e.Graphics.DrawString(tickText, smallFont, textBrush, (float)plotRect.Left - tickSize.Width - 2f, textY);
			}
		}
		tickCount = 10;
		FenleLin.Controls.FenleLinLogPlotControl.GetMinMaxRangeFromValues(minX, maxX, out var xAxisMin, out var xAxisMax, ref tickCount, DataHandler[xChannel]);
		for (int j = 0; j <= tickCount; j++)
		{
			double tickValue = xAxisMin + ((xAxisMax - xAxisMin) / (double)tickCount * (double)j);
			double fraction = 0.0;
			if (minX != maxX)
			{
				fraction = (tickValue - minX) / (maxX - minX);
			}
			int tickX = ValueToX(plotRect, fraction);
			string tickText = DataHandler[xChannel].FormatValue(tickValue);
			SizeF tickSize = e.Graphics.MeasureString(tickText, smallFont);
			if (j != 0 && j != tickCount)
			{
				e.Graphics.DrawLine(gridPen, tickX, plotRect.Top + 1, tickX, plotRect.Bottom - 2);
			}
			if (!(1.0 < fraction) && !(fraction < 0.0))
			{
				float x = (float)tickX - tickSize.Width * 0.5f;
				e.Graphics.DrawString(tickText, smallFont, textBrush, x, plotRect.Bottom + 2);
			}
		}
		tickCount = 8;
		FenleLin.Controls.FenleLinLogPlotControl.GetMinMaxRangeFromValues(minZ, maxZ, out var zAxisMin, out var zAxisMax, ref tickCount, DataHandler[zChannel]);
		// The colour bar is 10 px wide, sits 10 px right of the plot and spans the same height.
		colorBarRect = new Rectangle(plotRect.Right + 10, plotRect.Y, 10, plotRect.Height);
		// Anti-aliasing is off while drawing one-pixel rows so neighbouring rows do not blend.
		e.Graphics.SmoothingMode = SmoothingMode.None;
		for (int k = 0; k < colorBarRect.Height; k++)
		{
			// Row 0 at the top gets 1.0. With Height 355, the last row k=354 gets 1-354/355 ≈
			// 0.003.
			Color color = GetColor(1.0 - (double)k / (double)colorBarRect.Height);
			int lineY = k + colorBarRect.Top;
			Pen linePen = new Pen(color);
			e.Graphics.DrawLine(linePen, colorBarRect.Left, lineY, colorBarRect.Right, lineY);
			linePen.Dispose();
		}
		e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
		e.Graphics.DrawRectangle(Pens.Gray, colorBarRect);
		// Cleared before the threshold labels, so they claim space first and the tick labels drawn
		// later are skipped wherever they would overlap them.
		labelRects.Clear();
		for (int l = 0; l < 3; l++)
		{
			double threshold = 0.0;
			switch (l)
			{
			case 0:
				threshold = lowerThreshold;
				break;
			case 1:
				threshold = upperThreshold;
				break;
			case 2:
				threshold = middleThreshold;
				break;
			}
			// Each marker is a triangle to the left of the bar, pointing right at its threshold's
			// height.
			int markerY = (int)((double)colorBarRect.Height * (1.0 - threshold)) + colorBarRect.Top;
			GraphicsPath marker = new GraphicsPath();
			PointF[] points = new PointF[3]
			{
				new Point(colorBarRect.Left - 7, markerY - 5),
				new Point(colorBarRect.Left - 2, markerY),
				new Point(colorBarRect.Left - 7, markerY + 5)
			};
			marker.AddPolygon(points);
			e.Graphics.FillPath(Brushes.White, marker);
			e.Graphics.DrawPath(Pens.Black, marker);
			// Threshold fractions label the Z axis range, not the Z data range. Example: zAxisMin
			// 0, zAxisMax 100, lowerThreshold 0.4 gives the label value 40.
			DrawColorBarLabel(e, textBrush, zAxisMin, zAxisMax, zAxisMin + threshold * (zAxisMax - zAxisMin));
		}
		for (int m = 0; m <= tickCount; m++)
		{
			double tickValue = zAxisMin + ((zAxisMax - zAxisMin) / (double)tickCount * (double)m);
			labelSize = DrawColorBarLabel(e, textBrush, zAxisMin, zAxisMax, tickValue);
		}
		pointPositions.Clear();
		for (int n = 0; n < data.DataLength; n++)
		{
			int pointX = GetPointX(minX, maxX, n);
			int pointY = GetPointY(minY, maxY, n);
			double fraction = 0.0;
			double zValue = data.GetDataValue(zChannel, n);
			// Uses the same Z axis range as the colour bar, so a point's colour matches the bar
			// position its value is labelled at.
			if (zAxisMin != zAxisMax)
			{
				fraction = (zValue - zAxisMin) / (zAxisMax - zAxisMin);
			}
			Color pointColor = GetColor(fraction);
			// Alpha is 0 only when Transparent mode returns Color.Transparent. Such points are not
			// drawn, but still get a placeholder so indices stay aligned.
			if (pointColor.A != 0)
			{
				Point point = new Point(pointX, pointY);
				pointPositions.Add(point);
				Brush pointBrush = new SolidBrush(pointColor);
				e.Graphics.FillRectangle(pointBrush, point.X, point.Y, 2, 2);
				pointBrush.Dispose();
			}
			else
			{
				pointPositions.Add(new Point(-2000, -2000));
			}
		}
		// Draws a crosshair through the hovered sample and a semi-transparent box with its three
		// channel values, one per line.
		if (hoverIndex >= 0 && hoverIndex < Data.DataLength)
		{
			int hoverX = GetPointX(minX, maxX, hoverIndex);
			int hoverY = GetPointY(minY, maxY, hoverIndex);
			e.Graphics.DrawLine(Pens.Gray, hoverX, plotRect.Top, hoverX, plotRect.Bottom);
			e.Graphics.DrawLine(Pens.Gray, plotRect.Left, hoverY, plotRect.Right, hoverY);
			string tooltip = DataHandler[xChannel].GetFullLabel() + StringLookup.GetString(-765988555) + DataHandler[xChannel].FormatValue(data.GetDataValue(xChannel, hoverIndex)) + Environment.NewLine + DataHandler[yChannel].GetFullLabel() + StringLookup.GetString(-765988555) + DataHandler[yChannel].FormatValue(data.GetDataValue(yChannel, hoverIndex)) + Environment.NewLine + DataHandler[zChannel].GetFullLabel() + StringLookup.GetString(-765988555) + DataHandler[zChannel].FormatValue(data.GetDataValue(zChannel, hoverIndex));
			labelSize = e.Graphics.MeasureString(tooltip, smallFont);
			Point location = new Point(hoverX + 5, hoverY + 5);
			Rectangle rect = new Rectangle(location, labelSize.ToSize());
			rect.Inflate(2, 2);
			Brush tooltipBrush = new SolidBrush(Color.FromArgb(180, Color.White));
			e.Graphics.FillRectangle(tooltipBrush, rect);
			e.Graphics.DrawRectangle(Pens.Gray, rect);
			e.Graphics.DrawString(tooltip, smallFont, Brushes.Black, location);
			tooltipBrush.Dispose();
		}
		// Disposes the pens and brushes created at the start of this paint.
		gridPen.Dispose();
		backgroundBrush.Dispose();
		plotBrush.Dispose();
		borderPen.Dispose();
		textBrush.Dispose();
	}

	/// <summary>
	/// Maps x into min..max, clamps it, and always draws a 5 px tick at that height. The text is
	/// drawn only if its rectangle clears every stored label. The stored rectangle is shrunk by 6
	/// px on each side, so it is smaller than the drawn text. Returns the measured text size
	/// whether or not the text was drawn.
	/// </summary>
	private SizeF DrawColorBarLabel(PaintEventArgs e, Brush brush, double min, double max, double x)
	{
		double fraction = 0.0;
		if (min != max)
		{
			fraction = (x - min) / (max - min);
		}
		fraction = GraphicsHelpers.ClampDouble(fraction, 0.0, 1.0);
		int labelY = ValueToY(colorBarRect, fraction);
		string text = DataHandler[zChannel].FormatValue(x);
		SizeF labelSize = e.Graphics.MeasureString(text, smallFont);
		e.Graphics.DrawLine(Pens.Gray, colorBarRect.Right, labelY, colorBarRect.Right + 5, labelY);
		float y = (float)labelY - labelSize.Height * 0.5f;
		RectangleF labelRect = new RectangleF(colorBarRect.Right + 8, y, labelSize.Width, labelSize.Height);
		bool canDraw = true;
		foreach (RectangleF item in labelRects)
		{
			if (item.IntersectsWith(labelRect))
			{
				canDraw = false;
				break;
			}
		}
		if (canDraw)
		{
			e.Graphics.DrawString(text, smallFont, brush, labelRect);
			labelRect.Inflate(-6f, -6f);
			labelRects.Add(labelRect);
		}
		return labelSize;
	}

	/// <summary>
	/// Scales the sample's Y value into plotRect. Equal min and max give fraction 0, which is the
	/// bottom edge.
	/// </summary>
	private int GetPointY(double min, double max, int index)
	{
		double fraction = 0.0;
		double dataValue = data.GetDataValue(yChannel, index);
		if (min != max)
		{
			fraction = (dataValue - min) / (max - min);
		}
		return ValueToY(plotRect, fraction);
	}

	/// <summary>
	/// Same as GetPointY for the X channel; equal min and max give the left edge.
	/// </summary>
	private int GetPointX(double min, double max, int index)
	{
		double fraction = 0.0;
		double dataValue = data.GetDataValue(xChannel, index);
		if (min != max)
		{
			fraction = (dataValue - min) / (max - min);
		}
		return ValueToX(plotRect, fraction);
	}

	protected override void OnMouseDown(MouseEventArgs e)
	{
		base.OnMouseDown(e);
		HandleThresholdDrag(e, press: true, release: false);
	}

	protected override void OnMouseUp(MouseEventArgs e)
	{
		base.OnMouseUp(e);
		HandleThresholdDrag(e, press: false, release: true);
	}

	/// <summary>
	/// Threshold dragging is handled first. Then the nearest stored point strictly closer than 6 px
	/// becomes the hover target; an exact hit ends the search early. The control repaints only when
	/// the hover target changes.
	/// </summary>
	protected override void OnMouseMove(MouseEventArgs e)
	{
		base.OnMouseMove(e);
		HandleThresholdDrag(e, press: false, release: false);
		int nearest;
		if (plotRect.Contains(e.Location))
		{
			double bestDistance = 6.0;
			int bestIndex = -1;
			int i = 0;
			while (i < pointPositions.Count)
			{
				double distance = Math.Sqrt(Math.Pow(pointPositions[i].X - e.Location.X, 2.0) + Math.Pow(pointPositions[i].Y - e.Location.Y, 2.0));
				if (bestDistance <= distance)
				{
					i++;
					continue;
				}
				bestDistance = distance;
				bestIndex = i;
				if (bestDistance == 0.0)
				{
					break;
				}
				i++;
			}
			nearest = bestIndex;
		}
		else
		{
			nearest = -1;
		}
		if (nearest != hoverIndex)
		{
			hoverIndex = nearest;
			Invalidate();
		}
	}

	/// <summary>
	/// Each marker's hit box is 8 px tall around its threshold and runs from 9 px left of the bar
	/// to 5 px right of it. Boxes are tested lower, upper, middle, so where they overlap the
	/// earlier one wins. A press with any mouse button starts a drag only when none is active. The
	/// drag then follows the mouse even outside the boxes until release, which clears the handle
	/// before the move check, so the release itself moves nothing.
	/// </summary>
	private void HandleThresholdDrag(MouseEventArgs e, bool press, bool release)
	{
		int halfHeight = 4;
		Rectangle lowerRect = new Rectangle(colorBarRect.Left - 9, ValueToY(colorBarRect, lowerThreshold) - halfHeight, colorBarRect.Width + 14, halfHeight * 2);
		Rectangle upperRect = new Rectangle(colorBarRect.Left - 9, ValueToY(colorBarRect, upperThreshold) - halfHeight, colorBarRect.Width + 14, halfHeight * 2);
		Rectangle middleRect = new Rectangle(colorBarRect.Left - 9, ValueToY(colorBarRect, middleThreshold) - halfHeight, colorBarRect.Width + 14, halfHeight * 2);
		if (lowerRect.Contains(e.Location))
		{
			Cursor = Cursors.SizeNS;
			if (press && dragHandle == DragHandle.None)
			{
				dragHandle = DragHandle.Lower;
			}
		}
		else if (upperRect.Contains(e.Location))
		{
			Cursor = Cursors.SizeNS;
			if (press && dragHandle == DragHandle.None)
			{
				dragHandle = DragHandle.Upper;
			}
		}
		else if (middleRect.Contains(e.Location))
		{
			Cursor = Cursors.SizeNS;
			if (press && dragHandle == DragHandle.None)
			{
				dragHandle = DragHandle.Middle;
			}
		}
		else
		{
			Cursor = Cursors.Default;
			if (dragHandle != DragHandle.None)
			{
				Cursor = Cursors.SizeNS;
			}
		}
		if (release)
		{
			dragHandle = DragHandle.None;
		}
		if (dragHandle != DragHandle.None)
		{
			MoveThreshold(dragHandle, e.Location, colorBarRect);
			Invalidate();
		}
	}

	/// <summary>
	/// Converts the mouse Y into a bar fraction, and margin into the fraction for 5 px. Example:
	/// Height 200 gives margin 0.025, so with lower at 0.4, upper cannot go below 0.45. Moving
	/// lower or upper resets middle to their midpoint and discards any manual middle position.
	/// Middle itself stays 5 px inside both.
	/// </summary>
	private void MoveThreshold(DragHandle handle, Point loc, Rectangle rc)
	{
		double val = 1.0 - (double)(loc.Y - rc.Y) / (double)rc.Height;
		val = GraphicsHelpers.ClampDouble(val, 0.0, 1.0);
		double margin = 5.0 / (double)rc.Height;
		if (handle == DragHandle.Upper)
		{
			val = GraphicsHelpers.ClampDouble(val, lowerThreshold + 2.0 * margin, 1.0);
			upperThreshold = val;
			middleThreshold = (upperThreshold - lowerThreshold) * 0.5 + lowerThreshold;
		}
		else if (handle == DragHandle.Lower)
		{
			val = GraphicsHelpers.ClampDouble(val, 0.0, upperThreshold - 2.0 * margin);
			lowerThreshold = val;
			middleThreshold = (upperThreshold - lowerThreshold) * 0.5 + lowerThreshold;
		}
		else if (handle == DragHandle.Middle)
		{
			val = GraphicsHelpers.ClampDouble(val, lowerThreshold + margin, upperThreshold - margin);
			middleThreshold = val;
		}
	}

	/// <summary>
	/// With the thresholds in place, lower, middle and upper are passed to MapRange paired with 0,
	/// 0.5 and 1, and the result is clamped to 0..1. The scheme branches then build an HSL colour.
	/// For the two-sided schemes, lightness rises from 0.5 to 1 as v goes 0 to 0.5 and falls back
	/// after that; for example, v=0.25 gives lightness 0.75 at hue 2/3.
	/// </summary>
	private Color GetColor(double v)
	{
		if (v > upperThreshold || lowerThreshold > v)
		{
			if (rangeMode == OutOfRangeMode.White)
			{
				return Color.White;
			}
			if (rangeMode == OutOfRangeMode.Transparent)
			{
				return Color.Transparent;
			}
		}
		if (v > middleThreshold)
		{
			v = GraphicsHelpers.MapRange(v, middleThreshold, 0.5, upperThreshold, 1.0);
		}
		else
		{
			v = GraphicsHelpers.MapRange(v, lowerThreshold, 0.0, middleThreshold, 0.5);
		}
		v = GraphicsHelpers.ClampDouble(v, 0.0, 1.0);
		if (scheme == ColorScheme.BlueToRed)
		{
			return GraphicsHelpers.HslToColor((1.0 - v) * 2.0 / 3.0, 1.0, 0.5);
		}
		if (scheme == ColorScheme.RedToBlue)
		{
			return GraphicsHelpers.HslToColor(v * 2.0 / 3.0, 1.0, 0.5);
		}
		if (scheme == ColorScheme.GreenToRed)
		{
			return GraphicsHelpers.HslToColor((1.0 - v) / 3.0, 1.0, 0.5);
		}
		if (scheme == ColorScheme.RedToGreen)
		{
			return GraphicsHelpers.HslToColor(v / 3.0, 1.0, 0.5);
		}
		if (scheme == ColorScheme.BlueWhiteOrange)
		{
			if (v > 0.5)
			{
				return GraphicsHelpers.HslToColor(0.083333333333333329, 1.0, 1.5 - v);
			}
			return GraphicsHelpers.HslToColor(0.66666666666666663, 1.0, 0.5 + v);
		}
		if (scheme == ColorScheme.OrangeWhiteBlue)
		{
			if (v > 0.5)
			{
				return GraphicsHelpers.HslToColor(0.66666666666666663, 1.0, 1.5 - v);
			}
			return GraphicsHelpers.HslToColor(0.083333333333333329, 1.0, 0.5 + v);
		}
		return Color.White;
	}

	/// <summary>
	/// A new menu is built on each right click. Each item's Tag holds its enum index, and the
	/// current choice is checked.
	/// </summary>
	protected override void OnMouseClick(MouseEventArgs e)
	{
		if (e.Button == MouseButtons.Right)
		{
			ContextMenuStrip contextMenuStrip = new ContextMenuStrip();
			ToolStripMenuItem schemeMenu = new ToolStripMenuItem(StringLookup.GetString(-765988401));
			schemeMenu.Image = ImageResources.GetBitmap36();
			for (int i = 0; i < 6; i++)
			{
				ToolStripMenuItem schemeItem = new ToolStripMenuItem();
				schemeItem.Tag = i;
				if (i == (int)scheme)
				{
					schemeItem.Checked = true;
				}
				if (i == 0)
				{
					schemeItem.Text = StringLookup.GetString(-765988388);
					schemeItem.Image = ImageResources.GetBitmap33();
				}
				else if (i == 1)
				{
					schemeItem.Text = StringLookup.GetString(-765988383);
					schemeItem.Image = ImageResources.GetBitmap42();
				}
				else if (i == 2)
				{
					schemeItem.Text = StringLookup.GetString(-765988362);
					schemeItem.Image = ImageResources.GetBitmap35();
				}
				else if (i == 3)
				{
					schemeItem.Text = StringLookup.GetString(-765988474);
					schemeItem.Image = ImageResources.GetBitmap41();
				}
				else if (i == 4)
				{
					schemeItem.Text = StringLookup.GetString(-765988458);
					schemeItem.Image = ImageResources.GetBitmap34();
				}
				else if (i == 5)
				{
					schemeItem.Text = StringLookup.GetString(-765988418);
					schemeItem.Image = ImageResources.GetBitmap40();
				}
				schemeItem.Click += OnSchemeClick;
				schemeMenu.DropDownItems.Add(schemeItem);
			}
			contextMenuStrip.Items.Add(schemeMenu);
			ToolStripMenuItem rangeMenu = new ToolStripMenuItem(StringLookup.GetString(-765988282));
			rangeMenu.Image = ImageResources.GetBitmap24();
			for (int j = 0; j < 3; j++)
			{
				ToolStripMenuItem rangeItem = new ToolStripMenuItem();
				rangeItem.Tag = j;
				if (j == (int)rangeMode)
				{
					rangeItem.Checked = true;
				}
				if (j == 0)
				{
					rangeItem.Text = StringLookup.GetString(-765988241);
					rangeItem.Image = ImageResources.GetBitmap39();
				}
				else if (j == 1)
				{
					rangeItem.Text = StringLookup.GetString(-765988229);
					rangeItem.Image = ImageResources.GetBitmap37();
				}
				else if (j == 2)
				{
					rangeItem.Text = StringLookup.GetString(-765988340);
					rangeItem.Image = ImageResources.GetBitmap38();
				}
				rangeItem.Click += OnRangeModeClick;
				rangeMenu.DropDownItems.Add(rangeItem);
			}
			contextMenuStrip.Items.Add(rangeMenu);
			contextMenuStrip.Show(this, new Point(e.X, e.Y));
		}
	}

	/// <summary>
	/// Unboxes the int Tag and casts it to the enum; only an exact ToolStripMenuItem sender is
	/// handled.
	/// </summary>
	private void OnRangeModeClick(object sender, EventArgs e)
	{
		if (sender.GetType() == typeof(ToolStripMenuItem))
		{
			ToolStripMenuItem menuItem = (ToolStripMenuItem)sender;
			rangeMode = (OutOfRangeMode)menuItem.Tag;
			Invalidate();
		}
	}

	private void OnSchemeClick(object sender, EventArgs e)
	{
		if (sender.GetType() == typeof(ToolStripMenuItem))
		{
			ToolStripMenuItem menuItem = (ToolStripMenuItem)sender;
			scheme = (ColorScheme)menuItem.Tag;
			Invalidate();
		}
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
		components = new Container();
		base.AutoScaleMode = AutoScaleMode.Font;
	}
}
public sealed class ImageListNative
{
	[DllImport("comctl32.dll", CharSet = CharSet.None, ExactSpelling = false)]
	public static extern bool InitCommonControls();

	[DllImport("comctl32.dll", CharSet = CharSet.Auto, ExactSpelling = false)]
	public static extern bool ImageList_BeginDrag(IntPtr imageList, int index, int hotspotX, int hotspotY);

	[DllImport("comctl32.dll", CharSet = CharSet.Auto, ExactSpelling = false)]
	public static extern bool ImageList_DragMove(int x, int y);

	[DllImport("comctl32.dll", CharSet = CharSet.Auto, ExactSpelling = false)]
	public static extern void ImageList_EndDrag();

	[DllImport("comctl32.dll", CharSet = CharSet.Auto, ExactSpelling = false)]
	public static extern bool ImageList_DragEnter(IntPtr hwndLock, int x, int y);

	[DllImport("comctl32.dll", CharSet = CharSet.Auto, ExactSpelling = false)]
	public static extern bool ImageList_DragLeave(IntPtr hwndLock);

	[DllImport("comctl32.dll", CharSet = CharSet.Auto, ExactSpelling = false)]
	public static extern bool ImageList_DragShowNolock(bool show);

	/// <summary>
	/// Runs once, before the first call to any of the imports.
	/// </summary>
	static ImageListNative()
	{
		InitCommonControls();
	}
}
public sealed class GridForm : Form
{
	private IContainer components;

	private GroupBox groupBox;

	private SourceGrid.Grid grid;

	private FenleLin.ECUGuiCtrl.LinkedOutputSelectControl settingSelector;

	public GridForm()
	{
		InitializeComponent();
	}

	protected override void Dispose(bool disposing)
	{
		if (disposing && components != null)
		{
			components.Dispose();
		}
		base.Dispose(disposing);
	}

	/// <summary>
	/// The grid sits inside the group box, and the selector sits at the form's top-left, above the
	/// group box.
	/// </summary>
	private void InitializeComponent()
	{
		ComponentResourceManager componentResourceManager = new ComponentResourceManager(typeof(GridForm));
		groupBox = new GroupBox();
		grid = new SourceGrid.Grid();
		settingSelector = new FenleLin.ECUGuiCtrl.LinkedOutputSelectControl();
		groupBox.SuspendLayout();
		SuspendLayout();
		groupBox.Controls.Add(grid);
		groupBox.Location = new Point(12, 106);
		groupBox.Name = StringLookup.GetString(-766053705);
		groupBox.Size = new Size(654, 175);
		groupBox.TabIndex = 0;
		groupBox.TabStop = false;
		groupBox.Text = StringLookup.GetString(-766053561);
		grid.EnableSort = true;
		grid.Location = new Point(6, 81);
		grid.Name = StringLookup.GetString(-765994521);
		grid.OptimizeMode = SourceGrid.CellOptimizeMode.ForRows;
		grid.SelectionMode = SourceGrid.GridSelectionMode.Row;
		grid.Size = new Size(642, 26);
		grid.TabIndex = 0;
		grid.TabStop = true;
		grid.ToolTipText = string.Empty;
		settingSelector.BackColor = Color.Transparent;
		settingSelector.Location = new Point(0, 0);
		settingSelector.Name = StringLookup.GetString(-766053548);
		settingSelector.SelectedOutputFunction = 0;
		settingSelector.Size = new Size(300, 20);
		settingSelector.TabIndex = 0;
		AutoScaleDimensions = new SizeF(6f, 13f);
		AutoScaleMode = AutoScaleMode.Font;
		base.ClientSize = new Size(798, 463);
		base.Controls.Add(settingSelector);
		base.Controls.Add(groupBox);
		base.Name = StringLookup.GetString(-766053515);
		Text = StringLookup.GetString(-766053515);
		groupBox.ResumeLayout(performLayout: false);
		ResumeLayout(performLayout: false);
	}
}
public sealed class Crc32
{
	/// <summary>
	/// Sixteen entries indexed by the top 4 bits of the running value, so each 32-bit word is
	/// processed four bits at a time.
	/// </summary>
	private static uint[] table = new uint[16]
	{
		0x00000000u, 0x04C11DB7u, 0x09823B6Eu, 0x0D4326D9u, 0x130476DCu, 0x17C56B6Bu, 0x1A864DB2u, 0x1E475005u,
		0x2608EDB8u, 0x22C9F00Fu, 0x2F8AD6D6u, 0x2B4BCB61u, 0x350C9B64u, 0x31CD86D3u, 0x3C8EA00Au, 0x384FBDBDu
	};

	/// <summary>
	/// Copies the range into a zero-based array and hashes that; Array.Copy throws if the range is
	/// outside buffer.
	/// </summary>
	public static uint Compute(byte[] buffer, int offset, int length)
	{
		byte[] copy = new byte[length];
		Array.Copy(buffer, offset, copy, 0, length);
		return Compute(copy, length);
	}

	/// <summary>
	/// Starts from all ones and applies no final inversion, so an empty input returns 0xFFFFFFFF.
	/// Words are read with BitConverter in the machine's byte order. A trailing partial word is
	/// zero-padded. Example: 6 bytes give one full word, then a tail of bytes 4 and 5 followed by
	/// two zeros.
	/// </summary>
	public static uint Compute(byte[] value, int size)
	{
		uint crc = uint.MaxValue;
		for (int i = 0; i < size / 4; i++)
		{
			crc = UpdateWord(BitConverter.ToUInt32(value, i * 4), crc);
		}
		int remainder = size % 4;
		if (remainder != 0)
		{
			byte[] tail = new byte[4];
			int start = size / 4 * 4;
			for (int j = 0; j < 4; j++)
			{
				if (remainder > j)
				{
					tail[j] = value[start + j];
				}
				else
				{
					tail[j] = 0;
				}
			}
			crc = UpdateWord(BitConverter.ToUInt32(tail, 0), crc);
		}
		return crc;
	}

	/// <summary>
	/// XORs the word into the running value, then shifts out eight 4-bit groups (32 bits), folding
	/// in a table entry for each.
	/// </summary>
	private static uint UpdateWord(uint value, uint crc)
	{
		crc ^= value;
		for (int i = 0; i < 8; i++)
		{
			crc = (crc << 4) ^ table[crc >> 28];
		}
		return crc;
	}
}
