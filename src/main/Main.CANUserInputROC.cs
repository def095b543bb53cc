/*
 * Builds the configuration pages for user CAN input values and rate-of-change channels, and keeps
 * the display names and units of math and rate-of-change channels in step with their settings.
 * Each page is added to the settings tree right away, but its controls are built only when the
 * page's CreatePageEvent fires. Each control is linked to a setting in settingsHandler, looked up
 * by a key made from an optional prefix, the one-based channel number and a field name. Controls
 * carry group ids, and a hide handler first hides those groups and then shows the ones the current
 * Enable and Timeout values call for. That handler does nothing while settings are loading and
 * runs again on LoadingCompleted. Realtime data events update a current-value label, and the name
 * handlers push setting text into realtime items.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO.Ports;
using System.Threading;
using System.Drawing;
using System.Runtime.CompilerServices;
using FenleLin.ECUCom;
using CaltaVex;
using FenleLin;
using FenleLin.Helpers;
using FenleLin.ECUGuiCtrl;
using System.Xml.Serialization;
using System.Linq.Expressions;

namespace main
{
    public partial class Main : Form
    {
		/// <summary>
		/// canInputIndex is zero-based, and ecuIndex decides both the setting key prefix and which
		/// controls the page gets. MAINECU pages get the bus, scale and destination controls, and
		/// for inputs 1 to 12 also the OBD2 and mask controls.
		/// </summary>
		void AddSettingsPage_CANUserInputValue(TreeNode treeNodeParent, ECUSetting.ControllerId ecuIndex, int canInputIndex)
		{
			// Setting keys use one-based numbers, so index 0 maps to keys such as "CANInVal 1
			// Enable".
			int logicNumber = canInputIndex + 1;

			// Main page
			var SettingsPage = new SettingsPanelPage(GetUserCANPageName(logicNumber, ecuIndex), this, "settings-can-inputs", 42);
			// The tree node exists from here on, even though the page's controls are only created
			// later in CreatePageEvent.
			TreeNode thisNode = AddSettingsPage(SettingsPage, treeNodeParent);


			// Only Pdm1 gets a prefix. For example, Pdm1 with index 2 gives "PDM1 CANInVal 3
			// Enable", and every other controller id uses keys with no prefix.
			string settingNamePrefix = "";
			if (ecuIndex == ECUSetting.ControllerId.Pdm1)
				settingNamePrefix = "PDM1 ";

			// This is subscribed outside CreatePageEvent, so the tree node is renamed whenever the
			// TextName setting changes, even if the page has never been opened. Tag holds the name
			// and SettingsPage.Name mirrors it.
			settingsHandler[settingNamePrefix + "CANInVal " + logicNumber + " TextName"].SettingChanged += delegate (object a, EventArgs b)
			{
				thisNode.Tag = GetUserCANPageName(logicNumber, ecuIndex);
				SettingsPage.Name = thisNode.Tag as string;
				UpdateTreeNodeName(thisNode);
			};

			// Create page event
			SettingsPage.CreatePageEvent += delegate (object a, EventArgs b)
			{
				// Create form
				var formGen = new AutoFormGenerator(SettingsPage);
				{
					//
					// Main settings panel
					//
					formGen.AddGroupBox("CAN input value " + logicNumber);

					// Enable
					var EnableCombo = new LinkedComboBox();
					// The hide handler reads the stored value: 0 hides groups 1, 101, 102 and
					// 1001, 1 shows the CAN message group 101, and 2 shows the OBD2 group 102
					// instead.
					EnableCombo.AddOption("Disabled", 0);
					EnableCombo.AddOption("Enable, CAN Message Input", 1);

					// The OBD2 option, value 2, is offered only for MAINECU inputs 1 to 12, the
					// same inputs that get the OBD2 controls below.
					if (ecuIndex == ECUSetting.ControllerId.MAINECU)
						if (logicNumber <= 12)
							EnableCombo.AddOption("Enable, OBD2 Input", 2);

					EnableCombo.Link(settingsHandler[settingNamePrefix + "CANInVal " + logicNumber + " Enable"]);
					formGen.AddOneLineItem(EnableCombo, "Enable");

					// The bus selector exists only on MAINECU pages. It is in group 1, so it is
					// visible whenever the input is enabled.
					if (ecuIndex == ECUSetting.ControllerId.MAINECU)
					{
						var CANBusCombo = new LinkedComboBox();
						CANBusCombo.AddOption("CAN 1", 0);
						CANBusCombo.AddOption("CAN 2", 1);
						CANBusCombo.Link(settingsHandler[settingNamePrefix + "CANInVal " + logicNumber + " Bus"]);
						formGen.AddOneLineItem(CANBusCombo, "CAN Bus", "", 1);
					}

					// CAN msg id
					var canMsgIdTextbox = new LinkedNumericTextBox();
					// The message id is edited in hex. Group 101 is shown only when Enable is 1 or
					// any nonzero value other than 2.
					canMsgIdTextbox.Hexadecimal = true;
					canMsgIdTextbox.Link(settingsHandler[settingNamePrefix + "CANInVal " + logicNumber + " MsgID"]);
					formGen.AddOneLineItem(canMsgIdTextbox, "CAN Message ID", "", 101);

					// The OBD2 controls go into group 102, which the hide handler shows only when
					// Enable is 2.
					if (ecuIndex == ECUSetting.ControllerId.MAINECU)
					if (logicNumber <= 12)
					{
						// OBD2 PID
						var OBD2PidTextbox = new LinkedNumericTextBox();
						OBD2PidTextbox.Hexadecimal = true;
						OBD2PidTextbox.Link(settingsHandler[settingNamePrefix + "CANInVal " + logicNumber + " OBD2 PID"]);
						formGen.AddOneLineItem(OBD2PidTextbox, "OBD2 PID", "", 102);

						var ECUidCombo = new LinkedComboBox();
						

						// The setting stores the option value, 0 to 7 or 0xff for broadcast. The
						// labels only show the request and response identifiers to the user.
						ECUidCombo.AddOption("ECU 1 (0x7E0/0x7E8)", 0);
						ECUidCombo.AddOption("ECU 2 (0x7E1/0x7E9)", 1);
						ECUidCombo.AddOption("ECU 3 (0x7E2/0x7EA)", 2);
						ECUidCombo.AddOption("ECU 4 (0x7E3/0x7EB)", 3);
						ECUidCombo.AddOption("ECU 5 (0x7E4/0x7EC)", 4);
						ECUidCombo.AddOption("ECU 6 (0x7E5/0x7ED)", 5);
						ECUidCombo.AddOption("ECU 7 (0x7E6/0x7EE)", 6);
						ECUidCombo.AddOption("ECU 8 (0x7E7/0x7EF)", 7);
						ECUidCombo.AddOption("Broadcast (0x7DF/0x7E8-0x7EF)", 0xff);

						ECUidCombo.Link(settingsHandler[settingNamePrefix + "CANInVal " + logicNumber + " OBD2 IDOffset"]);
						formGen.AddOneLineItem(ECUidCombo, "OBD2 ECU", "", 102);


						var RequestRateCombo = new LinkedComboBox();
						// Listen only is stored as 0xff. For each request rate, rate times stored
						// value is 100 (1×100, 5×20, 10×10, 20×5), so a faster rate stores a
						// smaller number.
						RequestRateCombo.AddOption("Listen only", 0xff);
						RequestRateCombo.AddOption("1Hz", 100);
						RequestRateCombo.AddOption("5Hz", 20);
						RequestRateCombo.AddOption("10Hz", 10);
						RequestRateCombo.AddOption("20Hz", 5);

						RequestRateCombo.Link(settingsHandler[settingNamePrefix + "CANInVal " + logicNumber + " OBD2 Rate"]);
						formGen.AddOneLineItem(RequestRateCombo, "OBD2 Requst Rate", "", 102);
					}

					//
					// Timeout
					//
					formGen.AddGroupBox("Timeout", 1);

					// Timeout enable is in group 1 and drives whether the timeout time in group
					// 1001 is shown.
					var TimeoutEnableCombo = new LinkedComboBox();
					TimeoutEnableCombo.AddOption("Disabled", 0);
					TimeoutEnableCombo.AddOption("Enable", 1);
					TimeoutEnableCombo.Link(settingsHandler[settingNamePrefix + "CANInVal " + logicNumber + " Timeout Enable"]);
					formGen.AddOneLineItem(TimeoutEnableCombo, "Timeout", "", 1);

					var timeoutTimeTextbox = new LinkedNumericTextBox();
					timeoutTimeTextbox.Link(settingsHandler[settingNamePrefix + "CANInVal " + logicNumber + " Timeout Time"]);
					// Group 1001 is shown only when the input is enabled and the timeout enable
					// value is nonzero.
					formGen.AddOneLineItem(timeoutTimeTextbox, "Timeout Time", "sec", 1001);

					//
					// Data
					//
					formGen.AddGroupBox("Data", 1);
					// The data layout settings sit in group 1: byte offset, endianness and value
					// type.
					var CANValOffsetTextbox = new LinkedNumericTextBox();
					CANValOffsetTextbox.Link(settingsHandler[settingNamePrefix + "CANInVal " + logicNumber + " ByteOffset"]);
					formGen.AddOneLineItem(CANValOffsetTextbox, "ByteOffset", "", 1);

					var ByteOrderCombo = new LinkedComboBox();
					ByteOrderCombo.AddOption("Little endian", 0);
					ByteOrderCombo.AddOption("Big endian", 1);
					ByteOrderCombo.Link(settingsHandler[settingNamePrefix + "CANInVal " + logicNumber + " ByteOrder"]);
					formGen.AddOneLineItem(ByteOrderCombo, "Endian", "", 1);

					var typeCombo = new LinkedComboBox();
					// Type codes go in pairs by width: even codes are signed and odd codes
					// unsigned, for 8, 16 and 32 bits.
					typeCombo.AddOption("signed 8 bit", 0);
					typeCombo.AddOption("unsigned 8 bit", 1);
					typeCombo.AddOption("signed 16 bit", 2);
					typeCombo.AddOption("unsigned 16 bit", 3);
					typeCombo.AddOption("signed 32 bit", 4);
					typeCombo.AddOption("unsigned 32 bit", 5);
					typeCombo.Link(settingsHandler[settingNamePrefix + "CANInVal " + logicNumber + " ValueType"]);
					formGen.AddOneLineItem(typeCombo, "Type", "", 1);

					// The mask field, shown in hex, has the same MAINECU and input 1 to 12 limit
					// as the OBD2 controls.
					if (ecuIndex == ECUSetting.ControllerId.MAINECU)
					if (logicNumber <= 12)
					{
						var maskTextbox = new LinkedNumericTextBox();
						maskTextbox.Link(settingsHandler[settingNamePrefix + "CANInVal " + logicNumber + " Mask"]);
						maskTextbox.Hexadecimal = true;
						formGen.AddOneLineItem(maskTextbox, "Mask", "", 1);
					}

					//
					// Value conversion
					//
					formGen.AddGroupBox("Value conversion (analog)", 1);

					// Value - Offset
					var CANValOffsetValTextbox = new LinkedNumericTextBox();
					CANValOffsetValTextbox.Link(settingsHandler[settingNamePrefix + "CANInVal " + logicNumber + " ValOffset"]);
					// The help text gives the conversion. For example, Indata 100, Offset -20,
					// Multiplier 3, Divider 2 and Resolution 0.1 give 0.1×80×3/2 = 12.
					formGen.AddOneLineItem(CANValOffsetValTextbox, "Offset", "Value = Resolution*(Indata+Offset)*Multiplier/Divider", 1);

					// Value - Mult
					var CANValMultTextbox = new LinkedNumericTextBox();
					CANValMultTextbox.Link(settingsHandler[settingNamePrefix + "CANInVal " + logicNumber + " ValMult"]);
					formGen.AddOneLineItem(CANValMultTextbox, "Multiplier", "", 1);

					// Div
					var CANValDivTextbox = new LinkedNumericTextBox();
					CANValDivTextbox.Link(settingsHandler[settingNamePrefix + "CANInVal " + logicNumber + " ValDiv"]);
					formGen.AddOneLineItem(CANValDivTextbox, "Divider", "", 1);

					if (ecuIndex == ECUSetting.ControllerId.MAINECU)
					{
						// Scale 
						var ScaleCombo = new LinkedComboBox();
						// The resolution list comes from the shared helper below, so only MAINECU
						// pages offer a Resolution choice.
						AddScaleSettingsToComboBox(ScaleCombo);

						ScaleCombo.Link(settingsHandler[settingNamePrefix + "CANInVal " + logicNumber + " Scale"]);
						formGen.AddOneLineItem(ScaleCombo, "Resolution", "", 1);
					}
					//
					// Value usage
					//
					formGen.AddGroupBox("Value usage (analog)", 1);
					// TextName
					var CANValTextName = new LinkedTextBox();
					// Editing this box changes the TextName setting, which fires the rename
					// handler subscribed above.
					CANValTextName.Link(settingsHandler[settingNamePrefix + "CANInVal " + logicNumber + " TextName"]);
					formGen.AddOneLineItem(CANValTextName, "Name", "", 1);

					// TextUnit
					var CANValTextUnit = new LinkedTextBox();
					CANValTextUnit.Link(settingsHandler[settingNamePrefix + "CANInVal " + logicNumber + " TextUnit"]);
					formGen.AddOneLineItem(CANValTextUnit, "Unit", "", 1);

					if (ecuIndex == ECUSetting.ControllerId.MAINECU)
					{
						// Mux
						var MuxCombo = new LinkedComboBox();
						// Destinations come from the INTERNAL sensor class list and are offered
						// only on MAINECU pages.
						AddSensorClass(MuxCombo, AINFunctions.AINSensorClassInputTypes.INTERNAL);
						MuxCombo.Link(settingsHandler[settingNamePrefix + "CANInVal " + logicNumber + " Destination"]);
						formGen.AddOneLineItem(MuxCombo, "Destination", "", 1);
					}

					// Current value
					Label currentValueLabel = new Label();
					currentValueLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
					currentValueLabel.AutoSize = true;
					// The label starts red and "Disconnected" until the first realtime update
					// finds a value.
					currentValueLabel.Text = "Disconnected";
					currentValueLabel.ForeColor = System.Drawing.Color.Red;
					formGen.AddOneLineItem(currentValueLabel, "Current value", "", 1);


					//
					// Value usage - digital input 1
					//
					formGen.AddGroupBox("Value usage, Digital input 1", 1);

					// Each digital input uses a hex bit mask, a mode (0 to 3, from momentary to
					// latching with kept state) and an input function.
					var BoolNrTextbox = new LinkedNumericTextBox();
					BoolNrTextbox.Hexadecimal = true;
					BoolNrTextbox.Link(settingsHandler[settingNamePrefix + "CANInVal " + logicNumber + " Bitmask"]);
					formGen.AddOneLineItem(BoolNrTextbox, "Bit mask 1", "", 1);

					var ModeCombo = new LinkedComboBox();
					ModeCombo.AddOption("Momentary", 0);
					ModeCombo.AddOption("Inverted Momentary", 1);
					ModeCombo.AddOption("Latching", 2);
					ModeCombo.AddOption("Latching, keep state at power off", 3);
					ModeCombo.Link(settingsHandler[settingNamePrefix + "CANInVal " + logicNumber + " Invertbit"]);
					formGen.AddOneLineItem(ModeCombo, "Mode 1", "", 1);

					var FunctionCombo = new LinkedComboBox();
					// The function list depends on the controller: PDM functions for Pdm1 and
					// virtual DIN options for all others.
					if (ecuIndex == ECUSetting.ControllerId.Pdm1)
						AddPDMDinFunctionsToCombo(FunctionCombo);
					else
						AddDINOptions(FunctionCombo, DinType.Virtual);
					FunctionCombo.Link(settingsHandler[settingNamePrefix + "CANInVal " + logicNumber + " Pinfunc"]);
					formGen.AddOneLineItem(FunctionCombo, "Input function 1", "", 1);


					//
					// Value usage - digital input 2
					//
					formGen.AddGroupBox("Value usage, Digital input 2", 1);

					// The second digital input has the same layout, linked to the settings with
					// the suffix 2.
					var BitmaskTextbox = new LinkedNumericTextBox();
					BitmaskTextbox.Hexadecimal = true;
					BitmaskTextbox.Link(settingsHandler[settingNamePrefix + "CANInVal " + logicNumber + " Bitmask2"]);
					formGen.AddOneLineItem(BitmaskTextbox, "Bit mask 2", "", 1);

					var ModeCombo2 = new LinkedComboBox();
					ModeCombo2.AddOption("Momentary", 0);
					ModeCombo2.AddOption("Inverted Momentary", 1);
					ModeCombo2.AddOption("Latching", 2);
					ModeCombo2.AddOption("Latching, keep state at power off", 3);
					ModeCombo2.Link(settingsHandler[settingNamePrefix + "CANInVal " + logicNumber + " Invertbit2"]);
					formGen.AddOneLineItem(ModeCombo2, "Mode 2", "", 1);

					var FunctionCombo2 = new LinkedComboBox();
					if (ecuIndex == ECUSetting.ControllerId.Pdm1)
						AddPDMDinFunctionsToCombo(FunctionCombo2);
					else
						AddDINOptions(FunctionCombo2, DinType.Virtual);
					FunctionCombo2.Link(settingsHandler[settingNamePrefix + "CANInVal " + logicNumber + " Pinfunc2"]);
					formGen.AddOneLineItem(FunctionCombo2, "Input function 2", "", 1);

					//
					// Realtime value
					//
					// Update
					realtimeDataHandler.UpdateEvent += delegate (object sender, EventArgs e)
					{
						int valueIndex = 0;

						if (ecuIndex == ECUSetting.ControllerId.Pdm1)
							valueIndex = realtimeDataHandler["PDM User CAN" + logicNumber + " {x}"].Index;
						else
							valueIndex = realtimeDataHandler["User CAN" + logicNumber + " {x}"].Index;

						// When no item is found at that index, the label keeps its previous text
						// and color.
						if (realtimeDataHandler[valueIndex] != null)
						{
							currentValueLabel.Text = realtimeDataHandler[valueIndex].Value.ToString();
							currentValueLabel.ForeColor = System.Drawing.Color.Lime;
						}
					};

					// Disconnected
					realtimeDataHandler.DisconnectedEvent += delegate (object sender, EventArgs e)
					{
						// A disconnect sets the label back to its initial red "Disconnected"
						// state.
						currentValueLabel.Text = "Disconnected";
						currentValueLabel.ForeColor = System.Drawing.Color.Red;
					};

					//
					// Logic
					//

					EventHandler hideEventHandler = delegate (object sender, EventArgs e)
					{
						// While settings are loading the handler returns early. LoadingCompleted
						// calls it again once the final values are in place.
						if (settingsHandler.IsLoading)
							return;

						// Hide all
						formGen.HideItemGroup(1);
						formGen.HideItemGroup(101);
						formGen.HideItemGroup(102);
						formGen.HideItemGroup(1001);

						if (EnableCombo.Setting.ValueIntNoScaleNativeUnit != 0)
						{
							// Show all
							formGen.ShowItemGroup(1);

							if (EnableCombo.Setting.ValueIntNoScaleNativeUnit == 2)
								formGen.ShowItemGroup(102);
							else
								formGen.ShowItemGroup(101);

							if (TimeoutEnableCombo.Setting.ValueIntNoScaleNativeUnit != 0)
							{
								// Show all
								formGen.ShowItemGroup(1001);
							}
						}

						// Layout is recomputed after the visibility changes so the remaining rows
						// close up.
						formGen.ArangeControls();
					};

					// The handler reruns when either controlling setting loads, when either combo
					// changes, and after loading completes. The direct call at the end sets the
					// initial visibility.
					EnableCombo.Setting.SettingLoaded += hideEventHandler;
					EnableCombo.SelectedIndexChanged += hideEventHandler;
					TimeoutEnableCombo.Setting.SettingLoaded += hideEventHandler;
					TimeoutEnableCombo.SelectedIndexChanged += hideEventHandler;
					settingsHandler.LoadingCompleted += hideEventHandler;
					hideEventHandler(this, EventArgs.Empty);
				}
			};
		}

		/// <summary>
		/// Stored values are not in list order: resolution 1 is 101, 0.1 is 0, 0.01 is 102 and
		/// 0.001 is 103. Each range is the 16-bit signed span -32768 to 32767 times the resolution.
		/// </summary>
		static void AddScaleSettingsToComboBox(LinkedComboBox ScaleCombo) {
			ScaleCombo.DefaultIndex = 0;
			ScaleCombo.AddOption("1 (-32768 to 32767)", 101);
			ScaleCombo.AddOption("0.1 (-3276.8 to 3276.7)", 0);
			ScaleCombo.AddOption("0.01 (-327.68 to 327.67)", 102);
			ScaleCombo.AddOption("0.001 (-32.768 to 32.767)", 103);
		}

		/// <summary>
		/// This is the time variant of the resolution list: the same option values, with labels
		/// giving 0 to 30000 times the resolution in seconds.
		/// </summary>
		static void AddScaleSettingsToComboBoxTime(LinkedComboBox ScaleCombo)
		{
			ScaleCombo.DefaultIndex = 102;
			ScaleCombo.AddOption("1 (0 to 30000 sec)", 101);
			ScaleCombo.AddOption("0.1 (0 to 3000 sec)", 0);
			ScaleCombo.AddOption("0.01 (0 to 300 sec)", 102);
			ScaleCombo.AddOption("0.001 (0 to 30 sec)", 103);
		}

		/// <summary>
		/// rocIndex is zero-based, so keys use rocIndex+1, as in "RateOfChange 1 Enable".
		/// </summary>
		void AddSettingsPage_RateOfChange(TreeNode treeNodeParent, int rocIndex)
		{
			int logicNumber = rocIndex + 1;

			// Main page
			SettingsPanelPage SettingsPage = new SettingsPanelPage("Rate of change " + logicNumber, this, "settings-advanced-rate_of_change", 162);
			TreeNode thisNode = AddSettingsPage(SettingsPage, treeNodeParent);

			// The node name is "Rate of change n", with the user name in parentheses when TextName
			// is not empty, for example "Rate of change 2 (Boost)".
			settingsHandler["RateOfChange " + logicNumber + " TextName"].SettingChanged += delegate (object a, EventArgs b)
			{
				string name = "Rate of change " + logicNumber;
				if (settingsHandler["RateOfChange " + logicNumber + " TextName"].ValueString != "")
					name += " (" + settingsHandler["RateOfChange " + logicNumber + " TextName"].ValueString + ")";

				thisNode.Tag = name;
				SettingsPage.Name = thisNode.Tag as string;
				UpdateTreeNodeName(thisNode);
			};

			// Create page event
			SettingsPage.CreatePageEvent += delegate (object a, EventArgs b)
			{
				// Create form
				var formGen = new AutoFormGenerator(SettingsPage);
				{
					formGen.AddGroupBox("Rate of change channel " + logicNumber);

					// Text
					var TextName = new LinkedTextBox();
					TextName.Link(settingsHandler["RateOfChange " + logicNumber + " TextName"]);
					formGen.AddOneLineItem(TextName, "Name");

					// Unit
					var TextUnit = new LinkedTextBox();
					TextUnit.Link(settingsHandler["RateOfChange " + logicNumber + " TextUnit"]);
					formGen.AddOneLineItem(TextUnit, "Unit");

					// Enable
					var EnableCombo = new LinkedComboBox();
					EnableCombo.AddOption("Disabled", 0);
					EnableCombo.AddOption("Enable", 1);
					EnableCombo.Link(settingsHandler["RateOfChange " + logicNumber + " Enable"]);
					formGen.AddOneLineItem(EnableCombo, "Enable");

					// The variable selector, unit scaling and smoothing alpha are all in group
					// 100, shown only when the channel is enabled.
					var RTSelect = new LinkedRTSelectControl(realtimeDataHandler);
					RTSelect.Link(settingsHandler["RateOfChange " + logicNumber + " RT Index"]);
					formGen.AddOneLineItem(RTSelect, "Variable", "", 100);

					// Scale
					var ScaleCombo = new LinkedComboBox();
					// The unit options pick the time base of the reported change: 0 per second, 1
					// per 100ms, 2 per 10ms.
					ScaleCombo.AddOption("Change per second", 0);
					ScaleCombo.AddOption("Change per 100ms", 1);
					ScaleCombo.AddOption("Change per 10ms", 2);
					ScaleCombo.Link(settingsHandler["RateOfChange " + logicNumber + " Scaling"]);
					formGen.AddOneLineItem(ScaleCombo, "Unit", "", 100);


					var AlphaNumeric = new LinkedNumericTextBox();
					AlphaNumeric.Link(settingsHandler["RateOfChange " + logicNumber + " Alpha"]);
					formGen.AddOneLineItem(AlphaNumeric, "Exponential smoothing alpha", "", 100);

					//
					// Logic
					//

					EventHandler hideEventHandler = delegate (object sender, EventArgs e)
					{
						// The same loading guard and hide-then-show order are used as on the CAN
						// input page, but there is only one group.
						if (settingsHandler.IsLoading)
							return;

						// Hide all
						formGen.HideItemGroup(100);

						if (EnableCombo.Setting.ValueIntNoScaleNativeUnit != 0)
						{
							// Show all
							formGen.ShowItemGroup(100);
						}

						formGen.ArangeControls();
					};

					EnableCombo.Setting.SettingLoaded += hideEventHandler;
					EnableCombo.SelectedIndexChanged += hideEventHandler;
					settingsHandler.LoadingCompleted += hideEventHandler;
					hideEventHandler(this, EventArgs.Empty);
				}
			};
		}

		/// <summary>
		/// Collects the TextName and TextUnit settings of math channels 1 to 10, twenty settings in
		/// all. One shared handler copies every name and unit into the matching "Math n {x}"
		/// realtime item. It runs after loading completes and on any change to one of those
		/// settings, and each run recopies all ten channels.
		/// </summary>
		void MathChannelsHandleNames()
		{
			List<ECUSetting> settings = new List<ECUSetting>();

			// The loop builds one-based channel numbers from a zero-based counter, while the
			// handler loops from 1 to 10 directly. Both cover the same channels.
			for (int i = 0; i < 10; ++i)
			{
				int mathChannel = i + 1;
				settings.Add(settingsHandler["Math " + mathChannel + " TextName"]);
				settings.Add(settingsHandler["Math " + mathChannel + " TextUnit"]);
			}

			EventHandler loadEventHandler = delegate (object sender, EventArgs e)
			{
				// Changes fired during loading are skipped, and the LoadingCompleted run covers
				// them afterwards.
				if (!settingsHandler.IsLoading)
				{
					for (int i = 1; i <= 10; ++i)
					{
						realtimeDataHandler["Math " + i + " {x}"].UserName = settingsHandler["Math " + i + " TextName"].ValueString;
						realtimeDataHandler["Math " + i + " {x}"].UserUnit = settingsHandler["Math " + i + " TextUnit"].ValueString;
					}

					// update loaded names to rt renaming
					realtimeDataHandler.QueSendItemAvailabilityUpdateEvent();
				}
			};

			// Update names after settings are loaded
			settingsHandler.LoadingCompleted += loadEventHandler;

			// Or when saving a setting
			foreach (ECUSetting setting in settings)
			{
				setting.SettingChanged += loadEventHandler;
			}
		}

		/// <summary>
		/// Does the same work for rate-of-change channels 1 to 8. The setting keys use
		/// "RateOfChange n" while the realtime items are named "Rate of change n {x}".
		/// </summary>
		void ROCChannelsHandleNames()
		{
			List<ECUSetting> settings = new List<ECUSetting>();

			for (int i = 0; i < 8; ++i)
			{
				int channel = i + 1;
				settings.Add(settingsHandler["RateOfChange " + channel + " TextName"]);
				settings.Add(settingsHandler["RateOfChange " + channel + " TextUnit"]);
			}

			EventHandler loadEventHandler = delegate (object sender, EventArgs e)
			{
				if (!settingsHandler.IsLoading)
				{
					for (int i = 1; i <= 8; ++i)
					{
						realtimeDataHandler["Rate of change " + i + " {x}"].UserName = settingsHandler["RateOfChange " + i + " TextName"].ValueString;
						realtimeDataHandler["Rate of change " + i + " {x}"].UserUnit = settingsHandler["RateOfChange " + i + " TextUnit"].ValueString;
					}

					// update loaded names to rt renaming
					realtimeDataHandler.QueSendItemAvailabilityUpdateEvent();
				}
			};

			// Update names after settings are loaded
			settingsHandler.LoadingCompleted += loadEventHandler;

			// Or when saving a setting
			foreach (ECUSetting setting in settings)
			{
				setting.SettingChanged += loadEventHandler;
			}
		}

		/// <summary>
		/// Maps a math channel type code to a term count through a chain of equality tests. Their
		/// order does not matter because the codes are distinct. For example, type 7 returns 5 and
		/// type 6 returns 4.
		/// </summary>
		int getMathChannelTermCount(int type)
		{
			if (type == 0)	//y(x)
				return 2;		
			else if (type == 1)	//IF
				return 3;
			else if (type == 2)	//ADD
				return 4;
			else if (type == 3)	//SUBTRACT
				return 5;
			else if (type == 4)	//multiply
				return 3;
			else if (type == 5)	//divide
				return 4;
			else if (type == 6) // xy/1024
				return 4;
			else if (type == 10) // x/y/1024
				return 4;
			else if (type == 7)	//y(x,z)
				return 5;
			else if (type == 8)	//trim1D
				return 5;
			else if (type == 11)   //slip
				return 5;
			else if (type == 9)	//timeActive
				return 3;
			else if (type == 13) // >= <=
				return 3;

			// Any code not listed, such as 12, 14 or a negative value, falls through to 2, the
			// same count as type 0.
			return 2;
		}
	}
}
