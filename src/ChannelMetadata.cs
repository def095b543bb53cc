using System.Drawing;

/// <summary>
/// One series as last drawn by the log page chart, kept for hover and cursor hit tests: its log
/// channel, its plot area, the first sample drawn and the control-space point of each sample.
/// </summary>
internal sealed class ChannelMetadata
{
    public int dataIndex;

    public int paIndex;

    /// <summary>
    /// Sample index of positions[0]; positions[k] is sample minOffset + k.
    /// </summary>
    public int minOffset;

    public PointF[] positions;
}
