/*
 * Builds the settings pages of SettingsForm2 and keeps parts of them shown or hidden to match the
 * current setting values. Each builder method creates a SettingsLayout over a DataPanel and adds
 * labelled groups, combo boxes, numeric inputs, text boxes and tables, each bound to a setting
 * fetched by key from the form's SettingsHandler. Most builders hand the layout and the controls
 * that steer visibility to a context object. They then wire its update method to committed
 * selections, to the settings' SettingLoaded events and to the handler's LoadingCompleted event,
 * and call it once so the page starts consistent. The updater classes read raw integer setting
 * values, do nothing while the handler is loading, show or hide numbered groups where needed and
 * then call Relayout.
 */
using FenleLin.ECUCom.ECUSetting;
using System;
using System.Windows.Forms;

public sealed partial class SettingsForm2 : Form
{
    private sealed partial class MainPageLoader
    {
        /// <summary>
        /// Has the EventHandler signature so it can be attached to an event, but it reads neither
        /// argument. Every control is created and placed first, and the update wiring comes last,
        /// so that the first UpdateItems pass sees all five switches assigned on items.
        /// </summary>
        internal void BuildPageLayout(object e, EventArgs p)
        {
            // items carries the layout and the switches that drive visibility, because UpdateItems
            // runs later, outside this method, and can only reach them through this object.
            SettingsForm2.ItemsUpdateHandler items = new SettingsForm2.ItemsUpdateHandler();
            items.Source = this;
            items.Layout = new SettingsLayout(this.Host);
            items.Layout.AddGroup(StringLookup.GetString(-766397132), false, false);
            // The ignition switch is stored on items rather than in a local because UpdateItems
            // reads it and the wiring below subscribes to its setting. Its entries store 0 and 1.
            items.IgnitionSwitch = new SettingComboBox2();
            items.IgnitionSwitch.AddItem(StringLookup.GetString(-766160180), 0);
            items.IgnitionSwitch.AddItem(StringLookup.GetString(-766299448), 1);
            // The setting is found by its looked-up key. Its stored integer is what the combo
            // shows, so a stored 1 selects the second entry.
            items.IgnitionSwitch.BindSetting(this.Form.SettingsHandler[StringLookup.GetString(-766383608)]);
            items.Layout.AddOneLineControl(items.IgnitionSwitch, StringLookup.GetString(-766300574), string.Empty);
            EventHandler update = null;
            SettingComboBox2 combo1 = new SettingComboBox2();
            combo1.AddItem(StringLookup.GetString(-766308403), 0);
            combo1.AddItem(StringLookup.GetString(-766396989), 1);
            combo1.BindSetting(this.Form.SettingsHandler[StringLookup.GetString(-766396970)]);
            // CreateOneLineControl takes a trailing integer that AddOneLineControl lacks. Most
            // rows here pass 1, while some pass 10, 12, 21 or 31, so changing that number changes
            // which number the row is filed under.
            items.Layout.CreateOneLineControl(combo1, StringLookup.GetString(-766396943), string.Empty, 1);
            EcuSettingInput input1 = new EcuSettingInput();
            input1.Bind(this.Form.SettingsHandler[StringLookup.GetString(-766397031)]);
            items.Layout.CreateOneLineControl(input1, StringLookup.GetString(-766397009), StringLookup.GetString(-766087857), 1);
            EcuSettingInput input2 = new EcuSettingInput();
            input2.Bind(this.Form.SettingsHandler[StringLookup.GetString(-766397002)]);
            items.Layout.CreateOneLineControl(input2, StringLookup.GetString(-766396834), StringLookup.GetString(-766000775), 1);
            EcuSettingInput input3 = new EcuSettingInput();
            input3.Bind(this.Form.SettingsHandler[StringLookup.GetString(-766396817)]);
            items.Layout.CreateOneLineControl(input3, StringLookup.GetString(-766278510), StringLookup.GetString(-766299934), 1);
            EcuSettingInput input4 = new EcuSettingInput();
            input4.Bind(this.Form.SettingsHandler[StringLookup.GetString(-766396809)]);
            items.Layout.CreateOneLineControl(input4, StringLookup.GetString(-766278465), StringLookup.GetString(-766119773), 1);
            EcuSettingInput input5 = new EcuSettingInput();
            input5.Bind(this.Form.SettingsHandler[StringLookup.GetString(-766396911)]);
            items.Layout.CreateOneLineControl(input5, StringLookup.GetString(-766319333), StringLookup.GetString(-766119699), 1);
            EcuSettingInput input6 = new EcuSettingInput();
            input6.Bind(this.Form.SettingsHandler[StringLookup.GetString(-766396889)]);
            items.Layout.CreateOneLineControl(input6, StringLookup.GetString(-766396723), StringLookup.GetString(-766119699), 1);
            // The mode switch has three entries storing 0, 1 and 2. It is kept on items because
            // UpdateItems reads it.
            items.ModeSwitch = new SettingComboBox2();
            items.ModeSwitch.AddItem(StringLookup.GetString(-766396709), 0);
            items.ModeSwitch.AddItem(StringLookup.GetString(-766158698), 1);
            items.ModeSwitch.AddItem(StringLookup.GetString(-766396689), 2);
            items.ModeSwitch.BindSetting(this.Form.SettingsHandler[StringLookup.GetString(-766396791)]);
            items.Layout.CreateOneLineControl(items.ModeSwitch, StringLookup.GetString(-766396783), string.Empty, 1);
            items.SubModeSwitch = new SettingComboBox2();
            items.SubModeSwitch.AddItem(StringLookup.GetString(-766396766), 0);
            items.SubModeSwitch.AddItem(StringLookup.GetString(-766098867), 1);
            items.SubModeSwitch.BindSetting(this.Form.SettingsHandler[StringLookup.GetString(-766396752)]);
            // This row passes 10 and the input after it passes 12, not the 1 used by the rows
            // around them. The same label key is also reused for the group and table added further
            // down.
            items.Layout.CreateOneLineControl(items.SubModeSwitch, StringLookup.GetString(-766396580), string.Empty, 10);
            EcuSettingInput input7 = new EcuSettingInput();
            input7.Bind(this.Form.SettingsHandler[StringLookup.GetString(-766396564)]);
            items.Layout.CreateOneLineControl(input7, StringLookup.GetString(-766396580), StringLookup.GetString(-766396558), 12);
            items.Layout.AddGroup(StringLookup.GetString(-766396641), false, false);
            EcuSettingInput input8 = new EcuSettingInput();
            input8.Bind(this.Form.SettingsHandler[StringLookup.GetString(-766396626)]);
            items.Layout.CreateOneLineControl(input8, StringLookup.GetString(-766396618), StringLookup.GetString(-766299934), 1);
            EcuSettingInput input9 = new EcuSettingInput();
            input9.Bind(this.Form.SettingsHandler[StringLookup.GetString(-766396439)]);
            items.Layout.CreateOneLineControl(input9, StringLookup.GetString(-766396535), StringLookup.GetString(-766000775), 1);
            items.LimiterSwitch = new SettingComboBox2();
            items.LimiterSwitch.AddItem(StringLookup.GetString(-766396526), 0);
            items.LimiterSwitch.AddItem(StringLookup.GetString(-766396509), 1);
            items.LimiterSwitch.BindSetting(this.Form.SettingsHandler[StringLookup.GetString(-766396494)]);
            items.Layout.CreateOneLineControl(items.LimiterSwitch, StringLookup.GetString(-766396331), string.Empty, 1);
            EcuSettingInput input10 = new EcuSettingInput();
            input10.Bind(this.Form.SettingsHandler[StringLookup.GetString(-766396295)]);
            items.Layout.CreateOneLineControl(input10, StringLookup.GetString(-766396392), StringLookup.GetString(-766087857), 31);
            SettingComboBox2 combo2 = new SettingComboBox2();
            combo2.AddItem(StringLookup.GetString(-766301270), 0);
            combo2.AddItem(StringLookup.GetString(-766300574), 1);
            combo2.BindSetting(this.Form.SettingsHandler[StringLookup.GetString(-766396369)]);
            items.Layout.CreateOneLineControl(combo2, StringLookup.GetString(-766396224), StringLookup.GetString(-766396177), 1);
            SettingComboBox2 combo3 = new SettingComboBox2();
            combo3.AddItem(StringLookup.GetString(-766301270), 0);
            combo3.AddItem(StringLookup.GetString(-766300574), 1);
            combo3.BindSetting(this.Form.SettingsHandler[StringLookup.GetString(-766396171)]);
            items.Layout.CreateOneLineControl(combo3, StringLookup.GetString(-766396242), StringLookup.GetString(-766396177), 1);
            items.Layout.AddGroup(StringLookup.GetString(-766396580), false, false);
            // CreateSettingBinding builds the display control from a named setting together with
            // this layout. AddTableControl then adds it with three more labels and a trailing
            // number.
            SettingsDisplayControl table1 = this.Form.CreateSettingBinding(StringLookup.GetString(-766110601), items.Layout);
            items.Layout.AddTableControl(table1, StringLookup.GetString(-766396580), StringLookup.GetString(-766431279), StringLookup.GetString(-766098938), StringLookup.GetString(-766098914), 11);
            items.Layout.AddGroup(StringLookup.GetString(-766396089), false, false);
            // The boost switch is the fifth control kept on items. It stores 0 or 1, and all five
            // get the same update wiring at the end.
            items.BoostSwitch = new SettingComboBox2();
            items.BoostSwitch.AddItem(StringLookup.GetString(-766396063), 0);
            items.BoostSwitch.AddItem(StringLookup.GetString(-766396160), 1);
            items.BoostSwitch.BindSetting(this.Form.SettingsHandler[StringLookup.GetString(-766396097)]);
            items.Layout.CreateOneLineControl(items.BoostSwitch, StringLookup.GetString(-766395943), string.Empty, 1);
            EcuSettingInput input11 = new EcuSettingInput();
            input11.Bind(this.Form.SettingsHandler[StringLookup.GetString(-766395931)]);
            items.Layout.CreateOneLineControl(input11, StringLookup.GetString(-766396029), StringLookup.GetString(-766000775), 21);
            SettingsDisplayControl table2 = this.Form.CreateSettingBinding(StringLookup.GetString(-766111581), items.Layout);
            items.Layout.AddTableControl(table2, StringLookup.GetString(-766396009), StringLookup.GetString(-766395970), StringLookup.GetString(-766098938), StringLookup.GetString(-766098914), 1);
            items.Layout.AddGroup(StringLookup.GetString(-766389323), false, false);
            SettingsDisplayControl table3 = this.Form.CreateSettingBinding(StringLookup.GetString(-766111166), items.Layout);
            items.Layout.AddTableControl(table3, StringLookup.GetString(-766389323), StringLookup.GetString(-766431279), StringLookup.GetString(-766098938), StringLookup.GetString(-766098914), 1);
            items.Layout.AddGroup(StringLookup.GetString(-766395826), false, false);
            SettingsDisplayControl table4 = this.Form.CreateSettingBinding(StringLookup.GetString(-766110881), items.Layout);
            items.Layout.AddTableControl(table4, StringLookup.GetString(-766395826), StringLookup.GetString(-766395820), StringLookup.GetString(-766098938), StringLookup.GetString(-766098914), 1);
            items.Layout.AddGroup(StringLookup.GetString(-766389159), false, false);
            SettingsDisplayControl table5 = this.Form.CreateSettingBinding(StringLookup.GetString(-766395786), items.Layout);
            items.Layout.AddTableControl(table5, StringLookup.GetString(-766389159), StringLookup.GetString(-766431279), StringLookup.GetString(-766098938), StringLookup.GetString(-766098914), 1);
            // One delegate instance is reused for every subscription, so any of these sources runs
            // the same UpdateItems. Committed selections cover user edits, SettingLoaded covers
            // values arriving into a setting, and LoadingCompleted covers the end of a bulk load.
            update = new EventHandler(items.UpdateItems);
            items.ModeSwitch.AddSelectionCommitted(update);
            items.ModeSwitch.GetSetting().SettingLoaded += update;
            items.LimiterSwitch.AddSelectionCommitted(update);
            items.LimiterSwitch.GetSetting().SettingLoaded += update;
            items.IgnitionSwitch.AddSelectionCommitted(update);
            items.IgnitionSwitch.GetSetting().SettingLoaded += update;
            items.SubModeSwitch.AddSelectionCommitted(update);
            items.SubModeSwitch.GetSetting().SettingLoaded += update;
            items.BoostSwitch.AddSelectionCommitted(update);
            items.BoostSwitch.GetSetting().SettingLoaded += update;
            this.Form.SettingsHandler.LoadingCompleted += update;
            // The initial call passes the form as sender, so the page's visibility matches the
            // current values before any event fires.
            update(this.Form, EventArgs.Empty);
        }
    }

