// Stand-in for the DevExpress XtraBars container items (BarCustomContainerItem, BarLinkContainerItem, BarSubItem): items whose links open a drop-down.
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace DevExpress.XtraBars
{
  /// <summary>Asks whether the item's menu may open; a handler clears canOpen to keep it shut.</summary>
  public delegate void CanOpenMenuEventHandler(BarCustomContainerItem item, ref bool canOpen);

  public class BarCustomContainerItem : BarItem
  {
    private readonly BarItemLinkCollection itemLinks;
    private readonly LinksInfo linksPersistInfo = new LinksInfo();

    public event EventHandler Popup;

    public event EventHandler CloseUp;

    public event EventHandler BeforePopup;

    public event CanOpenMenuEventHandler CanOpenMenuEvent;

    public BarCustomContainerItem()
    {
      itemLinks = new BarItemLinkCollection(this);
    }

    internal override BarItemLink CreateLink(BarItemLinkCollection links)
    {
      return new BarCustomContainerItemLink(links, this);
    }

    public BarItemLinkCollection ItemLinks
    {
      get
      {
        EnsureLinks();
        return itemLinks;
      }
    }

    public LinksInfo LinksPersistInfo
    {
      get { return linksPersistInfo; }
    }

    public bool CanOpenMenu
    {
      get
      {
        bool canOpen = true;
        if (CanOpenMenuEvent != null)
          CanOpenMenuEvent(this, ref canOpen);
        return canOpen;
      }
    }

    private void EnsureLinks()
    {
      linksPersistInfo.CreateLinks(itemLinks);
    }

    public BarItemLink AddItem(BarItem item)
    {
      return ItemLinks.Add(item);
    }

    public void AddItems(BarItem[] items)
    {
      foreach (BarItem item in items)
        AddItem(item);
    }

    public BarItemLink InsertItem(BarItemLink before, BarItem item)
    {
      return ItemLinks.Insert(before, item);
    }

    public void ClearLinks()
    {
      ItemLinks.Clear();
    }

    protected internal override ToolStripItem CreateToolItem(BarItemLink link, bool inMenu)
    {
      ToolStripDropDownItem item = inMenu ? (ToolStripDropDownItem)new ToolStripMenuItem() : new ToolStripDropDownButton();
      item.DropDownItems.Add(new ToolStripSeparator());
      item.DropDownOpening += delegate { OpenDropDown(item.DropDownItems); };
      item.DropDownClosed += delegate { OnCloseUp(); };
      return item;
    }

    /// <summary>Fills the drop-down with the links, after the handlers of BeforePopup and Popup had their say.</summary>
    internal void OpenDropDown(ToolStripItemCollection target)
    {
      bool canOpen = CanOpenMenu;
      if (BeforePopup != null)
        BeforePopup(this, EventArgs.Empty);
      if (canOpen && Popup != null)
        Popup(this, EventArgs.Empty);
      target.Clear();
      if (!canOpen)
        return;
      bool first = true;
      foreach (BarItemLink child in ItemLinks)
      {
        child.Render(target, true, first);
        if (child.ToolItem.Available)
          first = false;
      }
    }

    protected virtual void OnCloseUp()
    {
      if (CloseUp != null)
        CloseUp(this, EventArgs.Empty);
    }
  }

  public class BarLinkContainerItem : BarCustomContainerItem
  {
  }

  public class BarSubItem : BarLinkContainerItem
  {
    public BarSubItem()
    {
    }

    public BarSubItem(BarManager manager, string caption)
    {
      Caption = caption;
      Manager = manager;
    }

    public BarSubItem(BarManager manager, string caption, BarItem[] items) : this(manager, caption)
    {
      AddItems(items);
    }

    public BarMenuAppearance MenuAppearance { get; set; }
  }

  public class BarMenuAppearance
  {
  }
}
