/*
 * Records snapshots of ECU realtime values in memory for a plot and serves them through
 * ILogPlotDataHandler. The constructor subscribes NewRTData to the handler's update event. Unless
 * paused, each event copies every item's value into an array indexed by channel number, updates
 * running min/max and appends the array with a wall-clock timestamp. Readers address samples by
 * list position, and AddValueGroup groups make GetMinValue/GetMaxValue return one range across the
 * group.
 */
using System;
using System.Collections.Generic;
using FenleLin.ECUCom;
using System.Windows.Forms;
using FenleLin.Controls;

namespace FenleLin
{
    public class RealtimeDataPlotLogHandler : ILogPlotDataHandler
    {
        public System.Boolean SupportRTData()
        {
            return true;
        }

        /// <summary>
        /// Running per-channel extremes, indexed by channel number. Both arrays start at 0, so
        /// maxima never drop below 0 and minima never rise above 0 unless
        /// SetChMinValue/SetChMaxValue set them.
        /// </summary>
        private double[] minList;
        private double[] maxList;

        public ECURealtimeDataHandler rtDataHandler;
        bool pause_ = false;
        public void SetPause(bool pause)
        {
            pause_ = pause;
        }

        /// <summary>
        /// Samples and their timestamps are kept in step, so index i of one list matches index i of
        /// the other.
        /// </summary>
        private List<double[]> rtDataMemoryLog = new List<double[]>();
        private List<String> rtDataTimeStamp = new List<String>();

        private List<List<Int32>> groupLists = new List<List<Int32>>();
        
        public RealtimeDataPlotLogHandler(ECURealtimeDataHandler rtDataHandler_)
        {
            rtDataHandler = rtDataHandler_;
            // From here on, every update event appends a sample, and this class never
            // unsubscribes.
            rtDataHandler.UpdateEvent += new EventHandler(NewRTData);
            minList = new double[rtDataHandler.highestIndex + 1];
            maxList = new double[rtDataHandler.highestIndex + 1];
        }

        public void AddValueGroup(List<int> groupList)
        {
            groupLists.Add(groupList);
        }

        void NewRTData(object sender, EventArgs eArgs)
        {
            // While paused, updates are dropped entirely, so no sample or timestamp is recorded
            // for that period.
            if (pause_)
                return;

            List<int> ChList = rtDataHandler.GetAllItemsIndexList();

            // A fresh array per sample keeps stored snapshots from being overwritten. Channels
            // absent from ChList stay 0.
            double[] RawCh = new double[rtDataHandler.highestIndex + 1];
            foreach (int Ch in ChList)
            {
                RawCh[Ch] = rtDataHandler[Ch].Value;
                if (RawCh[Ch] > maxList[Ch])
                {
                    maxList[Ch] = RawCh[Ch];
                }
                if (minList[Ch] > RawCh[Ch])
                {
                    minList[Ch] = RawCh[Ch];
                }
            }

            rtDataMemoryLog.Add(RawCh);
            DateTime dt = DateTime.Now;
            string TimeStamp = String.Format("{0:00}:{1:00}:{2:00}.{3:000}",dt.Hour,dt.Minute,dt.Second,dt.Millisecond);
            rtDataTimeStamp.Add(TimeStamp);
            // Diese Limitierung ist wichtig, sonst geht der ganze Speicher flöten 
            if (rtDataMemoryLog.Count > 12000)
            {
                // Removing the oldest entry from both lists keeps them aligned. Once the cap is
                // reached, each new sample shifts every stored index down by one.
                rtDataMemoryLog.RemoveAt(0);
                rtDataTimeStamp.RemoveAt(0);
            }
        }

        public void SetChMinValue(int chNr, double val)
        {
            minList[chNr] = val;
        }

        public void SetChMaxValue(int chNr, double val)
        {
            maxList[chNr] = val;
        }

        public List<int> GetAllChannels()
        {
            return rtDataHandler.GetAllItemsIndexList();
        }

        public bool IsChValid(int chNr)
        {
            // Only an upper bound is checked: any chNr up to highestIndex returns true.
            if (chNr <= rtDataHandler.highestIndex)
                return true;
            else
                return false;
        }

        public int GetDataLength()
        {
            return rtDataMemoryLog.Count; ;
        }

        public double GetDataValue(int chNr, int dataPtr)
        {
            return rtDataMemoryLog[dataPtr][chNr];
        }

        public string GetDataValueString(int chNr, int dataPtr)
        {
            // The channel's own formatter turns the stored raw value into display text.
            return rtDataHandler[chNr].FormatAsString(GetDataValue(chNr,dataPtr));
        }

        public String GetChName(int chNr)
        {
            return rtDataHandler[chNr].Name;
        }

        public double GetMaxValue(int chNr)
        {
            // The first group containing chNr wins, and its result is the largest maximum across
            // all members. The result is never below 0 because maxVal starts there. Example: group
            // maxima 3 and 7 give 7 for either channel.
            foreach (List<int> currGroupList in groupLists)
            {
                if (currGroupList.Contains(chNr))
                {
                    double maxVal = 0;
                    foreach (int currChNr in currGroupList)
                    {
                        if (maxList[currChNr] > maxVal)
                            maxVal = maxList[currChNr];
                    }
                    return maxVal;
                }
            }

            return maxList[chNr];
        }

        public double GetMinValue(int chNr)
        {
            foreach (List<int> currGroupList in groupLists)
            {
                if (currGroupList.Contains(chNr))
                {
                    // Because minVal starts at 0, a group minimum is at most 0. Minima 2 and 5
                    // give 0, while minima -1 and 4 give -1.
                    double minVal = 0;
                    foreach (int currChNr in currGroupList)
                    {
                        if (minVal > minList[currChNr])
                            minVal = minList[currChNr];
                    }
                    return minVal;
                }
            }

            return minList[chNr];
        }

        public void FillChannelTreeView(ref TriStateTreeView TreeV, List<int> currentIndexList)
        {
            List<int> rtGroupList = rtDataHandler.GetGroupList();
            foreach (int groupNr in rtGroupList)
            {
                if (rtDataHandler.GetGroupIsDevData(groupNr))
                    continue; // Skip dev data

                TreeNode groupNode = new TreeNode(rtDataHandler.GetGroupName(groupNr));
                List<int> groupChannels = rtDataHandler.GetGroupMatchItemsIndexList(groupNr, true);
                foreach (int groupItemNr in groupChannels)
                {
                    // A channel is listed if the user may see it or if currentIndexList holds it.
                    if ((currentIndexList.Contains(groupItemNr)) || rtDataHandler[groupItemNr].VisibleToUser)
                    {
                        TreeNode currentNode = new TreeNode(rtDataHandler[groupItemNr].Name);
                        // Tag carries the channel number so a node maps back to a data index.
                        currentNode.Tag = groupItemNr;
                        groupNode.Nodes.Add(currentNode);
                    }
                }
                // Groups left with no listed channels are omitted.
                if (groupNode.Nodes.Count != 0)
                    TreeV.Nodes.Add(groupNode);
            }
        }
        public int getChFromName(string strName)
        {
            ECURealtimeDataItem data;
            data = rtDataHandler.GetItemFromName(strName);
            if (data != null)
            {
                return data.Index;
            }
            else
            {
                // An unknown name yields 0, the same value channel 0 returns.
                return 0;
            }
        }

        public String GetTimestamp(int dataPtr)
        {
            // A position at or past the end gives an empty string.
            if (dataPtr < rtDataTimeStamp.Count)
                return rtDataTimeStamp[dataPtr];
            else
                return "";

        }
    }
}
