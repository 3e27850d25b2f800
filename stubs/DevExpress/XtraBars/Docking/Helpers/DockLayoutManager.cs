// Stand-in for DevExpress.XtraBars.Docking.Helpers: the layout manager of a DockManager, with the per-panel layout
// records and the collection of hidden panels it keeps.
using System;
using System.Collections.Generic;

namespace DevExpress.XtraBars.Docking.Helpers
{
  /// <summary>The layout record of one dock panel.</summary>
  public class DockLayout
  {
    private readonly DockPanel panel;

    public DockLayout(DockPanel panel)
    {
      this.panel = panel;
    }

    public DockPanel Panel
    {
      get { return panel; }
    }

    public bool IsVisible
    {
      get { return panel.Visibility != DockVisibility.Hidden; }
    }

    public DockManager DockManager
    {
      get { return panel.DockManager; }
    }

    public int ImageIndex
    {
      get { return panel.ImageIndex; }
    }

    public bool HasChildren
    {
      get { return panel.Count > 0; }
    }

    public DockLayout ActiveChild
    {
      get { return panel.ActiveChild == null ? null : panel.ActiveChild.DockLayout; }
    }

    public System.Drawing.Rectangle CaptionBounds
    {
      get { return panel.CaptionBounds; }
    }

    internal void OnVisibleChanged()
    {
      DockManager manager = panel.DockManager;
      if (manager != null)
        manager.LayoutManager.InvisibleCollection.OnLayoutInfoVisibleChanged(this);
    }
  }

  /// <summary>The panels that are hidden, kept so that they can be shown again where they were.</summary>
  public class InvisibleLayoutCollection : List<DockLayout>
  {
    public void OnLayoutInfoVisibleChanged(DockLayout layout)
    {
      if (layout == null)
        return;
      if (layout.IsVisible)
        Remove(layout);
      else if (!Contains(layout))
        Add(layout);
    }
  }

  public class DockLayoutManager
  {
    private readonly DockManager dockManager;
    private readonly InvisibleLayoutCollection invisibleCollection = new InvisibleLayoutCollection();

    public DockLayoutManager(DockManager dockManager)
    {
      this.dockManager = dockManager;
    }

    public DockManager DockManager
    {
      get { return dockManager; }
    }

    public InvisibleLayoutCollection InvisibleCollection
    {
      get { return invisibleCollection; }
    }
  }
}
