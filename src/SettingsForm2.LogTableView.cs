/*
 * Nested helper classes of SettingsForm2 that build settings pages and keep them in step with the
 * loaded settings. Each builder wraps a DataPanel in a SettingsLayout and adds controls bound to
 * entries of Owner.SettingsHandler, looked up by strings from StringLookup. It then creates a
 * state object holding those controls and hooks one refresh method to setting-loaded or
 * setting-changed events, to selection commits and to SettingsHandler.LoadingCompleted. It also
 * calls that method once at once, so the page is correct without waiting for an event. Most
 * refresh methods hide numbered groups, show the ones the current values allow, and finish with
 * Relayout. LogTableView also keeps a SourceGrid table with one row per configured entry, cycles a
 * row's rate and shows a duration estimate.
 */
using FenleLin;
using FenleLin.ECUCom;
using FenleLin.ECUCom.ECUSetting;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO.Compression;
using System.Linq;
using System.Runtime.Versioning;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;
using System.Windows.Forms.DataVisualization.Charting;

public sealed partial class SettingsForm2 : Form
{
    private sealed partial class HeaderPageState
    {
        /// <summary>
        /// Shows or hides numbered layout groups from the mode setting and the count read into
        /// cylinders. Groups 101 upward and 301 upward get one slot per counted item, up to 12. It
        /// returns at once while SettingsHandler.IsLoading is set, so nothing is toggled or relaid
        /// out during a load.
        /// </summary>
        internal void SendSyncCommands(object e, EventArgs p)
        {
            if (Owner.Form.SettingsHandler.IsLoading)
            {
                return;
            }
            int cylinders = Owner.Form.SettingsHandler[StringLookup.GetString(-766095579)].ValueIntNoScaleNativeUnit;

            // offset is declared outside both loops because the trailing loop continues from where
            // the first one stopped. With the mode off it is still 0, so all twelve pairs are
            // hidden.
            int offset = 0;
            // Groups 1, 200 and 401 are hidden first, so every call starts from the same state
            // whatever an earlier call showed.
            Commands.HideGroup(1);
            Commands.HideGroup(200);
            Commands.HideGroup(401);
            if (ModeSetting.GetSetting().ValueIntNoScaleNativeUnit != 0)
            {
                Commands.ShowGroup(1);
                Commands.ShowGroup(200);
                // Example: a count of 4 with the mode on shows 101 to 104. It shows or hides 301
                // to 304 by the alternate mode, and the loop below hides 105 to 112 and 305 to
                // 312.
                for (offset = 0; offset < cylinders; offset++)
                {
                    Commands.ShowGroup(offset + 101);
                    if (AltModeSetting.GetSetting().ValueIntNoScaleNativeUnit != 0)
                    {
                        Commands.ShowGroup(offset + 301);
                    }
                    else
                    {
                        Commands.HideGroup(offset + 301);
                    }
                }
                // Group 401 is shown only when the mode is on and the handler reports GEN2.
                // Otherwise it stays hidden from the reset above.
                Commands.SetGroupHidden(401, !Owner.Form.SettingsHandler.isGEN2);
            }
            // With a count of 12 or more this loop does not run, because offset already reached 12
            // or beyond.
            for (; offset < 12; offset++)
            {
                Commands.HideGroup(offset + 101);
                Commands.HideGroup(offset + 301);
            }
            // Relayout comes last, so the layout is recomputed once after all visibility changes
            // rather than per group.
            Commands.Relayout();
        }
    }

    /// <summary>
    /// Builder state for one page: the DataPanel to fill and the form whose SettingsHandler
    /// supplies the bound settings.
    /// </summary>
    private sealed class ContextHost
    {
        public DataPanel Panel;
        public SettingsForm2 Owner;

