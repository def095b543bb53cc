/*
 * Builds several pages of the ECU settings form on demand and provides the handlers behind a
 * curve-graph editor. Each builder holds a DataPanel and the owning SettingsForm2, and its build
 * method has an event-handler signature so it can be attached to an event. The method creates a
 * SettingsLayout over the panel, adds groups, and adds rows of controls bound to entries from the
 * form's SettingsHandler indexer. Pages whose rows depend on other settings register one handler
 * on several change and load events, then call it once so the page starts out matching the current
 * values. CurveEditorHandlers keeps the graph, track bar and manual-mode flag shared among its
 * click, scroll, resize and file handlers.
 */
using FenleLin.ECUCom;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Windows.Forms;

public sealed partial class SettingsForm2 : Form
{
	private sealed partial class ContextHolder2
	{
		/// <summary>
		/// Fills the main page in three groups: toggles, table and inputs, a second combo and
		/// inputs, and two command buttons. The FormContext2 created first keeps the layout and
		/// both toggles so that its RefreshVisibility handler can read them later.
		/// </summary>
		internal void BuildMainPage(object e, EventArgs p)
		{
			FormContext2 context = new FormContext2();
			// Owner links the context back to this holder, so the handler can reach the form and
			// panel after this method returns.
			context.Owner = this;
			(context.Layout = new SettingsLayout(Context)).AddGroup(StringLookup.GetString(-766323304), false, false);
			(context.ToggleB = new SettingComboBox2()).AddItem(StringLookup.GetString(-766273922), 0, (ParameterSlot)null);
			context.ToggleB.AddItem(StringLookup.GetString(-766098867), 1, (ParameterSlot)null);
			context.ToggleB.BindSetting(Form.SettingsHandler[StringLookup.GetString(-766323296)]);
			context.Layout.CreateOneLineControl(context.ToggleB, StringLookup.GetString(-766323132), string.Empty, 1);
			SettingsDisplayControl display = Form.CreateSettingBinding(StringLookup.GetString(-766323119), context.Layout);
			context.Layout.AddTableControl(display, StringLookup.GetString(-766323074), StringLookup.GetString(-766119699), StringLookup.GetString(-766098938), StringLookup.GetString(-766098914), 10);
			// One variable is reused for each row, but every row gets a newly created
			// EcuSettingInput, so each row's binding stays separate.
			EcuSettingInput input;
			(input = new EcuSettingInput()).Bind(Form.SettingsHandler[StringLookup.GetString(-766323193)]);
			context.Layout.CreateOneLineControl(input, StringLookup.GetString(-766323074), StringLookup.GetString(-766119699), 11);
			(input = new EcuSettingInput()).Bind(Form.SettingsHandler[StringLookup.GetString(-766323161)]);
			context.Layout.AddOneLineControl(input, StringLookup.GetString(-766317805), StringLookup.GetString(-766322984));
			(context.ToggleA = new SettingComboBox2()).AddItem(StringLookup.GetString(-766322972), 0, (ParameterSlot)null);
			context.ToggleA.AddItem(StringLookup.GetString(-766322954), 1, (ParameterSlot)null);
			context.ToggleA.AddItem(StringLookup.GetString(-766323044), 2, (ParameterSlot)null);
			context.ToggleA.AddItem(StringLookup.GetString(-766323013), 3, (ParameterSlot)null);
			context.ToggleA.BindSetting(Form.SettingsHandler[StringLookup.GetString(-766322879)]);
			context.Layout.CreateOneLineControl(context.ToggleA, StringLookup.GetString(-766322834), string.Empty, 2);
			(input = new EcuSettingInput()).Bind(Form.SettingsHandler[StringLookup.GetString(-766322828)]);
			context.Layout.CreateOneLineControl(input, StringLookup.GetString(-766278117), StringLookup.GetString(-766296420), 3);
			(input = new EcuSettingInput()).Bind(Form.SettingsHandler[StringLookup.GetString(-766322915)]);
			context.Layout.CreateOneLineControl(input, StringLookup.GetString(-766322886), StringLookup.GetString(-766000775), 2);
			(input = new EcuSettingInput()).Bind(Form.SettingsHandler[StringLookup.GetString(-766322739)]);
			context.Layout.CreateOneLineControl(input, StringLookup.GetString(-766322710), StringLookup.GetString(-766000775), 2);
			context.Layout.AddGroup(StringLookup.GetString(-766322691), false, false);
			SettingComboBox2 comboBox;
			(comboBox = new SettingComboBox2()).AddItem(StringLookup.GetString(-766322806), 0, (ParameterSlot)null);
			comboBox.AddItem(StringLookup.GetString(-766322787), 1, (ParameterSlot)null);
			comboBox.BindSetting(Form.SettingsHandler[StringLookup.GetString(-766322783)]);
			context.Layout.AddOneLineControl(comboBox, StringLookup.GetString(-766322621), string.Empty);
			(input = new EcuSettingInput()).Bind(Form.SettingsHandler[StringLookup.GetString(-766322601)]);
			context.Layout.CreateOneLineControl(input, StringLookup.GetString(-766322571), StringLookup.GetString(-766000775), 2);
			(input = new EcuSettingInput()).Bind(Form.SettingsHandler[StringLookup.GetString(-766322661)]);
			context.Layout.AddOneLineControl(input, StringLookup.GetString(-766322653), StringLookup.GetString(-766119699));
			(input = new EcuSettingInput()).Bind(Form.SettingsHandler[StringLookup.GetString(-766322633)]);
			context.Layout.AddOneLineControl(input, StringLookup.GetString(-766322454), StringLookup.GetString(-766119699));
			context.Layout.AddGroup(StringLookup.GetString(-766322558), false, false);
			AutoSizeButton commandButton;
			(commandButton = new AutoSizeButton()).Visible = true;
			commandButton.BackColor = Color.Transparent;
			commandButton.Text = StringLookup.GetString(-766322543);
			commandButton.Width = 140;
			context.Layout.CreateOneLineControl(commandButton, string.Empty, string.Empty, 1);
			commandButton.Click += OnMainEcuCommandClick;
			AutoSizeButton resetButton;
			(resetButton = new AutoSizeButton()).Visible = true;
			resetButton.BackColor = Color.Transparent;
			resetButton.Text = StringLookup.GetString(-766322498);
			resetButton.Width = 140;
			context.Layout.CreateOneLineControl(resetButton, string.Empty, string.Empty, 1);
			resetButton.Click += OnMainEcuResetClick;
			// A single delegate instance is used for every subscription below, so any of these
			// sources leads into the same RefreshVisibility call.
			context.ChangeHandler = new EventHandler(context.RefreshVisibility);
			context.ToggleB.AddSelectionCommitted(context.ChangeHandler);
			context.ToggleB.GetSetting().SettingLoaded += context.ChangeHandler;
			context.ToggleA.GetSetting().SettingLoaded += context.ChangeHandler;
			context.ToggleA.AddSelectionCommitted(context.ChangeHandler);
			// Besides the two toggles, a change to one further setting also triggers the refresh.
			Form.SettingsHandler[StringLookup.GetString(-766368026)].SettingChanged += context.ChangeHandler;
			// Hands each setting in AllSettings to context.Subscribe.
			Form.AllSettings.ForEach(context.Subscribe);
			Form.SettingsHandler.LoadingCompleted += context.ChangeHandler;
			// Calls the handler once, with the form as sender, so the page is set up before any of
			// the events above fires.
			context.ChangeHandler(Form, EventArgs.Empty);
		}

