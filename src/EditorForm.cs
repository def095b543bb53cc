/*
 * A script editing window: a Scintilla text area, a header row of save, compile, apply, help and
 * close buttons, a status bar, a clickable error strip and a message log that a splitter resizes.
 * Every text edit sends the full text to lintRunner; its results come back through
 * OnAnalysisResult, move to the UI thread and are drawn by ShowErrors as a line marker, a range
 * indicator and the error strip. Save, compile, apply and help raise delegates that outside code
 * attaches through Add and Remove pairs. The constructor's order matters: InitializeLayout creates
 * the editor and panels that InitializeEditor and ApplyTheme then use.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using Calvato.Collections;
using FenleLin.Controls;
using ScintillaNET;

public sealed class EditorForm : Form
{
    /// <summary>
    /// Created in InitializeLayout and configured in InitializeEditor; it is null only before
    /// layout runs, which is the case SetSourceText guards against.
    /// </summary>
    private Scintilla editor;
    /// <summary>
    /// Shared by lintRunner, EditorConfigurator and completionProvider. SetDocumentText and
    /// SetDocumentTextAt change it and then rebuild completion data so suggestions match it.
    /// </summary>
    private TokenCounter document;
    private CompletionProvider completionProvider;
    private LintRunner lintRunner;
    private Panel headerPanel;
    private Panel statusPanel;
    private Panel errorPanel;
    private Label errorLabel;
    private Label statusLabel;
    private CaltaVex.DialogButton closeButton;
    private CaltaVex.DialogButton compileButton;
    private CaltaVex.DialogButton saveButton;
    private CaltaVex.DialogButton helpButton;
    private CaltaVex.DialogButton applyButton;
    private Label titleLabel;
    private ToolTip toolTip;
    private string title = string.Empty;
    private MessageLogControl messageLog;
    private Splitter splitter;
    private Panel logPanel;
    /// <summary>
    /// Set by every TextChanged. Cleared by Save, SetSourceText, a successful compile and the
    /// initial text load. It drives the status mark and the prompt on close.
    /// </summary>
    private bool isModified;
    /// <summary>
    /// First result of the latest analysis, or null. GetNumber is read as a 1-based line number,
    /// and 0 or below means the error has no line.
    /// </summary>
    private ChannelDescriptor2 firstError;
    /// <summary>
    /// The last saved or assigned text. It can differ from the live editor.Text until Save or a
    /// successful compile copies it over.
    /// </summary>
    private string sourceText = string.Empty;
    /// <summary>
    /// Supplied from outside. SetErrors and OnFormClosing keep its ListModified subscription
    /// balanced.
    /// </summary>
    private ListWithEvents<StatusMessage> errors;
    /// <summary>
    /// Debounce timer of 300 ms, restarted on every text change.
    /// </summary>
    private Timer documentTimer;
    /// <summary>
    /// One-shot timer of 1000 ms. When it ticks after SetTemporaryStatus, the caret position status
    /// comes back; SetStatus stops it so a status set that way stays.
    /// </summary>
    private Timer statusTimer;
    /// <summary>
    /// Values 1 to 4 select one script message type in the log; any other value leaves all four
    /// hidden.
    /// </summary>
    private int scriptIndex;
    private byte[] compiledBytes;
    /// <summary>
    /// These four delegate fields are changed only through the compare-exchange loops below and are
    /// read into a snapshot before they are invoked.
    /// </summary>
    private EventHandler savedHandler;
    private EventHandler<byte[]> compiledHandler;
    private EventHandler helpRequestedHandler;
    private EventHandler applyRequestedHandler;
    private System.ComponentModel.IContainer components;

    /// <summary>
    /// Layout must come first: InitializeEditor configures the editor that layout creates, and
    /// ApplyTheme writes to errorPanel and errorLabel.
    /// </summary>
    public EditorForm()
    {
        InitializeLayout();
        InitializeEditor();
        ApplyTheme();
    }

    public string GetTitle() => title;

    public void SetTitle(string value)
    {
        // Null becomes empty so that UpdateTitle's whitespace test picks the default caption.
        title = value ?? string.Empty;
        UpdateTitle();
    }

    public string GetSourceText() => sourceText;

    public void SetSourceText(string value)
    {
        sourceText = value ?? string.Empty;
        // The TextChanged handlers set isModified and start analysis, so the flag is cleared after
        // the text is placed. Emptying the undo buffer keeps undo from reverting to the earlier
        // text.
        if (editor != null)
        {
            editor.Text = sourceText;
            editor.EmptyUndoBuffer();
            isModified = false;
        }
    }

    public TokenCounter GetDocument() => document;

    public int GetScriptIndex() => scriptIndex;

    public void SetScriptIndex(int value)
    {
        scriptIndex = value;
        // Re-filters the log right away; OnShown applies the same filter again once the form
        // appears.
        UpdateScriptMessageTypes();
    }

    public ListWithEvents<StatusMessage> GetErrors() => errors;

    /// <summary>
    /// The old list is detached first so it stops refreshing this log. When value is null, only the
    /// detach happens and SetSource is not called.
    /// </summary>
    public void SetErrors(ListWithEvents<StatusMessage> value)
    {
        if (errors != null)
        {
            errors.ListModified -= OnErrorsChanged;
        }

        errors = value;
        if (messageLog != null)
        {
            if (errors != null)
            {
                messageLog.SetSource(errors);
                errors.ListModified += OnErrorsChanged;
            }
        }
    }

    public byte[] GetCompiledBytes() => compiledBytes;

    private void SetCompiledBytes(byte[] value)
    {
        compiledBytes = value;
    }

    /// <summary>
    /// Lock-free add. Take a snapshot, combine it with handler, and publish with CompareExchange
    /// only if the field still holds the snapshot; otherwise loop with the newer value. For
    /// example, two concurrent adds both read null: one stores its handler, and the other sees a
    /// changed field and retries, combining onto that handler. Combining onto null yields handler
    /// alone.
    /// </summary>
    public void AddSaved(EventHandler handler)
    {
        EventHandler current = savedHandler;
        EventHandler previous;

        do
        {
            previous = current;
            EventHandler combined = (EventHandler)Delegate.Combine(previous, handler);
            current = System.Threading.Interlocked.CompareExchange(ref savedHandler, combined, previous);
        } while (current != previous);
    }

    /// <summary>
    /// Same retry loop using Delegate.Remove. Removing a handler that is not attached leaves the
    /// list unchanged, and removing the last one leaves the field null.
    /// </summary>
    public void RemoveSaved(EventHandler handler)
    {
        EventHandler current = savedHandler;
        EventHandler previous;

        do
        {
            previous = current;
            EventHandler combined = (EventHandler)Delegate.Remove(previous, handler);
            current = System.Threading.Interlocked.CompareExchange(ref savedHandler, combined, previous);
        } while (current != previous);
    }

    /// <summary>
    /// Same compare-exchange add as AddSaved, for the delegate raised with the compiled bytes.
    /// </summary>
    public void AddCompiled(EventHandler<byte[]> handler)
    {
        EventHandler<byte[]> current = compiledHandler;
        EventHandler<byte[]> previous;

        do
        {
            previous = current;
            EventHandler<byte[]> combined = (EventHandler<byte[]>)Delegate.Combine(previous, handler);
            current = System.Threading.Interlocked.CompareExchange(ref compiledHandler, combined, previous);
        } while (current != previous);
    }

    /// <summary>
    /// Same compare-exchange removal as RemoveSaved, for the compiled delegate.
    /// </summary>
    public void RemoveCompiled(EventHandler<byte[]> handler)
    {
        EventHandler<byte[]> current = compiledHandler;
        EventHandler<byte[]> previous;

        do
        {
            previous = current;
            EventHandler<byte[]> combined = (EventHandler<byte[]>)Delegate.Remove(previous, handler);
            current = System.Threading.Interlocked.CompareExchange(ref compiledHandler, combined, previous);
        } while (current != previous);
    }

    /// <summary>
    /// Compare-exchange add for the delegate that OnHelpClick raises.
    /// </summary>
    public void AddHelpRequested(EventHandler handler)
    {
        EventHandler current = helpRequestedHandler;
        EventHandler previous;

        do
        {
            previous = current;
            EventHandler combined = (EventHandler)Delegate.Combine(previous, handler);
            current = System.Threading.Interlocked.CompareExchange(ref helpRequestedHandler, combined, previous);
        } while (current != previous);
    }

    /// <summary>
    /// Compare-exchange removal for the help delegate.
    /// </summary>
    public void RemoveHelpRequested(EventHandler handler)
    {
        EventHandler current = helpRequestedHandler;
        EventHandler previous;

        do
        {
            previous = current;
            EventHandler combined = (EventHandler)Delegate.Remove(previous, handler);
            current = System.Threading.Interlocked.CompareExchange(ref helpRequestedHandler, combined, previous);
        } while (current != previous);
    }

    /// <summary>
    /// Compare-exchange add for the delegate that OnApplyClick raises.
    /// </summary>
    public void AddApplyRequested(EventHandler handler)
    {
        EventHandler current = applyRequestedHandler;
        EventHandler previous;

        do
        {
            previous = current;
            EventHandler combined = (EventHandler)Delegate.Combine(previous, handler);
            current = System.Threading.Interlocked.CompareExchange(ref applyRequestedHandler, combined, previous);
        } while (current != previous);
    }

    /// <summary>
    /// Compare-exchange removal for the apply delegate.
    /// </summary>
    public void RemoveApplyRequested(EventHandler handler)
    {
        EventHandler current = applyRequestedHandler;
        EventHandler previous;

        do
        {
            previous = current;
            EventHandler combined = (EventHandler)Delegate.Remove(previous, handler);
            current = System.Threading.Interlocked.CompareExchange(ref applyRequestedHandler, combined, previous);
        } while (current != previous);
    }

    /// <summary>
    /// Forwards to lintRunner's tool path, and returns null when no lint runner exists.
    /// </summary>
    public string GetSessionMessage()
    {
        if (lintRunner == null)
            return null;
        return lintRunner.GetToolPath();
    }

    /// <summary>
    /// Passes value to lintRunner.SetToolPath; does nothing when no lint runner exists.
    /// </summary>
    public void SetSessionText(string value)
    {
        if (lintRunner == null)
            return;
        lintRunner.SetToolPath(value);
    }

    /// <summary>
    /// Hands value to document.LoadFromFile, then rebuilds completion data so the completion lists
    /// follow the reloaded document.
    /// </summary>
    public void SetDocumentText(string value)
    {
        document.LoadFromFile(value);
        completionProvider.RebuildCompletionData();
    }

    /// <summary>
    /// Records value at index in the document, then rebuilds completion data for the same reason as
    /// SetDocumentText.
    /// </summary>
    public void SetDocumentTextAt(string value, int index)
    {
        document.Record(value, index);
        completionProvider.RebuildCompletionData();
    }

    /// <summary>
    /// Builds every control but does not create the document, lint runner or completion provider;
    /// InitializeEditor does that afterwards.
    /// </summary>
    private void InitializeLayout()
    {
        Text = StringLookup.GetString(-766009589);
        Size = new Size(1200, 800);
        MinimumSize = new Size(800, 500);
        StartPosition = FormStartPosition.CenterParent;
        FormBorderStyle = FormBorderStyle.Sizable;
        KeyPreview = true;
        // The window icon is built from a bitmap's icon handle.
        Icon = Icon.FromHandle(ImageResources.GetBitmap51().GetHicon());

        toolTip = new ToolTip();
        toolTip.BackColor = EditorTheme2.ToolbarBackground;
        toolTip.ForeColor = EditorTheme2.PrimaryText;
        statusTimer = new Timer();
        statusTimer.Interval = 1000;
        statusTimer.Tick += OnStatusTimerTick;

        // Heights go through ScaleManager so panels keep their size at higher display scaling.
        headerPanel = new Panel
        {
            Dock = DockStyle.Top,
            Height = ScaleManager.ScaleInt(48),
            BackColor = EditorTheme2.ToolbarBackground
        };

        titleLabel = new Label
        {
            Text = StringLookup.GetString(-766009557),
            Font = new Font(EditorTheme2.FallbackFontFamily, 12f, FontStyle.Bold),
            ForeColor = EditorTheme2.PrimaryText,
            Dock = DockStyle.Left,
            AutoSize = false,
            Width = 450,
            TextAlign = ContentAlignment.MiddleLeft
        };

        // Buttons are created in one order but placed as save, compile, apply, help, close by the
        // column indexes below.
        saveButton = CreateButton(StringLookup.GetString(-766032572), EditorTheme2.BorderColor, 80, ImageResources.GetBitmap73());
        saveButton.Click += (object sender, EventArgs args) => { Save(); };
        toolTip.SetToolTip(saveButton, StringLookup.GetString(-766009395));

        compileButton = CreateButton(StringLookup.GetString(-766009363), EditorTheme2.BorderColor, 100, ImageResources.GetBitmap7());
        compileButton.Click += OnCompileClick;
        toolTip.SetToolTip(compileButton, StringLookup.GetString(-766009350));

        helpButton = CreateButton(StringLookup.GetString(-766013323), EditorTheme2.BorderColor, 80, ImageResources.GetBitmap44());
        helpButton.Click += OnHelpClick;
        toolTip.SetToolTip(helpButton, StringLookup.GetString(-766009453));

        applyButton = CreateButton(StringLookup.GetString(-766009416), EditorTheme2.BorderColor, 120, ImageResources.GetBitmap70());
        applyButton.Click += OnApplyClick;
        toolTip.SetToolTip(applyButton, StringLookup.GetString(-766091187));

        closeButton = CreateButton(StringLookup.GetString(-765994517), EditorTheme2.BorderColor, 80, ImageResources.GetBitmap9());
        closeButton.Click += (object sender, EventArgs args) => { Close(); };
        toolTip.SetToolTip(closeButton, StringLookup.GetString(-766091154));

        // Docked right and auto-sized so the buttons take only the width they need; the title
        // label is docked left at a fixed 450 pixels.
        var buttonLayout = new TableLayoutPanel
        {
            Dock = DockStyle.Right,
            AutoSize = true,
            AutoSizeMode = AutoSizeMode.GrowAndShrink,
            ColumnCount = 5,
            RowCount = 1,
            BackColor = Color.Transparent,
            Padding = new Padding(0, 8, 8, 8),
            Margin = new Padding(0)
        };

        buttonLayout.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
        buttonLayout.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
        buttonLayout.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
        buttonLayout.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
        buttonLayout.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));

        buttonLayout.Controls.Add(saveButton, 0, 0);
        buttonLayout.Controls.Add(compileButton, 1, 0);
        buttonLayout.Controls.Add(applyButton, 2, 0);
        buttonLayout.Controls.Add(helpButton, 3, 0);
        buttonLayout.Controls.Add(closeButton, 4, 0);

        headerPanel.Controls.Add(buttonLayout);
        headerPanel.Controls.Add(titleLabel);

        statusPanel = new Panel
        {
            Dock = DockStyle.Bottom,
            Height = ScaleManager.ScaleInt(26),
            BackColor = EditorTheme2.ToolbarBackground,
            Padding = new Padding(8, 4, 8, 4)
        };

        statusLabel = new Label
        {
            Dock = DockStyle.Fill,
            Text = StringLookup.GetString(-766091254),
            ForeColor = EditorTheme2.SecondaryText,
            Font = new Font(EditorTheme2.FallbackFontFamily, (float)EditorTheme2.SmallFontSize),
            TextAlign = ContentAlignment.MiddleLeft
        };

        statusPanel.Controls.Add(statusLabel);

        // Hidden until ShowErrors finds an error. The hand cursor signals that a click jumps to
        // the error line.
        errorPanel = new Panel
        {
            Dock = DockStyle.Bottom,
            Height = ScaleManager.ScaleInt(32),
            BackColor = EditorTheme2.EditorBackground,
            Padding = new Padding(8, 4, 8, 4),
            Cursor = Cursors.Hand,
            Visible = false
        };

        errorLabel = new Label
        {
            Dock = DockStyle.Fill,
            Text = string.Empty,
            ForeColor = EditorTheme2.SecondaryText,
            Font = new Font(EditorTheme2.FontFamily, (float)EditorTheme2.SmallFontSize),
            TextAlign = ContentAlignment.MiddleLeft
        };

        // The label fills the panel, so it receives most clicks; wiring both to the same handler
        // makes the whole strip respond.
        errorLabel.Click += OnErrorPanelClick;
        errorPanel.Click += OnErrorPanelClick;

        errorPanel.Controls.Add(errorLabel);

        // The starting height of 180 is not scaled, but the minimum of 60 is.
        logPanel = new Panel
        {
            Dock = DockStyle.Bottom,
            Height = 180,
            MinimumSize = ScaleManager.ScaleSize(new Size(0, 60)),
            BackColor = EditorTheme2.EditorBackground
        };

        messageLog = new MessageLogControl
        {
            Dock = DockStyle.Fill,
            BackColor = Color.FromArgb(64, 64, 64),
            BackgroundColor = Color.FromArgb(24, 24, 24),
            Font = ThemeApplier.Fonts.SmallFont,
            ForeColor = Color.FromArgb(200, 200, 200),
            SelectionColor = Color.FromArgb(60, 80, 120),
            MinimumSize = ScaleManager.ScaleSize(new Size(171, 50))
        };
        // Starts with only script errors shown; UpdateScriptMessageTypes adds one script-specific
        // type later.
        messageLog.DisableAllTypes();
        messageLog.EnableType(MessageType.ScriptError);
        logPanel.Controls.Add(messageLog);

        // Docked bottom just above logPanel, so dragging it resizes the log. MinSize keeps the log
        // at least a scaled 60, and MinExtra leaves 100 for the editor.
        splitter = new Splitter
        {
            Dock = DockStyle.Bottom,
            Height = 5,
            BackColor = EditorTheme2.ToolbarBackground,
            MinExtra = 100,
            MinSize = ScaleManager.ScaleInt(60),
            Cursor = Cursors.HSplit
        };

        editor = new Scintilla
        {
            Dock = DockStyle.Fill,
            BorderStyle = ScintillaNET.BorderStyle.None
        };

        // WinForms docks controls from the last added to the first. The header takes the top edge
        // first, the status bar the bottom edge, then the error strip, log and splitter stack
        // upward, and the editor fills what remains.
        Controls.Add(editor);
        Controls.Add(splitter);
        Controls.Add(logPanel);
        Controls.Add(errorPanel);
        Controls.Add(statusPanel);
        Controls.Add(headerPanel);
    }

    /// <summary>
    /// Clears all four script types and then enables only the one that matches scriptIndex. For
    /// example, scriptIndex 3 shows Script3 plus the ScriptError type enabled at layout, while 0 or
    /// 5 shows none of the four.
    /// </summary>
    private void UpdateScriptMessageTypes()
    {
        if (messageLog == null)
        {
            return;
        }
        messageLog.DisableType(MessageType.Script1);
        messageLog.DisableType(MessageType.Script2);
        messageLog.DisableType(MessageType.Script3);
        messageLog.DisableType(MessageType.Script4);
        switch (scriptIndex)
        {
            case 1:
                messageLog.EnableType(MessageType.Script1);
                return;
            case 2:
                messageLog.EnableType(MessageType.Script2);
                return;
            case 3:
                messageLog.EnableType(MessageType.Script3);
                return;
            case 4:
                messageLog.EnableType(MessageType.Script4);
                return;
        }
    }

    /// <summary>
    /// Requires the editor from InitializeLayout. It creates the document and wires the lint
    /// runner, brace and style setup, completion, hover tips and the debounce timer around it.
    /// </summary>
    private void InitializeEditor()
    {
        document = new TokenCounter();
        lintRunner = new LintRunner(document, null);
        lintRunner.AddBeforeRunHandler(OnBeforeAnalysis);
        lintRunner.AddResultHandler(OnAnalysisResult);
        EditorConfigurator.ConfigureEditor(editor, document);
        completionProvider = new CompletionProvider(editor, document);
        completionProvider.RegisterImages();

        editor.CharAdded += (object sender, CharAddedEventArgs args) => { completionProvider.OnCharTyped((char)args.Char); };
        editor.UpdateUI += OnEditorUpdateUI;
        // Each edit marks the text modified and sends the whole current text to the lint runner.
        editor.TextChanged += (object sender, EventArgs args) =>
        {
            isModified = true;
            lintRunner.StartAnalysis(editor.Text);
        };

        // Negative positions are skipped, and a call tip opens only when the completion provider
        // has hover text for that position.
        editor.DwellStart += (object sender, DwellEventArgs args) =>
        {
            if (args.Position < 0)
                return;
            var hoverText = completionProvider.GetHoverText(args.Position);
            if (!string.IsNullOrEmpty(hoverText))
            {
                editor.CallTipShow(args.Position, hoverText);
            }
        };
        editor.DwellEnd += OnDwellEnd;
        editor.MouseDwellTime = 500;

        // At construction sourceText is still empty, so the default source is loaded.
        editor.Text = string.IsNullOrEmpty(sourceText) ? GetDefaultSource() : sourceText;
        editor.EmptyUndoBuffer();
        // The TextChanged handler above already fired for this load, so the flag is reset. The
        // debounce handler is attached after this point, so the load does not start documentTimer;
        // ResetDocumentState is called directly at the end instead.
        isModified = false;
        documentTimer = new Timer();
        documentTimer.Interval = 300;
        documentTimer.Tick += OnDocumentTimerTick;
        // Stop and then Start restarts the 300 ms count on every change. Typing a key every 100 ms
        // produces a single tick, 300 ms after the last key.
        editor.TextChanged += (object sender, EventArgs args) =>
        {
            documentTimer.Stop();
            documentTimer.Start();
        };

        completionProvider.ResetDocumentState();
    }

    private void ApplyTheme()
    {
        BackColor = EditorTheme2.EditorBackground;
        ForeColor = EditorTheme2.PrimaryText;
        errorPanel.BackColor = EditorTheme2.EditorBackground;
        errorLabel.ForeColor = EditorTheme2.SecondaryText;
    }

    /// <summary>
    /// Hover colour is the back colour lightened by 0.15 and pressed colour is it darkened by 0.1,
    /// so both follow whatever colour is passed in.
    /// </summary>
    private CaltaVex.DialogButton CreateButton(string text, Color backColor, int width, Image image)
    {
        var button = new CaltaVex.DialogButton
        {
            Text = text,
            FlatStyle = FlatStyle.Flat,
            BackColor = backColor,
            ForeColor = EditorTheme2.PrimaryText,
            Font = new Font(EditorTheme2.FallbackFontFamily, (float)EditorTheme2.SmallFontSize, FontStyle.Bold),
            Height = 30,
            AutoSize = true,
            Margin = new Padding(4, 0, 0, 0),
            Cursor = Cursors.Hand,
            Anchor = AnchorStyles.None,
            Image = image,
            ImageAlign = ContentAlignment.MiddleLeft,
            BorderWidth = 1,
            BorderColor = Color.FromArgb(80, 80, 80)
        };
        button.FlatAppearance.MouseOverBackColor = ControlPaint.Light(backColor, 0.15f);
        button.FlatAppearance.MouseDownBackColor = ControlPaint.Dark(backColor, 0.1f);
        return button;
    }

    private void OnErrorsChanged(object sender, EventArgs e)
    {
        RefreshMessageLog();
    }

    /// <summary>
    /// ListModified may be raised on another thread. BeginInvoke queues SyncMessageLog on the UI
    /// thread without waiting for it.
    /// </summary>
    private void RefreshMessageLog()
    {
        if (messageLog == null)
            return;
        if (errors == null)
        {
            return;
        }
        if (InvokeRequired)
        {
            BeginInvoke(new Action(SyncMessageLog));
            return;
        }
        messageLog.SyncFromSource();
    }

    /// <summary>
    /// Fires once after a temporary status and replaces that message with the caret line and
    /// column.
    /// </summary>
    private void OnStatusTimerTick(object sender, EventArgs e)
    {
        statusTimer.Stop();
        // Scintilla counts lines and columns from zero, so both get 1 added; a caret at the very
        // start shows 1 and 1.
        int line = editor.CurrentLine + 1;
        int column = editor.GetColumn(editor.CurrentPosition) + 1;
        string modifiedMark = isModified ? StringLookup.GetString(-766091258) : string.Empty;
        SetStatus(string.Format(StringLookup.GetString(-766091224), line, column, modifiedMark), EditorTheme2.SecondaryText);
    }

    /// <summary>
    /// Applies the script filter again after the form is visible, in case scriptIndex was set
    /// before the form was shown.
    /// </summary>
    protected override void OnShown(EventArgs e)
    {
        base.OnShown(e);
        UpdateScriptMessageTypes();
    }

    private void UpdateTitle()
    {
        // A blank title gives the default caption; otherwise a prefix is joined to the title, and
        // the header label adds a further prefix.
        string caption = string.IsNullOrWhiteSpace(title) ? StringLookup.GetString(-766009589) : StringLookup.GetString(-766091215) + title;
        Text = caption;
        if (titleLabel != null)
        {
            titleLabel.Text = StringLookup.GetString(-766091052) + caption;
        }
    }

    /// <summary>
    /// Runs on caret, selection and content updates. Its SetStatus call stops statusTimer, so a
    /// temporary message is replaced as soon as the caret moves.
    /// </summary>
    private void OnEditorUpdateUI(object sender, UpdateUIEventArgs e)
    {
        EditorConfigurator.HighlightBraces(editor);
        int line = editor.CurrentLine + 1;
        int column = editor.GetColumn(editor.CurrentPosition) + 1;
        string modifiedMark = isModified ? StringLookup.GetString(-766091258) : string.Empty;
        SetStatus(string.Format(StringLookup.GetString(-766091224), line, column, modifiedMark), EditorTheme2.SecondaryText);
    }

    private void OnDwellEnd(object sender, DwellEventArgs e)
    {
        if (editor.CallTipActive)
        {
            editor.CallTipCancel();
        }
    }

    /// <summary>
    /// The lint runner can report from another thread, so the results are moved to the UI thread
    /// before any control is touched.
    /// </summary>
    private void OnAnalysisResult(List<ChannelDescriptor2> results)
    {
        if (InvokeRequired)
        {
            BeginInvoke(new Action(() => ShowErrors(results)));
            return;
        }
        ShowErrors(results);
    }

    /// <summary>
    /// Only the first result is shown. Old markers are always cleared first so a fixed error leaves
    /// nothing behind.
    /// </summary>
    private void ShowErrors(List<ChannelDescriptor2> results)
    {
        firstError = results != null && results.Count > 0 ? results[0] : null;
        ClearErrorMarkers();
        if (firstError != null)
        {
            string lineInfo = firstError.GetNumber() > 0 ? string.Format(StringLookup.GetString(-766091027), firstError.GetNumber()) : string.Empty;
            errorLabel.Text = StringLookup.GetString(-766091010) + lineInfo + firstError.GetName();
            errorLabel.ForeColor = EditorTheme2.ErrorColor;
            errorPanel.BackColor = EditorTheme2.ErrorBackground;
            errorPanel.Visible = true;
            if (firstError.GetNumber() > 0)
            {
                // Converts the 1-based number to a line index; for example, 12 becomes 11, and an
                // index beyond the last line gets no marker.
                int lineIndex = firstError.GetNumber() - 1;
                if (lineIndex >= 0)
                {
                    if (lineIndex < editor.Lines.Count)
                    {
                        var line = editor.Lines[lineIndex];
                        // Uses the same marker 0 and indicator 8 that ClearErrorMarkers removes.
                        line.MarkerAdd(0);
                        editor.IndicatorCurrent = 8;
                        string lineText = line.Text;
                        // Leading and trailing whitespace, including the line break, are trimmed
                        // off the range. For a line of four spaces, foo(); and a newline, the
                        // indicator covers only foo();.
                        int leading = lineText.Length - lineText.TrimStart().Length;
                        int trailing = lineText.Length - lineText.TrimEnd().Length;
                        int length = line.Length - leading - trailing;
                        if (length > 0)
                        {
                            editor.IndicatorFillRange(line.Position + leading, length);
                        }
                    }
                }
            }
            SetStatus(StringLookup.GetString(-766091123), EditorTheme2.ErrorColor);
            return;
        }
        // No errors: the strip is hidden and the status reports success in green.
        errorLabel.Text = string.Empty;
        errorPanel.BackColor = EditorTheme2.EditorBackground;
        errorPanel.Visible = false;
        SetStatus(StringLookup.GetString(-766091109), Color.FromArgb(80, 200, 80));
    }

    /// <summary>
    /// IndicatorClearRange acts on IndicatorCurrent, so indicator 8 is selected before the whole
    /// text is cleared.
    /// </summary>
    private void ClearErrorMarkers()
    {
        for (int i = 0; i < editor.Lines.Count; i = i + 1)
        {
            editor.Lines[i].MarkerDelete(0);
        }

        editor.IndicatorCurrent = 8;
        editor.IndicatorClearRange(0, editor.TextLength);
    }

    /// <summary>
    /// Copies the editor text into sourceText and raises the saved delegate; whatever persistence
    /// exists happens in those handlers.
    /// </summary>
    private void Save()
    {
        sourceText = editor.Text;
        isModified = false;
        savedHandler?.Invoke(this, EventArgs.Empty);
        SetTemporaryStatus(StringLookup.GetString(-766091074), Color.FromArgb(80, 200, 80));
    }

    private void OnHelpClick(object sender, EventArgs e)
    {
        // Copying the field into a local first means a removal between the null check and the call
        // cannot leave a null to invoke.
        EventHandler handler = helpRequestedHandler;
        if (handler == null)
        {
            return;
        }
        handler(this, EventArgs.Empty);
    }

    private void OnApplyClick(object sender, EventArgs e)
    {
        applyRequestedHandler?.Invoke(this, EventArgs.Empty);
        SetTemporaryStatus(StringLookup.GetString(-766090943), Color.FromArgb(80, 200, 80));
    }

    /// <summary>
    /// The body has no await, so RunAnalysis runs on the UI thread and the form waits for it.
    /// Saving first makes sourceText and the saved handlers match the text that is compiled.
    /// </summary>
    private async void OnCompileClick(object sender, EventArgs e)
    {
        compileButton.Enabled = false;
        saveButton.Enabled = false;
        Save();
        SetStatus(StringLookup.GetString(-766009794), EditorTheme2.SecondaryText);
        try
        {
            var result = lintRunner.RunAnalysis(editor.Text, GetScriptIndex());
            ShowErrors(result.GetErrors());
            if (!result.IsSuccess())
            {
                // The message uses the first error's name, or a fallback string when the failure
                // produced no error entry.
                MessageBoxHelper.ShowMessage(this, StringLookup.GetString(-766009648) + (firstError?.GetName() ?? StringLookup.GetString(-766009605)) + StringLookup.GetString(-766009713), StringLookup.GetString(-766009692), MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
            else
            {
                // On success the image is stored, the status shows its byte length, and the
                // compiled delegate receives those same bytes.
                SetCompiledBytes(result.GetImage());
                sourceText = editor.Text;
                isModified = false;
                SetTemporaryStatus(string.Format(StringLookup.GetString(-766009528), GetCompiledBytes().Length), Color.FromArgb(80, 200, 80));
                compiledHandler?.Invoke(this, GetCompiledBytes());
            }
        }
        finally
        {
            // The finally block re-enables both buttons even when RunAnalysis or a handler throws.
            compileButton.Enabled = true;
            saveButton.Enabled = true;
        }
    }

    /// <summary>
    /// Moves the caret to the start of the error line, but only when the error has a positive line
    /// number that still exists in the text.
    /// </summary>
    private void OnErrorPanelClick(object sender, EventArgs e)
    {
        if (firstError == null || firstError.GetNumber() <= 0)
        {
            return;
        }
        int lineIndex = firstError.GetNumber() - 1;
        if (lineIndex >= 0)
        {
            if (lineIndex < editor.Lines.Count)
            {
                editor.GotoPosition(editor.Lines[lineIndex].Position);
                editor.Focus();
            }
        }
    }

    /// <summary>
    /// Ctrl+S saves, Ctrl+Space opens completion by passing a null character, Ctrl+Shift+D compiles
    /// and F1 raises help. Returning true keeps the editor from also handling these keys; all other
    /// keys go to the base class.
    /// </summary>
    protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
    {
        switch (keyData)
        {
            case Keys.Control | Keys.S:
                Save();
                return true;
            case Keys.Control | Keys.Space:
                completionProvider.OnCharTyped('\0');
                return true;
            case Keys.Control | Keys.D | Keys.Shift:
                OnCompileClick(this, EventArgs.Empty);
                return true;
            case Keys.F1:
                OnHelpClick(this, EventArgs.Empty);
                return true;
        }
        return base.ProcessCmdKey(ref msg, keyData);
    }

    /// <summary>
    /// With unsaved edits, Yes saves and closes, No closes without saving, and Cancel returns early
    /// before any cleanup, so the form stays fully usable.
    /// </summary>
    protected override void OnFormClosing(FormClosingEventArgs e)
    {
        if (isModified)
        {
            var answer = MessageBoxHelper.ShowMessage(this, StringLookup.GetString(-766090912), StringLookup.GetString(-766090987), MessageBoxButtons.YesNoCancel, MessageBoxIcon.Exclamation);
            switch (answer)
            {
                case DialogResult.Cancel:
                    e.Cancel = true;
                    return;
                case DialogResult.Yes:
                    Save();
                    break;
            }
        }
        if (errors != null)
        {
            errors.ListModified -= OnErrorsChanged;
        }
        statusTimer?.Stop();
        statusTimer?.Dispose();
        lintRunner?.Dispose();
        base.OnFormClosing(e);
    }

    /// <summary>
    /// Shows a status that stays; stopping the timer prevents a pending tick from overwriting it.
    /// </summary>
    private void SetStatus(string text, Color color)
    {
        statusTimer.Stop();
        statusLabel.Text = text;
        statusLabel.ForeColor = color;
    }

    /// <summary>
    /// Shows a status that lasts about one second before OnStatusTimerTick restores the caret
    /// position.
    /// </summary>
    private void SetTemporaryStatus(string text, Color color)
    {
        statusLabel.Text = text;
        statusLabel.ForeColor = color;
        statusTimer.Stop();
        statusTimer.Start();
    }

    private string GetDefaultSource()
    {
        return StringLookup.GetString(-766090949);
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            components?.Dispose();
            lintRunner?.Dispose();
            toolTip?.Dispose();
        }
        base.Dispose(disposing);
    }

    private void InitializeComponent()
    {

        components = new System.ComponentModel.Container();
        this.SuspendLayout();
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.ResumeLayout(false);
    }
    /// <summary>
    /// Called by the lint runner before each run, possibly off the UI thread; ShowAnalyzingStatus
    /// sets the same status on the marshalled path.
    /// </summary>
    private void OnBeforeAnalysis()
    {
        if (InvokeRequired)
        {
            BeginInvoke(new Action(ShowAnalyzingStatus));
            return;
        }
        SetStatus(StringLookup.GetString(-766090801), EditorTheme2.SecondaryText);
    }
    private void ShowAnalyzingStatus()
    {
        SetStatus(StringLookup.GetString(-766090801), EditorTheme2.SecondaryText);
    }
    /// <summary>
    /// Stops itself so ResetDocumentState runs once per burst of edits.
    /// </summary>
    private void OnDocumentTimerTick(object sender, EventArgs e)
    {
        documentTimer.Stop();
        completionProvider.ResetDocumentState();
    }

    /// <summary>
    /// UI-thread target that RefreshMessageLog queues with BeginInvoke.
    /// </summary>
    private void SyncMessageLog()
    {
        messageLog.SyncFromSource();
    }
}
