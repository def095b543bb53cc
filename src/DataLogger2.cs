/*
 * Writes measurement logs as delimited text lines, or as compressed blocks of samples, and can put
 * either inside a zip archive together with a settings file and a metadata entry. A start method
 * first closes any earlier log, opens the target, stores the chosen element ids in LogEntries and
 * writes or hands over the header. The write methods then add rows only while the running flag is
 * set, and Close or FlushAndCloseAsync ends the log. Text rows come from the live realtime handler
 * or from recorded plot data; sample blocks are built from plot data divided by each series' scale
 * and passed to a TableArchive. The async writers report progress, status text and completion to
 * listeners that are registered through compare-and-swap loops.
 */
using FenleLin.Dialogs;
using FenleLin.ECUCom;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

/// <summary>
/// One instance holds at most one open log, because each start method calls Close before it opens a
/// new target.
/// </summary>
public sealed class DataLogger2
{
    /// <summary>
    /// Set only by StartTextLogging, either on a plain file or on a zip entry's stream; the text
    /// row writers use it directly, so a text log must have been started first.
    /// </summary>
    public StreamWriter Writer;
    /// <summary>
    /// Created by either start method when the path matches the archive check; Close and
    /// FlushAndCloseAsync dispose it only while useArchive is set.
    /// </summary>
    public ZipArchive Archive;

    /// <summary>
    /// Element ids in header order; every row writer walks this list in the same order, so each
    /// value lands under its own header column.
    /// </summary>
    List<int> LogEntries = new List<int>();
    /// <summary>
    /// Gates every writer and both close methods; nothing is written or closed unless a start
    /// method has set it.
    /// </summary>
    bool isDataLogging;
    bool useArchive;

    /// <summary>
    /// Set by StartTextLogging from the path; when true, the separator changes, header commas
    /// become dashes and, together with useScaledValues, display values are written.
    /// </summary>
    bool useExcel;
    /// <summary>
    /// Has an effect only while useExcel is also set; otherwise the native or raw values are
    /// written.
    /// </summary>
    bool useScaledValues;

    TableArchive.SeriesDescriptor fileKind;
    /// <summary>
    /// Default separator, which StartTextLogging restores for any path that does not select the
    /// other one.
    /// </summary>
    string logSeparator = StringLookup.GetString(-766004847);
    string logFilename;
    /// <summary>
    /// Replaced with a new instance on each StartArchiveLogging; SubmitSamples and
    /// SubmitSamplesAsync write through it.
    /// </summary>
    TableArchive handler;

    /// <summary>
    /// Receives the absolute row index being processed, not a percentage.
    /// </summary>
    EventHandler<int> ProgressedHandler;
    EventHandler<string> InformationHandler;
    EventHandler<EventArgs> EndHandler;

    public DataLogger2() { }

    public bool IsRunning() { return isDataLogging; }
    private void SetRunning(bool value) { isDataLogging = value; }
    /// <summary>
    /// Returns the useExcel flag, which also decides the separator and the value source.
    /// </summary>
    public bool ReplacesCommas() { return useExcel; }
    private void SetReplacesCommas(bool value) { useExcel = value; }
    public bool UsesScaledValues() { return useScaledValues; }
    /// <summary>
    /// StartLoggingWithDialog sets this from the dialog's check box; the start methods themselves
    /// leave it unchanged.
    /// </summary>
    public void SetUsesScaledValues(bool value) { useScaledValues = value; }
    public TableArchive.SeriesDescriptor FileKind() { return fileKind; }
    public string Separator() { return logSeparator; }
    private void SetSeparator(string value) { logSeparator = value; }

    /// <summary>
    /// Filename of the last measurement
    /// </summary>
    public string FilePath()
    {
        // Set at the top of each start method, before anything can fail, so it names the most
        // recent target even if opening it threw.
        return logFilename;
    }

    private void SetFilePath(string value)
    {
        logFilename = value;
    }

