/*
 * Wraps a DevExpress BarItem so a shell command can drive it: caption, hint, enabled state and
 * image index go to the item, while visibility and group breaks go to the attached Link or
 * LinkInfo. The item is created lazily on first read through CreateBarItem, which subclasses
 * override to assign BarItem; that assignment names the item after the command and raises
 * BarItemChanged. UpdateFromCommand copies command state onto the item once a command is set and a
 * link is attached. Ampersands are stripped from captions only when StripMnemonics is on and the
 * owner's bar type equals SystemMenuBarType.
 */
using System;

using DevExpress.XtraBars;

using Devart.Shell;

namespace im
{
    internal abstract class BarItemWrapperAbstract : mN, M0
    {
        /// <summary>
        /// Owner bar type compared in StripMnemonics and UpdateFromCommand to decide whether
        /// ampersands are removed from captions.
        /// </summary>
        private const Devart.Shell.CommandBarType SystemMenuBarType = (Devart.Shell.CommandBarType)3;

        /// <summary>
        /// Bit in the command's Behaviour value that lets a partial update refresh caption and
        /// tooltip.
        /// </summary>
        private const int CaptionBehaviourFlag = 8;

        /// <summary>
        /// Bit in Behaviour that lets a partial update refresh the image index.
        /// </summary>
        private const int ImageIndexBehaviourFlag = 32;

        /// <summary>
        /// Backing field for BarItem; code that must not trigger lazy creation, such as HasBarItem
        /// and the Shortcut setter, reads this field directly.
        /// </summary>
        protected DevExpress.XtraBars.BarItem barItem;

        /// <summary>
        /// Stored even when no item exists yet; the setter pushes it onto the item only if the item
        /// already exists at that moment.
        /// </summary>
        private Devart.Shell.IShortcutTableEntry shortcut;

        protected bool isUpdating;

        protected bool stripMnemonics;

        private Devart.Shell.ICommand command;

        private Devart.Shell.CommandBarControlType type;

        private qmq owner;

        private DevExpress.XtraBars.LinkPersistInfo linkInfo;

        private DevExpress.XtraBars.BarItemLink link;

        private readonly int position = -1;

        public event System.EventHandler BarItemChanged;

        public BarItemWrapperAbstract(m2 owner, Devart.Shell.CommandBarControlType type, Devart.Shell.ICommand command, int position)
        {
            Owner = (qmq)(object)owner;
            Type = type;
            Command = command;
            this.position = position;
        }

        internal virtual bool HasBarItem
        {
            get
            {
                return barItem != null;
            }
        }

        /// <summary>
        /// Reading or writing Caption, Enabled or ToolTip goes through BarItem and so creates the
        /// item on first use.
        /// </summary>
        public virtual string Caption
        {
            get
            {
                return BarItem.Caption;
            }

            set
            {
                BarItem.Caption = value;
            }
        }

        public virtual bool StripMnemonics
        {
            get
            {
                return stripMnemonics;
            }

            set
            {
                // Only a change to true strips ampersands from the current caption, e.g. "&Open"
                // becomes "Open"; switching back to false leaves the caption as it is.
                if (stripMnemonics != value)
                {
                    stripMnemonics = value;
                    if (stripMnemonics && Owner.Type == SystemMenuBarType)
                    {
                        Caption = Caption.Replace("&", "");
                    }
                }
            }
        }

        public virtual Devart.Shell.ICommand Command
        {
            get
            {
                return command;
            }

            protected set
            {
                command = value;
            }
        }

        public virtual bool Enabled
        {
            get
            {
                return BarItem.Enabled;
            }

            set
            {
                BarItem.Enabled = value;
            }
        }

        public virtual int Position
        {
            get
            {
                return position;
            }

            set
            {
                throw new System.InvalidOperationException("Position changing is not allowed.");
            }
        }

        public virtual Devart.Shell.IShortcutTableEntry Shortcut
        {
            get
            {
                return shortcut;
            }

            set
            {
                shortcut = value;
                // Uses the field rather than BarItem so setting a shortcut never creates the item.
                if (barItem != null)
                {
                    if (shortcut != null)
                    {
                        // The two shortcut keys are cast straight to Windows Forms Keys values to
                        // build a two-key BarShortcut.
                        barItem.ItemShortcut = new DevExpress.XtraBars.BarShortcut((System.Windows.Forms.Keys)shortcut.FirstKey, (System.Windows.Forms.Keys)shortcut.SecondKey);
                    }
                    else
                    {
                        barItem.ItemShortcut = null;
                    }
                }
            }
        }

        public virtual string ToolTip
        {
            get
            {
                return BarItem.Hint;
            }

            set
            {
                BarItem.Hint = value;
            }
        }

