/*
 * Binds a straight run of ValueTableGrid cells to the list of an ECUSetting, converting values
 * between display units and real units. SetLowHighIndexPosition fixes the run, and PositionToIndex
 * and IndexToPosition map between cells and list indices. After Link, the setting's load and
 * scale-change events, and optionally the change event of one realtime value, rewrite the cells
 * from the list. Edits flow back through OnValueChanged unless the controller is read-only. Jog
 * keys step the selected cells by an amount derived from the setting's Scale, and every ended edit
 * is passed to the grid's ApplyEditedValue.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using SourceGrid;
using SourceGrid.Cells;
using SourceGrid.Cells.Controllers;
using FenleLin.ECUCom;

namespace FenleLin.ECUGuiCtrl.Grid
{
    /// <summary>
    /// Controller to detect Allow to detect Key Down Events
    /// </summary>
    public class LinkedListController : ControllerBase
    {
        private EventHandler _onSettingsLoaded;
        private Axis _axisType;
        private bool _readOnly;
        private static int _loadCount = 0;
        private int thisLoad;
        private IValueConverterBase m_valueConverter;
        private ECUSetting m_axisSetting;

        private SourceGrid.Position _lowIndexPos, _highIndexPos;

        private ValueTableGrid _linkedListGridHandler;

        /// <summary>
        /// -1 means no realtime value is linked, and Link and UnLink then skip the realtime
        /// subscription.
        /// </summary>
        private int m_valueControllerIndex = -1;

        public LinkedListController(ValueTableGrid parentGrid, Axis axisType, bool readOnly)
        {
            _linkedListGridHandler = parentGrid;
            _axisType = axisType;

            _readOnly = readOnly;
            // Each instance takes the next value of the counter that all instances share.
            thisLoad = _loadCount++;

            m_valueConverter = new PassThroughValueConverter();
            _onSettingsLoaded = new EventHandler(_settingsControllerOnUpdate);
        }

        /// <summary>
        /// Handle Key Event - specifically, keypad +/- with modifier keys
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public override void OnKeyDown(SourceGrid.CellContext sender, System.Windows.Forms.KeyEventArgs e)
        {
            // Check we're interested in this event
            if (m_axisSetting != null && ((e.KeyCode == System.Windows.Forms.Keys.Q) || (e.KeyCode == System.Windows.Forms.Keys.W) || (e.KeyCode == System.Windows.Forms.Keys.Prior) || (e.KeyCode == System.Windows.Forms.Keys.Next) || (e.KeyCode == System.Windows.Forms.Keys.Add) || (e.KeyCode == System.Windows.Forms.Keys.Subtract) || (e.KeyCode == System.Windows.Forms.Keys.OemMinus) || (e.KeyCode == Keys.Oemplus)))
            {
                // Prevent processing
                e.SuppressKeyPress = true;

                // Handle up/down
                double delta = m_axisSetting.Scale * 10.0;
                // Jog keys do nothing until a setting is linked. The step is ten times Scale,
                // except that a Scale of exactly 1.0 gives a step of 1: Scale 0.5 gives 5, Scale 1
                // gives 1, Scale 2 gives 20.
                if (m_axisSetting.Scale == 1.0)
                {
                    delta = m_axisSetting.Scale;
                }

                // W, Prior (PageUp), Add and Oemplus step up; Q, Next (PageDown), Subtract and
                // OemMinus step down.
                if (e.KeyCode != Keys.W && e.KeyCode != Keys.Prior && e.KeyCode != Keys.Add && e.KeyCode != Keys.Oemplus)
                {
                    delta = -delta;
                }

                // Handle short cut
                if (e.Control)
                {
                    // With Scale 0.5, Ctrl+Shift+W gives 5 × 0.1 × 5 = +2.5.
                    delta *= 0.1;
                }

                // Handle shift key
                if (e.Shift)
                {
                    delta *= 5.0;
                }

                // Handle change for selection
                foreach (SourceGrid.Position cellPos in (System.Collections.Generic.List<Position>)sender.Grid.Selection.GetSelectionRegion().GetCellsPositions())
                {
                    // Get cell
                    if (_linkedListGridHandler[cellPos] == null)
                    {
                        continue;
                    }

                    bool checkRange = _linkedListGridHandler[cellPos].Editor.GetType() != typeof(NumericRangeEditor);
                    if (_linkedListGridHandler[cellPos].GetType() == typeof(Cell))
                    {
                        NumericRangeEditor editor = (NumericRangeEditor)_linkedListGridHandler[cellPos].Editor;

                        // jog the value up/down
                        if (m_valueConverter.GetType() == typeof(ValueConverterResistanceSensor))
                        {
                            // Fix to allow higher resistance change
                            double minValue = AppUtilities.ConvertTemperatureToSensorValue(0.05);
                            // For the resistance sensor converter, the step is multiplied by 100
                            // and the result is held between the values AppUtilities returns for
                            // 0.05 and 4.91, instead of the editor's limits.
                            double maxValue = AppUtilities.ConvertTemperatureToSensorValue(4.91);
                            _linkedListGridHandler[cellPos].Value = Math.Max(Math.Min((double)(_linkedListGridHandler[cellPos].Value) + delta * 100.0, maxValue), minValue);
                        }
                        else
                        {
                            // Otherwise the result is held within the editor's MinValue and
                            // MaxValue; a cell at 3 with a step of -5 and MinValue 0 becomes 0.
                            _linkedListGridHandler[cellPos].Value = Math.Max(Math.Min((double)(_linkedListGridHandler[cellPos].Value) + delta, editor.MaxValue), editor.MinValue);
                        }
                    }
                }
            }

            // Continue processing
            base.OnKeyDown(sender, e);
        }

        /// <summary>
        /// When editing ends (Enter pressed of focus change), apply the edited value
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public override void OnEditEnded(CellContext sender, EventArgs e)
        {
            base.OnEditEnded(sender, e);

            // No confirmation key is checked; every ended edit reaches the grid.
            _linkedListGridHandler.ApplyEditedValue(sender);
        }

        /// <summary>
        /// Watch for value changes
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public override void OnValueChanged(CellContext sender, EventArgs e)
        {
            base.OnValueChanged(sender, e);

            // Also no value to update without setting
            if (m_axisSetting == null)
            {
                return;
            }

            // Get the new channel values and update
            int pos = PositionToIndex(sender.Position);

            // Read-only controllers never write to the list. A cell off the run has already made
            // PositionToIndex throw.
            if (!_readOnly)
            {
                // The cell's display value is converted to real units and stored at the matching
                // list index.
                m_axisSetting.GetList()[pos] = m_valueConverter.ToRealValue((double)sender.Value);
            }
        }

        public IValueConverterBase ValueConverter
        {
            get
            {
                return m_valueConverter;
            }

            set
            {
                m_valueConverter = value;
            }
        }

        public void Link(ECUSetting setting, int RTIndex)
        {
            if (setting == null)
            {
                // A null setting is ignored, and any earlier link stays in place.
                return;
            }

            m_axisSetting = setting;
            m_valueControllerIndex = RTIndex;
            m_axisSetting.SettingLoaded += _onSettingsLoaded;
            m_axisSetting.ScaleChanged += _onSettingsLoaded;

            if (m_valueControllerIndex != -1 )
            {
                // With a realtime index, the same handler also listens to that realtime value, so
                // the cells are rewritten whenever it changes.
                _linkedListGridHandler.GetRealtimeData()[m_valueControllerIndex].AddValueChanged(_onSettingsLoaded);
            }
        }

        public void UnLink()
        {
            // Needs an earlier Link with a non-null setting; it detaches from the realtime index
            // stored at that time.
            m_axisSetting.SettingLoaded -= _onSettingsLoaded;
            m_axisSetting.ScaleChanged -= _onSettingsLoaded;

            if (m_valueControllerIndex != -1)
            {
                _linkedListGridHandler.GetRealtimeData()[m_valueControllerIndex].RemoveValueChanged(_onSettingsLoaded);
            }
        }

        private void _settingsControllerOnUpdate(object sender, EventArgs e)
        {
            // The list is fetched once per update, and entries 0 to max - 1 are written into the
            // cells from IndexToPosition(0) onward. Each of those positions must hold a cell,
            // because none is checked for null.
            EcuTable selectedList = m_axisSetting.GetList();

            int max = 0;

            // The X axis spans the column count, and every other axis type spans the row count.
            if (_axisType == Axis.X)
            {
                max = _linkedListGridHandler.GetColumnCount();

            }
            else
            {
                max = _linkedListGridHandler.GetRowCount();

            }

            for (int x = 0; x < max; x++)
            {
                SourceGrid.Position pos = IndexToPosition(x);

                // List entries are converted from real units to display units before they are
                // shown.
                double value = m_valueConverter.ToDisplayValue(selectedList[x]);

                _linkedListGridHandler[pos].Value = value;
            }
        }

        /// <summary>
        /// This must be called before any index conversion.
        /// </summary>
        public void SetLowHighIndexPosition(Position LowPos, Position HighPos)
        {
            _lowIndexPos = LowPos;
            _highIndexPos = HighPos;
        }

        /// <summary>
        /// The index is the distance from _lowIndexPos counted toward _highIndexPos; with low (1,3)
        /// and high (1,10), cell (1,7) gives 4.
        /// </summary>
        public int PositionToIndex(SourceGrid.Position pos)
        {
            if (_lowIndexPos.Column == _highIndexPos.Column && _lowIndexPos.Column == pos.Column)
            {
                if (_highIndexPos.Row > _lowIndexPos.Row)
                {
                    return pos.Row - _lowIndexPos.Row;
                }

                return _lowIndexPos.Row - pos.Row;
            }

            if (_lowIndexPos.Row == _highIndexPos.Row && _lowIndexPos.Row == pos.Row)
            {
                if (_highIndexPos.Column > _lowIndexPos.Column)
                {
                    return pos.Column - _lowIndexPos.Column;
                }

                return _lowIndexPos.Column - pos.Column;
            }

            // Positions on neither the shared column nor the shared row throw
            // NotImplementedException.
            throw new System.NotImplementedException("Not implemented.");
        }

        /// <summary>
        /// Inverse of PositionToIndex; with low (1,10) and high (1,3), index 4 gives (1,6).
        /// </summary>
        public SourceGrid.Position IndexToPosition(int index)
        {
            int newRow = 0;
            int newColumn = 0;

            if (_lowIndexPos.Column == _highIndexPos.Column)
            {
                newColumn = _lowIndexPos.Column;

                if (_highIndexPos.Row > _lowIndexPos.Row)
                {
                    newRow = _lowIndexPos.Row + index;
                }
                else
                {
                    newRow = _lowIndexPos.Row - index;
                }
            }
            else if (_lowIndexPos.Row == _highIndexPos.Row)
            {
                newRow = _lowIndexPos.Row;

                if (_highIndexPos.Column > _lowIndexPos.Column)
                {
                    newColumn = _lowIndexPos.Column + index;
                }
                else
                {
                    newColumn = _lowIndexPos.Column - index;
                }
            }
            else
            {
                // End cells that share neither a row nor a column give no single direction, so the
                // conversion throws.
                throw new System.NotImplementedException("Not implemented.");
            }

            return new SourceGrid.Position(newRow, newColumn);
        }
    }
}
