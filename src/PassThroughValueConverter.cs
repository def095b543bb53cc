using FenleLin.ECUGuiCtrl.Grid;

/// <summary>
/// Defines <see cref="PassThroughValueConverter"/> class.
/// </summary>
public sealed class PassThroughValueConverter : IValueConverterBase {
  /// <summary>
  /// Converts <paramref name="realValue"/> to display value.
  /// </summary>
  /// <param name="realValue">The value to convert.</param>
  /// <returns>The new display value.</returns>
  public double ToDisplayValue(double realValue) {
    // Identity mapping, so the grid shows the stored value unchanged and converting back returns
    // it exactly.
    return realValue;
  }

  /// <summary>
  /// Converts <paramref name="value"/> to real value.
  /// </summary>
  /// <param name="value">The value to convert.</param>
  /// <returns>The new real value.</returns>
  public double ToRealValue(double value) {
    // Inverse of ToDisplayValue; any value round-trips with no scaling or rounding.
    return value;
  }
}
