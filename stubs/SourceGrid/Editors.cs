// Stand-in for SourceGrid.Cells.Editors, written from this project's callers: an editor converts
// between a cell's value and its text, shows a control over the cell while editing, and commits
// the edited value to the cell (raising the controllers' edit and value events).
using System;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using DevAge.ComponentModel;

namespace SourceGrid.Cells.Editors
{
    public abstract class EditorBase
    {
        protected EditorBase(Type valueType)
        {
            ValueType = valueType;
            EditableMode = EditableMode.Default;
        }

        public Type ValueType { get; private set; }

        public EditableMode EditableMode { get; set; }

        public bool IsEditing { get; private set; }

        /// <summary>The cell being edited; CellContext.Empty when not editing.</summary>
        public CellContext EditCellContext { get; private set; } = CellContext.Empty;

        /// <summary>Hook on text-to-value conversion: set Value and ConvertingStatus.Completed to decide the result.</summary>
        protected virtual void OnConvertingObjectToValue(ConvertingObjectEventArgs e)
        {
        }

        /// <summary>Hook on value-to-text conversion: set Value and ConvertingStatus.Completed to decide the text.</summary>
        protected virtual void OnConvertingValueToDisplayString(ConvertingObjectEventArgs e)
        {
        }

        /// <summary>Turns an object (typically the edited text) into a value of ValueType; throws FormatException when it can't.</summary>
        public object ObjectToValue(object obj)
        {
            ConvertingObjectEventArgs e = new ConvertingObjectEventArgs(obj, ValueType);
            OnConvertingObjectToValue(e);
            if (e.ConvertingStatus == ConvertingStatus.Completed)
                return e.Value;
            if (e.ConvertingStatus == ConvertingStatus.Error)
                throw new FormatException("Invalid value");
            object value = e.Value;
            if (value == null || ValueType == null || ValueType.IsInstanceOfType(value))
                return value;
            if (value is string && ((string)value).Length == 0 && !ValueType.IsValueType)
                return null;
            try
            {
                return TypeDescriptor.GetConverter(ValueType).ConvertFrom(null, CultureInfo.CurrentCulture, value);
            }
            catch (Exception ex)
            {
                throw new FormatException("Invalid value", ex);
            }
        }

        /// <summary>The text a value is shown as.</summary>
        public string ValueToDisplayString(object value)
        {
            ConvertingObjectEventArgs e = new ConvertingObjectEventArgs(value, typeof(string));
            OnConvertingValueToDisplayString(e);
            if (e.Value == null)
                return string.Empty;
            return Convert.ToString(e.Value, CultureInfo.CurrentCulture);
        }

        /// <summary>Starts editing the cell: false when not allowed (another edit won't end, or a controller cancels).</summary>
        public bool StartEdit(CellContext context)
        {
            if (context.Cell == null || context.Grid == null)
                return false;
            if (IsEditing && EditCellContext.Position == context.Position && EditCellContext.Grid == context.Grid)
                return true;
            EditorBase current = context.Grid.ActiveEditor;
            if (current != null && current != this && current.IsEditing && !current.EndEdit(false))
                return false;
            if (IsEditing && !EndEdit(false))
                return false;
            CancelEventArgs cancel = new CancelEventArgs();
            context.Grid.RaiseCellEvent(context, c => c.OnEditStarting(context, cancel));
            if (cancel.Cancel)
                return false;
            EditCellContext = context;
            IsEditing = true;
            context.Grid.ActiveEditor = this;
            ShowEditControl(context);
            context.Grid.RaiseCellEvent(context, c => c.OnEditStarted(context, EventArgs.Empty));
            return true;
        }

        /// <summary>Ends the edit: commits the value (false when it is not valid: the edit goes on), or with cancel drops it.</summary>
        public bool EndEdit(bool cancel)
        {
            if (!IsEditing)
                return true;
            if (cancel)
                UndoEditValue();
            else if (!ApplyEdit())
                return false;
            CellContext context = EditCellContext;
            IsEditing = false;
            EditCellContext = CellContext.Empty;
            if (context.Grid.ActiveEditor == this)
                context.Grid.ActiveEditor = null;
            HideEditControl(context);
            context.Grid.RaiseCellEvent(context, c => c.OnEditEnded(context, EventArgs.Empty));
            context.Grid.Invalidate();
            return true;
        }

        /// <summary>Puts the edited value into the cell; false when it is not valid.</summary>
        public virtual bool ApplyEdit()
        {
            if (!IsEditing)
                return false;
            object value;
            if (!TryGetEditedValue(out value))
                return false;
            CellContext context = EditCellContext;
            context.Value = value;
            return true;
        }

