/*
 * Plain value struct holding two bytes, Btr0 and Btr1, copied on assignment.
 */
namespace VSCom.CanApi
{
    public struct VSCAN_BTR
    {
        public byte Btr0;
        public byte Btr1;
    }
}
