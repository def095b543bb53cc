/*
 * Handles mouse and keyboard selection on a SourceGrid grid, plus tab-separated copy and paste
 * through the clipboard. A press with an accepted button focuses or extends the selection and
 * starts a 100 ms timer. While the button is held, mouse moves shift the selection corner. Each
 * tick scrolls toward the pointer and replays the last move at the pointer's current position, so
 * dragging past the edge keeps extending the selection. Mouse-up, double-click, loss of focus or
 * disposal stop the timer and clear the drag fields. Keys handle Ctrl+A, Ctrl+C, Ctrl+V and
 * Shift+arrows, and paste writes parsed numbers into the table behind a DynamicTableGrid or
 * ValueTableGrid.
 */
using SourceGrid;
using SourceGrid.Cells;
using SourceGrid.Cells.Controllers;
using SourceGrid.Cells.Editors;
using System;
using System.Globalization;
using System.Media;
using System.Windows.Forms;

namespace CaltaVex
{
    /// <summary>
    /// The drag fields hold a single grid, context and event, so one instance, such as Default,
    /// tracks one drag at a time.
    /// </summary>
    public class LinkedGridSelectionController : ControllerBase
    {
        public LinkedGridSelectionController()
        {
            this.MouseButtons = System.Windows.Forms.MouseButtons.Left;
        }

        public static LinkedGridSelectionController Default = new LinkedGridSelectionController();
        private MouseButtons mMouseButtons;
        /// <summary>
        /// Buttons that OnMouseDown accepts, set to Left by the constructor; OnMouseUp checks for
        /// Left directly rather than reading this property.
        /// </summary>
        public System.Windows.Forms.MouseButtons MouseButtons
        {
            get { return mMouseButtons; }
            set { mMouseButtons = value; }
        }

        public override void OnMouseDown(CellContext sender, MouseEventArgs e)
        {
            base.OnMouseDown(sender, e);

            // Bitwise test: with MouseButtons = Left, a right press returns here and leaves the
            // selection and timer untouched.
            if ((e.Button & MouseButtons) == 0)
                return;

            GridVirtual grid = (GridVirtual)sender.Grid;

            // Ctrl only counts when the grid's SpecialKeys enable CtrlMouseSelection; Shift is
            // gated the same way, and also needs multi-selection.
            bool ctrlKeyDown = ((System.Windows.Forms.Control.ModifierKeys & Keys.Control) == Keys.Control && (grid.SpecialKeys & SourceGrid.GridSpecialKeys.CtrlMouseSelection) == SourceGrid.GridSpecialKeys.CtrlMouseSelection);
            if ((System.Windows.Forms.Control.ModifierKeys & Keys.Shift) == Keys.Shift && (grid.SpecialKeys & SourceGrid.GridSpecialKeys.ShiftMouseSelection) == SourceGrid.GridSpecialKeys.ShiftMouseSelection
                && grid.Selection.EnableMultiSelection)//shift selection
            {
                grid.Selection.ResetSelection(true);

                // The clicked cell is not focused, so repeated shift-clicks all span from the same
                // active cell.
                Range r = new Range(grid.Selection.ActivePosition, sender.Position);

                grid.Selection.SelectRange(r, true);
            }
            else	//normal and ctrl selection
            {
                //if single selection always retain 1 cell selected and replace the selection
                bool replaceSelection = !(grid.Selection.EnableMultiSelection && ctrlKeyDown);

                // A ctrl-click on an already selected cell that is not the active one deselects it
                // instead of focusing it.
                if (ctrlKeyDown && grid.Selection.IsSelectedCell(sender.Position) && grid.Selection.ActivePosition != sender.Position)
                    grid.Selection.SelectCell(sender.Position, false);
                else
                    grid.Selection.Focus(sender.Position, replaceSelection);
            }
            // Runs for every accepted press, shift-clicks included; the timer then drives edge
            // scrolling until mouse-up.
            StartTimer(grid);
        }

