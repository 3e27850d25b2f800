namespace Devart.Shell
{
  /// <summary>
  /// A document that puts its own items on the status bar of its window.
  /// </summary>
  public interface ISupportStatusBar
  {
    /// <summary>Adds the document's items to <paramref name="bar"/> (the window's status bar).</summary>
    void SetCustomBarItems(object bar);
  }
}
