namespace Devart.Shell
{
  /// <summary>
  /// How a UI context becomes active: only when a caller activates it, or by itself when the window
  /// that it belongs to is activated.
  /// </summary>
  public enum UIContextActivationType
  {
    None = 0,
    Automatically = 1
  }
}
