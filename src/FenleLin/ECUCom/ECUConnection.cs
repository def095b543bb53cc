/*
 * Runs a request/acknowledge protocol with an ECU and two PDM units over a serial, WinUSB or UDP
 * link, and builds settings, realtime, version and log reads and writes on top of it. Requests
 * pass through SendCommand or ExchangeData and then either go straight to the ECU
 * (TransmitCommand, ReadMemory) or get wrapped for a PDM (WriteDataBlock, ReadDataBlock). Both
 * paths frame data with BuildHeader and protect it with CRC32. A link must first be opened with
 * SelectDriver or OpenECUPort, because the transfer methods use `connection` without a null check.
 * Settings reads and writes share the per-area SettingsCache and a list of up to 128 cached 4 KiB
 * pages, which SaveCache and LoadCache keep on disk.
 */
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;

namespace FenleLin.ECUCom
{
    public sealed partial class ECUConnection
    {
        /// <summary>
        /// The active link driver. It stays null until SelectDriver runs, and most transfer methods
        /// call it directly.
        /// </summary>
        private ConnectionBase connection;
        /// <summary>
        /// Status byte from the most recent reply that was not 0x80. Successful calls do not clear
        /// it; only the realtime readers reset it, and only when it is 48.
        /// </summary>
        public int LastTargetError;
        /// <summary>
        /// Per-call state for ReadSettings: the checksum of each 4096-byte page as reported by the
        /// device, and how many bytes of the image are filled so far.
        /// </summary>
        private sealed class SettingsReadState
        {
            public uint[] PageChecksums;
            public int BytesRead;
            /// <summary>
            /// Predicate for cache.Any and cache.First. It compares an entry with the checksum of
            /// the page that holds BytesRead; for example, BytesRead 8192 selects page 2.
            /// </summary>
            internal bool MatchesPageChecksum(CacheEntry entry)
            {
                return entry.GetChecksum() == PageChecksums[BytesRead / 4096];
            }
            internal bool MatchesCurrentChecksum(CacheEntry entry)
            {
                return entry.GetChecksum() == PageChecksums[BytesRead / 4096];
            }
        }
        private bool identified;
        /// <summary>
        /// Last full settings image read from or written to each controller area. WriteSettings
        /// compares against it to skip chunks that have not changed.
        /// </summary>
        public Dictionary<ECUSetting.ControllerId, byte[]> SettingsCache = new Dictionary<ECUSetting.ControllerId, byte[]>();
        /// <summary>
        /// True for an area once StoreSettingsCache has filled its image; ClearCaches empties both
        /// dictionaries together.
        /// </summary>
        public Dictionary<ECUSetting.ControllerId, bool> SettingsCacheValid = new Dictionary<ECUSetting.ControllerId, bool>();
        /// <summary>
        /// Page cache of at most 128 entries, oldest first. Each entry holds one page of settings
        /// data and the CRC32 computed by UpdateCache, so ReadSettings can reuse a page whose
        /// device checksum matches.
        /// </summary>
        private List<CacheEntry> cache = new List<CacheEntry>();
        private PasswordDialog passwordDialog = new PasswordDialog();
        private Version firmwareVersion = StringLookup.GetVersion(-766084774);
        /// <summary>
        /// Compared with fixed versions in GetMaxSettingsSize to cap the size of Gen1 settings
        /// transfers.
        /// </summary>
        private Version protocolVersion = StringLookup.GetVersion(-766084774);

        /// <summary>
        /// One cached settings page and its checksum. SaveCache and LoadCache persist it field by
        /// field through a binary writer and reader.
        /// </summary>
        [Serializable]
        private sealed class CacheEntry
        {
            private byte[] data;
            private uint checksum;
            public CacheEntry(byte[] data, uint checksum)
            {
                SetData(data);
                SetChecksum(checksum);
            }
            public byte[] GetData()
            {
                return data;
            }
            public void SetData(byte[] value)
            {
                data = value;
            }
            public uint GetChecksum()
            {
                return checksum;
            }
            public void SetChecksum(uint value)
            {
                checksum = value;
            }
        }

        /// <summary>
        /// Holds one checksum so UpdateCache can pass MatchesChecksum to RemoveAll and drop older
        /// pages with the same CRC.
        /// </summary>
        private sealed class CachePageKey
        {
            public uint Checksum;
            internal bool MatchesChecksum(CacheEntry entry)
            {
                return entry.GetChecksum() == Checksum;
            }
        }

        /// <summary>
        /// The link in use. Gen1 is the FTDI serial link (Usb), Gen2 the WinUSB link, which carries
        /// 32-bit addresses and 4 KiB transfers.
        /// </summary>
        public enum ConnectionKind
        {
            None = 0,
            Gen1 = 1,
            /// <summary>
            /// Usb and USB are aliases for the value 1, so a link reporting Gen1 compares equal to
            /// all three names.
            /// </summary>
            Usb = Gen1,
            USB = Gen1,
            Gen2 = 2,
            UdpLightweight = 3,
            UdpStandard = 4
        }

        public enum ECUGeneration
        {
            ALL
        }

        /// <summary>
        /// Command that reads the version block (ECUVersionStruct) of the ECU or a PDM.
        /// </summary>
        private const byte VersionCommand = 1;

        /// <summary>
        /// Opens the first ECU found, on the FTDI serial link or on WinUSB.
        /// </summary>
        public ECUComResult OpenECUPort(ECUGeneration generation)
        {
            // Blocks on both async device listings. Serial-link devices are added first, so one of
            // them is chosen ahead of any WinUSB device.
            List<ItemDescriptor> devices = EcuConnectionService.ListDevicesAsync(null, CancellationToken.None).Result;
            devices.AddRange(UsbConnection.GetDeviceListAsync(null, CancellationToken.None).Result);
            if (devices.Count == 0)
            {
                return ECUComResult.ERROR_CONNECT_NOTARGET;
            }
            // Only the first device found is opened; the generation argument does not affect the
            // choice.
            return SelectDriver(devices[0]);
        }

        /// <summary>
        /// Reads the version block of the ECU or a PDM.
        /// </summary>
        public ECUComResult ECUGetVersion(EcuTarget target, out ECUVersionStruct version)
        {
            version = default(ECUVersionStruct);
            // With Pack=1 the struct is 55 bytes, so 55 bytes are requested and the ECU reply is
            // 60 bytes (status byte, payload, CRC).
            int size = Marshal.SizeOf<ECUVersionStruct>();
            byte[] data = new byte[GetTransferSize(target)];
            ECUComResult result = ExchangeData(target, VersionCommand, 0, (ushort)size, data);
            if (result != ECUComResult.OK)
            {
                return result;
            }
            // The bytes are copied into unmanaged memory and marshalled from there because the
            // struct layout is packed and contains a fixed uint array.
            IntPtr pointer = Marshal.AllocHGlobal(size);
            Marshal.Copy(data, 0, pointer, size);
            version = Marshal.PtrToStructure<ECUVersionStruct>(pointer);
            Marshal.FreeHGlobal(pointer);
            return result;
        }

