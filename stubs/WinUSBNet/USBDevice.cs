// Stands in for MadWizard.WinUSBNet (WinUSB device access on Windows). There is no WinUSB here:
// no device is ever found. GetDevices gives an empty list and GetSingleDevice gives null, which
// the callers report as "no target"; the members of a device exist only so the callers compile.
using System;

namespace MadWizard.WinUSBNet
{
    public class USBDeviceInfo
    {
        public string DevicePath { get; private set; }
    }

    public class USBDeviceDescriptor
    {
        public string SerialNumber { get; private set; }
    }

    public class USBPipe
    {
        public int Read(byte[] buffer, int offset, int length)
        {
            throw new InvalidOperationException("No WinUSB device.");
        }

        public void Write(byte[] buffer, int offset, int length)
        {
            throw new InvalidOperationException("No WinUSB device.");
        }
    }

    public class USBInterface
    {
        public USBPipe InPipe { get; private set; }
        public USBPipe OutPipe { get; private set; }
    }

    public class USBDevice : IDisposable
    {
        private USBDevice()
        {
        }

        public USBDeviceDescriptor Descriptor { get; private set; }

        public USBInterface[] Interfaces { get; private set; }

        /// <summary>Devices with the given interface GUID: none.</summary>
        public static USBDeviceInfo[] GetDevices(string guidString)
        {
            return new USBDeviceInfo[0];
        }

        /// <summary>The one device with the given interface GUID, or null: always null.</summary>
        public static USBDevice GetSingleDevice(string guidString)
        {
            return null;
        }

        public void Dispose()
        {
        }
    }
}
