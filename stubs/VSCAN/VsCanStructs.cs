// Stands in for the structures of the VSCAN CAN adapter API (vs_can_api) that VsCanDevice passes
// to the native library. The native library is not here, so VsCanDevice's first call (VSCAN_Open)
// fails with DllNotFoundException: no adapter. The project reads and sets none of these fields,
// so the structures carry none; the project's own VSCAN_BTR and VSCAN_CODE_MASK stay in src/VSCom.
namespace VSCom.CanApi
{
    /// <summary>A CAN message (VSCAN_Read / VSCAN_Write).</summary>
    public struct VSCAN_MSG
    {
    }

    /// <summary>Adapter hardware parameters (ioctl 2).</summary>
    public struct VSCAN_HWPARAM
    {
    }

    /// <summary>Library version (ioctl 11).</summary>
    public struct VSCAN_API_VERSION
    {
    }

    /// <summary>One entry of the message filter list (ioctl 12).</summary>
    public struct CanFilter
    {
    }

    /// <summary>The block passed with ioctl 13.</summary>
    public struct ExtendedConfig
    {
    }
}
