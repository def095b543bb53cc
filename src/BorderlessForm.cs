/*
 * Turns the dialog into a borderless dark-themed window with a 44-pixel header strip holding a
 * title label, which the user drags to move the window. Left-button presses on the header panel
 * and the label both go to one handler that hands the drag to Windows as a title-bar press. When
 * DrawBorder is set, painting outlines the client area with a rounded accent border. The shared
 * static colors give derived dialogs a common palette, and SetTitle keeps the header label and the
 * window caption in step.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Runtime.InteropServices;
using System.Windows.Forms;

public class BorderlessForm : FenleLin.Dialogs.FenleLinDialogBase
{
	private const int WM_NCLBUTTONDOWN = 161;

	private const int HTCAPTION = 2;

	/// <summary>
	/// OnPaint reads this on every repaint. Setting it does not invalidate the form, so a new value
	/// only appears at the next paint.
	/// </summary>
	private bool drawBorder;

	protected Panel headerPanel;

	protected Label titleLabel;

	[DllImport("user32.dll", EntryPoint = "SendMessage")]
	private static extern int SendMessage(IntPtr hWnd, int msg, int wParam, int lParam);

	[DllImport("user32.dll", EntryPoint = "ReleaseCapture")]
	private static extern bool ReleaseCapture();

	[DllImport("Gdi32.dll", EntryPoint = "CreateRoundRectRgn")]
	private static extern IntPtr CreateRoundRectRgn(int left, int top, int right, int bottom, int widthEllipse, int heightEllipse);

	public BorderlessForm()
	{
		InitializeForm();
	}

	/// <summary>
	/// Palette shared by derived dialogs; AccentColor and BorderAccentColor hold the same value.
	/// </summary>
	public static readonly Color BackgroundColor = Color.FromArgb(45, 45, 48);

	public static readonly Color DeepBackgroundColor = Color.FromArgb(28, 28, 32);

	public static readonly Color AccentColor = Color.FromArgb(180, 40, 45);

	public static readonly Color AccentHoverColor = Color.FromArgb(200, 55, 60);

	public static readonly Color ButtonColor = Color.FromArgb(45, 45, 50);

	public static readonly Color ButtonHoverColor = Color.FromArgb(60, 60, 68);

	public static readonly Color ButtonPressedColor = Color.FromArgb(75, 75, 82);

	public static readonly Color BorderAccentColor = Color.FromArgb(180, 40, 45);

	public static readonly Color SeparatorColor = Color.FromArgb(55, 55, 62);

	public static readonly Color TitleTextColor = Color.FromArgb(235, 235, 240);

	public static readonly Color MutedTextColor = Color.FromArgb(160, 160, 170);

	public static readonly Color DisabledTextColor = Color.FromArgb(120, 120, 130);

	public static readonly Color SuccessColor = Color.FromArgb(75, 180, 95);

	public static readonly Color ErrorColor = Color.FromArgb(200, 80, 80);

	[Category("Appearance")]
	[Description("Draw border")]
	[Browsable(true)]
	[DefaultValue(true)]
	public bool DrawBorder
	{
		get
		{
			return drawBorder;
		}
		set
		{
			drawBorder = value;
		}
	}

	private void InitializeForm()
	{
		// With the system frame removed there is no caption bar to drag and no edge drawn, so the
		// header handler and OnPaint provide these instead.
		base.FormBorderStyle = FormBorderStyle.None;
		base.BackColor = BackgroundColor;
		base.StartPosition = FormStartPosition.CenterParent;
		base.DoubleBuffered = true;
		Font = new Font(StringLookup.GetString(-766021353), 9f);
		base.Padding = new Padding(2);
		// UserPaint with AllPaintingInWmPaint makes the form paint only in WM_PAINT and skip the
		// separate background erase. Together with double buffering, this avoids flicker.
		SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer | ControlStyles.OptimizedDoubleBuffer, value: true);
		headerPanel = new Panel
		{
			Dock = DockStyle.Top,
			Height = 44,
			BackColor = Color.Transparent,
			Cursor = Cursors.SizeAll,
			Padding = new Padding(16, 0, 16, 0)
		};
		headerPanel.MouseDown += Header_MouseDown;
		titleLabel = new Label
		{
			Text = StringLookup.GetString(-766288225),
			ForeColor = TitleTextColor,
			Font = new Font(StringLookup.GetString(-766021353), 12f, FontStyle.Bold),
			AutoSize = false,
			TextAlign = ContentAlignment.MiddleLeft,
			Dock = DockStyle.Fill,
			BackColor = Color.Transparent
		};
		// The label is docked to fill the panel and covers it, so it needs the same handler or
		// clicks on the title would not start a drag.
		titleLabel.MouseDown += Header_MouseDown;
		headerPanel.Controls.Add(titleLabel);
		base.Controls.Add(headerPanel);
	}

	protected override void OnLoad(EventArgs e)
	{
		base.OnLoad(e);
	}

	protected override void OnPaint(PaintEventArgs e)
	{
		base.OnPaint(e);
		Graphics graphics = e.Graphics;
		graphics.SmoothingMode = SmoothingMode.AntiAlias;
		// One pixel comes off the width and height so the right and bottom edges of the stroke
		// stay inside the client area. For example, a 400 by 300 form gets a 399 by 299 outline.
		Rectangle border = new Rectangle(0, 0, base.Width - 1, base.Height - 1);
		if (DrawBorder)
		{
			using (GraphicsPath borderPath = CreateRoundedRectanglePath(border, 8))
			using (Pen pen = new Pen(BorderAccentColor, 2f))
			{
				graphics.DrawPath(pen, borderPath);
			}
		}
	}

	/// <summary>
	/// Each arc's diameter is twice the radius; with radius 8 each corner arc sits in a 16 by 16 box,
	/// starting clockwise from the top-left.
	/// </summary>
	private GraphicsPath CreateRoundedRectanglePath(Rectangle bounds, int radius)
	{
		GraphicsPath graphicsPath = new GraphicsPath();
		int diameter = radius * 2;
		graphicsPath.AddArc(bounds.X, bounds.Y, diameter, diameter, 180f, 90f);
		graphicsPath.AddArc(bounds.Right - diameter, bounds.Y, diameter, diameter, 270f, 90f);
		graphicsPath.AddArc(bounds.Right - diameter, bounds.Bottom - diameter, diameter, diameter, 0f, 90f);
		graphicsPath.AddArc(bounds.X, bounds.Bottom - diameter, diameter, diameter, 90f, 90f);
		graphicsPath.CloseFigure();
		return graphicsPath;
	}

	private void Header_MouseDown(object sender, MouseEventArgs e)
	{
		if (e.Button == MouseButtons.Left)
		{
			// Mouse capture is released first so the simulated caption press can start the system
			// move loop. If the control kept capture, the window would not move.
			ReleaseCapture();
			SendMessage(base.Handle, WM_NCLBUTTONDOWN, HTCAPTION, 0);
		}
	}

	protected void SetTitle(string title)
	{
		titleLabel.Text = title;
		// Updates both the visible header text and the form's own caption text.
		Text = title;
	}
}
