// Stands in for FTD2XX_NET's FTDI class under the second name EcuConnectionService calls it by
// (SerialDriver, with its own member names). It is the same driver: every call goes to one FTDI
// instance (FTDI.cs beside this file, the TCP link to the ECU stand-in), under these names:
//   NumOpenPorts = GetNumberOfDevices, OpenPortList = GetDeviceList, PortInfo.PortName =
//   FT_DEVICE_INFO_NODE.SerialNumber, OpenSetPort = OpenBySerialNumber, SetFrame =
//   SetDataCharacteristics, UseBuffering = SetLatency, IsOpen() = IsOpen,
//   DriverStatus = FT_STATUS (same values).
namespace FTD2XX_NET
{
    public class SerialDriver
    {
        /// <summary>FTDI.FT_STATUS under this name; values other than OK keep their FT_STATUS numbers.</summary>
        public enum DriverStatus
        {
            OK = FTDI.FT_STATUS.FT_OK,
        }

        public class PortInfo
        {
            public string PortName;
        }

        private readonly FTDI driver = new FTDI();

        public DriverStatus NumOpenPorts(ref uint numPorts)
        {
            return (DriverStatus)driver.GetNumberOfDevices(ref numPorts);
        }

        public DriverStatus OpenPortList(PortInfo[] portList)
        {
            FTDI.FT_DEVICE_INFO_NODE[] nodes = new FTDI.FT_DEVICE_INFO_NODE[portList.Length];
            DriverStatus status = (DriverStatus)driver.GetDeviceList(nodes);
            for (int index = 0; index < nodes.Length; index++)
                portList[index] = nodes[index] == null ? null : new PortInfo { PortName = nodes[index].SerialNumber };
            return status;
        }

        public DriverStatus OpenSetPort(string portName)
        {
            return (DriverStatus)driver.OpenBySerialNumber(portName);
        }

        public DriverStatus SetBaudRate(uint baudRate)
        {
            return (DriverStatus)driver.SetBaudRate(baudRate);
        }

        public DriverStatus SetFrame(byte dataBits, byte stopBits, byte parity)
        {
            return (DriverStatus)driver.SetDataCharacteristics(dataBits, stopBits, parity);
        }

        public DriverStatus SetTimeouts(uint readTimeout, uint writeTimeout)
        {
            return (DriverStatus)driver.SetTimeouts(readTimeout, writeTimeout);
        }

        public DriverStatus UseBuffering(byte latency)
        {
            return (DriverStatus)driver.SetLatency(latency);
        }

        public bool IsOpen()
        {
            return driver.IsOpen;
        }

        public DriverStatus Close()
        {
            return (DriverStatus)driver.Close();
        }

        public DriverStatus Write(byte[] dataBuffer, int numBytesToWrite, ref uint numBytesWritten)
        {
            return (DriverStatus)driver.Write(dataBuffer, numBytesToWrite, ref numBytesWritten);
        }

        public DriverStatus Read(byte[] dataBuffer, uint numBytesToRead, ref uint numBytesRead)
        {
            return (DriverStatus)driver.Read(dataBuffer, numBytesToRead, ref numBytesRead);
        }
    }
}
