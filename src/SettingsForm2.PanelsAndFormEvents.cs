using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Forms;

public sealed partial class SettingsForm2 : Form
{
	/// <summary>
	/// Builds a panel under tree node e that shows presets in a two-column SourceGrid with a fixed
	/// header row. The handlers on the context object p fill and refresh the grid later. Rows are
	/// rebuilt when the settings version updates or loading completes. Values are reloaded when a
	/// gauge changes, and the hidden button sends a preset to the ECU.
	/// </summary>
	private void BuildMainPanel(TreeNode e)
	{
		// The context object holds the grid and the button, so that the handlers wired at the end
		// of this method work on the same controls built here.
		InfoPanelContext p = new InfoPanelContext();
		p.owner = this;
		DataPanel panel = new DataPanel(StringLookup.GetString(-766469638), this, string.Empty, 143, 373);
		TreeNode treeNode = AddChildTreeNode(panel, e);
		// The ECU type flags are OR-ed together, so the binder receives one value that is the
		// union of all seven listed types.
		SettingBinder binder = new SettingBinder(e, treeNode, false);
		binder.BindVersionUpdates(SettingsHandler, FenleLin.ECUCom.ECUSettingsHandler.ECUTypes.V1 | FenleLin.ECUCom.ECUSettingsHandler.ECUTypes.PRO | FenleLin.ECUCom.ECUSettingsHandler.ECUTypes.RACE | FenleLin.ECUCom.ECUSettingsHandler.ECUTypes.SPORT | FenleLin.ECUCom.ECUSettingsHandler.ECUTypes.GEN2_PRO | FenleLin.ECUCom.ECUSettingsHandler.ECUTypes.GEN2_RACE | FenleLin.ECUCom.ECUSettingsHandler.ECUTypes.GEN2_SPORT);
		SettingsLayout layout = new SettingsLayout(panel);
		layout.AddGroup(StringLookup.GetString(-766469756), false, false);
		p.refreshButton = new AutoSizeButton();
		// The button starts hidden and nothing in this method makes it visible.
		p.refreshButton.Visible = false;
		p.refreshButton.BackColor = Color.Transparent;
		p.refreshButton.Text = StringLookup.GetString(-766469702);
		p.refreshButton.Width = 140;
		// An empty array is passed, so no extra controls share this line.
		layout.AddOneLineControl(p.refreshButton, string.Empty, string.Empty, new Control[0]);
		System.Windows.Forms.Label label = new System.Windows.Forms.Label();
		label.ForeColor = Color.White;
		label.AutoSize = true;
		label.Text = StringLookup.GetString(-766469560);
		layout.AddOneLineControl(label, string.Empty, string.Empty, new Control[0]);
		layout.AddGroup(StringLookup.GetString(-766469379), false, false);
		p.grid = new SourceGrid.Grid();
		p.grid.AutoStretchColumnsToFitWidth = true;
		p.grid.SelectionMode = SourceGrid.GridSelectionMode.Row;
		p.grid.ColumnsCount = 2;
		p.grid.ClipboardMode = SourceGrid.ClipboardMode.Copy;
		p.grid.BorderStyle = BorderStyle.FixedSingle;
		p.grid.Width = 300;
		p.grid.Height = 360;
		layout.AddOneLineControl(p.grid, string.Empty, string.Empty, new Control[0]);
		// One view object is shared by both header cells. It has a light green background and a
		// bold, underlined version of the grid's own font.
		SourceGrid.Cells.Views.Cell cell = new SourceGrid.Cells.Views.Cell();
		cell.Background = new DevAge.Drawing.VisualElements.BackgroundSolid(Color.LightGreen);
		cell.Font = new Font(p.grid.Font, FontStyle.Bold | FontStyle.Underline);
		// Inserting row 0 first gives the header its own row, so preset rows added later come
		// after it. With ColumnsCount set to 2, only cells [0,0] and [0,1] are filled.
		p.grid.Rows.Insert(0);
		p.grid[0, 0] = new SourceGrid.Cells.RowHeader(StringLookup.GetString(-766298573));
		p.grid[0, 1] = new SourceGrid.Cells.RowHeader(StringLookup.GetString(-766469493));
		p.grid[0, 0].View = cell;
		p.grid[0, 1].View = cell;
		// One delegate is subscribed to both events, so either one rebuilds the rows. This panel
		// does not call it right away, so the grid holds only the header until one of the events
		// fires.
		EventHandler eventHandler = new EventHandler(p.BuildPresetRows);
		SettingsHandler.VersionUpdated += eventHandler;
		SettingsHandler.LoadingCompleted += eventHandler;
		AddGaugeChanged(new EventHandler(p.LoadPresetValues));
		p.refreshButton.Click += new EventHandler(p.SendPresetToEcu);
		// Relayout runs only after every group and control has been added, so the layout sees the
		// full set.
		layout.Relayout();
	}

