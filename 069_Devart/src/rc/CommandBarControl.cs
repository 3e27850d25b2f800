/*
 * Base for command bar entries that pair an ICommand with a DevExpress BarItem and with the link
 * that places the item in a bar. The item is created lazily: GetItem calls the virtual CreateItem,
 * and subclasses hand the new item to SetItem, which names it after the command and raises
 * ItemCreated. Caption, Enabled and ToolTip go through GetItem, so reading them creates the item.
 * Placement uses a LinkPersistInfo or a BarItemLink, and begin-group and visibility are written to
 * whichever exists. UpdateState pulls the command's state onto the item, either fully or only the
 * parts selected by the command's Behaviour flags.
 */
namespace rc
{
    using Devart.Shell;
    using DevExpress.XtraBars;
    using System;
    using System.Windows.Forms;

    internal abstract class CommandBarControl : YU, a8
    {
        /// <summary>
        /// Fixed at construction; the Position setter throws. Collections order their controls by
        /// this value.
        /// </summary>
        private readonly int position = -1;
        protected BarItem barItem;
        private IShortcutTableEntry shortcut;
        /// <summary>
        /// Set by subclass click handlers while an invocation is running, so nested clicks are
        /// ignored.
        /// </summary>
        protected bool invoking;
        /// <summary>
        /// Requested caption visibility; subclasses map it onto the item's paint style.
        /// </summary>
        protected bool showText;
        private ICommand command;
        private CommandBarControlType type;
        /// <summary>
        /// Bar hosting this control, set once by the constructor. The cast from nH throws
        /// InvalidCastException if the argument is not a PopupCommandBarBase.
        /// </summary>
        private PopupCommandBarBase parent;
        private LinkPersistInfo linkInfo;
        private BarItemLink link;

        /// <summary>
        /// Raised by every SetItem call, whether or not the stored item is null.
        /// </summary>
        public event EventHandler ItemCreated;

        public CommandBarControl(nH parent, CommandBarControlType type, ICommand command, int position)
        {
            this.SetParent((PopupCommandBarBase) parent);
            this.Type = type;
            this.Command = command;
            this.position = position;
        }

        /// <summary>
        /// A LinkPersistInfo takes precedence over a BarItemLink. With neither, the call does
        /// nothing.
        /// </summary>
        public virtual void SetBeginGroup(bool beginGroup)
        {
            if (this.GetLinkInfo() != null)
            {
                this.GetLinkInfo().BeginGroup = beginGroup;
            }
            else if (this.GetLink() != null)
            {
                this.GetLink().BeginGroup = beginGroup;
            }
        }

        public virtual bool IsLinked()
        {
            return ((this.GetLinkInfo() != null) || (this.GetLink() != null));
        }

        public virtual PopupCommandBarBase GetParent()
        {
            return this.parent;
        }

        public virtual bool GetShowText()
        {
            return this.showText;
        }

        /// <summary>
        /// Acts only on a change. Turning text on in a Shortcut bar removes "&amp;" mnemonic
        /// markers, so "&amp;Open" becomes "Open"; turning text off does not restore them.
        /// </summary>
        public virtual void SetShowText(bool value)
        {
            if (this.showText != value)
            {
                this.showText = value;
                if (this.showText && (this.GetParent().Type == CommandBarType.Shortcut))
                {
                    this.Caption = this.Caption.Replace("&", "");
                }
            }
        }

        public BarItemLink GetLink() => 
            this.link;

        public void SetLink(BarItemLink link)
        {
            this.link = link;
        }

        /// <summary>
        /// The first call runs CreateItem. The base CreateItem stores nothing, so for subclasses
        /// that do not override it this returns null and retries on every call.
        /// </summary>
        public BarItem GetItem()
        {
            if (this.barItem == null)
            {
                this.CreateItem();
            }
            return this.barItem;
        }

        public void SetItem(BarItem item)
        {
            this.barItem = item;
            // The item is named "Group.Name", so group "Edit" and name "Copy" give "Edit.Copy".
            // Controls without a command keep their item's name.
            if ((this.barItem != null) && (this.Command != null))
            {
                this.barItem.Name = this.Command.Group + "." + this.Command.Name;
            }
            if (this.ItemCreated != null)
            {
                this.ItemCreated(this, EventArgs.Empty);
            }
        }

        public LinkPersistInfo GetLinkInfo() => 
            this.linkInfo;

        public void SetLinkInfo(LinkPersistInfo linkInfo)
        {
            this.linkInfo = linkInfo;
        }

        private void SetParent(PopupCommandBarBase parent)
        {
            this.parent = parent;
        }

        internal virtual bool IsItemCreated() => 
            (this.barItem != null);

