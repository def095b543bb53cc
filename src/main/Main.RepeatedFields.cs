/*
 * Holds the form's shared handlers for realtime data, settings, predefined tuning files and
 * freeze-frame data, which the settings pages read while building their controls.
 */
using System.Drawing.Text;
using System.IO.Compression;
using System.Windows.Forms;
using System.Windows.Forms.DataVisualization.Charting;
using CrossingChartsLibrary;
using FTD2XX_NET;
using FenleLin;
using FenleLin.ECUCom;
using FenleLin.ECUCtrlReports;
using FenleLin.ECUGuiCtrl;
using FenleLin.PIDAnalyzer;
using FenleLin.PlaybackControl;
using FenleLin.PluginSystem;
using FenleLin.Telemetry;
using CaltaVex;

namespace main
{
    public partial class Main : Form
    {
        public ECURealtimeDataHandler realtimeDataHandler;
        public ECUSettingsHandler settingsHandler;
        private PredefLoader predefHandler;
        private ECUFreezeFrameDataHandler freezeFrameHandler;

        /// <summary>
        /// Read during page construction; when true, the feed-forward setup combo also offers the
        /// automatic setup option.
        /// </summary>
        public static bool IsDevBuild;
    }
}
