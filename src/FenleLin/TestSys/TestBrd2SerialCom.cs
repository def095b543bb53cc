/*
 * Drives a second FTDI test board, found by a serial number starting with "TESTBRD2", with the
 * same port setup and line protocol as TestBrd1SerialCom but with no output control. OpenECUPort
 * must succeed before GetAnalogValues is called. GetAnalogValues sends "GET" through SendCommand
 * and parses the one comma-separated reply line read by ReadResult.
 */
namespace FenleLin.TestSys {
	public class TestBrd2SerialCom {
		private FTD2XX_NET.FTDI		myFtdiDevice;

		// Constructor
		public TestBrd2SerialCom() {
			myFtdiDevice = new FTD2XX_NET.FTDI();
		}

		// Destructor
		~TestBrd2SerialCom() {
			// CloseECUPort does nothing when the port is not open, so the finalizer may run after
			// an explicit close.
			CloseECUPort();
		}

		public ECUCom.ECUComResult OpenECUPort() {
			uint ftdiDeviceCount = 0;
			FTD2XX_NET.FTDI.FT_STATUS ftStatus = FTD2XX_NET.FTDI.FT_STATUS.FT_OK;

			// Any earlier connection held by this instance is closed before the device search
			// starts.
			CloseECUPort();

			// Determine the number of FTDI devices connected to the machine
			ftStatus = myFtdiDevice.GetNumberOfDevices(ref ftdiDeviceCount);

			// Check status
			if (ftStatus != FTD2XX_NET.FTDI.FT_STATUS.FT_OK) {
				return ECUCom.ECUComResult.ERROR_CONNECT_DRIVERERROR;
			}

			if (ftdiDeviceCount == 0) {
				return ECUCom.ECUComResult.ERROR_CONNECT_NOTARGET;
			}

			FTD2XX_NET.FTDI.FT_DEVICE_INFO_NODE[] ftdiDeviceList = new FTD2XX_NET.FTDI.FT_DEVICE_INFO_NODE[ftdiDeviceCount];
			ftStatus = myFtdiDevice.GetDeviceList(ftdiDeviceList);

			if (ftStatus != FTD2XX_NET.FTDI.FT_STATUS.FT_OK) {
				return ECUCom.ECUComResult.ERROR_CONNECT_DRIVERERROR;
			}

			// Search for current ECU device
			int ecuDevIdx = -1;

			// Only the first device whose serial number starts with "TESTBRD2" is used, so a
			// board-1 device attached at the same time is skipped by its prefix.
			for (int i = 0; i < ftdiDeviceCount; i++) {
				if (ftdiDeviceList[i].SerialNumber.ToString().StartsWith("TESTBRD2")) {
					ecuDevIdx = i;
					break;
				}
			}

			if (ecuDevIdx == -1) {
				return ECUCom.ECUComResult.ERROR_CONNECT_NOTARGET;
			}

			// Open by serial number
			ftStatus = myFtdiDevice.OpenBySerialNumber(ftdiDeviceList[ecuDevIdx].SerialNumber);
			// After a successful open, a failing setup step below returns with the port left open
			// until the next close or open.
			if (ftStatus != FTD2XX_NET.FTDI.FT_STATUS.FT_OK) {
				return ECUCom.ECUComResult.ERROR_CONNECT_DRIVERERROR;
			}

			// Set up device data parameters
			// Set Baud rate (115K)
			ftStatus = myFtdiDevice.SetBaudRate(115200);
			if (ftStatus != FTD2XX_NET.FTDI.FT_STATUS.FT_OK) {
				return ECUCom.ECUComResult.ERROR_CONNECT_DRIVERERROR;
			}

			// Set data characteristics - Data bits, Stop bits, Parity
			ftStatus = myFtdiDevice.SetDataCharacteristics(FTD2XX_NET.FTDI.FT_DATA_BITS.FT_BITS_8, FTD2XX_NET.FTDI.FT_STOP_BITS.FT_STOP_BITS_1, FTD2XX_NET.FTDI.FT_PARITY.FT_PARITY_NONE);
			if (ftStatus != FTD2XX_NET.FTDI.FT_STATUS.FT_OK) {
				return ECUCom.ECUComResult.ERROR_CONNECT_DRIVERERROR;
			}

			// Set read and write timeouts to 500 ms
			ftStatus = myFtdiDevice.SetTimeouts(500, 500);
			if (ftStatus != FTD2XX_NET.FTDI.FT_STATUS.FT_OK) {
				return ECUCom.ECUComResult.ERROR_CONNECT_DRIVERERROR;
			}

			// Set the latency value (ms)
			ftStatus = myFtdiDevice.SetLatency(4);
			if (ftStatus != FTD2XX_NET.FTDI.FT_STATUS.FT_OK) {
				return ECUCom.ECUComResult.ERROR_CONNECT_DRIVERERROR;
			}

			return ECUCom.ECUComResult.OK;
		}

		public void CloseECUPort() {
			// Close this port in case it was open
			if (myFtdiDevice.IsOpen) {
				myFtdiDevice.Close();
			}
		}

		public bool GetAnalogValues(out double[] outValues) {
			string		resStr = "";
			string[]	tokens;

			// A reply must have exactly 48 tokens, which fill entries 0 to 47, while entries 48 to
			// 63 stay 0. Each token is an integer in thousandths, so "-250" becomes -0.25. A
			// non-integer token makes int.Parse throw rather than return false.
			outValues = new double[64];

			if (!SendCommand("GET")) {
				return false;
			}

			if (!ReadResult(out resStr)) {
				return false;
			}

			tokens = resStr.Split(',');

			if (tokens.Length != 48) {
				return false;
			}
			else {
				for (int i = 0; i < tokens.Length; i++) {
					outValues[i] = int.Parse(tokens[i]) / 1000.0;
				}

				return true;
			}
		}

		public bool SendCommand(string strCommand) {
			uint numBytesWritten = 0;

			strCommand += "\r\n";

			// Discarding stale bytes in both directions keeps an old, unread reply from being
			// taken as the answer to this command.
			myFtdiDevice.Purge(FTD2XX_NET.FTDI.FT_PURGE.FT_PURGE_RX | FTD2XX_NET.FTDI.FT_PURGE.FT_PURGE_TX);
			System.Threading.Thread.Sleep(50);

			FTD2XX_NET.FTDI.FT_STATUS writeStatus = myFtdiDevice.Write(strCommand, strCommand.Length, ref numBytesWritten);
			if (writeStatus != FTD2XX_NET.FTDI.FT_STATUS.FT_OK) {
				System.Windows.Forms.MessageBox.Show("write failed");
				return false;
			}

			if (numBytesWritten != strCommand.Length) {
				System.Windows.Forms.MessageBox.Show("Write failed. " + numBytesWritten + " of " + strCommand.Length + " written.");
				return false;
			}

			return true;
		}

		/// <summary>
		/// Builds the reply one byte at a time, dropping '\r' and stopping at '\n'. If no byte
		/// arrives within the 500 ms read timeout, it returns false with whatever text was
		/// collected.
		/// </summary>
		public bool ReadResult(out string resStr) {
			resStr = "";

			while (true) {
				string charRead;
				uint readBytes = 0;
				myFtdiDevice.Read(out charRead, 1, ref readBytes);
				if (readBytes == 1) {
					if (charRead == "\n") {
						return true;
					}
					else if (charRead != "\r") {
						resStr += charRead;
					}
				}
				else {
					return false;
				}
			}
		}
	}
}
