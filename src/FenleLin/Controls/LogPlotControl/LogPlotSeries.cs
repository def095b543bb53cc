/*
 * Holds one plotted channel: its graph settings, the data handler it reads from and the shared
 * colour palette. The first constructor starts from the saved setup for the channel index, then
 * sets the index and, unless -1 is passed, the plot area. A stored colour of Transparent means
 * "use the palette colour", and LineColor translates this in both directions.
 */
using System.Collections.Generic;
using System.Drawing;

namespace FenleLin.Controls.LogPlotControl
{
	public partial class LogPlotSeries
	{
		
		public SavedGraphSettings GraphSettings = SavedGraphSettings.GetDefault();

		List<Color> graphLineColorList;
		public ILogPlotDataHandler LogDataHandler;

		/// <summary>
		/// Pixel height of this series at the plot's centre sample, set while drawing; the value
		/// list at the cursor is ordered by it.
		/// </summary>
		public double RelativeCompareValue;


		public LogPlotSeries(int DataIndex_, int PlotArea_, ILogPlotDataHandler LogDataHandler_, List<Color> graphLineColorList_)
		{
			GraphSettings = new SavedGraphSettings(main.Main.SavedGraphSetups.GetSetupForDataIndex(DataIndex_));
			GraphSettings.DataIndex = DataIndex_;
			if (PlotArea_ != (-1))
				GraphSettings.PlotArea = PlotArea_;

			LogDataHandler = LogDataHandler_;
			graphLineColorList = graphLineColorList_;
		}

		/// <summary>
		/// Starts from the default settings of the field initializer and copies only the listed
		/// settings; the handler and palette references are shared with the other series.
		/// </summary>
		public LogPlotSeries(LogPlotSeries other)
		{
			GraphSettings.DataIndex = other.GraphSettings.DataIndex;
			GraphSettings.PlotArea = other.GraphSettings.PlotArea;
			GraphSettings.LineColor = other.GraphSettings.LineColor;
			GraphSettings.MinSizeProcent = other.GraphSettings.MinSizeProcent;
			GraphSettings.MaxSizeProcent = other.GraphSettings.MaxSizeProcent;
			LogDataHandler = other.LogDataHandler;
			graphLineColorList = other.graphLineColorList;
			GraphSettings.ZeroValue = other.GraphSettings.ZeroValue;
			GraphSettings.FullScale = other.GraphSettings.FullScale;
			GraphSettings.AutoRange = other.GraphSettings.AutoRange;
		}

		public Color LineColor
		{
		    get { if (GraphSettings.LineColor == Color.Transparent) return LineColorDefault; else return GraphSettings.LineColor; }
		    set
		    {
		        // Choosing the palette colour stores Transparent, so the getter keeps returning
		        // the palette entry even if DataIndex changes later.
		        if (value == LineColorDefault)
		            GraphSettings.LineColor = Color.Transparent;
		        else
		            GraphSettings.LineColor = value;
		    }
		}

	    public Color LineColorDefault
		{
			get
			{
				if (graphLineColorList == null)
					return Color.Black;

				// The palette wraps: DataIndex 7 with a 5-colour palette gives entry 2.
				return graphLineColorList[GraphSettings.DataIndex % graphLineColorList.Count];
			}
		}

		public override string ToString()
		{
			// An invalid channel shows as "-" instead of a name.
			if (LogDataHandler.IsChValid(GraphSettings.DataIndex))
				return LogDataHandler.GetChName(GraphSettings.DataIndex);
			else
				return "-";
		}
	}

}
