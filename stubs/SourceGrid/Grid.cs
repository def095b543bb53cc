// Stand-in for SourceGrid.GridVirtual and SourceGrid.Grid, written from this project's callers: a
// control that lays out rows and columns (fixed ones and scrolled ones), paints each cell through
// its view with the selection over it, turns mouse and keys into controller calls, moves the focus,
// starts edits and scrolls.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using SourceGrid.Cells;
using SourceGrid.Cells.Controllers;
using SourceGrid.Cells.Editors;

namespace SourceGrid
{
    public abstract class GridVirtual : Control
    {
        private readonly RowInfoCollection rows;
        private readonly ColumnInfoCollection columns;
        private readonly Selection.SelectionBase selection;
        private readonly HScrollBar hScrollBar;
        private readonly VScrollBar vScrollBar;
        private BorderStyle borderStyle = BorderStyle.None;
        /// <summary>Whether the layout shows the scroll bar (Control.Visible also reads false while the grid itself is hidden).</summary>
        private bool hScrollShown;
        private bool vScrollShown;
        private int fixedRows;
        private int fixedColumns;
        private bool autoStretchColumnsToFitWidth;
        private bool layingOut;
        private Range mouseSelectionRange = Range.Empty;
        /// <summary>Where the last press was; kept after the release for the Click that follows it.</summary>
        private Position clickPosition = Position.Empty;

        protected GridVirtual()
        {
            SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.Selectable, true);
            TabStop = true;
            BackColor = SystemColors.Window;
            rows = new GridRows(this);
            columns = new ColumnInfoCollection(this);
            selection = new Selection.SelectionBase(this);
            Controller = new ControllerContainer();
            Controller.AddController(MouseSelection.Default);
            SpecialKeys = GridSpecialKeys.Default;
            ClipboardMode = ClipboardMode.None;
            SelectionMode = GridSelectionMode.Cell;
            MouseDownPosition = Position.Empty;
            hScrollBar = new HScrollBar { Visible = false, TabStop = false, Minimum = 0, SmallChange = 1, LargeChange = 1 };
            vScrollBar = new VScrollBar { Visible = false, TabStop = false, Minimum = 0, SmallChange = 1, LargeChange = 1 };
            hScrollBar.ValueChanged += (s, e) => OnScrolled();
            vScrollBar.ValueChanged += (s, e) => OnScrolled();
            Controls.Add(hScrollBar);
            Controls.Add(vScrollBar);
        }

        public RowInfoCollection Rows { get { return rows; } }

        public ColumnInfoCollection Columns { get { return columns; } }

        public int RowsCount
        {
            get { return rows.Count; }
            set { rows.SetCount(value); }
        }

        public int ColumnsCount
        {
            get { return columns.Count; }
            set { columns.SetCount(value); }
        }

        /// <summary>Rows at the top that do not scroll.</summary>
        public int FixedRows
        {
            get { return fixedRows; }
            set { fixedRows = Math.Max(0, value); OnLayoutChanged(); }
        }

        /// <summary>Columns at the left that do not scroll.</summary>
        public int FixedColumns
        {
            get { return fixedColumns; }
            set { fixedColumns = Math.Max(0, value); OnLayoutChanged(); }
        }

        public Selection.SelectionBase Selection { get { return selection; } }

        /// <summary>Height of new rows.</summary>
        public int DefaultHeight { get; set; } = 20;

        /// <summary>Whether a click on a column header in the fixed rows sorts the rows below.</summary>
        public bool EnableSort { get; set; } = true;

        /// <summary>Shown as a tooltip over the grid when not empty.</summary>
        public string ToolTipText
        {
            get { return toolTipText; }
            set
            {
                toolTipText = value ?? string.Empty;
                if (toolTip == null && toolTipText.Length > 0)
                    toolTip = new ToolTip();
                if (toolTip != null)
                    toolTip.SetToolTip(this, toolTipText);
            }
        }

        private string toolTipText = string.Empty;
        private ToolTip toolTip;

        /// <summary>Repaints the cell.</summary>
        public void InvalidateCell(Cell cell)
        {
            if (cell == null || cell.Grid != this)
                return;
            Rectangle r = GetCellRectangle(new Position(cell.Row, cell.Column));
            if (r.Width > 0 && r.Height > 0)
                Invalidate(r);
        }

        /// <summary>Controllers that get the events of every cell (before the cell's own).</summary>
        public ControllerContainer Controller { get; private set; }

