using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using FenleLin.ECUCom;
using Xunit;

// Firmware files, their Intel HEX program, the update's checks before the ECU link, and the
// transport links that can be made without an ECUConnection. The serial link reads
// ECU_STANDIN_PORT/ECU_STANDIN_SERIAL, so this class shares that collection.
[Collection("ECU_STANDIN_PORT")]
public class FirmwareRulesTests
{
    // One Intel HEX record with its checksum.
    private static string Record(int type, int address, params byte[] data)
    {
        int sum = data.Length + (address >> 8) + (address & 0xFF) + type + data.Sum(b => b);
        return ":" + data.Length.ToString("X2") + address.ToString("X4") + type.ToString("X2")
            + string.Concat(data.Select(b => b.ToString("X2"))) + ((256 - (sum & 0xFF)) & 0xFF).ToString("X2") + "\n";
    }

    [Fact]
    public void HexRecordsFormOneImageFromTheFirstDataAddressWithItsStm32Crc()
    {
        string hex = Record(4, 0, 0x08, 0x00)
            + Record(0, 0xC000, 0xAA, 0xBB)
            + "no record here\n:0000\n"
            + Record(0, 0xC004, 0xCC)
            + Record(4, 0, 0x08, 0x01)
            + Record(0, 0x0000, 0xDD)
            + Record(4, 0, 0x08, 0x00)
            + Record(0, 0xC002, 0xEE)
            + Record(5, 0, 0x08, 0x00, 0xC0, 0x00)
            + Record(1, 0);
        HexFileParser parser = new HexFileParser();

        Assert.True(parser.LoadHexFile(hex));

        Assert.Equal(0x0800C000u, parser.startAddr);
        // From the first byte to the highest one written (0x08010000), the gap left zero.
        Assert.Equal(0x4001u, parser.dataLength);
        Assert.Equal(new byte[] { 0xAA, 0xBB, 0xEE, 0x00, 0xCC }, parser.dataBuffer.Take(5).ToArray());
        Assert.Equal(0xDD, parser.dataBuffer[0x4000]);
        // The STM32 CRC unit's sum of the image, its last byte padded to a word with zeros.
        Assert.Equal(0x0C03A768u, parser.dataCRC);
    }

    [Fact]
    public void HexTextWithABadChecksumNoDataOrASegmentRecordIsRefused()
    {
        string good = Record(4, 0, 0x08, 0x00) + Record(0, 0xC000, 0x01, 0x02);
        string corrupt = good.Substring(0, good.Length - 3) + "00\n";

        Assert.True(new HexFileParser().LoadHexFile(good + Record(1, 0)));
        Assert.False(new HexFileParser().LoadHexFile(corrupt + Record(1, 0)));
        Assert.False(new HexFileParser().LoadHexFile(Record(4, 0, 0x08, 0x00) + Record(1, 0)));
        Assert.False(new HexFileParser().LoadHexFile(null));
        Assert.Throws<NotImplementedException>(() => new HexFileParser().LoadHexFile(Record(2, 0, 0x10, 0x00) + good));
    }

