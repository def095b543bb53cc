using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using FenleLin.ECUCom;
using FenleLin.ECUGuiCtrl;
using SourceGrid;
using Xunit;

public class TableEditorTests
{
    private static void Key(Control grid, string method, EventArgs e)
    {
        typeof(Control).GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(grid, new object[] { e });
    }

    [Fact]
    public void VeTableEditedInTheEditorChangesTheTuneAndOpensIn3D()
    {
        ECUSettingsHandler handler = SettingsTests.NewHandler();
        new FenleLin.Helpers.HelpHandler();
        ECUSetting ve = handler["VE Table 1 data"];
        // An 8 x 6 table, as a tune read from the ECU gives it.
        ve.DynamicTable.XAxis.AxisCellCount = 8;
        ve.DynamicTable.YAxis.AxisCellCount = 6;
        for (int x = 0; x < 8; x++)
            ve.DynamicTable.XAxis[x] = 1000 * (x + 1);
        for (int y = 0; y < 6; y++)
            ve.DynamicTable.YAxis[y] = 20 * (y + 1);
        ve.DynamicTable.TablePages[0].SetTableDataAndSize(new double[8, 6]);
        using (Form form = new Form { Width = 1200, Height = 900 })
        {
            // As main.Main's CreateLinkTableHelper makes it for the fuel table page.
            LinkedTableControllerDynamicTable editor = new LinkedTableControllerDynamicTable();
            editor.DynamicTableSetting = ve;
            editor.RealtimeDataHandler = handler.RTDataHandler;
            editor.SettingsHandler = handler;
            editor.FreezeFrameHandler = new ECUFreezeFrameDataHandler();
            editor.HistoryLines = true;
            form.Controls.Add(editor);
            form.Show();
            Application.DoEvents();
            DynamicTableGrid grid = editor.gridTableCtrl;

            // Typing a number on a cell writes it to the table.
            Position first = grid.GetDisplayPosition(new Position(2, 0));
            grid.Selection.Focus(first, true);
            Key(grid, "OnKeyPress", new KeyPressEventArgs('4'));
            // Enter confirms the edit; leaving the cell any other way drops it.
            Control box = ((SourceGrid.Cells.Editors.EditorControlBase)grid[first.Row, first.Column].Editor).Control;
            Key(box, "OnKeyDown", new KeyEventArgs(Keys.Return));
            Assert.False(new CellContext(grid, first).IsEditing());
            Assert.Equal(4, ve.DynamicTable.TablePages[0][0, 2], 3);

            // H interpolates the selected row between its first and last cell, along the X axis.
            ve.DynamicTable.TablePages[0][7, 2] = 74;
            Position last = grid.GetDisplayPosition(new Position(2, 7));
            grid.Selection.Focus(first, true);
            grid.Selection.SelectRange(new Range(first, last), true);
            Key(grid, "OnKeyDown", new KeyEventArgs(Keys.H));
            Assert.Equal(new[] { 4.0, 14, 24, 34, 44, 54, 64, 74 }, Enumerable.Range(0, 8).Select(x => Math.Round(ve.DynamicTable.TablePages[0][x, 2], 3)));

            // The 3D button shows the table as a surface chart.
            Control button3D = editor.grpBox.Controls.Cast<Control>().First(c => c.Text == "3D");
            Key(button3D, "OnClick", EventArgs.Empty);
            Application.DoEvents();
            FenleLin.Controls.surface3D surface = editor.grpBox.Controls.OfType<FenleLin.Controls.surface3D>().Single();
            Assert.True(surface.Visible);
            // The chart's refresh timer lives as long as the program's pages do; stopped here, as this window closes.
            FenleLin.Controls.surface3D.SurfaceDataClass data = (FenleLin.Controls.surface3D.SurfaceDataClass)typeof(FenleLin.Controls.surface3D)
                .GetField("surfaceData", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(surface);
            data.timerUpdate3d.Stop();
        }
    }
}
