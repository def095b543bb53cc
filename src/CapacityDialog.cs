/*
 * Lets the user type a displacement in cubic inches and converts it to cubic centimetres. The
 * entry is accepted only when the result is above 16 and no larger than the maximum in cm³ passed
 * to the constructor. Every text change is checked and recomputed, and the rounded cm³ value goes
 * into Result. The dialog closes with OK through the button or the Enter key.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

public sealed class CapacityDialog : FenleLin.Dialogs.FenleLinDialogBase
{
    private double maximum;

    /// <summary>
    /// Keeps 2000 until an entry passes every check, for example when the default 305 converts to
    /// more than the maximum.
    /// </summary>
    public double Result = 2000.0;

    private IContainer components;

    private Label lblCurrentMax;

    private CaltaVex.NumericTextBox txtDisplacement;

    private CaltaVex.DialogButton btnCancel;

    private CaltaVex.DialogButton btnOK;

    private Label lblResult;

    private Label lblOutput;

    public CapacityDialog(double maxDisplacement)
    {
        // The maximum has to be set before UpdateResult compares against it. The controls must
        // exist before the label and result are written.
        SetMaximum(maxDisplacement);
        InitializeComponent();
        SetDraggable(false);
        lblCurrentMax.Text += $" {GetMaximumCubicInches()}";
        UpdateResult();
    }

    private double GetMaximum()
    {
        return maximum;
    }

    private void SetMaximum(double e)
    {
        maximum = e;
    }

    private double GetMaximumCubicInches()
    {
        // The maximum is held in cm³ and 0.061024 converts it to cubic inches, so 5000 cm³ shows
        // floor(305.12) = 305.
        return Math.Floor(GetMaximum() * 0.061024);
    }

    private void UpdateResult()
    {
        double num;
        try
        {
            // Converts cubic inches to cm³: the default 305 gives 305 / 0.061024 ≈ 4998.03, which
            // is shown and stored as 4998.
            num = double.Parse(txtDisplacement.Text) / 0.061024;
        }
        catch
        {
            lblOutput.Text = "INVALID";
            lblOutput.ForeColor = Color.Red;
            btnOK.Enabled = false;
            return;
        }
        if (num <= 16.0)
        {
            lblOutput.Text = "< 0.262 cu in";
            lblOutput.ForeColor = Color.Red;
            btnOK.Enabled = false;
        }
        else if (num > GetMaximum())
        {
            lblOutput.Text = "> max size";
            lblOutput.ForeColor = Color.Red;
            btnOK.Enabled = false;
        }
        else
        {
            btnOK.Enabled = true;
            lblOutput.ForeColor = Color.WhiteSmoke;
            lblOutput.Text = Math.Round(num) + " cm³";
            Result = Math.Round(num);
        }
    }

    private void CancelClick(object sender, EventArgs e)
    {
        base.DialogResult = DialogResult.Cancel;
        Close();
    }

    private void OkClick(object sender, EventArgs e)
    {
        base.DialogResult = DialogResult.OK;
        Close();
    }

    private void DisplacementTextChanged(object sender, EventArgs e)
    {
        if (ValidateInput())
        {
            try
            {
                Convert.ToDouble(txtDisplacement.Text);
            }
            catch
            {
                // Drops the last character and moves the caret to the end. Setting Text raises
                // TextChanged again, and that pass checks the shortened text.
                txtDisplacement.Text = txtDisplacement.Text.Remove(txtDisplacement.Text.Length - 1);
                txtDisplacement.SelectionStart = txtDisplacement.Text.Length;
                return;
            }
            UpdateResult();
        }
    }

    private bool ValidateInput()
    {
        if (txtDisplacement.Text.Length < 1)
        {
            lblOutput.Text = "INVALID";
            lblOutput.ForeColor = Color.Red;
            btnOK.Enabled = false;
            return false;
        }
        return true;
    }

    private void DisplacementPreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
    {
        // Enter accepts only when the text is non-empty and the last update left OK enabled.
        if (e.KeyCode == Keys.Return && ValidateInput() && btnOK.Enabled)
        {
            base.DialogResult = DialogResult.OK;
            Close();
        }
    }

    protected override void Dispose(bool e)
    {
        if (e && components != null)
        {
            components.Dispose();
        }
        base.Dispose(e);
    }

    private void InitializeComponent()
    {
        lblOutput = new Label();
        lblResult = new Label();
        btnOK = new CaltaVex.DialogButton();
        btnCancel = new CaltaVex.DialogButton();
        txtDisplacement = new CaltaVex.NumericTextBox();
        lblCurrentMax = new Label();
        SuspendLayout();
        lblOutput.BackColor = Color.Transparent;
        lblOutput.ForeColor = Color.WhiteSmoke;
        lblOutput.Location = new Point(140, 51);
        lblOutput.Margin = new Padding(0);
        lblOutput.Name = "ciLabelCalcOutput";
        lblOutput.Size = new Size(129, 23);
        lblOutput.TabIndex = 27;
        lblOutput.TextAlign = ContentAlignment.MiddleLeft;
        lblResult.BackColor = Color.Transparent;
        lblResult.ForeColor = Color.WhiteSmoke;
        lblResult.Location = new Point(23, 51);
        lblResult.Name = "ptResult";
        lblResult.Size = new Size(118, 23);
        lblResult.TabIndex = 20;
        lblResult.Text = "Result : ";
        lblResult.TextAlign = ContentAlignment.MiddleLeft;
        btnOK.BackColor = Color.FromArgb(0, 192, 0);
        btnOK.NormalBackColor = Color.FromArgb(0, 192, 0);
        btnOK.BorderColor = Color.FromArgb(15, 255, 15);
        btnOK.ContentPadding = 1;
        btnOK.CornerRadius = 4;
        btnOK.BorderWidth = 0;
        btnOK.Cursor = Cursors.Hand;
        btnOK.FlatAppearance.BorderSize = 0;
        btnOK.FlatAppearance.MouseDownBackColor = Color.FromArgb(96, 255, 96);
        btnOK.FlatAppearance.MouseOverBackColor = Color.FromArgb(15, 255, 15);
        btnOK.FlatStyle = FlatStyle.Flat;
        btnOK.Font = new Font("Segoe UI", 8f, FontStyle.Bold, GraphicsUnit.Point, 0);
        btnOK.ForeColor = Color.White;
        btnOK.Location = new Point(224, 92);
        btnOK.Name = "btnOK";
        btnOK.Size = new Size(75, 27);
        btnOK.TabIndex = 10;
        btnOK.Text = "OK";
        btnOK.TextColor = Color.White;
        btnOK.SetStyle(CaltaVex.DialogButton.ButtonStyle.Success);
        btnOK.UseVisualStyleBackColor = false;
        btnOK.Click += OkClick;
        btnCancel.BackColor = Color.FromArgb(220, 53, 69);
        btnCancel.NormalBackColor = Color.FromArgb(220, 53, 69);
        btnCancel.BorderColor = Color.FromArgb(228, 103, 116);
        btnCancel.ContentPadding = 1;
        btnCancel.CornerRadius = 4;
        btnCancel.BorderWidth = 0;
        btnCancel.Cursor = Cursors.Hand;
        btnCancel.FlatAppearance.BorderSize = 0;
        btnCancel.FlatAppearance.MouseDownBackColor = Color.FromArgb(237, 154, 163);
        btnCancel.FlatAppearance.MouseOverBackColor = Color.FromArgb(228, 103, 116);
        btnCancel.FlatStyle = FlatStyle.Flat;
        btnCancel.Font = new Font("Segoe UI", 8f, FontStyle.Bold, GraphicsUnit.Point, 0);
        btnCancel.ForeColor = Color.White;
        btnCancel.Location = new Point(143, 92);
        btnCancel.Name = "btnCancel";
        btnCancel.Size = new Size(75, 27);
        btnCancel.TabIndex = 9;
        btnCancel.Text = "Cancel";
        btnCancel.TextColor = Color.White;
        btnCancel.SetStyle(CaltaVex.DialogButton.ButtonStyle.Danger);
        btnCancel.UseVisualStyleBackColor = false;
        btnCancel.Click += CancelClick;
        txtDisplacement.BackColor = Color.WhiteSmoke;
        txtDisplacement.SetPrecision(0.0);
        txtDisplacement.SetDoubleValue(305.0);
        txtDisplacement.SetHexMode(false);
        txtDisplacement.SetIntValue(305);
        txtDisplacement.Location = new Point(26, 28);
        txtDisplacement.MaxLength = 4;
        txtDisplacement.Name = "ciLineDisplacement";
        txtDisplacement.Size = new Size(101, 20);
        txtDisplacement.TabIndex = 12;
        txtDisplacement.Text = "305";
        txtDisplacement.TextChanged += DisplacementTextChanged;
        txtDisplacement.PreviewKeyDown += DisplacementPreviewKeyDown;
        lblCurrentMax.BackColor = Color.Transparent;
        lblCurrentMax.ForeColor = Color.WhiteSmoke;
        lblCurrentMax.Location = new Point(140, 28);
        lblCurrentMax.Name = "lblCurrentMaxDisplacement";
        lblCurrentMax.Size = new Size(159, 20);
        lblCurrentMax.TabIndex = 3;
        lblCurrentMax.Text = "Current Max : ";
        lblCurrentMax.TextAlign = ContentAlignment.MiddleLeft;
        AutoScaleDimensions = new SizeF(6f, 13f);
        AutoScaleMode = AutoScaleMode.Font;
        BackColor = Color.FromArgb(25, 25, 25);
        ClientSize = new Size(312, 133);
        Controls.Add(lblOutput);
        Controls.Add(txtDisplacement);
        Controls.Add(lblCurrentMax);
        Controls.Add(lblResult);
        Controls.Add(btnOK);
        Controls.Add(btnCancel);
        Name = "FormMaxCCGetter";
        Padding = new Padding(10, 12, 10, 12);
        Text = "Get Maximum Line Size";
        ResumeLayout(performLayout: false);
        PerformLayout();
    }
}
