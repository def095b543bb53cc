/*
 * Builds parts of a settings form and keeps their visible groups in step with current setting
 * values. The builder methods (BuildLayout, BuildIndexedPanel, BuildOutputPanel) wrap a panel in a
 * SettingsLayout, add groups and controls bound to entries of the form's SettingsHandler, attach
 * one handler to selection, load and loading-completed events, and call it once. The state classes
 * hold the layout and the controls their handlers read. The handlers return early while
 * SettingsHandler.IsLoading is true, hide a fixed set of numbered groups, show some again from
 * integer setting values, and end with Relayout. The numbers passed when controls are created
 * match the numbers these handlers hide and show, for example 41, 42 and 61 to 63 in the output
 * panel.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using CaltaVex;

public sealed partial class SettingsForm2 : Form
{
	private sealed partial class ConfigurationHost
	{
		/// <summary>
		/// Fills the layout with a mode combo box, bound inputs and check boxes, a hidden toggle
		/// button, sixteen check box and button rows and twelve more, then hooks the form's KeyDown
		/// and several setting events to CommandContext handlers. Every control and handler is
		/// reached through commandContext, so that object must be fully filled before the final
		/// handler call at the end.
		/// </summary>
		internal void BuildLayout(object e, EventArgs p)
		{
			// The handlers attached below are methods of this object, so it keeps the builder,
			// selector, button and button lists alive after this method returns.
			CommandContext commandContext = new CommandContext();
			commandContext.Host = this;
			commandContext.Active = false;
			commandContext.Builder = new SettingsLayout(Context);
			commandContext.Builder.AddGroup(StringLookup.GetString(-766482376), paddingTop: false, forceLeftButton: false);
			commandContext.Builder.AddGroup(StringLookup.GetString(-766482209), paddingTop: false, forceLeftButton: false);
			commandContext.ModeSelector = new SettingComboBox2();
			// The number given with each item runs 0, 5, 1, 2, 3, 4, so from the second item on,
			// list position and number differ. Reordering items must keep each number with its
			// text.
			commandContext.ModeSelector.AddItem(StringLookup.GetString(-766482205), 0, (ParameterSlot)null);
			commandContext.ModeSelector.AddItem(StringLookup.GetString(-766482294), 5, (ParameterSlot)null);
			commandContext.ModeSelector.AddItem(StringLookup.GetString(-766482284), 1, (ParameterSlot)null);
			commandContext.ModeSelector.AddItem(StringLookup.GetString(-766482253), 2, (ParameterSlot)null);
			commandContext.ModeSelector.AddItem(StringLookup.GetString(-766482093), 3, (ParameterSlot)null);
			commandContext.ModeSelector.AddItem(StringLookup.GetString(-766482061), 4, (ParameterSlot)null);
			// Items are added before the setting is bound.
			commandContext.ModeSelector.BindSetting(Form.SettingsHandler[StringLookup.GetString(-766482156)]);
			commandContext.Builder.AddOneLineControl(commandContext.ModeSelector, StringLookup.GetString(-766482118), string.Empty);
			EcuSettingInput input = new EcuSettingInput();
			input.Bind(Form.SettingsHandler[StringLookup.GetString(-766481970)]);
			// CreateOneLineControl takes a trailing number that AddOneLineControl does not. Number
			// 2 is given here and again to the toggle button row below, so both rows share it.
			commandContext.Builder.CreateOneLineControl(input, StringLookup.GetString(-766336428), StringLookup.GetString(-766296420), 2);
			EcuSettingInput secondInput = new EcuSettingInput();
			secondInput.Bind(Form.SettingsHandler[StringLookup.GetString(-766481964)]);
			commandContext.Builder.AddOneLineControl(secondInput, StringLookup.GetString(-766481922), StringLookup.GetString(-766000232));
			EcuSettingInput thirdInput = new EcuSettingInput();
			thirdInput.Bind(Form.SettingsHandler[StringLookup.GetString(-766482023)]);
			commandContext.Builder.AddOneLineControl(thirdInput, StringLookup.GetString(-766482013), StringLookup.GetString(-766000232));
			commandContext.Builder.AddGroup(StringLookup.GetString(-766481843), paddingTop: false, forceLeftButton: false);
			SettingCheckBox firstCheckBox = new SettingCheckBox();
			firstCheckBox.BindSetting(Form.SettingsHandler[StringLookup.GetString(-766481835)]);
			// The check boxes in this group get 6001 to 6003, and the next group gets 5001 and
			// 5002. Each number goes to one row only.
			commandContext.Builder.CreateOneLineControl(firstCheckBox, StringLookup.GetString(-766481911), string.Empty, 6001);
			SettingCheckBox secondCheckBox = new SettingCheckBox();
			secondCheckBox.BindSetting(Form.SettingsHandler[StringLookup.GetString(-766481880)]);
			commandContext.Builder.CreateOneLineControl(secondCheckBox, StringLookup.GetString(-766481714), string.Empty, 6002);
			SettingCheckBox thirdCheckBox = new SettingCheckBox();
			thirdCheckBox.BindSetting(Form.SettingsHandler[StringLookup.GetString(-766481681)]);
			commandContext.Builder.CreateOneLineControl(thirdCheckBox, StringLookup.GetString(-766481777), string.Empty, 6003);
			commandContext.Builder.AddGroup(StringLookup.GetString(-766481750), paddingTop: false, forceLeftButton: false);
			SettingCheckBox fourthCheckBox = new SettingCheckBox();
			fourthCheckBox.BindSetting(Form.SettingsHandler[StringLookup.GetString(-766481743)]);
			commandContext.Builder.CreateOneLineControl(fourthCheckBox, StringLookup.GetString(-766481579), string.Empty, 5001);
			SettingCheckBox fifthCheckBox = new SettingCheckBox();
			fifthCheckBox.BindSetting(Form.SettingsHandler[StringLookup.GetString(-766481548)]);
			commandContext.Builder.CreateOneLineControl(fifthCheckBox, StringLookup.GetString(-766481622), string.Empty, 5002);
			commandContext.Builder.AddGroup(StringLookup.GetString(-766481462), paddingTop: false, forceLeftButton: false);
			commandContext.ToggleButton = new AutoSizeButton();
			// The button starts hidden, and nothing in this method makes it visible.
			commandContext.ToggleButton.Visible = false;
			commandContext.ToggleButton.BackColor = Color.Transparent;
			commandContext.ToggleButton.Text = StringLookup.GetString(-766200095);
			commandContext.ToggleButton.Width = 140;
			commandContext.Builder.CreateOneLineControl(commandContext.ToggleButton, string.Empty, string.Empty, 2);
			// The click handler is attached after the control is placed in the layout. It runs on
			// commandContext, so it can reach the other stored controls.
			commandContext.ToggleButton.Click += commandContext.OnToggleClick;
			// This AddGroup overload takes an extra number, 11, before the flags. The second
			// button group below uses it too.
			commandContext.Builder.AddGroup(StringLookup.GetString(-766481456), 11, paddingTop: false, forceLeftButton: false);
			commandContext.ControlShortcutButtons = new List<Button>();
			commandContext.AltShortcutButtons = new List<Button>();
			// Sixteen rows, each with a check box and a button. For index 3, the setting key and
			// label end in "4", the check box gets 10 + 3 = 13, and the button gets 113. Across
			// the loop, check boxes get 10 to 25 and buttons 110 to 125.
			for (int index = 0; index < 16; index++)
			{
				// A new ButtonRow is made for each pass, so every button's Click handler keeps its
				// own CommandIndex. A single shared instance would leave all buttons with the last
				// index.
				ButtonRow buttonRow = new ButtonRow();
				buttonRow.Host = commandContext;
				int rowOffset = 10;
				string settingKey = StringLookup.GetString(-766481409) + (index + 1);
				string label = StringLookup.GetString(-766481507) + (index + 1);
				string buttonLabel = label;
				buttonRow.CommandIndex = index;
				SettingCheckBox checkBox = new SettingCheckBox();
				checkBox.BindSetting(Form.SettingsHandler[settingKey]);
				buttonRow.Host.Builder.CreateOneLineControl(checkBox, label, string.Empty, rowOffset + index);
				string shortcut = string.Empty;
				// Only indexes 0 to 9 get shortcut text. (index + 1) % 10 gives the digits 1 to 9
				// for indexes 0 to 8 and 0 for index 9. Indexes 10 to 15 keep an empty shortcut.
				if (10 > index)
				{
					shortcut = StringLookup.GetString(-766481475) + ((index + 1) % 10) + StringLookup.GetString(-766025061);
				}
				AutoSizeButton button = new AutoSizeButton();
				button.BackColor = Color.Transparent;
				button.Text = StringLookup.GetString(-766481334);
				button.Width = 140;
				buttonRow.Host.Builder.CreateOneLineControl(button, buttonLabel, shortcut, rowOffset + index + 100);
				// Buttons are added in index order, so position n in ControlShortcutButtons is the
				// button for CommandIndex n.
				buttonRow.Host.ControlShortcutButtons.Add(button);
				button.Click += buttonRow.SendCommand;
			}
			commandContext.Builder.AddGroup(StringLookup.GetString(-766481315), 11, paddingTop: false, forceLeftButton: false);
			// Twelve rows, built with the same scheme as above. Check boxes get 10 to 21 and
			// buttons 110 to 121, the same numbers as the first twelve rows of the previous loop,
			// but here in a different group.
			for (int index = 0; index < 12; index++)
			{
				// A new ButtonColumn per pass keeps each button's Index separate, as with
				// ButtonRow above.
				ButtonColumn buttonColumn = new ButtonColumn();
				buttonColumn.Owner = commandContext;
				int rowOffset = 10;
				string settingKey = StringLookup.GetString(-766481284) + (index + 1);
				string label = StringLookup.GetString(-766481382) + (index + 1);
				buttonColumn.Index = index;
				SettingCheckBox checkBox = new SettingCheckBox();
				checkBox.BindSetting(Form.SettingsHandler[settingKey]);
				buttonColumn.Owner.Builder.CreateOneLineControl(checkBox, label, string.Empty, rowOffset + index);
				string shortcut = string.Empty;
				if (10 > index)
				{
					shortcut = StringLookup.GetString(-766481350) + ((index + 1) % 10) + StringLookup.GetString(-766025061);
				}
				AutoSizeButton button = new AutoSizeButton();
				button.BackColor = Color.Transparent;
				button.Text = StringLookup.GetString(-766481334);
				button.Width = 140;
				buttonColumn.Owner.Builder.CreateOneLineControl(button, label, shortcut, rowOffset + index + 100);
				// Buttons of this loop go into AltShortcutButtons in index order. Their clicks go
				// to ResetSetting rather than SendCommand.
				buttonColumn.Owner.AltShortcutButtons.Add(button);
				button.Click += buttonColumn.ResetSetting;
			}
			// The form's key presses are routed to the shared context, which holds both button
			// lists filled above.
			Form.KeyDown += commandContext.OnKeyDown2;
			// One delegate is attached to four settings' SettingChanged events, the mode
			// selector's commit and LoadingCompleted. Any of them rebuilds the channel list
			// through the same method.
			System.EventHandler eventHandler = commandContext.BuildChannelList;
			Form.SettingsHandler[StringLookup.GetString(-766095579)].SettingChanged += eventHandler;
			Form.SettingsHandler[StringLookup.GetString(-766373591)].SettingChanged += eventHandler;
			Form.SettingsHandler[StringLookup.GetString(-766123069)].SettingChanged += eventHandler;
			Form.SettingsHandler[StringLookup.GetString(-766431970)].SettingChanged += eventHandler;
			commandContext.ModeSelector.AddSelectionCommitted(eventHandler);
			Form.SettingsHandler.LoadingCompleted += eventHandler;
			// Relayout runs before the direct call below, which passes Form as sender. That call
			// applies the current values once, without waiting for a setting event.
			commandContext.Builder.Relayout();
			eventHandler(Form, EventArgs.Empty);
		}
	}

	/// <summary>
	/// Holds the layout and four combo boxes whose values decide which numbered groups are visible.
	/// Host gives access to the owning form's SettingsHandler.
	/// </summary>
	private sealed class OutputStateUpdater
	{
		public SettingsLayout Layout;

		public SettingComboBox2 PrimarySetting;

		public SettingComboBox2 SecondarySetting;

		public SettingComboBox2 TertiarySetting;

		public SettingComboBox2 QuaternarySetting;

		public ConfigHost2 Host;

		/// <summary>
		/// Hides thirteen groups, then shows them again by PrimarySetting's value. With 3 it shows
		/// 2 and 3, shows 222 if a separate setting is 0, shows 333 if SecondarySetting is not 0,
		/// shows 4, and shows 44 if TertiarySetting is not 0. With 2 it shows only 1. Any other
		/// value, 0 or 5 for example, shows 2 and the same 222 and 333 checks. For 0, 1 or 3 it
		/// then shows 21 when QuaternarySetting is 0, otherwise 22.
		/// </summary>
		internal void OnSettingChanged(object e, EventArgs p)
		{
			// Nothing changes while settings are loading. The builders shown subscribe to
			// LoadingCompleted so the visibility is applied once loading ends.
			if (Host.Owner.SettingsHandler.IsLoading)
			{
				return;
			}
			// Hiding every group first makes the result depend only on the current values, not on
			// what an earlier call showed.
			Layout.HideGroup(1);
			Layout.HideGroup(2);
			Layout.HideGroup(3);
			Layout.HideGroup(21);
			Layout.HideGroup(22);
			Layout.HideGroup(222);
			Layout.HideGroup(333);
			Layout.HideGroup(201);
			Layout.HideGroup(202);
			Layout.HideGroup(301);
			Layout.HideGroup(302);
			Layout.HideGroup(4);
			Layout.HideGroup(44);
			// Values 1 and 3 share this branch. Value 3 also reaches the group 4 block and the
			// 21/22 block below.
			if (PrimarySetting.GetSetting().ValueIntNoScaleNativeUnit == 1 || PrimarySetting.GetSetting().ValueIntNoScaleNativeUnit == 3)
			{
				Layout.ShowGroup(2);
				Layout.ShowGroup(3);
				if (Host.Owner.SettingsHandler[StringLookup.GetString(-766341376)].ValueIntNoScaleNativeUnit == 0)
				{
					Layout.ShowGroup(222);
				}
				if (SecondarySetting.GetSetting().ValueIntNoScaleNativeUnit != 0)
				{
					Layout.ShowGroup(333);
				}
			}
			else if (PrimarySetting.GetSetting().ValueIntNoScaleNativeUnit == 2)
			{
				Layout.ShowGroup(1);
			}
			else
			{
				Layout.ShowGroup(2);
				if (Host.Owner.SettingsHandler[StringLookup.GetString(-766341376)].ValueIntNoScaleNativeUnit == 0)
				{
					Layout.ShowGroup(222);
				}
				if (SecondarySetting.GetSetting().ValueIntNoScaleNativeUnit != 0)
				{
					Layout.ShowGroup(333);
				}
			}
			if (PrimarySetting.GetSetting().ValueIntNoScaleNativeUnit == 3)
			{
				Layout.ShowGroup(4);
				if (TertiarySetting.GetSetting().ValueIntNoScaleNativeUnit != 0)
				{
					Layout.ShowGroup(44);
				}
			}
			// Value 2 never shows 21 or 22. Values outside 0 to 3 fall into the final else above
			// but are excluded here as well.
			if (PrimarySetting.GetSetting().ValueIntNoScaleNativeUnit == 0 || PrimarySetting.GetSetting().ValueIntNoScaleNativeUnit == 1 || PrimarySetting.GetSetting().ValueIntNoScaleNativeUnit == 3)
			{
				if (QuaternarySetting.GetSetting().ValueIntNoScaleNativeUnit == 0)
				{
					Layout.ShowGroup(21);
				}
				else
				{
					Layout.ShowGroup(22);
				}
			}
			Layout.Relayout();
		}
	}

	/// <summary>
	/// Holds five combo boxes that decide the visibility of groups 101 to 104, 111 and 112.
	/// FourthSetting may be null, but the other four are read without a null check.
	/// </summary>
	private sealed class RowLayoutContext
	{
		public SettingsLayout Layout;

		public SettingComboBox2 FirstSetting;

		public SettingComboBox2 SecondSetting;

		public SettingComboBox2 ThirdSetting;

		public SettingComboBox2 FourthSetting;

		public SettingComboBox2 FifthSetting;

		public ChannelRowBuilder2 Host;

		/// <summary>
		/// Starts from all six groups hidden. For example, with First 1, Second 0, Third 0, Fourth
		/// null and Fifth 100, it shows 101, 103, 111 and 104.
		/// </summary>
		internal void OnSettingChanged(object e, EventArgs p)
		{
			if (!Host.Owner.SettingsHandler.IsLoading)
			{
				Layout.HideGroup(101);
				Layout.HideGroup(102);
				Layout.HideGroup(103);
				Layout.HideGroup(104);
				Layout.HideGroup(111);
				Layout.HideGroup(112);
				if (FirstSetting.GetSetting().ValueIntNoScaleNativeUnit != 0)
				{
					Layout.ShowGroup(101);
				}
				if (SecondSetting.GetSetting().ValueIntNoScaleNativeUnit != 0)
				{
					Layout.ShowGroup(102);
				}
				if (ThirdSetting.GetSetting().ValueIntNoScaleNativeUnit == 0)
				{
					Layout.ShowGroup(103);
				}
				// Without a fourth combo box, group 111 is shown as if its value were 0, so
				// exactly one of 111 and 112 is always visible.
				if (FourthSetting != null)
				{
					if (FourthSetting.GetSetting().ValueIntNoScaleNativeUnit == 0)
					{
						Layout.ShowGroup(111);
					}
					else
					{
						Layout.ShowGroup(112);
					}
				}
				else
				{
					Layout.ShowGroup(111);
				}
				// Group 104 is shown for the values 0 and 100 only.
				if (FifthSetting.GetSetting().ValueIntNoScaleNativeUnit == 0 || FifthSetting.GetSetting().ValueIntNoScaleNativeUnit == 100)
				{
					Layout.ShowGroup(104);
				}
				Layout.Relayout();
			}
		}
	}

	/// <summary>
	/// Holds the combo boxes and three group boxes for a page. OnLoaded sets which numbered groups
	/// are visible, and OnModeChanged moves Host.Title between the group box captions when a
	/// realtime value changes.
	/// </summary>
	private sealed class ChannelPageState3
	{
		public SettingsLayout Layout;

		public SettingComboBox2 ModeSetting;

		public SettingComboBox2 PrimarySetting;

		public SettingComboBox2 BoostSetting;

		public SettingComboBox2 ShiftSetting;

		public SettingComboBox2 TimingSetting;

		public SettingComboBox2 LimitSetting;

		public DynSettingsGroupBox GroupOne;

		public DynSettingsGroupBox GroupTwo;

		public DynSettingsGroupBox GroupThree;

		public CalibrationPageState Host;

		/// <summary>
		/// Group 1234 is always shown, and 100, 102, 198 and 199 are only hidden here. ModeSetting
		/// 0, 1 and 2 show 662, 661 and 663 respectively, each together with 664. Any other value
		/// leaves 661 to 664 hidden.
		/// </summary>
		internal void OnLoaded(object e, EventArgs p)
		{
			if (!Host.Owner.SettingsHandler.IsLoading)
			{
				Layout.HideGroup(100);
				Layout.HideGroup(101);
				Layout.HideGroup(102);
				Layout.ShowGroup(1234);
				Layout.HideGroup(198);
				Layout.HideGroup(199);
				Layout.HideGroup(661);
				Layout.HideGroup(662);
				Layout.HideGroup(663);
				Layout.HideGroup(664);
				if (ModeSetting.GetSetting().ValueIntNoScaleNativeUnit == 0)
				{
					Layout.ShowGroup(662);
					Layout.ShowGroup(664);
				}
				else if (ModeSetting.GetSetting().ValueIntNoScaleNativeUnit == 1)
				{
					Layout.ShowGroup(661);
					Layout.ShowGroup(664);
				}
				else if (ModeSetting.GetSetting().ValueIntNoScaleNativeUnit == 2)
				{
					Layout.ShowGroup(663);
					Layout.ShowGroup(664);
				}
				// Groups 11, 21 and 31 are reset here, while 2 and 3 are set explicitly in every
				// branch below.
				Layout.HideGroup(11);
				Layout.HideGroup(21);
				Layout.HideGroup(31);
				// PrimarySetting decides how many options count: with 0 only Boost and Shift are
				// checked, with 1 Timing is added, and with any other value Limit is added as
				// well.
				if (PrimarySetting.GetSetting().ValueIntNoScaleNativeUnit == 0)
				{
					Layout.HideGroup(2);
					Layout.HideGroup(3);
					if (BoostSetting.GetSetting().ValueIntNoScaleNativeUnit != 0)
					{
						Layout.ShowGroup(11);
					}
					if (ShiftSetting.GetSetting().ValueIntNoScaleNativeUnit != 0)
					{
						// Group 101, hidden at the start, is shown whenever ShiftSetting is not 0,
						// whatever the primary value is.
						Layout.ShowGroup(101);
					}
				}
				else if (PrimarySetting.GetSetting().ValueIntNoScaleNativeUnit == 1)
				{
					Layout.ShowGroup(2);
					Layout.HideGroup(3);
					if (BoostSetting.GetSetting().ValueIntNoScaleNativeUnit != 0)
					{
						Layout.ShowGroup(11);
					}
					if (ShiftSetting.GetSetting().ValueIntNoScaleNativeUnit != 0)
					{
						Layout.ShowGroup(101);
					}
					if (TimingSetting.GetSetting().ValueIntNoScaleNativeUnit != 0)
					{
						Layout.ShowGroup(21);
					}
				}
				else
				{
					Layout.ShowGroup(2);
					Layout.ShowGroup(3);
					if (BoostSetting.GetSetting().ValueIntNoScaleNativeUnit != 0)
					{
						Layout.ShowGroup(11);
					}
					if (ShiftSetting.GetSetting().ValueIntNoScaleNativeUnit != 0)
					{
						Layout.ShowGroup(101);
					}
					if (TimingSetting.GetSetting().ValueIntNoScaleNativeUnit != 0)
					{
						Layout.ShowGroup(21);
					}
					if (LimitSetting.GetSetting().ValueIntNoScaleNativeUnit != 0)
					{
						Layout.ShowGroup(31);
					}
				}
				Layout.Relayout();
			}
		}

		/// <summary>
		/// Runs only when the realtime value differs from the cached Host.Scale, then stores the
		/// new value first. Scale 2.0, for example, appends Host.Title to GroupTwo's text and
		/// removes every occurrence of it from GroupOne and GroupThree. A value other than 1, 2 or
		/// 3 removes the title from all three.
		/// </summary>
		internal void OnModeChanged(object e, EventArgs p)
		{
			if (Host.Owner.RealtimeData[StringLookup.GetString(-766309917)].GetValue() != Host.Scale)
			{
				Host.Scale = Host.Owner.RealtimeData[StringLookup.GetString(-766309917)].GetValue();
				if (Host.Scale == 1.0)
				{
					GroupOne.Text = GroupOne.Text + Host.Title;
					GroupTwo.Text = GroupTwo.Text.Replace(Host.Title, string.Empty);
					GroupThree.Text = GroupThree.Text.Replace(Host.Title, string.Empty);
				}
				else if (Host.Scale == 2.0)
				{
					GroupOne.Text = GroupOne.Text.Replace(Host.Title, string.Empty);
					GroupTwo.Text = GroupTwo.Text + Host.Title;
					GroupThree.Text = GroupThree.Text.Replace(Host.Title, string.Empty);
				}
				else if (Host.Scale == 3.0)
				{
					GroupOne.Text = GroupOne.Text.Replace(Host.Title, string.Empty);
					GroupTwo.Text = GroupTwo.Text.Replace(Host.Title, string.Empty);
					GroupThree.Text = GroupThree.Text + Host.Title;
				}
				else
				{
					GroupOne.Text = GroupOne.Text.Replace(Host.Title, string.Empty);
					GroupTwo.Text = GroupTwo.Text.Replace(Host.Title, string.Empty);
					GroupThree.Text = GroupThree.Text.Replace(Host.Title, string.Empty);
				}
			}
		}
	}

	/// <summary>
	/// Relayouts the layout when a load event arrives, unless settings are still loading.
	/// </summary>
	private sealed class BoundPanel
	{
		public SettingsLayout Layout;

		public DisplayPanelBuilder Host;

		internal void OnLoaded(object e, EventArgs p)
		{
			if (!Host.Owner.SettingsHandler.IsLoading)
			{
				Layout.Relayout();
			}
		}
	}

	private sealed class ConnectionHost
	{
		public SettingsLayout Layout;

		public GridBuilder Host;

		/// <summary>
		/// Shows one group per count taken from a setting, numbered from 100, and hides the rest up
		/// to 111. A value of 5 shows 100 to 104 and hides 105 to 111. With 0 or a negative value
		/// all twelve are hidden. With 12 or more, the second loop does nothing.
		/// </summary>
		internal void OnValueChanged(object e, EventArgs p)
		{
			if (Host.Owner.SettingsHandler.IsLoading)
			{
				return;
			}
			int valueIntNoScaleNativeUnit = Host.Owner.SettingsHandler[StringLookup.GetString(-766095579)].ValueIntNoScaleNativeUnit;
			// index is declared outside the loops so the hiding loop continues from where the
			// showing loop stopped.
			int index = 0;
			for (index = 0; index < valueIntNoScaleNativeUnit; index++)
			{
				Layout.ShowGroup(index + 100);
			}
			for (; index < 12; index++)
			{
				Layout.HideGroup(index + 100);
			}
			Layout.Relayout();
		}
	}

	private sealed class ItemHandler
	{
		public string SettingKey;

		public PanelState Host;

		/// <summary>
		/// Holder.Index 1 to 4 picks which realtime value to read. Any other index returns without
		/// touching the setting.
		/// </summary>
		internal void OnIndexChanged(object e, EventArgs p)
		{
			string sourceKey = string.Empty;
			switch (Host.Holder.Index)
			{
			case 1:
				sourceKey = StringLookup.GetString(-766428936);
				break;
			case 2:
				sourceKey = StringLookup.GetString(-766429031);
				break;
			case 3:
				sourceKey = StringLookup.GetString(-766428998);
				break;
			case 4:
				sourceKey = StringLookup.GetString(-766428862);
				break;
			default:
				return;
			}
			// The realtime value is written to the setting named by SettingKey. SendLoadedEvent is
			// then called on that same setting, after the value is set, so anything it notifies
			// sees the new value.
			Host.Holder.OwnerForm.SettingsHandler[SettingKey].ValueDouble = Host.Holder.OwnerForm.RealtimeData[sourceKey].GetValue();
			Host.Holder.OwnerForm.SettingsHandler[SettingKey].SendLoadedEvent();
		}
	}

	/// <summary>
	/// Holds the combo boxes that choose the table and option rows shown in the output panel. Host
	/// reaches the form's settings and its product flags.
	/// </summary>
	private sealed class OutputMaskUpdater
	{
		public SettingsLayout Layout;

		public SettingComboBox2 PrimarySetting;

		public SettingComboBox2 SecondarySetting;

		public OutputPanelBuilder Host;

		/// <summary>
		/// PrimarySetting 0 shows table group 41, and any other value shows 42. Group 63 appears
		/// only when isGEN2 is set. Groups 61 and 62 stay hidden when isSTREET or isMINI is set.
		/// Otherwise 61 is shown, and 62 only if SecondarySetting is not 0.
		/// </summary>
		internal void OnSettingLoaded(object e, EventArgs p)
		{
			if (Host.Owner.SettingsHandler.IsLoading)
			{
				return;
			}
			Layout.HideGroup(61);
			Layout.HideGroup(62);
			Layout.HideGroup(41);
			Layout.HideGroup(42);
			if (PrimarySetting.GetSetting().ValueIntNoScaleNativeUnit == 0)
			{
				Layout.ShowGroup(41);
			}
			else
			{
				Layout.ShowGroup(42);
			}
			Layout.HideGroup(63);
			if (Host.Owner.SettingsHandler.isGEN2)
			{
				Layout.ShowGroup(63);
			}
			if (Host.Owner.SettingsHandler.isSTREET || Host.Owner.SettingsHandler.isMINI)
			{
				Layout.HideGroup(61);
				Layout.HideGroup(62);
			}
			else
			{
				Layout.ShowGroup(61);
				if (SecondarySetting.GetSetting().ValueIntNoScaleNativeUnit != 0)
				{
					Layout.ShowGroup(62);
				}
			}
			Layout.Relayout();
		}
	}

	/// <summary>
	/// Builds and names the page for one numbered entry. Index is both the page's number and part
	/// of every setting key it binds.
	/// </summary>
	private sealed class IndexedPanelBuilder
	{
		public DataPanel Context;

		public SettingsForm2 Owner;

		public int Index;

		/// <summary>
		/// Gives the panel the name Owner builds from Index.
		/// </summary>
		internal void OnActivated(object e, EventArgs p)
		{
			Context.Rename(Owner.BuildCylinderKey(Index));
		}

		/// <summary>
		/// Each setting key is a common prefix, then Index, then a suffix, so pages with different
		/// Index values bind separate settings. The two combo boxes stored or kept here feed
		/// state.OnSelectionChanged through load and commit events, and the method calls it once at
		/// the end.
		/// </summary>
		internal void BuildIndexedPanel(object e, EventArgs p)
		{
			SubPageState state = new SubPageState();
			state.Host = this;
			state.Layout = new SettingsLayout(Context);
			state.Layout.AddGroup(StringLookup.GetString(-766335878) + Index, paddingTop: false, forceLeftButton: false);
			SettingComboBox2 modeSelector = new SettingComboBox2();
			modeSelector.AddItem(StringLookup.GetString(-766301270), 0, (ParameterSlot)null);
			modeSelector.AddItem(StringLookup.GetString(-766300574), 1, (ParameterSlot)null);
			modeSelector.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766335971) + Index + StringLookup.GetString(-766299450)]);
			state.Layout.AddOneLineControl(modeSelector, StringLookup.GetString(-766299448), string.Empty);
			SettingTextBox textBox = new SettingTextBox();
			textBox.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766335971) + Index + StringLookup.GetString(-766299592)]);
			state.Layout.AddOneLineControl(textBox, StringLookup.GetString(-766071907), string.Empty);
			state.Layout.AddGroup(StringLookup.GetString(-766336133), paddingTop: false, forceLeftButton: false);
			// Selector is kept on state because its handler reads it later. The other combo boxes
			// are local, and only modeSelector is also wired to the handler.
			state.Selector = new SettingComboBox2();
			state.Selector.AddItem(StringLookup.GetString(-766308403), 0, (ParameterSlot)null);
			state.Selector.AddItem(StringLookup.GetString(-766364364), 1, (ParameterSlot)null);
			state.Selector.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766335971) + Index + StringLookup.GetString(-766336197)]);
			state.Layout.AddOneLineControl(state.Selector, StringLookup.GetString(-766336063), string.Empty);
			// Adds a setting editor under the group added just before, keyed by the same
			// Index-based pattern. The 10 and the MAINECU controller id are passed through to
			// AddSettingEditor.
			Owner.AddSettingEditor(state.Layout, StringLookup.GetString(-766336133), StringLookup.GetString(-766335971) + Index + StringLookup.GetString(-766336044), 10, FenleLin.ECUCom.ECUSetting.ControllerId.MAINECU, hasEmptyEntry: false);
			state.Layout.AddGroup(StringLookup.GetString(-766335957), paddingTop: false, forceLeftButton: false);
			SettingComboBox2 secondSelector = new SettingComboBox2();
			secondSelector.AddItem(StringLookup.GetString(-766335949), 0, (ParameterSlot)null);
			secondSelector.AddItem(StringLookup.GetString(-766335776), 1, (ParameterSlot)null);
			secondSelector.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766335971) + Index + StringLookup.GetString(-766335843)]);
			state.Layout.AddOneLineControl(secondSelector, StringLookup.GetString(-766335836), string.Empty);
			// CreateSettingBinding gets the layout as well, and its result is placed as a table
			// row.
			SettingsDisplayControl table = Owner.CreateSettingBinding(StringLookup.GetString(-766335971) + Index + StringLookup.GetString(-766335670), state.Layout);
			state.Layout.AddTableControl(table, StringLookup.GetString(-766335654), StringLookup.GetString(-766335654), StringLookup.GetString(-766098938), StringLookup.GetString(-766098914));
			state.Layout.AddGroup(StringLookup.GetString(-766335636), paddingTop: false, forceLeftButton: false);
			SettingComboBox2 thirdSelector = new SettingComboBox2();
			thirdSelector.AddItem(StringLookup.GetString(-766335630), 0, (ParameterSlot)null);
			thirdSelector.AddItem(StringLookup.GetString(-766335728), 1, (ParameterSlot)null);
			thirdSelector.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766335971) + Index + StringLookup.GetString(-766335543)]);
			state.Layout.AddOneLineControl(thirdSelector, StringLookup.GetString(-766335526), string.Empty);
			SettingsDisplayControl secondTable = Owner.CreateSettingBinding(StringLookup.GetString(-766335971) + Index + StringLookup.GetString(-766335505), state.Layout);
			state.Layout.AddTableControl(secondTable, StringLookup.GetString(-766336389), StringLookup.GetString(-766336389), StringLookup.GetString(-766098938), StringLookup.GetString(-766098914));
			System.EventHandler eventHandler = state.OnSelectionChanged;
			state.Selector.GetSetting().SettingLoaded += eventHandler;
			state.Selector.AddSelectionCommitted(eventHandler);
			modeSelector.GetSetting().SettingLoaded += eventHandler;
			modeSelector.AddSelectionCommitted(eventHandler);
			Owner.SettingsHandler.LoadingCompleted += eventHandler;
			eventHandler(Owner, EventArgs.Empty);
		}
	}

	/// <summary>
	/// Builds the output panel and hands visibility control to an OutputMaskUpdater it fills with
	/// the layout and two combo boxes.
	/// </summary>
	private sealed class OutputPanelBuilder
	{
		public DataPanel Context;

		public SettingsForm2 Owner;

		internal void BuildOutputPanel(object e, EventArgs p)
		{
			// The updater is created first because the layout and combo boxes its handler needs
			// are stored on it as they are built.
			OutputMaskUpdater updater = new OutputMaskUpdater();
			updater.Host = this;
			updater.Layout = new SettingsLayout(Context);
			updater.Layout.AddGroup(StringLookup.GetString(-766431877), paddingTop: false, forceLeftButton: false);
			SettingComboBox2 firstSelector = new SettingComboBox2();
			firstSelector.AddItem(StringLookup.GetString(-766301270), 0, (ParameterSlot)null);
			firstSelector.AddItem(StringLookup.GetString(-766300574), 1, (ParameterSlot)null);
			// This binds the same setting id that BuildLayout watches for SettingChanged.
			firstSelector.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766431970)]);
			updater.Layout.AddOneLineControl(firstSelector, StringLookup.GetString(-766300574), string.Empty);
			updater.PrimarySetting = new SettingComboBox2();
			updater.PrimarySetting.AddItem(StringLookup.GetString(-766431966), 0, (ParameterSlot)null);
			updater.PrimarySetting.AddItem(StringLookup.GetString(-766006466), 1, (ParameterSlot)null);
			updater.PrimarySetting.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766431800)]);
			updater.Layout.AddOneLineControl(updater.PrimarySetting, StringLookup.GetString(-766431792), string.Empty);
			updater.Layout.AddGroup(StringLookup.GetString(-766431771), paddingTop: false, forceLeftButton: false);
			SettingComboBox2 control = new SettingComboBox2();
			control.AddItem(StringLookup.GetString(-766160180), 0, (ParameterSlot)null);
			control.AddItem(StringLookup.GetString(-766299448), 1, (ParameterSlot)null);
			control.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766431753)]);
			updater.Layout.AddOneLineControl(control, StringLookup.GetString(-766431852), string.Empty);
			SettingComboBox2 control2 = new SettingComboBox2();
			control2.AddItem(StringLookup.GetString(-766160180), 0, (ParameterSlot)null);
			control2.AddItem(StringLookup.GetString(-766299448), 1, (ParameterSlot)null);
			control2.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766431815)]);
			updater.Layout.AddOneLineControl(control2, StringLookup.GetString(-766431674), string.Empty);
			SettingComboBox2 control3 = new SettingComboBox2();
			control3.AddItem(StringLookup.GetString(-766160180), 0, (ParameterSlot)null);
			control3.AddItem(StringLookup.GetString(-766299448), 1, (ParameterSlot)null);
			control3.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766431637)]);
			updater.Layout.AddOneLineControl(control3, StringLookup.GetString(-766431736), string.Empty);
			SettingComboBox2 control4 = new SettingComboBox2();
			control4.AddItem(StringLookup.GetString(-766160180), 0, (ParameterSlot)null);
			control4.AddItem(StringLookup.GetString(-766299448), 1, (ParameterSlot)null);
			control4.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766431715)]);
			updater.Layout.AddOneLineControl(control4, StringLookup.GetString(-766418759), string.Empty);
			updater.Layout.AddGroup(StringLookup.GetString(-766431683), paddingTop: false, forceLeftButton: false);
			updater.SecondarySetting = new SettingComboBox2();
			updater.SecondarySetting.AddItem(StringLookup.GetString(-766160180), 0, (ParameterSlot)null);
			updater.SecondarySetting.AddItem(StringLookup.GetString(-766299448), 1, (ParameterSlot)null);
			updater.SecondarySetting.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766431546)]);
			// Number 61 here, 62 on the next and the fourth input, and 63 on the third input match
			// the groups OutputMaskUpdater hides and shows. The two rows tagged 62 always appear
			// or disappear together.
			updater.Layout.CreateOneLineControl(updater.SecondarySetting, StringLookup.GetString(-766420158), string.Empty, 61);
			EcuSettingInput control5 = new EcuSettingInput();
			control5.Bind(Owner.SettingsHandler[StringLookup.GetString(-766431513)]);
			updater.Layout.CreateOneLineControl(control5, StringLookup.GetString(-766420216), StringLookup.GetString(-766201552), 62);
			EcuSettingInput secondInput = new EcuSettingInput();
			secondInput.Bind(Owner.SettingsHandler[StringLookup.GetString(-766431609)]);
			updater.Layout.CreateOneLineControl(secondInput, StringLookup.GetString(-766420170), StringLookup.GetString(-766000232), 63);
			EcuSettingInput control6 = new EcuSettingInput();
			control6.Bind(Owner.SettingsHandler[StringLookup.GetString(-766431554)]);
			updater.Layout.CreateOneLineControl(control6, StringLookup.GetString(-766419970), StringLookup.GetString(-766201552), 62);
			updater.Layout.AddGroup(StringLookup.GetString(-766420336), paddingTop: false, forceLeftButton: false);
			SettingsDisplayControl table = Owner.CreateSettingBinding(StringLookup.GetString(-766431394), updater.Layout);
			updater.Layout.AddTableControl(table, StringLookup.GetString(-766434954), StringLookup.GetString(-766415051), StringLookup.GetString(-766098938), StringLookup.GetString(-766098914));
			updater.Layout.AddGroup(StringLookup.GetString(-766431366), paddingTop: false, forceLeftButton: false);
			SettingsDisplayControl secondTable = Owner.CreateSettingBinding(StringLookup.GetString(-766431482), updater.Layout);
			// The trailing 41 and 42 on these two tables are the numbers OutputMaskUpdater
			// switches between by PrimarySetting.
			updater.Layout.AddTableControl(secondTable, StringLookup.GetString(-766335654), StringLookup.GetString(-766415051), StringLookup.GetString(-766098938), StringLookup.GetString(-766098914), 41);
			updater.Layout.AddGroup(StringLookup.GetString(-766431452), paddingTop: false, forceLeftButton: false);
			SettingsDisplayControl thirdTable = Owner.CreateSettingBinding(StringLookup.GetString(-766431287), updater.Layout);
			updater.Layout.AddTableControl(thirdTable, StringLookup.GetString(-766336472), StringLookup.GetString(-766431279), StringLookup.GetString(-766098938), StringLookup.GetString(-766098914), 42);
			// The handler runs on selection commits and load events of both stored combo boxes, on
			// LoadingCompleted and on VersionUpdated, so its product-flag checks run again
			// whenever VersionUpdated fires. The direct call applies the current state at once.
			System.EventHandler eventHandler = updater.OnSettingLoaded;
			updater.SecondarySetting.AddSelectionCommitted(eventHandler);
			updater.SecondarySetting.GetSetting().SettingLoaded += eventHandler;
			updater.PrimarySetting.AddSelectionCommitted(eventHandler);
			updater.PrimarySetting.GetSetting().SettingLoaded += eventHandler;
			Owner.SettingsHandler.LoadingCompleted += eventHandler;
			Owner.SettingsHandler.VersionUpdated += eventHandler;
			eventHandler(Owner, EventArgs.Empty);
		}
	}

	private sealed partial class DeferredInitState
	{
		/// <summary>
		/// Layout, two selectors and the host for a page. This part of the class declares only the
		/// fields.
		/// </summary>
		public SettingsLayout Layout;

		public SettingComboBox2 NativeUnitSelector;

		public SettingComboBox2 ScaleSelector;

		public PageHost Host;
	}
}