	/// <summary>
	/// Hands the chart control the form's realtime data source, its DefaultTheme object as the ECU
	/// connection, and the current setting of p. Neither ref argument is reassigned.
	/// </summary>
	private void ApplyRealtimeBinding(ref TableChartControl e, ref SettingsDisplayControl p)
	{
		e.AttachRealtimeData(RealtimeData);
		e.AttachEcuConnection(DefaultTheme);
		e.SetEcuSetting(p.CurrentSetting);
	}

	/// <summary>
	/// Builds a load panel with two table controls. A context handler keeps them in step with the
	/// settings: it runs on setting changes, on load completion, and once straight away.
	/// </summary>
	private void BuildLoadPanel(TreeNode e)
	{
		LayoutContext p = new LayoutContext();
		p.Form = this;
		DataPanel panel = new DataPanel(StringLookup.GetString(-766085552), this, StringLookup.GetString(-766469476), 144, 374);
		AddChildTreeNode(panel, e);
		p.Builder = new SettingsLayout(panel);
		p.Builder.AddGroup(StringLookup.GetString(-766085552), false, false);
		SettingsDisplayControl theButton = CreateSettingBinding(StringLookup.GetString(-766094103), p.Builder);
		theButton.SetShowTitles(true);
		theButton.SetTableFocused(true);
		// Stores this form and the first table control in DataSet, so code that only reaches
		// DataSet can find the tuning view and its ECU context. A later assignment would replace
		// them.
		DataSet.TuningView = this;
		DataSet.EcuContext = theButton;
		p.Builder.AddTableControl(theButton, StringLookup.GetString(-766094103), StringLookup.GetString(-766469446), string.Empty, string.Empty, 10);
		// The first table becomes the panel's owner control.
		panel.SetOwnerControl(theButton);
		SettingsDisplayControl theButton2 = CreateSettingBinding(StringLookup.GetString(-766281086), p.Builder);
		theButton2.SetShowTitles(true);
		p.Builder.AddTableControl(theButton2, StringLookup.GetString(-766281086), StringLookup.GetString(-766469446), string.Empty, string.Empty, 20);
		EventHandler eventHandler = new EventHandler(p.OnModeChanged);
		SettingsHandler[StringLookup.GetString(-766085610)].SettingChanged += eventHandler;
		SettingsHandler.LoadingCompleted += eventHandler;
		// Calling the handler once by hand makes the panel match the current setting before any
		// change or load event arrives.
		eventHandler(this, EventArgs.Empty);
	}

