using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using FenleLin.ECUCom;

namespace FenleLin.Dialogs
{
    /// <summary>
    /// Lets the user pick realtime channels: several (ticked, at most a given count) or one.
    /// Channels that are not visible to the user are left out unless includeHidden is set; with
    /// sortByName the list is alphabetical, otherwise in channel order.
    /// </summary>
    public class SelectLogChannelsDialog : Form
    {
        private readonly ListView channelList = new ListView();
        private readonly Label countLabel = new Label();
        private int maxCount = int.MaxValue;

        public SelectLogChannelsDialog()
        {
            Text = "Select channels";
            ClientSize = new Size(420, 520);
            StartPosition = FormStartPosition.CenterParent;

            channelList.Dock = DockStyle.Fill;
            channelList.View = View.Details;
            channelList.FullRowSelect = true;
            channelList.HeaderStyle = ColumnHeaderStyle.None;
            channelList.Columns.Add("Channel", 380);

            Panel bottom = new Panel();
            bottom.Dock = DockStyle.Bottom;
            bottom.Height = 40;
            countLabel.AutoSize = true;
            countLabel.Location = new Point(10, 12);
            Button ok = new Button();
            ok.Text = "OK";
            ok.DialogResult = DialogResult.OK;
            ok.Location = new Point(250, 8);
            Button cancel = new Button();
            cancel.Text = "Cancel";
            cancel.DialogResult = DialogResult.Cancel;
            cancel.Location = new Point(335, 8);
            bottom.Controls.Add(countLabel);
            bottom.Controls.Add(ok);
            bottom.Controls.Add(cancel);
            AcceptButton = ok;
            CancelButton = cancel;

            Controls.Add(channelList);
            Controls.Add(bottom);
        }

        private void FillList(ECURealtimeDataHandler rtDataHandler, bool includeHidden, bool sortByName)
        {
            IEnumerable<ECURealtimeDataItem> items = rtDataHandler.RealtimeDataItemsList.Where(item => includeHidden || item.VisibleToUser);
            if (sortByName)
                items = items.OrderBy(item => item.Name);
            channelList.BeginUpdate();
            foreach (ECURealtimeDataItem item in items)
            {
                ListViewItem row = new ListViewItem(item.Name);
                row.Tag = item.Index;
                channelList.Items.Add(row);
            }
            channelList.EndUpdate();
        }

        /// <summary>
        /// Ticks the channels in channels, lets the user change the ticks (at most maxCount), and
        /// on OK sets channels to the ticked ones: those ticked before keep their order, new ones
        /// follow.
        /// </summary>
        public static DialogResult OpenMutipleSelectionDialog(ECURealtimeDataHandler rtDataHandler, ref List<int> channels, bool includeHidden, bool sortByName, int maxCount)
        {
            using (SelectLogChannelsDialog dialog = new SelectLogChannelsDialog())
            {
                dialog.maxCount = maxCount;
                dialog.channelList.CheckBoxes = true;
                dialog.FillList(rtDataHandler, includeHidden, sortByName);
                foreach (ListViewItem row in dialog.channelList.Items)
                    row.Checked = channels.Contains((int)row.Tag);
                dialog.channelList.ItemCheck += dialog.LimitChecks;
                dialog.UpdateCountLabel(dialog.channelList.CheckedItems.Count);

                DialogResult result = dialog.ShowDialog();
                if (result == DialogResult.OK)
                {
                    List<int> ticked = dialog.channelList.CheckedItems.Cast<ListViewItem>().Select(row => (int)row.Tag).ToList();
                    List<int> newChannels = channels.Where(ticked.Contains).ToList();
                    newChannels.AddRange(ticked.Where(index => !newChannels.Contains(index)));
                    channels = newChannels;
                }
                return result;
            }
        }

        /// <summary>
        /// Lets the user pick one channel, starting on currentIndex; returns the chosen channel's
        /// index, or -1 when cancelled.
        /// </summary>
        public static int OpenSingleSelectionDialog(ECURealtimeDataHandler rtDataHandler, int currentIndex, bool includeHidden, bool sortByName)
        {
            using (SelectLogChannelsDialog dialog = new SelectLogChannelsDialog())
            {
                dialog.channelList.MultiSelect = false;
                dialog.FillList(rtDataHandler, includeHidden, sortByName);
                foreach (ListViewItem row in dialog.channelList.Items)
                {
                    if ((int)row.Tag == currentIndex)
                    {
                        row.Selected = true;
                        row.EnsureVisible();
                    }
                }
                dialog.channelList.DoubleClick += (s, e) => { dialog.DialogResult = DialogResult.OK; };
                if (dialog.ShowDialog() != DialogResult.OK || dialog.channelList.SelectedItems.Count == 0)
                    return -1;
                return (int)dialog.channelList.SelectedItems[0].Tag;
            }
        }

        private void LimitChecks(object sender, ItemCheckEventArgs e)
        {
            int count = channelList.CheckedItems.Count;
            if (e.NewValue == CheckState.Checked && e.CurrentValue != CheckState.Checked)
            {
                if (count >= maxCount)
                {
                    e.NewValue = CheckState.Unchecked;
                    System.Media.SystemSounds.Beep.Play();
                    return;
                }
                count++;
            }
            else if (e.NewValue != CheckState.Checked && e.CurrentValue == CheckState.Checked)
            {
                count--;
            }
            UpdateCountLabel(count);
        }

        private void UpdateCountLabel(int count)
        {
            countLabel.Text = maxCount == int.MaxValue ? count + " selected" : count + " of " + maxCount + " selected";
        }
    }
}
