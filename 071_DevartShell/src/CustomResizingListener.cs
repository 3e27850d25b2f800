/*
 * Resizing listener that, after the standard drop handling, raises SplitterChanged on the owning
 * CustomTabbedView when the dropped element is a splitter.
 */
using System.Drawing;
using Devart.Shell;
using DevExpress.Utils.Drawing;
using DevExpress.XtraBars.Docking2010.DragEngine;
using DevExpress.XtraBars.Docking2010.Dragging;
using DevExpress.XtraBars.Docking2010.Customization;
using DevExpress.XtraBars.Docking2010.Views.Tabbed;
using System.Windows.Forms;

namespace Devart.Shell 
{
  /// <summary> A custom resizing listener. </summary>
  internal class CustomResizingListener : DocumentManagerUIViewResizingListener 
  {
    public override void OnDrop(Point point, ILayoutElement element)
    {
      base.OnDrop(point, element);
      // Elements that are not splitters give null, so no event is raised for them.
      var splitterInfo = GetSplitterInfo(element);
      // The owner is cast to CustomTabbedView, which is the view that registers this listener.
      if (splitterInfo != null && splitterInfo.Owner != null)
      {
        ((CustomTabbedView)splitterInfo.Owner).RaiseSplitterChanged();
      }
    }

    /// <summary>
    /// Gets the splitter information.
    /// </summary>
    /// <param name="element">The element.</param>
    /// <returns></returns>
    private static ISplitterInfo GetSplitterInfo(ILayoutElement element) {
      // The cast expects a document layout element; "as" turns any other element info into null.
      return ((IDocumentLayoutElement)element).GetElementInfo() as ISplitterInfo;
    }
  }
}
