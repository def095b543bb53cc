/*
 * Nested classes of SettingsForm2 hold the state that settings-page event handlers capture.
 * Builder methods create a SettingsLayout on a DataPanel, add groups and combo boxes or inputs
 * bound to entries of Owner.SettingsHandler, and in two cases wire a refresh handler. Every
 * refresh handler shown returns early while SettingsHandler.IsLoading is true. Most of them then
 * hide and show numbered layout groups according to selector values, and all of them finish with
 * Relayout. Other handlers derive a value from realtime data, compile and store a script, toggle
 * default labels, queue an ECU command or log the page tag.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;


public sealed partial class SettingsForm2 : System.Windows.Forms.Form
{
	private sealed partial class PageContext2
	{
		/// <summary>
		/// Builds the page into a SettingsLayout held by a SecondaryValueHandler, so the handler
		/// later wired to events can reach the same layout and selector. The selector row is added
		/// untagged, while the second combo, both inputs and the table are created with group
		/// number 1. The closing call to the handler applies the initial state before any event
		/// fires.
		/// </summary>
		internal void BuildPage(object e, System.EventArgs p)
		{
			SettingsForm2.SecondaryValueHandler state = new SettingsForm2.SecondaryValueHandler();
			state.Context = this;
			// The layout is stored on the state object rather than in a local, because the state's
			// OnLoaded handler runs long after BuildPage returns.
			state.MaskGroup = new SettingsLayout(Page);
			state.MaskGroup.AddGroup(StringLookup.GetString(-766315257), false, false);
			// Selector is kept on the state object because the handler reads it later; the other
			// controls stay local since nothing outside this method refers to them.
			state.Selector = new SettingComboBox2();
			state.Selector.AddItem(StringLookup.GetString(-766160180), 0, (ParameterSlot)null);
			state.Selector.AddItem(StringLookup.GetString(-766299448), 1, (ParameterSlot)null);
			state.Selector.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766315218)]);
			state.MaskGroup.AddOneLineControl(state.Selector, StringLookup.GetString(-766315062), string.Empty, new System.Windows.Forms.Control[0]);
			SettingComboBox2 combo = new SettingComboBox2();
			combo.AddItem(StringLookup.GetString(-766315032), 0, (ParameterSlot)null);
			combo.AddItem(StringLookup.GetString(-766315017), 1, (ParameterSlot)null);
			combo.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766315095)]);
			state.MaskGroup.CreateOneLineControl(combo, StringLookup.GetString(-766315084), string.Empty, 1, new System.Windows.Forms.Control[0]);
			EcuSettingInput input = new EcuSettingInput();
			input.Bind(Owner.SettingsHandler[StringLookup.GetString(-766314937)]);
			// Both inputs pass the same third string, so their rows share that caption text.
			state.MaskGroup.CreateOneLineControl(input, StringLookup.GetString(-766314888), StringLookup.GetString(-766087857), 1, new System.Windows.Forms.Control[0]);
			EcuSettingInput input2 = new EcuSettingInput();
			input2.Bind(Owner.SettingsHandler[StringLookup.GetString(-766314998)]);
			state.MaskGroup.CreateOneLineControl(input2, StringLookup.GetString(-766314987), StringLookup.GetString(-766087857), 1, new System.Windows.Forms.Control[0]);
			state.MaskGroup.AddGroup(StringLookup.GetString(-766314971), false, false);
			// CreateSettingBinding receives the layout, so the display control it returns is
			// created against this page's layout before AddTableControl places it.
			SettingsDisplayControl display = Owner.CreateSettingBinding(StringLookup.GetString(-766314814), state.MaskGroup);
			state.MaskGroup.AddTableControl(display, StringLookup.GetString(-766314759), StringLookup.GetString(-766315425), StringLookup.GetString(-766098938), StringLookup.GetString(-766098914), 1);
			// One delegate instance is shared by both subscriptions, so the loaded event and a
			// committed selection run the same code path.
			System.EventHandler handler = new System.EventHandler(state.OnLoaded);
			state.Selector.GetSetting().SettingLoaded += handler;
			state.Selector.AddSelectionCommitted(handler);
			// Relayout runs before the first direct handler call. The page is therefore laid out
			// once even though the handler may lay it out again.
			state.MaskGroup.Relayout();
			// Calling the handler directly with Owner and EventArgs.Empty applies the selector's
			// current value right away instead of waiting for the first event.
			handler(Owner, System.EventArgs.Empty);
		}
	}

	/// <summary>
	/// Pairs one label with its host so that add and remove handlers can be bound per label without
	/// extra lookup.
	/// </summary>
	private sealed class LabelToggleContext
	{
		public string Label;

		public SettingsForm2.ShortcutHost Host;

		/// <summary>
		/// Removes Label from the owner's defaultLabels and rebuilds the result tree so the change
		/// is visible at once. The console line is written before the removal takes place.
		/// </summary>
		internal void OnRemove(object e, System.EventArgs p)
		{
			System.Console.WriteLine(StringLookup.GetString(-766301406) + Label);
			Host.Owner.defaultLabels.Remove(Label);
			Host.Owner.RebuildResultTree();
		}

		/// <summary>
		/// Adds Label to the owner's defaultLabels and then rebuilds the result tree. Calling this
		/// twice for the same label calls Add twice; whether that duplicates depends on the
		/// collection type of defaultLabels.
		/// </summary>
		internal void OnAdd(object e, System.EventArgs p)
		{
			System.Console.WriteLine(StringLookup.GetString(-766301387) + Label);
			Host.Owner.defaultLabels.Add(Label);
			Host.Owner.RebuildResultTree();
		}
	}

	/// <summary>
	/// Index is a string that is appended to a fixed key prefix, so each entry writes its result to
	/// its own indexed setting.
	/// </summary>
	private sealed class PageEntry
	{
		public string Index;

		public SettingsForm2.EcuContext2 Context;

		/// <summary>
		/// Divides one realtime value by another, scaled by 1000, and stores the result in the
		/// indexed setting. For example, 2.5 over 5.0 gives 2.5 * 1000 / 5.0 = 500.
		/// </summary>
		internal void OnCalculate(object e, System.EventArgs p)
		{
			// If either realtime value is exactly 0.0, a message box is shown and the method
			// returns before anything is written. This blocks a division by zero and also keeps a
			// zero numerator from being stored.
			if (Context.Context.Owner.RealtimeData[StringLookup.GetString(-766088011)].usx() == 0.0 || Context.Context.Owner.RealtimeData[StringLookup.GetString(-766320548)].usx() == 0.0)
			{
				MessageBoxHelper.ShowMessage(StringLookup.GetString(-766320532), StringLookup.GetString(-766369913), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand, string.Empty, string.Empty, string.Empty, null, null, null);
				return;
			}
			// Reads the numerator key again rather than reusing an earlier read, so the stored
			// result uses the values present at this moment.
			double num = Context.Context.Owner.RealtimeData[StringLookup.GetString(-766320548)].usx() * 1000.0 / Context.Context.Owner.RealtimeData[StringLookup.GetString(-766088011)].usx();
			Context.Context.Owner.SettingsHandler[StringLookup.GetString(-766372703) + Index].ValueDouble = num;
			// SendLoadedEvent after the write lets subscribers to that setting's loaded event
			// react as if the value had been loaded.
			Context.Context.Owner.SettingsHandler[StringLookup.GetString(-766372703) + Index].SendLoadedEvent();
		}
	}

	private sealed class BasicSettingContext
	{
		public DataPanel Page;

		public SettingsForm2 Owner;

		/// <summary>
		/// Builds a static page: an informational label, four bound combo boxes and a command
		/// button. No refresh handler is wired here, so no group is shown or hidden after the
		/// build.
		/// </summary>
		internal void BuildPage(object e, System.EventArgs p)
		{
			SettingsLayout layout = new SettingsLayout(Page);
			layout.AddGroup(StringLookup.GetString(-766360215), false, false);
			System.Windows.Forms.Label label = new System.Windows.Forms.Label();
			label.ForeColor = System.Drawing.Color.White;
			label.AutoSize = true;
			// The label text joins two strings with Environment.NewLine, and AutoSize lets the
			// label grow to fit both lines.
			label.Text = StringLookup.GetString(-766360220) + System.Environment.NewLine + StringLookup.GetString(-766360258);
			// The label and, later, the button are both created with group number 11 and an empty
			// caption.
			layout.CreateOneLineControl(label, string.Empty, string.Empty, 11, new System.Windows.Forms.Control[0]);
			layout.AddGroup(StringLookup.GetString(-766360065), false, false);
			SettingComboBox2 combo = new SettingComboBox2();
			combo.AddItem(StringLookup.GetString(-766360163), 0, (ParameterSlot)null);
			combo.AddItem(StringLookup.GetString(-766360148), 1, (ParameterSlot)null);
			combo.AddItem(StringLookup.GetString(-766360133), 2, (ParameterSlot)null);
			combo.AddItem(StringLookup.GetString(-766359990), 3, (ParameterSlot)null);
			combo.AddItem(StringLookup.GetString(-766359975), 4, (ParameterSlot)null);
			combo.AddItem(StringLookup.GetString(-766359960), 5, (ParameterSlot)null);
			combo.AddItem(StringLookup.GetString(-766359961), 6, (ParameterSlot)null);
			combo.AddItem(StringLookup.GetString(-766359946), 7, (ParameterSlot)null);
			// The eight items carry the values 0 through 7 in order, so the bound setting's value
			// lines up with the item position.
			combo.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766119831)]);
			layout.AddOneLineControl(combo, StringLookup.GetString(-766360059), string.Empty, new System.Windows.Forms.Control[0]);
			SettingComboBox2 combo2 = new SettingComboBox2();
			combo2.AddItem(StringLookup.GetString(-766360043), 0, (ParameterSlot)null);
			combo2.AddItem(StringLookup.GetString(-766360005), 1, (ParameterSlot)null);
			combo2.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766359871)]);
			layout.AddOneLineControl(combo2, StringLookup.GetString(-766359825), string.Empty, new System.Windows.Forms.Control[0]);
			SettingComboBox2 combo3 = new SettingComboBox2();
			combo3.AddItem(StringLookup.GetString(-766359822), 0, (ParameterSlot)null);
			combo3.AddItem(StringLookup.GetString(-766359936), 1, (ParameterSlot)null);
			combo3.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766359906)]);
			layout.AddOneLineControl(combo3, StringLookup.GetString(-766359873), string.Empty, new System.Windows.Forms.Control[0]);
			SettingComboBox2 combo4 = new SettingComboBox2();
			combo4.AddItem(StringLookup.GetString(-766359743), 0, (ParameterSlot)null);
			// This combo's items carry 0 and 172 rather than consecutive numbers, so the bound
			// setting takes one of those two values.
			combo4.AddItem(StringLookup.GetString(-766359703), 172, (ParameterSlot)null);
			combo4.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766359707)]);
			layout.AddOneLineControl(combo4, StringLookup.GetString(-766359805), StringLookup.GetString(-766359768), new System.Windows.Forms.Control[0]);
			AutoSizeButton button = new AutoSizeButton();
			button.Visible = true;
			button.BackColor = System.Drawing.Color.Transparent;
			button.Text = StringLookup.GetString(-766359609);
			button.Width = 140;
			layout.CreateOneLineControl(button, string.Empty, string.Empty, 11, new System.Windows.Forms.Control[0]);
			// The click handler is attached after the button is placed, and it reaches Owner
			// through this context object.
			button.Click += new System.EventHandler(OnCommandClick);
			layout.Relayout();
		}

		/// <summary>
		/// Acts only while Owner.PollingActive is true. When polling is off, a click does nothing
		/// and shows no message.
		/// </summary>
		internal void OnCommandClick(object e, System.EventArgs p)
		{
			if (Owner.PollingActive)
			{
				// Queues command 4202 to MAINECU with two zero arguments and null. The message box
				// that follows shows once the command is queued, not once it has been answered.
				Owner.QueueCommandWithMask(FenleLin.ECUCom.ECUSetting.ControllerId.MAINECU, 4202, 0, 0, null);
				MessageBoxHelper.ShowMessage(StringLookup.GetString(-766359571), string.Empty, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk, string.Empty, string.Empty, string.Empty, null, null, null);
			}
		}
	}

	private sealed class ConnectPanelState
	{
		public SettingsLayout Layout;

		public SettingsForm2.ConnectMenuScope Scope;

		/// <summary>
		/// Relays out the layout unless settings are still loading. While a load is in progress the
		/// call is skipped, and a later event has to trigger the relayout.
		/// </summary>
		internal void OnLoaded(object e, System.EventArgs p)
		{
			if (Scope.Owner.SettingsHandler.IsLoading)
			{
				return;
			}
			Layout.Relayout();
		}
	}

	private sealed class SensorPageContext
	{
		public DataPanel Page;

		public SettingsForm2 Owner;

		/// <summary>
		/// Builds the sensor page into a SettingsLayout held by a SensorGroupUpdater, then wires
		/// that object's OnRefresh to many events and calls it once at the end. The trailing
		/// numbers on the numbered row calls tag rows: 100 for FirstSwitch, 101 for its table, 200
		/// for two tables, and 1001/1002 and 1011/1012 inside the loop.
		/// </summary>
		internal void BuildPage(object e, System.EventArgs p)
		{
			SettingsForm2.SensorGroupUpdater state = new SettingsForm2.SensorGroupUpdater();
			state.Context = this;
			state.Builder = new SettingsLayout(Page);
			state.Builder.AddGroup(StringLookup.GetString(-766398843), false, false);
			SettingsDisplayControl display = Owner.CreateSettingBinding(StringLookup.GetString(-766056084), state.Builder);
			state.Builder.AddTableControl(display, StringLookup.GetString(-766398816), StringLookup.GetString(-766398655), StringLookup.GetString(-766088011), StringLookup.GetString(-766398620));
			// SecondSwitch and FirstSwitch are stored on the state object because OnRefresh reads
			// them after this method returns. The other combos stay local, apart from those
			// collected in the list.
			state.SecondSwitch = new SettingComboBox2();
			state.SecondSwitch.AddItem(StringLookup.GetString(-766160180), 0, (ParameterSlot)null);
			state.SecondSwitch.AddItem(StringLookup.GetString(-766299448), 1, (ParameterSlot)null);
			state.SecondSwitch.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766398707)]);
			state.Builder.AddOneLineControl(state.SecondSwitch, StringLookup.GetString(-766398683), string.Empty, new System.Windows.Forms.Control[0]);
			SettingsDisplayControl display2 = Owner.CreateSettingBinding(StringLookup.GetString(-766398528), state.Builder);
			// Both tables in this group pass 200 as their tag and share the same three caption
			// strings, so they differ only in their binding key and first caption.
			state.Builder.AddTableControl(display2, StringLookup.GetString(-766398469), StringLookup.GetString(-766398589), StringLookup.GetString(-766098938), StringLookup.GetString(-766098914), 200);
			SettingsDisplayControl display3 = Owner.CreateSettingBinding(StringLookup.GetString(-766398532), state.Builder);
			state.Builder.AddTableControl(display3, StringLookup.GetString(-766398377), StringLookup.GetString(-766398589), StringLookup.GetString(-766098938), StringLookup.GetString(-766098914), 200);
			state.Builder.AddGroup(StringLookup.GetString(-766398337), false, false);
			SettingComboBox2 combo = new SettingComboBox2();
			combo.AddItem(StringLookup.GetString(-766160180), 0, (ParameterSlot)null);
			combo.AddItem(StringLookup.GetString(-766299448), 1, (ParameterSlot)null);
			combo.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766398457)]);
			state.Builder.AddOneLineControl(combo, StringLookup.GetString(-766398429), string.Empty, new System.Windows.Forms.Control[0]);
			// This combo and combo3 list the same 21 labels with values 0 through 20. Only the
			// bound setting and the row caption differ between them.
			SettingComboBox2 combo2 = new SettingComboBox2();
			combo2.AddItem(StringLookup.GetString(-766160180), 0, (ParameterSlot)null);
			combo2.AddItem(StringLookup.GetString(-766398260), 1, (ParameterSlot)null);
			combo2.AddItem(StringLookup.GetString(-766398241), 2, (ParameterSlot)null);
			combo2.AddItem(StringLookup.GetString(-766398238), 3, (ParameterSlot)null);
			combo2.AddItem(StringLookup.GetString(-766398219), 4, (ParameterSlot)null);
			combo2.AddItem(StringLookup.GetString(-766398312), 5, (ParameterSlot)null);
			combo2.AddItem(StringLookup.GetString(-766398293), 6, (ParameterSlot)null);
			combo2.AddItem(StringLookup.GetString(-766398274), 7, (ParameterSlot)null);
			combo2.AddItem(StringLookup.GetString(-766398143), 8, (ParameterSlot)null);
			combo2.AddItem(StringLookup.GetString(-766398124), 9, (ParameterSlot)null);
			combo2.AddItem(StringLookup.GetString(-766398105), 10, (ParameterSlot)null);
			combo2.AddItem(StringLookup.GetString(-766398197), 11, (ParameterSlot)null);
			combo2.AddItem(StringLookup.GetString(-766398177), 12, (ParameterSlot)null);
			combo2.AddItem(StringLookup.GetString(-766398173), 13, (ParameterSlot)null);
			combo2.AddItem(StringLookup.GetString(-766398153), 14, (ParameterSlot)null);
			combo2.AddItem(StringLookup.GetString(-766397989), 15, (ParameterSlot)null);
			combo2.AddItem(StringLookup.GetString(-766397969), 16, (ParameterSlot)null);
			combo2.AddItem(StringLookup.GetString(-766397965), 17, (ParameterSlot)null);
			combo2.AddItem(StringLookup.GetString(-766398073), 18, (ParameterSlot)null);
			combo2.AddItem(StringLookup.GetString(-766398037), 19, (ParameterSlot)null);
			combo2.AddItem(StringLookup.GetString(-766398017), 20, (ParameterSlot)null);
			combo2.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766397885)]);
			state.Builder.AddOneLineControl(combo2, StringLookup.GetString(-766397841), string.Empty, new System.Windows.Forms.Control[0]);
			SettingComboBox2 combo3 = new SettingComboBox2();
			combo3.AddItem(StringLookup.GetString(-766160180), 0, (ParameterSlot)null);
			combo3.AddItem(StringLookup.GetString(-766398260), 1, (ParameterSlot)null);
			combo3.AddItem(StringLookup.GetString(-766398241), 2, (ParameterSlot)null);
			combo3.AddItem(StringLookup.GetString(-766398238), 3, (ParameterSlot)null);
			combo3.AddItem(StringLookup.GetString(-766398219), 4, (ParameterSlot)null);
			combo3.AddItem(StringLookup.GetString(-766398312), 5, (ParameterSlot)null);
			combo3.AddItem(StringLookup.GetString(-766398293), 6, (ParameterSlot)null);
			combo3.AddItem(StringLookup.GetString(-766398274), 7, (ParameterSlot)null);
			combo3.AddItem(StringLookup.GetString(-766398143), 8, (ParameterSlot)null);
			combo3.AddItem(StringLookup.GetString(-766398124), 9, (ParameterSlot)null);
			combo3.AddItem(StringLookup.GetString(-766398105), 10, (ParameterSlot)null);
			combo3.AddItem(StringLookup.GetString(-766398197), 11, (ParameterSlot)null);
			combo3.AddItem(StringLookup.GetString(-766398177), 12, (ParameterSlot)null);
			combo3.AddItem(StringLookup.GetString(-766398173), 13, (ParameterSlot)null);
			combo3.AddItem(StringLookup.GetString(-766398153), 14, (ParameterSlot)null);
			combo3.AddItem(StringLookup.GetString(-766397989), 15, (ParameterSlot)null);
			combo3.AddItem(StringLookup.GetString(-766397969), 16, (ParameterSlot)null);
			combo3.AddItem(StringLookup.GetString(-766397965), 17, (ParameterSlot)null);
			combo3.AddItem(StringLookup.GetString(-766398073), 18, (ParameterSlot)null);
			combo3.AddItem(StringLookup.GetString(-766398037), 19, (ParameterSlot)null);
			combo3.AddItem(StringLookup.GetString(-766398017), 20, (ParameterSlot)null);
			combo3.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766397950)]);
			state.Builder.AddOneLineControl(combo3, StringLookup.GetString(-766397911), string.Empty, new System.Windows.Forms.Control[0]);
			state.Builder.AddGroup(StringLookup.GetString(-766397897), false, false);
			state.FirstSwitch = new SettingComboBox2();
			state.FirstSwitch.AddItem(StringLookup.GetString(-766397737), 0, (ParameterSlot)null);
			state.FirstSwitch.AddItem(StringLookup.GetString(-766397712), 1, (ParameterSlot)null);
			state.FirstSwitch.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766397819)]);
			state.Builder.CreateOneLineControl(state.FirstSwitch, StringLookup.GetString(-766397766), string.Empty, 100, new System.Windows.Forms.Control[0]);
			SettingsDisplayControl display4 = Owner.CreateSettingBinding(StringLookup.GetString(-766397630), state.Builder);
			state.Builder.AddTableControl(display4, StringLookup.GetString(-766397590), StringLookup.GetString(-766397688), StringLookup.GetString(-766088011), StringLookup.GetString(-766398620), 101);
			// Collects the combo boxes created inside the loop so they can all be subscribed to
			// the refresh handler after the loop ends.
			List<SettingComboBox2> list = new List<SettingComboBox2>();
			// Two passes, i = 1 and 2. Each string.Format call builds an indexed group title,
			// setting key or caption from i, so the two passes bind to separate settings.
			for (int i = 1; i <= 2; i++)
			{
				state.Builder.AddGroup(string.Format(StringLookup.GetString(-766397651), i), false, false);
				SettingComboBox2 combo4 = new SettingComboBox2();
				combo4.AddItem(StringLookup.GetString(-766160180), 0, (ParameterSlot)null);
				combo4.AddItem(StringLookup.GetString(-766299448), 1, (ParameterSlot)null);
				// Values 11 and 12 follow 0 and 1, so the bound setting takes one of these four
				// values rather than a consecutive range.
				combo4.AddItem(StringLookup.GetString(-766397496), 11, (ParameterSlot)null);
				combo4.AddItem(StringLookup.GetString(-766397471), 12, (ParameterSlot)null);
				combo4.BindSetting(Owner.SettingsHandler[string.Format(StringLookup.GetString(-766397542), i)]);
				state.Builder.AddOneLineControl(combo4, string.Format(StringLookup.GetString(-766397509), i), string.Empty, new System.Windows.Forms.Control[0]);
				list.Add(combo4);
				SettingsDisplayControl display5 = Owner.CreateSettingBinding(string.Format(StringLookup.GetString(-766397372), i), state.Builder);
				// The tag 1000 + i gives 1001 on the first pass and 1002 on the second. The combo5
				// row below uses the same tag, so both rows carry one number per pass.
				state.Builder.AddTableControl(display5, StringLookup.GetString(-766397318), StringLookup.GetString(-766397434), string.Empty, string.Empty, 1000 + i);
				SettingComboBox2 combo5 = new SettingComboBox2();
				combo5.AddItem(StringLookup.GetString(-766160180), 0, (ParameterSlot)null);
				combo5.AddItem(StringLookup.GetString(-766397379), 1, (ParameterSlot)null);
				combo5.AddItem(StringLookup.GetString(-766397231), 2, (ParameterSlot)null);
				combo5.AddItem(StringLookup.GetString(-766397195), 3, (ParameterSlot)null);
				combo5.BindSetting(Owner.SettingsHandler[string.Format(StringLookup.GetString(-766397291), i)]);
				state.Builder.CreateOneLineControl(combo5, StringLookup.GetString(-766397111), string.Empty, 1000 + i, new System.Windows.Forms.Control[0]);
				list.Add(combo5);
				SettingsDisplayControl display6 = Owner.CreateSettingBinding(string.Format(StringLookup.GetString(-766397095), i), state.Builder);
				// The tag 1010 + i gives 1011 and 1012, one per pass.
				state.Builder.AddTableControl(display6, StringLookup.GetString(-766397058), StringLookup.GetString(-766397160), string.Empty, string.Empty, 1010 + i);
			}
			System.EventHandler handler = new System.EventHandler(state.OnRefresh);
			state.FirstSwitch.AddSelectionCommitted(handler);
			state.FirstSwitch.GetSetting().SettingLoaded += handler;
			state.SecondSwitch.AddSelectionCommitted(handler);
			state.SecondSwitch.GetSetting().SettingLoaded += handler;
			// Four combos are in the list, two per pass, and each one gets both a selection
			// subscription and a loaded subscription.
			foreach (SettingComboBox2 item in list)
			{
				item.AddSelectionCommitted(handler);
				item.GetSetting().SettingLoaded += handler;
			}
			// A change to this extra setting also triggers the refresh, even though no control for
			// it is built on this page.
			Owner.SettingsHandler[StringLookup.GetString(-766401617)].SettingChanged += handler;
			// LoadingCompleted gives the handler one more run after a load ends. This matters for
			// handlers that return early while IsLoading is true.
			Owner.SettingsHandler.LoadingCompleted += handler;
			// The direct call applies the current values before any event has fired.
			handler(Owner, System.EventArgs.Empty);
		}
	}

	private sealed class DialogContext
	{
		public SettingComboBox2 Selector;

		public SettingsLayout Layout;

		public SettingsForm2.DialogBuilder Builder;

		/// <summary>
		/// Toggles between groups 1 and 2. A selector value of 0 shows group 1 and hides group 2,
		/// and any other value does the reverse. For example, value 3 shows group 2.
		/// </summary>
		internal void OnRefresh(object e, System.EventArgs p)
		{
			if (Builder.Owner.SettingsHandler.IsLoading)
			{
				return;
			}
			// ValueIntNoScaleNativeUnit is compared with 0 only, so every nonzero value takes the
			// second branch.
			if (Selector.GetSetting().ValueIntNoScaleNativeUnit == 0)
			{
				Layout.HideGroup(2);
				Layout.ShowGroup(1);
			}
			else
			{
				Layout.ShowGroup(2);
				Layout.HideGroup(1);
			}
			Layout.Relayout();
		}
	}

	private sealed class AuxPanelContext
	{
		public SettingsLayout Layout;

		public SettingComboBox2 Selector;

		public SettingsForm2.AuxNodeState Node;

		/// <summary>
		/// Group 1 is hidden first and shown again only when the selector value is nonzero.
		/// Whatever its earlier state, the group ends up matching the current value.
		/// </summary>
		internal void OnRefresh(object e, System.EventArgs p)
		{
			if (Node.Form.SettingsHandler.IsLoading)
			{
				return;
			}
			Layout.HideGroup(1);
			if (Selector.GetSetting().ValueIntNoScaleNativeUnit != 0)
			{
				Layout.ShowGroup(1);
			}
			Layout.Relayout();
		}
	}

	private sealed class IndexMatchPredicate
	{
		public int Index;

		public SettingsForm2.GridBindingState State;

		/// <summary>
		/// Returns true when the descriptor's index equals the value of the setting keyed by Index.
		/// The setting is read on every call, so a changed value takes effect without rebuilding
		/// the predicate.
		/// </summary>
		internal bool Matches(SettingDescriptor e)
		{
			return e.GetIndex() == State.Context.owner.SettingsHandler[string.Format(StringLookup.GetString(-766331810), Index)].ValueIntNoScaleNativeUnit;
		}
	}

	private sealed class ChannelContext3
	{
		/// <summary>
		/// The editor, layout and five selectors are captured so that the compile, load and refresh
		/// handlers of one channel row share them.
		/// </summary>
		public CodeEditor Editor;

		public SettingsLayout Layout;

		public SettingComboBox2 FirstSelector;

		public SettingComboBox2 SecondSelector;

		public SettingComboBox2 ModeSelector;

		public SettingComboBox2 ThirdSelector;

		public SettingComboBox2 FourthSelector;

		public SettingComboBox2 FifthSelector;

		public SettingsForm2.ChannelRowBuilder Row;

		/// <summary>
		/// Compiles the editor text with CompileAndEncrypt and updates the row's MiniScript. There
		/// are three outcomes. IsFailedState calls tdm, IsNone reports the payload length and
		/// passes the payload to tdd, and any other result is shown as an error with its code and
		/// message, leaving the payload untouched.
		/// </summary>
		internal void OnCompile(object e, System.EventArgs p)
		{
			OperationResult result = ScriptCompiler.CompileAndEncrypt(Editor.Compile(), 0);
			if (result.IsFailedState())
			{
				// The setting key is built from a prefix, Row.Index and a suffix. The same key is
				// rebuilt in each branch and after the branches, so all calls address one row's
				// MiniScript.
				Row.Host.SettingsHandler[StringLookup.GetString(-766365441) + Row.Index.ToString() + StringLookup.GetString(-766365006)].MiniScript.tdm();
				Editor.ShowSuccess(StringLookup.GetString(-766364485));
			}
			else if (result.IsNone())
			{
				// The length is reported before tdd receives the payload, so the count shown is
				// the length of the payload being stored.
				Editor.ShowSuccess(string.Format(StringLookup.GetString(-766364348), result.GetPayload().Length));
				Row.Host.SettingsHandler[StringLookup.GetString(-766365441) + Row.Index.ToString() + StringLookup.GetString(-766365006)].MiniScript.tdd(result.GetPayload());
			}
			else
			{
				Editor.ShowErrorAtLine(result.GetErrorCode(), result.GetMessage());
			}
			// tde runs after every outcome, including a compile error, so the editor text is
			// handed to the MiniScript even when no new payload was stored.
			Row.Host.SettingsHandler[StringLookup.GetString(-766365441) + Row.Index.ToString() + StringLookup.GetString(-766365006)].MiniScript.tde(Editor.EditorText);
		}

		/// <summary>
		/// Loads the row's script text through tdf. When tdf returns false the editor is cleared,
		/// so text from a previous row never stays in the editor.
		/// </summary>
		internal void OnLoadScript(object e, System.EventArgs p)
		{
			if (Row.Host.SettingsHandler[StringLookup.GetString(-766365441) + Row.Index.ToString() + StringLookup.GetString(-766365006)].MiniScript.tdf(out var msg))
			{
				Editor.EditorText = msg;
			}
			else
			{
				Editor.EditorText = string.Empty;
			}
		}

		/// <summary>
		/// All thirteen groups are hidden first, and then only the ones selected are shown. Groups
		/// that a lower mode level does not reach stay hidden. Example: level 4 with Third = 0 and
		/// Fourth = 1 shows 102 and 202, then 103 and 303, along with one of 200/300 and one of
		/// 201/301.
		/// </summary>
		internal void OnRefresh(object e, System.EventArgs p)
		{
			if (Row.Host.SettingsHandler.IsLoading)
			{
				return;
			}
			Layout.HideGroup(102);
			Layout.HideGroup(103);
			Layout.HideGroup(104);
			Layout.HideGroup(200);
			Layout.HideGroup(201);
			Layout.HideGroup(202);
			Layout.HideGroup(203);
			Layout.HideGroup(204);
			Layout.HideGroup(300);
			Layout.HideGroup(301);
			Layout.HideGroup(302);
			Layout.HideGroup(303);
			Layout.HideGroup(304);
			// The first and second selectors are always evaluated, so exactly one of 200/300 and
			// one of 201/301 is visible whatever the mode.
			if (FirstSelector.GetSetting().ValueIntNoScaleNativeUnit == 0)
			{
				Layout.ShowGroup(200);
			}
			else
			{
				Layout.ShowGroup(300);
			}
			if (SecondSelector.GetSetting().ValueIntNoScaleNativeUnit == 0)
			{
				Layout.ShowGroup(201);
			}
			else
			{
				Layout.ShowGroup(301);
			}
			// Group 1001 is shown only when the mode value is exactly 254. For any other value it
			// is hidden.
			Layout.SetGroupHidden(1001, ModeSelector.GetSetting().ValueIntNoScaleNativeUnit != 254);
			// MapCodeToLevel converts the mode value to a level, and the checks are nested by
			// level: 3 or above shows 102, 4 or above also shows 103, and 5 also shows 104. The
			// mapping is called again for each comparison.
			if (Row.Host.MapCodeToLevel(ModeSelector.GetSetting().ValueIntNoScaleNativeUnit) == 3 || Row.Host.MapCodeToLevel(ModeSelector.GetSetting().ValueIntNoScaleNativeUnit) == 4 || Row.Host.MapCodeToLevel(ModeSelector.GetSetting().ValueIntNoScaleNativeUnit) == 5)
			{
				Layout.ShowGroup(102);
				if (ThirdSelector.GetSetting().ValueIntNoScaleNativeUnit == 0)
				{
					Layout.ShowGroup(202);
				}
				else
				{
					Layout.ShowGroup(302);
				}
			}
			if (Row.Host.MapCodeToLevel(ModeSelector.GetSetting().ValueIntNoScaleNativeUnit) == 4 || Row.Host.MapCodeToLevel(ModeSelector.GetSetting().ValueIntNoScaleNativeUnit) == 5)
			{
				Layout.ShowGroup(103);
				if (FourthSelector.GetSetting().ValueIntNoScaleNativeUnit == 0)
				{
					Layout.ShowGroup(203);
				}
				else
				{
					Layout.ShowGroup(303);
				}
			}
			if (Row.Host.MapCodeToLevel(ModeSelector.GetSetting().ValueIntNoScaleNativeUnit) == 5)
			{
				Layout.ShowGroup(104);
				if (FifthSelector.GetSetting().ValueIntNoScaleNativeUnit == 0)
				{
					Layout.ShowGroup(204);
				}
				else
				{
					Layout.ShowGroup(304);
				}
			}
			Layout.Relayout();
		}
	}

	private sealed class PlaceholderContext
	{
		public DataPanel Page;

		public SettingsForm2 Owner;

		/// <summary>
		/// Closes the page first and then logs its Tag. The as-cast yields null when Tag is not a
		/// string, and that null is passed to LogMessage as is.
		/// </summary>
		internal void OnClose(object e, System.EventArgs p)
		{
			Page.CloseForm();
			string text = Page.Tag as string;
			Owner.LogMessage(text);
		}

		/// <summary>
		/// Logs the page Tag in the same way as OnClose but leaves the page open.
		/// </summary>
		internal void OnLog(object e, System.EventArgs p)
		{
			string text = Page.Tag as string;
			Owner.LogMessage(text);
		}
	}

	private sealed class SubPageState
	{
		public SettingsLayout Layout;

		public SettingComboBox2 Selector;

		public SettingsForm2.IndexedPanelBuilder Builder;

		/// <summary>
		/// Group 10 is hidden and then shown again only for a nonzero selector value, so it always
		/// ends up matching the current value.
		/// </summary>
		internal void OnRefresh(object e, System.EventArgs p)
		{
			if (Builder.Owner.SettingsHandler.IsLoading)
			{
				return;
			}
			Layout.HideGroup(10);
			if (Selector.GetSetting().ValueIntNoScaleNativeUnit != 0)
			{
				Layout.ShowGroup(10);
			}
			Layout.Relayout();
		}
	}

	private sealed class ListContext
	{
		public DataPanel Page;

		public SettingsForm2 Owner;

		/// <summary>
		/// Builds two groups, each with a nine-item combo that uses the same labels and the values
		/// 0 through 8 but is bound to its own setting. No handler is wired, so nothing on this
		/// page is shown or hidden later.
		/// </summary>
		internal void BuildPage(object e, System.EventArgs p)
		{
			SettingsLayout layout = new SettingsLayout(Page);
			layout.AddGroup(StringLookup.GetString(-766064951), false, false);
			SettingComboBox2 combo = new SettingComboBox2();
			combo.AddItem(StringLookup.GetString(-766353909), 0, (ParameterSlot)null);
			combo.AddItem(StringLookup.GetString(-766353863), 1, (ParameterSlot)null);
			combo.AddItem(StringLookup.GetString(-766353707), 2, (ParameterSlot)null);
			combo.AddItem(StringLookup.GetString(-766353791), 3, (ParameterSlot)null);
			combo.AddItem(StringLookup.GetString(-766353731), 4, (ParameterSlot)null);
			combo.AddItem(StringLookup.GetString(-766353559), 5, (ParameterSlot)null);
			combo.AddItem(StringLookup.GetString(-766353659), 6, (ParameterSlot)null);
			combo.AddItem(StringLookup.GetString(-766353615), 7, (ParameterSlot)null);
			combo.AddItem(StringLookup.GetString(-766353427), 8, (ParameterSlot)null);
			combo.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766353511)]);
			layout.AddOneLineControl(combo, StringLookup.GetString(-766353502), string.Empty, new System.Windows.Forms.Control[0]);
			layout.AddGroup(StringLookup.GetString(-766064928), false, false);
			SettingComboBox2 combo2 = new SettingComboBox2();
			combo2.AddItem(StringLookup.GetString(-766353909), 0, (ParameterSlot)null);
			combo2.AddItem(StringLookup.GetString(-766353863), 1, (ParameterSlot)null);
			combo2.AddItem(StringLookup.GetString(-766353707), 2, (ParameterSlot)null);
			combo2.AddItem(StringLookup.GetString(-766353791), 3, (ParameterSlot)null);
			combo2.AddItem(StringLookup.GetString(-766353731), 4, (ParameterSlot)null);
			combo2.AddItem(StringLookup.GetString(-766353559), 5, (ParameterSlot)null);
			combo2.AddItem(StringLookup.GetString(-766353659), 6, (ParameterSlot)null);
			combo2.AddItem(StringLookup.GetString(-766353615), 7, (ParameterSlot)null);
			combo2.AddItem(StringLookup.GetString(-766353427), 8, (ParameterSlot)null);
			combo2.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766369718)]);
			layout.AddOneLineControl(combo2, StringLookup.GetString(-766369709), string.Empty, new System.Windows.Forms.Control[0]);
			layout.Relayout();
		}
	}

	private sealed class PanelContext2
	{
		public SettingsLayout Layout;

		public SettingComboBox2 Selector;

		public SettingsForm2.PageLayoutBuilder Builder;

		/// <summary>
		/// Same rule as in SubPageState: group 10 is visible only while the selector value is
		/// nonzero. This class reaches the loading flag through Builder.OwnerForm instead of
		/// Builder.Owner.
		/// </summary>
		internal void OnRefresh(object e, System.EventArgs p)
		{
			if (Builder.OwnerForm.SettingsHandler.IsLoading)
			{
				return;
			}
			Layout.HideGroup(10);
			if (Selector.GetSetting().ValueIntNoScaleNativeUnit != 0)
			{
				Layout.ShowGroup(10);
			}
			Layout.Relayout();
		}
	}

	private sealed partial class FormLoadHandler
	{
		/// <summary>
		/// Holds the panel and the form that the load handler for this page works with.
		/// </summary>
		public DataPanel Store;

		public SettingsForm2 Host;
	}
}
