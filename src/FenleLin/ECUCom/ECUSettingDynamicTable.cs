/*
 * Keeps an ECU lookup table made of X and Y axes and up to 12 Z pages of 2D cell data, and moves
 * it between three forms: a byte image of ECU memory, XML, and in-memory axis and page objects.
 * Loading checks sizes, bounds and CRC32 checksums before anything is changed. It then reads a
 * fixed 21-byte header at a caller-given offset, an axis block at AxisPageMemAddr and one cell
 * block per page, each block addressed relative to the dynamic memory start. Saving writes the
 * same pieces back and recomputes each CRC. The autotune helpers read live channel values and pick
 * either the nearest cell or the four surrounding cells with weights, and ApplyChangeList writes
 * the resulting changes into one page.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using FenleLin;
using FenleLin.Misc;
using TelveFen;
using System.Diagnostics;

namespace FenleLin.ECUCom
{
    public class ECUSettingDynamicTable
    {
        /// <summary>
        /// Byte size of the packed header struct below: three UInt16 sources (6 bytes), three Byte
        /// sizes (3), two UInt16 fields (4) and 8 spare bytes add up to 21.
        /// </summary>
        public static int MemSizeForDefinition = 21;
        public ECUSetting ParentSetting { get; set; }
        private ECUSettingDynamicTable_AxisList xAxis;
        private ECUSettingDynamicTable_AxisList yAxis;
        private ECUSettingDynamicTable_AxisList zAxis;
        /// <summary>
        /// Flag word holding the step-mode bits: bit 0 for X, bit 1 for Y and bit 2 for Z. Other
        /// bits are kept and pass unchanged through the ECU header and XML.
        /// </summary>
        protected int tableSettingsBits = 0;

        /// <summary>
        /// One entry per Z page. Loading from the ECU rebuilds this list to the Z cell count, and
        /// saving indexes it up to that count, so it needs at least that many entries before
        /// SaveToByteArray runs.
        /// </summary>
        private List<ECUSettingDynamicTable_TableData> tablePages = new List<ECUSettingDynamicTable_TableData>();

        /// <summary>
        /// Starts with one blank page so TablePages[0] exists before any load.
        /// </summary>
        public ECUSettingDynamicTable(ECUSetting parentSetting)
        {
            ParentSetting = parentSetting;
            zAxis = new ECUSettingDynamicTable_AxisList("Z", ParentSetting);
            xAxis = new ECUSettingDynamicTable_AxisList("X", ParentSetting);
            yAxis = new ECUSettingDynamicTable_AxisList("Y", ParentSetting);
            tablePages.Add(new ECUSettingDynamicTable_TableData(ParentSetting));
        }

        public event EventHandler RecreateTableEvent;
        /// <summary>
        /// Raises RecreateTableEvent with this table as sender; nothing happens when no handler is
        /// attached.
        /// </summary>
        public void SendRecreateTablesEvent()
        {
            Debug.WriteLine("SendRecreateTableEvent()");
            RecreateTableEvent?.Invoke(this, EventArgs.Empty);
        }

        public int MaxZAxisSize => 12; //Max 64 axis cell for x and y, but only 12 tables in z.

        public ECUSettingDynamicTable_AxisList XAxis => xAxis;
        public ECUSettingDynamicTable_AxisList YAxis => yAxis;
        public ECUSettingDynamicTable_AxisList ZAxis => zAxis;

        /// <summary>
        /// Offset of the axis block relative to DynamicMemoryStartAddr in the byte image; both the
        /// load check and the save require the whole block to end within TotalDynamicMemorySize.
        /// </summary>
        public int AxisPageMemAddr { get; set; }//< Settings between ram pages (mem area etc)
        public bool StepModeXAxis
        {
            get
            {
                int mask = 0x0001;
                return (this.tableSettingsBits & mask) != 0;
            }
            set
            {
                int mask = 0x0001;
                if (value)
                {
                    this.tableSettingsBits |= mask;
                }
                else
                {
                    this.tableSettingsBits &= ~mask;
                }
            }
        }
        public bool StepModeYAxis
        {
            get
            {
                int mask = 0x0002;
                return (this.tableSettingsBits & mask) != 0;
            }
            set
            {
                int mask = 0x0002;
                if (value)
                {
                    this.tableSettingsBits |= mask;
                }
                else
                {
                    this.tableSettingsBits &= ~mask;
                }
            }
        }
        public bool StepModeZAxis
        {
            get
            {
                int mask = 0x0004;
                return (this.tableSettingsBits & mask) != 0;
            }
            set
            {
                int mask = 0x0004;
                if (value)
                {
                    this.tableSettingsBits |= mask;
                }
                else
                {
                    this.tableSettingsBits &= ~mask;
                }
            }
        }

        public List<ECUSettingDynamicTable_TableData> TablePages => tablePages;

        /// <summary>
        /// Each read builds a fresh empty page; nothing is cached.
        /// </summary>
        public ECUSettingDynamicTable_TableData GetNewClearTablePage => new ECUSettingDynamicTable_TableData(ParentSetting);

        //Loading/saving data from/to ecu
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        private struct ECUdynamic4DTableMainStruct
        {
            /// <summary>
            /// Header layout as stored at the settings offset, packed with no padding so field
            /// order is byte order; axisPointer is the ECU-side address of the axis block and is
            /// copied to AxisPageMemAddr.
            /// </summary>
            public UInt16 xAxisDataSource;
            public UInt16 yAxisDataSource;
            public UInt16 zAxisDataSource;
            public Byte xAxisUsedSize;
            public Byte yAxisUsedSize;
            public Byte zAxisUsedSize;

            public UInt16 tableSettingsBits;
            public UInt16 axisPointer;            
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
            public Byte[] spare1;
        };

        public int AxisDefSizeInECUMemory => GetAxisDefMemSize(XAxis.AxisCellCount, YAxis.AxisCellCount, ZAxis.AxisCellCount);

        /// <summary>
        /// Axis block layout: one reserved byte, the X values, Y values and Z values, one page
        /// address per Z cell, then a 4-byte CRC32. The 5 counts that reserved byte plus the CRC.
        /// Example: 16 x 16 x 2 gives 32 + 32 + 4 + 4 + 5 = 77 bytes, with the CRC in bytes 73 to
        /// 76.
        /// </summary>
        public static int GetAxisDefMemSize(int xSize, int ySize, int zSize)
        {
            return
             xSize * sizeof(UInt16) + //XAxis
             ySize * sizeof(UInt16) + //YAxis
             zSize * sizeof(UInt16) + //ZaxisTablePtr
             zSize * sizeof(UInt16) + //ZAxisScalePtr
             5; //crc32   extra 1byte offset 
        }

        /// <summary>
        /// Marshals the header through a temporary unmanaged buffer to get its raw 21 bytes in
        /// field order.
        /// </summary>
        private static byte[] getBytes(ECUdynamic4DTableMainStruct str)
        {
            int nSize = Marshal.SizeOf<ECUdynamic4DTableMainStruct>(str);
            byte[] arr = new byte[nSize];

            IntPtr ptr = Marshal.AllocHGlobal(nSize);
            Marshal.StructureToPtr(str, ptr, true);
            Marshal.Copy(ptr, arr, 0, nSize);
            Marshal.FreeHGlobal(ptr);

            return arr;
        }

        /// <summary>
        /// Reverse of getBytes: copies header-sized bytes from arr, starting at offset, into
        /// unmanaged memory and marshals them back into the struct. A buffer shorter than offset +
        /// 21 makes Marshal.Copy throw.
        /// </summary>
        private static ECUdynamic4DTableMainStruct fromBytes(ref byte[] arr, int offset)
        {
            ECUdynamic4DTableMainStruct str = new ECUdynamic4DTableMainStruct();

            int size = Marshal.SizeOf<ECUdynamic4DTableMainStruct>(str);
            IntPtr ptr = Marshal.AllocHGlobal(size);

            Marshal.Copy(arr, offset, ptr, size);

            str = (ECUdynamic4DTableMainStruct)Marshal.PtrToStructure(ptr, str.GetType());
            Marshal.FreeHGlobal(ptr);

            return str;
        }

        /// <summary>
        /// Checks a header and its data in the byte image without changing this object, so
        /// LoadFromByteArray can reject bad data before it overwrites axes and pages. Rules: X and
        /// Y sizes from 1 to 64, Z from 1 to 12, the axis block inside the dynamic memory size, and
        /// a matching CRC32 for the axis block and for every page. The first rule that fails shows
        /// a status message and returns false.
        /// </summary>
        private bool VerifyTableIntegirtyBeforeLoad(ref byte[] buffer, int offset)
        {
            ECUdynamic4DTableMainStruct tableData = fromBytes(ref buffer, offset);

            if (tableData.xAxisUsedSize > 64
                || tableData.yAxisUsedSize > 64
                || tableData.zAxisUsedSize > 12)
            {
                global::main.Main.UpdateConnectionStatusMessage.ShowStatusMessage("Invalid size (to large)");
                Debug.WriteLine("Invalid size (to large)");
                return false;
            }

            if (tableData.xAxisUsedSize == 0
                || tableData.yAxisUsedSize == 0
                || tableData.zAxisUsedSize == 0)
            {
                global::main.Main.UpdateConnectionStatusMessage.ShowStatusMessage("Invalid size (to small)");
                Debug.WriteLine("Invalid size (to small)");
                return false;
            }

            int axisDefMemSize = GetAxisDefMemSize(tableData.xAxisUsedSize, tableData.yAxisUsedSize, tableData.zAxisUsedSize);
            if (tableData.axisPointer + axisDefMemSize > ParentSetting.ParentSettingsHandler.DynamicMemoryHandler.TotalDynamicMemorySize)
            {
                global::main.Main.UpdateConnectionStatusMessage.ShowStatusMessage("Invalid Axis PTR");
                Debug.WriteLine("Invalid Axis PTR");
                return false;
            }

            // The axis CRC sits in the last 4 bytes of the block and covers everything before it,
            // including the reserved first byte.
            UInt32 crc = BitConverter.ToUInt32(buffer, ParentSetting.ParentSettingsHandler.DynamicMemoryHandler.DynamicMemoryStartAddr + tableData.axisPointer + axisDefMemSize - 4);
            if (Crc32.Compute(buffer, ParentSetting.ParentSettingsHandler.DynamicMemoryHandler.DynamicMemoryStartAddr + tableData.axisPointer, axisDefMemSize - 4) != crc)  //Ignore crc value at end,
            {
                global::main.Main.UpdateConnectionStatusMessage.ShowStatusMessage("CRC FAILED!!!");
                Debug.WriteLine("CRC FAILED!!!");
                return false;
            }

            //Check array data
            for (int i = 0; i < tableData.zAxisUsedSize; i++)
            {
                // Address of the i-th page pointer, which follows the reserved byte and the X, Y
                // and Z values. Example: with sizes 16, 16, 2 and i = 1 it is start + axisPointer
                // + 1 + 32 + 32 + 4 + 2.
                int arrayPointerAdr = ParentSetting.ParentSettingsHandler.DynamicMemoryHandler.DynamicMemoryStartAddr + tableData.axisPointer + 1 + 2 * tableData.xAxisUsedSize + 2 * tableData.yAxisUsedSize + 2 * tableData.zAxisUsedSize + 2 * i;
                int arrayOffsetAdr = BitConverter.ToUInt16(buffer, arrayPointerAdr);
                arrayOffsetAdr += ParentSetting.ParentSettingsHandler.DynamicMemoryHandler.DynamicMemoryStartAddr;
                // A page is a reserved byte plus X*Y Int16 cells, followed by its CRC. For 16 x 16
                // the CRC covers 1 + 512 bytes and starts at byte 513 of the page.
                crc = BitConverter.ToUInt32(buffer, arrayOffsetAdr + 1 + tableData.xAxisUsedSize * tableData.yAxisUsedSize * 2);

                if (Crc32.Compute(buffer, arrayOffsetAdr, 1 + (tableData.xAxisUsedSize * tableData.yAxisUsedSize * 2)) != crc)
                {
                    global::main.Main.UpdateConnectionStatusMessage.ShowStatusMessage("CRC FAILED!!!");
                    Debug.WriteLine("CRC FAILED!!!");
                    return false;
                }
            }


            return true;
        }

        /// <summary>
        /// Reads the table from a full ECU memory image: offset locates the header, and the
        /// header's axis pointer and the page pointers locate the rest inside the dynamic memory
        /// area. Returns false with nothing changed if verification fails; past that point, axes,
        /// flags and pages are all replaced.
        /// </summary>
        public bool LoadFromByteArray(ref byte[] buffer, int offset)
        {
            bool retVal = true;

            if (!VerifyTableIntegirtyBeforeLoad(ref buffer, offset))
            {
                global::main.Main.UpdateConnectionStatusMessage.ShowStatusMessage("FAILED TO LOAD PAGE! " + ParentSetting.Name);
                Debug.WriteLine("FAILED TO LOAD PAGE! " + ParentSetting.Name);
                return false;
            }

            ECUdynamic4DTableMainStruct tableData = fromBytes(ref buffer, offset);

            xAxis.AxisCellCount = tableData.xAxisUsedSize;
            yAxis.AxisCellCount = tableData.yAxisUsedSize;
            zAxis.AxisCellCount = tableData.zAxisUsedSize;

            xAxis.AxisDataSource = tableData.xAxisDataSource;
            yAxis.AxisDataSource = tableData.yAxisDataSource;
            zAxis.AxisDataSource = tableData.zAxisDataSource;
            
            tableSettingsBits = tableData.tableSettingsBits;
            AxisPageMemAddr = tableData.axisPointer;

            // Pages are recreated to match the Z count before the axis load, because that load
            // writes each page's memory address into them.
            tablePages.Clear();
            for (int i = 0; i < zAxis.AxisCellCount; i++)
            {
                tablePages.Add(GetNewClearTablePage);
            }

            retVal &= LoadAxisFromDynamicMemoryBuffer(ref buffer);
            if (!retVal)
            {
                return false;
            }

            //Load tables
            for (int i = 0; i < tableData.zAxisUsedSize; i++)
            {
                // Fresh arrays start at zero, so a load clears any lock or autotune markers held
                // in ExtraDataTable1.
                tablePages[i].TableDataNative = new double[xAxis.AxisCellCount, yAxis.AxisCellCount];
                tablePages[i].ExtraDataTable1 = new double[xAxis.AxisCellCount, yAxis.AxisCellCount];
                for (int y = 0; y < yAxis.AxisCellCount; y++) //1bytes header
                {
                    for (int x = 0; x < xAxis.AxisCellCount; x++)
                    {
                        //PTR1 = PTR0 + 1 + (y*xAxisCnt + x)*2
                        int arrayOffsetAdr = ParentSetting.ParentSettingsHandler.DynamicMemoryHandler.DynamicMemoryStartAddr + tablePages[i].DynamicMemoryAddress + 1 + (y * xAxis.AxisCellCount + x) * 2;
                        // Cells are stored row by row along X after the page's reserved byte: with
                        // 16 X cells, (3, 2) is at page + 1 + (2*16 + 3)*2 = page + 71. The raw
                        // Int16 is multiplied by the setting's Scale and divided by the page's
                        // ScaleCorrection; SaveToByteArray applies the inverse.
                        double val = BitConverter.ToInt16(buffer, arrayOffsetAdr)*ParentSetting.Scale;
                        tablePages[i].TableDataNative[x, y] = val/ tablePages[i].ScaleCorrection;
                    }

                }
            }

            return retVal;
        }

        /// <summary>
        /// Reads count consecutive Int16 values starting at offset and scales each one. It leaves
        /// offset just past the last value so the next call continues from there.
        /// </summary>
        private List<double> GetListFromMemArray(ref byte[] buffer, ref int offset, int count, double scale)
        {
            List<double> vals = new List<double>();

            for (int i = 0; i < count; i++)
            {
                vals.Add(BitConverter.ToInt16(buffer, offset) * scale);

                offset += 2;
            }

            return vals;
        }

        /// <summary>
        /// Walks the axis block in the order GetAxisDefMemSize lays out. It skips the reserved
        /// byte, reads the X, Y and Z values scaled by the Scale of each axis's data source
        /// channel, then reads one page address per Z cell. The axis counts and a TablePages list
        /// with at least Z entries must be set first, as LoadFromByteArray does.
        /// </summary>
        private bool LoadAxisFromDynamicMemoryBuffer(ref byte[] buffer)
        {
            int offset = AxisPageMemAddr + ParentSetting.ParentSettingsHandler.DynamicMemoryHandler.DynamicMemoryStartAddr;
            byte dummy = buffer[offset];
            offset++;
            xAxis.SetFromListInNativeUnits(GetListFromMemArray(ref buffer, ref offset, xAxis.AxisCellCount, ParentSetting.ParentSettingsHandler.RTDataHandler[xAxis.AxisDataSource].Scale));
            yAxis.SetFromListInNativeUnits(GetListFromMemArray(ref buffer, ref offset, yAxis.AxisCellCount, ParentSetting.ParentSettingsHandler.RTDataHandler[yAxis.AxisDataSource].Scale));
            zAxis.SetFromListInNativeUnits(GetListFromMemArray(ref buffer, ref offset, zAxis.AxisCellCount, ParentSetting.ParentSettingsHandler.RTDataHandler[zAxis.AxisDataSource].Scale));

            for (int i = 0; i < zAxis.AxisCellCount; i++)
            {
                tablePages[i].DynamicMemoryAddress = BitConverter.ToUInt16(buffer, offset);
                offset += 2;
            }

            return true;
        }

        /// <summary>
        /// Writes each value as two bytes through ECUStatic.ToBytes and advances offset past them,
        /// mirroring GetListFromMemArray.
        /// </summary>
        private void SetMemArrayFromList(ref byte[] buffer, ref int offset, List<Int16> list)
        {
            for (int i = 0; i < list.Count; i++)
            {
                Int16 val = list[i];
                ECUStatic.ToBytes(val, buffer, offset);
                offset += 2;
            }
        }

       
        /// <summary>
        /// Writes the header at mainSettingsOffset, then the axis block at AxisPageMemAddr and each
        /// page at its own address, with both of those relative to the dynamic memory start. The
        /// header is copied first, so if a later bounds check returns false, the header and any
        /// pages already copied stay in the buffer.
        /// </summary>
        public bool SaveToByteArray(ref byte[] buffer, int mainSettingsOffset)
        {
            //Put data to arrays
            var temp = getBytes(new ECUdynamic4DTableMainStruct()
            {
                xAxisUsedSize = (Byte)xAxis.AxisCellCount,
                yAxisUsedSize = (Byte)yAxis.AxisCellCount,
                zAxisUsedSize = (Byte)zAxis.AxisCellCount,

                xAxisDataSource = (UInt16)xAxis.AxisDataSource,
                yAxisDataSource = (UInt16)yAxis.AxisDataSource,
                zAxisDataSource = (UInt16)zAxis.AxisDataSource,
                tableSettingsBits=(UInt16)tableSettingsBits,
                axisPointer= (UInt16)AxisPageMemAddr
            });
            Array.Copy(temp, 0, buffer, mainSettingsOffset, temp.Length);


            int offset = 0;
            // The block is assembled in its own array so the CRC can be computed over it before it
            // is copied into place; byte 0 is the reserved byte.
            byte[] memArray = new byte[AxisDefSizeInECUMemory];
            memArray[offset] = 0;
            offset++;

            SetMemArrayFromList(ref memArray, ref offset, xAxis.GetListECUUnits);
            SetMemArrayFromList(ref memArray, ref offset, yAxis.GetListECUUnits);
            SetMemArrayFromList(ref memArray, ref offset, zAxis.GetListECUUnits);

            for (int i = 0; i < zAxis.AxisCellCount; i++)
            {
                
                int tempcount = tablePages.Count;
                var tempTablePage = tablePages[i];
                UInt16 tempVal = (UInt16)tempTablePage.DynamicMemoryAddress;
                ECUStatic.ToBytes(tempVal, memArray, offset);
                offset += 2;
            }

            // When each axis list holds as many values as its cell count, offset now equals the
            // block size minus 4. The CRC then lands in the last 4 bytes and covers all bytes
            // before them, as the load check expects.
            UInt32 crc = Crc32.Compute(memArray, AxisDefSizeInECUMemory - 4);
            ECUStatic.ToBytes(crc, memArray, offset);

            if (AxisPageMemAddr + AxisDefSizeInECUMemory > ParentSetting.ParentSettingsHandler.DynamicMemoryHandler.TotalDynamicMemorySize)
            {
                Debug.WriteLine("PAGE OUTSIDE MEM AREA!!!");
                return false;
            }
            Array.Copy(memArray, 0, buffer, AxisPageMemAddr + ParentSetting.ParentSettingsHandler.DynamicMemoryHandler.DynamicMemoryStartAddr, memArray.Length);


            //Table pages..
            for (int i = 0; i < zAxis.AxisCellCount; i++)
            {
                //[X], [Y], 1bytes reserved
                byte[] tableMemArray = new byte[TablePages[i].SizeInECUMemory];
                // Byte 0 of each page is reserved; cells follow in the same row-by-row order the
                // load uses.
                tableMemArray[0] = 0;

                for (UInt16 y = 0; y < yAxis.AxisCellCount; y++)
                {
                    for (UInt16 x = 0; x < xAxis.AxisCellCount; x++)
                    {
                        // Inverse of the load scaling. Example: native 50.0 with ScaleCorrection 1
                        // and Scale 0.1 stores 500. Convert.ToInt16 rounds to the nearest integer
                        // and throws OverflowException outside the Int16 range.
                        Int16 val = Convert.ToInt16(tablePages[i].TableDataNative[x, y] * tablePages[i].ScaleCorrection / ParentSetting.Scale);
                        ECUStatic.ToBytes(val, tableMemArray, 1 + (y * xAxis.AxisCellCount + x) * 2);
                    }
                }

                // The CRC covers all but the last 4 bytes of the page array and is written right
                // after the cell data.
                crc = Crc32.Compute(tableMemArray, tableMemArray.Length - 4);
                ECUStatic.ToBytes(crc, tableMemArray, 1 + xAxis.AxisCellCount * yAxis.AxisCellCount * 2);

                if (tablePages[i].DynamicMemoryAddress + TablePages[i].SizeInECUMemory > ParentSetting.ParentSettingsHandler.DynamicMemoryHandler.TotalDynamicMemorySize)
                {
                    Debug.WriteLine("PAGE OUTSIDE MEM AREA!!!");
                    return false;
                }
                Array.Copy(tableMemArray, 0, buffer, tablePages[i].DynamicMemoryAddress + ParentSetting.ParentSettingsHandler.DynamicMemoryHandler.DynamicMemoryStartAddr, tableMemArray.Length);
            }

            return true;
        }

        //Save/load setting for all in xml:s
        public void SerializeToXML(System.Xml.XmlWriter writer)
        {
            // Writes one DynamicTable element holding the address and flag attributes, then the
            // three axes, then every page in list order; DeSerializeFromXML reads the same layout.
            writer.WriteStartElement("DynamicTable");
            writer.WriteAttributeString("name", ParentSetting.Name);
            writer.WriteAttributeString("AxisPageMemAddr", AxisPageMemAddr.ToString());
            writer.WriteAttributeString("tableSettingsBits", tableSettingsBits.ToString());

            xAxis.SerializeToXML(writer);
            yAxis.SerializeToXML(writer);
            zAxis.SerializeToXML(writer);
            foreach (var td in tablePages)
            {
                td.SerializeToXML(writer);
            }

            writer.WriteEndElement();
        }

        /// <summary>
        /// Expects the reader on the DynamicTable element; missing attributes become 0 through
        /// Convert.ToInt32. Child axis elements are matched by their name attribute, and any name
        /// other than x or z goes to Y. Each DynamicTableData element appends a page, so pages come
        /// back in file order.
        /// </summary>
        public void DeSerializeFromXML(System.Xml.XmlReader readerMain)
        {
            this.tablePages.Clear();
            AxisPageMemAddr = Convert.ToInt32(readerMain.GetAttribute("AxisPageMemAddr"));
            tableSettingsBits = Convert.ToInt32(readerMain.GetAttribute("tableSettingsBits"));


            var sr = readerMain.ReadSubtree();
            bool positioned = false;
            // Child deserializers leave the reader on the following node, so positioned skips the
            // Read that would otherwise jump over it.
            while (positioned || sr.Read())
            {
                positioned = false;
                switch (sr.NodeType)
                {
                    case System.Xml.XmlNodeType.Element:
                        {
                            if (sr.Name.Equals("DynamicTableAxis", StringComparison.OrdinalIgnoreCase))
                            {
                                //x table                                
                                if (sr.GetAttribute("name").Equals("x", StringComparison.OrdinalIgnoreCase))
                                {
                                    xAxis.DeSerializeFromXML(sr);
                                }
                                else if (sr.GetAttribute("name").Equals("z", StringComparison.OrdinalIgnoreCase))
                                {
                                    zAxis.DeSerializeFromXML(sr);
                                }
                                else
                                {
                                    yAxis.DeSerializeFromXML(sr);
                                }
                                // Reading the axis moved the reader past it, onto the next node.
                                positioned = true;
                            }
                            else if (sr.Name.Equals("DynamicTableData", StringComparison.OrdinalIgnoreCase))
                            {
                                //Table Data
                                ECUSettingDynamicTable_TableData tabData = new ECUSettingDynamicTable_TableData(ParentSetting);
                                tabData.DeSerializeFromXML(sr);
                                tablePages.Add(tabData);
                                positioned = true;
                            }


                        }
                        break;
                }

            }
            // Restores the at-least-one-page state the constructor sets up when the XML holds no
            // page data.
            if (tablePages.Count == 0)
            {
                tablePages.Add(new ECUSettingDynamicTable_TableData(ParentSetting));
            }
        }



        /// <summary>
        /// One requested edit for cell (XPos, YPos), applied by ApplyChangeList: ADD_MULT sets the
        /// cell to old * multiplier + adder, and SET replaces it with setVal. The SET constructor
        /// leaves multiplier and adder at 0.
        /// </summary>
        public class CellToChangeObject
        {
            public enum CellChangeOperation
            {
                ADD_MULT,
                SET
            }

            public int XPos, YPos;
            public double multiplier, adder;
            public double setVal;
            public CellChangeOperation Operation;
            public CellToChangeObject(int _XPos, int _YPos, double _multiplier, double _adder)
            {
                this.XPos = _XPos;
                this.YPos = _YPos;
                this.multiplier = _multiplier;
                this.adder = _adder;
                this.Operation = CellChangeOperation.ADD_MULT;
            }
            public CellToChangeObject(int _XPos, int _YPos, double setToVal)
            {
                this.XPos = _XPos;
                this.YPos = _YPos;
                this.setVal = setToVal;
                this.Operation = CellChangeOperation.SET;
            }
        }

        /// <summary>
        /// Builds a single-cell change for the cell nearest the live X and Y values. Its multiplier
        /// is 1 plus the correction from HelperGetVECorrectionForCurrentLambda clamped to plus or
        /// minus 0.3, so 0.7 to 1.3. In live mode the step is further limited to a percentage
        /// chosen by maxCorrLevel: 2 for 1 or any other value, 4 for 2, 8 for 3. That limit is
        /// halved from 600 to 1500 RPM and set to zero at or below 600 RPM, or while acceleration
        /// enrichment, fuel cut or ignition cut is active.
        /// </summary>
        public List<ECUSettingDynamicTable.CellToChangeObject> AutotuneAutoTuneCurrentVE(bool liveAutotune, int maxCorrLevel)
        {
            List<ECUSettingDynamicTable.CellToChangeObject> cellsToChange = GetCellClosestToCurrentValues();

            foreach (var cell in cellsToChange)
            {
                cell.multiplier = MiscStatic.limitRange(HelperGetVECorrectionForCurrentLambda(), -0.3, 0.3) + 1;
                cell.adder = 0;

                //Live autotune mode
                if (liveAutotune)
                {
                    double origMulti = cell.multiplier;

                    double maxUP = 2, maxDown = 2;

                    if (maxCorrLevel == 1)
                    {
                        maxUP = 2;
                        maxDown = 2;
                    }
                    else if (maxCorrLevel == 2)
                    {
                        maxUP = 4;
                        maxDown = 4;
                    }
                    else if (maxCorrLevel == 3)
                    {
                        maxUP = 8;
                        maxDown = 8;
                    }

                    if (this.ParentSetting.ParentSettingsHandler.RTDataHandler["RPM"].Value >= 600 && this.ParentSetting.ParentSettingsHandler.RTDataHandler["RPM"].Value <= 1500)
                    {
                        maxUP = maxUP / 2;
                        maxDown = maxDown / 2;
                    }
                    if (this.ParentSetting.ParentSettingsHandler.RTDataHandler["RPM"].Value <= 600)
                    {
                        maxUP = 0;
                        maxDown = 0;
                    }

                    if (this.ParentSetting.ParentSettingsHandler.RTDataHandler["Acc enrichment"].Value != 0)
                    {
                        maxUP = 0;
                        maxDown = 0;
                    }
                    if (this.ParentSetting.ParentSettingsHandler.RTDataHandler["Fuel cut"].Value != 0
                        || this.ParentSetting.ParentSettingsHandler.RTDataHandler["Ignition cut"].Value != 0)
                    {
                        maxUP = 0;
                        maxDown = 0;
                    }


                    double currPercentual = 0;
                    double newPercent = 0;


                    // A cut of more than maxDown percent is reduced to exactly maxDown. Example:
                    // multiplier 0.9 is a 10% cut, and with maxDown 2 it becomes 0.98. With a zero
                    // limit it becomes 1, which leaves the cell value and its marker unchanged in
                    // ApplyChangeList.
                    if (cell.multiplier < 1)
                    {
                        currPercentual = 100 - (cell.multiplier * 100);
                        newPercent = (100 - maxDown) / 100;
                        if (currPercentual > maxDown)
                            cell.multiplier = newPercent;
                    }
                    // The same limit applies upward: multiplier 1.05 is a 5% rise, and with maxUP
                    // 4 it becomes 1.04. This check sees the value left by the one above, which is
                    // never above 1 if that one changed it.
                    if (cell.multiplier > 1)
                    {
                        currPercentual = 100 * cell.multiplier - 100;
                        newPercent = 1 + (maxUP / 100);
                        if (currPercentual > maxUP)
                            cell.multiplier = newPercent;
                    }


                    Debug.WriteLine("Real MULTI: " + origMulti.ToString() + ", helper: " + HelperGetVECorrectionForCurrentLambda().ToString() + ", newMulti:" + newPercent.ToString() + ", currCorr: " + currPercentual.ToString() + "%, used multi: " + cell.multiplier.ToString());
                }

            }


            return cellsToChange;
        }

        /// <summary>
        /// Reads the live values of the channels set as data sources on the parent setting's
        /// dynamic table axes, and returns the single nearest cell with weight 1.
        /// </summary>
        public List<ECUSettingDynamicTable.CellToChangeObject> GetCellClosestToCurrentValues()
        {
            //start liveVeAutoTune
            double xVal = this.ParentSetting.ParentSettingsHandler.RTDataHandler[this.ParentSetting.DynamicTable.XAxis.AxisDataSource].Value;
            double yVal = this.ParentSetting.ParentSettingsHandler.RTDataHandler[this.ParentSetting.DynamicTable.YAxis.AxisDataSource].Value;
            //calculate cell witch use for livevetune
            List<ECUSettingDynamicTable.CellToChangeObject> cellsToChange = calcScaleValuesFromValues_OnlyClosestCell(xVal, yVal);
            return cellsToChange;
        }

        /// <summary>
        /// Same inputs, but returns the four cells around the live point with bilinear weights.
        /// </summary>
        public List<ECUSettingDynamicTable.CellToChangeObject> GetCellsClosestToCurrentValues()
        {
            double xVal = this.ParentSetting.ParentSettingsHandler.RTDataHandler[this.ParentSetting.DynamicTable.XAxis.AxisDataSource].Value;
            double yVal = this.ParentSetting.ParentSettingsHandler.RTDataHandler[this.ParentSetting.DynamicTable.YAxis.AxisDataSource].Value;
            List<ECUSettingDynamicTable.CellToChangeObject> cellsToChange = calcScaleValuesFromValues(xVal, yVal);
            return cellsToChange;
        }

        /// <summary>
        /// Returns the fractional fuel correction: lambda / target - 1, plus Lambda corr A taken as
        /// a percent. Example: lambda 1.05, target 1.0 and corr 2 give 0.05 + 0.02 = 0.07. Returns
        /// 0 when the target is 0 or lambda is not strictly between 0.5 and 1.5.
        /// </summary>
        private double HelperGetVECorrectionForCurrentLambda()
        {
            double lambda = this.ParentSetting.ParentSettingsHandler.RTDataHandler["Lambda"].Value;
            double targetlambda = this.ParentSetting.ParentSettingsHandler.RTDataHandler["Lambda target"].Value;
            double autotunecorr = this.ParentSetting.ParentSettingsHandler.RTDataHandler["Lambda corr A"].Value;
            if (targetlambda != 0 && lambda > 0.5 && lambda < 1.5)
            {
                double returnVal = (lambda / targetlambda) - 1;
                returnVal += autotunecorr / 100;
                return returnVal;

            }
            return 0;
        }

        //Write new data to cel
        public void ApplyChangeList(List<ECUSettingDynamicTable.CellToChangeObject> cellsToChange, int activePage, bool dontChangeLockedCells, bool markAsChanged)
        {
            // Applies the list to one page with its change events switched off, then switches them
            // back on and raises a single loaded event on the parent setting. Cells outside the
            // axis sizes are skipped. With dontChangeLockedCells, cells whose ExtraDataTable1
            // marker is -1 are skipped too. Results are clamped to the setting's MinVal and
            // MaxVal.
            TablePages[activePage].SendChangedEvents = false;

            foreach (ECUSettingDynamicTable.CellToChangeObject c in cellsToChange)
            {
                if (c.XPos < 0
                    || XAxis.AxisCellCount <= c.XPos
                    || c.YPos < 0
                    || YAxis.AxisCellCount <= c.YPos)
                {
                    continue;
                }
                if (dontChangeLockedCells && TablePages[activePage].ExtraDataTable1[c.XPos, c.YPos] == -1)
                {
                    continue;
                }

                if (c.Operation == ECUSettingDynamicTable.CellToChangeObject.CellChangeOperation.ADD_MULT)
                {
                    TablePages[activePage][c.XPos, c.YPos] = MiscStatic.limitRange(TablePages[activePage][c.XPos, c.YPos] * c.multiplier + c.adder, ParentSetting.MinVal, ParentSetting.MaxVal);
                }
                else if (c.Operation == ECUSettingDynamicTable.CellToChangeObject.CellChangeOperation.SET)
                {
                    TablePages[activePage][c.XPos, c.YPos] = MiscStatic.limitRange(c.setVal, ParentSetting.MinVal, ParentSetting.MaxVal);
                }

                // Sets the cell's mark to changed (1) or clears it (0), but only when the edit is
                // not a plain multiply by 1. SET entries have multiplier 0, so they always update
                // the mark.
                if (c.multiplier != 1 || c.adder != 0){
                    TablePages[activePage].ExtraDataTable1[c.XPos, c.YPos] = markAsChanged ? 1 : 0;//set autotune marker
                }

            }

            TablePages[activePage].SendChangedEvents = true;
            ParentSetting.SendLoadedEvent();
        }

        /// <summary>
        /// Returns the four cells surrounding (xVal, yVal), each with its bilinear weight in
        /// multiplier and adder 0; the weights add up to 1. Each axis list needs at least two
        /// entries in ascending order, and values outside an axis are first clamped to its end
        /// points.
        /// </summary>
        public List<ECUSettingDynamicTable.CellToChangeObject> calcScaleValuesFromValues(double xVal, double yVal)
        {
            List<double> xList = this.XAxis.GetList;
            List<double> yList = this.YAxis.GetList;
            List<ECUSettingDynamicTable.CellToChangeObject> cellsToChange = new List<ECUSettingDynamicTable.CellToChangeObject>();



            if (xVal > xList[xList.Count - 1])
                xVal = xList[xList.Count - 1];
            else if (xVal < xList[0])
                xVal = xList[0];

            if (yVal > yList[yList.Count - 1])
                yVal = yList[yList.Count - 1];
            else if (yVal < yList[0])
                yVal = yList[0];

            //Find those values
            int yValIndex, xValIndex;
            // Searches down from the second-to-last entry for the first value below yVal, giving
            // the lower cell of the interval list[i] < v <= list[i+1]. Example: for list 0, 1000,
            // 2000, 3000 and v = 1500 the search stops at index 1. A v equal to the first entry
            // runs the search to -1, which is then set to 0.
            yValIndex = yList.Count - 2;
            for (; yValIndex > -1; yValIndex--)
            {
                if (yVal > yList[yValIndex])
                {
                    break;
                }
            }
            if (yValIndex < 0)
                yValIndex = 0;


            xValIndex = xList.Count - 2;
            for (; xValIndex > -1; xValIndex--)
            {
                if (xVal > xList[xValIndex])
                {
                    break;
                }
            }
            if (xValIndex < 0)
                xValIndex = 0;

            //Change values
            double yPrc = ((yList[yValIndex + 1] - yList[yValIndex]));
            if (yPrc != 0)
            {
                yPrc = (yVal - yList[yValIndex]) / (yPrc);
            }
            double xPrc = ((xList[xValIndex + 1] - xList[xValIndex]));
            if (xPrc != 0)
            {
                xPrc = (xVal - xList[xValIndex]) / (xPrc);
            }

            // Example: xPrc 0.25 and yPrc 0.5 give weights 0.375, 0.125, 0.375 and 0.125.
            cellsToChange.Add(new ECUSettingDynamicTable.CellToChangeObject(xValIndex, yValIndex, (1.0 - yPrc) * (1.0 - xPrc), 0));
            cellsToChange.Add(new ECUSettingDynamicTable.CellToChangeObject(xValIndex + 1, yValIndex, (xPrc) * (1.0 - yPrc), 0));
            cellsToChange.Add(new ECUSettingDynamicTable.CellToChangeObject(xValIndex, yValIndex + 1, (yPrc) * (1.0 - xPrc), 0));
            cellsToChange.Add(new ECUSettingDynamicTable.CellToChangeObject(xValIndex + 1, yValIndex + 1, (yPrc) * (xPrc), 0));

            return cellsToChange;
        }

        /// <summary>
        /// Uses the same search and fractions as calcScaleValuesFromValues, but returns only the
        /// nearest cell, with weight 1.
        /// </summary>
        public List<ECUSettingDynamicTable.CellToChangeObject> calcScaleValuesFromValues_OnlyClosestCell(double xVal, double yVal)
        {
            List<double> xList = this.XAxis.GetList;
            List<double> yList = this.YAxis.GetList;
            List<ECUSettingDynamicTable.CellToChangeObject> cellsToChange = new List<ECUSettingDynamicTable.CellToChangeObject>();



            if (xVal > xList[xList.Count - 1])
                xVal = xList[xList.Count - 1];
            else if (xVal < xList[0])
                xVal = xList[0];

            if (yVal > yList[yList.Count - 1])
                yVal = yList[yList.Count - 1];
            else if (yVal < yList[0])
                yVal = yList[0];

            //Find those values
            int yValIndex, xValIndex;
            yValIndex = yList.Count - 2;
            for (; yValIndex > -1; yValIndex--)
            {
                if (yVal > yList[yValIndex])
                {
                    break;
                }
            }
            if (yValIndex < 0)
                yValIndex = 0;


            xValIndex = xList.Count - 2;
            for (; xValIndex > -1; xValIndex--)
            {
                if (xVal > xList[xValIndex])
                {
                    break;
                }
            }
            if (xValIndex < 0)
                xValIndex = 0;

            //Change values
            double yPrc = ((yList[yValIndex + 1] - yList[yValIndex]));
            if (yPrc != 0)
            {
                yPrc = (yVal - yList[yValIndex]) / (yPrc);
            }
            double xPrc = ((xList[xValIndex + 1] - xList[xValIndex]));
            if (xPrc != 0)
            {
                xPrc = (xVal - xList[xValIndex]) / (xPrc);
            }

            // Rounds to the nearer axis point; an exact 0.5 stays on the lower cell.
            if (xPrc > 0.5)
                xValIndex++;

            if (yPrc > 0.5)
                yValIndex++;

            cellsToChange.Add(new ECUSettingDynamicTable.CellToChangeObject(xValIndex, yValIndex, (1.0), 0));

            return cellsToChange;
        }
    }

}
