/// <summary>
/// Holds a mutable integer X and Y pair, set from two ints or from a System.Drawing.Point.
/// </summary>
struct IntPoint
{
    public int X;
    public int Y;
    public IntPoint(int p1, int p2)
    {
        X = p1;
        Y = p2;
    }
    public IntPoint(System.Drawing.Point p)
    {
        X = p.X;
        Y = p.Y;
    }
}
