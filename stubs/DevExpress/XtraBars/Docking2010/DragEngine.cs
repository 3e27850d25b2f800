// Stand-in for DevExpress.XtraBars.Docking2010.DragEngine: the UI view of a document manager with its service
// listeners (drag, reorder, resize, dock, float, interaction), the layout elements a drag works on, and the drag
// service that a host can cancel.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace DevExpress.XtraBars.Docking2010.DragEngine
{
  /// <summary>An element of a document manager's layout that can be dragged, dropped on or hit.</summary>
  public interface ILayoutElement
  {
    ILayoutElement Parent { get; }

    Rectangle Bounds { get; }

    bool IsVisible { get; }
  }

  public enum OperationType
  {
    Regular,
    Reordering,
    Resizing,
    Docking,
    Floating,
    NonClientDragging
  }

  /// <summary>Listens to one kind of operation of a UI view.</summary>
  public interface IUIServiceListener
  {
    BaseUIView ServiceOwner { get; set; }

    object Key { get; }
  }

  /// <summary>Listens to clicks and double clicks on the elements of a UI view.</summary>
  public interface IUIInteractionServiceListener : IUIServiceListener
  {
    bool OnActivate(ILayoutElement element);

    bool OnClickAction(LayoutElementHitInfo hitInfo);

    bool OnDoubleClickAction(LayoutElementHitInfo hitInfo);
  }

  /// <summary>Listens to drags over a UI view.</summary>
  public interface IDragServiceListener : IUIServiceListener
  {
    OperationType OperationType { get; }

    bool OnBeginDragging(Point point, ILayoutElement element);

    void OnDragging(Point point, ILayoutElement element);

    void OnDrop(Point point, ILayoutElement element);

    void OnCancel(Point point, ILayoutElement element);
  }

  /// <summary>What was hit at a point of a UI view.</summary>
  public class LayoutElementHitInfo
  {
    public LayoutElementHitInfo(Point hitPoint, ILayoutElement element)
    {
      HitPoint = hitPoint;
      Element = element;
    }

    public Point HitPoint { get; private set; }

    public ILayoutElement Element { get; private set; }

    public bool IsEmpty
    {
      get { return Element == null; }
    }
  }

  /// <summary>Runs a drag: the element being dragged and the listener that handles it.</summary>
  public class DragService
  {
    private IDragServiceListener listener;

    public ILayoutElement DragItem { get; private set; }

    public OperationType OperationType
    {
      get { return listener == null ? OperationType.Regular : listener.OperationType; }
    }

    public bool BeginDragOperation(IDragServiceListener dragListener, Point point, ILayoutElement element)
    {
      if (DragItem != null || dragListener == null || !dragListener.OnBeginDragging(point, element))
        return false;
      listener = dragListener;
      DragItem = element;
      return true;
    }

    public void DragOver(Point point)
    {
      if (listener != null)
        listener.OnDragging(point, DragItem);
    }

    public void Drop(Point point)
    {
      IDragServiceListener current = listener;
      ILayoutElement item = DragItem;
      Reset();
      if (current != null)
        current.OnDrop(point, item);
    }

    public void CancelDragOperation()
    {
      IDragServiceListener current = listener;
      ILayoutElement item = DragItem;
      Reset();
      if (current != null)
        current.OnCancel(Point.Empty, item);
    }

    private void Reset()
    {
      listener = null;
      DragItem = null;
    }
  }

  /// <summary>The view of a document manager as the drag engine sees it: its listeners by kind.</summary>
  public class BaseUIView
  {
    private readonly List<IUIServiceListener> listeners = new List<IUIServiceListener>();
    private readonly DragService dragService;

    public BaseUIView(DragService dragService)
    {
      this.dragService = dragService;
    }

    public DragService DragService
    {
      get { return dragService; }
    }

    public IEnumerable<IUIServiceListener> Listeners
    {
      get { return listeners; }
    }

    /// <summary>Adds a listener; a later listener of the same key replaces the earlier one.</summary>
    public void RegisterUIServiceListener(IUIServiceListener listener)
    {
      if (listener == null)
        return;
      listeners.RemoveAll(l => Equals(l.Key, listener.Key) && listener.Key != null);
      listener.ServiceOwner = this;
      listeners.Add(listener);
    }

    public T GetUIServiceListener<T>() where T : class, IUIServiceListener
    {
      return listeners.OfType<T>().LastOrDefault();
    }

    public IDragServiceListener GetDragListener(OperationType type)
    {
      return listeners.OfType<IDragServiceListener>().LastOrDefault(l => l.OperationType == type);
    }

    internal bool RaiseDoubleClick(LayoutElementHitInfo hitInfo)
    {
      foreach (IUIInteractionServiceListener listener in listeners.OfType<IUIInteractionServiceListener>().Reverse())
        if (listener.OnDoubleClickAction(hitInfo))
          return true;
      return false;
    }

    internal bool RaiseClick(LayoutElementHitInfo hitInfo)
    {
      foreach (IUIInteractionServiceListener listener in listeners.OfType<IUIInteractionServiceListener>().Reverse())
        if (listener.OnClickAction(hitInfo))
          return true;
      return false;
    }
  }
}
