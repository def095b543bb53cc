using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Runtime.InteropServices;
using System.Windows.Forms;

/// <summary>
/// Scrollbar painted as a child of the target, reading the target's native vertical scroll state
/// and driving it through scroll messages; the native bar stays in place, pushed out of view by
/// widening the target.
/// </summary>
public sealed class OverlayScrollBar : UserControl
{
	/// <summary>
	/// Managed mirror of the Win32 SCROLLINFO layout; field order and sizes must match it for
	/// GetScrollInfo to fill it.
	/// </summary>
	private struct ScrollInfo
	{
		public uint Size;

		public uint Mask;

		public int Min;

		public int Max;

		public uint Page;

		public int Pos;

		public int TrackPos;
	}

	private Control target;

	private bool dragging;

	private int dragOffset;

	private int controlWidth = 10;

	private int minThumbHeight = 28;

	private int edgeGap = 2;

	private int topMargin = 2;

	private int bottomMargin = 2;

	private Color trackColor = Color.FromArgb(35, 255, 255, 255);

	private Color thumbColor = Color.FromArgb(140, 255, 255, 255);

	private Color thumbHoverColor = Color.FromArgb(190, 255, 255, 255);

	private bool hovered;

	/// <summary>
	/// Repaints every 30 ms so the thumb follows scrolling done by wheel, keyboard or code, which
	/// raise no event here.
	/// </summary>
	private readonly Timer refreshTimer = new Timer
	{
		Interval = 30
	};

	private int targetWidth;

	/// <summary>
	/// Width added to the target in ApplyTargetWidth so the native scrollbar lands outside the
	/// parent's visible area.
	/// </summary>
	private int scrollBarWidth = SystemInformation.VerticalScrollBarWidth;

	private IContainer components;

	[DllImport("user32.dll")]
	private static extern bool GetScrollInfo(IntPtr hwnd, int bar, ref ScrollInfo info);

	[DllImport("user32.dll")]
	private static extern IntPtr SendMessage(IntPtr hwnd, int message, IntPtr wParam, IntPtr lParam);

	[DllImport("user32.dll")]
	private static extern int SetScrollPos(IntPtr hwnd, int bar, int position, bool redraw);

