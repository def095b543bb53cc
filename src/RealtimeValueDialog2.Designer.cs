using System;
using System.Drawing;
using System.Windows.Forms;

public sealed class RealtimeValueDialog2 : FenleLin.Dialogs.FenleLinDialogBase
{
    private FenleLin.ECUCom.ECURealtimeDataHandler realtimeHandler;
    public int SelectedIndex;
    private System.ComponentModel.IContainer components;
    private CaltaVex.DialogButton cancelButton;
    private CaltaVex.DialogButton okButton;
    private CaltaVex.DialogButton bottomRightReadButton;
    private CaltaVex.DialogButton topRightReadButton;
    private MinMaxInputBox bottomLeftInput;
    private Label bottomLeftLabel;
    private MinMaxInputBox bottomRightInput;
    private Label bottomRightLabel;
    private MinMaxInputBox topRightInput;
    private Label topRightLabel;
    private Label topLeftLabel;
    private MinMaxInputBox topLeftInput;

    public RealtimeValueDialog2()
    {
        this.InitializeComponent();
        this.SetDraggable(false);
        this.topRightInput.SetMinValue(0.0);
        this.topRightInput.SetMaxValue(5.0);
        this.bottomRightInput.SetMinValue(0.0);
        this.bottomRightInput.SetMaxValue(5.0);
    }

    public FenleLin.ECUCom.ECURealtimeDataHandler GetRealtimeHandler()
    {
        return this.realtimeHandler;
    }

    public void SetRealtimeHandler(FenleLin.ECUCom.ECURealtimeDataHandler handler)
    {
        this.realtimeHandler = handler;
    }

    public void SetRange(double min, double max)
    {
        this.topLeftInput.SetMinValue(min);
        this.topLeftInput.SetMaxValue(max);
        this.bottomLeftInput.SetMinValue(min);
        this.bottomLeftInput.SetMaxValue(max);
    }

    public double GetTopLeft()
    {
        return this.topLeftInput.GetDoubleValue();
    }

    public void SetTopLeft(double value)
    {
        this.topLeftInput.SetDoubleValue(value);
    }

    public double GetBottomLeft()
    {
        return this.bottomLeftInput.GetDoubleValue();
    }

    public void SetBottomLeft(double value)
    {
        this.bottomLeftInput.SetDoubleValue(value);
    }

    public double GetTopRight()
    {
        return this.topRightInput.GetDoubleValue();
    }

    public void SetTopRight(double value)
    {
        this.topRightInput.SetDoubleValue(value);
    }

    public double GetBottomRight()
    {
        return this.bottomRightInput.GetDoubleValue();
    }

    public void SetBottomRight(double value)
    {
        this.bottomRightInput.SetDoubleValue(value);
    }

    private void OkButton_Click(object sender, EventArgs e)
    {
        if (this.GetTopRight() == this.GetBottomRight())
        {
            MessageBoxHelper.ShowMessage(StringLookup.GetString(-766086897), string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Asterisk, string.Empty, string.Empty, string.Empty, default(CaltaVex.DialogButton.ButtonStyle?), default(CaltaVex.DialogButton.ButtonStyle?), default(CaltaVex.DialogButton.ButtonStyle?));
        }

        this.DialogResult = DialogResult.OK;
        Close();
    }

    private void CancelButton_Click(object sender, EventArgs e)
    {
        this.DialogResult = DialogResult.Cancel;
        Close();
    }

    private void TopRightReadButton_Click(object sender, EventArgs e)
    {
        this.SetTopRight(this.GetRealtimeHandler()[SelectedIndex].GetDisplayValue());
    }

    private void BottomRightReadButton_Click(object sender, EventArgs e)
    {
        this.SetBottomRight(this.GetRealtimeHandler()[SelectedIndex].GetDisplayValue());
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && this.components != null)
        {
            components.Dispose();
        }

