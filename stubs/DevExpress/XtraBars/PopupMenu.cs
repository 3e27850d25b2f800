// Stand-in for the DevExpress XtraBars PopupMenu: a context menu built from bar item links, shown as a ContextMenuStrip.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace DevExpress.XtraBars
{
  public class PopupMenu : PopupControl, ISupportInitialize
  {
    private readonly BarItemLinkCollection itemLinks;
    private readonly LinksInfo linksPersistInfo = new LinksInfo();
    private ContextMenuStrip menu;

    /// <summary>Raised whenever any popup menu is shown; the sender is the menu.</summary>
    public static event EventHandler MenuShow;

    public PopupMenu()
    {
      itemLinks = new BarItemLinkCollection(this);
      Popup += delegate(object sender, EventArgs e)
      {
        EventHandler handler = MenuShow;
        if (handler != null)
          handler(this, e);
      };
    }

    public PopupMenu(IContainer container) : this()
    {
      if (container != null)
        container.Add(this);
    }

    public PopupMenu(BarManager manager) : this()
    {
      Manager = manager;
    }

    public string MenuCaption { get; set; }

    public bool ShowCaption { get; set; }

    public BarItemLinkCollection ItemLinks
    {
      get
      {
        linksPersistInfo.CreateLinks(itemLinks);
        return itemLinks;
      }
    }

    public LinksInfo LinksPersistInfo
    {
      get { return linksPersistInfo; }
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

    public void ClearLinks()
    {
      ItemLinks.Clear();
    }

    protected override ToolStripDropDown DropDown
    {
      get { return menu; }
    }

    protected override void PrepareDropDown()
    {
      if (menu == null)
        menu = new ContextMenuStrip();
      menu.Items.Clear();
      bool first = true;
      foreach (BarItemLink link in ItemLinks)
      {
        link.Render(menu.Items, true, first);
        if (link.ToolItem.Available)
          first = false;
      }
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing && menu != null)
      {
        menu.Dispose();
        menu = null;
      }
      base.Dispose(disposing);
    }

    public void BeginInit()
    {
    }

    public void EndInit()
    {
    }
  }

  public class PopupControlContainer : PopupControl
  {
    private ToolStripDropDown dropDown;
    private ToolStripControlHost host;

    public PopupControlContainer()
    {
    }

    public PopupControlContainer(IContainer container) : base(container)
    {
    }

    public DevExpress.XtraEditors.Controls.BorderStyles BorderStyle { get; set; }

    public bool ShowCloseButton { get; set; }

    public bool ShowSizeGrip { get; set; }

    public bool CloseOnOuterMouseClick { get; set; } = true;

    /// <summary>How the container sizes itself to its controls when AutoSize is on.</summary>
    public new AutoSizeMode AutoSizeMode { get; set; } = AutoSizeMode.GrowOnly;

    protected override ToolStripDropDown DropDown
    {
      get { return dropDown; }
    }

    protected override void PrepareDropDown()
    {
      if (dropDown == null)
      {
        dropDown = new ToolStripDropDown();
        dropDown.AutoClose = CloseOnOuterMouseClick;
        ((Control)this).Visible = true;
        host = new ToolStripControlHost(this);
        host.Margin = Padding.Empty;
        host.Padding = Padding.Empty;
        dropDown.Padding = Padding.Empty;
        dropDown.Items.Add(host);
      }
      if (AutoSize)
      {
        Size preferred = Size.Empty;
        foreach (Control child in Controls)
        {
          Size childSize = child.AutoSize ? child.GetPreferredSize(Size.Empty) : child.Size;
          preferred = new Size(Math.Max(preferred.Width, child.Left + childSize.Width + child.Margin.Right + Padding.Right),
            Math.Max(preferred.Height, child.Top + childSize.Height + child.Margin.Bottom + Padding.Bottom));
        }
        Size = AutoSizeMode == AutoSizeMode.GrowAndShrink ? preferred
          : new Size(Math.Max(Width, preferred.Width), Math.Max(Height, preferred.Height));
      }
      host.Size = Size;
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing && dropDown != null)
      {
        dropDown.Dispose();
        dropDown = null;
      }
      base.Dispose(disposing);
    }
  }
}
