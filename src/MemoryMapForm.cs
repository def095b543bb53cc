/*
 * Dialog that draws the dynamic memory layout as blocks and shows the used share of memory as a
 * percentage. Loading the form, Refresh and both optimise buttons all end in FillDataSet, which
 * re-reads the map from the settings handler. The two optimise buttons first ask the memory
 * handler to re-place entries, passing true or false.
 */
using FenleLin.ECUCom;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

public sealed class MemoryMapForm : FenleLin.Dialogs.FenleLinDialogBase
{
    private ECUSettingsHandler m_ecuSettings;
    private main.Main _parentPage;

    private IContainer components;
    private Label label1;
    private Label label3;
    private Label label2;
    private Timer timer1;
    private MemoryMapControl memMap;
    private CaltaVex.DialogButton optimizeAligned;
    private CaltaVex.DialogButton optimizeMinimal;
    private CaltaVex.DialogButton closeButton;
    private CaltaVex.DialogButton buttonRefresh;

    public MemoryMapForm(main.Main ParentPage, ECUSettingsHandler m_ecuSettings)
    {
        InitializeComponent();
        this._parentPage = ParentPage;
        this.m_ecuSettings = m_ecuSettings;
    }

    /// <summary>
    /// Sums the entry sizes against the handler's total size and hands the entries to the map
    /// control.
    /// </summary>
    private void FillDataSet()
    {
        List<MemoryMapEntry> memoryMap = m_ecuSettings.DynamicMemoryHandler.GetMemoryMapForDisplay();
        int mapSize = m_ecuSettings.DynamicMemoryHandler.TotalDynamicMemorySize;

        int totalCurveBytes = 0;

        foreach (MemoryMapEntry item in memoryMap)
        {
            totalCurveBytes += item.Size;
        }
        double outP = 100.0 * totalCurveBytes / mapSize;
        // Math.Round uses banker's rounding: 300 of 1024 bytes is 29.3, shown as 29%.
        outP = Math.Round(outP);
        label1.Text = (outP).ToString() + "%";

        memMap.SetMinLabelWidth(20);
        // The span is the total memory size, so block widths are drawn relative to all of memory.
        memMap.SetTimeSpan(mapSize);
        memMap.SetMemoryBlocks(memoryMap);
    }

    private void optimizeMinimal_Click(object sender, EventArgs e)
    {
        // Passes true, unlike the aligned button, then redraws.
        m_ecuSettings.DynamicMemoryHandler.CheckAndCorrectMemPlacment(true);
        FillDataSet();
    }

    private void timer1_Tick(object sender, EventArgs e)
    {

    }

    private void buttonRefresh_Click(object sender, EventArgs e)
    {
        FillDataSet();
    }

    private void closeButton_Click(object sender, EventArgs e)
    {
        Close();
    }

    private void optimizeAligned_Click(object sender, EventArgs e)
    {
        // The placement is re-sorted (aligned, not a complete reorganisation) before the map is
        // redrawn.
        m_ecuSettings.DynamicMemoryHandler.CheckAndCorrectMemPlacment(false);
        FillDataSet();
    }

