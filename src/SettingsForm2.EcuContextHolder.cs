/*
 * Small event-handler objects that build or toggle parts of a SettingsLayout in response to
 * setting changes. Each keeps the controls and layout it needs in public fields set by its
 * creator. Each Refresh method returns early while the SettingsHandler it reaches is loading;
 * otherwise it hides its group ids, re-shows them from the current raw value and calls Relayout.
 * The two builders lay out a panel, hook a visibility or load handler, and run that handler once
 * right away.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using FenleLin.ECUCom;

public sealed partial class SettingsForm2 : Form
{
    /// <summary>
    /// Holds a slider and a combo cell for one detail page; lastValue remembers the slider position
    /// last queued, so events that repeat an unchanged value send nothing.
    /// </summary>
    private sealed class GroupState
    {
        public TrackBar slider;

        public int lastValue;

        public SettingsLayout layout;

        public SettingComboBox2 cell;

        public DetailPageBuilder host;

        internal void OnSliderChanged(object e, EventArgs p)
        {
            // Only a real change queues a command: if the slider fires twice at 7, the second call
            // finds lastValue already 7 and skips the send.
            if (this.slider.Value != this.lastValue)
            {
                // The new position goes out under id 5111 to the main controller, and lastValue is
                // updated only after the command is queued.
                this.host.Host.QueueCommand(ECUSetting.ControllerId.MAINECU, 5111, this.slider.Value, null);
                this.lastValue = this.slider.Value;
            }
        }

        internal void RefreshButtons(object e, EventArgs p)
        {
            // Skipped during loading. Group 11 is hidden first and re-shown only when the combo's
            // raw value is 1, so any other value, including 0, leaves it hidden.
            if (!this.host.Host.SettingsHandler.IsLoading)
            {
                this.layout.HideGroup(11);
                if (this.cell.GetSetting().ValueIntNoScaleNativeUnit == 1)
                {
                    this.layout.ShowGroup(11);
                }

                this.layout.Relayout();
            }
        }
    }

    /// <summary>
    /// Maps a channel-count setting onto up to four pairs of layout groups: 101+i for channel i,
    /// and 201+i for an extra row that depends on the value in cells[i].
    /// </summary>
    private sealed class ChannelUpdateHandler2
    {
        public SettingComboBox2 cell;

        public SettingsLayout layout;

        public List<SettingComboBox2> cells;

        public CommandArgs host;

        internal void RefreshChannels(object e, EventArgs p)
        {
            if (this.host.Owner.SettingsHandler.IsLoading)
            {
                return;
            }

            // A value above 10 is reduced by 10, so 3 and 13 both give three channels, while 10
            // itself stays 10.
            int num = this.cell.GetSetting().ValueIntNoScaleNativeUnit;
            if (num > 10)
            {
                num -= 10;
            }

            // i is declared outside the loop because the hide loop below continues from where this
            // one stopped.
            int i = 0;
            for (; i < num; i++)
            {
                this.layout.ShowGroup(i + 101);
                this.layout.HideGroup(i + 201);
                // The break comes after groups 101+i and 201+i have been set. For any count of 5
                // or more, i=4 shows group 105, hides 205 and ends the loop, so cells is read only
                // at indexes 0 to 3.
                if (i >= 4)
                {
                    break;
                }

                int num2 = this.cells[i].GetSetting().ValueIntNoScaleNativeUnit;
                // The extra group shows only for a value other than 0 and 255 that the owner's
                // PageCatalog contains; a value of 0 or 255 keeps group 201+i hidden.
                if (num2 != 0 && num2 != 255 && this.host.Owner.PageCatalog.Contains(num2))
                {
                    this.layout.ShowGroup(i + 201);
                }
            }

            // Hides the groups of unused channels: with a count of 2, groups 103, 104, 203 and 204
            // end up hidden. After the loop breaks at i=4, this loop does nothing.
            while (i < 4)
            {
                this.layout.HideGroup(i + 101);
                this.layout.HideGroup(i + 201);
                i = i + 1;
            }

            this.layout.Relayout();
        }
    }

    private sealed class DialogState2
    {
        public SettingsLayout layout;

        public SettingComboBox2 statusCell;

        public ActionMenuBuilder host;

        internal void RefreshStatus(object e, EventArgs p)
        {
            if (!this.host.Owner.SettingsHandler.IsLoading)
            {
                this.layout.HideGroup(1001);
                // Group 1001 is shown only for raw status values 114 and 115; after the
                // unconditional hide, any other value leaves it hidden.
                if (this.statusCell.GetSetting().ValueIntNoScaleNativeUnit == 114 || this.statusCell.GetSetting().ValueIntNoScaleNativeUnit == 115)
                {
                    this.layout.ShowGroup(1001);
                }

                this.layout.Relayout();
            }
        }
    }

    /// <summary>
    /// Builds one settings panel on Context from the owner's SettingsHandler and wires a
    /// SelectorVisibilityHandler that shows or hides part of that panel.
    /// </summary>
    private sealed class EcuContextHolder
    {
        public DataPanel Context;

        public SettingsForm2 Owner;

        internal void BuildPanels(object e, EventArgs p)
        {
            // The handler keeps a back-reference to this holder and owns the layout, so its
            // callback can later reach both.
            SelectorVisibilityHandler handler = new SelectorVisibilityHandler();
            handler.EcuHolder = this;
            handler.ParameterList = new SettingsLayout(this.Context);
            handler.ParameterList.AddGroup(StringLookup.GetString(-766297175), false, false);
            EventHandler updateHandler;
            SettingComboBox2 enableCombo = new SettingComboBox2();
            // Both two-item combos in this panel write the item values 0 and 1 into their bound
            // settings.
            enableCombo.AddItem(StringLookup.GetString(-766160180), 0, (ParameterSlot)null);
            enableCombo.AddItem(StringLookup.GetString(-766299448), 1, (ParameterSlot)null);
            enableCombo.BindSetting(this.Owner.SettingsHandler[StringLookup.GetString(-766297167)]);
            handler.ParameterList.AddOneLineControl(enableCombo, StringLookup.GetString(-766296995), string.Empty, new Control[0]);
            handler.ParameterList.AddGroup(StringLookup.GetString(-766296989), false, false);
            EcuSettingInput firstInput, secondInput, thirdInput;
            // Each table is created through the owner against the same layout before it is added
            // to that layout.
            SettingsDisplayControl firstTable = this.Owner.CreateSettingBinding(StringLookup.GetString(-766297087), handler.ParameterList);
            handler.ParameterList.AddTableControl(firstTable, StringLookup.GetString(-766297053), StringLookup.GetString(-766000775), StringLookup.GetString(-766098938), StringLookup.GetString(-766098914));
            SettingsDisplayControl secondTable = this.Owner.CreateSettingBinding(StringLookup.GetString(-766296881), handler.ParameterList);
            handler.ParameterList.AddTableControl(secondTable, StringLookup.GetString(-766296849), StringLookup.GetString(-766000775), StringLookup.GetString(-766098938), StringLookup.GetString(-766098914));
            handler.ParameterList.AddGroup(StringLookup.GetString(-766296947), false, false);
            handler.VisibilitySelector = new SettingComboBox2();
            handler.VisibilitySelector.AddItem(StringLookup.GetString(-766160180), 0, (ParameterSlot)null);
            handler.VisibilitySelector.AddItem(StringLookup.GetString(-766299448), 1, (ParameterSlot)null);
            handler.VisibilitySelector.BindSetting(this.Owner.SettingsHandler[StringLookup.GetString(-766296919)]);
            handler.ParameterList.AddOneLineControl(handler.VisibilitySelector, StringLookup.GetString(-766296763), string.Empty, new Control[0]);
            firstInput = new EcuSettingInput();
            firstInput.Bind(this.Owner.SettingsHandler[StringLookup.GetString(-766296733)]);
            // The three inputs below are all created with the same argument 101, unlike the
            // earlier rows, which are added through AddOneLineControl.
            handler.ParameterList.CreateOneLineControl(firstInput, StringLookup.GetString(-766296810), StringLookup.GetString(-766119314), 101, new Control[0]);
            secondInput = new EcuSettingInput();
            secondInput.Bind(this.Owner.SettingsHandler[StringLookup.GetString(-766296783)]);
            handler.ParameterList.CreateOneLineControl(secondInput, StringLookup.GetString(-766296608), StringLookup.GetString(-765987528), 101, new Control[0]);
            thirdInput = new EcuSettingInput();
            thirdInput.Bind(this.Owner.SettingsHandler[StringLookup.GetString(-766296586)]);
            handler.ParameterList.CreateOneLineControl(thirdInput, StringLookup.GetString(-766296647), StringLookup.GetString(-766000775), 101, new Control[0]);
            // One delegate is attached to four sources: load and change of the selector's setting,
            // a committed combo selection, and the end of a full settings load. Visibility
            // therefore follows the value however it changes.
            updateHandler = handler.UpdateSelectorVisibility;
            handler.VisibilitySelector.GetSetting().SettingLoaded += updateHandler;
            handler.VisibilitySelector.GetSetting().SettingChanged += updateHandler;
            handler.VisibilitySelector.AddSelectionCommitted(updateHandler);
            this.Owner.SettingsHandler.LoadingCompleted += updateHandler;
            // Called once now, so the initial visibility matches the current value without waiting
            // for the first event.
            updateHandler(this.Owner, EventArgs.Empty);
        }
    }

    private sealed class LayoutBuilderHandler
    {
        public DataPanel Context;

        public SettingsForm2 Owner;

        /// <summary>
        /// Builds a status panel of two groups and three inputs, each created with argument 10, and
        /// lets a LoadingCompletedHandler react to loading.
        /// </summary>
        internal void BuildStatusPanel(object e, EventArgs p)
        {
            EcuSettingInput firstInput = default(EcuSettingInput);
            LoadingCompletedHandler handler = new LoadingCompletedHandler();
            handler.Owner = this;
            handler.Loader = new SettingsLayout(this.Context);
            handler.Loader.AddGroup(StringLookup.GetString(-766404440), false, false);
            firstInput = new EcuSettingInput();
            firstInput.Bind(this.Owner.SettingsHandler[StringLookup.GetString(-766404432)]);
            handler.Loader.CreateOneLineControl(firstInput, StringLookup.GetString(-766404259), StringLookup.GetString(-766087857), 10, new Control[0]);
            handler.Loader.AddGroup(StringLookup.GetString(-766404250), false, false);
            EcuSettingInput secondInput = new EcuSettingInput();
            secondInput.Bind(this.Owner.SettingsHandler[StringLookup.GetString(-766404352)]);
            handler.Loader.CreateOneLineControl(secondInput, StringLookup.GetString(-766404318), StringLookup.GetString(-765993970), 10, new Control[0]);
            EcuSettingInput thirdInput = new EcuSettingInput();
            thirdInput.Bind(this.Owner.SettingsHandler[StringLookup.GetString(-766404149)]);
            handler.Loader.CreateOneLineControl(thirdInput, StringLookup.GetString(-766404119), StringLookup.GetString(-766087857), 10, new Control[0]);
            EventHandler completedHandler = handler.OnLoadingCompleted;
            // The handler is subscribed for later loads and also invoked once immediately with the
            // owner as sender, so the panel is set even if settings are already loaded.
            this.Owner.SettingsHandler.LoadingCompleted += completedHandler;
            completedHandler(this.Owner, EventArgs.Empty);
        }
    }
}
