/*
 * Nested helper classes of the settings form that build setting sub-panels on a DataPanel and keep
 * groups of rows shown or hidden to match the values of driving settings. A builder method creates
 * a SettingsLayout and adds controls bound to entries of the owner form's SettingsHandler, each
 * tagged with a numeric group id. It then hooks one EventHandler to the driving settings'
 * SettingLoaded events, to the combos' selection-committed events and to
 * SettingsHandler.LoadingCompleted, and calls it once at once. The visibility handlers return
 * early while IsLoading is true, reset their groups to hidden, show the groups that match current
 * values, and finish with a single Relayout.
 */
using FenleLin.ECUCom;
using Microsoft.Web.WebView2.Core;
using Microsoft.Web.WebView2.WinForms;
using SourceGrid;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using System.Windows.Forms.DataVisualization.Charting;

public sealed partial class SettingsForm2 : Form
{
	private sealed partial class DashboardPageState
	{
		/// <summary>
		/// Runs a full visibility pass for the dashboard page. Every group it controls is first
		/// reset to hidden, so a value that changed away from a matching choice cannot leave its
		/// group showing.
		/// </summary>
		internal void ApplyVisibility(object sender, EventArgs args)
		{
			// During a settings load the pass is skipped, so the layout is not rebuilt for every
			// setting read in the batch.
			if (this.Options.OwnerForm.SettingsHandler.IsLoading)
			{
				return;
			}
			this.Builder.HideGroup(2);
			// Group 2 is tied to one exact header value, 66. Any other value leaves it hidden by
			// the line above.
			if (this.HeaderPanel.GetSetting().ValueIntNoScaleNativeUnit == 66)
			{
				this.Builder.ShowGroup(2);
			}
			this.Builder.HideGroup(11);
			this.Builder.HideGroup(12);
			this.Builder.HideGroup(21);
			this.Builder.HideGroup(22);
			// The footer value selects a cumulative set of groups. For example, 1 shows group 11
			// only, 2 shows groups 11 and 12, and any other value (0, 3, and so on) leaves both
			// hidden.
			if (this.FooterPanel.GetSetting().ValueIntNoScaleNativeUnit == 1)
			{
				this.Builder.ShowGroup(11);
			}
			else if (this.FooterPanel.GetSetting().ValueIntNoScaleNativeUnit == 2)
			{
				this.Builder.ShowGroup(11);
				this.Builder.ShowGroup(12);
			}
			// The button panel follows the same cumulative pattern with groups 21 and 22.
			if (this.ButtonPanel.GetSetting().ValueIntNoScaleNativeUnit == 1)
			{
				this.Builder.ShowGroup(21);
			}
			else if (this.ButtonPanel.GetSetting().ValueIntNoScaleNativeUnit == 2)
			{
				this.Builder.ShowGroup(21);
				this.Builder.ShowGroup(22);
			}
			// Group 201 must be hidden before the ForEach below, because HandleSettingFlag can
			// only show it. The net result is that group 201 is visible when at least one
			// BoostSettings entry equals 175.
			this.Builder.HideGroup(201);
			this.Options.OwnerForm.BoostSettings.ForEach(new Action<ECUSetting>(this.HandleSettingFlag));
			// Group 100 depends on the handler's isPRO flag rather than on any setting value, so
			// it is set explicitly both ways.
			if (this.Options.OwnerForm.SettingsHandler.isPRO)
			{
				this.Builder.ShowGroup(100);
			}
			else
			{
				this.Builder.HideGroup(100);
			}
			// The layout is recomputed once, after all show and hide calls, rather than after each
			// call.
			this.Builder.Relayout();
		}

		/// <summary>
		/// Called once per BoostSettings entry by ApplyVisibility. It never hides, so a
		/// non-matching entry does not undo an earlier match.
		/// </summary>
		internal void HandleSettingFlag(ECUSetting setting)
		{
			if (setting.ValueIntNoScaleNativeUnit == 175)
			{
				this.Builder.ShowGroup(201);
			}
		}

		/// <summary>
		/// Attaches this state's LoadedHandler delegate to the setting, so later changes to that
		/// setting invoke it.
		/// </summary>
		internal void SubscribeSettingChanged(ECUSetting setting)
		{
			setting.SettingChanged += this.LoadedHandler;
		}
	}

	/// <summary>
	/// Holds the layout and the four combos that BoostNodeState.BuildCommonPanel creates.
	/// UpdateComboState reads these combos to decide which of groups 10, 20, 333 and 334 are shown.
	/// </summary>
	private sealed class ComboVisibilityHandler
	{
		public SettingsLayout Builder;

		public SettingComboBox2 ModeSetting;

		public SettingComboBox2 PrimarySetting;

		public SettingComboBox2 SecondarySetting;

		public SettingComboBox2 FlagSetting;

		/// <summary>
		/// Used only to reach the form's SettingsHandler, through Owner.Owner.
		/// </summary>
		public BoostNodeState Owner;

