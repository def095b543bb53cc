// Stand-in for SourceGrid's row and column collections, written from this project's callers: the
// rows and columns of a grid with their sizes, and the look-ups from a point to a row or column.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using SourceGrid.Cells;

namespace SourceGrid
{
    public class RowInfo
    {
        private int height;
        internal readonly GridVirtual grid;
        /// <summary>This row's cells, by column.</summary>
        internal readonly Dictionary<ColumnInfo, Cell> cells = new Dictionary<ColumnInfo, Cell>();

        internal RowInfo(GridVirtual grid, int height)
        {
            this.grid = grid;
            this.height = height;
        }

        public int Index { get; internal set; }

        public int Height
        {
            get { return height; }
            set
            {
                height = Math.Max(0, value);
                grid.Rows.tops = null;
                grid.OnLayoutChanged();
            }
        }
    }

    public class ColumnInfo
    {
        private int width;
        internal readonly GridVirtual grid;

        internal ColumnInfo(GridVirtual grid, int width)
        {
            this.grid = grid;
            this.width = width;
            BaseWidth = width;
            AutoSizeMode = AutoSizeMode.Default;
        }

        public int Index { get; internal set; }

        /// <summary>The width shown (set width plus any stretch share).</summary>
        public int Width
        {
            get { return width; }
            set
            {
                width = Math.Max(0, value);
                BaseWidth = width;
                grid.Columns.lefts = null;
                grid.OnLayoutChanged();
            }
        }

        /// <summary>The width last set, before stretching.</summary>
        internal int BaseWidth { get; private set; }

        internal void SetStretchedWidth(int value)
        {
            width = Math.Max(0, value);
            grid.Columns.lefts = null;
        }

        /// <summary>EnableStretch: the column takes a share of the spare width when the grid stretches its columns.</summary>
        public AutoSizeMode AutoSizeMode { get; set; }
    }

    /// <summary>The rows of a grid.</summary>
    public class GridRows : RowInfoCollection
    {
        internal GridRows(GridVirtual grid)
            : base(grid)
        {
        }
    }

    public class RowInfoCollection : IEnumerable<RowInfo>
    {
        private readonly GridVirtual grid;
        internal readonly List<RowInfo> list = new List<RowInfo>();

        internal RowInfoCollection(GridVirtual grid)
        {
            this.grid = grid;
        }

        public GridVirtual Grid { get { return grid; } }

        public int Count { get { return list.Count; } }

        public RowInfo this[int index] { get { return list[index]; } }

        /// <summary>Raised after rows are inserted; the sender is this collection.</summary>
        public event IndexRangeEventHandler RowsAdded;

        public void Insert(int index)
        {
            InsertRange(index, 1);
        }

        internal void InsertRange(int index, int count)
        {
            for (int i = 0; i < count; i++)
                list.Insert(index + i, new RowInfo(grid, grid.DefaultHeight));
            Changed();
            RowsAdded?.Invoke(this, new IndexRangeEventArgs(index, count));
        }

        public void Remove(int index)
        {
            RemoveRange(index, 1);
        }

        public void RemoveRange(int index, int count)
        {
            list.RemoveRange(index, count);
            Changed();
        }

        public void Clear()
        {
            list.Clear();
            Changed();
        }

        internal void SetCount(int count)
        {
            if (count < list.Count)
                RemoveRange(count, list.Count - count);
            else if (count > list.Count)
                InsertRange(list.Count, count - list.Count);
        }

        internal void Changed()
        {
            for (int i = 0; i < list.Count; i++)
                list[i].Index = i;
            tops = null;
            grid.OnRowsColumnsChanged();
        }

        /// <summary>Cached tops of the rows (one more entry: the bottom of the last); null when stale.</summary>
        internal int[] tops;

        public void SetHeight(int row, int height)
        {
            list[row].Height = height;
        }

        /// <summary>Top of the row, counted from the top of the first row (not scrolled).</summary>
        internal int GetTop(int row)
        {
            if (tops == null)
            {
                int[] t = new int[list.Count + 1];
                for (int i = 0; i < list.Count; i++)
                    t[i + 1] = t[i] + list[i].Height;
                tops = t;
            }
            return tops[Math.Max(0, Math.Min(row, list.Count))];
        }

        /// <summary>Bottom of the row, counted from the top of the first row (not scrolled).</summary>
        public int GetBottom(int row)
        {
            return GetTop(row) + list[row].Height;
        }

        /// <summary>Sets the row's height to what its cells' text needs at their column widths.</summary>
        public void AutoSizeRow(int row)
        {
            int height = 0;
            using (Graphics g = grid.CreateGraphics())
            {
                for (int c = 0; c < grid.Columns.Count; c++)
                {
                    Cell cell = grid.GetCell(row, c);
                    if (cell == null || cell.View == null)
                        continue;
                    height = Math.Max(height, cell.View.Measure(g, cell.DisplayText, grid.Font, grid.Columns[c].Width).Height);
                }
            }
            if (height > 0)
                list[row].Height = height;
        }

