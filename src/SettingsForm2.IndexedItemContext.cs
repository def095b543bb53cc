/*
 * Builds settings editors that bind controls to named entries of the form's settings handler.
 * PageHost fills its page with three groups of numeric inputs and two-item choices. It then
 * attaches one handler from a DeferredInitState to two of those selectors and to the handler's
 * loading-complete event, and runs that handler once straight away. IndexedItemContext builds one
 * row of controls per index, with every setting key made from a prefix, the index and a suffix.
 * LayoutRefresher sends its button clicks to ApplyNativeUnits and re-lays out a panel, but only
 * while that panel is visible.
 */
using System;
using System.Windows.Forms;

public sealed partial class SettingsForm2 : Form
{
    private sealed partial class PageHost
    {
        internal void OnSettingsLoaded(object sender, EventArgs e)
        {
            // The state object keeps the layout and the two selectors, so the shared handler it
            // supplies can be attached to their events below.
            DeferredInitState state = new DeferredInitState();
            state.Host = this;
            state.Layout = new SettingsLayout(Page);
            state.Layout.AddGroup(StringLookup.GetString(-766407372), false, false);
            AddInput(state.Layout, -766407203, -766319333, StringLookup.GetString(-766119699), 1);
            AddChoice(state.Layout, -766407185, -766407294, string.Empty, -766013126, -766013167);
            AddChoice(state.Layout, -766407259, -766407102, StringLookup.GetString(-766407047), -766013126, -766013167);
            AddInput(state.Layout, -766407137, -766407131, StringLookup.GetString(-766087857), 1);
            state.Layout.AddGroup(StringLookup.GetString(-766406971), false, false);
            // The returned combo is kept because its selection and load events are attached
            // further down; the other choices are not kept.
            state.NativeUnitSelector = AddChoice(state.Layout, -766406942, -766407029, string.Empty, -766160180, -766299448);
            AddInput(state.Layout, -766407017, -766406978, StringLookup.GetString(-766119699), 2);
            AddInput(state.Layout, -766406844, -766320191, StringLookup.GetString(-766087857), 2);
            state.Layout.AddGroup(StringLookup.GetString(-766406804), false, false);
            state.ScaleSelector = AddChoice(state.Layout, -766406900, -766406872, string.Empty, -766160180, -766299448);
            AddInput(state.Layout, -766406857, -766314575, string.Empty, 3);
            AddInput(state.Layout, -766406701, -766320191, StringLookup.GetString(-766087857), 3);
            // A single delegate instance is attached to five events. Both selectors must already
            // be assigned at this point, because GetSetting is called on them.
            EventHandler value = state.OnSettingsLoaded;
            state.NativeUnitSelector.AddSelectionCommitted(value);
            state.NativeUnitSelector.GetSetting().SettingLoaded += value;
            state.ScaleSelector.AddSelectionCommitted(value);
            state.ScaleSelector.GetSetting().SettingLoaded += value;
            Form.SettingsHandler.LoadingCompleted += value;
            // This direct call with Form as the sender runs the handler once now, instead of
            // waiting until a selection, a setting load or loading completion raises it.
            value(Form, EventArgs.Empty);
        }

        /// <summary>
        /// Binds a new input to the handler entry whose name is the looked-up settingId text. It
        /// places the input through CreateOneLineControl with the position value, which the caller
        /// passes as 1, 2 or 3 according to the group.
        /// </summary>
        private void AddInput(SettingsLayout layout, int settingId, int labelId, string unit, int position)
        {
            EcuSettingInput input = new EcuSettingInput();
            input.Bind(Form.SettingsHandler[StringLookup.GetString(settingId)]);
            layout.CreateOneLineControl(input, StringLookup.GetString(labelId), unit, position, Array.Empty<Control>());
        }

        /// <summary>
        /// The two items get the values 0 and 1 before the combo is bound. The combo is returned so
        /// the caller can attach events to it.
        /// </summary>
        private SettingComboBox2 AddChoice(SettingsLayout layout, int settingId, int labelId, string unit, int firstItemId, int secondItemId)
        {
            SettingComboBox2 combo = new SettingComboBox2();
            combo.AddItem(StringLookup.GetString(firstItemId), 0, (ParameterSlot)null);
            combo.AddItem(StringLookup.GetString(secondItemId), 1, (ParameterSlot)null);
            combo.BindSetting(Form.SettingsHandler[StringLookup.GetString(settingId)]);
            layout.AddOneLineControl(combo, StringLookup.GetString(labelId), unit, Array.Empty<Control>());
            return combo;
        }
    }

    /// <summary>
    /// The owner sets Panel, Index and Owner before OnRowBuilt runs. Panel receives the controls,
    /// and Index feeds both the group title and every setting key.
    /// </summary>
    private sealed class IndexedItemContext
    {
        public DataPanel Panel;
        public int Index;
        public SettingsForm2 Owner;

