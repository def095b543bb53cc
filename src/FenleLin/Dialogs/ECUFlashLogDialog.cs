using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using FenleLin.ECUCom;
using FenleLin.Helpers;

namespace FenleLin.Dialogs
{
    /// <summary>
    /// Lists the logs stored in the ECU's flash (ecuFlashLogFileList, read by the communication
    /// worker) and hands the ones chosen for download to the main window
    /// (ecuLogDownLoadRequestList), each with the file it is saved to. When the window closes and
    /// the ECU's logging was switched off for the download, logging is switched on again.
    /// </summary>
    public class ECUFlashLogDialog : Form
    {
        public main.Main ParentWnd;
        public List<ECULogHandler.ECUFlashLogFile> ecuFlashLogFileList = new List<ECULogHandler.ECUFlashLogFile>();

        private readonly ListView logList = new ListView();
        private readonly CheckBox openWhenDoneCheck = new CheckBox();

        public ECUFlashLogDialog()
        {
            Text = "Logs stored in the ECU";
            ClientSize = new Size(520, 360);
            StartPosition = FormStartPosition.CenterParent;

            logList.Dock = DockStyle.Fill;
            logList.View = View.Details;
            logList.FullRowSelect = true;
            logList.CheckBoxes = true;
            logList.Columns.Add("Log", 80);
            logList.Columns.Add("Length", 120);
            logList.Columns.Add("Size", 120);
            logList.Columns.Add("Rate", 100);

            Panel bottom = new Panel();
            bottom.Dock = DockStyle.Bottom;
            bottom.Height = 40;
            openWhenDoneCheck.Text = "Open the first log when downloaded";
            openWhenDoneCheck.AutoSize = true;
            openWhenDoneCheck.Location = new Point(10, 12);
            Button downloadButton = new Button();
            downloadButton.Text = "Download...";
            downloadButton.Location = new Point(330, 8);
            downloadButton.Click += DownloadButtonClick;
            Button closeButton = new Button();
            closeButton.Text = "Close";
            closeButton.Location = new Point(425, 8);
            closeButton.Click += (s, e) => Close();
            bottom.Controls.Add(openWhenDoneCheck);
            bottom.Controls.Add(downloadButton);
            bottom.Controls.Add(closeButton);

            Controls.Add(logList);
            Controls.Add(bottom);
        }

        /// <summary>
        /// Fills the list from ecuFlashLogFileList.
        /// </summary>
        public void UpdataTable()
        {
            logList.BeginUpdate();
            logList.Items.Clear();
            foreach (ECULogHandler.ECUFlashLogFile logFile in ecuFlashLogFileList)
            {
                TimeSpan length = TimeSpan.FromSeconds(logFile.logLengthSec);
                // Log numbers are shown from 1. Sizes are whole kilobytes rounded down, so a log
                // under 1024 bytes shows 0 kB. The h format is only the hours part of the time, so
                // days are not shown.
                ListViewItem item = new ListViewItem(new string[]
                {
                    (logFile.logSortIndex + 1).ToString(),
                    length.ToString(@"h\:mm\:ss"),
                    (logFile.logLengthBytes / 1024).ToString() + " kB",
                    logFile.ecuLogStruct.logRateHz.ToString() + " Hz"
                });
                // The Tag carries the log file back to DownloadButtonClick.
                item.Tag = logFile;
                logList.Items.Add(item);
            }
            logList.EndUpdate();
        }

        private void DownloadButtonClick(object sender, EventArgs e)
        {
            List<ECULogHandler.ECUFlashLogFile> requests = new List<ECULogHandler.ECUFlashLogFile>();
            foreach (ListViewItem item in logList.CheckedItems)
            {
                ECULogHandler.ECUFlashLogFile logFile = (ECULogHandler.ECUFlashLogFile)item.Tag;
                string path;
                // Each ticked log asks for its own file, and cancelling any save dialog abandons
                // the whole request, so nothing is queued.
                if (!LogFileWriter.ShowSaveLogDialog(out path))
                    return;
                logFile.filePath = path;
                requests.Add(logFile);
            }
            if (requests.Count == 0)
            {
                MessageBox.Show("Tick the logs to download.");
                return;
            }

            ParentWnd.OpenECULogWhenDone = openWhenDoneCheck.Checked;
            // The main window works through ecuLogDownLoadRequestList, and this dialog only adds
            // to it.
            ParentWnd.ecuLogDownLoadRequestList.AddRange(requests);
            // With the open box ticked the window stays open, so that CloseRestartLogging can
            // close it once the log is opened.
            if (!openWhenDoneCheck.Checked)
                Close();
        }

        /// <summary>
        /// Called once the downloaded log is opened: the window closes (and logging restarts if
        /// it was stopped for the download).
        /// </summary>
        public void CloseRestartLogging()
        {
            Close();
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            // Every way of closing passes through here, so logging is switched back on however the
            // window is closed.
            if (ParentWnd != null && ParentWnd.restartLogAfterDownloadDlg)
            {
                // The flag is cleared first, so logging is switched on only once per download.
                ParentWnd.restartLogAfterDownloadDlg = false;
                ParentWnd.settingsHandler["Logging Enable"].ValueIntNoScaleNativeUnit = 1;
                ParentWnd.settingsHandler["Logging Enable"].SendLoadedEvent();
            }
            base.OnFormClosed(e);
        }
    }
}
