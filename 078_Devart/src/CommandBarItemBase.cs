/*
 * Base for command-bar items that tie a command to a DevExpress bar item and its link. The native
 * BarItem is built on the first read of the BarItem property through CreateBarItem, which
 * subclasses implement and finish by calling SetBarItem; the base version creates nothing.
 * Visibility and group breaks go to a LinkPersistInfo or a BarItemLink, whichever is set, and
 * UpdateState copies the command's state onto the item once one of them exists.
 */
using System;
using System.Windows.Forms;
using Devart.Shell;
using DevExpress.XtraBars;

internal abstract class CommandBarItemBase : CommandBarElementBase
{
  protected CommandBarContainer parentBar;
  protected CommandBarControlType controlType;
  protected ICommand command;
  protected int position = -1;
  protected IShortcutTableEntry shortcutEntry;
  protected LinkPersistInfo linkPersistInfo;
  protected BarItemLink barItemLink;
  protected BarItem barItem;
  protected bool isClicking;
  protected bool captionVisible;

  public event EventHandler BarItemCreated;

  public CommandBarItemBase(CommandBarContainer bar, CommandBarControlType controlType, ICommand command, int position)
  {
    this.parentBar = bar;
    this.controlType = controlType;
    this.command = command;
    this.position = position;
  }

  internal virtual bool Created
  {
    get { return this.barItem != null; }
  }

  /// <summary>
  /// Overrides must call SetBarItem; otherwise BarItem returns null and members such as Caption or
  /// Enabled throw.
  /// </summary>
  protected virtual void CreateBarItem()
  {
  }

  public virtual string Caption
  {
    get { return BarItem.Caption; }
    set { BarItem.Caption = value; }
  }

  public virtual bool CaptionVisible
  {
    get { return this.captionVisible; }
    set 
    {
      // This acts only on a change; turning the caption on in a menu bar strips every ampersand
      // from the current caption.
      if (this.captionVisible != value)
      {
        this.captionVisible = value;
        if ((this.captionVisible) && (this.parentBar.Type == CommandBarType.Menu))
          Caption = Caption.Replace("&", "");
      }
    }
  }

  public virtual ICommand Command
  {
    get { return this.command; }
  }

  public virtual bool Enabled
  {
    get { return BarItem.Enabled; }
    set { BarItem.Enabled = value; }
  }

  public virtual int Position
  {
    get { return position; }
    set { throw new InvalidOperationException("Position changing is not allowed."); }
  }

  public virtual IShortcutTableEntry Shortcut
  {
    get { return this.shortcutEntry; }
    set 
    {
      this.shortcutEntry = value;
      // Before the native item exists the entry is only stored, and SetBarItem does not apply it
      // later.
      if (barItem != null)
        barItem.ItemShortcut = (this.shortcutEntry == null) ? null : new BarShortcut((Keys)this.shortcutEntry.FirstKey, (Keys)this.shortcutEntry.SecondKey);
    }
  }

  public virtual string ToolTip
  {
    get { return BarItem.Hint; }
    set { BarItem.Hint = value; }
  }

  public virtual CommandBarControlType Type
  {
    get { return controlType; }
  }

  public virtual bool Visible
  {
    get
    {
      // Lookup order is the direct link, then the persisted link's live link, then the persisted
      // flag; with neither link set the item reports itself hidden.
      if (barItemLink != null)
        return barItemLink.Visible;
      if (linkPersistInfo != null)
      {
        if (linkPersistInfo.Link != null)
          return linkPersistInfo.Link.Visible;
        return linkPersistInfo.Visible;
      }
      return false;
    }
    set
    {
      if (barItemLink != null)
        barItemLink.Visible = value;
      if (linkPersistInfo != null)
      {
        linkPersistInfo.Visible = value;
        if (linkPersistInfo.Link != null)
          linkPersistInfo.Link.Visible = value;
      }
    }
  }

  public virtual ICommandBar ParentBar
  {
    get { return this.parentBar; }
  }

  public virtual bool IsCreated
  {
    get { return LinkPersistInfo != null || BarItemLink != null; }
  }

  public LinkPersistInfo LinkPersistInfo
  {
    get { return this.linkPersistInfo; }
    set { this.linkPersistInfo = value; }
  }

  public BarItemLink BarItemLink
  {
    get { return this.barItemLink; }
    set { this.barItemLink = value; }
  }

  public BarItem BarItem
  {
    get
    {
      // Reading this property may create and register the native item as a side effect.
      if (this.barItem == null)
        CreateBarItem();
      return this.barItem;
    }
  }

  public void SetBarItem(BarItem item)
  {
    this.barItem = item;
    // The native name is the command's Group and Name joined by a dot, so group "Edit" and name
    // "Copy" give "Edit.Copy".
    if ((this.barItem != null) && (this.command != null))
      this.barItem.Name = this.command.Group + "." + this.command.Name;
    if (BarItemCreated != null)
      BarItemCreated(this, EventArgs.Empty);
  }

  public virtual void SetBeginGroup(bool value)
  {
    if (this.LinkPersistInfo != null)
      this.LinkPersistInfo.BeginGroup = value;
    else if (this.BarItemLink != null)
      this.BarItemLink.BeginGroup = value;
  }

  public virtual void PrepareForUpdate()
  {
  }

  public virtual void UpdateState(bool byDefault)
  {
    // With no command, or before either link is set, there is nothing to update.
    if ((this.command == null) || (!IsCreated))
      return;
    Enabled = command.Enabled;
    Visible = command.Visible;
    // A default update copies the glyph, caption and tooltip unconditionally. Later updates change
    // only enablement and visibility, unless bit value 8 of Behaviour is set; even then they copy
    // only non-empty text and tooltip.
    if (byDefault)
    {
      if (BarItem != null)
        BarItem.Glyph = command.Image;
      string s = command.Text;
      if ((this.captionVisible) && (this.parentBar.Type == CommandBarType.Menu))
        s = s.Replace("&", "");
      Caption = s;
      ToolTip = command.ToolTip;
      return;
    }
    if (((int)command.Behaviour & 8) != 0)
    {
      if (!string.IsNullOrEmpty(command.Text))
        Caption = ((this.captionVisible) && (this.parentBar.Type == CommandBarType.Menu)) ? command.Text.Replace("&", "") : command.Text;
      if (!string.IsNullOrEmpty(command.ToolTip))
        ToolTip = command.ToolTip;
    }
  }
}
