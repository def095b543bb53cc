// Stand-in for the ECU device: its link. Listens on 127.0.0.1 (TCP), where the FTDI driver
// replacement (stubs/FTD2XX_NET) connects, and answers the Gen1 frames ECUConnection sends:
//   request  [direction 0 read / 1 write][command][address u16][length u16][CRC32 of the first 6]
//   read     reply 0x80, length bytes of data, CRC32 of the 0x80 and the data; or one refusal byte
//   write    reply 0x80 (or a refusal byte, and no data follows); then the data and its CRC32,
//            reply 0x80 or a refusal byte
// Words are little-endian; the CRC is the STM32 one (StandInCrc). The ECU carries a PDM behind
// command 47. Connections that close at once (the driver's probes) simply end.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace EcuStandIn
{
    public sealed class EcuStandInServer : IDisposable
    {
        private readonly TcpListener listener;
        private readonly StandInDevice ecu;
        private readonly List<TcpClient> clients = new List<TcpClient>();
        private volatile bool stopping;

        public int Port { get; private set; }

        /// <param name="definitionsPath">The settings definitions file the program loads (Data/ECUDefinitions.xml).</param>
        /// <param name="port">TCP port on 127.0.0.1; 0 takes a free one (see Port).</param>
        /// <param name="bootloader">The ECU starts in its bootloader (boot status 1).</param>
        public EcuStandInServer(string definitionsPath, int port, bool bootloader = false)
        {
            StandInDefinitions definitions = StandInDefinitions.Load(definitionsPath);
            ecu = new StandInDevice(definitions, false, 0, 100001);
            if (bootloader)
                ecu.EnterBootloader();
            ecu.Pdm = new StandInDevice(definitions, true, 64, 200001);
            listener = new TcpListener(IPAddress.Loopback, port);
        }

        /// <summary>The PDM goes to its bootloader (boot status 1), as a PDM whose update did not finish.</summary>
        public void EnterPdmBootloader()
        {
            lock (ecu)
                ecu.Pdm.EnterBootloader();
        }

        /// <summary>The accelerator pedal pressed this far (0-100 %), as a person presses it.</summary>
        public void SetPedal(double percent)
        {
            lock (ecu)
                ecu.PedalPercent = percent;
        }

        public void Start()
        {
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            new Thread(AcceptLoop) { IsBackground = true, Name = "ECU stand-in" }.Start();
        }

        public void Stop()
        {
            stopping = true;
            listener.Stop();
            lock (clients)
            {
                foreach (TcpClient client in clients)
                    client.Close();
                clients.Clear();
            }
        }

        public void Dispose()
        {
            Stop();
        }

        private void AcceptLoop()
        {
            while (!stopping)
            {
                TcpClient client;
                try
                {
                    client = listener.AcceptTcpClient();
                }
                catch (SocketException)
                {
                    return;
                }
                catch (ObjectDisposedException)
                {
                    return;
                }
                // Set before Stop can close it: a closed client has no socket left to set.
                client.NoDelay = true;
                lock (clients)
                    clients.Add(client);
                new Thread(() => Serve(client)) { IsBackground = true }.Start();
            }
        }

        private void Serve(TcpClient client)
        {
            StandInDevice.Session session = new StandInDevice.Session();
            byte[] header = new byte[10];
            try
            {
                NetworkStream stream = client.GetStream();
                while (ReadExactly(stream, header) && Answer(stream, session, header))
                {
                }
            }
            catch (IOException)
            {
            }
            catch (ObjectDisposedException)
            {
            }
            catch (InvalidOperationException)
            {
            }
            finally
            {
                lock (clients)
                    clients.Remove(client);
                client.Close();
            }
        }

        /// <summary>Answers one request; false when the link closed in the middle of it.</summary>
        private bool Answer(NetworkStream stream, StandInDevice.Session session, byte[] header)
        {
            if (StandInCrc.Compute(header, 0, 6) != BitConverter.ToUInt32(header, 6))
            {
                // Out of step: drop what came with it and refuse, the program then sends anew.
                Thread.Sleep(20);
                byte[] discard = new byte[4096];
                while (stream.DataAvailable)
                    stream.Read(discard, 0, discard.Length);
                Send(stream, StandInDevice.NackChecksum);
                return true;
            }
            byte direction = header[0];
            byte command = header[1];
            int address = BitConverter.ToUInt16(header, 2);
            int length = BitConverter.ToUInt16(header, 4);
            if (direction == 0)
            {
                byte[] data;
                byte code;
                lock (ecu)
                    code = ecu.Read(session, command, address, length, out data);
                if (code != StandInDevice.Ack)
                {
                    Send(stream, code);
                    return true;
                }
                byte[] reply = new byte[length + 5];
                reply[0] = StandInDevice.Ack;
                Array.Copy(data, 0, reply, 1, length);
                StandInCrc.Append(reply, length + 1);
                stream.Write(reply, 0, reply.Length);
                return true;
            }
            if (direction != 1)
            {
                Send(stream, StandInDevice.NackUnknownCommand);
                return true;
            }
            byte accepted;
            lock (ecu)
                accepted = ecu.Accept(command, address, length);
            Send(stream, accepted);
            if (accepted != StandInDevice.Ack)
                return true;
            byte[] payload = new byte[length + 4];
            if (!ReadExactly(stream, payload))
                return false;
            if (StandInCrc.Compute(payload, 0, length) != BitConverter.ToUInt32(payload, length))
            {
                Send(stream, StandInDevice.NackChecksum);
                return true;
            }
            Array.Resize(ref payload, length);
            byte result;
            lock (ecu)
                result = ecu.Write(session, command, address, payload);
            Send(stream, result);
            return true;
        }

        private static void Send(NetworkStream stream, byte code)
        {
            stream.Write(new[] { code }, 0, 1);
        }

        private static bool ReadExactly(NetworkStream stream, byte[] buffer)
        {
            int count = 0;
            while (count < buffer.Length)
            {
                int received = stream.Read(buffer, count, buffer.Length - count);
                if (received == 0)
                    return false;
                count += received;
            }
            return true;
        }
    }
}
