/*
 * Talks to the device through the FTDI D2XX driver. The device is found by a serial number prefix,
 * opened by that serial, and set to 921600 baud, 8N1, 300 ms timeouts and 4 ms latency. Each
 * driver status is kept in _eStatus and mapped to an ECUComResult. Read and Write return a timeout
 * code when fewer bytes moved than asked.
 */
using System;

namespace FenleLin.ECUCom
{
	/// <summary>
	/// ECU connection interface to FTDI USB driver
	/// </summary>
	public class ECUComInterfaceFTDIUSB : ECUComInterfaceBase
	{
		/// <summary>
		/// The driver handle used by every instance method; OpenPort opens it and ClosePort closes
		/// it.
		/// </summary>
		FTD2XX_NET.FTDI _stPPortIFace;

		/// <summary>
		/// Status of the latest driver call, overwritten by each call.
		/// </summary>
		FTD2XX_NET.FTDI.FT_STATUS _eStatus;

		public ECUComInterfaceFTDIUSB()
		{
			_stPPortIFace = new FTD2XX_NET.FTDI();
		}

		/// <summary>
		/// True if a FenleLin USB connection can be opened
		/// </summary>
		public static bool IsDeviceAvailible()
		{
			// Uses its own driver object, so it needs no instance and does not touch a port
			// already open.
			FTD2XX_NET.FTDI stPPortIFace = new FTD2XX_NET.FTDI();
			UInt32 ulDevCount = 0;
			if (stPPortIFace.GetNumberOfDevices(ref ulDevCount) != FTD2XX_NET.FTDI.FT_STATUS.FT_OK)
				return false;
			if (ulDevCount == 0)
				return false;
			FTD2XX_NET.FTDI.FT_DEVICE_INFO_NODE[] sDevInfo = new FTD2XX_NET.FTDI.FT_DEVICE_INFO_NODE[ulDevCount];
			if (stPPortIFace.GetDeviceList(sDevInfo) != FTD2XX_NET.FTDI.FT_STATUS.FT_OK)
				return false;

			bool bFoundTarget = false;
			// Only devices whose serial starts with the prefix count; other FTDI devices are
			// ignored.
			for (int DevCounter = 0; DevCounter < ulDevCount; DevCounter++)
			{
				if (sDevInfo[DevCounter].SerialNumber.ToString().StartsWith("MEFTDP-V1"))
				{
					bFoundTarget = true;
					break;
				}
			}

			return (bFoundTarget);
		}

