/*
 * Wraps the native vs_can_api library through P/Invoke for one CAN device, whose handle is kept in
 * _handle. OpenDevice must run first to get that handle. Every other method passes the handle to a
 * native call and, on a failing result, fetches the library's message for it and throws
 * ReportedException. Struct arguments are copied into memory from Marshal.AllocHGlobal and handed
 * to VSCAN_Ioctl or VSCAN_Read; where the call fills them they are read back, then the memory is
 * freed. Integer settings go through VSCAN_Ioctl with the value itself in the pointer argument.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using VSCom.CanApi;

internal sealed class VsCanDevice
{
	/// <summary>
	/// Stays 0 until OpenDevice assigns the result of VSCAN_Open.
	/// </summary>
	private int _handle;
	[DllImport("vs_can_api", EntryPoint = "VSCAN_Open", CallingConvention = CallingConvention.Cdecl)]
	private static extern int VSCAN_Open(IntPtr pIdentifier, uint dwBaudrate);

	/// <summary>
	/// The runtime marshals the message array directly, and the native side fills in pdwCount.
	/// </summary>
	[DllImport("vs_can_api", EntryPoint = "VSCAN_Write", CallingConvention = CallingConvention.Cdecl)]
	private static extern int VSCAN_Write(int hEntry, VSCAN_MSG[] psCanMsg, uint dwSize, ref uint pdwCount);

	[DllImport("vs_can_api", EntryPoint = "VSCAN_Read", CallingConvention = CallingConvention.Cdecl)]
	private static extern int VSCAN_Read(int hEntry, IntPtr psCanMsg, uint dwSize, ref uint pdwCount);

	[DllImport("vs_can_api", EntryPoint = "VSCAN_Flush", CallingConvention = CallingConvention.Cdecl)]
	private static extern int VSCAN_Flush(int hEntry);

	[DllImport("vs_can_api", EntryPoint = "VSCAN_Close", CallingConvention = CallingConvention.Cdecl)]
	private static extern int VSCAN_Close(int hEntry);

	[DllImport("vs_can_api", EntryPoint = "VSCAN_Ioctl", CallingConvention = CallingConvention.Cdecl)]
	private static extern int VSCAN_Ioctl(int hEntry, uint nId, IntPtr pBuffer);

	/// <summary>
	/// Writes into the caller's StringBuilder, whose capacity must cover wBuffsize.
	/// </summary>
	[DllImport("vs_can_api", EntryPoint = "VSCAN_GetErrorString", CallingConvention = CallingConvention.Cdecl)]
	private static extern void VSCAN_GetErrorString(int hEntry, StringBuilder psBuffer, uint wBuffsize);

	/// <summary>
	/// Passes the identifier as a null-terminated UTF-8 byte string, or a null pointer when the
	/// identifier is empty.
	/// </summary>
	public void OpenDevice(string identifier, uint baudrate)
	{
		byte[] array = new byte[0];
		if (identifier.Length > 0)
		{
			byte[] bytes = new UTF8Encoding().GetBytes(identifier);
			// The copy is one byte longer than the identifier's character count, and that last
			// byte is set to zero as the terminator.
			array = new byte[identifier.Length + 1];
			bytes.CopyTo(array, 0);
			array[identifier.Length] = 0;
			// Marshal.SizeOf of a byte is 1, so the block is identifier.Length + 1 bytes, the same
			// as array. It lives only for the VSCAN_Open call.
			IntPtr intPtr = Marshal.AllocHGlobal(Marshal.SizeOf(bytes[0]) * (identifier.Length + 1));
			IntPtr destination = intPtr;
			Marshal.Copy(array, 0, destination, array.Length);
			_handle = VSCAN_Open(intPtr, baudrate);
			Marshal.FreeHGlobal(intPtr);
		}
		else
		{
			_handle = VSCAN_Open(IntPtr.Zero, baudrate);
		}
		// Zero or less counts as failure, and that returned value itself is passed as the error
		// code.
		if (_handle <= 0)
		{
			// A capacity of 64 with 63 passed leaves room for the terminator.
			StringBuilder stringBuilder = new StringBuilder(64);
			VSCAN_GetErrorString(_handle, stringBuilder, 63u);
			throw new ReportedException(stringBuilder.ToString());
		}
	}

	public void CloseDevice()
	{
		// Unlike OpenDevice, failure here is any nonzero result, and the message is looked up by
		// that result rather than by the handle.
		int num = VSCAN_Close(_handle);
		if (num != 0)
		{
			StringBuilder stringBuilder = new StringBuilder(64);
			VSCAN_GetErrorString(num, stringBuilder, 63u);
			throw new ReportedException(stringBuilder.ToString());
		}
	}

	public void SendIoctl(uint nId, IntPtr pBuffer)
	{
		int num = VSCAN_Ioctl(_handle, nId, pBuffer);
		if (num != 0)
		{
			StringBuilder stringBuilder = new StringBuilder(64);
			VSCAN_GetErrorString(num, stringBuilder, 63u);
			throw new ReportedException(stringBuilder.ToString());
		}
	}

	public void WriteMessages(VSCAN_MSG[] psCanMsg, uint dwSize, ref uint pdwCount)
	{
		int num = VSCAN_Write(_handle, psCanMsg, dwSize, ref pdwCount);
		if (num != 0)
		{
			StringBuilder stringBuilder = new StringBuilder(64);
			VSCAN_GetErrorString(num, stringBuilder, 63u);
			throw new ReportedException(stringBuilder.ToString());
		}
	}

	/// <summary>
	/// psCanMsg needs at least one element, because its first entry sets the element size, and at
	/// least as many elements as the native side reports. Only that first entry is copied in before
	/// reading. Afterwards the first pdwCount entries are overwritten: with dwSize 10 and 3
	/// received, entries 0 to 2 change and 3 to 9 stay as they were.
	/// </summary>
	public void ReadMessages(ref VSCAN_MSG[] psCanMsg, uint dwSize, ref uint pdwCount)
	{
		IntPtr intPtr = Marshal.AllocHGlobal(Marshal.SizeOf(psCanMsg[0]) * (int)dwSize);
		Marshal.StructureToPtr(psCanMsg[0], intPtr, fDeleteOld: false);
		int num = VSCAN_Read(_handle, intPtr, dwSize, ref pdwCount);
		if (num != 0)
		{
			StringBuilder stringBuilder = new StringBuilder(64);
			VSCAN_GetErrorString(num, stringBuilder, 63u);
			throw new ReportedException(stringBuilder.ToString());
		}
		IntPtr intPtr2 = intPtr;
		for (int index = 0; index < (long)pdwCount; index++)
		{
			psCanMsg[index] = (VSCAN_MSG)Marshal.PtrToStructure(intPtr2, typeof(VSCAN_MSG));
			// Steps one structure size forward to the next message in the contiguous block.
			intPtr2 += Marshal.SizeOf(psCanMsg[0]);
		}
		Marshal.FreeHGlobal(intPtr);
	}

	public void FlushDevice()
	{
		int num = VSCAN_Flush(_handle);
		if (num != 0)
		{
			StringBuilder stringBuilder = new StringBuilder(64);
			VSCAN_GetErrorString(num, stringBuilder, 63u);
			throw new ReportedException(stringBuilder.ToString());
		}
	}

	/// <summary>
	/// In and out: hwparam is copied in, ioctl code 2 fills the block, and the result is copied
	/// back into hwparam.
	/// </summary>
	public void GetHardwareParam(ref VSCAN_HWPARAM hwparam)
	{
		IntPtr intPtr = Marshal.AllocHGlobal(Marshal.SizeOf(hwparam));
		Marshal.StructureToPtr(hwparam, intPtr, fDeleteOld: false);
		int num = VSCAN_Ioctl(_handle, 2u, intPtr);
		if (num != 0)
		{
			StringBuilder stringBuilder = new StringBuilder(64);
			VSCAN_GetErrorString(num, stringBuilder, 63u);
			throw new ReportedException(stringBuilder.ToString());
		}
		hwparam = (VSCAN_HWPARAM)Marshal.PtrToStructure(intPtr, typeof(VSCAN_HWPARAM));
		Marshal.FreeHGlobal(intPtr);
	}

	/// <summary>
	/// Same in-and-out pattern as GetHardwareParam, with ioctl code 11.
	/// </summary>
	public void GetApiVersion(ref VSCAN_API_VERSION apiVersion)
	{
		IntPtr intPtr = Marshal.AllocHGlobal(Marshal.SizeOf(apiVersion));
		Marshal.StructureToPtr(apiVersion, intPtr, fDeleteOld: false);
		int num = VSCAN_Ioctl(_handle, 11u, intPtr);
		if (num != 0)
		{
			StringBuilder stringBuilder = new StringBuilder(64);
			VSCAN_GetErrorString(num, stringBuilder, 63u);
			throw new ReportedException(stringBuilder.ToString());
		}
		apiVersion = (VSCAN_API_VERSION)Marshal.PtrToStructure(intPtr, typeof(VSCAN_API_VERSION));
		Marshal.FreeHGlobal(intPtr);
	}

	/// <summary>
	/// Same in-and-out pattern for a single byte, with ioctl code 5.
	/// </summary>
	public void GetByteParam(ref byte bRepeat)
	{
		IntPtr intPtr = Marshal.AllocHGlobal(Marshal.SizeOf(bRepeat));
		Marshal.StructureToPtr(bRepeat, intPtr, fDeleteOld: false);
		int num = VSCAN_Ioctl(_handle, 5u, intPtr);
		if (num != 0)
		{
			StringBuilder stringBuilder = new StringBuilder(64);
			VSCAN_GetErrorString(num, stringBuilder, 63u);
			throw new ReportedException(stringBuilder.ToString());
		}
		bRepeat = (byte)Marshal.PtrToStructure(intPtr, typeof(byte));
		Marshal.FreeHGlobal(intPtr);
	}

	/// <summary>
	/// One way only: filter is copied out for ioctl code 6 and nothing is read back. SetBlockParam4
	/// and SetBlockParam13 follow the same pattern with codes 4 and 13.
	/// </summary>
	public void SetBlockParam6(VSCAN_CODE_MASK filter)
	{
		IntPtr intPtr = Marshal.AllocHGlobal(Marshal.SizeOf(filter));
		Marshal.StructureToPtr(filter, intPtr, fDeleteOld: false);
		int num = VSCAN_Ioctl(_handle, 6u, intPtr);
		if (num != 0)
		{
			StringBuilder stringBuilder = new StringBuilder(64);
			VSCAN_GetErrorString(num, stringBuilder, 63u);
			throw new ReportedException(stringBuilder.ToString());
		}
		Marshal.FreeHGlobal(intPtr);
	}

	public void SetBlockParam4(VSCAN_BTR filter)
	{
		IntPtr intPtr = Marshal.AllocHGlobal(Marshal.SizeOf(filter));
		Marshal.StructureToPtr(filter, intPtr, fDeleteOld: false);
		int num = VSCAN_Ioctl(_handle, 4u, intPtr);
		if (num != 0)
		{
			StringBuilder stringBuilder = new StringBuilder(64);
			VSCAN_GetErrorString(num, stringBuilder, 63u);
			throw new ReportedException(stringBuilder.ToString());
		}
		Marshal.FreeHGlobal(intPtr);
	}

	/// <summary>
	/// The integer travels as the pointer value itself, so no memory is allocated. The other
	/// SetParam methods differ only in the ioctl code.
	/// </summary>
	public void SetParam3Int(int rate)
	{
		int num = VSCAN_Ioctl(_handle, 3u, new IntPtr(rate));
		if (num != 0)
		{
			StringBuilder stringBuilder = new StringBuilder(64);
			VSCAN_GetErrorString(num, stringBuilder, 63u);
			throw new ReportedException(stringBuilder.ToString());
		}
	}

	public void SetParam10Int(int conn)
	{
		int num = VSCAN_Ioctl(_handle, 10u, new IntPtr(conn));
		if (num != 0)
		{
			StringBuilder stringBuilder = new StringBuilder(64);
			VSCAN_GetErrorString(num, stringBuilder, 63u);
			throw new ReportedException(stringBuilder.ToString());
		}
	}

	public void SetParam7Int(int conn)
	{
		int num = VSCAN_Ioctl(_handle, 7u, new IntPtr(conn));
		if (num != 0)
		{
			StringBuilder stringBuilder = new StringBuilder(64);
			VSCAN_GetErrorString(num, stringBuilder, 63u);
			throw new ReportedException(stringBuilder.ToString());
		}
	}

	public void SetParam9Int(int conn)
	{
		int num = VSCAN_Ioctl(_handle, 9u, new IntPtr(conn));
		if (num != 0)
		{
			StringBuilder stringBuilder = new StringBuilder(64);
			VSCAN_GetErrorString(num, stringBuilder, 63u);
			throw new ReportedException(stringBuilder.ToString());
		}
	}

	public void SetParam1Int(int mode)
	{
		int num = VSCAN_Ioctl(_handle, 1u, new IntPtr(mode));
		if (num != 0)
		{
			StringBuilder stringBuilder = new StringBuilder(64);
			VSCAN_GetErrorString(num, stringBuilder, 63u);
			throw new ReportedException(stringBuilder.ToString());
		}
	}

	public void SetParam8Int(int mode)
	{
		int num = VSCAN_Ioctl(_handle, 8u, new IntPtr(mode));
		if (num != 0)
		{
			StringBuilder stringBuilder = new StringBuilder(64);
			VSCAN_GetErrorString(num, stringBuilder, 63u);
			throw new ReportedException(stringBuilder.ToString());
		}
	}

	/// <summary>
	/// Lays out all filters back to back in one block and passes its start with ioctl code 12.
	/// filters must be non-empty, because filters[0] gives the element size.
	/// </summary>
	public void SendCanFilters(CanFilter[] filters)
	{
		IntPtr intPtr = Marshal.AllocHGlobal(Marshal.SizeOf(filters[0]) * filters.Length);
		IntPtr intPtr2 = intPtr;
		IntPtr ptr = intPtr2;
		for (int index2 = 0; index2 < filters.Length; index2++)
		{
			Marshal.StructureToPtr(filters[index2], ptr, fDeleteOld: false);
			// Pointer arithmetic through long moves ahead one structure size to the next slot.
			ptr = (IntPtr)((long)ptr + Marshal.SizeOf(filters[0]));
		}
		int num = VSCAN_Ioctl(_handle, 12u, intPtr2);
		if (num != 0)
		{
			StringBuilder stringBuilder = new StringBuilder(64);
			VSCAN_GetErrorString(num, stringBuilder, 63u);
			throw new ReportedException(stringBuilder.ToString());
		}
		Marshal.FreeHGlobal(intPtr2);
	}

	public void SetBlockParam13(ExtendedConfig filter)
	{
		IntPtr intPtr = Marshal.AllocHGlobal(Marshal.SizeOf(filter));
		Marshal.StructureToPtr(filter, intPtr, fDeleteOld: false);
		int num = VSCAN_Ioctl(_handle, 13u, intPtr);
		if (num != 0)
		{
			StringBuilder stringBuilder = new StringBuilder(64);
			VSCAN_GetErrorString(num, stringBuilder, 63u);
			throw new ReportedException(stringBuilder.ToString());
		}
		Marshal.FreeHGlobal(intPtr);
	}
}
