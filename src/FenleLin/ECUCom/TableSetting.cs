using System.Collections.Generic;
using System.Xml;

namespace FenleLin.ECUCom
{
    /// <summary>
    /// The value of a DynamicTable setting: ECUSettingDynamicTable under the names its callers use.
    /// X, Y and Z are ecw(), ecx() and ecy(); the pages (one per Z cell) are edt().
    /// </summary>
    public class TableSetting : ECUSettingDynamicTable
    {
        public TableSetting(ECUSetting parentSetting) : base(parentSetting) { }

        public static int ecp { get { return MemSizeForDefinition; } }

        public ECUSetting GetSetting() { return this.ParentSetting; }

        public ECUSettingDynamicTable_AxisList ecw() { return this.XAxis; }
        public ECUSettingDynamicTable_AxisList ecx() { return this.YAxis; }
        public ECUSettingDynamicTable_AxisList ecy() { return this.ZAxis; }
        public ECUSettingDynamicTable_AxisList GetZAxisSize() { return this.ZAxis; }
        public int ecv() { return this.MaxZAxisSize; }

        public ECUSettingDynamicTable_AxisList GetColumnHeader() { return this.XAxis; }
        public ECUSettingDynamicTable_AxisList GetRowHeader() { return this.YAxis; }
        public ECUSettingDynamicTable_AxisList GetOutputHeader() { return this.ZAxis; }
        public List<ECUSettingDynamicTable_TableData> GetRows() { return this.TablePages; }

        public ECUSettingDynamicTable_AxisList GetColumnAxis() { return this.XAxis; }
        public ECUSettingDynamicTable_AxisList GetRowAxis() { return this.YAxis; }
        public ECUSettingDynamicTable_AxisList GetSelectorAxis() { return this.ZAxis; }
        public int GetChannelIndex() { return this.ZAxis.AxisDataSource; }
        public void SetChannelIndex(int index) { this.ZAxis.AxisDataSource = index; }

        public List<ECUSettingDynamicTable_TableData> edt() { return this.TablePages; }
        public List<ECUSettingDynamicTable_TableData> GetTables() { return this.TablePages; }
        public List<ECUSettingDynamicTable_TableData> getDynamicTable() { return this.TablePages; }
        public List<ECUSettingDynamicTable_TableData> GetConfigurationTables() { return this.TablePages; }
        public List<ECUSettingDynamicTable_TableData> DynamicTables { get { return this.TablePages; } }
        public List<ECUSettingDynamicTable_TableData> GetZAxis() { return this.TablePages; }
        public ECUSettingDynamicTable_TableData edu() { return this.GetNewClearTablePage; }

        public int GetZAxisAddr() { return this.AxisPageMemAddr; }
        public void SetZAxisAddr(int addr) { this.AxisPageMemAddr = addr; }
        public int GetDefMemSize() { return this.AxisDefSizeInECUMemory; }
        public bool IsNotLoaded() { return this.ZAxis.AxisCellCount == 0 || this.TablePages.Count == 0; }

        public bool eec(ref byte[] buffer, int offset) { return this.LoadFromByteArray(ref buffer, offset); }
        public bool eeg(ref byte[] buffer, int offset) { return this.SaveToByteArray(ref buffer, offset); }
        public void eeh(XmlWriter writer) { this.SerializeToXML(writer); }
    }
}
