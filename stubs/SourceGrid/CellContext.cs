// Stand-in for SourceGrid.CellContext, written from this project's callers: a cell together with
// its grid and position, as handed to every controller.
using System;
using SourceGrid.Cells;

namespace SourceGrid
{
    public struct CellContext
    {
        public static readonly CellContext Empty = new CellContext(null, Position.Empty, null);

        private readonly GridVirtual grid;
        private readonly Position position;
        private readonly Cell cell;

        public CellContext(GridVirtual grid, Position position, Cell cell)
        {
            this.grid = grid;
            this.position = position;
            this.cell = cell;
        }

        public CellContext(GridVirtual grid, Position position)
            : this(grid, position, grid != null ? grid.GetCell(position) : null)
        {
        }

        public GridVirtual Grid { get { return grid; } }

        public Position Position { get { return position; } }

        public Cell Cell { get { return cell; } }

        public bool IsEmpty()
        {
            return grid == null || cell == null;
        }

        /// <summary>The cell's value. Setting a different value raises the controllers' OnValueChanged and repaints.</summary>
        public object Value
        {
            get { return cell != null ? cell.Value : null; }
            set
            {
                if (cell == null)
                    return;
                if (Equals(cell.Value, value))
                    return;
                cell.SetValueNoEvents(value);
                if (grid != null)
                {
                    CellContext self = this;
                    grid.RaiseCellEvent(self, c => c.OnValueChanged(self, EventArgs.Empty));
                    grid.Invalidate();
                }
            }
        }

        public string DisplayText
        {
            get { return cell != null ? cell.DisplayText : string.Empty; }
        }

        /// <summary>True while this cell is being edited.</summary>
        public bool IsEditing()
        {
            if (cell == null || cell.Editor == null || !cell.Editor.IsEditing)
                return false;
            CellContext edited = cell.Editor.EditCellContext;
            return edited.grid == grid && edited.position == position;
        }

        /// <summary>Starts editing the cell with its editor; false when it has none or the edit can't start.</summary>
        public bool StartEdit()
        {
            if (cell == null || cell.Editor == null)
                return false;
            return cell.Editor.StartEdit(this);
        }

        /// <summary>Ends an edit of this cell: commits the value, or with cancel drops it.</summary>
        public bool EndEdit(bool cancel)
        {
            if (!IsEditing())
                return true;
            return cell.Editor.EndEdit(cancel);
        }
    }
}