		/// <summary>
		/// Queues a command to the main controller only while polling is active. When polling is
		/// off, the click does nothing.
		/// </summary>
		internal void OnMainEcuCommandClick(object e, EventArgs p)
		{
			if (Form.PollingActive)
			{
				Form.QueueCommandWithMask(ECUSetting.ControllerId.MAINECU, 4073, 0, 0, null);
			}
		}

		internal void OnMainEcuResetClick(object e, EventArgs p)
		{
			if (Form.PollingActive)
			{
				// Same path as the command button, but with a different command code.
				Form.QueueCommandWithMask(ECUSetting.ControllerId.MAINECU, 4074, 0, 0, null);
			}
		}
	}

	/// <summary>
	/// Builds a page of 20 configurable rows for the controller held in Channel. Every setting on
	/// the page is looked up by name together with that channel.
	/// </summary>
	private sealed class ChannelPageBuilder2
	{
		public DataPanel Context;

		public SettingsForm2 Form;

		public ECUSetting.ControllerId Channel;

		/// <summary>
		/// The DeviceLink collects the status label of each row. It is then attached to the
		/// realtime-data update and disconnect events, so those labels stay reachable after this
		/// method returns.
		/// </summary>
		internal void BuildChannelPage(object e, EventArgs p)
		{
			DeviceLink link = new DeviceLink();
			link.Source = this;
			SettingsLayout layout = new SettingsLayout(Context);
			layout.AddGroup(StringLookup.GetString(-766352675), false, false);
			link.Labels = new List<Label>();
			Label captionLabel = new Label
			{
				Text = StringLookup.GetString(-766301285),
				Width = 300,
				TextAlign = ContentAlignment.MiddleLeft
			};
			Label valueLabel = new Label
			{
				Text = StringLookup.GetString(-766352668),
				Width = 125,
				TextAlign = ContentAlignment.MiddleLeft
			};
			Label resetLabel = new Label
			{
				Text = StringLookup.GetString(-766352757),
				TextAlign = ContentAlignment.MiddleLeft
			};
			Label stateLabel = new Label
			{
				Text = StringLookup.GetString(-766352762),
				TextAlign = ContentAlignment.MiddleLeft
			};
			// The header row places four labels in the same columns as the per-row combo, text
			// box, reset button and status label.
			layout.AddOneLineControl(captionLabel, StringLookup.GetString(-766034436), string.Empty, valueLabel, resetLabel, stateLabel);
			// Each pair is a lookup key for the item text and the value stored in the setting. The
			// values are not contiguous, so the stored value comes from the second column, not the
			// position: the third entry stores 51, not 2.
			int[,] commonItems =
			{
				{ -766160180, 0 }, { -766160360, 1 }, { -766352749, 51 }, { -766352569, 3 },
				{ -766352536, 4 }, { -766352523, 5 }, { -766352624, 6 }, { -766352585, 7 },
				{ -766352428, 17 }, { -766352497, 8 }, { -766352467, 9 }, { -766352308, 19 },
				{ -766352313, 31 }, { -766352284, 11 }, { -766352372, 12 }, { -766352363, 18 },
				{ -766352345, 13 }, { -766352178, 14 }, { -766352170, 15 }, { -766352135, 16 },
				{ -766352243, 20 }, { -766352235, 21 }, { -766352195, 22 }, { -766352059, 23 },
				{ -766352019, 24 }, { -766352011, 25 }, { -766352099, 40 }, { -766352065, 41 },
				{ -766351919, 42 }, { -766351885, 43 }, { -766351979, 44 }, { -766351945, 45 },
				{ -766351767, 10 }
			};
			// These six items are appended only for rows 3 to 8 (i from 2 to 7), after the common
			// items.
			int[,] extraItems =
			{
				{ -766168946, 35 }, { -766168913, 32 }, { -766351757, 36 },
				{ -766351852, 33 }, { -766351818, 37 }, { -766351657, 34 }
			};
			// i is 0-based. number = i + 1 is concatenated onto the setting names, so the row with
			// i = 4 binds names ending in "5".
			for (int i = 0; i < 20; i++)
			{
				// Each row gets its own CommandSender. Its Parent is the shared link, so the label
				// added through it goes into the same list the link's realtime handlers hold.
				CommandSender commandSender = new CommandSender();
				commandSender.Parent = link;
				int number = i + 1;
				SettingComboBox2 comboBox = new SettingComboBox2();
				for (int k = 0; k < commonItems.GetLength(0); k++)
				{
					comboBox.AddItem(StringLookup.GetString(commonItems[k, 0]), commonItems[k, 1], (ParameterSlot)null);
				}
				if (i >= 2 && i <= 7)
				{
					for (int k = 0; k < extraItems.GetLength(0); k++)
					{
						comboBox.AddItem(StringLookup.GetString(extraItems[k, 0]), extraItems[k, 1], (ParameterSlot)null);
					}
				}
				SettingTextBox textBox = new SettingTextBox();
				textBox.BindSetting(Form.SettingsHandler[StringLookup.GetString(-766351735) + number, Channel]);
				textBox.Width = 125;
				Label channelLabel = Form.CreateCaptionLabel(i);
				commandSender.Parent.Labels.Add(channelLabel);
				AutoSizeButton resetButton = new AutoSizeButton();
				// The per-row reset button starts hidden.
				resetButton.Visible = false;
				resetButton.BackColor = Color.Transparent;
				resetButton.Text = StringLookup.GetString(-766352757);
				resetButton.Width = 80;
				// CommandValue uses the 0-based index, unlike the 1-based setting suffix. The
				// first row sends 0 while binding names ending in "1".
				commandSender.CommandValue = (ushort)i;
				resetButton.Click += commandSender.SendCommand;
				// The combo is bound after all its items are added, including the extra ones for
				// rows 3 to 8.
				comboBox.BindSetting(Form.SettingsHandler[StringLookup.GetString(-766249813) + number, Channel]);
				comboBox.Width = 300;
				layout.AddOneLineControl(comboBox, StringLookup.GetString(-766351726) + number, string.Empty, textBox, resetButton, channelLabel);
			}
			layout.AddGroup(StringLookup.GetString(-766351712), false, false);
			AutoSizeButton resetAllButton = new AutoSizeButton();
			// The reset-all button also starts hidden.
			resetAllButton.Visible = false;
			resetAllButton.BackColor = Color.Transparent;
			resetAllButton.Text = StringLookup.GetString(-766351712);
			resetAllButton.Width = 200;
			layout.AddOneLineControl(resetAllButton, string.Empty, string.Empty);
			resetAllButton.Click += OnChannelResetClick;
			Form.RealtimeData.DisconnectedEvent += link.ResetLabels;
			Form.RealtimeData.UpdateEvent += link.RefreshLabels;
		}

