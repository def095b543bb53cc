/*
 * These xUnit tests drive the 3D surface and the line graphs that sit beside the table editor.
 * Each test opens the editor on a shown form, then calls its non-public handlers by reflection and
 * checks table values, selections, the page index and point colours. Table builds the VE table,
 * OpenWith3D presses a view button and returns the one surface3D, and Chart, Points and Selected
 * read the surface's private fields. Any test that opens a surface stops the surface's timer in a
 * finally block before the form is disposed. Select takes table (x, y) corners and turns them into
 * grid display positions, with y as the row and x as the column.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using CrossingChartsLibrary;
using FenleLin.Controls;
using FenleLin.ECUCom;
using FenleLin.ECUGuiCtrl;
using SourceGrid;
using Xunit;

/// <summary>
/// The charts beside the table editor: the 3D surface (selection, page and colour exchange with
/// the grid, the surface it builds from the table, its menu and key edits) and the line graph of
/// the clicked row or column.
/// </summary>
public class TableChartTests
{
    /// <summary>
    /// Every lookup pairs these flags with DeclaredOnly and walks up the base types, so that
    /// private members declared on a base class are found too.
    /// </summary>
    private const BindingFlags Any = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;

    /// <summary>
    /// Searches from the runtime type upward and calls the first method with this name, so a
    /// derived declaration hides a base one. If no type declares the name, info stays null and the
    /// call throws NullReferenceException. If a type declares more than one overload with that
    /// name, GetMethod throws AmbiguousMatchException.
    /// </summary>
    internal static object Invoke(object target, string method, params object[] args)
    {
        Type type = target.GetType();
        MethodInfo info = null;
        for (; info == null && type != null; type = type.BaseType)
            info = type.GetMethod(method, Any | BindingFlags.DeclaredOnly);
        return info.Invoke(target, args);
    }

    /// <summary>
    /// Uses the same upward search for a field and unboxes the value to T. The declared field type
    /// must match T exactly: an int field read as double throws InvalidCastException.
    /// </summary>
    internal static T Field<T>(object target, string name)
    {
        Type type = target.GetType();
        FieldInfo info = null;
        for (; info == null && type != null; type = type.BaseType)
            info = type.GetField(name, Any | BindingFlags.DeclaredOnly);
        return (T)info.GetValue(target);
    }

    /// <summary>VE table 1 with the given axes, page 0 filled by cell(x, y), and more pages when z is given.</summary>
    private static ECUSetting Table(ECUSettingsHandler handler, double[] x, double[] y, Func<int, int, double> cell, params double[] z)
    {
        // The setting is looked up by name, so any Scale, MinVal or MaxVal set on it beforehand
        // still apply.
        ECUSetting ve = handler["VE Table 1 data"];
        TableSetting table = ve.DynamicTable;
        TableRulesTests.Fill(ve, x, y, cell);
        // Pages are added only for two or more z values; a single z value leaves the Z axis and
        // the page list unchanged.
        if (z.Length > 1)
        {
            // The count is set before the values, in the same order Fill uses for X and Y.
            table.ZAxis.AxisCellCount = z.Length;
            table.ZAxis.SetFromListInDisplayUnits(z.ToList());
            for (int page = 1; page < z.Length; page++)
            {
                // Each page is added empty and then sized and filled, so page index k lines up
                // with z[k]. For cell = 10x + y with z = 0, 100, 200, cell (2, 1) holds 21 on page
                // 0 and 221 on page 2.
                table.TablePages.Add(table.GetNewClearTablePage);
                double[,] more = new double[x.Length, y.Length];
                for (int i = 0; i < x.Length; i++)
                    for (int j = 0; j < y.Length; j++)
                        more[i, j] = 100 * page + cell(i, j);
                table.TablePages[page].SetTableDataAndSize(more);
            }
        }
        return ve;
    }

    /// <summary>The editor on a shown form with its 2D and 3D views, as the "2D+3D" button shows them.</summary>
    private static surface3D OpenWith3D(Form form, ECUSettingsHandler handler, ECUSetting setting, string mode, out LinkedTableControllerDynamicTable editor)
    {
        editor = TableRulesTests.OpenEditor(form, handler, setting);
        // Picks the button in the editor's group box whose text is the mode, such as "2D+3D" or
        // "3D". First throws if no button has that text.
        Control button = editor.grpBox.Controls.Cast<Control>().First(c => c.Text == mode);
        // Calls the protected OnClick, which raises Click just as a user click would.
        Invoke(button, "OnClick", EventArgs.Empty);
        // Lets queued messages run so the surface is created and laid out before it is looked up.
        Application.DoEvents();
        // Single throws if the group box holds no surface or more than one.
        return editor.grpBox.Controls.OfType<surface3D>().Single();
    }

    /// <summary>The chart's refresh timer lives as long as the program's pages do; stopped as the window closes.</summary>
    private static void StopTimer(surface3D surface)
    {
        // The timer is reached through the surface's private surfaceData field.
        Field<surface3D.SurfaceDataClass>(surface, "surfaceData").timerUpdate3d.Stop();
    }

    private static CrossingCharts Chart(surface3D surface)
    {
        return Field<CrossingCharts>(surface, "CrossingCharts1");
    }

    /// <summary>The selected chart cells as (series, item) pairs, sorted.</summary>
    private static string[] Selected(surface3D surface)
    {
        // Pairs are sorted as strings; this gives numeric order only while every index has a
        // single digit.
        return Chart(surface).SelectionItems.Cast<ValueCaption>().Select(c => c.seriesIndex + "," + c.itemIndex).OrderBy(s => s).ToArray();
    }

    /// <summary>The (x, y, z) points the surface was given, by series then item.</summary>
    private static List<List<double[]>> Points(surface3D surface)
    {
        // Each point is (load, value, RPM). The outer list has one entry per load row and the
        // inner list one entry per RPM column.
        return Field<List<List<double[]>>>(Chart(surface), "points");
    }

    private static void Select(DynamicTableGrid grid, int x1, int y1, int x2, int y2)
    {
        // Position takes the row first, so y selects the row and x the column. GetDisplayPosition
        // shifts table indexes past the grid's header cells.
        Position first = grid.GetDisplayPosition(new Position(y1, x1));
        // The first corner is focused before the range is selected, so it becomes the active cell.
        grid.Selection.Focus(first, true);
        grid.Selection.SelectRange(new Range(first, grid.GetDisplayPosition(new Position(y2, x2))), true);
    }

    [Fact]
    public void GridSelectionIsMarkedOnTheSurfaceAsLoadSeriesAndRpmItemsAndASurfaceSelectionGoesBackToTheGrid()
    {
        ECUSettingsHandler handler = SettingsTests.NewHandler();
        // A 5 × 4 table where cell(x, y) = 10x + y.
        ECUSetting ve = Table(handler, new double[] { 1000, 2000, 3000, 4000, 5000 }, new double[] { 20, 40, 60, 80 }, (x, y) => 10 * x + y);
        using (Form form = new Form { Width = 1200, Height = 900 })
        {
            LinkedTableControllerDynamicTable editor;
            surface3D surface = OpenWith3D(form, handler, ve, "2D+3D", out editor);
            try
            {
                DynamicTableGrid grid = editor.gridTableCtrl;
                // Cells 3000..5000 RPM at 40..60 kPa: the surface's series are the load rows,
                // its items the RPM columns.
                Select(grid, 2, 1, 4, 2);
                // Table x 2..4 and y 1..2 become series 1..2 and items 2..4, giving six pairs.
                Assert.Equal(new[] { "1,2", "1,3", "1,4", "2,2", "2,3", "2,4" }, Selected(surface));

                // Cells marked on the surface (1000..2000 RPM at 20..60 kPa) are handed to the
                // grid as the arrow keys there hand them, lowest and highest RPM and load.
                CrossingCharts chart = Chart(surface);
                // The surface's selection is replaced by 3 loads × 2 RPM points and then pushed
                // out through the private updateSelectionToExternalControls.
                chart.SelectionClear();
                for (int load = 0; load <= 2; load++)
                    for (int rpm = 0; rpm <= 1; rpm++)
                        chart.SelectionAddItem(load, rpm);
                Invoke(surface, "updateSelectionToExternalControls");
                // Checks all 20 cells: only x 0..1 at y 0..2 are selected.
                for (int x = 0; x < 5; x++)
                    for (int y = 0; y < 4; y++)
                        Assert.True(grid.Selection.IsSelectedCell(grid.GetDisplayPosition(new Position(y, x))) == (x <= 1 && y <= 2), x + "," + y);
                // The grid's own selection is not echoed back: the surface keeps what it has.
                Assert.Equal(6, Selected(surface).Length);
            }
            finally { StopTimer(surface); }
        }
    }

    [Fact]
    public void PageChosenOnTheSurfaceIsShownInTheGridAndAPageChosenInTheGridRedrawsTheSurface()
    {
        ECUSettingsHandler handler = SettingsTests.NewHandler();
        // Three pages with page values 0, 100 and 200; each page adds 100 per page index to the
        // cells.
        ECUSetting ve = Table(handler, new double[] { 1000, 2000, 3000 }, new double[] { 20, 40 }, (x, y) => 10 * x + y, 0, 100, 200);
        using (Form form = new Form { Width = 1200, Height = 900 })
        {
            LinkedTableControllerDynamicTable editor;
            surface3D surface = OpenWith3D(form, handler, ve, "2D+3D", out editor);
            try
            {
                DynamicTableGrid grid = editor.gridTableCtrl;
                // The page button "200" of the surface (page 2), as its click gives it.
                Invoke(surface, "checkbox4DaxisClick", new Button { Name = "button4DaxisNumber2" }, EventArgs.Empty);
                // The button name ends in 2, and the grid switches to page index 2.
                Assert.Equal(2, grid.GetSelectedTableIndex());
                // Row 0 of the page column is the highest page.
                Assert.True(editor.gridZAxisCtrl.Selection.IsSelectedCell(new Position(0, 0)));
                // Series 1 is load row y = 1 and item 2 is x = 2; on page 2 that cell is 200 + 21
                // = 221.
                Assert.Equal(221.0, Points(surface)[1][2][1]);

                // Page Down in the grid goes to page 1; the surface follows with that page's values.
                Select(grid, 0, 0, 0, 0);
                // Goes through the protected OnKeyDown, as the key would reach the focused grid.
                TableRulesKey(grid, Keys.PageDown);
                Assert.Equal(1, surface.ActivePageIndex);
                // Row y = 0 on page 1 is 100 plus 0, 10 and 20.
                Assert.Equal(new[] { 100.0, 110, 120 }, Points(surface)[0].Select(p => p[1]));
                // Page 1 cell (2, 1) is 100 + 21.
                Assert.Equal(121.0, Points(surface)[1][2][1]);
            }
            finally { StopTimer(surface); }
        }
    }

    /// <summary>
    /// Sends a key-down straight to the control's protected handler, with no focus or message loop
    /// involved.
    /// </summary>
    private static void TableRulesKey(Control control, Keys key)
    {
        Invoke(control, "OnKeyDown", new KeyEventArgs(key));
    }

    [Fact]
    public void SurfaceIsBuiltFromTheTableWithLockedAndTunedCellsColouredAndFollowsEdits()
    {
        ECUSettingsHandler handler = SettingsTests.NewHandler();
        ECUSetting ve = Table(handler, new double[] { 1000, 2000, 3000 }, new double[] { 20, 40 }, (x, y) => 10 * x + y);
        TableSetting table = ve.DynamicTable;
        // A value of -1 in ExtraDataTable1 marks a cell as locked; on the surface it becomes
        // series 0, item 1.
        table.TablePages[0].ExtraDataTable1[1, 0] = -1;
        // A value of 1 marks a cell as tuned; here that is series 1, item 2.
        table.TablePages[0].ExtraDataTable1[2, 1] = 1;
        using (Form form = new Form { Width = 1200, Height = 900 })
        {
            LinkedTableControllerDynamicTable editor;
            // "3D" shows only the surface, yet it is still the single surface3D in the group box.
            surface3D surface = OpenWith3D(form, handler, ve, "3D", out editor);
            try
            {
                CrossingCharts chart = Chart(surface);
                // One series per load row, each point (load, value, RPM).
                List<List<double[]>> points = Points(surface);
                Assert.Equal(2, points.Count);
                // Row y = 0 is load 20, with values 0, 10 and 20 at 1000, 2000 and 3000 RPM.
                Assert.Equal(new[] { 20.0, 0, 1000, 20, 10, 2000, 20, 20, 3000 }, points[0].SelectMany(p => p));
                Assert.Equal(new[] { 40.0, 1, 1000, 40, 11, 2000, 40, 21, 3000 }, points[1].SelectMany(p => p));
                Assert.Equal(Color.DarkRed, chart.ItemColorGet(0, 1));
                Assert.Equal(Color.Blue, chart.ItemColorGet(1, 2));
                // A cell with no mark has no item colour.
                Assert.Equal(Color.Empty, chart.ItemColorGet(0, 0));

                // An edit of the table and of its marks reaches the surface on the change event.
                table.TablePages[0][2, 0] = 55;
                table.TablePages[0].ExtraDataTable1[1, 0] = 0;
                ve.SendChangedEvent();
                // The new value 55 appears at series 0, item 2.
                Assert.Equal(55.0, Points(surface)[0][2][1]);
                // The cleared lock drops the cell's colour, while the tuned cell in the other row
                // keeps its blue.
                Assert.Equal(Color.Empty, chart.ItemColorGet(0, 1));
                Assert.Equal(Color.Blue, chart.ItemColorGet(1, 2));
            }
            finally { StopTimer(surface); }
        }
    }

    [Fact]
    public void SurfaceMenuLocksUnlocksAndClearsTunedMarksOfTheSelectedCellsOnly()
    {
        ECUSettingsHandler handler = SettingsTests.NewHandler();
        // Every value is zero; only the marks matter in this test.
        ECUSetting ve = Table(handler, new double[] { 1000, 2000, 3000 }, new double[] { 20, 40 }, (x, y) => 0);
        ECUSettingDynamicTable_TableData page = ve.DynamicTable.TablePages[0];
        // Before any menu action the marks read "T.T L.L": row 0 is tuned at both ends and row 1
        // is locked at both ends.
        page.ExtraDataTable1[0, 0] = 1;
        page.ExtraDataTable1[2, 0] = 1;
        page.ExtraDataTable1[0, 1] = -1;
        page.ExtraDataTable1[2, 1] = -1;
        using (Form form = new Form { Width = 1200, Height = 900 })
        {
            LinkedTableControllerDynamicTable editor;
            surface3D surface = OpenWith3D(form, handler, ve, "2D+3D", out editor);
            try
            {
                // Builds one string per row, y = 0 first, writing L for -1, T for 1 and a dot for
                // any other value.
                Func<string> marks = () => string.Join(" ", Enumerable.Range(0, 2).Select(y => string.Concat(Enumerable.Range(0, 3).Select(x => page.ExtraDataTable1[x, y] == -1 ? "L" : page.ExtraDataTable1[x, y] == 1 ? "T" : "."))));
                int repaints = 0;
                // Counts how often the surface raises ColorChangedForOtherControls.
                surface.ColorChangedForOtherControls += (s, e) => repaints++;
                // 1000..2000 RPM on both rows selected in the grid.
                Select(editor.gridTableCtrl, 0, 0, 1, 1);
                // Only the tuned mark at (0, 0) inside the selection is cleared; the locked (0, 1)
                // is not touched.
                Invoke(surface, "MenuItemClearTunedMarkers_Click", null, EventArgs.Empty);
                Assert.Equal("..T L.L", marks());
                // Unlock clears (0, 1); the tuned (2, 0) and locked (2, 1) lie outside the
                // selection.
                Invoke(surface, "MenuItemUnLockCells_Click", null, EventArgs.Empty);
                Assert.Equal("..T ..L", marks());
                // Lock marks all four selected cells as L, replacing their marks, while x = 2
                // keeps its T and L.
                Invoke(surface, "MenuItemLockCells_Click", null, EventArgs.Empty);
                Assert.Equal("LLT LLL", marks());
                // Series 1, item 0 is cell (0, 1), which is now locked.
                Assert.Equal(Color.DarkRed, Chart(surface).ItemColorGet(1, 0));
                // Each change has the grid repaint its cell colours.
                Assert.Equal(3, repaints);
            }
            finally { StopTimer(surface); }
        }
    }

    [Fact]
    public void WAndQOnTheSurfaceStepTheSelectedCellsByTenTimesTheScaleOrFiveTimesThatWithShiftWithinTheLimits()
    {
        ECUSettingsHandler handler = SettingsTests.NewHandler();
        ECUSetting ve = Table(handler, new double[] { 1000, 2000, 3000 }, new double[] { 20, 40 }, (x, y) => 100);
        ECUSettingDynamicTable_TableData page = ve.DynamicTable.TablePages[0];
        // This cell sits 20 below the limit, so a Shift step must stop at MaxVal.
        page[1, 1] = ve.MaxVal - 20;
        // This cell sits 20 above the lower limit, so a Shift step must stop at MinVal.
        page[0, 1] = ve.MinVal + 20;
        using (Form form = new Form { Width = 1200, Height = 900 })
        {
            LinkedTableControllerDynamicTable editor;
            surface3D surface = OpenWith3D(form, handler, ve, "2D+3D", out editor);
            try
            {
                // With scale 1, W steps by 10 and Shift+W by 50.
                Assert.Equal(1.0, ve.Scale);
                Select(editor.gridTableCtrl, 1, 0, 1, 1);
                Invoke(surface, "OnKeyHold", surface, new KeyEventArgs(Keys.W));
                // 100 goes to 110, and MaxVal - 20 goes to MaxVal - 10.
                Assert.Equal(new[] { 110.0, ve.MaxVal - 10 }, new[] { page[1, 0], page[1, 1] });
                Invoke(surface, "OnKeyHold", surface, new KeyEventArgs(Keys.W | Keys.Shift));
                // 110 + 50 = 160, while MaxVal - 10 + 50 is held at MaxVal.
                Assert.Equal(new[] { 160.0, ve.MaxVal }, new[] { page[1, 0], page[1, 1] });
                // The cell outside the selection keeps its value.
                Assert.Equal(100.0, page[0, 0]);

                Select(editor.gridTableCtrl, 0, 0, 0, 1);
                // Q lowers the cells: 100 goes to 90, and MinVal + 20 goes to MinVal + 10.
                Invoke(surface, "OnKeyHold", surface, new KeyEventArgs(Keys.Q));
                Assert.Equal(new[] { 90.0, ve.MinVal + 10 }, new[] { page[0, 0], page[0, 1] });
                // Shift+OemMinus steps down by 50: 90 goes to 40, and MinVal + 10 is held at
                // MinVal.
                Invoke(surface, "OnKeyHold", surface, new KeyEventArgs(Keys.OemMinus | Keys.Shift));
                Assert.Equal(new[] { 40.0, ve.MinVal }, new[] { page[0, 0], page[0, 1] });
                // The grid shows the new values.
                Assert.Equal(40.0, (double)editor.gridTableCtrl[editor.gridTableCtrl.GetDisplayPosition(new Position(0, 0))].Value);
            }
            finally { StopTimer(surface); }
        }
    }

    [Fact]
    public void SurfaceMenuInterpolatesTheInnerSelectedCellsAlongTheRpmOrTheLoadValues()
    {
        ECUSettingsHandler handler = SettingsTests.NewHandler();
        // RPM steps are uneven: 1000, 2000, 4000, 5000.
        ECUSetting ve = Table(handler, new double[] { 1000, 2000, 4000, 5000 }, new double[] { 20, 40, 80 }, (x, y) => 0);
        ECUSettingDynamicTable_TableData page = ve.DynamicTable.TablePages[0];
        // Row 0 runs from 10 to 50 and row 2 from 100 to 140; row 1 and the inner cells start at
        // 0.
        page[0, 0] = 10; page[3, 0] = 50;
        page[0, 2] = 100; page[3, 2] = 140;
        using (Form form = new Form { Width = 1200, Height = 900 })
        {
            LinkedTableControllerDynamicTable editor;
            surface3D surface = OpenWith3D(form, handler, ve, "2D+3D", out editor);
            try
            {
                // Values are rounded to six decimals so the interpolated values compare exactly.
                Func<int, double[]> row = y => Enumerable.Range(0, 4).Select(x => Math.Round(page[x, y], 6)).ToArray();
                Select(editor.gridTableCtrl, 0, 0, 3, 2);
                // 2000 lies a quarter of the way from 1000 to 5000, so row 0 gets 10 + 0.25 × 40 =
                // 20. 4000 lies three quarters of the way, giving 40. Row 1 has zero at both ends
                // and stays zero.
                Invoke(surface, "MenuItemInterpolateHorisontal_Click", null, EventArgs.Empty);
                Assert.Equal(new[] { 10.0, 20, 40, 50 }, row(0));
                Assert.Equal(new[] { 0.0, 0, 0, 0 }, row(1));
                Assert.Equal(new[] { 100.0, 110, 130, 140 }, row(2));
                // Series 2 is row y = 2 and item 2 is 4000 RPM; the surface already shows the
                // interpolated 130.
                Assert.Equal(130.0, Points(surface)[2][2][1]);

                // Load steps are uneven too: 40 kPa lies a third of the way from 20 to 80.
                Invoke(surface, "MenuItemInterpolateVertical_Click", null, EventArgs.Empty);
                // Each column moves a third of the way from row 0 to row 2: 10 + 90 / 3 = 40, 20 +
                // 30 = 50, and so on.
                Assert.Equal(new[] { 40.0, 50, 70, 80 }, row(1));
                Assert.Equal(new[] { 10.0, 20, 40, 50 }, row(0));
            }
            finally { StopTimer(surface); }
        }
    }

    [Fact]
    public void LineGraphOfAClickedRpmColumnRunsOverLoadAndADraggedPointStopsAtTheEdgeOfTheDataRange()
    {
        ECUSettingsHandler handler = SettingsTests.NewHandler();
        // Only column x = 1 holds values, 10, 20 and 30 down the load axis; every other cell is 0.
        ECUSetting ve = Table(handler, new double[] { 1000, 2000, 3000 }, new double[] { 20, 40, 60 }, (x, y) => x == 1 ? 10 * (y + 1) : 0);
        using (Form form = new Form { Width = 1200, Height = 900 })
        {
            // As main.Main's CreateLinkTableHelper makes it, with the caption AutoFormGenerator gives.
            new FenleLin.Helpers.HelpHandler();
            LinkedTableControllerDynamicTable editor = new LinkedTableControllerDynamicTable();
            editor.DynamicTableSetting = ve;
            editor.RealtimeDataHandler = handler.RTDataHandler;
            editor.SettingsHandler = handler;
            editor.FreezeFrameHandler = new ECUFreezeFrameDataHandler();
            editor.DataText = "VE";
            form.Controls.Add(editor);
            form.Show();
            Application.DoEvents();
            DynamicTableGrid grid = editor.gridTableCtrl;
            TableGraphControl graph = editor.grpBox.Controls.OfType<TableGraphControl>().Single();
            // The graph stays hidden until an axis header is clicked.
            Assert.False(graph.Visible);

            // A click on the 2000 RPM header shows that column as a curve over the load axis.
            int column = grid.GetDisplayPosition(new Position(0, 1)).Column;
            grid.Selection.Focus(new Position(grid.Rows.Count - 1, column), true);
            Invoke(grid, "OnAxisHeaderClick", grid, new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0));
            Assert.True(graph.Visible);
            // The forced paint gives the graph a laid-out size before ToScreenPoint maps values to
            // pixels.
            graph.Refresh();
            Application.DoEvents();

            // The value range is the data's, widened by 100 at scale 1: -90 .. 130. It holds while
            // the point is held above the plot across a repaint.
            Point handle = (Point)Invoke(graph, "ToScreenPoint", 20.0, 10.0);
            Invoke(graph, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, handle.X, handle.Y, 0));
            Invoke(graph, "OnMouseMove", new MouseEventArgs(MouseButtons.Left, 0, handle.X, -500, 0));
            graph.Refresh();
            Invoke(graph, "OnMouseMove", new MouseEventArgs(MouseButtons.Left, 0, handle.X, -500, 0));
            // These bounds match the picked column's values 10..30 widened by 100 each way. A
            // precision of 0 compares the values rounded to whole numbers.
            Assert.Equal(130.0, ve.DynamicTable.TablePages[0][1, 0], 0);
            Invoke(graph, "OnMouseMove", new MouseEventArgs(MouseButtons.Left, 0, handle.X, 5000, 0));
            Invoke(graph, "OnMouseUp", new MouseEventArgs(MouseButtons.Left, 1, handle.X, 5000, 0));
            Assert.Equal(-90.0, ve.DynamicTable.TablePages[0][1, 0], 0);
            // The drag changed only the held cell; the cells around it keep 0, 20 and 30.
            Assert.Equal(new[] { 0.0, 20, 30 }, new[] { ve.DynamicTable.TablePages[0][0, 0], ve.DynamicTable.TablePages[0][1, 1], ve.DynamicTable.TablePages[0][1, 2] });
        }
    }

    [Fact]
    public void SectionGraphIgnoresAClickOnceThePickedColumnIsGone()
    {
        ECUSettingsHandler handler = SettingsTests.NewHandler();
        ECUSetting ve = Table(handler, new double[] { 1000, 2000, 3000 }, new double[] { 20, 40, 60 }, (x, y) => 0);
        using (Form form = new Form { Width = 1200, Height = 900 })
        {
            DynamicTableGrid grid = TableRulesTests.OpenEditor(form, handler, ve).gridTableCtrl;
            // This graph is linked to the grid but never added to the form.
            FenleLinGraphEditControlNewDynamic graph = new FenleLinGraphEditControlNewDynamic { linkedGrid = grid, RealtimeDataHandler = handler.RTDataHandler };
            // The 3000 RPM column is picked, then the table is reloaded with two columns, which
            // drops the pick.
            int column = grid.GetDisplayPosition(new Position(0, 2)).Column;
            grid.Selection.Focus(new Position(grid.Rows.Count - 1, column), true);
            Invoke(grid, "OnAxisHeaderClick", grid, new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0));
            // The refill has only two X points, so the picked column x = 2 no longer exists.
            TableRulesTests.Fill(ve, new double[] { 1000, 2000 }, new double[] { 20, 40, 60 }, (x, y) => 0);
            grid.CommitSettings();
            Assert.False(grid.pendingDrag);

            Invoke(graph, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, 10, 10, 0));
            // With no column to draw, the mouse-down leaves no point held.
            Assert.Equal(-1, Field<int>(graph, "selectedIndex"));
        }
    }

    [Fact]
    public void SectionGraphAtAThousandthScaleRangesOverThePickedColumnInStepsOfTen()
    {
        ECUSettingsHandler handler = SettingsTests.NewHandler();
        ECUSetting ve = handler["VE Table 1 data"];
        // These limits are set before Table runs; Table looks up the same setting and keeps them.
        ve.Scale = 0.001;
        ve.MinVal = 0.5;
        ve.MaxVal = 1000;
        // Every column holds 12.3, 47.2 and 25.6 down its rows, so the picked column has the same
        // values.
        Table(handler, new double[] { 1000, 2000, 3000 }, new double[] { 20, 40, 60 }, (x, y) => new[] { 12.3, 47.2, 25.6 }[y]);
        using (Form form = new Form { Width = 1200, Height = 900 })
        {
            DynamicTableGrid grid = TableRulesTests.OpenEditor(form, handler, ve).gridTableCtrl;
            FenleLinGraphEditControlNewDynamic graph = new FenleLinGraphEditControlNewDynamic { linkedGrid = grid, RealtimeDataHandler = handler.RTDataHandler };
            int column = grid.GetDisplayPosition(new Position(0, 1)).Column;
            grid.Selection.Focus(new Position(grid.Rows.Count - 1, column), true);
            Invoke(grid, "OnAxisHeaderClick", grid, new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0));

            // 12.3 .. 47.2 rounded out to tens, less or more 0.1: 9.9 .. 50.1.
            Invoke(graph, "SetMinMaxValues");
            // The bounds are compared to six decimal places to absorb floating-point error.
            Assert.Equal(9.9, Field<double>(graph, "yMinValue"), 6);
            Assert.Equal(50.1, Field<double>(graph, "yMaxValue"), 6);
        }
    }
}
