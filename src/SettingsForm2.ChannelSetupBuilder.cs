/*
 * Builds the ECU settings pages of a Windows Forms dialog and keeps the visible parts of those
 * pages in step with the current setting values. Builder classes create combo boxes, inputs,
 * tables and buttons bound to entries of Owner.SettingsHandler, and tag most rows with numeric
 * group ids. Small state objects hold the builder and controls so later event handlers can reach
 * them. Handler classes hide a set of groups, show some of them again based on combo values, and
 * then call Relayout. Most handlers return early while SettingsHandler.IsLoading is true, and
 * several builders subscribe to LoadingCompleted and run their update once at the end of building.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using FenleLin.ECUCom;

public sealed partial class SettingsForm2 : Form
{
    private sealed partial class SettingsFilterHandler
    {
        /// <summary>
        /// Recomputes which groups are visible from EcuTypeSetting. For example, a value of 2 shows
        /// groups 1, 102 and 112; a value of 3 shows 1, 102 and 113; any other non-zero value such
        /// as 1 shows 1 and 101; a value of 0 leaves all six hidden. Group 1001 can appear only
        /// when the ECU type value is non-zero.
        /// </summary>
        internal void HandleLoad(object sender, EventArgs e)
        {
            // While settings are still being loaded the values are incomplete, so the current
            // layout is left as it is.
            if (Context.Owner.SettingsHandler.IsLoading)
                return;
            // Every group this method manages is hidden first, so each call starts from a known
            // state. Switching from type 2 to type 3 therefore hides 112 before 113 is shown.
            Builder.HideGroup(1);
            Builder.HideGroup(101);
            Builder.HideGroup(102);
            Builder.HideGroup(112);
            Builder.HideGroup(113);
            Builder.HideGroup(1001);
            if (EcuTypeSetting.GetSetting().ValueIntNoScaleNativeUnit != 0)
            {
                Builder.ShowGroup(1);
                if (EcuTypeSetting.GetSetting().ValueIntNoScaleNativeUnit == 2)
                {
                    Builder.ShowGroup(102);
                    Builder.ShowGroup(112);
                }
                else if (EcuTypeSetting.GetSetting().ValueIntNoScaleNativeUnit == 3)
                {
                    Builder.ShowGroup(102);
                    Builder.ShowGroup(113);
                }
                else
                    Builder.ShowGroup(101);
                // This check sits inside the ECU type branch, so a non-zero mode has no effect
                // while the ECU type value is 0.
                if (ModeSetting.GetSetting().ValueIntNoScaleNativeUnit != 0)
                    Builder.ShowGroup(1001);
            }
            // Group 2001 stays hidden when OptionalSetting is null. The null check runs first, so
            // GetSetting is never called on a missing combo.
            Builder.HideGroup(2001);
            if (OptionalSetting != null && OptionalSetting.GetSetting().ValueIntNoScaleNativeUnit != 0)
                Builder.ShowGroup(2001);
            // Follows the same pattern as 2001: the group is hidden unless FourthCombo exists and
            // its value is non-zero.
            Builder.HideGroup(2002);
            if (FourthCombo != null && FourthCombo.GetSetting().ValueIntNoScaleNativeUnit != 0)
                Builder.ShowGroup(2002);
            // The disabled list of FifthCombo is rebuilt only in mode 0. In other modes any
            // earlier list is kept unchanged.
            if (Context.Mode == 0)
            {
                // Clearing first means that when HasFeatureBit8 is false, no value of FifthCombo
                // is disabled.
                FifthCombo.DisabledValues.Clear();
                if (HasFeatureBit8)
                {
                    List<int> disabledValues = new List<int>();
                    // Enumerable.Range(2, 255) yields the 255 values 2 through 256. The nine
                    // removals below leave 246 disabled values, so the enabled choices are 0, 1,
                    // 94–99, 101, 102 and 167.
                    disabledValues.AddRange(Enumerable.Range(2, 255));
                    disabledValues.Remove(101);
                    disabledValues.Remove(102);
                    disabledValues.Remove(94);
                    disabledValues.Remove(95);
                    disabledValues.Remove(96);
                    disabledValues.Remove(97);
                    disabledValues.Remove(98);
                    disabledValues.Remove(99);
                    disabledValues.Remove(167);
                    // A new list is assigned rather than filling the one that was just cleared.
                    FifthCombo.DisabledValues = disabledValues;
                }
            }
            // Relayout runs after all show and hide calls so spacing is computed once for the
            // final visibility.
            Builder.Relayout();
        }
    }

    /// <summary>
    /// Builds a page with two parallel channel groups, each with a switch, inputs, a calibration
    /// button and a table, plus a third group with two anchor inputs and their sync buttons.
    /// </summary>
    private sealed class ChannelSetupBuilder
    {
        /// <summary>
        /// Panel that the layout fills. The two sync buttons are also added straight into its
        /// Controls.
        /// </summary>
        public DataPanel Host;

        /// <summary>
        /// Form that supplies SettingsHandler, RealtimeData and CopyPageItems to the builder and
        /// the button handlers.
        /// </summary>
        public SettingsForm2 Owner;

        /// <summary>
        /// Event handler that creates all controls, binds each one to a SettingsHandler entry, and
        /// wires the visibility updates. The DialogState fields must be set before the handlers are
        /// subscribed, because those handlers read the fields.
        /// </summary>
        internal void BuildLayout(object sender, EventArgs e)
        {
            // DialogState outlives this method. Its Builder and Switch fields are what
            // UpdateVisibility, PositionControls and the switch change handlers work on later.
            DialogState state = new DialogState();
            state.Context = this;
            state.Builder = new SettingsLayout(Host);
            state.Builder.AddGroup(StringLookup.GetString(-766300958), false, false);
            state.SwitchB = new SettingComboBox2();
            state.SwitchB.AddItem(StringLookup.GetString(-766300711), 0, (ParameterSlot)null);
            state.SwitchB.AddItem(StringLookup.GetString(-766402944), 255, (ParameterSlot)null);
            state.SwitchB.AddItem(StringLookup.GetString(-766402903), 254, (ParameterSlot)null);
            // The combo is passed by ref, so CopyPageItems may put a different instance into the
            // field. Binding and layout come afterwards and use whatever instance the field then
            // holds.
            Owner.CopyPageItems(ref state.SwitchB);
            state.SwitchB.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766099302)]);
            state.Builder.AddOneLineControl(state.SwitchB, StringLookup.GetString(-766402893), string.Empty);
            // Declared here but assigned only after all controls exist, just before the
            // subscriptions.
            EventHandler updateVisibility;
            // Twelve items with values 0 to 11. The second channel builds the same list at 178.
            SettingComboBox2 firstChannelCombo = new SettingComboBox2();
            firstChannelCombo.AddItem(StringLookup.GetString(-766051732), 0, (ParameterSlot)null);
            firstChannelCombo.AddItem(StringLookup.GetString(-766051829), 1, (ParameterSlot)null);
            firstChannelCombo.AddItem(StringLookup.GetString(-766051798), 2, (ParameterSlot)null);
            firstChannelCombo.AddItem(StringLookup.GetString(-766051639), 3, (ParameterSlot)null);
            firstChannelCombo.AddItem(StringLookup.GetString(-766051608), 4, (ParameterSlot)null);
            firstChannelCombo.AddItem(StringLookup.GetString(-766051593), 5, (ParameterSlot)null);
            firstChannelCombo.AddItem(StringLookup.GetString(-766051690), 6, (ParameterSlot)null);
            firstChannelCombo.AddItem(StringLookup.GetString(-766051659), 7, (ParameterSlot)null);
            firstChannelCombo.AddItem(StringLookup.GetString(-766402727), 8, (ParameterSlot)null);
            firstChannelCombo.AddItem(StringLookup.GetString(-766402731), 9, (ParameterSlot)null);
            firstChannelCombo.AddItem(StringLookup.GetString(-766402718), 10, (ParameterSlot)null);
            firstChannelCombo.AddItem(StringLookup.GetString(-766402689), 11, (ParameterSlot)null);
            firstChannelCombo.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766402804)]);
            // The trailing number tags the row. The second channel uses matching tags (21 vs 11,
            // 20 vs 3, 200 vs 201, 401/402 vs 301/302, 600 vs 601, 2 vs 1), so any code that shows
            // or hides rows by tag has to treat both sets alike.
            state.Builder.CreateOneLineControl(firstChannelCombo, StringLookup.GetString(-766402796), string.Empty, 11);
            state.SwitchE = new SettingComboBox2();
            state.SwitchE.AddItem(StringLookup.GetString(-766402757), 0, (ParameterSlot)null);
            state.SwitchE.AddItem(StringLookup.GetString(-766402604), 1, (ParameterSlot)null);
            state.SwitchE.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766402673)]);
            state.Builder.CreateOneLineControl(state.SwitchE, StringLookup.GetString(-766248124), string.Empty, 301);
            EcuSettingInput firstValueInput = new EcuSettingInput();
            firstValueInput.Bind(Owner.SettingsHandler[StringLookup.GetString(-766402643)]);
            state.Builder.CreateOneLineControl(firstValueInput, StringLookup.GetString(-766484403), StringLookup.GetString(-766429334), 302);
            // Three choices, 0, 1 and 2. The three inputs that follow share tag 201.
            state.SwitchC = new SettingComboBox2();
            state.SwitchC.AddItem(StringLookup.GetString(-766160180), 0, (ParameterSlot)null);
            state.SwitchC.AddItem(StringLookup.GetString(-766309050), 1, (ParameterSlot)null);
            state.SwitchC.AddItem(StringLookup.GetString(-766484372), 2, (ParameterSlot)null);
            state.SwitchC.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766484467)]);
            state.Builder.CreateOneLineControl(state.SwitchC, StringLookup.GetString(-766484458), string.Empty, 3);
            EcuSettingInput firstInputA = new EcuSettingInput();
            firstInputA.Bind(Owner.SettingsHandler[StringLookup.GetString(-766484276)]);
            state.Builder.CreateOneLineControl(firstInputA, StringLookup.GetString(-766484241), string.Empty, 201);
            EcuSettingInput firstInputB = new EcuSettingInput();
            firstInputB.Bind(Owner.SettingsHandler[StringLookup.GetString(-766484343)]);
            state.Builder.CreateOneLineControl(firstInputB, StringLookup.GetString(-766484308), string.Empty, 201);
            EcuSettingInput firstInputC = new EcuSettingInput();
            firstInputC.Bind(Owner.SettingsHandler[StringLookup.GetString(-766484298)]);
            state.Builder.CreateOneLineControl(firstInputC, StringLookup.GetString(-766484120), string.Empty, 201);
            // The button is sized by hand to 160 by 22 and opens the calibration dialog through
            // OnMapFirstClick.
            AutoSizeButton firstMapButton = new AutoSizeButton();
            firstMapButton.BackColor = System.Drawing.Color.Transparent;
            firstMapButton.Text = StringLookup.GetString(-766484107);
            firstMapButton.Width = 160;
            firstMapButton.Height = 22;
            state.Builder.CreateOneLineControl(firstMapButton, StringLookup.GetString(-766484196), string.Empty, 1);
            firstMapButton.Click += OnMapFirstClick;
            // The primary and secondary settings here use the same keys that OnMapFirstClick
            // writes. After that handler sends its loaded events, this table shows the new
            // calibration.
            EcuSettingPanel firstPanel = new EcuSettingPanel();
            firstPanel.SetSecondarySetting(Owner.SettingsHandler[StringLookup.GetString(-766484167)]);
            firstPanel.SetPrimarySetting(Owner.SettingsHandler[StringLookup.GetString(-766484004)]);
            // The realtime entry passes its uui() result to SetValueIndex, so the table is tied to
            // a live reading. SetShowMarkers(true) is set on the next line.
            firstPanel.SetValueIndex(Owner.RealtimeData[StringLookup.GetString(-766483974)].uui());
            firstPanel.SetShowMarkers(true);
            firstPanel.realtimeHandler = Owner.RealtimeData;
            // Receives the builder before AddTableControl places the panel.
            firstPanel.SetDisplayOptions(state.Builder);
            firstPanel.settingsHandler = Owner.SettingsHandler;
            state.Builder.AddTableControl(firstPanel, StringLookup.GetString(-766484096), StringLookup.GetString(-766089198), StringLookup.GetString(-766484061), 1);
            EcuSettingInput firstExtraInput = new EcuSettingInput();
            firstExtraInput.Bind(Owner.SettingsHandler[StringLookup.GetString(-766483894)]);
            state.Builder.CreateOneLineControl(firstExtraInput, StringLookup.GetString(-766483887), StringLookup.GetString(-766119699), 601);
            // The second channel group repeats the first with its own setting keys and tags. Only
            // the middle item label of SwitchA differs from SwitchB.
            state.Builder.AddGroup(StringLookup.GetString(-766301028), false, false);
            state.SwitchA = new SettingComboBox2();
            state.SwitchA.AddItem(StringLookup.GetString(-766300711), 0, (ParameterSlot)null);
            state.SwitchA.AddItem(StringLookup.GetString(-766483870), 255, (ParameterSlot)null);
            state.SwitchA.AddItem(StringLookup.GetString(-766402903), 254, (ParameterSlot)null);
            Owner.CopyPageItems(ref state.SwitchA);
            state.SwitchA.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766099213)]);
            state.Builder.AddOneLineControl(state.SwitchA, StringLookup.GetString(-766483957), string.Empty);
            state.SwitchF = new SettingComboBox2();
            state.SwitchF.AddItem(StringLookup.GetString(-766402757), 0, (ParameterSlot)null);
            state.SwitchF.AddItem(StringLookup.GetString(-766402604), 1, (ParameterSlot)null);
            state.SwitchF.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766483951)]);
            state.Builder.CreateOneLineControl(state.SwitchF, StringLookup.GetString(-766248124), string.Empty, 401);
            EcuSettingInput secondValueInput = new EcuSettingInput();
            secondValueInput.Bind(Owner.SettingsHandler[StringLookup.GetString(-766483905)]);
            state.Builder.CreateOneLineControl(secondValueInput, StringLookup.GetString(-766484403), StringLookup.GetString(-766429334), 402);
            state.SwitchD = new SettingComboBox2();
            state.SwitchD.AddItem(StringLookup.GetString(-766160180), 0, (ParameterSlot)null);
            state.SwitchD.AddItem(StringLookup.GetString(-766309050), 1, (ParameterSlot)null);
            state.SwitchD.AddItem(StringLookup.GetString(-766484372), 2, (ParameterSlot)null);
            state.SwitchD.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766483745)]);
            state.Builder.CreateOneLineControl(state.SwitchD, StringLookup.GetString(-766483720), string.Empty, 20);
            EcuSettingInput secondInputA = new EcuSettingInput();
            secondInputA.Bind(Owner.SettingsHandler[StringLookup.GetString(-766483811)]);
            state.Builder.CreateOneLineControl(secondInputA, StringLookup.GetString(-766484241), string.Empty, 200);
            EcuSettingInput secondInputB = new EcuSettingInput();
            secondInputB.Bind(Owner.SettingsHandler[StringLookup.GetString(-766483792)]);
            state.Builder.CreateOneLineControl(secondInputB, StringLookup.GetString(-766484308), string.Empty, 200);
            EcuSettingInput secondInputC = new EcuSettingInput();
            secondInputC.Bind(Owner.SettingsHandler[StringLookup.GetString(-766483629)]);
            state.Builder.CreateOneLineControl(secondInputC, StringLookup.GetString(-766484120), string.Empty, 200);
            SettingComboBox2 secondChannelCombo = new SettingComboBox2();
            secondChannelCombo.AddItem(StringLookup.GetString(-766051732), 0, (ParameterSlot)null);
            secondChannelCombo.AddItem(StringLookup.GetString(-766051829), 1, (ParameterSlot)null);
            secondChannelCombo.AddItem(StringLookup.GetString(-766051798), 2, (ParameterSlot)null);
            secondChannelCombo.AddItem(StringLookup.GetString(-766051639), 3, (ParameterSlot)null);
            secondChannelCombo.AddItem(StringLookup.GetString(-766051608), 4, (ParameterSlot)null);
            secondChannelCombo.AddItem(StringLookup.GetString(-766051593), 5, (ParameterSlot)null);
            secondChannelCombo.AddItem(StringLookup.GetString(-766051690), 6, (ParameterSlot)null);
            secondChannelCombo.AddItem(StringLookup.GetString(-766051659), 7, (ParameterSlot)null);
            secondChannelCombo.AddItem(StringLookup.GetString(-766402727), 8, (ParameterSlot)null);
            secondChannelCombo.AddItem(StringLookup.GetString(-766402731), 9, (ParameterSlot)null);
            secondChannelCombo.AddItem(StringLookup.GetString(-766402718), 10, (ParameterSlot)null);
            secondChannelCombo.AddItem(StringLookup.GetString(-766402689), 11, (ParameterSlot)null);
            secondChannelCombo.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766483595)]);
            state.Builder.CreateOneLineControl(secondChannelCombo, StringLookup.GetString(-766483683), string.Empty, 21);
            AutoSizeButton secondMapButton = new AutoSizeButton();
            secondMapButton.BackColor = System.Drawing.Color.Transparent;
            secondMapButton.Text = StringLookup.GetString(-766484107);
            secondMapButton.Width = 160;
            secondMapButton.Height = 22;
            state.Builder.CreateOneLineControl(secondMapButton, StringLookup.GetString(-766484196), string.Empty, 2);
            secondMapButton.Click += OnMapSecondClick;
            // Uses the keys written by OnMapSecondClick, mirroring firstPanel.
            EcuSettingPanel secondPanel = new EcuSettingPanel();
            secondPanel.SetSecondarySetting(Owner.SettingsHandler[StringLookup.GetString(-766483676)]);
            secondPanel.SetPrimarySetting(Owner.SettingsHandler[StringLookup.GetString(-766483513)]);
            secondPanel.SetValueIndex(Owner.RealtimeData[StringLookup.GetString(-766319913)].uui());
            secondPanel.SetShowMarkers(true);
            secondPanel.realtimeHandler = Owner.RealtimeData;
            secondPanel.SetDisplayOptions(state.Builder);
            secondPanel.settingsHandler = Owner.SettingsHandler;
            state.Builder.AddTableControl(secondPanel, StringLookup.GetString(-766483483), StringLookup.GetString(-766089198), StringLookup.GetString(-766484061), 2);
            EcuSettingInput secondExtraInput = new EcuSettingInput();
            secondExtraInput.Bind(Owner.SettingsHandler[StringLookup.GetString(-766483560)]);
            state.Builder.CreateOneLineControl(secondExtraInput, StringLookup.GetString(-766483537), StringLookup.GetString(-766119699), 600);
            // This group's switch is bound to the same setting key that
            // SettingsActionHandler.IsFlagSupported compares with 1.
            state.Builder.AddGroup(StringLookup.GetString(-766301005), false, false);
            state.VisibilitySwitch = new SettingComboBox2();
            state.VisibilitySwitch.AddItem(StringLookup.GetString(-766300903), 0, (ParameterSlot)null);
            state.VisibilitySwitch.AddItem(StringLookup.GetString(-766300830), 1, (ParameterSlot)null);
            state.VisibilitySwitch.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766099295)]);
            state.Builder.AddOneLineControl(state.VisibilitySwitch, StringLookup.GetString(-766483536), string.Empty);
            // Bound to the setting that SyncFirstChannel overwrites. BottomAnchor below is bound
            // to the one that SyncSecondChannel overwrites.
            state.TopAnchor = new EcuSettingInput();
            state.TopAnchor.Bind(Owner.SettingsHandler[StringLookup.GetString(-766483386)]);
            state.Builder.CreateOneLineControl(state.TopAnchor, StringLookup.GetString(-766483345), StringLookup.GetString(-766205634), 1111);
            state.BottomAnchor = new EcuSettingInput();
            state.BottomAnchor.Bind(Owner.SettingsHandler[StringLookup.GetString(-766483448)]);
            state.Builder.CreateOneLineControl(state.BottomAnchor, StringLookup.GetString(-766483425), StringLookup.GetString(-766205634), 1111);
            SettingCheckBox syncCheckBox = new SettingCheckBox();
            syncCheckBox.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766483418)]);
            state.Builder.CreateOneLineControl(syncCheckBox, StringLookup.GetString(-766483253), string.Empty, 1111);
            // Added straight to Host instead of through the builder, so the layout gives it no
            // row. PositionControls, hooked to the builder's change notification below, is the
            // handler that runs when the layout changes.
            state.TopControl = new AutoSizeButton();
            state.TopControl.BackColor = System.Drawing.Color.Transparent;
            state.TopControl.Text = StringLookup.GetString(-766428978);
            state.TopControl.Width = 140;
            state.TopControl.Height = 22;
            Host.Controls.Add(state.TopControl);
            state.BottomControl = new AutoSizeButton();
            state.BottomControl.BackColor = System.Drawing.Color.Transparent;
            state.BottomControl.Text = StringLookup.GetString(-766428978);
            state.BottomControl.Width = 140;
            state.BottomControl.Height = 22;
            Host.Controls.Add(state.BottomControl);
            state.TopControl.Click += SyncFirstChannel;
            state.BottomControl.Click += SyncSecondChannel;
            // Runs whenever the builder reports a change, which keeps the free-standing buttons in
            // step with the layout.
            state.Builder.AddChangedHandler(state.PositionControls);
            state.SwitchA.AddValueChanged(state.OnFirstSwitchChanged);
            state.SwitchB.AddValueChanged(state.OnSecondSwitchChanged);
            // One delegate is shared by all seven switches and by LoadingCompleted. A committed
            // selection or a reloaded value on any switch re-runs the same visibility check.
            updateVisibility = state.UpdateVisibility;
            state.SwitchA.AddSelectionCommitted(updateVisibility);
            // Subscribing to SettingLoaded also covers values that change without the user, such
            // as a load from the ECU or a SendLoadedEvent call.
            state.SwitchA.GetSetting().SettingLoaded += updateVisibility;
            state.SwitchB.AddSelectionCommitted(updateVisibility);
            state.SwitchB.GetSetting().SettingLoaded += updateVisibility;
            state.VisibilitySwitch.AddSelectionCommitted(updateVisibility);
            state.VisibilitySwitch.GetSetting().SettingLoaded += updateVisibility;
            state.SwitchD.AddSelectionCommitted(updateVisibility);
            state.SwitchD.GetSetting().SettingLoaded += updateVisibility;
            state.SwitchC.AddSelectionCommitted(updateVisibility);
            state.SwitchC.GetSetting().SettingLoaded += updateVisibility;
            state.SwitchE.AddSelectionCommitted(updateVisibility);
            state.SwitchE.GetSetting().SettingLoaded += updateVisibility;
            state.SwitchF.AddSelectionCommitted(updateVisibility);
            state.SwitchF.GetSetting().SettingLoaded += updateVisibility;
            // Gives a single refresh once a bulk settings load ends.
            Owner.SettingsHandler.LoadingCompleted += updateVisibility;
            state.Builder.Relayout();
            // The first call is made by hand with Owner as sender, so the page opens in a state
            // that matches the current values.
            updateVisibility(Owner, EventArgs.Empty);
        }

        /// <summary>
        /// Opens the calibration dialog with a shadow. On OK it writes 18 points into the two
        /// tables bound to firstPanel; on any other result nothing is changed. The dialog's
        /// Temperatures and Resistances must hold at least 18 entries each.
        /// </summary>
        internal void OnMapFirstClick(object sender, EventArgs e)
        {
            ThermistorCalibrationForm dialog = new ThermistorCalibrationForm();
            if (DialogShadowHelper.ShowShadowedDialog(dialog, null, 15, 0.5, 2, default(System.Drawing.Color?), true) == DialogResult.OK)
            {
                for (int i = 0; i < 18; i++)
                {
                    // For each index i, the dialog temperature is passed with i to qpt on the
                    // secondary list.
                    Owner.SettingsHandler[StringLookup.GetString(-766484167)].GetList().qpt(i, dialog.Temperatures[i]);
                    // The resistance at the same index goes through
                    // AppUtilities.ConvertSensorValueToTemperature before it reaches the primary
                    // list.
                    Owner.SettingsHandler[StringLookup.GetString(-766484004)].GetList().qpt(i, AppUtilities.ConvertSensorValueToTemperature(dialog.Resistances[i]));
                }
                // Loaded events are sent once after the loop, so listeners redraw once with the
                // full table rather than 18 times.
                Owner.SettingsHandler[StringLookup.GetString(-766484167)].SendLoadedEvent();
                Owner.SettingsHandler[StringLookup.GetString(-766484004)].SendLoadedEvent();
            }
        }

        /// <summary>
        /// Same flow as OnMapFirstClick, but it writes the pair of settings shown by secondPanel.
        /// </summary>
        internal void OnMapSecondClick(object sender, EventArgs e)
        {
            ThermistorCalibrationForm dialog = new ThermistorCalibrationForm();
            if (DialogShadowHelper.ShowShadowedDialog(dialog, null, 15, 0.5, 2, default(System.Drawing.Color?), true) == DialogResult.OK)
            {
                for (int i = 0; i < 18; i++)
                {
                    Owner.SettingsHandler[StringLookup.GetString(-766483676)].GetList().qpt(i, dialog.Temperatures[i]);
                    Owner.SettingsHandler[StringLookup.GetString(-766483513)].GetList().qpt(i, AppUtilities.ConvertSensorValueToTemperature(dialog.Resistances[i]));
                }
                Owner.SettingsHandler[StringLookup.GetString(-766483676)].SendLoadedEvent();
                Owner.SettingsHandler[StringLookup.GetString(-766483513)].SendLoadedEvent();
            }
        }

        /// <summary>
        /// Captures the current realtime value into the top anchor setting. SendLoadedEvent then
        /// lets the bound TopAnchor input show it. The method then compares the two anchors: for
        /// example, 12.3 and 12.6 differ by 0.3, which is below 0.5, so a message is shown; 12.0
        /// and 12.5 differ by exactly 0.5, so no message is shown.
        /// </summary>
        internal void SyncFirstChannel(object sender, EventArgs e)
        {
            ECUSetting anchor = Owner.SettingsHandler[StringLookup.GetString(-766483386)];
            // Both sync handlers read the same realtime key through usx(). Only the setting they
            // write differs.
            anchor.ValueDouble = Owner.RealtimeData[StringLookup.GetString(-766212274)].usx();
            Owner.SettingsHandler[StringLookup.GetString(-766483386)].SendLoadedEvent();
            if (Math.Abs(Owner.SettingsHandler[StringLookup.GetString(-766483386)].ValueDouble - Owner.SettingsHandler[StringLookup.GetString(-766483448)].ValueDouble) < 0.5)
                MessageBoxHelper.ShowMessage(StringLookup.GetString(-766483241), string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Asterisk, string.Empty, string.Empty, string.Empty, null, null, null);
        }

        /// <summary>
        /// Mirror of SyncFirstChannel that writes the bottom anchor and runs the same less-than-0.5
        /// check.
        /// </summary>
        internal void SyncSecondChannel(object sender, EventArgs e)
        {
            ECUSetting anchor = Owner.SettingsHandler[StringLookup.GetString(-766483448)];
            anchor.ValueDouble = Owner.RealtimeData[StringLookup.GetString(-766212274)].usx();
            Owner.SettingsHandler[StringLookup.GetString(-766483448)].SendLoadedEvent();
            if (Math.Abs(Owner.SettingsHandler[StringLookup.GetString(-766483386)].ValueDouble - Owner.SettingsHandler[StringLookup.GetString(-766483448)].ValueDouble) < 0.5)
                MessageBoxHelper.ShowMessage(StringLookup.GetString(-766483241), string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Asterisk, string.Empty, string.Empty, string.Empty, null, null, null);
        }
    }

    /// <summary>
    /// Shows group 1001 on Page only for three values of the bound combo.
    /// </summary>
    private sealed class ParameterVisibilityHandler
    {
        public SettingsLayout Page;

        public SettingComboBox2 Setting;

        public BuildPanelHandler Host;

        /// <summary>
        /// Hides 1001, then shows it again only when the combo value is 141, 142 or 115. These
        /// three values are among the items that ScatterPageBuilder adds to its combo.
        /// </summary>
        internal void UpdateVisibility(object sender, EventArgs e)
        {
            // Skips the work during a settings load, leaving the layout unchanged until the next
            // call.
            if (Host.Form.SettingsHandler.IsLoading)
                return;
            Page.HideGroup(1001);
            if (Setting.GetSetting().ValueIntNoScaleNativeUnit == 141
                || Setting.GetSetting().ValueIntNoScaleNativeUnit == 142
                || Setting.GetSetting().ValueIntNoScaleNativeUnit == 115)
                Page.ShowGroup(1001);
            Page.Relayout();
        }
    }

    /// <summary>
    /// Builds one page for channel number Index: a header combo, then eight numbered subgroups,
    /// each with a three-choice combo and a setting editor.
    /// </summary>
    private sealed class FormContext3
    {
        public DataPanel Host;

        public int Index;

        public SettingsForm2 Owner;

        internal void BuildItems(object sender, EventArgs e)
        {
            ChannelState3 state = new ChannelState3();
            state.Context = this;
            state.Panel = new SettingsLayout(Host);
            // The group title is a looked-up prefix followed by Index written as decimal text.
            state.Panel.AddGroup(string.Concat(StringLookup.GetString(-766364296), Index.ToString()), false, false);
            state.Row = new SettingComboBox2();
            state.Row.AddItem(StringLookup.GetString(-766160180), 0, (ParameterSlot)null);
            state.Row.AddItem(StringLookup.GetString(-766299448), 1, (ParameterSlot)null);
            // The setting key is built by concatenation as prefix + Index + suffix, so each Index
            // value binds to its own setting.
            state.Row.BindSetting(Owner.SettingsHandler[string.Concat(StringLookup.GetString(-766364405), Index.ToString(), StringLookup.GetString(-766299450))]);
            state.Panel.AddOneLineControl(state.Row, StringLookup.GetString(-766300574), string.Empty);
            // Collects the eight combos so they can all be subscribed in one loop below.
            state.Rows = new List<SettingComboBox2>();
            EventHandler updateIndicators;
            // For i = 3 and Index = 2, the combo key is prefix + "2" + middle part + "3" + suffix,
            // and the rows are tagged 40 (i*10+10) and 41 (i*10+11).
            for (int i = 0; i < 8; ++i)
            {
                state.Panel.AddGroup(string.Concat(StringLookup.GetString(-766364389), i.ToString()), false, false);
                SettingComboBox2 combo = new SettingComboBox2();
                combo.AddItem(StringLookup.GetString(-766364394), 0, (ParameterSlot)null);
                combo.AddItem(StringLookup.GetString(-766364379), 1, (ParameterSlot)null);
                combo.AddItem(StringLookup.GetString(-766364364), 2, (ParameterSlot)null);
                combo.BindSetting(Owner.SettingsHandler[string.Concat(StringLookup.GetString(-766364405), Index.ToString(), StringLookup.GetString(-766364199), i.ToString(), StringLookup.GetString(-766299450))]);
                state.Panel.CreateOneLineControl(combo, StringLookup.GetString(-766364203), string.Empty, i * 10 + 10);
                state.Rows.Add(combo);
                // The editor key is the combo key without the final suffix, so each combo and its
                // editor share one base name.
                Owner.AddSettingEditor(state.Panel, StringLookup.GetString(-766364187), string.Concat(StringLookup.GetString(-766364405), Index.ToString(), StringLookup.GetString(-766364199), i.ToString()), i * 10 + 11, ECUSetting.ControllerId.MAINECU, false);
            }
            // One delegate listens to the header combo, all eight row combos and LoadingCompleted,
            // and is then called once with Owner as sender.
            updateIndicators = state.UpdateIndicators;
            state.Row.GetSetting().SettingLoaded += updateIndicators;
            state.Row.AddSelectionCommitted(updateIndicators);
            foreach (SettingComboBox2 rowCombo in state.Rows)
            {
                rowCombo.GetSetting().SettingLoaded += updateIndicators;
                rowCombo.AddSelectionCommitted(updateIndicators);
            }
            Owner.SettingsHandler.LoadingCompleted += updateIndicators;
            updateIndicators(Owner, EventArgs.Empty);
        }
    }

    /// <summary>
    /// Holds the values that its handlers pass back to Owner: Name, Label, Id, Kind, Unit and the
    /// Minimum–Maximum range.
    /// </summary>
    private sealed class SettingsActionHandler
    {
        public SettingsForm2 Owner;

        public DataPanel Page;

        public string Name;

        public string Label;

        public int Id;

        public ActuatorTable.OperandKind Kind;

        public string Unit;

        public int Minimum;

        public int Maximum;

        /// <summary>
        /// Returns true only when Enum.HasFlag finds every bit of the current ECUType inside
        /// GEN1_ANY and the setting behind the looked-up key equals 1. HasFlag also returns true
        /// when ECUType has no bits set.
        /// </summary>
        internal bool IsFlagSupported(ECUSetting setting)
        {
            Enum supportedTypes = ECUSettingsHandler.ECUTypes.GEN1_ANY;
            if (!supportedTypes.HasFlag(Owner.SettingsHandler.ECUType))
                return false;
            return Owner.SettingsHandler[StringLookup.GetString(-766099295)].ValueIntNoScaleNativeUnit == 1;
        }

        /// <summary>
        /// Renames Page to the text that Owner.BuildValueText builds from Name, Label and Id.
        /// </summary>
        internal void SaveValue(object sender, EventArgs e)
        {
            Page.Rename(Owner.BuildValueText(Name, Label, Id));
        }

        /// <summary>
        /// Creates a new SettingsLayout on Page, lets Owner.iks add controls from the stored
        /// fields, and then lays them out. A null is passed between Unit and Minimum.
        /// </summary>
        internal void ExportSettings(object sender, EventArgs e)
        {
            SettingsLayout layout = new SettingsLayout(Page);
            Owner.iks(layout, Page, Id, Kind, Label, Unit, null, Minimum, Maximum);
            layout.Relayout();
        }
    }

    /// <summary>
    /// Re-lays out Page on each event, except while a settings load is still running.
    /// </summary>
    private sealed class PageRefreshHandler
    {
        public SettingsLayout Page;

        public BuildChannelGridHandler Host;

        internal void RefreshPage(object sender, EventArgs e)
        {
            if (Host.Form.SettingsHandler.IsLoading)
                return;
            Page.Relayout();
        }
    }

    /// <summary>
    /// Controls four groups from three combos. With mode 0, all four stay hidden. With mode 1,
    /// option 0 and type 2, groups 1 and 11 are shown.
    /// </summary>
    private sealed class ModeOptionsHandler
    {
        public SettingsLayout Page;

        public SettingComboBox2 ModeSetting;

        public SettingComboBox2 OptionSetting;

        public SettingComboBox2 TypeSetting;

        public SettingsPageHost Host;

        /// <summary>
        /// Hides groups 1, 11, 12 and 101 first. Then, only when ModeSetting is non-zero, it shows
        /// 1, shows 101 when OptionSetting is non-zero, and shows exactly one of 12 (type 1) or 11
        /// (any other type).
        /// </summary>
        internal void UpdateModeOptions(object sender, EventArgs e)
        {
            if (Host.owner.SettingsHandler.IsLoading)
                return;
            Page.HideGroup(1);
            Page.HideGroup(11);
            Page.HideGroup(12);
            Page.HideGroup(101);
            if (ModeSetting.GetSetting().ValueIntNoScaleNativeUnit != 0)
            {
                Page.ShowGroup(1);
                if (OptionSetting.GetSetting().ValueIntNoScaleNativeUnit != 0)
                    Page.ShowGroup(101);
                if (TypeSetting.GetSetting().ValueIntNoScaleNativeUnit == 1)
                    Page.ShowGroup(12);
                else
                    Page.ShowGroup(11);
            }
            Page.Relayout();
        }
    }

    /// <summary>
    /// Wraps one ChannelKey so that IsSelected can be handed to code that expects a predicate.
    /// </summary>
    private sealed class ByteCommandWrapper
    {
        public AppUtilities.ChannelKey Selected;

        internal bool IsSelected(AppUtilities.ChannelKey key)
        {
            // Compares with ==, so the result depends on the equality defined for ChannelKey.
            return key == Selected;
        }
    }

    /// <summary>
    /// Builds a page with a name box, a combo of ten values and two tables. The second table is
    /// tagged 1001.
    /// </summary>
    private sealed class ScatterPageBuilder
    {
        public DataPanel Page;

        public SettingsForm2 Owner;

        /// <summary>
        /// Renames Page with the label that Owner builds from BuildLabelSeriesA(2).
        /// </summary>
        internal void RefreshFromOwner(object sender, EventArgs e)
        {
            Page.Rename(Owner.BuildLabelSeriesA(2));
        }

        /// <summary>
        /// The ChartContext holds the builder and combo so that OnIgnitionChanged can act on them
        /// after this method returns.
        /// </summary>
        internal void BuildScatterPage(object sender, EventArgs e)
        {
            ChartContext state = new ChartContext();
            state.Owner = this;
            state.Builder = new SettingsLayout(Page);
            state.Builder.AddGroup(StringLookup.GetString(-766362214), false, false);
            EventHandler ignitionChanged;
            SettingTextBox nameBox = new SettingTextBox();
            nameBox.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766362205)]);
            state.Builder.AddOneLineControl(nameBox, StringLookup.GetString(-766071907), string.Empty);
            state.Setting = new SettingComboBox2();
            // Item values are not in numeric order (0, 111, 113, 141, 122, 112, 114, 142, 121,
            // 115). The bound setting stores the number, not the list position.
            state.Setting.AddItem(StringLookup.GetString(-766362986), 0, (ParameterSlot)null);
            state.Setting.AddItem(StringLookup.GetString(-766362952), 111, (ParameterSlot)null);
            state.Setting.AddItem(StringLookup.GetString(-766362809), 113, (ParameterSlot)null);
            state.Setting.AddItem(StringLookup.GetString(-766362872), 141, (ParameterSlot)null);
            state.Setting.AddItem(StringLookup.GetString(-766362821), 122, (ParameterSlot)null);
            state.Setting.AddItem(StringLookup.GetString(-766362681), 112, (ParameterSlot)null);
            state.Setting.AddItem(StringLookup.GetString(-766362629), 114, (ParameterSlot)null);
            state.Setting.AddItem(StringLookup.GetString(-766362719), 142, (ParameterSlot)null);
            state.Setting.AddItem(StringLookup.GetString(-766362519), 121, (ParameterSlot)null);
            state.Setting.AddItem(StringLookup.GetString(-766362045), 115, (ParameterSlot)null);
            state.Setting.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766362110)]);
            state.Builder.CreateOneLineControl(state.Setting, StringLookup.GetString(-766362080), string.Empty, 10);
            // Owner creates each table control from a setting key and the builder before
            // AddTableControl adds it to the layout.
            SettingsDisplayControl firstTable = Owner.CreateSettingBinding(StringLookup.GetString(-766092109), state.Builder);
            state.Builder.AddTableControl(firstTable, StringLookup.GetString(-766362214), StringLookup.GetString(-766362363), StringLookup.GetString(-766098938), StringLookup.GetString(-766098914), 10);
            state.Builder.AddGroup(StringLookup.GetString(-766362326), false, false);
            SettingsDisplayControl secondTable = Owner.CreateSettingBinding(StringLookup.GetString(-766361907), state.Builder);
            state.Builder.AddTableControl(secondTable, StringLookup.GetString(-766361876), StringLookup.GetString(-766362118), StringLookup.GetString(-766098938), StringLookup.GetString(-766098914), 1001);
            // OnIgnitionChanged runs when the combo's setting is loaded, when a selection is
            // committed and when a bulk load ends. It is then called once so the page opens
            // matching the current value.
            ignitionChanged = state.OnIgnitionChanged;
            state.Setting.GetSetting().SettingLoaded += ignitionChanged;
            state.Setting.AddSelectionCommitted(ignitionChanged);
            Owner.SettingsHandler.LoadingCompleted += ignitionChanged;
            ignitionChanged(Owner, EventArgs.Empty);
        }
    }

    private sealed partial class PageContext2
    {
        /// <summary>
        /// Panel this context belongs to.
        /// </summary>
        public DataPanel Page;

        /// <summary>
        /// Form that supplies the settings and helpers used with this page.
        /// </summary>
        public SettingsForm2 Owner;
    }
}
