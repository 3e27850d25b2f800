namespace Devart.Shell
{
  /// <summary>
  /// A tool window whose docking can be suspended while the layout is restored.
  /// </summary>
  public interface IDockableWindow
  {
    /// <summary>The name the window is kept under in the saved layouts.</summary>
    string GetUniqueName();

    bool IsSuspended();

    void SetSuspended(bool value);
  }
}
