/*
 * Nested helpers of the settings form either build a settings page or decide which numbered groups
 * of a SettingsLayout are visible. A builder creates a SettingsLayout over its DataPanel and adds
 * groups, inputs, combo boxes and tables bound to entries of the owner's SettingsHandler. It then
 * attaches one refresh handler to selection commits, to SettingLoaded events and to the handler's
 * LoadingCompleted event, and calls that handler once straight away. Each visibility handler
 * returns at once while SettingsHandler.IsLoading is true, reads the current integer values of its
 * selectors, hides and shows group ids, and ends with Relayout. The remaining pieces send device
 * commands from buttons and rebind a hotkey.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

public sealed partial class SettingsForm2 : System.Windows.Forms.Form
{
	private sealed partial class DisplayContext
	{
		/// <summary>
		/// Shows group 10 only when the selector's setting is nonzero, and does nothing while
		/// settings are still loading.
		/// </summary>
		internal void OnLoaded(object e, System.EventArgs p)
		{
			if (Loader.Owner.SettingsHandler.IsLoading)
			{
				return;
			}
			// Hiding first and then showing on a condition means the result depends only on the
			// current value: 0 leaves group 10 hidden, and any other value, such as 1 or -1, shows
			// it.
			MaskGroup.HideGroup(10);
			if (RowSelector.GetSetting().ValueIntNoScaleNativeUnit != 0)
			{
				MaskGroup.ShowGroup(10);
			}
			// Relayout runs after the toggle so the page reflows around the hidden or shown rows.
			MaskGroup.Relayout();
		}
	}

	/// <summary>
	/// Same show-on-nonzero rule as above, applied to group 1 of its own layout.
	/// </summary>
	private sealed class SecondaryValueHandler
	{
		public SettingsLayout MaskGroup;
		public SettingComboBox2 Selector;
		public SettingsForm2.PageContext2 Context;

		/// <summary>
		/// Nothing changes while IsLoading is true; otherwise group 1 is visible exactly when
		/// Selector holds a nonzero value.
		/// </summary>
		internal void OnLoaded(object e, System.EventArgs p)
		{
			if (Context.Owner.SettingsHandler.IsLoading)
			{
				return;
			}
			MaskGroup.HideGroup(1);
			if (Selector.GetSetting().ValueIntNoScaleNativeUnit != 0)
			{
				MaskGroup.ShowGroup(1);
			}
			MaskGroup.Relayout();
		}
	}

	/// <summary>
	/// Builds one settings page on Host, reading settings from Owner.SettingsHandler and giving a
	/// PanelContext the layout and two selectors for its UpdateOptions handler.
	/// </summary>
	private sealed class PageStateA15
	{
		public DataPanel Host;
		public SettingsForm2 Owner;

		internal void BuildLayout(object e, System.EventArgs p)
		{
			// The PanelContext keeps a back reference to this builder along with the new layout,
			// so UpdateOptions can reach both later.
			SettingsForm2.PanelContext panel = new SettingsForm2.PanelContext();
			panel.Context = this;
			panel.Layout = new SettingsLayout(Host);
			panel.Layout.AddGroup(StringLookup.GetString(-766329921), false, false);
			EcuSettingInput firstInput = new EcuSettingInput();
			firstInput.Bind(Owner.SettingsHandler[StringLookup.GetString(-766329743)]);
			// AddOneLineControl adds an untagged row; the rows added further down with
			// CreateOneLineControl also pass a group id that a visibility handler can hide or
			// show.
			panel.Layout.AddOneLineControl(firstInput, StringLookup.GetString(-766329828), StringLookup.GetString(-766119773), Array.Empty<Control>());
			EcuSettingInput secondInput = new EcuSettingInput();
			secondInput.Bind(Owner.SettingsHandler[StringLookup.GetString(-766329819)]);
			panel.Layout.AddOneLineControl(secondInput, StringLookup.GetString(-766329664), StringLookup.GetString(-766087857), Array.Empty<Control>());
			SettingComboBox2 modeCombo = new SettingComboBox2();
			modeCombo.AddItem(StringLookup.GetString(-766329644), 0, (ParameterSlot)null);
			modeCombo.AddItem(StringLookup.GetString(-766329727), 1, (ParameterSlot)null);
			modeCombo.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766329675)]);
			panel.Layout.AddOneLineControl(modeCombo, StringLookup.GetString(-766329517), string.Empty, Array.Empty<Control>());
			panel.Layout.AddGroup(StringLookup.GetString(-766329498), false, false);
			// PrimarySelector and SecondarySelector are stored on the PanelContext rather than in
			// locals because UpdateOptions reads them each time it runs.
			panel.PrimarySelector = new SettingComboBox2();
			panel.PrimarySelector.AddItem(StringLookup.GetString(-766329551), 0, (ParameterSlot)null);
			panel.PrimarySelector.AddItem(StringLookup.GetString(-766329368), 1, (ParameterSlot)null);
			panel.PrimarySelector.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766329448)]);
			panel.Layout.AddOneLineControl(panel.PrimarySelector, StringLookup.GetString(-766329432), string.Empty, Array.Empty<Control>());
			EcuSettingInput thirdInput = new EcuSettingInput();
			thirdInput.Bind(Owner.SettingsHandler[StringLookup.GetString(-766329410)]);
			panel.Layout.AddOneLineControl(thirdInput, StringLookup.GetString(-766310658), StringLookup.GetString(-766296420), Array.Empty<Control>());
			panel.SecondarySelector = new SettingComboBox2();
			panel.SecondarySelector.AddItem(StringLookup.GetString(-766329266), 0, (ParameterSlot)null);
			panel.SecondarySelector.AddItem(StringLookup.GetString(-766098867), 1, (ParameterSlot)null);
			panel.SecondarySelector.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766329249)]);
			panel.Layout.AddOneLineControl(panel.SecondarySelector, StringLookup.GetString(-766335893), string.Empty, Array.Empty<Control>());
			SettingsDisplayControl table = Owner.CreateSettingBinding(StringLookup.GetString(-766329220), panel.Layout);
			// The table row is tagged with group id 13, and the four inputs below carry ids 10,
			// 12, 11 and 12, so two rows share id 12.
			panel.Layout.AddTableControl(table, StringLookup.GetString(-766329342), StringLookup.GetString(-766258420), StringLookup.GetString(-766098938), StringLookup.GetString(-766098914), 13);
			EcuSettingInput fourthInput = new EcuSettingInput();
			fourthInput.Bind(Owner.SettingsHandler[StringLookup.GetString(-766329302)]);
			panel.Layout.CreateOneLineControl(fourthInput, StringLookup.GetString(-766329294), StringLookup.GetString(-766000775), 10, Array.Empty<Control>());
			EcuSettingInput fifthInput = new EcuSettingInput();
			fifthInput.Bind(Owner.SettingsHandler[StringLookup.GetString(-766329149)]);
			panel.Layout.CreateOneLineControl(fifthInput, StringLookup.GetString(-766329109), StringLookup.GetString(-766087857), 12, Array.Empty<Control>());
			EcuSettingInput sixthInput = new EcuSettingInput();
			sixthInput.Bind(Owner.SettingsHandler[StringLookup.GetString(-766329092)]);
			panel.Layout.CreateOneLineControl(sixthInput, StringLookup.GetString(-766329210), StringLookup.GetString(-766000775), 11, Array.Empty<Control>());
			EcuSettingInput seventhInput = new EcuSettingInput();
			seventhInput.Bind(Owner.SettingsHandler[StringLookup.GetString(-766329183)]);
			panel.Layout.CreateOneLineControl(seventhInput, StringLookup.GetString(-766329013), StringLookup.GetString(-766087857), 12, Array.Empty<Control>());
			// A single delegate instance is subscribed to every source, so any of these events
			// reruns the same UpdateOptions.
			System.EventHandler handler = new System.EventHandler(panel.UpdateOptions);
			panel.PrimarySelector.GetSetting().SettingLoaded += handler;
			panel.PrimarySelector.AddSelectionCommitted(handler);
			panel.SecondarySelector.GetSetting().SettingLoaded += handler;
			panel.SecondarySelector.AddSelectionCommitted(handler);
			// Also subscribed to LoadingCompleted, so UpdateOptions runs again once the settings
			// handler finishes a load.
			Owner.SettingsHandler.LoadingCompleted += handler;
			panel.Layout.Relayout();
			// The direct call with Owner as sender runs UpdateOptions once at build time instead
			// of waiting for the first event.
			handler(Owner, System.EventArgs.Empty);
		}
	}

	/// <summary>
	/// Holds the selectors and the layout for two tasks: loading a partial settings file and
	/// recomputing which output groups are visible.
	/// </summary>
	private sealed class OutputMaskHandler
	{
		public SettingComboBox2 ModeSelector;
		public SettingsLayout OutputMask;
		public SettingComboBox2 FuelSelector;
		public SettingComboBox2 IgnitionSelector;
		public SettingComboBox2 BoostSelector;
		public SettingComboBox2 ShiftSelector;
		public SettingComboBox2 LimiterSelector;
		public SettingComboBox2 AuxSelector;
		public SettingComboBox2 SpeedSelector;
		public SettingsForm2.ContextHolder Context;

		/// <summary>
		/// A value of 0 from ModeSelector does nothing. Any other value is looked up in the owner's
		/// ConfigLibrary. A match has its Source loaded as partial settings, and a miss shows an
		/// informational message with the number in it, so a missing selection 3 puts "3" between
		/// two looked-up strings.
		/// </summary>
		internal void LoadPartialSettings(object e, System.EventArgs p)
		{
			int selected = ModeSelector.GetSelectedValue();
			if (selected != 0)
			{
				ConfigInfo info = Context.Owner.ConfigLibrary.FindConfig(selected, StringLookup.GetString(-766401262));
				if (info != null)
				{
					// Returns right away so that the message below appears only when no config
					// matched.
					Context.Owner.SettingsHandler.LoadPartialSettingsFromFile(info.Source);
					return;
				}
				MessageBoxHelper.ShowMessage(StringLookup.GetString(-766309939) + selected.ToString() + StringLookup.GetString(-766309911), string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Asterisk, string.Empty, string.Empty, string.Empty, null, null, null);
			}
		}

		/// <summary>
		/// Visibility follows the fuel value. Fuel 0 leaves groups 1 and 24 shown and hides 2, 21,
		/// 22 and 23. Fuel 2 shows only 23 and hides 24. Any other fuel value shows 2, then shows
		/// 21 when ignition is 0, or shows 22 and adds 21 when boost is 1. For example, fuel 1,
		/// ignition 1 and boost 1 shows 1, 24, 2, 22 and 21.
		/// </summary>
		internal void ApplyOutputMask(object e, System.EventArgs p)
		{
			if (Context.Owner.SettingsHandler.IsLoading)
			{
				return;
			}
			// Groups 1 and 24 are shown by default on every run, and only the fuel value 2 branch
			// hides 24 again.
			OutputMask.ShowGroup(1);
			OutputMask.ShowGroup(24);
			if (FuelSelector.GetSetting().ValueIntNoScaleNativeUnit == 0)
			{
				OutputMask.HideGroup(21);
				OutputMask.HideGroup(22);
				OutputMask.HideGroup(23);
				OutputMask.HideGroup(2);
			}
			else if (FuelSelector.GetSetting().ValueIntNoScaleNativeUnit == 2)
			{
				OutputMask.HideGroup(21);
				OutputMask.HideGroup(22);
				OutputMask.ShowGroup(23);
				OutputMask.HideGroup(2);
				OutputMask.HideGroup(24);
			}
			else
			{
				OutputMask.ShowGroup(2);
				OutputMask.HideGroup(21);
				OutputMask.HideGroup(22);
				OutputMask.HideGroup(23);
				// Reached only for fuel values other than 0 and 2, so ignition and boost affect
				// the page only in that case.
				if (IgnitionSelector.GetSetting().ValueIntNoScaleNativeUnit == 0)
				{
					OutputMask.ShowGroup(21);
				}
				else
				{
					OutputMask.ShowGroup(22);
					if (BoostSelector.GetSetting().ValueIntNoScaleNativeUnit == 1)
					{
						OutputMask.ShowGroup(21);
					}
				}
			}
			// Groups 11, 12, 13 and 111 are reset here. Only shift value 0 brings back 111 and
			// exactly one limiter group: 11 for limiter 0, 13 for limiter 2, and 12 for any other
			// limiter value, such as 1 or 5.
			OutputMask.HideGroup(11);
			OutputMask.HideGroup(12);
			OutputMask.HideGroup(13);
			OutputMask.HideGroup(111);
			if (ShiftSelector.GetSetting().ValueIntNoScaleNativeUnit == 0)
			{
				OutputMask.ShowGroup(111);
				if (LimiterSelector.GetSetting().ValueIntNoScaleNativeUnit == 0)
				{
					OutputMask.ShowGroup(11);
				}
				else if (LimiterSelector.GetSetting().ValueIntNoScaleNativeUnit == 2)
				{
					OutputMask.ShowGroup(13);
				}
				else
				{
					OutputMask.ShowGroup(12);
				}
			}
			// Group 401 follows the aux selector alone and is shown for any nonzero value.
			OutputMask.HideGroup(401);
			if (AuxSelector.GetSetting().ValueIntNoScaleNativeUnit != 0)
			{
				OutputMask.ShowGroup(401);
			}
			// Speed 1 shows 31, speed 2 shows 32, and any other value, 0 included, leaves both
			// hidden.
			OutputMask.HideGroup(31);
			OutputMask.HideGroup(32);
			if (SpeedSelector.GetSetting().ValueIntNoScaleNativeUnit == 1)
			{
				OutputMask.ShowGroup(31);
			}
			else if (SpeedSelector.GetSetting().ValueIntNoScaleNativeUnit == 2)
			{
				OutputMask.ShowGroup(32);
			}
			OutputMask.Relayout();
		}
	}

	/// <summary>
	/// Applies the same show-on-nonzero rule to group 21, reaching the owner through a
	/// DeviceSectionBuilder context.
	/// </summary>
	private sealed class DeviceState
	{
		public SettingsLayout MaskGroup;
		public SettingComboBox2 Selector;
		public SettingsForm2.DeviceSectionBuilder Context;

		internal void OnLoaded(object e, System.EventArgs p)
		{
			if (Context.Owner.SettingsHandler.IsLoading)
			{
				return;
			}
			MaskGroup.HideGroup(21);
			if (Selector.GetSetting().ValueIntNoScaleNativeUnit != 0)
			{
				MaskGroup.ShowGroup(21);
			}
			MaskGroup.Relayout();
		}
	}

	/// <summary>
	/// Builds a larger page with five selectors and six tables, then connects them to
	/// LayoutContext3.RefreshVisibleItems.
	/// </summary>
	private sealed class ExtendedPanelBuilder
	{
		public DataPanel Host;
		public SettingsForm2 Owner;

		internal void BuildPanel(object e, System.EventArgs p)
		{
			// The LayoutContext3 gets the builder as its State and keeps the selectors that
			// RefreshVisibleItems reads.
			SettingsForm2.LayoutContext3 state = new SettingsForm2.LayoutContext3();
			state.State = this;
			state.Builder = new SettingsLayout(Host);
			state.Builder.AddGroup(StringLookup.GetString(-766059219), false, false);
			state.PrimarySelector = new SettingComboBox2();
			state.PrimarySelector.AddItem(StringLookup.GetString(-766160180), 0, (ParameterSlot)null);
			state.PrimarySelector.AddItem(StringLookup.GetString(-766299448), 1, (ParameterSlot)null);
			state.PrimarySelector.AddItem(StringLookup.GetString(-766406658), 2, (ParameterSlot)null);
			state.PrimarySelector.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766059147)]);
			state.Builder.AddOneLineControl(state.PrimarySelector, StringLookup.GetString(-766406737), string.Empty, Array.Empty<Control>());
			state.ModeSelector = new SettingComboBox2();
			state.ModeSelector.AddItem(StringLookup.GetString(-766406731), 0, (ParameterSlot)null);
			// Items are added out of numeric order (0, 3, 4, 5, 1, 2, 6, 7). The integer given
			// with each item is set on its own and does not follow the item's place in the list.
			state.ModeSelector.AddItem(StringLookup.GetString(-766406552), 3, (ParameterSlot)null);
			state.ModeSelector.AddItem(StringLookup.GetString(-766406650), 4, (ParameterSlot)null);
			state.ModeSelector.AddItem(StringLookup.GetString(-766406451), 5, (ParameterSlot)null);
			state.ModeSelector.AddItem(StringLookup.GetString(-766406413), 1, (ParameterSlot)null);
			state.ModeSelector.AddItem(StringLookup.GetString(-766406485), 2, (ParameterSlot)null);
			state.ModeSelector.AddItem(StringLookup.GetString(-766406312), 6, (ParameterSlot)null);
			// Only this item uses the overload that takes a Version built from a looked-up string;
			// all the others pass a null ParameterSlot.
			state.ModeSelector.AddItem(StringLookup.GetString(-766406284), 7, new Version(StringLookup.GetString(-766005057)));
			state.ModeSelector.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766406358)]);
			state.Builder.CreateOneLineControl(state.ModeSelector, StringLookup.GetString(-766406338), string.Empty, 10, Array.Empty<Control>());
			EcuSettingInput modeInput = new EcuSettingInput();
			modeInput.Bind(Owner.SettingsHandler[StringLookup.GetString(-766406206)]);
			state.Builder.CreateOneLineControl(modeInput, StringLookup.GetString(-766406166), StringLookup.GetString(-766087857), 11, Array.Empty<Control>());
			state.TertiarySelector = new SettingComboBox2();
			state.TertiarySelector.AddItem(StringLookup.GetString(-766271617), 0, (ParameterSlot)null);
			state.TertiarySelector.AddItem(StringLookup.GetString(-766271742), 1, (ParameterSlot)null);
			state.TertiarySelector.AddItem(StringLookup.GetString(-766271727), 2, (ParameterSlot)null);
			state.TertiarySelector.AddItem(StringLookup.GetString(-766406151), 3, (ParameterSlot)null);
			state.TertiarySelector.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766406270)]);
			state.Builder.CreateOneLineControl(state.TertiarySelector, StringLookup.GetString(-766271544), string.Empty, 10, Array.Empty<Control>());
			state.FlagSelector = new SettingComboBox2();
			// FlagSelector and ExtraFlagSelector are built the same way, with items 0 and 1 using
			// the same two looked-up labels as the first two items of PrimarySelector.
			state.FlagSelector.AddItem(StringLookup.GetString(-766160180), 0, (ParameterSlot)null);
			state.FlagSelector.AddItem(StringLookup.GetString(-766299448), 1, (ParameterSlot)null);
			state.FlagSelector.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766406232)]);
			state.Builder.CreateOneLineControl(state.FlagSelector, StringLookup.GetString(-766395382), string.Empty, 13, Array.Empty<Control>());
			state.ExtraFlagSelector = new SettingComboBox2();
			state.ExtraFlagSelector.AddItem(StringLookup.GetString(-766160180), 0, (ParameterSlot)null);
			state.ExtraFlagSelector.AddItem(StringLookup.GetString(-766299448), 1, (ParameterSlot)null);
			state.ExtraFlagSelector.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766406066)]);
			state.Builder.CreateOneLineControl(state.ExtraFlagSelector, StringLookup.GetString(-766406048), string.Empty, 13, Array.Empty<Control>());
			EcuSettingInput flagInput = new EcuSettingInput();
			flagInput.Bind(Owner.SettingsHandler[StringLookup.GetString(-766406132)]);
			state.Builder.CreateOneLineControl(flagInput, StringLookup.GetString(-766406111), StringLookup.GetString(-766087857), 25, Array.Empty<Control>());
			// This AddGroup overload tags the whole group with id 10. The groups below get ids 12,
			// 12 and 15, and their rows carry ids of their own.
			state.Builder.AddGroup(StringLookup.GetString(-766405951), 10, false, false);
			EcuSettingInput firstInput = new EcuSettingInput();
			firstInput.Bind(Owner.SettingsHandler[StringLookup.GetString(-766405909)]);
			state.Builder.CreateOneLineControl(firstInput, StringLookup.GetString(-766406008), StringLookup.GetString(-766000775), 10, Array.Empty<Control>());
			EcuSettingInput secondInput = new EcuSettingInput();
			secondInput.Bind(Owner.SettingsHandler[StringLookup.GetString(-766405997)]);
			state.Builder.CreateOneLineControl(secondInput, StringLookup.GetString(-766405968), string.Empty, 10, Array.Empty<Control>());
			EcuSettingInput thirdInput = new EcuSettingInput();
			thirdInput.Bind(Owner.SettingsHandler[StringLookup.GetString(-766405797)]);
			state.Builder.CreateOneLineControl(thirdInput, StringLookup.GetString(-766405785), StringLookup.GetString(-766087857), 10, Array.Empty<Control>());
			EcuSettingInput fourthInput = new EcuSettingInput();
			fourthInput.Bind(Owner.SettingsHandler[StringLookup.GetString(-766405885)]);
			state.Builder.CreateOneLineControl(fourthInput, StringLookup.GetString(-766405843), StringLookup.GetString(-766087857), 10, Array.Empty<Control>());
			EcuSettingInput fifthInput = new EcuSettingInput();
			fifthInput.Bind(Owner.SettingsHandler[StringLookup.GetString(-766405835)]);
			state.Builder.CreateOneLineControl(fifthInput, StringLookup.GetString(-766405668), string.Empty, 111, Array.Empty<Control>());
			state.Builder.AddGroup(StringLookup.GetString(-766405649), 12, false, false);
			// Each table is made through Owner.CreateSettingBinding with the layout it will be
			// placed in, and then added with a trailing group id such as 13 or 12.
			SettingsDisplayControl firstTable = Owner.CreateSettingBinding(StringLookup.GetString(-766107111), state.Builder);
			state.Builder.AddTableControl(firstTable, StringLookup.GetString(-766405645), StringLookup.GetString(-766405731), StringLookup.GetString(-766098938), StringLookup.GetString(-766098914), 13);
			state.Builder.AddGroup(StringLookup.GetString(-766405726), 12, false, false);
			SettingsDisplayControl secondTable = Owner.CreateSettingBinding(StringLookup.GetString(-766104018), state.Builder);
			state.Builder.AddTableControl(secondTable, StringLookup.GetString(-766405567), StringLookup.GetString(-766405548), StringLookup.GetString(-766098938), StringLookup.GetString(-766098914), 12);
			SettingsDisplayControl thirdTable = Owner.CreateSettingBinding(StringLookup.GetString(-766103583), state.Builder);
			state.Builder.AddTableControl(thirdTable, StringLookup.GetString(-766306008), StringLookup.GetString(-766405516), StringLookup.GetString(-766098938), StringLookup.GetString(-766098914), 13);
			SettingsDisplayControl fourthTable = Owner.CreateSettingBinding(StringLookup.GetString(-766103381), state.Builder);
			state.Builder.AddTableControl(fourthTable, StringLookup.GetString(-766405606), StringLookup.GetString(-766405585), StringLookup.GetString(-766098938), StringLookup.GetString(-766098914), 12);
			state.Builder.AddGroup(StringLookup.GetString(-766405579), 15, false, false);
			SettingsDisplayControl fifthTable = Owner.CreateSettingBinding(StringLookup.GetString(-766405413), state.Builder);
			state.Builder.AddTableControl(fifthTable, StringLookup.GetString(-766389159), StringLookup.GetString(-766405382), StringLookup.GetString(-766098938), StringLookup.GetString(-766098914), 15);
			SettingsDisplayControl sixthTable = Owner.CreateSettingBinding(StringLookup.GetString(-766405386), state.Builder);
			state.Builder.AddTableControl(sixthTable, StringLookup.GetString(-766389323), StringLookup.GetString(-766405382), StringLookup.GetString(-766098938), StringLookup.GetString(-766098914), 15);
			// One delegate serves every trigger. For PrimarySelector and ModeSelector,
			// SettingLoaded is reached by looking the setting up again with the key that was
			// bound; the other selectors use GetSetting.
			System.EventHandler handler = new System.EventHandler(state.RefreshVisibleItems);
			state.PrimarySelector.AddSelectionCommitted(handler);
			Owner.SettingsHandler[StringLookup.GetString(-766059147)].SettingLoaded += handler;
			state.ModeSelector.AddSelectionCommitted(handler);
			Owner.SettingsHandler[StringLookup.GetString(-766406358)].SettingLoaded += handler;
			state.TertiarySelector.AddSelectionCommitted(handler);
			state.TertiarySelector.GetSetting().SettingLoaded += handler;
			state.FlagSelector.AddSelectionCommitted(handler);
			state.FlagSelector.GetSetting().SettingLoaded += handler;
			state.ExtraFlagSelector.AddSelectionCommitted(handler);
			state.ExtraFlagSelector.GetSetting().SettingLoaded += handler;
			// LoadingCompleted is subscribed as well, so a refresh follows the end of each load.
			Owner.SettingsHandler.LoadingCompleted += handler;
			// The direct call sets the initial visibility before any event has fired, and it
			// passes Owner as the sender.
			handler(Owner, System.EventArgs.Empty);
		}
	}

	private sealed class GroupFlagHandler
	{
		public SettingsLayout MaskGroup;
		public SettingComboBox2 ModeSelector;
		public SettingComboBox2 SubSelectorA;
		public SettingComboBox2 SubSelectorB;
		public SettingComboBox2 SubSelectorC;
		public SettingComboBox2 ExtraSelector;
		public SettingsForm2.AlternateFlagsPageState Context;

		/// <summary>
		/// Groups 101 to 107 are reset. Mode 0 shows 101. Mode 1 shows 102, plus 103, 104 and 105
		/// for each sub-selector whose value is 1. Other modes show none of 101 to 105.
		/// ExtraSelector works on its own: 1 shows 106 and 2 shows 107. For example, mode 1 with
		/// A=1, B=0, C=1 and extra 2 shows 102, 103, 105 and 107.
		/// </summary>
		internal void ApplyModeMask(object e, System.EventArgs p)
		{
			if (Context.Owner.SettingsHandler.IsLoading)
			{
				return;
			}
			MaskGroup.HideGroup(101);
			MaskGroup.HideGroup(102);
			MaskGroup.HideGroup(103);
			MaskGroup.HideGroup(104);
			MaskGroup.HideGroup(105);
			MaskGroup.HideGroup(106);
			MaskGroup.HideGroup(107);
			if (ModeSelector.GetSetting().ValueIntNoScaleNativeUnit == 0)
			{
				MaskGroup.ShowGroup(101);
			}
			else if (ModeSelector.GetSetting().ValueIntNoScaleNativeUnit == 1)
			{
				MaskGroup.ShowGroup(102);
				if (SubSelectorA.GetSetting().ValueIntNoScaleNativeUnit == 1)
				{
					MaskGroup.ShowGroup(103);
				}
				if (SubSelectorB.GetSetting().ValueIntNoScaleNativeUnit == 1)
				{
					MaskGroup.ShowGroup(104);
				}
				if (SubSelectorC.GetSetting().ValueIntNoScaleNativeUnit == 1)
				{
					MaskGroup.ShowGroup(105);
				}
			}
			// Checked whatever the mode is, so groups 106 and 107 can appear even when the mode
			// branch showed nothing.
			if (ExtraSelector.GetSetting().ValueIntNoScaleNativeUnit == 1)
			{
				MaskGroup.ShowGroup(106);
			}
			else if (ExtraSelector.GetSetting().ValueIntNoScaleNativeUnit == 2)
			{
				MaskGroup.ShowGroup(107);
			}
			MaskGroup.Relayout();
		}
	}

	private sealed class LogPanelState
	{
		public SettingsLayout MaskGroup;
		public SettingsForm2.DataContext Context;

		/// <summary>
		/// Group 100 is hidden exactly when the owner's SettingsHandler reports isGEN2. No selector
		/// is read, and nothing changes while loading.
		/// </summary>
		internal void ApplyValue(object e, System.EventArgs p)
		{
			if (Context.Owner.SettingsHandler.IsLoading)
			{
				return;
			}
			MaskGroup.SetGroupHidden(100, Context.Owner.SettingsHandler.isGEN2);
			MaskGroup.Relayout();
		}
	}

	/// <summary>
	/// Builds a static page with no visibility handler: three groups of inputs and one combo box,
	/// then two buttons that send device commands.
	/// </summary>
	private sealed class MenuBuilder
	{
		public DataPanel Host;
		public SettingsForm2 Owner;

		internal void BuildMenu(object e, System.EventArgs p)
		{
			SettingsLayout layout = new SettingsLayout(Host);
			layout.AddGroup(StringLookup.GetString(-766428829), false, false);
			EcuSettingInput firstInput = new EcuSettingInput();
			firstInput.Bind(Owner.SettingsHandler[StringLookup.GetString(-766428914)]);
			layout.AddOneLineControl(firstInput, StringLookup.GetString(-766428888), StringLookup.GetString(-766000775), Array.Empty<Control>());
			EcuSettingInput secondInput = new EcuSettingInput();
			secondInput.Bind(Owner.SettingsHandler[StringLookup.GetString(-766428866)]);
			layout.AddOneLineControl(secondInput, StringLookup.GetString(-766428711), StringLookup.GetString(-766000775), Array.Empty<Control>());
			layout.AddGroup(StringLookup.GetString(-766428680), false, false);
			EcuSettingInput thirdInput = new EcuSettingInput();
			thirdInput.Bind(Owner.SettingsHandler[StringLookup.GetString(-766428800)]);
			layout.AddOneLineControl(thirdInput, StringLookup.GetString(-766428760), StringLookup.GetString(-766119755), Array.Empty<Control>());
			EcuSettingInput fourthInput = new EcuSettingInput();
			fourthInput.Bind(Owner.SettingsHandler[StringLookup.GetString(-766428750)]);
			layout.AddOneLineControl(fourthInput, StringLookup.GetString(-766428589), StringLookup.GetString(-766119755), Array.Empty<Control>());
			SettingComboBox2 modeCombo = new SettingComboBox2();
			modeCombo.AddItem(StringLookup.GetString(-766428552), 0, (ParameterSlot)null);
			modeCombo.AddItem(StringLookup.GetString(-766428667), 1, (ParameterSlot)null);
			modeCombo.AddItem(StringLookup.GetString(-766428632), 2, (ParameterSlot)null);
			modeCombo.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766428611)]);
			layout.AddOneLineControl(modeCombo, StringLookup.GetString(-766428473), string.Empty, Array.Empty<Control>());
			layout.AddGroup(StringLookup.GetString(-766351395), false, false);
			// The first button gets a fixed Width of 160, while the second uses AutoSize. Both are
			// transparent, visible rows with no label or unit.
			AutoSizeButton firstButton = new AutoSizeButton();
			firstButton.Visible = true;
			firstButton.BackColor = Color.Transparent;
			firstButton.Text = StringLookup.GetString(-766428448);
			firstButton.Width = 160;
			layout.AddOneLineControl(firstButton, string.Empty, string.Empty, Array.Empty<Control>());
			firstButton.Click += new System.EventHandler(RequestFirstSetting);
			AutoSizeButton secondButton = new AutoSizeButton();
			secondButton.Visible = true;
			secondButton.BackColor = Color.Transparent;
			secondButton.Text = StringLookup.GetString(-766428426);
			secondButton.AutoSize = true;
			layout.AddOneLineControl(secondButton, string.Empty, string.Empty, Array.Empty<Control>());
			secondButton.Click += new System.EventHandler(RequestSecondSetting);
			// A single Relayout is enough here because no handler toggles groups on this page
			// later.
			layout.Relayout();
		}

		/// <summary>
		/// Sends nothing unless Owner.PollingActive is true, so a click while polling is off has no
		/// effect. Otherwise it queues command 67 for MAINECU with both ushort arguments at 0.
		/// </summary>
		internal void RequestFirstSetting(object e, System.EventArgs p)
		{
			if (Owner.PollingActive)
			{
				Owner.QueueCommandWithMask(FenleLin.ECUCom.ECUSetting.ControllerId.MAINECU, (ushort)67, (ushort)0, (ushort)0, null);
			}
		}

		/// <summary>
		/// Same guard as RequestFirstSetting, but queues command 68.
		/// </summary>
		internal void RequestSecondSetting(object e, System.EventArgs p)
		{
			if (Owner.PollingActive)
			{
				Owner.QueueCommandWithMask(FenleLin.ECUCom.ECUSetting.ControllerId.MAINECU, (ushort)68, (ushort)0, (ushort)0, null);
			}
		}
	}

	private sealed class LinkUpdateHandler
	{
		public string Key;
		public SettingsForm2.KeyRemovalHandler Context;

		/// <summary>
		/// First removes any binding under the parsed new Key, so an earlier action on that key is
		/// replaced. When Context.Enabled is true it also drops the entry under Context.Key. It
		/// then binds the parsed Key to the name of the clicked node and calls UpdateAll to refresh
		/// the owner.
		/// </summary>
		internal void UpdateLink(object e, System.EventArgs p)
		{
			Context.Host.Owner.hotkeyBindings.Remove(Context.Host.Owner.ParseKey(Key));
			if (Context.Enabled)
			{
				Context.Host.Owner.hotkeyBindings.Remove(Context.Key);
			}
			Context.Host.Owner.hotkeyBindings.Add(Context.Host.Owner.ParseKey(Key), Context.Host.ClickArgs.Node.Name.ToString());
			Context.Host.Owner.UpdateAll();
		}
	}

	/// <summary>
	/// Holds a floating label, its anchor input, seven selectors and the layout for one page, and
	/// keeps the label and the numbered groups in step with the selector values.
	/// </summary>
	private sealed class EcuContext2
	{
		public AutoSizeButton Label;
		public SettingsLayout MaskGroup;
		public EcuSettingInput Anchor;
		public SettingComboBox2 ModeSelector;
		public SettingComboBox2 RangeSelector;
		public SettingComboBox2 VisibilitySelector;
		public SettingComboBox2 CountSelector;
		public SettingComboBox2 IndexSelector;
		public SettingComboBox2 FlagSelector;
		public SettingComboBox2 EnableSelector;
		public SettingsForm2.ContextHolder3 Context;

		/// <summary>
		/// Places Label 80 pixels right of Anchor's right edge at Anchor's top, mapped through
		/// GetControlLocation. For example, Right 200 and Top 40 pass the point (280, 40).
		/// BringToFront keeps the label above overlapping controls.
		/// </summary>
		internal void PositionLabel(object e, System.EventArgs p)
		{
			Label.Location = MaskGroup.GetControlLocation(new System.Drawing.Point(Anchor.Right + 80, Anchor.Top), Anchor);
			Label.BringToFront();
		}

		internal void RefreshLayout(object e, System.EventArgs p)
		{
			if (Context.Owner.SettingsHandler.IsLoading)
			{
				return;
			}
			// The label is not a row of the layout, so its Visible flag is set by hand to match
			// group 11: both are shown for visibility value 0 and hidden for any other value.
			if (VisibilitySelector.GetSetting().ValueIntNoScaleNativeUnit == 0)
			{
				MaskGroup.ShowGroup(11);
				Label.Visible = true;
			}
			else
			{
				MaskGroup.HideGroup(11);
				Label.Visible = false;
			}
			// Hides groups 1000 to 1010, 2000 to 2010 and 3000 to 3010, then 2, 2100 to 2105 and
			// 2201 below, so every mode branch starts with all of them hidden.
			for (int i = 0; i < 11; i++)
			{
				MaskGroup.HideGroup(1000 + i);
				MaskGroup.HideGroup(2000 + i);
				MaskGroup.HideGroup(3000 + i);
			}
			MaskGroup.HideGroup(2);
			MaskGroup.HideGroup(2100);
			MaskGroup.HideGroup(2101);
			MaskGroup.HideGroup(2102);
			MaskGroup.HideGroup(2103);
			MaskGroup.HideGroup(2104);
			MaskGroup.HideGroup(2105);
			MaskGroup.HideGroup(2201);
			// Mode 5 shows groups 1000 through 1000+Range and hides the rest up to 1010. Range 3
			// shows 1000 to 1003 and hides 1004 to 1010. A negative range shows none, because the
			// first test already has 0 greater than the range.
			if (ModeSelector.GetSetting().ValueIntNoScaleNativeUnit == 5)
			{
				MaskGroup.HideGroup(2000);
				int j = 0;
				while (true)
				{
					if (j > RangeSelector.GetSetting().ValueIntNoScaleNativeUnit)
					{
						while (j < 11)
						{
							MaskGroup.HideGroup(1000 + j);
							j++;
						}
						break;
					}
					MaskGroup.ShowGroup(1000 + j);
					j++;
				}
			}
			else if (ModeSelector.GetSetting().ValueIntNoScaleNativeUnit == 4)
			{
				// Mode 4 shows 2000 and 2201, and the loop below hides 1000 to 1010 again.
				MaskGroup.ShowGroup(2000);
				MaskGroup.ShowGroup(2201);
				for (int i = 0; i < 11; i++)
				{
					MaskGroup.HideGroup(1000 + i);
				}
			}
			else if (ModeSelector.GetSetting().ValueIntNoScaleNativeUnit == 6)
			{
				// Mode 6 shows only 2201.
				MaskGroup.HideGroup(2000);
				MaskGroup.ShowGroup(2201);
			}
			else if (ModeSelector.GetSetting().ValueIntNoScaleNativeUnit == 12)
			{
				// Mode 12 shows 2000, then groups 2100 up to 2100+(Count-2), and hides the rest up
				// to 2105. Count 4 shows 2100 to 2102 and hides 2103 to 2105. Count 1 or less
				// shows none of them.
				MaskGroup.ShowGroup(2000);
				int i;
				for (i = 0; i < 11; i++)
				{
					MaskGroup.HideGroup(1000 + i);
				}
				// The loop variable is declared outside the loop because the while loop below
				// continues hiding from where this loop stopped.
				for (i = 0; i <= CountSelector.GetSetting().ValueIntNoScaleNativeUnit - 2; i++)
				{
					MaskGroup.ShowGroup(2100 + i);
				}
				while (i < 6)
				{
					MaskGroup.HideGroup(2100 + i);
					i++;
				}
			}
			else if (ModeSelector.GetSetting().ValueIntNoScaleNativeUnit == 1)
			{
				// Mode 1 shows group 2 and groups 3000 through 3000+Index, so index 2 shows 3000,
				// 3001 and 3002.
				MaskGroup.ShowGroup(2);
				for (int i = 0; i <= IndexSelector.GetSetting().ValueIntNoScaleNativeUnit; i++)
				{
					MaskGroup.ShowGroup(3000 + i);
				}
			}
			else
			{
				// Any other mode hides 2000 and 1000 to 1010, which the reset above had already
				// hidden.
				MaskGroup.HideGroup(2000);
				for (int i = 0; i < 11; i++)
				{
					MaskGroup.HideGroup(1000 + i);
				}
			}
			// Groups 51 to 56 are hidden here; the loop shows them again only when the flag is 1.
			MaskGroup.HideGroup(51);
			MaskGroup.HideGroup(52);
			for (int i = 3; i < 7; i++)
			{
				MaskGroup.HideGroup(i + 50);
			}
			int selectedMode = Context.Owner.ComputeSelectedMode();
			// Runs j from 3 up to ComputeSelectedMode()-1. When the flag is 1, each pass shows 51,
			// 52 and j+50, so a mode of 5 shows 51, 52, 53 and 54. A mode of 3 or less, or any
			// flag value other than 1, leaves all six hidden.
			for (int j = 3; j < selectedMode; j++)
			{
				if (FlagSelector.GetSetting().ValueIntNoScaleNativeUnit == 1)
				{
					MaskGroup.ShowGroup(51);
					MaskGroup.ShowGroup(52);
					MaskGroup.ShowGroup(j + 50);
				}
			}
			// Group 4001 is hidden exactly when the enable selector's value is 0.
			MaskGroup.SetGroupHidden(4001, EnableSelector.GetSetting().ValueIntNoScaleNativeUnit == 0);
			MaskGroup.Relayout();
		}
	}

	private sealed partial class ControlSet
	{
		/// <summary>
		/// Only fields appear here: the layout, seven SettingComboBox2 selectors and a
		/// DeviceContext back reference.
		/// </summary>
		public SettingsLayout Layout;
		public SettingComboBox2 FirstSelector;
		public SettingComboBox2 ChannelEnableSetting;
		public SettingComboBox2 ChannelModeSetting;
		public SettingComboBox2 FourthSelector;
		public SettingComboBox2 FifthSelector;
		public SettingComboBox2 PairOutputSetting;
		public SettingComboBox2 PairAltSetting;
		public SettingsForm2.DeviceContext Context;
	}
}
