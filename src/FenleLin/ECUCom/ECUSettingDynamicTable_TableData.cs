/*
 * Holds a dynamic table's cells as a native-unit double[x, y] array, and converts cells to and
 * from display units through the parent setting's ValueConverter and Scale, corrected by Scale /
 * DefaultScale. Each indexer write raises the parent's changed event unless SendChangedEvents is
 * false. XML serialization writes one line per y row of comma-separated x values. Deserialization
 * first sets the parent's X and Y axis cell counts to the stored sizes, then parses the text into
 * freshly allocated arrays. The ECU memory footprint is derived from the current table size.
 */
using System;
using System.Linq;
using System.Text;
using System.Xml;
using System.Globalization;
using FenleLin.Misc;

namespace FenleLin.ECUCom
{
    public class ECUSettingDynamicTable_TableData
    {
        public ECUSetting ParentSetting { get; set; }
        public double[,] TableDataNative = new double[1, 1];
        /// <summary>
        /// Reallocated at the same size as TableDataNative wherever this class reallocates the
        /// table.
        /// </summary>
        public double[,] ExtraDataTable1 = new double[1, 1];
        /// <summary>
        /// When true, every indexer write raises an event, so filling a 16x16 table raises 256
        /// events.
        /// </summary>
        public bool SendChangedEvents = true;

        public ECUSettingDynamicTable_TableData(ECUSetting parentSetting)
        {
            ParentSetting = parentSetting;
        }

        public double this[int X, int Y]
        {
            get { return ParentSetting.ValueConverter.ECUValueToDisplayValue(TableDataNative[X, Y] * ScaleCorrection, ParentSetting.Scale); }
            set
            {
                // Stores the value on the DefaultScale basis, so it stays correct when
                // ParentSetting.Scale changes.
                TableDataNative[X, Y] = ParentSetting.ValueConverter.DisplayValueToECUValue(value, ParentSetting.Scale) / ScaleCorrection;
                if (SendChangedEvents)
                    ParentSetting.SendChangedEvent();
            }
        }

        public double ScaleCorrection
        {
            get
            {
                // Example: Scale 0.5 and DefaultScale 0.25 give 2, so a native 10 is passed to the
                // converter as 20.
                if (ParentSetting != null)
                    return ParentSetting.Scale / ParentSetting.DefaultScale;
                else
                    return 1;
            }
        }

        public int XSize { get { return TableDataNative.GetLength(0); } }
        public int YSize { get { return TableDataNative.GetLength(1); } }

        public int DynamicMemoryAddress { get; set; }
        /// <summary>
        /// Returns a new array of display values, not native ones, converted cell by cell through
        /// the indexer.
        /// </summary>
        public double[,] GetTableCopy
        {
            get
            {
                int sizeX = XSize;
                int sizeY = YSize;

                double[,] retTable = new double[sizeX, sizeY];

                for (int y = 0; y < sizeY; y++)
                {
                    for (int x = 0; x < sizeX; x++)
                    {
                        retTable[x, y] = this[x, y];
                    }
                }

                return retTable;
            }
        }

        public void SetTableDataAndSize(double[,] newTableData)
        {
            int sizeX = newTableData.GetLength(0);
            int sizeY = newTableData.GetLength(1);

            // Reallocation happens only when the size changes; either way every cell is
            // overwritten below.
            if (sizeX != XSize || sizeY != YSize)
            {
                TableDataNative = new double[sizeX, sizeY];
                ExtraDataTable1 = new double[sizeX, sizeY];
            }

            for (int y = 0; y < sizeY; y++)
            {
                for (int x = 0; x < sizeX; x++)
                {
                    this[x, y] = newTableData[x, y];
                }
            }
        }

        //4 bytes dynamic memory header, 1 byte type, then TableSize * 2 for int16 data
        public static int GetSizeInECUMemoryForTableSize(int x, int y)
        {
            // Example: a 16x16 table needs 1 + 512 + 4 = 517 bytes.
            return 1 + (x * y * 2) + 4;
        }

        public int SizeInECUMemory
        {
            get
            {
                return GetSizeInECUMemoryForTableSize(XSize, YSize);
            }
        }

        StringBuilder xmlStringBuilder = new StringBuilder();

        public void SerializeToXML(XmlWriter writer)
        {
            writer.WriteStartElement("DynamicTableData");
            writer.WriteAttributeString("XSize", XSize.ToString());
            writer.WriteAttributeString("YSize", YSize.ToString());
            writer.WriteAttributeString("DynamicMemoryAddress", DynamicMemoryAddress.ToString());

            writer.WriteString(TableToSaveStringHelper());

            writer.WriteEndElement();
        }

        public void DeSerializeFromXML(XmlReader reader)
        {
            int xSize = Convert.ToInt32(reader.GetAttribute("XSize"));
            int ySize = Convert.ToInt32(reader.GetAttribute("YSize"));
            DynamicMemoryAddress = Convert.ToInt32(reader.GetAttribute("DynamicMemoryAddress"));

            //set axis for correct size handling
            ParentSetting.DynamicTable.XAxis.AxisCellCount = xSize;
            // The AxisCellCount setter resizes each axis's data array to match the table size.
            ParentSetting.DynamicTable.YAxis.AxisCellCount = ySize;

            // Attributes are read first because ReadElementString moves the reader past the
            // element.
            string strData = reader.ReadElementString();

            if (strData != null)
            {
                StringToTableHelper(strData, xSize, ySize);
            }
        }

        private string TableToSaveStringHelper()
        {
            xmlStringBuilder.Clear();
            int sizeX = XSize;
            int sizeY = YSize;

            // Rows follow y with x inside each row: a 2x2 table gives "[0,0],[1,0]" then CRLF then
            // "[0,1],[1,1]".
            for (int y = 0; y < sizeY; y++)
            {
                for (int x = 0; x < sizeX; x++)
                {
                    xmlStringBuilder.Append(Convert.ToString(TableDataNative[x, y], CultureInfo.InvariantCulture));

                    if (x != sizeX - 1)
                    {
                        xmlStringBuilder.Append(","); //usual divider
                    }
                }

                //new row
                if (y != sizeY - 1) //no new line at the end
                {
                    xmlStringBuilder.Append("\r\n"); //usual divider
                }
            }

            return xmlStringBuilder.ToString();
        }

        private void StringToTableHelper(string strData, int xSize, int ySize)
        {
            string[] splitChars = { "\n", "\r\n" };
            string[] rows = strData.Split(splitChars, StringSplitOptions.RemoveEmptyEntries);

            // Fresh arrays start at zero, so cells with no value in the text stay 0 and any
            // earlier contents are dropped.
            TableDataNative = new double[xSize, ySize];
            ExtraDataTable1 = new double[xSize, ySize];

            for (int y = 0; y < rows.Length; y++)
            {
                string[] splitChars2 = { " ", ",", "\t" };
                // Within a row, values may be separated by spaces, commas or tabs.
                string[] valuesInRow = rows[y].Split(splitChars2, StringSplitOptions.RemoveEmptyEntries);

                for (int x = 0; x < valuesInRow.Length; x++)
                {
                    // Values past xSize in a row are ignored.
                    if (x >= xSize)
                    {
                        //dont do more than the dynamic map table data is big
                        break;
                    }

                    // Rows past ySize are still split, but nothing from them is stored.
                    if (y >= ySize)
                    {
                        break;
                    }

                    TableDataNative[x, y] = double.Parse(valuesInRow[x], CultureInfo.InvariantCulture);
                }
            }
        }
    }
}