    /// <summary>
    /// Builds a time stamped name for a log file.
    /// </summary>
    /// <returns>Log file name</returns>
    public static string CreateLogFileName()
    {
        string s = StringLookup.GetString(-766162007);
        if (main.Main.ActiveSaveFileValid) s = main.Main.ActiveSaveFile;

        var t = DateTime.Now;
        // One DateTime.Now read supplies all six date parts, so they cannot come from two
        // different seconds.
        s = Path.GetFileName(s) + StringLookup.GetString(-766034436) + string.Format(StringLookup.GetString(-766161987), t.Year, t.Month, t.Day, t.Hour, t.Minute, t.Second);

        return s;
    }

    /// <summary>
    /// Formats the current time for a log file name.
    /// </summary>
    /// <param name="serviceNumber">Appended number, ignored when negative</param>
    /// <returns>Formatted time stamp</returns>
    public static string FormatTimestamp(int serviceNumber)
    {
        DateTime t = DateTime.Now;
        string s;

        // A negative number picks the six-field format, and any other value picks the format with
        // a seventh field; ShowSaveDialog passes -1 for the plain form.
        if (serviceNumber < 0)
        {
            s = string.Format(StringLookup.GetString(-766161811), t.Year, t.Month, t.Day, t.Hour, t.Minute, t.Second);
        }
        else
        {
            s = string.Format(StringLookup.GetString(-766161902), t.Year, t.Month, t.Day, t.Hour, t.Minute, t.Second, serviceNumber);
        }

        return s;
    }

    /// <summary>
    /// Formats the given time for a log file name.
    /// </summary>
    /// <returns>Formatted time stamp</returns>
    public static string FormatTimestamp(DateTime dt, int serviceNumber)
    {
        // Same choice as the overload above, but it uses the supplied time in place of the clock.
        string s;

        if (serviceNumber < 0)
        {
            s = string.Format(StringLookup.GetString(-766161811), dt.Year, dt.Month, dt.Day, dt.Hour, dt.Minute, dt.Second);
        }
        else
        {
            s = string.Format(StringLookup.GetString(-766161902), dt.Year, dt.Month, dt.Day, dt.Hour, dt.Minute, dt.Second, serviceNumber);
        }

        return s;
    }

    /// <summary>
    /// Shows the settings for a "log to file" command
    /// </summary>
    /// <returns>True if configured and false if aborted.</returns>
    public static bool ShowSaveDialog(out string file_path, out bool use_scaled_values, out TableArchive.CompressionPreset preset, bool use_excel, string standardFileName)
    {
        // The use_excel flag is passed into the dialog's constructor, and the chosen compression
        // mode is read back from it below.
        DelayedSelectorEditor dialog = new DelayedSelectorEditor(use_excel);
        dialog.DialogFilter = GetDialogFilter(false);
        // The check box starts checked only when the current pressure unit setting is PSI.
        dialog.SetStateFlag(UnitSettings.current == UnitSettings.UnitsPressure.PSI);
        // A null standardFileName falls back to a time stamp without a number.
        dialog.FileName = standardFileName ?? FormatTimestamp(-1);
        if (dialog.ShowModal() == DialogResult.OK)
        {
            use_scaled_values = dialog.IsCheckBoxChecked();
            file_path = dialog.FileName;
            preset = dialog.GetSelectedMode();
            // The dialog's current value is appended unless the chosen name already ends with it,
            // so a name typed without it still gets it once.
            if (!file_path.EndsWith(dialog.GetCurrentValue())) file_path += dialog.GetCurrentValue();

            return true;
        }
        else
        {
            // The out parameters must be assigned on every path, so cancelling yields neutral
            // defaults and an empty path.
            preset = default(TableArchive.CompressionPreset);
            use_scaled_values = false;
            file_path = string.Empty;
            return false;
        }
    }

