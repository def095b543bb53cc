using System.Drawing;

/// <summary>
/// Defines <see cref="LabelItem"/> class.
/// </summary>
public sealed class LabelItem : ItemDescriptor {
  private string text;

  /// <summary>
  /// Initializes an instance of the <see cref="LabelItem"/> class.
  /// </summary>
  /// <param name="text">The text.</param>
  public LabelItem(string text) {
    // Stores the text, which is returned by GetLabel2 and used nowhere else here.
    this.Text_set(text);
  }

  /// <summary>
  /// Gets the text.
  /// </summary>
  /// <returns>The text.</returns>
  public string GetLabel2() {
    return this.text;
  }

  private void Text_set(string text) {
    this.text = text;
  }

  /// <summary>
  /// Gets title.
  /// </summary>
  /// <returns>The title.</returns>
  public override string GetTitle() {
    // The title is fixed and never depends on the stored text.
    return StringLookup.GetString(-766085364);
  }

  /// <summary>
  /// Gets title image.
  /// </summary>
  /// <returns>The title image.</returns>
  public override Image GetImage() {
    return ImageResources.GetBitmap92();
  }

  /// <summary>
  /// Gets combo text.
  /// </summary>
  /// <returns>The combo text.</returns>
  public override string GetLabel() {
    // The combo text is the same as the title, not the stored text.
    return this.GetTitle();
  }
}
