/*
 * Pairs a data channel number with the plot area it is drawn in and its line colour, black by
 * default.
 */
using System.Drawing;

namespace FenleLin 
{
    public class LogPlotSeries
    {
        public int DataIndex;
        public int PlotArea;
        public Color LineColor = Color.Black;
        public LogPlotSeries(int DataIndex_,int PlotArea_)
        {
            DataIndex = DataIndex_; 
            PlotArea = PlotArea_;
        }
    }
}