    /// <summary>
    /// Shows a file selection modal. Returns true if configured and false if not/aborted.
    /// </summary>
    /// <param name="file_path">Output file name</param>
    /// <param name="use_scaled_values">Output of the modal's check box</param>
    /// <returns>True if configured and false if not/aborted.</returns>
    public static bool ShowOpenDialog(out string file_path, out bool use_scaled_values)
    {
        CheckBoxPanel dialog = new CheckBoxPanel();
        dialog.DialogFilter = GetDialogFilter(true);
        // As in the save dialog, the check box starts checked only when the pressure unit setting
        // is PSI.
        dialog.SetChecked(UnitSettings.current == UnitSettings.UnitsPressure.PSI);
        if (dialog.ShowModal() == DialogResult.OK)
        {
            use_scaled_values = dialog.IsChecked();
            file_path = dialog.FileName;

            return true;
        }
        else
        {
            use_scaled_values = false;
            file_path = string.Empty;

            return false;
        }
    }

    /// <summary>
    /// True gives the filter for opening logs and false the one for saving them.
    /// </summary>
    public static string GetDialogFilter(bool open)
    {
        if (open) return StringLookup.GetString(-766161701);
        else return StringLookup.GetString(-766161578);
    }

    public static bool IsLogFileName(string name)
    {
        // The name is lowercased before the tests, and it matches if any of the three looked-up
        // strings appears anywhere in it, not only at the end.
        name = name.ToLower();
        if (name.Contains(StringLookup.GetString(-766005240)) || name.Contains(StringLookup.GetString(-766161436)) || name.Contains(StringLookup.GetString(-766161421)))
            return true;

        return false;
    }

    /// <summary>
    /// Asks for the log settings and starts a text log.
    /// </summary>
    public bool StartLoggingWithDialog(ECURealtimeDataHandler rhh, ECUSettingsHandler sh, List<int> LoggingElements, double phaseMeasurement, ulong UnixTimestamp, bool use_excel)
    {
        string filename;
        bool scaled;
        TableArchive.CompressionPreset preset;

        // Cancelling returns false before any state changes, so a running log stays open.
        if (!ShowSaveDialog(out filename, out scaled, out preset, use_excel, null))
            return false;

        // The scaled-values choice is stored before starting, and the chosen compression preset is
        // not used on this path.
        SetUsesScaledValues(scaled);

        // This path always starts a text log, even for an archive path, where the text goes into a
        // zip entry.
        return StartTextLogging(filename, LoggingElements, rhh, sh, phaseMeasurement, UnixTimestamp);
    }

    /// <summary>
    /// Opens a compressed log archive and writes the series names.
    /// </summary>
    public bool StartArchiveLogging(string path, List<int> LoggingElements, ECURealtimeDataHandler rhh, ECUSettingsHandler sh, double phaseMeasurement, ulong UnixTimestamp)
    {
        // Recorded before the try, so CloseAndDelete later removes this path even when starting
        // failed.
        SetFilePath(path);
        // A fresh TableArchive is made before Close runs; Close does not touch it, so only the new
        // instance is used afterwards.
        handler = new TableArchive();

        try
        {
            // Must run before useArchive is overwritten, because Close uses the earlier value to
            // decide whether to dispose the earlier archive.
            Close();

            // useArchive is set from each new path, so a later log to a plain path is not written
            // as an archive.
            useArchive = path.Contains(StringLookup.GetString(-765985556));

            if (useArchive)
            {
                // ZipArchiveMode.Create makes a new file and fails if one exists, so an older file
                // at this path is deleted first.
                if (File.Exists(path)) File.Delete(path);
                Archive = ZipFile.Open(path, ZipArchiveMode.Create);
                string metadata_filename = Path.GetFileNameWithoutExtension(path) + StringLookup.GetString(-766005196);

                // The settings are first saved to a time-stamped temporary file, and the path that
                // is returned is then copied into the archive under its file name.
                string settings_path = sh.SaveSettingsToFile(Path.Combine(Path.GetTempPath(), CreateLogFileName()), false);
                Archive.CreateEntryFromFile(settings_path, Path.GetFileName(settings_path));
                FilePlotLogHandler.SaveMetaDataFileToZipArchive(Archive, phaseMeasurement, UnixTimestamp, null, 0, 0);

                // The data entry is named after the archive's base name plus a suffix, and its
                // stream becomes the TableArchive's output, so compressed samples are written
                // inside the zip.
                var metadata_entry = Archive.CreateEntry(metadata_filename);
                handler.DataStream = metadata_entry.Open();
            }

            SetRunning(true);

            LogEntries.Clear();

            List<string> fileHeader = new List<string>();
            foreach (var l in LoggingElements)
            {
                string s;

                // An element with a realtime entry is labelled with its full label and id; one
                // without gets a placeholder plus its id, so the column count always equals
                // LoggingElements.Count, duplicates included.
                if (rhh[l] != null)
                    s = rhh[l].GetFullLabel() + StringLookup.GetString(-766161510) + l.ToString() + StringLookup.GetString(-766004879);
                else
                    s = StringLookup.GetString(-766161517) + l.ToString() + StringLookup.GetString(-766004879);

                fileHeader.Add(s);
                LogEntries.Add(l);
            }

            // The names go to the TableArchive, which writes them with the samples, and not to a
            // text writer.
            handler.SetSeriesNames(fileHeader);

            return true;
        }
        catch (Exception)
        {
            // Any exception while opening or writing the header shows an error message and reports
            // failure by returning false.
            MessageBoxHelper.ShowMessage(StringLookup.GetString(-766004724), StringLookup.GetString(-766004678), MessageBoxButtons.OK, MessageBoxIcon.Hand, string.Empty, string.Empty, string.Empty, null, null, null);
            return false;
        }
    }