		/// <summary>
		/// Queues the reset command to this page's channel. Unlike the main-page buttons, there is
		/// no PollingActive check here.
		/// </summary>
		internal void OnChannelResetClick(object e, EventArgs p)
		{
			Form.QueueCommandWithMask(Channel, 25501, 0, 0, null);
		}
	}

	private sealed class SettingsPanelBuilder
	{
		public DataPanel Context;

		public SettingsForm2 Form;

		/// <summary>
		/// Adds one group of seven inputs, each with a caption and a second text from the lookup.
		/// Relayout is called once, after all rows are in place.
		/// </summary>
		internal void BuildSettingsPanel(object e, EventArgs p)
		{
			SettingsLayout layout = new SettingsLayout(Context);
			layout.AddGroup(StringLookup.GetString(-766314046), false, false);
			EcuSettingInput input;
			(input = new EcuSettingInput()).Bind(Form.SettingsHandler[StringLookup.GetString(-766279800)]);
			layout.AddOneLineControl(input, StringLookup.GetString(-766314025), StringLookup.GetString(-766299934));
			EcuSettingInput input2;
			(input2 = new EcuSettingInput()).Bind(Form.SettingsHandler[StringLookup.GetString(-766279782)]);
			layout.AddOneLineControl(input2, StringLookup.GetString(-766313991), StringLookup.GetString(-766119691));
			EcuSettingInput input3;
			(input3 = new EcuSettingInput()).Bind(Form.SettingsHandler[StringLookup.GetString(-766295978)]);
			layout.AddOneLineControl(input3, StringLookup.GetString(-766314101), StringLookup.GetString(-766119699));
			EcuSettingInput input4;
			(input4 = new EcuSettingInput()).Bind(Form.SettingsHandler[StringLookup.GetString(-766279745)]);
			layout.AddOneLineControl(input4, StringLookup.GetString(-766314083), StringLookup.GetString(-766314052));
			EcuSettingInput input5;
			(input5 = new EcuSettingInput()).Bind(Form.SettingsHandler[StringLookup.GetString(-766295944)]);
			layout.AddOneLineControl(input5, StringLookup.GetString(-766313862), StringLookup.GetString(-766000775));
			EcuSettingInput input6;
			(input6 = new EcuSettingInput()).Bind(Form.SettingsHandler[StringLookup.GetString(-766295996)]);
			layout.AddOneLineControl(input6, StringLookup.GetString(-766313978), StringLookup.GetString(-766313944));
			EcuSettingInput input7;
			(input7 = new EcuSettingInput()).Bind(Form.SettingsHandler[StringLookup.GetString(-766313923)]);
			layout.AddOneLineControl(input7, StringLookup.GetString(-766313792), StringLookup.GetString(-766205634));
			layout.Relayout();
		}
	}

