// Stand-in for DevExpress.XtraBars.Docking2010.Dragging: the stock listeners a document manager view registers on
// its UI view (regular drag, tab reordering, splitter resizing, docking, floating, clicks), which subclasses extend.
using System;
using System.Drawing;
using DevExpress.XtraBars.Docking2010.DragEngine;
using DevExpress.XtraBars.Docking2010.Views;

namespace DevExpress.XtraBars.Docking2010.Dragging
{
  /// <summary>A layout element that stands for a part of a document manager view.</summary>
  public interface IDocumentLayoutElement : ILayoutElement
  {
    object GetElementInfo();
  }

  /// <summary>A layout element that holds documents (a document group).</summary>
  public interface IDocumentLayoutContainer : IDocumentLayoutElement
  {
  }

  public abstract class DocumentManagerUIViewServiceListener : IUIServiceListener
  {
    public BaseUIView ServiceOwner { get; set; }

    public abstract object Key { get; }

    /// <summary>The document manager view the UI view belongs to, when known.</summary>
    protected BaseView View
    {
      get { return ServiceOwner == null ? null : BaseView.FromUIView(ServiceOwner); }
    }
  }

  public abstract class DocumentManagerUIViewDragListener : DocumentManagerUIViewServiceListener, IDragServiceListener
  {
    public abstract OperationType OperationType { get; }

    public override object Key
    {
      get { return OperationType; }
    }

    public virtual bool OnBeginDragging(Point point, ILayoutElement element)
    {
      return element != null;
    }

    public virtual void OnDragging(Point point, ILayoutElement element)
    {
    }

    public virtual void OnDrop(Point point, ILayoutElement element)
    {
    }

    public virtual void OnCancel(Point point, ILayoutElement element)
    {
    }
  }

  public class DocumentManagerUIViewRegularDragListener : DocumentManagerUIViewDragListener
  {
    public override OperationType OperationType
    {
      get { return OperationType.Regular; }
    }
  }

  public class DocumentManagerUIViewReorderingListener : DocumentManagerUIViewDragListener
  {
    public override OperationType OperationType
    {
      get { return OperationType.Reordering; }
    }
  }

  public class DocumentManagerUIViewDockingListener : DocumentManagerUIViewDragListener
  {
    public override OperationType OperationType
    {
      get { return OperationType.Docking; }
    }
  }

  public class DocumentManagerUIViewFloatingDragListener : DocumentManagerUIViewDragListener
  {
    public override OperationType OperationType
    {
      get { return OperationType.Floating; }
    }

    /// <summary>Floats the dragged document where it was dropped.</summary>
    public override void OnDrop(Point point, ILayoutElement element)
    {
      IDocumentLayoutElement documentElement = element as IDocumentLayoutElement;
      BaseDocument document = documentElement == null ? null : documentElement.GetElementInfo() as BaseDocument;
      if (document != null && document.View != null && document.View.Controller != null)
        document.View.Controller.Float(document, point);
    }
  }

  /// <summary>Moves a splitter between document groups to where it was dropped.</summary>
  public class DocumentManagerUIViewResizingListener : DocumentManagerUIViewDragListener
  {
    public override OperationType OperationType
    {
      get { return OperationType.Resizing; }
    }

    public override void OnDrop(Point point, ILayoutElement element)
    {
      IDocumentLayoutElement documentElement = element as IDocumentLayoutElement;
      DevExpress.XtraBars.Docking2010.Views.Tabbed.ISplitterInfo splitter = documentElement == null ? null : documentElement.GetElementInfo() as DevExpress.XtraBars.Docking2010.Views.Tabbed.ISplitterInfo;
      if (splitter != null)
        splitter.MoveTo(point);
    }
  }

  public class DocumentManagerUIViewUIInteractionListener : DocumentManagerUIViewServiceListener, IUIInteractionServiceListener
  {
    public override object Key
    {
      get { return typeof(IUIInteractionServiceListener); }
    }

    public virtual bool OnActivate(ILayoutElement element)
    {
      return false;
    }

    public virtual bool OnClickAction(LayoutElementHitInfo hitInfo)
    {
      return false;
    }

    /// <summary>A double click on a document tab floats the document.</summary>
    public virtual bool OnDoubleClickAction(LayoutElementHitInfo hitInfo)
    {
      IDocumentLayoutElement element = hitInfo.Element as IDocumentLayoutElement;
      BaseDocument document = element == null ? null : element.GetElementInfo() as BaseDocument;
      if (document == null || document.View == null || document.View.Controller == null || !document.Properties.CanFloat)
        return false;
      return document.View.Controller.Float(document);
    }
  }
}
