// Stand-in for DevExpress.XtraEditors.Annotations: the marks a scroll bar shows beside its track (errors, search results,
// selection, the focused row and custom marks), kept per kind in sorted lists, and the manager base that a control derives
// from to fill them. 077's SyntaxEditScrollAnnotationManager derives from the base; its descriptions fill Current.Data.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace DevExpress.XtraEditors.Annotations
{
  [Flags]
  public enum ScrollAnnotationKind
  {
    None = 0,
    Error = 1,
    SearchResult = 2,
    Selection = 4,
    FocusedRow = 8,
    Custom = 16,
    All = Error | SearchResult | Selection | FocusedRow | Custom
  }

  /// <summary>One mark: its kind, the row (line) it stands for, the object it shows and its colour.</summary>
  public class ScrollAnnotation
  {
    public ScrollAnnotation(ScrollAnnotationKind kind, int index, object data)
    {
      Kind = kind;
      Index = index;
      Data = data;
    }

    public ScrollAnnotationKind Kind { get; private set; }

    public int Index { get; set; }

    public object Data { get; private set; }

    public Color Color { get; set; }

    public object Tag { get; set; }
  }

  /// <summary>The marks of a control, one list a kind.</summary>
  public class ScrollAnnotationData
  {
    private static readonly List<ScrollAnnotation> empty = new List<ScrollAnnotation>();

    public Dictionary<ScrollAnnotationKind, List<ScrollAnnotation>> Data { get; } = new Dictionary<ScrollAnnotationKind, List<ScrollAnnotation>>();

    public bool HasData(ScrollAnnotationKind kind)
    {
      List<ScrollAnnotation> list;
      return Data.TryGetValue(kind, out list) && list != null && list.Count > 0;
    }

    public IEnumerable<ScrollAnnotation> GetAnnotations(ScrollAnnotationKind kind)
    {
      List<ScrollAnnotation> list;
      return Data.TryGetValue(kind, out list) && list != null ? list : empty;
    }
  }

  /// <summary>Where a mark is drawn on the scroll bar; a description may widen or heighten it.</summary>
  public class ScrollAnnotationPositionInfo
  {
    public ScrollAnnotationPositionInfo(ScrollAnnotation annotation, Rectangle bounds)
    {
      Annotation = annotation;
      Bounds = bounds;
    }

    public ScrollAnnotation Annotation { get; private set; }

    public Rectangle Bounds { get; set; }
  }

  /// <summary>
  /// Keeps a control's marks. The kinds the control asks for (Require*) and that the base can work out from rows (errors,
  /// selection, the focused row) are rebuilt on each change of that kind; custom marks are handed to LoadCustomAnnotations
  /// to add to; search results and custom marks of other sources are left to the derived manager.
  /// </summary>
  public abstract class ScrollAnnotationManagerBase : IDisposable
  {
    private bool disposed;
    private string findFilter;

    protected ScrollAnnotationManagerBase(Control owner)
    {
      Owner = owner;
      Current = new ScrollAnnotationData();
    }

    public Control Owner { get; private set; }

    public ScrollAnnotationData Current { get; private set; }


    protected abstract int FocusedVisibleIndex { get; }

    protected abstract int VisibleRowCount { get; }

    protected abstract int[] GetSelectedIndexes();

    protected abstract bool HasRowError(int rowHandle);

    protected virtual void LoadCustomAnnotations(List<ScrollAnnotation> items)
    {
    }

    public virtual bool AllowAnnotations()
    {
      return !disposed && Owner != null && !Owner.IsDisposed;
    }

    public virtual bool RequireCustom()
    {
      return false;
    }

    public virtual bool RequireRowErrors()
    {
      return false;
    }

    public virtual bool RequireSearchFilter()
    {
      return false;
    }

    public virtual bool RequireSelection()
    {
      return false;
    }

    public virtual bool RequireFocused()
    {
      return false;
    }

    public virtual void OnApplyFindFilter(string findValue)
    {
      findFilter = findValue;
      if (RequireSearchFilter())
        OnAnnotationsChanged(ScrollAnnotationKind.SearchResult);
    }

    protected virtual void OnAnnotationsChanged(ScrollAnnotationKind changes)
    {
      if (!AllowAnnotations())
        return;
      if ((changes & ScrollAnnotationKind.Error) != 0 && RequireRowErrors())
      {
        int count = VisibleRowCount;
        Current.Data[ScrollAnnotationKind.Error] = Enumerable.Range(0, Math.Max(0, count)).Where(HasRowError)
          .Select(row => new ScrollAnnotation(ScrollAnnotationKind.Error, row, row)).ToList();
      }
      if ((changes & ScrollAnnotationKind.Selection) != 0 && RequireSelection())
      {
        Current.Data[ScrollAnnotationKind.Selection] = (GetSelectedIndexes() ?? new int[0]).OrderBy(row => row)
          .Select(row => new ScrollAnnotation(ScrollAnnotationKind.Selection, row, row)).ToList();
      }
      if ((changes & ScrollAnnotationKind.FocusedRow) != 0 && RequireFocused())
      {
        int focused = FocusedVisibleIndex;
        List<ScrollAnnotation> list = new List<ScrollAnnotation>();
        if (focused >= 0)
          list.Add(new ScrollAnnotation(ScrollAnnotationKind.FocusedRow, focused, focused));
        Current.Data[ScrollAnnotationKind.FocusedRow] = list;
      }
      if ((changes & ScrollAnnotationKind.Custom) != 0 && RequireCustom())
      {
        List<ScrollAnnotation> items;
        if (!Current.Data.TryGetValue(ScrollAnnotationKind.Custom, out items) || items == null)
          Current.Data[ScrollAnnotationKind.Custom] = items = new List<ScrollAnnotation>();
        LoadCustomAnnotations(items);
      }
    }

    public virtual void Dispose()
    {
      disposed = true;
      Current.Data.Clear();
    }
  }
}
