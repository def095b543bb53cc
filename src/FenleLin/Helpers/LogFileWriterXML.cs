using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using System.Globalization;
using FenleLin.ECUCom;
using FenleLin.Controls.LogPlotControl;

namespace FenleLin.Helpers
{
    /// <summary>
    /// Writes one XML log per StartLog call: a header with file info and the logged channel names,
    /// then one ECULogFrame element per sample, closed by StopLog.
    /// </summary>
    public class LogFileWriterXML
    {
        private XmlWriter writer;
        private bool logFileOpen = false;

        private int frameNr = 0;

        private List<int> chListToLog = new List<int>();

        public LogFileWriterXML()
        {
        }

        /// <summary>
        /// Opens a new logfile and logs the supplied list
        /// </summary>
        /// <param name="_chListToLog">the list to log</param>
        /// <returns>true if succeeded and false when canceled</returns>
        public bool StartLogSelectedRTData(ECURealtimeDataHandler dataHandler, List<int> _chListToLog)
        {
            // The caller's list is kept by reference, so later changes to it change which channels
            // each frame expects.
            return StartLog(dataHandler, _chListToLog);
        }

        /// <summary>
        /// Opens a new logfile and logs all channels from realtime data
        /// </summary>
        /// <returns>true if succeeded and false when canceled</returns>
        public bool StartLogAllRTData(ECURealtimeDataHandler dataHandler)
        {
            return StartLog(dataHandler, dataHandler.GetAllItemsIndexList());
        }

        /// <summary>
        /// Opens a new logfile for the given channels; when it is cancelled, the channels of the
        /// log already running stay as they were.
        /// </summary>
        private bool StartLog(ECURealtimeDataHandler dataHandler, List<int> channels)
        {
            List<int> previousList = chListToLog;
            chListToLog = channels;
            if (StartLog(dataHandler))
                return true;
            chListToLog = previousList;
            return false;
        }

