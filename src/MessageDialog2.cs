/*
 * Builds a modal message dialog that shows a text, an optional system icon and up to three
 * buttons, each of which closes the dialog with a fixed DialogResult. The full constructor stores
 * the requested button set, icon, texts and styles, then lets SetupButtons choose which buttons
 * appear, what they say and what they return. The icon enum is turned into a bitmap of the
 * matching system icon. The three click handlers copy the result that SetupButtons stored for
 * their button into DialogResult and close the form.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

public sealed class MessageDialog2 : FenleLin.Dialogs.FenleLinDialogBase
{
    private readonly MessageBoxButtons buttons;
    private readonly MessageBoxIcon icon;
    /// <summary>
    /// Written only by SetupButtons and read by the click handlers. A button that SetupButtons
    /// leaves unused keeps the enum default, DialogResult.None.
    /// </summary>
    private DialogResult firstButtonResult;
    private DialogResult secondButtonResult;
    private DialogResult thirdButtonResult;
    /// <summary>
    /// Caller label overrides. A null or empty value keeps the label that SetupButtons picked.
    /// </summary>
    private readonly string firstButtonText;
    private readonly string secondButtonText;
    private readonly string thirdButtonText;
    /// <summary>
    /// Caller style overrides. A null value keeps the style applied in InitializeComponent.
    /// </summary>
    private readonly CaltaVex.DialogButton.ButtonStyle? firstButtonStyle;
    private readonly CaltaVex.DialogButton.ButtonStyle? secondButtonStyle;
    private readonly CaltaVex.DialogButton.ButtonStyle? thirdButtonStyle;
    private IContainer components;
    private CaltaVex.DialogButton firstButton;
    private CaltaVex.DialogButton secondButton;
    private CaltaVex.DialogButton thirdButton;
    private Label messageLabel;
    private PictureBox iconPictureBox;
    private TableLayoutPanel layoutPanel;

    /// <summary>
    /// Only builds the controls. SetupButtons is never called, so all three buttons stay hidden as
    /// InitializeComponent left them, and no click handlers are attached.
    /// </summary>
    public MessageDialog2()
    {
        InitializeComponent();
    }

    public MessageDialog2(string message, string caption = "", MessageBoxButtons buttons = MessageBoxButtons.OK, MessageBoxIcon icon = MessageBoxIcon.Asterisk, string firstButtonText = null, string secondButtonText = null, string thirdButtonText = null, CaltaVex.DialogButton.ButtonStyle? firstButtonStyle = null, CaltaVex.DialogButton.ButtonStyle? secondButtonStyle = null, CaltaVex.DialogButton.ButtonStyle? thirdButtonStyle = null)
    {
        InitializeComponent();
        Text = caption;
        this.buttons = buttons;
        this.icon = icon;
        this.firstButtonText = firstButtonText;
        this.secondButtonText = secondButtonText;
        this.thirdButtonText = thirdButtonText;
        this.firstButtonStyle = firstButtonStyle;
        this.secondButtonStyle = secondButtonStyle;
        this.thirdButtonStyle = thirdButtonStyle;
        messageLabel.Text = message;
        // Must run after the text and style fields above are assigned, because SetupButtons reads
        // them to override its default labels and styles.
        SetupButtons();

        // Each test compares the stored icon with one enum value, and at most one sets systemIcon.
        // Stop shares the Error image, and None or any unlisted value leaves null, which hides the
        // image. For example, Warning gives SystemIcons.Warning, which is converted to a bitmap
        // below.
        iconPictureBox.Image = null;
        Icon systemIcon = null;
        if (GetIcon() == MessageBoxIcon.Asterisk)
            systemIcon = SystemIcons.Asterisk;
        if (GetIcon() == MessageBoxIcon.Error)
            systemIcon = SystemIcons.Error;
        if (GetIcon() == MessageBoxIcon.Exclamation)
            systemIcon = SystemIcons.Exclamation;
        if (GetIcon() == MessageBoxIcon.Hand)
            systemIcon = SystemIcons.Hand;
        if (GetIcon() == MessageBoxIcon.Information)
            systemIcon = SystemIcons.Information;
        if (GetIcon() == MessageBoxIcon.None)
            systemIcon = null;
        if (GetIcon() == MessageBoxIcon.Question)
            systemIcon = SystemIcons.Question;
        if (GetIcon() == MessageBoxIcon.Stop)
            systemIcon = SystemIcons.Error;
        if (GetIcon() == MessageBoxIcon.Warning)
            systemIcon = SystemIcons.Warning;

        iconPictureBox.Image?.Dispose();
        // ToBitmap creates a new Bitmap that the picture box then holds.
        iconPictureBox.Image = systemIcon != null ? systemIcon.ToBitmap() : null;

        // Handlers and fonts are attached to all three buttons, including hidden ones.
        // GetTitleFont replaces the font set in InitializeComponent.
        firstButton.Click += FirstButton_Click;
        firstButton.Font = GetTitleFont();
        secondButton.Click += SecondButton_Click;
        secondButton.Font = GetTitleFont();
        thirdButton.Click += ThirdButton_Click;
        thirdButton.Font = GetTitleFont();
    }

    public MessageBoxButtons GetButtons()
    {
        return buttons;
    }

    public MessageBoxIcon GetIcon()
    {
        return icon;
    }

    private void FirstButton_Click(object sender, EventArgs e)
    {
        // DialogResult becomes the value ShowDialog returns to the caller.
        DialogResult = firstButtonResult;
        Close();
    }

    private void SecondButton_Click(object sender, EventArgs e)
    {
        DialogResult = secondButtonResult;
        Close();
    }

    private void ThirdButton_Click(object sender, EventArgs e)
    {
        DialogResult = thirdButtonResult;
        Close();
    }

    /// <summary>
    /// Picks the visible buttons from the stored MessageBoxButtons value. firstButton sits in the
    /// rightmost table column, so buttons fill in from the right. For example, YesNoCancel shows
    /// Yes on the right, then No, then Cancel, returning Yes, No or Cancel. Caller texts and styles
    /// are applied after the switch, so they win over the defaults.
    /// </summary>
    private void SetupButtons()
    {
        switch (GetButtons())
        {
            case MessageBoxButtons.OK:
                firstButton.Visible = true;
                firstButton.Text = StringLookup.GetString(-765985238);
                firstButtonResult = DialogResult.OK;
                break;
            case MessageBoxButtons.OKCancel:
                firstButton.Visible = true;
                firstButton.Text = StringLookup.GetString(-765985238);
                firstButtonResult = DialogResult.OK;
                secondButton.Visible = true;
                secondButton.Text = StringLookup.GetString(-765985226);
                secondButtonResult = DialogResult.Cancel;
                break;
            case MessageBoxButtons.YesNo:
                firstButton.Visible = true;
                firstButton.Text = StringLookup.GetString(-766013167);
                firstButtonResult = DialogResult.Yes;
                secondButton.Visible = true;
                secondButton.Text = StringLookup.GetString(-766013126);
                secondButtonResult = DialogResult.No;
                break;
            case MessageBoxButtons.YesNoCancel:
                firstButton.Visible = true;
                firstButton.Text = StringLookup.GetString(-766013167);
                firstButtonResult = DialogResult.Yes;
                secondButton.Visible = true;
                secondButton.Text = StringLookup.GetString(-766013126);
                secondButtonResult = DialogResult.No;
                thirdButton.Visible = true;
                thirdButton.Text = StringLookup.GetString(-765985226);
                thirdButtonResult = DialogResult.Cancel;
                break;
            case MessageBoxButtons.RetryCancel:
                firstButton.Visible = true;
                firstButton.Text = StringLookup.GetString(-766089721);
                firstButtonResult = DialogResult.Retry;
                secondButton.Visible = true;
                secondButton.Text = StringLookup.GetString(-765985226);
                secondButtonResult = DialogResult.Cancel;
                break;
            case MessageBoxButtons.AbortRetryIgnore:
                firstButton.Visible = true;
                firstButton.Text = StringLookup.GetString(-766089721);
                firstButtonResult = DialogResult.Retry;
                secondButton.Visible = true;
                secondButton.Text = StringLookup.GetString(-766089709);
                secondButtonResult = DialogResult.Abort;
                thirdButton.Visible = true;
                thirdButton.Text = StringLookup.GetString(-766089681);
                thirdButtonResult = DialogResult.Ignore;
                break;
            // Any other MessageBoxButtons value falls back to a single OK button.
            default:
                firstButton.Visible = true;
                firstButton.Text = StringLookup.GetString(-765985238);
                firstButtonResult = DialogResult.OK;
                break;
        }

        // Applied regardless of visibility. A label given for a button the chosen set does not
        // show changes its text but leaves it hidden.
        if (!string.IsNullOrEmpty(firstButtonText))
            firstButton.Text = firstButtonText;
        if (!string.IsNullOrEmpty(secondButtonText))
            secondButton.Text = secondButtonText;
        if (!string.IsNullOrEmpty(thirdButtonText))
            thirdButton.Text = thirdButtonText;

        // Replaces the style InitializeComponent set, e.g. Success on firstButton, only when a
        // caller value was passed.
        if (firstButtonStyle.HasValue)
            firstButton.SetStyle(firstButtonStyle.Value);
        if (secondButtonStyle.HasValue)
            secondButton.SetStyle(secondButtonStyle.Value);
        if (thirdButtonStyle.HasValue)
            thirdButton.SetStyle(thirdButtonStyle.Value);
    }

    /// <summary>
    /// Disposes the component container only when called from Dispose(), not from a finalizer, then
    /// lets the base form release its controls.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (disposing && components != null)
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    /// <summary>
    /// Creates the three buttons hidden, each with its own colours and style. It places the icon
    /// and the four-column-wide message in the middle row of a five-column, three-row table, with
    /// the buttons in the bottom row. Layout stays suspended until every control has been added.
    /// </summary>
    private void InitializeComponent()
    {
        ComponentResourceManager resources = new ComponentResourceManager(typeof(MessageDialog2));
        firstButton = new CaltaVex.DialogButton();
        secondButton = new CaltaVex.DialogButton();
        thirdButton = new CaltaVex.DialogButton();
        messageLabel = new Label();
        iconPictureBox = new PictureBox();
        layoutPanel = new TableLayoutPanel();
        ((ISupportInitialize)iconPictureBox).BeginInit();
        layoutPanel.SuspendLayout();
        SuspendLayout();
        //
        // firstButton
        //
        firstButton.BackColor = Color.FromArgb(0, 192, 0);
        firstButton.NormalBackColor = Color.FromArgb(0, 192, 0);
        firstButton.BorderColor = Color.FromArgb(15, 255, 15);
        firstButton.ContentPadding = 1;
        firstButton.CornerRadius = 4;
        firstButton.BorderWidth = 0;
        firstButton.Cursor = Cursors.Hand;
        firstButton.Dock = DockStyle.Fill;
        firstButton.FlatAppearance.BorderSize = 0;
        firstButton.FlatAppearance.MouseDownBackColor = Color.FromArgb(96, 255, 96);
        firstButton.FlatAppearance.MouseOverBackColor = Color.FromArgb(15, 255, 15);
        firstButton.FlatStyle = FlatStyle.Flat;
        firstButton.Font = new Font(StringLookup.GetString(-766021353), 8f, FontStyle.Bold, GraphicsUnit.Point, 0);
        firstButton.ForeColor = Color.White;
        firstButton.Location = new Point(311, 111);
        firstButton.Margin = new Padding(3, 2, 2, 2);
        firstButton.Name = StringLookup.GetString(-766089668);
        firstButton.Size = new Size(70, 27);
        firstButton.TabIndex = 3;
        firstButton.Text = StringLookup.GetString(-766089668);
        firstButton.TextColor = Color.White;
        firstButton.SetStyle(CaltaVex.DialogButton.ButtonStyle.Success);
        firstButton.UseVisualStyleBackColor = false;
        firstButton.Visible = false;
        //
        // secondButton
        //
        secondButton.BackColor = Color.FromArgb(220, 53, 69);
        secondButton.NormalBackColor = Color.FromArgb(220, 53, 69);
        secondButton.BorderColor = Color.FromArgb(228, 103, 116);
        secondButton.ContentPadding = 1;
        secondButton.CornerRadius = 4;
        secondButton.BorderWidth = 0;
        secondButton.Cursor = Cursors.Hand;
        secondButton.Dock = DockStyle.Fill;
        secondButton.FlatAppearance.BorderSize = 0;
        secondButton.FlatAppearance.MouseDownBackColor = Color.FromArgb(237, 154, 163);
        secondButton.FlatAppearance.MouseOverBackColor = Color.FromArgb(228, 103, 116);
        secondButton.FlatStyle = FlatStyle.Flat;
        secondButton.Font = new Font(StringLookup.GetString(-766021353), 8f, FontStyle.Bold, GraphicsUnit.Point, 0);
        secondButton.ForeColor = Color.White;
        secondButton.Location = new Point(237, 111);
        secondButton.Margin = new Padding(3, 2, 1, 2);
        secondButton.Name = StringLookup.GetString(-766089526);
        secondButton.Size = new Size(70, 27);
        secondButton.TabIndex = 4;
        secondButton.Text = StringLookup.GetString(-766089526);
        secondButton.TextColor = Color.White;
        secondButton.SetStyle(CaltaVex.DialogButton.ButtonStyle.Danger);
        secondButton.UseVisualStyleBackColor = false;
        secondButton.Visible = false;
        //
        // thirdButton
        //
        thirdButton.BackColor = Color.DarkOrange;
        thirdButton.NormalBackColor = Color.DarkOrange;
        thirdButton.BorderColor = Color.FromArgb(255, 169, 64);
        thirdButton.ContentPadding = 1;
        thirdButton.CornerRadius = 4;
        thirdButton.BorderWidth = 0;
        thirdButton.Cursor = Cursors.Hand;
        thirdButton.Dock = DockStyle.Fill;
        thirdButton.FlatAppearance.BorderSize = 0;
        thirdButton.FlatAppearance.MouseDownBackColor = Color.FromArgb(255, 198, 128);
        thirdButton.FlatAppearance.MouseOverBackColor = Color.FromArgb(255, 169, 64);
        thirdButton.FlatStyle = FlatStyle.Flat;
        thirdButton.Font = new Font(StringLookup.GetString(-766021353), 8f, FontStyle.Bold, GraphicsUnit.Point, 0);
        thirdButton.ForeColor = Color.White;
        thirdButton.Location = new Point(163, 111);
        thirdButton.Margin = new Padding(3, 2, 1, 2);
        thirdButton.Name = StringLookup.GetString(-766089512);
        thirdButton.Size = new Size(70, 27);
        thirdButton.TabIndex = 5;
        thirdButton.Text = StringLookup.GetString(-766089512);
        thirdButton.TextColor = Color.White;
        thirdButton.SetStyle(CaltaVex.DialogButton.ButtonStyle.Warning);
        thirdButton.UseVisualStyleBackColor = false;
        thirdButton.Visible = false;
        //
        // messageLabel
        //
        layoutPanel.SetColumnSpan(messageLabel, 4);
        messageLabel.Dock = DockStyle.Fill;
        messageLabel.ForeColor = SystemColors.ControlLightLight;
        messageLabel.ImageAlign = ContentAlignment.MiddleLeft;
        messageLabel.Location = new Point(60, 31);
        messageLabel.Name = StringLookup.GetString(-765999684);
        messageLabel.Size = new Size(320, 78);
        messageLabel.TabIndex = 7;
        messageLabel.Text = resources.GetString(StringLookup.GetString(-766089514));
        messageLabel.TextAlign = ContentAlignment.MiddleLeft;
        //
        // iconPictureBox
        //
        iconPictureBox.BackColor = Color.Transparent;
        iconPictureBox.BackgroundImageLayout = ImageLayout.Center;
        iconPictureBox.Dock = DockStyle.Fill;
        iconPictureBox.Image = (Image)resources.GetObject(StringLookup.GetString(-766089480));
        iconPictureBox.InitialImage = ImageResources.GetBitmap2();
        iconPictureBox.Location = new Point(3, 34);
        iconPictureBox.Name = StringLookup.GetString(-766089600);
        iconPictureBox.Size = new Size(51, 72);
        iconPictureBox.SizeMode = PictureBoxSizeMode.CenterImage;
        iconPictureBox.TabIndex = 9;
        iconPictureBox.TabStop = false;
        //
        // layoutPanel
        //
        layoutPanel.BackColor = Color.Transparent;
        layoutPanel.ColumnCount = 5;
        layoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 35.625f));
        layoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 64.375f));
        layoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 74f));
        layoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 74f));
        layoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 74f));
        layoutPanel.Controls.Add(messageLabel, 1, 1);
        layoutPanel.Controls.Add(thirdButton, 2, 2);
        layoutPanel.Controls.Add(secondButton, 3, 2);
        layoutPanel.Controls.Add(firstButton, 4, 2);
        layoutPanel.Controls.Add(iconPictureBox, 0, 1);
        layoutPanel.Location = new Point(13, 14);
        layoutPanel.Margin = new Padding(3, 4, 3, 3);
        layoutPanel.Name = StringLookup.GetString(-765999058);
        layoutPanel.RowCount = 3;
        layoutPanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 31f));
        layoutPanel.RowStyles.Add(new RowStyle(SizeType.Percent, 100f));
        layoutPanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 31f));
        layoutPanel.Size = new Size(383, 140);
        layoutPanel.TabIndex = 10;
        //
        // MessageDialog2
        //
        AutoScaleDimensions = new SizeF(6f, 13f);
        AutoScaleMode = AutoScaleMode.Font;
        ClientSize = new Size(409, 167);
        Controls.Add(layoutPanel);
        Name = StringLookup.GetString(-766089582);
        Text = StringLookup.GetString(-766089538);
        ((ISupportInitialize)iconPictureBox).EndInit();
        layoutPanel.ResumeLayout(false);
        ResumeLayout(false);
    }
}