        base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
        this.topLeftInput = new MinMaxInputBox();
        this.topLeftLabel = new Label();
        this.topRightLabel = new Label();
        this.topRightInput = new MinMaxInputBox();
        this.bottomRightLabel = new Label();
        this.bottomRightInput = new MinMaxInputBox();
        this.bottomLeftLabel = new Label();
        this.bottomLeftInput = new MinMaxInputBox();
        this.topRightReadButton = new CaltaVex.DialogButton();
        this.bottomRightReadButton = new CaltaVex.DialogButton();
        this.okButton = new CaltaVex.DialogButton();
        this.cancelButton = new CaltaVex.DialogButton();
        this.SuspendLayout();
        this.topLeftInput.SetPrecision(0.0);
        this.topLeftInput.SetDoubleValue(0.0);
        this.topLeftInput.SetHexMode(false);
        this.topLeftInput.SetIntValue(0);
        this.topLeftInput.Location = new Point(22, 37);
        this.topLeftInput.SetMaxValue(0.0);
        this.topLeftInput.SetMinValue(0.0);
        this.topLeftInput.Name = StringLookup.GetString(-766086874);
        this.topLeftInput.Size = new Size(100, 22);
        this.topLeftInput.TabIndex = 0;
        this.topLeftInput.Text = StringLookup.GetString(-766023756);
        this.topLeftLabel.Location = new Point(22, 18);
        this.topLeftLabel.Name = StringLookup.GetString(-765999684);
        this.topLeftLabel.Size = new Size(100, 16);
        this.topLeftLabel.TabIndex = 1;
        this.topLeftLabel.Text = StringLookup.GetString(-765999373);
        this.topRightLabel.Location = new Point(138, 18);
        this.topRightLabel.Name = StringLookup.GetString(-765984869);
        this.topRightLabel.Size = new Size(100, 16);
        this.topRightLabel.TabIndex = 3;
        this.topRightLabel.Text = StringLookup.GetString(-766086717);
        this.topRightInput.SetPrecision(0.0);
        this.topRightInput.SetDoubleValue(0.0);
        this.topRightInput.SetHexMode(false);
        this.topRightInput.SetIntValue(0);
        this.topRightInput.Location = new Point(138, 37);
        this.topRightInput.SetMaxValue(0.0);
        this.topRightInput.SetMinValue(0.0);
        this.topRightInput.Name = StringLookup.GetString(-766086702);
        this.topRightInput.Size = new Size(100, 22);
        this.topRightInput.TabIndex = 1;
        this.topRightInput.Text = StringLookup.GetString(-766023756);
        this.bottomRightLabel.Location = new Point(138, 74);
        this.bottomRightLabel.Name = StringLookup.GetString(-765984799);
        this.bottomRightLabel.Size = new Size(100, 16);
        this.bottomRightLabel.TabIndex = 7;
        this.bottomRightLabel.Text = StringLookup.GetString(-766086717);
        this.bottomRightInput.SetPrecision(0.0);
        this.bottomRightInput.SetDoubleValue(0.0);
        this.bottomRightInput.SetHexMode(false);
        this.bottomRightInput.SetIntValue(0);
        this.bottomRightInput.Location = new Point(138, 94);
        this.bottomRightInput.SetMaxValue(0.0);
        this.bottomRightInput.SetMinValue(0.0);
        this.bottomRightInput.Name = StringLookup.GetString(-766086671);
        this.bottomRightInput.Size = new Size(100, 22);
        this.bottomRightInput.TabIndex = 4;
        this.bottomRightInput.Text = StringLookup.GetString(-766023756);
        this.bottomLeftLabel.Location = new Point(22, 74);
        this.bottomLeftLabel.Name = StringLookup.GetString(-765984970);
        this.bottomLeftLabel.Size = new Size(100, 16);
        this.bottomLeftLabel.TabIndex = 5;
        this.bottomLeftLabel.Text = StringLookup.GetString(-765999393);
        this.bottomLeftInput.SetPrecision(0.0);
        this.bottomLeftInput.SetDoubleValue(0.0);
        this.bottomLeftInput.SetHexMode(false);
        this.bottomLeftInput.SetIntValue(0);
        this.bottomLeftInput.Location = new Point(22, 94);
        this.bottomLeftInput.SetMaxValue(0.0);
        this.bottomLeftInput.SetMinValue(0.0);
        this.bottomLeftInput.Name = StringLookup.GetString(-766086768);
        this.bottomLeftInput.Size = new Size(100, 22);
        this.bottomLeftInput.TabIndex = 3;
        this.bottomLeftInput.Text = StringLookup.GetString(-766023756);
        this.topRightReadButton.BackColor = Color.FromArgb(55, 55, 60);
        this.topRightReadButton.Cursor = Cursors.Hand;
        this.topRightReadButton.FlatAppearance.BorderSize = 0;
        this.topRightReadButton.FlatStyle = FlatStyle.Flat;
        this.topRightReadButton.Font = new Font(StringLookup.GetString(-766021353), 8f, FontStyle.Bold, GraphicsUnit.Point, 0);
        this.topRightReadButton.ForeColor = Color.White;
        this.topRightReadButton.Location = new Point(253, 37);
        this.topRightReadButton.Name = StringLookup.GetString(-766086723);
        this.topRightReadButton.Size = new Size(75, 27);
        this.topRightReadButton.TabIndex = 2;
        this.topRightReadButton.Text = StringLookup.GetString(-766086579);
        this.topRightReadButton.SetStyle(CaltaVex.DialogButton.ButtonStyle.Default);
        this.topRightReadButton.UseVisualStyleBackColor = true;
        this.topRightReadButton.Click += this.TopRightReadButton_Click;
        this.bottomRightReadButton.BackColor = Color.FromArgb(55, 55, 60);
        this.bottomRightReadButton.Cursor = Cursors.Hand;
        this.bottomRightReadButton.FlatAppearance.BorderSize = 0;
        this.bottomRightReadButton.FlatStyle = FlatStyle.Flat;
        this.bottomRightReadButton.Font = new Font(StringLookup.GetString(-766021353), 8f, FontStyle.Bold, GraphicsUnit.Point, 0);
        this.bottomRightReadButton.ForeColor = Color.White;
        this.bottomRightReadButton.Location = new Point(253, 91);
        this.bottomRightReadButton.Name = StringLookup.GetString(-766086561);
        this.bottomRightReadButton.Size = new Size(75, 27);
        this.bottomRightReadButton.TabIndex = 5;
        this.bottomRightReadButton.Text = StringLookup.GetString(-766086579);
        this.bottomRightReadButton.SetStyle(CaltaVex.DialogButton.ButtonStyle.Default);
        this.bottomRightReadButton.UseVisualStyleBackColor = true;
        this.bottomRightReadButton.Click += this.BottomRightReadButton_Click;
        this.okButton.BackColor = Color.FromArgb(0, 192, 0);
        this.okButton.Cursor = Cursors.Hand;
        this.okButton.FlatAppearance.BorderSize = 0;
        this.okButton.FlatAppearance.MouseDownBackColor = Color.FromArgb(96, 255, 96);
        this.okButton.FlatAppearance.MouseOverBackColor = Color.FromArgb(15, 255, 15);
        this.okButton.FlatStyle = FlatStyle.Flat;
        this.okButton.Font = new Font(StringLookup.GetString(-766021353), 8f, FontStyle.Bold, GraphicsUnit.Point, 0);
        this.okButton.ForeColor = Color.White;
        this.okButton.Location = new Point(253, 144);
        this.okButton.Name = StringLookup.GetString(-765985253);
        this.okButton.Size = new Size(75, 27);
        this.okButton.TabIndex = 7;
        this.okButton.Text = StringLookup.GetString(-765985238);
        this.okButton.SetStyle(CaltaVex.DialogButton.ButtonStyle.Success);
        this.okButton.UseVisualStyleBackColor = false;
        this.okButton.Click += this.OkButton_Click;
        this.cancelButton.BackColor = Color.FromArgb(220, 53, 69);
        this.cancelButton.Cursor = Cursors.Hand;
        this.cancelButton.FlatAppearance.BorderSize = 0;
        this.cancelButton.FlatAppearance.MouseDownBackColor = Color.FromArgb(237, 154, 163);
        this.cancelButton.FlatAppearance.MouseOverBackColor = Color.FromArgb(228, 103, 116);
        this.cancelButton.FlatStyle = FlatStyle.Flat;
        this.cancelButton.Font = new Font(StringLookup.GetString(-766021353), 8f, FontStyle.Bold, GraphicsUnit.Point, 0);
        this.cancelButton.ForeColor = Color.White;
        this.cancelButton.Location = new Point(172, 144);
        this.cancelButton.Name = StringLookup.GetString(-765985245);
        this.cancelButton.Size = new Size(75, 27);
        this.cancelButton.TabIndex = 6;
        this.cancelButton.Text = StringLookup.GetString(-765985226);
        this.cancelButton.SetStyle(CaltaVex.DialogButton.ButtonStyle.Danger);
        this.cancelButton.UseVisualStyleBackColor = false;
        this.cancelButton.Click += this.CancelButton_Click;
        this.AutoScaleDimensions = new SizeF(6f, 15f);
        this.AutoScaleMode = AutoScaleMode.Font;
        base.ClientSize = new Size(350, 189);
        base.Controls.Add(this.cancelButton);
        base.Controls.Add(this.okButton);
        base.Controls.Add(this.bottomRightReadButton);
        base.Controls.Add(this.topRightReadButton);
        base.Controls.Add(this.bottomRightLabel);
        base.Controls.Add(this.bottomRightInput);
        base.Controls.Add(this.bottomLeftLabel);
        base.Controls.Add(this.bottomLeftInput);
        base.Controls.Add(this.topRightLabel);
        base.Controls.Add(this.topRightInput);
        base.Controls.Add(this.topLeftLabel);
        base.Controls.Add(this.topLeftInput);
        this.Name = StringLookup.GetString(-766086514);
        this.Padding = new Padding(10, 12, 10, 12);
        this.Text = StringLookup.GetString(-766086488);
        this.ResumeLayout(false);
        this.PerformLayout();
    }
}