        /// <summary>Puts the cell's value back into the edit control.</summary>
        public virtual void UndoEditValue()
        {
        }

        /// <summary>Types the character into the edit control.</summary>
        public virtual void SendCharToEditor(char key)
        {
        }

        protected abstract bool TryGetEditedValue(out object value);

        protected abstract void ShowEditControl(CellContext context);

        protected abstract void HideEditControl(CellContext context);
    }

    /// <summary>An editor that edits through a control laid over the cell.</summary>
    public abstract class EditorControlBase : EditorBase
    {
        private Control control;

        protected EditorControlBase(Type valueType)
            : base(valueType)
        {
        }

        protected abstract Control CreateControl();

        public Control Control
        {
            get
            {
                if (control == null)
                {
                    control = CreateControl();
                    control.Visible = false;
                    control.KeyDown += ControlKeyDown;
                    control.Leave += ControlLeave;
                }
                return control;
            }
        }

        protected override void ShowEditControl(CellContext context)
        {
            Control c = Control;
            if (c.Parent != context.Grid)
            {
                if (c.Parent != null)
                    c.Parent.Controls.Remove(c);
                context.Grid.Controls.Add(c);
            }
            SetEditValue(context.Value);
            c.Bounds = context.Grid.GetCellRectangle(context.Position);
            c.Visible = true;
            c.BringToFront();
            c.Focus();
        }

        protected override void HideEditControl(CellContext context)
        {
            bool hadFocus = control != null && control.ContainsFocus;
            if (control != null)
                control.Visible = false;
            if (hadFocus && !context.Grid.IsDisposed)
                context.Grid.Focus();
        }

        protected abstract void SetEditValue(object value);

        public override void UndoEditValue()
        {
            if (IsEditing)
                SetEditValue(EditCellContext.Value);
        }

        /// <summary>Enter commits, Escape cancels, Tab commits and moves on; the cell's controllers see these keys first.</summary>
        private void ControlKeyDown(object sender, KeyEventArgs e)
        {
            if (!IsEditing)
                return;
            bool enter = e.KeyCode == Keys.Return && !AcceptsReturn;
            if (!enter && e.KeyCode != Keys.Escape && e.KeyCode != Keys.Tab)
                return;
            CellContext context = EditCellContext;
            context.Grid.RaiseCellEvent(context, c => c.OnKeyDown(context, e));
            if (e.Handled || !IsEditing)
                return;
            e.Handled = true;
            e.SuppressKeyPress = true;
            if (e.KeyCode == Keys.Escape)
                EndEdit(true);
            else if (EndEdit(false) && e.KeyCode == Keys.Tab)
                context.Grid.MoveFocus(0, e.Shift ? -1 : 1);
        }

        protected virtual bool AcceptsReturn { get { return false; } }

        private void ControlLeave(object sender, EventArgs e)
        {
            if (IsEditing && !EndEdit(false))
                EndEdit(true);
        }
    }

    /// <summary>Edits the value as text in a DevAgeTextBox.</summary>
    public class TextBox : EditorControlBase
    {
        public TextBox(Type valueType)
            : base(valueType)
        {
        }

        protected override Control CreateControl()
        {
            DevAge.Windows.Forms.DevAgeTextBox box = new DevAge.Windows.Forms.DevAgeTextBox();
            box.BorderStyle = BorderStyle.None;
            box.TextToValue = text => ObjectToValue(text);
            box.ValueToText = value => ValueToDisplayString(value);
            box.KeyPress += (s, e) => OnKeyPress(e);
            return box;
        }

        public new DevAge.Windows.Forms.DevAgeTextBox Control
        {
            get { return (DevAge.Windows.Forms.DevAgeTextBox)base.Control; }
        }

        protected override bool AcceptsReturn { get { return Control.Multiline && Control.AcceptsReturn; } }

        /// <summary>A key typed in the text box; set Handled to drop it.</summary>
        protected virtual void OnKeyPress(KeyPressEventArgs e)
        {
        }

        protected override void SetEditValue(object value)
        {
            Control.Value = value;
            Control.SelectAll();
        }

        /// <summary>Runs the text box's Validating handlers, then converts the text.</summary>
        protected override bool TryGetEditedValue(out object value)
        {
            value = null;
            if (!Control.ValidateValue())
                return false;
            try
            {
                value = Control.Value;
                return true;
            }
            catch (FormatException)
            {
                return false;
            }
        }

        public override void SendCharToEditor(char key)
        {
            if (!IsEditing)
                return;
            Control.Text = key.ToString();
            Control.SelectionStart = Control.Text.Length;
        }
    }
}
