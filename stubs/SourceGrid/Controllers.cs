// Stand-in for SourceGrid.Cells.Controllers, written from this project's callers: the objects a
// grid and its cells pass their input, focus, edit and value events to.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

namespace SourceGrid.Cells.Controllers
{
    /// <summary>Receives a cell's events; every method does nothing until overridden.</summary>
    public class ControllerBase
    {
        public virtual void OnKeyDown(CellContext sender, KeyEventArgs e) { }
        public virtual void OnKeyUp(CellContext sender, KeyEventArgs e) { }
        public virtual void OnKeyPress(CellContext sender, KeyPressEventArgs e) { }
        public virtual void OnMouseDown(CellContext sender, MouseEventArgs e) { }
        public virtual void OnMouseUp(CellContext sender, MouseEventArgs e) { }
        public virtual void OnMouseMove(CellContext sender, MouseEventArgs e) { }
        public virtual void OnClick(CellContext sender, EventArgs e) { }
        public virtual void OnDoubleClick(CellContext sender, EventArgs e) { }
        /// <summary>Cancelling keeps the focus off the cell.</summary>
        public virtual void OnFocusEntering(CellContext sender, CancelEventArgs e) { }
        public virtual void OnFocusEntered(CellContext sender, EventArgs e) { }
        /// <summary>Cancelling stops the edit from starting.</summary>
        public virtual void OnEditStarting(CellContext sender, CancelEventArgs e) { }
        public virtual void OnEditStarted(CellContext sender, EventArgs e) { }
        public virtual void OnEditEnded(CellContext sender, EventArgs e) { }
        public virtual void OnValueChanged(CellContext sender, EventArgs e) { }
    }

    /// <summary>The controllers of one cell or of a whole grid, called in the order they were added.</summary>
    public class ControllerContainer
    {
        private readonly List<ControllerBase> controllers = new List<ControllerBase>();

        public int Count { get { return controllers.Count; } }

        public void AddController(ControllerBase controller)
        {
            if (controller != null && !controllers.Contains(controller))
                controllers.Add(controller);
        }

        public void RemoveController(ControllerBase controller)
        {
            controllers.Remove(controller);
        }

        /// <summary>The first controller of exactly this type, or null.</summary>
        public ControllerBase FindController(Type type)
        {
            foreach (ControllerBase c in controllers)
                if (c.GetType() == type)
                    return c;
            return null;
        }

        /// <summary>Calls the action on a copy, so a controller may add or remove controllers meanwhile.</summary>
        internal void Raise(Action<ControllerBase> action)
        {
            foreach (ControllerBase c in controllers.ToArray())
                action(c);
        }
    }

    /// <summary>Selects cells with the mouse: press focuses (Ctrl adds, Shift extends), drag extends.</summary>
    public class MouseSelection : ControllerBase
    {
        public static readonly MouseSelection Default = new MouseSelection();

        public override void OnMouseDown(CellContext sender, MouseEventArgs e)
        {
            if (e.Button != MouseButtons.Left)
                return;
            GridVirtual grid = sender.Grid;
            Selection.SelectionBase selection = grid.Selection;
            bool ctrl = (Control.ModifierKeys & Keys.Control) == Keys.Control && (grid.SpecialKeys & GridSpecialKeys.CtrlMouseSelection) != 0;
            bool shift = (Control.ModifierKeys & Keys.Shift) == Keys.Shift && (grid.SpecialKeys & GridSpecialKeys.ShiftMouseSelection) != 0;
            if (shift && selection.EnableMultiSelection && !selection.ActivePosition.IsEmpty())
            {
                selection.ResetSelection(true);
                selection.SelectRange(new Range(selection.ActivePosition, sender.Position), true);
            }
            else
            {
                selection.Focus(sender.Position, !(ctrl && selection.EnableMultiSelection));
            }
        }

        public override void OnMouseMove(CellContext sender, MouseEventArgs e)
        {
            GridVirtual grid = sender.Grid;
            if (e.Button != MouseButtons.Left || !grid.Selection.EnableMultiSelection)
                return;
            if (grid.MouseDownPosition.IsEmpty() || grid.MouseDownPosition != grid.Selection.ActivePosition)
                return;
            int? row = grid.Rows.RowAtPoint(e.Y);
            int? column = grid.Columns.ColumnAtPoint(e.X);
            if (row == null || column == null)
                return;
            grid.ChangeMouseSelectionCorner(new Position(row.Value, column.Value));
        }

        public override void OnMouseUp(CellContext sender, MouseEventArgs e)
        {
            sender.Grid.MouseSelectionFinish();
        }
    }

    /// <summary>Keeps the focus (and so the selection) off the cell.</summary>
    public class Unselectable : ControllerBase
    {
        public static readonly Unselectable Default = new Unselectable();

        public override void OnFocusEntering(CellContext sender, CancelEventArgs e)
        {
            e.Cancel = true;
        }
    }

    /// <summary>Passes a cell's clicks and value changes on as events; the sender is the CellContext.</summary>
    public class CustomEvents : ControllerBase
    {
        public event EventHandler Click;
        public event EventHandler DoubleClick;
        public event EventHandler ValueChanged;

        public override void OnClick(CellContext sender, EventArgs e)
        {
            Click?.Invoke(sender, e);
        }

        public override void OnDoubleClick(CellContext sender, EventArgs e)
        {
            DoubleClick?.Invoke(sender, e);
        }

        public override void OnValueChanged(CellContext sender, EventArgs e)
        {
            ValueChanged?.Invoke(sender, e);
        }
    }

    /// <summary>A button cell's action: Executed is raised on a left click or on Space/Enter; the sender is the CellContext.</summary>
    public class Button : ControllerBase
    {
        public event EventHandler Executed;

        public override void OnClick(CellContext sender, EventArgs e)
        {
            Executed?.Invoke(sender, e);
        }

        public override void OnKeyDown(CellContext sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Space || e.KeyCode == Keys.Enter)
            {
                e.Handled = true;
                Executed?.Invoke(sender, EventArgs.Empty);
            }
        }
    }

    /// <summary>A column header's sorting: a click on a header in the fixed rows sorts the rows below, reversing on each click.</summary>
    internal class SortableHeader : ControllerBase
    {
        public static readonly SortableHeader Default = new SortableHeader();

        public override void OnClick(CellContext sender, EventArgs e)
        {
            ColumnHeader header = sender.Cell as ColumnHeader;
            Grid grid = sender.Grid as Grid;
            if (header == null || grid == null || !header.AutomaticSortEnabled || !grid.EnableSort || sender.Position.Row >= grid.FixedRows)
                return;
            header.SortAscending = !header.SortAscending;
            grid.SortRangeRows(sender.Position.Column, header.SortAscending, header.SortComparer);
        }
    }
}