	private sealed class FooterPanelBuilder
	{
		public DataPanel Context;

		public SettingsForm2 Form;

		/// <summary>
		/// Adds a single group with one bound input and then lays the page out.
		/// </summary>
		internal void BuildFooterPanel(object e, EventArgs p)
		{
			SettingsLayout layout = new SettingsLayout(Context);
			layout.AddGroup(StringLookup.GetString(-766341041), false, false);
			EcuSettingInput input = new EcuSettingInput();
			input.Bind(Form.SettingsHandler[StringLookup.GetString(-766341010)]);
			layout.CreateOneLineControl(input, StringLookup.GetString(-766330190), StringLookup.GetString(-766296420), 200);
			layout.Relayout();
		}
	}

	private sealed class GridPageBuilder
	{
		public DataPanel Context;

		public SettingsForm2 Form;

		/// <summary>
		/// Builds the ignition-map page. IgnitionMapHandler holds the layout and the selector combo
		/// that ConfigureIgnitionRows works with.
		/// </summary>
		internal void BuildGridPage(object e, EventArgs p)
		{
			IgnitionMapHandler handler = new IgnitionMapHandler();
			handler.context = this;
			(handler.panel = new SettingsLayout(Context)).AddGroup(StringLookup.GetString(-766325349), false, false);
			(handler.control = new SettingComboBox2()).AddItem(StringLookup.GetString(-766273922), 0, (ParameterSlot)null);
			handler.control.AddItem(StringLookup.GetString(-766098867), 1, (ParameterSlot)null);
			handler.control.BindSetting(Form.SettingsHandler[StringLookup.GetString(-766325314)]);
			handler.panel.CreateOneLineControl(handler.control, StringLookup.GetString(-766327534), string.Empty, 1);
			SettingsDisplayControl display = Form.CreateSettingBinding(StringLookup.GetString(-766325138), handler.panel);
			handler.panel.AddTableControl(display, StringLookup.GetString(-766327331), StringLookup.GetString(-766087857), StringLookup.GetString(-766098938), StringLookup.GetString(-766098914), 10);
			EcuSettingInput input;
			(input = new EcuSettingInput()).Bind(Form.SettingsHandler[StringLookup.GetString(-766325241)]);
			handler.panel.CreateOneLineControl(input, StringLookup.GetString(-766327331), StringLookup.GetString(-766087857), 11);
			handler.panel.AddGroup(StringLookup.GetString(-766327398), false, false);
			// Column 0 is the key of the bound setting and column 1 the key of its caption. Every
			// row shares the same third lookup.
			int[,] firstRows =
			{
				{ -766325211, -766325056 }, { -766325033, -766325006 }, { -766325095, -766325084 },
				{ -766324917, -766324906 }, { -766324867, -766324968 }, { -766324945, -766324790 },
				{ -766324783, -766324740 }
			};
			for (int i = 0; i < firstRows.GetLength(0); i++)
			{
				(input = new EcuSettingInput()).Bind(Form.SettingsHandler[StringLookup.GetString(firstRows[i, 0])]);
				// The last argument, i + 1, runs 1 to 7 here and starts again at 1 in the second
				// table.
				handler.panel.CreateOneLineControl(input, StringLookup.GetString(firstRows[i, 1]), StringLookup.GetString(-766087857), i + 1);
			}
			handler.panel.AddGroup(StringLookup.GetString(-766324861), false, false);
			int[,] secondRows =
			{
				{ -766324649, -766324620 }, { -766324710, -766324697 }, { -766324531, -766324502 },
				{ -766324496, -766324579 }, { -766324573, -766324416 }, { -766324394, -766324365 },
				{ -766324455, -766324442 }
			};
			for (int i = 0; i < secondRows.GetLength(0); i++)
			{
				(input = new EcuSettingInput()).Bind(Form.SettingsHandler[StringLookup.GetString(secondRows[i, 0])]);
				handler.panel.CreateOneLineControl(input, StringLookup.GetString(secondRows[i, 1]), StringLookup.GetString(-766087857), i + 1);
			}
			// Follows the same pattern as the main page. One handler fires on a selector commit,
			// on the selector's setting load, on changes to three other settings, and when loading
			// completes. It is then invoked once for the initial state.
			EventHandler rowsHandler = new EventHandler(handler.ConfigureIgnitionRows);
			handler.control.AddSelectionCommitted(rowsHandler);
			handler.control.GetSetting().SettingLoaded += rowsHandler;
			Form.SettingsHandler[StringLookup.GetString(-766372840)].SettingChanged += rowsHandler;
			Form.SettingsHandler[StringLookup.GetString(-766371378)].SettingChanged += rowsHandler;
			Form.SettingsHandler[StringLookup.GetString(-766372469)].SettingChanged += rowsHandler;
			Form.SettingsHandler.LoadingCompleted += rowsHandler;
			rowsHandler(Form, EventArgs.Empty);
		}
	}

