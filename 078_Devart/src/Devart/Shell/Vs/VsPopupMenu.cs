/*
 * Shows a popup menu through the Visual Studio shell's context menu when the menu has a non-empty
 * Id. Commands are routed to the given target through a CommandTargetBridge. If the shell call
 * succeeds, the Popup event is raised and the method returns. An empty Id or a failing shell call
 * falls back to the base DxtraPopupMenu display.
 */
using System;
using System.Drawing;
using System.Runtime.CompilerServices;
using DevExpress.XtraBars;
using Microsoft.VisualStudio.Shell.Interop;

namespace Devart.Shell.Vs
{
  internal class VsPopupMenu : DxtraPopupMenu
  {
    private IVsServiceProvider _serviceProvider;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public VsPopupMenu(IVsServiceProvider serviceProvider, BarManager barManager, string name, Guid id)
      : base(barManager, name, id)
    {
      _serviceProvider = serviceProvider;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override void ShowPopup(Point location, ICommandTarget target)
    {
      Guid menuId = Id;
      if (menuId != Guid.Empty)
      {
        POINTS[] points = new POINTS[1];
        // POINTS holds 16-bit coordinates, so values outside the short range wrap when cast.
        points[0].x = (short)location.X;
        points[0].y = (short)location.Y;
        IVsUIShell uiShell = ((System.IServiceProvider)_serviceProvider).GetService(typeof(SVsUIShell)) as IVsUIShell;
        // A non-negative HRESULT counts as success. Only then is the Popup event raised and the
        // base display skipped.
        if (uiShell.ShowContextMenu(0, ref menuId, 1, points, new CommandTargetBridge(target)) >= 0)
        {
          RaisePopup();
          return;
        }
      }
      // The base display is reached when the menu has no Id or when the shell reports failure.
      base.ShowPopup(location, target);
    }
  }
}
