/*
 * Shows one ECU setting as an editable table grid, a chart, or both, with axis captions, a
 * readings panel for the selector axis, and a separate row of controls for dynamic tables. The
 * constructor builds nothing: the Load handler set up in InitializeComponent calls CreateControls,
 * which reads the public CurrentSetting, RealtimeData, DataSource, ConfigSource and
 * SettingsHandler fields, so these must be assigned before the control loads. RefreshLayout is the
 * central routine. Data changes from the grid, readings panel, realtime data and dynamic table all
 * lead into it. It disposes and re-creates the caption labels, positions the children according to
 * CurrentMode, and sets the control's height. The grid, readings panel, graph and chart keep their
 * selected table index in step through handlers wired between them. Size changes on the parent or
 * project control restart a 100 ms timer whose tick fits the width to the parent.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using FenleLin.ECUCom;

public sealed class SettingsDisplayControl : UserControl
{
	/// <summary>
	/// Table and Chart are separate bits, and TableAndChart is both of them, so RefreshLayout tests
	/// each part with a bitwise AND. None clears both bits and is used for dynamic tables, where
	/// neither the table section nor the chart section is laid out.
	/// </summary>
	[Flags]
	public enum DisplayMode
	{
		None = 0,
		Table = 1,
		Chart = 2,
		TableAndChart = 3
	}

	public DynamicTableGrid SettingsGrid;
	public AxisTableGrid ReadingsPanel;
	private TableGraphControl tableGraph;
	private TableChartControl chartControl;
	private Label titleLabel;
	private Label rowAxisLabel;
	private VerticalLabel columnAxisLabel;
	private VerticalLabel selectorAxisLabel;
	private Label selectorCaptionLabel;
	private HelpLabel helpLabel;
	private Label rowApplyLabel;
	private VerticalLabel columnApplyLabel;
	private Label selectorApplyLabel;
	private BoldTextControl tableButton;
	private BoldTextControl chartButton;
	private BoldTextControl bothButton;
	private Label dynamicTableLabel;
	private BoldTextControl actionButton;
	private BoldTextControl importButton;
	private Label channelLabel;
	private ChannelSelector channelSelector;
	/// <summary>
	/// RefreshLayout rewrites this field: it turns None into Table, forces Table when the setting
	/// lacks two real axes, and sets None for dynamic tables.
	/// </summary>
	public SettingsDisplayControl.DisplayMode CurrentMode = SettingsDisplayControl.DisplayMode.Table;
	public ECUSettingsHandler SettingsHandler;
	public ECURealtimeDataHandler RealtimeData;
	public ValueStore DataSource;
	public DataLogger ConfigSource;
	public ECUSetting CurrentSetting;
	/// <summary>
	/// These three flags are read only in CreateControls, where they become the grid's main label,
	/// secondary label and heatmap visibility. Setting them after Load has no effect on the grid.
	/// </summary>
	private bool showTitles;
	private bool showGraph;
	private bool showTable;
	/// <summary>
	/// The constructor sets this to true. CreateControls copies it into the grid's showImportMenu.
	/// </summary>
	private bool loaded;
	/// <summary>
	/// Only stored and returned here. Nothing in this class reads it for layout.
	/// </summary>
	private SettingsLayout selectedRecord;
	/// <summary>
	/// Passed to the grid as its colour mode when the grid is created.
	/// </summary>
	private DynamicTableGrid.ColorMode selectedCell;
	public ShadowPanel ContentPanel;
	/// <summary>
	/// Used as a one-shot debounce. Each resize source calls Stop then Start, and the tick stops it
	/// again before fitting the width.
	/// </summary>
	private Timer resizeTimer = new Timer();
	/// <summary>
	/// The Project of the nearest DataPanel ancestor. Its SizeChanged restarts the resize timer,
	/// and Dispose unsubscribes from it.
	/// </summary>
	private Control projectControl;
	/// <summary>
	/// The nearest Panel ancestor. FitToParent checks its vertical scrollbar.
	/// </summary>
	private Panel scrollPanel;
	/// <summary>
	/// The title goes to the graph caption and, after unit placeholders are replaced, to the title
	/// label. The hint, left and right texts become the row, column and selector axis captions.
	/// </summary>
	private string titleText;
	private string hintText;
	private string leftText;
	private string rightText;
	/// <summary>
	/// When true, UpdateFocus moves keyboard focus to the visible table or chart after each layout.
	/// </summary>
	private bool tableFocused;
	private IContainer components;

	/// <summary>
	/// The child controls depend on the handler fields, which callers assign after construction, so
	/// building them waits for the Load event.
	/// </summary>
	public SettingsDisplayControl()
	{
		this.InitializeComponent();
		this.SetLoaded(true);
	}

	public void SetShowTitles(bool value)
	{
		this.showTitles = value;
	}

	public bool GetShowTitles()
	{
		return this.showTitles;
	}

	public void SetShowGraph(bool value)
	{
		this.showGraph = value;
	}

	public bool GetShowGraph()
	{
		return this.showGraph;
	}

	public void SetShowTable(bool value)
	{
		this.showTable = value;
	}

	public bool GetShowTable()
	{
		return this.showTable;
	}

	public void SetLoaded(bool value)
	{
		this.loaded = value;
	}

	public bool IsLoadedState()
	{
		return this.loaded;
	}

	public void SetSelectedRecord(SettingsLayout value)
	{
		this.selectedRecord = value;
	}

	public SettingsLayout GetSelectedRecord()
	{
		return this.selectedRecord;
	}

	public void SetSelectedCell(DynamicTableGrid.ColorMode value)
	{
		this.selectedCell = value;
	}

	public DynamicTableGrid.ColorMode GetSelectedCell()
	{
		return this.selectedCell;
	}

	protected override void OnPaint(PaintEventArgs e)
	{
		base.OnPaint(e);
	}

	/// <summary>
	/// Walks up the Parent chain, starting with the given control, and returns the Project of the
	/// first DataPanel it finds, or null when there is none. CreateControls subscribes to the
	/// result's SizeChanged without a check, so the control must be hosted inside a DataPanel by
	/// the time it loads.
	/// </summary>
	private Control FindProject(Control control)
	{
		if (control == null)
		{
			return null;
		}

		DataPanel dataPanel = control as DataPanel;

		if (dataPanel != null)
		{
			return dataPanel.Project;
		}

		return this.FindProject(control.Parent);
	}

	/// <summary>
	/// Returns the first Panel in the chain made up of the control itself and its ancestors, or
	/// null. Starting from this control always moves to a parent first, because a UserControl is
	/// not a Panel.
	/// </summary>
	private Panel FindPanel(Control control)
	{
		if (control == null)
		{
			return null;
		}

		Panel panel = control as Panel;

		if (panel != null)
		{
			return panel;
		}

		return this.FindPanel(control.Parent);
	}

	/// <summary>
	/// Runs from the Load handler. It builds every child control once, wires the events that keep
	/// the grid, readings panel, graph and chart in step, runs the first layout, and then
	/// subscribes to the size and data events that trigger later layouts.
	/// </summary>
	private void CreateControls()
	{
		// Every other child is added to this panel, not to the user control itself. RefreshLayout
		// returns early while this field is still null.
		this.ContentPanel = new ShadowPanel();
		this.ContentPanel.Visible = true;
		this.ContentPanel.Dock = DockStyle.Fill;
		this.ContentPanel.Text = StringLookup.GetString(-766094640);
		this.Controls.Add(this.ContentPanel);

		// The grid is created first because the readings panel, graph and chart read its selection
		// and table index.
		this.SettingsGrid = new DynamicTableGrid();
		this.SettingsGrid.SetCurrentSetting(this.CurrentSetting);
		this.SettingsGrid.SetRealtimeData(this.RealtimeData);
		this.SettingsGrid.SetColorMode(this.GetSelectedCell());
		this.SettingsGrid.SetShowMainLabel(this.GetShowTitles());
		this.SettingsGrid.SetShowSecondaryLabel(this.GetShowGraph());
		this.SettingsGrid.SetHeatmapVisible(this.GetShowTable());
		this.SettingsGrid.SetSettingsHandler(this.SettingsHandler);
		this.SettingsGrid.SetChannelSource(this.DataSource);
		this.SettingsGrid.showImportMenu = this.IsLoadedState();
		this.SettingsGrid.SetOverlay(this.ConfigSource);
		this.SettingsGrid.Location = new Point(0, 0);
		this.SettingsGrid.Visible = true;

		// The selection-started event decides whether the graph is shown (see
		// OnGridVisibilityChanged).
		this.SettingsGrid.AddSelectionStartedHandler(new EventHandler(this.OnGridVisibilityChanged));
		// When the grid changes its table, the readings panel row, the graph and the chart follow.
		// The chart is created only when a chart mode is first chosen, so it may still be null
		// here. EnsureChart later seeds it from the grid's current state.
		this.SettingsGrid.AddTableIndexChangedHandler(new EventHandler((object sender, EventArgs args) =>
		{
			this.SettingsGrid.RefreshTableSettings();
			this.ReadingsPanel.SelectRow(this.SettingsGrid.GetSelectedTableIndex());
			this.tableGraph.Invalidate();

			if (this.chartControl != null)
			{
				this.chartControl.SelectTable(this.SettingsGrid.GetSelectedTableIndex());
			}
		}));
		// Selection ranges flow from the grid to the chart here, and from the chart to the grid in
		// OnChartSelectionChanged.
		this.SettingsGrid.AddSelectionRangeChangedHandler(new EventHandler<SelectionEventArgs>((object sender, SelectionEventArgs args) =>
		{
			if (this.chartControl != null)
			{
				this.chartControl.RestoreSelection(args.GetTarget());
			}
		}));

		// The chart's status display follows whether the grid's current selection region is valid.
		this.SettingsGrid.AddSelectionValidHandler(new EventHandler<bool>((object sender, bool valid) =>
		{
			if (this.chartControl != null)
			{
				this.chartControl.SetShowStatus(valid);
			}
		}));

		this.SettingsGrid.AddColorsChangedHandler(new EventHandler<EventArgs>(this.OnGridColorsChanged));
		this.ContentPanel.Controls.Add(this.SettingsGrid);

		// Lists the tables along the selector axis. Choosing one sets the grid's table index in
		// OnReadingsChanged. RefreshLayout shows it only when the grid has several tables.
		this.ReadingsPanel = new AxisTableGrid();
		this.ReadingsPanel.BindSetting(this.CurrentSetting);
		this.ReadingsPanel.BindRealtimeHandler(this.RealtimeData);
		this.ReadingsPanel.SetReferenceTable(this.DataSource);
		this.ReadingsPanel.BindSettingsHandler(this.SettingsHandler);
		this.ReadingsPanel.Location = new Point(0, 0);
		this.ReadingsPanel.Visible = true;

		this.ReadingsPanel.AddIndexSelectedHandler(new EventHandler(this.OnReadingsChanged));
		this.ContentPanel.Controls.Add(this.ReadingsPanel);

		// Starts hidden. OnGridVisibilityChanged shows it while the grid has a pending drag, and
		// RefreshLayout then reserves vertical space for it. Its width and height are scaled from
		// 400 by 200.
		this.tableGraph = new TableGraphControl();
		this.tableGraph.SetDataHandler(this.RealtimeData);
		this.tableGraph.SetActiveContext(this.SettingsGrid);
		this.tableGraph.Width = ScaleManager.ScaleInt(400);
		this.tableGraph.Height = ScaleManager.ScaleInt(200);
		this.tableGraph.Visible = false;
		this.tableGraph.SetCaption(this.GetTitleText());
		this.tableGraph.Name = this.Name;
		this.ContentPanel.Controls.Add(this.tableGraph);

		// The three mode buttons are placed and shown or hidden in RefreshLayout. Each click sets
		// CurrentMode and lays the control out again.
		this.tableButton = new BoldTextControl();
		this.tableButton.Text = StringLookup.GetString(-766053472);
		this.tableButton.Width = ScaleManager.ScaleInt(30);
		this.tableButton.Height = ScaleManager.ScaleInt(18);
		this.tableButton.Click += new EventHandler(this.OnTableClick);
		this.ContentPanel.Controls.Add(this.tableButton);

		this.chartButton = new BoldTextControl();
		this.chartButton.Text = StringLookup.GetString(-766053447);
		this.chartButton.Width = ScaleManager.ScaleInt(30);
		this.chartButton.Height = ScaleManager.ScaleInt(18);
		this.chartButton.Click += new EventHandler(this.OnChartClick);
		this.ContentPanel.Controls.Add(this.chartButton);

		this.bothButton = new BoldTextControl();
		this.bothButton.Text = StringLookup.GetString(-766053454);
		this.bothButton.Width = ScaleManager.ScaleInt(55);
		this.bothButton.Height = ScaleManager.ScaleInt(18);
		this.bothButton.Click += new EventHandler(this.OnBothClick);
		this.ContentPanel.Controls.Add(this.bothButton);

		// These controls start hidden. RefreshLayout shows them only for dynamic tables, choosing
		// between the channel label with its selector and the static label.
		this.dynamicTableLabel = new Label();
		this.dynamicTableLabel.Visible = false;
		this.dynamicTableLabel.Font = new Font(StringLookup.GetString(-766021353), 8f, FontStyle.Bold);
		this.dynamicTableLabel.Text = StringLookup.GetString(-766053298);
		this.dynamicTableLabel.AutoSize = true;
		this.dynamicTableLabel.BackColor = Color.Transparent;
		this.ContentPanel.Controls.Add(this.dynamicTableLabel);

		this.channelLabel = new Label();
		this.channelLabel.Visible = false;
		this.channelLabel.Font = new Font(StringLookup.GetString(-766021353), 8f);
		this.channelLabel.Text = StringLookup.GetString(-766053292);
		this.channelLabel.AutoSize = true;
		this.channelLabel.BackColor = Color.Transparent;
		this.ContentPanel.Controls.Add(this.channelLabel);

		// A change in the selected channel is written into the dynamic table's channel index.
		this.channelSelector = new ChannelSelector(this.RealtimeData, true);
		this.channelSelector.Visible = false;
		this.channelSelector.Font = new Font(StringLookup.GetString(-766021353), 8f);
		this.channelSelector.AddValueChanged(this.OnChannelSelected);
		this.ContentPanel.Controls.Add(this.channelSelector);

		// This button is created and placed, but every branch of RefreshLayout keeps it hidden.
		this.actionButton = new BoldTextControl();
		this.actionButton.Visible = false;
		this.actionButton.Text = StringLookup.GetString(-766053253);
		this.actionButton.Width = ScaleManager.ScaleInt(120);
		this.actionButton.Height = ScaleManager.ScaleInt(22);
		this.ContentPanel.Controls.Add(this.actionButton);

		this.importButton = new BoldTextControl();
		this.importButton.Visible = false;
		this.importButton.Text = StringLookup.GetString(-766053372);
		this.importButton.Width = ScaleManager.ScaleInt(120);
		this.importButton.Height = ScaleManager.ScaleInt(22);
		this.importButton.Click += new EventHandler(this.OnImportClick);
		this.ContentPanel.Controls.Add(this.importButton);

		// A change to the setting only repaints the graph. Layout changes come through the
		// data-changed handlers wired below.
		this.CurrentSetting.SettingChanged += new EventHandler((object sender, EventArgs args) =>
		{
			this.tableGraph.Invalidate();
		});

		// Both views are refreshed before the first layout so their row counts and column widths
		// are current when RefreshLayout measures them.
		this.ReadingsPanel.RefreshView();
		this.SettingsGrid.CommitSettings();

		// The ancestors are looked up here, not in the constructor, because the control has a
		// parent only once it is loaded.
		this.projectControl = this.FindProject(this);
		this.scrollPanel = this.FindPanel(this);

		// RefreshLayout starts the resize timer before its Tick handler is attached a few lines
		// below. The tick is raised only later from the message loop, so the first tick still
		// reaches FitToParent.
		this.RefreshLayout();

		// The parent size is watched only when the form is a main.Main. Removing the handler
		// before adding it keeps a reload from subscribing twice.
		if (this.ParentForm is main.Main)
		{
			this.Parent.SizeChanged -= new EventHandler(this.OnParentSizeChanged);
			this.Parent.SizeChanged += new EventHandler(this.OnParentSizeChanged);
		}

		this.resizeTimer.Interval = 100;
		this.resizeTimer.Tick += new EventHandler(this.OnResizeTimerTick);

		// The handlers below are added each time CreateControls runs. Dispose removes only the
		// realtime and project subscriptions.
		this.projectControl.SizeChanged += new EventHandler(this.OnProjectSizeChanged);

		this.SettingsGrid.AddDataChangedHandler(new EventHandler(this.OnGridDataChanged));
		this.ReadingsPanel.AddChangedHandler(new EventHandler(this.OnReadingsDataChanged));
		this.RealtimeData.ItemAvailabilityUpdateEvent += new EventHandler(this.OnItemAvailabilityChanged);
		this.CurrentSetting.DynamicTable.AddChangedHandler(new EventHandler(this.OnDynamicTableChanged));
	}

	/// <summary>
	/// The selector's index is written straight into the dynamic table's channel index.
	/// </summary>
	private void OnChannelSelected(object sender, EventArgs args)
	{
		this.CurrentSetting.DynamicTable.SetChannelIndex(this.channelSelector.GetIndex());
	}

	/// <summary>
	/// Shows a hover tooltip at the row caption, describing the realtime channel the grid uses for
	/// its row selection. Nothing is shown when CreateChannelTooltip returns null.
	/// </summary>
	private void OnRowAxisMouseEnter(object sender, EventArgs args)
	{
		HoverTooltip.ShowIfEnabled(this, this.rowAxisLabel.Location, this.CreateChannelTooltip(this.SettingsGrid.GetRowSelection()), null);
	}

	private void OnAxisMouseLeave(object sender, EventArgs args)
	{
		HoverTooltip.HideFor(this);
	}

	private void OnColumnAxisMouseEnter(object sender, EventArgs args)
	{
		HoverTooltip.ShowIfEnabled(this, this.columnAxisLabel.Location, this.CreateChannelTooltip(this.SettingsGrid.GetColumnSelection()), null);
	}

	/// <summary>
	/// The index is a realtime channel index. Returns null when the channel does not exist or its
	/// text ends up empty. The text comes from the parameter store's RTValue entry. If the
	/// parameter has two or more value labels, they are joined and appended. A null stored text
	/// concatenates as empty, so a channel with no stored text still gets a tooltip when it has at
	/// least two value labels. A single value label is never appended.
	/// </summary>
	private MenuEntry CreateChannelTooltip(int index)
	{
		EcuParameter parameter = this.RealtimeData?[index];

		if (parameter == null)
		{
			return null;
		}

		string label;
		ParameterStore.GetInstance().TryGetTextByKey(index, ParameterStore.ParameterCategory.RTValue, out label);
		string[] array = parameter.GetValueLabels();

		if (array.Length > 1)
		{
			label = label + StringLookup.GetString(-765987981) + string.Join(StringLookup.GetString(-766035404), array);
		}

		if (string.IsNullOrEmpty(label))
		{
			return null;
		}
		else
		{
			MenuEntry result = new MenuEntry();
			result.SetPrimaryText(parameter.GetFullLabel());
			result.SetSecondaryText(label);
			return result;
		}
	}

	/// <summary>
	/// Calling Stop before Start restarts the 100 ms interval, so a burst of resize events leads to
	/// one FitToParent 100 ms after the last event.
	/// </summary>
	private void OnParentSizeChanged(object sender, EventArgs args)
	{
		this.resizeTimer.Stop();
		this.resizeTimer.Start();
	}

	/// <summary>
	/// The target width keeps the same margin on both sides. For example, with a parent 800 wide
	/// and Location.X 10, the width is 780, or 763 when the scroll panel shows its vertical
	/// scrollbar. RefreshLayout runs only when the width actually changes. This ends the cycle:
	/// RefreshLayout restarts the timer, and on the next tick the width already matches.
	/// </summary>
	private void FitToParent()
	{
		var parentWidth = this.Parent.Width - (this.Location.X * 2);

		if (this.scrollPanel.VerticalScroll.Visible)
		{
			parentWidth -= 17;
		}

		if (this.Width != parentWidth)
		{
			this.Width = parentWidth;
			this.RefreshLayout();
		}
	}

	private void OnImportClick(object sender, EventArgs args)
	{
		ImportNamedSettings(this.SettingsHandler, this.CurrentSetting.Name);
	}

	/// <summary>
	/// Imports one named setting from the handler's default settings file, chosen by its isGEN2
	/// flag, by passing a list that holds only that name.
	/// </summary>
	public static void ImportNamedSettings(ECUSettingsHandler handler, string name)
	{
		List<string> names = new List<string>()
		{
			name
		};

		handler.ImportNamedSettingsFromFile(ECUSettingsHandler.GetDefaultFilePath(handler.isGEN2), names);
	}

	/// <summary>
	/// Pushes a range selected in the chart into the grid, mirroring the grid-to-chart handler
	/// wired in CreateControls.
	/// </summary>
	private void OnChartSelectionChanged(object sender, SelectionEventArgs args)
	{
		if (this.SettingsGrid != null)
		{
			this.SettingsGrid.SetSelectedRangeFromValue(args.GetTarget());
		}
	}

	/// <summary>
	/// These two handlers keep colours in step: a change in the grid refreshes the chart view, and
	/// a change in the chart refreshes the grid colours. The chart handler is wired only in
	/// EnsureChart.
	/// </summary>
	private void OnGridColorsChanged(object sender, EventArgs args)
	{
		if (this.chartControl != null)
		{
			this.chartControl.RefreshChartView();
		}
	}

	private void OnChartColorsChanged(object sender, EventArgs args)
	{
		if (this.SettingsGrid != null)
		{
			this.SettingsGrid.RefreshColors();
		}
	}

	private void OnBothClick(object sender, EventArgs args)
	{
		this.CurrentMode = SettingsDisplayControl.DisplayMode.TableAndChart;
		this.RefreshLayout();
	}

	private void OnChartClick(object sender, EventArgs args)
	{
		this.CurrentMode = SettingsDisplayControl.DisplayMode.Chart;
		this.RefreshLayout();
	}

	private void OnTableClick(object sender, EventArgs args)
	{
		this.CurrentMode = SettingsDisplayControl.DisplayMode.Table;
		this.RefreshLayout();
	}

	/// <summary>
	/// Only the plain D key is handled, because keyData includes modifier flags and Shift+D does
	/// not match. It works only for two-dimensional settings. Any mode that includes the chart
	/// switches to Table, and any other mode switches to Chart, so the key never selects
	/// TableAndChart. It returns true so the key is not passed on.
	/// </summary>
	protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
	{
		if (keyData == Keys.D && this.HasTwoDimensions())
		{
			if (this.CurrentMode == SettingsDisplayControl.DisplayMode.TableAndChart || this.CurrentMode == SettingsDisplayControl.DisplayMode.Chart)
			{
				this.CurrentMode = SettingsDisplayControl.DisplayMode.Table;
			}
			else
			{
				this.CurrentMode = SettingsDisplayControl.DisplayMode.Chart;
			}

			this.RefreshLayout();

			return true;
		}

		return base.ProcessCmdKey(ref msg, keyData);
	}

	/// <summary>
	/// Creates the chart on first use and returns true only on that call. The new chart copies the
	/// grid's selected range and validity so that it opens matching the grid. RefreshLayout calls
	/// this whenever the Chart bit is set and ignores the result.
	/// </summary>
	private bool EnsureChart()
	{
		bool created = false;

		if (this.chartControl != null)
		{
			return created;
		}

		this.chartControl = new TableChartControl();
		this.chartControl.AttachRealtimeData(this.RealtimeData);
		this.chartControl.AttachEcuConnection(this.DataSource);
		this.chartControl.SetDataProvider(this.ConfigSource);
		this.chartControl.SetEcuSetting(this.CurrentSetting);
		this.chartControl.SetShowUnits(true);
		this.chartControl.SetShowDelta(false);
		this.chartControl.add_TableIndexChanged(new EventHandler<IndexChangedEventArgs>(this.OnTableDataChanged));
		this.chartControl.add_SelectionRangeChanged(new EventHandler<SelectionEventArgs>(this.OnChartSelectionChanged));
		this.chartControl.AddColorsChangedHandler(new EventHandler<EventArgs>(this.OnChartColorsChanged));
		this.chartControl.RestoreSelection(this.SettingsGrid.selectedRange);
		this.chartControl.SetShowStatus(this.SettingsGrid.GetSelectionRegionValid());
		this.ContentPanel.Controls.Add(this.chartControl);
		created = true;
		return created;
	}

	public string GetTitleText()
	{
		return this.titleText;
	}

	public void SetTitleText(string value)
	{
		this.titleText = value;
	}

	public string GetHintText()
	{
		return this.hintText;
	}

	public void SetHintText(string value)
	{
		this.hintText = value;
	}

	public string GetLeftText()
	{
		return this.leftText;
	}

	public void SetLeftText(string value)
	{
		this.leftText = value;
	}

	public string GetRightText()
	{
		return this.rightText;
	}

	public void SetRightText(string value)
	{
		this.rightText = value;
	}

	public bool GetTableFocused()
	{
		return this.tableFocused;
	}

	public void SetTableFocused(bool value)
	{
		this.tableFocused = value;
	}

	/// <summary>
	/// True only when both the row and column axes have more than one point. For example, a 16×1
	/// table gives false, so the mode buttons are hidden and the D key is ignored.
	/// </summary>
	private bool HasTwoDimensions()
	{
		return this.CurrentSetting.DynamicTable.GetRowAxis().GetCount() > 1 &&
			   this.CurrentSetting.DynamicTable.GetColumnAxis().GetCount() > 1;
	}

	/// <summary>
	/// Chart-only mode focuses the chart if it exists. Every other mode focuses the graph and then
	/// the grid, so the grid ends up with focus. Nothing happens unless tableFocused is set.
	/// </summary>
	public void UpdateFocus()
	{
		if ((this.CurrentMode & SettingsDisplayControl.DisplayMode.Chart) == SettingsDisplayControl.DisplayMode.Chart && (this.CurrentMode & SettingsDisplayControl.DisplayMode.Table) != SettingsDisplayControl.DisplayMode.Table && this.chartControl != null)
		{
			if (this.GetTableFocused())
			{
				this.chartControl.Focus();
			}
		}
		else if (this.GetTableFocused())
		{
			this.tableGraph.Focus();
			this.SettingsGrid.Focus();
		}
	}

	/// <summary>
	/// Rebuilds the whole layout from CurrentMode and the setting's axes. Caption labels are
	/// disposed and re-created on every call. The variable bottom tracks the lowest placed element
	/// and finally sets the control's height. It can be called before Load and then returns after
	/// the log line.
	/// </summary>
	public void RefreshLayout()
	{
		Console.WriteLine(StringLookup.GetString(-766053329) + this.Name);

		if (this.ContentPanel == null)
		{
			return;
		}

		// helpLabel and selectorCaptionLabel are never given a font of their own, so their Font is
		// the one inherited from the panel and must not be disposed. The other captions each
		// receive a new Font, which is disposed along with them.
		this.RemoveCaption(this.titleLabel, true);
		this.RemoveCaption(this.rowAxisLabel, true);
		this.RemoveCaption(this.columnAxisLabel, true);
		this.RemoveCaption(this.selectorAxisLabel, true);
		this.RemoveCaption(this.helpLabel, false);
		this.RemoveCaption(this.selectorCaptionLabel, false);
		this.RemoveCaption(this.columnApplyLabel, true);
		this.RemoveCaption(this.rowApplyLabel, true);
		this.RemoveCaption(this.selectorApplyLabel, true);

		this.ContentPanel.Text = this.Name;

		// None is turned into Table before the axis checks. The dynamic-table branch below sets
		// None again.
		if (this.CurrentMode == SettingsDisplayControl.DisplayMode.None)
		{
			this.CurrentMode = SettingsDisplayControl.DisplayMode.Table;
		}

		// The buttons are right-aligned from the panel's right edge. At scale 1 the table button
		// spans 135 to 105 from the edge, the chart button 100 to 70, and the both button 65 to
		// 10.
		if (this.HasTwoDimensions())
		{
			this.tableButton.Visible = true;
			this.tableButton.Top = ScaleManager.ScaleInt(10);
			this.tableButton.Left = this.ContentPanel.Width - ScaleManager.ScaleInt(135);

			this.chartButton.Visible = true;
			this.chartButton.Top = ScaleManager.ScaleInt(10);
			this.chartButton.Left = this.ContentPanel.Width - ScaleManager.ScaleInt(100);

			this.bothButton.Visible = true;
			this.bothButton.Top = ScaleManager.ScaleInt(10);
			this.bothButton.Left = this.ContentPanel.Width - ScaleManager.ScaleInt(65);

			// Only the button that matches the current mode is drawn in bold.
			this.tableButton.SetBoldText(this.CurrentMode == SettingsDisplayControl.DisplayMode.Table);
			this.chartButton.SetBoldText(this.CurrentMode == SettingsDisplayControl.DisplayMode.Chart);
			this.bothButton.SetBoldText(this.CurrentMode == SettingsDisplayControl.DisplayMode.TableAndChart);
		}
		else
		{
			this.tableButton.Visible = false;
			this.chartButton.Visible = false;
			this.bothButton.Visible = false;
			// A setting with a single row or column can only be shown as a table.
			this.CurrentMode = SettingsDisplayControl.DisplayMode.Table;
		}

		int bottom = 0;

		// For dynamic tables the mode becomes None, so neither the table section nor the chart
		// section below runs. Only the label, channel selector and import button row is laid out,
		// and bottom is set to 40 scaled.
		if (this.CurrentSetting.DynamicTable.IsDynamic())
		{
			this.tableButton.Visible = false;
			this.chartButton.Visible = false;
			this.bothButton.Visible = false;
			this.CurrentMode = SettingsDisplayControl.DisplayMode.None;

			int selectorOffset = 0;

			if (this.CurrentSetting.DynamicTable.HasChannelSelection())
			{
				// This shift moves the import and action buttons right, past the channel selector.
				// It is added after scaling, so at scale 1 the import button sits at 120 + 260 =
				// 380.
				selectorOffset = 0x104;
			}

			this.dynamicTableLabel.Top = ScaleManager.ScaleInt(30);
			this.channelLabel.Top = ScaleManager.ScaleInt(30);
			this.channelSelector.Top = ScaleManager.ScaleInt(0x1B);
			this.actionButton.Top = ScaleManager.ScaleInt(25);
			this.importButton.Top = ScaleManager.ScaleInt(25);
			this.dynamicTableLabel.Left = ScaleManager.ScaleInt(20);
			this.channelLabel.Left = ScaleManager.ScaleInt(20);
			this.channelSelector.Left = ScaleManager.ScaleInt(0x78);
			this.importButton.Left = ScaleManager.ScaleInt(0x78) + selectorOffset;
			this.actionButton.Left = ScaleManager.ScaleInt(0xFA) + selectorOffset;
			bottom = ScaleManager.ScaleInt(0x28);

			// With channel selection, the channel label and selector are shown and the selector is
			// synced to the table's stored index. Without it, the static label is shown instead.
			// The import button is visible in both cases.
			if (this.CurrentSetting.DynamicTable.HasChannelSelection())
			{
				this.channelLabel.Visible = true;
				this.channelSelector.Visible = true;
				this.dynamicTableLabel.Visible = false;
				this.actionButton.Visible = false;
				this.importButton.Visible = true;
				this.channelSelector.SetSelectedIndex(this.CurrentSetting.DynamicTable.GetChannelIndex());
			}
			else
			{
				this.channelLabel.Visible = false;
				this.channelSelector.Visible = false;
				this.dynamicTableLabel.Visible = true;
				this.actionButton.Visible = false;
				this.importButton.Visible = true;
			}
		}
		else
		{
			this.channelLabel.Visible = false;
			this.channelSelector.Visible = false;
			this.dynamicTableLabel.Visible = false;
			this.actionButton.Visible = false;
			this.importButton.Visible = false;
		}

		// The hint, left and right texts are rebuilt from the channel's full label and unit only
		// when the channel exists. Otherwise each keeps its previous value.
		if ((this.CurrentMode & SettingsDisplayControl.DisplayMode.Table) == SettingsDisplayControl.DisplayMode.Table)
		{
			if (this.RealtimeData[this.SettingsGrid.GetRowSelection()] != null)
			{
				this.SetHintText(this.RealtimeData[this.SettingsGrid.GetRowSelection()].GetFullLabel() + StringLookup.GetString(-765987775) + this.RealtimeData[this.SettingsGrid.GetRowSelection()].GetUnitLabel() + StringLookup.GetString(-766025061));
			}

			if (this.RealtimeData[this.SettingsGrid.GetColumnSelection()] != null)
			{
				this.SetLeftText(this.RealtimeData[this.SettingsGrid.GetColumnSelection()].GetFullLabel() + StringLookup.GetString(-765987775) + this.RealtimeData[this.SettingsGrid.GetColumnSelection()].GetUnitLabel() + StringLookup.GetString(-766025061));
			}

			if (this.RealtimeData[this.CurrentSetting.DynamicTable.GetSelectorAxis().GetChannel()] != null)
			{
				this.SetRightText(this.RealtimeData[this.CurrentSetting.DynamicTable.GetSelectorAxis().GetChannel()].GetFullLabel() + StringLookup.GetString(-765987775) + this.RealtimeData[this.CurrentSetting.DynamicTable.GetSelectorAxis().GetChannel()].GetUnitLabel() + StringLookup.GetString(-766025061));
			}

			// The grid is always placed at (35, 30) scaled, and the captions below are placed
			// relative to its bounds.
			this.SettingsGrid.Top = ScaleManager.ScaleInt(30);
			this.SettingsGrid.Left = ScaleManager.ScaleInt(35);
			this.SettingsGrid.Visible = true;
			// The grid is as wide as its columns plus 2 scaled, capped by the control width minus
			// 50, or minus 130 when several tables leave room for the readings panel. For example,
			// ten 40-pixel columns in a 1000-wide control give min(402, 950) = 402.
			int columnsWidth = 0;

			for (int i = 0; i < this.SettingsGrid.Columns.Count; i++)
			{
				columnsWidth += this.SettingsGrid.Columns.GetWidth(i);
			}

			int width = this.Width - ScaleManager.ScaleInt(50);

			if (this.SettingsGrid.HasMultipleTables())
			{
				width = this.Width - ScaleManager.ScaleInt(130);
			}

			this.SettingsGrid.Width = Math.Min(columnsWidth + ScaleManager.ScaleInt(2), width);
			// The height runs to the bottom of the last row, plus 2 scaled, plus the horizontal
			// scrollbar, so the last row is not hidden under the scrollbar.
			this.SettingsGrid.Height = this.SettingsGrid.Rows.GetBottom(this.SettingsGrid.Rows.Count - 1) + ScaleManager.ScaleInt(2) + this.SettingsGrid.HScrollBar.Height;

			// The readings panel sits to the right of the grid, 16 scaled lower. It and the panel
			// shadow appear only when the grid has several tables.
			this.ReadingsPanel.Top = this.SettingsGrid.Top + ScaleManager.ScaleInt(16);
			this.ReadingsPanel.Left = this.SettingsGrid.Right + ScaleManager.ScaleInt(14);
			this.ReadingsPanel.Visible = this.SettingsGrid.HasMultipleTables();

			this.ContentPanel.ShowShadow = this.SettingsGrid.HasMultipleTables();
			this.ContentPanel.InnerBounds = new Rectangle(this.ReadingsPanel.Left, this.ReadingsPanel.Top, this.ReadingsPanel.Width, this.ReadingsPanel.Height);
			this.ContentPanel.PanelBounds = new Rectangle(this.SettingsGrid.Left, this.SettingsGrid.Top, this.SettingsGrid.Width, this.SettingsGrid.Height);

			// A new help icon is created on each layout. A tooltip is attached only when the
			// setting has a name, and the icon's visibility follows its Enabled state.
			this.helpLabel = new HelpLabel();
			this.helpLabel.Width = ScaleManager.ScaleInt(15);
			this.helpLabel.BackColor = Color.Transparent;

			if (this.SettingsGrid.GetCurrentSetting().Name != string.Empty)
			{
				LocalizationManager.AttachTooltip(this.helpLabel, this.SettingsGrid.GetCurrentSetting().Name, this.Name);
			}

			this.helpLabel.Top = ScaleManager.ScaleInt(12);
			this.helpLabel.Left = ScaleManager.ScaleInt(12);
			this.helpLabel.Visible = this.helpLabel.Enabled;
			this.ContentPanel.Controls.Add(this.helpLabel);

			// The title is centred over the grid and then shifted right by 100 scaled. The extra
			// 40 added to its measured width is not scaled.
			this.titleLabel = new Label();
			this.titleLabel.Font = new Font(StringLookup.GetString(-766021353), 8f);
			this.titleLabel.Text = UnitSettings.ReplaceUnitPlaceholders(this.GetTitleText());
			this.titleLabel.Width = TextRenderer.MeasureText(this.titleLabel.Text, this.titleLabel.Font).Width + 40;
			this.titleLabel.Height = ScaleManager.ScaleInt(14);
			this.titleLabel.BackColor = Color.Transparent;
			this.titleLabel.Top = this.SettingsGrid.Top - ScaleManager.ScaleInt(15);
			this.titleLabel.Left = (ScaleManager.ScaleInt(35) + (this.SettingsGrid.Width / 2)) - (this.titleLabel.Width / 2) + ScaleManager.ScaleInt(100);
			this.titleLabel.Visible = true;
			this.ContentPanel.Controls.Add(this.titleLabel);

			// If any axis is additive or multiplicative, grey apply labels are added next to the
			// captions, and the column caption moves 10 scaled further left to make room.
			bool tinyApplyCmds = false;

			if (this.CurrentSetting.DynamicTable.IsRowAdditive() ||
				this.CurrentSetting.DynamicTable.IsColumnAdditive() ||
				this.CurrentSetting.DynamicTable.IsSelectorAdditive() ||
				this.CurrentSetting.DynamicTable.IsRowMultiplicative() ||
				this.CurrentSetting.DynamicTable.IsColumnMultiplicative() ||
				this.CurrentSetting.DynamicTable.IsSelectorMultiplicative())
			{
				tinyApplyCmds = true;
			}

			// The row caption is added only when there is hint text and more than one grid row. It
			// is centred under the grid and drops 6 scaled lower when several tables are shown.
			if (this.GetHintText() != string.Empty && this.SettingsGrid.GetRowCount() > 1)
			{
				int rowOffset = 0;

				if (this.SettingsGrid.HasMultipleTables())
				{
					rowOffset = ScaleManager.ScaleInt(6);
				}

				this.rowAxisLabel = new Label();
				this.rowAxisLabel.MouseEnter += new EventHandler(this.OnRowAxisMouseEnter);
				this.rowAxisLabel.MouseLeave += new EventHandler(this.OnAxisMouseLeave);
				this.rowAxisLabel.Font = new Font(StringLookup.GetString(-766021353), 8f);
				this.rowAxisLabel.Text = this.GetHintText();
				this.rowAxisLabel.TextAlign = ContentAlignment.TopCenter;
				this.rowAxisLabel.Width = TextRenderer.MeasureText(this.rowAxisLabel.Text, this.rowAxisLabel.Font).Width + ScaleManager.ScaleInt(10);
				this.rowAxisLabel.BackColor = Color.Transparent;
				this.rowAxisLabel.Top = this.SettingsGrid.Bottom + ScaleManager.ScaleInt(5) + rowOffset;
				this.rowAxisLabel.Left = (ScaleManager.ScaleInt(35) + this.SettingsGrid.Width / 2) - this.rowAxisLabel.Width / 2;
				this.rowAxisLabel.Visible = true;
				this.ContentPanel.Controls.Add(this.rowAxisLabel);

				if (tinyApplyCmds)
				{
					this.rowApplyLabel = new Label();
					this.rowApplyLabel.Font = new Font(StringLookup.GetString(-766021353), 8f);
					this.rowApplyLabel.ForeColor = Color.LightGray;

					// The flag may have been set by another axis, so the row label falls back to
					// the third text when this axis is neither additive nor multiplicative.
					if (this.CurrentSetting.DynamicTable.IsRowAdditive())
					{
						this.rowApplyLabel.Text = StringLookup.GetString(-766053324);
					}
					else if (this.CurrentSetting.DynamicTable.IsRowMultiplicative())
					{
						this.rowApplyLabel.Text = StringLookup.GetString(-766053178);
					}
					else
					{
						this.rowApplyLabel.Text = StringLookup.GetString(-766053139);
					}

					this.rowApplyLabel.TextAlign = ContentAlignment.TopCenter;
					this.rowApplyLabel.Width = TextRenderer.MeasureText(this.rowApplyLabel.Text, this.rowApplyLabel.Font).Width + ScaleManager.ScaleInt(10);
					this.rowApplyLabel.BackColor = Color.Transparent;
					// The apply label drops by 60% of the caption offset, truncated. At scale 1 an
					// offset of 6 gives (int)3.6 = 3.
					this.rowApplyLabel.Top = this.SettingsGrid.Bottom + ScaleManager.ScaleInt(3) + (int)(rowOffset * 0.6);
					this.rowApplyLabel.Left = ScaleManager.ScaleInt(70);
					this.rowApplyLabel.Visible = true;
					this.ContentPanel.Controls.Add(this.rowApplyLabel);
				}
			}

			// The column caption is drawn bottom to top, so its measured text width becomes the
			// label height and its text height becomes the label width. If the text is longer than
			// the grid's height minus 5, a line break is inserted at the middle of the string, the
			// text is measured again, and the label moves 4 scaled to the right. For example, text
			// measuring 250 beside a grid 200 high gets split.
			if (this.GetLeftText() != string.Empty && this.SettingsGrid.GetColumnCount() > 1)
			{
				this.columnAxisLabel = new VerticalLabel();
				this.columnAxisLabel.MouseEnter += new EventHandler(this.OnColumnAxisMouseEnter);
				this.columnAxisLabel.MouseLeave += new EventHandler(this.OnAxisMouseLeave);
				this.columnAxisLabel.Font = new Font(StringLookup.GetString(-766021353), 8f);
				this.columnAxisLabel.Text = this.GetLeftText();
				this.columnAxisLabel.TextOrigin = CaptionAlignment.BottomToTop;
				Size size = TextRenderer.MeasureText(this.columnAxisLabel.Text, this.columnAxisLabel.Font);
				int columnOffset = 0;

				if (size.Width > this.SettingsGrid.Height - 5)
				{
					this.columnAxisLabel.Text = this.GetLeftText().Insert(this.GetLeftText().Length / 2, StringLookup.GetString(-765988582) + Environment.NewLine);
					size = TextRenderer.MeasureText(this.columnAxisLabel.Text, this.columnAxisLabel.Font);
					columnOffset = ScaleManager.ScaleInt(4);
				}

				this.columnAxisLabel.Height = size.Width + 26;
				this.columnAxisLabel.Visible = true;
				// Centred vertically on the grid, to its left.
				this.columnAxisLabel.Top = this.SettingsGrid.Top + this.SettingsGrid.Height / 2 - this.columnAxisLabel.Height / 2;
				this.columnAxisLabel.Left = this.SettingsGrid.Left - size.Height - ScaleManager.ScaleInt(6) - (tinyApplyCmds ? ScaleManager.ScaleInt(10) : 0) + columnOffset;
				this.columnAxisLabel.Width = size.Height;
				this.ContentPanel.Controls.Add(this.columnAxisLabel);

				if (tinyApplyCmds)
				{
					this.columnApplyLabel = new VerticalLabel();
					this.columnApplyLabel.Font = new Font(StringLookup.GetString(-766021353), 8f);
					this.columnApplyLabel.ForeColor = Color.LightGray;

					if (this.CurrentSetting.DynamicTable.IsColumnAdditive())
					{
						this.columnApplyLabel.Text = StringLookup.GetString(-766053324);
					}
					else if (this.CurrentSetting.DynamicTable.IsColumnMultiplicative())
					{
						this.columnApplyLabel.Text = StringLookup.GetString(-766053178);
					}
					else
					{
						this.columnApplyLabel.Text = StringLookup.GetString(-766053139);
					}

					this.columnApplyLabel.TextOrigin = CaptionAlignment.BottomToTop;
					size = TextRenderer.MeasureText(this.columnApplyLabel.Text, this.columnApplyLabel.Font);
					this.columnApplyLabel.Height = size.Width;

					this.columnApplyLabel.Visible = true;
					// Placed near the grid's bottom, just left of the grid edge.
					this.columnApplyLabel.Top = this.SettingsGrid.Bottom - this.columnApplyLabel.Height - 25;
					this.columnApplyLabel.Left = this.SettingsGrid.Left - size.Height - 3;

					this.ContentPanel.Controls.Add(this.columnApplyLabel);
				}
			}

			// The selector caption and its apply and heading labels are always created when there
			// is right text. Their visibility follows HasMultipleTables, matching the readings
			// panel.
			if (this.GetRightText() != string.Empty)
			{
				this.selectorAxisLabel = new VerticalLabel();
				this.selectorAxisLabel.Font = new Font(StringLookup.GetString(-766021353), 8f);
				this.selectorAxisLabel.Text = this.GetRightText();
				this.selectorAxisLabel.TextOrigin = CaptionAlignment.BottomToTop;
				Size size = TextRenderer.MeasureText(this.selectorAxisLabel.Text, this.selectorAxisLabel.Font);

				if (size.Width > this.SettingsGrid.Height - 5)
				{
					this.selectorAxisLabel.Text = this.GetRightText().Insert(this.GetRightText().Length / 2, StringLookup.GetString(-765988582) + Environment.NewLine);
					size = TextRenderer.MeasureText(this.selectorAxisLabel.Text, this.selectorAxisLabel.Font);
				}

				this.selectorAxisLabel.Height = size.Width + ScaleManager.ScaleInt(26);
				this.selectorAxisLabel.Visible = this.SettingsGrid.HasMultipleTables();
				this.selectorAxisLabel.Top = this.ReadingsPanel.Top;
				this.selectorAxisLabel.Left = this.ReadingsPanel.Right + 5;
				this.ContentPanel.Controls.Add(this.selectorAxisLabel);

				if (tinyApplyCmds)
				{
					this.selectorApplyLabel = new Label();
					this.selectorApplyLabel.Font = new Font(StringLookup.GetString(-766021353), 8f);
					this.selectorApplyLabel.ForeColor = Color.LightGray;

					if (this.CurrentSetting.DynamicTable.IsSelectorAdditive())
					{
						this.selectorApplyLabel.Text = StringLookup.GetString(-766053134);
					}
					else if (this.CurrentSetting.DynamicTable.IsSelectorMultiplicative())
					{
						this.selectorApplyLabel.Text = StringLookup.GetString(-766053243);
					}
					else
					{
						this.selectorApplyLabel.Text = StringLookup.GetString(-766053203);
					}

					this.selectorApplyLabel.TextAlign = ContentAlignment.TopCenter;
					this.selectorApplyLabel.Width = TextRenderer.MeasureText(this.selectorApplyLabel.Text, this.selectorApplyLabel.Font).Width + 10;
					this.selectorApplyLabel.BackColor = Color.Transparent;
					this.selectorApplyLabel.Top = this.ReadingsPanel.Bottom + 1;
					this.selectorApplyLabel.Left = this.ReadingsPanel.Left - 5;
					this.selectorApplyLabel.Visible = this.SettingsGrid.HasMultipleTables();
					this.ContentPanel.Controls.Add(this.selectorApplyLabel);
				}

				this.selectorCaptionLabel = new Label();
				this.selectorCaptionLabel.Text = StringLookup.GetString(-766053195);
				this.selectorCaptionLabel.BackColor = Color.Transparent;
				this.selectorCaptionLabel.Top = this.ReadingsPanel.Top - ScaleManager.ScaleInt(14);
				this.selectorCaptionLabel.Left = this.ReadingsPanel.Left - ScaleManager.ScaleInt(2);
				this.selectorCaptionLabel.Visible = this.SettingsGrid.HasMultipleTables();
				this.ContentPanel.Controls.Add(this.selectorCaptionLabel);
			}

			// The lowest point is whichever is lower, the grid or the visible readings panel.
			if ((this.CurrentMode & SettingsDisplayControl.DisplayMode.Table) == SettingsDisplayControl.DisplayMode.Table)
			{
				bottom = this.SettingsGrid.Bottom;

				if (this.ReadingsPanel.Visible && this.ReadingsPanel.Bottom > bottom)
				{
					bottom = this.ReadingsPanel.Bottom;
				}
			}

			// The graph sits 24 scaled below the table and is at least 500 wide, unscaled. Its
			// height plus 4 scaled is added to bottom.
			if (this.tableGraph.Visible)
			{
				this.tableGraph.Top = bottom + ScaleManager.ScaleInt(24);
				this.tableGraph.Left = ScaleManager.ScaleInt(10);
				this.tableGraph.Width = Math.Max(this.SettingsGrid.Width - this.tableGraph.Left + this.SettingsGrid.Left, 500);
				this.tableGraph.Invalidate();
				bottom = bottom + this.tableGraph.Height + ScaleManager.ScaleInt(4);
			}
		}
		else
		{
			// Without the Table bit, the grid, graph and readings panel are all hidden and the
			// shadow is turned off.
			this.ContentPanel.ShowShadow = false;
			this.SettingsGrid.Visible = false;
			this.tableGraph.Visible = false;
			this.ReadingsPanel.Visible = false;
		}

		// The chart goes 30 scaled below the table content. With more than 16 columns it gets 26
		// pixels per column, capped at 700: 20 columns give 520, and 30 columns give 780, capped
		// to 700. Otherwise it is 450 scaled high.
		if ((this.CurrentMode & SettingsDisplayControl.DisplayMode.Chart) == SettingsDisplayControl.DisplayMode.Chart)
		{
			this.EnsureChart();
			this.chartControl.Top = bottom + ScaleManager.ScaleInt(30);
			this.chartControl.Left = ScaleManager.ScaleInt(10);
			this.chartControl.Visible = true;
			this.chartControl.Width = this.ContentPanel.Width - ScaleManager.ScaleInt(20);

			if (this.CurrentSetting.DynamicTable.GetColumnAxis().GetCount() > 16)
			{
				this.chartControl.Height = Math.Min(26 * this.CurrentSetting.DynamicTable.GetColumnAxis().GetCount(), 700);
			}
			else
			{
				this.chartControl.Height = ScaleManager.ScaleInt(450);
			}

			bottom = bottom + this.chartControl.Height + ScaleManager.ScaleInt(10);
		}
		else if (this.chartControl != null)
		{
			// The chart is hidden, not disposed, so its state survives a switch back to a chart
			// mode.
			this.chartControl.Visible = false;
		}

		// Focus is set only after visibility is final, so a hidden control is not the one given
		// focus.
		this.UpdateFocus();

		if (this.SettingsGrid.HasMultipleTables())
		{
			this.Height = bottom + ScaleManager.ScaleInt(34);
		}
		else
		{
			this.Height = bottom + ScaleManager.ScaleInt(34);
		}

		// The resize timer is restarted here as well, so every layout is followed by a width fit
		// after 100 ms.
		this.resizeTimer.Stop();
		this.resizeTimer.Start();
	}

	/// <summary>
	/// Runs when a row is chosen in the readings panel. Nothing happens without a selection.
	/// Otherwise the grid switches to that table and the graph and chart follow.
	/// </summary>
	public void OnReadingsChanged(object sender, EventArgs args)
	{
		if (this.ReadingsPanel.HasSelection)
		{
			this.SettingsGrid.SetSelectedTableIndex(this.ReadingsPanel.SelectedIndex);
			this.SettingsGrid.RefreshTableSettings();
			this.tableGraph.Invalidate();

			if (this.chartControl != null)
			{
				this.chartControl.SelectTable(this.SettingsGrid.GetSelectedTableIndex());
			}
		}
	}

	/// <summary>
	/// Subscribed only in EnsureChart, so the chart exists when this runs. The chart's selected
	/// table is copied into the grid and the readings panel, and the graph is repainted.
	/// </summary>
	public void OnTableDataChanged(object sender, EventArgs args)
	{
		this.SettingsGrid.SetSelectedTableIndex(this.chartControl.GetSelectedTable());
		this.SettingsGrid.RefreshTableSettings();
		this.ReadingsPanel.SelectRow(this.chartControl.GetSelectedTable());
		this.tableGraph.Invalidate();
	}

	/// <summary>
	/// The graph's visibility follows the grid's pendingDrag flag. A full layout runs only when the
	/// visibility changes, because showing the graph adds height. Otherwise a visible graph is just
	/// repainted.
	/// </summary>
	public void OnGridVisibilityChanged(object sender, EventArgs args)
	{
		if (this.tableGraph.Visible != this.SettingsGrid.pendingDrag)
		{
			this.tableGraph.Visible = this.SettingsGrid.pendingDrag;
			this.RefreshLayout();
		}
		else if (this.tableGraph.Visible)
		{
			this.tableGraph.Invalidate();
		}
	}

	/// <summary>
	/// The font is captured before the label is disposed. The label is removed from the panel
	/// first, so the panel never holds a disposed child. The field keeps its reference afterwards.
	/// </summary>
	private void RemoveCaption(Control label, bool ownsFont)
	{
		if (label == null)
		{
			return;
		}

		Font font = label.Font;
		this.ContentPanel.Controls.Remove(label);
		label.Dispose();

		if (ownsFont)
		{
			font.Dispose();
		}
	}

	/// <summary>
	/// Removes the handlers from objects that can outlive this control, namely the realtime data
	/// and the project control, so they do not keep it alive or call into it after disposal.
	/// </summary>
	protected override void Dispose(bool disposing)
	{
		if (disposing && this.components != null)
		{
			this.components.Dispose();
		}

		if (disposing)
		{
			this.resizeTimer.Stop();
			this.resizeTimer.Dispose();

			if (this.RealtimeData != null)
			{
				this.RealtimeData.ItemAvailabilityUpdateEvent -= new EventHandler(this.OnItemAvailabilityChanged);
			}

			if (this.projectControl != null)
			{
				this.projectControl.SizeChanged -= new EventHandler(this.OnProjectSizeChanged);
			}
		}

		base.Dispose(disposing);
	}

	/// <summary>
	/// Sets only the name and scaling here. The Load handler gives the control a 1000×1000 starting
	/// size with a transparent background and then builds the children. RefreshLayout later sets
	/// the height and FitToParent sets the width.
	/// </summary>
	private void InitializeComponent()
	{
		this.SuspendLayout();
		this.AutoScaleDimensions = new SizeF(6f, 13f);
		this.AutoScaleMode = AutoScaleMode.Font;
		this.Name = StringLookup.GetString(-766053052);

		Load += new EventHandler((object sender, EventArgs args) =>
		{
			this.Size = new Size(1000, 1000);
			this.BackColor = Color.Transparent;
			this.CreateControls();
		});

		this.ResumeLayout(false);
	}

	/// <summary>
	/// The timer is stopped first so each Start leads to exactly one fit.
	/// </summary>
	private void OnResizeTimerTick(object sender, EventArgs args)
	{
		this.resizeTimer.Stop();
		this.FitToParent();
	}

	private void OnProjectSizeChanged(object sender, EventArgs args)
	{
		this.resizeTimer.Stop();
		this.resizeTimer.Start();
	}

	/// <summary>
	/// Data changes in the grid, the readings panel, realtime channel availability and the dynamic
	/// table each lead to a full layout, because row counts, captions and visibility may change.
	/// </summary>
	private void OnGridDataChanged(object sender, EventArgs args)
	{
		this.RefreshLayout();
	}

	private void OnReadingsDataChanged(object sender, EventArgs args)
	{
		this.RefreshLayout();
	}

	private void OnItemAvailabilityChanged(object sender, EventArgs args)
	{
		this.RefreshLayout();
	}

	/// <summary>
	/// After the layout, a selector axis with a single point puts the chart, if it exists, back on
	/// table 0.
	/// </summary>
	private void OnDynamicTableChanged(object sender, EventArgs args)
	{
		this.RefreshLayout();

		if (this.CurrentSetting.DynamicTable.GetSelectorAxis().GetCount() == 1)
		{
			this.chartControl?.SelectTable(0);
		}
	}
}