		/// <summary>
		/// ModeSetting gates everything else. With mode 0 all four groups stay hidden whatever the
		/// other combos hold. For example, mode 1, primary 1, secondary 0 and flag 1 shows groups
		/// 10 and 20, while 333 and 334 stay hidden.
		/// </summary>
		internal void UpdateComboState(object sender, EventArgs args)
		{
			if (this.Owner.Owner.SettingsHandler.IsLoading)
			{
				return;
			}
			this.Builder.HideGroup(10);
			this.Builder.HideGroup(20);
			this.Builder.HideGroup(333);
			this.Builder.HideGroup(334);
			if (this.ModeSetting.GetSetting().ValueIntNoScaleNativeUnit != 0)
			{
				this.Builder.ShowGroup(10);
				if (this.PrimarySetting.GetSetting().ValueIntNoScaleNativeUnit != 0)
				{
					this.Builder.ShowGroup(20);
				}
				else
				{
					this.Builder.HideGroup(20);
				}
				if (this.SecondarySetting.GetSetting().ValueIntNoScaleNativeUnit != 0)
				{
					this.Builder.ShowGroup(333);
				}
				// The flag test is inverted compared with the others. Flag values 0 and 2 show
				// group 334, and only 1 hides it.
				if (this.FlagSetting.GetSetting().ValueIntNoScaleNativeUnit != 1)
				{
					this.Builder.ShowGroup(334);
				}
			}
			this.Builder.Relayout();
		}
	}

	/// <summary>
	/// Per-cell state. RowIndex and ColumnIndex are formatted into setting keys, so every cell
	/// reads and writes its own set of settings in SettingsHandler.
	/// </summary>
	private sealed class PairNodeState
	{
		public SettingsForm2 Owner;

		public int RowIndex;

		public int ColumnIndex;

		public DataPanel Container;

		public string Prefix;

		/// <summary>
		/// Adds a suffix to the given text. If the cell's text setting is non-empty, that text is
		/// appended between two looked-up delimiter strings. Otherwise the page setting's integer
		/// is turned into a name by PageCatalog.rpi, and that name is appended the same way. If
		/// both are empty, the text is returned unchanged, so the text setting takes priority over
		/// the page name.
		/// </summary>
		internal string BuildDescription(string text)
		{
			// The key comes from a format string filled with RowIndex and ColumnIndex, so two
			// cells never share this setting unless their indices match.
			if (this.Owner.SettingsHandler[string.Format(StringLookup.GetString(-766247266), this.RowIndex, this.ColumnIndex)].ValueString != string.Empty)
			{
				text = text + StringLookup.GetString(-765987775) + this.Owner.SettingsHandler[string.Format(StringLookup.GetString(-766247266), this.RowIndex, this.ColumnIndex)].ValueString + StringLookup.GetString(-766025061);
			}
			else
			{
				string pageName = this.Owner.PageCatalog.rpi(this.Owner.SettingsHandler[string.Format(StringLookup.GetString(-766247246), this.RowIndex, this.ColumnIndex)].ValueIntNoScaleNativeUnit);
				// An empty name from rpi means no suffix is added, not an empty pair of
				// delimiters.
				if (pageName != string.Empty)
				{
					text = text + StringLookup.GetString(-765987775) + pageName + StringLookup.GetString(-766025061);
				}
			}
			return text;
		}

		/// <summary>
		/// Each call starts again from Prefix, so repeated calls replace the container's name
		/// rather than appending to it again.
		/// </summary>
		internal void ShowHelpText(object sender, EventArgs args)
		{
			this.Container.Rename(this.BuildDescription(this.Prefix));
		}