        /// <summary>The row shown at client y, or null.</summary>
        public int? RowAtPoint(int y)
        {
            for (int i = 0; i < list.Count; i++)
            {
                Rectangle r = grid.GetRowBounds(i);
                if (r.Height > 0 && y >= r.Top && y < r.Bottom)
                    return i;
            }
            return null;
        }

        public int? FirstVisibleScrollableRow
        {
            get
            {
                int first = grid.FixedRows + grid.VScrollBar.Value;
                return first < list.Count ? (int?)first : null;
            }
        }

        public int? LastVisibleScrollableRow
        {
            get
            {
                int? first = FirstVisibleScrollableRow;
                if (first == null)
                    return null;
                Rectangle area = grid.GetScrollableArea();
                int last = first.Value;
                for (int i = first.Value; i < list.Count; i++)
                {
                    if (grid.GetRowBounds(i).Top >= area.Bottom)
                        break;
                    last = i;
                }
                return last;
            }
        }

        public IEnumerator<RowInfo> GetEnumerator()
        {
            return list.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public class ColumnInfoCollection : IEnumerable<ColumnInfo>
    {
        private const int DefaultWidth = 50;

        private readonly GridVirtual grid;
        internal readonly List<ColumnInfo> list = new List<ColumnInfo>();

        internal ColumnInfoCollection(GridVirtual grid)
        {
            this.grid = grid;
        }

        public int Count { get { return list.Count; } }

        public ColumnInfo this[int index] { get { return list[index]; } }

        internal void SetCount(int count)
        {
            while (list.Count > count)
            {
                ColumnInfo column = list[list.Count - 1];
                list.RemoveAt(list.Count - 1);
                foreach (RowInfo row in grid.Rows)
                    row.cells.Remove(column);
            }
            while (list.Count < count)
                list.Add(new ColumnInfo(grid, DefaultWidth));
            Changed();
        }

        internal void Changed()
        {
            for (int i = 0; i < list.Count; i++)
                list[i].Index = i;
            lefts = null;
            grid.OnRowsColumnsChanged();
        }

        /// <summary>Cached lefts of the columns (one more entry: the right of the last); null when stale.</summary>
        internal int[] lefts;

        /// <summary>Spreads the grid's spare width over the columns whose AutoSizeMode has EnableStretch.</summary>
        public void StretchToFit()
        {
            grid.StretchColumns();
            grid.OnLayoutChanged();
        }

        /// <summary>Left of the column, counted from the left of the first column (not scrolled).</summary>
        internal int GetLeft(int column)
        {
            if (lefts == null)
            {
                int[] l = new int[list.Count + 1];
                for (int i = 0; i < list.Count; i++)
                    l[i + 1] = l[i] + list[i].Width;
                lefts = l;
            }
            return lefts[Math.Max(0, Math.Min(column, list.Count))];
        }

        public int GetWidth(int column)
        {
            return list[column].Width;
        }

        /// <summary>Right of the column, counted from the left of the first column (not scrolled).</summary>
        public int GetRight(int column)
        {
            return GetLeft(column) + list[column].Width;
        }

        /// <summary>Sets the column's width to its widest cell text.</summary>
        internal void AutoSizeColumn(int column)
        {
            int width = 0;
            using (Graphics g = grid.CreateGraphics())
            {
                for (int r = 0; r < grid.Rows.Count; r++)
                {
                    Cell cell = grid.GetCell(r, column);
                    if (cell == null || cell.View == null)
                        continue;
                    width = Math.Max(width, cell.View.Measure(g, cell.DisplayText, grid.Font, int.MaxValue).Width);
                }
            }
            if (width > 0)
                list[column].Width = width;
        }

        /// <summary>The column shown at client x, or null.</summary>
        public int? ColumnAtPoint(int x)
        {
            for (int i = 0; i < list.Count; i++)
            {
                Rectangle r = grid.GetColumnBounds(i);
                if (r.Width > 0 && x >= r.Left && x < r.Right)
                    return i;
            }
            return null;
        }

        public int? FirstVisibleScrollableColumn
        {
            get
            {
                int first = grid.FixedColumns + grid.HScrollBar.Value;
                return first < list.Count ? (int?)first : null;
            }
        }

        public int? LastVisibleScrollableColumn
        {
            get
            {
                int? first = FirstVisibleScrollableColumn;
                if (first == null)
                    return null;
                Rectangle area = grid.GetScrollableArea();
                int last = first.Value;
                for (int i = first.Value; i < list.Count; i++)
                {
                    if (grid.GetColumnBounds(i).Left >= area.Right)
                        break;
                    last = i;
                }
                return last;
            }
        }

        public IEnumerator<ColumnInfo> GetEnumerator()
        {
            return list.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