    /// <summary>
    /// Builds one page of ten text boxes, each bound to a numbered setting.
    /// </summary>
    private sealed class ControlListLoader
    {
        /// <summary>
        /// The panel the layout is built into.
        /// </summary>
        public DataPanel Store;

        /// <summary>
        /// The owning form whose SettingsHandler supplies every bound setting.
        /// </summary>
        public SettingsForm2 Form;

        /// <summary>
        /// Has an event-handler signature but ignores both arguments.
        /// </summary>
        internal void BuildChannelPages(object e, EventArgs p)
        {
            SettingsForm2.DetailPageContext detail = new SettingsForm2.DetailPageContext();
            detail.Owner = this;
            detail.Builder = new SettingsLayout(this.Store);
            detail.Builder.AddGroup(StringLookup.GetString(-766392396), false, false);
            // The loop runs for i from 1 to 10 inclusive. For example, i = 3 formats the setting
            // key and the row label with 3, so the keys and labels must accept a single format
            // argument.
            for (int i = 1; i <= 10; i++)
            {
                SettingTextBox textBox = new SettingTextBox();
                textBox.BindSetting(this.Form.SettingsHandler[string.Format(StringLookup.GetString(-766392226), i)]);
                detail.Builder.AddOneLineControl(textBox, string.Format(StringLookup.GetString(-766392208), i), string.Empty);
            }
            // OnReloadComplete is only invoked once here and is not subscribed to any event, so
            // later loads do not run it again from this method.
            new EventHandler(detail.OnReloadComplete)(this.Form, EventArgs.Empty);
        }
    }