        public override void OnMouseUp(CellContext sender, MouseEventArgs e)
        {
            base.OnMouseUp(sender, e);

            if (e.Button != System.Windows.Forms.MouseButtons.Left)
                return;

            sender.Grid.MouseSelectionFinish();
            StopTimer();
        }

        public override void OnMouseMove(CellContext sender, MouseEventArgs e)
        {
            // A real move drops the stored replay arguments so a tick cannot replay a stale move;
            // they are stored again at the end if this move changes the corner.
            if (mTimerGrid != null && mEventArgs != null)
            {
                mTimerContext = CellContext.Empty;
                mEventArgs = null;
            }

            base.OnMouseMove(sender, e);

            if (sender.Grid.Selection.EnableMultiSelection == false)
                return;

            // Dragging only extends when the press landed on the active cell; after a ctrl-click
            // deselect, the two positions differ and nothing happens.
            if (sender.Grid.MouseDownPosition.IsEmpty() ||
                sender.Grid.MouseDownPosition != sender.Grid.Selection.ActivePosition)
                return;

            int? lastRow, lastColumn;
            int? firstVisibleRow, firstVisibleColumn;
            int? row, column;

            lastRow = sender.Grid.Rows.LastVisibleScrollableRow;
            lastColumn = sender.Grid.Columns.LastVisibleScrollableColumn;

            firstVisibleRow = sender.Grid.Rows.FirstVisibleScrollableRow;
            firstVisibleColumn = sender.Grid.Columns.FirstVisibleScrollableColumn;

            // Null when the pointer lies outside any row or column.
            row = sender.Grid.Rows.RowAtPoint(e.Y);
            column = sender.Grid.Columns.ColumnAtPoint(e.X);

            // A pointer above the grid maps to the first visible scrollable row, and any other
            // unresolved point maps to the last one; columns follow the same rule.
            if (row == null)
            {
                if (e.Y < 0)
                    row = firstVisibleRow;
                else
                    row = lastRow;
            }

            if (column == null)
            {
                if (e.X < 0)
                    column = firstVisibleColumn;
                else
                    column = lastColumn;
            }

            // Still null only when there is no visible scrollable row or column to fall back on.
            if (column == null || row == null)
                return;

            // Clamp the corner into the visible scrollable window; bringing further cells into
            // view is left to the timer's ScrollOnPoint.
            if (lastRow != null && row.Value > lastRow.Value)
                row = lastRow;
            if (lastColumn != null && column.Value > lastColumn.Value)
                column = lastColumn;

            if (firstVisibleRow != null && row < firstVisibleRow)
                row = firstVisibleRow;
            if (firstVisibleColumn != null && column < firstVisibleColumn)
                column = firstVisibleColumn;


            // Exact type check, so subclasses of Cell at the active position also stop drag
            // selection.
            if (sender.Grid.GetCell(sender.Grid.Selection.ActivePosition).GetType() != typeof(SourceGrid.Cells.Cell))
                return;

            // When cell (0,0) is not a plain Cell, column 0 is treated as a header, and a corner
            // there moves to column 1.
            if (sender.Grid.GetCell(0, 0).GetType() != typeof(SourceGrid.Cells.Cell))
            {
                if (column == 0)
                {
                    column = column + 1;
                }
            }

            if (sender.Grid.Columns.Count >= 2 && sender.Grid.Rows.Count >= 2)
            {
                // When the bottom row's column 1 is not a plain Cell, the corner is kept off that
                // last row by moving it up one.
                if (sender.Grid.GetCell(sender.Grid.Rows.Count - 1, 1).GetType() != typeof(SourceGrid.Cells.Cell))
                {
                    if (row == sender.Grid.Rows.Count - 1)
                    {
                        row = row - 1;
                    }
                }
            }

            Position newPos = new Position(row.Value, column.Value);

            // The corner must have the same position type as the active cell, so a drag never
            // mixes fixed and scrollable regions.
            if (sender.Grid.GetPositionType(newPos) != sender.Grid.GetPositionType(sender.Grid.Selection.ActivePosition))
                return;

            sender.Grid.ChangeMouseSelectionCorner(newPos);
            // Args are kept only while the timer runs, so OnTimerTick can replay this move with
            // fresh coordinates.
            if (mTimerGrid != null)
            {
                this.mTimerContext = sender;
                mEventArgs = e;
            }
        }

