/*
 * Holds one channel's plot settings (data index, plot area, line colour, size range in percent,
 * zero value, full scale, auto-range flag and sort order) in a form XmlSerializer can write and
 * read back. Defaults come from GetDefault, which gives channels listed in a fixed index table
 * their own narrow size band instead of the full 0 to 100 range.
 */
using System;
using System.Xml;
using System.Xml.Serialization;
using System.Windows.Forms;

namespace FenleLin.Controls.LogPlotControl
{
    public class SavedGraphSettings
    {
        int _dataIndex = 0;
        int _plotArea = 0;
        System.Drawing.Color _lineColor;
        double _minSizeProcent = 0;
        double _maxSizeProcent;
        double _zeroValue = 0;
        double _fullScale;
        bool _autoRange;
        int _sortIndex = -1;

        /// <summary>
        /// GetDefault(int) reads this by position, and each position maps to a size band, so
        /// reordering the entries changes the defaults.
        /// </summary>
        static int[] dynBoostDataIndexes = {341, 656, 857, 948, 275, 265, 874, 1041, 452, 324,
                                            663, 749, 647, 1133, 1559, 467, 595, 1590,1621,531,
                                            783, 605, 1829, 1162, 815, 492, 502, 1171, 541, 1804,
                                            583, 1449, 654 };


        /// <summary>
        /// XmlSerializer needs a parameterless constructor to read settings back.
        /// </summary>
        public SavedGraphSettings()
        {

        }
        /// <summary>
        /// Copies all nine properties; each one is a value type, so the copy shares nothing with
        /// val.
        /// </summary>
        public SavedGraphSettings(SavedGraphSettings val)
        {
            DataIndex = val.DataIndex;
            PlotArea = val.PlotArea;
            LineColor = val.LineColor;
            MinSizeProcent = val.MinSizeProcent;
            MaxSizeProcent = val.MaxSizeProcent;
            ZeroValue = val.ZeroValue;
            FullScale = val.FullScale;
            AutoRange = val.AutoRange;
            SortIndex = val.SortIndex;
        }
        
           
        public SavedGraphSettings(int dataIndex, int plotArea, System.Drawing.Color lineColor, double minSizeProscent, double maxSizeProcent, double ZeroValue_, double FullScale_, bool AutoRange_, int SortIndex_)
        {
            this.DataIndex = dataIndex;
            this.PlotArea = plotArea;
            this.LineColor = lineColor;
            this.MinSizeProcent = minSizeProscent;
            this.MaxSizeProcent = maxSizeProcent;
            this.ZeroValue = ZeroValue_;
            this.FullScale = FullScale_;
            this.AutoRange = AutoRange_;
            this.SortIndex = SortIndex_;
        }

        public int DataIndex { get => _dataIndex; set => _dataIndex = value; }
        public int PlotArea { get => _plotArea; set => _plotArea = value; }
        /// <summary>
        /// The colour is written and read through the Helpers.XmlColor type as its XML element.
        /// </summary>
        [XmlElement(Type = typeof(Helpers.XmlColor))]
        public System.Drawing.Color LineColor { get => _lineColor; set => _lineColor = value; }
        public double MinSizeProcent { get => _minSizeProcent; set => _minSizeProcent = value; }
        public double MaxSizeProcent { get => _maxSizeProcent; set => _maxSizeProcent = value; }
        public double ZeroValue { get => _zeroValue; set => _zeroValue = value; }
        public double FullScale { get => _fullScale; set => _fullScale = value; }
        public bool AutoRange { get => _autoRange; set => _autoRange = value; }

        public int SortIndex { get => _sortIndex; set => _sortIndex = value; }

        public static SavedGraphSettings GetDefault()
        {
            return new SavedGraphSettings(0, 0, System.Drawing.Color.Transparent, 0, 100, 0, 100, true , -1);
        }
        public static SavedGraphSettings GetDefault(int dataIndex)
        {
            double minSizeProcent = 0;
            double maxSizeProcent = 100;
            // The loop does not stop at a match, so the last matching position wins. Position i
            // gives a band starting at (i % 9) * 10 + 2 and 5 wide: i = 0 gives 2 to 7, i = 10
            // gives 12 to 17, and i = 32 gives 52 to 57.
            for (int i = 0; i < dynBoostDataIndexes.Length; i++)
            {
                if (dataIndex == dynBoostDataIndexes[i])
                {
                    minSizeProcent = ((i % 9) * 10) + 2;
                    maxSizeProcent = minSizeProcent + 5;
                }
            }
            return new SavedGraphSettings(dataIndex, 
                0, 
                System.Drawing.Color.Transparent, 
                minSizeProcent, 
                maxSizeProcent,
                0, 
                100, 
                true,
                -1); 
        }


    }
}