    /// <summary>
    /// Builds a page of two groups whose second group's visibility is driven by Selector through
    /// SummaryPageContext.OnSettingChanged.
    /// </summary>
    private sealed class SecondPageLoader
    {
        public DataPanel Store;

        public SettingsForm2 Form;

        internal void BuildSummaryPage(object e, EventArgs p)
        {
            SettingsForm2.SummaryPageContext summary = new SettingsForm2.SummaryPageContext();
            summary.Owner = this;
            summary.Panel = new SettingsLayout(this.Store);
            summary.Panel.AddGroup(StringLookup.GetString(-766323960), false, false);
            SettingComboBox2 combo1 = new SettingComboBox2();
            combo1.AddItem(StringLookup.GetString(-766301270), 0);
            combo1.AddItem(StringLookup.GetString(-766300574), 1);
            combo1.AddItem(StringLookup.GetString(-766300545), 2);
            combo1.BindSetting(this.Form.SettingsHandler[StringLookup.GetString(-766323945)]);
            summary.Panel.AddOneLineControl(combo1, StringLookup.GetString(-766323908), string.Empty);
            EventHandler update = null;
            SettingComboBox2 combo2 = null;
            EcuSettingInput input1 = new EcuSettingInput();
            input1.Bind(this.Form.SettingsHandler[StringLookup.GetString(-766323776)]);
            summary.Panel.AddOneLineControl(input1, StringLookup.GetString(-766323753), StringLookup.GetString(-766119691));
            combo2 = new SettingComboBox2();
            combo2.AddItem(StringLookup.GetString(-766301270), 0);
            combo2.AddItem(StringLookup.GetString(-766323737), 1);
            // The stored values are 0, 1 and 7 rather than 0, 1 and 2, so a stored 7 selects the
            // third entry. A stored value that matches no entry has no item to select.
            combo2.AddItem(StringLookup.GetString(-766323832), 7);
            combo2.BindSetting(this.Form.SettingsHandler[StringLookup.GetString(-766323805)]);
            summary.Panel.AddOneLineControl(combo2, StringLookup.GetString(-766323638), string.Empty);
            summary.Panel.AddGroup(StringLookup.GetString(-766323619), false, false);
            // Selector is kept on the summary context because OnSettingChanged reads it after this
            // method returns.
            summary.Selector = new SettingComboBox2();
            summary.Selector.AddItem(StringLookup.GetString(-766301270), 0);
            summary.Selector.AddItem(StringLookup.GetString(-766300574), 1);
            summary.Selector.BindSetting(this.Form.SettingsHandler[StringLookup.GetString(-766323613)]);
            summary.Panel.AddOneLineControl(summary.Selector, StringLookup.GetString(-766323619), string.Empty);
            EcuSettingInput input2 = new EcuSettingInput();
            input2.Bind(this.Form.SettingsHandler[StringLookup.GetString(-766323711)]);
            // This input and the table below pass 10 as their trailing number, unlike the rows
            // before them.
            summary.Panel.CreateOneLineControl(input2, StringLookup.GetString(-766323671), StringLookup.GetString(-766087857), 10);
            SettingsDisplayControl table = this.Form.CreateSettingBinding(StringLookup.GetString(-766323659), summary.Panel);
            summary.Panel.AddTableControl(table, StringLookup.GetString(-766323497), StringLookup.GetString(-766119592), StringLookup.GetString(-766098938), StringLookup.GetString(-766098914), 10);
            // Wired to Selector's committed selection, its SettingLoaded event and the handler's
            // LoadingCompleted event, then run once with the form as sender.
            update = new EventHandler(summary.OnSettingChanged);
            summary.Selector.AddSelectionCommitted(update);
            summary.Selector.GetSetting().SettingLoaded += update;
            this.Form.SettingsHandler.LoadingCompleted += update;
            update(this.Form, EventArgs.Empty);
        }
    }