        internal void OnRowBuilt(object sender, EventArgs e)
        {
            SettingsLayout layout = new SettingsLayout(Panel);
            // The group title is the looked-up text followed by the index in decimal, so index 3
            // gives that text plus "3".
            layout.AddGroup(string.Concat(StringLookup.GetString(-766369208), Index.ToString()), false, false);
            SettingComboBox2 combo = new SettingComboBox2();
            combo.AddItem(StringLookup.GetString(-766369197), 0, (ParameterSlot)null);
            // This combo holds only one item, with the value 0, unlike the two-item choices built
            // by AddChoice.
            combo.BindSetting(Owner.SettingsHandler[SettingKey(-766369740)]);
            layout.AddOneLineControl(combo, StringLookup.GetString(-766369157), string.Empty, Array.Empty<Control>());
            AddChoice(layout, -766000882, -766369228, -766369269, -766369261);
            AddInput(layout, -766369084, -766369072, StringLookup.GetString(-766000800), false);
            layout.AddGroup(StringLookup.GetString(-766369056), false, false);
            AddChoice(layout, -766369127, -766369110, -766369035, -766369137);
            AddInput(layout, -766369094, -766368947, StringLookup.GetString(-766368929), true);
            AddInput(layout, -766368923, -766369014, string.Empty, false);
            AddInput(layout, -766368995, -766368990, string.Empty, false);
            AddInput(layout, -766368971, -766368805, string.Empty, false);
            AddInput(layout, -766368785, -766368779, string.Empty, false);
            AddText(layout, -766368871, -766368851);
            AddText(layout, -766368836, -766368704);
            AddTableSelector(layout, -766368673, -766368666);
            layout.AddGroup(StringLookup.GetString(-766368760), false, false);
            AddChoice(layout, -766368739, -766368722, -766369035, -766369137);
            AddInput(layout, -766368706, -766368575, StringLookup.GetString(-766368929), true);
            AddInput(layout, -766368557, -766368520, string.Empty, false);
            AddInput(layout, -766368629, -766368624, string.Empty, false);
            AddInput(layout, -766368605, -766368439, string.Empty, false);
            AddInput(layout, -766368419, -766368413, string.Empty, false);
            AddText(layout, -766368393, -766368485);
            AddText(layout, -766368470, -766368450);
            AddTableSelector(layout, -766368307, -766368666);
            // Relayout runs once, after all three groups and their controls have been added.
            layout.Relayout();
        }

        /// <summary>
        /// The key is the prefix text, then Index, then the suffix text. For example, Index 2 with
        /// a suffix text S gives the prefix plus "2" plus S. Two rows with different indexes
        /// therefore never share a key that has the same suffix.
        /// </summary>
        private string SettingKey(int suffixId)
        {
            return string.Concat(StringLookup.GetString(-766369184), Index.ToString(), StringLookup.GetString(suffixId));
        }

        /// <summary>
        /// Builds a two-item choice with the values 0 and 1, bound to this row's key for suffixId.
        /// Unlike PageHost.AddChoice, it returns nothing.
        /// </summary>
        private void AddChoice(SettingsLayout layout, int suffixId, int labelId, int firstItemId, int secondItemId)
        {
            SettingComboBox2 combo = new SettingComboBox2();
            combo.AddItem(StringLookup.GetString(firstItemId), 0, (ParameterSlot)null);
            combo.AddItem(StringLookup.GetString(secondItemId), 1, (ParameterSlot)null);
            combo.BindSetting(Owner.SettingsHandler[SettingKey(suffixId)]);
            layout.AddOneLineControl(combo, StringLookup.GetString(labelId), string.Empty, Array.Empty<Control>());
        }

        private void AddInput(SettingsLayout layout, int suffixId, int labelId, string unit, bool hexMode)
        {
            EcuSettingInput input = new EcuSettingInput();
            input.Bind(Owner.SettingsHandler[SettingKey(suffixId)]);
            // Hex mode is switched on only when asked. Otherwise the input keeps its default mode.
            if (hexMode)
            {
                input.SetHexMode(true);
            }
            layout.AddOneLineControl(input, StringLookup.GetString(labelId), unit, Array.Empty<Control>());
        }

        private void AddText(SettingsLayout layout, int suffixId, int labelId)
        {
            SettingTextBox textBox = new SettingTextBox();
            textBox.BindSetting(Owner.SettingsHandler[SettingKey(suffixId)]);
            layout.AddOneLineControl(textBox, StringLookup.GetString(labelId), string.Empty, Array.Empty<Control>());
        }

        /// <summary>
        /// The combo's rows come from the owner's Output table operands, filled before the combo is
        /// bound to the row's setting.
        /// </summary>
        private void AddTableSelector(SettingsLayout layout, int suffixId, int labelId)
        {
            SettingComboBox2 combo = new SettingComboBox2();
            Owner.FillTableRows(combo, ActuatorTable.OperandKind.Output);
            combo.BindSetting(Owner.SettingsHandler[SettingKey(suffixId)]);
            layout.AddOneLineControl(combo, StringLookup.GetString(labelId), string.Empty, Array.Empty<Control>());
        }
    }

    private sealed partial class LayoutRefresher
    {
        public SettingsForm2 Owner;
        public DataPanel Panel;

        internal void OnRefreshClicked(object sender, EventArgs e)
        {
            // The refresh click and the reload click both run the same ApplyNativeUnits call.
            Owner.ApplyNativeUnits();
        }

        internal void OnReloadClicked(object sender, EventArgs e)
        {
            Owner.ApplyNativeUnits();
        }

        internal void RefreshLayoutIfVisible(object sender, EventArgs e)
        {
            // A hidden panel is left alone, so no selection or relayout happens until a later call
            // finds it visible.
            if (!Panel.Visible)
            {
                return;
            }
            // SuspendLayout and ResumeLayout bracket the selection request and the plot relayout,
            // so the panel's own layout logic waits until all of them have run.
            Panel.SuspendLayout();
            Panel.RequestSelection();
            // When there is no plot controller, only the selection request takes place.
            if (Panel.plotController != null)
            {
                // Both flags are set before Relayout is called, so the call sees layout enabled
                // and a relayout pending.
                Panel.plotController.LayoutEnabled = true;
                Panel.plotController.RelayoutPending = true;
                Panel.plotController.Relayout();
            }
            Panel.ResumeLayout();
        }
    }
}
