using Devart.Shell;

namespace RP
{
  internal class ActiveWindowTracker
  {
    private IWindow fActiveWindow;

    public IWindow ActiveWindow_GetValue()
    {
      return fActiveWindow;
    }

    /// <summary>
    /// Every assignment also refreshes the Windows menu when the window service is an IShellWindowService.
    /// </summary>
    public void ActiveWindow_SetValue(IWindow value)
    {
      fActiveWindow = value;
      UpdateWindowsMenu();
    }

    public void UpdateWindowsMenu()
    {
      if (ServiceManager.Windows is IShellWindowService proxy)
        proxy.vDM(ActiveWindow_GetValue());
    }
  }
}
