// Stand-in for the licence-server client library (which no served package holds): it accepts no key,
// so the product is never licensed and the evaluation counts as expired.
using System.Windows.Forms;
using Devart.Shell;

namespace Devart.SytaTor.Trial
{
  /// <summary>The licence client's view of the shell.</summary>
  public static class App
  {
    public static IShell Shell { get { return ServiceManager.Shell; } }
    public static IEventsService GetEventsService() { return ServiceManager.TryGetService<IEventsService>(); }
    public static IDispatcher GetDispatcher() { return ServiceManager.SyncInvoke as IDispatcher; }
    public static IWin32Window GetMainWindow() { return ServiceManager.MainWindow; }
    public static ICommandBarService GetCommandBarService() { return ServiceManager.CommandBars; }
  }
}