		/// <summary>
		/// Opens connection
		/// </summary>
		/// <returns>OK = 0</returns>
		public ECUComResult OpenPort()
		{
			UInt32 ulDevCount = 0;
			_eStatus = FTD2XX_NET.FTDI.FT_STATUS.FT_OK;

			// Closes any open connection first so a reopen starts fresh; the ERROR_PORTNOTOPEN
			// result for a closed port is ignored.
			ClosePort();

			_eStatus = _stPPortIFace.GetNumberOfDevices(ref ulDevCount);
			if (_eStatus != FTD2XX_NET.FTDI.FT_STATUS.FT_OK)
				return ECUComResult.ERROR_CONNECT_DRIVERERROR;

			if (ulDevCount == 0)
				return ECUComResult.ERROR_CONNECT_NOTARGET;

			FTD2XX_NET.FTDI.FT_DEVICE_INFO_NODE[] sDevInfo = new FTD2XX_NET.FTDI.FT_DEVICE_INFO_NODE[ulDevCount];
			_eStatus = _stPPortIFace.GetDeviceList(sDevInfo);
			if (_eStatus != FTD2XX_NET.FTDI.FT_STATUS.FT_OK)
				return ECUComResult.ERROR_CONNECT_DRIVERERROR;

			// Find first device
			int ulFoundTargetIdx = -1;
			if (sDevInfo == null)
				return ECUComResult.ERROR_CONNECT_NOTARGET;
			// The first matching device is taken and any later matches are ignored.
			for (int ulDevitr = 0; ulDevitr < ulDevCount; ++ulDevitr)
			{
				if ((sDevInfo[ulDevitr] != null) && (sDevInfo[ulDevitr].SerialNumber.ToString().StartsWith("MEFTDP-V1")))
				{
					ulFoundTargetIdx = ulDevitr;
					break;
				}
			}

			if (ulFoundTargetIdx == -1)
				return ECUComResult.ERROR_CONNECT_NOTARGET;

			//Open the device
			_eStatus = _stPPortIFace.OpenBySerialNumber(sDevInfo[ulFoundTargetIdx].SerialNumber);
			if (_eStatus != FTD2XX_NET.FTDI.FT_STATUS.FT_OK)
				return ECUComResult.ERROR_CONNECT_DRIVERERROR;

			//Set baud rate on dongle
			_eStatus = _stPPortIFace.SetBaudRate(921600);
			if (_eStatus != FTD2XX_NET.FTDI.FT_STATUS.FT_OK)
				return ECUComResult.ERROR_CONNECT_DRIVERERROR;

			//Set data characteristics: 8 data bits, 1 stop bit, no parity
			_eStatus = _stPPortIFace.SetDataCharacteristics(FTD2XX_NET.FTDI.FT_DATA_BITS.FT_BITS_8, FTD2XX_NET.FTDI.FT_STOP_BITS.FT_STOP_BITS_1, FTD2XX_NET.FTDI.FT_PARITY.FT_PARITY_NONE);
			if (_eStatus != FTD2XX_NET.FTDI.FT_STATUS.FT_OK)
				return ECUComResult.ERROR_CONNECT_DRIVERERROR;

			//Set default timeouts for device
			_eStatus = _stPPortIFace.SetTimeouts(300, 300);
			if (_eStatus != FTD2XX_NET.FTDI.FT_STATUS.FT_OK)
				return ECUComResult.ERROR_CONNECT_DRIVERERROR;

			//Set latency
			_eStatus = _stPPortIFace.SetLatency(4);
			if (_eStatus != FTD2XX_NET.FTDI.FT_STATUS.FT_OK)
				return ECUComResult.ERROR_CONNECT_DRIVERERROR;

			return ECUComResult.OK;
		}

		public ECUComResult ClosePort()
		{
			// Closing a port that is not open does nothing and returns ERROR_PORTNOTOPEN.
			if (this.IsOpen())
			{
				_stPPortIFace.Close();
				return ECUComResult.OK;
			}

			return ECUComResult.ERROR_PORTNOTOPEN;
		}

		public bool IsOpen()
		{
			return _stPPortIFace.IsOpen;
		}
		public ECUComResult SetTimeouts(uint ReadTimeout,uint WriteTimeout)
		{
			_eStatus = _stPPortIFace.SetTimeouts(ReadTimeout,  WriteTimeout);
			if (_eStatus != FTD2XX_NET.FTDI.FT_STATUS.FT_OK)
				return ECUComResult.ERROR_CONNECT_DRIVERERROR;

			return ECUComResult.OK;
		}
		public ECUComResult Read(byte[] dataBuffer, UInt32 numBytesToRead, ref UInt32 numBytesRead)
		{
			//Tell dongle to read the requested number of bytes
			_eStatus = _stPPortIFace.Read(dataBuffer, numBytesToRead, ref numBytesRead);
			if (_eStatus != FTD2XX_NET.FTDI.FT_STATUS.FT_OK)
				return ECUComResult.ERROR_READ_ERROR;

			// A driver read that succeeds with fewer bytes, for example 10 of 16, returns
			// ERROR_READ_TIMEOUT while numBytesRead still holds 10.
			if (numBytesToRead != numBytesRead)
				return ECUComResult.ERROR_READ_TIMEOUT;
			
			return ECUComResult.OK;
		}

		public ECUComResult Write(byte[] dataBuffer, UInt32 numBytesToWrite, ref UInt32 numBytesWritten)
		{
			//Tell dongle to write the amount of bytes
			_eStatus = _stPPortIFace.Write(dataBuffer, (int)numBytesToWrite, ref numBytesWritten);
			if (_eStatus != FTD2XX_NET.FTDI.FT_STATUS.FT_OK)
				return ECUComResult.ERROR_WRITE_DATAERROR;

			// A short write is reported the same way, as ERROR_WRITE_TIMEOUT, with the real count
			// left in numBytesWritten.
			if (numBytesToWrite != numBytesWritten)
				return ECUComResult.ERROR_WRITE_TIMEOUT;

			return ECUComResult.OK;
		}
	}
}
