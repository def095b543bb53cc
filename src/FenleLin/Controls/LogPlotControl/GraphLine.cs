/*
 * Groups a chNr value, a firstDataPtr index and a pointList of drawing points that starts null.
 */
using System.Drawing;

namespace FenleLin.Controls.LogPlotControl
{
    public class GraphLine
    {
        public int chNr;
        public int firstDataPtr;
        public Point[] pointList = null;
    }
}
