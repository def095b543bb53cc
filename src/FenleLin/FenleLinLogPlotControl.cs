/*
 * Draws logged channel data as line plots in stacked plot areas, with a scroll bar for the marker
 * position, a vertical cursor with per-channel value and name labels, time stamps, and an optional
 * dotted overlay from a second log file. Data is read from the ILogPlotDataHandler set through
 * LogDataHandler. Mouse, arrow keys and a 100 ms drag timer move markerPt or fileCompareOffset,
 * push marker values into freezeFrameHandler through UpdateFreezeFrameData, and invalidate.
 * OnPaint then derives firstPt from markerPt and StepSize. CalcPlotAreas caches plotAreas, both
 * scroll rectangles and hitTestArea, so it must run again after the area count, the size or the
 * compare file changes.
 */
using FenleLin.Dialogs;
using System.Drawing;
using System;
using System.Linq;
using System.Windows.Forms;
using System.Collections.Generic;
using System.IO;
using System.ComponentModel;
using System.Drawing.Drawing2D;
using FenleLin.Controls;
using FenleLin.Helpers;
using FenleLin.Misc;

namespace FenleLin
{
	public partial class FenleLinLogPlotControl : UserControl
	{
		int plotAreaCount;
		/// <summary>
		/// The setter rebuilds the plot rectangles at once, so a new count is laid out for the next
		/// paint without a separate CalcPlotAreas call.
		/// </summary>
		public int PlotAreaCount
		{
			get
			{
				return plotAreaCount;
			}
			set
			{
				plotAreaCount = value;
				CalcPlotAreas();
			}
		}

		/// <summary>
		/// Each LogPlotSeries pairs a data channel index (DataIndex) with the area it is drawn in
		/// (PlotArea). Several series can share an area, and one channel can appear in several
		/// areas.
		/// </summary>
		List<LogPlotSeries> plotChannels = new List<LogPlotSeries>();

		/// <summary>
		/// Hidden from the designer and its serialization because the list is built at runtime.
		/// </summary>
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public List<LogPlotSeries> PlotChannels
		{
			get
			{
				return plotChannels;
			}
			set
			{
				plotChannels = value;
			}
		}

		/// <summary>
		/// Thirteen line colors, assigned in OnPaint either in list order or by channel index
		/// modulo the list size.
		/// </summary>
		List<Color> colorList = new List<Color>();

		/// <summary>
		/// Second log drawn dotted over the first; null means no compare file. Its frame index is
		/// the primary index plus fileCompareOffset. With offset 3, primary frame 10 is drawn
		/// against compare frame 13.
		/// </summary>
		FilePlotLogHandler compareFileDataLogHandler = null;
		int fileCompareOffset = 0;

		public FenleLinLogPlotControl()
		{
			InitializeComponent();
			// UserPaint with AllPaintingInWmPaint and OptimizedDoubleBuffer lets OnPaint draw the
			// whole surface without flicker, and ResizeRedraw repaints after every size change.
			SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);

			// StepSize is the horizontal distance in pixels between consecutive samples, so 4
			// gives 4 px per sample.
			StepSize = 4;
			PlotAreaCount = 2;

			FrameColor = Color.Gray;
			PlotAreaColor = Color.Transparent;

			colorList.Add(Color.FromArgb(207, 0, 0));
			colorList.Add(Color.FromArgb(0, 207, 138));
			colorList.Add(Color.FromArgb(165, 0, 207));
			colorList.Add(Color.FromArgb(207, 110, 0));
			colorList.Add(Color.FromArgb(0, 193, 207));
			colorList.Add(Color.FromArgb(207, 0, 138));
			colorList.Add(Color.FromArgb(207, 165, 0));
			colorList.Add(Color.FromArgb(0, 138, 207));
			colorList.Add(Color.FromArgb(207, 0, 55));
			colorList.Add(Color.FromArgb(193, 207, 0));
			colorList.Add(Color.FromArgb(0, 83, 207));
			colorList.Add(Color.FromArgb(83, 207, 0));
			colorList.Add(Color.FromArgb(0, 28, 207));

			// Default layout with two channels in area 0 and two in area 1. No handler is set yet,
			// so these are not checked with IsChValid.
			plotChannels.Add(new LogPlotSeries(61, 0));
			plotChannels.Add(new LogPlotSeries(21, 0));

			plotChannels.Add(new LogPlotSeries(19, 1));
			plotChannels.Add(new LogPlotSeries(20, 1));

			// The timer runs for the control's whole life, and its tick does nothing unless a drag
			// in a plot area has set enableDragTimer.
			mouseDragTimer.Interval = 100;
			mouseDragTimer.Tick += new EventHandler(MouseDragTimer);
			mouseDragTimer.Enabled = true;
		}

		/// <summary>
		/// Walks the list backwards so removing an entry never shifts an entry that has not been
		/// visited yet.
		/// </summary>
		void ClearPlotChannelsForArea(int area)
		{
			int counter = plotChannels.Count;
			while (counter-- != 0)
			{
				if (plotChannels[counter].PlotArea == area)
				{
					plotChannels.Remove(plotChannels[counter]);
				}
			}
		}

		/// <summary>
		/// Replaces the series of one area with chList. The old entries are removed back to front,
		/// and channels that the handler rejects through IsChValid are skipped. logDataHandler must
		/// be set before a non-empty list is passed.
		/// </summary>
		public void SetChannelListForPlotAreaNr(List<int> chList, int plotAreaNr)
		{
			var counter = plotChannels.Count;
			while (counter-- > 0)
			{
				if (plotChannels[counter].PlotArea == plotAreaNr)
				{
					plotChannels.Remove(plotChannels[counter]);
				}
			}

			foreach (int ch in chList)
			{
				if (logDataHandler.IsChValid(ch))
				{
					plotChannels.Add(new LogPlotSeries(ch, plotAreaNr));
				}
			}
		}

		/// <summary>
		/// Returns the DataIndex values of the area in plotChannels order. Duplicates are kept, and
		/// an unused area gives an empty list.
		/// </summary>
		public List<int> GetChannelListForPlotAreaNr(int plotAreaNr)
		{
			List<int> channellist = new List<int>();

			foreach (LogPlotSeries plotchannel in plotChannels)
			{
				if (plotchannel.PlotArea == plotAreaNr)
				{
					channellist.Add(plotchannel.DataIndex);
				}
			}

			return channellist;
		}

		ILogPlotDataHandler logDataHandler = null;

		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public ILogPlotDataHandler LogDataHandler
		{
			get
			{
				return logDataHandler;
			}
			set
			{
				// Null assignments are ignored, so the handler can be replaced but never cleared
				// through this property.
				if (value == null)
					return;

				logDataHandler = value;

			}
		}

		/// <summary>
		/// ChannelSetupNames and ChannelSetupCH are parallel lists: the preset name at index i
		/// belongs to the channel list at index i. Entries are added and removed in pairs.
		/// </summary>
		public List<string> ChannelSetupNames = new List<string>();
		public List<List<int>> ChannelSetupCH = new List<List<int>>();

		/// <summary>
		/// When true, the live button reads "Not connected", and clicking it does not toggle pause.
		/// </summary>
		public bool DisablePauseButton { get; set; }

		/// <summary>
		/// While true, OnPaint moves the marker to the last sample on every paint, and the freeze
		/// frame is marked invalid.
		/// </summary>
		bool followLatestData = true;

		public bool FollowLatestData
		{
			get
			{
				return followLatestData;
			}
			set
			{
				followLatestData = value;
			}
		}

		/// <summary>
		/// Index of the leftmost drawn sample. OnPaint recomputes it, and the mouse handlers read
		/// it to turn an x position into a sample index.
		/// </summary>
		int firstPt = 0;

		private int stepSize;
		/// <summary>
		/// The zoom menu sets this to 1, 2, 4, 8, 16 or 32.
		/// </summary>
		public int StepSize
		{
			get { return stepSize; }

			set { stepSize = value; }
		}

		/// <summary>
		/// Receives every channel's value at the marker while paused, and receives the change
		/// requests sent by OnKeyDown.
		/// </summary>
		public FenleLin.ECUCom.ECUFreezeFrameDataHandler freezeFrameHandler = null;

		Color frameColor;
		public Color FrameColor
		{
			get { return frameColor; }

			set { frameColor = value; }
		}

