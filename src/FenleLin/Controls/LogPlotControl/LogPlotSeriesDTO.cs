/*
 * Holds the XML-serializable settings for a log plot: one type maps a data channel to a plot area,
 * the other describes how a real-time value is drawn. Unset values are marked by sentinels:
 * int.MinValue and int.MaxValue for the range, White for each color and -1 for the target channel.
 * Colors live as Color fields but are written and read through hex string properties that use
 * ColorTranslator. CopyFrom copies every setting except the MultiChannles list.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Xml.Serialization;

namespace FenleLin.Controls.LogPlotControl
{
    /// <summary>
    /// Pairs a data index, written as the "Channel" attribute, with a plot area index, written as
    /// "Area".
    /// </summary>
    public sealed class LogPlotSeriesDTO
    {
        [XmlAttribute("Channel")]
        public int DataIndex;

        [XmlAttribute("Area")]
        public int PlotArea;

        /// <summary>
        /// XmlSerializer needs a parameterless constructor to read this type back.
        /// </summary>
        public LogPlotSeriesDTO()
        {
        }

        public LogPlotSeriesDTO(int dataIndex, int plotArea)
        {
            DataIndex = dataIndex;
            PlotArea = plotArea;
        }
    }

    public sealed class RTValueDisplay
    {
        /// <summary>
        /// The values are 0, 1, 2 and 8, and each Description gives a readable label for the gauge
        /// kind.
        /// </summary>
        [FlagsAttribute]
        public enum DisplayType
        {
            [Description("Single value")]
            SingleValue = 0,
            [Description("Analog gauge")]
            AnalogGauge = 1,
            [Description("Arc gauge")]
            ArcGauge = 2,
            [Description("Linear gauge")]
            LinearGauge = 8
        }
        #region RTVD_INIT
        /// <summary>
        /// Delegates to CopyFrom, so a null argument throws NullReferenceException there.
        /// </summary>
        public RTValueDisplay(RTValueDisplay other)
        {
            CopyFrom(other);
        }
        public RTValueDisplay()
        {
        }

        /// <summary>
        /// The default min and max equal the unset sentinels, so new RTValueDisplay(3) has no user
        /// range and GetEffectiveRange falls back to the parameter's limits.
        /// </summary>
        public RTValueDisplay(int channel, int min = int.MinValue, int max = int.MaxValue, DisplayType type = DisplayType.SingleValue)
        {
            Channel = channel;
            Min = min;
            Max = max;
            Type = type;
        }

        /// <summary>
        /// Colors go through their getters and setters, and MarkerScaling passes through its clamp
        /// again.
        /// </summary>
        public void CopyFrom(RTValueDisplay other)
        {
            Channel = other.Channel;
            Min = other.Min;
            Max = other.Max;
            Type = other.Type;
            SetColor(other.GetColor());
            MarkerScaling = other.MarkerScaling;
            SetTextColor(other.GetTextColor());
            Filter = other.Filter;
            SetTargetColor(other.GetTargetColor());
            TargetChannel = other.TargetChannel;
        }
        #endregion

        #region RTVD_CH
        private int _channel;

        [XmlAttribute]
        public int Channel
        { get { return _channel; } set { _channel = value; } }
        #endregion

        #region RTVD_TGT
        /// <summary>
        /// -1 means no target channel is assigned.
        /// </summary>
        private int _targetChannel = -1;

        [XmlAttribute]
        public int TargetChannel
        { get { return _targetChannel; } set { _targetChannel = value; } }

        /// <summary>
        /// Checks Channel, not TargetChannel; because Channel starts at 0, a new instance returns
        /// true.
        /// </summary>
        public bool HasChannel() { return Channel != -1; }
        #endregion

        #region RTVD_F
        private int _filter = 1;

        [XmlAttribute]
        public int Filter
        { get { return _filter; } set { _filter = value; } }
        #endregion

        #region RTVD_MN
        /// <summary>
        /// Min is a double, but the int.MinValue sentinel still marks it as unset, so a real
        /// minimum of exactly -2147483648 also counts as unset.
        /// </summary>
        private double _min = int.MinValue;

        [XmlAttribute]
        public double Min
        { get { return _min; } set { _min = value; } }
        #endregion
        #region RTVD_MX
        private double _max = int.MaxValue;

        [XmlAttribute]
        public double Max
        { get { return _max; } set { _max = value; } }
        #endregion

        public bool IsUserMinSet() { return HasUserMin; }
        public bool IsUserMaxSet() { return HasUserMax; }
        public bool HasUserMin
        { get { return Min != int.MinValue; } }
        public bool HasUserMax
        { get { return Max != int.MaxValue; } }

        /// <summary>
        /// Each bound is chosen on its own; with Min set to 0 and Max unset, the result is (0,
        /// parameter.GetMaxDisplayValue()).
        /// </summary>
        public (double, double) GetEffectiveRange(EcuParameter parameter)
        {
            double min = HasUserMin ? Min : parameter.GetMinDisplayValue();
            double max = HasUserMax ? Max : parameter.GetMaxDisplayValue();
            return (min, max);
        }

        /// <summary>
        /// Restores both sentinels, so HasUserMin and HasUserMax become false and the parameter's
        /// display limits apply again.
        /// </summary>
        public void ResetRange()
        {
            Min = int.MinValue;
            Max = int.MaxValue;
        }
        #region RTVD_TC
        private Color _textColor = Color.White;
        public Color GetTextColor() { return _textColor; }
        public void SetTextColor(Color color) { _textColor = color; }

        /// <summary>
        /// XmlSerializer calls this setter on load, so a string that ColorTranslator.FromHtml
        /// cannot parse makes the load fail.
        /// </summary>
        [XmlAttribute("TextColor")]
        public string TextColorHex
        {
            get { return ColorTranslator.ToHtml(GetTextColor()); }
            set { SetTextColor(ColorTranslator.FromHtml(value)); }
        }
        /// <summary>
        /// White doubles as "not set", so choosing white on purpose reads as unset.
        /// </summary>
        public bool HasTextColor() { return GetTextColor() != Color.White; } //check if user has set this explicitly
        #endregion

        #region RTVD_C
        private Color _color = Color.White;
        public Color GetColor() { return _color; }
        public void SetColor(Color color) { _color = color; }

        [XmlAttribute("color")]
        public string ColorHex
        {
            get { return ColorTranslator.ToHtml(GetColor()); }
            set { SetColor(ColorTranslator.FromHtml(value)); }
        }

        public bool HasColor() { return GetColor() != Color.White; } //check if user has set this explicitly
        #endregion
        #region RTVD_CT
        private Color _targetColor = Color.White;
        public Color GetTargetColor() { return _targetColor; }
        public void SetTargetColor(Color color) { _targetColor = color; }

        [XmlAttribute("TargetColor")]
        public string TargetColorHex
        {
            get { return ColorTranslator.ToHtml(GetTargetColor()); }
            set { SetTargetColor(ColorTranslator.FromHtml(value)); }
        }

        public bool HasTargetColor() { return GetTargetColor() != Color.White; } //check if user has set this explicitly
        #endregion

        #region RTVD_MCA
        /// <summary>
        /// Serialized as a child element list; it stays null until assigned or loaded.
        /// </summary>
        [XmlArray]
        [XmlArrayItem]
        public List<int> MultiChannles
        { get { return _multiChannels; } set { _multiChannels = value; } }

        private List<int> _multiChannels;

        /// <summary>
        /// Null and empty lists are treated alike and both return false.
        /// </summary>
        public bool HasMultiChannels()
        {
            if (MultiChannles == null)
                return false;
            return MultiChannles.Count > 0;
        }
        #endregion

        #region RTVD_TY
        /// <summary>
        /// Defaults to SingleValue, which is 0.
        /// </summary>
        private DisplayType _type;

        [XmlAttribute]
        public DisplayType Type
        { get { return _type; } set { _type = value; } }
        #endregion

        #region RTVD_MS
        private int _markerScaling = 1;

        [XmlAttribute]
        public int MarkerScaling
        {
            get { return _markerScaling; } set
            {
                // Keeps the value between 1 and 1000, so 0 becomes 1, 5000 becomes 1000 and 250
                // stays 250; the clamp also runs when XML is loaded.
                if (value > 1000)
                    _markerScaling = 1000;
                else if (value < 1)
                    _markerScaling = 1; // not allowed to have a minimum of 0 or smaller
                else
                    _markerScaling = value;
            }
        }
        #endregion
    }
}
