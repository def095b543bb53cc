/*
 * Holds double values keyed by integer index, a validity flag, and two events that carry no
 * arguments. Storing a value raises no event and leaves the flag as it is, so whoever fills the
 * values must set FreezeFrameValid and call SendUpdateEvent itself.
 */
using System;
using System.Collections.Generic;

namespace FenleLin.ECUCom
{
    public class ECUFreezeFrameDataHandler
    {
        public ECUFreezeFrameDataHandler()
        {

        }

        private bool freezeFrameValid = false;
        public bool FreezeFrameValid
        {
            get { return freezeFrameValid; }
            set { freezeFrameValid = value; }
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

        private Dictionary<int, double> valuesList = new Dictionary<int, double>();

        /// <summary>
        /// Overwrites an existing index or adds a new one, so setting the same index twice never
        /// throws.
        /// </summary>
        public void SetValue(int index, double val)
        {
            if (valuesList.ContainsKey(index))
            {
                valuesList[index] = val;
            }
            else
            {
                valuesList.Add(index, val);
            }
        }

        /// <summary>
        /// Returns 0 for an index that was never set; use HaveValue to tell that case apart from a
        /// stored 0.
        /// </summary>
        public double GetValue(int index)
        {
            if (valuesList.ContainsKey(index))
            {
                return valuesList[index];
            }

            return 0;
        }

        public bool HaveValue(int index)
        {
            return valuesList.ContainsKey(index);
        }
    }
}