		/// <summary>
		/// Builds three groups of per-cell controls on the container. Every binding key is
		/// formatted with the cell's RowIndex and ColumnIndex. The DialogContext2 object keeps the
		/// layout and the mode combo so that its OnLoadedChanged handler can adjust the panel
		/// later.
		/// </summary>
		internal void OpenParameterDialog(object sender, EventArgs args)
		{
			SettingsForm2.DialogContext2 dialog = new SettingsForm2.DialogContext2();
			dialog.Owner = this;
			dialog.Writer = new SettingsLayout(this.Container);
			dialog.Writer.AddGroup(this.Prefix + StringLookup.GetString(-766248522), false, false);
			SettingTextBox textBox = new SettingTextBox();
			textBox.BindSetting(this.Owner.SettingsHandler[string.Format(StringLookup.GetString(-766247266), this.RowIndex, this.ColumnIndex)]);
			dialog.Writer.CreateOneLineControl(textBox, StringLookup.GetString(-766071907), string.Empty, 1, Array.Empty<Control>());
			SettingComboBox2 pageCombo = new SettingComboBox2();
			// Entries of page kind 3 are added before BindSetting, in the same fill-then-bind
			// order used for every combo in these builders.
			this.Owner.AddPageEntries(pageCombo, (PageKind)3);
			pageCombo.BindSetting(this.Owner.SettingsHandler[string.Format(StringLookup.GetString(-766247246), this.RowIndex, this.ColumnIndex)]);
			dialog.Writer.CreateOneLineControl(pageCombo, StringLookup.GetString(-766301285), string.Empty, 1, Array.Empty<Control>());
			this.Owner.AddControlButton(pageCombo, this.Container, dialog.Writer, 1);
			SettingComboBox2 optionCombo = new SettingComboBox2();
			optionCombo.AddItem(StringLookup.GetString(-766248146), 0, (ParameterSlot)null);
			optionCombo.AddItem(StringLookup.GetString(-766247988), 1, (ParameterSlot)null);
			optionCombo.BindSetting(this.Owner.SettingsHandler[string.Format(StringLookup.GetString(-766247083), this.RowIndex, this.ColumnIndex)]);
			dialog.Writer.CreateOneLineControl(optionCombo, StringLookup.GetString(-766247159), string.Empty, 1, Array.Empty<Control>());
			dialog.Writer.AddGroup(StringLookup.GetString(-766247958), false, false);
			dialog.ModeSetting = new SettingComboBox2();
			dialog.ModeSetting.AddItem(StringLookup.GetString(-766247144), 0, (ParameterSlot)null);
			dialog.ModeSetting.AddItem(StringLookup.GetString(-766247130), 1, (ParameterSlot)null);
			// The mode item values are 0, 1 and 10. They are not consecutive, so code that
			// compares the stored value must use these numbers, not combo indices.
			dialog.ModeSetting.AddItem(StringLookup.GetString(-766246973), 10, (ParameterSlot)null);
			dialog.ModeSetting.BindSetting(this.Owner.SettingsHandler[string.Format(StringLookup.GetString(-766246935), this.RowIndex, this.ColumnIndex)]);
			dialog.Writer.CreateOneLineControl(dialog.ModeSetting, StringLookup.GetString(-766248163), string.Empty, 1, Array.Empty<Control>());
			SettingComboBox2 stateCombo = new SettingComboBox2();
			stateCombo.AddItem(StringLookup.GetString(-766248315), 0, (ParameterSlot)null);
			stateCombo.AddItem(StringLookup.GetString(-766248274), 1, (ParameterSlot)null);
			stateCombo.BindSetting(this.Owner.SettingsHandler[string.Format(StringLookup.GetString(-766247031), this.RowIndex, this.ColumnIndex)]);
			// The rows from here on carry ids 500 and 501 instead of 1, so they can be shown or
			// hidden as separate blocks.
			dialog.Writer.CreateOneLineControl(stateCombo, StringLookup.GetString(-766248124), string.Empty, 500, Array.Empty<Control>());
			dialog.Writer.AddGroup(StringLookup.GetString(-766247643), false, false);
			EcuSettingInput firstInput = new EcuSettingInput();
			firstInput.Bind(this.Owner.SettingsHandler[string.Format(StringLookup.GetString(-766247006), this.RowIndex, this.ColumnIndex)]);
			dialog.Writer.CreateOneLineControl(firstInput, StringLookup.GetString(-766247548), StringLookup.GetString(-766205634), 501, Array.Empty<Control>());
			EcuSettingInput secondInput = new EcuSettingInput();
			secondInput.Bind(this.Owner.SettingsHandler[string.Format(StringLookup.GetString(-766263227), this.RowIndex, this.ColumnIndex)]);
			dialog.Writer.CreateOneLineControl(secondInput, StringLookup.GetString(-766247340), StringLookup.GetString(-766205634), 501, Array.Empty<Control>());
			// One delegate instance is attached to the mode setting's load event, to the combo's
			// commit event and to LoadingCompleted. It is then invoked directly, so the initial
			// visibility matches the values already loaded before the panel existed.
			EventHandler eventHandler = new EventHandler(dialog.OnLoadedChanged);
			dialog.ModeSetting.GetSetting().SettingLoaded += eventHandler;
			dialog.ModeSetting.AddSelectionCommitted(eventHandler);
			this.Owner.SettingsHandler.LoadingCompleted += eventHandler;
			eventHandler(this.Owner, EventArgs.Empty);
		}
	}

	/// <summary>
	/// Holds the container and owner for OpenGroupDialog. The dialog's GroupDialogContext keeps the
	/// layout and both selectors for its OnModeChanged handler.
	/// </summary>
	private sealed class ModeHost2
	{
		public DataPanel Container;

		public SettingsForm2 Owner;