    /// <summary>
    /// Opens a text log file and writes the header line of the selected log elements.
    /// </summary>
    /// <param name="path">Target file path</param>
    /// <param name="LoggingElements">Target log elements</param>
    /// <param name="rhh">Realtime handler where to pull data from</param>
    /// <param name="sh">Settings handler</param>
    /// <param name="UnixTimestamp">UNIX timestamp stored in the metadata</param>
    /// <returns>True if the log was started</returns>
    public bool StartTextLogging(string path, List<int> LoggingElements, ECURealtimeDataHandler rhh, ECUSettingsHandler sh, double phaseMeasurement, ulong UnixTimestamp)
    {
        SetFilePath(path);

        try
        {
            Close();

            // As in StartArchiveLogging, the archive flag is taken from the new path after Close
            // has used the old value.
            useArchive = path.Contains(StringLookup.GetString(-765985556));

            if (useArchive)
            {
                if (File.Exists(path)) File.Delete(path);
                Archive = ZipFile.Open(path, ZipArchiveMode.Create);
                // The entry suffix differs from the one StartArchiveLogging uses, so the two kinds
                // of logs give differently named entries.
                string metadata_filename = Path.GetFileNameWithoutExtension(path) + StringLookup.GetString(-766161504);

                string settings_path = sh.SaveSettingsToFile(Path.Combine(Path.GetTempPath(), CreateLogFileName()), false);
                Archive.CreateEntryFromFile(settings_path, Path.GetFileName(settings_path));
                FilePlotLogHandler.SaveMetaDataFileToZipArchive(Archive, phaseMeasurement, UnixTimestamp, null, 0, 0);

                var metadata_entry = Archive.CreateEntry(metadata_filename);
                // The writer wraps the entry's stream, so closing the writer ends the entry, which
                // Close does before it disposes the archive.
                Writer = new StreamWriter(metadata_entry.Open());
            }
            else
            {
                // A plain target is created or overwritten by the StreamWriter constructor.
                Writer = new StreamWriter(path);
            }

            // For this file type the separator changes, and commas in the header names are
            // replaced so they do not split into extra columns. Any other type goes back to the
            // default separator.
            SetReplacesCommas(path.Contains(StringLookup.GetString(-765993546)));
            SetSeparator(ReplacesCommas() ? StringLookup.GetString(-765997539) : StringLookup.GetString(-766004847));

            SetRunning(true);

            // Each label is followed by the separator, so the header ends with one: two elements
            // give label1, separator, label2, separator.
            string fileHeader = string.Empty;
            LogEntries.Clear();

            foreach (var l in LoggingElements)
            {
                string s;

                if (rhh[l] != null)
                    s = rhh[l].GetFullLabel() + StringLookup.GetString(-766161510) + l.ToString() + StringLookup.GetString(-766004879);
                else
                    s = StringLookup.GetString(-766161517) + l.ToString() + StringLookup.GetString(-766004879);

                if (ReplacesCommas())
                    s = s.Replace(',', '-');

                fileHeader += s + Separator();
                LogEntries.Add(l);
            }

            // The header is always the first line, before any value row.
            Writer.WriteLine(fileHeader);

            return true;
        }
        catch (Exception)
        {
            MessageBoxHelper.ShowMessage(StringLookup.GetString(-766004724), StringLookup.GetString(-766004678), MessageBoxButtons.OK, MessageBoxIcon.Hand, string.Empty, string.Empty, string.Empty, null, null, null);
            return false;
        }
    }

