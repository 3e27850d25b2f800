// Stand-in for the DevExpress XtraBars BarButtonItem: a push, check or drop-down button on bars and menus.
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace DevExpress.XtraBars
{
  public class BarButtonItem : BarItem
  {
    private bool down;
    private BarButtonStyle buttonStyle;

    public event EventHandler DownChanged;

    public BarButtonItem()
    {
      DropDownEnabled = true;
    }

    public BarButtonItem(BarManager manager, string caption) : base(manager, caption)
    {
      DropDownEnabled = true;
    }

    public BarButtonItem(BarManager manager, string caption, int imageIndex) : this(manager, caption)
    {
      ImageIndex = imageIndex;
    }

    public BarButtonItem(BarManager manager, string caption, int imageIndex, BarShortcut shortcut) : this(manager, caption, imageIndex)
    {
      ItemShortcut = shortcut;
    }

    /// <summary>Raised before the drop-down control opens.</summary>
    public event EventHandler BeforePopup;

    public BarButtonStyle ButtonStyle
    {
      get { return buttonStyle; }
      set
      {
        buttonStyle = value;
        UpdateLinks();
      }
    }

    public int GroupIndex { get; set; }

    public bool AllowAllUp { get; set; }

    /// <summary>Whether the button may show pressed: a check button always, a drop-down button while its popup is open when this says so.</summary>
    public virtual bool CanDown
    {
      get { return ButtonStyle == BarButtonStyle.Check || ButtonStyle == BarButtonStyle.CheckDropDown; }
    }

    public bool ActAsDropDown { get; set; }

    public bool DropDownEnabled { get; set; }

    /// <summary>The popup (a PopupMenu or PopupControlContainer) a drop-down button opens.</summary>
    public PopupControl DropDownControl { get; set; }

    public bool Down
    {
      get { return down; }
      set
      {
        if (down == value)
          return;
        down = value;
        if (down && GroupIndex != 0 && Manager != null)
          foreach (BarItem other in Manager.Items)
          {
            BarButtonItem button = other as BarButtonItem;
            if (button != null && button != this && button.GroupIndex == GroupIndex)
              button.Down = false;
          }
        UpdateLinks();
        if (DownChanged != null)
          DownChanged(this, EventArgs.Empty);
      }
    }

    public override void PerformClick(BarItemLink link)
    {
      if (!Enabled)
        return;
      if ((ButtonStyle == BarButtonStyle.Check || ButtonStyle == BarButtonStyle.CheckDropDown) && CanDown)
      {
        if (!Down)
          Down = true;
        else if (GroupIndex == 0 || AllowAllUp)
          Down = false;
      }
      if (ActAsDropDown && DropDownControl != null && link != null)
      {
        ShowDropDown(link);
        return;
      }
      base.PerformClick(link);
    }

    internal void ShowDropDown(BarItemLink link)
    {
      if (DropDownControl == null || !DropDownEnabled)
        return;
      if (BeforePopup != null)
        BeforePopup(this, EventArgs.Empty);
      System.Drawing.Rectangle bounds = link == null ? System.Drawing.Rectangle.Empty : link.ScreenBounds;
      bool showDown = CanDown && !Down;
      if (showDown)
      {
        Down = true;
        EventHandler closeUp = null;
        closeUp = delegate
        {
          DropDownControl.CloseUp -= closeUp;
          Down = false;
        };
        DropDownControl.CloseUp += closeUp;
      }
      DropDownControl.ShowPopup(Manager, new System.Drawing.Point(bounds.Left, bounds.Bottom));
    }

    internal override BarItemLink CreateLink(BarItemLinkCollection links)
    {
      return new BarButtonItemLink(links, this);
    }

    protected internal override ToolStripItem CreateToolItem(BarItemLink link, bool inMenu)
    {
      if (ButtonStyle == BarButtonStyle.DropDown && !inMenu && DropDownControl != null)
      {
        ToolStripSplitButton split = new ToolStripSplitButton();
        split.ButtonClick += delegate { PerformClick(link); };
        split.DropDownOpening += delegate { split.HideDropDown(); ShowDropDown(link); };
        split.DropDownItems.Add(new ToolStripSeparator());
        return split;
      }
      return base.CreateToolItem(link, inMenu);
    }

    protected internal override void UpdateToolItem(BarItemLink link, ToolStripItem item, bool inMenu)
    {
      base.UpdateToolItem(link, item, inMenu);
      ToolStripButton button = item as ToolStripButton;
      if (button != null)
        button.Checked = Down;
      ToolStripMenuItem menuItem = item as ToolStripMenuItem;
      if (menuItem != null)
        menuItem.Checked = Down;
    }
  }

  public class BarLargeButtonItem : BarButtonItem
  {
  }

  public class BarCheckItem : BarItem
  {
    private bool isChecked;

    public event ItemClickEventHandler CheckedChanged;

    public BarCheckItem()
    {
    }

    public BarCheckItem(BarManager manager) : this(manager, false)
    {
    }

    public BarCheckItem(BarManager manager, bool isChecked) : base(manager, string.Empty)
    {
      this.isChecked = isChecked;
    }

    public BarButtonStyle ButtonStyle { get; set; }

    public int GroupIndex { get; set; }

    public bool AllowAllUp { get; set; }

    /// <summary>The font the item is drawn with: its appearance's font, else the menu font.</summary>
    public System.Drawing.Font Font
    {
      get { return Appearance.Font ?? SystemInformation.MenuFont; }
    }

    public bool Checked
    {
      get { return isChecked; }
      set
      {
        if (isChecked == value)
          return;
        isChecked = value;
        if (isChecked && GroupIndex != 0 && Manager != null)
          foreach (BarItem other in Manager.Items)
          {
            BarCheckItem check = other as BarCheckItem;
            if (check != null && check != this && check.GroupIndex == GroupIndex)
              check.Checked = false;
          }
        UpdateLinks();
        if (CheckedChanged != null)
          CheckedChanged(this, new ItemClickEventArgs(this, Links.Count > 0 ? Links[0] : null));
      }
    }

    public bool Down
    {
      get { return Checked; }
      set { Checked = value; }
    }

    public override void PerformClick(BarItemLink link)
    {
      if (!Enabled)
        return;
      if (!Checked)
        Checked = true;
      else if (GroupIndex == 0 || AllowAllUp)
        Checked = false;
      base.PerformClick(link);
    }

    protected internal override void UpdateToolItem(BarItemLink link, ToolStripItem item, bool inMenu)
    {
      base.UpdateToolItem(link, item, inMenu);
      ToolStripButton button = item as ToolStripButton;
      if (button != null)
        button.Checked = Checked;
      ToolStripMenuItem menuItem = item as ToolStripMenuItem;
      if (menuItem != null)
        menuItem.Checked = Checked;
    }
  }

  public class BarStaticItem : BarItem
  {
    public BarStaticItem()
    {
      AutoSize = BarStaticItemSize.Content;
    }

    public BarStaticItemSize AutoSize { get; set; }

    public BarItemBorderStyle BorderStyle { get; set; }

    internal override BarItemLink CreateLink(BarItemLinkCollection links)
    {
      return new BarStaticItemLink(links, this);
    }

    public int Width { get; set; }

    public int LeftIndent { get; set; }

    public int RightIndent { get; set; }

    public DevExpress.XtraEditors.Controls.BorderStyles Border { get; set; }

    public System.Drawing.StringAlignment TextAlignment { get; set; }

    protected internal override ToolStripItem CreateToolItem(BarItemLink link, bool inMenu)
    {
      ToolStripLabel label = inMenu ? null : new ToolStripStatusLabel();
      if (label == null)
        return base.CreateToolItem(link, inMenu);
      label.Click += delegate { PerformClick(link); };
      return label;
    }

    protected internal override void UpdateToolItem(BarItemLink link, ToolStripItem item, bool inMenu)
    {
      base.UpdateToolItem(link, item, inMenu);
      ToolStripStatusLabel label = item as ToolStripStatusLabel;
      if (label == null)
        return;
      label.DisplayStyle = item.Image == null ? ToolStripItemDisplayStyle.Text : ToolStripItemDisplayStyle.ImageAndText;
      label.Spring = AutoSize == BarStaticItemSize.Spring;
      label.AutoSize = AutoSize != BarStaticItemSize.None;
      if (AutoSize == BarStaticItemSize.None && Width > 0)
        label.Width = Width;
      label.TextAlign = TextAlignment == System.Drawing.StringAlignment.Far ? System.Drawing.ContentAlignment.MiddleRight
        : TextAlignment == System.Drawing.StringAlignment.Center ? System.Drawing.ContentAlignment.MiddleCenter : System.Drawing.ContentAlignment.MiddleLeft;
      label.BorderSides = Border == DevExpress.XtraEditors.Controls.BorderStyles.NoBorder ? ToolStripStatusLabelBorderSides.None : label.BorderSides;
    }
  }

  public enum BarStaticItemSize
  {
    None,
    Content,
    Spring
  }
}