		internal void OpenGroupDialog(object sender, EventArgs args)
		{
			SettingsForm2.GroupDialogContext context = new SettingsForm2.GroupDialogContext();
			context.Host = this;
			context.Layout = new SettingsLayout(this.Container);
			context.Layout.AddGroup(StringLookup.GetString(-766417305), false, false);
			context.ModeSelector = new SettingComboBox2();
			context.ModeSelector.AddItem(StringLookup.GetString(-766160180), 0, (ParameterSlot)null);
			context.ModeSelector.AddItem(StringLookup.GetString(-766417384), 1, (ParameterSlot)null);
			context.ModeSelector.AddItem(StringLookup.GetString(-766417355), 2, (ParameterSlot)null);
			context.ModeSelector.BindSetting(this.Owner.SettingsHandler[StringLookup.GetString(-766417153)]);
			// The mode selector is added without a group id, unlike the rows below, which are
			// tagged 9, 10, 11, 98 or 99.
			context.Layout.AddOneLineControl(context.ModeSelector, StringLookup.GetString(-766417255), string.Empty, Array.Empty<Control>());
			context.SubModeSelector = new SettingComboBox2();
			context.SubModeSelector.AddItem(StringLookup.GetString(-766273922), 0, (ParameterSlot)null);
			context.SubModeSelector.AddItem(StringLookup.GetString(-766098867), 1, (ParameterSlot)null);
			context.SubModeSelector.BindSetting(this.Owner.SettingsHandler[StringLookup.GetString(-766417233)]);
			context.Layout.CreateOneLineControl(context.SubModeSelector, StringLookup.GetString(-766417088), string.Empty, 9, Array.Empty<Control>());
			EcuSettingInput input1 = new EcuSettingInput();
			input1.Bind(this.Owner.SettingsHandler[StringLookup.GetString(-766417046)]);
			context.Layout.CreateOneLineControl(input1, StringLookup.GetString(-766417037), StringLookup.GetString(-766417128), 98, Array.Empty<Control>());
			// The table comes from CreateSettingBinding using the same layout, and is tagged 99
			// next to the input tagged 98.
			context.Layout.AddTableControl(this.Owner.CreateSettingBinding(StringLookup.GetString(-766417109), context.Layout), StringLookup.GetString(-766417099), StringLookup.GetString(-766417128), string.Empty, 99);
			EcuSettingInput input2 = new EcuSettingInput();
			input2.Bind(this.Owner.SettingsHandler[StringLookup.GetString(-766416929)]);
			context.Layout.CreateOneLineControl(input2, StringLookup.GetString(-766278829), StringLookup.GetString(-766000775), 10, Array.Empty<Control>());
			EcuSettingInput input3 = new EcuSettingInput();
			input3.Bind(this.Owner.SettingsHandler[StringLookup.GetString(-766416903)]);
			context.Layout.CreateOneLineControl(input3, StringLookup.GetString(-766257354), string.Empty, 10, Array.Empty<Control>());
			EcuSettingInput input4 = new EcuSettingInput();
			input4.Bind(this.Owner.SettingsHandler[StringLookup.GetString(-766417021)]);
			context.Layout.CreateOneLineControl(input4, StringLookup.GetString(-766278873), StringLookup.GetString(-766119691), 9, Array.Empty<Control>());
			EcuSettingInput input5 = new EcuSettingInput();
			input5.Bind(this.Owner.SettingsHandler[StringLookup.GetString(-766416979)]);
			context.Layout.CreateOneLineControl(input5, StringLookup.GetString(-766416823), StringLookup.GetString(-766119773), 9, Array.Empty<Control>());
			EcuSettingInput input6 = new EcuSettingInput();
			input6.Bind(this.Owner.SettingsHandler[StringLookup.GetString(-766416807)]);
			context.Layout.CreateOneLineControl(input6, StringLookup.GetString(-766416797), StringLookup.GetString(-766416892), 11, Array.Empty<Control>());
			EcuSettingInput input7 = new EcuSettingInput();
			input7.Bind(this.Owner.SettingsHandler[StringLookup.GetString(-766416840)]);
			context.Layout.CreateOneLineControl(input7, StringLookup.GetString(-766416701), StringLookup.GetString(-766416667), 11, Array.Empty<Control>());
			SettingComboBox2 combo = new SettingComboBox2();
			combo.AddItem(StringLookup.GetString(-766160180), 0, (ParameterSlot)null);
			combo.AddItem(StringLookup.GetString(-766300574), 1, (ParameterSlot)null);
			combo.BindSetting(this.Owner.SettingsHandler[StringLookup.GetString(-766017013)]);
			context.Layout.CreateOneLineControl(combo, StringLookup.GetString(-766416740), string.Empty, 10, Array.Empty<Control>());
			EventHandler eventHandler = new EventHandler(context.OnModeChanged);
			context.ModeSelector.AddSelectionCommitted(eventHandler);
			// This subscribes through a SettingsHandler lookup with the same key the mode selector
			// was bound to above. The other selector subscribes through GetSetting instead.
			this.Owner.SettingsHandler[StringLookup.GetString(-766417153)].SettingLoaded += eventHandler;
			context.SubModeSelector.AddSelectionCommitted(eventHandler);
			context.SubModeSelector.GetSetting().SettingLoaded += eventHandler;
			this.Owner.SettingsHandler.LoadingCompleted += eventHandler;
			// The handler is called once directly after wiring, so the first layout reflects
			// current values without waiting for an event.
			eventHandler(this.Owner, EventArgs.Empty);
		}
	}

	private sealed class KeyRemovalHandler
	{
		public bool Enabled;

		public Keys Key;

		public ShortcutHost Host;

		/// <summary>
		/// The key is removed before UpdateAll, so the refresh runs against the bindings without
		/// this key.
		/// </summary>
		internal void RemoveKeyAndRefresh(object sender, EventArgs args)
		{
			this.Host.Owner.hotkeyBindings.Remove(this.Key);
			this.Host.Owner.UpdateAll();
		}
	}

	private sealed class ConditionalItemHandler
	{
		public SettingsLayout Builder;

		public SettingComboBox2 Setting;

		public SettingDialogLauncher Host;

		/// <summary>
		/// Group 1001 is shown only for the two values 114 and 115. It is reset to hidden first, so
		/// every other value leaves it hidden.
		/// </summary>
		internal void UpdateItemState(object sender, EventArgs args)
		{
			if (this.Host.Owner.SettingsHandler.IsLoading)
			{
				return;
			}
			this.Builder.HideGroup(1001);
			if (this.Setting.GetSetting().ValueIntNoScaleNativeUnit == 114 || this.Setting.GetSetting().ValueIntNoScaleNativeUnit == 115)
			{
				this.Builder.ShowGroup(1001);
			}
			this.Builder.Relayout();
		}
	}

	private sealed class ItemVisibilityHandler
	{
		public SettingsLayout Builder;

		public SettingComboBox2 Setting;

		public AuxSettingContext Host;

		/// <summary>
		/// The reverse of a usual toggle: group 100 is visible only when the setting is 0, and any
		/// non-zero value hides it.
		/// </summary>
		internal void UpdateTitle(object sender, EventArgs args)
		{
			if (this.Host.Owner.SettingsHandler.IsLoading)
			{
				return;
			}
			this.Builder.HideGroup(100);
			if (this.Setting.GetSetting().ValueIntNoScaleNativeUnit == 0)
			{
				this.Builder.ShowGroup(100);
			}
			this.Builder.Relayout();
		}
	}

	private sealed class BoostNodeState
	{
		public DataPanel Container;

		public SettingsForm2 Owner;