        /// <summary>
        /// Reports None when no driver has been selected yet; otherwise it returns whatever kind
        /// the driver itself reports.
        /// </summary>
        public ConnectionKind GetConnectionState()
        {
            if (connection == null)
            {
                return ConnectionKind.None;
            }
            return connection.GetCommType();
        }

        /// <summary>
        /// Maps each result code to a looked-up message. The default branch and ERROR_USERCANCELED
        /// use the same lookup id.
        /// </summary>
        public static string GetErrorMessage(ECUComResult result)
        {
            switch (result)
            {
                default:
                    return StringLookup.GetString(-766009605);
                case ECUComResult.ERROR_INVALIDCOMMAND:
                    return StringLookup.GetString(-766084780);
                case ECUComResult.ERROR_CONNECT_DRIVERERROR:
                    return StringLookup.GetString(-766084761);
                case ECUComResult.ERROR_CONNECT_NOTARGET:
                    return StringLookup.GetString(-766084854);
                case ECUComResult.ERROR_ECULOCK:
                    return StringLookup.GetString(-766084835);
                case ECUComResult.ERROR_NORESULT:
                    return StringLookup.GetString(-766084832);
                case ECUComResult.ERROR_PORTNOTOPEN:
                    return StringLookup.GetString(-766084813);
                case ECUComResult.ERROR_CRCMISSMATCH:
                    return StringLookup.GetString(-766084666);
                case ECUComResult.ERROR_READ_ERROR:
                    return StringLookup.GetString(-766084631);
                case ECUComResult.ERROR_TARGET_ERRORRESPONSE:
                    return StringLookup.GetString(-766084612);
                case ECUComResult.ERROR_TIMEOUT:
                    return StringLookup.GetString(-766084721);
                case ECUComResult.ERROR_WRITE_COMMANDERROR:
                    return StringLookup.GetString(-766084718);
                case ECUComResult.ERROR_WRITE_DATAERROR:
                    return StringLookup.GetString(-766084699);
                case ECUComResult.OK:
                    return StringLookup.GetString(-766084536);
                case ECUComResult.ERROR_USERCANCELED:
                    return StringLookup.GetString(-766009605);
            }
        }

        /// <summary>
        /// Size of the receive buffer for one transfer: 4096 bytes for the ECU over Gen2, and 512
        /// for every other case, including all PDM traffic.
        /// </summary>
        public int GetTransferSize(EcuTarget target)
        {
            if (target == EcuTarget.Ecu && GetConnectionState() == ConnectionKind.Gen2)
            {
                return 0x1000;
            }
            return 0x200;
        }

        /// <summary>
        /// Size of one settings chunk: 4096 bytes for the ECU over Gen2, and 256 otherwise. 256
        /// divides 4096, so chunked reads stay aligned to page boundaries.
        /// </summary>
        public int GetPacketSize(EcuTarget target)
        {
            if (target == EcuTarget.Ecu && GetConnectionState() == ConnectionKind.Gen2)
            {
                return 0x1000;
            }
            return 0x100;
        }

        /// <summary>
        /// Returns the driver's partner info, or an empty string when the driver reports null.
        /// </summary>
        public string GetDriverName()
        {
            if (connection.GetCommPartnerInfo() != null)
            {
                return connection.GetCommPartnerInfo();
            }
            return string.Empty;
        }

        /// <summary>
        /// If the current driver has the same runtime type as the one the factory creates, the
        /// existing instance is reopened and the new one is dropped; otherwise the new driver
        /// replaces it.
        /// </summary>
        public ECUComResult SelectDriver(ItemDescriptor item)
        {
            ConnectionBase driver = RendererFactory.CreateRenderer(item);
            if (!(connection == null) && connection.GetType() == driver.GetType())
            {
                return connection.Open(item);
            }
            connection = driver;
            return connection.Open(item);
        }

        /// <summary>
        /// Short reply timeout (300) that ClearFaults and SetFlag restore after their slower
        /// commands.
        /// </summary>
        private void WaitShort()
        {
            connection.SetReplyTimeout(300u);
        }

        /// <summary>
        /// Long reply timeout (4000), used while SetFlag's command runs.
        /// </summary>
        private void WaitLong()
        {
            connection.SetReplyTimeout(4000u);
        }

        public void Disconnect()
        {
            if (connection != null)
            {
                connection.Close();
            }
        }

        /// <summary>
        /// Dispatches a read: PDM targets go through the forwarded ReadDataBlock path with their
        /// device id, and everything else reads the ECU directly.
        /// </summary>
        public ECUComResult ExchangeData(EcuTarget target, byte command, uint address, ushort length, byte[] data)
        {
            if (target.IsPdm())
            {
                return ReadDataBlock(command, address, length, data, target.GetDeviceId());
            }
            return ReadMemory(command, address, length, data);
        }

        /// <summary>
        /// Sends a read header and expects `length + 5` bytes back: a status byte, the payload, and
        /// a CRC32 over the status byte and payload. On success only the payload is copied into
        /// `data`.
        /// </summary>
        public ECUComResult ReadMemory(byte command, uint address, ushort length, byte[] data)
        {
            uint received = 0u;
            if (!connection.IsOpened())
            {
                return ECUComResult.ERROR_PORTNOTOPEN;
            }
            byte[] header = BuildHeader(EcuTarget.Ecu, 0, command, address, length);
            // For example, a 64-byte read expects 69 bytes, with the CRC at offsets 65 to 68
            // covering bytes 0 to 64.
            int responseLength = length + 1 + 4;
            byte[] response = new byte[responseLength];
            ECUComResult result = connection.SendAndReceivePackets(header, (uint)header.Length, response, (uint)responseLength, ref received);
            if (result != ECUComResult.OK)
            {
                return result;
            }
            if (received == 0)
            {
                return ECUComResult.ERROR_TIMEOUT;
            }
            // A one-byte reply, or a status other than 0x80, counts as a target error, and the
            // status byte is kept in LastTargetError.
            if (received == 1 || response[0] != 0x80)
            {
                Console.WriteLine(StringLookup.GetString(-766084543) + response[0]);
                LastTargetError = response[0];
                return ECUComResult.ERROR_TARGET_ERRORRESPONSE;
            }
            // BitConverter reads the CRC in machine byte order, while outgoing CRCs are written
            // with WriteLittleEndian.
            if (BitConverter.ToUInt32(response, responseLength - 4) != Crc32.Compute(response, responseLength - 4))
            {
                Console.WriteLine(StringLookup.GetString(-766084525));
                return ECUComResult.ERROR_CRCMISSMATCH;
            }
            Array.Copy(response, 1, data, 0, length);
            return ECUComResult.OK;
        }

