/*
 * Models the commands behind the toolbar controls. CommandInfo2 keeps a command's name, caption,
 * tooltip, icon and its visible, enabled and checked state. Its CommandBehaviour flags set the
 * starting state and decide whether Text and ToolTip may change later, and it records the controls
 * bound to it. ListCommand adds a list of ListCommandItem entries, a selected index, a FillItems
 * flag and a highlighted entry that must match an item's text. The icon is built lazily from a
 * stored stream or from the shared image service and released in Dispose.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

namespace Devart.Shell.Vs
{
    internal class CommandInfo2 : ICommand, IDisposable
    {
        private bool visible;  
        private bool enabled;
        private bool checked_;      

        private string name;
        private string category;
        private string caption;
        private string group;

        private CommandBehaviour behaviour;
        private string captionName;
        private string toolTip;
        private string originalToolTip;

        private int icon_id = -1;
        private List<ICommandBarControl> controls = new List<ICommandBarControl>(); 

        public CommandInfo2(string name, string group, string category, string caption, string toolTip, int icon, CommandBehaviour behaviour)
        {
            this.name = name;
            this.group = group;
            this.category = category;
            this.caption = caption;
            this.toolTip = toolTip;
            this.icon_id = icon;
            // Visible and enabled start true unless the AlwaysInvisible or AlwaysDisable flag is
            // set, and CheckButton commands start checked.
            this.visible = (behaviour & CommandBehaviour.AlwaysInvisible) == 0;
            this.enabled = (behaviour & CommandBehaviour.AlwaysDisable) == 0;
            this.behaviour = behaviour;
            // Kept so GetOriginalText and GetOriginalToolTip still return the constructor values
            // after Text or ToolTip change.
            this.captionName = caption;
            this.originalToolTip = toolTip;
            this.Checked = (behaviour & CommandBehaviour.CheckButton) != 0;
        }
        #region Controls

        /// <summary>
        /// Assosiate control, which use this command
        /// </summary>
        public void AddControl(ICommandBarControl control)
        {
            controls.Add(control);
        }

        /// <summary>
        /// Remove control from assosiate list of this command
        /// </summary>
        public void DetachControl(ICommandBarControl control)
        {
            controls.Remove(control);
        }

        /// <summary>
        /// Removes all assosiated controls.
        /// </summary>
        public void DetachFromBars()
        {
            // Asks each control's parent bar to remove it; the list itself is not cleared here.
            foreach (ICommandBarControl control in controls)
            {
                control.ParentBar.RemoveControl(control);             
            }
        }

        /// <summary>
        /// assosiated controls
        /// </summary>
        public IList<ICommandBarControl> Controls
        {
            get
            {
                return controls;
            }
        }

        #endregion
        public string GetOriginalText()
        {
            return captionName;
        }

        public string GetOriginalToolTip()
        {
            return originalToolTip;
        }

        public override string ToString()
        {
            // For example, category Edit and name Copy give Edit.Copy.
            return this.Category + "." + this.Name;
        }
        #region IVsCommand Members


        public string Name
        {
            get { return name; }
        }

        public string Text
        {
            get
            {
                return caption;
            }
            set
            {
                // Writes are ignored unless the command has DynamicText or AlwaysCaption.
                if ((behaviour & (CommandBehaviour.DynamicText | CommandBehaviour.AlwaysCaption)) != 0)
                {
                    if (caption != value)
                    {
                        caption = value;
                    }
                }
            }

        }

        public string ToolTip
        {
            get
            {
                // An empty tooltip falls back to the caption with ampersands removed, so &Save
                // becomes Save; a null tooltip is returned as null.
                if (toolTip != null && toolTip.Equals(string.Empty))
                {
                    return caption.Replace("&", "");
                }

                return toolTip;
            }
            set
            {
                // Only DynamicText commands accept a new tooltip.
                if ((behaviour & CommandBehaviour.DynamicText) != 0)
                {
                    if (toolTip != value)
                    {
                        toolTip = value;
                    }
                }
            }
        }

        public string Category
        {
            get { return category; }
        }

        public string Group
        {
            get { return group; }
        }

        public bool Enabled
        {
            get
            {
                return enabled;
            }
            set
            {
                if (enabled != value)
                {
                    enabled = value;
                    // Disabling also unchecks the command, and enabling it again leaves it
                    // unchecked.
                    if (!enabled)
                        checked_ = false;
                }
            }
        }

        public bool Checked
        {
            get
            {
                return checked_;
            }
            set
            {
                if (checked_ != value)
                {
                    checked_ = value;
                }
            }
        }

        public bool Visible
        {
            get { return visible; }
            set
            {
                if (visible != value)
                {
                    visible = value;
                }
            }
        }

        #endregion

        public int ImageId
        {
            get { return icon_id; }
        }

        private Image icon;
        public Image Icon
        {
            get
            {
                // Built once and then cached. A stored stream takes precedence and is dropped
                // after decoding; otherwise a non-negative ImageId is looked up in
                // ServiceManager.Images. With neither, the result stays null and the lookup is
                // tried again on the next read.
                if (icon == null)
                {
                    if (iconData != null)
                    {
                        icon = Image.FromStream(iconData);
                        iconData = null;
                    }
                    if (icon == null && icon_id >= 0)
                    {
                        icon = ServiceManager.Images.GetImage(icon_id);
                    }
                }
                return icon;
            }
        }

        public void SetIcon(Image value)
        {
            // The previous image is disposed, so callers must not keep using it after replacing
            // it.
            if (icon != null)
            {
                icon.Dispose();
            }
            icon = value;
        }

        private MemoryStream iconData;
        internal MemoryStream GetIconStream()
        {
            return iconData;
        }

        internal void SetIconStream(MemoryStream value)
        {
            iconData = value;
        }

        public CommandBehaviour Behaviour
        {
            get { return behaviour; }
        }

        #region IDisposable Members

        /// <summary>
        /// Releases the icon and any undecoded stream and nulls both fields, so a second call does
        /// nothing.
        /// </summary>
        public void Dispose()
        {
            if (icon != null)
            {
                icon.Dispose();
                icon = null;
            }
            if (iconData != null)
            {
                iconData.Dispose();
                iconData = null;
            }
        }
        #endregion
    }

    /// <summary>
    /// One list entry: its text, which ToString returns, and an image index that defaults to -1.
    /// </summary>
    internal sealed class ListCommandItem : IListCommandItem
    {
        private string text;
        private int imageIndex;

        public ListCommandItem(string text, int imageIndex = -1)
        {
            SetItemText(text);
            SetItemImageIndex(imageIndex);
        }

        public string Text
        {
            get { return text; }
        }

        public void SetItemText(string value)
        {
            text = value;
        }

        public int ImageIndex
        {
            get { return imageIndex; }
        }

        public void SetItemImageIndex(int value)
        {
            imageIndex = value;
        }

        public override string ToString()
        {
            return Text;
        }
    }

    internal sealed class ListCommand : CommandInfo2, IListCommand
    {
        private string highlightItem;
        private bool fillItems;       
        private List<IListCommandItem> items;
        private IImageCollection ImageList_;

        public ListCommand(string name, string group, string category, string caption, string toolTip, int icon, CommandBehaviour behaviour)
            : base(name, group, category, caption, toolTip, icon, behaviour)
        {
            items = new List<IListCommandItem>();
        }

        /// <summary>
        /// Stays -1 until a control sets an index; Clear leaves it unchanged.
        /// </summary>
        private int selectedIndex = -1;
        public int SelectedIndex
        {
            get
            {
                return selectedIndex;
            }
            set
            {
                selectedIndex = value;
            }
        }

        public bool FillItems
        {
            get { return fillItems; }
            set { fillItems = value; }
        }

        /// <summary>
        /// Returns a new array on each read, so changes to that array do not reach the command.
        /// </summary>
        public IListCommandItem[] Items
        {
            get { return items.ToArray(); }
        } 

        /// <summary>
        /// Only a value equal to an existing item's text is kept; any other value stores null. It
        /// must therefore be set after the items are added: with items A and B, setting C stores
        /// null.
        /// </summary>
        public string HighlightItem
        {
            get { return highlightItem; }
            set 
            {
                if (items != null && Contains(value))
                    highlightItem = value;
                else
                    highlightItem = null;
            }
        }

        public IImageCollection ImageList
        {
            get { return this.ImageList_; }
            set { this.ImageList_ = value; }
        }

        public void AddItem(string text, int imageIndex = -1)
        {
            items.Add(new ListCommandItem(text, imageIndex));
        }

        /// <summary>
        /// Removes only the items; SelectedIndex and HighlightItem keep their values.
        /// </summary>
        public void Clear()
        {
            items.Clear();
        }

        private bool Contains(string value)
        {
            foreach (IListCommandItem item in items)
            {
                if (item.Text == value)
                    return true;
            }
            return false;
        }
    }   
}