	public OverlayScrollBar()
	{
		// User painting with double buffering avoids flicker from the 30 ms repaint.
		SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, value: true);
		base.Cursor = Cursors.Hand;
		base.Width = GetControlWidth();
		refreshTimer.Tick += OnRefreshTimerTick;
		base.MouseEnter += OnMouseEnterControl;
		base.MouseLeave += delegate
		{
			hovered = false;
			Invalidate();
		};
	}

	public int GetControlWidth()
	{
		return controlWidth;
	}

	public void SetControlWidth(int value)
	{
		controlWidth = value;
	}

	public int GetMinThumbHeight()
	{
		return minThumbHeight;
	}

	public void SetMinThumbHeight(int value)
	{
		minThumbHeight = value;
	}

	public int GetEdgeGap()
	{
		return edgeGap;
	}

	public void SetEdgeGap(int value)
	{
		edgeGap = value;
	}

	public int GetTopMargin()
	{
		return topMargin;
	}

	public void SetTopMargin(int value)
	{
		topMargin = value;
	}

	public int GetBottomMargin()
	{
		return bottomMargin;
	}

	public void SetBottomMargin(int value)
	{
		bottomMargin = value;
	}

	public int GetHalfControlWidth()
	{
		return GetControlWidth() / 2;
	}

	public Color GetTrackColor()
	{
		return trackColor;
	}

	public void SetTrackColor(Color value)
	{
		trackColor = value;
	}

	public Color GetThumbColor()
	{
		return thumbColor;
	}

	public void SetThumbColor(Color value)
	{
		thumbColor = value;
	}

	public Color GetThumbHoverColor()
	{
		return thumbHoverColor;
	}

	public void SetThumbHoverColor(Color value)
	{
		thumbHoverColor = value;
	}

	/// <summary>
	/// Adds this bar to the control's own child list so it sits on top of the content; throws when
	/// control is null. The control must already have a parent, since events on Parent are hooked
	/// here.
	/// </summary>
	public void AttachToControl(Control control)
	{
		target = control ?? throw new ArgumentNullException(StringLookup.GetString(-766000821));
		if (base.Parent != control)
		{
			control.Controls.Add(this);
			base.TabStop = false;
			BringToFront();
		}
		// Expanding or collapsing nodes changes the scroll range, so layout is refreshed to show
		// or hide the bar.
		if (control is TreeView treeView)
		{
			treeView.AfterCollapse += OnTreeViewAfterCollapse;
			treeView.AfterExpand += delegate
			{
				UpdateLayout();
			};
		}
		control.Parent.SizeChanged += OnParentSizeChanged;
		control.Parent.LocationChanged += delegate
		{
			UpdateLayout();
		};
		control.Parent.VisibleChanged += delegate
		{
			UpdateLayout();
		};
		control.Parent.HandleCreated += OnParentHandleCreated;
		control.SizeChanged += OnTargetSizeChanged;
		control.Parent.Resize += OnParentResize;
		// Base width before widening; ApplyTargetWidth adds the scrollbar width to it.
		targetWidth = control.PreferredSize.Width;
		UpdateLayout();
		refreshTimer.Start();
	}

	private void OnParentResize(object sender, EventArgs args)
	{
		Control control = sender as Control;
		if (control == null)
		{
			return;
		}
		// Tracks the parent's width, so the target is later resized to parent width plus scrollbar
		// width minus 2.
		targetWidth = control.Width;
	}

	private void OnTargetSizeChanged(object sender, EventArgs args)
	{
		UpdateLayout();
	}

	private void OnParentHandleCreated(object sender, EventArgs args)
	{
		UpdateLayout();
	}

	private void OnParentSizeChanged(object sender, EventArgs args)
	{
		UpdateLayout();
	}

	/// <summary>
	/// Shows the bar only when content overflows, then pins it to the right edge of the target's
	/// client area between the top and bottom margins.
	/// </summary>
	private void UpdateLayout()
	{
		if (target == null || target.IsDisposed)
		{
			return;
		}
		bool scrollable = HasScrollableContent(target);
		base.Visible = scrollable;
		ApplyTargetWidth(scrollable);
		// Clamped at zero so a very short target never yields a negative height.
		base.Height = Math.Max(0, target.ClientRectangle.Height - GetTopMargin() - GetBottomMargin());
		base.Width = GetControlWidth();
		base.Left = target.ClientRectangle.Width - GetControlWidth();
		base.Top = GetTopMargin();
		if (base.Visible)
		{
			BringToFront();
		}
		Invalidate();
	}

	public int GetScrollBarWidth()
	{
		return scrollBarWidth;
	}

	public void SetScrollBarWidth(int value)
	{
		scrollBarWidth = value;
	}

	/// <summary>
	/// Sets the target to targetWidth + scrollbar width - 2, e.g. 200 + 17 - 2 = 215, whatever the
	/// argument.
	/// </summary>
	public void ApplyTargetWidth(bool scrollable)
	{
		if (target == null)
		{
			return;
		}
		target.Width = targetWidth + GetScrollBarWidth() - 2;
	}

	protected override void OnPaint(PaintEventArgs e)
	{
		base.OnPaint(e);
		e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
		if (target == null || target.IsDisposed || !TryGetScrollInfo(target, out var info))
		{
			return;
		}
		// One pixel smaller than the control so the anti-aliased rounded edges are not clipped.
		Rectangle track = new Rectangle(0, 0, base.Width - 1, base.Height - 1);
		using (SolidBrush trackBrush = new SolidBrush(GetTrackColor()))
		{
			FillRoundedRectangle(e.Graphics, trackBrush, track, GetHalfControlWidth());
		}
		Rectangle thumb = GetThumbRectangle(track, info);
		using (SolidBrush thumbBrush = new SolidBrush(hovered ? GetThumbHoverColor() : GetThumbColor()))
		{
			FillRoundedRectangle(e.Graphics, thumbBrush, thumb, GetHalfControlWidth());
		}
	}

	protected override void OnMouseDown(MouseEventArgs e)
	{
		base.OnMouseDown(e);
		if (target == null || !TryGetScrollInfo(target, out var info))
		{
			return;
		}
		Rectangle track = new Rectangle(0, 0, base.Width - 1, base.Height - 1);
		Rectangle thumb = GetThumbRectangle(track, info);
		if (thumb.Contains(e.Location))
		{
			dragging = true;
			// Offset of the press point inside the thumb, kept so the thumb does not jump to put
			// its top under the cursor.
			dragOffset = e.Y - thumb.Top;
			base.Capture = true;
		}
		else if (e.Y < thumb.Top)
		{
			ScrollByPage(target, -1);
		}
		else if (e.Y > thumb.Bottom)
		{
			ScrollByPage(target, 1);
		}
	}

	protected override void OnMouseUp(MouseEventArgs e)
	{
		base.OnMouseUp(e);
		dragging = false;
		base.Capture = false;
	}

	protected override void OnMouseMove(MouseEventArgs e)
	{
		base.OnMouseMove(e);
		if (!dragging || target == null || !TryGetScrollInfo(target, out var info))
		{
			return;
		}
		Rectangle track = new Rectangle(0, 0, base.Width - 1, base.Height - 1);
		Rectangle thumb = GetThumbRectangle(track, info);
		// Pixels the thumb top can travel; zero or less means the thumb fills the track and
		// dragging does nothing.
		int travel = track.Height - thumb.Height;
		if (travel <= 0)
		{
			return;
		}
		int thumbTop = e.Y - dragOffset;
		thumbTop = Math.Max(track.Top, Math.Min(track.Bottom - thumb.Height, thumbTop));
		int min = info.Min;
		int maxPos = GetMaxScrollPosition(info);
		if (maxPos <= min)
		{
			return;
		}
		// Maps thumb travel linearly onto Min..maxPos. Example: travel 100, thumb top 50, Min 0,
		// maxPos 40 gives position 20.
		double fraction = (double)(thumbTop - track.Top) / (double)travel;
		int value = min + (int)Math.Round(fraction * (double)(maxPos - min));
		SetScrollPosition(target, value, tracking: true);
		Invalidate();
	}

	/// <summary>
	/// Thumb height is the page's share of the range, at least the minimum height and at most the
	/// track. Example: height 200, page 20, range 100 gives 40 px.
	/// </summary>
	private Rectangle GetThumbRectangle(Rectangle bounds, ScrollInfo info)
	{
		int height = bounds.Height;
		int min = info.Min;
		int max = GetMaxScrollPosition(info);
		int range = Math.Max(1, info.Max - info.Min + 1);
		int page = Math.Max(1, (int)info.Page);
		int thumbHeight = (int)Math.Round((double)height * ((double)page / (double)range));
		thumbHeight = Math.Max(GetMinThumbHeight(), Math.Min(height, thumbHeight));
		int travel = height - thumbHeight;
		int position = Math.Max(min, Math.Min(max, info.Pos));
		int top;
		if (max <= min || travel <= 0)
		{
			top = bounds.Top;
		}
		else
		{
			double ratio = (double)(position - min) / (double)(max - min);
			top = bounds.Top + (int)Math.Round(ratio * (double)travel);
		}
		return new Rectangle(bounds.Left, top, bounds.Width, thumbHeight);
	}

	/// <summary>
	/// Highest position that still shows a full page: Max - (Page - 1). Example: Max 99, Page 20
	/// gives 80.
	/// </summary>
	private static int GetMaxScrollPosition(ScrollInfo info)
	{
		int page = Math.Max(1, (int)info.Page);
		return info.Max - (page - 1);
	}

	private static void ScrollByPage(Control control, int direction)
	{
		// WM_VSCROLL codes: 3 pages down, 2 pages up.
		int scrollCode = ((direction >= 0) ? 3 : 2);
		SendMessage(control.Handle, 277, (IntPtr)scrollCode, IntPtr.Zero);
	}

	/// <summary>
	/// Sets the native position first, then sends WM_VSCROLL with the position in the high word so
	/// the control scrolls its content; code 5 is thumb tracking, 4 thumb position.
	/// </summary>
	private static void SetScrollPosition(Control control, int position, bool tracking)
	{
		if (!control.IsHandleCreated)
		{
			return;
		}
		SetScrollPos(control.Handle, 1, position, redraw: true);
		int code = (tracking ? 5 : 4);
		// Only 16 bits of position fit in the high word of wParam.
		SendMessage(control.Handle, 277, (IntPtr)((position << 16) | code), IntPtr.Zero);
		control.Invalidate();
	}

	private static bool HasScrollableContent(Control control)
	{
		if (!control.IsHandleCreated)
		{
			return false;
		}
		if (!TryGetScrollInfo(control, out var info))
		{
			return false;
		}
		// Scrollable only when the range maximum exceeds the page size.
		return info.Max > (int)info.Page;
	}

	private static bool TryGetScrollInfo(Control control, out ScrollInfo info)
	{
		ScrollInfo scrollInfo = default(ScrollInfo);
		scrollInfo.Size = (uint)Marshal.SizeOf(typeof(ScrollInfo));
		// 23 requests range, page, position and track position (SIF_ALL); bar 1 is the vertical
		// bar.
		scrollInfo.Mask = 23;
		info = scrollInfo;
		if (!control.IsHandleCreated)
		{
			return false;
		}
		return GetScrollInfo(control.Handle, 1, ref info);
	}

	private static void FillRoundedRectangle(Graphics graphics, Brush brush, Rectangle rect, int radius)
	{
		if (radius <= 0)
		{
			graphics.FillRectangle(brush, rect);
			return;
		}
		using GraphicsPath path = CreateRoundedRectanglePath(rect, radius);
		graphics.FillPath(brush, path);
	}

	/// <summary>
	/// Arcs go clockwise from the top-left corner; the diameter must not exceed the rect's width or
	/// height or the arcs overlap.
	/// </summary>
	private static GraphicsPath CreateRoundedRectanglePath(Rectangle bounds, int radius)
	{
		GraphicsPath graphicsPath = new GraphicsPath();
		int diameter = radius * 2;
		Rectangle rect = new Rectangle(bounds.X, bounds.Y, diameter, diameter);
		graphicsPath.AddArc(rect, 180f, 90f);
		rect.X = bounds.Right - diameter;
		graphicsPath.AddArc(rect, 270f, 90f);
		rect.Y = bounds.Bottom - diameter;
		graphicsPath.AddArc(rect, 0f, 90f);
		rect.X = bounds.X;
		graphicsPath.AddArc(rect, 90f, 90f);
		graphicsPath.CloseFigure();
		return graphicsPath;
	}

	/// <summary>
	/// Disposes components and the timer, and unhooks the named handlers from the target and its
	/// parent.
	/// </summary>
	protected override void Dispose(bool disposing)
	{
		if (disposing && components != null)
		{
			components.Dispose();
		}
		if (disposing)
		{
			refreshTimer.Stop();
			refreshTimer.Dispose();
			if (target != null)
			{
				target.SizeChanged -= OnTargetSizeChanged;
				if (target is TreeView treeView)
				{
					treeView.AfterCollapse -= OnTreeViewAfterCollapse;
				}
				if (target.Parent != null)
				{
					target.Parent.SizeChanged -= OnParentSizeChanged;
					target.Parent.HandleCreated -= OnParentHandleCreated;
					target.Parent.Resize -= OnParentResize;
				}
				target = null;
			}
		}
		base.Dispose(disposing);
	}

	private void OnRefreshTimerTick(object sender, EventArgs args)
	{
		if (target == null || target.IsDisposed || !Visible)
		{
			return;
		}
		Invalidate();
	}

	private void OnMouseEnterControl(object sender, EventArgs args)
	{
		hovered = true;
		Invalidate();
	}

	private void OnTreeViewAfterCollapse(object sender, TreeViewEventArgs args)
	{
		UpdateLayout();
	}
}
