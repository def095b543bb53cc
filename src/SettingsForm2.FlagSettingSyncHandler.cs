/*
 * Event handlers nested in the settings form read integer values from combo box settings and show
 * or hide numbered groups of a SettingsLayout to match, then call Relayout. These layout handlers
 * return at once while the owning settings handler is loading. A timer handler switches the status
 * display to Connecting, and a matcher checks a panel's Tag against a string.
 */
using System;
using System.Windows.Forms;

public sealed partial class SettingsForm2 : Form
{
	private sealed partial class ControlGroup
	{
		internal void HandleSettingChanged(object e, EventArgs p)
		{
			// Skips changes made while settings are loading, so groups are only updated after user
			// edits.
			if (Host.Owner.SettingsHandler.IsLoading)
			{
				return;
			}
			// Groups 10 and 11 each track whether their own panel's value is nonzero.
			if (FirstPanel.GetSetting().ValueIntNoScaleNativeUnit == 0)
			{
				Target.HideGroup(10);
			}
			else
			{
				Target.ShowGroup(10);
			}
			if (SecondPanel.GetSetting().ValueIntNoScaleNativeUnit == 0)
			{
				Target.HideGroup(11);
			}
			else
			{
				Target.ShowGroup(11);
			}
			// Hiding both first means exactly one of 101 and 102 ends up visible: a zero value
			// shows 101, and any other value shows 102.
			Target.HideGroup(101);
			Target.HideGroup(102);
			if (ThirdPanel.GetSetting().ValueIntNoScaleNativeUnit == 0)
			{
				Target.ShowGroup(101);
			}
			else
			{
				Target.ShowGroup(102);
			}
			Target.Relayout();
		}
	}

	private sealed class FlagSettingSyncHandler
	{
		public SettingsLayout Target;

		public SettingComboBox2 FlagSourceA;

		public SettingComboBox2 FlagSourceB;

		public SettingComboBox2 FlagSourceC;

		public SettingComboBox2 FlagSourceD;

		public FuelNodeState Host;

		internal void HandleFlagsChanged(object e, EventArgs p)
		{
			if (Host.Owner.SettingsHandler.IsLoading)
			{
				return;
			}
			// Every group is hidden first, so the shown set depends only on the current flags and
			// not on earlier state.
			Target.HideGroup(101);
			Target.HideGroup(102);
			Target.HideGroup(103);
			Target.HideGroup(104);
			Target.HideGroup(201);
			Target.HideGroup(202);
			Target.HideGroup(203);
			Target.HideGroup(204);
			Target.HideGroup(301);
			Target.HideGroup(302);
			Target.HideGroup(303);
			Target.HideGroup(304);
			// Bit 1 shows the 1xx and 2xx groups and bit 2 shows the 1xx and 3xx groups; for
			// example, value 3 on A shows 101, 201 and 301.
			if ((FlagSourceA.GetSetting().ValueIntNoScaleNativeUnit & 1) != 0)
			{
				Target.ShowGroup(101);
				Target.ShowGroup(201);
			}
			if ((FlagSourceB.GetSetting().ValueIntNoScaleNativeUnit & 1) != 0)
			{
				Target.ShowGroup(102);
				Target.ShowGroup(202);
			}
			if ((FlagSourceC.GetSetting().ValueIntNoScaleNativeUnit & 1) != 0)
			{
				Target.ShowGroup(103);
				Target.ShowGroup(203);
			}
			if ((FlagSourceD.GetSetting().ValueIntNoScaleNativeUnit & 1) != 0)
			{
				Target.ShowGroup(104);
				Target.ShowGroup(204);
			}
			if ((FlagSourceA.GetSetting().ValueIntNoScaleNativeUnit & 2) != 0)
			{
				Target.ShowGroup(101);
				Target.ShowGroup(301);
			}
			if ((FlagSourceB.GetSetting().ValueIntNoScaleNativeUnit & 2) != 0)
			{
				Target.ShowGroup(102);
				Target.ShowGroup(302);
			}
			if ((FlagSourceC.GetSetting().ValueIntNoScaleNativeUnit & 2) != 0)
			{
				Target.ShowGroup(103);
				Target.ShowGroup(303);
			}
			if ((FlagSourceD.GetSetting().ValueIntNoScaleNativeUnit & 2) != 0)
			{
				Target.ShowGroup(104);
				Target.ShowGroup(304);
			}
			Target.Relayout();
		}
	}

	private sealed class ReconnectTimerState
	{
		public SettingsForm2 Owner;

		public Timer Timer;

		internal void HandleTick(object e, EventArgs p)
		{
			// Disabling the timer here makes each start give a single tick.
			Timer.Enabled = false;
			Owner.UpdateStatusDisplay(ConnectionState2.Connecting);
		}
	}

	private sealed class TagMatcher
	{
		public string ExpectedTag;

		internal bool MatchesTag(DataPanel e)
		{
			// The cast to object makes this a reference comparison, so a different string instance
			// with the same text does not match.
			return e.Tag == (object)ExpectedTag;
		}
	}

	private sealed class SingleUnitSyncHandler
	{
		public SettingComboBox2 Source;

		public SettingsLayout Target;

		public ControlHost Host;

		internal void HandleSourceChanged(object e, EventArgs p)
		{
			if (Host.Form.SettingsHandler.IsLoading)
			{
				return;
			}
			// Values 0 and 1 hide group 1; a value of 2 shows it.
			if (Source.GetSetting().ValueIntNoScaleNativeUnit == 0 || Source.GetSetting().ValueIntNoScaleNativeUnit == 1)
			{
				Target.HideGroup(1);
			}
			else
			{
				Target.ShowGroup(1);
			}
			Target.Relayout();
		}
	}

	private sealed partial class FormLayoutBuilder
	{
		public DataPanel Item;

		public SettingsForm2 Owner;
	}
}