	private sealed class Host
	{
		public DataPanel Context;

		public SettingsForm2 Form;

		/// <summary>
		/// Builds two groups of twelve combos. The setting names take a 1-based suffix, and the
		/// captions are produced by string.Format with the same number.
		/// </summary>
		internal void BuildTimeTablePage(object e, EventArgs p)
		{
			ChannelContext5 channelContext = new ChannelContext5();
			channelContext.Host = this;
			channelContext.Panel = new SettingsLayout(Context);
			channelContext.Panel.AddGroup(StringLookup.GetString(-766392489), false, false);
			for (int i = 1; i <= 12; i++)
			{
				SettingComboBox2 comboBox = new SettingComboBox2();
				// The first group lists the form's TABLE_3D page entries.
				Form.AddPageEntries(comboBox, PageKind.TABLE_3D);
				comboBox.BindSetting(Form.SettingsHandler[StringLookup.GetString(-766392562) + i]);
				channelContext.Panel.AddOneLineControl(comboBox, string.Format(StringLookup.GetString(-766392532), i), string.Empty);
			}
			channelContext.Panel.AddGroup(StringLookup.GetString(-766392379), false, false);
			for (int j = 1; j <= 12; j++)
			{
				SettingComboBox2 comboBox2 = new SettingComboBox2();
				// The second group starts with an item of value 0, then adds the form's TABLE_2D
				// rows and removes two entries before binding.
				comboBox2.AddItem(StringLookup.GetString(-766377829), 0, (ParameterSlot)null);
				Form.FillTableRows(comboBox2, ActuatorTable.OperandKind.TABLE_2D);
				comboBox2.RemoveItem(1);
				comboBox2.RemoveItem(2);
				comboBox2.BindSetting(Form.SettingsHandler[StringLookup.GetString(-766392324) + j]);
				channelContext.Panel.AddOneLineControl(comboBox2, string.Format(StringLookup.GetString(-766392421), j), string.Empty);
			}
			// OnSettingsLoaded is invoked once directly. Nothing in this method subscribes it to
			// an event.
			new EventHandler(channelContext.OnSettingsLoaded)(Form, EventArgs.Empty);
		}
	}