    /// <summary>
    /// Builds the page for one indexed channel. The setting keys and the group label are formatted
    /// with ChannelIndex, and every setting lookup also passes Setting.
    /// </summary>
    private sealed class BankNodeContext
    {
        public DataPanel Store;

        /// <summary>
        /// Inserted into each formatted setting key and into the first group's label, so each
        /// instance addresses its own set of settings.
        /// </summary>
        public int ChannelIndex;

        public SettingsForm2 Form;

        /// <summary>
        /// Passed as the second indexer argument on every lookup, together with the formatted key.
        /// </summary>
        public ControllerId Setting;

        internal void BuildIndexedPage(object e, EventArgs p)
        {
            SettingsForm2.TableContext table = new SettingsForm2.TableContext();
            table.Context = this;
            table.Layout = new SettingsLayout(this.Store);
            table.Layout.AddGroup(string.Format(StringLookup.GetString(-766346184), this.ChannelIndex), false, false);
            EcuSettingInput input1 = new EcuSettingInput();
            // The two-argument indexer selects the setting by formatted key and by this.Setting.
            // Both must match for the lookup to find the intended setting.
            input1.Bind(this.Form.SettingsHandler[string.Format(StringLookup.GetString(-766346024), this.ChannelIndex), this.Setting]);
            table.Layout.AddOneLineControl(input1, StringLookup.GetString(-766345992), StringLookup.GetString(-766087857));
            table.Layout.AddGroup(StringLookup.GetString(-766346099), false, false);
            // ToggleSetting is kept on the context because UpdateToggle reads it. It stores 0 or
            // 1.
            table.ToggleSetting = new SettingComboBox2();
            table.ToggleSetting.AddItem(StringLookup.GetString(-766301270), 0);
            table.ToggleSetting.AddItem(StringLookup.GetString(-766300574), 1);
            table.ToggleSetting.BindSetting(this.Form.SettingsHandler[string.Format(StringLookup.GetString(-766346055), this.ChannelIndex), this.Setting]);
            table.Layout.AddOneLineControl(table.ToggleSetting, StringLookup.GetString(-766345899), string.Empty);
            SettingComboBox2 combo1 = new SettingComboBox2();
            // Six entries whose stored value is one less than the number in their label: label 3
            // stores 2, and label 8 stores 7. The second combo below repeats the same mapping.
            for (int i = 3; i <= 8; i++)
            {
                combo1.AddItem(string.Format(StringLookup.GetString(-766345859), i), i - 1);
            }
            combo1.BindSetting(this.Form.SettingsHandler[string.Format(StringLookup.GetString(-766345982), this.ChannelIndex), this.Setting]);
            table.Layout.CreateOneLineControl(combo1, StringLookup.GetString(-766345925), string.Empty, 2);
            SettingComboBox2 combo2 = new SettingComboBox2();
            for (int j = 3; j <= 8; j++)
            {
                combo2.AddItem(string.Format(StringLookup.GetString(-766345859), j), j - 1);
            }
            combo2.BindSetting(this.Form.SettingsHandler[string.Format(StringLookup.GetString(-766345767), this.ChannelIndex), this.Setting]);
            table.Layout.CreateOneLineControl(combo2, StringLookup.GetString(-766345742), string.Empty, 2);
            EcuSettingInput input2 = new EcuSettingInput();
            input2.Bind(this.Form.SettingsHandler[string.Format(StringLookup.GetString(-766345840), this.ChannelIndex), this.Setting]);
            table.Layout.CreateOneLineControl(input2, StringLookup.GetString(-766345651), StringLookup.GetString(-766018744), 2);
            // UpdateToggle runs when ToggleSetting's value loads, when the user commits a
            // selection and when loading completes, and once immediately.
            EventHandler update = new EventHandler(table.UpdateToggle);
            table.ToggleSetting.GetSetting().SettingLoaded += update;
            table.ToggleSetting.AddSelectionCommitted(update);
            this.Form.SettingsHandler.LoadingCompleted += update;
            update(this.Form, EventArgs.Empty);
        }
    }

