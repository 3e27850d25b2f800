// Stand-in for the DevExpress XtraBars item-specific link classes (BarButtonItemLink, BarCustomContainerItemLink,
// BarStaticItemLink): the link objects that button, sub-menu and static items create for each place they are shown.
using System.Windows.Forms;
using DevExpress.XtraBars.Controls;

namespace DevExpress.XtraBars
{
  public class BarButtonItemLink : BarItemLink
  {
    public BarButtonItemLink(BarItemLinkCollection links, BarItem item) : base(links, item)
    {
    }

    public new BarButtonItem Item
    {
      get { return (BarButtonItem)base.Item; }
    }

    /// <summary>Opens the button's drop-down control under this link.</summary>
    public void ShowPopup()
    {
      Item.ShowDropDown(this);
    }
  }

  public class BarCustomContainerItemLink : BarItemLink
  {
    public BarCustomContainerItemLink(BarItemLinkCollection links, BarItem item) : base(links, item)
    {
    }

    public new BarCustomContainerItem Item
    {
      get { return (BarCustomContainerItem)base.Item; }
    }

    /// <summary>
    /// The bar control of the opened sub-menu. Sub-menus here are the tool strip drop-downs of the link's item,
    /// which lay themselves out, so there is no separate sub-menu control: null.
    /// </summary>
    public CustomControl SubControl
    {
      get { return null; }
    }

    public bool Opened
    {
      get
      {
        ToolStripDropDownItem item = ToolItem as ToolStripDropDownItem;
        return item != null && item.DropDown.Visible;
      }
    }

    public void OpenMenu()
    {
      ToolStripDropDownItem item = ToolItem as ToolStripDropDownItem;
      if (item != null)
        item.ShowDropDown();
    }
  }

  public class BarStaticItemLink : BarItemLink
  {
    public BarStaticItemLink(BarItemLinkCollection links, BarItem item) : base(links, item)
    {
    }

    /// <summary>The form the bar paint style's registered link types are created with (see Styles.BarItemInfo).</summary>
    public BarStaticItemLink(BarItemLinkReadOnlyCollection links, BarItem item, object linkedObject, bool fake) : base(links as BarItemLinkCollection, item)
    {
    }
  }
}
