/*
 * Writes ECU channel values as text rows, either to a plain or CSV file or to a zip archive that
 * also holds a settings file, metadata and the log entry. CreateAndOpenLog, or
 * ShowFileDialogAndOpenLog in front of it, closes any previous log, chooses the format from the
 * file name, fixes the channel list and writes the header row. LogCurrent,
 * LogRangeFromRTLogHandler and LogLineAsString then append rows in that column order, and StopLog
 * closes the stream and then the archive. Row writes do nothing while no log is open.
 */
using FenleLin.Controls.LogPlotControl;
using FenleLin.ECUCom;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Windows.Forms;

namespace FenleLin.Helpers
{
    public class LogFileWriter
    {
        public bool logFileOpen = false;
        public String currentLogFileName { get; private set; }
        private bool isCompressedLog = false;
        public StreamWriter logFileStream;
        public ZipArchive zipFile;
        /// <summary>
        /// Copy of the requested channel indices. It fixes the column order for the header and for
        /// every row after it.
        /// </summary>
        private List<int> chListToLog = new List<int>();

        public bool CSVFormat { get; private set; } = false;
        /// <summary>
        /// A tab for the FenleLin formats and a comma for CSV.
        /// </summary>
        public String SeperatorChar { get; private set; } = "\t";

        public static string GetSaveFileName()
        {
            String retName = "Embedded Tune";
            if (main.Main.ActiveSaveFileValid)
                retName = main.Main.ActiveSaveFile;


            DateTime tempDate = DateTime.Now;
            retName = Path.GetFileName(retName) + " " + String.Format("{0:0000}-{1:00}-{2:00}_{3:00}{4:00}{5:00}", tempDate.Year, tempDate.Month, tempDate.Day, tempDate.Hour, tempDate.Minute, tempDate.Second);

            return retName;
        }

        public static String GetDefaultLogFileName()
        {
            DateTime tempDate = DateTime.Now;
            return String.Format("log_{0:0000}-{1:00}-{2:00}_{3:00}{4:00}{5:00}", tempDate.Year, tempDate.Month, tempDate.Day, tempDate.Hour, tempDate.Minute, tempDate.Second);
        }

