namespace FenleLin.ECUCom
{
    /// <summary>
    /// The value of a List setting: SettingListInt16 under the name its callers use.
    /// </summary>
    public class EcuTable : SettingListInt16
    {
        public EcuTable(ushort Size, double Scale, ECUSetting parent) : base(Size, Scale, parent) { }
    }
}
