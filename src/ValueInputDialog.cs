/*
 * Small modal dialog that asks for one number. Callers may set optional minimum and maximum limits
 * and a starting value before showing it, then read GetResult after it closes with OK. Limits
 * reach the input box in OnCreateControl, so they must be set before the dialog is shown.
 */
using FenleLin.ECUCom;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;

public sealed class ValueInputDialog : FenleLin.Dialogs.FenleLinDialogBase
{
    private double doubleMax;
    private double doubleMin;
    /// <summary>
    /// These flags record whether a limit was ever set, because 0 is a valid limit and cannot mean
    /// none; once set, they stay true.
    /// </summary>
    private bool hasMaxValue;
    private bool hasMinValue;
    private double mDoubleResult;
    private IContainer components;
    private MinMaxInputBox decTxtValue;
    private CaltaVex.DialogButton btn_ok;
    private CaltaVex.DialogButton btn_cancel;

    public ValueInputDialog()
    {
        this.InitializeComponent();
        this.SetDraggable(false);
        // Cancel does not trigger validation, so a rejected value in the input box cannot keep
        // focus and block the click.
        this.btn_cancel.CausesValidation = false;
        this.decTxtValue.AddAcceptHandler(new EventHandler(this.decTxtValue_Accept));
    }

    public double GetMaxLimit()
    {
        return this.doubleMax;
    }

    public void SetMaxLimit(double dValue)
    {
        this.doubleMax = dValue;
        this.hasMaxValue = true;
    }

    public double GetMinLimit()
    {
        return this.doubleMin;
    }

    public void SetMinLimit(double dValue)
    {
        this.doubleMin = dValue;
        this.hasMinValue = true;
    }

    /// <summary>
    /// Stays 0 until OK succeeds, and Cancel leaves it unchanged, so check DialogResult before
    /// reading it.
    /// </summary>
    public double GetResult()
    {
        return this.mDoubleResult;
    }

    public void SetDisplayValue(double dValue)
    {
        this.decTxtValue.SetDoubleValue(dValue);
    }

    protected override void OnCreateControl()
    {
        base.OnCreateControl();
        // Places the dialog's top-left corner at the mouse pointer when the control is created.
        base.Top = Control.MousePosition.Y;
        base.Left = Control.MousePosition.X;
        if (this.hasMinValue)
        {
            this.decTxtValue.SetMaxValue(this.GetMinLimit());
        }
        else
        {
            this.decTxtValue.ResetMaxChanged();
        }
        if (this.hasMaxValue)
        {
            this.decTxtValue.SetMinValue(this.GetMaxLimit());
            return;
        }
        this.decTxtValue.ResetMinChanged();
    }

    private void btn_cancel_Click(object sender, EventArgs e)
    {
        // Validation is turned off before closing, so a pending validation of the input box cannot
        // cancel the close.
        this.AutoValidate = AutoValidate.Disable;
        base.DialogResult = DialogResult.Cancel;
        base.Close();
    }

    private void btn_ok_Click(object sender, EventArgs e)
    {
        if ((this.decTxtValue.GetDoubleValue() > this.GetMinLimit() && this.hasMinValue) || (this.GetMaxLimit() > this.decTxtValue.GetDoubleValue() && this.hasMaxValue))
        {
            string[] args = new string[5];
            args[0] = StringLookup.GetString(-766288183);
            args[1] = this.GetMaxLimit().ToString();
            args[2] = StringLookup.GetString(-766053725);
            args[3] = this.GetMinLimit().ToString();
            args[4] = StringLookup.GetString(-766053697);
            MessageBoxHelper.ShowMessage(string.Concat(args), string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Asterisk, string.Empty, string.Empty, string.Empty, null, null, null);
            this.decTxtValue.SelectAll();
            return;
        }
        this.mDoubleResult = this.decTxtValue.GetDoubleValue();
        base.DialogResult = DialogResult.OK;
        base.Close();
    }

    private void btn_ok_Click_1(object sender, KeyPressEventArgs e)
    {
    }

