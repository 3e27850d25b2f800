namespace Devart.Shell
{
  /// <summary>
  /// Handles the closing of the IDE; a handler sets <paramref name="cancel"/> to keep it open.
  /// </summary>
  public delegate void IdeClosingEventHandler(ref bool cancel);
}
