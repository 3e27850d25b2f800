namespace Devart.Shell
{
  /// <summary>
  /// Handles a window event of the window service (created, activated, closed...).
  /// </summary>
  public delegate void WindowEventHandler(IWindow window);
}