		/// <summary>
		/// Builds the panel that ComboVisibilityHandler drives. Rows are tagged 10, 20, 333 or 334,
		/// the same ids that UpdateComboState hides and shows. For example, inputs 13 to 15 and the
		/// third and fourth tables, all tagged 333, appear only when the mode is non-zero and the
		/// secondary combo is non-zero.
		/// </summary>
		internal void BuildCommonPanel(object sender, EventArgs args)
		{
			SettingsForm2.ComboVisibilityHandler handler = new SettingsForm2.ComboVisibilityHandler();
			handler.Owner = this;
			handler.Builder = new SettingsLayout(this.Container);
			handler.Builder.AddGroup(StringLookup.GetString(-766279382), false, false);
			handler.ModeSetting = new SettingComboBox2();
			handler.ModeSetting.AddItem(StringLookup.GetString(-766301270), 0, (ParameterSlot)null);
			handler.ModeSetting.AddItem(StringLookup.GetString(-766300574), 1, (ParameterSlot)null);
			handler.ModeSetting.AddItem(StringLookup.GetString(-766279223), 2, (ParameterSlot)null);
			handler.ModeSetting.BindSetting(this.Owner.SettingsHandler[StringLookup.GetString(-766279287)]);
			// The mode combo is not tagged with any id that UpdateComboState hides, so it stays
			// reachable to turn the rest back on.
			handler.Builder.AddOneLineControl(handler.ModeSetting, StringLookup.GetString(-766279276), string.Empty, Array.Empty<Control>());
			SettingComboBox2 combo1 = new SettingComboBox2();
			combo1.AddItem(StringLookup.GetString(-766279240), 0, (ParameterSlot)null);
			combo1.AddItem(StringLookup.GetString(-766279094), 1, (ParameterSlot)null);
			combo1.AddItem(StringLookup.GetString(-766279078), 2, (ParameterSlot)null);
			combo1.BindSetting(this.Owner.SettingsHandler[StringLookup.GetString(-766279060)]);
			handler.Builder.CreateOneLineControl(combo1, StringLookup.GetString(-766279050), string.Empty, 10, Array.Empty<Control>());
			EcuSettingInput input1 = new EcuSettingInput();
			input1.Bind(this.Owner.SettingsHandler[StringLookup.GetString(-766279144)]);
			handler.Builder.CreateOneLineControl(input1, StringLookup.GetString(-766279131), string.Empty, 10, Array.Empty<Control>());
			EcuSettingInput input2 = new EcuSettingInput();
			input2.Bind(this.Owner.SettingsHandler[StringLookup.GetString(-766279116)]);
			handler.Builder.CreateOneLineControl(input2, StringLookup.GetString(-766278956), StringLookup.GetString(-766119699), 10, Array.Empty<Control>());
			handler.Builder.AddGroup(StringLookup.GetString(-766278927), false, false);
			EcuSettingInput input3 = new EcuSettingInput();
			input3.Bind(this.Owner.SettingsHandler[StringLookup.GetString(-766278997)]);
			handler.Builder.CreateOneLineControl(input3, StringLookup.GetString(-766257890), StringLookup.GetString(-766000775), 10, Array.Empty<Control>());
			EcuSettingInput input4 = new EcuSettingInput();
			input4.Bind(this.Owner.SettingsHandler[StringLookup.GetString(-766278985)]);
			handler.Builder.CreateOneLineControl(input4, StringLookup.GetString(-766278829), StringLookup.GetString(-766000775), 10, Array.Empty<Control>());
			EcuSettingInput input5 = new EcuSettingInput();
			input5.Bind(this.Owner.SettingsHandler[StringLookup.GetString(-766278815)]);
			handler.Builder.CreateOneLineControl(input5, StringLookup.GetString(-766278899), StringLookup.GetString(-766119691), 10, Array.Empty<Control>());
			EcuSettingInput input6 = new EcuSettingInput();
			input6.Bind(this.Owner.SettingsHandler[StringLookup.GetString(-766278885)]);
			handler.Builder.CreateOneLineControl(input6, StringLookup.GetString(-766278873), StringLookup.GetString(-766119691), 10, Array.Empty<Control>());
			EcuSettingInput input7 = new EcuSettingInput();
			input7.Bind(this.Owner.SettingsHandler[StringLookup.GetString(-766278859)]);
			handler.Builder.CreateOneLineControl(input7, StringLookup.GetString(-766278699), string.Empty, 10, Array.Empty<Control>());
			SettingComboBox2 combo2 = new SettingComboBox2();
			combo2.AddItem(StringLookup.GetString(-766301270), 0, (ParameterSlot)null);
			combo2.AddItem(StringLookup.GetString(-766300574), 1, (ParameterSlot)null);
			combo2.BindSetting(this.Owner.SettingsHandler[StringLookup.GetString(-766278681)]);
			handler.Builder.CreateOneLineControl(combo2, StringLookup.GetString(-766278759), string.Empty, 10, Array.Empty<Control>());
			// The flag combo itself sits in group 10, while the rows it controls are tagged 334.
			handler.FlagSetting = new SettingComboBox2();
			handler.FlagSetting.AddItem(StringLookup.GetString(-766301270), 0, (ParameterSlot)null);
			handler.FlagSetting.AddItem(StringLookup.GetString(-766278746), 1, (ParameterSlot)null);
			handler.FlagSetting.AddItem(StringLookup.GetString(-766278586), 2, (ParameterSlot)null);
			handler.FlagSetting.BindSetting(this.Owner.SettingsHandler[StringLookup.GetString(-766278559)]);
			handler.Builder.CreateOneLineControl(handler.FlagSetting, StringLookup.GetString(-766278632), string.Empty, 10, Array.Empty<Control>());
			EcuSettingInput input8 = new EcuSettingInput();
			input8.Bind(this.Owner.SettingsHandler[StringLookup.GetString(-766278621)]);
			handler.Builder.CreateOneLineControl(input8, StringLookup.GetString(-766278460), StringLookup.GetString(-766278419), 10, Array.Empty<Control>());
			// Both tables are bound through CreateSettingBinding on the handler's layout and
			// tagged 10, so they follow ModeSetting only.
			SettingsDisplayControl table1 = this.Owner.CreateSettingBinding(StringLookup.GetString(-766114885), handler.Builder);
			handler.Builder.AddTableControl(table1, StringLookup.GetString(-766278510), StringLookup.GetString(-766278493), StringLookup.GetString(-766098938), StringLookup.GetString(-766098914), 10);
			SettingsDisplayControl table2 = this.Owner.CreateSettingBinding(StringLookup.GetString(-766114535), handler.Builder);
			handler.Builder.AddTableControl(table2, StringLookup.GetString(-766278465), StringLookup.GetString(-766119773), StringLookup.GetString(-766098938), StringLookup.GetString(-766098914), 10);
			handler.Builder.AddGroup(StringLookup.GetString(-766278334), false, false);
			handler.PrimarySetting = new SettingComboBox2();
			handler.PrimarySetting.AddItem(StringLookup.GetString(-766301270), 0, (ParameterSlot)null);
			handler.PrimarySetting.AddItem(StringLookup.GetString(-766300574), 1, (ParameterSlot)null);
			handler.PrimarySetting.BindSetting(this.Owner.SettingsHandler[StringLookup.GetString(-766278274)]);
			// The primary combo is tagged 10, not 20. Setting the mode to 0 therefore hides both
			// the combo and the group-20 rows it controls.
			handler.Builder.CreateOneLineControl(handler.PrimarySetting, StringLookup.GetString(-766279276), string.Empty, 10, Array.Empty<Control>());
			EcuSettingInput input9 = new EcuSettingInput();
			input9.Bind(this.Owner.SettingsHandler[StringLookup.GetString(-766278369)]);
			handler.Builder.CreateOneLineControl(input9, StringLookup.GetString(-766279131), string.Empty, 20, Array.Empty<Control>());
			EcuSettingInput input10 = new EcuSettingInput();
			input10.Bind(this.Owner.SettingsHandler[StringLookup.GetString(-766278350)]);
			handler.Builder.CreateOneLineControl(input10, StringLookup.GetString(-766257890), StringLookup.GetString(-766000775), 20, Array.Empty<Control>());
			EcuSettingInput input11 = new EcuSettingInput();
			input11.Bind(this.Owner.SettingsHandler[StringLookup.GetString(-766278188)]);
			handler.Builder.CreateOneLineControl(input11, StringLookup.GetString(-766278154), string.Empty, 20, Array.Empty<Control>());
			EcuSettingInput input12 = new EcuSettingInput();
			input12.Bind(this.Owner.SettingsHandler[StringLookup.GetString(-766278268)]);
			handler.Builder.CreateOneLineControl(input12, StringLookup.GetString(-766257286), StringLookup.GetString(-766119773), 20, Array.Empty<Control>());
			handler.Builder.AddGroup(StringLookup.GetString(-766278234), false, false);
			handler.SecondarySetting = new SettingComboBox2();
			handler.SecondarySetting.AddItem(StringLookup.GetString(-766301270), 0, (ParameterSlot)null);
			handler.SecondarySetting.AddItem(StringLookup.GetString(-766300574), 1, (ParameterSlot)null);
			handler.SecondarySetting.BindSetting(this.Owner.SettingsHandler[StringLookup.GetString(-766278072)]);
			handler.Builder.CreateOneLineControl(handler.SecondarySetting, StringLookup.GetString(-766278040), string.Empty, 10, Array.Empty<Control>());
			EcuSettingInput input13 = new EcuSettingInput();
			input13.Bind(this.Owner.SettingsHandler[StringLookup.GetString(-766278019)]);
			handler.Builder.CreateOneLineControl(input13, StringLookup.GetString(-766278117), StringLookup.GetString(-766296420), 333, Array.Empty<Control>());
			EcuSettingInput input14 = new EcuSettingInput();
			input14.Bind(this.Owner.SettingsHandler[StringLookup.GetString(-766278097)]);
			handler.Builder.CreateOneLineControl(input14, StringLookup.GetString(-766277952), StringLookup.GetString(-766000775), 333, Array.Empty<Control>());
			EcuSettingInput input15 = new EcuSettingInput();
			input15.Bind(this.Owner.SettingsHandler[StringLookup.GetString(-766277932)]);
			handler.Builder.CreateOneLineControl(input15, StringLookup.GetString(-766277899), StringLookup.GetString(-766000775), 333, Array.Empty<Control>());
			SettingsDisplayControl table3 = this.Owner.CreateSettingBinding(StringLookup.GetString(-766277991), handler.Builder);
			handler.Builder.AddTableControl(table3, StringLookup.GetString(-766277968), StringLookup.GetString(-766277797), StringLookup.GetString(-766098938), StringLookup.GetString(-766098914), 333);
			SettingsDisplayControl table4 = this.Owner.CreateSettingBinding(StringLookup.GetString(-766277801), handler.Builder);
			handler.Builder.AddTableControl(table4, StringLookup.GetString(-766277873), StringLookup.GetString(-766277797), StringLookup.GetString(-766098938), StringLookup.GetString(-766098914), 333);
			handler.Builder.AddGroup(StringLookup.GetString(-766277844), false, false);
			EcuSettingInput input16 = new EcuSettingInput();
			input16.Bind(this.Owner.SettingsHandler[StringLookup.GetString(-766277831)]);
			handler.Builder.CreateOneLineControl(input16, StringLookup.GetString(-766277665), StringLookup.GetString(-766087857), 334, Array.Empty<Control>());
			EcuSettingInput input17 = new EcuSettingInput();
			input17.Bind(this.Owner.SettingsHandler[StringLookup.GetString(-766277637)]);
			handler.Builder.CreateOneLineControl(input17, StringLookup.GetString(-766277743), StringLookup.GetString(-766087857), 334, Array.Empty<Control>());
			EcuSettingInput input18 = new EcuSettingInput();
			input18.Bind(this.Owner.SettingsHandler[StringLookup.GetString(-766277699)]);
			// This input is tagged 10, not 334, so it follows ModeSetting rather than the flag
			// combo, even though it sits under the last group heading.
			handler.Builder.CreateOneLineControl(input18, StringLookup.GetString(-766277561), StringLookup.GetString(-766087857), 10, Array.Empty<Control>());
			// The same delegate is attached to the load and commit events of all four driving
			// combos and to LoadingCompleted. It is then run once to set the initial state.
			EventHandler eventHandler = new EventHandler(handler.UpdateComboState);
			handler.ModeSetting.GetSetting().SettingLoaded += eventHandler;
			handler.ModeSetting.AddSelectionCommitted(eventHandler);
			handler.PrimarySetting.GetSetting().SettingLoaded += eventHandler;
			handler.PrimarySetting.AddSelectionCommitted(eventHandler);
			handler.SecondarySetting.GetSetting().SettingLoaded += eventHandler;
			handler.SecondarySetting.AddSelectionCommitted(eventHandler);
			handler.FlagSetting.GetSetting().SettingLoaded += eventHandler;
			handler.FlagSetting.AddSelectionCommitted(eventHandler);
			this.Owner.SettingsHandler.LoadingCompleted += eventHandler;
			eventHandler(this.Owner, EventArgs.Empty);
		}
	}

