/*
 * Holds one axis of a dynamic table as doubles in native ECU units, and converts them to and from
 * display units through the realtime data item chosen by AxisDataSource, which is looked up in the
 * parent setting's RTDataHandler. Setting AxisDataSource moves the subscription to that item's
 * ScaleChanged event, so scale changes reach the parent setting. Values are read and written by
 * index, as display-unit lists, or as Int16-limited ECU-unit lists. ScaleCorrection multiplies
 * stored values on read and divides on write. XML serialization stores the native values as
 * comma-separated invariant-culture text.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Xml;
using System.Globalization;
using FenleLin.Misc;

namespace FenleLin.ECUCom
{
    public class ECUSettingDynamicTable_AxisList
    {
        public string Name { get; private set; }
        public ECUSetting ParentSetting { get; set; }
        private int axisCellCount = 1;
        /// <summary>
        /// Also the value the setter falls back to when the requested source has no realtime data
        /// item.
        /// </summary>
        private int axisDataSource = 61;
        /// <summary>
        /// Can hold more entries than axisCellCount after SetAxisFromString, because that method
        /// keeps the larger of the two counts.
        /// </summary>
        private double[] AxisDataNative = new double[1]; //same unit as in ECU, can be scaled
        private EcuParameter LastLinkedRealtimeDataItem;
        private EventHandler RTItemScaleUpdateEvent;
        private bool StepMode = false;

        public ECUSettingDynamicTable_AxisList(string name, ECUSetting parentSetting)
        {
            Name = name;
            ParentSetting = parentSetting;
            RTItemScaleUpdateEvent = new EventHandler(UpdateScaleAndRangeFromRTDataItem);
        }

        public int AxisCellCount
        {
            get { return axisCellCount; }
            set
            {
                // Array.Resize keeps the existing values, cutting off extra entries or filling new
                // ones with zero.
                if (value != AxisDataNative.Length)
                { Array.Resize(ref AxisDataNative, value); }
                axisCellCount = value;
            }
        }

        public int AxisDataSource
        {
            get { return axisDataSource; }
            set
            {
                // Needs ParentSetting and its ParentSettingsHandler to be set before this setter
                // runs.
                if (ParentSetting.ParentSettingsHandler.RTDataHandler[value] == null)
                {
                    Debug.WriteLine("Error: Invalid AxisDataSource!");
                    axisDataSource = 61;
                }
                else
                    axisDataSource = value;


                // Relinks even when the value is unchanged; the unlink step first keeps this from
                // adding a second subscription.
                LinkScaleAndRangeToRTDataItem();
            }
        }

        public void LinkScaleAndRangeToRTDataItem()
        {
            //unlink from old
            if (LastLinkedRealtimeDataItem != null)
            {
                // Removes the handler stored at construction, so each link leaves just one
                // subscription, on the current item.
                LastLinkedRealtimeDataItem.ScaleChanged -= RTItemScaleUpdateEvent;
                LastLinkedRealtimeDataItem = null;
            }

            //link to new
            LastLinkedRealtimeDataItem = LinkedRealtimeDataItem;
            LinkedRealtimeDataItem.ScaleChanged += RTItemScaleUpdateEvent;
        }

        private void UpdateScaleAndRangeFromRTDataItem(object sender, EventArgs e)
        {
            if (LastLinkedRealtimeDataItem == null) return;

            ParentSetting.SendScaleChangedEvent();
        }

        public EcuParameter LinkedRealtimeDataItem
        {
            get { return ParentSetting.ParentSettingsHandler.RTDataHandler[AxisDataSource]; }
        }

        public double this[int X]
        {
            // Example: native 100, Scale 0.2, DefaultScale 0.1 gives ScaleCorrection 2, so 200
            // goes to the converter together with Scale 0.2.
            get { return LinkedRealtimeDataItem.ValueConverter.ECUValueToDisplayValue(AxisDataNative[X] * ScaleCorrection, LinkedRealtimeDataItem.Scale); }
            // Dividing by ScaleCorrection keeps AxisDataNative on the DefaultScale basis, whatever
            // the current Scale is.
            set { AxisDataNative[X] = LinkedRealtimeDataItem.ValueConverter.DisplayValueToECUValue(value, LinkedRealtimeDataItem.Scale) / ScaleCorrection; }
        }

        public List<double> GetList
        {
            get
            {
                var retList = new List<double>();

                for (int i = 0; i < AxisCellCount; i++)
                {
                    retList.Add(this[i]);
                }

                return retList;
            }
        }

        public List<short> GetListECUUnits
        {
            get
            {
                var retList = new List<short>();

                for (int i = 0; i < AxisCellCount; i++)
                {
                    double scale = 1;
                    if (LinkedRealtimeDataItem != null)
                        scale = LinkedRealtimeDataItem.Scale;
                    // Works out to native / DefaultScale: native 100, Scale 0.2, DefaultScale 0.1
                    // gives (100 * 2) / 0.2 = 1000. With no linked item, both factors are 1 and
                    // the native value passes through.
                    var limited = (AxisDataNative[i] * ScaleCorrection) / scale;
                    limited = MiscStatic.limitRange(limited, -32768d, 32767d);

                    // Convert.ToInt16 rounds a fractional value to the nearest integer, with ties
                    // going to the even one.
                    retList.Add(Convert.ToInt16(limited));
                }

                return retList;
            }
        }

        public void SetFromListInDisplayUnits(List<double> setList)
        {
            // A list longer than AxisDataNative throws IndexOutOfRangeException; a shorter one
            // leaves the remaining entries unchanged.
            for (int i = 0; i < setList.Count; i++)
            {
                this[i] = setList[i];
            }
        }

        public void SetFromListInNativeUnits(List<double> setList)
        {
            for (int i = 0; i < setList.Count; i++)
            {
                AxisDataNative[i] = setList[i] / ScaleCorrection;
            }
        }

        // Called as a statement by AxisTableGrid, where the property GetList cannot stand.
        public List<double> GetScaledValues() { return GetList; }

        public void SetFromOldECUSettingsList(SettingListInt16 oldList, int count)
        {
            SetFromListInNativeUnits(oldList.createNewListNative(count));
        }

        public void SerializeToXML(XmlWriter writer)
        {
            writer.WriteStartElement("DynamicTableAxis");
            writer.WriteAttributeString("name", Name);
            writer.WriteAttributeString("AxisCellCount", axisCellCount.ToString());
            writer.WriteAttributeString("AxisDataSource", AxisDataSource.ToString());
            writer.WriteAttributeString("StepMode", StepMode.ToString());

            writer.WriteString(GetAxisAsString());

            writer.WriteEndElement();
        }

        public void DeSerializeFromXML(XmlReader reader)
        {
            // Writes the field directly, skipping the resize; SetAxisFromString sizes the array
            // afterwards. A missing attribute converts to 0, or to false for StepMode.
            axisCellCount = Convert.ToInt32(reader.GetAttribute("AxisCellCount"));
            // The attributes must be read before ReadElementString, which moves the reader past
            // this element.
            AxisDataSource = Convert.ToInt32(reader.GetAttribute("AxisDataSource"));
            StepMode = Convert.ToBoolean(reader.GetAttribute("StepMode"));

            string strData = reader.ReadElementString();

            if (strData != null)
            {
                SetAxisFromString(strData, axisCellCount);
            }
        }

        /// <summary>
        /// Reused across calls and cleared at the start of each one.
        /// </summary>
        private StringBuilder xmlStringBuilder = new StringBuilder();
        private string GetAxisAsString()
        {
            xmlStringBuilder.Clear();

            for (int x = 0; x < AxisCellCount; x++)
            {
                xmlStringBuilder.Append(Convert.ToString(AxisDataNative[x], CultureInfo.InvariantCulture));

                // No trailing separator: values 1, 2.5 and 3 give "1,2.5,3".
                if (x != AxisCellCount - 1)
                {
                    xmlStringBuilder.Append(",");
                }
            }

            return xmlStringBuilder.ToString();
        }

        public void SetAxisFromString(string settingValueString, int maxValuesToRead)
        {
            string[] splitChars = { " ", ",", "\t", "\n", "\r\n" };
            string[] rows = settingValueString.Split(splitChars, StringSplitOptions.RemoveEmptyEntries);

            // Reads at most maxValuesToRead values; if the text holds fewer, the array keeps at
            // least AxisCellCount entries.
            int valuesToRead = Math.Min(maxValuesToRead, rows.Length);
            int arrayLength = Math.Max(valuesToRead, axisCellCount);

            // Example: text "1,2,3", maxValuesToRead 5, axisCellCount 4 gives valuesToRead 3 and
            // arrayLength 4. A new array is zero-filled, so entry 3 becomes 0. When the length
            // already matches, unread entries keep their old values.
            if (arrayLength != AxisDataNative.Length)
                AxisDataNative = new double[arrayLength];

            for (int x = 0; x < valuesToRead; x++)
            {
                // A token that is not an invariant-culture number makes double.Parse throw
                // FormatException.
                AxisDataNative[x] = double.Parse(rows[x], CultureInfo.InvariantCulture);
            }
        }

        /// <summary>
        /// The ratio of current scale to default scale for the linked item, used so that stored
        /// values follow a scale change.
        /// </summary>
        private double ScaleCorrection
        {
            get
            {
                if (LinkedRealtimeDataItem != null)
                    return LinkedRealtimeDataItem.Scale / LinkedRealtimeDataItem.DefaultScale;
                else
                    return 1;
            }
        }
    }
}
