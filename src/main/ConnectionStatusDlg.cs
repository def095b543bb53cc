using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Calvato.Collections;

namespace main
{
    /// <summary>
    /// Shows the connection status messages (Main's status list, newest last) and the time the
    /// last communication cycles took.
    /// </summary>
    public class ConnectionStatusDlg : Form
    {
        private readonly ListBox messageList = new ListBox();
        private readonly Label comTimeLabel = new Label();
        private readonly Timer refreshTimer = new Timer();
        private ListWithEvents<string> statusList;

        /// <summary>
        /// Durations of the communication cycles in microseconds, filled by the communication
        /// worker.
        /// </summary>
        public List<double> _comTimeList;

        public ConnectionStatusDlg()
        {
            Text = "Connection status";
            ClientSize = new Size(600, 400);
            StartPosition = FormStartPosition.CenterParent;

            comTimeLabel.Dock = DockStyle.Bottom;
            comTimeLabel.Height = 22;
            messageList.Dock = DockStyle.Fill;
            messageList.HorizontalScrollbar = true;
            Controls.Add(messageList);
            Controls.Add(comTimeLabel);

            // Messages are added from the worker's thread as well, so the list is read on a timer
            // here rather than from its events.
            refreshTimer.Interval = 500;
            refreshTimer.Tick += (s, e) => RefreshView();
            refreshTimer.Start();
            FormClosed += (s, e) => refreshTimer.Stop();
        }

        public ListWithEvents<string> StatusList
        {
            get { return statusList; }
            set
            {
                statusList = value;
                RefreshView();
            }
        }

        private void RefreshView()
        {
            if (statusList != null)
            {
                string[] messages;
                lock (statusList.SyncRoot)
                    messages = statusList.ToArray();
                if (messages.Length != messageList.Items.Count)
                {
                    messageList.BeginUpdate();
                    messageList.Items.Clear();
                    messageList.Items.AddRange(messages);
                    messageList.EndUpdate();
                    if (messages.Length > 0)
                        messageList.TopIndex = messages.Length - 1;
                }
            }

            // The worker appends to the list without a lock while this reads it: only the entries
            // already counted are copied (ToArray counts twice and fails when one is added between).
            int count = _comTimeList == null ? 0 : _comTimeList.Count;
            if (count > 0)
            {
                double[] times = _comTimeList.GetRange(0, count).ToArray();
                comTimeLabel.Text = string.Format("Communication cycle: last {0:0} µs, average {1:0} µs, max {2:0} µs",
                    times[times.Length - 1], times.Average(), times.Max());
            }
        }
    }
}
