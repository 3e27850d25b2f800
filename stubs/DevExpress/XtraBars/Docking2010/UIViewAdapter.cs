// Stand-in for the UI view adapter of a DevExpress.XtraBars.Docking2010 DocumentManager: the UI views of its views
// and the one drag service they share.
using System.Collections.Generic;
using DevExpress.XtraBars.Docking2010.DragEngine;

namespace DevExpress.XtraBars.Docking2010
{
  public class UIViewAdapter
  {
    private readonly DragService dragService = new DragService();
    private readonly List<BaseUIView> views = new List<BaseUIView>();

    public DragService DragService
    {
      get { return dragService; }
    }

    public IList<BaseUIView> Views
    {
      get { return views; }
    }

    internal BaseUIView CreateView()
    {
      BaseUIView view = new BaseUIView(dragService);
      views.Add(view);
      return view;
    }
  }
}
