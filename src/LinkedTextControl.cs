/// <summary>
/// Shows read-only rich text in which parts of the markup become clickable, underlined ranges, and
/// also defines an owner-drawn drop-down bound to an integer setting and a small immutable option
/// record. RenderMarkup turns the markup into display text, colours each link it can locate, and
/// records that link's character range with an action that raises LinkClicked; the mouse handlers
/// map the pointer to a character index and run the matching range's action. SettingComboBox keeps
/// its selection and the bound setting's integer value in step in both directions. It redirects
/// disabled choices, and it falls back to a pending or current value when the setting holds one the
/// list lacks. OptionEntry only stores three values.
/// </summary>
public sealed class LinkedTextControl : System.Windows.Forms.UserControl
{
    private System.Windows.Forms.RichTextBox richTextBox;
    private System.ComponentModel.IContainer components;
    /// <summary>
    /// Backing delegate for LinkClicked. MatchInfo and SelectionContext read it directly when a
    /// range is clicked, so they always see the current subscribers.
    /// </summary>
    private System.EventHandler<LinkedTextControl.TextLinkEventArgs> linkClickedHandler;
    /// <summary>
    /// Ranges found in the markup. They are cleared and rebuilt on every render and are searched
    /// before userHighlights, so a link wins where the two overlap.
    /// </summary>
    private readonly System.Collections.Generic.List<LinkedTextControl.HighlightRange> linkRanges = new System.Collections.Generic.List<LinkedTextControl.HighlightRange>();
    /// <summary>
    /// Ranges added by SetContent or by the space-key dialog. Rendering does not rebuild them; it
    /// only repaints them at their stored offsets into the rendered text.
    /// </summary>
    protected readonly System.Collections.Generic.List<LinkedTextControl.HighlightRange> userHighlights = new System.Collections.Generic.List<LinkedTextControl.HighlightRange>();
    private string markup = string.Empty;
    private System.Drawing.Color linkColor = System.Drawing.Color.RoyalBlue;
    [System.ComponentModel.Category("Action")]
    public event System.EventHandler<LinkedTextControl.TextLinkEventArgs> LinkClicked
    {
        // Lock-free subscribe: it combines against the value it read and retries when another
        // thread changed the field in between, so no concurrent subscription is lost.
        add
        {
            System.EventHandler<LinkedTextControl.TextLinkEventArgs> current = this.linkClickedHandler;
            System.EventHandler<LinkedTextControl.TextLinkEventArgs> expected;
            do
            {
                expected = current;
                System.EventHandler<LinkedTextControl.TextLinkEventArgs> combined = (System.EventHandler<LinkedTextControl.TextLinkEventArgs>)System.Delegate.Combine(expected, value);
                current = System.Threading.Interlocked.CompareExchange(ref this.linkClickedHandler, combined, expected);
            }
            while ((object)current != expected);
        }
        // Same retry loop for removal; removing a handler that was never added leaves the delegate
        // as it was.
        remove
        {
            System.EventHandler<LinkedTextControl.TextLinkEventArgs> current = this.linkClickedHandler;
            System.EventHandler<LinkedTextControl.TextLinkEventArgs> expected;
            do
            {
                expected = current;
                System.EventHandler<LinkedTextControl.TextLinkEventArgs> remaining = (System.EventHandler<LinkedTextControl.TextLinkEventArgs>)System.Delegate.Remove(expected, value);
                current = System.Threading.Interlocked.CompareExchange(ref this.linkClickedHandler, remaining, expected);
            }
            while ((object)current != expected);
        }
    }
    [System.ComponentModel.Browsable(false)]
    [System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
    public string Markup
    {
        get
        {
            return this.markup;
        }
        // Null is stored as an empty string, so the markup is never null. Each assignment
        // re-renders at once.
        private set
        {
            this.markup = ((value != null) ? value : string.Empty);
            this.RenderMarkup();
        }
    }
    [System.ComponentModel.Category("Appearance")]
    public System.Drawing.Color LinkColor
    {
        get
        {
            return this.linkColor;
        }
        // The new colour applies to both link ranges and user highlights because the whole text is
        // re-rendered.
        set
        {
            this.linkColor = value;
            this.RenderMarkup();
        }
    }
    public LinkedTextControl()
    {
        this.InitializeComponent();
    }
    /// <summary>
    /// The text box is created here rather than in the constructor, so RenderMarkup returns early
    /// until this runs. The render at the end then shows any markup assigned earlier.
    /// </summary>
    protected override void OnCreateControl()
    {
        this.richTextBox = new System.Windows.Forms.RichTextBox
        {
            Dock = System.Windows.Forms.DockStyle.Fill, 
            ReadOnly = true, 
            BorderStyle = System.Windows.Forms.BorderStyle.None, 
            DetectUrls = false, 
            TabStop = false, 
            ScrollBars = System.Windows.Forms.RichTextBoxScrollBars.Vertical, 
            Multiline = true, 
            WordWrap = true, 
            ShowSelectionMargin = false, 
            HideSelection = true
        };
        // Hands focus straight to the parent so the text box does not keep it. Together with the
        // Selectable and TabStop settings below, this keeps the control out of keyboard focus.
        this.richTextBox.GotFocus += delegate(object sender, System.EventArgs e)
        {
            var parent = this.Parent;
            if (parent != null)
            {
                parent.Select();
            }
        };
        this.SetStyle(System.Windows.Forms.ControlStyles.Selectable, false);
        this.TabStop = false;
        this.richTextBox.MouseMove += new System.Windows.Forms.MouseEventHandler(this.OnTextMouseMove);
        this.richTextBox.MouseDown += new System.Windows.Forms.MouseEventHandler(this.OnTextMouseDown);
        this.richTextBox.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(this.OnTextPreviewKeyDown);
        this.Controls.Add(this.richTextBox);
        this.BackColorChanged += new System.EventHandler(this.OnBackColorChangedHandler);
        this.FontChanged += new System.EventHandler(this.OnFontChangedHandler);
        // Only re-renders; the control's ForeColor is not copied to the text box, which stays
        // white as set below.
        this.ForeColorChanged += delegate(object sender, System.EventArgs e)
        {
            this.RenderMarkup();
        };
        this.richTextBox.ForeColor = System.Drawing.Color.White;
        this.richTextBox.BackColor = this.BackColor;
        this.richTextBox.Font = this.Font;
        // Every resize rebuilds the text, the link ranges and all formatting.
        this.Resize += new System.EventHandler(this.OnResizeHandler);
        this.RenderMarkup();
        base.OnCreateControl();
    }
    /// <summary>
    /// The highlights are replaced before Markup is assigned because that assignment triggers the
    /// render that paints them. A null or empty list clears all user highlights.
    /// </summary>
    protected void SetContent(string text, System.Collections.Generic.List<LinkedTextControl.HighlightRange> highlights)
    {
        this.userHighlights.Clear();
        if (highlights != null && highlights.Count > 0)
        {
            this.userHighlights.AddRange(highlights);
        }
        this.Markup = text;
    }
    /// <summary>
    /// Ranges are half-open: start 4 with length 3 covers indices 4, 5 and 6, and index 7 falls
    /// outside. Link ranges are searched first, then user highlights; null means the index is in
    /// neither.
    /// </summary>
    private LinkedTextControl.HighlightRange FindRangeAt(int index)
    {
        LinkedTextControl.HighlightRange result = null;
        foreach (LinkedTextControl.HighlightRange range in this.linkRanges)
        {
            result = range;
            if (index < result.StartIndex())
            {
                continue;
            }
            if (index < result.StartIndex() + result.Length())
            {
                return range;
            }
        }
        foreach (LinkedTextControl.HighlightRange range2 in this.userHighlights)
        {
            if (index >= range2.StartIndex() && index < range2.StartIndex() + range2.Length())
            {
                return range2;
            }
        }
        return null;
    }
    private void RenderMarkup()
    {
        // Rendering before the control is created is a no-op; the markup is kept and rendered
        // once the control is created.
        if (this.richTextBox == null)
        {
            return;
        }
        this.linkRanges.Clear();
        // HTML-decodes the markup, applies the fixed string replacements, turns every carriage
        // return into a newline, runs four regex replacements and trims. The displayed text
        // therefore differs from the raw markup, so link positions are later searched in this
        // result and are not taken from markup offsets.
        string text = System.Text.RegularExpressions.Regex.Replace(System.Text.RegularExpressions.Regex.Replace(System.Text.RegularExpressions.Regex.Replace(System.Text.RegularExpressions.Regex.Replace(System.Net.WebUtility.HtmlDecode(this.markup ?? string.Empty).Replace(StringLookup.GetString(-766035397), StringLookup.GetString(-766035404)).Replace('\r', '\n').Replace(StringLookup.GetString(-765989092), StringLookup.GetString(-765989078)).Replace(StringLookup.GetString(-765989085), StringLookup.GetString(-765989078)), StringLookup.GetString(-765989072), StringLookup.GetString(-765988909), System.Text.RegularExpressions.RegexOptions.IgnoreCase | System.Text.RegularExpressions.RegexOptions.Singleline), StringLookup.GetString(-765988894), StringLookup.GetString(-766035404), System.Text.RegularExpressions.RegexOptions.IgnoreCase), StringLookup.GetString(-765988878), string.Empty, System.Text.RegularExpressions.RegexOptions.IgnoreCase), StringLookup.GetString(-765989570), string.Empty, System.Text.RegularExpressions.RegexOptions.IgnoreCase).Trim();
        this.richTextBox.SuspendLayout();
        try
        {
            // Clearing first drops the colours and fonts of the previous render before the new
            // text goes in.
            this.richTextBox.Clear();
            this.richTextBox.Text = text;
            // Links are matched in the raw markup, not in the display text, and their parts are
            // read from named groups.
            System.Text.RegularExpressions.MatchCollection matchCollection = System.Text.RegularExpressions.Regex.Matches(this.markup ?? string.Empty, StringLookup.GetString(-765988991), System.Text.RegularExpressions.RegexOptions.IgnoreCase | System.Text.RegularExpressions.RegexOptions.Singleline);
            int start = 0;
            foreach (System.Text.RegularExpressions.Match match in matchCollection)
            {
                LinkedTextControl.MatchInfo info = new LinkedTextControl.MatchInfo();
                info.owner = this;
                info.linkText = System.Net.WebUtility.HtmlDecode(match.Groups[StringLookup.GetString(-765989759)].Value);
                // The visible part is stripped with the same pattern as the last pass above and
                // then decoded, so it can be compared with the rendered text.
                info.matchText = System.Net.WebUtility.HtmlDecode(System.Text.RegularExpressions.Regex.Replace(match.Groups[StringLookup.GetString(-765989732)].Value, StringLookup.GetString(-765989570), string.Empty, System.Text.RegularExpressions.RegexOptions.IgnoreCase));
                // A link with no visible text gets no range.
                if (string.IsNullOrEmpty(info.matchText))
                {
                    continue;
                }
                // Searching from the end of the previous link pairs repeated texts with successive
                // occurrences. For "see A and A" with two links "A", the first is found at 4,
                // start becomes 5, and the second is found at 10.
                int num = this.richTextBox.Text.IndexOf(info.matchText, start, System.StringComparison.Ordinal);
                if (num < 0)
                {
                    // A link not found after the previous one falls back to its first occurrence,
                    // and start can then move backwards.
                    num = this.richTextBox.Text.IndexOf(info.matchText, System.StringComparison.Ordinal);
                    if (num < 0)
                    {
                        // A link whose visible text is not in the rendered text is dropped without
                        // a range.
                        continue;
                    }
                }
                this.richTextBox.Select(num, info.matchText.Length);
                this.richTextBox.SelectionColor = this.LinkColor;
                this.richTextBox.SelectionFont = new System.Drawing.Font(this.Font, System.Drawing.FontStyle.Underline);
                // The action is bound to this link's MatchInfo, so a click reports this link's
                // decoded target and visible text.
                this.linkRanges.Add(new LinkedTextControl.HighlightRange(num, info.matchText.Length, new System.Action(info.RaiseClicked)));
                start = num + info.matchText.Length;
            }
            // User highlights get the same colour and underline as links. Their stored offsets are
            // applied to the newly rendered text unchanged.
            foreach (LinkedTextControl.HighlightRange range in this.userHighlights)
            {
                this.richTextBox.Select(range.StartIndex(), range.Length());
                this.richTextBox.SelectionColor = this.LinkColor;
                this.richTextBox.SelectionFont = new System.Drawing.Font(this.Font, System.Drawing.FontStyle.Underline);
            }
        }
        finally
        {
            this.richTextBox.ResumeLayout();
        }
    }
    /// <summary>
    /// Disposes the designer container only when disposing is true, then defers to the base class.
    /// </summary>
    protected override void Dispose(bool e)
    {
        if (e && this.components != null)
        {
            this.components.Dispose();
        }
        base.Dispose(e);
    }
    private void InitializeComponent()
    {
        this.components = new System.ComponentModel.Container();
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
    }
    private void OnTextMouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
    {
        // Maps the pointer to the nearest character index and shows the hand cursor over any link
        // or user highlight.
        int charIndexFromPosition = this.richTextBox.GetCharIndexFromPosition(e.Location);
        this.richTextBox.Cursor = ((this.FindRangeAt(charIndexFromPosition) == null) ? System.Windows.Forms.Cursors.Default : System.Windows.Forms.Cursors.Hand);
    }
    private void OnTextMouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
    {
        LinkedTextControl.HighlightRange range = this.FindRangeAt(this.richTextBox.GetCharIndexFromPosition(e.Location));
        if (range != null)
        {
            range.Activate();
        }
        // Collapses any selection after every mouse press, whether or not a range was hit.
        this.richTextBox.SelectionLength = 0;
    }
    /// <summary>
    /// Only the space key does anything, and only while text is selected.
    /// </summary>
    private void OnTextPreviewKeyDown(object sender, System.Windows.Forms.PreviewKeyDownEventArgs e)
    {
        LinkedTextControl.SelectionContext context = new LinkedTextControl.SelectionContext();
        context.Owner = this;
        if (string.IsNullOrEmpty(this.richTextBox.SelectedText))
        {
            return;
        }
        if (e.KeyCode == System.Windows.Forms.Keys.Space)
        {
            // The dialog is modal and is stored in the context, so later clicks on the new range
            // can read its text.
            context.Dialog = new TextInputDialog();
            if (context.Dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                // The range takes the selection position at the time the dialog closes; the event
                // later reports the text selected at that time.
                context.Label = this.richTextBox.SelectedText;
                this.userHighlights.Add(new LinkedTextControl.HighlightRange(this.richTextBox.SelectionStart, this.richTextBox.SelectionLength, new System.Action(context.RaiseLinkClicked)));
                this.RenderMarkup();
            }
        }
    }
    private void OnBackColorChangedHandler(object sender, System.EventArgs e)
    {
        this.richTextBox.BackColor = this.BackColor;
    }
    private void OnFontChangedHandler(object sender, System.EventArgs e)
    {
        this.richTextBox.Font = this.Font;
    }
    private void OnResizeHandler(object sender, System.EventArgs e)
    {
        this.RenderMarkup();
    }
    /// <summary>
    /// State captured for one user-created highlight. The dialog is queried each time the range is
    /// clicked, not when the range is created.
    /// </summary>
    private sealed class SelectionContext
    {
        public TextInputDialog Dialog;
        public LinkedTextControl Owner;
        public string Label;
        internal void RaiseLinkClicked()
        {
            System.EventHandler<LinkedTextControl.TextLinkEventArgs> eventHandler = this.Owner.linkClickedHandler;
            if (eventHandler != null)
            {
                // Target comes from the dialog text, and Label is the text that was selected when
                // the dialog closed.
                eventHandler(this.Owner, new LinkedTextControl.TextLinkEventArgs(this.Dialog.GetText(), this.Label));
            }
        }
    }
    /// <summary>
    /// Target and Label are read through methods, not properties, and cannot be changed after
    /// construction.
    /// </summary>
    public sealed class TextLinkEventArgs : System.EventArgs
    {
        private string target;
        private string label;
        public TextLinkEventArgs(string target, string label)
        {
            this.SetTarget(target);
            this.SetLabel(label);
        }
        public string Target()
        {
            return this.target;
        }
        private void SetTarget(string value)
        {
            this.target = value;
        }
        public string Label()
        {
            return this.label;
        }
        private void SetLabel(string value)
        {
            this.label = value;
        }
    }
    /// <summary>
    /// Start and length are character offsets into the rendered text. A null action makes Activate
    /// do nothing.
    /// </summary>
    protected sealed class HighlightRange
    {
        private int startIndex;
        private int length;
        private readonly System.Action action;
        public HighlightRange(int startIndex, int length, System.Action action)
        {
            this.SetStartIndex(startIndex);
            this.SetLength(length);
            this.action = action;
        }
        public int StartIndex()
        {
            return this.startIndex;
        }
        private void SetStartIndex(int value)
        {
            this.startIndex = value;
        }
        public int Length()
        {
            return this.length;
        }
        private void SetLength(int value)
        {
            this.length = value;
        }
        public void Activate()
        {
            if (this.action != null)
            {
                this.action();
            }
        }
    }
    /// <summary>
    /// Created once per located link. Through owner it reaches the handler at click time, so
    /// handlers subscribed after rendering are still called.
    /// </summary>
    private sealed class MatchInfo
    {
        public string linkText;
        public string matchText;
        public LinkedTextControl owner;
        internal void RaiseClicked()
        {
            // The delegate is read once, so an unsubscribe between the null check and the call
            // cannot leave a null to invoke.
            System.EventHandler<LinkedTextControl.TextLinkEventArgs> eventHandler = this.owner.linkClickedHandler;
            if (eventHandler != null)
            {
                eventHandler(this.owner, new LinkedTextControl.TextLinkEventArgs(this.linkText, this.matchText));
            }
        }
    }
}
/// <summary>
/// A drop-down list of DropdownItem entries, each keyed by an integer value, whose selection is
/// mirrored into the setting passed to BindSetting. Disabled values stay listed but are painted red
/// and redirected when the user commits them.
/// </summary>
public sealed class SettingComboBox : System.Windows.Forms.ComboBox
{
    public CaltaVex.SettingGUIOneLineControl SettingControl;
    private FenleLin.ECUCom.ECUSetting setting;
    private System.EventHandler selectionChangedHandler;
    /// <summary>
    /// Values that are always drawn as disabled; committing one is redirected to the setting's
    /// ForceDisableValue.
    /// </summary>
    public System.Collections.Generic.List<int> disabledValues = new System.Collections.Generic.List<int>();
    /// <summary>
    /// -1 means no pending value. SyncSettingValue and GetItemText use a pending value in place of
    /// the current selection when the setting's value is not in the list.
    /// </summary>
    private int pendingValue = -1;
    /// <summary>
    /// Minimum firmware version for each item value. An item is disabled when its requirement is
    /// greater than the firmware version without build number.
    /// </summary>
    public System.Collections.Generic.Dictionary<int, System.Version> versionRequirements = new System.Collections.Generic.Dictionary<int, System.Version>();
    public SettingComboBox()
    {
        this.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
        this.AutoCompleteSource = System.Windows.Forms.AutoCompleteSource.ListItems;
        // Owner drawing is what lets OnDrawItem colour disabled items.
        this.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
        this.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.OnDrawItem);
        this.MouseWheel += new System.Windows.Forms.MouseEventHandler(this.OnMouseWheelHandler);
    }
    public FenleLin.ECUCom.ECUSetting GetSetting()
    {
        return this.setting;
    }
    /// <summary>
    /// Marks the setting as used. If its value is not in the list, the current selection, or 0 when
    /// none, is written back to the setting. It then subscribes so later loads resync through
    /// SyncSettingValue.
    /// </summary>
    public void BindSetting(FenleLin.ECUCom.ECUSetting e)
    {
        this.setting = e;
        e.SettingUsed = true;
        if (!this.SelectValue(this.setting.ValueIntNoScaleNativeUnit))
        {
            this.setting.ValueIntNoScaleNativeUnit = this.GetSelectedValue();
        }
        this.setting.SettingLoaded += new System.EventHandler(this.OnSettingLoaded);
    }
    public int GetPendingValue()
    {
        return this.pendingValue;
    }
    public void SetPendingValue(int value)
    {
        this.pendingValue = value;
    }
    /// <summary>
    /// Same lock-free retry loop as an event add; these handlers run after each user commit.
    /// </summary>
    public void AddChangeHandler(System.EventHandler handler)
    {
        System.EventHandler current = this.selectionChangedHandler;
        System.EventHandler expected;
        do
        {
            expected = current;
            System.EventHandler updated = (System.EventHandler)System.Delegate.Combine(expected, handler);
            current = System.Threading.Interlocked.CompareExchange<System.EventHandler>(ref this.selectionChangedHandler, updated, expected);
        }
        while ((object)current != expected);
    }
    public void RemoveChangeHandler(System.EventHandler handler)
    {
        System.EventHandler current = this.selectionChangedHandler;
        System.EventHandler expected;
        do
        {
            expected = current;
            System.EventHandler updated = (System.EventHandler)System.Delegate.Remove(expected, handler);
            current = System.Threading.Interlocked.CompareExchange<System.EventHandler>(ref this.selectionChangedHandler, updated, expected);
        }
        while ((object)current != expected);
    }
    private void OnMouseWheelHandler(object sender, System.Windows.Forms.MouseEventArgs e)
    {
        ((System.Windows.Forms.HandledMouseEventArgs)e).Handled = true;
    }
    protected void OnDrawItem(object sender, System.Windows.Forms.DrawItemEventArgs e)
    {
        System.Windows.Forms.ComboBox comboBox = (System.Windows.Forms.ComboBox)sender;
        // Index -1 is drawn for an empty list area; nothing is painted for it.
        if (e.Index >= 0)
        {
            e.DrawBackground();
            System.Drawing.Brush brush = ((e.State & System.Windows.Forms.DrawItemState.Selected) > System.Windows.Forms.DrawItemState.None) ? System.Drawing.SystemBrushes.HighlightText : System.Drawing.SystemBrushes.ControlText;
            // A disabled item gets white text on red, or on orange-red while highlighted.
            if (this.IsItemDisabled(e.Index))
            {
                brush = System.Drawing.Brushes.White;
                System.Drawing.Brush brush2 = ((e.State & System.Windows.Forms.DrawItemState.Selected) > System.Windows.Forms.DrawItemState.None) ? System.Drawing.Brushes.OrangeRed : System.Drawing.Brushes.Red;
                e.Graphics.FillRectangle(brush2, e.Bounds);
            }
            e.Graphics.DrawString(comboBox.Items[e.Index].ToString(), comboBox.Font, brush, e.Bounds);
            if (this.IsItemDisabled(e.Index))
            {
                // The icon is placed 16 pixels left of the item's right edge and one pixel above
                // its top.
                e.Graphics.DrawImage(ImageResources.GetBitmap50(), e.Bounds.Right - 16, e.Bounds.Top - 1);
            }
            e.DrawFocusRectangle();
        }
    }
    /// <summary>
    /// Disabled when the value is listed in disabledValues, or when ForceDisableFeature is set and
    /// the value is not ForceDisableValue, or when its version requirement exceeds the firmware.
    /// For example, a requirement of 2.1 against firmware 2.0 disables the item.
    /// </summary>
    private bool IsItemDisabled(int e)
    {
        DropdownItem item = this.Items[e] as DropdownItem;
        if (this.disabledValues.Contains(item.GetValue()))
        {
            return true;
        }
        if (item.GetValue() != this.GetSetting().ForceDisableValue && this.GetSetting().ForceDisableFeature)
        {
            return true;
        }
        System.Version version;
        return this.versionRequirements.TryGetValue(item.GetValue(), out version) && version > this.GetSetting().ParentSettingsHandler.ecuVersion.fwVersionNoBuild;
    }
    private void OnSettingLoaded(object sender, System.EventArgs e)
    {
        this.SyncSettingValue();
    }
    /// <summary>
    /// For example, if the setting holds 7 and the items are 0, 1 and 2, the setting takes the
    /// pending value (also selecting it) or, when pending is -1, the current selection. A status
    /// message then names the old value 7 and the setting.
    /// </summary>
    public void SyncSettingValue()
    {
        if (!this.SelectValue(this.setting.ValueIntNoScaleNativeUnit))
        {
            int valueIntNoScaleNativeUnit = this.setting.ValueIntNoScaleNativeUnit;
            if (this.GetPendingValue() == -1)
            {
                this.setting.ValueIntNoScaleNativeUnit = this.GetSelectedValue();
            }
            else
            {
                this.setting.ValueIntNoScaleNativeUnit = this.GetPendingValue();
                this.SelectValue(this.GetPendingValue());
            }
            main.Main.UpdateConnectionStatusMessage.ShowStatusMessage(string.Concat(new string[]
            {
                StringLookup.GetString(-766053609),
                valueIntNoScaleNativeUnit.ToString(),
                StringLookup.GetString(-766053572),
                this.setting.Name,
                StringLookup.GetString(-766053435)
            }));
        }
    }
    /// <summary>
    /// Runs only for user commits. The forced-off rule is checked before the disabled list, then
    /// the resulting selection is written to the setting and the change handlers are called with a
    /// null sender.
    /// </summary>
    protected override void OnSelectionChangeCommitted(System.EventArgs e)
    {
        base.OnSelectionChangeCommitted(e);
        if (this.GetSelectedValue() != this.GetSetting().ForceDisableValue && this.GetSetting().ForceDisableFeature)
        {
            // If ForceDisableValue is not in the list, SelectValue fails and the committed choice
            // stays selected.
            this.SelectValue(this.GetSetting().ForceDisableValue);
        }
        if (this.disabledValues.Contains(this.GetSelectedValue()))
        {
            this.SelectValue(this.GetSetting().ForceDisableValue);
        }
        this.ApplyCurrentValue();
        if (this.selectionChangedHandler != null)
        {
            this.selectionChangedHandler(null, System.EventArgs.Empty);
        }
    }
    public void ApplyCurrentValue()
    {
        this.GetSetting().ValueIntNoScaleNativeUnit = this.GetSelectedValue();
    }
    protected override void OnCreateControl()
    {
        base.OnCreateControl();
        // Re-applies the list-only style once the control exists, so the field cannot become
        // editable.
        this.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
    }
    /// <summary>
    /// Returns false and leaves the selection unchanged when no item has the value. A value equal
    /// to the current selection returns true without searching.
    /// </summary>
    public bool SelectValue(int e)
    {
        if (e == this.GetSelectedValue())
        {
            return true;
        }
        foreach (DropdownItem item in this.Items)
        {
            if (item.GetValue() != e)
            {
                continue;
            }
            System.Object selected = item;
            this.SelectedItem = selected;
            return true;
        }
        return false;
    }
    /// <summary>
    /// A value missing from the list is replaced by the pending value, or by the current selection
    /// when pending is -1. For example, asking for 9 with pending 2 returns item 2's text.
    /// </summary>
    public string GetItemText(int setVal)
    {
        if (!this.ContainsValue(setVal))
        {
            if (this.GetPendingValue() == -1)
            {
                setVal = this.GetSelectedValue();
            }
            else
            {
                setVal = this.GetPendingValue();
            }
        }
        foreach (DropdownItem item in this.Items)
        {
            if (item.GetValue() == setVal)
            {
                return item.GetText();
            }
        }
        // Fallback text for when no item matches, even after substitution.
        return StringLookup.GetString(-765988582);
    }
    public int GetSelectedValue()
    {
        // Every item must be a DropdownItem; no selection reads as 0.
        DropdownItem item = (DropdownItem)this.SelectedItem;
        if (item == null)
        {
            return 0;
        }
        return item.GetValue();
    }
    public bool ContainsValue(int e)
    {
        foreach (System.Object obj in this.Items)
        {
            if (((DropdownItem)obj).GetValue() == e)
            {
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// A value already in the list is ignored, keeping values unique. The first item added becomes
    /// selected; setting SelectedIndex in code does not raise SelectionChangeCommitted, so the
    /// setting is not written here.
    /// </summary>
    public void AddItem(string e, int p)
    {
        if (this.ContainsValue(p))
        {
            return;
        }
        DropdownItem value = new DropdownItem(e, p, null);
        this.Items.Add(value);
        if (this.Items.Count == 1)
        {
            this.SelectedIndex = 0;
        }
    }
    /// <summary>
    /// Renames the first item with the given value; non-DropdownItem entries are skipped.
    /// </summary>
    public void SetItemText(string name, int valFromECU)
    {
        foreach (System.Object obj in this.Items)
        {
            DropdownItem item = obj as DropdownItem;
            if (item != null)
            {
                if (item.GetValue() != valFromECU)
                {
                    continue;
                }
                item.SetText(name);
                break;
            }
        }
    }
    /// <summary>
    /// The requirement is recorded even when the value was already present, replacing any earlier
    /// one.
    /// </summary>
    public void AddItem(string e, int p, System.Version v)
    {
        this.AddItem(e, p);
        this.versionRequirements[p] = v;
    }
    /// <summary>
    /// Stops at the first match; since AddItem keeps values unique, at most one item has the value.
    /// </summary>
    public void RemoveItem(int removeValFromECU)
    {
        for (int i = 0; i < this.Items.Count; i++)
        {
            if ((this.Items[i] as DropdownItem).GetValue() == removeValFromECU)
            {
                this.Items.RemoveAt(i);
                return;
            }
        }
    }
    protected override void OnKeyPress(System.Windows.Forms.KeyPressEventArgs e)
    {
        // While the list is closed, typed characters are swallowed so they cannot change the
        // selection; when it is open they pass on.
        if (!this.DroppedDown)
        {
            e.Handled = true;
        }
        base.OnKeyPress(e);
    }
}
/// <summary>
/// Immutable record of an enabled flag, a description and a kind that defaults to
/// default(ParameterKind).
/// </summary>
public sealed class OptionEntry
{
    private readonly bool enabled;
    private readonly string description;
    private readonly ParameterKind kind;
    public OptionEntry(bool enabled, string description, ParameterKind kind = default(ParameterKind))
    {
        this.enabled = enabled;
        this.description = description;
        this.kind = kind;
    }
    public bool IsEnabled()
    {
        return this.enabled;
    }
    public string GetDescription()
    {
        return this.description;
    }
    public ParameterKind GetKind()
    {
        return this.kind;
    }
}
