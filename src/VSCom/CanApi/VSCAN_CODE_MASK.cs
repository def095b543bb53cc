/*
 * Plain value struct pairing a 32-bit unsigned code with a 32-bit unsigned mask.
 */
namespace VSCom.CanApi
{
    public struct VSCAN_CODE_MASK
    {
        public uint Code;
        public uint Mask;
    }
}
