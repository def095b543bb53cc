/*
 * Event handlers and small state classes nested in SettingsForm2 that build settings pages and
 * keep each page's numbered groups in step with current setting values. The builder classes
 * (PanelBuilder2, ChartBuilder, BindingRefresher, ChannelHost, FuelNodeState) create a
 * SettingsLayout on a DataPanel and bind controls to entries of the form's SettingsHandler by
 * looked-up key. Some also attach a shared handler to SettingLoaded, selection-committed,
 * SettingChanged and LoadingCompleted events. The updater classes read ValueIntNoScaleNativeUnit
 * from their bound controls, call HideGroup, ShowGroup or SetGroupHidden on a shared
 * SettingsLayout, and finish with one Relayout call. Most updaters return at once while
 * SettingsHandler.IsLoading is true, so they do nothing in the middle of a load.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using FenleLin.ECUCom;

public sealed partial class SettingsForm2 : Form
{
    private sealed partial class SectionHolder
    {
        /// <summary>
        /// Copies the source setting's value into Host.Anchor.Tag, then sets Host.Popup visible
        /// only when Host.Layout reports Host.Id's group as visible and Host.Owner reports a
        /// setting for that same value; if either check fails the popup is hidden. Unlike the
        /// updaters below, it has no IsLoading guard and also runs during loads.
        /// </summary>
        internal void OnSourceChanged(object sender, EventArgs e)
        {
            Host.Anchor.Tag = SourceSetting.GetSetting().ValueIntNoScaleNativeUnit;

            Host.Popup.Visible = Host.Layout.IsGroupVisible(Host.Id) && Host.Owner.IsSettingPresent(SourceSetting.GetSetting().ValueIntNoScaleNativeUnit);
        }
    }

    /// <summary>
    /// Carries the page and form that three handlers share: OnLoadLayout builds the page,
    /// OnSelectionChanged renames it, and OnResetClick queues a controller command.
    /// </summary>
    private sealed class PanelBuilder2
    {
        public DataPanel Page;

        public SettingsForm2 Owner;

        internal void OnSelectionChanged(object sender, EventArgs e)
        {
            // The page caption comes from BuildLabelSeriesE with a fixed argument of 1, so every
            // selection change gives the same label call.
            Page.Rename(Owner.BuildLabelSeriesE(1));
        }

        /// <summary>
        /// Builds the whole option page in one pass, adding groups and controls to a single
        /// SettingsLayout in statement order, then wires one layout handler to several events and
        /// runs it once.
        /// </summary>
        internal void OnLoadLayout(object sender, EventArgs e)
        {
            OptionPageHandler optionHandler = new OptionPageHandler();
            // The handler keeps a reference back to this builder and holds the grid and both flag
            // selectors, so ApplyOptionLayout can reach them whenever one of its events fires
            // later.
            optionHandler.DataContext = this;
            optionHandler.OptionGrid = new SettingsLayout(Page);
            optionHandler.OptionGrid.AddGroup(StringLookup.GetString(-766321317), false, false);
            SettingTextBox toolTip = new SettingTextBox();
            // Each control follows the same steps: create it, bind it to the SettingsHandler entry
            // for a looked-up key, then hand it to the grid with a caption and a second text that
            // is empty or looked up.
            toolTip.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766321308)]);
            optionHandler.OptionGrid.AddOneLineControl(toolTip, StringLookup.GetString(-766071907), string.Empty);
            SettingComboBox2 quickEditDisplaySetting = new SettingComboBox2();
            // Two-item combo whose entries store the values 0 and 1, in list order.
            quickEditDisplaySetting.AddItem(StringLookup.GetString(-766160180), 0, (ParameterSlot)null);
            quickEditDisplaySetting.AddItem(StringLookup.GetString(-766299448), 1, (ParameterSlot)null);
            quickEditDisplaySetting.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766321395)]);
            optionHandler.OptionGrid.AddOneLineControl(quickEditDisplaySetting, StringLookup.GetString(-766300574), string.Empty);
            // This selector is stored on the handler instead of a local, because its setting's
            // events are hooked to ApplyOptionLayout at the end of this method.
            optionHandler.FirstFlagSelector = new SettingComboBox2();
            optionHandler.FirstFlagSelector.AddItem(StringLookup.GetString(-766321390), 0, (ParameterSlot)null);
            optionHandler.FirstFlagSelector.AddItem(StringLookup.GetString(-766321360), 1, (ParameterSlot)null);
            optionHandler.FirstFlagSelector.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766321171)]);
            optionHandler.OptionGrid.AddOneLineControl(optionHandler.FirstFlagSelector, StringLookup.GetString(-766309853), string.Empty);
            optionHandler.OptionGrid.AddGroup(StringLookup.GetString(-766321168), false, false);
            EcuSettingInput moveSlotOffsetSetting = new EcuSettingInput();
            moveSlotOffsetSetting.Bind(Owner.SettingsHandler[StringLookup.GetString(-766321251)]);
            // CreateOneLineControl takes a trailing integer that AddOneLineControl does not take;
            // the controls below pass 1, 10, 20 and 21, and several controls share the same value.
            optionHandler.OptionGrid.CreateOneLineControl(moveSlotOffsetSetting, StringLookup.GetString(-766321245), StringLookup.GetString(-766321225), 1);
            SettingComboBox2 quickEditDisplaySetting2 = new SettingComboBox2();
            quickEditDisplaySetting2.AddItem(StringLookup.GetString(-765986108), 0, (ParameterSlot)null);
            quickEditDisplaySetting2.AddItem(StringLookup.GetString(-766073557), 1, (ParameterSlot)null);
            quickEditDisplaySetting2.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766321064)]);
            optionHandler.OptionGrid.AddOneLineControl(quickEditDisplaySetting2, StringLookup.GetString(-766321043), string.Empty);
            SettingComboBox2 quickEditDisplaySetting3 = new SettingComboBox2();
            // Six-item combo whose entries store 0 through 5 in list order; the bound setting
            // receives the value of the chosen entry.
            quickEditDisplaySetting3.AddItem(StringLookup.GetString(-766321027), 0, (ParameterSlot)null);
            quickEditDisplaySetting3.AddItem(StringLookup.GetString(-766321151), 1, (ParameterSlot)null);
            quickEditDisplaySetting3.AddItem(StringLookup.GetString(-766321124), 2, (ParameterSlot)null);
            quickEditDisplaySetting3.AddItem(StringLookup.GetString(-766321129), 3, (ParameterSlot)null);
            quickEditDisplaySetting3.AddItem(StringLookup.GetString(-766321118), 4, (ParameterSlot)null);
            quickEditDisplaySetting3.AddItem(StringLookup.GetString(-766321091), 5, (ParameterSlot)null);
            quickEditDisplaySetting3.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766320952)]);
            optionHandler.OptionGrid.AddOneLineControl(quickEditDisplaySetting3, StringLookup.GetString(-766320944), string.Empty);
            EcuSettingInput moveSlotRowSetting = new EcuSettingInput();
            moveSlotRowSetting.Bind(Owner.SettingsHandler[StringLookup.GetString(-766320927)]);
            optionHandler.OptionGrid.CreateOneLineControl(moveSlotRowSetting, StringLookup.GetString(-766320907), StringLookup.GetString(-766321018), 10);
            EcuSettingInput moveSlotIndexSetting = new EcuSettingInput();
            moveSlotIndexSetting.Bind(Owner.SettingsHandler[StringLookup.GetString(-766320977)]);
            optionHandler.OptionGrid.CreateOneLineControl(moveSlotIndexSetting, StringLookup.GetString(-766320970), StringLookup.GetString(-766320826), 1);
            AutoSizeButton moveSlotWarning = new AutoSizeButton();
            // The button starts hidden with a transparent background and a width of 200; its Click
            // is wired to OnResetClick, which does nothing unless polling is active.
            moveSlotWarning.Visible = false;
            moveSlotWarning.BackColor = Color.Transparent;
            moveSlotWarning.Text = StringLookup.GetString(-766320810);
            moveSlotWarning.Width = 200;
            optionHandler.OptionGrid.CreateOneLineControl(moveSlotWarning, StringLookup.GetString(-766320769), string.Empty, 10);
            moveSlotWarning.Click += OnResetClick;
            optionHandler.OptionGrid.AddGroup(StringLookup.GetString(-766323737), false, false);
            optionHandler.SecondFlagSelector = new SettingComboBox2();
            // Uses the same two caption keys and values 0 and 1 as the first two-item combo above,
            // but binds a different setting key.
            optionHandler.SecondFlagSelector.AddItem(StringLookup.GetString(-766160180), 0, (ParameterSlot)null);
            optionHandler.SecondFlagSelector.AddItem(StringLookup.GetString(-766299448), 1, (ParameterSlot)null);
            optionHandler.SecondFlagSelector.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766320893)]);
            optionHandler.OptionGrid.CreateOneLineControl(optionHandler.SecondFlagSelector, StringLookup.GetString(-766320850), string.Empty, 20);
            EcuSettingInput requestBackSetting = new EcuSettingInput();
            requestBackSetting.Bind(Owner.SettingsHandler[StringLookup.GetString(-766320835)]);
            optionHandler.OptionGrid.CreateOneLineControl(requestBackSetting, StringLookup.GetString(-766320677), string.Empty, 21);
            EcuSettingInput requestConfigSetting = new EcuSettingInput();
            requestConfigSetting.Bind(Owner.SettingsHandler[StringLookup.GetString(-766320645)]);
            optionHandler.OptionGrid.CreateOneLineControl(requestConfigSetting, StringLookup.GetString(-766320763), StringLookup.GetString(-766087857), 21);
            optionHandler.OptionGrid.AddGroup(StringLookup.GetString(-766323132), false, false);
            // ChannelSelector is built from the form's RealtimeData with a true flag, then bound
            // to its setting in the same way as the other inputs.
            ChannelSelector quicklinkExportFileSetting = new ChannelSelector(Owner.RealtimeData, true);
            quicklinkExportFileSetting.Bind(Owner.SettingsHandler[StringLookup.GetString(-766174362)]);
            optionHandler.OptionGrid.CreateOneLineControl(quicklinkExportFileSetting, StringLookup.GetString(-766320745), StringLookup.GetString(-766320705), 20);
            EcuSettingInput saveCockpitSettingsSetting = new EcuSettingInput();
            saveCockpitSettingsSetting.Bind(Owner.SettingsHandler[StringLookup.GetString(-766336958)]);
            optionHandler.OptionGrid.CreateOneLineControl(saveCockpitSettingsSetting, StringLookup.GetString(-766336919), StringLookup.GetString(-766000775), 20);
            // CreateSettingBinding receives a key and the grid and returns the display control
            // that AddTableControl then places with four looked-up texts and the trailing 1.
            SettingsDisplayControl button = Owner.CreateSettingBinding(StringLookup.GetString(-766336912), optionHandler.OptionGrid);
            optionHandler.OptionGrid.AddTableControl(button, StringLookup.GetString(-766336998), StringLookup.GetString(-766336992), StringLookup.GetString(-766098938), StringLookup.GetString(-766098914), 1);
            // A single delegate instance is attached to five sources: SettingLoaded and
            // selection-committed on both flag selectors, plus SettingsHandler.LoadingCompleted.
            // Any one of them therefore reruns the same ApplyOptionLayout on the same handler
            // object.
            EventHandler CockpitQuickSettingEvent = optionHandler.ApplyOptionLayout;
            optionHandler.SecondFlagSelector.GetSetting().SettingLoaded += CockpitQuickSettingEvent;
            optionHandler.SecondFlagSelector.AddSelectionCommitted(CockpitQuickSettingEvent);
            optionHandler.FirstFlagSelector.GetSetting().SettingLoaded += CockpitQuickSettingEvent;
            optionHandler.FirstFlagSelector.AddSelectionCommitted(CockpitQuickSettingEvent);
            Owner.SettingsHandler.LoadingCompleted += CockpitQuickSettingEvent;
            // A direct call with the form as sender, so the page shows the current values straight
            // away and does not wait for the first event.
            CockpitQuickSettingEvent(Owner, EventArgs.Empty);
        }

        /// <summary>
        /// Queues command 5022 to the MAINECU controller with zero arguments, but only while
        /// Owner.PollingActive is true; a click while not polling returns without doing anything.
        /// </summary>
        internal void OnResetClick(object sender, EventArgs e)
        {
            if (Owner.PollingActive)
            {
                Owner.QueueCommandWithMask(ECUSetting.ControllerId.MAINECU, 5022, 0, 0, null);
            }
        }
    }

    /// <summary>
    /// Turns seven combo values into group visibility on Mask. Every group it touches ends each
    /// call in a state set during that call, so the result depends only on the current values.
    /// Example: mode 1, type 4, bank 2 shows groups 1, 13 and 300 and hides 11, 12 and 201.
    /// </summary>
    private sealed class ChannelMaskUpdater2
    {
        public SettingComboBox2 ModeSetting;

        public SettingComboBox2 TypeSetting;

        public SettingsLayout Mask;

        public SettingComboBox2 BankSetting;

        public SettingComboBox2 PhaseSetting;

        public SettingComboBox2 ExtraSetting;

        public SettingComboBox2 OptionASetting;

        public SettingComboBox2 OptionBSetting;

        /// <summary>
        /// Reached through Owner.Owner to check SettingsHandler.IsLoading before any group changes.
        /// </summary>
        public ControlLayoutBuilder Owner;

        internal void OnSettingChanged(object sender, EventArgs e)
        {
            if (Owner.Owner.SettingsHandler.IsLoading)
            {
                return;
            }
            // isSimple is true only when ModeSetting's value is exactly 1; it controls groups 201,
            // 202 and 300 to 302.
            bool isSimple = ModeSetting.GetSetting().ValueIntNoScaleNativeUnit == 1;
            if (TypeSetting.GetSetting().ValueIntNoScaleNativeUnit == 4)
            {
                Mask.ShowGroup(1);
            }
            else
            {
                Mask.HideGroup(1);
            }
            // Passes isSimple as the hidden flag for group 201.
            Mask.SetGroupHidden(201, isSimple);
            // Bank value 1 shows 11 and 12; value 2 shows only 13; any other value, including 0 or
            // one out of range, falls through to showing only 11.
            if (BankSetting.GetSetting().ValueIntNoScaleNativeUnit == 1)
            {
                Mask.ShowGroup(11);
                Mask.ShowGroup(12);
                Mask.HideGroup(13);
            }
            else if (BankSetting.GetSetting().ValueIntNoScaleNativeUnit == 2)
            {
                Mask.HideGroup(11);
                Mask.HideGroup(12);
                Mask.ShowGroup(13);
            }
            else
            {
                Mask.ShowGroup(11);
                Mask.HideGroup(12);
                Mask.HideGroup(13);
            }
            if (PhaseSetting.GetSetting().ValueIntNoScaleNativeUnit == 1)
            {
                Mask.ShowGroup(100);
            }
            else
            {
                Mask.HideGroup(100);
            }
            // Groups 200 and 202 are reset first and reopened only when ExtraSetting is 1. Group
            // 202 then follows isSimple, so Extra 1 with mode 1 shows 200 and leaves 202 hidden.
            Mask.HideGroup(200);
            Mask.HideGroup(202);
            if (ExtraSetting.GetSetting().ValueIntNoScaleNativeUnit == 1)
            {
                Mask.ShowGroup(200);
                Mask.SetGroupHidden(202, isSimple);
            }
            // Groups 300 to 302 are reset on each call; 301 and 302 can appear only while isSimple
            // holds and the matching option value equals 1.
            Mask.HideGroup(300);
            Mask.HideGroup(301);
            Mask.HideGroup(302);
            if (isSimple)
            {
                Mask.ShowGroup(300);
                if (OptionASetting.GetSetting().ValueIntNoScaleNativeUnit == 1)
                {
                    Mask.ShowGroup(301);
                }
                if (OptionBSetting.GetSetting().ValueIntNoScaleNativeUnit == 1)
                {
                    Mask.ShowGroup(302);
                }
            }
            // A single Relayout after all visibility changes, not one after each change.
            Mask.Relayout();
        }
    }

    /// <summary>
    /// Shows groups 101 through 100 plus the count from CountSetting, with the loop capping this at
    /// eight, and shows group 10 only when EnableSetting equals 255.
    /// </summary>
    private sealed class BitmaskUpdater
    {
        public EcuSettingInput CountSetting;
        public SettingsLayout Mask;

        public SettingComboBox2 EnableSetting;

        public SectionBuilder Owner;

        internal void OnSettingChanged(object sender, EventArgs e)
        {
            if (Owner.Owner.SettingsHandler.IsLoading)
            {
                return;
            }
            int trigmode = CountSetting.GetSetting().ValueIntNoScaleNativeUnit;
            // Example: count 3 shows 101 to 103 and hides 104 to 108; a count of 0 or below hides
            // all eight; 12 shows all eight, because the loop stops at 8.
            for (int n = 1; n <= 8; n++)
            {
                if (trigmode >= n)
                {
                    Mask.ShowGroup(100 + n);
                }
                else
                {
                    Mask.HideGroup(100 + n);
                }
            }

            Mask.HideGroup(10);
            // Group 10 is hidden first, so any EnableSetting value other than 255, including 0,
            // leaves it hidden.
            if (EnableSetting.GetSetting().ValueIntNoScaleNativeUnit == 255)
            {
                Mask.ShowGroup(10);
            }

            Mask.Relayout();
        }
    }

    private sealed class BindingRefresher
    {
        public DataPanel Page;

        public SettingsForm2 Owner;

        /// <summary>
        /// Each call builds a new SettingsLayout on Page with one group and one table control. It
        /// hands that control to Page.SetOwnerControl before calling Relayout.
        /// </summary>
        internal void OnRefresh(object sender, EventArgs e)
        {
            SettingsLayout knockSettingComponent = new SettingsLayout(Page);
            knockSettingComponent.AddGroup(StringLookup.GetString(-766403036), false, false);
            SettingsDisplayControl knockSetting = Owner.CreateSettingBinding(StringLookup.GetString(-766102033), knockSettingComponent);
            knockSettingComponent.AddTableControl(knockSetting, StringLookup.GetString(-766402855), StringLookup.GetString(-765993970), StringLookup.GetString(-766088011), StringLookup.GetString(-766310330));
            Page.SetOwnerControl(knockSetting);
            knockSettingComponent.Relayout();
        }
    }

    private sealed class FuelNodeState
    {
        public DataPanel Page;

        public SettingsForm2 Owner;

        /// <summary>
        /// Builds one ValueEditor per call: an input bound to SettingsHandler[key] and placed on
        /// the layout with the caption, and a transparent auto-sized button. Clicking the button
        /// runs editor.EditValue.
        /// </summary>
        internal void AddItem(SettingsLayout layout, string caption, string key)
        {
            ValueEditor editor = new ValueEditor();
            editor.Host = this;
            editor.ValueKey = key;
            editor.Builder = layout;
            editor.Anchor = new EcuSettingInput();
            // The key is read back from editor.ValueKey, so the binding and the editor always use
            // the same key.
            editor.Anchor.Bind(Owner.SettingsHandler[editor.ValueKey]);
            editor.Builder.AddOneLineControl(editor.Anchor, caption, StringLookup.GetString(-766086325));

            editor.Caption = new AutoSizeButton();
            editor.Caption.BackColor = Color.Transparent;
            editor.Caption.Text = StringLookup.GetString(-766261001);
            editor.Caption.AutoSize = true;
            // The button is added straight to Page.Controls, outside the layout's rows. Its
            // PlaceLabel handler is registered through AddChangedHandler on the layout.
            Page.Controls.Add(editor.Caption);
            editor.Caption.Click += editor.EditValue;
            editor.Builder.AddChangedHandler(editor.PlaceLabel);
        }
    }

    /// <summary>
    /// Hides groups 1 to 4, 11 and 100, then reopens them from several independent tests, so the
    /// shown set is the union of the tests that match. Example: one setting at 109 and another at
    /// 156 leave 2, 3, 4 and 11 shown.
    /// </summary>
    private sealed class FilterUpdater
    {
        public SettingsLayout Mask;

        public SettingComboBox2 EnableSetting;

        /// <summary>
        /// Stored delegate that Subscribe attaches; every setting passed to Subscribe gets this
        /// same instance.
        /// </summary>
        public EventHandler SettingChangedHandler;

        public FormLayoutBuilder2 Owner;

        internal void OnSettingChanged(object sender, EventArgs e)
        {
            if (Owner.Owner.SettingsHandler.IsLoading)
            {
                return;
            }

            Mask.HideGroup(1);
            Mask.HideGroup(2);
            Mask.HideGroup(3);
            Mask.HideGroup(4);
            Mask.HideGroup(11);
            Mask.HideGroup(100);

            // When the parameter panel's value is in Map10, groups 2 and 3 are shown and 13 to 15
            // are hidden. Those three are not reset at the top, so for other values they keep
            // whatever state they already had.
            if (LookupTables.SignalIds.SignalSubsets.Map10.Contains(Owner.Owner.parameterPanel.GetSetting().ValueIntNoScaleNativeUnit))
            {
                Mask.ShowGroup(2);
                Mask.ShowGroup(3);
                Mask.HideGroup(13);
                Mask.HideGroup(14);
                Mask.HideGroup(15);
            }

            // Any non-zero EnableSetting value shows group 1.
            if (EnableSetting.GetSetting().ValueIntNoScaleNativeUnit != 0)
            {
                Mask.ShowGroup(1);
            }

            // Each of these three scans walks all of AllSettings on every call and matches any
            // setting whose value equals 109, 156 or 230, no matter which setting holds it.
            if (Owner.Owner.AllSettings.Any((ECUSetting setting) => setting.ValueIntNoScaleNativeUnit == 109))
            {
                Mask.ShowGroup(2);
                Mask.ShowGroup(11);
            }

            if (Owner.Owner.AllSettings.Any((ECUSetting setting) => setting.ValueIntNoScaleNativeUnit == 156))
            {
                Mask.ShowGroup(3);
                Mask.ShowGroup(4);
                Mask.ShowGroup(11);
            }

            if (Owner.Owner.AllSettings.Any((ECUSetting setting) => setting.ValueIntNoScaleNativeUnit == 230))
            {
                Mask.ShowGroup(100);
            }

            Mask.Relayout();
        }

        /// <summary>
        /// Adds SettingChangedHandler to the setting's SettingChanged event. If the field is still
        /// null nothing is attached, and subscribing the same setting twice makes the handler run
        /// twice per change.
        /// </summary>
        internal void Subscribe(ECUSetting setting)
        {
            setting.SettingChanged += SettingChangedHandler;
        }
    }

    private sealed class ModeUpdater
    {
        public SettingComboBox2 ModeSetting;

        public SettingsLayout Mask;

        public SettingComboBox2 OptionSetting;

        public IgnitionNodeState Owner;

        /// <summary>
        /// Mode 0 shows group 1 and hides 2, and any other mode does the reverse. Option 0 leaves
        /// 21 and 22 hidden, option 2 shows both, and any other non-zero value shows only 21.
        /// </summary>
        internal void OnSettingChanged(object sender, EventArgs e)
        {
            if (Owner.Owner.SettingsHandler.IsLoading)
            {
                return;
            }

            if (ModeSetting.GetSetting().ValueIntNoScaleNativeUnit == 0)
            {
                Mask.HideGroup(2);
                Mask.ShowGroup(1);
            }
            else
            {
                Mask.ShowGroup(2);
                Mask.HideGroup(1);
            }

            Mask.HideGroup(21);
            Mask.HideGroup(22);

            if (OptionSetting.GetSetting().ValueIntNoScaleNativeUnit != 0)
            {
                if (OptionSetting.GetSetting().ValueIntNoScaleNativeUnit == 2)
                {
                    Mask.ShowGroup(22);
                }
                Mask.ShowGroup(21);
            }

            Mask.Relayout();
        }
    }

    private sealed class ChartBuilder
    {
        public DataPanel Page;

        public SettingsForm2 Owner;

        /// <summary>
        /// Builds a selector group, then twelve input rows whose keys and captions end in the index
        /// 1 to 12, then twelve table groups. It wires UpdateRows to four event sources and runs it
        /// once.
        /// </summary>
        internal void OnLoad(object sender, EventArgs e)
        {
            RowsUpdateHandler idleSo = new RowsUpdateHandler();
            idleSo.Context = this;
            idleSo.Layout = new SettingsLayout(Page);
            idleSo.Layout.AddGroup(StringLookup.GetString(-766430398), false, false);
            idleSo.Selector = new SettingComboBox2();
            idleSo.Selector.AddItem(StringLookup.GetString(-766301270), 0, (ParameterSlot)null);
            idleSo.Selector.AddItem(StringLookup.GetString(-766430878), 1, (ParameterSlot)null);
            idleSo.Selector.AddItem(StringLookup.GetString(-766430963), 2, (ParameterSlot)null);
            idleSo.Selector.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766095586)]);
            idleSo.Layout.AddOneLineControl(idleSo.Selector, StringLookup.GetString(-766430344), string.Empty);
            // This AddGroup overload takes a group id, 1 here, before the two flags.
            idleSo.Layout.AddGroup(StringLookup.GetString(-766366425), 1, false, false);
            for (int i = 1; i < 13; i++)
            {
                EcuSettingInput rpmSetting = new EcuSettingInput();
                // The key is a looked-up prefix followed by the index, so for i = 3 it ends in
                // "3"; the inputs pass 101 to 112 as the trailing integer.
                rpmSetting.Bind(Owner.SettingsHandler[StringLookup.GetString(-766095405) + i.ToString()]);
                idleSo.Layout.CreateOneLineControl(rpmSetting, StringLookup.GetString(-766376049) + i.ToString() + StringLookup.GetString(-766417445), StringLookup.GetString(-766430461), 100 + i);
            }
            for (int i = 1; i <= 12; i++)
            {
                // Table groups get ids 201 to 212, and each table control passes the same 200 + i,
                // so row i and its table share their index.
                idleSo.Layout.AddGroup(StringLookup.GetString(-766376049) + i.ToString() + StringLookup.GetString(-766430422), 200 + i, false, false);
                SettingsDisplayControl knockSetting = Owner.CreateSettingBinding(StringLookup.GetString(-766430408) + i.ToString() + StringLookup.GetString(-766353337), idleSo.Layout);

                idleSo.Layout.AddTableControl(knockSetting, StringLookup.GetString(-766430271), StringLookup.GetString(-766430461), StringLookup.GetString(-766098938), StringLookup.GetString(-766098914), 200 + i);
            }

            EventHandler knockEvent = idleSo.UpdateRows;
            idleSo.Selector.GetSetting().SettingLoaded += knockEvent;
            idleSo.Selector.AddSelectionCommitted(knockEvent);
            // GroupUpdater reads this same key as its channel count; a change to that setting also
            // reruns UpdateRows.
            Owner.SettingsHandler[StringLookup.GetString(-766095579)].SettingChanged += knockEvent;
            Owner.SettingsHandler.LoadingCompleted += knockEvent;
            // Direct call with the form as sender, so the rows match the current values before any
            // event fires.
            knockEvent(Owner, EventArgs.Empty);
        }
    }

    private sealed class CustomPageState
    {
        public SettingComboBox2 Setting;

        public SettingsLayout Mask;

        public SettingsPageBuilder Owner;

        /// <summary>
        /// Value 0 hides group 10; any other value shows it.
        /// </summary>
        internal void OnSettingChanged(object sender, EventArgs e)
        {
            if (Owner.Owner.SettingsHandler.IsLoading)
            {
                return;
            }

            if (Setting.GetSetting().ValueIntNoScaleNativeUnit == 0)
            {
                Mask.HideGroup(10);
            }
            else
            {
                Mask.ShowGroup(10);
            }

            Mask.Relayout();
        }
    }

    private sealed class ChannelHost
    {
        public DataPanel Page;

        public SettingsForm2 Owner;

        /// <summary>
        /// Chooses which controller's copy of the setting gets bound; it is passed as the second
        /// indexer argument.
        /// </summary>
        public ECUSetting.ControllerId Target;

        /// <summary>
        /// Each click builds a new layout on Page with one input bound to the Target controller's
        /// setting. It also adds one more LoadingCompleted subscription, so every click adds
        /// another subscription.
        /// </summary>
        internal void OnClick(object sender, EventArgs e)
        {
            DeferredLayoutHandler modelSelect = new DeferredLayoutHandler();
            modelSelect.Source = this;
            SettingsLayout modelSelectionSetting = new SettingsLayout(Page);
            modelSelect.Layout = modelSelectionSetting;
            modelSelect.Layout.AddGroup(StringLookup.GetString(-766345285), false, false);
            EcuSettingInput modelSelectionConfiguration = new EcuSettingInput();
            modelSelectionConfiguration.Bind(Owner.SettingsHandler[StringLookup.GetString(-766361214), Target]);
            modelSelect.Layout.CreateOneLineControl(modelSelectionConfiguration, StringLookup.GetString(-766361174), StringLookup.GetString(-766361167), 1);
            EventHandler modelSelectEvent = modelSelect.CompleteLayoutWhenReady;
            Owner.SettingsHandler.LoadingCompleted += modelSelectEvent;
            // Called directly once, as well as being hooked to LoadingCompleted.
            modelSelectEvent(Owner, EventArgs.Empty);
        }
    }

    private sealed class RefreshHandler
    {
        public SettingsLayout Mask;

        public ControlPanelBuilder Owner;

        /// <summary>
        /// Only calls Relayout outside a load and changes no group visibility; unlike the others,
        /// it reaches the form through Owner.Form.
        /// </summary>
        internal void OnSettingChanged(object sender, EventArgs e)
        {
            if (Owner.Form.SettingsHandler.IsLoading)
            {
                return;
            }

            Mask.Relayout();
        }
    }

    private sealed class EcuSettingPageState
    {
        public SettingsLayout Mask;

        public SettingComboBox2 EnableSetting;

        public List<SettingComboBox2> ItemSettings;

        public CylinderTablePageLoader Owner;

        /// <summary>
        /// For each item n, counting from 0, it manages groups n*10+10 and n*10+11. Both are hidden
        /// first; the first shows when EnableSetting is non-zero, and the second also when that
        /// item's value is 2. Example: three items, enable 1, values 2, 0, 2 show 10, 11, 20, 30
        /// and 31. An empty list only triggers Relayout.
        /// </summary>
        internal void OnSettingChanged(object sender, EventArgs e)
        {
            if (Owner.OwnerForm.SettingsHandler.IsLoading)
            {
                return;
            }

            for (int n = 0; n < ItemSettings.Count; n++)
            {
                Mask.HideGroup(n * 10 + 10);
                Mask.HideGroup(n * 10 + 11);
                if (EnableSetting.GetSetting().ValueIntNoScaleNativeUnit != 0)
                {
                    Mask.ShowGroup(n * 10 + 10);
                    if (ItemSettings[n].GetSetting().ValueIntNoScaleNativeUnit == 2)
                    {
                        Mask.ShowGroup(n * 10 + 11);
                    }
                }
            }

            Mask.Relayout();
        }
    }

    private sealed class TablePageState
    {
        public SettingsLayout Mask;

        public SettingComboBox2 ModeSetting;

        public GroupContext2 Owner;

        /// <summary>
        /// Exactly one of groups 21 and 22 ends shown: 22 when the mode is 1, and 21 for any other
        /// value, including 0.
        /// </summary>
        internal void OnSettingChanged(object sender, EventArgs e)
        {
            if (Owner.OwnerForm.SettingsHandler.IsLoading)
            {
                return;
            }

            Mask.HideGroup(21);
            Mask.HideGroup(22);
            if (ModeSetting.GetSetting().ValueIntNoScaleNativeUnit == 1)
            {
                Mask.ShowGroup(22);
            }
            else
            {
                Mask.ShowGroup(21);
            }

            Mask.Relayout();
        }
    }

    private sealed class PairUpdater
    {
        public SettingsLayout Mask;

        public SettingComboBox2 EnableSetting;

        public StatusPanelBuilder Owner;

        /// <summary>
        /// Exactly one of groups 101 and 102 ends shown: 101 when the value is 0, and 102 for any
        /// non-zero value.
        /// </summary>
        internal void OnSettingChanged(object sender, EventArgs e)
        {
            if (Owner.Owner.SettingsHandler.IsLoading)
            {
                return;
            }

            Mask.HideGroup(101);
            Mask.HideGroup(102);
            if (EnableSetting.GetSetting().ValueIntNoScaleNativeUnit == 0)
            {
                Mask.ShowGroup(101);
            }
            else
            {
                Mask.ShowGroup(102);
            }

            Mask.Relayout();
        }
    }

    private sealed class FileActionHandler
    {
        public SettingComboBox2 EnableSetting;

        public SettingsLayout Mask;

        public SettingComboBox2 OptionSetting;

        public ParameterPanelScope Owner;

        /// <summary>
        /// Has no IsLoading guard. A selected value of 0 returns silently. Otherwise it looks up a
        /// ConfigInfo by that index and a fixed key, then either loads its Source as a partial
        /// settings file or shows an information message that contains the index when no config
        /// matches.
        /// </summary>
        internal void OnFileSelected(object sender, EventArgs e)
        {
            int noteSettingIndex = EnableSetting.GetSelectedValue();

            if (noteSettingIndex != 0)
            {
                ConfigInfo note = Owner.Owner.ConfigStore.FindConfig(noteSettingIndex, StringLookup.GetString(-766310889));
                if (note != null)
                {
                    Owner.Owner.SettingsHandler.LoadPartialSettingsFromFile(note.Source);
                }
                else
                {
                    MessageBoxHelper.ShowMessage(StringLookup.GetString(-766309939) + noteSettingIndex.ToString() + StringLookup.GetString(-766309911), string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Asterisk, string.Empty, string.Empty, string.Empty, null, null, null);
                }
            }
        }

        /// <summary>
        /// Group 1234 is shown and groups 198 and 199 are hidden on every call, whatever the
        /// values. With enable 0, group 100 shows, plus 101 for option 0 or 102 otherwise. A
        /// non-zero enable leaves 100 to 102 hidden.
        /// </summary>
        internal void OnSettingChanged(object sender, EventArgs e)
        {
            if (Owner.Owner.SettingsHandler.IsLoading)
            {
                return;
            }

            Mask.HideGroup(100);
            Mask.HideGroup(101);
            Mask.HideGroup(102);
            Mask.ShowGroup(1234);
            Mask.HideGroup(198);
            Mask.HideGroup(199);
            if (EnableSetting.GetSetting().ValueIntNoScaleNativeUnit == 0)
            {
                Mask.ShowGroup(100);
                if (OptionSetting.GetSetting().ValueIntNoScaleNativeUnit == 0)
                {
                    Mask.ShowGroup(101);
                }
                else
                {
                    Mask.ShowGroup(102);
                }
            }

            Mask.Relayout();
        }
    }

    private sealed class CloseHandler
    {
        public SettingsLayout Mask;

        public DialogBuilderHandler Owner;

        /// <summary>
        /// Ignores its sender and event arguments and only calls Relayout when no load is in
        /// progress.
        /// </summary>
        internal void OnClosed(object sender, EventArgs e)
        {
            if (Owner.Owner.SettingsHandler.IsLoading)
            {
                return;
            }

            Mask.Relayout();
        }
    }

    /// <summary>
    /// Sets many group families from combo values and SettingsHandler entries. Each family is
    /// hidden first and then shown from the current values, so the result does not depend on
    /// earlier calls. ItemSettings must hold at least two entries, because indexes 0 and 1 are read
    /// directly.
    /// </summary>
    private sealed class GroupUpdater
    {
        public SettingsLayout Mask;

        public List<SettingComboBox2> ItemSettings;

        public SettingComboBox2 SettingA;

        public SettingComboBox2 SettingB;

        public SettingComboBox2 FlagSetting;

        public SettingComboBox2 ModeSetting;

        public SettingComboBox2 LinkSetting;

        public ColumnAvailabilityUpdater Owner;

        internal void OnSettingChanged(object sender, EventArgs e)
        {
            if (Owner.Owner.SettingsHandler.IsLoading)
            {
                return;
            }

            Mask.HideGroup(111);
            // Group 111 follows the result of HasMatchingValue for ItemSettings with 19.
            if (Owner.Owner.HasMatchingValue(ItemSettings, 19))
            {
                Mask.ShowGroup(111);
            }

            Mask.HideGroup(301);
            for (int i = 1; i <= 8; i++)
            {
                Mask.HideGroup(310 + i);
            }

            // When SettingA is non-zero, groups 311 up to 310 + min(B + 1, 8) show, so B = 2 gives
            // 311 to 313. Group 301 shows if any of those indexes has its per-index setting
            // (prefix key plus n) equal to 1.
            if (SettingA.GetSetting().ValueIntNoScaleNativeUnit != 0)
            {
                for (int n = 1; n <= Math.Min(SettingB.GetSetting().ValueIntNoScaleNativeUnit + 1, 8); n++)
                {
                    Mask.ShowGroup(310 + n);

                    if (Owner.Owner.SettingsHandler[StringLookup.GetString(-766418420) + n.ToString()].ValueIntNoScaleNativeUnit == 1)
                    {
                        Mask.ShowGroup(301);
                    }
                }
            }

            Mask.HideGroup(401);
            // Any non-zero FlagSetting value shows group 401.
            if (FlagSetting.GetSetting().ValueIntNoScaleNativeUnit != 0)
            {
                Mask.ShowGroup(401);
            }

            Mask.HideGroup(201);
            Mask.HideGroup(202);

            if (ModeSetting.GetSetting().ValueIntNoScaleNativeUnit == 2)
            {
                Mask.ShowGroup(201);
            }

            // Mode 2 shows both 201 and 202, mode 1 shows only 202, and any other mode shows
            // neither.
            if (ModeSetting.GetSetting().ValueIntNoScaleNativeUnit == 1 || ModeSetting.GetSetting().ValueIntNoScaleNativeUnit == 2)
            {
                Mask.ShowGroup(202);
            }

            Mask.HideGroup(10);
            Mask.HideGroup(101);
            Mask.HideGroup(102);
            Mask.HideGroup(12);
            Mask.HideGroup(11);
            Mask.HideGroup(13);
            Mask.HideGroup(25);
            // This branch opens when either of the first two items is 1. On MINI only 25 shows.
            // Otherwise 10 shows, plus 102 on GEN2 or 101 elsewhere. If LinkSetting is also 1, 12
            // shows, with 11 for item 0 and 13 for item 1.
            if (ItemSettings[0].GetSetting().ValueIntNoScaleNativeUnit == 1 || ItemSettings[1].GetSetting().ValueIntNoScaleNativeUnit == 1)
            {
                if (Owner.Owner.SettingsHandler.isMINI)
                {
                    Mask.ShowGroup(25);
                }
                else
                {
                    Mask.ShowGroup(10);
                    if (Owner.Owner.SettingsHandler.isGEN2)
                    {
                        Mask.ShowGroup(102);
                    }
                    else
                    {
                        Mask.ShowGroup(101);
                    }
                    if (LinkSetting.GetSetting().ValueIntNoScaleNativeUnit == 1)
                    {
                        Mask.ShowGroup(12);
                        if (ItemSettings[0].GetSetting().ValueIntNoScaleNativeUnit == 1)
                        {
                            Mask.ShowGroup(11);
                        }
                        if (ItemSettings[1].GetSetting().ValueIntNoScaleNativeUnit == 1)
                        {
                            Mask.ShowGroup(13);
                        }
                    }
                }
            }

            // Groups 2001 to 2016 are reset, then 2001 through 2000 + channelCount are shown; a
            // count of 4 shows 2001 to 2004, and 0 or a negative count shows none.
            for (int ct = 1; ct <= 16; ct++)
            {
                Mask.HideGroup(2000 + ct);
            }
            int channelCount = Owner.Owner.SettingsHandler[StringLookup.GetString(-766095579)].ValueIntNoScaleNativeUnit;
            for (int i = 1; i <= channelCount; i++)
            {
                Mask.ShowGroup(2000 + i);
            }

            // Groups 1002 to 1008 are reset, then 1002 through 1001 + (B + 1) are shown; B = 3
            // shows 1002 to 1004, and B = 0 shows none of them.
            for (int i = 2; i <= 8; i++)
            {
                Mask.HideGroup(1000 + i);
            }
            for (int i = 2; i <= SettingB.GetSetting().ValueIntNoScaleNativeUnit + 1; i++)
            {
                Mask.ShowGroup(1000 + i);
            }

            // One Relayout after every family has been set.
            Mask.Relayout();
        }
    }

    private sealed partial class MainPanelBuilder
    {
        public DataPanel Page;

        public SettingsForm2 Host;

        public double Value;

        public string Text;
    }
}
