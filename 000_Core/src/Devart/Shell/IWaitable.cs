namespace Devart.Shell
{
  /// <summary>
  /// A window that shows a wait indicator while a long operation runs. Calls nest: the indicator
  /// stays until each BeginWait has its EndWait.
  /// </summary>
  public interface IWaitable
  {
    bool IsWaiting { get; }

    void BeginWait();

    void EndWait();
  }
}
