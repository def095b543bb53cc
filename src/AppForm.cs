/*
 * A dark-themed dialog that shows progress for work run elsewhere. The caller passes in a
 * CancellationTokenSource, and the abort button cancels it and closes the dialog. Handlers added
 * with AddLoaded run when the form loads. The caller then sets the progress range and values and
 * appends log lines. It calls EnableStartButton at the end, which turns off abort and turns on ok,
 * and ok only closes the dialog.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

public sealed class AppForm : FenleLin.Dialogs.FenleLinDialogBase
{
    /// <summary>
    /// Shared with the caller; cancelling it is the only way this dialog signals abort.
    /// </summary>
    private readonly CancellationTokenSource cancellationSource;
    private EventHandler loaded;
    private System.ComponentModel.IContainer components;
    private System.Windows.Forms.TextBox statusBox;
    private SegmentedProgressBar progressBar;
    private CaltaVex.DialogButton cancelButton;
    private CaltaVex.DialogButton okButton;

    public AppForm(System.Threading.CancellationTokenSource cancellationSource)
    {
        InitializeComponent();
        // The abort click handler reads this field only when clicked, so setting it after
        // InitializeComponent still works.
        this.cancellationSource = cancellationSource;
        // Stays disabled until EnableStartButton.
        okButton.Enabled = false;
    }

    public void AddLoaded(EventHandler handler)
    {
        EventHandler current = loaded;
        EventHandler expected;
        // Lock-free update: if another thread changed the field between read and swap,
        // CompareExchange returns that newer value and the combine is retried on it, so no handler
        // is lost.
        do
        {
            expected = current;
            EventHandler combined = (EventHandler)Delegate.Combine(expected, handler);
            current = Interlocked.CompareExchange(ref loaded, combined, expected);
        }
        while (current != expected);
    }

    public void RemoveLoaded(EventHandler handler)
    {
        EventHandler current = loaded;
        EventHandler expected;
        do
        {
            expected = current;
            EventHandler remaining = (EventHandler)Delegate.Remove(expected, handler);
            current = Interlocked.CompareExchange(ref loaded, remaining, expected);
        }
        while (current != expected);
    }

    protected override void OnLoad(EventArgs e)
    {
        base.OnLoad(e);
        // Runs after base.OnLoad has raised the standard Load event.
        loaded?.Invoke(this, EventArgs.Empty);
    }

    public void EnableStartButton()
    {
        // Once enabled, ok closes without cancelling anything.
        cancelButton.Enabled = false;
        okButton.Enabled = true;
    }

    public void SetProgressRange(int minimum, int maximum)
    {
        progressBar.Minimum = minimum;
        progressBar.Maximum = maximum;
        progressBar.Value = minimum;
    }

    public void SetProgressValue(int value)
    {
        progressBar.Value = value;
    }

    public void AppendLog(string text)
    {
        // Reassigns the whole text, then moves the caret to the end and scrolls so the newest line
        // is visible.
        statusBox.Text = statusBox.Text + text + Environment.NewLine;
        statusBox.SelectionStart = statusBox.Text.Length;
        statusBox.ScrollToCaret();
        // Repaints now, so lines appear even if the UI thread is busy and not pumping messages.
        Update();
    }

    private void OkButton_Click(object sender, EventArgs e) => Close();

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
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AppForm));
        statusBox = new System.Windows.Forms.TextBox();
        progressBar = new SegmentedProgressBar();
        cancelButton = new CaltaVex.DialogButton();
        okButton = new CaltaVex.DialogButton();
        SuspendLayout();

        // statusBox
        statusBox.BackColor = Color.FromArgb(25, 25, 25);
        statusBox.BorderStyle = BorderStyle.None;
        statusBox.ForeColor = Color.White;
        statusBox.Location = new Point(21, 25);
        statusBox.Multiline = true;
        statusBox.Name = "_statusBox";
        statusBox.ReadOnly = true;
        statusBox.ScrollBars = ScrollBars.Horizontal;
        statusBox.Size = new Size(404, 60);
        statusBox.TabIndex = 5;

        // progressBar
        progressBar.BackColor = Color.Transparent;
        progressBar.BackgroundColor = Color.FromArgb(38, 38, 42);
        progressBar.BorderColor = Color.FromArgb(55, 55, 60);
        progressBar.CornerRadius = 4;
        progressBar.GlowEnabled = true;
        progressBar.PulseEnabled = true;
        progressBar.ScanLineEnabled = true;
        progressBar.ShimmerEnabled = true;
        progressBar.Location = new Point(23, 91);
        progressBar.Maximum = 100;
        progressBar.Minimum = 0;
        progressBar.Name = "_progressBar";
        progressBar.PrimaryColor = Color.FromArgb(220, 53, 69);
        progressBar.SecondaryColor = Color.FromArgb(255, 90, 95);
        progressBar.SegmentCount = 20;
        progressBar.SegmentGap = 2;
        progressBar.ShowSegments = true;
        progressBar.Size = new Size(402, 18);
        progressBar.SmoothTransitions = true;
        progressBar.TabIndex = 6;
        progressBar.Text = "_progressBar";
        progressBar.DisplayText = string.Empty;
        progressBar.Value = 0;

        // cancelButton
        cancelButton.BackColor = Color.FromArgb(220, 53, 69);
        cancelButton.NormalBackColor = Color.FromArgb(220, 53, 69);
        cancelButton.BorderColor = Color.FromArgb(228, 103, 116);
        cancelButton.ContentPadding = 1;
        cancelButton.CornerRadius = 4;
        cancelButton.BorderWidth = 0;
        cancelButton.Cursor = System.Windows.Forms.Cursors.Hand;
        cancelButton.FlatAppearance.BorderSize = 0;
        cancelButton.FlatAppearance.MouseDownBackColor = Color.FromArgb(237, 154, 163);
        cancelButton.FlatAppearance.MouseOverBackColor = Color.FromArgb(228, 103, 116);
        cancelButton.FlatStyle = FlatStyle.Flat;
        cancelButton.Font = new Font("Segoe UI", 8F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
        cancelButton.ForeColor = Color.White;
        cancelButton.Location = new Point(175, 113);
        cancelButton.Name = "_cancelBtn";
        cancelButton.Size = new Size(122, 28);
        cancelButton.TabIndex = 7;
        cancelButton.Text = "abort";
        cancelButton.TextColor = Color.White;
        cancelButton.SetStyle(CaltaVex.DialogButton.ButtonStyle.Danger);
        cancelButton.UseVisualStyleBackColor = false;
        cancelButton.Click += (object sender, System.EventArgs e) =>
        {
            cancellationSource.Cancel();
            Close();
        };

        // okButton
        okButton.BackColor = Color.FromArgb(0, 192, 0);
        okButton.NormalBackColor = Color.FromArgb(0, 192, 0);
        okButton.BorderColor = Color.FromArgb(15, 255, 15);
        okButton.ContentPadding = 1;
        okButton.CornerRadius = 4;
        okButton.BorderWidth = 0;
        okButton.Cursor = System.Windows.Forms.Cursors.Hand;
        okButton.FlatAppearance.BorderSize = 0;
        okButton.FlatAppearance.MouseDownBackColor = Color.FromArgb(96, 255, 96);
        okButton.FlatAppearance.MouseOverBackColor = Color.FromArgb(15, 255, 15);
        okButton.FlatStyle = FlatStyle.Flat;
        okButton.Font = new Font("Segoe UI", 8F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
        okButton.ForeColor = Color.White;
        okButton.Location = new Point(303, 113);
        okButton.Name = "_okBtn";
        okButton.Size = new Size(122, 28);
        okButton.TabIndex = 8;
        okButton.Text = "ok";
        okButton.TextColor = Color.White;
        okButton.SetStyle(CaltaVex.DialogButton.ButtonStyle.Success);
        okButton.UseVisualStyleBackColor = false;
        okButton.Click += OkButton_Click;

        // AppForm
        AutoScaleDimensions = new SizeF(6F, 13F);
        AutoScaleMode = AutoScaleMode.Font;
        BackColor = Color.FromArgb(25, 25, 25);
        ClientSize = new Size(437, 153);
        Controls.Add(okButton);
        Controls.Add(cancelButton);
        Controls.Add(progressBar);
        Controls.Add(statusBox);
        Icon = (Icon)resources.GetObject("$this.Icon");
        Margin = new Padding(3, 6, 3, 6);
        Name = "AppForm";
        Padding = new Padding(9);
        Text = "ECU3 Upgrade";

        ResumeLayout(false);
        PerformLayout();
    }
}
