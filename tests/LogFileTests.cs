/*
 * Exercises the program's logging through its own classes, reaching private members by reflection
 * where needed. Each test builds a realtime handler with LoadHandler and feeds it frames with
 * Frame, which decode a byte image and then fire the update event. The writers, the live-log
 * handler, the freeze-frame plot and the ECU log parsers all read from that handler. Some tests
 * write files and compare their lines. The ECU-log tests instead build headers, frames or a whole
 * log memory byte by byte, each with its CRC32 computed the way the parser checks it. Each test
 * writes its files under TempName and deletes them in a finally block.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using FenleLin.Controls;
using FenleLin.Controls.LogPlotControl;
using FenleLin.ECUCom;
using FenleLin.Helpers;
using Xunit;

// Realtime data and logging: the test log, the live log and its freeze frame, the logs downloaded
// from the ECU's memory, and the values the realtime displays show.
public class LogFileTests
{
    /// <summary>
    /// Builds a handler through RealtimeTests.LoadHandler with four more channels; RPM [0] and
    /// Coolant temp [1], seen in the expected header lines, come from that helper.
    /// </summary>
    private static ECURealtimeDataHandler LoadHandler()
    {
        // Each offset here is twice the channel's word position in Frame's image: AFR at word 2,
        // state at 3, faults at 4, frame time at word 5, which Frame always sets to 50.
        return RealtimeTests.LoadHandler(
            "<Item name=\"AFR, bank 1\" index=\"2\" offset=\"4\" type=\"u16\" scale=\"0.01\" unit=\"\" group=\"1\"/>" +
            "<Item name=\"Engine state\" index=\"3\" offset=\"6\" type=\"u16\" scale=\"1\" unit=\"\" group=\"1\" labels=\"0=Off;1=Cranking;2=Running\"/>" +
            "<Item name=\"Faults\" index=\"4\" offset=\"8\" type=\"u16\" scale=\"1\" unit=\"\" group=\"1\" labels=\"displayasbits;0=OK;1=Low oil;4=Overheat\"/>" +
            // The live log takes channel 498 as the milliseconds since the frame before.
            "<Item name=\"Frame time\" index=\"498\" offset=\"10\" type=\"u16\" scale=\"1\" unit=\"ms\" group=\"1\"/>");
    }

    // One realtime image decoded and announced, as ECUConnection and main.Main's OnECURealtimeData do.
    private static void Frame(ECURealtimeDataHandler handler, int rpm, int coolantRaw, int afrRaw = 1470, int state = 2, int faults = 0)
    {
        // Word i of the image is channel i's raw value, so the defaults give AFR 1470 × 0.01 =
        // 14.7, engine state 2 (Running) and no fault bits.
        int[] words = { rpm, coolantRaw, afrRaw, state, faults, 50 };
        byte[] image = new byte[2 * words.Length];
        for (int i = 0; i < words.Length; i++)
            BitConverter.GetBytes((short)words[i]).CopyTo(image, 2 * i);
        handler.LoadValuesFromDataBuffer(ref image, 0);
        // The tests rely on each call adding one row to a RealtimeDataPlotLogHandler built earlier
        // on the same handler.
        handler.SendUpdateEvent();
    }

    private static string TempName()
    {
        // The "N" format gives 32 hex digits with no hyphens, so names from tests running at once
        // never clash; callers add the extension that picks the log format.
        return Path.Combine(Path.GetTempPath(), "LogFileTests-" + Guid.NewGuid().ToString("N"));
    }

    private static object Call(object target, string method, params object[] args)
    {
        // Only non-public instance methods are found. Invoke writes ref and out results back into
        // the args array, which is how callers read a parser's consumed length and frame.
        return target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(target, args);
    }

    [Fact]
    public void CsvLogSeparatesWithCommasKeepingNamesWholeAndDecimalPoints()
    {
        // Runs under a German culture, where the decimal mark is a comma, to show the CSV output
        // does not follow the thread culture.
        ECURealtimeDataHandler realtime = LoadHandler();
        string path = TempName() + ".csv";
        CultureInfo culture = Thread.CurrentThread.CurrentCulture;
        Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
        try
        {
            LogFileWriter writer = new LogFileWriter();
            // The .csv extension picks comma separation. The AFR name's own comma is replaced by a
            // hyphen in the header so it does not split the column.
            Assert.True(writer.CreateAndOpenLog(path, new List<int> { 0, 1, 2 }, realtime, null, 0.05));
            // Coolant -125 is scaled by 0.1 to -12.5, printed with a point; every line ends with a
            // trailing separator.
            Frame(realtime, 3000, -125);
            writer.LogCurrent(realtime);
            writer.StopLog();

            Assert.Equal(new[] { "RPM [0],Coolant temp [1],AFR- bank 1 [2],", "3000,-12.5,14.7," }, File.ReadAllLines(path));
        }
        finally
        {
            // The culture is restored because the test runner reuses its threads.
            Thread.CurrentThread.CurrentCulture = culture;
            File.Delete(path);
        }
    }

    [Fact]
    public void SavedLiveLogSelectionHoldsOnlyTheSelectedRows()
    {
        ECURealtimeDataHandler realtime = LoadHandler();
        // The live handler must exist before the frames, since it records only frames announced
        // after it starts listening.
        RealtimeDataPlotLogHandler live = new RealtimeDataPlotLogHandler(realtime);
        foreach (int rpm in new[] { 1000, 2000, 3000, 4000 })
            Frame(realtime, rpm, 850);
        string path = TempName() + ".FenleLin-log";
        try
        {
            // The live log's "save selection" menu, with frames 1 to 2 selected.
            LogFileWriter writer = new LogFileWriter();
            // GetAllChannels gives all six channels in index order, 498 last, which fixes the
            // header below; the .FenleLin-log extension gives tab separation.
            Assert.True(writer.CreateAndOpenLog(path, live.GetAllChannels(), realtime, null, live.LoggingRate));
            // The range is inclusive: rows 1 and 2 are the 2000 and 3000 rpm frames. Coolant 850
            // prints as 85, with no trailing decimals.
            writer.LogRangeFromRTLogHandler(live, 1, 2);
            writer.StopLog();

            string[] lines = File.ReadAllLines(path);
            Assert.Equal("RPM [0]\tCoolant temp [1]\tAFR, bank 1 [2]\tEngine state [3]\tFaults [4]\tFrame time [498]\t", lines[0]);
            Assert.Equal(new[] { "2000\t85\t14.7\t2\t0\t50\t", "3000\t85\t14.7\t2\t0\t50\t" }, lines.Skip(1));
        }
        finally
        {
            File.Delete(path);
        }
    }

    [Fact]
    public void PausedLiveLogFreezesTheValuesAtTheCursor()
    {
        ECURealtimeDataHandler realtime = LoadHandler();
        ECUFreezeFrameDataHandler freeze = new ECUFreezeFrameDataHandler();
        // As main.Main's InitMemLogging joins them.
        FenleLinLogPlotControl logCtrl = new FenleLinLogPlotControl();
        // Joined in the same order as the live program: freeze handler, realtime source, then the
        // live log that the cursor indexes.
        logCtrl.freezeFrameHandler = freeze;
        logCtrl.rtDataHandler = realtime;
        RealtimeDataPlotLogHandler live = new RealtimeDataPlotLogHandler(realtime);
        logCtrl.LogDataHandler = live;
        logCtrl.FollowLatestData = true;
        Frame(realtime, 1000, -50);
        Frame(realtime, 2000, 850);
        Frame(realtime, 3000, 900);
        // While the plot follows the newest data there is no fixed cursor, so the freeze frame
        // stays invalid.
        logCtrl.UpdateFreezeFrameData();
        Assert.False(freeze.FreezeFrameValid);

        // The live button pauses the log; a later frame is not recorded, and a click in the plot
        // puts the cursor on the second frame.
        logCtrl.FollowLatestData = false;
        // With the log paused, the 4000 rpm frame is not recorded, leaving three rows.
        live.SetPause(true);
        Frame(realtime, 4000, 950);
        // Cursor 1 is the second recorded frame (2000 rpm, coolant 85); its frame-time channel 498
        // holds the 50 from Frame.
        logCtrl.GraphLineHighlightValuePtr = 1;
        logCtrl.UpdateFreezeFrameData();

        Assert.True(freeze.FreezeFrameValid);
        Assert.Equal(3, live.DataLength);
        Assert.Equal(2000, freeze.GetValue(0), 6);
        Assert.Equal(85, freeze.GetValue(1), 6);
        Assert.Equal(50, freeze.GetValue(498), 6);
    }

    [Fact]
    public void EcuLogStartHeadersListTheLoggedChannelsAndRate()
    {
        ECULogHandler ecuLog = new ECULogHandler();

        // First generation: 64-byte headers; a set bit in the spare bytes adds 256 to that item.
        byte[] page = new byte[128];
        // First-generation header layout: log number at bytes 4–5, first page at 6–7, a bit field
        // from byte 8, rate in Hz at 14, item count at 15, and one item byte each from 16. A CRC32
        // over the first 60 bytes sits in the last four.
        byte[] v1 = new byte[64];
        BitConverter.GetBytes((ushort)7).CopyTo(v1, 4);
        BitConverter.GetBytes((ushort)12).CopyTo(v1, 6);
        // Byte 9, bit 1 is bit 9 of the field, so item 9 (raw 49) reads as 49 + 256 = 305.
        v1[8 + 1] = 0x02;            // item 9
        v1[14] = 20;                 // Hz
        v1[15] = 10;
        for (int i = 0; i < 10; i++)
            v1[16 + i] = (byte)(40 + i);
        BitConverter.GetBytes(Crc32.Compute(v1, 60)).CopyTo(v1, 60);
        // Copied to offset 64, the second 64-byte slot, which is why the parser is called with
        // slot 1.
        v1.CopyTo(page, 64);
        ECULogHandler.ECULogFileInfoStruct first = new ECULogHandler.ECULogFileInfoStruct();
        Assert.True((bool)Call(ecuLog, "TryGetStartHeaderFromBufferV1", page, 1, first));
        Assert.Equal(7, first.logStartNr);
        Assert.Equal(12, first.firstLogPage);
        Assert.Equal(20, first.logRateHz);
        Assert.Equal(new[] { 40, 41, 42, 43, 44, 45, 46, 47, 48, 49 + 256 }, first.logItems.Take(10));

        // Second generation: 256-byte headers with 118 item words; items past 118 are packed 11
        // bits each into the words' top 5 bits, and rate code 102 means 500 Hz.
        byte[] v2 = new byte[256];
        // Second-generation layout: rate code at 14, count at 15, 118 little-endian item words
        // from 16, and a CRC32 over 252 bytes at 252.
        v2[14] = 102;
        v2[15] = 120;
        ushort[] words = Enumerable.Range(0, 118).Select(i => (ushort)(300 + i)).ToArray();
        // Items 118 and 119 (1500 and 1999) form one 22-bit value, spread 5 bits per word over the
        // top bits 11–15 of words 0 to 4. Word 0, for example, gains 1500 & 31 = 28 shifted by 11.
        // Item words stay below 2048, so the low 11 bits still read 300.
        ulong packed = 1500UL | (1999UL << 11);
        for (int k = 0; k < 5; k++)
            words[k] |= (ushort)(((packed >> (5 * k)) & 31) << 11);
        for (int i = 0; i < 118; i++)
            BitConverter.GetBytes(words[i]).CopyTo(v2, 16 + 2 * i);
        BitConverter.GetBytes(Crc32.Compute(v2, 252)).CopyTo(v2, 252);
        ECULogHandler.ECULogFileInfoStruct second = new ECULogHandler.ECULogFileInfoStruct();
        Assert.True((bool)Call(ecuLog, "TryGetStartHeaderFromBufferV2", v2, 0, second));
        Assert.Equal(500, second.logRateHz);
        Assert.Equal(120, second.usedLogItems);
        Assert.Equal(new[] { 300, 301, 417, 1500, 1999 }, new[] { 0, 1, 117, 118, 119 }.Select(i => second.logItems[i]));

        // A header whose CRC does not match is no log.
        v2[20] ^= 1;
        Assert.False((bool)Call(ecuLog, "TryGetStartHeaderFromBufferV2", v2, 0, new ECULogHandler.ECULogFileInfoStruct()));
    }

    // A sparse (second generation) log frame: mask bit i says item i of the header is present.
    private static byte[] SparseFrame(uint packNr, params short?[] items)
    {
        // Layout: a constant 4-byte marker, the pack number, log number 7, a 15-byte presence mask
        // (120 bits), the present values in item order, then a CRC32 over everything before it.
        List<byte> frame = new List<byte>();
        frame.AddRange(BitConverter.GetBytes(0xBBCCAACCu));
        frame.AddRange(BitConverter.GetBytes(packNr));
        frame.AddRange(BitConverter.GetBytes((ushort)7));
        byte[] mask = new byte[15];
        // For items (null, 3500), only bit 1 of mask byte 0 is set and one value follows.
        for (int i = 0; i < items.Length; i++)
            if (items[i].HasValue)
                mask[i / 8] |= (byte)(1 << (i % 8));
        frame.AddRange(mask);
        foreach (short? value in items.Where(v => v.HasValue))
            frame.AddRange(BitConverter.GetBytes(value.Value));
        frame.AddRange(BitConverter.GetBytes(Crc32.Compute(frame.ToArray(), frame.Count)));
        return frame.ToArray();
    }

    private static string WriteEcuLog(ECURealtimeDataHandler realtime, ECULogHandler.ECUFlashLogFile logFile, IEnumerable frames)
    {
        string path = TempName() + ".FenleLin-log";
        LogFileWriter writer = new LogFileWriter();
        // The columns are the header's first usedLogItems items, in header order.
        Assert.True(writer.CreateAndOpenLog(path, logFile.ecuLogStruct.logItems.Take(logFile.ecuLogStruct.usedLogItems).ToList(), realtime, null, 0.05));
        Type frameType = typeof(ECULogHandler).GetNestedType("LogFrame", BindingFlags.NonPublic);
        // WriteLogFrames is handed a List of the private LogFrame type, so the frames are
        // collected into that typed list, not a List<object>.
        IList frameList = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(frameType));
        foreach (object frame in frames)
            frameList.Add(frame);
        object frameWriter = Activator.CreateInstance(typeof(ECULogHandler).GetNestedType("LogFrameWriter", BindingFlags.NonPublic), realtime, writer, logFile);
        frameWriter.GetType().GetMethod("WriteLogFrames").Invoke(frameWriter, new object[] { frameList });
        writer.StopLog();
        return path;
    }

    [Fact]
    public void EcuLogFramesMissingAChannelRepeatItsLastValue()
    {
        ECURealtimeDataHandler realtime = LoadHandler();
        ECULogHandler ecuLog = new ECULogHandler();
        ECULogHandler.ECUFlashLogFile logFile = new ECULogHandler.ECUFlashLogFile { ecuLogStruct = new ECULogHandler.ECULogFileInfoStruct() };
        logFile.ecuLogStruct.logStartNr = 7;
        logFile.ecuLogStruct.usedLogItems = 2;
        logFile.ecuLogStruct.logItems[0] = 1;
        logFile.ecuLogStruct.logItems[1] = 0;

        // One page: the frames follow each other, each as long as the items it holds.
        byte[] page = SparseFrame(1, -125, 3000).Concat(SparseFrame(2, null, 3500)).Concat(SparseFrame(3, 900, null)).ToArray();
        List<object> frames = new List<object>();
        int offset = 0;
        while (offset < page.Length)
        {
            // Each read gets the rest of the page plus 64 zero bytes. The 0 is the out slot, which
            // receives the bytes the frame took.
            object[] args = { page.Skip(offset).Concat(new byte[64]).ToArray(), logFile.ecuLogStruct, 0 };
            frames.Add(Call(ecuLog, "getLogFrameFromBuffer", args));
            offset += (int)args[2];
        }
        // The reported lengths must add up to the page exactly, or the next frame would be read
        // from the wrong place.
        Assert.Equal(page.Length, offset);
        string path = WriteEcuLog(realtime, logFile, frames);
        try
        {
            // Columns follow header order (item 1, then item 0). A value absent from a frame
            // repeats the row before: -12.5 in row two, 3500 in row three.
            Assert.Equal(new[] { "Coolant temp [1]\tRPM [0]\t", "-12.5\t3000\t", "-12.5\t3500\t", "90\t3500\t" }, File.ReadAllLines(path));
        }
        finally
        {
            File.Delete(path);
        }
    }

    // A memory-card (GEN2) log frame: header, then (item, value) pairs, then the CRC.
    private static byte[] Gen2Frame(uint packNr, params short[] pairs)
    {
        // Layout: marker, then a 2-byte frame length of 20 header bytes + 2 per short + 4 CRC
        // bytes. Gen2Frame(1, 0, 3000, 2, 1470) is therefore 32 bytes. The pack number, log number
        // 7 and an 8-byte field follow, then the pairs and a CRC32.
        List<byte> frame = new List<byte>();
        frame.AddRange(BitConverter.GetBytes(0xBBCCAACCu));
        frame.AddRange(BitConverter.GetBytes((ushort)(20 + 2 * pairs.Length + 4)));
        frame.AddRange(BitConverter.GetBytes(packNr));
        frame.AddRange(BitConverter.GetBytes((ushort)7));
        frame.AddRange(BitConverter.GetBytes(123456UL));
        foreach (short value in pairs)
            frame.AddRange(BitConverter.GetBytes(value));
        frame.AddRange(BitConverter.GetBytes(Crc32.Compute(frame.ToArray(), frame.Count)));
        return frame.ToArray();
    }

    [Fact]
    public void MemoryCardLogFrameGivesItsItemPairsAndABadCrcOrAnotherLogsFrameEndsTheLog()
    {
        ECURealtimeDataHandler realtime = LoadHandler();
        ECULogHandler ecuLog = new ECULogHandler();
        ECULogHandler.ECUFlashLogFile logFile = new ECULogHandler.ECUFlashLogFile { ecuLogStruct = new ECULogHandler.ECULogFileInfoStruct() };
        logFile.ecuLogStruct.logStartNr = 7;
        logFile.ecuLogStruct.usedLogItems = 2;
        logFile.ecuLogStruct.logItems[0] = 0;
        logFile.ecuLogStruct.logItems[1] = 2;

        byte[] first = Gen2Frame(1, 0, 3000, 2, 1470);
        // Eight leading bytes show the parser honours its start offset; 64 zero bytes pad the end.
        byte[] buffer = new byte[8].Concat(first).Concat(Gen2Frame(2, 2, 1320)).Concat(new byte[64]).ToArray();
        // Arguments: buffer, start offset, out consumed length, out frame, and the header the
        // frame must belong to.
        object[] args = { buffer, 8, 0, null, logFile.ecuLogStruct };
        Assert.True((bool)Call(ecuLog, "TryGetLogFrameFromBufferGEN2", args));
        Assert.Equal(first.Length, (int)args[2]);
        object frameOne = args[3];
        args = new object[] { buffer, 8 + first.Length, 0, null, logFile.ecuLogStruct };
        Assert.True((bool)Call(ecuLog, "TryGetLogFrameFromBufferGEN2", args));
        string path = WriteEcuLog(realtime, logFile, new[] { frameOne, args[3] });
        try
        {
            // The second frame holds only item 2 (1320 → 13.2), so RPM repeats 3000.
            Assert.Equal(new[] { "RPM [0]\tAFR, bank 1 [2]\t", "3000\t14.7\t", "3000\t13.2\t" }, File.ReadAllLines(path));
        }
        finally
        {
            File.Delete(path);
        }

        // A changed value byte in the first frame.
        buffer[8 + 22] ^= 1;
        Assert.False((bool)Call(ecuLog, "TryGetLogFrameFromBufferGEN2", new object[] { buffer, 8, 0, null, logFile.ecuLogStruct }));

        // The second frame, left in the ring memory by log 7, read while downloading log 8.
        logFile.ecuLogStruct.logStartNr = 8;
        Assert.False((bool)Call(ecuLog, "TryGetLogFrameFromBufferGEN2", new object[] { buffer, 8 + first.Length, 0, null, logFile.ecuLogStruct }));
    }

    // The ECU's log memory over a first-generation link, as ECUConnection.ReadMemory asks for it:
    // answer(message, address, length) gives the bytes, sent back after the 0x80 status with their CRC.
    private class LogMemoryLink : ConnectionBase
    {
        /// <summary>
        /// The request carries the message at byte 1, the address (in blocks) at bytes 2–3 and the
        /// length at 4–5.
        /// </summary>
        private readonly Func<byte, int, int, byte[]> answer;
        public LogMemoryLink(Func<byte, int, int, byte[]> answer) { this.answer = answer; }
        public override ECUComResult Open(ItemDescriptor item) { return ECUComResult.OK; }
        public override ECUComResult Close() { return ECUComResult.OK; }
        public override bool IsOpened() { return true; }
        public override ECUComResult SetReplyTimeout(uint timeout) { return ECUComResult.OK; }
        public override ECUConnection.ConnectionKind GetCommType() { return ECUConnection.ConnectionKind.Gen1; }
        public override string GetCommPartnerInfo() { return "log memory"; }
        public override ECUComResult SendAndReceivePackets(byte[] transmit, uint transmitBytes, byte[] receive, uint receiveBytes, ref uint receivedBytes)
        {
            int length = BitConverter.ToUInt16(transmit, 4);
            receive[0] = 0x80;
            answer(transmit[1], BitConverter.ToUInt16(transmit, 2), length).CopyTo(receive, 1);
            // The CRC32 covers the status byte and the data, and is placed right after them.
            BitConverter.GetBytes(Crc32.Compute(receive, length + 1)).CopyTo(receive, length + 1);
            // Reports the whole receive size as read, whatever the length asked for.
            receivedBytes = receiveBytes;
            return ECUComResult.OK;
        }
    }

    // The list of logs in the ECU's memory, read as main.Main's worker reads it for a unit of this
    // hardware revision; the NV info (message 54) gives the lengths in nv.
    private static List<ECULogHandler.ECUFlashLogFile> EcuLogList(int hwRevision, byte[] memory, int blockSize, params ushort[] nv)
    {
        ECUConnection link = new ECUConnection();
        // Replaces the ECUConnection's private link, so every read it makes is answered from the
        // arrays here.
        typeof(ECUConnection).GetField("connection", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(link, new LogMemoryLink((message, address, length) =>
            message == 54 ? nv.SelectMany(BitConverter.GetBytes).Concat(new byte[length]).Take(length).ToArray() : memory.Skip(address * blockSize).Take(length).ToArray()));
        ECUSettingsHandler settings = SettingsTests.NewHandler();
        // The hardware revision is set on the settings the log handler reads; the two list tests
        // pass 7 and 3.
        settings.ecuVersion.hwRevision = hwRevision;
        ECULogHandler ecuLog = new ECULogHandler { EcuConnection = link, SettingsHandler = settings };
        ecuLog.GetLogListFromECU();
        Assert.Equal(ECUComResult.OK, ecuLog.result);
        return ecuLog.ecuFlashLogFileList;
    }

    [Fact]
    public void EcuLogListTakesASparseLogWhoseFirstFrameHoldsAllOf118Items()
    {
        // Header slot 0 of page 0: log 7 from page 5 at 50 Hz with 118 items.
        byte[] memory = new byte[6 * 4096];
        // Header slot 0 of page 0 uses the second-generation layout: log 7, first page 5, 50 Hz,
        // 118 items numbered 0 to 117, and a CRC32 over 252 bytes.
        BitConverter.GetBytes((ushort)7).CopyTo(memory, 4);
        BitConverter.GetBytes((ushort)5).CopyTo(memory, 6);
        memory[14] = 50;
        memory[15] = 118;
        for (int i = 0; i < 118; i++)
            BitConverter.GetBytes((ushort)i).CopyTo(memory, 16 + 2 * i);
        BitConverter.GetBytes(Crc32.Compute(memory, 252)).CopyTo(memory, 252);
        // Its first frame carries every item: 25 + 236 + 4 = 265 bytes, past the page's first block.
        byte[] frame = SparseFrame(1, Enumerable.Range(0, 118).Select(i => (short?)(i * 3)).ToArray());
        // 25 header and mask bytes + 118 × 2 value bytes + 4 CRC bytes = 265, more than one
        // 256-byte block.
        Assert.Equal(265, frame.Length);
        frame.CopyTo(memory, 5 * 4096);

        // Hardware revision 7, 256-byte blocks, nv 500; the log is found in slot 0 with the
        // header's 50 Hz.
        ECULogHandler.ECUFlashLogFile log = Assert.Single(EcuLogList(7, memory, 256, 500));
        Assert.Equal(0, log.logSortIndex);
        Assert.Equal(50, log.ecuLogStruct.logRateHz);
        Assert.Equal(100, log.logLengthSec);
    }

    [Fact]
    public void EcuLogListTakesALogWithoutARateAsTwentyHertz()
    {
        // First generation, 526-byte pages: header slot 1 of page 0 holds log 7 from page 2 with
        // two items and no rate.
        byte[] memory = new byte[3 * 526];
        // A 64-byte first-generation header: log 7, first page 2, rate byte 14 left at zero, two
        // items (40 and 41).
        byte[] header = new byte[64];
        BitConverter.GetBytes((ushort)7).CopyTo(header, 4);
        BitConverter.GetBytes((ushort)2).CopyTo(header, 6);
        header[15] = 2;
        header[16] = 40;
        header[17] = 41;
        BitConverter.GetBytes(Crc32.Compute(header, 60)).CopyTo(header, 60);
        header.CopyTo(memory, 64);
        // Page 2 full of its 18-byte frames.
        for (int i = 0; i < 525 / 18; i++)
        {
            // Each 18-byte frame: marker, pack number i, log number 7, two 16-bit values, and a
            // CRC32 over its first 14 bytes; 525 / 18 gives 29 frames.
            byte[] frame = BitConverter.GetBytes(0xAACCAACCu).Concat(BitConverter.GetBytes((uint)i)).Concat(BitConverter.GetBytes((ushort)7))
                .Concat(BitConverter.GetBytes((short)3000)).Concat(BitConverter.GetBytes((short)1470)).ToArray();
            frame.Concat(BitConverter.GetBytes(Crc32.Compute(frame, 14))).ToArray().CopyTo(memory, 2 * 526 + 18 * i);
        }

        // 1200 samples at the 20 Hz the download takes: 60 s of two 2-byte items.
        ECULogHandler.ECUFlashLogFile log = Assert.Single(EcuLogList(3, memory, 526, 0, 1200));
        Assert.Equal(1, log.logSortIndex);
        // The header's rate stays 0; only the length math uses 20 Hz.
        Assert.Equal(0, log.ecuLogStruct.logRateHz);
        Assert.Equal(60, log.logLengthSec);
        Assert.Equal(4800, log.logLengthBytes);
    }

    [Fact]
    public void ValueBoxFilterAveragesTheLastFrames()
    {
        ECURealtimeDataHandler realtime = LoadHandler();
        CaltaVex.FenleLinRTDataControl valueBox = new CaltaVex.FenleLinRTDataControl();
        valueBox.RtDataHandler = realtime;
        valueBox.ItemsIndexList = new List<int> { 1 };
        // The box's right-click menu: Filter > Low.
        ToolStripMenuItem filterMenu = new ToolStripMenuItem("Filter");
        // FillFilterMenu fills the given menu with the filter choices; clicking "Low" sets the
        // box's filter on the channels in ItemsIndexList.
        valueBox.FillFilterMenu(ref filterMenu);
        filterMenu.DropDownItems.OfType<ToolStripMenuItem>().Single(item => item.Text == "Low").PerformClick();

        // Coolant 80.0 to 86.0 °C in seven frames, one degree apart.
        foreach (int coolant in new[] { 800, 810, 820, 830, 840, 850, 860 })
            Frame(realtime, 3000, coolant);

        // Low is six frames: 81.0 to 86.0 degrees.
        Assert.Equal("83.5 C", realtime[1].ToStringFiltered());
        Assert.Equal("86.0 C", realtime[1].ToString());
        filterMenu = new ToolStripMenuItem("Filter");
        valueBox.FillFilterMenu(ref filterMenu);
        // A newly filled menu shows Low checked, so the choice is kept on the box.
        Assert.Equal("Low", filterMenu.DropDownItems.OfType<ToolStripMenuItem>().Single(item => item.Checked).Text);
    }

    [Fact]
    public void ChannelValueShowsItsLabelOrItsSetBits()
    {
        ECURealtimeDataHandler realtime = LoadHandler();
        // Faults 5 sets bits 0 and 2, whose labels sit under keys 1 and 4 and are joined with " |
        // ".
        Frame(realtime, 3000, 850, state: 2, faults: 5);
        Assert.Equal("Running", realtime["Engine state"].ToString());
        Assert.Equal("Low oil | Overheat", realtime["Faults"].ToString());

        // A value without a label is shown as its number; no fault bit set shows the label of 0.
        Frame(realtime, 3000, 850, state: 7, faults: 0);
        Assert.Equal("7", realtime["Engine state"].ToString());
        Assert.Equal("OK", realtime["Faults"].ToString());
        Assert.Equal("3000 rpm", realtime["RPM"].ToString());
    }

    // An export with compression goes to an archive; the same logger's next log, to a plain path, is text.
    [Fact]
    public void TextLogAfterAnArchiveLogIsPlainText()
    {
        ECURealtimeDataHandler realtime = LoadHandler();
        // The archive's extension comes from the program's string table and is not written out
        // here.
        string archive = TempName() + HiddenStringsTests.HiddenString(-765985556), text = TempName() + ".log";
        try
        {
            DataLogger2 logger = new DataLogger2();
            // The same logger writes an archive, is closed, and is then started on a plain path;
            // the text file's first line must be a readable header.
            Assert.True(logger.StartArchiveLogging(archive, new List<int> { 0, 1 }, realtime, SettingsTests.NewHandler(), 0.05, 0));
            logger.Close();
            Assert.True(logger.StartTextLogging(text, new List<int> { 0, 1 }, realtime, SettingsTests.NewHandler(), 0.05, 0));
            logger.Close();

            Assert.StartsWith("RPM", File.ReadAllLines(text)[0]);
        }
        finally
        {
            File.Delete(archive);
            File.Delete(text);
        }
    }

    // A log to the comma-separated type, then one to a plain path: the plain log is written as a
    // new logger writes it.
    [Fact]
    public void PlainLogAfterACommaSeparatedLogKeepsTheDefaultSeparator()
    {
        ECURealtimeDataHandler realtime = LoadHandler();
        // The first path's extension, from the string table, is the comma-separated type; the same
        // logger then writes a plain log.
        string special = TempName() + HiddenStringsTests.HiddenString(-765993546), reused = TempName() + ".log", fresh = TempName() + ".log";
        Action<DataLogger2, string> log = (logger, path) =>
        {
            Assert.True(logger.StartTextLogging(path, new List<int> { 0, 1, 2 }, realtime, null, 0.05, 0));
            logger.WriteCurrentValues(realtime);
            logger.Close();
        };
        try
        {
            Frame(realtime, 3000, -125);
            DataLogger2 first = new DataLogger2();
            log(first, special);
            log(first, reused);
            log(new DataLogger2(), fresh);

            // The reused logger's plain log must match one from a new logger line for line, so the
            // earlier separator must not carry over.
            Assert.Equal(File.ReadAllLines(fresh), File.ReadAllLines(reused));
        }
        finally
        {
            File.Delete(special);
            File.Delete(reused);
            File.Delete(fresh);
        }
    }

    // "Save log" with compression hands the logger the log's first and last sample indexes; every
    // sample of each channel is packed. (The archive's data entry is a memory stream here: this
    // project does not reference the zip classes.)
    [Fact]
    public async System.Threading.Tasks.Task CompressedExportKeepsTheLastSample()
    {
        ECURealtimeDataHandler realtime = LoadHandler();
        string text = TempName() + ".log", archive = TempName();
        // A small tab-separated log of three rows whose channel names match the handler's.
        File.WriteAllText(text, "RPM[0]\tCoolant temp[1]\n3000\t85\n3500\t90\n4000\t95\n");
        DataLogger2 logger = new DataLogger2();
        try
        {
            FenleLin.Dialogs.FilePlotLogHandler log = new FenleLin.Dialogs.FilePlotLogHandler(realtime, text);
            Assert.True(log.LoadFile(false));
            Assert.True(logger.StartArchiveLogging(archive, log.GetAllChannels(), realtime, null, 0.05, 0));
            MemoryStream packed = new MemoryStream();
            ((TableArchive)typeof(DataLogger2).GetField("handler", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(logger)).DataStream = packed;
            // The last index is DataLength - 1 = 2 and is inclusive, so all three samples are
            // packed.
            await logger.WriteSamplesAsync(log, 0, log.DataLength - 1, CancellationToken.None);

            TableArchive samples = new TableArchive();
            // The packed bytes are copied into a new stream positioned at 0 for reading.
            samples.DataStream = new MemoryStream(packed.ToArray());
            short[][] channels = await samples.LoadCompressedAsync(CancellationToken.None);
            // All three RPM samples come back, the last one included.
            Assert.Equal(new short[] { 3000, 3500, 4000 }, channels[0]);
        }
        finally
        {
            logger.Close();
            File.Delete(text);
            File.Delete(archive);
        }
    }

    // A log list with a channel the realtime handler does not know: its header column is a
    // placeholder, and every row writes 0 there, so the columns after it stay in place.
    [Fact]
    public void UnknownChannelInTheLogListIsWrittenAsZero()
    {
        ECURealtimeDataHandler realtime = LoadHandler();
        string test = TempName() + ".FenleLin-log", plain = TempName() + ".log", unknown = TempName() + ".log";
        try
        {
            Frame(realtime, 3000, -125);
            LogFileWriter writer = new LogFileWriter();
            // Channel 7 is unknown to the handler, so it sits between RPM and coolant as "???"
            // with 0 in each row.
            Assert.True(writer.CreateAndOpenLog(test, new List<int> { 0, 7, 1 }, realtime, null, 0.05));
            writer.LogCurrent(realtime);
            writer.StopLog();
            Assert.Equal(new[] { "RPM [0]\t???\tCoolant temp [1]\t", "3000\t0\t-12.5\t" }, File.ReadAllLines(test));

            foreach (var log in new[] { Tuple.Create(plain, new List<int> { 0, 1 }), Tuple.Create(unknown, new List<int> { 0, 7, 1 }) })
            {
                DataLogger2 logger = new DataLogger2();
                Assert.True(logger.StartTextLogging(log.Item1, log.Item2, realtime, null, 0.05, 0));
                logger.WriteCurrentValues(realtime);
                logger.Close();
            }
            // The separator comes from a new logger, the one plain logs use.
            string separator = new DataLogger2().Separator();
            string[] known = File.ReadAllLines(plain)[1].Split(new[] { separator }, StringSplitOptions.None);
            // The unknown log's row is the known row with "0" put in second place; the empty last
            // field comes from the trailing separator.
            Assert.Equal(new[] { known[0], "0", known[1], "" }, File.ReadAllLines(unknown)[1].Split(new[] { separator }, StringSplitOptions.None));
        }
        finally
        {
            File.Delete(test);
            File.Delete(plain);
            File.Delete(unknown);
        }
    }
}
