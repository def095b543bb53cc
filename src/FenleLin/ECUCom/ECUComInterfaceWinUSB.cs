/*
 * Talks to the device through WinUSB and finds it by a fixed device interface GUID instead of a
 * serial number. Library exceptions are caught and turned into ECUComResult codes. Read and Write
 * use the IN and OUT pipes of the first interface. SetTimeouts only returns OK, and Write does not
 * set numBytesWritten.
 */
using System;
using MadWizard.WinUSBNet;

namespace FenleLin.ECUCom
{
	/// <summary>
	/// ECU connection interface to WinUSB driver
	/// </summary>
	public class ECUComInterfaceWinUSB : ECUComInterfaceBase
	{
		/// <summary>
		/// Null when closed; IsOpen tests only this reference.
		/// </summary>
		MadWizard.WinUSBNet.USBDevice _USBDevice;

		/// <summary>
		/// True if a FenleLin USB connection can be opened
		/// </summary>
		public static bool IsDeviceAvailible()
		{
			try
			{
				// True when at least one device exposes the GUID; any exception counts as not
				// available.
				if (USBDevice.GetDevices("{702a9f29-eb51-449d-87ce-629a489ca4e3}").Length > 0)
					return (true);
				else
					return (false);
			}
			catch (Exception e)
			{
				return (false);
			}
		}

		/// <summary>
		/// Opens connection
		/// </summary>
		/// <returns>OK = 0</returns>
		public ECUComResult OpenPort()
		{
			// Disposes any device already held before opening again.
			ClosePort();

			try
			{
				// A null result and any exception are both reported as ERROR_CONNECT_NOTARGET.
				_USBDevice = USBDevice.GetSingleDevice("{702a9f29-eb51-449d-87ce-629a489ca4e3}");
				
				if (_USBDevice == null)
					return ECUComResult.ERROR_CONNECT_NOTARGET;
				else
					return ECUComResult.OK;
			}
			catch (Exception e)
			{
                _USBDevice = null;
				return ECUComResult.ERROR_CONNECT_NOTARGET;
			}
		}

		public ECUComResult ClosePort()
		{
			if (_USBDevice != null)
			{
				_USBDevice.Dispose();
                _USBDevice = null;

				return (ECUComResult.OK);
			}

			return ECUComResult.ERROR_PORTNOTOPEN;
		}

		public bool IsOpen()
		{
			return (_USBDevice != null);
		}
		public ECUComResult SetTimeouts(uint ReadTimeout,uint WriteTimeout)
		{
			return ECUComResult.OK;
		}
		public ECUComResult Read(byte[] dataBuffer, UInt32 numBytesToRead, ref UInt32 numBytesRead)
		{
            try
			{
                MadWizard.WinUSBNet.USBInterface iface = _USBDevice.Interfaces[0];
                // numBytesRead takes whatever count the pipe returns; unlike the FTDI interface, a
                // short read is not turned into a timeout code.
                numBytesRead = (UInt32)iface.InPipe.Read(dataBuffer, 0, (int) numBytesToRead);
            }
			catch (Exception e)
			{
                string Exception = "Driver error w/ exception: " + e.ToString();
                Console.WriteLine(Exception);
                return ECUComResult.ERROR_WRITE_DATAERROR;
			}
            return ECUComResult.OK;
        }

        /// <summary>
        /// Formats the first length bytes as hex pairs joined by dashes, so {0x1A, 0x02} gives
        /// "1A-02".
        /// </summary>
        private string ByteArrayToString(byte[] input, UInt32 length)
        {
            string Readout = string.Empty;
            for (int i = 0; i < length; i++)
            {
                Readout += input[i].ToString("X2");
                if (i != (length - 1))
                {
                    Readout += "-";
                }
            }
            return Readout;
        }

        public ECUComResult Write(byte[] dataBuffer, UInt32 numBytesToWrite, ref UInt32 numBytesWritten)
		{
            try
            {
                // The exception text is written to the console and the call returns
                // ERROR_WRITE_DATAERROR.
                _USBDevice.Interfaces[0].OutPipe.Write(dataBuffer, 0, (int)numBytesToWrite);
            }
            catch (Exception e)
            {
                string Exception = "Driver error w/ exception: " + e.ToString();
                Console.WriteLine(Exception);
                return ECUComResult.ERROR_WRITE_DATAERROR;
            }
            return ECUComResult.OK;
        }
	}
}
