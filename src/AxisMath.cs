using System;
using System.Drawing;

/// <summary>
/// Geometry for the log page chart's hover test: how far the pointer is from one drawn line
/// segment. The same sum as FenleLinLogPlotControl's distToSegment, over the chart's PointF
/// positions.
/// </summary>
internal static class AxisMath
{
    /// <summary>
    /// Distance from p to the segment v-w: p is projected onto the line, the projection is held
    /// within the segment's ends, and a zero-length segment gives the distance to v.
    /// </summary>
    public static double DistanceToSegment(Point p, PointF v, PointF w)
    {
        double lengthSquared = Square(v.X - w.X) + Square(v.Y - w.Y);
        if (lengthSquared == 0)
            return Math.Sqrt(Square(p.X - v.X) + Square(p.Y - v.Y));

        double t = ((p.X - v.X) * (w.X - v.X) + (p.Y - v.Y) * (w.Y - v.Y)) / lengthSquared;
        t = Math.Max(0, Math.Min(1, t));
        return Math.Sqrt(Square(p.X - (v.X + t * (w.X - v.X))) + Square(p.Y - (v.Y + t * (w.Y - v.Y))));
    }

    private static double Square(double x)
    {
        return x * x;
    }
}
