/*
 * Cell helpers for SourceGrid tables. An identity value converter, and a controller that turns key
 * presses and mouse actions on cells into plain events. A controller that starts editing when a
 * numeric character is typed. Two numeric range editors whose limits and display decimals follow a
 * linked setting or realtime item and refresh when its scale changes.
 */
using System;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using SourceGrid;
using FenleLin.ECUCom;

namespace FenleLin.ECUGuiCtrl.Grid
{
    /// <summary>
    /// Display and real values are identical; the converter applies no scaling in either direction.
    /// </summary>
    public class ValueConverterDefault : IValueConverterBase
    {
        public double ToDisplayValue(double val)
        {
            return val;
        }

        public double ToRealValue(double val)
        {
            return val;
        }
    }

    public class ClickEventController : SourceGrid.Cells.Controllers.ControllerBase
    {
        public event MouseEventHandler rightClickEvent;
        public event EventHandler doubleClickEvent;
        public event EventHandler leftClickEvent;
        public event EventHandler FocusEnteredEvent;
        public event EventHandler InsertEvent;
        public event EventHandler RemoveEvent;
        public event EventHandler InterpolateHEvent;
        public event EventHandler InterpolateVEvent;
        public event EventHandler InterpolateEvent;
        public event EventHandler MathMEvent;
        public event EventHandler SmoothEvent;
        public event EventHandler PgUpEvent;
        public event EventHandler PgDnEvent;

        /// <summary>
        /// When true, a right click first focuses the cell where the mouse was pressed, then fires
        /// rightClickEvent.
        /// </summary>
        public bool selectSingleCell = false;

        /// <summary>
        /// Each key is checked on its own and raises its event before base handling runs. S is
        /// skipped while Ctrl is held, leaving Ctrl+S to other handling. No other modifier is
        /// checked, so Ctrl+I, for example, still raises InterpolateEvent.
        /// </summary>
        public override void OnKeyDown(CellContext sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Insert)
                InsertEvent?.Invoke(this, e);
            if (e.KeyCode == Keys.Delete)
                RemoveEvent?.Invoke(this, e);
            if (e.KeyCode == Keys.I)
                InterpolateEvent?.Invoke(this, e);
            if (e.KeyCode == Keys.H)
                InterpolateHEvent?.Invoke(this, e);
            if (e.KeyCode == Keys.V)
                InterpolateVEvent?.Invoke(this, e);
            if (e.KeyCode == Keys.S && e.Control == false)
                SmoothEvent?.Invoke(this, e);
            if (e.KeyCode == Keys.M)
                MathMEvent?.Invoke(this, e);
            if (e.KeyCode == Keys.PageUp)
                PgUpEvent?.Invoke(this, e);
            if (e.KeyCode == Keys.PageDown)
                PgDnEvent?.Invoke(this, e);

            base.OnKeyDown(sender, e);
        }


        public override void OnMouseUp(CellContext sender, MouseEventArgs e)
        {
            // In the mouse, click and focus handlers, base handling runs before the custom event,
            // the reverse of the order in OnKeyDown.
            base.OnMouseUp(sender, e);

            if (e.Button == MouseButtons.Right)
            {
                if (selectSingleCell)
                {
                    Position selectPos = new Position(sender.Grid.MouseDownPosition.Row, sender.Grid.MouseDownPosition.Column);
                    sender.Grid.Selection.Focus(selectPos, true);
                }
                // Handlers get the MouseEventArgs, so they can read the click location.
                rightClickEvent?.Invoke(this, e);
            }
        }

        public override void OnDoubleClick(CellContext sender, EventArgs e)
        {
            base.OnDoubleClick(sender, e);

            doubleClickEvent?.Invoke(this, e);
        }

        public override void OnClick(CellContext sender, EventArgs e)
        {
            base.OnClick(sender, e);      
            
            leftClickEvent?.Invoke(this, e);
        }


        public override void OnFocusEntered(CellContext sender, EventArgs e)
        {
            base.OnFocusEntered(sender, e);
            
            FocusEnteredEvent?.Invoke(this, e);
        }
    }

    /// <summary>
    /// Lets typing a digit, minus, comma, dot or star start editing a cell and pass that character
    /// on to the editor.
    /// </summary>
    public class TableEditStartController : SourceGrid.Cells.Controllers.ControllerBase
    {
        public override void OnKeyPress(CellContext sender, KeyPressEventArgs e)
        {
            base.OnKeyPress(sender, e);

            bool isEditable = char.IsNumber(e.KeyChar) || e.KeyChar == '-' || e.KeyChar == ',' || e.KeyChar == '.' || e.KeyChar == 0x08 || e.KeyChar == '*';
            // Backspace passes isEditable but fails the IsControl test, so only printable
            // characters start an edit. Cells with no editor, or cells already being edited, are
            // left to normal key handling.
            if (isEditable && sender.Cell.Editor != null && sender.IsEditing() == false && char.IsControl(e.KeyChar) == false)
            {
                // The key is marked handled because it is forwarded to the editor below.
                e.Handled = true;

                // start editing 
                sender.StartEdit();
                // send the char to the starting editor (this should be a TextBox)
                sender.Cell.Editor.SendCharToEditor(e.KeyChar);
            }
        }
    }

    /// <summary>
    /// Numeric editor whose MinValue, MaxValue and DisplayDecimals mirror an ECUSetting and are
    /// reread on each ScaleChanged.
    /// </summary>
    public class NumericRangeEditorSettingsLinked : NumericRangeEditor
    {
        private ECUSetting linkedSetting;

        public NumericRangeEditorSettingsLinked(ECUSetting settingToLink)
        {
            linkedSetting = settingToLink;

            // The handler is subscribed before the first update and is never removed in this
            // class, so the setting keeps a reference to this editor.
            linkedSetting.ScaleChanged += SettingToLink_ScaleChanged;
            UpdateScaleMinMax();
        }

        private void SettingToLink_ScaleChanged(object sender, EventArgs e)
        {
            UpdateScaleMinMax();
        }

        private void UpdateScaleMinMax()
        {
            MinValue = linkedSetting.MinVal;
            MaxValue = linkedSetting.MaxVal;

            DisplayDecimals = FenleLin.Misc.MiscStatic.GetDecimalsFromScale(linkedSetting.Scale);
        }
    }

    /// <summary>
    /// Same pattern as the setting-linked editor, but it follows the realtime item at rtIndex.
    /// </summary>
    public class NumericRangeEditorRTHandlerLinked : NumericRangeEditor
    {
        private ECURealtimeDataHandler rtHandler;
        private int rtIndex;

        public NumericRangeEditorRTHandlerLinked(ECURealtimeDataHandler realtimeDataHandler, int rtIndex_)
        {
            rtHandler = realtimeDataHandler;
            rtIndex = rtIndex_;

            rtHandler[rtIndex].ScaleChanged += SettingToLink_ScaleChanged;
            UpdateScaleMinMax();
        }

        private void SettingToLink_ScaleChanged(object sender, EventArgs e)
        {
            UpdateScaleMinMax();
        }

        private void UpdateScaleMinMax()
        {
            // The item is looked up again through the indexer on each update instead of being
            // stored.
            MinValue = rtHandler[rtIndex].MinValue;
            MaxValue = rtHandler[rtIndex].MaxValue;

            DisplayDecimals = FenleLin.Misc.MiscStatic.GetDecimalsFromScale(rtHandler[rtIndex].Scale);
        }
    }
}
