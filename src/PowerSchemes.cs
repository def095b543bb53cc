/*
 * Lists Windows power schemes and switches the active one through PowrProf.dll. GetPowerSchemes
 * asks GetSchemeGuidAt for index 0, 1, 2 and so on until it gets Guid.Empty, reads each scheme's
 * name with GetFriendlyName, and flags the scheme equal to the active GUID read once before the
 * loop. IsActiveScheme returns at once if the scheme is already active. Otherwise it calls
 * IsSchemeActive, which calls PowerSetActiveScheme, ignores that result and judges success by
 * reading the active GUID again.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.InteropServices;

internal sealed partial class PowerSchemes {
	public static bool IsActiveScheme(Guid scheme) {
		if (NativePowerApi.GetActiveSchemeGuid() == scheme) {
			return true;
		}
		NativePowerApi.IsSchemeActive(scheme);
		return NativePowerApi.GetActiveSchemeGuid() == scheme;
	}
	public static List<KeyedFlag> GetPowerSchemes() {
		Guid scheme;
		uint index;
		List<KeyedFlag> schemes;
		Guid activeScheme = NativePowerApi.GetActiveSchemeGuid();
		index = 0u;
		schemes = new List<KeyedFlag>(3);
		// Because this is a do-while, the Guid.Empty that ends the loop is never added. A real
		// scheme whose name read returns null is still added, with a null Label.
		do {
			scheme = NativePowerApi.GetSchemeGuidAt(index);
			if (scheme != Guid.Empty) {
				string name = NativePowerApi.GetFriendlyName(scheme);
				schemes.Add(new KeyedFlag {
					Id = scheme,
					Label = name,
					IsValid = (activeScheme == scheme)
				});
			}
			index++;
		}
		while (scheme != Guid.Empty);
		return schemes;
	}
	private sealed partial class NativePowerApi {
		[DllImport("PowrProf.dll", EntryPoint = "PowerEnumerate", CharSet = CharSet.Auto, SetLastError = true)]
		[return: MarshalAs(UnmanagedType.U4)]
		private static extern uint PowerEnumerate(IntPtr rootPowerKey, IntPtr schemeGuid, IntPtr subGroupGuid, PowerDataAccessor accessFlags, uint index, IntPtr buffer, ref uint bufferSize);
		[DllImport("PowrProf.dll", EntryPoint = "PowerReadFriendlyName", CharSet = CharSet.Auto, SetLastError = true)]
		[return: MarshalAs(UnmanagedType.U4)]
		private static extern uint PowerReadFriendlyName(IntPtr rootPowerKey, ref Guid schemeGuid, IntPtr subGroupGuid, IntPtr settingGuid, IntPtr buffer, ref uint bufferSize);
		[DllImport("PowrProf.dll", EntryPoint = "PowerSetActiveScheme", CharSet = CharSet.Auto, SetLastError = true)]
		[return: MarshalAs(UnmanagedType.U4)]
		private static extern uint PowerSetActiveScheme(IntPtr userRootPowerKey, ref Guid schemeGuid);
		[DllImport("PowrProf.dll", EntryPoint = "PowerGetActiveScheme", CharSet = CharSet.Auto, SetLastError = true)]
		[return: MarshalAs(UnmanagedType.U4)]
		private static extern uint PowerGetActiveScheme(IntPtr userRootPowerKey, ref IntPtr activeSchemeGuid);
		public static Guid GetSchemeGuidAt(uint index) {
			// 16 bytes is the size of a Guid. A result of 234 retries once with a buffer of the
			// size the call wrote back into bufferSize. A result of 259 leaves scheme as
			// Guid.Empty, which GetPowerSchemes treats as the end of the list. Any other nonzero
			// result throws Win32Exception with the last Win32 error.
			uint bufferSize = 16u;
			uint result = 0u;
			Guid scheme = Guid.Empty;
			IntPtr buffer = Marshal.AllocHGlobal((int)bufferSize);
			result = PowerEnumerate(IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, PowerDataAccessor.AccessScheme, index, buffer, ref bufferSize);
			if (result == 234u) {
				Marshal.FreeHGlobal(buffer);
				buffer = Marshal.AllocHGlobal((int)bufferSize);
				result = PowerEnumerate(IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, PowerDataAccessor.AccessScheme, index, buffer, ref bufferSize);
			}
			if (result == 0u) {
				scheme = (Guid)Marshal.PtrToStructure(buffer, typeof(Guid));
			}
			else if (result != 259u) {
				throw new Win32Exception(Marshal.GetLastWin32Error());
			}
			Marshal.FreeHGlobal(buffer);
			return scheme;
		}
		public static string GetFriendlyName(Guid scheme) {
			// Uses the same retry-once pattern starting from 255 bytes. The name is read as a
			// null-terminated UTF-16 string, and a result of 2 returns null instead of throwing.
			uint bufferSize = 255u;
			uint result = 0u;
			string name = null;
			IntPtr buffer = Marshal.AllocHGlobal((int)bufferSize);
			result = PowerReadFriendlyName(IntPtr.Zero, ref scheme, IntPtr.Zero, IntPtr.Zero, buffer, ref bufferSize);
			if (result == 234u) {
				Marshal.FreeHGlobal(buffer);
				buffer = Marshal.AllocHGlobal((int)bufferSize);
				result = PowerReadFriendlyName(IntPtr.Zero, ref scheme, IntPtr.Zero, IntPtr.Zero, buffer, ref bufferSize);
			}
			if (result == 0u) {
				name = Marshal.PtrToStringUni(buffer);
			}
			else {
				if (result != 2u) {
					throw new Win32Exception(Marshal.GetLastWin32Error());
				}
				name = null;
			}
			Marshal.FreeHGlobal(buffer);
			return name;
		}
		public static bool IsSchemeActive(Guid scheme) {
			if (PowerSetActiveScheme(IntPtr.Zero, ref scheme) == 0u) {
				return true;
			}
			return false;
		}
		public static Guid GetActiveSchemeGuid() {
			IntPtr buffer = Marshal.AllocHGlobal(16);
			Guid scheme = Guid.Empty;
			// The ref parameter lets the call replace buffer. Whatever pointer buffer then holds
			// is read as a Guid and freed, and a failed call returns Guid.Empty.
			if (PowerGetActiveScheme(IntPtr.Zero, ref buffer) == 0u) {
				scheme = (Guid)Marshal.PtrToStructure(buffer, typeof(Guid));
			}
			Marshal.FreeHGlobal(buffer);
			return scheme;
		}
	}
}
