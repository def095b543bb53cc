namespace FenleLin.ECUGuiCtrl.Grid
{
    /// <summary>
    /// Which axis of a table a grid position, controller or graph works on. Dynamic is the single
    /// axis of an AxisTableGrid or of a table's Z-axis grid.
    /// </summary>
    public enum Axis
    {
        None = 0,
        X = 1,
        Y = 2,
        Both = 3,
        Dynamic = 4
    }
}