	/// <summary>
	/// Builds a configuration panel with two graph-enabled tables. RefreshFlagStates is run on
	/// changes to one setting and on load completion, and it also runs once before the final
	/// relayout.
	/// </summary>
	private void BuildConfigPanel(TreeNode e)
	{
		ConfigPageContext p = new ConfigPageContext();
		p.Owner = this;
		DataPanel Node = new DataPanel(StringLookup.GetString(-766491226), this, StringLookup.GetString(-766469476), 146, 375);
		AddChildTreeNode(Node, e);
		p.Builder = new SettingsLayout(Node);
		p.Builder.AddGroup(StringLookup.GetString(-765998144), false, false);
		SettingsDisplayControl theButton = CreateSettingBinding(StringLookup.GetString(-766093801), p.Builder);
		theButton.SetShowTitles(true);
		theButton.SetShowGraph(true);
		theButton.SetTableFocused(true);
		p.Builder.AddTableControl(theButton, StringLookup.GetString(-766469449), StringLookup.GetString(-766375147), StringLookup.GetString(-766088011), StringLookup.GetString(-766310330), 10);
		Node.SetOwnerControl(theButton);
		SettingsDisplayControl button = CreateSettingBinding(StringLookup.GetString(-766469292), p.Builder);
		button.SetShowTitles(true);
		button.SetShowGraph(true);
		p.Builder.AddTableControl(button, StringLookup.GetString(-766469255), StringLookup.GetString(-766375147), StringLookup.GetString(-766088011), StringLookup.GetString(-766310330), 20);
		EventHandler eventHandler = new EventHandler(p.RefreshFlagStates);
		SettingsHandler[StringLookup.GetString(-766373654)].SettingChanged += eventHandler;
		SettingsHandler.LoadingCompleted += eventHandler;
		// This first call happens before Relayout, so flag states that change control layout are
		// applied in the first layout pass.
		eventHandler(this, EventArgs.Empty);
		p.Builder.Relayout();
	}

	/// <summary>
	/// Builds a tuning panel with two 0/1 combo boxes, each bound to its own setting, and four
	/// tables in two groups. One OnStateChanged delegate re-evaluates the panel whenever either
	/// switch loads or commits a selection, a further setting changes, or loading completes.
	/// </summary>
	private void BuildTuningPanel(TreeNode e)
	{
		ToggleGroupUpdater p = new ToggleGroupUpdater();
		p.Owner = this;
		DataPanel Node = new DataPanel(StringLookup.GetString(-766314529), this, StringLookup.GetString(-766469476), 147, 376);
		AddChildTreeNode(Node, e);
		p.Builder = new SettingsLayout(Node);
		p.Builder.AddGroup(StringLookup.GetString(-765999803), false, false);
		SettingsDisplayControl theButton = CreateSettingBinding(StringLookup.GetString(-766094024), p.Builder);
		theButton.SetTableFocused(true);
		p.Builder.AddTableControl(theButton, StringLookup.GetString(-766469370), StringLookup.GetString(-765998004), StringLookup.GetString(-766088011), StringLookup.GetString(-766310330), 10);
		Node.SetOwnerControl(theButton);
		p.OptionSwitch = new SettingComboBox2();
		// Both switches use the same two items with values 0 and 1, and neither item has a
		// parameter slot.
		p.OptionSwitch.AddItem(StringLookup.GetString(-766160180), 0, (ParameterSlot)null);
		p.OptionSwitch.AddItem(StringLookup.GetString(-766299448), 1, (ParameterSlot)null);
		p.OptionSwitch.BindSetting(SettingsHandler[StringLookup.GetString(-766469333)]);
		p.Builder.CreateOneLineControl(p.OptionSwitch, StringLookup.GetString(-766469321), string.Empty, 20, new Control[0]);
		SettingsDisplayControl theButton2 = CreateSettingBinding(StringLookup.GetString(-766469164), p.Builder);
		p.Builder.AddTableControl(theButton2, StringLookup.GetString(-766469127), StringLookup.GetString(-765998004), StringLookup.GetString(-766088011), StringLookup.GetString(-766310330), 21);
		p.Builder.AddGroup(StringLookup.GetString(-766469234), false, false);
		p.ModeSwitch = new SettingComboBox2();
		p.ModeSwitch.AddItem(StringLookup.GetString(-766160180), 0, (ParameterSlot)null);
		p.ModeSwitch.AddItem(StringLookup.GetString(-766299448), 1, (ParameterSlot)null);
		p.ModeSwitch.BindSetting(SettingsHandler[StringLookup.GetString(-766469207)]);
		p.Builder.CreateOneLineControl(p.ModeSwitch, StringLookup.GetString(-766469234), string.Empty, 10, new Control[0]);
		SettingsDisplayControl theButton3 = CreateSettingBinding(StringLookup.GetString(-766469044), p.Builder);
		p.Builder.AddTableControl(theButton3, StringLookup.GetString(-766469022), StringLookup.GetString(-766469110), StringLookup.GetString(-766088011), StringLookup.GetString(-766310330), 12);
		SettingsDisplayControl theButton4 = CreateSettingBinding(StringLookup.GetString(-766469103), p.Builder);
		p.Builder.AddTableControl(theButton4, StringLookup.GetString(-766469065), StringLookup.GetString(-766469110), StringLookup.GetString(-766088011), StringLookup.GetString(-766310330), 12);
		EventHandler eventHandler = new EventHandler(p.OnStateChanged);
		// GetSetting returns the setting bound above, so BindSetting must run before these
		// subscriptions or there is no setting to attach to.
		p.ModeSwitch.GetSetting().SettingLoaded += eventHandler;
		p.ModeSwitch.AddSelectionCommitted(eventHandler);
		p.OptionSwitch.GetSetting().SettingLoaded += eventHandler;
		p.OptionSwitch.AddSelectionCommitted(eventHandler);
		SettingsHandler[StringLookup.GetString(-766085610)].SettingChanged += eventHandler;
		SettingsHandler.LoadingCompleted += eventHandler;
		// The initial call syncs the panel with the current switch values before the first
		// relayout.
		eventHandler(this, EventArgs.Empty);
		p.Builder.Relayout();
	}

