/*
 * Event handlers for a settings form build panels of setting-bound controls and keep their
 * visibility, positions and text in step with setting values and live data. Each nested class
 * carries the state its handler needs (the owning form, a page or SettingsLayout, and controls)
 * and exposes one or more methods wired to events. The panel builders create a SettingsLayout on a
 * page, add groups and controls bound to SettingsHandler entries, and may then subscribe a refresh
 * method to SettingLoaded, selection-committed and LoadingCompleted events, calling it once at
 * once. Several refresh methods do nothing while SettingsHandler.IsLoading is true and finish with
 * a single Relayout. A reset handler brackets a prompt with commands 31 and 32 to the main
 * controller and stores a checked realtime reading as a setting.
 */
using System;
using System.Collections.Generic;
using FenleLin.ECUCom;

public sealed partial class SettingsForm2 : System.Windows.Forms.Form
{
    private sealed partial class FormLayoutBuilder
    {
        /// <summary>
        /// Sends command 31 to the main controller, shows an OK/Cancel prompt, takes a realtime
        /// reading, then sends command 32. Only after that does it decide, from the dialog result
        /// and the reading, whether to store anything. Command 32 is queued on every path,
        /// including Cancel, so 31 is always followed by 32.
        /// </summary>
        internal void OnResetClicked(object sender, System.EventArgs e)
        {
            Owner.QueueCommandWithMask(ECUSetting.ControllerId.MAINECU, 31, 0, 0, null);
            System.Windows.Forms.DialogResult result = MessageBoxHelper.ShowMessage(StringLookup.GetString(-766422577), StringLookup.GetString(-766422436), System.Windows.Forms.MessageBoxButtons.OKCancel, System.Windows.Forms.MessageBoxIcon.Asterisk, string.Empty, string.Empty, string.Empty, null, null, null);
            // The reading is taken after the prompt closes and before command 32 is queued. The
            // cast to int truncates the double, so 6.9 becomes 6.
            int measured = (int)Owner.RealtimeData[StringLookup.GetString(-766422428)].GetValue();
            Owner.QueueCommandWithMask(ECUSetting.ControllerId.MAINECU, 32, 0, 0, null);
            // Any result other than OK, such as Cancel or closing the box, leaves the setting
            // unchanged.
            if (result != System.Windows.Forms.DialogResult.OK)
            {
                return;
            }
            // Reads the same realtime entry again, after command 32 was queued, and compares the
            // raw double rather than the truncated value. A reading of exactly zero shows an error
            // and stores nothing.
            if (Owner.RealtimeData[StringLookup.GetString(-766422428)].GetValue() == 0d)
            {
                MessageBoxHelper.ShowMessage(StringLookup.GetString(-766422513), StringLookup.GetString(-766369913), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand, string.Empty, string.Empty, string.Empty, null, null, null);
                return;
            }
            // Only even values from 4 to 40 inclusive are accepted. For example, 6 and 40 pass, 3
            // fails on 3 >= measured, 2 fails the same test, 41 fails the upper bound, and 7 fails
            // the odd check. A rejected value is shown inside the error message.
            if ((measured > 40) || (3 >= measured) || ((measured % 2) != 0))
            {
                MessageBoxHelper.ShowMessage(StringLookup.GetString(-766422282) + measured + StringLookup.GetString(-766422382), StringLookup.GetString(-766422338), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand, string.Empty, string.Empty, string.Empty, null, null, null);
                return;
            }
            // The success message is shown before the write, so the setting is updated only after
            // the user dismisses it.
            MessageBoxHelper.ShowMessage(StringLookup.GetString(-766422196) + measured + StringLookup.GetString(-766422174), StringLookup.GetString(-766422034), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk, string.Empty, string.Empty, string.Empty, null, null, null);
            // Writes the raw value with no unit scaling. SendLoadedEvent then notifies the
            // setting's listeners as if the value had been loaded.
            Owner.SettingsHandler[StringLookup.GetString(-766424458)].ValueIntNoScaleNativeUnit = measured;
            Owner.SettingsHandler[StringLookup.GetString(-766424458)].SendLoadedEvent();
        }
    }
    /// <summary>
    /// Builds one setup page when its event fires: a mode combo, seven bound numeric inputs and one
    /// table, with visibility driven by PanelContext2.OnModeChanged.
    /// </summary>
    private sealed class PageLayoutBuilder
    {
        public DataPanel Page;
        public SettingsForm2 OwnerForm;
        internal void OnSetupClicked(object sender, System.EventArgs e)
        {
            // The context object keeps the layout, the combo and a back-reference, so
            // OnModeChanged can reach them after this method returns.
            var context = new PanelContext2();
            context.Builder = this;
            context.Layout = new SettingsLayout(Page);
            context.Layout.AddGroup(StringLookup.GetString(-766257449), false, false);
            // The combo offers three entries with stored values 0, 1 and 2, bound to one setting.
            // Each committed selection changes that setting's value.
            context.ModeCombo = new SettingComboBox2();
            context.ModeCombo.AddItem(StringLookup.GetString(-766301270), 0, (ParameterSlot)null);
            context.ModeCombo.AddItem(StringLookup.GetString(-766300574), 1, (ParameterSlot)null);
            context.ModeCombo.AddItem(StringLookup.GetString(-766257412), 2, (ParameterSlot)null);
            context.ModeCombo.BindSetting(OwnerForm.SettingsHandler[StringLookup.GetString(-766257501)]);
            context.Layout.AddOneLineControl(context.ModeCombo, StringLookup.GetString(-766257481), string.Empty);
            // Declared here and assigned after all controls exist, so the handler never runs
            // against a half-built layout.
            System.EventHandler handler;
            var firstInput = new EcuSettingInput();
            firstInput.Bind(OwnerForm.SettingsHandler[StringLookup.GetString(-766257325)]);
            // All seven inputs and the table below pass the same trailing argument, 10, to the
            // layout.
            context.Layout.CreateOneLineControl(firstInput, StringLookup.GetString(-766257286), StringLookup.GetString(-766119773), 10);
            var secondInput = new EcuSettingInput();
            secondInput.Bind(OwnerForm.SettingsHandler[StringLookup.GetString(-766257398)]);
            context.Layout.CreateOneLineControl(secondInput, StringLookup.GetString(-766257391), StringLookup.GetString(-766119773), 10);
            var thirdInput = new EcuSettingInput();
            thirdInput.Bind(OwnerForm.SettingsHandler[StringLookup.GetString(-766257375)]);
            context.Layout.CreateOneLineControl(thirdInput, StringLookup.GetString(-766257354), StringLookup.GetString(-766088011), 10);
            var fourthInput = new EcuSettingInput();
            fourthInput.Bind(OwnerForm.SettingsHandler[StringLookup.GetString(-766257212)]);
            context.Layout.CreateOneLineControl(fourthInput, StringLookup.GetString(-766257170), StringLookup.GetString(-766088011), 10);
            var fifthInput = new EcuSettingInput();
            fifthInput.Bind(OwnerForm.SettingsHandler[StringLookup.GetString(-766257165)]);
            context.Layout.CreateOneLineControl(fifthInput, StringLookup.GetString(-766309596), StringLookup.GetString(-766257253), 10);
            var sixthInput = new EcuSettingInput();
            sixthInput.Bind(OwnerForm.SettingsHandler[StringLookup.GetString(-766257238)]);
            context.Layout.CreateOneLineControl(sixthInput, StringLookup.GetString(-766309414), StringLookup.GetString(-766257230), 10);
            var seventhInput = new EcuSettingInput();
            seventhInput.Bind(OwnerForm.SettingsHandler[StringLookup.GetString(-766257083)]);
            context.Layout.CreateOneLineControl(seventhInput, StringLookup.GetString(-766309392), StringLookup.GetString(-766257230), 10);
            // The table's content comes from the form's CreateSettingBinding for the given key,
            // attached to this layout.
            SettingsDisplayControl table = OwnerForm.CreateSettingBinding(StringLookup.GetString(-766257043), context.Layout);
            context.Layout.AddTableControl(table, StringLookup.GetString(-766257033), StringLookup.GetString(-766257135), StringLookup.GetString(-766088011), StringLookup.GetString(-766310330), 10);
            // The same handler is attached to three sources: the bound setting being loaded, the
            // user committing a combo selection, and the whole settings load finishing.
            handler = context.OnModeChanged;
            context.ModeCombo.GetSetting().SettingLoaded += handler;
            context.ModeCombo.AddSelectionCommitted(handler);
            OwnerForm.SettingsHandler.LoadingCompleted += handler;
            // Invoked once directly so the page reflects the current mode at once instead of
            // waiting for the first event.
            handler(OwnerForm, System.EventArgs.Empty);
        }
    }
    /// <summary>
    /// Holds a setting and a value captured when the handler was created. Each time it fires it
    /// applies that same NewValue, not a value read from the cell.
    /// </summary>
    private sealed class CellValueHandler
    {
        public FenleLin.ECUCom.ECUSetting Setting;
        public int NewValue;
        public SettingsForm2.ConfigHost Host;
        internal void OnCellValueChanged(object sender, System.EventArgs e)
        {
            // The setting is written only when the sender is a SourceGrid.CellContext. RefreshRows
            // runs for any sender.
            if (sender is SourceGrid.CellContext)
            {
                // Writes the raw value by looking the setting up again by name in SettingsHandler.
                // SendChangedEvent then notifies listeners of the change.
                Host.Owner.SettingsHandler[Setting.Name].ValueIntNoScaleNativeUnit = NewValue;
                Host.Owner.SettingsHandler[Setting.Name].SendChangedEvent();
            }
            Host.RefreshRows();
        }
    }
    private sealed class ChannelPageLayout
    {
        public SettingsLayout Panel;
        public SettingComboBox2 Combo;
        public SettingsForm2.ChannelPageBuilder3 Loader;
        /// <summary>
        /// Shows exactly one of groups 10 and 20 based on the combo's setting: 0 shows group 10,
        /// and any other value, such as 1 or 5, shows group 20.
        /// </summary>
        internal void OnStateChanged(object sender, System.EventArgs e)
        {
            // Returns early while settings are loading, so no partly loaded values are used.
            if (Loader.Owner.SettingsHandler.IsLoading)
            {
                return;
            }
            // Both groups are hidden first, so switching from one to the other never leaves both
            // visible.
            Panel.HideGroup(10);
            Panel.HideGroup(20);
            if (Combo.GetSetting().ValueIntNoScaleNativeUnit == 0)
            {
                Panel.ShowGroup(10);
            }
            else
            {
                Panel.ShowGroup(20);
            }
            Panel.Relayout();
        }
    }
    private sealed class ChannelToggleHandler
    {
        public SettingsLayout Panel;
        public SettingComboBox2 EnableBox;
        public SettingComboBox2 SecondBox;
        public SettingComboBox2 ThirdBox;
        public SettingsForm2.ChannelState Channel;
        /// <summary>
        /// Shows or hides channel groups 301 to 308, a fallback group 201, and groups 501 and 601
        /// from three combo settings and a count setting. The index variable carries over between
        /// the two loops: the first shows the enabled channels, and the second hides the rest up to
        /// 8.
        /// </summary>
        internal void OnChannelChanged(object sender, System.EventArgs e)
        {
            if (Channel.Owner.SettingsHandler.IsLoading)
            {
                return;
            }
            // Number of channels, read raw from SettingsHandler.
            int count = Channel.Owner.SettingsHandler[StringLookup.GetString(-766095579)].ValueIntNoScaleNativeUnit;
            int index = 0;
            // Group 201 starts visible and stays visible only when EnableBox is 0. Groups 501 and
            // 601 start hidden and are re-shown below if their combos are non-zero.
            Panel.ShowGroup(201);
            Panel.HideGroup(501);
            Panel.HideGroup(601);
            // Example with enabled and count 3: groups 301 to 303 are shown, 201 is hidden, and
            // 304 to 308 are hidden by the next loop. When disabled, index stays 0, so all of 301
            // to 308 are hidden and 201 remains. A count above 8 shows groups past 308, and the
            // hide loop then does not run.
            if (EnableBox.GetSetting().ValueIntNoScaleNativeUnit != 0)
            {
                for (; index < count; index++)
                {
                    Panel.ShowGroup(index + 301);
                }
                Panel.HideGroup(201);
            }
            for (; index < 8; index++)
            {
                Panel.HideGroup(index + 301);
            }
            // SecondBox controls group 501 alone. Any non-zero value shows it.
            if (SecondBox.GetSetting().ValueIntNoScaleNativeUnit != 0)
            {
                Panel.ShowGroup(501);
            }
            // ThirdBox controls group 601 alone, independent of the other combos.
            if (ThirdBox.GetSetting().ValueIntNoScaleNativeUnit != 0)
            {
                Panel.ShowGroup(601);
            }
            // A single Relayout after all show and hide calls applies the new arrangement at once.
            Panel.Relayout();
        }
    }
    private sealed class PageStateA25
    {
        public DataPanel Page;
        public SettingsForm2 OwnerForm;
        /// <summary>
        /// Builds two groups on the page, each holding one table from CreateSettingBinding. The key
        /// that names each group is reused as the first text passed to its table, and both tables
        /// share the same other two texts.
        /// </summary>
        internal void OnPairSettingsChanged(object sender, System.EventArgs e)
        {
            var layout = new SettingsLayout(Page);
            layout.AddGroup(StringLookup.GetString(-766417491), false, false);
            SettingsDisplayControl firstTable = OwnerForm.CreateSettingBinding(StringLookup.GetString(-766055552), layout);
            layout.AddTableControl(firstTable, StringLookup.GetString(-766417491), StringLookup.GetString(-766417486), StringLookup.GetString(-765997792));
            layout.AddGroup(StringLookup.GetString(-766417326), false, false);
            SettingsDisplayControl secondTable = OwnerForm.CreateSettingBinding(StringLookup.GetString(-766055618), layout);
            layout.AddTableControl(secondTable, StringLookup.GetString(-766417326), StringLookup.GetString(-766417486), StringLookup.GetString(-765997792));
            // Relayout runs once, after both groups exist.
            layout.Relayout();
        }
    }
    private sealed class EcuStateHolder
    {
        public SettingsForm2 OwnerForm;
        public DataPanel Page;
        public int Index;
        public string KeyPrefix;
        /// <summary>
        /// Forms a display name from a fixed text plus the number. A description setting, whose key
        /// is built from the number, is appended between two fixed texts when it is not the empty
        /// string. A null description also passes the check, and string concatenation treats null
        /// as empty.
        /// </summary>
        internal string BuildSettingName(int number)
        {
            string name = StringLookup.GetString(-766335503) + number;
            string description = OwnerForm.SettingsHandler[StringLookup.GetString(-766335609) + number + StringLookup.GetString(-766299592)].ValueString;
            if (description != string.Empty)
            {
                name = name + StringLookup.GetString(-765987775) + description + StringLookup.GetString(-766025061);
            }
            return name;
        }
        internal void OnCommitClicked(object sender, System.EventArgs e)
        {
            // Renames the page using this holder's own Index, so the title picks up any
            // description change.
            Page.Rename(BuildSettingName(Index));
        }
        /// <summary>
        /// Builds the panel for one instance, whose setting keys all start with KeyPrefix.
        /// CylinderCountHandler keeps the two selectors and the layout, so RefreshInjectorList can
        /// adjust the panel later.
        /// </summary>
        internal void OnBuildSettingsPanel(object sender, System.EventArgs e)
        {
            var context = new CylinderCountHandler();
            context.EcuState = this;
            context.ParameterList = new SettingsLayout(Page);
            // The first group's header includes Index, so each instance's panel is labelled with
            // its own number.
            context.ParameterList.AddGroup(StringLookup.GetString(-766335573) + Index, false, false);
            System.EventHandler handler;
            var nameBox = new SettingTextBox();
            // Every key below is KeyPrefix plus a suffix, so each instance binds to its own set of
            // settings.
            nameBox.BindSetting(OwnerForm.SettingsHandler[KeyPrefix + StringLookup.GetString(-766335564)]);
            context.ParameterList.AddOneLineControl(nameBox, StringLookup.GetString(-766071907), string.Empty);
            var enableCombo = new SettingComboBox2();
            enableCombo.AddItem(StringLookup.GetString(-766160180), 0, (ParameterSlot)null);
            enableCombo.AddItem(StringLookup.GetString(-766299448), 1, (ParameterSlot)null);
            enableCombo.BindSetting(OwnerForm.SettingsHandler[KeyPrefix + StringLookup.GetString(-766300574)]);
            context.ParameterList.AddOneLineControl(enableCombo, StringLookup.GetString(-766335421), string.Empty);
            context.ParameterList.AddGroup(StringLookup.GetString(-766335384), false, false);
            var typeCombo = new SettingComboBox2();
            typeCombo.AddItem(StringLookup.GetString(-766335362), 0, (ParameterSlot)null);
            typeCombo.AddItem(StringLookup.GetString(-766335475), 1, (ParameterSlot)null);
            typeCombo.BindSetting(OwnerForm.SettingsHandler[KeyPrefix + StringLookup.GetString(-766335466)]);
            context.ParameterList.AddOneLineControl(typeCombo, StringLookup.GetString(-766335432), string.Empty);
            // Entry 0 uses its own text. Entries 1 to 12 store their count as the value.
            context.CountSelector = new SettingComboBox2();
            context.CountSelector.AddItem(StringLookup.GetString(-766335282), 0, (ParameterSlot)null);
            for (int count = 1;
                 count <= 12;
                 count++)
            {
                // The middle text is chosen by count == 1, so count 1 gets a different suffix than
                // counts 2 to 12.
                context.CountSelector.AddItem(count.ToString() + (count == 1 ? StringLookup.GetString(-766335354) : StringLookup.GetString(-766335352)) + StringLookup.GetString(-766335341), count, (ParameterSlot)null);
            }
            context.CountSelector.BindSetting(OwnerForm.SettingsHandler[KeyPrefix + StringLookup.GetString(-766335325)]);
            context.ParameterList.AddOneLineControl(context.CountSelector, StringLookup.GetString(-766335160), string.Empty);
            var optionCombo = new SettingComboBox2();
            optionCombo.AddItem(StringLookup.GetString(-766335137), 0, (ParameterSlot)null);
            optionCombo.AddItem(StringLookup.GetString(-766335130), 1, (ParameterSlot)null);
            optionCombo.BindSetting(OwnerForm.SettingsHandler[KeyPrefix + StringLookup.GetString(-766335218)]);
            context.ParameterList.AddOneLineControl(optionCombo, StringLookup.GetString(-766335213), string.Empty);
            context.ModeSelector = new SettingComboBox2();
            context.ModeSelector.AddItem(StringLookup.GetString(-766348870), 0, (ParameterSlot)null);
            context.ModeSelector.AddItem(StringLookup.GetString(-766335169), 1, (ParameterSlot)null);
            context.ModeSelector.BindSetting(OwnerForm.SettingsHandler[KeyPrefix + StringLookup.GetString(-766335029)]);
            context.ParameterList.AddOneLineControl(context.ModeSelector, StringLookup.GetString(-766335010), string.Empty);
            // This group is created with id 103.
            context.ParameterList.AddGroup(StringLookup.GetString(-766335006), 103, false, false);
            // Twelve inputs with keys KeyPrefix + suffix + number. The trailing argument is 110 +
            // number - 1, so number 1 gets 110 and number 12 gets 121.
            for (int number = 1;
                 number <= 12;
                 number++)
            {
                var input = new EcuSettingInput();
                input.Bind(OwnerForm.SettingsHandler[KeyPrefix + StringLookup.GetString(-766334988) + number]);
                context.ParameterList.CreateOneLineControl(input, StringLookup.GetString(-766335099) + number, StringLookup.GetString(-766335059), 110 + number - 1);
            }
            context.ParameterList.AddGroup(StringLookup.GetString(-766334901), false, false);
            SettingsDisplayControl firstTable = OwnerForm.CreateSettingBinding(KeyPrefix + StringLookup.GetString(-766334882), context.ParameterList);
            context.ParameterList.AddTableControl(firstTable, StringLookup.GetString(-766334901), StringLookup.GetString(-766334878), StringLookup.GetString(-766098938), StringLookup.GetString(-766098914));
            context.ParameterList.AddGroup(StringLookup.GetString(-766334952), false, false);
            SettingsDisplayControl secondTable = OwnerForm.CreateSettingBinding(KeyPrefix + StringLookup.GetString(-766334953), context.ParameterList);
            // The second and third tables pass 101 and 102 as their trailing argument, and the
            // first table passes none.
            context.ParameterList.AddTableControl(secondTable, StringLookup.GetString(-766334928), StringLookup.GetString(-766000232), StringLookup.GetString(-766098938), StringLookup.GetString(-766098914), 101);
            SettingsDisplayControl thirdTable = OwnerForm.CreateSettingBinding(KeyPrefix + StringLookup.GetString(-766334780), context.ParameterList);
            context.ParameterList.AddTableControl(thirdTable, StringLookup.GetString(-766334738), StringLookup.GetString(-765993970), StringLookup.GetString(-766098938), StringLookup.GetString(-766098914), 102);
            // The refresh handler listens to both selectors: their settings being loaded and the
            // user committing a choice. It also listens to the end of the whole load.
            handler = context.RefreshInjectorList;
            context.ModeSelector.GetSetting().SettingLoaded += handler;
            context.ModeSelector.AddSelectionCommitted(handler);
            context.CountSelector.GetSetting().SettingLoaded += handler;
            context.CountSelector.AddSelectionCommitted(handler);
            OwnerForm.SettingsHandler.LoadingCompleted += handler;
            // Runs once now so the panel matches the current values before any event arrives.
            handler(OwnerForm, System.EventArgs.Empty);
        }
    }
    private sealed class PageStateA20
    {
        public DataPanel Page;
        public SettingsForm2 OwnerForm;
        /// <summary>
        /// Builds one group with two two-entry combos and two numeric inputs, each bound to its own
        /// setting. For the first combo and both inputs, the label key is the same key used for the
        /// setting. Both inputs pass 100 as the trailing argument.
        /// </summary>
        internal void OnBuildSetupPanel(object sender, System.EventArgs e)
        {
            var layout = new SettingsLayout(Page);
            layout.AddGroup(StringLookup.GetString(-766341359), false, false);
            var firstCombo = new SettingComboBox2();
            firstCombo.AddItem(StringLookup.GetString(-766301270), 0, (ParameterSlot)null);
            firstCombo.AddItem(StringLookup.GetString(-766300574), 1, (ParameterSlot)null);
            firstCombo.BindSetting(OwnerForm.SettingsHandler[StringLookup.GetString(-766341316)]);
            layout.AddOneLineControl(firstCombo, StringLookup.GetString(-766341316), string.Empty);
            var secondCombo = new SettingComboBox2();
            secondCombo.AddItem(StringLookup.GetString(-765986108), 0, (ParameterSlot)null);
            secondCombo.AddItem(StringLookup.GetString(-766298536), 1, (ParameterSlot)null);
            secondCombo.BindSetting(OwnerForm.SettingsHandler[StringLookup.GetString(-766341178)]);
            layout.AddOneLineControl(secondCombo, StringLookup.GetString(-766341152), string.Empty);
            var firstInput = new EcuSettingInput();
            firstInput.Bind(OwnerForm.SettingsHandler[StringLookup.GetString(-766341130)]);
            layout.CreateOneLineControl(firstInput, StringLookup.GetString(-766341130), StringLookup.GetString(-766336707), 100);
            var secondInput = new EcuSettingInput();
            secondInput.Bind(OwnerForm.SettingsHandler[StringLookup.GetString(-766341217)]);
            layout.CreateOneLineControl(secondInput, StringLookup.GetString(-766341217), StringLookup.GetString(-766341189), 100);
            layout.Relayout();
        }
    }
    private sealed partial class ControlNameUpdater
    {
        /// <summary>
        /// PrimaryLabels, SecondaryLabels and Anchors are parallel lists. The label at index i is
        /// placed beside Anchors[i], so Anchors needs at least as many entries as each label list.
        /// </summary>
        public System.Collections.Generic.List<AutoSizeButton> PrimaryLabels;
        public SettingsLayout Layout;
        public System.Collections.Generic.List<System.Windows.Forms.Control> Anchors;
        public System.Collections.Generic.List<AutoSizeButton> SecondaryLabels;
        public System.Collections.Generic.List<System.Windows.Forms.Label> StatusLabels;
        public System.Collections.Generic.List<CaltaVex.SettingGUIOneLineControl> FirstGroupControls;
        public System.Collections.Generic.List<CaltaVex.SettingGUIOneLineControl> OneLineRowsExtra;
        public SettingsForm2.LayoutRefresher Names;
        /// <summary>
        /// Re-places every primary and secondary label beside its anchor after a layout change. For
        /// an anchor whose Right is 200, and with ScaleInt returning its input unchanged, the
        /// primary label goes to x 270 and the secondary to x 336, both at the anchor's Top.
        /// </summary>
        internal void OnLayoutChanged(object sender, System.EventArgs e)
        {
            for (int index = 0;
                 index < PrimaryLabels.Count;
                 index++)
            {
                // The point, together with the anchor, goes through Layout.GetControlLocation to
                // get the final location. BringToFront keeps the label above the controls around
                // it.
                PrimaryLabels[index].Location = Layout.GetControlLocation(new System.Drawing.Point(Anchors[index].Right + ScaleManager.ScaleInt(70), Anchors[index].Top), Anchors[index]);
                PrimaryLabels[index].BringToFront();
            }
            for (int index = 0;
                 index < SecondaryLabels.Count;
                 index++)
            {
                // The secondary offset is two separately scaled amounts, 16 and 120, added
                // together.
                SecondaryLabels[index].Location = Layout.GetControlLocation(new System.Drawing.Point(Anchors[index].Right + ScaleManager.ScaleInt(16) + ScaleManager.ScaleInt(120), Anchors[index].Top), Anchors[index]);
                SecondaryLabels[index].BringToFront();
            }
        }
        /// <summary>
        /// Updates group visibility from the ECU type and from several switch settings, then
        /// relayouts once. Nothing is done while settings are loading.
        /// </summary>
        internal void OnRefreshVisibility(object sender, System.EventArgs e)
        {
            if (!Names.Owner.SettingsHandler.IsLoading)
            {
                for (int index = 0;
                     index < Names.Owner.tertiarySettings.Count;
                     index++)
                {
                    // Groups 11000 + i follow tertiarySettings. A setting's ECU-type flags are
                    // found by its position in AllSettings, which indexes SettingEcuTypes in
                    // parallel. Enum.HasFlag is true when every bit of the current ECUType is set
                    // in the stored flags.
                    Layout.SetGroupVisible(11000 + index, ((System.Enum)Names.Owner.SettingEcuTypes[Names.Owner.AllSettings.IndexOf(Names.Owner.tertiarySettings[index])]).HasFlag(Names.Owner.SettingsHandler.ECUType));
                }
                for (int index = 0;
                     index < Names.Owner.secondarySettings.Count;
                     index++)
                {
                    // Groups 12000 + i follow secondarySettings in the same way.
                    Layout.SetGroupVisible(12000 + index, ((System.Enum)Names.Owner.SettingEcuTypes[Names.Owner.AllSettings.IndexOf(Names.Owner.secondarySettings[index])]).HasFlag(Names.Owner.SettingsHandler.ECUType));
                }
                for (int index = 0;
                     index < Names.Owner.primarySettings.Count;
                     index++)
                {
                    // Groups 13000 + i follow primarySettings in the same way.
                    Layout.SetGroupVisible(13000 + index, ((System.Enum)Names.Owner.SettingEcuTypes[Names.Owner.AllSettings.IndexOf(Names.Owner.primarySettings[index])]).HasFlag(Names.Owner.SettingsHandler.ECUType));
                }
                // Each of groups 1, 5, 6, 7, 2, 3 and 401 to 404 is shown when its switch setting
                // is non-zero.
                Layout.SetGroupVisible(1, Names.Owner.SettingsHandler[StringLookup.GetString(-766251178)].ValueIntNoScaleNativeUnit != 0);
                Layout.SetGroupVisible(5, Names.Owner.SettingsHandler[StringLookup.GetString(-766119890)].ValueIntNoScaleNativeUnit != 0);
                Layout.SetGroupVisible(6, Names.Owner.SettingsHandler[StringLookup.GetString(-766251143)].ValueIntNoScaleNativeUnit != 0);
                Layout.SetGroupVisible(7, Names.Owner.SettingsHandler[StringLookup.GetString(-766120228)].ValueIntNoScaleNativeUnit != 0);
                Layout.SetGroupVisible(2, Names.Owner.SettingsHandler[StringLookup.GetString(-766251252)].ValueIntNoScaleNativeUnit != 0);
                Layout.SetGroupVisible(3, Names.Owner.SettingsHandler[StringLookup.GetString(-766251233)].ValueIntNoScaleNativeUnit != 0);
                // Groups 300 and 350 use the same setting: 300 needs a value of at least 1 and 350
                // needs at least 2. So a value of 1 shows 300 but not 350.
                Layout.SetGroupVisible(300, Names.Owner.SettingsHandler[StringLookup.GetString(-766120648)].ValueIntNoScaleNativeUnit != 0);
                Layout.SetGroupVisible(350, (Names.Owner.SettingsHandler[StringLookup.GetString(-766120648)].ValueIntNoScaleNativeUnit >= 2));
                Layout.SetGroupVisible(401, Names.Owner.SettingsHandler[StringLookup.GetString(-766162166)].ValueIntNoScaleNativeUnit != 0);
                Layout.SetGroupVisible(402, Names.Owner.SettingsHandler[StringLookup.GetString(-766162146)].ValueIntNoScaleNativeUnit != 0);
                Layout.SetGroupVisible(403, Names.Owner.SettingsHandler[StringLookup.GetString(-766162142)].ValueIntNoScaleNativeUnit != 0);
                Layout.SetGroupVisible(404, Names.Owner.SettingsHandler[StringLookup.GetString(-766162122)].ValueIntNoScaleNativeUnit != 0);
                // Twenty rows, numbered 1 to 20, in two parallel group ranges, 301 to 320 and 351
                // to 370. Each row has two settings, one per range.
                for (int index = 0;
                     index < 20;
                     index++)
                {
                    int number = index + 1;
                    // A row's first group is shown only when its own setting equals exactly 10 and
                    // the group-300 setting is non-zero. For example, row 4 with value 10 and
                    // switch 1 shows group 304.
                    if (Names.Owner.SettingsHandler[StringLookup.GetString(-766249813) + number].ValueIntNoScaleNativeUnit == 10 && Names.Owner.SettingsHandler[StringLookup.GetString(-766120648)].ValueIntNoScaleNativeUnit != 0)
                    {
                        Layout.ShowGroup(301 + index);
                    }
                    else
                    {
                        Layout.HideGroup(301 + index);
                    }
                    // The second range needs the row's other setting to equal 10 and the group-300
                    // setting to be at least 2. With switch 1, groups 351 to 370 stay hidden
                    // whatever the row values are.
                    if (Names.Owner.SettingsHandler[StringLookup.GetString(-766249805) + number].ValueIntNoScaleNativeUnit == 10 && Names.Owner.SettingsHandler[StringLookup.GetString(-766120648)].ValueIntNoScaleNativeUnit >= 2)
                    {
                        Layout.ShowGroup(351 + index);
                    }
                    else
                    {
                        Layout.HideGroup(351 + index);
                    }
                }
                Layout.Relayout();
            }
        }
        /// <summary>
        /// Applies the form's native units, then decides for each primary and secondary label pair
        /// whether to show it and where to place it. Only anchors whose exact type is
        /// SettingSelectorControl are handled; subclasses do not match GetType equality. Nothing
        /// runs while settings are loading.
        /// </summary>
        internal void OnApplyRules(object sender, System.EventArgs e)
        {
            if (!Names.Owner.SettingsHandler.IsLoading)
            {
                Names.Owner.ApplyNativeUnits();
                for (int index = 0;
                     index < PrimaryLabels.Count;
                     index++)
                {
                    // The loop runs to PrimaryLabels.Count but also indexes SecondaryLabels and
                    // Anchors, so those lists must be at least as long.
                    if (Anchors[index].GetType() == typeof(SettingSelectorControl))
                    {
                        var selector = Anchors[index] as SettingSelectorControl;
                        bool group300Disabled;
                        bool group3Disabled = Names.Owner.SettingsHandler[StringLookup.GetString(-766251233)].ValueIntNoScaleNativeUnit == 0;
                        bool group401Disabled = Names.Owner.SettingsHandler[StringLookup.GetString(-766162166)].ValueIntNoScaleNativeUnit == 0;
                        group300Disabled = Names.Owner.SettingsHandler[StringLookup.GetString(-766120648)].ValueIntNoScaleNativeUnit == 0;
                        // The selector's current value is stored in the secondary label's Tag
                        // before the visibility test, so it is set even when the labels end up
                        // hidden.
                        SecondaryLabels[index].Tag = selector.GetSetting().ValueIntNoScaleNativeUnit;
                        bool hiddenByGroup1 = selector.GetSetting().Name == StringLookup.GetString(-766252152) && Names.Owner.SettingsHandler[StringLookup.GetString(-766251178)].ValueIntNoScaleNativeUnit == 0;
                        // Hides both labels when the selector's own control has Hide set, or when
                        // its setting name belongs to a gated set whose switch is off. The
                        // switches are the same settings that drive groups 1, 5, 6, 7, 2, 3, 401
                        // and 300 in OnRefreshVisibility, and the group-2 switch gates two names.
                        // Eight names follow the group-3 switch and eight follow the group-401
                        // switch. Twenty names are hidden only when the group-300 switch is 0 and
                        // that name's paired setting equals 10.
                        if (hiddenByGroup1 || !((!(selector.GetSetting().Name == StringLookup.GetString(-766251941)) || Names.Owner.SettingsHandler[StringLookup.GetString(-766119890)].ValueIntNoScaleNativeUnit != 0) && (!(selector.GetSetting().Name == StringLookup.GetString(-766251985)) || Names.Owner.SettingsHandler[StringLookup.GetString(-766251143)].ValueIntNoScaleNativeUnit != 0) && (!(selector.GetSetting().Name == StringLookup.GetString(-766251789)) || Names.Owner.SettingsHandler[StringLookup.GetString(-766120228)].ValueIntNoScaleNativeUnit != 0) && (!(selector.GetSetting().Name == StringLookup.GetString(-766251847)) || Names.Owner.SettingsHandler[StringLookup.GetString(-766251252)].ValueIntNoScaleNativeUnit != 0) && (!(selector.GetSetting().Name == StringLookup.GetString(-766251662)) || Names.Owner.SettingsHandler[StringLookup.GetString(-766251252)].ValueIntNoScaleNativeUnit != 0) && !(selector.GetSetting().Name == StringLookup.GetString(-766249637) & group3Disabled) && !(selector.GetSetting().Name == StringLookup.GetString(-766249605) & group3Disabled) && !(selector.GetSetting().Name == StringLookup.GetString(-766249701) & group3Disabled) && !(selector.GetSetting().Name == StringLookup.GetString(-766249669) & group3Disabled) && !(selector.GetSetting().Name == StringLookup.GetString(-766249509) & group3Disabled) && !(selector.GetSetting().Name == StringLookup.GetString(-766249477) & group3Disabled) && !(selector.GetSetting().Name == StringLookup.GetString(-766249573) & group3Disabled) && !(selector.GetSetting().Name == StringLookup.GetString(-766249541) & group3Disabled) && !(selector.GetSetting().Name == StringLookup.GetString(-766249381) & group401Disabled) && !(selector.GetSetting().Name == StringLookup.GetString(-766249349) & group401Disabled) && !(selector.GetSetting().Name == StringLookup.GetString(-766249445) & group401Disabled) && !(selector.GetSetting().Name == StringLookup.GetString(-766249413) & group401Disabled) && !(selector.GetSetting().Name == StringLookup.GetString(-766249253) & group401Disabled) && !(selector.GetSetting().Name == StringLookup.GetString(-766249221) & group401Disabled) && !(selector.GetSetting().Name == StringLookup.GetString(-766249317) & group401Disabled) && !(selector.GetSetting().Name == StringLookup.GetString(-766249285) & group401Disabled) && (!(selector.GetSetting().Name == StringLookup.GetString(-766249125) & group300Disabled) || Names.Owner.SettingsHandler[StringLookup.GetString(-766251230)].ValueIntNoScaleNativeUnit != 10) && (!(selector.GetSetting().Name == StringLookup.GetString(-766249093) & group300Disabled) || Names.Owner.SettingsHandler[StringLookup.GetString(-766251061)].ValueIntNoScaleNativeUnit != 10) && (!(selector.GetSetting().Name == StringLookup.GetString(-766249189) & group300Disabled) || Names.Owner.SettingsHandler[StringLookup.GetString(-766251052)].ValueIntNoScaleNativeUnit != 10) && (!(selector.GetSetting().Name == StringLookup.GetString(-766249157) & group300Disabled) || Names.Owner.SettingsHandler[StringLookup.GetString(-766251011)].ValueIntNoScaleNativeUnit != 10) && (!(selector.GetSetting().Name == StringLookup.GetString(-766248997) & group300Disabled) || Names.Owner.SettingsHandler[StringLookup.GetString(-766251130)].ValueIntNoScaleNativeUnit != 10) && (!(selector.GetSetting().Name == StringLookup.GetString(-766248965) & group300Disabled) || Names.Owner.SettingsHandler[StringLookup.GetString(-766251089)].ValueIntNoScaleNativeUnit != 10) && (!(selector.GetSetting().Name == StringLookup.GetString(-766249061) & group300Disabled) || Names.Owner.SettingsHandler[StringLookup.GetString(-766250936)].ValueIntNoScaleNativeUnit != 10) && (!(selector.GetSetting().Name == StringLookup.GetString(-766249029) & group300Disabled) || Names.Owner.SettingsHandler[StringLookup.GetString(-766250927)].ValueIntNoScaleNativeUnit != 10) && (!(selector.GetSetting().Name == StringLookup.GetString(-766248869) & group300Disabled) || Names.Owner.SettingsHandler[StringLookup.GetString(-766250886)].ValueIntNoScaleNativeUnit != 10) && (!(selector.GetSetting().Name == StringLookup.GetString(-766248837) & group300Disabled) || Names.Owner.SettingsHandler[StringLookup.GetString(-766251005)].ValueIntNoScaleNativeUnit != 10) && (!(selector.GetSetting().Name == StringLookup.GetString(-766248932) & group300Disabled) || Names.Owner.SettingsHandler[StringLookup.GetString(-766250963)].ValueIntNoScaleNativeUnit != 10) && (!(selector.GetSetting().Name == StringLookup.GetString(-766248899) & group300Disabled) || Names.Owner.SettingsHandler[StringLookup.GetString(-766250953)].ValueIntNoScaleNativeUnit != 10) && (!(selector.GetSetting().Name == StringLookup.GetString(-766248738) & group300Disabled) || Names.Owner.SettingsHandler[StringLookup.GetString(-766250799)].ValueIntNoScaleNativeUnit != 10) && (!(selector.GetSetting().Name == StringLookup.GetString(-766248705) & group300Disabled) || Names.Owner.SettingsHandler[StringLookup.GetString(-766250757)].ValueIntNoScaleNativeUnit != 10) && (!(selector.GetSetting().Name == StringLookup.GetString(-766248816) & group300Disabled) || Names.Owner.SettingsHandler[StringLookup.GetString(-766250875)].ValueIntNoScaleNativeUnit != 10) && (!(selector.GetSetting().Name == StringLookup.GetString(-766248783) & group300Disabled) || Names.Owner.SettingsHandler[StringLookup.GetString(-766250833)].ValueIntNoScaleNativeUnit != 10) && (!(selector.GetSetting().Name == StringLookup.GetString(-766248622) & group300Disabled) || Names.Owner.SettingsHandler[StringLookup.GetString(-766250679)].ValueIntNoScaleNativeUnit != 10) && (!(selector.GetSetting().Name == StringLookup.GetString(-766248589) & group300Disabled) || Names.Owner.SettingsHandler[StringLookup.GetString(-766250669)].ValueIntNoScaleNativeUnit != 10) && (!(selector.GetSetting().Name == StringLookup.GetString(-766248684) & group300Disabled) || Names.Owner.SettingsHandler[StringLookup.GetString(-766250627)].ValueIntNoScaleNativeUnit != 10) && (!(selector.GetSetting().Name == StringLookup.GetString(-766248651) & group300Disabled) || Names.Owner.SettingsHandler[StringLookup.GetString(-766250745)].ValueIntNoScaleNativeUnit != 10) && !selector.SettingControl.Hide))
                        {
                            PrimaryLabels[index].Visible = false;
                            SecondaryLabels[index].Visible = false;
                            continue;
                        }
                        // A value of 10, or 100 and above, shows the primary label and places it
                        // as in OnLayoutChanged. For example, 10 and 150 show it, and 50 hides it.
                        if (selector.GetSetting().ValueIntNoScaleNativeUnit >= 100 || selector.GetSetting().ValueIntNoScaleNativeUnit == 10)
                        {
                            PrimaryLabels[index].Location = Layout.GetControlLocation(new System.Drawing.Point(Anchors[index].Right + ScaleManager.ScaleInt(70), Anchors[index].Top), Anchors[index]);
                            PrimaryLabels[index].Visible = true;
                            PrimaryLabels[index].BringToFront();
                            SecondaryLabels[index].Location = Layout.GetControlLocation(new System.Drawing.Point(Anchors[index].Right + ScaleManager.ScaleInt(16) + ScaleManager.ScaleInt(120), Anchors[index].Top), Anchors[index]);
                            // The secondary label is shown only when HasSetting accepts the
                            // selected value, in both branches.
                            SecondaryLabels[index].Visible = Names.Owner.HasSetting(selector.GetSetting().ValueIntNoScaleNativeUnit);
                            SecondaryLabels[index].BringToFront();
                        }
                        else
                        {
                            // Here the primary label is hidden, and the secondary label keeps its
                            // last position because it is not re-placed.
                            PrimaryLabels[index].Visible = false;
                            SecondaryLabels[index].Visible = Names.Owner.HasSetting(selector.GetSetting().ValueIntNoScaleNativeUnit);
                            SecondaryLabels[index].BringToFront();
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Resets every status label to the same fixed text in white, including labels that carry
        /// no channel in their Tag.
        /// </summary>
        internal void OnResetLabels(object sender, System.EventArgs e)
        {
            foreach (System.Windows.Forms.Label label in StatusLabels)
            {
                label.Text = StringLookup.GetString(-765987975);
                label.ForeColor = System.Drawing.Color.White;
            }
        }
        /// <summary>
        /// Refreshes each status label whose Tag holds a boxed int, used as a RealtimeData index.
        /// Labels with any other Tag type are skipped, but Tag must not be null because its type is
        /// read first.
        /// </summary>
        internal void OnUpdateLabels(object sender, System.EventArgs e)
        {
            foreach (System.Windows.Forms.Label label in StatusLabels)
            {
                if (!(label.Tag.GetType() == typeof(int)))
                {
                    continue;
                }
                int channel = (int)label.Tag;
                // The value picks the colour, and the entry's ToString gives the shown text.
                double value = Names.Owner.RealtimeData[channel].GetValue();
                string text = Names.Owner.RealtimeData[channel].ToString();
                label.Text = text;
                // Exact comparisons: 0 gives white, exactly 100 gives lime green, and anything
                // else, such as 50 or 99.9, gives yellow.
                if (value == 0d)
                {
                    label.ForeColor = System.Drawing.Color.White;
                }
                else if (value == 100d)
                {
                    label.ForeColor = System.Drawing.Color.LimeGreen;
                }
                else
                {
                    label.ForeColor = System.Drawing.Color.Yellow;
                }
            }
        }
        /// <summary>
        /// Asks every anchor whose exact type is SettingSelectorControl to update its text. Nothing
        /// runs while settings are loading.
        /// </summary>
        internal void OnRefreshFlags(object sender, System.EventArgs e)
        {
            if (!Names.Owner.SettingsHandler.IsLoading)
            {
                for (int index = 0;
                     index < Anchors.Count;
                     index++)
                {
                    if (Anchors[index].GetType() == typeof(SettingSelectorControl))
                    {
                        (Anchors[index] as SettingSelectorControl).UpdateText();
                    }
                }
            }
        }
    }
}