	private sealed class ButtonContext
	{
		public Control Anchor;

		public SettingsForm2 Owner;

		public AutoSizeButton Popup;

		public SettingsLayout Layout;

		public int Id;

		/// <summary>
		/// Derives a help-topic key from the anchor's text and passes it to MapHelpTopic. The
		/// replacements and ToLower apply only to the anchor text, not to the prefix, because
		/// method calls bind before the string concatenation. For example, "Idle Speed" becomes
		/// "idle_speed" after the prefix, if it contains none of the looked-up substrings.
		/// </summary>
		internal void SetNameFromText(object sender, EventArgs args)
		{
			string text = StringLookup.GetString(-766248490) + this.Anchor.Text.Replace(' ', '_').Replace(StringLookup.GetString(-766295115), StringLookup.GetString(-766248451)).Replace('(', '_').Replace(StringLookup.GetString(-766025016), string.Empty).Replace(StringLookup.GetString(-766025061), string.Empty).Replace(StringLookup.GetString(-766248568), StringLookup.GetString(-766021639)).ToLower().ToString();
			// This replacement runs on the whole string, prefix included.
			text = text.Replace(StringLookup.GetString(-766248575), StringLookup.GetString(-766248544));
			this.Owner.MapHelpTopic(text);
		}

		internal void PositionPopup(object sender, EventArgs args)
		{
			// Places the popup 16 pixels right of the anchor, level with its top edge.
			// GetControlLocation converts that point relative to the anchor.
			this.Popup.Location = this.Layout.GetControlLocation(new Point(this.Anchor.Right + 16, this.Anchor.Top), this.Anchor);
			this.Popup.BringToFront();
			// The popup shows only when the anchor's group is visible and the setting is present.
			// Anchor.Tag must hold a boxed int, because the unboxing cast throws on null or any
			// other type.
			this.Popup.Visible = this.Layout.IsGroupVisible(this.Id) && this.Owner.IsSettingPresent((int)this.Anchor.Tag);
		}
	}

