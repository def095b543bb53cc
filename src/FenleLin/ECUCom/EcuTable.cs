using System.Collections.Generic;

namespace FenleLin.ECUCom
{
    /// <summary>
    /// The value of a List setting: SettingListInt16 under the names its callers use.
    /// </summary>
    public class EcuTable : SettingListInt16
    {
        public EcuTable(ushort Size, double Scale, ECUSetting parent) : base(Size, Scale, parent) { }

        public int GetLength() { return this.Size; }
        public int GetRawValue(int X) { return this.ValueIntNoScaleNativeUnit(X); }
        public int qpu(int X) { return this.ValueIntNoScaleNativeUnit(X); }
        public double GetScaledValue(int X) { return this.ValueNativeUnit(X); }
        public void SetScaledValue(int X, double value) { this.SetValueNativeUnit(X, value); }
        public void ReadFromBytes(ref byte[] buffer, uint offset) { this.LoadFromByteArray(ref buffer, offset); }
        public void WriteToBytes(ref byte[] buffer, int offset) { this.SaveToByteArray(ref buffer, offset); }
        public List<double> GetValues(int length) { return this.createNewList(length); }
        public List<double> GetScaledValues(int length) { return this.createNewListNative(length); }
        public void SetValues(List<double> values) { this.setFromList(values); }
        public double[,] ToGrid(int Xsize, int Ysize) { return this.get2DArrayCopy(Xsize, Ysize); }
    }
}