	private void OnLoadRequested(object e, EventArgs p)
	{
		// Passes null for both sender and args, so OnWatchMouseDown must accept null arguments.
		OnWatchMouseDown(null, null);
	}

	/// <summary>
	/// Starts the AsyncVoidState machine from state -1. The builder runs it on the calling thread
	/// until its first await that is not yet complete. Exceptions from an async void method are
	/// raised on the synchronization context, not returned to the caller.
	/// </summary>
	[AsyncStateMachine(typeof(AsyncVoidState))]
	private void OnLoadingCompletedAsync(object e, EventArgs p)
	{
		AsyncVoidState stateMachine = default(AsyncVoidState);
		stateMachine.Builder = AsyncVoidMethodBuilder.Create();
		stateMachine.Owner = this;
		stateMachine.State = -1;
		stateMachine.Builder.Start(ref stateMachine);
	}

	/// <summary>
	/// Starts AsyncLoadState with e as the window title and p as the read-only flag. It returns the
	/// builder's Task, so callers can await the whole load.
	/// </summary>
	[AsyncStateMachine(typeof(AsyncLoadState))]
	public Task LoadFileAsync(string e, bool p)
	{
		AsyncLoadState stateMachine = default(AsyncLoadState);
		stateMachine.Builder = AsyncTaskMethodBuilder.Create();
		stateMachine.Owner = this;
		stateMachine.WindowTitle = e;
		stateMachine.ReadOnly = p;
		stateMachine.StateIndex = -1;
		stateMachine.Builder.Start(ref stateMachine);
		return stateMachine.Builder.Task;
	}

	/// <summary>
	/// Removes a closed LogPlotForm from ChildWindows and unsubscribes this handler from it. A
	/// sender that is not a LogPlotForm is ignored.
	/// </summary>
	public void OnChildFormClosed(object e, FormClosedEventArgs p)
	{
		try
		{
			FormClosedState state = new FormClosedState();
			state.Target = (e as LogPlotForm);
			if (state.Target != null)
			{
				// MatchesTarget compares entries against state.Target. An entry is removed only if
				// it is found and not yet disposed.
				LogPlotForm form = ChildWindows.FirstOrDefault(state.MatchesTarget);
				if (form != null && !form.IsDisposed)
				{
					ChildWindows.Remove(form);
				}
				// Unsubscribing happens whether or not a list entry was found, so the closed form
				// no longer refers back to this form.
				state.Target.FormClosed -= this.OnChildFormClosed;
			}
		}
		catch (Exception)
		{
		}
	}

	/// <summary>
	/// Opens the looked-up target with the shell. Any failure to start it is caught, so the click
	/// never throws.
	/// </summary>
	private void OnLinkOpenClicked(object e, LinkLabelLinkClickedEventArgs p)
	{
		try
		{
			System.Diagnostics.Process.Start(StringLookup.GetString(-766468897));
		}
		catch (Exception)
		{
		}
	}

