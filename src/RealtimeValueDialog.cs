/*
 * Shows a form of six numeric boxes in three rows, upper, middle and lower. The caller sets the
 * left column's limits through SetBounds, and the right column is fixed to 0 to 5. Each right box
 * has a read button that copies the live display value of channel ChannelIndex from the data
 * handler. The caller sets the handler and ChannelIndex before any read button is clicked, and
 * takes the six values through the getters once Set has closed the form with OK; Close returns
 * Cancel instead.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using FenleLin.ECUCom;

public sealed class RealtimeValueDialog : FenleLin.Dialogs.FenleLinDialogBase
{
    #region private vars

    private ECURealtimeDataHandler dataHandler;
    private IContainer components;
    private CaltaVex.DialogButton btnClose;
    private CaltaVex.DialogButton btnSet;
    private CaltaVex.DialogButton btnReadLowerRight;
    private CaltaVex.DialogButton btnReadUpperRight;
    private MinMaxInputBox numLowerLeft;
    private Label lblLowerLeft;
    private MinMaxInputBox numLowerRight;
    private Label lblLowerRight;
    private MinMaxInputBox numUpperRight;
    private Label lblUpperRight;
    private Label lblUpperLeft;
    private MinMaxInputBox numUpperLeft;
    private CaltaVex.DialogButton btnReadMiddleRight;
    private Label lblMiddleRight;
    private MinMaxInputBox numMiddleRight;
    private Label lblMiddleLeft;
    private MinMaxInputBox numMiddleLeft;

    #endregion

    /// <summary>
    /// Channel index that all three read buttons use to pick an entry from the data handler; it
    /// must be valid for that handler before any read is clicked.
    /// </summary>
    public int ChannelIndex;

    public RealtimeValueDialog()
    {
        InitializeComponent();

        SetDraggable(false);

        // Runs after InitializeComponent because that call sets every box's minimum and maximum to
        // 0; set earlier, these 0 to 5 limits would be overwritten.
        numUpperRight.SetMinValue(0d);
        numUpperRight.SetMaxValue(5d);
        numMiddleRight.SetMinValue(0d);
        numMiddleRight.SetMaxValue(5d);
        numLowerRight.SetMinValue(0d);
        numLowerRight.SetMaxValue(5d);
    }

    public ECURealtimeDataHandler GetDataHandler()
    {
        return dataHandler;
    }

    public void SetDataHandler(ECURealtimeDataHandler handler)
    {
        dataHandler = handler;
    }

    /// <summary>
    /// Only the left column takes caller limits; the right column keeps the 0 to 5 range set in the
    /// constructor.
    /// </summary>
    public void SetBounds(double min, double max)
    {
        numUpperLeft.SetMinValue(min);
        numUpperLeft.SetMaxValue(max);
        numMiddleLeft.SetMinValue(min);
        numMiddleLeft.SetMaxValue(max);
        numLowerLeft.SetMinValue(min);
        numLowerLeft.SetMaxValue(max);
    }

    public double GetUpperLeftValue()
    {
        return numUpperLeft.GetDoubleValue();
    }

    public void SetUpperLeftValue(double value)
    {
        numUpperLeft.SetDoubleValue(value);
    }

    public double GetMiddleLeftValue()
    {
        return numMiddleLeft.GetDoubleValue();
    }

    public void SetMiddleLeftValue(double value)
    {
        numMiddleLeft.SetDoubleValue(value);
    }

    public double GetLowerLeftValue()
    {
        return numLowerLeft.GetDoubleValue();
    }

    public void SetLowerLeftValue(double value)
    {
        numLowerLeft.SetDoubleValue(value);
    }

    public double GetUpperRightValue()
    {
        return numUpperRight.GetDoubleValue();
    }

    public void SetUpperRightValue(double value)
    {
        numUpperRight.SetDoubleValue(value);
    }

    public double GetMiddleRightValue()
    {
        return numMiddleRight.GetDoubleValue();
    }

    public void SetMiddleRightValue(double value)
    {
        numMiddleRight.SetDoubleValue(value);
    }

    public double GetLowerRightValue()
    {
        return numLowerRight.GetDoubleValue();
    }

    public void SetLowerRightValue(double value)
    {
        numLowerRight.SetDoubleValue(value);
    }

    private void btnSet_Click(object sender, EventArgs e)
    {
        // Equal upper and lower right values only raise a message; the dialog still closes with OK
        // afterwards.
        if (GetUpperRightValue() == GetLowerRightValue())
        {
            MessageBoxHelper.ShowMessage(StringLookup.GetString(-766086897),
                string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Asterisk,
                string.Empty, string.Empty, string.Empty, null, null, null);
        }

        DialogResult = DialogResult.OK;
        Close();
    }

    private void btnClose_Click(object sender, EventArgs e)
    {
        DialogResult = DialogResult.Cancel;
        Close();
    }

    /// <summary>
    /// SetDataHandler must have been called first, since GetDataHandler returns the stored field as
    /// it is.
    /// </summary>
    private void btnReadUpperRight_Click(object sender, EventArgs e)
    {
        SetUpperRightValue(GetDataHandler()[ChannelIndex].GetDisplayValue());
    }

    private void btnReadLowerRight_Click(object sender, EventArgs e)
    {
        SetLowerRightValue(GetDataHandler()[ChannelIndex].GetDisplayValue());
    }

    private void btnReadMiddleRight_Click(object sender, EventArgs e)
    {
        SetMiddleRightValue(GetDataHandler()[ChannelIndex].GetDisplayValue());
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
    /// Lays the grid out with left boxes at x 22, right boxes at x 138 and read buttons at x 253,
    /// in rows at y 38, 88 and 135.
    /// </summary>
    private void InitializeComponent()
    {
        numUpperLeft = new MinMaxInputBox();
        lblUpperLeft = new System.Windows.Forms.Label();
        lblUpperRight = new System.Windows.Forms.Label();
        numUpperRight = new MinMaxInputBox();
        lblLowerRight = new System.Windows.Forms.Label();
        numLowerRight = new MinMaxInputBox();
        lblLowerLeft = new System.Windows.Forms.Label();
        numLowerLeft = new MinMaxInputBox();
        btnReadUpperRight = new CaltaVex.DialogButton();
        btnReadLowerRight = new CaltaVex.DialogButton();
        btnSet = new CaltaVex.DialogButton();
        btnClose = new CaltaVex.DialogButton();
        btnReadMiddleRight = new CaltaVex.DialogButton();
        lblMiddleRight = new System.Windows.Forms.Label();
        numMiddleRight = new MinMaxInputBox();
        lblMiddleLeft = new System.Windows.Forms.Label();
        numMiddleLeft = new MinMaxInputBox();
        SuspendLayout();
        // 
        // numUpperLeft
        // 
        numUpperLeft.SetPrecision(0d);
        numUpperLeft.SetDoubleValue(0d);
        numUpperLeft.SetHexMode(false);
        numUpperLeft.SetIntValue(0);
        numUpperLeft.Location = new Point(22, 38);
        numUpperLeft.SetMaxValue(0d);
        numUpperLeft.SetMinValue(0d);
        numUpperLeft.Name = StringLookup.GetString(-766086874);
        numUpperLeft.Size = new Size(100, 22);
        numUpperLeft.TabIndex = 0;
        numUpperLeft.Text = StringLookup.GetString(-766023756);
        // 
        // lblUpperLeft
        // 
        lblUpperLeft.Location = new Point(22, 19);
        lblUpperLeft.Name = StringLookup.GetString(-765999684);
        lblUpperLeft.Size = new Size(100, 16);
        lblUpperLeft.TabIndex = 1;
        lblUpperLeft.Text = StringLookup.GetString(-765999373);
        // 
        // lblUpperRight
        // 
        lblUpperRight.Location = new Point(138, 19);
        lblUpperRight.Name = StringLookup.GetString(-765984869);
        lblUpperRight.Size = new Size(100, 16);
        lblUpperRight.TabIndex = 3;
        lblUpperRight.Text = StringLookup.GetString(-766086717);
        // 
        // numUpperRight
        // 
        numUpperRight.SetPrecision(0d);
        numUpperRight.SetDoubleValue(0d);
        numUpperRight.SetHexMode(false);
        numUpperRight.SetIntValue(0);
        numUpperRight.Location = new Point(138, 38);
        numUpperRight.SetMaxValue(0d);
        numUpperRight.SetMinValue(0d);
        numUpperRight.Name = StringLookup.GetString(-766086702);
        numUpperRight.Size = new Size(100, 22);
        numUpperRight.TabIndex = 1;
        numUpperRight.Text = StringLookup.GetString(-766023756);
        // 
        // lblLowerRight
        // 
        lblLowerRight.Location = new Point(138, 116);
        lblLowerRight.Name = StringLookup.GetString(-765984799);
        lblLowerRight.Size = new Size(100, 16);
        lblLowerRight.TabIndex = 7;
        lblLowerRight.Text = StringLookup.GetString(-766086717);
        // 
        // numLowerRight
        // 
        numLowerRight.SetPrecision(0d);
        numLowerRight.SetDoubleValue(0d);
        numLowerRight.SetHexMode(false);
        numLowerRight.SetIntValue(0);
        numLowerRight.Location = new Point(138, 135);
        numLowerRight.SetMaxValue(0d);
        numLowerRight.SetMinValue(0d);
        numLowerRight.Name = StringLookup.GetString(-766086671);
        numLowerRight.Size = new Size(100, 22);
        numLowerRight.TabIndex = 7;
        numLowerRight.Text = StringLookup.GetString(-766023756);
        // 
        // lblLowerLeft
        // 
        lblLowerLeft.Location = new Point(22, 116);
        lblLowerLeft.Name = StringLookup.GetString(-765984970);
        lblLowerLeft.Size = new Size(100, 16);
        lblLowerLeft.TabIndex = 5;
        lblLowerLeft.Text = StringLookup.GetString(-765999393);
        // 
        // numLowerLeft
        // 
        numLowerLeft.SetPrecision(0d);
        numLowerLeft.SetDoubleValue(0d);
        numLowerLeft.SetHexMode(false);
        numLowerLeft.SetIntValue(0);
        numLowerLeft.Location = new Point(22, 135);
        numLowerLeft.SetMaxValue(0d);
        numLowerLeft.SetMinValue(0d);
        numLowerLeft.Name = StringLookup.GetString(-766086768);
        numLowerLeft.Size = new Size(100, 22);
        numLowerLeft.TabIndex = 6;
        numLowerLeft.Text = StringLookup.GetString(-766023756);
        // 
        // btnReadUpperRight
        // 
        btnReadUpperRight.BackColor = Color.FromArgb(55, 55, 60);
        btnReadUpperRight.Cursor = Cursors.Hand;
        btnReadUpperRight.FlatAppearance.BorderSize = 0;
        btnReadUpperRight.FlatStyle = FlatStyle.Flat;
        btnReadUpperRight.Font = new Font(StringLookup.GetString(-766021353), 8F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
        btnReadUpperRight.ForeColor = Color.White;
        btnReadUpperRight.Location = new Point(253, 38);
        btnReadUpperRight.Name = StringLookup.GetString(-766086723);
        btnReadUpperRight.Size = new Size(75, 27);
        btnReadUpperRight.TabIndex = 2;
        btnReadUpperRight.Text = StringLookup.GetString(-766086579);
        btnReadUpperRight.SetStyle(CaltaVex.DialogButton.ButtonStyle.Default);
        btnReadUpperRight.UseVisualStyleBackColor = true;
        btnReadUpperRight.Click += btnReadUpperRight_Click;
        // 
        // btnReadLowerRight
        // 
        btnReadLowerRight.BackColor = Color.FromArgb(55, 55, 60);
        btnReadLowerRight.Cursor = Cursors.Hand;
        btnReadLowerRight.FlatAppearance.BorderSize = 0;
        btnReadLowerRight.FlatStyle = FlatStyle.Flat;
        btnReadLowerRight.Font = new Font(StringLookup.GetString(-766021353), 8F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
        btnReadLowerRight.ForeColor = Color.White;
        btnReadLowerRight.Location = new Point(253, 132);
        btnReadLowerRight.Name = StringLookup.GetString(-766086561);
        btnReadLowerRight.Size = new Size(75, 27);
        btnReadLowerRight.TabIndex = 8;
        btnReadLowerRight.Text = StringLookup.GetString(-766086579);
        btnReadLowerRight.SetStyle(CaltaVex.DialogButton.ButtonStyle.Default);
        btnReadLowerRight.UseVisualStyleBackColor = true;
        btnReadLowerRight.Click += btnReadLowerRight_Click;
        // 
        // btnSet
        // 
        btnSet.BackColor = Color.FromArgb(0, 192, 0);
        btnSet.Cursor = Cursors.Hand;
        btnSet.FlatAppearance.BorderSize = 0;
        btnSet.FlatAppearance.MouseDownBackColor = Color.FromArgb(96, 255, 96);
        btnSet.FlatAppearance.MouseOverBackColor = Color.FromArgb(15, 255, 15);
        btnSet.FlatStyle = FlatStyle.Flat;
        btnSet.Font = new Font(StringLookup.GetString(-766021353), 8F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
        btnSet.ForeColor = Color.White;
        btnSet.Location = new Point(253, 184);
        btnSet.Name = StringLookup.GetString(-765985253);
        btnSet.Size = new Size(75, 27);
        btnSet.TabIndex = 10;
        btnSet.Text = StringLookup.GetString(-765985238);
        btnSet.SetStyle(CaltaVex.DialogButton.ButtonStyle.Green);
        btnSet.UseVisualStyleBackColor = false;
        btnSet.Click += btnSet_Click;
        // 
        // btnClose
        // 
        btnClose.BackColor = Color.FromArgb(220, 53, 69);
        btnClose.Cursor = Cursors.Hand;
        btnClose.FlatAppearance.BorderSize = 0;
        btnClose.FlatAppearance.MouseDownBackColor = Color.FromArgb(237, 154, 163);
        btnClose.FlatAppearance.MouseOverBackColor = Color.FromArgb(228, 103, 116);
        btnClose.FlatStyle = FlatStyle.Flat;
        btnClose.Font = new Font(StringLookup.GetString(-766021353), 8F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
        btnClose.ForeColor = Color.White;
        btnClose.Location = new Point(172, 184);
        btnClose.Name = StringLookup.GetString(-765985245);
        btnClose.Size = new Size(75, 27);
        btnClose.TabIndex = 9;
        btnClose.Text = StringLookup.GetString(-765985226);
        btnClose.SetStyle(CaltaVex.DialogButton.ButtonStyle.Red);
        btnClose.UseVisualStyleBackColor = false;
        btnClose.Click += btnClose_Click;
        // 
        // btnReadMiddleRight
        // 
        btnReadMiddleRight.BackColor = Color.FromArgb(55, 55, 60);
        btnReadMiddleRight.Cursor = Cursors.Hand;
        btnReadMiddleRight.FlatAppearance.BorderSize = 0;
        btnReadMiddleRight.FlatStyle = FlatStyle.Flat;
        btnReadMiddleRight.Font = new Font(StringLookup.GetString(-766021353), 8F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
        btnReadMiddleRight.ForeColor = Color.White;
        btnReadMiddleRight.Location = new Point(253, 88);
        btnReadMiddleRight.Name = StringLookup.GetString(-766086560);
        btnReadMiddleRight.Size = new Size(75, 27);
        btnReadMiddleRight.TabIndex = 5;
        btnReadMiddleRight.Text = StringLookup.GetString(-766086579);
        btnReadMiddleRight.SetStyle(CaltaVex.DialogButton.ButtonStyle.Default);
        btnReadMiddleRight.UseVisualStyleBackColor = true;
        btnReadMiddleRight.Click += btnReadMiddleRight_Click;
        // 
        // lblMiddleRight
        // 
        lblMiddleRight.Location = new Point(138, 68);
        lblMiddleRight.Name = StringLookup.GetString(-765985001);
        lblMiddleRight.Size = new Size(100, 16);
        lblMiddleRight.TabIndex = 15;
        lblMiddleRight.Text = StringLookup.GetString(-766086717);
        // 
        // numMiddleRight
        // 
        numMiddleRight.SetPrecision(0d);
        numMiddleRight.SetDoubleValue(0d);
        numMiddleRight.SetHexMode(false);
        numMiddleRight.SetIntValue(0);
        numMiddleRight.Location = new Point(138, 88);
        numMiddleRight.SetMaxValue(0d);
        numMiddleRight.SetMinValue(0d);
        numMiddleRight.Name = StringLookup.GetString(-766086544);
        numMiddleRight.Size = new Size(100, 22);
        numMiddleRight.TabIndex = 4;
        numMiddleRight.Text = StringLookup.GetString(-766023756);
        // 
        // lblMiddleLeft
        // 
        lblMiddleLeft.Location = new Point(22, 68);
        lblMiddleLeft.Name = StringLookup.GetString(-765985029);
        lblMiddleLeft.Size = new Size(100, 16);
        lblMiddleLeft.TabIndex = 13;
        lblMiddleLeft.Text = StringLookup.GetString(-766086625);
        // 
        // numMiddleLeft
        // 
        numMiddleLeft.SetPrecision(0d);
        numMiddleLeft.SetDoubleValue(0d);
        numMiddleLeft.SetHexMode(false);
        numMiddleLeft.SetIntValue(0);
        numMiddleLeft.Location = new Point(22, 88);
        numMiddleLeft.SetMaxValue(0d);
        numMiddleLeft.SetMinValue(0d);
        numMiddleLeft.Name = StringLookup.GetString(-766086624);
        numMiddleLeft.Size = new Size(100, 20);
        numMiddleLeft.TabIndex = 3;
        numMiddleLeft.Text = StringLookup.GetString(-766023756);
        // 
        // RealtimeValueDialog
        // 
        AutoScaleDimensions = new SizeF(6F, 13F);
        AutoScaleMode = AutoScaleMode.Font;
        ClientSize = new Size(350, 230);
        Controls.Add(btnReadMiddleRight);
        Controls.Add(lblMiddleRight);
        Controls.Add(numMiddleRight);
        Controls.Add(lblMiddleLeft);
        Controls.Add(numMiddleLeft);
        Controls.Add(btnClose);
        Controls.Add(btnSet);
        Controls.Add(btnReadLowerRight);
        Controls.Add(btnReadUpperRight);
        Controls.Add(lblLowerRight);
        Controls.Add(numLowerRight);
        Controls.Add(lblLowerLeft);
        Controls.Add(numLowerLeft);
        Controls.Add(lblUpperRight);
        Controls.Add(numUpperRight);
        Controls.Add(lblUpperLeft);
        Controls.Add(numUpperLeft);
        Name = StringLookup.GetString(-766086451);
        Padding = new Padding(10, 12, 10, 12);
        Text = StringLookup.GetString(-766086423);
        ResumeLayout(false);
        PerformLayout();
    }
}
