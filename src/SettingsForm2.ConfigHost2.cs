/*
 * Builds several pages of a settings form. Each builder wraps a panel in a SettingsLayout and
 * fills it with groups, combo boxes and numeric inputs bound to entries of the owner's
 * SettingsHandler, plus table controls; labels, units and setting names come from StringLookup by
 * integer key. Each builder then creates one EventHandler on a state object that holds the
 * controls, subscribes it to setting loads, selection commits and LoadingCompleted, and calls it
 * once at once. ChannelContext8.ApplyVisibility shows such a handler: it hides numbered groups,
 * then shows the ones the current selector values call for.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

public sealed partial class SettingsForm2 : Form
{
	private sealed partial class ConfigHost2
	{
		internal void BuildPageOne(object sender, EventArgs e)
		{
			// The combo boxes are stored on the updater, the object whose OnSettingChanged becomes
			// the page's handler, so they must all be assigned before that handler first runs at
			// the end of this method.
			OutputStateUpdater updater = new OutputStateUpdater();
			updater.Host = this;
			updater.Layout = new SettingsLayout(PageHost);

			// Adds one bound numeric input. The setting is looked up by settingKey's string and
			// the row is placed in the numbered group. Callers may pass the same key for setting
			// and label, as the first call below does.
			void AddInput(int settingKey, int labelKey, int unitKey, int group)
			{
				EcuSettingInput input = new EcuSettingInput();
				input.Bind(Owner.SettingsHandler[StringLookup.GetString(settingKey)]);
				updater.Layout.CreateOneLineControl(input, StringLookup.GetString(labelKey), StringLookup.GetString(unitKey), group, Array.Empty<Control>());
			}

			updater.Layout.AddGroup(StringLookup.GetString(-766158698), false, false);
			// The stored value is the second AddItem argument, not the list position. The third
			// entry stores 3 and the fourth stores 2, so list order and value order differ here.
			updater.PrimarySetting = new SettingComboBox2();
			updater.PrimarySetting.AddItem(StringLookup.GetString(-766342932), 0, (ParameterSlot)null);
			updater.PrimarySetting.AddItem(StringLookup.GetString(-766342916), 1, (ParameterSlot)null);
			updater.PrimarySetting.AddItem(StringLookup.GetString(-766342995), 3, (ParameterSlot)null);
			updater.PrimarySetting.AddItem(StringLookup.GetString(-766296264), 2, (ParameterSlot)null);
			// The same setting name is used again where the handler is attached. That subscription
			// goes through SettingsHandler directly, not through GetSetting.
			updater.PrimarySetting.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766342819)]);
			updater.Layout.AddOneLineControl(updater.PrimarySetting, StringLookup.GetString(-766342790), string.Empty, Array.Empty<Control>());

			AddInput(-766342904, -766342904, -766000775, 1);

			updater.QuaternarySetting = new SettingComboBox2();
			updater.QuaternarySetting.AddItem(StringLookup.GetString(-766342892), 0, (ParameterSlot)null);
			updater.QuaternarySetting.AddItem(StringLookup.GetString(-766098867), 1, (ParameterSlot)null);
			updater.QuaternarySetting.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766342873)]);
			updater.Layout.CreateOneLineControl(updater.QuaternarySetting, StringLookup.GetString(-766342718), string.Empty, 2, Array.Empty<Control>());

			AddInput(-766342674, -766342674, -766000775, 21);
			AddInput(-766342668, -766342668, -765987528, 21);

			// CreateSettingBinding takes the table's setting name and the layout. AddTableControl
			// then adds the returned control with four label strings and a group number, 22 here.
			SettingsDisplayControl firstTable = Owner.CreateSettingBinding(StringLookup.GetString(-766110435), updater.Layout);
			updater.Layout.AddTableControl(firstTable, StringLookup.GetString(-766342764), StringLookup.GetString(-766342736), StringLookup.GetString(-766098938), StringLookup.GetString(-766098914), 22);
			SettingsDisplayControl secondTable = Owner.CreateSettingBinding(StringLookup.GetString(-766110056), updater.Layout);
			updater.Layout.AddTableControl(secondTable, StringLookup.GetString(-766342588), StringLookup.GetString(-766342736), StringLookup.GetString(-766098938), StringLookup.GetString(-766098914), 2);

			updater.SecondarySetting = new SettingComboBox2();
			updater.SecondarySetting.AddItem(StringLookup.GetString(-766160180), 0, (ParameterSlot)null);
			updater.SecondarySetting.AddItem(StringLookup.GetString(-766299448), 1, (ParameterSlot)null);
			updater.SecondarySetting.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766342546)]);
			updater.Layout.CreateOneLineControl(updater.SecondarySetting, StringLookup.GetString(-766342651), string.Empty, 2, Array.Empty<Control>());

			SettingsDisplayControl thirdTable = Owner.CreateSettingBinding(StringLookup.GetString(-766342611), updater.Layout);
			updater.Layout.AddTableControl(thirdTable, StringLookup.GetString(-766342461), StringLookup.GetString(-766312534), StringLookup.GetString(-766098938), StringLookup.GetString(-766098914), 333);

			AddInput(-766342443, -766342405, -766000775, 2);
			AddInput(-766342516, -766342506, -766000775, 2);
			AddInput(-766342469, -766342331, -766000775, 2);
			AddInput(-766342304, -766342391, -766119691, 222);

			// From here on, groups are added with an explicit number, 3 and later 4. The first
			// group above was added without one, and its rows still pass group numbers to
			// CreateOneLineControl.
			updater.Layout.AddGroup(StringLookup.GetString(-766309818), 3, false, false);
			AddInput(-766342369, -766336919, -766088011, 3);
			AddInput(-766342338, -766342192, -766342169, 3);
			AddInput(-766342262, -766342228, -766000775, 3);
			AddInput(-766342221, -766329828, -766119773, 3);
			AddInput(-766342059, -766320191, -766087857, 3);

			updater.Layout.AddGroup(StringLookup.GetString(-766342027), 3, false, false);
			AddInput(-766342126, -766319333, -766119699, 3);
			AddInput(-766342096, -766314888, -766087857, 3);

			updater.Layout.AddGroup(StringLookup.GetString(-766341934), 3, false, false);
			AddInput(-766341890, -766341986, -766087857, 3);

			updater.Layout.AddGroup(StringLookup.GetString(-766341981), 3, false, false);
			AddInput(-766341815, -766309596, -766316296, 3);
			AddInput(-766341802, -766309414, -766316358, 3);
			AddInput(-766341773, -766309392, -766316358, 3);

			updater.Layout.AddGroup(StringLookup.GetString(-766341872), 3, false, false);
			// This selector stays local and gets no handler, so changing it does not rerun
			// OnSettingChanged.
			SettingComboBox2 modeSelector = new SettingComboBox2();
			modeSelector.AddItem(StringLookup.GetString(-766341840), 0, (ParameterSlot)null);
			modeSelector.AddItem(StringLookup.GetString(-766341672), 1, (ParameterSlot)null);
			modeSelector.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766341635)]);
			updater.Layout.CreateOneLineControl(modeSelector, StringLookup.GetString(-766341730), string.Empty, 3, Array.Empty<Control>());
			AddInput(-766341713, -766341555, -766000775, 3);
			AddInput(-766341551, -766341505, -766000775, 3);

			updater.Layout.AddGroup(StringLookup.GetString(-766341629), 4, false, false);
			updater.TertiarySetting = new SettingComboBox2();
			updater.TertiarySetting.AddItem(StringLookup.GetString(-766341574), 0, (ParameterSlot)null);
			updater.TertiarySetting.AddItem(StringLookup.GetString(-766341414), 1, (ParameterSlot)null);
			updater.TertiarySetting.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766341380)]);
			updater.Layout.CreateOneLineControl(updater.TertiarySetting, StringLookup.GetString(-766341486), string.Empty, 4, Array.Empty<Control>());
			AddInput(-766341454, -766309596, -766341292, 44);
			AddInput(-766341266, -766309414, -766316059, 44);

			// One delegate is shared by every source below, so any load, selection commit or end
			// of loading runs the same update.
			EventHandler handler = new EventHandler(updater.OnSettingChanged);
			Owner.SettingsHandler[StringLookup.GetString(-766342819)].SettingLoaded += handler;
			updater.PrimarySetting.AddSelectionCommitted(handler);
			updater.QuaternarySetting.GetSetting().SettingLoaded += handler;
			updater.QuaternarySetting.AddSelectionCommitted(handler);
			updater.TertiarySetting.GetSetting().SettingLoaded += handler;
			updater.TertiarySetting.AddSelectionCommitted(handler);
			updater.SecondarySetting.GetSetting().SettingLoaded += handler;
			updater.SecondarySetting.AddSelectionCommitted(handler);
			Owner.SettingsHandler.LoadingCompleted += handler;
			// The direct call, with Owner as sender, applies the page state from the values
			// present now, before any event has fired.
			handler(Owner, EventArgs.Empty);
		}
	}

	private sealed class PageStateA03
	{
		public DataPanel Store;
		public SettingsForm2 Owner;

		/// <summary>
		/// Renames the panel with a label built by the owner from argument 2.
		/// </summary>
		internal void UpdateValue(object sender, EventArgs e)
		{
			Store.Rename(Owner.BuildLabelSeriesD(2));
		}

		internal void BuildPageTwo(object sender, EventArgs e)
		{
			PageTwoContext context = new PageTwoContext();
			context.Context = this;
			context.Panel = new SettingsLayout(Store);
			context.Panel.AddGroup(StringLookup.GetString(-766336462), false, false);

			SettingTextBox nameBox = new SettingTextBox();
			nameBox.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766172799)]);
			context.Panel.AddOneLineControl(nameBox, StringLookup.GetString(-766071907), string.Empty, Array.Empty<Control>());

			// Row is kept on the context because its setting and selection commits drive
			// RefreshStateOnLoad below. The name box is not kept and drives nothing.
			context.Row = new SettingComboBox2();
			context.Row.AddItem(StringLookup.GetString(-766336636), 0, (ParameterSlot)null);
			context.Row.AddItem(StringLookup.GetString(-766336599), 1, (ParameterSlot)null);
			context.Row.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766336295)]);
			context.Panel.AddOneLineControl(context.Row, StringLookup.GetString(-766336444), string.Empty, Array.Empty<Control>());

			context.Panel.AddGroup(StringLookup.GetString(-766336428), false, false);
			SettingsDisplayControl firstTable = Owner.CreateSettingBinding(StringLookup.GetString(-766112063), context.Panel);
			context.Panel.AddTableControl(firstTable, StringLookup.GetString(-766336389), StringLookup.GetString(-766336501), StringLookup.GetString(-766098938), StringLookup.GetString(-766098914));

			context.Panel.AddGroup(StringLookup.GetString(-766336506), false, false);
			SettingsDisplayControl secondTable = Owner.CreateSettingBinding(StringLookup.GetString(-766111758), context.Panel);
			context.Panel.AddTableControl(secondTable, StringLookup.GetString(-766336472), StringLookup.GetString(-766336477), StringLookup.GetString(-766098938), StringLookup.GetString(-766098914), 1);

			// Three subscriptions plus the direct call mean the handler runs on Row's load, on a
			// Row commit, at the end of loading and once now.
			EventHandler handler = new EventHandler(context.RefreshStateOnLoad);
			context.Row.GetSetting().SettingLoaded += handler;
			context.Row.AddSelectionCommitted(handler);
			Owner.SettingsHandler.LoadingCompleted += handler;
			handler(Owner, EventArgs.Empty);
		}
	}

	private sealed class MapPageState
	{
		public DataPanel Store;
		public SettingsForm2 Owner;

		/// <summary>
		/// Builds the mode page. The rules handler is driven by the setting bound to ModePanel,
		/// by ModePanel selections and by the end of loading.
		/// </summary>
		internal void BuildPageThree(object sender, EventArgs e)
		{
			ModeVisibilityHandler rules = new ModeVisibilityHandler();
			rules.Context = this;
			rules.Layout = new SettingsLayout(Store);

			void AddInput(int settingKey, int labelKey, int unitKey, int group)
			{
				EcuSettingInput input = new EcuSettingInput();
				input.Bind(Owner.SettingsHandler[StringLookup.GetString(settingKey)]);
				rules.Layout.CreateOneLineControl(input, StringLookup.GetString(labelKey), StringLookup.GetString(unitKey), group, Array.Empty<Control>());
			}

			rules.Layout.AddGroup(StringLookup.GetString(-766306207), false, false);
			rules.ModePanel = new SettingComboBox2();
			rules.ModePanel.AddItem(StringLookup.GetString(-766160180), 0, (ParameterSlot)null);
			rules.ModePanel.AddItem(StringLookup.GetString(-766306300), 1, (ParameterSlot)null);
			rules.ModePanel.AddItem(StringLookup.GetString(-766306257), 2, (ParameterSlot)null);
			rules.ModePanel.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766306088)]);
			rules.Layout.AddOneLineControl(rules.ModePanel, StringLookup.GetString(-766306077), string.Empty, Array.Empty<Control>());

			// typeSelector is not stored on rules and gets no handler. Its four items store values
			// 0 to 3 in list order.
			SettingComboBox2 typeSelector = new SettingComboBox2();
			typeSelector.AddItem(StringLookup.GetString(-766306152), 0, (ParameterSlot)null);
			typeSelector.AddItem(StringLookup.GetString(-765988516), 1, (ParameterSlot)null);
			typeSelector.AddItem(StringLookup.GetString(-766306114), 2, (ParameterSlot)null);
			typeSelector.AddItem(StringLookup.GetString(-766050317), 3, (ParameterSlot)null);
			typeSelector.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766305978)]);
			rules.Layout.AddOneLineControl(typeSelector, StringLookup.GetString(-766305951), string.Empty, Array.Empty<Control>());

			// Groups 11 and 12 each take two inputs, and group 1 takes one input and both table
			// groups below.
			AddInput(-766306037, -766306008, -766305992, 11);
			AddInput(-766305994, -766305836, -766305992, 11);
			AddInput(-766305819, -766305915, -766305897, 12);
			AddInput(-766305869, -766305710, -766305693, 12);
			AddInput(-766305788, -766305758, -766305739, 1);

			rules.Layout.AddGroup(StringLookup.GetString(-766305555), 1, false, false);
			SettingsDisplayControl firstTable = Owner.CreateSettingBinding(StringLookup.GetString(-766056474), rules.Layout);
			rules.Layout.AddTableControl(firstTable, StringLookup.GetString(-766305658), StringLookup.GetString(-766305628), StringLookup.GetString(-766088011), StringLookup.GetString(-766305466), 1);

			rules.Layout.AddGroup(StringLookup.GetString(-766305427), 1, false, false);
			SettingsDisplayControl secondTable = Owner.CreateSettingBinding(StringLookup.GetString(-766055609), rules.Layout);
			rules.Layout.AddTableControl(secondTable, StringLookup.GetString(-766305509), StringLookup.GetString(-766305497), StringLookup.GetString(-766098938), StringLookup.GetString(-766098914), 1);
			SettingsDisplayControl thirdTable = Owner.CreateSettingBinding(StringLookup.GetString(-766305344), rules.Layout);
			rules.Layout.AddTableControl(thirdTable, StringLookup.GetString(-766305312), StringLookup.GetString(-766305497), StringLookup.GetString(-766098938), StringLookup.GetString(-766098914), 1);

			EventHandler handler = new EventHandler(rules.OnApplyModeRules);
			rules.ModePanel.GetSetting().SettingLoaded += handler;
			rules.ModePanel.AddSelectionCommitted(handler);
			Owner.SettingsHandler.LoadingCompleted += handler;
			// Calling at once applies the mode rules to the current ModePanel value before any
			// event arrives.
			handler(Owner, EventArgs.Empty);
		}
	}

	private sealed class ChannelContext8
	{
		public SettingsLayout Layout;
		public SettingComboBox2 ModeSelector;
		/// <summary>
		/// Indexed by channel. The loop in ApplyVisibility reads Selectors[i] for every i below the
		/// channel count, so the list needs at least that many entries.
		/// </summary>
		public List<SettingComboBox2> Selectors;
		/// <summary>
		/// ExtraControls, FirstExtras and SecondExtras are read only at index 0, for the first
		/// channel.
		/// </summary>
		public List<CaltaVex.SettingGUIOneLineControl> ExtraControls;
		public List<EcuSettingInput> FirstExtras;
		public List<ChannelSelector> SecondExtras;
		public ChannelNodeState2 Context;

		internal void ApplyVisibility(object sender, EventArgs e)
		{
			// Does nothing while the settings handler reports loading, so values from a partial
			// load are never used and the current visibility stays as it is.
			if (Context.ParentForm.SettingsHandler.IsLoading)
			{
				return;
			}
			// Hides channel groups 1 to 5 and companion groups 10001 to 10003 first. Only the
			// groups the current values select are then shown again.
			Layout.HideGroup(1);
			Layout.HideGroup(2);
			Layout.HideGroup(3);
			Layout.HideGroup(4);
			Layout.HideGroup(5);
			Layout.HideGroup(10001);
			Layout.HideGroup(10002);
			Layout.HideGroup(10003);
			int mode = ModeSelector.GetSetting().ValueIntNoScaleNativeUnit;
			// GetCategoryCode turns the mode value into the number of channels. That number bounds
			// the loop below, so 0 shows no channel groups.
			int channelCount = SettingsForm2.GetCategoryCode(mode);
			Layout.HideGroup(2001);
			// Group 2001 is shown only for mode values 102 to 105 inclusive, and stays hidden for
			// every other value.
			if (ModeSelector.GetSetting().ValueIntNoScaleNativeUnit == 102 || ModeSelector.GetSetting().ValueIntNoScaleNativeUnit == 103 || ModeSelector.GetSetting().ValueIntNoScaleNativeUnit == 104 || ModeSelector.GetSetting().ValueIntNoScaleNativeUnit == 105)
			{
				Layout.ShowGroup(2001);
			}
			for (int i = 0; i < channelCount; i++)
			{
				// Channel i owns group i+1 and companion group 10000+i+1. For example, i=0 with
				// channel mode 14 shows group 1 and group 10001.
				Layout.ShowGroup(i + 1);
				int channelMode = Selectors[i].GetSetting().ValueIntNoScaleNativeUnit;
				if (channelMode == 6 || channelMode == 7 || channelMode == 14 || channelMode == 15)
				{
					Layout.ShowGroup(i + 10000 + 1);
				}
				if (i == 0)
				{
					// For the first channel, modes 8 to 20 inclusive take the first branch, and
					// every other mode swaps the argument order. Mode 14 takes the first branch,
					// and mode 6 takes the second.
					if (channelMode >= 8 && channelMode <= 20)
					{
						ExtraControls[i].ReplaceExtraControl(FirstExtras[i], SecondExtras[i]);
					}
					else
					{
						ExtraControls[i].ReplaceExtraControl(SecondExtras[i], FirstExtras[i]);
					}
				}
			}
			// Relayout runs once after all hide, show and replace calls, so the layout is computed
			// once from the final set of visible groups.
			Layout.Relayout();
		}
	}

	private sealed class GaugeBuilder
	{
		public DataPanel Store;
		public SettingsForm2 Owner;

		internal void BuildGaugePanel(object sender, EventArgs e)
		{
			GaugeContext gauge = new GaugeContext();
			gauge.Container = this;
			gauge.Panel = new SettingsLayout(Store);
			gauge.Panel.AddGroup(StringLookup.GetString(-766329002), false, false);

			// Each item's stored value is its index in this array, 0 to 11, so reordering the keys
			// changes which value each label writes.
			int[] itemKeys = new int[]
			{
				-766328963, -766329074, -766329057, -766329056, -766329039, -766328894,
				-766328877, -766328860, -766328843, -766328954, -766328920, -766328902
			};
			SettingComboBox2 selector = new SettingComboBox2();
			for (int i = 0; i < itemKeys.Length; i++)
			{
				selector.AddItem(StringLookup.GetString(itemKeys[i]), i, (ParameterSlot)null);
			}
			selector.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766345140)]);
			gauge.Panel.AddOneLineControl(selector, StringLookup.GetString(-766345130), string.Empty, Array.Empty<Control>());

			EventHandler handler = new EventHandler(gauge.RefreshWhenReady);
			// Only LoadingCompleted is subscribed, so changing the selector does not rerun
			// RefreshWhenReady. Relayout comes before the first direct call, which differs from
			// the other pages.
			Owner.SettingsHandler.LoadingCompleted += handler;
			gauge.Panel.Relayout();
			handler(Owner, EventArgs.Empty);
		}
	}

	private sealed partial class ConfigContext2
	{
		/// <summary>
		/// Host is the panel and Owner is the form whose settings handler the page reads.
		/// </summary>
		public DataPanel Host;
		public SettingsForm2 Owner;
	}
}
