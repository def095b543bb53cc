using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;

namespace FenleLin.Dialogs;

/// <summary>
/// Form with a custom title that can be dragged and that scales its content.
/// </summary>
public class FenleLinDialogBase : Form
{
    private const int WM_NCLBUTTONDOWN = 0xA1;
    private const int HT_CAPTION = 0x2;

    private bool _beenCalled;
    private readonly Font _catpionFont;
    private readonly SolidBrush _captionBrush;
    private Form _dialogOwner;
    private bool _captionVisible;
    private bool _autoScaled;
    private Font _titleFont;
    private Label _titleLabel;
    private EventHandler ChildrenResizedEvents;
    private RectangleF _frameRectangle;
    private System.ComponentModel.IContainer components;

    /// <summary>
    /// Original size before adjust and scaling
    /// </summary>
    private Size _origSize = Size.Empty;

    private bool _draggable = true;

    private int _borderLineDistance = 15;

    /// <summary>
    /// Allow the scaling to run when the handle is created
    /// </summary>
    protected bool autoLayoutOnHandleCreated = true;

    /// <summary>
    /// Construct a new instance of FenleLinDialogBase
    /// </summary>
    public FenleLinDialogBase() : base()
    {
        // Designer settings are applied first and then overridden below, e.g. AutoScaleMode.None
        // is replaced by Dpi.
        InitializeComponent();

        BackColor = ThemeApplier.Palette.BorderColor;
        Font = ThemeApplier.Fonts.SmallFont;
        _catpionFont = ThemeApplier.Fonts.SmallBoldFont;

        SetLabelFont(new Font(ThemeApplier.Fonts.BodyFont.FontFamily, ThemeApplier.Fonts.BodyFont.Size, FontStyle.Bold));

        AutoScaleMode = AutoScaleMode.Dpi;

        MouseDown += Caption_MouseDown;

        SetAutoScaled(true);
        SetCaptionVisible(true);

        _captionBrush = new SolidBrush(BackColor);
        Padding = new Padding(10);

        // Frame.
        _frameRectangle = DialogShadowHelper.MeasureTextBounds(this, 15);

        // Title.
        SetTitleLabel(new Label
        {
            ForeColor = Color.White,
            AutoSize = false,
        });
        // Keeps the title label sized to its text width whenever its size, font or text changes.
        GetTitleLabel().Resize += (sender, e) =>
        {
            base.OnResize(e);

            GetTitleLabel().Size = GetTitleSize();
        };

        GetTitleLabel().HandleCreated += OnTitleHandleCreated;
        GetTitleLabel().FontChanged += (sender, e) =>
        {
            base.OnFontChanged(e);

            GetTitleLabel().Size = GetTitleSize();
        };

        GetTitleLabel().TextChanged += OnTitleTextChanged;

        GetTitleLabel().MouseDown += TitleLabel_MouseDown;
        GetTitleLabel().FlatStyle = FlatStyle.System;
        GetTitleLabel().Text = Text;
        GetTitleLabel().Font = GetLabelFont();

        // The border uses the same 15 radius that was used to measure the drag frame.
        DialogShadowHelper.ApplyRoundedBorder(this, 15, 1, BackColor);
        DialogShadowHelper.ApplyBorderWithLabel(this, 15, 1, ThemeApplier.Palette.AlertColor);

        Controls.Add(GetTitleLabel());
    }

    /// <summary>
    /// Flag indicating if an adjust and scaling have occured on the form.
    /// </summary>
    private bool HasBeenCalled()
    {
        return _beenCalled;
    }

    /// <summary>
    /// One-way latch: once true it can never be reset, so scaling runs only once for each form
    /// instance.
    /// </summary>
    private void SetHasBeenCalled(bool value)
    {
        if (!_beenCalled)
        {
            _beenCalled = value;
        }
    }

    private Size GetOrigSize()
    {
        return _origSize;
    }

    /// <summary>
    /// Only the first size is kept, so a later call cannot make scaling build on an already scaled
    /// size.
    /// </summary>
    private void SetOrigSize(Size value)
    {
        if (_origSize != Size.Empty)
        {
            return;
        }

        _origSize = value;
    }

    public Font GetTitleFont()
    {
        return _catpionFont;
    }

    public SolidBrush GetTitleBrush()
    {
        return this._captionBrush;
    }

    public Form GetOwnerForm()
    {
        return _dialogOwner;
    }

    public void SetOwnerForm(Form value)
    {
        _dialogOwner = value;
    }

    public bool GetCaptionVisible()
    {
        return _captionVisible;
    }

    public void SetCaptionVisible(bool value)
    {
        _captionVisible = value;
    }

    public bool IsAutoScaled()
    {
        return _autoScaled;
    }

    public void SetAutoScaled(bool value)
    {
        _autoScaled = value;
    }

    public Font GetLabelFont()
    {
        return _titleFont;
    }

    public void SetLabelFont(Font value)
    {
        this._titleFont = value;
    }

    public Label GetTitleLabel()
    {
        return this._titleLabel;
    }

