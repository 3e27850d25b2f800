/*
 * Builds command bars and controls for the Visual Studio host and keeps them in the base class
 * List. Popups become VsPopupMenu, menus become DxtraMenuBar, and toolbars become DxtraCommandBar,
 * but only when a parent bar is supplied. The constructor subscribes to shell broadcast messages
 * so that an application activation change hides any open popup. Unload undoes that subscription
 * before the base class unloads. Initialize picks up the shared BarManager from
 * ServiceManager.Globals, and the popups and toolbars created afterwards are handed that manager.
 */
using System;
using System.ComponentModel.Design;
using System.Windows.Forms;
using Devart.Shell.Interfaces;
using Devart.Shell.Vs;

using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.Shell;

namespace Devart.Shell.Vs
{
  using DevExpress.XtraBars;
  using System.Collections.Generic;
  using System.Runtime.CompilerServices;

  using Microsoft.VisualStudio.OLE.Interop;
  using Microsoft.VisualStudio.Shell.Interop;
  using DevExpress.XtraBars;

  class VsCommandBarSet : CommandBarSetBase, IVsBroadcastMessageEvents
  {
    /// <summary>
    /// The Win32 WM_ACTIVATEAPP message, which is broadcast when activation moves between
    /// applications.
    /// </summary>
    private const uint WM_ACTIVATEAPP = 0x001C;

    private IVsServiceProvider _serviceProvider;
    /// <summary>
    /// Registration cookie from AdviseBroadcastMessages. Zero means there is no active
    /// registration, which Unload relies on.
    /// </summary>
    private uint _cookie;
    private IVsShell _vsShell;
    /// <summary>
    /// Lock object that serializes UpdateControls calls.
    /// </summary>
    private Object _synch = new Object();

    [MethodImpl(MethodImplOptions.NoInlining)]
    public VsCommandBarSet(IVsServiceProvider serviceProvider)
    {
      if (serviceProvider == null)
        throw new ArgumentNullException("serviceProvider");
      _serviceProvider = serviceProvider;
      _vsShell = (IVsShell)serviceProvider.GetService(typeof(SVsShell).GUID);
      // Registers this instance as the broadcast sink, so OnBroadcastMessage receives shell
      // messages until Unload releases _cookie.
      _vsShell.AdviseBroadcastMessages(this, out _cookie);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    protected override void Initialize()
    {
      base.Initialize();
      // Bars created by CreateCommandBar receive this manager, so they depend on Initialize having
      // run first.
      _BarManager = (BarManager)ServiceManager.Globals["BarManager"];
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    protected override ICommandBar CreateCommandBar(CommandBarType type, string name, string displayName, ICommand command, string navigationKeys, int order, Guid id, ICommandBar parentBar, bool visible)
    {
      ICommandBar result = null;
      // Bars are chosen by type. A toolbar without a parent bar, and any other type, produce null
      // and are not recorded.
      if (type == CommandBarType.Popup)
        result = new VsPopupMenu(_serviceProvider, _BarManager, name, id);
      else if (type == CommandBarType.Menu)
        result = new DxtraMenuBar(type, name, displayName, navigationKeys, id);
      else if (type == CommandBarType.Toolbar && parentBar != null)
      {
        result = new DxtraCommandBar(_BarManager, parentBar, name, displayName, order, command, id);
        // Visibility is applied after construction, and only toolbars take the visible argument.
        result.Visible = visible;
      }
      // Only successfully created bars are added to the base List.
      if (result != null)
        List.Add(result);
      return result;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    protected override ICommandBarControl CreateCommandControl(CommandBarControlType type, ICommand command, string caption, int left, int top, bool fixedControl, ICommandBar parentBar)
    {
      // Controls are only created on popup and toolbar parents, and the left argument is passed on
      // as the insertion index. Popups are cast to VsPopupMenu because CreateCommandBar builds
      // every popup as one.
      if (parentBar == null)
        return null;
      else if (parentBar.Type == CommandBarType.Popup)
        return ((VsPopupMenu)parentBar).AddControl(command, type, left);
      else if (parentBar.Type == CommandBarType.Toolbar)
        return parentBar.AddControl(command, type, left);
      return null;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    protected override void AttachCommandBarToControl(ICommandBar control, ICommandBarControl item)
    {
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override void UpdateControls()
    {
      // Passing 0 as the immediate-update flag asks the shell to refresh command UI state, with no
      // forced immediate update.
      lock (_synch)
      {
        ((IVsUIShell)((System.IServiceProvider)_serviceProvider).GetService(typeof(SVsUIShell))).UpdateCommandUI(0);
      }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override void Unload()
    {
      // The shell is unadvised only while a cookie is held. Resetting it to 0 makes a second
      // Unload skip the call.
      if (_cookie != 0)
      {
        if (_vsShell != null)
          _vsShell.UnadviseBroadcastMessages(_cookie);
        _cookie = 0;
      }
      _vsShell = null;
      base.Unload();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public int OnBroadcastMessage(uint wMsg, IntPtr wParam, IntPtr lParam)
    {
      // Any application activation change hides the popup. Every message, handled or not, is
      // answered with S_OK.
      if (wMsg == WM_ACTIVATEAPP)
        HidePopup();
      return Microsoft.VisualStudio.VSConstants.S_OK;
    }
  }
}
