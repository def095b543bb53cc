/*
 * Asks which firmware source to flash and reports the pick through Result, which the caller reads
 * after the dialog closes. The three buttons and Escape each set Result and close the form;
 * closing any other way leaves Result at None. The three-argument constructor compares the device,
 * expected and image versions and swaps the option pictures for a warning when a check fails. It
 * also hooks every control so that lblOutput shows hover text for the button under the cursor.
 * SetHoverText and SetRemindLaterBlocked change the hover text shown for the Reset To Auto button.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;

public sealed partial class UpdateDialog : FenleLin.Dialogs.FenleLinDialogBase
{
    private Version currentVersion;
    private Version targetVersion;
    private string hoverText;
    private System.ComponentModel.IContainer components;
    private System.Windows.Forms.PictureBox picDevice;
    private System.Windows.Forms.PictureBox picBootloaderInactive;
    private System.Windows.Forms.PictureBox picBootloaderActivated;
    private System.Windows.Forms.Label lblWarning;
    private CaltaVex.DialogButton btnSelectFlashFile;
    private CaltaVex.DialogButton btnSelectGenerated;
    private CaltaVex.DialogButton btnCancel;
    private main.FenleLinGroupBox grpOptions;
    private System.Windows.Forms.Label lblOutput;

    /// <summary>
    /// Stays None unless a button or Escape sets it.
    /// </summary>
    public UpdateChoice Result = UpdateChoice.None;

    public UpdateDialog()
    {
        InitializeComponent();
        KeyPreview = true;
    }


    /// <summary>
    /// The two version checks are independent, so when both hold, the image-version message
    /// overwrites the downgrade message. Either check hides the device picture, the
    /// inactive-bootloader picture and both selection buttons, leaving Cancel. Equal versions show
    /// no warning.
    /// </summary>
    public UpdateDialog(Version version, Version expectedVersion, Version imageVersion) : this()
    {
        currentVersion = version;
        targetVersion = expectedVersion;
        lblWarning.Visible = false;

        if (expectedVersion > version)
        {
            lblWarning.Text = "WARNING!" + Environment.NewLine
                + "You are downgrading the MDC-II device flash from version: " + expectedVersion.ToString()
                + Environment.NewLine
                + "Please note that this MDC-II device does not contain all the features and functions of the newer software." + Environment.NewLine +
                "If you still want to continue with this downgrade, please accept the message below.";
            picDevice.Visible = false;
            picBootloaderInactive.Visible = false;
            btnSelectFlashFile.Visible = false;
            btnSelectGenerated.Visible = false;
            this.lblWarning.Visible = true;
        }
        if (imageVersion > expectedVersion)
        {
            lblWarning.Text = "WARNING!" + Environment.NewLine
                + "Current version in the PC" + expectedVersion.ToString() +
                Environment.NewLine + "Image version in the flash  " + imageVersion.ToString() +
                Environment.NewLine + "Please try reflash with the same SW version you have in the PC or try with cold restart";
            picDevice.Visible = false;
            picBootloaderInactive.Visible = false;
            btnSelectFlashFile.Visible = false;
            btnSelectGenerated.Visible = false;
            this.lblWarning.Visible = true;
        }

        // This must run after InitializeComponent, which this() calls, so that the controls exist.
        // Controls added later are not hooked.
        HookMouseEvents(this);
    }

    public void SetMessageVisible(bool visible)
    {
        lblWarning.Visible = visible;
    }

    /// <summary>
    /// Disabling Reset To Auto is also the condition under which UpdateHoverText shows the text
    /// stored by SetHoverText for that button.
    /// </summary>
    public void SetRemindLaterBlocked(bool isresetautotriggercode)
    {
        btnSelectGenerated.Enabled = !isresetautotriggercode;
    }

    public void SetHoverText(string txt)
    {
        hoverText = txt;
    }

    public string GetHoverText()
    {
        return hoverText;
    }


    private void HookMouseEvents(Control c)
    {
        c.MouseMove += OnControlMouseMove;
        c.MouseLeave += OnControlMouseLeave;
        foreach (Control cc in c.Controls)
        {
            HookMouseEvents(cc);
        }
    }


    private void OnSelectFileClick(object sender, EventArgs e)
    {
        this.Result = UpdateChoice.OK;
        this.Close();
    }

    private void OnCancelClick(object sender, EventArgs e)
    {
        this.Result = UpdateChoice.Cancel;
        this.Close();
    }

    /// <summary>
    /// The form receives keys before the focused button only because the constructor sets
    /// KeyPreview.
    /// </summary>
    private void OnDialogKeyDown(object sender, KeyEventArgs e)
    {
        if (e.KeyCode == Keys.Escape)
        {
            e.Handled = true;
            this.Result = UpdateChoice.Cancel;
            this.Close();
        }
    }

    private void ShowHoverTextAtPoint(object sender, MouseEventArgs e)
    {
        Control c = this.GetChildAtPoint(e.Location);
        if (c == btnCancel)
        {
            this.lblOutput.Text = "Close Window.";
        }
        else if (c == this.btnSelectFlashFile)
        {
            this.lblOutput.Text = "Select universal binary file and flash it to the device.";
        }
        else if (c == this.btnSelectGenerated)
        {
            if (GetHoverText() != string.Empty)
            {
                this.lblOutput.Text = GetHoverText();
            }
            else
            {
                this.lblOutput.Text = "Reset to automatic selection of firmware to flash to the device.";
            }
        }
        else
        {
            this.lblOutput.Text = string.Empty;
        }
    }

    private void OnControlMouseMove(object sender, MouseEventArgs e)
    {
        UpdateHoverText();
    }

    /// <summary>
    /// This also fires when the cursor moves from one child to another or onto the form itself. The
    /// label is cleared only once the cursor leaves the form's client area, which is compared in
    /// screen coordinates to match Cursor.Position.
    /// </summary>
    private void OnControlMouseLeave(object sender, EventArgs e)
    {
        if (!this.RectangleToScreen(this.ClientRectangle).Contains(Cursor.Position))
        {
            this.lblOutput.Text = string.Empty;
        }
    }

    /// <summary>
    /// Hidden controls never count, so buttons hidden by a version warning produce no hover text
    /// even though they keep their bounds.
    /// </summary>
    private static bool IsCursorOver(Control c)
    {
        if (c.Visible)
        {
            return c.RectangleToScreen(c.ClientRectangle).Contains(Cursor.Position);
        }
        return false;
    }

    /// <summary>
    /// Finds the visible button under the cursor, then chooses its text. For Reset To Auto, the
    /// stored hover text is used only while the button is disabled and the text is non-empty. The
    /// label is written only when its text changes, so repeated mouse moves do not keep resetting
    /// it.
    /// </summary>
    private void UpdateHoverText()
    {
        Control aa;
        if (IsCursorOver(btnCancel))
        {
            aa = btnCancel;
        }
        else if (IsCursorOver(btnSelectFlashFile))
        {
            aa = btnSelectFlashFile;
        }
        else if (IsCursorOver(btnSelectGenerated))
        {
            aa = btnSelectGenerated;
        }
        else
        {
            aa = null;
        }

        string s;
        if (aa == btnCancel)
        {
            s = "Close Window.";
        }
        else if (aa == btnSelectFlashFile)
        {
            s = "Select universal binary file and flash it to the device.";
        }
        else if (aa == btnSelectGenerated)
        {
            if (!btnSelectGenerated.Enabled && !String.IsNullOrEmpty(GetHoverText()))
            {
                s = GetHoverText();
            }
            else
            {
                s = "Reset to automatic selection of firmware to flash to the device.";
            }
        }
        else
        {
            s = string.Empty;
        }


        if (lblOutput.Text != s)
        {
            lblOutput.Text = s;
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


    /// <summary>
    /// Builds the layout and wires the buttons. Select Image File maps to OK, Cancel maps to
    /// Cancel, and Reset To Auto uses an inline handler that sets Retry.
    /// </summary>
    private void InitializeComponent()
    {
        ComponentResourceManager resources = new ComponentResourceManager(typeof(UpdateDialog));
        grpOptions = new main.FenleLinGroupBox();
        picBootloaderActivated = new System.Windows.Forms.PictureBox();
        picBootloaderInactive = new System.Windows.Forms.PictureBox();
        picDevice = new System.Windows.Forms.PictureBox();
        btnSelectFlashFile = new CaltaVex.DialogButton();
        btnSelectGenerated = new CaltaVex.DialogButton();
        btnCancel = new CaltaVex.DialogButton();
        lblOutput = new System.Windows.Forms.Label();
        lblWarning = new System.Windows.Forms.Label();
        grpOptions.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)(this.picBootloaderActivated)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.picBootloaderInactive)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.picDevice)).BeginInit();
        this.SuspendLayout();
        this.grpOptions.BackColor = System.Drawing.Color.Transparent;
        this.grpOptions.SetBorderColor(System.Drawing.Color.FromArgb(61, 61, 61));
        this.grpOptions.Controls.Add(this.picBootloaderActivated);
        this.grpOptions.Controls.Add(this.picBootloaderInactive);
        this.grpOptions.Controls.Add(this.picDevice);
        this.grpOptions.Controls.Add(this.btnSelectFlashFile);
        this.grpOptions.Controls.Add(this.btnSelectGenerated);
        this.grpOptions.Controls.Add(this.btnCancel);
        this.grpOptions.SetFillColor(System.Drawing.Color.Transparent);
        this.grpOptions.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        this.grpOptions.ForeColor = System.Drawing.Color.White;
        this.grpOptions.SetHoverIndex(0);
        this.grpOptions.Location = new System.Drawing.Point(40, 90);
        this.grpOptions.Name = "groupBox1";
        this.grpOptions.SetSelectedIndex(0);
        this.grpOptions.Size = new System.Drawing.Size(620, 263);
        this.grpOptions.TabIndex = 5;
        this.grpOptions.SetTabbed(false);
        this.grpOptions.TabStop = false;
        this.grpOptions.Text = "Options";
        this.picBootloaderActivated.Image = ((System.Drawing.Image)(resources.GetObject("mdCII_Bootloader_Activated.Image")));
        this.picBootloaderActivated.Location = new System.Drawing.Point(414, 29);
        this.picBootloaderActivated.Name = "mdCII_Bootloader_Activated";
        this.picBootloaderActivated.Size = new System.Drawing.Size(185, 128);
        this.picBootloaderActivated.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
        this.picBootloaderActivated.TabIndex = 5;
        this.picBootloaderActivated.TabStop = false;
        this.picBootloaderInactive.Image = ((System.Drawing.Image)(resources.GetObject("mdCII_Bootloader_Inactive.Image")));
        this.picBootloaderInactive.Location = new System.Drawing.Point(214, 29);
        this.picBootloaderInactive.Name = "mdCII_Bootloader_Inactive";
        this.picBootloaderInactive.Size = new System.Drawing.Size(185, 128);
        this.picBootloaderInactive.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
        this.picBootloaderInactive.TabIndex = 4;
        this.picBootloaderInactive.TabStop = false;
        this.picDevice.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
        this.picDevice.Image = ((System.Drawing.Image)(resources.GetObject("mdCII.Image")));
        this.picDevice.Location = new System.Drawing.Point(14, 29);
        this.picDevice.Name = "mdCII";
        this.picDevice.Size = new System.Drawing.Size(185, 128);
        this.picDevice.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
        this.picDevice.TabIndex = 3;
        this.picDevice.TabStop = false;
        this.btnSelectFlashFile.BackColor = System.Drawing.Color.FromArgb(55, 55, 60);
        this.btnSelectFlashFile.NormalBackColor = System.Drawing.Color.FromArgb(55, 55, 60);
        this.btnSelectFlashFile.BorderColor = System.Drawing.Color.FromArgb(102, 102, 111);
        this.btnSelectFlashFile.ContentPadding = 1;
        this.btnSelectFlashFile.CornerRadius = 4;
        this.btnSelectFlashFile.BorderWidth = 0;
        this.btnSelectFlashFile.Cursor = System.Windows.Forms.Cursors.Hand;
        this.btnSelectFlashFile.FlatAppearance.BorderSize = 0;
        this.btnSelectFlashFile.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
        this.btnSelectFlashFile.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Bold);
        this.btnSelectFlashFile.ForeColor = System.Drawing.Color.White;
        this.btnSelectFlashFile.Location = new System.Drawing.Point(14, 181);
        this.btnSelectFlashFile.Name = "btnSelectFlashFile";
        this.btnSelectFlashFile.Size = new System.Drawing.Size(185, 31);
        this.btnSelectFlashFile.TabIndex = 0;
        this.btnSelectFlashFile.Text = "Select Image File";
        this.btnSelectFlashFile.TextColor = System.Drawing.Color.White;
        this.btnSelectFlashFile.SetStyle(CaltaVex.DialogButton.ButtonStyle.ENormal);
        this.btnSelectFlashFile.UseVisualStyleBackColor = true;
        this.btnSelectFlashFile.Click += new System.EventHandler(OnSelectFileClick);
        this.btnSelectGenerated.BackColor = System.Drawing.Color.FromArgb(55, 55, 60);
        this.btnSelectGenerated.NormalBackColor = System.Drawing.Color.FromArgb(55, 55, 60);
        this.btnSelectGenerated.BorderColor = System.Drawing.Color.FromArgb(102, 102, 111);
        this.btnSelectGenerated.ContentPadding = 1;
        this.btnSelectGenerated.CornerRadius = 4;
        this.btnSelectGenerated.BorderWidth = 0;
        this.btnSelectGenerated.Cursor = System.Windows.Forms.Cursors.Hand;
        this.btnSelectGenerated.FlatAppearance.BorderSize = 0;
        this.btnSelectGenerated.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
        this.btnSelectGenerated.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Bold);
        this.btnSelectGenerated.ForeColor = System.Drawing.Color.White;
        this.btnSelectGenerated.Location = new System.Drawing.Point(214, 181);
        this.btnSelectGenerated.Name = "btnSelectGenerated";
        this.btnSelectGenerated.Size = new System.Drawing.Size(185, 31);
        this.btnSelectGenerated.TabIndex = 1;
        this.btnSelectGenerated.Text = "Reset To Auto";
        this.btnSelectGenerated.TextColor = System.Drawing.Color.White;
        this.btnSelectGenerated.SetStyle(CaltaVex.DialogButton.ButtonStyle.ENormal);
        this.btnSelectGenerated.UseVisualStyleBackColor = true;
        this.btnSelectGenerated.Click += delegate (object send, EventArgs ee) { Result = UpdateChoice.Retry; this.Close(); };
        this.btnCancel.BackColor = System.Drawing.Color.FromArgb(55, 55, 60);
        this.btnCancel.NormalBackColor = System.Drawing.Color.FromArgb(55, 55, 60);
        this.btnCancel.BorderColor = System.Drawing.Color.FromArgb(102, 102, 111);
        this.btnCancel.ContentPadding = 1;
        this.btnCancel.CornerRadius = 4;
        this.btnCancel.BorderWidth = 0;
        this.btnCancel.Cursor = System.Windows.Forms.Cursors.Hand;
        this.btnCancel.FlatAppearance.BorderSize = 0;
        this.btnCancel.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
        this.btnCancel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Bold);
        this.btnCancel.ForeColor = System.Drawing.Color.White;
        this.btnCancel.Location = new System.Drawing.Point(414, 181);
        this.btnCancel.Name = "btnCancel";
        this.btnCancel.Size = new System.Drawing.Size(185, 31);
        this.btnCancel.TabIndex = 2;
        this.btnCancel.Text = "Cancel";
        this.btnCancel.TextColor = System.Drawing.Color.White;
        this.btnCancel.SetStyle(CaltaVex.DialogButton.ButtonStyle.ENormal);
        this.btnCancel.UseVisualStyleBackColor = true;
        this.btnCancel.Click += new System.EventHandler(this.OnCancelClick);
        this.lblOutput.BackColor = System.Drawing.Color.Transparent;
        this.lblOutput.ForeColor = System.Drawing.Color.OrangeRed;
        this.lblOutput.Location = new System.Drawing.Point(56, 356);
        this.lblOutput.Name = "lblOutput";
        this.lblOutput.Size = new System.Drawing.Size(588, 54);
        this.lblOutput.TabIndex = 8;
        this.lblWarning.BackColor = System.Drawing.Color.Transparent;
        this.lblWarning.ForeColor = System.Drawing.Color.OrangeRed;
        this.lblWarning.Location = new System.Drawing.Point(56, 19);
        this.lblWarning.Name = "lblOutput";
        this.lblWarning.Size = new System.Drawing.Size(588, 68);
        this.lblWarning.TabIndex = 7;
        this.lblWarning.Text = "Output";
        this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.BackColor = System.Drawing.Color.FromArgb(25, 25, 25);
        this.ClientSize = new System.Drawing.Size(701, 428);
        this.Controls.Add(this.lblWarning);
        this.Controls.Add(this.lblOutput);
        this.Controls.Add(this.grpOptions);
        this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
        this.Margin = new System.Windows.Forms.Padding(5, 6, 5, 6);
        this.Name = "fUpdate";
        this.Text = "Select file to flash";
        this.KeyDown += new System.Windows.Forms.KeyEventHandler(OnDialogKeyDown);
        this.grpOptions.ResumeLayout(false);
        ((System.ComponentModel.ISupportInitialize)(this.picBootloaderActivated)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.picBootloaderInactive)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.picDevice)).EndInit();
        this.ResumeLayout(false);
    }
}