    // The CPU the file is for, which the update buttons compare with theirs.
    private static string Target(FirmwareFileLoader loader)
    {
        return (string)typeof(FirmwareFileLoader.FirmwareFile).GetField("target", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(loader.fwFile);
    }

    [Fact]
    public void FirmwareFileVersionGainsItsBuildAndMissingPartsMeanEcuVersion1_0()
    {
        string path = Path.GetTempFileName();
        try
        {
            // One element a line, as the firmware files are laid out (the reader steps over an
            // element that directly follows another one it read).
            File.WriteAllText(path, "<Firmware>\n <Version>2.3</Version>\n <Build>17</Build>\n <FWTarget>PDM</FWTarget>\n"
                + " <FirmwareData>:00000001FF</FirmwareData>\n <FirmwareData2>second</FirmwareData2>\n</Firmware>");
            FirmwareFileLoader loader = new FirmwareFileLoader();
            Assert.True(loader.LoadFromXMLFile(path));
            Assert.Equal(new Version(2, 3, 17), loader.fwFile.version);
            Assert.Equal(new Version(2, 3), loader.fwFile.versionNoBuild);
            Assert.Equal("PDM", Target(loader));
            Assert.Equal(":00000001FF", loader.fwFile.fwData1);
            Assert.Equal("second", loader.fwFile.fwData2);

            File.WriteAllText(path, "<Firmware><FirmwareData>x</FirmwareData></Firmware>");
            loader = new FirmwareFileLoader();
            Assert.True(loader.LoadFromXMLFile(path));
            Assert.Equal(new Version(1, 0, 0), loader.fwFile.version);
            Assert.Equal("ECU", Target(loader));

            File.WriteAllText(path, "<Firmware><Version>2.3</Version>");
            Assert.False(new FirmwareFileLoader().LoadFromXMLFile(path));
        }
        finally
        {
            File.Delete(path);
        }
    }

    [Fact]
    public void EcuUpdateRefusesAProgramThatIsNotAtTheMainProgramAddressBeforeConnecting()
    {
        List<string> progress = new List<string>();
        FirmwareFileLoader loader = new FirmwareFileLoader();

        loader.fwFile.fwData1 = Record(4, 0, 0x08, 0x00) + Record(0, 0x8000, 0x01, 0x02) + Record(1, 0);
        Assert.Equal("FlashMainProgramStartAddr != hexLoader.startAddr", main.FirmwareUpdateGEN2.UpdateECU(loader, false, progress.Add, (value, maximum) => { }));

        loader.fwFile.fwData1 = Record(4, 0, 0x08, 0x00) + Record(1, 0);
        Assert.Equal("Failed to load .hex file", main.FirmwareUpdateGEN2.UpdateECU(loader, true, progress.Add, (value, maximum) => { }));

        Assert.Equal(new[] { "Loading firmware file... ", "Loading firmware file... " }, progress);
    }

    [Fact]
    public void EraseListHoldsEverySectorFromTheInfoPageThroughTheProgramsLastByte()
    {
        MethodInfo eraseList = typeof(main.FirmwareUpdatePDM).GetMethod("GetSectorEraseList", BindingFlags.Static | BindingFlags.NonPublic);
        Func<uint, List<uint>> sectors = length => (List<uint>)eraseList.Invoke(null, new object[] { 0x08008000u, 0x0800C000u + length });

        // 16 KB sectors 2 and 3 hold the info page and the program's start; sector 4 (64 KB) from
        // 0x08010000, sector 5 (128 KB) from 0x08020000.
        Assert.Equal(new uint[] { 2, 3 }, sectors(1300));
        Assert.Equal(new uint[] { 2, 3, 4 }, sectors(0x4001));
        Assert.Equal(new uint[] { 2, 3, 4, 5 }, sectors(0x14001));
    }

    // ---- UDP link: the device end is a socket on the loopback interface -------------------------

    // The link's CRC: CRC-16 (reflected 0xA001, start 0xFFFF) over the packet, the CRC field (bytes
    // 6 and 7) counted as zeros.
    private static ushort PacketCrc(byte[] packet)
    {
        ushort crc = 0xFFFF;
        for (int i = 0; i < packet.Length; i++)
        {
            crc ^= (i == 6 || i == 7) ? (byte)0 : packet[i];
            for (int bit = 0; bit < 8; bit++)
                crc = (crc & 1) != 0 ? (ushort)((crc >> 1) ^ 0xA001) : (ushort)(crc >> 1);
        }
        return crc;
    }

    private static byte[] Packet(byte type, byte flags, ushort session, byte index, byte count, byte[] payload, bool goodCrc = true)
    {
        byte[] packet = new byte[8 + payload.Length];
        packet[0] = type;
        packet[1] = flags;
        packet[2] = (byte)session;
        packet[3] = (byte)(session >> 8);
        packet[4] = index;
        packet[5] = count;
        payload.CopyTo(packet, 8);
        ushort crc = (ushort)(PacketCrc(packet) ^ (goodCrc ? 0 : 0x5A5A));
        packet[6] = (byte)crc;
        packet[7] = (byte)(crc >> 8);
        return packet;
    }

    // The link as Open leaves it once the network is joined (Open's address is a hidden string): a
    // socket connected to the device. The wait for the first answer is widened from 100 ms, so a
    // busy test machine does not make the link send the whole request again.
    private static EcuUdpConnection OpenUdpLink(UdpClient device)
    {
        EcuUdpConnection link = new EcuUdpConnection(false);
        UdpClient socket = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0));
        socket.Connect((IPEndPoint)device.Client.LocalEndPoint);
        BindingFlags field = BindingFlags.Instance | BindingFlags.NonPublic;
        typeof(EcuUdpConnection).GetField("udpClient", field).SetValue(link, socket);
        typeof(EcuUdpConnection).GetField("isOpen", field).SetValue(link, true);
        typeof(EcuUdpConnection).GetField("retryIntervalMs", field).SetValue(link, 1000);
        link.SetReplyTimeout(3000);
        return link;
    }

    // The device's side runs on its own thread; what it meets is checked once it has ended.
    private static Thread StartDevice(Action run, List<Exception> failures)
    {
        Thread device = new Thread(() =>
        {
            try { run(); }
            catch (Exception e) { failures.Add(e); }
        });
        device.Start();
        return device;
    }

    // A packet from the link, with its CRC checked.
    private static byte[] Receive(UdpClient device, ref IPEndPoint from)
    {
        byte[] packet = device.Receive(ref from);
        if (PacketCrc(packet) != BitConverter.ToUInt16(packet, 6))
            throw new InvalidDataException("bad CRC from the link");
        return packet;
    }

    private static uint Exchange(EcuUdpConnection link, byte[] request, byte[] reply)
    {
        uint length = 0;
        Assert.Equal(ECUComResult.OK, link.SendAndReceivePackets(request, (uint)request.Length, reply, (uint)reply.Length, ref length));
        return length;
    }

    [Fact]
    public void UdpRequestGoesOutInCrcCheckedChunksAndTheChunkedReplyIsJoined()
    {
        byte[] request = new byte[3000];
        byte[] answer = new byte[1500];
        new Random(3).NextBytes(request);
        new Random(4).NextBytes(answer);
        byte[] seen = new byte[request.Length];
        List<string> headers = new List<string>();
        using (UdpClient device = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
        {
            device.Client.ReceiveTimeout = 5000;
            List<Exception> failures = new List<Exception>();
            Thread ecu = StartDevice(() =>
            {
                IPEndPoint from = null;
                int offset = 0;
                for (int chunk = 0; chunk < 3; chunk++)
                {
                    byte[] packet = Receive(device, ref from);
                    headers.Add(string.Join(",", packet.Take(6)));
                    Array.Copy(packet, 8, seen, offset, packet.Length - 8);
                    offset += packet.Length - 8;
                    if (chunk == 0)
                        device.Send(Packet(3, 0, 0, 0, 1, new byte[0]), 8, from);
                }
                // A reply with a bad CRC and one for another request are not the answer.
                device.Send(Packet(2, 2, 0, 0, 1, new byte[] { 9 }, false), 9, from);
                device.Send(Packet(2, 2, 7, 0, 1, new byte[] { 8 }), 9, from);
                // The answer in two chunks, the last one first.
                device.Send(Packet(2, 3, 0, 1, 2, answer.Skip(1392).ToArray()), 8 + answer.Length - 1392, from);
                device.Send(Packet(2, 1, 0, 0, 2, answer.Take(1392).ToArray()), 8 + 1392, from);
            }, failures);
            EcuUdpConnection link = OpenUdpLink(device);
            byte[] reply = new byte[2000];

            uint length = Exchange(link, request, reply);

            ecu.Join();
            link.Close();
            Assert.Empty(failures);
            // Type 1 (request), flags 1 = one of several chunks, 2 = the last; session 0; index;
            // count.
            Assert.Equal(new[] { "1,1,0,0,0,3", "1,1,0,0,1,3", "1,3,0,0,2,3" }, headers);
            Assert.Equal(request, seen);
            Assert.Equal((uint)answer.Length, length);
            Assert.Equal(answer, reply.Take(answer.Length).ToArray());
        }
    }

    [Fact]
    public void UdpLostChunksAreResentOrAskedForByTheirMask()
    {
        byte[] request = new byte[2000];
        byte[] answer = new byte[3000];
        new Random(5).NextBytes(request);
        new Random(6).NextBytes(answer);
        List<string> headers = new List<string>();
        uint askedMask = 0;
        Func<int, byte[]> answerChunk = index => Packet(2, (byte)(index == 2 ? 3 : 1), 0, (byte)index, 3, answer.Skip(index * 1392).Take(1392).ToArray());
        using (UdpClient device = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
        {
            device.Client.ReceiveTimeout = 5000;
            List<Exception> failures = new List<Exception>();
            Thread ecu = StartDevice(() =>
            {
                IPEndPoint from = null;
                Receive(device, ref from);
                Receive(device, ref from);
                device.Send(Packet(3, 0, 0, 0, 1, new byte[0]), 8, from);
                // Chunk 1 of the request "was lost": only it is to come again.
                device.Send(Packet(4, 2, 0, 0, 1, BitConverter.GetBytes(2u)), 12, from);
                headers.Add(string.Join(",", Receive(device, ref from).Take(6)));
                // Chunk 1 of the answer is lost; after a pause the link asks for it.
                byte[] first = answerChunk(0);
                device.Send(first, first.Length, from);
                Thread.Sleep(400);
                byte[] last = answerChunk(2);
                device.Send(last, last.Length, from);
                byte[] ask = Receive(device, ref from);
                headers.Add(string.Join(",", ask.Take(6)));
                askedMask = BitConverter.ToUInt32(ask, 8);
                byte[] missing = answerChunk(1);
                device.Send(missing, missing.Length, from);
            }, failures);
            EcuUdpConnection link = OpenUdpLink(device);
            byte[] reply = new byte[5000];

            uint length = Exchange(link, request, reply);

            ecu.Join();
            link.Close();
            Assert.Empty(failures);
            Assert.Equal(new[] { "1,3,0,0,1,2", "4,2,0,0,0,1" }, headers);
            Assert.Equal(2u, askedMask);
            Assert.Equal(answer, reply.Take((int)length).ToArray());
        }
    }

    // ---- Serial link --------------------------------------------------------------------------

    [Fact]
    public void SerialLinkOpensOnlyThePortNamedWithTheEcuPrefix()
    {
        TcpListener ecu = new TcpListener(IPAddress.Loopback, 0);
        ecu.Start();
        Environment.SetEnvironmentVariable("ECU_STANDIN_PORT", ((IPEndPoint)ecu.LocalEndpoint).Port.ToString(CultureInfo.InvariantCulture));
        try
        {
            Environment.SetEnvironmentVariable("ECU_STANDIN_SERIAL", "Other-1");
            EcuConnectionService link = new EcuConnectionService();
            Assert.Equal(ECUComResult.ERROR_CONNECT_NOTARGET, link.Open(null));
            Assert.False(link.IsOpened());

            string name = HiddenStringsTests.HiddenString(-766085398) + "-1";
            Environment.SetEnvironmentVariable("ECU_STANDIN_SERIAL", name);
            Assert.Equal(ECUComResult.OK, link.Open(null));
            Assert.Equal(name, link.GetCommPartnerInfo());

            // The device answers each 3-byte request with the bytes reversed.
            List<Exception> failures = new List<Exception>();
            Thread device = StartDevice(() =>
            {
                while (true)
                {
                    using (Socket client = ecu.AcceptSocket())
                    {
                        client.ReceiveTimeout = 5000;
                        byte[] asked = new byte[3];
                        if (client.Receive(asked) < 3)
                            continue;
                        client.Send(Enumerable.Reverse(asked).ToArray());
                        return;
                    }
                }
            }, failures);
            byte[] reply = new byte[3];
            uint received = 0;
            Assert.Equal(ECUComResult.OK, link.SendAndReceivePackets(new byte[] { 1, 2, 3 }, 3, reply, 3, ref received));
            device.Join();
            Assert.Empty(failures);
            Assert.Equal(new byte[] { 3, 2, 1 }, reply);
            Assert.Equal(ECUComResult.ERROR_INVALIDCOMMAND, link.SendAndReceivePackets(new byte[] { 1 }, 1, new byte[2], 3, ref received));
            Assert.Equal(ECUComResult.ERROR_WRITE_COMMANDERROR, link.SendAndReceivePackets(new byte[] { 1 }, 2, reply, 3, ref received));

            Assert.Equal(ECUComResult.OK, link.Close());
            Assert.False(link.IsOpened());
        }
        finally
        {
            Environment.SetEnvironmentVariable("ECU_STANDIN_PORT", null);
            Environment.SetEnvironmentVariable("ECU_STANDIN_SERIAL", null);
            ecu.Stop();
        }
    }
}