	private sealed class PdmSecondaryFlagContext
	{
		public DataPanel Container;

		public SettingsForm2 Owner;

		/// <summary>
		/// Passed with every SettingsHandler lookup below, so the same setting names resolve to
		/// this controller's entries.
		/// </summary>
		public ECUSetting.ControllerId Category;

		/// <summary>
		/// Builds an editor where ToggleA's dependent input is tagged 100 and ToggleB's three
		/// inputs are tagged 200. SyncLimitPair is wired to both toggles' load and commit events
		/// and to LoadingCompleted, then run once.
		/// </summary>
		internal void OpenValueEditor(object sender, EventArgs args)
		{
			SettingsForm2.EditorContext editor = new SettingsForm2.EditorContext();
			editor.Source = this;
			editor.PanelBuilder = new SettingsLayout(this.Container);
			editor.PanelBuilder.AddGroup(StringLookup.GetString(-766360627), false, false);
			editor.ToggleA = new SettingComboBox2();
			editor.ToggleA.AddItem(StringLookup.GetString(-766160180), 0, (ParameterSlot)null);
			editor.ToggleA.AddItem(StringLookup.GetString(-766299448), 1, (ParameterSlot)null);
			editor.ToggleA.BindSetting(this.Owner.SettingsHandler[StringLookup.GetString(-766360600), this.Category]);
			editor.PanelBuilder.AddOneLineControl(editor.ToggleA, StringLookup.GetString(-766360690), string.Empty, Array.Empty<Control>());
			EcuSettingInput input1 = new EcuSettingInput();
			input1.Bind(this.Owner.SettingsHandler[StringLookup.GetString(-766360663), this.Category]);
			editor.PanelBuilder.CreateOneLineControl(input1, StringLookup.GetString(-766360512), StringLookup.GetString(-766087857), 100, Array.Empty<Control>());
			editor.ToggleB = new SettingComboBox2();
			editor.ToggleB.AddItem(StringLookup.GetString(-766160180), 0, (ParameterSlot)null);
			editor.ToggleB.AddItem(StringLookup.GetString(-766299448), 1, (ParameterSlot)null);
			editor.ToggleB.BindSetting(this.Owner.SettingsHandler[StringLookup.GetString(-766360471), this.Category]);
			editor.PanelBuilder.AddOneLineControl(editor.ToggleB, StringLookup.GetString(-766360563), string.Empty, Array.Empty<Control>());
			EcuSettingInput input2 = new EcuSettingInput();
			input2.Bind(this.Owner.SettingsHandler[StringLookup.GetString(-766360553), this.Category]);
			editor.PanelBuilder.CreateOneLineControl(input2, StringLookup.GetString(-766360372), StringLookup.GetString(-766087857), 200, Array.Empty<Control>());
			EcuSettingInput input3 = new EcuSettingInput();
			input3.Bind(this.Owner.SettingsHandler[StringLookup.GetString(-766360362), this.Category]);
			editor.PanelBuilder.CreateOneLineControl(input3, StringLookup.GetString(-766360438), StringLookup.GetString(-766087857), 200, Array.Empty<Control>());
			EcuSettingInput input4 = new EcuSettingInput();
			input4.Bind(this.Owner.SettingsHandler[StringLookup.GetString(-766360429), this.Category]);
			editor.PanelBuilder.CreateOneLineControl(input4, StringLookup.GetString(-766360242), StringLookup.GetString(-766119773), 200, Array.Empty<Control>());
			EventHandler eventHandler = new EventHandler(editor.SyncLimitPair);
			editor.ToggleA.GetSetting().SettingLoaded += eventHandler;
			editor.ToggleA.AddSelectionCommitted(eventHandler);
			editor.ToggleB.GetSetting().SettingLoaded += eventHandler;
			editor.ToggleB.AddSelectionCommitted(eventHandler);
			this.Owner.SettingsHandler.LoadingCompleted += eventHandler;
			eventHandler(this.Owner, EventArgs.Empty);
		}
	}