    /// <summary>
    /// Shows or hides the layout's numbered groups from four switch values: groups 10 and 11 and
    /// the range 1000 to 1010.
    /// </summary>
    private sealed class RecordFlagsUpdater
    {
        public SettingComboBox2 EnableSwitch;

        public SettingsLayout ValueOutput;

        public SettingComboBox2 SecondarySwitch;

        public SettingComboBox2 ModeSwitch;

        public SettingComboBox2 RangeSwitch;

        /// <summary>
        /// Reached through Owner.Owner to get the form's SettingsHandler for the loading check.
        /// </summary>
        public FormHolder Owner;

        /// <summary>
        /// Has an event-handler signature and ignores its arguments, so it can be attached to
        /// several events at once.
        /// </summary>
        internal void ApplyValues(object e, EventArgs p)
        {
            // While the handler is loading nothing is changed, including the Relayout call, so the
            // layout keeps its previous state until a call made after loading.
            if (!this.Owner.Owner.SettingsHandler.IsLoading)
            {
                // A raw value of 0 hides both groups 10 and 11 and all eleven numbered groups 1000
                // to 1010, whatever the other switches hold.
                if (this.EnableSwitch.GetSetting().ValueIntNoScaleNativeUnit == 0)
                {
                    this.ValueOutput.HideGroup(10);
                    this.ValueOutput.HideGroup(11);
                    for (int i = 0; i < 11; i++)
                    {
                        this.ValueOutput.HideGroup(1000 + i);
                    }
                }
                else
                {
                    this.ValueOutput.ShowGroup(10);
                    // Group 11 is shown for any nonzero value, not only 1.
                    if (this.SecondarySwitch.GetSetting().ValueIntNoScaleNativeUnit == 0)
                    {
                        this.ValueOutput.HideGroup(11);
                    }
                    else
                    {
                        this.ValueOutput.ShowGroup(11);
                    }
                    // Only the value 1 shows numbered groups. Any other mode hides all of 1000 to
                    // 1010.
                    if (this.ModeSwitch.GetSetting().ValueIntNoScaleNativeUnit == 1)
                    {
                        int j = 0;
                        // The bound is inclusive: a range value of 3 shows groups 1000 to 1003 and
                        // the next loop hides 1004 to 1010. A value of 0 shows only 1000. A value
                        // of 11 or more shows groups past 1010 and leaves the hide loop with
                        // nothing to do. A negative value shows none.
                        while (j <= this.RangeSwitch.GetSetting().ValueIntNoScaleNativeUnit)
                        {
                            this.ValueOutput.ShowGroup(1000 + j);
                            j++;
                        }
                        // j continues from where the first loop stopped, so every group up to 1010
                        // that was not shown gets hidden.
                        while (j < 11)
                        {
                            this.ValueOutput.HideGroup(1000 + j);
                            j++;
                        }
                    }
                    else
                    {
                        for (int j = 0; j < 11; j++)
                        {
                            this.ValueOutput.HideGroup(1000 + j);
                        }
                    }
                }
                // Relayout runs after every show and hide so the layout reflects all of them
                // together.
                this.ValueOutput.Relayout();
                return;
            }
        }
    }

