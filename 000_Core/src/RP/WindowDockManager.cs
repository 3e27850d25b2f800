using System.ComponentModel;
using Devart.Shell;
using DevExpress.XtraBars.Docking;

namespace RP
{
  /// <summary>
  /// The shell dock manager as windows use it: a panel created for a window, and whether the
  /// manager is attached to its form.
  /// </summary>
  internal class WindowDockManager : ShellDockManager
  {
    public WindowDockManager(IContainer container)
      : base(container)
    {
    }

    public bool IsInitialized
    {
      get { return Form != null; }
    }

    /// <summary>
    /// Adds a panel docked at the side that hosts the window.
    /// </summary>
    public DockPanel ggP(DockingStyle dock, IWindow window)
    {
      return AddWindowPanel(dock, window);
    }
  }
}
