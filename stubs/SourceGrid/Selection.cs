// Stand-in for SourceGrid.Selection, written from this project's callers: the focused cell
// (ActivePosition), the selected ranges, their colours, and the SelectionChanged event.
using System;
using System.ComponentModel;
using System.Drawing;
using DevAge.Drawing;

namespace SourceGrid.Selection
{
    public class SelectionBase
    {
        private readonly GridVirtual grid;
        private readonly RangeRegion region = new RangeRegion();
        private Position activePosition = Position.Empty;

        /// <summary>The corner a keyboard-extended selection grows from: the cell last focused with a reset.</summary>
        internal Position Anchor = Position.Empty;

        public SelectionBase(GridVirtual grid)
        {
            this.grid = grid;
            EnableMultiSelection = true;
            BackColor = Color.FromArgb(40, SystemColors.Highlight);
            FocusBackColor = Color.FromArgb(80, SystemColors.Highlight);
            Border = new RectangleBorder(new BorderLine(SystemColors.Highlight, 1f));
        }

        public GridVirtual Grid { get { return grid; } }

        public bool EnableMultiSelection { get; set; }

        /// <summary>Overlay colour of selected cells.</summary>
        public Color BackColor { get; set; }

        /// <summary>Overlay colour of the focused cell.</summary>
        public Color FocusBackColor { get; set; }

        /// <summary>Drawn around the focused cell.</summary>
        public IBorder Border { get; set; }

        /// <summary>The focused cell, or Position.Empty.</summary>
        public Position ActivePosition { get { return activePosition; } }

        public event RangeRegionChangedEventHandler SelectionChanged;

        /// <summary>A copy of the selected ranges.</summary>
        public RangeRegion GetSelectionRegion()
        {
            RangeRegion copy = new RangeRegion();
            for (int i = 0; i < region.Count; i++)
                copy.Add(region[i]);
            return copy;
        }

        public bool IsSelectedCell(Position position)
        {
            return region.Contains(position);
        }

        /// <summary>
        /// Moves the focus to the cell (Position.Empty takes it away). False when the cell can't take
        /// it (no cell, or a controller such as Unselectable refuses). resetSelection clears the other
        /// selected cells; the focused cell (its row or column in those modes) is always selected.
        /// </summary>
        public bool Focus(Position position, bool resetSelection)
        {
            if (position.IsEmpty())
            {
                LeaveFocus();
                if (resetSelection)
                    ResetSelection(false);
                grid.Invalidate();
                return true;
            }
            Cells.Cell cell = grid.GetCell(position);
            if (cell == null)
                return false;
            CellContext context = new CellContext(grid, position, cell);
            CancelEventArgs cancel = new CancelEventArgs();
            grid.RaiseCellEvent(context, c => c.OnFocusEntering(context, cancel));
            if (cancel.Cancel)
                return false;
            if (position != activePosition)
            {
                if (!LeaveFocus())
                    return false;
                activePosition = position;
            }
            RangeRegion removed = new RangeRegion();
            if (resetSelection)
            {
                removed = GetSelectionRegion();
                region.Clear();
                Anchor = position;
            }
            Range added = Expand(new Range(position, position));
            region.Add(added);
            grid.ShowCell(position);
            grid.RaiseCellEvent(context, c => c.OnFocusEntered(context, EventArgs.Empty));
            OnSelectionChanged(new RangeRegionChangedEventArgs(new RangeRegion(added), removed));
            return true;
        }

        /// <summary>Takes the focus off the focused cell, ending an edit in progress first (false when the edit won't end).</summary>
        private bool LeaveFocus()
        {
            if (activePosition.IsEmpty())
                return true;
            if (grid.ActiveEditor != null && grid.ActiveEditor.IsEditing && !grid.ActiveEditor.EndEdit(false))
                return false;
            activePosition = Position.Empty;
            return true;
        }

        /// <summary>Focuses the first cell of the selection without changing the selection.</summary>
        public bool FocusFirstCell(bool resetSelection)
        {
            if (region.Count == 0)
                return false;
            return Focus(region[0].Start, resetSelection);
        }

        public void SelectCell(Position position, bool select)
        {
            SelectRange(new Range(position, position), select);
        }

        public void SelectRange(Range range, bool select)
        {
            if (range.IsEmpty())
                return;
            range = Clip(Expand(range));
            if (range.IsEmpty())
                return;
            if (select)
            {
                if (!EnableMultiSelection)
                    region.Clear();
                region.Add(range);
                OnSelectionChanged(new RangeRegionChangedEventArgs(new RangeRegion(range), new RangeRegion()));
            }
            else
            {
                region.Remove(range);
                OnSelectionChanged(new RangeRegionChangedEventArgs(new RangeRegion(), new RangeRegion(range)));
            }
        }

        /// <summary>Clears the selection; without mantainFocus the focus goes too.</summary>
        public void ResetSelection(bool mantainFocus)
        {
            RangeRegion removed = GetSelectionRegion();
            if (!mantainFocus)
                LeaveFocus();
            region.Clear();
            OnSelectionChanged(new RangeRegionChangedEventArgs(new RangeRegion(), removed));
        }

        /// <summary>Whole rows or columns in those selection modes.</summary>
        private Range Expand(Range range)
        {
            if (grid.SelectionMode == GridSelectionMode.Row)
                return new Range(range.Start.Row, 0, range.End.Row, Math.Max(0, grid.Columns.Count - 1));
            if (grid.SelectionMode == GridSelectionMode.Column)
                return new Range(0, range.Start.Column, Math.Max(0, grid.Rows.Count - 1), range.End.Column);
            return range;
        }

        private Range Clip(Range range)
        {
            if (grid.Rows.Count == 0 || grid.Columns.Count == 0)
                return Range.Empty;
            int r1 = Math.Max(0, range.Start.Row), c1 = Math.Max(0, range.Start.Column);
            int r2 = Math.Min(grid.Rows.Count - 1, range.End.Row), c2 = Math.Min(grid.Columns.Count - 1, range.End.Column);
            if (r1 > r2 || c1 > c2)
                return Range.Empty;
            return new Range(r1, c1, r2, c2);
        }

        /// <summary>Drops the cells outside the grid, and the focus when its cell is gone (after rows or columns are removed).</summary>
        internal void Trim()
        {
            if (!activePosition.IsEmpty() && (activePosition.Row >= grid.Rows.Count || activePosition.Column >= grid.Columns.Count))
                activePosition = Position.Empty;
            Range all = grid.Rows.Count == 0 || grid.Columns.Count == 0 ? Range.Empty : new Range(0, 0, grid.Rows.Count - 1, grid.Columns.Count - 1);
            RangeRegion kept = new RangeRegion();
            for (int i = 0; i < region.Count; i++)
            {
                Range r = Clip(region[i]);
                if (!r.IsEmpty() && !all.IsEmpty())
                    kept.Add(r);
            }
            region.Clear();
            for (int i = 0; i < kept.Count; i++)
                region.Add(kept[i]);
        }

        protected virtual void OnSelectionChanged(RangeRegionChangedEventArgs e)
        {
            grid.Invalidate();
            SelectionChanged?.Invoke(this, e);
        }
    }
}