	private void OnHyperlinkClicked(object e, LinkLabelLinkClickedEventArgs p)
	{
	}

	private void OnReservedEvent(object e, EventArgs p)
	{
	}

	/// <summary>
	/// Picks one of three help actions. If GetFlagHhg is true, the topic is passed to FlushLog.
	/// Otherwise a non-empty topic opens that topic with a suffix appended, and an empty topic
	/// opens the table of contents. currentHelpTopic must not be null, because its Length is read.
	/// </summary>
	private void OnHelpRequested(object e, EventArgs p)
	{
		if (GetFlagHhg())
		{
			FlushLog(currentHelpTopic);
			return;
		}
		if (currentHelpTopic.Length >= 1)
		{
			Help.ShowHelp(this, helpProvider.HelpNamespace, HelpNavigator.Topic, currentHelpTopic + StringLookup.GetString(-766013214));
			return;
		}
		Help.ShowHelp(this, helpProvider.HelpNamespace, HelpNavigator.TableOfContents);
	}

	private void OnSectionEntered(object e, EventArgs p)
	{
	}

	private void OnSectionLeft(object e, EventArgs p)
	{
	}

	private void OnOpenFileClicked(object e, EventArgs p)
	{
		OpenFileDialog openFileDialog = new OpenFileDialog();
		openFileDialog.Filter = StringLookup.GetString(-766489799);
		openFileDialog.Title = StringLookup.GetString(-766468873);
		// Only an OK result loads a file. Cancelling the dialog does nothing.
		if (openFileDialog.ShowDialog() == DialogResult.OK)
		{
			LoadFile(openFileDialog.FileName);
		}
	}

	/// <summary>
	/// Runs a named entry through the script runner with the resource stream. It passes an argument
	/// array whose slot 0 is this form and slot 1 is the file path, so the entry expects that
	/// order.
	/// </summary>
	public void LoadFile(string e)
	{
		object[] p = new object[2];
		p[0] = this;
		p[1] = e;
		ScriptRunner runner = EncryptedResourceLoader.GetSession();
		Stream resourceStream = EncryptedResourceLoader.GetResourceStream();
		runner.bkr(resourceStream, StringLookup.GetString(-766320423), p);
	}

	private void OnCommitClicked(object e, EventArgs p)
	{
		RefreshVersionState(true);
	}

	private void OnErrorRequested(object e, EventArgs p)
	{
		SelectNodeByName(StringLookup.GetString(-766469861));
	}

	private void OnDetailsOpened(object e, EventArgs p)
	{
	}

	/// <summary>
	/// hit takes priority over infoPending. When both are false, no node is selected.
	/// </summary>
	private void OnStatusChanged(object e, EventArgs p)
	{
		if (hit)
		{
			SelectNodeByName(StringLookup.GetString(-766468958));
			return;
		}
		if (infoPending)
		{
			SelectNodeByName(StringLookup.GetString(-766468791));
		}
	}

	/// <summary>
	/// Starts batching updates to the navigation tree and starts a 50 ms timer whose Tick handler
	/// is OnLogTimerStopped.
	/// </summary>
	public void BeginTreeUpdate()
	{
		// The isUpdating guard calls BeginUpdate only once per batch. The flag stays true after
		// this call, so later calls skip it until the flag is cleared.
		if (!isUpdating)
		{
			Console.WriteLine(StringLookup.GetString(-766468784));
			navigationTree.BeginUpdate();
			isUpdating = true;
		}
		// The timer is created and wired only once, so repeated calls never add a second Tick
		// handler.
		if (pollTimer3 == null)
		{
			pollTimer3 = new Timer();
			pollTimer3.Tick += this.OnLogTimerStopped;
			pollTimer3.Interval = 50;
		}
		pollTimer3.Start();
		// tickCount counts every call, including calls that made while a batch was already open.
		tickCount++;
	}

