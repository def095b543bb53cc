/*
 * Shows a yes/no prompt with an image, a message and an optional note, and returns the choice
 * through DialogResult. The constructor builds the controls in InitializeComponent, then decides
 * whether the note keeps its text; each button handler sets its result before closing, so a caller
 * of ShowDialog can read it.
 */
using System;
using System.ComponentModel;

/// <summary>
/// Defines <see cref="ConfirmDialog"/> class.
/// </summary>
public sealed class ConfirmDialog : FenleLin.Dialogs.FenleLinDialogBase {
  private IContainer components;
  private CaltaVex.DialogButton yesButton;
  private CaltaVex.DialogButton noButton;
  private System.Windows.Forms.PictureBox pictureBox2;
  private System.Windows.Forms.Label confirmationMessageLabel;
  private System.Windows.Forms.Label saveBootLabel;

  /// <summary>
  /// Initializes an instance of the <see cref="ConfirmDialog"/> class.
  /// </summary>
  /// <param name="bootSave">If true then bootsave information is included.</param>
  public ConfirmDialog(bool bootSave) {
    InitializeComponent();

    // InitializeComponent already fills this label, so it is cleared here to leave it blank when
    // bootSave is false.
    this.saveBootLabel.Text = string.Empty;

    if (bootSave) {
      this.saveBootLabel.Text = StringLookup.GetString(-766013285);
    }
  }

  private void YesButton_Click(object sender, EventArgs e) {
    // The result must be set before Close so that ShowDialog returns Yes.
    this.DialogResult = System.Windows.Forms.DialogResult.Yes;
    this.Close();
  }

  private void NoButton_Click(object sender, EventArgs e) {
    this.DialogResult = System.Windows.Forms.DialogResult.No;
    this.Close();
  }

  /// <summary>
  /// Releases underlying managed resources.
  /// </summary>
  /// <param name="disposing">If true then disposing managed objects.</param>
  protected override void Dispose(bool disposing) {
    // InitializeComponent does not assign components, so it can still be null here.
    if (disposing && this.components != null) {
      this.components.Dispose();
    }

    base.Dispose(disposing);
  }

