/// <summary>
/// Defines <see cref="LayoutConstants"/> class.
/// </summary>
public sealed class LayoutConstants {
  /// <summary>
  /// Mutable static fields, so a change here affects every caller reading them.
  /// </summary>
  public static int RowHeight = 25;
  public static int ColumnGap = 5;
  public static int InfoBarTextSize = 7;
}
