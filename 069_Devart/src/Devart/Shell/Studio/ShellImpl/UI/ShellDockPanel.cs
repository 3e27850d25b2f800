/*
 * Dock panel that stores the shell IWindow it hosts in both Window and Tag, and keeps a
 * DockPanelWindowBinder linking the two until disposal. A mouse click on an unfocused panel moves
 * focus into it before normal message processing. A NullReferenceException from the base dragging
 * reset yields the default state instead.
 */
using System;
using System.Windows.Forms;
using DevExpress.XtraBars.Docking;

namespace Devart.Shell.Studio.ShellImpl.UI
{
  internal class ShellDockPanel : DockPanel
  {
    private const int WM_MOUSEACTIVATE = 0x21;

    private DockPanelWindowBinder _binder;
    private readonly IWindow _window;

    public ShellDockPanel(bool createControlContainer, DockingStyle dock, DockManager dockManager, IWindow window)
      : base(createControlContainer, dock, dockManager)
    {
      _window = window;
      Tag = window;
      // With a null window no binder is created, so Dispose has nothing to release.
      if (window != null)
        _binder = new DockPanelWindowBinder(this, window);
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        _binder?.Dispose();
        _binder = null;
      }
      base.Dispose(disposing);
    }

    public IWindow Window
    {
      get { return _window; }
    }

    protected override void WndProc(ref Message m)
    {
      if (m.Msg == WM_MOUSEACTIVATE && !ContainsFocus)
      {
        Focus();
        // Focus moves to the first child control in order, wrapping, including nested controls and
        // not only tab stops.
        SelectNextControl(this, true, false, true, true);
      }
      base.WndProc(ref m);
    }

    protected override DockPanelState ResetDragging(bool cancel)
    {
      try
      {
        return base.ResetDragging(cancel);
      }
      catch (NullReferenceException)
      {
        return default(DockPanelState);
      }
    }
  }
}
