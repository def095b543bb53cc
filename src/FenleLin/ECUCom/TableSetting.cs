using System;
using System.Collections.Generic;

namespace FenleLin.ECUCom
{
    /// <summary>
    /// The value of a DynamicTable setting: ECUSettingDynamicTable with the members its callers
    /// add to it (nearest-cell modes, cell-change lists, clipboard paste).
    /// </summary>
    public class TableSetting : ECUSettingDynamicTable
    {
        public TableSetting(ECUSetting parentSetting) : base(parentSetting) { }

        public bool IsNotLoaded() { return this.ZAxis.AxisCellCount == 0 || this.TablePages.Count == 0; }

        // Interpolation modes, bits of tableSettingsBits: step (0x01 X, 0x02 Y, 0x04 Z, as in
        // ECUSettingDynamicTable) and nearest (0x08 X, 0x10 Y, 0x20 Z).
        private bool GetModeBit(int mask) { return (this.tableSettingsBits & mask) != 0; }
        private void SetModeBit(int mask, bool value) { if (value) { this.tableSettingsBits |= mask; } else { this.tableSettingsBits &= ~mask; } }
        public bool GetNearestModeXAxis() { return GetModeBit(0x08); }
        public void SetNearestModeXAxis(bool value) { SetModeBit(0x08, value); }
        public bool GetNearestModeYAxis() { return GetModeBit(0x10); }
        public void SetNearestModeYAxis(bool value) { SetModeBit(0x10, value); }
        public bool GetNearestModeZAxis() { return GetModeBit(0x20); }
        public void SetNearestModeZAxis(bool value) { SetModeBit(0x20, value); }

        public bool RefitTable() { return this.ParentSetting.ParentSettingsHandler.DynamicMemoryHandler.RefitTableAfterResize(this); }

        /// <summary>
        /// A change of one cell: CellToChangeObject under the name its callers use, with the cell
        /// as Column (x) and Row (y).
        /// </summary>
        public class TableCellDelta : CellToChangeObject
        {
            public TableCellDelta(int column, int row, double multiplier, double adder) : base(column, row, multiplier, adder) { }
            public TableCellDelta(int column, int row, double setToVal) : base(column, row, setToVal) { }
            public int Column { get { return this.XPos; } }
            public int Row { get { return this.YPos; } }
        }

        private static List<TableCellDelta> ToDeltas(List<CellToChangeObject> cells)
        {
            return cells.ConvertAll(c => c.Operation == CellToChangeObject.CellChangeOperation.SET ? new TableCellDelta(c.XPos, c.YPos, c.setVal) : new TableCellDelta(c.XPos, c.YPos, c.multiplier, c.adder));
        }

        public List<TableCellDelta> GetAutotuneDeltas(bool liveAutotune, int maxCorrLevel) { return ToDeltas(this.AutotuneAutoTuneCurrentVE(liveAutotune, maxCorrLevel)); }
        public void ApplyDeltas(List<TableCellDelta> cells, int activePage, bool dontChangeLockedCells, bool markAsChanged) { this.ApplyChangeList(cells.ConvertAll<CellToChangeObject>(c => c), activePage, dontChangeLockedCells, markAsChanged); }

        /// <summary>
        /// The table cell nearest the current values of the X and Y axis channels.
        /// </summary>
        public List<TableCellDelta> GetClosestCellDeltas() { return ToDeltas(this.GetCellClosestToCurrentValues()); }

        /// <summary>
        /// Cell changes from the clipboard text as a spreadsheet copies it: one table row (y) per
        /// line, from firstRow up, and the cells of a line (x from 0) split by tabs. Each number
        /// sets its cell, or with addToCells is added to it; text that is not a number leaves its
        /// cell out.
        /// </summary>
        public List<TableCellDelta> pasteFromClipboard(bool addToCells, int firstRow)
        {
            List<TableCellDelta> cells = new List<TableCellDelta>();
            string text = System.Windows.Forms.Clipboard.GetText();
            string[] lines = text.Replace("\r\n", "\n").Split('\n');
            for (int y = 0; y < lines.Length; y++)
            {
                string[] items = lines[y].Split('\t');
                for (int x = 0; x < items.Length; x++)
                {
                    double value;
                    if (!double.TryParse(items[x].Trim(), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.CurrentCulture, out value))
                        continue;
                    cells.Add(addToCells ? new TableCellDelta(x, firstRow + y, 1.0, value) : new TableCellDelta(x, firstRow + y, value));
                }
            }
            return cells;
        }


        /// <summary>
        /// Two table menu actions of DynamicTableGrid whose labels are hidden strings and whose
        /// bodies stand nowhere in the tree: what they do cannot be told, so they refuse.
        /// </summary>
        public void eer() { throw new NotSupportedException("This table action is not in this build."); }
        public void ees() { throw new NotSupportedException("This table action is not in this build."); }
    }
}
