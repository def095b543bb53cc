/*
 * Builds several settings-tree pages and wires change notifications for a large set of ECU
 * settings. The pages are a curve view with buttons and a trackbar, a recorded-data chart, an
 * error grid and a log grid. Each Add...Page method creates a DataPanel, attaches it under the
 * given tree node with AddChildTreeNode, and stores its per-page state in a small nested helper
 * object whose methods become the event handlers. The gauges and dashboard pages build nothing
 * else up front: their layout is created only when the panel requests selection. The error grid is
 * the shared field dataGrid, where AddErrorsPage creates header row 0, AddGridRow appends below it
 * and ClearGridRows removes everything except row 0.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using DevAge.Drawing;
using DevAge.Drawing.VisualElements;
using FenleLin.ECUCom;
using SourceGrid;
using SourceGrid.Cells.Controllers;

public sealed partial class SettingsForm2 : Form
{
	/// <summary>
	/// Tests whether id belongs to a fixed set of 49 distinct integers. The set is rebuilt on every
	/// call, so each call allocates and fills it before the single lookup.
	/// </summary>
	private static bool IsReportedId(int id)
	{
		HashSet<int> hashSet = new HashSet<int>();
		hashSet.Add(112);
		hashSet.Add(235);
		hashSet.Add(232);
		hashSet.Add(153);
		hashSet.Add(155);
		hashSet.Add(231);
		hashSet.Add(156);
		hashSet.Add(233);
		hashSet.Add(234);
		hashSet.Add(237);
		hashSet.Add(158);
		hashSet.Add(162);
		hashSet.Add(150);
		hashSet.Add(114);
		hashSet.Add(163);
		hashSet.Add(164);
		hashSet.Add(111);
		hashSet.Add(100);
		hashSet.Add(145);
		hashSet.Add(146);
		hashSet.Add(147);
		hashSet.Add(110);
		hashSet.Add(151);
		hashSet.Add(152);
		hashSet.Add(115);
		hashSet.Add(116);
		hashSet.Add(103);
		hashSet.Add(236);
		hashSet.Add(117);
		hashSet.Add(118);
		hashSet.Add(144);
		hashSet.Add(120);
		hashSet.Add(228);
		hashSet.Add(161);
		hashSet.Add(225);
		hashSet.Add(227);
		hashSet.Add(222);
		hashSet.Add(223);
		hashSet.Add(167);
		hashSet.Add(226);
		hashSet.Add(220);
		hashSet.Add(221);
		hashSet.Add(224);
		hashSet.Add(229);
		hashSet.Add(230);
		hashSet.Add(126);
		hashSet.Add(119);
		hashSet.Add(210);
		hashSet.Add(211);
		// Any id not added above, including negative values, gives false.
		return hashSet.Contains(id);
	}

	/// <summary>
	/// Collects ECUSetting objects from SettingsHandler using keys assembled from lookup strings.
	/// It then subscribes one shared delegate to every setting's SettingChanged and to the
	/// handler's LoadingCompleted, so a single SettingsSyncHandler instance receives all of these
	/// notifications.
	/// </summary>
	private void SubscribeSettings()
	{
		SettingsForm2.SettingsSyncHandler handler = new SettingsForm2.SettingsSyncHandler();
		handler.Owner = this;
		List<ECUSetting> list = new List<ECUSetting>();
		// 24 groups with four suffixes each add 96 settings. Every key is prefix + separator +
		// 1-based number + suffix.
		for (int i = 0; i < 24; i++)
		{
			// The number in the key is 1-based: i = 0 builds the key containing "1", and i = 23
			// builds the one containing "24".
			int num = i + 1;
			string text = StringLookup.GetString(-766494151);
			list.Add(this.SettingsHandler[text + StringLookup.GetString(-766034436) + num.ToString() + StringLookup.GetString(-766429165)]);
			list.Add(this.SettingsHandler[text + StringLookup.GetString(-766034436) + num.ToString() + StringLookup.GetString(-766349633)]);
			list.Add(this.SettingsHandler[text + StringLookup.GetString(-766034436) + num.ToString() + StringLookup.GetString(-766417900)]);
			list.Add(this.SettingsHandler[text + StringLookup.GetString(-766034436) + num.ToString() + StringLookup.GetString(-766483091)]);
		}
		// Single settings that are not part of any numbered group are added one by one by their
		// fixed keys.
		list.Add(this.SettingsHandler[StringLookup.GetString(-766471327)]);
		list.Add(this.SettingsHandler[StringLookup.GetString(-766471306)]);
		list.Add(this.SettingsHandler[StringLookup.GetString(-766471397)]);
		list.Add(this.SettingsHandler[StringLookup.GetString(-766471392)]);
		list.Add(this.SettingsHandler[StringLookup.GetString(-766471371)]);
		list.Add(this.SettingsHandler[StringLookup.GetString(-766471207)]);
		list.Add(this.SettingsHandler[StringLookup.GetString(-766471187)]);
		list.Add(this.SettingsHandler[StringLookup.GetString(-766471183)]);
		list.Add(this.SettingsHandler[StringLookup.GetString(-766471291)]);
		list.Add(this.SettingsHandler[StringLookup.GetString(-766471255)]);
		list.Add(this.SettingsHandler[StringLookup.GetString(-766471234)]);
		list.Add(this.SettingsHandler[StringLookup.GetString(-766471101)]);
		list.Add(this.SettingsHandler[StringLookup.GetString(-766471064)]);
		list.Add(this.SettingsHandler[StringLookup.GetString(-766471043)]);
		list.Add(this.SettingsHandler[StringLookup.GetString(-766471167)]);
		list.Add(this.SettingsHandler[StringLookup.GetString(-766471147)]);
		list.Add(this.SettingsHandler[StringLookup.GetString(-766471111)]);
		list.Add(this.SettingsHandler[StringLookup.GetString(-766470963)]);
		list.Add(this.SettingsHandler[StringLookup.GetString(-766083049)]);
		list.Add(this.SettingsHandler[StringLookup.GetString(-766082863)]);
		list.Add(this.SettingsHandler[StringLookup.GetString(-766082917)]);
		list.Add(this.SettingsHandler[StringLookup.GetString(-766082747)]);
		list.Add(this.SettingsHandler[StringLookup.GetString(-766082801)]);
		list.Add(this.SettingsHandler[StringLookup.GetString(-766082761)]);
		list.Add(this.SettingsHandler[StringLookup.GetString(-766082561)]);
		list.Add(this.SettingsHandler[StringLookup.GetString(-766082649)]);
		list.Add(this.SettingsHandler[StringLookup.GetString(-766082449)]);
		list.Add(this.SettingsHandler[StringLookup.GetString(-766470959)]);
		list.Add(this.SettingsHandler[StringLookup.GetString(-766470917)]);
		list.Add(this.SettingsHandler[StringLookup.GetString(-766471035)]);
		list.Add(this.SettingsHandler[StringLookup.GetString(-766470993)]);
		list.Add(this.SettingsHandler[StringLookup.GetString(-766470839)]);
		list.Add(this.SettingsHandler[StringLookup.GetString(-766470830)]);
		list.Add(this.SettingsHandler[StringLookup.GetString(-766470789)]);
		list.Add(this.SettingsHandler[StringLookup.GetString(-766470908)]);
		list.Add(this.SettingsHandler[StringLookup.GetString(-766470867)]);
		// Four outer blocks, j = 1..4. Each block adds 12 × 5 = 60 keys from the first inner loop
		// and 4 × 2 = 8 from the second, so 272 keys in total.
		for (int j = 1; j <= 4; j++)
		{
			for (int k = 0; k < 12; k++)
			{
				int num = k + 1;
				// The prefix is a format string filled with j, so each of the four blocks uses its
				// own prefix while sharing the same separator and suffixes.
				string text = string.Format(StringLookup.GetString(-766508685), j);
				list.Add(this.SettingsHandler[text + StringLookup.GetString(-766034436) + num.ToString() + StringLookup.GetString(-766429165)]);
				list.Add(this.SettingsHandler[text + StringLookup.GetString(-766034436) + num.ToString() + StringLookup.GetString(-766349633)]);
				list.Add(this.SettingsHandler[text + StringLookup.GetString(-766034436) + num.ToString() + StringLookup.GetString(-766417900)]);
				list.Add(this.SettingsHandler[text + StringLookup.GetString(-766034436) + num.ToString() + StringLookup.GetString(-766483091)]);
				list.Add(this.SettingsHandler[text + StringLookup.GetString(-766034436) + num.ToString() + StringLookup.GetString(-766482455)]);
			}
			// A second numbered family in each block, with only two suffixes per index.
			for (int l = 0; l < 4; l++)
			{
				int num = l + 1;
				string text = string.Format(StringLookup.GetString(-766470858), j);
				list.Add(this.SettingsHandler[text + StringLookup.GetString(-766034436) + num.ToString() + StringLookup.GetString(-766000347)]);
				list.Add(this.SettingsHandler[text + StringLookup.GetString(-766034436) + num.ToString() + StringLookup.GetString(-766000331)]);
			}
		}
		// Eight keys built as prefix + number + suffix, with no separator string between prefix
		// and number, unlike the other families.
		for (int m = 0; m < 8; m++)
		{
			int num = m + 1;
			list.Add(this.SettingsHandler[StringLookup.GetString(-766000783) + num.ToString() + StringLookup.GetString(-766000347)]);
		}
		// Another family of four indices with the same four suffixes as the first loop, giving 16
		// keys.
		for (int n = 0; n < 4; n++)
		{
			int num = n + 1;
			string text = StringLookup.GetString(-766492692);
			list.Add(this.SettingsHandler[text + StringLookup.GetString(-766034436) + num.ToString() + StringLookup.GetString(-766429165)]);
			list.Add(this.SettingsHandler[text + StringLookup.GetString(-766034436) + num.ToString() + StringLookup.GetString(-766349633)]);
			list.Add(this.SettingsHandler[text + StringLookup.GetString(-766034436) + num.ToString() + StringLookup.GetString(-766417900)]);
			list.Add(this.SettingsHandler[text + StringLookup.GetString(-766034436) + num.ToString() + StringLookup.GetString(-766483091)]);
		}
		list.Add(this.SettingsHandler[StringLookup.GetString(-766482863)]);
		list.Add(this.SettingsHandler[StringLookup.GetString(-766482842)]);
		list.Add(this.SettingsHandler[StringLookup.GetString(-766079633)]);
		list.Add(this.SettingsHandler[StringLookup.GetString(-766482933)]);
		list.Add(this.SettingsHandler[StringLookup.GetString(-766099295)]);
		list.Add(this.SettingsHandler[StringLookup.GetString(-766482923)]);
		list.Add(this.SettingsHandler[StringLookup.GetString(-766168192)]);
		// Index is set before any subscription exists, so the first callback always sees 0.
		handler.Index = 0;
		// One delegate instance is shared by every subscription below. All notifications therefore
		// reach the same handler object and its shared Index.
		EventHandler value = new EventHandler(handler.OnSettingsChanged);
		this.SettingsHandler.LoadingCompleted += value;
		foreach (ECUSetting setting in list)
		{
			setting.SettingChanged += value;
		}
		// One more setting is subscribed directly, outside the collected list, with the same
		// delegate.
		this.SettingsHandler[StringLookup.GetString(-766095579)].SettingChanged += value;
	}

	/// <summary>
	/// Only the panel and its tree node are created here. The ConfigurationHost builds the page
	/// contents in BuildLayout once the panel raises its selection request.
	/// </summary>
	private void AddGaugesPage(TreeNode node)
	{
		SettingsForm2.ConfigurationHost p = new SettingsForm2.ConfigurationHost();
		p.Form = this;
		p.Context = new DataPanel(StringLookup.GetString(-766470691), this, StringLookup.GetString(-766470666), 139, 367);
		this.AddChildTreeNode(p.Context, node);
		// Registering BuildLayout last means the host already holds both the form and the panel
		// when the callback first runs.
		p.Context.AddSelectionRequested(new EventHandler(p.BuildLayout));
	}

	/// <summary>
	/// Same deferred pattern as the gauges page: GridBuilder keeps the owner and panel and fills
	/// the page in BuildGrid when the panel is selected.
	/// </summary>
	private void AddDashboardPage(TreeNode node)
	{
		SettingsForm2.GridBuilder builder = new SettingsForm2.GridBuilder();
		builder.Owner = this;
		builder.Record = new DataPanel(StringLookup.GetString(-766481354), this, StringLookup.GetString(-766470739), 139, 368);
		this.AddChildTreeNode(builder.Record, node);
		builder.Record.AddSelectionRequested(new EventHandler(builder.BuildGrid));
	}

	/// <summary>
	/// Builds the curve page eagerly, all routed through one CurveEditorHandlers object: a combo
	/// box bound to one setting, a row of five buttons, a bar chart and a 0–1000 trackbar.
	/// </summary>
	private void AddDiagnosticsPage(TreeNode node)
	{
		SettingsForm2.CurveEditorHandlers p = new SettingsForm2.CurveEditorHandlers();
		p.parentForm = this;
		p.detailsPanel = new DataPanel(StringLookup.GetString(-766491026), this, StringLookup.GetString(-766470573), 140, 369);
		this.AddChildTreeNode(p.detailsPanel, node);
		SettingsLayout layout = new SettingsLayout(p.detailsPanel);
		layout.AddGroup(StringLookup.GetString(-766470643), false, false);
		p.valueControl = new SettingComboBox2();
		// The combo offers integer codes 0 to 5 paired with display texts, with no ParameterSlot
		// attached to any item.
		p.valueControl.AddItem(StringLookup.GetString(-765986108), 0, (ParameterSlot)null);
		p.valueControl.AddItem(StringLookup.GetString(-766000146), 1, (ParameterSlot)null);
		p.valueControl.AddItem(StringLookup.GetString(-766470607), 2, (ParameterSlot)null);
		p.valueControl.AddItem(StringLookup.GetString(-766470460), 3, (ParameterSlot)null);
		p.valueControl.AddItem(StringLookup.GetString(-766470424), 4, (ParameterSlot)null);
		p.valueControl.AddItem(StringLookup.GetString(-766470405), 5, (ParameterSlot)null);
		p.valueControl.BindSetting(this.SettingsHandler[StringLookup.GetString(-766470513)]);
		layout.AddOneLineControl(p.valueControl, StringLookup.GetString(-766470494), string.Empty, new Control[0]);
		layout.AddGroup(StringLookup.GetString(-766342790), false, false);
		// Green and red buttons come first; the other three are transparent, and all five have a
		// width of 100.
		AutoSizeButton button = new AutoSizeButton();
		button.BackColor = Color.Green;
		button.Text = StringLookup.GetString(-766476660);
		button.Width = 100;
		AutoSizeButton button2 = new AutoSizeButton();
		button2.BackColor = Color.Red;
		button2.Text = StringLookup.GetString(-766470475);
		button2.Width = 100;
		AutoSizeButton button3 = new AutoSizeButton();
		button3.BackColor = Color.Transparent;
		button3.Text = StringLookup.GetString(-766470336);
		button3.Width = 100;
		AutoSizeButton button4 = new AutoSizeButton();
		button4.BackColor = Color.Transparent;
		button4.Text = StringLookup.GetString(-766470308);
		button4.Width = 100;
		AutoSizeButton button5 = new AutoSizeButton();
		button5.BackColor = Color.Transparent;
		button5.Text = StringLookup.GetString(-766470289);
		button5.Width = 100;
		// button2 (red) is passed as the row's main control, and the other four follow it as extra
		// controls on the same line.
		layout.AddOneLineControl(button2, string.Empty, string.Empty, new Control[]
		{
			button,
			button3,
			button4,
			button5
		});
		// The group returned here is kept on the handler object so its handlers can reach it
		// later.
		p.groupBox = layout.AddGroup(StringLookup.GetString(-766470273), false, false);
		// handlers is only a second reference to p, so the chart is stored on the same object the
		// buttons are wired to.
		SettingsForm2.CurveEditorHandlers handlers = p;
		BarChartControl chart = new BarChartControl();
		// Width, height and minimum size all use the same scaled 900 × 400. Because MinimumSize
		// equals the initial size, later resizing can grow the chart but cannot shrink it below
		// that.
		chart.Width = ScaleManager.ScaleInt(900);
		chart.Height = ScaleManager.ScaleInt(400);
		chart.MinimumSize = new Size(ScaleManager.ScaleInt(900), ScaleManager.ScaleInt(400));
		handlers.curveGraph = chart;
		layout.AddOneLineControl(p.curveGraph, string.Empty, string.Empty, new Control[0]);
		p.trackBar = new TrackBar();
		// The trackbar width uses the same scaled 900 as the chart so the two line up.
		p.trackBar.Width = ScaleManager.ScaleInt(900);
		p.trackBar.BackColor = Color.FromArgb(25, 25, 25);
		// Minimum stays at the default 0, so the trackbar has 1001 positions, 0 through 1000.
		p.trackBar.Maximum = 1000;
		layout.AddOneLineControl(p.trackBar, string.Empty, string.Empty, new Control[0]);
		// manualMode is set before any click handler is attached, so every handler sees a defined
		// starting mode.
		p.manualMode = true;
		button.Click += new EventHandler(p.OnEnableManualClick);
		button2.Click += new EventHandler(p.OnDisableManualClick);
		button3.Click += new EventHandler(p.OnResetCurveClick);
		button4.Click += new EventHandler(p.OnExportClick);
		button5.Click += new EventHandler(p.OnImportClick);
		// OnRefreshClick is also raised through AddTuneChanged, not only by a button, so the curve
		// view refreshes when that event fires.
		this.AddTuneChanged(new EventHandler(p.OnRefreshClick));
		p.trackBar.Scroll += new EventHandler(p.OnTrackBarScrolled);
		p.detailsPanel.SizeChanged += new EventHandler(p.OnResizeGraph);
		p.curveGraph.MouseClick += new MouseEventHandler(p.OnGraphMouseDown);
		// Relayout runs after every control has been added, so positions are calculated once from
		// the complete set.
		layout.Relayout();
	}

	/// <summary>
	/// Builds the recording page on a DataLogHandler. A hidden toggle button starts and stops
	/// recording, a 5-second timer is wired to stop it, and a chart, a slider and a clear button
	/// show the recorded entries.
	/// </summary>
	private void AddTuningPage(TreeNode node)
	{
		SettingsForm2.DataLogHandler handler = new SettingsForm2.DataLogHandler();
		handler.Form = this;
		handler.Panel = new DataPanel(StringLookup.GetString(-766491021), this, StringLookup.GetString(-766470388), 141, 370);
		this.AddChildTreeNode(handler.Panel, node);
		handler.Builder = new SettingsLayout(handler.Panel);
		handler.Builder.AddGroup(StringLookup.GetString(-766470340), false, false);
		SettingComboBox2 comboBox = new SettingComboBox2();
		// Item codes are not contiguous: 3 to 9, then 100 and 101.
		comboBox.AddItem(StringLookup.GetString(-766470180), 3, (ParameterSlot)null);
		comboBox.AddItem(StringLookup.GetString(-766470168), 4, (ParameterSlot)null);
		comboBox.AddItem(StringLookup.GetString(-766470172), 5, (ParameterSlot)null);
		comboBox.AddItem(StringLookup.GetString(-766470160), 6, (ParameterSlot)null);
		comboBox.AddItem(StringLookup.GetString(-766470259), 7, (ParameterSlot)null);
		comboBox.AddItem(StringLookup.GetString(-766470246), 8, (ParameterSlot)null);
		comboBox.AddItem(StringLookup.GetString(-766470249), 9, (ParameterSlot)null);
		comboBox.AddItem(StringLookup.GetString(-766470236), 100, (ParameterSlot)null);
		comboBox.AddItem(StringLookup.GetString(-766470065), 101, (ParameterSlot)null);
		comboBox.BindSetting(this.SettingsHandler[StringLookup.GetString(-766470038)]);
		handler.Builder.AddOneLineControl(comboBox, StringLookup.GetString(-766470026), string.Empty, new Control[0]);
		handler.Setting = new SettingComboBox2();
		handler.Setting.AddItem(StringLookup.GetString(-766307729), 0, (ParameterSlot)null);
		handler.Setting.AddItem(StringLookup.GetString(-766470120), 1, (ParameterSlot)null);
		handler.Setting.BindSetting(this.SettingsHandler[StringLookup.GetString(-766480706)]);
		handler.Builder.AddOneLineControl(handler.Setting, StringLookup.GetString(-766470103), string.Empty, new Control[0]);
		handler.Setting2 = new SettingComboBox2();
		handler.Setting2.AddItem(StringLookup.GetString(-766388740), 0, (ParameterSlot)null);
		handler.Setting2.AddItem(StringLookup.GetString(-766470086), 1, (ParameterSlot)null);
		handler.Setting2.AddItem(StringLookup.GetString(-766469948), 2, (ParameterSlot)null);
		handler.Setting2.AddItem(StringLookup.GetString(-766469912), 3, (ParameterSlot)null);
		handler.Setting2.BindSetting(this.SettingsHandler[StringLookup.GetString(-766480549)]);
		handler.Builder.AddOneLineControl(handler.Setting2, StringLookup.GetString(-766469893), string.Empty, new Control[0]);
		SettingComboBox2 comboBox2 = new SettingComboBox2();
		comboBox2.AddItem(StringLookup.GetString(-766328963), 0, (ParameterSlot)null);
		comboBox2.AddItem(StringLookup.GetString(-766329074), 1, (ParameterSlot)null);
		comboBox2.AddItem(StringLookup.GetString(-766329057), 2, (ParameterSlot)null);
		comboBox2.AddItem(StringLookup.GetString(-766329056), 3, (ParameterSlot)null);
		comboBox2.AddItem(StringLookup.GetString(-766329039), 4, (ParameterSlot)null);
		comboBox2.AddItem(StringLookup.GetString(-766328894), 5, (ParameterSlot)null);
		comboBox2.AddItem(StringLookup.GetString(-766328877), 6, (ParameterSlot)null);
		comboBox2.AddItem(StringLookup.GetString(-766328860), 7, (ParameterSlot)null);
		comboBox2.AddItem(StringLookup.GetString(-766328843), 8, (ParameterSlot)null);
		comboBox2.AddItem(StringLookup.GetString(-766328954), 9, (ParameterSlot)null);
		comboBox2.AddItem(StringLookup.GetString(-766328920), 10, (ParameterSlot)null);
		comboBox2.AddItem(StringLookup.GetString(-766328902), 11, (ParameterSlot)null);
		comboBox2.BindSetting(this.SettingsHandler[StringLookup.GetString(-766470016)]);
		// This combo box is placed with CreateOneLineControl and an extra numeric argument, unlike
		// the other rows, which use AddOneLineControl.
		handler.Builder.CreateOneLineControl(comboBox2, StringLookup.GetString(-766469974), string.Empty, 101, new Control[0]);
		// The record toggle is a button that starts hidden, so it cannot be clicked until code
		// elsewhere makes it visible.
		handler.StatusLabel = new AutoSizeButton();
		handler.StatusLabel.Visible = false;
		handler.StatusLabel.Text = StringLookup.GetString(-766480664);
		handler.StatusLabel.Width = 200;
		handler.Builder.AddOneLineControl(handler.StatusLabel, string.Empty, string.Empty, new Control[0]);
		handler.SettingsGroup = handler.Builder.AddGroup(StringLookup.GetString(-766470273), false, false);
		// Both state flags are cleared before the timer and click handlers are attached.
		handler.IsRecording = false;
		handler.IsPending = false;
		// The type is fully qualified because both System.Threading and System.Windows.Forms are
		// imported and each defines a Timer.
		handler.PollTimer = new System.Windows.Forms.Timer();
		handler.StatusLabel.Click += new EventHandler(handler.OnRecordToggleClick);
		this.RealtimeData.DisconnectedEvent += new EventHandler(handler.OnResetStatus);
		// When enabled, the timer fires OnStopRecording every 5000 ms (5 s). It starts disabled,
		// so it only runs once something enables it.
		handler.PollTimer.Tick += new EventHandler(handler.OnStopRecording);
		handler.PollTimer.Interval = 5000;
		handler.PollTimer.Enabled = false;
		handler.Chart = new ChartControl();
		handler.Chart.Width = ScaleManager.ScaleInt(830);
		handler.Chart.Height = ScaleManager.ScaleInt(500);
		handler.Builder.AddOneLineControl(handler.Chart, string.Empty, string.Empty, new Control[0]);
		handler.Entries = new List<ChartControl.ChartData>();
		handler.Builder.AddGroup(StringLookup.GetString(-766469957), false, false);
		handler.Slider = new TrackBar();
		handler.Slider.Width = ScaleManager.ScaleInt(750);
		handler.Slider.BackColor = Color.FromArgb(25, 25, 25);
		// A maximum of 0 leaves the slider a single position until its range is changed elsewhere.
		handler.Slider.Maximum = 0;
		AutoSizeButton button = new AutoSizeButton();
		button.BackColor = Color.Transparent;
		button.Text = StringLookup.GetString(-766470336);
		button.Width = 100;
		handler.Builder.AddOneLineControl(handler.Slider, string.Empty, string.Empty, new Control[]
		{
			button
		});
		button.Click += new EventHandler(handler.OnClearEntries);
		handler.Panel.SizeChanged += new EventHandler(handler.OnResizeChart);
		// Map-change notifications drive OnPollTick.
		this.AddMapChanged(new EventHandler(handler.OnPollTick));
		handler.Slider.Scroll += new EventHandler(handler.OnSliderChanged);
		handler.Chart.MouseClick += new MouseEventHandler(handler.OnChartMouseDown);
		// IsGen2 is given its default before OnFormatChanged can first run.
		handler.IsGen2 = false;
		// One delegate is attached to four sources: the bound setting loading, a committed combo
		// selection, settings loading completed and version updated. The handler therefore runs
		// again whenever any of them fires.
		EventHandler value = new EventHandler(handler.OnFormatChanged);
		handler.Setting2.GetSetting().SettingLoaded += value;
		handler.Setting2.AddSelectionCommitted(value);
		this.SettingsHandler.LoadingCompleted += value;
		this.SettingsHandler.VersionUpdated += value;
		handler.Builder.Relayout();
	}

	/// <summary>
	/// Removes data rows from the bottom up and always keeps row 0, the header. Example: with 4
	/// rows it removes index 3, then 2, then 1. Going downward keeps every remaining index valid,
	/// and with 0 or 1 rows the loop does not run.
	/// </summary>
	public void ClearGridRows()
	{
		for (int i = this.dataGrid.Rows.Count; i > 1; i--)
		{
			this.dataGrid.Rows.Remove(i - 1);
		}
		// The tracked channel ids are cleared together with the rows so both stay empty at the
		// same time.
		this.lastChannelIds.Clear();
	}

	/// <summary>
	/// Appends one row with the id, name, channel label from nameLookup and a button cell. Each row
	/// gets its own HelpHandler holding that row's id, so the button shows help for the correct
	/// entry.
	/// </summary>
	private void AddGridRow(int id, string name, Color tc)
	{
		SettingsForm2.HelpHandler helpHandler = new SettingsForm2.HelpHandler();
		helpHandler.Form = this;
		helpHandler.HelpId = id;
		// The old row count is also the index of the new row. With the header plus 2 rows, count
		// is 3 and the row is inserted at 3.
		int count = this.dataGrid.RowsCount;
		this.dataGrid.Rows.Insert(count);
		this.dataGrid[count, 0] = new SourceGrid.Cells.Cell(helpHandler.HelpId.ToString());
		this.dataGrid[count, 1] = new SourceGrid.Cells.Cell(name);
		this.dataGrid[count, 2] = new SourceGrid.Cells.Cell(this.nameLookup.GetChannelLabel(helpHandler.HelpId));
		this.dataGrid[count, 3] = new SourceGrid.Cells.Button(StringLookup.GetString(-766013323));
		// Each cell gets its own View so setting ForeColor for this row does not recolour cells in
		// other rows.
		this.dataGrid[count, 0].View = new SourceGrid.Cells.Views.Cell();
		this.dataGrid[count, 1].View = new SourceGrid.Cells.Views.Cell();
		this.dataGrid[count, 2].View = new SourceGrid.Cells.Views.Cell();
		this.dataGrid[count, 0].View.ForeColor = tc;
		this.dataGrid[count, 1].View.ForeColor = tc;
		this.dataGrid[count, 2].View.ForeColor = tc;
		// The CustomEvents controller forwards clicks on the button cell to this row's help
		// handler.
		CustomEvents customEvents = new CustomEvents();
		customEvents.Click += new EventHandler(helpHandler.ShowHelpForItem);
		this.dataGrid[count, 3].AddController(customEvents);
	}

	/// <summary>
	/// Configures the shared dataGrid with four columns and a header row at index 0, matching the
	/// layout AddGridRow fills. It also adds a clear button and refreshes the grid's source on
	/// connect.
	/// </summary>
	private void AddErrorsPage(TreeNode node)
	{
		DataPanel panel = new DataPanel(StringLookup.GetString(-766490516), this, StringLookup.GetString(-766469815), 142, 371);
		this.AddChildTreeNode(panel, node);
		SettingsLayout layout = new SettingsLayout(panel);
		layout.AddGroup(StringLookup.GetString(-766469801), false, false);
		this.dataGrid.AutoStretchColumnsToFitWidth = true;
		this.dataGrid.SelectionMode = GridSelectionMode.Column;
		this.dataGrid.ColumnsCount = 4;
		this.dataGrid.ClipboardMode = ClipboardMode.Copy;
		this.dataGrid.BorderStyle = BorderStyle.None;
		this.dataGrid.Width = 612;
		this.dataGrid.Height = 440;
		layout.AddOneLineControl(this.dataGrid, string.Empty, string.Empty, new Control[0]);
		// A single view object is shared by all four header cells, so changing it changes every
		// header.
		SourceGrid.Cells.Views.Cell cell = new SourceGrid.Cells.Views.Cell();
		cell.Background = new BackgroundSolid(Color.Gray);
		cell.Font = new Font(this.dataGrid.Font, FontStyle.Underline | FontStyle.Bold);
		// The header is inserted at row 0, which ClearGridRows never removes.
		this.dataGrid.Rows.Insert(0);
		this.dataGrid[0, 0] = new SourceGrid.Cells.RowHeader(StringLookup.GetString(-766034389));
		this.dataGrid[0, 1] = new SourceGrid.Cells.RowHeader(StringLookup.GetString(-766349316));
		this.dataGrid[0, 2] = new SourceGrid.Cells.RowHeader(StringLookup.GetString(-766071907));
		this.dataGrid[0, 3] = new SourceGrid.Cells.RowHeader(StringLookup.GetString(-766013323));
		this.dataGrid[0, 0].View = cell;
		this.dataGrid[0, 1].View = cell;
		this.dataGrid[0, 2].View = cell;
		this.dataGrid[0, 3].View = cell;
		// The fixed widths sum to 590 inside a 612-wide grid. AutoStretchColumnsToFitWidth handles
		// the remainder.
		this.dataGrid.Columns[0].Width = 30;
		this.dataGrid.Columns[1].Width = 120;
		this.dataGrid.Columns[3].Width = 40;
		this.dataGrid.Columns[2].Width = 400;
		AutoSizeButton button = new AutoSizeButton();
		button.Visible = true;
		button.BackColor = Color.Transparent;
		button.Text = StringLookup.GetString(-766469761);
		button.Width = 140;
		layout.AddOneLineControl(button, string.Empty, StringLookup.GetString(-766469887), new Control[0]);
		// While polling is active, the command is queued to the main ECU before the local rows are
		// cleared. The grid is cleared in either case.
		button.Click += delegate(object sender, EventArgs e)
		{
			if (this.PollingActive)
			{
				this.QueueCommandWithMask(ECUSetting.ControllerId.MAINECU, 11, 0, 0, null);
			}
			this.ClearGridRows();
		};
		// OnChannelListChanged runs on every connection.
		EventHandler value = new EventHandler(this.OnChannelListChanged);
		this.AddConnected(value);
		layout.Relayout();
	}

	/// <summary>
	/// Adds a handler to refreshed without a lock. The loop reads the current list, builds the
	/// combined list, and stores it only if the field still holds the value read. If another thread
	/// changed the field in between, it retries with the newer value.
	/// </summary>
	private void AddRefreshed(EventHandler value)
	{
		EventHandler eventHandler = this.refreshed;
		EventHandler original;
		do
		{
			original = eventHandler;
			EventHandler value2 = (EventHandler)Delegate.Combine(original, value);
			eventHandler = Interlocked.CompareExchange<EventHandler>(ref this.refreshed, value2, original);
		}
		while (eventHandler != original);
	}

	/// <summary>
	/// Same compare-and-swap loop as AddRefreshed. If value is not in the list, Delegate.Remove
	/// returns the list unchanged and the loop ends after one pass.
	/// </summary>
	private void RemoveRefreshed(EventHandler value)
	{
		EventHandler eventHandler = this.refreshed;
		EventHandler original;
		do
		{
			original = eventHandler;
			EventHandler value2 = (EventHandler)Delegate.Remove(original, value);
			eventHandler = Interlocked.CompareExchange<EventHandler>(ref this.refreshed, value2, original);
		}
		while (eventHandler != original);
	}

	/// <summary>
	/// Builds the log page on a GridRefreshHandler, which owns a four-column grid with a fixed
	/// header row. The grid is refreshed from the logger's refresh event, the form's own refreshed
	/// event and a 4-second timer.
	/// </summary>
	private void AddLogPage(TreeNode node)
	{
		SettingsForm2.GridRefreshHandler handler = new SettingsForm2.GridRefreshHandler();
		handler.owner = this;
		DataPanel panel = new DataPanel(StringLookup.GetString(-766469861), this, StringLookup.GetString(-766469841), 142, 372);
		this.AddChildTreeNode(panel, node);
		// The logger is given the form and SettingsHandler before the refresh handler is attached.
		this.logger.ConfigData = this;
		this.logger.SettingsHandler = this.SettingsHandler;
		this.logger.AddRefreshed(new EventHandler(handler.HandleRowsRefresh));
		// This timer is not kept in a field. It starts at once and calls HandleGridReset every
		// 4000 ms whether or not the page is shown.
		new System.Windows.Forms.Timer
		{
			Interval = 4000,
			Enabled = true
		}.Tick += new EventHandler(handler.HandleGridReset);
		SettingsLayout layout = new SettingsLayout(panel);
		layout.AddGroup(StringLookup.GetString(-766469672), false, false);
		handler.grid = new Grid();
		handler.grid.AutoStretchColumnsToFitWidth = true;
		handler.grid.AutoStretchRowsToFitHeight = false;
		handler.grid.SelectionMode = GridSelectionMode.Row;
		handler.grid.ColumnsCount = 4;
		// FixedRows = 1 keeps the header row in place while the data rows scroll.
		handler.grid.FixedRows = 1;
		handler.grid.ClipboardMode = ClipboardMode.Copy;
		handler.grid.BorderStyle = BorderStyle.None;
		handler.grid.Width = 850;
		handler.grid.Height = 500;
		layout.AddOneLineControl(handler.grid, string.Empty, string.Empty, new Control[0]);
		SourceGrid.Cells.Views.ColumnHeader columnHeader = new SourceGrid.Cells.Views.ColumnHeader();
		DevAge.Drawing.VisualElements.ColumnHeader columnHeader2 = new DevAge.Drawing.VisualElements.ColumnHeader();
		columnHeader2.BackColor = Color.Gray;
		columnHeader2.Border = RectangleBorder.NoBorder;
		columnHeader.Background = columnHeader2;
		// The header font is derived from the errors grid's font with bold added.
		columnHeader.Font = new Font(this.dataGrid.Font, FontStyle.Bold);
		handler.grid.Rows.Insert(0);
		handler.grid[0, 0] = new SourceGrid.Cells.ColumnHeader(StringLookup.GetString(-766366380));
		handler.grid[0, 1] = new SourceGrid.Cells.ColumnHeader(StringLookup.GetString(-766071907));
		handler.grid[0, 2] = new SourceGrid.Cells.ColumnHeader(StringLookup.GetString(-766469652));
		handler.grid[0, 3] = new SourceGrid.Cells.ColumnHeader(StringLookup.GetString(-766013323));
		handler.grid[0, 0].View = columnHeader;
		handler.grid[0, 1].View = columnHeader;
		handler.grid[0, 2].View = columnHeader;
		handler.grid[0, 3].View = columnHeader;
		// Column widths sum to 820 within the 850-wide grid.
		handler.grid.Columns[0].Width = 200;
		handler.grid.Columns[1].Width = 480;
		handler.grid.Columns[2].Width = 70;
		handler.grid.Columns[3].Width = 70;
		// This subscribes to the form's own refreshed event through the lock-free AddRefreshed. It
		// is separate from the logger subscription above, so both sources can update this grid.
		this.AddRefreshed(new EventHandler(handler.RebuildGridRows));
		layout.Relayout();
	}
}