        /// <summary>
        /// Opens a new logfile for the channels in the current channel list
        /// </summary>
        /// <param name="dataHandler">ECU rt data that the channel indexes points to</param>
        /// <returns>true if succeeded and false when canceled</returns>
        private bool StartLog(ECURealtimeDataHandler dataHandler)
        {
            string newLogFileName;
            DateTime dateTime = System.DateTime.Now;
            newLogFileName = String.Format("log_{0:0000}-{1:00}-{2:00}_{3:00}{4:00}{5:00}.FenleLin-Log2", dateTime.Year, dateTime.Month, dateTime.Day, dateTime.Hour, dateTime.Minute, dateTime.Second);

            SaveFileDialog saveFileDialog1 = new SaveFileDialog();
            saveFileDialog1.Filter = "FenleLin Log-file (*.FenleLin-log2)|*.FenleLin-log2";
            saveFileDialog1.Title = "Select log-file name";
            saveFileDialog1.FileName = newLogFileName;

            // A cancelled dialog returns false before anything is touched, so an already open log
            // keeps running.
            if (saveFileDialog1.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                return false;

            newLogFileName = saveFileDialog1.FileName;

            // Starting a new log while one is open closes the old file properly first, so it ends
            // with valid closing tags.
            if (logFileOpen)
            {
                StopLog();
            }

            // Frame numbers restart at zero for every new file.
            frameNr = 0;

            XmlWriterSettings settings = new XmlWriterSettings();
            CultureInfo customCulture = new CultureInfo("en-US");
            settings.Encoding = Encoding.GetEncoding("Windows-1252");
            settings.Indent = true;
            // CloseOutput lets writer.Close in StopLog also close the underlying file stream.
            settings.CloseOutput = true;

            // Adds the extension only when the name lacks it; the check is case sensitive, so a
            // name ending in ".FenleLin-Log2" passes as it is.
            if (!newLogFileName.Contains("FenleLin-log2"))
            {
                newLogFileName += ".FenleLin-log2";
            }

            writer = XmlWriter.Create(newLogFileName, settings);

            writer.WriteStartDocument();

            // This root element stays open until StopLog writes the matching end element.
            writer.WriteStartElement("FenleLinLogFile");

            writer.WriteStartElement("Fileinfo");

            writer.WriteElementString("Softwareversion", TelveFen.ECUStatic.VersionNoBuild.ToString());
            writer.WriteElementString("Compatibilityversion", "2");

            writer.WriteElementString("ECUHWVersion", FenleLin.ECUCom.ECUSettingsHandler.EcuHWVersion);
            writer.WriteElementString("ECUFWVersion", FenleLin.ECUCom.ECUSettingsHandler.EcuFWVersion);
            writer.WriteElementString("ECUSerial", FenleLin.ECUCom.ECUSettingsHandler.EcuSerial);

            // Format "u" gives "yyyy-MM-dd HH:mm:ssZ"; the trailing Z is dropped because the value
            // is local time, not UTC.
            string LogFileCreateTime = System.DateTime.Now.ToString("u").Replace("Z", "");
            writer.WriteElementString("Edittime", LogFileCreateTime);
            writer.WriteEndElement();

            foreach (int chIndex in chListToLog)
            {
                // Hidden channels get no ECULogItem header entry, but LogFrame still writes their
                // values and lists their indexes.
                if (dataHandler[chIndex].VisibleToUser)
                {
                    writer.WriteStartElement("ECULogItem");
                    writer.WriteAttributeString("index", chIndex.ToString());
                    writer.WriteString(dataHandler[chIndex].Name);
                    writer.WriteEndElement();
                }
            }
            // Flushing here and after each frame keeps the file readable up to the last frame if
            // the program stops without StopLog.
            writer.Flush();

            logFileOpen = true;
            return true;
        }

        /// <summary>
        /// Logs a frame
        /// </summary>
        /// <param name="dataHandler">ECU rt data that the native indexes points to</param>
        /// <param name="valueList">the value to save, must del with the indexes previously supplied</param>
        public void LogFrame(ECURealtimeDataHandler dataHandler, List<double> valueList)
        {
            // A frame whose value count differs from the channel list is dropped without notice,
            // as is any frame sent while no log is open.
            if (logFileOpen && chListToLog.Count == valueList.Count)
            {
                string frame = "";
                string indexList = "";
                int valueIndex = 0;
                foreach (int chIndex in chListToLog)
                {
                    indexList = indexList + chIndex.ToString() + ",";
                    // Commas in the number are turned into points because comma is the value
                    // separator; with values 1,5 and 2 under a comma-decimal culture the text
                    // becomes "1.5,2".
                    frame = frame + valueList[valueIndex].ToString().Replace(',', '.') + ",";
                    valueIndex++;
                }

                indexList = indexList.TrimEnd(',');
                frame = frame.TrimEnd(',');

                writer.WriteStartElement("ECULogFrame");
                writer.WriteAttributeString("frameNr", frameNr.ToString());
                writer.WriteAttributeString("indexList", indexList);
                writer.WriteString(frame);
                writer.WriteEndElement();

                // Only frames that were actually written advance the counter.
                frameNr++;

                writer.Flush();
            }
        }

        public void LogCurrentRTFrame(ECURealtimeDataHandler dataHandler)
        {
            if (logFileOpen)
            {
                List<double> valueList = new List<double>();
                foreach (int chIndex in chListToLog)
                {
                    valueList.Add(dataHandler[chIndex].Value);
                }

                LogFrame(dataHandler, valueList);
            }
        }


        /// <summary>
        /// Writes every sample held by the plot log handler as a separate frame, in sample order.
        /// </summary>
        public void LogAllFromRTLogHandler(RealtimeDataPlotLogHandler logHandler)
        {
            if (logFileOpen)
            {
                for (int i = 0; i < logHandler.DataLength; i++)
                {
                    List<double> valueList = new List<double>();
                    foreach (int chIndex in chListToLog)
                    {
                        valueList.Add(logHandler.GetDataValue(chIndex, i));
                    }

                    LogFrame(logHandler.RtDataHandler, valueList);
                }
            }
        }

        /// <summary>
        /// Closes the current log
        /// </summary>
        public void StopLog()
        {
            // Calling this with no open log does nothing, so it is safe to call twice.
            if (logFileOpen)
            {
                // Closes the FenleLinLogFile root element opened in StartLog.
                writer.WriteEndElement();
                writer.WriteEndDocument();
                writer.Flush();
                writer.Close();
                logFileOpen = false;
            }
        }
    }
}