    /// <summary>
    /// Re-lays out a layout once the form's SettingsHandler is no longer loading. During loading it
    /// does nothing.
    /// </summary>
    private sealed class LoadingGuardUpdater
    {
        public SettingsLayout LoadOutput;

        public ParentFormHolder Holder;

        internal void FinishWhenLoaded(object e, EventArgs p)
        {
            if (!this.Holder.Owner.SettingsHandler.IsLoading)
            {
                this.LoadOutput.Relayout();
            }
        }
    }

    /// <summary>
    /// Shows the first N of sixteen numbered groups, 101 to 116, where N is CountSetting's raw
    /// value.
    /// </summary>
    private sealed class PanelState
    {
        public SettingsLayout RangeOutput;

        public SettingComboBox2 CountSetting;

        public ItemPanelBuilder Holder;

        /// <summary>
        /// For example, a count of 4 shows groups 101 to 104 and hides 105 to 116. A count of 0 or
        /// less hides all sixteen. A count above 16 shows groups past 116 and hides none. Nothing
        /// happens while loading.
        /// </summary>
        internal void ApplyRange(object e, EventArgs p)
        {
            if (!this.Holder.OwnerForm.SettingsHandler.IsLoading)
            {
                int i = 0;
                while (i < this.CountSetting.GetSetting().ValueIntNoScaleNativeUnit)
                {
                    this.RangeOutput.ShowGroup(i + 101);
                    i++;
                }
                while (i < 16)
                {
                    this.RangeOutput.HideGroup(i + 101);
                    i++;
                }
                this.RangeOutput.Relayout();
                return;
            }
        }
    }

