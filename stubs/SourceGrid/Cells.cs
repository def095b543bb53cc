// Stand-in for SourceGrid.Cells, written from this project's callers: a cell holds a value, an
// optional editor, a view and its controllers.
using System;
using System.Collections.Generic;
using SourceGrid.Cells.Controllers;

namespace SourceGrid.Cells
{
    public class Cell
    {
        private object value;
        private Views.Cell view;
        internal GridVirtual grid;
        internal RowInfo rowInfo;
        internal ColumnInfo columnInfo;

        public Cell()
            : this(null)
        {
        }

        public Cell(object value)
        {
            this.value = value;
            Controller = new ControllerContainer();
            view = CreateDefaultView();
        }

        /// <summary>The value and its type; a value of another type is converted to it.</summary>
        public Cell(object value, Type type)
            : this(ConvertTo(value, type))
        {
        }

        private static object ConvertTo(object value, Type type)
        {
            if (value == null || type == null || type.IsInstanceOfType(value))
                return value;
            return System.ComponentModel.TypeDescriptor.GetConverter(type).ConvertFrom(null, System.Globalization.CultureInfo.CurrentCulture, value);
        }

        protected virtual Views.Cell CreateDefaultView()
        {
            return new Views.Cell();
        }

        public GridVirtual Grid { get { return grid; } }

        public int Row { get { return grid != null ? rowInfo.Index : Position.EmptyIndex; } }

        public int Column { get { return grid != null ? columnInfo.Index : Position.EmptyIndex; } }

        /// <summary>Setting it on a cell in a grid raises the controllers' OnValueChanged (when it differs).</summary>
        public object Value
        {
            get { return value; }
            set
            {
                if (grid != null)
                {
                    CellContext context = new CellContext(grid, new Position(Row, Column), this);
                    context.Value = value;
                }
                else
                    this.value = value;
            }
        }

        internal void SetValueNoEvents(object newValue)
        {
            value = newValue;
        }

        public Editors.EditorBase Editor { get; set; }

        /// <summary>Any data the caller keeps with the cell.</summary>
        public object Tag { get; set; }

        public Views.Cell View
        {
            get { return view; }
            set
            {
                view = value;
                if (grid != null)
                    grid.Invalidate();
            }
        }

        public ControllerContainer Controller { get; private set; }

        public void AddController(ControllerBase controller)
        {
            Controller.AddController(controller);
        }

        public void RemoveController(ControllerBase controller)
        {
            Controller.RemoveController(controller);
        }

        /// <summary>The text shown: the editor's display string of the value, else the value's own text.</summary>
        public string DisplayText
        {
            get
            {
                if (Editor != null)
                    return Editor.ValueToDisplayString(value);
                return value == null ? string.Empty : Convert.ToString(value, System.Globalization.CultureInfo.CurrentCulture);
            }
        }

        public override string ToString()
        {
            return DisplayText;
        }
    }

    /// <summary>A header cell: header look, and it takes no focus.</summary>
    public class Header : Cell
    {
        public Header()
            : this(null)
        {
        }

        public Header(object value)
            : base(value)
        {
            AddController(Unselectable.Default);
            ResizeEnabled = true;
        }

        /// <summary>Whether the user may resize the header's row or column; this grid has no mouse resizing, so it only records the wish.</summary>
        public bool ResizeEnabled { get; set; }

        protected override Views.Cell CreateDefaultView()
        {
            return new Views.ColumnHeader();
        }
    }

    public class RowHeader : Header
    {
        public RowHeader()
            : this(null)
        {
        }

        public RowHeader(object value)
            : base(value)
        {
        }
    }

    /// <summary>A column header; in the fixed rows a click sorts the rows below by its column.</summary>
    public class ColumnHeader : Header
    {
        public ColumnHeader()
            : this(null)
        {
        }

        public ColumnHeader(object value)
            : base(value)
        {
            AutomaticSortEnabled = true;
            AddController(SortableHeader.Default);
        }

        public bool AutomaticSortEnabled { get; set; }

        /// <summary>Compares whole rows of values; null compares this column's values.</summary>
        public IComparer<object[]> SortComparer { get; set; }

        internal bool SortAscending;
    }

    /// <summary>A cell drawn as a push button; its controllers get the click.</summary>
    public class Button : Cell
    {
        public Button()
            : this(null)
        {
        }

        public Button(object value)
            : base(value)
        {
        }

        protected override Views.Cell CreateDefaultView()
        {
            return new Views.Button();
        }
    }
}
