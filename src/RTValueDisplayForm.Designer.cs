using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using FenleLin.Controls.LogPlotControl;
using FenleLin.ECUCom;

public sealed partial class RTValueDisplayForm
{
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
        lblMarker = new Label();
        btnColor2 = new CaltaVex.DialogButton();
        panel2 = new Panel();
        lblMarkerValue = new Label();
        txtColor = new CaltaVex.DialogButton();
        cmbScaling = new FenleLin.ECUGuiCtrl.LinkedComboBox();
        cmbType = new FenleLin.ECUGuiCtrl.LinkedComboBox();
        lblType = new Label();
        lblMax = new Label();
        lblMinimum = new Label();
        lblColor = new Label();
        txtTo = new MinMaxInputBox();
        txtFrom = new MinMaxInputBox();
        btnColor = new CaltaVex.DialogButton();
        panel1 = new Panel();
        chkSecondaryChannel = new CheckBox();
        btnColor3 = new CaltaVex.DialogButton();
        panel4 = new Panel();
        lblTargetColor2 = new Label();
        lblColors = new Label();
        lblChype = new Label();
        lblSecondaryChannel = new Label();
        panel3 = new Panel();
        txtChannel = new Label();
        cmbFiter = new FenleLin.ECUGuiCtrl.LinkedComboBox();
        btnCancel = new CaltaVex.DialogButton();
        btnOK = new CaltaVex.DialogButton();
        tlpMain = new TableLayoutPanel();
        panel3.SuspendLayout();
        tlpMain.SuspendLayout();
        SuspendLayout();
        // 
        // lblMarker
        // 
        lblMarker.Dock = DockStyle.Fill;
        lblMarker.ForeColor = Color.GhostWhite;
        lblMarker.Location = new Point(0, 90);
        lblMarker.Margin = new Padding(0, 0, 0, 0);
        lblMarker.Name = "lblMarker";
        lblMarker.Size = new Size(116, 30);
        lblMarker.TabIndex = 22;
        lblMarker.Text = "Markierung:";
        lblMarker.TextAlign = ContentAlignment.MiddleLeft;
        // 
        // btnColor2
        //
        btnColor2.BackColor = Color.White;
        btnColor2.NormalBackColor = Color.White;
        btnColor2.BorderColor = Color.FromArgb(102, 102, 111);
        btnColor2.ContentPadding = 1;
        btnColor2.CornerRadius = 4;
        btnColor2.BorderWidth = 0;
        btnColor2.Cursor = Cursors.Hand;
        btnColor2.Dock = DockStyle.Fill;
        btnColor2.FlatAppearance.BorderSize = 0;
        btnColor2.FlatStyle = FlatStyle.Flat;
        btnColor2.Font = new Font("Segoe UI", 8F, FontStyle.Bold, GraphicsUnit.Point, 0);
        btnColor2.ForeColor = Color.Black;
        btnColor2.Location = new Point(120, 93);
        btnColor2.Margin = new Padding(4, 3, 4, 3);
        btnColor2.Name = "btnColor2";
        btnColor2.Size = new Size(32, 24);
        btnColor2.TabIndex = 21;
        btnColor2.Text = "...";
        btnColor2.TextColor = Color.Black;
        btnColor2.SetStyle(CaltaVex.DialogButton.ButtonStyle.Default);
        btnColor2.UseVisualStyleBackColor = true;
        btnColor2.Click += BtnColor2_OnClick;
        // 
        // panel2
        // 
        panel2.BorderStyle = BorderStyle.FixedSingle;
        panel2.Dock = DockStyle.Fill;
        panel2.ForeColor = Color.GhostWhite;
        panel2.Location = new Point(160, 93);
        panel2.Margin = new Padding(4, 3, 4, 3);
        panel2.Name = "panel2";
        panel2.Size = new Size(175, 24);
        panel2.TabIndex = 20;
        // 
        // lblMarkerValue
        // 
        lblMarkerValue.Dock = DockStyle.Fill;
        lblMarkerValue.ForeColor = Color.GhostWhite;
        lblMarkerValue.Location = new Point(0, 30);
        lblMarkerValue.Margin = new Padding(0, 0, 0, 0);
        lblMarkerValue.Name = "lblMarkerValue";
        lblMarkerValue.Size = new Size(116, 30);
        lblMarkerValue.TabIndex = 19;
        lblMarkerValue.Text = "Zielwert:";
        lblMarkerValue.TextAlign = ContentAlignment.MiddleLeft;
        // 
        // txtColor
        //
        txtColor.BackColor = Color.White;
        txtColor.NormalBackColor = Color.White;
        txtColor.BorderColor = Color.FromArgb(102, 102, 111);
        txtColor.ContentPadding = 1;
        txtColor.CornerRadius = 4;
        txtColor.BorderWidth = 0;
        txtColor.Cursor = Cursors.Hand;
        txtColor.Dock = DockStyle.Fill;
        txtColor.FlatAppearance.BorderSize = 0;
        txtColor.FlatStyle = FlatStyle.Flat;
        txtColor.Font = new Font("Segoe UI", 8F, FontStyle.Bold, GraphicsUnit.Point, 0);
        txtColor.ForeColor = Color.Black;
        txtColor.Location = new Point(120, 33);
        txtColor.Margin = new Padding(4, 3, 4, 3);
        txtColor.Name = "txtColor";
        txtColor.Size = new Size(32, 24);
        txtColor.TabIndex = 17;
        txtColor.Text = "...";
        txtColor.TextColor = Color.Black;
        txtColor.SetStyle(CaltaVex.DialogButton.ButtonStyle.Default);
        txtColor.UseVisualStyleBackColor = true;
        txtColor.Click += delegate(object e, EventArgs p)
        {
            int num = FenleLin.Dialogs.SelectLogChannelsDialog.PickChannelIndex(m_dataHandler, GetValueDisplay().Channel, GetChannel().GetFullLabel(), ECUSetting.ControllerId.ANY, null, false);
            if (num != -1)
            {
                GetValueDisplay().Channel = num;
                SetChannel(m_dataHandler[GetValueDisplay().Channel]);
                UpdateMarkerScaling();
                GetValueDisplay().ResetRange();
                UpdateMinMaxValues();
                UpdateTitle();
                UpdateChannelLabel();
                UpdateChannelControl();
            }
        };
        // 
        // cmbScaling
        //
        cmbScaling.BackColor = Color.FromArgb(242, 242, 242);
        tlpMain.SetColumnSpan(cmbScaling, 2);
        cmbScaling.DefaultIndex = -1;
        cmbScaling.Dock = DockStyle.Fill;
        cmbScaling.SetSavedIndex(0);
        cmbScaling.Font = new Font("Segoe UI", 8F, FontStyle.Regular, GraphicsUnit.Point, 0);
        cmbScaling.ForeColor = SystemColors.WindowText;
        cmbScaling.Location = new Point(120, 213);
        cmbScaling.Margin = new Padding(4, 3, 4, 3);
        cmbScaling.MinimumSize = new Size(130, 20);
        cmbScaling.Name = "cmbScaling";
        cmbScaling.CornerRadius = 3;
        cmbScaling.SelectedIndex = -1;
        cmbScaling.SetClearButtonShown(false);
        cmbScaling.Size = new Size(215, 24);
        cmbScaling.TabIndex = 16;
        cmbScaling.SelectedIndexChanged += cmbScaling_OnSelectEvent;
        // 
        // cmbType
        //
        cmbType.BackColor = Color.FromArgb(242, 242, 242);
        tlpMain.SetColumnSpan(cmbType, 2);
        cmbType.DefaultIndex = -1;
        cmbType.Dock = DockStyle.Fill;
        cmbType.SetSavedIndex(0);
        cmbType.Font = new Font("Segoe UI", 8F, FontStyle.Regular, GraphicsUnit.Point, 0);
        cmbType.ForeColor = SystemColors.WindowText;
        cmbType.Location = new Point(120, 3);
        cmbType.Margin = new Padding(4, 3, 4, 3);
        cmbType.MinimumSize = new Size(130, 20);
        cmbType.Name = "cmbType";
        cmbType.CornerRadius = 3;
        cmbType.SelectedIndex = -1;
        cmbType.SetClearButtonShown(false);
        cmbType.Size = new Size(215, 24);
        cmbType.TabIndex = 13;
        cmbType.SelectedIndexChanged += cmbType_OnSelectEvent;
        // 
        // lblType
        // 
        lblType.Dock = DockStyle.Fill;
        lblType.ForeColor = Color.GhostWhite;
        lblType.Location = new Point(0, 0);
        lblType.Margin = new Padding(0, 0, 0, 0);
        lblType.Name = "lblType";
        lblType.Size = new Size(116, 30);
        lblType.TabIndex = 12;
        lblType.Text = "Anzeige";
        lblType.TextAlign = ContentAlignment.MiddleLeft;
        // 
        // lblMax
        // 
        lblMax.Dock = DockStyle.Fill;
        lblMax.ForeColor = Color.GhostWhite;
        lblMax.Location = new Point(0, 180);
        lblMax.Margin = new Padding(0, 0, 0, 0);
        lblMax.Name = "lblMax";
        lblMax.Size = new Size(116, 30);
        lblMax.TabIndex = 10;
        lblMax.Text = "Anzeige-Maximum:";
        lblMax.TextAlign = ContentAlignment.MiddleLeft;
        // 
        // lblMinimum
        // 
        lblMinimum.ForeColor = Color.GhostWhite;
        lblMinimum.Location = new Point(0, 150);
        lblMinimum.Margin = new Padding(0, 0, 0, 0);
        lblMinimum.Name = "lblMinimum";
        lblMinimum.Size = new Size(93, 23);
        lblMinimum.TabIndex = 9;
        lblMinimum.Text = "Minimum:";
        lblMinimum.TextAlign = ContentAlignment.MiddleLeft;
        // 
        // lblColor
        // 
        lblColor.Dock = DockStyle.Fill;
        lblColor.ForeColor = Color.GhostWhite;
        lblColor.Location = new Point(0, 120);
        lblColor.Margin = new Padding(0, 0, 0, 0);
        lblColor.Name = "lblColor";
        lblColor.Size = new Size(116, 30);
        lblColor.TabIndex = 8;
        lblColor.Text = "Farbe:";
        lblColor.TextAlign = ContentAlignment.MiddleLeft;
        // 
        // txtTo
        // 
        tlpMain.SetColumnSpan(txtTo, 2);
        txtTo.SetPrecision(0D);
        txtTo.Dock = DockStyle.Fill;
        txtTo.SetDoubleValue(0D);
        txtTo.ForeColor = Color.Black;
        txtTo.SetHexMode(false);
        txtTo.SetIntValue(0);
        txtTo.Location = new Point(120, 183);
        txtTo.Margin = new Padding(4, 3, 4, 3);
        txtTo.SetMaxValue(0D);
        txtTo.SetMinValue(0D);
        txtTo.Name = "txtTo";
        txtTo.Size = new Size(215, 20);
        txtTo.TabIndex = 7;
        txtTo.Text = "0 °";
        // 
        // txtFrom
        // 
        tlpMain.SetColumnSpan(txtFrom, 2);
        txtFrom.SetPrecision(0D);
        txtFrom.Dock = DockStyle.Fill;
        txtFrom.SetDoubleValue(0D);
        txtFrom.ForeColor = Color.Black;
        txtFrom.SetHexMode(false);
        txtFrom.SetIntValue(0);
        txtFrom.Location = new Point(120, 153);
        txtFrom.Margin = new Padding(4, 3, 4, 3);
        txtFrom.SetMaxValue(0D);
        txtFrom.MinimumSize = new Size(4, 23);
        txtFrom.SetMinValue(0D);
        txtFrom.Name = "txtFrom";
        txtFrom.Size = new Size(215, 23);
        txtFrom.TabIndex = 6;
        txtFrom.Text = "0 °";
        // 
        // btnColor
        //
        btnColor.BackColor = Color.White;
        btnColor.NormalBackColor = Color.White;
        btnColor.BorderColor = Color.FromArgb(102, 102, 111);
        btnColor.ContentPadding = 1;
        btnColor.CornerRadius = 1;
        btnColor.BorderWidth = 0;
        btnColor.Cursor = Cursors.Hand;
        btnColor.Dock = DockStyle.Fill;
        btnColor.FlatAppearance.BorderSize = 0;
        btnColor.FlatStyle = FlatStyle.Flat;
        btnColor.Font = new Font("Segoe UI", 8F, FontStyle.Bold, GraphicsUnit.Point, 0);
        btnColor.ForeColor = Color.Black;
        btnColor.Location = new Point(120, 123);
        btnColor.Margin = new Padding(4, 3, 4, 3);
        btnColor.Name = "btnColor";
        btnColor.Size = new Size(32, 24);
        btnColor.TabIndex = 2;
        btnColor.Text = "...";
        btnColor.TextColor = Color.Black;
        btnColor.SetStyle(CaltaVex.DialogButton.ButtonStyle.Default);
        btnColor.UseVisualStyleBackColor = true;
        // 
        // panel1
        // 
        panel1.BorderStyle = BorderStyle.FixedSingle;
        panel1.Dock = DockStyle.Fill;
        panel1.ForeColor = Color.GhostWhite;
        panel1.Location = new Point(160, 123);
        panel1.Margin = new Padding(4, 3, 4, 3);
        panel1.Name = "panel1";
        panel1.Size = new Size(175, 24);
        panel1.TabIndex = 1;
        // 
        // chkSecondaryChannel
        // 
        tlpMain.SetColumnSpan(chkSecondaryChannel, 2);
        chkSecondaryChannel.Dock = DockStyle.Fill;
        chkSecondaryChannel.Location = new Point(119, 243);
        chkSecondaryChannel.Name = "chkSecondaryChannel";
        chkSecondaryChannel.Size = new Size(217, 24);
        chkSecondaryChannel.TabIndex = 69;
        chkSecondaryChannel.Text = "...mit gezogener Markierung";
        chkSecondaryChannel.UseVisualStyleBackColor = true;
        chkSecondaryChannel.CheckedChanged += chkSecondaryChannel_CheckedChanged;
        // 
        // btnColor3
        //
        btnColor3.BackColor = Color.White;
        btnColor3.NormalBackColor = Color.White;
        btnColor3.BorderColor = Color.FromArgb(102, 102, 111);
        btnColor3.ContentPadding = 1;
        btnColor3.CornerRadius = 4;
        btnColor3.BorderWidth = 0;
        btnColor3.Cursor = Cursors.Hand;
        btnColor3.Dock = DockStyle.Fill;
        btnColor3.FlatAppearance.BorderSize = 0;
        btnColor3.FlatStyle = FlatStyle.Flat;
        btnColor3.Font = new Font("Segoe UI", 8F, FontStyle.Bold, GraphicsUnit.Point, 0);
        btnColor3.ForeColor = Color.Black;
        btnColor3.Location = new Point(120, 273);
        btnColor3.Margin = new Padding(4, 3, 4, 3);
        btnColor3.Name = "btnColor3";
        btnColor3.Size = new Size(32, 24);
        btnColor3.TabIndex = 68;
        btnColor3.Text = "...";
        btnColor3.TextColor = Color.Black;
        btnColor3.SetStyle(CaltaVex.DialogButton.ButtonStyle.Default);
        btnColor3.UseVisualStyleBackColor = true;
        btnColor3.Click += btnColor3_OnClick;
        // 
        // panel4
        // 
        panel4.BorderStyle = BorderStyle.FixedSingle;
        panel4.Dock = DockStyle.Fill;
        panel4.ForeColor = Color.GhostWhite;
        panel4.Location = new Point(160, 273);
        panel4.Margin = new Padding(4, 3, 4, 3);
        panel4.Name = "panel4";
        panel4.Size = new Size(175, 24);
        panel4.TabIndex = 67;
        // 
        // lblTargetColor2
        // 
        lblTargetColor2.Dock = DockStyle.Fill;
        lblTargetColor2.ForeColor = Color.GhostWhite;
        lblTargetColor2.Location = new Point(0, 270);
        lblTargetColor2.Margin = new Padding(0, 0, 0, 0);
        lblTargetColor2.Name = "lblTargetColor2";
        lblTargetColor2.Size = new Size(116, 30);
        lblTargetColor2.TabIndex = 66;
        lblTargetColor2.Text = "Zielfarbe:";
        lblTargetColor2.TextAlign = ContentAlignment.MiddleLeft;
        // 
        // lblColors
        // 
        lblColors.Dock = DockStyle.Fill;
        lblColors.ForeColor = Color.GhostWhite;
        lblColors.Location = new Point(0, 240);
        lblColors.Margin = new Padding(0, 0, 0, 0);
        lblColors.Name = "lblColors";
        lblColors.Size = new Size(116, 30);
        lblColors.TabIndex = 64;
        lblColors.Text = "Farbe Zielwert:";
        lblColors.TextAlign = ContentAlignment.MiddleLeft;
        // 
        // lblChype
        // 
        lblChype.Dock = DockStyle.Fill;
        lblChype.ForeColor = Color.GhostWhite;
        lblChype.Location = new Point(0, 60);
        lblChype.Margin = new Padding(0, 0, 0, 0);
        lblChype.Name = "lblChype";
        lblChype.Size = new Size(116, 30);
        lblChype.TabIndex = 63;
        lblChype.Text = "Filter:";
        lblChype.TextAlign = ContentAlignment.MiddleLeft;
        // 
        // lblSecondaryChannel
        // 
        lblSecondaryChannel.Dock = DockStyle.Fill;
        lblSecondaryChannel.ForeColor = Color.GhostWhite;
        lblSecondaryChannel.Location = new Point(0, 210);
        lblSecondaryChannel.Margin = new Padding(0, 0, 0, 0);
        lblSecondaryChannel.Name = "lblSecondaryChannel";
        lblSecondaryChannel.Size = new Size(116, 30);
        lblSecondaryChannel.TabIndex = 61;
        lblSecondaryChannel.Text = "Sekundärkanal:";
        lblSecondaryChannel.TextAlign = ContentAlignment.MiddleLeft;
        // 
        // panel3
        // 
        panel3.Controls.Add(txtChannel);
        panel3.Dock = DockStyle.Fill;
        panel3.Location = new Point(159, 33);
        panel3.Name = "panel3";
        panel3.Size = new Size(177, 24);
        panel3.TabIndex = 24;
        // 
        // txtChannel
        // 
        txtChannel.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
        txtChannel.BorderStyle = BorderStyle.FixedSingle;
        txtChannel.Location = new Point(0, 0);
        txtChannel.Name = "txtChannel";
        txtChannel.Size = new Size(177, 24);
        txtChannel.TabIndex = 23;
        txtChannel.Text = "Drehzahl";
        txtChannel.TextAlign = ContentAlignment.MiddleLeft;
        // 
        // cmbFiter
        //
        cmbFiter.BackColor = Color.FromArgb(242, 242, 242);
        tlpMain.SetColumnSpan(cmbFiter, 2);
        cmbFiter.DefaultIndex = -1;
        cmbFiter.Dock = DockStyle.Fill;
        cmbFiter.SetSavedIndex(0);
        cmbFiter.Font = new Font("Segoe UI", 8F, FontStyle.Regular, GraphicsUnit.Point, 0);
        cmbFiter.ForeColor = SystemColors.WindowText;
        cmbFiter.Location = new Point(120, 63);
        cmbFiter.Margin = new Padding(4, 3, 4, 3);
        cmbFiter.MinimumSize = new Size(130, 20);
        cmbFiter.Name = "cmbFiter";
        cmbFiter.CornerRadius = 3;
        cmbFiter.SelectedIndex = -1;
        cmbFiter.SetClearButtonShown(false);
        cmbFiter.Size = new Size(215, 24);
        cmbFiter.TabIndex = 62;
        cmbFiter.SelectedIndexChanged += cmbFiter_OnSelectEvent;
        // 
        // btnCancel
        //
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
        btnCancel.Font = new Font("Segoe UI", 8F, FontStyle.Bold, GraphicsUnit.Point, 0);
        btnCancel.ForeColor = Color.White;
        btnCancel.Location = new Point(209, 350);
        btnCancel.Margin = new Padding(3, 2, 2, 2);
        btnCancel.Name = "btnCancel";
        btnCancel.Size = new Size(69, 23);
        btnCancel.TabIndex = 59;
        btnCancel.Text = "Abbrechen";
        btnCancel.TextColor = Color.White;
        btnCancel.SetStyle(CaltaVex.DialogButton.ButtonStyle.Danger);
        btnCancel.UseVisualStyleBackColor = false;
        btnCancel.Click += delegate (object e, EventArgs p)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        };
        // 
        // btnOK
        //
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
        btnOK.Font = new Font("Segoe UI", 8F, FontStyle.Bold, GraphicsUnit.Point, 0);
        btnOK.ForeColor = Color.White;
        btnOK.Location = new Point(283, 350);
        btnOK.Margin = new Padding(3, 2, 2, 2);
        btnOK.Name = "btnOK";
        btnOK.Size = new Size(69, 23);
        btnOK.TabIndex = 23;
        btnOK.Text = "OK";
        btnOK.TextColor = Color.White;
        btnOK.SetStyle(CaltaVex.DialogButton.ButtonStyle.Success);
        btnOK.UseVisualStyleBackColor = false;
        btnOK.Click += btnOK_Click;
        // 
        // tlpMain
        // 
        tlpMain.BackColor = Color.Transparent;
        tlpMain.ColumnCount = 3;
        tlpMain.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 116F));
        tlpMain.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 40F));
        tlpMain.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 183F));
        tlpMain.Controls.Add(lblType, 0, 0);
        tlpMain.Controls.Add(lblMarkerValue, 0, 1);
        tlpMain.Controls.Add(btnColor3, 1, 9);
        tlpMain.Controls.Add(panel4, 2, 9);
        tlpMain.Controls.Add(cmbType, 1, 0);
        tlpMain.Controls.Add(txtColor, 1, 1);
        tlpMain.Controls.Add(panel3, 2, 1);
        tlpMain.Controls.Add(lblTargetColor2, 0, 9);
        tlpMain.Controls.Add(lblChype, 0, 2);
        tlpMain.Controls.Add(cmbFiter, 1, 2);
        tlpMain.Controls.Add(chkSecondaryChannel, 1, 8);
        tlpMain.Controls.Add(lblMarker, 0, 3);
        tlpMain.Controls.Add(lblColors, 0, 8);
        tlpMain.Controls.Add(btnColor2, 1, 3);
        tlpMain.Controls.Add(cmbScaling, 1, 7);
        tlpMain.Controls.Add(lblSecondaryChannel, 0, 7);
        tlpMain.Controls.Add(panel2, 2, 3);
        tlpMain.Controls.Add(lblColor, 0, 4);
        tlpMain.Controls.Add(lblMax, 0, 6);
        tlpMain.Controls.Add(btnColor, 1, 4);
        tlpMain.Controls.Add(txtTo, 1, 6);
        tlpMain.Controls.Add(panel1, 2, 4);
        tlpMain.Controls.Add(txtFrom, 1, 5);
        tlpMain.Controls.Add(lblMinimum, 0, 5);
        tlpMain.Location = new Point(13, 14);
        tlpMain.Margin = new Padding(0, 0, 0, 0);
        tlpMain.Name = "tlpMain";
        tlpMain.RowCount = 12;
        tlpMain.RowStyles.Add(new RowStyle(SizeType.Absolute, 30F));
        tlpMain.RowStyles.Add(new RowStyle(SizeType.Absolute, 30F));
        tlpMain.RowStyles.Add(new RowStyle(SizeType.Absolute, 30F));
        tlpMain.RowStyles.Add(new RowStyle(SizeType.Absolute, 30F));
        tlpMain.RowStyles.Add(new RowStyle(SizeType.Absolute, 30F));
        tlpMain.RowStyles.Add(new RowStyle(SizeType.Absolute, 30F));
        tlpMain.RowStyles.Add(new RowStyle(SizeType.Absolute, 30F));
        tlpMain.RowStyles.Add(new RowStyle(SizeType.Absolute, 30F));
        tlpMain.RowStyles.Add(new RowStyle(SizeType.Absolute, 30F));
        tlpMain.RowStyles.Add(new RowStyle(SizeType.Absolute, 30F));
        tlpMain.RowStyles.Add(new RowStyle(SizeType.Absolute, 30F));
        tlpMain.RowStyles.Add(new RowStyle(SizeType.Absolute, 30F));
        tlpMain.Size = new Size(339, 332);
        tlpMain.TabIndex = 70;
        // 
        // RTValueDisplayForm
        // 
        AutoScaleMode = AutoScaleMode.None;
        BackColor = Color.FromArgb(25, 25, 25);
        ClientSize = new Size(369, 389);
        Controls.Add(btnCancel);
        Controls.Add(btnOK);
        Controls.Add(tlpMain);
        Name = "CANConfigDLG";
        Text = "CANConfigDLG";
        Load += RTValueDisplayForm_Load;
        panel3.ResumeLayout(false);
        tlpMain.ResumeLayout(false);
        tlpMain.PerformLayout();
        ResumeLayout(false);
    }

    #endregion

    private IContainer components;
    private FenleLin.ECUGuiCtrl.LinkedComboBox cmbType;
    private Label lblType;
    private Label lblMax;
    private Label lblMinimum;
    private Label lblColor;
    private MinMaxInputBox txtTo;
    private MinMaxInputBox txtFrom;
    private CaltaVex.DialogButton btnColor;
    private Panel panel1;
    private FenleLin.ECUGuiCtrl.LinkedComboBox cmbScaling;
    private CaltaVex.DialogButton txtColor;
    private Label lblMarkerValue;
    private Label lblMarker;
    private CaltaVex.DialogButton btnColor2;
    private Panel panel2;
    private CaltaVex.DialogButton btnOK;
    private CaltaVex.DialogButton btnCancel;
    private Label txtChannel;
    private Panel panel3;
    private Label lblChype;
    private FenleLin.ECUGuiCtrl.LinkedComboBox cmbFiter;
    private Label lblSecondaryChannel;
    private Label lblColors;
    private CaltaVex.DialogButton btnColor3;
    private Panel panel4;
    private Label lblTargetColor2;
    private CheckBox chkSecondaryChannel;
    private TableLayoutPanel tlpMain;
}
