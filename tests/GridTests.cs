using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using CaltaVex;
using FenleLin.ECUCom;
using FenleLin.ECUGuiCtrl;
using FenleLin.ECUGuiCtrl.Grid;
using SourceGrid;
using Xunit;

public class GridTests
{
    /// <summary>Lets the test type into the grid as the keyboard does.</summary>
    private sealed class TypingGrid : Grid
    {
        public void Type(char key)
        {
            OnKeyPress(new KeyPressEventArgs(key));
        }
    }

    [Fact]
    public void TypingADigitOnATableCellEditsItAndCommitsTheNumber()
    {
        // A table cell as ValueTableGrid builds it: a double with a range editor and NumericInputController.
        using (TypingGrid grid = new TypingGrid())
        {
            grid.Redim(2, 2);
            // The cell holds a double, so the typed text is committed as a number.
            grid[1, 1] = new SourceGrid.Cells.Cell(0.0, typeof(double));
            grid[1, 1].Editor = new NumericRangeEditor { MinValue = -10, MaxValue = 10 };
            grid[1, 1].AddController(new NumericInputController());
            object changedTo = null;
            SourceGrid.Cells.Controllers.CustomEvents events = new SourceGrid.Cells.Controllers.CustomEvents();
            events.ValueChanged += (sender, e) => changedTo = ((CellContext)sender).Value;
            grid[1, 1].AddController(events);
            // Key presses go to the focused cell, so focus is set before typing.
            grid.Selection.Focus(new Position(1, 1), true);

            grid.Type('7');
            CellContext cell = new CellContext(grid, new Position(1, 1));
            Assert.True(cell.IsEditing());
            // EndEdit(false) commits rather than cancels. The value stored and reported by
            // ValueChanged is 7.0, the double, not the text "7".
            Assert.True(cell.EndEdit(false));

            Assert.Equal(7.0, grid[1, 1].Value);
            Assert.Equal(7.0, changedTo);
        }
    }

    [Fact]
    public void EditRangeOnATableAxisShowsItsNumbersRefusesAnEndBelowTheStartAndRemapsTheTable()
    {
        ECUSettingsHandler handler = SettingsTests.NewHandler();
        ECUSetting ve = handler["VE Table 1 data"];
        TableRulesTests.Fill(ve, new double[] { 1000, 2000, 3000, 4000 }, new double[] { 20, 60, 100 }, (x, y) => 10 * x + y);
        using (Form form = new Form { Width = 1200, Height = 900 })
        {
            DynamicTableGrid grid = TableRulesTests.OpenEditor(form, handler, ve).gridTableCtrl;
            // Focus is put on a cell of the RPM axis, found through GetDisplayPosition, before the
            // menu command runs.
            grid.Selection.Focus(grid.GetDisplayPosition(new Position(-1, 1)), true);

            // "Edit range" on the RPM axis: the dialog shows the axis' ends and step count; 5000 to
            // 2000 is refused with a message, then 2000 to 5000 is taken.
            List<string> shown = new List<string>(), messages = new List<string>();
            // times counts the showings. The first tries 5000 to 2000 and is refused, the second
            // 2000 to 5000. Any other window is taken as the message and closed.
            using (new TableRulesTests.DialogAnswerer((dialog, times) =>
            {
                if (!(dialog is StepRangeDialog))
                {
                    messages.Add(DialogRulesTests.MessageText(dialog));
                    dialog.Close();
                    return;
                }
                NumericTextBox start = TableChartTests.Field<NumericTextBox>(dialog, "txtStart"), end = TableChartTests.Field<NumericTextBox>(dialog, "txtEnd");
                if (times == 0)
                    shown.AddRange(new[] { start.Text, end.Text, TableChartTests.Field<NumericTextBox>(dialog, "txtStepCount").Text });
                start.DoubleValue = times == 0 ? 5000 : 2000;
                end.DoubleValue = times == 0 ? 2000 : 5000;
                TableChartTests.Field<Button>(dialog, "btnOK").PerformClick();
            }))
                TableChartTests.Invoke(grid, "OnEditAxisRange", null, EventArgs.Empty);

            // The first showing holds the axis as it was: 1000 to 4000 in four points.
            Assert.Equal(new[] { "1000", "4000", "4" }, shown);
            Assert.Single(messages);
            Assert.Equal(new[] { 2000.0, 3000, 4000, 5000 }, ve.DynamicTable.XAxis.GetList);
            // The table is resampled onto the new RPM points: 2000 takes what 2000 had.
            Assert.Equal(new[] { 10.0, 20, 30, 30 }, Enumerable.Range(0, 4).Select(x => Math.Round(ve.DynamicTable.TablePages[0][x, 0], 6)));
        }
    }
}
