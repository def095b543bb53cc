using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using FenleLin.ECUCom;
using FenleLin.TestSys;
using Xunit;

// ECU_STANDIN_PORT is process-wide, so the tests that set it share one collection and run one
// at a time.
[Collection("ECU_STANDIN_PORT")]
public class StubsTests
{
    [Fact]
    public void TestBoardReadsAnalogValuesOverTheFtdiReplacement()
    {
        // A second test board on loopback TCP: answers "GET" with 48 millivolt readings.
        TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        Thread board = new Thread(() =>
        {
            try
            {
                // Serves one connection after another until the listener is stopped, so the board
                // can be opened more than once.
                while (true)
                {
                    using (TcpClient client = listener.AcceptTcpClient())
                    using (StreamReader reader = new StreamReader(client.GetStream(), Encoding.ASCII))
                    {
                        string line;
                        while ((line = reader.ReadLine()) != null)
                        {
                            // Any line but "GET" gets no reply.
                            if (line != "GET")
                                continue;
                            string[] millivolts = new string[48];
                            // Channel n reads (n + 1) × 250 mV: channel 0 is 250 mV, read as 0.25
                            // V, and channel 47 is 12000 mV, read as 12.0 V.
                            for (int index = 0; index < 48; index++)
                                millivolts[index] = ((index + 1) * 250).ToString();
                            byte[] reply = Encoding.ASCII.GetBytes(string.Join(",", millivolts) + "\r\n");
                            client.GetStream().Write(reply, 0, reply.Length);
                        }
                    }
                }
            }
            catch (SocketException)
            {
            }
            catch (InvalidOperationException)
            {
            }
        });
        // A background thread, so the endless accept loop cannot hold the test process open.
        board.IsBackground = true;
        board.Start();
        Environment.SetEnvironmentVariable("ECU_STANDIN_PORT", ((IPEndPoint)listener.LocalEndpoint).Port.ToString());
        Environment.SetEnvironmentVariable("ECU_STANDIN_SERIAL", "TESTBRD2-0001");
        try
        {
            TestBrd2SerialCom testBoard = new TestBrd2SerialCom();
            Assert.Equal(ECUComResult.OK, testBoard.OpenECUPort());
            double[] values;
            Assert.True(testBoard.GetAnalogValues(out values));
            Assert.Equal(0.25, values[0]);
            Assert.Equal(12.0, values[47]);
            testBoard.CloseECUPort();
        }
        finally
        {
            // Both variables are process-wide and are cleared here, so the next test in the
            // collection starts without them.
            Environment.SetEnvironmentVariable("ECU_STANDIN_PORT", null);
            Environment.SetEnvironmentVariable("ECU_STANDIN_SERIAL", null);
            // Stopping the listener ends the accept loop: the waiting or next accept throws one of
            // the two exceptions caught above.
            listener.Stop();
        }
    }
}
