/*
 * Declares what a log plot needs from a data source. Channels are addressed by integer number and
 * samples by an index below DataLength. Values come native or converted, as strings, with min and
 * max, names, timestamps and lookups between time and sample. It also carries realtime hooks for
 * pause, the RT data handler and the logging rate, and it fills a channel tree view.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using FenleLin.ECUCom;


namespace FenleLin.Controls.LogPlotControl
{
    public interface ILogPlotDataHandler
    {
        event EventHandler OnDataPrepair;
        event EventHandler OnDataReading;

        bool IsChValid(int chNr);

        int DataLength { get; }

        double GetDataValueNative(int chNr, int dataPtr);

        double GetDataValue(int chNr, int dataPtr);

        string GetDataValueString(int chNr, int dataPtr);

        double GetMaxValue(int chNr);

        double GetMinValue(int chNr);

        string GetChName(int chNr);

        int getChFromName(string strName);

        string GetTimestamp(int dataPtr);

        decimal GetAccumulatedTime(int dataPtr);

        int FindDataPtFromTime(decimal time);

        void AddValueGroup(List<int> groupList);

        bool SupportRTData();

        void SetPause(bool pause);

        /// <summary>
        /// TreeV is passed by ref, so an implementation may replace the caller's tree view
        /// reference.
        /// </summary>
        void FillChannelTreeView(ref CheckTreeView TreeV, List<int> currentIndexList);

        List<int> GetAllChannels();

        void Clear();

        ECURealtimeDataHandler RtDataHandler { get; set; }

        double LoggingRate{ get; set; }

        bool LoggingRateValid { get; set; }
    }
}
