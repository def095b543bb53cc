/*
 * Carries request/reply exchanges with an ECU over UDP after joining a Wi-Fi network. Open first
 * connects to the target's network through ValidateTarget, then opens a UdpClient to port 11000.
 * SendAndReceivePackets holds syncLock and hands the request to Exchange. Exchange splits the
 * request into chunks of up to 1392 bytes, each behind an 8-byte CRC-checked header, sends the
 * batch and listens for ACK, NAK and data packets that carry the same message id. Multi-chunk
 * replies are gathered in a ChunkAssembler, and missing chunks are requested after a stall or the
 * whole batch is resent on the next attempt. Transport counters live in long fields and are zeroed
 * on each Open, while ScanNetworksAsync lists reachable networks as connection targets.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using static FenleLin.ECUCom.ECUConnection;
using ManagedNativeWifi;
using FenleLin.ECUCom;

public sealed class EcuUdpConnection : ConnectionBase
{
    /// <summary>
    /// Returned as-is by GetCommPartnerInfo and set only through SetConnectionName.
    /// </summary>
    private string connectionName;

    private ConnectionKind connectionType;

    /// <summary>
    /// Connected to remoteEndPoint in Open, so SendPacket can call Send without an endpoint. It is
    /// null whenever ReleaseSocket has run.
    /// </summary>
    private UdpClient udpClient;

    private IPEndPoint remoteEndPoint;

    private bool isOpen;

    /// <summary>
    /// Post-incremented by Exchange for each request and wraps from 65535 back to 0.
    /// ReceiveResponse drops any reply whose SessionId differs, which discards late replies to
    /// earlier requests.
    /// </summary>
    private ushort nextMessageId;

    /// <summary>
    /// Incremented by SendPacket for each datagram handed to the socket without a SocketException.
    /// </summary>
    private long sentPackets;

    /// <summary>
    /// Incremented by ReceivePacket for each datagram received. The public getter for it is
    /// GetRetryCount.
    /// </summary>
    private long receivedPackets;

    /// <summary>
    /// Incremented once per Exchange call and read through GetTimeoutCount.
    /// </summary>
    private long requestCount;

    /// <summary>
    /// Incremented by ProcessDataResponse each time a reply completes, and read through
    /// GetErrorCount.
    /// </summary>
    private long completedResponses;

    /// <summary>
    /// Incremented by Exchange for each NAK-driven resend and for each attempt that ends without a
    /// reply. It is read through GetResponseCount.
    /// </summary>
    private long resentBatches;

    /// <summary>
    /// Incremented by ReceiveResponse when a packet fails VerifyCrc.
    /// </summary>
    private long crcErrors;

    /// <summary>
    /// Incremented by Exchange each time it sends a missing-chunk request for a stalled reply.
    /// </summary>
    private long missingChunkRequests;

    /// <summary>
    /// Incremented by ReceiveResponse for each type-4 packet and read through GetReceivedCount.
    /// </summary>
    private long nakPackets;

    /// <summary>
    /// Incremented by ReceiveResponse for each type-3 packet and read through GetChunkErrorCount.
    /// </summary>
    private long ackPackets;

    /// <summary>
    /// Lookup table for ComputeCrc, indexed by the low byte of the running CRC XOR the next data
    /// byte.
    /// </summary>
    private static readonly ushort[] crcTable = new ushort[256]
    {
        0, 49345, 49537, 320, 49921, 960, 640, 49729, 50689, 1728,
        1920, 51009, 1280, 50625, 50305, 1088, 52225, 3264, 3456, 52545,
        3840, 53185, 52865, 3648, 2560, 51905, 52097, 2880, 51457, 2496,
        2176, 51265, 55297, 6336, 6528, 55617, 6912, 56257, 55937, 6720,
        7680, 57025, 57217, 8000, 56577, 7616, 7296, 56385, 5120, 54465,
        54657, 5440, 55041, 6080, 5760, 54849, 53761, 4800, 4992, 54081,
        4352, 53697, 53377, 4160, 61441, 12480, 12672, 61761, 13056, 62401,
        62081, 12864, 13824, 63169, 63361, 14144, 62721, 13760, 13440, 62529,
        15360, 64705, 64897, 15680, 65281, 16320, 16000, 65089, 64001, 15040,
        15232, 64321, 14592, 63937, 63617, 14400, 10240, 59585, 59777, 10560,
        60161, 11200, 10880, 59969, 60929, 11968, 12160, 61249, 11520, 60865,
        60545, 11328, 58369, 9408, 9600, 58689, 9984, 59329, 59009, 9792,
        8704, 58049, 58241, 9024, 57601, 8640, 8320, 57409, 40961, 24768,
        24960, 41281, 25344, 41921, 41601, 25152, 26112, 42689, 42881, 26432,
        42241, 26048, 25728, 42049, 27648, 44225, 44417, 27968, 44801, 28608,
        28288, 44609, 43521, 27328, 27520, 43841, 26880, 43457, 43137, 26688,
        30720, 47297, 47489, 31040, 47873, 31680, 31360, 47681, 48641, 32448,
        32640, 48961, 32000, 48577, 48257, 31808, 46081, 29888, 30080, 46401,
        30464, 47041, 46721, 30272, 29184, 45761, 45953, 29504, 45313, 29120,
        28800, 45121, 20480, 37057, 37249, 20800, 37633, 21440, 21120, 37441,
        38401, 22208, 22400, 38721, 21760, 38337, 38017, 21568, 39937, 23744,
        23936, 40257, 24320, 40897, 40577, 24128, 23040, 39617, 39809, 23360,
        39169, 22976, 22656, 38977, 34817, 18624, 18816, 35137, 19200, 35777,
        35457, 19008, 19968, 36545, 36737, 20288, 36097, 19904, 19584, 35905,
        17408, 33985, 34177, 17728, 34561, 18368, 18048, 34369, 33281, 17088,
        17280, 33601, 16640, 33217, 32897, 16448
    };

    private PendingRequest pendingRequest;

    /// <summary>
    /// Listening window in milliseconds after an ACK, and part of Exchange's overall budget.
    /// SetReplyTimeout overwrites it.
    /// </summary>
    protected int responseTimeoutMs = 500;

    /// <summary>
    /// Listening window in milliseconds for each attempt until an ACK has been seen.
    /// </summary>
    protected int retryIntervalMs = 100;

    /// <summary>
    /// Exchange runs attempts 0 through maxRetries, so the default of 5 allows six sends of the
    /// batch.
    /// </summary>
    protected int maxRetries = 5;

    /// <summary>
    /// Age in milliseconds that a partly filled ChunkAssembler must reach before Exchange asks for
    /// its missing chunks.
    /// </summary>
    protected int stallTimeoutMs = 100;

    /// <summary>
    /// Serialises Open, Close, IsOpened and SendAndReceivePackets, so only one exchange uses the
    /// socket at a time.
    /// </summary>
    protected readonly object syncLock = new object();

    public EcuUdpConnection(bool lightWeight)
    {
        // The flag only selects the ConnectionKind that GetCommType reports.
        if (lightWeight)
        {
            this.SetConnectionType(ConnectionKind.UdpLightweight);
            return;
        }
        this.SetConnectionType(ConnectionKind.UdpStandard);
    }

    public override string GetCommPartnerInfo()
    {
        return this.connectionName;
    }

    public void SetConnectionName(string text)
    {
        this.connectionName = text;
    }

    public override ConnectionKind GetCommType()
    {
        return this.connectionType;
    }

    private void SetConnectionType(ConnectionKind value)
    {
        this.connectionType = value;
    }

    public long GetTotalSent()
    {
        return this.sentPackets;
    }

    private void SetTotalSent(long value)
    {
        this.sentPackets = value;
    }

    /// <summary>
    /// Returns receivedPackets, the count of received datagrams, not a retry count.
    /// </summary>
    public long GetRetryCount()
    {
        return this.receivedPackets;
    }

    private void SetRetryCount(long value)
    {
        this.receivedPackets = value;
    }

    public long GetTimeoutCount()
    {
        return this.requestCount;
    }

    private void SetTimeoutCount(long value)
    {
        this.requestCount = value;
    }

    public long GetErrorCount()
    {
        return this.completedResponses;
    }

    private void SetErrorCount(long value)
    {
        this.completedResponses = value;
    }

    public long GetResponseCount()
    {
        return this.resentBatches;
    }

    private void SetResponseCount(long value)
    {
        this.resentBatches = value;
    }

    public long GetCheckErrorCount()
    {
        return this.crcErrors;
    }

    private void SetCheckErrorCount(long value)
    {
        this.crcErrors = value;
    }

    public long GetResendCount()
    {
        return this.missingChunkRequests;
    }

    private void SetResendCount(long value)
    {
        this.missingChunkRequests = value;
    }

    public long GetReceivedCount()
    {
        return this.nakPackets;
    }

    private void SetReceivedCount(long value)
    {
        this.nakPackets = value;
    }

    public long GetChunkErrorCount()
    {
        return this.ackPackets;
    }

    private void SetChunkErrorCount(long value)
    {
        this.ackPackets = value;
    }

    /// <summary>
    /// Zählt alle UDP-Transport-Statistiken auf Null zurück. Sollte bei jedem
    /// Verbindungsaufbau aufgerufen werden, sodass Statistiken pro Session gelten.
    /// </summary>
    public void ResetCounters()
    {
        // Sets every one of the nine counter fields to zero, each through its private setter.
        this.SetErrorCount(0L);
        this.SetTimeoutCount(0L);
        this.SetRetryCount(0L);
        this.SetTotalSent(0L);
        this.SetChunkErrorCount(0L);
        this.SetReceivedCount(0L);
        this.SetResendCount(0L);
        this.SetCheckErrorCount(0L);
        this.SetResponseCount(0L);
    }

    /// <summary>
    /// Table-driven 16-bit CRC that starts at 65535 and shifts right by 8 per byte. Bytes at
    /// offsets 6 and 7 from start are fed in as zero, so a packet's stored CRC does not feed into
    /// its own value. Callers always pass start 0, which lines those offsets up with the header's
    /// CRC field.
    /// </summary>
    private ushort ComputeCrc(byte[] data, int start, int length)
    {
        ushort crc = 65535;
        for (int i = 0; i < length; i++)
        {
            byte b = data[start + i];
            if (i == 6 || i == 7)
            {
                b = 0;
            }
            crc = (ushort)(crc >> 8 ^ crcTable[(crc ^ b) & 0xFF]);
        }
        return crc;
    }

    /// <summary>
    /// CRC über das gesamte Paket prüfen — die CRC-Bytes am Ende des Headers
    /// sind zum Berechnen auf 0 zu setzen, um Selbst-Referenz zu vermeiden.
    /// </summary>
    private bool VerifyCrc(byte[] data, int length)
    {
        // Anything shorter than the header cannot hold a CRC and is rejected.
        if (length < 8)
        {
            return false;
        }
        ushort computed = this.ComputeCrc(data, 0, length);
        // Reads the CRC field at header offset 6. ComputeCrc masks those same two bytes, so the
        // stored value can be compared directly.
        ushort stored = BitConverter.ToUInt16(data, 6);
        return computed == stored;
    }

    private void ApplyCrc(byte[] packetData, int totalPacketSize)
    {
        // Clears the CRC field before computing, then stores the result little-endian in bytes 6
        // and 7, matching PacketHeader.WriteTo.
        packetData[6] = 0;
        packetData[7] = 0;
        ushort crc = this.ComputeCrc(packetData, 0, totalPacketSize);
        packetData[6] = (byte)crc;
        packetData[7] = (byte)(crc >> 8);
    }

    /// <summary>
    /// Builds one datagram: an 8-byte header with a zero CRC, then payloadLength bytes copied from
    /// payload at payloadOffset, and finally ApplyCrc. A zero payloadLength gives a header-only
    /// packet.
    /// </summary>
    private byte[] BuildPacket(byte messageType, byte flags, ushort messageId, byte fragmentIndex, byte fragmentCount, byte[] payload, int payloadOffset, int payloadLength)
    {
        int totalLength = 8 + payloadLength;
        byte[] packet = new byte[totalLength];
        var header = new PacketHeader
        {
            Type = messageType,
            Flags = flags,
            SessionId = messageId,
            ChunkIndex = fragmentIndex,
            ChunkCount = fragmentCount,
            Crc = 0
        };
        header.WriteTo(packet, 0);
        if (payloadLength > 0)
        {
            Array.Copy(payload, payloadOffset, packet, 8, payloadLength);
        }
        this.ApplyCrc(packet, totalLength);
        return packet;
    }

    /// <summary>
    /// Builds a 12-byte type-4 packet with flags 2 and one chunk, carrying the 32-bit mask of
    /// missing chunk indexes little-endian after the header. It is the same layout that
    /// ReceiveResponse reads from incoming NAKs.
    /// </summary>
    private byte[] BuildMissingChunkRequest(ushort messageId, uint missingMask)
    {
        byte[] packet = new byte[12];
        var header = new PacketHeader
        {
            Type = 4,
            Flags = 2,
            SessionId = messageId,
            ChunkIndex = 0,
            ChunkCount = 1,
            Crc = 0
        };
        header.WriteTo(packet, 0);
        packet[8] = (byte)missingMask;
        packet[9] = (byte)(missingMask >> 8);
        packet[10] = (byte)(missingMask >> 16);
        packet[11] = (byte)(missingMask >> 24);
        this.ApplyCrc(packet, packet.Length);
        return packet;
    }

    /// <summary>
    /// Returns false on a SocketException, and Exchange treats that as a write failure when sending
    /// a batch. Other exception types propagate to SendAndReceivePackets.
    /// </summary>
    private bool SendPacket(byte[] data)
    {
        try
        {
            this.udpClient.Send(data, data.Length);
            this.SetTotalSent(this.GetTotalSent() + 1);
            return true;
        }
        catch (SocketException)
        {
            return false;
        }
    }

    // Empfängt das nächste datagram mit Timeout in ms. Liefert null beim
    // Timeout oder Fehler.
    private byte[] ReceivePacket(int timeoutMs)
    {
        try
        {
            // The timeout is set per call, because Exchange passes a different remaining time on
            // each receive.
            this.udpClient.Client.ReceiveTimeout = timeoutMs;
            IPEndPoint remoteEP = null;
            byte[] result = this.udpClient.Receive(ref remoteEP);
            // Counts received datagrams in the receivedPackets field.
            this.SetRetryCount(this.GetRetryCount() + 1);
            return result;
        }
        catch (SocketException ex) when (ex.SocketErrorCode == SocketError.TimedOut)
        {
            return null;
        }
        catch (SocketException)
        {
            return null;
        }
    }

    // Fragmentiert payload in 1392-Byte-Stücke und baut pro Fragment ein Paket.
    private List<byte[]> BuildPackets(byte[] data, int dataLength, ushort messageId)
    {
        List<byte[]> result = new List<byte[]>();
        // Ceiling division. For example, 3000 bytes gives (3000 + 1391) / 1392 = 3 chunks of 1392,
        // 1392 and 216 bytes, and 1392 bytes gives exactly 1 chunk.
        int chunkCount = (dataLength + 1392 - 1) / 1392;
        // An empty request still produces one header-only packet, so the ECU receives something it
        // can answer.
        if (chunkCount == 0)
        {
            chunkCount = 1;
        }
        int offset = 0;
        for (int i = 0; i < chunkCount; i++)
        {
            int chunkLength = Math.Min(1392, dataLength - offset);
            byte flags = 0;
            // Bit 1 marks a multi-chunk message and bit 2 marks the last chunk. In the 3-chunk
            // example the flags are 1, 1 and 3, while a single chunk gets only 2.
            if (chunkCount > 1)
            {
                flags |= 1;
            }
            if (i == chunkCount - 1)
            {
                flags |= 2;
            }
            // Type 1 is the outgoing data type. Chunk index and count are stored as bytes, which
            // holds because SendAndReceivePackets caps requests at 5000 bytes, or 4 chunks.
            byte[] packet = this.BuildPacket(1, flags, messageId, (byte)i, (byte)chunkCount, data, offset, chunkLength);
            result.Add(packet);
            offset += chunkLength;
        }
        return result;
    }

    /// <summary>
    /// Sends the packets in order and stops at the first one the socket refuses.
    /// </summary>
    private bool SendAll(List<byte[]> packets)
    {
        foreach (byte[] packet in packets)
        {
            if (!this.SendPacket(packet))
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Bit i of the mask selects packets[i]. For example, mask 0b010 resends only the second chunk,
    /// and bits past the packet count or past bit 31 are never examined.
    /// </summary>
    private bool ResendChunks(List<byte[]> packets, uint fragmentNak)
    {
        for (int i = 0; i < packets.Count && i < 32; i++)
        {
            if (((int)fragmentNak & 1 << i) != 0 && !this.SendPacket(packets[i]))
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Wartet bis zu <paramref name="timeoutMs"/> auf das nächste UDP-Paket und parst
    /// es anhand von messageId/messageType.
    /// </summary>
    private ReceiveOutcome ReceiveResponse(int timeoutMs, ushort messageId, ReadContext context)
    {
        // A null result means the receive timed out or hit another socket error, and both cases
        // become Pending so that Exchange keeps waiting in its window.
        byte[] packet = this.ReceivePacket(timeoutMs);
        if (packet == null)
        {
            return ReceiveOutcome.Pending;
        }
        if (packet.Length < 8)
        {
            return ReceiveOutcome.Ignored;
        }
        if (!this.VerifyCrc(packet, packet.Length))
        {
            this.SetCheckErrorCount(this.GetCheckErrorCount() + 1);
            return ReceiveOutcome.CrcError;
        }

        PacketHeader header = PacketHeader.Parse(packet, 0);
        // Packets for other message ids, such as late replies to an earlier request, are dropped
        // without ending the wait.
        if (header.SessionId != messageId)
        {
            return ReceiveOutcome.Ignored;
        }
        switch (header.Type)
        {
            // Type 3 is an acknowledgement. It switches Exchange to the longer responseTimeoutMs
            // window.
            case 3:
                this.SetChunkErrorCount(this.GetChunkErrorCount() + 1);
                return ReceiveOutcome.Ack;
            // Type 4 is a NAK. A packet shorter than 12 bytes leaves the mask from any earlier NAK
            // in the context unchanged.
            case 4:
                this.SetReceivedCount(this.GetReceivedCount() + 1);
                if (packet.Length >= 12)
                {
                    // FragmentNak (uint32 LE nach dem 8-Byte-Header)
                    context.missingChunkMask = BitConverter.ToUInt32(packet, 8);
                }

                return ReceiveOutcome.Nak;
            // Type 2 carries reply data.
            case 2:
                return this.ProcessDataResponse(header, packet, context);
            default:
                return ReceiveOutcome.Ignored;
        }
    }

    /// <summary>
    /// Turns a data packet into either a finished reply in context.data or a further chunk in the
    /// assembler. It returns Complete, Pending or Ignored.
    /// </summary>
    private ReceiveOutcome ProcessDataResponse(PacketHeader header, byte[] packet, ReadContext context)
    {
        int payloadLength = packet.Length - 8;
        int payloadOffset = 8;
        // Either a clear multi-part bit or a chunk count of 1 takes the whole payload as the
        // reply, without any assembly.
        if (!header.IsMultiPart() || header.ChunkCount == 1)
        {
            context.data = new byte[payloadLength];
            Array.Copy(packet, payloadOffset, context.data, 0, payloadLength);
            context.dataLength = payloadLength;
            this.SetErrorCount(this.GetErrorCount() + 1);
            return ReceiveOutcome.Complete;
        }

        // The limits match ChunkAssembler: 8 length slots, a 32-bit mask, and chunk slots 1392
        // bytes apart.
        if (header.ChunkCount > 8 || header.ChunkIndex >= 8 || payloadLength > 1392)
        {
            return ReceiveOutcome.Ignored;
        }

        // ReceiveResponse has already matched SessionId against the current message, so this in
        // practice creates one assembler per attempt. Exchange clears the assembler when an
        // attempt fails.
        if (context.assembler == null || context.assembler.MessageId != header.SessionId)
        {
            context.assembler = new ChunkAssembler(header.SessionId, header.ChunkCount);
        }

        // A chunk index outside the count this assembler was created with is dropped. A ChunkCount
        // of 0 therefore makes every chunk fail this check.
        if (header.ChunkIndex >= context.assembler.ExpectedCount)
        {
            return ReceiveOutcome.Ignored;
        }

        // Keeps the copy inside the 5000-byte buffer. For example, index 3 starts at 4176, so its
        // payload may be at most 824 bytes.
        if (header.ChunkIndex * 1392 + payloadLength > context.assembler.buffer.Length)
        {
            return ReceiveOutcome.Ignored;
        }

        context.assembler.AddChunk(header.ChunkIndex, packet, payloadOffset, payloadLength);
        // Completion counts distinct chunks, because AddChunk ignores a chunk it has already
        // received.
        if (context.assembler.IsComplete())
        {
            // The length is derived by treating all but the last chunk as full, so three chunks
            // with 216 bytes in the last give 2 * 1392 + 216 = 3000.
            int assembledLength = context.assembler.GetTotalLength();
            context.data = new byte[assembledLength];
            Array.Copy(context.assembler.buffer, 0, context.data, 0, assembledLength);
            context.dataLength = assembledLength;
            this.SetErrorCount(this.GetErrorCount() + 1);
            return ReceiveOutcome.Complete;
        }

        return ReceiveOutcome.Pending;
    }

    /// <summary>
    /// Runs one request/reply exchange and returns the reply through the out parameters only when
    /// the result is OK. All the state of the exchange lives in locals and in a ReadContext.
    /// </summary>
    private ECUComResult Exchange(byte[] txData, int txLength, out byte[] rxData, out int rxLength)
    {
        rxData = null;
        rxLength = 0;
        ushort messageId = this.nextMessageId++;
        this.SetTimeoutCount(this.GetTimeoutCount() + 1);
        List<byte[]> packets = this.BuildPackets(txData, txLength, messageId);
        PendingRequest request = new PendingRequest(messageId);
        request.ChunkTotal = (byte)packets.Count;
        request.Chunks = packets;
        this.pendingRequest = request;
        ReadContext context = new ReadContext();
        Stopwatch stopwatch = Stopwatch.StartNew();
        int attempt = 0;
        bool useRetryWindow = false;
        bool done = false;
        while (attempt <= this.maxRetries && !done)
        {
            // The overall budget is checked only at the start of each attempt. With the defaults
            // it is 500 + 5 * 100 = 1000 ms, so a window already in progress can run past it.
            if (stopwatch.ElapsedMilliseconds > this.responseTimeoutMs + this.maxRetries * this.retryIntervalMs)
            {
                return ECUComResult.ERROR_TIMEOUT;
            }

            if (!this.SendAll(packets))
            {
                return ECUComResult.ERROR_WRITE_DATAERROR;
            }

            Stopwatch batchTimer = Stopwatch.StartNew();
            // Before any ACK each attempt listens for retryIntervalMs (100 ms by default). Once an
            // ACK has arrived, every later attempt listens for responseTimeoutMs.
            int window = useRetryWindow ? this.responseTimeoutMs : this.retryIntervalMs;
            while (batchTimer.ElapsedMilliseconds < window && !done)
            {
                // Never passes less than 1 ms, because a socket ReceiveTimeout of 0 would block
                // with no limit.
                int remaining = Math.Max(1, window - (int)batchTimer.ElapsedMilliseconds);
                switch (this.ReceiveResponse(remaining, messageId, context))
                {
                    case ReceiveOutcome.Complete:
                        done = true;
                        break;
                    // An ACK restarts the current window at full length, so a reply that is slow
                    // but acknowledged is not cut off by the short window.
                    case ReceiveOutcome.Ack:
                        useRetryWindow = true;
                        batchTimer.Restart();
                        window = this.responseTimeoutMs;
                        break;
                    case ReceiveOutcome.Nak:
                        if (context.missingChunkMask != 0u)
                        {
                            // Resends only the chunks the ECU asked for, without starting a new
                            // attempt.
                            this.ResendChunks(packets, context.missingChunkMask);
                            this.SetResponseCount(this.GetResponseCount() + 1);
                        }

                        break;
                    case ReceiveOutcome.Pending:
                        // A Pending outcome after a chunk arrives also lands here. A request is
                        // sent only once the partial reply has been idle for longer than
                        // stallTimeoutMs since the assembler was created or since the last
                        // request.
                        if (context.assembler != null && !context.assembler.IsComplete() && context.assembler.ageTimer.ElapsedMilliseconds > this.stallTimeoutMs)
                        {
                            uint missing = context.assembler.GetMissingMask();
                            if (missing != 0u)
                            {
                                byte[] data = this.BuildMissingChunkRequest(messageId, missing);
                                this.SendPacket(data);
                                this.SetResendCount(this.GetResendCount() + 1);
                                // Restarting the age timer spaces repeated requests at least
                                // stallTimeoutMs apart.
                                context.assembler.ageTimer.Restart();
                            }
                        }

                        break;
                    case ReceiveOutcome.CrcError:
                        break;
                    case ReceiveOutcome.Ignored:
                        break;
                }
            }

            // A failed attempt drops the partial reply, so the next full resend is reassembled
            // from scratch.
            if (!done)
            {
                attempt++;
                this.SetResponseCount(this.GetResponseCount() + 1);
                context.assembler = null;
            }
        }

        if (!done)
        {
            return ECUComResult.ERROR_TIMEOUT;
        }

        rxData = context.data;
        rxLength = context.dataLength;
        return ECUComResult.OK;
    }

    /// <summary>
    /// Joins the target's network first, then opens the socket under syncLock. Any socket left from
    /// an earlier Open is released before the new one is made.
    /// </summary>
    public override ECUComResult Open(ItemDescriptor target)
    {
        DetailedLogEntry entry;
        ECUComResult result = this.ValidateTarget(target, out entry);
        if (result != ECUComResult.OK)
        {
            return result;
        }

        lock (this.syncLock)
        {
            try
            {
                this.ReleaseSocket();
                // Port 11000 is fixed, and the address text comes from StringLookup.
                this.remoteEndPoint = new IPEndPoint(IPAddress.Parse(StringLookup.GetString(-766085141)), 11000);
                this.udpClient = new UdpClient();
                // Sets 64 KiB socket buffers on both the receive and send sides.
                this.udpClient.Client.ReceiveBufferSize = 65536;
                this.udpClient.Client.SendBufferSize = 65536;
                this.udpClient.Connect(this.remoteEndPoint);
                this.isOpen = true;
                // Message ids restart at 0 for each session.
                this.nextMessageId = 0;
                this.ResetCounters();
                main.Main.UpdateConnectionStatusMessage.ShowStatusMessage(string.Format(StringLookup.GetString(-766085123), StringLookup.GetString(-766085141), 11000));
                return ECUComResult.OK;
            }
            catch (SocketException ex)
            {
                // Each failure path releases the half-built socket, so IsOpened reports false
                // afterwards.
                this.ReleaseSocket();
                main.Main.UpdateConnectionStatusMessage.ShowStatusMessage(string.Format(StringLookup.GetString(-766085220), ex.SocketErrorCode));
                return ECUComResult.ERROR_CONNECT_NOTARGET;
            }
            catch (Exception ex)
            {
                this.ReleaseSocket();
                main.Main.UpdateConnectionStatusMessage.ShowStatusMessage(StringLookup.GetString(-766085192) + ex.Message);
                return ECUComResult.ERROR_CONNECT_DRIVERERROR;
            }
        }
    }

    public override ECUComResult Close()
    {
        lock (this.syncLock)
        {
            this.ReleaseSocket();
            return ECUComResult.OK;
        }
    }

    /// <summary>
    /// Callers hold syncLock. Errors from closing the client are swallowed so the fields are always
    /// cleared.
    /// </summary>
    private void ReleaseSocket()
    {
        this.isOpen = false;
        if (this.udpClient != null)
        {
            try
            {
                this.udpClient.Close();
                this.udpClient.Dispose();
            }
            catch
            {
            }

            this.udpClient = null;
        }

        this.pendingRequest = null;
    }

    public override bool IsOpened()
    {
        lock (this.syncLock)
        {
            if (!this.isOpen)
            {
                return false;
            }

            // Open requires both the isOpen flag and a live client.
            return this.udpClient != null;
        }
    }

    public override ECUComResult SetReplyTimeout(uint value)
    {
        // Not taken under syncLock. Values above int.MaxValue turn negative in the cast.
        this.responseTimeoutMs = (int)value;
        return ECUComResult.OK;
    }

    /// <summary>
    /// Checks the buffers and length, runs Exchange under syncLock, and copies at most rxMaxLength
    /// reply bytes into rxData. rxLength is set to 0 first, so it stays 0 on every error.
    /// </summary>
    public override ECUComResult SendAndReceivePackets(byte[] txData, uint txLength, byte[] rxData, uint rxMaxLength, ref uint rxLength)
    {
        rxLength = 0u;
        if (txData == null || txLength == 0)
        {
            return ECUComResult.ERROR_INVALIDCOMMAND;
        }

        if (rxData == null || rxMaxLength == 0)
        {
            return ECUComResult.ERROR_INVALIDCOMMAND;
        }

        // Rejects requests over 5000 bytes, which keeps the outgoing batch at 4 chunks or fewer.
        if (txLength > 5000)
        {
            return ECUComResult.ERROR_INVALIDCOMMAND;
        }

        ECUComResult result;
        lock (this.syncLock)
        {
            if (!this.isOpen || this.udpClient == null)
            {
                result = ECUComResult.ERROR_PORTNOTOPEN;
            }
            else
            {
                try
                {
                    byte[] reply;
                    int replyLength;
                    ECUComResult exchangeResult = this.Exchange(txData, (int)txLength, out reply, out replyLength);
                    if (exchangeResult != ECUComResult.OK)
                    {
                        result = exchangeResult;
                    }
                    else
                    {
                        // A reply longer than rxMaxLength is truncated, and rxLength reports the
                        // bytes actually copied.
                        int copyLength = Math.Min(replyLength, (int)rxMaxLength);
                        Array.Copy(reply, 0, rxData, 0, copyLength);
                        rxLength = (uint)copyLength;
                        result = ECUComResult.OK;
                    }
                }
                catch (SocketException ex) when (ex.SocketErrorCode == SocketError.TimedOut)
                {
                    result = ECUComResult.ERROR_TIMEOUT;
                }
                catch (SocketException)
                {
                    result = ECUComResult.ERROR_READ_ERROR;
                }
                catch (ObjectDisposedException)
                {
                    result = ECUComResult.ERROR_PORTNOTOPEN;
                }
                catch (Exception)
                {
                    result = ECUComResult.ERROR_READ_ERROR;
                }
            }
        }
        return result;
    }

    public string GetStatusText()
    {
        // Joins two StringLookup format strings, filling them with the counters through their
        // public getters.
        return string.Format(StringLookup.GetString(-766085051), this.GetTotalSent(), this.GetTimeoutCount(), this.GetResponseCount(), this.GetResendCount())
            + string.Format(StringLookup.GetString(-766085105), this.GetRetryCount(), this.GetErrorCount(), this.GetChunkErrorCount(), this.GetReceivedCount(), this.GetCheckErrorCount());
    }

    /// <summary>
    /// Lists available networks as connection targets, deduplicated by network id and reported one
    /// by one through progress as they are found.
    /// </summary>
    public static async Task<List<ItemDescriptor>> ScanNetworksAsync(IProgress<ItemDescriptor> progress, CancellationToken cancellationToken)
    {
        List<ItemDescriptor> results = new List<ItemDescriptor>();
        HashSet<string> seen = new HashSet<string>();
        try
        {
            // Asks the Wi-Fi stack for a fresh scan, limited to 5 seconds.
            await NativeWifi.ScanNetworksAsync(ScanMode.All, null, null, TimeSpan.FromSeconds(5.0), cancellationToken);
        }
        catch (OperationCanceledException)
        {
            // Cancellation during the scan returns the empty list, while cancellation in the loop
            // below throws instead.
            return results;
        }
        catch (UnauthorizedAccessException)
        {
            throw;
        }
        catch (Exception ex)
        {
            // Other scan failures are logged, and the list is still built from whatever
            // FindNetworks returns.
            Console.WriteLine(StringLookup.GetString(-766085357) + ex.Message);
        }

        Stopwatch stopwatch = Stopwatch.StartNew();
        List<ConnectionWaiter.NetworkInfo> networks = ConnectionWaiter.FindNetworks(StringLookup.GetString(-766003793), true);
        stopwatch.Stop();
        Console.WriteLine(string.Format(StringLookup.GetString(-766085338), stopwatch.ElapsedMilliseconds));
        foreach (ConnectionWaiter.NetworkInfo network in networks)
        {
            cancellationToken.ThrowIfCancellationRequested();
            // Skips networks already seen by id, networks that are not available, and networks
            // with a blank SSID.
            if (!seen.Contains(network.GetId()) && network.IsAvailable() && !string.IsNullOrWhiteSpace(network.GetSsid()))
            {
                seen.Add(network.GetId());
                DetailedLogEntry entry = new DetailedLogEntry(network.GetSsid(), network.GetSignalQuality(), network.GetSecurity());
                results.Add(entry);
                progress?.Report(entry);
            }
        }
        return results;
    }

    /// <summary>
    /// Accepts only a DetailedLogEntry and tries to connect to its network. It returns OK only when
    /// the connector's result is enabled and was neither not found nor cancelled.
    /// </summary>
    protected ECUComResult ValidateTarget(ItemDescriptor target, out DetailedLogEntry entry)
    {
        entry = null;
        DetailedLogEntry network = target as DetailedLogEntry;
        if (network == null)
        {
            return ECUComResult.ERROR_CONNECT_NOTARGET;
        }

        entry = network;
        WifiConnector connector = new WifiConnector();
        OptionEntry response = connector.ConnectToNetwork(network.GetNetworkName());
        if (response.GetKind() == ParameterKind.NotFound)
        {
            return ECUComResult.ERROR_CONNECT_NOTARGET;
        }

        // The connector's description is shown for every outcome except not found, including
        // cancellation.
        main.Main.UpdateConnectionStatusMessage.ShowStatusMessage(StringLookup.GetString(-766084927) + response.GetDescription());
        if (response.GetKind() == ParameterKind.UserCanceled)
        {
            return ECUComResult.ERROR_USERCANCELED;
        }

        if (!response.IsEnabled())
        {
            return ECUComResult.ERROR_CONNECT_NOTARGET;
        }

        return ECUComResult.OK;
    }

    private enum ReceiveOutcome
    {
        Complete,
        Ack,
        Nak,
        Pending,
        CrcError,
        Ignored
    }

    /// <summary>
    /// Eight-byte header laid out as type (0), flags (1), session id (2-3), chunk index (4), chunk
    /// count (5) and CRC (6-7). Both 16-bit fields are written little-endian.
    /// </summary>
    private struct PacketHeader
    {
        public byte Type;

        public byte Flags;

        public ushort SessionId;

        public byte ChunkIndex;

        public byte ChunkCount;

        public ushort Crc;

        public static PacketHeader Parse(byte[] data, int offset)
        {
            PacketHeader header = default(PacketHeader);
            header.Type = data[offset];
            header.Flags = data[offset + 1];
            header.SessionId = BitConverter.ToUInt16(data, offset + 2);
            header.ChunkIndex = data[offset + 4];
            header.ChunkCount = data[offset + 5];
            header.Crc = BitConverter.ToUInt16(data, offset + 6);
            return header;
        }

        public void WriteTo(byte[] data, int offset)
        {
            data[offset] = this.Type;
            data[offset + 1] = this.Flags;
            data[offset + 2] = (byte)this.SessionId;
            data[offset + 3] = (byte)(this.SessionId >> 8);
            data[offset + 4] = this.ChunkIndex;
            data[offset + 5] = this.ChunkCount;
            data[offset + 6] = (byte)this.Crc;
            data[offset + 7] = (byte)(this.Crc >> 8);
        }

        /// <summary>
        /// Flag bit 1 marks a multi-chunk message.
        /// </summary>
        public bool IsMultiPart()
        {
            return (this.Flags & 1) != 0;
        }

        /// <summary>
        /// Flag bit 2 marks the last chunk.
        /// </summary>
        public bool IsLastChunk()
        {
            return (this.Flags & 2) != 0;
        }

        /// <summary>
        /// Flag bit 4 marks a retransmitted chunk.
        /// </summary>
        public bool IsRetransmit()
        {
            return (this.Flags & 4) != 0;
        }
    }

    /// <summary>
    /// Holds the message id and built packets of the exchange in progress. Exchange stores a new
    /// one per call and ReleaseSocket clears it.
    /// </summary>
    private sealed class PendingRequest
    {
        public ushort RequestId;

        public byte ChunkTotal;

        public List<byte[]> Chunks;

        public PendingRequest(ushort requestId)
        {
            this.RequestId = requestId;
            this.Chunks = new List<byte[]>();
        }
    }

    /// <summary>
    /// Gathers the chunks of one multi-chunk reply into a 5000-byte buffer, with chunk i placed at
    /// i * 1392. A 32-bit mask records which indexes have arrived.
    /// </summary>
    private sealed class ChunkAssembler
    {
        public ushort MessageId;

        public byte ExpectedCount;

        public uint receivedMask;

        public int receivedCount;

        public byte[] buffer;

        public int[] chunkLengths;

        /// <summary>
        /// Started at creation and restarted by Exchange after each missing-chunk request, so it
        /// measures how long the reply has been idle.
        /// </summary>
        public Stopwatch ageTimer;

        public ChunkAssembler(ushort messageId, byte expectedCount)
        {
            this.MessageId = messageId;
            this.ExpectedCount = expectedCount;
            this.receivedMask = 0u;
            this.receivedCount = 0;
            this.buffer = new byte[5000];
            this.chunkLengths = new int[8];
            this.ageTimer = Stopwatch.StartNew();
        }

        public bool IsChunkReceived(int index)
        {
            return ((int)this.receivedMask & 1 << index) != 0;
        }

        /// <summary>
        /// Duplicates return early, so a resent chunk is neither copied again nor counted twice.
        /// </summary>
        public void AddChunk(int index, byte[] data, int offset, int length)
        {
            if (this.IsChunkReceived(index))
            {
                return;
            }
            int position = index * 1392;
            Array.Copy(data, offset, this.buffer, position, length);
            this.chunkLengths[index] = length;
            this.receivedMask |= 1u << index;
            this.receivedCount++;
        }

        public bool IsComplete()
        {
            return this.receivedCount == this.ExpectedCount;
        }

        public uint GetMissingMask()
        {
            // Bits for all expected indexes minus the received ones. For example, 3 expected with
            // 0b101 received gives 0b111 & ~0b101 = 0b010, meaning chunk 1 is missing.
            return (uint)(((1 << this.ExpectedCount) - 1) & ~(int)this.receivedMask);
        }

        public int GetTotalLength()
        {
            int total = 0;
            for (int i = 0; i < this.ExpectedCount - 1; i++)
            {
                total += 1392;
            }
            total += this.chunkLengths[this.ExpectedCount - 1];
            return total;
        }
    }

    /// <summary>
    /// Per-exchange state that persists across ReceiveResponse calls: the assembler, the finished
    /// reply, and the last NAK mask.
    /// </summary>
    private sealed class ReadContext
    {
        public ChunkAssembler assembler;

        public byte[] data;

        public int dataLength;

        public uint missingChunkMask;
    }
}