	private sealed class ConfigPageContext
	{
		public SettingsForm2 Owner;

		public SettingsLayout Builder;

		/// <summary>
		/// The same setting drives two thresholds. At 0, group 20 is hidden and the three realtime
		/// entries get uue(false). At 1, group 20 stays hidden but the entries get uue(true). At 2
		/// or above, group 20 is shown as well.
		/// </summary>
		internal void RefreshFlagStates(object sender, EventArgs args)
		{
			if (this.Owner.SettingsHandler.IsLoading)
			{
				return;
			}
			if (this.Owner.SettingsHandler[StringLookup.GetString(-766373654)].ValueIntNoScaleNativeUnit >= 2)
			{
				this.Builder.ShowGroup(20);
			}
			else
			{
				this.Builder.HideGroup(20);
			}
			bool enabled = this.Owner.SettingsHandler[StringLookup.GetString(-766373654)].ValueIntNoScaleNativeUnit >= 1;
			this.Owner.RealtimeData[StringLookup.GetString(-766480402)].uue(enabled);
			this.Owner.RealtimeData[StringLookup.GetString(-766480395)].uue(enabled);
			this.Owner.RealtimeData[StringLookup.GetString(-766480470)].uue(enabled);
			this.Builder.Relayout();
		}
	}

	private sealed class CompletionHandler
	{
		public SettingsLayout Builder;

		public DiagnosticNodeState Host;

		/// <summary>
		/// Only recomputes the layout, and skips that while a load is in progress.
		/// </summary>
		internal void CompleteLoading(object sender, EventArgs args)
		{
			if (this.Host.Owner.SettingsHandler.IsLoading)
			{
				return;
			}
			this.Builder.Relayout();
		}
	}

	private sealed class RangeFillHandler
	{
		public SettingComboBox2 Mode;

		public SettingsLayout Builder;

		public SettingComboBox2 MaxSetting;

		public RangeHost Host;

		/// <summary>
		/// Mode 1 hides group 12, and every other value shows it. Groups 1000 to 1000 plus the
		/// maximum are then shown and the rest up to 1010 hidden. For example, a maximum of 3 shows
		/// 1000 to 1003 and hides 1004 to 1010.
		/// </summary>
		internal void FillRangeItems(object sender, EventArgs args)
		{
			if (this.Host.Owner.SettingsHandler.IsLoading)
			{
				return;
			}
			if (this.Mode.GetSetting().ValueIntNoScaleNativeUnit == 1)
			{
				this.Builder.HideGroup(12);
			}
			else
			{
				this.Builder.ShowGroup(12);
			}
			int index = 0;
			// The maximum is read again on each pass of the loop. A negative value skips this
			// loop, so all of 1000 to 1010 are hidden. A value of 11 or more shows groups past
			// 1010, and the second loop does nothing.
			while (index <= this.MaxSetting.GetSetting().ValueIntNoScaleNativeUnit)
			{
				this.Builder.ShowGroup(1000 + index);
				index++;
			}
			while (index < 11)
			{
				this.Builder.HideGroup(1000 + index);
				index++;
			}
			this.Builder.Relayout();
		}
	}

	private sealed partial class LayoutContext
	{
		/// <summary>
		/// The form whose settings the layout's controls are bound to.
		/// </summary>
		public SettingsForm2 Form;

		public SettingsLayout Builder;
	}
}
