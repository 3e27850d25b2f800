using DevExpress.XtraEditors.Annotations;

namespace VelneNo.Editor
{
  /// <summary>The scroll-bar annotations of the edit (077's SyntaxEditScrollAnnotationManager reports its changes here).</summary>
  internal partial class SyntaxEdit
  {
    private ScrollAnnotationData scrollAnnotations;

    /// <summary>The annotations last reported (null before the first report).</summary>
    public ScrollAnnotationData ScrollAnnotations
    {
      get { return scrollAnnotations; }
    }

    /// <summary>Takes the manager's annotations and repaints the vertical bar that shows them.</summary>
    public virtual void OnAnnotationsChanged(ScrollAnnotationData data, ScrollAnnotationKind changes)
    {
      scrollAnnotations = data;
      System.Windows.Forms.ScrollBar bar = Scrolling.VScrollBar;
      if (bar != null)
        bar.Invalidate();
      else
        Invalidate();
    }
  }
}
