/*
 * Builds the settings page for ECU logging and wires its controls to entries in settingsHandler.
 * The page is created and registered at once, but its controls are only built in the
 * CreatePageEvent handler. Three lambdas inside that handler share the page state:
 * memUpdateHandler fills in the estimated logging time, updateLogGridEvent rebuilds the channel
 * grid from the numbered channel settings, and updateGroupVisibilityEvent shows or hides item
 * groups and then refreshes the grid. Setting events keep these lambdas in step with later
 * changes, and each one is called once at the end of the handler for the first render.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using FenleLin.ECUCom;
using FenleLin.ECUGuiCtrl;
using CaltaVex;
using SourceGrid;
using SourceGrid.Cells;

namespace main
{
    public partial class Main : Form
    {
        /// <summary>
        /// Adds the logging page under treeNodeParent. Each later read of "Logging CH Count" limits
        /// how many numbered channel slots are used, so slots above the count keep their old values
        /// but are ignored.
        /// </summary>
        private void AddSettingsPage_LoggingSettingsPage(TreeNode treeNodeParent)
        {
            SettingsPanelPage SettingsPage = new SettingsPanelPage("ECU Logging settings", this, "settings-configuration-ecu_logging_settings", 3);
            AddSettingsPage(SettingsPage, treeNodeParent);

            // Puts slots 1 to 170 of both the channel ID and rate-limit settings on the page's
            // extra settings list, which is 340 entries in all.
            for (int a = 1; a <= 170; a++)
            {
                SettingsPage.ExtraECUSettingsList.Add(settingsHandler["LoggingV2 CH" + a]);
                SettingsPage.ExtraECUSettingsList.Add(settingsHandler["LoggingV2 RateLimit CH" + a]);
            }

            // Every control, handler and subscription below is made inside this event, so none of
            // it exists until the event is raised.
            SettingsPage.CreatePageEvent += (sss, eee) =>
            {
                AutoFormGenerator formGen = new AutoFormGenerator(SettingsPage);
                formGen.AddGroupBox("ECU logging");

                // The download button starts hidden. It is added with no item group number, so the
                // group show and hide calls below never affect it.
                FormGenButton loggingDownloadEcuLogButton = new FormGenButton();

                loggingDownloadEcuLogButton.Visible = false;

                loggingDownloadEcuLogButton.BackColor = Color.Transparent;
                loggingDownloadEcuLogButton.Text = "Download logs...";
                loggingDownloadEcuLogButton.Width = 170;
                loggingDownloadEcuLogButton.Height = 30;
                loggingDownloadEcuLogButton.Image = FenleLin.Properties.Resources.download_16;
                loggingDownloadEcuLogButton.TextImageRelation = TextImageRelation.ImageBeforeText;
                loggingDownloadEcuLogButton.ImageAlign = ContentAlignment.MiddleRight;
                loggingDownloadEcuLogButton.TextAlign = ContentAlignment.MiddleCenter;
                loggingDownloadEcuLogButton.ForeColor = Color.LightGray;
                formGen.AddOneLineItem(loggingDownloadEcuLogButton, "");
                loggingDownloadEcuLogButton.Click += (object sender, EventArgs e) =>
                {
                    DoLogDownloadRequest();
                };
                // Group 999 puts this button with the channel count box and the grid, so all three
                // are shown or hidden together.
                FormGenButton loggingSelectCHependsButton = new FormGenButton();

                loggingSelectCHependsButton.Visible = false;

                loggingSelectCHependsButton.BackColor = Color.Transparent;
                loggingSelectCHependsButton.Text = "Select channels to log...";
                loggingSelectCHependsButton.Width = 170;
                loggingSelectCHependsButton.Height = 30;
                loggingSelectCHependsButton.Image = FenleLin.Properties.Resources.add_list_16;
                loggingSelectCHependsButton.TextImageRelation = TextImageRelation.ImageBeforeText;
                loggingSelectCHependsButton.ImageAlign = ContentAlignment.MiddleRight;
                loggingSelectCHependsButton.TextAlign = ContentAlignment.MiddleCenter;
                loggingSelectCHependsButton.ForeColor = Color.LightGray;
                formGen.AddOneLineItem(loggingSelectCHependsButton, "", "", 999);
                // Fills the selection dialog with the current channels, lets the user edit the
                // list, and writes the result back into the numbered slots.
                loggingSelectCHependsButton.Click += (object sender, EventArgs e) =>
                {
                    int WishedChannelCount = settingsHandler["Logging CH Count"].ValueIntNoScaleNativeUnit;
                    int MaxChannelCount = (int)settingsHandler["Logging CH Count"].MaxVal;
                    List<int> Channels = new List<int>();
                    Dictionary<int, int> ChannelLogRates = new Dictionary<int, int>();

                    // Reads no more slots than both the wished count and the setting's maximum
                    // allow. IDs that realtimeDataHandler does not know are dropped, so they are
                    // missing from the dialog and are lost if the user presses OK.
                    for (int a = 0; a < Math.Min(WishedChannelCount, MaxChannelCount); a++)
                    {
                        int val = a + 1;
                        int id = settingsHandler["LoggingV2 CH" + val].ValueIntNoScaleNativeUnit;
                        if (realtimeDataHandler[id] != null)
                        {
                            Channels.Add(id);
                            // Rate limits are stored by value ID, not by slot, so a value keeps
                            // its limit when the dialog reorders it. If the same ID appears in two
                            // slots, the later slot's limit wins.
                            ChannelLogRates[id] = settingsHandler["LoggingV2 RateLimit CH" + val].ValueIntNoScaleNativeUnit;
                        }

                    }

                    // Channels is passed by ref and holds the user's selection after the call. It
                    // is only written back when the result is OK.
                    DialogResult ChanDialogResult = FenleLin.Dialogs.SelectLogChannelsDialog.OpenMutipleSelectionDialog(realtimeDataHandler, ref Channels, false, false, MaxChannelCount);
                    if (ChanDialogResult == DialogResult.OK)
                    {

                        // The new list may be longer than the maximum, so it is clamped. For
                        // example, with 12 chosen and a maximum of 10, only the first 10 are
                        // stored.
                        WishedChannelCount = Math.Min(Channels.Count, MaxChannelCount);
                        for (int a = 0; a < WishedChannelCount; a++)
                        {
                            int val = a + 1;
                            settingsHandler["LoggingV2 CH" + val].ValueIntNoScaleNativeUnit = Channels[a];
                            settingsHandler["LoggingV2 CH" + val].SendLoadedEvent();

                            int LogRate = 0;
                            // A value that was not in the list before the dialog opened has no
                            // stored limit, so it gets a rate limit of 0.
                            if (ChannelLogRates.TryGetValue(Channels[a], out int mLogRate))
                                LogRate = mLogRate;
                            settingsHandler["LoggingV2 RateLimit CH" + val].ValueIntNoScaleNativeUnit = LogRate;
                            settingsHandler["LoggingV2 RateLimit CH" + val].SendLoadedEvent();
                        }
                        // The count is written last, after the slots, so SettingChanged handlers
                        // that read the slots through the count see the new channels.
                        settingsHandler["Logging CH Count"].ValueIntNoScaleNativeUnit = WishedChannelCount;
                        settingsHandler["Logging CH Count"].SendLoadedEvent();
                    }
                };






                formGen.AddGroupBox("ECU Logging settings");
                LinkedComboBox loggingOnCombo = new LinkedComboBox();
                loggingOnCombo.AddOption("Disable", 0);
                loggingOnCombo.AddOption("Enable", 1);
                loggingOnCombo.Link(settingsHandler["Logging Enable"]);
                formGen.AddOneLineItem(loggingOnCombo, "Enable logging");



                // Option 1 logs every value and hides channel selection, but only on GEN2. Group
                // 1000 shows this combo on GEN2 only.
                LinkedComboBox EverythingCombo = new LinkedComboBox();
                EverythingCombo.AddOption("Selected values", 0);
                EverythingCombo.AddOption("All values", 1);
                EverythingCombo.Link(settingsHandler["Logging Everything Enable"]);
                formGen.AddOneLineItem(EverythingCombo, "Logged values", "", 1000);

                LinkedComboBox logTriggerCombo = new LinkedComboBox();
                logTriggerCombo.AddOption("Always on", 0);
                logTriggerCombo.AddOption("By switch input (or internal output)", 1);
                logTriggerCombo.AddOption("By launch ctrl switch, log 60 seconds", 2);
                logTriggerCombo.AddOption("By launch ctrl activation, log 60 seconds", 3);
                logTriggerCombo.AddOption("At set RPM and MAP", 4);
                logTriggerCombo.Link(settingsHandler["Logging Source"]);
                formGen.AddOneLineItem(logTriggerCombo, "Logging start");

                LinkedComboBox logRateCombo = new LinkedComboBox();
                logRateCombo.AddOption("10 Hz", 10);
                logRateCombo.AddOption("20 Hz", 20);
                logRateCombo.AddOption("25 Hz", 25);
                logRateCombo.AddOption("50 Hz", 50);
                logRateCombo.AddOption("75 Hz", 75);
                logRateCombo.AddOption("100 Hz", 100);
                // The stored codes are 101, 102 and 103, not the Hz numbers, so readers pass this
                // setting through ECULogHandler.GetActualLogRate and do not use the raw value.
                logRateCombo.AddOption("250 Hz", 101);
                logRateCombo.AddOption("500 Hz", 102);
                logRateCombo.AddOption("1000 Hz", 103);
                logRateCombo.Link(settingsHandler["Logging Frequency"]);
                formGen.AddOneLineItem(logRateCombo, "Logging Frequency");

                // The box is read-only. The count only changes through the select-channels dialog.
                LinkedNumericTextBox loggingChannelsCountBox = new LinkedNumericTextBox();
                loggingChannelsCountBox.ReadOnly = true;
                loggingChannelsCountBox.BackColor = Color.LightGray;
                loggingChannelsCountBox.Link(settingsHandler["Logging CH Count"]);


                formGen.AddOneLineItem(loggingChannelsCountBox, "Number of channels", "", 999);

                Label logTimeLabel = new Label();
                logTimeLabel.Text = ".";
                logTimeLabel.Width = 400;
                logTimeLabel.TextAlign = ContentAlignment.MiddleLeft;
                formGen.AddOneLineItem(logTimeLabel, "Estimated logging time");


                // Works out the label text for estimated logging time. On hardware revision 7 or
                // later, or on GEN2, it uses a formula that counts per-channel rate limits.
                // Otherwise it uses a plain byte count. The label is left unchanged when the
                // computed rate comes out as zero.
                EventHandler memUpdateHandler = (object sender, EventArgs e) =>
                {
                    if (settingsHandler.ecuVersion.hwRevision >= 7 || settingsHandler.isGEN2)
                    {

                        int channels = settingsHandler["Logging CH Count"].ValueIntNoScaleNativeUnit;
                        int logRate = ECULogHandler.GetActualLogRate(settingsHandler["Logging Frequency"].ValueIntNoScaleNativeUnit);


                        double minutesSpeed;
                        if (settingsHandler["Logging Everything Enable"].ValueIntNoScaleNativeUnit == 1)
                        {
                            // In all-values mode the channel count and rate limits play no part.
                            // On non-GEN2 hardware, this branch can only be reached when the combo
                            // is hidden.
                            minutesSpeed = logRate * 1225;//35*5*7
                            minutesSpeed *= 0.002;
                        }
                        else
                        {
                            // For example, 10 channels at an actual rate of 50 give 50 * (10 * 2 +
                            // 25) = 2250 before the speed factor is applied.
                            minutesSpeed = (double)logRate * ((double)channels * 2 + 25);

                            double LogTimeSpeedFactor = 0.0;
                            // Each channel adds 1.0 if its limit allows the full log rate, and
                            // otherwise adds the fraction it keeps. A limit of 20 gives 1000 / 20
                            // = 50. At a log rate of 100 this adds 0.5. A limit of 0 is clamped to
                            // 1 and gives 1000, so it always adds 1.0.
                            for (int ch = 1; ch <= channels; ch++)
                            {
                                int chRateLimit = 1000 / Math.Max(1, settingsHandler["LoggingV2 RateLimit CH" + ch].ValueIntNoScaleNativeUnit);
                                if (logRate > chRateLimit)
                                {
                                    LogTimeSpeedFactor += (double)chRateLimit / (double)logRate;
                                }
                                else
                                {
                                    LogTimeSpeedFactor += 1.0;
                                }
                            }

                            if (settingsHandler.isGEN2)
                            {
                                LogTimeSpeedFactor *= 0.002;
                            }
                            // Dividing by the channel count makes this an average. With all 10
                            // channels unlimited the factor is 10 / 10 = 1.0. With no channels the
                            // sum stays 0, so minutesSpeed becomes 0 and the label is not updated.
                            if (channels > 0)
                                LogTimeSpeedFactor /= channels;

                            minutesSpeed *= LogTimeSpeedFactor;

                        }
                        if (minutesSpeed != 0)
                        {
                            // Continuing the example: 2250 * 0.3 = 675, and 139810.1 / 675 gives
                            // 207 after truncation, shown as "Typically 3hour, 27minutes".
                            int minutes = (int)(139810.1 / (minutesSpeed * 0.300));
                            logTimeLabel.Text = string.Format("Typically {0}hour, {1}minutes", minutes / 60, minutes % 60);
                        }

                    }
                    else
                    {
                        int LogRate = ECULogHandler.GetActualLogRate(settingsHandler["Logging Frequency"].ValueIntNoScaleNativeUnit);
                        int LogBytes = LogRate * settingsHandler["Logging CH Count"].ValueIntNoScaleNativeUnit * 2; //16 bit per value
                        if (LogBytes != 0)
                        {
                            // Integer division happens twice and truncates each time. For example,
                            // 50 Hz with 10 channels gives 1000 bytes, then 4000, then 66, shown
                            // as "1 hours, 6 minutes".
                            int minutes = 4000000 / LogBytes;
                            minutes = minutes / 60;
                            logTimeLabel.Text = string.Format("{0} hours, {1} minutes", minutes / 60, minutes % 60);
                        }
                    }
                };


                formGen.AddGroupBox("Log start conditions");

                // Everything in group 2222 is shown only when the start option is 4, the RPM and
                // MAP trigger.
                Label loggingConditionsLabel = new Label();
                loggingConditionsLabel.ForeColor = Color.White;
                loggingConditionsLabel.AutoSize = true;
                loggingConditionsLabel.Text = "Logging starts when both condition are met." + Environment.NewLine +
                    "Use an internal output if more advanced conditions are required.";
                formGen.AddOneLineItem(loggingConditionsLabel, "", "", 2222);
                LinkedNumericTextBox logStartRPM = new LinkedNumericTextBox();
                logStartRPM.Link(settingsHandler["LogStart RPM"]);
                formGen.AddOneLineItem(logStartRPM, "Start above RPM", "", 2222);
                LinkedNumericTextBox logStartMAP = new LinkedNumericTextBox();
                logStartMAP.Link(settingsHandler["LogStart MAP"]);
                formGen.AddOneLineItem(logStartMAP, "Start above MAP", FenleLin.Helpers.Units.PressureUnit(), 2222);
                LinkedNumericTextBox logStartTime = new LinkedNumericTextBox();
                logStartTime.Link(settingsHandler["LogStart Time"]);
                formGen.AddOneLineItem(logStartTime, "Logging off delay", "sec (After the RPM and MAP drops below set points)", 2222);



                formGen.AddGroupBox("Channel setup");


                // Row 0 is a fixed header, so grid row n shows channel slot n. The rate-limit
                // button handler and the grid rebuild both depend on this.
                Grid logChannelsGrid = new Grid();
                logChannelsGrid.SelectionMode = SourceGrid.GridSelectionMode.Row;
                logChannelsGrid.ColumnsCount = 4;
                logChannelsGrid.FixedRows = 1;
                logChannelsGrid.ClipboardMode = SourceGrid.ClipboardMode.Copy;
                logChannelsGrid.BorderStyle = BorderStyle.None;
                logChannelsGrid.EnableSort = false;
                logChannelsGrid.Width = 700;
                logChannelsGrid.Height = 500;
                formGen.AddOneLineItem(logChannelsGrid, "", "", 999);



                SourceGrid.Cells.Views.ColumnHeader headerView = new SourceGrid.Cells.Views.ColumnHeader();
                DevAge.Drawing.VisualElements.ColumnHeader element = new DevAge.Drawing.VisualElements.ColumnHeader();
                element.BackColor = Color.Gray;
                element.Border = DevAge.Drawing.RectangleBorder.NoBorder;
                headerView.Background = element;
                // Uses the font of errorListGrid, the form's error list grid, so the header font
                // depends on that grid.
                headerView.Font = new Font(errorListGrid.Font, FontStyle.Bold);

                logChannelsGrid.Rows.Insert(0);
                logChannelsGrid[0, 0] = new SourceGrid.Cells.ColumnHeader("#");
                logChannelsGrid[0, 1] = new SourceGrid.Cells.ColumnHeader("Group");
                logChannelsGrid[0, 2] = new SourceGrid.Cells.ColumnHeader("Value Name");
                logChannelsGrid[0, 3] = new SourceGrid.Cells.ColumnHeader("Log Rate");
                logChannelsGrid[0, 0].View = headerView;
                logChannelsGrid[0, 1].View = headerView;
                logChannelsGrid[0, 2].View = headerView;
                logChannelsGrid[0, 3].View = headerView;
                logChannelsGrid.Columns[0].Width = 30;
                logChannelsGrid.Columns[1].Width = 170;
                logChannelsGrid.Columns[2].Width = 360;
                logChannelsGrid.Columns[3].Width = 118;


                // One controller instance is shared by every log-rate button cell. It finds the
                // channel from the active selection row, not from the clicked cell itself.
                SourceGrid.Cells.Controllers.Button buttonClickEvent = new SourceGrid.Cells.Controllers.Button();
                buttonClickEvent.Executed += (object sender, EventArgs e) =>
                {
                    if (logChannelsGrid.Selection.ActivePosition != Position.Empty && logChannelsGrid.Selection.ActivePosition.Row >= 1)
                    {
                        int Channel = logChannelsGrid.Selection.ActivePosition.Row;
                        int CurrentRateLimit = settingsHandler["LoggingV2 RateLimit CH" + Channel].ValueIntNoScaleNativeUnit;
                        // Divides 1000 by the actual log rate. The chain below steps the stored
                        // limit through 0, 100, 50, 20, 10 and back to 0. A step is skipped when
                        // its threshold is not above this quotient. For example, at rate 100 the
                        // quotient is 10, so the limit goes 0, 100, 50, 20 and then back to 0.
                        int CurrentLogRate = 1000 / ECULogHandler.GetActualLogRate(settingsHandler["Logging Frequency"].ValueIntNoScaleNativeUnit);
                        if (10 > CurrentLogRate && CurrentRateLimit == 20) CurrentRateLimit = 10;
                        else if (20 > CurrentLogRate && CurrentRateLimit == 50) CurrentRateLimit = 20;
                        else if (50 > CurrentLogRate && CurrentRateLimit == 100) CurrentRateLimit = 50;
                        else if (100 > CurrentLogRate && CurrentRateLimit == 0) CurrentRateLimit = 100;
                        else CurrentRateLimit = 0;

                        // The setting's value changes without SendLoadedEvent, and this handler
                        // has no subscription to rate-limit changes. So the cell text and the time
                        // estimate are refreshed by hand just after.
                        settingsHandler["LoggingV2 RateLimit CH" + Channel].ValueIntNoScaleNativeUnit = CurrentRateLimit;

                        logChannelsGrid[Channel, 3].Value = GetLogRateText(Channel);
                        memUpdateHandler(this, EventArgs.Empty);
                    }
                };

                // First removes rows past count + 1, the extra one being the header. Then it
                // updates rows that already exist and adds missing ones. Only new rows get cells
                // made and the shared button controller attached.
                EventHandler updateLogGridEvent = (object sender, EventArgs e) =>
                {
                    while (logChannelsGrid.RowsCount > settingsHandler["Logging CH Count"].ValueIntNoScaleNativeUnit + 1)
                    {
                        logChannelsGrid.Rows.Remove(logChannelsGrid.RowsCount - 1);
                    }

                    for (int a = 0; a < settingsHandler["Logging CH Count"].ValueIntNoScaleNativeUnit; a++)
                    {
                        int row = a + 1;
                        int ecuValID = settingsHandler["LoggingV2 CH" + row].ValueIntNoScaleNativeUnit;
                        int ecuValLogRate = settingsHandler["LoggingV2 RateLimit CH" + row].ValueIntNoScaleNativeUnit;

                        // A slot whose ID realtimeDataHandler does not know is shown as "??" in
                        // the group, name and rate columns. Its number cell is still filled.
                        string groupstring = "??";
                        string valueString = "??";
                        string logRateString = "??";
                        if (realtimeDataHandler[ecuValID] != null)
                        {
                            groupstring = realtimeDataHandler.GetGroupName(realtimeDataHandler[ecuValID].Group);
                            valueString = realtimeDataHandler[ecuValID].Name;
                            logRateString = GetLogRateText(row);
                        }


                        if (row >= logChannelsGrid.RowsCount)
                        {
                            logChannelsGrid.Rows.Insert(row);
                            logChannelsGrid[row, 0] = new Cell(row.ToString());
                            logChannelsGrid[row, 1] = new Cell(groupstring);
                            logChannelsGrid[row, 2] = new Cell(valueString);
                            logChannelsGrid[row, 3] = new SourceGrid.Cells.Button(logRateString);
                            logChannelsGrid[row, 3].AddController(buttonClickEvent);
                        }
                        else
                        {
                            logChannelsGrid[row, 1].Value = groupstring;
                            logChannelsGrid[row, 2].Value = valueString;
                            logChannelsGrid[row, 3].Value = logRateString;
                        }
                    }
                };



                EventHandler updateGroupVisibilityEvent = (object sender, EventArgs e) =>
                {
                    // Returns while settings are loading. The LoadingCompleted subscription below
                    // runs it again once loading ends.
                    if (settingsHandler.IsLoading)
                        return;

                    /* hide stuff */
                    formGen.HideItemGroup(2222);

                    /* show stuff */
                    if (logTriggerCombo.Setting.ValueIntNoScaleNativeUnit == 4)
                    {
                        formGen.ShowItemGroup(2222);
                    }

                    // Hides both groups before deciding which to show again. This way every call
                    // starts from the same state, whatever was visible before.
                    formGen.HideItemGroup(999);
                    formGen.HideItemGroup(1000);

                    if (settingsHandler.isGEN2)
                        formGen.ShowItemGroup(1000);

                    // Channel selection is hidden only when all-values mode is on and the ECU is
                    // GEN2. On other hardware the stored all-values choice does not hide it.
                    if (EverythingCombo.Setting.ValueIntNoScaleNativeUnit == 1 && settingsHandler.isGEN2)
                    {
                        /* Everything mode - hide channel selection */
                    }
                    else
                    {
                        formGen.ShowItemGroup(999);
                    }

                    updateLogGridEvent(this, EventArgs.Empty);

                    // Arranges the controls again after showing or hiding, so the remaining items
                    // close up around hidden groups.
                    formGen.ArangeControls();
                };

                // The estimate depends on frequency, channel count and all-values mode. Rate-limit
                // changes reach it only through the grid button handler, which calls it directly.
                settingsHandler["Logging Frequency"].SettingChanged += memUpdateHandler;
                settingsHandler["Logging CH Count"].SettingChanged += memUpdateHandler;
                settingsHandler["Logging Everything Enable"].SettingChanged += memUpdateHandler;

                // Each combo is covered both by its setting being loaded and by a user selection
                // change, so loaded values and user edits both update the visible groups.
                logTriggerCombo.Setting.SettingLoaded += updateGroupVisibilityEvent;
                logTriggerCombo.SelectedIndexChanged += updateGroupVisibilityEvent;

                EverythingCombo.Setting.SettingLoaded += updateGroupVisibilityEvent;
                EverythingCombo.SelectedIndexChanged += updateGroupVisibilityEvent;

                logRateCombo.Setting.SettingLoaded += updateGroupVisibilityEvent;
                logRateCombo.SelectedIndexChanged += updateGroupVisibilityEvent;

                settingsHandler.VersionUpdated += updateGroupVisibilityEvent;
                settingsHandler["Logging CH Count"].SettingChanged += updateGroupVisibilityEvent;

                // Covers the run that was skipped while IsLoading was set. memUpdateHandler also
                // runs on VersionUpdated, because the formula depends on hwRevision and isGEN2.
                settingsHandler.LoadingCompleted += updateGroupVisibilityEvent;
                settingsHandler.VersionUpdated += memUpdateHandler;
                // The subscriptions above only react to later changes, so these three calls set
                // the first state. The grid is also refreshed inside the visibility call, unless
                // settings are loading at that moment.
                updateGroupVisibilityEvent(this, EventArgs.Empty);
                memUpdateHandler(this, EventArgs.Empty);
                updateLogGridEvent(this, EventArgs.Empty);

            };
        }
    }
}
