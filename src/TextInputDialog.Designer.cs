using System.Drawing;
using System.Windows.Forms;

partial class TextInputDialog
{
    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components = null;

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
    protected override void Dispose(bool disposing)
    {
        if (disposing && (components != null))
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    #region Windows Form Designer generated code

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
        this.mtxbText = new System.Windows.Forms.TextBox();
        this.mbOk = new CaltaVex.DialogButton();
        this.mbCancel = new CaltaVex.DialogButton();
        this.SuspendLayout();
        // 
        // mtxbText
        // 
        this.mtxbText.Location = new System.Drawing.Point(25, 22);
        this.mtxbText.Name = "mtxbText";
        this.mtxbText.Size = new System.Drawing.Size(219, 20);
        this.mtxbText.TabIndex = 0;
        // 
        // mbOk
        // 
        this.mbOk.BackColor = Color.FromArgb(0, 192, 0);
        this.mbOk.NormalBackColor = Color.FromArgb(0, 192, 0);
        this.mbOk.BorderColor = Color.FromArgb(15, 255, 15);
        this.mbOk.ContentPadding = 1;
        this.mbOk.CornerRadius = 4;
        this.mbOk.BorderWidth = 0;
        this.mbOk.Cursor = Cursors.Hand;
        this.mbOk.FlatAppearance.BorderSize = 0;
        this.mbOk.FlatAppearance.MouseDownBackColor = Color.FromArgb(96, 255, 96);
        this.mbOk.FlatAppearance.MouseOverBackColor = Color.FromArgb(15, 255, 15);
        this.mbOk.FlatStyle = FlatStyle.Flat;
        this.mbOk.Font = new Font("Microsoft Sans Serif", 8F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
        this.mbOk.ForeColor = System.Drawing.Color.White;
        this.mbOk.Location = new System.Drawing.Point(169, 48);
        this.mbOk.Name = "mbOk";
        this.mbOk.Size = new System.Drawing.Size(75, 28);
        this.mbOk.TabIndex = 1;
        this.mbOk.Text = "OK";
        this.mbOk.TextColor = Color.White;
        this.mbOk.SetStyle(CaltaVex.DialogButton.ButtonStyle.Accept);
        this.mbOk.UseVisualStyleBackColor = false;
        this.mbOk.Click += new System.EventHandler(this.mbOk_Click);
        // 
        // mbCancel
        // 
        this.mbCancel.BackColor = Color.FromArgb(220, 53, 69);
        this.mbCancel.NormalBackColor = Color.FromArgb(220, 53, 69);
        this.mbCancel.BorderColor = Color.FromArgb(228, 103, 116);
        this.mbCancel.ContentPadding = 1;
        this.mbCancel.CornerRadius = 4;
        this.mbCancel.BorderWidth = 0;
        this.mbCancel.Cursor = Cursors.Hand;
        this.mbCancel.FlatAppearance.BorderSize = 0;
        this.mbCancel.FlatAppearance.MouseDownBackColor = Color.FromArgb(237, 154, 163);
        this.mbCancel.FlatAppearance.MouseOverBackColor = Color.FromArgb(228, 103, 116);
        this.mbCancel.FlatStyle = FlatStyle.Flat;
        this.mbCancel.Font = new Font("Microsoft Sans Serif", 8F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
        this.mbCancel.ForeColor = System.Drawing.Color.White;
        this.mbCancel.Location = new System.Drawing.Point(88, 48);
        this.mbCancel.Name = "mbCancel";
        this.mbCancel.Size = new System.Drawing.Size(75, 28);
        this.mbCancel.TabIndex = 2;
        this.mbCancel.Text = "Cancel";
        this.mbCancel.TextColor = Color.White;
        this.mbCancel.SetStyle(CaltaVex.DialogButton.ButtonStyle.Cancel);
        this.mbCancel.UseVisualStyleBackColor = false;
        this.mbCancel.Click += new System.EventHandler(this.mbCancel_Click);
        // 
        // TextInputDialog
        // 
        this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
        this.AutoScaleMode = AutoScaleMode.Font;
        this.ClientSize = new System.Drawing.Size(257, 89);
        this.Controls.Add(this.mbCancel);
        this.Controls.Add(this.mbOk);
        this.Controls.Add(this.mtxbText);
        this.Name = "Rename File";
        this.Text = "Rename File";
        this.ResumeLayout(false);
        this.PerformLayout();
    }

    #endregion

    private System.Windows.Forms.TextBox mtxbText;
    private CaltaVex.DialogButton mbOk;
    private CaltaVex.DialogButton mbCancel;
}
