/*
 * Nested helper classes of SettingsForm2 that build ECU settings pages and keep groups and items
 * hidden or shown to match setting values. Each builder method has the (object, EventArgs)
 * event-handler signature. It wraps a panel in a new SettingsLayout and adds groups, inputs,
 * combos and tables, each bound to a SettingsHandler entry whose key comes from StringLookup.
 * Builders that need it then create a state object holding the selectors, subscribe its update
 * method to the selectors' SettingLoaded and SelectionCommitted events (and sometimes to
 * LoadingCompleted), and call it once directly. The update methods treat a stored integer of 0 as
 * off and anything else as on. They then hide or show layout groups or realtime items and finish
 * with Relayout or QueSendItemAvailabilityUpdateEvent. Controls must be bound before an update
 * runs, because the updates read values through GetSetting().
 */
using FenleLin.ECUCom;
using System;
using System.Windows.Forms;

public sealed partial class SettingsForm2 : Form
{
	private sealed partial class GeneralPanelBuilder
	{
		/// <summary>
		/// Builds one group of six numeric inputs in a single pass and calls Relayout once at the
		/// end. Both arguments are ignored. Host and Owner must already be set, because the layout
		/// is built over Host and every binding is looked up through Owner.SettingsHandler. No
		/// change handler is wired here, so nothing on this page reacts to value changes.
		/// </summary>
		internal void BuildGeneralPanel(object e, EventArgs p)
		{
			SettingsLayout layout = new SettingsLayout(Host);
			layout.AddGroup(StringLookup.GetString(-766323461), false, false);
			EcuSettingInput input1 = new EcuSettingInput();
			// Each input is bound to its setting before it is added to the layout. Every builder
			// in this file follows this bind-then-place order.
			input1.Bind(Owner.SettingsHandler[StringLookup.GetString(-766323578)]);
			// Inputs one to three share the same third string argument, and inputs four and five
			// share another. Array.Empty<Control>() supplies no extra controls without allocating
			// a new empty array for each row.
			layout.AddOneLineControl(input1, StringLookup.GetString(-766323539), StringLookup.GetString(-766000775), Array.Empty<Control>());
			EcuSettingInput input2 = new EcuSettingInput();
			input2.Bind(Owner.SettingsHandler[StringLookup.GetString(-766323531)]);
			layout.AddOneLineControl(input2, StringLookup.GetString(-766323363), StringLookup.GetString(-766000775), Array.Empty<Control>());
			EcuSettingInput input3 = new EcuSettingInput();
			input3.Bind(Owner.SettingsHandler[StringLookup.GetString(-766323355)]);
			layout.AddOneLineControl(input3, StringLookup.GetString(-766323443), StringLookup.GetString(-766000775), Array.Empty<Control>());
			EcuSettingInput input4 = new EcuSettingInput();
			input4.Bind(Owner.SettingsHandler[StringLookup.GetString(-766323435)]);
			layout.AddOneLineControl(input4, StringLookup.GetString(-766323396), StringLookup.GetString(-766119691), Array.Empty<Control>());
			EcuSettingInput input5 = new EcuSettingInput();
			input5.Bind(Owner.SettingsHandler[StringLookup.GetString(-766323259)]);
			layout.AddOneLineControl(input5, StringLookup.GetString(-766323220), StringLookup.GetString(-766119691), Array.Empty<Control>());
			EcuSettingInput input6 = new EcuSettingInput();
			input6.Bind(Owner.SettingsHandler[StringLookup.GetString(-766323210)]);
			layout.AddOneLineControl(input6, StringLookup.GetString(-766278117), StringLookup.GetString(-766296420), Array.Empty<Control>());
			// Runs once after the last row has been added.
			layout.Relayout();
		}
	}

	/// <summary>
	/// Carries the panel and form that BuildSettingsPanel needs. The method stores itself on the
	/// visibility handler as EcuPart, so the handler keeps a reference to both after the method
	/// returns.
	/// </summary>
	private sealed class EcuPartHolder
	{
		/// <summary>
		/// The panel that the new SettingsLayout wraps. It must be set before BuildSettingsPanel
		/// runs.
		/// </summary>
		public DataPanel Source;

		/// <summary>
		/// Supplies SettingsHandler for every binding and CreateSettingBinding for both tables. If
		/// it is null, the first lookup throws NullReferenceException.
		/// </summary>
		public SettingsForm2 Owner;

