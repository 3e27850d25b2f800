// Stand-in for the DevExpress XtraBars BarItemLink: one appearance of a bar item on a bar or menu (a set width fixes its tool item's width).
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

    /// <summary>The paint style's registration this link was made from, or null for an item's own kind of link.</summary>
    internal DevExpress.XtraBars.Styles.BarItemInfo ItemInfo { get; set; }

    private DevExpress.XtraBars.ViewInfo.BarLinkViewInfo viewInfo;

    /// <summary>Measures the link on its bar: of the registered view info type, else the plain one.</summary>
    internal DevExpress.XtraBars.ViewInfo.BarLinkViewInfo ViewInfo
    {
      get
      {
        if (viewInfo == null)
        {
          DevExpress.XtraBars.ViewInfo.BarDrawParameters parameters = Manager == null ? new DevExpress.XtraBars.ViewInfo.BarDrawParameters() : Manager.GetController().PaintStyle.DrawParameters;
          if (ItemInfo != null && ItemInfo.ViewInfoType != null && typeof(DevExpress.XtraBars.ViewInfo.BarLinkViewInfo).IsAssignableFrom(ItemInfo.ViewInfoType))
            viewInfo = (DevExpress.XtraBars.ViewInfo.BarLinkViewInfo)System.Activator.CreateInstance(ItemInfo.ViewInfoType, parameters, this);
          else
            viewInfo = new DevExpress.XtraBars.ViewInfo.BarLinkViewInfo(parameters, this);
        }
        return viewInfo;
      }
    }

    public BarItemLinkCollection Links { get; internal set; }

    public object Data { get; set; }

    public int UserWidth { get; set; }

    /// <summary>The link's width on its bar: the one set, else the width its tool item takes.</summary>
    public int Width
    {
      get { return UserWidth > 0 ? UserWidth : Bounds.Width; }
      set
      {
        UserWidth = value;
        UpdateToolItem();
      }
    }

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
      if (!inMenu && UserWidth > 0)
      {
        toolItem.AutoSize = false;
        toolItem.Width = UserWidth;
        TrimText();
      }
      if (separator != null)
        separator.Available = toolItem.Available;
    }

    /// <summary>
    /// Shortens a caption wider than the link's set width to what fits, ending in an ellipsis, when the bars'
    /// appearance asks for character or word ellipsis trimming.
    /// </summary>
    private void TrimText()
    {
      BarManager manager = Bar != null && Bar.Manager != null ? Bar.Manager : Manager;
      if (manager == null || string.IsNullOrEmpty(toolItem.Text) || toolItem is ToolStripControlHost)
        return;
      DevExpress.Utils.Trimming trimming = manager.GetController().AppearancesBar.Bar.TextOptions.Trimming;
      if (trimming != DevExpress.Utils.Trimming.EllipsisCharacter && trimming != DevExpress.Utils.Trimming.EllipsisWord)
        return;
      int available = UserWidth - toolItem.Padding.Horizontal - 4;
      if (toolItem.Image != null && toolItem.DisplayStyle != ToolStripItemDisplayStyle.Text)
        available -= toolItem.Image.Width + 4;
      Font font = toolItem.Font;
      string text = toolItem.Text;
      if (TextRenderer.MeasureText(text, font).Width <= available)
        return;
      const string ellipsis = "...";
      int length = text.Length;
      while (length > 0 && TextRenderer.MeasureText(text.Substring(0, length) + ellipsis, font).Width > available)
      {
        length--;
        if (trimming == DevExpress.Utils.Trimming.EllipsisWord)
        {
          int space = text.LastIndexOf(' ', System.Math.Max(0, length - 1));
          if (space > 0)
            length = space;
        }
      }
      toolItem.Text = text.Substring(0, length).TrimEnd() + ellipsis;
    }
  }
}
