using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using FenleLin.ECUCom;
using FenleLin.ECUGuiCtrl;
using SourceGrid;
using Xunit;
using DialogAnswerer = TableRulesTests.DialogAnswerer;

/// <summary>
/// The rules behind editing the fixed-size lists and tables of main.Main's settings pages
/// (LinkedTableController with its ValueTableGrid and CurveEditor), as the user edits them: typed
/// numbers, jog keys, the cell and axis menus, and dragging the curve.
/// </summary>
public class ValueTableTests
{
    private static object Invoke(object target, string method, params object[] args)
    {
        Type type = target.GetType();
        MethodInfo info = null;
        for (; info == null && type != null; type = type.BaseType)
            info = type.GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly);
        return info.Invoke(target, args);
    }

    private static void KeyDown(Control control, Keys key)
    {
        Invoke(control, "OnKeyDown", new KeyEventArgs(key));
    }

    private static void Type(ValueTableGrid grid, string text)
    {
        Invoke(grid, "OnKeyPress", new KeyPressEventArgs(text[0]));
        Control box = ((SourceGrid.Cells.Editors.EditorControlBase)grid[grid.Selection.ActivePosition].Editor).Control;
        box.Text = text;
        KeyDown(box, Keys.Return);
    }

    private static void Select(ValueTableGrid grid, Position first, Position last)
    {
        grid.Selection.Focus(first, true);
        grid.Selection.SelectRange(new Range(first, last), true);
    }

    /// <summary>The editor shown on a form, as main.Main builds it and AutoFormGenerator names it.</summary>
    private static ValueTableGrid Show(Form form, LinkedTableController table, ECUSettingsHandler handler, string title, string dataText, string xText)
    {
        new FenleLin.Helpers.HelpHandler();
        table.RealtimeDataHandler = handler.RTDataHandler;
        table.SettingsHandler = handler;
        table.FreezeFrameHandler = new ECUFreezeFrameDataHandler();
        table.XAxisText = xText;
        table.YAxisText = "";
        table.Name = title;
        table.DataText = dataText;
        form.Controls.Add(table);
        form.Show();
        Application.DoEvents();
        return table.valueEditor;
    }

    /// <summary>The dwell voltage correction list of the ignition page: 16 points over battery voltage.</summary>
    private static ValueTableGrid OpenDwellList(Form form, ECUSettingsHandler handler)
    {
        LinkedTableController table = new LinkedTableController();
        table.XAxisSettObj = handler["Ign Dwell VBattPt"];
        table.DataTableSettObj = handler["Ign Dwell BattcorrPt"];
        table.XAxisDataSourceIndex = handler.RTDataHandler["Battery voltage"].Index;
        // The axis takes the channel's scale (mV) once the list is built; its values are set after.
        ValueTableGrid grid = Show(form, table, handler, "Dwell voltage adjustment", "Correction (%)", "Voltage (V)");
        EcuTable volts = handler["Ign Dwell VBattPt"].GetList();
        EcuTable correction = handler["Ign Dwell BattcorrPt"].GetList();
        for (int i = 0; i < 16; i++)
        {
            volts[i] = 8 + 0.5 * i;
            correction[i] = 100;
        }
        grid.RefreshTable();
        return grid;
    }

    /// <summary>
    /// The fuel adaptation trim table of the lambda page, 4 x 3 here (RPM across, MAP up), filled
    /// with cell(x, y).
    /// </summary>
    private static ValueTableGrid OpenTrimTable(Form form, ECUSettingsHandler handler, double[] rpm, double[] map, Func<int, int, double> cell)
    {
        handler["Trim Fuel Table X dataitem"].ValueIntNoScaleNativeUnit = handler.RTDataHandler["RPM"].Index;
        handler["Trim Fuel Table Y dataitem"].ValueIntNoScaleNativeUnit = handler.RTDataHandler["MAP"].Index;
        handler["Trim Fuel Table X size"].ValueIntNoScaleNativeUnit = rpm.Length;
        handler["Trim Fuel Table Y size"].ValueIntNoScaleNativeUnit = map.Length;
        LinkedTableController table = new LinkedTableController();
        table.XAxisSettObj = handler["Trim Fuel Table X axis"];
        table.YAxisSettObj = handler["Trim Fuel Table Y axis"];
        table.DataTableSettObj = handler["Trim Fuel Table data"];
        table.XAxisDataSourceSettObj = handler["Trim Fuel Table X dataitem"];
        table.YAxisDataSourceSettObj = handler["Trim Fuel Table Y dataitem"];
        table.XAxisSizeSettObj = handler["Trim Fuel Table X size"];
        table.YAxisSizeSettObj = handler["Trim Fuel Table Y size"];
        table.InterpolateModeSettObj = handler["Trim Fuel Table InterpolateMode"];
        table.TableColor = ValueTableGrid.DefaultKind.Gradient;
        // The axes take the channels' scales once the table is built; their values are set after.
        ValueTableGrid grid = Show(form, table, handler, "Adaptation Trim Table (UPDATED BY THE ECU)", "Fuel trim %", "X");
        handler["Trim Fuel Table X axis"].GetList().setFromList(rpm.ToList());
        handler["Trim Fuel Table Y axis"].GetList().setFromList(map.ToList());
        MapTable data = handler["Trim Fuel Table data"].GetTable();
        for (int x = 0; x < rpm.Length; x++)
            for (int y = 0; y < map.Length; y++)
                data[x, y] = cell(x, y);
        grid.RefreshTable();
        return grid;
    }

    /// <summary>Grid position of table cell (x, y): the first Y point is the bottom row of values.</summary>
    private static Position Cell(ValueTableGrid grid, int x, int y)
    {
        return new Position(grid.GetRowCount() - 1 - y, x + 1);
    }

    private static double[] List(ECUSettingsHandler handler, string name, int count)
    {
        return handler[name].GetList().createNewList(count).Select(v => Math.Round(v, 6)).ToArray();
    }

    private static double[] Row(ECUSettingsHandler handler, int y, int count)
    {
        MapTable table = handler["Trim Fuel Table data"].GetTable();
        return Enumerable.Range(0, count).Select(x => Math.Round(table[x, y], 6)).ToArray();
    }

    /// <summary>
    /// The value is typed into the number dialog and OK pressed; a refusal is acknowledged and
    /// the number dialog then cancelled. Other dialogs are answered OK.
    /// </summary>
    private static DialogAnswerer Entering(Func<double> value)
    {
        return new DialogAnswerer((dialog, times) =>
        {
            if (dialog is ValueInputDialog && times == 0)
            {
                ((ValueInputDialog)dialog).SetDisplayValue(value());
                ((Button)typeof(ValueInputDialog).GetField("btn_ok", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(dialog)).PerformClick();
            }
            else
                dialog.DialogResult = dialog is ValueInputDialog ? DialogResult.Cancel : DialogResult.OK;
        });
    }


    [Fact]
    public void NumberTypedOnAListPointGoesToEverySelectedPointAndOnePastTheListsLimitIsRefused()
    {
        ECUSettingsHandler handler = SettingsTests.NewHandler();
        using (Form form = new Form { Width = 1200, Height = 600 })
        {
            ValueTableGrid grid = OpenDwellList(form, handler);

            // Points 2 to 4 selected, the first focused: 75 typed and confirmed goes to all three.
            Select(grid, new Position(0, 2), new Position(0, 4));
            Type(grid, "75");
            Assert.Equal(new[] { 100.0, 75, 75, 75, 100, 100 }, List(handler, "Ign Dwell BattcorrPt", 6));
            Assert.Equal(75.0, grid[0, 4].Value);

            // The list holds 16-bit values: 40000 is refused and the edit stays open until Escape
            // drops it.
            Select(grid, new Position(0, 6), new Position(0, 6));
            Type(grid, "40000");
            Assert.True(new CellContext(grid, new Position(0, 6)).IsEditing());
            Control box = ((SourceGrid.Cells.Editors.EditorControlBase)grid[0, 6].Editor).Control;
            KeyDown(box, Keys.Escape);
            Assert.False(new CellContext(grid, new Position(0, 6)).IsEditing());
            Assert.Equal(100.0, handler["Ign Dwell BattcorrPt"].GetList()[5]);
        }
    }

    [Fact]
    public void JogKeysStepTheSelectedListValuesByOneOrFiveWithShiftUpToTheLimitAndLeaveTheAxisAlone()
    {
        ECUSettingsHandler handler = SettingsTests.NewHandler();
        using (Form form = new Form { Width = 1200, Height = 600 })
        {
            ValueTableGrid grid = OpenDwellList(form, handler);
            handler["Ign Dwell BattcorrPt"].GetList()[2] = 32765;
            handler["Ign Dwell BattcorrPt"].SendLoadedEvent();

            // Values and axis points 1 to 3 selected (a scale of 1 steps by 1).
            Select(grid, new Position(0, 1), new Position(1, 3));
            KeyDown(grid, Keys.W);
            Assert.Equal(new[] { 101.0, 101, 32766, 100 }, List(handler, "Ign Dwell BattcorrPt", 4));
            KeyDown(grid, Keys.W | Keys.Shift);
            Assert.Equal(new[] { 106.0, 106, 32767, 100 }, List(handler, "Ign Dwell BattcorrPt", 4));
            KeyDown(grid, Keys.Q);
            Assert.Equal(new[] { 105.0, 105, 32766, 100 }, List(handler, "Ign Dwell BattcorrPt", 4));
            Assert.Equal(new[] { 8.0, 8.5, 9, 9.5 }, List(handler, "Ign Dwell VBattPt", 4));
        }
    }

    [Fact]
    public void TableCellsEditedOnTheGridLandInTheTableWithTheFirstYPointAtTheBottom()
    {
        ECUSettingsHandler handler = SettingsTests.NewHandler();
        using (Form form = new Form { Width = 1200, Height = 600 })
        {
            ValueTableGrid grid = OpenTrimTable(form, handler, new double[] { 1000, 2000, 3000, 4000 }, new double[] { 50, 100, 150 }, (x, y) => 10 * x + y);
            Assert.Equal(4, grid.RowsCount);
            Assert.Equal(2.0, grid[0, 1].Value);
            Assert.Equal(30.0, grid[2, 4].Value);

            // Cells x 1..2, y 0..1: 55 typed on one goes to all four.
            Select(grid, Cell(grid, 1, 1), Cell(grid, 2, 0));
            Type(grid, "55");
            Assert.Equal(new[] { 0.0, 55, 55, 30 }, Row(handler, 0, 4));
            Assert.Equal(new[] { 1.0, 55, 55, 31 }, Row(handler, 1, 4));
            Assert.Equal(new[] { 2.0, 12, 22, 32 }, Row(handler, 2, 4));

            // W raises the selection by one, not past the limit; the axis headers stay. Columns
            // x 1..3 selected with their headers.
            handler["Trim Fuel Table data"].GetTable()[3, 2] = 32767;
            handler["Trim Fuel Table data"].SendLoadedEvent();
            Select(grid, Cell(grid, 3, 2), new Position(3, 2));
            KeyDown(grid, Keys.W);
            Assert.Equal(new[] { 0.0, 56, 56, 31 }, Row(handler, 0, 4));
            Assert.Equal(new[] { 1.0, 56, 56, 32 }, Row(handler, 1, 4));
            Assert.Equal(new[] { 2.0, 13, 23, 32767 }, Row(handler, 2, 4));
            Assert.Equal(new[] { 1000.0, 2000, 3000, 4000 }, List(handler, "Trim Fuel Table X axis", 4));

            // The ECU's memory image holds the table row by row, 16 cells to a row.
            byte[] image = new byte[handler.ECUMemAreaSize];
            handler.SaveSettingsToDataBuffer(ECUSetting.ControllerId.MAINECU, image);
            Assert.Equal(56, BitConverter.ToInt16(image, (int)handler["Trim Fuel Table data"].ECUMemAddress + (1 * 16 + 2) * 2));
        }
    }

    [Fact]
    public void CellMenuSetsAddsOrScalesTheSelectionWithinTheTablesLimits()
    {
        ECUSettingsHandler handler = SettingsTests.NewHandler();
        double entered = 0;
        using (Form form = new Form { Width = 1200, Height = 600 })
        using (DialogAnswerer answerer = Entering(() => entered))
        {
            ValueTableGrid grid = OpenTrimTable(form, handler, new double[] { 1000, 2000, 3000, 4000 }, new double[] { 50, 100, 150 }, (x, y) => 100);
            Select(grid, Cell(grid, 2, 2), Cell(grid, 3, 1));

            // "Set value": a number past the table's limit is refused; one within goes to every
            // selected cell.
            entered = 40000;
            Invoke(grid, "SetSelectedValue", null, EventArgs.Empty);
            Assert.IsType<MessageDialog2>(answerer.Answered[1]);
            Assert.Equal(new[] { 100.0, 100, 100, 100 }, Row(handler, 2, 4));
            entered = -20;
            Invoke(grid, "SetSelectedValue", null, EventArgs.Empty);
            Assert.Equal(new[] { 100.0, 100, -20, -20 }, Row(handler, 2, 4));
            Assert.Equal(new[] { 100.0, 100, -20, -20 }, Row(handler, 1, 4));
            Assert.Equal(new[] { 100.0, 100, 100, 100 }, Row(handler, 0, 4));

            // "Add offset" adds the number; "Add %" scales each cell, stopping at the limit.
            handler["Trim Fuel Table data"].GetTable()[3, 1] = 30000;
            handler["Trim Fuel Table data"].SendLoadedEvent();
            entered = 10;
            Invoke(grid, "AddOffset_Click", null, EventArgs.Empty);
            Assert.Equal(new[] { 100.0, 100, -10, -10 }, Row(handler, 2, 4));
            Assert.Equal(new[] { 100.0, 100, -10, 30010 }, Row(handler, 1, 4));
            Invoke(grid, "AddPercent_Click", null, EventArgs.Empty);
            Assert.Equal(new[] { 100.0, 100, -11, -11 }, Row(handler, 2, 4));
            Assert.Equal(new[] { 100.0, 100, -11, 32767 }, Row(handler, 1, 4));
            Assert.Equal(new[] { 100.0, 100, 100, 100 }, Row(handler, 0, 4));
        }
    }

    [Fact]
    public void AxisPointIsEditedOnlyBetweenItsNeighboursAndTheFirstNotBelowTheChannelsMinimum()
    {
        ECUSettingsHandler handler = SettingsTests.NewHandler();
        double entered = 0;
        using (Form form = new Form { Width = 1200, Height = 600 })
        using (DialogAnswerer answerer = Entering(() => entered))
        {
            ValueTableGrid grid = OpenDwellList(form, handler);

            // Double-click on the header of point 5 (10.5 V): 11.5 lies past the next point and is
            // refused; 10.8 is taken and shown.
            grid.Selection.Focus(new Position(1, 6), true);
            entered = 11.5;
            Invoke(grid, "OnHeaderDoubleClick", grid, EventArgs.Empty);
            Assert.IsType<MessageDialog2>(answerer.Answered[1]);
            Assert.Equal(new[] { 9.0, 9.5, 10, 10.5, 11 }, List(handler, "Ign Dwell VBattPt", 7).Skip(2));
            entered = 10.8;
            Invoke(grid, "OnHeaderDoubleClick", grid, EventArgs.Empty);
            Assert.Equal(new[] { 9.0, 9.5, 10, 10.8, 11 }, List(handler, "Ign Dwell VBattPt", 7).Skip(2));
            Assert.Equal(10.8, (double)grid[1, 6].Value, 6);

            // The first point may not go below the battery voltage channel's minimum (0 V).
            grid.Selection.Focus(new Position(1, 1), true);
            entered = -0.5;
            Invoke(grid, "OnHeaderDoubleClick", grid, EventArgs.Empty);
            Assert.IsType<MessageDialog2>(answerer.Answered[5]);
            Assert.Equal(8.0, handler["Ign Dwell VBattPt"].GetList()[0]);
        }
    }

    [Fact]
    public void AxisPointsAreInsertedAndDeletedThroughTheSizeSettingUpToTheStorageAndTheTableIsResampled()
    {
        ECUSettingsHandler handler = SettingsTests.NewHandler();
        double[] rpm = Enumerable.Range(1, 16).Select(i => 500.0 * i).ToArray();
        double[] rise = { 0, 100, 300 };
        DialogResult answer = DialogResult.OK;
        using (Form form = new Form { Width = 1400, Height = 600 })
        using (DialogAnswerer answerer = new DialogAnswerer((dialog, times) => dialog.DialogResult = answer))
        {
            ValueTableGrid grid = OpenTrimTable(form, handler, rpm, new double[] { 50, 100, 200 }, (x, y) => x + rise[y]);

            // All 16 RPM points are in use: "Insert after" is refused with a message.
            grid.Selection.Focus(new Position(3, 16), true);
            Invoke(grid, "InsertLine", null, EventArgs.Empty);
            Assert.Single(answerer.Answered);
            Assert.Equal(16, handler["Trim Fuel Table X size"].ValueIntNoScaleNativeUnit);

            // "Insert after" on the first MAP point adds the midpoint 75 kPa; its row is
            // interpolated from the rows around it.
            grid.Selection.Focus(new Position(2, 0), true);
            Invoke(grid, "InsertLine", null, EventArgs.Empty);
            Assert.Equal(4, handler["Trim Fuel Table Y size"].ValueIntNoScaleNativeUnit);
            Assert.Equal(new[] { 50.0, 75, 100, 200 }, List(handler, "Trim Fuel Table Y axis", 4));
            Assert.Equal(new[] { 0.0, 1, 15 }, Row(handler, 0, 16).Where((v, x) => x == 0 || x == 1 || x == 15));
            Assert.Equal(new[] { 50.0, 51, 65 }, Row(handler, 1, 16).Where((v, x) => x == 0 || x == 1 || x == 15));
            Assert.Equal(new[] { 300.0, 301, 315 }, Row(handler, 3, 16).Where((v, x) => x == 0 || x == 1 || x == 15));
            Assert.Equal(5, grid.RowsCount);

            // "Delete" on 100 kPa asks first: cancelled, nothing changes; confirmed, the point and
            // its row go and the other rows keep their values.
            grid.Selection.Focus(new Position(1, 0), true);
            answer = DialogResult.Cancel;
            Invoke(grid, "Del_Line", null, EventArgs.Empty);
            Assert.Equal(4, handler["Trim Fuel Table Y size"].ValueIntNoScaleNativeUnit);
            answer = DialogResult.OK;
            Invoke(grid, "Del_Line", null, EventArgs.Empty);
            Assert.Equal(3, answerer.Answered.Count);
            Assert.Equal(3, handler["Trim Fuel Table Y size"].ValueIntNoScaleNativeUnit);
            Assert.Equal(new[] { 50.0, 75, 200 }, List(handler, "Trim Fuel Table Y axis", 3));
            Assert.Equal(new[] { 50.0, 51, 65 }, Row(handler, 1, 16).Where((v, x) => x == 0 || x == 1 || x == 15));
            Assert.Equal(new[] { 300.0, 301, 315 }, Row(handler, 2, 16).Where((v, x) => x == 0 || x == 1 || x == 15));
            Assert.Equal(4, grid.RowsCount);
        }
    }

    [Fact]
    public void HAndVFillTheInnerCellsOfTheSelectionAlongTheAxisValues()
    {
        ECUSettingsHandler handler = SettingsTests.NewHandler();
        using (Form form = new Form { Width = 1200, Height = 600 })
        {
            ValueTableGrid grid = OpenTrimTable(form, handler, new double[] { 1000, 1500, 3000, 5000 }, new double[] { 50, 100, 200 }, (x, y) => 0);
            MapTable table = handler["Trim Fuel Table data"].GetTable();
            table[0, 0] = 20;
            table[3, 0] = 60;
            table[0, 1] = 10;
            table[3, 1] = 50;
            table[2, 2] = 100;

            // Two cells have no inner cell: H changes nothing.
            Select(grid, Cell(grid, 0, 1), Cell(grid, 1, 1));
            KeyDown(grid, Keys.H);
            Assert.Equal(new[] { 10.0, 0, 0, 50 }, Row(handler, 1, 4));

            // H on the rows y 0..1: 1500 RPM lies an eighth of the way from 1000 to 5000, 3000 half.
            Select(grid, Cell(grid, 0, 1), Cell(grid, 3, 0));
            KeyDown(grid, Keys.H);
            Assert.Equal(new[] { 20.0, 25, 40, 60 }, Row(handler, 0, 4));
            Assert.Equal(new[] { 10.0, 15, 30, 50 }, Row(handler, 1, 4));
            Assert.Equal(new[] { 0.0, 0, 100, 0 }, Row(handler, 2, 4));

            // V on the column x 2: 100 kPa lies a third of the way from 50 to 200.
            Select(grid, Cell(grid, 2, 2), Cell(grid, 2, 0));
            KeyDown(grid, Keys.V);
            Assert.Equal(new[] { 20.0, 25, 40, 60 }, Row(handler, 0, 4));
            Assert.Equal(new[] { 10.0, 15, 60, 50 }, Row(handler, 1, 4));
            Assert.Equal(new[] { 0.0, 0, 100, 0 }, Row(handler, 2, 4));
        }
    }

    [Fact]
    public void DraggingAPointOfAColumnsCurveChangesThatColumnsCell()
    {
        ECUSettingsHandler handler = SettingsTests.NewHandler();
        using (Form form = new Form { Width = 1200, Height = 800 })
        {
            double[] column = { 10, 20, 30 };
            ValueTableGrid grid = OpenTrimTable(form, handler, new double[] { 1000, 2000, 3000, 4000 }, new double[] { 50, 100, 150 }, (x, y) => x == 1 ? column[y] : 0);
            LinkedTableController editor = (LinkedTableController)grid.Parent.Parent;
            CurveEditor curve = editor.panelHost.Controls.OfType<CurveEditor>().Single();
            Assert.False(curve.Visible);

            // A click on the header of 2000 RPM shows that column as a curve over MAP.
            grid.Selection.Focus(new Position(3, 2), true);
            Invoke(grid, "OnHeaderClick", grid, new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0));
            Assert.True(curve.Visible);
            curve.Refresh();
            Application.DoEvents();

            // The point of 50 kPa is dragged above the plot: it takes the top of the scale, the
            // column's largest value rounded up and 100 added, and keeps it while held there
            // across a repaint.
            System.Drawing.Point handle = (System.Drawing.Point)Invoke(curve, "ToScreen", 50.0, 10.0);
            Invoke(curve, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, handle.X, handle.Y, 0));
            Invoke(curve, "OnMouseMove", new MouseEventArgs(MouseButtons.Left, 0, handle.X, 0, 0));
            curve.Refresh();
            Invoke(curve, "OnMouseMove", new MouseEventArgs(MouseButtons.Left, 0, handle.X, 0, 0));
            Invoke(curve, "OnMouseUp", new MouseEventArgs(MouseButtons.Left, 1, handle.X, 0, 0));
            Assert.Equal(new[] { 0.0, 130, 0, 0 }, Row(handler, 0, 4));
            Assert.Equal(new[] { 0.0, 20, 0, 0 }, Row(handler, 1, 4));
            Assert.Equal(new[] { 0.0, 30, 0, 0 }, Row(handler, 2, 4));
            Assert.Equal(130.0, grid[Cell(grid, 1, 0)].Value);
        }
    }
}
