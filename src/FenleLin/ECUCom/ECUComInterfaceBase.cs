using System;

namespace FenleLin.ECUCom
{
	/// <summary>
	/// What the USB driver interfaces (ECUComInterfaceFTDIUSB, ECUComInterfaceWinUSB) offer.
	/// </summary>
	public interface ECUComInterfaceBase
	{
		ECUComResult OpenPort();
		ECUComResult ClosePort();
		bool IsOpen();
		ECUComResult SetTimeouts(uint ReadTimeout, uint WriteTimeout);
		ECUComResult Read(byte[] dataBuffer, UInt32 numBytesToRead, ref UInt32 numBytesRead);
		ECUComResult Write(byte[] dataBuffer, UInt32 numBytesToWrite, ref UInt32 numBytesWritten);
	}
}