        public GridSpecialKeys SpecialKeys { get; set; }

        public ClipboardMode ClipboardMode { get; set; }

        public GridSelectionMode SelectionMode { get; set; }

        /// <summary>Kept for the callers; every mode behaves the same here.</summary>
        public CellOptimizeMode OptimizeMode { get; set; }

        /// <summary>Spreads the spare width over the columns whose AutoSizeMode has EnableStretch.</summary>
        public bool AutoStretchColumnsToFitWidth
        {
            get { return autoStretchColumnsToFitWidth; }
            set { autoStretchColumnsToFitWidth = value; OnLayoutChanged(); }
        }

        /// <summary>Kept for the callers; row heights are never stretched here.</summary>
        public bool AutoStretchRowsToFitHeight { get; set; }

        public BorderStyle BorderStyle
        {
            get { return borderStyle; }
            set { borderStyle = value; OnLayoutChanged(); }
        }

        /// <summary>The cell under the mouse button while it is held down; Position.Empty otherwise.</summary>
        public Position MouseDownPosition { get; private set; }

        /// <summary>Its Value is the number of scrollable columns scrolled out on the left.</summary>
        public HScrollBar HScrollBar { get { return hScrollBar; } }

        /// <summary>Its Value is the number of scrollable rows scrolled out at the top.</summary>
        internal VScrollBar VScrollBar { get { return vScrollBar; } }

        public bool HScrollBarVisible { get { return hScrollShown; } }

        public abstract Cell GetCell(int row, int column);

        public Cell GetCell(Position position)
        {
            if (position.IsEmpty())
                return null;
            return GetCell(position.Row, position.Column);
        }

        /// <summary>The editor that is editing a cell of this grid, if any.</summary>
        internal EditorBase ActiveEditor { get; set; }

        /// <summary>Calls the grid's controllers, then the cell's.</summary>
        internal void RaiseCellEvent(CellContext context, Action<ControllerBase> action)
        {
            Controller.Raise(action);
            if (context.Cell != null)
                context.Cell.Controller.Raise(action);
        }

        public CellPositionType GetPositionType(Position position)
        {
            if (position.IsEmpty())
                return CellPositionType.Empty;
            if (position.Row < fixedRows && position.Column < fixedColumns)
                return CellPositionType.FixedTopLeft;
            if (position.Row < fixedRows)
                return CellPositionType.FixedTop;
            if (position.Column < fixedColumns)
                return CellPositionType.FixedLeft;
            return CellPositionType.Scrollable;
        }

        #region Layout

        private int BorderWidth
        {
            get { return borderStyle == BorderStyle.None ? 0 : (borderStyle == BorderStyle.FixedSingle ? 1 : 2); }
        }

        /// <summary>Width of the scrollable columns scrolled out on the left.</summary>
        private int ScrollOffsetX
        {
            get { return columns.GetLeft(fixedColumns + hScrollBar.Value) - columns.GetLeft(fixedColumns); }
        }

        /// <summary>Height of the scrollable rows scrolled out at the top.</summary>
        private int ScrollOffsetY
        {
            get { return rows.GetTop(fixedRows + vScrollBar.Value) - rows.GetTop(fixedRows); }
        }

        /// <summary>The client rectangle the cells are drawn in (inside the border, beside the scroll bars).</summary>
        internal Rectangle GetCellsArea()
        {
            int b = BorderWidth;
            int w = ClientSize.Width - 2 * b - (vScrollShown ? vScrollBar.Width : 0);
            int h = ClientSize.Height - 2 * b - (hScrollShown ? hScrollBar.Height : 0);
            return new Rectangle(b, b, Math.Max(0, w), Math.Max(0, h));
        }

        /// <summary>The part of the cells area that scrolls (right of the fixed columns, below the fixed rows).</summary>
        internal Rectangle GetScrollableArea()
        {
            Rectangle area = GetCellsArea();
            int left = area.Left + columns.GetLeft(Math.Min(fixedColumns, columns.Count));
            int top = area.Top + rows.GetTop(Math.Min(fixedRows, rows.Count));
            return Rectangle.FromLTRB(Math.Min(left, area.Right), Math.Min(top, area.Bottom), area.Right, area.Bottom);
        }

        internal Rectangle GetColumnBounds(int column)
        {
            int x = BorderWidth + columns.GetLeft(column) - (column >= fixedColumns ? ScrollOffsetX : 0);
            return new Rectangle(x, 0, columns[column].Width, ClientSize.Height);
        }

