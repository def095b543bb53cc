/*
 * Nested helper classes of a settings form that build setting pages and keep them consistent with
 * the values they show. Page builders bind combo boxes, numeric inputs and table displays to
 * entries of the owner's SettingsHandler, each looked up by key. Each builder then attaches one
 * refresh delegate to selection commits, SettingLoaded events and the handler's LoadingCompleted
 * event, and calls it once. Handler classes use numbered groups of a SettingsLayout, hiding and
 * showing them from combo values or ECU type flags and finishing with Relayout. Two click handlers
 * load a package file for a device update and fill a table from a square-root curve.
 */
using FenleLin.ECUCom;
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

public sealed partial class SettingsForm2 : Form
{
    private sealed partial class DeviceState2
    {
        /// <summary>
        /// Shows an open-file dialog and loads the chosen file into a PackageLoader. Only a package
        /// whose GetTitle() equals the expected looked-up string is passed, with this state's
        /// ChannelType, to Owner.ShowPdmUpdateDialog. A different title shows a message and
        /// returns. Cancelling the dialog does nothing.
        /// </summary>
        internal void OnOpenFileClicked(object e, EventArgs p)
        {
            OpenFileDialog fd = new OpenFileDialog();
            fd.Filter = StringLookup.GetString(-766347953);
            fd.Title = StringLookup.GetString(-766347909);
            // string.Concat joins the executable's folder and the looked-up suffix exactly as they
            // are, with no separator added between them.
            fd.InitialDirectory = string.Concat(Path.GetDirectoryName(Application.ExecutablePath), StringLookup.GetString(-766348026));
            if (fd.ShowDialog() == DialogResult.OK)
            {
                PackageLoader fullConfig = new PackageLoader();
                fullConfig.LoadFile(fd.FileName);
                // The title comparison uses string equality, so any file that loads but has a
                // different title is rejected here.
                if (fullConfig.GetTitle() != StringLookup.GetString(-766348009))
                {
                    MessageBoxHelper.ShowMessage(StringLookup.GetString(-766347999), string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Asterisk, string.Empty, string.Empty, string.Empty, null, null, null);
                    return;
                }
                Owner.ShowPdmUpdateDialog(fullConfig, ChannelType);
            }
        }
    }

    /// <summary>
    /// Holds the unit and mode combos and the layout whose groups OnUnitChanged toggles. Context is
    /// used only to reach the owner's SettingsHandler.
    /// </summary>
    private sealed class LayoutContext2
    {
        public SettingComboBox2 UnitPanel;
        public SettingsLayout Layout;
        public SettingComboBox2 ModePanel;
        public AlarmPageState Context;

        /// <summary>
        /// Returns at once while the settings handler is loading. Group 1 is shown only when the
        /// unit value is 1 or 2. Group 11 is shown only when the mode value is nonzero. Example:
        /// unit 2 and mode 0 leave group 1 visible and group 11 hidden.
        /// </summary>
        internal void OnUnitChanged(object e, EventArgs p)
        {
            if (Context.Owner.SettingsHandler.IsLoading)
            {
                return;
            }
            if (UnitPanel.GetSetting().ValueIntNoScaleNativeUnit == 1 || UnitPanel.GetSetting().ValueIntNoScaleNativeUnit == 2)
            {
                Layout.SetGroupHidden(1, false);
            }
            else
            {
                Layout.SetGroupHidden(1, true);
            }
            // Hiding group 11 before the conditional show means it ends hidden whenever the mode
            // is 0, whatever its earlier state.
            Layout.HideGroup(11);
            if (ModePanel.GetSetting().ValueIntNoScaleNativeUnit != 0)
            {
                Layout.ShowGroup(11);
            }
            // Relayout runs after every group change so that the visibility changes are applied
            // together.
            Layout.Relayout();
        }
    }

    /// <summary>
    /// Builds one settings page on Host from keys in Owner.SettingsHandler and keeps its groups in
    /// step with the selector values.
    /// </summary>
    private sealed class DeviceContext
    {
        public DataPanel Host;
        public SettingsForm2 Owner;

