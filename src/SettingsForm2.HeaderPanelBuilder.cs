/*
 * Nested helper classes of SettingsForm2 each fill a DataPanel through a SettingsLayout: they add
 * titled groups, bind combo boxes, text boxes and inputs to named entries of
 * Owner.SettingsHandler, and add rows whose trailing number is a group tag that HideGroup and
 * ShowGroup later take. PageStateA27 and ToggleHandler show this directly: rows tagged 10 are
 * toggled by group 10. Most builders store their layout and key controls in a state object. They
 * then subscribe one handler on that object to setting-loaded, selection-committed and
 * loading-completed events, and call it once, so group visibility matches the current values
 * before any event fires. Visibility handlers hide their groups first, re-show them from the
 * current values, then call Relayout.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.Linq;

public sealed partial class SettingsForm2 : Form
{
	private sealed partial class ItemState
	{
		/// <summary>
		/// Hides groups 20, 30 and 1001 before deciding anything, so each group is shown only when
		/// its condition holds now. While SettingsHandler.IsLoading is true it returns at once and
		/// leaves visibility as it was.
		/// </summary>
		internal void HandleUnitChange(object e, EventArgs p)
		{
			if (Host.Owner.SettingsHandler.IsLoading)
			{
				return;
			}
			Notifier.HideGroup(20);
			Notifier.HideGroup(30);
			Notifier.HideGroup(1001);
			// Group 1001 is shown only when FirstSelector's value is exactly 114 or 115. A value
			// of 113, for example, leaves it hidden.
			if (FirstSelector.GetSetting().ValueIntNoScaleNativeUnit == 114 || FirstSelector.GetSetting().ValueIntNoScaleNativeUnit == 115)
			{
				Notifier.ShowGroup(1001);
			}
			// FlagSource's value is read as bit flags: bit 0 drives group 20 and bit 1 drives
			// group 30. A value of 3 shows both groups, a value of 2 shows only 30, and 0 shows
			// neither.
			if ((FlagSource.GetSetting().ValueIntNoScaleNativeUnit & 1) != 0)
			{
				Notifier.ShowGroup(20);
			}
			if ((FlagSource.GetSetting().ValueIntNoScaleNativeUnit & 2) != 0)
			{
				Notifier.ShowGroup(30);
			}
			// Relayout runs once after all hide and show calls, so the panel is arranged only
			// after visibility is final.
			Notifier.Relayout();
		}
	}

	/// <summary>
	/// Predicate over DataPanel that compares its label to ExpectedName with string ==, which is an
	/// exact, case-sensitive ordinal match. A null label matches only a null ExpectedName.
	/// </summary>
	private sealed class NameMatchFilter
	{
		public string ExpectedName;

		internal bool MatchesName(DataPanel e)
		{
			return e.GetLabel() == ExpectedName;
		}
	}

	/// <summary>
	/// Carries the target panel and the owning form for two callbacks. Both fields must be set
	/// before either callback runs.
	/// </summary>
	private sealed class PanelSetupHandler
	{
		public DataPanel Record;

		public SettingsForm2 Owner;

		/// <summary>
		/// Replaces the panel's label with the text that Owner.BuildLabelSeriesB builds for
		/// argument 3.
		/// </summary>
		internal void RefreshValue(object e, EventArgs p)
		{
			Record.Rename(Owner.BuildLabelSeriesB(3));
		}

		/// <summary>
		/// Builds the panel's controls. A StatusUpdateHandler keeps the layout and the unit combo
		/// box so that OnStatusTick can read them after this method returns.
		/// </summary>
		internal void BuildPanel(object e, EventArgs p)
		{
			StatusUpdateHandler state = new StatusUpdateHandler();
			state.Owner = this;
			state.Builder = new SettingsLayout(Record);
			state.Builder.AddGroup(StringLookup.GetString(-766376631), false, false);
			EventHandler handler = null;
			SettingTextBox textBox = new SettingTextBox();
			textBox.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766376618)]);
			state.Builder.AddOneLineControl(textBox, StringLookup.GetString(-766071907), string.Empty);
			// Each item pairs a display string with an integer: 0, 111, 113, 114 and 115.
			state.Setting = new SettingComboBox2();
			state.Setting.AddItem(StringLookup.GetString(-766362986), 0, (ParameterSlot)null);
			state.Setting.AddItem(StringLookup.GetString(-766377691), 111, (ParameterSlot)null);
			state.Setting.AddItem(StringLookup.GetString(-766377518), 113, (ParameterSlot)null);
			state.Setting.AddItem(StringLookup.GetString(-766377583), 114, (ParameterSlot)null);
			state.Setting.AddItem(StringLookup.GetString(-766376587), 115, (ParameterSlot)null);
			state.Setting.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766016803)]);
			// The trailing 10 tags this row into group 10, so a later HideGroup(10) or
			// ShowGroup(10) acts on it together with the table added next.
			state.Builder.CreateOneLineControl(state.Setting, StringLookup.GetString(-766376502), string.Empty, 10);
			SettingsDisplayControl value = Owner.CreateSettingBinding(StringLookup.GetString(-766107385), state.Builder);
			// This table shares tag 10 with the combo row above. The table in the second group
			// uses tag 1001 instead.
			state.Builder.AddTableControl(value, StringLookup.GetString(-766376631), StringLookup.GetString(-766377272), StringLookup.GetString(-766098938), StringLookup.GetString(-766098914), 10);
			state.Builder.AddGroup(StringLookup.GetString(-766362326), false, false);
			SettingsDisplayControl value2 = Owner.CreateSettingBinding(StringLookup.GetString(-766376469), state.Builder);
			state.Builder.AddTableControl(value2, StringLookup.GetString(-766376567), StringLookup.GetString(-766362118), StringLookup.GetString(-766098938), StringLookup.GetString(-766098914), 1001);
			// The same delegate is subscribed to the combo's SettingLoaded, the user's selection
			// commit and SettingsHandler.LoadingCompleted. It therefore runs after a load, after a
			// manual change and once loading ends.
			handler = state.OnStatusTick;
			state.Setting.GetSetting().SettingLoaded += handler;
			state.Setting.AddSelectionCommitted(handler);
			Owner.SettingsHandler.LoadingCompleted += handler;
			// A direct first call with EventArgs.Empty sets the initial state without waiting for
			// any event.
			handler(Owner, EventArgs.Empty);
		}
	}

	/// <summary>
	/// Builds a panel in the same pattern: a two-item combo with values 0 and 1, three inputs and
	/// two tables, all tagged into group 10 and driven by
	/// SettingsStatusUpdater.UpdateSettingsStatus.
	/// </summary>
	private sealed class CalibrationNodeState
	{
		public DataPanel Record;

		public SettingsForm2 Owner;

		internal void BuildSettingsPanel(object e, EventArgs p)
		{
			SettingsStatusUpdater state = new SettingsStatusUpdater();
			state.Parent = this;
			state.Writer = new SettingsLayout(Record);
			state.Writer.AddGroup(StringLookup.GetString(-766258702), false, false);
			state.Panel = new SettingComboBox2();
			state.Panel.AddItem(StringLookup.GetString(-766301270), 0, (ParameterSlot)null);
			state.Panel.AddItem(StringLookup.GetString(-766300574), 1, (ParameterSlot)null);
			state.Panel.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766258795)]);
			state.Writer.AddOneLineControl(state.Panel, StringLookup.GetString(-766258616), string.Empty);
			EventHandler eventHandler = null;
			EcuSettingInput input = new EcuSettingInput();
			input.Bind(Owner.SettingsHandler[StringLookup.GetString(-766258595)]);
			state.Writer.CreateOneLineControl(input, StringLookup.GetString(-766310658), StringLookup.GetString(-766296420), 10);
			EcuSettingInput input2 = new EcuSettingInput();
			input2.Bind(Owner.SettingsHandler[StringLookup.GetString(-766258562)]);
			state.Writer.CreateOneLineControl(input2, StringLookup.GetString(-766258669), StringLookup.GetString(-766000775), 10);
			EcuSettingInput input3 = new EcuSettingInput();
			input3.Bind(Owner.SettingsHandler[StringLookup.GetString(-766258628)]);
			state.Writer.CreateOneLineControl(input3, StringLookup.GetString(-766258473), StringLookup.GetString(-766000775), 10);
			SettingsDisplayControl value = Owner.CreateSettingBinding(StringLookup.GetString(-766258442), state.Writer);
			state.Writer.AddTableControl(value, StringLookup.GetString(-766258526), StringLookup.GetString(-766087857), StringLookup.GetString(-766088011), StringLookup.GetString(-766310330), 10);
			SettingsDisplayControl value2 = Owner.CreateSettingBinding(StringLookup.GetString(-766258509), state.Writer);
			state.Writer.AddTableControl(value2, StringLookup.GetString(-766258321), StringLookup.GetString(-766258420), StringLookup.GetString(-766088011), StringLookup.GetString(-766310330), 10);
			// The handler is assigned only after every control exists, so none of the
			// subscriptions below can fire before the layout is complete.
			eventHandler = state.UpdateSettingsStatus;
			state.Panel.GetSetting().SettingLoaded += eventHandler;
			state.Panel.AddSelectionCommitted(eventHandler);
			Owner.SettingsHandler.LoadingCompleted += eventHandler;
			eventHandler(Owner, EventArgs.Empty);
		}
	}

	/// <summary>
	/// Builds four numbered row groups. Prefix is not read by BuildRows.
	/// </summary>
	private sealed class ParentFormHolder
	{
		public DataPanel Record;

		public SettingsForm2 Owner;

		public string Prefix;

		internal void BuildRows(object e, EventArgs p)
		{
			LoadingGuardUpdater state = new LoadingGuardUpdater();
			state.Holder = this;
			state.LoadOutput = new SettingsLayout(Record);
			// Runs for i = 1 to 4 inclusive. The index is formatted into the group title and the
			// setting keys, so each row binds its own settings.
			for (int i = 1; i <= 4; i++)
			{
				// A new RowValueTrigger is created on each pass, so each button's Click handler
				// keeps its own rowIndex. A single shared instance would leave every button
				// reporting the last index, 4.
				RowValueTrigger trigger = new RowValueTrigger();
				trigger.context = state;
				trigger.rowIndex = i;
				trigger.context.LoadOutput.AddGroup(string.Format(StringLookup.GetString(-766392636), trigger.rowIndex), false, false);
				SettingComboBox2 comboBox = new SettingComboBox2();
				comboBox.AddItem(StringLookup.GetString(-766160180), 0, (ParameterSlot)null);
				comboBox.AddItem(StringLookup.GetString(-766299448), 1, (ParameterSlot)null);
				comboBox.BindSetting(Owner.SettingsHandler[string.Format(StringLookup.GetString(-766392598), trigger.rowIndex)]);
				trigger.context.LoadOutput.AddOneLineControl(comboBox, string.Format(StringLookup.GetString(-766392586), trigger.rowIndex), string.Empty);
				SettingTextBox textBox = new SettingTextBox();
				textBox.BindSetting(Owner.SettingsHandler[string.Format(StringLookup.GetString(-766392688), trigger.rowIndex)]);
				textBox.Width = 200;
				trigger.context.LoadOutput.AddOneLineControl(textBox, StringLookup.GetString(-766071907), string.Empty);
				AutoSizeButton button = new AutoSizeButton();
				// Each row's button starts hidden, and nothing in this method makes it visible.
				button.Visible = false;
				button.BackColor = Color.Transparent;
				button.Text = StringLookup.GetString(-766392642);
				button.Width = 200;
				trigger.context.LoadOutput.AddOneLineControl(button, StringLookup.GetString(-766392512), string.Empty);
				button.Click += trigger.OnRowValueChanged;
			}
			// FinishWhenLoaded is called once here and is not subscribed to any event in this
			// method.
			EventHandler eventHandler = state.FinishWhenLoaded;
			eventHandler(Owner, EventArgs.Empty);
		}
	}

	/// <summary>
	/// Builds a panel whose input rows and table are tagged 10. ToggleHandler shows them only when
	/// the 0/1 combo is non-zero.
	/// </summary>
	private sealed class PageStateA27
	{
		public DataPanel Record;

		public SettingsForm2 Owner;

		internal void BuildSecondaryPanel(object e, EventArgs p)
		{
			ToggleHandler state = new ToggleHandler();
			state.Parent = this;
			state.Group = new SettingsLayout(Record);
			state.Group.AddGroup(StringLookup.GetString(-766416567), false, false);
			state.Setting = new SettingComboBox2();
			state.Setting.AddItem(StringLookup.GetString(-766160180), 0, (ParameterSlot)null);
			state.Setting.AddItem(StringLookup.GetString(-766299448), 1, (ParameterSlot)null);
			state.Setting.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766416544)]);
			state.Group.AddOneLineControl(state.Setting, StringLookup.GetString(-766416632), string.Empty);
			EventHandler eventHandler = null;
			EcuSettingInput input = new EcuSettingInput();
			input.Bind(Owner.SettingsHandler[StringLookup.GetString(-766416624)]);
			state.Group.CreateOneLineControl(input, StringLookup.GetString(-766416580), StringLookup.GetString(-766272609), 10);
			EcuSettingInput input2 = new EcuSettingInput();
			input2.Bind(Owner.SettingsHandler[StringLookup.GetString(-766416433)]);
			state.Group.CreateOneLineControl(input2, StringLookup.GetString(-766306008), StringLookup.GetString(-766416427), 10);
			EcuSettingInput input3 = new EcuSettingInput();
			input3.Bind(Owner.SettingsHandler[StringLookup.GetString(-766416414)]);
			state.Group.CreateOneLineControl(input3, StringLookup.GetString(-766305710), StringLookup.GetString(-766416503), 10);
			SettingsDisplayControl value = Owner.CreateSettingBinding(StringLookup.GetString(-766416483), state.Group);
			state.Group.AddTableControl(value, StringLookup.GetString(-766416449), StringLookup.GetString(-766416291), string.Empty, 10);
			// ApplyToggle is hooked to commit, load and loading-completed, then called once to set
			// the initial visibility of group 10.
			eventHandler = state.ApplyToggle;
			state.Setting.AddSelectionCommitted(eventHandler);
			state.Setting.GetSetting().SettingLoaded += eventHandler;
			Owner.SettingsHandler.LoadingCompleted += eventHandler;
			eventHandler(Owner, EventArgs.Empty);
		}
	}

	/// <summary>
	/// Builds a three-option mode combo and twelve channel buttons. Their visibility and actions
	/// are driven through ConnectionHost and MouseHighlightHandler.
	/// </summary>
	private sealed class GridBuilder
	{
		public DataPanel Record;

		public SettingsForm2 Owner;

		internal void BuildGrid(object e, EventArgs p)
		{
			MouseHighlightHandler handler;
			ConnectionHost host = new ConnectionHost();
			host.Host = this;
			host.Layout = new SettingsLayout(Record);
			host.Layout.AddGroup(StringLookup.GetString(-766481354), false, false);
			SettingComboBox2 comboBox = new SettingComboBox2();
			comboBox.AddItem(StringLookup.GetString(-766160318), 0, (ParameterSlot)null);
			comboBox.AddItem(StringLookup.GetString(-766160285), 1, (ParameterSlot)null);
			comboBox.AddItem(StringLookup.GetString(-766481193), 2, (ParameterSlot)null);
			comboBox.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766481157)]);
			host.Layout.AddOneLineControl(comboBox, StringLookup.GetString(-766481264), string.Empty);
			host.Layout.AddGroup(StringLookup.GetString(-766481222), false, false);
			// Channels run from 0 to 11. The row label uses i + 1, so users see rows 1 to 12, and
			// each row's group tag is Channel + 100, giving 100 to 111.
			for (int i = 0; i < 12; i++)
			{
				// A separate MouseHighlightHandler per button keeps each button's Channel index
				// distinct for its mouse events.
				handler = new MouseHighlightHandler();
				handler.State = host;
				string text = StringLookup.GetString(-766376049) + (i + 1);
				handler.Channel = i;
				handler.Button = new AutoSizeButton();
				handler.Button.BackColor = Color.Transparent;
				handler.Button.Text = StringLookup.GetString(-766481041);
				handler.Button.Width = 140;
				handler.State.Layout.CreateOneLineControl(handler.Button, text, string.Empty, handler.Channel + 100);
				// Both press and release are forwarded, so the handler receives a matched pair of
				// events for each click.
				handler.Button.MouseDown += handler.OnMouseDown;
				handler.Button.MouseUp += handler.OnMouseUp;
			}
			EventHandler eventHandler = host.OnValueChanged;
			// OnValueChanged reacts to a setting other than the combo's own, as well as to combo
			// commits and the end of loading.
			Owner.SettingsHandler[StringLookup.GetString(-766095579)].SettingChanged += eventHandler;
			comboBox.AddSelectionCommitted(eventHandler);
			Owner.SettingsHandler.LoadingCompleted += eventHandler;
			// Relayout is called before the first handler call so that the twelve new rows are
			// arranged first.
			host.Layout.Relayout();
			eventHandler(Owner, EventArgs.Empty);
		}
	}

	/// <summary>
	/// Builds the largest panel. It contains command buttons, several mode combos, read-only and
	/// editable inputs, a value label and a four-column grid, all coordinated through a
	/// LogTableView instance.
	/// </summary>
	private sealed class HeaderPanelBuilder
	{
		public DataPanel Record;

		public SettingsForm2 Owner;

		/// <summary>
		/// LogTableView holds the layout, the grid and the controls that its callbacks
		/// (SendPanelCommands, UpdateTimeLabel, RebuildRows, CycleStepValue) need after this method
		/// returns.
		/// </summary>
		internal void BuildHeaderPanel(object e, EventArgs p)
		{
			LogTableView view = new LogTableView();
			view.Context = this;
			view.Commands = new SettingsLayout(Record);
			view.Commands.AddGroup(StringLookup.GetString(-766298228), false, false);
			SettingComboBox2 stepBox;
			// This button starts hidden. Its click runs RefreshGrid, which only calls
			// Owner.CheckEcuVersion.
			AutoSizeButton button = new AutoSizeButton();
			button.Visible = false;
			button.BackColor = Color.Transparent;
			button.Text = StringLookup.GetString(-766298210);
			button.AutoSize = true;
			button.Image = ImageResources.GetBitmap27();
			button.TextImageRelation = TextImageRelation.ImageBeforeText;
			button.ImageAlign = ContentAlignment.MiddleRight;
			button.TextAlign = ContentAlignment.MiddleCenter;
			button.ForeColor = Color.LightGray;
			view.Commands.AddOneLineControl(button, string.Empty, string.Empty);
			button.Click += RefreshGrid;
			AutoSizeButton button2 = new AutoSizeButton();
			button2.Visible = false;
			button2.BackColor = Color.Transparent;
			button2.Text = StringLookup.GetString(-766298203);
			button2.AutoSize = true;
			button2.Image = ImageResources.GetBitmap2();
			button2.TextImageRelation = TextImageRelation.ImageBeforeText;
			button2.ImageAlign = ContentAlignment.MiddleRight;
			button2.TextAlign = ContentAlignment.MiddleCenter;
			button2.ForeColor = Color.LightGray;
			view.Commands.CreateOneLineControl(button2, string.Empty, string.Empty, 999);
			// Opens channel selection. It reads the stored count and that setting's MaxVal as a
			// cap, collects the channel ids held in numbered slot settings, and remembers each
			// id's paired value. Confirmed choices are then written back into the slots in order.
			button2.Click += delegate(object sender, EventArgs args)
			{
				int num = Owner.SettingsHandler[StringLookup.GetString(-766017103)].ValueIntNoScaleNativeUnit;
				int num2 = (int)Owner.SettingsHandler[StringLookup.GetString(-766017103)].MaxVal;
				List<int> list = new List<int>();
				Dictionary<int, int> dictionary = new Dictionary<int, int>();
				// Reads only min(count, max) slots. For example, a count of 5 with a max of 4
				// reads slots 1 to 4.
				for (int j = 0; j < Math.Min(num, num2); j++)
				{
					int num3 = j + 1;
					int num4 = Owner.SettingsHandler[StringLookup.GetString(-766002640) + num3].ValueIntNoScaleNativeUnit;
					// Ids without a RealtimeData entry are left out of both the preselection list
					// and the dictionary. If the dialog is confirmed, they are not written back.
					if (Owner.RealtimeData[num4] != null)
					{
						list.Add(num4);
						dictionary[num4] = Owner.SettingsHandler[StringLookup.GetString(-766016936) + num3].ValueIntNoScaleNativeUnit;
					}
				}
				// The list is passed by ref so the dialog can return the new ordered selection.
				// The cap is passed as its limit, and nothing is written unless the result is OK.
				if (ChannelSelectForm.SelectChannels(Owner.RealtimeData, ref list, false, false, num2) == DialogResult.OK)
				{
					// The new count is clipped to the cap even if more ids come back.
					num = Math.Min(list.Count, num2);
					// Slots 1 to num are rewritten in list order. SendLoadedEvent after each write
					// lets bound controls pick up the new value.
					for (int k = 0; k < num; k++)
					{
						int num5 = k + 1;
						Owner.SettingsHandler[StringLookup.GetString(-766002640) + num5].ValueIntNoScaleNativeUnit = list[k];
						Owner.SettingsHandler[StringLookup.GetString(-766002640) + num5].SendLoadedEvent();
						// The paired value follows its channel id, not its slot. If channel 7 had
						// value 3 in slot 2 and now comes first, slot 1 gets 3. Newly chosen ids
						// get 0.
						int val = 0;
						if (dictionary.TryGetValue(list[k], out var value))
						{
							val = value;
						}
						Owner.SettingsHandler[StringLookup.GetString(-766016936) + num5].ValueIntNoScaleNativeUnit = val;
						Owner.SettingsHandler[StringLookup.GetString(-766016936) + num5].SendLoadedEvent();
					}
					// When num is below 170 and 498 was not selected, 498 is appended in the next
					// slot with paired value 0 and the count grows by one. For example, 5
					// selections put 498 in slot 6 and set the count to 6.
					if (170 > num && !list.Contains(498))
					{
						num++;
						Owner.SettingsHandler[StringLookup.GetString(-766002640) + num].ValueIntNoScaleNativeUnit = 498;
						Owner.SettingsHandler[StringLookup.GetString(-766002640) + num].SendLoadedEvent();
						Owner.SettingsHandler[StringLookup.GetString(-766016936) + num].ValueIntNoScaleNativeUnit = 0;
						Owner.SettingsHandler[StringLookup.GetString(-766016936) + num].SendLoadedEvent();
					}
					// The count is written last, after all slots are filled. Slots above the new
					// count keep their old values, and the count decides how many are used.
					Owner.SettingsHandler[StringLookup.GetString(-766017103)].ValueIntNoScaleNativeUnit = num;
					Owner.SettingsHandler[StringLookup.GetString(-766017103)].SendLoadedEvent();
				}
			};
			view.Commands.AddGroup(StringLookup.GetString(-766298043), false, false);
			SettingComboBox2 comboBox = new SettingComboBox2();
			comboBox.AddItem(StringLookup.GetString(-766301270), 0, (ParameterSlot)null);
			comboBox.AddItem(StringLookup.GetString(-766300574), 1, (ParameterSlot)null);
			comboBox.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-765993476)]);
			view.Commands.AddOneLineControl(comboBox, StringLookup.GetString(-766298016), string.Empty);
			// ToggleControl and ModeControl are stored on view, unlike the plain combo above, so
			// view's methods can reach them.
			view.ToggleControl = new SettingComboBox2();
			view.ToggleControl.AddItem(StringLookup.GetString(-766297995), 0, (ParameterSlot)null);
			view.ToggleControl.AddItem(StringLookup.GetString(-766298085), 1, (ParameterSlot)null);
			view.ToggleControl.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766298068)]);
			view.Commands.CreateOneLineControl(view.ToggleControl, StringLookup.GetString(-766297908), string.Empty, 1000);
			view.ModeControl = new SettingComboBox2();
			view.ModeControl.AddItem(StringLookup.GetString(-766160360), 0, (ParameterSlot)null);
			view.ModeControl.AddItem(StringLookup.GetString(-766297904), 1, (ParameterSlot)null);
			view.ModeControl.AddItem(StringLookup.GetString(-766297973), 2, (ParameterSlot)null);
			view.ModeControl.AddItem(StringLookup.GetString(-766297945), 3, (ParameterSlot)null);
			view.ModeControl.AddItem(StringLookup.GetString(-766297769), 4, (ParameterSlot)null);
			view.ModeControl.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766297744)]);
			view.Commands.AddOneLineControl(view.ModeControl, StringLookup.GetString(-766297851), string.Empty);
			// Item values are 10, 20, 25, 50, 75 and 100, followed by 101, 102 and 103. The same
			// key string names both the bound setting and the row label.
			stepBox = new SettingComboBox2();
			stepBox.AddItem(StringLookup.GetString(-766297815), 10, (ParameterSlot)null);
			stepBox.AddItem(StringLookup.GetString(-766297819), 20, (ParameterSlot)null);
			stepBox.AddItem(StringLookup.GetString(-766297807), 25, (ParameterSlot)null);
			stepBox.AddItem(StringLookup.GetString(-766297651), 50, (ParameterSlot)null);
			stepBox.AddItem(StringLookup.GetString(-766297639), 75, (ParameterSlot)null);
			stepBox.AddItem(StringLookup.GetString(-766297643), 100, (ParameterSlot)null);
			stepBox.AddItem(StringLookup.GetString(-766297630), 101, (ParameterSlot)null);
			stepBox.AddItem(StringLookup.GetString(-766297601), 102, (ParameterSlot)null);
			stepBox.AddItem(StringLookup.GetString(-766297716), 103, (ParameterSlot)null);
			stepBox.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766297702)]);
			view.Commands.AddOneLineControl(stepBox, StringLookup.GetString(-766297702), string.Empty);
			// Read-only input bound to the count setting that the channel-selection handler
			// rewrites, so it shows the current count.
			EcuSettingInput countInput = new EcuSettingInput();
			countInput.ReadOnly = true;
			countInput.BackColor = Color.LightGray;
			countInput.Bind(Owner.SettingsHandler[StringLookup.GetString(-766017103)]);
			view.Commands.CreateOneLineControl(countInput, StringLookup.GetString(-766297694), string.Empty, 999);
			view.ValueLabel = new Label();
			view.ValueLabel.Text = StringLookup.GetString(-766025016);
			view.ValueLabel.Width = 400;
			view.ValueLabel.TextAlign = ContentAlignment.MiddleLeft;
			view.Commands.AddOneLineControl(view.ValueLabel, StringLookup.GetString(-766297525), string.Empty);
			// RowChanged is pointed at UpdateTimeLabel and later subscribed to three
			// SettingChanged events and VersionUpdated.
			view.RowChanged = view.UpdateTimeLabel;
			view.Commands.AddGroup(StringLookup.GetString(-766297496), false, false);
			Label label = new Label();
			label.ForeColor = Color.White;
			label.AutoSize = true;
			label.Text = StringLookup.GetString(-766297485) + Environment.NewLine + StringLookup.GetString(-766297563);
			// The label and the three inputs below share group tag 2222, so they can be shown or
			// hidden together.
			view.Commands.CreateOneLineControl(label, string.Empty, string.Empty, 2222);
			EcuSettingInput input2 = new EcuSettingInput();
			input2.Bind(Owner.SettingsHandler[StringLookup.GetString(-766297348)]);
			view.Commands.CreateOneLineControl(input2, StringLookup.GetString(-766297457), string.Empty, 2222);
			EcuSettingInput input3 = new EcuSettingInput();
			input3.Bind(Owner.SettingsHandler[StringLookup.GetString(-766297451)]);
			view.Commands.CreateOneLineControl(input3, StringLookup.GetString(-766297416), StringLookup.GetString(-766119691), 2222);
			EcuSettingInput input4 = new EcuSettingInput();
			input4.Bind(Owner.SettingsHandler[StringLookup.GetString(-766297266)]);
			view.Commands.CreateOneLineControl(input4, StringLookup.GetString(-766297262), StringLookup.GetString(-766297222), 2222);
			view.Commands.AddGroup(StringLookup.GetString(-766000985), false, false);
			// Grid settings: four columns, one fixed header row, column-wise selection, copy-only
			// clipboard and no sorting.
			view.Grid = new SourceGrid.Grid();
			view.Grid.SelectionMode = SourceGrid.GridSelectionMode.Column;
			view.Grid.ColumnsCount = 4;
			view.Grid.FixedRows = 1;
			view.Grid.ClipboardMode = SourceGrid.ClipboardMode.Copy;
			view.Grid.BorderStyle = BorderStyle.None;
			view.Grid.EnableSort = false;
			view.Grid.Width = 700;
			view.Grid.Height = 500;
			view.Commands.CreateOneLineControl(view.Grid, string.Empty, string.Empty, 999);
			// One header view, with a gray background, no border and a bold version of
			// Owner.dataGrid's font, is shared by all four header cells.
			SourceGrid.Cells.Views.ColumnHeader columnHeader = new SourceGrid.Cells.Views.ColumnHeader();
			DevAge.Drawing.VisualElements.ColumnHeader columnHeader2 = new DevAge.Drawing.VisualElements.ColumnHeader();
			columnHeader2.BackColor = Color.Gray;
			columnHeader2.Border = DevAge.Drawing.RectangleBorder.NoBorder;
			columnHeader.Background = columnHeader2;
			columnHeader.Font = new Font(Owner.dataGrid.Font, FontStyle.Bold);
			// Row 0 is inserted before cells [0, c] are assigned, because those cells need an
			// existing row.
			view.Grid.Rows.Insert(0);
			view.Grid[0, 0] = new SourceGrid.Cells.ColumnHeader(StringLookup.GetString(-766034389));
			view.Grid[0, 1] = new SourceGrid.Cells.ColumnHeader(StringLookup.GetString(-766297309));
			view.Grid[0, 2] = new SourceGrid.Cells.ColumnHeader(StringLookup.GetString(-766297281));
			view.Grid[0, 3] = new SourceGrid.Cells.ColumnHeader(StringLookup.GetString(-766297152));
			view.Grid[0, 0].View = columnHeader;
			view.Grid[0, 1].View = columnHeader;
			view.Grid[0, 2].View = columnHeader;
			view.Grid[0, 3].View = columnHeader;
			// Column widths total 30 + 170 + 360 + 118 = 678, which fits inside the 700-pixel
			// grid.
			view.Grid.Columns[0].Width = 30;
			view.Grid.Columns[1].Width = 170;
			view.Grid.Columns[2].Width = 360;
			view.Grid.Columns[3].Width = 118;
			// A single button controller is created here. Its Executed event runs CycleStepValue,
			// and it is kept on view for later use.
			view.ActionButton = new SourceGrid.Cells.Controllers.Button();
			view.ActionButton.Executed += view.CycleStepValue;
			view.Refreshed = view.RebuildRows;
			// SendPanelCommands runs on load and commit of the mode, toggle and step combos, on
			// VersionUpdated, on changes to the count and when loading completes.
			EventHandler eventHandler = view.SendPanelCommands;
			Owner.SettingsHandler[StringLookup.GetString(-766297702)].SettingChanged += view.RowChanged;
			Owner.SettingsHandler[StringLookup.GetString(-766017103)].SettingChanged += view.RowChanged;
			Owner.SettingsHandler[StringLookup.GetString(-766298068)].SettingChanged += view.RowChanged;
			view.ModeControl.GetSetting().SettingLoaded += eventHandler;
			view.ModeControl.AddSelectionCommitted(eventHandler);
			view.ToggleControl.GetSetting().SettingLoaded += eventHandler;
			view.ToggleControl.AddSelectionCommitted(eventHandler);
			stepBox.GetSetting().SettingLoaded += eventHandler;
			stepBox.AddSelectionCommitted(eventHandler);
			Owner.SettingsHandler.VersionUpdated += eventHandler;
			Owner.SettingsHandler[StringLookup.GetString(-766017103)].SettingChanged += eventHandler;
			Owner.SettingsHandler.LoadingCompleted += eventHandler;
			Owner.SettingsHandler.VersionUpdated += view.RowChanged;
			// The first calls run in order: commands, then the label, then the grid rows. This
			// initialises the panel from current values.
			eventHandler(Owner, EventArgs.Empty);
			view.RowChanged(Owner, EventArgs.Empty);
			view.Refreshed(Owner, EventArgs.Empty);
		}

		/// <summary>
		/// Used by the hidden header button. It only asks the owning form to check the ECU version.
		/// </summary>
		internal void RefreshGrid(object e, EventArgs p)
		{
			Owner.CheckEcuVersion();
		}
	}

	private sealed class MainLayoutState
	{
		/// <summary>
		/// Zero means no reading has been latched yet. ApplyReading latches the first available
		/// reading, and ResetState clears it.
		/// </summary>
		public byte ReadingLatched;

		public Label StatusLabel;

		public SettingsLayout ButtonGroup;

		public SettingComboBox2 ModeSetting;

		public SettingComboBox2 SecondModeSetting;

		public AlarmNodeState Watched;

		/// <summary>
		/// Acts only when RealtimeData[924] exists and nothing is latched. It stores the value cast
		/// to byte, shows the value in lime and hides groups by threshold. A reading of 4 hides 109
		/// to 113 and 115, while 3 also hides 104 to 107 and 114. A reading of 0 leaves the latch
		/// at 0, so the next call runs again.
		/// </summary>
		internal void ApplyReading(object e, EventArgs p)
		{
			double num = 0.0;
			int num2 = 924;
			if (Watched.Owner.RealtimeData[num2] != null)
			{
				if (ReadingLatched == 0)
				{
					ReadingLatched = (byte)Watched.Owner.RealtimeData[num2].GetValue();
					Label label = StatusLabel;
					string text = StringLookup.GetString(-766266791);
					double num3 = Watched.Owner.RealtimeData[num2].GetValue();
					num = num3;
					label.Text = text + num;
					StatusLabel.ForeColor = Color.Lime;
					if (ReadingLatched <= 4)
					{
						ButtonGroup.HideGroup(109);
						ButtonGroup.HideGroup(110);
						ButtonGroup.HideGroup(111);
						ButtonGroup.HideGroup(112);
						ButtonGroup.HideGroup(113);
						ButtonGroup.HideGroup(115);
					}
					if (ReadingLatched <= 3)
					{
						ButtonGroup.HideGroup(104);
						ButtonGroup.HideGroup(105);
						ButtonGroup.HideGroup(106);
						ButtonGroup.HideGroup(107);
						ButtonGroup.HideGroup(114);
					}
					ButtonGroup.Relayout();
				}
			}
		}

		/// <summary>
		/// Shows a red status text, re-shows groups 104 to 108 and 114, and restores 109 to 115
		/// according to ModeSetting. It then clears the latch so the next ApplyReading acts again.
		/// </summary>
		internal void ResetState(object e, EventArgs p)
		{
			StatusLabel.Text = StringLookup.GetString(-766266769);
			StatusLabel.ForeColor = Color.Red;
			ButtonGroup.ShowGroup(104);
			ButtonGroup.ShowGroup(105);
			ButtonGroup.ShowGroup(106);
			ButtonGroup.ShowGroup(107);
			ButtonGroup.ShowGroup(108);
			ButtonGroup.ShowGroup(114);
			// A mode value of 1 shows all six extra groups, 2 shows only 109 and 110, and any
			// other value adds none.
			if (ModeSetting.GetSetting().ValueIntNoScaleNativeUnit == 1)
			{
				ButtonGroup.ShowGroup(109);
				ButtonGroup.ShowGroup(110);
				ButtonGroup.ShowGroup(111);
				ButtonGroup.ShowGroup(112);
				ButtonGroup.ShowGroup(113);
				ButtonGroup.ShowGroup(115);
			}
			else if (ModeSetting.GetSetting().ValueIntNoScaleNativeUnit == 2)
			{
				ButtonGroup.ShowGroup(109);
				ButtonGroup.ShowGroup(110);
			}
			ReadingLatched = 0;
			ButtonGroup.Relayout();
		}

		/// <summary>
		/// Skipped while loading. Groups 101 and 102 both show for SecondModeSetting values 2, 4, 5
		/// or 8. A value of 3 shows only 101, and any other value leaves both hidden.
		/// </summary>
		internal void ApplyMode(object e, EventArgs p)
		{
			if (Watched.Owner.SettingsHandler.IsLoading)
			{
				return;
			}
			ButtonGroup.HideGroup(101);
			ButtonGroup.HideGroup(102);
			if (SecondModeSetting.GetSetting().ValueIntNoScaleNativeUnit == 2 || SecondModeSetting.GetSetting().ValueIntNoScaleNativeUnit == 4 || SecondModeSetting.GetSetting().ValueIntNoScaleNativeUnit == 5 || SecondModeSetting.GetSetting().ValueIntNoScaleNativeUnit == 8)
			{
				ButtonGroup.ShowGroup(101);
				ButtonGroup.ShowGroup(102);
			}
			if (SecondModeSetting.GetSetting().ValueIntNoScaleNativeUnit == 3)
			{
				ButtonGroup.ShowGroup(101);
			}
			// Groups 109 to 113 and 115 are hidden first and then re-shown using the same
			// ModeSetting rule as ResetState.
			ButtonGroup.HideGroup(109);
			ButtonGroup.HideGroup(110);
			ButtonGroup.HideGroup(111);
			ButtonGroup.HideGroup(112);
			ButtonGroup.HideGroup(113);
			ButtonGroup.HideGroup(115);
			if (ModeSetting.GetSetting().ValueIntNoScaleNativeUnit == 1)
			{
				ButtonGroup.ShowGroup(109);
				ButtonGroup.ShowGroup(110);
				ButtonGroup.ShowGroup(111);
				ButtonGroup.ShowGroup(112);
				ButtonGroup.ShowGroup(113);
				ButtonGroup.ShowGroup(115);
			}
			else if (ModeSetting.GetSetting().ValueIntNoScaleNativeUnit == 2)
			{
				ButtonGroup.ShowGroup(109);
				ButtonGroup.ShowGroup(110);
			}
			ButtonGroup.Relayout();
		}
	}

	private sealed class ToggleHandler
	{
		public SettingsLayout Group;

		public SettingComboBox2 Setting;

		public PageStateA27 Parent;

		/// <summary>
		/// Skipped while loading. Otherwise group 10 is hidden, then shown again for any non-zero
		/// value, so 1 or 5 show it and 0 hides it.
		/// </summary>
		internal void ApplyToggle(object e, EventArgs p)
		{
			if (Parent.Owner.SettingsHandler.IsLoading)
			{
				return;
			}
			Group.HideGroup(10);
			if (Setting.GetSetting().ValueIntNoScaleNativeUnit != 0)
			{
				Group.ShowGroup(10);
			}
			Group.Relayout();
		}
	}

	private sealed partial class ContextHolder2
	{
		public DataPanel Context;

		public SettingsForm2 Form;
	}
}
