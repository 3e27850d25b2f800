namespace Devart.Shell.Core.Utils
{
  /// <summary>The DPI awareness a thread's new windows are made with (Windows' DPI_AWARENESS_CONTEXT values).</summary>
  public enum DpiAwarenessContext
  {
    SystemAware = -2
  }
}
