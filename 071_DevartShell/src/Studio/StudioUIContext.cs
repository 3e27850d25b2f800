/*
 * Supplies the studio's UI context types. StudioUIContextsService creates StudioUIContext
 * instances and uses the main window's BarManager when it provides one, or otherwise a new
 * BarManager with fade animation. StudioUIContext flags a tool window while the base class changes
 * its visibility.
 */
using System;

namespace Devart.Shell.Studio
{
  internal class StudioUIContext : UIContext
  {
    public StudioUIContext(UIContextCollection collection, string name, Guid id)
      : base(collection, name, id)
    {
    }

    /// <summary>
    /// The flag is set around the base call and cleared in finally. The cast requires every tool
    /// window passed here to be a StudioToolWindow.
    /// </summary>
    protected override void ChangeToolWindowVisibility(IToolWindow toolWnd, bool show)
    {
      ((StudioToolWindow)toolWnd).ContextVisibleChanging = true;
      try
      {
        base.ChangeToolWindowVisibility(toolWnd, show);
      }
      finally
      {
        ((StudioToolWindow)toolWnd).ContextVisibleChanging = false;
      }
    }
  }

  internal class StudioUIContextsService: UIContextsServiceCacheable
  {
    protected override void Initialize()
    {
      base.Initialize();

      IBarManagerProvider barManagerProvider = ServiceManager.MainWindow as IBarManagerProvider;
      if (barManagerProvider != null)
        this.barManager = (DevExpress.XtraBars.BarManager)barManagerProvider.BarManager;
      else
      {
        this.barManager = new DevExpress.XtraBars.BarManager();
        this.barManager.MenuAnimationType = DevExpress.XtraBars.AnimationType.Fade;
      }
    }

    internal override IUIContext CreateContext(UIContextCollection collection, string name, Guid id)
    {
      return new StudioUIContext(collection, name, id);
    }
  }
}
