/*
 * Builds and refreshes pages of a settings window through small nested state classes. Each build
 * method creates controls, binds each one to an entry of the form's SettingsHandler, and adds it
 * to a SettingsLayout. It then attaches one refresh delegate to a setting's SettingLoaded event,
 * to the control's committed-selection hook and to the handler's LoadingCompleted event, and calls
 * that delegate once so the page matches the current values. Refresh methods hide a set of layout
 * groups, show only the ones the current selections call for, and finish with Relayout. Other
 * members rebuild combo lists from saved captions, open help, and compile a channel script.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

public sealed partial class SettingsForm2 : Form
{
    private sealed partial class HeaderClosure
    {
        /// <summary>
        /// Fills Context with a read-only text group and a column of combo boxes, each bound to one
        /// setting key. The second AddItem argument is the number paired with each caption, so it
        /// need not be a running index: combo5 pairs its captions with 0, 17 and 69 to 75. Items
        /// are added before BindSetting, and Relayout runs once after all rows exist.
        /// </summary>
        internal void BuildLayout(object e, EventArgs p)
        {
            // The layout places everything it adds on Context, so Context must be set before this
            // handler runs.
            SettingsLayout layout = new SettingsLayout(Context);
            layout.AddGroup(StringLookup.GetString(-766437717), false, false);
            Label label = new Label();
            label.ForeColor = Color.White;
            label.AutoSize = true;
            // The label shows two strings on separate lines, joined with Environment.NewLine, and
            // sizes itself to fit them.
            label.Text = StringLookup.GetString(-766437556) + Environment.NewLine + StringLookup.GetString(-766437632);
            // Both text arguments are empty here, while the combo rows below pass a caption in the
            // first one.
            layout.AddOneLineControl(label, string.Empty, string.Empty);
            layout.AddGroup(StringLookup.GetString(-766437409), false, false);
            SettingComboBox2 combo = new SettingComboBox2();
            combo.AddItem(StringLookup.GetString(-766437401), 0);
            combo.AddItem(StringLookup.GetString(-766437489), 1);
            combo.AddItem(StringLookup.GetString(-766437462), 2);
            combo.AddItem(StringLookup.GetString(-766437451), 3);
            combo.AddItem(StringLookup.GetString(-766437296), 4);
            combo.AddItem(StringLookup.GetString(-766437253), 5);
            combo.AddItem(StringLookup.GetString(-766437370), 6);
            combo.AddItem(StringLookup.GetString(-766437343), 7);
            combo.AddItem(StringLookup.GetString(-766437172), 8);
            // Binding happens only after the nine items exist, so any stored value from 0 to 8 has
            // a matching entry when the setting is applied.
            combo.BindSetting(Form.SettingsHandler[StringLookup.GetString(-766437161)]);
            layout.AddOneLineControl(combo, StringLookup.GetString(-766437121), string.Empty);
            SettingComboBox2 combo2 = new SettingComboBox2();
            combo2.AddItem(StringLookup.GetString(-766437244), 0);
            combo2.AddItem(StringLookup.GetString(-766437201), 1);
            combo2.AddItem(StringLookup.GetString(-766437046), 2);
            combo2.AddItem(StringLookup.GetString(-766437035), 3);
            combo2.AddItem(StringLookup.GetString(-766437008), 4);
            combo2.AddItem(StringLookup.GetString(-766437093), 5);
            combo2.AddItem(StringLookup.GetString(-766437082), 6);
            combo2.AddItem(StringLookup.GetString(-766436927), 7);
            combo2.BindSetting(Form.SettingsHandler[StringLookup.GetString(-766436884)]);
            layout.AddOneLineControl(combo2, StringLookup.GetString(-766436876), string.Empty);
            layout.AddGroup(StringLookup.GetString(-766436966), false, false);
            SettingComboBox2 combo3 = new SettingComboBox2();
            // Combo3, combo4, combo6, combo7, combo9 and combo10 all reuse the same two captions
            // for 0 and 1; only the bound setting key and the row caption differ.
            combo3.AddItem(StringLookup.GetString(-766160180), 0);
            combo3.AddItem(StringLookup.GetString(-766299448), 1);
            combo3.BindSetting(Form.SettingsHandler[StringLookup.GetString(-766436954)]);
            layout.AddOneLineControl(combo3, StringLookup.GetString(-766436786), string.Empty);
            SettingComboBox2 combo4 = new SettingComboBox2();
            combo4.AddItem(StringLookup.GetString(-766160180), 0);
            combo4.AddItem(StringLookup.GetString(-766299448), 1);
            combo4.BindSetting(Form.SettingsHandler[StringLookup.GetString(-766436778)]);
            layout.AddOneLineControl(combo4, StringLookup.GetString(-766436738), string.Empty);
            SettingComboBox2 combo5 = new SettingComboBox2();
            combo5.AddItem(StringLookup.GetString(-766160180), 0);
            combo5.AddItem(StringLookup.GetString(-766436858), 17);
            combo5.AddItem(StringLookup.GetString(-766436804), 69);
            combo5.AddItem(StringLookup.GetString(-766436629), 70);
            combo5.AddItem(StringLookup.GetString(-766436717), 71);
            combo5.AddItem(StringLookup.GetString(-766436540), 72);
            combo5.AddItem(StringLookup.GetString(-766436491), 73);
            combo5.AddItem(StringLookup.GetString(-766436570), 74);
            combo5.AddItem(StringLookup.GetString(-766436393), 75);
            combo5.BindSetting(Form.SettingsHandler[StringLookup.GetString(-766436456)]);
            layout.AddOneLineControl(combo5, StringLookup.GetString(-766436448), string.Empty);
            SettingComboBox2 combo6 = new SettingComboBox2();
            combo6.AddItem(StringLookup.GetString(-766160180), 0);
            combo6.AddItem(StringLookup.GetString(-766299448), 1);
            combo6.BindSetting(Form.SettingsHandler[StringLookup.GetString(-766436280)]);
            layout.AddOneLineControl(combo6, StringLookup.GetString(-766436272), string.Empty);
            SettingComboBox2 combo7 = new SettingComboBox2();
            combo7.AddItem(StringLookup.GetString(-766160180), 0);
            combo7.AddItem(StringLookup.GetString(-766299448), 1);
            combo7.BindSetting(Form.SettingsHandler[StringLookup.GetString(-766436232)]);
            layout.AddOneLineControl(combo7, StringLookup.GetString(-766436352), string.Empty);
            SettingComboBox2 combo8 = new SettingComboBox2();
            // Combo8 starts with the same caption for 0 as the two-choice boxes, then adds three
            // more choices numbered 1 to 3.
            combo8.AddItem(StringLookup.GetString(-766160180), 0);
            combo8.AddItem(StringLookup.GetString(-766436310), 1);
            combo8.AddItem(StringLookup.GetString(-766436300), 2);
            combo8.AddItem(StringLookup.GetString(-766436141), 3);
            combo8.BindSetting(Form.SettingsHandler[StringLookup.GetString(-766436110)]);
            layout.AddOneLineControl(combo8, StringLookup.GetString(-766436195), string.Empty);
            SettingComboBox2 combo9 = new SettingComboBox2();
            combo9.AddItem(StringLookup.GetString(-766160180), 0);
            combo9.AddItem(StringLookup.GetString(-766299448), 1);
            combo9.BindSetting(Form.SettingsHandler[StringLookup.GetString(-766436168)]);
            layout.AddOneLineControl(combo9, StringLookup.GetString(-766436029), string.Empty);
            SettingComboBox2 combo10 = new SettingComboBox2();
            combo10.AddItem(StringLookup.GetString(-766160180), 0);
            combo10.AddItem(StringLookup.GetString(-766299448), 1);
            combo10.BindSetting(Form.SettingsHandler[StringLookup.GetString(-766435986)]);
            // This is the only row in the method that passes a non-empty third string to
            // AddOneLineControl.
            layout.AddOneLineControl(combo10, StringLookup.GetString(-766435978), StringLookup.GetString(-766436066));
            layout.Relayout();
        }
    }

    /// <summary>
    /// Holds one numbered entry of a repeated block of settings. Every setting key is built as a
    /// prefix, then Index, then a suffix, so Index picks which block of settings the controls read
    /// and write.
    /// </summary>
    private sealed class LoadContext2
    {
        public int Index;

        public SettingsForm2 Form;

        public DataPanel Host;

        /// <summary>
        /// Renames Host to a caption built from a fixed string plus Index. When the entry's name
        /// setting is not empty, that name is appended between an opening and a closing string.
        /// With Index 3 and a stored name N, the caption is the prefix, 3, the opening string, N
        /// and the closing string. With an empty name it is only the prefix and 3.
        /// </summary>
        internal void UpdateValueLabel(object e, EventArgs p)
        {
            string text = StringLookup.GetString(-766365790) + Index;
            // The same key is built twice, once for this test and once to read the value for the
            // caption.
            if (Form.SettingsHandler[StringLookup.GetString(-766365624) + Index + StringLookup.GetString(-766000347)].ValueString != string.Empty)
            {
                text = text + StringLookup.GetString(-765987775) + Form.SettingsHandler[StringLookup.GetString(-766365624) + Index + StringLookup.GetString(-766000347)].ValueString + StringLookup.GetString(-766025061);
            }
            Host.Rename(text);
        }

        /// <summary>
        /// Builds the editor for entry Index inside Host. A SpeedWatcher keeps a link back to this
        /// context, its own layout and the mode combo, then the rows are added: two text boxes, the
        /// mode combo, a channel selector, a three-choice combo and an ECU input. Each row is bound
        /// to the key prefix, Index and a distinct suffix. The watcher's OnLoadedRefresh is
        /// attached to three sources and then called once with Form as sender.
        /// </summary>
        internal void BuildValueEditor(object e, EventArgs p)
        {
            SpeedWatcher watcher = new SpeedWatcher();
            watcher.Context = this;
            // The layout is anchored to Host, the same panel that UpdateValueLabel renames.
            watcher.Layout = new SettingsLayout(Host);
            watcher.Layout.AddGroup(StringLookup.GetString(-766365604) + Index, false, false);
            SettingTextBox textBox = new SettingTextBox();
            textBox.BindSetting(Form.SettingsHandler[StringLookup.GetString(-766365624) + Index + StringLookup.GetString(-766000347)]);
            watcher.Layout.AddOneLineControl(textBox, StringLookup.GetString(-765988722), string.Empty);
            SettingTextBox textBox2 = new SettingTextBox();
            textBox2.BindSetting(Form.SettingsHandler[StringLookup.GetString(-766365624) + Index + StringLookup.GetString(-766366137)]);
            watcher.Layout.AddOneLineControl(textBox2, StringLookup.GetString(-766349493), string.Empty);
            // The combo is stored on the watcher rather than in a local, so it stays reachable
            // through the watcher after this method returns.
            watcher.ValuePanel = new SettingComboBox2();
            watcher.ValuePanel.AddItem(StringLookup.GetString(-766160180), 0);
            watcher.ValuePanel.AddItem(StringLookup.GetString(-766300574), 1);
            watcher.ValuePanel.BindSetting(Form.SettingsHandler[StringLookup.GetString(-766365624) + Index + StringLookup.GetString(-766299450)]);
            watcher.Layout.AddOneLineControl(watcher.ValuePanel, StringLookup.GetString(-766300574), string.Empty);
            // The channel selector is built from the form's RealtimeData and bound with Bind, not
            // BindSetting.
            ChannelSelector channelSelector = new ChannelSelector(Form.RealtimeData);
            channelSelector.Bind(Form.SettingsHandler[StringLookup.GetString(-766365624) + Index + StringLookup.GetString(-766365574)]);
            // The last three rows are added with CreateOneLineControl and an extra argument of
            // 100, unlike the earlier rows, which use AddOneLineControl.
            watcher.Layout.CreateOneLineControl(channelSelector, StringLookup.GetString(-766299319), string.Empty, 100);
            SettingComboBox2 combo = new SettingComboBox2();
            combo.AddItem(StringLookup.GetString(-766365686), 0);
            combo.AddItem(StringLookup.GetString(-766365678), 1);
            combo.AddItem(StringLookup.GetString(-766365639), 2);
            combo.BindSetting(Form.SettingsHandler[StringLookup.GetString(-766365624) + Index + StringLookup.GetString(-766365489)]);
            watcher.Layout.CreateOneLineControl(combo, StringLookup.GetString(-766349493), string.Empty, 100);
            EcuSettingInput input = new EcuSettingInput();
            input.Bind(Form.SettingsHandler[StringLookup.GetString(-766365624) + Index + StringLookup.GetString(-766365474)]);
            watcher.Layout.CreateOneLineControl(input, StringLookup.GetString(-766262644), string.Empty, 100);
            // One delegate instance is used for all three subscriptions, so each event runs the
            // same watcher method.
            EventHandler eventHandler = watcher.OnLoadedRefresh;
            watcher.ValuePanel.GetSetting().SettingLoaded += eventHandler;
            watcher.ValuePanel.AddSelectionCommitted(eventHandler);
            Form.SettingsHandler.LoadingCompleted += eventHandler;
            // Runs the refresh straight away, so the page is correct even when no load or
            // selection event fires afterwards.
            eventHandler(Form, EventArgs.Empty);
        }
    }

    /// <summary>
    /// Holds the panel and form that BuildSelectionDialog needs when it runs as an event callback.
    /// </summary>
    private sealed class ControlHost
    {
        public DataPanel Host;

        public SettingsForm2 Form;

        /// <summary>
        /// Builds a page in Host with a three-choice source combo and a table control from
        /// CreateSettingBinding. A SingleUnitSyncHandler keeps the layout as Target and the combo
        /// as Source. HandleSourceChanged is subscribed to the combo's SettingLoaded event, its
        /// committed selection and the handler's LoadingCompleted event. Here Relayout runs before
        /// the first direct call of that handler.
        /// </summary>
        internal void BuildSelectionDialog(object e, EventArgs p)
        {
            SingleUnitSyncHandler handler = new SingleUnitSyncHandler();
            handler.Host = this;
            handler.Target = new SettingsLayout(Host);
            handler.Target.AddGroup(StringLookup.GetString(-766373641), false, false);
            handler.Source = new SettingComboBox2();
            handler.Source.AddItem(StringLookup.GetString(-766373729), 0);
            handler.Source.AddItem(StringLookup.GetString(-766373558), 1);
            handler.Source.AddItem(StringLookup.GetString(-766373507), 2);
            handler.Source.BindSetting(Form.SettingsHandler[StringLookup.GetString(-766373591)]);
            handler.Target.AddOneLineControl(handler.Source, StringLookup.GetString(-766373641), string.Empty);
            // CreateSettingBinding receives the Target layout as well as a setting key, and its
            // control is then added as a table row with four captions and a final argument of 1.
            SettingsDisplayControl display = Form.CreateSettingBinding(StringLookup.GetString(-766102466), handler.Target);
            handler.Target.AddTableControl(display, StringLookup.GetString(-766373580), StringLookup.GetString(-766373422), StringLookup.GetString(-766098938), StringLookup.GetString(-766098914), 1);
            EventHandler eventHandler = handler.HandleSourceChanged;
            handler.Source.GetSetting().SettingLoaded += eventHandler;
            handler.Source.AddSelectionCommitted(eventHandler);
            Form.SettingsHandler.LoadingCompleted += eventHandler;
            handler.Target.Relayout();
            eventHandler(Form, EventArgs.Empty);
        }
    }

    /// <summary>
    /// Keeps the help number of one item; ShowHelpForItem may overwrite it after use.
    /// </summary>
    private sealed class HelpHandler
    {
        public SettingsForm2 Form;

        public int HelpId;

        /// <summary>
        /// Opens help for currentHelpTopic joined with a separator and HelpId. When GetFlagHhg
        /// returns true, the same string goes to FlushLog. Otherwise Help.ShowHelp opens it as a
        /// topic in helpProvider's namespace, with a suffix added. Afterwards, HelpId is moved to
        /// the first number of its range: 101 to 116 become 101, 221 to 237 become 221, 181 to 188
        /// become 181, and 121 to 173 become 121.
        /// </summary>
        internal void ShowHelpForItem(object e, EventArgs p)
        {
            if (Form.GetFlagHhg())
            {
                FlushLog(currentHelpTopic + StringLookup.GetString(-765988582) + HelpId);
            }
            else
            {
                Help.ShowHelp(Form, Form.helpProvider.HelpNamespace, HelpNavigator.Topic, currentHelpTopic + StringLookup.GetString(-765988582) + HelpId + StringLookup.GetString(-766013214));
            }
            // The four ranges do not overlap and each one keeps its own start, so at most one
            // assignment changes the value. For example, 105 shows the topic for 105 and then
            // becomes 101, so the next call shows 101.
            if (HelpId >= 101 && HelpId <= 116)
            {
                HelpId = 101;
            }
            if (HelpId >= 221 && HelpId <= 237)
            {
                HelpId = 221;
            }
            if (HelpId >= 181 && HelpId <= 188)
            {
                HelpId = 181;
            }
            if (HelpId >= 121 && HelpId <= 173)
            {
                HelpId = 121;
            }
        }
    }

    /// <summary>
    /// Shared state for the diagnostics page. It holds the selectors whose values drive visibility,
    /// the layout whose groups are shown or hidden, and two combo lists with their original
    /// captions so the lists can be rebuilt.
    /// </summary>
    private sealed class DiagnosticsPageState
    {
        public SettingsForm2 Form;

        public SettingComboBox2 TypeSelector;

        public SettingsLayout ItemList;

        public SettingComboBox2 ModeSelector;

        public SettingComboBox2 SubModeSelector;

        public SettingComboBox2 FirstList;

        public SettingComboBox2 SecondList;

        public string[] FirstListCaptions;

        public string[] SecondListCaptions;

        /// <summary>
        /// Shows realtime groups 36, 37, 42 and 38 according to the TypeSelector value. Slot1 shows
        /// 36, Slot3 shows 37 and Slot8 shows 42. Group 38 is shown for Slot1, Slot3, Slot4, Slot5,
        /// Slot6, Slot7 and Slot8. For example, Slot3 leaves 37 and 38 visible and 36 and 42
        /// hidden. Any other value leaves all four hidden.
        /// </summary>
        internal void UpdateGroupVisibility(object e, EventArgs p)
        {
            // Hiding all four first keeps a group from an earlier selection from staying visible
            // once the type changes.
            Form.RealtimeData.SetGroupHide(36, hide: true);
            Form.RealtimeData.SetGroupHide(37, hide: true);
            Form.RealtimeData.SetGroupHide(42, hide: true);
            Form.RealtimeData.SetGroupHide(38, hide: true);
            if (TypeSelector.GetSetting().ValueIntNoScaleNativeUnit == LookupTables.TableCodes.Slot1)
            {
                Form.RealtimeData.SetGroupHide(36, hide: false);
            }
            if (TypeSelector.GetSetting().ValueIntNoScaleNativeUnit == LookupTables.TableCodes.Slot3)
            {
                Form.RealtimeData.SetGroupHide(37, hide: false);
            }
            if (TypeSelector.GetSetting().ValueIntNoScaleNativeUnit == LookupTables.TableCodes.Slot8)
            {
                Form.RealtimeData.SetGroupHide(42, hide: false);
            }
            if (TypeSelector.GetSetting().ValueIntNoScaleNativeUnit == LookupTables.TableCodes.Slot4 || TypeSelector.GetSetting().ValueIntNoScaleNativeUnit == LookupTables.TableCodes.Slot7 || TypeSelector.GetSetting().ValueIntNoScaleNativeUnit == LookupTables.TableCodes.Slot5 || TypeSelector.GetSetting().ValueIntNoScaleNativeUnit == LookupTables.TableCodes.Slot6 || TypeSelector.GetSetting().ValueIntNoScaleNativeUnit == LookupTables.TableCodes.Slot3 || TypeSelector.GetSetting().ValueIntNoScaleNativeUnit == LookupTables.TableCodes.Slot1 || TypeSelector.GetSetting().ValueIntNoScaleNativeUnit == LookupTables.TableCodes.Slot8)
            {
                Form.RealtimeData.SetGroupHide(38, hide: false);
            }
            // The availability update is queued once, after every hide flag for this call has been
            // set.
            Form.RealtimeData.QueSendItemAvailabilityUpdateEvent();
        }

        /// <summary>
        /// Recomputes which groups of ItemList are visible, rebuilds FirstList and SecondList for
        /// the selected parameter, and sets one enabled flag on ten realtime entries. Inputs are
        /// the handler's edition flags, parameterPanel's value, TypeSelector, ModeSelector and
        /// SubModeSelector. It runs in the same hide-then-show order as the other refresh methods
        /// and ends with Relayout.
        /// </summary>
        internal void UpdateItemAvailability(object e, EventArgs p)
        {
            // Group 100 is shown when isPRO is set, or when ECUType contains every bit of GEN2_PRO
            // or every bit of GEN2_RACE. Each mask test compares the masked value with the whole
            // flag.
            if (Form.SettingsHandler.isPRO || (Form.SettingsHandler.ECUType & FenleLin.ECUCom.ECUSettingsHandler.ECUTypes.GEN2_PRO) == FenleLin.ECUCom.ECUSettingsHandler.ECUTypes.GEN2_PRO || (Form.SettingsHandler.ECUType & FenleLin.ECUCom.ECUSettingsHandler.ECUTypes.GEN2_RACE) == FenleLin.ECUCom.ECUSettingsHandler.ECUTypes.GEN2_RACE)
            {
                ItemList.ShowGroup(100);
            }
            else
            {
                ItemList.HideGroup(100);
            }
            // These eight groups are hidden each time, and only the tests below can bring them
            // back, so none of them keeps a stale state.
            ItemList.HideGroup(901);
            ItemList.HideGroup(1001);
            ItemList.HideGroup(1002);
            ItemList.HideGroup(1003);
            ItemList.HideGroup(903);
            ItemList.HideGroup(904);
            ItemList.HideGroup(906);
            ItemList.HideGroup(905);
            bool enabled = true;
            // One parameter value may belong to several subsets, and then several of groups 901,
            // 903, 904 and 906 are shown together.
            if (LookupTables.SignalIds.SignalSubsets.Map5.Contains(Form.parameterPanel.GetSetting().ValueIntNoScaleNativeUnit))
            {
                ItemList.ShowGroup(901);
            }
            if (LookupTables.SignalIds.SignalSubsets.Map3.Contains(Form.parameterPanel.GetSetting().ValueIntNoScaleNativeUnit))
            {
                ItemList.ShowGroup(903);
            }
            if (LookupTables.SignalIds.SignalSubsets.Map8.Contains(Form.parameterPanel.GetSetting().ValueIntNoScaleNativeUnit))
            {
                ItemList.ShowGroup(904);
            }
            if (LookupTables.SignalIds.SignalSubsets.Map9.Contains(Form.parameterPanel.GetSetting().ValueIntNoScaleNativeUnit))
            {
                ItemList.ShowGroup(906);
            }
            // Group 905 depends on TypeSelector, not on the parameter.
            if (LookupTables.TableCodes.UnitTables.Alt7.Contains(TypeSelector.GetSetting().ValueIntNoScaleNativeUnit))
            {
                ItemList.ShowGroup(905);
            }
            // enabled stays true only when the parameter value is 0, and it is applied to the
            // realtime entries near the end of this method.
            if (Form.parameterPanel.GetSetting().ValueIntNoScaleNativeUnit != 0)
            {
                enabled = false;
            }
            // Mode 2 shows group 1001, and also 1002 when the sub-mode is 1. Any non-zero mode, 2
            // included, also shows 1003, so mode 2 with sub-mode 1 shows all three.
            if (ModeSelector.GetSetting().ValueIntNoScaleNativeUnit == 2)
            {
                ItemList.ShowGroup(1001);
                if (SubModeSelector.GetSetting().ValueIntNoScaleNativeUnit == 1)
                {
                    ItemList.ShowGroup(1002);
                }
            }
            if (ModeSelector.GetSetting().ValueIntNoScaleNativeUnit != 0)
            {
                ItemList.ShowGroup(1003);
            }
            // At most one branch of this chain runs. A parameter that matches none of them leaves
            // both lists exactly as the previous call left them, because the lists are reset only
            // inside a branch.
            if (Form.parameterPanel.GetSetting().ValueIntNoScaleNativeUnit == LookupTables.SignalIds.Id16)
            {
                // Each branch starts from the full nine-item list and four-item list, then changes
                // captions or removes entries, so changes from an earlier selection never build
                // up.
                ResetFirstList();
                FirstList.UpdateItemText(StringLookup.GetString(-766438931), 0);
                FirstList.UpdateItemText(StringLookup.GetString(-766438924), 1);
                FirstList.UpdateItemText(StringLookup.GetString(-766439012), 2);
                FirstList.UpdateItemText(StringLookup.GetString(-766439003), 3);
                FirstList.UpdateItemText(StringLookup.GetString(-766438819), 4);
                FirstList.UpdateItemText(StringLookup.GetString(-766438785), 5);
                FirstList.UpdateItemText(StringLookup.GetString(-766438895), 6);
                FirstList.UpdateItemText(StringLookup.GetString(-766438708), 7);
                FirstList.UpdateItemText(StringLookup.GetString(-766438675), 8);
                ResetSecondList();
                SecondList.UpdateItemText(StringLookup.GetString(-766438770), 0);
                SecondList.UpdateItemText(StringLookup.GetString(-766438745), 1);
                SecondList.UpdateItemText(StringLookup.GetString(-766438567), 2);
                // After ResetSecondList restores all four entries, RemoveItem is called with 3 so
                // that three remain.
                SecondList.RemoveItem(3);
            }
            else if (Form.parameterPanel.GetSetting().ValueIntNoScaleNativeUnit == LookupTables.SignalIds.Id34)
            {
                ResetFirstList();
                FirstList.UpdateItemText(StringLookup.GetString(-766438560), 0);
                FirstList.UpdateItemText(StringLookup.GetString(-766438540), 1);
                FirstList.RemoveItem(2);
                FirstList.RemoveItem(3);
                FirstList.RemoveItem(4);
                FirstList.RemoveItem(5);
                FirstList.RemoveItem(6);
                FirstList.RemoveItem(7);
                FirstList.RemoveItem(8);
                ResetSecondList();
            }
            else if (Form.parameterPanel.GetSetting().ValueIntNoScaleNativeUnit == LookupTables.SignalIds.Id12)
            {
                ResetFirstList();
                // Captions are set in the order 1, 3, 2, 0; each call names its own item number.
                FirstList.UpdateItemText(StringLookup.GetString(-766438649), 1);
                FirstList.UpdateItemText(StringLookup.GetString(-766438603), 3);
                FirstList.UpdateItemText(StringLookup.GetString(-766438429), 2);
                FirstList.UpdateItemText(StringLookup.GetString(-766438507), 0);
                FirstList.RemoveItem(4);
                FirstList.RemoveItem(5);
                FirstList.RemoveItem(6);
                FirstList.RemoveItem(7);
                FirstList.RemoveItem(8);
                ResetSecondList();
            }
            else if (Form.parameterPanel.GetSetting().ValueIntNoScaleNativeUnit == LookupTables.SignalIds.Id18 || Form.parameterPanel.GetSetting().ValueIntNoScaleNativeUnit == LookupTables.SignalIds.Id4)
            {
                ResetFirstList();
                FirstList.UpdateItemText(StringLookup.GetString(-766438329), 0);
                FirstList.UpdateItemText(StringLookup.GetString(-766438277), 1);
                FirstList.UpdateItemText(StringLookup.GetString(-766438382), 2);
                FirstList.RemoveItem(3);
                FirstList.RemoveItem(4);
                FirstList.RemoveItem(5);
                FirstList.RemoveItem(6);
                FirstList.RemoveItem(7);
                FirstList.RemoveItem(8);
                ResetSecondList();
            }
            else if (Form.parameterPanel.GetSetting().ValueIntNoScaleNativeUnit == LookupTables.SignalIds.Id47)
            {
                ResetFirstList();
                // For Id47, all nine item numbers of FirstList are passed to RemoveItem, and only
                // SecondList gets new captions.
                FirstList.RemoveItem(0);
                FirstList.RemoveItem(1);
                FirstList.RemoveItem(2);
                FirstList.RemoveItem(3);
                FirstList.RemoveItem(4);
                FirstList.RemoveItem(5);
                FirstList.RemoveItem(6);
                FirstList.RemoveItem(7);
                FirstList.RemoveItem(8);
                ResetSecondList();
                SecondList.UpdateItemText(StringLookup.GetString(-766438201), 0);
                SecondList.UpdateItemText(StringLookup.GetString(-766438185), 1);
                SecondList.RemoveItem(2);
                SecondList.RemoveItem(3);
            }
            else if (Form.parameterPanel.GetSetting().ValueIntNoScaleNativeUnit == LookupTables.SignalIds.Id44)
            {
                ResetFirstList();
                FirstList.RemoveItem(0);
                FirstList.RemoveItem(1);
                FirstList.RemoveItem(2);
                FirstList.RemoveItem(3);
                FirstList.RemoveItem(4);
                FirstList.RemoveItem(5);
                FirstList.RemoveItem(6);
                FirstList.RemoveItem(7);
                FirstList.RemoveItem(8);
                ResetSecondList();
                SecondList.UpdateItemText(StringLookup.GetString(-766438151), 0);
                SecondList.UpdateItemText(StringLookup.GetString(-766438227), 1);
                SecondList.UpdateItemText(StringLookup.GetString(-766438038), 2);
                SecondList.UpdateItemText(StringLookup.GetString(-766438124), 3);
            }
            else if (Form.parameterPanel.GetSetting().ValueIntNoScaleNativeUnit == LookupTables.SignalIds.Id43)
            {
                ResetFirstList();
                FirstList.RemoveItem(0);
                FirstList.RemoveItem(1);
                FirstList.RemoveItem(2);
                FirstList.RemoveItem(3);
                FirstList.RemoveItem(4);
                FirstList.RemoveItem(5);
                FirstList.RemoveItem(6);
                FirstList.RemoveItem(7);
                FirstList.RemoveItem(8);
                ResetSecondList();
                SecondList.UpdateItemText(StringLookup.GetString(-766438567), 0);
                SecondList.UpdateItemText(StringLookup.GetString(-766437947), 1);
                SecondList.RemoveItem(2);
                SecondList.RemoveItem(3);
            }
            // The same flag goes to ten entries, looked up by name in RealtimeData.
            Form.RealtimeData[StringLookup.GetString(-766437890)].uuc(enabled);
            Form.RealtimeData[StringLookup.GetString(-766437988)].uuc(enabled);
            Form.RealtimeData[StringLookup.GetString(-766437958)].uuc(enabled);
            Form.RealtimeData[StringLookup.GetString(-766437800)].uuc(enabled);
            Form.RealtimeData[StringLookup.GetString(-766437786)].uuc(enabled);
            Form.RealtimeData[StringLookup.GetString(-766437884)].uuc(enabled);
            Form.RealtimeData[StringLookup.GetString(-766437854)].uuc(enabled);
            Form.RealtimeData[StringLookup.GetString(-766437696)].uuc(enabled);
            Form.RealtimeData[StringLookup.GetString(-766437650)].uuc(enabled);
            Form.RealtimeData[StringLookup.GetString(-766437748)].uuc(enabled);
            // The layout is rearranged once, after every group change above.
            ItemList.Relayout();
        }

        /// <summary>
        /// Rebuilds FirstList with the nine saved captions numbered 0 to 8, undoing earlier renames
        /// and removals. ClearItems runs first so entries are not duplicated. FirstListCaptions
        /// must hold at least nine entries, or indexing it throws.
        /// </summary>
        internal void ResetFirstList()
        {
            FirstList.ClearItems();
            FirstList.AddItem(FirstListCaptions[0], 0);
            FirstList.AddItem(FirstListCaptions[1], 1);
            FirstList.AddItem(FirstListCaptions[2], 2);
            FirstList.AddItem(FirstListCaptions[3], 3);
            FirstList.AddItem(FirstListCaptions[4], 4);
            FirstList.AddItem(FirstListCaptions[5], 5);
            FirstList.AddItem(FirstListCaptions[6], 6);
            FirstList.AddItem(FirstListCaptions[7], 7);
            FirstList.AddItem(FirstListCaptions[8], 8);
        }

        /// <summary>
        /// Same as ResetFirstList for SecondList, with four saved captions numbered 0 to 3.
        /// SecondListCaptions must hold at least four entries.
        /// </summary>
        internal void ResetSecondList()
        {
            SecondList.ClearItems();
            SecondList.AddItem(SecondListCaptions[0], 0);
            SecondList.AddItem(SecondListCaptions[1], 1);
            SecondList.AddItem(SecondListCaptions[2], 2);
            SecondList.AddItem(SecondListCaptions[3], 3);
        }
    }

    /// <summary>
    /// Holds the layout and mode combo for a page built by ExtraPageBuilder; the settings handler
    /// is reached through Owner.Owner.
    /// </summary>
    private sealed class ExtraPageContext
    {
        public SettingsLayout ItemList;

        public SettingComboBox2 ModeSelector;

        public ExtraPageBuilder Owner;

        /// <summary>
        /// While the handler reports IsLoading, this returns without changing anything, so it has
        /// to run again after loading for the groups to be correct. Otherwise groups 9999 and 1 to
        /// 3 are hidden, group 1 is shown, and group 2 or 3 is added for mode 2 or 3. For example,
        /// mode 3 leaves groups 1 and 3 visible; mode 0 leaves only group 1. Group 9999 is never
        /// shown here.
        /// </summary>
        internal void ApplyItemGroups(object e, EventArgs p)
        {
            if (!Owner.Owner.SettingsHandler.IsLoading)
            {
                ItemList.HideGroup(9999);
                ItemList.HideGroup(1);
                ItemList.HideGroup(2);
                ItemList.HideGroup(3);
                ItemList.ShowGroup(1);
                if (ModeSelector.GetSetting().ValueIntNoScaleNativeUnit == 2)
                {
                    ItemList.ShowGroup(2);
                }
                else if (ModeSelector.GetSetting().ValueIntNoScaleNativeUnit == 3)
                {
                    ItemList.ShowGroup(3);
                }
                ItemList.Relayout();
            }
        }
    }

    /// <summary>
    /// Follows the same layout as LoadContext2, with its own key prefixes, so Index selects one
    /// block of settings.
    /// </summary>
    private sealed class AuxNodeState
    {
        public int Index;

        public SettingsForm2 Form;

        public DataPanel Host;

        /// <summary>
        /// Builds Host's caption the same way as UpdateValueLabel: a fixed string plus Index, and,
        /// when the name setting is not empty, the name between an opening and a closing string.
        /// </summary>
        internal void UpdateEditLabel(object e, EventArgs p)
        {
            string text = StringLookup.GetString(-766353290) + Index;
            if (Form.SettingsHandler[StringLookup.GetString(-766353380) + Index + StringLookup.GetString(-766000347)].ValueString != string.Empty)
            {
                text = text + StringLookup.GetString(-765987775) + Form.SettingsHandler[StringLookup.GetString(-766353380) + Index + StringLookup.GetString(-766000347)].ValueString + StringLookup.GetString(-766025061);
            }
            Host.Rename(text);
        }

        /// <summary>
        /// Builds the editor for entry Index in Host. The name text box uses the same key prefix as
        /// UpdateEditLabel, while the other rows use a second prefix. The agd object keeps this
        /// state as lsy, the layout as lsw and the three-choice combo as lsx. Its lsz method is
        /// subscribed to lsx's SettingLoaded event, lsx's committed selection and the handler's
        /// LoadingCompleted event, then called once.
        /// </summary>
        internal void BuildEditor(object e, EventArgs p)
        {
            agd state = new agd();
            state.lsy = this;
            state.lsw = new SettingsLayout(Host);
            // The group caption uses the same leading string as the Host caption built by
            // UpdateEditLabel.
            state.lsw.AddGroup(StringLookup.GetString(-766353290) + Index, false, false);
            state.lsx = new SettingComboBox2();
            state.lsx.AddItem(StringLookup.GetString(-766160180), 0);
            state.lsx.AddItem(StringLookup.GetString(-766353365), 1);
            state.lsx.AddItem(StringLookup.GetString(-766308403), 2);
            state.lsx.BindSetting(Form.SettingsHandler[StringLookup.GetString(-766353195) + Index + StringLookup.GetString(-766299450)]);
            state.lsw.AddOneLineControl(state.lsx, StringLookup.GetString(-766353179), string.Empty);
            SettingTextBox textBox = new SettingTextBox();
            textBox.BindSetting(Form.SettingsHandler[StringLookup.GetString(-766353380) + Index + StringLookup.GetString(-766000347)]);
            state.lsw.AddOneLineControl(textBox, StringLookup.GetString(-766071907), string.Empty);
            SettingComboBox2 combo = new SettingComboBox2();
            combo.AddItem(StringLookup.GetString(-766271617), 0);
            combo.AddItem(StringLookup.GetString(-766271742), 1);
            combo.AddItem(StringLookup.GetString(-766271727), 2);
            combo.BindSetting(Form.SettingsHandler[StringLookup.GetString(-766353195) + Index + StringLookup.GetString(-766271687)]);
            // This row is added with CreateOneLineControl and an extra argument of 1, unlike the
            // two rows before it.
            state.lsw.CreateOneLineControl(combo, StringLookup.GetString(-766353280), string.Empty, 1);
            // CreateSettingBinding gets a key built from the same prefix and Index as the other
            // rows, so the table shows this entry's own settings.
            SettingsDisplayControl display = Form.CreateSettingBinding(StringLookup.GetString(-766353195) + Index + StringLookup.GetString(-766353337), state.lsw);
            state.lsw.AddTableControl(display, StringLookup.GetString(-766353258), StringLookup.GetString(-766353242), StringLookup.GetString(-766098938), StringLookup.GetString(-766098914), 1);
            EventHandler eventHandler = state.lsz;
            state.lsx.GetSetting().SettingLoaded += eventHandler;
            state.lsx.AddSelectionCommitted(eventHandler);
            Form.SettingsHandler.LoadingCompleted += eventHandler;
            // The first call uses Form as sender, so the page reflects the loaded values before
            // any event has fired.
            eventHandler(Form, EventArgs.Empty);
        }
    }

    /// <summary>
    /// Holds the script editor, the layout and the selector for one channel page; the channel
    /// number and settings handler come from Owner.
    /// </summary>
    private sealed class ChannelPageState2
    {
        public CodeEditor ScriptBox;

        public SettingsLayout ItemList;

        public SettingComboBox2 Selector;

        public ChannelPageHandler2 Owner;

        /// <summary>
        /// Compiles the editor content with CompileAndEncrypt and handles three outcomes. If
        /// IsFailedState is true, the channel's MiniScript gets tdm and the editor shows a fixed
        /// message. If IsNone is true, the editor shows a message with the payload length and the
        /// payload is passed to tdd. Otherwise the error code and message are shown with
        /// ShowErrorAtLine. The key is a prefix, ChannelIndex and a suffix.
        /// </summary>
        internal void RunScript(object e, EventArgs p)
        {
            OperationResult result = ScriptCompiler.CompileAndEncrypt(ScriptBox.Compile(), 0);
            if (result.IsFailedState())
            {
                Owner.Owner.SettingsHandler[StringLookup.GetString(-766333815) + Owner.ChannelIndex + StringLookup.GetString(-766365006)].MiniScript.tdm();
                ScriptBox.ShowSuccess(StringLookup.GetString(-766364485));
            }
            else if (result.IsNone())
            {
                // The payload length fills the format string's placeholder; a 120-element payload
                // would be shown as 120.
                ScriptBox.ShowSuccess(string.Format(StringLookup.GetString(-766364348), result.GetPayload().Length));
                Owner.Owner.SettingsHandler[StringLookup.GetString(-766333815) + Owner.ChannelIndex + StringLookup.GetString(-766365006)].MiniScript.tdd(result.GetPayload());
            }
            else
            {
                ScriptBox.ShowErrorAtLine(result.GetErrorCode(), result.GetMessage());
            }
            // This runs after every outcome, so the editor text is passed to tde even when
            // compiling reports an error.
            Owner.Owner.SettingsHandler[StringLookup.GetString(-766333815) + Owner.ChannelIndex + StringLookup.GetString(-766365006)].MiniScript.tde(ScriptBox.EditorText);
        }

        /// <summary>
        /// Loads the script text saved for this channel into the editor. When tdf returns false,
        /// the editor is emptied, so text from an earlier channel does not stay on screen.
        /// </summary>
        internal void ReadScriptResult(object e, EventArgs p)
        {
            if (Owner.Owner.SettingsHandler[StringLookup.GetString(-766333815) + Owner.ChannelIndex + StringLookup.GetString(-766365006)].MiniScript.tdf(out var result))
            {
                ScriptBox.EditorText = result;
            }
            else
            {
                ScriptBox.EditorText = string.Empty;
            }
        }

        /// <summary>
        /// Shows group 100 only when the selector value is not 0. While loading, nothing changes,
        /// just as in ExtraPageContext.ApplyItemGroups.
        /// </summary>
        internal void UpdateScriptState(object e, EventArgs p)
        {
            if (!Owner.Owner.SettingsHandler.IsLoading)
            {
                ItemList.HideGroup(100);
                if (Selector.GetSetting().ValueIntNoScaleNativeUnit != 0)
                {
                    ItemList.ShowGroup(100);
                }
                ItemList.Relayout();
            }
        }
    }

    private sealed partial class ConfigurationHost
    {
        /// <summary>
        /// The panel, of the same DataPanel type the other state classes lay their controls out in,
        /// together with the owning form.
        /// </summary>
        public DataPanel Context;

        public SettingsForm2 Form;
    }
}
