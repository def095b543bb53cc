/*
 * Shows one dynamic ECU table as a set of linked child controls inside a group box: a 2D value
 * grid, a Z-axis grid for picking the active table layer, a line graph, and a 3D surface that is
 * only built on demand. The Load event calls CreateGUI, which builds and wires the child controls
 * once, and many later events (parent resize, data or table changes, mode buttons, the D key, a
 * new selection on the table axis) all lead to UpdateGUI. UpdateGUI removes and rebuilds the
 * labels, then stacks the visible parts from top to bottom and sets this control's height to fit
 * them. The Z index moves between the grid, the Z-axis grid and the 3D view, and selection and
 * cell colours move between the grid and the 3D view. The handler fields and DynamicTableSetting
 * must be assigned, and the control must have a parent, before Load, because CreateGUI uses all of
 * them at once.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Drawing.Drawing2D;
using SourceGrid;
using CaltaVex;
using FenleLin.Controls;
using FenleLin.ECUGuiCtrl.GridDynamic;
using FenleLin.Helpers;

namespace FenleLin.ECUGuiCtrl
{
    public partial class LinkedTableControllerDynamicTable : UserControl
    {
        /// <summary>
        /// Bit flags, so MODE_2D | MODE_3D (value 3) means both views are shown. UpdateGUI tests
        /// each bit on its own with HasFlag.
        /// </summary>
        [Flags]
        public enum TableDisplayModes
        {
            MODE_2D = 1<<0,
            MODE_3D = 1<<1,
        }

        public bool DisplayLambda { get; set; }
        public bool DisplayEGT { get; set; }
        public bool HistoryLines { get; set; }
        public bool AllowTableLoadFromFile { get; set; }
        public AutoFormGenerator FormGenerator { get; set; }
        public ValueTableGrid.DefaultKind TableColor {get;set;}
        public DynamicTableGrid gridTableCtrl;
        public LinkedGridDynamicZAxis gridZAxisCtrl;
        TableGraphControl graphCtrl;
        FenleLin.Controls.surface3D Graph3dCtrl;
        
        /// <summary>
        /// Starts in 2D. UpdateGUI sets it back to MODE_2D whenever CanHave3D is false.
        /// </summary>
        public TableDisplayModes DisplayModes = TableDisplayModes.MODE_2D;

        /// <summary>
        /// These are handed to the child controls and subscribed to in CreateGUI, so they must be
        /// set before Load.
        /// </summary>
        public ECUCom.ECUSettingsHandler SettingsHandler;
        public ECUCom.ECURealtimeDataHandler RealtimeDataHandler;
        public ECUCom.ECUFreezeFrameDataHandler FreezeFrameHandler;
        public ECUCom.ECUTUneMarkerHandler TuneMarkerHandler;
        public ECUCom.ECUSetting DynamicTableSetting;

        /// <summary>
        /// AllowTableLoadFromFile is copied to the grid only in CreateGUI, so changing it after
        /// Load does not reach the grid.
        /// </summary>
        public LinkedTableControllerDynamicTable()
        {
            InitializeComponent();
            AllowTableLoadFromFile = true;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
        }

        /// <summary>
        /// Wired to Load in the designer file. The fixed size is only a starting value, because
        /// CreateGUI then sets Width from the parent.
        /// </summary>
        private void LinkedTableControllerLoad(object sender, EventArgs e)
        {
            this.Size = new System.Drawing.Size(1000, 1000);
            this.BackColor = System.Drawing.Color.Transparent;
           
            CreateGUI();
        }

        public TableGroupBox grpBox;
        
        /// <summary>
        /// Builds every child control and subscribes to events. It must run only once, since a
        /// second run would add duplicate controls and handlers. The Z-axis table and the grid
        /// settings are committed before the first UpdateGUI, because UpdateGUI measures the grid's
        /// rows and columns.
        /// </summary>
        private void CreateGUI()
        {
            grpBox = new TableGroupBox();
            grpBox.Visible = true;
            grpBox.Dock = DockStyle.Fill;
            // Placeholder only; UpdateGUI replaces the caption with this.Name.
            grpBox.Text = "???";
            this.Controls.Add(grpBox);

            gridTableCtrl = new DynamicTableGrid();
            gridTableCtrl.SetCurrentSetting(DynamicTableSetting);
            gridTableCtrl.SetRealtimeData(RealtimeDataHandler);
            gridTableCtrl.SetColorMode(TableColor);
            gridTableCtrl.SetShowMainLabel(DisplayLambda);
            gridTableCtrl.SetShowSecondaryLabel(DisplayEGT);
            gridTableCtrl.SetHeatmapVisible(HistoryLines);
            gridTableCtrl.SetSettingsHandler(SettingsHandler);
            gridTableCtrl.SetChannelSource(FreezeFrameHandler);
            gridTableCtrl.showImportMenu = AllowTableLoadFromFile;
            gridTableCtrl.SetOverlay(TuneMarkerHandler);
            gridTableCtrl.Location = new System.Drawing.Point(0, 0);
            gridTableCtrl.Visible = true;
            // The selection-started callback controls whether the line graph is shown (see
            // TableAxisClicked).
            gridTableCtrl.AddSelectionStartedHandler(TableAxisClicked);
            gridTableCtrl.AddTableIndexChangedHandler(ZDepthChangedFromMainTable);
            // Selection and colour changes are passed on to the 3D view. Its handlers do nothing
            // while the 3D view has not been created.
            gridTableCtrl.SelectionRangeChanged += GridTableCtrl_SelectionChangedEventForOtherControls;
            gridTableCtrl.CellMarksChanged += GridTableCtrl_ColorUpdateEventForOtherControls;
            grpBox.Controls.Add(gridTableCtrl);

            gridZAxisCtrl = new CaltaVex.LinkedGridDynamicZAxis();
            gridZAxisCtrl.DynamicTableSetting = DynamicTableSetting;
            gridZAxisCtrl.RealtimeDataHandler = RealtimeDataHandler;
            gridZAxisCtrl.FreezeFrameHandler = FreezeFrameHandler;
            gridZAxisCtrl.SettingsHandler = SettingsHandler;
            gridZAxisCtrl.Location = new System.Drawing.Point(0, 0);
            gridZAxisCtrl.Visible = true;
            gridZAxisCtrl.AxisClickedUpdateEvent += ZDepthChangedFromZTable;
            grpBox.Controls.Add(gridZAxisCtrl);

            graphCtrl = new TableGraphControl();
            graphCtrl.SetDataHandler(RealtimeDataHandler);
            graphCtrl.SetActiveContext(gridTableCtrl);
            graphCtrl.Width = 400;
            graphCtrl.Height = 200;
            // The graph stays hidden until TableAxisClicked shows it. UpdateGUI only places it
            // when it is visible.
            graphCtrl.Visible = false;
            // DataText is read here only once. Setting it later changes the data label text but
            // not this caption.
            graphCtrl.SetCaption(DataText);
            graphCtrl.Name = this.Name;
            grpBox.Controls.Add(graphCtrl);

            ModeButton2D = new BoldTextControl();
            ModeButton2D.Text = "2D";
            ModeButton2D.Width = 30;
            ModeButton2D.Height = 18;
            ModeButton2D.Click += ModeButton2D_Click;
            grpBox.Controls.Add(ModeButton2D);
            ModeButton3D = new BoldTextControl();
            ModeButton3D.Text = "3D";
            ModeButton3D.Width = 30;
            ModeButton3D.Height = 18;
            ModeButton3D.Click += ModeButton3D_Click;
            grpBox.Controls.Add(ModeButton3D);
            ModeButtonBoth = new BoldTextControl();
            ModeButtonBoth.Text = "2D+3D";
            ModeButtonBoth.Width = 55;
            ModeButtonBoth.Height = 18;
            ModeButtonBoth.Click += ModeButtonBoth_Click;
            grpBox.Controls.Add(ModeButtonBoth);

            // A setting change only repaints the graph; it does not run a full layout.
            DynamicTableSetting.SettingChanged += (a, b) => {
                graphCtrl.Invalidate();
            };

           

            System.Diagnostics.Debug.WriteLine("gridCtrl.CreateTable();");
            // Both tables must be built before UpdateGUI reads their sizes.
            gridZAxisCtrl.CreateTable();
            gridTableCtrl.CommitSettings();
            // Keeps a 20 px margin inside the parent. The resize handler below uses the same rule.
            // This needs Parent to be non-null.
            this.Width = Parent.Width - 20;
            UpdateGUI();
            this.Parent.SizeChanged += (a, b) => {
                // Layout runs only when the target width really changes, so size events that leave
                // the parent width unchanged cost nothing.
                if (this.Width != this.Parent.Width - 20)
                {
                    System.Diagnostics.Debug.WriteLine("2D: Parent.SizeChanged --> old:" + this.Width.ToString() + " new:" + (this.Parent.Width - 20).ToString());
                    this.Width = this.Parent.Width - 20;
                    UpdateGUI();
                }
            };
            gridTableCtrl.AddDataChangedHandler((a, b) => {
                System.Diagnostics.Debug.WriteLine("gridCtrl.TableUpdatedEvent --> ");
                UpdateGUI();
            });
            gridZAxisCtrl.TableUpdatedEvent += (a, b) =>
            {
                System.Diagnostics.Debug.WriteLine("gridZAxisCtrl.TableUpdatedEvent --> ");
                UpdateGUI();
            };

            // When realtime items become available or unavailable, UpdateGUI runs the axis name
            // and unit lookups again.
            RealtimeDataHandler.ItemAvailabilityUpdateEvent += (a, b) =>
            {
                UpdateGUI();
            };
            DynamicTableSetting.DynamicTable.RecreateTableEvent += (a, b) =>
            {
                System.Diagnostics.Debug.WriteLine("DynamicTableSetting.DynamicTable.RecreateTableEvent --> ");
                UpdateGUI();
                // A Z axis with a single cell has only layer 0, so the 3D view is moved to that
                // page. Graph3dCtrl may still be null here.
                if (DynamicTableSetting.DynamicTable.ZAxis.AxisCellCount == 1) Graph3dCtrl?.SetActivePageFromOtherControl(0);
            };
        }

        /// <summary>
        /// Passes the grid's new cell range to the 3D view when that view exists.
        /// </summary>
        private void GridTableCtrl_SelectionChangedEventForOtherControls(object sender, SelectionEventArgs e)
        {
            if (Graph3dCtrl != null)  Graph3dCtrl.SetSelectionFromOtherControl(ToSelectionArea(e.GetTarget()));
        }

        /// <summary>
        /// The grid reports its selection as a CellRange of table columns (x) and rows (y); the 3D
        /// view takes the same cells as an ExchangeSelectionArea.
        /// </summary>
        private static ExchangeSelectionArea ToSelectionArea(CellRange range)
        {
            return new ExchangeSelectionArea(range.GetStartColumn(), range.GetStartRow(), range.GetEndColumn(), range.GetEndRow());
        }

        /// <summary>
        /// Converts the 3D view's low and high corners back into a CellRange for the grid.
        /// </summary>
        private void Graph3dCtrl_SelectionChangedEventForOtherControls(object sender, ExchangeSelectionAreaEventArgs e)
        {
            if (gridTableCtrl != null) gridTableCtrl.SetSelectedRangeFromValue(new CellRange(e.Area.LowX, e.Area.LowY, e.Area.HighX, e.Area.HighY));
        }

        private void GridTableCtrl_ColorUpdateEventForOtherControls(object sender, EventArgs e)
        {
            if (Graph3dCtrl != null) Graph3dCtrl.ColorUpdateFromOtherControl();
        }

        /// <summary>
        /// The grid recolours its cells after the 3D view reports a colour change.
        /// </summary>
        private void Graph3dCtrl_ColorUpdateEventForOtherControls(object sender, EventArgs e)
        {
            if (gridTableCtrl != null) gridTableCtrl.RefreshColors();
        }

        /// <summary>
        /// This button, and the two below, only set the mode and rebuild the layout. They are
        /// hidden when the table cannot be shown in 3D.
        /// </summary>
        private void ModeButtonBoth_Click(object sender, EventArgs e)
        {
            DisplayModes = TableDisplayModes.MODE_2D | TableDisplayModes.MODE_3D;
            UpdateGUI();
        }

        private void ModeButton3D_Click(object sender, EventArgs e)
        {
            DisplayModes = TableDisplayModes.MODE_3D;
            UpdateGUI();
        }

        private void ModeButton2D_Click(object sender, EventArgs e)
        {
            DisplayModes = TableDisplayModes.MODE_2D;
            UpdateGUI();
        }


        /// <summary>
        /// Only the plain D key counts, because keyData must equal Keys.D exactly, so Shift+D falls
        /// through. It toggles between 2D and 3D: Both → 2D, 3D → 2D, 2D → 3D. When CanHave3D is
        /// false, the key goes to the base handling unchanged.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            if (keyData == (Keys.D))
            {
                if (!CanHave3D()) return base.ProcessCmdKey(ref msg, keyData);

                if (DisplayModes == (TableDisplayModes.MODE_2D | TableDisplayModes.MODE_3D) || DisplayModes == TableDisplayModes.MODE_3D) DisplayModes = TableDisplayModes.MODE_2D;
                else DisplayModes = TableDisplayModes.MODE_3D;
                UpdateGUI();
                return true;
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }

        /// <summary>
        /// Creates the 3D view lazily and only once. It returns false when the view already exists,
        /// and true when it was just created. The new view starts with the grid's current
        /// selection. DisplayLambda and DisplayEGT are fixed here and are not taken from this
        /// control's properties.
        /// </summary>
        private bool Create3DGraph()
        {
            bool ret = false;
            if (Graph3dCtrl != null) return ret;

            Graph3dCtrl = new FenleLin.Controls.surface3D();
            Graph3dCtrl.RealtimeDataHandler = RealtimeDataHandler;
            Graph3dCtrl.FreezeFrameHandler = FreezeFrameHandler;
            Graph3dCtrl.TuneMarkerHandler = TuneMarkerHandler;
            Graph3dCtrl.DynamicTableSetting = DynamicTableSetting;
            Graph3dCtrl.DisplayLambda = true;
            Graph3dCtrl.DisplayEGT = false;
            Graph3dCtrl.ActivePageEventForOtherControls += ZDepthChangedFrom3D;
            Graph3dCtrl.SelectionChangedEventForOtherControls += Graph3dCtrl_SelectionChangedEventForOtherControls;
            Graph3dCtrl.ColorChangedForOtherControls += Graph3dCtrl_ColorUpdateEventForOtherControls;
            Graph3dCtrl.SetSelectionFromOtherControl(ToSelectionArea(gridTableCtrl.selectedRange));
            grpBox.Controls.Add(Graph3dCtrl);
            ret = true;
            return ret;
        }
        /// <summary>
        /// UpdateGUI overwrites the X, Y and Z texts with "Name (Unit)" from the realtime item when
        /// the item is found; otherwise the value set by the caller stays. An empty text means no
        /// label is drawn for that axis.
        /// </summary>
        public string DataText { get; set; }
        public string XAxisText { get; set; }
        public string YAxisText { get; set; }
        public string ZAxisText { get; set; }

        public bool AutoFocusTable { get; set; }

        /// <summary>
        /// These labels are all removed and created again on every UpdateGUI call. Null means they
        /// are not present.
        /// </summary>
        Label _DataLabel;
        Label _XAxisLabel;
        VerticalLabel _YAxisLabel;
        VerticalLabel _ZAxisLabel;
        Label _4DTextLabel;
        HelpLabel _HelpLabel;
        Label _XAxisInterpolationModeLabel;
        VerticalLabel _YAxisInterpolationLabel;
        Label _ZAxisInterpolationModeLabel;

        BoldTextControl ModeButton2D;
        BoldTextControl ModeButton3D;
        BoldTextControl ModeButtonBoth;


        /// <summary>
        /// Needs more than one cell on both the X axis and the Y axis. For example, 16×8 gives
        /// true, and 16×1 gives false, which forces 2D and hides the mode buttons.
        /// </summary>
        private bool CanHave3D()
        {
            if (DynamicTableSetting.DynamicTable.XAxis.AxisCellCount > 1 && DynamicTableSetting.DynamicTable.YAxis.AxisCellCount > 1) return true;
            return false;
        }

        /// <summary>
        /// Does nothing for null. The font is read before the label is disposed and then disposed
        /// afterwards. This is done only when ownsFont is true, that is, for labels given their own
        /// new Font in UpdateGUI. The help and 4D labels keep their default font and pass false.
        /// Setting the reference to null means the next UpdateGUI will not dispose the same label
        /// twice.
        /// </summary>
        private void RemoveAndDisposeLabel<T>(ref T label, bool ownsFont) where T : Control
        {
            if (label == null) return;
            grpBox.Controls.Remove(label);
            System.Drawing.Font font = ownsFont ? label.Font : null;
            label.Dispose();
            if (font != null) font.Dispose();
            label = null;
        }

        /// <summary>
        /// Does nothing unless AutoFocusTable is set. In 3D-only mode (when the 3D view exists) it
        /// focuses the 3D view; in every other case it focuses the line graph control.
        /// </summary>
        public void SetControlFocus()
        {

            if (DisplayModes.HasFlag(TableDisplayModes.MODE_3D) && (DisplayModes.HasFlag(TableDisplayModes.MODE_2D)) == false && Graph3dCtrl != null)
            {
                if (AutoFocusTable) Graph3dCtrl.Focus();
            }
            else
            {
                if (AutoFocusTable) graphCtrl.Focus();
            }
        }

        
        /// <summary>
        /// Rebuilds the whole layout, keeping a running nextTopOffset. The 2D block (grid, Z grid,
        /// labels, graph) comes first, then the 3D view below it. Finally Height is set from the
        /// offset. It must not run before CreateGUI, because it dereferences the child controls.
        /// </summary>
        internal void UpdateGUI()
        {
            RemoveAndDisposeLabel(ref _DataLabel, true);
            RemoveAndDisposeLabel(ref _XAxisLabel, true);
            RemoveAndDisposeLabel(ref _YAxisLabel, true);
            RemoveAndDisposeLabel(ref _ZAxisLabel, true);
            RemoveAndDisposeLabel(ref _HelpLabel, false);
            RemoveAndDisposeLabel(ref _4DTextLabel, false);
            RemoveAndDisposeLabel(ref _YAxisInterpolationLabel, true);
            RemoveAndDisposeLabel(ref _XAxisInterpolationModeLabel, true);
            RemoveAndDisposeLabel(ref _ZAxisInterpolationModeLabel, true);
            grpBox.Text = this.Name;

            // The buttons are right-aligned with 5 px gaps. With widths 30, 30 and 55 they span
            // W-130..W-100, W-95..W-65 and W-60..W-5, where W is the group box width.
            if (CanHave3D())
            {
                ModeButton2D.Visible = true;
                ModeButton2D.Top = 10;
                ModeButton2D.Left = grpBox.Width - 130;

                ModeButton3D.Visible = true;
                ModeButton3D.Top = 10;
                ModeButton3D.Left = grpBox.Width - 95;

                ModeButtonBoth.Visible = true;
                ModeButtonBoth.Top = 10;
                ModeButtonBoth.Left = grpBox.Width - 60;

                // Only the button that matches the current mode exactly is drawn in bold.
                ModeButton2D.SetBoldText(DisplayModes == TableDisplayModes.MODE_2D);
                ModeButton3D.SetBoldText(DisplayModes == TableDisplayModes.MODE_3D);
                ModeButtonBoth.SetBoldText(DisplayModes == (TableDisplayModes.MODE_2D | TableDisplayModes.MODE_3D));
            }
            else
            {
                ModeButton2D.Visible = false;
                ModeButton3D.Visible = false;
                ModeButtonBoth.Visible = false;
                // Resets the mode so that an earlier 3D choice does not carry over to a table
                // reshaped to a single row or column.
                DisplayModes = TableDisplayModes.MODE_2D;
            }

            int nextTopOffset = 0;
            if (DisplayModes.HasFlag(TableDisplayModes.MODE_2D))
            {
                // The X and Y names come from the grid's current setting, while the Z name comes
                // from DynamicTableSetting. Each name is set only when the realtime handler
                // returns an item for that data source.
                if (RealtimeDataHandler[gridTableCtrl.GetCurrentSetting().DynamicTable.XAxis.AxisDataSource] != null) XAxisText = RealtimeDataHandler[gridTableCtrl.GetCurrentSetting().DynamicTable.XAxis.AxisDataSource].Name + " (" + RealtimeDataHandler[gridTableCtrl.GetCurrentSetting().DynamicTable.XAxis.AxisDataSource].Unit + ")";
                if (RealtimeDataHandler[gridTableCtrl.GetCurrentSetting().DynamicTable.YAxis.AxisDataSource] != null) YAxisText = RealtimeDataHandler[gridTableCtrl.GetCurrentSetting().DynamicTable.YAxis.AxisDataSource].Name + " (" + RealtimeDataHandler[gridTableCtrl.GetCurrentSetting().DynamicTable.YAxis.AxisDataSource].Unit + ")";
                if (RealtimeDataHandler[DynamicTableSetting.DynamicTable.ZAxis.AxisDataSource] != null) ZAxisText = RealtimeDataHandler[DynamicTableSetting.DynamicTable.ZAxis.AxisDataSource].Name + " (" + RealtimeDataHandler[DynamicTableSetting.DynamicTable.ZAxis.AxisDataSource].Unit + ")";
                gridTableCtrl.Top = 30;
                gridTableCtrl.Left = 35;
                gridTableCtrl.Visible = true;

                // Width is the sum of all column widths plus 2, capped at Width - 120 to leave
                // room for the Z grid. For example, 10 columns of 50 px give 502, which is under
                // the cap of 880 when Width is 1000.
                int widthSum = 0;
                for (int i = 0; i < gridTableCtrl.Columns.Count; i++)
                {
                    widthSum += gridTableCtrl.Columns.GetWidth(i);
                }
                gridTableCtrl.Width = Math.Min(widthSum + 2, Width - 120);

                // Height covers all rows plus room for the horizontal scrollbar, so the grid shows
                // every row without needing vertical scrolling.
                gridTableCtrl.Height = gridTableCtrl.Rows.GetBottom(gridTableCtrl.Rows.Count - 1)+ 2+ gridTableCtrl.HScrollBar.Height;

                // The Z grid sits 14 px to the right of the table and 16 px below its top. It is
                // shown only when the table has more than one layer.
                gridZAxisCtrl.Top = gridTableCtrl.Top + 16;
                gridZAxisCtrl.Left = gridTableCtrl.Right + 14;
                gridZAxisCtrl.Visible = gridTableCtrl.HasMultipleTables();
                grpBox.Draw4DIndication = gridTableCtrl.HasMultipleTables();
                // The group box uses these rectangles to draw the 4D indication around the two
                // grids.
                grpBox.ZAxisRect = new System.Drawing.Rectangle(gridZAxisCtrl.Left, gridZAxisCtrl.Top, gridZAxisCtrl.Width, gridZAxisCtrl.Height);
                grpBox.TableRect = new System.Drawing.Rectangle(gridTableCtrl.Left, gridTableCtrl.Top, gridTableCtrl.Width, gridTableCtrl.Height);

                _HelpLabel = new HelpLabel();
                _HelpLabel.Width = 15;
                _HelpLabel.BackColor = System.Drawing.Color.Transparent;
                // The tooltip is attached only when the setting has a non-empty name.
                if (gridTableCtrl.GetCurrentSetting().Name != "") HelpHandler.AddDynamicHelpToolTipToCtrl(_HelpLabel, gridTableCtrl.GetCurrentSetting().Name);
                _HelpLabel.Top = 12;
                _HelpLabel.Left = 12;
                _HelpLabel.Visible = _HelpLabel.Enabled;
                grpBox.Controls.Add(_HelpLabel);

                _DataLabel = new Label();
                _DataLabel.Font = new System.Drawing.Font("Inconsolata-ExtraBold", 8);
                _DataLabel.Text = DataText;
                // The label is centred over the table and then shifted 100 px to the right. For
                // example, a table 500 px wide and a label 140 px wide give Left = 35 + 250 - 70 +
                // 100 = 315.
                _DataLabel.Width = TextRenderer.MeasureText(_DataLabel.Text, _DataLabel.Font).Width + 40;
                _DataLabel.Height = 14;
                _DataLabel.BackColor = System.Drawing.Color.Transparent;
                _DataLabel.Top = gridTableCtrl.Top - 15;
                _DataLabel.Left = 35 + gridTableCtrl.Width/2 - _DataLabel.Width / 2 + 100; 
                _DataLabel.Visible = true;
                grpBox.Controls.Add(_DataLabel);

                // If any axis is in step mode, every axis label gets a grey note showing its own
                // mode, either "(Step mode)" or "(Interpolated)".
                bool doInterpol = false;
                if (DynamicTableSetting.DynamicTable.StepModeXAxis == true || DynamicTableSetting.DynamicTable.StepModeYAxis == true || DynamicTableSetting.DynamicTable.StepModeZAxis == true)
                {
                    doInterpol = true;
                }
                // The X label appears below the table only when the text is non-empty and
                // GetRowCount() is greater than 1.
                if (XAxisText != "" && gridTableCtrl.GetRowCount() > 1)
                {
                    int addX = 0;
                    // With several layers, the label moves down 6 px. The mode note below it moves
                    // (int)(6*0.6) = 3 px.
                    if (gridTableCtrl.HasMultipleTables()) addX = 6;
                    _XAxisLabel = new Label();
                    _XAxisLabel.Font = new System.Drawing.Font("Inconsolata-ExtraBold", 8);
                    _XAxisLabel.Text = XAxisText;
                    _XAxisLabel.TextAlign = System.Drawing.ContentAlignment.TopCenter;
                    _XAxisLabel.Width = TextRenderer.MeasureText(_XAxisLabel.Text, _XAxisLabel.Font).Width+10;
                    _XAxisLabel.BackColor = System.Drawing.Color.Transparent;
                    _XAxisLabel.Top = gridTableCtrl.Bottom+5+addX;
                    _XAxisLabel.Left = 35+ gridTableCtrl.Width / 2 - _XAxisLabel.Width / 2;
                    _XAxisLabel.Visible = true;
                    grpBox.Controls.Add(_XAxisLabel);

                    if (doInterpol)
                    {
                        _XAxisInterpolationModeLabel = new Label();
                        _XAxisInterpolationModeLabel.Font = new System.Drawing.Font("Inconsolata-ExtraBold", 8);
                        _XAxisInterpolationModeLabel.ForeColor = System.Drawing.Color.LightGray;
                        if (DynamicTableSetting.DynamicTable.StepModeXAxis) _XAxisInterpolationModeLabel.Text = "(Step mode)"; else _XAxisInterpolationModeLabel.Text = "(Interpolated)";
                        _XAxisInterpolationModeLabel.TextAlign = System.Drawing.ContentAlignment.TopCenter;
                        _XAxisInterpolationModeLabel.Width = TextRenderer.MeasureText(_XAxisInterpolationModeLabel.Text, _XAxisInterpolationModeLabel.Font).Width + 10;
                        _XAxisInterpolationModeLabel.BackColor = System.Drawing.Color.Transparent;
                        _XAxisInterpolationModeLabel.Top = gridTableCtrl.Bottom +3+ (int)(addX*0.6);
                        _XAxisInterpolationModeLabel.Left = 70;
                        _XAxisInterpolationModeLabel.Visible = true;
                        grpBox.Controls.Add(_XAxisInterpolationModeLabel);
                    }
                }


                // The Y label is drawn bottom-up beside the table. If its measured length is more
                // than the table height minus 5, the text is split in the middle with a hyphen and
                // a line break, then measured again. For example, a 21-character text is split at
                // index 10.
                if (YAxisText != "" && gridTableCtrl.GetColumnCount() > 1)
                {
                    _YAxisLabel = new VerticalLabel();
                    _YAxisLabel.Font = new System.Drawing.Font("Inconsolata-ExtraBold", 8);
                    _YAxisLabel.Text = YAxisText;
                    _YAxisLabel.TextDrawMode = CaltaVex.DrawMode.BottomUp;
                    System.Drawing.Size measureYSizeData = TextRenderer.MeasureText(_YAxisLabel.Text, _YAxisLabel.Font);
                    if (measureYSizeData.Width > (gridTableCtrl.Height - 5))
                    {
                        _YAxisLabel.Text = YAxisText.Insert(YAxisText.Length / 2, "-" + System.Environment.NewLine);
                        measureYSizeData = TextRenderer.MeasureText(_YAxisLabel.Text, _YAxisLabel.Font);
                    }
                    // The label is rotated, so its height comes from the measured text width plus
                    // 26, and it is centred vertically on the table.
                    _YAxisLabel.Height = measureYSizeData.Width + 26;
                    _YAxisLabel.Visible = true;
                    _YAxisLabel.Top = gridTableCtrl.Top + gridTableCtrl.Height / 2 - _YAxisLabel.Height / 2;
                    // The label is placed left of the table by its text height plus 6 px, and 10
                    // px further when the mode note sits between the label and the table.
                    _YAxisLabel.Left = gridTableCtrl.Left - measureYSizeData.Height - 6 - (doInterpol ? 10 : 0);
                    grpBox.Controls.Add(_YAxisLabel);

                    if (doInterpol)
                    {
                        _YAxisInterpolationLabel = new VerticalLabel();
                        _YAxisInterpolationLabel.Font = new System.Drawing.Font("Inconsolata-ExtraBold", 8);
                        _YAxisInterpolationLabel.ForeColor = System.Drawing.Color.LightGray;
                        if (DynamicTableSetting.DynamicTable.StepModeYAxis) _YAxisInterpolationLabel.Text = "(Step mode)"; else _YAxisInterpolationLabel.Text = "(Interpolated)";
                        _YAxisInterpolationLabel.TextDrawMode = CaltaVex.DrawMode.BottomUp;
                        measureYSizeData = TextRenderer.MeasureText(_YAxisInterpolationLabel.Text, _YAxisInterpolationLabel.Font);
                        _YAxisInterpolationLabel.Height = measureYSizeData.Width;
                        _YAxisInterpolationLabel.Visible = true;
                        _YAxisInterpolationLabel.Top = gridTableCtrl.Bottom - _YAxisInterpolationLabel.Height - 25;
                        _YAxisInterpolationLabel.Left = gridTableCtrl.Left - measureYSizeData.Height - 3;
                        grpBox.Controls.Add(_YAxisInterpolationLabel);
                    }
                }
                // The Z label sits right of the Z grid and is visible only when there are several
                // layers. It is split by the same rule as the Y label, measured against the main
                // grid's height.
                if (ZAxisText != "")
                {
                    _ZAxisLabel = new VerticalLabel();
                    _ZAxisLabel.Font = new System.Drawing.Font("Inconsolata-ExtraBold", 8);
                    _ZAxisLabel.Text = ZAxisText;
                    _ZAxisLabel.TextDrawMode = CaltaVex.DrawMode.BottomUp;
                    System.Drawing.Size measureYSizeData = TextRenderer.MeasureText(_ZAxisLabel.Text, _ZAxisLabel.Font);
                    if (measureYSizeData.Width > (gridTableCtrl.Height - 5))
                    {
                        _ZAxisLabel.Text = ZAxisText.Insert(ZAxisText.Length / 2, "-" + System.Environment.NewLine);
                        measureYSizeData = TextRenderer.MeasureText(_ZAxisLabel.Text, _ZAxisLabel.Font);
                    }
                    _ZAxisLabel.Height = measureYSizeData.Width + 26;
                    _ZAxisLabel.Visible = gridTableCtrl.HasMultipleTables();
                    _ZAxisLabel.Top = gridZAxisCtrl.Top;
                    _ZAxisLabel.Left = gridZAxisCtrl.Right+5;
                    grpBox.Controls.Add(_ZAxisLabel);

                    if (doInterpol)
                    {
                        _ZAxisInterpolationModeLabel = new Label();
                        _ZAxisInterpolationModeLabel.Font = new System.Drawing.Font("Inconsolata-ExtraBold", 8);
                        _ZAxisInterpolationModeLabel.ForeColor = System.Drawing.Color.LightGray;
                        // The two-line text keeps the note narrow enough to sit under the Z grid.
                        if (DynamicTableSetting.DynamicTable.StepModeZAxis) _ZAxisInterpolationModeLabel.Text = "(Step\n\rmode)"; else _ZAxisInterpolationModeLabel.Text = "(Inter-\n\rpolated)";
                        _ZAxisInterpolationModeLabel.TextAlign = System.Drawing.ContentAlignment.TopCenter;
                        _ZAxisInterpolationModeLabel.Width = TextRenderer.MeasureText(_ZAxisInterpolationModeLabel.Text, _ZAxisInterpolationModeLabel.Font).Width + 10;
                        _ZAxisInterpolationModeLabel.BackColor = System.Drawing.Color.Transparent;
                       
                        _ZAxisInterpolationModeLabel.Top = gridZAxisCtrl.Bottom + 1;
                        _ZAxisInterpolationModeLabel.Left = gridZAxisCtrl.Left- 5;
                        _ZAxisInterpolationModeLabel.Visible = gridTableCtrl.HasMultipleTables();
                        grpBox.Controls.Add(_ZAxisInterpolationModeLabel);
                    }
                    // The 4D caption is created only together with a Z label, so an empty
                    // ZAxisText also hides the caption.
                    _4DTextLabel = new Label();
                    _4DTextLabel.Text = "4D Axis:";
                    _4DTextLabel.BackColor = System.Drawing.Color.Transparent;
                    _4DTextLabel.Top = gridZAxisCtrl.Top - 14;
                    _4DTextLabel.Left = gridZAxisCtrl.Left - 2;
                    _4DTextLabel.Visible = gridTableCtrl.HasMultipleTables();
                    grpBox.Controls.Add(_4DTextLabel);
                }


                if (DisplayModes.HasFlag(TableDisplayModes.MODE_2D))
                {
                    // The next block starts below whichever is lower: the table, or the Z grid
                    // when it is visible.
                    nextTopOffset = gridTableCtrl.Bottom;

                    if (gridZAxisCtrl.Visible && gridZAxisCtrl.Bottom > nextTopOffset) nextTopOffset = gridZAxisCtrl.Bottom;
                }
               
                if (graphCtrl.Visible)
                {
                    graphCtrl.Top = nextTopOffset + 24;
                    graphCtrl.Left = 10;
                    // The graph spans from x = 10 to the table's right edge, which makes it the
                    // table width plus 25, and it is at least 500 px wide.
                    graphCtrl.Width = Math.Max(gridTableCtrl.Width - graphCtrl.Left + gridTableCtrl.Left, 500);

                    graphCtrl.Invalidate();
                    nextTopOffset += graphCtrl.Height + 4;

                }
            }
            
            else
            {
                // In 3D-only mode all 2D parts are hidden, including the line graph. nextTopOffset
                // stays 0, so the 3D view moves to the top.
                grpBox.Draw4DIndication = false;
                gridTableCtrl.Visible = false;
                graphCtrl.Visible = false;
                gridZAxisCtrl.Visible = false;
            }
            if (DisplayModes.HasFlag(TableDisplayModes.MODE_3D))
            {
                // Makes sure the 3D view exists. An existing instance is reused, so the return
                // value does not matter here.
                if (Create3DGraph()) { }

                Graph3dCtrl.Top = nextTopOffset + 30;
                Graph3dCtrl.Left = 10;
                Graph3dCtrl.Visible = true;
                Graph3dCtrl.Width = Width - 16;

                // The height grows by 26 px per Y cell above 16 cells, capped at 700. For example,
                // 20 cells give 520, 30 cells give 700 (780 capped), and 16 or fewer give 450.
                if (DynamicTableSetting.DynamicTable.YAxis.AxisCellCount > 16)
                {
                    Graph3dCtrl.Height = Math.Min(26 * DynamicTableSetting.DynamicTable.YAxis.AxisCellCount, 700);
                }
                else
                {
                    Graph3dCtrl.Height = 450;
                }

                nextTopOffset += Graph3dCtrl.Height + 10;
            }
            else
            {
                if (Graph3dCtrl != null)
                {
                    Graph3dCtrl.Visible = false;
                }
            }

            SetControlFocus();
            // The control's height follows its content, with a 25 px bottom margin, so the parent
            // can stack it with other controls.
            Height = nextTopOffset + 25;

            return;
        }

        /// <summary>
        /// Handles a click in the Z-axis grid. The click is ignored unless that grid reports a
        /// valid selection. The grid switches layer first, and then the graph and the 3D view
        /// follow the grid's resulting index.
        /// </summary>
        public void ZDepthChangedFromZTable(object sender, EventArgs e)
        {
            if (gridZAxisCtrl.LastAxisSelection_SelectionValid)
            {
                gridTableCtrl.SetSelectedTableIndex(gridZAxisCtrl.LastAxisSelection_SelectedIndex);
                gridTableCtrl.RefreshTableSettings();
                graphCtrl.Invalidate();
                Graph3dCtrl?.SetActivePageFromOtherControl(gridTableCtrl.GetSelectedTableIndex());
            }
        }

        /// <summary>
        /// Handles a layer change made in the main grid. The Z grid, the graph and the 3D view are
        /// moved to match, and nothing is sent back to the grid.
        /// </summary>
        public void ZDepthChangedFromMainTable(object sender, EventArgs e)
        {
            gridTableCtrl.RefreshTableSettings();
            gridZAxisCtrl.SelectZIndex(gridTableCtrl.GetSelectedTableIndex());
            graphCtrl.Invalidate();
            Graph3dCtrl?.SetActivePageFromOtherControl(gridTableCtrl.GetSelectedTableIndex());

        }

        /// <summary>
        /// Handles a page change in the 3D view, which is only subscribed once that view exists.
        /// The grid and the Z grid follow the page, and the 3D view is not told again.
        /// </summary>
        public void ZDepthChangedFrom3D(object sender, EventArgs e)
        {
            gridTableCtrl.SetSelectedTableIndex(Graph3dCtrl.ActivePageIndex);
            gridTableCtrl.RefreshTableSettings();
            gridZAxisCtrl.SelectZIndex(Graph3dCtrl.ActivePageIndex);
            graphCtrl.Invalidate();
        }


        /// <summary>
        /// Graph visibility follows the grid's pendingDrag flag. A full layout runs only when that
        /// visibility changes, because the graph takes vertical space; otherwise a visible graph is
        /// just repainted.
        /// </summary>
        public void TableAxisClicked(object sender, EventArgs e)
        {
            if (graphCtrl.Visible != gridTableCtrl.pendingDrag)
            {
                graphCtrl.Visible = gridTableCtrl.pendingDrag;
                System.Diagnostics.Debug.Write("TableAxisClicked --> ");
                UpdateGUI();
            }
            else
            {
                if (graphCtrl.Visible)
                {
                    graphCtrl.Invalidate();
                }
            }
        }

    }
}
