/*
 * Binds one straight run of grid cells, a single row or a single column, to the entries of an axis
 * list setting and keeps the two in step. SetLowHighIndexPosition fixes the two end cells of the
 * run. PositionToIndex and IndexToPosition convert between grid positions and list indices along
 * it. After Link, the parent setting's load and scale-change events rewrite every cell from the
 * list through the value converter, and OnValueChanged sends edited cell values back through
 * ToRealValue unless the controller is read-only. Jog keys step the selected cells by an amount
 * taken from the parent grid's realtime data handler, and the exact runtime type of the parent
 * grid decides which grid-specific calls are made.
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
    public class DynamicAxisController : ControllerBase
    {  
        /// <summary>
        /// One handler serves both setting events and routes them to
        /// UpdateValuesFromSettingsController.
        /// </summary>
        private EventHandler _onSettingsLoaded;
        private Axis _axisType;
        private bool _readOnly;
        /// <summary>
        /// Counter shared by all instances; each constructor stores the current value as its own
        /// thisLoad and then increments it, so the first controller gets 0, the next 1, and so on.
        /// </summary>
        private static int _loadCount = 0;   
        private int thisLoad;
        private IValueConverterBase m_valueConverter;
        private ECUSettingDynamicTable_AxisList m_axisSetting;

        /// <summary>
        /// End cells of the axis run. Every index conversion measures from _lowIndexPos, while
        /// _highIndexPos only decides the direction and whether the run is a row or a column.
        /// </summary>
        private SourceGrid.Position _lowIndexPos, _highIndexPos;

        private SourceGrid.Grid _parentGrid;

        /// <summary>
        /// No events are subscribed here; the cells stay unbound to any setting until Link is
        /// called.
        /// </summary>
        public DynamicAxisController(SourceGrid.Grid parentGrid, Axis axisType, bool readOnly)
        {
            _parentGrid = parentGrid;
            _axisType = axisType;

            _readOnly = readOnly;
            thisLoad = _loadCount++;

            // Until ValueConverter is assigned, values pass unchanged between cells and the
            // setting.
            m_valueConverter = new PassThroughValueConverter();
            _onSettingsLoaded = new EventHandler(_settingsControllerOnUpdate);
        }

        /// <summary>
        /// Only the known grid types expose realtime data; any other parent gives null, and the
        /// jog handler would then throw when it indexes the result.
        /// </summary>
        private ECURealtimeDataHandler _getRealtimeHandler()
        {
            // The comparison is on the exact type, so a subclass of any of these grids falls
            // through to null.
            if (_parentGrid.GetType() == typeof(DynamicTableGrid))
            {
                DynamicTableGrid linkedListGridHandler = (DynamicTableGrid)_parentGrid;
                return linkedListGridHandler.GetRealtimeData();
            }
            else if (_parentGrid.GetType() == typeof(AxisTableGrid))
            {
                return ((AxisTableGrid)_parentGrid).GetRealtimeHandler();
            }
            else if (_parentGrid.GetType() == typeof(CaltaVex.LinkedGridDynamicZAxis))
            {
                return ((CaltaVex.LinkedGridDynamicZAxis)_parentGrid).RealtimeDataHandler;
            }

            return null;
        }

        /// <summary>
        /// Handle Key Event - specifically, keypad +/- with modifier keys
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public override void OnKeyDown(SourceGrid.CellContext sender, System.Windows.Forms.KeyEventArgs e)
        {
            // Check we're interested in this event
            if ((e.KeyCode == System.Windows.Forms.Keys.Q) || (e.KeyCode == System.Windows.Forms.Keys.W) || (e.KeyCode == System.Windows.Forms.Keys.Add) || (e.KeyCode == System.Windows.Forms.Keys.Subtract) || (e.KeyCode == System.Windows.Forms.Keys.OemMinus) || (e.KeyCode == Keys.Oemplus))
            {
                // Prevent processing
                e.SuppressKeyPress = true;

                // Handle up/down
                double delta = 0;
                // The step is ten times the scale factor of the realtime entry named by the linked
                // setting's AxisDataSource. W, Oemplus and Add step up and the other handled keys
                // step down; with a scale factor of 0.5, W gives +5 and Q gives -5.
                if (e.KeyCode == Keys.W || e.KeyCode == Keys.Oemplus || e.KeyCode == Keys.Add)
                {
                    delta = _getRealtimeHandler()[m_axisSetting.AxisDataSource].GetScaleFactor() * 10.0;
                }
                else
                {
                    delta = - _getRealtimeHandler()[m_axisSetting.AxisDataSource].GetScaleFactor() * 10.0;
                }

                // Handle shift key
                if (e.Shift)
                {
                    // With a scale factor of 0.5, Shift+W gives +25.
                    delta *= 5.0;
                }

                // Handle change for selection
                foreach (SourceGrid.Position cellPos in (System.Collections.Generic.List<Position>)sender.Grid.Selection.GetSelectionRegion().GetCellsPositions())
                {
                    // Get cell
                    if (_parentGrid[cellPos] == null)
                    {
                        continue;
                    }

                    bool checkRange = _parentGrid[cellPos].Editor.GetType() != typeof(NumericRangeEditor);
                    // Only cells whose runtime type is exactly SourceGrid.Cells.Cell are jogged,
                    // and their editor is read as a NumericRangeEditor for its limits.
                    if (_parentGrid[cellPos].GetType() == typeof(SourceGrid.Cells.Cell))
                    {
                        NumericRangeEditor editor = (NumericRangeEditor)_parentGrid[cellPos].Editor;

                        // jog the value up/down
                        if (m_valueConverter.GetType() == typeof(ValueConverterResistanceSensor))
                        {
                            // With the resistance sensor converter the step is multiplied by 100
                            // and the result is held between 50 and 120000 instead of the editor's
                            // limits; a step of 1 on a cell at 1000 gives 1100.
                            _parentGrid[cellPos].Value = Math.Max(Math.Min((double)(_parentGrid[cellPos].Value) + delta * 100.0, 120000.0), 50.0);
                        }
                        else
                        {
                            // The result is held within the editor's MinValue and MaxValue; a cell
                            // at 98 with a step of 5 and MaxValue 100 becomes 100.
                            _parentGrid[cellPos].Value = Math.Max(Math.Min((double)(_parentGrid[cellPos].Value) + delta, editor.MaxValue), editor.MinValue);
                        }
                    }
                }
            }

            // Continue processing
            base.OnKeyDown(sender, e);
        }

        public override void OnEditStarting(CellContext sender, System.ComponentModel.CancelEventArgs e)
        {
            base.OnEditStarting(sender, e);
        }

        /// <summary>
        /// When editing ends (Enter pressed of focus change), apply the edited value
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public override void OnEditEnded(CellContext sender, EventArgs e)
        {
            base.OnEditEnded(sender, e);

            // Only a DynamicTableGrid parent spreads the finished edit over its selection; other
            // parent types keep just the cell's own change.
            if (_parentGrid.GetType() == typeof(DynamicTableGrid))
            {
                DynamicTableGrid linkedListGridHandler = (DynamicTableGrid)_parentGrid;

                linkedListGridHandler.ApplyEditedValueToSelection(sender);
            }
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

            // Read-only controllers leave the setting untouched, so cell edits are not written
            // back. The cell must lie on the run, because PositionToIndex above throws for any
            // other position.
            if (!_readOnly)
            {
                // Cell values are in display units; ToRealValue converts them back before they are
                // stored at the matching list index.
                m_axisSetting[pos] = m_valueConverter.ToRealValue((double)sender.Value);
            }
        }

        /// <summary>
        /// Assign this before values are loaded so that UpdateValuesFromSettingsController and
        /// OnValueChanged use the intended conversion.
        /// </summary>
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

        public void Link(ECUSettingDynamicTable_AxisList setting)
        {
            // A null setting is ignored, and any earlier link and its subscriptions stay in place.
            if (setting == null)
            {
                return;
            }

            m_axisSetting = setting;

            // Both the load event and the scale-change event of the parent setting redraw the
            // cells.
            m_axisSetting.ParentSetting.SettingLoaded += _onSettingsLoaded;
            m_axisSetting.ParentSetting.ScaleChanged += _onSettingsLoaded;
        }

        /// <summary>
        /// Detaches the handlers that Link added. It reads m_axisSetting directly, so it needs an
        /// earlier Link with a non-null setting.
        /// </summary>
        public void UnLink()
        {
            m_axisSetting.ParentSetting.SettingLoaded -= _onSettingsLoaded;
            m_axisSetting.ParentSetting.ScaleChanged -= _onSettingsLoaded;
        }

        private void _settingsControllerOnUpdate(object sender, EventArgs e)
        {
            UpdateValuesFromSettingsController();
        }

        /// <summary>
        /// Update the values append to the table from the settings
        /// </summary>
        public void UpdateValuesFromSettingsController()
        {
            // Number of cells to refresh. It stays 0, so nothing is written, for any combination
            // of grid type and axis type not matched below.
            int max = 0;

            if (_parentGrid.GetType() == typeof(DynamicTableGrid))
            {
                DynamicTableGrid linkedListGridHandler = (DynamicTableGrid)_parentGrid;

                // While the grid is refreshing, the whole update is skipped.
                if (linkedListGridHandler.isRefreshing)
                {
                    return;
                }

                // The X axis takes its length from the row count and the Y axis from the column
                // count: DynamicTableGrid counts the X axis (ecw) as its rows.
                if (_axisType == Axis.X)
                {
                    max = linkedListGridHandler.GetRowCount();

                }
                else if (_axisType == Axis.Y)
                {
                    max = linkedListGridHandler.GetColumnCount();

                }
            }


            // Only an AxisTableGrid with a Dynamic axis takes its length from the point count.
            if (_parentGrid.GetType() == typeof(AxisTableGrid))
            {
                AxisTableGrid linkedListGridHandler = (AxisTableGrid)_parentGrid;

                if (_axisType == Axis.Dynamic)
                {
                    max = linkedListGridHandler.GetPointCount();
                }
            }

            if (_parentGrid.GetType() == typeof(CaltaVex.LinkedGridDynamicZAxis) && _axisType == Axis.Dynamic)
            {
                max = ((CaltaVex.LinkedGridDynamicZAxis)_parentGrid).ZAxisSize;
            }

            // Index x selects both a list entry and, through IndexToPosition, a cell; with low
            // (2,1) and high (9,1), x=3 fills cell (5,1) from entry 3.
            for (int x = 0; x < max; x++)
            {
                SourceGrid.Position pos = IndexToPosition(x);

                double value = m_valueConverter.ToDisplayValue(m_axisSetting[x]);

                // Positions that hold no cell are skipped.
                if (_parentGrid[pos] != null)
                {
                    _parentGrid[pos].Value = value;
                }
            }
        }

        /// <summary>
        /// This must be called before any index conversion, because both positions together define
        /// the run that the controller covers.
        /// </summary>
        public void SetLowHighIndexPosition(Position LowPos, Position HighPos)
        {
            _lowIndexPos = LowPos;
            _highIndexPos = HighPos;
        }

        /// <summary>
        /// A position passes if it shares the run's common column or its common row. Only that line
        /// is compared, not the range between the ends, so for a run from (2,1) to (9,1) the
        /// position (20,1) also passes.
        /// </summary>
        public bool IsValidAxisPosition(Position pos)
        {
            if (_lowIndexPos.Column == _highIndexPos.Column && _lowIndexPos.Column == pos.Column)
            {
                return true;
            }

            if (_lowIndexPos.Row == _highIndexPos.Row && _lowIndexPos.Row == pos.Row)
            {
                return true;
            }

            // Rejected positions are written to the console before false is returned.
            Console.WriteLine("Desired Position Not Valid " + pos.Column + " " + pos.Row);
            return false;
        }

        /// <summary>
        /// The index is the distance from _lowIndexPos counted toward _highIndexPos. With low (2,5)
        /// and high (10,5), cell (6,5) gives 4; with low (10,5) and high (2,5), the same cell also
        /// gives 4.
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
        /// Inverse of PositionToIndex; with low (10,5) and high (2,5), index 4 gives (6,5). When
        /// low and high share both row and column, the column branch is used.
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