	private sealed class CurveEditorHandlers
	{
		/// <summary>
		/// manualMode is set by the enable/disable handlers and decides whether OnRefreshClick
		/// loads data.
		/// </summary>
		public bool manualMode;

		public TrackBar trackBar;

		public SettingsForm2 parentForm;

		public BarChartControl curveGraph;

		public SettingComboBox2 valueControl;

		public DataPanel detailsPanel;

		public CaltaVex.DynSettingsGroupBox groupBox;

		/// <summary>
		/// Manual mode locks the track bar and writes 1 to the controlling setting.
		/// OnDisableManualClick reverses both, writing 0 and re-enabling the bar.
		/// </summary>
		internal void OnEnableManualClick(object e, EventArgs p)
		{
			manualMode = true;
			trackBar.Enabled = false;
			parentForm.SettingsHandler[StringLookup.GetString(-766481034)].ValueIntNoScaleNativeUnit = 1;
		}

		internal void OnDisableManualClick(object e, EventArgs p)
		{
			manualMode = false;
			trackBar.Enabled = true;
			parentForm.SettingsHandler[StringLookup.GetString(-766481034)].ValueIntNoScaleNativeUnit = 0;
		}

		/// <summary>
		/// Moves the track bar to 0 and clears the graph. Invalidate forces a repaint with the
		/// cleared data.
		/// </summary>
		internal void OnResetCurveClick(object e, EventArgs p)
		{
			trackBar.Value = 0;
			curveGraph.Reset();
			curveGraph.Invalidate();
		}

