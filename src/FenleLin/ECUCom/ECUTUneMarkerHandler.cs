/*
 * Keeps a list of marks, where each mark is a snapshot array of realtime values indexed by
 * realtime item index. UpdateEvent is raised whenever a mark is added or the list is cleared.
 * MarkCurrentRTData copies the current value of each item the realtime handler lists, so slots
 * with no listed item stay 0. GetMarkValue returns 0 for a mark number or index past the end
 * instead of throwing.
 */
using System;
using System.Collections.Generic;

namespace FenleLin.ECUCom
{
    public class ECUTUneMarkerHandler
    {
        public ECUTUneMarkerHandler()
        {

        }

        public event EventHandler UpdateEvent;
        public void SendUpdateEvent()
        {
            if (UpdateEvent != null)
            {
                UpdateEvent(this, EventArgs.Empty);
            }
        }

        public event EventHandler ChangeRequestEvent;
        public void SendChangeRequestEvent()
        {
            if (ChangeRequestEvent != null)
            {
                ChangeRequestEvent(this, EventArgs.Empty);
            }
        }

        public double ChangeRequestValue = 0;

        private List<double[]> markDataList = new List<double[]>();

        /// <summary>
        /// markNr is the position of the mark in the order marks were added, starting at 0; rtIndex
        /// is the realtime item index.
        /// </summary>
        public double GetMarkValue(int markNr, int rtIndex)
        {
            if (markDataList.Count > markNr)
            {
                if (markDataList[markNr].Length > rtIndex)
                {
                    return markDataList[markNr][rtIndex];
                }
            }

            return 0;
        }

        public void ClearAllMarks()
        {
            this.markDataList.Clear();
            this.SendUpdateEvent();
        }

        public int MarkCount
        {
            get
            {
                return markDataList.Count;
            }
        }

        internal void MarkCurrentRTData(ECURealtimeDataHandler realtimeDataHandler)
        {
            // read indizes list in case there are more than 255 rt variables in later ECU firmwares
            List<int> itemIndicesList = realtimeDataHandler.GetAllItemsIndexList();

            // The array is indexed directly by item index: a highestIndex of 7 gives slots 0 to 7.
            // Every listed index must therefore be no greater than highestIndex.
            double[] data = new double[realtimeDataHandler.highestIndex + 1];
            foreach (int index in itemIndicesList)
            {
                data[index] = realtimeDataHandler[index].Value;
            }

            // The mark is added before the event, so handlers already see the new MarkCount.
            this.markDataList.Add(data);
            this.SendUpdateEvent();
        }
    }
}
