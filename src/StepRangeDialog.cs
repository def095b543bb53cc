/*
 * Dialog for choosing a numeric range and how many evenly spaced steps span it. SetRange must be
 * called before the form loads, because OnLoad reads the range's limits, scale factor and unit
 * label from it. Start, end, step count and step size are kept consistent by the text-changed
 * handlers, which recompute step size or step count from the other fields. The updating flag stops
 * those handlers from setting off each other. On OK, the entered values are checked in turn and
 * only written back through the setters when every check passes.
 */
using System;
using System.Windows.Forms;

public sealed class StepRangeDialog : FenleLin.Dialogs.FenleLinDialogBase
{
    private EcuParameter range;
    private double startValue;
    /// <summary>
    /// Lets OnLoad tell an explicit start of 0 apart from one never set, so an unset start falls
    /// back to the range minimum.
    /// </summary>
    private bool startValueSet;
    private double endValue;
    /// <summary>
    /// Same role as startValueSet, with the range maximum as the fallback.
    /// </summary>
    private bool endValueSet;
    private int stepCount;

    /// <summary>
    /// Sets whether step mode starts checked; the caller assigns it before showing the dialog.
    /// </summary>
    public bool StepModeChecked;
    public bool StepControlsVisible;
    /// <summary>
    /// Once set to true it stays true for later OK clicks, and it forces the end value to be
    /// recomputed from the steps.
    /// </summary>
    public bool StepsChanged;

    /// <summary>
    /// Set only while UpdateStepSize or UpdateStepCount writes a field, so the resulting
    /// TextChanged event does not start the opposite calculation and loop.
    /// </summary>
    private bool updating;

    private System.ComponentModel.IContainer components;

    private System.Windows.Forms.Label lblEndUnit;

    private System.Windows.Forms.Label lblStartUnit;

    private System.Windows.Forms.Label lblEnd;

    private System.Windows.Forms.Label lblStart;

    private CaltaVex.NumericTextBox txtEnd;

    private CaltaVex.NumericTextBox txtStart;

    private System.Windows.Forms.Label lblStepCount;

    private CaltaVex.NumericTextBox txtStepCount;

    private CaltaVex.NumericTextBox txtStepSize;

    private System.Windows.Forms.Label lblStepSize;

    private System.Windows.Forms.CheckBox chkStepMode;

    private CaltaVex.DialogButton btnOK;

    private CaltaVex.DialogButton btnCancel;

    /// <summary>
    /// Upper limit on the step count, enforced on OK; the default is 32.
    /// </summary>
    public int MaxSteps = 32;

    public StepRangeDialog()
    {
        this.SetDraggable(false);
        this.InitializeComponent();
        // KeyPreview makes the form's KeyDown handler, which is wired in InitializeComponent, see
        // Escape before the focused control and close the dialog as Cancel.
        this.KeyPreview = true;
    }

    public EcuParameter GetRange()
    {
        return this.range;
    }

    public void SetRange(EcuParameter value)
    {
        this.range = value;
    }

    public double GetStartValue()
    {
        return this.startValue;
    }

    public void SetStartValue(double value)
    {
        this.startValue = value;
        this.startValueSet = true;
    }

    public double GetEndValue()
    {
        return this.endValue;
    }

    public void SetEndValue(double value)
    {
        this.endValue = value;
        this.endValueSet = true;
    }

    public int GetStepCount()
    {
        return this.stepCount;
    }

    public void SetStepCount(int value)
    {
        this.stepCount = value;
    }

    /// <summary>
    /// Fills the fields before the step size is computed, because UpdateStepSize reads start, end
    /// and count from the text boxes.
    /// </summary>
    protected override void OnLoad(EventArgs e)
    {
        base.OnLoad(e);
        txtStart.SetDoubleValue(startValueSet ? GetStartValue() : GetRange().GetMinDisplayValue());
        txtStart.SetPrecision(GetRange().GetScaleFactor());
        txtEnd.SetDoubleValue(endValueSet ? GetEndValue() : GetRange().GetMaxDisplayValue());
        txtEnd.SetPrecision(GetRange().GetScaleFactor());
        lblStartUnit.Text = GetRange().GetUnitLabel();
        lblEndUnit.Text = GetRange().GetUnitLabel();
        chkStepMode.Visible = StepControlsVisible;
        txtStepSize.Visible = StepControlsVisible;
        txtStepCount.Visible = StepControlsVisible;
        lblStepCount.Visible = StepControlsVisible;
        lblStepSize.Visible = StepControlsVisible;
        chkStepMode.Checked = StepModeChecked;
        UpdateStepControlsEnabled();
        txtStepCount.SetIntValue(GetStepCount());
        UpdateStepSize();
    }

