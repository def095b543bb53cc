// Stands in for CrossingChartsLibrary (the CrossingCharts 3D chart control). It is a renderer, so
// this stand-in draws nothing: the control is a blank surface. It keeps what the program gives it
// and reads back (the property values, the series points applied by SeriesFactory, the selected
// cells, item colours, the additional markers) so the code around it runs; it raises
// none of its paint or drag events, finds no item under the mouse (ActiveItem is null), and the
// selection edits that only change the drawing (grow, reduce, resize, value shifts) do nothing.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace CrossingChartsLibrary
{
    public enum CALCULATION
    {
        NONE,
    }

    public enum DATASOURCE_SCHEME
    {
        SERIES_IN_ROWS,
    }

    public enum HOTSPOT_LABEL_STYLE
    {
        DEFAULT,
        VALUE,
    }

    public enum LANGUAGE
    {
        ENGLISH,
    }

    public enum MARKER_LABEL_POSITION
    {
        CENTER,
    }

    public enum SCALEMODE
    {
        AUTO,
        MANUAL,
    }

    public enum STYLE2D3D
    {
        Surface3d,
    }

    public enum STYLEALIGNMENT
    {
        TOP,
    }

    public enum STYLEBACKGROUND
    {
        NOTHING,
    }

    public enum STYLECAPTION
    {
        VALUE,
    }

    public enum STYLECAPTIONLOCATION
    {
        TOP,
    }

    public enum STYLEPOINT
    {
        DIAMOND,
        NONE,
        TRIANGLE,
    }

    public enum STYLEWALLBACKGROUND
    {
        GRADIENT,
        NOTHING,
    }

    public enum STYLEWALLS
    {
        NONE,
    }

    public enum STYLEYAXISLOCATION
    {
        LEFT,
    }

    public enum SURFACE_GRADIENT_TYPE
    {
        COLOR_MULTIPLE,
        COLOR_SINGLE,
    }

    public enum ZOOM_MODE
    {
        NORMAL,
    }

    /// <summary>The drawing surface handed to the paint and drag events.</summary>
    public class CustomGraphics
    {
    }

    /// <summary>One cell of the chart: series (X) index and item (Z) index.</summary>
    public class ValueCaption
    {
        public int seriesIndex;
        public int itemIndex;

        public ValueCaption(int seriesIndex, int itemIndex)
        {
            this.seriesIndex = seriesIndex;
            this.itemIndex = itemIndex;
        }
    }

    public class AdditionalMarker
    {
        public StringAlignment labelAlignment;
        public int labelMaxWidth;
        public int labelMinWidth;
        public MARKER_LABEL_POSITION labelPosition;
        public bool traceLine;

        /// <summary>Where the label was last drawn: nothing is drawn, so it stays empty.</summary>
        public Rectangle labelScreenRect;

        public void SetLabel(string text, Font font, int offsetX, int offsetY, Color textColor, Color backColor, Color outlineColor)
        {
        }

        public void SetLabel(string text, Font font, int offsetX, int offsetY, Color textColor, Color backColor, Color outlineColor, int shadowOffset, Color shadowColor)
        {
        }
    }

    public class AdditionalMarkersManager
    {
        private readonly Dictionary<int, AdditionalMarker> markers = new Dictionary<int, AdditionalMarker>();

        /// <summary>Places marker number index at (x, y, z); the same number reuses its marker.</summary>
        public AdditionalMarker SetMarker(int index, double x, double y, double z, STYLEPOINT style, Color color, int size, bool visible)
        {
            AdditionalMarker marker;
            if (!markers.TryGetValue(index, out marker))
            {
                marker = new AdditionalMarker();
                markers[index] = marker;
            }
            return marker;
        }

        public void QuickRefresh()
        {
        }
    }

    /// <summary>Collects series of (x, y, z) points and gives them to a chart.</summary>
    public class SeriesFactory
    {
        private readonly List<List<double[]>> series = new List<List<double[]>>();

        public void NewSerie()
        {
            series.Add(new List<double[]>());
        }

        public void AddPoint(double x, double y, double z)
        {
            series[series.Count - 1].Add(new double[] { x, y, z });
        }

        public void ApplyTo(CrossingCharts chart)
        {
            chart.SetPoints(series);
        }
    }

    public class CrossingCharts : UserControl
    {
        public delegate void BeginPaintEventHandler(CustomGraphics graphics);
        public delegate void AfterPaintEventHandler(CustomGraphics graphics);
        public delegate void SelectionDragStartEventHandler(CustomGraphics graphics);
        public delegate void SelectionDragEndEventHandler(CustomGraphics graphics);

        public event BeginPaintEventHandler BeginPaint;
        public event AfterPaintEventHandler AfterPaint;
        public event SelectionDragStartEventHandler SelectionDragStart;
        public event SelectionDragEndEventHandler SelectionDragEnd;

        private List<List<double[]>> points = new List<List<double[]>>();
        private readonly List<ValueCaption> selection = new List<ValueCaption>();
        private readonly Dictionary<long, Color> itemColors = new Dictionary<long, Color>();

        public CrossingCharts()
        {
            AdditionalMarkersManager = new AdditionalMarkersManager();
        }

        public bool AutoRefresh { get; set; }
        public STYLEBACKGROUND BackStyle { get; set; }
        public Color BorderColor { get; set; }
        public int BubbleMaxRadius { get; set; }
        public bool BuiltinDialogAllowed { get; set; }
        public LANGUAGE BuiltinDialogLanguage { get; set; }
        public CALCULATION Calculation { get; set; }
        public bool CastShadows { get; set; }
        public Rectangle ChartInnerRectangle { get; set; }
        public bool ClipChartArea { get; set; }
        public bool CompositeMode { get; set; }
        public object DataSource { get; set; }
        public DATASOURCE_SCHEME DataSourceMode { get; set; }
        public object DataTableAdditionalRowTitle { get; set; }
        public object DataTableAdditionalRowValues { get; set; }
        public Color DataTableBackColor { get; set; }
        public Color DataTableColor { get; set; }
        public Font DataTableFont { get; set; }
        public int DataTableLastIndex { get; set; }
        public int DataTableStartIndex { get; set; }
        public string DataTableText { get; set; }
        public int Depth { get; set; }
        public bool EnableDragItems { get; set; }
        public bool EnableDragItemsWithControlKey { get; set; }
        public bool EnableDragItemsWithoutSelection { get; set; }
        public bool EnableRectangularSelectionOnDrag { get; set; }
        public bool EnableRotationOnSurfaceArea { get; set; }
        public bool EnableSelectItemsWithSHIFTKey { get; set; }
        public Color FrontLayerColor { get; set; }
        public DateTime GanttSetToday { get; set; }
        public string GanttSetTodayLabel { get; set; }
        public object GaugeBackStyle { get; set; }
        public object GaugeBigTickStyle { get; set; }
        public object GaugeBorderStyle { get; set; }
        public object GaugeCentralCircleBackStyle { get; set; }
        public object GaugeCentralCircleBorderStyle { get; set; }
        public object GaugeCentralCircleRadius { get; set; }
        public float GaugeMarginFactor { get; set; }
        public object GaugeNeedleStyle { get; set; }
        public object GaugeRangeColors { get; set; }
        public object GaugeSmallTickStyle { get; set; }
        public object GaugeTitles { get; set; }
        public Font GaugeTitlesFont { get; set; }
        public object GaugesDividersCount { get; set; }
        public object GaugesNumericFormat { get; set; }
        public object GaugesScaleMaximum { get; set; }
        public object GaugesScaleMinimum { get; set; }
        public object GaugesScaleMode { get; set; }
        public object GridBackgroundImage { get; set; }
        public int GridBackgroundImageTransparency { get; set; }
        public int HoleSize { get; set; }
        public Color HotSpotBackColor { get; set; }
        public Color HotSpotColor { get; set; }
        public string HotSpotDateTimeFormat { get; set; }
        public bool HotSpotLabelEnabled { get; set; }
        public PointF HotSpotLabelOffset { get; set; }
        public Color HotSpotLabelShadowColor { get; set; }
        public int HotSpotLabelShadowOffset { get; set; }
        public HOTSPOT_LABEL_STYLE HotSpotLabelStyle { get; set; }
        public string HotSpotNumericFormat { get; set; }
        public bool HotSpotOutlineEnabled { get; set; }
        public bool HotSpotShowCross { get; set; }
        public object HotSpotTooltips { get; set; }
        public bool HotSpotsEnabled { get; set; }
        public int HotSpotsHitTestPrecision { get; set; }
        public Image Image { get; set; }
        public object ItemsColors { get; set; }
        public object ItemsHighlight { get; set; }
        public object ItemsLegend { get; set; }
        public float ItemsLineWidth { get; set; }
        public STYLEALIGNMENT LegendAlignment { get; set; }
        public Color LegendBackColor { get; set; }
        public Color LegendColor { get; set; }
        public int LegendColorChartSteps { get; set; }
        public Font LegendFont { get; set; }
        public int LegendInnerPadding { get; set; }
        public string LegendText { get; set; }
        public string LicenseeIdentifier { get; set; }
        public int MarginBottom { get; set; }
        public int MarginLeft { get; set; }
        public int MarginRight { get; set; }
        public int MarginTop { get; set; }
        public bool MarkHighest { get; set; }
        public bool MarkLowest { get; set; }
        public int PointSize { get; set; }
        public STYLEPOINT PointStyle { get; set; }
        public SmoothingMode Quality { get; set; }
        public SmoothingMode QualityMarkers { get; set; }
        public int Resolution { get; set; }
        public bool SelectionAutoHighlight { get; set; }
        public bool SelectionAutoHighlightBounded { get; set; }
        public Color SelectionAutoHighlightColor { get; set; }
        public float SelectionAutoHighlightLineWidth { get; set; }
        public bool SelectionClearOnMouseClick { get; set; }
        public bool SelectionDisabled { get; set; }
        public int SelectionMaxCount { get; set; }
        public object Series { get; set; }
        public object SeriesBorderStyle { get; set; }
        public object SeriesColor { get; set; }
        public object SeriesFillStyle { get; set; }
        public double SeriesGap { get; set; }
        public object SeriesLegend { get; set; }
        public object SeriesLineStyle { get; set; }
        public object SeriesPictures { get; set; }
        public object SeriesPointColor { get; set; }
        public object SeriesPointSize { get; set; }
        public object SeriesPointStyle { get; set; }
        public bool ShadowColored { get; set; }
        public int ShadowOffset { get; set; }
        public bool ShadowSmooth { get; set; }
        public bool ShowDataTable { get; set; }
        public bool ShowDividersX { get; set; }
        public bool ShowDividersY { get; set; }
        public bool ShowDividersZ { get; set; }
        public bool ShowFrontLayer { get; set; }
        public bool ShowItemsLegend { get; set; }
        public bool ShowLegend { get; set; }
        public bool ShowLegendInDataTable { get; set; }
        public bool ShowPoints { get; set; }
        public bool ShowSolidColors { get; set; }
        public bool ShowSurface { get; set; }
        public bool ShowValues { get; set; }
        public double ShowValuesMax { get; set; }
        public double ShowValuesMin { get; set; }
        public bool ShowXAxis { get; set; }
        public bool ShowYAxis { get; set; }
        public bool ShowZAxis { get; set; }
        public double SlantX { get; set; }
        public double SlantY { get; set; }
        public STYLE2D3D Style { get; set; }
        public double SurfaceBrushMaxBrightness { get; set; }
        public double SurfaceBrushMinBrightness { get; set; }
        public List<Color> SurfaceGradientColors { get; set; }
        public object SurfaceGradientHueEnd { get; set; }
        public object SurfaceGradientHueStart { get; set; }
        public bool SurfaceGradientSmooth { get; set; }
        public SURFACE_GRADIENT_TYPE SurfaceGradientType { get; set; }
        public bool SurfaceHideEmptyValues { get; set; }
        public bool SurfaceWireOnly { get; set; }
        public float Thickness { get; set; }
        public string Title { get; set; }
        public Color TitleColor { get; set; }
        public Font TitleFont { get; set; }
        public Color TraceLineColor { get; set; }
        public float TraceLineDuration { get; set; }
        public bool TraceLineEnabled { get; set; }
        public int TraceLineLength { get; set; }
        public float TraceLineMaxStepDistance { get; set; }
        public float TraceLineWidth { get; set; }
        public StringAlignment ValuesAlignment { get; set; }
        public Color ValuesBackColor { get; set; }
        public string[] ValuesCaptions { get; set; }
        public Color ValuesColor { get; set; }
        public Font ValuesFont { get; set; }
        public string ValuesFormat { get; set; }
        public STYLECAPTIONLOCATION ValuesLocationStyle { get; set; }
        public STYLECAPTION ValuesStyle { get; set; }
        public STYLEWALLS WallStyle { get; set; }
        public Color WallsBackColorPrincipal { get; set; }
        public Color WallsBackColorSecondary { get; set; }
        public STYLEWALLBACKGROUND WallsBackStyle { get; set; }
        public double XAxisAngle { get; set; }
        public Color XAxisColor { get; set; }
        public int XAxisDirection { get; set; }
        public long XAxisDividersCount { get; set; }
        public int XAxisHeight { get; set; }
        public bool XAxisLabelsDockToChart { get; set; }
        public bool XAxisLabelsRotated { get; set; }
        public bool XAxisLabelsRotated90 { get; set; }
        public string XAxisNumericFormat { get; set; }
        public bool XAxisRotationEnabled { get; set; }
        public double XAxisScaleMaximum { get; set; }
        public DateTime XAxisScaleMaximumDateTime { get; set; }
        public double XAxisScaleMinimum { get; set; }
        public DateTime XAxisScaleMinimumDateTime { get; set; }
        public SCALEMODE XAxisScaleMode { get; set; }
        public int XAxisTickLength { get; set; }
        public string XAxisTitle { get; set; }
        public Font XAxisTitleFont { get; set; }
        public float XAxisTitlePadding { get; set; }
        public double[] XAxisValues { get; set; }
        public Font XAxisValuesFont { get; set; }
        public double YAxisAngle { get; set; }
        public Color YAxisColor { get; set; }
        public int YAxisDirection { get; set; }
        public long YAxisDividersCount { get; set; }
        public object YAxisIndicators { get; set; }
        public bool YAxisLabelsRotated { get; set; }
        public int YAxisLeftWidth { get; set; }
        public STYLEYAXISLOCATION YAxisLocation { get; set; }
        public string YAxisNumericFormat { get; set; }
        public int YAxisRightWidth { get; set; }
        public bool YAxisRotationEnabled { get; set; }
        public double YAxisScaleMaximum { get; set; }
        public double YAxisScaleMinimum { get; set; }
        public SCALEMODE YAxisScaleMode { get; set; }
        public int YAxisTickLength { get; set; }
        public string YAxisTitle { get; set; }
        public Font YAxisTitleFont { get; set; }
        public double[] YAxisValues { get; set; }
        public Font YAxisValuesFont { get; set; }
        public double ZAxisAngle { get; set; }
        public Color ZAxisColor { get; set; }
        public int ZAxisDirection { get; set; }
        public long ZAxisDividersCount { get; set; }
        public bool ZAxisLabelsDockToChart { get; set; }
        public bool ZAxisLabelsRotated { get; set; }
        public string ZAxisNumericFormat { get; set; }
        public double ZAxisScaleMaximum { get; set; }
        public double ZAxisScaleMinimum { get; set; }
        public SCALEMODE ZAxisScaleMode { get; set; }
        public bool ZAxisShowDividers { get; set; }
        public int ZAxisTickLength { get; set; }
        public string ZAxisTitle { get; set; }
        public Font ZAxisTitleFont { get; set; }
        public float ZAxisTitlePadding { get; set; }
        public double[] ZAxisValues { get; set; }
        public Font ZAxisValuesFont { get; set; }
        public bool ZoomEnabled { get; set; }
        public double ZoomFactor { get; set; }
        public float ZoomInterval { get; set; }
        public ZOOM_MODE ZoomMode { get; set; }
        public double ZoomOffsetX { get; set; }
        public double ZoomOffsetY { get; set; }
        public double ZoomOffsetZ { get; set; }

        public Brush SurfaceBrushStyle { get; set; }
        public Pen HotSpotOutlineStyle { get; set; }
        public Pen GridLineStyle { get; set; }

        public AdditionalMarkersManager AdditionalMarkersManager { get; private set; }

        /// <summary>The item under the mouse; nothing is drawn to hit, so none.</summary>
        public ValueCaption ActiveItem
        {
            get { return null; }
        }

        /// <summary>A copy of the selected cells, as ValueCaption items.</summary>
        public ArrayList SelectionItems
        {
            get { return new ArrayList(selection); }
        }

        public double XAxisScaleMinimumCalculated
        {
            get { return AxisLimit(0, Math.Min); }
        }

        public double XAxisScaleMaximumCalculated
        {
            get { return AxisLimit(0, Math.Max); }
        }

        public double ZAxisScaleMinimumCalculated
        {
            get { return AxisLimit(2, Math.Min); }
        }

        public double ZAxisScaleMaximumCalculated
        {
            get { return AxisLimit(2, Math.Max); }
        }

        internal void SetPoints(List<List<double[]>> series)
        {
            points = series;
        }

        private double AxisLimit(int axis, Func<double, double, double> pick)
        {
            bool any = false;
            double limit = 0;
            foreach (List<double[]> serie in points)
            {
                foreach (double[] point in serie)
                {
                    limit = any ? pick(limit, point[axis]) : point[axis];
                    any = true;
                }
            }
            return limit;
        }

        private static long Key(int seriesIndex, int itemIndex)
        {
            return ((long)seriesIndex << 32) | (uint)itemIndex;
        }

        public void RefreshChart()
        {
            Invalidate();
        }

        public void SetAllSeriesLineStyle(Pen pen)
        {
        }

        public void UpdateValueXYZ(int seriesIndex, int itemIndex, double value, bool refresh)
        {
            if (seriesIndex >= 0 && seriesIndex < points.Count && itemIndex >= 0 && itemIndex < points[seriesIndex].Count)
                points[seriesIndex][itemIndex][1] = value;
        }

        public void ItemColorSet(int seriesIndex, int itemIndex, Color color)
        {
            itemColors[Key(seriesIndex, itemIndex)] = color;
        }

        /// <summary>The colour set for the item, or Color.Empty when none is.</summary>
        public Color ItemColorGet(int seriesIndex, int itemIndex)
        {
            Color color;
            return itemColors.TryGetValue(Key(seriesIndex, itemIndex), out color) ? color : Color.Empty;
        }

        public void ItemColorRemove(int seriesIndex, int itemIndex)
        {
            itemColors.Remove(Key(seriesIndex, itemIndex));
        }

        /// <summary>A lock only stops dragging the item in the drawing, which is not here.</summary>
        public void ItemLockedSet(int seriesIndex, int itemIndex, bool locked)
        {
        }

        public void SelectionAddItem(int seriesIndex, int itemIndex)
        {
            foreach (ValueCaption caption in selection)
            {
                if (caption.seriesIndex == seriesIndex && caption.itemIndex == itemIndex)
                    return;
            }
            selection.Add(new ValueCaption(seriesIndex, itemIndex));
        }

        public void SelectionClear()
        {
            selection.Clear();
        }

        public void SelectionRefresh()
        {
            Invalidate();
        }

        /// <summary>Moves every selected cell by the given steps, unless one would leave the data.</summary>
        private void SelectionMove(int seriesStep, int itemStep)
        {
            foreach (ValueCaption caption in selection)
            {
                int seriesIndex = caption.seriesIndex + seriesStep;
                int itemIndex = caption.itemIndex + itemStep;
                if (seriesIndex < 0 || seriesIndex >= points.Count || itemIndex < 0 || itemIndex >= points[seriesIndex].Count)
                    return;
            }
            foreach (ValueCaption caption in selection)
            {
                caption.seriesIndex += seriesStep;
                caption.itemIndex += itemStep;
            }
        }

        public void SelectionMoveRight(int steps, bool extend)
        {
            SelectionMove(steps, 0);
        }

        public void SelectionMoveLeft(int steps, bool extend)
        {
            SelectionMove(-steps, 0);
        }

        public void SelectionMoveUp(int steps, bool extend)
        {
            SelectionMove(0, steps);
        }

        public void SelectionMoveDown(int steps, bool extend)
        {
            SelectionMove(0, -steps);
        }

        public void SelectionGrow(int steps)
        {
        }

        public void SelectionReduce()
        {
        }

        public void SelectionResize(int seriesStart, int seriesEnd, int itemStart, int itemEnd)
        {
        }

        public void SelectionOpAdd(int operation, double amount, double displayMinimum, double displayMaximum, double minimum, double maximum)
        {
        }
    }
}