        /// <summary>
        /// Creates a ControlSet to hold the layout and the selectors that RefreshDisplayItems reads
        /// later. Groups and controls are added in the order they should appear. Selectors kept
        /// only as locals are never read again, while those stored on controls feed the refresh at
        /// the end.
        /// </summary>
        internal void OnBuildPage(object e, EventArgs p)
        {
            ControlSet controls = new ControlSet();
            controls.Context = this;
            controls.Layout = new SettingsLayout(Host);
            controls.Layout.AddGroup(StringLookup.GetString(-766391975), false, false);

            SettingComboBox2 abFan = new SettingComboBox2();
            // The stored value is the integer argument, not the position. Items here are listed as
            // 0, 4, 1, 2, 3, so picking the second entry stores 4.
            abFan.AddItem(StringLookup.GetString(-766372509), 0, (ParameterSlot)null);
            abFan.AddItem(StringLookup.GetString(-766391961), 4, (ParameterSlot)null);
            abFan.AddItem(StringLookup.GetString(-766372602), 1, (ParameterSlot)null);
            abFan.AddItem(StringLookup.GetString(-766372552), 2, (ParameterSlot)null);
            abFan.AddItem(StringLookup.GetString(-766392060), 3, (ParameterSlot)null);
            abFan.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766392007)]);
            controls.Layout.AddOneLineControl(abFan, StringLookup.GetString(-766391872), string.Empty, Array.Empty<Control>());

            EcuSettingInput htFan = new EcuSettingInput();
            // Numeric inputs are attached with Bind, while combo boxes use BindSetting.
            htFan.Bind(Owner.SettingsHandler[StringLookup.GetString(-766391815)]);
            controls.Layout.AddOneLineControl(htFan, StringLookup.GetString(-766391912), StringLookup.GetString(-766000775), Array.Empty<Control>());

            controls.Layout.AddGroup(StringLookup.GetString(-766391901), false, false);

            // Stored on the ControlSet, not as a local, because the refresh delegate built at the
            // end reads it.
            controls.FirstSelector = new SettingComboBox2();
            controls.FirstSelector.AddItem(StringLookup.GetString(-766160180), 0, (ParameterSlot)null);
            controls.FirstSelector.AddItem(StringLookup.GetString(-766321868), 1, (ParameterSlot)null);
            controls.FirstSelector.AddItem(StringLookup.GetString(-766328794), 2, (ParameterSlot)null);
            controls.FirstSelector.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766383372)]);
            controls.Layout.AddOneLineControl(controls.FirstSelector, StringLookup.GetString(-766300574), string.Empty, Array.Empty<Control>());

            controls.Layout.AddGroup(StringLookup.GetString(-766391734), false, false);

            controls.ChannelEnableSetting = new SettingComboBox2();
            controls.ChannelEnableSetting.AddItem(StringLookup.GetString(-766160180), 0, (ParameterSlot)null);
            controls.ChannelEnableSetting.AddItem(StringLookup.GetString(-766299448), 1, (ParameterSlot)null);
            controls.ChannelEnableSetting.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766391702)]);
            // CreateOneLineControl takes an extra integer that AddOneLineControl lacks. It is 2
            // for every control in this group and is passed straight to the layout.
            controls.Layout.CreateOneLineControl(controls.ChannelEnableSetting, StringLookup.GetString(-766391692), string.Empty, 2, Array.Empty<Control>());

            controls.FourthSelector = new SettingComboBox2();
            controls.FourthSelector.AddItem(StringLookup.GetString(-766160180), 0, (ParameterSlot)null);
            controls.FourthSelector.AddItem(StringLookup.GetString(-766299448), 1, (ParameterSlot)null);
            controls.FourthSelector.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766383508)]);
            controls.Layout.CreateOneLineControl(controls.FourthSelector, StringLookup.GetString(-766391768), string.Empty, 2, Array.Empty<Control>());

            controls.ChannelModeSetting = new SettingComboBox2();
            controls.ChannelModeSetting.AddItem(StringLookup.GetString(-766160285), 0, (ParameterSlot)null);
            controls.ChannelModeSetting.AddItem(StringLookup.GetString(-766160318), 1, (ParameterSlot)null);
            // The stored values of this selector are 0, 1 and 255, not a consecutive range.
            controls.ChannelModeSetting.AddItem(StringLookup.GetString(-766391614), 255, (ParameterSlot)null);
            controls.ChannelModeSetting.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766391594)]);
            controls.Layout.CreateOneLineControl(controls.ChannelModeSetting, StringLookup.GetString(-766391557), string.Empty, 2, Array.Empty<Control>());

            EcuSettingInput cc5 = new EcuSettingInput();
            cc5.Bind(Owner.SettingsHandler[StringLookup.GetString(-766391668)]);
            controls.Layout.CreateOneLineControl(cc5, StringLookup.GetString(-766391662), string.Empty, 2, Array.Empty<Control>());

            EcuSettingInput cc6 = new EcuSettingInput();
            cc6.Bind(Owner.SettingsHandler[StringLookup.GetString(-766391621)]);
            controls.Layout.CreateOneLineControl(cc6, StringLookup.GetString(-766331646), StringLookup.GetString(-766119773), 2, Array.Empty<Control>());

            SettingComboBox2 cc7 = new SettingComboBox2();
            cc7.AddItem(StringLookup.GetString(-766391486), 0, (ParameterSlot)null);
            cc7.AddItem(StringLookup.GetString(-766391428), 1, (ParameterSlot)null);
            cc7.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766391348)]);
            controls.Layout.CreateOneLineControl(cc7, StringLookup.GetString(-766391337), string.Empty, 2, Array.Empty<Control>());

            SettingComboBox2 cc8 = new SettingComboBox2();
            cc8.AddItem(StringLookup.GetString(-766391308), 0, (ParameterSlot)null);
            cc8.AddItem(StringLookup.GetString(-766308403), 1, (ParameterSlot)null);
            cc8.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766391384)]);
            controls.Layout.CreateOneLineControl(cc8, StringLookup.GetString(-766391363), string.Empty, 2, Array.Empty<Control>());

            controls.Layout.AddGroup(StringLookup.GetString(-766391692), false, false);

            // Table settings are built by Owner.CreateSettingBinding, which is given the key and
            // the layout. The combo boxes are instead bound by this method.
            SettingsDisplayControl afd1 = Owner.CreateSettingBinding(StringLookup.GetString(-766057940), controls.Layout);
            controls.Layout.AddTableControl(afd1, StringLookup.GetString(-766353258), StringLookup.GetString(-766391229), StringLookup.GetString(-766098938), StringLookup.GetString(-766098914), 29);

            SettingsDisplayControl afd2 = Owner.CreateSettingBinding(StringLookup.GetString(-766057597), controls.Layout);
            controls.Layout.AddTableControl(afd2, StringLookup.GetString(-766391215), StringLookup.GetString(-766391196), StringLookup.GetString(-766098938), StringLookup.GetString(-766098914), 9);

            controls.Layout.AddGroup(StringLookup.GetString(-766391282), false, false);

            controls.FifthSelector = new SettingComboBox2();
            controls.FifthSelector.AddItem(StringLookup.GetString(-766391241), 0, (ParameterSlot)null);
            controls.FifthSelector.AddItem(StringLookup.GetString(-766391058), 1, (ParameterSlot)null);
            controls.FifthSelector.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-765986037)]);
            controls.Layout.CreateOneLineControl(controls.FifthSelector, StringLookup.GetString(-766391053), string.Empty, 20, Array.Empty<Control>());

            // The button is created with Visible false, and nothing in this method sets it
            // visible. Its Click runs OnScaleClicked.
            AutoSizeButton converterToolTip = new AutoSizeButton();
            converterToolTip.Visible = false;
            converterToolTip.BackColor = Color.Transparent;
            converterToolTip.Text = StringLookup.GetString(-766391161);
            converterToolTip.Width = 200;
            controls.Layout.CreateOneLineControl(converterToolTip, string.Empty, string.Empty, 20, Array.Empty<Control>());
            converterToolTip.Click += new EventHandler(OnScaleClicked);

            SettingsDisplayControl fw = Owner.CreateSettingBinding(StringLookup.GetString(-766107983), controls.Layout);
            controls.Layout.AddTableControl(fw, StringLookup.GetString(-766391112), StringLookup.GetString(-766390965), StringLookup.GetString(-766098938), StringLookup.GetString(-766098914), 1020);

            SettingsDisplayControl fd1 = Owner.CreateSettingBinding(StringLookup.GetString(-766390945), controls.Layout);
            controls.Layout.AddTableControl(fd1, StringLookup.GetString(-766390915), StringLookup.GetString(-766391026), StringLookup.GetString(-766098938), StringLookup.GetString(-766098914), 2020);

            controls.PairAltSetting = new SettingComboBox2();
            controls.PairAltSetting.AddItem(StringLookup.GetString(-766052996), 0, (ParameterSlot)null);
            controls.PairAltSetting.AddItem(StringLookup.GetString(-766300574), 1, (ParameterSlot)null);
            controls.PairAltSetting.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766391014)]);
            controls.Layout.CreateOneLineControl(controls.PairAltSetting, StringLookup.GetString(-766391001), string.Empty, 20, Array.Empty<Control>());

            SettingsDisplayControl fw2 = Owner.CreateSettingBinding(StringLookup.GetString(-766390820), controls.Layout);
            controls.Layout.AddTableControl(fw2, StringLookup.GetString(-766390790), StringLookup.GetString(-766390888), StringLookup.GetString(-766098938), StringLookup.GetString(-766098914), 1021);

            SettingsDisplayControl fd2 = Owner.CreateSettingBinding(StringLookup.GetString(-766390865), controls.Layout);
            controls.Layout.AddTableControl(fd2, StringLookup.GetString(-766390719), StringLookup.GetString(-766390675), StringLookup.GetString(-766098938), StringLookup.GetString(-766098914), 2021);

            controls.Layout.AddGroup(StringLookup.GetString(-766390660), false, false);

            SettingsDisplayControl fw1 = Owner.CreateSettingBinding(StringLookup.GetString(-766058429), controls.Layout);
            // These label lookup ids match those used for the table added near the top of the
            // page, so both tables show the same text.
            controls.Layout.AddTableControl(fw1, StringLookup.GetString(-766353258), StringLookup.GetString(-766391229), StringLookup.GetString(-766098938), StringLookup.GetString(-766098914), 20);

            SettingsDisplayControl fd11 = Owner.CreateSettingBinding(StringLookup.GetString(-766058135), controls.Layout);
            controls.Layout.AddTableControl(fd11, StringLookup.GetString(-766391215), StringLookup.GetString(-766391196), StringLookup.GetString(-766098938), StringLookup.GetString(-766098914), 20);

            controls.Layout.AddGroup(StringLookup.GetString(-766390750), false, false);

            controls.PairOutputSetting = new SettingComboBox2();
            controls.PairOutputSetting.AddItem(StringLookup.GetString(-766052996), 0, (ParameterSlot)null);
            controls.PairOutputSetting.AddItem(StringLookup.GetString(-766300574), 1, (ParameterSlot)null);
            controls.PairOutputSetting.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766390558)]);
            controls.Layout.CreateOneLineControl(controls.PairOutputSetting, StringLookup.GetString(-766390649), StringLookup.GetString(-766390622), 20, Array.Empty<Control>());

            SettingsDisplayControl sfw1 = Owner.CreateSettingBinding(StringLookup.GetString(-766390456), controls.Layout);
            controls.Layout.AddTableControl(sfw1, StringLookup.GetString(-766369625), string.Empty, StringLookup.GetString(-766098938), StringLookup.GetString(-766098914), 2030);

            SettingsDisplayControl sfd1 = Owner.CreateSettingBinding(StringLookup.GetString(-766390443), controls.Layout);
            controls.Layout.AddTableControl(sfd1, StringLookup.GetString(-766369639), string.Empty, StringLookup.GetString(-766098938), StringLookup.GetString(-766098914), 2030);

            SettingsDisplayControl im = Owner.CreateSettingBinding(StringLookup.GetString(-766390414), controls.Layout);
            controls.Layout.AddTableControl(im, StringLookup.GetString(-766390509), StringLookup.GetString(-766390489), StringLookup.GetString(-766098938), StringLookup.GetString(-766098914), 2030);

            SettingsDisplayControl idi = Owner.CreateSettingBinding(StringLookup.GetString(-766390328), controls.Layout);
            controls.Layout.AddTableControl(idi, StringLookup.GetString(-766390293), StringLookup.GetString(-766390489), StringLookup.GetString(-766098938), StringLookup.GetString(-766098914), 2030);

            // One delegate is attached to the selection-commit and SettingLoaded events of all
            // seven stored selectors and to LoadingCompleted. A change made by the user or by a
            // load therefore reruns the same refresh.
            EventHandler wv = new EventHandler(controls.RefreshDisplayItems);
            controls.FirstSelector.AddSelectionCommitted(wv);
            controls.FirstSelector.GetSetting().SettingLoaded += wv;
            controls.ChannelEnableSetting.AddSelectionCommitted(wv);
            controls.ChannelEnableSetting.GetSetting().SettingLoaded += wv;
            controls.FourthSelector.AddSelectionCommitted(wv);
            controls.FourthSelector.GetSetting().SettingLoaded += wv;
            controls.PairAltSetting.AddSelectionCommitted(wv);
            controls.PairAltSetting.GetSetting().SettingLoaded += wv;
            controls.FifthSelector.AddSelectionCommitted(wv);
            controls.FifthSelector.GetSetting().SettingLoaded += wv;
            controls.PairOutputSetting.AddSelectionCommitted(wv);
            controls.PairOutputSetting.GetSetting().SettingLoaded += wv;
            controls.ChannelModeSetting.AddSelectionCommitted(wv);
            controls.ChannelModeSetting.GetSetting().SettingLoaded += wv;
            Owner.SettingsHandler.LoadingCompleted += wv;
            // The direct call makes the page reflect the current values before any event has
            // fired. Owner is passed as the sender.
            wv(Owner, EventArgs.Empty);
        }

        /// <summary>
        /// Reads a reference, a maximum and a minimum from a ValueEntryDialog. It then rewrites one
        /// column of a table as maximum × min(1, √(x / reference)), with the result held at or
        /// above the minimum. Example with reference 100, maximum 50 and minimum 10: x = 25 gives
        /// √0.25 = 0.5 and so 25; x = 1 gives 0.1, then 5, raised to 10; x = 400 is capped at
        /// factor 1 and gives 50.
        /// </summary>
        internal void OnScaleClicked(object e, EventArgs p)
        {
            string tableName;
            int index;
            ValueEntryDialog dialog = new ValueEntryDialog();
            if (DialogShadowHelper.ShowShadowedDialog(dialog, null, 15, 0.5, 2, null, true) == DialogResult.OK)
            {
                double value;
                double reference = dialog.FirstInput.GetDoubleValue();
                double maximum = dialog.SecondInput.GetDoubleValue();
                double minimum = dialog.ThirdInput.GetDoubleValue();
                // A reference of exactly 0.0 would divide by zero in the curve, so the method
                // returns with no message and no change. The comparison is exact, so any nonzero
                // value passes.
                if (reference == 0.0)
                {
                    return;
                }
                // This reads the same key that FifthSelector is bound to on the page. A value of 1
                // selects one table key, and any other value selects the other.
                if (Owner.SettingsHandler[StringLookup.GetString(-765986037)].ValueIntNoScaleNativeUnit == 1)
                {
                    tableName = StringLookup.GetString(-765985703);
                }
                else
                {
                    tableName = StringLookup.GetString(-765985862);
                }
                // The X axis must report unit id 260. If it does not, a message is shown and the
                // table is left untouched.
                if (Owner.SettingsHandler[tableName].DynamicTable.GetXAxis().GetUnitId() != 260)
                {
                    MessageBoxHelper.ShowMessage(StringLookup.GetString(-765985668), string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Asterisk, string.Empty, string.Empty, string.Empty, null, null, null);
                    return;
                }
                // Every breakpoint of the X axis is visited. Each result is written to the first
                // value table at position (index, 0), so only that column changes.
                for (index = 0; index < Owner.SettingsHandler[tableName].DynamicTable.GetXAxis().GetLength(); index++)
                {
                    double axisValue = Owner.SettingsHandler[tableName].DynamicTable.GetXAxis()[index];
                    value = maximum * Math.Min(1.0, Math.Sqrt(axisValue / reference));
                    value = Math.Max(minimum, value);
                    Owner.SettingsHandler[tableName].DynamicTable.GetValueTables()[0][index, 0] = value;
                }
                // The loaded notification is raised once, after all cells are written, so
                // listeners refresh from the complete table.
                Owner.SettingsHandler[tableName].SendLoadedEvent();
            }
        }
    }

    /// <summary>
    /// Sets group visibility from six gate combos. All gates except the sixth matter only when the
    /// first gate is nonzero.
    /// </summary>
    private sealed class ChannelUpdateHandler
    {
        public SettingsLayout Layout;
        public SettingComboBox2 FirstGatePanel;
        public SettingComboBox2 SecondGatePanel;
        public SettingComboBox2 ThirdGatePanel;
        public SettingComboBox2 FourthGatePanel;
        public SettingComboBox2 FifthGatePanel;
        public SettingComboBox2 SixthGatePanel;

        /// <summary>
        /// Example: first 1, second 0, third 1, fourth 0, fifth 0, sixth 1 leaves groups 1, 199, 10
        /// and 2 visible. When the first gate is nonzero, exactly one of groups 10 and 11 is shown,
        /// chosen by the fifth gate.
        /// </summary>
        internal void OnApplyRules(object e, EventArgs p)
        {
            // All dependent groups are hidden before the checks so that none stays visible from a
            // previous state.
            Layout.HideGroup(1);
            Layout.HideGroup(10);
            Layout.HideGroup(11);
            Layout.HideGroup(99);
            Layout.HideGroup(199);
            Layout.HideGroup(299);
            if (FirstGatePanel.GetSetting().ValueIntNoScaleNativeUnit != 0)
            {
                Layout.ShowGroup(1);
                if (SecondGatePanel.GetSetting().ValueIntNoScaleNativeUnit != 0)
                {
                    Layout.ShowGroup(99);
                }
                if (ThirdGatePanel.GetSetting().ValueIntNoScaleNativeUnit != 0)
                {
                    Layout.ShowGroup(199);
                }
                if (FourthGatePanel.GetSetting().ValueIntNoScaleNativeUnit != 0)
                {
                    Layout.ShowGroup(299);
                }
                if (FifthGatePanel.GetSetting().ValueIntNoScaleNativeUnit != 0)
                {
                    Layout.ShowGroup(11);
                }
                else
                {
                    Layout.ShowGroup(10);
                }
            }
            // Group 2 depends only on the sixth gate. It is not in the reset list above, so it
            // needs an explicit hide in the else branch.
            if (SixthGatePanel.GetSetting().ValueIntNoScaleNativeUnit != 0)
            {
                Layout.ShowGroup(2);
            }
            else
            {
                Layout.HideGroup(2);
            }
            Layout.Relayout();
        }
    }

    private sealed class EcuTypeFlagsHandler
    {
        public SettingsForm2 Owner;
        public SettingsLayout Layout;

        /// <summary>
        /// Groups 100, 2001 and 2000 follow the ECU type, and only Relayout follows. Group 100 also
        /// accepts the isPRO flag, but group 2001 needs one of the two type bits. Example: isPRO
        /// true with neither GEN2_PRO nor GEN2_RACE set shows group 100 and hides group 2001.
        /// </summary>
        internal void OnApplyEcuFlags(object e, EventArgs p)
        {
            // Using (ECUType & X) == X requires all bits of X to be set. The non-short-circuit |
            // evaluates all three terms before combining them.
            bool isPro = Owner.SettingsHandler.isPRO
                | (Owner.SettingsHandler.ECUType & ECUSettingsHandler.ECUTypes.GEN2_PRO) == ECUSettingsHandler.ECUTypes.GEN2_PRO
                | (Owner.SettingsHandler.ECUType & ECUSettingsHandler.ECUTypes.GEN2_RACE) == ECUSettingsHandler.ECUTypes.GEN2_RACE;
            if (isPro)
            {
                Layout.ShowGroup(100);
            }
            else
            {
                Layout.HideGroup(100);
            }
            if ((Owner.SettingsHandler.ECUType & ECUSettingsHandler.ECUTypes.GEN2_PRO) == ECUSettingsHandler.ECUTypes.GEN2_PRO | (Owner.SettingsHandler.ECUType & ECUSettingsHandler.ECUTypes.GEN2_RACE) == ECUSettingsHandler.ECUTypes.GEN2_RACE)
            {
                Layout.ShowGroup(2001);
            }
            else
            {
                Layout.HideGroup(2001);
            }
            if (Owner.SettingsHandler.isGEN2)
            {
                Layout.ShowGroup(2000);
            }
            else
            {
                Layout.HideGroup(2000);
            }
            Layout.Relayout();
        }
    }

    private sealed class ModeVisibilityHandler
    {
        public SettingsLayout Layout;
        public SettingComboBox2 ModePanel;
        public MapPageState Context;

        /// <summary>
        /// Returns while the settings handler is loading. Otherwise groups 1, 11 and 12 are hidden
        /// first. Mode 1 shows groups 1 and 11, mode 2 shows groups 1 and 12, and any other value
        /// leaves all three hidden.
        /// </summary>
        internal void OnApplyModeRules(object e, EventArgs p)
        {
            if (Context.Owner.SettingsHandler.IsLoading)
            {
                return;
            }
            Layout.HideGroup(1);
            Layout.HideGroup(11);
            Layout.HideGroup(12);
            if (ModePanel.GetSetting().ValueIntNoScaleNativeUnit == 1)
            {
                Layout.ShowGroup(1);
                Layout.ShowGroup(11);
            }
            else if (ModePanel.GetSetting().ValueIntNoScaleNativeUnit == 2)
            {
                Layout.ShowGroup(1);
                Layout.ShowGroup(12);
            }
            Layout.Relayout();
        }
    }

    private sealed class IgnitionNodeState
    {
        public DataPanel Host;
        public SettingsForm2 Owner;

        /// <summary>
        /// Builds a second page through a ModeUpdater. Only OptionSetting and ModeSetting are
        /// stored on it because its OnSettingChanged reads them. The other controls stay local once
        /// they are bound and placed.
        /// </summary>
        internal void OnBuildSecondaryPage(object e, EventArgs p)
        {
            ModeUpdater updater = new ModeUpdater();
            updater.Owner = this;
            updater.Mask = new SettingsLayout(Host);
            updater.Mask.AddGroup(StringLookup.GetString(-766275040), false, false);

            SettingComboBox2 enable = new SettingComboBox2();
            enable.AddItem(StringLookup.GetString(-766301270), 0, (ParameterSlot)null);
            enable.AddItem(StringLookup.GetString(-766300574), 1, (ParameterSlot)null);
            enable.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766275020)]);
            updater.Mask.AddOneLineControl(enable, StringLookup.GetString(-766274850), string.Empty, Array.Empty<Control>());

            SettingComboBox2 source = new SettingComboBox2();
            source.AddItem(StringLookup.GetString(-766274823), 0, (ParameterSlot)null);
            source.AddItem(StringLookup.GetString(-766274943), 1, (ParameterSlot)null);
            source.AddItem(StringLookup.GetString(-766274901), 2, (ParameterSlot)null);
            source.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766274894)]);
            updater.Mask.AddOneLineControl(source, StringLookup.GetString(-766274722), string.Empty, Array.Empty<Control>());

            SettingComboBox2 polarity = new SettingComboBox2();
            polarity.AddItem(StringLookup.GetString(-766098636), 0, (ParameterSlot)null);
            polarity.AddItem(StringLookup.GetString(-766098651), 1, (ParameterSlot)null);
            polarity.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766274696)]);
            updater.Mask.AddOneLineControl(polarity, StringLookup.GetString(-766274814), string.Empty, Array.Empty<Control>());

            EcuSettingInput firstTemperature = new EcuSettingInput();
            firstTemperature.Bind(Owner.SettingsHandler[StringLookup.GetString(-766274769)]);
            updater.Mask.AddOneLineControl(firstTemperature, StringLookup.GetString(-766274615), StringLookup.GetString(-766000775), Array.Empty<Control>());

            EcuSettingInput secondTemperature = new EcuSettingInput();
            secondTemperature.Bind(Owner.SettingsHandler[StringLookup.GetString(-766274599)]);
            updater.Mask.AddOneLineControl(secondTemperature, StringLookup.GetString(-766274589), StringLookup.GetString(-766000775), Array.Empty<Control>());

            EcuSettingInput speedInput = new EcuSettingInput();
            speedInput.Bind(Owner.SettingsHandler[StringLookup.GetString(-766274573)]);
            updater.Mask.AddOneLineControl(speedInput, StringLookup.GetString(-766274658), StringLookup.GetString(-766299934), Array.Empty<Control>());

            updater.Mask.AddGroup(StringLookup.GetString(-766274653), false, false);

            updater.OptionSetting = new SettingComboBox2();
            updater.OptionSetting.AddItem(StringLookup.GetString(-766160180), 0, (ParameterSlot)null);
            updater.OptionSetting.AddItem(StringLookup.GetString(-766274472), 1, (ParameterSlot)null);
            updater.OptionSetting.AddItem(StringLookup.GetString(-766274463), 2, (ParameterSlot)null);
            updater.OptionSetting.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766274548)]);
            updater.Mask.AddOneLineControl(updater.OptionSetting, StringLookup.GetString(-766274525), string.Empty, Array.Empty<Control>());

            EcuSettingInput optionInput = new EcuSettingInput();
            optionInput.Bind(Owner.SettingsHandler[StringLookup.GetString(-766274358)]);
            // Placed with CreateOneLineControl and the integer 22, while the table below uses 21.
            // Both numbers are passed straight to the layout.
            updater.Mask.CreateOneLineControl(optionInput, StringLookup.GetString(-766274658), StringLookup.GetString(-766274321), 22, Array.Empty<Control>());

            SettingsDisplayControl optionTable = Owner.CreateSettingBinding(StringLookup.GetString(-766274316), updater.Mask);
            updater.Mask.AddTableControl(optionTable, StringLookup.GetString(-766274390), StringLookup.GetString(-766000775), StringLookup.GetString(-766098938), StringLookup.GetString(-766098914), 21);

            updater.Mask.AddGroup(StringLookup.GetString(-766274369), false, false);

            SettingComboBox2 dutySource = new SettingComboBox2();
            dutySource.AddItem(StringLookup.GetString(-766274211), 0, (ParameterSlot)null);
            dutySource.AddItem(StringLookup.GetString(-766274177), 1, (ParameterSlot)null);
            dutySource.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766274283)]);
            updater.Mask.AddOneLineControl(dutySource, StringLookup.GetString(-766274255), string.Empty, Array.Empty<Control>());

            EcuSettingInput firstDuty = new EcuSettingInput();
            firstDuty.Bind(Owner.SettingsHandler[StringLookup.GetString(-766274087)]);
            updater.Mask.AddOneLineControl(firstDuty, StringLookup.GetString(-766274076), StringLookup.GetString(-766119773), Array.Empty<Control>());

            EcuSettingInput secondDuty = new EcuSettingInput();
            secondDuty.Bind(Owner.SettingsHandler[StringLookup.GetString(-766274168)]);
            updater.Mask.AddOneLineControl(secondDuty, StringLookup.GetString(-766274157), StringLookup.GetString(-766119773), Array.Empty<Control>());

            EcuSettingInput thirdDuty = new EcuSettingInput();
            thirdDuty.Bind(Owner.SettingsHandler[StringLookup.GetString(-766274137)]);
            updater.Mask.AddOneLineControl(thirdDuty, StringLookup.GetString(-766273982), StringLookup.GetString(-766119773), Array.Empty<Control>());

            updater.Mask.AddGroup(StringLookup.GetString(-766273962), false, false);

            updater.ModeSetting = new SettingComboBox2();
            updater.ModeSetting.AddItem(StringLookup.GetString(-766273922), 0, (ParameterSlot)null);
            updater.ModeSetting.AddItem(StringLookup.GetString(-766098867), 1, (ParameterSlot)null);
            updater.ModeSetting.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766274048)]);
            updater.Mask.AddOneLineControl(updater.ModeSetting, StringLookup.GetString(-766274255), string.Empty, Array.Empty<Control>());

            EcuSettingInput modeDuty = new EcuSettingInput();
            modeDuty.Bind(Owner.SettingsHandler[StringLookup.GetString(-766274016)]);
            updater.Mask.CreateOneLineControl(modeDuty, StringLookup.GetString(-766273845), StringLookup.GetString(-766119773), 1, Array.Empty<Control>());

            SettingsDisplayControl modeTable = Owner.CreateSettingBinding(StringLookup.GetString(-766104231), updater.Mask);
            updater.Mask.AddTableControl(modeTable, StringLookup.GetString(-766273839), string.Empty, StringLookup.GetString(-766098938), StringLookup.GetString(-766098914), 2);

            // One handler reacts to loads and to commits on both stored selectors and to
            // LoadingCompleted, so any of these reruns the same update.
            EventHandler handler = new EventHandler(updater.OnSettingChanged);
            updater.ModeSetting.GetSetting().SettingLoaded += handler;
            updater.ModeSetting.AddSelectionCommitted(handler);
            updater.OptionSetting.GetSetting().SettingLoaded += handler;
            updater.OptionSetting.AddSelectionCommitted(handler);
            Owner.SettingsHandler.LoadingCompleted += handler;
            // Relayout runs once after all groups and controls are added. The direct handler call
            // then applies the current values before any event fires.
            updater.Mask.Relayout();
            handler(Owner, EventArgs.Empty);
        }
    }

    private sealed partial class GridBuilderHandler
    {
        /// <summary>
        /// Same pairing of target panel and owning form as Host and Owner in DeviceContext.
        /// </summary>
        public DataPanel Context;
        public SettingsForm2 Owner;
    }
}
