/*
 * Drives a USB link to an ECU through the FTD2XX driver. It finds attached FTDI devices whose
 * serial number starts with a looked-up prefix, opens the first match with fixed serial settings,
 * and exchanges data as one write followed by one read. ListDevicesAsync is static and uses its
 * own driver instance. The instance methods share one FTDI object and the status field, which
 * holds the result of the latest driver call. SendAndReceivePackets and Close report
 * ERROR_PORTNOTOPEN until Open has succeeded.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using static FenleLin.ECUCom.ECUConnection;
using FTD2XX_NET;
using FenleLin.ECUCom;

public sealed class EcuConnectionService : ConnectionBase
{
    /// <summary>
    /// Single driver handle reused across Open/Close cycles; it is created once in the constructor
    /// and never replaced.
    /// </summary>
    private FTDI device;
    /// <summary>
    /// Last driver status written by Open, SetReplyTimeout, Receive or Transmit; each call
    /// overwrites it, so it only describes the most recent driver call.
    /// </summary>
    private FTDI.FT_STATUS status;
    /// <summary>
    /// Serial number of the opened device, returned by GetCommPartnerInfo; null until Open reaches
    /// its final step, and Close does not clear it.
    /// </summary>
    private string portName;

    public EcuConnectionService()
    {
        this.device = new FTDI();
    }

    public override ConnectionKind GetCommType()
    {
        return ConnectionKind.Usb;
    }

    /// <summary>
    /// Gets the available connections to the ECU.
    /// </summary>
    /// <returns></returns>
    public static async Task<List<ItemDescriptor>> ListDevicesAsync(IProgress<ItemDescriptor> progress, CancellationToken cancellationToken)
    {
        // An empty list, not an error, is returned when a driver call fails or no device is
        // attached.
        List<ItemDescriptor> devices = new List<ItemDescriptor>();
        FTDI driver = new FTDI();
        uint numPorts = 0;
        if (driver.GetNumberOfDevices(ref numPorts) == FTDI.FT_STATUS.FT_OK)
        {
            if (numPorts > 0)
            {
                // The array is sized from the count just read, and GetDeviceList fills it in
                // place.
                var portList = new FTDI.FT_DEVICE_INFO_NODE[numPorts];
                if (driver.GetDeviceList(portList) == FTDI.FT_STATUS.FT_OK)
                {
                    for (uint i = 0; i < numPorts; i++)
                    {
                        // Entries can be null after GetDeviceList, so each entry and its name are
                        // checked before the prefix test.
                        if (portList[i] != null)
                        {
                            if (portList[i].SerialNumber != null)
                            {
                                if (portList[i].SerialNumber.ToString().StartsWith(StringLookup.GetString(-766085398)))
                                {
                                    // Only serials with the prefix are listed, each wrapped in a
                                    // ListItem built from the serial string.
                                    devices.Add(new ListItem(portList[i].SerialNumber.ToString()));
                                }
                            }
                        }
                    }
                }
            }
        }

        return devices;
    }

    public override string GetCommPartnerInfo()
    {
        return this.portName;
    }

    public void SetPortName(string value)
    {
        portName = value;
    }

    public override ECUComResult Open(ItemDescriptor deviceInfo)
    {
        uint numPorts = 0;
        status = FTDI.FT_STATUS.FT_OK;
        // Any handle left open by an earlier Open is closed first; the ERROR_PORTNOTOPEN result
        // returned when nothing is open is ignored.
        Close();
        status = device.GetNumberOfDevices(ref numPorts);
        if (status != FTDI.FT_STATUS.FT_OK)
        {
            return ECUComResult.ERROR_CONNECT_DRIVERERROR;
        }

        if (numPorts == 0)
        {
            return ECUComResult.ERROR_CONNECT_NOTARGET;
        }

        FTDI.FT_DEVICE_INFO_NODE[] portList = new FTDI.FT_DEVICE_INFO_NODE[numPorts];
        status = device.GetDeviceList(portList);
        if (status != FTDI.FT_STATUS.FT_OK)
        {
            return ECUComResult.ERROR_CONNECT_DRIVERERROR;
        }

        // -1 means no match. The loop stops at the first entry whose serial has the prefix, so
        // with two matching devices the lower index is opened.
        int fenleLinPortIndex = -1;
        if (portList != null)
        {
            for (int i = 0; i < numPorts; i++)
            {
                // As in ListDevicesAsync, each entry and its SerialNumber are checked before the
                // prefix test.
                if (portList[i] != null && portList[i].SerialNumber != null && portList[i].SerialNumber.ToString().StartsWith(StringLookup.GetString(-766085398)))
                {
                    fenleLinPortIndex = i;

                    break;
                }
            }
        }

        if (fenleLinPortIndex == -1)
        {
            return ECUComResult.ERROR_CONNECT_NOTARGET;
        }

        status = device.OpenBySerialNumber(portList[fenleLinPortIndex].SerialNumber);
        if (status != FTDI.FT_STATUS.FT_OK)
        {
            return ECUComResult.ERROR_CONNECT_DRIVERERROR;
        }

        // Fixed link settings follow: 921600 baud, 8 data bits, 1 stop bit, no parity, 300 ms read
        // and write timeouts and a 4 ms latency timer. A failure at any step returns
        // ERROR_CONNECT_DRIVERERROR without closing the device, so the next Open closes it first.
        status = device.SetBaudRate(921600);
        if (status != FTDI.FT_STATUS.FT_OK)
        {
            return ECUComResult.ERROR_CONNECT_DRIVERERROR;
        }

        status = device.SetDataCharacteristics(FTDI.FT_DATA_BITS.FT_BITS_8, FTDI.FT_STOP_BITS.FT_STOP_BITS_1, FTDI.FT_PARITY.FT_PARITY_NONE);
        if (status != FTDI.FT_STATUS.FT_OK)
        {
            return ECUComResult.ERROR_CONNECT_DRIVERERROR;
        }

        status = device.SetTimeouts(300, 300);
        if (status != FTDI.FT_STATUS.FT_OK)
        {
            return ECUComResult.ERROR_CONNECT_DRIVERERROR;
        }

        status = device.SetLatency(4);
        if (status != FTDI.FT_STATUS.FT_OK)
        {
            return ECUComResult.ERROR_CONNECT_DRIVERERROR;
        }

        // If storing the serial throws, a looked-up fallback string is stored instead so
        // GetCommPartnerInfo still has a value; the device stays open either way.
        try
        {
            SetPortName(portList[fenleLinPortIndex].SerialNumber);

        }
        catch (Exception)
        {
            SetPortName(StringLookup.GetString(-765989106));
        }

        return ECUComResult.OK;
    }

    public override ECUComResult Close()
    {
        if (!IsOpened())
        {
            return ECUComResult.ERROR_PORTNOTOPEN;
        }

        device.Close();
        return ECUComResult.OK;
    }

    public override bool IsOpened()
    {
        return device.IsOpen;
    }

    /// <summary>
    /// Sets the read and write timeouts to the same value, in milliseconds, replacing the 300 set
    /// by Open.
    /// </summary>
    public override ECUComResult SetReplyTimeout(uint timeout)
    {
        this.status = device.SetTimeouts(timeout, timeout);
        if (status != FTDI.FT_STATUS.FT_OK)
        {
            return ECUComResult.ERROR_CONNECT_DRIVERERROR;
        }

        return ECUComResult.OK;
    }

    private ECUComResult Receive(byte[] inBuffer, uint bytesToRead, ref uint bytesRead)
    {
        if (device == null || !this.IsOpened())
        {
            return ECUComResult.ERROR_PORTNOTOPEN;
        }

        // The buffer must hold at least bytesToRead bytes; a null or shorter buffer is rejected
        // before the driver is called.
        if (inBuffer == null || inBuffer.Length < bytesToRead)
        {
            return ECUComResult.ERROR_INVALIDCOMMAND;
        }

        // bytesRead can end below bytesToRead when the read timeout expires, and this still
        // returns OK, so callers compare receivedBytes themselves.
        status = this.device.Read(inBuffer, bytesToRead, ref bytesRead);
        if (status != FTDI.FT_STATUS.FT_OK)
        {
            return ECUComResult.ERROR_READ_ERROR;
        }

        return ECUComResult.OK;
    }

    private ECUComResult Transmit(byte[] outBuffer, uint bytesToWrite, ref uint bytesWritten)
    {
        if (device == null || !this.IsOpened())
        {
            return ECUComResult.ERROR_PORTNOTOPEN;
        }

        if (outBuffer == null || outBuffer.Length < bytesToWrite)
        {
            return ECUComResult.ERROR_WRITE_COMMANDERROR;
        }

        status = device.Write(outBuffer, (int)bytesToWrite, ref bytesWritten);
        if (status != FTDI.FT_STATUS.FT_OK)
        {
            return ECUComResult.ERROR_WRITE_DATAERROR;
        }

        // A short write with an OK driver status is reported as ERROR_TIMEOUT. For example, 8
        // bytes requested and 5 written gives ERROR_TIMEOUT.
        if (bytesToWrite != bytesWritten)
        {
            return ECUComResult.ERROR_TIMEOUT;
        }

        return ECUComResult.OK;
    }

    /// <summary>
    /// One request/response exchange: the reply is read only after the whole request was written.
    /// The first failing step's code is returned unchanged, and receivedBytes is left untouched
    /// when the write fails.
    /// </summary>
    public override ECUComResult SendAndReceivePackets(byte[] transmit, uint transmitBytes, byte[] receive, uint receiveBytes, ref uint receivedBytes)
    {
        uint bytesWritten = 0;
        ECUComResult writeResult = this.Transmit(transmit, transmitBytes, ref bytesWritten);
        if (writeResult != ECUComResult.OK)
        {
            return writeResult;
        }

        ECUComResult readResult = this.Receive(receive, receiveBytes, ref receivedBytes);
        if (readResult != ECUComResult.OK)
        {
            return readResult;
        }

        return ECUComResult.OK;
    }
}
