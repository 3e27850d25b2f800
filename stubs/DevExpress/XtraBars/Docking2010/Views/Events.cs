// Stand-in for the event arguments, delegates and enums of DevExpress.XtraBars.Docking2010.Views.
using System;
using System.ComponentModel;
using System.Drawing;
using DevExpress.XtraBars.Docking2010.Customization;

namespace DevExpress.XtraBars.Docking2010.Views
{
  public enum ViewType
  {
    Tabbed,
    NativeMdi,
    WindowsUI,
    Widget
  }

  public class DocumentEventArgs : EventArgs
  {
    public DocumentEventArgs(BaseDocument document)
    {
      Document = document;
    }

    public BaseDocument Document { get; private set; }
  }

  public class DocumentCancelEventArgs : CancelEventArgs
  {
    public DocumentCancelEventArgs(BaseDocument document)
    {
      Document = document;
    }

    public BaseDocument Document { get; private set; }
  }

  public delegate void DocumentEventHandler(object sender, DocumentEventArgs e);

  public delegate void DocumentCancelEventHandler(object sender, DocumentCancelEventArgs e);

  public class ViewEventArgs : EventArgs
  {
    public ViewEventArgs(BaseView view)
    {
      View = view;
    }

    public BaseView View { get; private set; }
  }

  public delegate void ViewEventHandler(object sender, ViewEventArgs e);

  /// <summary>What lies under a point of a view.</summary>
  public class BaseViewHitInfo
  {
    private readonly BaseView view;

    public BaseViewHitInfo(BaseView view)
    {
      this.view = view;
    }

    public BaseView View
    {
      get { return view; }
    }

    public Point HitPoint { get; set; }

    public BaseDocument Document { get; set; }

    public bool InDocument
    {
      get { return Document != null; }
    }
  }

  public class PopupMenuShowingEventArgs : EventArgs
  {
    public PopupMenuShowingEventArgs(BaseViewControllerMenu menu, BaseViewHitInfo hitInfo)
    {
      Menu = menu;
      HitInfo = hitInfo;
      Allow = true;
    }

    public BaseViewControllerMenu Menu { get; private set; }

    public BaseViewHitInfo HitInfo { get; private set; }

    public bool Allow { get; set; }
  }

  public delegate void PopupMenuShowingEventHandler(object sender, PopupMenuShowingEventArgs e);

  /// <summary>Draws a view.</summary>
  public class BaseViewPainter
  {
    private readonly BaseView view;

    public BaseViewPainter(BaseView view)
    {
      this.view = view;
    }

    public BaseView View
    {
      get { return view; }
    }
  }

  /// <summary>Holds the computed layout of a view.</summary>
  public class BaseViewInfo
  {
    private readonly BaseView view;

    public BaseViewInfo(BaseView view)
    {
      this.view = view;
    }

    public BaseView View
    {
      get { return view; }
    }

    public Rectangle Bounds { get; set; }
  }
}