    public void SetTitleLabel(Label value)
    {
        this._titleLabel = value;
    }

    /// <summary>
    /// Distance of the frame from the form's edge; the frame rectangle is measured again with it.
    /// </summary>
    public int BorderLineDistance
    {
        get { return _borderLineDistance; }
        set
        {
            _borderLineDistance = value;
            _frameRectangle = DialogShadowHelper.MeasureTextBounds(this, value);
        }
    }

    public bool IsDraggable()
    {
        return _draggable;
    }

    public void SetDraggable(bool value)
    {
        _draggable = value;
    }

    /// <summary>
    /// Adds a handler raised when the form has been scaled
    /// </summary>
    public void AddLayoutScaledHandler(EventHandler value)
    {
        // Lock-free add: retries CompareExchange until no other thread changed the delegate
        // between the read and the write.
        var handler = ChildrenResizedEvents;
        EventHandler eventHandler;
        do
        {
            eventHandler = handler;
            EventHandler value2 = (EventHandler)Delegate.Combine(eventHandler, value);
            handler = Interlocked.CompareExchange(ref ChildrenResizedEvents, value2, eventHandler);
        }

        while (handler != eventHandler);
    }

    /// <summary>
    /// Removes a handler raised when the form has been scaled
    /// </summary>
    public void RemoveLayoutScaledHandler(EventHandler value)
    {
        var handler = ChildrenResizedEvents;
        EventHandler eventHandler;
        do
        {
            eventHandler = handler;
            EventHandler value2 = (EventHandler)Delegate.Remove(eventHandler, value);
            handler = Interlocked.CompareExchange(ref ChildrenResizedEvents, value2, eventHandler);
        }

        while (handler != eventHandler);
    }

    /// <summary>
    /// Raising this event generate an adjust and scaling event.
    /// </summary>
    public virtual void ApplyScale()
    {
        // Guard so a recreated handle does not scale the form and its controls a second time.
        if (!HasBeenCalled())
        {
            SetHasBeenCalled(true);
        }
        else
        {
            return;
        }

        // Suspend the layout until the end.
        SuspendLayout();

        // Children are scaled before the form grows, while layout is suspended, so anchoring does
        // not move them twice.
        ResetSizeAndAnchorEmbeddedCtrls();

        // The size is saved before the form is scaled.
        SetOrigSize(this.Size);
        this.Size = new System.Drawing.Size(ScaleManager.ScaleInt(GetOrigSize().Width), ScaleManager.ScaleInt(GetOrigSize().Height));

        ResumeLayout(true);

        if (ChildrenResizedEvents != null)
        {
            ChildrenResizedEvents?.Invoke(this, EventArgs.Empty);
        }
    }

    /// <summary>
    /// Overriding Control event function.
    /// </summary>
    /// <param name="e"></param>
    protected override void OnHandleCreated(EventArgs e)
    {
        base.OnHandleCreated(e);
        // Subclasses can clear this flag and call ApplyScale themselves once their controls exist.
        if (autoLayoutOnHandleCreated)
        {
            ApplyScale();
        }
    }

    /// <summary>
    /// Scales and anchors the controls of the form and the content of embedded panels and group boxes.
    /// </summary>
    private void ResetSizeAndAnchorEmbeddedCtrls()
    {
        // Only direct children and one level inside panels and group boxes are scaled; deeper
        // nesting keeps its designer values.
        foreach (Control controlInForm in this.Controls)
        {
            // Adjust the row and Column styles of a Table Layout Panel
            if (controlInForm is TableLayoutPanel tableLayoutPanel)
            {
                foreach (RowStyle rowStyleInPanel in tableLayoutPanel.RowStyles)
                {
                    if (rowStyleInPanel.SizeType == SizeType.Absolute)
                    {
                        rowStyleInPanel.Height = ScaleManager.ScaleFloat(rowStyleInPanel.Height);
                    }
                }

                foreach (ColumnStyle columnStyleInPanel in tableLayoutPanel.ColumnStyles)
                {
                    if (columnStyleInPanel.SizeType == SizeType.Absolute)
                    {
                        columnStyleInPanel.Width = ScaleManager.ScaleFloat(columnStyleInPanel.Width);
                    }
                }
            }

            // Handle Panels
            if (controlInForm is Panel panel)
            {
                foreach (Control controlInPanel in panel.Controls)
                {
                    // Anchors are reset to top-left so a later form resize cannot stretch controls
                    // that were already placed at scaled positions.
                    controlInPanel.Anchor = AnchorStyles.Top | AnchorStyles.Left;
                    controlInPanel.Size = new Size(ScaleManager.ScaleInt(controlInPanel.Size.Width), ScaleManager.ScaleInt(controlInPanel.Size.Height));
                    controlInPanel.Location = new Point(ScaleManager.ScaleInt(controlInPanel.Location.X), ScaleManager.ScaleInt(controlInPanel.Location.Y));
                }
            }

            // Handle group boxes
            if (controlInForm is GroupBox groupBox)
            {
                foreach (Control controlInPanel in groupBox.Controls)
                {
                    controlInPanel.Anchor = AnchorStyles.Top | AnchorStyles.Left;
                    controlInPanel.Size = new Size(ScaleManager.ScaleInt(controlInPanel.Size.Width), ScaleManager.ScaleInt(controlInPanel.Size.Height));
                    controlInPanel.Location = new Point(ScaleManager.ScaleInt(controlInPanel.Location.X), ScaleManager.ScaleInt(controlInPanel.Location.Y));
                }
            }

            // The container itself is scaled after its children, so the children keep their
            // positions relative to it.
            controlInForm.Anchor = AnchorStyles.Top | AnchorStyles.Left;
            controlInForm.SetBounds(ScaleManager.ScaleInt(controlInForm.Bounds.X), ScaleManager.ScaleInt(controlInForm.Bounds.Y), ScaleManager.ScaleInt(controlInForm.Bounds.Width), ScaleManager.ScaleInt(controlInForm.Bounds.Height));
        }
    }

