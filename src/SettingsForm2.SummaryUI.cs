/*
 * Builds a settings page of selectors and numeric inputs bound to entries in the owner's settings
 * handler, and refreshes the form's title bar, status labels and log layout from the current
 * settings and realtime data. The layout builder hands a ChannelStateHandler the page and the
 * selectors it needs. It then wires that handler's ApplyChannelStates to load, selection and
 * loading-completed events, so it runs whenever those values change. UpdateSummaryUI reads shared
 * form state such as SettingsChanged and the message log, and on its first call it opens a log
 * plot window. ButtonRow forwards a button click as a queued command carrying its stored index.
 */
using System;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using FenleLin.ECUCom;

public sealed partial class SettingsForm2 : Form
{
    private sealed partial class FormLoadContext2
    {
        /// <summary>
        /// Controls are created top to bottom, and each AddGroup starts a new section that the
        /// following controls fall under, so reordering calls moves controls between groups.
        /// Selectors that ApplyChannelStates needs are stored on the handler; the rest are local
        /// and are only reachable through the page.
        /// </summary>
        internal void BuildSettingsLayout(object sender, EventArgs e)
        {
            // The handler keeps references to this context, the page and four selectors, so its
            // state-update callback can inspect them later without closures over locals.
            ChannelStateHandler handler = new ChannelStateHandler();
            handler.Context = this;
            handler.Page = new SettingsLayout(Model);
            handler.Page.AddGroup(StringLookup.GetString(-766273821), false, false);

            SettingComboBox2 modeSelector = new SettingComboBox2();
            // AddItem pairs display text with the stored setting value; BindSetting afterwards
            // ties the combo box to one setting so that selecting an item writes that value.
            modeSelector.AddItem(StringLookup.GetString(-766273802), 0, (ParameterSlot)null);
            modeSelector.AddItem(StringLookup.GetString(-766273873), 1, (ParameterSlot)null);
            modeSelector.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766273702)]);
            handler.Page.AddOneLineControl(modeSelector, StringLookup.GetString(-766273689), string.Empty, Array.Empty<Control>());

            handler.Page.AddGroup(StringLookup.GetString(-766273781), false, false);
            handler.FirstSelector = new SettingComboBox2();
            handler.FirstSelector.AddItem(StringLookup.GetString(-766273749), 0, (ParameterSlot)null);
            handler.FirstSelector.AddItem(StringLookup.GetString(-766273740), 1, (ParameterSlot)null);
            handler.FirstSelector.AddItem(StringLookup.GetString(-766273570), 2, (ParameterSlot)null);
            handler.FirstSelector.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766273549)]);
            handler.Page.AddOneLineControl(handler.FirstSelector, StringLookup.GetString(-766273645), string.Empty, Array.Empty<Control>());

            EcuSettingInput firstInput = new EcuSettingInput();
            firstInput.Bind(Owner.SettingsHandler[StringLookup.GetString(-766273611)]);
            handler.Page.AddOneLineControl(firstInput, StringLookup.GetString(-766261208), string.Empty, Array.Empty<Control>());

            handler.SecondSelector = new SettingComboBox2();
            handler.SecondSelector.AddItem(StringLookup.GetString(-766273451), 0, (ParameterSlot)null);
            handler.SecondSelector.AddItem(StringLookup.GetString(-766273412), 1, (ParameterSlot)null);
            handler.SecondSelector.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766273519)]);
            // Unlike AddOneLineControl, CreateOneLineControl also takes a number (9 here, 10
            // below) and a trailing array of extra controls placed on the same line.
            handler.Page.CreateOneLineControl(handler.SecondSelector, StringLookup.GetString(-766273477), string.Empty, 9, Array.Empty<Control>());

            // A fixed 120x22 button sits beside the value input and opens a dialog that can
            // overwrite the bound value, as an alternative to typing it.
            AutoSizeButton valueButton = new AutoSizeButton();
            valueButton.BackColor = Color.Transparent;
            valueButton.Text = StringLookup.GetString(-766261001);
            valueButton.Width = 120;
            valueButton.Height = 22;
            valueButton.Click += new EventHandler(ShowValueDialog);

            EcuSettingInput valueInput = new EcuSettingInput();
            valueInput.Bind(Owner.SettingsHandler[StringLookup.GetString(-766273340)]);
            handler.Page.CreateOneLineControl(valueInput, StringLookup.GetString(-766261034), StringLookup.GetString(-766086325), 10, new Control[] { valueButton });

            handler.Page.AddGroup(StringLookup.GetString(-766273284), false, false);
            SettingComboBox2 orderSelector = new SettingComboBox2();
            // Display order differs from stored value order: the first entry stores 1 and the
            // second stores 0, so item position cannot be used as the value.
            orderSelector.AddItem(StringLookup.GetString(-766273740), 1, (ParameterSlot)null);
            orderSelector.AddItem(StringLookup.GetString(-766273378), 0, (ParameterSlot)null);
            orderSelector.AddItem(StringLookup.GetString(-766273360), 2, (ParameterSlot)null);
            orderSelector.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766273198)]);
            handler.Page.AddOneLineControl(orderSelector, StringLookup.GetString(-766273164), string.Empty, Array.Empty<Control>());

            handler.Page.AddGroup(StringLookup.GetString(-766273240), false, false);
            handler.EnableSelector = new SettingComboBox2();
            handler.EnableSelector.AddItem(StringLookup.GetString(-766261094), 0, (ParameterSlot)null);
            handler.EnableSelector.AddItem(StringLookup.GetString(-766261097), 1, (ParameterSlot)null);
            handler.EnableSelector.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766273075)]);
            handler.Page.AddOneLineControl(handler.EnableSelector, StringLookup.GetString(-766273047), string.Empty, Array.Empty<Control>());

            handler.FourthSelector = new SettingComboBox2();
            // Values start at 2 rather than 0, so a stored 0 or 1 matches none of these items.
            handler.FourthSelector.AddItem(StringLookup.GetString(-766295616), 2, (ParameterSlot)null);
            handler.FourthSelector.AddItem(StringLookup.GetString(-766300408), 3, (ParameterSlot)null);
            handler.FourthSelector.AddItem(StringLookup.GetString(-766300416), 4, (ParameterSlot)null);
            handler.FourthSelector.AddItem(StringLookup.GetString(-766300392), 5, (ParameterSlot)null);
            handler.FourthSelector.AddItem(StringLookup.GetString(-766300400), 6, (ParameterSlot)null);
            handler.FourthSelector.AddItem(StringLookup.GetString(-766300376), 7, (ParameterSlot)null);
            handler.FourthSelector.AddItem(StringLookup.GetString(-766300384), 8, (ParameterSlot)null);
            handler.FourthSelector.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766273034)]);
            handler.Page.CreateOneLineControl(handler.FourthSelector, StringLookup.GetString(-766277630), StringLookup.GetString(-766277613), 1001, Array.Empty<Control>());

            // Builds one numeric input per channel, 1 to 8; the setting key is a shared base
            // string with the channel number appended, e.g. index 3 binds the base key followed by
            // "3".
            for (int index = 1; index <= 8; index++)
            {
                // The empty default only matters if the loop range grew beyond the eight cases
                // below.
                string prefix = string.Empty;
                switch (index)
                {
                    case 1:
                        prefix = StringLookup.GetString(-766277581);
                        break;
                    case 2:
                        prefix = StringLookup.GetString(-766277438);
                        break;
                    case 3:
                        prefix = StringLookup.GetString(-766277423);
                        break;
                    case 4:
                        prefix = StringLookup.GetString(-766277408);
                        break;
                    case 5:
                        prefix = StringLookup.GetString(-766277377);
                        break;
                    case 6:
                        prefix = StringLookup.GetString(-766277490);
                        break;
                    case 7:
                        prefix = StringLookup.GetString(-766277475);
                        break;
                    case 8:
                        prefix = StringLookup.GetString(-766277460);
                        break;
                }

                EcuSettingInput channelInput = new EcuSettingInput();
                channelInput.Bind(Owner.SettingsHandler[StringLookup.GetString(-766273131) + index.ToString()]);
                // The number passed is 1000 plus the channel index, so channel 5 gets 1005.
                handler.Page.CreateOneLineControl(channelInput, prefix + StringLookup.GetString(-766260781), string.Empty, 1000 + index, Array.Empty<Control>());
            }

            // A single delegate instance is reused for every subscription, so the handler runs
            // once per event from any of these sources.
            EventHandler applyStates = new EventHandler(handler.ApplyChannelStates);
            // This subscribes to the same setting that FirstSelector is bound to, fetched directly
            // from the settings handler rather than through GetSetting.
            Owner.SettingsHandler[StringLookup.GetString(-766273549)].SettingLoaded += applyStates;
            handler.FirstSelector.AddSelectionCommitted(applyStates);
            // Also reacting to LoadingCompleted covers bulk loads where individual SettingLoaded
            // events may arrive before all related values are in place.
            Owner.SettingsHandler.LoadingCompleted += applyStates;
            handler.FourthSelector.GetSetting().SettingLoaded += applyStates;
            handler.FourthSelector.AddSelectionCommitted(applyStates);
            handler.SecondSelector.GetSetting().SettingLoaded += applyStates;
            handler.SecondSelector.AddSelectionCommitted(applyStates);
            handler.EnableSelector.GetSetting().SettingLoaded += applyStates;
            handler.EnableSelector.AddSelectionCommitted(applyStates);
            // Invoked once directly so the controls reflect current values before any event has
            // fired.
            applyStates(Owner, EventArgs.Empty);
        }

        /// <summary>
        /// Only an OK result changes anything; a cancelled dialog leaves the setting untouched.
        /// </summary>
        internal void ShowValueDialog(object sender, EventArgs e)
        {
            SizeInputForm sizeInput = new SizeInputForm();
            if (DialogShadowHelper.ShowShadowedDialog(sizeInput, null, 15, 0.5, 2, null, true) == DialogResult.OK)
            {
                Owner.SettingsHandler[StringLookup.GetString(-766273340)].ValueDouble = sizeInput.Result;
                // Raising the loaded event after the assignment lets subscribers of that setting
                // react as if it had just been loaded.
                Owner.SettingsHandler[StringLookup.GetString(-766273340)].SendLoadedEvent();
            }
        }
    }

    /// <summary>
    /// Holds the command index for one button; SendCommand is used as its click handler and
    /// forwards the index through the host form's command queue.
    /// </summary>
    private sealed class ButtonRow
    {
        public int CommandIndex;
        public CommandContext Host;

        internal void SendCommand(object sender, EventArgs e)
        {
            // Queues command 4051 for the main ECU, with this row's CommandIndex as the argument,
            // so several buttons can share one handler.
            Host.Host.Form.QueueCommand(ECUSetting.ControllerId.MAINECU, 4051, CommandIndex, null);
        }
    }

    private sealed partial class ContextHolder
    {
        public DataPanel Model;
        public SettingsForm2 Owner;
    }

    /// <summary>
    /// This is async void, so exceptions from the awaited log opening are not returned to the
    /// caller. The method toggles several label colours on each call, so repeated calls make active
    /// messages alternate between red and white.
    /// </summary>
    public async void UpdateSummaryUI()
    {
        string title = ThemeApplier.DefaultFontName + StringLookup.GetString(-766034436) + AppUtilities.GetProductVersion();
        if (SettingsChanged)
            title += StringLookup.GetString(-766480315);
        else
            title += StringLookup.GetString(-766480298);

        // The loaded file's name and its firmware and software versions are appended only when the
        // advanced menu is shown.
        if (ShowAdvancedMenu)
        {
            title += StringLookup.GetString(-765998033) + Path.GetFileName(settingsFilePath) + StringLookup.GetString(-766480262) + SettingsHandler.loadedFileFWVersion + StringLookup.GetString(-766480265) + SettingsHandler.loadedFileSoftwareVersion.ToString() + StringLookup.GetString(-766025061);
        }

        Text = title;

        // The overlay button is hidden in demo mode even when settings have changed.
        tertiaryOverlayButton.Visible = !loggingHelper.IsDemo() && SettingsChanged;
        pbRequiredLevel.Visible = SettingsChanged;

        if (logger.Messages.Count > 0)
        {
            tsMessage.Text = StringLookup.GetString(-766480377);

            // Flips the colour on each call while messages exist; when there are none the colour
            // is left as it was.
            if (tsMessage.ForeColor == Color.White)
                tsMessage.ForeColor = Color.Red;
            else
                tsMessage.ForeColor = Color.White;
        }
        else
            tsMessage.Text = string.Empty;

        // Clearing the three pending flags first means they stay set only when a condition in this
        // call raises them again.
        if (SettingsChanged)
        {
            Boolean blinkAFR = false;
            Boolean blinkAFRError = false;

            pendingNodeSelect = false;
            warningPending = false;
            infoPending = false;

            // The first nonzero value in this chain decides the label text, so later conditions
            // are ignored once an earlier one matches; only the realtime check also sets
            // pendingNodeSelect.
            if (SettingsHandler[StringLookup.GetString(-766422679)].ValueIntNoScaleNativeUnit != 0)
            {
                lblAFR.Text = StringLookup.GetString(-766480322);
                blinkAFR = true;
            }
            else if (SettingsHandler[StringLookup.GetString(-766422769)].ValueIntNoScaleNativeUnit != 0)
            {
                lblAFR.Text = StringLookup.GetString(-766480164);
                blinkAFR = true;
            }
            else if (SettingsHandler[StringLookup.GetString(-766415834)].ValueIntNoScaleNativeUnit != 0)
            {
                lblAFR.Text = StringLookup.GetString(-766480130);
                blinkAFR = true;
            }
            else if (RealtimeData[StringLookup.GetString(-766480236)].GetValue() != 0d)
            {
                lblAFR.Text = StringLookup.GetString(-766480197);
                pendingNodeSelect = true;
                blinkAFR = true;
            }
            else
            {
                lblAFR.Text = string.Empty;
            }

            Boolean lean = RealtimeData[StringLookup.GetString(-766480033)].GetValue() != 0d;
            Boolean rich = RealtimeData[StringLookup.GetString(-766480025)].GetValue() != 0d;

            // Lean and rich share one label text; warningPending records lean and infoPending
            // records rich, and both can be true together.
            if (lean || rich)
            {
                lblAFRError.Text = StringLookup.GetString(-766480113);
                blinkAFRError = true;

                warningPending = lean;
                infoPending = rich;
            }
            else
            {
                lblAFRError.Text = string.Empty;
            }

            // A label only turns red if it is currently white and a condition is active; an
            // inactive label is forced back to white, so it cannot stay red.
            if (blinkAFR && lblAFR.ForeColor == Color.White)
                lblAFR.ForeColor = Color.Red;
            else
                lblAFR.ForeColor = Color.White;

            if (blinkAFRError && lblAFRError.ForeColor == Color.White)
                lblAFRError.ForeColor = Color.Red;
            else
                lblAFRError.ForeColor = Color.White;
        }
        else
        {
            lblAFR.Text = string.Empty;
            lblAFRError.Text = string.Empty;
        }

        // The AFR label spans both rows only when it has text and the message label is empty;
        // otherwise it takes one row.
        if (!string.IsNullOrEmpty(lblAFR.Text) && string.IsNullOrEmpty(tsMessage.Text))
        {
            tlp_Log.SetRowSpan(lblAFR, 2);
        }
        else
        {
            tlp_Log.SetRowSpan(lblAFR, 1);
        }

        // When only the message has text, the message takes both rows starting at row 0 and the
        // AFR label moves to column 3, row 1; in all other cases the default positions are
        // restored, so each call rebuilds the layout.
        if (string.IsNullOrEmpty(lblAFR.Text) && !string.IsNullOrEmpty(tsMessage.Text))
        {
            tlp_Log.SetRow(tsMessage, 0);
            tlp_Log.SetColumn(lblAFR, 3);
            tlp_Log.SetRow(lblAFR, 1);
            tlp_Log.SetRowSpan(tsMessage, 2);
        }
        else
        {
            tlp_Log.SetRow(tsMessage, 1);
            tlp_Log.SetRowSpan(tsMessage, 1);

            tlp_Log.SetColumn(lblAFR, 2);
            tlp_Log.SetRow(lblAFR, 0);
        }

        UpdateDetailsPanel();

        // The flag is set before the await, so a call that arrives while the log is still opening
        // skips this block and does not open a second window.
        if (!fileChanged)
        {
            fileChanged = true;

            CancellationTokenSource cancellation = new CancellationTokenSource();
            CancellationToken token = cancellation.Token;

            LogPlotForm logPlot = new LogPlotForm(RealtimeData, SettingsHandler, this, cancellation)
            {
                SavedSettings = Logger,
                Logger = DefaultTheme,
                Channels = DataSet,
                LogFilePath = loadedFilePath
            };
            // The loading mode depends on whether the current pressure unit is PSI.
            logPlot.SetLoadingSaved(UnitSettings.current == UnitSettings.UnitsPressure.PSI);
            logPlot.Show();
            logPlot.BringToFront();

            // The same cancellation source is passed to the form, so the form can stop this open
            // by cancelling the token.
            await logPlot.OpenLogAsync(token);
        }
    }
}
