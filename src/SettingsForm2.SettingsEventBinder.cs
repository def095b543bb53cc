/*
 * Builds several settings pages and keeps each page's visible sections in step with the values the
 * user picks. The builder methods create combo boxes, inputs and table controls and bind each one
 * to an entry that the owner's SettingsHandler looks up by a string key. They add each control to
 * a SettingsLayout under a group heading, and most controls also get a numeric tag. The larger
 * builders then create one EventHandler on an updater object. They subscribe it to selection
 * commits, to the SettingLoaded events of the selector settings and to LoadingCompleted, and call
 * it once so the page starts in a state that matches the current values. The updater classes read
 * raw integer setting values, hide and show numbered groups, and return early while settings are
 * still loading. SettingsEventBinder maps toggle selections onto form and static state, applies
 * unit choices, exports and imports settings files, and tracks an unauthorized-access flag that
 * controls one group.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

public sealed partial class SettingsForm2 : Form
{

	private sealed partial class EcuContext
	{
		/// <summary>
		/// Builds the communication page. Each selector combo is stored on the updater before the
		/// combined handler runs for the first time at the end, because that handler reads those
		/// combos and the layout.
		/// </summary>
		internal void BuildToolbar(object e, EventArgs p)
		{
			// The updater must hold the context, the layout and PanelA through PanelD before
			// Handler is invoked directly at the end of this method. A field left unset at that
			// point would be read while still null.
			OutputGroupUpdater2 Updater = new OutputGroupUpdater2();
			Updater.Context = this;
			SettingsLayout ExtraSettingsGroupCommunicationSettings = new SettingsLayout(Owner);
			Updater.Layout = ExtraSettingsGroupCommunicationSettings;
			// This is the first of four AddGroup calls on this layout. The controls created
			// between two calls are added in that order after the group heading.
			ExtraSettingsGroupCommunicationSettings.AddGroup(StringLookup.GetString(-766273103), false, false);
			SettingComboBox2 ExtraSettingsCommunicationBitrate = new SettingComboBox2();
			Updater.PanelA = ExtraSettingsCommunicationBitrate;
			ExtraSettingsCommunicationBitrate.AddItem(StringLookup.GetString(-766301270), 0, (ParameterSlot)null);
			ExtraSettingsCommunicationBitrate.AddItem(StringLookup.GetString(-766300574), 1, (ParameterSlot)null);
			// BindSetting ties the combo to the setting object. The same object is later reached
			// through GetSetting() to subscribe to its SettingLoaded event.
			ExtraSettingsCommunicationBitrate.BindSetting(Owner2.SettingsHandler[StringLookup.GetString(-766272936)]);
			// Unlike the rows that follow, this row is added through AddOneLineControl, which
			// takes no numeric tag.
			ExtraSettingsGroupCommunicationSettings.AddOneLineControl(ExtraSettingsCommunicationBitrate, StringLookup.GetString(-766300574), string.Empty);
			EcuSettingInput ExtraSettingsCommunicationECUAddress = new EcuSettingInput();
			ExtraSettingsCommunicationECUAddress.Bind(Owner2.SettingsHandler[StringLookup.GetString(-766272913)]);
			// The trailing number is a tag. The rows in this section use 2, the USB and network
			// rows use 12, and the two folder rows use 10 and 20.
			ExtraSettingsGroupCommunicationSettings.CreateOneLineControl(ExtraSettingsCommunicationECUAddress, StringLookup.GetString(-766257286), StringLookup.GetString(-766119773), 2);
			SettingComboBox2 ExtraSettingsCommunicationChecksum = new SettingComboBox2();
			Updater.PanelC = ExtraSettingsCommunicationChecksum;
			ExtraSettingsCommunicationChecksum.AddItem(StringLookup.GetString(-766301270), 0, (ParameterSlot)null);
			ExtraSettingsCommunicationChecksum.AddItem(StringLookup.GetString(-766273013), 1, (ParameterSlot)null);
			ExtraSettingsCommunicationChecksum.AddItem(StringLookup.GetString(-766272982), 2, (ParameterSlot)null);
			ExtraSettingsCommunicationChecksum.BindSetting(Owner2.SettingsHandler[StringLookup.GetString(-766272973)]);
			ExtraSettingsGroupCommunicationSettings.CreateOneLineControl(ExtraSettingsCommunicationChecksum, StringLookup.GetString(-766272804), string.Empty, 2);
			// The panel gets two settings, a realtime value index, the realtime and settings
			// handlers, the layout and a theme before it is added as a table control. The index
			// comes from RealtimeData, looked up by key.
			EcuSettingPanel ExtraSettingsCommunicationMinimumTimeBetweenMessages = new EcuSettingPanel();
			ExtraSettingsCommunicationMinimumTimeBetweenMessages.SetSecondarySetting(Owner2.SettingsHandler[StringLookup.GetString(-766272799)]);
			ExtraSettingsCommunicationMinimumTimeBetweenMessages.SetPrimarySetting(Owner2.SettingsHandler[StringLookup.GetString(-766272885)]);
			ExtraSettingsCommunicationMinimumTimeBetweenMessages.SetValueIndex(Owner2.RealtimeData[StringLookup.GetString(-766272874)].GetIndex());
			ExtraSettingsCommunicationMinimumTimeBetweenMessages.realtimeHandler = Owner2.RealtimeData;
			ExtraSettingsCommunicationMinimumTimeBetweenMessages.SetDisplayOptions(ExtraSettingsGroupCommunicationSettings);
			ExtraSettingsCommunicationMinimumTimeBetweenMessages.settingsHandler = Owner2.SettingsHandler;
			ExtraSettingsCommunicationMinimumTimeBetweenMessages.connectionInfo = Owner2.DefaultTheme;
			ExtraSettingsGroupCommunicationSettings.AddTableControl(ExtraSettingsCommunicationMinimumTimeBetweenMessages, StringLookup.GetString(-766272844), StringLookup.GetString(-766272680), StringLookup.GetString(-766272664), 31);
			// CreateSettingBinding on the owner builds a display control for the keyed setting
			// inside this layout, and the next line places it as a table control tagged 32.
			SettingsDisplayControl ExtraSettingsCommunicationNoAnswerTimeout = Owner2.CreateSettingBinding(StringLookup.GetString(-766272668), ExtraSettingsGroupCommunicationSettings);
			ExtraSettingsGroupCommunicationSettings.AddTableControl(ExtraSettingsCommunicationNoAnswerTimeout, StringLookup.GetString(-766272755), StringLookup.GetString(-766272680), StringLookup.GetString(-766098938), StringLookup.GetString(-766098914), 32);
			ExtraSettingsGroupCommunicationSettings.AddGroup(StringLookup.GetString(-766272741), false, false);
			EcuSettingInput ExtraSettingsCommunicationID = new EcuSettingInput();
			ExtraSettingsCommunicationID.Bind(Owner2.SettingsHandler[StringLookup.GetString(-766272721)]);
			ExtraSettingsGroupCommunicationSettings.CreateOneLineControl(ExtraSettingsCommunicationID, StringLookup.GetString(-766309596), string.Empty, 2);
			EcuSettingInput ExtraSettingsCommunicationPassword = new EcuSettingInput();
			ExtraSettingsCommunicationPassword.Bind(Owner2.SettingsHandler[StringLookup.GetString(-766272714)]);
			ExtraSettingsGroupCommunicationSettings.CreateOneLineControl(ExtraSettingsCommunicationPassword, StringLookup.GetString(-766309414), string.Empty, 2);
			EcuSettingInput ExtraSettingsCommunicationAuthLevel = new EcuSettingInput();
			ExtraSettingsCommunicationAuthLevel.Bind(Owner2.SettingsHandler[StringLookup.GetString(-766272547)]);
			ExtraSettingsGroupCommunicationSettings.CreateOneLineControl(ExtraSettingsCommunicationAuthLevel, StringLookup.GetString(-766309392), string.Empty, 2);
			EcuSettingInput ExtraSettingsCommunicationAllowZeroRpmExecution = new EcuSettingInput();
			ExtraSettingsCommunicationAllowZeroRpmExecution.Bind(Owner2.SettingsHandler[StringLookup.GetString(-766272540)]);
			ExtraSettingsGroupCommunicationSettings.CreateOneLineControl(ExtraSettingsCommunicationAllowZeroRpmExecution, StringLookup.GetString(-766272629), StringLookup.GetString(-766272609), 2);
			EcuSettingInput ExtraSettingsCommunicationLongAnswerTimeout = new EcuSettingInput();
			ExtraSettingsCommunicationLongAnswerTimeout.Bind(Owner2.SettingsHandler[StringLookup.GetString(-766272597)]);
			ExtraSettingsGroupCommunicationSettings.CreateOneLineControl(ExtraSettingsCommunicationLongAnswerTimeout, StringLookup.GetString(-766272592), StringLookup.GetString(-766296420), 2);
			ExtraSettingsGroupCommunicationSettings.AddGroup(StringLookup.GetString(-766272444), false, false);
			// Stored as PanelD, so the updater can read the USB selection when it decides what to
			// show.
			SettingComboBox2 ExtraSettingsCommunicationUsbDevice = new SettingComboBox2();
			Updater.PanelD = ExtraSettingsCommunicationUsbDevice;
			ExtraSettingsCommunicationUsbDevice.AddItem(StringLookup.GetString(-766301270), 0, (ParameterSlot)null);
			ExtraSettingsCommunicationUsbDevice.AddItem(StringLookup.GetString(-766300574), 1, (ParameterSlot)null);
			ExtraSettingsCommunicationUsbDevice.BindSetting(Owner2.SettingsHandler[StringLookup.GetString(-766272429)]);
			ExtraSettingsGroupCommunicationSettings.CreateOneLineControl(ExtraSettingsCommunicationUsbDevice, StringLookup.GetString(-766272444), string.Empty, 2);
			EcuSettingInput ExtraSettingsCommunicationTcpIpIP = new EcuSettingInput();
			ExtraSettingsCommunicationTcpIpIP.Bind(Owner2.SettingsHandler[StringLookup.GetString(-766272387)]);
			ExtraSettingsGroupCommunicationSettings.CreateOneLineControl(ExtraSettingsCommunicationTcpIpIP, StringLookup.GetString(-766272487), string.Empty, 12);
			EcuSettingInput ExtraSettingsCommunicationTcpIpPort = new EcuSettingInput();
			ExtraSettingsCommunicationTcpIpPort.Bind(Owner2.SettingsHandler[StringLookup.GetString(-766272476)]);
			ExtraSettingsGroupCommunicationSettings.CreateOneLineControl(ExtraSettingsCommunicationTcpIpPort, StringLookup.GetString(-766272320), string.Empty, 12);
			EcuSettingInput ExtraSettingsCommunicationComPort = new EcuSettingInput();
			ExtraSettingsCommunicationComPort.Bind(Owner2.SettingsHandler[StringLookup.GetString(-766272277)]);
			ExtraSettingsGroupCommunicationSettings.CreateOneLineControl(ExtraSettingsCommunicationComPort, StringLookup.GetString(-766272265), string.Empty, 12);
			EcuSettingInput ExtraSettingsCommunicationAutoOpenCommandMode = new EcuSettingInput();
			ExtraSettingsCommunicationAutoOpenCommandMode.Bind(Owner2.SettingsHandler[StringLookup.GetString(-766272366)]);
			ExtraSettingsGroupCommunicationSettings.CreateOneLineControl(ExtraSettingsCommunicationAutoOpenCommandMode, StringLookup.GetString(-766272321), StringLookup.GetString(-766119773), 12);
			EcuSettingInput ExtraSettingsCommunicationAllowMemoryWrite = new EcuSettingInput();
			ExtraSettingsCommunicationAllowMemoryWrite.Bind(Owner2.SettingsHandler[StringLookup.GetString(-766272164)]);
			ExtraSettingsGroupCommunicationSettings.CreateOneLineControl(ExtraSettingsCommunicationAllowMemoryWrite, StringLookup.GetString(-766272134), StringLookup.GetString(-766119773), 12);
			ExtraSettingsGroupCommunicationSettings.AddGroup(StringLookup.GetString(-766272232), false, false);
			// The debug-level combo has five items with values 0 to 4. It is stored as PanelB and
			// bound through the same key that the handler later uses to subscribe to
			// SettingLoaded.
			SettingComboBox2 ExtraSettingsCommunicationDebugLevel = new SettingComboBox2();
			Updater.PanelB = ExtraSettingsCommunicationDebugLevel;
			ExtraSettingsCommunicationDebugLevel.AddItem(StringLookup.GetString(-766098636), 0, (ParameterSlot)null);
			ExtraSettingsCommunicationDebugLevel.AddItem(StringLookup.GetString(-766098651), 1, (ParameterSlot)null);
			ExtraSettingsCommunicationDebugLevel.AddItem(StringLookup.GetString(-766272211), 2, (ParameterSlot)null);
			ExtraSettingsCommunicationDebugLevel.AddItem(StringLookup.GetString(-766272062), 3, (ParameterSlot)null);
			ExtraSettingsCommunicationDebugLevel.AddItem(StringLookup.GetString(-766272029), 4, (ParameterSlot)null);
			ExtraSettingsCommunicationDebugLevel.BindSetting(Owner2.SettingsHandler[StringLookup.GetString(-766272114)]);
			ExtraSettingsGroupCommunicationSettings.CreateOneLineControl(ExtraSettingsCommunicationDebugLevel, StringLookup.GetString(-766272088), string.Empty, 2);
			EcuSettingInput ExtraSettingsCommunicationFolderDebugLogs = new EcuSettingInput();
			ExtraSettingsCommunicationFolderDebugLogs.Bind(Owner2.SettingsHandler[StringLookup.GetString(-766272065)]);
			ExtraSettingsGroupCommunicationSettings.CreateOneLineControl(ExtraSettingsCommunicationFolderDebugLogs, StringLookup.GetString(-766271910), StringLookup.GetString(-765993970), 10);
			EcuSettingInput ExtraSettingsCommunicationFolderDump = new EcuSettingInput();
			ExtraSettingsCommunicationFolderDump.Bind(Owner2.SettingsHandler[StringLookup.GetString(-766271900)]);
			ExtraSettingsGroupCommunicationSettings.CreateOneLineControl(ExtraSettingsCommunicationFolderDump, StringLookup.GetString(-766271999), StringLookup.GetString(-766000775), 20);
			// A single handler instance serves every trigger. It is wired to the selection commits
			// of four combos, the SettingLoaded events of their settings and the handler-wide
			// LoadingCompleted event. Here the debug-level setting is reached by its key rather
			// than through GetSetting().
			EventHandler Handler = new EventHandler(Updater.OnLoaded);
			Owner2.SettingsHandler[StringLookup.GetString(-766272114)].SettingLoaded += Handler;
			ExtraSettingsCommunicationDebugLevel.AddSelectionCommitted(Handler);
			ExtraSettingsCommunicationBitrate.GetSetting().SettingLoaded += Handler;
			ExtraSettingsCommunicationBitrate.AddSelectionCommitted(Handler);
			ExtraSettingsCommunicationChecksum.GetSetting().SettingLoaded += Handler;
			ExtraSettingsCommunicationChecksum.AddSelectionCommitted(Handler);
			ExtraSettingsCommunicationUsbDevice.GetSetting().SettingLoaded += Handler;
			ExtraSettingsCommunicationUsbDevice.AddSelectionCommitted(Handler);
			Owner2.SettingsHandler.LoadingCompleted += Handler;
			// Called once by hand, with the owner as sender, so the page reflects the current
			// values before any event fires.
			Handler(Owner2, EventArgs.Empty);
		}
	}

	/// <summary>
	/// Holds the page panel and owning form needed by BuildUnitMenu. Both fields must be set before
	/// the method runs.
	/// </summary>
	private sealed class FormHolder
	{
		public DataPanel Setting;

		public SettingsForm2 Owner;

		/// <summary>
		/// Builds the decoding page in the same way as the communication page.
		/// RecordFlagsUpdater.ApplyValues receives the layout and four selector combos and is rerun
		/// by their events.
		/// </summary>
		internal void BuildUnitMenu(object e, EventArgs p)
		{
			RecordFlagsUpdater Updater = new RecordFlagsUpdater();
			Updater.Owner = this;
			SettingsLayout ExtraSettingsGroupDecoding = new SettingsLayout(Setting);
			Updater.ValueOutput = ExtraSettingsGroupDecoding;
			ExtraSettingsGroupDecoding.AddGroup(StringLookup.GetString(-766395396), false, false);
			SettingComboBox2 ExtraSettingsDecodingBigEndianForLSU = new SettingComboBox2();
			Updater.EnableSwitch = ExtraSettingsDecodingBigEndianForLSU;
			ExtraSettingsDecodingBigEndianForLSU.AddItem(StringLookup.GetString(-766160180), 0, (ParameterSlot)null);
			ExtraSettingsDecodingBigEndianForLSU.AddItem(StringLookup.GetString(-766299448), 1, (ParameterSlot)null);
			// The item values (0, 1, 2) are passed explicitly, so the stored setting value comes
			// from the second argument rather than from list order.
			ExtraSettingsDecodingBigEndianForLSU.AddItem(StringLookup.GetString(-766395520), 2, (ParameterSlot)null);
			ExtraSettingsDecodingBigEndianForLSU.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766383382)]);
			ExtraSettingsGroupDecoding.AddOneLineControl(ExtraSettingsDecodingBigEndianForLSU, StringLookup.GetString(-766300574), string.Empty);
			// This combo and the Option combo further down are not stored on the updater and are
			// not wired to Handler, so changing them does not rerun ApplyValues.
			SettingComboBox2 ExtraSettingsDecodingReplaceDataByteMSBWithSign = new SettingComboBox2();
			ExtraSettingsDecodingReplaceDataByteMSBWithSign.AddItem(StringLookup.GetString(-766160180), 0, (ParameterSlot)null);
			ExtraSettingsDecodingReplaceDataByteMSBWithSign.AddItem(StringLookup.GetString(-766395466), 1, (ParameterSlot)null);
			ExtraSettingsDecodingReplaceDataByteMSBWithSign.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766395291)]);
			ExtraSettingsGroupDecoding.CreateOneLineControl(ExtraSettingsDecodingReplaceDataByteMSBWithSign, StringLookup.GetString(-766395382), string.Empty, 10);
			EcuSettingInput ExtraSettingsDecodingAnalogInversionVoltage = new EcuSettingInput();
			ExtraSettingsDecodingAnalogInversionVoltage.Bind(Owner.SettingsHandler[StringLookup.GetString(-766395348)]);
			ExtraSettingsGroupDecoding.CreateOneLineControl(ExtraSettingsDecodingAnalogInversionVoltage, StringLookup.GetString(-766395330), StringLookup.GetString(-766000775), 10);
			EcuSettingInput ExtraSettingsDecodingAllowSlopUpAfterDownSlope = new EcuSettingInput();
			ExtraSettingsDecodingAllowSlopUpAfterDownSlope.Bind(Owner.SettingsHandler[StringLookup.GetString(-766395195)]);
			ExtraSettingsGroupDecoding.CreateOneLineControl(ExtraSettingsDecodingAllowSlopUpAfterDownSlope, StringLookup.GetString(-766395166), StringLookup.GetString(-766087857), 10);
			ExtraSettingsGroupDecoding.AddGroup(StringLookup.GetString(-766395259), false, false);
			SettingComboBox2 ExtraSettingsDecodingAnalogInput = new SettingComboBox2();
			Updater.ModeSwitch = ExtraSettingsDecodingAnalogInput;
			ExtraSettingsDecodingAnalogInput.AddItem(StringLookup.GetString(-766160180), 0, (ParameterSlot)null);
			ExtraSettingsDecodingAnalogInput.AddItem(StringLookup.GetString(-766299448), 1, (ParameterSlot)null);
			ExtraSettingsDecodingAnalogInput.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766395243)]);
			ExtraSettingsGroupDecoding.CreateOneLineControl(ExtraSettingsDecodingAnalogInput, StringLookup.GetString(-766395201), string.Empty, 10);
			EcuSettingInput ExtraSettingsDecodingUseMMUMCUAnalogInput = new EcuSettingInput();
			ExtraSettingsDecodingUseMMUMCUAnalogInput.Bind(Owner.SettingsHandler[StringLookup.GetString(-766395065)]);
			// Tagged 1001, the same tag used by the Option row, the preset row and the first of
			// the eight inputs from the loop below.
			ExtraSettingsGroupDecoding.CreateOneLineControl(ExtraSettingsDecodingUseMMUMCUAnalogInput, StringLookup.GetString(-766395013), StringLookup.GetString(-766299934), 1001);
			SettingComboBox2 ExtraSettingsDecodingOption = new SettingComboBox2();
			ExtraSettingsDecodingOption.AddItem(StringLookup.GetString(-766098636), 0, (ParameterSlot)null);
			ExtraSettingsDecodingOption.AddItem(StringLookup.GetString(-766098651), 1, (ParameterSlot)null);
			ExtraSettingsDecodingOption.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766395134)]);
			ExtraSettingsGroupDecoding.CreateOneLineControl(ExtraSettingsDecodingOption, StringLookup.GetString(-766317616), string.Empty, 1001);
			SettingComboBox2 ExtraSettingsDecodingLSUPreset = new SettingComboBox2();
			Updater.RangeSwitch = ExtraSettingsDecodingLSUPreset;
			// The preset values run from 3 to 8, not from 0, so the bound setting holds one of
			// those six numbers.
			ExtraSettingsDecodingLSUPreset.AddItem(StringLookup.GetString(-766300408), 3, (ParameterSlot)null);
			ExtraSettingsDecodingLSUPreset.AddItem(StringLookup.GetString(-766300416), 4, (ParameterSlot)null);
			ExtraSettingsDecodingLSUPreset.AddItem(StringLookup.GetString(-766300392), 5, (ParameterSlot)null);
			ExtraSettingsDecodingLSUPreset.AddItem(StringLookup.GetString(-766300400), 6, (ParameterSlot)null);
			ExtraSettingsDecodingLSUPreset.AddItem(StringLookup.GetString(-766300376), 7, (ParameterSlot)null);
			ExtraSettingsDecodingLSUPreset.AddItem(StringLookup.GetString(-766300384), 8, (ParameterSlot)null);
			ExtraSettingsDecodingLSUPreset.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766395094)]);
			ExtraSettingsGroupDecoding.CreateOneLineControl(ExtraSettingsDecodingLSUPreset, StringLookup.GetString(-766277630), StringLookup.GetString(-766277613), 1001);
			// Adds eight inputs. Each binds to the key prefix followed by the index, so for Index
			// 3 the key is prefix + "3" and the tag is 1003. Because Index only takes the values 1
			// to 8, every pass matches a case and Label is never left empty.
			for (int Index = 1; Index <= 8; Index++)
			{
				string Label = string.Empty;
				switch (Index)
				{
				case 1:
					Label = StringLookup.GetString(-766277581);
					break;
				case 2:
					Label = StringLookup.GetString(-766277438);
					break;
				case 3:
					Label = StringLookup.GetString(-766277423);
					break;
				case 4:
					Label = StringLookup.GetString(-766277408);
					break;
				case 5:
					Label = StringLookup.GetString(-766277377);
					break;
				case 6:
					Label = StringLookup.GetString(-766277490);
					break;
				case 7:
					Label = StringLookup.GetString(-766277475);
					break;
				case 8:
					Label = StringLookup.GetString(-766277460);
					break;
				}
				EcuSettingInput ExtraSettingsDecodingMAPSensor = new EcuSettingInput();
				ExtraSettingsDecodingMAPSensor.Bind(Owner.SettingsHandler[StringLookup.GetString(-766395073) + Index.ToString()]);
				// The row label is the per-index label with a shared suffix appended, and the tag
				// 1000 + Index gives 1001 to 1008.
				ExtraSettingsGroupDecoding.CreateOneLineControl(ExtraSettingsDecodingMAPSensor, Label + StringLookup.GetString(-766260781), string.Empty, 1000 + Index);
			}
			ExtraSettingsGroupDecoding.AddGroup(StringLookup.GetString(-766394943), false, false);
			SettingComboBox2 ExtraSettingsDecodingMAPSensorMapping = new SettingComboBox2();
			Updater.SecondarySwitch = ExtraSettingsDecodingMAPSensorMapping;
			ExtraSettingsDecodingMAPSensorMapping.AddItem(StringLookup.GetString(-766394901), 0, (ParameterSlot)null);
			ExtraSettingsDecodingMAPSensorMapping.AddItem(StringLookup.GetString(-765988516), 1, (ParameterSlot)null);
			ExtraSettingsDecodingMAPSensorMapping.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766394895)]);
			ExtraSettingsGroupDecoding.CreateOneLineControl(ExtraSettingsDecodingMAPSensorMapping, StringLookup.GetString(-766396580), string.Empty, 10);
			// This AddGroup overload takes a number (10) that matches the tag of the table control
			// placed under it. The next group pairs 11 with 11 in the same way.
			ExtraSettingsGroupDecoding.AddGroup(StringLookup.GetString(-766394978), 10, false, false);
			SettingsDisplayControl ExtraSettingRpmDependentAnalogOversamplingIntervalNew = Owner.CreateSettingBinding(StringLookup.GetString(-766103031), ExtraSettingsGroupDecoding);
			ExtraSettingsGroupDecoding.AddTableControl(ExtraSettingRpmDependentAnalogOversamplingIntervalNew, StringLookup.GetString(-766394962), StringLookup.GetString(-766277797), StringLookup.GetString(-766098938), StringLookup.GetString(-766098914), 10);
			ExtraSettingsGroupDecoding.AddGroup(StringLookup.GetString(-766394956), 11, false, false);
			SettingsDisplayControl ExtraSettingRpmDependentTimerFilteringIntervalNew = Owner.CreateSettingBinding(StringLookup.GetString(-766102744), ExtraSettingsGroupDecoding);
			ExtraSettingsGroupDecoding.AddTableControl(ExtraSettingRpmDependentTimerFilteringIntervalNew, StringLookup.GetString(-766394790), StringLookup.GetString(-766394778), StringLookup.GetString(-766098938), StringLookup.GetString(-766098914), 11);
			// The same handler is attached to the commits and SettingLoaded events of four combos
			// and to LoadingCompleted. It is then invoked once so the decoding page starts
			// consistent with the stored values.
			EventHandler Handler = new EventHandler(Updater.ApplyValues);
			ExtraSettingsDecodingBigEndianForLSU.AddSelectionCommitted(Handler);
			ExtraSettingsDecodingBigEndianForLSU.GetSetting().SettingLoaded += Handler;
			ExtraSettingsDecodingMAPSensorMapping.AddSelectionCommitted(Handler);
			ExtraSettingsDecodingMAPSensorMapping.GetSetting().SettingLoaded += Handler;
			ExtraSettingsDecodingAnalogInput.AddSelectionCommitted(Handler);
			ExtraSettingsDecodingAnalogInput.GetSetting().SettingLoaded += Handler;
			ExtraSettingsDecodingLSUPreset.AddSelectionCommitted(Handler);
			ExtraSettingsDecodingLSUPreset.GetSetting().SettingLoaded += Handler;
			Owner.SettingsHandler.LoadingCompleted += Handler;
			Handler(Owner, EventArgs.Empty);
		}
	}

	/// <summary>
	/// Shows and hides numbered groups of one layout based on five selector settings. Context
	/// supplies the settings handler used for the loading check.
	/// </summary>
	private sealed class StatusIndicatorUpdater
	{
		public SettingsLayout Notifier;

		public SettingComboBox2 FirstSelector;

		public SettingComboBox2 SecondSelector;

		public SettingComboBox2 ThirdSelector;

		public SettingComboBox2 FourthSelector;

		public SettingComboBox2 FifthSelector;

		public FormContext Context;

		/// <summary>
		/// Nothing happens while the settings handler is loading. A group set is built only from a
		/// complete set of values. Each run first hides every group it manages and then shows the
		/// ones that apply, so a choice made earlier cannot leave a group visible.
		/// </summary>
		internal void UpdateStatusIndicators(object e, EventArgs p)
		{
			if (Context.Owner.SettingsHandler.IsLoading)
			{
				return;
			}
			Notifier.HideGroup(100);
			Notifier.HideGroup(101);
			Notifier.HideGroup(102);
			// Group 1234 is shown on every run that gets past the loading check.
			Notifier.ShowGroup(1234);
			Notifier.HideGroup(198);
			Notifier.HideGroup(199);
			Notifier.HideGroup(99);
			Notifier.HideGroup(66);
			Notifier.HideGroup(67);
			Notifier.HideGroup(68);
			Notifier.HideGroup(77);
			// The first selector picks the layout. Value 0 shows 66 plus 67 or 68, chosen by the
			// second selector. Value 2 shows only 99. Any other value shows 99, 66 and 77 plus 67
			// or 68.
			if (FirstSelector.GetSetting().ValueIntNoScaleNativeUnit == 0)
			{
				Notifier.ShowGroup(66);
				if (SecondSelector.GetSetting().ValueIntNoScaleNativeUnit == 0)
				{
					Notifier.ShowGroup(67);
				}
				else
				{
					Notifier.ShowGroup(68);
				}
			}
			else if (FirstSelector.GetSetting().ValueIntNoScaleNativeUnit == 2)
			{
				Notifier.ShowGroup(99);
			}
			else
			{
				Notifier.ShowGroup(99);
				Notifier.ShowGroup(66);
				Notifier.ShowGroup(77);
				if (SecondSelector.GetSetting().ValueIntNoScaleNativeUnit == 0)
				{
					Notifier.ShowGroup(67);
				}
				else
				{
					Notifier.ShowGroup(68);
				}
			}
			Notifier.HideGroup(112);
			// Group 112 appears only when the first selector is exactly 1.
			if (FirstSelector.GetSetting().ValueIntNoScaleNativeUnit == 1)
			{
				Notifier.ShowGroup(112);
			}
			Notifier.HideGroup(198);
			Notifier.HideGroup(199);
			Notifier.HideGroup(299);
			Notifier.HideGroup(399);
			Notifier.HideGroup(111);
			// When the first selector is 0, none of 198, 199, 299, 399 or 111 is shown. Example:
			// first 2, third 0, fourth 1, fifth 0 shows 1234, 99, 198, 199 and 299.
			if (FirstSelector.GetSetting().ValueIntNoScaleNativeUnit != 0)
			{
				if (ThirdSelector.GetSetting().ValueIntNoScaleNativeUnit == 0)
				{
					if (FirstSelector.GetSetting().ValueIntNoScaleNativeUnit == 2)
					{
						Notifier.ShowGroup(198);
						if (FourthSelector.GetSetting().ValueIntNoScaleNativeUnit != 0)
						{
							Notifier.ShowGroup(199);
						}
					}
					// 299 follows a third value of 0 for any nonzero first value. 198 and 199 are
					// added only when the first value is 2.
					Notifier.ShowGroup(299);
				}
				else
				{
					Notifier.ShowGroup(399);
				}
				if (FifthSelector.GetSetting().ValueIntNoScaleNativeUnit == 2)
				{
					Notifier.ShowGroup(111);
				}
			}
			// Relayout runs once after all show and hide calls, so the layout is recomputed a
			// single time per update.
			Notifier.Relayout();
		}
	}

	/// <summary>
	/// Event handlers for the general settings page. Each toggle's selected index is copied into
	/// form or static state. The class also holds the unit selectors, the export and import
	/// actions, and an unauthorized-access flag that decides whether group 1 of Notifier is shown.
	/// </summary>
	private sealed class SettingsEventBinder
	{
		public StringSettingItem ToggleA;

		public StringSettingItem ToggleB;

		public SettingsForm2 Owner;

		public StringSettingItem ToggleC;

		public StringSettingItem ToggleD;

		public StringSettingItem ToggleE;

		public StringSettingItem ToggleF;

		public StringSettingItem UnitTemperatureSelector;

		public StringSettingItem UnitPressureSelector;

		public StringSettingItem UnitSpeedSelector;

		public StringSettingItem UnitVolumeSelector;

		public StringSettingItem UnitDistanceSelector;

		public StringSettingItem UnitConsumptionSelector;

		/// <summary>
		/// Set by the first UnauthorizedAccessException reported by ecuSelector. It is cleared by
		/// the next state change of ecuSelector, or by RefreshPanelState while the global flag is
		/// set.
		/// </summary>
		public bool sawUnauthorizedAccess;
		public SettingsLayout Notifier;

		public DataPanel Panel;

		/// <summary>
		/// Tooltip content is enabled only when ToggleA has index 1. Any other index, including a
		/// missing selection, disables it.
		/// </summary>
		internal void RequireFirstToggleOn(object e, EventArgs p)
		{
			HoverTooltip.SetContentEnabled(ToggleA.GetSelectedIndex() == 1);
		}

		/// <summary>
		/// Index 0 sets ViewMode to 0 and index 1 sets it to 1. Any other index leaves ViewMode
		/// unchanged. The same pattern holds for toggles C, E and F.
		/// </summary>
		internal void ApplyToggleBState(object e, EventArgs p)
		{
			if (ToggleB.GetSelectedIndex() == 0)
			{
				Owner.ViewMode = 0;
			}
			if (ToggleB.GetSelectedIndex() == 1)
			{
				Owner.ViewMode = 1;
			}
		}

		internal void ApplyToggleCState(object e, EventArgs p)
		{
			if (ToggleC.GetSelectedIndex() == 0)
			{
				Owner.IsLogging = false;
			}
			if (ToggleC.GetSelectedIndex() == 1)
			{
				Owner.IsLogging = true;
			}
		}

		/// <summary>
		/// The previous value is kept so that LoadingCompleted is resent only when the static flag
		/// actually flips. That event reruns every handler subscribed to it, including the page
		/// updaters built in this class.
		/// </summary>
		internal void ApplyToggleDState(object e, EventArgs p)
		{
			bool ShowAllRpmCells_OLD = SettingsForm2.IsTuningUnlocked;
			if (ToggleD.GetSelectedIndex() == 0)
			{
				SettingsForm2.IsTuningUnlocked = false;
			}
			if (ToggleD.GetSelectedIndex() == 1)
			{
				SettingsForm2.IsTuningUnlocked = true;
			}
			if (ShowAllRpmCells_OLD != SettingsForm2.IsTuningUnlocked)
			{
				Owner.SettingsHandler.SendLoadingCompletedEvent();
			}
		}

		internal void ApplyToggleEState(object e, EventArgs p)
		{
			if (ToggleE.GetSelectedIndex() == 0)
			{
				Owner.IsCompact = false;
			}
			if (ToggleE.GetSelectedIndex() == 1)
			{
				Owner.IsCompact = true;
			}
		}

		/// <summary>
		/// After the static flag is set, the ECU selector is disabled while the flag is on.
		/// RefreshPanelState then runs, which clears sawUnauthorizedAccess when the flag is set.
		/// </summary>
		internal void ApplyToggleFState(object e, EventArgs p)
		{
			if (ToggleF.GetSelectedIndex() == 0)
			{
				SettingsForm2.SetGlobalFlag(false);
			}
			if (ToggleF.GetSelectedIndex() == 1)
			{
				SettingsForm2.SetGlobalFlag(true);
			}
			Owner.ecuSelector.SetEnabled(!SettingsForm2.IsGlobalFlagSet());
			RefreshPanelState();
		}

		/// <summary>
		/// Each selector index is compared with the current static unit and cast directly to the
		/// unit enum. The item order of each selector must therefore match the enum's numeric
		/// values. Example: temperature index 1 while the current unit is 0 assigns unit 1 and
		/// marks Changed.
		/// </summary>
		internal void ApplyUnitSelections(object e, EventArgs p)
		{
			bool Changed = false;
			if (UnitTemperatureSelector.GetSelectedIndex() != (int)UnitSettings.TemperatureUnit)
			{
				UnitSettings.TemperatureUnit = (UnitSettings.UnitsTemperature)UnitTemperatureSelector.GetSelectedIndex();
				Changed = true;
			}
			if (UnitPressureSelector.GetSelectedIndex() != (int)UnitSettings.current)
			{
				UnitSettings.current = (UnitSettings.UnitsPressure)UnitPressureSelector.GetSelectedIndex();
				Changed = true;
			}
			if (UnitSpeedSelector.GetSelectedIndex() != (int)UnitSettings.SpeedUnit)
			{
				UnitSettings.SpeedUnit = (UnitSettings.UnitsSpeed)UnitSpeedSelector.GetSelectedIndex();
				Changed = true;
			}
			if (UnitVolumeSelector.GetSelectedIndex() != (int)UnitSettings.VolumeUnit)
			{
				UnitSettings.VolumeUnit = (UnitSettings.UnitsVolume)UnitVolumeSelector.GetSelectedIndex();
				Changed = true;
			}
			if (UnitDistanceSelector.GetSelectedIndex() != (int)UnitSettings.CurrentUnits)
			{
				UnitSettings.CurrentUnits = (UnitSettings.UnitsDistance)UnitDistanceSelector.GetSelectedIndex();
				Changed = true;
			}
			if (UnitConsumptionSelector.GetSelectedIndex() != (int)UnitSettings.ConsumptionUnit)
			{
				UnitSettings.ConsumptionUnit = (UnitSettings.UnitsConsumption)UnitConsumptionSelector.GetSelectedIndex();
				Changed = true;
			}
			// Texts are refreshed only when at least one unit differed. Pages are skipped unless
			// they have a plotController and IsEcuMatch returns true.
			// SendLoadedEventForAllSettings then lets SettingLoaded subscribers recompute their
			// displays.
			if (Changed)
			{
				foreach (DataPanel CurrentExtra in Owner.pages)
				{
					if (CurrentExtra.plotController != null && CurrentExtra.IsEcuMatch())
					{
						foreach (SettingControlBase Item in CurrentExtra.plotController.GetControls())
						{
							Item.UpdateTexts();
						}
					}
				}
				Owner.SettingsHandler.SendLoadedEventForAllSettings();
			}
		}

		/// <summary>
		/// Saves only after the dialog returns OK with a non-empty file name. SaveLayoutState runs
		/// on the owner before AppSettings writes the file.
		/// </summary>
		internal void ExportSettingsFile(object e, EventArgs p)
		{
			SaveFileDialog SaveFileDialog = new SaveFileDialog();
			SaveFileDialog.Filter = StringLookup.GetString(-766379892);
			SaveFileDialog.Title = StringLookup.GetString(-766379858);
			SaveFileDialog.FileName = StringLookup.GetString(-766379852);
			if (SaveFileDialog.ShowDialog() == DialogResult.OK)
			{
				if (SaveFileDialog.FileName != string.Empty)
				{
					Owner.SaveLayoutState();
					AppSettings.ExportToFile(SaveFileDialog.FileName);
				}
			}
		}

		/// <summary>
		/// Imports a settings file after the user confirms, and Cancel returns with nothing
		/// changed. Next it saves the current ECU settings to a temporary file, starts a hidden
		/// helper process whose arguments include this executable's path and that file, and exits
		/// the application.
		/// </summary>
		internal void ImportSettingsFile(object e, EventArgs p)
		{
			DateTime Now = default;
			OpenFileDialog OpenFileDialog = new OpenFileDialog();
			OpenFileDialog.Filter = StringLookup.GetString(-766379892);
			OpenFileDialog.Title = StringLookup.GetString(-766379683);
			if (OpenFileDialog.ShowDialog() == DialogResult.OK)
			{
				if (OpenFileDialog.FileName != string.Empty)
				{
					if (MessageBoxHelper.ShowMessage(StringLookup.GetString(-766379658), string.Empty, MessageBoxButtons.OKCancel, MessageBoxIcon.Question, string.Empty, string.Empty, string.Empty, null, null, null) == DialogResult.Cancel)
					{
						return;
					}
					AppSettings.ImportFromFile(OpenFileDialog.FileName);
					AppSettings.ImportPending = true;
					string Base64ZipFile = Path.GetTempPath();
					// DateTime.Now is read once, so the year, month, day, hour and minute placed
					// in the name all come from the same moment. They fill format items 1 to 5,
					// and the hardware serial fills item 0.
					Now = DateTime.Now;
					Base64ZipFile = string.Format(Base64ZipFile + StringLookup.GetString(-766379743), Owner.SettingsHandler.ecuVersion.hwSerial, Now.Year, Now.Month, Now.Day, Now.Hour, Now.Minute);
					// SaveSettingsToFile returns the path it used. That returned path, not the
					// formatted one, is what goes into the process arguments.
					Base64ZipFile = Owner.SettingsHandler.SaveSettingsToFile(Base64ZipFile, false);
					ProcessStartInfo ProcessStartInfo = new ProcessStartInfo();
					ProcessStartInfo.Arguments = StringLookup.GetString(-766379525) + Application.ExecutablePath + StringLookup.GetString(-766034957) + Base64ZipFile + StringLookup.GetString(-766035059);
					ProcessStartInfo.WindowStyle = ProcessWindowStyle.Hidden;
					ProcessStartInfo.CreateNoWindow = true;
					ProcessStartInfo.FileName = StringLookup.GetString(-766379619);
					Process.Start(ProcessStartInfo);
					Application.Exit();
				}
			}
		}

		/// <summary>
		/// The first SetGroupHidden call is overridden by the second. The net result is that group
		/// 1 is visible only while sawUnauthorizedAccess is true, and a set global flag always
		/// hides it because the flag is cleared first.
		/// </summary>
		internal void RefreshPanelState()
		{
			if (SettingsForm2.IsGlobalFlagSet())
			{
				sawUnauthorizedAccess = false;
			}
			Notifier.SetGroupHidden(1, true);
			Notifier.SetGroupHidden(1, !sawUnauthorizedAccess);
			Notifier.Relayout();
		}

		/// <summary>
		/// Receives global-flag changes and mirrors them into ToggleF, as value 1 for true and 0
		/// for false, before refreshing the group.
		/// </summary>
		internal void OnStateChanged(object e, bool p)
		{
			ToggleF.TrySelectValue(p ? 1 : 0);
			RefreshPanelState();
		}

		/// <summary>
		/// Registers three handlers. The failure handler records only the first
		/// UnauthorizedAccessException until the flag is cleared again. The state handler clears
		/// the flag. The global-flag handler routes to OnStateChanged.
		/// </summary>
		internal void SubscribeErrorHandlers(object e, EventArgs p)
		{
			Owner.ecuSelector.AddFailureHandler(delegate(object sender, FailureEventArgs args)
			{
				if (args.GetError() is UnauthorizedAccessException && !sawUnauthorizedAccess)
				{
					sawUnauthorizedAccess = true;
					// The refresh is skipped while the panel is hidden. The recorded flag is
					// applied by the next RefreshPanelState call, for example through
					// RefreshOnEvent.
					if (Panel.Visible)
					{
						RefreshPanelState();
					}
				}
			});
			Owner.ecuSelector.AddStateChangedHandler(delegate(object sender, BoolEventArgs args)
			{
				if (sawUnauthorizedAccess)
				{
					sawUnauthorizedAccess = false;
					if (Panel.Visible)
					{
						RefreshPanelState();
					}
				}
			});
			SettingsForm2.AddGlobalFlagHandler(new EventHandler<bool>(OnStateChanged));
		}

		internal void RefreshOnEvent(object e, EventArgs p)
		{
			RefreshPanelState();
		}
	}

	private sealed class PageStateA35
	{
		public DataPanel Setting;

		public SettingsForm2 Owner;

		/// <summary>
		/// Builds the brightness page with the usual pattern. The updater receives the layout and
		/// two combos, and UpdateStatus is wired to their commits, their SettingLoaded events and
		/// LoadingCompleted, then called once.
		/// </summary>
		internal void BuildViewPanel(object e, EventArgs p)
		{
			StatusIndicatorUpdater2 Updater = new StatusIndicatorUpdater2();
			Updater.Source = this;
			SettingsLayout ExtraSettingsBottomGroupBrightness = new SettingsLayout(Setting);
			Updater.Grid = ExtraSettingsBottomGroupBrightness;
			ExtraSettingsBottomGroupBrightness.AddGroup(StringLookup.GetString(-766431253), false, false);
			SettingComboBox2 ExtraSettingsBottomGaugeBrightness = new SettingComboBox2();
			Updater.PrimarySetting = ExtraSettingsBottomGaugeBrightness;
			ExtraSettingsBottomGaugeBrightness.AddItem(StringLookup.GetString(-766301270), 0, (ParameterSlot)null);
			ExtraSettingsBottomGaugeBrightness.AddItem(StringLookup.GetString(-766300574), 1, (ParameterSlot)null);
			ExtraSettingsBottomGaugeBrightness.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766431243)]);
			ExtraSettingsBottomGroupBrightness.AddOneLineControl(ExtraSettingsBottomGaugeBrightness, StringLookup.GetString(-766431253), string.Empty);
			ExtraSettingsBottomGroupBrightness.AddGroup(StringLookup.GetString(-766431329), false, false);
			EcuSettingInput ExtraSettingsBottomBrightness = new EcuSettingInput();
			ExtraSettingsBottomBrightness.Bind(Owner.SettingsHandler[StringLookup.GetString(-766431328)]);
			ExtraSettingsBottomGroupBrightness.CreateOneLineControl(ExtraSettingsBottomBrightness, StringLookup.GetString(-766431158), string.Empty, 10);
			EcuSettingInput ExtraSettingsBottomBrightnessAutoDimAfterHours = new EcuSettingInput();
			ExtraSettingsBottomBrightnessAutoDimAfterHours.Bind(Owner.SettingsHandler[StringLookup.GetString(-766431149)]);
			ExtraSettingsBottomGroupBrightness.CreateOneLineControl(ExtraSettingsBottomBrightnessAutoDimAfterHours, StringLookup.GetString(-766431107), StringLookup.GetString(-766119691), 10);
			ExtraSettingsBottomGroupBrightness.AddGroup(StringLookup.GetString(-766431226), false, false);
			SettingComboBox2 ExtraSettingsBottomGaugeOn_GreenLight = new SettingComboBox2();
			Updater.SecondarySetting = ExtraSettingsBottomGaugeOn_GreenLight;
			ExtraSettingsBottomGaugeOn_GreenLight.AddItem(StringLookup.GetString(-766431187), 0, (ParameterSlot)null);
			ExtraSettingsBottomGaugeOn_GreenLight.AddItem(StringLookup.GetString(-766098867), 1, (ParameterSlot)null);
			ExtraSettingsBottomGaugeOn_GreenLight.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766431170)]);
			ExtraSettingsBottomGroupBrightness.CreateOneLineControl(ExtraSettingsBottomGaugeOn_GreenLight, StringLookup.GetString(-766320104), string.Empty, 10);
			SettingsDisplayControl ExtraSettingsBottomGaugeOnSelectGreenLight = Owner.CreateSettingBinding(StringLookup.GetString(-766431015), ExtraSettingsBottomGroupBrightness);
			// Passed two empty strings and tag 22. The gauge panel below is added with tag 21.
			ExtraSettingsBottomGroupBrightness.AddTableControl(ExtraSettingsBottomGaugeOnSelectGreenLight, StringLookup.GetString(-766431253), StringLookup.GetString(-766431006), string.Empty, string.Empty, 22);
			// Like the communication panel, this one needs both settings, a realtime value index,
			// both handlers, the layout and the theme before it is added to the layout.
			EcuSettingPanel ExtraSettingsBottomGaugePanel = new EcuSettingPanel();
			ExtraSettingsBottomGaugePanel.SetSecondarySetting(Owner.SettingsHandler[StringLookup.GetString(-766431094)]);
			ExtraSettingsBottomGaugePanel.SetPrimarySetting(Owner.SettingsHandler[StringLookup.GetString(-766431085)]);
			ExtraSettingsBottomGaugePanel.SetValueIndex(Owner.RealtimeData[StringLookup.GetString(-765997996)].GetIndex());
			ExtraSettingsBottomGaugePanel.realtimeHandler = Owner.RealtimeData;
			ExtraSettingsBottomGaugePanel.SetDisplayOptions(ExtraSettingsBottomGroupBrightness);
			ExtraSettingsBottomGaugePanel.settingsHandler = Owner.SettingsHandler;
			ExtraSettingsBottomGaugePanel.connectionInfo = Owner.DefaultTheme;
			ExtraSettingsBottomGroupBrightness.AddTableControl(ExtraSettingsBottomGaugePanel, StringLookup.GetString(-766431253), StringLookup.GetString(-766431006), StringLookup.GetString(-766431043), 21);
			EventHandler Handler = new EventHandler(Updater.UpdateStatus);
			ExtraSettingsBottomGaugeBrightness.AddSelectionCommitted(Handler);
			ExtraSettingsBottomGaugeBrightness.GetSetting().SettingLoaded += Handler;
			ExtraSettingsBottomGaugeOn_GreenLight.AddSelectionCommitted(Handler);
			ExtraSettingsBottomGaugeOn_GreenLight.GetSetting().SettingLoaded += Handler;
			Owner.SettingsHandler.LoadingCompleted += Handler;
			Handler(Owner, EventArgs.Empty);
		}
	}

	/// <summary>
	/// Places a button next to an anchor input and shows or hides groups 10, 30 and 101 to 106
	/// according to four selector settings.
	/// </summary>
	private sealed class AdvancedContext
	{
		public AutoSizeButton Panel;

		public SettingsLayout Notifier;

		public EcuSettingInput Anchor;

		public SettingComboBox2 FirstSelector;

		public SettingComboBox2 SecondSelector;

		public SettingComboBox2 ThirdSelector;

		public SettingComboBox2 FourthSelector;

		public AdvancedPageBuilder Context;

		/// <summary>
		/// The button goes 50 pixels to the right of the anchor's right edge, level with its top.
		/// For example, Right 200 and Top 40 give (250, 40), which GetControlLocation converts
		/// relative to the anchor. BringToFront keeps the button above overlapping controls.
		/// </summary>
		internal void PositionPanel(object e, EventArgs p)
		{
			Panel.Location = Notifier.GetControlLocation(new Point(Anchor.Right + 50, Anchor.Top), Anchor);
			Panel.BringToFront();
		}

		/// <summary>
		/// Skipped while settings are loading. The button's visibility always matches group 10, and
		/// both are shown only when the first selector is 0.
		/// </summary>
		internal void RefreshPanelVisibility(object e, EventArgs p)
		{
			if (Context.ParentForm.SettingsHandler.IsLoading)
			{
				return;
			}
			if (FirstSelector.GetSetting().ValueIntNoScaleNativeUnit == 0)
			{
				Notifier.ShowGroup(10);
				Panel.Visible = true;
			}
			else
			{
				Notifier.HideGroup(10);
				Panel.Visible = false;
			}
			Notifier.HideGroup(30);
			if (SecondSelector.GetSetting().ValueIntNoScaleNativeUnit != 0)
			{
				Notifier.ShowGroup(30);
			}
			int I = 4;
			if (ThirdSelector.GetSetting().ValueIntNoScaleNativeUnit == 4)
			{
				I = 5;
			}
			for (int J = 1; J <= 6; J++)
			{
				if (I >= J && FourthSelector.GetSetting().ValueIntNoScaleNativeUnit != 0)
				{
					Notifier.ShowGroup(100 + J);
				}
				else
				{
					Notifier.HideGroup(100 + J);
				}
			}
			Notifier.Relayout();
		}
	}

	/// <summary>
	/// Builds one small numbered group. Setting, Index and Owner must be set before BuildItem runs,
	/// because Index selects both the group title and the setting keys.
	/// </summary>
	private sealed class ItemBuilder
	{
		public DataPanel Setting;

		public int Index;

		public SettingsForm2 Owner;

		/// <summary>
		/// No handlers are attached here. The two controls are bound and the layout is recomputed
		/// once with Relayout.
		/// </summary>
		internal void BuildItem(object e, EventArgs p)
		{
			SettingsLayout Group = new SettingsLayout(Setting);
			Group.AddGroup(StringLookup.GetString(-766322250) + Index.ToString(), false, false);
			SettingComboBox2 ExtraSettingsBottomGaugeColorTopOfRevLimiter_Red = new SettingComboBox2();
			// Items are listed with values 2, 1, 3, so the display order differs from the numeric
			// order of the stored values.
			ExtraSettingsBottomGaugeColorTopOfRevLimiter_Red.AddItem(StringLookup.GetString(-766322071), 2, (ParameterSlot)null);
			ExtraSettingsBottomGaugeColorTopOfRevLimiter_Red.AddItem(StringLookup.GetString(-766322053), 1, (ParameterSlot)null);
			ExtraSettingsBottomGaugeColorTopOfRevLimiter_Red.AddItem(StringLookup.GetString(-766322162), 3, (ParameterSlot)null);
			// The key is a prefix, the index and a suffix. For Index 2 it is prefix + "2" +
			// suffix, and the second control uses a different suffix.
			ExtraSettingsBottomGaugeColorTopOfRevLimiter_Red.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766322151) + Index.ToString() + StringLookup.GetString(-766322135)]);
			Group.AddOneLineControl(ExtraSettingsBottomGaugeColorTopOfRevLimiter_Red, StringLookup.GetString(-766322139), string.Empty);
			EcuSettingInput ExtraSettingsBottomGaugeColorTopOfRevLimiter_Off = new EcuSettingInput();
			ExtraSettingsBottomGaugeColorTopOfRevLimiter_Off.Bind(Owner.SettingsHandler[StringLookup.GetString(-766322151) + Index.ToString() + StringLookup.GetString(-766321976)]);
			Group.AddOneLineControl(ExtraSettingsBottomGaugeColorTopOfRevLimiter_Off, StringLookup.GetString(-766321980), StringLookup.GetString(-766087857));
			Group.Relayout();
		}
	}

	private sealed partial class ItemState
	{
		public SettingsLayout Notifier;

		public SettingComboBox2 FirstSelector;

		public SettingComboBox2 FlagSource;

		public ItemPageBuilder2 Host;
	}
}