        /// <summary>
        /// Wraps a PDM write as an inner packet (a PDM-format header, the data, and a CRC of the
        /// data) and sends it to the ECU with command 47, addressed by the low 16 bits of the
        /// device id.
        /// </summary>
        public ECUComResult WriteDataBlock(byte command, uint address, ushort length, byte[] data, uint deviceId)
        {
            // Passing Pdm1 makes BuildHeader always use the 10-byte CommandPacket layout, whatever
            // the link, so `address` must fit in 16 bits.
            byte[] header = BuildHeader(EcuTarget.Pdm1, 1, command, address, length);
            byte[] packet = new byte[header.Length + length + 4];
            Array.Copy(header, packet, header.Length);
            Array.Copy(data, 0, packet, header.Length, length);
            AppUtilities.WriteLittleEndian(Crc32.Compute(data, length), packet, header.Length + length);
            return TransmitCommand(47, deviceId & 0xFFFFu, (ushort)packet.Length, packet);
        }

        /// <summary>
        /// Two steps: first TransmitCommand sends an inner read header with command 47, then
        /// ReadMemory with command 47 collects the PDM's forwarded reply. Either step failing is
        /// reported as ERROR_READ_ERROR, which hides the underlying code.
        /// </summary>
        public ECUComResult ReadDataBlock(byte command, uint address, ushort length, byte[] data, uint deviceId)
        {
            byte[] header = BuildHeader(EcuTarget.Pdm1, 0, command, address, length);
            if (TransmitCommand(47, deviceId & 0xFFFFu, (ushort)header.Length, header) != ECUComResult.OK)
            {
                Console.WriteLine(StringLookup.GetString(-766084505));
                return ECUComResult.ERROR_READ_ERROR;
            }
            // The forwarded reply has the same shape as an ECU reply (status, payload, CRC), so
            // the outer ReadMemory asks for `length + 5` bytes and receives `length + 10`.
            int responseLength = (length + 1 + 4);
            byte[] response = new byte[responseLength];
            if (ReadMemory(47, 0, (ushort)responseLength, response) != ECUComResult.OK)
            {
                Console.WriteLine(StringLookup.GetString(-766084608));
                return ECUComResult.ERROR_READ_ERROR;
            }
            // The inner status and CRC are checked again here, after the outer ones passed in
            // ReadMemory.
            if (response[0] != 0x80)
            {
                Console.WriteLine(StringLookup.GetString(-766084543) + response[0]);
                LastTargetError = response[0];
                return ECUComResult.ERROR_TARGET_ERRORRESPONSE;
            }
            if (BitConverter.ToUInt32(response, responseLength - 4) != Crc32.Compute(response, responseLength - 4))
            {
                Console.WriteLine(StringLookup.GetString(-766084525));
                return ECUComResult.ERROR_CRCMISSMATCH;
            }
            Array.Copy(response, 1, data, 0, length);
            return ECUComResult.OK;
        }

        /// <summary>
        /// Maps Pdm1 and Pdm2 to their targets and sends every other area to the ECU, unlike
        /// EcuTarget.FromSettingArea, which throws for unknown areas.
        /// </summary>
        public ECUComResult SendCommand(ECUSetting.ControllerId area, byte command, uint address, ushort length, byte[] data)
        {
            EcuTarget target = EcuTarget.Ecu;
            if (area == ECUSetting.ControllerId.Pdm1)
            {
                target = EcuTarget.Pdm1;
            }
            else if (area == ECUSetting.ControllerId.Pdm2)
            {
                target = EcuTarget.Pdm2;
            }
            return SendCommand(target, command, address, length, data);
        }

        /// <summary>
        /// Dispatches a write: PDM targets get the wrapped WriteDataBlock packet, and the ECU gets
        /// TransmitCommand directly.
        /// </summary>
        public ECUComResult SendCommand(EcuTarget target, byte command, uint address, ushort length, byte[] data)
        {
            if (target.IsPdm())
            {
                return WriteDataBlock(command, address, length, data, target.GetDeviceId());
            }
            return TransmitCommand(command, address, length, data);
        }

        /// <summary>
        /// Sends a write and expects a one-byte acknowledge equal to 0x80. Gen2 sends the header,
        /// data and CRC as one packet with one acknowledge. Other links send the header first, wait
        /// for its acknowledge, then send the data and CRC and wait for a second acknowledge.
        /// </summary>
        public ECUComResult TransmitCommand(byte command, uint address, ushort length, byte[] data)
        {
            byte[] header;
            byte[] commandHeader;
            byte[] packet;
            byte[] response = null;
            int packetLength;
            int responseLength;
            uint received = 0u;
            if (!connection.IsOpened())
            {
                Console.WriteLine(StringLookup.GetString(-766084591));
                return ECUComResult.ERROR_PORTNOTOPEN;
            }
            // On Gen2 the 12-byte header, the data and a 4-byte CRC over the data form one packet;
            // for 100 data bytes that is 116 bytes.
            if (GetConnectionState() == ConnectionKind.Gen2)
            {
                header = BuildHeader(EcuTarget.Ecu, 1, command, address, length);
                packetLength = header.Length + length + 4;
                packet = new byte[packetLength];
                Array.Copy(header, packet, header.Length);
                Array.Copy(data, 0, packet, header.Length, length);
                AppUtilities.WriteLittleEndian(Crc32.Compute(data, length), packet, length + header.Length);
                responseLength = 1;
                response = new byte[responseLength];
                ECUComResult result = connection.SendAndReceivePackets(packet, (uint)packetLength, response, (uint)responseLength, ref received);
                if (result != ECUComResult.OK)
                {
                    return result;
                }
                if (response[0] != 0x80)
                {
                    Console.WriteLine(StringLookup.GetString(-766084571) + response[0]);
                    LastTargetError = response[0];
                    return ECUComResult.ERROR_TARGET_ERRORRESPONSE;
                }
                return result;
            }
            // Non-Gen2 links need the header accepted before the payload is sent; if the first
            // acknowledge is not 0x80, the data is never sent.
            commandHeader = BuildHeader(EcuTarget.Ecu, 1, command, address, length);
            responseLength = 1;
            response = new byte[responseLength];
            ECUComResult sendResult = connection.SendAndReceivePackets(commandHeader, (uint)commandHeader.Length, response, (uint)responseLength, ref received);
            if (sendResult != ECUComResult.OK)
            {
                return sendResult;
            }
            if (response[0] != 0x80)
            {
                Console.WriteLine(StringLookup.GetString(-766084401) + response[0]);
                LastTargetError = response[0];
                return ECUComResult.ERROR_TARGET_ERRORRESPONSE;
            }
            // The payload is the first `length` bytes of `data` followed by the CRC of those
            // bytes.
            packetLength = length + 4;
            byte[] payload = new byte[packetLength];
            Array.Copy(data, payload, length);
            AppUtilities.WriteLittleEndian(Crc32.Compute(payload, length), payload, length);
            sendResult = connection.SendAndReceivePackets(payload, (uint)packetLength, response, (uint)responseLength, ref received);
            if (sendResult != ECUComResult.OK)
            {
                Console.WriteLine(StringLookup.GetString(-766084505));
                return sendResult;
            }
            if (response[0] != 0x80)
            {
                Console.WriteLine(StringLookup.GetString(-766084571) + response[0]);
                LastTargetError = response[0];
                return ECUComResult.ERROR_TARGET_ERRORRESPONSE;
            }
            return sendResult;
        }

