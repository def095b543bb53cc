/*
 * A dialog that sends a firmware image to a connected controller and shows a timestamped log and a
 * progress bar while it works. On load it checks that a package is loaded, logs the target
 * controller's version and the package format version, and starts by itself after 100 ms when
 * CloseOnFinish is set. The start button calls RunUploadAsync, which runs the virtual
 * PerformUpload on a worker thread. Worker code reaches the controls only through the marshalling
 * helpers (LogMessage, SetProgress*, ReportError, SetStatus). A failed run sets hasError, which
 * drives a retry prompt, and lines from every attempt are saved to a log file when the dialog
 * finishes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using System.Windows.Forms;
using FenleLin.ECUCom;
using Timer = System.Windows.Forms.Timer;

public class FirmwareUploadForm : FenleLin.Dialogs.FenleLinDialogBase
{
    /// <summary>
    /// Must be set through SetConnection before the form loads. OnLoad closes the form when it is
    /// null or not loaded, and SaveLogFile reads its format version for the file name.
    /// </summary>
    protected PackageLoader EcuConnection;
    protected SettingsForm2 Context;
    protected ItemDescriptor Config;
    private readonly bool option;
    public bool CloseOnFinish;
    public bool VerboseLog;
    public bool SkipConfirm;
    /// <summary>
    /// Created fresh for each run in RunUploadAsync, then disposed and nulled in its finally block,
    /// so GetCancelToken returns CancellationToken.None outside a run.
    /// </summary>
    protected CancellationTokenSource Cancellation;
    /// <summary>
    /// True for the length of RunUploadAsync. While it is set, OnFormClosing asks before closing
    /// and OnStartClick ignores clicks.
    /// </summary>
    private bool isRunning;
    /// <summary>
    /// Set by ReportError from any thread, and cleared at the start of each run and by
    /// ResetForRetry. RunUploadAsync returns it, so true means the run failed.
    /// </summary>
    private bool hasError;
    private IContainer components;
    private Panel logPanel;
    private TextBox logTextBox;
    private Panel progressPanel;
    private SegmentedProgressBar progressBar;
    private Panel bottomPanel;
    private CheckBox eraseCheckBox;
    private CheckBox verifyCheckBox;
    private CaltaVex.DialogButton startButton;
    private CaltaVex.DialogButton closeButton;
    /// <summary>
    /// Chooses which controller version OnLoad prints. ANY reaches the default case, so only the
    /// format version is logged.
    /// </summary>
    protected ECUSetting.ControllerId Target = ECUSetting.ControllerId.ANY;
    /// <summary>
    /// Timestamped lines of the current attempt only. ResetForRetry moves them into allLogLines,
    /// and SaveLogFile appends the remainder before writing.
    /// </summary>
    private List<string> logLines = new List<string>();
    private List<string> allLogLines = new List<string>();

    public FirmwareUploadForm(SettingsForm2 context, ItemDescriptor config, bool option = false)
    {
        Context = context;
        Config = config;
        this.option = option;
        InitializeComponent();
        Text = StringLookup.GetString(-766288225);
    }

    public void SetConnection(PackageLoader connection)
    {
        EcuConnection = connection;
    }

    protected override void OnLoad(EventArgs e)
    {
        base.OnLoad(e);
        // A one-shot WinForms timer re-enables the start button after 500 ms and stops itself on
        // its first Tick.
        startButton.Enabled = false;
        Timer enableTimer = new Timer();
        enableTimer.Interval = 500;
        enableTimer.Tick += (object sender, EventArgs args) => { startButton.Enabled = true; enableTimer.Stop(); }; enableTimer.Start();
        SetOptionsVisible(false);
        // Without a loaded package there is nothing to send, so the form shows a message and
        // closes before logging anything.
        if (EcuConnection == null || !EcuConnection.GetIsLoaded())
        {
            MessageBoxHelper.ShowMessage(StringLookup.GetString(-766303515), string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            Close();
            return;
        }
        ECUSettingsHandler.ECUVersion version;
        switch (Target)
        {
            case ECUSetting.ControllerId.Pdm1:
                version = Context.SettingsHandler.pdm1Version;
                break;
            case ECUSetting.ControllerId.Pdm2:
                version = Context.SettingsHandler.pdm2Version;
                break;
            case ECUSetting.ControllerId.MAINECU:
                version = Context.SettingsHandler.ecuVersion;
                break;
            default:
                version = null;
                break;
        }

        logLines.Clear();
        string message = string.Empty;
        if (version != null)
        {
            message = StringLookup.GetString(-766303602) + version.fwVersion + StringLookup.GetString(-766303582) + EcuConnection.GetFormatVersion() + StringLookup.GetString(-766303563);
        }
        else
        {
            message = StringLookup.GetString(-766004443) + EcuConnection.GetFormatVersion() + StringLookup.GetString(-766303563);
        }
        LogMessage(message);
        LogMessage(StringLookup.GetString(-766303409));
        // The System.Timers timer fires on a pool thread. It disables itself so it fires once, and
        // it marshals the start onto the UI thread.
        if (CloseOnFinish)
        {
            System.Timers.Timer autoStartTimer = new System.Timers.Timer();
            autoStartTimer.Elapsed += (object sender, ElapsedEventArgs args) => { autoStartTimer.Enabled = false; AppUtilities.InvokeOnUiThread(this, new MethodInvoker(() => OnStartClick(this, e))); };
            autoStartTimer.Interval = 100.0;
            autoStartTimer.Enabled = true;
        }
    }

    private void EnableStartButton(object sender, EventArgs e)
    {
        startButton.Enabled = true;
    }

    protected override void OnFormClosing(FormClosingEventArgs e)
    {
        // During a run, answering No cancels the close. Yes signals the token source before
        // closing, and the work stops only where PerformUpload checks GetCancelToken.
        if (isRunning)
        {
            if (MessageBoxHelper.ShowMessage(StringLookup.GetString(-766303268), StringLookup.GetString(-766303307), MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation) == DialogResult.No)
            {
                e.Cancel = true;
                return;
            }
            Cancellation?.Cancel();
        }
        base.OnFormClosing(e);
    }

    /// <summary>
    /// Calls action once, then up to retries more times while the result is nonzero, logging and
    /// sleeping delay ms before each repeat. Example: with retries 2 and results 1, 1, 0, action
    /// runs three times and 0 is returned. If every call fails, the last failure is returned after
    /// retries + 1 calls.
    /// </summary>
    protected EcuResult RetryUntilSuccess(Func<EcuResult> action, int retries, int delay)
    {
        if (action == null)
        {
            throw new ArgumentNullException(StringLookup.GetString(-766303165));
        }
        EcuResult result = action();
        for (int attempt = 1; result != 0 && attempt <= retries; result = action(), attempt++)
        {
            LogMessage(StringLookup.GetString(-766303138));
            Thread.Sleep(delay);
        }
        return result;
    }

    /// <summary>
    /// Blocks with Thread.Sleep and sends commands synchronously, so it belongs on the worker
    /// thread. The progress setters marshal to the UI thread themselves.
    /// </summary>
    protected EcuResult UploadFirmware(ECUConnection connection, int chunkSize, string filePath)
    {
        byte[] data = default;
        LogMessage(StringLookup.GetString(-766303135));
        EcuResult result = EcuResult.ERROR_NORESULT;
        try
        {
            byte[] fileBytes = File.ReadAllBytes(filePath);
            data = fileBytes;
        }
        catch (Exception ex)
        {
            // A file that cannot be read is reported and ERROR_NORESULT is returned before the
            // connection is touched.
            ReportError(StringLookup.GetString(-766303228) + ex.Message);
            return result;
        }
        int remaining = data.Length;
        int offset = 0;
        int size = chunkSize;
        // The buffer first carries a 6-byte header: the chunk size as a little-endian ushort at
        // bytes 0–1 and the total length as a little-endian uint at bytes 2–5. This needs
        // chunkSize of at least 6. Example: chunkSize 256 and a 1000-byte file give a header of
        // 256 and 1000.
        byte[] buffer = new byte[size];
        AppUtilities.WriteLittleEndian((ushort)size, buffer, 0);
        AppUtilities.WriteLittleEndian((uint)remaining, buffer, 2);
        SetProgressValue(0);
        // The progress maximum is the byte count, so each successful chunk advances the bar by its
        // length.
        SetProgressMax(remaining);
        Thread.Sleep(2000);
        connection.WriteData(ECUSetting.ControllerId.MAINECU, 5099, 0, 0);
        Thread.Sleep(2000);
        int attempt;
        // The header (subcommand 0, length 6) is tried up to four times, waiting one second after
        // each failure. The data loop below runs whether or not any try succeeded.
        for (attempt = 0; attempt < 4; attempt++)
        {
            result = connection.TransmitCommand(8, 0u, 6, buffer);
            if (result == 0)
            {
                break;
            }
            Thread.Sleep(1000);
        }
        // Each pass copies at most size bytes and sends count as the length. Example: 1000 bytes
        // in 256-byte chunks go as 256, 256, 256, 232. A failed chunk stops the loop without
        // advancing progress.
        while (remaining > 0)
        {
            int count = Math.Min(remaining, size);
            Array.Copy(data, offset, buffer, 0, count);
            offset += count;
            remaining -= count;
            result = connection.TransmitCommand(8, 1u, (ushort)count, buffer);
            Console.WriteLine(StringLookup.GetString(-766303185) + count + StringLookup.GetString(-766303170) + remaining);
            if (result != 0)
            {
                break;
            }
            SetProgressValue(GetProgressValue() + count);
        }
        // The closing command (subcommand 2) is sent in every case, and its result replaces
        // earlier ones, so the return value reflects only this last command.
        result = connection.TransmitCommand(8, 2u, 6, buffer);
        Thread.Sleep(2500);
        LogMessage(StringLookup.GetString(-766004301));
        return result;
    }

    /// <summary>
    /// True only when both check boxes are visible.
    /// </summary>
    protected bool IsVerifyCheckVisible()
    {
        if (eraseCheckBox.Visible)
        {
            return verifyCheckBox.Visible;
        }
        return false;
    }

    protected void SetOptionsVisible(bool visible)
    {
        eraseCheckBox.Visible = visible;
        verifyCheckBox.Visible = visible;
    }

    protected bool IsEraseChecked()
    {
        return eraseCheckBox.Checked;
    }

    protected void SetEraseChecked(bool value)
    {
        eraseCheckBox.Checked = value;
    }

    protected bool IsVerifyChecked()
    {
        return verifyCheckBox.Checked;
    }

    protected void SetVerifyChecked(bool value)
    {
        verifyCheckBox.Checked = value;
    }

    protected CancellationToken GetCancelToken()
    {
        if (Cancellation != null)
        {
            return Cancellation.Token;
        }
        return CancellationToken.None;
    }

    protected int GetProgressMax()
    {
        if (progressBar.InvokeRequired)
        {
            // Invoke runs ReadProgressMax on the UI thread and blocks until it returns the value.
            return (int)progressBar.Invoke(new Func<int>(ReadProgressMax));
        }
        return progressBar.Maximum;
    }

    protected void SetProgressMax(int value)
    {
        if (progressBar.InvokeRequired)
        {
            progressBar.Invoke(new Action(() => progressBar.Maximum = value));
            return;
        }
        progressBar.Maximum = value;
    }

    protected int GetProgressValue()
    {
        if (progressBar.InvokeRequired)
        {
            return (int)progressBar.Invoke(new Func<int>(ReadProgressValue));
        }
        return progressBar.Value;
    }

    protected void SetProgressValue(int value)
    {
        if (progressBar.InvokeRequired)
        {
            // Clamps to Maximum; for example, 1200 with a maximum of 1000 shows 1000.
            progressBar.Invoke(new Action(() => progressBar.Value = Math.Min(value, progressBar.Maximum)));
            return;
        }
        progressBar.Value = Math.Min(value, progressBar.Maximum);
    }

    /// <summary>
    /// Invoke is synchronous, so the worker waits until the text is appended. The text box and
    /// logLines are changed only on the UI thread.
    /// </summary>
    protected void LogMessage(string text)
    {
        if (logTextBox.InvokeRequired)
        {
            logTextBox.Invoke(new Action(() => AppendLog(text)));
            return;
        }
        AppendLog(text);
    }

    private void AddLogLines(string text)
    {
        try
        {
            // Splits on the looked-up pattern, skips blank pieces and stamps each remaining line
            // with DateTime.Now. Any exception is swallowed so the text box update still happens.
            string[] lines = Regex.Split(text, StringLookup.GetString(-766303028));
            for (int index = 0; index < lines.Length; index++)
            {
                string line = lines[index];
                if (string.IsNullOrWhiteSpace(line))
                {
                    continue;
                }
                logLines.Add(string.Format(StringLookup.GetString(-766303013), DateTime.Now, line));
            }
        }
        catch
        {
        }
    }

    /// <summary>
    /// Returns the written path, or an empty string when there are no lines or anything throws. For
    /// example, a null main-controller version fails while the name is built, so no file is
    /// written. The folder sits under the user's Personal folder and is created if missing.
    /// </summary>
    private string SaveLogFile()
    {
        try
        {
            allLogLines.AddRange(logLines);
            if (allLogLines.Count == 0)
            {
                return string.Empty;
            }
            string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), StringLookup.GetString(-766003793), StringLookup.GetString(-766003779));
            if (string.IsNullOrEmpty(folder))
            {
                return string.Empty;
            }
            Directory.CreateDirectory(folder);
            DateTime now = DateTime.Now;
            string versionInfo = string.Format(StringLookup.GetString(-766302978), Context.SettingsHandler.ecuVersion.fwVersion, EcuConnection.GetFormatVersion().ToString());
            string fileName = StringLookup.GetString(-766303089) + now.ToString(StringLookup.GetString(-766303088)) + StringLookup.GetString(-766303048) + versionInfo + StringLookup.GetString(-766303055);
            string filePath = Path.Combine(folder, fileName);
            File.WriteAllLines(filePath, allLogLines.ToArray());
            return filePath;
        }
        catch (Exception)
        {
            return string.Empty;
        }
    }

    /// <summary>
    /// Must run on the UI thread. Appending to Text rewrites the whole box, and moving the caret to
    /// the end keeps the newest line in view.
    /// </summary>
    private void AppendLog(string text)
    {
        AddLogLines(text);
        logTextBox.Text += text.Replace(StringLookup.GetString(-766035404), StringLookup.GetString(-766035397));
        logTextBox.SelectionStart = logTextBox.Text.Length;
        logTextBox.ScrollToCaret();
    }

    protected void ClearLogBox()
    {
        if (logTextBox.InvokeRequired)
        {
            logTextBox.Invoke(new Action(ClearLogText));
            return;
        }
        logTextBox.Text = string.Empty;
    }

    protected void UpdateProgress(int percent, string text)
    {
        if (InvokeRequired)
        {
            Invoke(new Action(() => UpdateProgress(percent, text)));
            return;
        }
        // Clamps to 0–100 whatever Maximum is; for example, 140 becomes 100.
        progressBar.Value = Math.Min(100, Math.Max(0, percent));
    }

    protected void ReportError(string message)
    {
        // hasError is set on the calling thread before marshalling. ShowError then opens a modal
        // box, so a worker caller waits until it is dismissed.
        hasError = true;
        if (InvokeRequired)
        {
            Invoke(new Action(() => ShowError(message)));
            return;
        }
        ShowError(message);
    }

    private void ShowError(string message)
    {
        AppendLog(StringLookup.GetString(-766302900) + message + StringLookup.GetString(-765997448));
        MessageBoxHelper.ShowMessage(StringLookup.GetString(-766302884), StringLookup.GetString(-765994915), MessageBoxButtons.OK, MessageBoxIcon.Hand);
        closeButton.Enabled = true;
        closeButton.BackColor = Color.FromArgb(220, 53, 69);
        progressBar.DisableEffects();
    }

    protected void SetStatus(string status)
    {
        if (InvokeRequired)
        {
            Invoke(new Action(() => ShowStatus(status)));
            return;
        }
        ShowStatus(status);
    }

    /// <summary>
    /// Marks the run as done on screen: optional status text, then a green, enabled close button.
    /// </summary>
    private void ShowStatus(string status)
    {
        if (!string.IsNullOrEmpty(status))
        {
            AppendLog(status + StringLookup.GetString(-766035404));
        }
        closeButton.Text = StringLookup.GetString(-765994517);
        closeButton.Enabled = true;
        closeButton.BackColor = Color.ForestGreen;
    }

    /// <summary>
    /// Runs on a worker thread through RunUploadSafe. This base version only shows a message.
    /// </summary>
    virtual protected void PerformUpload()
    {
        MessageBoxHelper.ShowMessage(StringLookup.GetString(-766302836), string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Asterisk, string.Empty, string.Empty, string.Empty);
    }

    public async Task<bool> RunUploadAsync()
    {
        isRunning = true;
        hasError = false;
        Cancellation = new CancellationTokenSource();
        ClearLogBox();
        startButton.ApplyStyle(CaltaVex.DialogButton.ButtonStyle.Danger);
        closeButton.Enabled = false;
        startButton.Enabled = false;
        try
        {
            // Cancellation.Token only stops the task from starting if it is already cancelled.
            // RunUploadSafe catches exceptions from PerformUpload, so failures usually arrive
            // through hasError rather than these catch blocks.
            await Task.Run(new Action(RunUploadSafe), Cancellation.Token);
        }
        catch (OperationCanceledException)
        {
            LogMessage(StringLookup.GetString(-766303713));
        }
        catch (Exception ex)
        {
            ReportError(ex.Message);
        }
        finally
        {
            isRunning = false;
            Cancellation?.Dispose();
            Cancellation = null;
        }
        return hasError;
    }

    /// <summary>
    /// Each pass runs an upload. A failed run followed by Retry resets and loops, while success or
    /// Cancel exits to FinishUpload and, with CloseOnFinish, closes the dialog.
    /// </summary>
    private async void OnStartClick(object sender, EventArgs e)
    {
        if (isRunning)
        {
            return;
        }
        while (await RunUploadAsync() && MessageBoxHelper.ShowMessage(this, StringLookup.GetString(-766303687), StringLookup.GetString(-766303535), MessageBoxButtons.RetryCancel, MessageBoxIcon.Exclamation) == DialogResult.Retry)
        {
            ResetForRetry();
        }
        FinishUpload();
        if (CloseOnFinish)
        {
            Close();
        }
    }

    /// <summary>
    /// Keeps the failed attempt's lines in allLogLines so the saved file covers every attempt, then
    /// zeroes the progress bar for the next run.
    /// </summary>
    private void ResetForRetry()
    {
        allLogLines.AddRange(logLines);
        logLines.Clear();
        hasError = false;
        closeButton.ApplyStyle(CaltaVex.DialogButton.ButtonStyle.Danger);
        progressBar.Value = 0;
    }

    /// <summary>
    /// Reached after success or after the user gives up. The close button turns into the finished
    /// state and the collected log is written.
    /// </summary>
    private void FinishUpload()
    {
        closeButton.Text = StringLookup.GetString(-765994517);
        closeButton.Enabled = true;
        progressBar.DisableEffects();
        SaveLogFile();
        closeButton.ApplyStyle(CaltaVex.DialogButton.ButtonStyle.Success);
    }

    public void SetTarget(ECUSetting.ControllerId target)
    {
        Target = target;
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
    /// The start button's Click goes to OnStartClick. The close button's Click calls Close, which
    /// goes through OnFormClosing's confirmation during a run.
    /// </summary>
    private void InitializeComponent()
    {
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FirmwareUploadForm));
        logPanel = new Panel();
        logTextBox = new TextBox();
        progressPanel = new Panel();
        progressBar = new SegmentedProgressBar();
        bottomPanel = new Panel();
        closeButton = new CaltaVex.DialogButton();
        startButton = new CaltaVex.DialogButton();
        verifyCheckBox = new CheckBox();
        eraseCheckBox = new CheckBox();
        logPanel.SuspendLayout();
        progressPanel.SuspendLayout();
        bottomPanel.SuspendLayout();
        SuspendLayout();

        // Log Panel
        logPanel.BackColor = Color.Transparent;
        logPanel.Controls.Add(logTextBox);
        logPanel.Location = new Point(9, 24);
        logPanel.Name = StringLookup.GetString(-766304212);
        logPanel.Padding = new Padding(17, 12, 17, 8);
        logPanel.Size = new Size(444, 320);
        logPanel.TabIndex = 1;

        // Log TextBox
        logTextBox.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
        logTextBox.BackColor = Color.FromArgb(38, 38, 42);
        logTextBox.BorderStyle = BorderStyle.None;
        logTextBox.Font = new Font(StringLookup.GetString(-766021353), 9.5f);
        logTextBox.ForeColor = Color.FromArgb(180, 180, 180);
        logTextBox.Location = new Point(17, 15);
        logTextBox.Multiline = true;
        logTextBox.Name = StringLookup.GetString(-766302809);
        logTextBox.ReadOnly = true;
        logTextBox.Size = new Size(407, 294);
        logTextBox.TabIndex = 0;

        // Progress Panel
        progressPanel.BackColor = Color.Transparent;
        progressPanel.Controls.Add(progressBar);
        progressPanel.Dock = DockStyle.Bottom;
        progressPanel.Location = new Point(9, 344);
        progressPanel.Name = StringLookup.GetString(-766302646);
        progressPanel.Padding = new Padding(17, 4, 17, 4);
        progressPanel.Size = new Size(444, 34);
        progressPanel.TabIndex = 2;

        // Progress Bar
        progressBar.BackColor = Color.Transparent;
        progressBar.BackgroundColor = Color.FromArgb(38, 38, 42);
        progressBar.BorderColor = Color.FromArgb(55, 55, 60);
        progressBar.CornerRadius = 4;
        progressBar.GlowEnabled = true;
        progressBar.PulseEnabled = true;
        progressBar.ScanLineEnabled = true;
        progressBar.ShimmerEnabled = true;
        progressBar.Location = new Point(17, 8);
        progressBar.Maximum = 100;
        progressBar.Minimum = 0;
        progressBar.Name = StringLookup.GetString(-766302626);
        progressBar.PrimaryColor = Color.FromArgb(220, 53, 69);
        progressBar.SecondaryColor = Color.FromArgb(255, 90, 95);
        progressBar.SegmentCount = 25;
        progressBar.SegmentGap = 2;
        progressBar.ShowSegments = true;
        progressBar.Size = new Size(410, 18);
        progressBar.SmoothTransitions = true;
        progressBar.TabIndex = 0;
        progressBar.DisplayText = string.Empty;
        progressBar.Value = 0;

        // Bottom Panel
        bottomPanel.BackColor = Color.Transparent;
        bottomPanel.Controls.Add(closeButton);
        bottomPanel.Controls.Add(startButton);
        bottomPanel.Controls.Add(verifyCheckBox);
        bottomPanel.Controls.Add(eraseCheckBox);
        bottomPanel.Dock = DockStyle.Bottom;
        bottomPanel.Location = new Point(9, 378);
        bottomPanel.Name = StringLookup.GetString(-766303841);
        bottomPanel.Padding = new Padding(17, 16, 17, 16);
        bottomPanel.Size = new Size(444, 64);
        bottomPanel.TabIndex = 3;

        // Close Button
        closeButton.BackColor = Color.FromArgb(220, 53, 69);
        closeButton.Cursor = Cursors.Hand;
        closeButton.FlatAppearance.BorderSize = 0;
        closeButton.FlatAppearance.MouseDownBackColor = Color.FromArgb(237, 154, 163);
        closeButton.FlatAppearance.MouseOverBackColor = Color.FromArgb(228, 103, 116);
        closeButton.FlatStyle = FlatStyle.Flat;
        closeButton.Font = new Font(StringLookup.GetString(-766021353), 8f, FontStyle.Bold, GraphicsUnit.Point, 0);
        closeButton.ForeColor = Color.White;
        closeButton.Location = new Point(19, 18);
        closeButton.Name = StringLookup.GetString(-766302623);
        closeButton.Size = new Size(122, 28);
        closeButton.TabIndex = 5;
        closeButton.Text = StringLookup.GetString(-765985226);
        closeButton.SetStyle(CaltaVex.DialogButton.ButtonStyle.Danger);
        closeButton.UseVisualStyleBackColor = false;
        closeButton.Click += (object sender, EventArgs args) => Close();

        // Flash Button
        startButton.BackColor = Color.FromArgb(0, 192, 0);
        startButton.Cursor = Cursors.Hand;
        startButton.FlatAppearance.BorderSize = 0;
        startButton.FlatAppearance.MouseDownBackColor = Color.FromArgb(96, 255, 96);
        startButton.FlatAppearance.MouseOverBackColor = Color.FromArgb(15, 255, 15);
        startButton.FlatStyle = FlatStyle.Flat;
        startButton.Font = new Font(StringLookup.GetString(-766021353), 8f, FontStyle.Bold, GraphicsUnit.Point, 0);
        startButton.ForeColor = Color.White;
        startButton.Location = new Point(304, 18);
        startButton.Name = StringLookup.GetString(-766302604);
        startButton.Size = new Size(122, 28);
        startButton.TabIndex = 4;
        startButton.Text = StringLookup.GetString(-766302692);
        startButton.SetStyle(CaltaVex.DialogButton.ButtonStyle.Success);
        startButton.UseVisualStyleBackColor = false;
        startButton.Click += OnStartClick;

        // Extra Checkbox
        verifyCheckBox.AutoSize = true;
        verifyCheckBox.ForeColor = Color.FromArgb(140, 140, 140);
        verifyCheckBox.Location = new Point(156, 32);
        verifyCheckBox.Name = StringLookup.GetString(-766302673);
        verifyCheckBox.Size = new Size(118, 21);
        verifyCheckBox.TabIndex = 3;
        verifyCheckBox.Text = StringLookup.GetString(-766302657);
        verifyCheckBox.UseVisualStyleBackColor = true;
        verifyCheckBox.Visible = false;

        // Main Checkbox
        eraseCheckBox.AutoSize = true;
        eraseCheckBox.ForeColor = Color.FromArgb(140, 140, 140);
        eraseCheckBox.Location = new Point(156, 11);
        eraseCheckBox.Name = StringLookup.GetString(-765993228);
        eraseCheckBox.Size = new Size(132, 21);
        eraseCheckBox.TabIndex = 2;
        eraseCheckBox.Text = StringLookup.GetString(-766302523);
        eraseCheckBox.UseVisualStyleBackColor = true;
        eraseCheckBox.Visible = false;

        // Form
        AutoScaleDimensions = new SizeF(7f, 17f);
        AutoScaleMode = AutoScaleMode.Font;
        BackColor = Color.FromArgb(20, 20, 20);
        ClientSize = new Size(462, 451);
        Controls.Add(logPanel);
        Controls.Add(progressPanel);
        Controls.Add(bottomPanel);
        Icon = ((Icon)resources.GetObject(StringLookup.GetString(-766000901)));
        Margin = new Padding(3, 2, 3, 2);
        Name = StringLookup.GetString(-766302482);
        Padding = new Padding(9);
        Text = StringLookup.GetString(-766288225);
        logPanel.ResumeLayout(false);
        logPanel.PerformLayout();
        progressPanel.ResumeLayout(false);
        bottomPanel.ResumeLayout(false);
        bottomPanel.PerformLayout();
        ResumeLayout(false);
    }

    /// <summary>
    /// Delegate target for GetProgressMax's Invoke, so the read happens on the UI thread.
    /// </summary>
    private int ReadProgressMax()
    {
        return progressBar.Maximum;
    }

    private int ReadProgressValue()
    {
        return progressBar.Value;
    }

    private void ClearLogText()
    {
        logTextBox.Text = string.Empty;
    }

    /// <summary>
    /// Turns cancellation into a log line and any other exception into ReportError, so hasError is
    /// set and RunUploadAsync reports failure.
    /// </summary>
    private void RunUploadSafe()
    {
        try
        {
            PerformUpload();
        }
        catch (OperationCanceledException)
        {
            LogMessage(StringLookup.GetString(-766302582));
        }
        catch (Exception ex)
        {
            ReportError(ex.Message);
        }
    }
}
