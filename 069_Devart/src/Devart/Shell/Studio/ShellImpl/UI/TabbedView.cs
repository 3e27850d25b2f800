/*
 * Tabbed view that uses TabbedViewController as its controller and reports drag state changes.
 * Each UI view registered with it gets a listener that raises IsDraggingChanged, with this
 * TabbedView as sender and empty arguments, whenever that view's dragging state changes. The event
 * is stored in a private field behind explicit add and remove accessors.
 */
using System;
using System.ComponentModel;
using DevExpress.XtraBars.Docking2010.DragEngine;
using DevExpress.XtraBars.Docking2010.Views;
using DevExpress.XtraBars.Docking2010.Views.Tabbed;

namespace Devart.Shell.Studio.ShellImpl.UI
{
  internal class TabbedView : DevExpress.XtraBars.Docking2010.Views.Tabbed.TabbedView
  {
    public TabbedView(IContainer container)
      : base(container)
    {
    }

    protected override IBaseViewController CreateController()
    {
      return new TabbedViewController(this);
    }

    protected override void RegisterListeners(BaseUIView view)
    {
      // The base listeners are registered first; the drag listener only adds to them.
      base.RegisterListeners(view);
      view.RegisterUIServiceListener(new UIServiceListener { OnIsDraggingChangedAction = OnIsDraggingChanged });
    }

    private event EventHandler _isDraggingChanged;
    public event EventHandler IsDraggingChanged
    {
      add
      {
        _isDraggingChanged += value;
      }
      remove
      {
        _isDraggingChanged -= value;
      }
    }
    private void OnIsDraggingChanged()
    {
      _isDraggingChanged?.Invoke(this, EventArgs.Empty);
    }
  }
}