        /// <summary>
        /// Builds a request header whose last four bytes are a CRC32 of the bytes before them.
        /// Callers pass direction 0 for reads and 1 for writes, and that value goes into the first
        /// byte.
        /// </summary>
        private byte[] BuildHeader(EcuTarget target, byte direction, byte command, uint address, ushort length)
        {
            if (target == EcuTarget.Ecu && GetConnectionState() == ConnectionKind.Gen2)
            {
                // HeaderPacket is 12 bytes with a 32-bit address; the CRC replaces the reserved
                // field and covers the first 8 bytes.
                HeaderPacket header = default(HeaderPacket);
                header.command = direction;
                header.mode = command;
                header.address = address;
                header.length = length;
                header.reserved = 0u;
                int headerSize = Marshal.SizeOf<HeaderPacket>(header);
                byte[] headerBytes = new byte[headerSize];
                IntPtr headerPointer = Marshal.AllocHGlobal(headerSize);
                Marshal.StructureToPtr<HeaderPacket>(header, headerPointer, true);
                Marshal.Copy(headerPointer, headerBytes, 0, headerSize);
                Marshal.FreeHGlobal(headerPointer);
                AppUtilities.WriteLittleEndian(Crc32.Compute(headerBytes, headerSize - 4), headerBytes, headerSize - 4);
                return headerBytes;
            }
            // The short header has only 16 bits of address space, so larger addresses throw
            // ArgumentException instead of being truncated.
            if (address > 65535u)
            {
                throw new ArgumentException();
            }
            // CommandPacket is 10 bytes, with the CRC over the first 6. The address is stored in
            // the field named `length` and the length in the field named `address`, so the address
            // comes first on the wire.
            CommandPacket packet = default(CommandPacket);
            packet.command = direction;
            packet.mode = command;
            packet.length = (ushort)address;
            packet.address = length;
            packet.reserved = 0u;
            int packetSize = Marshal.SizeOf<CommandPacket>(packet);
            byte[] packetBytes = new byte[packetSize];
            IntPtr packetPointer = Marshal.AllocHGlobal(packetSize);
            Marshal.StructureToPtr<CommandPacket>(packet, packetPointer, true);
            Marshal.Copy(packetPointer, packetBytes, 0, packetSize);
            Marshal.FreeHGlobal(packetPointer);
            AppUtilities.WriteLittleEndian(Crc32.Compute(packetBytes, packetSize - 4), packetBytes, packetSize - 4);
            return packetBytes;
        }

        /// <summary>
        /// Builds the settings image for one area. It first asks the device (command 55) for one
        /// checksum per 4096-byte page. It then fills the buffer page by page, taking pages from
        /// the page cache when their checksum matches and reading the rest in packet-size chunks
        /// with command 5. Finally it updates both caches and hands the buffer to the handler.
        /// </summary>
        public ECUComResult ReadSettings(ECUSetting.ControllerId area, ref ECUSettingsHandler settings, bool useCache, Action<int> progress)
        {
            byte[] chunk = null;
            bool aborted = false;
            SettingsReadState state = new SettingsReadState();
            int size = ((area == ECUSetting.ControllerId.MAINECU) ? settings.ECUMemAreaSize : settings.PDMMemAreaSize);
            state.BytesRead = 0;
            byte[] buffer = new byte[size];
            progress?.Invoke(0);
            // Only the main ECU is capped by GetMaxSettingsSize. The buffer keeps its full size,
            // so any bytes beyond the cap stay zero.
            if (area == ECUSetting.ControllerId.MAINECU && size > GetMaxSettingsSize())
            {
                size = GetMaxSettingsSize();
            }
            // Rounds up to whole pages: for example, 10000 bytes gives 3 pages and a 12-byte
            // checksum request, and the last page holds 1808 bytes.
            int pageCount = (size + 4096 - 1) / 4096;
            state.PageChecksums = new uint[pageCount];
            chunk = new byte[pageCount * 4];
            int page;
            // The checksum table is sent at the address equal to the image size. If caching is off
            // or this read fails, every checksum stays 0 and no page is taken from the cache.
            if (useCache && ExchangeData(EcuTarget.FromSettingArea(area), 55, (uint)size, (ushort)chunk.Length, chunk) == ECUComResult.OK)
            {
                for (page = 0; page < pageCount; page++)
                {
                    state.PageChecksums[page] = BitConverter.ToUInt32(chunk, page * 4);
                }
            }

            while (state.BytesRead != size && !aborted)
            {
                int chunkLength;
                // A cached page is used only at a page boundary, and only when the device reported
                // a nonzero checksum for that page.
                if (state.BytesRead % 4096 == 0 && state.PageChecksums[state.BytesRead / 4096] != 0 && cache.Any(state.MatchesPageChecksum))
                {
                    byte[] cached = null;
                    chunkLength = Math.Min(size - state.BytesRead, 4096);
                    cached = cache.First(state.MatchesCurrentChecksum).GetData();
                    // A matching entry whose size differs from the expected page length clears the
                    // whole cache. The loop then runs again at the same offset and falls through
                    // to a device read.
                    if (chunkLength != cached.Length)
                    {
                        cache.Clear();
                        continue;
                    }
                    chunk = cached;
                }
                else
                {
                    // A fresh buffer per chunk: 4096 bytes for the ECU over Gen2, so one read
                    // covers a page, or 256 bytes otherwise.
                    chunk = new byte[GetPacketSize(EcuTarget.FromSettingArea(area))];
                    chunkLength = Math.Min(size - state.BytesRead, chunk.Length);
                    ECUComResult result = ExchangeData(EcuTarget.FromSettingArea(area), 5, (uint)state.BytesRead, (ushort)chunkLength, chunk);
                    if (result != ECUComResult.OK)
                    {
                        // Status 48 ends the loop after this chunk is stored; any other failure
                        // returns without touching either cache.
                        if (LastTargetError == 48)
                        {
                            aborted = true;
                        }
                        else
                        {
                            return result;
                        }
                    }
                }
                Array.Copy(chunk, 0, buffer, state.BytesRead, chunkLength);
                state.BytesRead += chunkLength;
                progress?.Invoke(100 * state.BytesRead / size);
            }
            // Whatever was collected, including an image cut short by status 48, is stored in both
            // caches and loaded into the handler.
            StoreSettingsCache(area, buffer);
            UpdateCache(buffer);
            settings.LoadSettingsFromDataBuffer(area, buffer);
            return ECUComResult.OK;
        }

