using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using FenleLin.ECUCom;
using FenleLin.ECUGuiCtrl;
using SourceGrid;
using Xunit;

/// <summary>
/// The rules behind editing a tuning table in the table editor (LinkedTableControllerDynamicTable
/// with its DynamicTableGrid and page-axis grid), driven by the keys and menu actions the user has.
/// </summary>
public class TableRulesTests
{
    private static void Invoke(object target, string method, params object[] args)
    {
        Type type = target.GetType();
        MethodInfo info = null;
        for (; info == null && type != null; type = type.BaseType)
            info = type.GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly);
        info.Invoke(target, args);
    }

    private static void KeyDown(Control control, Keys key)
    {
        Invoke(control, "OnKeyDown", new KeyEventArgs(key));
    }

    /// <summary>Fills the table's axes and first page; cell(x, y) gives each value.</summary>
    internal static void Fill(ECUSetting setting, double[] x, double[] y, Func<int, int, double> cell)
    {
        TableSetting table = setting.DynamicTable;
        table.XAxis.AxisCellCount = x.Length;
        table.YAxis.AxisCellCount = y.Length;
        table.XAxis.SetFromListInDisplayUnits(x.ToList());
        table.YAxis.SetFromListInDisplayUnits(y.ToList());
        double[,] data = new double[x.Length, y.Length];
        for (int i = 0; i < x.Length; i++)
            for (int j = 0; j < y.Length; j++)
                data[i, j] = cell(i, j);
        table.TablePages[0].SetTableDataAndSize(data);
    }

    /// <summary>The table editor on a shown form, as main.Main's CreateLinkTableHelper makes it.</summary>
    internal static LinkedTableControllerDynamicTable OpenEditor(Form form, ECUSettingsHandler handler, ECUSetting setting)
    {
        new FenleLin.Helpers.HelpHandler();
        LinkedTableControllerDynamicTable editor = new LinkedTableControllerDynamicTable();
        editor.DynamicTableSetting = setting;
        editor.RealtimeDataHandler = handler.RTDataHandler;
        editor.SettingsHandler = handler;
        editor.FreezeFrameHandler = new ECUFreezeFrameDataHandler();
        form.Controls.Add(editor);
        form.Show();
        Application.DoEvents();
        return editor;
    }

    /// <summary>Selects table cells (x, y) from one corner to the other, the first one focused.</summary>
    private static void Select(DynamicTableGrid grid, int x1, int y1, int x2, int y2)
    {
        Position first = grid.GetDisplayPosition(new Position(y1, x1));
        grid.Selection.Focus(first, true);
        grid.Selection.SelectRange(new Range(first, grid.GetDisplayPosition(new Position(y2, x2))), true);
    }

    /// <summary>
    /// Answers the program's modal dialogs as the user would: the topmost open dialog is handed to
    /// answer with the number of times it was answered before; every answer is listed.
    /// </summary>
    internal sealed class DialogAnswerer : IDisposable
    {
        private readonly Timer timer = new Timer { Interval = 50 };
        private readonly List<Form> busy = new List<Form>();
        public readonly List<Form> Answered = new List<Form>();

        public DialogAnswerer(Action<Form, int> answer)
        {
            timer.Tick += (sender, e) =>
            {
                Form dialog = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Modal && f.Visible);
                if (dialog == null || busy.Contains(dialog))
                    return;
                busy.Add(dialog);
                int times = Answered.Count(f => f == dialog);
                Answered.Add(dialog);
                // Answered from the message loop, not from this tick, so a dialog the answer opens
                // (a refusal) gets its own tick.
                dialog.BeginInvoke((Action)(() =>
                {
                    answer(dialog, times);
                    busy.Remove(dialog);
                }));
            };
            timer.Start();
        }

        public void Dispose()
        {
            timer.Stop();
            timer.Dispose();
        }
    }

    private static void EnterValue(Form dialog, double value)
    {
        ((ValueInputDialog)dialog).SetDisplayValue(value);
        ((Button)typeof(ValueInputDialog).GetField("btn_ok", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(dialog)).PerformClick();
    }

    private static double[] Row(ECUSetting setting, int y)
    {
        return Enumerable.Range(0, setting.DynamicTable.XAxis.AxisCellCount).Select(x => Math.Round(setting.DynamicTable.TablePages[0][x, y], 6)).ToArray();
    }

    private static double[] Column(ECUSetting setting, int x)
    {
        return Enumerable.Range(0, setting.DynamicTable.YAxis.AxisCellCount).Select(y => Math.Round(setting.DynamicTable.TablePages[0][x, y], 6)).ToArray();
    }

    [Fact]
    public void SelectionIsFilledWithATypedValueOrScaledByAStarFactorOrAPercentageWithinTheLimit()
    {
        ECUSettingsHandler handler = SettingsTests.NewHandler();
        ECUSetting ve = handler["VE Table 1 data"];
        Fill(ve, new double[] { 1000, 2000, 3000, 4000 }, new double[] { 20, 40, 60 }, (x, y) => 10 * x + y);
        using (Form form = new Form { Width = 1200, Height = 900 })
        {
            DynamicTableGrid grid = OpenEditor(form, handler, ve).gridTableCtrl;
            Control box = ((SourceGrid.Cells.Editors.EditorControlBase)grid[grid.GetDisplayPosition(new Position(0, 0))].Editor).Control;

            // A number typed on the focused cell and confirmed with Enter goes to every selected cell.
            Select(grid, 1, 0, 2, 1);
            Invoke(grid, "OnKeyPress", new KeyPressEventArgs('5'));
            box.Text = "50";
            KeyDown(box, Keys.Return);
            Assert.Equal(new[] { 0.0, 50, 50, 30 }, Row(ve, 0));
            Assert.Equal(new[] { 1.0, 50, 50, 31 }, Row(ve, 1));
            Assert.Equal(new[] { 2.0, 12, 22, 32 }, Row(ve, 2));

            // "*" and a factor multiplies every selected cell instead, the edited one too; results
            // stay within the table's limit.
            ve.DynamicTable.TablePages[0][3, 2] = 30000;
            Select(grid, 2, 1, 3, 2);
            Invoke(grid, "OnKeyPress", new KeyPressEventArgs('*'));
            box.Text = "*2";
            KeyDown(box, Keys.Return);
            Assert.False(new CellContext(grid, grid.Selection.ActivePosition).IsEditing());
            Assert.Equal(new[] { 1.0, 50, 100, 62 }, Row(ve, 1));
            Assert.Equal(new[] { 2.0, 12, 44, ve.MaxVal }, Row(ve, 2));
            Assert.Equal(new[] { 0.0, 50, 50, 30 }, Row(ve, 0));

            // M asks for a percentage and adds it to every selected cell, again within the limit.
            Select(grid, 2, 2, 3, 0);
            using (new DialogAnswerer((dialog, times) => EnterValue(dialog, 10)))
                KeyDown(grid, Keys.M);
            Assert.Equal(new[] { 0.0, 50, 55, 33 }, Row(ve, 0));
            Assert.Equal(new[] { 1.0, 50, 110, 68 }, Row(ve, 1));
            Assert.Equal(new[] { 2.0, 12, 48, ve.MaxVal }, Row(ve, 2));
        }
    }

    [Fact]
    public void SmoothPullsInnerCellsTowardTheLineThroughTheirNeighboursExceptLockedCells()
    {
        ECUSettingsHandler handler = SettingsTests.NewHandler();
        ECUSetting ve = handler["VE Table 1 data"];
        double[,] spikes = { { 0, 0 }, { 0, 0 }, { 200, 0 }, { 0, 0 }, { 0, 0 } };
        Fill(ve, new double[] { 1000, 2000, 3000, 5000, 6000 }, new double[] { 20, 40 }, (x, y) => spikes[x, y]);
        using (Form form = new Form { Width = 1200, Height = 900 })
        {
            DynamicTableGrid grid = OpenEditor(form, handler, ve).gridTableCtrl;

            // A selection with fewer than three cells both ways has no inner cell: nothing changes.
            Select(grid, 1, 0, 2, 1);
            KeyDown(grid, Keys.S);
            Assert.Equal(new[] { 0.0, 0, 200, 0, 0 }, Row(ve, 0));

            // The spike is locked from the cell menu, then the row is smoothed (S).
            Select(grid, 2, 0, 2, 0);
            Invoke(grid, "OnLockCells", null, EventArgs.Empty);
            Select(grid, 0, 0, 4, 0);
            KeyDown(grid, Keys.S);
            // Each inner cell moves 35 % of the way to the line between its neighbours, weighted by
            // the axis (at 2000 the line gives 100, at 5000 a third of 200), in whole table units.
            // The locked spike stays.
            Assert.Equal(new[] { 0.0, 35, 200, 23, 0 }, Row(ve, 0));
            Assert.Equal(new[] { 0.0, 0, 0, 0, 0 }, Row(ve, 1));
        }
    }

    [Fact]
    public void InterpolatingBothWaysFillsTheSelectionFromItsCornersAlongBothAxes()
    {
        ECUSettingsHandler handler = SettingsTests.NewHandler();
        ECUSetting ve = handler["VE Table 1 data"];
        Fill(ve, new double[] { 500, 1000, 2000, 3000, 4000, 6000 }, new double[] { 10, 20, 30, 60, 80 }, (x, y) => 0);
        TableSetting table = ve.DynamicTable;
        table.TablePages[0][1, 1] = 10;
        table.TablePages[0][4, 1] = 40;
        table.TablePages[0][1, 3] = 70;
        table.TablePages[0][4, 3] = 100;
        using (Form form = new Form { Width = 1200, Height = 900 })
        {
            DynamicTableGrid grid = OpenEditor(form, handler, ve).gridTableCtrl;
            // Cells x 1..4 at y 1..3 (Y axis 20, 30, 60), then I.
            Select(grid, 1, 3, 4, 1);
            KeyDown(grid, Keys.I);

            // First down each column between its ends along Y (30 lies a quarter of the way from 20
            // to 60), then along each row between its ends along X.
            Assert.Equal(new[] { 0.0, 10, 20, 30, 40, 0 }, Row(ve, 1));
            Assert.Equal(new[] { 0.0, 25, 35, 45, 55, 0 }, Row(ve, 2));
            Assert.Equal(new[] { 0.0, 70, 80, 90, 100, 0 }, Row(ve, 3));
            Assert.Equal(new[] { 0.0, 0, 0, 0, 0, 0 }, Row(ve, 0));
            Assert.Equal(new[] { 0.0, 0, 0, 0, 0, 0 }, Row(ve, 4));
        }
    }

    [Fact]
    public void PageUpAndPageDownStepThroughThePagesTheColumnBesideListsAndEditsGoToTheShownPage()
    {
        ECUSettingsHandler handler = SettingsTests.NewHandler();
        ECUSetting ve = handler["VE Table 1 data"];
        Fill(ve, new double[] { 1000, 2000, 3000 }, new double[] { 20, 40 }, (x, y) => 10);
        TableSetting table = ve.DynamicTable;
        table.ZAxis.AxisCellCount = 2;
        table.ZAxis.SetFromListInDisplayUnits(new List<double> { 0, 100 });
        table.TablePages.Add(table.GetNewClearTablePage);
        table.TablePages[1].SetTableDataAndSize(new double[,] { { 70, 70 }, { 70, 70 }, { 70, 70 } });
        using (Form form = new Form { Width = 1200, Height = 900 })
        {
            LinkedTableControllerDynamicTable editor = OpenEditor(form, handler, ve);
            DynamicTableGrid grid = editor.gridTableCtrl;
            Position cell = grid.GetDisplayPosition(new Position(0, 1));

            // The page column shows each page's axis value, the highest page on top; the jog keys
            // there leave the pages alone.
            CaltaVex.LinkedGridDynamicZAxis pages = editor.gridZAxisCtrl;
            Assert.Equal(new object[] { 100.0, 0.0 }, new[] { pages[0, 0].Value, pages[1, 0].Value });
            pages.Selection.Focus(new Position(0, 0), true);
            KeyDown(pages, Keys.W);
            Assert.Equal(new[] { 0.0, 100 }, table.ZAxis.GetList);

            Select(grid, 1, 0, 1, 0);

            // Page Up shows the next page, in the grid and in the page column; past the last page
            // it stays there.
            KeyDown(grid, Keys.PageUp);
            KeyDown(grid, Keys.PageUp);
            Assert.Equal(1, grid.GetSelectedTableIndex());
            Assert.Equal(70.0, (double)grid[cell].Value);
            Assert.True(pages.Selection.IsSelectedCell(new Position(0, 0)));
            Assert.False(pages.Selection.IsSelectedCell(new Position(1, 0)));

            // W raises the selected cell by ten times the table's scale, on the page shown only.
            KeyDown(grid, Keys.W);
            Assert.Equal(80.0, table.TablePages[1][1, 0]);
            Assert.Equal(10.0, table.TablePages[0][1, 0]);

            // Page Down goes back to the first page and no further.
            KeyDown(grid, Keys.PageDown);
            KeyDown(grid, Keys.PageDown);
            Assert.Equal(0, grid.GetSelectedTableIndex());
            Assert.Equal(10.0, (double)grid[cell].Value);
            Assert.True(pages.Selection.IsSelectedCell(new Position(1, 0)));
        }
    }

    [Fact]
    public void InsertedAxisPointTakesTheMidpointOrTheNextStepUpToTheChannelMaximumAndTheTableIsResampled()
    {
        ECUSettingsHandler handler = SettingsTests.NewHandler();
        ECUSetting ve = handler["VE Table 1 data"];
        Fill(ve, new double[] { 16000, 32000, 48000, 64000 }, new double[] { 20, 40 }, (x, y) => 8 * x + 100 * y);
        TableSetting table = ve.DynamicTable;
        double channelMax = handler.RTDataHandler[table.XAxis.AxisDataSource].GetMaxDisplayValue();
        using (Form form = new Form { Width = 1200, Height = 900 })
        {
            DynamicTableGrid grid = OpenEditor(form, handler, ve).gridTableCtrl;
            Position header = grid.GetDisplayPosition(new Position(-1, 1));

            // Insert on the header of 32000 adds a point after it, half way to the next one; the new
            // column is interpolated from its neighbours and the others keep their values.
            grid.Selection.Focus(header, true);
            KeyDown(grid, Keys.Insert);
            Assert.Equal(new[] { 16000.0, 32000, 40000, 48000, 64000 }, table.XAxis.GetList);
            Assert.Equal(new[] { 0.0, 8, 12, 16, 24 }, Row(ve, 0));
            Assert.Equal(new[] { 100.0, 108, 112, 116, 124 }, Row(ve, 1));

            // After the last point the last step is repeated, but not past the channel's maximum;
            // the new column copies the last one.
            grid.Selection.Focus(grid.GetDisplayPosition(new Position(-1, 4)), true);
            KeyDown(grid, Keys.Insert);
            Assert.Equal(65535.0, channelMax);
            Assert.Equal(new[] { 16000.0, 32000, 40000, 48000, 64000, channelMax }, table.XAxis.GetList);
            Assert.Equal(new[] { 0.0, 8, 12, 16, 24, 24 }, Row(ve, 0));
            Assert.Equal(6, grid.ColumnsCount - 1);
        }
    }

    [Fact]
    public void AxisPointIsNotInsertedPastTheMaximumCountOrWhenTheTableWouldNotFitTheDynamicMemory()
    {
        ECUSettingsHandler handler = SettingsTests.NewHandler();
        ECUSetting ve = handler["VE Table 1 data"];
        Fill(ve, Enumerable.Range(1, 32).Select(x => 250.0 * x).ToArray(), new double[] { 20, 40, 60 }, (x, y) => x + y);
        using (Form form = new Form { Width = 1200, Height = 900 })
        using (DialogAnswerer answerer = new DialogAnswerer((dialog, times) => dialog.DialogResult = DialogResult.OK))
        {
            DynamicTableGrid grid = OpenEditor(form, handler, ve).gridTableCtrl;

            // 32 X points is the most a GEN1 unit takes: the user is told and the axis stays.
            grid.Selection.Focus(grid.GetDisplayPosition(new Position(-1, 31)), true);
            KeyDown(grid, Keys.Insert);
            Assert.Single(answerer.Answered);
            Assert.Equal(32, ve.DynamicTable.XAxis.AxisCellCount);
            Assert.Equal(32, ve.DynamicTable.TablePages[0].XSize);

            // Another table takes all but 105 bytes of the 30000 of dynamic memory: a fourth Y point
            // would need more than is free, so the user is told and the axis stays.
            handler["AccEnrichment Table data"].DynamicTable.TablePages[0].SetTableDataAndSize(new double[61, 245]);
            grid.Selection.Focus(grid.GetDisplayPosition(new Position(1, -1)), true);
            KeyDown(grid, Keys.Insert);
            Assert.Equal(2, answerer.Answered.Count);
            Assert.All(answerer.Answered, dialog => Assert.IsType<MessageDialog2>(dialog));
            Assert.Equal(new[] { 20.0, 40, 60 }, ve.DynamicTable.YAxis.GetList);
            Assert.Equal(3, ve.DynamicTable.TablePages[0].YSize);
            Assert.Equal(4, grid.RowsCount);
        }
    }

    [Fact]
    public void DeletingAnAxisPointAsksFirstAndKeepsTheOtherRowsValues()
    {
        ECUSettingsHandler handler = SettingsTests.NewHandler();
        ECUSetting ve = handler["VE Table 1 data"];
        Fill(ve, new double[] { 1000, 2000, 3000 }, new double[] { 20, 40, 60, 80 }, (x, y) => 10 * y + x);
        DialogResult answer = DialogResult.Cancel;
        using (Form form = new Form { Width = 1200, Height = 900 })
        using (DialogAnswerer answerer = new DialogAnswerer((dialog, times) => dialog.DialogResult = answer))
        {
            DynamicTableGrid grid = OpenEditor(form, handler, ve).gridTableCtrl;
            Position header = grid.GetDisplayPosition(new Position(1, -1));

            // Delete on the header of Y 40 asks first; cancelled, nothing changes.
            grid.Selection.Focus(header, true);
            KeyDown(grid, Keys.Delete);
            Assert.Single(answerer.Answered);
            Assert.Equal(new[] { 20.0, 40, 60, 80 }, ve.DynamicTable.YAxis.GetList);

            // Confirmed, the point and its row go; the other rows keep their values.
            answer = DialogResult.OK;
            grid.Selection.Focus(header, true);
            KeyDown(grid, Keys.Delete);
            Assert.Equal(2, answerer.Answered.Count);
            Assert.Equal(new[] { 20.0, 60, 80 }, ve.DynamicTable.YAxis.GetList);
            Assert.Equal(new[] { 0.0, 20, 30 }, Column(ve, 0));
            Assert.Equal(new[] { 2.0, 22, 32 }, Column(ve, 2));
            Assert.Equal(4, grid.RowsCount);
        }
    }

    [Fact]
    public void PageValueIsEditedBetweenItsNeighboursAndAnInsertedPageAveragesTheTwoAroundIt()
    {
        ECUSettingsHandler handler = SettingsTests.NewHandler();
        ECUSetting ve = handler["VE Table 1 data"];
        Fill(ve, new double[] { 1000, 2000 }, new double[] { 20, 40 }, (x, y) => 10);
        TableSetting table = ve.DynamicTable;
        table.ZAxis.AxisCellCount = 3;
        table.ZAxis.SetFromListInDisplayUnits(new List<double> { 0, 50, 100 });
        foreach (double value in new double[] { 20, 40 })
        {
            table.TablePages.Add(table.GetNewClearTablePage);
            table.TablePages.Last().SetTableDataAndSize(new double[,] { { value, value }, { value, value } });
        }
        double entered = 60;
        using (Form form = new Form { Width = 1200, Height = 900 })
        using (DialogAnswerer answerer = new DialogAnswerer((dialog, times) =>
        {
            // The value goes in and OK is pressed; a refusal is acknowledged and the entry cancelled.
            if (dialog is ValueInputDialog && times == 0)
                EnterValue(dialog, entered);
            else
                dialog.DialogResult = dialog is ValueInputDialog ? DialogResult.Cancel : DialogResult.OK;
        }))
        {
            CaltaVex.LinkedGridDynamicZAxis pages = OpenEditor(form, handler, ve).gridZAxisCtrl;

            // "Edit..." on the middle page takes a value between the pages around it.
            pages.Selection.Focus(new Position(1, 0), true);
            Invoke(pages, "axisMenu_Edit", null, EventArgs.Empty);
            Assert.Equal(new[] { 0.0, 60, 100 }, table.ZAxis.GetList);

            // A value past the next page is refused.
            entered = 120;
            pages.Selection.Focus(new Position(1, 0), true);
            Invoke(pages, "axisMenu_Edit", null, EventArgs.Empty);
            Assert.IsType<MessageDialog2>(answerer.Answered[2]);
            Assert.Equal(new[] { 0.0, 60, 100 }, table.ZAxis.GetList);

            // Insert on the first page adds one after it, half way up the axis, holding the average
            // of the two pages around it.
            pages.Selection.Focus(new Position(2, 0), true);
            KeyDown(pages, Keys.Insert);
            Assert.Equal(new[] { 0.0, 30, 60, 100 }, table.ZAxis.GetList);
            Assert.Equal(new[] { 10.0, 15, 20, 40 }, Enumerable.Range(0, 4).Select(page => table.TablePages[page][1, 1]));
            Assert.Equal(4, pages.RowsCount);
        }
    }

    [Fact]
    public void PageAxisListTellsItsListenersOnceWhateverTheNumberOfRebuilds()
    {
        ECUSettingsHandler handler = SettingsTests.NewHandler();
        ECUSetting ve = handler["VE Table 1 data"];
        Fill(ve, new double[] { 1000, 2000 }, new double[] { 20, 40 }, (x, y) => 10);
        TableSetting table = ve.DynamicTable;
        table.ZAxis.AxisCellCount = 2;
        table.ZAxis.SetFromListInDisplayUnits(new List<double> { 0, 100 });
        table.TablePages.Add(table.GetNewClearTablePage);
        using (Form form = new Form { Width = 1200, Height = 900 })
        {
            // The page-axis list as SettingsDisplayControl makes it, rebuilt on every table change.
            AxisTableGrid pages = new AxisTableGrid();
            pages.BindSetting(ve);
            pages.BindRealtimeHandler(handler.RTDataHandler);
            form.Controls.Add(pages);
            form.Show();
            pages.RefreshView();
            table.SendRecreateTablesEvent();
            table.SendRecreateTablesEvent();
            Application.DoEvents();

            // Moving to the top page (index 1) tells each listener once.
            int told = 0;
            pages.AddIndexSelectedHandler((sender, e) => told++);
            pages.Selection.Focus(new Position(0, 0), true);
            Assert.Equal(1, told);
            Assert.Equal(1, pages.SelectedIndex);
        }
    }
}
