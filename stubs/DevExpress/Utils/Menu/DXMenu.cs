// Stand-in for DevExpress.Utils.Menu: the menu model (items, check items, sub menus, popup menus) that DevExpress
// controls build their context menus from; a popup menu shows itself as a ContextMenuStrip.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace DevExpress.Utils.Menu
{
  public class DXMenuItemImageOptions
  {
    public Image Image { get; set; }

    public int ImageIndex { get; set; }

    public object Images { get; set; }
  }

  public class DXMenuItem
  {
    private readonly DXMenuItemImageOptions imageOptions = new DXMenuItemImageOptions();

    public event EventHandler Click;

    public DXMenuItem()
      : this(string.Empty)
    {
    }

    public DXMenuItem(string caption)
      : this(caption, null)
    {
    }

    public DXMenuItem(string caption, EventHandler click)
      : this(caption, click, null)
    {
    }

    public DXMenuItem(string caption, EventHandler click, Image image)
    {
      Caption = caption;
      Enabled = true;
      Visible = true;
      imageOptions.Image = image;
      imageOptions.ImageIndex = -1;
      if (click != null)
        Click += click;
    }

    public string Caption { get; set; }

    public bool Enabled { get; set; }

    public bool Visible { get; set; }

    public bool BeginGroup { get; set; }

    public object Tag { get; set; }

    public Shortcut Shortcut { get; set; }

    public DXMenuItemImageOptions ImageOptions
    {
      get { return imageOptions; }
    }

    public Image Image
    {
      get { return imageOptions.Image; }
      set { imageOptions.Image = value; }
    }

    public DXSubMenuItem Collection { get; internal set; }

    public virtual void GenerateClickEvent()
    {
      OnClick();
    }

    protected virtual void OnClick()
    {
      if (Click != null)
        Click(this, EventArgs.Empty);
    }

    internal virtual ToolStripItem CreateToolStripItem()
    {
      ToolStripMenuItem item = new ToolStripMenuItem(Caption, Image);
      item.Enabled = Enabled;
      item.ShortcutKeys = (Keys)Shortcut;
      item.Click += delegate { GenerateClickEvent(); };
      return item;
    }
  }

  public class DXMenuCheckItem : DXMenuItem
  {
    public event EventHandler CheckedChanged;

    public DXMenuCheckItem()
    {
    }

    public DXMenuCheckItem(string caption)
      : base(caption)
    {
    }

    public DXMenuCheckItem(string caption, bool check)
      : base(caption)
    {
      Checked = check;
    }

    private bool isChecked;

    public bool Checked
    {
      get { return isChecked; }
      set
      {
        if (isChecked == value)
          return;
        isChecked = value;
        if (CheckedChanged != null)
          CheckedChanged(this, EventArgs.Empty);
      }
    }

    protected override void OnClick()
    {
      Checked = !Checked;
      base.OnClick();
    }

    internal override ToolStripItem CreateToolStripItem()
    {
      ToolStripMenuItem item = (ToolStripMenuItem)base.CreateToolStripItem();
      item.Checked = Checked;
      return item;
    }
  }

  public class DXMenuItemCollection : List<DXMenuItem>
  {
    private readonly DXSubMenuItem owner;

    public DXMenuItemCollection(DXSubMenuItem owner)
    {
      this.owner = owner;
    }

    public new void Add(DXMenuItem item)
    {
      item.Collection = owner;
      base.Add(item);
    }

    public new void Insert(int index, DXMenuItem item)
    {
      item.Collection = owner;
      base.Insert(index, item);
    }
  }

  public class DXSubMenuItem : DXMenuItem
  {
    private readonly DXMenuItemCollection items;

    public event EventHandler BeforePopup;

    public DXSubMenuItem()
      : this(string.Empty)
    {
    }

    public DXSubMenuItem(string caption)
      : base(caption)
    {
      items = new DXMenuItemCollection(this);
    }

    public DXMenuItemCollection Items
    {
      get { return items; }
    }

    protected internal void RaiseBeforePopup()
    {
      if (BeforePopup != null)
        BeforePopup(this, EventArgs.Empty);
    }

    internal void FillItems(ToolStripItemCollection target)
    {
      RaiseBeforePopup();
      foreach (DXMenuItem item in items.Where(i => i.Visible))
      {
        if (item.BeginGroup && target.Count > 0)
          target.Add(new ToolStripSeparator());
        ToolStripItem toolItem = item.CreateToolStripItem();
        DXSubMenuItem sub = item as DXSubMenuItem;
        ToolStripMenuItem menuItem = toolItem as ToolStripMenuItem;
        if (sub != null && menuItem != null)
          sub.FillItems(menuItem.DropDownItems);
        target.Add(toolItem);
      }
    }
  }

  /// <summary>What a drop-down button opens below itself: a popup menu of the bars or a context menu.</summary>
  public interface IDXDropDownControl
  {
    /// <summary>Opens at a screen point.</summary>
    void ShowDropDown(Point screenPoint);

    void HideDropDown();

    bool IsOpened { get; }
  }

  /// <summary>A context menu; shown as a ContextMenuStrip at a point of a control.</summary>
  public class DXPopupMenu : DXSubMenuItem, IDXDropDownControl
  {
    public event EventHandler CloseUp;

    private ContextMenuStrip openStrip;

    void IDXDropDownControl.ShowDropDown(Point screenPoint)
    {
      ShowPopup(null, screenPoint);
    }

    void IDXDropDownControl.HideDropDown()
    {
      if (openStrip != null)
        openStrip.Close();
    }

    bool IDXDropDownControl.IsOpened
    {
      get { return openStrip != null && openStrip.Visible; }
    }

    public DXPopupMenu()
    {
    }

    public DXPopupMenu(EventHandler beforePopup)
    {
      if (beforePopup != null)
        BeforePopup += beforePopup;
    }

    public void ShowPopup(Control control, Point point)
    {
      ContextMenuStrip strip = new ContextMenuStrip();
      FillItems(strip.Items);
      openStrip = strip;
      strip.Closed += delegate
      {
        openStrip = null;
        if (CloseUp != null)
          CloseUp(this, EventArgs.Empty);
        strip.BeginInvoke(new MethodInvoker(strip.Dispose));
      };
      if (strip.Items.Count > 0 && control == null)
        strip.Show(point);
      else if (strip.Items.Count > 0)
        strip.Show(control, point);
    }
  }
}
