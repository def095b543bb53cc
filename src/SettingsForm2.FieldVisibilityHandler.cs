/*
 * Event handlers nested in the settings form that keep the visible parameter groups, and some
 * setting values, in step with combo-box selections. Each handler class holds a SettingsLayout,
 * the selectors it reads and a holder that leads back to the owning form's settings handler, and
 * its methods take (object, EventArgs) so they match the EventHandler delegate. Most methods first
 * hide every group they manage, then show the ones the current selections call for, and end with
 * Relayout so the layout reflects the new set. Several return at once while the settings handler
 * reports IsLoading, and ApplyEngineTypeDefaults writes preset values and raises SendLoadedEvent
 * on each key it changes.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

public sealed partial class SettingsForm2 : Form
{
	private sealed partial class EngineTypeSetupHandler
	{
		/// <summary>
		/// Writes a fixed set of default values for the selected engine type into the settings
		/// store, keyed by KeyPrefix plus a looked-up name. The branches are tested in order and
		/// the first match wins: 126, then 121 or 122, then IsTrackedId, then IsReportedId. If none
		/// matches, no setting is touched.
		/// </summary>
		internal void ApplyEngineTypeDefaults(object e, EventArgs p)
		{
			if (EngineTypeSelector.GetSelectedValue() == 126)
			{
				// The first key gets its event raised straight away. All the other keys are
				// assigned before any of their events fire, so a listener woken by one event
				// already sees the other new values.
				Owner.SettingsHandler[KeyPrefix + StringLookup.GetString(-766352871)].ValueIntNoScaleNativeUnit = 0;
				Owner.SettingsHandler[KeyPrefix + StringLookup.GetString(-766352871)].SendLoadedEvent();
				// In this branch the two integer keys get 0 and 2 and the doubles get 0.1, 4.8 and
				// 0. Compare the 121/122 branch, which uses 1, 3, 0.07 and 4.85.
				Owner.SettingsHandler[KeyPrefix + StringLookup.GetString(-766276140)].ValueIntNoScaleNativeUnit = 8;
				Owner.SettingsHandler[KeyPrefix + StringLookup.GetString(-766483091)].ValueIntNoScaleNativeUnit = 0;
				Owner.SettingsHandler[KeyPrefix + StringLookup.GetString(-766483074)].ValueIntNoScaleNativeUnit = 2;
				Owner.SettingsHandler[KeyPrefix + StringLookup.GetString(-766483195)].ValueDouble = 0.1;
				Owner.SettingsHandler[KeyPrefix + StringLookup.GetString(-766483154)].ValueDouble = 4.8;
				Owner.SettingsHandler[KeyPrefix + StringLookup.GetString(-766483145)].ValueDouble = 0d;
				// A string setting is also written here, and it is loaded from a different lookup
				// entry than the one the IsTrackedId branch uses.
				Owner.SettingsHandler[KeyPrefix + StringLookup.GetString(-766349633)].ValueString = StringLookup.GetString(-766000775);
				Owner.SettingsHandler[KeyPrefix + StringLookup.GetString(-766276140)].SendLoadedEvent();
				Owner.SettingsHandler[KeyPrefix + StringLookup.GetString(-766483091)].SendLoadedEvent();
				Owner.SettingsHandler[KeyPrefix + StringLookup.GetString(-766483074)].SendLoadedEvent();
				Owner.SettingsHandler[KeyPrefix + StringLookup.GetString(-766483195)].SendLoadedEvent();
				Owner.SettingsHandler[KeyPrefix + StringLookup.GetString(-766483154)].SendLoadedEvent();
				Owner.SettingsHandler[KeyPrefix + StringLookup.GetString(-766483145)].SendLoadedEvent();
				Owner.SettingsHandler[KeyPrefix + StringLookup.GetString(-766349633)].SendLoadedEvent();
			}
			else if (EngineTypeSelector.GetSelectedValue() == 121 || EngineTypeSelector.GetSelectedValue() == 122)
			{
				Owner.SettingsHandler[KeyPrefix + StringLookup.GetString(-766352871)].ValueIntNoScaleNativeUnit = 0;
				Owner.SettingsHandler[KeyPrefix + StringLookup.GetString(-766352871)].SendLoadedEvent();
				Owner.SettingsHandler[KeyPrefix + StringLookup.GetString(-766276140)].ValueIntNoScaleNativeUnit = 8;
				Owner.SettingsHandler[KeyPrefix + StringLookup.GetString(-766483091)].ValueIntNoScaleNativeUnit = 1;
				Owner.SettingsHandler[KeyPrefix + StringLookup.GetString(-766483074)].ValueIntNoScaleNativeUnit = 3;
				Owner.SettingsHandler[KeyPrefix + StringLookup.GetString(-766483195)].ValueDouble = 0.07;
				Owner.SettingsHandler[KeyPrefix + StringLookup.GetString(-766483154)].ValueDouble = 4.85;
				// This is the only default that differs between the two engine types. Selecting
				// 121 stores 70 and selecting 122 stores 20.
				Owner.SettingsHandler[KeyPrefix + StringLookup.GetString(-766483145)].ValueDouble = EngineTypeSelector.GetSelectedValue() == 121 ? 70 : 20;
				// An extra integer key is set to 1 in this branch and in the IsTrackedId branch.
				// The 126 and IsReportedId branches leave it as it was.
				Owner.SettingsHandler[KeyPrefix + StringLookup.GetString(-766248266)].ValueIntNoScaleNativeUnit = 1;
				Owner.SettingsHandler[KeyPrefix + StringLookup.GetString(-766276140)].SendLoadedEvent();
				Owner.SettingsHandler[KeyPrefix + StringLookup.GetString(-766483091)].SendLoadedEvent();
				Owner.SettingsHandler[KeyPrefix + StringLookup.GetString(-766483074)].SendLoadedEvent();
				Owner.SettingsHandler[KeyPrefix + StringLookup.GetString(-766483195)].SendLoadedEvent();
				Owner.SettingsHandler[KeyPrefix + StringLookup.GetString(-766483154)].SendLoadedEvent();
				Owner.SettingsHandler[KeyPrefix + StringLookup.GetString(-766483145)].SendLoadedEvent();
				Owner.SettingsHandler[KeyPrefix + StringLookup.GetString(-766248266)].SendLoadedEvent();
			}
			else if (SettingsForm2.IsTrackedId(EngineTypeSelector.GetSelectedValue()))
			{
				Owner.SettingsHandler[KeyPrefix + StringLookup.GetString(-766352871)].ValueIntNoScaleNativeUnit = 0;
				Owner.SettingsHandler[KeyPrefix + StringLookup.GetString(-766352871)].SendLoadedEvent();
				Owner.SettingsHandler[KeyPrefix + StringLookup.GetString(-766276140)].ValueIntNoScaleNativeUnit = 8;
				Owner.SettingsHandler[KeyPrefix + StringLookup.GetString(-766483091)].ValueIntNoScaleNativeUnit = 1;
				// This matches the 121/122 defaults except that this key is 0, not 3, and a string
				// value is written as well.
				Owner.SettingsHandler[KeyPrefix + StringLookup.GetString(-766483074)].ValueIntNoScaleNativeUnit = 0;
				Owner.SettingsHandler[KeyPrefix + StringLookup.GetString(-766483195)].ValueDouble = 0.07;
				Owner.SettingsHandler[KeyPrefix + StringLookup.GetString(-766483154)].ValueDouble = 4.85;
				Owner.SettingsHandler[KeyPrefix + StringLookup.GetString(-766483145)].ValueDouble = 0d;
				Owner.SettingsHandler[KeyPrefix + StringLookup.GetString(-766349633)].ValueString = StringLookup.GetString(-766089097);
				Owner.SettingsHandler[KeyPrefix + StringLookup.GetString(-766248266)].ValueIntNoScaleNativeUnit = 1;
				Owner.SettingsHandler[KeyPrefix + StringLookup.GetString(-766276140)].SendLoadedEvent();
				Owner.SettingsHandler[KeyPrefix + StringLookup.GetString(-766483091)].SendLoadedEvent();
				Owner.SettingsHandler[KeyPrefix + StringLookup.GetString(-766483074)].SendLoadedEvent();
				Owner.SettingsHandler[KeyPrefix + StringLookup.GetString(-766483195)].SendLoadedEvent();
				Owner.SettingsHandler[KeyPrefix + StringLookup.GetString(-766483154)].SendLoadedEvent();
				Owner.SettingsHandler[KeyPrefix + StringLookup.GetString(-766483145)].SendLoadedEvent();
				Owner.SettingsHandler[KeyPrefix + StringLookup.GetString(-766349633)].SendLoadedEvent();
				Owner.SettingsHandler[KeyPrefix + StringLookup.GetString(-766248266)].SendLoadedEvent();
			}
			else if (SettingsForm2.IsReportedId(EngineTypeSelector.GetSelectedValue()))
			{
				Owner.SettingsHandler[KeyPrefix + StringLookup.GetString(-766352871)].ValueIntNoScaleNativeUnit = 0;
				Owner.SettingsHandler[KeyPrefix + StringLookup.GetString(-766352871)].SendLoadedEvent();
				Owner.SettingsHandler[KeyPrefix + StringLookup.GetString(-766276140)].ValueIntNoScaleNativeUnit = 8;
				// Both integer keys are 0 here, while the doubles take the same 0.1 and 4.8 pair
				// as the 126 branch.
				Owner.SettingsHandler[KeyPrefix + StringLookup.GetString(-766483091)].ValueIntNoScaleNativeUnit = 0;
				Owner.SettingsHandler[KeyPrefix + StringLookup.GetString(-766483074)].ValueIntNoScaleNativeUnit = 0;
				Owner.SettingsHandler[KeyPrefix + StringLookup.GetString(-766483195)].ValueDouble = 0.1;
				Owner.SettingsHandler[KeyPrefix + StringLookup.GetString(-766483154)].ValueDouble = 4.8;
				Owner.SettingsHandler[KeyPrefix + StringLookup.GetString(-766483145)].ValueDouble = 0d;
				Owner.SettingsHandler[KeyPrefix + StringLookup.GetString(-766276140)].SendLoadedEvent();
				Owner.SettingsHandler[KeyPrefix + StringLookup.GetString(-766483091)].SendLoadedEvent();
				Owner.SettingsHandler[KeyPrefix + StringLookup.GetString(-766483074)].SendLoadedEvent();
				Owner.SettingsHandler[KeyPrefix + StringLookup.GetString(-766483195)].SendLoadedEvent();
				Owner.SettingsHandler[KeyPrefix + StringLookup.GetString(-766483154)].SendLoadedEvent();
				Owner.SettingsHandler[KeyPrefix + StringLookup.GetString(-766483145)].SendLoadedEvent();
			}
		}

		/// <summary>
		/// Recomputes which parameter groups are visible from the engine type and several other
		/// selectors. Every group it manages is hidden first, so the result depends only on the
		/// current selections and not on the previous visibility.
		/// </summary>
		internal void RefreshVisibleParameters(object e, EventArgs p)
		{
			// This value comes from the setting itself, while ApplyEngineTypeDefaults reads
			// GetSelectedValue, so the two methods read the engine type by different calls.
			int engineType = EngineTypeSelector.GetSetting().ValueIntNoScaleNativeUnit;
			Builder.HideGroup(1);
			Builder.HideGroup(3);
			Builder.HideGroup(2);
			Builder.HideGroup(10);
			Builder.HideGroup(11);
			Builder.HideGroup(14);
			Builder.HideGroup(12);
			Builder.HideGroup(13);
			Builder.HideGroup(40);
			Builder.HideGroup(90);
			Builder.HideGroup(100);
			Builder.HideGroup(101);
			Builder.HideGroup(200);
			Builder.HideGroup(210);
			Builder.HideGroup(10000);
			Builder.HideGroup(11000);
			Builder.HideGroup(12000);
			Builder.HideGroup(501);
			Builder.HideGroup(502);
			// Exactly one of groups 501 and 502 ends up visible. The non-short-circuit | evaluates
			// both operands, which makes no difference for plain booleans.
			if (Owner.SettingsHandler.isGEN2 | ForceGen2)
			{
				Builder.ShowGroup(502);
			}
			else
			{
				Builder.ShowGroup(501);
			}
			// A FirstSelector value of 2 takes priority over the engine type. Only groups 10000
			// and 11000 are shown, plus 12000 when SecondSelector is 3, and the engine-type
			// branches below are skipped.
			if (FirstSelector != null && FirstSelector.GetSetting().ValueIntNoScaleNativeUnit == 2)
			{
				Builder.ShowGroup(10000);
				Builder.ShowGroup(11000);
				if (SecondSelector.GetSetting().ValueIntNoScaleNativeUnit == 3)
				{
					Builder.ShowGroup(12000);
				}
			}
			else if (engineType == 0)
			{
				Builder.ShowGroup(40);
			}
			else if (!Owner.IsEditableId(engineType))
			{
				Builder.ShowGroup(40);
				Builder.ShowGroup(100);
				Builder.ShowGroup(101);
			}
			else
			{
				// This full set is shown first and then trimmed by the checks below, so the order
				// of these blocks matters.
				Builder.ShowGroup(1);
				Builder.ShowGroup(3);
				Builder.ShowGroup(2);
				Builder.ShowGroup(40);
				Builder.ShowGroup(101);
				Builder.ShowGroup(100);
				if (MiscSelector.GetSetting().ValueIntNoScaleNativeUnit == 0 && engineType != 126)
				{
					Builder.ShowGroup(90);
				}
				// Group 10 and its sub-groups appear when ApplySelector is 0 or the engine type is
				// a known channel. Events are then re-raised on two keys, so their controls
				// refresh after the groups are shown.
				if (ApplySelector.GetSetting().ValueIntNoScaleNativeUnit == 0 || SettingsForm2.IsKnownChannel(engineType))
				{
					Builder.ShowGroup(10);
					if (MiscSelector.GetSetting().ValueIntNoScaleNativeUnit == 1 && !SettingsForm2.IsKnownChannel(engineType))
					{
						Builder.ShowGroup(11);
					}
					else
					{
						Builder.ShowGroup(12);
						Builder.ShowGroup(13);
					}
					Owner.SettingsHandler[KeyPrefix + StringLookup.GetString(-766483275)].SendLoadedEvent();
					Owner.SettingsHandler[KeyPrefix + StringLookup.GetString(-766483112)].SendLoadedEvent();
				}
				// Trace for a known channel other than 126 with MiscSelector at 1: the groups
				// shown are 1, 3, 2, 40, 101, 100, 10, 12 and 13. Groups 100, 90, 10 and 2 are
				// then hidden, 100 and 90 are reshown, and 1, 3 and 13 are hidden while 14 is
				// shown. The final set is 40, 100, 101, 90, 12 and 14.
				if (SettingsForm2.IsKnownChannel(engineType) || engineType == 121 || engineType == 122)
				{
					Builder.HideGroup(100);
					Builder.HideGroup(90);
					Builder.HideGroup(10);
					Builder.HideGroup(2);
					if (engineType != 126 && SettingsForm2.IsKnownChannel(engineType))
					{
						Builder.ShowGroup(100);
						Builder.ShowGroup(90);
					}
					if (SettingsForm2.IsKnownChannel(engineType))
					{
						Builder.HideGroup(1);
						Builder.HideGroup(3);
						Builder.HideGroup(13);
						Builder.ShowGroup(14);
					}
				}
				if (SettingsForm2.IsTrackedId(engineType) || SettingsForm2.IsReportedId(engineType))
				{
					Builder.HideGroup(2);
				}
			}
			// This check must come after the branches above, because it reads whether they left
			// group 101 visible. For example, a FourthSelector value of 2 shows 200 only, while 1
			// or 3 shows both 200 and 210.
			if (Builder.IsGroupVisible(101))
			{
				if (FourthSelector.GetSetting().ValueIntNoScaleNativeUnit != 0)
				{
					Builder.ShowGroup(200);
				}
				if (FourthSelector.GetSetting().ValueIntNoScaleNativeUnit == 1 || FourthSelector.GetSetting().ValueIntNoScaleNativeUnit == 3)
				{
					Builder.ShowGroup(210);
				}
			}
			Builder.Relayout();
		}

		/// <summary>
		/// Binds both input boxes to the owner's realtime data item at ChannelIndex, but only when
		/// that item exists. Otherwise the boxes keep their current description and scale.
		/// </summary>
		internal void LinkRealtimeData(object e, EventArgs p)
		{
			FenleLin.ECUCom.ECURealtimeDataHandler realtimeData = Owner.RealtimeData;
			if (realtimeData[ChannelIndex] != null)
			{
				Builder.SetDescription(FirstBox, Owner.RealtimeData[ChannelIndex].GetDescription());
				Builder.SetDescription(SecondBox, Owner.RealtimeData[ChannelIndex].GetDescription());
				// The two boxes are linked with different flags, true for the first and false for
				// the second. OnScaleChanged is then called on each so they pick up the newly
				// linked scale and range.
				FirstBox.GetSetting().LinkScaleAndRangeToRTDataItem(Owner.RealtimeData[ChannelIndex], true);
				SecondBox.GetSetting().LinkScaleAndRangeToRTDataItem(Owner.RealtimeData[ChannelIndex], false);
				FirstBox.OnScaleChanged(Owner, EventArgs.Empty);
				SecondBox.OnScaleChanged(Owner, EventArgs.Empty);
			}
		}
	}

	private sealed class CylinderCountHandler
	{
		public SettingsLayout ParameterList;

		public SettingComboBox2 ModeSelector;

		public SettingComboBox2 CountSelector;

		public SettingsForm2.EcuStateHolder EcuState;

		/// <summary>
		/// Shows group 101 or 102 by mode, plus one group per injector starting at 110. Nothing
		/// happens while settings are loading.
		/// </summary>
		internal void RefreshInjectorList(object e, EventArgs p)
		{
			if (EcuState.OwnerForm.SettingsHandler.IsLoading)
			{
				return;
			}
			ParameterList.HideGroup(101);
			ParameterList.HideGroup(102);
			ParameterList.HideGroup(103);
			for (int i = 0; i < 12; i++)
			{
				ParameterList.HideGroup(110 + i);
			}
			if (ModeSelector.GetSetting().ValueIntNoScaleNativeUnit == 0)
			{
				ParameterList.ShowGroup(101);
			}
			else
			{
				ParameterList.ShowGroup(102);
			}
			// The count is clamped to 12 because only groups 110 to 121 exist in the hide loop. A
			// count of 15 shows all twelve, and a count of 4 shows 110 to 113. A count of zero or
			// less leaves group 103 and every per-injector group hidden.
			int num = CountSelector.GetSetting().ValueIntNoScaleNativeUnit;
			if (num > 12)
			{
				num = 12;
			}
			if (num > 0)
			{
				ParameterList.ShowGroup(103);
				for (int j = 0; j < num; j++)
				{
					ParameterList.ShowGroup(110 + j);
				}
			}
			ParameterList.Relayout();
		}
	}

	private sealed class EditorContext2
	{
		public SettingsLayout ParameterList;

		public SettingComboBox2 FlagSelector;

		public SettingComboBox2 OptionSelector;

		public SettingsForm2.EcuConnectionHolder EcuConnection;

		/// <summary>
		/// Group 100 depends on FlagSelector being non-zero, and group 101 is nested under it.
		/// Group 101 appears only when both selectors are non-zero.
		/// </summary>
		internal void RefreshIgnitionList(object e, EventArgs p)
		{
			if (EcuConnection.Owner.SettingsHandler.IsLoading)
			{
				return;
			}
			ParameterList.HideGroup(100);
			ParameterList.HideGroup(101);
			if (FlagSelector.GetSetting().ValueIntNoScaleNativeUnit != 0)
			{
				ParameterList.ShowGroup(100);
				if (OptionSelector.GetSetting().ValueIntNoScaleNativeUnit != 0)
				{
					ParameterList.ShowGroup(101);
				}
			}
			ParameterList.Relayout();
		}
	}

	private sealed class OutputListHandler
	{
		public AutoSizeButton PlacedControl;

		public SettingsLayout ParameterList;

		public EcuSettingInput ReferenceControl;

		public SettingComboBox2 ModeSelector;

		public SettingComboBox2[] ValueSelectors;

		public SettingsForm2.EcuCarrier EcuSource;

		/// <summary>
		/// Places PlacedControl 50 pixels to the right of ReferenceControl at the same top edge,
		/// converting the point through the layout's GetControlLocation. BringToFront keeps the
		/// control drawn above anything it overlaps.
		/// </summary>
		internal void PositionControlBeside(object e, EventArgs p)
		{
			AutoSizeButton button = PlacedControl;
			SettingsLayout layout = ParameterList;
			EcuSettingInput reference = ReferenceControl;
			Point point = new Point(reference.Right + 50, ReferenceControl.Top);
			button.Location = layout.GetControlLocation(point, ReferenceControl);
			PlacedControl.BringToFront();
		}

		/// <summary>
		/// Shows one row group (10+i) per active output and one detail group (100+i) when the mode
		/// is 172. Outputs past the active count are reset to 255, and every numbered value
		/// selector is rebuilt.
		/// </summary>
		internal void RefreshOutputList(object e, EventArgs p)
		{
			if (EcuSource.Form.SettingsHandler.IsLoading)
			{
				return;
			}
			// The active output count is read from a settings key. For example, a count of 3 shows
			// groups 10 to 12, and groups 13 to 21 and 103 to 111 are hidden.
			int num = EcuSource.Form.SettingsHandler[StringLookup.GetString(-766095579)].ValueIntNoScaleNativeUnit;
			for (int i = 0; i < num; i++)
			{
				ParameterList.ShowGroup(i + 10);
				bool flag = ModeSelector.GetSetting().ValueIntNoScaleNativeUnit == 172;
				if (flag)
				{
					ParameterList.ShowGroup(i + 100);
				}
				else
				{
					ParameterList.HideGroup(i + 100);
				}
			}
			for (int i = num; i < 12; i++)
			{
				ParameterList.HideGroup(i + 10);
				ParameterList.HideGroup(i + 100);
				// Setting keys are numbered from 1 while loop indices start at 0, so index 3
				// resets the key ending in 4. Both the stored setting and its selector are set to
				// 255.
				int number = i + 1;
				string key = StringLookup.GetString(-766379000) + number.ToString();
				EcuSource.Form.SettingsHandler[key].ValueIntNoScaleNativeUnit = 255;
				ValueSelectors[i].TrySelectValue(255);
			}
			// All twelve selectors get their columns rebuilt for the current count, and their keys
			// re-raise the loaded event, including outputs just reset above.
			for (int i = 0; i < 12; i++)
			{
				EcuSource.Form.AddNumberedColumns(ValueSelectors[i], num);
				int number = i + 1;
				string key = StringLookup.GetString(-766379000) + number.ToString();
				EcuSource.Form.SettingsHandler[key].SendLoadedEvent();
			}
			ParameterList.Relayout();
		}
	}

	private sealed class DualGroupVisibilityHandler
	{
		public SettingsLayout ParameterList;

		public SettingComboBox2 FirstSelector;

		public SettingComboBox2 SecondSelector;

		public SettingsForm2.EcuPartHolder EcuPart;

		/// <summary>
		/// Two independent pairs, where a selector value of 1 picks the second group of its pair
		/// and any other value picks the first. After the call exactly one of 11/12 and one of
		/// 21/22 is visible.
		/// </summary>
		internal void UpdateDualGroupVisibility(object e, EventArgs p)
		{
			if (EcuPart.Owner.SettingsHandler.IsLoading)
			{
				return;
			}
			ParameterList.HideGroup(11);
			ParameterList.HideGroup(12);
			if (FirstSelector.GetSetting().ValueIntNoScaleNativeUnit == 1)
			{
				ParameterList.ShowGroup(12);
			}
			else
			{
				ParameterList.ShowGroup(11);
			}
			ParameterList.HideGroup(21);
			ParameterList.HideGroup(22);
			if (SecondSelector.GetSetting().ValueIntNoScaleNativeUnit == 1)
			{
				ParameterList.ShowGroup(22);
			}
			else
			{
				ParameterList.ShowGroup(21);
			}
			ParameterList.Relayout();
		}
	}

	private sealed class FieldVisibilityHandler
	{
		public SettingComboBox2 PrimarySelector;

		public SettingsLayout ParameterList;

		public SettingComboBox2 EngineTypeSelector;

		public SettingComboBox2 SelectorL;

		public SettingComboBox2 SelectorM;

		public SettingComboBox2 SelectorN;

		public SettingComboBox2 OptionSelectorO;

		public SettingComboBox2 OptionSelectorP;

		public SettingComboBox2 SelectorQ;

		public SettingComboBox2 SelectorR;

		public SettingComboBox2 SelectorS;

		public Label StatusLabel;

		public SettingsForm2.EcuDataHolder EcuData;

		/// <summary>
		/// Unlike the other handlers, this one has no IsLoading check. The index is shared by both
		/// loops: with PrimarySelector at 5 and a count of 4, groups 100 to 103 are shown and 104
		/// to 111 are hidden. With any other selector value, all twelve are hidden.
		/// </summary>
		internal void RefreshChannelList(object e, EventArgs p)
		{
			int count = EcuData.Host.SettingsHandler[StringLookup.GetString(-766095579)].ValueIntNoScaleNativeUnit;
			int index = 0;
			if (PrimarySelector.GetSetting().ValueIntNoScaleNativeUnit == 5)
			{
				while (index < count)
				{
					ParameterList.ShowGroup(index + 100);
					index++;
				}
			}
			for (; index < 12; index++)
			{
				ParameterList.HideGroup(index + 100);
			}
			ParameterList.Relayout();
		}

		/// <summary>
		/// A selection of 0 means no preset and does nothing. Otherwise the config library is
		/// searched for the selected id, and the matching file is merged in with
		/// LoadPartialSettingsFromFile. If none is found, a message box that includes the selected
		/// number is shown instead.
		/// </summary>
		internal void LoadSelectedPreset(object e, EventArgs p)
		{
			int selected = EngineTypeSelector.GetSelectedValue();
			bool hasSelection = selected != 0;
			if (hasSelection)
			{
				ConfigInfo config = EcuData.Host.ConfigLibrary.FindConfig(selected, StringLookup.GetString(-766190340));
				bool found = config != null;
				if (found)
				{
					EcuData.Host.SettingsHandler.LoadPartialSettingsFromFile(config.Source);
				}
				else
				{
					MessageBoxHelper.ShowMessage(StringLookup.GetString(-766309939) + selected.ToString() + StringLookup.GetString(-766309911), string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Asterisk, string.Empty, string.Empty, string.Empty, null, null, null);
				}
			}
		}

		/// <summary>
		/// Resets a fixed list of groups and then re-derives them. Group 21 is always shown, and
		/// most of the detail groups apply only when the engine type setting is 0.
		/// </summary>
		internal void UpdateFieldVisibility(object e, EventArgs p)
		{
			if (EcuData.Host.SettingsHandler.IsLoading)
			{
				return;
			}
			ParameterList.HideGroup(61);
			ParameterList.HideGroup(62);
			ParameterList.HideGroup(2);
			ParameterList.HideGroup(3);
			ParameterList.HideGroup(4);
			ParameterList.HideGroup(23);
			ParameterList.HideGroup(24);
			ParameterList.HideGroup(25);
			ParameterList.ShowGroup(21);
			ParameterList.HideGroup(22);
			ParameterList.HideGroup(41);
			ParameterList.HideGroup(42);
			if (EngineTypeSelector.GetSetting().ValueIntNoScaleNativeUnit == 0)
			{
				ParameterList.ShowGroup(2);
				ParameterList.ShowGroup(61);
				if (SelectorL.GetSetting().ValueIntNoScaleNativeUnit == 0)
				{
					ParameterList.HideGroup(62);
				}
				else
				{
					ParameterList.ShowGroup(62);
				}
				if (SelectorM.GetSetting().ValueIntNoScaleNativeUnit == 0)
				{
					ParameterList.ShowGroup(3);
				}
				else
				{
					ParameterList.ShowGroup(4);
				}
				// SelectorN picks exactly one of three groups: 1 shows 24, 3 shows 25, and any
				// other value, including 0 and 2, shows 23.
				if (SelectorN.GetSetting().ValueIntNoScaleNativeUnit == 1)
				{
					ParameterList.ShowGroup(24);
				}
				else if (SelectorN.GetSetting().ValueIntNoScaleNativeUnit == 3)
				{
					ParameterList.ShowGroup(25);
				}
				else
				{
					ParameterList.ShowGroup(23);
				}
				if (OptionSelectorO.GetSetting().ValueIntNoScaleNativeUnit != 0)
				{
					ParameterList.ShowGroup(41);
				}
				if (OptionSelectorP.GetSetting().ValueIntNoScaleNativeUnit != 0)
				{
					ParameterList.ShowGroup(42);
				}
			}
			// Group 22 is decided by SelectorQ alone, outside the engine-type branch, and appears
			// for the values 0 and 3.
			if (SelectorQ.GetSetting().ValueIntNoScaleNativeUnit == 0 || SelectorQ.GetSetting().ValueIntNoScaleNativeUnit == 3)
			{
				ParameterList.ShowGroup(22);
			}
			// This runs after groups 61 and 62 may have been shown above, so on these variants it
			// overrides them and both stay hidden.
			if (EcuData.Host.SettingsHandler.isSTREET || EcuData.Host.SettingsHandler.isMINI)
			{
				ParameterList.HideGroup(61);
				ParameterList.HideGroup(62);
			}
			ParameterList.HideGroup(900);
			if (SelectorR.GetSetting().ValueIntNoScaleNativeUnit == 2)
			{
				ParameterList.ShowGroup(900);
			}
			ParameterList.HideGroup(901);
			ParameterList.HideGroup(902);
			// Group 901 appears for SelectorR values 1 to 3, and group 902 is nested under it when
			// SelectorS is non-zero. Group 900 is limited to the value 2.
			if (SelectorR.GetSetting().ValueIntNoScaleNativeUnit == 1 || SelectorR.GetSetting().ValueIntNoScaleNativeUnit == 2 || SelectorR.GetSetting().ValueIntNoScaleNativeUnit == 3)
			{
				ParameterList.ShowGroup(901);
				if (SelectorS.GetSetting().ValueIntNoScaleNativeUnit != 0)
				{
					ParameterList.ShowGroup(902);
				}
			}
			ParameterList.HideGroup(63);
			if (EcuData.Host.SettingsHandler.isGEN2 && SelectorL.GetSetting().ValueIntNoScaleNativeUnit != 0)
			{
				ParameterList.ShowGroup(63);
			}
			if (EcuData.Host.SettingsHandler.isSTREET || EcuData.Host.SettingsHandler.isMINI)
			{
				ParameterList.ShowGroup(55);
			}
			else
			{
				ParameterList.HideGroup(55);
			}
			// The label is cleared on every pass. It shows the looked-up text only when SelectorL
			// and the engine type are both non-zero on a STREET or MINI variant.
			StatusLabel.Text = string.Empty;
			if (SelectorL.GetSetting().ValueIntNoScaleNativeUnit != 0 && EngineTypeSelector.GetSetting().ValueIntNoScaleNativeUnit != 0 && (EcuData.Host.SettingsHandler.isSTREET || EcuData.Host.SettingsHandler.isMINI))
			{
				StatusLabel.Text = StringLookup.GetString(-766434217);
			}
			ParameterList.Relayout();
		}
	}

	private sealed class SelectorVisibilityHandler
	{
		public SettingsLayout ParameterList;

		public SettingComboBox2 VisibilitySelector;

		public SettingsForm2.EcuContextHolder EcuHolder;

		/// <summary>
		/// Group 101 is visible only when the selector value is exactly 1. The update is skipped
		/// while settings load.
		/// </summary>
		internal void UpdateSelectorVisibility(object e, EventArgs p)
		{
			if (EcuHolder.Owner.SettingsHandler.IsLoading)
			{
				return;
			}
			ParameterList.HideGroup(101);
			if (VisibilitySelector.GetSetting().ValueIntNoScaleNativeUnit == 1)
			{
				ParameterList.ShowGroup(101);
			}
			ParameterList.Relayout();
		}
	}

	private sealed partial class FormContext4
	{
		public DataPanel ParentHost;

		public SettingsForm2 Host;
	}
}