        public virtual void UpdateState(bool full)
        {
            // Only controls with a command that are placed in a bar are refreshed; others keep
            // their current state. The cast requires the command to implement ICommandDisplayInfo.
            if ((this.Command != null) && this.IsLinked())
            {
                ICommandDisplayInfo info = (ICommandDisplayInfo) this.Command;
                // These go through the virtual properties, so subclass overrides such as the
                // toolbar Visible rule apply.
                this.Enabled = this.Command.Enabled;
                this.Visible = this.Command.Visible;
                if (full)
                {
                    if (this.GetItem() != null)
                    {
                        this.GetItem().ImageIndex = info.ImageIndex;
                    }
                    string text = this.Command.Text;
                    // Shortcut bars that show text drop "&" here as well, matching SetShowText.
                    if (this.showText && (this.GetParent().Type == CommandBarType.Shortcut))
                    {
                        text = text.Replace("&", "");
                    }
                    this.Caption = text;
                    this.ToolTip = this.Command.ToolTip;
                }
                else
                {
                    // A partial update refreshes only what the Behaviour flags select. UqR
                    // refreshes text and tooltip, and only non-empty values overwrite the current
                    // ones. xq7 refreshes the image index. Ampersands are not stripped on this
                    // path.
                    if ((info.Behaviour & CommandUpdateParts.UqR) != 0)
                    {
                        if (!string.IsNullOrEmpty(this.Command.Text))
                        {
                            this.Caption = this.Command.Text;
                        }
                        if (!string.IsNullOrEmpty(this.Command.ToolTip))
                        {
                            this.ToolTip = this.Command.ToolTip;
                        }
                    }
                    if (((info.Behaviour & CommandUpdateParts.xq7) != 0) && (this.GetItem() != null))
                    {
                        this.GetItem().ImageIndex = ((ICommandDisplayInfo) this.Command).ImageIndex;
                    }
                }
            }
        }

        /// <summary>
        /// Hook for subclasses; the base does nothing.
        /// </summary>
        public virtual void Detach()
        {
        }

        /// <summary>
        /// Default creates nothing, leaving barItem null.
        /// </summary>
        protected virtual void CreateItem()
        {
        }

        public virtual ICommand Command
        {
            get => 
                this.command;
            protected set
            {
                this.command = value;
            }
        }

        public virtual string Caption
        {
            get => 
                this.GetItem().Caption;
            set
            {
                this.GetItem().Caption = value;
            }
        }

        public virtual bool CanUpdate =>
            true;

        public virtual bool Enabled
        {
            get => 
                this.GetItem().Enabled;
            set
            {
                this.GetItem().Enabled = value;
            }
        }

        public virtual int Position
        {
            get => 
                this.position;
            set
            {
                throw new InvalidOperationException("Position changing is not allowed.");
            }
        }

        public virtual IShortcutTableEntry Shortcut
        {
            get => 
                this.shortcut;
            // The shortcut is always stored but reaches the item only if the item already exists.
            // FirstKey and SecondKey are cast to Keys to form a two-key BarShortcut.
            set
            {
                this.shortcut = value;
                if (this.barItem != null)
                {
                    if (this.shortcut != null)
                    {
                        this.barItem.ItemShortcut = new BarShortcut((Keys) this.shortcut.FirstKey, (Keys) this.shortcut.SecondKey);
                    }
                    else
                    {
                        this.barItem.ItemShortcut = null;
                    }
                }
            }
        }

        public virtual string ToolTip
        {
            get => 
                this.GetItem().Hint;
            set
            {
                this.GetItem().Hint = value;
            }
        }

        public virtual CommandBarControlType Type
        {
            get => 
                this.type;
            private set
            {
                this.type = value;
            }
        }

        public virtual bool Visible
        {
            // A link bound to an item wins. With no link info the control reports hidden;
            // otherwise it reports the realized link's visibility, or the stored flag when there
            // is no link yet.
            get
            {
                if ((this.GetLink() != null) && (this.GetLink().Item != null))
                {
                    return this.GetLink().Visible;
                }
                if (this.GetLinkInfo() == null)
                {
                    return false;
                }
                return ((this.GetLinkInfo().Link != null) ? this.GetLinkInfo().Link.Visible : this.GetLinkInfo().Visible);
            }
            set
            {
                // The value is written to every target that exists: the bound link, the persisted
                // info and the info's realized link.
                if ((this.GetLink() != null) && (this.GetLink().Item != null))
                {
                    this.GetLink().Visible = value;
                }
                if (this.GetLinkInfo() != null)
                {
                    this.GetLinkInfo().Visible = value;
                    if (this.GetLinkInfo().Link != null)
                    {
                        this.GetLinkInfo().Link.Visible = value;
                    }
                }
            }
        }
    }
}
