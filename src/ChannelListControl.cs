/*
 * A scrollable user control that paints channel groups and their values as text columns flowing
 * left to right, each column filling the client height before a new one starts. On every paint the
 * row list is rebuilt, from the realtime handler in live mode or from the plot log at the current
 * sample index when a log is set. Rows matching the search box are placed at the top, and rows
 * under collapsed groups are dropped. Painting records header and value hit rectangles, which
 * mouse moves use for tooltips and clicks use to toggle group collapse. A realtime handler must be
 * set before anything is drawn.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using FenleLin.ECUCom;
using FenleLin.Dialogs;

public sealed class ChannelListControl : UserControl {
    [DllImport("user32.dll", CharSet = CharSet.Auto)]
    static extern int SendMessage(IntPtr hWnd, int msg, int wParam,[MarshalAs(UnmanagedType.LPWStr)] string lParam);

    /// <summary>
    /// Brush color for group headers; channel labels and values use fixed brushes instead.
    /// </summary>
    private Color textColor;

    /// <summary>
    /// Group ids whose channel rows are hidden; each click on a header adds or removes its id.
    /// </summary>
    public List<int> collapsedGroups = new List<int>();
    /// <summary>
    /// When false in live mode, channel rows show a looked-up placeholder instead of the channel
    /// value.
    /// </summary>
    public bool isLive;

    private Font regularFont;
    private TextBox searchBox;
    /// <summary>
    /// OnPaint returns early while this is null, and BindRealtimeEvents needs it set first.
    /// </summary>
    private ECURealtimeDataHandler realtimeData = null;
    private FilePlotLogHandler plotLog = null;
    /// <summary>
    /// Sample position in the plot log; log rows are only built while it is below the log's
    /// DataLength.
    /// </summary>
    private int sampleIndex = 0;

    /// <summary>
    /// Rebuilt on each paint in content coordinates, mapping each value row's area to its channel
    /// index.
    /// </summary>
    List<KeyValuePair<Rectangle, int>> valueHitAreas = new List<KeyValuePair<Rectangle, int>>();
    /// <summary>
    /// Parallel to groupHeaderIds: entry i of one belongs to entry i of the other.
    /// </summary>
    List<Rectangle> groupHeaderRects = new List<Rectangle>();
    List<int> groupHeaderIds = new List<int>();

    List<ListRow> rows = new List<ListRow>();

    /// <summary>
    /// Widest value seen per column index, kept across paints and only grown, so columns do not
    /// shift as values change width; cleared only by ResetColumnWidths.
    /// </summary>
    List<int> columnValueWidths = new List<int>();

    private sealed class ChannelKey
    {
        public ChannelKey(string label, int group, int slot)
        {
            this.Label = label;
            this.Group = group;
            this.Slot = slot;
        }

        public string Label;
        public int Group;
        public int Slot;

    }
    /// <summary>
    /// One painted line. Index holds the group id for group rows and the channel index for channel
    /// rows; IsMatch marks the search heading and search results; X, Y and ValueWidth are filled in
    /// during paint.
    /// </summary>
    private sealed class ListRow
    {
        public ListRow(string text, string value, bool isGroup, int index, bool isMatch)
        {
            this.Text = text;
            this.Value = value;
            this.IsGroup = isGroup;
            this.Index = index;
            this.IsMatch = isMatch;
        }

        public string Text;
        public string Value;
        public bool IsGroup;
        public bool IsMatch;

        public int Index;
        public int ValueWidth;
        public int X;
        public int Y;
    }
    public ChannelListControl() {
        InitializeComponent();
        // Double-buffered user painting avoids flicker on frequent repaints, and ResizeRedraw
        // makes columns reflow when the height changes.
        this.SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.SupportsTransparentBackColor | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
        AutoScrollMinSize = new Size(0, 0);

        SetTextColor(Color.FromArgb(195, 149, 46));

        this.searchBox = new TextBox();
        this.searchBox.BorderStyle = BorderStyle.FixedSingle;
        this.searchBox.BackColor = Color.DarkGray;
        this.searchBox.ForeColor = Color.Black;
        // The search box sits at the top-left, and the first column of rows starts just below its
        // Bottom.
        this.Controls.Add(this.searchBox);
        this.searchBox.TextChanged += new EventHandler(OnSearchTextChanged);

        this.regularFont = new Font(this.Font, FontStyle.Regular);
    }


    public Color GetTextColor() => this.textColor;

    public void SetTextColor(Color color) => this.textColor = color;
    /// <summary>
    /// Filtering happens inside OnPaint, so a repaint is all a text change needs.
    /// </summary>
    private void OnSearchTextChanged(object sender, EventArgs e) {
        this.RequestRedraw();
    }


    protected override void OnLoad(EventArgs e) {
        base.OnLoad(e);

        // 0x1501 is the edit control's cue-banner message, setting placeholder text; it needs the
        // box's window handle, which exists by OnLoad.
        SendMessage(searchBox.Handle, 0x1501, 0, StringLookup.GetString(-765988010));
    }

    public void SetRealtimeData(ECURealtimeDataHandler handler) => this.realtimeData = handler;

    public ECURealtimeDataHandler GetRealtimeData() => this.realtimeData;

    /// <summary>
    /// Each call adds another subscription, so calling it twice repaints twice per event.
    /// </summary>
    public void BindRealtimeEvents()
    {
        this.realtimeData.UpdateEvent  += new EventHandler(OnRealtimeUpdate);
        this.realtimeData.DisconnectedEvent  += new EventHandler(OnDisconnected);
        this.realtimeData.ConnectedEvent += new EventHandler(OnConnected);
        // Availability changes only need a repaint, so they share the update handler.
        this.realtimeData.ItemAvailabilityUpdateEvent  += new EventHandler(OnRealtimeUpdate);
    }
    private void OnRealtimeUpdate(object sender, EventArgs e) {
        this.RequestRedraw();
    }
    private void OnDisconnected(object sender, EventArgs e) {
        this.isLive = false;
        this.RequestRedraw();
    }
    private void OnConnected(object sender, EventArgs e) {
        this.isLive = true;
        this.RequestRedraw();
    }

    public FilePlotLogHandler GetPlotLog() => this.plotLog;

    /// <summary>
    /// A non-null log makes OnPaint build rows from the log; passing null does not reset isLive.
    /// </summary>
    public void SetPlotLog(FilePlotLogHandler log) {
        this.plotLog = log;
        if (this.plotLog != null)
            this.isLive = true;

    }
    public void SetSampleIndex(int index) {
        this.sampleIndex = index;
        this.RequestRedraw();
    }

    public void RequestRedraw() {
        this.Invalidate();
    }

    /// <summary>
    /// Skips dev-data groups and groups with no matching items; every other group yields a header
    /// row followed by one row per channel, in the handler's order.
    /// </summary>
    void BuildLiveRows() {
        this.rows = new List<ListRow>();
        foreach (int groupId in this.realtimeData.GetGroupList(ECURealtimeDataHandler.ChannelGroupKind.GroupSortByChannelName)) {
            if (!this.realtimeData.GetGroupIsDevData(groupId)) {
                List<int> list = this.realtimeData.GetGroupMatchItemsIndexList(groupId, false, ECURealtimeDataHandler.ChannelGroupKind.GroupSortByChannelName);
                if (list.Count != 0) {
                    this.rows.Add(new ListRow(this.realtimeData.GetGroupName(groupId), string.Empty, true, groupId, false));
                    foreach (int channelIndex in list) {
                        if (this.isLive) {
                            this.rows.Add(new ListRow(this.realtimeData[channelIndex].GetFullLabel(), this.realtimeData[channelIndex].ToString(), false, channelIndex, false));
                        }
                        else {
                            this.rows.Add(new ListRow(this.realtimeData[channelIndex].GetFullLabel(), StringLookup.GetString(-765987975), false, channelIndex, false));
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Valid channels are counted first so a group header is only added when at least one of its
    /// channels is valid in the log.
    /// </summary>
    void BuildLogRows() {
        this.rows = new List<ListRow>();
        foreach (int groupId in this.realtimeData.GetGroupList(ECURealtimeDataHandler.ChannelGroupKind.GroupSortByChannelName)) {
            if (!this.realtimeData.GetGroupIsDevData(groupId)) {
                var list = this.realtimeData.GetGroupMatchItemsIndexList(groupId, true, ECURealtimeDataHandler.ChannelGroupKind.GroupSortByChannelName);
                int validCount = 0;
                foreach (int channelIndex in list) {  
                    if (plotLog.IsChValid(channelIndex))
                        validCount++;
                }
                if (list.Count != 0 & validCount != 0) {
                    this.rows.Add(new ListRow(this.realtimeData.GetGroupName(groupId), string.Empty, true, groupId, false));
                    foreach (int channelIndex in list) {                            
                        if (plotLog.IsChValid(channelIndex) == true && this.plotLog.DataLength > sampleIndex)
                            this.rows.Add(new ListRow(this.plotLog.GetChName(channelIndex), this.plotLog.GetDataValueString(channelIndex, sampleIndex), false, channelIndex, false));
                    }
                }
            }
        }
    }
    

    protected override void OnMouseMove(MouseEventArgs e) {
        base.OnMouseMove(e);
        // Hover uses the rectangles from the last paint, so it reflects what is currently drawn.
        HoverTooltip.ShowIfEnabled(this, e.Location, this.BuildTooltip(this.HitTestChannel(e.Location)), new Color?());
    }
    /// <summary>
    /// Converts a mouse point into content coordinates; scrolled 100 px right, AutoScrollPosition.X
    /// is -100, so mouse x 20 becomes content x 120. Value areas are checked before headers, and -1
    /// means nothing was hit.
    /// </summary>
    private int HitTestChannel(Point point) {          
        Point autoScrollPosition = this.AutoScrollPosition;
        Point location = new Point(point.X - autoScrollPosition.X, point.Y - autoScrollPosition.Y);
        foreach (KeyValuePair<Rectangle, int> keyValuePair in this.valueHitAreas) {
            Rectangle key = keyValuePair.Key;
            if (key.Contains(location)) {
                return keyValuePair.Value;
            }
        }
        Rectangle rectangle;
        for (int i = 0; i < this.groupHeaderRects.Count; i++) {
            rectangle = this.groupHeaderRects[i];
            if (rectangle.Contains(location)) {
                return this.groupHeaderIds[i];
            }
        }
        return -1;
    }
    /// <summary>
    /// Returns null when there is no parameter at that index or no text to show; the text comes
    /// from the parameter store, and multi-label parameters also get their display range and all
    /// labels appended.
    /// </summary>
    private MenuEntry BuildTooltip(int channelIndex) {
        EcuParameter itemInfo = this.realtimeData?[channelIndex];
        if (itemInfo == null)
            return null;
        string text;
        ParameterStore.GetInstance().TryGetTextByKey(channelIndex, ParameterStore.ParameterCategory.RTValue, out text);
        string[] valueLabels = itemInfo.GetValueLabels();
        if (valueLabels.Length > 1) {
            if (!string.IsNullOrEmpty(text)) {
                text += StringLookup.GetString(-765987981);
            }
            text += string.Format(StringLookup.GetString(-765988084), itemInfo.GetMinDisplayValue(), itemInfo.GetMaxDisplayValue());
            text = text + StringLookup.GetString(-766035404) + string.Join(StringLookup.GetString(-766035404), valueLabels);
        }
        if (string.IsNullOrEmpty(text))
            return null;
        MenuEntry tooltip = new MenuEntry();
        tooltip.SetPrimaryText(itemInfo.GetFullLabel());
        tooltip.SetSecondaryText(text);
        return tooltip;
    }
    protected override void OnPaint(PaintEventArgs e) {
        base.OnPaint(e);
        if (this.realtimeData == null)
            return;

        // Everything is drawn in content coordinates, the same space the stored hit rectangles
        // use.
        e.Graphics.TranslateTransform(AutoScrollPosition.X, AutoScrollPosition.Y);
        e.Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;


        StringFormat sf = new StringFormat(StringFormat.GenericTypographic);

        Font boldFont = new Font(this.Font, FontStyle.Bold);
        Brush brush = new SolidBrush(this.GetTextColor());

        // Rows are rebuilt from the source on every paint, so values shown always match the
        // current data.
        if (plotLog != null)
            BuildLogRows();
        else
            BuildLiveRows();


        // Search terms split on '|' and match case-insensitively as substrings, any term
        // sufficing; "rpm|temp" matches labels containing either. Matches are copied, so each also
        // stays in its own group.
        var toAdd = new List<ListRow>();
        if (searchBox.Text != string.Empty) {
            var searchHeading = new ListRow(StringLookup.GetString(-765988062), string.Empty, true, 0, true);
            toAdd.Add(searchHeading);
            string[] texts = searchBox.Text.ToLowerInvariant().Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
            // Walking backwards lists matches in reverse row order under the search heading.
            for (int i = rows.Count - 1; i >= 0; i--) {
                if (rows[i].IsGroup == false) {
                    var s = rows[i].Text.ToLowerInvariant();
                    if (texts.Any(term => s.Contains(term))) {
                        var match = new ListRow(rows[i].Text, rows[i].Value, rows[i].IsGroup, rows[i].Index, true);
                        toAdd.Add(match);
                    }
                }
            }
        }
        // The heading and matches go in front of all groups, so they always occupy the top of the
        // first column.
        rows.InsertRange(0, toAdd);

        var shownRows = new List<ListRow>();
        bool lastGroupToFix = false;
        for (int i = 0; i < rows.Count; i++) {
            // An expanded group or the search heading hides nothing after it; a collapsed group
            // sets lastGroupToFix so the channel rows that follow are dropped until the next group
            // row.
            if ((rows[i].IsGroup == true && collapsedGroups.Contains(rows[i].Index)) || (rows[i].IsGroup == true && rows[i].IsMatch)) {                    
                // The prefix is added once per paint, which is safe because rows are new objects
                // each time.
                if (!rows[i].IsMatch)
                    rows[i].Text = StringLookup.GetString(-765988041) + rows[i].Text;
                lastGroupToFix = !rows[i].IsMatch;

            } else if (rows[i].IsGroup == true) {
                rows[i].Text = StringLookup.GetString(-765987904) + rows[i].Text;
                lastGroupToFix = false;
            }

            if (rows[i].IsGroup == true || !lastGroupToFix) {
                shownRows.Add(rows[i]);
            }
        }

        rows = shownRows;

       
        // The uptime clock was the other version's main window's; main.Main has none, so this
        // stays 0.
        double uptime = 0;

        // Only the first column starts below the search box; later columns reset y to 0.
        int y = this.searchBox.Bottom + 4;
        int x = 0;
        int headerWidth = 0;
        int labelWidth = 0;
        int columnIndex = 0;
        bool columnFull = false;

        List<ListRow> columnRows = new List<ListRow>();
        this.groupHeaderRects.Clear();
        this.valueHitAreas.Clear();
        this.groupHeaderIds.Clear();
        for (int i = 0; i < this.rows.Count; i++) {
            ListRow row = this.rows[i];
            if (row.IsGroup == true) {
                string text = row.Text;
                SizeF headerSize = e.Graphics.MeasureString(text, boldFont, new Point(0, 0), sf);
                if ((int)headerSize.Width > headerWidth) {
                    headerWidth = (int)headerSize.Width;
                }
                e.Graphics.DrawString(text, boldFont, brush, (float)x, (float)y, sf);
                Rectangle headerRect = new Rectangle(x, y, (int)headerSize.Width, (int)headerSize.Height);
                this.groupHeaderRects.Add(headerRect);
                this.groupHeaderIds.Add(row.Index);
                y += (int)headerSize.Height;

                // A column closes when another line of this height would not fit; with a client
                // height of 400 and 16 px lines, that happens once y reaches 384.
                if (y >= base.ClientRectangle.Height - (int)headerSize.Height)
                    columnFull = true;


            } else {
                string label = row.Text;
                Brush labelBrush = Brushes.White;
                if (row.IsMatch) {
                    labelBrush = Brushes.Beige;
                }
                // Channel labels are indented 15 px from the column's left edge.
                int labelX = x + 15;
                SizeF labelSize = e.Graphics.MeasureString(label, base.Font, new Point(0, 0), sf);
                e.Graphics.DrawString(label, base.Font, labelBrush, (float)labelX, (float)y, sf);
                if ((int)labelSize.Width > labelWidth) {
                    labelWidth = (int)labelSize.Width;
                }
                // Position is saved so the value can be drawn later, once the column's widest
                // label is known.
                row.X = x;
                row.Y = y;
                columnRows.Add(row);
                y += (int)labelSize.Height;

                if (y >= base.ClientRectangle.Height - (int)labelSize.Height)
                    columnFull = true;
            }

            // Values are drawn only when a column closes, because their x position depends on the
            // widest label in that column (labelWidth).
            if (columnFull || this.rows.Count - 1 == i) {
                int valueWidth = 0;
                foreach (ListRow columnRow in columnRows) {
                    Brush valueBrush = Brushes.White;
                    Font font = this.Font;
                    if (columnRow.IsMatch) {
                        valueBrush = Brushes.Beige;
                    }

                    // The threshold is compared with the parent form's uptime in seconds, so a
                    // value stays green for about 2 s after it changes; with uptime 0 (main.Main
                    // keeps no uptime clock), log mode never highlights.
                    var changeThreshold = realtimeData[columnRow.Index].GetChangeThreshold();

                    if (changeThreshold + 2 > uptime && plotLog == null) {
                        valueBrush = new SolidBrush(Color.FromArgb(46, 195, 75));
                    }

                    // Values start 25 px past the column x plus the widest label, so 10 px after
                    // it; with x 0 and labelWidth 120, valueX is 145.
                    int valueX = columnRow.X + labelWidth + 25;
                    SizeF valueSize = e.Graphics.MeasureString(columnRow.Value, font, new Point(0, 0), sf);
                    e.Graphics.DrawString(columnRow.Value, font, valueBrush, (float)valueX, (float)columnRow.Y, sf);
                    Rectangle valueRect = new Rectangle(valueX, columnRow.Y, (int)Math.Ceiling(valueSize.Width), (int)Math.Ceiling(valueSize.Height));
                    // The hit area runs from the row's left edge to the end of the value, so
                    // hovering the label also selects the channel.
                    Rectangle hitRect = Rectangle.Union(new Rectangle(columnRow.X, columnRow.Y, valueX - columnRow.X, valueRect.Height), valueRect);
                    this.valueHitAreas.Add(new KeyValuePair<Rectangle, int>(hitRect, columnRow.Index));
                    if ((int)valueSize.Width > columnRow.ValueWidth) {
                        columnRow.ValueWidth = (int)valueSize.Width;
                    }
                    if (columnRow.ValueWidth > valueWidth) {
                        valueWidth = columnRow.ValueWidth;
                    }
                }
                columnRows.Clear();
                // Stored widths only grow: a stored 60 stays 60 when this paint measures 48.
                if (this.columnValueWidths.Count > columnIndex) {
                    if (valueWidth > this.columnValueWidths[columnIndex]) {
                        this.columnValueWidths[columnIndex] = valueWidth;
                    }
                }
                else {
                    this.columnValueWidths.Add(valueWidth);
                }
                // Column width covers labels, the stored value width and a 25 px gap, but never
                // less than its widest header; label 120, value 60 gives 205, a 230 header makes
                // it 230, and the next column starts 15 px further, at x 245.
                int columnWidth = labelWidth + this.columnValueWidths[columnIndex] + 25;
                if (headerWidth > columnWidth) {
                    columnWidth = headerWidth;
                }
                columnIndex++;
                y = 0;
                x += columnWidth + 15;
                labelWidth = 0;
                headerWidth = 0;
                columnFull = false;
                // After the last row the total width becomes the scroll size, giving horizontal
                // scrolling only; an empty row list leaves it unchanged.
                if (this.rows.Count - 1 == i) {
                    this.AutoScrollMinSize = new Size(x, 0);
                }
            }
        }

        sf.Dispose();
        boldFont.Dispose();
        brush.Dispose();
    }
    /// <summary>
    /// Lets stored column widths shrink again after collapsing changes what each column holds.
    /// </summary>
    private void ResetColumnWidths() {
        this.columnValueWidths.Clear();
    }
    /// <summary>
    /// Returning the current position keeps the view from jumping when a child control, such as the
    /// search box, takes focus.
    /// </summary>
    protected override Point ScrollToControl(Control activeControl) {
        return AutoScrollPosition;
    }
    /// <summary>
    /// Uses the same scroll-to-content conversion as HitTestChannel, but only header rectangles
    /// respond; a click toggles that group, clears stored widths and repaints.
    /// </summary>
    protected override void OnMouseClick(MouseEventArgs e) {
        base.OnMouseClick(e);
        Point location = e.Location;
        Point autoScrollPosition = this.AutoScrollPosition;
        Point paintLocation = new Point(location.X - autoScrollPosition.X, location.Y - autoScrollPosition.Y);
        for (int i = 0; i < this.groupHeaderRects.Count; i++) {
            Rectangle rectangle = this.groupHeaderRects[i];
            if (rectangle.Contains(paintLocation)) {
                int groupId = this.groupHeaderIds[i];
                if (collapsedGroups.Contains(groupId)) {
                    this.collapsedGroups.Remove(groupId);
                }
                else {
                    this.collapsedGroups.Add(groupId);
                }
                this.ResetColumnWidths();
                this.Invalidate();
                return;
            }
        }
    }
    protected override void Dispose(bool disposing) {
        if (disposing && this.components != null)
            this.components.Dispose();

        base.Dispose(disposing);
    }
    private IContainer components = null;
    /// <summary>
    /// Sets font-based scaling and gives the control a looked-up name.
    /// </summary>
    private void InitializeComponent() {
        this.AutoScaleMode = AutoScaleMode.Font;
        this.Name = StringLookup.GetString(-765987879);
    }
}
