/*
 * Shared base for command bar entries, binding an ICommand to a DevExpress BarItem that subclasses
 * build in CreateBarItem when GetBarItem first finds none. Placement is tracked either by
 * persisted link info or by a live BarItemLink, and visibility and group separators go through
 * whichever of these is present. ApplyCommand copies enabled, visible, icon, caption and tooltip
 * from the command to the item, and does nothing until a command and a link exist. SetBarItem
 * names the item after the command and raises the Changed event registered through AddChanged.
 */
using System;
using DevExpress.XtraBars;
using Devart.Shell;

internal abstract class CommandBarItemBase : ICommandBarEntry
{
    protected CommandBarHost hostBar;
    protected CommandBarControlType controlType;
    protected ICommand itemCommand;
    /// <summary>
    /// Fixed at construction; the Position setter throws.
    /// </summary>
    private int positionIndex = -1;
    /// <summary>
    /// Stored even before the bar item exists, but applied to the item only if the item exists when
    /// the property is set.
    /// </summary>
    private IShortcutTableEntry shortcutEntry;
    private LinkPersistInfo linkPersist;
    private BarItemLink barLink;
    protected BarItem barItem;
    /// <summary>
    /// Set by subclasses while a click executes, so nested clicks are ignored.
    /// </summary>
    protected bool isClicking;
    /// <summary>
    /// Requested caption visibility; subclasses may instead report the item's paint style.
    /// </summary>
    protected bool showCaption;
    private EventHandler changed;

    public CommandBarItemBase(CommandBarHost host, CommandBarControlType type, ICommand command, int position)
    {
        hostBar = host;
        controlType = type;
        itemCommand = command;
        positionIndex = position;
    }

    internal virtual bool HasBarItem()
    {
        return barItem != null;
    }

    protected virtual void CreateBarItem()
    {
    }

    public virtual string Caption
    {
        get
        {
            return GetBarItem().Caption;
        }
        set
        {
            GetBarItem().Caption = value;
        }
    }

    public virtual bool CaptionVisible
    {
        get
        {
            return showCaption;
        }
        set
        {
            if (showCaption != value)
            {
                showCaption = value;
                // On toolbars a newly shown caption loses its '&' markers, e.g. '&Open' becomes
                // 'Open'; reading Caption creates the bar item if needed.
                if (showCaption && hostBar.Type == CommandBarType.ToolBar)
                {
                    Caption = Caption.Replace("&", "");
                }
            }
        }
    }

    public virtual ICommand Command
    {
        get
        {
            return itemCommand;
        }
    }

    public virtual bool Enabled
    {
        get
        {
            return GetBarItem().Enabled;
        }
        set
        {
            GetBarItem().Enabled = value;
        }
    }

    public virtual int Position
    {
        get
        {
            return positionIndex;
        }
        set
        {
            throw new InvalidOperationException("Position changing is not allowed.");
        }
    }

    public virtual IShortcutTableEntry Shortcut
    {
        get
        {
            return shortcutEntry;
        }
        set
        {
            shortcutEntry = value;
            if (barItem != null)
            {
                if (shortcutEntry != null)
                {
                    // Both key parts are cast to Windows Forms Keys to build a two-key
                    // BarShortcut; a null entry clears the item's shortcut.
                    barItem.ItemShortcut = new BarShortcut((System.Windows.Forms.Keys)shortcutEntry.FirstKey, (System.Windows.Forms.Keys)shortcutEntry.SecondKey);
                    return;
                }
                barItem.ItemShortcut = null;
            }
        }
    }

    public virtual string ToolTip
    {
        get
        {
            return GetBarItem().Hint;
        }
        set
        {
            GetBarItem().Hint = value;
        }
    }

    public virtual CommandBarControlType Type
    {
        get
        {
            return controlType;
        }
    }

    public virtual bool Visible
    {
        get
        {
            // Priority: live link, then the persisted info's own link, then the persisted flag;
            // with none of these the entry reports hidden.
            if (barLink != null)
            {
                return barLink.Visible;
            }
            if (linkPersist != null)
            {
                if (linkPersist.Link != null)
                {
                    return linkPersist.Link.Visible;
                }
                return linkPersist.Visible;
            }
            return false;
        }
        set
        {
            // Writes to every representation present, so the live link and the persisted info
            // agree.
            if (barLink != null)
            {
                barLink.Visible = value;
            }
            if (linkPersist != null)
            {
                linkPersist.Visible = value;
                if (linkPersist.Link != null)
                {
                    linkPersist.Link.Visible = value;
                }
            }
        }
    }

    public virtual ICommandBar ParentBar
    {
        get
        {
            return hostBar;
        }
    }

    public virtual bool HasLinks()
    {
        return GetLinkInfo() != null || GetItemLink() != null;
    }

    public LinkPersistInfo GetLinkInfo()
    {
        return linkPersist;
    }

    public void SetLinkInfo(LinkPersistInfo info)
    {
        linkPersist = info;
    }

    public BarItemLink GetItemLink()
    {
        return barLink;
    }

    public void SetItemLink(BarItemLink link)
    {
        barLink = link;
    }

    public BarItem GetBarItem()
    {
        // The base CreateBarItem builds nothing, so this can still return null when a subclass
        // does not assign an item.
        if (barItem == null)
        {
            CreateBarItem();
        }
        return barItem;
    }

    public void SetBarItem(BarItem item)
    {
        barItem = item;
        if (barItem != null && itemCommand != null)
        {
            // Item name is the command's Group and Name joined by a dot.
            barItem.Name = itemCommand.Group + "." + itemCommand.Name;
        }
        if (changed != null)
        {
            changed(this, EventArgs.Empty);
        }
    }

    public virtual void SetBeginGroup(bool beginGroup)
    {
        // Persisted link info takes precedence over the live link; with neither, nothing changes.
        if (GetLinkInfo() != null)
        {
            GetLinkInfo().BeginGroup = beginGroup;
            return;
        }
        if (GetItemLink() != null)
        {
            GetItemLink().BeginGroup = beginGroup;
        }
    }

    public virtual void SyncToCommand()
    {
    }

    public virtual void ApplyCommand(bool fullUpdate)
    {
        // Entries without a command, or not yet placed through a link, are left untouched.
        if (itemCommand == null || !HasLinks())
        {
            return;
        }
        // Enabled is set before Visible, so subclasses that map hiding onto disabling end up
        // disabled when either flag is false.
        Enabled = itemCommand.Enabled;
        Visible = itemCommand.Visible;
        if (fullUpdate)
        {
            if (GetBarItem() != null)
            {
                GetBarItem().Glyph = itemCommand.Icon;
            }
            string text = itemCommand.Text;
            // Same '&' stripping as CaptionVisible for toolbar captions that show text.
            if (showCaption && hostBar.Type == CommandBarType.ToolBar)
            {
                text = text.Replace("&", "");
            }
            Caption = text;
            ToolTip = itemCommand.ToolTip;
            return;
        }
        // A partial update changes text only for commands flagged DynamicText; an empty text or
        // tooltip keeps the current value.
        if ((itemCommand.Behaviour & CommandBehaviour.DynamicText) != 0)
        {
            if (!string.IsNullOrEmpty(itemCommand.Text))
            {
                Caption = itemCommand.Text;
            }
            if (!string.IsNullOrEmpty(itemCommand.ToolTip))
            {
                ToolTip = itemCommand.ToolTip;
            }
        }
    }

    public void AddChanged(EventHandler handler)
    {
        changed += handler;
    }

    public void RemoveChanged(EventHandler handler)
    {
        changed -= handler;
    }
}
