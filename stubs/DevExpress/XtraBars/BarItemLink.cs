// Stand-in for the DevExpress XtraBars BarItemLink: one appearance of a bar item on a bar or menu.
using System.Drawing;
using System.Windows.Forms;

namespace DevExpress.XtraBars
{
  public class BarItemLink
  {
    private bool visible = true;
    private bool beginGroup;
    private string userCaption;
    private ToolStripItem toolItem;
    private ToolStripSeparator separator;
    private bool inMenu;

    public BarItemLink(BarItemLinkCollection links, BarItem item)
    {
      Links = links;
      Item = item;
    }

    public BarItem Item { get; private set; }

    public BarItemLinkCollection Links { get; internal set; }

    public object Data { get; set; }

    public int UserWidth { get; set; }

    public BarItemPaintStyle UserPaintStyle { get; set; }

    public object LinkedObject
    {
      get { return Links == null ? null : Links.Owner; }
    }

    public Bar Bar
    {
      get { return LinkedObject as Bar; }
    }

    public BarManager Manager
    {
      get { return Item.Manager; }
    }

    public string UserCaption
    {
      get { return userCaption; }
      set
      {
        userCaption = value;
        UpdateToolItem();
      }
    }

    public string Caption
    {
      get { return string.IsNullOrEmpty(userCaption) ? Item.Caption : userCaption; }
      set { UserCaption = value; }
    }

    public bool Visible
    {
      get { return visible; }
      set
      {
        visible = value;
        UpdateToolItem();
      }
    }

    public bool BeginGroup
    {
      get { return beginGroup; }
      set
      {
        beginGroup = value;
        if (Links != null)
          Links.OnChanged();
      }
    }

    public bool CanVisible
    {
      get { return visible && Item.Visibility != BarItemVisibility.Never; }
    }

    public bool IsLinkInMenu
    {
      get { return inMenu; }
    }

    public ToolStripItem ToolItem
    {
      get { return toolItem; }
    }

    public Rectangle ScreenBounds
    {
      get
      {
        if (toolItem == null || toolItem.Owner == null || !toolItem.Owner.IsHandleCreated)
          return Rectangle.Empty;
        return toolItem.Owner.RectangleToScreen(toolItem.Bounds);
      }
    }

    public Rectangle Bounds
    {
      get { return toolItem == null ? Rectangle.Empty : toolItem.Bounds; }
    }

    public void SetShortenedWidth(int width)
    {
      UserWidth = width;
    }

    public void Invalidate()
    {
      if (toolItem != null)
        toolItem.Invalidate();
    }

    public void Focus()
    {
      if (toolItem != null)
        toolItem.Select();
    }

    /// <summary>Adds this link's tool strip items to the given list of items.</summary>
    internal void Render(ToolStripItemCollection target, bool menu, bool first)
    {
      ReleaseToolItem();
      inMenu = menu;
      if (beginGroup && !first)
      {
        separator = new ToolStripSeparator();
        target.Add(separator);
      }
      toolItem = Item.CreateToolItem(this, menu);
      target.Add(toolItem);
      UpdateToolItem();
    }

    internal void ReleaseToolItem()
    {
      if (toolItem != null)
      {
        if (toolItem.Owner != null)
          toolItem.Owner.Items.Remove(toolItem);
        toolItem.Dispose();
        toolItem = null;
      }
      if (separator != null)
      {
        if (separator.Owner != null)
          separator.Owner.Items.Remove(separator);
        separator.Dispose();
        separator = null;
      }
    }

    public void UpdateToolItem()
    {
      if (toolItem == null)
        return;
      Item.UpdateToolItem(this, toolItem, inMenu);
      if (separator != null)
        separator.Available = toolItem.Available;
    }
  }
}