    /// <summary>
    /// Stores the packed datapoints into the currently opened archive.
    /// </summary>
    /// <param name="d">Datapoints</param>
    /// <param name="p">Scale of each series</param>
    public void SubmitSamples(short[][] d, double[] p)
    {
        if (IsRunning())
        {
            // The progress callback is attached only for this one call and removed afterwards, so
            // repeated submissions do not stack callbacks.
            handler.AddWriteProgress(OnWriteProgress);
            handler.SaveCompressed(d, p);
            handler.RemoveWriteProgress(OnWriteProgress);
        }
    }

    public async Task SubmitSamplesAsync(short[][] d, double[] p)
    {
        if (IsRunning())
        {
            handler.AddWriteProgress(OnWriteProgress);
            // The callback stays attached across the await until the compressed write finishes.
            await handler.SaveCompressedAsync(d, p);
            handler.RemoveWriteProgress(OnWriteProgress);
        }
    }

    private void OnWriteProgress(object sender, EventArgs e)
    {
        // The sender must be a ProgressCounter; the splash shows a fixed prefix followed by its
        // formatted count.
        var s = (ProgressCounter)sender;
        ProgressSplash.SetProgress(StringLookup.GetString(-766161485) + s.GetFormatted());
    }

    /// <summary>
    /// Writes the string as it is; the caller supplies any separators.
    /// </summary>
    public void WriteLine(string data)
    {
        if (IsRunning())
        {
            Writer.WriteLine(data);
        }
    }

    /// <summary>
    /// Writes the current values of the logged elements as one line.
    /// </summary>
    /// <param name="rhh">Realtime handler where to pull data from</param>
    public void WriteCurrentValues(ECURealtimeDataHandler rhh)
    {
        if (IsRunning())
        {
            string data_string = string.Empty;

            foreach (int r in LogEntries)
            {
                // Values are formatted with the invariant culture and commas become dots, so
                // decimals never clash with the comma-based format.
                // An element with no realtime entry (the header's placeholder column) is written as 0.
                if (rhh[r] == null)
                    data_string += "0" + Separator();
                else if (ReplacesCommas() && UsesScaledValues())
                    data_string += rhh[r].GetDisplayValue().ToString(CultureInfo.InvariantCulture).Replace(',', '.') + Separator();
                else
                    data_string += rhh[r].GetScaledRawValue().ToString(CultureInfo.InvariantCulture).Replace(',', '.') + Separator();
            }

            // Every value is followed by the separator, as in the header, so data lines keep the
            // same column count.
            Writer.WriteLine(data_string);
        }
    }

    /// <summary>
    /// Writes all datapoints to the log.
    /// </summary>
    /// <param name="vh">Datapoints</param>
    public void WriteAllRows(FenleLin.Controls.LogPlotControl.ILogPlotDataHandler vh)
    {
        // The end index is inclusive, so DataLength - 1 is the last row; with DataLength 1, start
        // and end are both 0 and WriteRows writes nothing.
        WriteRows(vh, 0, vh.DataLength - 1);
    }

    public async Task WriteAllRowsAsync(FenleLin.Controls.LogPlotControl.ILogPlotDataHandler vh, CancellationToken tn)
    {
        await WriteRowsAsync(vh, 0, vh.DataLength - 1, tn);
    }

