/*
 * Defines what a log plot needs from a data source: sample count, per-channel values and formatted
 * text, min/max ranges, names, timestamps, pause control and filling a channel tree.
 */
using System;
using System.Collections.Generic;
using FenleLin.Controls;

namespace FenleLin 
{
    public interface ILogPlotDataHandler
    {
        System.Boolean IsChValid(int chNr);
        int GetDataLength();
        double GetDataValue(int chNr, int dataPtr);
        String GetDataValueString(int chNr, int dataPtr);
        double GetMaxValue(int chNr);
        double GetMinValue(int chNr);
        string GetChName(int chNr);
        int getChFromName(string strName);
        String GetTimestamp(int dataPtr);
        /// <summary>
        /// Registers channels whose min/max are reported as one shared range.
        /// </summary>
        void AddValueGroup(List<int> groupList);
        System.Boolean SupportRTData();
        void SetPause(bool pause);

        void FillChannelTreeView(ref TriStateTreeView TreeV, List<int> currentIndexList);

        List<int> GetAllChannels();

    }

}
