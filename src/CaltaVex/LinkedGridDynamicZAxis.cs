/*
 * A one-column grid that shows and edits the Z axis (page axis) of a dynamic 3D table held in an
 * ECUSetting, with one row per page. Assigning the setting, settings handler, realtime handler and
 * freeze-frame handler wires their events to a rebuild or a repaint. CreateTable rebuilds the
 * rows, links each cell to a DynamicAxisController and reloads the values. Context-menu and key
 * actions insert, remove, edit or rescale axis values, add or drop the matching table pages, and
 * then rebuild. OnPaint draws horizontal lines at the live and freeze-frame values of the axis's
 * source channel, and selection changes are reported through AxisClickedUpdateEvent.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using FenleLin.Misc;
using SourceGrid.Cells;
using SourceGrid.Cells.Views;
using SourceGrid.Cells.Controllers;
using FenleLin.ECUGuiCtrl.Grid;
using FenleLin.Dialogs;
using FenleLin.ECUCom;
using SourceGrid.Cells.Editors;
using SourceGrid.Selection;

namespace CaltaVex
{
    public class LinkedGridDynamicZAxis : SourceGrid.Grid
    {
        /// <summary>
        /// Both are replaced on every CreateAndLinkGrid; the controller maps between grid positions
        /// and axis indices for every other method here.
        /// </summary>
        DynamicAxisController zAxisController = null;
        NumericRangeEditor zAxisEditor = null;

        public ECUSetting DynamicTableSetting
        {
            get
            {
                return dynamicTableSetting;
            }
            set
            {
                // Each assignment adds another RecreateTableEvent subscription that rebuilds the
                // grid whenever the table asks for it.
                dynamicTableSetting = value;
                dynamicTableSetting.DynamicTable.RecreateTableEvent += (a, b) =>
                {
                    CreateTable();
                };
            }
        }
        ECUSetting dynamicTableSetting;

        ECUFreezeFrameDataHandler freezeFrameHandler = null;
        public ECUFreezeFrameDataHandler FreezeFrameHandler
        {
            get
            {
                return freezeFrameHandler;
            }
            set
            {
                // A null assignment is ignored and keeps the previous handler.
                if (value == null) return;
                freezeFrameHandler = value;
                EventHandler FreezeFrameUpdate = (object sender, EventArgs e) =>
                {
                    // A new freeze frame only needs a repaint, not a rebuild, since OnPaint reads
                    // the value on each paint.
                    Invalidate();  // redraws grid
                };
                FreezeFrameHandler.UpdateEvent += FreezeFrameUpdate;
            }
        }
        bool drawCurrentValueLines = false;

        ECUSettingsHandler _settingsHandler = null;
        public ECUSettingsHandler SettingsHandler
        {
            get
            {
                return _settingsHandler;
            }
            set
            {
                // After the handler finishes loading, the grid is rebuilt so rows and values match
                // the loaded setting.
                _settingsHandler = value;
                EventHandler l = new EventHandler((object sender, EventArgs e) =>
                {
                    // when handler changes, recreate
                    CreateTable();
                });
                _settingsHandler.LoadingCompleted += l;
            }
        }

        /// <summary>
        /// Reads and writes the Z axis's source channel index on the table directly, so
        /// DynamicTableSetting must be assigned first.
        /// </summary>
        public int ZAxisDataSourceIndex
        {
            get
            {
                return DynamicTableSetting.DynamicTable.ZAxis.AxisDataSource;
            }
            set
            {
                DynamicTableSetting.DynamicTable.ZAxis.AxisDataSource = value;
            }
        }

        /// <summary>
        /// Pass-through to the axis cell count; axisMenu_Remove changes it here, while AddZAxisCell
        /// changes the count on the table itself.
        /// </summary>
        public int ZAxisSize
        {
            get
            {
                return DynamicTableSetting.DynamicTable.ZAxis.AxisCellCount;
            }
            set
            {
                DynamicTableSetting.DynamicTable.ZAxis.AxisCellCount = value;
            }
        }

        ECURealtimeDataHandler _RealtimeDataHandler = null;
        public ECURealtimeDataHandler RealtimeDataHandler
        {
            get
            {
                return _RealtimeDataHandler;
            }
            set
            {
                _RealtimeDataHandler = value;

                // Availability, update and connect events all turn the value lines on; the repaint
                // is skipped while the grid is hidden, such as during CreateTable.
                EventHandler updateGridMarker = (object sender, EventArgs e) =>
                {
                    drawCurrentValueLines = true;
                    if (this.Visible)
                    {
                        this.Invalidate();  // redraws grid
                    }
                };
                RealtimeDataHandler.ItemAvailabilityUpdateEvent += updateGridMarker;
                RealtimeDataHandler.UpdateEvent += updateGridMarker;
                RealtimeDataHandler.ConnectedEvent += updateGridMarker;

                // On disconnect the lines are turned off and the grid is repainted even if hidden,
                // so stale lines are cleared.
                EventHandler updateGridMarkerDisconnectEvent = (object sender, EventArgs e) =>
                {
                    // disconnect
                    drawCurrentValueLines = false;
                    Invalidate();  // redraws grid
                };
                RealtimeDataHandler.DisconnectedEvent += updateGridMarkerDisconnectEvent;
            }
        }
        // Radar timing marker propertys
        public Double testTime = 0;
        int markerRadius = 5;

        public LinkedGridDynamicZAxis()
        {
        }
        /// <summary>
        /// Hiding the grid during the rebuild keeps realtime updates from repainting a half-built
        /// grid. UpdateValuesFromSettingsController must run after CreateAndLinkGrid, which creates
        /// the controller it uses.
        /// </summary>
        public void CreateTable()
        {
            this.Visible = false;
            CreateAndLinkGrid();
            zAxisController.UpdateValuesFromSettingsController();
            this.Visible = true;
            SendTableUpdatedEvent();
        }
        public event EventHandler TableUpdatedEvent;
        public void SendTableUpdatedEvent()
        {
            TableUpdatedEvent?.Invoke(this, EventArgs.Empty);
        }
        /// <summary>
        /// Only an object of exactly DynamicAxisController type is unlinked; null and any other
        /// controller type are ignored.
        /// </summary>
        void UnlinkSettingsHandler(SourceGrid.Cells.Controllers.ControllerBase dataLinkController)
        {
            if (dataLinkController != null)
            {
                if (dataLinkController.GetType() == typeof(DynamicAxisController))
                {
                    DynamicAxisController ctrl = (DynamicAxisController)dataLinkController;
                    ctrl.UnLink();
                }
            }
        }
        /// <summary>
        /// Returns Axis.Dynamic whatever position is given.
        /// </summary>
        Axis getAxisFromPosition(SourceGrid.Position pos)
        {
            return Axis.Dynamic;
        }

        #region Modify_Axis_Size

        /// <summary>
        /// Holding Ctrl skips the confirmation prompt. A single remaining page is never removed,
        /// and nothing happens if the active cell is not an axis cell.
        /// </summary>
        private void axisMenu_Remove(object sender, EventArgs e)
        {
            if (!Control.ModifierKeys.HasFlag(Keys.Control))
            {
                if (MessageBox.Show("Confirm page removal", "", MessageBoxButtons.OKCancel, MessageBoxIcon.Question) == DialogResult.Cancel)
                {
                    return;
                }
            }
            if (ZAxisSize <= 1) return;
            if (!zAxisController.IsValidAxisPosition(this.Selection.ActivePosition)) return;
            int selectedIndex = zAxisController.PositionToIndex(this.Selection.ActivePosition);

            // The axis value and its table page are removed at the same index so pages stay
            // aligned with axis values; the count is reduced before the list is written back.
            List<double> axis = DynamicTableSetting.DynamicTable.ZAxis.GetList;
            axis.RemoveAt(selectedIndex);
            ZAxisSize--;
            DynamicTableSetting.DynamicTable.ZAxis.SetFromListInDisplayUnits(axis);
            DynamicTableSetting.DynamicTable.TablePages.RemoveAt(selectedIndex);
            // After the rebuild the selection moves to index 0 and listeners are told, because the
            // removed index may no longer exist.
            CreateTable();
            SelectZIndex(0);
            LastAxisSelection_SelectedIndex = 0;
            LastAxisSelection_SelectionValid = true;

            AxisClickedUpdateEvent?.Invoke(this, EventArgs.Empty);
        }
        private void axisMenu_InsertBefore(object sender, EventArgs e)
        {
            InsertAxis(false);
        }
        private void axisMenu_InsertAfter(object sender, EventArgs e)
        {
            InsertAxis(true);
        }
        /// <summary>
        /// Adds one axis value and one table page at the chosen position, refusing when the axis is
        /// already at MaxZAxisSize or when the memory handler reports that a table with one more
        /// page would not fit. Returns false in those cases and true otherwise.
        /// </summary>
        public static Boolean AddZAxisCell(int selectedIndex, Boolean insertAfter, ECUSetting tableSetting)
        {
            double newValue = 0;
            List<double> axisToModify = tableSetting.DynamicTable.ZAxis.GetList;
            List<double> axisDataToInterp = tableSetting.DynamicTable.ZAxis.GetList;
            // Max table size
            if (tableSetting.DynamicTable.ZAxis.AxisCellCount >= tableSetting.DynamicTable.MaxZAxisSize)
            {
                MessageBox.Show("Unable to add page. The maximum size for this item is " + tableSetting.DynamicTable.MaxZAxisSize + ".");
                return false;
            }
            // check if enough memory available for the resizing to complete
            else if (!tableSetting.ParentSettingsHandler.dynamicMemoryHandler.CheckIfNewSizeFits(tableSetting.DynamicTable.XAxis.AxisCellCount, tableSetting.DynamicTable.YAxis.AxisCellCount,
                tableSetting.DynamicTable.ZAxis.AxisCellCount + 1, tableSetting.Name))
            {
                //not enough memory available!
                MessageBox.Show("TODO: Out of memory message!");
                return false;  //don't add page.
            }
            else
            {
                // insertAfter turns "after index i" into "before index i+1", so the rest works
                // only with an insert-before index.
                if (insertAfter)
                {
                    selectedIndex++;
                }
                // The new value depends on where it lands: before the first cell it repeats the
                // first value; past the end it extends the last step, e.g. [0, 10, 20] gives 30,
                // while with fewer than three cells it repeats the last value; in the middle it is
                // the mean of its neighbours, e.g. inserting at index 2 of [0, 10, 20, 30] gives
                // 15.
                if (selectedIndex == 0)
                {
                    newValue = axisToModify[selectedIndex];
                }
                else if (selectedIndex >= axisToModify.Count)
                {
                    newValue = axisToModify[axisToModify.Count - 1];
                    if (axisToModify.Count >= 3)
                    {
                        double diff = axisToModify[axisToModify.Count - 1] - axisToModify[axisToModify.Count - 2];
                        newValue = newValue + diff;
                    }
                }
                else
                {
                    newValue = (axisToModify[selectedIndex - 1] + axisToModify[selectedIndex]) / 2;
                }
                axisToModify.Insert(selectedIndex, newValue);
                tableSetting.DynamicTable.ZAxis.AxisCellCount++;
                tableSetting.DynamicTable.ZAxis.SetFromListInDisplayUnits(axisToModify);

                // Pages on either side of the insert point, clamped into the list's index range so
                // an insert at either end uses a valid page, possibly the same page twice.
                int page1 = Math.Max(0, Math.Min(selectedIndex - 1, axisDataToInterp.Count - 1));
                int page2 = Math.Max(0, Math.Min(selectedIndex, axisDataToInterp.Count - 1));

                // 0.5 with points at 0 and 1 places each new cell halfway between the matching
                // cells of the two neighbouring pages.
                double interp = 0.5;
                int numX = tableSetting.DynamicTable.XAxis.AxisCellCount;
                int numY = tableSetting.DynamicTable.YAxis.AxisCellCount;
                double[,] page1Data = tableSetting.DynamicTable.TablePages[page1].GetTableCopy;
                double[,] page2Data = tableSetting.DynamicTable.TablePages[page2].GetTableCopy;
                double[,] tableData = new double[numX, numY];
                for (int y = 0; y < numY; y++)
                {
                    for (int x = 0; x < numX; x++)
                    {
                        tableData[x, y] = MiscStatic.interp_2point(interp, 0, page1Data[x, y], 1, page2Data[x, y]);
                    }
                }
                // A cleared page is inserted first and then filled; change events are switched off
                // while it is filled and a single change event is sent for the setting afterwards.
                tableSetting.DynamicTable.TablePages.Insert(selectedIndex, tableSetting.DynamicTable.GetNewClearTablePage);
                tableSetting.DynamicTable.TablePages[selectedIndex].SendChangedEvents = false;
                tableSetting.DynamicTable.TablePages[selectedIndex].SetTableDataAndSize(tableData);
                tableSetting.DynamicTable.TablePages[selectedIndex].SendChangedEvents = true;
                tableSetting.SendChangedEvent();


                // refit in memory:
                if (!tableSetting.ParentSettingsHandler.dynamicMemoryHandler.RefitTableAfterResize(tableSetting.DynamicTable))
                {
                    MessageBox.Show("TODO: ERROR! COULD NOT FIT PAGES IN MEMORY!");
                }

                return true;
            }
        }

        /// <summary>
        /// With a single row no controller is attached to the cell, so index 0 is used instead of
        /// asking the controller. The grid is rebuilt whether or not the page was added.
        /// </summary>
        private void InsertAxis(Boolean insertAfter)
        {
            int selectedIndex = 0;
            if (ZAxisSize > 1)
                selectedIndex = zAxisController.PositionToIndex(this.Selection.ActivePosition);
            AddZAxisCell(selectedIndex, insertAfter, DynamicTableSetting);
            CreateTable();
        }


        private void axisMenu_ChangeAxisSource(object sender, EventArgs e)
        {
            int selectedIndex = 0;
            selectedIndex = zAxisController.PositionToIndex(this.Selection.ActivePosition);
            List<double> axisToModify = DynamicTableSetting.DynamicTable.ZAxis.GetList;
            int oldIndex = 0;
            oldIndex = ZAxisDataSourceIndex;
            // -1 means the channel picker was cancelled; picking the current channel changes
            // nothing.
            int retVal = SelectLogChannelsDialog.PickChannelIndex(RealtimeDataHandler, oldIndex, null, ECUSetting.ControllerId.ANY, null, false);
            if (retVal == -1)
                return;   //Cancel was pressed
            if (retVal == oldIndex)
                return;   //no change
            double min = 0;
            double max = 0;
            main.RescaleAxisDlg dlg = new main.RescaleAxisDlg();
            dlg.RtDataItem = RealtimeDataHandler[retVal];
            dlg.CellCount = axisToModify.Count;
            // The source index is only changed after the rescale dialog is confirmed, so
            // cancelling it leaves both the source and the values untouched.
            if (dlg.ShowDialog() == DialogResult.OK)
            {
                min = dlg.MinValue;
                max = dlg.MaxValue;
            }
            else
            {
                return; //cancel was pressed
            }
            ZAxisDataSourceIndex = retVal;

            // create cell size list (evenly divided)
            for (int pos = 0; pos < axisToModify.Count; pos++)
            {
                double temp = ((axisToModify.Count > 1 ? pos * (max - min) / (axisToModify.Count - 1) : 0) + min);
                axisToModify[pos] = System.Math.Round(temp, MiscStatic.GetDecimalsFromScale(RealtimeDataHandler[retVal].Scale));
            }
            DynamicTableSetting.DynamicTable.ZAxis.SetFromListInDisplayUnits(axisToModify);
            CreateTable();
        }

        private void axisMenu_Edit(object sender, EventArgs e)
        {
            // Editing only works through this dialog, since the cell editor is set to EditableMode
            // None in CreateAndLinkGrid.
            int index = zAxisController.PositionToIndex(this.Selection.ActivePosition);
            int dataIndex;
            ECUSettingDynamicTable_AxisList axisToEdit = DynamicTableSetting.DynamicTable.ZAxis;
            dataIndex = ZAxisDataSourceIndex;

            int numCells = ZAxisSize;
            ValueInputDialog dlg = new ValueInputDialog();
            dlg.SetDisplayValue(axisToEdit[index]);
            // An edit is bounded by the neighbouring values, so the axis stays in order. The first
            // and last cells are bounded by the channel's own min and max. ValueInputDialog takes
            // the lower bound as its max limit and the upper bound as its min limit.
            if (index != 0)
            {
                dlg.SetMaxLimit(axisToEdit[index - 1]);
            }
            else
            {
                dlg.SetMaxLimit(RealtimeDataHandler[dataIndex].MinValue);
            }

            if (index != numCells - 1)
            {
                dlg.SetMinLimit(axisToEdit[index + 1]);
            }
            else
            {
                dlg.SetMinLimit(RealtimeDataHandler[dataIndex].MaxValue);
            }
            if (dlg.ShowDialog() == DialogResult.OK)
            {
                // The value is written through the axis indexer, then the parent setting sends its
                // loaded event.
                axisToEdit[index] = dlg.GetResult();
                axisToEdit.ParentSetting.SendLoadedEvent();
            }
        }
        /// <summary>
        /// Same even spacing as a source change, but it keeps the current source channel and rounds
        /// with its scale.
        /// </summary>
        private void axisMenu_Rescale(object sender, EventArgs e)
        {
            List<double> axisToModify;
            int dataindex;
            double min = 0;
            double max = 0;
            List<double> axis = DynamicTableSetting.DynamicTable.ZAxis.GetList;
            axisToModify = DynamicTableSetting.DynamicTable.ZAxis.GetList;
            dataindex = ZAxisDataSourceIndex;
            main.RescaleAxisDlg dlg = new main.RescaleAxisDlg();
            dlg.RtDataItem = RealtimeDataHandler[dataindex];
            dlg.CellCount = axisToModify.Count;
            if (dlg.ShowDialog() == DialogResult.OK)
            {
                min = dlg.MinValue;
                max = dlg.MaxValue;
            }
            else
            {
                return;
            }
            for (int pos = 0; pos < axisToModify.Count; pos++)
            {
                double temp = ((axisToModify.Count > 1 ? pos * (max - min) / (axisToModify.Count - 1) : 0) + min);
                axisToModify[pos] = System.Math.Round(temp, MiscStatic.GetDecimalsFromScale(RealtimeDataHandler[dataindex].Scale));
            }
            DynamicTableSetting.DynamicTable.ZAxis.SetFromListInDisplayUnits(axisToModify);
            CreateTable();
        }

        #endregion

        /// <summary>
        /// Returns the pixel Y for a Z value. Rows are drawn with the highest index at the top, so
        /// the loop walks down from row 0, adding row heights until the value is at least the axis
        /// value of the next row. The result is the centre of that row plus a share of the distance
        /// to the next row's centre. Trace: three 20 px rows, axis [0, 10, 20], value 15: break at
        /// row 0, retVal 20 - 10 = 10, offset (10 - 15) / (10 - 20) = 0.5, complement 0.5, result
        /// 10 + 0.5 * 20 = 20.
        /// </summary>
        int getZAxisPositionFromValue(double zVal)
        {
            // With one row the line goes to the middle of that row.
            if (ZAxisSize == 1)
            {
                return Rows[0].Height / 2;
            }
            else
            {
                int row;
                int retVal = 0;

                // if not the right number of rows, return to default
                if (Rows.Count != ZAxisSize)
                    return 0;

                for (row = 0; row < ZAxisSize - 1; row++)
                {
                    retVal += Rows[row].Height;
                    if (zVal >= DynamicTableSetting.DynamicTable.ZAxis[zRowToZIndex(row + 1)])
                        break;
                }
                // When no break happens the value is at or below the lowest axis value, and row is
                // pulled back to the second-to-last row so row + 1 is still valid.
                if (row >= ZAxisSize - 1)
                    row = ZAxisSize - 2;
                retVal -= Rows[row].Height / 2;

                // add calculated offset. May go into negative value
                int height = Rows[row].Height / 2 + Rows[row + 1].Height / 2;
                double offset;
                if (DynamicTableSetting.DynamicTable.ZAxis[zRowToZIndex(row + 1)]
                    == DynamicTableSetting.DynamicTable.ZAxis[zRowToZIndex(row)])     // fix for div by 0
                {
                    offset = 0;
                }
                else
                {
                    offset = (DynamicTableSetting.DynamicTable.ZAxis[zRowToZIndex(row + 1)] - zVal) /
                    (DynamicTableSetting.DynamicTable.ZAxis[zRowToZIndex(row + 1)]
                    - DynamicTableSetting.DynamicTable.ZAxis[zRowToZIndex(row)]);
                }

                // fix if value is outside the range of the map
                if (DynamicTableSetting.DynamicTable.ZAxis[0] >= zVal)
                    offset = 0;

                else if (zVal >= DynamicTableSetting.DynamicTable.ZAxis[ZAxisSize - 1])
                    offset = 1;

                // In step mode the line snaps to whichever row centre is nearer instead of sliding
                // between them.
                if (DynamicTableSetting.DynamicTable.StepModeZAxis)
                {
                    if (offset > 0.5)
                        offset = 1;
                    else
                        offset = 0;
                }

                // get complement number to draw from the length of the cell
                offset = 1 - offset;

                // sub offset
                retVal += (int)(offset * height);
                return retVal;
            }
        }

        /// <summary>
        /// Row 0 is the top of the grid and the highest index, e.g. with 4 rows, row 0 maps to
        /// index 3 and row 3 to index 0.
        /// </summary>
        int zRowToZIndex(int row)
        {
            return ZAxisSize - row - 1;
        }
        int YIndexToRow(int i)
        {
            return ZAxisSize - i - 1;
        }

        // Draw marker on grid
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            // The flag is set by realtime update and connect events and cleared on disconnect.
            if (drawCurrentValueLines)
            {
                // only draw if the grid is built.
                if (Rows == null) return;
                if (Columns == null) return;

                // if not the right number of rows, return to default
                if (Rows.Count != ZAxisSize)
                    return;

                // only draw if current value found
                if (Columns.Count != 1)
                    return;

                // Nothing is drawn when the source channel has no realtime item.
                if (RealtimeDataHandler[ZAxisDataSourceIndex] == null) return;

                double val = RealtimeDataHandler[ZAxisDataSourceIndex].Value;
                int retVal = getZAxisPositionFromValue(val);

                // create the pen we will use
                Pen wp = new Pen(Color.FromArgb(90, 0, 0, 255), 2);
                // With one row there is no position to show, so no line is drawn, but the pen is
                // still disposed.
                if (ZAxisSize > 1)
                {
                    e.Graphics.DrawLine(wp, 0, retVal, Columns[0].Width, retVal);
                }
                wp.Dispose();
                if (freezeFrameHandler != null)
                {
                    if (freezeFrameHandler.FreezeFrameValid)
                    {
                        val = freezeFrameHandler.GetValue(ZAxisDataSourceIndex);
                        retVal = getZAxisPositionFromValue(val);

                        // create the pen we will use
                        wp = new Pen(Color.FromArgb(90, 255, 0, 0), 2);
                        if (ZAxisSize > 1)
                        {
                            e.Graphics.DrawLine(wp, 0, retVal, Columns[0].Width, retVal);
                        }
                        wp.Dispose();
                    }
                }
            }
        }
        /// <summary>
        /// Rebuilds the grid from the table setting: one 45 px column, one row per axis cell, the
        /// selection colours, and a read-only editor linked to the axis's realtime item.
        /// </summary>
        private void CreateAndLinkGrid()
        {
            int size = 200;
            this.Width = size;
            this.Height = size;

            int numRow = DynamicTableSetting.DynamicTable.ZAxis.AxisCellCount;
            int numColumn = 1;

            this.ColumnsCount = numColumn;
            this.BorderStyle = BorderStyle.FixedSingle;
            this.EnableSort = false;
            this.Selection.EnableMultiSelection = true;
            this.ClipboardMode = SourceGrid.ClipboardMode.None;
            SourceGrid.Selection.SelectionBase sb = this.Selection as SourceGrid.Selection.SelectionBase;
            sb.FocusBackColor = Color.FromArgb(90, Color.Red);
            sb.BackColor = Color.FromArgb(90, Color.Red);
            this.SpecialKeys = SourceGrid.GridSpecialKeys.Arrows |
                                SourceGrid.GridSpecialKeys.Shift |
                                SourceGrid.GridSpecialKeys.Tab |
                                SourceGrid.GridSpecialKeys.Enter |
                                SourceGrid.GridSpecialKeys.Escape |
                                SourceGrid.GridSpecialKeys.Control;
            Rows.Clear();
            for (int z = 0; z < numRow; z++)
            {
                Rows.Insert(z);
            }
            for (int c = 0; c < numColumn; c++)
            {
                Columns[c].Width = 45;
            }

            zAxisEditor = new NumericRangeEditorRTHandlerLinked(RealtimeDataHandler, DynamicTableSetting.DynamicTable.ZAxis.LinkedRealtimeDataItem.Index);
            zAxisEditor.EditableMode = SourceGrid.EditableMode.None;

            // One click controller shared by all cells sends left clicks, the right-click menu,
            // insert and remove keys and double-click edits to the handlers above.
            ClickEventController clickSelectionCtrl = new ClickEventController();
            clickSelectionCtrl.selectSingleCell = true;
            clickSelectionCtrl.leftClickEvent += axisClicked;
            // This subscription is added on every rebuild.
            this.Selection.SelectionChanged += Selection_SelectionChanged;
            clickSelectionCtrl.rightClickEvent += (object sender, MouseEventArgs e) =>
           {
               ContextMenuStrip VMenu = new ContextMenuStrip();
               VMenu.Items.Add(new ToolStripMenuItem("Edit...", global::FenleLin.Properties.Resources.Enter_Key_16, new EventHandler(axisMenu_Edit)));
               VMenu.Items.Add(new ToolStripMenuItem("Rescale axis...", FenleLin.Properties.Resources.Descending_Sorting_16, new EventHandler(axisMenu_Rescale)));
               VMenu.Items.Add(new ToolStripMenuItem("Remove column/row", FenleLin.Properties.Resources.Delete_Database_16, new EventHandler(axisMenu_Remove)));
               VMenu.Items.Add(new ToolStripMenuItem("Insert column/row before", FenleLin.Properties.Resources.Add_Database_16, new EventHandler(axisMenu_InsertBefore)));
               VMenu.Items.Add(new ToolStripMenuItem("Insert column/row after", FenleLin.Properties.Resources.Add_Database_16, new EventHandler(axisMenu_InsertAfter)));
               VMenu.Items.Add(new ToolStripMenuItem("Change axis source...", global::FenleLin.Properties.Resources.Open_in_Popup_16, new EventHandler(axisMenu_ChangeAxisSource)));
               VMenu.Show(this, new Point(e.X, e.Y));
           };
            clickSelectionCtrl.InsertEvent += (object a, EventArgs b) =>
            {
                InsertAxis(true);
            };
            clickSelectionCtrl.RemoveEvent += (object a, EventArgs b) =>
            {
                axisMenu_Remove(null, null);
            };
            clickSelectionCtrl.doubleClickEvent += (object sender, EventArgs e) =>
            {
                axisMenu_Edit(sender, null);
            };

            // The old controller is unlinked from its axis before a new one is made, and the
            // grid's default mouse selection controller is removed; LinkedGridSelectionController
            // is added only if it is not already present.
            UnlinkSettingsHandler(zAxisController);
            zAxisController = null;
            this.Controller.RemoveController(MouseSelection.Default);
            if (this.Controller.FindController(typeof(LinkedGridSelectionController)) == null)
            {
                this.Controller.AddController(LinkedGridSelectionController.Default);
            }

            zAxisController = new DynamicAxisController(this, Axis.Dynamic, false);
            // Index 0 is placed at the bottom row and the last index at the top, matching
            // zRowToZIndex.
            zAxisController.SetLowHighIndexPosition(new SourceGrid.Position(ZAxisSize - 1, 0), new SourceGrid.Position(0, 0));
            zAxisController.Link(DynamicTableSetting.DynamicTable.ZAxis);

            for (int z = 0; z < ZAxisSize; z++)
            {
                SourceGrid.Cells.RowHeader ch = new SourceGrid.Cells.RowHeader(0.0);
                ch.ResizeEnabled = false;
                this[z, 0] = ch;
                // With one row the cell gets no axis controller and no editor, and shows an empty
                // value.
                if (ZAxisSize > 1)
                {
                    this[z, 0].AddController(zAxisController);
                    this[z, 0].Editor = this.zAxisEditor;
                }
                else
                {
                    ch.Value = "";
                }
                // Removing Unselectable lets header cells be selected, which the click and
                // selection handlers rely on.
                this[z, 0].RemoveController(SourceGrid.Cells.Controllers.Unselectable.Default);
                this[z, 0].AddController(clickSelectionCtrl);
            }
            SetSizeToMax();

            // on each load, select cell in z axis
            Selection.ResetSelection(false);
            Selection.SelectCell(new SourceGrid.Position((Rows.Count - 1), 0), true);
        }
        /// <summary>
        /// Sizes the control to the right edge of the last column and the bottom of the last row,
        /// plus a 2 px border and room for the horizontal scroll bar.
        /// </summary>
        void SetSizeToMax()
        {
            this.Width = this.Columns.GetRight(this.Columns.Count - 1) + 2;
            this.Height = this.Rows.GetBottom(this.Rows.Count - 1) + 2 + HScrollBar.Height;
        }


        public event EventHandler AxisClickedUpdateEvent;
        /// <summary>
        /// The last selected axis index and whether it came from a valid selection, set by
        /// UpdateFromSelection and axisMenu_Remove for listeners to read.
        /// </summary>
        public int LastAxisSelection_SelectedIndex = 0;
        public Boolean LastAxisSelection_SelectionValid = false;
        /// <summary>
        /// An index not below the row count is ignored; otherwise the controller turns the index
        /// into its row, so index 0 selects the bottom row.
        /// </summary>
        public void SelectZIndex(int zIndex)
        {
            if (Rows.Count > zIndex)
            {
                Selection.ResetSelection(false);
                Selection.SelectCell(zAxisController.IndexToPosition(zIndex), true);
            }
        }
        private void axisClicked(object sender, EventArgs e)
        {
            MouseEventArgs me = e as MouseEventArgs;
            // Only left clicks update the selection state; right clicks open the menu instead.
            if (me.Button != MouseButtons.Left)
                return;

            UpdateFromSelection();
        }

        private void UpdateFromSelection()
        {
            // added extra check, to make sure we're not accessing the 'row' numeric marker
            if (this.Selection.ActivePosition.Column == -1 || this.Selection.ActivePosition.Row == -1) return;  // 'empty' edit box selected
            // Converts the active cell back to an axis index before telling listeners.
            LastAxisSelection_SelectedIndex = zAxisController.PositionToIndex(this.Selection.ActivePosition);
            LastAxisSelection_SelectionValid = true;

            AxisClickedUpdateEvent?.Invoke(this, EventArgs.Empty);
        }

        private void Selection_SelectionChanged(object sender, SourceGrid.RangeRegionChangedEventArgs e)
        {
            // Only selections that add at least one range are reported, so clearing the selection
            // does not raise AxisClickedUpdateEvent.
            if(e.AddedRange != null)
            if (e.AddedRange.Count != 0)
            UpdateFromSelection();
        }
    }
}
