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

	public System.Collections.Generic.List<string> TabTexts = new System.Collections.Generic.List<string> { string.Empty };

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
		SetStyle(ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint, true);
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
		tabbed = e;
	}

	/// <summary>
	/// The caption is always TabTexts[0], so TabTexts must keep at least one entry. The setter also
	/// updates base.Text so the stored base value matches.
	/// </summary>
	public override string Text
	{
		get
		{
			return TabTexts[0];
		}
		set
		{
			base.Text = value;
			TabTexts[0] = value;
		}
	}

	public int GetSelectedIndex()
	{
		return selectedIndex;
	}

	/// <summary>
	/// Raises selectionChanged even when the index is unchanged. The call from the constructor
	/// happens before any handler can be attached.
	/// </summary>
	public void SetSelectedIndex(int e)
	{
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

	/// <summary>
	/// Lock-free add. If another thread replaced the delegate between the read and the swap,
	/// CompareExchange returns the newer value and the loop retries with it.
	/// </summary>
	public void AddSelectionChanged(EventHandler e)
	{
		EventHandler eventHandler = selectionChanged;
		EventHandler right;
		do
		{
			right = eventHandler;
			eventHandler = Interlocked.CompareExchange<EventHandler>(ref selectionChanged, (EventHandler)Delegate.Combine(right, e), right);
		}
		while (eventHandler != right);
	}

	/// <summary>
	/// Same retry loop as AddSelectionChanged, but removes the handler.
	/// </summary>
	public void RemoveSelectionChanged(EventHandler e)
	{
		EventHandler eventHandler = selectionChanged;
		EventHandler right;
		do
		{
			right = eventHandler;
			eventHandler = Interlocked.CompareExchange<EventHandler>(ref selectionChanged, (EventHandler)Delegate.Remove(right, e), right);
		}
		while (eventHandler != right);
	}

	protected override void OnPaintBackground(PaintEventArgs e)
	{
		base.OnPaintBackground(e);
	}

	/// <summary>
	/// Only a left click on a tab changes the selection. Any click off the tabs leaves the hover
	/// index at -1.
	/// </summary>
	protected override void OnMouseDown(MouseEventArgs e)
	{
		SetHoverIndex(-1);
		for (int i = 0; i < tabRectangles.Count; i++)
		{
			if (tabRectangles[i].Contains(e.Location))
			{
				SetHoverIndex(i);
				break;
			}
		}
		if (e.Button == MouseButtons.Left && GetHoverIndex() != -1)
		{
			SetSelectedIndex(GetHoverIndex());
			Invalidate();
		}
		base.OnMouseDown(e);
	}

	/// <summary>
	/// Rebuilds tabRectangles for every tab as a side effect, so OnMouseDown hit-tests against the
	/// layout from the last paint. Each tab is its text width plus 22 scaled pixels wide and the
	/// tallest text plus 3 high. Tab p starts 1 pixel in, plus the widths of all earlier tabs. For
	/// example, at scale 1 with text widths 40 and 60, tab 1 starts at x = 1 + 62 = 63 and is 82
	/// wide.
	/// </summary>
	private Rectangle GetTabRectangle(Graphics e, int p)
	{
		int num = ScaleManager.ScaleInt(1);
		int num2 = ScaleManager.ScaleInt(22);
		int num3 = ScaleManager.ScaleInt(3);
		tabRectangles.Clear();
		int num4 = 0;
		// All tabs share one height, taken from the tallest caption.
		foreach (string text in TabTexts)
		{
			int val = (int)Math.Ceiling((double)e.MeasureString(text, Font).Height);
			if (val > num4)
			{
				num4 = val;
			}
		}
		int num5 = 0;
		int num6 = 0;
		int num7 = num4 + num3;
		for (int i = 0; i < TabTexts.Count; i++)
		{
			int num8 = (int)Math.Ceiling((double)e.MeasureString(TabTexts[i], Font).Width) + num2;
			tabRectangles.Add(new Rectangle(num + num5, 0, num8, num7));
			if (p > i)
			{
				num5 += num8;
			}
			if (i == p)
			{
				num6 = num8;
			}
		}
		return new Rectangle(num + num5, 0, num6, num7);
	}

	internal void PaintTabs(Graphics e)
	{
		if (Visible)
		{
			e.SmoothingMode = SmoothingMode.AntiAlias;
			int num = ScaleManager.ScaleInt(CornerRadius);
			Rectangle clientRectangle = ClientRectangle;
			clientRectangle.Inflate(-ScaleManager.ScaleInt(1), -ScaleManager.ScaleInt(1));
			// Unselected tabs are only filled here. The selected tab is outlined together with the
			// body below.
			for (int i = 0; i < TabTexts.Count; i++)
			{
				if (i != selectedIndex)
				{
					Rectangle rectangle = GetTabRectangle(e, i);
					GraphicsPath graphicsPath = new GraphicsPath();
					GraphicsPath graphicsPath2 = new GraphicsPath();
					if (i - 1 != selectedIndex)
					{
						if (i == 0)
						{
							graphicsPath.AddLine(rectangle.X, rectangle.Bottom + num, rectangle.X, rectangle.Y + num);
						}
						else
						{
							graphicsPath.AddLine(rectangle.X, rectangle.Bottom, rectangle.X, rectangle.Y + num);
						}
					}
					graphicsPath2.AddLine(rectangle.X, rectangle.Bottom, rectangle.X, rectangle.Y + num);
					int num2 = num * 2;
					graphicsPath.AddArc(rectangle.X, rectangle.Y, num2, num2, 180f, 90f);
					graphicsPath.AddArc(rectangle.Right - num2, rectangle.Y, num2, num2, 270f, 90f);
					graphicsPath2.AddArc(rectangle.X, rectangle.Y, num2, num2, 180f, 90f);
					graphicsPath2.AddArc(rectangle.Right - num2, rectangle.Y, num2, num2, 270f, 90f);
					if (i == TabTexts.Count - 1)
					{
						graphicsPath.AddLine(rectangle.Right, rectangle.Y + num, rectangle.Right, rectangle.Bottom);
					}
					graphicsPath2.AddLine(rectangle.Right, rectangle.Y + num, rectangle.Right, rectangle.Bottom);
					graphicsPath2.CloseFigure();
					if (GetFillColor() != Color.Transparent)
					{
						SolidBrush solidBrush = new SolidBrush(GetFillColor());
						try
						{
							e.FillPath(solidBrush, graphicsPath2);
						}
						finally
						{
							if (solidBrush != null)
							{
								solidBrush.Dispose();
							}
						}
					}
					graphicsPath.Dispose();
					graphicsPath2.Dispose();
				}
			}
			SolidBrush solidBrush3 = new SolidBrush(ForeColor);
			GraphicsPath graphicsPath3 = new GraphicsPath();
			Pen pen = new Pen(GetBorderColor(), ScaleManager.ScaleFloat(BorderWidth));
			// Starts at the bottom-right corner. When a tab is selected, the outline runs around
			// the body and up over the selected tab, so that tab opens into the panel.
			graphicsPath3.AddArc(clientRectangle.X + clientRectangle.Width - num, clientRectangle.Y + clientRectangle.Height - num, num, num, 0f, 90f);
			if (selectedIndex != -1)
			{
				Rectangle rectangle2 = GetTabRectangle(e, selectedIndex);
				graphicsPath3.AddArc(clientRectangle.X, clientRectangle.Y + clientRectangle.Height - num, num, num, 90f, 90f);
				// For the first tab there is no step between the left edge and the tab, so those
				// two arcs are skipped.
				if (selectedIndex != 0)
				{
					graphicsPath3.AddArc(clientRectangle.X, rectangle2.Bottom, num, num, 180f, 90f);
					graphicsPath3.AddArc(rectangle2.X - num, rectangle2.Bottom - num, num, num, 90f, -90f);
				}
				graphicsPath3.AddArc(rectangle2.X, rectangle2.Y, num, num, 180f, 90f);
				graphicsPath3.AddArc(rectangle2.Right - num, rectangle2.Y, num, num, 270f, 90f);
				graphicsPath3.AddArc(rectangle2.Right, rectangle2.Bottom - num, num, num, 180f, -90f);
				graphicsPath3.AddArc(clientRectangle.X + clientRectangle.Width - num, rectangle2.Bottom, num, num, 270f, 90f);
			}
			graphicsPath3.CloseFigure();
			if (GetFillColor() != Color.Transparent)
			{
				SolidBrush solidBrush4 = new SolidBrush(GetFillColor());
				try
				{
					e.FillPath(solidBrush4, graphicsPath3);
				}
				finally
				{
					if (solidBrush4 != null)
					{
						solidBrush4.Dispose();
					}
				}
			}
			e.DrawPath(pen, graphicsPath3);
			pen.Dispose();
			graphicsPath3.Dispose();
			float num3 = ScaleManager.ScaleFloat(8f);
			float num4 = ScaleManager.ScaleFloat(BorderWidth) + ScaleManager.ScaleFloat(1f);
			for (int j = 0; j < TabTexts.Count; j++)
			{
				RectangleF rectangleF = GetTabRectangle(e, j);
				e.DrawString(TabTexts[j], Font, solidBrush3, rectangleF.Left + num3, rectangleF.Top + num4);
			}
			solidBrush3.Dispose();
		}
	}

	internal void PaintFrame(Graphics e)
	{
		e.SmoothingMode = SmoothingMode.AntiAlias;
		int num = ScaleManager.ScaleInt(CornerRadius);
		int num2 = ScaleManager.ScaleInt(BorderWidth);
		int num3 = ScaleManager.ScaleInt(2);
		int num4 = ScaleManager.ScaleInt(1);
		SizeF sizeF = e.MeasureString(Text, Font);
		// Pulls the frame in by half the caption height, minus 1 pixel, so the top border line
		// passes through the middle of the caption.
		int num5 = (int)(sizeF.Height / 2f) - num4;
		Rectangle clientRectangle = ClientRectangle;
		clientRectangle.Inflate(-num5, -num5);
		// The pen is centred on the path, so the rectangle is shifted and shrunk by the border
		// width to keep the whole stroke inside the client area.
		clientRectangle.Height -= num2 / 2;
		clientRectangle.Width -= num2 / 2;
		clientRectangle.X += num2 / 2;
		clientRectangle.Y += num2 / 2;
		clientRectangle.Width -= num2;
		clientRectangle.Height -= num2;
		GraphicsPath graphicsPath = new GraphicsPath();
		int num7 = (int)sizeF.Width;
		// The top edge starts after the caption width plus the radius and ends at X + radius. This
		// leaves a gap in the line where the caption is drawn.
		graphicsPath.AddLine(clientRectangle.X + num7 + num, clientRectangle.Y, clientRectangle.Right - num, clientRectangle.Y);
		graphicsPath.AddArc(clientRectangle.X + clientRectangle.Width - num, clientRectangle.Y, num, num, 270f, 90f);
		graphicsPath.AddArc(clientRectangle.X + clientRectangle.Width - num, clientRectangle.Y + clientRectangle.Height - num, num, num, 0f, 90f);
		graphicsPath.AddArc(clientRectangle.X, clientRectangle.Y + clientRectangle.Height - num, num, num, 90f, 90f);
		graphicsPath.AddArc(clientRectangle.X, clientRectangle.Y, num, num, 180f, 90f);
		graphicsPath.AddLine(clientRectangle.X + num, clientRectangle.Y, clientRectangle.X + num, clientRectangle.Y);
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
		// No border is drawn when the colour is transparent or the scaled width is zero.
		if (borderColor != Color.Transparent && num2 != 0)
		{
			Pen pen = new Pen(borderColor, (float)num2);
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
		Rectangle rectangle = ClientRectangle;
		rectangle.Inflate(-num5, -num5);
		rectangle.X += num + num3;
		rectangle.Y -= (int)sizeF.Height / 2;
		if (!string.IsNullOrEmpty(Text))
		{
			rectangle.Width = (int)sizeF.Width + num3;
			rectangle.Height = (int)sizeF.Height + num3;
			// The caption box is filled with BackColor so the border line does not show behind the
			// text.
			SolidBrush solidBrush2 = new SolidBrush(BackColor);
			try
			{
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

	/// <summary>
	/// Tabbed and framed modes are exclusive; only one painter runs per paint.
	/// </summary>
	protected override void OnPaint(PaintEventArgs e)
	{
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