    /// <summary>
    /// Writes the datapoints from start to end to the log.
    /// </summary>
    /// <param name="vh">Data points array</param>
    /// <param name="start">Starting index</param>
    /// <param name="end">Ending index</param>
    public void WriteRows(FenleLin.Controls.LogPlotControl.ILogPlotDataHandler vh, int start, int end)
    {
        // Start must be strictly below end: start 0 with end 9 writes 10 rows, while start 5 with
        // end 5 writes none.
        if (start < end && start < vh.DataLength && end < vh.DataLength)
        {
            if (IsRunning())
            {
                string data_string = string.Empty;

                for (int s = start; s <= end; s++)
                {
                    data_string = string.Empty;

                    for (var e = 0; e < LogEntries.Count; e++)
                    {
                        int r = LogEntries[e];
                        // Same choice as WriteCurrentValues: display-scaled values from
                        // GetDataValue in the comma-replacing mode with scaling on, and native
                        // values otherwise.
                        if (ReplacesCommas() && UsesScaledValues())
                            data_string += vh.GetDataValue(r, s).ToString(CultureInfo.InvariantCulture).Replace(',', '.') + Separator();
                        else
                            data_string += vh.GetDataValueNative(r, s).ToString(CultureInfo.InvariantCulture).Replace(',', '.') + Separator();
                    }

                    Writer.WriteLine(data_string);
                }
            }
        }
    }

    public void AddProgressListener(EventHandler<int> eh)
    {
        // Copy to a temporary variable to be thread-safe.
        EventHandler<int> progressHandler = ProgressedHandler;
        EventHandler<int> assumedValue;

        // The loop combines the new handler with the value it read, and CompareExchange stores the
        // result only if the field still holds that value; otherwise it retries with the newer
        // value, so concurrent additions are not lost.
        do
        {
            assumedValue = progressHandler;
            EventHandler<int> desiredValue = (EventHandler<int>)Delegate.Combine(assumedValue, eh);
            progressHandler = System.Threading.Interlocked.CompareExchange(ref ProgressedHandler, desiredValue, assumedValue);
        }
        while (progressHandler != assumedValue);
    }
    /// <summary>
    /// Same compare-and-swap loop; Delegate.Remove takes out the last matching entry, and an
    /// unregistered handler leaves the list as it was.
    /// </summary>
    public void RemoveProgressListener(EventHandler<int> eh)
    {
        // Copy to a temporary variable to be thread-safe.
        EventHandler<int> progressHandler = ProgressedHandler;
        EventHandler<int> assumedValue;

        do
        {
            assumedValue = progressHandler;
            EventHandler<int> desiredValue = (EventHandler<int>)Delegate.Remove(assumedValue, eh);
            progressHandler = System.Threading.Interlocked.CompareExchange(ref ProgressedHandler, desiredValue, assumedValue);
        }
        while (progressHandler != assumedValue);
    }

    /// <summary>
    /// Same compare-and-swap pattern as AddProgressListener, applied to the status text listeners.
    /// </summary>
    public void AddStatusListener(EventHandler<string> eh)
    {
        // Copy to a temporary variable to be thread-safe.
        EventHandler<string> informationHandler = InformationHandler;
        EventHandler<string> assumedValue;

        do
        {
            assumedValue = informationHandler;
            EventHandler<string> desiredValue = (EventHandler<string>)Delegate.Combine(assumedValue, eh);
            informationHandler = System.Threading.Interlocked.CompareExchange(ref InformationHandler, desiredValue, assumedValue);
        }
        while (informationHandler != assumedValue);
    }
    /// <summary>
    /// Same removal loop as RemoveProgressListener, for status listeners.
    /// </summary>
    public void RemoveStatusListener(EventHandler<string> eh)
    {
        // Copy to a temporary variable to be thread-safe.
        EventHandler<string> informationHandler = InformationHandler;
        EventHandler<string> assumedValue;

        do
        {
            assumedValue = informationHandler;
            EventHandler<string> desiredValue = (EventHandler<string>)Delegate.Remove(assumedValue, eh);
            informationHandler = System.Threading.Interlocked.CompareExchange(ref InformationHandler, desiredValue, assumedValue);
        }
        while (informationHandler != assumedValue);
    }