		/// <summary>
		/// Writes the graph's values to a text file, one value per line. An empty graph produces no
		/// dialog and no file.
		/// </summary>
		internal void OnExportClick(object e, EventArgs p)
		{
			List<uint> list = curveGraph.GetValues();
			if (list.Count != 0)
			{
				string extension = string.Empty;
				// Display modes 0 to 5 each pick an extension string. Any other mode leaves it
				// empty.
				switch (curveGraph.GetDisplayMode())
				{
				case 0:
					extension = StringLookup.GetString(-766481121);
					break;
				case 1:
					extension = StringLookup.GetString(-766481110);
					break;
				case 2:
					extension = StringLookup.GetString(-766481116);
					break;
				case 3:
					extension = StringLookup.GetString(-766481102);
					break;
				case 4:
					extension = StringLookup.GetString(-766480959);
					break;
				case 5:
					extension = StringLookup.GetString(-766480929);
					break;
				}
				SaveFileDialog saveFileDialog = new SaveFileDialog();
				saveFileDialog.Filter = StringLookup.GetString(-766480914);
				saveFileDialog.Title = StringLookup.GetString(-766480996);
				DateTime now = DateTime.Now;
				// The suggested file name is formatted from the current date and time, down to
				// seconds, together with the extension.
				saveFileDialog.FileName = string.Format(StringLookup.GetString(-766480989), new object[]
				{
					now.Year,
					now.Month,
					now.Day,
					now.Hour,
					now.Minute,
					now.Second,
					extension
				});
				DialogResult dialogResult = saveFileDialog.ShowDialog();
				if (saveFileDialog.FileName != string.Empty && dialogResult == DialogResult.OK)
				{
					// When the chosen name does not start with the looked-up prefix, every
					// occurrence of one looked-up substring gets the extension inserted before it,
					// because Replace affects all matches.
					if (!saveFileDialog.FileName.StartsWith(StringLookup.GetString(-766480798)))
					{
						saveFileDialog.FileName = saveFileDialog.FileName.Replace(StringLookup.GetString(-766480780), StringLookup.GetString(-766021639) + extension + StringLookup.GetString(-766480780));
					}
					// false means an existing file is overwritten, not appended to.
					StreamWriter streamWriter = new StreamWriter(saveFileDialog.FileName, false);
					for (int i = 0; i < list.Count; i++)
					{
						// A suffix is appended to each value. OnImportClick keeps only lines that
						// split into exactly two parts, so exported files are meant to read back.
						string str = list[i].ToString() + StringLookup.GetString(-766480866);
						streamWriter.WriteLine(str);
					}
					streamWriter.Flush();
					streamWriter.Close();
				}
			}
		}