	/// <summary>
	/// Owner-draws a tree node. Leaf nodes use a cached regular-weight copy of the tree font, and
	/// parent nodes use the tree's own font.
	/// </summary>
	private void OnDrawTreeNode(object e, DrawTreeNodeEventArgs p)
	{
		TreeNodeStates state = p.State;
		if (treeFont == null)
		{
			treeFont = new Font(navigationTree.Font, FontStyle.Regular);
		}
		Font font = p.Node.TreeView.Font;
		if (p.Node.Nodes.Count == 0)
		{
			font = treeFont;
		}
		Color color = Color.White;
		// Text is white unless the node's ForeColor name differs from the looked-up name, in which
		// case the node's own color is used.
		if (p.Node.ForeColor.Name != StringLookup.GetString(-766023756))
		{
			color = p.Node.ForeColor;
		}
		// A selected node gets a dark red fill behind its text. NoPrefix is set only here, so on
		// unselected nodes an ampersand is treated as a mnemonic prefix.
		if ((state & TreeNodeStates.Selected) == TreeNodeStates.Selected)
		{
			SolidBrush solidBrush = new SolidBrush(Color.DarkRed);
			p.Graphics.FillRectangle(solidBrush, p.Bounds);
			solidBrush.Dispose();
			TextRenderer.DrawText(p.Graphics, p.Node.Text, font, p.Bounds, color, TextFormatFlags.NoPrefix | TextFormatFlags.EndEllipsis | TextFormatFlags.SingleLine);
			return;
		}
		TextRenderer.DrawText(p.Graphics, p.Node.Text, font, p.Bounds, color, TextFormatFlags.EndEllipsis | TextFormatFlags.SingleLine);
	}

	private void OnRefreshRequested(object e, EventArgs p)
	{
		LayoutRowHeights();
	}

	private void OnTreePaint(object e, PaintEventArgs p)
	{
	}

	/// <summary>
	/// Rebuilds the diagnostics tree from defaultLabels and logs how long it took in milliseconds.
	/// Each label adds at most one node.
	/// </summary>
	private void RebuildResultTree()
	{
		System.Diagnostics.Stopwatch stopwatch = new System.Diagnostics.Stopwatch();
		stopwatch.Start();
		this.diagnosticsTreeView.BeginUpdate();
		this.diagnosticsTreeView.Nodes.Clear();
		List<TreeNode> allNodes = AppUtilities.GetAllNodes(this.navigationTree);
		foreach (string label in this.defaultLabels)
		{
			NodeMatcher2 matcher = new NodeMatcher2();
			matcher.NameToMatch = label;
			try
			{
				// SingleOrDefault throws when more than one node matches, and the catch then skips
				// that label. For example, with labels A matching once and B matching twice, only
				// A is copied.
				TreeNode treeNode = allNodes.SingleOrDefault(matcher.Matches);
				if (treeNode != null)
				{
					// A fresh node is created because a TreeNode cannot belong to two trees. Only
					// Text, Tag and Name are copied, not child nodes.
					TreeNode treeNode2 = new TreeNode(treeNode.Text);
					treeNode2.Tag = treeNode.Tag;
					treeNode2.Name = treeNode.Name;
					this.diagnosticsTreeView.Nodes.Add(treeNode2);
				}
			}
			catch (Exception)
			{
			}
		}
		// Sorting happens before EndUpdate, so the tree repaints once in sorted order.
		this.diagnosticsTreeView.Sort();
		this.diagnosticsTreeView.EndUpdate();
		stopwatch.Stop();
		Console.WriteLine(StringLookup.GetString(-766468766), stopwatch.Elapsed.TotalMilliseconds);
	}

	private void OnResultPaint(object e, PaintEventArgs p)
	{
	}

	private void OnResultsResized(object e, EventArgs p)
	{
	}

	private void OnViewTabChanged(object e, EventArgs p)
	{
		// The result tree is rebuilt from scratch each time the control switches to index 1.
		if (bottomStatusLabel.SelectedIndex == 1)
		{
			RebuildResultTree();
		}
	}

	private void OnViewTabIdle(object e, EventArgs p)
	{
	}

	private void OnViewTabPaint(object e, PaintEventArgs p)
	{
	}

	/// <summary>
	/// Disposes the designer components only when called with disposing true, then always defers to
	/// the base Form.
	/// </summary>
	protected override void Dispose(bool e)
	{
		if (e && this.components != null)
		{
			this.components.Dispose();
		}
		base.Dispose(e);
	}
}