    private void btn_ok_KeyDown(object sender, KeyEventArgs e)
    {
        if (e.KeyCode == Keys.Escape)
        {
            // Passes null event args, which btn_cancel_Click does not read.
            this.btn_cancel_Click(sender, null);
        }
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && (this.components != null))
        {
            this.components.Dispose();
        }
        base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
        ComponentResourceManager resources = new ComponentResourceManager(typeof(ValueInputDialog));
        this.btn_cancel = new CaltaVex.DialogButton();
        this.btn_ok = new CaltaVex.DialogButton();
        this.decTxtValue = new MinMaxInputBox();
        base.SuspendLayout();
        this.btn_cancel.BackColor = Color.FromArgb(220, 53, 69);
        this.btn_cancel.NormalBackColor = Color.FromArgb(220, 53, 69);
        this.btn_cancel.BorderColor = Color.FromArgb(228, 103, 116);
        this.btn_cancel.ContentPadding = 1;
        this.btn_cancel.CornerRadius = 4;
        this.btn_cancel.BorderWidth = 0;
        this.btn_cancel.Cursor = Cursors.Hand;
        this.btn_cancel.FlatAppearance.BorderSize = 0;
        this.btn_cancel.FlatAppearance.MouseDownBackColor = Color.FromArgb(237, 154, 163);
        this.btn_cancel.FlatAppearance.MouseOverBackColor = Color.FromArgb(228, 103, 116);
        this.btn_cancel.FlatStyle = FlatStyle.Flat;
        this.btn_cancel.Font = new Font(StringLookup.GetString(-766021353), 8f, FontStyle.Bold, GraphicsUnit.Point, 0);
        this.btn_cancel.ForeColor = Color.White;
        this.btn_cancel.Location = new Point(48, 54);
        this.btn_cancel.Margin = new Padding(2);
        this.btn_cancel.Name = StringLookup.GetString(-765985245);
        this.btn_cancel.Size = new Size(54, 28);
        this.btn_cancel.TabIndex = 1;
        this.btn_cancel.Text = StringLookup.GetString(-765985226);
        this.btn_cancel.TextColor = Color.White;
        this.btn_cancel.SetStyle(CaltaVex.DialogButton.ButtonStyle.Danger);
        this.btn_cancel.UseVisualStyleBackColor = false;
        this.btn_cancel.Click += new EventHandler(this.btn_cancel_Click);
        this.btn_ok.BackColor = Color.FromArgb(0, 192, 0);
        this.btn_ok.NormalBackColor = Color.FromArgb(0, 192, 0);
        this.btn_ok.BorderColor = Color.FromArgb(15, 255, 15);
        this.btn_ok.ContentPadding = 1;
        this.btn_ok.CornerRadius = 4;
        this.btn_ok.BorderWidth = 0;
        this.btn_ok.Cursor = Cursors.Hand;
        this.btn_ok.FlatAppearance.BorderSize = 0;
        this.btn_ok.FlatAppearance.MouseDownBackColor = Color.FromArgb(96, 255, 96);
        this.btn_ok.FlatAppearance.MouseOverBackColor = Color.FromArgb(15, 255, 15);
        this.btn_ok.FlatStyle = FlatStyle.Flat;
        this.btn_ok.Font = new Font(StringLookup.GetString(-766021353), 8f, FontStyle.Bold, GraphicsUnit.Point, 0);
        this.btn_ok.ForeColor = Color.White;
        this.btn_ok.Location = new Point(106, 54);
        this.btn_ok.Margin = new Padding(2);
        this.btn_ok.Name = StringLookup.GetString(-765985253);
        this.btn_ok.Size = new Size(54, 28);
        this.btn_ok.TabIndex = 2;
        this.btn_ok.Text = StringLookup.GetString(-765985238);
        this.btn_ok.TextColor = Color.White;
        this.btn_ok.SetStyle(CaltaVex.DialogButton.ButtonStyle.Success);
        this.btn_ok.UseVisualStyleBackColor = false;
        this.btn_ok.Click += new EventHandler(this.btn_ok_Click);
        this.decTxtValue.SetPrecision(0d);
        this.decTxtValue.SetDoubleValue(0d);
        this.decTxtValue.SetHexMode(false);
        this.decTxtValue.SetIntValue(0);
        this.decTxtValue.Location = new Point(26, 28);
        this.decTxtValue.Margin = new Padding(2);
        this.decTxtValue.SetMaxValue(0d);
        this.decTxtValue.SetMinValue(0d);
        this.decTxtValue.Name = StringLookup.GetString(-766288170);
        this.decTxtValue.Size = new Size(134, 20);
        this.decTxtValue.TabIndex = 0;
        this.decTxtValue.Text = StringLookup.GetString(-766023756);
        this.decTxtValue.KeyDown += new KeyEventHandler(this.btn_ok_KeyDown);
        this.decTxtValue.KeyPress += new KeyPressEventHandler(this.btn_ok_Click_1);
        base.AutoScaleMode = AutoScaleMode.Inherit;
        this.BackColor = Color.FromArgb(25, 25, 25);
        base.ClientSize = new Size(176, 97);
        this.Controls.Add(this.btn_ok);
        this.Controls.Add(this.btn_cancel);
        this.Controls.Add(this.decTxtValue);
        base.Icon = (Icon) resources.GetObject(StringLookup.GetString(-766000901));
        this.Name = StringLookup.GetString(-766288133);
        this.Text = StringLookup.GetString(-766288242);
        this.KeyDown += new KeyEventHandler((sender, e) => { });
        base.ResumeLayout(false);
        base.PerformLayout();
    }

    /// <summary>
    /// Accepting in the input box runs the same limit check and close as clicking the OK button.
    /// </summary>
    private void decTxtValue_Accept(object sender, EventArgs e)
    {
        this.btn_ok_Click(this, null);
    }
}
