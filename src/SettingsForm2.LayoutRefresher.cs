/*
 * Builds two settings pages and updates one live value label. BuildLayout fills a SettingsLayout
 * on Panel with grouped one-line selector rows, each bound to a setting and given navigation
 * buttons by Owner.AddNavigationButtons. The ControlNameUpdater it creates collects the status
 * labels, buttons and rows that its handlers use later. BuildLayout then attaches those handlers
 * to setting, loading, version and realtime events, and runs two of them once.
 * DiagnosticsPageLoader builds a second page on Host the same way, and SettingsFilterHandler
 * writes either a realtime value or an unavailable text into ValueLabel.
 */
using FenleLin.ECUCom;
using CaltaVex;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

public sealed partial class SettingsForm2 : Form
{
	private sealed partial class LayoutRefresher
	{
		/// <summary>
		/// The sender and event arguments are ignored. All rows are added first and the handlers
		/// attached afterwards, so the updater's lists are complete before any handler that reads
		/// them can run.
		/// </summary>
		internal void BuildLayout(object e, EventArgs p)
		{
			// The updater holds the state shared with the handlers subscribed at the end. Names
			// points back at this refresher, and each list starts empty and is filled as rows are
			// added below.
			ControlNameUpdater updater = new ControlNameUpdater();
			updater.Names = this;
			updater.Layout = new SettingsLayout(Panel);
			updater.PrimaryLabels = new List<AutoSizeButton>();
			updater.SecondaryLabels = new List<AutoSizeButton>();
			updater.StatusLabels = new List<Label>();
			updater.Anchors = new List<Control>();
			updater.FirstGroupControls = new List<SettingGUIOneLineControl>();
			updater.OneLineRowsExtra = new List<SettingGUIOneLineControl>();
			// Each AddGroup starts a section, and the rows created after it follow it in the
			// layout.
			updater.Layout.AddGroup(StringLookup.GetString(-766252589), false, false);
			// One row per entry in channelSettings; number is the 1-based channel number used in
			// labels and group ids.
			for (int i = 0; i < Owner.channelSettings.Count; i++)
			{
				int number = i + 1;
				string text = StringLookup.GetString(-766252547) + number + StringLookup.GetString(-766252661);
				// Scope picks which option list the selector offers. It defaults to Channel and
				// becomes Extended for channels 13–16 on GEN2, or for zero-based indices 10–13
				// (channels 11–14) otherwise.
				SettingsCatalog.SettingScope scope = SettingsCatalog.SettingScope.Channel;
				if (Owner.SettingsHandler.isGEN2)
				{
					if (number == 13 || number == 14 || number == 15 || number == 16)
					{
						scope = SettingsCatalog.SettingScope.Extended;
					}
					// The GEN2 switch keys on the 1-based number, while the other switch keys on
					// zero-based i, so its case 7 is channel 8. Each case swaps one substring of
					// the label for a channel-specific one.
					switch (number)
					{
					case 5:
						text = text.Replace(StringLookup.GetString(-766300392), StringLookup.GetString(-766252645));
						break;
					case 7:
						text = text.Replace(StringLookup.GetString(-766300376), StringLookup.GetString(-766252639));
						break;
					case 8:
						text = text.Replace(StringLookup.GetString(-766300384), StringLookup.GetString(-766252478));
						break;
					case 9:
						text = text.Replace(StringLookup.GetString(-766300222), StringLookup.GetString(-766252443));
						break;
					case 10:
						text = text.Replace(StringLookup.GetString(-766300197), StringLookup.GetString(-766252536));
						break;
					case 11:
						text = text.Replace(StringLookup.GetString(-766300204), StringLookup.GetString(-766252517));
						break;
					case 12:
						text = text.Replace(StringLookup.GetString(-766300179), StringLookup.GetString(-766252498));
						break;
					}
				}
				else
				{
					switch (i)
					{
					case 7:
						text = text.Replace(StringLookup.GetString(-766300384), StringLookup.GetString(-766252495));
						break;
					case 8:
						text = text.Replace(StringLookup.GetString(-766300360), StringLookup.GetString(-766252345));
						break;
					case 9:
						text = text.Replace(StringLookup.GetString(-766300368), StringLookup.GetString(-766252296));
						break;
					case 10:
						text = text.Replace(StringLookup.GetString(-766071628), StringLookup.GetString(-766252388));
						break;
					case 11:
						text = text.Replace(StringLookup.GetString(-766300215), StringLookup.GetString(-766252369));
						break;
					case 12:
						text = text.Replace(StringLookup.GetString(-766300222), StringLookup.GetString(-766252366));
						break;
					case 13:
						text = text.Replace(StringLookup.GetString(-766300197), StringLookup.GetString(-766252219));
						break;
					}
					if (i == 13 || i == 10 || i == 11 || i == 12)
					{
						scope = SettingsCatalog.SettingScope.Extended;
					}
				}
				SettingSelectorControl selector = new SettingSelectorControl();
				List<SettingDescriptor> options = Owner.Converter.GetItemsByScope(scope);
				// Only on non-GEN2, the seventh channel (i == 6) gets one extra option with value
				// 12 appended to the list returned for its scope.
				if (i == 6 && !Owner.SettingsHandler.isGEN2)
				{
					options.Add(new SettingDescriptor(string.Empty, StringLookup.GetString(-766252184), 12));
				}
				selector.SetOptions(options);
				// Group ids run from 11000 upward, so channel 1 gets 11000 and channel 14 gets
				// 11013.
				int groupId = 11000 + number - 1;
				int settingIndex = i;
				int buttonIndex;
				// Button slots are not contiguous. i 0–7 use 0–7, i 8 uses 24, and i 9 and above
				// use 28 + i, so i 9 gets 37 and i 13 gets 41.
				if (i == 8)
				{
					buttonIndex = 24;
				}
				else if (i > 8)
				{
					buttonIndex = 28 + i;
				}
				else
				{
					buttonIndex = i;
				}
				// On GEN2, indices 12 and 13 trade places. Row 12 binds channelSettings[13] with
				// button 41, and row 13 binds channelSettings[12] with button 40, while labels and
				// group ids keep their own numbers.
				if (Owner.SettingsHandler.isGEN2)
				{
					if (i == 12)
					{
						settingIndex++;
						buttonIndex++;
					}
					else if (i == 13)
					{
						settingIndex--;
						buttonIndex--;
					}
				}
				// Replaces a token in the label with the channel's unit from GetChannelUnit,
				// wrapped between two fixed strings.
				string settingName = text.Replace(StringLookup.GetString(-766032149), StringLookup.GetString(-766025085) + Owner.GetChannelUnit(number) + StringLookup.GetString(-766025061));
				// The status label's second argument is 409 plus the button slot; button 24 gives
				// 433. StatusLabels keeps creation order across all sections.
				Label label = Owner.CreateLabel(buttonIndex, 409 + buttonIndex);
				updater.StatusLabels.Add(label);
				selector.BindSetting(Owner.channelSettings[settingIndex]);
				updater.Layout.CreateOneLineControl(selector, settingName, string.Empty, groupId, label);
				Owner.AddNavigationButtons(buttonIndex, updater.PrimaryLabels, updater.SecondaryLabels, updater.Anchors, selector);
			}
			updater.Layout.AddGroup(StringLookup.GetString(-766252272), false, false);
			// These rows offer the Primary scope options, and each row is also kept in
			// FirstGroupControls.
			for (int j = 0; j < Owner.secondarySettings.Count; j++)
			{
				int number = j + 1;
				SettingSelectorControl selector = new SettingSelectorControl();
				selector.SetOptions(Owner.Converter.GetItemsByScope(SettingsCatalog.SettingScope.Primary));
				selector.BindSetting(Owner.secondarySettings[j]);
				int groupId = 12000 + j;
				int buttonIndex;
				// j 0–7 use buttons 8–15, and from j 8 upward the slot is j + 17, so j 8 gets 25.
				if (j >= 8)
				{
					buttonIndex = j + 17;
				}
				else
				{
					buttonIndex = j + 8;
				}
				string settingName = Owner.BuildSettingKey(number);
				Label label = Owner.CreateLabel(buttonIndex, 409 + buttonIndex);
				updater.StatusLabels.Add(label);
				SettingGUIOneLineControl item = updater.Layout.CreateOneLineControl(selector, settingName, string.Empty, groupId, label);
				updater.FirstGroupControls.Add(item);
				Owner.AddNavigationButtons(buttonIndex, updater.PrimaryLabels, updater.SecondaryLabels, updater.Anchors, selector);
			}
			updater.Layout.AddGroup(StringLookup.GetString(-766252229), false, false);
			// These rows offer the Secondary scope options and are also kept in OneLineRowsExtra.
			for (int k = 0; k < Owner.primarySettings.Count; k++)
			{
				int number = k + 1;
				SettingSelectorControl selector = new SettingSelectorControl();
				selector.SetOptions(Owner.Converter.GetItemsByScope(SettingsCatalog.SettingScope.Secondary));
				selector.BindSetting(Owner.primarySettings[k]);
				int groupId = 13000 + k;
				int buttonIndex;
				// k 0–7 use buttons 16–23, and from k 8 upward the slot is k + 25, so k 8 gets 33.
				if (k >= 8)
				{
					buttonIndex = k + 25;
				}
				else
				{
					buttonIndex = k + 16;
				}
				string settingName = Owner.BuildEnabledKey(number);
				Label label = Owner.CreateLabel(buttonIndex, 409 + buttonIndex);
				updater.StatusLabels.Add(label);
				SettingGUIOneLineControl item = updater.Layout.CreateOneLineControl(selector, settingName, string.Empty, groupId, label);
				updater.OneLineRowsExtra.Add(item);
				Owner.AddNavigationButtons(buttonIndex, updater.PrimaryLabels, updater.SecondaryLabels, updater.Anchors, selector);
			}
			// From here, AddGroup takes a numeric id and each row passes the same id. Here that is
			// id 1 with button 128, and ids 5, 6 and 7 below use buttons 147, 148 and 149.
			updater.Layout.AddGroup(StringLookup.GetString(-766252090), 1, false, false);
			string frequencyName = StringLookup.GetString(-766252073);
			SettingSelectorControl frequencySelector = new SettingSelectorControl();
			frequencySelector.SetOptions(Owner.Converter.GetItemsByScope(SettingsCatalog.SettingScope.General));
			frequencySelector.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766252152)]);
			updater.Layout.CreateOneLineControl(frequencySelector, frequencyName, string.Empty, 1);
			Owner.AddNavigationButtons(128, updater.PrimaryLabels, updater.SecondaryLabels, updater.Anchors, frequencySelector);
			updater.Layout.AddGroup(StringLookup.GetString(-766252139), 5, false, false);
			string analog1Name = StringLookup.GetString(-766252104);
			SettingSelectorControl analog1Selector = new SettingSelectorControl();
			analog1Selector.SetOptions(Owner.Converter.GetItemsByScope(SettingsCatalog.SettingScope.General));
			analog1Selector.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766251941)]);
			updater.Layout.CreateOneLineControl(analog1Selector, analog1Name, string.Empty, 5);
			Owner.AddNavigationButtons(147, updater.PrimaryLabels, updater.SecondaryLabels, updater.Anchors, analog1Selector);
			updater.Layout.AddGroup(StringLookup.GetString(-766251911), 6, false, false);
			string analog2Name = StringLookup.GetString(-766252020);
			SettingSelectorControl analog2Selector = new SettingSelectorControl();
			analog2Selector.SetOptions(Owner.Converter.GetItemsByScope(SettingsCatalog.SettingScope.General));
			analog2Selector.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766251985)]);
			updater.Layout.CreateOneLineControl(analog2Selector, analog2Name, string.Empty, 6);
			Owner.AddNavigationButtons(148, updater.PrimaryLabels, updater.SecondaryLabels, updater.Anchors, analog2Selector);
			updater.Layout.AddGroup(StringLookup.GetString(-766251827), 7, false, false);
			string analog3Name = StringLookup.GetString(-766251824);
			SettingSelectorControl analog3Selector = new SettingSelectorControl();
			analog3Selector.SetOptions(Owner.Converter.GetItemsByScope(SettingsCatalog.SettingScope.General));
			analog3Selector.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766251789)]);
			updater.Layout.CreateOneLineControl(analog3Selector, analog3Name, string.Empty, 7);
			Owner.AddNavigationButtons(149, updater.PrimaryLabels, updater.SecondaryLabels, updater.Anchors, analog3Selector);
			// Group 2 holds two Extended-scope selectors. Their buttons, 129 and 130, are added
			// only after both rows exist.
			updater.Layout.AddGroup(StringLookup.GetString(-766251887), 2, false, false);
			SettingSelectorControl groupCountSelector = new SettingSelectorControl();
			groupCountSelector.SetOptions(Owner.Converter.GetItemsByScope(SettingsCatalog.SettingScope.Extended));
			groupCountSelector.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766251847)]);
			updater.Layout.CreateOneLineControl(groupCountSelector, StringLookup.GetString(-766251688), string.Empty, 2);
			SettingSelectorControl maxGroupsSelector = new SettingSelectorControl();
			maxGroupsSelector.SetOptions(Owner.Converter.GetItemsByScope(SettingsCatalog.SettingScope.Extended));
			maxGroupsSelector.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766251662)]);
			updater.Layout.CreateOneLineControl(maxGroupsSelector, StringLookup.GetString(-766251759), string.Empty, 2);
			Owner.AddNavigationButtons(129, updater.PrimaryLabels, updater.SecondaryLabels, updater.Anchors, groupCountSelector);
			Owner.AddNavigationButtons(130, updater.PrimaryLabels, updater.SecondaryLabels, updater.Anchors, maxGroupsSelector);
			updater.Layout.AddGroup(StringLookup.GetString(-766251573), 3, false, false);
			// Labels count up while setting keys count down. At l 0 the label says 1, the key ends
			// in 8 and the button is 138; at l 7 the label says 8, the key ends in 1 and the
			// button is 131. So the button is always 130 plus the key's number.
			for (int l = 0; l < 8; l++)
			{
				int number = l + 1;
				int reversedNumber = 9 - number;
				string settingName = StringLookup.GetString(-766251565) + number + StringLookup.GetString(-766252661);
				string settingKey = StringLookup.GetString(-766251527) + reversedNumber;
				SettingSelectorControl selector = new SettingSelectorControl();
				selector.SetOptions(Owner.Converter.GetItemsByScope(SettingsCatalog.SettingScope.General));
				selector.BindSetting(Owner.SettingsHandler[settingKey]);
				updater.Layout.CreateOneLineControl(selector, settingName, string.Empty, 3);
				Owner.AddNavigationButtons(7 - l + 131, updater.PrimaryLabels, updater.SecondaryLabels, updater.Anchors, selector);
			}
			// Four ramp groups use ids 401–404. Each ramp's eight buttons start at the slot chosen
			// here, so ramp 1 uses 139–146 and ramp 2 uses 213–220; the default case cannot be
			// reached for m 0–3.
			for (int m = 0; m < 4; m++)
			{
				int rampNumber = m + 1;
				int groupId = 401 + m;
				int firstButton;
				switch (m)
				{
				case 0:
					firstButton = 139;
					break;
				case 1:
					firstButton = 213;
					break;
				case 2:
					firstButton = 221;
					break;
				case 3:
					firstButton = 229;
					break;
				default:
					firstButton = 0;
					break;
				}
				updater.Layout.AddGroup(string.Format(StringLookup.GetString(-766251624), rampNumber), groupId, false, false);
				for (int n = 0; n < 8; n++)
				{
					int outputNumber = n + 1;
					// Both the label and the setting key are format strings filled with the ramp
					// and output numbers.
					string settingName = string.Format(StringLookup.GetString(-766251613), rampNumber, outputNumber);
					string settingKey = string.Format(StringLookup.GetString(-766251425), rampNumber, outputNumber);
					// Outputs 5–8 (n 4–7) get one label suffix and outputs 1–4 get the other.
					if (n >= 4)
					{
						settingName += StringLookup.GetString(-766251408);
					}
					else
					{
						settingName += StringLookup.GetString(-766251515);
					}
					SettingSelectorControl selector = new SettingSelectorControl();
					selector.SetOptions(Owner.Converter.GetItemsByScope(SettingsCatalog.SettingScope.General));
					selector.BindSetting(Owner.SettingsHandler[settingKey]);
					updater.Layout.CreateOneLineControl(selector, settingName, string.Empty, groupId);
					int buttonIndex = firstButton + n;
					Owner.AddNavigationButtons(buttonIndex, updater.PrimaryLabels, updater.SecondaryLabels, updater.Anchors, selector);
				}
			}
			updater.Layout.AddGroup(StringLookup.GetString(-766251497), 300, false, false);
			// Twenty fan rows sit under group 300, with row ids 301–320 and buttons 150–169.
			for (int fan = 0; fan < 20; fan++)
			{
				int number = fan + 1;
				string settingName = StringLookup.GetString(-766251485) + number + StringLookup.GetString(-766252661);
				string settingKey = StringLookup.GetString(-766251468) + number;
				SettingSelectorControl selector = new SettingSelectorControl();
				selector.SetOptions(Owner.Converter.GetItemsByScope(SettingsCatalog.SettingScope.General));
				selector.BindSetting(Owner.SettingsHandler[settingKey]);
				updater.Layout.CreateOneLineControl(selector, settingName, string.Empty, 300 + fan + 1);
				Owner.AddNavigationButtons(150 + fan, updater.PrimaryLabels, updater.SecondaryLabels, updater.Anchors, selector);
			}
			updater.Layout.AddGroup(StringLookup.GetString(-766251309), 350, false, false);
			// Twenty pump rows sit under group 350, with row ids 351–370 and buttons 170–189.
			for (int pump = 0; pump < 20; pump++)
			{
				int number = pump + 1;
				string settingName = StringLookup.GetString(-766251281) + number + StringLookup.GetString(-766252661);
				string settingKey = StringLookup.GetString(-766251280) + number;
				SettingSelectorControl selector = new SettingSelectorControl();
				selector.SetOptions(Owner.Converter.GetItemsByScope(SettingsCatalog.SettingScope.General));
				selector.BindSetting(Owner.SettingsHandler[settingKey]);
				updater.Layout.CreateOneLineControl(selector, settingName, string.Empty, 350 + pump + 1);
				Owner.AddNavigationButtons(170 + pump, updater.PrimaryLabels, updater.SecondaryLabels, updater.Anchors, selector);
			}
			updater.Layout.AddGroup(StringLookup.GetString(-766251361), false, false);
			// The spare loop counts from 1, not 0. Spare 1 gets status label id 1218 and button
			// 201, and spare 12 gets 1229 and 212, just below ramp 2's first button 213.
			for (int spare = 1; spare <= 12; spare++)
			{
				string settingName = StringLookup.GetString(-766251355) + spare + StringLookup.GetString(-766252661);
				string settingKey = StringLookup.GetString(-766251189) + spare;
				SettingSelectorControl selector = new SettingSelectorControl();
				selector.SetOptions(Owner.Converter.GetItemsByScope(SettingsCatalog.SettingScope.General));
				selector.BindSetting(Owner.SettingsHandler[settingKey]);
				Label label = Owner.CreateLabel(spare, 1218 + spare - 1);
				updater.StatusLabels.Add(label);
				// Unlike the rows above, these use AddOneLineControl, which passes no group id.
				updater.Layout.AddOneLineControl(selector, settingName, string.Empty, label);
				Owner.AddNavigationButtons(200 + spare, updater.PrimaryLabels, updater.SecondaryLabels, updater.Anchors, selector);
			}
			// The buttons gathered by every AddNavigationButtons call go onto the panel only now,
			// after all rows exist, and are made visible.
			foreach (AutoSizeButton button in updater.PrimaryLabels)
			{
				Panel.Controls.Add(button);
				button.Visible = true;
			}
			foreach (AutoSizeButton button in updater.SecondaryLabels)
			{
				Panel.Controls.Add(button);
				button.Visible = true;
			}
			// The layout's change notification goes to the updater.
			EventHandler layoutChanged = updater.OnLayoutChanged;
			updater.Layout.AddChangedHandler(layoutChanged);
			EventHandler refreshVisibility = updater.OnRefreshVisibility;
			EventHandler applyRules = updater.OnApplyRules;
			int[] outputMapKeys =
			{
				-766251178, -766119890, -766251143, -766120228, -766251252, -766251233,
				-766162166, -766162146, -766162142, -766162122, -766120648
			};
			// refreshVisibility runs when any of these settings changes, and again after loading
			// completes or the version updates.
			foreach (int key in outputMapKeys)
			{
				Owner.SettingsHandler[StringLookup.GetString(key)].SettingChanged += refreshVisibility;
			}
			Owner.SettingsHandler.LoadingCompleted += refreshVisibility;
			Owner.SettingsHandler.VersionUpdated += refreshVisibility;
			int[] firstRuleKeys =
			{
				-766251230, -766251061, -766251052, -766251011, -766251130,
				-766251089, -766250936, -766250927, -766250886, -766251005,
				-766250963, -766250953, -766250799, -766250757, -766250875,
				-766250833, -766250679, -766250669, -766250627, -766250745
			};
			// These settings drive both handlers. Because refreshVisibility is attached first, it
			// runs before applyRules on each change of the same setting.
			foreach (int key in firstRuleKeys)
			{
				Owner.SettingsHandler[StringLookup.GetString(key)].SettingChanged += refreshVisibility;
			}
			Owner.SettingsHandler.LoadingCompleted += applyRules;
			Owner.SettingsHandler.VersionUpdated += applyRules;
			// applyRules is attached to every setting in AllSettings, as well as to the keyed
			// settings below.
			foreach (ECUSetting setting in Owner.AllSettings)
			{
				setting.SettingChanged += applyRules;
			}
			foreach (int key in firstRuleKeys)
			{
				Owner.SettingsHandler[StringLookup.GetString(key)].SettingChanged += applyRules;
			}
			int[] secondRuleKeys =
			{
				-766250719, -766250550, -766250541, -766250500, -766250619,
				-766250578, -766250569, -766250416, -766250375, -766250494,
				-766250452, -766250442, -766250288, -766250246, -766250364,
				-766250322, -766250168, -766250158, -766250116, -766250234
			};
			foreach (int key in secondRuleKeys)
			{
				Owner.SettingsHandler[StringLookup.GetString(key)].SettingChanged += refreshVisibility;
			}
			foreach (int key in secondRuleKeys)
			{
				Owner.SettingsHandler[StringLookup.GetString(key)].SettingChanged += applyRules;
			}
			// Losing the realtime connection resets the status labels, and each realtime update
			// refreshes them.
			Owner.RealtimeData.DisconnectedEvent += updater.OnResetLabels;
			Owner.RealtimeData.UpdateEvent += updater.OnUpdateLabels;
			EventHandler refreshFlags = updater.OnRefreshFlags;
			int[] flagKeys =
			{
				-766170819, -766170819, -766170643, -766170643, -766157716,
				-766157819, -766157762, -766157609, -766157696, -766157639,
				-766157486, -766157557, -766157532, -766157346, -766250208,
				-766250046, -766250012, -766250106, -766156888, -766173079,
				-766173142, -766172871, -766172799, -766170486, -766170336
			};
			// refreshFlags runs on changes to these settings and once more when loading completes.
			foreach (int key in flagKeys)
			{
				Owner.SettingsHandler[StringLookup.GetString(key)].SettingChanged += refreshFlags;
			}
			Owner.SettingsHandler.LoadingCompleted += refreshFlags;
			EventHandler refreshNames = updater.OnLoadedRefreshNames;
			int[] nameKeys =
			{
				-766206557, -766250056, -766249908, -766249904, -766249884,
				-766249976, -766249956, -766249952, -766249932, -766249768,
				-766249748, -766249743, -766249850
			};
			// refreshNames runs on changes to these settings, after loading completes and after a
			// version update.
			foreach (int key in nameKeys)
			{
				Owner.SettingsHandler[StringLookup.GetString(key)].SettingChanged += refreshNames;
			}
			Owner.SettingsHandler.LoadingCompleted += refreshNames;
			Owner.SettingsHandler.VersionUpdated += refreshNames;
			// Both handlers are called once here, with Owner as sender, so the first visibility
			// and rule state is applied without waiting for an event.
			refreshVisibility(Owner, EventArgs.Empty);
			applyRules(Owner, EventArgs.Empty);
		}
	}

	/// <summary>
	/// Builds a settings page on Host. Host and Owner must be set before BuildDiagnosticsPage runs,
	/// because both are used without checks.
	/// </summary>
	private sealed class DiagnosticsPageLoader
	{
		public DataPanel Host;

		public SettingsForm2 Owner;

		/// <summary>
		/// Rows are tagged with numeric group ids. Rows tagged 11 are shown or hidden together at
		/// the end, and the final Relayout places everything once all rows exist.
		/// </summary>
		internal void BuildDiagnosticsPage(object e, EventArgs p)
		{
			DiagnosticsContext context = new DiagnosticsContext();
			context.Source = this;
			context.PanelBuilder = new SettingsLayout(Host);
			context.PanelBuilder.AddGroup(StringLookup.GetString(-766386154), false, false);
			Label label = new Label();
			label.AutoSize = true;
			label.Text = StringLookup.GetString(-766386118);
			// The red notice shares its row with a button whose click runs ShowHelp.
			label.ForeColor = Color.Red;
			AutoSizeButton openButton = new AutoSizeButton();
			openButton.Text = StringLookup.GetString(-766386000);
			openButton.Click += ShowHelp;
			context.PanelBuilder.CreateOneLineControl(label, string.Empty, string.Empty, 12, openButton);
			SettingComboBox2 mappingCombo = new SettingComboBox2();
			// The item values 0, 1 and 2 are what the combo stores in its bound setting.
			mappingCombo.AddItem(StringLookup.GetString(-766301270), 0, (ParameterSlot)null);
			mappingCombo.AddItem(StringLookup.GetString(-766300574), 1, (ParameterSlot)null);
			mappingCombo.AddItem(StringLookup.GetString(-766385829), 2, (ParameterSlot)null);
			mappingCombo.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766385799)]);
			context.PanelBuilder.CreateOneLineControl(mappingCombo, StringLookup.GetString(-766385909), string.Empty, 11);
			SettingTextBox typeBox = new SettingTextBox();
			typeBox.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766385914)]);
			context.PanelBuilder.CreateOneLineControl(typeBox, StringLookup.GetString(-766385898), StringLookup.GetString(-766385882), 11);
			// HeaderLabel is kept on the context so SetHeaderFromResource, attached to the button
			// below, can reach the same text box.
			context.HeaderLabel = new SettingTextBox();
			context.HeaderLabel.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766121690)]);
			AutoSizeButton byNameButton = new AutoSizeButton();
			byNameButton.Text = StringLookup.GetString(-766385701);
			byNameButton.Click += context.SetHeaderFromResource;
			context.PanelBuilder.CreateOneLineControl(context.HeaderLabel, StringLookup.GetString(-766385693), StringLookup.GetString(-766385673), 11);
			context.PanelBuilder.SetDescriptionControl(context.HeaderLabel, byNameButton);
			context.PanelBuilder.AddGroup(StringLookup.GetString(-766385758), false, false);
			SettingComboBox2 hardwareCombo = new SettingComboBox2();
			hardwareCombo.AddItem(StringLookup.GetString(-766301270), 0, (ParameterSlot)null);
			hardwareCombo.AddItem(StringLookup.GetString(-766300574), 1, (ParameterSlot)null);
			hardwareCombo.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766385589)]);
			context.PanelBuilder.AddOneLineControl(hardwareCombo, StringLookup.GetString(-766210811), StringLookup.GetString(-766385582));
			SettingTextBox idBox = new SettingTextBox();
			idBox.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766385547)]);
			context.PanelBuilder.AddOneLineControl(idBox, StringLookup.GetString(-766385639), StringLookup.GetString(-766385624));
			SettingComboBox2 defaultStateCombo = new SettingComboBox2();
			defaultStateCombo.AddItem(StringLookup.GetString(-766160180), 0, (ParameterSlot)null);
			defaultStateCombo.AddItem(StringLookup.GetString(-766299448), 1, (ParameterSlot)null);
			defaultStateCombo.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766385468)]);
			context.PanelBuilder.AddOneLineControl(defaultStateCombo, StringLookup.GetString(-766385415), StringLookup.GetString(-766385523));
			context.PanelBuilder.AddGroup(StringLookup.GetString(-766385487), false, false);
			// Twelve rows, each pairing a text box with a combo. The combo shows a clear button
			// and is filled with bus-message entries by AddPageEntries, and both setting keys are
			// built from the 1-based number.
			for (int i = 0; i < 12; i++)
			{
				int num = i + 1;
				SettingComboBox2 messageCombo = new SettingComboBox2();
				messageCombo.SetClearButtonShown(true);
				Owner.AddPageEntries(messageCombo, PageKind.BusMessage);
				messageCombo.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766385318) + num + StringLookup.GetString(-766365870)]);
				SettingTextBox messageBox = new SettingTextBox();
				messageBox.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766385302) + num]);
				context.PanelBuilder.CreateOneLineControl(messageBox, string.Format(StringLookup.GetString(-766385292), num), string.Empty, 1, messageCombo);
			}
			// UpdateGeneration runs after loading, after a version update and when Host reports a
			// data change.
			EventHandler eventHandler = context.UpdateGeneration;
			Owner.SettingsHandler.LoadingCompleted += eventHandler;
			Owner.SettingsHandler.VersionUpdated += eventHandler;
			Host.AddDataChanged(eventHandler);
			// The visibility of group 11 is set from isGEN2 as it is when the page is built.
			context.PanelBuilder.SetGroupVisible(11, Owner.SettingsHandler.isGEN2);
			context.PanelBuilder.Relayout();
		}

		/// <summary>
		/// Jumps to another page by selecting its tree node through a fixed key.
		/// </summary>
		internal void ShowHelp(object e, EventArgs p)
		{
			Owner.SelectTreeNodeByKey(StringLookup.GetString(-766385377));
		}
	}

	private sealed partial class SettingsFilterHandler
	{
		public Label ValueLabel;

		public SettingsLayout Builder;

		public SettingComboBox2 EcuTypeSetting;

		public SettingComboBox2 ModeSetting;

		public SettingComboBox2 OptionalSetting;

		public SettingComboBox2 FourthCombo;

		public SettingComboBox2 FifthCombo;

		public ChannelContext7 Context;

		/// <summary>
		/// Picks one of three realtime name prefixes by Context.Mode (Pdm1, Pdm2 or any other mode)
		/// and appends Context.Index and a fixed suffix. The channel index that entry reports then
		/// selects the realtime item whose value is shown.
		/// </summary>
		internal void RefreshValue(object e, EventArgs p)
		{
			int index = ((Context.Mode == ECUSetting.ControllerId.Pdm1) ? Context.Owner.RealtimeData[StringLookup.GetString(-766365701) + Context.Index + StringLookup.GetString(-766197880)].GetChannelIndex() : ((Context.Mode != ECUSetting.ControllerId.Pdm2) ? Context.Owner.RealtimeData[StringLookup.GetString(-766365805) + Context.Index + StringLookup.GetString(-766197880)].GetChannelIndex() : Context.Owner.RealtimeData[StringLookup.GetString(-766365809) + Context.Index + StringLookup.GetString(-766197880)].GetChannelIndex()));
			// If no realtime item exists at that index, the label keeps its previous text and
			// colour.
			if (Context.Owner.RealtimeData[index] != null)
			{
				// A live value is shown in lime.
				ValueLabel.Text = Context.Owner.RealtimeData[index].GetValue().ToString();
				ValueLabel.ForeColor = Color.Lime;
			}
		}

		/// <summary>
		/// Shows a fixed unavailable text in red, replacing any value written by RefreshValue.
		/// </summary>
		internal void ShowUnavailable(object e, EventArgs p)
		{
			ValueLabel.Text = StringLookup.GetString(-766366086);
			ValueLabel.ForeColor = Color.Red;
		}
	}
}
