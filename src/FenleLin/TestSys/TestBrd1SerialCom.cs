/*
 * Drives an FTDI USB serial link to a test board whose serial number starts with "TESTBRD1", using
 * a line-based text protocol at 115200 baud. OpenECUPort must succeed before any command is sent.
 * Each query sends one command line with SendCommand, reads one reply line with ReadResult, and
 * parses it into numbers. Output pins are driven by keeping a local copy of each port's byte,
 * changing one bit and resending the whole byte.
 */
namespace FenleLin.TestSys {
	public class TestBrd1SerialCom {
		/// <summary>
		/// Each member is a single bit of the byte sent with "SET1", so several members can be
		/// combined in out1Bits.
		/// </summary>
		public enum Out1 {
			TRIG_SELECTVTEST		= 0x80,
			TRIGHOME_NEGVTEST		= 0x40,
			MAIN_PWR				= 0x20,
			TEST_PWR				= 0x10,
			HOME_SELECTVTEST		= 0x08,
			WBO2_RCAL				= 0x04
		};

		public enum Out2 {
			AIN2		= 0x80,
			AIN1		= 0x40,
			IAT			= 0x20,
			CLT			= 0x10,
			AIN4		= 0x08,
			AIN3		= 0x04,
			TPS			= 0x02
		};
		
		public enum Out3 {
			DIN1		= 0x01,
			DIN2		= 0x02,
			TRIG		= 0x04,
			HOME		= 0x08
		};

		private FTD2XX_NET.FTDI		myFtdiDevice;
		/// <summary>
		/// Local copies of the three output ports start at 0 and change only through this
		/// instance's Set and Reset methods; the board is never asked for their state.
		/// </summary>
		private int					out1Bits = 0;
		private int					out2Bits = 0;
		private int					out3Bits = 0;

		// Constructor
		public TestBrd1SerialCom() {
			myFtdiDevice = new FTD2XX_NET.FTDI();
		}

		// Destructor
		~TestBrd1SerialCom() {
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

			// The first listed device whose serial number starts with "TESTBRD1" is chosen, and
			// any others are ignored.
			for (int i = 0; i < ftdiDeviceCount; i++) {
				if (ftdiDeviceList[i].SerialNumber.ToString().StartsWith("TESTBRD1")) {
					ecuDevIdx = i;
					break;
				}
			}

			if (ecuDevIdx == -1) {
				return ECUCom.ECUComResult.ERROR_CONNECT_NOTARGET;
			}

			// Open by serial number
			ftStatus = myFtdiDevice.OpenBySerialNumber(ftdiDeviceList[ecuDevIdx].SerialNumber);
			// Once this open succeeds, a failing setup step below returns with the port still
			// open; the next OpenECUPort or CloseECUPort closes it.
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

			// Only entries 0 to 4 of the 64 are filled, and the rest stay 0. Each token is an
			// integer in thousandths, so "1234" becomes 1.234. A token that is not an integer
			// makes int.Parse throw instead of returning false.
			outValues = new double[64];

			if (!SendCommand("GETA")) {
				return false;
			}

			if (!ReadResult(out resStr)) {
				return false;
			}

			tokens = resStr.Split(',');

			if (tokens.Length != 5) {
				return false;
			}
			else {
				for (int i = 0; i < tokens.Length; i++) {
					outValues[i] = int.Parse(tokens[i]) / 1000.0;
				}

				return true;
			}
		}

		public bool GetCANCounter(out int canCount) {
			string resStr = "";

			canCount = 0;

			if (!SendCommand("CANG")) {
				return false;
			}

			if (!ReadResult(out resStr)) {
				return false;
			}

			// The whole reply line must be one integer, or int.Parse throws.
			canCount = int.Parse(resStr);

			return true;
		}

		public bool SendCommand(string strCommand) {
			uint numBytesWritten = 0;

			strCommand += "\r\n";

			// Discarding unread bytes before writing means the next ReadResult sees only the reply
			// to this command.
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
		/// Reads one byte per call until '\n' and drops '\r', so "1,2,3\r\n" yields "1,2,3". If no
		/// byte arrives within the 500 ms read timeout, it returns false and resStr keeps the
		/// partial text.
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

		/// <summary>
		/// Sets one pin in the local byte and sends the whole byte in decimal. Starting from 0,
		/// MAIN_PWR sends "SET1 32", and then TEST_PWR sends "SET1 48". The local byte changes
		/// before sending, so it keeps the new value even if SendCommand fails.
		/// </summary>
		public bool SetOutput1(Out1 pin) {
			out1Bits |= (int)pin;

			if (!SendCommand("SET1 " + (out1Bits & 0xFF))) {
				return false;
			}

			return true;
		}

		/// <summary>
		/// Clears one pin and resends the others unchanged: from 0x30, resetting MAIN_PWR (0x20)
		/// leaves 0x10 and sends "SET1 16".
		/// </summary>
		public bool ResetOutput1(Out1 pin) {
			out1Bits &= ~(int)pin;

			if (!SendCommand("SET1 " + (out1Bits & 0xFF))) {
				return false;
			}

			return true;
		}

		public bool SetOutput2(Out2 pin) {
			out2Bits |= (int)pin;

			if (!SendCommand("SET2 " + (out2Bits & 0xFF))) {
				return false;
			}

			return true;
		}

		public bool ResetOutput2(Out2 pin) {
			out2Bits &= ~(int)pin;

			if (!SendCommand("SET2 " + (out2Bits & 0xFF))) {
				return false;
			}

			return true;
		}

		/// <summary>
		/// Port 3 pins use the low four bits, so setting TRIG and then HOME sends "SET3 12".
		/// </summary>
		public bool SetOutput3(Out3 pin) {
			out3Bits |= (int)pin;

			if (!SendCommand("SET3 " + (out3Bits & 0xFF))) {
				return false;
			}

			return true;
		}

		public bool ResetOutput3(Out3 pin) {
			out3Bits &= ~(int)pin;

			if (!SendCommand("SET3 " + (out3Bits & 0xFF))) {
				return false;
			}

			return true;
		}
	}
}