        /// <summary>
        /// Splits `data` into 4096-byte pages, computes each page's CRC32, replaces any entry with
        /// the same CRC, and appends the page. A 10000-byte image adds three entries of 4096, 4096
        /// and 1808 bytes.
        /// </summary>
        private void UpdateCache(byte[] data)
        {
            int pageCount = (data.Length + 4096 - 1) / 4096;
            for (int i = 0; i < pageCount; i++)
            {
                CachePageKey pageKey = new CachePageKey();
                int offset = 4096 * i;
                int length = Math.Min(4096, data.Length - offset);
                pageKey.Checksum = Crc32.Compute(data, offset, length);
                byte[] page = new byte[length];
                Array.Copy(data, offset, page, 0, length);
                cache.RemoveAll(pageKey.MatchesChecksum);
                cache.Add(new CacheEntry(page, pageKey.Checksum));
            }
            // Trims from the front, so the oldest pages go first and at most 128 remain.
            if (cache.Count > 128)
            {
                cache.RemoveRange(0, cache.Count - 128);
            }
        }

        /// <summary>
        /// Writes the page cache to a file under the application data folder: the entry count, then
        /// for each entry its checksum, byte length and bytes. Any exception is swallowed, so a
        /// failed save leaves no error behind.
        /// </summary>
        public void SaveCache()
        {
            try
            {
                using (FileStream stream = File.Open(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), StringLookup.GetString(-766003793), StringLookup.GetString(-766084375)), FileMode.Create))
                using (BinaryWriter writer = new BinaryWriter(stream))
                {
                    writer.Write(cache.Count);
                    foreach (CacheEntry entry in cache)
                    {
                        byte[] data = entry.GetData();
                        writer.Write(entry.GetChecksum());
                        writer.Write(data.Length);
                        writer.Write(data);
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Reads the format that SaveCache writes. It rejects counts outside 0..128, page lengths
        /// outside 0..4096 and truncated data, and replaces `cache` only after every entry has been
        /// read, so any failure leaves the current cache unchanged.
        /// </summary>
        public void LoadCache()
        {
            try
            {
                using (FileStream stream = File.Open(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), StringLookup.GetString(-766003793), StringLookup.GetString(-766084375)), FileMode.Open))
                using (BinaryReader reader = new BinaryReader(stream))
                {
                    int count = reader.ReadInt32();
                    if (count < 0 || count > 128)
                    {
                        throw new InvalidDataException();
                    }
                    List<CacheEntry> loaded = new List<CacheEntry>(count);
                    for (int i = 0; i < count; i++)
                    {
                        uint checksum = reader.ReadUInt32();
                        int length = reader.ReadInt32();
                        if (length < 0 || length > 4096)
                        {
                            throw new InvalidDataException();
                        }
                        byte[] data = reader.ReadBytes(length);
                        if (data.Length != length)
                        {
                            throw new EndOfStreamException();
                        }
                        loaded.Add(new CacheEntry(data, checksum));
                    }
                    cache = loaded;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// On Gen1 links the cap depends on protocolVersion: 62180 when the first fixed version is
        /// at or above it, 64136 when only the second is, and 524288 in every other case, including
        /// all non-Gen1 links.
        /// </summary>
        private int GetMaxSettingsSize()
        {
            if (GetConnectionState() == ConnectionKind.Gen1)
            {
                Version limitVersion = StringLookup.GetVersion(-766084368);
                if (limitVersion >= protocolVersion)
                {
                    return 62180;
                }
            }
            if (GetConnectionState() == ConnectionKind.Gen1 && StringLookup.GetVersion(-766016056) >= protocolVersion)
            {
                return 64136;
            }
            return 524288;
        }

        /// <summary>
        /// Sends the image in packet-size chunks with command 5. A chunk is skipped when the area's
        /// cached image has the same length and the chunk's bytes match it. Afterwards both caches
        /// take the full `data`, even when the main-ECU length was capped.
        /// </summary>
        public ECUComResult WriteSettings(ECUSetting.ControllerId area, byte[] data)
        {
            int length = data.Length;
            int offset = 0;
            byte[] buffer = new byte[GetPacketSize(EcuTarget.FromSettingArea(area))];
            if (area == ECUSetting.ControllerId.MAINECU && length > GetMaxSettingsSize())
            {
                length = GetMaxSettingsSize();
            }
            while (offset != length)
            {
                int chunkLength = Math.Min(length - offset, buffer.Length);
                bool changed = false;
                // When there is no valid cached image, or its length differs, every chunk counts
                // as changed and is sent.
                if (IsSettingCached(area) && SettingsCache[area].Length == data.Length)
                {
                    byte[] cached = SettingsCache[area];
                    for (int i = 0; i < chunkLength; i++)
                    {
                        if (data[offset + i] != cached[offset + i])
                        {
                            changed = true;
                        }
                    }
                }
                else
                {
                    changed = true;
                }
                if (changed)
                {
                    Array.Copy(data, offset, buffer, 0, chunkLength);
                    Console.WriteLine(StringLookup.GetString(-766084468) + offset.ToString() + StringLookup.GetString(-766084451) + chunkLength.ToString() + StringLookup.GetString(-766084437));
                    ECUComResult result = SendCommand(area, 5, (uint)offset, (ushort)chunkLength, buffer);
                    if (result != ECUComResult.OK)
                    {
                        return result;
                    }
                }
                offset += chunkLength;
            }
            // The caches are updated only when every chunk was sent; the first failed chunk
            // returns before this point.
            StoreSettingsCache(area, data);
            UpdateCache(data);
            return ECUComResult.OK;
        }

        /// <summary>
        /// Reads the whole realtime area with command 16 in transfer-size chunks. The area size
        /// comes from the handler and depends on whether the link is Gen1. After loading, the
        /// handler's full-read flag is cleared.
        /// </summary>
        public ECUComResult ReadFullRealtimeData(ref ECURealtimeDataHandler handler, double timestamp)
        {
            ushort size = ((GetConnectionState() == ConnectionKind.Gen1) ? handler.ECUMemAreaSizeGEN1 : handler.ECUMemAreaSizeGEN2);
            ushort offset = 0;
            byte[] chunk;
            byte[] buffer = new byte[size];
            chunk = new byte[GetTransferSize(EcuTarget.Ecu)];
            while (offset != size)
            {
                ushort chunkLength = Math.Min((ushort)(size - offset), (ushort)chunk.Length);
                ECUComResult result = ReadMemory(16, offset, chunkLength, chunk);
                // This check runs before the result check: status 48 ends the read early, the
                // status is reset to 0, and the partly filled buffer is still loaded.
                if (LastTargetError == 48)
                {
                    LastTargetError = 0;
                    break;
                }
                if (result != ECUComResult.OK)
                {
                    return result;
                }
                Array.Copy(chunk, 0, buffer, offset, chunkLength);
                offset += chunkLength;
            }
            handler.LoadValuesFromDataBuffer(ref buffer, timestamp);
            handler.DoFullECURead = false;
            return ECUComResult.OK;
        }

        /// <summary>
        /// Unless a full read is requested, it first reads a 2-byte length with command 19, then
        /// that many bytes with command 18, and passes them to the handler's differential loader.
        /// </summary>
        public ECUComResult ReadRealtimeData(ref ECURealtimeDataHandler handler, double timestamp)
        {
            if (handler.DoFullECURead)
            {
                return ReadFullRealtimeData(ref handler, timestamp);
            }
            byte[] chunk = new byte[GetTransferSize(EcuTarget.Ecu)];
            ECUComResult result = ReadMemory(19, 0, 2, chunk);
            if (result != ECUComResult.OK)
            {
                return result;
            }
            ushort size = BitConverter.ToUInt16(chunk, 0);
            // A reported length above 1000 falls back to a full read instead of a differential
            // one.
            if (size > 1000)
            {
                return ReadFullRealtimeData(ref handler, timestamp);
            }
            ushort offset = 0;
            byte[] buffer = new byte[size];
            while (offset != size)
            {
                ushort chunkLength = Math.Min((ushort)(size - offset), (ushort)chunk.Length);
                result = ReadMemory(18, offset, chunkLength, chunk);
                if (LastTargetError == 48)
                {
                    LastTargetError = 0;
                    break;
                }
                if (result != ECUComResult.OK)
                {
                    return result;
                }
                Array.Copy(chunk, 0, buffer, (int)offset, (int)chunkLength);
                offset += chunkLength;
            }
            handler.LoadValuesFromDifferentrialDataBuffer(ref buffer, timestamp);
            return ECUComResult.OK;
        }

        /// <summary>
        /// Reads `length` bytes from `startAddress` in chunks of at most `blockSize`, and always
        /// hands back the buffer, partly filled if a chunk fails. The total and offset are 16-bit,
        /// so lengths above 65535 wrap, and `blockSize` must not exceed the transfer size because
        /// each chunk lands in a buffer of that size.
        /// </summary>
        public ECUComResult ReadBlocks(EcuTarget target, int command, int startAddress, int length, ref byte[] data, int blockSize)
        {
            ushort total = (ushort)length;
            ushort offset = 0;
            // Filled before it is handed on: the window's handlers read the caller's field meanwhile.
            byte[] buffer = new byte[total];
            byte[] chunk = new byte[GetTransferSize(target)];
            while (offset != total)
            {
                ushort chunkLength = Math.Min((ushort)(total - offset), (ushort)blockSize);
                ECUComResult result = ExchangeData(target, (byte)command, (uint)(offset + startAddress), chunkLength, chunk);
                if (result != ECUComResult.OK)
                {
                    data = buffer;
                    return result;
                }
                Array.Copy(chunk, 0, buffer, offset, chunkLength);
                offset = (ushort)(offset + chunkLength);
            }
            data = buffer;
            return ECUComResult.OK;
        }

        public ECUComResult ReadBlocks(EcuTarget target, int command, int startAddress, int length, ref byte[] data)
        {
            return ReadBlocks(target, command, startAddress, length, ref data, GetTransferSize(target));
        }

        /// <summary>
        /// Passes this connection and the target to the script runner's session with the resource
        /// stream, and returns its result as an ECUComResult.
        /// </summary>
        public ECUComResult InvokeExtension(EcuTarget target)
        {
            object[] array = new object[2];
            array[0] = this;
            array[1] = target;
            return (ECUComResult)EncryptedResourceLoader.GetSession().Run(EncryptedResourceLoader.GetResourceStream(), "", array);
        }

        /// <summary>
        /// Sends command 23 with a single zero byte under a reply timeout of 1000, then sets the
        /// short timeout, not whatever timeout was in place before.
        /// </summary>
        public ECUComResult ClearFaults(EcuTarget target)
        {
            byte[] data = new byte[1];
            data[0] = 0;
            connection.SetReplyTimeout(1000u);
            ECUComResult result = SendCommand(target, 23, 0, 1, data);
            WaitShort();
            return result;
        }

        /// <summary>
        /// Reads one status byte with command 22; on failure `status` is left as the caller passed
        /// it.
        /// </summary>
        public ECUComResult ReadStatus(EcuTarget target, ref int status)
        {
            byte[] response = new byte[10];
            ECUComResult result = ExchangeData(target, 22, 0, 1, response);
            if (result != ECUComResult.OK)
            {
                return result;
            }
            status = response[0];
            return result;
        }

        /// <summary>
        /// Sends command 21 with the mode as its single data byte; values above 255 throw.
        /// </summary>
        public ECUComResult SetMode(EcuTarget target, uint mode)
        {
            if (mode > 255u)
            {
                throw new NotImplementedException(StringLookup.GetString(-766084421));
            }
            byte[] data = new byte[1];
            data[0] = (byte)mode;
            return SendCommand(target, 21, 0, 1, data);
        }

        /// <summary>
        /// Sends command 24 under the long timeout and then restores the short one; flags above 16
        /// throw before anything is sent.
        /// </summary>
        public ECUComResult SetFlag(EcuTarget target, uint flag)
        {
            if (flag > 16u)
            {
                throw new NotImplementedException(StringLookup.GetString(-766084421));
            }
            byte[] data = new byte[1];
            data[0] = (byte)flag;
            WaitLong();
            ECUComResult result = SendCommand(target, 24, 0, 1, data);
            WaitShort();
            return result;
        }

        /// <summary>
        /// Sends (a write through SendCommand, not a read) up to 512 bytes to a 21-bit address.
        /// Bits 16 to 20 of the address go into the low bits of command 0x20 and bits 0 to 15 into
        /// the header address.
        /// </summary>
        public ECUComResult ReadIndexedData(EcuTarget target, uint address, uint length, ref byte[] data)
        {
            if (length > 512u)
            {
                throw new NotImplementedException(StringLookup.GetString(-766084247));
            }
            // For example, 0x1A2345 gives command 0x20 | 0x1A = 0x3A and header address 0x2345;
            // bits above bit 20 are dropped.
            address &= 0x1FFFFFu;
            ushort lowAddress = (ushort)address;
            byte command = (byte)(0x20u | ((address & 0x1F0000) >> 16));
            return SendCommand(target, command, lowAddress, (ushort)length, data);
        }

        /// <summary>
        /// Packs the two values little-endian into 4 bytes and writes them with command 6.
        /// </summary>
        public ECUComResult WriteData(ECUSetting.ControllerId area, ushort address, ushort firstValue, ushort secondValue)
        {
            byte[] data = new byte[4];
            AppUtilities.WriteLittleEndian(firstValue, data, 0);
            AppUtilities.WriteLittleEndian(secondValue, data, 2);
            return WriteData(area, address, data);
        }

        /// <summary>
        /// Rejects null data, or data longer than the area's transfer size, with
        /// ERROR_INVALIDCOMMAND before anything is sent.
        /// </summary>
        public ECUComResult WriteData(ECUSetting.ControllerId area, ushort address, byte[] data)
        {
            if (data == null)
            {
                return ECUComResult.ERROR_INVALIDCOMMAND;
            }
            if (data.Length > GetTransferSize(EcuTarget.FromSettingArea(area)))
            {
                return ECUComResult.ERROR_INVALIDCOMMAND;
            }
            return SendCommand(area, 6, address, (ushort)data.Length, data);
        }

        /// <summary>
        /// Passes only this connection to the script runner's session and returns its result.
        /// </summary>
        public ECUComResult Restart()
        {
            object[] array = new object[1];
            array[0] = this;
            return (ECUComResult)EncryptedResourceLoader.GetSession().Run(EncryptedResourceLoader.GetResourceStream(), "", array);
        }

        /// <summary>
        /// Passes this connection and the text to the script runner's session under a fixed entry
        /// name.
        /// </summary>
        public ECUComResult SendText(string text)
        {
            object[] array = new object[2];
            array[0] = this;
            array[1] = text;
            return (ECUComResult)EncryptedResourceLoader.GetSession().Run(EncryptedResourceLoader.GetResourceStream(), "qY0XTo(2?i", array);
        }

        /// <summary>
        /// Reads 64 bytes with command 58 and decodes them as UTF-8. If the read fails, the buffer
        /// stays zeroed, so the identity comes back empty alongside the error.
        /// </summary>
        public ECUComResult ReadIdentity(out string identity)
        {
            byte[] buffer = new byte[4096];
            ECUComResult result = ReadMemory(58, 0, 64, buffer);
            identity = Encoding.UTF8.GetString(buffer, 0, 64);
            // Trims NUL characters from both ends, removing the zero padding after the text.
            identity = identity.Trim(new char[1]);
            return result;
        }

        /// <summary>
        /// Fills one 4096-byte log page. Gen1 makes a single read of 526 bytes addressed by the
        /// page number. Gen2 reads 16 blocks of 256 bytes. Any other generation returns OK with a
        /// zeroed buffer.
        /// </summary>
        public ECUComResult ReadDataPages(int page, out byte[] data, EcuDataLoader.EcuGeneration generation = EcuDataLoader.EcuGeneration.Gen1)
        {
            data = new byte[4096];
            ECUComResult result = ECUComResult.OK;
            if (generation == EcuDataLoader.EcuGeneration.Gen1)
            {
                result = ReadMemory((byte)FenleLinData.MessageId.ONLINE_MESSAGE_ECU_REQUEST_LOG_BLOCK, (ushort)page, 526, data);
            }
            else if (generation == EcuDataLoader.EcuGeneration.Gen2)
            {
                // Block addresses run from page*16 upward; for example, page 3 reads blocks 48 to
                // 63. The first failure stops the loop and leaves later blocks zeroed.
                for (int i = 0; i < 16; i++)
                {
                    byte[] block = new byte[256];
                    result = ReadMemory((byte)FenleLinData.MessageId.ONLINE_MESSAGE_ECU_REQUEST_LOG_BLOCK, (ushort)(page * 16 + i), 256, block);
                    if (result != ECUComResult.OK)
                    {
                        break;
                    }
                    Array.Copy(block, 0, data, i * 256, 256);
                }
            }
            return result;
        }

        /// <summary>
        /// Reads 31 extra bytes with command 11 and discards the first 31. For length 100, 131
        /// bytes are read and bytes 31 to 130 are returned. The returned array has the requested
        /// length even when the read fails.
        /// </summary>
        public ECUComResult ReadRegion(uint address, int length, out byte[] data)
        {
            byte[] buffer = new byte[length + 31];
            ECUComResult result = ReadMemory(11, address, (ushort)(length + 31), buffer);
            data = new byte[buffer.Length - 31];
            Array.Copy(buffer, 31, data, 0, data.Length);
            return result;
        }

        /// <summary>
        /// Puts the version into the argument array boxed, so the runner can replace that slot. The
        /// finally block copies it back even when the runner throws.
        /// </summary>
        public ECUComResult QueryVersion(EcuTarget target, out ECUVersionStruct version, bool extended)
        {
            version = default(ECUVersionStruct);
            object[] array = new object[4];
            array[0] = this;
            array[1] = target;
            array[2] = version;
            array[3] = extended;
            ScriptRunner runner = EncryptedResourceLoader.GetSession();
            Stream resource = EncryptedResourceLoader.GetResourceStream();
            try
            {
                return (ECUComResult)runner.Run(resource, "qY0XTo(2?i", array);
            }
            finally
            {
                version = (ECUVersionStruct)array[2];
            }
        }

        /// <summary>
        /// Clears only the per-area images; the page cache is kept.
        /// </summary>
        public void ClearCaches()
        {
            SettingsCache.Clear();
            SettingsCacheValid.Clear();
        }

        /// <summary>
        /// Copies into a buffer owned by the dictionary, reallocating when the area is new or the
        /// size changed, so later changes to the caller's array do not affect the cache.
        /// </summary>
        private void StoreSettingsCache(ECUSetting.ControllerId area, byte[] data)
        {
            if (!SettingsCache.ContainsKey(area))
            {
                SettingsCache[area] = new byte[data.Length];
            }
            if (SettingsCache[area].Length != data.Length)
            {
                SettingsCache[area] = new byte[data.Length];
            }
            Array.Copy(data, SettingsCache[area], data.Length);
            SettingsCacheValid[area] = true;
        }

        /// <summary>
        /// Returns false for areas never stored, since TryGetValue leaves `valid` false.
        /// </summary>
        public bool IsSettingCached(ECUSetting.ControllerId area)
        {
            bool valid;
            return SettingsCacheValid.TryGetValue(area, out valid) & valid;
        }
        /// <summary>
        /// Identifies a destination by PDM flag and device id. Equality and hashing use those two
        /// values, so a new instance equal to Ecu is treated as the ECU by the size and header
        /// checks.
        /// </summary>
        public sealed class EcuTarget
        {
            public static EcuTarget Ecu = new EcuTarget(false, 0u);
            /// <summary>
            /// The PDM device ids (64 and 65) are masked to 16 bits and used as the forwarding
            /// address in WriteDataBlock and ReadDataBlock.
            /// </summary>
            public static EcuTarget Pdm1 = new EcuTarget(true, 64u);
            public static EcuTarget Pdm2 = new EcuTarget(true, 65u);
            private readonly bool isPdm;
            private readonly uint deviceId;
            public EcuTarget(bool isPdm, uint deviceId)
            {
                this.isPdm = isPdm;
                this.deviceId = deviceId;
            }
            public bool IsPdm()
            {
                return isPdm;
            }

            public uint GetDeviceId()
            {
                return deviceId;
            }

            /// <summary>
            /// Maps the three settings areas to targets and throws ArgumentException for any other
            /// area.
            /// </summary>
            public static EcuTarget FromSettingArea(ECUSetting.ControllerId area)
            {
                if (area == ECUSetting.ControllerId.MAINECU)
                {
                    return Ecu;
                }
                if (area == ECUSetting.ControllerId.Pdm1)
                {
                    return Pdm1;
                }
                if (area == ECUSetting.ControllerId.Pdm2)
                {
                    return Pdm2;
                }
                throw new ArgumentException();
            }

            public bool IsSameTarget(EcuTarget other)
            {
                if ((object)other == null)
                {
                    return false;
                }
                if ((object)this == (object)other)
                {
                    return true;
                }
                return IsPdm() == other.IsPdm() && GetDeviceId() == other.GetDeviceId();
            }

            public override bool Equals(object other)
            {
                return IsSameTarget(other as EcuTarget);
            }

            public override int GetHashCode()
            {
                return IsPdm().GetHashCode() * 397 ^ GetDeviceId().GetHashCode();
            }

            /// <summary>
            /// Handles nulls before delegating: two nulls are equal, and null versus an instance is
            /// not.
            /// </summary>
            public static bool operator ==(EcuTarget left, EcuTarget right)
            {
                if ((object)left != null)
                {
                    return left.IsSameTarget(right);
                }
                if ((object)right == null)
                {
                    return true;
                }
                return false;
            }

            public static bool operator !=(EcuTarget left, EcuTarget right)
            {
                return !(left == right);
            }
        }

        public struct ECUMemInvalidationStruct
        {
            public byte bits;

            public uint addr;

            public ushort length;

            public byte[] dataBuffer;
        }

        /// <summary>
        /// Short request header, 10 bytes packed; the last 4 bytes are overwritten with the CRC of
        /// the first 6.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        private struct CommandPacket
        {
            public byte command;

            public byte mode;

            public ushort length;

            public ushort address;

            public uint reserved;
        }

        /// <summary>
        /// Gen2 ECU request header, 12 bytes packed, with a 32-bit address; the CRC replaces the
        /// last 4 bytes.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        private struct HeaderPacket
        {
            public byte command;

            public byte mode;

            public uint address;

            public ushort length;

            public uint reserved;
        }

        /// <summary>
        /// Version block copied byte for byte from the device reply; with Pack=1 it is 55 bytes,
        /// and field order must match the device layout.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct ECUVersionStruct
        {
            public ushort build;

            public ushort fwVersion;

            public ushort hwVersion;

            public ushort hwSystemBits;

            public ushort hwLevel;

            public uint serial;

            public uint checksum;

            public byte specialFWBits;

            public uint memCardUsableBlocks;

            public uint uniqueNumberValidKey;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
            public uint[] uniqueNumber;

            public uint encryptionKeyValid;

            public uint bootloaderStatusValidKey;

            public ushort bootloaderVersion;

            public ushort bootloaderBuild;

            public uint serialChecksum;

            /// <summary>
            /// Returns an empty string unless the array is present and the validity key holds its
            /// expected constant. Otherwise each of the three words is byte-swapped and formatted
            /// with the same format string, then joined.
            /// </summary>
            public string FormatUniqueNumber()
            {
                if (uniqueNumber == null || uniqueNumberValidKey != 2312948238u)
                {
                    return string.Empty;
                }
                return string.Format(StringLookup.GetString(-766084787), BinaryPrimitives.ReverseEndianness(uniqueNumber[0]))
                       + string.Format(StringLookup.GetString(-766084787), BinaryPrimitives.ReverseEndianness(uniqueNumber[1]))
                       + string.Format(StringLookup.GetString(-766084787), BinaryPrimitives.ReverseEndianness(uniqueNumber[2]));
            }

            public string FormatSerialNumberChecksum()
            {
                return string.Format(StringLookup.GetString(-766084787), serialChecksum);
            }

            /// <summary>
            /// Falls back to a fixed looked-up version when the bootloader validity key does not
            /// hold its expected constant.
            /// </summary>
            public Version GetBootloaderVersion()
            {
                if (bootloaderStatusValidKey != 2002081143u)
                {
                    return StringLookup.GetVersion(-765986688);
                }
                return new Version(bootloaderVersion, bootloaderBuild);
            }

            /// <summary>
            /// True only when the key field equals one exact constant.
            /// </summary>
            public bool IsEncryptionKeySet()
            {
                return encryptionKeyValid == 2779077210u;
            }
        }
    }
}