    private void UpdateStepControlsEnabled()
    {
        txtStepSize.Enabled = chkStepMode.Checked;
        txtStepCount.Enabled = chkStepMode.Checked;
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && components != null)
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
        this.lblStart = new System.Windows.Forms.Label();
        this.lblEnd = new System.Windows.Forms.Label();
        this.lblStartUnit = new System.Windows.Forms.Label();
        this.lblEndUnit = new System.Windows.Forms.Label();
        this.txtEnd = new CaltaVex.NumericTextBox();
        this.txtStart = new CaltaVex.NumericTextBox();
        this.lblStepCount = new System.Windows.Forms.Label();
        this.txtStepCount = new CaltaVex.NumericTextBox();
        this.txtStepSize = new CaltaVex.NumericTextBox();
        this.lblStepSize = new System.Windows.Forms.Label();
        this.chkStepMode = new System.Windows.Forms.CheckBox();
        this.btnOK = new CaltaVex.DialogButton();
        this.btnCancel = new CaltaVex.DialogButton();
        base.SuspendLayout();
        this.lblStart.ForeColor = System.Drawing.Color.White;
        this.lblStart.Location = new System.Drawing.Point(22, 27);
        this.lblStart.Name = StringLookup.GetString(-765999684);
        this.lblStart.Size = new System.Drawing.Size(117, 20);
        this.lblStart.TabIndex = 9;
        this.lblStart.Text = "Range start";
        this.lblEnd.ForeColor = System.Drawing.Color.White;
        this.lblEnd.Location = new System.Drawing.Point(22, 61);
        this.lblEnd.Name = StringLookup.GetString(-765984869);
        this.lblEnd.Size = new System.Drawing.Size(117, 20);
        this.lblEnd.TabIndex = 10;
        this.lblEnd.Text = StringLookup.GetString(-765498870);
        this.lblStartUnit.ForeColor = System.Drawing.Color.White;
        this.lblStartUnit.Location = new System.Drawing.Point(223, 24);
        this.lblStartUnit.Name = StringLookup.GetString(-766088694);
        this.lblStartUnit.Size = new System.Drawing.Size(40, 20);
        this.lblStartUnit.TabIndex = 11;
        this.lblStartUnit.Text = StringLookup.GetString(-766083482);
        this.lblEndUnit.ForeColor = System.Drawing.Color.White;
        this.lblEndUnit.Location = new System.Drawing.Point(223, 58);
        this.lblEndUnit.Name = StringLookup.GetString(-765498860);
        this.lblEndUnit.Size = new System.Drawing.Size(40, 20);
        this.lblEndUnit.TabIndex = 12;
        this.lblEndUnit.Text = StringLookup.GetString(-766083482);
        this.txtEnd.SetPrecision(0.0);
        this.txtEnd.SetDoubleValue(0.0);
        this.txtEnd.ForeColor = System.Drawing.Color.Black;
        this.txtEnd.SetHexMode(false);
        this.txtEnd.SetIntValue(0);
        this.txtEnd.Location = new System.Drawing.Point(146, 58);
        this.txtEnd.Name = StringLookup.GetString(-765498842);
        this.txtEnd.Size = new System.Drawing.Size(72, 22);
        this.txtEnd.TabIndex = 8;
        this.txtEnd.Text = StringLookup.GetString(-766023756);
        this.txtEnd.TextChanged += new System.EventHandler(this.txtEnd_TextChanged);
        this.txtStart.SetPrecision(0.0);
        this.txtStart.SetDoubleValue(0.0);
        this.txtStart.ForeColor = System.Drawing.Color.Black;
        this.txtStart.SetHexMode(false);
        this.txtStart.SetIntValue(0);
        this.txtStart.Location = new System.Drawing.Point(145, 24);
        this.txtStart.Name = StringLookup.GetString(-765498686);
        this.txtStart.Size = new System.Drawing.Size(72, 22);
        this.txtStart.TabIndex = 7;
        this.txtStart.Text = StringLookup.GetString(-766023756);
        this.txtStart.TextChanged += new System.EventHandler(this.txtStart_TextChanged);
        this.lblStepCount.ForeColor = System.Drawing.Color.White;
        this.lblStepCount.Location = new System.Drawing.Point(22, 146);
        this.lblStepCount.Name = StringLookup.GetString(-765984799);
        this.lblStepCount.Size = new System.Drawing.Size(117, 20);
        this.lblStepCount.TabIndex = 16;
        this.lblStepCount.Text = "Value step count";
        this.txtStepCount.SetPrecision(0.0);
        this.txtStepCount.SetDoubleValue(0.0);
        this.txtStepCount.ForeColor = System.Drawing.Color.Black;
        this.txtStepCount.SetHexMode(false);
        this.txtStepCount.SetIntValue(0);
        this.txtStepCount.Location = new System.Drawing.Point(146, 143);
        this.txtStepCount.Name = StringLookup.GetString(-765498635);
        this.txtStepCount.Size = new System.Drawing.Size(72, 22);
        this.txtStepCount.TabIndex = 14;
        this.txtStepCount.Text = StringLookup.GetString(-766023756);
        this.txtStepCount.TextChanged += new System.EventHandler(this.txtStepCount_TextChanged);
        this.txtStepSize.SetPrecision(0.0);
        this.txtStepSize.SetDoubleValue(0.0);
        this.txtStepSize.ForeColor = System.Drawing.Color.Black;
        this.txtStepSize.SetHexMode(false);
        this.txtStepSize.SetIntValue(0);
        this.txtStepSize.Location = new System.Drawing.Point(146, 177);
        this.txtStepSize.Name = StringLookup.GetString(-765498732);
        this.txtStepSize.Size = new System.Drawing.Size(72, 22);
        this.txtStepSize.TabIndex = 15;
        this.txtStepSize.Text = StringLookup.GetString(-766023756);
        this.txtStepSize.TextChanged += new System.EventHandler(this.txtStepSize_TextChanged);
        this.lblStepSize.ForeColor = System.Drawing.Color.White;
        this.lblStepSize.Location = new System.Drawing.Point(22, 181);
        this.lblStepSize.Name = StringLookup.GetString(-765984970);
        this.lblStepSize.Size = new System.Drawing.Size(117, 20);
        this.lblStepSize.TabIndex = 17;
        this.lblStepSize.Text = "Step size";
        this.chkStepMode.AutoSize = true;
        this.chkStepMode.Location = new System.Drawing.Point(25, 105);
        this.chkStepMode.Name = StringLookup.GetString(-765498554);
        this.chkStepMode.Size = new System.Drawing.Size(148, 19);
        this.chkStepMode.TabIndex = 13;
        this.chkStepMode.Text = StringLookup.GetString(-765498524);
        this.chkStepMode.UseVisualStyleBackColor = true;
        this.chkStepMode.CheckedChanged += new System.EventHandler(this.chkStepMode_CheckedChanged);
        this.btnOK.BackColor = System.Drawing.Color.FromArgb(0, 192, 0);
        this.btnOK.Cursor = System.Windows.Forms.Cursors.Hand;
        this.btnOK.FlatAppearance.BorderSize = 0;
        this.btnOK.FlatAppearance.MouseDownBackColor = System.Drawing.Color.FromArgb(96, 255, 96);
        this.btnOK.FlatAppearance.MouseOverBackColor = System.Drawing.Color.FromArgb(15, 255, 15);
        this.btnOK.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
        this.btnOK.Font = new System.Drawing.Font("Roboto", 8f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
        this.btnOK.ForeColor = System.Drawing.Color.White;
        this.btnOK.Location = new System.Drawing.Point(196, 251);
        this.btnOK.Name = StringLookup.GetString(-765985253);
        this.btnOK.Size = new System.Drawing.Size(75, 28);
        this.btnOK.TabIndex = 18;
        this.btnOK.Text = "&OK";
        this.btnOK.SetStyle(CaltaVex.DialogButton.ButtonStyle.Success);
        this.btnOK.UseVisualStyleBackColor = false;
        this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
        this.btnCancel.BackColor = System.Drawing.Color.FromArgb(220, 53, 69);
        this.btnCancel.Cursor = System.Windows.Forms.Cursors.Hand;
        this.btnCancel.FlatAppearance.BorderSize = 0;
        this.btnCancel.FlatAppearance.MouseDownBackColor = System.Drawing.Color.FromArgb(237, 154, 163);
        this.btnCancel.FlatAppearance.MouseOverBackColor = System.Drawing.Color.FromArgb(228, 103, 116);
        this.btnCancel.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
        this.btnCancel.Font = new System.Drawing.Font("Roboto", 8f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
        this.btnCancel.ForeColor = System.Drawing.Color.White;
        this.btnCancel.Location = new System.Drawing.Point(115, 251);
        this.btnCancel.Name = StringLookup.GetString(-765985245);
        this.btnCancel.Size = new System.Drawing.Size(75, 28);
        this.btnCancel.TabIndex = 19;
        this.btnCancel.Text = "&Cancel";
        this.btnCancel.SetStyle(CaltaVex.DialogButton.ButtonStyle.Danger);
        this.btnCancel.UseVisualStyleBackColor = false;
        this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
        this.AutoScaleDimensions = new System.Drawing.SizeF(6f, 15f);
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.BackColor = System.Drawing.Color.FromArgb(25, 25, 25);
        base.ClientSize = new System.Drawing.Size(284, 292);
        base.Controls.Add(this.btnCancel);
        base.Controls.Add(this.btnOK);
        base.Controls.Add(this.lblStepCount);
        base.Controls.Add(this.txtStepCount);
        base.Controls.Add(this.txtStepSize);
        base.Controls.Add(this.lblStepSize);
        base.Controls.Add(this.chkStepMode);
        base.Controls.Add(this.lblStart);
        base.Controls.Add(this.lblEndUnit);
        base.Controls.Add(this.txtEnd);
        base.Controls.Add(this.txtStart);
        base.Controls.Add(this.lblEnd);
        base.Controls.Add(this.lblStartUnit);
        base.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
        base.Name = StringLookup.GetString(-765498623);
        this.Text = StringLookup.GetString(-765498602);
        base.KeyDown += new System.Windows.Forms.KeyEventHandler((object s, System.Windows.Forms.KeyEventArgs a) => { if (a.KeyCode == Keys.Escape) { a.Handled = true; this.DialogResult = System.Windows.Forms.DialogResult.Cancel; this.Close(); } });
        base.ResumeLayout(false);
        base.PerformLayout();
    }

    private void btnCancel_Click(object sender, EventArgs e)
    {
        this.DialogResult = System.Windows.Forms.DialogResult.Cancel;
        this.Close();
    }

    private void btnOK_Click(object sender, EventArgs e)
    {
        // A count that differs from the one the dialog opened with marks the steps as changed.
        if (GetStepCount() != txtStepCount.GetIntValue())
        {
            StepsChanged = true;
        }
        // Rebuilds the end value from start, count and size. For example, start 0, count 5 and
        // size 2.5 give 0 + 4 × 2.5 = 10.
        if (StepsChanged || chkStepMode.Checked)
        {
            txtEnd.SetDoubleValue(txtStart.GetDoubleValue() + (txtStepCount.GetIntValue() - 1) * txtStepSize.GetDoubleValue());
        }
        // The checks run in this order: start in range, end in range, start not past end, count at
        // most MaxSteps, then count at least 2. The first check that fails selects the offending
        // field and keeps the dialog open.
        if (txtStart.GetDoubleValue() > GetRange().GetMaxDisplayValue() || GetRange().GetMinDisplayValue() > txtStart.GetDoubleValue())
        {
            string[] parts = new string[5];
            parts[0] = StringLookup.GetString(-766053754);
            parts[1] = GetRange().GetMinDisplayValue().ToString();
            parts[2] = StringLookup.GetString(-766053725);
            parts[3] = GetRange().GetMaxDisplayValue().ToString();
            parts[4] = StringLookup.GetString(-766053697);
            MessageBoxHelper.ShowMessage(string.Concat(parts), string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Asterisk, string.Empty, string.Empty, string.Empty, null, null, null);
            txtStart.SelectAll();
            return;
        }
        if (txtEnd.GetDoubleValue() > GetRange().GetMaxDisplayValue() || GetRange().GetMinDisplayValue() > txtEnd.GetDoubleValue())
        {
            string[] parts = new string[5];
            parts[0] = StringLookup.GetString(-766053754);
            parts[1] = GetRange().GetMinDisplayValue().ToString();
            parts[2] = StringLookup.GetString(-766053725);
            parts[3] = GetRange().GetMaxDisplayValue().ToString();
            parts[4] = StringLookup.GetString(-766053697);
            MessageBoxHelper.ShowMessage(string.Concat(parts), string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Asterisk, string.Empty, string.Empty, string.Empty, null, null, null);
            txtEnd.SelectAll();
            return;
        }
        if (txtStart.GetDoubleValue() > txtEnd.GetDoubleValue())
        {
            MessageBoxHelper.ShowMessage(StringLookup.GetString(-765498919), string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Asterisk, string.Empty, string.Empty, string.Empty, null, null, null);
            txtEnd.SelectAll();
            return;
        }
        if (txtStepCount.GetIntValue() > MaxSteps)
        {
            MessageBoxHelper.ShowMessage(string.Format(StringLookup.GetString(-765498993), MaxSteps), string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Asterisk, string.Empty, string.Empty, string.Empty, null, null, null);
            txtStepCount.SelectAll();
            return;
        }
        if (2 > txtStepCount.GetIntValue())
        {
            MessageBoxHelper.ShowMessage(StringLookup.GetString(-765498946), string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Asterisk, string.Empty, string.Empty, string.Empty, null, null, null);
            txtStepCount.SelectAll();
            return;
        }
        // Values are stored only after every check passes, so a cancelled or rejected dialog
        // leaves the earlier values unchanged.
        SetStartValue(txtStart.GetDoubleValue());
        SetEndValue(txtEnd.GetDoubleValue());
        SetStepCount(txtStepCount.GetIntValue());
        DialogResult = System.Windows.Forms.DialogResult.OK;
        Close();
    }

    /// <summary>
    /// Turning step mode off restores the count the dialog opened with and recomputes the size from
    /// it.
    /// </summary>
    private void chkStepMode_CheckedChanged(object sender, EventArgs e)
    {
        UpdateStepControlsEnabled();
        if (!chkStepMode.Checked)
        {
            txtStepCount.SetIntValue(GetStepCount());
            UpdateStepSize();
        }
    }

    private void txtStepCount_TextChanged(object sender, EventArgs e)
    {
        if (!updating)
        {
            UpdateStepSize();
        }
    }

    /// <summary>
    /// Needs a count above 1 to avoid dividing by zero. For example, start 0, end 10 and count 5
    /// give a size of 10 / 4 = 2.5.
    /// </summary>
    private void UpdateStepSize()
    {
        if (txtStepCount.GetIntValue() > 1)
        {
            double value = (txtEnd.GetDoubleValue() - txtStart.GetDoubleValue()) / (txtStepCount.GetIntValue() - 1);
            updating = true;
            txtStepSize.SetDoubleValue(value);
            updating = false;
        }
    }

    private void txtStepSize_TextChanged(object sender, EventArgs e)
    {
        if (!updating)
        {
            UpdateStepCount();
        }
    }

    /// <summary>
    /// The quotient is cut down to an integer before one is added. For example, start 0, end 10 and
    /// size 3 give 3.33, then 3, then a count of 4. A size of zero leaves the count unchanged.
    /// </summary>
    private void UpdateStepCount()
    {
        if (txtStepSize.GetDoubleValue() != 0.0)
        {
            int num = (int)((txtEnd.GetDoubleValue() - txtStart.GetDoubleValue()) / txtStepSize.GetDoubleValue());
            updating = true;
            txtStepCount.SetIntValue(num + 1);
            updating = false;
        }
    }

    /// <summary>
    /// Changing either end of the range updates the step size and keeps the count as it is.
    /// </summary>
    private void txtStart_TextChanged(object sender, EventArgs e)
    {
        if (!updating)
        {
            UpdateStepSize();
        }
    }

    private void txtEnd_TextChanged(object sender, EventArgs e)
    {
        if (!updating)
        {
            UpdateStepSize();
        }
    }
}
