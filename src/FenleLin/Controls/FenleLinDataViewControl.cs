/*
 * A WinForms control that paints ECU data as group headers followed by name and value rows, laid
 * out in columns that fill the control's height and scroll sideways. Data comes from a loaded log
 * at a chosen frame when a log handler is set, and otherwise from the live data handler. Redraw
 * only invalidates, so each OnPaint rebuilds the rows: it prepends matches for the filter box,
 * drops rows under collapsed headers, then lays out the columns. Header rectangles recorded during
 * painting let OnMouseClick toggle groups in expandedGroups. RtDataHandler must be set in both
 * modes, because group lists always come from it.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Collections.Generic;
using FenleLin.ECUCom;
using FenleLin.Dialogs;
using FenleLin;
using System.Runtime.InteropServices;

namespace FenleLin.Controls
{
    public class FenleLinDataViewControl : UserControl
    {
        /// <summary>
        /// Win32 SendMessage, used only to send EM_SETCUEBANNER so the filter box shows placeholder
        /// text while it is empty.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        private static extern int SendMessage(IntPtr hWnd, int msg, int wParam, [MarshalAs(UnmanagedType.LPWStr)]string lParam);
        private const int EM_SETCUEBANNER = 0x1501;

        public Color GroupHeaderColor { get; set; }

        Font BoldFont = null;

        /// <summary>
        /// Group indexes whose headers are drawn expanded; a group not listed is collapsed, so
        /// every group starts collapsed, and header clicks add or remove entries.
        /// </summary>
        public List<int> expandedGroups = new List<int>();

        TextBox textBoxFilter;

        public FenleLinDataViewControl()
        {
            InitializeComponent();

            // The control paints everything itself in OnPaint, double-buffered; ResizeRedraw
            // repaints on resize so the columns reflow to the new height.
            SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.SupportsTransparentBackColor | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
            // OnPaint sets the width after laying out the last column, which gives horizontal
            // scrolling; the height stays 0, so there is no vertical scroll.
            AutoScrollMinSize = new Size(0, 0);

            this.GroupHeaderColor = Color.FromArgb(195,149,46);

            textBoxFilter = new TextBox();
            textBoxFilter.BorderStyle = BorderStyle.FixedSingle;
            textBoxFilter.BackColor = Color.DarkGray;
            textBoxFilter.ForeColor = Color.Black;
            Controls.Add(textBoxFilter);
            // Each keystroke repaints, and the paint reruns the search.
            textBoxFilter.TextChanged += TextBoxFilter_TextChanged;

            BoldFont = new Font(this.Font, FontStyle.Regular);
        }

        void TextBoxFilter_TextChanged(object sender, EventArgs e)
        {
            Redraw();
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // The cue banner needs a window handle, so it is set here; reading Handle creates it
            // if needed.
            SendMessage(textBoxFilter.Handle, EM_SETCUEBANNER, 0, "search value");
        }

        #region Real-time data
        /// <summary>
        /// In live mode a false value shows "---" in place of each value; the connect and
        /// disconnect events switch it, and assigning a log handler sets it.
        /// </summary>
        public bool Connected = false;
        ECURealtimeDataHandler rtDataHandler;

        public ECURealtimeDataHandler RtDataHandler
        {
            get
            {
                return rtDataHandler;
            }
            set
            {
                rtDataHandler = value;
            }
        }

        /// <summary>
        /// Call only after RtDataHandler is set; each call adds another set of subscriptions.
        /// </summary>
        public void ConnectRtEvent()
        {
            rtDataHandler.UpdateEvent += NewRTData;
            rtDataHandler.DisconnectedEvent += RTDataDisconnect;
            rtDataHandler.ConnectedEvent += RTDataConnect;
            // Availability changes go to the same repaint handler as new data, since each paint
            // rebuilds the item list.
            rtDataHandler.ItemAvailabilityUpdateEvent += NewRTData;
        }

        void NewRTData(object sender, EventArgs eArgs)
        {
            this.Redraw();
        }

        void RTDataDisconnect(object sender, EventArgs eArgs)
        {
            Connected = false;
            this.Redraw();
        }

        void RTDataConnect(object sender, EventArgs eArgs)
        {
            Connected = true;
            this.Redraw();
        }
        #endregion

        #region log data
        FilePlotLogHandler fileDataLogHandler;
        /// <summary>
        /// A non-null log handler switches OnPaint to log mode; setting null returns to live data
        /// but leaves Connected as it was.
        /// </summary>
        public FilePlotLogHandler FileDataLogHandler
        {
            get
            {
                return fileDataLogHandler;
            }
            set
            {
                fileDataLogHandler = value;
                if (fileDataLogHandler == null)
                    return;
                Connected = true;
            }
        }

        int logFrameToShow = 0;
        /// <summary>
        /// The frame index read in log mode; when it is not below DataLength, headers are still
        /// drawn but no item rows.
        /// </summary>
        public void SetLogFrameToDisplayAndUpdate(int logFrameToShow_)
        {
            logFrameToShow = logFrameToShow_;

            Redraw();
        }
        #endregion

        public void Redraw()
        {
            this.Invalidate();
        }

        /// <summary>
        /// One painted row. Index holds the group index for headers and the item index otherwise;
        /// xPos and yPos are filled in during layout so the value can be painted once its column is
        /// finished.
        /// </summary>
        private class ItemToDraw
        {
            public string Text;
            public string Value;
            public bool IsHeader;
            public bool IsSearchResult;
            public int Index;
            public int xPos;
            public int yPos;
            public int maxTextWidth = 0;
            public ItemToDraw(string Text_, string Value_, bool isHeader_, int index_, bool isSearchResult_)
            {
                Text = Text_;
                Value = Value_;
                IsHeader = isHeader_;
                Index = index_;
                IsSearchResult = isSearchResult_;
            }
        }

        private class TextDrawBuffer
        {
            public string Text;
            public int xPos;
            public int yPos;
            public TextDrawBuffer(string _Text, int _xPos, int _yPos)
            {
                Text = _Text;
                xPos = _xPos;
                yPos = _yPos;
            }
        }

        List<ItemToDraw> itemsToDraw;

        /// <summary>
        /// Builds headers and items in sorted group order, skipping groups flagged as dev data and
        /// groups with no matching items.
        /// </summary>
        private void CreateListOfItemsToDrawFromRTData()
        {
            itemsToDraw = new List<ItemToDraw>();
            List<int> groups = rtDataHandler.GetGroupList(ECURealtimeDataHandler.SortMethod.SORTED);
            foreach (int group in groups)
            {
                if (!rtDataHandler.GetGroupIsDevData(group))
                {
                    List<int> GroupItems = rtDataHandler.GetGroupMatchItemsIndexList(group, false, ECURealtimeDataHandler.SortMethod.SORTED);
                    if (GroupItems.Count != 0)
                    {
                        itemsToDraw.Add(new ItemToDraw(rtDataHandler.GetGroupName(group), "", true, group, false));
                        foreach (int i in GroupItems)
                        {
                            if (Connected)
                            {
                                itemsToDraw.Add(new ItemToDraw(rtDataHandler[i].Name, rtDataHandler[i].ToString(), false, i, false));
                            }
                            else
                            {
                                itemsToDraw.Add(new ItemToDraw(rtDataHandler[i].Name, "---", false, i, false));
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// In log mode a group's header is added only if at least one of its items is a valid
        /// channel in the log. Names and values come from the log handler for the chosen frame.
        /// </summary>
        private void CreateListOfItemsToDrawFromLogHandler()
        {
            itemsToDraw = new List<ItemToDraw>();
            List<int> groups = rtDataHandler.GetGroupList(ECURealtimeDataHandler.SortMethod.SORTED);
            foreach (int group in groups)
            {
                if (rtDataHandler.GetGroupIsDevData(group))
                    continue;

                List<int> GroupItems = rtDataHandler.GetGroupMatchItemsIndexList(group, true, ECURealtimeDataHandler.SortMethod.SORTED);
                int numValidDataItems = 0;
                foreach (int i in GroupItems)
                {
                    if (fileDataLogHandler.IsChValid(i) == true)
                    {
                        numValidDataItems++;
                    }
                }

                if (GroupItems.Count != 0 && numValidDataItems != 0)
                {
                    itemsToDraw.Add(new ItemToDraw(rtDataHandler.GetGroupName(group), "", true, group, false));
                    foreach (int i in GroupItems)
                    {
                        if (fileDataLogHandler.IsChValid(i) == true && fileDataLogHandler.DataLength > logFrameToShow)
                        {
                            itemsToDraw.Add(new ItemToDraw(fileDataLogHandler.GetChName(i), fileDataLogHandler.GetDataValueString(i, logFrameToShow), false, i, false));
                        }
                    }
                }
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            if (rtDataHandler == null)
                return;

            // Scrolled offsets are negative, so everything below is laid out in content
            // coordinates; OnMouseClick applies the reverse shift.
            e.Graphics.TranslateTransform(AutoScrollPosition.X, AutoScrollPosition.Y);
            e.Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
            // GenericTypographic gives unpadded measurements, so measured widths match the drawn
            // text.
            StringFormat SF = new StringFormat(StringFormat.GenericTypographic);
            Font boldFont = new Font(this.Font, FontStyle.Bold);
            Brush groupHeaderBrush = new SolidBrush(this.GroupHeaderColor);

            if (fileDataLogHandler != null)
                CreateListOfItemsToDrawFromLogHandler();
            else
                CreateListOfItemsToDrawFromRTData();

            //filter if needed
            List<ItemToDraw> searchItemsToDraw = new List<ItemToDraw>();
            if (textBoxFilter.Text != "")
            {
                // This header is marked as a search result, so the expand check always treats it
                // as open.
                ItemToDraw header = new ItemToDraw("Search Results", "", true, 0, true);
                searchItemsToDraw.Add(header);

                string lowerText = textBoxFilter.Text.ToLowerInvariant();
                // Walks the list backwards, so matches appear in reverse order: if items A then B
                // contain the text, the results show B then A. Header names are never matched.
                // Copies are flagged as search results so they draw in beige.
                for (int k = itemsToDraw.Count - 1; k >= 0; k--)
                {
                    if (itemsToDraw[k].Text.ToLowerInvariant().Contains(lowerText) == true)
                    {
                        if (itemsToDraw[k].IsHeader == false)
                        {
                            ItemToDraw item = new ItemToDraw(itemsToDraw[k].Text, itemsToDraw[k].Value, itemsToDraw[k].IsHeader, itemsToDraw[k].Index, true);
                            searchItemsToDraw.Add(item);
                        }
                    }
                }
            }
            itemsToDraw.InsertRange(0, searchItemsToDraw);

            //check for expand
            List<ItemToDraw> collapsedList = new List<ItemToDraw>();
            // Carries the state of the most recent header: rows after a collapsed header are
            // dropped until the next open header.
            bool setcollapsed = false;
            for (int k = 0; k < itemsToDraw.Count; k++)
            {
                // && binds tighter than ||, so this reads (header and expanded) or (header and
                // search result).
                if (itemsToDraw[k].IsHeader && expandedGroups.Contains(itemsToDraw[k].Index) || itemsToDraw[k].IsHeader == true && itemsToDraw[k].IsSearchResult == true)
                {
                    // The list is rebuilt on each paint, so the "- " and "+ " prefixes never pile
                    // up.
                    if(itemsToDraw[k].IsSearchResult == false)
                        itemsToDraw[k].Text = "- " + itemsToDraw[k].Text;
                    setcollapsed = false;
                }
                else
                {
                    if (itemsToDraw[k].IsHeader)
                    {
                        itemsToDraw[k].Text = "+ " + itemsToDraw[k].Text;
                        setcollapsed = true;
                    }
                }

                if (itemsToDraw[k].IsHeader || !setcollapsed)
                {
                    collapsedList.Add(itemsToDraw[k]);
                }
            }

            itemsToDraw = collapsedList;

            double runTimerSeconds = 0;
            // The parent form's elapsed time is used to highlight fresh values; under any other
            // parent it stays 0.
            main.Main runTimerParent = this.ParentForm as main.Main;
            if (runTimerParent != null)
                runTimerSeconds = runTimerParent.TimeSinceStart.Elapsed.TotalSeconds;

            // maxHeaderWidth tracks the widest item name in the current column and
            // maxColumnHeaderWidth the widest group header.
            int xPos = 0;
            // Only the first column starts below the filter box; later columns restart at y 0.
            int yPos = textBoxFilter.Bottom + 4;
            int maxHeaderWidth = 0;
            int maxContentWidth = 0;
            int maxColumnHeaderWidth = 0;
            int indexColumnWidths = 0;
            bool needsNewColumn = false;

            List<ItemToDraw> itemsToDrawInCol = new List<ItemToDraw>();

            // Cleared so the hit rectangles match exactly what this paint draws.
            hitTestRectList.Clear();
            hitTestIndexList.Clear();

            for (int k = 0; k < itemsToDraw.Count; k++)
            {
                ItemToDraw item = itemsToDraw[k];
                if (item.IsHeader)
                {
                    string drawText = item.Text;
                    SizeF size = e.Graphics.MeasureString(drawText, boldFont, new Point(0, 0), SF);
                    if ((int)size.Width > maxColumnHeaderWidth)
                    {
                        maxColumnHeaderWidth = (int)size.Width;
                    }

                    e.Graphics.DrawString(drawText, boldFont, groupHeaderBrush, xPos, yPos, SF);

                    // Stored in content coordinates, next to the group index it toggles.
                    Rectangle rect = new Rectangle(xPos, yPos, (int)size.Width, (int)size.Height);
                    hitTestRectList.Add(rect);
                    hitTestIndexList.Add(item.Index);

                    yPos += (int)size.Height;

                    // Breaks the column once another row of this height would not fit: with a
                    // height of 400 and rows 15 high, a new column starts once yPos reaches 385.
                    if (yPos >= (this.ClientRectangle.Height - (int)size.Height))
                    {
                        needsNewColumn = true;
                    }
                }
                else
                {
                    string drawText = item.Text;
                    Brush textBrush = System.Drawing.Brushes.White;
                    if (item.IsSearchResult)
                        textBrush = System.Drawing.Brushes.Beige;

                    SizeF size = e.Graphics.MeasureString(drawText, this.Font, new Point(0, 0), SF);
                    // Names are indented 15 px; values are painted later because their x depends
                    // on the widest name in the column.
                    e.Graphics.DrawString(drawText, this.Font, textBrush, xPos + 15, yPos, SF);

                    if ((int)size.Width > maxHeaderWidth)
                    {
                        maxHeaderWidth = (int)size.Width;
                    }

                    item.xPos = xPos;
                    item.yPos = yPos;
                    itemsToDrawInCol.Add(item);

                    yPos += (int)size.Height;

                    if (yPos >= (this.ClientRectangle.Height - (int)size.Height))
                    {
                        needsNewColumn = true;
                    }
                }

                // Flushes the column when it is full or the last row has been placed.
                if (needsNewColumn || itemsToDraw.Count - 1 == k)
                {
                    int paintedMaxContentWidth = 0;

                    foreach (ItemToDraw itemInCol in itemsToDrawInCol)
                    {
                        string drawText = itemInCol.Value;
                        Brush textBrush = System.Drawing.Brushes.White;
                        Font font = this.Font;
                        if (itemInCol.IsSearchResult)
                            textBrush = System.Drawing.Brushes.Beige;

                        // In live mode, values updated within the last 2 seconds are drawn green.
                        if (rtDataHandler[itemInCol.Index].LastUpdatedTimestamp + 2 > runTimerSeconds && fileDataLogHandler == null)
                        {
                            Color valueBrushColor = Color.FromArgb(46, 195, 75);
                            SolidBrush valueBrush = new SolidBrush(valueBrushColor);
                            textBrush = valueBrush;
                        }

                        SizeF size = e.Graphics.MeasureString(itemInCol.Value, this.Font, new Point(0, 0), SF);
                        // Values start 25 px past the widest name: with the column at x 0 and a
                        // widest name of 120, names span 15 to 135 and values begin at 145.
                        e.Graphics.DrawString(drawText, font, textBrush, itemInCol.xPos + maxHeaderWidth + 25, itemInCol.yPos, SF);

                        if ((int)size.Width > itemInCol.maxTextWidth)
                        {
                            itemInCol.maxTextWidth = (int)size.Width;
                        }

                        if (itemInCol.maxTextWidth > paintedMaxContentWidth)
                        {
                            paintedMaxContentWidth = itemInCol.maxTextWidth;
                        }
                    }
                    itemsToDrawInCol.Clear();

                    // Widths persist by column index across paints and only grow. If column 0's
                    // values once measured 40 and now measure 32, it stays 40, so columns don't
                    // jitter as values change.
                    if (columnWidthList.Count > indexColumnWidths)
                    {
                        if (paintedMaxContentWidth > columnWidthList[indexColumnWidths])
                        {
                            columnWidthList[indexColumnWidths] = paintedMaxContentWidth;
                        }
                    }
                    else
                    {
                        columnWidthList.Add(paintedMaxContentWidth);
                    }

                    // The column width is names plus values plus 25, or the header width if that
                    // is larger. With names 120 and values 40 it is 185; a header of 200 makes it
                    // 200, and the next column starts 215 further right.
                    int colMaxWidth = (maxHeaderWidth + columnWidthList[indexColumnWidths] + 25);
                    if (maxColumnHeaderWidth > colMaxWidth)
                    {
                        colMaxWidth = maxColumnHeaderWidth;
                    }
                    indexColumnWidths++;

                    yPos = 0;
                    xPos += colMaxWidth + 15;
                    maxHeaderWidth = 0;
                    maxColumnHeaderWidth = 0;
                    needsNewColumn = false;

                    if (itemsToDraw.Count - 1 == k)
                    {
                        // Set only after the last row, so the scroll width covers every column;
                        // when there are no rows it keeps its earlier value.
                        this.AutoScrollMinSize = new Size(xPos, 0);
                    }
                }
            }

            SF.Dispose();
            boldFont.Dispose();
            groupHeaderBrush.Dispose();
        }

        List<int> columnWidthList = new List<int>();

        private void ClearColumnWidth()
        {
            columnWidthList.Clear();
        }

        /// <summary>
        /// Returns the current position so focusing the filter box does not scroll the view.
        /// </summary>
        protected override Point ScrollToControl(Control activeControl)
        {
            return this.AutoScrollPosition;
        }
        List<Rectangle> hitTestRectList = new List<Rectangle>();
        List<int> hitTestIndexList = new List<int>();

        protected override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);
            // Converts the click into content coordinates, matching the rectangles stored in
            // OnPaint.
            Point p = new Point(e.Location.X - AutoScrollPosition.X, e.Location.Y - AutoScrollPosition.Y);
            for (int k = 0; k < hitTestRectList.Count; k++)
            {
                // The first matching header wins; the method returns after one toggle.
                if (hitTestRectList[k].Contains(p))
                {
                    int group = hitTestIndexList[k];
                    if (expandedGroups.Contains(group))
                    {
                        expandedGroups.Remove(group);
                    }
                    else
                    {
                        expandedGroups.Add(group);
                    }

                    // Toggling a group moves rows between columns, so the stored column widths no
                    // longer apply.
                    ClearColumnWidth();
                    this.Invalidate();
                    return;
                }
            }
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "FenleLinDataViewControl";
        }
        #endregion
    }
}