        public virtual Devart.Shell.CommandBarControlType Type
        {
            get
            {
                return type;
            }

            private set
            {
                type = value;
            }
        }

        public virtual bool Visible
        {
            get
            {
                // Visibility prefers a Link that has an item, then the link held by LinkInfo, then
                // LinkInfo's own flag; with neither attached it reports false.
                if (Link != null && Link.Item != null)
                {
                    return Link.Visible;
                }

                if (LinkInfo != null)
                {
                    if (LinkInfo.Link != null)
                    {
                        return LinkInfo.Link.Visible;
                    }

                    return LinkInfo.Visible;
                }

                return false;
            }

            set
            {
                // Writes to every attached object rather than picking one, so Link, LinkInfo and
                // LinkInfo.Link stay in agreement.
                if (Link != null && Link.Item != null)
                {
                    Link.Visible = value;
                }

                if (LinkInfo != null)
                {
                    LinkInfo.Visible = value;
                    if (LinkInfo.Link != null)
                    {
                        LinkInfo.Link.Visible = value;
                    }
                }
            }
        }

        public virtual qmq Owner
        {
            get
            {
                return owner;
            }

            private set
            {
                owner = value;
            }
        }

        public virtual bool CanUpdate
        {
            get
            {
                return true;
            }
        }

        public virtual bool IsLinked
        {
            get
            {
                return LinkInfo != null || Link != null;
            }
        }

        public DevExpress.XtraBars.LinkPersistInfo LinkInfo
        {
            get
            {
                return linkInfo;
            }

            set
            {
                linkInfo = value;
            }
        }

        public DevExpress.XtraBars.BarItemLink Link
        {
            get
            {
                return link;
            }

            set
            {
                link = value;
            }
        }

        public DevExpress.XtraBars.BarItem BarItem
        {
            get
            {
                // Lazy creation: the base CreateBarItem does nothing, so BarItem stays null unless
                // a subclass assigns it there.
                if (barItem == null)
                {
                    CreateBarItem();
                }

                return barItem;
            }

            set
            {
                barItem = value;
                if (barItem != null && Command != null)
                {
                    // Names the item from the command, e.g. group "File" and name "Save" give
                    // "File.Save"; without a command the name is left as it is.
                    barItem.Name = Command.Group + "." + Command.Name;
                }

                if (BarItemChanged != null)
                {
                    BarItemChanged(this, System.EventArgs.Empty);
                }
            }
        }

        protected virtual void CreateBarItem()
        {
        }

        /// <summary>
        /// LinkInfo wins when both are attached; Link is used only when LinkInfo is null, and with
        /// neither the call does nothing.
        /// </summary>
        public virtual void SetBeginGroup(bool beginGroup)
        {
            if (LinkInfo != null)
            {
                LinkInfo.BeginGroup = beginGroup;
            }
            else
            {
                if (Link != null)
                {
                    Link.BeginGroup = beginGroup;
                }
            }
        }

        public virtual void Refresh()
        {
        }

        public virtual void UpdateFromCommand(bool full)
        {
            if (Command == null || !IsLinked)
            {
                return;
            }

            // Command is cast to nmQ to read ImageIndex and Behaviour; a command of another type
            // throws InvalidCastException here.
            nmQ commandInfo = (nmQ)(object)Command;
            Enabled = Command.Enabled;
            Visible = Command.Visible;
            // A full update overwrites image, caption and tooltip unconditionally, even with empty
            // text; Enabled and Visible above are copied on every update.
            if (full)
            {
                if (BarItem != null)
                {
                    BarItem.ImageIndex = commandInfo.ImageIndex;
                }

                string text = Command.Text;
                if (stripMnemonics && Owner.Type == SystemMenuBarType)
                {
                    text = text.Replace("&", "");
                }

                Caption = text;
                ToolTip = Command.ToolTip;
                return;
            }

            // On a partial update an empty text or tooltip is skipped so the current caption is
            // not blanked; mnemonics are stripped as in a full update.
            if (((int)commandInfo.Behaviour & CaptionBehaviourFlag) != 0)
            {
                if (!string.IsNullOrEmpty(Command.Text))
                {
                    Caption = stripMnemonics && Owner.Type == SystemMenuBarType ? Command.Text.Replace("&", "") : Command.Text;
                }

                if (!string.IsNullOrEmpty(Command.ToolTip))
                {
                    ToolTip = Command.ToolTip;
                }
            }

            // Example: a Behaviour of 40 has both bits 8 and 32 set, so caption, tooltip and image
            // are all refreshed.
            if (((int)commandInfo.Behaviour & ImageIndexBehaviourFlag) != 0)
            {
                if (BarItem != null)
                {
                    BarItem.ImageIndex = ((nmQ)(object)Command).ImageIndex;
                }
            }
        }
    }
}