    private void MemoryMapForm_Load(object sender, EventArgs e)
    {
        FillDataSet();
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && components != null)
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    /// <summary>
    /// Builds the layout; the span of 1 set here is replaced when the form loads.
    /// </summary>
    private void InitializeComponent()
    {
        components = new Container();
        memMap = new MemoryMapControl();
        timer1 = new Timer(components);
        label2 = new Label();
        label3 = new Label();
        buttonRefresh = new CaltaVex.DialogButton();
        closeButton = new CaltaVex.DialogButton();
        optimizeMinimal = new CaltaVex.DialogButton();
        label1 = new Label();
        optimizeAligned = new CaltaVex.DialogButton();
        this.SuspendLayout();

        memMap.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
        memMap.BackColor = Color.FromArgb(240, 240, 240);
        memMap.Location = new Point(24, 42);
        memMap.SetMinLabelWidth(40);
        memMap.Name = StringLookup.GetString(-766008321);
        memMap.Size = new Size(723, 434);
        memMap.TabIndex = 0;
        memMap.SetTimeSpan(1);

        timer1.Enabled = true;
        timer1.Interval = 1000;
        timer1.Tick += new EventHandler(timer1_Tick);

        label2.Location = new Point(21, 21);
        label2.Name = StringLookup.GetString(-765999684);
        label2.Size = new Size(100, 18);
        label2.TabIndex = 1;
        label2.Text = StringLookup.GetString(-766089402);

        label3.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
        label3.Location = new Point(21, 489);
        label3.Name = StringLookup.GetString(-765984869);
        label3.Size = new Size(100, 19);
        label3.TabIndex = 2;
        label3.Text = StringLookup.GetString(-766089368);
        label3.TextAlign = ContentAlignment.MiddleLeft;

        buttonRefresh.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
        buttonRefresh.BackColor = Color.FromArgb(55, 55, 60);
        buttonRefresh.Cursor = Cursors.Hand;
        buttonRefresh.FlatAppearance.BorderSize = 0;
        buttonRefresh.FlatStyle = FlatStyle.Flat;
        buttonRefresh.Font = new Font(StringLookup.GetString(-766021353), 8f, FontStyle.Bold, GraphicsUnit.Point, 0);
        buttonRefresh.ForeColor = Color.White;
        buttonRefresh.Location = new Point(591, 482);
        buttonRefresh.Name = StringLookup.GetString(-766013774);
        buttonRefresh.Size = new Size(75, 28);
        buttonRefresh.TabIndex = 3;
        buttonRefresh.Text = StringLookup.GetString(-766089348);
        buttonRefresh.UseVisualStyleBackColor = true;
        buttonRefresh.Click += new EventHandler(buttonRefresh_Click);

        closeButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
        closeButton.BackColor = Color.FromArgb(55, 55, 60);
        closeButton.Cursor = Cursors.Hand;
        closeButton.FlatAppearance.BorderSize = 0;
        closeButton.FlatStyle = FlatStyle.Flat;
        closeButton.Font = new Font(StringLookup.GetString(-766021353), 8f, FontStyle.Bold, GraphicsUnit.Point, 0);
        closeButton.ForeColor = Color.White;
        closeButton.Location = new Point(672, 482);
        closeButton.Name = StringLookup.GetString(-765993376);
        closeButton.Size = new Size(75, 28);
        closeButton.TabIndex = 4;
        closeButton.Text = StringLookup.GetString(-765994517);
        closeButton.UseVisualStyleBackColor = true;
        closeButton.Click += new EventHandler(closeButton_Click);

        optimizeMinimal.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
        optimizeMinimal.BackColor = Color.FromArgb(55, 55, 60);
        optimizeMinimal.Cursor = Cursors.Hand;
        optimizeMinimal.FlatAppearance.BorderSize = 0;
        optimizeMinimal.FlatStyle = FlatStyle.Flat;
        optimizeMinimal.Font = new Font(StringLookup.GetString(-766021353), 8f, FontStyle.Bold, GraphicsUnit.Point, 0);
        optimizeMinimal.ForeColor = Color.White;
        optimizeMinimal.Location = new Point(443, 482);
        optimizeMinimal.Name = StringLookup.GetString(-766089463);
        optimizeMinimal.Size = new Size(142, 28);
        optimizeMinimal.TabIndex = 5;
        optimizeMinimal.Text = StringLookup.GetString(-766089444);
        optimizeMinimal.UseVisualStyleBackColor = true;
        optimizeMinimal.Click += new EventHandler(optimizeMinimal_Click);

        label1.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
        label1.Font = new Font(StringLookup.GetString(-766021353), 9f, FontStyle.Bold, GraphicsUnit.Point, 0);
        label1.Location = new Point(117, 489);
        label1.Name = StringLookup.GetString(-766089436);
        label1.Size = new Size(100, 19);
        label1.TabIndex = 6;
        label1.Text = StringLookup.GetString(-766089417);

        optimizeAligned.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
        optimizeAligned.BackColor = Color.FromArgb(55, 55, 60);
        optimizeAligned.Cursor = Cursors.Hand;
        optimizeAligned.FlatAppearance.BorderSize = 0;
        optimizeAligned.FlatStyle = FlatStyle.Flat;
        optimizeAligned.Font = new Font(StringLookup.GetString(-766021353), 8f, FontStyle.Bold, GraphicsUnit.Point, 0);
        optimizeAligned.ForeColor = Color.White;
        optimizeAligned.Location = new Point(263, 482);
        optimizeAligned.Name = StringLookup.GetString(-766089279);
        optimizeAligned.Size = new Size(174, 28);
        optimizeAligned.TabIndex = 7;
        optimizeAligned.Text = StringLookup.GetString(-766089238);
        optimizeAligned.UseVisualStyleBackColor = false;
        optimizeAligned.Click += new EventHandler(optimizeAligned_Click);

        this.AutoScaleDimensions = new SizeF(6f, 13f);
        this.AutoScaleMode = AutoScaleMode.Font;
        this.ClientSize = new Size(760, 524);
        this.Controls.Add(optimizeAligned);
        this.Controls.Add(label1);
        this.Controls.Add(optimizeMinimal);
        this.Controls.Add(closeButton);
        this.Controls.Add(buttonRefresh);
        this.Controls.Add(label3);
        this.Controls.Add(label2);
        this.Controls.Add(memMap);
        this.Name = StringLookup.GetString(-766089335);
        this.Text = StringLookup.GetString(-766089323);
        this.Load += new EventHandler(MemoryMapForm_Load);
        this.ResumeLayout(false);
    }
}
