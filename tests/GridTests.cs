using System.Windows.Forms;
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
            grid[1, 1] = new SourceGrid.Cells.Cell(0.0, typeof(double));
            grid[1, 1].Editor = new NumericRangeEditor { MinValue = -10, MaxValue = 10 };
            grid[1, 1].AddController(new NumericInputController());
            object changedTo = null;
            SourceGrid.Cells.Controllers.CustomEvents events = new SourceGrid.Cells.Controllers.CustomEvents();
            events.ValueChanged += (sender, e) => changedTo = ((CellContext)sender).Value;
            grid[1, 1].AddController(events);
            grid.Selection.Focus(new Position(1, 1), true);

            grid.Type('7');
            CellContext cell = new CellContext(grid, new Position(1, 1));
            Assert.True(cell.IsEditing());
            Assert.True(cell.EndEdit(false));

            Assert.Equal(7.0, grid[1, 1].Value);
            Assert.Equal(7.0, changedTo);
        }
    }
}
