using System;

namespace FenleLin.ECUCom
{
	/// <summary>
	/// What the USB driver interfaces (ECUComInterfaceFTDIUSB, ECUComInterfaceWinUSB) offer.
	/// </summary>
	public interface ECUComInterfaceBase
	{
		ECUComStatus OpenPort();
		ECUComStatus ClosePort();
		bool IsOpen();
		ECUComStatus SetTimeouts(uint ReadTimeout, uint WriteTimeout);
		ECUComStatus Read(byte[] dataBuffer, UInt32 numBytesToRead, ref UInt32 numBytesRead);
		ECUComStatus Write(byte[] dataBuffer, UInt32 numBytesToWrite, ref UInt32 numBytesWritten);
	}
}