		/// <summary>
		/// Reads values back into the graph. A line counts only if splitting on the separator gives
		/// exactly two non-empty parts and the first parses as an unsigned integer. Other lines,
		/// such as one holding a single field or a negative number, are skipped without error.
		/// </summary>
		internal void OnImportClick(object e, EventArgs p)
		{
			OpenFileDialog openFileDialog = new OpenFileDialog();
			openFileDialog.Filter = StringLookup.GetString(-766480914);
			openFileDialog.Title = StringLookup.GetString(-766480996);
			DialogResult dialogResult = openFileDialog.ShowDialog();
			if (openFileDialog.FileName != string.Empty && dialogResult == DialogResult.OK)
			{
				List<uint> list = new List<uint>();
				StreamReader streamReader = new StreamReader(openFileDialog.FileName);
				string[] separator = new string[] { StringLookup.GetString(-766004847) };
				string text = streamReader.ReadLine();
				while (text != null)
				{
					string[] array = text.Split(separator, StringSplitOptions.RemoveEmptyEntries);
					uint num;
					if (array.Length == 2 && uint.TryParse(array[0], out num))
					{
						list.Add(num);
					}
					text = streamReader.ReadLine();
				}
				streamReader.Close();
				// If no line qualified, the graph and track bar are left unchanged.
				if (list.Count != 0)
				{
					// 1000 maps to position 1.0 in OnTrackBarScrolled.
					trackBar.Value = 1000;
					curveGraph.Reset();
					curveGraph.LoadValues(list);
					curveGraph.Invalidate();
				}
			}
		}

		internal void OnRefreshClick(object e, EventArgs p)
		{
			// The form's ecuBlock49 is converted every time, but it is only shown when manual mode
			// is on.
			uint[] array = AppUtilities.ToUInt32Array(parentForm.ecuBlock49);
			if (manualMode)
			{
				// The display mode is taken from the value combo's setting before the values are
				// loaded.
				curveGraph.SetDisplayMode(valueControl.GetSetting().ValueIntNoScaleNativeUnit);
				trackBar.Value = trackBar.Maximum;
				curveGraph.LoadValues(array.ToList());
				curveGraph.Invalidate();
			}
		}

		internal void OnTrackBarScrolled(object e, EventArgs p)
		{
			// The bar value is divided by 1000.0 to get a fraction. For example, 250 scrolls to
			// 0.25.
			curveGraph.ScrollTo(trackBar.Value / 1000.0);
		}

		/// <summary>
		/// Only while the details panel is visible, the graph is widened to the group box minus
		/// twice its left offset, keeping equal margins. A box 800 wide with the graph at X = 12
		/// gives 776.
		/// </summary>
		internal void OnResizeGraph(object e, EventArgs p)
		{
			if (detailsPanel.Visible)
			{
				int num = groupBox.Width - curveGraph.Location.X * 2;
				curveGraph.Width = num;
			}
		}

		/// <summary>
		/// On a right-click, a new context menu with a single save-image item is built each time
		/// and shown at the click point.
		/// </summary>
		internal void OnGraphMouseDown(object e, MouseEventArgs p)
		{
			if (p.Button == MouseButtons.Right)
			{
				ContextMenu contextMenu = new ContextMenu();
				MenuItem menuItem = new MenuItem();
				menuItem.Text = StringLookup.GetString(-766480873);
				menuItem.Click += OnSaveImageClick;
				contextMenu.MenuItems.Add(menuItem);
				contextMenu.Show(curveGraph, p.Location);
			}
		}

		/// <summary>
		/// Renders the whole graph control, from its top-left corner, into a bitmap of the same
		/// size. It is saved as PNG whatever extension the chosen name has.
		/// </summary>
		internal void OnSaveImageClick(object e, EventArgs p)
		{
			SaveFileDialog saveFileDialog = new SaveFileDialog();
			saveFileDialog.Filter = StringLookup.GetString(-766480834);
			saveFileDialog.Title = StringLookup.GetString(-766000071);
			saveFileDialog.FileName = StringLookup.GetString(-766480701);
			DialogResult dialogResult = saveFileDialog.ShowDialog();
			if (saveFileDialog.FileName != string.Empty && dialogResult == DialogResult.OK)
			{
				Bitmap bitmap = new Bitmap(curveGraph.Width, curveGraph.Height);
				curveGraph.DrawToBitmap(bitmap, new Rectangle(default(Point), curveGraph.Size));
				bitmap.Save(saveFileDialog.FileName, ImageFormat.Png);
			}
		}
	}

	private sealed partial class CurveEditorContext
	{
		public DataPanel Context;

		public SettingsForm2 Form;
	}
}
