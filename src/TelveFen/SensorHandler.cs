using System;
using System.Collections.Generic;
using System.IO;

namespace TelveFen
{
    /// <summary>
    /// The predefined sensors: one SensorDef for each sensor definition file (*.xml) in a folder.
    /// </summary>
    class SensorHandler
    {
        private readonly List<SensorDef> sensors = new List<SensorDef>();

        public SensorHandler(string sensorFolder)
        {
            if (!Directory.Exists(sensorFolder))
                return;

            foreach (string file in Directory.GetFiles(sensorFolder, "*.xml"))
            {
                SensorDef sensor = new SensorDef();
                if (sensor.LoadFromXMLFile(file))
                    sensors.Add(sensor);
            }
        }

        /// <summary>
        /// A new list of the sensors of one class ("NTC", "Pressure", "Temperature"...).
        /// </summary>
        public List<SensorDef> GetSensorList(string sensorClass)
        {
            return sensors.FindAll(s => s.SensorClass.Equals(sensorClass, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// The sensor with this index, or null when there is none.
        /// </summary>
        public SensorDef GetSensorByIndex(int sensorIndex)
        {
            return sensors.Find(s => s.SensorIndex == sensorIndex);
        }
    }
}
