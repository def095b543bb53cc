/*
 * Builds the controls of several settings pages and keeps each page's visible groups in step with
 * the current setting values. Each nested state class holds the layout and combo boxes that one
 * page needs. Its handler is hooked to setting-loaded, selection-committed, setting-changed or
 * loading-completed events, and is also called once directly so the page starts out correct. The
 * visibility handlers return early while the settings handler reports it is loading, so they only
 * act on events that arrive once loading has finished. DelegateCache gathers small selectors,
 * predicates and accessors that read and write values in the shared ParameterStore instance under
 * the AIN, DIN, Output and RTValue categories.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using FenleLin.Controls.LogPlotControl;
using FenleLin.Dialogs;
using FenleLin.ECUCom;

public sealed partial class SettingsForm2 : Form
{
	private sealed partial class AlarmPageState
	{
		/// <summary>
		/// Lays out three groups in order. The first holds a single bound input. The second holds a
		/// unit combo box with three choices and a table. The third holds a mode combo box with two
		/// choices, an input and a table, both placed with 11 where the first table is placed with
		/// 1. Both combo boxes are stored on the context so that the shared handler can reach them
		/// after this method returns.
		/// </summary>
		internal void BuildLayout(object sender, System.EventArgs e)
		{
			// The context outlives this method through the delegate built from its OnUnitChanged,
			// so the layout and panels it holds stay alive as long as that handler is subscribed.
			LayoutContext2 context = new LayoutContext2();
			context.Context = this;
			context.Layout = new SettingsLayout(this.Device);
			context.Layout.AddGroup(StringLookup.GetString(-766305356), false, false);
			EventHandler handler;
			EcuSettingInput input = new EcuSettingInput();
			input.Bind(this.Owner.SettingsHandler[StringLookup.GetString(-766305188)]);
			context.Layout.AddOneLineControl(input, StringLookup.GetString(-766305182), StringLookup.GetString(-766305992));

			context.Layout.AddGroup(StringLookup.GetString(-766305265), false, false);
			context.UnitPanel = new SettingComboBox2();
			context.UnitPanel.AddItem(StringLookup.GetString(-766160180), 0, (ParameterSlot)null);
			context.UnitPanel.AddItem(StringLookup.GetString(-766305248), 1, (ParameterSlot)null);
			context.UnitPanel.AddItem(StringLookup.GetString(-766305081), 2, (ParameterSlot)null);
			context.UnitPanel.BindSetting(this.Owner.SettingsHandler[StringLookup.GetString(-766305042)]);
			context.Layout.AddOneLineControl(context.UnitPanel, StringLookup.GetString(-766305034), string.Empty);
			EcuSettingInput secondInput;
			SettingsDisplayControl display = this.Owner.CreateSettingBinding(StringLookup.GetString(-766055888), context.Layout);
			context.Layout.AddTableControl(display, StringLookup.GetString(-766305121), StringLookup.GetString(-766305114), StringLookup.GetString(-766098938), StringLookup.GetString(-766098914), 1);

			context.Layout.AddGroup(StringLookup.GetString(-766304949), false, false);
			context.ModePanel = new SettingComboBox2();
			context.ModePanel.AddItem(StringLookup.GetString(-766160180), 0, (ParameterSlot)null);
			context.ModePanel.AddItem(StringLookup.GetString(-766304930), 1, (ParameterSlot)null);
			context.ModePanel.BindSetting(this.Owner.SettingsHandler[StringLookup.GetString(-766305009)]);
			context.Layout.AddOneLineControl(context.ModePanel, StringLookup.GetString(-766304984), string.Empty);
			secondInput = new EcuSettingInput();
			secondInput.Bind(this.Owner.SettingsHandler[StringLookup.GetString(-766304972)]);
			context.Layout.CreateOneLineControl(secondInput, StringLookup.GetString(-766304816), StringLookup.GetString(-766305992), 11);

			SettingsDisplayControl secondDisplay = this.Owner.CreateSettingBinding(StringLookup.GetString(-766304772), context.Layout);
			context.Layout.AddTableControl(secondDisplay, StringLookup.GetString(-766304870), StringLookup.GetString(-766305114), StringLookup.GetString(-766098938), StringLookup.GetString(-766098914), 11);

			// One handler instance serves five sources: the mode setting's load, mode selection
			// commits, the unit setting's load (looked up again by the key the unit box was bound
			// with), unit selection commits, and the end of loading.
			handler = new EventHandler(context.OnUnitChanged);
			context.ModePanel.GetSetting().SettingLoaded += handler;
			context.ModePanel.AddSelectionCommitted(handler);
			this.Owner.SettingsHandler[StringLookup.GetString(-766305042)].SettingLoaded += handler;
			context.UnitPanel.AddSelectionCommitted(handler);
			this.Owner.SettingsHandler.LoadingCompleted += handler;
			// Invoked once directly so the page reflects the current values without waiting for
			// any of the events above; the owner form is passed as the sender.
			handler(this.Owner, System.EventArgs.Empty);
		}
	}

	/// <summary>
	/// Re-lays out a page, but only once settings are no longer loading. Both fields must be set
	/// before the handler is subscribed.
	/// </summary>
	private sealed class LoadCompleteHandler
	{
		public SettingsLayout layout;

		/// <summary>
		/// Supplies Owner, whose settings handler's IsLoading flag decides whether relayout runs.
		/// </summary>
		public IndexedPdmContext view;

		internal void RefreshWhenLoaded(object sender, System.EventArgs e)
		{
			// A call during loading does nothing, so relayout waits for a later event that arrives
			// after loading ends.
			if (!this.view.Owner.SettingsHandler.IsLoading)
			{
				this.layout.Relayout();
			}
		}
	}

	/// <summary>
	/// Picks which of the groups 1, 100, 200 and 201 are visible, based on the unit combo box's
	/// value.
	/// </summary>
	private sealed class PageState2
	{
		public SettingsLayout layout;

		public SettingComboBox2 unitSetting;

		/// <summary>
		/// Gives access to Owner.SettingsHandler, which is used both for the loading check and for
		/// looking up the second setting.
		/// </summary>
		public HostContext units;

		/// <summary>
		/// With a value of 1, groups 1 and 100 are shown. With 2, groups 1 and 200 are shown, plus
		/// 201 when the other setting looked up by key is 1 or more. Any other value, such as 0,
		/// leaves all four groups hidden.
		/// </summary>
		internal void UpdateUnitLabels(object sender, System.EventArgs e)
		{
			if (this.units.Owner.SettingsHandler.IsLoading)
			{
				return;
			}
			// Hiding all four groups first means a switch from 2 to 1 does not leave 200 or 201 on
			// screen.
			this.layout.HideGroup(1);
			this.layout.HideGroup(201);
			this.layout.HideGroup(100);
			this.layout.HideGroup(200);
			if (this.unitSetting.GetSetting().ValueIntNoScaleNativeUnit == 1)
			{
				this.layout.ShowGroup(1);
				this.layout.ShowGroup(100);
			}
			else if (this.unitSetting.GetSetting().ValueIntNoScaleNativeUnit == 2)
			{
				this.layout.ShowGroup(1);
				this.layout.ShowGroup(200);
				// This setting is read fresh on every call, so its value at that moment decides
				// group 201.
				if (this.units.Owner.SettingsHandler[StringLookup.GetString(-766373654)].ValueIntNoScaleNativeUnit >= 1)
				{
					this.layout.ShowGroup(201);
				}
			}
			// Relayout runs after all show and hide calls so that positions are computed once,
			// from the final visibility.
			this.layout.Relayout();
		}
	}

	/// <summary>
	/// Shows one group per channel row, along with optional scale, range and mode groups, based on
	/// the channel count and three combo box values.
	/// </summary>
	private sealed class ChannelListUpdater
	{
		public SettingsLayout layout;

		public SettingComboBox2 scaleSetting;

		public SettingComboBox2 rangeSetting;

		public SettingComboBox2 modeSetting;

		/// <summary>
		/// Provides Host, which supplies both the loading flag and ComputeSelectedMode.
		/// </summary>
		public ChannelContext4 channels;

		/// <summary>
		/// Runs only when loading has finished. It first clears the channel groups, then shows the
		/// ones that match the current count and settings, and relays out once at the end.
		/// </summary>
		internal void UpdateChannelRows(object sender, System.EventArgs e)
		{
			if (this.channels.Host.SettingsHandler.IsLoading)
			{
				return;
			}
			int count;
			// Hides groups 3 to 7 and 103 to 107, the channel groups the later loops can show for
			// counts up to 8.
			for (int index = 3; index < 8; index++)
			{
				this.layout.HideGroup(index);
				this.layout.HideGroup(index + 100);
			}
			// Groups 3 through count−1 are shown. For example, a count of 6 shows 3, 4 and 5,
			// while a count of 3 or less shows none.
			count = this.channels.Host.ComputeSelectedMode();
			for (int index = 3; index < count; index++)
			{
				this.layout.ShowGroup(index);
			}
			// Clears the scale groups 100 to 107 and the range group 120, so the checks below
			// start from everything hidden.
			this.layout.HideGroup(100);
			this.layout.HideGroup(101);
			this.layout.HideGroup(102);
			this.layout.HideGroup(103);
			this.layout.HideGroup(104);
			this.layout.HideGroup(105);
			this.layout.HideGroup(106);
			this.layout.HideGroup(107);
			this.layout.HideGroup(120);
			// A non-zero scale value shows group 100 and groups 101 through 100+count−1. For
			// example, a count of 5 shows 100 to 104.
			if (this.scaleSetting.GetSetting().ValueIntNoScaleNativeUnit != 0)
			{
				this.layout.ShowGroup(100);
				for (int index = 1; index < count; index++)
				{
					this.layout.ShowGroup(index + 100);
				}
			}
			if (this.rangeSetting.GetSetting().ValueIntNoScaleNativeUnit != 0)
			{
				this.layout.ShowGroup(120);
			}
			// Groups 10 and 11 exclude each other: every call leaves exactly one of them shown,
			// chosen by whether the mode value is non-zero.
			if (this.modeSetting.GetSetting().ValueIntNoScaleNativeUnit != 0)
			{
				this.layout.ShowGroup(10);
				this.layout.HideGroup(11);
			}
			else
			{
				this.layout.HideGroup(10);
				this.layout.ShowGroup(11);
			}
			this.layout.Relayout();
		}
	}

	/// <summary>
	/// Holds one shared instance, together with static delegate fields whose signatures match the
	/// instance methods below.
	/// </summary>
	[System.Serializable]
	private sealed class DelegateCache
	{
		public static readonly DelegateCache Instance = new DelegateCache();

		public static Func<RTValueDisplay, int> DisplayChannelSelector;

		public static EventHandler IgnoredEventHandler;

		public static Func<MessageDialog, bool> AmtPredicate;

		public static Func<LogPageGraphSetup, bool> IsStandardSetupFilter;

		public static Func<string, string[]> SplitOnColonSelector;

		public static Func<string[], string> FirstTrimmedSelector;

		public static Func<string[], string> SecondTrimmedSelector;

		public static Func<byte, string> ByteToTextSelector;

		public static Func<EcuParameter, object> RealTimeTextSelector;

		public static Func<EcuParameter, object> RealTimeValueSelector;

		public static Func<EcuParameter, object> RealTimeStoredSelector;

		public static Action<EcuParameter, string> RealTimeStoreSetter;

		public static Func<EcuParameter, bool> RealTimeIsEmptyFilter;

		public static Func<SettingDescriptor, object> OutputTextSelector;

		public static Func<SettingDescriptor, object> OutputValueSelector;

		public static Func<SettingDescriptor, object> OutputStoredSelector;

		public static Action<SettingDescriptor, string> OutputStoreSetter;

		public static Func<SettingDescriptor, bool> OutputIsEmptyFilter;

		public static Func<ActuatorTable.ActuatorEntry, object> AinNameSelector;

		public static Func<ActuatorTable.ActuatorEntry, object> AinFallbackNameSelector;

		public static Func<ActuatorTable.ActuatorEntry, object> AinStoredNameSelector;

		public static Action<ActuatorTable.ActuatorEntry, string> AinNameSetter;

		public static Func<ActuatorTable.ActuatorEntry, bool> AinIsEmptyFilter;

		public static Func<ItemRegistry.RegistryEntry, object> DinNameSelector;

		public static Func<ItemRegistry.RegistryEntry, object> DinFallbackNameSelector;

		public static Func<ItemRegistry.RegistryEntry, object> DinStoredNameSelector;

		public static Action<ItemRegistry.RegistryEntry, string> DinNameSetter;

		public static Func<ItemRegistry.RegistryEntry, bool> DinIsEmptyFilter;

		public static Func<System.Windows.Forms.TreeNode, int> TreeNodeIndexSelector;

		public static Func<ECUSetting, bool> IsSettingInUseFilter;

		public static Func<ECUSetting, string> SettingNameSelector;

		public static Func<char, bool> CharFilterOne;

		public static Func<char, bool> CharFilterTwo;

		public static Func<char, bool> CharFilterThree;

		public static Func<char, bool> CharFilterFour;

		public static Func<char, bool> CharFilterFive;

		public static Func<char, bool> CharFilterSix;

		public static Func<char, bool> CharFilterSeven;

		public static Func<char, bool> CharFilterEight;

		public static Func<char, bool> CharFilterNine;

		public static Func<char, bool> CharFilterTen;

		public static Func<char, bool> CharFilterEleven;

		public static Func<char, bool> CharFilterTwelve;

		public static Func<char, bool> CharFilterThirteen;

		public static Func<char, bool> CharFilterFourteen;

		public static Func<char, bool> CharFilterFifteen;

		public static Func<char, bool> CharFilterSixteen;

		public static Func<char, bool> CharFilterSeventeen;

		public static Func<char, bool> CharFilterEighteen;

		public static Func<char, bool> CharFilterNineteen;

		public static Func<char, bool> CharFilterTwenty;

		public static Comparison<ItemRegistry.RegistryEntry> ChannelNameComparer;

		public static EventHandler ReloadDefaultHandler;

		public static EventHandler EmptyHandlerCache;

		public static Func<ECUSetting, bool> IsInUseFilter;

		public static Func<ECUSetting, bool> IsEnabledFilter;

		public static Func<ECUSetting, bool> IsPresentFilter;

		public static Func<ECUSetting, bool> IsActiveFilter;

		public static EventHandler OpenHelpHandler;

		public static Func<ChartData, string> ItemTextSelector;

		internal int ChannelOfDisplay(RTValueDisplay display)
		{
			return display.Channel;
		}

		/// <summary>
		/// Ignores its arguments and passes an empty string to FlushLog.
		/// </summary>
		internal void ClearReport(object sender, System.EventArgs e)
		{
			SettingsForm2.FlushLog(string.Empty);
		}

		internal bool IsStandardSetup(LogPageGraphSetup setup)
		{
			return setup.IsStandard;
		}

		/// <summary>
		/// Text with no colon yields a one-element array, so SecondTrimmedPart would throw
		/// IndexOutOfRangeException on that result.
		/// </summary>
		internal string[] SplitOnColon(string text)
		{
			return text.Split(new[] { ':' });
		}

		internal string FirstTrimmedPart(string[] parts)
		{
			return parts[0].Trim();
		}

		internal string SecondTrimmedPart(string[] parts)
		{
			return parts[1].Trim();
		}

		/// <summary>
		/// The RTValue methods use the parameter's GetResolution result as their store key, so the
		/// label, the stored text and the empty check all refer to the same entry.
		/// </summary>
		internal object RealTimeText(EcuParameter parameter)
		{
			return parameter.GetFullLabel();
		}

		internal object RealTimeValueOf(EcuParameter parameter)
		{
			return parameter.GetResolution();
		}

		internal object RealTimeStoredText(EcuParameter parameter)
		{
			ParameterStore store = ParameterStore.GetInstance();
			return store.GetValueByKey(parameter.GetResolution(), ParameterStore.ParameterCategory.RTValue);
		}

		/// <summary>
		/// The key is a ushort here, while the Output methods key by an int index.
		/// </summary>
		internal void SetRealTimeStored(EcuParameter parameter, string value)
		{
			ParameterStore store = ParameterStore.GetInstance();
			ushort key = parameter.GetResolution();
			store.SaveNumberedValue(key, value, ParameterStore.ParameterCategory.RTValue);
		}

		/// <summary>
		/// A stored value that is null, empty or only whitespace counts as empty, so "  " is
		/// treated as not set.
		/// </summary>
		internal bool RealTimeIsEmpty(EcuParameter parameter)
		{
			ParameterStore store = ParameterStore.GetInstance();
			return string.IsNullOrWhiteSpace(store.GetValueByKey(parameter.GetResolution(), ParameterStore.ParameterCategory.RTValue));
		}

		internal object OutputText(SettingDescriptor descriptor)
		{
			return descriptor.GetText();
		}

		/// <summary>
		/// Output descriptors are identified by GetIndex, which serves as both the displayed value
		/// and the store key.
		/// </summary>
		internal object OutputValueOf(SettingDescriptor descriptor)
		{
			return descriptor.GetIndex();
		}

		internal object OutputStoredText(SettingDescriptor descriptor)
		{
			ParameterStore store = ParameterStore.GetInstance();
			return store.GetValueByKey(descriptor.GetIndex(), ParameterStore.ParameterCategory.Output);
		}

		internal void SetOutputStored(SettingDescriptor descriptor, string value)
		{
			ParameterStore store = ParameterStore.GetInstance();
			int key = descriptor.GetIndex();
			store.SaveNumberedValue(key, value, ParameterStore.ParameterCategory.Output);
		}

		/// <summary>
		/// The same whitespace rule as RealTimeIsEmpty applies, but against the Output category.
		/// </summary>
		internal bool OutputIsEmpty(SettingDescriptor descriptor)
		{
			ParameterStore store = ParameterStore.GetInstance();
			return string.IsNullOrWhiteSpace(store.GetValueByKey(descriptor.GetIndex(), ParameterStore.ParameterCategory.Output));
		}

		internal object AinName(ActuatorTable.ActuatorEntry entry)
		{
			return entry.Name;
		}

		/// <summary>
		/// Description is preferred, and Name is used when Description is null or empty. An entry
		/// whose Description is "" therefore shows its Name.
		/// </summary>
		internal object AinFallbackName(ActuatorTable.ActuatorEntry entry)
		{
			if (!string.IsNullOrEmpty(entry.Description))
			{
				return entry.Description;
			}
			return entry.Name;
		}

		/// <summary>
		/// Uses the same key choice as AinFallbackName, SetAinName and AinIsEmpty. All four must
		/// pick the key the same way, or a saved name would be read back under a different key.
		/// </summary>
		internal object AinStoredName(ActuatorTable.ActuatorEntry entry)
		{
			ParameterStore store = ParameterStore.GetInstance();
			string key;
			if (!string.IsNullOrEmpty(entry.Description))
			{
				key = entry.Description;
			}
			else
			{
				key = entry.Name;
			}
			return store.GetValueByKey(key, ParameterStore.ParameterCategory.AIN);
		}

		/// <summary>
		/// Saves by name rather than by number, under the same Description-or-Name key that
		/// AinStoredName reads.
		/// </summary>
		internal void SetAinName(ActuatorTable.ActuatorEntry entry, string value)
		{
			var key = string.IsNullOrEmpty(entry.Description) ? entry.Name : entry.Description;
			ParameterStore.GetInstance().SaveNamedValue(key, value, ParameterStore.ParameterCategory.AIN);
		}

		internal bool AinIsEmpty(ActuatorTable.ActuatorEntry entry)
		{
			ParameterStore store = ParameterStore.GetInstance();
			string key;
			if (!string.IsNullOrEmpty(entry.Description))
			{
				key = entry.Description;
			}
			else
			{
				key = entry.Name;
			}
			return string.IsNullOrWhiteSpace(store.GetValueByKey(key, ParameterStore.ParameterCategory.AIN));
		}

		internal object DinName(ItemRegistry.RegistryEntry entry)
		{
			return entry.FileName;
		}

		/// <summary>
		/// DisplayName takes priority over FileName, mirroring the Description-over-Name rule used
		/// for AIN entries.
		/// </summary>
		internal object DinFallbackName(ItemRegistry.RegistryEntry entry)
		{
			if (!string.IsNullOrEmpty(entry.DisplayName))
			{
				return entry.DisplayName;
			}
			return entry.FileName;
		}

		/// <summary>
		/// The key rule matches DinFallbackName, SetDinName and DinIsEmpty, so reads, writes and
		/// empty checks all hit the same DIN entry.
		/// </summary>
		internal object DinStoredName(ItemRegistry.RegistryEntry entry)
		{
			ParameterStore store = ParameterStore.GetInstance();
			string key;
			if (!string.IsNullOrEmpty(entry.DisplayName))
			{
				key = entry.DisplayName;
			}
			else
			{
				key = entry.FileName;
			}
			return store.GetValueByKey(key, ParameterStore.ParameterCategory.DIN);
		}

		internal void SetDinName(ItemRegistry.RegistryEntry entry, string value)
		{
			var key = string.IsNullOrEmpty(entry.DisplayName) ? entry.FileName : entry.DisplayName;
			ParameterStore.GetInstance().SaveNamedValue(key, value, ParameterStore.ParameterCategory.DIN);
		}

		internal bool DinIsEmpty(ItemRegistry.RegistryEntry entry)
		{
			ParameterStore store = ParameterStore.GetInstance();
			string key;
			if (!string.IsNullOrEmpty(entry.DisplayName))
			{
				key = entry.DisplayName;
			}
			else
			{
				key = entry.FileName;
			}
			return string.IsNullOrWhiteSpace(store.GetValueByKey(key, ParameterStore.ParameterCategory.DIN));
		}

		internal bool IsSettingInUse(ECUSetting setting)
		{
			return setting.IsInUse;
		}

		internal string SettingNameOf(ECUSetting setting)
		{
			return setting.Name;
		}

		/// <summary>
		/// char.IsDigit accepts any Unicode decimal digit, not only '0' to '9'. Each Not/Digit pair
		/// splits characters into two complementary sets.
		/// </summary>
		internal bool NotDigitCharOne(char c)
		{
			return !char.IsDigit(c);
		}

		internal bool DigitCharOne(char c)
		{
			return char.IsDigit(c);
		}

		internal bool NotDigitCharTwo(char c)
		{
			return !char.IsDigit(c);
		}

		internal bool DigitCharTwo(char c)
		{
			return char.IsDigit(c);
		}

		internal bool NotDigitCharThree(char c)
		{
			return !char.IsDigit(c);
		}

		internal bool DigitCharThree(char c)
		{
			return char.IsDigit(c);
		}

		internal bool NotDigitCharFour(char c)
		{
			return !char.IsDigit(c);
		}

		internal bool DigitCharFour(char c)
		{
			return char.IsDigit(c);
		}

		internal bool NotDigitCharFive(char c)
		{
			return !char.IsDigit(c);
		}

		internal bool DigitCharFive(char c)
		{
			return char.IsDigit(c);
		}

		internal bool NotDigitCharSix(char c)
		{
			return !char.IsDigit(c);
		}

		internal bool DigitCharSix(char c)
		{
			return char.IsDigit(c);
		}

		internal bool NotDigitCharSeven(char c)
		{
			return !char.IsDigit(c);
		}

		internal bool DigitCharSeven(char c)
		{
			return char.IsDigit(c);
		}

		internal bool NotDigitCharEight(char c)
		{
			return !char.IsDigit(c);
		}

		internal bool DigitCharEight(char c)
		{
			return char.IsDigit(c);
		}

		internal bool NotDigitCharNine(char c)
		{
			return !char.IsDigit(c);
		}

		internal bool DigitCharNine(char c)
		{
			return char.IsDigit(c);
		}

		internal bool NotDigitCharTen(char c)
		{
			return !char.IsDigit(c);
		}

		internal bool DigitCharTen(char c)
		{
			return char.IsDigit(c);
		}

		/// <summary>
		/// Orders entries by FileName using string.CompareTo, which is culture-sensitive. A null
		/// FileName on the left throws, while a null on the right sorts first.
		/// </summary>
		internal int CompareChannelNames(ItemRegistry.RegistryEntry left, ItemRegistry.RegistryEntry right)
		{
			string leftName = left.FileName;
			return leftName.CompareTo(right.FileName);
		}

		/// <summary>
		/// A no-op that can be used wherever an EventHandler is required.
		/// </summary>
		internal void HandleNothing(object sender, System.EventArgs e)
		{
		}

		/// <summary>
		/// True only when the setting's raw value is exactly 109.
		/// </summary>
		internal bool IsValueCode109(ECUSetting setting)
		{
			return setting.ValueIntNoScaleNativeUnit == 109;
		}

		/// <summary>
		/// Starts the looked-up target through the shell. UseShellExecute set to true lets the
		/// system choose how to open it instead of running it directly as an executable.
		/// </summary>
		internal void OpenHelpLink(object sender, System.EventArgs e)
		{
			System.Diagnostics.Process process = System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo { FileName = StringLookup.GetString(-766168130), UseShellExecute = true });
		}

		internal string ItemText(ChartData data)
		{
			return data.GetDescription();
		}
	}

	/// <summary>
	/// Builds a page of twenty numbered rows for one controller, given by channelKey, on the host
	/// panel.
	/// </summary>
	private sealed class LabelSource
	{
		public DataPanel host;

		public SettingsForm2 owner;

		public ECUSetting.ControllerId channelKey;

		/// <summary>
		/// Adds a header row, then twenty rows. Each row has a three-choice mode box, a two-choice
		/// state box and a caption label. RefreshLabels is then wired to loading completion and to
		/// twenty further settings.
		/// </summary>
		internal void BuildSettingRows(object sender, System.EventArgs e)
		{
			// The updater keeps the caption labels that RefreshLabels rewrites, and holds a link
			// back to this source.
			LabelValueUpdater updater = new LabelValueUpdater();
			updater.Source = this;
			Label label;
			Label label2;
			Label label3;
			EventHandler handler;
			List<ECUSetting> settings;
			SettingsLayout layout = new SettingsLayout(this.host);
			layout.AddGroup(StringLookup.GetString(-766350742), false, false);
			updater.Labels = new List<Label>();
			label = new Label();
			label.Text = StringLookup.GetString(-766350730);
			label.Width = 160;
			label.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			label2 = new Label();
			label2.Text = StringLookup.GetString(-766350828);
			label2.Width = 160;
			label2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			label3 = new Label();
			label3.Text = StringLookup.GetString(-766034436);
			label3.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;

			// The header row uses the same one-line shape as the data rows, with a leading control
			// and two trailing ones.
			layout.AddOneLineControl(label, StringLookup.GetString(-766034436), string.Empty, label2, label3);
			for (int i = 0; i < 20; i++)
			{
				// Rows are numbered from 1. At i=0 the setting keys end in "1", and at i=19 they
				// end in "20". Both boxes are looked up together with channelKey.
				int number = i + 1;
				SettingComboBox2 modeBox = new SettingComboBox2();
				modeBox.AddItem(StringLookup.GetString(-765995513), 0, (ParameterSlot)null);
				modeBox.AddItem(StringLookup.GetString(-766350799), 1, (ParameterSlot)null);
				modeBox.AddItem(StringLookup.GetString(-766350642), 2, (ParameterSlot)null);
				modeBox.Width = 140;
				modeBox.BindSetting(this.owner.SettingsHandler[StringLookup.GetString(-766350625) + number.ToString(), this.channelKey]);
				SettingComboBox2 stateBox = new SettingComboBox2();
				stateBox.AddItem(StringLookup.GetString(-766160180), 0, (ParameterSlot)null);
				stateBox.AddItem(StringLookup.GetString(-766350596), 1, (ParameterSlot)null);
				stateBox.Width = 140;
				stateBox.BindSetting(this.owner.SettingsHandler[StringLookup.GetString(-766350708) + number.ToString(), this.channelKey]);
				// The caption is created from the zero-based i, while the setting keys use the
				// one-based number.
				Label caption = this.owner.CreateCaptionLabel(i);
				updater.Labels.Add(caption);
				layout.AddOneLineControl(modeBox, StringLookup.GetString(-766351726) + number.ToString(), string.Empty, stateBox, caption);
			}

			handler = new EventHandler(updater.RefreshLabels);
			settings = new List<ECUSetting>();
			// Collects a third set of twenty settings under another prefix, so that a change to
			// any of them refreshes the captions.
			for (int index = 0; index < 20; index++)
			{
				int number = index + 1;
				settings.Add(this.owner.SettingsHandler[StringLookup.GetString(-766351735) + number.ToString(), this.channelKey]);
			}

			this.owner.SettingsHandler.LoadingCompleted += handler;
			foreach (ECUSetting setting in settings)
			{
				setting.SettingChanged += handler;
			}

			// A direct first call fills the captions straight away, without waiting for loading or
			// a setting change.
			handler(this.owner, System.EventArgs.Empty);
		}
	}

	private sealed partial class HeaderPageState
	{
		public SettingsLayout Commands;

		public SettingComboBox2 ModeSetting;

		public SettingComboBox2 AltModeSetting;

		public ListContext2 Owner;
	}
}
