/*
 * Nested handler classes for a settings form, each reacting to a setting or UI event. They show or
 * hide layout groups, relink a limit input to a realtime data item, update a status label, select
 * a tree node, or build a report page. Each holds the form, page and controls it needs in public
 * fields that its creator assigns, and all but DeviceHost expose an (object, EventArgs) method to
 * subscribe to an event. Several handlers return early while SettingsHandler.IsLoading is set, so
 * a bulk load causes no layout changes or value resets. Handlers that change group visibility
 * finish with Page.Relayout.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

public sealed partial class SettingsForm2 : Form
{
    private sealed partial class ChannelStateHandler
    {
        internal void ApplyChannelStates(object e, EventArgs p)
        {
            // Skipped during a bulk load; the groups are re-evaluated when the event fires again
            // after loading.
            if (Context.Owner.SettingsHandler.IsLoading)
            {
                return;
            }
            // Both groups start hidden, so any path that does not show them again leaves them
            // hidden: group 9 needs FirstSelector == 2, and group 10 also needs SecondSelector ==
            // 0.
            Page.HideGroup(9);
            Page.HideGroup(10);
            if (FirstSelector.GetSetting().ValueIntNoScaleNativeUnit == 2)
            {
                Page.ShowGroup(9);
                if (SecondSelector.GetSetting().ValueIntNoScaleNativeUnit == 0)
                {
                    Page.ShowGroup(10);
                }
            }
            // index is shared by both loops. The first loop shows groups 1000 through 1000 plus
            // FourthSelector's value, inclusive, and the second loop hides the rest up to 1010.
            // For example, Enable = 1 and Fourth = 3 shows 1000–1003 and hides 1004–1010. When
            // Enable is not 1, all of 1000–1010 are hidden.
            int index = 0;
            if (EnableSelector.GetSetting().ValueIntNoScaleNativeUnit == 1)
            {
                for (; index <= FourthSelector.GetSetting().ValueIntNoScaleNativeUnit; index++)
                {
                    Page.ShowGroup(1000 + index);
                }
            }
            for (; index < 11; index++)
            {
                Page.HideGroup(1000 + index);
            }
            // Relayout applies the visibility changes made above.
            Page.Relayout();
        }
    }

    /// <summary>
    /// Selects TargetNode in the owner form's navigation tree, which it reaches through
    /// Context.Context.Owner, whenever the subscribed event fires.
    /// </summary>
    private sealed class TreeSelectionHandler3
    {
        public TreeNode TargetNode;
        public SettingNameFilter Context;
        internal void SelectTreeNode(object e, EventArgs p)
        {
            ScrollableTreeView tree = Context.Context.Owner.navigationTree;
            tree.SelectedNode = TargetNode;
        }
    }

    /// <summary>
    /// Binds a channel selector, a mode combo and a numeric limit on one page. Setting names are
    /// ItemKey plus a looked-up suffix. IsValid remembers the last condition result shown in
    /// StatusLabel.
    /// </summary>
    private sealed class PageStateA09
    {
        public SettingsForm2 Owner;
        public string ItemKey;
        public SettingsLayout Page;
        public ChannelSelector Channel;
        public EcuSettingInput Limit;
        public SettingComboBox2 Mode;
        public bool IsValid;
        public Label StatusLabel;
        internal void LinkAndClampValue(object e, EventArgs p)
        {
            // The channel setting's integer value indexes Owner.RealtimeData; if there is no item
            // at that index, nothing is relinked.
            int index = Owner.SettingsHandler[ItemKey + StringLookup.GetString(-766299515)].ValueIntNoScaleNativeUnit;
            if (Owner.RealtimeData[index] == null)
            {
                return;
            }
            // Links the second setting's scale and range to the chosen realtime item, shows that
            // item's description beside Channel, and then calls Limit.OnScaleChanged so Limit
            // picks up the new scale before its range is checked.
            Owner.SettingsHandler[ItemKey + StringLookup.GetString(-766299479)].LinkScaleAndRangeToRTDataItem(Owner.RealtimeData[index], false);
            Page.SetDescription(Channel, Owner.RealtimeData[index].GetDescription());
            Limit.OnScaleChanged(Owner, EventArgs.Empty);
            // A value outside [MinVal, MaxVal] after relinking is reset to MinVal and announced
            // with SendLoadedEvent. For a range of 0–100, a value of 150 becomes 0. The reset is
            // skipped while loading, so loaded values are kept.
            if (Limit.GetDoubleValue() > Limit.GetSetting().MaxVal || Limit.GetSetting().MinVal > Limit.GetDoubleValue())
            {
                if (!Owner.SettingsHandler.IsLoading)
                {
                    Limit.GetSetting().ValueDouble = Limit.GetSetting().MinVal;
                    Limit.GetSetting().SendLoadedEvent();
                }
            }
        }

        /// <summary>
        /// Uses the same index lookup as LinkAndClampValue, but puts the realtime item's
        /// description beside Limit instead of Channel.
        /// </summary>
        internal void RefreshLinkedItem(object e, EventArgs p)
        {
            int index = Owner.SettingsHandler[ItemKey + StringLookup.GetString(-766299515)].ValueIntNoScaleNativeUnit;
            if (Owner.RealtimeData[index] != null)
            {
                Page.SetDescription(Limit, Owner.RealtimeData[index].GetDescription());
            }
        }

        internal void UpdateStatusLabel(object e, EventArgs p)
        {
            // The condition is evaluated from the channel index, the selected mode and the limit;
            // the remaining three arguments are always zero here.
            bool valid = Owner.EvaluateCondition(Channel.GetIndex(), Mode.GetSelectedValue(), Limit.GetDoubleValue(), 0d, 0, 0);
            // The label is only rewritten when the result changes, so repeated events with the
            // same outcome do no UI work. While IsValid is false, a false result leaves the label
            // untouched.
            if (valid != IsValid)
            {
                if (valid)
                {
                    StatusLabel.Text = StringLookup.GetString(-766298115);
                    StatusLabel.ForeColor = Color.Lime;
                }
                else
                {
                    StatusLabel.Text = StringLookup.GetString(-766299464);
                    // Pure red, with the same colour value used for the warning labels in
                    // BuildReportLayout.
                    StatusLabel.ForeColor = Color.FromArgb(byte.MaxValue, 0, 0);
                }
                IsValid = valid;
            }
        }
    }

    /// <summary>
    /// Shows layout group 1 when Selector's value is nonzero and hides it when the value is 0.
    /// </summary>
    private sealed class LoadedStateHandler
    {
        public SettingComboBox2 Selector;
        public SettingsLayout Page;
        public ButtonPageBuilder Parent;
        internal void ApplyLoadedState(object e, EventArgs p)
        {
            // The loading flag is reached through Parent.Form; during a load, visibility is left
            // as it is.
            if (Parent.Form.SettingsHandler.IsLoading)
            {
                return;
            }
            if (Selector.GetSetting().ValueIntNoScaleNativeUnit == 0)
            {
                Page.HideGroup(1);
            }
            else
            {
                Page.ShowGroup(1);
            }
            Page.Relayout();
        }
    }

    private sealed class LogNodeState
    {
        public DataPanel Host;
        public SettingsForm2 Owner;
        /// <summary>
        /// Each call creates a new SettingsLayout on Host. The layout gets a group with a red
        /// warning label, a group of five combos each bound to a setting looked up by name, and a
        /// last group with a second warning and one more combo.
        /// </summary>
        internal void BuildReportLayout(object e, EventArgs p)
        {
            SettingsLayout layout = new SettingsLayout(Host);
            layout.AddGroup(StringLookup.GetString(-766257118), false, false);

            Label warningLabel = new Label();
            warningLabel.ForeColor = Color.FromArgb(byte.MaxValue, 0, 0);
            warningLabel.AutoSize = true;
            warningLabel.Text = StringLookup.GetString(-766256947);
            layout.AddOneLineControl(warningLabel, string.Empty, string.Empty);
            layout.AddGroup(StringLookup.GetString(-766257016), false, false);

            // Entries use values 0, 1 and 2, in order, before BindSetting connects the combo to
            // its setting. Two entries pass a Version built from a looked-up string in place of a
            // null ParameterSlot.
            SettingComboBox2 firstCombo = new SettingComboBox2();
            firstCombo.AddItem(StringLookup.GetString(-766256997), 0, (ParameterSlot)null);
            firstCombo.AddItem(StringLookup.GetString(-766257001), 1, new Version(StringLookup.GetString(-766256989)));
            firstCombo.AddItem(StringLookup.GetString(-766256961), 2, new Version(StringLookup.GetString(-766096019)));
            firstCombo.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766256817)]);
            layout.AddOneLineControl(firstCombo, StringLookup.GetString(-766256810), string.Empty);

            SettingComboBox2 secondCombo = new SettingComboBox2();
            secondCombo.AddItem(StringLookup.GetString(-766256770), 0, (ParameterSlot)null);
            secondCombo.AddItem(StringLookup.GetString(-766256892), 1, new Version(StringLookup.GetString(-766015702)));
            secondCombo.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766256847)]);
            layout.AddOneLineControl(secondCombo, StringLookup.GetString(-766256680), string.Empty);

            SettingComboBox2 thirdCombo = new SettingComboBox2();
            thirdCombo.AddItem(StringLookup.GetString(-766256661), 0, (ParameterSlot)null);
            thirdCombo.AddItem(StringLookup.GetString(-766256743), 1, (ParameterSlot)null);
            thirdCombo.AddItem(StringLookup.GetString(-766256730), 2, (ParameterSlot)null);
            thirdCombo.AddItem(StringLookup.GetString(-766256549), 3, (ParameterSlot)null);
            thirdCombo.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766256528)]);
            layout.AddOneLineControl(thirdCombo, StringLookup.GetString(-766256634), string.Empty);

            SettingComboBox2 fourthCombo = new SettingComboBox2();
            fourthCombo.AddItem(StringLookup.GetString(-766256600), 0, (ParameterSlot)null);
            fourthCombo.AddItem(StringLookup.GetString(-766256418), 1, (ParameterSlot)null);
            fourthCombo.AddItem(StringLookup.GetString(-766256455), 2, (ParameterSlot)null);
            fourthCombo.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766256380)]);
            layout.AddOneLineControl(fourthCombo, StringLookup.GetString(-766256340), string.Empty);

            // This combo has sixteen entries with values 0 through 15, and, like lastCombo, it
            // passes a third text to AddOneLineControl where the others pass an empty string.
            SettingComboBox2 fifthCombo = new SettingComboBox2();
            fifthCombo.AddItem(StringLookup.GetString(-766256336), 0, (ParameterSlot)null);
            fifthCombo.AddItem(StringLookup.GetString(-766256147), 1, (ParameterSlot)null);
            fifthCombo.AddItem(StringLookup.GetString(-766256141), 2, (ParameterSlot)null);
            fifthCombo.AddItem(StringLookup.GetString(-766256231), 3, (ParameterSlot)null);
            fifthCombo.AddItem(StringLookup.GetString(-766256209), 4, (ParameterSlot)null);
            fifthCombo.AddItem(StringLookup.GetString(-766256203), 5, (ParameterSlot)null);
            fifthCombo.AddItem(StringLookup.GetString(-766256037), 6, (ParameterSlot)null);
            fifthCombo.AddItem(StringLookup.GetString(-766256031), 7, (ParameterSlot)null);
            fifthCombo.AddItem(StringLookup.GetString(-766256009), 8, (ParameterSlot)null);
            fifthCombo.AddItem(StringLookup.GetString(-766256099), 9, (ParameterSlot)null);
            fifthCombo.AddItem(StringLookup.GetString(-766256093), 10, (ParameterSlot)null);
            fifthCombo.AddItem(StringLookup.GetString(-766255926), 11, (ParameterSlot)null);
            fifthCombo.AddItem(StringLookup.GetString(-766255919), 12, (ParameterSlot)null);
            fifthCombo.AddItem(StringLookup.GetString(-766255880), 13, (ParameterSlot)null);
            fifthCombo.AddItem(StringLookup.GetString(-766255985), 14, (ParameterSlot)null);
            fifthCombo.AddItem(StringLookup.GetString(-766255978), 15, (ParameterSlot)null);
            fifthCombo.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766255939)]);
            layout.AddOneLineControl(fifthCombo, StringLookup.GetString(-766255806), StringLookup.GetString(-766255789));
            // The final group repeats the pattern of the first, a red warning label, followed by
            // one two-entry combo.
            layout.AddGroup(StringLookup.GetString(-766255745), false, false);

            Label secondWarningLabel = new Label();
            secondWarningLabel.ForeColor = Color.FromArgb(byte.MaxValue, 0, 0);
            secondWarningLabel.AutoSize = true;
            secondWarningLabel.Text = StringLookup.GetString(-766255870);
            layout.AddOneLineControl(secondWarningLabel, string.Empty, string.Empty);

            SettingComboBox2 lastCombo = new SettingComboBox2();
            lastCombo.AddItem(StringLookup.GetString(-766301270), 0, (ParameterSlot)null);
            lastCombo.AddItem(StringLookup.GetString(-766255679), 1, (ParameterSlot)null);
            lastCombo.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766255637)]);
            layout.AddOneLineControl(lastCombo, StringLookup.GetString(-766255628), StringLookup.GetString(-766255726));
        }
    }

    private sealed partial class DeviceHost
    {
        /// <summary>
        /// Holds a panel and the owning form; no code that uses them appears here.
        /// </summary>
        public DataPanel Container;
        public SettingsForm2 Form;
    }
}