    /// <summary>
    /// Same compare-and-swap pattern, for listeners that are called when a write finishes or is
    /// cancelled.
    /// </summary>
    public void AddCompletedListener(EventHandler<EventArgs> eh)
    {
        // Copy to a temporary variable to be thread-safe.
        EventHandler<EventArgs> endHandler = EndHandler;
        EventHandler<EventArgs> assumedValue;

        do
        {
            assumedValue = endHandler;
            EventHandler<EventArgs> desiredValue = (EventHandler<EventArgs>)Delegate.Combine(assumedValue, eh);
            endHandler = System.Threading.Interlocked.CompareExchange(ref EndHandler, desiredValue, assumedValue);
        }
        while (endHandler != assumedValue);
    }
    /// <summary>
    /// Same removal loop, for completion listeners.
    /// </summary>
    public void RemoveCompletedListener(EventHandler<EventArgs> eh)
    {
        // Copy to a temporary variable to be thread-safe.
        EventHandler<EventArgs> endHandler = EndHandler;
        EventHandler<EventArgs> assumedValue;

        do
        {
            assumedValue = endHandler;
            EventHandler<EventArgs> desiredValue = (EventHandler<EventArgs>)Delegate.Remove(assumedValue, eh);
            endHandler = System.Threading.Interlocked.CompareExchange(ref EndHandler, desiredValue, assumedValue);
        }
        while (endHandler != assumedValue);
    }

    public async Task WriteRowsAsync(FenleLin.Controls.LogPlotControl.ILogPlotDataHandler vh, int start, int end, CancellationToken token)
    {
        // When the range check fails, no rows are written and no status, progress or completion
        // event is raised.
        if (start < end && start < vh.DataLength && end < vh.DataLength)
        {
            if (InformationHandler != null)
            {
                InformationHandler.Invoke(this, StringLookup.GetString(-766161958));
            }

            // Without a running log, no rows are written, but the final progress, done message and
            // completion events below are still raised.
            if (IsRunning())
            {
                string data_string = string.Empty;

                try
                {
                    for (int s = start; s <= end; s++)
                    {
                        // Cancellation is checked before each row, so rows written before it stay
                        // in the log.
                        token.ThrowIfCancellationRequested();

                        data_string = string.Empty;

                        foreach (int e in LogEntries)
                        {
                            if (ReplacesCommas() && UsesScaledValues())
                                data_string += vh.GetDataValue(e, s).ToString(CultureInfo.InvariantCulture).Replace(',', '.') + Separator();
                            else
                                data_string += vh.GetDataValueNative(e, s).ToString(CultureInfo.InvariantCulture).Replace(',', '.') + Separator();
                        }

                        await Writer.WriteLineAsync(data_string);

                        // Progress fires on absolute indices divisible by 10: start 5 with end 34
                        // reports 10, 20 and 30, then 34 from the final report.
                        if (s % 10 == 0)
                        {
                            if (ProgressedHandler != null)
                            {
                                ProgressedHandler.Invoke(this, s);
                            }
                        }
                    }
                }
                catch (OperationCanceledException)
                {
                    if (InformationHandler != null)
                    {
                        InformationHandler.Invoke(this, StringLookup.GetString(-766161948));
                    }
                }
            }

            // After cancellation the final progress and the done message are skipped, and the
            // cancel message has already been sent.
            if (!token.IsCancellationRequested)
            {
                if (ProgressedHandler != null)
                {
                    ProgressedHandler.Invoke(this, end);
                }

                if (InformationHandler != null)
                {
                    InformationHandler.Invoke(this, StringLookup.GetString(-766162047));
                }
            }

            // Completion is raised whether the write finished or was cancelled.
            if (EndHandler != null)
            {
                EndHandler.Invoke(this, EventArgs.Empty);
            }
        }
    }

