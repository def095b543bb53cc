/*
 * Builds several settings pages of a Windows Forms settings dialog. Each builder wraps a container
 * in a SettingsLayout and adds rows: combo boxes, numeric inputs, tables and panels, each bound to
 * an entry looked up by name in the form's SettingsHandler, with every name and caption resolved
 * through StringLookup ids. Two builders keep chosen combos in a helper object
 * (ChannelMaskUpdater, HeaderPageState). They attach one refresh handler to selection commits,
 * setting loads and loading completion, then run it once so the page matches the current values at
 * once. ProgressClosure shows or hides group 100 from a combo's value, and AboutClosure builds a
 * fixed page.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

public sealed partial class SettingsForm2 : Form
{
	private sealed partial class DeviceHost
	{
		/// <summary>
		/// Takes the (object, EventArgs) shape of an event handler, so it can be attached to an
		/// event. It builds the whole page in one pass: a header group, then three stage groups
		/// built in the same order of rows.
		/// </summary>
		internal void BuildLayout(object sender, EventArgs e)
		{
			var settings = Form.SettingsHandler;

			// The updater holds the device host, the layout and every combo that ApplyChannelMask
			// later reads. Those fields must be assigned before ApplyChannelMask is first invoked
			// at the end of this method.
			ChannelMaskUpdater updater = new ChannelMaskUpdater();
			updater.Device = this;
			updater.Layout = new SettingsLayout(Container);
			// Read back into a local so the local functions below capture one layout rather than
			// reading updater.Layout on each call.
			SettingsLayout layout = updater.Layout;

			string Str(int id) => StringLookup.GetString(id);

			// Callers add the combo's items first; this then binds the combo and places it as a
			// row. The caption comes from labelId, the unit column is empty, and groupId is passed
			// to the layout as the row's numeric group.
			void AddCombo(SettingComboBox2 combo, int settingId, int labelId, int groupId)
			{
				combo.BindSetting(settings[Str(settingId)]);
				layout.CreateOneLineControl(combo, Str(labelId), string.Empty, groupId, Array.Empty<Control>());
			}

			// Unlike AddTable, the unit arrives already resolved as a string, so callers may pass
			// string.Empty for rows without a unit.
			void AddInput(int settingId, int labelId, string unit, int groupId)
			{
				EcuSettingInput input = new EcuSettingInput();
				input.Bind(settings[Str(settingId)]);
				layout.CreateOneLineControl(input, Str(labelId), unit, groupId, Array.Empty<Control>());
			}

			// The form builds the table control from the binding name. The two empty strings fill
			// the extra text columns that AddTableControl takes.
			void AddTable(int bindingId, int labelId, int unitId, int groupId)
			{
				SettingsDisplayControl table = Form.CreateSettingBinding(Str(bindingId), layout);
				layout.AddTableControl(table, Str(labelId), Str(unitId), string.Empty, string.Empty, groupId);
			}

			// A panel is tied to two settings and to one realtime value. That value is located by
			// name once, here, and kept as an index; the panel also gets references to the
			// realtime data, the settings handler and the form's theme. The two extra column texts
			// are the same fixed lookups for every panel.
			void AddPanel(int secondaryId, int primaryId, int realtimeId, int labelId, int groupId)
			{
				EcuSettingPanel panel = new EcuSettingPanel();
				panel.SetSecondarySetting(settings[Str(secondaryId)]);
				panel.SetPrimarySetting(settings[Str(primaryId)]);
				panel.SetValueIndex(Form.RealtimeData[Str(realtimeId)].GetIndex());
				panel.realtimeHandler = Form.RealtimeData;
				panel.SetDisplayOptions(layout);
				panel.settingsHandler = settings;
				panel.connectionInfo = Form.DefaultTheme;
				layout.AddTableControl(panel, Str(labelId), Str(-766388674), Str(-765993970), groupId);
			}

			// This header group is added without a numeric id, unlike the three stage groups below
			// (10, 20, 30).
			layout.AddGroup(Str(-766390287), false, false);

			updater.SourceSwitch = new SettingComboBox2();
			updater.SourceSwitch.AddItem(Str(-766160180), 0, (ParameterSlot)null);
			updater.SourceSwitch.AddItem(Str(-766299448), 1, (ParameterSlot)null);
			updater.SourceSwitch.BindSetting(settings[Str(-766383422)]);
			// Placed with AddOneLineControl, which takes no group id, unlike the rows that
			// AddCombo adds.
			layout.AddOneLineControl(updater.SourceSwitch, Str(-766390394), string.Empty, Array.Empty<Control>());

			updater.ModeSwitch = new SettingComboBox2();
			updater.ModeSwitch.AddItem(Str(-766390366), 0, (ParameterSlot)null);
			updater.ModeSwitch.AddItem(Str(-766390347), 1, (ParameterSlot)null);
			updater.ModeSwitch.AddItem(Str(-766390190), 2, (ParameterSlot)null);
			updater.ModeSwitch.AddItem(Str(-766390263), 3, (ParameterSlot)null);
			AddCombo(updater.ModeSwitch, -766390239, -766390079, 10);

			// Display order differs from the stored values (0, 2, 3, 1). When reordering items,
			// keep each caption paired with its value, or saved settings will show the wrong
			// choice.
			updater.PrimarySwitch = new SettingComboBox2();
			updater.PrimarySwitch.AddItem(Str(-766390038), 0, (ParameterSlot)null);
			updater.PrimarySwitch.AddItem(Str(-766390123), 2, (ParameterSlot)null);
			updater.PrimarySwitch.AddItem(Str(-766389944), 3, (ParameterSlot)null);
			updater.PrimarySwitch.AddItem(Str(-766389921), 1, (ParameterSlot)null);
			AddCombo(updater.PrimarySwitch, -766389897, -766391363, 10);

			// These two inputs use group 11 while most header rows use 10. They are the rows that
			// can be shown or hidden apart from the rest.
			AddInput(-766389976, -766389962, Str(-766087857), 11);
			AddInput(-766389804, -766389770, Str(-766087857), 11);
			AddInput(-766389866, -766389825, Str(-766000775), 10);
			AddInput(-766389689, -766331646, Str(-766119773), 10);

			// The value 2 item is listed first; the stored values again do not follow display
			// order.
			SettingComboBox2 outputCombo = new SettingComboBox2();
			outputCombo.AddItem(Str(-766072541), 2, (ParameterSlot)null);
			outputCombo.AddItem(Str(-766274823), 0, (ParameterSlot)null);
			outputCombo.AddItem(Str(-766274943), 1, (ParameterSlot)null);
			AddCombo(outputCombo, -766389662, -766261125, 10);

			AddInput(-766389747, -766389713, Str(-766000775), 19);

			// First stage
			layout.AddGroup(Str(-766389567), 10, false, false);

			updater.ChannelSwitchB = new SettingComboBox2();
			updater.ChannelSwitchB.AddItem(Str(-766389537), 0, (ParameterSlot)null);
			updater.ChannelSwitchB.AddItem(Str(-766098867), 1, (ParameterSlot)null);
			updater.ChannelSwitchB.AddItem(Str(-766389521), 2, (ParameterSlot)null);
			AddCombo(updater.ChannelSwitchB, -766389592, -766389426, 10);

			AddTable(-766389423, -766389392, -766088011, 16);
			AddInput(-766389475, -766389448, string.Empty, 161);
			AddInput(-766389297, -766389270, string.Empty, 10);
			AddInput(-766389366, -766389333, string.Empty, 10);

			SettingComboBox2 firstToggle = new SettingComboBox2();
			firstToggle.AddItem(Str(-766389323), 0, (ParameterSlot)null);
			firstToggle.AddItem(Str(-766389159), 1, (ParameterSlot)null);
			AddCombo(firstToggle, -766389143, -766389131, 10);

			updater.ChannelSwitchA = new SettingComboBox2();
			updater.ChannelSwitchA.AddItem(Str(-766389243), 0, (ParameterSlot)null);
			updater.ChannelSwitchA.AddItem(Str(-766389204), 1, (ParameterSlot)null);
			updater.ChannelSwitchA.AddItem(Str(-766098867), 2, (ParameterSlot)null);
			// The value 3 item is built with a Version from a looked-up string rather than null.
			// The per-stage channel combos at the second and third stages add the same item the
			// same way.
			updater.ChannelSwitchA.AddItem(Str(-766389185), 3, new Version(Str(-766001832)));
			AddCombo(updater.ChannelSwitchA, -766389055, -766389011, 10);

			AddInput(-766388995, -766389115, Str(-766316296), 151);
			AddInput(-766389086, -766388918, Str(-766316358), 151);
			// Tables with groups 15 and 17, and the inputs with group 151, occur only in this
			// first stage; the later stages have no counterparts.
			AddTable(-766388905, -766388865, -766388968, 15);
			AddInput(-766388971, -766388943, Str(-766000775), 10);
			AddInput(-766388800, -766388757, Str(-766000775), 10);

			updater.ChannelSwitchC = new SettingComboBox2();
			updater.ChannelSwitchC.AddItem(Str(-766388740), 0, (ParameterSlot)null);
			updater.ChannelSwitchC.AddItem(Str(-766388855), 1, (ParameterSlot)null);
			updater.ChannelSwitchC.AddItem(Str(-766388858), 2, (ParameterSlot)null);
			updater.ChannelSwitchC.AddItem(Str(-766388832), 3, (ParameterSlot)null);
			// Value 4 exists only on this combo; StageSwitchB and StageSwitchD stop at 3.
			updater.ChannelSwitchC.AddItem(Str(-766388664), 4, (ParameterSlot)null);
			AddCombo(updater.ChannelSwitchC, -766388628, -766388727, 10);

			AddInput(-766388716, -766388674, Str(-765993970), 12);
			AddInput(-766388540, -766388512, Str(-766388600), 10);
			AddTable(-766388415, -766388378, -765998144, 17);
			AddPanel(-766388450, -766388418, -766050317, -766388260, 13);
			AddPanel(-766388231, -766388325, -766310597, -766388291, 14);

			// Second stage
			layout.AddGroup(Str(-766388134), 20, false, false);

			updater.StageSwitchA = new SettingComboBox2();
			updater.StageSwitchA.AddItem(Str(-766389537), 0, (ParameterSlot)null);
			updater.StageSwitchA.AddItem(Str(-766098867), 1, (ParameterSlot)null);
			AddCombo(updater.StageSwitchA, -766388120, -766389426, 20);

			AddTable(-766388210, -766389392, -766088011, 26);
			AddInput(-766388179, -766389448, string.Empty, 261);
			AddInput(-766388022, -766389270, string.Empty, 20);
			AddInput(-766388009, -766389333, string.Empty, 20);

			SettingComboBox2 secondToggle = new SettingComboBox2();
			secondToggle.AddItem(Str(-766389323), 0, (ParameterSlot)null);
			secondToggle.AddItem(Str(-766389159), 1, (ParameterSlot)null);
			AddCombo(secondToggle, -766388086, -766389131, 20);

			SettingComboBox2 secondChannel = new SettingComboBox2();
			secondChannel.AddItem(Str(-766389243), 0, (ParameterSlot)null);
			secondChannel.AddItem(Str(-766389204), 1, (ParameterSlot)null);
			// Unlike ChannelSwitchA, this combo has no value 2 item, so stored values run 0, 1, 3.
			secondChannel.AddItem(Str(-766389185), 3, new Version(Str(-766001832)));
			AddCombo(secondChannel, -766388074, -766389011, 20);

			AddInput(-766388044, -766388943, Str(-766000775), 20);
			AddInput(-766387888, -766388757, Str(-766000775), 20);

			updater.StageSwitchB = new SettingComboBox2();
			updater.StageSwitchB.AddItem(Str(-766388740), 0, (ParameterSlot)null);
			updater.StageSwitchB.AddItem(Str(-766388855), 1, (ParameterSlot)null);
			updater.StageSwitchB.AddItem(Str(-766388858), 2, (ParameterSlot)null);
			updater.StageSwitchB.AddItem(Str(-766388832), 3, (ParameterSlot)null);
			AddCombo(updater.StageSwitchB, -766387843, -766388727, 20);

			AddInput(-766387940, -766388674, Str(-765993970), 22);
			AddInput(-766387912, -766388512, Str(-766387770), 20);
			AddPanel(-766387717, -766387811, -766050317, -766388260, 23);
			AddPanel(-766387779, -766387631, -766310597, -766388291, 24);

			// Third stage
			layout.AddGroup(Str(-766387595), 30, false, false);

			updater.StageSwitchC = new SettingComboBox2();
			updater.StageSwitchC.AddItem(Str(-766389537), 0, (ParameterSlot)null);
			updater.StageSwitchC.AddItem(Str(-766098867), 1, (ParameterSlot)null);
			AddCombo(updater.StageSwitchC, -766387709, -766389426, 30);

			AddTable(-766387655, -766389392, -766088011, 36);
			AddInput(-766387496, -766389448, string.Empty, 361);
			AddInput(-766387483, -766389270, string.Empty, 30);
			AddInput(-766387582, -766389333, string.Empty, 30);

			SettingComboBox2 thirdToggle = new SettingComboBox2();
			thirdToggle.AddItem(Str(-766389323), 0, (ParameterSlot)null);
			thirdToggle.AddItem(Str(-766389159), 1, (ParameterSlot)null);
			AddCombo(thirdToggle, -766387547, -766389131, 30);

			SettingComboBox2 thirdChannel = new SettingComboBox2();
			thirdChannel.AddItem(Str(-766389243), 0, (ParameterSlot)null);
			thirdChannel.AddItem(Str(-766389204), 1, (ParameterSlot)null);
			thirdChannel.AddItem(Str(-766389185), 3, new Version(Str(-766001832)));
			AddCombo(thirdChannel, -766387391, -766389011, 30);

			AddInput(-766387345, -766388943, Str(-766000775), 30);
			AddInput(-766387445, -766388757, Str(-766000775), 30);

			updater.StageSwitchD = new SettingComboBox2();
			updater.StageSwitchD.AddItem(Str(-766388740), 0, (ParameterSlot)null);
			updater.StageSwitchD.AddItem(Str(-766388855), 1, (ParameterSlot)null);
			updater.StageSwitchD.AddItem(Str(-766388858), 2, (ParameterSlot)null);
			updater.StageSwitchD.AddItem(Str(-766388832), 3, (ParameterSlot)null);
			AddCombo(updater.StageSwitchD, -766387416, -766388727, 30);

			AddInput(-766387401, -766388674, Str(-765993970), 32);
			AddInput(-766387245, -766388512, Str(-766387770), 30);
			AddPanel(-766387215, -766387309, -766050317, -766388260, 33);
			AddPanel(-766387277, -766387113, -766310597, -766388291, 34);

			// One delegate instance is created and shared by every subscription below, so each
			// trigger runs the same ApplyChannelMask on the same updater. Only the ten combos kept
			// on the updater are wired. outputCombo, the toggles and the per-stage channel combos
			// are not, so changing them does not re-run it.
			EventHandler applyMask = new EventHandler(updater.ApplyChannelMask);
			updater.SourceSwitch.AddSelectionCommitted(applyMask);
			// For these five combos the setting is fetched again by the same name the combo was
			// bound to; the later five reach it through GetSetting().
			settings[Str(-766383422)].SettingLoaded += applyMask;
			updater.PrimarySwitch.AddSelectionCommitted(applyMask);
			settings[Str(-766389897)].SettingLoaded += applyMask;
			updater.ChannelSwitchC.AddSelectionCommitted(applyMask);
			settings[Str(-766388628)].SettingLoaded += applyMask;
			updater.StageSwitchB.AddSelectionCommitted(applyMask);
			settings[Str(-766387843)].SettingLoaded += applyMask;
			updater.StageSwitchD.AddSelectionCommitted(applyMask);
			settings[Str(-766387416)].SettingLoaded += applyMask;
			updater.ModeSwitch.AddSelectionCommitted(applyMask);
			updater.ModeSwitch.GetSetting().SettingLoaded += applyMask;
			updater.ChannelSwitchA.AddSelectionCommitted(applyMask);
			updater.ChannelSwitchA.GetSetting().SettingLoaded += applyMask;
			updater.ChannelSwitchB.AddSelectionCommitted(applyMask);
			updater.ChannelSwitchB.GetSetting().SettingLoaded += applyMask;
			updater.StageSwitchA.AddSelectionCommitted(applyMask);
			updater.StageSwitchA.GetSetting().SettingLoaded += applyMask;
			updater.StageSwitchC.AddSelectionCommitted(applyMask);
			updater.StageSwitchC.GetSetting().SettingLoaded += applyMask;
			// Also runs once the whole settings load finishes, in addition to the per-setting
			// SettingLoaded events.
			settings.LoadingCompleted += applyMask;
			// Applied immediately, with the form as sender, so the page starts in the state the
			// current values call for rather than waiting for the first event.
			applyMask(Form, EventArgs.Empty);
		}
	}

	/// <summary>
	/// Holds what UpdateProgress needs: a layout, the combo whose value it reads, and a host
	/// through which it reaches the form's settings handler.
	/// </summary>
	private sealed class ProgressClosure
	{
		public SettingsLayout Layout;

		public SettingComboBox2 Editor;

		public ChannelRowBuilder3 Host;

		/// <summary>
		/// Does nothing while the settings handler reports IsLoading. Otherwise it hides group 100
		/// and shows it again only when the editor's raw value is above 1, then relays out. For
		/// example, a value of 1 leaves the group hidden and 2 shows it. Hiding first makes the
		/// result depend only on the current value, not on the previous state.
		/// </summary>
		internal void UpdateProgress(object sender, EventArgs e)
		{
			if (Host.Form.SettingsHandler.IsLoading)
			{
				return;
			}
			Layout.HideGroup(100);
			if (Editor.GetSetting().ValueIntNoScaleNativeUnit > 1)
			{
				Layout.ShowGroup(100);
			}
			Layout.Relayout();
		}
	}

	/// <summary>
	/// Carries the container and the owning form into BuildSettingsPages, which reads both when it
	/// runs.
	/// </summary>
	private sealed class ListContext2
	{
		public DataPanel Context;

		public SettingsForm2 Form;

		/// <summary>
		/// Builds a page of twelve numbered channel rows plus twelve numbered value rows, and wires
		/// HeaderPageState.SendSyncCommands to the events that can change them.
		/// </summary>
		internal void BuildSettingsPages(object sender, EventArgs e)
		{
			var settings = Form.SettingsHandler;

			HeaderPageState state = new HeaderPageState();
			// The state object keeps a reference back to this context, along with the layout and
			// the two mode combos that SendSyncCommands uses.
			state.Owner = this;
			state.Commands = new SettingsLayout(Context);
			state.Commands.AddGroup(StringLookup.GetString(-766376245), false, false);

			state.ModeSetting = new SettingComboBox2();
			state.ModeSetting.AddItem(StringLookup.GetString(-766301270), 0, (ParameterSlot)null);
			state.ModeSetting.AddItem(StringLookup.GetString(-766300574), 1, (ParameterSlot)null);
			state.ModeSetting.BindSetting(settings[StringLookup.GetString(-766376225)]);
			// The row caption uses the same string id as the group title added above.
			state.Commands.AddOneLineControl(state.ModeSetting, StringLookup.GetString(-766376245), string.Empty, Array.Empty<Control>());

			EcuSettingInput intervalInput = new EcuSettingInput();
			intervalInput.Bind(settings[StringLookup.GetString(-766376218)]);
			state.Commands.CreateOneLineControl(intervalInput, StringLookup.GetString(-766376305), StringLookup.GetString(-766086325), 1, Array.Empty<Control>());

			SettingComboBox2 rateCombo = new SettingComboBox2();
			// Stored values are 204 and 0; the row is placed in group 401.
			rateCombo.AddItem(StringLookup.GetString(-766376297), 204, (ParameterSlot)null);
			rateCombo.AddItem(StringLookup.GetString(-766376101), 0, (ParameterSlot)null);
			rateCombo.BindSetting(settings[StringLookup.GetString(-766376177)]);
			state.Commands.CreateOneLineControl(rateCombo, StringLookup.GetString(-766376150), string.Empty, 401, Array.Empty<Control>());

			state.Commands.AddGroup(StringLookup.GetString(-766376142), 3, false, false);
			// Runs for indexes 1 through 12 inclusive. Each setting name is a fixed prefix plus
			// the index as text, so index 3 binds the name ending in "3". Its row goes in group
			// 100 + index, giving groups 101 to 112. If a numbered setting name is missing from
			// the handler, the indexer's behavior decides what happens.
			for (int index = 1; index <= 12; index++)
			{
				SettingComboBox2 channelCombo = new SettingComboBox2();
				channelCombo.AddItem(StringLookup.GetString(-766375974), 0, (ParameterSlot)null);
				channelCombo.AddItem(StringLookup.GetString(-766375959), 1, (ParameterSlot)null);
				// Besides 0 and 1, each channel offers a third stored value of 255.
				channelCombo.AddItem(StringLookup.GetString(-766052996), 255, (ParameterSlot)null);
				channelCombo.BindSetting(settings[StringLookup.GetString(-766375944) + index.ToString()]);
				state.Commands.CreateOneLineControl(channelCombo, StringLookup.GetString(-766376049) + index.ToString() + StringLookup.GetString(-766376033), string.Empty, 100 + index, Array.Empty<Control>());
			}

			state.Commands.AddGroup(StringLookup.GetString(-766376029), false, false);
			state.AltModeSetting = new SettingComboBox2();
			state.AltModeSetting.AddItem(StringLookup.GetString(-766301270), 0, (ParameterSlot)null);
			state.AltModeSetting.AddItem(StringLookup.GetString(-766300574), 1, (ParameterSlot)null);
			state.AltModeSetting.BindSetting(settings[StringLookup.GetString(-766375846)]);
			state.Commands.AddOneLineControl(state.AltModeSetting, StringLookup.GetString(-766375812), string.Empty, Array.Empty<Control>());

			// Same numbering as the first loop, but with value inputs in groups 301 to 312, a
			// different name prefix and caption suffix, and a shared unit string.
			for (int index = 1; index <= 12; index++)
			{
				EcuSettingInput valueInput = new EcuSettingInput();
				valueInput.Bind(settings[StringLookup.GetString(-766375915) + index.ToString()]);
				state.Commands.CreateOneLineControl(valueInput, StringLookup.GetString(-766376049) + index.ToString() + StringLookup.GetString(-766375887), StringLookup.GetString(-766375741), 300 + index, Array.Empty<Control>());
			}

			// One shared delegate is attached to a change event on a setting fetched by name, to
			// load and commit events on both mode combos, and to the handler's VersionUpdated and
			// LoadingCompleted events. It is then invoked directly so its work runs once at build
			// time.
			EventHandler sendSync = new EventHandler(state.SendSyncCommands);
			settings[StringLookup.GetString(-766095579)].SettingChanged += sendSync;
			state.ModeSetting.GetSetting().SettingLoaded += sendSync;
			state.ModeSetting.AddSelectionCommitted(sendSync);
			state.AltModeSetting.GetSetting().SettingLoaded += sendSync;
			state.AltModeSetting.AddSelectionCommitted(sendSync);
			settings.VersionUpdated += sendSync;
			settings.LoadingCompleted += sendSync;
			sendSync(Form, EventArgs.Empty);
		}
	}

	private sealed class AboutClosure
	{
		public DataPanel Context;

		public SettingsForm2 Form;

		/// <summary>
		/// Builds a page with a fixed text label, a combo with stored values 1 to 9, and a bound
		/// text box. Unlike the other builders here, it ends with an explicit Relayout.
		/// </summary>
		internal void BuildAboutPage(object sender, EventArgs e)
		{
			SettingsLayout layout = new SettingsLayout(Context);
			layout.AddGroup(StringLookup.GetString(-766435900), false, false);

			Label infoLabel = new Label();
			// White foreground with AutoSize, so the label sizes itself to its looked-up text. The
			// row has empty caption and unit.
			infoLabel.ForeColor = Color.White;
			infoLabel.AutoSize = true;
			infoLabel.Text = StringLookup.GetString(-766435863);
			layout.AddOneLineControl(infoLabel, string.Empty, string.Empty, Array.Empty<Control>());

			layout.AddGroup(StringLookup.GetString(-766435657), false, false);
			SettingComboBox2 selection = new SettingComboBox2();
			selection.AddItem(StringLookup.GetString(-766435503), 1, (ParameterSlot)null);
			selection.AddItem(StringLookup.GetString(-766435467), 2, (ParameterSlot)null);
			selection.AddItem(StringLookup.GetString(-766435563), 3, (ParameterSlot)null);
			selection.AddItem(StringLookup.GetString(-766435526), 4, (ParameterSlot)null);
			selection.AddItem(StringLookup.GetString(-766435530), 5, (ParameterSlot)null);
			selection.AddItem(StringLookup.GetString(-766435362), 6, (ParameterSlot)null);
			selection.AddItem(StringLookup.GetString(-766435358), 7, (ParameterSlot)null);
			selection.AddItem(StringLookup.GetString(-766435448), 8, (ParameterSlot)null);
			selection.AddItem(StringLookup.GetString(-766435429), 9, (ParameterSlot)null);
			selection.BindSetting(Form.SettingsHandler[StringLookup.GetString(-766435418)]);
			layout.AddOneLineControl(selection, StringLookup.GetString(-766435403), string.Empty, Array.Empty<Control>());

			SettingTextBox textBox = new SettingTextBox();
			textBox.BindSetting(Form.SettingsHandler[StringLookup.GetString(-766386086)]);
			// The text box row has both a caption and a unit text, each from its own lookup.
			layout.AddOneLineControl(textBox, StringLookup.GetString(-766386072), StringLookup.GetString(-766386055), Array.Empty<Control>());
			layout.Relayout();
		}
	}

	private sealed partial class HeaderClosure
	{
		/// <summary>
		/// Same pair of fields (container and owning form) that ListContext2 and AboutClosure carry
		/// for their builders.
		/// </summary>
		public DataPanel Context;

		public SettingsForm2 Form;
	}
}
