/*
 * Part of the main form that keeps the ECU type and feature selectors in step with the settings
 * handler and shows firmware and hardware version text. It also builds the advanced warning output
 * settings page: general options plus sixteen warning channels, whose item groups are shown or
 * hidden as settings change. It evaluates output compare conditions against realtime channels,
 * with an optional per-channel hysteresis state. It copies user text names from output settings
 * onto internal output realtime items, and builds output page titles. Most handlers are wired to
 * settings and realtime events, so they rerun on loads, edits and realtime updates.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Forms;
using System.Drawing;
using TelveFen;
using FenleLin.ECUCom;
using FenleLin.ECUGuiCtrl;
using CaltaVex;

namespace main
{
	public partial class Main : System.Windows.Forms.Form
	{
		void ECUTypeComboSelectionChangeCommitted(object sender, EventArgs e)
		{
			// WinForms raises SelectionChangeCommitted only for user picks, so the programmatic
			// SelectedIndex writes in HWVersionUpdate do not loop back into this handler.
			HWVersionUpdate(true);
		}

		/// <summary>
		/// Runs in one of two directions. With true, the combo selections are written into the
		/// settings handler. With false, the handler's ECU type and feature bits are written back
		/// to the combos. Either way, created settings pages, realtime visibility and the version
		/// label are refreshed afterwards.
		/// </summary>
		void HWVersionUpdate(bool fromComboBoxSelectionChange)
		{
			TreeView1_AutoEndUpdateSet();
			if (fromComboBoxSelectionChange)
			{
				// Combo index maps to ECU type: 1 PRO, 2 STREET, 3 RACE, 4 SPORT, 5 MINI, 6
				// GEN2_RACE. Index 0, and any other index, gives V1.
				if     (ECUTypeCombo.SelectedIndex == 1) settingsHandler.ECUType = ECUSettingsHandler.ECUTypes.PRO;
				else if (ECUTypeCombo.SelectedIndex == 2) settingsHandler.ECUType = ECUSettingsHandler.ECUTypes.STREET;
				else if (ECUTypeCombo.SelectedIndex == 3) settingsHandler.ECUType = ECUSettingsHandler.ECUTypes.RACE;
				else if (ECUTypeCombo.SelectedIndex == 4) settingsHandler.ECUType = ECUSettingsHandler.ECUTypes.SPORT;
				else if (ECUTypeCombo.SelectedIndex == 5) settingsHandler.ECUType = ECUSettingsHandler.ECUTypes.MINI;
				else if (ECUTypeCombo.SelectedIndex == 6) settingsHandler.ECUType = ECUSettingsHandler.ECUTypes.GEN2_RACE;
				else settingsHandler.ECUType = ECUSettingsHandler.ECUTypes.V1;

				// Feature index 1 sets only bit 64 of fwFeatureBits, which the reverse path reads
				// as the NHRA feature. Any other index clears all feature bits.
				if (ECUFeaturesCombo.SelectedIndex == 1)
				{
					NHRAFeatureSet = true;
					settingsHandler.ecuVersion.fwFeatureBits = 64;
				}
				else
				{
					NHRAFeatureSet = false;
					settingsHandler.ecuVersion.fwFeatureBits = 0;
				}
			}
			else
			{
				if (ecuComOnline)
				{
					// While online, the type and feature come from the connected ECU, so the
					// manual selectors are hidden until HWVersionDisconnect shows them again.
					ECUTypeCombo.Visible = false;
					ECUTypeLabel.Visible = false;
					ECUFeaturesCombo.Visible = false;
					ECUFeaturesLabel.Visible = false;
				}

				// Index 3 (RACE) is the fallback when no type check matches, or when the combo has
				// fewer items than the chosen index.
				int DefaultChoice = 3;
				if (settingsHandler.isV1) DefaultChoice = 0;
				else if (settingsHandler.isPRO) DefaultChoice = 1;
				else if (settingsHandler.isSTREET) DefaultChoice = 2;
				else if (settingsHandler.isRACE) DefaultChoice = 3;
				else if (settingsHandler.isSPORT) DefaultChoice = 4;
				else if (settingsHandler.isMINI) DefaultChoice = 5;
				else if (settingsHandler.ECUType == ECUSettingsHandler.ECUTypes.GEN2_RACE) DefaultChoice = 6;

				if (DefaultChoice >= ECUTypeCombo.Items.Count) DefaultChoice = 3;
				ECUTypeCombo.SelectedIndex = DefaultChoice;

				// Only bit 64 is tested. With fwFeatureBits = 65 the NHRA entry (index 1) is still
				// chosen.
				if ((settingsHandler.ecuVersion.fwFeatureBits & 64) != 0)
				{
					NHRAFeatureSet = true;
					ECUFeaturesCombo.SelectedIndex = 1;
				}
				else
				{
					NHRAFeatureSet = false;
					ECUFeaturesCombo.SelectedIndex = 0;
				}
			}

			// Pages not yet created have no controls to refresh. They build their controls later,
			// from current settings, when their create event fires.
			foreach (SettingsPanelPage page in settingsPanelList)
			{
				if (page.IsCreated)
				{
					page.UpdateECUVersion();
				}
			}

			settingsHandler.SendVersionUpdatedEvent();
			realtimeDataHandler.SetVisibilityForEcuType(settingsHandler);

			realtimeDataHandler.QueSendItemAvailabilityUpdateEvent();

			// The label text grows line by line. When offline, the firmware, hardware and serial
			// fields show "-".
			String tmpStr = "";

			tmpStr = "";
			tmpStr += "MTune version: " + TelveFen.ECUStatic.VersionBuild + "\n";

			if (ecuComOnline)
			{
				string ecuType = " - " + settingsHandler.GetECUTypeString();
				tmpStr += "Firmware version: " + settingsHandler.ecuVersion.fwVersion + "\n";
				if (settingsHandler.isGEN2)
				{
					// Blocks are treated as 512 bytes and the product is divided by 1024 three
					// times. For example, 2097152 blocks × 512 = 1073741824 bytes, shown as
					// "1.00GB".
					double tmpSizeParam = settingsHandler.ecuVersion.memCardUsableBlocks * 512.0 / 1024 / 1024/ 1024;
					tmpStr += "Hardware version: " + settingsHandler.ecuVersion.hwRevision + " " + ecuType + ", " + tmpSizeParam.ToString("0.00GB", CultureInfo.InvariantCulture) + " memory\n";
				}
				else
				{
					tmpStr += "Hardware version: " + settingsHandler.ecuVersion.hwRevision + " " + ecuType + "\n";
				}
				tmpStr += "Hardware serial: " + settingsHandler.ecuVersion.hwSerial;
				// Stores the connected serial in local settings each time the version is refreshed
				// while online.
				localSettings.PutSetting("Hardware/LastKnownSerial", settingsHandler.ecuVersion.hwSerial);
			}
			else
			{
				tmpStr += "Firmware version: -" + "\n";
				tmpStr += "Hardware version: -" + "\n";
				tmpStr += "Hardware serial: -";
			}

			LabelVersionInfo.Text = tmpStr;
		}

		void HWVersionDisconnect()
		{
			// Reverses the hiding done in HWVersionUpdate while online, so the type and features
			// can be chosen by hand again.
			ECUTypeCombo.Visible = true;
			ECUTypeLabel.Visible = true;
			ECUFeaturesCombo.Visible = true;
			ECUFeaturesLabel.Visible = true;
		}

		/// <summary>
		/// Builds the controls for one warning channel, chNr 1 to 16, all linked to "WarnSys
		/// CH&lt;n&gt; ..." settings. The value and level rows go in item group 10 + chNr (11 to
		/// 26). The cut row goes in group 200 + chNr (201 to 216). The page handler shows or hides
		/// these groups by the same numbers.
		/// </summary>
		void AddWarningSystemChannel(AutoFormGenerator formGen, int chNr)
		{
			formGen.AddGroupBox("Warning channel " + chNr, 10 + chNr);

			LinkedRTSelectControl CHSelect = new LinkedRTSelectControl(realtimeDataHandler);
			CHSelect.Link(settingsHandler["WarnSys CH"+chNr+" Index"]);

			LinkedNumericTextBox Level1ValueEdit = new LinkedNumericTextBox();
			Level1ValueEdit.Link(settingsHandler["WarnSys CH" + chNr + " Level1"]);
			LinkedNumericTextBox Level1TimerEdit = new LinkedNumericTextBox();
			Level1TimerEdit.Link(settingsHandler["WarnSys CH" + chNr + " Level1 Delay"]);

			Label Level1Label = new Label(); Level1Label.TextAlign = ContentAlignment.MiddleLeft; Level1Label.Text = "Warning Level 1";
			Label Level2Label = new Label(); Level2Label.TextAlign = ContentAlignment.MiddleLeft; Level2Label.Text = "Warning Level 2";
			Label Level1DelayLabel = new Label(); Level1DelayLabel.TextAlign = ContentAlignment.MiddleLeft; Level1DelayLabel.Text = "Delay"; Level1DelayLabel.Width = 40;
			Label Level2DelayLabel = new Label(); Level2DelayLabel.TextAlign = ContentAlignment.MiddleLeft; Level2DelayLabel.Text = "Delay"; Level2DelayLabel.Width = 40;
			Label Level1SecLabel = new Label(); Level1SecLabel.TextAlign = ContentAlignment.MiddleLeft; Level1SecLabel.Text = "sec"; Level1SecLabel.Width = 5+7+7+7;
			Label Level2SecLabel = new Label(); Level2SecLabel.TextAlign = ContentAlignment.MiddleLeft; Level2SecLabel.Text = "sec"; Level2SecLabel.Width = 5+7+7+7;
			Label currentValueLabel = new Label(); currentValueLabel.TextAlign = ContentAlignment.MiddleLeft; currentValueLabel.ForeColor = Color.Lime; currentValueLabel.AutoSize = true; currentValueLabel.Text = "";

			// An empty spacer label that pushes the Level 1 controls to the right, in line with
			// the Level 2 row below.
			Label prefillLabel = new Label(); prefillLabel.Width = 25+20+7+7+24;

			formGen.AddOneLineItem(CHSelect, "Value", "", 10 + chNr, new Control[] { prefillLabel, Level1Label, Level1ValueEdit, Level1DelayLabel, Level1TimerEdit, Level1SecLabel });
			// The lime label beside the channel selector shows the channel's live value. The
			// realtimeUpdated handler below fills it in.
			formGen.AddControlAfterDescText(CHSelect, currentValueLabel);

			LinkedComboBox warningIfCombo = new LinkedComboBox();
			// The option values combine as flags: bit 0 picks high (1) over low (0), 128 limits
			// the warning to load conditions, and 64 excludes launch control. For example, 128 +
			// 64 + 1 = 193 means too high, at load, not during launch control.
			warningIfCombo.AddOption("too low", 0);
			warningIfCombo.AddOption("too high", 1);
			warningIfCombo.AddOption("too low at load", 128);
			warningIfCombo.AddOption("too high at load", 129);
			warningIfCombo.AddOption("too low, not during launch ctrl", 64);
			warningIfCombo.AddOption("too high, not during launch ctrl", 65);
			warningIfCombo.AddOption("too low at load, not during launch ctrl", 128 + 64);
			warningIfCombo.AddOption("too high at load, not during launch ctrl", 128 + 64 + 1);
			warningIfCombo.Link(settingsHandler["WarnSys CH" + chNr + " LowHigh"]);
			LinkedNumericTextBox Level2ValueEdit = new LinkedNumericTextBox();
			Level2ValueEdit.Link(settingsHandler["WarnSys CH" + chNr + " Level2"]);
			LinkedNumericTextBox Level2TimerEdit = new LinkedNumericTextBox();
			Level2TimerEdit.Link(settingsHandler["WarnSys CH" + chNr + " Level2 Delay"]);

			formGen.AddOneLineItem(warningIfCombo, "Warning if", "", 10 + chNr, new Control[] { Level2Label, Level2ValueEdit, Level2DelayLabel, Level2TimerEdit, Level2SecLabel });

			LinkedComboBox CutEnableCombo = new LinkedComboBox();
			CutEnableCombo.AddOption("Disable", 0);
			CutEnableCombo.AddOption("Enable", 1);
			CutEnableCombo.Link(settingsHandler["WarnSys CH" + chNr + " CutEnable"]);

			formGen.AddOneLineItem(CutEnableCombo, "Cut above level 2", "", 200 + chNr, new Control[] { });

			// Runs when the channel index setting changes. The Level 1 and Level 2 limits take the
			// scale, range and unit of the newly selected realtime item, and the edits are
			// refreshed so their range checks use the new bounds.
			EventHandler generalSettingChanged = (sender, e) => // Update correct unit and range for limits...
			{
				int CHItem = settingsHandler["WarnSys CH" + chNr + " Index"].ValueIntNoScaleNativeUnit;
				if (realtimeDataHandler[CHItem] != null)
				{
					settingsHandler["WarnSys CH" + chNr + " Level1"].LinkScaleAndRangeToRTDataItem(realtimeDataHandler[CHItem]);
					settingsHandler["WarnSys CH" + chNr + " Level2"].LinkScaleAndRangeToRTDataItem(realtimeDataHandler[CHItem]);
					formGen.ChangeDescText(Level1ValueEdit, realtimeDataHandler[CHItem].Unit);
					formGen.ChangeDescText(Level2ValueEdit, realtimeDataHandler[CHItem].Unit);
					Level1ValueEdit.UpdateLink(this, EventArgs.Empty);
					Level2ValueEdit.UpdateLink(this, EventArgs.Empty);

					// A limit outside the new range is reset to its minimum. This is skipped while
					// settings are loading, so stored values are not changed by an index change
					// mid-load.
					if (((Level1ValueEdit.DoubleValue > Level1ValueEdit.MaxRange) || (Level1ValueEdit.MinRange > Level1ValueEdit.DoubleValue))
						&& (!settingsHandler.IsLoading))
					{// Set val to min
						Level1ValueEdit.Setting.ValueDouble = Level1ValueEdit.MinRange;
						Level1ValueEdit.Setting.SendLoadedEvent();
					}
					if (((Level2ValueEdit.DoubleValue > Level2ValueEdit.MaxRange) || (Level2ValueEdit.MinRange > Level2ValueEdit.DoubleValue))
						&& (!settingsHandler.IsLoading))
					{// Set val to min
						Level2ValueEdit.Setting.ValueDouble = Level2ValueEdit.MinRange;
						Level2ValueEdit.Setting.SendLoadedEvent();
					}
				}
			};

			// Refreshes only the unit text when realtime item availability changes. Limits and
			// ranges stay as they are.
			EventHandler generalRTChanged = (sender, e) => // Update correct unit ...
			{
				int CHItem = settingsHandler["WarnSys CH" + chNr + " Index"].ValueIntNoScaleNativeUnit;
				if (realtimeDataHandler[CHItem] != null)
				{
					formGen.ChangeDescText(Level1ValueEdit, realtimeDataHandler[CHItem].Unit);
					formGen.ChangeDescText(Level2ValueEdit, realtimeDataHandler[CHItem].Unit);
				}
			};

			EventHandler realtimeUpdated = (sender, e) => // Update current value...
			{
				// Looks up the channel index on every realtime update, so a changed selection is
				// followed without rewiring the handler. An index with no realtime item leaves the
				// label unchanged.
				int CHItem = settingsHandler["WarnSys CH" + chNr + " Index"].ValueIntNoScaleNativeUnit;
				if (realtimeDataHandler[CHItem] != null)
				{
					currentValueLabel.Text = "Current value: " + realtimeDataHandler[CHItem].ToStringFiltered();
				}
			};

			// These handlers are attached to long-lived handlers each time the channel controls
			// are built, and nothing here detaches them.
			realtimeDataHandler.UpdateEvent += realtimeUpdated;

			realtimeDataHandler.DisconnectedEvent += (sender, e) =>
			{
				currentValueLabel.Text = "";
			};

			realtimeDataHandler.ItemAvailabilityUpdateEvent += generalRTChanged;
			settingsHandler["WarnSys CH" + chNr + " Index"].SettingChanged += generalSettingChanged;

			// Both handlers are invoked once at build time so that units, ranges and limits match
			// the current settings before any event arrives.
			generalRTChanged.Invoke(this, EventArgs.Empty);
			generalSettingChanged.Invoke(this, EventArgs.Empty);
		}

		void AddSettingsPage_WarningSystemPage(TreeNode treeNodeParent)
		{
			// The page is registered at once, but its controls are built only in CreatePageEvent.
			// That is why HWVersionUpdate checks IsCreated before refreshing a page.
			SettingsPanelPage SettingsPage = new SettingsPanelPage("Advanced warning outputs ", this, "settings-limits-advanced_warning_outputs", 1);
			TreeNode n = AddSettingsPage(SettingsPage, treeNodeParent);

			SettingsPage.CreatePageEvent += (a, b) =>
			{
				AutoFormGenerator formGen = new AutoFormGenerator(SettingsPage);
				formGen.AddGroupBox("Advanced warning outputs");

				LinkedComboBox EnableCombo = new LinkedComboBox();
				EnableCombo.AddOption("Disable", 0);
				EnableCombo.AddOption("Enable", 1);
				EnableCombo.AddOption("Enabled by digital input", 2);
				EnableCombo.Link(settingsHandler["WarnSys Enable"]);
				formGen.AddOneLineItem(EnableCombo, "Enable warning system", "");

				LinkedComboBox OutputModeCombo = new LinkedComboBox();
				OutputModeCombo.AddOption("Separate constant outputs per level", 0);
				OutputModeCombo.AddOption("Flash at level 1, constant at level 2", 1);
				OutputModeCombo.Link(settingsHandler["WarnSys Output Mode"]);
				// Item group 1 holds the general options shown while the system is enabled. Group
				// 2 holds the power-cut options further down.
				formGen.AddOneLineItem(OutputModeCombo, "Output mode", "(Used only if Warning system light level 1/2 is activated as outputs)", 1);

				LinkedComboBox UsedChannelsCombo = new LinkedComboBox();
				UsedChannelsCombo.AddOption("1",1);
				UsedChannelsCombo.AddOption("2",2);
				UsedChannelsCombo.AddOption("3",3);
				UsedChannelsCombo.AddOption("4",4);
				UsedChannelsCombo.AddOption("5",5);
				UsedChannelsCombo.AddOption("6",6);
				UsedChannelsCombo.AddOption("7",7);
				UsedChannelsCombo.AddOption("8",8);
				UsedChannelsCombo.AddOption("9",9);
				UsedChannelsCombo.AddOption("10",10);
				UsedChannelsCombo.AddOption("11",11);
				UsedChannelsCombo.AddOption("12",12);
				UsedChannelsCombo.AddOption("13",13);
				UsedChannelsCombo.AddOption("14",14);
				UsedChannelsCombo.AddOption("15",15);
				UsedChannelsCombo.AddOption("16",16);
				UsedChannelsCombo.Link(settingsHandler["WarnSys UsedCHs"]);
				formGen.AddOneLineItem(UsedChannelsCombo, "Used channels", "", 1);

				LinkedComboBox CELCodesCombo = new LinkedComboBox();
				CELCodesCombo.AddOption("Disable", 0);
				CELCodesCombo.AddOption("Enable", 1);
				CELCodesCombo.Link(settingsHandler["WarnSys Cut Set CEL"]);
				formGen.AddOneLineItem(CELCodesCombo, "Set CEL-codes", "(Display error codes on the check engine light", 1);

				formGen.AddGroupBox("Load conditions (used for warnings only during load)", 1);
				LinkedNumericTextBox LoadCondRPMEdit = new LinkedNumericTextBox();
				LoadCondRPMEdit.Link(settingsHandler["WarnSys Load RPM"]);
				formGen.AddOneLineItem(LoadCondRPMEdit, "Load condition min RPM", "rpm", 1);
				LinkedNumericTextBox LoadCondMAPEdit = new LinkedNumericTextBox();
				LoadCondMAPEdit.Link(settingsHandler["WarnSys Load MAP"]);
				formGen.AddOneLineItem(LoadCondMAPEdit, "Load condition min MAP", FenleLin.Helpers.Units.PressureUnit(), 1);

				formGen.AddGroupBox("Engine power cut when above level 2", 1);
				LinkedComboBox CutEnablePowerCombo = new LinkedComboBox();
				CutEnablePowerCombo.AddOption("Disable", 0);
				CutEnablePowerCombo.AddOption("Enable", 1);
				CutEnablePowerCombo.AddOption("Enabled by digital input", 2);
				CutEnablePowerCombo.Link(settingsHandler["WarnSys Cut Enable"]);
				formGen.AddOneLineItem(CutEnablePowerCombo, "Enable engine cut", "(Use only where loss of power is safe!)", 1);
				LinkedNumericTextBox CutDelayEdit = new LinkedNumericTextBox();
				CutDelayEdit.Link(settingsHandler["WarnSys Cut Delay"]);
				formGen.AddOneLineItem(CutDelayEdit, "Cut delay", "s", 2);
				LinkedNumericTextBox CutRPMEdit = new LinkedNumericTextBox();
				CutRPMEdit.Link(settingsHandler["WarnSys Cut Above RPM"]);
				formGen.AddOneLineItem(CutRPMEdit, "Cut above RPM", "rpm", 2);
				LinkedNumericTextBox CutTPSEdit = new LinkedNumericTextBox();
				CutTPSEdit.Link(settingsHandler["WarnSys Cut Above TPS"]);
				formGen.AddOneLineItem(CutTPSEdit, "Cut above TPS", "%", 2);
				LinkedNumericTextBox MinRuntimeEdit = new LinkedNumericTextBox();
				MinRuntimeEdit.Link(settingsHandler["WarnSys Min Runtime"]);
				formGen.AddOneLineItem(MinRuntimeEdit, "Minimum engine run time", "sec", 2);

				// Adds channels 1 to 16, giving item groups 11 to 26 and 201 to 216.
				for (int x = 0; x < 16; x++)
				{
					AddWarningSystemChannel(formGen, 1 + x);
				}

				// Sets which item groups are visible. When the system is disabled (Enable = 0),
				// groups 1, 2 and every channel group are hidden. When it is enabled, channels
				// below the UsedCHs count are shown. For example, with UsedCHs = 3, groups 11 to
				// 13 are shown and groups 14 to 26 are hidden. Their cut rows (201 to 203) and
				// group 2 are shown only when the power cut is not 0.
				EventHandler eh = (sender, e) =>
					{
						// Skipped during loading, because LoadingCompleted reruns it once every
						// setting is in place.
						if (settingsHandler.IsLoading) return;
						if (EnableCombo.Setting.ValueIntNoScaleNativeUnit != 0)
						{
							int x;
							for (x = 0; x < settingsHandler["WarnSys UsedCHs"].ValueIntNoScaleNativeUnit; x++)
							{
								formGen.ShowItemGroup(x + 11);
								if (CutEnablePowerCombo.Setting.ValueIntNoScaleNativeUnit != 0) formGen.ShowItemGroup(x + 201); else formGen.HideItemGroup(x + 201);
							}
							for (; x < 16; x++)
							{
								formGen.HideItemGroup(x + 11);
								formGen.HideItemGroup(x + 201);
							}
							formGen.ShowItemGroup(1);
							if (CutEnablePowerCombo.Setting.ValueIntNoScaleNativeUnit != 0)
							{
								formGen.ShowItemGroup(2);
							}
							else
							{
								formGen.HideItemGroup(2);
							}
						}
						else
						{
							formGen.HideItemGroup(1);
							formGen.HideItemGroup(2);
							for (int x = 0; x < 16; x++)
							{
								formGen.HideItemGroup(x + 11);
								formGen.HideItemGroup(x + 201);
							}
						}
						// Lays the form out again once the visibility changes are all made.
						formGen.ArangeControls();
					};

				// Wired to both the setting loads and the combo selection changes, so the page
				// reacts whether a value comes from a file or from the user.
				settingsHandler["WarnSys UsedCHs"].SettingLoaded += eh;
				UsedChannelsCombo.SelectedIndexChanged += eh;
				settingsHandler["WarnSys Enable"].SettingLoaded += eh;
				EnableCombo.SelectedIndexChanged += eh;
				settingsHandler["WarnSys Cut Enable"].SettingLoaded += eh;
				CutEnablePowerCombo.SelectedIndexChanged += eh;
				settingsHandler.LoadingCompleted += eh;
				eh.Invoke(this, EventArgs.Empty);
			};
		}

		/// <summary>
		/// The codes added here are the evalOp values read by GPOutput_EvalCH. Each variable
		/// operation is its fixed-value operation plus 8, so "&gt; variable" (10) is evaluated as
		/// 2.
		/// </summary>
		void AddOperationOptionsToGPOCombo(LinkedComboBox combo, bool addHysteresisOption, bool addVariableOperations)
		{
			combo.AddOption("== (equal to)", 0);
			combo.AddOption("!= (not equal to)", 1);
			combo.AddOption("> (greater than)", 2);
			combo.AddOption("< (less than)", 3);
			combo.AddOption(">= (greater than or equal to)", 4);
			combo.AddOption("<= (less than or equal to)", 5);
			if (addHysteresisOption)
			{
				combo.AddOption("> (greater than) with hysteresis", 6);
				combo.AddOption("< (less than) with hysteresis", 7);
			}
			if (addVariableOperations)
			{
				combo.AddOption("== variable", 8);
				combo.AddOption("!= variable", 9);
				combo.AddOption("> variable", 10);
				combo.AddOption("< variable", 11);
				combo.AddOption(">= variable", 12);
				combo.AddOption("<= variable", 13);
				// Hysteresis variable options are added only when both flags are set, mirroring
				// codes 6 and 7.
				if (addHysteresisOption)
				{
					combo.AddOption("> variable, with hysteresis", 14);
					combo.AddOption("< variable, with hysteresis", 15);
				}
			}
			combo.Width = 220;
			combo.DropDownWidth = 220;
		}

		/// <summary>
		/// Hysteresis function for Compare values.
		/// If compOp == 0 then (valA >= valB), else if compOp == 1 then (valA < valB).
		/// </summary>
		bool HystCompareS16(double valA, int compOp, double valB, double hysteresis, int chnr)
		{
			// The state for channel chnr is kept in hystCompareState between calls, so the result
			// depends on earlier calls. For example, with valB = 100 and hysteresis = 5 under op
			// 0, the state turns on when valA reaches 100 and stays on until valA drops below 95.
			// In the same example under op 1, the state turns on when valA falls below 100 and
			// turns off when valA reaches 105. Any other compOp leaves the state unchanged.
			if (compOp == 0)
			{ // >=
				if (!hystCompareState[chnr] && (valA >= valB))
				{ // Switch to 1
					hystCompareState[chnr] = true;
				}
				else if (hystCompareState[chnr] && ((valB-hysteresis) > valA))
				{ // Switch to 0
					hystCompareState[chnr] = false;
				}
			}
			else if (compOp == 1)
			{ // <
				if (!hystCompareState[chnr] && (valA < valB))
				{ // Switch to 1
					hystCompareState[chnr] = true;
				}
				else if (hystCompareState[chnr] && ((valB+hysteresis) <= valA))
				{ // Switch to 0
					hystCompareState[chnr] = false;
				}
			}
			return hystCompareState[chnr];
		}

		/// <summary>
		/// Outputs true if condition evaluated to be true, else false.
		/// Valid evalOp: 0 equal. 1 not equal. 2 >. 3 <. 4 >=. 5 <=. 6 > with hysteresis. 7 < with hysteresis.
		/// And these for variable compare: 8 equal. 9 not equal. 10 >. 11 <. 12 >=. 13 <=. 14 > with hysteresis. 15 < with hysteresis.
		/// </summary>
		bool GPOutput_EvalCH(int paramCH, int evalOp, double compareValue, double hysteresis, int hysteresisID, int compareVariableIndex)
		{
			// A channel with no realtime item always evaluates to false.
			if(realtimeDataHandler[paramCH] == null)
			{
				return false;
			}

			// Variable operations become their fixed-value operation, and the compare value is
			// read from the other channel as Value × Scale. If that channel has no item, evalOp
			// stays at 8 or above and falls through to false.
			if ((evalOp >= 8) && (realtimeDataHandler[compareVariableIndex] != null))
			{ // Make sure that is set to non-variable op, and set variable compareValue.
				evalOp -= 8;
				compareValue = realtimeDataHandler[compareVariableIndex].Value * realtimeDataHandler[compareVariableIndex].Scale;
			}
			if (evalOp == 0)
			{ // ==
				if (realtimeDataHandler[paramCH].Value == compareValue) return true; else return false;
			} else if (evalOp == 1)
			{ // !=
				if (realtimeDataHandler[paramCH].Value != compareValue) return true; else return false;
			} else if (evalOp == 2)
			{ // >
				if (realtimeDataHandler[paramCH].Value > compareValue) return true; else return false;
			} else if (evalOp == 3)
			{ // <
				if (realtimeDataHandler[paramCH].Value < compareValue) return true; else return false;
			} else if (evalOp == 4)
			{ // >=
				if (realtimeDataHandler[paramCH].Value >= compareValue) return true; else return false;
			} else if (evalOp == 5)
			{ // <=
				if (realtimeDataHandler[paramCH].Value <= compareValue) return true; else return false;
			} else if (evalOp == 6)
			{ // > hysteresis
				// hysteresisID chooses which stored hysteresis state is used. Conditions that
				// share an ID also share one state.
				return HystCompareS16(realtimeDataHandler[paramCH].Value, 0, compareValue, hysteresis, hysteresisID);
			} else if (evalOp == 7)
			{ // < hysteresis
				return HystCompareS16(realtimeDataHandler[paramCH].Value, 1, compareValue, hysteresis, hysteresisID);
			} else
			{
				return false;
			}
		}

		void AddGPOCondition(AutoFormGenerator formGen, int gpoX, string condCH, int hideID = 0)
		{
		}

		void InternalOutputsHandleRTNames()
		{
			// Collects the 24 text-name settings, GPO 11 to 22 and GPO 29 to 40, so that a change
			// to any of them reruns the naming.
			List<ECUSetting> setArr = new List<ECUSetting>();
			for (int x = 0; x < 12; x++)
			{
				int sIndex = x + 11;
				setArr.Add(settingsHandler["GPO " + sIndex + " Textname"]);
				sIndex = x + 29;
				setArr.Add(settingsHandler["GPO " + sIndex + " Textname"]);
			}
			// Copies each text name onto its realtime item: GPO 11 to 22 go to "Internal out 1" to
			// "Internal out 12", and GPO 29 to 40 go to "Internal out 13" to "Internal out 24".
			// For example, x = 0 pairs GPO 11 with internal out 1, and GPO 29 with internal out
			// 13. Skipped while loading, because LoadingCompleted reruns it.
			EventHandler ev = (sender, e) => {
				if (!settingsHandler.IsLoading)
				{
					for (int x = 0; x < 12; x++)
					{
						int textIndex = x + 11;
						int chIndex = x + 1;
						realtimeDataHandler["Internal out " + chIndex + " {x}"].UserName = settingsHandler["GPO " + textIndex + " Textname"].ValueString;
						textIndex = x + 29;
						chIndex = x + 13;
						realtimeDataHandler["Internal out " + chIndex + " {x}"].UserName = settingsHandler["GPO " + textIndex + " Textname"].ValueString;

					}
					// Queues an availability update so that listeners pick up the new names.
					realtimeDataHandler.QueSendItemAvailabilityUpdateEvent();
				}
			};
			settingsHandler.LoadingCompleted += ev;
			foreach(ECUSetting set in setArr)
			{
				set.SettingChanged += ev;
			}
		}

		/// <summary>
		/// Helper function to create the output settings page name
		/// </summary>
		string GetGPOPageName(int gpoNr)
		{
			string tmpStr = "";
			// Output numbering ranges: 1 to 10 give User Output 1 to 10, and 11 to 22 give
			// Internal output 1 to 12. Numbers 23 to 28 give User Output 11 to 16, and 29 and up
			// give Internal output 13 and up. For example, 23 gives "User Output 11" and 29 gives
			// 29 − 28 + 12 = "Internal output 13".
			if (gpoNr <= 10)
			{
				tmpStr = "User Output " + gpoNr;
			}
			else if (gpoNr >= 29)
			{
				tmpStr = "Internal output " + (gpoNr - 28 + 12);
			}
			else if (gpoNr >= 23)
			{
				tmpStr = "User Output " + (gpoNr - 12);
			}
			else
			{
				tmpStr = "Internal output " + (gpoNr- 10);
			}

			// A non-empty user text name is appended in parentheses, for example "User Output 3
			// (Fan)".
			if (settingsHandler["GPO " + gpoNr + " Textname"].ValueString != "")
			{
				tmpStr += " (" + settingsHandler["GPO " + gpoNr + " Textname"].ValueString + ")";
			}

			return tmpStr;
		}
	}
}
