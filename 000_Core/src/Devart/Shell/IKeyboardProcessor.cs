namespace Devart.Shell
{
  /// <summary>
  /// Takes key strokes before the focused control does, to run the commands bound to them.
  /// </summary>
  public interface IKeyboardProcessor
  {
    /// <summary>
    /// Returns true when the key ran a command (or began a chord) and must not go further. The
    /// target, when given, chooses the shortcut context instead of the focused window.
    /// </summary>
    bool ProcessKey(int vkCode, int scanCode, ICommandTarget target);
  }
}
