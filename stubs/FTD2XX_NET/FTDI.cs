// Stands in for FTD2XX_NET (FTDI's managed wrapper of the ftd2xx driver): the FTDI class with the
// members this program calls. There is no USB chip here; the "device" is a TCP connection to the
// ECU stand-in on the loopback interface.
//
// Settings (environment variables, read at each enumeration/open):
//   ECU_STANDIN_PORT    TCP port on 127.0.0.1 where the ECU stand-in listens. Not set, not a
//                       number, or nobody listening: the device list is empty.
//   ECU_STANDIN_SERIAL  serial number the one device reports (default "MEFTDP-V1"); callers pick
//                       their device by serial-number prefix, so this must start with theirs.
//
// Enumeration (GetNumberOfDevices, GetDeviceList) makes a short connect-and-close to the port to
// see whether anybody listens. OpenBySerialNumber opens the connection the bytes go over:
// Write sends them, Read waits for them up to the read timeout, Purge(RX) drops what has arrived
// and not been read, Close ends the connection. Baud rate, frame and latency have no meaning on
// TCP and are accepted as they are.
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace FTD2XX_NET
{
    public class FTDI
    {
        public enum FT_STATUS
        {
            FT_OK = 0,
            FT_DEVICE_NOT_FOUND = 2,
            FT_DEVICE_NOT_OPENED = 3,
            FT_IO_ERROR = 4,
        }

        public class FT_DATA_BITS
        {
            public const byte FT_BITS_8 = 8;
        }

        public class FT_STOP_BITS
        {
            public const byte FT_STOP_BITS_1 = 0;
        }

        public class FT_PARITY
        {
            public const byte FT_PARITY_NONE = 0;
        }

        public class FT_PURGE
        {
            public const byte FT_PURGE_RX = 1;
            public const byte FT_PURGE_TX = 2;
        }

        public class FT_DEVICE_INFO_NODE
        {
            public string SerialNumber;
        }

        private const string PortVariable = "ECU_STANDIN_PORT";
        private const string SerialVariable = "ECU_STANDIN_SERIAL";
        private const int ProbeTimeoutMs = 250;

        private Socket socket;
        private uint readTimeoutMs = 300;

        public bool IsOpen
        {
            get { return socket != null; }
        }

        /// <summary>Loopback endpoint from the setting, or null when it is not set or not a port.</summary>
        private static IPEndPoint ConfiguredEndPoint()
        {
            int port;
            string text = Environment.GetEnvironmentVariable(PortVariable);
            if (!int.TryParse(text, out port) || port <= 0 || port > 65535)
                return null;
            return new IPEndPoint(IPAddress.Loopback, port);
        }

        private static string ConfiguredSerialNumber()
        {
            string serial = Environment.GetEnvironmentVariable(SerialVariable);
            return string.IsNullOrEmpty(serial) ? "MEFTDP-V1" : serial;
        }

        private static Socket Connect(IPEndPoint endPoint)
        {
            Socket candidate = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            try
            {
                IAsyncResult pending = candidate.BeginConnect(endPoint, null, null);
                if (!pending.AsyncWaitHandle.WaitOne(ProbeTimeoutMs))
                {
                    candidate.Close();
                    return null;
                }
                candidate.EndConnect(pending);
                candidate.NoDelay = true;
                return candidate;
            }
            catch (SocketException)
            {
                candidate.Close();
                return null;
            }
        }

        /// <summary>One device when this handle is open or the stand-in answers, else none.</summary>
        private uint CountDevices()
        {
            if (socket != null)
                return 1;
            IPEndPoint endPoint = ConfiguredEndPoint();
            if (endPoint == null)
                return 0;
            Socket probe = Connect(endPoint);
            if (probe == null)
                return 0;
            probe.Close();
            return 1;
        }

        public FT_STATUS GetNumberOfDevices(ref uint devcount)
        {
            devcount = CountDevices();
            return FT_STATUS.FT_OK;
        }

        public FT_STATUS GetDeviceList(FT_DEVICE_INFO_NODE[] devicelist)
        {
            uint count = CountDevices();
            for (int index = 0; index < count && index < devicelist.Length; index++)
                devicelist[index] = new FT_DEVICE_INFO_NODE { SerialNumber = ConfiguredSerialNumber() };
            return FT_STATUS.FT_OK;
        }

        public FT_STATUS OpenBySerialNumber(string serialnumber)
        {
            if (socket != null)
                return FT_STATUS.FT_DEVICE_NOT_OPENED;
            IPEndPoint endPoint = ConfiguredEndPoint();
            if (endPoint == null || serialnumber != ConfiguredSerialNumber())
                return FT_STATUS.FT_DEVICE_NOT_FOUND;
            socket = Connect(endPoint);
            return socket == null ? FT_STATUS.FT_DEVICE_NOT_FOUND : FT_STATUS.FT_OK;
        }

        public FT_STATUS Close()
        {
            if (socket == null)
                return FT_STATUS.FT_DEVICE_NOT_OPENED;
            socket.Close();
            socket = null;
            return FT_STATUS.FT_OK;
        }

        public FT_STATUS SetBaudRate(uint BaudRate)
        {
            return socket == null ? FT_STATUS.FT_DEVICE_NOT_OPENED : FT_STATUS.FT_OK;
        }

        public FT_STATUS SetDataCharacteristics(byte DataBits, byte StopBits, byte Parity)
        {
            return socket == null ? FT_STATUS.FT_DEVICE_NOT_OPENED : FT_STATUS.FT_OK;
        }

        public FT_STATUS SetLatency(byte Latency)
        {
            return socket == null ? FT_STATUS.FT_DEVICE_NOT_OPENED : FT_STATUS.FT_OK;
        }

        /// <summary>A timeout of 0 means wait without end, as in the driver.</summary>
        public FT_STATUS SetTimeouts(uint ReadTimeout, uint WriteTimeout)
        {
            if (socket == null)
                return FT_STATUS.FT_DEVICE_NOT_OPENED;
            readTimeoutMs = ReadTimeout;
            socket.SendTimeout = (int)Math.Min(WriteTimeout, int.MaxValue);
            return FT_STATUS.FT_OK;
        }

        public FT_STATUS Purge(uint purgemask)
        {
            if (socket == null)
                return FT_STATUS.FT_DEVICE_NOT_OPENED;
            if ((purgemask & FT_PURGE.FT_PURGE_RX) != 0)
            {
                try
                {
                    byte[] discard = new byte[4096];
                    while (socket.Available > 0)
                        socket.Receive(discard, Math.Min(discard.Length, socket.Available), SocketFlags.None);
                }
                catch (SocketException)
                {
                    return FT_STATUS.FT_IO_ERROR;
                }
            }
            // Writes go out at once, so there is never a transmit queue to drop.
            return FT_STATUS.FT_OK;
        }

        public FT_STATUS Write(byte[] dataBuffer, int numBytesToWrite, ref uint numBytesWritten)
        {
            numBytesWritten = 0;
            if (socket == null)
                return FT_STATUS.FT_DEVICE_NOT_OPENED;
            int count = Math.Min(numBytesToWrite, dataBuffer.Length);
            try
            {
                int sent = 0;
                while (sent < count)
                    sent += socket.Send(dataBuffer, sent, count - sent, SocketFlags.None);
                numBytesWritten = (uint)sent;
                return FT_STATUS.FT_OK;
            }
            catch (SocketException)
            {
                return FT_STATUS.FT_IO_ERROR;
            }
        }

        public FT_STATUS Write(string dataBuffer, int numBytesToWrite, ref uint numBytesWritten)
        {
            return Write(Encoding.ASCII.GetBytes(dataBuffer), numBytesToWrite, ref numBytesWritten);
        }

        /// <summary>
        /// Waits until numBytesToRead bytes came or the read timeout ran out; like the driver, a
        /// timeout is FT_OK with fewer bytes read. A closed connection is FT_IO_ERROR.
        /// </summary>
        public FT_STATUS Read(byte[] dataBuffer, uint numBytesToRead, ref uint numBytesRead)
        {
            numBytesRead = 0;
            if (socket == null)
                return FT_STATUS.FT_DEVICE_NOT_OPENED;
            int count = (int)Math.Min(numBytesToRead, (uint)dataBuffer.Length);
            DateTime deadline = DateTime.UtcNow.AddMilliseconds(readTimeoutMs);
            try
            {
                while (numBytesRead < count)
                {
                    double leftMs = Math.Max(0, (deadline - DateTime.UtcNow).TotalMilliseconds);
                    int waitMicroseconds = readTimeoutMs == 0 ? -1 : (int)Math.Min(leftMs * 1000, int.MaxValue);
                    if (!socket.Poll(waitMicroseconds, SelectMode.SelectRead))
                        break;
                    int received = socket.Receive(dataBuffer, (int)numBytesRead, count - (int)numBytesRead, SocketFlags.None);
                    if (received == 0)
                        return FT_STATUS.FT_IO_ERROR;
                    numBytesRead += (uint)received;
                }
                return FT_STATUS.FT_OK;
            }
            catch (SocketException)
            {
                return FT_STATUS.FT_IO_ERROR;
            }
        }

        public FT_STATUS Read(out string dataBuffer, uint numBytesToRead, ref uint numBytesRead)
        {
            byte[] bytes = new byte[numBytesToRead];
            FT_STATUS status = Read(bytes, numBytesToRead, ref numBytesRead);
            dataBuffer = Encoding.ASCII.GetString(bytes, 0, (int)numBytesRead);
            return status;
        }
    }
}
