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

    private Color textColor;

    public List<int> collapsedGroups = new List<int>();
    public bool isLive;

    private Font regularFont;
    private TextBox searchBox;
    private ECURealtimeDataHandler realtimeData = null;
    private FilePlotLogHandler plotLog = null;
    private int sampleIndex = 0;

    List<KeyValuePair<Rectangle, int>> valueHitAreas = new List<KeyValuePair<Rectangle, int>>();
    List<Rectangle> groupHeaderRects = new List<Rectangle>();
    List<int> groupHeaderIds = new List<int>();

    List<ListRow> rows = new List<ListRow>();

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
        this.SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.SupportsTransparentBackColor | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
        AutoScrollMinSize = new Size(0, 0);

        SetTextColor(Color.FromArgb(195, 149, 46));

        this.searchBox = new TextBox();
        this.searchBox.BorderStyle = BorderStyle.FixedSingle;
        this.searchBox.BackColor = Color.DarkGray;
        this.searchBox.ForeColor = Color.Black;
        this.Controls.Add(this.searchBox);
        this.searchBox.TextChanged += new EventHandler(OnSearchTextChanged);

        this.regularFont = new Font(this.Font, FontStyle.Regular);
    }


    public Color GetTextColor() => this.textColor;

    public void SetTextColor(Color color) => this.textColor = color;
    private void OnSearchTextChanged(object sender, EventArgs e) {
        this.RequestRedraw();
    }


    protected override void OnLoad(EventArgs e) {
        base.OnLoad(e);

        // 0x1501 sets the edit control's cue banner, the grey hint shown while the box is empty;
        // it needs the handle, so it runs on load.
        SendMessage(searchBox.Handle, 0x1501, 0, StringLookup.GetString(-765988010));
    }

    public void SetRealtimeData(ECURealtimeDataHandler handler) => this.realtimeData = handler;

    public ECURealtimeDataHandler GetRealtimeData() => this.realtimeData;

    public void BindRealtimeEvents()
    {
        this.realtimeData.UpdateEvent  += new EventHandler(OnRealtimeUpdate);
        this.realtimeData.DisconnectedEvent  += new EventHandler(OnDisconnected);
        this.realtimeData.ConnectedEvent += new EventHandler(OnConnected);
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
    /// Setting a log marks the panel live, so if the log is cleared later, live values show until a
    /// disconnect.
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
                        // Channels are skipped if the sample index is past the log's data length,
                        // and a group can then show a header with no rows.
                        if (plotLog.IsChValid(channelIndex) == true && this.plotLog.DataLength > sampleIndex)
                            this.rows.Add(new ListRow(this.plotLog.GetChName(channelIndex), this.plotLog.GetDataValueString(channelIndex, sampleIndex), false, channelIndex, false));
                    }
                }
            }
        }
    }
    

    protected override void OnMouseMove(MouseEventArgs e) {
        base.OnMouseMove(e);
        HoverTooltip.ShowIfEnabled(this, e.Location, this.BuildTooltip(this.HitTestChannel(e.Location)), new Color?());
    }
    /// <summary>
    /// Coordinates are shifted by AutoScrollPosition, which is negative while scrolled, to match
    /// the translated paint space; channel areas are checked before group headers, and -1 means
    /// nothing was hit.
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
    private MenuEntry BuildTooltip(int channelIndex) {
        // A group id from a header hit is also used as a channel index here, so a header may show
        // the tooltip of the channel with the same number.
        EcuParameter itemInfo = this.realtimeData?[channelIndex];
        if (itemInfo == null)
            return null;
        string text;
        ParameterStore.GetInstance().TryGetTextByKey(channelIndex, ParameterStore.ParameterCategory.RTValue, out text);
        string[] array = itemInfo.GetValueLabels();
        // The range and value labels are appended only for channels with more than one value
        // label.
        if (array.Length > 1) {
            if (!string.IsNullOrEmpty(text)) {
                text += StringLookup.GetString(-765987981);
            }
            text += string.Format(StringLookup.GetString(-765988084), itemInfo.GetMinDisplayValue(), itemInfo.GetMaxDisplayValue());
            text = text + StringLookup.GetString(-766035404) + string.Join(StringLookup.GetString(-766035404), array);
        }
        if (string.IsNullOrEmpty(text))
            return null;
        MenuEntry uo = new MenuEntry();
        uo.SetPrimaryText(itemInfo.GetFullLabel());
        uo.SetSecondaryText(text);
        return uo;
    }
    protected override void OnPaint(PaintEventArgs e) {
        base.OnPaint(e);
        if (this.realtimeData == null)
            return;

        e.Graphics.TranslateTransform(AutoScrollPosition.X, AutoScrollPosition.Y);
        e.Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;


        StringFormat sf = new StringFormat(StringFormat.GenericTypographic);

        Font boldFont = new Font(this.Font, FontStyle.Bold);
        Brush brush = new SolidBrush(this.GetTextColor());

        if (plotLog != null)
            BuildLogRows();
        else
            BuildLiveRows();


        var toAdd = new List<ListRow>();
        // Search terms are split on '|' and compared lowercased, so "rpm|temp" matches either
        // term; empty pieces are dropped, and a text of only bars gives no terms and therefore
        // only the heading row.
        if (searchBox.Text != string.Empty) {
            var ifd = new ListRow(StringLookup.GetString(-765988062), string.Empty, true, 0, true);
            toAdd.Add(ifd);
            string[] texts = searchBox.Text.ToLowerInvariant().Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
            // Scanning backwards puts the matches in reverse row order under the search heading,
            // and the copies are flagged IsMatch so they draw in beige and are never hidden by a
            // collapsed group.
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
        // Matches go before all groups so the search result list is always the first column.
        rows.InsertRange(0, toAdd);

        var newGnd = new List<ListRow>();
        bool lastGroupToFix = false;
        for (int i = 0; i < rows.Count; i++) {
            // An expanded group or the search heading hides nothing after it; a collapsed group
            // sets lastGroupToFix so the channel rows that follow are dropped until the next group
            // row.
            if ((rows[i].IsGroup == true && collapsedGroups.Contains(rows[i].Index)) || (rows[i].IsGroup == true && rows[i].IsMatch)) {                    
                if (!rows[i].IsMatch)
                    rows[i].Text = StringLookup.GetString(-765988041) + rows[i].Text;
                lastGroupToFix = !rows[i].IsMatch;

            } else if (rows[i].IsGroup == true) {
                rows[i].Text = StringLookup.GetString(-765987904) + rows[i].Text;
                lastGroupToFix = false;
            }

            // Group rows always survive; channel rows survive only under a non-hiding group or
            // before any group, which keeps the prefixed search matches.
            if (rows[i].IsGroup == true || !lastGroupToFix) {
                newGnd.Add(rows[i]);
            }
        }

        rows = newGnd;

       
        // The uptime clock was the other version's main window's; main.Main has none, so this
        // stays 0.
        double ccr = 0;

        // Only the first column starts below the search box; later columns restart at y = 0 when
        // the column closes.
        int y = this.searchBox.Bottom + 4;
        int x = 0;
        int num = 0;
        int labelWidth = 0;
        int columnIndex = 0;
        bool flag = false;

        List<ListRow> list = new List<ListRow>();
        this.groupHeaderRects.Clear();
        this.valueHitAreas.Clear();
        this.groupHeaderIds.Clear();
        for (int i = 0; i < this.rows.Count; i++) {
            ListRow pv = this.rows[i];
            if (pv.IsGroup == true) {
                string text = pv.Text;
                SizeF sizeF = e.Graphics.MeasureString(text, boldFont, new Point(0, 0), sf);
                if ((int)sizeF.Width > num) {
                    num = (int)sizeF.Width;
                }
                e.Graphics.DrawString(text, boldFont, brush, (float)x, (float)y, sf);
                Rectangle item = new Rectangle(x, y, (int)sizeF.Width, (int)sizeF.Height);
                this.groupHeaderRects.Add(item);
                this.groupHeaderIds.Add(pv.Index);
                y += (int)sizeF.Height;

                // A column closes once the next row of the same height would no longer fit in the
                // client height, so every column ends with a row that still fits.
                if (y >= base.ClientRectangle.Height - (int)sizeF.Height)
                    flag = true;


            } else {
                string label = pv.Text;
                Brush solidBrush = Brushes.White;
                if (pv.IsMatch) {
                    solidBrush = Brushes.Beige;
                }
                int labelX = x + 15;
                SizeF sizeF2 = e.Graphics.MeasureString(label, base.Font, new Point(0, 0), sf);
                e.Graphics.DrawString(label, base.Font, solidBrush, (float)labelX, (float)y, sf);
                if ((int)sizeF2.Width > labelWidth) {
                    labelWidth = (int)sizeF2.Width;
                }
                pv.X = x;
                pv.Y = y;
                list.Add(pv);
                y += (int)sizeF2.Height;

                if (y >= base.ClientRectangle.Height - (int)sizeF2.Height)
                    flag = true;
            }

            // Values are drawn only when a column closes, because their x position depends on the
            // widest label in that column (labelWidth).
            if (flag || this.rows.Count - 1 == i) {
                int y2 = 0;
                foreach (ListRow pv2 in list) {
                    Brush valueBrush = Brushes.White;
                    Font font = this.Font;
                    if (pv2.IsMatch) {
                        valueBrush = Brushes.Beige;
                    }

                    // The threshold is compared with the parent form's uptime in seconds, so a
                    // value stays green for about 2 s after it changes; with uptime 0 (main.Main
                    // keeps no uptime clock), log mode never highlights.
                    var cc = realtimeData[pv2.Index].GetChangeThreshold();

                    if (cc + 2 > ccr && plotLog == null) {
                        valueBrush = new SolidBrush(Color.FromArgb(46, 195, 75));
                    }

                    // Values start 25 px after the widest label, counted from the column's left
                    // edge; with x = 0 and a widest label of 120, values go at 145.
                    int valueX = pv2.X + labelWidth + 25;
                    SizeF sizeF3 = e.Graphics.MeasureString(pv2.Value, font, new Point(0, 0), sf);
                    e.Graphics.DrawString(pv2.Value, font, valueBrush, (float)valueX, (float)pv2.Y, sf);
                    Rectangle valueRect = new Rectangle(valueX, pv2.Y, (int)Math.Ceiling(sizeF3.Width), (int)Math.Ceiling(sizeF3.Height));
                    // The hit area spans from the label start through the value, so hovering over
                    // either text finds the channel.
                    Rectangle hitRect = Rectangle.Union(new Rectangle(pv2.X, pv2.Y, valueX - pv2.X, valueRect.Height), valueRect);
                    this.valueHitAreas.Add(new KeyValuePair<Rectangle, int>(hitRect, pv2.Index));
                    if ((int)sizeF3.Width > pv2.ValueWidth) {
                        pv2.ValueWidth = (int)sizeF3.Width;
                    }
                    if (pv2.ValueWidth > y2) {
                        y2 = pv2.ValueWidth;
                    }
                }
                list.Clear();
                // Column value widths only grow across repaints, which stops columns from
                // jittering as values change length; they are reset only when a group is toggled.
                if (this.columnValueWidths.Count > columnIndex) {
                    if (y2 > this.columnValueWidths[columnIndex]) {
                        this.columnValueWidths[columnIndex] = y2;
                    }
                }
                else {
                    this.columnValueWidths.Add(y2);
                }
                // The column width is the label width, the value width and the gap, or the widest
                // group header if that is larger; for example, 120 + 40 + 25 = 185, and the next
                // column starts 15 px further at x = 200.
                int columnWidth = labelWidth + this.columnValueWidths[columnIndex] + 25;
                if (num > columnWidth) {
                    columnWidth = num;
                }
                columnIndex++;
                y = 0;
                x += columnWidth + 15;
                labelWidth = 0;
                num = 0;
                flag = false;
                if (this.rows.Count - 1 == i) {
                    // Only the width drives auto scrolling, so the panel scrolls horizontally
                    // through the columns and never vertically.
                    this.AutoScrollMinSize = new Size(x, 0);
                }
            }
        }

        sf.Dispose();
        boldFont.Dispose();
        brush.Dispose();
    }
    private void ResetColumnWidths() {
        this.columnValueWidths.Clear();
    }
    /// <summary>
    /// Returning the current position stops the panel from scrolling to the search box when it
    /// takes focus.
    /// </summary>
    protected override Point ScrollToControl(Control activeControl) {
        return AutoScrollPosition;
    }
    protected override void OnMouseClick(MouseEventArgs e) {
        base.OnMouseClick(e);
        Point location = e.Location;
        Point autoScrollPosition = this.AutoScrollPosition;
        Point location2 = new Point(location.X - autoScrollPosition.X, location.Y - autoScrollPosition.Y);
        for (int i = 0; i < this.groupHeaderRects.Count; i++) {
            Rectangle rectangle = this.groupHeaderRects[i];
            if (rectangle.Contains(location2)) {
                int p2 = this.groupHeaderIds[i];
                if (collapsedGroups.Contains(p2)) {
                    this.collapsedGroups.Remove(p2);
                }
                else {
                    this.collapsedGroups.Add(p2);
                }
                // Collapsing changes which rows go in each column, so the stored widths from the
                // old layout would no longer apply.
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
    private void InitializeComponent() {
        this.AutoScaleMode = AutoScaleMode.Font;
        this.Name = StringLookup.GetString(-765987879);
    }
}
