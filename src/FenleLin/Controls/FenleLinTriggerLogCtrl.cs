/*
 * Draws a scrolling bar chart of trigger log samples with the newest at the right, each bar's
 * height set by its time and its color by its sync flag. Each UInt32 sample packs a time in its
 * low 24 bits (shown in µs) and flag bits in its top 8. AddNewData appends samples and jumps to
 * the newest, SetScrollPosition moves LastVisibleIndex back through history, and GetDataIndex
 * turns a bar slot counted from the right into a list index for both painting and mouse handling.
 * Hovering highlights the nearest bar and a left click makes it the reference; with both set, a
 * box shows the gap in samples, the highlighted time and its ratio to the reference time.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using FenleLin.Misc;

namespace FenleLin.Controls
{
	public class FenleLinTriggerLogCtrl : UserControl
	{
		/// <summary>
		/// Bar width in pixels, recomputed at each paint from the plot width and BarCountTarget;
		/// GetStackCenterX also uses it.
		/// </summary>
		private int stackWidth = 10;

		private System.Drawing.Font indexNrFont;
		private System.Drawing.Font indexNrFontSmall;
		private Brush backBrush;
		private Pen backPen;
		private Brush textBoxBackBrush;

		/// <summary>
		/// Rebuilt at every paint from the client size; the mouse handler uses the value from the
		/// last paint.
		/// </summary>
		private Rectangle graphRect;

		/// <summary>
		/// Flags held in the top byte of a sample: INSYNC picks the bar color, and DISCONTINOUS
		/// draws an empty marked column instead of a bar.
		/// </summary>
		[Flags]
		private enum TrigLogBits
		{
			HADCAMSYNC = 0x01,
			INSYNC = 0x02,

			DISCONTINOUS = 0x80
		}

		private System.Collections.Generic.List<UInt32> ResultDataList = new System.Collections.Generic.List<uint>();

		/// <summary>
		/// Number of bar slots shown at once; LastVisibleIndex is the list index of the rightmost
		/// slot.
		/// </summary>
		private int BarCountTarget = 100;
		private int LastVisibleIndex = 0;

		//MouseOver
		private int highlightIndex = -1;
		/// <summary>
		/// highlightIndex is the list index of the bar nearest the mouse (-1 outside the plot);
		/// lastHighlightIndex keeps the previous value so the control repaints only when it
		/// changes.
		/// </summary>
		private int lastHighlightIndex = -1;

		//Reference
		private int referenceIndex = -1;

		private System.ComponentModel.IContainer components = null;

		public FenleLinTriggerLogCtrl()
		{
			InitializeComponent();

			this.SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.SupportsTransparentBackColor | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);

			indexNrFont = new Font("Inconsolata-ExtraBold", 6.75f);
			indexNrFontSmall = new Font("Inconsolata-ExtraBold", 6.75f);

			//Colors
			this.BackColor = Color.FromArgb(25, 25, 25);
			backBrush = new SolidBrush(this.BackColor);
			backPen = new Pen(backBrush);

			textBoxBackBrush = new SolidBrush(Color.Black);

		}

		/// <summary>
		/// Rounds up to the next multiple of 1000 for the Y scale: 2345 becomes 3000, while 3000
		/// stays 3000.
		/// </summary>
		double getMax(double value)
		{
			double magni = 1000.0;
			value *= (1.0 / magni);
			value = Math.Ceiling(value);
			value *= magni;
			return value;
		}

		/// <summary>
		/// Appends the samples and moves the view to the newest one; no repaint is requested here.
		/// </summary>
		public void AddNewData(System.Collections.Generic.List<UInt32> samples)
		{
			ResultDataList.AddRange(samples);
			LastVisibleIndex = ResultDataList.Count - 1;
		}

		/// <summary>
		/// Returns the list the control draws from, so changes made by the caller show in the next
		/// paint.
		/// </summary>
		internal System.Collections.Generic.List<UInt32> GetResultList()
		{
			return ResultDataList;
		}

		public void ClearData()
		{
			highlightIndex = -1;
			lastHighlightIndex = -1;
			referenceIndex = -1;
			ResultDataList.Clear();
			LastVisibleIndex = 0;
		}

		/// <summary>
		/// Scrolls only when the data does not fit; scrollPos 0 is paired with BarCountTarget - 1,
		/// so slots 0..99 show samples 99..0, and scrollPos 1 is paired with Count - 1, the newest
		/// sample.
		/// </summary>
		public void SetScrollPosition(double scrollPos)
		{
			if (ResultDataList.Count > BarCountTarget)
			{
				LastVisibleIndex = (int)MiscStatic.interp_2point(scrollPos, 0, BarCountTarget - 1, 1, ResultDataList.Count - 1);
				Console.WriteLine(LastVisibleIndex);
				Invalidate();
			}
		}

		/// <summary>
		/// Slot 0 is the rightmost bar: sampleIndex = LastVisibleIndex - viewIndex, e.g. 250 - 3 =
		/// 247. A slot outside the list returns false and leaves sampleIndex at 0.
		/// </summary>
		bool GetDataIndex(int viewIndex, out int sampleIndex)
		{
			sampleIndex = LastVisibleIndex - viewIndex;

			if (sampleIndex >= ResultDataList.Count || 0 > sampleIndex)
			{
				sampleIndex = 0;
				return false;
			}
			return true;
		}

		/// <summary>
		/// Empty slots read as 0 here and in GetSampleBits.
		/// </summary>
		UInt32 GetSampleTime(int viewIndex)
		{
			int sampleIndex;
			if (GetDataIndex(viewIndex, out sampleIndex))
				return (ResultDataList[sampleIndex] & 0x00FFFFFF);
			else
				return 0;
		}

		UInt32 GetSampleBits(int viewIndex)
		{
			int sampleIndex;
			if (GetDataIndex(viewIndex, out sampleIndex))
				return ((ResultDataList[sampleIndex] >> 24) & 0xFF);
			else
				return 0;
		}

		/// <summary>
		/// Largest time among the visible slots, starting at 1000 so the scale never drops below
		/// it; times of 1000000 or more are skipped because they are drawn as discontinuity
		/// columns.
		/// </summary>
		UInt32 GetMaxSampleTime()
		{
			UInt32 maxTime = 1000;
			for (int i = 0; i < BarCountTarget; i++)
			{
				UInt32 sampleTime = GetSampleTime(i);
				// Out of range fail safe
				if (sampleTime > maxTime && sampleTime < 1000000)
					maxTime = sampleTime;
			}
			return maxTime;
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
			e.Graphics.FillRectangle(backBrush, this.ClientRectangle);

			// Leaves 50 px on the left for Y labels, 10 px on the top and right, and 30 px below
			// for the rotated index numbers.
			graphRect = new Rectangle(50, 10, this.ClientRectangle.Width - 60, this.ClientRectangle.Height - 40);
			e.Graphics.FillRectangle(Brushes.Black, graphRect);
			UInt32 maxTime = GetMaxSampleTime();
			maxTime = (UInt32)getMax(maxTime);

			int yDivs = 11;

			e.Graphics.DrawLine(Pens.White, graphRect.Left, graphRect.Top, graphRect.Left, graphRect.Bottom);
			e.Graphics.DrawLine(Pens.White, graphRect.Left, graphRect.Bottom, graphRect.Right, graphRect.Bottom);
			e.Graphics.DrawLine(Pens.White, graphRect.Right, graphRect.Top, graphRect.Right, graphRect.Bottom);

			// 11 label positions make 10 intervals; grid lines skip the last one, the bottom edge,
			// which the axis line already draws.
			for (int yDiv = 0; yDiv < yDivs - 1; yDiv++)
			{
				int y = yDiv * graphRect.Height / (yDivs - 1) + graphRect.Top;
				e.Graphics.DrawLine(Pens.LightGray, graphRect.Left, y, graphRect.Right, y);
			}

			for (int yDiv = 0; yDiv < yDivs; yDiv++)
			{
				int y = yDiv * graphRect.Height / (yDivs - 1) + graphRect.Top;
				// With maxTime 3000, yDiv 3 gives (10 - 3) / 10 * 3000 = 2100; the top line shows
				// 3000 and the bottom 0.
				double yt = (double)(yDivs - 1 - yDiv) / (yDivs - 1);
				int ytVal = (int)(yt * maxTime);
				String yLabel = ytVal.ToString();
				SizeF yLabelSize = e.Graphics.MeasureString(yLabel, this.Font);
				PointF yLabelPoint = new PointF(graphRect.Left - yLabelSize.Width, y - yLabelSize.Height / 2);
				e.Graphics.DrawString(yLabel
								  , this.Font
								  , Brushes.White
								  , yLabelPoint);
			}

			if (ResultDataList.Count != 0)
			{
				// Slot width less a gap of 2 px, or 4 px for 80 bars or fewer: a 500 px plot with
				// 100 bars gives 5 - 2 = 3 px.
				stackWidth = graphRect.Width / BarCountTarget;
				if (BarCountTarget > 80)
					stackWidth -= 2;
				else
					stackWidth -= 4;

				// Walks the slots from the leftmost (BarCountTarget - 1) to the rightmost (0).
				for (int i = BarCountTarget; i-- > 0;)
				{
					UInt32 sample = GetSampleTime(i);
					TrigLogBits bits = (TrigLogBits)GetSampleBits(i);

					// int times UInt32 is computed as long, so whole numbers are divided before
					// the result becomes float: height 300, sample 1500 and maxTime 3000 give 150.
					float stackHeight = graphRect.Height * sample / maxTime;
					float stackX = GetStackCenterX(i);

					if (bits.HasFlag(TrigLogBits.DISCONTINOUS) || sample >= 1000000)
					{
						Rectangle stackMarkRect = new Rectangle((int)stackX - stackWidth / 2, graphRect.Top, stackWidth, graphRect.Height);
						e.Graphics.FillRectangle(backBrush, stackMarkRect);
						e.Graphics.DrawLine(backPen, stackMarkRect.Left, graphRect.Top, stackMarkRect.Right, graphRect.Top);
						e.Graphics.DrawLine(backPen, stackMarkRect.Left, graphRect.Bottom, stackMarkRect.Right, graphRect.Bottom);
						e.Graphics.DrawLine(Pens.White, stackMarkRect.Right, graphRect.Top, stackMarkRect.Right, graphRect.Bottom);
						e.Graphics.DrawLine(Pens.White, stackMarkRect.Left, graphRect.Top, stackMarkRect.Left, graphRect.Bottom);
					}
					else
					{
						// Empty slots read as time 0 and land here, where GetDataIndex skips them.
						int sampleIndex;
						if (!GetDataIndex(i, out sampleIndex))
							continue;
						Rectangle stackRect = new Rectangle((int)stackX - stackWidth / 2, graphRect.Height - (int)stackHeight + graphRect.Top, stackWidth, (int)stackHeight);

						Brush stackBrush = getStackBrush(GetSampleBits(i), highlightIndex == sampleIndex || referenceIndex == sampleIndex);
						e.Graphics.FillRectangle(stackBrush, stackRect);

						// Numbers count from the reference bar, and every tenth is labelled; C# %
						// keeps the sign, so -10 and 10 both get a label. With no reference (-1),
						// labels fall on list indices 9, 19 and so on.
						int index = sampleIndex - referenceIndex;
						if (index % 10 == 0 || highlightIndex == sampleIndex)
						{
							string indexString = index.ToString();
							SizeF strSize = e.Graphics.MeasureString(indexString, BarCountTarget > 80 ? indexNrFontSmall : indexNrFont);
							MiscStatic.DrawRotatedTextAt(e.Graphics, -90, indexString, (int)(stackX - strSize.Height * 0.5) + 2, (int)(graphRect.Bottom + strSize.Width + 3.0f), BarCountTarget > 80 ? indexNrFontSmall : indexNrFont, Brushes.White);
						}
						// getStackBrush makes a new brush for every bar, so it is disposed here.
						stackBrush.Dispose();
					}
				}

				// The readout needs both a highlight and a reference inside the list, each with a
				// nonzero time, since the reference time is the divisor.
				if (highlightIndex >= 0 && referenceIndex >= 0)
				{
					if (ResultDataList.Count > highlightIndex && ResultDataList.Count > referenceIndex)
					{
						if ((ResultDataList[highlightIndex] & 0x00FFFFFF) != 0 && (ResultDataList[referenceIndex] & 0x00FFFFFF) != 0)
						{
							UInt32 timeToReference = (ResultDataList[highlightIndex] & 0x00FFFFFF);
							UInt32 referenceTime = (ResultDataList[referenceIndex] & 0x00FFFFFF);

							// UInt32 math divides before the conversion to double, so the percent
							// is whole: 1234 against 1000 shows 123.
							double relative = 100 * timeToReference / referenceTime;
							int numberOfSamples = highlightIndex - referenceIndex;
							string timeText = numberOfSamples.ToString() + Environment.NewLine + timeToReference.ToString() + "µs" + Environment.NewLine + relative.ToString() + "%";

							SizeF timeSize = e.Graphics.MeasureString(timeText, this.Font);
							Rectangle timeTextRect = new Rectangle(graphRect.Right - (int)timeSize.Width - 6, graphRect.Top + 4, (int)timeSize.Width, (int)timeSize.Height);
							timeTextRect.Inflate(2, 2);
							e.Graphics.FillRectangle(textBoxBackBrush, timeTextRect);
							e.Graphics.DrawRectangle(Pens.White, timeTextRect);
							PointF timeTextPos = new PointF(timeTextRect.Left + 2, timeTextRect.Top + 2);
							e.Graphics.DrawString(timeText, this.Font, Brushes.White, timeTextPos);
						}
					}
				}
			}
		}

		/// <summary>
		/// Slot 0 sits one stackWidth in from the right edge, and each further slot moves left by
		/// graphRect.Width / BarCountTarget (integer): Right 550, Width 500, stackWidth 3 and slot
		/// 2 give 550 - (3 + 10) = 537.
		/// </summary>
		float GetStackCenterX(int i)
		{
			return graphRect.Right - (stackWidth + i * graphRect.Width / BarCountTarget);
		}

		/// <summary>
		/// In-sync bars are green (lime when highlighted or the reference), others orange (dark red
		/// when highlighted or the reference).
		/// </summary>
		Brush getStackBrush(UInt32 bits, Boolean isHighlight)
		{
			if ((bits & (uint)TrigLogBits.INSYNC) != 0)
			{
				if (isHighlight)
				{
					return new SolidBrush(Color.Lime);
				}
				else
				{
					return new SolidBrush(Color.Green);
				}
			}
			else
			{
				if (isHighlight)
				{
					return new SolidBrush(Color.DarkRed);
				}
				else
				{
					return new SolidBrush(Color.Orange);
				}
			}
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
			MouseMoveClickHandler(e, true);
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			MouseMoveClickHandler(e, false);
		}

		/// <summary>
		/// Picks the slot whose center is nearest the cursor's X over all BarCountTarget slots;
		/// GetDataIndex writes that slot's list index into minI, which becomes 0 if the slot holds
		/// no sample. A left button press also makes it the reference.
		/// </summary>
		void MouseMoveClickHandler(MouseEventArgs e, bool mouseMove)
		{
			if (graphRect.Contains(e.Location))
			{
				int minI = -1;
				float minDist = 1000000;

				for (int i = 0; i < BarCountTarget; i++)
				{
					float dist = Math.Abs(e.Location.X - GetStackCenterX(i));
					if (minDist > dist)
					{
						minDist = dist;
						GetDataIndex(i, out minI);
					}
				}

				highlightIndex = minI;

				if ((!mouseMove) && (e.Button == MouseButtons.Left))
				{
					referenceIndex = highlightIndex;
					Invalidate();
				}
			}
			else
			{
				highlightIndex = -1;
			}

			// Repaints only when the highlighted bar changes, so plain mouse movement over the
			// same bar costs no redraw.
			if (lastHighlightIndex != highlightIndex)
			{
				lastHighlightIndex = highlightIndex;
				Invalidate();
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
		}
	}
}
