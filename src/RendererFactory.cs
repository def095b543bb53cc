/// <summary>
/// Defines <see cref="RendererFactory"/> class.
/// </summary>
public sealed class RendererFactory {
  /// <summary>
  /// Creates the connection for the specified <paramref name="item"/>.
  /// </summary>
  /// <param name="item">The item.</param>
  /// <returns>The created connection.</returns>
  public static ConnectionBase CreateRenderer(ItemDescriptor item) {
    // Checks run in order; the first matching item type decides the connection.
    if (item is ListItem) {
      return new EcuConnectionService();
    }

    if (item is LabelItem) {
      return new UsbConnection();
    }

    var entry = item as DetailedLogEntry;
    if (entry != null) {
      // The flag passed on depends on whether the entry's text contains the looked-up marker
      // string.
      return new EcuUdpConnection(entry.GetNetworkName().Contains(StringLookup.GetString(-766085405)));
    }

    // Any other descriptor type, including null, ends here.
    throw new System.NotSupportedException(StringLookup.GetString(-766085378));
  }
}
