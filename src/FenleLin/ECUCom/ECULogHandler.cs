/*
 * Lists the logs stored in an ECU's memory and downloads chosen ones into log files.
 * GetLogListFromECU picks one of three layouts from the settings: GEN2, V2 for hardware revision 7
 * or above, and V1 otherwise. For V1 and V2 it reads start headers from page 0 and keeps each
 * header whose CRC matches and whose first data page decodes. For GEN2 it follows an NVRAM table
 * of start-block pointers. DownloadLogs then opens a LogFileWriter for each requested entry and
 * fetches its frames, and LogFrameWriter turns every frame into a text line, filling items missing
 * from a frame with that item's last known value. Most methods report transfer status through the
 * shared result field, which callers check after the helper returns.
 */
using FenleLin.Dialogs;
using FenleLin.Helpers;
using TelveFen;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace FenleLin.ECUCom
{
    /// <summary>
    /// The connection, settings and realtime-data handler properties are used without null checks,
    /// so all three must be assigned before GetLogListFromECU or DownloadLogs is called.
    /// </summary>
    public class ECULogHandler
    {
        public ECURealtimeDataHandler RtDataHandler { get; set; }
        public ECUConnection EcuConnection { get; set; }
        public ECUSettingsHandler SettingsHandler { get; set; }

        /// <summary>
        /// Filled by GetLogListFromECU with one entry per log that passed its checks; it is
        /// appended to and never cleared here, so a second call adds entries after the earlier
        /// ones.
        /// </summary>
        public List<ECUFlashLogFile> ecuFlashLogFileList = new List<ECUFlashLogFile>();

        /// <summary>
        /// Status of the latest ECU transfer; the read helpers overwrite it and callers such as
        /// downLoadAllLogFramesForStartHeader and DownloadLogs read it afterwards, so the last call
        /// made decides the outcome.
        /// </summary>
        public ECUComResult result = ECUComResult.OK;

        public enum ProtocolVersion
        {
            V1,
            V2,
            GEN2
        }

        /// <summary>
        /// Worked out again on every access: the GEN2 flag wins, otherwise hardware revision 7 or
        /// above gives V2, so revision 6 gives V1. Page counts, header sizes and frame layouts used
        /// below all follow from this choice.
        /// </summary>
        ProtocolVersion protVersion
        {
            get
            {
                if (SettingsHandler.isGEN2)
                    return ProtocolVersion.GEN2;
                else
                if (SettingsHandler.ecuVersion.hwRevision >= 7)
                    return ProtocolVersion.V2;
                else
                    return ProtocolVersion.V1;
            }
        }

        /// <summary>
        /// Orders frames by packet number so that frames gathered across pages that wrapped around
        /// to page 1 are written in packet order.
        /// </summary>
        static int LogFrameSortCompare(LogFrame x, LogFrame y)
        {
            return x.packNr.CompareTo(y.packNr);
        }

        /// <summary>
        /// The coded values 101, 102 and 103 stand for 250, 500 and 1000 Hz; any other value is
        /// already a rate in Hz and passes through unchanged, so 50 stays 50.
        /// </summary>
        public static int GetActualLogRate(int ecuLogRateValue)
        {
            switch (ecuLogRateValue)
            {
                case 101:
                    return 250;
                case 102:
                    return 500;
                case 103:
                    return 1000;
                default:
                    return ecuLogRateValue;
            }
        }

        /// <summary>
        /// Decodes one frame from the start of buffer and picks the layout by its 32-bit marker. V1
        /// stores one value per used item in header order. V2 and V3 store a bit mask of the slots
        /// that are present, followed by only those values. actualFrameSize returns the bytes used
        /// including the 4-byte CRC, and callers use it to check the CRC and to step to the next
        /// frame.
        /// </summary>
        LogFrame getLogFrameFromBuffer(byte[] buffer, ECULogFileInfoStruct headerStruct, out int actualFrameSize)
        {
            LogFrame frame = new LogFrame();
            frame.rtValues = new Dictionary<int, short>();
            frame.startHeader = BitConverter.ToUInt32(buffer, 0);

            // old style 
            if (frame.startHeader == ECULogHandler.LOG_DATA_START_HEADERV1)
            {
                // Bytes 4-7 hold the packet number and bytes 8-9 the log start number, which every
                // frame of one log shares with its header.
                frame.packNr = BitConverter.ToUInt32(buffer, 4);
                frame.logStartNr = BitConverter.ToUInt16(buffer, 8);

                // use log with log items
                for (int i = 0; i < headerStruct.usedLogItems; i++)
                {

                    // Values start at byte 10, two bytes each, keyed by the item index the header
                    // lists at the same position; with 3 items the values sit at 10, 12 and 14,
                    // the CRC at 16, and the frame is 20 bytes.
                    frame.rtValues[headerStruct.logItems[i]] = (BitConverter.ToInt16(buffer, 10 + i * 2));
                }
                frame.crc = BitConverter.ToUInt32(buffer, 10 + headerStruct.usedLogItems * 2);
                actualFrameSize = 10 + headerStruct.usedLogItems * 2 + 4;

            }
            // new sparse version
            else if (frame.startHeader == ECULogHandler.LOG_DATA_START_HEADERV2)
            {
                //struct uint32_t startHeader; uint32_t packNr; uint16_t logStartNr; uint8_t dataFrameMask[15]; uint16_t data[118]; uint32_t crc
                int offset = 25; // sizeof(ECU_Log_Data_Header) + sizeof(ECU_Log_File_Start_Header)
                frame.packNr = BitConverter.ToUInt32(buffer, 4);
                frame.logStartNr = BitConverter.ToUInt16(buffer, 8);
                for (int i = 0; i < 118; i++)
                {
                    // Bit i%8 of mask byte 10 + i/8 marks slot i as present; for example a first
                    // mask byte of 0x05 means slots 0 and 2 carry values, read at offsets 25 and
                    // 27.
                    if ((buffer[10 + i / 8] & (1 << (i % 8))) != 0)
                    {
                        // The mask refers to positions in the header's item list, not to item
                        // numbers, so slot i is stored under logItems[i].
                        frame.rtValues[headerStruct.logItems[i]] = (BitConverter.ToInt16(buffer, offset));
                        offset += 2;
                    }
                }

                // The CRC follows the last present value, so the frame length depends on the mask:
                // two values give 25 + 4 + 4 = 33 bytes.
                frame.crc = BitConverter.ToUInt32(buffer, offset);
                actualFrameSize = offset + 4;

            }
            else if (frame.startHeader == ECULogHandler.LOG_DATA_START_HEADERV3)
            {
                // V3 has up to 170 slots, which need a 22-byte mask at bytes 10 to 31, so its
                // values start at byte 32.
                int offset = 32; // sizeof(ECU_Log_Data_Header) + sizeof(ECU_Log_File_Start_Header)
                frame.packNr = BitConverter.ToUInt32(buffer, 4);
                frame.logStartNr = BitConverter.ToUInt16(buffer, 8);
                for (int i = 0; i < 170; i++)
                {
                    if ((buffer[10 + i / 8] & (1 << (i % 8))) != 0)
                    {
                        frame.rtValues[headerStruct.logItems[i]] = (BitConverter.ToInt16(buffer, offset));
                        offset += 2;
                    }
                }

                frame.crc = BitConverter.ToUInt32(buffer, offset);
                actualFrameSize = offset + 4;

            }
            else
            {
                // A size of 1 lets TestFirstLogFramePageV2 reject the frame by its size check,
                // while downloadLogFramePageV2 rejects it by its marker.
                actualFrameSize = 1;
            }

            return frame;
        }

        /// <summary>
        /// Reads one V1 page and appends its fixed-size frames in order. It returns false at page
        /// 8100 or above, on a failed read, or at the first frame whose CRC or log start number
        /// does not match, and that false ends the page loop in downLoadAllLogFramesForStartHeader.
        /// Frames appended before the mismatch stay in frameList.
        /// </summary>
        bool downloadLogFramePageV1(ECULogFileInfoStruct headerStruct, int pagePtr, List<LogFrame> frameList)
        {
            if (pagePtr >= 8100)
                return false;

            byte[] readBuffer;
            // The read also stores its status in result, which the page loop checks once it ends.
            result = EcuConnection.ReadDataPages(pagePtr, out readBuffer, protVersion == ProtocolVersion.V1 ? EcuDataLoader.EcuGeneration.Gen1 : EcuDataLoader.EcuGeneration.Gen2);
            if (result != ECUComResult.OK)
                return false;

            int frameLength = headerStruct.usedLogItems * 2 + 4 + 10;
            // Every V1 frame of a log has the same length, so a page holds a whole number of them:
            // 20 items give 54-byte frames and 525 / 54 = 9 frames, with the remaining bytes
            // ignored.
            int framesPerPage = 525 / frameLength;
            for (int i = 0; i < framesPerPage; i++)
            {
                byte[] frameBuffer = new byte[526];
                Array.Copy(readBuffer, i * frameLength, frameBuffer, 0, frameLength);
                int actualFrameSize;
                LogFrame frame = getLogFrameFromBuffer(frameBuffer, headerStruct, out actualFrameSize);
                // The CRC covers the frame minus its last 4 bytes and is computed on the copy,
                // which starts at index 0.
                uint crc = Crc32.Compute(frameBuffer, frameLength - 4);
                if (crc != frame.crc)
                    return false;
                // A different log start number means the page holds another log's data, so reading
                // stops here.
                if (headerStruct.logStartNr != frame.logStartNr)
                    return false;

                frameList.Add(frame);

            }
            return true;
        }

        /// <summary>
        /// Reads one 4096-byte V2 page and walks its variable-length frames from the start, each
        /// decoded size giving the next offset. A bad marker, CRC or log number ends the walk. Past
        /// byte 3500 this returns true, so the page loop goes on to the next page; at or before
        /// byte 3500 it returns false and the loop ends.
        /// </summary>
        bool downloadLogFramePageV2(ECULogFileInfoStruct headerStruct, int pagePtr, List<LogFrame> frameList)
        {
            if (pagePtr >= 2048)
                return false;

            byte[] readBuffer;
            result = EcuConnection.ReadDataPages(pagePtr, out readBuffer, protVersion == ProtocolVersion.V1 ? EcuDataLoader.EcuGeneration.Gen1 : EcuDataLoader.EcuGeneration.Gen2);
            if (result != ECUComResult.OK)
                return false;

            int offset = 0;
            // The walk stops once 25 bytes or fewer remain, fewer than the marker, numbers and V2
            // mask take up.
            while ((4096 - offset) > 25)
            {
                byte[] frameBuffer = new byte[4096];
                // The rest of the page is copied into a fresh zeroed buffer so the decoder reads
                // from index 0; bytes past the copied part stay zero.
                Array.Copy(readBuffer, offset, frameBuffer, 0, 4096 - offset);

                int actualFrameSize;
                LogFrame frame = getLogFrameFromBuffer(frameBuffer, headerStruct, out actualFrameSize);
                uint crc = Crc32.Compute(frameBuffer, actualFrameSize - 4);
                if ((frame.startHeader != ECULogHandler.LOG_DATA_START_HEADERV2 && frame.startHeader != ECULogHandler.LOG_DATA_START_HEADERV3) || 
                     crc != frame.crc || headerStruct.logStartNr != frame.logStartNr)
                {
                    if (offset > 3500)
                        return true;
                    else
                        return false;
                }
                // Only frames that passed all three checks are kept; offset then moves past this
                // frame's CRC to the next frame's marker.
                frameList.Add(frame);

                offset += actualFrameSize;
            }
            return true;
        }

        /// <summary>
        /// Checks that a V2 log's first page starts with a frame that decodes with a plausible
        /// size, a matching CRC and a matching log start number. Only the first 512 bytes are read,
        /// not the whole page.
        /// </summary>
        bool TestFirstLogFramePageV2(ECULogFileInfoStruct headerStruct, int pagePtr)
        {
            byte[] readBuffer = new byte[512];
            if (pagePtr >= 2048)
                return false;

            // This reads the first two 256-byte blocks of the page, enough to hold the largest
            // first frame (32 + 170 * 2 + 4 = 376 bytes). The address passed is pagePtr * 16.
            result = EcuConnection.ReadMemory((byte)FenleLinData.MessageId.ONLINE_MESSAGE_ECU_REQUEST_LOG_BLOCK, (ushort)(pagePtr * 16), 256, readBuffer);
            if (result != ECUComResult.OK)
                return false;
            byte[] nextBlock = new byte[256];
            // The next address, pagePtr * 16 + 1, supplies the second 256 bytes, copied in at
            // index 256 so both reads form one 512-byte buffer.
            result = EcuConnection.ReadMemory((byte)FenleLinData.MessageId.ONLINE_MESSAGE_ECU_REQUEST_LOG_BLOCK, (ushort)(pagePtr * 16 + 1), 256, nextBlock);
            if (result != ECUComResult.OK)
                return false;
            Array.Copy(nextBlock, 0, readBuffer, 256, 256);

            int frameLength = headerStruct.usedLogItems * 2 + 6 + 8;

            int actualFrameSize = 0;
            LogFrame frame = getLogFrameFromBuffer(readBuffer, headerStruct, out actualFrameSize);
            // An unknown marker yields size 1, so this rejects pages whose first bytes are not a
            // known frame marker before any CRC is computed.
            if (actualFrameSize <= 14)
            {
                return false;
            }
            uint crc = Crc32.Compute(readBuffer, actualFrameSize - 4);

            if (crc != frame.crc)
            {
                return false;
            }
            if (headerStruct.logStartNr != frame.logStartNr)
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Walks a V1 or V2 log's pages from firstLogPage, wrapping to page 1. It stops when a page
        /// call returns false, when the pointer comes back round to firstLogPage, or when the user
        /// aborts, which returns false at once. Otherwise success depends only on result, so a walk
        /// that ended on a frame mismatch counts as success while a failed read does not.
        /// </summary>
        bool downLoadAllLogFramesForStartHeader(ECULogFileInfoStruct headerStruct, List<LogFrame> frameList)
        {
            int logPagePtr = headerStruct.firstLogPage;
            if (protVersion == ProtocolVersion.V1)
            {
                while (downloadLogFramePageV1(headerStruct, logPagePtr, frameList))
                {
                    logPagePtr++;
                    // V1 wraps after page 8000 to page 1, so page 0 with the start headers is
                    // never read as data; a start at 7999 reads 7999, 8000 and then 1.
                    if (logPagePtr > 8000)
                        logPagePtr = 1; //GEN1 only, start page fixed (=8100 Pages)
                                        // This is an NVRAM value in GEN2 and updated in case of overflow

                    LogDownloadProgressDialog.SetProgress(frameList.Count);
                    // Abort is polled once per page, after that page's frames have been added.
                    if (LogDownloadProgressDialog.abortSignal)
                        return false;

                    // Coming back to the start page means the whole ring has been read, which ends
                    // the loop even when every page was valid.
                    if (logPagePtr == headerStruct.firstLogPage)
                        break;
                }
            }
            else
            {
                while (downloadLogFramePageV2(headerStruct, logPagePtr, frameList))
                {

                    Debug.WriteLine("Loaded " + frameList.Count.ToString() + " log frames");
                    logPagePtr++;
                    // V2 has 2048 pages and wraps to page 1 in the same way.
                    if( logPagePtr >= 2048 )
                        logPagePtr = 1;
                    LogDownloadProgressDialog.SetProgress(frameList.Count);
                    if (LogDownloadProgressDialog.abortSignal)
                        return false;

                    if (logPagePtr == headerStruct.firstLogPage)
                        break;
                }
            }

            // result holds the status of the last page read, so here only a communication failure
            // gives false.
            if (result == ECUComResult.OK)
                return true;
            else
                return false;

        }

        /// <summary>
        /// A V1 header counts as having data only if its whole first page decodes with matching
        /// CRCs and log number; the frames are discarded.
        /// </summary>
        bool TryIfHeaderHasDataV1(ECULogFileInfoStruct headerStruct)
        {
            List<LogFrame> frameList = new List<LogFrame>();
            return downloadLogFramePageV1(headerStruct, headerStruct.firstLogPage, frameList);
        }

        bool TryIfHeaderHasDataV2(ECULogFileInfoStruct headerStruct)
        {
            //If cant decode first page, file is probably corrupted
            return TestFirstLogFramePageV2(headerStruct, headerStruct.firstLogPage);
        }

        /// <summary>
        /// Decodes the headerNr-th 64-byte V1 start header of page 0 into outLogFileStruct. It
        /// returns false, leaving outLogFileStruct unchanged, when the CRC over the first 60 bytes
        /// differs from the stored one.
        /// </summary>
        bool TryGetStartHeaderFromBufferV1(byte[] buffer, int headerNr, ECULogFileInfoStruct outLogFileStruct)
        {
            ECULogStartHeaderStructV1 headerStruct = new ECULogStartHeaderStructV1();
            byte[] headerBuffer = new byte[64];
            Array.Copy(buffer, headerNr * 64, headerBuffer, 0, 64);
            // The bytes are copied to unmanaged memory and marshalled into the packed struct, so
            // fields are taken byte for byte in declaration order.
            int rawsize = Marshal.SizeOf(headerStruct);
            IntPtr buffer2 = Marshal.AllocHGlobal(rawsize);
            Marshal.Copy(headerBuffer, 0, buffer2, rawsize);
            headerStruct = (ECULogStartHeaderStructV1)Marshal.PtrToStructure(buffer2, typeof(ECULogStartHeaderStructV1));
            Marshal.FreeHGlobal(buffer2);

            uint crc = Crc32.Compute(headerBuffer, 60);
            if (crc != headerStruct.crc32)
                return false;

            //log start header pointers now valid
            outLogFileStruct.logStartNr = headerStruct.logStartNr;
            outLogFileStruct.logRateHz = GetActualLogRate(headerStruct.logRate);
            outLogFileStruct.usedLogItems = headerStruct.usedLogItems;
            outLogFileStruct.firstLogPage = headerStruct.firstLogPage;
            for (int i = 0; i < outLogFileStruct.usedLogItems; i++)
            {
                // Item indices have 9 bits: the low 8 come from logItems and the top bit from bit
                // i of spare1, so a stored 5 with its bit set gives item 261.
                outLogFileStruct.logItems[i] = headerStruct.logItems[i] +
                     (((headerStruct.spare1[i / 8] & (1 << (i % 8))) == 0) ? 0 : 256);
            }
            return true;
        }

        /// <summary>
        /// Decodes the headerNr-th 256-byte V2 start header of page 0, checked by a CRC over its
        /// first 252 bytes. Each of the 118 ushort slots holds an 11-bit item index in its low
        /// bits. When more than 118 items are used, the extra indices are packed into the top 5
        /// bits of those slots.
        /// </summary>
        bool TryGetStartHeaderFromBufferV2(byte[] buffer, int headerNr, ECULogFileInfoStruct outLogFileStruct)
        {
            ECULogStartHeaderStructV2 headerStruct = new ECULogStartHeaderStructV2();
            byte[] headerBuffer = new byte[256];
            Array.Copy(buffer, headerNr * 256, headerBuffer, 0, 256);
            // The V2 struct is 4 + 2 + 2 + 6 + 1 + 1 + 236 + 4 = 256 bytes, the size of one
            // header.
            int rawsize = Marshal.SizeOf(headerStruct);
            IntPtr headerBufferPtr = Marshal.AllocHGlobal(rawsize);
            Marshal.Copy(headerBuffer, 0, headerBufferPtr, rawsize);
            headerStruct = (ECULogStartHeaderStructV2)Marshal.PtrToStructure(headerBufferPtr, typeof(ECULogStartHeaderStructV2));
            Marshal.FreeHGlobal(headerBufferPtr);

            uint crc = Crc32.Compute(headerBuffer, 256 - 4);
            if (crc != headerStruct.crc32)
                return false;

            //log start header pointers now valid
            outLogFileStruct.logStartNr = headerStruct.logStartNr;
            outLogFileStruct.logRateHz = GetActualLogRate(headerStruct.logRate);
            outLogFileStruct.usedLogItems = headerStruct.usedLogItems;
            outLogFileStruct.firstLogPage = headerStruct.firstLogPage;
            for (int i = 0; i < Math.Min(118, outLogFileStruct.usedLogItems); i++)
            {
                outLogFileStruct.logItems[i] = (headerStruct.logItems[i])&0x7ff; //only valid for first 118
            }

            //packed 11 bits layout
            if (outLogFileStruct.usedLogItems > 118)
            {
                // For the first extra item (rotator 0), slots 0, 1 and 2 supply bits 0-4, 5-9 and
                // 10 of the index, the rest being cut off by the 11-bit mask. arrayOffset advances
                // two slots per item, plus one more after every fifth item, when rotator wraps
                // back to 0.
                int arrayOffset = 0;
                int rotator = 0;
                for (int i = 0; i < (outLogFileStruct.usedLogItems - 118); i++)
                {
                    int item = 0;

                    int temp = ((headerStruct.logItems[arrayOffset++]) & 0xF800) >> (11 + rotator);
                    item |= temp;
                    temp = ((headerStruct.logItems[arrayOffset++]) & 0xF800) >> (6 + rotator);
                    item |= temp;
                    temp = ((headerStruct.logItems[arrayOffset]) & 0xF800) >> (1 + rotator);
                    item |= temp;

                    rotator++;

                    item &= 0x7ff;

                    if (rotator >= 5)
                    {
                        rotator = 0;
                        arrayOffset++;
                    }

                    outLogFileStruct.logItems[i + 118] = (item);
                }
            }

            return true;
        }


        /// <summary>
        /// Decoded log header shared by all three layouts; logItems maps each value position to an
        /// item index of the realtime data handler, and only the first usedLogItems entries are
        /// meaningful.
        /// </summary>
        public class ECULogFileInfoStruct
        {
            public ushort logStartNr;
            public int logRateHz;
            public int usedLogItems;
            public int firstLogPage;
            internal bool logEverything;
            public int[] logItems;

            public ECULogFileInfoStruct()
            {
                // 256 entries cover the V1, V2 and GEN2 header lists; a GEN2 log with
                // logEverything set replaces the array with one of the handler's full item count.
                logItems = new int[256];
            }
        }

        /// <summary>
        /// One list entry: the decoded header, the header slot or NVRAM index it came from, and its
        /// estimated length in seconds and bytes. filePath is not set in this class; DownloadLogs
        /// uses it as the output file name.
        /// </summary>
        public class ECUFlashLogFile
        {
            public ECULogFileInfoStruct ecuLogStruct;
            public int logSortIndex;
            public int logLengthSec;
            public int logLengthBytes;
            public string filePath;
        };

        /// <summary>
        /// One decoded frame. rtValues holds only the items present in this frame, keyed by item
        /// index; frameNr and logFileLine are filled later by LogFrameWriter.
        /// </summary>
        class LogFrame
        {
            internal uint startHeader;
            internal uint packNr;
            internal ushort logStartNr;
            public Dictionary<int, short> rtValues;
            internal uint crc;
            public string logFileLine;
            internal int frameNr;
        }

        /// <summary>
        /// Turns batches of frames into text lines for one output file. lastKnownData lives as long
        /// as the writer, so when a GEN2 download calls WriteLogFrames several times, missing
        /// values carry over from one batch to the next.
        /// </summary>
        class LogFrameWriter
        {
            private ECURealtimeDataHandler RtDataHandler;
            private LogFileWriter LogFileWriter;
            private ECUFlashLogFile EcuFileInfo;

            private short[] lastKnownData; //current for item
            double[] scaleLUT; //ecu value to real value scale LUT, per item
            EcuParameter[] rtItemLUT; //Value converters, per item

            /// <summary>
            /// Totals over all batches of values found in frames and values filled in from the last
            /// known one; DownloadLogs prints them when a file is done.
            /// </summary>
            public int existingCount = 0;
            public int skippedCount = 0;

            public LogFrameWriter(ECURealtimeDataHandler rtDataHandler, LogFileWriter logFileWriter, ECUFlashLogFile ecuFileInfo)
            {
                RtDataHandler = rtDataHandler;
                LogFileWriter = logFileWriter;
                EcuFileInfo = ecuFileInfo;

                lastKnownData = new short[EcuFileInfo.ecuLogStruct.usedLogItems];
                scaleLUT = new double[EcuFileInfo.ecuLogStruct.usedLogItems];
                rtItemLUT = new EcuParameter[EcuFileInfo.ecuLogStruct.usedLogItems];

                //Precalc
                for (int i = 0; i < EcuFileInfo.ecuLogStruct.usedLogItems; i++)
                {
                    // Each item's scale and converter are looked up once here rather than for
                    // every value in the write loops.
                    int arrayIndex = EcuFileInfo.ecuLogStruct.logItems[i];
                    scaleLUT[i] = RtDataHandler[arrayIndex].Scale;
                    rtItemLUT[i] = RtDataHandler[arrayIndex];
                }
            }

            /// <summary>
            /// Works in three passes. First it fills a grid of raw values in parallel over items,
            /// one column per item. Then it builds each frame's text line in parallel over frames.
            /// Last it writes the lines one after another in list order. Each item column belongs
            /// to one task, so lastKnownData[itemIndex] is never shared between tasks.
            /// </summary>
            public void WriteLogFrames(List<LogFrame> frameList)
            {
                Stopwatch logStopWatch = Stopwatch.StartNew();

                // Create the data buffers with known sizes:
                //  - left dim is log items (max 256)
                //  - right dim is log points (max ~4096 or so)
                short[,] dataBuffer = new short[EcuFileInfo.ecuLogStruct.usedLogItems, frameList.Count];

                //Pre-set frame number for indexing
                for (int i = 0; i < frameList.Count; i++)
                {
                    // frameNr lets the line builder find its column in dataBuffer, since
                    // Parallel.ForEach supplies no index.
                    frameList[i].frameNr = i;
                }

                //Doing this to each column
                Parallel.For(0, EcuFileInfo.ecuLogStruct.usedLogItems, itemIndex =>
                {
                    //left to right, each item is a column
                    int arrayIndex = EcuFileInfo.ecuLogStruct.logItems[itemIndex];
                    //top to down, each frame is a row
                    for (int j = 0; j < frameList.Count; j++)
                    {
                        short newData;
                        // For an item missing from this frame the previous value is repeated;
                        // before any value has been seen that is 0, or the last value from an
                        // earlier batch.
                        if (frameList[j].rtValues.TryGetValue(arrayIndex, out newData))
                        {
                            lastKnownData[itemIndex] = newData; //save last known value of this item
                            // The counters are shared by all parallel tasks, hence the Interlocked
                            // increments.
                            Interlocked.Increment(ref existingCount);
                        }
                        else
                        {
                            newData = lastKnownData[itemIndex]; //missing data, use last write instead
                            Interlocked.Increment(ref skippedCount);
                        }

                        dataBuffer[itemIndex, j] = (lastKnownData[itemIndex]);
                    }

                });



                //Each frame / row can by string built parallel, independend from other frames....
                Parallel.ForEach(frameList, frame =>
                {
                    StringBuilder sbLine = new StringBuilder();
                    for (int i = 0; i < EcuFileInfo.ecuLogStruct.usedLogItems; i++)
                    {
                        // The raw value is multiplied by the item's scale before conversion, so
                        // raw 150 with scale 0.1 passes 15.0 to the converter.
                        double realValue = rtItemLUT[i].ValueConverter.ECUValueToDisplayValue(dataBuffer[i, frame.frameNr] * scaleLUT[i], scaleLUT[i]);
                        // ToString follows the current culture, so without the replace a culture
                        // with a decimal comma would write 1,5 instead of 1.5.
                        sbLine.Append(realValue.ToString().Replace(",", ".")); //Force .
                        sbLine.Append(LogFileWriter.SeperatorChar);
                    }
                    frame.logFileLine = sbLine.ToString();
                }); 

                //Actually write to file, in 1 frame / row at a time
                foreach (LogFrame frame in frameList)
                {
                    // Writing stays sequential so rows keep the order of frameList, whose frames
                    // the caller has sorted or read in order.
                    LogFileWriter.LogLineAsString(frame.logFileLine);
                }
                logStopWatch.Stop();

                Console.WriteLine("WriteLogFrames: frames=" + frameList.Count.ToString() + ", time=" + logStopWatch.ElapsedMilliseconds.ToString() + "ms");
            }
        }

        /// <summary>
        /// Frame markers that select the layout in getLogFrameFromBuffer; GEN2 frames carry the V2
        /// marker but use their own layout, decoded by TryGetLogFrameFromBufferGEN2.
        /// </summary>
        const uint LOG_DATA_START_HEADERV1 = 0xAACCAACC;
        const uint LOG_DATA_START_HEADERV2 = 0xBBCCAACC;
        const uint LOG_DATA_START_HEADERV3 = 0xCCCCAACC;

        /// <summary>
        /// First block of the GEN2 log area: table pointers below it are skipped, and the GEN2
        /// stream wraps back to it after the last usable block.
        /// </summary>
        const uint GEN2_LogMemStartBlock = 0x8000;
        /// <summary>
        /// Packed size 4 + 2 + 2 + 512 + 2 + 1 + 497 + 4 = 1024 bytes, two 512-byte blocks, which
        /// TryReadStartHeaderGEN2 checks before use.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto, Pack = 1)]
        struct ECULogGEN2FileStartHeaderStruct
        {
            public uint startHeader;
            public ushort logStartNrV2;
            public ushort usedLogItems;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)]
            public ushort[] logItems;
            public ushort logIntervalMS;
            public byte logEverything;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 497)]
            public byte[] spare;
            public uint crc32;
        }

        /// <summary>
        /// NVRAM table for up to 50 logs, giving each one's start block, count of data blocks and
        /// duration; GetLogListFromECU reads it whole.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto, Pack = 1)]
        struct ECULogGEN2NVFileInfoStruct
        {
            public ushort latestEntry;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 50)]
            public UInt32[] startHeaderPtrs;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 50)]
            public UInt32[] dataBlockCounters;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 50)]
            public UInt16[] logDurations;
        }

        /// <summary>
        /// 64-byte V1 start header, 4 + 2 + 2 + 6 + 1 + 1 + 44 + 4 bytes, with the CRC in the last
        /// 4.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto, Pack = 1)]
        struct ECULogStartHeaderStructV1
        {
            public uint startHeader;
            public ushort logStartNr;
            public ushort firstLogPage;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
            public byte[] spare1;
            public byte logRate;
            public byte usedLogItems;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 44)]
            public byte[] logItems;
            public uint crc32;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto, Pack = 1)]
        struct ECULogStartHeaderStructV2
        {
            public uint startHeader;
            public ushort logStartNr;
            public ushort firstLogPage;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
            public byte[] spare1;
            public byte logRate;
            public byte usedLogItems;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 118)]
            public ushort[] logItems;
            public uint crc32;
        }

        /// <summary>
        /// Reads the two-block GEN2 start header at startBlock, checks its CRC and fills
        /// outLogFileStruct, placing the first data block two blocks after the header. With
        /// logEverything set, the item list becomes every item the realtime handler knows;
        /// otherwise the header's own list is copied.
        /// </summary>
        private bool TryReadStartHeaderGEN2(uint startBlock, ref ECULogFileInfoStruct outLogFileStruct)
        {
            ECULogGEN2FileStartHeaderStruct headerStruct = new ECULogGEN2FileStartHeaderStruct();
            int rawsize = Marshal.SizeOf(headerStruct);
            // If the struct layout ever stops adding up to two blocks, this throws rather than
            // marshalling a wrong number of bytes.
            if (rawsize != (512 * 2))
                throw new System.OverflowException();

            byte[] buffer;
            result = EcuConnection.ReadRegion(startBlock, rawsize, out buffer);

            if (result != ECUComResult.OK)
                return false;

            IntPtr ptr = Marshal.AllocHGlobal(rawsize);
            Marshal.Copy(buffer, 0, ptr, rawsize);
            headerStruct = (ECULogGEN2FileStartHeaderStruct)Marshal.PtrToStructure(ptr, typeof(ECULogGEN2FileStartHeaderStruct));
            Marshal.FreeHGlobal(ptr);

            uint crc = Crc32.Compute(buffer, rawsize - 4);
            if (crc != headerStruct.crc32)
                return false;

            outLogFileStruct.logStartNr = headerStruct.logStartNrV2;
            // The interval in milliseconds becomes a rate by integer division: 20 ms gives 50 Hz,
            // and 3 ms gives 333.
            outLogFileStruct.logRateHz = 1000 / headerStruct.logIntervalMS;
            outLogFileStruct.firstLogPage = (int)startBlock + 2;
            outLogFileStruct.logEverything = (headerStruct.logEverything == 0) != true;
            if (outLogFileStruct.logEverything)
            {
                outLogFileStruct.logItems = RtDataHandler.GetAllItemsIndexList().ToArray();
                outLogFileStruct.usedLogItems = outLogFileStruct.logItems.Length;
            }
            else
            {
                outLogFileStruct.usedLogItems = headerStruct.usedLogItems;
                for (int i = 0; i < outLogFileStruct.usedLogItems; i++)
                {
                    outLogFileStruct.logItems[i] = headerStruct.logItems[i];
                }
            }

            return true;
        }

        /// <summary>
        /// Decodes one GEN2 frame at offset. It holds a 20-byte head (marker, size, packet number,
        /// log number and an 8-byte time), then 4-byte pairs of item index and value, then a CRC
        /// over everything before it. It returns false on a wrong marker, size, log number or CRC,
        /// and DownloadLogGEN2 takes that as the end of the log.
        /// </summary>
        bool TryGetLogFrameFromBufferGEN2(byte[] buffer, int offset, out int actualFrameSize, out LogFrame frame, ref ECULogFileInfoStruct headerStruct)
        {
            actualFrameSize = 0;
            frame = new LogFrame();
            uint startHeader = BitConverter.ToUInt32(buffer, offset);
            ushort frameSize = BitConverter.ToUInt16(buffer, offset + 4);
            uint packNr = BitConverter.ToUInt32(buffer, offset + 6);
            ushort logNr = BitConverter.ToUInt16(buffer, offset + 10);
            UInt64 time = BitConverter.ToUInt64(buffer, offset + 12);

            // The size limit keeps a corrupt size field from reading far past the buffer. A frame
            // of another log (an older one left in the ring memory) ends this log.
            if (startHeader == ECULogHandler.LOG_DATA_START_HEADERV2 && frameSize < 10000 && logNr == headerStruct.logStartNr)
            {
                frame.rtValues = new Dictionary<int, short>();
                frame.startHeader = startHeader;
                frame.packNr = packNr;
                frame.logStartNr = logNr;

                actualFrameSize = frameSize;

                frame.crc = BitConverter.ToUInt32(buffer, offset + frameSize - 4);
                if (frame.crc != Crc32.Compute(buffer, offset, frameSize - 4))
                {
                    //this should not ever happen because we are reading from an SD CARD
                    return false;
                }
                // The pairs fill the frame minus its 20 head bytes and 4 CRC bytes; a 32-byte
                // frame holds two pairs, at offset + 20 and offset + 24.
                int infoLength = frameSize - 24;
                int offset1 = offset + 20;
                while (infoLength > 0)
                {
                    ushort offset2 = BitConverter.ToUInt16(buffer, offset1);
                    short value = BitConverter.ToInt16(buffer, offset1 + 2);

                    frame.rtValues[offset2] = value;
                    infoLength -= 4;
                    offset1 += 4;
                }

                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// Streams a GEN2 log from its first data block, reading four requests of up to four blocks
        /// each per round, and decodes frames while enough bytes are buffered. Frames go to the
        /// writer in batches of 1000. The first frame that fails to decode flushes what is left and
        /// returns true. The undecoded tail moves to the front of a fresh buffer before the next
        /// round, and a read failure or user abort returns false.
        /// </summary>
        bool DownloadLogGEN2(ECULogFileInfoStruct headerStruct, LogFrameWriter logFrameWriter)
        {
            List<LogFrame> frameList = new List<LogFrame>();

            uint blockToRead = (uint)headerStruct.firstLogPage;
            uint NumBlocksToRead = 4;
            uint OuterLoopCount = 4;
            // Decoding proceeds only while at least this many bytes are buffered after readOffset,
            // so each frame is decoded with that much received data behind its start.
            int bufferCapcaity = RtDataHandler.ECUMemAreaSize * 2 + 24;// sizeof(ECU_Log_Data_Header) + MAINECU_RTOFFSET * 2 + 24;

            byte[] Data = new byte[NumBlocksToRead * OuterLoopCount * 2 * 512];
            int writeOffset = 0;
            int dataLength = 0;
            int readOffset = 0;

            int frameTotalCount = 0;
            Stopwatch logStopWatch = Stopwatch.StartNew();
            int bytesread = 0;

            while (true)
            {
                for (int i = 0; i < OuterLoopCount; i++)
                {
                    //last 1% of MAIN ECU memory card is used for firmware storage
                    uint numblocksRemaining = SettingsHandler.ecuVersion.memCardUsableBlocks - blockToRead;
                    // Near the end of the usable blocks a request shrinks to what is left, for
                    // example 2 blocks when only 2 remain, and the next request restarts at the
                    // log area's first block.
                    uint blocksToRead = Math.Min(NumBlocksToRead, numblocksRemaining);
                    int bytesToRcv = (int)(blocksToRead * 512);
                    result = EcuConnection.ReadRegion(blockToRead, bytesToRcv, out byte[] buffer);
                    if (result != ECUComResult.OK)
                        return false;

                    // New bytes go after those still undecoded from the previous round.
                    Buffer.BlockCopy(buffer, 0, Data, writeOffset, bytesToRcv);

                    blockToRead += blocksToRead;
                    writeOffset += bytesToRcv;
                    dataLength += bytesToRcv;
                    if (blockToRead >= SettingsHandler.ecuVersion.memCardUsableBlocks)
                    {
                        blockToRead = GEN2_LogMemStartBlock;
                    }

                }
                while (dataLength >= bufferCapcaity)
                {
                    bool fail = false;
                    if (TryGetLogFrameFromBufferGEN2(Data, readOffset, out int actualFrameSize, out LogFrame frame, ref headerStruct))
                    {
                        frameTotalCount++;
                        frameList.Add(frame);

                        // readOffset grows by the frame's size as dataLength shrinks by it, so
                        // readOffset + dataLength always equals writeOffset.
                        dataLength -= actualFrameSize;
                        readOffset += actualFrameSize;
                        bytesread += actualFrameSize;
                    }
                    else
                    {
                        fail = true;
                    }
                    // Each batch prints its throughput, using the byte count and stopwatch that
                    // are reset after the write.
                    if (frameList.Count >= 1000 || fail)
                    {

                        logStopWatch.Stop();
                        double rateBytesPerSecond = (double)bytesread / logStopWatch.Elapsed.TotalSeconds;
                        Console.WriteLine("DownloadLogGEN2: bytes=" + bytesread.ToString() + ", time=" + logStopWatch.ElapsedMilliseconds.ToString() + "ms datarate: "+ (rateBytesPerSecond /1024.0).ToString() +" kb/s");
                        bytesread = 0;

                        logFrameWriter.WriteLogFrames(frameList);
                        frameList.Clear();
                        logStopWatch = Stopwatch.StartNew();
                    }

                    // The first frame that fails to decode is treated as the end of the log, so
                    // the download counts as successful.
                    if (fail)
                        return true;
                }
                // The undecoded remainder moves to the start of a new buffer, so readOffset starts
                // again at 0 and the next round appends after it.
                byte[] Datanew = new byte[NumBlocksToRead * OuterLoopCount * 2 * 512];
                Buffer.BlockCopy(Data, readOffset, Datanew, 0, dataLength);
                Data = Datanew;

                writeOffset = dataLength;
                readOffset = 0;

                // Progress counts frames, and abort is checked once per round after decoding.
                LogDownloadProgressDialog.SetProgress(frameTotalCount);
                if (LogDownloadProgressDialog.abortSignal)
                    return false;
            }
        }

        /// <summary>
        /// Builds ecuFlashLogFileList from the ECU. GEN2 reads the NVRAM table and keeps each entry
        /// that starts inside the log area, has data blocks and has a header that passes its CRC.
        /// V1 and V2 read page 0 and an NVRAM array with one 16-bit length per header slot, keeping
        /// each header whose CRC matches and whose first data page decodes. A read failure returns
        /// early, keeping entries added so far, with the status left in result.
        /// </summary>
        public void GetLogListFromECU()
        {

            if (protVersion == ProtocolVersion.GEN2)
            {
                ECULogGEN2NVFileInfoStruct headerStruct = new ECULogGEN2NVFileInfoStruct();
                int rawsize = Marshal.SizeOf(headerStruct);
                byte[] buffer = new byte[rawsize];
                result = EcuConnection.ReadBlocks(ECUConnection.EcuTarget.Ecu, (byte)FenleLinData.MessageId.ONLINE_MESSAGE_READ_NVRAM_MEMORY_CARD_INFO, 0, rawsize, ref buffer);
                if (result != ECUComResult.OK)
                    return;

                IntPtr ptr = Marshal.AllocHGlobal(rawsize);
                Marshal.Copy(buffer, 0, ptr, rawsize);
                headerStruct = (ECULogGEN2NVFileInfoStruct)Marshal.PtrToStructure(ptr, typeof(ECULogGEN2NVFileInfoStruct));
                Marshal.FreeHGlobal(ptr);

                for (int i = 0; i < 50; i++)
                {
                    // Entries outside GEN2_LogMemStartBlock to memCardUsableBlocks, or with no
                    // data blocks, are skipped without any read.
                    if (headerStruct.startHeaderPtrs[i] >= GEN2_LogMemStartBlock &&
                       SettingsHandler.ecuVersion.memCardUsableBlocks >= headerStruct.startHeaderPtrs[i] &&
                       (headerStruct.dataBlockCounters[i] != 0))
                    {
                        ECULogFileInfoStruct outLogFileStruct = new ECULogFileInfoStruct();
                        Console.WriteLine("Trying to read file header " + headerStruct.startHeaderPtrs[i]);
                        if (TryReadStartHeaderGEN2(headerStruct.startHeaderPtrs[i], ref outLogFileStruct))
                        {
                            ECUFlashLogFile LogFile = new ECUFlashLogFile();
                            LogFile.ecuLogStruct = outLogFileStruct;
                            LogFile.logSortIndex = i;
                            LogFile.logLengthSec = headerStruct.logDurations[i];
                            // The byte length follows from the block count at 512 bytes a block,
                            // so 10 blocks give 5120.
                            LogFile.logLengthBytes = (int)headerStruct.dataBlockCounters[i] * 512;

                            ecuFlashLogFileList.Add(LogFile);
                            Console.WriteLine("Valid file " + i);
                        }
                        else
                        {
                            Console.WriteLine("Invalid file " + i);
                        }
                    }
                }

                Console.WriteLine("File list complete");
            }
            else
            {

                result = EcuConnection.ReadDataPages(0, out byte[] memBuffer, protVersion == ProtocolVersion.V1 ? EcuDataLoader.EcuGeneration.Gen1 : EcuDataLoader.EcuGeneration.Gen2);
                if (result != ECUComResult.OK)
                    return;

                // Header i starts at byte i * 64 for V1 and i * 256 for V2, so page 0 holds 8 or
                // 16 of them.
                int numHeaderToRead = 8;
                if (protVersion == ProtocolVersion.V2)
                    numHeaderToRead = 16;

                //get the 16 file info structs with their log indexes (last log written first)
                byte[] fileInfoArrayBuffer = new byte[numHeaderToRead * 2];
                result = EcuConnection.ReadBlocks(ECUConnection.EcuTarget.Ecu, (byte)FenleLinData.MessageId.ONLINE_MESSAGE_READ_NVRAM_MEMORY_CARD_INFO, 0, numHeaderToRead * 2, ref fileInfoArrayBuffer);
                if (result != ECUComResult.OK)
                    return;

                // One 16-bit length per header slot, in the same order as the headers on page 0.
                ushort[] nvInfoArray = ECUStatic.byteArrayToUInt16Array(fileInfoArrayBuffer);

                for (int i = 0; i < numHeaderToRead; i++)
                {
                    if (protVersion == ProtocolVersion.V1)
                    {
                        ECULogFileInfoStruct structInfo = new ECULogFileInfoStruct();
                        if (TryGetStartHeaderFromBufferV1(memBuffer, i, structInfo))
                        {
                            if (TryIfHeaderHasDataV1(structInfo))
                            {
                                ECUFlashLogFile LogFile = new ECUFlashLogFile();
                                LogFile.ecuLogStruct = structInfo;
                                LogFile.logSortIndex = i;
                                // The NV value counts samples, so dividing by the rate gives
                                // seconds. A rate of 0 (none reported) counts as 20 Hz, as
                                // DownloadLogs takes it.
                                int rateHz = structInfo.logRateHz != 0 ? structInfo.logRateHz : 20;
                                // Integer division, so 1000 samples at 50 Hz give 20 s and
                                // anything below one second gives 0.
                                LogFile.logLengthSec = nvInfoArray[i] / rateHz;
                                // The estimate is two bytes per item per sample: 10 items for 20 s
                                // at 50 Hz give 20 * 20 * 50 = 20000 bytes.
                                LogFile.logLengthBytes = (LogFile.ecuLogStruct.usedLogItems * 2) * LogFile.logLengthSec * rateHz;
                                ecuFlashLogFileList.Add(LogFile);
                            }
                        }
                    }
                    else
                    {
                        ECULogFileInfoStruct structInfo = new ECULogFileInfoStruct();
                        if (TryGetStartHeaderFromBufferV2(memBuffer, i, structInfo))
                        {
                            if (TryIfHeaderHasDataV2(structInfo))
                            {
                                ECUFlashLogFile LogFile = new ECUFlashLogFile();
                                LogFile.ecuLogStruct = structInfo;
                                LogFile.logSortIndex = i;
                                // The NV value counts 10 ms units, so for example 500 gives 50 s.
                                // Note that this expression divides by the rate; a rate of 0
                                // (none reported) counts as 20 Hz, as DownloadLogs takes it.
                                int rateHz = structInfo.logRateHz != 0 ? structInfo.logRateHz : 20;
                                LogFile.logLengthSec = (nvInfoArray[i]) * 10 / rateHz; // V2 API log length * 10msec
                                // Same estimate as V1: 5 items for 50 s at 20 Hz give 10 * 50 * 20
                                // = 10000 bytes.
                                LogFile.logLengthBytes = (LogFile.ecuLogStruct.usedLogItems * 2) * LogFile.logLengthSec * rateHz;
                                ecuFlashLogFileList.Add(LogFile);
                            }
                            else
                            {
                                //log header valid start page invalid
                            }
                        }
                        else
                        {
                            //log header valid crc invalid
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Downloads each requested log into its filePath while a progress dialog shows. For each
        /// entry it opens a LogFileWriter with the item list and sample interval, fetches and
        /// writes the frames, and stops the log. GEN2 streams through the frame writer, while V1
        /// and V2 collect all frames, sort them by packet number and write them once. A file that
        /// cannot be opened or a failed download ends the whole run and clears the request list.
        /// </summary>
        public void DownloadLogs(List<ECUFlashLogFile> ecuLogDownLoadRequestList)
        {
            LogDownloadProgressDialog.ShowSplashScreen();


            for (int i = 0; i < ecuLogDownLoadRequestList.Count; i++)
            {
                string logName = ecuLogDownLoadRequestList[i].filePath;
                LogDownloadProgressDialog.SetFileNr(ecuLogDownLoadRequestList.Count, i);

                bool result1;
                  
                // With no known rate the interval defaults to 0.05 s, matching 20 Hz; a rate of 50
                // Hz gives 0.02 s.
                double dt = 0.05;
                if (ecuLogDownLoadRequestList[i].ecuLogStruct.logRateHz != 0)
                    dt = (1.0 / (double)ecuLogDownLoadRequestList[i].ecuLogStruct.logRateHz);

                List<int> logItemIndexList = new List<int>();
                for (int j = 0; j < ecuLogDownLoadRequestList[i].ecuLogStruct.usedLogItems; j++)
                {
                    logItemIndexList.Add(ecuLogDownLoadRequestList[i].ecuLogStruct.logItems[j]);
                }

                LogFileWriter LogWriter = new LogFileWriter();
                if (LogWriter.CreateAndOpenLog(logName, logItemIndexList, RtDataHandler, SettingsHandler, dt) == false)
                {
                    // Failing to open one output file drops all remaining requests.
                    ecuLogDownLoadRequestList.Clear();
                    return;
                }

                // One frame writer per file, so last known values never carry over from one log to
                // the next.
                LogFrameWriter frameWriter = new LogFrameWriter(RtDataHandler, LogWriter, ecuLogDownLoadRequestList[i]);

                if (SettingsHandler.isGEN2)
                {
                    result1 = DownloadLogGEN2(ecuLogDownLoadRequestList[i].ecuLogStruct, frameWriter);
                }
                else
                {
                    List<LogFrame> frameList = new List<LogFrame>();
                    result1 = downLoadAllLogFramesForStartHeader(ecuLogDownLoadRequestList[i].ecuLogStruct, frameList);
                    // The collected frames are sorted and written only when the last page read
                    // succeeded.
                    if (result == ECUComResult.OK)
                    {
                        frameList.Sort(ECULogHandler.LogFrameSortCompare);
                        frameWriter.WriteLogFrames(frameList);
                    }
                }
                // A false result from either download path, including a user abort, is marked as a
                // read error.
                if (result1 == false)
                {
                    result = ECUComResult.ERROR_READ_ERROR;
                    System.Media.SystemSounds.Beep.Play();

                }
                // On error the current file is aborted rather than stopped, and the remaining
                // requests are dropped.
                if (result != ECUComResult.OK)
                {
                    MessageBox.Show("Download failed!");
                    ecuLogDownLoadRequestList.Clear();
                    LogWriter.AbortLog();
                    return;
                }
                Debug.WriteLine("Log download completed, read=" + frameWriter.existingCount.ToString() + " skipped=" + frameWriter.skippedCount.ToString());
                LogWriter.StopLog();
            }

            // The request list is emptied after a complete run too, so callers must fill it again
            // for another download.
            ecuLogDownLoadRequestList.Clear();



            LogDownloadProgressDialog.CloseForm();
        }
    }
}
