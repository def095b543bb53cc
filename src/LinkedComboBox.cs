/*
 * Implements a drop-down selector. A header shows the chosen item's text next to an arrow and an
 * optional clear button, and opening it places a panel on the parent form that holds an
 * owner-drawn list plus, for more than 20 items, a search box. Items are kept twice: allItems
 * holds every added DropdownItem, while listBox.Items holds what is currently shown. Search
 * filtering rebuilds the shown list, and RestoreAllItems refills it and reselects by value. After
 * Link, committed selections are written into an ECUSetting's ValueIntNoScaleNativeUnit, and
 * setting events push that value back into the selection. Choices are identified by item value
 * rather than list position, and disabled or firmware-unsupported values are painted red.
 */
namespace FenleLin.ECUGuiCtrl {
public class LinkedComboBox : System.Windows.Forms.UserControl {
    /// <summary>
    /// Raw Windows message ids for WM_SETFOCUS and WM_KILLFOCUS, matched in WndProc to switch the
    /// header's focus colours.
    /// </summary>
    private const int WmSetFocus = 7;
    private const int WmKillFocus = 8;
    /// <summary>
    /// Null until Link. While null, committed values are written nowhere and the red header
    /// colouring for disabled or unsupported choices is skipped.
    /// </summary>
    private FenleLin.ECUCom.ECUSetting setting;
    public CaltaVex.SettingGUIOneLineControl guiItem;
    /// <summary>
    /// Message filter that exists only while the panel is open, so clicks elsewhere can cancel it.
    /// OpenDropdown creates it; CloseDropdown or disposal removes it and resets the field to null.
    /// </summary>
    private OutsideClickFilter outsideClickFilter;
    public CaltaVex.HelpLabel SettingsHandler;
    public bool IsDarkStyle;
    private int paddingSize;
    private System.Windows.Forms.Panel dropdownPanel;
    private System.Windows.Forms.Label textLabel;
    private System.Windows.Forms.TextBox searchBox;
    private System.Windows.Forms.PictureBox clearButton;
    private System.Windows.Forms.Panel arrowPanel;
    private System.Windows.Forms.PictureBox searchIcon;
    /// <summary>
    /// Backing delegate for SelectedIndexChanged. It is invoked only by OnListClick and OnCommit,
    /// so plain changes to the inner list's selection do not raise it.
    /// </summary>
    private System.EventHandler valueChanged;
    /// <summary>
    /// Off by default. While false, UpdateClearButton hides the button and EnsureWidthFor reserves
    /// no room for it.
    /// </summary>
    private bool clearButtonShown;
    /// <summary>
    /// Full item set in insertion order. listBox.Items may hold only a filtered subset of it while
    /// a search is active.
    /// </summary>
    private System.Collections.Generic.List<DropdownItem> allItems;
    private int savedIndex;
    private FlickerFreeListBox listBox;
    private System.Windows.Forms.Panel listPanel;
    private int listMargin;
    /// <summary>
    /// Recomputed by LayoutDropdown: true only when more than 20 items exist in total.
    /// </summary>
    private bool searchVisible;
    /// <summary>
    /// Nearest ScrollableControl ancestor. The panel is positioned once in form coordinates and
    /// would not follow a scroll, so scrolling or wheeling this ancestor closes an open panel.
    /// </summary>
    private System.Windows.Forms.ScrollableControl scrollParent;
    private bool dropdownOpen;
    /// <summary>
    /// True when the panel was placed above the header. OnSearchTextChanged then moves its top so
    /// the bottom edge stays put as the height changes.
    /// </summary>
    private bool openedUpwards;
    private System.EventHandler selectionCommitted;
    /// <summary>
    /// Largest width any measured text has needed so far. It only grows, and it is used as the
    /// MinimumSize width.
    /// </summary>
    private int requiredWidth;
    private System.ComponentModel.IContainer components;
    /// <summary>
    /// GDI region functions used by UpdateRegion to clip the control to a rounded outline. Each
    /// handle created there is passed to DeleteObject afterwards.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("gdi32.dll", EntryPoint = "CreateRoundRectRgn")]
    private static extern System.IntPtr CreateRoundRectRgn(int left, int top, int right, int bottom, int widthEllipse, int heightEllipse);
    [System.Runtime.InteropServices.DllImport("gdi32.dll", EntryPoint = "DeleteObject")]
    private static extern bool DeleteObject(System.IntPtr handle);
    [System.Runtime.InteropServices.DllImport("gdi32.dll", EntryPoint = "CombineRgn")]
    private static extern int CombineRgn(System.IntPtr destination, System.IntPtr source1, System.IntPtr source2, int mode);
    [System.Runtime.InteropServices.DllImport("gdi32.dll", EntryPoint = "CreateRectRgn")]
    private static extern System.IntPtr CreateRectRgn(int left, int top, int right, int bottom);
    /// <summary>
    /// Header background colour. UpdateFocusColors stores Highlight or Window here, but it reaches
    /// BackColor only when the constructor or ApplyColors copies it.
    /// </summary>
    private System.Drawing.Color backgroundColor = System.Drawing.Color.FromArgb(242, 242, 242);
    private System.Drawing.Color arrowColor = System.Drawing.Color.White;
    private System.Drawing.Color darkForeColor = System.Drawing.Color.White;
    /// <summary>
    /// The constructor overwrites this with 3 through the CornerRadius property. It is in unscaled
    /// units and is scaled inside UpdateRegion.
    /// </summary>
    private int cornerRadius = 5;
    /// <summary>
    /// Item value that stands for no choice. ClearSelection selects it, and while it is selected
    /// UpdateClearButton removes the clear icon.
    /// </summary>
    public int ClearValue = 255;
    /// <summary>
    /// -1 means no fallback: SyncSettingValue and GetDisplayName then fall back to the current
    /// selection's value.
    /// </summary>
    private int defaultValue = -1;
    /// <summary>
    /// Row under the mouse, or -1 when there is none.
    /// </summary>
    private int hoverIndex = -1;
    /// <summary>
    /// Starts at -2 so it equals no possible hoverIndex, including -1, which forces the first
    /// hovered row to be repainted.
    /// </summary>
    private int lastHoverIndex = -2;
    /// <summary>
    /// True while the mouse drives row highlighting. Any key in the list clears it, and the next
    /// real pointer movement sets it again. DrawListItem uses it to choose between hover painting
    /// and keyboard-selection painting.
    /// </summary>
    private bool mouseActive = true;
    private System.Drawing.Point lastMousePosition = System.Drawing.Point.Empty;
    /// <summary>
    /// Lets OpenDropdown ignore an open within 100 ms of a close. This way the click that closed
    /// the panel through the outside-click filter does not reopen it straight away.
    /// </summary>
    private System.DateTime lastCloseTime = System.DateTime.MinValue;
    /// <summary>
    /// Item values shown as disabled. A commit of one of them is replaced by
    /// Setting.ForceDisableValue.
    /// </summary>
    public System.Collections.Generic.List<int> itemsToDisable = new System.Collections.Generic.List<int>();
    /// <summary>
    /// Minimum firmware version per item value. A value whose version is above the linked ECU's
    /// fwVersionNoBuild counts as unsupported.
    /// </summary>
    public System.Collections.Generic.Dictionary<int, System.Version> RequiredVersions = new System.Collections.Generic.Dictionary<int, System.Version>();
    /// <summary>
    /// Value that was selected when ClearItems last ran. AddOption reselects the item with this
    /// value when it is added again, so clearing and refilling the list keeps the choice.
    /// </summary>
    private int pendingSelectValue = -1;
    public LinkedComboBox() {
        InitializeComponent();
        this.SetStyle(System.Windows.Forms.ControlStyles.UserPaint | System.Windows.Forms.ControlStyles.ResizeRedraw | System.Windows.Forms.ControlStyles.AllPaintingInWmPaint | System.Windows.Forms.ControlStyles.OptimizedDoubleBuffer, true);
        // allItems must exist before any AddItem or AddOption call, since both append to it.
        SetAllItems(new System.Collections.Generic.List<DropdownItem>());
        textLabel = new System.Windows.Forms.Label();
        arrowPanel = new System.Windows.Forms.Panel();
        searchIcon = new System.Windows.Forms.PictureBox();
        this.SuspendLayout();
        // IsDarkStyle is a public field that can only be set after the constructor returns, so the
        // light branch applies here. ApplyColors repeats these steps once the handle exists.
        this.ForeColor = IsDarkStyle ? darkForeColor : System.Drawing.SystemColors.WindowText;
        this.Padding = new System.Windows.Forms.Padding(paddingSize);
        this.Font = ThemeApplier.Fonts.SmallFont;
        System.Drawing.Font font = this.Font;
        base.BackColor = backgroundColor;
        arrowColor = IsDarkStyle ? System.Drawing.Color.White : System.Drawing.Color.FromArgb(80, 83, 86);
        arrowPanel.Dock = System.Windows.Forms.DockStyle.Right;
        arrowPanel.BackColor = this.BackColor;
        arrowPanel.Size = new System.Drawing.Size(ScaleManager.ScaleInt(26), ScaleManager.ScaleInt(26));
        arrowPanel.Cursor = System.Windows.Forms.Cursors.Hand;
        arrowPanel.MouseUp += new System.Windows.Forms.MouseEventHandler(OnArrowMouseUp);
        arrowPanel.Paint += new System.Windows.Forms.PaintEventHandler(OnArrowPaint);
        arrowPanel.Dock = System.Windows.Forms.DockStyle.Right;
        clearButton = new System.Windows.Forms.PictureBox();
        clearButton.Image = ImageResources.GetBitmap20();
        clearButton.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
        clearButton.Size = new System.Drawing.Size(ScaleManager.ScaleInt(26), ScaleManager.ScaleInt(26));
        if (IsDarkStyle) {
            clearButton.BackColor = System.Drawing.Color.FromArgb(25, 25, 25);
        } else {
            clearButton.BackColor = System.Drawing.Color.White;
        }
        clearButton.Dock = System.Windows.Forms.DockStyle.Right;
        clearButton.Cursor = System.Windows.Forms.Cursors.Default;
        clearButton.Visible = false;
        clearButton.Click += new System.EventHandler(OnClearButtonClick);
        textLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
        textLabel.ForeColor = this.ForeColor;
        textLabel.Padding = new System.Windows.Forms.Padding(0, 0, 0, 1);
        textLabel.Dock = System.Windows.Forms.DockStyle.Fill;
        textLabel.Font = this.Font;
        textLabel.Click += new System.EventHandler(OnLabelClick);
        this.Controls.Add(textLabel);
        // The add order decides which right-docked control sits at the outer edge. With the dark
        // order the clear button ends up rightmost, which matches the square strip UpdateRegion
        // leaves at the right in dark style. With the light order the arrow panel is rightmost.
        if (IsDarkStyle) {
            this.Controls.Add(arrowPanel);
            this.Controls.Add(clearButton);
        } else {
            this.Controls.Add(clearButton);
            this.Controls.Add(arrowPanel);
        }
        // The header height is fixed at GetHeaderHeight, and the width starts at a scaled 130.
        this.MinimumSize = new System.Drawing.Size(ScaleManager.ScaleInt(130), GetHeaderHeight());
        this.Size = new System.Drawing.Size(ScaleManager.ScaleInt(130), GetHeaderHeight());
        // LayoutDropdown redoes this size and location every time the panel opens or is filtered.
        searchBox = new System.Windows.Forms.TextBox(){Size = new System.Drawing.Size(this.Width - listMargin * 2, ScaleManager.ScaleInt(13)), BorderStyle = System.Windows.Forms.BorderStyle.None, AutoSize = false, BackColor = this.BackColor, TextAlign = System.Windows.Forms.HorizontalAlignment.Left, ForeColor = this.ForeColor, Font = this.Font, Location = new System.Drawing.Point(ScaleManager.ScaleInt(10), ScaleManager.ScaleInt(4))};
        searchBox.TextChanged += new System.EventHandler(OnSearchTextChanged);
        searchBox.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(OnSearchPreviewKeyDown);
        searchIcon.Image = ImageResources.GetBitmap96();
        searchIcon.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
        searchIcon.Size = new System.Drawing.Size(ScaleManager.ScaleInt(16), ScaleManager.ScaleInt(16));
        searchIcon.BackColor = searchBox.BackColor;
        listBox = new FlickerFreeListBox();
        listBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
        listBox.BackColor = this.BackColor;
        listBox.ForeColor = this.ForeColor;
        listBox.Location = new System.Drawing.Point(0, ScaleManager.ScaleInt(21) + listMargin * 2);
        listBox.Font = this.Font;
        // Fixed owner drawing sends all row painting through DrawListItem with one uniform row
        // height.
        listBox.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
        listBox.IntegralHeight = true;
        listBox.Click += new System.EventHandler(OnListClick);
        listBox.SelectedIndexChanged += new System.EventHandler(OnListSelectedIndexChanged);
        listBox.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(OnListPreviewKeyDown);
        listBox.MouseMove += new System.Windows.Forms.MouseEventHandler(OnListMouseMove);
        listBox.MouseLeave += new System.EventHandler(OnListMouseLeave);
        listBox.DrawItem += new System.Windows.Forms.DrawItemEventHandler(DrawListItem);
        // Focus leaving the list cancels the panel: the full list is restored and the selection is
        // resynced from the setting.
        listBox.AddFocusLostHandler(new System.EventHandler(OnListFocusLost));
        listBox.SelectionMode = System.Windows.Forms.SelectionMode.One;
        listBox.ItemHeight = font.Height + ScaleManager.ScaleInt(2);
        // This panel is not a child of the control. OpenDropdown adds it to the parent form so it
        // can extend past the header's bounds, and CloseDropdown removes it again.
        dropdownPanel = new System.Windows.Forms.Panel(){Visible = false, BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle};
        listPanel = new System.Windows.Forms.Panel(){AutoScroll = false, AutoSize = true, BackColor = this.BackColor, Size = new System.Drawing.Size(ScaleManager.ScaleInt(300), ScaleManager.ScaleInt(300))};
        listPanel.Controls.Add(listBox);
        dropdownPanel.Controls.Add(searchBox);
        dropdownPanel.Controls.Add(searchIcon);
        dropdownPanel.Controls.Add(listPanel);
        dropdownPanel.BringToFront();
        // Assigned through the property rather than the field so that UpdateRegion runs.
        CornerRadius = 3;
        this.ParentChanged += new System.EventHandler(OnParentChanged);
        this.Disposed += new System.EventHandler(OnControlDisposed);
        this.ResumeLayout();
    }
    /// <summary>
    /// Three grey shades for the three one-pixel separator lines, darkest first.
    /// </summary>
    private static readonly System.Drawing.Color[] separatorColors = new System.Drawing.Color[]{System.Drawing.Color.FromArgb(181, 181, 181), System.Drawing.Color.FromArgb(195, 195, 195), System.Drawing.Color.FromArgb(211, 211, 211)};
    /// <summary>
    /// Scaled 20-pixel header height. It is also the MinimumSize height, so the control cannot be
    /// made shorter.
    /// </summary>
    private int GetHeaderHeight() {
        return ScaleManager.ScaleInt(20);
    }
    public FenleLin.ECUCom.ECUSetting Setting {
        get { return setting; }
    }
    /// <summary>
    /// A list position rather than an item value, and relative to whatever listBox.Items holds at
    /// the time, which may be a filtered subset.
    /// </summary>
    public int SelectedIndex {
        get { return listBox.SelectedIndex; }
        set { listBox.SelectedIndex = value; }
    }
    /// <summary>
    /// Returns a new list built from the shown items, so later changes to the shown items do not
    /// appear in it.
    /// </summary>
    public System.Collections.Generic.IReadOnlyList<object> Items {
        get { return System.Linq.Enumerable.ToList(System.Linq.Enumerable.Cast<object>(listBox.Items)); }
    }
    /// <summary>
    /// The drop-down list opens at the box's own width, so this is the box's width.
    /// </summary>
    public int DropDownWidth {
        get { return this.Width; }
        set { this.Width = value; }
    }
    private System.Windows.Forms.ListBox.ObjectCollection GetListItems() {
        return listBox.Items;
    }
    /// <summary>
    /// Raised only when a selection is committed by click, Enter, arrow keys on the closed header,
    /// or ClearSelection, not on every change of the inner list.
    /// </summary>
    public event System.EventHandler SelectedIndexChanged {
        add { valueChanged += value; }
        remove { valueChanged -= value; }
    }
    [System.ComponentModel.DefaultValue(20)]
    public int CornerRadius {
        get {
            return cornerRadius;
        }
        // Reapplies the window region immediately.
        set {
            cornerRadius = value;
            UpdateRegion();
        }
    }
    public bool IsClearButtonShown() {
        return clearButtonShown;
    }
    /// <summary>
    /// Only stores the flag. Call UpdateClearButton afterwards for the button to reflect it.
    /// </summary>
    public void SetClearButtonShown(bool shown) {
        clearButtonShown = shown;
    }
    /// <summary>
    /// Colours are reapplied here because IsDarkStyle can only change after the constructor has
    /// styled the child controls.
    /// </summary>
    protected override void OnHandleCreated(System.EventArgs e) {
        ApplyColors();
        base.OnHandleCreated(e);
    }
    private void ApplyColors() {
        this.ForeColor = IsDarkStyle ? darkForeColor : System.Drawing.SystemColors.WindowText;
        this.Padding = new System.Windows.Forms.Padding(paddingSize);
        base.BackColor = backgroundColor;
        arrowColor = IsDarkStyle ? System.Drawing.Color.White : System.Drawing.Color.FromArgb(80, 83, 86);
        arrowPanel.BackColor = this.BackColor;
        if (IsDarkStyle) {
            clearButton.BackColor = System.Drawing.Color.FromArgb(25, 25, 25);
        } else {
            clearButton.BackColor = System.Drawing.Color.White;
        }
        textLabel.ForeColor = this.ForeColor;
        searchBox.ForeColor = this.ForeColor;
        searchBox.BackColor = this.BackColor;
        searchIcon.BackColor = searchBox.BackColor;
        listBox.ForeColor = this.ForeColor;
        listBox.BackColor = this.BackColor;
        listPanel.BackColor = this.BackColor;
    }
    private void OnListFocusLost(object sender, System.EventArgs e) {
        CancelDropdown();
    }
    /// <summary>
    /// Selects the ClearValue item, then runs the click path so the value reaches the setting, both
    /// events fire and the panel closes. If no shown item has ClearValue, the previous selection
    /// stays and is committed again.
    /// </summary>
    public void ClearSelection() {
        SelectByIndex(ClearValue);
        OnListClick(null, System.EventArgs.Empty);
    }
    /// <summary>
    /// Clips the control to a rounded rectangle. The scaled radius is clamped to at least 1 and at
    /// most the smaller side, so a scaled radius of 30 on a 20-pixel-high control becomes 20.
    /// </summary>
    private void UpdateRegion() {
        // Returns until the clear button exists, since the dark branch needs its width.
        if (clearButton == null) {
            return;
        }
        int radius;
        System.IntPtr combined;
        int plainRadius;
        System.IntPtr rounded, square, plainRounded;
        int roundedWidth;
        System.Drawing.Rectangle bounds = this.ClientRectangle;
        if (bounds.Width <= 0 || bounds.Height <= 0) {
            return;
        }
        // Dark style rounds only the part left of the clear button and adds a plain rectangle over
        // the button's strip, so that right end keeps square corners.
        if (IsDarkStyle) {
            radius = ScaleManager.ScaleInt(CornerRadius);
            roundedWidth = bounds.Right - clearButton.Width - bounds.Left;
            radius = System.Math.Max(1, System.Math.Min(radius, System.Math.Min(roundedWidth, bounds.Height)));
            rounded = CreateRoundRectRgn(bounds.Left, bounds.Top, bounds.Right - clearButton.Width, bounds.Bottom, radius, radius);
            square = CreateRectRgn(bounds.Right - clearButton.Width, bounds.Top, bounds.Right, bounds.Bottom);
            combined = CreateRectRgn(0, 0, 0, 0);
            if (rounded != System.IntPtr.Zero) {
                if (square != System.IntPtr.Zero && combined != System.IntPtr.Zero) {
                    // Mode 2 is RGN_OR, so the result is the union of the rounded part and the
                    // square strip.
                    CombineRgn(combined, rounded, square, 2);
                    System.Drawing.Region oldRegion = this.Region;
                    // The previous Region is disposed once the new one is set. DeleteObject below
                    // frees all three GDI handles whether or not the region was applied.
                    this.Region = System.Drawing.Region.FromHrgn(combined);
                    if (oldRegion != null) {
                        oldRegion.Dispose();
                    }
                }
            }
            DeleteObject(rounded);
            DeleteObject(square);
            DeleteObject(combined);
        } else {
            // Light style rounds all four corners and clamps against the full width.
            plainRadius = ScaleManager.ScaleInt(CornerRadius);
            plainRadius = System.Math.Max(1, System.Math.Min(plainRadius, System.Math.Min(bounds.Width, bounds.Height)));
            plainRounded = CreateRoundRectRgn(bounds.Left, bounds.Top, bounds.Right, bounds.Bottom, plainRadius, plainRadius);
            if (plainRounded != System.IntPtr.Zero) {
                System.Drawing.Region oldRegion = this.Region;
                this.Region = System.Drawing.Region.FromHrgn(plainRounded);
                if (oldRegion != null) {
                    oldRegion.Dispose();
                }
            }
            DeleteObject(plainRounded);
        }
        this.Invalidate();
    }
    /// <summary>
    /// The region depends on ClientRectangle, so it is rebuilt on every size change.
    /// </summary>
    protected override void OnSizeChanged(System.EventArgs e) {
        base.OnSizeChanged(e);
        UpdateRegion();
    }
    /// <summary>
    /// Refreshes header colours and text whenever the inner selection changes, including changes
    /// made by SelectByIndex. It neither writes to the setting nor raises events, and a deselection
    /// to -1 leaves the header as it was.
    /// </summary>
    private void OnListSelectedIndexChanged(object sender, System.EventArgs e) {
        if (listBox.SelectedIndex == -1) {
            return;
        }
        // White on red when the selected value is disabled or unsupported, otherwise the standard
        // window colours. The check happens only with a linked setting.
        if (Setting != null && (IsItemDisabled(listBox.SelectedIndex) || IsItemUnsupported(listBox.SelectedIndex))) {
            textLabel.ForeColor = System.Drawing.Color.White;
            textLabel.BackColor = System.Drawing.Color.Red;
        } else {
            textLabel.ForeColor = System.Drawing.SystemColors.WindowText;
            textLabel.BackColor = System.Drawing.SystemColors.Window;
        }
        UpdateTextFromSelection();
    }
    /// <summary>
    /// Requires a selection: with SelectedIndex at -1 the item lookup throws.
    /// </summary>
    public string GetSelectedText() {
        return listBox.Items[listBox.SelectedIndex].ToString();
    }
    private void OnArrowMouseUp(object sender, System.EventArgs e) {
        ToggleDropdown();
    }
    /// <summary>
    /// Also raises this control's own Click, because the label fills most of the header and would
    /// otherwise absorb those clicks.
    /// </summary>
    private void OnLabelClick(object sender, System.EventArgs e) {
        ToggleDropdown();
        this.OnClick(e);
    }
    /// <summary>
    /// Draws a downward chevron centred in the arrow panel: two lines run from the top corners of a
    /// scaled 8x4 box and meet at its bottom centre.
    /// </summary>
    private void OnArrowPaint(object sender, System.Windows.Forms.PaintEventArgs e) {
        System.Drawing.Graphics graphics = e.Graphics;
        graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
        int arrowWidth = ScaleManager.ScaleInt(8);
        int arrowHeight = ScaleManager.ScaleInt(4);
        System.Drawing.Rectangle arrowBounds = new System.Drawing.Rectangle((arrowPanel.Width - arrowWidth) / 2, (arrowPanel.Height - arrowHeight) / 2, arrowWidth, arrowHeight);
        // Skips drawing when the invalidated area misses the chevron's box.
        if (!e.ClipRectangle.IntersectsWith(arrowBounds)) {
            return;
        }
        using (System.Drawing.Drawing2D.GraphicsPath path = new System.Drawing.Drawing2D.GraphicsPath()) {
            using (System.Drawing.Pen pen = new System.Drawing.Pen(arrowColor, 1.2f * ScaleManager.GetScale())) {
                path.AddLine(arrowBounds.X, arrowBounds.Y, arrowBounds.X + arrowWidth / 2, arrowBounds.Bottom);
                path.AddLine(arrowBounds.X + arrowWidth / 2, arrowBounds.Bottom, arrowBounds.Right, arrowBounds.Y);
                graphics.DrawPath(pen, path);
            }
        }
    }
    /// <summary>
    /// Commits the current list selection. It applies the force-disable rules, recolours the
    /// header, writes the value into the setting, raises SelectionChangeCommitted and then
    /// SelectedIndexChanged, and closes the panel. ClearSelection also calls it, with a null
    /// sender.
    /// </summary>
    private void OnListClick(object sender, System.EventArgs e) {
        if (listBox.SelectedIndex < 0) {
            return;
        }
        // With ForceDisableFeature on, any value other than ForceDisableValue is replaced by it.
        // For example, with ForceDisableValue 0 a click on value 3 ends up selecting the value-0
        // item if that item is shown.
        if (Setting != null && GetCurrentlySelectedIndex() != Setting.ForceDisableValue && Setting.ForceDisableFeature) {
            SelectByIndex(Setting.ForceDisableValue);
        }
        // Values in itemsToDisable cannot be committed either; they fall back to ForceDisableValue
        // as well.
        if (Setting != null && itemsToDisable.Contains(GetCurrentlySelectedIndex())) {
            SelectByIndex(Setting.ForceDisableValue);
        }
        if (Setting != null && (IsItemDisabled(listBox.SelectedIndex) || IsItemUnsupported(listBox.SelectedIndex))) {
            textLabel.ForeColor = System.Drawing.Color.White;
            textLabel.BackColor = System.Drawing.Color.Red;
        } else {
            textLabel.ForeColor = System.Drawing.SystemColors.WindowText;
            textLabel.BackColor = System.Drawing.SystemColors.Window;
        }
        textLabel.Text = listBox.Items[listBox.SelectedIndex].ToString();
        // Setting base.Text raises OnTextChanged, which runs SetDisplayText and widens the control
        // if the text needs it.
        base.Text = textLabel.Text;
        PushValueToSetting();
        UpdateClearButton();
        if (selectionCommitted != null) {
            selectionCommitted.Invoke(sender, e);
        }
        if (valueChanged != null) {
            valueChanged.Invoke(sender, e);
        }
        CloseDropdown();
    }
    /// <summary>
    /// Binds the control to a setting and marks the setting used. It selects the item whose value
    /// equals the setting's value; if none matches, it writes the current selection's value back
    /// into the setting (0 when nothing is selected). Items should be added before this call so the
    /// first match can succeed.
    /// </summary>
    public void Link(FenleLin.ECUCom.ECUSetting ecuSetting) {
        setting = ecuSetting;
        ecuSetting.SettingUsed = true;
        if (!SelectByIndex(setting.ValueIntNoScaleNativeUnit)) {
            setting.ValueIntNoScaleNativeUnit = GetCurrentlySelectedIndex();
        }
        // From now on, both SettingLoaded and UpdateComboBox resync the selection from the
        // setting.
        setting.SettingLoaded += new System.EventHandler(OnSettingChanged);
        setting.UpdateComboBox += new System.EventHandler(OnSettingChanged);
        UpdateClearButton();
    }
    /// <summary>
    /// Shows or hides the clear button and adjusts the label width to match.
    /// </summary>
    public void UpdateClearButton() {
        if (!IsClearButtonShown()) {
            if (clearButton.Visible) {
                clearButton.Visible = false;
            }
            return;
        }
        // While the ClearValue item is selected, the button keeps its visibility but loses its
        // image, and the label widens up to the arrow panel.
        if (GetCurrentlySelectedIndex() == ClearValue) {
            clearButton.Image = null;
            textLabel.Width = this.Width - arrowPanel.Width;
            return;
        }
        if (!clearButton.Visible) {
            clearButton.Visible = true;
        }
        textLabel.Width = this.Width - arrowPanel.Width - clearButton.Width;
        clearButton.Image = ImageResources.GetBitmap20();
    }
    /// <summary>
    /// Holds an item value used as a fallback, not a list position; -1 turns the fallback off.
    /// </summary>
    public int DefaultIndex {
        get { return defaultValue; }
        set { defaultValue = value; }
    }
    private System.Collections.Generic.List<DropdownItem> GetAllItems() {
        return allItems;
    }
    private void SetAllItems(System.Collections.Generic.List<DropdownItem> items) {
        allItems = items;
    }
    public int GetSavedIndex() {
        return savedIndex;
    }
    public void SetSavedIndex(int index) {
        savedIndex = index;
    }
    /// <summary>
    /// Any outside assignment to Text is mirrored into the label and may widen the control.
    /// </summary>
    protected override void OnTextChanged(System.EventArgs e) {
        base.OnTextChanged(e);
        SetDisplayText(base.Text);
    }
    /// <summary>
    /// Null becomes empty. The label is changed only when its text differs ordinally. That check
    /// also ends the recursion: setting base.Text re-enters OnTextChanged, but the second pass
    /// finds the label already equal.
    /// </summary>
    private void SetDisplayText(string text) {
        // Guards calls that arrive before the constructor has created the label.
        if (textLabel == null) {
            return;
        }
        text = text ?? string.Empty;
        EnsureWidthFor(text);
        if (!string.Equals(textLabel.Text, text, System.StringComparison.Ordinal)) {
            System.Drawing.Rectangle oldBounds = textLabel.Bounds;
            textLabel.Text = text;
            base.Text = textLabel.Text;
            this.Invalidate(oldBounds);
        }
    }
    /// <summary>
    /// Widens the control so the text fits. The needed width is the measured text, plus the arrow
    /// panel, plus a scaled 10, plus the clear button when it is shown. For example, 70 + 26 + 10
    /// at 100% scale gives 106; if requiredWidth was 90 it becomes 106, MinimumSize follows, and a
    /// narrower control is widened. The width never shrinks here.
    /// </summary>
    private void EnsureWidthFor(string text) {
        if (textLabel == null || arrowPanel == null) {
            return;
        }
        System.Drawing.Size textSize = System.Windows.Forms.TextRenderer.MeasureText(text ?? string.Empty, this.Font);
        int width = textSize.Width + arrowPanel.Width + ScaleManager.ScaleInt(10);
        if (IsClearButtonShown()) {
            width += clearButton.Width;
        }
        if (width > requiredWidth) {
            requiredWidth = width;
            this.MinimumSize = new System.Drawing.Size(requiredWidth, GetHeaderHeight());
            if (this.Width < requiredWidth) {
                this.Width = requiredWidth;
            }
        }
    }
    /// <summary>
    /// Removing before adding leaves a single subscription even if the same item is hooked twice.
    /// Removal works with a new delegate because delegates to the same method on the same target
    /// compare equal.
    /// </summary>
    private void HookItem(DropdownItem item) {
        if (item == null) {
            return;
        }
        item.RemoveTextChanged(new System.EventHandler(OnItemTextChanged));
        item.AddTextChanged(new System.EventHandler(OnItemTextChanged));
    }
    private void UnhookItem(DropdownItem item) {
        if (item == null) {
            return;
        }
        item.RemoveTextChanged(new System.EventHandler(OnItemTextChanged));
    }
    /// <summary>
    /// When an item's text changes, widens the control for the new text and refreshes the header if
    /// that item is selected. The list is repainted either way.
    /// </summary>
    private void OnItemTextChanged(object sender, System.EventArgs e) {
        DropdownItem item = sender as DropdownItem;
        if (item == null) {
            return;
        }
        EnsureWidthFor(item.GetText());
        if (listBox.SelectedItem == item) {
            base.Text = item.GetText() ?? string.Empty;
        }
        listBox.Invalidate();
    }
    /// <summary>
    /// Shows the selected row's text in the header; does nothing when no row is selected.
    /// </summary>
    private void UpdateTextFromSelection() {
        if (listBox.SelectedIndex < 0) {
            return;
        }
        string text = listBox.Items[listBox.SelectedIndex].ToString();
        EnsureWidthFor(text);
        SetDisplayText(text);
    }
    /// <summary>
    /// Fills only the invalidated area with BackColor.
    /// </summary>
    protected override void OnPaintBackground(System.Windows.Forms.PaintEventArgs e) {
        using (System.Drawing.SolidBrush brush = new System.Drawing.SolidBrush(this.BackColor)) {
            e.Graphics.FillRectangle(brush, e.ClipRectangle);
        }
    }
    protected override void OnPaint(System.Windows.Forms.PaintEventArgs e) {
        DrawSeparator(e);
        base.OnPaint(e);
    }
    /// <summary>
    /// Draws three one-pixel horizontal lines in the last three scaled rows of the header, which
    /// are rows 17, 18 and 19 at 100% scale.
    /// </summary>
    private void DrawSeparator(System.Windows.Forms.PaintEventArgs e) {
        System.Drawing.Rectangle clip = e.ClipRectangle;
        System.Drawing.Rectangle separator = new System.Drawing.Rectangle(0, GetHeaderHeight(), this.Width, ScaleManager.ScaleInt(3));
        // Y is moved up before the clip test, so the test uses the band that is actually drawn.
        separator.Y = System.Math.Max(0, GetHeaderHeight() - ScaleManager.ScaleInt(3));
        if (!clip.IntersectsWith(separator)) {
            return;
        }
        using (System.Drawing.Pen pen = new System.Drawing.Pen(separatorColors[0])) {
            int top = separator.Y;
            // Stops early if the header has fewer than three rows.
            for (int line = 0; line < 3 && top + line < GetHeaderHeight(); line++) {
                pen.Color = separatorColors[line];
                e.Graphics.DrawLine(pen, 0, top + line, this.Width - 1, top + line);
            }
        }
    }
    /// <summary>
    /// Clears the hover state and repaints only the row that was highlighted, provided it still
    /// exists after any refiltering.
    /// </summary>
    private void OnListMouseLeave(object sender, System.EventArgs e) {
        if (hoverIndex >= 0) {
            int previous = hoverIndex;
            hoverIndex = -1;
            if (listBox.Items.Count - 1 >= previous) {
                listBox.Invalidate(listBox.GetItemRectangle(previous));
            }
        }
        // With -1 stored here, re-entering the same row counts as a change and repaints it.
        lastHoverIndex = -1;
    }
    /// <summary>
    /// Tracks the hovered row, repaints only rows whose highlight changed, and then shows the
    /// item's description in a tooltip or hides the tooltip.
    /// </summary>
    private void OnListMouseMove(object sender, System.Windows.Forms.MouseEventArgs e) {
        int index = listBox.IndexFromPoint(e.Location);
        if (index < 0) {
            return;
        }
        // Returns to mouse mode only when the pointer actually moved, so an event at an unchanged
        // position keeps keyboard mode.
        if (lastMousePosition != e.Location && !mouseActive) {
            mouseActive = true;
            int previous = hoverIndex;
            hoverIndex = index;
            if (previous >= 0) {
                if (previous != index) {
                    listBox.Invalidate(listBox.GetItemRectangle(previous));
                }
            }
        }
        if (index != hoverIndex && mouseActive) {
            int previous = hoverIndex;
            hoverIndex = index;
            if (previous >= 0 && previous <= listBox.Items.Count - 1 && previous != index) {
                listBox.Invalidate(listBox.GetItemRectangle(previous));
            }
        }
        // Repaints the new hover row once per change, not on every move inside it.
        if (hoverIndex >= 0 && hoverIndex != lastHoverIndex) {
            listBox.Invalidate(listBox.GetItemRectangle(hoverIndex));
        }
        lastHoverIndex = hoverIndex;
        lastMousePosition = e.Location;
        if (hoverIndex < 0 || hoverIndex >= listBox.Items.Count) {
            HoverTooltip.Hide();
            return;
        }
        // Rows are cast to DropdownItem. The tooltip is anchored at the list's horizontal centre,
        // 20 scaled pixels above the row's top.
        DropdownItem item = listBox.Items[hoverIndex] as DropdownItem;
        if (!string.IsNullOrEmpty(item.GetDescription())) {
            HoverTooltip.ShowText(listBox, new System.Drawing.Point(listBox.Width / 2, listBox.GetItemRectangle(hoverIndex).Y - ScaleManager.ScaleInt(20)), item.GetText(), item.GetDescription(), null);
            return;
        }
        HoverTooltip.Hide();
    }
    /// <summary>
    /// Moves the wheel subscription from the previous scroll ancestor to the new one.
    /// </summary>
    private void OnParentChanged(object sender, System.EventArgs e) {
        if (scrollParent != null) {
            scrollParent.MouseWheel -= new System.Windows.Forms.MouseEventHandler(OnScrollParentMouseWheel);
        }
        System.Windows.Forms.Control parent = this.Parent;
        // Walks up to the first ScrollableControl ancestor. Form and Panel both derive from it, so
        // the search normally stops at the nearest panel or at the form.
        for (; parent != null && !(parent is System.Windows.Forms.ScrollableControl); parent = parent.Parent) {
        }
        scrollParent = parent as System.Windows.Forms.ScrollableControl;
        if (scrollParent != null) {
            scrollParent.MouseWheel += new System.Windows.Forms.MouseEventHandler(OnScrollParentMouseWheel);
            scrollParent.Scroll += new System.Windows.Forms.ScrollEventHandler(OnScrollParentScroll);
        }
    }
    /// <summary>
    /// Closes the panel and refills any filtered list. Unlike CancelDropdown, it does not resync
    /// the selection from the setting.
    /// </summary>
    private void OnScrollParentScroll(object sender, System.Windows.Forms.ScrollEventArgs e) {
        if (dropdownOpen) {
            CloseDropdown();
            RestoreAllItems();
        }
    }
    private void OnScrollParentMouseWheel(object sender, System.Windows.Forms.MouseEventArgs e) {
        if (dropdownOpen) {
            CloseDropdown();
            RestoreAllItems();
        }
    }
    /// <summary>
    /// Handles keys while the search box has focus. Up and Down move focus into the list and select
    /// the hovered row if there is one. Escape and the Windows keys cancel. Tab cancels and then
    /// falls through to the rest of the checks.
    /// </summary>
    private void OnSearchPreviewKeyDown(object sender, System.Windows.Forms.PreviewKeyDownEventArgs e) {
        if (e.KeyCode == System.Windows.Forms.Keys.Tab) {
            CancelDropdown();
        }
        // Filtering may have shrunk the list below the old hover row. Clamping moves the hover to
        // the last row, or to -1 when the list is empty.
        if (hoverIndex >= listBox.Items.Count) {
            hoverIndex = listBox.Items.Count - 1;
        }
        if (e.KeyCode == System.Windows.Forms.Keys.Down) {
            listBox.Focus();
            if (hoverIndex != -1) {
                listBox.SelectedIndex = hoverIndex;
                return;
            }
        } else if (e.KeyCode == System.Windows.Forms.Keys.Up) {
            listBox.Focus();
            if (hoverIndex != -1) {
                listBox.SelectedIndex = hoverIndex;
                return;
            }
        } else {
            if (e.KeyCode == System.Windows.Forms.Keys.Escape) {
                CancelDropdown();
                return;
            }
            if (e.KeyCode == System.Windows.Forms.Keys.LWin || e.KeyCode == System.Windows.Forms.Keys.RWin) {
                CancelDropdown();
                return;
            }
            // Enter takes the hovered row; with hoverIndex -1 the dropdown is cancelled and the
            // current value is kept.
            if (e.KeyCode == System.Windows.Forms.Keys.Return) {
                if (hoverIndex == -1) {
                    CancelDropdown();
                    return;
                }
                listBox.SelectedIndex = hoverIndex;
                CommitDropdown();
            }
        }
    }
    /// <summary>
    /// Handles keys inside the list. Up on the first row returns focus to the search box; with
    /// nothing selected, an arrow key starts from the hovered row.
    /// </summary>
    private void OnListPreviewKeyDown(object sender, System.Windows.Forms.PreviewKeyDownEventArgs e) {
        if (e.KeyCode == System.Windows.Forms.Keys.Tab) {
            CancelDropdown();
        }
        if (hoverIndex >= listBox.Items.Count) {
            hoverIndex = listBox.Items.Count - 1;
        }
        if (e.KeyCode == System.Windows.Forms.Keys.Return) {
            // Enter after keyboard navigation (mouseActive false) keeps the keyboard selection;
            // otherwise the hovered row, if any, is chosen.
            if (mouseActive && hoverIndex != -1) {
                listBox.SelectedIndex = hoverIndex;
            }
            CommitDropdown();
        } else if (e.KeyCode == System.Windows.Forms.Keys.Up && listBox.SelectedIndex == 0) {
            searchBox.Focus();
        } else if (e.KeyCode == System.Windows.Forms.Keys.Up || e.KeyCode == System.Windows.Forms.Keys.Down) {
            if (listBox.SelectedIndex == -1 && hoverIndex != -1) {
                listBox.SelectedIndex = hoverIndex;
            }
        } else if (e.KeyCode == System.Windows.Forms.Keys.LWin || e.KeyCode == System.Windows.Forms.Keys.RWin) {
            CancelDropdown();
        } else if (e.KeyCode == System.Windows.Forms.Keys.Escape) {
            CancelDropdown();
        }
        // Any key switches painting to keyboard mode until the mouse moves again.
        mouseActive = false;
    }
    /// <summary>
    /// Discards the browse. The full list is restored first so SyncSettingValue can find items the
    /// filter had hidden; then the selection is reset from the setting's value. With no linked
    /// setting, the browsed selection stays.
    /// </summary>
    private void CancelDropdown() {
        RestoreAllItems();
        SyncSettingValue();
        CloseDropdown();
    }
    /// <summary>
    /// Commits before restoring. OnCommit reads the selection from the possibly filtered list, and
    /// RestoreAllItems then finds that item again by value in the full list.
    /// </summary>
    private void CommitDropdown() {
        OnCommit(null, System.EventArgs.Empty);
        RestoreAllItems();
        CloseDropdown();
    }
    /// <summary>
    /// Rebuilds the shown list from allItems using a case-insensitive substring match, then lays
    /// out and resizes the panel.
    /// </summary>
    private void OnSearchTextChanged(object sender, System.EventArgs e) {
        SearchFilter filter = new SearchFilter();
        int previousHeight = dropdownPanel.Height;
        filter.FilterText = searchBox.Text;
        int searchHeight;
        if (filter.FilterText == string.Empty) {
            RestoreAllItems();
        } else {
            // If this clears the selection, OnListSelectedIndexChanged ignores the resulting -1
            // and the header keeps its text.
            listBox.Items.Clear();
            foreach (DropdownItem item in System.Linq.Enumerable.Where(GetAllItems(), new System.Func<DropdownItem, bool>(filter.MatchesFilter))) {
                listBox.Items.Add(item);
            }
        }
        LayoutDropdown();
        searchHeight = searchVisible ? searchBox.Height : 0;
        dropdownPanel.Height = listBox.Height + searchHeight + ScaleManager.ScaleInt(3);
        // Keeps the bottom edge fixed when the panel sits above the header. For example, going
        // from a height of 300 to 120 moves the top down by 180.
        if (openedUpwards) {
            dropdownPanel.Location = new System.Drawing.Point(dropdownPanel.Location.X, dropdownPanel.Location.Y + previousHeight - dropdownPanel.Height);
        }
    }
    /// <summary>
    /// Refills the list with all items in allItems order and reselects the previous item by its
    /// value, so a choice made in a filtered view maps to its position in the full list. Nothing is
    /// selected if nothing was selected before.
    /// </summary>
    private void RestoreAllItems() {
        DropdownItem selected = listBox.SelectedItem as DropdownItem;
        listBox.Items.Clear();
        foreach (DropdownItem item in GetAllItems()) {
            listBox.Items.Add(item);
        }
        if (selected != null) {
            for (int index = 0; index < listBox.Items.Count; index++) {
                DropdownItem candidate = listBox.Items[index] as DropdownItem;
                if (candidate != null && candidate.GetValue() == selected.GetValue()) {
                    listBox.SelectedIndex = index;
                    return;
                }
            }
        }
    }
    private void ToggleDropdown() {
        if (!dropdownOpen) {
            OpenDropdown();
            return;
        }
        CloseDropdown();
    }
    /// <summary>
    /// Null when the top-level control is not a Form, for example before the control is placed on
    /// one; the panel then cannot open.
    /// </summary>
    private System.Windows.Forms.Form GetParentForm() {
        return this.TopLevelControl as System.Windows.Forms.Form;
    }
    /// <summary>
    /// Places the panel on the parent form below the header, or above the header when below would
    /// overflow the form's client area.
    /// </summary>
    private void OpenDropdown() {
        // For example, a close at time t followed by a click at t + 60 ms is ignored.
        if ((System.DateTime.Now - lastCloseTime).TotalMilliseconds < 100d) {
            return;
        }
        // One filter per open; CloseDropdown removes it and resets the field to null, so the next
        // open installs a new one.
        if (outsideClickFilter == null) {
            outsideClickFilter = new OutsideClickFilter(dropdownPanel, this, new System.Action<System.DateTime, bool>(OnOutsideClick));
            System.Windows.Forms.Application.AddMessageFilter(outsideClickFilter);
        }
        // If filter text was left over, clearing it fires OnSearchTextChanged, which restores the
        // full list before layout.
        searchBox.Text = string.Empty;
        openedUpwards = false;
        System.Windows.Forms.Form form = GetParentForm();
        if (form == null) {
            return;
        }
        if (!form.Controls.Contains(dropdownPanel)) {
            form.Controls.Add(dropdownPanel);
        }
        LayoutDropdown();
        // Assigns the current index again and scrolls it to the top so the selected row is
        // visible.
        listBox.SelectedIndex = SelectedIndex;
        listBox.TopIndex = SelectedIndex;
        // Panel height is the search box (only when shown) plus the list height plus a scaled 3
        // pixels.
        int dropdownHeight = (searchVisible ? searchBox.Height : 0) + listBox.Height + ScaleManager.ScaleInt(3);
        int top, aboveTop, formHeight;
        System.Drawing.Point belowScreen = this.PointToScreen(new System.Drawing.Point(0, this.Height));
        System.Drawing.Point aboveScreen;
        System.Drawing.Point belowClient = form.PointToClient(belowScreen);
        top = belowClient.Y;
        formHeight = form.ClientSize.Height;
        // Example at 100% scale: client height 600, header bottom at y 550 and a dropdown 200 high
        // gives 750 > 600, so the space above is tried. A header top at 530 gives 330, which fits,
        // so the panel opens upwards. If that position were negative, the panel would be pushed up
        // to fit inside the form, no higher than y 0.
        if (top + dropdownHeight > formHeight) {
            aboveScreen = this.PointToScreen(new System.Drawing.Point(0, 0));
            aboveTop = form.PointToClient(aboveScreen).Y - dropdownHeight;
            if (aboveTop >= 0) {
                top = aboveTop;
            } else {
                top = System.Math.Max(0, formHeight - dropdownHeight);
            }
            // Counts as upwards only when the position directly above the header fitted.
            openedUpwards = aboveTop >= 0;
        }
        // The panel lines up with the header's left edge and takes the header's width.
        dropdownPanel.SetBounds(belowClient.X, top, this.Width, dropdownHeight);
        dropdownPanel.Visible = true;
        dropdownOpen = true;
        dropdownPanel.BringToFront();
        if (searchVisible) {
            searchBox.Focus();
        } else {
            listBox.Focus();
        }
        listBox.SelectedIndex = SelectedIndex;
        if (SelectedIndex >= 0) {
            listBox.TopIndex = SelectedIndex;
        }
    }
    /// <summary>
    /// Sizes the list for at most 20 visible rows. Each row is the font height rounded up plus a
    /// scaled 3, so a 15.3-pixel font gives 19 pixels and 25 shown items give 20 rows, or 380
    /// pixels.
    /// </summary>
    private void LayoutDropdown() {
        // Counts allItems rather than the filtered list, so the search box stays visible while the
        // user types even when few matches remain.
        if (GetAllItems().Count > 20) {
            searchVisible = true;
        } else {
            searchVisible = false;
        }
        int fontHeight;
        int visibleCount, listHeight;
        using (System.Drawing.Graphics graphics = this.CreateGraphics()) {
            fontHeight = (int)System.Math.Ceiling((double)this.Font.GetHeight(graphics));
        }
        listBox.ItemHeight = fontHeight + ScaleManager.ScaleInt(3);
        listBox.Font = this.Font;
        // An empty filter result gives a list height of 0.
        visibleCount = listBox.Items.Count;
        if (visibleCount > 20) {
            visibleCount = 20;
        }
        searchBox.Visible = searchVisible;
        searchBox.Size = new System.Drawing.Size(this.Width - listMargin * 2 - ScaleManager.ScaleInt(16), ScaleManager.ScaleInt(16));
        searchBox.Location = new System.Drawing.Point(ScaleManager.ScaleInt(5) + searchIcon.Width + listMargin, ScaleManager.ScaleInt(1));
        searchIcon.Visible = searchVisible;
        searchIcon.Location = new System.Drawing.Point(ScaleManager.ScaleInt(5), ScaleManager.ScaleInt(1));
        listBox.Location = new System.Drawing.Point(0, searchVisible ? searchBox.Height + ScaleManager.ScaleInt(1) : 0);
        listHeight = listBox.ItemHeight * visibleCount;
        listPanel.Size = new System.Drawing.Size(listBox.Width, listHeight);
        listBox.Size = new System.Drawing.Size(this.Width, listHeight);
    }
    /// <summary>
    /// Hides the panel, removes the outside-click filter, detaches the panel from the form and
    /// returns focus to the header.
    /// </summary>
    private void CloseDropdown() {
        // Timestamp for OpenDropdown's 100 ms guard.
        lastCloseTime = System.DateTime.Now;
        dropdownOpen = false;
        dropdownPanel.Visible = false;
        if (outsideClickFilter != null) {
            System.Windows.Forms.Application.RemoveMessageFilter(outsideClickFilter);
            outsideClickFilter = null;
        }
        System.Windows.Forms.Form form = GetParentForm();
        if (form == null) {
            return;
        }
        this.Focus();
        if (form.Controls.Contains(dropdownPanel)) {
            form.Controls.Remove(dropdownPanel);
        }
    }
    public event System.EventHandler SelectionChangeCommitted {
        add { selectionCommitted += value; }
        remove { selectionCommitted -= value; }
    }
    /// <summary>
    /// Paints one row. Background priority: mouse hover (a lighter list colour in dark style, the
    /// system highlight otherwise), then keyboard selection (orange-red for disabled or
    /// unsupported, highlight otherwise), then red for disabled or unsupported, and otherwise the
    /// list background.
    /// </summary>
    protected void DrawListItem(object sender, System.Windows.Forms.DrawItemEventArgs e) {
        System.Windows.Forms.ListBox list = (System.Windows.Forms.ListBox)sender;
        if (e.Index < 0) {
            return;
        }
        bool selected = (e.State & System.Windows.Forms.DrawItemState.Selected) != 0;
        bool isHoverRow = e.Index == hoverIndex;
        bool disabled = IsItemDisabled(e.Index);
        bool unsupported = IsItemUnsupported(e.Index);
        // mouseActive makes hover and keyboard-selection painting exclusive, so only one highlight
        // style shows at a time.
        bool hovered = isHoverRow && mouseActive;
        bool keyboardSelected = selected && !mouseActive;
        if (hovered) {
            using (System.Drawing.SolidBrush brush = new System.Drawing.SolidBrush(IsDarkStyle ? System.Windows.Forms.ControlPaint.Light(list.BackColor) : System.Drawing.SystemColors.Highlight)) {
                e.Graphics.FillRectangle(brush, e.Bounds);
            }
        } else if (keyboardSelected) {
            if (disabled | unsupported) {
                using (System.Drawing.SolidBrush brush = new System.Drawing.SolidBrush(System.Drawing.Color.OrangeRed)) {
                    e.Graphics.FillRectangle(brush, e.Bounds);
                }
            } else {
                using (System.Drawing.SolidBrush brush = new System.Drawing.SolidBrush(System.Drawing.SystemColors.Highlight)) {
                    e.Graphics.FillRectangle(brush, e.Bounds);
                }
            }
        } else if (disabled | unsupported) {
            using (System.Drawing.SolidBrush brush = new System.Drawing.SolidBrush(System.Drawing.Color.Red)) {
                e.Graphics.FillRectangle(brush, e.Bounds);
            }
        } else {
            using (System.Drawing.SolidBrush brush = new System.Drawing.SolidBrush(list.BackColor)) {
                e.Graphics.FillRectangle(brush, e.Bounds);
            }
        }
        // Text is white on disabled, hovered or keyboard-selected rows. An unsupported but enabled
        // row keeps the list's fore colour on red.
        System.Drawing.Color textColor = disabled ? System.Drawing.Color.White : list.ForeColor;
        if (hovered | keyboardSelected) {
            textColor = System.Drawing.Color.White;
        }
        System.Windows.Forms.TextRenderer.DrawText(e.Graphics, list.Items[e.Index].ToString(), list.Font, e.Bounds, textColor, System.Windows.Forms.TextFormatFlags.Default);
        // Disabled rows also get an icon at their right edge, scaled with nearest-neighbour
        // interpolation.
        if (disabled) {
            int iconSize = ScaleManager.ScaleInt(16);
            System.Drawing.Rectangle iconBounds = new System.Drawing.Rectangle(e.Bounds.Right - iconSize, e.Bounds.Y + (e.Bounds.Height - iconSize) / 2, iconSize, iconSize);
            e.Graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.NearestNeighbor;
            e.Graphics.DrawImage(ImageResources.GetBitmap50(), iconBounds);
        }
        // The focus rectangle appears only in keyboard mode.
        if ((e.State & System.Windows.Forms.DrawItemState.Focus) != 0 && keyboardSelected) {
            e.DrawFocusRectangle();
        }
    }
    /// <summary>
    /// Index refers to the shown list, and the row is cast to DropdownItem.
    /// </summary>
    private bool IsItemDisabled(int index) {
        if (index < 0) {
            return false;
        }
        DropdownItem item = listBox.Items[index] as DropdownItem;
        if (itemsToDisable.Contains(item.GetValue())) {
            return true;
        }
        // With ForceDisableFeature on, every value except ForceDisableValue is disabled; for
        // example, with ForceDisableValue 0 only the value-0 item stays enabled.
        if (Setting != null && item.GetValue() != Setting.ForceDisableValue && Setting.ForceDisableFeature) {
            return true;
        }
        return false;
    }
    /// <summary>
    /// Needs a linked setting to reach the ECU's firmware version. Items without an entry in
    /// RequiredVersions are never unsupported.
    /// </summary>
    private bool IsItemUnsupported(int index) {
        if (index < 0) {
            return false;
        }
        DropdownItem item = listBox.Items[index] as DropdownItem;
        if (Setting == null) {
            return false;
        }
        System.Version requiredVersion;
        // The System.Version comparison works field by field, so 2.10 counts as higher than 2.9.
        if (RequiredVersions.TryGetValue(item.GetValue(), out requiredVersion) && requiredVersion > Setting.ParentSettingsHandler.ecuVersion.fwVersionNoBuild) {
            return true;
        }
        return false;
    }
    private void OnSettingChanged(object sender, System.EventArgs e) {
        SyncSettingValue();
        UpdateClearButton();
    }
    /// <summary>
    /// Selects the item that matches the setting's value. If none matches, the setting is
    /// overwritten: with DefaultIndex when one is set, also selecting that item, or else with the
    /// current selection's value. For example, stored value 7 with no such item and DefaultIndex 2
    /// makes the setting 2 and selects item 2.
    /// </summary>
    public void SyncSettingValue() {
        if (setting == null) {
            return;
        }
        if (!SelectByIndex(setting.ValueIntNoScaleNativeUnit)) {
            int invalidValue = setting.ValueIntNoScaleNativeUnit;
            if (DefaultIndex == -1) {
                setting.ValueIntNoScaleNativeUnit = GetCurrentlySelectedIndex();
            } else {
                setting.ValueIntNoScaleNativeUnit = DefaultIndex;
                SelectByIndex(DefaultIndex);
            }
            // Writes a debug line built from looked-up strings, the rejected value and the setting
            // name.
            System.Diagnostics.Debug.WriteLine(StringLookup.GetString(-766053609) + invalidValue.ToString() + StringLookup.GetString(-766053572) + setting.Name + StringLookup.GetString(-766053435));
        }
    }
    /// <summary>
    /// Applies the same force-disable and itemsToDisable rules as OnListClick, then writes the
    /// value into the setting and raises the events. Here SelectedIndexChanged fires before
    /// SelectionChangeCommitted. It does not recolour the header or close the panel; CommitDropdown
    /// handles closing.
    /// </summary>
    protected void OnCommit(object sender, System.EventArgs e) {
        if (Setting != null) {
            if (GetCurrentlySelectedIndex() != Setting.ForceDisableValue && Setting.ForceDisableFeature) {
                SelectByIndex(Setting.ForceDisableValue);
            }
            if (itemsToDisable.Contains(GetCurrentlySelectedIndex())) {
                SelectByIndex(Setting.ForceDisableValue);
            }
        }
        PushValueToSetting();
        UpdateClearButton();
        if (valueChanged != null) {
            valueChanged.Invoke(sender, e);
        }
        if (selectionCommitted != null) {
            selectionCommitted.Invoke(sender, e);
        }
    }
    /// <summary>
    /// Writes the selected item's value, or 0 when nothing is selected.
    /// </summary>
    public void PushValueToSetting() {
        if (setting != null) {
            setting.ValueIntNoScaleNativeUnit = GetCurrentlySelectedIndex();
        }
    }
    /// <summary>
    /// Selects by item value, searching only the shown items. Returns true when the value is
    /// already selected or is found, and false with the selection unchanged otherwise.
    /// </summary>
    public bool SelectByIndex(int value) {
        // With nothing selected the current value reads as 0, so a request for 0 returns true
        // without selecting anything.
        if (value == GetCurrentlySelectedIndex()) {
            return true;
        }
        foreach (DropdownItem item in listBox.Items) {
            if (item.GetValue() == value) {
                listBox.SelectedItem = item;
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// Text for a value. An unknown value falls back to DefaultIndex or to the current selection's
    /// value; if that is not found either, a looked-up fallback string is returned.
    /// </summary>
    public string GetDisplayName(int value) {
        if (!ContainsValue(value)) {
            if (DefaultIndex == -1) {
                value = GetCurrentlySelectedIndex();
            } else {
                value = DefaultIndex;
            }
        }
        foreach (DropdownItem item in GetListItems()) {
            if (item.GetValue() == value) {
                return item.GetText();
            }
        }
        return StringLookup.GetString(-765988582);
    }
    /// <summary>
    /// Returns the selected item's value, not its position. It returns 0 when nothing is selected,
    /// which cannot be told apart from a selected item whose value is 0.
    /// </summary>
    public int GetCurrentlySelectedIndex() {
        if (listBox.SelectedIndex == -1) {
            return 0;
        }
        DropdownItem item = (DropdownItem)listBox.Items[listBox.SelectedIndex];
        if (item == null) {
            return 0;
        }
        return item.GetValue();
    }
    /// <summary>
    /// Searches shown items only, so values hidden by an active filter report false.
    /// </summary>
    public bool ContainsValue(int value) {
        foreach (object entry in listBox.Items) {
            if (((DropdownItem)entry).GetValue() == value) {
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// The value is the count of shown items, so adding A, B and C to an empty list gives values 0,
    /// 1 and 2. The first item added becomes selected.
    /// </summary>
    public void AddItem(string text) {
        DropdownItem item = new DropdownItem(text, listBox.Items.Count, (ParameterSlot)null);
        EnsureWidthFor(text);
        listBox.Items.Add(item);
        GetAllItems().Add(item);
        HookItem(item);
        if (listBox.Items.Count == 1) {
            listBox.SelectedIndex = 0;
        }
    }
    /// <summary>
    /// Values are unique: a value already among the shown items is ignored. The first item added is
    /// selected automatically.
    /// </summary>
    public void AddOption(string text, int value, ParameterSlot slot = null) {
        if (ContainsValue(value)) {
            return;
        }
        DropdownItem item = new DropdownItem(text, value, slot);
        EnsureWidthFor(text);
        listBox.Items.Add(item);
        GetAllItems().Add(item);
        HookItem(item);
        if (listBox.Items.Count == 1) {
            listBox.SelectedIndex = 0;
        }
        // Restores the selection remembered by ClearItems when that value is added again.
        if (item.GetValue() == pendingSelectValue) {
            listBox.SelectedItem = item;
        }
    }
    /// <summary>
    /// Renames the first shown item with the value, then refreshes the label if the selected row's
    /// text no longer matches it.
    /// </summary>
    public void UpdateItemText(string text, int value) {
        string selectedText;
        foreach (object entry in GetListItems()) {
            DropdownItem item = entry as DropdownItem;
            if (item == null || item.GetValue() != value) {
                continue;
            }
            item.SetText(text);
            break;
        }
        if (listBox.SelectedIndex < 0) {
            return;
        }
        selectedText = listBox.Items[listBox.SelectedIndex].ToString();
        if (string.IsNullOrEmpty(selectedText)) {
            return;
        }
        // Widens the control for the new text. The label is set directly, without updating
        // base.Text.
        EnsureWidthFor(text);
        if (!string.Equals(textLabel.Text, selectedText, System.StringComparison.Ordinal)) {
            System.Drawing.Rectangle oldBounds = textLabel.Bounds;
            textLabel.Text = selectedText;
            this.Invalidate(oldBounds);
        }
    }
    /// <summary>
    /// The version is recorded even when the add is skipped for a duplicate value, replacing any
    /// earlier entry for that value.
    /// </summary>
    public void AddOption(string text, int value, System.Version requiredVersion) {
        AddOption(text, value, (ParameterSlot)null);
        RequiredVersions[value] = requiredVersion;
    }
    /// <summary>
    /// In the default unchecked context the cast wraps around, so 4294967295 becomes -1.
    /// </summary>
    public void AddOption(string text, uint value) {
        AddOption(text, (int)value);
    }
    /// <summary>
    /// Removes the matching item from both lists at the same position, which assumes the shown list
    /// is unfiltered and in the same order as allItems.
    /// </summary>
    public void RemoveIndex(int value) {
        for (int index = 0; index < GetAllItems().Count; index++) {
            DropdownItem item = GetAllItems()[index];
            if (item.GetValue() == value) {
                UnhookItem(item);
                GetAllItems().RemoveAt(index);
                listBox.Items.RemoveAt(index);
                return;
            }
        }
    }
    /// <summary>
    /// With the header focused, Down and Up step to the next or previous row and commit at once,
    /// raising the change events on every step. At either end of the list nothing happens.
    /// </summary>
    protected override void OnKeyDown(System.Windows.Forms.KeyEventArgs e) {
        if (e.KeyCode == System.Windows.Forms.Keys.Down) {
            int next = listBox.SelectedIndex + 1;
            if (listBox.Items.Count - 1 >= next) {
                listBox.SelectedIndex = next;
                CommitDropdown();
                e.Handled = true;
                // Colours are reapplied because the new selection may be disabled or unsupported.
                UpdateFocusColors(true);
            }
        }
        if (e.KeyCode == System.Windows.Forms.Keys.Up) {
            int previous = listBox.SelectedIndex - 1;
            if (previous >= 0) {
                listBox.SelectedIndex = previous;
                CommitDropdown();
                e.Handled = true;
                UpdateFocusColors(true);
            }
        }
        base.OnKeyDown(e);
    }
    /// <summary>
    /// Marks the arrow keys as input keys so they reach OnKeyDown instead of moving focus between
    /// controls. Enter toggles the panel.
    /// </summary>
    protected override void OnPreviewKeyDown(System.Windows.Forms.PreviewKeyDownEventArgs e) {
        if (e.KeyCode == System.Windows.Forms.Keys.Down || e.KeyCode == System.Windows.Forms.Keys.Up) {
            e.IsInputKey = true;
        }
        if (e.KeyCode == System.Windows.Forms.Keys.Return) {
            ToggleDropdown();
        }
        base.OnPreviewKeyDown(e);
    }
    /// <summary>
    /// Remembers the selected value in pendingSelectValue (or -1), then unhooks and removes every
    /// item. A later AddOption with that value restores the selection.
    /// </summary>
    public void ClearItems() {
        DropdownItem selected = listBox.SelectedItem as DropdownItem;
        pendingSelectValue = selected != null ? selected.GetValue() : -1;
        foreach (DropdownItem item in GetAllItems()) {
            UnhookItem(item);
        }
        GetAllItems().Clear();
        listBox.Items.Clear();
        listBox.Invalidate();
    }
    /// <summary>
    /// Keeps the label clear of the arrow panel; UpdateClearButton narrows it again when the clear
    /// button is showing.
    /// </summary>
    protected override void OnResize(System.EventArgs e) {
        if (textLabel != null) {
            textLabel.Width = this.Width - arrowPanel.Width;
        }
        base.OnResize(e);
    }
    /// <summary>
    /// Adds the clear button's width only when the button is shown; for example, 120 with a
    /// 26-pixel button gives 146.
    /// </summary>
    internal void FitWidth(int width) {
        int clearWidth = IsClearButtonShown() ? clearButton.Width : 0;
        this.Width = width + clearWidth;
    }
    /// <summary>
    /// Colours switch on the raw focus messages, before base processing runs the usual focus
    /// events.
    /// </summary>
    protected override void WndProc(ref System.Windows.Forms.Message m) {
        if (m.Msg == WmSetFocus) {
            UpdateFocusColors(true);
        }
        if (m.Msg == WmKillFocus) {
            UpdateFocusColors(false);
        }
        base.WndProc(ref m);
    }
    /// <summary>
    /// With a linked setting and a disabled or unsupported selection, the header stays red, turning
    /// orange-red while focused. Otherwise focus paints the label in the system highlight colour,
    /// and the same colour is stored in backgroundColor.
    /// </summary>
    private void UpdateFocusColors(bool focused) {
        if (Setting != null) {
            if (IsItemDisabled(listBox.SelectedIndex) || IsItemUnsupported(listBox.SelectedIndex)) {
                if (focused) {
                    textLabel.BackColor = System.Drawing.Color.OrangeRed;
                } else {
                    textLabel.BackColor = System.Drawing.Color.Red;
                }
                textLabel.ForeColor = System.Drawing.Color.White;
                return;
            }
        }
        if (focused) {
            textLabel.BackColor = System.Drawing.SystemColors.Highlight;
            backgroundColor = System.Drawing.SystemColors.Highlight;
            return;
        }
        textLabel.BackColor = System.Drawing.SystemColors.Window;
        backgroundColor = System.Drawing.SystemColors.Window;
    }
    protected override void Dispose(bool disposing) {
        if (disposing && components != null) {
            components.Dispose();
        }
        base.Dispose(disposing);
    }
    /// <summary>
    /// DPI auto-scaling from a 96 dpi design base; the control's Name comes from the string table.
    /// </summary>
    private void InitializeComponent() {
        this.SuspendLayout();
        this.AutoScaleDimensions = new System.Drawing.SizeF(96f, 96f);
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
        this.Name = StringLookup.GetString(-766053410);
        this.ResumeLayout(false);
    }
    private void OnClearButtonClick(object sender, System.EventArgs e) {
        ClearSelection();
    }
    /// <summary>
    /// Detaches from the scroll ancestor's wheel event and removes any installed message filter so
    /// it no longer runs for a disposed control. Any exception from the removal is swallowed.
    /// </summary>
    private void OnControlDisposed(object sender, System.EventArgs e) {
        if (scrollParent != null) {
            scrollParent.MouseWheel -= new System.Windows.Forms.MouseEventHandler(OnScrollParentMouseWheel);
        }
        if (outsideClickFilter != null) {
            try {
                System.Windows.Forms.Application.RemoveMessageFilter(outsideClickFilter);
            } catch {
            }
            outsideClickFilter = null;
        }
    }
    /// <summary>
    /// When the filter reports the click as on this control, the click time becomes the close time,
    /// so the same click's MouseUp on the arrow or label falls inside the 100 ms guard and does not
    /// reopen the panel. Any other outside click just cancels.
    /// </summary>
    private void OnOutsideClick(System.DateTime time, bool onControl) {
        if (onControl) {
            lastCloseTime = time;
            CancelDropdown();
        }
        if (!onControl) {
            CancelDropdown();
        }
    }
    /// <summary>
    /// Filter used by OnSearchTextChanged. FilterText comes from TextBox.Text, which returns an
    /// empty string rather than null.
    /// </summary>
    private sealed class SearchFilter {
        public string FilterText;
        /// <summary>
        /// Case-insensitive substring match that lower-cases both sides using the current culture.
        /// </summary>
        internal bool MatchesFilter(DropdownItem item) {
            return item.GetText().ToLower().Contains(FilterText.ToLower());
        }
    }
}
}