        public override void OnDoubleClick(CellContext sender, EventArgs e)
        {
            base.OnDoubleClick(sender, e);
            // Stops the timer and clears the drag fields, so no further edge scrolling or replay
            // happens after a double-click.
            StopTimer();
        }

        private GridVirtual mTimerGrid;
        private Timer mTimer;
        private MouseEventArgs mEventArgs;
        private CellContext mTimerContext = CellContext.Empty;
        /// <summary>
        /// The timer is created on first use and reused, so OnTimerTick is subscribed only once.
        /// </summary>
        void StartTimer(GridVirtual grid)
        {
            mTimerGrid = grid;
            if (mTimer == null)
            {
                mTimer = new Timer();
                mTimer.Interval = 100;
                mTimer.Tick += OnTimerTick;
            }
            mTimer.Enabled = true;
        }

        /// <summary>
        /// Works even before any timer exists, and resets all replay state along with disabling the
        /// timer.
        /// </summary>
        void StopTimer()
        {
            if (mTimer != null)
                mTimer.Enabled = false;
            mTimerGrid = null;
            mEventArgs = null;
            mTimerContext = CellContext.Empty;
        }

        void OnTimerTick(object sender, EventArgs args)
        {
            if (mTimerGrid == null)
                return;
            if (mTimerGrid.IsDisposed)
            {
                StopTimer();
                return;
            }

            // Losing focus ends the drag, for example when another window is activated mid-drag.
            if (!mTimerGrid.Focused)
            {
                StopTimer();
                return;
            }

            // No mouse event drives a tick, so the pointer is read from the screen position and
            // converted to grid coordinates.
            System.Drawing.Point pScreen = System.Windows.Forms.Control.MousePosition;

            System.Drawing.Point p = mTimerGrid.PointToClient(pScreen);
            this.mTimerGrid.ScrollOnPoint(p);

            // Replays the stored button, clicks and delta at the current point through
            // OnMouseMove, so the corner follows content scrolled under a motionless pointer.
            if (mEventArgs != null)
            {
                this.OnMouseMove(this.mTimerContext, new MouseEventArgs(mEventArgs.Button, mEventArgs.Clicks, p.X, p.Y, mEventArgs.Delta));
            }
        }