  private void InitializeComponent() {
    var resources = new ComponentResourceManager(typeof(ConfirmDialog));
    this.yesButton = new CaltaVex.DialogButton();
    this.noButton = new CaltaVex.DialogButton();
    this.pictureBox2 = new System.Windows.Forms.PictureBox();
    this.confirmationMessageLabel = new System.Windows.Forms.Label();
    this.saveBootLabel = new System.Windows.Forms.Label();
    ((ISupportInitialize)this.pictureBox2).BeginInit();
    this.SuspendLayout();

    // 
    // yesButton
    // 
    this.yesButton.BackColor = System.Drawing.Color.FromArgb(0, 192, 0);
    this.yesButton.NormalBackColor = System.Drawing.Color.FromArgb(0, 192, 0);
    this.yesButton.BorderColor = System.Drawing.Color.FromArgb(15, 255, 15);
    this.yesButton.ContentPadding = 1;
    this.yesButton.CornerRadius = 4;
    this.yesButton.BorderWidth = 0;
    this.yesButton.Cursor = System.Windows.Forms.Cursors.Hand;
    this.yesButton.FlatAppearance.BorderSize = 0;
    this.yesButton.FlatAppearance.MouseDownBackColor = System.Drawing.Color.FromArgb(96, 255, 96);
    this.yesButton.FlatAppearance.MouseOverBackColor = System.Drawing.Color.FromArgb(15, 255, 15);
    this.yesButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
    this.yesButton.Font = new System.Drawing.Font(StringLookup.GetString(-766021353), 8F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
    this.yesButton.ForeColor = System.Drawing.Color.White;
    this.yesButton.Location = new System.Drawing.Point(463, 73);
    this.yesButton.Name = StringLookup.GetString(-766013183);
    this.yesButton.Size = new System.Drawing.Size(70, 28);
    this.yesButton.TabIndex = 1;
    this.yesButton.Text = StringLookup.GetString(-766013167);
    this.yesButton.TextColor = System.Drawing.Color.White;
    this.yesButton.SetStyle(CaltaVex.DialogButton.ButtonStyle.Success);
    this.yesButton.UseVisualStyleBackColor = false;
    this.yesButton.Click += new EventHandler(this.YesButton_Click);

    // 
    // noButton
    // 
    this.noButton.BackColor = System.Drawing.Color.FromArgb(220, 53, 69);
    this.noButton.NormalBackColor = System.Drawing.Color.FromArgb(220, 53, 69);
    this.noButton.BorderColor = System.Drawing.Color.FromArgb(228, 103, 116);
    this.noButton.ContentPadding = 1;
    this.noButton.CornerRadius = 4;
    this.noButton.BorderWidth = 0;
    this.noButton.Cursor = System.Windows.Forms.Cursors.Hand;
    this.noButton.FlatAppearance.BorderSize = 0;
    this.noButton.FlatAppearance.MouseDownBackColor = System.Drawing.Color.FromArgb(237, 154, 163);
    this.noButton.FlatAppearance.MouseOverBackColor = System.Drawing.Color.FromArgb(228, 103, 116);
    this.noButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
    this.noButton.Font = new System.Drawing.Font(StringLookup.GetString(-766021353), 8F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
    this.noButton.ForeColor = System.Drawing.Color.White;
    this.noButton.Location = new System.Drawing.Point(387, 73);
    this.noButton.Name = StringLookup.GetString(-766013141);
    this.noButton.Size = new System.Drawing.Size(70, 28);
    this.noButton.TabIndex = 2;
    this.noButton.Text = StringLookup.GetString(-766013126);
    this.noButton.TextColor = System.Drawing.Color.White;
    this.noButton.SetStyle(CaltaVex.DialogButton.ButtonStyle.Danger);
    this.noButton.UseVisualStyleBackColor = false;
    this.noButton.Click += new EventHandler(this.NoButton_Click);

    // 
    // pictureBox2
    // 
    this.pictureBox2.BackColor = System.Drawing.Color.Transparent;
    this.pictureBox2.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
    this.pictureBox2.Image = (System.Drawing.Image)resources.GetObject(StringLookup.GetString(-766013133));
    this.pictureBox2.InitialImage = ImageResources.GetBitmap2();
    this.pictureBox2.Location = new System.Drawing.Point(13, 24);
    this.pictureBox2.Name = StringLookup.GetString(-766012965);
    this.pictureBox2.Size = new System.Drawing.Size(70, 46);
    this.pictureBox2.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
    this.pictureBox2.TabIndex = 10;
    this.pictureBox2.TabStop = false;

    // 
    // confirmationMessageLabel
    // 
    this.confirmationMessageLabel.Location = new System.Drawing.Point(89, 24);
    this.confirmationMessageLabel.Name = StringLookup.GetString(-765984869);
    this.confirmationMessageLabel.Size = new System.Drawing.Size(444, 46);
    this.confirmationMessageLabel.TabIndex = 12;
    this.confirmationMessageLabel.Text = StringLookup.GetString(-766012947);
    this.confirmationMessageLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;

    // 
    // saveBootLabel
    // 
    this.saveBootLabel.BackColor = System.Drawing.Color.Transparent;
    this.saveBootLabel.Font = new System.Drawing.Font(StringLookup.GetString(-766021353), 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
    this.saveBootLabel.ForeColor = System.Drawing.Color.LightGray;
    this.saveBootLabel.Location = new System.Drawing.Point(13, 73);
    this.saveBootLabel.Name = StringLookup.GetString(-766012902);
    this.saveBootLabel.Size = new System.Drawing.Size(368, 28);
    this.saveBootLabel.TabIndex = 13;
    this.saveBootLabel.Text = StringLookup.GetString(-766013285);

    // 
    // ConfirmDialog
    // 
    this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
    this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
    this.ClientSize = new System.Drawing.Size(546, 114);
    this.Controls.Add(this.saveBootLabel);
    this.Controls.Add(this.confirmationMessageLabel);
    this.Controls.Add(this.pictureBox2);
    this.Controls.Add(this.noButton);
    this.Controls.Add(this.yesButton);
    this.Name = StringLookup.GetString(-766012895);
    this.Text = StringLookup.GetString(-766012733);
    ((ISupportInitialize)this.pictureBox2).EndInit();
    this.ResumeLayout(false);
  }
}
