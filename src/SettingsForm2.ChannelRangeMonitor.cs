/*
 * Private helper classes nested in SettingsForm2 carry the state that event handlers need once
 * they are attached to settings controls. The builder methods create a SettingsLayout on a page,
 * add groups and rows, and bind combo boxes, text boxes and inputs to entries looked up in
 * Form.SettingsHandler by a key string, often with a channel index and a controller target. Each
 * builder then attaches one EventHandler to the relevant SettingLoaded, selection-committed and
 * LoadingCompleted events, and calls it once directly so the page reflects current values right
 * away. The other classes react to changes: they show or hide layout groups, relink scales to
 * realtime data, refresh a status label, match list entries, or move script data to and from the
 * controller. Several of these handlers do nothing while SettingsHandler.IsLoading is true.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using FenleLin.ECUCom;

public sealed partial class SettingsForm2 : Form
{
	private sealed partial class CurveEditorContext
	{
		/// <summary>
		/// Builds the general page on Context. The GeneralPage object gets this instance as
		/// LoadState and keeps the switch, so its OnShiftLightChanged handler can reach the same
		/// form and controls later.
		/// </summary>
		internal void BuildGeneralPage(object e, EventArgs p)
		{
			GeneralPage generalPage = new GeneralPage();
			generalPage.LoadState = this;
			generalPage.PageBuilder = new SettingsLayout(Context);
			// The group is added before any row, so the rows that follow are placed under it.
			generalPage.PageBuilder.AddGroup(StringLookup.GetString(-766258045), false, false);
			generalPage.Switch = new SettingComboBox2();
			// The integers 0, 1 and 2 are the values stored in the bound setting when an entry is
			// picked; the visible text comes from the lookup.
			generalPage.Switch.AddItem(StringLookup.GetString(-766301270), 0, (ParameterSlot)null);
			generalPage.Switch.AddItem(StringLookup.GetString(-766300574), 1, (ParameterSlot)null);
			generalPage.Switch.AddItem(StringLookup.GetString(-766300545), 2, (ParameterSlot)null);
			generalPage.Switch.BindSetting(Form.SettingsHandler[StringLookup.GetString(-766257985)]);
			generalPage.PageBuilder.AddOneLineControl(generalPage.Switch, StringLookup.GetString(-766257825), string.Empty);
			EcuSettingInput input1 = new EcuSettingInput();
			input1.Bind(Form.SettingsHandler[StringLookup.GetString(-766257795)]);
			// Unlike AddOneLineControl, CreateOneLineControl takes a trailing integer. Here input1
			// and input2 share 10, while inputs 3 to 7 each get their own value from 102 to 106.
			generalPage.PageBuilder.CreateOneLineControl(input1, StringLookup.GetString(-766257890), StringLookup.GetString(-766000775), 10);
			EcuSettingInput input2 = new EcuSettingInput();
			input2.Bind(Form.SettingsHandler[StringLookup.GetString(-766257876)]);
			generalPage.PageBuilder.CreateOneLineControl(input2, StringLookup.GetString(-766257715), StringLookup.GetString(-766087857), 10);
			EcuSettingInput input3 = new EcuSettingInput();
			input3.Bind(Form.SettingsHandler[StringLookup.GetString(-766257688)]);
			generalPage.PageBuilder.CreateOneLineControl(input3, StringLookup.GetString(-766257674), string.Empty, 102);
			EcuSettingInput input4 = new EcuSettingInput();
			input4.Bind(Form.SettingsHandler[StringLookup.GetString(-766257765)]);
			generalPage.PageBuilder.CreateOneLineControl(input4, StringLookup.GetString(-766257735), string.Empty, 103);
			EcuSettingInput input5 = new EcuSettingInput();
			input5.Bind(Form.SettingsHandler[StringLookup.GetString(-766257586)]);
			generalPage.PageBuilder.CreateOneLineControl(input5, StringLookup.GetString(-766257556), string.Empty, 104);
			EcuSettingInput input6 = new EcuSettingInput();
			input6.Bind(Form.SettingsHandler[StringLookup.GetString(-766257551)]);
			generalPage.PageBuilder.CreateOneLineControl(input6, StringLookup.GetString(-766257633), string.Empty, 105);
			EcuSettingInput input7 = new EcuSettingInput();
			input7.Bind(Form.SettingsHandler[StringLookup.GetString(-766257628)]);
			generalPage.PageBuilder.CreateOneLineControl(input7, StringLookup.GetString(-766257470), string.Empty, 106);
			// One delegate instance is reused for every subscription below, so the same handler
			// runs whichever source fires.
			EventHandler eventHandler = new EventHandler(generalPage.OnShiftLightChanged);
			// This subscribes to a setting other than the one bound to the switch, so changes to
			// that other setting also rerun the handler.
			Form.SettingsHandler[StringLookup.GetString(-766261402)].SettingChanged += eventHandler;
			generalPage.Switch.GetSetting().SettingLoaded += eventHandler;
			generalPage.Switch.AddSelectionCommitted(eventHandler);
			Form.SettingsHandler.LoadingCompleted += eventHandler;
			// A direct call applies the current state at once instead of waiting for the first
			// event. Form is passed as the sender.
			eventHandler(Form, EventArgs.Empty);
		}
	}

	/// <summary>
	/// Builds and names the page for one channel. Setting keys are made by joining a looked-up
	/// prefix, Index and sometimes a suffix, and are resolved against Target, so channels and
	/// controllers with the same keys stay separate.
	/// </summary>
	private sealed class ChannelPanelBuilder2
	{
		public DataPanel Page;

		public SettingsForm2 Form;

		public int Index;

		public ECUSetting.ControllerId Target;

		/// <summary>
		/// Renames the page from BuildSettingLabel(Index, Target), so the title follows the current
		/// label for this channel and target.
		/// </summary>
		internal void UpdateChannelValue(object e, EventArgs p)
		{
			Page.Rename(Form.BuildSettingLabel(Index, Target));
		}

		internal void BuildChannelPanel(object e, EventArgs p)
		{
			// ChannelPage keeps references to the primary, secondary and tertiary combo boxes, so
			// its UpdateOutputs handler can read their values.
			ChannelPage channelPage = new ChannelPage();
			channelPage.Source = this;
			channelPage.Grid = new SettingsLayout(Page);
			// Index is placed between two looked-up strings. For Index 2 the title is prefix + "2"
			// + suffix.
			channelPage.Grid.AddGroup(StringLookup.GetString(-766350401) + Index + StringLookup.GetString(-766252661), false, false);
			SettingTextBox nameBox = new SettingTextBox();
			nameBox.BindSetting(Form.SettingsHandler[StringLookup.GetString(-766350260) + Index, Target]);
			channelPage.Grid.AddOneLineControl(nameBox, StringLookup.GetString(-766071907), string.Empty);
			channelPage.PrimarySetting = new SettingComboBox2();
			channelPage.PrimarySetting.AddItem(StringLookup.GetString(-766248086), 0, (ParameterSlot)null);
			// Only the values 0 and 2 are offered for this setting.
			channelPage.PrimarySetting.AddItem(StringLookup.GetString(-766350252), 2, (ParameterSlot)null);
			channelPage.PrimarySetting.BindSetting(Form.SettingsHandler[StringLookup.GetString(-766350233) + Index + StringLookup.GetString(-766350327), Target]);
			channelPage.Grid.CreateOneLineControl(channelPage.PrimarySetting, StringLookup.GetString(-766350330), string.Empty, 0);
			SettingComboBox2 modeSelector = new SettingComboBox2();
			modeSelector.AddItem(StringLookup.GetString(-766160180), 0, (ParameterSlot)null);
			modeSelector.AddItem(StringLookup.GetString(-766350317), 1, (ParameterSlot)null);
			modeSelector.BindSetting(Form.SettingsHandler[StringLookup.GetString(-766350300) + Index, Target]);
			channelPage.Grid.AddOneLineControl(modeSelector, StringLookup.GetString(-766248124), string.Empty);
			SettingComboBox2 typeSelector = new SettingComboBox2();
			typeSelector.AddItem(StringLookup.GetString(-766350133), 0, (ParameterSlot)null);
			typeSelector.AddItem(StringLookup.GetString(-765999974), 1, (ParameterSlot)null);
			typeSelector.AddItem(StringLookup.GetString(-765999980), 2, (ParameterSlot)null);
			typeSelector.AddItem(StringLookup.GetString(-765999967), 3, (ParameterSlot)null);
			typeSelector.BindSetting(Form.SettingsHandler[StringLookup.GetString(-766350233) + Index + StringLookup.GetString(-766276140), Target]);
			channelPage.Grid.CreateOneLineControl(typeSelector, StringLookup.GetString(-766247668), string.Empty, 100);
			channelPage.Grid.AddGroup(StringLookup.GetString(-766350114), false, false);
			SettingComboBox2 firstChannelSelector = new SettingComboBox2();
			// Each of the three selectors is filled with the same choice list by Form.FillChoices
			// before it is bound. This follows the fill-then-bind order used for every combo box
			// in this file.
			Form.FillChoices(firstChannelSelector);
			firstChannelSelector.BindSetting(Form.SettingsHandler[StringLookup.GetString(-766350085) + Index, Target]);
			channelPage.Grid.CreateOneLineControl(firstChannelSelector, StringLookup.GetString(-766301285), string.Empty, 50);
			SettingComboBox2 secondChannelSelector = new SettingComboBox2();
			Form.FillChoices(secondChannelSelector);
			secondChannelSelector.BindSetting(Form.SettingsHandler[StringLookup.GetString(-766350205) + Index, Target]);
			channelPage.Grid.CreateOneLineControl(secondChannelSelector, StringLookup.GetString(-766248323), string.Empty, 51);
			SettingComboBox2 thirdChannelSelector = new SettingComboBox2();
			Form.FillChoices(thirdChannelSelector);
			thirdChannelSelector.BindSetting(Form.SettingsHandler[StringLookup.GetString(-766350164) + Index, Target]);
			channelPage.Grid.CreateOneLineControl(thirdChannelSelector, StringLookup.GetString(-766350155), string.Empty, 52);
			channelPage.SecondarySetting = new SettingComboBox2();
			channelPage.SecondarySetting.AddItem(StringLookup.GetString(-766350010), 0, (ParameterSlot)null);
			channelPage.SecondarySetting.AddItem(StringLookup.GetString(-766349964), 1, (ParameterSlot)null);
			channelPage.SecondarySetting.AddItem(StringLookup.GetString(-766350037), 2, (ParameterSlot)null);
			channelPage.SecondarySetting.AddItem(StringLookup.GetString(-766349881), 3, (ParameterSlot)null);
			channelPage.SecondarySetting.AddItem(StringLookup.GetString(-766349922), 4, (ParameterSlot)null);
			channelPage.SecondarySetting.AddItem(StringLookup.GetString(-766349891), 5, (ParameterSlot)null);
			// The value list jumps from 5 to 10, so 6 to 9 are not offered.
			channelPage.SecondarySetting.AddItem(StringLookup.GetString(-766349716), 10, (ParameterSlot)null);
			channelPage.SecondarySetting.AddItem(StringLookup.GetString(-766349813), 11, (ParameterSlot)null);
			channelPage.SecondarySetting.BindSetting(Form.SettingsHandler[StringLookup.GetString(-766349766) + Index, Target]);
			channelPage.Grid.CreateOneLineControl(channelPage.SecondarySetting, StringLookup.GetString(-766248430), string.Empty, 50);
			SettingComboBox2 flagSelector = new SettingComboBox2();
			flagSelector.AddItem(StringLookup.GetString(-766349632), 0, (ParameterSlot)null);
			flagSelector.AddItem(StringLookup.GetString(-766349615), 1, (ParameterSlot)null);
			flagSelector.BindSetting(Form.SettingsHandler[StringLookup.GetString(-766349597) + Index, Target]);
			channelPage.Grid.CreateOneLineControl(flagSelector, StringLookup.GetString(-766248206), string.Empty, 50);
			// The group title reuses the lookup entry already used for the second primary item.
			channelPage.Grid.AddGroup(StringLookup.GetString(-766350252), false, false);
			channelPage.TertiarySetting = new SettingComboBox2();
			channelPage.TertiarySetting.AddItem(StringLookup.GetString(-766052996), 0, (ParameterSlot)null);
			channelPage.TertiarySetting.AddItem(StringLookup.GetString(-766310908), 1, (ParameterSlot)null);
			channelPage.TertiarySetting.AddItem(StringLookup.GetString(-766066032), 2, (ParameterSlot)null);
			channelPage.TertiarySetting.AddItem(StringLookup.GetString(-766065850), 3, (ParameterSlot)null);
			channelPage.TertiarySetting.BindSetting(Form.SettingsHandler[StringLookup.GetString(-766350233) + Index + StringLookup.GetString(-766349681), Target]);
			channelPage.Grid.CreateOneLineControl(channelPage.TertiarySetting, StringLookup.GetString(-766301285), string.Empty, 100);
			channelPage.Grid.AddGroup(StringLookup.GetString(-766349680), false, false);
			SettingTextBox labelBox = new SettingTextBox();
			labelBox.BindSetting(Form.SettingsHandler[StringLookup.GetString(-766350233) + Index + StringLookup.GetString(-766349633), Target]);
			channelPage.Grid.CreateOneLineControl(labelBox, StringLookup.GetString(-766349493), string.Empty, 101);
			EcuSettingInput input1 = new EcuSettingInput();
			input1.Bind(Form.SettingsHandler[StringLookup.GetString(-766350233) + Index + StringLookup.GetString(-766349498), Target]);
			channelPage.Grid.CreateOneLineControl(input1, StringLookup.GetString(-766349464), StringLookup.GetString(-766205634), 101);
			EcuSettingInput input2 = new EcuSettingInput();
			input2.Bind(Form.SettingsHandler[StringLookup.GetString(-766350233) + Index + StringLookup.GetString(-766349456), Target]);
			channelPage.Grid.CreateOneLineControl(input2, StringLookup.GetString(-766349567), string.Empty, 101);
			EcuSettingInput input3 = new EcuSettingInput();
			input3.Bind(Form.SettingsHandler[StringLookup.GetString(-766350233) + Index + StringLookup.GetString(-766349528), Target]);
			channelPage.Grid.CreateOneLineControl(input3, StringLookup.GetString(-766349510), StringLookup.GetString(-766205634), 101);
			EcuSettingInput input4 = new EcuSettingInput();
			input4.Bind(Form.SettingsHandler[StringLookup.GetString(-766350233) + Index + StringLookup.GetString(-766349373), Target]);
			channelPage.Grid.CreateOneLineControl(input4, StringLookup.GetString(-766349356), string.Empty, 101);
			// UpdateOutputs runs when any of the three kept combo boxes loads or commits a
			// selection, and again when the whole settings load completes.
			EventHandler eventHandler = new EventHandler(channelPage.UpdateOutputs);
			channelPage.SecondarySetting.GetSetting().SettingLoaded += eventHandler;
			channelPage.SecondarySetting.AddSelectionCommitted(eventHandler);
			channelPage.PrimarySetting.GetSetting().SettingLoaded += eventHandler;
			channelPage.PrimarySetting.AddSelectionCommitted(eventHandler);
			channelPage.TertiarySetting.GetSetting().SettingLoaded += eventHandler;
			channelPage.TertiarySetting.AddSelectionCommitted(eventHandler);
			Form.SettingsHandler.LoadingCompleted += eventHandler;
			eventHandler(Form, EventArgs.Empty);
		}
	}

	/// <summary>
	/// Redraws the layout after a settings change, unless a load is still in progress.
	/// </summary>
	private sealed class ReloadWhenLoaded
	{
		public SettingsLayout Layout;

		public EcuContext3 Context;

		internal void ReloadWhenLoaded2(object e, EventArgs p)
		{
			// While loading, each setting may fire an event. Skipping relayout here avoids
			// redrawing the layout once per setting.
			if (!Context.Owner.SettingsHandler.IsLoading)
			{
				Layout.Relayout();
			}
		}
	}

	/// <summary>
	/// Holds the page and form for the panel built by BuildTriggerPanel, and lets the page title be
	/// refreshed.
	/// </summary>
	private sealed class ModeHost
	{
		public DataPanel Page;

		public SettingsForm2 Form;

		internal void UpdateTriggerValue(object e, EventArgs p)
		{
			// The title always comes from BuildLabelSeriesA with the fixed argument 3.
			Page.Rename(Form.BuildLabelSeriesA(3));
		}

		internal void BuildTriggerPanel(object e, EventArgs p)
		{
			// The ModeSettingsUpdater keeps the layout and mode combo box, and its OnModeLoaded
			// handler is wired below.
			ModeSettingsUpdater updater = new ModeSettingsUpdater();
			updater.Host = this;
			updater.Layout = new SettingsLayout(Page);
			updater.Layout.AddGroup(StringLookup.GetString(-766361970), false, false);
			SettingTextBox nameBox = new SettingTextBox();
			nameBox.BindSetting(Form.SettingsHandler[StringLookup.GetString(-766361961)]);
			updater.Layout.AddOneLineControl(nameBox, StringLookup.GetString(-766071907), string.Empty);
			updater.Setting = new SettingComboBox2();
			updater.Setting.AddItem(StringLookup.GetString(-766362986), 0, (ParameterSlot)null);
			// Item values are not in numeric order. The list order decides the display order, and
			// each value is what gets stored.
			updater.Setting.AddItem(StringLookup.GetString(-766362952), 111, (ParameterSlot)null);
			updater.Setting.AddItem(StringLookup.GetString(-766362809), 113, (ParameterSlot)null);
			updater.Setting.AddItem(StringLookup.GetString(-766362872), 141, (ParameterSlot)null);
			updater.Setting.AddItem(StringLookup.GetString(-766362821), 122, (ParameterSlot)null);
			updater.Setting.AddItem(StringLookup.GetString(-766362681), 112, (ParameterSlot)null);
			updater.Setting.AddItem(StringLookup.GetString(-766362629), 114, (ParameterSlot)null);
			updater.Setting.AddItem(StringLookup.GetString(-766362719), 142, (ParameterSlot)null);
			updater.Setting.AddItem(StringLookup.GetString(-766362519), 121, (ParameterSlot)null);
			updater.Setting.AddItem(StringLookup.GetString(-766361929), 115, (ParameterSlot)null);
			updater.Setting.BindSetting(Form.SettingsHandler[StringLookup.GetString(-766361738)]);
			updater.Layout.CreateOneLineControl(updater.Setting, StringLookup.GetString(-766361836), string.Empty, 10);
			// CreateSettingBinding returns a display control for the given key. It is added as a
			// table row with four captions and the number 10; the second table below uses 1001.
			SettingsDisplayControl firstTable = Form.CreateSettingBinding(StringLookup.GetString(-766091669), updater.Layout);
			updater.Layout.AddTableControl(firstTable, StringLookup.GetString(-766361970), StringLookup.GetString(-766362363), StringLookup.GetString(-766098938), StringLookup.GetString(-766098914), 10);
			updater.Layout.AddGroup(StringLookup.GetString(-766362326), false, false);
			SettingsDisplayControl secondTable = Form.CreateSettingBinding(StringLookup.GetString(-766361807), updater.Layout);
			updater.Layout.AddTableControl(secondTable, StringLookup.GetString(-766361648), StringLookup.GetString(-766362118), StringLookup.GetString(-766098938), StringLookup.GetString(-766098914), 1001);
			EventHandler eventHandler = new EventHandler(updater.OnModeLoaded);
			updater.Setting.GetSetting().SettingLoaded += eventHandler;
			updater.Setting.AddSelectionCommitted(eventHandler);
			Form.SettingsHandler.LoadingCompleted += eventHandler;
			eventHandler(Form, EventArgs.Empty);
		}
	}

	/// <summary>
	/// Shows or hides layout group 1 according to the raw value of the selector's bound setting.
	/// </summary>
	private sealed class ScaleUnitHandler
	{
		public SettingComboBox2 Selector;

		public SettingsLayout Layout;

		public DisplayPageState Context;

		internal void ApplyScaleUnit(object e, EventArgs p)
		{
			if (!Context.Owner.SettingsHandler.IsLoading)
			{
				// Only a raw value of exactly 1 shows the group. Any other value, including 0,
				// hides it.
				if (Selector.GetSetting().ValueIntNoScaleNativeUnit == 1)
				{
					Layout.SetGroupHidden(1, false);
					// Relayout runs in both branches, so the page is rearranged whichever way the
					// group's visibility went.
					Layout.Relayout();
				}
				else
				{
					Layout.SetGroupHidden(1, true);
					Layout.Relayout();
				}
			}
		}
	}

	/// <summary>
	/// Supplies a predicate that matches list entries by their Offset against one reference entry.
	/// </summary>
	private sealed class ChannelIdMatcher
	{
		public List<ChannelEntry> Channels;

		public int Index;

		public Predicate<ChannelEntry> Matcher;

		/// <summary>
		/// Compares e.Offset with Channels[Index].Offset, so a different object with the same
		/// offset also matches. Index must be a valid position in Channels, or the list indexer
		/// throws.
		/// </summary>
		internal bool MatchesChannel(ChannelEntry e)
		{
			ChannelEntry entry = e;
			uint offset = entry.Offset;
			List<ChannelEntry> list = Channels;
			int num = Index;
			return offset == list[num].Offset;
		}
	}

	/// <summary>
	/// Moves a user script for one channel between the editor and the main ECU. A WinForms timer
	/// tracks incoming data.
	/// </summary>
	private sealed class ScriptTransferHandler
	{
		public System.Windows.Forms.Timer ScriptTimer;

		public SettingsForm2 Form;

		public int ChannelIndex;

		public string FileName;

		public EditorForm Provider;

		/// <summary>
		/// The timer is stopped before the request is queued, so it does not fire again after this
		/// tick.
		/// </summary>
		internal void StopAndRequestScript(object e, EventArgs p)
		{
			ScriptTimer.Stop();
			// The command number is 3300 plus the channel, so channel 2 sends 3302. The sum is
			// cast to ushort, so in an unchecked context a ChannelIndex above 62235 would wrap.
			Form.QueueCommandWithMask(ECUSetting.ControllerId.MAINECU, (ushort)(3300 + ChannelIndex), 0, 0, null);
		}

		internal void OpenFile(object e, EventArgs p)
		{
			// Passes FileName to the static FlushLog method.
			SettingsForm2.FlushLog(FileName);
		}

		internal void RequestScript(object e, EventArgs p)
		{
			Form.QueueCommandWithMask(ECUSetting.ControllerId.MAINECU, (ushort)(3300 + ChannelIndex), 0, 0, null);
		}

		/// <summary>
		/// Copies the editor's source text into the UserScript of the per-channel setting. The key
		/// comes from a format string filled with ChannelIndex.
		/// </summary>
		internal void SendScript(object e, EventArgs p)
		{
			Form.SettingsHandler[string.Format(StringLookup.GetString(-766392801), ChannelIndex)].UserScript.SetScript(Provider.GetSourceText());
		}

		/// <summary>
		/// Stores the received bytes in the same per-channel UserScript and writes their count to
		/// the console.
		/// </summary>
		internal void OnScriptReceived(object e, byte[] p)
		{
			Form.SettingsHandler[string.Format(StringLookup.GetString(-766392801), ChannelIndex)].UserScript.SetDataBytes(p, false);
			Console.WriteLine(string.Format(StringLookup.GetString(-766392796), p.Length));
			// Stop followed by Start restarts the WinForms timer's countdown. Each chunk that
			// arrives therefore pushes the tick back, and StopAndRequestScript runs only after a
			// full interval with no new data.
			ScriptTimer.Stop();
			ScriptTimer.Start();
		}
	}

	/// <summary>
	/// Matches tree nodes whose Tag equals the page's Tag as a string.
	/// </summary>
	private sealed class TagMatchFilter
	{
		public DataPanel Page;

		public Func<TreeNode, bool> Filter;

		internal bool MatchesTag(TreeNode e)
		{
			// Both tags are cast to string. A non-string tag throws InvalidCastException. The
			// string == operator compares contents, and two null tags count as a match.
			return (string)e.Tag == (string)Page.Tag;
		}
	}

	/// <summary>
	/// Builds a detail panel with two switch-controlled sections for one controller target.
	/// </summary>
	private sealed class ConfigLoadState
	{
		public DataPanel Page;

		public SettingsForm2 Form;

		public ECUSetting.ControllerId Target;

		internal void BuildDetailPanel(object e, EventArgs p)
		{
			// IgnitionSettingUpdater keeps both switches so its OnIgnitionChanged handler can read
			// them.
			IgnitionSettingUpdater updater = new IgnitionSettingUpdater();
			updater.LoadState = this;
			updater.PageBuilder = new SettingsLayout(Page);
			updater.PageBuilder.AddGroup(StringLookup.GetString(-766345633), false, false);
			updater.PrimarySwitch = new SettingComboBox2();
			updater.PrimarySwitch.AddItem(StringLookup.GetString(-766052996), 0, (ParameterSlot)null);
			updater.PrimarySwitch.AddItem(StringLookup.GetString(-766345606), 1, (ParameterSlot)null);
			updater.PrimarySwitch.AddItem(StringLookup.GetString(-766345713), 2, (ParameterSlot)null);
			updater.PrimarySwitch.BindSetting(Form.SettingsHandler[StringLookup.GetString(-766345707), Target]);
			updater.PageBuilder.AddOneLineControl(updater.PrimarySwitch, StringLookup.GetString(-766345528), string.Empty);
			EcuSettingInput input1 = new EcuSettingInput();
			input1.Bind(Form.SettingsHandler[StringLookup.GetString(-766345520), Target]);
			// Both inputs under the first switch pass 11, and both under the second switch pass
			// 21, which keeps the two sections' rows apart.
			updater.PageBuilder.CreateOneLineControl(input1, StringLookup.GetString(-766345482), StringLookup.GetString(-766087857), 11);
			EcuSettingInput input2 = new EcuSettingInput();
			input2.Bind(Form.SettingsHandler[StringLookup.GetString(-766345573), Target]);
			updater.PageBuilder.CreateOneLineControl(input2, StringLookup.GetString(-766345550), StringLookup.GetString(-766087857), 11);
			updater.PageBuilder.AddGroup(StringLookup.GetString(-766345384), false, false);
			updater.SecondarySwitch = new SettingComboBox2();
			updater.SecondarySwitch.AddItem(StringLookup.GetString(-766052996), 0, (ParameterSlot)null);
			updater.SecondarySwitch.AddItem(StringLookup.GetString(-766345606), 1, (ParameterSlot)null);
			updater.SecondarySwitch.AddItem(StringLookup.GetString(-766345713), 2, (ParameterSlot)null);
			updater.SecondarySwitch.BindSetting(Form.SettingsHandler[StringLookup.GetString(-766345352), Target]);
			updater.PageBuilder.AddOneLineControl(updater.SecondarySwitch, StringLookup.GetString(-766345441), string.Empty);
			EcuSettingInput input3 = new EcuSettingInput();
			input3.Bind(Form.SettingsHandler[StringLookup.GetString(-766345413), Target]);
			updater.PageBuilder.CreateOneLineControl(input3, StringLookup.GetString(-766345261), StringLookup.GetString(-766087857), 21);
			EcuSettingInput input4 = new EcuSettingInput();
			input4.Bind(Form.SettingsHandler[StringLookup.GetString(-766345223), Target]);
			updater.PageBuilder.CreateOneLineControl(input4, StringLookup.GetString(-766345325), StringLookup.GetString(-766087857), 21);
			// The same handler is attached to both switches and to LoadingCompleted, so a change
			// in either section reruns the whole update.
			EventHandler eventHandler = new EventHandler(updater.OnIgnitionChanged);
			updater.PrimarySwitch.GetSetting().SettingLoaded += eventHandler;
			updater.PrimarySwitch.AddSelectionCommitted(eventHandler);
			updater.SecondarySwitch.GetSetting().SettingLoaded += eventHandler;
			updater.SecondarySwitch.AddSelectionCommitted(eventHandler);
			Form.SettingsHandler.LoadingCompleted += eventHandler;
			eventHandler(Form, EventArgs.Empty);
		}
	}

	/// <summary>
	/// Links a channel's scale and range to a realtime data item, and shows whether a condition
	/// currently holds for that channel.
	/// </summary>
	private sealed class ChannelRangeMonitor
	{
		public string ChannelKey;

		public ChannelSelector Source;

		public EcuSettingInput PrimaryInput;

		public EcuSettingInput SecondaryInput;

		public ChannelSelector CompareSource;

		public int Position;

		public SettingComboBox2 Selector;

		public bool LastState;

		public Label StatusLabel;

		public ChannelContext8 Channel;

		/// <summary>
		/// Reads an integer from a setting whose key joins a prefix, the page index, ChannelKey and
		/// a suffix, and uses it as an index into RealtimeData. Two more keys with other suffixes
		/// get their scale and range linked to that item.
		/// </summary>
		internal void LinkScale(object e, EventArgs p)
		{
			int valueIntNoScaleNativeUnit = Channel.Context.ParentForm.SettingsHandler[StringLookup.GetString(-766299603) + Channel.Context.PageIndex.ToString() + StringLookup.GetString(-766299510) + ChannelKey + StringLookup.GetString(-766299515)].ValueIntNoScaleNativeUnit;
			// With no realtime item at that index, nothing is linked and the inputs are left as
			// they are.
			if (Channel.Context.ParentForm.RealtimeData[valueIntNoScaleNativeUnit] == null)
			{
				return;
			}
			Channel.Context.ParentForm.SettingsHandler[StringLookup.GetString(-766299603) + Channel.Context.PageIndex.ToString() + StringLookup.GetString(-766299510) + ChannelKey + StringLookup.GetString(-766299479)].LinkScaleAndRangeToRTDataItem(Channel.Context.ParentForm.RealtimeData[valueIntNoScaleNativeUnit], false);
			Channel.Layout.SetDescription(Source, Channel.Context.ParentForm.RealtimeData[valueIntNoScaleNativeUnit].uty());
			// OnScaleChanged is called before the range check, so the check compares the value
			// against the new limits.
			PrimaryInput.OnScaleChanged(Channel.Context.ParentForm, EventArgs.Empty);
			// If the value falls outside [MinVal, MaxVal] it is reset to MinVal. With limits 0 to
			// 100 and a value of 150, the value becomes 0. SendLoadedEvent then lets anything
			// bound to the setting refresh.
			if (PrimaryInput.nhv() > PrimaryInput.GetSetting().MaxVal || PrimaryInput.GetSetting().MinVal > PrimaryInput.nhv())
			{
				// During a load the value is left unchanged, so stored values are not overwritten
				// while settings are still arriving.
				if (!Channel.Context.ParentForm.SettingsHandler.IsLoading)
				{
					PrimaryInput.GetSetting().ValueDouble = PrimaryInput.GetSetting().MinVal;
					PrimaryInput.GetSetting().SendLoadedEvent();
				}
			}
			// SecondaryInput is optional. When present, it is linked through a third key with true
			// as the second argument and gets the same range check.
			if (SecondaryInput != null)
			{
				Channel.Context.ParentForm.SettingsHandler[StringLookup.GetString(-766299603) + Channel.Context.PageIndex.ToString() + StringLookup.GetString(-766299510) + ChannelKey + StringLookup.GetString(-766299283)].LinkScaleAndRangeToRTDataItem(Channel.Context.ParentForm.RealtimeData[valueIntNoScaleNativeUnit], true);
				Channel.Layout.SetDescription(SecondaryInput, Channel.Context.ParentForm.RealtimeData[valueIntNoScaleNativeUnit].uty());
				SecondaryInput.OnScaleChanged(Channel.Context.ParentForm, EventArgs.Empty);
				if (SecondaryInput.nhv() > SecondaryInput.GetSetting().MaxVal || SecondaryInput.GetSetting().MinVal > SecondaryInput.nhv())
				{
					if (!Channel.Context.ParentForm.SettingsHandler.IsLoading)
					{
						SecondaryInput.GetSetting().ValueDouble = SecondaryInput.GetSetting().MinVal;
						SecondaryInput.GetSetting().SendLoadedEvent();
					}
				}
			}
		}

		/// <summary>
		/// Evaluates the channel's condition and updates the label only when the result changes.
		/// </summary>
		internal void UpdateStatus(object e, EventArgs p)
		{
			int num = 0;
			double num2 = 0.0;
			if (CompareSource != null)
			{
				// Without a CompareSource, 0 is passed as the comparison index.
				num = CompareSource.GetIndex();
			}
			// SecondaryInput is read only when Position is below 3. Otherwise 0.0 is passed and
			// SecondaryInput is not touched.
			if (3 > Position)
			{
				num2 = SecondaryInput.nhv();
			}
			// The condition slot is PageIndex * 3 + Position, so page 2 at position 1 uses slot 7.
			bool flag = Channel.Context.ParentForm.EvaluateCondition(Source.GetIndex(), Selector.GetSelectedValue(), PrimaryInput.nhv(), num2, Channel.Context.PageIndex * 3 + Position, num);
			// LastState starts false unless it is set elsewhere, so a first false result leaves
			// the label unchanged. A change to true gives lime text, and a change back to false
			// gives red text.
			if (flag != LastState)
			{
				if (flag)
				{
					StatusLabel.Text = StringLookup.GetString(-766298115);
					StatusLabel.ForeColor = Color.Lime;
				}
				else
				{
					StatusLabel.Text = StringLookup.GetString(-766299464);
					StatusLabel.ForeColor = Color.Red;
				}
				LastState = flag;
			}
		}
	}

	/// <summary>
	/// Chooses which of groups 10 to 13 are visible from two selectors.
	/// </summary>
	private sealed class PanelContext
	{
		public SettingsLayout Layout;

		public SettingComboBox2 PrimarySelector;

		public SettingComboBox2 SecondarySelector;

		public PageStateA15 Context;

		internal void UpdateOptions(object e, EventArgs p)
		{
			if (!Context.Owner.SettingsHandler.IsLoading)
			{
				// Starting state: group 10 shown, groups 11 to 13 hidden. The checks below then
				// change this.
				Layout.ShowGroup(10);
				Layout.HideGroup(11);
				Layout.HideGroup(12);
				Layout.HideGroup(13);
				if (PrimarySelector.GetSetting().ValueIntNoScaleNativeUnit == 0)
				{
					Layout.ShowGroup(11);
					Layout.ShowGroup(12);
				}
				// The secondary check runs last, so it overrides the primary one for group 11.
				// With primary 0 and secondary 1, only groups 12 and 13 stay visible.
				if (SecondarySelector.GetSetting().ValueIntNoScaleNativeUnit == 1)
				{
					Layout.HideGroup(10);
					Layout.HideGroup(11);
					Layout.ShowGroup(13);
				}
				Layout.Relayout();
			}
		}
	}

	/// <summary>
	/// Chooses the visible groups from a mode selector and three dependent selectors.
	/// </summary>
	private sealed class OptionVisibilityUpdater
	{
		public SettingsLayout Layout;

		public SettingComboBox2 ModeSelector;

		public SettingComboBox2 ChannelSelector;

		public SettingComboBox2 SourceSelector;

		public SettingComboBox2 TypeSelector;

		public PageLayoutBuilder2 Context;

		internal void UpdateVisibility(object e, EventArgs p)
		{
			if (!Context.Owner.SettingsHandler.IsLoading)
			{
				// All five groups are hidden first, so a mode value of 0 leaves all of them
				// hidden.
				Layout.HideGroup(1);
				Layout.HideGroup(12);
				Layout.HideGroup(101);
				Layout.HideGroup(201);
				Layout.HideGroup(202);
				// With a nonzero mode, group 1 is shown. Groups 101 and 12 each depend on their
				// own selector. Exactly one of 202 and 201 is shown, depending on whether the type
				// value is nonzero.
				if (ModeSelector.GetSetting().ValueIntNoScaleNativeUnit != 0)
				{
					Layout.ShowGroup(1);
					if (ChannelSelector.GetSetting().ValueIntNoScaleNativeUnit != 0)
					{
						Layout.ShowGroup(101);
					}
					if (SourceSelector.GetSetting().ValueIntNoScaleNativeUnit != 0)
					{
						Layout.ShowGroup(12);
					}
					if (TypeSelector.GetSetting().ValueIntNoScaleNativeUnit != 0)
					{
						Layout.ShowGroup(202);
					}
					else
					{
						Layout.ShowGroup(201);
					}
				}
				Layout.Relayout();
			}
		}
	}

	private sealed partial class PageHost
	{
		/// <summary>
		/// Page and Form are used by this class's other members.
		/// </summary>
		public DataPanel Page;

		public SettingsForm2 Form;
	}
}
