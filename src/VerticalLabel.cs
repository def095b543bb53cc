using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Windows.Forms;

//Disable missing xml comment warnings for the methods of this example
#pragma warning disable 1591

/// <summary>
/// <para>Make text draws vertically the way you wish.</para>
/// </summary>
[ToolboxBitmap(typeof(VerticalLabel), "VerticalLabel.ico")]
public sealed class VerticalLabel : Control {
	private string _text = "";

	private bool _transparentBackground = false;
	private TextRenderingHint _renderingMode = TextRenderingHint.SystemDefault;
	private CaltaVex.DrawMode _textDrawMode = CaltaVex.DrawMode.BottomUp;
	private Container components = new Container();

	#region Control Creation
	/// <summary>
	/// Instantiate the class
	/// </summary>
	public VerticalLabel() {
		// The handle is created before the default size is set, so the size change applies to an
		// existing window.
		CreateControl();
		InitializeComponent();
		BuildControlLayout();
	}

	/// <summary>
	/// build the control style
	/// </summary>
	/// <remarks></remarks>
	private void BuildControlLayout() {
		SetStyle(ControlStyles.DoubleBuffer, true);
		// AllPaintingInWmPaint is off, so the background erase step still runs before OnPaint.
		SetStyle(ControlStyles.AllPaintingInWmPaint, false);
		SetStyle(ControlStyles.ResizeRedraw, true);
		SetStyle(ControlStyles.UserPaint, true);
		SetStyle(ControlStyles.SupportsTransparentBackColor, true);
	}


	/// <summary>
	/// Clean up any resources being used.
	/// </summary>
	protected override void Dispose(bool disposing) {
		if (disposing && components != null) {
			components.Dispose();
		}
		base.Dispose(disposing);
	}

	[DebuggerStepThrough]
	private void InitializeComponent() {
		Size = new Size(24, 100);
	}
	#endregion



	/// <summary>
	/// Make the text get drawed here
	/// </summary>
	/// <param name="e"></param>
	/// <remarks></remarks>
	protected override void OnPaint(PaintEventArgs e) {
		Color drawingBackgroundColor = BackColor;
		Pen pen;
		SolidBrush brushBackground;
		// With a transparent background the pen and brush use Color.Empty, which has zero alpha,
		// so the rectangle and fill leave the parent's pixels showing.
		if (_transparentBackground) {
			pen = new Pen(System.Drawing.Color.Empty, 0);
			brushBackground = new SolidBrush(System.Drawing.Color.Empty);
		} else {
			pen = new Pen(BackColor, 0);
			brushBackground = new SolidBrush(BackColor);
		}
		SolidBrush brushFont = new SolidBrush(ForeColor);

		// Base painting runs after the brushes are made, but before anything is drawn, so the fill
		// and text below end up on top of anything it draws.
		base.OnPaint(e);

		// The full control Size is used instead of ClientRectangle, so any border area is covered
		// as well.
		float width = Size.Width;
		float height = Size.Height;

		e.Graphics.DrawRectangle(pen, 0, 0, width, height);
		e.Graphics.FillRectangle(brushBackground, 0, 0, width, height);

		e.Graphics.TextRenderingHint = _renderingMode;
		e.Graphics.SmoothingMode = SmoothingMode.HighQuality;

		if (_textDrawMode == CaltaVex.DrawMode.BottomUp) {
			using (StringFormat stringFormat = new StringFormat()) {
				stringFormat.Alignment = StringAlignment.Center;
				stringFormat.LineAlignment = StringAlignment.Center;

				// Moving the origin to the bottom-left and rotating 270 degrees makes text run
				// bottom to top, so the layout rectangle swaps width and height to fill the
				// control.
				e.Graphics.TranslateTransform(0, height);
				e.Graphics.RotateTransform(270);

				// Height and width are swapped because after the rotation the x axis runs up the
				// control's height.
				RectangleF layoutRectangle = new RectangleF(0, 0, height, width);
				e.Graphics.DrawString(_text, Font, brushFont, layoutRectangle, stringFormat);
			}
		} else {
			// Moving the origin to the top-right and rotating 90 degrees makes text run top to
			// bottom, starting at the top edge with no centring.
			e.Graphics.TranslateTransform(width, 0);
			e.Graphics.RotateTransform(90);

			e.Graphics.DrawString(_text, Font, brushFont, 0, 0, StringFormat.GenericTypographic);
		}

		// These were created without using blocks, so they are disposed by hand; an exception
		// while drawing would skip this.
		pen.Dispose();
		brushBackground.Dispose();
		brushFont.Dispose();
	}

	/// <summary>
	/// Gets the required creation parameters when the control handle is created.
	/// </summary>
	/// <returns>
	/// A <see cref="T:System.Windows.Forms.CreateParams"/> that contains the required creation parameters when the handle to the control is created.
	/// </returns>
	protected override CreateParams CreateParams {
		get {
			CreateParams cp = base.CreateParams;
			// WS_EX_TRANSPARENT makes the window paint after its siblings beneath it, which lets
			// the transparent background show what is behind the label.
			cp.ExStyle |= 0x00000020; //WS_EX_TRANSPARENT
			return cp;
		}
	}

	/// <summary>
	/// Forces the control to invalidate and repaint itself when the containe's text changes
	/// </summary>
	/// <remarks></remarks>
	private void VerticalLabel_TextChanged(object sender, EventArgs e) {
		Invalidate();
	}

	#region Properties
	/// <value>
	/// Rendering mode.
	/// </value>
	/// <returns>
	/// Contains the current rendering mode.
	/// </returns>
	/// <remarks>Gets and Sets the rendering mode used by the label.</remarks>
	[Category("Properties"), Description("Rendering mode.")]
	public TextRenderingHint TextRendering {
		get { return _renderingMode; }
		set { _renderingMode = value; }
	}

	/// <value>
	/// Text is displayed vertically in container.
	/// </value>
	/// <remarks>Gets and Sets the text that will be drawing in the control area.</remarks>
	[Category("VerticalLabel")]
	[Description("Text is displayed vertically in container.")]
	public override string Text {
		get { return _text; }
		set {
			_text = value;
			// Only Text forces a repaint; changing TextRendering, TextDrawMode or
			// TransparentBackground waits for the next repaint.
			Invalidate();
		}
	}

	/// <value>
	/// Whether the text will be drawn from Bottom or from Top.
	/// </value>
	/// <returns>
	/// Contains the current DrawMode.
	/// </returns>
	/// <remarks>Gets and sets how the text will be drawing.</remarks>
	[Category("Properties"), Description("Whether the text will be drawn from Bottom or from Top.")]
	public CaltaVex.DrawMode TextDrawMode {
		get { return _textDrawMode; }
		set { _textDrawMode = value; }
	}

	/// <value>
	/// Whether the text will be drawn with transparent background or not.
	/// </value>
	/// <returns>
	/// Contains the current TransparentBackground setting.
	/// </returns>
	/// <remarks>Gets and sets Transparent Background property.</remarks>
	[Category("Properties"), Description("Whether the text will be drawn with transparent background or not.")]
	public bool TransparentBackground {
		get { return _transparentBackground; }
		set { _transparentBackground = value; }
	}
	#endregion
}
