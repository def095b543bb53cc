/*
 * Loads a recorded log of ECU channel samples and serves it to a plot control, looked up by
 * channel number and sample index. The log can be a plain delimited text file, a zip archive
 * holding such a text entry, or a compressed table stream. LoadFile or LoadFileAsync turns the
 * header row into channel numbers and fills either the float row list or the short grid. They then
 * apply metadata lines such as reference item, notes, logging rate, timestamp and dimensions, and
 * finally build a cumulative time axis with one entry per sample. Channel lookups map a channel
 * number to its column through dataNamesIndexMap, and only channels the realtime handler knows are
 * valid. AddCompareDataToLog writes the current reference item, notes and rate back into the file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Windows.Forms;
using FenleLin.Helpers;
using FenleLin.ECUCom;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;

namespace FenleLin.Dialogs
{
    /// <summary>
    /// Implements the plot control's data handler for a log read from disk. SupportRTData returns
    /// false and SetPause does nothing, because the samples are fixed once loading has finished.
    /// </summary>
    public class FilePlotLogHandler : FenleLin.Controls.LogPlotControl.ILogPlotDataHandler
    {
        /// <summary>
        /// Set by LoadFileAsync. When true, sample reads go to compressedGrid and are multiplied by
        /// the channel's scale factor; when false, they come straight from valueArray.
        /// </summary>
        public bool IsCompressedFormat;

        /// <summary>
        /// Running sum used only while the time axis is built. It is forced to 0 at the first
        /// sample, so the axis always starts at 0.
        /// </summary>
        private decimal accumulatedTime;
        /// <summary>
        /// Per-column minimum and maximum in stored units, indexed by header column position and
        /// sized during text loading. Both start at 0, so a computed range always includes 0.
        /// </summary>
        private double[] valueArrayMin;
        private double[] valueArrayMax;
        /// <summary>
        /// OnDataReading is raised with the ProgressCounter during async text loading and is also
        /// forwarded from the table archive's read progress through OnReadProgress.
        /// </summary>
        public event EventHandler OnDataReading;
        public event EventHandler OnDataPrepair;
        /// <summary>
        /// Source of channel definitions. Its indexer returning null during header parsing marks a
        /// channel as unknown. It also supplies the converters, scale factors and formatting used
        /// for display values.
        /// </summary>
        private ECURealtimeDataHandler rtDataHandler;
        public ECURealtimeDataHandler RtDataHandler
        {
            set { this.rtDataHandler = value; }
            get { return rtDataHandler; }
        }
        public bool SupportRTData() { return false; }
        public void SetPause(bool pause) { }
        /// <summary>
        /// One float row per kept text data line, with columns in header order.
        /// </summary>
        List<float[]> valueArray = new List<float[]>();
        /// <summary>
        /// Cumulative seconds per sample, filled after loading. FindDataPtFromTime binary searches
        /// it, which relies on the values being in ascending order.
        /// </summary>
        List<decimal> valueTimeArray = new List<decimal>();
        /// <summary>
        /// Replaced whenever a "Notes:" line is read, and written back as Base64 by
        /// SaveRefTimeDataItem.
        /// </summary>
        public FileLogNoteTimeslip savedNotes = new FileLogNoteTimeslip();
        /// <summary>
        /// Channel number of each header column in order; duplicates and unknown channels are kept
        /// here.
        /// </summary>
        List<int> dataNames = new List<int>();
        /// <summary>
        /// The subset of channels the realtime handler knows; IsChValid checks only this set.
        /// </summary>
        HashSet<int> baseDataNames = new HashSet<int>();
        /// <summary>
        /// Header labels with the bracketed channel index and surrounding spaces removed, one per
        /// column.
        /// </summary>
        List<string> dataNamesString = new List<string>();
        /// <summary>
        /// Column-to-channel and channel-to-column maps. When a channel appears in several columns,
        /// only its first column is mapped.
        /// </summary>
        Dictionary<int, int> dataListIndexMap = new Dictionary<int, int>();
        Dictionary<int, int> dataNamesIndexMap = new Dictionary<int, int>();
        /// <summary>
        /// Groups of channels that share one range in GetMaxValue_OLD and GetMinValue_OLD; only the
        /// first group containing a channel is used.
        /// </summary>
        private List<List<int>> ValueGroupList = new List<List<int>>();

        string logFilePath;
        /// <summary>
        /// Cache for IsCompressed(). AddCompareDataToLog reads isCompressed directly, so it stays
        /// false there until IsCompressed() has been called once.
        /// </summary>
        bool compressedStateFetched = false;
        bool isCompressed = false;

        /// <summary>
        /// -1 means no reference channel. refTimeFrameNr is the sample index that timestamps are
        /// measured from.
        /// </summary>
        private int refTimeDataItem = -1;
        int refTimeFrameNr;
        /// <summary>
        /// Seconds per sample, defaulting to 0.05. loggingRateValid decides whether GetTimestamp
        /// shows a time or a sample count.
        /// </summary>
        double loggingRate = 0.05;
        bool loggingRateValid = false;
        /// <summary>
        /// Round-tripped through the "CreatedTimestamp:" metadata line without being interpreted
        /// here.
        /// </summary>
        ulong createdTimestamp = 0;
        /// <summary>
        /// A new one is created by each async load. It receives the compressed data stream and the
        /// Rows and Columns metadata through SetVersion and SetFlags.
        /// </summary>
        TableArchive tableArchive;
        /// <summary>
        /// Starts as a constructed grid rather than null, because DataLength and the min/max
        /// methods call GetLength on it without checking.
        /// </summary>
        ShortGrid compressedGrid = new ShortGrid(null);
        /// <summary>
        /// User-set ranges for compressed logs, keyed by channel number. GetMinValue and
        /// GetMaxValue return these values exactly as they were stored.
        /// </summary>
        private Dictionary<int, double> minValueCache = new Dictionary<int, double>();
        private Dictionary<int, double> maxValueCache = new Dictionary<int, double>();

        // ";" separates the columns of the other logger's files, a tab those LogFileWriter writes.
        string[] delimiterArray = new string[] { ";", "\t" };
        /// <summary>
        /// Header labels, taken from the text header row or from tableArchive.GetSeriesLabels.
        /// </summary>
        string[] dataGroup = new string[0];

        /// <summary>
        /// Only stores its arguments; nothing is read until LoadFile or LoadFileAsync runs.
        /// </summary>
        public FilePlotLogHandler(ECURealtimeDataHandler rtDataHandler_, string logFilePath_)
        {
            rtDataHandler = rtDataHandler_;
            logFilePath = logFilePath_;
        }

        /// <summary>
        /// The list is stored by reference, so later changes to it affect the _OLD range lookups.
        /// </summary>
        public void AddValueGroup(List<int> groupList) {
            ValueGroupList.Add(groupList);
        }

        /// <summary>
        /// Parses each field with the invariant culture. A field that fails to parse becomes 0,
        /// because TryParse writes the default on failure, so "1.5" gives 1.5 while "1,5" gives 0.
        /// </summary>
        private float[] SplitLineToFloatArray(string[] splitList)
        {
            var floatArray = new float[splitList.Length];
            for (int i = 0; i < splitList.Length; i++)
            {
                float.TryParse(
                    splitList[i],
                    NumberStyles.Float,
                    CultureInfo.InvariantCulture,
                    out floatArray[i]
                );
            }

            return floatArray;
        }

        /// <summary>
        /// Appends two lines that EvaluateDataLine reads back. For example, item 12 with frame 340
        /// is written as "RefTimeDataItem:12[340", which splits on "[" into exactly two parts.
        /// </summary>
        private static void SaveRefTimeDataItem(string logFilePath, FilePlotLogHandler logHandler)
        {
            using (StreamWriter sw = File.AppendText(logFilePath))
            {
                sw.WriteLine("RefTimeDataItem:" + logHandler.RefTimeDataItem + "[" + logHandler.refTimeFrameNr);
                sw.WriteLine("Notes:" + FileLogNoteTimeslip.SerializeBase64(logHandler.savedNotes));
            }
        }

        /// <summary>
        /// Written with the invariant culture so that EvaluateDataLine's invariant parse reads it
        /// back; for example, 0.05 becomes "LoggingRate:0.05".
        /// </summary>
        private static void SaveLoggingRateToLogFile(string logFilePath, double LoggingRate, ulong CreatedTimestamp)
        {
            using (StreamWriter sw = File.AppendText(logFilePath))
            {
                sw.WriteLine("LoggingRate:" + LoggingRate.ToString(CultureInfo.InvariantCulture).Replace(',', '.'));
                sw.WriteLine("CreatedTimestamp:" + CreatedTimestamp.ToString());
            }
        }

        /// <summary>
        /// EvaluateDataLine applies these values to the table archive only when they are above 0,
        /// so the default 0s from callers are ignored on read.
        /// </summary>
        private static void SaveDimensionDataToLog(string filePath, int rows, int columns)
        {
            using (StreamWriter sw = File.AppendText(filePath))
            {
                sw.WriteLine("Rows:" + rows.ToString());
                sw.WriteLine("Columns:" + columns.ToString());
            }
        }

        /// <summary>
        /// For a zip-compressed log, this rewrites the metadata entry inside the archive. For a
        /// text log, it appends the four metadata lines to the end of the file, where loading
        /// treats them as metadata and not as data rows. Appending again adds another copy, and the
        /// last copy read overrides earlier ones.
        /// </summary>
        public void AddCompareDataToLog()
        {
            try
            {
                // A compressed log that is not a zip gets nothing written on this branch.
                if (isCompressed)
                {
                    if (IsZipLog())
                    {
                        using (var archive = ZipFile.Open(logFilePath, ZipArchiveMode.Update))
                        {
                            SaveMetaDataFileToZipArchive(archive, LoggingRate, CreatedTimestamp, this);
                        }
                    }
                    
                }
                else
                {
                    SaveRefTimeDataItem(logFilePath, this);
                    SaveLoggingRateToLogFile(logFilePath, LoggingRate, CreatedTimestamp);
                }
            }
            catch (Exception)
            {
                // Any exception from either branch ends in this single message; nothing is
                // rethrown.
                MessageBoxHelper.ShowMessage("Save file", "Failed to save log file.", MessageBoxButtons.OK, MessageBoxIcon.Hand, string.Empty, string.Empty, string.Empty, null, null, null);
            }
        }

        /// <summary>
        /// Writes the metadata and version texts to temporary files and adds them to the archive as
        /// entries. With a null logHandler, the reference item and notes lines are left out; rows
        /// and columns default to 0.
        /// </summary>
        public static void SaveMetaDataFileToZipArchive(ZipArchive archive, double loggingRate, ulong createdTimestamp, FilePlotLogHandler logHandler, int rows = 0, int columns = 0)
        {
            // ZipArchive.Entries cannot be read in Create mode, and a newly created archive has no
            // old entry to remove anyway.
            if (archive.Mode != ZipArchiveMode.Create)
            {
                // Look for existing metadata file and remove it if found
                foreach (var entry in archive.Entries)
                {
                    if (entry.FullName.EndsWith(StringLookup.GetString(-766004906), StringComparison.OrdinalIgnoreCase))
                    {
                        // Only the first matching entry is deleted. The break also leaves the loop
                        // before the changed entry collection is enumerated again.
                        entry.Delete(); // Delete the old metadata file
                        break;
                    }
                }
            }

            // Temporarily save the metadata file
            string metadataFilePath = Path.Combine(Path.GetTempPath(), StringLookup.GetString(-766004532));
            // The helper methods append, so any leftover file must be removed first or its old
            // lines would come before the new ones.
            if (File.Exists(metadataFilePath))
                File.Delete(metadataFilePath);

            if (logHandler != null)
                SaveRefTimeDataItem(metadataFilePath, logHandler);
            SaveLoggingRateToLogFile(metadataFilePath, loggingRate, createdTimestamp);
            SaveDimensionDataToLog(metadataFilePath, rows, columns);

            string versionFilePath = Path.Combine(Path.GetTempPath(), StringLookup.GetString(-766004503));
            if (File.Exists(versionFilePath))
                File.Delete(versionFilePath);
            // The version entry's content is whatever DataLogger2.GetLogExtension returns.
            File.WriteAllText(versionFilePath, DataLogger2.GetLogExtension());

            // Add the version file to the archive
            archive.CreateEntryFromFile(versionFilePath, StringLookup.GetString(-766004503));

            // Add the metadata file to the archive
            archive.CreateEntryFromFile(metadataFilePath, Path.GetFileName(metadataFilePath));

            // Clean up files if needed
            if (File.Exists(versionFilePath))
                File.Delete(versionFilePath);
            if (File.Exists(metadataFilePath))
                File.Delete(metadataFilePath);

        }

        /// <summary>
        /// Extracts the first tune entry whose resolved path stays under the temp folder,
        /// overwriting any file already at that path. On success the out parameter holds the full
        /// path; for non-zip logs or when no entry qualifies, it returns false with an empty path.
        /// </summary>
        public bool ExtractEmbeddedTuneFile(out string tuneFilePath)
        {
            if (IsZipLog())
            {
                using (var archive = ZipFile.OpenRead(logFilePath))
                {
                    foreach (var entry in archive.Entries)
                    {
                        // Check if the file is the embedded tune file
                        if (IsTuneEntry(entry))
                        {
                            // Define the absolute path for safety
                            string extractPath = Path.GetFullPath(Path.Combine(Path.GetTempPath(), entry.FullName));

                            // Ensure it stays within the ZIP directory (avoid Zip Slip Attack)
                            if (!extractPath.StartsWith(Path.GetTempPath(), StringComparison.Ordinal))
                                continue; // Skip files attempting to escape the ZIP root

                            entry.ExtractToFile(extractPath, overwrite: true);
                            tuneFilePath = extractPath;
                            return true;
                        }
                    }
                }
            }


            tuneFilePath = string.Empty;
            return false;
        }

        // The compressed log, its text entry and its embedded tune go under hidden names, or under
        // the names that the program's own log writer gives them.
        private bool IsZipLog()
        {
            // The extension is lowercased and tested with Contains rather than equality, so any
            // extension containing either marker counts as a zip log.
            string extension = Path.GetExtension(logFilePath).ToLower();
            return extension.Contains(StringLookup.GetString(-766005150)) || extension.Contains(".fenlelin-zip-log");
        }

        /// <summary>
        /// Case-insensitive suffix match on the entry's full name, checking both the looked-up
        /// suffix and the literal one.
        /// </summary>
        private static bool IsLogEntry(ZipArchiveEntry entry)
        {
            return entry.FullName.EndsWith(StringLookup.GetString(-766005240), StringComparison.OrdinalIgnoreCase) || entry.FullName.EndsWith(".FenleLin-Log", StringComparison.OrdinalIgnoreCase);
        }

        private static bool IsTuneEntry(ZipArchiveEntry entry)
        {
            return entry.FullName.EndsWith(StringLookup.GetString(-766004486), StringComparison.OrdinalIgnoreCase) || entry.FullName.EndsWith(ECUSettingsHandler.TuneFileExtension, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// "Compressed" here means a zip log holding a text log entry or an entry with one of two
        /// other suffixes. The answer is computed once and cached for the lifetime of the handler.
        /// </summary>
        public bool IsCompressed() {
            if (compressedStateFetched)
                return isCompressed;
            if (IsZipLog())
            {
                using (var zip = ZipFile.OpenRead(logFilePath))
                {
                    foreach (ZipArchiveEntry currentFile in zip.Entries)
                    {
                        if (IsLogEntry(currentFile) || currentFile.FullName.EndsWith(StringLookup.GetString(-766005009), StringComparison.OrdinalIgnoreCase) || currentFile.FullName.EndsWith(StringLookup.GetString(-766005196), StringComparison.OrdinalIgnoreCase))
                        {
                            compressedStateFetched = true;
                            isCompressed = true;
                            return isCompressed;
                        }
                    }
                }
            }
            compressedStateFetched = true;
            isCompressed = false;
            return isCompressed;
        }

        /// <summary>
        /// Synchronous text loader. It returns false on an empty file, a zip without a log entry,
        /// or a header label without a numeric bracketed index, and shows a message and returns
        /// false on any exception. It appends to the existing lists, so a second call on the same
        /// instance adds a second copy of the data.
        /// </summary>
        public bool LoadFile(bool legacyImperalLog)
        {
            HighResTimer sw = new HighResTimer();
            HighResTimer totalTimer = new HighResTimer();
            totalTimer.Start();
            StreamReader reader = null;
            ZipArchive archive = null;
            try
            {
                sw.Start();
                if (IsZipLog())
                {
                    archive = ZipFile.OpenRead(logFilePath);
                    var files = archive.Entries;
                    foreach (ZipArchiveEntry file in files)
                    {
                        if (IsLogEntry(file))
                        {
                            reader = new StreamReader(file.Open());
                            break;
                        }
                    }
                    if (reader == null) {
                        MessageBoxHelper.ShowMessage(StringLookup.GetString(-766005053), string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Asterisk, string.Empty, string.Empty, string.Empty, null, null, null);
                        return false;
                    }
                }
                else
                {
                    reader = new StreamReader(logFilePath);
                }

                // Only a zip can be compressed, so archive is set here. The firmware version is
                // read from a settings entry, and if it reaches the looked-up threshold, the
                // imperial conversion below is skipped.
                if (IsCompressed()) {
                    foreach (var file in archive.Entries)
                    {
                        if (file.FullName.EndsWith(StringLookup.GetString(-766005107), StringComparison.OrdinalIgnoreCase) || file.FullName.EndsWith(StringLookup.GetString(-766005103), StringComparison.OrdinalIgnoreCase))
                        {
                            if (ECUSettingsHandler.GetFirmwareVFromFile(new StreamReader(file.Open())) >= StringLookup.GetVersion(-766005057)) {
                                legacyImperalLog = false;
                            }
                            break;
                        }
                    }
                }
                sw.Sample();
                Console.WriteLine(string.Format("CSV_READER: Open file duration: {0} ms", sw.ElapsedTime().TotalMilliseconds));
                sw = new HighResTimer();
                sw.Start();
                string[] delimiterArray2 = new string[] { ";", "\t" };
                // The first line is the header and names one channel per column.
                var line = reader.ReadLine();
                if (line == null)
                    return false;
                var groups = line.Split(delimiterArray2, StringSplitOptions.RemoveEmptyEntries);

                for (var i = 0; i < groups.Length; ++i)
                {
                    var name = groups[i];
                    var primary = -1;
                    // A label like "Engine speed [12]" gives the name "Engine speed" and channel
                    // 12. A label without brackets, or with a non-numeric index such as "[x]",
                    // leaves primary at -1 and aborts the whole load.
                    if (name.Contains("[") && name.Contains("]"))
                    {
                        var arrayIndex = name.Substring(name.IndexOf('['));
                        name = name.Substring(0, name.IndexOf('['));
                        name = name.Trim();
                        if (!int.TryParse(arrayIndex.Replace("[", string.Empty).Replace("]", string.Empty), out primary))
                            primary = -1;
                        
                    }
                    if (primary == -1)
                        return false;
                    dataNamesString.Add(name);
                    dataNames.Add(primary);
                    // Unknown channels keep their column and name but never become valid, so all
                    // value lookups for them return 0.
                    if (rtDataHandler[primary] != null)
                        baseDataNames.Add(primary);
                    if (!dataNamesIndexMap.ContainsKey(primary)) {
                        dataListIndexMap.Add(i, primary);
                        dataNamesIndexMap.Add(primary, i);
                    }
                }
                valueArrayMin = new double[groups.Length];
                valueArrayMax = new double[groups.Length];
                sw.Sample();
                Console.WriteLine(string.Format("CSV_READER: Load data groups: {0} ms", sw.ElapsedTime().TotalMilliseconds));
                sw = new HighResTimer();
                sw.Start();

                var dataValue = reader.ReadLine();
                int counter = 0;
                while (dataValue != null)
                {
                    // Metadata lines are consumed by EvaluateDataLine. Other lines become rows
                    // only if their field count matches the header; because empty fields are
                    // removed by the split, a line with a blank cell has fewer fields and is
                    // dropped.
                    if (!EvaluateDataLine(dataValue))
                    {
                        string[] valueLine = dataValue.Split(delimiterArray2, StringSplitOptions.RemoveEmptyEntries);

                        if (valueLine.Length == groups.Length)
                        {
                            valueArray.Add(SplitLineToFloatArray(valueLine));
                        }
                    }
                    if (counter % 1000 == 0)
                    {
                        Console.WriteLine(counter);
                    }
                    counter++;
                    dataValue = reader.ReadLine();
                }
                reader.Close();
                sw.Sample();
                Console.WriteLine(string.Format("CSV_READER: Load CSV data values: {0} ms", sw.ElapsedTime().TotalMilliseconds));
                sw = new HighResTimer();
                sw.Start();
                //parse data "deserialize" if imperial (all data imported will be converted) (from Imperial to metric)
                if (legacyImperalLog)
                {
                    // Rewrites every valid channel's column in place from display units to ECU
                    // units, using that channel's converter and scale factor.
                    foreach (int channel in dataNames)
                    {
                        if (IsChValid(channel))
                        {
                            int numberIndex = dataNamesIndexMap[channel];
                            IValueConverter converter = RtDataHandler[channel].GetConverter();
                            double referenceValue = RtDataHandler[channel].GetScaleFactor();
                            for (int i = 0; i < valueArray.Count; i++)
                            {
                                valueArray[i][numberIndex] = (float)converter.DisplayValueToECUValue(valueArray[i][numberIndex], referenceValue, true);
                            }
                        }
                    }
                }

                // Each iteration handles one column and writes only that column's slot in the min
                // and max arrays, so iterations share no written state.
                Parallel.For(0, groups.Length, UpdateValueArray);
                //calculate logged time and steps
                if (IsCompressed())
                {
                    // The metadata entry is applied after the rows, so its values win over any
                    // metadata lines found inside the text entry. The first pass evaluates "",
                    // which matches no key.
                    foreach (var file in archive.Entries)
                    {
                        if (file.FullName.EndsWith(StringLookup.GetString(-766004906), StringComparison.OrdinalIgnoreCase))
                        {
                            reader = new StreamReader(file.Open());
                            var tmpLine = "";
                            while (tmpLine != null)
                            {
                                EvaluateDataLine(tmpLine);
                                tmpLine = reader.ReadLine();
                            }
                            break;
                        }
                    }
                }
                if (archive != null)
                    archive.Dispose();

                //calc time values
                // If no time value is found, we use the count value * lograte which will be just an approximation of the time
                var hasTimeItem = IsChValid(498);
                if (!hasTimeItem)
                {
                    // Runs only without channel 498, and may leave LoggingRate unchanged if no
                    // channel yields an estimate.
                    CalcLoggingRate();
                }
                for (int i = 0; i < DataLength; i++)
                {
                    if (hasTimeItem)
                    {
                        double d = GetDataValueNative(498, i);
                        d = d * 0.001d;
                        if (0 > d)
                            d = 0d;
                        if (d == 0d)
                            accumulatedTime += (decimal)LoggingRate;
                        else
                            accumulatedTime += (decimal)d;
                    }
                    else
                    {
                        accumulatedTime += (decimal)LoggingRate;
                    }

                    if (valueTimeArray.Count == 0)
                        accumulatedTime = 0;

                    valueTimeArray.Add(accumulatedTime);
                }

                totalTimer.Sample();
                Console.WriteLine(string.Format("CSV_READER: CalculateMaxAndValue: {0} ms", totalTimer.ElapsedTime().TotalMilliseconds));
                return true;
            }
            catch
            {
                MessageBoxHelper.ShowMessage("Loading data", "Error while loading data. File may be corrupt", MessageBoxButtons.OK, MessageBoxIcon.Hand, string.Empty, string.Empty, string.Empty, null, null, null);
            }
            return false;
        }

        /// <summary>
        /// Estimates LoggingRate as the slope of a counter channel against row index, sampling
        /// every tenth row. It tries channel 260, then 124, then 69. Only a successful estimate
        /// changes LoggingRate and marks it valid.
        /// </summary>
        private void CalcLoggingRate()
        {
            bool foundTimeValue = false;
            // We need to init it, because C# is complaining, even though
            // it should be definitely initialized with a value after the first if statement
            double timestep = 0;
            foundTimeValue = false;
            if (IsChValid(260))
            {
                double oldValue = 0;
                double newValue = 0;
                int oldTimeStampMs = 0;
                int d = 0;
                // Looks for the first sampled row with a value strictly between 0 and 2. If none
                // is found, d ends past the data, the next loop does nothing, and the slope check
                // fails.
                for (d = 0; d < DataLength; d = d + 10)
                {
                    double countValue = GetDataValueNative(260, d);
                    if (countValue > 0)
                    {
                        if (2.0 > countValue)
                        {
                            oldValue = countValue;
                            oldTimeStampMs = d;
                            break;
                        }
                    }
                }

                // Advances while the value does not decrease and stays at or below 20. For
                // example, starting with 1.0 at row 30 and stepping until row 230 reads 21,
                // newValue is 20 (from row 220) and d is 230, so the slope is (20 - 1) / (230 -
                // 30) = 0.095.
                for (; d < DataLength; d = d + 10)
                {
                    var currentCount = GetDataValueNative(260, d);

                    if (newValue > currentCount)
                        break;

                    if (currentCount > 20)
                        break;

                    newValue = currentCount;
                }
                // The slope needs an increase and a span of more than 20 rows. The span is
                // measured to the row that stopped the loop, not to the row newValue came from.
                if (newValue > oldValue && d - oldTimeStampMs > 20)
                {
                    var stepsPerCount = (newValue - oldValue) / (d - oldTimeStampMs);

                    Console.WriteLine(String.Format("Estimated timestep per count: {0:0.00}ms", stepsPerCount));

                    foundTimeValue = true;
                    timestep = stepsPerCount;
                }
            }
            if (foundTimeValue == false && IsChValid(124))
            {
                // This fallback starts at row 0 whatever its value, stops at a decrease or at a
                // value above 3000, and divides the increase by the stopping row index.
                var oldSysCount = GetDataValueNative(124, 0);
                var newSysCount = oldSysCount;
                int d;
                for (d = 0; d < DataLength; d += 10)
                {
                    double currentCount = GetDataValueNative(124, d);

                    if (newSysCount > currentCount)
                        break;

                    if (currentCount > 3000)
                        break;

                    newSysCount = currentCount;
                }
                if (newSysCount > oldSysCount && d > 20)
                {
                    double stepsPerCount = (newSysCount - oldSysCount) / d;

                    Console.WriteLine(String.Format("Estimated timestep per SysCount: {0:0.00}ms", stepsPerCount));

                    foundTimeValue = true;
                    timestep = stepsPerCount;
                }
            }

            //Fallback: time
            if (foundTimeValue == false && IsChValid(69))
            {
                // maxValue holds the first sampled value of at least 10, which becomes the start
                // of the slope; tmpValue tracks the last accepted value after it.
                double maxValue = 0;
                double tmpValue = 0;
                int startArray = 0;
                double value;
                int i;
                for (i = 0; i < DataLength; i += 10)
                {
                    value = GetDataValueNative(69, i);
                    if (value >= 10)
                    {
                        maxValue = value;
                        startArray = i;
                        break;
                    }
                }
                //last data
                for (; i < DataLength; i += 10)
                {
                    value = GetDataValueNative(69, i);
                    if (tmpValue > value || value > 3000)
                        break;
                    tmpValue = value;
                }
                if (tmpValue > maxValue && i - startArray > 20)
                {
                    var stepsPerCount = (tmpValue - maxValue) / (i - startArray);

                    Console.WriteLine(String.Format("Estimated timestep per time: {0:0.00}ms", stepsPerCount));

                    foundTimeValue = true;
                    timestep = stepsPerCount;
                }
            }
            if (foundTimeValue)
            {
                LoggingRate = timestep;
                LoggingRateValid = true;
            }
        }

        /// <summary>
        /// Checks the keys in a fixed order with Contains, so a line is handled by the first key it
        /// contains. It returns true for any recognised key even when the value fails to parse, and
        /// false for all other lines, which marks them as data.
        /// </summary>
        private bool EvaluateDataLine(string input)
        {
            if (input.Contains("RefTimeDataItem:"))
            {
                string itemsString = input.Replace("RefTimeDataItem:", string.Empty);
                var stringList = itemsString.Split(new string[] { "[" }, StringSplitOptions.RemoveEmptyEntries);
                if (stringList.Length == 2)
                {
                    // int.Parse throws on non-numeric parts; in LoadFile that ends the load with
                    // the error message. refTimeFrameNr is set through the field, which skips the
                    // range check in the RefTimeFrameNr setter. A line with no "[" gives one part
                    // and is ignored.
                    RefTimeDataItem = int.Parse(stringList[0]);
                    refTimeFrameNr = int.Parse(stringList[1]);
                }
            }
            else if (input.Contains("Notes:"))
            {
                var notesstr = input.Replace("Notes:", string.Empty);
                savedNotes = FileLogNoteTimeslip.DeserializeCreate(notesstr);
            }
            else if (input.Contains("Columns:"))
            {
                if (int.TryParse(input.Replace("Columns:", string.Empty), out int columns))
                {
                    if (columns > 0 && tableArchive != null)
                        tableArchive.SetFlags(columns);
                }
            }
            else if (input.Contains("Rows:"))
            {
                if (int.TryParse(input.Replace("Rows:", string.Empty), out int rows))
                {
                    if (rows > 0 && tableArchive != null)
                        tableArchive.SetVersion(rows);
                }
            }
            else if (input.Contains("LoggingRate:"))
            {
                if (double.TryParse(input.Replace("LoggingRate:", string.Empty), NumberStyles.Float, CultureInfo.InvariantCulture, out double logRate))
                {
                    LoggingRateValid = true;
                    LoggingRate = logRate;
                }
                else
                {
                    // An unparseable rate resets to the default and marks the rate invalid, so
                    // GetTimestamp falls back to showing sample counts.
                    LoggingRate = 0.05;
                    LoggingRateValid = false;
                }
            }
            else if (input.Contains("CreatedTimestamp:"))
            {
                if (ulong.TryParse(input.Replace("CreatedTimestamp:", string.Empty), out ulong timestamp))
                {
                    CreatedTimestamp = timestamp;
                }
            }
            else
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Obsolete
        /// Deprecated in favour of SetChMinValue
        /// </summary>
        /// <param name="chNr"></param>
        /// <param name="val"></param>
        public void SetChMinValue_OLD(int chNr, double val)
        {
            // Invalid channels are ignored; the value lands in the channel's first column, in
            // stored units.
            if (IsChValid(chNr))
                valueArrayMin[dataNamesIndexMap[chNr]] = val;
        }

        /// <summary>
        /// Obsolete
        /// Deprecated in favour of SetChMaxValue
        /// </summary>
        /// <param name="chNr"></param>
        /// <param name="val"></param>
        public void SetChMaxValue_OLD(int chNr, double val)
        {
            if (IsChValid(chNr))
                valueArrayMax[dataNamesIndexMap[chNr]] = val;
        }

        public List<int> GetAllChannels()
        {
            // Returns the live list, in column order, including duplicates and channels that are
            // not valid.
            return dataNames;
        }
        public bool IsChValid(int chNr)
        {
            return baseDataNames.Contains(chNr);
        }
        public int DataLength
        {
            // A given load fills only one of the two stores, so this is the sample count of
            // whichever one was loaded.
            get { return valueArray.Count + compressedGrid.GetLength(); }
        }

        /// <summary>
        /// Converts a stored value of a given ECU channel to its display value.
        /// </summary>
        /// <param name="chNr">The channel number (ECU register ID).</param>
        /// <param name="val">The stored value of the channel.</param>
        /// <returns>
        /// The value converted to its display value using the ECU-specific scaling.
        /// </returns>
        /// <remarks>
        /// For compressed data (IsCompressedFormat = true), the value is first multiplied by the channel's scale factor.
        /// </remarks>
        private double GetDisplayValueAtIndex(int chNr, double val)
        {
            // For example, with a scale factor of 0.1 a stored compressed value of 250 becomes 25
            // before the converter turns it into a display value.
            if (IsCompressedFormat)
            {
                double temp = RtDataHandler[chNr].GetScaleFactor() * val;
                return RtDataHandler[chNr].GetConverter().ECUValueToDisplayValue(temp, RtDataHandler[chNr].GetScaleFactor());
            }
            else
                return RtDataHandler[chNr].GetConverter().ECUValueToDisplayValue(val, RtDataHandler[chNr].GetScaleFactor());
        }

        public double GetDataValueNative(int chNr, int dataPtr)
        {
            // Returns the stored ECU value, or 0 for an invalid channel. An out-of-range dataPtr
            // makes the valueArray indexer throw.
            if (IsChValid(chNr))
            {
                if (IsCompressedFormat)
                    return compressedGrid[dataPtr][dataNamesIndexMap[chNr]] * RtDataHandler[chNr].GetScaleFactor();
                else
                    return valueArray[dataPtr][dataNamesIndexMap[chNr]];
            }
            else
                return 0;
        }
        public double GetDataValue(int chNr, int dataPtr)
        {
            // Same lookup as GetDataValueNative, but the value is passed through
            // GetDisplayValueAtIndex to get display units; invalid channels give 0.
            if (IsChValid(chNr))
            {
                if (IsCompressedFormat)
                    return GetDisplayValueAtIndex(chNr, compressedGrid[dataPtr][dataNamesIndexMap[chNr]]);
                else
                    return GetDisplayValueAtIndex(chNr, valueArray[dataPtr][dataNamesIndexMap[chNr]]);
            }
            else
                return 0;
        }
        public decimal GetAccumulatedTime(int dataPtr)
        {
            // Returns 0 until the time axis has been built. After that, an out-of-range dataPtr
            // throws from the list indexer.
            if (valueTimeArray.Count >= 1)
            {
                return valueTimeArray[dataPtr];
            }
            return 0;
        }
        
        public int FindDataPtFromTime(decimal time)
        {
            // On an exact match this returns that index; otherwise the complement gives the
            // insertion point. With the axis 0, 0.05, 0.10, 0.14, a time of 0.07 returns 2, and a
            // time past 0.14 returns 4, which is one past the last sample.
            int idx = valueTimeArray.BinarySearch(time);
            return idx >= 0 ? idx : ~idx;
        }

        public string GetDataValueString(int chNr, int dataPtr)
        {
            if (IsChValid(chNr))
            {
                // Valid channels use the channel's own formatting; invalid ones fall through to
                // the 0 that GetDataValue returns.
                return RtDataHandler[chNr].FormatValue(GetDataValue(chNr, dataPtr));
            }
            else
                return GetDataValue(chNr, dataPtr).ToString();
        }
        public string GetChName(int chNr)
        {
            if (IsChValid(chNr))
            {
                // Returns the label text before the bracket, for the channel's first column.
                return dataNamesString[dataNamesIndexMap[chNr]];
            }
            else
                return "N/A";
        }

        /// <summary>
        /// Obsolete
        /// Determines the max data that has been registered for this channel
        /// </summary>
        /// <param name="chNr"></param>
        /// <returns></returns>
        public double GetMaxValue_OLD(int chNr)
        {
            // Invalid channels get 1. Otherwise the first group containing the channel supplies
            // the largest maximum among its mapped members, starting from 0, converted with this
            // channel's converter.
            if (!IsChValid(chNr))
                return 1;

            foreach (var valueLists in ValueGroupList)
            {
                if (!valueLists.Contains(chNr))
                    continue;

                double tmp = 0;
                foreach (var group in valueLists) {
                    if (dataNamesIndexMap.ContainsKey(group) && valueArrayMax[dataNamesIndexMap[group]] > tmp)
                        tmp = valueArrayMax[dataNamesIndexMap[group]];
                }

                return GetDisplayValueAtIndex(chNr, tmp);
            }
            return GetDisplayValueAtIndex(chNr, valueArrayMax[dataNamesIndexMap[chNr]]);
        }

        /// <summary>
        /// Determines the min value of that channel from the loaded file data
        /// </summary>
        /// <param name="chNr"></param>
        public double GetMinValue(int chNr)
        {
            // Try using updated minimum value calculation over all channels
            if (compressedGrid.GetLength() > 0)
            {
                // For compressed logs, a cached value set through SetChMinValue takes priority
                // over the grid's minimum.
                if (minValueCache.ContainsKey(chNr))
                    return minValueCache[chNr];

                // Fallback try without cache
                if (IsChValid(chNr))
                    return GetDisplayValueAtIndex(chNr, compressedGrid.GetScaledMin(dataNamesIndexMap[chNr], RtDataHandler[chNr].GetScaleFactor()));

                return 0;
            }

            // Fallback
            return GetMinValue_OLD(chNr);
        }

        /// <summary>
        /// Determines the max value of that channel from the loaded file data
        /// </summary>
        /// <param name="chNr"></param>
        public double GetMaxValue(int chNr)
        {
            // For compressed logs, a cached maximum wins; otherwise the grid's raw maximum is
            // scaled and converted by GetDisplayValueAtIndex.
            if (compressedGrid.GetLength() > 0)
            {
                if (maxValueCache.ContainsKey(chNr))
                    return maxValueCache[chNr];

                // Fallback try without cache
                if (IsChValid(chNr))
                    return GetDisplayValueAtIndex(chNr, compressedGrid.GetMax(dataNamesIndexMap[chNr]));

                return 0;
            }

            // Fallback
            return GetMaxValue_OLD(chNr);
        }

        /// <summary>
        /// Sets the min value of that channel from the loaded file data
        /// </summary>
        /// <param name="chNr"></param>
        /// <param name="val"></param>
        public void SetChMinValue(int chNr, double val)
        {
            if (!IsChValid(chNr))
                return;

            // Compressed logs store the value in the cache, which GetMinValue returns unchanged.
            // Text logs write the per-column array, whose value GetMinValue_OLD passes through
            // GetDisplayValueAtIndex on read.
            if (compressedGrid.GetLength() > 0)
            {
                // Update or set cache entry
                if (minValueCache.ContainsKey(chNr))
                    minValueCache[chNr] = val;
                else
                    minValueCache.Add(chNr, val);
                return;
            }

            // Fallback
            SetChMinValue_OLD(chNr, val);
        }

        /// <summary>
        /// Sets the max value of that channel from the loaded file data
        /// </summary>
        /// <param name="chNr"></param>
        /// <param name="val"></param>
        public void SetChMaxValue(int chNr, double val)
        {
            if (!IsChValid(chNr))
                return;

            // Same split as SetChMinValue: cached and returned unchanged for compressed logs,
            // written to the per-column array for text logs.
            if (compressedGrid.GetLength() > 0)
            {
                // Update or set cache entry
                if (maxValueCache.ContainsKey(chNr))
                    maxValueCache[chNr] = val;
                else
                    maxValueCache.Add(chNr, val);
                return;
            }

            // Fallback
            SetChMaxValue_OLD(chNr, val);
        }
        /// <summary>
        /// Invalid channels get 0. Otherwise the first group containing the channel supplies the
        /// smallest minimum among its mapped members, starting from 0, converted with this
        /// channel's converter.
        /// </summary>
        public double GetMinValue_OLD(int chNr)
        {
            if (!IsChValid(chNr))
                return 0;

            foreach (var valueLists in ValueGroupList)
            {
                if (!valueLists.Contains(chNr))
                    continue;

                double tmp = 0;
                foreach (var group in valueLists) {
                    if (dataNamesIndexMap.ContainsKey(group) && tmp > valueArrayMin[dataNamesIndexMap[group]])
                        tmp = valueArrayMin[dataNamesIndexMap[group]];
                }

                return GetDisplayValueAtIndex(chNr, tmp);
            }
            return GetDisplayValueAtIndex(chNr, valueArrayMin[dataNamesIndexMap[chNr]]);
        }
        /// <summary>
        /// Adds one node per output group that is not flagged as dev data. Each node holds only the
        /// valid channels, with the channel number stored in Tag, and groups that end up empty are
        /// left out.
        /// </summary>
        public void FillChannelTreeView(ref CheckTreeView TreeV, List<int> currentIndexList)
        {
            foreach(int index in RtDataHandler.GetGroupList(ECURealtimeDataHandler.ChannelGroupKind.OUTPUT)) {
                if (RtDataHandler.GetGroupIsDevData(index))
                    continue;

                TreeNode newGroup = new TreeNode(RtDataHandler.GetGroupName(index));
                foreach (int i in RtDataHandler.GetGroupMatchItemsIndexList(index, true, ECURealtimeDataHandler.ChannelGroupKind.OUTPUT)) {
                    if(IsChValid(i)) {
                        TreeNode newDataName = new TreeNode(RtDataHandler[i].GetFullLabel());
                        newDataName.Tag = i;
                        newGroup.Nodes.Add(newDataName);
                    }
                }
                if(newGroup.Nodes.Count != 0)
                    TreeV.Nodes.Add(newGroup);
            }            
        }
        public int getChFromName(string strName)
        {
            // Returns the matched item's GetResolution value, or 0 when no item has that name.
            EcuParameter rtDaItem = RtDataHandler.GetItemFromName(strName);
            if (rtDaItem != null)
                return rtDaItem.GetResolution();
            return 0;
        }
        public int RefTimeFrameNr
        {
            get { return refTimeFrameNr; }
            // Values at or beyond DataLength wrap to 0; negative values are kept as given.
            set { refTimeFrameNr = value; if (refTimeFrameNr >= DataLength) refTimeFrameNr = 0; }
        }
        public int RefTimeDataItem
        {
            get { return refTimeDataItem; }
            set { refTimeDataItem = value; }
        }
        public double LoggingRate
        {
            get { return loggingRate; }
            set { loggingRate = value; }
        }
        public bool LoggingRateValid
        {
            get { return loggingRateValid; }
            set { loggingRateValid = value; }
        }
        public ulong CreatedTimestamp
        {
            get { return createdTimestamp; }
            set { createdTimestamp = value; }
        }

        /// <summary>
        /// For example, 3725.5 s gives "1:02:05.500", 65.25 s gives "01:05.250", and -1.5 s gives
        /// "-01.500". The sign comes from the total, and each component is printed as an absolute
        /// value.
        /// </summary>
        public static string FormatSecondsAsTime(double seconds)
        {
            var dateTime = TimeSpan.FromSeconds(seconds);

            var timeString = string.Empty;

            if (0.0 > dateTime.TotalMilliseconds)
                timeString += '-';

            if (Math.Abs(dateTime.Hours) > 0)
                timeString += string.Format("{0:D1}:", Math.Abs(dateTime.Hours));

            if (Math.Abs(dateTime.Minutes) > 0)
                timeString += string.Format("{0:D2}:", Math.Abs(dateTime.Minutes));

            timeString += string.Format("{0:D2}.{1:D3}", Math.Abs(dateTime.Seconds), Math.Abs(dateTime.Milliseconds));
            return timeString;

        }
        public string GetTimestamp(int dataPtr)
        {
            // Indexes past the data give an empty string rather than an exception.
            if (dataPtr >= DataLength)
            {
                return string.Empty;
            }
            if (RefTimeDataItem == -1 || !IsChValid(RefTimeDataItem))
            {
                // Without a reference channel, the time is the axis difference from the reference
                // frame. If the rate is not valid, the result is a sample count instead; for
                // example, sample 120 with reference frame 100 shows "20".
                decimal timeLog = GetAccumulatedTime(dataPtr) - GetAccumulatedTime(RefTimeFrameNr);
                if (LoggingRateValid)
                {
                    return FormatSecondsAsTime((double)timeLog);
                }
                else
                    return (dataPtr - RefTimeFrameNr).ToString();
            }
            else
            {
                if (refTimeFrameNr >= DataLength)
                    refTimeFrameNr = 0;
                // With a reference channel, the difference of its display values is shown as
                // seconds. The frame is wrapped to 0 first, since EvaluateDataLine can set it past
                // the data.
                return FormatSecondsAsTime(GetDataValue(RefTimeDataItem, dataPtr) - GetDataValue(RefTimeDataItem, refTimeFrameNr));
            }
        }
        /// <summary>
        /// The seconds GetTimestamp shows for a sample: from the reference channel when there is a
        /// valid one, else from the accumulated time axis, both relative to the reference frame.
        /// </summary>
        public double GetTimeStampValue(int dataPtr)
        {
            if (RefTimeDataItem == -1 || !IsChValid(RefTimeDataItem))
            {
                return (double)(GetAccumulatedTime(dataPtr) - GetAccumulatedTime(RefTimeFrameNr));
            }
            if (refTimeFrameNr >= DataLength)
                refTimeFrameNr = 0;
            return GetDataValue(RefTimeDataItem, dataPtr) - GetDataValue(RefTimeDataItem, refTimeFrameNr);
        }
        /// <summary>
        /// Async loader that also handles compressed table data read through TableArchive into a
        /// ShortGrid. Cancellation from the token is rethrown to the caller; any other failure
        /// shows a message and returns false.
        /// </summary>
        public async Task<bool> LoadFileAsync(bool legacyImperalLog, CancellationToken ct)
        {
            tableArchive = new TableArchive();
            ProgressCounter progress = new ProgressCounter();
            HighResTimer sw = new HighResTimer();
            HighResTimer totalTimer = new HighResTimer();
            // The progress scale uses the rate held when the call starts, before any metadata from
            // this file is read.
            progress.Scale = LoggingRate;
            totalTimer.Start();

            StreamReader reader = null;
            ZipArchive archive = null;
            try
            {
                sw.Start();
                if (IsZipLog())
                {
                    archive = ZipFile.OpenRead(logFilePath);
                    foreach (ZipArchiveEntry file in archive.Entries)
                    {
                        if (IsLogEntry(file))
                        {
                            // The maximum is the entry's uncompressed length. Progress then grows
                            // by each line's character count, which does not include line breaks.
                            progress.Maximum = file.Length;
                            reader = new StreamReader(file.Open());
                            IsCompressedFormat = false;
                            break;
                        }
                        // The loop stops at the first entry of either kind, so the order of
                        // entries in the archive decides between text and compressed data.
                        if (file.FullName.EndsWith(StringLookup.GetString(-766005221), StringComparison.OrdinalIgnoreCase) || file.FullName.EndsWith(StringLookup.GetString(-766005191), StringComparison.OrdinalIgnoreCase) || file.FullName.EndsWith(StringLookup.GetString(-766005196), StringComparison.OrdinalIgnoreCase))
                        {
                            tableArchive.DataStream = file.Open();
                            IsCompressedFormat = true;
                            break;
                        }
                    }
                    // Reaching this point with neither a reader nor a compressed stream means the
                    // archive had no usable entry.
                    if (reader == null && !IsCompressedFormat)
                    {
                        MessageBoxHelper.ShowMessage(StringLookup.GetString(-766005053), string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Asterisk, string.Empty, string.Empty, string.Empty, null, null, null);
                        return false;
                    }
                }
                else if (logFilePath.EndsWith(StringLookup.GetString(-766005009)) || logFilePath.EndsWith(StringLookup.GetString(-766005196)))
                {
                    tableArchive.DataStream = new FileStream(logFilePath, FileMode.Open, FileAccess.Read);
                    IsCompressedFormat = true;
                }
                else
                {
                    reader = new StreamReader(logFilePath);
                }

                // A plain compressed file that is not a zip reports false here, so archive, which
                // is null in that case, is not touched.
                if (IsCompressed())
                {
                    foreach (var file in archive.Entries)
                    {
                        if (file.FullName.EndsWith(StringLookup.GetString(-766005107), StringComparison.OrdinalIgnoreCase) || file.FullName.EndsWith(StringLookup.GetString(-766005103), StringComparison.OrdinalIgnoreCase))
                        {
                            if (ECUSettingsHandler.GetFirmwareVFromFile(new StreamReader(file.Open())) >= StringLookup.GetVersion(-766005057))
                            {
                                legacyImperalLog = false;
                            }
                            break;
                        }
                    }
                }
                sw.Sample();
                Console.WriteLine(string.Format("CSV_READER: Open file duration: {0} ms", sw.ElapsedTime().TotalMilliseconds));
                sw = new HighResTimer();
                sw.Start();

                string dataValue = string.Empty;
                if (IsCompressedFormat)
                {
                    // Metadata is read before decompression, so the Rows and Columns values reach
                    // the table archive through SetVersion and SetFlags before LoadCompressedAsync
                    // runs.
                    if (IsCompressed())
                    {
                        foreach (var file in archive.Entries)
                        {
                            if (file.FullName.EndsWith(StringLookup.GetString(-766004906), StringComparison.OrdinalIgnoreCase))
                            {
                                StreamReader metadataReader = new StreamReader(file.Open());
                                var tmpLine = "";
                                while (tmpLine != null)
                                {
                                    EvaluateDataLine(tmpLine);
                                    tmpLine = metadataReader.ReadLine();
                                }
                                break;
                            }
                        }
                    }

                    tableArchive.AddReadProgress(OnReadProgress);
                    // The cancellation token is passed through, so a cancelled read surfaces as
                    // OperationCanceledException and is rethrown below.
                    short[][] tmpData = await tableArchive.LoadCompressedAsync(ct);
                    compressedGrid = new ShortGrid(tmpData);
                    dataGroup = tableArchive.GetSeriesLabels();
                    // Same label parsing as the text header. An exception here is swallowed and
                    // leaves the maps partly filled, while a label without a valid bracketed index
                    // still aborts with false.
                    try
                    {
                        for (int i = 0; i < dataGroup.Length; i++)
                        {
                            var name = dataGroup[i];
                            var primary = -1;
                            if (name.Contains("[") && name.Contains("]"))
                            {
                                var arrayIndex = name.Substring(name.IndexOf('['));
                                name = name.Substring(0, name.IndexOf('['));
                                name = name.Trim();
                                if (!int.TryParse(arrayIndex.Replace("[", string.Empty).Replace("]", string.Empty), out primary))
                                    primary = -1;
                            }
                            if (primary == -1)
                            {
                                return false;
                            }
                            dataNamesString.Add(name);
                            dataNames.Add(primary);
                            if (RtDataHandler[primary] != null)
                                baseDataNames.Add(primary);
                            if (!dataNamesIndexMap.ContainsKey(primary))
                            {
                                dataListIndexMap.Add(i, primary);
                                dataNamesIndexMap.Add(primary, i);
                            }
                        }
                    }
                    catch (Exception) { }
                }
                else
                {
                    var line = reader.ReadLine();
                    if (line == null)
                        return false;
                    dataGroup = line.Split(delimiterArray, StringSplitOptions.RemoveEmptyEntries);
                    for (int i = 0; i < dataGroup.Length; i++)
                    {
                        var name = dataGroup[i];
                        var primary = -1;
                        if (name.Contains("[") && name.Contains("]"))
                        {
                            var arrayIndex = name.Substring(name.IndexOf('['));
                            name = name.Substring(0, name.IndexOf('['));
                            name = name.Trim();
                            if (!int.TryParse(arrayIndex.Replace("[", string.Empty).Replace("]", string.Empty), out primary))
                                primary = -1;
                        }
                        if (primary == -1)
                            return false;
                        dataNamesString.Add(name);
                        dataNames.Add(primary);
                        if (RtDataHandler[primary] != null)
                            baseDataNames.Add(primary);
                        if (!dataNamesIndexMap.ContainsKey(primary))
                        {
                            dataListIndexMap.Add(i, primary);
                            dataNamesIndexMap.Add(primary, i);
                        }
                    }
                    sw.Sample();
                    Console.WriteLine(string.Format("CSV_READER: Load data groups: {0} ms", sw.ElapsedTime().TotalMilliseconds));
                    sw = new HighResTimer();
                    sw.Start();
                    // The min and max arrays exist only for text logs; compressed ranges come from
                    // the grid and the caches.
                    valueArrayMin = new double[dataGroup.Length];
                    valueArrayMax = new double[dataGroup.Length];

                    dataValue = await reader.ReadLineAsync();
                    int counter = 0;
                    while (dataValue != null)
                    {
                        try
                        {
                            progress.Value += dataValue.Length;
                            // Unlike LoadFile, a short line is kept, with its missing trailing
                            // fields left as 0. A line with more fields than the header overflows
                            // row, and the catch drops it.
                            string[] valueLine = dataValue.Split(delimiterArray, StringSplitOptions.RemoveEmptyEntries);
                            float[] row = new float[dataGroup.Length];
                            for (int k = 0; k < valueLine.Length; k++)
                            {
                                float parsed;
                                float.TryParse(valueLine[k], NumberStyles.Float, CultureInfo.InvariantCulture, out parsed);
                                row[k] = parsed;
                            }
                            // Each line is parsed before this check, but metadata lines are
                            // applied to the handler's fields instead of being kept as rows.
                            // counter counts only the rows that are kept.
                            if (!EvaluateDataLine(dataValue))
                            {
                                valueArray.Add(row);
                                counter++;
                            }
                        }
                        catch (Exception) { }

                        dataValue = await reader.ReadLineAsync();
                        // This fires whenever counter is a multiple of 1000, including for every
                        // line read while no row has been kept yet.
                        if (counter % 1000 == 0)
                        {
                            Console.WriteLine(StringLookup.GetString(-766004952) + valueArray.Count.ToString());
                            if (OnDataReading != null)
                                OnDataReading(progress, EventArgs.Empty);
                        }
                    }
                    reader.Close();

                    if (legacyImperalLog)
                    {
                        foreach (int channel in dataNames)
                        {
                            if (IsChValid(channel))
                            {
                                int numberIndex = dataNamesIndexMap[channel];
                                IValueConverter converter = RtDataHandler[channel].GetConverter();
                                double referenceValue = RtDataHandler[channel].GetScaleFactor();
                                for (int i = 0; i < valueArray.Count; i++)
                                {
                                    valueArray[i][numberIndex] = (float)converter.DisplayValueToECUValue(valueArray[i][numberIndex], referenceValue, true);
                                }
                            }
                        }
                    }
                    // Here dataNamesString.Count equals the number of header columns, so there is
                    // one iteration per column.
                    Parallel.For(0, dataNamesString.Count, UpdateValueArrayCompressedList);
                }

                sw.Sample();
                Console.WriteLine(string.Format("CSV_READER: Load CSV data values: {0} ms", sw.ElapsedTime().TotalMilliseconds));
                sw = new HighResTimer();
                sw.Start();

                // For compressed zips this reads the metadata entry a second time, which
                // re-applies the same values after loading.
                if (IsCompressed())
                {
                    foreach (var file in archive.Entries)
                    {
                        if (file.FullName.EndsWith(StringLookup.GetString(-766004906), StringComparison.OrdinalIgnoreCase))
                        {
                            StreamReader metadataReader = new StreamReader(file.Open());
                            var tmpLine = "";
                            while (tmpLine != null)
                            {
                                EvaluateDataLine(tmpLine);
                                tmpLine = metadataReader.ReadLine();
                            }
                            break;
                        }
                    }
                }
                if (archive != null)
                    archive.Dispose();

                //calc time values
                // If no time value is found, we use the count value * lograte which will be just an approximation of the time
                var hasTimeItem = IsChValid(498);
                if (!hasTimeItem)
                {
                    CalcLoggingRate();
                }
                for (int i = 0; i < DataLength; i++)
                {
                    if (hasTimeItem)
                    {
                        // Same time-axis rule as LoadFile: channel 498 steps are scaled by 0.001,
                        // non-positive steps fall back to the logging rate, and the first sample
                        // is forced to 0.
                        double d = GetDataValueNative(498, i) * 0.001d;
                        if (0 > d)
                            d = 0d;
                        if (d == 0d)
                            accumulatedTime += (decimal)LoggingRate;
                        else
                            accumulatedTime += (decimal)d;
                    }
                    else
                    {
                        accumulatedTime += (decimal)LoggingRate;
                    }

                    if (valueTimeArray.Count == 0)
                        accumulatedTime = 0;

                    valueTimeArray.Add(accumulatedTime);
                }

                totalTimer.Sample();
                Console.WriteLine(string.Format("CSV_READER: CalculateMaxAndValue: {0} ms", totalTimer.ElapsedTime().TotalMilliseconds));
                return true;
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (Exception)
            {
                MessageBoxHelper.ShowMessage("Loading data", "Error while loading data. File may be corrupt", MessageBoxButtons.OK, MessageBoxIcon.Hand, string.Empty, string.Empty, string.Empty, null, null, null);
            }
            return false;
        }

        /// <summary>
        /// Forwards table archive read progress to this handler's OnDataReading subscribers,
        /// passing the original sender and arguments.
        /// </summary>
        private void OnReadProgress(object sender, EventArgs e)
        {
            if (OnDataReading != null)
                OnDataReading(sender, e);
        }

        /// <summary>
        /// Drops both sample stores and the time axis, then forces a collection so the large arrays
        /// are freed. After this, DataLength and the value lookups throw, so the handler should not
        /// be used again.
        /// </summary>
        public void Clear()
        {
            valueArray = null;
            compressedGrid = null;
            valueTimeArray = null;
            GC.Collect();
        }

        private void UpdateValueArray(int i)
        {
            // Scans every row for one column. The max starts from the array's current value of 0,
            // and the min is updated only while it is not float.MinValue.
            for (int j = 0; j < valueArray.Count; j++)
            {
                double tmpValue = valueArray[j][i];
                if (tmpValue > valueArrayMax[i])
                    valueArrayMax[i] = tmpValue;
                if (valueArrayMin[i] > tmpValue && valueArrayMin[i] != float.MinValue)
                    valueArrayMin[i] = tmpValue;
            }
        }

        /// <summary>
        /// Computes the range of one column over valueArray rows. It skips empty rows and
        /// float.MinValue entries, and a row that throws, for example by being shorter than the
        /// column index, is ignored.
        /// </summary>
        private void UpdateValueArrayCompressedList(int i)
        {
            double tmpValue = double.MinValue;

            // Go through all rows
            for (int j = 0; j < valueArray.Count; j++)
            {
                try
                {
                    // if the row is empty skip
                    if (0 >= valueArray[j].Length)
                    {
                        continue;
                    }

                    tmpValue = valueArray[j][(ushort)i];

                    // If not found, skip
                    if (tmpValue == float.MinValue)
                        continue;

                    // Update max
                    if (tmpValue > valueArrayMax[i])
                        valueArrayMax[i] = tmpValue;

                    // Update min
                    if (valueArrayMin[i] > tmpValue)
                        valueArrayMin[i] = tmpValue;
                }
                catch (Exception) { }
            }
        }
    }
}
