/*
 * Tabbed view that adds two notifications by plugging its own resizing listener and controller
 * into the standard view: SplitterChanged after a splitter is dragged, and DocumentActivating
 * before a document is activated. It also turns off skin painting for custom paint styles.
 */
using System;
using DevExpress.XtraBars.Docking2010.Views.Tabbed;
using DevExpress.XtraBars.Docking2010.DragEngine;
using DevExpress.XtraBars.Docking2010.Dragging;
using DevExpress.XtraBars.Docking2010.Views;
using System.ComponentModel;
using Devart.Shell.Controls;

namespace Devart.Shell
{
  [DesignerCategory("Code")]
  internal class CustomTabbedView : TabbedView
  {
    public event EventHandler SplitterChanged;
    
    public event DevExpress.XtraBars.Docking2010.Views.DocumentEventHandler DocumentActivating;

    protected override bool IsSkinPaintStyle
    {
      get
      {
        // Custom paint styles report a non-skin style, so skin painting is not used for them.
        if (CustomPaintStyles.IsCustomPaintStyle(PaintStyleName))
          return false;
        return base.IsSkinPaintStyle;
      }
    }

    internal void RaiseSplitterChanged()
    {
      if (SplitterChanged != null)
        SplitterChanged(this, EventArgs.Empty);
    }

    internal void RaiseDocumentActivating(BaseDocument document)
    {
      if (DocumentActivating != null)
        DocumentActivating(this, new DocumentEventArgs(document));
    }

    protected override void RegisterListeners(BaseUIView uiView) 
    {
      // Standard listeners, except that the resizing one is CustomResizingListener, which calls
      // RaiseSplitterChanged on drop.
      uiView.RegisterUIServiceListener(new DocumentManagerUIViewRegularDragListener());
      uiView.RegisterUIServiceListener(new DocumentManagerUIViewReorderingListener());
      uiView.RegisterUIServiceListener(new CustomResizingListener());
      uiView.RegisterUIServiceListener(new DocumentManagerUIViewDockingListener());
      uiView.RegisterUIServiceListener(new DocumentManagerUIViewFloatingDragListener());
      uiView.RegisterUIServiceListener(new DocumentManagerUIViewUIInteractionListener());
    }

    protected override IBaseViewController CreateController()
    {
      // This controller raises DocumentActivating before each activation.
      return new CustomTabbedViewController(this);
    }
  }
}
