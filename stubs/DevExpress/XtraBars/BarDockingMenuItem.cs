// Stand-in for the DevExpress XtraBars BarDockingMenuItem: the Window menu item that lists the documents of the
// document managers of the bar manager's form as entries of the menu itself, the active one checked; choosing one activates it.
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using DevExpress.XtraBars.Docking2010;
using DevExpress.XtraBars.Docking2010.Views;

namespace DevExpress.XtraBars
{
  public class BarDockingMenuItem : BarLinkContainerItem
  {
    private readonly List<BarItem> generated = new List<BarItem>();

    public BarDockingMenuItem()
    {
      MaxDocuments = 10;
    }

    /// <summary>A hidden marker in the parent menu; the document entries follow it there.</summary>
    protected internal override ToolStripItem CreateToolItem(BarItemLink link, bool inMenu)
    {
      ToolStripSeparator marker = new ToolStripSeparator();
      marker.OwnerChanged += delegate
      {
        if (marker.Owner == null)
          return;
        RebuildDocumentList();
        foreach (BarItemLink child in ItemLinks)
          child.Render(marker.Owner.Items, true, false);
      };
      return marker;
    }

    protected internal override void UpdateToolItem(BarItemLink link, ToolStripItem item, bool inMenu)
    {
      item.Available = false;
    }

    /// <summary>How many documents the list shows at most.</summary>
    public int MaxDocuments { get; set; }

    private void RebuildDocumentList()
    {
      foreach (BarItem item in generated)
      {
        foreach (BarItemLink link in new List<BarItemLink>(item.Links))
          if (link.Links != null)
            link.Links.Remove(link);
        item.Dispose();
      }
      generated.Clear();
      int number = 0;
      foreach (DocumentManager manager in DocumentManager.FromForm(Manager == null ? null : Manager.Form))
      {
        if ((manager.MdiParent ?? manager.ContainerControl) != Manager.Form)
          continue; // an editor's own tabs
        BaseView view = manager.View;
        foreach (BaseDocument document in view.Documents)
        {
          if (MaxDocuments > 0 && number >= MaxDocuments)
            return;
          number++;
          BaseDocument target = document;
          BarCheckItem item = new BarCheckItem(Manager, document == view.ActiveDocument);
          item.Caption = (number < 10 ? "&" + number : number.ToString()) + " " + document.Caption;
          item.ItemClick += delegate
          {
            if (view.Controller != null)
              view.Controller.Activate(target);
          };
          generated.Add(item);
          ItemLinks.Add(item, number == 1 && ItemLinks.Count > 0);
        }
      }
    }
  }
}
