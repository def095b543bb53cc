using System.Drawing;
using System.Windows.Forms;

partial class EcuSelectionDialog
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
        this.components = new System.ComponentModel.Container();
        this.mcListViewTypes = new CheckTreeView();
        this.mbOK = new CaltaVex.DialogButton();
        this.mbCancel = new CaltaVex.DialogButton();
        this.SuspendLayout();
        // 
        // mcListViewTypes
        // 
        this.mcListViewTypes.BackColor = Color.FromArgb(25, 25, 25);
        this.mcListViewTypes.BorderStyle = BorderStyle.None;
        this.mcListViewTypes.UseStateCheckBoxes = true;
        this.mcListViewTypes.ForeColor = Color.White;
        this.mcListViewTypes.Location = new System.Drawing.Point(15, 17);
        this.mcListViewTypes.Name = "mcListViewTypes";
        this.mcListViewTypes.Size = new System.Drawing.Size(295, 436);
        this.mcListViewTypes.TabIndex = 0;
        // 
        // mbOK
        // 
        this.mbOK.BackColor = Color.FromArgb(0, 192, 0);
        this.mbOK.Cursor  = Cursors.Hand;
        this.mbOK.FlatAppearance.BorderSize = 0;
        this.mbOK.FlatAppearance.MouseDownBackColor = Color.FromArgb(96, 255, 96);
        this.mbOK.FlatAppearance.MouseOverBackColor = Color.FromArgb(15, 255, 15);
        this.mbOK.FlatStyle = FlatStyle.Flat;
        this.mbOK.Font = new Font("Microsoft Sans Serif", 8F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
        this.mbOK.ForeColor = System.Drawing.Color.White;
        this.mbOK.Location = new System.Drawing.Point(237, 459);
        this.mbOK.Name = "mbOK";
        this.mbOK.Size = new System.Drawing.Size(75, 28);
        this.mbOK.TabIndex = 1;
        this.mbOK.Text = "OK";
        this.mbOK.SetStyle(CaltaVex.DialogButton.ButtonStyle.Accept);
        this.mbOK.UseVisualStyleBackColor = false;
        // 
        // mbCancel
        // 
        this.mbCancel.BackColor = Color.FromArgb(220, 53, 69);
        this.mbCancel.Cursor = Cursors.Hand;
        this.mbCancel.FlatAppearance.BorderSize = 0;
        this.mbCancel.FlatAppearance.MouseDownBackColor = Color.FromArgb(237, 154, 163);
        this.mbCancel.FlatAppearance.MouseOverBackColor = Color.FromArgb(228, 103, 116);
        this.mbCancel.FlatStyle = FlatStyle.Flat;
        this.mbCancel.Font = new Font("Microsoft Sans Serif", 8F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
        this.mbCancel.ForeColor = System.Drawing.Color.White;
        this.mbCancel.Location = new System.Drawing.Point(156, 459);
        this.mbCancel.Name = "mbCancel";
        this.mbCancel.Size = new System.Drawing.Size(75, 28);
        this.mbCancel.TabIndex = 2;
        this.mbCancel.Text = "Cancel";
        this.mbCancel.SetStyle(CaltaVex.DialogButton.ButtonStyle.Cancel);
        this.mbCancel.UseVisualStyleBackColor = false;
        // 
        // EcuSelectionDialog
        // 
        this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 15F);
        this.AutoScaleMode = AutoScaleMode.Font;
        this.BackColor = Color.FromArgb(25, 25, 25);
        this.ClientSize = new System.Drawing.Size(325, 500);
        this.Controls.Add(this.mcListViewTypes);
        this.Controls.Add(this.mbCancel);
        this.Controls.Add(this.mbOK);
        this.Name = "TuneSelectionWindow";
        this.StartPosition = FormStartPosition.CenterParent;
        this.Text = "Select Type";
        this.KeyDown += new KeyEventHandler(this.TuneSelectionWindowOnKeyDown);
        this.ResumeLayout(false);
    }

    #endregion

    private CheckTreeView mcListViewTypes;
    private CaltaVex.DialogButton mbOK;
    private CaltaVex.DialogButton mbCancel;
}
