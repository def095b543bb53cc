/*
 * Runs a small progress window on its own background STA thread, which worker code updates only
 * through static setters. Show starts that thread, and RunSplash creates the form and enters its
 * message loop. SetStep and the SetProgress overloads only write static strings and a
 * value/maximum pair. A 50 ms timer on the splash thread copies those into the label and the
 * segmented bar. RequestClose or the cancel button raises a flag, and the next tick clears the
 * static state and closes the form. Cancelling also leaves cancelled set to true for the worker to
 * read.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

/// <summary>
/// Static state is shared between the worker thread and the splash thread; only the timer tick
/// touches controls.
/// </summary>
public sealed class ProgressSplash : FenleLin.Dialogs.FenleLinDialogBase
{
    private static bool closeRequested;
    /// <summary>
    /// Set only by the cancel button and reset to false each time RunSplash starts a new splash.
    /// </summary>
    public static bool cancelled;
    private static System.Threading.Thread uiThread;
    private static ProgressSplash instance;
    private static string stepText;
    private static string progressText;
    /// <summary>
    /// Replaced as a whole tuple, so the tick always reads a value and maximum that were written
    /// together.
    /// </summary>
    private static Tuple<int, int> progressState;
    private IContainer components;
    private Timer refreshTimer;
    private Label stepLabel;
    private SegmentedProgressBar progressBar;
    private CaltaVex.DialogButton cancelButton;

    public ProgressSplash()
    {
        InitializeComponent();
    }

    private void cancelButton_Click(object sender, EventArgs e)
    {
        cancelled = true;
        closeRequested = true;
    }

    private static void RunSplash()
    {
        cancelled = false;
        instance = new ProgressSplash();
        Application.Run(instance);
    }

    public static void RequestClose()
    {
        closeRequested = true;
    }

    public static new void Show()
    {
        // Once a splash is running, further calls do nothing until a tick has handled a close
        // request and cleared instance.
        if (instance != null) return;
        uiThread = new System.Threading.Thread(RunSplash);
        uiThread.IsBackground = true;
        // WinForms controls need a single-threaded apartment; the background flag keeps this
        // thread from holding the process open at exit.
        uiThread.TrySetApartmentState(System.Threading.ApartmentState.STA);
        uiThread.Start();
    }

    public static void SetStep(int cur, int max)
    {
        // Text shows cur before max, e.g. SetStep(2, 4) gives "Progress (2/4)".
        stepText = "Progress (" + cur + "/" + max + ")";
    }

    public static void SetProgress(int sec)
    {
        progressText = sec + "s remaining";
    }

    /// <summary>
    /// Example: value 25, maximum 200 gives "ETA 12.5%". These setters hand the bar state to the
    /// timer tick once instance is set.
    /// </summary>
    public static void SetProgress(int value, int maximum)
    {
        // A maximum of 0 gives an infinite or NaN fraction here, because the division is done in
        // double.
        double percent = value / (double)maximum;
        progressText = "ETA " + percent.ToString("P1", System.Globalization.CultureInfo.InvariantCulture);
        // Before the form exists, only the text is stored; the bar's value and maximum from this
        // call are dropped.
        if (instance == null) return;
        progressState = Tuple.Create(value, maximum);
    }

    public static void SetProgress(int value, int maximum, string text)
    {
        double percent = value / (double)maximum;
        progressText = text + " ETA " + percent.ToString("P1", System.Globalization.CultureInfo.InvariantCulture);
        if (instance == null) return;
        progressState = Tuple.Create(value, maximum);
    }

    public static void SetProgress(string text)
    {
        progressText = text;
    }

    private void refreshTimer_Tick(object sender, EventArgs e)
    {
        // Comparing first avoids reassigning the label on every 50 ms tick when the step has not
        // changed.
        if (stepLabel.Text != stepText)
            stepLabel.Text = stepText;
        progressBar.DisplayText = progressText;
        // The shared field is copied once so that the checks and assignments below all use the
        // same pair, even if a setter replaces it mid-tick.
        Tuple<int, int> state = progressState;
        if (state != null)
        {
            // Maximum is updated before Value so the new value fits the new range; for example,
            // moving from 50/100 to 150/200 would otherwise set 150 while the maximum is still
            // 100.
            if (progressBar.Maximum != state.Item2)
                progressBar.Maximum = state.Item2;
            if (progressBar.Value != state.Item1)
                progressBar.Value = state.Item1;
        }
        if (closeRequested)
        {
            // Clearing instance lets a later Show start a fresh splash; progressState is dropped
            // so the new bar does not pick up old numbers.
            progressState = null;
            uiThread = null;
            instance = null;
            closeRequested = false;
            Close();
        }
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && components != null) components.Dispose();
        base.Dispose(disposing);
    }

    #region Windows Form Designer generated code

    /// <summary>
    /// The timer is enabled here, but its ticks only start once Application.Run is pumping messages
    /// on the splash thread.
    /// </summary>
    private void InitializeComponent()
    {
        components = new Container();
        ComponentResourceManager resources = new ComponentResourceManager(typeof(ProgressSplash));
        refreshTimer = new Timer(components);
        stepLabel = new Label();
        progressBar = new SegmentedProgressBar();
        cancelButton = new CaltaVex.DialogButton();
        SuspendLayout();

        refreshTimer.Enabled = true;
        refreshTimer.Interval = 50;
        refreshTimer.Tick += refreshTimer_Tick;

        stepLabel.Font = new Font("Segoe UI", 9F, FontStyle.Bold, GraphicsUnit.Point, 0);
        stepLabel.ForeColor = Color.White;
        stepLabel.Location = new Point(20, 21);
        stepLabel.Name = "stepLabel";
        stepLabel.Size = new Size(339, 23);
        stepLabel.TabIndex = 1;
        stepLabel.Text = "stepLabel";

        progressBar.BackColor = Color.Transparent;
        progressBar.BackgroundColor = Color.FromArgb(38, 38, 42);
        progressBar.BorderColor = Color.FromArgb(55, 55, 60);
        progressBar.CornerRadius = 4;
        progressBar.GlowEnabled = true;
        progressBar.PulseEnabled = true;
        progressBar.ScanLineEnabled = true;
        progressBar.ShimmerEnabled = true;
        progressBar.Font = new Font("Segoe UI", 7F);
        progressBar.Location = new Point(23, 54);
        progressBar.Maximum = 100;
        progressBar.Minimum = 0;
        progressBar.Name = "progressBarEx1";
        progressBar.PrimaryColor = Color.FromArgb(220, 53, 69);
        progressBar.SecondaryColor = Color.FromArgb(255, 90, 95);
        progressBar.SegmentCount = 20;
        progressBar.SegmentGap = 2;
        progressBar.ShowSegments = true;
        progressBar.Size = new Size(250, 15);
        progressBar.SmoothTransitions = true;
        progressBar.TabIndex = 3;
        progressBar.Text = "progressBarEx1";
        progressBar.DisplayText = string.Empty;
        progressBar.Value = 0;

        cancelButton.BackColor = Color.FromArgb(220, 53, 69);
        cancelButton.Cursor = Cursors.Hand;
        cancelButton.FlatAppearance.BorderSize = 0;
        cancelButton.FlatAppearance.MouseDownBackColor = Color.FromArgb(237, 154, 163);
        cancelButton.FlatAppearance.MouseOverBackColor = Color.FromArgb(228, 103, 116);
        cancelButton.FlatStyle = FlatStyle.Flat;
        cancelButton.Font = new Font("Segoe UI", 8F, FontStyle.Bold, GraphicsUnit.Point, 0);
        cancelButton.ForeColor = Color.White;
        cancelButton.Location = new Point(279, 47);
        cancelButton.Name = "cancelButton";
        cancelButton.Size = new Size(87, 28);
        cancelButton.TabIndex = 4;
        cancelButton.Text = "CANCEL";
        cancelButton.SetStyle(CaltaVex.DialogButton.ButtonStyle.Danger);
        cancelButton.UseVisualStyleBackColor = false;
        cancelButton.Click += cancelButton_Click;

        AutoScaleMode = AutoScaleMode.None;
        BackColor = Color.FromArgb(25, 25, 25);
        ClientSize = new Size(379, 96);
        Controls.Add(cancelButton);
        Controls.Add(progressBar);
        Controls.Add(stepLabel);
        Font = new Font("Segoe UI", 9F, FontStyle.Regular, GraphicsUnit.Point, 0);
        Icon = (Icon)resources.GetObject("$this.Icon");
        MaximizeBox = false;
        MinimizeBox = false;
        Name = "ProgressDialog";
        StartPosition = FormStartPosition.CenterScreen;
        Text = "EcuFlasher";
        ResumeLayout(false);
    }

    #endregion
}
