/*
 * Paints a GroupBox either as a rounded frame with a gap for its caption or, in tab mode, as a row
 * of rounded tabs labelled from TabTexts. OnPaint picks PaintFrame or PaintTabs from the tabbed
 * flag. PaintTabs calls GetTabRectangle several times, and each call rebuilds the tabRectangles
 * list. OnMouseDown hit-tests that list, so clicks can only land on tabs after at least one
 * tab-mode paint. A left click on a tab sets the selected index, which raises
 * SelectedIndexChanged, and then repaints; sizes are scaled through ScaleManager and colours and
 * font come from ThemeApplier.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Threading;
using System.Windows.Forms;

namespace main
{
public class FenleLinGroupBox : GroupBox
{
	private Color borderColor;

	private Color fillColor;

	private bool tabbed;

	public int CornerRadius;

	public int BorderWidth;

	private int selectedIndex;

	private int hoverIndex;

	private EventHandler selectionChanged;

	/// <summary>
	/// Starts with one entry so that index 0 exists for the Text getter and setter, which read and
	/// write entry 0; emptying the list makes Text throw.
	/// </summary>
	public System.Collections.Generic.List<string> TabTexts = new System.Collections.Generic.List<string> { string.Empty };

	/// <summary>
	/// Holds one rectangle per TabTexts entry after any GetTabRectangle call; OnMouseDown reads it
	/// for hit-testing.
	/// </summary>
	private System.Collections.Generic.List<Rectangle> tabRectangles = new System.Collections.Generic.List<Rectangle>();

	public FenleLinGroupBox()
	{
		borderColor = ThemeApplier.Palette.GridColor;
		fillColor = Color.Transparent;
		ForeColor = Color.White;
		BorderWidth = 2;
		CornerRadius = 12;
		tabbed = false;
		Font = ThemeApplier.Fonts.SmallFont;
		// UserPaint with double buffering makes OnPaint responsible for all drawing without
		// flicker.
		SetStyle(ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint, true);
		// No handler can be attached yet, so this sets index 0 without raising the event.
		SetSelectedIndex(0);
	}

	public Color BorderColor
	{
		get { return GetBorderColor(); }
		set { SetBorderColor(value); }
	}

	public Color FillColor
	{
		get { return GetFillColor(); }
		set { SetFillColor(value); }
	}

	public bool TabMode
	{
		get { return IsTabbed(); }
		set { SetTabbed(value); }
	}

	public int SelectedIndex
	{
		get { return GetSelectedIndex(); }
		set { SetSelectedIndex(value); }
	}

	/// <summary>
	/// The tab hit by the last mouse press, or -1 when the press was off the tabs.
	/// </summary>
	public int LastClickedTab
	{
		get { return GetHoverIndex(); }
		set { SetHoverIndex(value); }
	}

	public int BorderRadius
	{
		get { return CornerRadius; }
		set { CornerRadius = value; }
	}

	/// <summary>
	/// The tab captions; entry 0 is the group box Text.
	/// </summary>
	public System.Collections.Generic.List<string> FakeTabList
	{
		get { return TabTexts; }
	}

	public event EventHandler SelectedIndexChanged
	{
		add { AddSelectionChanged(value); }
		remove { RemoveSelectionChanged(value); }
	}

	public Color GetBorderColor()
	{
		return borderColor;
	}

	public void SetBorderColor(Color e)
	{
		borderColor = e;
		Invalidate();
	}

	public Color GetFillColor()
	{
		return fillColor;
	}

	public void SetFillColor(Color e)
	{
		fillColor = e;
		Invalidate();
	}

	public bool IsTabbed()
	{
		return tabbed;
	}

	public void SetTabbed(bool e)
	{
		// Unlike the colour setters this does not invalidate, so the new mode appears only on the
		// next repaint.
		tabbed = e;
	}

	public override string Text
	{
		get
		{
			return TabTexts[0];
		}
		set
		{
			// Keeps the base GroupBox text in step, while the getter reads only the first tab
			// caption.
			base.Text = value;
			TabTexts[0] = value;
		}
	}

	public int GetSelectedIndex()
	{
		return selectedIndex;
	}

	public void SetSelectedIndex(int e)
	{
		// No range check is made, and the event fires on every call, even when the value is
		// unchanged; -1 makes PaintTabs skip the selected-tab outline.
		selectedIndex = e;
		if (this.selectionChanged != null)
		{
			this.selectionChanged(this, EventArgs.Empty);
		}
	}

	public int GetHoverIndex()
	{
		return hoverIndex;
	}

	public void SetHoverIndex(int e)
	{
		hoverIndex = e;
	}

	public void AddSelectionChanged(EventHandler e)
	{
		// Compare-and-swap loop: if another thread replaced the delegate between the read and the
		// swap, CompareExchange returns that newer value and the combine is retried against it.
		EventHandler current = selectionChanged;
		EventHandler expected;
		do
		{
			expected = current;
			current = Interlocked.CompareExchange<EventHandler>(ref selectionChanged, (EventHandler)Delegate.Combine(expected, e), expected);
		}
		while (current != expected);
	}

	public void RemoveSelectionChanged(EventHandler e)
	{
		EventHandler current = selectionChanged;
		EventHandler expected;
		do
		{
			expected = current;
			current = Interlocked.CompareExchange<EventHandler>(ref selectionChanged, (EventHandler)Delegate.Remove(expected, e), expected);
		}
		while (current != expected);
	}

	protected override void OnPaintBackground(PaintEventArgs e)
	{
		base.OnPaintBackground(e);
	}

	protected override void OnMouseDown(MouseEventArgs e)
	{
		// Reset first so that a press off every tab reports -1; the first rectangle containing the
		// point wins.
		SetHoverIndex(-1);
		for (int i = 0; i < tabRectangles.Count; i++)
		{
			if (tabRectangles[i].Contains(e.Location))
			{
				SetHoverIndex(i);
				break;
			}
		}
		// Other buttons still record the hit tab but never change the selection.
		if (e.Button == MouseButtons.Left && GetHoverIndex() != -1)
		{
			SetSelectedIndex(GetHoverIndex());
			Invalidate();
		}
		base.OnMouseDown(e);
	}

	private Rectangle GetTabRectangle(Graphics e, int p)
	{
		int inset = ScaleManager.ScaleInt(1);
		int textPadding = ScaleManager.ScaleInt(22);
		int heightPadding = ScaleManager.ScaleInt(3);
		// Every call rebuilds all rectangles, not just the one asked for, so the list reflects the
		// current captions and font.
		tabRectangles.Clear();
		int textHeight = 0;
		// All tabs share the height of the tallest caption plus padding.
		foreach (string text in TabTexts)
		{
			int val = (int)Math.Ceiling((double)e.MeasureString(text, Font).Height);
			if (val > textHeight)
			{
				textHeight = val;
			}
		}
		int tabLeft = 0;
		int tabWidth = 0;
		int tabHeight = textHeight + heightPadding;
		for (int i = 0; i < TabTexts.Count; i++)
		{
			int width = (int)Math.Ceiling((double)e.MeasureString(TabTexts[i], Font).Width) + textPadding;
			tabRectangles.Add(new Rectangle(inset + tabLeft, 0, width, tabHeight));
			// Only tabs before p add to the left offset. Example: widths 50, 60, 70 with p = 2
			// give left = inset + 110 and width 70. When p is -1 the width stays 0 and left stays
			// at inset.
			if (p > i)
			{
				tabLeft += width;
			}
			if (i == p)
			{
				tabWidth = width;
			}
		}
		return new Rectangle(inset + tabLeft, 0, tabWidth, tabHeight);
	}

	internal void PaintTabs(Graphics e)
	{
		if (Visible)
		{
			e.SmoothingMode = SmoothingMode.AntiAlias;
			int radius = ScaleManager.ScaleInt(CornerRadius);
			Rectangle clientRectangle = ClientRectangle;
			clientRectangle.Inflate(-ScaleManager.ScaleInt(1), -ScaleManager.ScaleInt(1));
			for (int i = 0; i < TabTexts.Count; i++)
			{
				// Unselected tabs are filled first as background shapes; the selected tab is
				// merged into the body outline drawn afterwards.
				if (i != selectedIndex)
				{
					Rectangle tabRect = GetTabRectangle(e, i);
					GraphicsPath outlinePath = new GraphicsPath();
					GraphicsPath fillPath = new GraphicsPath();
					if (i - 1 != selectedIndex)
					{
						if (i == 0)
						{
							outlinePath.AddLine(tabRect.X, tabRect.Bottom + radius, tabRect.X, tabRect.Y + radius);
						}
						else
						{
							outlinePath.AddLine(tabRect.X, tabRect.Bottom, tabRect.X, tabRect.Y + radius);
						}
					}
					// The fill shape runs up the left edge, across two quarter-circle top corners
					// and down the right edge, then closes along the bottom.
					fillPath.AddLine(tabRect.X, tabRect.Bottom, tabRect.X, tabRect.Y + radius);
					// An arc box twice the radius gives a corner of that radius, whereas the body
					// path below uses boxes of size radius, so its corners are half as round.
					int diameter = radius * 2;
					outlinePath.AddArc(tabRect.X, tabRect.Y, diameter, diameter, 180f, 90f);
					outlinePath.AddArc(tabRect.Right - diameter, tabRect.Y, diameter, diameter, 270f, 90f);
					fillPath.AddArc(tabRect.X, tabRect.Y, diameter, diameter, 180f, 90f);
					fillPath.AddArc(tabRect.Right - diameter, tabRect.Y, diameter, diameter, 270f, 90f);
					if (i == TabTexts.Count - 1)
					{
						outlinePath.AddLine(tabRect.Right, tabRect.Y + radius, tabRect.Right, tabRect.Bottom);
					}
					fillPath.AddLine(tabRect.Right, tabRect.Y + radius, tabRect.Right, tabRect.Bottom);
					fillPath.CloseFigure();
					if (GetFillColor() != Color.Transparent)
					{
						SolidBrush solidBrush = new SolidBrush(GetFillColor());
						try
						{
							e.FillPath(solidBrush, fillPath);
						}
						finally
						{
							if (solidBrush != null)
							{
								solidBrush.Dispose();
							}
						}
					}
					outlinePath.Dispose();
					fillPath.Dispose();
				}
			}
			SolidBrush textBrush = new SolidBrush(ForeColor);
			GraphicsPath bodyPath = new GraphicsPath();
			Pen pen = new Pen(GetBorderColor(), ScaleManager.ScaleFloat(BorderWidth));
			// The body outline starts at the bottom-right corner and goes clockwise. With an index
			// of -1 only this arc is added before closing.
			bodyPath.AddArc(clientRectangle.X + clientRectangle.Width - radius, clientRectangle.Y + clientRectangle.Height - radius, radius, radius, 0f, 90f);
			if (selectedIndex != -1)
			{
				Rectangle selectedTabRect = GetTabRectangle(e, selectedIndex);
				bodyPath.AddArc(clientRectangle.X, clientRectangle.Y + clientRectangle.Height - radius, radius, radius, 90f, 90f);
				// With tab 0 selected, the left side of the body runs straight up into the tab's
				// left edge. Otherwise the outline turns at the tab's bottom and curves into the
				// tab with a reversed, negative-sweep arc.
				if (selectedIndex != 0)
				{
					bodyPath.AddArc(clientRectangle.X, selectedTabRect.Bottom, radius, radius, 180f, 90f);
					bodyPath.AddArc(selectedTabRect.X - radius, selectedTabRect.Bottom - radius, radius, radius, 90f, -90f);
				}
				bodyPath.AddArc(selectedTabRect.X, selectedTabRect.Y, radius, radius, 180f, 90f);
				bodyPath.AddArc(selectedTabRect.Right - radius, selectedTabRect.Y, radius, radius, 270f, 90f);
				// A negative sweep makes this a concave corner leading out of the tab, before the
				// body's top-right corner at tab-bottom height.
				bodyPath.AddArc(selectedTabRect.Right, selectedTabRect.Bottom - radius, radius, radius, 180f, -90f);
				bodyPath.AddArc(clientRectangle.X + clientRectangle.Width - radius, selectedTabRect.Bottom, radius, radius, 270f, 90f);
			}
			bodyPath.CloseFigure();
			if (GetFillColor() != Color.Transparent)
			{
				SolidBrush solidBrush4 = new SolidBrush(GetFillColor());
				try
				{
					e.FillPath(solidBrush4, bodyPath);
				}
				finally
				{
					if (solidBrush4 != null)
					{
						solidBrush4.Dispose();
					}
				}
			}
			e.DrawPath(pen, bodyPath);
			pen.Dispose();
			bodyPath.Dispose();
			// Captions sit 8 scaled pixels in from each tab's left edge and just below the border
			// line.
			float textOffsetX = ScaleManager.ScaleFloat(8f);
			float textOffsetY = ScaleManager.ScaleFloat(BorderWidth) + ScaleManager.ScaleFloat(1f);
			// Text is drawn last, so it stays on top of both the fills and the outline for every
			// tab, including the selected one.
			for (int j = 0; j < TabTexts.Count; j++)
			{
				RectangleF rectangleF = GetTabRectangle(e, j);
				e.DrawString(TabTexts[j], Font, textBrush, rectangleF.Left + textOffsetX, rectangleF.Top + textOffsetY);
			}
			textBrush.Dispose();
		}
	}

	internal void PaintFrame(Graphics e)
	{
		e.SmoothingMode = SmoothingMode.AntiAlias;
		int radius = ScaleManager.ScaleInt(CornerRadius);
		int borderWidth = ScaleManager.ScaleInt(BorderWidth);
		int captionPadding = ScaleManager.ScaleInt(2);
		int onePixel = ScaleManager.ScaleInt(1);
		SizeF sizeF = e.MeasureString(Text, Font);
		// The inset is half the caption height less one pixel, so the top frame line runs through
		// the middle of the caption. Example: caption height 16 at scale 1 gives an inset of 7.
		int inset = (int)(sizeF.Height / 2f) - onePixel;
		Rectangle clientRectangle = ClientRectangle;
		clientRectangle.Inflate(-inset, -inset);
		// These shifts move the stroke, which is centred on the path, inward. Example: with a
		// border width of 2, X and Y grow by 1 and width and height shrink by 3.
		clientRectangle.Height -= borderWidth / 2;
		clientRectangle.Width -= borderWidth / 2;
		clientRectangle.X += borderWidth / 2;
		clientRectangle.Y += borderWidth / 2;
		clientRectangle.Width -= borderWidth;
		clientRectangle.Height -= borderWidth;
		GraphicsPath graphicsPath = new GraphicsPath();
		int captionWidth = (int)sizeF.Width;
		// The top edge starts after the caption width plus the radius, leaving room for the
		// caption.
		graphicsPath.AddLine(clientRectangle.X + captionWidth + radius, clientRectangle.Y, clientRectangle.Right - radius, clientRectangle.Y);
		graphicsPath.AddArc(clientRectangle.X + clientRectangle.Width - radius, clientRectangle.Y, radius, radius, 270f, 90f);
		graphicsPath.AddArc(clientRectangle.X + clientRectangle.Width - radius, clientRectangle.Y + clientRectangle.Height - radius, radius, radius, 0f, 90f);
		graphicsPath.AddArc(clientRectangle.X, clientRectangle.Y + clientRectangle.Height - radius, radius, radius, 90f, 90f);
		graphicsPath.AddArc(clientRectangle.X, clientRectangle.Y, radius, radius, 180f, 90f);
		// The figure is never closed, so DrawPath leaves the top edge open between the top-left
		// corner and the start of the first line; FillPath still fills the shape as if closed.
		graphicsPath.AddLine(clientRectangle.X + radius, clientRectangle.Y, clientRectangle.X + radius, clientRectangle.Y);
		if (fillColor != Color.Transparent)
		{
			SolidBrush solidBrush = new SolidBrush(fillColor);
			try
			{
				e.FillPath(solidBrush, graphicsPath);
			}
			finally
			{
				if (solidBrush != null)
				{
					solidBrush.Dispose();
				}
			}
		}
		if (borderColor != Color.Transparent && borderWidth != 0)
		{
			Pen pen = new Pen(borderColor, (float)borderWidth);
			try
			{
				e.DrawPath(pen, graphicsPath);
			}
			finally
			{
				if (pen != null)
				{
					pen.Dispose();
				}
			}
		}
		// The caption box starts radius plus padding to the right of the frame's left side and is
		// raised by half the caption height, so it straddles the top line.
		Rectangle rectangle = ClientRectangle;
		rectangle.Inflate(-inset, -inset);
		rectangle.X += radius + captionPadding;
		rectangle.Y -= (int)sizeF.Height / 2;
		if (!string.IsNullOrEmpty(Text))
		{
			rectangle.Width = (int)sizeF.Width + captionPadding;
			rectangle.Height = (int)sizeF.Height + captionPadding;
			SolidBrush solidBrush2 = new SolidBrush(BackColor);
			try
			{
				// Filling with BackColor hides any fill or border under the caption before its
				// text is drawn.
				e.FillRectangle(solidBrush2, rectangle);
			}
			finally
			{
				if (solidBrush2 != null)
				{
					solidBrush2.Dispose();
				}
			}
			SolidBrush solidBrush3 = new SolidBrush(ForeColor);
			try
			{
				e.DrawString(Text, Font, solidBrush3, rectangle);
			}
			finally
			{
				if (solidBrush3 != null)
				{
					solidBrush3.Dispose();
				}
			}
		}
		graphicsPath.Dispose();
	}

	protected override void OnPaint(PaintEventArgs e)
	{
		// Tab mode and frame mode are exclusive; only one painter runs per paint.
		if (IsTabbed())
		{
			PaintTabs(e.Graphics);
		}
		else
		{
			PaintFrame(e.Graphics);
		}
	}

	private void InitializeComponent()
	{
		SuspendLayout();
		ResumeLayout(false);
	}
}
}