        internal Rectangle GetRowBounds(int row)
        {
            int y = BorderWidth + rows.GetTop(row) - (row >= fixedRows ? ScrollOffsetY : 0);
            return new Rectangle(0, y, ClientSize.Width, rows[row].Height);
        }

        /// <summary>The cell's rectangle in client coordinates (as scrolled).</summary>
        internal Rectangle GetCellRectangle(Position position)
        {
            if (position.IsEmpty() || position.Row >= rows.Count || position.Column >= columns.Count)
                return Rectangle.Empty;
            Rectangle c = GetColumnBounds(position.Column);
            Rectangle r = GetRowBounds(position.Row);
            return new Rectangle(c.X, r.Y, c.Width, r.Height);
        }

        /// <summary>The cell shown at the client point, or Position.Empty.</summary>
        internal Position PositionAtPoint(Point p)
        {
            Rectangle area = GetCellsArea();
            if (!area.Contains(p))
                return Position.Empty;
            int? row = null;
            int? column = null;
            Rectangle scrollable = GetScrollableArea();
            for (int i = 0; i < rows.Count && row == null; i++)
            {
                Rectangle b = GetRowBounds(i);
                if (i >= fixedRows && b.Bottom <= scrollable.Top)
                    continue;
                if (p.Y >= b.Top && p.Y < b.Bottom)
                    row = i;
            }
            for (int i = 0; i < columns.Count && column == null; i++)
            {
                Rectangle b = GetColumnBounds(i);
                if (i >= fixedColumns && b.Right <= scrollable.Left)
                    continue;
                if (p.X >= b.Left && p.X < b.Right)
                    column = i;
            }
            if (row == null || column == null)
                return Position.Empty;
            return new Position(row.Value, column.Value);
        }

        internal void OnRowsColumnsChanged()
        {
            selection.Trim();
            if (ActiveEditor != null && ActiveEditor.IsEditing)
            {
                Position p = ActiveEditor.EditCellContext.Position;
                if (p.Row >= rows.Count || p.Column >= columns.Count)
                    ActiveEditor.EndEdit(true);
            }
            OnLayoutChanged();
        }

        internal void OnLayoutChanged()
        {
            // Control's constructor may lay out before this class has made its collections.
            if (layingOut || rows == null)
                return;
            layingOut = true;
            try
            {
                if (autoStretchColumnsToFitWidth)
                    StretchColumns();
                UpdateScrollBars();
                PlaceEditControl();
            }
            finally
            {
                layingOut = false;
            }
            Invalidate();
        }

        /// <summary>Gives the columns whose AutoSizeMode has EnableStretch equal shares of the width left over by the set widths.</summary>
        internal void StretchColumns()
        {
            if (columns.Count == 0)
                return;
            int available = ClientSize.Width - 2 * BorderWidth - (vScrollShown ? vScrollBar.Width : 0);
            int total = 0;
            List<ColumnInfo> stretch = new List<ColumnInfo>();
            foreach (ColumnInfo c in columns)
            {
                total += c.BaseWidth;
                if ((c.AutoSizeMode & AutoSizeMode.EnableStretch) != 0)
                    stretch.Add(c);
                else
                    c.SetStretchedWidth(c.BaseWidth);
            }
            int extra = Math.Max(0, available - total);
            for (int i = 0; i < stretch.Count; i++)
            {
                int share = extra / stretch.Count + (i == stretch.Count - 1 ? extra % stretch.Count : 0);
                stretch[i].SetStretchedWidth(stretch[i].BaseWidth + share);
            }
        }