        public override void OnKeyDown(CellContext sender, KeyEventArgs e)
        {

            //Ctrl + A, Ctrl + C, Ctrl + V
            if (e.Control == true && e.KeyCode == Keys.A)
            {
                // Selects rows 0 to Count-2 and columns 1 to Count-1, skipping column 0 and the
                // last row; with 10 rows and 5 columns that is Range(0,1,8,4).
                sender.Grid.Selection.ResetSelection(true);
                sender.Grid.Selection.SelectRange(new SourceGrid.Range(0, 1, sender.Grid.Rows.Count - 2, sender.Grid.Columns.Count - 1), true);
                e.Handled = true;
            }
            else if (e.Control == true && e.KeyCode == Keys.C)
            {
                // Only the first range of the selection region is copied; the same applies to
                // paste.
                SourceGrid.RangeRegion range = sender.Grid.Selection.GetSelectionRegion();
                if (range.Count > 0)
                {
                    ClipboardCopy(sender, range[0]);
                }
                e.Handled = true;
            }
            else if (e.Control == true && e.KeyCode == Keys.V)
            {
                SourceGrid.RangeRegion range = sender.Grid.Selection.GetSelectionRegion();
                if (range.Count > 0)
                {
                    ClipboardPaste(sender, range[0]);
                }
                e.Handled = true;
            }

            // SHIFT UP/DOWN/LEFT/RIGHT
            if (e.Shift == true)
            {
                // Only one arrow key is tested per event, so each difference is -1, 0 or +1.
                int rowDifference = 0;
                int columnDifference = 0;

                if (e.KeyCode == Keys.Up)
                    rowDifference--;
                if (e.KeyCode == Keys.Down)
                    rowDifference++;
                if (e.KeyCode == Keys.Left)
                    columnDifference--;
                if (e.KeyCode == Keys.Right)
                    columnDifference++;

                if (rowDifference != 0 || columnDifference != 0)
                {
                    SourceGrid.RangeRegion range = sender.Grid.Selection.GetSelectionRegion();
                    if (range.Count > 0)
                    {
                        Position start, focusPosition, newFocusPosition, anchorPosition;
                        SourceGrid.Range r = range[0];

                        anchorPosition = r.End;
                        start = r.Start;

                        focusPosition = sender.Grid.Selection.ActivePosition;
                        newFocusPosition = new Position(focusPosition.Row + rowDifference, focusPosition.Column + columnDifference);

                        // A step outside rows 0 to Count-2 or columns 1 to Count-1 is refused, and
                        // the focus stays put, matching Ctrl+A's limits.
                        if (newFocusPosition.Row >= sender.Grid.Rows.Count - 1 ||
                            newFocusPosition.Column >= sender.Grid.Columns.Count ||
                            newFocusPosition.Row < 0 ||
                            newFocusPosition.Column < 1)
                        {
                            newFocusPosition = focusPosition;
                        }

                        // The anchor becomes the corner opposite the focus: for selection
                        // (2,1)-(4,3), focus (4,3) gives anchor (2,1), focus (2,3) gives (4,1),
                        // focus (4,1) gives (2,3), and focus (2,1) keeps (4,3).
                        if (focusPosition == anchorPosition)
                        {
                            anchorPosition = start;
                        }
                        else if (focusPosition.Row == start.Row && focusPosition.Column == anchorPosition.Column)
                        {
                            anchorPosition = new Position(r.End.Row, r.Start.Column);
                        }
                        else if (focusPosition.Row == anchorPosition.Row && focusPosition.Column == start.Column)
                        {
                            anchorPosition = new Position(r.Start.Row, r.End.Column);
                        }

                        // Focusing with replacement first clears the old selection, then
                        // SelectRange adds the new rectangle; e.g. anchor (2,1) and Shift+Down
                        // from (4,3) select (2,1)-(5,3).
                        sender.Grid.Selection.Focus(newFocusPosition, true);
                        sender.Grid.Selection.SelectRange(new SourceGrid.Range(anchorPosition, newFocusPosition), true);
                        e.Handled = true;
                    }
                }
            }

            // The base handler still runs after these shortcuts, whether or not they set Handled.
            base.OnKeyDown(sender, e);
        }


        #region copy/paste

        private void ClipboardCopy(SourceGrid.CellContext sender, SourceGrid.Range r)
        {
            // Builds tab-separated text from each cell's ToString, with rows joined by
            // Environment.NewLine and no trailing separators; a 2x2 range gives "a\tb", a newline,
            // then "c\td".
            string copy = string.Empty;
            for (int row = r.Start.Row; row <= r.End.Row; row++)
            {
                for (int col = r.Start.Column; col <= r.End.Column; col++)
                {
                    copy += sender.Grid.GetCell(row, col).ToString();

                    if (col != r.End.Column)
                        copy += "\t";
                }
                if (row != r.End.Row)
                    copy += Environment.NewLine;
            }
            try
            {
                // Passing false means the text does not stay on the clipboard after exit; the call
                // retries 5 times, 100 ms apart, and any failure only beeps.
                Clipboard.SetDataObject(copy, false, 5, 100);
            }
            catch (Exception)
            {
                SystemSounds.Beep.Play();
            }
        }