    /// <summary>
    /// Builds a configuration page with three groups of controls and sixteen rows added by the
    /// form. Its visibility is driven by ChannelItemUpdater through three switches.
    /// </summary>
    private sealed class AddPageState
    {
        public DataPanel Store;

        public SettingsForm2 Form;

        internal void BuildConfigPage(object e, EventArgs p)
        {
            SettingsForm2.ChannelItemUpdater updater = new SettingsForm2.ChannelItemUpdater();
            updater.Context = this;
            updater.Encoder = new SettingsLayout(this.Store);
            updater.Encoder.AddGroup(StringLookup.GetString(-766300605), false, false);
            // EnableCheck stores 0, 1 or 2 and is kept on the updater because UpdateChannelItems
            // reads it.
            updater.EnableCheck = new SettingComboBox2();
            updater.EnableCheck.AddItem(StringLookup.GetString(-766301270), 0);
            updater.EnableCheck.AddItem(StringLookup.GetString(-766300574), 1);
            updater.EnableCheck.AddItem(StringLookup.GetString(-766300545), 2);
            updater.EnableCheck.BindSetting(this.Form.SettingsHandler[StringLookup.GetString(-766016383)]);
            updater.Encoder.AddOneLineControl(updater.EnableCheck, StringLookup.GetString(-766300642), string.Empty);
            SettingComboBox2 combo1 = new SettingComboBox2();
            combo1.AddItem(StringLookup.GetString(-766300614), 0);
            combo1.AddItem(StringLookup.GetString(-766300460), 1);
            combo1.BindSetting(this.Form.SettingsHandler[StringLookup.GetString(-766300544)]);
            updater.Encoder.CreateOneLineControl(combo1, StringLookup.GetString(-766300502), StringLookup.GetString(-766300484), 1);
            // Sixteen entries storing 1 to 16, with no entry for 0, so a stored 0 matches no item.
            SettingComboBox2 combo2 = new SettingComboBox2();
            combo2.AddItem(StringLookup.GetString(-766083571), 1);
            combo2.AddItem(StringLookup.GetString(-766295616), 2);
            combo2.AddItem(StringLookup.GetString(-766300408), 3);
            combo2.AddItem(StringLookup.GetString(-766300416), 4);
            combo2.AddItem(StringLookup.GetString(-766300392), 5);
            combo2.AddItem(StringLookup.GetString(-766300400), 6);
            combo2.AddItem(StringLookup.GetString(-766300376), 7);
            combo2.AddItem(StringLookup.GetString(-766300384), 8);
            combo2.AddItem(StringLookup.GetString(-766300360), 9);
            combo2.AddItem(StringLookup.GetString(-766300368), 10);
            combo2.AddItem(StringLookup.GetString(-766071628), 11);
            combo2.AddItem(StringLookup.GetString(-766300215), 12);
            combo2.AddItem(StringLookup.GetString(-766300222), 13);
            combo2.AddItem(StringLookup.GetString(-766300197), 14);
            combo2.AddItem(StringLookup.GetString(-766300204), 15);
            combo2.AddItem(StringLookup.GetString(-766300179), 16);
            combo2.BindSetting(this.Form.SettingsHandler[StringLookup.GetString(-766300186)]);
            updater.Encoder.CreateOneLineControl(combo2, StringLookup.GetString(-766300276), string.Empty, 1);
            SettingComboBox2 combo3 = new SettingComboBox2();
            combo3.AddItem(StringLookup.GetString(-766301270), 0);
            combo3.AddItem(StringLookup.GetString(-766300574), 1);
            combo3.BindSetting(this.Form.SettingsHandler[StringLookup.GetString(-766300272)]);
            updater.Encoder.CreateOneLineControl(combo3, StringLookup.GetString(-766300230), StringLookup.GetString(-766300082), 1);
            // This AddGroup overload takes an extra integer, here 1, that the page's first group
            // does not pass.
            updater.Encoder.AddGroup(StringLookup.GetString(-766300045), 1, false, false);
            EcuSettingInput input1 = new EcuSettingInput();
            input1.Bind(this.Form.SettingsHandler[StringLookup.GetString(-766300098)]);
            updater.Encoder.CreateOneLineControl(input1, StringLookup.GetString(-766299963), StringLookup.GetString(-766299934), 1);
            EcuSettingInput input2 = new EcuSettingInput();
            input2.Bind(this.Form.SettingsHandler[StringLookup.GetString(-766299908)]);
            updater.Encoder.CreateOneLineControl(input2, StringLookup.GetString(-766300029), StringLookup.GetString(-766000775), 1);
            EcuSettingInput input3 = new EcuSettingInput();
            input3.Bind(this.Form.SettingsHandler[StringLookup.GetString(-766300000)]);
            updater.Encoder.CreateOneLineControl(input3, StringLookup.GetString(-766299977), StringLookup.GetString(-766119691), 1);
            updater.Encoder.AddGroup(StringLookup.GetString(-766299820), 1, false, false);
            // ExtendedCheck stores 0, 1 or 2 and is kept on the updater for UpdateChannelItems.
            updater.ExtendedCheck = new SettingComboBox2();
            updater.ExtendedCheck.AddItem(StringLookup.GetString(-766301270), 0);
            updater.ExtendedCheck.AddItem(StringLookup.GetString(-766300574), 1);
            updater.ExtendedCheck.AddItem(StringLookup.GetString(-766300545), 2);
            updater.ExtendedCheck.BindSetting(this.Form.SettingsHandler[StringLookup.GetString(-766299890)]);
            updater.Encoder.CreateOneLineControl(updater.ExtendedCheck, StringLookup.GetString(-766299881), StringLookup.GetString(-766299841), 1);
            EcuSettingInput input4 = new EcuSettingInput();
            input4.Bind(this.Form.SettingsHandler[StringLookup.GetString(-766299667)]);
            // The four inputs in this group pass 2 as their trailing number, while earlier rows
            // pass 1.
            updater.Encoder.CreateOneLineControl(input4, StringLookup.GetString(-766299659), StringLookup.GetString(-765987528), 2);
            EcuSettingInput input5 = new EcuSettingInput();
            input5.Bind(this.Form.SettingsHandler[StringLookup.GetString(-766299771)]);
            updater.Encoder.CreateOneLineControl(input5, StringLookup.GetString(-766299743), StringLookup.GetString(-766299934), 2);
            EcuSettingInput input6 = new EcuSettingInput();
            input6.Bind(this.Form.SettingsHandler[StringLookup.GetString(-766299723)]);
            updater.Encoder.CreateOneLineControl(input6, StringLookup.GetString(-766299567), StringLookup.GetString(-766000775), 2);
            EcuSettingInput input7 = new EcuSettingInput();
            input7.Bind(this.Form.SettingsHandler[StringLookup.GetString(-766299547)]);
            updater.Encoder.CreateOneLineControl(input7, StringLookup.GetString(-766299633), StringLookup.GetString(-766087857), 2);
            // Adds sixteen rows numbered 1 to 16 (1 + i for i from 0 to 15), the same count as
            // combo2's values.
            for (int i = 0; i < 16; i++)
            {
                this.Form.AddSettingRow(updater.Encoder, 1 + i);
            }
            EventHandler update = new EventHandler(updater.UpdateChannelItems);
            // These SettingLoaded subscriptions look up settings by the same keys that combo2,
            // EnableCheck and ExtendedCheck were bound with. If a key changes in BindSetting it
            // must change here too, or loads of that setting will not trigger the update.
            this.Form.SettingsHandler[StringLookup.GetString(-766300186)].SettingLoaded += update;
            combo2.AddSelectionCommitted(update);
            this.Form.SettingsHandler[StringLookup.GetString(-766016383)].SettingLoaded += update;
            updater.EnableCheck.AddSelectionCommitted(update);
            this.Form.SettingsHandler[StringLookup.GetString(-766299890)].SettingLoaded += update;
            updater.ExtendedCheck.AddSelectionCommitted(update);
            this.Form.SettingsHandler.LoadingCompleted += update;
            // Run once immediately, after all three switches and the sixteen rows exist.
            update(this.Form, EventArgs.Empty);
        }
    }

    private sealed partial class DelayedValueSender
    {
        /// <summary>
        /// The panel whose title is replaced.
        /// </summary>
        public DataPanel PageHost;

        public SettingsForm2 Form;

        /// <summary>
        /// Passed with Channel2 to BuildModuleLabel to make the new title.
        /// </summary>
        public int Channel;

        public ControllerId Channel2;

        /// <summary>
        /// Replaces PageHost's name with the label BuildModuleLabel builds from Channel and
        /// Channel2. It ignores both arguments, so it can be attached to any EventHandler event.
        /// </summary>
        internal void SendDelayedValue(object e, EventArgs p)
        {
            this.PageHost.Rename(this.Form.BuildModuleLabel(this.Channel, this.Channel2));
        }
    }
}
