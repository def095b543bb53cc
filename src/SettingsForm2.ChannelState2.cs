/*
 * Nested helper classes of the settings form build setting layouts on host panels and keep parts
 * of those layouts visible or hidden to match current setting values. The builders (BuildLayout,
 * BuildSettingsLabels, BuildPanel) create a SettingsLayout, add groups of combo boxes, inputs and
 * tables bound to entries of the owner's SettingsHandler, then attach one EventHandler to load,
 * commit or change events plus LoadingCompleted and call it once so the first view is already
 * consistent. The updaters (UpdateLabels, UpdateStatus, UpdateFlags, UpdateOutputs) hide a fixed
 * set of numbered groups, show a subset chosen from setting values, and finish with Relayout. Each
 * updater and RefreshLabels returns at once while SettingsHandler.IsLoading is true, so it has to
 * run again after loading to show the loaded values.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using FenleLin.ECUCom;

public sealed partial class SettingsForm2 : Form
{
    private sealed partial class ChannelState2
    {
        /// <summary>
        /// Chooses how many of ten rows to show and which caption each gets from one setting's raw
        /// value, compared against LookupTables.SignalIds in an if/else chain. Then for every row
        /// it hides groups 200+i, 11000+i and 12000+i, and shows them again by row count, channel
        /// value and a second per-row setting. The else-if order matters only in that the first
        /// match wins; each branch tests a separate set of ids.
        /// </summary>
        internal void UpdateLabels(object e, EventArgs p)
        {
            // Reading values during a load would act on a half-filled settings set, so the method
            // does nothing until it is called again after loading.
            if (Owner.Owner.SettingsHandler.IsLoading)
            {
                return;
            }
            // If no branch matches, count stays 10 and texts stays all null, so all ten rows are
            // shown with null captions.
            int count = 10;
            string[] texts = new string[10];
            // The same setting is looked up again in every condition. Several ids share one
            // caption list: Id4, Id18 and Id17 give two rows; Id1, Id40, Id53 and Id23 give the
            // same two; Id24 and Id46 give the same seven.
            if (Owner.Owner.SettingsHandler[StringLookup.GetString(-766120687)].ValueIntNoScaleNativeUnit == LookupTables.SignalIds.Id4 || Owner.Owner.SettingsHandler[StringLookup.GetString(-766120687)].ValueIntNoScaleNativeUnit == LookupTables.SignalIds.Id18 || Owner.Owner.SettingsHandler[StringLookup.GetString(-766120687)].ValueIntNoScaleNativeUnit == LookupTables.SignalIds.Id17)
            {
                // count must equal the number of texts entries filled in the branch, because the
                // loop below copies texts[0..count-1] into Labels.
                count = 2;
                texts[0] = StringLookup.GetString(-766354353);
                texts[1] = StringLookup.GetString(-766354345);
            }
            else if (Owner.Owner.SettingsHandler[StringLookup.GetString(-766120687)].ValueIntNoScaleNativeUnit == LookupTables.SignalIds.Id3 || Owner.Owner.SettingsHandler[StringLookup.GetString(-766120687)].ValueIntNoScaleNativeUnit == LookupTables.SignalIds.Id26)
            {
                count = 5;
                texts[0] = StringLookup.GetString(-766354353);
                texts[1] = StringLookup.GetString(-766354312);
                texts[2] = StringLookup.GetString(-766354318);
                texts[3] = StringLookup.GetString(-766354427);
                texts[4] = StringLookup.GetString(-766354390);
            }
            else if (Owner.Owner.SettingsHandler[StringLookup.GetString(-766120687)].ValueIntNoScaleNativeUnit == LookupTables.SignalIds.Id7)
            {
                count = 5;
                texts[0] = StringLookup.GetString(-766354353);
                texts[1] = StringLookup.GetString(-766354373);
                texts[2] = StringLookup.GetString(-766354230);
                texts[3] = StringLookup.GetString(-766354214);
                texts[4] = StringLookup.GetString(-766354197);
            }
            else if (Owner.Owner.SettingsHandler[StringLookup.GetString(-766120687)].ValueIntNoScaleNativeUnit == LookupTables.SignalIds.Id12)
            {
                count = 6;
                texts[0] = StringLookup.GetString(-766354353);
                texts[1] = StringLookup.GetString(-766354373);
                texts[2] = StringLookup.GetString(-766354197);
                texts[3] = StringLookup.GetString(-766354214);
                texts[4] = StringLookup.GetString(-766354390);
                texts[5] = StringLookup.GetString(-766354318);
            }
            else if (Owner.Owner.SettingsHandler[StringLookup.GetString(-766120687)].ValueIntNoScaleNativeUnit == LookupTables.SignalIds.Id1 || Owner.Owner.SettingsHandler[StringLookup.GetString(-766120687)].ValueIntNoScaleNativeUnit == LookupTables.SignalIds.Id40 || Owner.Owner.SettingsHandler[StringLookup.GetString(-766120687)].ValueIntNoScaleNativeUnit == LookupTables.SignalIds.Id53)
            {
                count = 2;
                texts[0] = StringLookup.GetString(-766354353);
                texts[1] = StringLookup.GetString(-766354180);
            }
            else if (Owner.Owner.SettingsHandler[StringLookup.GetString(-766120687)].ValueIntNoScaleNativeUnit == LookupTables.SignalIds.Id21 || Owner.Owner.SettingsHandler[StringLookup.GetString(-766120687)].ValueIntNoScaleNativeUnit == LookupTables.SignalIds.Id28 || Owner.Owner.SettingsHandler[StringLookup.GetString(-766120687)].ValueIntNoScaleNativeUnit == LookupTables.SignalIds.Id29 || Owner.Owner.SettingsHandler[StringLookup.GetString(-766120687)].ValueIntNoScaleNativeUnit == LookupTables.SignalIds.Id33 || Owner.Owner.SettingsHandler[StringLookup.GetString(-766120687)].ValueIntNoScaleNativeUnit == LookupTables.SignalIds.Id35 || Owner.Owner.SettingsHandler[StringLookup.GetString(-766120687)].ValueIntNoScaleNativeUnit == LookupTables.SignalIds.Id2 || Owner.Owner.SettingsHandler[StringLookup.GetString(-766120687)].ValueIntNoScaleNativeUnit == LookupTables.SignalIds.Id36 || Owner.Owner.SettingsHandler[StringLookup.GetString(-766120687)].ValueIntNoScaleNativeUnit == LookupTables.SignalIds.Id61)
            {
                count = 8;
                texts[0] = StringLookup.GetString(-766354353);
                texts[1] = StringLookup.GetString(-766354180);
                texts[2] = StringLookup.GetString(-766354292);
                texts[3] = StringLookup.GetString(-766354197);
                texts[4] = StringLookup.GetString(-766354214);
                texts[5] = StringLookup.GetString(-766354390);
                texts[6] = StringLookup.GetString(-766354288);
                texts[7] = StringLookup.GetString(-766354268);
            }
            else if (Owner.Owner.SettingsHandler[StringLookup.GetString(-766120687)].ValueIntNoScaleNativeUnit == LookupTables.SignalIds.Id23)
            {
                count = 2;
                texts[0] = StringLookup.GetString(-766354353);
                texts[1] = StringLookup.GetString(-766354180);
            }
            else if (Owner.Owner.SettingsHandler[StringLookup.GetString(-766120687)].ValueIntNoScaleNativeUnit == LookupTables.SignalIds.Id22)
            {
                count = 6;
                texts[0] = StringLookup.GetString(-766354353);
                texts[1] = StringLookup.GetString(-766354180);
                texts[2] = StringLookup.GetString(-766354104);
                texts[3] = StringLookup.GetString(-766354081);
                texts[4] = StringLookup.GetString(-766354078);
                texts[5] = StringLookup.GetString(-766354060);
            }
            else if (Owner.Owner.SettingsHandler[StringLookup.GetString(-766120687)].ValueIntNoScaleNativeUnit == LookupTables.SignalIds.Id24)
            {
                count = 7;
                texts[0] = StringLookup.GetString(-766354353);
                texts[1] = StringLookup.GetString(-766354152);
                texts[2] = StringLookup.GetString(-766354292);
                texts[3] = StringLookup.GetString(-766354214);
                texts[4] = StringLookup.GetString(-766354390);
                texts[5] = StringLookup.GetString(-766354288);
                texts[6] = StringLookup.GetString(-766354268);
            }
            else if (Owner.Owner.SettingsHandler[StringLookup.GetString(-766120687)].ValueIntNoScaleNativeUnit == LookupTables.SignalIds.Id32)
            {
                // One row only, with a caption that no other branch uses as its first entry.
                count = 1;
                texts[0] = StringLookup.GetString(-766354135);
            }
            else if (Owner.Owner.SettingsHandler[StringLookup.GetString(-766120687)].ValueIntNoScaleNativeUnit == LookupTables.SignalIds.Id38)
            {
                // This branch is the only one whose list does not start with the caption the other
                // multi-row branches use first.
                count = 4;
                texts[0] = StringLookup.GetString(-766354180);
                texts[1] = StringLookup.GetString(-766354117);
                texts[2] = StringLookup.GetString(-766353970);
                texts[3] = StringLookup.GetString(-766353967);
            }
            else if (Owner.Owner.SettingsHandler[StringLookup.GetString(-766120687)].ValueIntNoScaleNativeUnit == LookupTables.SignalIds.Id41)
            {
                count = 8;
                texts[0] = StringLookup.GetString(-766354353);
                texts[1] = StringLookup.GetString(-766354180);
                texts[2] = StringLookup.GetString(-766353951);
                texts[3] = StringLookup.GetString(-766353935);
                texts[4] = StringLookup.GetString(-766354046);
                texts[5] = StringLookup.GetString(-766354028);
                texts[6] = StringLookup.GetString(-766354288);
                texts[7] = StringLookup.GetString(-766354268);
            }
            else if (Owner.Owner.SettingsHandler[StringLookup.GetString(-766120687)].ValueIntNoScaleNativeUnit == LookupTables.SignalIds.Id31)
            {
                count = 1;
                texts[0] = StringLookup.GetString(-766354353);
            }
            else if (Owner.Owner.SettingsHandler[StringLookup.GetString(-766120687)].ValueIntNoScaleNativeUnit == LookupTables.SignalIds.Id43)
            {
                count = 3;
                texts[0] = StringLookup.GetString(-766354353);
                texts[1] = StringLookup.GetString(-766354180);
                texts[2] = StringLookup.GetString(-766354060);
            }
            else if (Owner.Owner.SettingsHandler[StringLookup.GetString(-766120687)].ValueIntNoScaleNativeUnit == LookupTables.SignalIds.Id44)
            {
                count = 6;
                texts[0] = StringLookup.GetString(-766354353);
                texts[1] = StringLookup.GetString(-766354060);
                texts[2] = StringLookup.GetString(-766354010);
                texts[3] = StringLookup.GetString(-766353841);
                texts[4] = StringLookup.GetString(-766354288);
                texts[5] = StringLookup.GetString(-766353833);
            }
            else if (Owner.Owner.SettingsHandler[StringLookup.GetString(-766120687)].ValueIntNoScaleNativeUnit == LookupTables.SignalIds.Id46)
            {
                count = 7;
                texts[0] = StringLookup.GetString(-766354353);
                texts[1] = StringLookup.GetString(-766354152);
                texts[2] = StringLookup.GetString(-766354292);
                texts[3] = StringLookup.GetString(-766354214);
                texts[4] = StringLookup.GetString(-766354390);
                texts[5] = StringLookup.GetString(-766354288);
                texts[6] = StringLookup.GetString(-766354268);
            }
            else if (Owner.Owner.SettingsHandler[StringLookup.GetString(-766120687)].ValueIntNoScaleNativeUnit == LookupTables.SignalIds.Id48)
            {
                count = 2;
                texts[0] = StringLookup.GetString(-766354353);
                texts[1] = StringLookup.GetString(-766353819);
            }
            else if (Owner.Owner.SettingsHandler[StringLookup.GetString(-766120687)].ValueIntNoScaleNativeUnit == LookupTables.SignalIds.err)
            {
                count = 5;
                texts[0] = StringLookup.GetString(-766354353);
                texts[1] = StringLookup.GetString(-766354345);
                texts[2] = StringLookup.GetString(-766354292);
                texts[3] = StringLookup.GetString(-766354214);
                texts[4] = StringLookup.GetString(-766354390);
            }
            else if (Owner.Owner.SettingsHandler[StringLookup.GetString(-766120687)].ValueIntNoScaleNativeUnit == LookupTables.SignalIds.Id54)
            {
                count = 1;
                texts[0] = StringLookup.GetString(-766354353);
            }
            else if (Owner.Owner.SettingsHandler[StringLookup.GetString(-766120687)].ValueIntNoScaleNativeUnit == LookupTables.SignalIds.Id59)
            {
                count = 1;
                texts[0] = StringLookup.GetString(-766354345);
            }
            // The loop always visits all ten rows so that rows left over from an earlier, larger
            // count are hidden again. Example: count 5 after count 8 hides rows 5 to 7 and shows
            // rows 0 to 4.
            for (int i = 0; i < 10; ++i)
            {
                // All three groups of the row are hidden first, so each row's visibility depends
                // only on the current values and not on an earlier call.
                Grid.HideGroup(200 + i);
                Grid.HideGroup(12000 + i);
                Grid.HideGroup(11000 + i);
                if (count > i)
                {
                    Grid.ShowGroup(200 + i);
                    // Labels must hold at least count entries, and at most ten are used.
                    Labels[i].Text = texts[i];
                    // Setting keys are 1-based (prefix + "1" to prefix + "10") while groups and
                    // labels are 0-based, hence j = i + 1.
                    int j = i + 1;
                    int channel = Owner.Owner.SettingsHandler[StringLookup.GetString(-766354456) + j.ToString()].ValueIntNoScaleNativeUnit;
                    // Channel values 0 and 0xFF end the row's work with only group 200+i shown.
                    // Every other value goes through the PageCatalog check. Each case ends in
                    // continue, which goes to the next loop pass.
                    switch (channel)
                    {
                        case 0:
                            continue;
                        case 0xFF:
                            continue;
                        default:
                            // Worked case: i = 2, j = 3, channel 7, rpg(7) true and the second
                            // setting for suffix 3 equal to 3 leave groups 202, 11002 and 12002
                            // shown. If rpg is false, only 202 stays.
                            if (Owner.Owner.PageCatalog.rpg(channel))
                            {
                                Grid.ShowGroup(i + 11000);
                                // Group 12000+i can only appear together with 11000+i, because
                                // this test is nested inside the rpg check.
                                if (Owner.Owner.SettingsHandler[StringLookup.GetString(-766354524) + j.ToString()].ValueIntNoScaleNativeUnit == 3)
                                {
                                    Grid.ShowGroup(i + 12000);
                                }
                            }
                            continue;
                    }
                }
            }
            // Relayout runs once, after all the show and hide calls, so positions are recomputed a
            // single time for the final set of groups.
            Grid.Relayout();
        }
    }

    /// <summary>
    /// Toggles a small status area of a layout from two combo-box settings. Groups 10, 21 and 22
    /// are the only ones it touches.
    /// </summary>
    private sealed class StatusIndicatorUpdater2
    {
        /// <summary>
        /// Layout whose groups 10, 21 and 22 UpdateStatus hides and shows.
        /// </summary>
        public SettingsLayout Grid;
        /// <summary>
        /// Its raw value decides whether any of the three groups is shown.
        /// </summary>
        public SettingComboBox2 PrimarySetting;
        /// <summary>
        /// Read only when the primary value is nonzero; it picks group 21 or 22.
        /// </summary>
        public SettingComboBox2 SecondarySetting;
        /// <summary>
        /// Reached only for Owner.SettingsHandler, to check the loading state.
        /// </summary>
        public PageStateA35 Source;

        /// <summary>
        /// Hides all three groups, then shows them by rule. Primary 0 leaves all three hidden.
        /// Primary nonzero shows 10 and then exactly one of 21 (secondary 0) or 22 (secondary any
        /// other value).
        /// </summary>
        internal void UpdateStatus(object e, EventArgs p)
        {
            if (Source.Owner.SettingsHandler.IsLoading)
            {
                return;
            }
            // Hiding first keeps 21 and 22 from both being visible after the secondary value
            // changes.
            Grid.HideGroup(10);
            Grid.HideGroup(21);
            Grid.HideGroup(22);
            if (PrimarySetting.GetSetting().ValueIntNoScaleNativeUnit != 0)
            {
                Grid.ShowGroup(10);
                if (SecondarySetting.GetSetting().ValueIntNoScaleNativeUnit == 0)
                {
                    Grid.ShowGroup(21);
                }
                else
                {
                    Grid.ShowGroup(22);
                }
            }
            Grid.Relayout();
        }
    }

    /// <summary>
    /// Builds a multi-group settings layout on Host and connects a ChannelMaskUpdater2 that redraws
    /// it whenever any of seven watched settings loads or is committed.
    /// </summary>
    private sealed class ControlLayoutBuilder
    {
        public DataPanel Host;
        public SettingsForm2 Owner;

        /// <summary>
        /// The combo boxes stored on the updater are the ones its handler reads; the local combo
        /// boxes and inputs are bound but not watched. The trailing numbers passed to
        /// CreateOneLineControl, AddTableControl and AddGroup (11, 12, 13, 100, 200, 201, 202, 300,
        /// 301, 302) are the same kind of ids the update handlers in this file pass to ShowGroup
        /// and HideGroup.
        /// </summary>
        internal void BuildLayout(object e, EventArgs p)
        {
            // The updater is filled in here and referenced only through the handler added below,
            // so its fields have to be set before that handler is first called.
            ChannelMaskUpdater2 updater = new ChannelMaskUpdater2();
            updater.Owner = this;
            updater.Mask = new SettingsLayout(Host);
            updater.Mask.AddGroup(StringLookup.GetString(-766317893), false, false);
            updater.BankSetting = new SettingComboBox2();
            // Items go in before BindSetting, so that binding can select the entry matching the
            // setting's current value.
            updater.BankSetting.AddItem(StringLookup.GetString(-766308986), 0, (ParameterSlot)null);
            updater.BankSetting.AddItem(StringLookup.GetString(-766317747), 1, (ParameterSlot)null);
            updater.BankSetting.AddItem(StringLookup.GetString(-766098867), 2, (ParameterSlot)null);
            updater.BankSetting.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766317728)]);
            updater.Mask.AddOneLineControl(updater.BankSetting, StringLookup.GetString(-766317816), string.Empty);
            updater.ModeSetting = new SettingComboBox2();
            updater.ModeSetting.AddItem(StringLookup.GetString(-766317805), 0, (ParameterSlot)null);
            updater.ModeSetting.AddItem(StringLookup.GetString(-766317786), 1, (ParameterSlot)null);
            updater.ModeSetting.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766317622)]);
            updater.Mask.AddOneLineControl(updater.ModeSetting, StringLookup.GetString(-766317616), string.Empty);
            EcuSettingInput input1 = new EcuSettingInput();
            input1.Bind(Owner.SettingsHandler[StringLookup.GetString(-766317597)]);
            // EcuSettingInput is bound with Bind, while combo boxes use BindSetting; both take the
            // setting looked up by key from SettingsHandler.
            updater.Mask.CreateOneLineControl(input1, StringLookup.GetString(-766317578), string.Empty, 11);
            EcuSettingInput input2 = new EcuSettingInput();
            input2.Bind(Owner.SettingsHandler[StringLookup.GetString(-766317670)]);
            updater.Mask.CreateOneLineControl(input2, StringLookup.GetString(-766317657), StringLookup.GetString(-766317499), 12);
            SettingComboBox2 combo1 = new SettingComboBox2();
            combo1.AddItem(StringLookup.GetString(-766013126), 0, (ParameterSlot)null);
            combo1.AddItem(StringLookup.GetString(-766013167), 1, (ParameterSlot)null);
            combo1.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766317458)]);
            updater.Mask.CreateOneLineControl(combo1, StringLookup.GetString(-766317544), StringLookup.GetString(-766317368), 12);
            updater.Mask.AddGroup(StringLookup.GetString(-766317360), false, false);
            // The table control comes from the owner's CreateSettingBinding, with the layout
            // passed in, and is then placed under the header text arguments with id 13.
            SettingsDisplayControl table = Owner.CreateSettingBinding(StringLookup.GetString(-766100571), updater.Mask);
            updater.Mask.AddTableControl(table, StringLookup.GetString(-766317338), StringLookup.GetString(-766317578), StringLookup.GetString(-766088011), StringLookup.GetString(-766310330), 13);
            updater.Mask.AddGroup(StringLookup.GetString(-766317440), false, false);
            // map and combo3 use the same four captions and values 0 to 3 but are bound to
            // different settings. Only map is watched by the handler.
            updater.map = new SettingComboBox2();
            updater.map.AddItem(StringLookup.GetString(-766160318), 0, (ParameterSlot)null);
            updater.map.AddItem(StringLookup.GetString(-766160285), 1, (ParameterSlot)null);
            updater.map.AddItem(StringLookup.GetString(-766317397), 2, (ParameterSlot)null);
            updater.map.AddItem(StringLookup.GetString(-766317233), 3, (ParameterSlot)null);
            updater.map.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766317213)]);
            updater.Mask.AddOneLineControl(updater.map, StringLookup.GetString(-766317193), string.Empty);
            updater.ExtraSetting = new SettingComboBox2();
            updater.ExtraSetting.AddItem(StringLookup.GetString(-766160180), 0, (ParameterSlot)null);
            updater.ExtraSetting.AddItem(StringLookup.GetString(-766317284), 1, (ParameterSlot)null);
            updater.ExtraSetting.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766317257)]);
            updater.Mask.AddOneLineControl(updater.ExtraSetting, StringLookup.GetString(-766317098), string.Empty);
            SettingComboBox2 combo2 = new SettingComboBox2();
            combo2.AddItem(StringLookup.GetString(-766317070), 0, (ParameterSlot)null);
            combo2.AddItem(StringLookup.GetString(-766317169), 1, (ParameterSlot)null);
            combo2.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766317168)]);
            updater.Mask.AddOneLineControl(combo2, StringLookup.GetString(-766317128), string.Empty);
            EcuSettingInput input3 = new EcuSettingInput();
            input3.Bind(Owner.SettingsHandler[StringLookup.GetString(-766316982)]);
            // This input is tagged 201, apart from the 200 group below, so it can be shown or
            // hidden on its own.
            updater.Mask.CreateOneLineControl(input3, StringLookup.GetString(-766316973), string.Empty, 201);
            EcuSettingInput input4 = new EcuSettingInput();
            input4.Bind(Owner.SettingsHandler[StringLookup.GetString(-766316943)]);
            updater.Mask.AddOneLineControl(input4, StringLookup.GetString(-766317026), StringLookup.GetString(-766316994));
            EcuSettingInput input5 = new EcuSettingInput();
            input5.Bind(Owner.SettingsHandler[StringLookup.GetString(-766316861)]);
            updater.Mask.AddOneLineControl(input5, StringLookup.GetString(-766316831), StringLookup.GetString(-766316927));
            // This overload of AddGroup also takes an id, 200, so the group header can be toggled
            // along with its rows tagged 200.
            updater.Mask.AddGroup(StringLookup.GetString(-766316897), 200, false, false);
            SettingComboBox2 combo3 = new SettingComboBox2();
            combo3.AddItem(StringLookup.GetString(-766160318), 0, (ParameterSlot)null);
            combo3.AddItem(StringLookup.GetString(-766160285), 1, (ParameterSlot)null);
            combo3.AddItem(StringLookup.GetString(-766317397), 2, (ParameterSlot)null);
            combo3.AddItem(StringLookup.GetString(-766317233), 3, (ParameterSlot)null);
            combo3.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766316709)]);
            updater.Mask.CreateOneLineControl(combo3, StringLookup.GetString(-766317193), string.Empty, 200);
            EcuSettingInput input6 = new EcuSettingInput();
            input6.Bind(Owner.SettingsHandler[StringLookup.GetString(-766316680)]);
            // Uses the same caption as the row tagged 201 but its own setting and id 202, so only
            // one of the two need be visible at a time.
            updater.Mask.CreateOneLineControl(input6, StringLookup.GetString(-766316973), string.Empty, 202);
            EcuSettingInput input7 = new EcuSettingInput();
            input7.Bind(Owner.SettingsHandler[StringLookup.GetString(-766316774)]);
            updater.Mask.CreateOneLineControl(input7, StringLookup.GetString(-766317026), StringLookup.GetString(-766316994), 200);
            EcuSettingInput input8 = new EcuSettingInput();
            input8.Bind(Owner.SettingsHandler[StringLookup.GetString(-766316752)]);
            updater.Mask.CreateOneLineControl(input8, StringLookup.GetString(-766316831), StringLookup.GetString(-766316927), 200);
            updater.Mask.AddGroup(StringLookup.GetString(-766316585), false, false);
            // Both OptionASetting and OptionBSetting rows carry id 300, while the rows under each
            // carry 301 or 302, so each option can control its own sub-rows.
            updater.OptionASetting = new SettingComboBox2();
            updater.OptionASetting.AddItem(StringLookup.GetString(-766316549), 0, (ParameterSlot)null);
            updater.OptionASetting.AddItem(StringLookup.GetString(-766310908), 1, (ParameterSlot)null);
            updater.OptionASetting.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766316670)]);
            updater.Mask.CreateOneLineControl(updater.OptionASetting, StringLookup.GetString(-766316634), string.Empty, 300);
            SettingComboBox2 combo4 = new SettingComboBox2();
            combo4.AddItem(StringLookup.GetString(-766316465), 0, (ParameterSlot)null);
            combo4.AddItem(StringLookup.GetString(-766316436), 1, (ParameterSlot)null);
            combo4.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766316531)]);
            updater.Mask.CreateOneLineControl(combo4, StringLookup.GetString(-766316508), string.Empty, 301);
            EcuSettingInput input9 = new EcuSettingInput();
            input9.Bind(Owner.SettingsHandler[StringLookup.GetString(-766316491)]);
            updater.Mask.CreateOneLineControl(input9, StringLookup.GetString(-766316329), StringLookup.GetString(-766316296), 301);
            EcuSettingInput input10 = new EcuSettingInput();
            input10.Bind(Owner.SettingsHandler[StringLookup.GetString(-766316297)]);
            updater.Mask.CreateOneLineControl(input10, StringLookup.GetString(-766316375), StringLookup.GetString(-766316358), 301);
            updater.Mask.AddGroup(StringLookup.GetString(-766274525), false, false);
            updater.OptionBSetting = new SettingComboBox2();
            updater.OptionBSetting.AddItem(StringLookup.GetString(-766160180), 0, (ParameterSlot)null);
            updater.OptionBSetting.AddItem(StringLookup.GetString(-766299448), 1, (ParameterSlot)null);
            updater.OptionBSetting.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766316211)]);
            updater.Mask.CreateOneLineControl(updater.OptionBSetting, StringLookup.GetString(-766316183), string.Empty, 300);
            EcuSettingInput input11 = new EcuSettingInput();
            input11.Bind(Owner.SettingsHandler[StringLookup.GetString(-766316176)]);
            updater.Mask.CreateOneLineControl(input11, StringLookup.GetString(-766316269), StringLookup.GetString(-766000775), 302);
            EcuSettingInput input12 = new EcuSettingInput();
            input12.Bind(Owner.SettingsHandler[StringLookup.GetString(-766316252)]);
            updater.Mask.CreateOneLineControl(input12, StringLookup.GetString(-766316070), StringLookup.GetString(-766316059), 302);
            EcuSettingInput input13 = new EcuSettingInput();
            input13.Bind(Owner.SettingsHandler[StringLookup.GetString(-766316045)]);
            updater.Mask.CreateOneLineControl(input13, StringLookup.GetString(-766316120), StringLookup.GetString(-766316059), 302);
            EcuSettingInput input14 = new EcuSettingInput();
            input14.Bind(Owner.SettingsHandler[StringLookup.GetString(-766316110)]);
            updater.Mask.CreateOneLineControl(input14, StringLookup.GetString(-766315924), StringLookup.GetString(-766315919), 302);
            updater.Mask.AddGroup(StringLookup.GetString(-766316007), false, false);
            // PhaseSetting's caption uses the same string as its group header.
            updater.PhaseSetting = new SettingComboBox2();
            updater.PhaseSetting.AddItem(StringLookup.GetString(-766301270), 0, (ParameterSlot)null);
            updater.PhaseSetting.AddItem(StringLookup.GetString(-766300574), 1, (ParameterSlot)null);
            updater.PhaseSetting.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766315998)]);
            updater.Mask.AddOneLineControl(updater.PhaseSetting, StringLookup.GetString(-766316007), string.Empty);
            EcuSettingInput input15 = new EcuSettingInput();
            input15.Bind(Owner.SettingsHandler[StringLookup.GetString(-766315827)]);
            updater.Mask.CreateOneLineControl(input15, StringLookup.GetString(-766315819), StringLookup.GetString(-766299934), 100);
            EcuSettingInput input16 = new EcuSettingInput();
            input16.Bind(Owner.SettingsHandler[StringLookup.GetString(-766315778)]);
            updater.Mask.CreateOneLineControl(input16, StringLookup.GetString(-766315879), StringLookup.GetString(-766315869), 100);
            // One delegate instance serves every subscription, so the updater reacts the same way
            // whatever triggered it. There are seven SettingLoaded subscriptions, seven
            // SelectionCommitted subscriptions and one on LoadingCompleted.
            EventHandler onSettingChanged = new EventHandler(updater.OnSettingChanged);
            // For map and BankSetting the setting is looked up again by the same key used in their
            // BindSetting calls, instead of through GetSetting as for the others.
            Owner.SettingsHandler[StringLookup.GetString(-766317213)].SettingLoaded += onSettingChanged;
            updater.map.AddSelectionCommitted(onSettingChanged);
            Owner.SettingsHandler[StringLookup.GetString(-766317728)].SettingLoaded += onSettingChanged;
            updater.BankSetting.AddSelectionCommitted(onSettingChanged);
            updater.PhaseSetting.GetSetting().SettingLoaded += onSettingChanged;
            updater.PhaseSetting.AddSelectionCommitted(onSettingChanged);
            updater.ExtraSetting.GetSetting().SettingLoaded += onSettingChanged;
            updater.ExtraSetting.AddSelectionCommitted(onSettingChanged);
            updater.ModeSetting.GetSetting().SettingLoaded += onSettingChanged;
            updater.ModeSetting.AddSelectionCommitted(onSettingChanged);
            updater.OptionBSetting.GetSetting().SettingLoaded += onSettingChanged;
            updater.OptionBSetting.AddSelectionCommitted(onSettingChanged);
            updater.OptionASetting.GetSetting().SettingLoaded += onSettingChanged;
            updater.OptionASetting.AddSelectionCommitted(onSettingChanged);
            // LoadingCompleted lets the handler run after a full load, when the per-update
            // handlers' IsLoading checks would have skipped the earlier events.
            Owner.SettingsHandler.LoadingCompleted += onSettingChanged;
            // The handler is called once straight away, with Owner as sender, so visibility
            // matches the current values before any event fires.
            onSettingChanged(Owner, EventArgs.Empty);
        }
    }

    /// <summary>
    /// Shows and hides numbered groups of a channel layout from three combo-box settings. Group 100
    /// is always visible.
    /// </summary>
    private sealed class ChannelStateUpdater
    {
        /// <summary>
        /// Layout whose groups 100, 110, 200, 300, 400, 1000 and 1100 UpdateFlags toggles.
        /// </summary>
        public SettingsLayout Grid;
        /// <summary>
        /// Its raw value is compared against 0, 1, 100, 110 and 0xFF to choose groups.
        /// </summary>
        public SettingComboBox2 PrimarySetting;
        public SettingComboBox2 SecondarySetting;
        /// <summary>
        /// Checked against 0xFF only, and only when the primary value is neither 0 nor 0xFF.
        /// </summary>
        public SettingComboBox2 TertiarySetting;
        public ChannelSource Source;

        /// <summary>
        /// Thresholds, traced: primary 0 shows only 100; primary 1 shows 100 and 200; primary 0xFF
        /// (255) shows 100 and 110 but none of the inner groups; primary 105 shows 100, 110, 200
        /// and 300; primary 110 or more also shows 400. Groups 1000 and 1100 join when the
        /// secondary or tertiary value is not 0xFF.
        /// </summary>
        internal void UpdateFlags(object e, EventArgs p)
        {
            if (Source.Owner.SettingsHandler.IsLoading)
            {
                return;
            }
            // Group 100 is shown on every run, whatever the settings.
            Grid.ShowGroup(100);
            Grid.HideGroup(200);
            Grid.HideGroup(300);
            Grid.HideGroup(110);
            Grid.HideGroup(400);
            Grid.HideGroup(300);
            Grid.HideGroup(400);
            Grid.HideGroup(1000);
            Grid.HideGroup(1100);
            // Group 110 depends only on primary > 1, so it stays visible for 0xFF even though the
            // nested groups do not.
            if (PrimarySetting.GetSetting().ValueIntNoScaleNativeUnit > 1)
            {
                Grid.ShowGroup(110);
            }
            if (PrimarySetting.GetSetting().ValueIntNoScaleNativeUnit != 0 && PrimarySetting.GetSetting().ValueIntNoScaleNativeUnit != 0xFF)
            {
                Grid.ShowGroup(200);
                // The 100 and 110 thresholds nest, so 400 never appears without 300.
                if (PrimarySetting.GetSetting().ValueIntNoScaleNativeUnit >= 100)
                {
                    Grid.ShowGroup(300);
                }
                if (PrimarySetting.GetSetting().ValueIntNoScaleNativeUnit >= 110)
                {
                    Grid.ShowGroup(400);
                }
                if (SecondarySetting.GetSetting().ValueIntNoScaleNativeUnit != 0xFF)
                {
                    Grid.ShowGroup(1000);
                }
                if (TertiarySetting.GetSetting().ValueIntNoScaleNativeUnit != 0xFF)
                {
                    Grid.ShowGroup(1100);
                }
            }
            Grid.Relayout();
        }
    }

    /// <summary>
    /// Builds a two-group caption layout on Host, with six combo rows keyed by Key, and keeps a
    /// list of caption labels refreshed through a LabelContext.
    /// </summary>
    private sealed class LabelsHost
    {
        public DataPanel Host;
        public SettingsForm2 Owner;
        /// <summary>
        /// Passed as the second indexer argument, so every setting looked up here belongs to this
        /// controller id, not to the default one.
        /// </summary>
        public ECUSetting.ControllerId Key;

        /// <summary>
        /// Builds the header, then six rows for suffixes 3 to 8. Each row has a three-item combo
        /// box and a caption label from CreateCaptionLabel(i - 3), which takes indices 0 to 5. The
        /// labels go into context.Labels in row order, so Labels[0] belongs to suffix 3.
        /// </summary>
        internal void BuildSettingsLabels(object e, EventArgs p)
        {
            LabelContext context = new LabelContext();
            context.Host = this;
            SettingsLayout layout = new SettingsLayout(Host);
            layout.AddGroup(StringLookup.GetString(-766350699), false, false);
            Label label = new Label();
            // White text with AutoSize lets the single header label size itself to its text.
            label.ForeColor = Color.White;
            label.AutoSize = true;
            label.Text = StringLookup.GetString(-766350688);
            layout.AddOneLineControl(label, string.Empty, string.Empty);
            layout.AddGroup(StringLookup.GetString(-766350574), false, false);
            context.Labels = new List<Label>();
            Label label2 = new Label();
            label2.Text = StringLookup.GetString(-766350535);
            // Width 140 matches the combo boxes below, so the header row lines up with the column
            // of combos.
            label2.Width = 140;
            label2.TextAlign = ContentAlignment.MiddleLeft;
            Label label3 = new Label();
            label3.Text = StringLookup.GetString(-766034436);
            label3.TextAlign = ContentAlignment.MiddleLeft;
            layout.AddOneLineControl(label2, StringLookup.GetString(-766034436), string.Empty, label3);
            for (int i = 3; i <= 8; i++)
            {
                SettingComboBox2 combo = new SettingComboBox2();
                combo.AddItem(StringLookup.GetString(-766350389), 0, (ParameterSlot)null);
                combo.AddItem(StringLookup.GetString(-766350371), 1, (ParameterSlot)null);
                combo.AddItem(StringLookup.GetString(-766350356), 2, (ParameterSlot)null);
                combo.Width = 140;
                // The combo box binds to one key prefix plus the suffix, while the settings
                // watched below use another prefix with the same suffixes 3 to 8.
                combo.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766350440) + i.ToString(), Key]);
                // CreateCaptionLabel is called with zero-based indices, so suffix 3 maps to 0 and
                // suffix 8 to 5.
                Label item = Owner.CreateCaptionLabel(i - 3);
                context.Labels.Add(item);
                layout.AddOneLineControl(combo, StringLookup.GetString(-766351726) + i.ToString(), string.Empty, item);
            }
            // context.RefreshValueLabels is the single handler for all six watched settings and
            // for LoadingCompleted.
            EventHandler onSettingChanged = new EventHandler(context.RefreshValueLabels);
            List<ECUSetting> list = new List<ECUSetting>();
            for (int i = 3; i <= 8; i++)
            {
                // These lookups fetch the settings whose changes should refresh the captions. The
                // list only gathers them for the subscription loop.
                list.Add(Owner.SettingsHandler[StringLookup.GetString(-766351735) + i.ToString(), Key]);
            }
            Owner.SettingsHandler.LoadingCompleted += onSettingChanged;
            foreach (ECUSetting setting in list)
            {
                // SettingChanged is used here, where the other builders use SettingLoaded, so
                // edits to these settings also refresh the captions.
                setting.SettingChanged += onSettingChanged;
            }
            // The first call fills the captions at once, without waiting for a change or a load to
            // finish.
            onSettingChanged(Owner, EventArgs.Empty);
        }
    }

    /// <summary>
    /// Switches a channel page between two sets of groups by one setting, with sub-groups chosen by
    /// two more settings.
    /// </summary>
    private sealed class ChannelPage
    {
        public SettingsLayout Grid;
        public SettingComboBox2 PrimarySetting;
        public SettingComboBox2 SecondarySetting;
        public SettingComboBox2 TertiarySetting;
        /// <summary>
        /// Reached only for Form.SettingsHandler, to check the loading state.
        /// </summary>
        public ChannelPanelBuilder2 Source;

        /// <summary>
        /// Primary 0 shows group 50, adds 51 when the secondary is 3 or more and 52 when it is 10
        /// or more (secondary 12 shows 50, 51 and 52). Any other primary shows 100, and 101 only
        /// when the tertiary is exactly 1. The two branches never show groups from both sets.
        /// </summary>
        internal void UpdateOutputs(object e, EventArgs p)
        {
            if (Source.Form.SettingsHandler.IsLoading)
            {
                return;
            }
            // All five groups are hidden before either branch runs, so switching the primary value
            // removes the other branch's groups.
            Grid.HideGroup(100);
            Grid.HideGroup(101);
            Grid.HideGroup(50);
            Grid.HideGroup(51);
            Grid.HideGroup(52);
            if (PrimarySetting.GetSetting().ValueIntNoScaleNativeUnit == 0)
            {
                Grid.ShowGroup(50);
                if (SecondarySetting.GetSetting().ValueIntNoScaleNativeUnit >= 3)
                {
                    Grid.ShowGroup(51);
                }
                if (SecondarySetting.GetSetting().ValueIntNoScaleNativeUnit >= 10)
                {
                    Grid.ShowGroup(52);
                }
            }
            else
            {
                Grid.ShowGroup(100);
                if (TertiarySetting.GetSetting().ValueIntNoScaleNativeUnit == 1)
                {
                    Grid.ShowGroup(101);
                }
            }
            Grid.Relayout();
        }
    }

    /// <summary>
    /// Copies the display strings of twenty settings into twenty labels under one channel key.
    /// </summary>
    private sealed class LabelValueUpdater
    {
        /// <summary>
        /// Must hold at least twenty labels; index i shows the setting with suffix i + 1.
        /// </summary>
        public List<Label> Labels;
        public LabelSource Source;

        /// <summary>
        /// Skips the update while loading. Otherwise it reads ValueString for suffixes 1 to 20,
        /// using the same key prefix that BuildSettingsLabels watches for suffixes 3 to 8, under
        /// Source.channelKey.
        /// </summary>
        internal void RefreshLabels(object e, EventArgs p) {
            if (!Source.owner.SettingsHandler.IsLoading) {
                for (int i = 0; i < 20; i++) {
                    int index = i + 1;
                    Labels[i].Text = Source.owner.SettingsHandler[StringLookup.GetString(-766351735) + index.ToString(), Source.channelKey].ValueString;
                }
            }
        }
    }

    private sealed class PageOwner
    {
        public DataPanel Host;
        public SettingsForm2 Owner;

        /// <summary>
        /// Renames Host to whatever the owner's BuildLabelSeriesD returns for 1.
        /// </summary>
        internal void ApplySelection(object e, EventArgs p) {
            Host.Rename(Owner.BuildLabelSeriesD(1));
        }

        /// <summary>
        /// Lays out three groups on Host: a text box and a two-item mode combo, then two tables
        /// from CreateSettingBinding. The second table gets an extra argument of 1. The handler's
        /// OnModeChanged is driven by the mode combo's load and commit events and by
        /// LoadingCompleted.
        /// </summary>
        internal void BuildPanel(object e, EventArgs p) {
            ModeSwitchHandler handler = new ModeSwitchHandler();
            // The handler needs Panel and Editor set before the first call at the end, since that
            // call reads them.
            handler.Owner = this;
            handler.Panel = new SettingsLayout(Host);
            handler.Panel.AddGroup(StringLookup.GetString(-766336515), false, false);
                SettingTextBox textBox = new SettingTextBox();
                textBox.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766172871)]);
                handler.Panel.AddOneLineControl(textBox, StringLookup.GetString(-766071907), string.Empty);
                handler.Editor = new SettingComboBox2();
                handler.Editor.AddItem(StringLookup.GetString(-766336636), 0, (ParameterSlot)null);
                handler.Editor.AddItem(StringLookup.GetString(-766336599), 1, (ParameterSlot)null);
                handler.Editor.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766336579)]);
                handler.Panel.AddOneLineControl(handler.Editor, StringLookup.GetString(-766336444), string.Empty);
            handler.Panel.AddGroup(StringLookup.GetString(-766336428), false, false);
                SettingsDisplayControl table = Owner.CreateSettingBinding(StringLookup.GetString(-766112657), handler.Panel);
                handler.Panel.AddTableControl(table, StringLookup.GetString(-766336389), StringLookup.GetString(-766336501), StringLookup.GetString(-766098938), StringLookup.GetString(-766098914));
            handler.Panel.AddGroup(StringLookup.GetString(-766336506), false, false);
                SettingsDisplayControl table2 = Owner.CreateSettingBinding(StringLookup.GetString(-766112496), handler.Panel);
                // The trailing 1 is the same kind of group id passed elsewhere in this file, so
                // this table can be toggled apart from the first one.
                handler.Panel.AddTableControl(table2, StringLookup.GetString(-766336472), StringLookup.GetString(-766336477), StringLookup.GetString(-766098938), StringLookup.GetString(-766098914), 1);
            // One delegate serves the setting's load event, the combo's commit event and
            // LoadingCompleted, so all three paths run the same logic.
            EventHandler onSettingLoaded = new EventHandler(handler.OnModeChanged);
            handler.Editor.GetSetting().SettingLoaded += onSettingLoaded;
            handler.Editor.AddSelectionCommitted(onSettingLoaded);
            Owner.SettingsHandler.LoadingCompleted += onSettingLoaded;
            // The first call sets up the panel for the mode value already stored before any event
            // fires.
            onSettingLoaded(Owner, EventArgs.Empty);
        }
    }

    private sealed partial class GeneralPanelBuilder
    {
        public DataPanel Host;
        public SettingsForm2 Owner;
    }
}
