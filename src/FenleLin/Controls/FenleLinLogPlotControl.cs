/*
 * Draws a stack of time-series plot areas from an ILogPlotDataHandler. Around them it adds an
 * overview strip, an optional second "compare" log drawn dashed, value-based highlight bands,
 * drag-race style timeslip markers and a per-area list of channel values, and it turns mouse,
 * keyboard and context-menu input into scrolling, zooming, selection and channel edits. Horizontal
 * state is held in firstPt (the leftmost sample drawn) and StepSize (pixels per sample).
 * CalcPlotAreas lays out the rectangles that OnPaint and every hit test then share. Interactions
 * only set the redrawNeeded flag, and the 33 ms redrawTimer turns that into a single Invalidate,
 * so bursts of input cost one repaint. While paused, the sample under the cursor is copied into
 * the freeze-frame handler through UpdateFreezeFrameData.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.ComponentModel;
using System.Collections.Generic;
using FenleLin.Misc;
using main;
using FenleLin.Dialogs;
using FenleLin.Helpers;
using FenleLin.Controls.LogPlotControl;
using FenleLin.Properties;
using System.Drawing.Drawing2D;
using TelveFen;
using FenleLin.ECUCom;

namespace FenleLin.Controls
{
    /// <summary>
    /// Everything here runs on the UI thread: the three System.Windows.Forms timers raise Tick on
    /// the thread that owns the control, so the timers, the mouse handlers and OnPaint never run at
    /// the same time.
    /// </summary>
    public class FenleLinLogPlotControl : UserControl
    {
        /// <summary>
        /// When true, the live button reads "Not connected" on a yellow fill, and clicking it no
        /// longer toggles FollowLatestData or pauses the data handler.
        /// </summary>
        public bool DisablePauseButton { get; set; }
        /// <summary>
        /// Operators for ValueCompare. Both the highlight bands in OnPaint and FindNextHighlight
        /// use them; the member names are kept exactly as spelled because other code refers to
        /// them.
        /// </summary>
        public enum HightlightOperators
        {
            EQUAL, NOTEQUAL, GREATERTHAN, LESSTHAN, GRATHEROREQUAL, LESSORQEUAL
        }

        /// <summary>
        /// Holds the area count and the channel bindings. PlotAreaCount and PlotChannels read and
        /// write through this object, so assigning a new LogPageGraphSetup replaces both at once,
        /// but the layout is not recalculated by that assignment.
        /// </summary>
        public FenleLin.Dialogs.LogPageGraphSetup LogGraphSetup = new FenleLin.Dialogs.LogPageGraphSetup();
        /// <summary>
        /// The setter recalculates the layout at once, so after any assignment plotAreas holds
        /// exactly this many rectangles; the constructor relies on this to have two areas before
        /// the first paint.
        /// </summary>
        public int PlotAreaCount // Local handler
        {
            get { return LogGraphSetup.PlotAreaCount; }
            set { LogGraphSetup.PlotAreaCount = value; CalcPlotAreas(); }
        }
        /// <summary>
        /// Hidden from the designer. The setter only swaps the list reference; it neither
        /// recalculates the layout nor requests a redraw, so callers invalidate afterwards.
        /// </summary>
        [Browsable(false), EditorBrowsable(EditorBrowsableState.Never), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)] // Local handler
        public List<LogPlotSeries> PlotChannels
        {
            get { return LogGraphSetup.ChannelBindings; }
            set { LogGraphSetup.ChannelBindings = value; }
        }
        /// <summary>
        /// Preset StepSize values in ascending order. The Up/Down key handling uses Array.Find and
        /// FindLast on this array and depends on the ascending order; the Zoom context menu lists
        /// the same values.
        /// </summary>
        static double[] stdZoomLevels = { 0.25, 0.5, 1, 2, 4, 8, 16, 32 };

        /// <summary>
        /// Four fonts are created once per control and disposed in Dispose; OnPaint and the helpers
        /// only borrow them.
        /// </summary>
        Font plotValueFont2 = new Font("Inconsolata-ExtraBold", 6.75f);
        Font plotValueFont = new Font("Inconsolata-ExtraBold", 8.0f);
        Font plotNameFont = new Font("Inconsolata-ExtraBold", 8.0f, FontStyle.Bold);
        Font timeSlipFont = new Font("Inconsolata-ExtraBold", 6.75f);


        /// <summary>
        /// Assigned from outside. freezeFrameHandler is checked for null before use; rtDataHandler
        /// is indexed by channel number to format grid-line labels and selection statistics;
        /// settingsHandler and autoTuner are used only by the selection menu actions.
        /// </summary>
        public ECUFreezeFrameDataHandler freezeFrameHandler = null; // Src handler
        public ECUAutoTune autoTuner = null; // Src handler
        public ECUSettingsHandler settingsHandler = null; // Src handler
        public ECURealtimeDataHandler rtDataHandler = null; // Src handler

        /// <summary>
        /// Second log overlaid as dashed lines. Whether it is null also decides whether
        /// CalcPlotAreas reserves the compare scroll bar and a second row of timeslip labels.
        /// </summary>
        FilePlotLogHandler compareFileDataLogHandler = null; // Local handler
        /// <summary>
        /// Added to a main-log sample index to get the compare-log index: with an offset of -20,
        /// main sample 100 is drawn against compare sample 80.
        /// </summary>
        private int fileCompareOffset = 0;             // Local handler

        /// <summary>
        /// Main data source. It stays null until the LogDataHandler property is set, and OnPaint,
        /// OnMouseMove and OnMouseDown return early while it is null.
        /// </summary>
        private ILogPlotDataHandler logDataHandler = null; // Src handler

        /// <summary>
        /// Index of the sample drawn at the left edge. Sample firstPt + i is drawn at x =
        /// plotArea.X + i * StepSize.
        /// </summary>
        int firstPt = 0;
        /// <summary>
        /// One rectangle per plot area, top to bottom. The list index equals GraphSettings.PlotArea
        /// of the channels drawn in it.
        /// </summary>
        List<Rectangle> plotAreas = new List<Rectangle>(); // local data
        /// <summary>
        /// Click target of the live/paused button. It is written only while painting a handler that
        /// supports realtime data and stays empty otherwise, so the button test in
        /// MouseClickMoveHandler never matches.
        /// </summary>
        private Rectangle liveTextRect = new Rectangle(0, 0, 0, 0); // local data

        /// <summary>
        /// When true, each paint recentres on the newest sample and the freeze frame is marked
        /// invalid.
        /// </summary>
        private bool followLatestData = true;        // local handling

        private System.ComponentModel.IContainer components = null;

        public FenleLinLogPlotControl()
        {
            // The designer-style setup runs first so the style flags below apply to a fully
            // initialised control.
            InitializeComponent();
            // User painting, a full redraw on resize, painting only in WM_PAINT and optimised
            // double buffering together give flicker-free custom drawing without a separate
            // background erase.
            this.SetStyle(ControlStyles.UserPaint, true);
            this.SetStyle(ControlStyles.ResizeRedraw, true);
            this.SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            this.SetStyle(ControlStyles.OptimizedDoubleBuffer, true);


            // Four pixels per sample. This is one of stdZoomLevels, so the Zoom menu shows "4 x"
            // checked instead of a custom entry.
            StepSize = 4;
            // Goes through the property setter, which runs CalcPlotAreas; the rectangles are
            // computed again in OnResize once the control has its real size.
            PlotAreaCount = 2;
            // This colour fills the whole client rectangle before the plot areas are painted over
            // it, so it shows as the border and the gaps between areas.
            FrameColor = Color.Green;

            // init lists
            graphLineColorList.Add(Color.FromArgb(207, 0, 0));
            // Palette handed to every new LogPlotSeries. The list is static, so all instances of
            // the control share it.
            graphLineColorList.Add(Color.FromArgb(0, 207, 138));
            graphLineColorList.Add(Color.FromArgb(165, 0, 207));
            graphLineColorList.Add(Color.FromArgb(207, 110, 0));
            graphLineColorList.Add(Color.FromArgb(0, 193, 207));
            graphLineColorList.Add(Color.FromArgb(207, 0, 138));
            graphLineColorList.Add(Color.FromArgb(207, 165, 0));
            graphLineColorList.Add(Color.FromArgb(0, 138, 207));
            graphLineColorList.Add(Color.FromArgb(207, 0, 55));
            graphLineColorList.Add(Color.FromArgb(193, 207, 0));
            graphLineColorList.Add(Color.FromArgb(0, 83, 207));
            graphLineColorList.Add(Color.FromArgb(83, 207, 0));
            graphLineColorList.Add(Color.FromArgb(0, 28, 207));

            // While a left-drag is active in the plot, each 100 ms tick scrolls by dragStepSize
            // samples, so holding the mouse still keeps scrolling.
            mouseDragTimer.Interval = 100;
            mouseDragTimer.Tick += MouseDragTimer;
            mouseDragTimer.Enabled = true;

            // Turns the hover flag MouseMoveSinceLastRedraw into a freeze-frame update at most
            // about 30 times a second.
            highlightValueTimer.Interval = 33;
            highlightValueTimer.Tick += HighlightValueTimer;
            highlightValueTimer.Enabled = true;

            // Converts the redrawNeeded flag into one Invalidate per tick, merging any number of
            // requests made within 33 ms.
            redrawTimer.Interval = 33;
            redrawTimer.Tick += RedrawTimer;
            redrawTimer.Enabled = true;
        }

        /// <summary>
        /// Replaces the channels of one plot area with the indexes in chList, leaving channels in
        /// other areas untouched. Indexes the handler rejects are skipped; repeated indexes in
        /// chList are added once per occurrence.
        /// </summary>
        public static void SetChannelListForPlotAreaNr(List<LogPlotSeries> plotChannels, ILogPlotDataHandler logDataHandler, List<int> chList, int plotAreaNr)
        {


            // Walks backwards so that removing an element never shifts an element that has not
            // been visited yet.
            for (int nr = plotChannels.Count; nr-- > 0; ) // remove items in selected area
            {
                if (plotChannels[nr].GraphSettings.PlotArea == plotAreaNr)
                {
                    plotChannels.Remove(plotChannels[nr]);
                }
            }

            foreach (int ch in chList)
            {
                // Only channels present in the handler are bound; invalid indexes are dropped
                // quietly, without any error.
                if (logDataHandler.IsChValid(ch))
                    plotChannels.Add(new LogPlotSeries(ch, plotAreaNr, logDataHandler, graphLineColorList));
            }
        }

        /// <summary>
        /// Returns the DataIndex of every channel in the given area, in list order; an area without
        /// channels gives an empty list, never null.
        /// </summary>
        public static List<int> GetChannelListForPlotAreaNr(List<LogPlotSeries> plotChannels, int plotAreaNr)
        {
            List<int> chList = new List<int>();

            foreach (LogPlotSeries plotCH in plotChannels)
            {
                if (plotCH.GraphSettings.PlotArea == plotAreaNr)
                {
                    chList.Add(plotCH.GraphSettings.DataIndex);
                }
            }
            return chList;
        }

        /// <summary>
        /// Hidden from the designer; it is set in code once the data source exists.
        /// </summary>
        [Browsable(false), EditorBrowsable(EditorBrowsableState.Never), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ILogPlotDataHandler LogDataHandler
        {
            get { return logDataHandler; }
            set
            {
                // A null assignment is ignored, so once a handler is set this property cannot
                // clear it back to null.
                if (value == null)
                    return;
                logDataHandler = value;
            }
        }

        /// <summary>
        /// Plain accessor with no side effects. Clicking the live button goes through this property
        /// and additionally pauses the handler and refreshes the freeze frame.
        /// </summary>
        public bool FollowLatestData
        {
            get { return followLatestData; }
            set { followLatestData = value; }
        }

      

        /// <summary>
        /// Colour painted over the whole client area at the start of every paint.
        /// </summary>
        public Color FrameColor { get; set; }

        /// <summary>
        /// Public hook for owners when samples arrive or display options change; it only requests a
        /// repaint and never draws directly.
        /// </summary>
        public void NewDataAdded()
        {
            if (!drawComplete)
                return;
            // Cleared here and set again only at the end of a paint, so calls in between are
            // dropped.
            drawComplete = false;
            // Only raises redrawNeeded; the actual Invalidate follows on the next redrawTimer
            // tick, up to 33 ms later.
            InvalidateLocalControl();
        }

        /// <summary>
        /// Set by InvalidateLocalControl, cleared by RedrawTimer.
        /// </summary>
        bool redrawNeeded = false;
        private bool drawComplete = true; // for multithreading safety 

        /// <summary>
        /// Runs every 33 ms on the UI thread and does nothing unless a redraw was requested.
        /// </summary>
        private void RedrawTimer(object sender, EventArgs e)
        {
            if (!redrawNeeded)
                return;
            // Cleared before Invalidate so that a request made during the following paint
            // schedules another one instead of being lost.
            redrawNeeded = false;
            Invalidate();
        }

        /// <summary>
        /// Internal redraw request used by the interaction code. Unlike NewDataAdded it is not
        /// gated by drawComplete, so it always marks the control for the next timer tick.
        /// </summary>
        private void InvalidateLocalControl()
        {
            redrawNeeded = true;
        }

        /// <summary>
        /// Applies a highlight operator: with LESSTHAN and compareValue 2000, a value of 1500 gives
        /// true and 2000 gives false. EQUAL and NOTEQUAL compare doubles exactly.
        /// </summary>
        bool ValueCompare(double value, HightlightOperators op, double compareValue)
        {
            if (op == HightlightOperators.EQUAL)
                return value == compareValue;
            else if (op == HightlightOperators.NOTEQUAL)
                return value != compareValue;
            else if (op == HightlightOperators.GREATERTHAN)
                return value > compareValue;
            else if (op == HightlightOperators.LESSTHAN)
                return value < compareValue;
            else if (op == HightlightOperators.GRATHEROREQUAL)
                return value >= compareValue;
            else if (op == HightlightOperators.LESSORQEUAL)
                return value <= compareValue;
            // Reached only for a value outside the six named operators, which then never
            // highlights.
            return false;
        }

        /// <summary>
        /// Pixels per sample: 4 draws each sample 4 px apart, while 0.25 packs 4 samples into every
        /// pixel. FirstPt, the mouse mapping and the keyboard steps all divide by it.
        /// </summary>
        public double StepSize { get; set; }

        /// <summary>
        /// Default highlight rule: channel 61 below 2000. It is drawn and searched only once
        /// HightlightEnable is set and the channel exists in the log.
        /// </summary>
        public HightlightOperators HighlightOperator = HightlightOperators.LESSTHAN;
        public double HighlightCompareValue = 2000;
        public int HightlightCHIndex = 61;
        public bool HightlightEnable = false;

        /// <summary>
        /// Clamped setter for firstPt. Negative values become 0, and values past the last full
        /// screen are cut back so the final sample sits at the right edge.
        /// </summary>
        int FirstPt
        {
            get { return firstPt; }
            set
            {
                if (0 > value)
                {
                    firstPt = 0;
                    return;
                }

                // Samples that fit across the first area: for example, 800 px at StepSize 4 gives
                // 200.
                int pointsInPlot = (int)(plotAreas[0].Width / StepSize);
                // With 1000 samples and 200 per screen, the largest start is 1000 - 1 - 200 = 799,
                // which puts sample 999 at the right edge.
                int pointsMax = logDataHandler.DataLength - 1 - pointsInPlot;

                // A log shorter than one screen can only start at sample 0.
                if (0 > pointsMax)
                    pointsMax = 0;

                if (value > pointsMax)
                    firstPt = pointsMax;
                else
                    firstPt = value;
            }
        }

        /// <summary>
        /// Sample at the horizontal centre of the view. Setting it moves firstPt so that sample is
        /// centred, within the same limits as FirstPt.
        /// </summary>
        int LogCenterPositionPt
        {
            get
            {
                // With firstPt 100 and 200 samples per screen the centre is sample 200; near the
                // end of a short log it is capped at the last sample.
                int pointsInPlot = (int)(plotAreas[0].Width / StepSize);
                return Math.Min(firstPt + (pointsInPlot / 2), logDataHandler.DataLength - 1);
            }
            set
            {
                int pointsInPlot = (int)(plotAreas[0].Width / StepSize);

                int pointsMax = logDataHandler.DataLength - 1 - pointsInPlot;
                if (0 > pointsMax)
                    pointsMax = 0;
                // Centring sample 500 with 200 per screen gives firstPt 400, which is then clamped
                // to the range 0 to pointsMax.
                int newOffset = value - pointsInPlot / 2;
                firstPt = MiscStatic.limitRange(newOffset, 0, pointsMax);
            }
        }

        /// <summary>
        /// Layout depends on ClientRectangle, so every size change rebuilds the area rectangles
        /// before the repaint that ResizeRedraw triggers.
        /// </summary>
        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            CalcPlotAreas();
        }

        /// <summary>
        /// Screen points of every channel drawn in the last paint. Hover hit testing measures the
        /// distance to these segments instead of recomputing the curves.
        /// </summary>
        List<GraphLine> LastDrawGraphLines = new List<GraphLine>(); // For use in hover handling

        /// <summary>
        /// DataIndex of the channel nearest the mouse, or -1. It selects which channel gets grid
        /// lines, the contrast underlay and the hover value box.
        /// </summary>
        public int GraphLineToHighlight = -1;  // for HighLight to DataTab
        /// <summary>
        /// Sample index under the cursor or moved by the keys. While following live data it is
        /// overwritten with the newest sample on every paint.
        /// </summary>
        public int GraphLineHighlightValuePtr = 0; // for HighLight to DataTab Data

        /// <summary>
        /// Reference frame of the file log, refreshed during the timeslip pass of each paint; the
        /// thin overview strip draws it as a red tick.
        /// </summary>
        int timeSlipRefFrameNr = 0;
        /// <summary>
        /// Area under the last right-click. The preset, channel and remove-area menu actions act on
        /// this area.
        /// </summary>
        int lastMenuPlotArea = 0;


        /// <summary>
        /// Forms timers, so their Tick handlers run on the UI thread alongside the paint and mouse
        /// code.
        /// </summary>
        Timer mouseDragTimer = new Timer();
        Timer highlightValueTimer = new Timer();
        Timer redrawTimer = new Timer();

        /// <summary>
        /// Either the 70 px overview graph or an 8 px position strip, depending on DisplayOverview.
        /// </summary>
        Rectangle overviewGraphArea;

        /// <summary>
        /// The whole block that holds the plot areas, gaps included. Mouse x positions are mapped
        /// to sample indexes against its width.
        /// </summary>
        Rectangle hitTestArea = new Rectangle();
        /// <summary>
        /// An empty rectangle when no compare log is loaded, so Contains never matches it.
        /// </summary>
        Rectangle compareScrollRect = new Rectangle();

        /// <summary>
        /// Stacks the layout from the top: the overview (70 px) or a thin strip, an 8 px compare
        /// bar when a compare log exists, then the plot areas splitting the remaining height
        /// equally, with a bottom margin kept for time labels.
        /// </summary>
        private void CalcPlotAreas()
        {
            plotAreas.Clear();

            int YPtr = 2;

            // Space under the last area for the time-marker callouts, widened by 10 px when a
            // compare log adds a second row of timeslip labels.
            int bottomMarkerHightOfsset = 15;

            if (DisplayOverview)
            {
                int h = 70;
                // 2 + 70 + 5 puts the plot block at y = 77.
                overviewGraphArea = new Rectangle(5, YPtr, ClientRectangle.Width - 12, h);
                YPtr += h + 5;
            }
            else
            {
                int h = 8;
                // The thin strip starts 3 px lower, so the plot block begins at 2 + 3 + 8 + 5 =
                // 18.
                YPtr += 3;
                overviewGraphArea = new Rectangle(5, YPtr, ClientRectangle.Width - 12, h);
                YPtr += h + 5;
            }

            if (compareFileDataLogHandler == null)
            {
                compareScrollRect = new Rectangle(0, 0, 0, 0);
            }
            else
            {
                compareScrollRect = new Rectangle(5, YPtr, ClientRectangle.Width - 12, 8);
                YPtr += 13;
            }


            if (compareFileDataLogHandler != null)
            {
                bottomMarkerHightOfsset += 10;
            }

            int scrollBarWidth = 0;

            // Example: height 400 with the overview shown gives 400 - 77 - 5 - 15 = 303 px for all
            // areas.
            Rectangle activeArea = new Rectangle(5, YPtr, ClientRectangle.Width - 14 - scrollBarWidth, this.ClientRectangle.Height - YPtr - 5 - bottomMarkerHightOfsset);

            for (int i = 0; i < PlotAreaCount; i++)
            {
                // 303 split across two areas gives 151 px each, drawn 147 px tall so 4 px of frame
                // colour separates them; any remainder pixels stay unused at the bottom.
                int h = activeArea.Height / PlotAreaCount;
                Rectangle area = new Rectangle(activeArea.Left, activeArea.Top + (h * i), activeArea.Width, h - 4);
                plotAreas.Add(area);
            }
            // The whole active block becomes the mouse mapping area, so pointer positions in the
            // gaps still map to samples.
            hitTestArea = activeArea;
        }

        /// <summary>
        /// Black in dark mode, WhiteSmoke otherwise. AdjustLineColor detects dark mode by testing
        /// the red component of this colour for 0.
        /// </summary>
        private Color PlotAreaColor
        {
            get
            {
                if (darkBackColor)
                    return Color.FromArgb(0, 0, 0);
                else
                    return Color.WhiteSmoke;
            }
        }

        /// <summary>
        /// Colour that contrasts with the plot background, used for frames, value boxes and the
        /// highlighted line's underlay.
        /// </summary>
        private Color BackContrastColor
        {
            get
            {
                if (darkBackColor)
                    return Color.White;
                else
                    return Color.Black;
            }
        }

        /// <summary>
        /// Last values that raised MouseMoveSinceLastRedraw; they are compared on each hover so
        /// unchanged positions do no work. The selection menu items also read the pointer value.
        /// </summary>
        int lastGraphLineHighlightValuePtr = -1;
        int lastGraphLineToHighlight = -1;

        /// <summary>
        /// Sample the cursor line and value lists refer to: the newest sample while following,
        /// otherwise GraphLineHighlightValuePtr. An out-of-range pointer falls back to 0; an empty
        /// log while following gives -1.
        /// </summary>
        int GetCurrentHightlightDataPt()
        {
            int hightlightDataPt = 0;
            if (FollowLatestData)
                hightlightDataPt = logDataHandler.DataLength - 1;
            else
                hightlightDataPt = GraphLineHighlightValuePtr;
            if (!(hightlightDataPt < logDataHandler.DataLength))
                hightlightDataPt = 0;
            return hightlightDataPt;
        }

        /// <summary>
        /// Paints in layers, so later steps cover earlier ones: frame and area backgrounds,
        /// overview, compare bar, grid lines, selection, highlight bands, curves, timeslip and
        /// realtime markers, cursor line, time callouts, value lists, overview curves, and finally
        /// the live button.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            HighResTimer paintTimer = new HighResTimer();
            paintTimer.Start();
            // The frame colour fills the whole client area, including the gaps between plot areas.
            Brush frameBrush = new SolidBrush(FrameColor);
            e.Graphics.FillRectangle(frameBrush, ClientRectangle);
            frameBrush.Dispose();

            base.OnPaint(e);

            e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;

            Brush brushObj = new SolidBrush(this.ForeColor);
            Pen penObj = new Pen(this.ForeColor);

            Brush plotAreaColor = new SolidBrush(PlotAreaColor);

            Pen backContrastPen = new Pen(BackContrastColor);
            // Plot colour at alpha 200, so the curves show faintly through the value lists and the
            // hover box.
            Brush redrawTimerBackground = new SolidBrush(Color.FromArgb(200, PlotAreaColor));
            
            // Limits the rect to draw.
            foreach (Rectangle area in plotAreas)
            {
                // Area backgrounds are drawn before the handler check, so a control without data
                // still shows empty framed areas.
                e.Graphics.FillRectangle(plotAreaColor, area);
                e.Graphics.DrawRectangle(backContrastPen, area.X - 1, area.Y - 1, area.Width + 1, area.Height + 1);
            }


            if (logDataHandler == null) // if we have no data handler quit all here
                return;
            
            if (logDataHandler.DataLength == 0) // draw no data available text
            {
                Font noDataFont = new Font("Inconsolata-ExtraBold", 14.0f);
                Brush noText = new SolidBrush(BackContrastColor);
                foreach (Rectangle area in plotAreas)
                {
                    StringFormat noTextFormat = new StringFormat();
                    noTextFormat.LineAlignment = StringAlignment.Center;
                    noTextFormat.Alignment = StringAlignment.Center;
                    e.Graphics.DrawString("No data", noDataFont, noText, area, noTextFormat);
                }

                noDataFont.Dispose();
                noText.Dispose();
                // The empty-log path also sets drawComplete, so NewDataAdded keeps working while a
                // live log is still empty.
                drawComplete = true;
            }
            else
            {
                if (FollowLatestData)
                {
                    // Centring on the newest sample with FirstPt-style clamping puts the newest
                    // sample at the right edge once the log is longer than half a screen, and
                    // keeps firstPt at 0 before that.
                    LogCenterPositionPt = logDataHandler.DataLength - 1;
                    GraphLineHighlightValuePtr = logDataHandler.DataLength - 1;
                    GraphLineHighlightValuePtr = MiscStatic.limitRange(GraphLineHighlightValuePtr, 0, logDataHandler.DataLength - 1);
                }

                // Computed once here and reused for the overview fill and the thin position bar.
                Rectangle overviewActiveArea = GetActiveAreaRectInOverview();

                // draw overview graph
                if (DisplayOverview && logDataHandler.DataLength > 10)
                {
                    e.Graphics.FillRectangle(Brushes.Gray, overviewGraphArea);
                    e.Graphics.DrawRectangle(backContrastPen, overviewGraphArea);
                    e.Graphics.FillRectangle(plotAreaColor, overviewActiveArea);
                    e.Graphics.DrawRectangle(backContrastPen, overviewActiveArea.X - 1, overviewActiveArea.Y - 1, overviewActiveArea.Width, overviewActiveArea.Height);
                }
                else
                {
                    e.Graphics.FillRectangle(Brushes.WhiteSmoke, overviewGraphArea);
                    e.Graphics.DrawRectangle(backContrastPen, overviewGraphArea);
                    // Position bar across the strip, as wide as the visible part of the log.
                    e.Graphics.FillRectangle(brushObj, overviewActiveArea.X, overviewGraphArea.Y + 1, overviewActiveArea.Width, overviewGraphArea.Height - 2);

                    if (timeSlipRefFrameNr > 0 && logDataHandler.DataLength > timeSlipRefFrameNr)
                    {
                        // Red reference tick: with a strip width of 600, reference frame 250 and
                        // 1000 samples, it lands 150 px from the strip's left edge.
                        int picPos = (overviewGraphArea.Width * timeSlipRefFrameNr / logDataHandler.DataLength);
                        e.Graphics.FillRectangle(Brushes.Red, picPos + overviewGraphArea.X, overviewGraphArea.Y + 1, 5, overviewGraphArea.Height - 2); //line
                    }
                }




                // compare file overview bar
                if (compareFileDataLogHandler != null)
                {
                    e.Graphics.FillRectangle(Brushes.WhiteSmoke, compareScrollRect);
                    e.Graphics.DrawRectangle(backContrastPen, compareScrollRect);


                    int compareScrollbarWidth = 10;
                    int validArea = compareScrollRect.Width - compareScrollbarWidth;
                    int picPos = (validArea * LogCenterPositionPt / logDataHandler.DataLength);

                    // The offset may run from -(compare length - 10) to main length - 10, so at
                    // least 10 samples of the two logs always overlap.
                    int compareOverFlowStart = 0 - (compareFileDataLogHandler.DataLength - 10);
                    int compareOverFlowEnd = logDataHandler.DataLength - 10;

                    validArea = compareScrollRect.Width - compareScrollbarWidth;
                    // Maps the offset onto the bar inverted: with a compare length of 510 and a
                    // main length of 1010 the range is -500 to 1000, and an offset of 250 gives 1
                    // - 750/1500 = 0.5, the middle. -500 sits at the right end and 1000 at the
                    // left.
                    double picPosProc = 1.0 - ((double)(fileCompareOffset - compareOverFlowStart) / ((double)(compareOverFlowEnd - compareOverFlowStart)));
                    picPos = (int)(validArea * picPosProc);
                    e.Graphics.FillRectangle(brushObj, picPos + compareScrollRect.X, compareScrollRect.Y + 1, compareScrollbarWidth, compareScrollRect.Height - 2);
                }






                // Rounded up so a partial sample at the right edge is still drawn: 801 px at
                // StepSize 4 gives 201.
                int pointCountInFrame = (int)Math.Ceiling(plotAreas[0].Width / StepSize);

                // Grid lines are drawn only for the channel under the mouse, in that channel's own
                // area.
                if (DisplayGridLines)
                {
                    foreach (LogPlotSeries plotCH in PlotChannels)
                    {
                        // Channels bound to an area index beyond the current count are skipped
                        // here and in every other per-channel loop.
                        if (plotCH.GraphSettings.PlotArea >= PlotAreaCount)
                            continue;

                        Rectangle plotArea = plotAreas[plotCH.GraphSettings.PlotArea];

                        if (GraphLineToHighlight == plotCH.GraphSettings.DataIndex)
                        {
                            double minValue, maxValue;
                            GetPlotChannelMinMax(plotCH, out minValue, out maxValue);

                            // Starts at 8 lines for areas taller than 250 px and 5 otherwise;
                            // GetMinMaxRangeFromValues may double this count and then reduce it.
                            int LineCount = 8;
                            if (plotArea.Height > 250)
                                LineCount = 8;
                            else
                                LineCount = 5;

                            double minRange, maxRange;
                            // Replaces the data range with rounded bounds and picks the line count
                            // whose labels read most cleanly.
                            GetMinMaxRangeFromValues(minValue, maxValue, out minRange, out maxRange, ref LineCount, rtDataHandler[plotCH.GraphSettings.DataIndex]);

                            for (int i = 0; i <= LineCount; i++)
                            {
                                // Evenly spaced grid value: range 0 to 8000 with 4 lines gives 0,
                                // 2000, 4000, 6000, 8000.
                                double dispVal = minRange + (((maxRange - minRange) / (double)LineCount) * i);
                                double calcVal;
                                double dispDataVal = dispVal;

                                if (minValue == maxValue)
                                {
                                    calcVal = 0;
                                }
                                else
                                {
                                    // Normalised into the same min/max as the curve, so a grid
                                    // line at 2000 on a 0–8000 channel sits where a 2000 sample is
                                    // drawn (0.25).
                                    calcVal = (dispVal - minValue) / (maxValue - minValue);
                                }

                                // Goes through the same band and flip mapping as the curve points.
                                int YPosition = YPosFromValue(plotCH, plotArea, calcVal);

                                string str = rtDataHandler[plotCH.GraphSettings.DataIndex].FormatAsString(dispDataVal);

                                SizeF format = e.Graphics.MeasureString(str, plotValueFont2);

                                // Draw separating horizointal lines
                                if (i != 0 && i != LineCount)
                                {
                                    Pen dashedPen = new Pen(Color.Gray);
                                    // Display values of exactly 0 or 1 keep a solid pen; all
                                    // others use a 3-on, 3-off dash.
                                    if (dispVal == 0 || dispVal == 1)
                                    {
                                    }
                                    else
                                    {
                                        dashedPen.DashStyle = DashStyle.Custom;
                                        dashedPen.DashPattern = new float[] { 3f, 3f };
                                    }
                                    e.Graphics.DrawLine(dashedPen, plotArea.Left + 1, YPosition, plotArea.Right - 2, YPosition);
                                    dashedPen.Dispose();
                                }

                                // Draws the Value at the end of the line
                                if ((1 >= calcVal && calcVal >= 0))
                                {
                                    Brush verticalValueBrush = new SolidBrush(Color.Gray);
                                    
                                    // The label sits just above its line and is moved below it
                                    // when it would cross the top of the area.
                                    float y = YPosition - format.Height;

                                    if (plotArea.Top > y)
                                        y += format.Height;

                                    e.Graphics.DrawString(str, plotValueFont2, verticalValueBrush, plotArea.Right - format.Width - 2, y);
                                    verticalValueBrush.Dispose();
                                }
                            }
                        }
                    }
                }


                // The selection is shaded only when the end lies after the start, and the same
                // band is drawn in every area.
                if (selectionEndIndex > selectionStartIndex)
                {
                    foreach (Rectangle plotArea in plotAreas)
                    {
                        // Clipped to the view start: with firstPt 100, a selection of 120–180 and
                        // StepSize 4, the band starts at x + 80 and is 240 px wide.
                        int firstPt = Math.Max(this.firstPt, selectionStartIndex);
                        int endIndex = Math.Min(logDataHandler.DataLength - 1, selectionEndIndex);

                        Rectangle selectionRect = new Rectangle((int)((firstPt - this.firstPt) * StepSize) + plotArea.X, plotArea.Top,
                            (int)((endIndex - firstPt) * StepSize), plotArea.Height);
                        SolidBrush hatchBrush = new SolidBrush(Color.FromArgb(64, Color.LimeGreen));
                        e.Graphics.FillRectangle(hatchBrush, selectionRect);
                        e.Graphics.DrawRectangle(Pens.Black, selectionRect);
                        hatchBrush.Dispose();
                    }
                }


                //draw hightlight
                if (HightlightEnable && logDataHandler.IsChValid(HightlightCHIndex))
                {
                    bool lastState = false;
                    bool isHigh = false;

                    int lastStart = 0;

                    // Example: samples below 2000 at frame positions 10–19 open a band at 10 that
                    // closes at 20, so it is 10 × StepSize px wide.
                    for (int i = 0; i < pointCountInFrame; i++)
                    {
                        int ptr = i + firstPt;
                        if (!(ptr < logDataHandler.DataLength))
                            break;

                        double val = logDataHandler.GetDataValue(HightlightCHIndex, ptr);

                        bool compareResult = ValueCompare(val, HighlightOperator, HighlightCompareValue);

                        if (compareResult)
                        {
                            if (!lastState)
                            {
                                isHigh = true;
                                // lastStart records the frame position where the current run
                                // began.
                                lastStart = i;
                            }
                        }
                        else
                        {
                            isHigh = false;
                        }

                        // The last frame position forces the band closed so a run reaching the
                        // right edge is still drawn.
                        if (i == pointCountInFrame - 1)
                            isHigh = false;

                        if (!isHigh && lastState)
                        {
                            foreach (Rectangle plotArea in plotAreas)
                            {
                                Rectangle selectionRect = new Rectangle((int)(lastStart * StepSize) + plotArea.X, plotArea.Top,
                                    (int)((i - lastStart) * StepSize), plotArea.Height);
                                SolidBrush hatchBrush = new SolidBrush(Color.FromArgb(64, Color.Aqua));
                                e.Graphics.FillRectangle(hatchBrush, selectionRect);
                                e.Graphics.DrawRectangle(Pens.Black, selectionRect);
                                hatchBrush.Dispose();
                            }
                        }
                        // lastState carries the previous sample's state into the next step, which
                        // is how transitions are detected.
                        lastState = isHigh;
                    }
                }


                //draw lines
                int PointCountInPlot = Math.Min(pointCountInFrame, logDataHandler.DataLength - firstPt);

                // Rebuilt on every paint so hover hit testing always matches what is on screen.
                LastDrawGraphLines.Clear();
                LastDrawGraphLines.Capacity = PlotChannels.Count;
                foreach (LogPlotSeries plotCH in PlotChannels)
                {
                    if (plotCH.GraphSettings.PlotArea >= PlotAreaCount)
                        continue;

                    // Fewer than 5 available samples draws no curves and leaves no hover entries.
                    if (5 > PointCountInPlot)
                    {
                        continue;
                    }

                    int logDataIndex = plotCH.GraphSettings.DataIndex;

                    GraphLine graphLineHelper = new GraphLine();
                    graphLineHelper.chNr = logDataIndex;
                    // Lets the hover code turn a segment index back into an absolute sample index.
                    graphLineHelper.firstDataPtr = FirstPt;

                    LastDrawGraphLines.Add(graphLineHelper);


                    Rectangle plotArea = plotAreas[plotCH.GraphSettings.PlotArea];
                    // Sized to the available samples; the loop below fills every slot before it
                    // stops.
                    Point[] points = new Point[PointCountInPlot];

                    Point newPoint = new Point(), newPointC = new Point(), oldPointC = new Point();

                    // Dark mode brightens the palette so the lines stand out on black.
                    Color adjustedLineColor = AdjustLineColor(plotCH.LineColor);

                    Pen graphLine = new Pen(adjustedLineColor, 1.5f);
                    Pen highlightGraphLine = new Pen(Color.FromArgb(100, 255, 255, 255), 3);
                    // A 4 px line in the contrast colour is drawn beneath the hovered channel's
                    // curve to outline it.
                    Pen highlightBackgroundLine = new Pen(backContrastPen.Color, 4);
                    Pen compareLine = new Pen(adjustedLineColor, 1.5f);
                    compareLine.DashPattern = new float[] { 1, 1 };

                    double minValue, maxValue;
                    // The main and compare curves share one min/max, so they are directly
                    // comparable on screen.
                    GetPlotChannelMinMax(plotCH, out minValue, out maxValue);

                    for (int i = 0; i < pointCountInFrame; i++)
                    {
                        bool compare = false;

                        newPoint.X = (int)(i * StepSize) + plotArea.X;
                        newPointC.X = newPoint.X;

                        int ptr = i + FirstPt;
                        if (ptr >= logDataHandler.DataLength || !(i < PointCountInPlot))
                        {
                            break;
                        }

                        double ptValue, compareValue = 0;
                        // A flat channel has no range to divide by, so it is drawn at the bottom
                        // of its band.
                        if (minValue == maxValue)
                        {
                            ptValue = 0;
                        }
                        else
                        {
                            // Normalised position: range 0–8000 with a sample of 2000 gives 0.25.
                            ptValue = (logDataHandler.GetDataValue(logDataIndex, ptr) - minValue) / (maxValue - minValue);
                        }

                        if (compareFileDataLogHandler != null)
                        {
                            if (compareFileDataLogHandler.IsChValid(logDataIndex))
                            {
                                // Compare points exist only where the shifted index falls inside
                                // the compare log; elsewhere no dashed segment is drawn.
                                if (ptr + fileCompareOffset >= 0 && compareFileDataLogHandler.DataLength > ptr + fileCompareOffset)
                                {
                                    compare = true;

                                    if (minValue == maxValue)
                                    {
                                        compareValue = 0;
                                    }
                                    else
                                    {
                                        compareValue = (compareFileDataLogHandler.GetDataValue(logDataIndex, ptr + fileCompareOffset) - minValue) / (maxValue - minValue);
                                    }
                                }
                            }
                        }

                        newPoint.Y = YPosFromValue(plotCH, plotArea, ptValue);
                        newPointC.Y = YPosFromValue(plotCH, plotArea, compareValue);

                        // Records the screen y of the centre sample on the channel, which is
                        // carried into the value-list entries.
                        if (LogCenterPositionPt == ptr)
                            plotCH.RelativeCompareValue = newPoint.Y;

                        if (i != 0)
                        {
                            // Compare segments are drawn straight away with a 1-on, 1-off pen, so
                            // the solid main curves drawn after the loop sit on top of them.
                            if (compare)
                                e.Graphics.DrawLine(compareLine, newPointC, oldPointC);
                        }

                        points[i] = newPoint;
                        oldPointC = newPointC;
                    }

                    graphLineHelper.pointList = points;

                    highlightGraphLine.LineJoin = LineJoin.Bevel;
                    highlightBackgroundLine.LineJoin = LineJoin.Bevel;

                    if (PointCountInPlot > 1)
                    {
                        // The contrast underlay goes first so the normal-width line is drawn over
                        // it.
                        if (GraphLineToHighlight == logDataIndex)
                        {
                            e.Graphics.DrawLines(highlightBackgroundLine, points);
                        }
                        e.Graphics.DrawLines(graphLine, points);
                    }

                    highlightGraphLine.Dispose();
                    highlightBackgroundLine.Dispose();
                    graphLine.Dispose();
                    compareLine.Dispose();
                }


                //Highlight Index for timeslip markers
                int[] highlightPtrs = new int[6];
                // Timeslip markers are drawn only when the main handler's type is exactly
                // FilePlotLogHandler; a subclass would not pass this test.
                if (logDataHandler.GetType() == typeof(FilePlotLogHandler) && PlotAreaCount != 0) // only draw for files
                {
                    FilePlotLogHandler localLogDataHandler = (FilePlotLogHandler)logDataHandler;

                    // Refreshed here, after the overview strip has already been drawn, so the
                    // strip's red tick uses the value read in the previous paint.
                    timeSlipRefFrameNr = localLogDataHandler.RefTimeFrameNr;
                    int localLoop = 0;
                    // Pass 0 uses the main log with a solid grey pen; pass 1 uses the compare log,
                    // dashed, with its labels 16 px lower.
                    while (localLoop < 2)
                    {
                        Pen pen = new Pen(Color.Gray);
                        if (localLoop == 1)
                        {
                            if (compareFileDataLogHandler == null)
                                break;
                            // The compare pass also stops when the compare log lacks the main
                            // log's reference time channel.
                            if (!compareFileDataLogHandler.IsChValid(localLogDataHandler.RefTimeDataItem))
                                break;
                            localLogDataHandler = compareFileDataLogHandler;
                            pen.DashPattern = new float[] { 2, 2 };
                        }

                        for (int i = 0; i < 6; i++)
                        {
                            double time = 0;
                            string timeStr = "";
                            int markerPos = 0;
                            // Marker 0 is the launch at the reference frame; markers 1–5 are
                            // distance times and speeds from the log's saved notes.
                            switch (i)
                            {
                                case 0:
                                    time = 0;
                                    timeStr = "Launch";
                                    break;
                                case 1:
                                    time = localLogDataHandler.savedNotes.Time60;
                                    timeStr = "60\': " + time.ToString() + "s";
                                    break;
                                case 2:
                                    time = localLogDataHandler.savedNotes.Time330;
                                    timeStr = "330': " + time.ToString() + "s";
                                    break;
                                case 3:
                                    time = localLogDataHandler.savedNotes.Time660;
                                    timeStr = "1/8\': " + time.ToString() + "s " + localLogDataHandler.savedNotes.Speed660.ToString() + Helpers.Units.SpeedUnit();
                                    break;
                                case 4:
                                    time = localLogDataHandler.savedNotes.Time1000;
                                    timeStr = "1000\': " + time.ToString() + "s";
                                    break;
                                case 5:
                                    time = localLogDataHandler.savedNotes.Time1320;
                                    timeStr = "1/4\': " + time.ToString() + "s " + localLogDataHandler.savedNotes.Speed1320.ToString() + Helpers.Units.SpeedUnit();
                                    break;
                            }

                            // A zero time means the mark was not recorded, so every marker except
                            // the launch is skipped.
                            if (time == 0 && i != 0)
                                continue;

                            if (i == 0)
                                markerPos = localLogDataHandler.RefTimeFrameNr;
                            else
                            {
                                // Linear search from the reference frame for the first sample
                                // whose timestamp reaches the mark: for 1.2 s at 0.1 s steps, that
                                // is the sample stamped 1.2.
                                for (int ghostPtr = localLogDataHandler.RefTimeFrameNr; ghostPtr < localLogDataHandler.DataLength; ghostPtr++)
                                {
                                    double timeStamp = localLogDataHandler.GetTimeStampValue(ghostPtr);
                                    if (timeStamp >= time)
                                    {
                                        markerPos = ghostPtr;
                                        break;
                                    }
                                }
                            }
                            // No sample reached the time, so the marker is omitted.
                            if (markerPos == 0 && i != 0)
                                continue;

                            // Stored even when off screen, for the overview ticks. The compare
                            // pass writes into the same array, so any marker it finds replaces the
                            // main log's entry.
                            highlightPtrs[i] = markerPos;

                            if (markerPos > firstPt + pointCountInFrame - 1)
                                continue;

                            if (markerPos >= firstPt && (firstPt + pointCountInFrame - 1 >= markerPos))
                            {
                                // The x position comes from the marker's sample index relative to
                                // firstPt, in the first area's coordinates.
                                int linePos = (int)(StepSize * (markerPos - firstPt)) + plotAreas[0].X;
                                foreach (Rectangle plotArea in plotAreas)
                                {
                                    e.Graphics.DrawLine(pen, linePos, plotArea.Y, linePos, plotArea.Bottom - 1);


                                    string timeSlipText = timeStr;



                                    SizeF timeSlipSize = e.Graphics.MeasureString(timeSlipText, timeSlipFont);
                                    // Label centred on the marker line just below the last area,
                                    // one 16 px row per pass.
                                    Point dateRectPoint = new Point(linePos - ((int)timeSlipSize.Width / 2), plotAreas[PlotAreaCount - 1].Bottom + 4 + 16 * localLoop);
                                    Rectangle dateRect = new Rectangle(dateRectPoint, timeSlipSize.ToSize());
                                    dateRect.Inflate(1, 1);
                                    e.Graphics.FillRectangle(Brushes.WhiteSmoke, dateRect);
                                    e.Graphics.DrawRectangle(Pens.Black, dateRect);
                                    e.Graphics.DrawString(timeSlipText, timeSlipFont, Brushes.Black, dateRectPoint);
                                }
                            }
                        }
                        pen.Dispose();
                        localLoop++;
                    }
                }

                // Realtime logs draw a red line through every area for each marked sample in view.
                if (logDataHandler.GetType() == typeof(RealtimeDataPlotLogHandler) && PlotAreaCount != 0)
                {
                    RealtimeDataPlotLogHandler localLogDataHandler = (RealtimeDataPlotLogHandler)logDataHandler;

                    Pen pen = new Pen(Color.Red);

                    for (int pointer = 0; pointer < pointCountInFrame; pointer++)
                    {
                        if (localLogDataHandler.GetMarked(firstPt + pointer))
                        {

                            int linePos = (int)(StepSize * pointer) + plotAreas[0].X;
                            foreach (Rectangle plotArea in plotAreas)
                            {
                                e.Graphics.DrawLine(pen, linePos, plotArea.Y, linePos, plotArea.Bottom - 1);

                            }

                        }
                    }

                    pen.Dispose();
                }


                //marker line hightlight
                int curHighlightDataXPos = (int)(StepSize * (GetCurrentHightlightDataPt() - firstPt) + plotAreas[0].X);
                foreach (Rectangle plotArea in plotAreas)
                {
                    // Positions within ±100000 are accepted; anything outside ends the paint here,
                    // skipping all later layers.
                    if (!(curHighlightDataXPos <= 100000 && -100000 <= curHighlightDataXPos && plotArea.Y <= 100000 && -100000 <= plotArea.Y && plotArea.Bottom <= 100000 && -100000 <= plotArea.Bottom))
                        return;
                    e.Graphics.DrawLine(Pens.Turquoise, curHighlightDataXPos, plotArea.Y, curHighlightDataXPos, plotArea.Bottom - 1);
                }


                // Timestamps at the left edge, the right edge and the cursor; an empty string
                // means no label.
                string tString = logDataHandler.GetTimestamp(firstPt);
                string pString = logDataHandler.GetTimestamp(firstPt + pointCountInFrame - 1);
                string xString = logDataHandler.GetTimestamp(GetCurrentHightlightDataPt());

                if (tString != "")
                {
                    // The left-edge label is drawn only when the cursor is more than 120 px from
                    // the left, so the two callouts do not overlap.
                    if (curHighlightDataXPos > 120)
                        DrawTimeMarker(e.Graphics, new Point(plotAreas[0].Left, plotAreas[plotAreas.Count - 1].Bottom), tString, false);
                }

                if (pString != "")
                {
                    // The right-edge label follows the same 120 px rule against the control's
                    // right side.
                    if (this.Width - curHighlightDataXPos > 120)
                        DrawTimeMarker(e.Graphics, new Point(plotAreas[0].Right, plotAreas[plotAreas.Count - 1].Bottom), pString, true);
                }

                if (xString != "")
                {
                    // Past a third of the width the cursor callout opens to the left of the line,
                    // otherwise to the right.
                    if (curHighlightDataXPos > this.ClientRectangle.Width * 0.33)
                    {
                        DrawTimeMarker(e.Graphics, new Point(curHighlightDataXPos, plotAreas[plotAreas.Count - 1].Bottom), xString, true);
                    }
                    else
                    {
                        DrawTimeMarker(e.Graphics, new Point(curHighlightDataXPos, plotAreas[plotAreas.Count - 1].Bottom), xString, false);
                    }

                }



                //Draw area text lists
                int areaNrDraw = 0;
                // One value list per area, drawn in its top-left corner, listing that area's
                // channels in PlotChannels order.
                foreach (Rectangle plotArea in plotAreas)
                {
                    valuesToDrawHelper valuesToDraw = new valuesToDrawHelper();

                    for (int chPtr = 0; chPtr < PlotChannels.Count; chPtr++)
                    {
                        LogPlotSeries plotCH = PlotChannels[chPtr];
                        if (plotCH.GraphSettings.PlotArea == areaNrDraw)
                        {
                            // Value at the cursor sample; with a compare log it gains the compare
                            // value in brackets, such as "3500 (3420)".
                            String valString = logDataHandler.GetDataValueString(plotCH.GraphSettings.DataIndex, GetCurrentHightlightDataPt());
                            String name = logDataHandler.GetChName(plotCH.GraphSettings.DataIndex);

                            if (compareFileDataLogHandler != null)
                            {
                                if (compareFileDataLogHandler.IsChValid(plotCH.GraphSettings.DataIndex))
                                {
                                    if (GetCurrentHightlightDataPt() + fileCompareOffset >= 0 && compareFileDataLogHandler.DataLength > GetCurrentHightlightDataPt() + fileCompareOffset)
                                    {
                                        valString += " (" + compareFileDataLogHandler.GetDataValueString(plotCH.GraphSettings.DataIndex, GetCurrentHightlightDataPt() + fileCompareOffset) + ")";
                                    }
                                }
                            }

                            int valWidthDraw = (int)(e.Graphics.MeasureString(valString, plotValueFont).Width);
                            int nameWidthDraw = (int)(Math.Round(e.Graphics.MeasureString(name, plotNameFont).Width));
                            valuesToDraw.AddItem(name, valString, nameWidthDraw, valWidthDraw, AdjustLineColor(plotCH.LineColor), plotCH.RelativeCompareValue, plotCH.GraphSettings.DataIndex);
                        }
                    }

                    // Box width is the widest value plus 13 px plus the widest name, and its
                    // height is 14 px per row plus 3.
                    Rectangle valueSheetBox = new Rectangle(plotArea.Left, plotArea.Top, valuesToDraw.getValueRowWidth(0) + 13 + valuesToDraw.getNameRowWidth(0), (valuesToDraw.itemList.Count * 14) + 3);
                    e.Graphics.FillRectangle(redrawTimerBackground, valueSheetBox);
                    e.Graphics.DrawRectangle(backContrastPen, valueSheetBox);


                    int row = 0;
                    foreach (valuesToDrawHelper.valuesToDrawStoreHelper item in valuesToDraw.itemList)
                    {

                        Brush valueBrush = new SolidBrush(item.color);

                        // Names are right-aligned against the widest name, and values start 10 px
                        // to the right of that column.
                        int nameOfssetx = (plotArea.Left) + (valuesToDraw.getNameRowWidth(item.row) - item.nameWidth);
                        int nameOfssety = (row * 14) + plotArea.Top + 2;
                        int ofssetx = (plotArea.Left) + valuesToDraw.getNameRowWidth(item.row) + 10;
                        int ofssety = (row * 14) + plotArea.Top + 2;

                        row++;

                        // The hover box appears only when paused and only for the row of the
                        // channel under the mouse.
                        if (GraphLineToHighlight == item.DataIndex && !FollowLatestData)
                        {
                            Rectangle highlightRowRect = new Rectangle(nameOfssetx, nameOfssety, item.nameWidth + item.valWidth + 13, 14);
                            e.Graphics.DrawRectangle(backContrastPen, highlightRowRect);

                            if (logDataHandler.IsChValid(GraphLineToHighlight) && logDataHandler.DataLength > GraphLineHighlightValuePtr)
                            {
                                string curText = logDataHandler.GetDataValueString(GraphLineToHighlight, GraphLineHighlightValuePtr);

                                string extraText = "";

                                // Selection statistics are added when the cursor lies after the
                                // selection start and not past its end.
                                if (selectionEndIndex > selectionStartIndex && GraphLineHighlightValuePtr > selectionStartIndex && !(selectionEndIndex < GraphLineHighlightValuePtr))
                                {
                                    int firstPt = Math.Max(this.firstPt, selectionStartIndex);
                                    int endIndex = Math.Min(logDataHandler.DataLength - 1, selectionEndIndex);

                                    double min = 999999999;
                                    double max = -999999999;
                                    double avrg = 0;

                                    // Covers samples from max(firstPt, start) up to, but not
                                    // including, min(last, end).
                                    for (int i = firstPt; i < endIndex; i++)
                                    {
                                        double val = logDataHandler.GetDataValue(GraphLineToHighlight, i);
                                        if (min > val)
                                            min = val;
                                        if (val > max)
                                            max = val;
                                        // Each value is divided by the count before adding, so the
                                        // total is the mean: 10, 20 and 30 give 3.33 + 6.67 + 10 =
                                        // 20.
                                        avrg += val / (endIndex - firstPt);
                                    }
                                    extraText = "min:" + rtDataHandler[GraphLineToHighlight].FormatAsStringNoUnit(min) + " max:" + rtDataHandler[GraphLineToHighlight].FormatAsStringNoUnit(max) + " avg:" + rtDataHandler[GraphLineToHighlight].FormatAsStringNoUnit(avrg);
                                }


                                SizeF format = e.Graphics.MeasureString(curText, plotValueFont);

                                SizeF extraformat = e.Graphics.MeasureString(extraText, plotValueFont2);

                                Point graphHighlightTextOffset = LastMousePosition;

                                // The box sits 15 px right of the pointer unless it would cross
                                // the area's right edge, in which case it moves to the left of the
                                // pointer.
                                if (graphHighlightTextOffset.X + format.Width + 20 > plotArea.Right)
                                {
                                    graphHighlightTextOffset = new Point(LastMousePosition.X - (int)format.Width - 10, LastMousePosition.Y);
                                }
                                else
                                {
                                    graphHighlightTextOffset = new Point(LastMousePosition.X + 15, LastMousePosition.Y);
                                }

                                // The box is sized to the wider of the two text lines, with extra
                                // height only when statistics are shown.
                                float lbWidth = Math.Max(format.Width, extraformat.Width);
                                float lbHeight = format.Height;
                                if (extraText != "")
                                {
                                    lbHeight += extraformat.Height + 2;
                                }

                                Rectangle borderRect = new Rectangle(graphHighlightTextOffset,
                                                                     new Size((int)lbWidth, (int)lbHeight));
                                borderRect.Inflate(2, 2);
                                e.Graphics.FillRectangle(redrawTimerBackground, borderRect);
                                e.Graphics.DrawRectangle(backContrastPen, borderRect);

                                e.Graphics.DrawString(curText, plotValueFont, valueBrush, graphHighlightTextOffset);
                                if (extraText != "")
                                {
                                    e.Graphics.DrawString(extraText, plotValueFont2, valueBrush, graphHighlightTextOffset.X, graphHighlightTextOffset.Y + format.Height + 2);
                                }

                            }
                        }
                        e.Graphics.DrawString(item.name, plotNameFont, valueBrush, nameOfssetx, nameOfssety);
                        e.Graphics.DrawString(item.val, plotValueFont, valueBrush, ofssetx, ofssety);
                        valueBrush.Dispose();
                    }

                    areaNrDraw++;
                }

                HighResTimer overviewTimer = new HighResTimer();
                overviewTimer.Start();
                // Draw compressed view picture
                if (DisplayOverview && logDataHandler.DataLength > 10)
                {
                    // One overview point per pixel column of the overview.
                    Point[] overviewPoints = new Point[overviewGraphArea.Width];

                    bool first = true;
                    foreach (LogPlotSeries plotCH in PlotChannels)
                    {
                        int logDataIndex = plotCH.GraphSettings.DataIndex;

                        // Only channels of the first area are drawn in the overview.
                        if (plotCH.GraphSettings.PlotArea != 0)
                            continue;

                        Pen overviewGraphLine = new Pen(AdjustLineColor(plotCH.LineColor), 1.5f);

                        double minValue, maxValue;
                        GetPlotChannelMinMax(plotCH, out minValue, out maxValue);

                        for (int i = 0; i < overviewGraphArea.Width; i++)
                        {
                            overviewPoints[i].X = i + overviewGraphArea.X;
                            // Samples the log evenly: a width of 600 and 12000 samples takes every
                            // 20th sample.
                            int ptr = i * logDataHandler.DataLength / overviewGraphArea.Width;
                            if (!(ptr < logDataHandler.DataLength))
                            {
                                break;
                            }

                            double value;
                            if (minValue == maxValue)
                            {
                                value = 0;
                            }
                            else
                            {
                                value = (logDataHandler.GetDataValue(logDataIndex, ptr) - minValue) / (maxValue - minValue);
                            }

                            // Uses the channel's own band settings, scaled to the overview height.
                            overviewPoints[i].Y = YPosFromValue(plotCH, overviewGraphArea, value);

                            // Draw Timeslip lines on overveiw
                            if (first)
                            {
                                for (int timeMarkerNr = 0; timeMarkerNr < 6; timeMarkerNr++)
                                {
                                    // Each marker is drawn at the first column that reaches its
                                    // sample and is then zeroed; entries of 0 count as absent.
                                    if (ptr >= highlightPtrs[timeMarkerNr] && highlightPtrs[timeMarkerNr] != 0)
                                    {
                                        e.Graphics.DrawLine(Pens.DarkGray, overviewPoints[i].X, overviewGraphArea.Top + 1, overviewPoints[i].X, overviewGraphArea.Bottom - 2);
                                        highlightPtrs[timeMarkerNr] = 0; // Zero to mark as used
                                    }
                                }
                            }

                        }

                        e.Graphics.DrawLines(overviewGraphLine, overviewPoints);
                        overviewGraphLine.Dispose();
                        first = false;
                    }
                }
                overviewTimer.Sample();

                // The live/paused button is drawn only for handlers that report realtime data
                // support; its rectangle is updated here for the click test.
                if (logDataHandler.SupportRTData())
                {
                    int buttonWidth = 0;

                    if (DisablePauseButton)
                    {
                        // Wider for the longer "Not connected" text.
                        buttonWidth = 95;
                        liveTextRect = new Rectangle(plotAreas[0].Right - buttonWidth - 5, plotAreas[0].Top + 5, buttonWidth, 18);
                        DrawPlayPauseButton(e.Graphics, liveTextRect, "Not connected");
                    }
                    else if (FollowLatestData)
                    {
                        buttonWidth = 60;
                        liveTextRect = new Rectangle(plotAreas[0].Right - buttonWidth - 5, plotAreas[0].Top + 5, buttonWidth, 18);
                        DrawPlayPauseButton(e.Graphics, liveTextRect, "Live");
                    }
                    else
                    {
                        buttonWidth = 60;
                        liveTextRect = new Rectangle(plotAreas[0].Right - buttonWidth - 5, plotAreas[0].Top + 5, buttonWidth, 18);
                        DrawPlayPauseButton(e.Graphics, liveTextRect, "Paused");
                    }
                }

                brushObj.Dispose();
                penObj.Dispose();
                plotAreaColor.Dispose();
                backContrastPen.Dispose();
                redrawTimerBackground.Dispose();
                paintTimer.Sample();
                // Set when a paint reaches its end; the early returns above leave it false.
                drawComplete = true;
            }
        }

        /// <summary>
        /// Brightens a colour by 30 % per component, capped at 255, when the plot background is
        /// black: (207, 0, 138) becomes (255, 0, 179).
        /// </summary>
        Color AdjustLineColor(Color lineColor) // makes line color a little stronger when using dark backgrpund
        {
            if (PlotAreaColor.R == 0)
            {
                return Color.FromArgb(lineColor.A,
                    Math.Min((int)(lineColor.R * 1.3), 255),
                    Math.Min((int)(lineColor.G * 1.3), 255),
                    Math.Min((int)(lineColor.B * 1.3), 255));
            }
            else
            {
                return lineColor;
            }
        }

        /// <summary>
        /// Rectangle of the visible part of the log inside the overview; the overview width stands
        /// in for the plot width when sizing it.
        /// </summary>
        private Rectangle GetActiveAreaRectInOverview()
        {
            if (logDataHandler.DataLength == 0)
                return overviewGraphArea;
            // With an overview width of 600, 3000 samples and firstPt 600, the view starts 120 px
            // into the overview.
            int ovStart = (firstPt * overviewGraphArea.Width) / logDataHandler.DataLength;
            // Visible width is W² / (StepSize × length): 600 × 600 / (4 × 3000) = 30 px.
            int ovEnd = ovStart + (int)((overviewGraphArea.Width * overviewGraphArea.Width) / (StepSize * logDataHandler.DataLength));
            Rectangle overviewActiveArea = new Rectangle(overviewGraphArea.Left + ovStart, overviewGraphArea.Top, ovEnd - ovStart, overviewGraphArea.Height);
            return overviewActiveArea;
        }

        /// <summary>
        /// Inverse of GetActiveAreaRectInOverview: turns dragged overview edges (in overview-local
        /// pixels) back into firstPt and StepSize.
        /// </summary>
        private void SetStepSizeFromOverviewAreaEndXPos(int overviewAreaStartPosition, int overviewAreaEndPosition)
        {
            if (overviewAreaStartPosition > overviewAreaEndPosition)
                return;
            // Edges closer than 10 px are ignored, which also sets a limit on zooming in.
            if (10 > overviewAreaEndPosition - overviewAreaStartPosition)
                return;

            // With start 120, width 600 and 3000 samples, FirstPt is set to 600; the clamp uses
            // the StepSize still in effect, because StepSize changes on the next line.
            FirstPt = ((overviewAreaStartPosition * logDataHandler.DataLength) / overviewGraphArea.Width);
            // For edges at 120 and 150: 360000 / (30 × 3000) = 4, matching the forward mapping.
            StepSize = Math.Pow(overviewGraphArea.Width, 2) / ((overviewAreaEndPosition - overviewAreaStartPosition) * logDataHandler.DataLength);
        }

        #region round helpers
        /// <summary>
        /// Rounds up at a decimal place: RoundUp(1.234, 1) gives 1.3.
        /// </summary>
        public static double RoundUp(double input, int places)
        {
            double multiplier = Math.Pow(10, Convert.ToDouble(places));
            return Math.Ceiling(input * multiplier) / multiplier;
        }
        /// <summary>
        /// Rounds down at a decimal place: RoundDown(1.27, 1) gives 1.2.
        /// </summary>
        public static double RoundDown(double input, int places)
        {
            double multiplier = Math.Pow(10, Convert.ToDouble(places));
            return Math.Floor(input * multiplier) / multiplier;
        }
        /// <summary>
        /// Half the multiplier gives even steps: with places 1 the step is 0.2, so
        /// RoundUpEven(1.23, 1) = ceil(6.15) / 5 = 1.4.
        /// </summary>
        public static double RoundUpEven(double input, int places)
        {
            double multiplier = Math.Pow(10, Convert.ToDouble(places)) * 0.5;
            return Math.Ceiling(input * multiplier) / multiplier;
        }
        /// <summary>
        /// Same 0.2 step with places 1: RoundDownEven(1.23, 1) = floor(6.15) / 5 = 1.2.
        /// </summary>
        public static double RoundDownEven(double input, int places)
        {
            double multiplier = Math.Pow(10, Convert.ToDouble(places)) * 0.5;
            return Math.Floor(input * multiplier) / multiplier;
        }

        /// <summary>
        /// Turns a data range into rounded grid bounds and chooses a line count. Values are scaled
        /// by a power of ten until both are at most 2, rounded out to steps of 0.2 at that scale,
        /// scaled back, and then every count from lineCount down to 3 is scored by CalcZeroRatio.
        /// </summary>
        public static void GetMinMaxRangeFromValues(double minValue, double maxValue, out double minRange, out double maxRange, ref int lineCount, EcuParameter rtItem)
        {
            double multiplicationFac = 1;
            // For a range of 0 to 6500 the factor shrinks to 0.0001, giving 0.65.
            while (Math.Abs(minValue * multiplicationFac) > 2 || Math.Abs(maxValue * multiplicationFac) > 2) // if value is large the divide by 10
            {
                multiplicationFac *= 0.1;
            }

            //always use zero line if neg and pos
            if (0 > minValue && maxValue > 0)
            {
                if (Math.Abs(minValue) > maxValue)
                {
                    maxValue = (0 - minValue);
                }
                else
                {
                    minValue = (0 - maxValue);
                }
                lineCount = lineCount * 2;
            }

            minRange = RoundDownEven(minValue * multiplicationFac, 1);
            // 0.65 rounds up to 0.8 at the 0.2 step, so after unscaling the range is 0 to 8000.
            maxRange = RoundUpEven(maxValue * multiplicationFac, 1);
            minRange = minRange / multiplicationFac;
            maxRange = maxRange / multiplicationFac;

            int inputLineCount = lineCount;
            double inputValue = 10000;
            // Counts are tried from the highest down to 3. The strict comparison keeps the first
            // best score, so ties favour more lines.
            while (!(lineCount < 3))
            {
                double outputValue = CalcZeroRatio(minRange, maxRange, lineCount, rtItem);
                if (inputValue > outputValue) // if this one is better
                {
                    inputValue = outputValue;
                    inputLineCount = lineCount;
                }
                lineCount--;
            }
            // The caller's lineCount is overwritten with the chosen count through the ref
            // parameter.
            lineCount = inputLineCount;
        }

        /// <summary>
        /// Scores a set of grid labels; lower is better. It is the ratio of non-zero digits to
        /// zeros, minus 1 when some label reads "1.000", and 10000 when no zeros appear at all.
        /// </summary>
        private static double CalcZeroRatio(double minRange, double maxRange, int lineCount, EcuParameter rtItem)
        {
            double zeroCount = 0;
            double digitExt0Count = 0;
            double haveOne = 0;
            //combine all valuses and look for zeros, digits have 0 and nodigit have 1
            for (int i = 0; i <= lineCount; i++)
            {
                double dispVal = minRange + (((maxRange - minRange) / (double)lineCount) * i);

                string valStr = rtItem.FormatAsStringNoUnit(dispVal);

                zeroCount += valStr.Count(x => x == '0');
                digitExt0Count += valStr.Count(x => IsDigitExZero(x));
                // A label of exactly "1.000" is rewarded so ranges that hit a unit value are
                // preferred.
                if (valStr == "1.000")
                    haveOne = -1;
            }
            if (zeroCount == 0)
            {
                return 10000;
            }

            // Labels "0", "2000" and "4000" hold 7 zeros and 2 other digits, scoring about 0.29.
            double result = digitExt0Count / zeroCount;
            result += haveOne;
            return result;
        }

        /// <summary>
        /// Digits 1–9; zero and non-digit characters such as "." or "-" return false.
        /// </summary>
        private static bool IsDigitExZero(char digit)
        {
            if (digit == '0')
                return false;
            return Char.IsDigit(digit);
        }


        #endregion

        /// <summary>
        /// The range comes from the main log, widened to cover the compare log when it has the
        /// channel, and replaced by the fixed ZeroValue/FullScale when AutoRange is off.
        /// </summary>
        private void GetPlotChannelMinMax(LogPlotSeries plotChannel, out double minValue, out double maxValue)
        {
            minValue = logDataHandler.GetMinValue(plotChannel.GraphSettings.DataIndex);
            maxValue = logDataHandler.GetMaxValue(plotChannel.GraphSettings.DataIndex);

            if (compareFileDataLogHandler != null)
            {
                if (compareFileDataLogHandler.IsChValid(plotChannel.GraphSettings.DataIndex))
                {
                    minValue = Math.Min(minValue, compareFileDataLogHandler.GetMinValue(plotChannel.GraphSettings.DataIndex));
                    maxValue = Math.Max(maxValue, compareFileDataLogHandler.GetMaxValue(plotChannel.GraphSettings.DataIndex));
                }
            }

            if (!plotChannel.GraphSettings.AutoRange)
            {
                minValue = plotChannel.GraphSettings.ZeroValue;
                maxValue = plotChannel.GraphSettings.FullScale;

            }
        }

        /// <summary>
        /// Maps a 0–1 value into the channel's vertical band (MinSizeProcent to MaxSizeProcent of
        /// the area), clamps it to the area, then flips it because screen y grows downwards.
        /// </summary>
        private int YPosFromValue(LogPlotSeries plotChannel, Rectangle plotArea, double ptValue)
        {
            double lowerLimit = plotChannel.GraphSettings.MinSizeProcent * 0.01;
            double higherLimit = plotChannel.GraphSettings.MaxSizeProcent * 0.01;

            // Band 50–100 % with value 0.5 gives 0.75; in an area 101 px tall starting at y = 10
            // that lands at 0.25 × 100 + 10 = 35.
            ptValue = (ptValue * (higherLimit - lowerLimit)) + lowerLimit;

            ptValue = MiscStatic.limitRange(ptValue, 0, 1);
            return (int)((1 - ptValue) * (plotArea.Height - 1)) + plotArea.Y;
        }

        /// <summary>
        /// Both keyboard or menu entry points share one search and differ only in direction.
        /// </summary>
        internal void ShowPreviusHightlight()
        {
            FindNextHighlight(false);
        }

        internal void ShowNextHightlight()
        {
            FindNextHighlight(true);
        }

        /// <summary>
        /// Moves the cursor to the start of the next or previous run of samples matching the
        /// highlight rule. A run the cursor is already in is skipped. The walk stops at either end
        /// without moving anything, and sample 0 is never visited.
        /// </summary>
        private void FindNextHighlight(bool countUp)
        {
            int curHightDataPt = GetCurrentHightlightDataPt() ;
            if (HightlightEnable && logDataHandler.IsChValid(HightlightCHIndex))
            {
                bool lastState = false;

                int ptr = curHightDataPt;

                while (ptr < logDataHandler.DataLength && ptr > 0)
                {
                    double val = logDataHandler.GetDataValue(HightlightCHIndex, ptr);

                    bool compareResult = ValueCompare(val, HighlightOperator, HighlightCompareValue);

                    if (compareResult)
                    {
                        // Starting inside a matching run marks it as seen, so the search continues
                        // past its end.
                        if (ptr == curHightDataPt)
                            lastState = true;
                        if (!lastState)
                        {
                            // Centres the view and the cursor on the found sample, then refreshes
                            // the freeze frame and the display.
                            LogCenterPositionPt = MiscStatic.limitRange(ptr, 0, logDataHandler.DataLength - 1);
                            GraphLineHighlightValuePtr = MiscStatic.limitRange(ptr, 0, logDataHandler.DataLength - 1);
                            UpdateFreezeFrameData();
                            InvalidateLocalControl();
                            break;
                        }

                    }
                    else
                    {
                        lastState = false;
                    }

                    if (countUp)
                        ptr++;
                    else
                        ptr--;
                }

            }
        }

        /// <summary>
        /// Orders value-list entries by descending stored screen y, so the curve lowest on screen
        /// comes first.
        /// </summary>
        private static int ValueHelperRelativeValueCompare(valuesToDrawHelper.valuesToDrawStoreHelper x, valuesToDrawHelper.valuesToDrawStoreHelper y)
        {
            return y.RelativeCompareValue.CompareTo(x.RelativeCompareValue);
        }

        /// <summary>
        /// Rounded button with 6 px corner arcs, filled yellow for not connected, green for live
        /// and pink for paused, at alpha 200.
        /// </summary>
        private void DrawPlayPauseButton(Graphics graphics, Rectangle borderRect, string strText)
        {
            Brush brushObj = new SolidBrush(this.ForeColor);
            Pen penObj = new Pen(this.ForeColor);
            GraphicsPath path = new GraphicsPath();
            int radius = 6;
            // Corner arcs are added clockwise from the top-right, and CloseFigure joins them into
            // one outline.
            path.AddArc(borderRect.X + borderRect.Width - radius, borderRect.Y, radius, radius, 270, 90);
            path.AddArc(borderRect.X + borderRect.Width - radius, borderRect.Y + borderRect.Height - radius, radius, radius, 0, 90);
            path.AddArc(borderRect.X, borderRect.Y + borderRect.Height - radius, radius, radius, 90, 90);
            path.AddArc(borderRect.X, borderRect.Y, radius, radius, 180, 90);
            path.CloseFigure();

            if (DisablePauseButton) // Not connected
            {
                SolidBrush fillBrush = new SolidBrush(Color.FromArgb(200, Color.Yellow));
                graphics.FillPath(fillBrush, path);
                fillBrush.Dispose();
            }
            else if (FollowLatestData) // in Play mode
            {
                SolidBrush fillBrush = new SolidBrush(Color.FromArgb(200, Color.LimeGreen));
                graphics.FillPath(fillBrush, path);
                fillBrush.Dispose();
            }
            else // in Pause mode
            {
                SolidBrush fillBrush = new SolidBrush(Color.FromArgb(200, Color.HotPink));
                graphics.FillPath(fillBrush, path);
                fillBrush.Dispose();
            }
            graphics.DrawPath(penObj, path);

            StringFormat stringFormat = new StringFormat();
            stringFormat.Alignment = StringAlignment.Center;
            stringFormat.LineAlignment = StringAlignment.Center;
            graphics.DrawString(strText, plotValueFont, brushObj, borderRect, stringFormat);
            stringFormat.Dispose();
            brushObj.Dispose();
            penObj.Dispose();
            path.Dispose();
        }

        /// <summary>
        /// Callout under a point: a 10 px vertical tick, a 5 px sideways step and a 14 px tall box
        /// centred on that step. With drawRight the box ends at the step and extends to the left.
        /// </summary>
        private void DrawTimeMarker(Graphics graphics, Point fromPoint, string strText, bool drawRight)
        {
            Brush brushObj = new SolidBrush(this.ForeColor);
            Pen penObj = new Pen(Color.WhiteSmoke);
            Brush callOutFill = new SolidBrush(Color.WhiteSmoke);

            SizeF format = graphics.MeasureString(strText, plotValueFont);
            Point pt1 = fromPoint; pt1.Y += 2;
            Point pt2 = pt1; pt2.Y += 10;
            Point pt3 = pt2; if (drawRight) pt3.X -= 5; else pt3.X += 5;

            Rectangle borderR;
            if (drawRight)
                borderR = new Rectangle(pt3.X - (int)format.Width - 4, pt3.Y - 7, (int)format.Width + 4, 14);
            else
                borderR = new Rectangle(pt3.X, pt3.Y - 7, (int)format.Width + 4, 14);

            graphics.DrawLine(penObj, pt1, pt2);
            graphics.DrawLine(penObj, pt2, pt3);
            graphics.FillRectangle(callOutFill, borderR);
            graphics.DrawRectangle(penObj, borderR);
            StringFormat sf = new StringFormat();
            sf.LineAlignment = StringAlignment.Center;
            sf.Alignment = StringAlignment.Center;
            graphics.DrawString(strText, plotValueFont, brushObj, borderR, sf);



            brushObj.Dispose();
            penObj.Dispose();
            callOutFill.Dispose();
            sf.Dispose();
        }

        bool shiftDown = false;
        int updateCnt = 0;

        #region Mouse events
        /// <summary>
        /// Releasing the button ends plot dragging and both overview edge drags.
        /// </summary>
        protected override void OnMouseUp(MouseEventArgs e)
        {
            enableDragTimer = false;
            zoomLeftDragActive = false;
            zoomRightDragActive = false;
            base.OnMouseUp(e);
        }


        // Start of getting the closest line to a point.

        double sqr(double x) { return x * x; }

        /// <summary>
        /// Squared distance between a point and (wX, wY).
        /// </summary>
        double dist2(Point v, double wX, double wY)
        {
            return sqr(v.X - wX) + sqr(v.Y - wY);
        }

        /// <summary>
        /// Distance in pixels from the pointer to one drawn line segment, used to find the nearest
        /// curve.
        /// </summary>
        double distToSegment(Point p, Point v, Point w) { return Math.Sqrt(distToSegmentSquared(p, v, w)); }

        /// <summary>
        /// Projects p onto the segment v–w and clamps to its ends: p (5, 5) against (0, 0)–(10, 0)
        /// gives t = 0.5, nearest point (5, 0), squared distance 25.
        /// </summary>
        double distToSegmentSquared(Point p, Point v, Point w)
        {
            double tLen = dist2(v, w.X, w.Y);

            // A zero-length segment reduces to point distance.
            if (tLen == 0) return dist2(p, v.X, v.Y);

            double  t = ((p.X - v.X) * (w.X - v.X) + (p.Y - v.Y) * (w.Y - v.Y)) / tLen;
            // Clamping t keeps the nearest point on the segment instead of on its infinite
            // extension.
            t = Math.Max(0, Math.Min(1, t));
            return dist2(p, v.X + t * (w.X - v.X),
                            v.Y + t * (w.Y - v.Y));
        }
        //   End of getting the closest line to a point.

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            // Without a data handler there is nothing to map the pointer to, so movement is
            // ignored.
            if (logDataHandler == null) return;



            // Movement with the left button held goes to the drag and zoom logic; any other
            // movement is a hover.
            if (e.Button == MouseButtons.Left)
            {
                MouseClickMoveHandler(e.Location, true);
            }
            else // Just a hover move
            {
                // A hover ends any drag, which covers a button released outside the control.
                enableDragTimer = false;
                zoomLeftDragActive = false;
                zoomRightDragActive = false;

                // Selected line that is closest to the point.
                double closestLine = 10000;
                int closestLineCh = -1;
                int closetsDataPtr = 0;
                if (PlotChannels.Count != 0)
                {
                    // Frame position under the pointer, (x - left) / StepSize: 400 px at StepSize
                    // 4 is position 100.
                    double ptrToMouse = (((e.Location.X - hitTestArea.X) * (hitTestArea.Width / StepSize))) / (hitTestArea.Width);
                    foreach (var graphLine in LastDrawGraphLines)
                    {
                        if (graphLine.pointList != null)
                        {
                            

                            // Find points around the selection.
                            int start = (int)Math.Max(0.00f, ptrToMouse - 10);
                            // Only segments within 10 frame positions either side of the pointer
                            // are tested, which keeps hover cost constant.
                            int close = (int)Math.Min(graphLine.pointList.Length - 1, ptrToMouse + 10);

                            for (int line = start; line < close; line++)
                            {
                                double pointDist = distToSegment(e.Location, graphLine.pointList[line], graphLine.pointList[line + 1]);

                                if (closestLine > pointDist)
                                {
                                    closestLine = pointDist;
                                    closestLineCh = graphLine.chNr;
                                    closetsDataPtr = line + graphLine.firstDataPtr;
                                }
                            }
                        }
                    }
                    
                    // More than 10 px from every curve counts as no curve.
                    if (closestLine > 10)
                    {
                        closestLineCh = -1;
                    }
                }

                GraphLineToHighlight = closestLineCh;

                LastMousePosition = e.Location;
                if (hitTestArea.Contains(e.Location))
                {
                    double mouseXPosProc = (double)(e.Location.X - hitTestArea.X) / hitTestArea.Width;
                    // Absolute cursor sample, clamped to the log: 400 px at StepSize 4 with
                    // firstPt 100 gives sample 200.
                    GraphLineHighlightValuePtr = MiscStatic.limitRange((int)Math.Round(hitTestArea.Width * mouseXPosProc / StepSize) + firstPt, 0, logDataHandler.DataLength - 1);

                    // The flag is raised only when the sample or the hovered channel changes;
                    // highlightValueTimer then does the freeze-frame work.
                    if (lastGraphLineHighlightValuePtr != GraphLineHighlightValuePtr || !(lastGraphLineToHighlight == GraphLineToHighlight))
                    {
                        lastGraphLineHighlightValuePtr = GraphLineHighlightValuePtr;
                        lastGraphLineToHighlight = GraphLineToHighlight;
                        MouseMoveSinceLastRedraw = true;
                    }
                }
            }

            Rectangle overviewActiveArea = GetActiveAreaRectInOverview();
            Rectangle overviewActiveAreaLeft = new Rectangle(overviewActiveArea.Left - 4, overviewActiveArea.Top, 8, overviewActiveArea.Height);
            Rectangle overviewActiveAreaRight = new Rectangle(overviewActiveArea.Right - 4, overviewActiveArea.Top, 8, overviewActiveArea.Height);
            // Within 4 px of either edge of the visible rectangle in the overview, the cursor
            // shows a resize arrow as a hint that the edge can be dragged.
            if (overviewActiveAreaLeft.Contains(e.Location) || overviewActiveAreaRight.Contains(e.Location))
            {
                this.Cursor = Cursors.SizeWE;
            }
            else
            {
                this.Cursor = Cursors.Default;
            }



            
        }

        Point mouseLeftDownPt;
        private bool hasFirstSelectionClick = false;

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            if (logDataHandler == null) return;

            if (e.Button == MouseButtons.Left)
            {
                // The press point is kept: later moves test it to decide which region the drag
                // belongs to, and measure the drag distance from it.
                mouseLeftDownPt = e.Location;
                MouseClickMoveHandler(mouseLeftDownPt, false);
            }
            else
            {
                enableDragTimer = false;
                zoomLeftDragActive = false;
                zoomRightDragActive = false;
            }
        }

        /// <summary>
        /// Handles presses (mouseMove false) and left-drag moves (true). Tests run in order: live
        /// button, right overview edge, left overview edge, overview click, compare bar, plot area.
        /// The edge tests therefore win over a plain overview click.
        /// </summary>
        private void MouseClickMoveHandler(Point mousePt, bool mouseMove)
        {
            // Pointer position as a 0–1 fraction of hitTestArea, clamped; overview and compare bar
            // clicks reuse the same fraction.
            double mouseXPosProc = (double)(mousePt.X - hitTestArea.X) / hitTestArea.Width;
            bool dragging = false;
            if (mouseXPosProc > 1)
                mouseXPosProc = 1;
            if (0 > mouseXPosProc)
                mouseXPosProc = 0;


            Rectangle overviewActiveArea = GetActiveAreaRectInOverview();
            Rectangle overviewActiveAreaLeft = new Rectangle(overviewActiveArea.Left - 4, overviewActiveArea.Top, 8, overviewActiveArea.Height);
            Rectangle overviewActiveAreaRight = new Rectangle(overviewActiveArea.Right - 4, overviewActiveArea.Top, 8, overviewActiveArea.Height);


            // The button reacts on press only; movement after pressing it is ignored.
            if (liveTextRect.Contains(mouseLeftDownPt))
            {
                if (mouseMove)
                    return;

                if (!DisablePauseButton)
                {
                    // Toggles live/paused, pauses or resumes the handler and refreshes the freeze
                    // frame to match.
                    FollowLatestData = !FollowLatestData;
                    NewDataAdded();
                    if (!FollowLatestData)
                    {
                        logDataHandler.SetPause(true);
                        UpdateFreezeFrameData();
                    }
                    else
                    {
                        logDataHandler.SetPause(false);
                        UpdateFreezeFrameData();
                    }
                }
            }
            else if ((overviewActiveAreaRight.Contains(mousePt) || zoomRightDragActive) && !zoomLeftDragActive)
            {
                // The right-edge drag keeps the left edge fixed at zoomStartPos and follows the
                // pointer with the right edge.
                if (mouseMove)
                {
                    if (zoomRightDragActive)
                    {
                        SetStepSizeFromOverviewAreaEndXPos(zoomStartPos, mousePt.X - overviewGraphArea.X);
                        InvalidateLocalControl();
                    }

                }
                else
                {
                    // A press on the right edge stores the current left edge in overview
                    // coordinates and starts the drag.
                    zoomStartPos = overviewActiveArea.Left - overviewGraphArea.Left;
                    zoomRightDragActive = true;
                }
            }
            else if ((overviewActiveAreaLeft.Contains(mousePt) || zoomLeftDragActive) && !zoomRightDragActive)
            {
                if (mouseMove)
                {
                    if (zoomLeftDragActive)
                    {
                        // The left-edge drag moves the start while the right edge stays at
                        // zoomEndPos.
                        SetStepSizeFromOverviewAreaEndXPos(mousePt.X - overviewGraphArea.X, zoomEndPos);
                        InvalidateLocalControl();
                    }

                }
                else
                {
                    zoomEndPos = overviewActiveArea.Right - overviewGraphArea.Left;
                    zoomLeftDragActive = true;
                }
            }
            else if (overviewGraphArea.Contains(mouseLeftDownPt))
            {
                // An overview click jumps to that fraction of the log: 0.25 of 4001 samples
                // centres sample 1000.
                int newPtPos = (int)((logDataHandler.DataLength - 1) * mouseXPosProc);
                LogCenterPositionPt = newPtPos;
                GraphLineHighlightValuePtr = newPtPos;
                GraphLineHighlightValuePtr = MiscStatic.limitRange(GraphLineHighlightValuePtr, 0, logDataHandler.DataLength - 1);
                UpdateFreezeFrameData();
                InvalidateLocalControl();
            }
            else if (compareScrollRect.Contains(mouseLeftDownPt))
            {
                int compareOverFlowStart = 0 - (compareFileDataLogHandler.DataLength - 10);
                int compareOverFlowEnd = logDataHandler.DataLength - 10;

                // Inverse of the bar mapping in OnPaint: with range -500 to 1000, fraction 0.5
                // gives 0.5 × 1500 - 500 = 250.
                fileCompareOffset = (int)(((1 - mouseXPosProc) * (compareOverFlowEnd - compareOverFlowStart))) + compareOverFlowStart;
                InvalidateLocalControl();
            }
            else if (hitTestArea.Contains(mouseLeftDownPt))
            {
                // Shift-click selection: the first click sets both ends; later clicks move
                // whichever end is nearer. With 100–200, a click at 170 (past the midpoint 150)
                // moves the end, and 120 moves the start.
                if ((Control.ModifierKeys & Keys.Shift) != 0)
                {
                    int selectedIndex = (int) Math.Round(hitTestArea.Width * mouseXPosProc / StepSize) + firstPt;
                    if (!hasFirstSelectionClick)
                    {
                        hasFirstSelectionClick = true;
                        selectionStartIndex = selectedIndex;
                        selectionEndIndex = selectedIndex;
                    }
                    else
                    {
                        if (selectedIndex > selectionStartIndex + ((selectionEndIndex - selectionStartIndex) / 2))
                            selectionEndIndex = selectedIndex;
                        else
                            selectionStartIndex = selectedIndex;
                    }
                    UpdateFreezeFrameData();
                    InvalidateLocalControl();
                }
                else
                {
                    if (mouseMove)
                    {
                        // Drag speed in samples per timer tick: 40 px from the press at StepSize 4
                        // scrolls 10 samples every 100 ms.
                        dragStepSize = (int)((mousePt.X - mouseLeftDownPt.X) / StepSize);
                        dragging = true;
                    }
                    else
                    {
                        // A plain click centres the view and the cursor on the clicked sample.
                        int pt = (int) Math.Round(hitTestArea.Width * mouseXPosProc / StepSize) + firstPt;
                        LogCenterPositionPt = pt;
                        GraphLineHighlightValuePtr = pt;
                        GraphLineHighlightValuePtr = MiscStatic.limitRange(GraphLineHighlightValuePtr, 0, logDataHandler.DataLength - 1);
                        UpdateFreezeFrameData();
                        InvalidateLocalControl();
                    }
                }
            }

            // Only a plot drag leaves the timer running; every other branch switches it off.
            enableDragTimer = dragging;
        }



        /// <summary>
        /// Set from the drag distance and applied once per mouseDragTimer tick.
        /// </summary>
        int dragStepSize = 0;
        bool enableDragTimer = false;
        /// <summary>
        /// Edge drags stay active after the pointer leaves the 8 px handle until the button is
        /// released.
        /// </summary>
        bool zoomLeftDragActive = false;
        bool zoomRightDragActive = false;


        /// <summary>
        /// Fixed overview edges during an edge drag, in pixels from the overview's left side.
        /// </summary>
        int zoomEndPos = 0;
        int zoomStartPos = 0;

        /// <summary>
        /// A selection counts as active only when the end lies after the start; 0/0 means none.
        /// </summary>
        int selectionStartIndex = 0;
        int selectionEndIndex = 0;


        /// <summary>
        /// Raised by hover changes and consumed by highlightValueTimer.
        /// </summary>
        bool MouseMoveSinceLastRedraw = false;
        Point LastMousePosition = new Point();

        /// <summary>
        /// A double click clears the selection and resets Shift-click selection to its first-click
        /// state.
        /// </summary>
        protected override void OnMouseDoubleClick(MouseEventArgs e)
        {
            hasFirstSelectionClick = false;
            selectionStartIndex = 0;
            selectionEndIndex = 0;
            InvalidateLocalControl();

            base.OnMouseDoubleClick(e);
        }

        /// <summary>
        /// Arrow keys are used for focus navigation before OnKeyDown sees them, so they are handled
        /// here. Left/Right move one sample, or with Shift about 10 px of samples (2 at StepSize 4,
        /// 40 at 0.25).
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        { // Need to catch this to handle arrow keys
            bool isShiftKeyDown = (keyData & Keys.Shift) != 0;
            bool isCtrlKeyDown = (keyData & Keys.Control) != 0;
            Keys pureKeyCode = ((keyData & Keys.KeyCode)); // Filter away control / alt

            int moveDir = 0;
            int moveAmount = 1;
            if (isShiftKeyDown)
                moveAmount = (int)(10 / StepSize);
            shiftDown = isShiftKeyDown;

            if (pureKeyCode == Keys.Left)
            {
                moveDir = -moveAmount;
            }

            if (pureKeyCode == Keys.Right)
            {
                moveDir = moveAmount;
            }

            if (moveDir != 0)
            {
                // Ctrl+arrow shifts the compare log instead. The sign flip makes the dashed curve
                // move in the arrow's direction, within the same range as the compare bar.
                if (isCtrlKeyDown && compareFileDataLogHandler != null)
                {
                    int compareOverFlowStart = 0 - (compareFileDataLogHandler.DataLength - 10);
                    int compareOverFlowEnd = logDataHandler.DataLength - 10;
                    moveDir = 0 - moveDir;
                    fileCompareOffset = MiscStatic.limitRange(moveDir + fileCompareOffset, compareOverFlowStart, compareOverFlowEnd);
                }
                else
                {
                    // Moving the centre and the cursor by the same amount keeps the cursor at the
                    // same place on screen until the view hits an end.
                    LogCenterPositionPt = MiscStatic.limitRange(moveDir + LogCenterPositionPt, 0, logDataHandler.DataLength - 1);
                    GraphLineHighlightValuePtr = MiscStatic.limitRange(moveDir + GraphLineHighlightValuePtr, 0, logDataHandler.DataLength - 1);
                }
                UpdateFreezeFrameData();
                InvalidateLocalControl();
                return true;
            }
            else if (pureKeyCode == Keys.Up)
            {

                // Up zooms to the next larger preset; a custom StepSize of 3 goes to 4.
                if (stdZoomLevels.Last() > StepSize)
                {
                    SetZoomMaintainHighlightPos(Array.Find(stdZoomLevels, x => x > StepSize));
                    InvalidateLocalControl();
                }

                // The key is consumed even at the largest zoom so focus does not move.
                return true;
            }
            else if (pureKeyCode == Keys.Down)
            {
                if (StepSize > stdZoomLevels.First())
                {
                    // Down zooms to the next smaller preset below the current StepSize.
                    SetZoomMaintainHighlightPos(Array.FindLast(stdZoomLevels, x => StepSize > x));
                    InvalidateLocalControl();
                }
                return true;
            }

            return false;
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            // These keys step the freeze-frame value by 1, or 5 with Shift; without a
            // freezeFrameHandler they do nothing.
            if (e.KeyCode == Keys.Q || e.KeyCode == Keys.W || e.KeyCode == Keys.PageUp || e.KeyCode == Keys.PageDown || e.KeyCode == Keys.Add || e.KeyCode == Keys.Subtract || e.KeyCode == Keys.OemMinus || e.KeyCode == Keys.Oemplus)
            {
                e.SuppressKeyPress = true;
                double delta = 1;
                // W, PageUp, Add and Oemplus count upward; the other listed keys count downward.
                if (!(e.KeyCode == Keys.W || e.KeyCode == Keys.PageUp || e.KeyCode == Keys.Add || e.KeyCode == Keys.Oemplus)) delta = -delta;
                if (e.Shift) delta *= 5;
                if (freezeFrameHandler != null)
                {
                    freezeFrameHandler.ChangeRequestValue = delta;
                    freezeFrameHandler.SendChangeRequestEvent();
                }
            }
            base.OnKeyDown(e);
        }

        /// <summary>
        /// Applies the drag speed on each tick while a plot drag is active, moving the view and the
        /// cursor together.
        /// </summary>
        private void MouseDragTimer(object sender, EventArgs e) // Called when drag timer fitres, updates graph area when dragging
        {
            if (enableDragTimer)
            {
                int delta = dragStepSize;
                LogCenterPositionPt = MiscStatic.limitRange( delta + LogCenterPositionPt, 0, logDataHandler.DataLength - 1);
                GraphLineHighlightValuePtr = MiscStatic.limitRange(delta + GraphLineHighlightValuePtr, 0, logDataHandler.DataLength - 1);
                UpdateFreezeFrameData();
                InvalidateLocalControl();
            }
        }

        /// <summary>
        /// Throttled consumer of hover changes; updateCnt counts the updates done.
        /// </summary>
        private void HighlightValueTimer(object sender, EventArgs e)
        {
            if (MouseMoveSinceLastRedraw)
            {
                MouseMoveSinceLastRedraw = false;
                UpdateFreezeFrameData();
                InvalidateLocalControl();
                updateCnt++;
            }
        }

        /// <summary>
        /// While following or empty, marks the freeze frame invalid. Otherwise it copies every
        /// channel's value at the cursor sample into freezeFrameHandler and notifies it, then
        /// raises this control's UpdateEvent.
        /// </summary>
        public void UpdateFreezeFrameData()
        {
            if (freezeFrameHandler == null)
                return;
            if (FollowLatestData || logDataHandler.DataLength == 0)
            {
                freezeFrameHandler.FreezeFrameValid = false;
                freezeFrameHandler.SendUpdateEvent();
            }
            else
            {
                freezeFrameHandler.FreezeFrameValid = true;

                List<int> channelList = logDataHandler.GetAllChannels();

                int dataPt = GetCurrentHightlightDataPt();
                // Keeps the sample inside the log before reading each channel.
                if (!(dataPt < logDataHandler.DataLength))
                    dataPt = logDataHandler.DataLength - 1;

                foreach (int ch in channelList)
                {
                    freezeFrameHandler.SetValue(ch, logDataHandler.GetDataValue(ch, dataPt));
                }

                freezeFrameHandler.SendUpdateEvent();

                // UpdateEvent is raised only after a valid freeze frame has been written.
                SendUpdateEvent();
            }
        }
        #endregion

        /// <summary>
        /// Listeners are told when the paused cursor position has produced new freeze-frame values.
        /// </summary>
        public event EventHandler UpdateEvent;

        public void SendUpdateEvent()
        {
            UpdateEvent?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Static, so every control instance shares one palette.
        /// </summary>
        static List<Color> graphLineColorList = new List<Color>();  // Local handler takes care of that

        /// <summary>
        /// Read by PlotAreaColor and BackContrastColor on each paint.
        /// </summary>
        bool darkBackColor = false;

        public bool DarkBackColor { get => darkBackColor; set => darkBackColor = value; }
        /// <summary>
        /// The setter does not rebuild the layout; the menu actions that change it call
        /// CalcPlotAreas themselves.
        /// </summary>
        public bool DisplayOverview { get; set; }
        /// <summary>
        /// Takes effect on the next repaint for the hovered channel.
        /// </summary>
        public bool DisplayGridLines { get; set; }

        #region Graph Context Menu
        /// <summary>
        /// A right-click over a plot area builds a new context menu each time, so its check marks
        /// always reflect the current state.
        /// </summary>
        protected override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);

            if (e.Button == MouseButtons.Right)
            {
                int selectedPlotArea = HitTestPlotArea(e.Location);
                if (selectedPlotArea == -1)
                    return;
                // Stored so the menu actions, which run later, know which area was clicked.
                lastMenuPlotArea = selectedPlotArea;


                ContextMenuStrip menu = new ContextMenuStrip();

                ToolStripMenuItem itemAddChannelDialog = new ToolStripMenuItem("Select channels...");
                itemAddChannelDialog.Image = Resources.Plus_16;
                itemAddChannelDialog.Click += DisplayAddDialog;
                menu.Items.Add(itemAddChannelDialog);

                ToolStripMenuItem itemChannelSetupDialog = new ToolStripMenuItem("Channel setup...");
                itemChannelSetupDialog.Image = Resources.Design_16;
                itemChannelSetupDialog.Click += DisplaySetupDialog;
                menu.Items.Add(itemChannelSetupDialog);

                #region presets
                bool channelPresetActive = true;
                ToolStripMenuItem itemsPresets = new ToolStripMenuItem("Channel presets");
                itemsPresets.Image = Resources.Group_of_Questions_16;

                ToolStripMenuItem itemSaveCurPreset = new ToolStripMenuItem("Save current...");
                itemSaveCurPreset.Click += new EventHandler(ChannelSetupAdd);
                itemsPresets.DropDownItems.Add(itemSaveCurPreset);


                // Each preset gets a submenu of four actions; the preset name in Tag is how the
                // handlers find its channel list.
                foreach (string name in ChannelSetupNames)
                {
                    ToolStripMenuItem itemPreset = new ToolStripMenuItem(name);
                    ToolStripMenuItem itemSetToArea = new ToolStripMenuItem("Set channels to area");
                    itemSetToArea.Click += new EventHandler(ChannelSetupSetToArea);
                    itemSetToArea.Tag = name;
                    itemPreset.DropDownItems.Add(itemSetToArea);
                    ToolStripMenuItem itemAddToArea = new ToolStripMenuItem("Add channels to area");
                    itemAddToArea.Click += new EventHandler(ChannelSetupAddToArea);
                    itemAddToArea.Tag = name;
                    itemPreset.DropDownItems.Add(itemAddToArea);
                    ToolStripMenuItem itemAddNew = new ToolStripMenuItem("Add to new area");
                    itemAddNew.Click += new EventHandler(ChannelSetupNewArea);
                    itemAddNew.Tag = name;
                    itemPreset.DropDownItems.Add(itemAddNew);
                    ToolStripMenuItem itemRemovePreset = new ToolStripMenuItem("Remove channel preset");
                    itemRemovePreset.Click += new EventHandler(ChannelSetupRemovePreset);
                    itemRemovePreset.Tag = name;
                    itemPreset.DropDownItems.Add(itemRemovePreset);
                    itemsPresets.DropDownItems.Add(itemPreset);
                }

                menu.Items.Add(itemsPresets);
                #endregion

                #region Selection
                ToolStripMenuItem itemSelection = new ToolStripMenuItem("Selection");
                itemSelection.Image = Resources.Crop_16;

                ToolStripMenuItem itemStartSelection = new ToolStripMenuItem("Begin selection");
                itemStartSelection.Image = Resources.first_1_16;
                itemStartSelection.Click += new EventHandler(StartSelectionMenuItem_Click);
                itemSelection.DropDownItems.Add(itemStartSelection);
                if (selectionStartIndex >= 0)
                {
                    ToolStripMenuItem itemEndSelection = new ToolStripMenuItem("End selection");
                    itemEndSelection.Image = Resources.last_1_16;
                    itemEndSelection.Click += new EventHandler(EndSelectionMenuItem_Click);
                    itemSelection.DropDownItems.Add(itemEndSelection);
                }

                // The selection actions appear once start and end indexes are set.
                if (selectionStartIndex >= 0 && selectionEndIndex > 0)
                {
                    ToolStripMenuItem itemClrSel = new ToolStripMenuItem("Clear selection");
                    itemClrSel.Click += new EventHandler(ClrSelMenuClick);
                    itemSelection.DropDownItems.Add(itemClrSel);

                    ToolStripMenuItem itemTrqMgm = new ToolStripMenuItem("Import as baseline for Power Management");
                    itemTrqMgm.Click += new EventHandler(TrqMgmMenuClick);
                    itemSelection.DropDownItems.Add(itemTrqMgm);

                    ToolStripMenuItem itemAutotune = new ToolStripMenuItem("Autotune VE");
                    itemAutotune.Click += new EventHandler(AutoTuneSelMenuClick);
                    itemSelection.DropDownItems.Add(itemAutotune);

                    ToolStripMenuItem itemSaveSelfLog = new ToolStripMenuItem("Save selection as new log file...");
                    itemSaveSelfLog.Image = Resources.Save_16;
                    itemSaveSelfLog.Click += new EventHandler(SaveSelectionLogMenuClick);
                    itemSelection.DropDownItems.Add(itemSaveSelfLog);

                    // Opening the selection in a new window is offered only for realtime logs.
                    if (logDataHandler.GetType() == typeof(RealtimeDataPlotLogHandler))
                    {
                        ToolStripMenuItem itemOpenSelfLog = new ToolStripMenuItem("Open selection in log window");
                        itemOpenSelfLog.Image = Resources.Open_in_Popup_16;
                        itemOpenSelfLog.Click += new EventHandler(OpenSelectionInWindowLogMenuClick);
                        itemSelection.DropDownItems.Add(itemOpenSelfLog);
                    }
                }
                menu.Items.Add(itemSelection);
                #endregion



                #region zoom
                ToolStripMenuItem itemZoom = new ToolStripMenuItem("Zoom");
                itemZoom.Image = Resources.Zoom_In_16;
                bool zoomFound = false;
                for (int i = 0; i < stdZoomLevels.Length; i++)
                {
                    // The item text is "value x", which ZoomMenuClick parses back into a StepSize.
                    ToolStripMenuItem zoomLevelItem = new ToolStripMenuItem(stdZoomLevels[i] + " x");
                    // An exact match with a preset is checked; a StepSize from an overview drag
                    // shows a disabled "Custom" entry instead.
                    if (StepSize == stdZoomLevels[i])
                    {
                        zoomLevelItem.Checked = true;
                        zoomFound = true;
                    }
                    zoomLevelItem.Click += new EventHandler(ZoomMenuClick);
                    itemZoom.DropDownItems.Add(zoomLevelItem);
                }
                if (!zoomFound)
                {
                    ToolStripMenuItem CustomZoomLevelItem = new ToolStripMenuItem("Custom (" + StepSize + " x)");
                    CustomZoomLevelItem.Checked = !zoomFound;
                    CustomZoomLevelItem.Enabled = false;
                    itemZoom.DropDownItems.Add(CustomZoomLevelItem);
                }
                menu.Items.Add(itemZoom);
                #endregion

                #region color
                ToolStripMenuItem itemColor = new ToolStripMenuItem("Color");
                itemColor.Image = Resources.Border_Color_16;
                ToolStripMenuItem itemWhite = new ToolStripMenuItem("White background");
                ToolStripMenuItem itemBlack = new ToolStripMenuItem("Black background");
                if (!darkBackColor)
                {
                    itemWhite.Checked = true;
                    itemBlack.Checked = false;
                }
                // Both colour items request a redraw through NewDataAdded after switching.
                itemWhite.Click += (a, b) =>
                    {
                        darkBackColor = false;
                        NewDataAdded();
                    };
                itemColor.DropDownItems.Add(itemWhite);


                if (darkBackColor)
                {
                    itemWhite.Checked = false;
                    itemBlack.Checked = true;
                }
                itemBlack.Click += (a, b) =>
                    {
                        darkBackColor = true;
                        NewDataAdded();
                    };
                itemColor.DropDownItems.Add(itemBlack);
                menu.Items.Add(itemColor);
                #endregion

                #region overview
                ToolStripMenuItem itemOverview = new ToolStripMenuItem("Graph overview");
                ToolStripMenuItem itemHideOverview = new ToolStripMenuItem("Hide overview");
                ToolStripMenuItem itemDiplayOverview = new ToolStripMenuItem("Display overview");
                if (!DisplayOverview)
                {
                    itemHideOverview.Checked = true;
                    itemDiplayOverview.Checked = false;
                }
                // The overview toggles rebuild the layout before redrawing, because the overview
                // height moves every area.
                itemHideOverview.Click += (a, b) =>
                {
                    DisplayOverview = false;
                    CalcPlotAreas();
                    NewDataAdded();
                };
                itemOverview.DropDownItems.Add(itemHideOverview);
                if (DisplayOverview)
                {
                    itemHideOverview.Checked = false;
                    itemDiplayOverview.Checked = true;
                }
                itemDiplayOverview.Click += (a, b) =>
                {
                    DisplayOverview = true;
                    CalcPlotAreas();
                    NewDataAdded();
                };
                itemOverview.DropDownItems.Add(itemDiplayOverview);
                menu.Items.Add(itemOverview);
                #endregion


                #region Grid Lines
                bool itemGridLinesActive = true;
                ToolStripMenuItem itemsGridLines = new ToolStripMenuItem("Grid Lines");
                itemsGridLines.Image = Resources.DotLines_16;

                ToolStripMenuItem itemNoGridLines = new ToolStripMenuItem("No Grid Lines");
                ToolStripMenuItem itemAutoGridLines = new ToolStripMenuItem("Auto Grid Lines");
                if (!DisplayGridLines)
                {
                    itemNoGridLines.Checked = true;
                    itemAutoGridLines.Checked = false;
                }
                // The grid-line toggles only set the property, so the change appears on the next
                // redraw.
                itemNoGridLines.Click += (a, b) =>
                {
                    DisplayGridLines = false;
                };
                itemsGridLines.DropDownItems.Add(itemNoGridLines);
                if (DisplayGridLines)
                {
                    itemNoGridLines.Checked = false;
                    itemAutoGridLines.Checked = true;
                }
                itemAutoGridLines.Click += (a, b) =>
                {
                    DisplayGridLines = true;
                };
                itemsGridLines.DropDownItems.Add(itemAutoGridLines);
                menu.Items.Add(itemsGridLines);
                #endregion


                if (logDataHandler.GetType() == typeof(RealtimeDataPlotLogHandler))
                {
                    RealtimeDataPlotLogHandler localLogDataHandler = (RealtimeDataPlotLogHandler)logDataHandler;
                    ToolStripMenuItem itemMemoryDurationMenu = new ToolStripMenuItem("Log memory duration");
                    itemMemoryDurationMenu.Image = Resources.Time_16;
                    // Choices of 10, 20, 30 and 60 minutes; each item's Tag carries its value for
                    // DurationMenuItem_Click.
                    int[] selectableMarkerChannels = { 10, 20, 30, 60 };

                    for (int i = 0; i < selectableMarkerChannels.Length; i++)
                    {
                        ToolStripMenuItem item = new ToolStripMenuItem(selectableMarkerChannels[i] + " min");
                        if (localLogDataHandler.MemoryLogDurationMinuites == selectableMarkerChannels[i])
                        {
                            item.Checked = true;
                        }
                        item.Tag = selectableMarkerChannels[i];
                        item.Click += DurationMenuItem_Click;
                        itemMemoryDurationMenu.DropDownItems.Add(item);
                    }
                    menu.Items.Add(itemMemoryDurationMenu);
                }

                if (logDataHandler.GetType() == typeof(RealtimeDataPlotLogHandler))
                {
                    ToolStripMenuItem itemClear = new ToolStripMenuItem("Clear log");
                    itemClear.Image = Resources.Delete_16;
                    itemClear.Click += ClearLog_Click;
                    menu.Items.Add(itemClear);
                }

                #region Time reference
                if (logDataHandler.GetType() == typeof(FilePlotLogHandler))
                {
                    FilePlotLogHandler logHandler = (FilePlotLogHandler)logDataHandler;

                    // -1 stands for the sample index; each other channel index is listed only when
                    // it exists in the log.
                    int[] selectableMarkerChannels = { -1, 124, 69, 215, 216, 217, 260 };

                    ToolStripMenuItem itemMarkerMenu = new ToolStripMenuItem("Time reference");
                    itemMarkerMenu.Image = Resources.Time_Span_16;


                    ToolStripMenuItem itemMarkers = new ToolStripMenuItem("Source");
                    itemMarkerMenu.DropDownItems.Add(itemMarkers);

                    for (int i = 0; i < selectableMarkerChannels.Length; i++)
                    {
                        string chName = "Log sample/index (default)";
                        int settingIndex = selectableMarkerChannels[i];
                        if (settingIndex != -1)
                        {
                            if (logDataHandler.IsChValid(settingIndex))
                                chName = logDataHandler.GetChName(settingIndex);
                            else
                                continue;
                        }

                        ToolStripMenuItem item = new ToolStripMenuItem(chName);
                        // settingIndex is declared inside the loop, so each item's handler keeps
                        // its own value.
                        item.Click += (a, b) =>
                        {
                            logHandler.RefTimeDataItem = settingIndex;
                            NewDataAdded();
                            logHandler.AddCompareDataToLog();
                        };
                        if (settingIndex == logHandler.RefTimeDataItem)
                            item.Checked = true;
                        itemMarkers.DropDownItems.Add(item);
                    }


                    ToolStripMenuItem itemSetMarker0 = new ToolStripMenuItem("Set time reference 0");
                    itemSetMarker0.Click += (a, b) =>
                    {
                        // The sample under the cursor becomes the reference frame for timeslip
                        // markers.
                        logHandler.RefTimeFrameNr = GetCurrentHightlightDataPt();
                        NewDataAdded();
                        logHandler.AddCompareDataToLog();
                    };
                    itemMarkerMenu.DropDownItems.Add(itemSetMarker0);

                    ToolStripMenuItem itemclrMarker0 = new ToolStripMenuItem("Clear reference time");
                    itemclrMarker0.Click += (a, b) =>
                    {
                        logHandler.RefTimeFrameNr = 0;
                        NewDataAdded();
                        logHandler.AddCompareDataToLog();
                    };
                    itemMarkerMenu.DropDownItems.Add(itemclrMarker0);


                    menu.Items.Add(itemMarkerMenu);
                }
                #endregion




                #region add plot area
                ToolStripMenuItem itemAddPlotArea = new ToolStripMenuItem("Add plot area");
                itemAddPlotArea.Image = Resources.Add_Database_16;
                itemAddPlotArea.Click += AddPlotAreaMenuClick;
                menu.Items.Add(itemAddPlotArea);
                #endregion

                #region Remove plot area
                ToolStripMenuItem itemRemovePlotArea = new ToolStripMenuItem("Remove plot area");
                itemRemovePlotArea.Image = Resources.Delete_Database_16;
                itemRemovePlotArea.Click += RemovePlotAreaMenuClick;
                menu.Items.Add(itemRemovePlotArea);
                #endregion


                ToolStripMenuItem itemSaveLogAs = new ToolStripMenuItem("Save log-file as new log-file...");
                itemSaveLogAs.Image = Resources.Save_16;
                itemSaveLogAs.Click += SaveLogMenuClick;
                menu.Items.Add(itemSaveLogAs);

                #region compare file
                if (logDataHandler.GetType() == typeof(FilePlotLogHandler))
                {
                    ToolStripMenuItem itemCompareLog = new ToolStripMenuItem("Compare to another log-file...");
                    itemCompareLog.Image = Resources.Compare_16;
                    itemCompareLog.Click += CompareLogMenuClick;
                    menu.Items.Add(itemCompareLog);
                }
                if (compareFileDataLogHandler != null)
                {
                    ToolStripMenuItem itemCompareClr = new ToolStripMenuItem("Close compare file");
                    itemCompareClr.Image = Resources.Minus_16;
                    itemCompareClr.Click += CompareLogRemoveMenuClick;
                    menu.Items.Add(itemCompareClr);
                }
                #endregion

                if (logDataHandler.GetType() == typeof(FilePlotLogHandler))
                {
                    // The on-top toggle flips TopMost on the form that contains the control.
                    Form parentForm = Parent.FindForm();
                    ToolStripMenuItem itemOnTop = new ToolStripMenuItem("Keep windows on top");
                    itemOnTop.Image = Resources.Restore_Window_16;
                    itemOnTop.Click += (a, b) =>
                    {
                        parentForm.TopMost = !parentForm.TopMost;
                    };
                    itemOnTop.Checked = parentForm.TopMost;
                    menu.Items.Add(itemOnTop);
                }

                // Shown at the click position relative to the control.
                menu.Show(this, new Point(e.X, e.Y));
            }


        }
        #endregion

        /// <summary>
        /// The end is set from the last hovered plot sample, not from the right-click position.
        /// </summary>
        private void EndSelectionMenuItem_Click(object sender, EventArgs e)
        {
            selectionEndIndex = lastGraphLineHighlightValuePtr;
            NewDataAdded();
        }

        private void StartSelectionMenuItem_Click(object sender, EventArgs e)
        {
            selectionStartIndex = lastGraphLineHighlightValuePtr;
            NewDataAdded();
        }

        /// <summary>
        /// Sets the realtime log memory duration from the clicked item's integer Tag.
        /// </summary>
        private void DurationMenuItem_Click(object sender, EventArgs e)
        {
            if (sender.GetType() == typeof(ToolStripMenuItem))
            {
                RealtimeDataPlotLogHandler localLogDataHandler = logDataHandler as RealtimeDataPlotLogHandler;
                ToolStripMenuItem Item = (ToolStripMenuItem)sender;
                localLogDataHandler.MemoryLogDurationMinuites = (int)Item.Tag;
            }
        }

        /// <summary>
        /// Clears the realtime log and requests a redraw.
        /// </summary>
        private void ClearLog_Click(object sender, EventArgs e)
        {
            if (sender.GetType() == typeof(ToolStripMenuItem))
            {
                RealtimeDataPlotLogHandler localLogDataHandler = logDataHandler as RealtimeDataPlotLogHandler;
                localLogDataHandler.ClearAllData();
                NewDataAdded();
            }
        }

        #region Event handlers
        /// <summary>
        /// Parallel lists kept index-aligned: the name at i belongs to the channel list at i.
        /// Lookups take the first matching name.
        /// </summary>
        public List<String> ChannelSetupNames = new List<string>();
        public List<List<int>> ChannelSetupCH = new List<List<int>>();

        /// <summary>
        /// Saves the channel indexes of the clicked area under a name entered by the user;
        /// cancelling the dialog stores nothing.
        /// </summary>
        private void ChannelSetupAdd(object sender, EventArgs e)
        {
            TextInputDialog inputWindow = new TextInputDialog();
            inputWindow.Text = "Enter name";
            if (inputWindow.ShowDialog() == DialogResult.OK)
            {
                List<int> dataSt = new List<int>();
                foreach (LogPlotSeries plotCH in PlotChannels)
                {
                    if (plotCH.GraphSettings.PlotArea == lastMenuPlotArea)
                    {
                        dataSt.Add(plotCH.GraphSettings.DataIndex);
                    }
                }
                ChannelSetupCH.Add(dataSt);
                ChannelSetupNames.Add(inputWindow.GetText());
            }
        }

        /// <summary>
        /// Appends the preset's channels to the clicked area, keeping channels already there.
        /// </summary>
        private void ChannelSetupAddToArea(object sender, EventArgs e)
        {
            List<int> plotChList = ChannelSetupGetItemList(sender);

            foreach (int ch in plotChList)
                PlotChannels.Add(new LogPlotSeries(ch, lastMenuPlotArea, logDataHandler, graphLineColorList));

            NewDataAdded();
        }

        /// <summary>
        /// Removes the clicked area's channels (backwards, for the same index reason as
        /// SetChannelListForPlotAreaNr) and then adds the preset.
        /// </summary>
        private void ChannelSetupSetToArea(object sender, EventArgs e)
        {
            for (int nr = PlotChannels.Count; nr-- > 0; ) // remove items in selected area
            {
                if (PlotChannels[nr].GraphSettings.PlotArea == lastMenuPlotArea)
                {
                    PlotChannels.Remove(PlotChannels[nr]);
                }
            }

            ChannelSetupAddToArea(sender, e);
        }

        /// <summary>
        /// The count increment already rebuilds the layout; the new area is the last index, so the
        /// preset lands there.
        /// </summary>
        private void ChannelSetupNewArea(object sender, EventArgs e)
        {
            PlotAreaCount++;
            CalcPlotAreas();
            lastMenuPlotArea = PlotAreaCount - 1;
            ChannelSetupAddToArea(sender, e);
        }

        /// <summary>
        /// Returns the stored list for the preset named in the sender's Tag, or a new empty list
        /// when the sender is not a menu item or the name is not found.
        /// </summary>
        private List<int> ChannelSetupGetItemList(object sender)
        {
            if (sender.GetType() == typeof(ToolStripMenuItem))
            {
                ToolStripMenuItem Item = (ToolStripMenuItem)sender;
                String presetName = Item.Tag as String;

                for (int i = 0; i < ChannelSetupNames.Count; i++)
                {
                    if (ChannelSetupNames[i] == presetName)
                    {
                        return ChannelSetupCH[i];
                    }

                }
            }

            return new List<int>();
        }

        /// <summary>
        /// Removes the first preset with that name from both lists at the same index, keeping them
        /// aligned.
        /// </summary>
        private void ChannelSetupRemovePreset(object sender, EventArgs e)
        {
            if (sender.GetType() == typeof(ToolStripMenuItem))
            {
                ToolStripMenuItem Item = (ToolStripMenuItem)sender;
                String presetName = Item.Tag as String;

                for (int i = 0; i < ChannelSetupNames.Count; i++)
                {
                    if (ChannelSetupNames[i] == presetName)
                    {
                        ChannelSetupNames.RemoveAt(i);
                        ChannelSetupCH.RemoveAt(i);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// The dialog edits a new list of LogPlotSeries built from each channel. On OK that list
        /// replaces PlotChannels and every channel's settings are stored in the shared graph
        /// setups; on cancel the current list stays in place.
        /// </summary>
        private void DisplaySetupDialog(object sender, EventArgs e)
        {
            FenleLinLogPlotCtrlChannelSetupDialog dialog = new FenleLinLogPlotCtrlChannelSetupDialog();
            List<LogPlotSeries> items = new List<LogPlotSeries>();
            foreach (LogPlotSeries plotCH in PlotChannels)
            {
                items.Add(new LogPlotSeries(plotCH));
            }

            dialog.plotChannels = items;
            dialog.logDataHandler = logDataHandler;
            dialog.HightlightDataIndex = GraphLineToHighlight;
            dialog.PlotAreaCount = PlotAreaCount;
            dialog.graphLineColorList = graphLineColorList;


            if (dialog.ShowDialog() == DialogResult.OK)
            {
                PlotChannels = items;
                foreach (LogPlotSeries plotCH in PlotChannels)
                {
                    main.Main.SavedGraphSetups.PutSetup(plotCH.GraphSettings);
                }
                InvalidateLocalControl();
            }
        }

        /// <summary>
        /// Channel selection writes into PlotChannels for the clicked area; a redraw is requested
        /// only on OK.
        /// </summary>
        private void DisplayAddDialog(object sender, EventArgs e)
        {
            DialogResult res = SelectLogChannelsDialog.ShowChannelDialog(
                PlotChannels, lastMenuPlotArea, logDataHandler, graphLineColorList
                );
            if (res == DialogResult.OK)
            {
                NewDataAdded();
            }
        }

        private void ClrSelMenuClick(object sender, EventArgs e)
        {
            hasFirstSelectionClick = false;
            selectionStartIndex = 0;
            selectionEndIndex = 0;
            InvalidateLocalControl();
        }

        /// <summary>
        /// Builds a baseline for the power-management table from the selection. The x values come
        /// from channel 260 (or a 0.01-step ramp when it is absent), and the y values from channel
        /// 253 or 255 depending on the table mode. Each x-axis cell of the table is then filled by
        /// interpolating these pairs.
        /// </summary>
        private void TrqMgmMenuClick(object sender, EventArgs e)
        {
            List<double> servoPos = new List<double>();
            List<double> targetRPM = new List<double>();

            double fallbackStart = 0;


            bool targetDriveShaftRPM = false;

            if (settingsHandler["TrqMgm Use RPM Targets"].ValueIntNoScaleNativeUnit == 1)
                targetDriveShaftRPM = true;
            if (targetDriveShaftRPM)
            {
                if (!logDataHandler.IsChValid(253))
                {
                    MessageBox.Show("Driveshaft RPM needs to be in the log for this function to work.");
                    return;
                }

            }
            else
            {
                if (!logDataHandler.IsChValid(255))
                {
                    MessageBox.Show("Driven wheel speed needs to be in the log for this function to work.");
                    return;
                }

            }



            for (int i = selectionStartIndex; i < Math.Min(selectionEndIndex, logDataHandler.DataLength); i++)
            {

                if (logDataHandler.IsChValid(260))
                    servoPos.Add(logDataHandler.GetDataValue(260, i));
                else
                {
                    servoPos.Add(fallbackStart);
                    // Without channel 260 the x values become 0, 0.01, 0.02 and so on, one step
                    // per selected sample.
                    fallbackStart += 0.01; // if the log does not include the position value for the time slip servo
                }

                if (targetDriveShaftRPM)
                    targetRPM.Add(logDataHandler.GetDataValue(253, i));
                else
                    targetRPM.Add(logDataHandler.GetDataValue(255, i));
            }

            string tableSettingName = "TrqMgm Target Table data";
            if (targetDriveShaftRPM)
                tableSettingName = "TrqMgm Target RPM Table data";

            // The table must use channel 260 as its x-axis source; otherwise nothing is written.
            if (settingsHandler[tableSettingName].DynamicTable.XAxis.AxisDataSource != 260)
            {
                MessageBox.Show("The X axis of the Power Managment table needs to be \"Time after launch\" for this function to work");
                return;
            }

            for (int i = 0; i < settingsHandler[tableSettingName].DynamicTable.XAxis.AxisCellCount; i++)
            {
                double m = settingsHandler[tableSettingName].DynamicTable.XAxis[i];

                double newValue = MiscStatic.interpTable_1Ds16(m, servoPos.ToArray(), targetRPM.ToArray());

                // Only the first page, first column of the table is written.
                settingsHandler[tableSettingName].DynamicTable.TablePages[0][i, 0] = newValue;
            }

            // Notifies listeners that the table data changed.
            settingsHandler[tableSettingName].SendLoadedEvent();
        }

        /// <summary>
        /// Copies every channel's samples in the selection into the autotuner and then starts it.
        /// </summary>
        private void AutoTuneSelMenuClick(object sender, EventArgs e)
        {
            autoTuner.logToTuneFrom.Clear();
            List<int> chList = logDataHandler.GetAllChannels();
            foreach (int ch in chList)
            {
                List<double> logVeList = new List<double>();
                for (int nr = selectionStartIndex; nr < Math.Min(selectionEndIndex, logDataHandler.DataLength); nr++)
                {
                    logVeList.Add(logDataHandler.GetDataValue(ch, nr));
                }
                // The ContainsKey guard means a channel number listed twice is added only once.
                if (!autoTuner.logToTuneFrom.ContainsKey(ch))
                    autoTuner.logToTuneFrom.Add(ch, logVeList);
            }
            autoTuner.ExecuteAutotune();
        }

        private void AddPlotAreaMenuClick(object sender, EventArgs e)
        {
            PlotAreaCount++;
            CalcPlotAreas();
            NewDataAdded();
        }

        /// <summary>
        /// At least one area always remains. Channels of the removed area are deleted and channels
        /// of later areas move up by one: removing area 1 of 3 turns area 2 into area 1.
        /// </summary>
        private void RemovePlotAreaMenuClick(object sender, EventArgs e)
        {
            if (PlotAreaCount == 1)
                return;
            for (int nr = PlotChannels.Count; nr-- > 0; ) // remove items in selected area
            {
                if (PlotChannels[nr].GraphSettings.PlotArea == lastMenuPlotArea)
                {
                    PlotChannels.Remove(PlotChannels[nr]);
                }
                else if (PlotChannels[nr].GraphSettings.PlotArea > lastMenuPlotArea)
                {
                    PlotChannels[nr].GraphSettings.PlotArea--;
                }
            }
            PlotAreaCount--;
            CalcPlotAreas();
            NewDataAdded();
        }

        /// <summary>
        /// Writes the whole log to a file chosen by the user with the log's channels and logging
        /// rate.
        /// </summary>
        private void SaveLogMenuClick(object sender, EventArgs e)
        {
            LogFileWriter logWrite = new LogFileWriter();
            if (logWrite.ShowFileDialogAndOpenLog(logDataHandler.RtDataHandler, settingsHandler, logDataHandler.GetAllChannels(), logDataHandler.LoggingRate))
            {
                logWrite.LogAllFromLogHandler(logDataHandler);
                logWrite.StopLog();
            }
        }

        /// <summary>
        /// Writes only the selected sample range to a new file.
        /// </summary>
        private void SaveSelectionLogMenuClick(object sender, EventArgs e)
        {
            LogFileWriter logWrite = new LogFileWriter();
            if (logWrite.ShowFileDialogAndOpenLog(logDataHandler.RtDataHandler, settingsHandler, logDataHandler.GetAllChannels(), logDataHandler.LoggingRate))
            {
                logWrite.LogRangeFromRTLogHandler(logDataHandler, selectionStartIndex, selectionEndIndex);
                logWrite.StopLog();
            }
        }

        /// <summary>
        /// Writes the selection to a temporary file and opens it in a new log window when the
        /// control's form is the main window.
        /// </summary>
        private void OpenSelectionInWindowLogMenuClick(object sender, EventArgs e)
        {
            LogFileWriter logWrite = new LogFileWriter();

            string fn = Path.GetTempPath() + "\\" + LogFileWriter.GetDefaultLogFileName() + ".FenleLin-Zip-log";

            if (logWrite.CreateAndOpenLog(fn, logDataHandler.RtDataHandler.GetAllItemsIndexList(), logDataHandler.RtDataHandler, settingsHandler, logDataHandler.LoggingRate))
            {
                logWrite.LogRangeFromRTLogHandler(logDataHandler, selectionStartIndex, selectionEndIndex);
                logWrite.StopLog();

                if (ParentForm.GetType() == typeof(main.Main))
                {
                    main.Main Main = ParentForm as main.Main;
                    Main.OpenLogFileWindow(fn);
                }
            }
        }

        /// <summary>
        /// Loads a second log that shares the main log's data definitions. Value groups and fixed
        /// ±1 limits for channels 219–221 are applied before loading.
        /// </summary>
        private void CompareLogMenuClick(object sender, EventArgs e)
        {
            // The menu item that calls this appears only for FilePlotLogHandler, so the cast
            // succeeds in that path.
            FilePlotLogHandler mainFileLog = logDataHandler as FilePlotLogHandler;
            OpenFileDialog openFileLogDialog = new OpenFileDialog();
            openFileLogDialog.Filter = LogFileWriter.GetLogFileFileDialogExtentionFilerText(true);
            openFileLogDialog.Title = "Open Log-file";
            if (openFileLogDialog.ShowDialog() != DialogResult.OK)
                return;

            if (openFileLogDialog.FileName != "")
            {
                compareFileDataLogHandler = new FilePlotLogHandler(mainFileLog.RtDataHandler, openFileLogDialog.FileName);

                compareFileDataLogHandler.AddValueGroup(mainFileLog.RtDataHandler.EGTGroupList);
                compareFileDataLogHandler.AddValueGroup(mainFileLog.RtDataHandler.SpeedGroupList);
                compareFileDataLogHandler.AddValueGroup(mainFileLog.RtDataHandler.LambdaGroupList);
                compareFileDataLogHandler.AddValueGroup(mainFileLog.RtDataHandler.BoostGroupList);
                compareFileDataLogHandler.AddValueGroup(mainFileLog.RtDataHandler.KnockGroupList);
                compareFileDataLogHandler.AddValueGroup(mainFileLog.RtDataHandler.TPS1GroupList);
                compareFileDataLogHandler.AddValueGroup(mainFileLog.RtDataHandler.TPS2GroupList);

                compareFileDataLogHandler.SetChMaxValue(219, 1);
                compareFileDataLogHandler.SetChMaxValue(220, 1);
                compareFileDataLogHandler.SetChMaxValue(221, 1);
                compareFileDataLogHandler.SetChMinValue(219, -1);
                compareFileDataLogHandler.SetChMinValue(220, -1);
                compareFileDataLogHandler.SetChMinValue(221, -1);
                if (!compareFileDataLogHandler.LoadFile(FenleLin.Helpers.Units.ImperialUnits))
                {
                    MessageBox.Show("Failed to load logfile!" + Environment.NewLine + "The file may be damaged or be of an incompatible format.");
                }
                else
                {
                    // Aligns the two reference frames: a compare reference of 300 and a main
                    // reference of 250 give an offset of 50, so main sample 250 lines up with
                    // compare sample 300.
                    fileCompareOffset = compareFileDataLogHandler.RefTimeFrameNr - mainFileLog.RefTimeFrameNr;

                    // The compare bar and the second label row need layout space, so the areas are
                    // rebuilt.
                    CalcPlotAreas();
                    NewDataAdded();
                    CompareLogFileName = openFileLogDialog.FileName;
                }
            }
        }
        public string CompareLogFileName = "";
        /// <summary>
        /// Dropping the compare log removes its bar and labels, so the layout is rebuilt.
        /// </summary>
        private void CompareLogRemoveMenuClick(object sender, EventArgs e)
        {
            compareFileDataLogHandler = null;
            CompareLogFileName = "";
            CalcPlotAreas();
            NewDataAdded();
        }

        private void ZoomMenuClick(object sender, EventArgs e)
        {
            if (sender.GetType() == typeof(ToolStripMenuItem))
            {
                ToolStripMenuItem Item = (ToolStripMenuItem)sender;
                double newStepSize;
                // "0.25 x" parses to 0.25; the disabled Custom entry cannot be clicked, so it
                // never reaches here.
                if (Double.TryParse(Item.Text.Replace(" x", ""), out newStepSize))
                {
                    SetZoomMaintainHighlightPos(newStepSize);
                }
                NewDataAdded();
            }
        }

        /// <summary>
        /// Reads the cursor sample before changing StepSize, then recentres on it so the cursor
        /// stays in the middle after zooming.
        /// </summary>
        private void SetZoomMaintainHighlightPos(double newStepSize)
        {
            int curPt = GetCurrentHightlightDataPt();
            StepSize = newStepSize;
            LogCenterPositionPt = curPt;
        }

        /// <summary>
        /// Returns the index of the area containing the point, or -1 for points outside every area,
        /// including the 4 px gaps.
        /// </summary>
        private int HitTestPlotArea(Point testPt)
        {
            int plotArea = -1;
            int area = 0;
            foreach (Rectangle rect in plotAreas)
            {
                if (rect.Contains(testPt))
                {
                    plotArea = area;
                    break;
                }
                area++;
            }

            return plotArea;

        }




        private void FenleLinLogPlotControl_Load(object sender, EventArgs e)
        {

        }
        #endregion

        /// <summary>
        /// Marks the newest realtime sample; it is drawn as a red line on the next paint.
        /// </summary>
        internal void MarkCurrentRTData()
        {
            if (logDataHandler.GetType() == typeof(RealtimeDataPlotLogHandler))
            {
                RealtimeDataPlotLogHandler localLogDataHandler = logDataHandler as RealtimeDataPlotLogHandler;
                localLogDataHandler.MarkLastDataPoint();
            }
        }

        /// <summary>
        /// Timers are disposed first so no Tick runs against disposed fonts.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                mouseDragTimer.Dispose();
                highlightValueTimer.Dispose();
                redrawTimer.Dispose();
                plotValueFont2.Dispose();
                plotValueFont.Dispose();
                plotNameFont.Dispose();
                timeSlipFont.Dispose();
            }
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer-style setup: font-based scaling and the empty Load handler.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Name = "FenleLinLogPlotControl";
            this.Load += new EventHandler(this.FenleLinLogPlotControl_Load);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Collects the name/value entries of one area's value list. Every entry gets row 0 and a
        /// column equal to its insertion order, so the width helpers treat the list as a single
        /// column.
        /// </summary>
        private class valuesToDrawHelper
        {
            public List<valuesToDrawStoreHelper> itemList = new List<valuesToDrawStoreHelper>();

            public void AddItem(string name, string val, int nameWidth, int valWidth, Color color, double RelativeCompareValue_, int DataIndex_)
            {
                valuesToDrawStoreHelper item = new valuesToDrawStoreHelper();
                item.name = name;
                item.val = val;
                item.nameWidth = nameWidth;
                item.valWidth = valWidth;
                item.color = color;
                item.row = 0;
                // Records the entry's position in the list.
                item.col = itemList.Count;
                item.DataIndex = DataIndex_;
                item.RelativeCompareValue = RelativeCompareValue_;
                itemList.Add(item);
            }

            /// <summary>
            /// Counts entries whose row equals the given number.
            /// </summary>
            public int getRowCountInCol(int col)
            {
                int count = 0;

                foreach (valuesToDrawStoreHelper item in itemList)
                {
                    if (item.row == col)
                    {
                        count++;
                    }
                }

                return count;
            }

            /// <summary>
            /// Sums the value column widths of all rows before toRow.
            /// </summary>
            public int getValueBelowWidth(int toRow)
            {
                int width = 0;

                for (int i = 0; i < toRow; i++)
                {
                    width += getValueRowWidth(i);
                }

                return width;
            }

            /// <summary>
            /// Widest value text in the row, never less than 1 px.
            /// </summary>
            public int getValueRowWidth(int row)
            {
                int width = 1;

                foreach (valuesToDrawStoreHelper item in itemList)
                {
                    if (item.valWidth > width && item.row == row)
                    {
                        width = item.valWidth;
                    }
                }

                return width;
            }

            /// <summary>
            /// Widest name text in the row, never less than 1 px; names are right-aligned to this
            /// width when drawn.
            /// </summary>
            public int getNameRowWidth(int row)
            {
                int width = 1;

                foreach (valuesToDrawStoreHelper item in itemList)
                {
                    if (item.nameWidth > width && item.row == row)
                    {
                        width = item.nameWidth;
                    }
                }

                return width;
            }



            /// <summary>
            /// One row of a value list: texts, measured widths, colour, the curve's screen y at the
            /// centre sample and the channel index.
            /// </summary>
            public class valuesToDrawStoreHelper
            {
                public string name;
                public string val;
                public int nameWidth;
                public int valWidth;
                public Color color;
                public int row;
                public int col;
                public double RelativeCompareValue;
                public int DataIndex;
            }
        }
    }
}