    /// <summary>
    /// This method checks neither the range nor the running flag itself; SubmitSamplesAsync skips
    /// the write when no log is running.
    /// </summary>
    public async Task WriteSamplesAsync(FenleLin.Controls.LogPlotControl.ILogPlotDataHandler vh, int start, int end, CancellationToken token)
    {
        if (InformationHandler != null)
        {
            InformationHandler.Invoke(this, StringLookup.GetString(-766161958));
        }

        try
        {
            // Each series gets its realtime scale factor, and elements without a realtime entry
            // get 1.0, so their native values pass through unchanged.
            double[] scales = new double[LogEntries.Count];
            for (int i = 0; i < LogEntries.Count; i++)
            {
                int r = LogEntries[i];
                if (vh.RtDataHandler[r] != null)
                    scales[i] = vh.RtDataHandler[r].GetScaleFactor();
                else
                    scales[i] = 1.0;
            }

            short[][] data = new short[LogEntries.Count][];
            for (int i = 0; i < LogEntries.Count; i++)
            {
                // As in WriteRows, the end index is inclusive: start 0 and end 100 give arrays of
                // 101 samples. If end is more than one below start, the array length is negative
                // and throws.
                data[i] = new short[end - start + 1];
            }

            int column = 0;
            for (int s = start; s <= end; s++)
            {
                for (int e = 0; e < LogEntries.Count; e++)
                {
                    int r = LogEntries[e];
                    // Native values are divided by the series scale before the cast, which drops
                    // the fraction toward zero: 12.34 with scale 0.1 gives 123.4, stored as 123.
                    double value = vh.GetDataValueNative(r, s) / scales[e];
                    try
                    {
                        data[e][column] = (short)value;
                    }
                    catch (Exception) { }
                }

                // Column counts from 0 while s counts from start, so data[e][0] holds the sample
                // at index start.
                column++;

                // Progress uses the same absolute-index rule as WriteRowsAsync.
                if (s % 10 == 0 && ProgressedHandler != null)
                {
                    ProgressedHandler.Invoke(this, s);
                }
            }

            // The scales travel with the packed values, so a reader can multiply them back to
            // native units.
            await SubmitSamplesAsync(data, scales);
        }
        catch (OperationCanceledException)
        {
            if (InformationHandler != null)
            {
                InformationHandler.Invoke(this, StringLookup.GetString(-766161948));
            }
        }

        // The token is checked only here, after the submit, to choose whether the final progress
        // and the done message are raised.
        if (!token.IsCancellationRequested)
        {
            if (ProgressedHandler != null)
            {
                ProgressedHandler.Invoke(this, end);
            }

            if (InformationHandler != null)
            {
                InformationHandler.Invoke(this, StringLookup.GetString(-766162047));
            }
        }

        if (EndHandler != null)
        {
            EndHandler.Invoke(this, EventArgs.Empty);
        }
    }

    public async Task FlushAndCloseAsync()
    {
        if (IsRunning())
        {
            if (Writer != null)
            {
                try
                {
                    // The writer is flushed and closed before the archive is disposed, so the
                    // entry is complete before the zip directory is written; errors from the
                    // writer are ignored.
                    await Writer.FlushAsync();
                    Writer.Close();
                }
                catch (Exception) { }
            }

            if (useArchive)
                Archive.Dispose();

            // The running flag is cleared last, so later writes are ignored until the next start.
            SetRunning(false);
        }
    }

    /// <summary>
    /// Synchronous form of FlushAndCloseAsync; the start methods also call it to end any earlier
    /// log.
    /// </summary>
    public void Close()
    {
        if (IsRunning())
        {
            try
            {
                if (Writer != null)
                {
                    Writer.Flush();
                    Writer.Close();
                }
            }
            catch (Exception) { }

            // Disposing an archive opened in create mode writes its central directory, which is
            // what makes the zip readable.
            if (useArchive)
                Archive.Dispose();

            SetRunning(false);
        }
    }

    public void CloseAndDelete()
    {
        // Closing first releases the file before the delete; the file deleted is the target of the
        // most recent start.
        Close();

        if (File.Exists(FilePath()))
            File.Delete(FilePath());
    }

    public static string GetLogExtension()
    {
        // Returns a fixed string from the lookup table.
        return StringLookup.GetString(-766161328);
    }
}