        /// <summary>
        /// On cancel it returns false and sets resultPath to an empty string.
        /// </summary>
        public static bool ShowSaveLogDialog(out String resultPath)
        {
            String defaultFileName = GetDefaultLogFileName();
            SaveFileDialog saveFileDialog = new SaveFileDialog();
            saveFileDialog.Filter = GetLogFileFileDialogExtentionFilerText(false);
            saveFileDialog.Title = "Select log-file name";
            saveFileDialog.FileName = defaultFileName;
            if (saveFileDialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
            {
                resultPath = "";
                return false;
            } else
            {
                resultPath = saveFileDialog.FileName;
                return true;
            }
        }

        /// <summary>
        /// With allMatchedOption, a combined entry for both log types comes first. Without it, a
        /// CSV entry is offered as well.
        /// </summary>
        public static String GetLogFileFileDialogExtentionFilerText(bool allMatchedOption)
        {
            if (allMatchedOption)
            {
                return "FenleLin Log-files (*.FenleLin-log, *.FenleLin-Zip-log)|*.FenleLin-log;*.FenleLin-Zip-log" +
                    "|FenleLin Compressed Log-file (*.FenleLin-Zip-log)|*.FenleLin-Zip-log" +
                    "|FenleLin Log-file (*.FenleLin-log)|*.FenleLin-log";
            } else
            {
                return "FenleLin Compressed Log-file (*.FenleLin-Zip-log)|*.FenleLin-Zip-log" +
                    "|FenleLin Log-file (*.FenleLin-log)|*.FenleLin-log" +
                    "|CSV-file (*.csv)|*.csv";
            }
                
        }

        /// <summary>
        /// A case-insensitive substring test, so the extension may appear anywhere in the path;
        /// "a.fenlelin-log.bak" passes, while ".csv" does not.
        /// </summary>
        public static bool IsValidLogFileExtention(string path)
        {
            path = path.ToLower();
            if (path.Contains(".fenlelin-log") || path.Contains(".ecu-log") || path.Contains(".fenlelin-zip-log"))
            {
                return true;
            }
            return false;
        }

        public bool ShowFileDialogAndOpenLog(ECURealtimeDataHandler dataHandler, ECUSettingsHandler settingsHandler, List<int> channelsToLog, double loggingRate)
        {
            String resultFileName;
            if (!LogFileWriter.ShowSaveLogDialog(out resultFileName))
                return false;

            return CreateAndOpenLog(resultFileName, channelsToLog, dataHandler, settingsHandler, loggingRate);
        }

        public bool CreateAndOpenLog(String fileName, List<int> logIndexList, ECURealtimeDataHandler dataHandler, ECUSettingsHandler settingsHandler, double loggingRate)
        {
            currentLogFileName = fileName;
            try
            {
                StopLog();
                // This check is case-sensitive, unlike IsValidLogFileExtention. The same writer
                // is reused for the next log, so the format is set anew each time.
                isCompressedLog = fileName.Contains(".FenleLin-Zip-log");

                if (isCompressedLog)
                {
                    //yea... we delete and create the file manually..
                    //otherwise it might be a 209 byte empty zip file we open!
                    if (File.Exists(fileName))
                        File.Delete(fileName);

                    // The file is deleted first and then opened in Create mode. The archive
                    // receives the settings file, then the metadata, then the log entry.
                    zipFile = ZipFile.Open(fileName, ZipArchiveMode.Create);

                    var logMainFileName = Path.GetFileNameWithoutExtension(fileName) + ".FenleLin-Log";
                    // The settings are saved to a temp file whose name comes from GetSaveFileName,
                    // and that file is then copied into the archive under its file name.
                    String settingsTempPath = settingsHandler.SaveSettingsToFile(Path.Combine(Path.GetTempPath(), LogFileWriter.GetSaveFileName()), false);
                    Debug.WriteLine(settingsTempPath);
                    zipFile.CreateEntryFromFile(settingsTempPath, Path.GetFileName(settingsTempPath));
                    Dialogs.FilePlotLogHandler.SaveMetaDataFileToZipArchive(zipFile, loggingRate, (ulong)DateTimeOffset.UtcNow.ToUnixTimeSeconds(), null);

                    // In Create mode only one entry can be open for writing at a time. The log
                    // entry is therefore created last and stays open until StopLog.
                    ZipArchiveEntry entry = zipFile.CreateEntry(logMainFileName);
                    logFileStream = new StreamWriter(entry.Open());
                }
                else
                    logFileStream = new StreamWriter(fileName);

                // Case-sensitive as well: "x.CSV" is written tab-separated.
                CSVFormat = fileName.Contains(".csv");
                SeperatorChar = CSVFormat ? "," : "\t";

                logFileOpen = true;

                String topRow = "";
                chListToLog.Clear();
                foreach (int logIndex in logIndexList)
                {
                    // Channels unknown to the data handler get "???" as their header. In CSV,
                    // commas become dashes so a name such as "Temp, inlet [3]" stays one column.
                    // Every column, including the last, is followed by the separator.
                    String nameAndChannel = "???";
                    if (dataHandler[logIndex] != null)
                        nameAndChannel = dataHandler[logIndex].Name + " [" + logIndex.ToString() + "]";

                    if (CSVFormat)
                    {
                        nameAndChannel = nameAndChannel.Replace(",", "-");
                    }
                    topRow += (nameAndChannel + SeperatorChar);
                    chListToLog.Add(logIndex);
                }

                logFileStream.WriteLine(topRow);

                return true;
            }
            catch (System.Exception)
            {
                MessageBox.Show(
                    "Failed to save changes to the log-file.",
                    "Save failed",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Error
                );
                return false;
            }
        }

        public void LogLineAsString(String lineToWrite)
        {
            if (logFileOpen)
            {
                logFileStream.WriteLine(lineToWrite);
            }
        }

        public void LogCurrent(ECURealtimeDataHandler dataHandler)
        {
            if (logFileOpen)
            {
                String lineToWrite = "";

                foreach (int logIndex in chListToLog)
                {
                    // Decimal commas from cultures such as Swedish are turned into points, so 12,5
                    // is written as 12.5 and CSV columns stay aligned. A channel the data handler
                    // does not know (logged under "???") is written as 0.
                    lineToWrite += (dataHandler[logIndex]?.Value ?? 0).ToString().Replace(',', '.') + SeperatorChar;
                }
                logFileStream.WriteLine(lineToWrite);
            }
        }

        /// <summary>
        /// Covers indices 0 to DataLength-1.
        /// </summary>
        public void LogAllFromLogHandler(ILogPlotDataHandler logHandler)
        {
            LogRangeFromRTLogHandler(logHandler, 0, logHandler.DataLength - 1);
        }

        public void LogRangeFromRTLogHandler(ILogPlotDataHandler logHandler, int startIndex, int endIndex)
        {
            // Writes only when startIndex < endIndex < DataLength. A single-sample range writes
            // nothing; for example, DataLength 1 gives 0..0, which returns here.
            if (!(startIndex < endIndex && startIndex < logHandler.DataLength) || !(endIndex < logHandler.DataLength))
                return;

            if (logFileOpen)
            {
                for (int i = startIndex; i <= endIndex; i++)
                {
                    String lineToWrite = "";

                    foreach (int logIndex in chListToLog)
                    {
                        // Decimal commas become points, as in LogCurrent.
                        lineToWrite += logHandler.GetDataValue(logIndex, i).ToString().Replace(',','.') + SeperatorChar;
                    }
                    logFileStream.WriteLine(lineToWrite);
                }
            }
        }

        public void StopLog()
        {
            if (logFileOpen)
            {
                // The entry stream is flushed and closed before the archive is disposed. The
                // archive writes its directory on Dispose, so this order completes the entry
                // first.
                logFileStream.Flush();
                logFileStream.Close();
                if (isCompressedLog)
                {
                    zipFile.Dispose();
                }

                logFileOpen = false;
            }
            
        }

        /// <summary>
        /// Deletes the file after closing it; for a compressed log, that is the whole archive. If
        /// no log was ever opened, the name is null and File.Exists returns false.
        /// </summary>
        public void AbortLog()
        {
            StopLog();
            //Remove the empty file as we aborted its creation
            if (File.Exists(currentLogFileName))
                File.Delete(currentLogFileName);
        }
    }
}
