/*
 * Keeps an in-memory history of realtime ECU channel samples for a log plot. The constructor
 * subscribes to the handler's UpdateEvent, and each event appends one row of scaled raw values
 * plus a wall-clock string, an accumulated time and a mark flag. The four lists grow in lockstep,
 * so one data pointer indexes all of them, and the readers clamp or reject pointers outside that
 * range. Per-channel running minima and maxima are updated with each row and can be combined
 * across registered value groups. Readers convert stored values to display units on request,
 * through each channel's converter and scale factor.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows.Forms;
using FenleLin.ECUCom;



namespace FenleLin.Controls.LogPlotControl
{
 
  
    public class RealtimeDataPlotLogHandler : ILogPlotDataHandler
    
    {

        /// <summary>
        /// Running extremes per channel index, sized highestIndex + 1 at construction; both start
        /// at 0 and change only when a sample goes beyond them, or through
        /// SetChMinValue/SetChMaxValue, which throw if chNr is outside the array.
        /// </summary>
        double[] MainChValsMin;
        double[] MainChValsMax;

        /// <summary>
        /// One array per update, indexed by channel number; it stays parallel with TimeStampsList,
        /// TimeStampsAccList and MarkList, which are added to and trimmed by the same amounts.
        /// </summary>
        List<double[]> DataRowList = new List<double[]>();
        List<string> TimeStampsList = new List<string>();
        /// <summary>
        /// Running total of per-update intervals; the first row added to an empty list is 0 and
        /// each later row adds its interval.
        /// </summary>
        List<decimal> TimeStampsAccList = new List<decimal>();
        List<bool> MarkList = new List<bool>();
        private ECUCom.ECURealtimeDataHandler _rtDataHandler;
        public bool pause_ = false;
        private bool hasValidSamplingRate;
        private double _loggingRate = 0.05;
        /// <summary>
        /// Counts updates only while LoggingRateValid, so trimming is checked on one update in 100
        /// rather than on each one.
        /// </summary>
        int LogCounter = 0;

        decimal accTime = 0;
        // a list of list of index values that should be considered as a group and show the value with the the heighest value in the list
        List<List<int>> _valueGroup = new List<List<int>>();
        /// <summary>
        /// Union of every channel in any group, used as a quick check before scanning _valueGroup.
        /// </summary>
        HashSet<int> _valueGroupsChIndexes = new HashSet<int>();
        /// <summary>
        /// With LoggingRate, sets how many rows are kept before the oldest are trimmed.
        /// </summary>
        public int MemoryLogDurationMinuites = 10;


        public RealtimeDataPlotLogHandler(ECUCom.ECURealtimeDataHandler rtDataHandler_)
        {
            RtDataHandler = rtDataHandler_;
            // From here on, every UpdateEvent appends a row unless paused.
            RtDataHandler.UpdateEvent += UpdateEventHandler;

            MainChValsMin = new double[RtDataHandler.highestIndex + 1];
            MainChValsMax = new double[RtDataHandler.highestIndex + 1];


        }
        /// <summary>
        /// Started when the object is created, since field initializers run before the constructor
        /// body, and restarted each time it supplies an interval, so it measures the time since the
        /// last fallback or since construction.
        /// </summary>
        Stopwatch dt = Stopwatch.StartNew();
        public ECUCom.ECURealtimeDataHandler RtDataHandler { get => _rtDataHandler; set => _rtDataHandler = value; }
        public bool SupportRTData()
        {
            return true;
        }

       

        public void SetPause(bool pause)
        {
            pause_ = pause;
        }

        public double LoggingRate { get => _loggingRate; set => _loggingRate = value; }
        public bool LoggingRateValid { get => hasValidSamplingRate; set => hasValidSamplingRate = value; }

        /// <summary>
        /// A channel may sit in several groups, but GetMaxValue and GetMinValue use only the first
        /// group, in insertion order, that contains it.
        /// </summary>
        public void AddValueGroup(List<int> groupList)
        {
            _valueGroup.Add(groupList);
            _valueGroupsChIndexes.UnionWith(groupList);
        }

        private void UpdateEventHandler(object sender, EventArgs e)
        {

            // While paused, updates are dropped rather than buffered, so the log shows no rows for
            // that span.
            if (pause_)
                return;

            List<int> activeIndexList = RtDataHandler.GetAllItemsIndexList();
            // Channels not in the active list keep 0 in this row.
            double[] DataValue = new double[RtDataHandler.highestIndex + 1];
            int idx;

            foreach (int index in activeIndexList)
            {
                idx = index;
                DataValue[idx] = RtDataHandler[idx].GetScaledRawValue();

                // find max
                if (DataValue[idx] > MainChValsMax[idx])
                    MainChValsMax[idx] = DataValue[idx];

                // find min
                if (MainChValsMin[idx] > DataValue[idx])
                    MainChValsMin[idx] = DataValue[idx];
            }

            DataRowList.Add(DataValue);


            DateTime now = DateTime.Now;

            // Access Local Time  
            string str_time = String.Format("{0:D2}:{1:D2}:{2:D2}:{3:D3}", now.Hour, now.Minute, now.Second, now.Millisecond);

            TimeStampsList.Add(str_time);
            // The interval for this row is channel 498's display value times 0.001; a result of 0
            // falls back to the stopwatch.
            decimal timeData = (decimal)(RtDataHandler[498].GetDisplayValue() * 0.001);
            if (timeData == 0)
            {
                timeData = (decimal)dt.Elapsed.TotalSeconds;
                dt.Restart();
            }

            // An empty list, including one emptied by ClearAllData, restarts the accumulated time
            // at 0, so the first row always sits at time 0 and its interval is discarded.
            if (TimeStampsAccList.Count == 0)
            {
                accTime = 0;
            }
            else
            {
                accTime += timeData;
            }

            TimeStampsAccList.Add(accTime);
            

            MarkList.Add(false);

            if (LoggingRateValid)
            {
                // Post-increment means the check runs on the first update and then on every 100th.
                if ((LogCounter++ % 100) == 0)
                {
                    // Example: 10 minutes at a LoggingRate of 0.05 gives 600 / 0.05 = 12000 rows;
                    // between checks the lists can grow by up to 99 rows past this limit.
                    int maxSize = (int)((MemoryLogDurationMinuites * 60) / LoggingRate);
                    if (DataRowList.Count > maxSize)
                    {
                        int removeCount = DataRowList.Count - maxSize;

                        // The same count is removed from the front of all four lists to keep them
                        // aligned; after a trim, any data pointer a caller still holds refers to a
                        // row removeCount positions later.
                        DataRowList.RemoveRange(0, removeCount);
                        TimeStampsList.RemoveRange(0, removeCount);
                        TimeStampsAccList.RemoveRange(0, removeCount);
                        MarkList.RemoveRange(0, removeCount);
                    }
                }
            }



        }
        /// <summary>
        /// Gets the acc time.
        /// </summary>
        /// <returns>The acc time.</returns>
        /// <param name="dataPtr">data pointer.</param>
        public decimal GetAccumulatedTime(int dataPtr)
        {
            // A negative pointer gives 0, a pointer past the end is clamped to the last row, and
            // an empty log gives 0.
            if (dataPtr < 0)
            {
                return 0;
            }
            if (dataPtr >= DataLength)
            {
                if (DataLength == 0)
                {
                    return 0;
                }
                dataPtr = DataLength - 1;
            }
            return TimeStampsAccList[dataPtr];
        }
        /// <summary>
        /// Finds the data ptr from time.
        /// </summary>
        /// <returns>The data ptr from time.</returns>
        /// <param name="time">Time.</param>
        public int FindDataPtFromTime(decimal time)
        {
            // BinarySearch assumes ascending order; on a miss it returns the complement of the
            // insertion point, so ~index is the first row with a later time. Example: times [0,
            // 0.05, 0.10] and 0.07 give 2, while a time past the last row gives DataLength.
            int index = TimeStampsAccList.BinarySearch(time);
            if (index >= 0)
                return index;
            return ~index;
        }
        /// <summary>
        /// Clears all data.
        /// </summary>
        public void ClearAllData()
        {
            // Only the history is cleared; running min/max values and accTime are kept, though the
            // next row resets accTime because the list is then empty.
            DataRowList.Clear();
            TimeStampsList.Clear();
            MarkList.Clear();
            TimeStampsAccList.Clear();
        }


        public event EventHandler OnDataPrepair;
        public event EventHandler OnDataReading;

        public void SetChMinValue(int chNr, double val)
        {
            MainChValsMin[chNr] = val;
        }

        public void SetChMaxValue(int chNr, double val)
        {
            MainChValsMax[chNr] = val;
        }

        public List<int> GetAllChannels()
        {
            
            return RtDataHandler.GetAllItemsIndexList();
        }

        public bool IsChValid(int chNr)
        {
            // Only the upper bound is checked here; negative numbers are rejected by
            // IsDataIndexValid.
            if (chNr > RtDataHandler.highestIndex)
                return false;
            return true;
        }

        public int DataLength
        {
            get { return DataRowList.Count; }
        }

        private bool IsDataIndexValid(int chNr, int dataPtr)
        {
            if (0 > chNr)
                return false;
            if (dataPtr >= DataRowList.Count)
                return false;
            if (!IsChValid(chNr))
                return false;

            if (dataPtr < 0)
                return false;


            return true;
        }

        private double GetNetiveValue(int chNr,double nVal)
        {
            // Converts a stored scaled raw value to display units with the channel's own converter
            // and scale factor.
            return RtDataHandler[chNr].GetConverter().ECUValueToDisplayValue(nVal, RtDataHandler[chNr].GetScaleFactor());
        }
        /// <summary>
        /// Gets the data value native.
        /// </summary>
        /// <returns>The data value native.</returns>
        /// <param name="chNr">Channel number.</param>
        /// <param name="dataPtr">Data ptr.</param>
        public double GetDataValueNative(int chNr, int dataPtr)
        {
            if (!IsDataIndexValid(chNr,dataPtr))
                return 0;
            // Returns the stored value unconverted; an invalid channel or pointer gives 0, the
            // same as a real zero sample.
            return DataRowList[dataPtr][chNr];
        }
        /// <summary>
        /// Gets the data value.
        /// </summary>
        /// <returns>The data value.</returns>
        /// <param name="chNr">Channel number.</param>
        /// <param name="dataPtr">Data ptr.</param>
        public double GetDataValue(int chNr, int dataPtr)
        {
            if (!IsDataIndexValid(chNr, dataPtr))
                return 0;

            return GetNetiveValue(chNr, DataRowList[dataPtr][chNr]);
        }
        /// <summary>
        /// Gets the data value string.
        /// </summary>
        /// <returns>The data value string.</returns>
        /// <param name="chNr">Channel number.</param>
        /// <param name="dataPtr">Data ptr.</param>
        public string GetDataValueString(int chNr, int dataPtr)
        {
            if (!IsDataIndexValid(chNr, dataPtr))
                return string.Empty;

            // Formatting goes through the channel's own FormatValue, after conversion to display
            // units.
            return RtDataHandler[chNr].FormatValue(GetDataValue(chNr, dataPtr));
        }
        /// <summary>
        /// Gets the name of the ch.
        /// </summary>
        /// <returns>The ch name.</returns>
        /// <param name="chNr">Channel number.</param>
        public string GetChName(int chNr)
        {

            return RtDataHandler[chNr].GetFullLabel();
        }
        /// <summary>
        /// Gets the max value.
        /// </summary>
        /// <returns>The max value.</returns>
        /// <param name="chNr">Channel number.</param>
        public double GetMaxValue(int chNr)
        {
            // For a grouped channel, the maximum is taken over the stored maxima of each channel
            // in its first group, starting from 0, then converted with the requested channel's
            // converter. Example: group {3, 7} with maxima 12 and 20 gives 20 converted through
            // channel 3's converter when channel 3 is asked.
            if (_valueGroupsChIndexes.Contains(chNr))
            {
                double maxVal = 0;
                List<int> useVals = null;
                foreach (var item in _valueGroup)
                {
                    if (item.Contains(chNr))
                    {
                        useVals = item;
                        break;
                    }
                }

                if (useVals != null)
                {
                    foreach (var item in useVals)
                    {
                        if (MainChValsMax[item] > maxVal)
                        {
                            maxVal = MainChValsMax[item];
                        }
                    }

                    return GetNetiveValue(chNr, maxVal);
                }
            }
            return GetNetiveValue(chNr, MainChValsMax[chNr]);
        }

       
        /// <summary>
        /// Gets the minimum value.
        /// </summary>
        /// <returns>The minimum value.</returns>
        /// <param name="chNr">Channel number.</param>
        public double GetMinValue(int chNr)
        {
          
            if (_valueGroupsChIndexes.Contains(chNr))
            {
                // Same first-group lookup as GetMaxValue, comparing the stored minima of the
                // group's channels.
                double minVal = 0;
                List<int> useVals = null;
                foreach (var item in _valueGroup)
                {
                    if (item.Contains(chNr))
                    {
                        useVals = item;
                        break;
                    }
                }

                if (useVals != null)
                {
                    foreach (var item in useVals)
                    {
                        if (minVal >MainChValsMin[item])
                        {
                            minVal = MainChValsMin[item];                            
                        }
                    }

                    return GetNetiveValue(chNr, minVal);
                }
            }
            return GetNetiveValue(chNr, MainChValsMin[chNr]);

            

        }

        /// <summary>
        /// Fills the channel tree view.
        /// </summary>
        /// <param name="TreeV">Tree v.</param>
        /// <param name="currentIndexList">Current index list.</param>
        public void FillChannelTreeView(ref CheckTreeView TreeV, List<int> currentIndexList)
        {
            int groupNr;
            // Builds one node per value group, skipping groups flagged as dev data; a channel is
            // listed when it is enabled or already in currentIndexList, so channels in use still
            // appear after being disabled.
            foreach (int group in RtDataHandler.GetGroupList(ECURealtimeDataHandler.ChannelGroupKind.Value))
            {

                groupNr = group;

                if(RtDataHandler.GetGroupIsDevData(groupNr)){
                    continue;
                }

                TreeNode groupNode = new TreeNode(RtDataHandler.GetGroupName(groupNr));
                foreach (int chNr in RtDataHandler.GetGroupMatchItemsIndexList(groupNr, true, ECURealtimeDataHandler.ChannelGroupKind.Value))
                {
                    if (currentIndexList.Contains(chNr) || RtDataHandler[chNr].IsEnabled())
                    {
                        TreeNode itemNode = new TreeNode(RtDataHandler[chNr].GetFullLabel());
                        // Callers read the channel number back from the node's Tag.
                        itemNode.Tag = chNr;
                        groupNode.Nodes.Add(itemNode);
                    }
                }

                // Groups with no listed channel are left out of the tree.
                if (groupNode.Nodes.Count != 0)
                {
                    TreeV.Nodes.Add(groupNode);
                }
            }
        }
        public int getChFromName(string strName)
        {
            var chInfo = RtDataHandler.GetItemFromName(strName);
            // Gives the found item's GetResolution value, or 0 when no item has that name.
            return chInfo?.GetResolution() ?? 0;

        }

        /// <summary>
        /// Get the time stamp associate with the data row
        /// </summary>
        /// <returns>The timestamp.</returns>
        /// <param name="dataPtr">Data ptr.</param>
        public string GetTimestamp(int dataPtr)
        {
            // Pointers outside the list give an empty string instead of throwing.
            if (dataPtr >= TimeStampsList.Count || 0 > dataPtr)
            {
                return string.Empty;
            }
            return TimeStampsList[dataPtr];
        }

        /// <summary>
        /// Check if a datapoint are marked
        /// </summary>
        /// <returns>The marked.</returns>
        /// <param name="dataPtr">Data ptr.</param>
        public bool GetMarked(int dataPtr)
        {
            if (dataPtr >= MarkList.Count || 0 > dataPtr)
            {
                return false;
            }
            return MarkList[dataPtr];
        }

        internal void MarkLastDataPoint()
        {
            if (MarkList.Count < 1)
            {
                return;
            }

            // Flags only the newest row; on an empty log it does nothing.
            MarkList[MarkList.Count -1 ] = true;
        }

        public void Clear()
        {
        }

       

    }
}