        /// <summary>Shows a scroll bar where the cells don't fit; its range counts rows or columns.</summary>
        private void UpdateScrollBars()
        {
            int b = BorderWidth;
            int width = ClientSize.Width - 2 * b;
            int height = ClientSize.Height - 2 * b;
            int totalWidth = columns.Count > 0 ? columns.GetRight(columns.Count - 1) : 0;
            int totalHeight = rows.Count > 0 ? rows.GetBottom(rows.Count - 1) : 0;
            bool needH = totalWidth > width;
            bool needV = totalHeight > height;
            if (needH && !needV)
                needV = totalHeight > height - hScrollBar.Height;
            if (needV && !needH)
                needH = totalWidth > width - vScrollBar.Width;
            int viewWidth = width - (needV ? vScrollBar.Width : 0);
            int viewHeight = height - (needH ? hScrollBar.Height : 0);

            int maxColumn = MaxFirstScrolled(columns.list.ConvertAll(c => c.Width), fixedColumns, viewWidth);
            int maxRow = MaxFirstScrolled(rows.list.ConvertAll(r => r.Height), fixedRows, viewHeight);
            hScrollShown = needH && maxColumn > 0;
            vScrollShown = needV && maxRow > 0;
            SetScrollBar(hScrollBar, hScrollShown, maxColumn);
            SetScrollBar(vScrollBar, vScrollShown, maxRow);
            if (hScrollShown)
                hScrollBar.Bounds = new Rectangle(b, ClientSize.Height - b - hScrollBar.Height, Math.Max(0, viewWidth), hScrollBar.Height);
            if (vScrollShown)
                vScrollBar.Bounds = new Rectangle(ClientSize.Width - b - vScrollBar.Width, b, vScrollBar.Width, Math.Max(0, viewHeight));
        }

        /// <summary>How many scrollable items may be scrolled out so that the last one still shows in full.</summary>
        private static int MaxFirstScrolled(List<int> sizes, int fixedCount, int view)
        {
            int fixedSize = 0;
            for (int i = 0; i < fixedCount && i < sizes.Count; i++)
                fixedSize += sizes[i];
            int room = view - fixedSize;
            int first = sizes.Count;
            int used = 0;
            while (first > fixedCount && used + sizes[first - 1] <= room)
            {
                used += sizes[first - 1];
                first--;
            }
            if (first == sizes.Count && first > fixedCount)
                first--;
            return Math.Max(0, first - fixedCount);
        }

        private static void SetScrollBar(ScrollBar bar, bool visible, int maximum)
        {
            if (!visible)
            {
                bar.Value = 0;
                bar.Visible = false;
                return;
            }
            bar.Maximum = maximum;
            if (bar.Value > maximum)
                bar.Value = maximum;
            bar.Visible = true;
        }

        private void OnScrolled()
        {
            PlaceEditControl();
            Invalidate();
        }

        private void PlaceEditControl()
        {
            EditorControlBase editor = ActiveEditor as EditorControlBase;
            if (editor != null && editor.IsEditing)
                editor.Control.Bounds = GetCellRectangle(editor.EditCellContext.Position);
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            OnLayoutChanged();
        }

        protected override void OnFontChanged(EventArgs e)
        {
            base.OnFontChanged(e);
            Invalidate();
        }

        /// <summary>Scrolls so that the cell shows in full (as far as it fits).</summary>
        internal void ShowCell(Position position)
        {
            if (position.IsEmpty() || position.Row >= rows.Count || position.Column >= columns.Count)
                return;
            Rectangle area = GetScrollableArea();
            if (position.Row >= fixedRows && vScrollShown)
            {
                int value = vScrollBar.Value;
                if (position.Row - fixedRows < value)
                    value = position.Row - fixedRows;
                else
                {
                    int bottom = rows.GetBottom(position.Row) - rows.GetTop(fixedRows);
                    while (value < vScrollBar.Maximum && bottom - (rows.GetTop(fixedRows + value) - rows.GetTop(fixedRows)) > area.Height)
                        value++;
                }
                vScrollBar.Value = Math.Min(Math.Max(0, value), vScrollBar.Maximum);
            }
            if (position.Column >= fixedColumns && hScrollShown)
            {
                int value = hScrollBar.Value;
                if (position.Column - fixedColumns < value)
                    value = position.Column - fixedColumns;
                else
                {
                    int right = columns.GetRight(position.Column) - columns.GetLeft(fixedColumns);
                    while (value < hScrollBar.Maximum && right - (columns.GetLeft(fixedColumns + value) - columns.GetLeft(fixedColumns)) > area.Width)
                        value++;
                }
                hScrollBar.Value = Math.Min(Math.Max(0, value), hScrollBar.Maximum);
            }
        }

        /// <summary>While dragging outside the scrolled area, scrolls one row or column toward the point.</summary>
        public void ScrollOnPoint(Point point)
        {
            Rectangle area = GetScrollableArea();
            if (hScrollShown)
            {
                if (point.X > area.Right && hScrollBar.Value < hScrollBar.Maximum)
                    hScrollBar.Value++;
                else if (point.X < area.Left && hScrollBar.Value > 0)
                    hScrollBar.Value--;
            }
            if (vScrollShown)
            {
                if (point.Y > area.Bottom && vScrollBar.Value < vScrollBar.Maximum)
                    vScrollBar.Value++;
                else if (point.Y < area.Top && vScrollBar.Value > 0)
                    vScrollBar.Value--;
            }
        }