    /// <summary>
    /// Set the text display_caption caption
    /// </summary>
    /// <param name="e"></param>
    protected override void OnTextChanged(EventArgs e)
    {
        // The base constructor can raise TextChanged before the title label exists, so null is
        // checked.
        if (GetTitleLabel() != null)
        {
            GetTitleLabel().Text = this.Text;
        }

        base.OnTextChanged(e);
    }

    /// <summary>
    /// OnHandle Created, set the caption not to allow auto size
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    protected void OnTitleHandleCreated(object sender, EventArgs e)
    {
        base.OnHandleCreated(e);
        GetTitleLabel().AutoSize = false;
    }

    /// <summary>
    /// TextChanced, allow resize
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    protected void OnTitleTextChanged(object sender, EventArgs e)
    {
        base.OnTextChanged(e);
        GetTitleLabel().Size = GetTitleSize();
    }

    /// <summary>
    /// Measure the size of the texts and return it
    /// </summary>
    /// <returns></returns>
    private Size GetTitleSize()
    {
        // Width of text plus a suffix minus the suffix alone, so the padding MeasureText adds is
        // taken off only once.
        Size textSize = TextRenderer.MeasureText(StringLookup.GetString(-766025016), GetTitleLabel().Font);
        Size textSizeWithExtra = TextRenderer.MeasureText(GetTitleLabel().Text + StringLookup.GetString(-766025016), GetTitleLabel().Font);

        return new Size(textSizeWithExtra.Width - textSize.Width, textSizeWithExtra.Height);
    }

    /// <summary>
    /// Mouse down event, allow dragging in the display_caption
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void Caption_MouseDown(object sender, MouseEventArgs e)
    {
        // Only clicks inside the frame rectangle start a drag; the window is told the caption was
        // hit so the system moves it.
        if (e.Button == MouseButtons.Left && _frameRectangle.Contains(e.Location))
        {
            ReleaseCapture();
            int retValue = SendMessage(this.Handle, WM_NCLBUTTONDOWN, HT_CAPTION, 0);
        }
    }

    /// <summary>
    /// Mouse down event, allow dragging in the title
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void TitleLabel_MouseDown(object sender, MouseEventArgs e)
    {
        // e.Location is relative to the label, yet it is tested against the form's frame
        // rectangle.
        if (e.Button == MouseButtons.Left && _frameRectangle.Contains(e.Location))
        {
            ReleaseCapture();
            int retValue = SendMessage(this.Handle, WM_NCLBUTTONDOWN, HT_CAPTION, 0);
        }
    }

    /// <summary>
    /// Handle Dispose of system resources
    /// </summary>
    /// <param name="disposing"></param>
    protected override void Dispose(bool disposing)
    {
        if (disposing && (components != null))
        {
            components.Dispose();
        }

        base.Dispose(disposing);
    }

    /// <summary>
    /// Send an message with parameters to a different window
    /// </summary>
    /// <param name="hWnd"></param>
    /// <param name="Msg"></param>
    /// <param name="wParam"></param>
    /// <param name="lParam"></param>
    /// <returns></returns>
    [DllImport(
    "user32.dll", EntryPoint = "SendMessage")]
    private static extern int SendMessage(
        IntPtr hWnd,
        int Msg,
        int wParam,
        int lParam);

    /// <summary>
    /// Release the captured mouse
    /// </summary>
    /// <returns></returns>
    [DllImport(
    "user32.dll", EntryPoint = "ReleaseCapture")]
    private static extern bool ReleaseCapture();

    #region Windows Form Designer generated code

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
        this.SuspendLayout();
        //
        // FenleLinDialogBase
        //
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
        this.BackColor = System.Drawing.SystemColors.ActiveBorder;
        this.ClientSize = new System.Drawing.Size(831, 579);
        this.ForeColor = System.Drawing.Color.White;
        this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
        this.Name = StringLookup.GetString(-766089814);
        this.Padding = new System.Windows.Forms.Padding(10);
        this.Text = StringLookup.GetString(-766089814);
        this.ResumeLayout(false);
    }
    #endregion Windows Form Designer generated code
}
