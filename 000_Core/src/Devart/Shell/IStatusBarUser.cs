namespace Devart.Shell
{
  /// <summary>
  /// A view, document or tool window control that shows its own information on the status bar
  /// (position, mode...). When its window becomes active and it uses the bar, the window service
  /// asks it to put its information there.
  /// </summary>
  public interface IStatusBarUser
  {
    bool UseStatusBar { get; }

    /// <summary>Puts the information on the status bar.</summary>
    void SetInfo();
  }
}
