// Stand-in for the DevExpress XtraBars BarItem: a command item shown through links on bars and menus as tool strip items.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils;

namespace DevExpress.XtraBars
{
  [ToolboxItem(false)]
  public class BarItem : Component
  {
    public string ShortcutKeyDisplayString { get; set; }

    private string caption = string.Empty;
    private bool enabled = true;
    private BarItemVisibility visibility = BarItemVisibility.Always;
    private Image glyph;
    private int imageIndex = -1;
    private string hint = string.Empty;
    private BarShortcut itemShortcut = BarShortcut.Empty;
    private BarItemPaintStyle paintStyle;
    private BarManager manager;
    private readonly List<BarItemLink> links = new List<BarItemLink>();
    private readonly AppearanceObject appearance = new AppearanceObject();

    public event ItemClickEventHandler ItemClick;

    /// <summary>The item's looks in its states.</summary>
    public BarItemAppearances ItemAppearance { get; } = new BarItemAppearances();

    public event ItemClickEventHandler ItemPress;

    public BarItem()
    {
    }

    public BarItem(BarManager manager, string caption) : this()
    {
      this.caption = caption ?? string.Empty;
      Manager = manager;
    }

    public string Name { get; set; }

    public int Id { get; set; }

    public object Tag { get; set; }

    public string Description { get; set; }

    public BarItemLinkAlignment Alignment { get; set; }

    public bool AllowRightClickInMenu { get; set; }

    public bool ShowInCustomizationForm { get; set; }

    public SuperToolTip SuperTip { get; set; }

    public BarManagerCategory Category { get; set; }

    public Guid CategoryGuid { get; set; }

    public AppearanceObject Appearance
    {
      get { return appearance; }
    }

    public virtual string Caption
    {
      get { return caption; }
      set
      {
        caption = value ?? string.Empty;
        UpdateLinks();
      }
    }

    public bool Enabled
    {
      get { return enabled; }
      set
      {
        enabled = value;
        UpdateLinks();
      }
    }

    public BarItemVisibility Visibility
    {
      get { return visibility; }
      set
      {
        visibility = value;
        UpdateLinks();
      }
    }

    public Image Glyph
    {
      get { return glyph; }
      set
      {
        glyph = value;
        UpdateLinks();
      }
    }

    public Image LargeGlyph { get; set; }

    public int ImageIndex
    {
      get { return imageIndex; }
      set
      {
        imageIndex = value;
        UpdateLinks();
      }
    }

    public string AccessibleName { get; set; }

    public DefaultBoolean AllowHtmlText { get; set; }

    public string Hint
    {
      get { return hint; }
      set
      {
        hint = value ?? string.Empty;
        UpdateLinks();
      }
    }

    public BarShortcut ItemShortcut
    {
      get { return itemShortcut; }
      set
      {
        itemShortcut = value ?? BarShortcut.Empty;
        UpdateLinks();
      }
    }

    public BarItemPaintStyle PaintStyle
    {
      get { return paintStyle; }
      set
      {
        paintStyle = value;
        UpdateLinks();
      }
    }

    public BarManager Manager
    {
      get { return manager; }
      set
      {
        if (manager == value)
          return;
        if (manager != null)
          manager.Items.Remove(this);
        manager = value;
        if (manager != null && !manager.Items.Contains(this))
          manager.Items.Add(this);
      }
    }

    internal void SetManager(BarManager value)
    {
      manager = value;
    }

    public IList<BarItemLink> Links
    {
      get { return links; }
    }

    /// <summary>Makes a link of this item in a link collection.</summary>
    internal virtual BarItemLink CreateLink(BarItemLinkCollection links)
    {
      return new BarItemLink(links, this);
    }

    internal void AddLink(BarItemLink link)
    {
      links.Add(link);
    }

    internal void RemoveLink(BarItemLink link)
    {
      links.Remove(link);
    }

    public bool IsItemCreated
    {
      get { return links.Count > 0; }
    }

    /// <summary>Raises the click of this item as if the user had clicked its first link.</summary>
    public void PerformClick()
    {
      PerformClick(links.Count > 0 ? links[0] : null);
    }

    public virtual void PerformClick(BarItemLink link)
    {
      if (!Enabled)
        return;
      ItemClickEventArgs e = new ItemClickEventArgs(this, link);
      OnClick(e);
    }

    protected virtual void OnClick(ItemClickEventArgs e)
    {
      if (ItemPress != null)
        ItemPress(this, e);
      if (ItemClick != null)
        ItemClick(this, e);
      if (manager != null)
        manager.RaiseItemClick(e);
    }

    public void Refresh()
    {
      UpdateLinks();
    }

    public void Reset()
    {
      UpdateLinks();
    }

    protected void UpdateLinks()
    {
      foreach (BarItemLink link in links.ToArray())
        link.UpdateToolItem();
    }

    internal Image ResolveImage()
    {
      if (glyph != null)
        return glyph;
      if (imageIndex >= 0 && manager != null)
        return ImageCollection.GetImageListImage(manager.Images, imageIndex);
      return null;
    }

    /// <summary>Makes the tool strip item that shows a link of this item; inMenu tells a drop-down from a tool bar.</summary>
    protected internal virtual ToolStripItem CreateToolItem(BarItemLink link, bool inMenu)
    {
      ToolStripItem item = inMenu ? (ToolStripItem)new ToolStripMenuItem() : new ToolStripButton();
      item.Click += delegate { PerformClick(link); };
      return item;
    }

    /// <summary>Copies the item's state onto the tool strip item of a link.</summary>
    protected internal virtual void UpdateToolItem(BarItemLink link, ToolStripItem item, bool inMenu)
    {
      item.Text = link.Caption;
      item.Enabled = Enabled;
      item.Available = link.Visible && Visibility != BarItemVisibility.Never && Visibility != BarItemVisibility.OnlyInCustomizing;
      item.ToolTipText = string.IsNullOrEmpty(Hint) ? link.Caption : Hint;
      item.Image = ResolveImage();
      item.Tag = link;
      if (!inMenu)
        item.DisplayStyle = PaintStyle == BarItemPaintStyle.Caption ? ToolStripItemDisplayStyle.Text
          : PaintStyle == BarItemPaintStyle.CaptionGlyph || item.Image == null ? ToolStripItemDisplayStyle.ImageAndText
          : ToolStripItemDisplayStyle.Image;
      ToolStripMenuItem menuItem = item as ToolStripMenuItem;
      if (menuItem != null && ItemShortcut.IsExist)
        menuItem.ShortcutKeyDisplayString = ItemShortcut.ToString();
      if (Alignment == BarItemLinkAlignment.Right)
        item.Alignment = ToolStripItemAlignment.Right;
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        foreach (BarItemLink link in links.ToArray())
          if (link.Links != null)
            link.Links.Remove(link);
        if (manager != null)
          manager.Items.Remove(this);
      }
      base.Dispose(disposing);
    }
  }
}
