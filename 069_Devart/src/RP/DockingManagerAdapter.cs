/*
 * Implements the shell's IDockingManager over the DevExpress DockManager that the shell window
 * service supplies, wrapping each DevExpress panel in a ControlDockPanel.
 */
using System.Drawing;
using DevExpress.XtraBars.Docking;
using Devart.Shell;
using Devart.Shell.Controls.Docking;

namespace RP
{
  internal class DockingManagerAdapter : IDockingManager
  {
    private readonly DockManager fDockManager;
    public DockingManagerAdapter()
    {
      // Requires the window service to be an IShellWindowService; otherwise service is null and the next line
      // throws.
      IShellWindowService service = ServiceManager.Windows as IShellWindowService;
      fDockManager = service.iDe();
    }

    public IDockPanel AddPanel(DockingSide dockingSide)
    {
      // The cast goes through the integer value, so DockingSide members must share numeric values
      // with DockingStyle.
      int style = (int)dockingSide;
      return new ControlDockPanel(fDockManager.AddPanel((DockingStyle)style));
    }

    public IDockPanel AddPanel(Point location)
    {
      return new ControlDockPanel(fDockManager.AddPanel(location));
    }

    public void RemovePanel(IDockPanel panel)
    {
      // Only ControlDockPanel instances are accepted; any other IDockPanel throws
      // InvalidCastException.
      ControlDockPanel panelAdapter = (ControlDockPanel)panel;
      fDockManager.RemovePanel(panelAdapter.DockPanel);
    }
  }
}