        /// <summary>
        /// Adds a group with a four-item selector (values 0 to 3) and a numeric input, both bound
        /// to settings. It then hands refresh duties to a FinishLoadHandler that keeps a
        /// back-reference to this host.
        /// </summary>
        internal void BuildPage(object e, EventArgs p)
        {
            FinishLoadHandler loadHandler = new FinishLoadHandler();
            loadHandler.Host = this;
            loadHandler.PanelBuilder = new SettingsLayout(Panel);
            loadHandler.PanelBuilder.AddGroup(StringLookup.GetString(-766407499), false, false);
            SettingComboBox2 selector = new SettingComboBox2();
            selector.AddItem(StringLookup.GetString(-766372509), 0, (ParameterSlot)null);
            selector.AddItem(StringLookup.GetString(-766372602), 1, (ParameterSlot)null);
            selector.AddItem(StringLookup.GetString(-766372552), 2, (ParameterSlot)null);
            selector.AddItem(StringLookup.GetString(-766407335), 3, (ParameterSlot)null);
            selector.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766407321)]);
            // AddOneLineControl takes no numeric argument. The input below goes through
            // CreateOneLineControl, which is given the number 32.
            loadHandler.PanelBuilder.AddOneLineControl(selector, StringLookup.GetString(-766407412), string.Empty, new System.Windows.Forms.Control[0]);
            EcuSettingInput hmm = new EcuSettingInput();
            hmm.Bind(Owner.SettingsHandler[StringLookup.GetString(-766407381)]);
            loadHandler.PanelBuilder.CreateOneLineControl(hmm, StringLookup.GetString(-766391912), StringLookup.GetString(-766000775), 32, new System.Windows.Forms.Control[0]);
            // The same delegate is subscribed to LoadingCompleted and invoked immediately with
            // Owner as sender. The page therefore reflects current values now and again after each
            // completed load.
            EventHandler handler = new EventHandler(loadHandler.OnFinishLoad);
            Owner.SettingsHandler.LoadingCompleted += handler;
            handler(Owner, EventArgs.Empty);
        }
    }

    /// <summary>
    /// State for the logging-table page. Fields are public and are set by whoever builds the page
    /// before any handler runs. RowChanged and Refreshed are raised by CycleStepValue and
    /// SendPanelCommands, so they must be assigned first.
    /// </summary>
    private sealed class LogTableView
    {
        public System.Windows.Forms.Label ValueLabel;
        public SourceGrid.Grid Grid;
        public EventHandler RowChanged;
        public SourceGrid.Cells.Controllers.Button ActionButton;
        public SettingsLayout Commands;
        public SettingComboBox2 ModeControl;
        public SettingComboBox2 ToggleControl;
        public EventHandler Refreshed;
        public HeaderPanelBuilder Context;

        /// <summary>
        /// Estimates a duration from the decoded update interval, the entry count and each row's
        /// rate setting, and writes it to ValueLabel. The quotient and remainder by 60 are passed
        /// to a format string. When the computed load or tick count is zero the label keeps its
        /// previous text.
        /// </summary>
        internal void UpdateTimeLabel(object e, EventArgs p)
        {
            // Hardware revision 7 or later, or any GEN2 unit, uses the weighted formula. Older
            // units use the simple tick formula in the else branch.
            if (Context.Owner.SettingsHandler.ecuVersion.hwRevision >= 7 || Context.Owner.SettingsHandler.isGEN2)
            {
                int cylinders = Context.Owner.SettingsHandler[StringLookup.GetString(-766017103)].ValueIntNoScaleNativeUnit;
                // dwell is the decoded update interval. The same decode feeds CycleStepValue, so
                // both methods agree on what the stored value means.
                int dwell = EcuDataLoader.DecodeUpdateInterval(Context.Owner.SettingsHandler[StringLookup.GetString(-766297702)].ValueIntNoScaleNativeUnit);
                double load;
                // GEN2 units with this setting equal to 1 ignore the count and the per-row rates.
                // Load becomes dwell * 1225 * 0.002, for example 10 * 1225 * 0.002 = 24.5.
                if (Context.Owner.SettingsHandler[StringLookup.GetString(-766298068)].ValueIntNoScaleNativeUnit == 1 && Context.Owner.SettingsHandler.isGEN2)
                {
                    load = (double)(dwell * 1225);
                    load *= 0.002;
                }
                else
                {
                    // Base load grows by 2 per counted entry plus 25. For example, 4 entries at
                    // dwell 10 give 10 * (8 + 25) = 330.
                    load = (double)(dwell * (cylinders * 2 + 25));
                    double ratio = 0.0;
                    for (int i = 1; i <= cylinders; i++)
                    {
                        // limit is 1000 divided by row i's rate. Math.Max(1, ...) turns a rate of
                        // 0 into 1, so the division never sees zero and limit becomes 1000.
                        int limit = 1000 / Math.Max(1, Context.Owner.SettingsHandler[StringLookup.GetString(-766016936) + i.ToString()].ValueIntNoScaleNativeUnit);
                        // A row whose limit is below dwell contributes only limit / dwell. Others
                        // contribute a full 1.0, so ratio / count is the average share in the
                        // range 0 to 1.
                        if (dwell > limit)
                        {
                            ratio += (double)limit / (double)dwell;
                        }
                        else
                        {
                            ratio += 1.0;
                        }
                    }
                    // On GEN2 the ratio is scaled by 0.002 here, matching the 0.002 factor in the
                    // other GEN2 branch.
                    if (Context.Owner.SettingsHandler.isGEN2)
                    {
                        ratio *= 0.002;
                    }
                    // Averaging over the count: 4 rows that each contribute 1.0 give ratio 4 / 4 =
                    // 1, leaving load at 330 in the example above.
                    ratio /= (double)cylinders;
                    load *= ratio;
                }
                if (load != 0.0)
                {
                    // Example: load 330 gives 139810.1 / (330 * 0.3) = 139810.1 / 99 ≈ 1412.2,
                    // truncated to 1412. The label then gets 23 and 32.
                    int seconds = (int)(139810.1 / (load * 0.3));
                    ValueLabel.Text = string.Format(StringLookup.GetString(-766297121), seconds / 60, seconds % 60);
                }
            }
            else
            {
                // Older hardware: decoded interval times count times 2. For example, interval 10
                // with 4 entries gives 80.
                int ticks = EcuDataLoader.DecodeUpdateInterval(Context.Owner.SettingsHandler[StringLookup.GetString(-766297702)].ValueIntNoScaleNativeUnit) * Context.Owner.SettingsHandler[StringLookup.GetString(-766017103)].ValueIntNoScaleNativeUnit * 2;
                if (ticks != 0)
                {
                    // Example: 4000000 / 80 = 50000, then / 60 = 833, so the label gets 13 and 53.
                    // This branch divides by 60 once more than the branch above before splitting.
                    int seconds = 4000000 / ticks;
                    seconds /= 60;
                    ValueLabel.Text = string.Format(StringLookup.GetString(-766297101), seconds / 60, seconds % 60);
                }
            }
        }

        /// <summary>
        /// Steps the rate of the selected row through 20 -&gt; 10, 50 -&gt; 20, 100 -&gt; 50, 250
        /// -&gt; 100, 0 -&gt; 250 and otherwise back to 0; each step is taken only while the sample
        /// period that the update interval gives (1000 / interval) is still under the new value
        /// (under 200 for 0 -&gt; 250).
        /// </summary>
        internal void CycleStepValue(object e, EventArgs p)
        {
            // Nothing happens when the grid has no active cell.
            if (Grid.Selection.ActivePosition != SourceGrid.Position.Empty)
            {
                // Row 0 holds headers, and data rows start at 1, as RebuildRows lays them out. The
                // row number is also the suffix of the per-row rate setting key.
                if (Grid.Selection.ActivePosition.Row >= 1)
                {
                    int row = Grid.Selection.ActivePosition.Row;
                    int step = Context.Owner.SettingsHandler[StringLookup.GetString(-766016936) + row.ToString()].ValueIntNoScaleNativeUnit;
                    // maxStep is 1000 divided by the decoded update interval. For example, an
                    // interval of 20 gives 50.
                    int maxStep = 1000 / EcuDataLoader.DecodeUpdateInterval(Context.Owner.SettingsHandler[StringLookup.GetString(-766297702)].ValueIntNoScaleNativeUnit);
                    // With maxStep 50: 0 -> 250 (200 > 50), 250 -> 100 (100 > 50), 100 -> 0 (50 >
                    // 50 fails). So repeated clicks cycle 0, 250, 100, 0.
                    if (10 > maxStep && step == 20)
                    {
                        step = 10;
                    }
                    else if (20 > maxStep && step == 50)
                    {
                        step = 20;
                    }
                    else if (50 > maxStep && step == 100)
                    {
                        step = 50;
                    }
                    else if (100 > maxStep && step == 250)
                    {
                        step = 100;
                    }
                    else if (200 > maxStep && step == 0)
                    {
                        step = 250;
                    }
                    else
                    {
                        step = 0;
                    }
                    // Writes the new rate back to the same keyed setting it was read from. It then
                    // refreshes column 3, the button cell RebuildRows creates, from GetRateLabel.
                    Context.Owner.SettingsHandler[StringLookup.GetString(-766016936) + row.ToString()].ValueIntNoScaleNativeUnit = step;
                    Grid[row, 3].Value = Context.Owner.GetRateLabel(row);
                    // RowChanged lets the owner react to the new rate. It is the handler the page
                    // wires up, for example to refresh the duration estimate.
                    RowChanged(Context.Owner, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Syncs the grid with the entry count: one data row per entry, below the header row 0.
        /// Rows past the count are trimmed, existing rows are updated in place and missing rows are
        /// appended with new cells.
        /// </summary>
        internal void RebuildRows(object e, EventArgs p)
        {
            // Removes rows from the end while there are more than count + 1 rows. For example, a
            // count dropping from 6 to 4 removes rows 6 and 5.
            while (Grid.RowsCount > Context.Owner.SettingsHandler[StringLookup.GetString(-766017103)].ValueIntNoScaleNativeUnit + 1)
            {
                Grid.Rows.Remove(Grid.RowsCount - 1);
            }
            for (int i = 0; i < Context.Owner.SettingsHandler[StringLookup.GetString(-766017103)].ValueIntNoScaleNativeUnit; i++)
            {
                int row = i + 1;
                // gauge is the channel id stored for this row and is used to look up its entry in
                // RealtimeData.
                int gauge = Context.Owner.SettingsHandler[StringLookup.GetString(-766002640) + row.ToString()].ValueIntNoScaleNativeUnit;
                string text = StringLookup.GetString(-766297200);
                string text2 = StringLookup.GetString(-766297200);
                string text3 = StringLookup.GetString(-766297200);
                // If RealtimeData has no entry for the id, all three text columns keep the
                // placeholder string loaded above.
                if (Context.Owner.RealtimeData[gauge] != null)
                {
                    text = Context.Owner.RealtimeData.GetGroupName(Context.Owner.RealtimeData[gauge].uua());
                    text2 = Context.Owner.RealtimeData[gauge].utv();
                    text3 = Context.Owner.GetRateLabel(row);
                }
                // Rows are visited in ascending order and trimming leaves them contiguous. Any
                // missing row is therefore the next one at the end, and inserting at index row
                // appends it.
                if (row >= Grid.RowsCount)
                {
                    Grid.Rows.Insert(row);
                    Grid[row, 0] = new SourceGrid.Cells.Cell(row.ToString());
                    Grid[row, 1] = new SourceGrid.Cells.Cell(text);
                    Grid[row, 2] = new SourceGrid.Cells.Cell(text2);
                    Grid[row, 3] = new SourceGrid.Cells.Button(text3);
                    // Only newly inserted rows get the ActionButton controller. Existing rows
                    // already carry it from when they were created, so updates only change cell
                    // values.
                    Grid[row, 3].AddController(ActionButton);
                }
                else
                {
                    Grid[row, 1].Value = text;
                    Grid[row, 2].Value = text2;
                    Grid[row, 3].Value = text3;
                }
            }
        }

        /// <summary>
        /// Recomputes visibility of groups 2222, 999 and 1000 from the mode control, the toggle
        /// control and GEN2. It then raises Refreshed and relays out. It does nothing while
        /// settings are loading.
        /// </summary>
        internal void SendPanelCommands(object e, EventArgs p)
        {
            if (Context.Owner.SettingsHandler.IsLoading)
            {
                return;
            }
            // Group 2222 is shown only when the mode control's value is exactly 4.
            Commands.HideGroup(2222);
            if (ModeControl.GetSetting().ValueIntNoScaleNativeUnit == 4)
            {
                Commands.ShowGroup(2222);
            }
            // Both groups are hidden before the checks below, so each call recomputes them from
            // scratch.
            Commands.HideGroup(999);
            Commands.HideGroup(1000);
            if (Context.Owner.SettingsHandler.isGEN2)
            {
                Commands.ShowGroup(1000);
            }
            // Group 999 is hidden only when the toggle equals 1 on a GEN2 unit. Every other
            // combination, including all non-GEN2 units, shows it.
            if (ToggleControl.GetSetting().ValueIntNoScaleNativeUnit != 1 || !Context.Owner.SettingsHandler.isGEN2)
            {
                Commands.ShowGroup(999);
            }
            // Refreshed is raised before Relayout, so anything it changes is included in the same
            // layout pass.
            Refreshed(Context.Owner, EventArgs.Empty);
            Commands.Relayout();
        }
    }

    /// <summary>
    /// Builder for one settings page: fills Output and renames it through the owning form.
    /// </summary>
    private sealed class ActionMenuBuilder
    {
        public DataPanel Output;
        public SettingsForm2 Owner;

        /// <summary>
        /// Renames Output with the owner's label for series value 2. ItemPageBuilder2 uses value 1.
        /// </summary>
        internal void NotifyFirstAction(object e, EventArgs p)
        {
            Output.Rename(Owner.BuildLabelSeriesB(2));
        }

        /// <summary>
        /// Builds a page with a text field, a status selector and two tables, then wires
        /// DialogState2.RefreshStatus so the page follows the selector's value.
        /// </summary>
        internal void BuildDialog(object e, EventArgs p)
        {
            DialogState2 um = new DialogState2();
            um.host = this;
            um.layout = new SettingsLayout(Output);
            um.layout.AddGroup(StringLookup.GetString(-766376877), false, false);
            SettingTextBox behje = new SettingTextBox();
            behje.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766376848)]);
            um.layout.AddOneLineControl(behje, StringLookup.GetString(-766071907), string.Empty, new System.Windows.Forms.Control[0]);
            um.statusCell = new SettingComboBox2();
            um.statusCell.AddItem(StringLookup.GetString(-766362986), 0, (ParameterSlot)null);
            // The selector's item values are 0 and 111, 113, 114, 115. Value 112 is not offered.
            um.statusCell.AddItem(StringLookup.GetString(-766377691), 111, (ParameterSlot)null);
            um.statusCell.AddItem(StringLookup.GetString(-766377518), 113, (ParameterSlot)null);
            um.statusCell.AddItem(StringLookup.GetString(-766377583), 114, (ParameterSlot)null);
            um.statusCell.AddItem(StringLookup.GetString(-766376929), 115, (ParameterSlot)null);
            um.statusCell.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766016976)]);
            um.layout.CreateOneLineControl(um.statusCell, StringLookup.GetString(-766376748), string.Empty, 10, new System.Windows.Forms.Control[0]);
            SettingsDisplayControl values = Owner.CreateSettingBinding(StringLookup.GetString(-766107643), um.layout);
            // AddTableControl receives the numbers 10 and 1001 for the two tables.
            um.layout.AddTableControl(values, StringLookup.GetString(-766376877), StringLookup.GetString(-766377272), StringLookup.GetString(-766098938), StringLookup.GetString(-766098914), 10);
            um.layout.AddGroup(StringLookup.GetString(-766362326), false, false);
            SettingsDisplayControl values2 = Owner.CreateSettingBinding(StringLookup.GetString(-766376715), um.layout);
            um.layout.AddTableControl(values2, StringLookup.GetString(-766376813), StringLookup.GetString(-766362118), StringLookup.GetString(-766098938), StringLookup.GetString(-766098914), 1001);
            // One delegate instance is used for every subscription. It fires when the bound
            // setting loads, when the user commits a selection and when the whole settings load
            // completes, and it is also called once now.
            EventHandler eventHandler = new EventHandler(um.RefreshStatus);
            um.statusCell.GetSetting().SettingLoaded += eventHandler;
            um.statusCell.AddSelectionCommitted(eventHandler);
            Owner.SettingsHandler.LoadingCompleted += eventHandler;
            eventHandler(Owner, EventArgs.Empty);
        }
    }

    /// <summary>
    /// Links one grid row to an entry of the owner's logger.Issues list. Index is 1-based, so entry
    /// Index - 1 belongs to the row.
    /// </summary>
    private sealed class GridRowContext
    {
        public int Index;
        public GridRefreshHandler Context;

        /// <summary>
        /// Runs the action stored on this row's issue, if the list still has that entry and the
        /// action is not null. Otherwise it returns without effect.
        /// </summary>
        internal void RaiseRowEvent(object e, EventArgs p)
        {
            // The list can have shrunk since the row was created. For example, Index 3 needs at
            // least 3 entries, and a count of 2 returns here.
            if (Context.owner.logger.Issues.Count <= Index - 1)
            {
                return;
            }
            EventHandler eventHandler = Context.owner.logger.Issues[Index - 1].action;
            if (eventHandler == null)
            {
                return;
            }
            eventHandler(Context.owner, EventArgs.Empty);
        }

        /// <summary>
        /// Opens help for this row's issue using the issue's detail text as the topic. It does
        /// nothing when the row no longer has a matching issue.
        /// </summary>
        internal void ShowRowHelp(object e, EventArgs p)
        {
            if (Context.owner.logger.Issues.Count > Index - 1)
            {
                string topic = Context.owner.logger.Issues[Index - 1].detail;
                // When the owner's GetFlagHhg returns true, the topic goes to FlushLog instead of
                // the help viewer.
                if (Context.owner.GetFlagHhg())
                {
                    SettingsForm2.FlushLog(topic);
                    return;
                }
                // Help.ShowHelp opens the form's help file at a topic formed by appending a
                // looked-up suffix to the detail text.
                Help.ShowHelp(Context.owner, Context.owner.helpProvider.HelpNamespace, HelpNavigator.Topic, topic + StringLookup.GetString(-766013214));
            }
        }
    }

    /// <summary>
    /// Builder for another settings page, structured like ActionMenuBuilder but with extra
    /// controls.
    /// </summary>
    private sealed class ItemPageBuilder2
    {
        public DataPanel Output;
        public SettingsForm2 Owner;

        /// <summary>
        /// Renames Output with the owner's label for series value 1.
        /// </summary>
        internal void NotifySecondAction(object e, EventArgs p)
        {
            Output.Rename(Owner.BuildLabelSeriesB(1));
        }

        /// <summary>
        /// Builds a text field, a selector with values 0, 111, 113, 114, 115, and two tables. It
        /// adds a second group with a four-way selector (values 0 to 3) and two more tables, then
        /// wires ItemState.HandleUnitChange to both selectors and to LoadingCompleted.
        /// </summary>
        internal void BuildSettingsDialog(object e, EventArgs p)
        {
            ItemState aee = new ItemState();
            aee.Host = this;
            aee.Notifier = new SettingsLayout(Output);
            aee.Notifier.AddGroup(StringLookup.GetString(-766377607), false, false);
            SettingTextBox behje = new SettingTextBox();
            behje.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766377722)]);
            aee.Notifier.AddOneLineControl(behje, StringLookup.GetString(-766071907), string.Empty, new System.Windows.Forms.Control[0]);
            aee.FirstSelector = new SettingComboBox2();
            aee.FirstSelector.AddItem(StringLookup.GetString(-766362986), 0, (ParameterSlot)null);
            aee.FirstSelector.AddItem(StringLookup.GetString(-766377691), 111, (ParameterSlot)null);
            aee.FirstSelector.AddItem(StringLookup.GetString(-766377518), 113, (ParameterSlot)null);
            aee.FirstSelector.AddItem(StringLookup.GetString(-766377583), 114, (ParameterSlot)null);
            aee.FirstSelector.AddItem(StringLookup.GetString(-766377390), 115, (ParameterSlot)null);
            aee.FirstSelector.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766017003)]);
            aee.Notifier.CreateOneLineControl(aee.FirstSelector, StringLookup.GetString(-766377449), string.Empty, 10, new System.Windows.Forms.Control[0]);
            SettingsDisplayControl values = Owner.CreateSettingBinding(StringLookup.GetString(-766091517), aee.Notifier);
            aee.Notifier.AddTableControl(values, StringLookup.GetString(-766377607), StringLookup.GetString(-766377272), StringLookup.GetString(-766098938), StringLookup.GetString(-766098914), 10);
            aee.Notifier.AddGroup(StringLookup.GetString(-766362326), false, false);
            SettingsDisplayControl values2 = Owner.CreateSettingBinding(StringLookup.GetString(-766377261), aee.Notifier);
            aee.Notifier.AddTableControl(values2, StringLookup.GetString(-766377231), StringLookup.GetString(-766362118), StringLookup.GetString(-766098938), StringLookup.GetString(-766098914), 1001);
            aee.Notifier.AddGroup(StringLookup.GetString(-766377321), false, false);
            // FlagSource is kept on the state object, unlike the text box, so HandleUnitChange can
            // read its value.
            aee.FlagSource = new SettingComboBox2();
            aee.FlagSource.AddItem(StringLookup.GetString(-766377307), 0, (ParameterSlot)null);
            aee.FlagSource.AddItem(StringLookup.GetString(-766377290), 1, (ParameterSlot)null);
            aee.FlagSource.AddItem(StringLookup.GetString(-766377129), 2, (ParameterSlot)null);
            aee.FlagSource.AddItem(StringLookup.GetString(-766377208), 3, (ParameterSlot)null);
            aee.FlagSource.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766377194)]);
            aee.Notifier.CreateOneLineControl(aee.FlagSource, StringLookup.GetString(-766377321), string.Empty, 10, new System.Windows.Forms.Control[0]);
            SettingsDisplayControl values3 = Owner.CreateSettingBinding(StringLookup.GetString(-766377016), aee.Notifier);
            // The two extra tables receive the numbers 20 and 30, beside 10 and 1001 for the first
            // two.
            aee.Notifier.AddTableControl(values3, StringLookup.GetString(-766376977), StringLookup.GetString(-766377080), StringLookup.GetString(-766098938), StringLookup.GetString(-766098914), 20);
            SettingsDisplayControl values4 = Owner.CreateSettingBinding(StringLookup.GetString(-766377069), aee.Notifier);
            aee.Notifier.AddTableControl(values4, StringLookup.GetString(-766376886), StringLookup.GetString(-766377080), StringLookup.GetString(-766098938), StringLookup.GetString(-766098914), 30);
            // Both selectors share one delegate, so a change to either one, a setting load or a
            // completed load all run the same HandleUnitChange.
            EventHandler eventHandler = new EventHandler(aee.HandleUnitChange);
            aee.FirstSelector.GetSetting().SettingLoaded += eventHandler;
            aee.FirstSelector.AddSelectionCommitted(eventHandler);
            aee.FlagSource.GetSetting().SettingLoaded += eventHandler;
            aee.FlagSource.AddSelectionCommitted(eventHandler);
            Owner.SettingsHandler.LoadingCompleted += eventHandler;
            eventHandler(Owner, EventArgs.Empty);
        }
    }

    /// <summary>
    /// Builder for a page of ten numbered channel groups, each with two page-entry selectors and
    /// one status selector.
    /// </summary>
    private sealed class ChannelGridBuilder
    {
        public DataPanel Panel;
        public SettingsForm2 Owner;

        /// <summary>
        /// Each pass of the loop builds channel num = i + 1 and binds settings named by a prefix
        /// plus that number. It also records a label so GroupFlagHandler-style state can update
        /// text later.
        /// </summary>
        internal void BuildChannelGrid(object e, EventArgs p)
        {
            ChannelState2 wi = new ChannelState2();
            wi.Owner = this;
            wi.Grid = new SettingsLayout(Panel);
            List<SettingComboBox2> selectors = new List<SettingComboBox2>();
            wi.Labels = new System.Collections.Generic.List<System.Windows.Forms.Label>();
            // Ten channels are built. Labels[i] and the selectors added for pass i all belong to
            // channel i + 1.
            for (int i = 0; i < 10; i++)
            {
                int num = i + 1;
                wi.Grid.AddGroup(StringLookup.GetString(-766356509) + num.ToString() + StringLookup.GetString(-766356495), false, false);
                // A new label is created per channel and attached beside the first selector
                // through the extra-controls array. This keeps it in the same group as that
                // selector.
                System.Windows.Forms.Label label = new System.Windows.Forms.Label();
                label.TextAlign = ContentAlignment.MiddleLeft;
                wi.Labels.Add(label);
                SettingComboBox2 property = new SettingComboBox2();
                Owner.AddPageEntries(property, PageKind.LimpMap);
                property.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766354456) + num.ToString()]);
                // The numbers given run 200 to 209 for the first selector of each channel, 12000
                // to 12009 for the second and 11000 to 11009 for the third.
                wi.Grid.CreateOneLineControl(property, StringLookup.GetString(-766298333), string.Empty, 200 + i, new System.Windows.Forms.Control[]
                {
                    label
                });
                SettingComboBox2 property2 = new SettingComboBox2();
                Owner.AddPageEntries(property2, PageKind.LimpMap);
                property2.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766354446) + num.ToString()]);
                wi.Grid.CreateOneLineControl(property2, StringLookup.GetString(-766354531), string.Empty, 12000 + i, new System.Windows.Forms.Control[0]);
                SettingComboBox2 property3 = new SettingComboBox2();
                // The third selector's items come from WriteStatusLines rather than
                // AddPageEntries.
                SettingsForm2.WriteStatusLines(property3, true);
                property3.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766354524) + num.ToString()]);
                wi.Grid.CreateOneLineControl(property3, StringLookup.GetString(-766248430), string.Empty, 11000 + i, new System.Windows.Forms.Control[0]);
                // Only the first and third selectors of each channel go into the list, 20 in
                // total. The second selector does not trigger UpdateLabels.
                selectors.Add(property);
                selectors.Add(property3);
            }
            EventHandler eventHandler = new EventHandler(wi.UpdateLabels);
            foreach (SettingComboBox2 selector in selectors)
            {
                selector.GetSetting().SettingLoaded += eventHandler;
                selector.AddSelectionCommitted(eventHandler);
            }
            // A change to one further setting also re-runs UpdateLabels, alongside the
            // per-selector events and LoadingCompleted.
            Owner.SettingsHandler[StringLookup.GetString(-766120687)].SettingChanged += eventHandler;
            Owner.SettingsHandler.LoadingCompleted += eventHandler;
            eventHandler(Owner, EventArgs.Empty);
        }
    }

    /// <summary>
    /// Builder for an options page whose groups are shown or hidden by
    /// GroupFlagHandler.ApplyModeMask.
    /// </summary>
    private sealed class AlternateFlagsPageState
    {
        public DataPanel Panel;
        public SettingsForm2 Owner;

        /// <summary>
        /// Builds four groups of selectors, numeric inputs, tables and a channel selector on one
        /// SettingsLayout. The five selectors stored on the state object drive ApplyModeMask.
        /// </summary>
        internal void BuildOptionsPage(object e, EventArgs p)
        {
            GroupFlagHandler sw = new GroupFlagHandler();
            sw.Context = this;
            sw.MaskGroup = new SettingsLayout(Panel);
            sw.MaskGroup.AddGroup(StringLookup.GetString(-766296486), false, false);
            // This on/off selector is not stored on sw and is not wired to ApplyModeMask, so
            // changing it does not alter group visibility.
            SettingComboBox2 property = new SettingComboBox2();
            property.AddItem(StringLookup.GetString(-766160180), 0, (ParameterSlot)null);
            property.AddItem(StringLookup.GetString(-766299448), 1, (ParameterSlot)null);
            property.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766296479)]);
            sw.MaskGroup.AddOneLineControl(property, StringLookup.GetString(-766296563), string.Empty, new System.Windows.Forms.Control[0]);
            sw.ModeSelector = new SettingComboBox2();
            sw.ModeSelector.AddItem(StringLookup.GetString(-766296557), 0, (ParameterSlot)null);
            sw.ModeSelector.AddItem(StringLookup.GetString(-766296531), 1, (ParameterSlot)null);
            sw.ModeSelector.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766296524)]);
            sw.MaskGroup.AddOneLineControl(sw.ModeSelector, StringLookup.GetString(-766300502), string.Empty, new System.Windows.Forms.Control[0]);
            EcuSettingInput hmm = new EcuSettingInput();
            hmm.Bind(Owner.SettingsHandler[StringLookup.GetString(-766296354)]);
            // The numbers given to controls here repeat across many rows: 101, 102, 106, 107, 103,
            // 104 and 105. Several controls share the same number.
            sw.MaskGroup.CreateOneLineControl(hmm, StringLookup.GetString(-766296334), StringLookup.GetString(-766296420), 101, new System.Windows.Forms.Control[0]);
            hmm = new EcuSettingInput();
            hmm.Bind(Owner.SettingsHandler[StringLookup.GetString(-766296427)]);
            sw.MaskGroup.CreateOneLineControl(hmm, StringLookup.GetString(-766296247), StringLookup.GetString(-766296420), 102, new System.Windows.Forms.Control[0]);
            sw.MaskGroup.AddGroup(StringLookup.GetString(-766296237), false, false);
            sw.ExtraSelector = new SettingComboBox2();
            sw.ExtraSelector.AddItem(StringLookup.GetString(-765995513), 0, (ParameterSlot)null);
            sw.ExtraSelector.AddItem(StringLookup.GetString(-766296219), 1, (ParameterSlot)null);
            sw.ExtraSelector.AddItem(StringLookup.GetString(-766296203), 2, (ParameterSlot)null);
            sw.ExtraSelector.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766296295)]);
            sw.MaskGroup.AddOneLineControl(sw.ExtraSelector, StringLookup.GetString(-766296264), string.Empty, new System.Windows.Forms.Control[0]);
            EcuSettingInput hmm2 = new EcuSettingInput();
            hmm2.Bind(Owner.SettingsHandler[StringLookup.GetString(-766296120)]);
            sw.MaskGroup.CreateOneLineControl(hmm2, StringLookup.GetString(-766296219), StringLookup.GetString(-766000775), 106, new System.Windows.Forms.Control[0]);
            EcuSettingInput hmm3 = new EcuSettingInput();
            hmm3.Bind(Owner.SettingsHandler[StringLookup.GetString(-766296105)]);
            sw.MaskGroup.CreateOneLineControl(hmm3, StringLookup.GetString(-766296182), StringLookup.GetString(-766000775), 107, new System.Windows.Forms.Control[0]);
            sw.MaskGroup.AddGroup(StringLookup.GetString(-766296171), false, false);
            EcuSettingInput hmm4 = new EcuSettingInput();
            hmm4.Bind(Owner.SettingsHandler[StringLookup.GetString(-766296129)]);
            // hmm4 through hmm7 and the selectors after them all receive 102, the same number as
            // the second input above.
            sw.MaskGroup.CreateOneLineControl(hmm4, StringLookup.GetString(-766312365), string.Empty, 102, new System.Windows.Forms.Control[0]);
            EcuSettingInput hmm5 = new EcuSettingInput();
            hmm5.Bind(Owner.SettingsHandler[StringLookup.GetString(-766312352)]);
            sw.MaskGroup.CreateOneLineControl(hmm5, StringLookup.GetString(-766312444), string.Empty, 102, new System.Windows.Forms.Control[0]);
            EcuSettingInput hmm6 = new EcuSettingInput();
            hmm6.Bind(Owner.SettingsHandler[StringLookup.GetString(-766312431)]);
            sw.MaskGroup.CreateOneLineControl(hmm6, StringLookup.GetString(-766312395), string.Empty, 102, new System.Windows.Forms.Control[0]);
            EcuSettingInput hmm7 = new EcuSettingInput();
            hmm7.Bind(Owner.SettingsHandler[StringLookup.GetString(-766312254)]);
            sw.MaskGroup.CreateOneLineControl(hmm7, StringLookup.GetString(-766299265), StringLookup.GetString(-766000775), 102, new System.Windows.Forms.Control[0]);
            sw.SubSelectorA = new SettingComboBox2();
            sw.SubSelectorA.AddItem(StringLookup.GetString(-765987255), 0, (ParameterSlot)null);
            sw.SubSelectorA.AddItem(StringLookup.GetString(-766098867), 1, (ParameterSlot)null);
            sw.SubSelectorA.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766312197)]);
            sw.MaskGroup.CreateOneLineControl(sw.SubSelectorA, StringLookup.GetString(-766312297), string.Empty, 102, new System.Windows.Forms.Control[0]);
            // The tables built with CreateSettingBinding receive 103 and 104, and each follows the
            // selector whose caption it reuses.
            SettingsDisplayControl startRpm = Owner.CreateSettingBinding(StringLookup.GetString(-766312281), sw.MaskGroup);
            sw.MaskGroup.AddTableControl(startRpm, StringLookup.GetString(-766312297), StringLookup.GetString(-766000775), StringLookup.GetString(-766098938), StringLookup.GetString(-766098914), 103);

            sw.SubSelectorB = new SettingComboBox2();
            sw.SubSelectorB.AddItem(StringLookup.GetString(-766160180), 0, (ParameterSlot)null);
            sw.SubSelectorB.AddItem(StringLookup.GetString(-766299448), 1, (ParameterSlot)null);
            sw.SubSelectorB.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766312108)]);
            sw.MaskGroup.CreateOneLineControl(sw.SubSelectorB, StringLookup.GetString(-766312180), string.Empty, 102, new System.Windows.Forms.Control[0]);

            SettingsDisplayControl triggerHigh = Owner.CreateSettingBinding(StringLookup.GetString(-766312161), sw.MaskGroup);
            sw.MaskGroup.AddTableControl(triggerHigh, StringLookup.GetString(-766312180), StringLookup.GetString(-766000775), StringLookup.GetString(-766098938), StringLookup.GetString(-766098914), 104);

            sw.MaskGroup.AddGroup(StringLookup.GetString(-766312138), false, false);

            // This selector and the next share one item list: 0, then 50, 30, 12, 5, 4, 3, 2, 1 in
            // that order. Neither one is stored on sw or wired to ApplyModeMask.
            SettingComboBox2 properyDisableConditions = new SettingComboBox2();
            properyDisableConditions.AddItem(StringLookup.GetString(-766160180), 0, (ParameterSlot)null);
            properyDisableConditions.AddItem(StringLookup.GetString(-766311971), 50, (ParameterSlot)null);
            properyDisableConditions.AddItem(StringLookup.GetString(-766295616), 30, (ParameterSlot)null);
            properyDisableConditions.AddItem(StringLookup.GetString(-766300408), 12, (ParameterSlot)null);
            properyDisableConditions.AddItem(StringLookup.GetString(-766300416), 5, (ParameterSlot)null);
            properyDisableConditions.AddItem(StringLookup.GetString(-766300392), 4, (ParameterSlot)null);
            properyDisableConditions.AddItem(StringLookup.GetString(-766300400), 3, (ParameterSlot)null);
            properyDisableConditions.AddItem(StringLookup.GetString(-766300376), 2, (ParameterSlot)null);
            properyDisableConditions.AddItem(StringLookup.GetString(-766311956), 1, (ParameterSlot)null);
            properyDisableConditions.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766311941)]);
            sw.MaskGroup.CreateOneLineControl(properyDisableConditions, StringLookup.GetString(-766312024), string.Empty, 102, new System.Windows.Forms.Control[0]);

            // Same items as the selector above, bound to a different setting.
            SettingComboBox2 properyDisable = new SettingComboBox2();
            properyDisable.AddItem(StringLookup.GetString(-766160180), 0, (ParameterSlot)null);
            properyDisable.AddItem(StringLookup.GetString(-766311971), 50, (ParameterSlot)null);
            properyDisable.AddItem(StringLookup.GetString(-766295616), 30, (ParameterSlot)null);
            properyDisable.AddItem(StringLookup.GetString(-766300408), 12, (ParameterSlot)null);
            properyDisable.AddItem(StringLookup.GetString(-766300416), 5, (ParameterSlot)null);
            properyDisable.AddItem(StringLookup.GetString(-766300392), 4, (ParameterSlot)null);
            properyDisable.AddItem(StringLookup.GetString(-766300400), 3, (ParameterSlot)null);
            properyDisable.AddItem(StringLookup.GetString(-766300376), 2, (ParameterSlot)null);
            properyDisable.AddItem(StringLookup.GetString(-766311956), 1, (ParameterSlot)null);
            properyDisable.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766311863)]);
            sw.MaskGroup.CreateOneLineControl(properyDisable, StringLookup.GetString(-766311835), string.Empty, 102, new System.Windows.Forms.Control[0]);

            sw.MaskGroup.AddGroup(StringLookup.GetString(-766311930), false, false);

            sw.SubSelectorC = new SettingComboBox2();
            sw.SubSelectorC.AddItem(StringLookup.GetString(-766160180), 0, (ParameterSlot)null);
            sw.SubSelectorC.AddItem(StringLookup.GetString(-766299448), 1, (ParameterSlot)null);
            sw.SubSelectorC.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766311898)]);
            sw.MaskGroup.CreateOneLineControl(sw.SubSelectorC, StringLookup.GetString(-766311728), string.Empty, 102, new System.Windows.Forms.Control[0]);

            SettingComboBox2 ApplyOnFilterTPSAcceleration = new SettingComboBox2();
            ApplyOnFilterTPSAcceleration.AddItem(StringLookup.GetString(-766160180), 0, (ParameterSlot)null);
            ApplyOnFilterTPSAcceleration.AddItem(StringLookup.GetString(-766299448), 1, (ParameterSlot)null);
            ApplyOnFilterTPSAcceleration.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766311681)]);
            sw.MaskGroup.CreateOneLineControl(ApplyOnFilterTPSAcceleration, StringLookup.GetString(-766311763), string.Empty, 102, new System.Windows.Forms.Control[0]);

            // The channel selector lists entries from Owner.RealtimeData and is bound to a setting
            // like the other controls.
            ChannelSelector gearList = new ChannelSelector(Owner.RealtimeData, true);
            gearList.Bind(Owner.SettingsHandler[StringLookup.GetString(-766311754)]);
            sw.MaskGroup.CreateOneLineControl(gearList, StringLookup.GetString(-766311581), string.Empty, 105, new System.Windows.Forms.Control[0]);

            EcuSettingInput hmm8 = new EcuSettingInput();
            hmm8.Bind(Owner.SettingsHandler[StringLookup.GetString(-766311672)]);
            sw.MaskGroup.CreateOneLineControl(hmm8, StringLookup.GetString(-766311643), StringLookup.GetString(-766018744), 105, new System.Windows.Forms.Control[0]);

            EcuSettingInput hmm9 = new EcuSettingInput();
            hmm9.Bind(Owner.SettingsHandler[StringLookup.GetString(-766311485)]);
            sw.MaskGroup.CreateOneLineControl(hmm9, StringLookup.GetString(-766311439), StringLookup.GetString(-766018744), 105, new System.Windows.Forms.Control[0]);

            EcuSettingInput hmm10 = new EcuSettingInput();
            hmm10.Bind(Owner.SettingsHandler[StringLookup.GetString(-766311536)]);
            sw.MaskGroup.CreateOneLineControl(hmm10, StringLookup.GetString(-766311350), StringLookup.GetString(-766119314), 105, new System.Windows.Forms.Control[0]);

            // ApplyModeMask is hooked to the five stored selectors through loaded, changed and
            // committed events, and to LoadingCompleted. Only the selectors kept on sw affect the
            // mask.
            EventHandler eventHandler = new EventHandler(sw.ApplyModeMask);
            sw.ModeSelector.GetSetting().SettingLoaded += eventHandler;
            sw.ModeSelector.GetSetting().SettingChanged += eventHandler;
            sw.ModeSelector.AddSelectionCommitted(eventHandler);
            sw.ExtraSelector.GetSetting().SettingLoaded += eventHandler;
            sw.ExtraSelector.GetSetting().SettingChanged += eventHandler;
            sw.ExtraSelector.AddSelectionCommitted(eventHandler);
            sw.SubSelectorA.GetSetting().SettingLoaded += eventHandler;
            sw.SubSelectorA.GetSetting().SettingChanged += eventHandler;
            sw.SubSelectorA.AddSelectionCommitted(eventHandler);
            sw.SubSelectorB.GetSetting().SettingLoaded += eventHandler;
            sw.SubSelectorB.GetSetting().SettingChanged += eventHandler;
            sw.SubSelectorB.AddSelectionCommitted(eventHandler);
            sw.SubSelectorC.GetSetting().SettingLoaded += eventHandler;
            sw.SubSelectorC.GetSetting().SettingChanged += eventHandler;
            sw.SubSelectorC.AddSelectionCommitted(eventHandler);
            Owner.SettingsHandler.LoadingCompleted += eventHandler;
            // The immediate call applies the mask to the freshly built page before any load or
            // edit events arrive.
            eventHandler(Owner, EventArgs.Empty);
        }
    }

    private sealed partial class IndexedPdmContext
    {
        public DataPanel Context;
        public int Index;
        public ControllerId Model;
        public SettingsForm2 Owner;
        public string KeyPrefix;
    }
}