        private void ClipboardPaste(SourceGrid.CellContext sender, SourceGrid.Range r)
        {
            string clipBuffer = Clipboard.GetText(TextDataFormat.Text);
            // A trailing newline yields an empty last row, whose cell fails to parse and is
            // skipped.
            string[] rowArray = clipBuffer.Split(new string[] { Environment.NewLine }, StringSplitOptions.None);

            if (sender.Grid is DynamicTableGrid){

                var tableControl = sender.Grid as DynamicTableGrid;

                // Change events are switched off for the bulk write; one loaded event is sent
                // after the loop.
                tableControl.GetCurrentSetting().DynamicTable.TablePages[tableControl.GetSelectedTableIndex()].SendChangedEvents = false;

                for (int rowCounter = 0; rowCounter < rowArray.Length; rowCounter++)
                {
                    // Split data into Row
                    string[] cellArray = (rowArray[rowCounter]).Split('\t');

                    // Go thru each Column
                    for (int colCounter = 0; colCounter < cellArray.Length; colCounter++)
                    {
                        double value;
                        // Commas become periods and the invariant culture is used, so "1,5" and
                        // "1.5" both give 1.5; an unparsable cell is skipped but still takes up
                        // its column slot.
                        if (!double.TryParse(cellArray[colCounter].Trim().Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out value))
                            continue;

                        var nMaxEditableRows = tableControl.RowsCount - 2;// last row is not editable, -1 because we getting number of rows, but array start with 0

                        var startPos = r.Start;

                        // Grid rows run opposite to the table's Y index: with RowsCount 10 and a
                        // paste at row 0, the first line goes to rowPos 8, the next to 7.
                        var rowPos = nMaxEditableRows - (startPos.Row + rowCounter);
                        startPos = r.Start;
                        var columnPos = startPos.Column + colCounter - 1;  // -1 because first column is not editable

                        // Values are clamped to the setting's MinVal and MaxVal before being
                        // stored.
                        value = GraphicsHelpers.ClampDouble(value, tableControl.GetCurrentSetting().MinVal, tableControl.GetCurrentSetting().MaxVal);

                        var arrayX = tableControl.GetCurrentSetting().DynamicTable.TablePages[tableControl.GetSelectedTableIndex()];

                        if (columnPos < 0)
                            continue;

                        // Values that land outside XSize or YSize, or above row 0 of the table,
                        // are dropped.
                        if (rowPos >= 0 && arrayX.XSize > columnPos && arrayX.YSize > rowPos)
                        {
                            arrayX[columnPos, rowPos] = value;
                        }
                    }
                }

                tableControl.GetCurrentSetting().DynamicTable.TablePages[tableControl.GetSelectedTableIndex()].SendChangedEvents = false;
                tableControl.GetCurrentSetting().SendLoadedEvent();


            }else if(sender.Grid is ValueTableGrid) { // Only one row allowed

                if (rowArray.Length == 0)
                    return;

                // Only the first clipboard line is used, and the selection's start row is ignored;
                // columns map as in the dynamic table.
                string[] cellArray = rowArray[0].Split('\t');

                var tableControl = sender.Grid as ValueTableGrid;

                for (int colCounter = 0; colCounter < cellArray.Length; colCounter++)
                {
                    double value;
                    if (!double.TryParse(cellArray[colCounter].Trim().Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out value))
                        continue;

                    var startPos = r.Start;
                    var columnPos = startPos.Column + colCounter - 1;  // -1 because first column is not editable

                    value = GraphicsHelpers.ClampDouble(value, tableControl.GetTableSetting().MinVal, tableControl.GetTableSetting().MaxVal);

                    // Columns at or beyond ArraySizeX are dropped.
                    if (columnPos >= 0 && tableControl.GetTableSetting().ArraySizeX > columnPos)
                        tableControl.GetTableSetting().GetList()[columnPos] = value;
                }

                // One loaded event is sent after all columns are written.
                tableControl.GetTableSetting().SendLoadedEvent();

            }


        }



        #endregion









    }
}
