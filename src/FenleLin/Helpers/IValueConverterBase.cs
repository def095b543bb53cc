namespace FenleLin.ECUGuiCtrl.Grid
{
    /// <summary>
    /// Maps a table cell's stored (real) value to the value the grid shows, and back.
    /// </summary>
    public interface IValueConverterBase
    {
        double ToDisplayValue(double realValue);

        double ToRealValue(double displayValue);
    }
}
