/*
 * Builds a log view on Context with a mode combo, a row of buttons, unit selectors and status
 * labels, and a 15-column SourceGrid with one header row. A LogViewState created here holds every
 * control and value the later callbacks need. Each button, selector, timer and owner event is
 * wired to one of its methods. Status labels refresh from a 400 ms timer, and log data arrives
 * through the owner's log-changed callback. A second 100 ms timer, created but not started here,
 * drives cell colour fading.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using SourceGrid;

public sealed partial class SettingsForm2 : Form
{
    private sealed partial class GridBuilderHandler
    {
        internal void BuildLayout(object e, EventArgs p)
        {
            // The state object is the shared context for every callback wired below. Session
            // points back to this builder, and unit and target formats start with their selected
            // and applied values both at Default.
            SettingsForm2.LogViewState state = new SettingsForm2.LogViewState();
            state.Session = this;
            state.LogGrid = new Grid();
            state.SelectedUnit = SettingsForm2.DisplayFormat.Default;
            state.AppliedUnit = SettingsForm2.DisplayFormat.Default;
            state.SelectedTarget = SettingsForm2.DisplayFormat.Default;
            state.AppliedTarget = SettingsForm2.DisplayFormat.Default;
            TableLayoutPanel buttonPanel;
            SourceGrid.Cells.Views.ColumnHeader headerView;
            SettingComboBox2 modeCombo;
            SettingsLayout layout = new SettingsLayout(this.Context);
            // SelectedCodes starts empty; LoadSelectedCodes is hooked further down to run when a
            // settings load completes.
            state.SelectedCodes = new List<uint>();
            state.GroupBox = layout.AddGroup(StringLookup.GetString(-766349304), false, false);
            // Every resize of the group box calls ResizeGridToFit on the state.
            state.GroupBox.Resize += state.ResizeGridToFit;
            // The mode combo writes item values 0 to 4 to its bound setting. The same lookup id
            // serves as both the setting key and the row label.
            modeCombo = new SettingComboBox2();
            modeCombo.AddItem(StringLookup.GetString(-766160180), 0, (ParameterSlot)null);
            modeCombo.AddItem(StringLookup.GetString(-766349285), 1, (ParameterSlot)null);
            modeCombo.AddItem(StringLookup.GetString(-766349263), 2, (ParameterSlot)null);
            modeCombo.AddItem(StringLookup.GetString(-766349097), 3, (ParameterSlot)null);
            modeCombo.AddItem(StringLookup.GetString(-766349183), 4, (ParameterSlot)null);
            modeCombo.BindSetting(this.Owner.SettingsHandler[StringLookup.GetString(-766349144)]);
            layout.AddOneLineControl(modeCombo, StringLookup.GetString(-766349144), StringLookup.GetString(-766349134), new Control[0]);
            DevAge.Drawing.VisualElements.ColumnHeader headerBackground;
            // Three action buttons that are wired to state methods further down: clear to
            // ClearRows, export to ExportCsv and reset to ResetSettings.
            AutoSizeButton clearButton = new AutoSizeButton
            {
                Dock = DockStyle.Fill,
                BackColor = Color.Transparent,
                Text = StringLookup.GetString(-766349030)
            };
            AutoSizeButton exportButton = new AutoSizeButton
            {
                Dock = DockStyle.Fill,
                BackColor = Color.Transparent,
                Text = StringLookup.GetString(-766349013)
            };
            AutoSizeButton resetButton = new AutoSizeButton
            {
                Dock = DockStyle.Fill,
                BackColor = Color.Transparent,
                Text = StringLookup.GetString(-766348997)
            };
            Label unitLabel = new Label
            {
                Text = StringLookup.GetString(-766348850),
                Dock = DockStyle.Fill,
                AutoSize = true,
                TextAlign = ContentAlignment.MiddleLeft
            };
            // ValueLabel is drawn in red; it and CountLabel start empty and are kept on the state
            // for the status timer callback.
            state.ValueLabel = new Label
            {
                Text = string.Empty,
                Dock = DockStyle.Fill,
                ForeColor = Color.Red,
                AutoSize = true,
                TextAlign = ContentAlignment.MiddleLeft
            };
            state.CountLabel = new Label
            {
                Text = string.Empty,
                Dock = DockStyle.Fill,
                AutoSize = true,
                TextAlign = ContentAlignment.MiddleLeft
            };
            // The unit selector offers item values 1, 2 and 4, and changing it calls
            // ApplyUnitConversion on the state.
            StringSettingItem unitSelector = new StringSettingItem();
            unitSelector.Dock = DockStyle.Fill;
            state.SelectedUnitSelector = unitSelector;
            ((SettingComboBox2) state.SelectedUnitSelector).AddItem(StringLookup.GetString(-766348835), 1, (ParameterSlot)null);
            ((SettingComboBox2) state.SelectedUnitSelector).AddItem(StringLookup.GetString(-766348817), 2, (ParameterSlot)null);
            ((SettingComboBox2) state.SelectedUnitSelector).AddItem(StringLookup.GetString(-766348803), 4, (ParameterSlot)null);
            state.SelectedUnitSelector.AddValueChanged(state.ApplyUnitConversion);
            Label targetLabel = new Label
            {
                Text = StringLookup.GetString(-766348809),
                Dock = DockStyle.Fill,
                AutoSize = true,
                TextAlign = ContentAlignment.MiddleLeft
            };
            // The target selector offers only the values 1 and 2, and a change calls
            // ApplyTargetConversion.
            StringSettingItem targetSelector = new StringSettingItem();
            targetSelector.Dock = DockStyle.Fill;
            state.TargetUnitSelector = targetSelector;
            ((SettingComboBox2) state.TargetUnitSelector).AddItem(StringLookup.GetString(-766348835), 1, (ParameterSlot)null);
            ((SettingComboBox2) state.TargetUnitSelector).AddItem(StringLookup.GetString(-766348817), 2, (ParameterSlot)null);
            state.TargetUnitSelector.AddValueChanged(state.ApplyTargetConversion);
            // A one-row panel of nine columns: buttons in columns 0 to 2, target label and
            // selector in 3 and 4, an empty 10-pixel spacer in 5, unit label and selector in 6 and
            // 7, and CountLabel in 8.
            buttonPanel = new TableLayoutPanel();
            buttonPanel.AutoSize = true;
            buttonPanel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            buttonPanel.RowCount = 1;
            buttonPanel.ColumnCount = 9;
            buttonPanel.Margin = Padding.Empty;
            buttonPanel.Padding = Padding.Empty;
            buttonPanel.BackColor = Color.Transparent;
            buttonPanel.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            buttonPanel.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
            buttonPanel.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
            buttonPanel.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
            buttonPanel.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
            buttonPanel.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
            buttonPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 10f));
            buttonPanel.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
            buttonPanel.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
            buttonPanel.Controls.Add(clearButton, 0, 0);
            buttonPanel.Controls.Add(exportButton, 1, 0);
            buttonPanel.Controls.Add(resetButton, 2, 0);
            buttonPanel.Controls.Add(targetLabel, 3, 0);
            buttonPanel.Controls.Add(state.TargetUnitSelector, 4, 0);
            buttonPanel.Controls.Add(unitLabel, 6, 0);
            buttonPanel.Controls.Add(state.SelectedUnitSelector, 7, 0);
            buttonPanel.Controls.Add(state.CountLabel, 8, 0);
            // ValueLabel is placed at row 1 although RowCount is 1, so it sits on a second row
            // below the controls; a span of 9 gives it the full width.
            buttonPanel.Controls.Add(state.ValueLabel, 0, 1);
            buttonPanel.SetColumnSpan(state.ValueLabel, 9);
            // The status labels refresh every 400 ms from the moment the panel is built. LastValue
            // is reset to 0.0 before the first tick can read it.
            System.Windows.Forms.Timer statusTimer = new System.Windows.Forms.Timer();
            statusTimer.Interval = 400;
            state.LastValue = 0.0;
            statusTimer.Tick += state.UpdateStatusLabels;
            statusTimer.Start();
            resetButton.Click += state.ResetSettings;
            // The whole button panel takes one layout row with no label or unit text.
            layout.AddOneLineControl(buttonPanel, string.Empty, string.Empty, new Control[0]);
            ((GridVirtual) state.LogGrid).AutoStretchColumnsToFitWidth = true;
            ((GridVirtual) state.LogGrid).SelectionMode = GridSelectionMode.Row;
            // 15 columns with one fixed header row; row selection and copy-only clipboard mode let
            // whole rows be copied. The grid starts at 850 by 500 pixels.
            state.LogGrid.ColumnsCount = 15;
            ((GridVirtual) state.LogGrid).FixedRows = 1;
            ((GridVirtual) state.LogGrid).ClipboardMode = ClipboardMode.Copy;
            ((System.Windows.Forms.Panel) state.LogGrid).BorderStyle = BorderStyle.None;
            ((Control) state.LogGrid).Width = 850;
            ((Control) state.LogGrid).Height = 500;
            layout.AddOneLineControl(state.LogGrid, string.Empty, string.Empty, new Control[0]);
            // One shared header view is assigned to every header cell below: grey, with no border
            // and the owner's dataGrid font in bold.
            headerView = new SourceGrid.Cells.Views.ColumnHeader();
            headerBackground = new DevAge.Drawing.VisualElements.ColumnHeader();
            headerBackground.BackColor = Color.Gray;
            headerBackground.Border = DevAge.Drawing.RectangleBorder.NoBorder;
            headerView.Background = headerBackground;
            ((SourceGrid.Cells.Views.ViewBase) headerView).Font = new Font(((Control) this.Owner.dataGrid).Font, FontStyle.Bold);
            // Row 0 is inserted before the header cells are set. Header cells 0 and 1 then get a
            // comparer on column 2, so sorting by either one orders rows by column 2. Column 2 is
            // also the only column allowed to auto-size.
            state.LogGrid.Rows.Insert(0);
            state.LogGrid[0, 0] = new SourceGrid.Cells.ColumnHeader(StringLookup.GetString(-766348927));
            state.LogGrid[0, 1] = new SourceGrid.Cells.ColumnHeader(StringLookup.GetString(-766348901));
            state.LogGrid[0, 2] = new SourceGrid.Cells.ColumnHeader(StringLookup.GetString(-766348907));
            state.LogGrid[0, 3] = new SourceGrid.Cells.ColumnHeader(StringLookup.GetString(-766348882));
            state.LogGrid[0, 4] = new SourceGrid.Cells.ColumnHeader(StringLookup.GetString(-766348870));
            state.LogGrid[0, 5] = new SourceGrid.Cells.ColumnHeader(StringLookup.GetString(-766348875));
            state.LogGrid[0, 6] = new SourceGrid.Cells.ColumnHeader(StringLookup.GetString(-766348721));
            state.LogGrid[0, 7] = new SourceGrid.Cells.ColumnHeader(StringLookup.GetString(-766348712));
            state.LogGrid[0, 8] = new SourceGrid.Cells.ColumnHeader(StringLookup.GetString(-766348719));
            state.LogGrid[0, 9] = new SourceGrid.Cells.ColumnHeader(StringLookup.GetString(-766348694));
            state.LogGrid[0, 10] = new SourceGrid.Cells.ColumnHeader(StringLookup.GetString(-766348701));
            state.LogGrid[0, 11] = new SourceGrid.Cells.ColumnHeader(StringLookup.GetString(-766348676));
            state.LogGrid[0, 12] = new SourceGrid.Cells.ColumnHeader(StringLookup.GetString(-766348683));
            state.LogGrid[0, 13] = new SourceGrid.Cells.ColumnHeader(StringLookup.GetString(-766348786));
            state.LogGrid[0, 14] = new SourceGrid.Cells.ColumnHeader(StringLookup.GetString(-766348793));
            ((SourceGrid.Cells.ICellVirtual) state.LogGrid[0, 0]).View = headerView;
            ((SourceGrid.Cells.ICellVirtual) state.LogGrid[0, 1]).View = headerView;
            ((SourceGrid.Cells.ICellVirtual) state.LogGrid[0, 2]).View = headerView;
            ((SourceGrid.Cells.ICellVirtual) state.LogGrid[0, 3]).View = headerView;
            ((SourceGrid.Cells.ICellVirtual) state.LogGrid[0, 4]).View = headerView;
            ((SourceGrid.Cells.ICellVirtual) state.LogGrid[0, 5]).View = headerView;
            ((SourceGrid.Cells.ICellVirtual) state.LogGrid[0, 6]).View = headerView;
            ((SourceGrid.Cells.ICellVirtual) state.LogGrid[0, 7]).View = headerView;
            ((SourceGrid.Cells.ICellVirtual) state.LogGrid[0, 8]).View = headerView;
            ((SourceGrid.Cells.ICellVirtual) state.LogGrid[0, 9]).View = headerView;
            ((SourceGrid.Cells.ICellVirtual) state.LogGrid[0, 10]).View = headerView;
            ((SourceGrid.Cells.ICellVirtual) state.LogGrid[0, 11]).View = headerView;
            ((SourceGrid.Cells.ICellVirtual) state.LogGrid[0, 12]).View = headerView;
            ((SourceGrid.Cells.ICellVirtual) state.LogGrid[0, 13]).View = headerView;
            ((SourceGrid.Cells.ICellVirtual) state.LogGrid[0, 14]).View = headerView;
            (state.LogGrid[0, 0] as SourceGrid.Cells.ColumnHeader).SortComparer = new SourceGrid.MultiColumnsComparer(new int[1] { 2 });
            (state.LogGrid[0, 1] as SourceGrid.Cells.ColumnHeader).SortComparer = new SourceGrid.MultiColumnsComparer(new int[1] { 2 });
            ((ColumnInfoCollection) state.LogGrid.Columns)[0].Width = 42;
            ((ColumnInfoCollection) state.LogGrid.Columns)[1].Width = 27;
            ((ColumnInfoCollection) state.LogGrid.Columns)[2].Width = 90;
            ((ColumnInfoCollection) state.LogGrid.Columns)[2].AutoSizeMode = SourceGrid.AutoSizeMode.EnableAutoSizeView;
            ((ColumnInfoCollection) state.LogGrid.Columns)[3].Width = 60;
            ((ColumnInfoCollection) state.LogGrid.Columns)[4].Width = 72;
            ((ColumnInfoCollection) state.LogGrid.Columns)[5].Width = 30;
            ((ColumnInfoCollection) state.LogGrid.Columns)[6].Width = 40;
            ((ColumnInfoCollection) state.LogGrid.Columns)[7].Width = 40;
            ((ColumnInfoCollection) state.LogGrid.Columns)[8].Width = 40;
            ((ColumnInfoCollection) state.LogGrid.Columns)[9].Width = 40;
            ((ColumnInfoCollection) state.LogGrid.Columns)[10].Width = 40;
            ((ColumnInfoCollection) state.LogGrid.Columns)[11].Width = 40;
            ((ColumnInfoCollection) state.LogGrid.Columns)[12].Width = 40;
            ((ColumnInfoCollection) state.LogGrid.Columns)[13].Width = 40;
            ((ColumnInfoCollection) state.LogGrid.Columns)[14].Width = 45;
            // A right mouse-up in a cell handled by this controller calls ShowContextMenu on the
            // state.
            state.CellController = new CellEventController();
            state.CellController.AddRightMouseUpHandler(state.ShowContextMenu);
            // Every completed settings load re-runs LoadSelectedCodes on the state.
            EventHandler loadingHandler = state.LoadSelectedCodes;
            this.Owner.SettingsHandler.LoadingCompleted += loadingHandler;
            clearButton.Click += state.ClearRows;
            exportButton.Click += state.ExportCsv;
            // White and Pink are the ramp colours across the range 0.0 to 0.5.
            state.ColorMap = new ColorRamp();
            state.ColorMap.GetColors().Add(Color.White);
            state.ColorMap.GetColors().Add(Color.Pink);
            state.ColorMap.SetRangeStart(0.0);
            state.ColorMap.SetRangeEnd(0.5);
            // FadeTimer ticks every 100 ms once it is enabled, and it is not started here.
            // FadeWatch starts now, so its elapsed time counts from when the panel is built.
            state.FadeTimer = new System.Windows.Forms.Timer();
            state.FadeTimer.Interval = 100;
            state.FadeWatch = Stopwatch.StartNew();
            // Ticks go through RaiseOnComplete, and OnComplete is set to FadeCellColors, so the
            // tick action changes if OnComplete is reassigned.
            state.OnComplete = state.FadeCellColors;
            state.FadeTimer.Tick += state.RaiseOnComplete;
            // New log data reported by the owner is delivered to the state's ImportLog.
            this.Owner.AddLogChanged(state.ImportLog);
            // Relayout runs last, after every group and control has been added.
            layout.Relayout();
        }
    }
}
