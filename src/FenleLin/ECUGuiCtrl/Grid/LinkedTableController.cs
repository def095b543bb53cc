/*
 * Keeps a ValueTableGrid and an ECUSetting's MapTable in step in both directions. Link subscribes
 * to the setting's load and scale events, which copy every table value into the grid, and
 * OnValueChanged writes each edited cell back into the table. Grid positions and table indices are
 * mapped through the low and high corner offsets, so SetLowHighIndexPosition must be called before
 * values flow. OnKeyDown steps either the selected cells or, with Ctrl, the cells around the live
 * operating point. Table change notification is switched off during that batch and a single change
 * event is sent at the end.
 */
using FenleLin.ECUCom;
using SourceGrid;
using SourceGrid.Cells;
using SourceGrid.Cells.Controllers;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace FenleLin.ECUGuiCtrl.Grid
{
    public class LinkedTableController : ControllerBase
    {
        private EventHandler m_eventHandler;
        private ECUSetting m_setting;
        private ValueTableGrid m_parentGrid;
        private Position m_PosLowOffset;
        private Position m_PosHighOffset;
        /// <summary>
        /// Makes the Ctrl+T gain correction apply once per physical press; OnKeyUp re-arms it, so
        /// holding the key does not compound the factor.
        /// </summary>
        private bool one_key_per_press = true;

        public LinkedTableController(ValueTableGrid parentGrid)
        {
            this.m_eventHandler = new EventHandler(SettingEventhandler);
            this.m_parentGrid = parentGrid;
        }

        public void Link(ECUSetting setting)
        {
            this.m_setting = setting;
            this.m_setting.SettingLoaded += this.m_eventHandler;
            this.m_setting.ScaleChanged += this.m_eventHandler;
        }

        /// <summary>
        /// Requires an earlier Link call, because it detaches from m_setting.
        /// </summary>
        public void UnLink()
        {
            this.m_setting.SettingLoaded -= this.m_eventHandler;
            this.m_setting.ScaleChanged -= this.m_eventHandler;
        }

        /// <summary>
        /// Reads three live values (a, b, c). The result is (a/b - 1 + c/100)/2, but only when b is
        /// non-zero and a lies strictly between 0.5 and 1.5; otherwise it is 0. Example: a=1.1,
        /// b=1.0, c=4 gives (0.1+0.04)/2 = 0.07, which the caller turns into factor 1.07.
        /// </summary>
        private double CalculateGainCorrection()
        {
            double realValue = m_parentGrid.GetRealtimeData()[StringLookup.GetString(-765998004)].GetDisplayValue();
            double realValue2 = m_parentGrid.GetRealtimeData()[StringLookup.GetString(-765998197)].GetDisplayValue();
            double realValue3 = m_parentGrid.GetRealtimeData()[StringLookup.GetString(-765997756)].GetDisplayValue();
            if (realValue2 != 0.0 && realValue > 0.5 && 1.5 > realValue)
            {
                return (realValue / realValue2 - 1.0 + realValue3 / 100.0) / 2.0;
            }

            return 0.0;
        }

        public override void OnKeyUp(CellContext sender, KeyEventArgs e)
        {
            base.OnKeyUp(sender, e);
            this.one_key_per_press = true;
        }

        public override void OnKeyDown(CellContext sender, KeyEventArgs e)
        {
            // W, PageUp, Add and Oemplus step up; Q, PageDown, Subtract and OemMinus step down; T
            // gives a zero step. Any other key skips to the notification and base call below.
            if (e.KeyCode == Keys.Q || e.KeyCode == Keys.W || e.KeyCode == Keys.PageUp || e.KeyCode == Keys.PageDown || e.KeyCode == Keys.Add || e.KeyCode == Keys.Subtract || e.KeyCode == Keys.OemMinus || e.KeyCode == Keys.Oemplus || (e.KeyCode == Keys.T))
            {
                e.SuppressKeyPress = true;
                // The base step is ten times Scale, except that Scale 1 steps by 1. Example: Scale
                // 0.1 gives 1.0; Ctrl makes it 0.1, Shift makes it 5.0, and both make it 0.5.
                double step = this.m_setting.Scale * 10.0;
                double factor = 1.0;
                if (this.m_setting.Scale == 1.0)
                {
                    step = this.m_setting.Scale;
                }

                if (e.KeyCode != Keys.W && e.KeyCode != Keys.PageUp && e.KeyCode != Keys.Add && e.KeyCode != Keys.Oemplus)
                {
                    step = 0.0 - step;
                }

                if (e.Control)
                {
                    step *= 0.1;
                }

                if (e.Shift)
                {
                    step *= 5.0;
                }

                // With T the cells are only multiplied by the factor and clamped. Outside the gain
                // case the factor stays 1, so values are rewritten unchanged.
                if (e.KeyCode == Keys.T)
                {
                    step = 0.0;
                }

                // Stops each cell write from raising its own table notification; it is switched
                // back on in both exit paths below.
                if (this.m_setting.VariableType == ECUSetting.SettingType.Table)
                {
                    this.m_setting.GetTable().NotifyOnChange = false;
                }

                // Applies only to the setting with exactly this name.
                if (e.Control && e.KeyCode == Keys.T && m_setting.Name == "Knock__KnockGainCyl" && one_key_per_press)
                {
                    factor = GraphicsHelpers.ClampDouble(CalculateGainCorrection(), -0.3, 0.3) + 1.0;
                    one_key_per_press = false;
                }

                List<ValueTableGrid.CellWeight> list = new List<ValueTableGrid.CellWeight>();
                if (e.Control)
                {
                    // Ctrl mode needs both axis settings and live data. It takes the live X and Y
                    // values, asks the grid for interpolation weights and keeps only the cells
                    // with non-zero weight, converted to grid positions.
                    if (this.m_parentGrid.GetXAxisSetting() != null && this.m_parentGrid.GetYAxisSetting() != null && this.m_parentGrid.GetRealtimeData() != null)
                    {
                        double realValue = this.m_parentGrid.GetRealtimeData()[this.m_parentGrid.GetXIndex()].GetDisplayValue();
                        double realValue2 = this.m_parentGrid.GetRealtimeData()[this.m_parentGrid.GetYIndex()].GetDisplayValue();
                        foreach (ValueTableGrid.CellWeight item in this.m_parentGrid.GetInterpolationWeights(realValue, realValue2))
                        {
                            if (item.Weight != 0.0)
                            {
                                list.Add(new ValueTableGrid.CellWeight(this.m_parentGrid.ToGridPosition(item.Position), item.Weight));
                            }
                        }

                        // Each weight is replaced by the step, so every contributing cell gets the
                        // full step rather than a share proportional to its weight.
                        foreach (ValueTableGrid.CellWeight cell in list)
                        {
                            cell.Weight = step;
                        }
                    }
                    else
                    {
                        // Without axes or live data nothing changes: notification is restored and
                        // the method returns after one base call.
                        if (this.m_setting.VariableType == ECUSetting.SettingType.Table)
                        {
                            this.m_setting.GetTable().NotifyOnChange = true;
                            this.m_setting.SendChangedEvent();
                        }

                        base.OnKeyDown(sender, e);
                        return;
                    }
                }
                else
                {
                    // Without Ctrl, every cell in the current selection receives the same step.
                    foreach (Position region in (IEnumerable<Position>)sender.Grid.Selection.GetSelectionRegion().GetCellsPositions())
                    {
                        list.Add(new ValueTableGrid.CellWeight(region, step));
                    }
                }

                foreach (ValueTableGrid.CellWeight cell in list)
                {
                    // Only cells whose type is exactly Cell are changed, so derived cell types are
                    // skipped.
                    if (this.m_parentGrid[cell.Position] != null && this.m_parentGrid[cell.Position].GetType() == typeof(Cell))
                    {
                        NumericRangeEditor numericRangeEditor = (NumericRangeEditor)this.m_parentGrid[cell.Position].Editor;
                        // The new value is old × factor + step, clamped to the editor's range.
                        // Example: 10 × 1.07 + 0 = 10.7, which stays as is in [0, 20].
                        this.m_parentGrid[cell.Position].Value = Math.Max(Math.Min((double)this.m_parentGrid[cell.Position].Value * factor + cell.Weight, numericRangeEditor.MaxValue), numericRangeEditor.MinValue);
                    }
                }
            }

            // Runs for every key, handled or not, so every key press on a table setting sends one
            // change event.
            if (this.m_setting.VariableType == ECUSetting.SettingType.Table)
            {
                this.m_setting.GetTable().NotifyOnChange = true;
                this.m_setting.SendChangedEvent();
            }

            base.OnKeyDown(sender, e);
        }

        /// <summary>
        /// Walks every grid column i and row j and copies table[i, j] (column first) into the
        /// mapped cell. Equal doubles are skipped, so the refresh does not cause needless
        /// OnValueChanged write-backs.
        /// </summary>
        private void SettingEventhandler(object sender, EventArgs e)
        {
            MapTable table = this.m_setting.GetTable();
            for (int i = 0; i < this.m_parentGrid.GetColumnCount(); i++)
            {
                for (int j = 0; j < this.m_parentGrid.GetRowCount(); j++)
                {
                    if (this.m_parentGrid[IndexToPosition(new Position(j, i))].Value.GetType() != typeof(double) || (double)this.m_parentGrid[IndexToPosition(new Position(j, i))].Value != table[i, j])
                    {
                        this.m_parentGrid[IndexToPosition(new Position(j, i))].Value = table[i, j];
                    }
                }
            }
        }

        public override void OnEditEnded(CellContext sender, EventArgs e)
        {
            base.OnEditEnded(sender, e);
            // Passes the finished edit to the grid after the base handling.
            m_parentGrid.ApplyEditedValue(sender);
        }

        public override void OnValueChanged(CellContext sender, EventArgs e)
        {
            base.OnValueChanged(sender, e);
            Position position = PositionToIndex(sender.Position);
            MapTable table = this.m_setting.GetTable();
            // Returns early when the value is unchanged, so values copied in by
            // SettingEventhandler are not written straight back.
            if (table[position.Column, position.Row] == (double)sender.Value)
            {
                return;
            }

            table[position.Column, position.Row] = (double)sender.Value;
        }

        public void SetLowHighIndexPosition(Position LowPos, Position HighPos)
        {
            this.m_PosLowOffset = LowPos;
            this.m_PosHighOffset = HighPos;
        }

        /// <summary>
        /// Uses the absolute distance from the low corner on each axis, which works whichever side
        /// the high corner lies. Example: low (10,2), pos (7,5) → index (3,3).
        /// </summary>
        private Position PositionToIndex(Position pos)
        {
            int row = pos.Row;
            int row2 = this.m_PosLowOffset.Row;
            return new Position(Math.Abs(row - row2), Math.Abs(pos.Column - this.m_PosLowOffset.Column));
        }

        /// <summary>
        /// Inverse of PositionToIndex: on each axis it counts from the low corner toward the high
        /// corner, and it counts downward when the high offset is not greater. Example: low row 10,
        /// high row 3, index row 3 → grid row 7.
        /// </summary>
        public Position IndexToPosition(Position index)
        {
            int num = 0;
            int num2 = 0;
            if (this.m_PosHighOffset.Row > this.m_PosLowOffset.Row)
            {
                num2 = this.m_PosLowOffset.Row + index.Row;
            }
            else
            {
                num2 = this.m_PosLowOffset.Row - index.Row;
            }

            if (this.m_PosHighOffset.Column > this.m_PosLowOffset.Column)
            {
                num = this.m_PosLowOffset.Column + index.Column;
            }
            else
            {
                num = this.m_PosLowOffset.Column - index.Column;
            }

            return new Position(num2, num);
        }
    }
}