		/// <summary>
		/// Builds one group containing three selectors, two tables and six inputs, and keeps only
		/// the two selectors the visibility handler works with. It then subscribes
		/// UpdateDualGroupVisibility to both selectors' load and commit events and to
		/// LoadingCompleted, and runs it once.
		/// </summary>
		internal void BuildSettingsPanel(object e, EventArgs p)
		{
			// The handler is created first because it owns the layout and both stored selectors.
			// combo1 and combo2 stay local, so only the layout still references them after this
			// method returns.
			SettingsForm2.DualGroupVisibilityHandler visibility = new SettingsForm2.DualGroupVisibilityHandler();
			visibility.EcuPart = this;
			visibility.ParameterList = new SettingsLayout(Source);
			visibility.ParameterList.AddGroup(StringLookup.GetString(-766330281), false, false);
			SettingComboBox2 combo1 = new SettingComboBox2();
			// Item values 0 and 1 are the integers the bound setting stores. Every AddItem call in
			// this file passes a null ParameterSlot.
			combo1.AddItem(StringLookup.GetString(-766160180), 0, (ParameterSlot)null);
			combo1.AddItem(StringLookup.GetString(-766299448), 1, (ParameterSlot)null);
			combo1.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766330360)]);
			visibility.ParameterList.AddOneLineControl(combo1, StringLookup.GetString(-766330339), string.Empty, Array.Empty<Control>());
			SettingComboBox2 combo2 = new SettingComboBox2();
			combo2.AddItem(StringLookup.GetString(-766330333), 0, (ParameterSlot)null);
			combo2.AddItem(StringLookup.GetString(-766330152), 1, (ParameterSlot)null);
			combo2.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766330114)]);
			visibility.ParameterList.AddOneLineControl(combo2, StringLookup.GetString(-766350535), string.Empty, Array.Empty<Control>());
			// Stored on the handler rather than as a local so it stays reachable through the
			// handler after this method returns.
			visibility.SecondSelector = new SettingComboBox2();
			visibility.SecondSelector.AddItem(StringLookup.GetString(-766273922), 0, (ParameterSlot)null);
			visibility.SecondSelector.AddItem(StringLookup.GetString(-766098867), 1, (ParameterSlot)null);
			// FirstSelector and SecondSelector are built with the same two labels and values 0 and
			// 1, but each binds a different setting.
			visibility.SecondSelector.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766368136)]);
			visibility.ParameterList.AddOneLineControl(visibility.SecondSelector, StringLookup.GetString(-766368226), string.Empty, Array.Empty<Control>());
			// CreateSettingBinding receives the layout as well as the key, and the returned
			// control is then placed with AddTableControl.
			SettingsDisplayControl table1 = Owner.CreateSettingBinding(StringLookup.GetString(-766368054), visibility.ParameterList);
			// The table carries 22, and the input created just after it carries 21. Rows added
			// with AddOneLineControl take no number at all.
			visibility.ParameterList.AddTableControl(table1, StringLookup.GetString(-766368226), StringLookup.GetString(-766368020), StringLookup.GetString(-766098938), StringLookup.GetString(-766098914), 22);
			EcuSettingInput input1 = new EcuSettingInput();
			input1.Bind(Owner.SettingsHandler[StringLookup.GetString(-766330237)]);
			// Here CreateOneLineControl is used instead of AddOneLineControl, and it takes the
			// extra integer 21.
			visibility.ParameterList.CreateOneLineControl(input1, StringLookup.GetString(-766368226), StringLookup.GetString(-766205634), 21, Array.Empty<Control>());
			EcuSettingInput input2 = new EcuSettingInput();
			input2.Bind(Owner.SettingsHandler[StringLookup.GetString(-766330193)]);
			visibility.ParameterList.AddOneLineControl(input2, StringLookup.GetString(-766330190), StringLookup.GetString(-766296420), Array.Empty<Control>());
			EcuSettingInput input3 = new EcuSettingInput();
			input3.Bind(Owner.SettingsHandler[StringLookup.GetString(-766330042)]);
			visibility.ParameterList.AddOneLineControl(input3, StringLookup.GetString(-766309596), StringLookup.GetString(-766330005), Array.Empty<Control>());
			EcuSettingInput input4 = new EcuSettingInput();
			input4.Bind(Owner.SettingsHandler[StringLookup.GetString(-766330011)]);
			visibility.ParameterList.AddOneLineControl(input4, StringLookup.GetString(-766309414), StringLookup.GetString(-766330102), Array.Empty<Control>());
			EcuSettingInput input5 = new EcuSettingInput();
			input5.Bind(Owner.SettingsHandler[StringLookup.GetString(-766330106)]);
			visibility.ParameterList.AddOneLineControl(input5, StringLookup.GetString(-766330068), StringLookup.GetString(-766000775), Array.Empty<Control>());
			visibility.FirstSelector = new SettingComboBox2();
			visibility.FirstSelector.AddItem(StringLookup.GetString(-766273922), 0, (ParameterSlot)null);
			visibility.FirstSelector.AddItem(StringLookup.GetString(-766098867), 1, (ParameterSlot)null);
			visibility.FirstSelector.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766330061)]);
			visibility.ParameterList.AddOneLineControl(visibility.FirstSelector, StringLookup.GetString(-766307906), string.Empty, Array.Empty<Control>());
			EcuSettingInput input6 = new EcuSettingInput();
			input6.Bind(Owner.SettingsHandler[StringLookup.GetString(-766329901)]);
			// This input carries 11 and the table after it carries 12, mirroring the 21 and 22
			// pair above.
			visibility.ParameterList.CreateOneLineControl(input6, StringLookup.GetString(-766329863), StringLookup.GetString(-766000775), 11, Array.Empty<Control>());
			SettingsDisplayControl table2 = Owner.CreateSettingBinding(StringLookup.GetString(-766329984), visibility.ParameterList);
			visibility.ParameterList.AddTableControl(table2, StringLookup.GetString(-766329863), StringLookup.GetString(-766329940), StringLookup.GetString(-766098938), StringLookup.GetString(-766098914), 12);
			// One delegate instance is shared by five subscriptions, so the same update runs
			// whichever selector loads or commits, and again when the whole settings load
			// completes.
			EventHandler handler = new EventHandler(visibility.UpdateDualGroupVisibility);
			// Subscribing to the setting's SettingLoaded event, and not only to the combo's
			// commit, also covers values that are loaded into the setting rather than picked in
			// the combo.
			visibility.FirstSelector.GetSetting().SettingLoaded += handler;
			visibility.FirstSelector.AddSelectionCommitted(handler);
			visibility.SecondSelector.GetSetting().SettingLoaded += handler;
			visibility.SecondSelector.AddSelectionCommitted(handler);
			Owner.SettingsHandler.LoadingCompleted += handler;
			// Called once directly so the groups match the current values before any event fires.
			// Owner is passed as the sender.
			handler(Owner, EventArgs.Empty);
		}
	}

	/// <summary>
	/// Same role as EcuPartHolder, but for the page driven by OutputGroupUpdater.
	/// BuildAdvancedPanel passes this object to the updater as Context.
	/// </summary>
	private sealed class AdvancedPanelBuilder
	{
		public DataPanel Source;

		public SettingsForm2 Owner;

		/// <summary>
		/// Builds four groups and stores three switches on the updater. It subscribes
		/// OnStateChanged to each switch's load and commit events, relayouts, and then runs the
		/// handler once. It does not subscribe to LoadingCompleted, unlike BuildSettingsPanel and
		/// BuildIndexedPanel.
		/// </summary>
		internal void BuildAdvancedPanel(object e, EventArgs p)
		{
			SettingsForm2.OutputGroupUpdater updater = new SettingsForm2.OutputGroupUpdater();
			updater.Context = this;
			updater.Builder = new SettingsLayout(Source);
			updater.Builder.AddGroup(StringLookup.GetString(-766313749), false, false);
			// FirstSwitch is the only three-way selector in this file, with values 0, 1 and 2.
			updater.FirstSwitch = new SettingComboBox2();
			updater.FirstSwitch.AddItem(StringLookup.GetString(-766160180), 0, (ParameterSlot)null);
			updater.FirstSwitch.AddItem(StringLookup.GetString(-766299448), 1, (ParameterSlot)null);
			updater.FirstSwitch.AddItem(StringLookup.GetString(-766300545), 2, (ParameterSlot)null);
			updater.FirstSwitch.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766313729)]);
			updater.Builder.AddOneLineControl(updater.FirstSwitch, StringLookup.GetString(-766313852), string.Empty, Array.Empty<Control>());
			updater.Builder.AddGroup(StringLookup.GetString(-766314661), false, false);
			EcuSettingInput input1 = new EcuSettingInput();
			input1.Bind(Owner.SettingsHandler[StringLookup.GetString(-766313809)]);
			// The three inputs in this group are all created with the number 1. The second one
			// passes an empty string as its third argument.
			updater.Builder.CreateOneLineControl(input1, StringLookup.GetString(-766278899), StringLookup.GetString(-766119691), 1, Array.Empty<Control>());
			EcuSettingInput input2 = new EcuSettingInput();
			input2.Bind(Owner.SettingsHandler[StringLookup.GetString(-766313804)]);
			updater.Builder.CreateOneLineControl(input2, StringLookup.GetString(-766278154), string.Empty, 1, Array.Empty<Control>());
			EcuSettingInput input3 = new EcuSettingInput();
			input3.Bind(Owner.SettingsHandler[StringLookup.GetString(-766313639)]);
			updater.Builder.CreateOneLineControl(input3, StringLookup.GetString(-766320191), StringLookup.GetString(-766087857), 1, Array.Empty<Control>());
			updater.Builder.AddGroup(StringLookup.GetString(-766313619), false, false);
			updater.ThirdSwitch = new SettingComboBox2();
			updater.ThirdSwitch.AddItem(StringLookup.GetString(-766308339), 0, (ParameterSlot)null);
			updater.ThirdSwitch.AddItem(StringLookup.GetString(-766098867), 1, (ParameterSlot)null);
			updater.ThirdSwitch.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766313613)]);
			// ThirdSwitch is placed with number 1, and its row label is the same lookup string as
			// the group title added just before it.
			updater.Builder.CreateOneLineControl(updater.ThirdSwitch, StringLookup.GetString(-766313619), string.Empty, 1, Array.Empty<Control>());
			SettingsDisplayControl table = Owner.CreateSettingBinding(StringLookup.GetString(-766313699), updater.Builder);
			// Unlike the other tables, this one passes empty strings for its fourth and fifth
			// arguments. It carries 22, and the input below it carries 21.
			updater.Builder.AddTableControl(table, StringLookup.GetString(-766313691), StringLookup.GetString(-766119699), string.Empty, string.Empty, 22);
			EcuSettingInput input4 = new EcuSettingInput();
			input4.Bind(Owner.SettingsHandler[StringLookup.GetString(-766313521)]);
			updater.Builder.CreateOneLineControl(input4, StringLookup.GetString(-766313691), StringLookup.GetString(-766119699), 21, Array.Empty<Control>());
			updater.Builder.AddGroup(StringLookup.GetString(-766315418), false, false);
			updater.SecondSwitch = new SettingComboBox2();
			updater.SecondSwitch.AddItem(StringLookup.GetString(-766315511), 0, (ParameterSlot)null);
			updater.SecondSwitch.AddItem(StringLookup.GetString(-766315489), 1, (ParameterSlot)null);
			updater.SecondSwitch.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766313493)]);
			updater.Builder.CreateOneLineControl(updater.SecondSwitch, StringLookup.GetString(-766315308), string.Empty, 1, Array.Empty<Control>());
			EcuSettingInput input5 = new EcuSettingInput();
			input5.Bind(Owner.SettingsHandler[StringLookup.GetString(-766313485)]);
			updater.Builder.CreateOneLineControl(input5, StringLookup.GetString(-766315387), StringLookup.GetString(-766000775), 1, Array.Empty<Control>());
			EcuSettingInput input6 = new EcuSettingInput();
			input6.Bind(Owner.SettingsHandler[StringLookup.GetString(-766313574)]);
			// input6 carries 101, the only row on this page with a three-digit number.
			updater.Builder.CreateOneLineControl(input6, StringLookup.GetString(-766315185), StringLookup.GetString(-766315158), 101, Array.Empty<Control>());
			EventHandler handler = new EventHandler(updater.OnStateChanged);
			updater.SecondSwitch.GetSetting().SettingLoaded += handler;
			updater.SecondSwitch.AddSelectionCommitted(handler);
			updater.FirstSwitch.GetSetting().SettingLoaded += handler;
			updater.FirstSwitch.AddSelectionCommitted(handler);
			// For ThirdSwitch the commit subscription comes before the SettingLoaded one. The
			// order of subscribing does not change which events reach the handler.
			updater.ThirdSwitch.AddSelectionCommitted(handler);
			updater.ThirdSwitch.GetSetting().SettingLoaded += handler;
			// Relayout runs before the first handler call, so the handler starts from a laid-out
			// page.
			updater.Builder.Relayout();
			handler(Owner, EventArgs.Empty);
		}
	}

	/// <summary>
	/// Captures one ChannelKey so that MatchesTarget can be passed as a one-argument predicate.
	/// </summary>
	private sealed class OverloadArgsWrapper
	{
		public AppUtilities.ChannelKey Target;

		internal bool MatchesTarget(AppUtilities.ChannelKey e)
		{
			// Uses the == that ChannelKey defines. If Target was never assigned, it holds the
			// default for that type.
			return e == Target;
		}
	}

	/// <summary>
	/// Switches one layout between groups 10 and 20 based on a single selector, using Config.Owner
	/// to check whether a load is in progress.
	/// </summary>
	private sealed class GroupVisibilityUpdater
	{
		public SettingsLayout Panel;

		public SettingComboBox2 Selector;

		public SettingsForm2.ConfigContext Config;

		internal void UpdateVisibility(object e, EventArgs p)
		{
			// While the handler reports IsLoading, this method returns without touching any group.
			// The groups therefore change only on calls made after loading has finished.
			if (Config.Owner.SettingsHandler.IsLoading)
			{
				return;
			}
			// Both groups are hidden first so that exactly one of them ends up shown, whatever
			// state the panel was in before.
			Panel.HideGroup(10);
			Panel.HideGroup(20);
			// Value 0 shows group 10. Any other value, such as 1, 2 or -1, shows group 20.
			if (Selector.GetSetting().ValueIntNoScaleNativeUnit == 0)
			{
				Panel.ShowGroup(10);
			}
			else
			{
				Panel.ShowGroup(20);
			}
			// Needed after the show and hide calls so the layout reflects the new group set.
			Panel.Relayout();
		}
	}

	/// <summary>
	/// Holds the selectors and the Owner whose SettingsHandler and RealtimeData are read and
	/// changed. All of the combo fields must be set before UpdateGroupVisibility runs, because it
	/// dereferences each one.
	/// </summary>
	private sealed class EcuGroupHideUpdater
	{
		public SettingComboBox2 ModeSelector;

		public SettingComboBox2 BoostSelector;

		public SettingComboBox2 IgnitionSelector;

		public SettingComboBox2 FuelSelector;

		public SettingComboBox2 IdleSelector;

		public SettingComboBox2 ProSelector;

		public SettingComboBox2 RaceSelector;

		public SettingsForm2 Owner;

		public SettingComboBox2 Gen2Selector;

		public SettingComboBox2 HighRevSelector;

		public SettingsLayout Panel;

		/// <summary>
		/// Recomputes every hide flag from the current setting values and applies each flag to
		/// numbered groups and to named realtime items. It ends with one availability update, so
		/// calling it repeatedly with unchanged values produces the same state each time.
		/// </summary>
		internal void UpdateGroupVisibility(object e, EventArgs p)
		{
			// Each selector flag is true when its stored integer is 0. Any non-zero value counts
			// as on, so 2 behaves like 1.
			bool modeDisabled = ModeSelector.GetSetting().ValueIntNoScaleNativeUnit == 0;
			bool boostDisabled = BoostSelector.GetSetting().ValueIntNoScaleNativeUnit == 0;
			bool ignitionDisabled = IgnitionSelector.GetSetting().ValueIntNoScaleNativeUnit == 0;
			bool fuelDisabled = FuelSelector.GetSetting().ValueIntNoScaleNativeUnit == 0;
			bool idleDisabled = IdleSelector.GetSetting().ValueIntNoScaleNativeUnit == 0;
			bool hideProGroups = ProSelector.GetSetting().ValueIntNoScaleNativeUnit == 0;
			bool raceDisabled = RaceSelector.GetSetting().ValueIntNoScaleNativeUnit == 0;
			// The four output flags are read from SettingsHandler by key rather than from a combo.
			// They use the opposite sense to the selector flags: true means non-zero.
			bool output1Enabled = Owner.SettingsHandler[StringLookup.GetString(-766162166)].ValueIntNoScaleNativeUnit != 0;
			bool output2Enabled = Owner.SettingsHandler[StringLookup.GetString(-766162146)].ValueIntNoScaleNativeUnit != 0;
			bool output3Enabled = Owner.SettingsHandler[StringLookup.GetString(-766162142)].ValueIntNoScaleNativeUnit != 0;
			bool output4Enabled = Owner.SettingsHandler[StringLookup.GetString(-766162122)].ValueIntNoScaleNativeUnit != 0;
			// Groups 670 to 673 each follow one output flag. Hiding takes the negation, so an
			// output value of 0 hides its group.
			Owner.RealtimeData.SetGroupHide(670, !output1Enabled);
			Owner.RealtimeData.SetGroupHide(671, !output2Enabled);
			Owner.RealtimeData.SetGroupHide(672, !output3Enabled);
			Owner.RealtimeData.SetGroupHide(673, !output4Enabled);
			// hideGen2First and hideGen2Second read the same Gen2Selector value, so groups 501 to
			// 511 and 551 to 561 are always hidden or shown together.
			bool hideGen2First = Gen2Selector.GetSetting().ValueIntNoScaleNativeUnit == 0;
			Owner.RealtimeData.SetGroupHide(501, hideGen2First);
			Owner.RealtimeData.SetGroupHide(502, hideGen2First);
			Owner.RealtimeData.SetGroupHide(503, hideGen2First);
			Owner.RealtimeData.SetGroupHide(504, hideGen2First);
			Owner.RealtimeData.SetGroupHide(505, hideGen2First);
			Owner.RealtimeData.SetGroupHide(506, hideGen2First);
			Owner.RealtimeData.SetGroupHide(507, hideGen2First);
			Owner.RealtimeData.SetGroupHide(508, hideGen2First);
			Owner.RealtimeData.SetGroupHide(509, hideGen2First);
			Owner.RealtimeData.SetGroupHide(510, hideGen2First);
			Owner.RealtimeData.SetGroupHide(511, hideGen2First);
			bool hideGen2Second = Gen2Selector.GetSetting().ValueIntNoScaleNativeUnit == 0;
			Owner.RealtimeData.SetGroupHide(551, hideGen2Second);
			Owner.RealtimeData.SetGroupHide(552, hideGen2Second);
			Owner.RealtimeData.SetGroupHide(553, hideGen2Second);
			Owner.RealtimeData.SetGroupHide(554, hideGen2Second);
			Owner.RealtimeData.SetGroupHide(555, hideGen2Second);
			Owner.RealtimeData.SetGroupHide(556, hideGen2Second);
			Owner.RealtimeData.SetGroupHide(557, hideGen2Second);
			Owner.RealtimeData.SetGroupHide(558, hideGen2Second);
			Owner.RealtimeData.SetGroupHide(559, hideGen2Second);
			Owner.RealtimeData.SetGroupHide(560, hideGen2Second);
			Owner.RealtimeData.SetGroupHide(561, hideGen2Second);
			// Group 233 is shown only when HighRevSelector is non-zero, which is the same as
			// passing value == 0 as the hide flag.
			if (HighRevSelector.GetSetting().ValueIntNoScaleNativeUnit != 0)
			{
				Owner.RealtimeData.SetGroupHide(233, false);
			}
			else
			{
				Owner.RealtimeData.SetGroupHide(233, true);
			}
			// Each output flag controls six items: four consecutive lookups here and two more in
			// the block that follows. For example, output2 at 0 hides group 671 and all six of its
			// items.
			Owner.RealtimeData[StringLookup.GetString(-766287680)].SetHidden(!output1Enabled);
			Owner.RealtimeData[StringLookup.GetString(-766287617)].SetHidden(!output1Enabled);
			Owner.RealtimeData[StringLookup.GetString(-766287698)].SetHidden(!output1Enabled);
			Owner.RealtimeData[StringLookup.GetString(-766287523)].SetHidden(!output1Enabled);
			Owner.RealtimeData[StringLookup.GetString(-766442320)].SetHidden(!output2Enabled);
			Owner.RealtimeData[StringLookup.GetString(-766442159)].SetHidden(!output2Enabled);
			Owner.RealtimeData[StringLookup.GetString(-766442126)].SetHidden(!output2Enabled);
			Owner.RealtimeData[StringLookup.GetString(-766442221)].SetHidden(!output2Enabled);
			Owner.RealtimeData[StringLookup.GetString(-766442188)].SetHidden(!output3Enabled);
			Owner.RealtimeData[StringLookup.GetString(-766442027)].SetHidden(!output3Enabled);
			Owner.RealtimeData[StringLookup.GetString(-766441994)].SetHidden(!output3Enabled);
			Owner.RealtimeData[StringLookup.GetString(-766442089)].SetHidden(!output3Enabled);
			Owner.RealtimeData[StringLookup.GetString(-766441912)].SetHidden(!output4Enabled);
			Owner.RealtimeData[StringLookup.GetString(-766441879)].SetHidden(!output4Enabled);
			Owner.RealtimeData[StringLookup.GetString(-766441974)].SetHidden(!output4Enabled);
			Owner.RealtimeData[StringLookup.GetString(-766441941)].SetHidden(!output4Enabled);
			Owner.RealtimeData[StringLookup.GetString(-766441780)].SetHidden(!output1Enabled);
			Owner.RealtimeData[StringLookup.GetString(-766441746)].SetHidden(!output1Enabled);
			Owner.RealtimeData[StringLookup.GetString(-766441856)].SetHidden(!output2Enabled);
			Owner.RealtimeData[StringLookup.GetString(-766441822)].SetHidden(!output2Enabled);
			Owner.RealtimeData[StringLookup.GetString(-766441660)].SetHidden(!output3Enabled);
			Owner.RealtimeData[StringLookup.GetString(-766441626)].SetHidden(!output3Enabled);
			Owner.RealtimeData[StringLookup.GetString(-766441704)].SetHidden(!output4Enabled);
			Owner.RealtimeData[StringLookup.GetString(-766441670)].SetHidden(!output4Enabled);
			// Thirteen items follow ModeSelector. A mode value of 0 hides all of them.
			Owner.RealtimeData[StringLookup.GetString(-766441508)].SetHidden(modeDisabled);
			Owner.RealtimeData[StringLookup.GetString(-766441497)].SetHidden(modeDisabled);
			Owner.RealtimeData[StringLookup.GetString(-766441598)].SetHidden(modeDisabled);
			Owner.RealtimeData[StringLookup.GetString(-766441555)].SetHidden(modeDisabled);
			Owner.RealtimeData[StringLookup.GetString(-766441400)].SetHidden(modeDisabled);
			Owner.RealtimeData[StringLookup.GetString(-766441386)].SetHidden(modeDisabled);
			Owner.RealtimeData[StringLookup.GetString(-766441356)].SetHidden(modeDisabled);
			Owner.RealtimeData[StringLookup.GetString(-766441454)].SetHidden(modeDisabled);
			Owner.RealtimeData[StringLookup.GetString(-766441424)].SetHidden(modeDisabled);
			Owner.RealtimeData[StringLookup.GetString(-766441251)].SetHidden(modeDisabled);
			Owner.RealtimeData[StringLookup.GetString(-766441222)].SetHidden(modeDisabled);
			Owner.RealtimeData[StringLookup.GetString(-766441337)].SetHidden(modeDisabled);
			Owner.RealtimeData[StringLookup.GetString(-766441308)].SetHidden(modeDisabled);
			// The boost, ignition, fuel and idle selectors each control two items.
			Owner.RealtimeData[StringLookup.GetString(-766441151)].SetHidden(boostDisabled);
			Owner.RealtimeData[StringLookup.GetString(-766441110)].SetHidden(boostDisabled);
			Owner.RealtimeData[StringLookup.GetString(-766441089)].SetHidden(ignitionDisabled);
			Owner.RealtimeData[StringLookup.GetString(-766441190)].SetHidden(ignitionDisabled);
			Owner.RealtimeData[StringLookup.GetString(-766441183)].SetHidden(fuelDisabled);
			Owner.RealtimeData[StringLookup.GetString(-766441012)].SetHidden(fuelDisabled);
			Owner.RealtimeData[StringLookup.GetString(-766441005)].SetHidden(idleDisabled);
			Owner.RealtimeData[StringLookup.GetString(-766440962)].SetHidden(idleDisabled);
			// If any of the four model flags is set, hideProGroups is forced to false, overriding
			// the ProSelector value read earlier. For example, ProSelector at 0 with isSPORT true
			// still leaves groups 23 and 231 shown.
			if (Owner.SettingsHandler.isPRO || Owner.SettingsHandler.isRACE || Owner.SettingsHandler.isSPORT || Owner.SettingsHandler.isGEN2)
			{
				hideProGroups = false;
			}
			// proDisabled re-reads ProSelector without the model override. The four items below
			// therefore hide when the selector is 0, even while groups 23 and 231 are shown.
			bool proDisabled = ProSelector.GetSetting().ValueIntNoScaleNativeUnit == 0;
			Owner.RealtimeData[StringLookup.GetString(-766441083)].SetHidden(proDisabled);
			Owner.RealtimeData[StringLookup.GetString(-766441049)].SetHidden(proDisabled);
			Owner.RealtimeData[StringLookup.GetString(-766440871)].SetHidden(proDisabled);
			Owner.RealtimeData[StringLookup.GetString(-766440837)].SetHidden(proDisabled);
			Owner.RealtimeData.SetGroupHide(23, hideProGroups);
			Owner.RealtimeData.SetGroupHide(231, hideProGroups);
			// These three items hide when isGEN2 is true, the opposite sense from the
			// selector-driven items.
			Owner.RealtimeData[StringLookup.GetString(-766212274)].SetHidden(Owner.SettingsHandler.isGEN2);
			Owner.RealtimeData[StringLookup.GetString(-766212442)].SetHidden(Owner.SettingsHandler.isGEN2);
			Owner.RealtimeData[StringLookup.GetString(-766212450)].SetHidden(Owner.SettingsHandler.isGEN2);
			// The remaining eighty items all follow RaceSelector. A value of 0 hides every one of
			// them and any non-zero value shows them all.
			Owner.RealtimeData[StringLookup.GetString(-766440931)].SetHidden(raceDisabled);
			Owner.RealtimeData[StringLookup.GetString(-766440922)].SetHidden(raceDisabled);
			Owner.RealtimeData[StringLookup.GetString(-766440757)].SetHidden(raceDisabled);
			Owner.RealtimeData[StringLookup.GetString(-766440748)].SetHidden(raceDisabled);
			Owner.RealtimeData[StringLookup.GetString(-766440709)].SetHidden(raceDisabled);
			Owner.RealtimeData[StringLookup.GetString(-766440830)].SetHidden(raceDisabled);
			Owner.RealtimeData[StringLookup.GetString(-766440800)].SetHidden(raceDisabled);
			Owner.RealtimeData[StringLookup.GetString(-766440778)].SetHidden(raceDisabled);
			Owner.RealtimeData[StringLookup.GetString(-766440613)].SetHidden(raceDisabled);
			Owner.RealtimeData[StringLookup.GetString(-766440608)].SetHidden(raceDisabled);
			Owner.RealtimeData[StringLookup.GetString(-766440585)].SetHidden(raceDisabled);
			Owner.RealtimeData[StringLookup.GetString(-766440688)].SetHidden(raceDisabled);
			Owner.RealtimeData[StringLookup.GetString(-766440667)].SetHidden(raceDisabled);
			Owner.RealtimeData[StringLookup.GetString(-766440498)].SetHidden(raceDisabled);
			Owner.RealtimeData[StringLookup.GetString(-766440491)].SetHidden(raceDisabled);
			Owner.RealtimeData[StringLookup.GetString(-766440452)].SetHidden(raceDisabled);
			Owner.RealtimeData[StringLookup.GetString(-766440550)].SetHidden(raceDisabled);
			Owner.RealtimeData[StringLookup.GetString(-766440544)].SetHidden(raceDisabled);
			Owner.RealtimeData[StringLookup.GetString(-766440523)].SetHidden(raceDisabled);
			Owner.RealtimeData[StringLookup.GetString(-766440358)].SetHidden(raceDisabled);
			Owner.RealtimeData[StringLookup.GetString(-766440351)].SetHidden(raceDisabled);
			Owner.RealtimeData[StringLookup.GetString(-766440438)].SetHidden(raceDisabled);
			Owner.RealtimeData[StringLookup.GetString(-766440417)].SetHidden(raceDisabled);
			Owner.RealtimeData[StringLookup.GetString(-766440392)].SetHidden(raceDisabled);
			Owner.RealtimeData[StringLookup.GetString(-766440241)].SetHidden(raceDisabled);
			Owner.RealtimeData[StringLookup.GetString(-766440234)].SetHidden(raceDisabled);
			Owner.RealtimeData[StringLookup.GetString(-766440204)].SetHidden(raceDisabled);
			Owner.RealtimeData[StringLookup.GetString(-766440294)].SetHidden(raceDisabled);
			Owner.RealtimeData[StringLookup.GetString(-766440273)].SetHidden(raceDisabled);
			Owner.RealtimeData[StringLookup.GetString(-766440268)].SetHidden(raceDisabled);
			Owner.RealtimeData[StringLookup.GetString(-766440101)].SetHidden(raceDisabled);
			Owner.RealtimeData[StringLookup.GetString(-766440092)].SetHidden(raceDisabled);
			Owner.RealtimeData[StringLookup.GetString(-766440183)].SetHidden(raceDisabled);
			Owner.RealtimeData[StringLookup.GetString(-766440174)].SetHidden(raceDisabled);
			Owner.RealtimeData[StringLookup.GetString(-766440135)].SetHidden(raceDisabled);
			Owner.RealtimeData[StringLookup.GetString(-766440000)].SetHidden(raceDisabled);
			Owner.RealtimeData[StringLookup.GetString(-766439954)].SetHidden(raceDisabled);
			Owner.RealtimeData[StringLookup.GetString(-766439948)].SetHidden(raceDisabled);
			Owner.RealtimeData[StringLookup.GetString(-766440039)].SetHidden(raceDisabled);
			Owner.RealtimeData[StringLookup.GetString(-766440018)].SetHidden(raceDisabled);
			Owner.RealtimeData[StringLookup.GetString(-766440011)].SetHidden(raceDisabled);
			Owner.RealtimeData[StringLookup.GetString(-766439842)].SetHidden(raceDisabled);
			Owner.RealtimeData[StringLookup.GetString(-766439837)].SetHidden(raceDisabled);
			Owner.RealtimeData[StringLookup.GetString(-766439924)].SetHidden(raceDisabled);
			Owner.RealtimeData[StringLookup.GetString(-766439917)].SetHidden(raceDisabled);
			Owner.RealtimeData[StringLookup.GetString(-766439878)].SetHidden(raceDisabled);
			Owner.RealtimeData[StringLookup.GetString(-766439720)].SetHidden(raceDisabled);
			Owner.RealtimeData[StringLookup.GetString(-766439698)].SetHidden(raceDisabled);
			Owner.RealtimeData[StringLookup.GetString(-766439693)].SetHidden(raceDisabled);
			Owner.RealtimeData[StringLookup.GetString(-766439784)].SetHidden(raceDisabled);
			Owner.RealtimeData[StringLookup.GetString(-766439761)].SetHidden(raceDisabled);
			Owner.RealtimeData[StringLookup.GetString(-766439608)].SetHidden(raceDisabled);
			Owner.RealtimeData[StringLookup.GetString(-766439587)].SetHidden(raceDisabled);
			Owner.RealtimeData[StringLookup.GetString(-766439578)].SetHidden(raceDisabled);
			Owner.RealtimeData[StringLookup.GetString(-766439667)].SetHidden(raceDisabled);
			Owner.RealtimeData[StringLookup.GetString(-766439660)].SetHidden(raceDisabled);
			Owner.RealtimeData[StringLookup.GetString(-766439630)].SetHidden(raceDisabled);
			Owner.RealtimeData[StringLookup.GetString(-766439464)].SetHidden(raceDisabled);
			Owner.RealtimeData[StringLookup.GetString(-766439443)].SetHidden(raceDisabled);
			Owner.RealtimeData[StringLookup.GetString(-766439438)].SetHidden(raceDisabled);
			Owner.RealtimeData[StringLookup.GetString(-766439527)].SetHidden(raceDisabled);
			Owner.RealtimeData[StringLookup.GetString(-766439518)].SetHidden(raceDisabled);
			Owner.RealtimeData[StringLookup.GetString(-766439497)].SetHidden(raceDisabled);
			Owner.RealtimeData[StringLookup.GetString(-766439344)].SetHidden(raceDisabled);
			Owner.RealtimeData[StringLookup.GetString(-766439321)].SetHidden(raceDisabled);
			Owner.RealtimeData[StringLookup.GetString(-766439410)].SetHidden(raceDisabled);
			Owner.RealtimeData[StringLookup.GetString(-766439380)].SetHidden(raceDisabled);
			Owner.RealtimeData[StringLookup.GetString(-766439374)].SetHidden(raceDisabled);
			Owner.RealtimeData[StringLookup.GetString(-766439225)].SetHidden(raceDisabled);
			Owner.RealtimeData[StringLookup.GetString(-766439188)].SetHidden(raceDisabled);
			Owner.RealtimeData[StringLookup.GetString(-766439181)].SetHidden(raceDisabled);
			Owner.RealtimeData[StringLookup.GetString(-766439268)].SetHidden(raceDisabled);
			Owner.RealtimeData[StringLookup.GetString(-766439263)].SetHidden(raceDisabled);
			Owner.RealtimeData[StringLookup.GetString(-766439094)].SetHidden(raceDisabled);
			Owner.RealtimeData[StringLookup.GetString(-766439087)].SetHidden(raceDisabled);
			Owner.RealtimeData[StringLookup.GetString(-766439048)].SetHidden(raceDisabled);
			Owner.RealtimeData[StringLookup.GetString(-766439162)].SetHidden(raceDisabled);
			Owner.RealtimeData[StringLookup.GetString(-766439124)].SetHidden(raceDisabled);
			Owner.RealtimeData[StringLookup.GetString(-766439119)].SetHidden(raceDisabled);
			Owner.RealtimeData[StringLookup.GetString(-766438970)].SetHidden(raceDisabled);
			// Called once after every hide change, so whatever it sends reflects the complete new
			// state rather than one change at a time.
			Owner.RealtimeData.QueSendItemAvailabilityUpdateEvent();
		}

		/// <summary>
		/// Shows or hides groups 100 and 200 on Panel from the ECU type alone. No selector value is
		/// read here.
		/// </summary>
		internal void UpdateEcuPanel(object e, EventArgs p)
		{
			// The non-short-circuit | evaluates all three operands. Each ECUType test masks one
			// flag and compares the result with that flag, so it holds only when every bit of the
			// flag is set. For example, an ECUType containing GEN2_RACE gives true even when isPRO
			// is false.
			bool proOrRace = Owner.SettingsHandler.isPRO
				| (Owner.SettingsHandler.ECUType & ECUSettingsHandler.ECUTypes.GEN2_PRO) == ECUSettingsHandler.ECUTypes.GEN2_PRO
				| (Owner.SettingsHandler.ECUType & ECUSettingsHandler.ECUTypes.GEN2_RACE) == ECUSettingsHandler.ECUTypes.GEN2_RACE;
			if (proOrRace)
			{
				Panel.ShowGroup(100);
			}
			else
			{
				Panel.HideGroup(100);
			}
			// Group 200 follows isGEN2 directly through SetGroupVisible, while group 100 uses the
			// equivalent ShowGroup and HideGroup pair.
			Panel.SetGroupVisible(200, Owner.SettingsHandler.isGEN2);
			// Applies both group changes in one pass.
			Panel.Relayout();
		}
	}

	/// <summary>
	/// Per-entry state for a page whose setting keys and title are built from Index.
	/// </summary>
	private sealed class ControlRefs
	{
		public DataPanel Source;

		public SettingsForm2 Owner;

		/// <summary>
		/// Appended to the setting keys and the first group title, so each instance with a
		/// different Index binds a different set of settings.
		/// </summary>
		public int Index;

		/// <summary>
		/// Renames Source to the prefix that Owner builds for this Index, so the panel's name
		/// follows the entry number.
		/// </summary>
		internal void UpdateValueText(object e, EventArgs p)
		{
			Source.Rename(Owner.BuildSettingKeyPrefix(Index));
		}

		/// <summary>
		/// Builds four groups for the entry at Index and wires ControlGroup.HandleSettingChanged to
		/// three selectors and to LoadingCompleted. It then runs the handler once so the page
		/// starts in a state matching the loaded values.
		/// </summary>
		internal void BuildIndexedPanel(object e, EventArgs p)
		{
			ControlGroup group = new ControlGroup();
			group.Host = this;
			group.Target = new SettingsLayout(Source);
			// The title is a looked-up string followed by Index. With Index 3, the digit 3 is
			// appended.
			group.Target.AddGroup(StringLookup.GetString(-766336288) + Index, false, false);
			SettingTextBox textBox = new SettingTextBox();
			// Every key on this page is prefix + Index + suffix, with the int converted by
			// ToString during concatenation. With Index 3, the key is the shared prefix, then 3,
			// then this row's suffix.
			textBox.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766336272) + Index + StringLookup.GetString(-766299592)]);
			group.Target.AddOneLineControl(textBox, StringLookup.GetString(-766071907), string.Empty, Array.Empty<Control>());
			// The three selectors are kept on the ControlGroup rather than as locals, so they stay
			// reachable from it after this method returns.
			group.ThirdPanel = new SettingComboBox2();
			group.ThirdPanel.AddItem(StringLookup.GetString(-766336372), 0, (ParameterSlot)null);
			group.ThirdPanel.AddItem(StringLookup.GetString(-766336367), 1, (ParameterSlot)null);
			group.ThirdPanel.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766336272) + Index + StringLookup.GetString(-766336349)]);
			group.Target.AddOneLineControl(group.ThirdPanel, StringLookup.GetString(-766336331), string.Empty, Array.Empty<Control>());
			EcuSettingInput input1 = new EcuSettingInput();
			input1.Bind(Owner.SettingsHandler[StringLookup.GetString(-766336272) + Index + StringLookup.GetString(-766336168)]);
			// These two inputs carry 101 and 102. The other inputs on this page are added without
			// a number.
			group.Target.CreateOneLineControl(input1, StringLookup.GetString(-766336389), StringLookup.GetString(-766296420), 101, Array.Empty<Control>());
			EcuSettingInput input2 = new EcuSettingInput();
			input2.Bind(Owner.SettingsHandler[StringLookup.GetString(-766336272) + Index + StringLookup.GetString(-766336151)]);
			group.Target.CreateOneLineControl(input2, StringLookup.GetString(-766348793), StringLookup.GetString(-766000232), 102, Array.Empty<Control>());
			group.Target.AddGroup(StringLookup.GetString(-766336133), false, false);
			EcuSettingInput input3 = new EcuSettingInput();
			input3.Bind(Owner.SettingsHandler[StringLookup.GetString(-766336272) + Index + StringLookup.GetString(-766336250)]);
			group.Target.AddOneLineControl(input3, StringLookup.GetString(-766336234), StringLookup.GetString(-766000775), Array.Empty<Control>());
			group.FirstPanel = new SettingComboBox2();
			group.FirstPanel.AddItem(StringLookup.GetString(-766308403), 0, (ParameterSlot)null);
			group.FirstPanel.AddItem(StringLookup.GetString(-766364364), 1, (ParameterSlot)null);
			group.FirstPanel.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766336272) + Index + StringLookup.GetString(-766336197)]);
			group.Target.AddOneLineControl(group.FirstPanel, StringLookup.GetString(-766336063), string.Empty, Array.Empty<Control>());
			// Attaches an editor for another indexed key, using the title of the group just
			// opened, number 10, the MAINECU controller and false. The second call uses 11.
			Owner.AddSettingEditor(group.Target, StringLookup.GetString(-766336133), StringLookup.GetString(-766336272) + Index + StringLookup.GetString(-766336044), 10, ECUSetting.ControllerId.MAINECU, false);
			group.Target.AddGroup(StringLookup.GetString(-766336018), false, false);
			EcuSettingInput input4 = new EcuSettingInput();
			input4.Bind(Owner.SettingsHandler[StringLookup.GetString(-766336272) + Index + StringLookup.GetString(-766336013)]);
			group.Target.AddOneLineControl(input4, StringLookup.GetString(-766336125), StringLookup.GetString(-766000775), Array.Empty<Control>());
			group.SecondPanel = new SettingComboBox2();
			group.SecondPanel.AddItem(StringLookup.GetString(-766052996), 0, (ParameterSlot)null);
			group.SecondPanel.AddItem(StringLookup.GetString(-766299448), 1, (ParameterSlot)null);
			group.SecondPanel.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766336272) + Index + StringLookup.GetString(-766336087)]);
			group.Target.AddOneLineControl(group.SecondPanel, StringLookup.GetString(-766336018), string.Empty, Array.Empty<Control>());
			Owner.AddSettingEditor(group.Target, StringLookup.GetString(-766336018), StringLookup.GetString(-766336272) + Index + StringLookup.GetString(-766336080), 11, ECUSetting.ControllerId.MAINECU, false);
			group.Target.AddGroup(StringLookup.GetString(-766335925), false, false);
			SettingsDisplayControl table = Owner.CreateSettingBinding(StringLookup.GetString(-766336272) + Index + StringLookup.GetString(-766335908), group.Target);
			// This AddTableControl call passes no trailing number, unlike the tables in the other
			// builders.
			group.Target.AddTableControl(table, StringLookup.GetString(-766335893), StringLookup.GetString(-766336477), StringLookup.GetString(-766098938), StringLookup.GetString(-766098914));
			// The handler is shared by six event subscriptions plus LoadingCompleted, so any of
			// the three selectors loading or committing triggers the same update.
			EventHandler handler = new EventHandler(group.HandleSettingChanged);
			group.FirstPanel.GetSetting().SettingLoaded += handler;
			group.FirstPanel.AddSelectionCommitted(handler);
			group.SecondPanel.GetSetting().SettingLoaded += handler;
			group.SecondPanel.AddSelectionCommitted(handler);
			group.ThirdPanel.GetSetting().SettingLoaded += handler;
			group.ThirdPanel.AddSelectionCommitted(handler);
			Owner.SettingsHandler.LoadingCompleted += handler;
			// The direct call applies the current values immediately, with Owner as the sender.
			handler(Owner, EventArgs.Empty);
		}
	}

	private sealed partial class ChannelStateHandler
	{
		/// <summary>
		/// Public fields with no initializers, so each one is null until the creator assigns it.
		/// </summary>
		public SettingsLayout Page;

		public SettingComboBox2 FirstSelector;

		public SettingComboBox2 SecondSelector;

		public SettingComboBox2 EnableSelector;

		public SettingComboBox2 FourthSelector;

		public SettingsForm2.FormLoadContext2 Context;
	}
}