		Color plotAreaColor;
		public Color PlotAreaColor
		{
			get { return plotAreaColor; }

			set { plotAreaColor = value; }
		}

		Font plotValueFont = new Font("Verdana", 8);
		Font plotNameFont = new Font("Verdana", 8, FontStyle.Bold);

		/// <summary>
		/// Only schedules a repaint. All layout and scaling is recomputed in OnPaint from the
		/// handler's current data.
		/// </summary>
		public void NewDataAdded()
		{
			this.Invalidate();
		}

		/// <summary>
		/// Sample index under the cursor. Clicks can set it out of range, and OnPaint and
		/// MouseDragTimer bring it back to 0 .. length-1.
		/// </summary>
		int markerPt = 0;

		List<Rectangle> plotAreas = new List<Rectangle>();
		Rectangle scrollRect;
		Rectangle compareScrollRect;

		public string CompareLogFileName = "";

		/// <summary>
		/// Bounds of the live/pause button, used to hit-test presses. OnPaint sets it only when the
		/// handler supports real-time data, and it starts as an empty rectangle.
		/// </summary>
		Rectangle liveTextRect = new Rectangle(0, 0, 0, 0);

		/// <summary>
		/// Index of the area that was right-clicked; the context-menu handlers act on this area.
		/// </summary>
		int lastMenuPlotArea = 0;

		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);
			CalcPlotAreas();
		}

		/// <summary>
		/// Lays out the areas top to bottom below the scroll bars with 5 px gaps. For a 300 px high
		/// client with two areas and no compare file: (300-6-18-8-5)/2 - 5 = 126, so the areas sit
		/// at y=18 and y=149.
		/// </summary>
		void CalcPlotAreas()
		{
			plotAreas.Clear();

			scrollRect = new Rectangle(
				5, 5,
				this.ClientRectangle.Width - 12, 8);

			int borderMarg = 0;
			// A compare file adds a second scroll bar at y=19 and pushes every area 13 px lower.
			// With the example above the areas become 120 px high, at y=31 and y=156.
			if (compareFileDataLogHandler == null)
			{
				compareScrollRect = new Rectangle(
					0, 0, 0, 0);
			}
			else
			{
				compareScrollRect = new Rectangle(
					5, 19,
					this.ClientRectangle.Width - 12, 8);
				borderMarg += 13;
			}

			for (int plotNr = 0; plotNr < PlotAreaCount; plotNr++)
			{
				int plotHeight = (this.ClientRectangle.Height - 6 - 18 - 8 - 5 - borderMarg) / PlotAreaCount - 5;
				Rectangle newAreaRect = new Rectangle(
					5, 18 + borderMarg + plotNr * (plotHeight + 5),
					this.ClientRectangle.Width - 12, plotHeight);
				plotAreas.Add(newAreaRect);
			}

			// Starts at y=18, so it also covers the compare scroll bar. MouseClickMoveHandler
			// therefore tests compareScrollRect before this rectangle. Its x and width match
			// scrollRect, which lets one fraction serve both.
			hitTestArea = new Rectangle(
				5, 18,
				this.ClientRectangle.Width - 12, this.ClientRectangle.Height - 12);
		}

		/// <summary>
		/// In live mode it only marks the freeze frame invalid and signals. When paused, it copies
		/// the value of every channel at markerPt into the freeze frame, clamping the frame to the
		/// last sample, then signals. The paused branch needs logDataHandler set.
		/// </summary>
		public void UpdateFreezeFrameData()
		{
			if (freezeFrameHandler == null)
				return;

			if (FollowLatestData)
			{
				freezeFrameHandler.FreezeFrameValid = false;
				freezeFrameHandler.SendUpdateEvent();
			}
			else
			{
				freezeFrameHandler.FreezeFrameValid = true;
				var channels = logDataHandler.GetAllChannels();
				var frameNr = markerPt;
				if (frameNr >= logDataHandler.GetDataLength())
					frameNr = logDataHandler.GetDataLength() - 1;

				foreach (var item in channels)
				{
					freezeFrameHandler.SetValue(
						item,
						logDataHandler.GetDataValue(item, frameNr));
				}

				freezeFrameHandler.SendUpdateEvent();
			}
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			// The whole client area is filled with FrameColor before base.OnPaint, so Paint
			// subscribers draw on top of it.
			Brush drawbrush = new SolidBrush(FrameColor);
			e.Graphics.FillRectangle(drawbrush, this.ClientRectangle);
			drawbrush.Dispose();

			base.OnPaint(e);

			e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;

			// Colors are reassigned on every paint. In sequential mode they follow list position
			// and wrap after 13. In fixed mode they follow the channel, so channel 21 always gets
			// entry 21 % 13 = 8.
			var seqcolorCounter = 0;
			foreach (var channel in plotChannels)
			{
				var plotCh = channel as LogPlotSeries;
				if (SeqColor)
				{
					plotCh.LineColor = colorList[seqcolorCounter++];
					if (!(seqcolorCounter < colorList.Count))
						seqcolorCounter = 0;
				}
				else
				{
					plotCh.LineColor = colorList[plotCh.DataIndex % colorList.Count];
				}

			}

			Brush textbrush = new SolidBrush(ForeColor);
			Pen pen = new Pen(ForeColor);

			Brush areabrush = new SolidBrush(PlotAreaColor);
			foreach (Rectangle plotArea in plotAreas)
			{
				Rectangle curArea = plotArea;
				e.Graphics.FillRectangle(areabrush, curArea);
				// The outline is offset by -1 and enlarged by +1 so it runs just outside the
				// filled area.
				e.Graphics.DrawRectangle(pen, curArea.X - 1, curArea.Y - 1, curArea.Width + 1, curArea.Height + 1);
			}


			// Without a handler only the empty frames are drawn.
			if (logDataHandler == null)
				return;

			// With no samples, each area shows "No data", and nothing that depends on markerPt is
			// drawn.
			if (logDataHandler.GetDataLength() == 0)
			{
				Font createFont = new Font("Verdana", 14);
				foreach (Rectangle plotArea in plotAreas)
				{
					Rectangle curArea = plotArea;
					StringFormat stringFormat = new StringFormat();
					stringFormat.LineAlignment = StringAlignment.Center;
					stringFormat.Alignment = StringAlignment.Center;
					e.Graphics.DrawString("No data", createFont, textbrush, curArea, stringFormat);
				}
				createFont.Dispose();
				return;
			}

			// Live mode pins the marker to the newest sample before any layout is derived from it.
			if (FollowLatestData)
				markerPt = logDataHandler.GetDataLength() - 1;


			e.Graphics.FillRectangle(areabrush, scrollRect);
			e.Graphics.DrawRectangle(pen, scrollRect);

			if (compareFileDataLogHandler != null)
			{
				e.Graphics.FillRectangle(areabrush, compareScrollRect);
				e.Graphics.DrawRectangle(pen, compareScrollRect);
			}


			// The thumb is 10 px wide and travels across the remaining width in proportion to
			// markerPt/length. With a 478 px travel, marker 99 of 200 samples gives 478*99/200 =
			// 236.
			int tbw = 10;
			int tbww = scrollRect.Width - tbw;
			int tbws = (tbww * markerPt) / logDataHandler.GetDataLength();
			e.Graphics.FillRectangle(textbrush, tbws + scrollRect.X, scrollRect.Y + 1, tbw, scrollRect.Height - 2);

			if (compareFileDataLogHandler != null)
			{
				// The compare offset runs from cmin = -(compareLen-10) to lmin = primaryLen-10,
				// and the thumb is drawn mirrored so that lmin sits at the left. With compareLen
				// 110 and primaryLen 210, offset 0 gives (0+100)/300, and the thumb sits at 0.667
				// of the travel.
				int cmin = -(compareFileDataLogHandler.GetDataLength() - 10);
				int lmin = logDataHandler.GetDataLength() - 10;
				tbww = compareScrollRect.Width - tbw;
				double drawpos = (1 - ((double)(fileCompareOffset - cmin) / (double)(lmin - cmin)));
				tbws = (int)(tbww * drawpos);
				e.Graphics.FillRectangle(textbrush, tbws + compareScrollRect.X, compareScrollRect.Y + 1, tbw, compareScrollRect.Height - 2);
			}
			// drawablepts is the number of samples that fit in the width (488/4 gives 122). The
			// window starts at 0 near the beginning or when everything fits. It centers the marker
			// when possible and otherwise ends at the last sample. With length 1000, marker 500
			// gives firstPt 439, and marker 950 gives 878.
			int drawablepts = (int)Math.Ceiling((double)plotAreas[0].Width / (double)StepSize);
			if (drawablepts / 2 >= markerPt || drawablepts >= logDataHandler.GetDataLength())
			{
				firstPt = 0;
			}
			else if (markerPt < (logDataHandler.GetDataLength() - 1 - (drawablepts / 2)))
			{
				firstPt = markerPt - (drawablepts / 2);
			}
			else
			{
				firstPt = logDataHandler.GetDataLength() - drawablepts;
			}

			// The marker is clamped after firstPt is chosen. The branches above already give a
			// usable firstPt for a marker past either end.
			if (markerPt >= logDataHandler.GetDataLength())
			{
				markerPt = logDataHandler.GetDataLength() - 1;
			}
			if (markerPt < 0)
			{
				markerPt = 0;
			}


			// A selection exists only when end > start. It is shaded in every area, clipped on the
			// left to firstPt and on the right to the last sample.
			if (selectionEndIndex > selectionStartIndex)
			{
				foreach (Rectangle plotArea in plotAreas)
				{
					Rectangle curArea = plotArea;
					var begin = Math.Max(firstPt, selectionStartIndex);
					var end = Math.Min(logDataHandler.GetDataLength() - 1, selectionEndIndex);
					var rect = new Rectangle((begin - firstPt) * StepSize + curArea.X, curArea.Top, (end - begin) * StepSize, curArea.Height);
					SolidBrush selectedBrush = new SolidBrush(Color.FromArgb(64, Color.LimeGreen));
					e.Graphics.FillRectangle(selectedBrush, rect);
					e.Graphics.DrawRectangle(Pens.Black, rect);
					selectedBrush.Dispose();
				}
			}

			foreach (LogPlotSeries plotItm in plotChannels)
			{
				LogPlotSeries plotCh = plotItm as LogPlotSeries;
				// Series whose area no longer exists are skipped rather than drawn.
				if (plotCh.PlotArea >= PlotAreaCount)
					continue;

				Rectangle curArea = plotAreas[plotCh.PlotArea];

				Point pt0 = new Point(0, 0);
				Point pt1 = new Point(0, 0);
				Point pt2 = new Point(0, 0);
				Point pt3 = new Point(0, 0);

				Pen linepen = new Pen(plotCh.LineColor, 1.5f);
				// The solid pen draws the primary trace, and the one-on, one-off dash pattern
				// draws the compare trace.
				Pen linepen2 = new Pen(plotCh.LineColor, 1.5f);
				linepen2.DashPattern = new float[] { 1, 1 };
				for (int i = 0; i < drawablepts; i++)
				{
					//prepare für vergleichsdaten
					var compareDataAvail = false;
					pt0.X = i * StepSize + curArea.X;
					pt2.X = pt0.X;

					var curDataIndex = i + firstPt;
					if (curDataIndex >= logDataHandler.GetDataLength())
					{
						break;
					}

					var compareValue = 0.0;

					// The min and max are merged with the compare file's range for the same
					// channel, so both traces share one vertical scale.
					var minValue = logDataHandler.GetMinValue(plotCh.DataIndex);
					var maxValue = logDataHandler.GetMaxValue(plotCh.DataIndex);
					if (compareFileDataLogHandler != null)
					{
						if (compareFileDataLogHandler.IsChValid(plotCh.DataIndex))
						{
							minValue = Math.Min(minValue, compareFileDataLogHandler.GetMinValue(plotCh.DataIndex));
							maxValue = Math.Max(maxValue, compareFileDataLogHandler.GetMaxValue(plotCh.DataIndex));
						}
					}

					double normVal;
					// A flat channel is drawn on the bottom edge. Otherwise the value is scaled to
					// 0..1. For example, min 0, max 200 and value 50 give 0.25, drawn a quarter of
					// the height above the bottom.
					if (minValue == maxValue)
					{
						normVal = 0.0;
					}
					else
					{
						normVal =
							(logDataHandler.GetDataValue(plotCh.DataIndex, curDataIndex) - minValue) /
							(maxValue - minValue);
					}

					if (compareFileDataLogHandler != null)
					{
						if (compareFileDataLogHandler.IsChValid(plotCh.DataIndex))
						{
							// The compare sample is the primary index shifted by
							// fileCompareOffset. Where this falls outside the compare data, no
							// dotted segment is drawn for that step.
							var chSecondIndex = curDataIndex + fileCompareOffset;
							if (chSecondIndex >= 0 && compareFileDataLogHandler.GetDataLength() > chSecondIndex)
							{
								compareDataAvail = true;
								if (minValue == maxValue)
								{
									compareValue = 0.0;
								}
								else
								{
									compareValue =
										(compareFileDataLogHandler.GetDataValue(plotCh.DataIndex, chSecondIndex) - minValue) /
										(maxValue - minValue);
								}
							}
						}
					}

					// Screen y grows downward, so the normalized value is inverted before it is
					// scaled into the area.
					pt0.Y = (int)((1 - normVal) * curArea.Height) + curArea.Y;
					pt2.Y = (int)((1 - compareValue) * curArea.Height) + curArea.Y;

					// The first sample only sets the start point; each later sample draws a
					// segment back to the previous point kept in pt1 and pt3.
					if (i != 0)
					{
						e.Graphics.DrawLine(linepen, pt0, pt1);
						if (compareDataAvail)
							e.Graphics.DrawLine(linepen2, pt2, pt3);
					}
					pt1 = pt0;
					pt3 = pt2;
				}
				linepen.Dispose();
				linepen2.Dispose();
			}


			// Cursor x position, shared by every area because all areas use the same horizontal
			// layout.
			int CursrXPos = (StepSize * (markerPt - firstPt)) + plotAreas[0].X;

			int plotAreaCounter = 0;
			foreach (Rectangle plotArea in plotAreas)
			{
				Rectangle curArea = plotArea;

				e.Graphics.DrawLine(Pens.Turquoise, CursrXPos, curArea.Y, CursrXPos, curArea.Bottom - 1);


				valuesToDrawHelper valHelper = new valuesToDrawHelper();
				// Labels are grouped. Each group (field row) stacks as many 14 px lines (field
				// col) as fit in half the area height: 126/2/14 = 4.
				valHelper.itemsPerRow = curArea.Height / 2 / 14;
				for (int i = 0; i < plotChannels.Count; i++)
				{
					LogPlotSeries plotCh = plotChannels[i] as LogPlotSeries;
					if (plotCh.PlotArea != plotAreaCounter)
						continue;

					string strVal = logDataHandler.GetDataValueString(plotCh.DataIndex, markerPt);
					string strName = logDataHandler.GetChName(plotCh.DataIndex);
					if (compareFileDataLogHandler != null)
					{
						if (compareFileDataLogHandler.IsChValid(plotCh.DataIndex))
						{
							var chSecondIndex = markerPt + fileCompareOffset;
							if (chSecondIndex >= 0 && compareFileDataLogHandler.GetDataLength() > chSecondIndex)
							{
								strVal += " (" + compareFileDataLogHandler.GetDataValueString(plotCh.DataIndex, chSecondIndex) + ")";
							}
						}
					}
					var valWidth = (int)e.Graphics.MeasureString(strVal, plotValueFont).Width;
					var nameWidth = (int)Math.Round(e.Graphics.MeasureString(strName, plotNameFont).Width);
					valHelper.AddItem(strName, strVal, nameWidth, valWidth, plotCh.LineColor);
				}

				// rowCounter has already moved on to an empty group when the last group was
				// exactly filled, so the decrement makes rowCounter equal the number of groups.
				// With no items it becomes 0.
				if (valHelper.itemsOnRowCounter == 0)
				{
					valHelper.rowCounter--;
				}

				for (int i = 0; i < valHelper.itemList.Count; i++)
				{
					// Group numbers are reversed to 1..rowCounter, so the first group added gets
					// the highest number. All items are converted before the drawing loop reads
					// them.
					valHelper.itemList[i].row = valHelper.rowCounter - valHelper.itemList[i].row;
				}

				foreach (valuesToDrawHelper.valuesToDrawStoreHelper itdl in valHelper.itemList)
				{
					Brush brush = new SolidBrush(itdl.color);
					// Names are right-aligned at the area's top right, with 5 px between groups,
					// and the first group sits at the right edge. With 2 groups, group 2 uses
					// Right-5-nameWidth, and group 1 also subtracts group 2's widest name and 5
					// more.
					int px = curArea.Right - valHelper.getNameTotalWidth(itdl.row + 1) - ((valHelper.rowCounter - itdl.row + 1) * 5) - itdl.nameWidth;
					int py = (itdl.col * 14) + curArea.Top + 2;

					int px2 = 0;
					// Values are stacked so that each group's last line ends at the bottom of the
					// area.
					int py2 = (itdl.col * 14) + curArea.Bottom - (valHelper.getRowCountInCol(itdl.row) * 14);
					// Past one third of the width, values are laid out leftward from the cursor,
					// with the first group touching it. Otherwise they are laid out rightward,
					// each shifted by the widths of the lower-numbered groups.
					if (CursrXPos > (this.ClientRectangle.Width * 0.33))
					{
						px2 = CursrXPos - valHelper.getValueTotalWidth(itdl.row + 1) - ((valHelper.rowCounter - itdl.row) * 5) - itdl.valWidth - 2;
					}
					else
					{
						px2 = CursrXPos + 1 + valHelper.getValueBelowWidth(itdl.row) + (itdl.row * 5);
					}

					e.Graphics.DrawString(itdl.name, plotNameFont, brush, px, py);
					e.Graphics.DrawString(itdl.val, plotValueFont, brush, px2, py2);
					brush.Dispose();
				}
				plotAreaCounter++;
			}


			// An empty time stamp from the handler suppresses the matching marker.
			string firstTimeStamp = logDataHandler.GetTimestamp(firstPt);
			string lastTimeStamp = logDataHandler.GetTimestamp(firstPt + drawablepts - 1);
			string markerTimeStamp = logDataHandler.GetTimestamp(markerPt);

			if (firstTimeStamp != "")
			{
				// The left and right edge stamps are drawn only when the cursor is more than 120
				// px away, which keeps them from colliding with the cursor's own stamp.
				if (CursrXPos > 120)
					DrawTimeMarker(e.Graphics,
						new Point(plotAreas[0].Left, plotAreas[plotAreas.Count - 1].Bottom),
						firstTimeStamp, false);
			}

			if (lastTimeStamp != "")
			{
				if (this.Width - CursrXPos > 120)
					DrawTimeMarker(e.Graphics,
						new Point(plotAreas[0].Right, plotAreas[plotAreas.Count - 1].Bottom),
						lastTimeStamp, true);
			}

			if (markerTimeStamp != "")
			{
				// Uses the same one-third threshold as the value labels, so the marker stamp
				// extends toward the side with more room.
				if (CursrXPos > (this.ClientRectangle.Width * 0.33))
				{
					DrawTimeMarker(e.Graphics,
						new Point(CursrXPos, plotAreas[plotAreas.Count - 1].Bottom),
						markerTimeStamp, true);
				}
				else
				{
					DrawTimeMarker(e.Graphics,
						new Point(CursrXPos, plotAreas[plotAreas.Count - 1].Bottom),
						markerTimeStamp, false);
				}
			}

			// The play/pause button appears only for real-time-capable handlers. The "Not
			// connected" text needs a 95 px box instead of 60.
			if (logDataHandler.SupportRTData())
			{
				if (DisablePauseButton)
				{
					liveTextRect = new Rectangle(plotAreas[0].Left + 5, plotAreas[0].Top + 5, 95, 18);
					DrawPlayPauseButton(e.Graphics, liveTextRect, "Not connected");
				}
				else if (FollowLatestData)
				{
					liveTextRect = new Rectangle(plotAreas[0].Left + 5, plotAreas[0].Top + 5, 60, 18);
					DrawPlayPauseButton(e.Graphics, liveTextRect, "Live");
				}
				else
				{
					liveTextRect = new Rectangle(plotAreas[0].Left + 5, plotAreas[0].Top + 5, 60, 18);
					DrawPlayPauseButton(e.Graphics, liveTextRect, "Paused");
				}
			}

			textbrush.Dispose();
			pen.Dispose();
			areabrush.Dispose();
		}

		/// <summary>
		/// Builds a rounded rectangle from four corner arcs of diameter 6; GraphicsPath joins
		/// consecutive arcs with straight edges. The fill color follows the same precedence as the
		/// text chosen in OnPaint: disabled, then live, then paused.
		/// </summary>
		void DrawPlayPauseButton(Graphics graphics, Rectangle borderRect, string strText)
		{
			Brush pbTextbrush = new SolidBrush(this.ForeColor);
			Pen pbPen = new Pen(this.ForeColor);

			GraphicsPath gp = new GraphicsPath();
			int R = 6;
			gp.AddArc(borderRect.X + borderRect.Width - R, borderRect.Y, R, R, 270, 90);
			gp.AddArc(borderRect.X + borderRect.Width - R, borderRect.Y + borderRect.Height - R, R, R, 0, 90);
			gp.AddArc(borderRect.X, borderRect.Y + borderRect.Height - R, R, R, 90, 90);
			gp.AddArc(borderRect.X, borderRect.Y, R, R, 180, 90);
			gp.CloseFigure();

			if (DisablePauseButton)
			{
				var pbAreaBrush = new SolidBrush(Color.FromArgb(100, Color.Yellow));
				graphics.FillPath(pbAreaBrush, gp);
				pbAreaBrush.Dispose();
			}
			else if (FollowLatestData)
			{
				var pbAreaBrush = new SolidBrush(Color.FromArgb(100, Color.Green));
				graphics.FillPath(pbAreaBrush, gp);
				pbAreaBrush.Dispose();
			}
			else
			{
				var pbAreaBrush = new SolidBrush(Color.FromArgb(100, Color.Red));
				graphics.FillPath(pbAreaBrush, gp);
				pbAreaBrush.Dispose();
			}
			graphics.DrawPath(pbPen, gp);

			StringFormat stringFormat = new StringFormat();
			stringFormat.Alignment = StringAlignment.Center;
			stringFormat.LineAlignment = StringAlignment.Center;
			graphics.DrawString(strText, plotValueFont, pbTextbrush, borderRect, stringFormat);

			stringFormat.Dispose();

			pbTextbrush.Dispose();
			pbPen.Dispose();
			gp.Dispose();
		}

		void DrawTimeMarker(Graphics graphics, Point fromPoint, string strText, bool drawRight)
		{
			SizeF stringSize = graphics.MeasureString(strText, plotValueFont);

			Point p0 = fromPoint;
			p0.Y += 2;
			Point p1 = p0;
			p1.Y += 10;
			Point p2 = p1;
			if (drawRight)
				p2.X -= 5;
			else
				p2.X += 5;

			Rectangle textRect;
			if (drawRight)
				textRect = new Rectangle(p2.X - ((int)stringSize.Width) - 4,
					p2.Y - 7, ((int)stringSize.Width) + 4, 14);
			else
				textRect = new Rectangle(p2.X,
					p2.Y - 7, ((int)stringSize.Width) + 4, 14);

			Brush textbrush = new SolidBrush(this.ForeColor);
			Pen pen = new Pen(this.ForeColor);
			Brush tmBrush = new SolidBrush(PlotAreaColor);
			graphics.DrawLine(pen, p0, p1);
			graphics.DrawLine(pen, p1, p2);
			graphics.FillRectangle(tmBrush, textRect);
			graphics.DrawRectangle(pen, textRect);

			StringFormat stringFormat = new StringFormat();
			stringFormat.LineAlignment = StringAlignment.Center;
			stringFormat.Alignment = StringAlignment.Center;
			graphics.DrawString(strText, plotValueFont, textbrush, textRect, stringFormat);

			textbrush.Dispose();
			pen.Dispose();
			tmBrush.Dispose();
			stringFormat.Dispose();
		}


		Rectangle hitTestArea;

		Rectangle mouseLeftDownRect;
		/// <summary>
		/// Where the left button went down. Every later move is routed by the region containing
		/// this point, not the current one, so a drag started on a scroll bar keeps scrolling even
		/// when the pointer leaves it.
		/// </summary>
		Point mouseLeftDownPt;
		bool hasFirstSelectionClick = false;
		protected override void OnMouseUp(MouseEventArgs e)
		{
			// Releasing the button stops drag scrolling.
			enableDragTimer = false;
			base.OnMouseUp(e);
		}
		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
			if (e.Button == MouseButtons.Left)
			{
				MouseClickMoveHandler(e.Location, true);
			}
			else
			{
				// Movement without the left button also stops drag scrolling.
				enableDragTimer = false;
			}
		}
		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			if (e.Button == MouseButtons.Left)
			{
				mouseLeftDownPt = e.Location;
				MouseClickMoveHandler(mouseLeftDownPt, false);
			}
			else
			{
				enableDragTimer = false;
			}
		}

		/// <summary>
		/// valPos is the pointer's fraction across hitTestArea, clamped to 0..1. The regions are
		/// tested in order: live button, main scroll bar, compare scroll bar, plot area. That order
		/// matters because the compare bar lies inside hitTestArea.
		/// </summary>
		void MouseClickMoveHandler(Point mousePt, bool mouseMove)
		{
			double valPos = (double)(mousePt.X - hitTestArea.X) / hitTestArea.Width;
			bool startCont = false;
			if (valPos > 1)
				valPos = 1;
			if (0 > valPos)
				valPos = 0;

			// The live button reacts only to the press, not to drags, and toggles between
			// following and paused, telling the handler through SetPause.
			if (liveTextRect.Contains(mouseLeftDownPt))
			{
				if (mouseMove)
					return;

				if (!DisablePauseButton)
				{
					FollowLatestData = !FollowLatestData;
					NewDataAdded();
					if (!FollowLatestData)
					{
						logDataHandler.SetPause(true);
						UpdateFreezeFrameData();
					}
					else
					{
						logDataHandler.SetPause(false);
						UpdateFreezeFrameData();
					}
				}
			}
			else if (scrollRect.Contains(mouseLeftDownPt))
			{
				// Maps the fraction onto sample indexes: length 1000 at valPos 0.5 gives 499.
				int m = (int)((logDataHandler.GetDataLength() - 1) * valPos);
				markerPt = m;
				UpdateFreezeFrameData();
				this.Invalidate();
			}
			else if (compareScrollRect.Contains(mouseLeftDownPt))
			{
				// Inverse of the compare-thumb mapping in OnPaint. With cmin -100 and lmin 200,
				// valPos 0.25 gives 0.75*300 - 100 = 125.
				int cmin = -(compareFileDataLogHandler.GetDataLength() - 10);
				int lmin = logDataHandler.GetDataLength() - 10;
				fileCompareOffset = (int)(((1 - valPos) * (lmin - cmin)) + cmin);
				this.Invalidate();
			}
			else if (hitTestArea.Contains(mouseLeftDownPt))
			{
				// With Shift held, the first click sets both ends of the selection. Later clicks
				// move the end nearer the click: with start 100 and end 200, a click at 160 lies
				// beyond the midpoint 150 and becomes the new end.
				if ((Control.ModifierKeys & Keys.Shift) != 0)
				{
					int newSelection = (int)Math.Round((hitTestArea.Width * valPos) / StepSize) + firstPt;
					if (!hasFirstSelectionClick)
					{
						hasFirstSelectionClick = true;
						selectionStartIndex = newSelection;
						selectionEndIndex = newSelection;
					}
					else
					{
						if (newSelection > selectionStartIndex + (selectionEndIndex - selectionStartIndex) / 2)
							selectionEndIndex = newSelection;
						else
							selectionStartIndex = newSelection;
					}
					UpdateFreezeFrameData();
					this.Invalidate();
				}
				else
				{
					if (mouseMove)
					{
						// Dragging stores a speed rather than a position: 40 px right at StepSize
						// 4 gives +10 samples per timer tick. Drags shorter than StepSize truncate
						// to 0.
						dragStepSize = (mousePt.X - mouseLeftDownPt.X) / StepSize;
						startCont = true;
					}
					else
					{
						// A plain press moves the marker to the clicked sample. In live mode
						// OnPaint moves it back to the newest sample on the next paint.
						int m = (int)Math.Round((hitTestArea.Width * valPos) / StepSize) + firstPt;
						markerPt = m;
						UpdateFreezeFrameData();
						this.Invalidate();
					}
				}
			}
			// Only a drag inside a plot area without Shift leaves the timer enabled; every other
			// path turns it off.
			enableDragTimer = startCont;
		}

		System.Windows.Forms.Timer mouseDragTimer = new System.Windows.Forms.Timer();
		int dragStepSize = 0;
		bool enableDragTimer = false;

		protected override void OnMouseDoubleClick(MouseEventArgs e)
		{
			// A double-click clears the selection and resets the shift-click sequence.
			hasFirstSelectionClick = false;
			selectionStartIndex = 0;
			selectionEndIndex = 0;
			this.Invalidate();
			base.OnMouseDoubleClick(e);
		}

		int selectionStartIndex = 0;
		int selectionEndIndex = 0;
		bool shiftDown = false;

		/// <summary>
		/// Left and Right move by 1, or by 5 with Shift. With Ctrl and a compare file they move the
		/// compare offset instead. The offset is negated so the compare thumb moves in the arrow's
		/// direction, since the thumb is drawn mirrored. Returning true consumes the arrow before
		/// focus navigation sees it.
		/// </summary>
		protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
		{
			var shiftPressed = ((keyData & Keys.Shift) != 0);
			var ctrlPressed = ((keyData & Keys.Control) != 0);
			Keys key = keyData & Keys.KeyCode;
			int moveVal = 0;
			int stepVal = 1;
			if (shiftPressed)
				stepVal = 5;
			shiftDown = shiftPressed;
			if (key == Keys.Left)
			{
				moveVal = -stepVal;
			}
			if (key == Keys.Right)
			{
				moveVal = stepVal;
			}
			if (moveVal != 0)
			{
				if (ctrlPressed && compareFileDataLogHandler != null)
				{
					int cmin = -(compareFileDataLogHandler.GetDataLength() - 10);
					int lmin = logDataHandler.GetDataLength() - 10;
					moveVal = -moveVal;
					// Passes the new offset to MiscStatic.limitRange with the cmin..lmin bounds
					// used by the compare scroll bar.
					fileCompareOffset = MiscStatic.limitRange(moveVal + fileCompareOffset, cmin, lmin);
				}
				else
				{
					markerPt = MiscStatic.limitRange(moveVal + markerPt, 0, logDataHandler.GetDataLength() - 1);
				}

				UpdateFreezeFrameData();
				this.Invalidate();
				return true;
			}
			return false;
		}
		/// <summary>
		/// Q/W, PageUp/PageDown and the plus/minus keys send a change request of +1 or -1 (times 5
		/// with Shift) through freezeFrameHandler. SuppressKeyPress keeps them from producing a
		/// KeyPress.
		/// </summary>
		protected override void OnKeyDown(KeyEventArgs e)
		{

			if (e.KeyCode == Keys.Q
					 || e.KeyCode == Keys.W
					 || e.KeyCode == Keys.PageUp
					 || e.KeyCode == Keys.PageDown
					 || e.KeyCode == Keys.Add
					 || e.KeyCode == Keys.Subtract
					 || e.KeyCode == Keys.OemMinus
					 || e.KeyCode == Keys.Oemplus)
			{
				e.SuppressKeyPress = true;

				double setChangeValue = 1.0;
				if (e.KeyCode == Keys.W || e.KeyCode == Keys.PageUp || e.KeyCode == Keys.Add || e.KeyCode == Keys.Oemplus)
					setChangeValue = setChangeValue;
				else
					setChangeValue = -setChangeValue;

				if (e.Shift)
					setChangeValue *= 5;

				if (freezeFrameHandler != null)
				{
					freezeFrameHandler.ChangeRequestValue = setChangeValue;
					freezeFrameHandler.SendChangeRequestEvent();
				}
			}

			base.OnKeyDown(e);
		}

		/// <summary>
		/// On each 100 ms tick during a drag, the marker moves by dragStepSize and is clamped to
		/// the data range, so holding the button still keeps scrolling.
		/// </summary>
		private void MouseDragTimer(object sender, EventArgs e)
		{
			if (enableDragTimer)
			{
				int newIndex = markerPt + dragStepSize;
				if (newIndex >= logDataHandler.GetDataLength())
				{
					newIndex = logDataHandler.GetDataLength() - 1;
				}
				if (0 > newIndex)
					newIndex = 0;
				markerPt = newIndex;
				UpdateFreezeFrameData();
				this.Invalidate();
			}

		}

		bool seqColor = false;

		public bool SeqColor
		{
			get { return seqColor; }
			set { seqColor = value; }
		}

		/// <summary>
		/// The menu is built afresh on each right-click and only when the click lands inside a plot
		/// area, whose index is stored for the item handlers.
		/// </summary>
		protected override void OnMouseClick(MouseEventArgs e)
		{
			base.OnMouseClick(e);
			if (e.Button == MouseButtons.Right)
			{
				int plotAreaNrClicked = HitTestPlotArea(e.Location);
				if (plotAreaNrClicked != -1)
				{
					lastMenuPlotArea = plotAreaNrClicked;
					ContextMenuStrip myContextMenu = new ContextMenuStrip();

					ToolStripMenuItem menuAddItems = new ToolStripMenuItem("Select channels...");
					menuAddItems.Image = Properties.Resources.Plus_16;
					menuAddItems.Click += new System.EventHandler(DisplayAddDialog);
					myContextMenu.Items.Add(menuAddItems);

					var chSetupMenu = new ToolStripMenuItem("Channel presets");
					chSetupMenu.Image = Properties.Resources.Group_of_Questions_16;

					var chSetupItem_AddNew = new ToolStripMenuItem("Save current...");
					chSetupItem_AddNew.Click += new System.EventHandler(ChannelSetupAdd);
					chSetupMenu.DropDownItems.Add(chSetupItem_AddNew);

					foreach (var chSetup in ChannelSetupNames)
					{
						var chSetupItem = new ToolStripMenuItem(chSetup);

						var chSetupItem_toArea = new ToolStripMenuItem("Set channels to area");
						chSetupItem_toArea.Click += new System.EventHandler(ChannelSetupSetToArea);
						chSetupItem_toArea.Tag = chSetup;
						chSetupItem.DropDownItems.Add(chSetupItem_toArea);

						var chSetupItem_addArea = new ToolStripMenuItem("Add channels to area");
						chSetupItem_addArea.Click += new System.EventHandler(ChannelSetupAddToArea);
						chSetupItem_addArea.Tag = chSetup;
						chSetupItem.DropDownItems.Add(chSetupItem_addArea);

						var chSetupItem_newArea = new ToolStripMenuItem("Add to new area");
						chSetupItem_newArea.Click += new System.EventHandler(ChannelSetupNewArea);
						chSetupItem_newArea.Tag = chSetup;
						chSetupItem.DropDownItems.Add(chSetupItem_newArea);

						var chSetupItem_Del = new ToolStripMenuItem("Remove channel preset");
						chSetupItem_Del.Click += new System.EventHandler(ChannelSetupRemovePreset);
						chSetupItem_Del.Tag = chSetup;
						chSetupItem.DropDownItems.Add(chSetupItem_Del);

						chSetupMenu.DropDownItems.Add(chSetupItem);
					}

					myContextMenu.Items.Add(chSetupMenu);

					// Selection items appear only when the two selection ends differ.
					if (selectionStartIndex != selectionEndIndex)
					{
						var selecitonMenu = new ToolStripMenuItem("Selection");
						selecitonMenu.Image = Properties.Resources.Crop_16;

						var clearSelectionMenuEntry = new ToolStripMenuItem("Clear selection");
						clearSelectionMenuEntry.Click += new System.EventHandler(ClrSelMenuClick);
						selecitonMenu.DropDownItems.Add(clearSelectionMenuEntry);

						var autoTuneVEMenuEntry = new ToolStripMenuItem("Autotune VE");
						autoTuneVEMenuEntry.Click += new System.EventHandler(AutoTuneSelMenuClick);
						selecitonMenu.DropDownItems.Add(autoTuneVEMenuEntry);

						myContextMenu.Items.Add(selecitonMenu);
					}

					ToolStripMenuItem menuZoomItms = new ToolStripMenuItem("Zoom");

					menuZoomItms.Image = Properties.Resources.Zoom_In_16;

					int beginStepSizeMenu = 1;
					// Builds zoom items for 1, 2, 4, 8, 16 and 32 labeled "N x". ZoomMenuClick
					// parses the number back from that text, and the current StepSize is checked.
					for (int i = 0; i < 6; i++)
					{
						ToolStripMenuItem menuZoomItem = new ToolStripMenuItem(beginStepSizeMenu.ToString() + " x");
						if (StepSize == (beginStepSizeMenu))
						{
							menuZoomItem.Checked = true;
						}
						menuZoomItem.Click += new System.EventHandler(ZoomMenuClick);
						menuZoomItms.DropDownItems.Add(menuZoomItem);
						beginStepSizeMenu *= 2;
					}
					myContextMenu.Items.Add(menuZoomItms);

					var colorItms = new ToolStripMenuItem("Color");
					colorItms.Image = Properties.Resources.Border_Color_16;

					var fixedColorItm = new ToolStripMenuItem("Fixed");
					var seqColorItm = new ToolStripMenuItem("Sequential");

					if (!seqColor)
					{
						fixedColorItm.Checked = true;
						seqColorItm.Checked = false;
					}
					fixedColorItm.Click += (a, b) =>
					{
						seqColor = false;
						NewDataAdded();
					};

					colorItms.DropDownItems.Add(fixedColorItm);

					if (seqColor)
					{
						fixedColorItm.Checked = false;
						seqColorItm.Checked = true;
					}
					seqColorItm.Click += (a, b) =>
					{
						seqColor = true;
						NewDataAdded();
					};

					colorItms.DropDownItems.Add(seqColorItm);

					myContextMenu.Items.Add(colorItms);

					// Exact type comparison, so time-reference items are offered only for a
					// FilePlotLogHandler itself and not for derived types.
					if (logDataHandler.GetType() == typeof(FilePlotLogHandler))
					{
						var fileLogDataLogHandler = logDataHandler as FilePlotLogHandler;

						var timeRefItms = new ToolStripMenuItem("Time reference");
						timeRefItms.Image = Properties.Resources.Time_Span_16;

						var timeRefSrcMenu = new ToolStripMenuItem("Source");
						timeRefItms.DropDownItems.Add(timeRefSrcMenu);


						int[] chSources = new int[] { -1, 124, 69, 215, 216, 217, 260 };


						// Entry -1 is labeled "Index". Other source channels that the file does
						// not contain are left out. chSrc is declared inside the loop, so each
						// item's lambda captures its own value.
						for (int i = 0; i < chSources.Length; i++)
						{
							var chSrc = chSources[i];

							string displayName = "Index";
							if (chSrc != -1)
							{
								if (fileLogDataLogHandler.IsChValid(chSrc))
								{
									displayName = fileLogDataLogHandler.GetChName(chSrc);
								}
								else
								{
									continue;
								}
							}
							var menuTimeRefSrc = new ToolStripMenuItem(displayName);
							menuTimeRefSrc.Click += (e1, f1) =>
							{
								fileLogDataLogHandler.RefTimeDataItem = chSrc;
								NewDataAdded();
								fileLogDataLogHandler.AddCompareDataToLog();
							};
							if (chSrc == fileLogDataLogHandler.RefTimeDataItem)
								menuTimeRefSrc.Checked = true;
							timeRefSrcMenu.DropDownItems.Add(menuTimeRefSrc);
						}

						var menuTimeRefSet = new ToolStripMenuItem("Set time reference 0");
						menuTimeRefSet.Click += (e1, f1) =>
						{
							// Makes the frame under the marker the time reference point.
							fileLogDataLogHandler.RefTimeFrameNr = markerPt;
							NewDataAdded();
							fileLogDataLogHandler.AddCompareDataToLog();
						};
						timeRefItms.DropDownItems.Add(menuTimeRefSet);

						var menuTimeRefClear = new ToolStripMenuItem("Clear reference time");
						menuTimeRefClear.Click += (e1, f1) =>
						{
							fileLogDataLogHandler.RefTimeFrameNr = 0;
							NewDataAdded();
							fileLogDataLogHandler.AddCompareDataToLog();
						};
						timeRefItms.DropDownItems.Add(menuTimeRefClear);

						myContextMenu.Items.Add(timeRefItms);
					}

					ToolStripMenuItem menuAddArea = new ToolStripMenuItem("Add plot area");
					menuAddArea.Image = Properties.Resources.Add_Database_16;
					menuAddArea.Click += new System.EventHandler(AddPlotAreaMenuClick);
					myContextMenu.Items.Add(menuAddArea);

					ToolStripMenuItem menuRemoveArea = new ToolStripMenuItem("Remove plot area");
					menuRemoveArea.Image = Properties.Resources.Delete_Database_16;
					menuRemoveArea.Click += new System.EventHandler(RemovePlotAreaMenuClick);
					myContextMenu.Items.Add(menuRemoveArea);

					// Saving is offered only for the real-time handler, and comparing only for the
					// file handler.
					if (logDataHandler.GetType() == typeof(RealtimeDataPlotLogHandler))
					{
						ToolStripMenuItem savelogmenu = new ToolStripMenuItem("Save log-file (last 10 min)...");
						savelogmenu.Image = Properties.Resources.Save_16;
						savelogmenu.Click += new System.EventHandler(SaveLogMenuClick);
						myContextMenu.Items.Add(savelogmenu);
					}
					if (logDataHandler.GetType() == typeof(FilePlotLogHandler))
					{
						ToolStripMenuItem savelogmenu = new ToolStripMenuItem("Compare to another log-file...");
						savelogmenu.Image = Properties.Resources.Compare_16;
						savelogmenu.Click += new System.EventHandler(CompareLogMenuClick);
						myContextMenu.Items.Add(savelogmenu);
					}

					if (compareFileDataLogHandler != null)
					{
						ToolStripMenuItem removecomparelog = new ToolStripMenuItem("Close compare file");
						removecomparelog.Image = Properties.Resources.Minus_16;
						removecomparelog.Click += new System.EventHandler(CompareLogRemoveMenuClick);
						myContextMenu.Items.Add(removecomparelog);
					}

					myContextMenu.Show(this, new Point(e.X, e.Y));
				}
			}
		}

		/// <summary>
		/// Stores the channels of the right-clicked area under the entered name. Duplicate names
		/// are allowed; lookups and removal use the first match.
		/// </summary>
		void ChannelSetupAdd(object sender, EventArgs e)
		{
			var strlg = new StringDlg();
			strlg.Text = "Enter name";
			if (strlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
			{
				List<int> plotchs = new List<int>();
				foreach (LogPlotSeries plotchannel in plotChannels)
				{
					if (plotchannel.PlotArea == lastMenuPlotArea)
					{
						plotchs.Add(plotchannel.DataIndex);
					}
				}
				ChannelSetupCH.Add(plotchs);
				ChannelSetupNames.Add(strlg.TextVal);
			}
		}

		/// <summary>
		/// Appends the preset's channels without checking IsChValid or existing entries.
		/// </summary>
		void ChannelSetupAddToArea(object sender, System.EventArgs e)
		{
			List<int> channelsToAdd = ChannelSetupGetItemList(sender);

			foreach (var ch in channelsToAdd)
				plotChannels.Add(new LogPlotSeries(ch, lastMenuPlotArea));
			NewDataAdded();
		}

		/// <summary>
		/// Clears the right-clicked area first, so the preset replaces its channels.
		/// </summary>
		void ChannelSetupSetToArea(object sender, System.EventArgs e)
		{
			var counter = plotChannels.Count;
			while (counter-- > 0)
			{
				if (plotChannels[counter].PlotArea == lastMenuPlotArea)
				{
					plotChannels.Remove(plotChannels[counter]);
				}
			}
			ChannelSetupAddToArea(sender, e);
		}

		/// <summary>
		/// The PlotAreaCount setter already lays out the new area. lastMenuPlotArea is pointed at
		/// it before the channels are added.
		/// </summary>
		void ChannelSetupNewArea(object sender, EventArgs e)
		{
			PlotAreaCount += 1;
			CalcPlotAreas();
			lastMenuPlotArea = PlotAreaCount - 1;
			ChannelSetupAddToArea(sender, e);
		}

		/// <summary>
		/// Finds the preset named in the menu item's Tag and returns its stored list itself. An
		/// empty list is returned when nothing matches or the sender is not exactly a
		/// ToolStripMenuItem.
		/// </summary>
		List<int> ChannelSetupGetItemList(object sender)
		{
			if (sender.GetType() == typeof(ToolStripMenuItem))
			{
				var menuitm = sender as ToolStripMenuItem;
				var setupname = menuitm.Tag as string;

				for (int i = 0; i < ChannelSetupNames.Count; i++)
				{
					if (ChannelSetupNames[i] == setupname)
					{
						return ChannelSetupCH[i];
					}
				}
			}
			return new List<int>();
		}

		/// <summary>
		/// Removes the name and its channel list at the same index so the two lists stay paired.
		/// </summary>
		void ChannelSetupRemovePreset(object sender, System.EventArgs e)
		{
			if (sender.GetType() == typeof(ToolStripMenuItem))
			{
				var menuitm = sender as ToolStripMenuItem;
				var setupname = menuitm.Tag as string;

				for (var i = 0; i < ChannelSetupNames.Count; i++)
				{
					if (ChannelSetupNames[i] == setupname)
					{
						ChannelSetupNames.RemoveAt(i);
						ChannelSetupCH.RemoveAt(i);
						break;
					}
				}
			}
		}

		/// <summary>
		/// Lets the handler fill a two-level tree, then checks each leaf whose int Tag is a channel
		/// of the right-clicked area and expands its category. On OK the area's channels are
		/// replaced by the checked leaves in tree order.
		/// </summary>
		void DisplayAddDialog(object sender, EventArgs e)
		{
			SelectLogChannelsDialog newDataSourcesDlg = new SelectLogChannelsDialog();
			TriStateTreeView triTreeV = newDataSourcesDlg.TreeV;

			var curChselected = new List<int>();

			foreach (var plotitm in plotChannels)
			{
				var ploti = plotitm as LogPlotSeries;
				if (ploti.PlotArea == lastMenuPlotArea)
				{
					curChselected.Add(ploti.DataIndex);
				}
			}

			logDataHandler.FillChannelTreeView(ref triTreeV, curChselected);

			foreach (TreeNode categoryNode in triTreeV.Nodes)
			{
				foreach (TreeNode channelNode in categoryNode.Nodes)
				{
					if (channelNode.Tag != null)
					{
						if (channelNode.Tag.GetType() == typeof(int))
						{
							int index = (int)channelNode.Tag;
							foreach (var ch in plotChannels)
							{
								LogPlotSeries chl = ch as LogPlotSeries;
								if (chl.DataIndex == index && chl.PlotArea == lastMenuPlotArea)
								{
									channelNode.Checked = true;
									if (!categoryNode.IsExpanded)
										categoryNode.Expand();
									break;
								}
							}
						}
					}
				}
			}
			if (triTreeV.Nodes.Count != 0)
			{
				triTreeV.SelectedNode = triTreeV.Nodes[0];
			}
			newDataSourcesDlg.TreeV.Refresh();

			DialogResult result = newDataSourcesDlg.ShowDialog();
			if (result == DialogResult.OK)
			{
				ClearPlotChannelsForArea(lastMenuPlotArea);

				foreach (TreeNode categoryNode in triTreeV.Nodes)
				{
					foreach (TreeNode channelNode in categoryNode.Nodes)
					{
						if (channelNode.Tag != null && channelNode.Checked)
						{
							if (channelNode.Tag.GetType() == typeof(int))
							{
								int index = (int)channelNode.Tag;

								plotChannels.Add(new LogPlotSeries(index, lastMenuPlotArea));

							}
						}
					}
				}

				NewDataAdded();
			}
		}

		void ClrSelMenuClick(object sender, EventArgs e)
		{
			hasFirstSelectionClick = false;
			selectionStartIndex = 0;
			selectionEndIndex = 0;
			this.Invalidate();
		}

		public FenleLin.ECUCom.ECUAutoTune autoTuner = null;

		/// <summary>
		/// For every channel, copies the selected samples from selectionStartIndex up to, but not
		/// including, min(end, length) into the tuner, then runs it. Start 100 and end 150 give
		/// samples 100..149.
		/// </summary>
		void AutoTuneSelMenuClick(object sender, EventArgs e)
		{
			autoTuner.logToTuneFrom.Clear();
			var chlist = logDataHandler.GetAllChannels();
			foreach (var ch in chlist)
			{
				var chValues = new List<double>();
				for (int i = selectionStartIndex; i < Math.Min(selectionEndIndex, logDataHandler.GetDataLength()); i++)
				{
					chValues.Add(logDataHandler.GetDataValue(ch, i));
				}
				autoTuner.logToTuneFrom.Add(ch, chValues);
			}
			autoTuner.ExecuteAutotune();
		}

		void AddPlotAreaMenuClick(object sender, EventArgs e)
		{
			PlotAreaCount += 1;
			CalcPlotAreas();
			NewDataAdded();
		}

		/// <summary>
		/// At least one area is kept. Series in the removed area are dropped, and series in later
		/// areas move down by one, so area numbers stay 0..count-1.
		/// </summary>
		void RemovePlotAreaMenuClick(object sender, EventArgs e)
		{
			if (PlotAreaCount == 1)
				return;
			var counter = plotChannels.Count;
			while (counter-- > 0)
			{
				if (plotChannels[counter].PlotArea == lastMenuPlotArea)
				{
					plotChannels.Remove(plotChannels[counter]);
				}
				else if (plotChannels[counter].PlotArea > lastMenuPlotArea)
				{
					plotChannels[counter].PlotArea--;
				}
			}
			PlotAreaCount -= 1;

			CalcPlotAreas();
			NewDataAdded();
		}

		/// <summary>
		/// StartLog's result gates the write; the whole buffered real-time log is written and the
		/// file closed.
		/// </summary>
		void SaveLogMenuClick(object sender, EventArgs e)
		{
			RealtimeDataPlotLogHandler logHandler =
				logDataHandler as RealtimeDataPlotLogHandler;

			LogFileWriter logFileWriter = new LogFileWriter();
			if (logFileWriter.StartLog(logHandler.rtDataHandler))
			{
				logFileWriter.LogAllFromRTLogHandler(logHandler);
				logFileWriter.StopLog();
			}
		}

		/// <summary>
		/// The compare file is loaded with the primary's data handler and value groups, and
		/// channels 219-221 are given the range -1..1 before loading.
		/// </summary>
		void CompareLogMenuClick(object sender, EventArgs e)
		{
			FilePlotLogHandler dataLogHandler =
				logDataHandler as FilePlotLogHandler;

			OpenFileDialog loadLogDialog = new OpenFileDialog();
			loadLogDialog.Filter = "FenleLin Log File (*.FenleLin-Log)|*.FenleLin-Log";
			loadLogDialog.Title = "Open Log-file";

			var result = loadLogDialog.ShowDialog();
			if (result != DialogResult.OK)
				return;


			if (loadLogDialog.FileName != "")
			{
				compareFileDataLogHandler = new FilePlotLogHandler(dataLogHandler.rtDataHandler, loadLogDialog.FileName);
				compareFileDataLogHandler.AddValueGroup(dataLogHandler.rtDataHandler.EGTGroupList);
				compareFileDataLogHandler.AddValueGroup(dataLogHandler.rtDataHandler.SpeedGroupList);
				compareFileDataLogHandler.AddValueGroup(dataLogHandler.rtDataHandler.LambdaGroupList);

				compareFileDataLogHandler.SetChMaxValue(219, 1);
				compareFileDataLogHandler.SetChMaxValue(220, 1);
				compareFileDataLogHandler.SetChMaxValue(221, 1);

				compareFileDataLogHandler.SetChMinValue(219, -1);
				compareFileDataLogHandler.SetChMinValue(220, -1);
				compareFileDataLogHandler.SetChMinValue(221, -1);

				if (!compareFileDataLogHandler.LoadFile())
				{
					System.Windows.Forms.MessageBox.Show("Failed to load logfile!");
				}
				else
				{
					// Aligns the two reference frames: compare reference 40 and primary reference
					// 25 give offset 15, so primary frame 25 is drawn against compare frame 40.
					// CalcPlotAreas adds the compare scroll bar.
					fileCompareOffset = compareFileDataLogHandler.RefTimeFrameNr - dataLogHandler.RefTimeFrameNr;
					CalcPlotAreas();
					NewDataAdded();
					CompareLogFileName = loadLogDialog.FileName;
				}
			}
		}

		/// <summary>
		/// Recomputing the layout removes the compare scroll bar and gives its height back to the
		/// areas.
		/// </summary>
		void CompareLogRemoveMenuClick(object sender, EventArgs e)
		{
			this.compareFileDataLogHandler = null;
			CompareLogFileName = "";
			CalcPlotAreas();
			NewDataAdded();
		}

		/// <summary>
		/// Reads the zoom factor from the item text such as "8 x". Text that does not parse leaves
		/// StepSize unchanged.
		/// </summary>
		void ZoomMenuClick(object sender, EventArgs e)
		{
			if (sender.GetType() == typeof(ToolStripMenuItem))
			{
				ToolStripMenuItem menuitm = (ToolStripMenuItem)sender;
				int newzoom;
				if (int.TryParse(menuitm.Text.Replace(" x", ""), out newzoom))
				{
					StepSize = newzoom;
				}
				NewDataAdded();
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Returns the index of the first area containing the point, or -1 for gaps, scroll bars
		/// and margins.
		/// </summary>
		int HitTestPlotArea(Point testPt)
		{
			int areaNr = -1;
			int counter = 0;
			foreach (var plotArea in plotAreas)
			{
				if (plotArea.Contains(testPt))
				{
					areaNr = counter;
					break;
				}
				counter++;
			}

			return areaNr;
		}

		/// <summary>
		/// Collects the cursor labels for one area into groups of at most itemsPerRow lines: row
		/// numbers the group and col the line within it. It then provides the per-group widths used
		/// to place names and values.
		/// </summary>
		class valuesToDrawHelper
		{
			public class valuesToDrawStoreHelper
			{
				public string name;
				public string val;
				public int nameWidth;
				public int valWidth;
				public Color color;
				public int row;
				public int col;
			}

			public int itemsPerRow = 1;
			public int rowCounter = 1;
			public int itemsOnRowCounter = 0;
			public List<valuesToDrawStoreHelper> itemList = new List<valuesToDrawStoreHelper>();

			/// <summary>
			/// Items fill a group line by line and open a new group when it is full. With
			/// itemsPerRow 4, the fifth item gets row 1, col 0. With itemsPerRow 0 (an area under
			/// 28 px), every item gets its own group.
			/// </summary>
			public void AddItem(string name, string val, int nameWidth, int valWidth, Color color)
			{
				var item = new valuesToDrawStoreHelper();
				item.name = name;
				item.val = val;
				item.nameWidth = nameWidth;
				item.valWidth = valWidth;
				item.color = color;
				item.row = rowCounter - 1;
				item.col = itemsOnRowCounter;
				itemList.Add(item);
				itemsOnRowCounter++;
				if (!(itemsOnRowCounter < itemsPerRow))
				{
					itemsOnRowCounter = 0;
					rowCounter++;
				}
			}

			/// <summary>
			/// Counts the items whose row equals the argument, which is the number of lines in that
			/// group.
			/// </summary>
			public int getRowCountInCol(int col)
			{
				int colCount = 0;
				foreach (var item in itemList)
					if (item.row == col)
						colCount++;
				return colCount;
			}

			/// <summary>
			/// Sums the widest value of each group from fromRow through rowCounter inclusive, the
			/// groups to one side of the item being placed.
			/// </summary>
			public int getValueTotalWidth(int fromRow)
			{
				int width = 0;
				for (int i = fromRow; i < rowCounter + 1; i++)
				{
					width += getValueRowWidth(i);
				}
				return width;
			}

			public int getValueBelowWidth(int toRow)
			{
				int width = 0;
				for (int i = 0; i < toRow; i++)
				{
					width += getValueRowWidth(i);
				}
				return width;
			}

			public int getNameTotalWidth(int fromRow)
			{
				int width = 0;
				for (int i = fromRow; i < rowCounter + 1; i++)
				{
					width += getNameRowWidth(i);
				}
				return width;
			}

			/// <summary>
			/// Widest value in one group, never less than 1, so an empty group still contributes 1
			/// px.
			/// </summary>
			public int getValueRowWidth(int row)
			{
				int rowWidth = 1;
				foreach (var item in itemList)
				{
					if (item.valWidth > rowWidth && item.row == row)
					{
						rowWidth = item.valWidth;
					}
				}
				return rowWidth;
			}

			public int getNameRowWidth(int row)
			{
				int rowWidth = 1;
				foreach (var item in itemList)
				{
					if (item.nameWidth > rowWidth && item.row == row)
					{
						rowWidth = item.nameWidth;
					}
				}
				return rowWidth;
			}
		}
	}


}