        /// <summary>Sizes every column to its widest text, then every row to its tallest.</summary>
        public void AutoSizeCells()
        {
            for (int c = 0; c < columns.Count; c++)
                columns.AutoSizeColumn(c);
            for (int r = 0; r < rows.Count; r++)
                rows.AutoSizeRow(r);
        }

        #endregion

        #region Painting

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            using (SolidBrush back = new SolidBrush(BackColor))
                g.FillRectangle(back, ClientRectangle);
            Rectangle area = GetCellsArea();
            Rectangle scrollable = GetScrollableArea();
            // The scrolled cells first, clipped to their area, then the fixed ones over them.
            PaintCells(g, Rectangle.Intersect(scrollable, e.ClipRectangle), fixedRows, fixedColumns);
            PaintCells(g, Rectangle.Intersect(Rectangle.FromLTRB(scrollable.Left, area.Top, area.Right, scrollable.Top), e.ClipRectangle), 0, fixedColumns, fixedRows);
            PaintCells(g, Rectangle.Intersect(Rectangle.FromLTRB(area.Left, scrollable.Top, scrollable.Left, area.Bottom), e.ClipRectangle), fixedRows, 0, int.MaxValue, fixedColumns);
            PaintCells(g, Rectangle.Intersect(Rectangle.FromLTRB(area.Left, area.Top, scrollable.Left, scrollable.Top), e.ClipRectangle), 0, 0, fixedRows, fixedColumns);
            if (hScrollShown && vScrollShown)
                g.FillRectangle(SystemBrushes.Control, vScrollBar.Left, hScrollBar.Top, vScrollBar.Width, hScrollBar.Height);
            if (borderStyle != BorderStyle.None)
                ControlPaint.DrawBorder(g, ClientRectangle, SystemColors.ControlDark, borderStyle == BorderStyle.FixedSingle ? ButtonBorderStyle.Solid : ButtonBorderStyle.Inset);
            base.OnPaint(e);
        }

        private void PaintCells(Graphics g, Rectangle clip, int firstRow, int firstColumn, int rowLimit = int.MaxValue, int columnLimit = int.MaxValue)
        {
            if (clip.Width <= 0 || clip.Height <= 0)
                return;
            System.Drawing.Drawing2D.GraphicsState state = g.Save();
            g.SetClip(clip);
            for (int r = firstRow; r < rows.Count && r < rowLimit; r++)
            {
                Rectangle rowBounds = GetRowBounds(r);
                if (rowBounds.Bottom <= clip.Top)
                    continue;
                if (rowBounds.Top >= clip.Bottom)
                    break;
                for (int c = firstColumn; c < columns.Count && c < columnLimit; c++)
                {
                    Rectangle columnBounds = GetColumnBounds(c);
                    if (columnBounds.Right <= clip.Left)
                        continue;
                    if (columnBounds.Left >= clip.Right)
                        break;
                    PaintCell(g, new Position(r, c), new Rectangle(columnBounds.X, rowBounds.Y, columnBounds.Width, rowBounds.Height));
                }
            }
            g.Restore(state);
        }

        private void PaintCell(Graphics g, Position position, Rectangle r)
        {
            if (r.Width <= 0 || r.Height <= 0)
                return;
            Cell cell = GetCell(position);
            if (cell != null && cell.View != null)
                cell.View.Draw(g, r, cell.DisplayText, Font);
            bool focused = position == selection.ActivePosition;
            if (focused || selection.IsSelectedCell(position))
            {
                using (SolidBrush b = new SolidBrush(focused ? selection.FocusBackColor : selection.BackColor))
                    g.FillRectangle(b, r);
            }
            if (focused && selection.Border != null)
                selection.Border.Draw(g, r);
        }

        #endregion

        #region Mouse

        private CellContext ContextAt(Position position)
        {
            Cell cell = GetCell(position);
            return cell == null ? CellContext.Empty : new CellContext(this, position, cell);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            if (!ContainsFocus)
                Focus();
            else if (ActiveEditor != null && ActiveEditor.IsEditing)
            {
                if (!ActiveEditor.EndEdit(false))
                    return;
                Focus();
            }
            Position position = PositionAtPoint(e.Location);
            MouseDownPosition = position;
            clickPosition = position;
            CellContext context = ContextAt(position);
            if (!context.IsEmpty())
                RaiseCellEvent(context, c => c.OnMouseDown(context, e));
            base.OnMouseDown(e);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            // A move with no button down means the release went elsewhere (a dialog, another window).
            if (e.Button == MouseButtons.None)
                MouseDownPosition = Position.Empty;
            // While a button is held the cell pressed gets the moves, wherever the pointer goes.
            Position position = MouseDownPosition.IsEmpty() ? PositionAtPoint(e.Location) : MouseDownPosition;
            CellContext context = ContextAt(position);
            if (!context.IsEmpty())
                RaiseCellEvent(context, c => c.OnMouseMove(context, e));
            base.OnMouseMove(e);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            CellContext context = ContextAt(MouseDownPosition);
            if (!context.IsEmpty())
                RaiseCellEvent(context, c => c.OnMouseUp(context, e));
            MouseDownPosition = Position.Empty;
            base.OnMouseUp(e);
        }

        protected override void OnClick(EventArgs e)
        {
            CellContext context = ContextAt(clickPosition);
            if (!context.IsEmpty())
                RaiseCellEvent(context, c => c.OnClick(context, e));
            base.OnClick(e);
        }

        protected override void OnDoubleClick(EventArgs e)
        {
            CellContext context = ContextAt(clickPosition);
            if (!context.IsEmpty())
            {
                RaiseCellEvent(context, c => c.OnDoubleClick(context, e));
                if (context.Cell.Editor != null && (context.Cell.Editor.EditableMode & EditableMode.DoubleClick) != 0 && !context.IsEditing())
                    context.StartEdit();
            }
            base.OnDoubleClick(e);
        }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            base.OnMouseWheel(e);
            if (!vScrollShown)
                return;
            int step = Math.Max(1, SystemInformation.MouseWheelScrollLines) * (e.Delta > 0 ? -1 : 1);
            vScrollBar.Value = Math.Min(Math.Max(0, vScrollBar.Value + step), vScrollBar.Maximum);
        }

        /// <summary>Extends the selection being dragged from the focused cell to the given corner.</summary>
        public void ChangeMouseSelectionCorner(Position corner)
        {
            if (selection.ActivePosition.IsEmpty() || corner.IsEmpty())
                return;
            Range range = new Range(selection.ActivePosition, corner);
            if (range == mouseSelectionRange)
                return;
            if (!mouseSelectionRange.IsEmpty())
                selection.SelectRange(mouseSelectionRange, false);
            selection.SelectRange(range, true);
            mouseSelectionRange = range;
            ShowCell(corner);
        }

        /// <summary>Ends the drag: the next drag starts a new range.</summary>
        public void MouseSelectionFinish()
        {
            mouseSelectionRange = Range.Empty;
        }

        #endregion

        #region Keyboard

        protected override bool IsInputKey(Keys keyData)
        {
            switch (keyData & Keys.KeyCode)
            {
                case Keys.Up:
                case Keys.Down:
                case Keys.Left:
                case Keys.Right:
                    return (SpecialKeys & GridSpecialKeys.Arrows) != 0 || base.IsInputKey(keyData);
                case Keys.Tab:
                    return (SpecialKeys & GridSpecialKeys.Tab) != 0 || base.IsInputKey(keyData);
                case Keys.Enter:
                    return (SpecialKeys & GridSpecialKeys.Enter) != 0 || base.IsInputKey(keyData);
                case Keys.Escape:
                    return (SpecialKeys & GridSpecialKeys.Escape) != 0 || base.IsInputKey(keyData);
                case Keys.PageUp:
                case Keys.PageDown:
                case Keys.Home:
                case Keys.End:
                    return true;
            }
            return base.IsInputKey(keyData);
        }

        /// <summary>The focused cell's controllers get the key first; what they leave, the grid uses to move the focus, start an edit or copy.</summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (e.Handled)
                return;
            CellContext context = ContextAt(selection.ActivePosition);
            if (!context.IsEmpty())
                RaiseCellEvent(context, c => c.OnKeyDown(context, e));
            if (e.Handled)
                return;
            bool shift = e.Shift && (SpecialKeys & GridSpecialKeys.Shift) != 0;
            switch (e.KeyCode)
            {
                case Keys.Up:
                case Keys.Down:
                case Keys.Left:
                case Keys.Right:
                    if ((SpecialKeys & GridSpecialKeys.Arrows) == 0)
                        return;
                    int dRow = e.KeyCode == Keys.Up ? -1 : (e.KeyCode == Keys.Down ? 1 : 0);
                    int dColumn = e.KeyCode == Keys.Left ? -1 : (e.KeyCode == Keys.Right ? 1 : 0);
                    MoveFocus(dRow, dColumn, shift);
                    e.Handled = true;
                    break;
                case Keys.Tab:
                    if ((SpecialKeys & GridSpecialKeys.Tab) == 0)
                        return;
                    MoveFocus(0, e.Shift ? -1 : 1, false);
                    e.Handled = true;
                    break;
                case Keys.Enter:
                    if ((SpecialKeys & GridSpecialKeys.Enter) == 0)
                        return;
                    MoveFocus(1, 0, false);
                    e.Handled = true;
                    break;
                case Keys.F2:
                    if (!context.IsEmpty() && context.Cell.Editor != null && (context.Cell.Editor.EditableMode & EditableMode.F2Key) != 0)
                    {
                        context.StartEdit();
                        e.Handled = true;
                    }
                    break;
                case Keys.C:
                    if (e.Control && (ClipboardMode & ClipboardMode.Copy) != 0)
                    {
                        CopySelection();
                        e.Handled = true;
                    }
                    break;
            }
        }

        protected override void OnKeyUp(KeyEventArgs e)
        {
            base.OnKeyUp(e);
            CellContext context = ContextAt(selection.ActivePosition);
            if (!context.IsEmpty())
                RaiseCellEvent(context, c => c.OnKeyUp(context, e));
        }

        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            base.OnKeyPress(e);
            if (e.Handled)
                return;
            CellContext context = ContextAt(selection.ActivePosition);
            if (!context.IsEmpty())
                RaiseCellEvent(context, c => c.OnKeyPress(context, e));
        }

        internal void MoveFocus(int dRow, int dColumn)
        {
            MoveFocus(dRow, dColumn, false);
        }

        /// <summary>Moves the focus to the next cell in the direction that takes it; with extend the selection grows from the anchor.</summary>
        private void MoveFocus(int dRow, int dColumn, bool extend)
        {
            Position from = selection.ActivePosition;
            if (from.IsEmpty())
            {
                // Nothing focused yet: the first selected cell takes the focus, else the first cell that can.
                RangeRegion region = selection.GetSelectionRegion();
                if (region.Count > 0 && selection.Focus(region[0].Start, false))
                    return;
                for (int r = 0; r < rows.Count; r++)
                    for (int c = 0; c < columns.Count; c++)
                        if (selection.Focus(new Position(r, c), true))
                            return;
                return;
            }
            Position anchor = selection.Anchor.IsEmpty() ? from : selection.Anchor;
            int row = from.Row + dRow;
            int column = from.Column + dColumn;
            while (row >= 0 && column >= 0 && row < rows.Count && column < columns.Count)
            {
                Position to = new Position(row, column);
                if (extend && selection.EnableMultiSelection)
                {
                    if (selection.Focus(to, false))
                    {
                        selection.ResetSelection(true);
                        selection.SelectRange(new Range(anchor, to), true);
                        selection.Anchor = anchor;
                        return;
                    }
                }
                else if (selection.Focus(to, true))
                    return;
                row += dRow;
                column += dColumn;
            }
        }

        /// <summary>Copies the selected cells' text: tabs between columns, new lines between rows.</summary>
        private void CopySelection()
        {
            RangeRegion region = selection.GetSelectionRegion();
            if (region.Count == 0)
                return;
            int top = int.MaxValue, left = int.MaxValue, bottom = -1, right = -1;
            for (int i = 0; i < region.Count; i++)
            {
                top = Math.Min(top, region[i].Start.Row);
                left = Math.Min(left, region[i].Start.Column);
                bottom = Math.Max(bottom, region[i].End.Row);
                right = Math.Max(right, region[i].End.Column);
            }
            StringBuilder text = new StringBuilder();
            for (int r = top; r <= bottom; r++)
            {
                for (int c = left; c <= right; c++)
                {
                    Position p = new Position(r, c);
                    Cell cell = GetCell(p);
                    if (cell != null && region.Contains(p))
                        text.Append(cell.DisplayText);
                    if (c < right)
                        text.Append('\t');
                }
                if (r < bottom)
                    text.Append(Environment.NewLine);
            }
            try
            {
                Clipboard.SetDataObject(text.ToString(), true);
            }
            catch (Exception)
            {
                // The clipboard may be held by another program; the copy is then lost.
            }
        }

        #endregion

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (toolTip != null)
                    toolTip.Dispose();
                if (ActiveEditor != null && ActiveEditor.IsEditing)
                    ActiveEditor.EndEdit(true);
                // Edit controls belong to their editors, which other grids may share: take them out before the children are disposed.
                for (int i = Controls.Count - 1; i >= 0; i--)
                    if (Controls[i] != hScrollBar && Controls[i] != vScrollBar)
                        Controls.RemoveAt(i);
            }
            base.Dispose(disposing);
        }

    }

    /// <summary>A grid that holds its cells: grid[row, column].</summary>
    public class Grid : GridVirtual
    {
        public Cell this[int row, int column]
        {
            get { return GetCell(row, column); }
            set { SetCell(row, column, value); }
        }

        public Cell this[Position position]
        {
            get { return GetCell(position); }
            set { SetCell(position.Row, position.Column, value); }
        }

        /// <summary>The cell, or null where there is none or the position is outside the grid.</summary>
        public override Cell GetCell(int row, int column)
        {
            if (row < 0 || column < 0 || row >= Rows.Count || column >= Columns.Count)
                return null;
            Cell cell;
            Rows[row].cells.TryGetValue(Columns[column], out cell);
            return cell;
        }

        private void SetCell(int row, int column, Cell cell)
        {
            RowInfo rowInfo = Rows[row];
            ColumnInfo columnInfo = Columns[column];
            Cell old;
            if (rowInfo.cells.TryGetValue(columnInfo, out old) && old != null)
            {
                if (old.Editor != null && old.Editor.IsEditing && old.Editor.EditCellContext.Cell == old)
                    old.Editor.EndEdit(true);
                old.grid = null;
                old.rowInfo = null;
                old.columnInfo = null;
            }
            if (cell == null)
                rowInfo.cells.Remove(columnInfo);
            else
            {
                // A cell stands in one place: put elsewhere, it leaves where it was.
                if (cell.grid != null && (cell.rowInfo != rowInfo || cell.columnInfo != columnInfo))
                    cell.rowInfo.cells.Remove(cell.columnInfo);
                cell.grid = this;
                cell.rowInfo = rowInfo;
                cell.columnInfo = columnInfo;
                rowInfo.cells[columnInfo] = cell;
            }
            Invalidate();
        }

        /// <summary>Sets the row and column counts; cells in dropped rows and columns go.</summary>
        public void Redim(int rowsCount, int columnsCount)
        {
            RowsCount = rowsCount;
            ColumnsCount = columnsCount;
        }

        /// <summary>Sorts the rows below the fixed rows by a column (or by the comparer, given whole rows of values).</summary>
        internal void SortRangeRows(int column, bool ascending, IComparer<object[]> comparer)
        {
            if (ActiveEditor != null && ActiveEditor.IsEditing && !ActiveEditor.EndEdit(false))
                return;
            int first = FixedRows;
            if (Rows.Count - first < 2)
                return;
            List<RowInfo> sorted = Rows.list.GetRange(first, Rows.Count - first);
            Comparison<RowInfo> compare = (a, b) =>
            {
                object[] va = RowValues(a);
                object[] vb = RowValues(b);
                int result = comparer != null ? comparer.Compare(va, vb) : MultiColumnsComparer.CompareValues(va[column], vb[column]);
                return ascending ? result : -result;
            };
            // A stable sort, so rows with equal keys keep their order.
            List<KeyValuePair<int, RowInfo>> indexed = new List<KeyValuePair<int, RowInfo>>();
            for (int i = 0; i < sorted.Count; i++)
                indexed.Add(new KeyValuePair<int, RowInfo>(i, sorted[i]));
            indexed.Sort((a, b) =>
            {
                int result = compare(a.Value, b.Value);
                return result != 0 ? result : a.Key.CompareTo(b.Key);
            });
            for (int i = 0; i < indexed.Count; i++)
                Rows.list[first + i] = indexed[i].Value;
            Selection.ResetSelection(false);
            Rows.Changed();
        }

        private object[] RowValues(RowInfo row)
        {
            object[] values = new object[Columns.Count];
            for (int c = 0; c < Columns.Count; c++)
            {
                Cell cell;
                if (row.cells.TryGetValue(Columns[c], out cell) && cell != null)
                    values[c] = cell.Value;
            }
            return values;
        }
    }
}
