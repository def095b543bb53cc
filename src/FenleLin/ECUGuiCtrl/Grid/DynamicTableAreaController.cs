/*
 * Binds the two-dimensional body of a DynamicTableGrid to whichever TableSetting page the grid
 * reports as selected, and turns keyboard commands into table changes. Grid positions are
 * converted to table coordinates by measuring from _lowIndexPos, so the page's first index follows
 * grid columns and its second index follows grid rows. Jog, paste and move keys change the table
 * through the dynamic table's ApplyDeltas. Direct cell edits are written back in OnValueChanged,
 * and the setting's load and scale-change events repaint only the cells that differ. An edit is
 * kept only when Return or Tab was pressed during it; otherwise OnEditEnded restores the value
 * saved when editing started.
 */
using System;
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
    public class DynamicTableAreaController : ControllerBase
    {  
        /// <summary>
        /// One handler serves both setting events and routes them to _settingsControllerOnUpdate.
        /// </summary>
        private EventHandler _onSettingsLoaded;

        private TableSetting _tableSetting;

        private DynamicTableGrid _readOnlyDataGridHandler;

        /// <summary>
        /// Cleared after a Ctrl+T paste and set again on any key-up, so holding Ctrl+T, which
        /// repeats key-down events, pastes only once.
        /// </summary>
        private bool keyEnded = true;

        /// <summary>
        /// Set by Return or Tab during an edit and cleared whenever an edit starts; OnEditEnded
        /// uses it to choose between applying the edit and reverting it.
        /// </summary>
        private bool _confirmEdit = false;

        /// <summary>
        /// The cell value captured in OnEditStarted, restored when an edit ends without
        /// confirmation.
        /// </summary>
        private object oldValue;

        /// <summary>
        /// Corners of the table body. All conversions measure from _lowIndexPos, and _highIndexPos
        /// decides the direction of each axis separately.
        /// </summary>
        private SourceGrid.Position _lowIndexPos, _highIndexPos;
        /// <summary>
        /// Time of the last settings-driven repaint or ended edit. MinValue means no change has
        /// happened yet, so the first Return can always start an edit.
        /// </summary>
        private System.DateTime lastCellChange = System.DateTime.MinValue;

        public DynamicTableAreaController(DynamicTableGrid parentGrid)
        {
            _readOnlyDataGridHandler = parentGrid;

            // No events are subscribed here; the grid stays unbound until Link is called.
            _onSettingsLoaded = new EventHandler(_settingsControllerOnUpdate);
        }

        /// <summary>
        /// Link the settings controller
        /// </summary>
        /// <param name="setting"></param>
        public void Link(TableSetting setting)
        {
            _tableSetting = setting;

            // Both load and scale-change events repaint the table and record lastCellChange.
            _tableSetting.ParentSetting.SettingLoaded += _onSettingsLoaded;
            _tableSetting.ParentSetting.ScaleChanged += _onSettingsLoaded;
        }

        /// <summary>
        /// Unlink the table - prevent events
        /// </summary>
        public void UnLink()
        {
            _tableSetting.ParentSetting.SettingLoaded -= _onSettingsLoaded;
            _tableSetting.ParentSetting.ScaleChanged -= _onSettingsLoaded;
        }

        /// <summary>
        /// The page index is read from the grid on every call, so each read and write follows
        /// whichever page the grid has selected at that moment.
        /// </summary>
        private int _getTableIndex()
        {
            return _readOnlyDataGridHandler.GetSelectedTableIndex();
        }

        /// <summary>
        /// When key is up, enable copy paste again
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public override void OnKeyUp(SourceGrid.CellContext sender, System.Windows.Forms.KeyEventArgs e)
        {
            base.OnKeyUp(sender, e);

            // This is reset before the Return check, so any key-up re-arms the Ctrl+T paste.
            keyEnded = true;
            // Any exception thrown while starting an edit is discarded.
            try
            {
                // Detect return key
                if (e.KeyCode == System.Windows.Forms.Keys.Return)
                {
                    if (!sender.IsEditing())
                    {
                        // Detect last edit and try to prevent "buzzes"
                        TimeSpan timespan = DateTime.Now - lastCellChange;

                        // Only a Return outside an edit can open one, and only if the last ended
                        // edit or repaint is more than 250 ms old. A Return 100 ms after an edit
                        // ended is ignored; one 400 ms after it opens the editor.
                        if (timespan.TotalMilliseconds > 250)
                        {
                            sender.StartEdit();
                        }
                    }
                }
            }
            catch (Exception)
            {
                
            }
        }

        /// <summary>
        /// Handle Key Event - specifically, keypad +/- with modifier keys and cut/paste
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public override void OnKeyDown(SourceGrid.CellContext sender, System.Windows.Forms.KeyEventArgs e)
        {
            Position pos;
            int rowOffSet;
            int columnOffSet;
            double delta;
            double newVal;
            RangeRegion currentSelection;
            System.Collections.Generic.List<TableSetting.TableCellDelta> closestCells;
            bool validMove;
            System.Collections.Generic.List<TableSetting.TableCellDelta> oldValues;
            System.Collections.Generic.List<TableSetting.TableCellDelta> valueOffsets;

            // Paste new values over selection
            if (e.Control && e.KeyCode == System.Windows.Forms.Keys.T && _tableSetting.ParentSetting.Name == "Track_Log" && keyEnded)
            {
                // Prevent processing
                e.SuppressKeyPress = true;

                // Get clipboard values
                valueOffsets = _readOnlyDataGridHandler.GetCurrentSetting().DynamicTable.pasteFromClipboard(false, 0);

                // This is reached only for a setting named Track_Log while keyEnded is true; the
                // clipboard deltas are applied to the page the grid has selected.
                _readOnlyDataGridHandler.GetCurrentSetting().DynamicTable.ApplyDeltas(valueOffsets, _getTableIndex(), true, true);

                keyEnded = false;
            }
            // Handle key
            else if ((e.KeyCode == System.Windows.Forms.Keys.Q) || (e.KeyCode == System.Windows.Forms.Keys.W) || (e.KeyCode == System.Windows.Forms.Keys.Add) || (e.KeyCode == System.Windows.Forms.Keys.Subtract) || (e.KeyCode == System.Windows.Forms.Keys.OemMinus) || (e.KeyCode == Keys.Oemplus))
            {
                // Prevent processing
                e.SuppressKeyPress = true;

                // The base step is ten times the setting's Scale, halved for a setting named
                // Injector_Phase_1 unless Ctrl is held. With Scale 0.1, a plain W gives +1, or
                // +0.5 on Injector_Phase_1.
                delta = _tableSetting.ParentSetting.Scale * 10.0;
                if (_tableSetting.ParentSetting.Name == "Injector_Phase_1")
                {
                    if(e.Control == false)
                    {
                        delta *= 0.5;
                    }
                }

                // Every handled key other than W, Add and Oemplus steps down.
                if (e.KeyCode != Keys.W && e.KeyCode != Keys.Add && e.KeyCode != Keys.Oemplus)
                {
                    delta = -delta;
                }

                // Handle short cut
                if(e.Control)
                {
                    // Ctrl and Shift combine. With Scale 0.1, Ctrl+Shift+W gives 1 × 0.1 × 5 =
                    // +0.5; on Injector_Phase_1, Ctrl skips the halving, so the result is the
                    // same.
                    delta *= 0.1;
                }

                // Handle shift key
                if (e.Shift)
                {
                    delta *= 5.0;
                }

                // Handle change for selection
                oldValues = new System.Collections.Generic.List<TableSetting.TableCellDelta>();
                // Each selected cell becomes a delta at its table coordinates, column offset then
                // row offset, carrying the same step. The cells themselves are not written here;
                // the page is changed by ApplyDeltas and the cells follow from that.
                foreach (SourceGrid.Position cellPos in (System.Collections.Generic.List<Position>)sender.Grid.Selection.GetSelectionRegion().GetCellsPositions())
                {
                    pos = adjustPosition(cellPos);
                    oldValues.Add(new TableSetting.TableCellDelta(pos.Column, pos.Row, 1, delta));
                }


                _readOnlyDataGridHandler.GetCurrentSetting().DynamicTable.ApplyDeltas(oldValues, _getTableIndex(), true, false);
            }
            // Handle going down on table headers
            else if (e.KeyCode == System.Windows.Forms.Keys.Space)
            {
                // Space moves focus to the cell nearest the current axis values, converted from a
                // table position to a grid position.
                closestCells = _readOnlyDataGridHandler.GetCurrentSetting().DynamicTable.GetClosestCellDeltas();
                // Only the first returned cell is focused; an empty list leaves the focus where it
                // was.
                if(closestCells.Count > 0)
                {
                    SourceGrid.Position newPos;
                    newPos = new SourceGrid.Position(closestCells[0].Row, closestCells[0].Column);
                    this._readOnlyDataGridHandler.Selection.Focus(this._readOnlyDataGridHandler.GetDisplayPosition(newPos), true);
                }
            }
            /// Handle the ends of selection and grid
            else if (e.KeyCode == System.Windows.Forms.Keys.End && e.Shift)
            {
                // We only do 1 selection at the moment
                currentSelection = sender.Grid.Selection.GetSelectionRegion();
                // The selection is replaced by one range that keeps the first range's start row,
                // start column and end row and extends to the last grid column; any further ranges
                // are dropped.
                if(currentSelection.Count > 0)
                {
                    // Reset selection - make new one from change
                    sender.Grid.Selection.ResetSelection(true);
                    sender.Grid.Selection.SelectRange(new SourceGrid.Range(currentSelection[0].Start.Row, currentSelection[0].Start.Column, currentSelection[0].End.Row, (sender.Grid.Columns.Count - 1)), true);
                    e.SuppressKeyPress = true;
                }
            }
            else if (e.KeyCode == System.Windows.Forms.Keys.Home && e.Shift)
            {
                // We only do 1 selection at the moment
                currentSelection = sender.Grid.Selection.GetSelectionRegion();
                if (currentSelection.Count > 0)
                {
                    // Reset selection - make new one from change
                    sender.Grid.Selection.ResetSelection(true);
                    // Mirror of Shift+End: the new range runs from column 1 to the first range's
                    // start column over the same rows, so column 0 is never included.
                    sender.Grid.Selection.SelectRange(new SourceGrid.Range(currentSelection[0].Start.Row, 1, currentSelection[0].End.Row, currentSelection[0].Start.Column), true);
                    e.SuppressKeyPress = true;
                }
            }
            else if (e.KeyCode == System.Windows.Forms.Keys.Home)
            {
                // Without an active cell, Home does nothing; with one, the focus jumps to column 1
                // of the same row.
                if (this._readOnlyDataGridHandler.Selection.ActivePosition != Position.Empty)
                {
                    this._readOnlyDataGridHandler.Selection.Focus(new Position(this._readOnlyDataGridHandler.Selection.ActivePosition.Row, 1), true);
                }
            }
            else if (e.KeyCode == System.Windows.Forms.Keys.End)
            {
                // We only do 1 selection at the moment
                if (this._readOnlyDataGridHandler.Selection.ActivePosition != Position.Empty)
                {
                    // The focus moves to the last grid column of the active row.
                    this._readOnlyDataGridHandler.Selection.Focus(new Position(this._readOnlyDataGridHandler.Selection.ActivePosition.Row, this._readOnlyDataGridHandler.ColumnsCount - 1), true);
                }
            }
            // Handle moving the selected values
            else if(e.Alt == true) 
            {
                // Alt with an arrow moves values by one cell; Alt with any other key does nothing
                // here. Home and End were already matched by the earlier branches, so Alt+Home and
                // Alt+End act as Home and End.
                if (e.KeyCode == System.Windows.Forms.Keys.Up || e.KeyCode == System.Windows.Forms.Keys.Down || e.KeyCode == System.Windows.Forms.Keys.Left || e.KeyCode == System.Windows.Forms.Keys.Right)
                {
                    
                    // Get row and column offsets
                    rowOffSet = 0;
                    // Each arrow sets exactly one of the two offsets to +1 or -1.
                    columnOffSet = 0;

                    if(e.KeyCode == System.Windows.Forms.Keys.Up)
                    {
                        rowOffSet--;
                    }
                    if (e.KeyCode == System.Windows.Forms.Keys.Down)
                    {
                        rowOffSet++;
                    }

                    if (e.KeyCode == System.Windows.Forms.Keys.Left)
                    {
                        columnOffSet--;
                    }
                    if (e.KeyCode == System.Windows.Forms.Keys.Right)
                    {
                        columnOffSet++;
                    }


                    // Handle change for selection (row change up/down)
                    if (sender.Grid.Selection.GetSelectionRegion().Count > 0)
                    {
                        // Only the first selected range is moved.
                        SourceGrid.Range range = sender.Grid.Selection.GetSelectionRegion()[0];
                        validMove = true;

                        // Check for no shit
                        if (rowOffSet != 0 && range.RowsCount != 1)
                        {
                            // A vertical move needs a single-row range and a horizontal move needs
                            // a single-column range. Because of this, checking range.Start against
                            // the grid edges is enough in the direction of the move.
                            validMove = false;
                        }

                        if (columnOffSet != 0 && range.ColumnsCount != 1)
                        {
                            validMove = false;
                        }

                        // Check we don't fall off out of grid
                        if ((range.Start.Row + rowOffSet >= (sender.Grid.Rows.Count -1)) || (range.Start.Column + columnOffSet >= sender.Grid.Columns.Count))
                        {
                            // The moved start row must stay at 0 or above and below Rows.Count -
                            // 1, and the start column must stay above 0 and below Columns.Count.
                            // In a 10-row grid, a range starting on row 8 cannot move down.
                            validMove = false;
                        }

                        else if ((0 > (range.Start.Row + rowOffSet)) || (0 >= (range.Start.Column + columnOffSet)))
                        {
                            validMove = false;
                        }

                        // Move the selection
                        if (validMove)
                        {
                            valueOffsets = new System.Collections.Generic.List<TableSetting.TableCellDelta>();
                            foreach (SourceGrid.Position cellPos in (System.Collections.Generic.List<Position>)sender.Grid.Selection.GetSelectionRegion().GetCellsPositions())
                            {
                                // Get the current value
                                Position adjustpos = adjustPosition(cellPos);
                                
                                // The value is read from the selected page at the source cell's
                                // table coordinates, then recorded as a plain value at the
                                // target's coordinates using the three-argument TableCellDelta.
                                newVal = this._readOnlyDataGridHandler.GetCurrentSetting().DynamicTable.TablePages[_getTableIndex()][adjustpos.Column, adjustpos.Row];

                                // Get the new cell position
                                Position newcellPos = adjustPosition(new Position(cellPos.Row + rowOffSet, cellPos.Column + columnOffSet));

                                // Add to updated list
                                valueOffsets.Add(new TableSetting.TableCellDelta(newcellPos.Column, newcellPos.Row, newVal));
                            }

                            // All targets are applied in one call after the loop, so every read
                            // above sees the page as it was before this move wrote anything.
                            this._readOnlyDataGridHandler.GetCurrentSetting().DynamicTable.ApplyDeltas(valueOffsets, _getTableIndex(), true, false);

                            // Set new selection
                            Range newRange = new Range(range.Start.Row + rowOffSet, range.Start.Column + columnOffSet, range.End.Row + rowOffSet, range.End.Column + columnOffSet);
                            // The selection shifts by the same offsets, so repeated Alt+arrow
                            // presses keep moving the same block.
                            this._readOnlyDataGridHandler.Selection.ResetSelection(false);
                            this._readOnlyDataGridHandler.Selection.SelectRange(newRange, true);
                            this._readOnlyDataGridHandler.Selection.FocusFirstCell(false);
                            e.Handled = true;
                        }
                        else
                        {
                            // A rejected move beeps and changes nothing.
                            System.Media.SystemSounds.Beep.Play();
                        }
                    }
                }
            }

            // Track last edit time to prevent miss fires
            if (e.KeyCode == System.Windows.Forms.Keys.Return || e.KeyCode == System.Windows.Forms.Keys.Tab)
            {
                // Return or Tab pressed during an edit marks it as confirmed for OnEditEnded.
                if (sender.IsEditing())
                {
                    _confirmEdit = true;
                }
            }
            
            // Continue processing
            base.OnKeyDown(sender, e);
        }

        /// <summary>
        /// When the associated settings are updated lets update this table
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _settingsControllerOnUpdate(object sender, EventArgs e)
        {
            // Repaint first, then record the time, so OnKeyUp ignores Return for 250 ms after a
            // load or scale change.
            UpdateTableFromSettingsController();

            // Track last time content change
            lastCellChange = DateTime.Now;
        }

        /// <summary>
        /// Table update from associated settings
        /// </summary>
        public void UpdateTableFromSettingsController()
        {
            // When loading ignore updates
            if (_readOnlyDataGridHandler.isRefreshing)
            {
                // While the grid is refreshing, the cells are left as they are.
                return;
            }

            // x runs up to GetRowCount and is the page's first index, which IndexToPosition places
            // along grid columns; y runs up to GetColumnCount and maps to grid rows. With low
            // (1,1) and both axes increasing, entry [3,2] lands in cell (3,4).
            for (int x = 0; x < _readOnlyDataGridHandler.GetRowCount(); x++)
            {
                for (int y = 0; y < _readOnlyDataGridHandler.GetColumnCount(); y++)
                {
                    // A cell is written only when it exists, holds a double and differs from the
                    // page entry; cells with other content, or an equal value, are not rewritten.
                    if ((_readOnlyDataGridHandler[IndexToPosition(new Position(y, x))] != null) && (_readOnlyDataGridHandler[IndexToPosition(new Position(y, x))].Value != null) && _readOnlyDataGridHandler[IndexToPosition(new Position(y, x))].Value.GetType() == typeof(Double) && ((double)_readOnlyDataGridHandler[IndexToPosition(new Position(y, x))].Value) != _tableSetting.TablePages[_getTableIndex()][x, y])
                    {
                        _readOnlyDataGridHandler[IndexToPosition(new Position(y, x))].Value = _tableSetting.TablePages[_getTableIndex()][x, y];
                    }
                }
            }
        }

        public override void OnEditStarted(CellContext sender, EventArgs e)
        {
            base.OnEditStarted(sender, e);

            // The value before editing is kept so that an unconfirmed edit can be undone.
            oldValue = sender.Value;
            _confirmEdit = false;
        }

        /// <summary>
        /// When editing ends (Enter pressed of focus change), apply or revert the edited value
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public override void OnEditEnded(CellContext sender, EventArgs e)
        {
            base.OnEditEnded(sender, e);

            // Track last edit time 
            lastCellChange = DateTime.Now;

            // A confirmed edit is spread over the selection by the grid; ending an edit any other
            // way, such as clicking elsewhere, restores oldValue.
            if (_confirmEdit)
            {
                this._readOnlyDataGridHandler.ApplyEditedValueToSelection(sender);
            }
            else
            {
                sender.Value = oldValue;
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

            // When the editor is a NumericRangeEditor with SpecialCMDMultilpy set, the write-back
            // is skipped entirely.
            if(sender.Cell.Editor is NumericRangeEditor)
            {
                if((sender.Cell.Editor as NumericRangeEditor).SpecialCMDMultilpy == true)
                {
                    return;
                }
            }
            // If table update doesn't match, copy over value
            Position pos = adjustPosition(sender.Position);
            // Only a value that differs is written to the selected page, at [column offset, row
            // offset]. sender.Value must hold a double for the cast.
            if (_tableSetting.TablePages[_getTableIndex()][pos.Column, pos.Row] != (double)sender.Value)
            {
                _tableSetting.TablePages[_getTableIndex()][pos.Column, pos.Row] = (double)sender.Value;
            }
        }

        /// <summary>
        /// Set Row/Column Max Index Positions
        /// </summary>
        /// <param name="LowPos"></param>
        /// <param name="HighPos"></param>
        public void SetLowHighIndexPosition(Position LowPos, Position HighPos)
        {
            // Defines the body corners that adjustPosition and IndexToPosition measure from.
            _lowIndexPos = LowPos;
            _highIndexPos = HighPos;
        }

        private Position adjustPosition(Position e)
        {
            // Returns absolute offsets from _lowIndexPos, with the row offset as Row and the
            // column offset as Column; callers index the page as [Column, Row]. With low (1,1),
            // cell (4,6) gives (3,5), which is page entry [5,3].
            int xIndex = Math.Abs(e.Row - _lowIndexPos.Row);
            int yIndex = Math.Abs(e.Column - _lowIndexPos.Column);
            return new SourceGrid.Position(xIndex, yIndex);
        }

        /// <summary>
        /// index.Row is added to _lowIndexPos.Row when _highIndexPos.Row is larger and subtracted
        /// otherwise, and columns are handled the same way. With low (12,1) and high (2,9), index
        /// (3,2) gives (9,3).
        /// </summary>
        public SourceGrid.Position IndexToPosition(Position index)
        {
            int newRow = 0;
            int newColumn = 0;

            if (_highIndexPos.Row > _lowIndexPos.Row)
            {
                newRow = _lowIndexPos.Row + index.Row;
            }
            else
            {
                newRow = _lowIndexPos.Row - index.Row;
            }

            if (_highIndexPos.Column > _lowIndexPos.Column)
            {
                newColumn = _lowIndexPos.Column + index.Column;
            }
            else
            {
                newColumn = _lowIndexPos.Column - index.Column;
            }

            return new SourceGrid.Position(newRow, newColumn);
        }
    }
}
