/*
 * Shows a list command's items in a ListBoxInfoControl that fills a DevExpress popup container,
 * and runs the command through the host bar when an item is clicked. RefreshItems reloads the box
 * from the command's items, sizes the popup to the box's visible height and selects the first row.
 * Caption and CaptionVisible are only stored. ToolTip and Shortcut ignore writes, and writing
 * Position throws.
 */
using System;
using Devart.Shell;
using System.Windows.Forms;

namespace Devart.Shell.Vs
{
    internal class CommandBarListBox : ICommandBarListBox
    {
        protected CommandBarContainer hostBar;
        protected CommandBarControlType commandType;
        private ListBoxInfoControl box;
        private IListCommand representativeCommand;
        private string caption;
        private bool captionVisible;

        public CommandBarListBox(CommandBarContainer barHolder, CommandBarControlType type, IListCommand representativeCommand)
        {
            this.representativeCommand = representativeCommand;
            this.hostBar = barHolder;
            this.commandType = type;

            box = new ListBoxInfoControl();
            // The Undo flag is set only for the command named UndoListPopup.
            box.Undo = representativeCommand.Name == "UndoListPopup";
            box.Dock = DockStyle.Fill;
            box.ItemClick += new EventHandler(box_ItemClick);
        }

        public ListBoxInfoControl GetListBoxControl()
        {
            return box;
        }

        /// <summary>
        /// Requires the host bar to be a BarItemHost whose NativeItem is a PopupControlContainer;
        /// otherwise the casts yield null and the height assignment throws. The box is cleared
        /// before refilling, so repeated calls do not duplicate entries.
        /// </summary>
        public void RefreshItems()
        {
            box.Items.Clear();
            foreach (IListCommandItem item in representativeCommand.Items)
            {
                box.Items.Add(item.Text);
            }

            ((hostBar as BarItemHost).NativeItem as DevExpress.XtraBars.PopupControlContainer).Height =
                box.VisibleHeight;            

            SelectedIndex = 0;
        }
        #region ICommandBarListBox Members

        public string Caption
        {
            get { return caption; }
            set { caption = value; }
        }

        public bool CaptionVisible
        {
            get { return captionVisible; }
            set { captionVisible = value; }
        }

        public ICommand Command
        {
            get { return representativeCommand; }
        }

        public bool Enabled
        {
            get
            {
                return box.Enabled;
            }
            set
            {
                box.Enabled = value;
            }
        }

        public string this[int index]
        {
            get
            {
                return (string)box.Items[index];
            }
            set
            {
                box.Items[index] = value;
            }
        }

        public int ItemCount
        {
            get { return box.Items.Count; }
        }

        public int SelectedIndex
        {
            get
            {
                return box.SelectedIndex;
            }
            set
            {
                box.SelectedIndex = value;
            }
        }

        public int Width
        {
            get
            {
                return box.Width;
            }
            set
            {
                box.Width = value;
            }
        }

        public int AddItem(string item)
        {
            return box.Items.Add(item);
        }

        public void ClearItems()
        {
            box.Items.Clear();
        }

        /// <summary>
        /// Always reads -1, and any attempt to set it throws InvalidOperationException.
        /// </summary>
        public int Position
        {
            get
            {
                return -1;
            }
            set
            {
                throw new InvalidOperationException("Position changing is not allowed.");
            }
        }

        public void RemoveItem(int index)
        {
            box.Items.RemoveAt(index);
        }

        public IShortcutTableEntry Shortcut
        {
            get
            {
                return null;
            }
            set
            {

            }
        }

        public string ToolTip
        {
            get { return ""; }
            set {}
        }

        public CommandBarControlType Type
        {
            get { return commandType; }
        }

        public bool Visible
        {
            get
            {
                return box.Visible;
            }
            set
            {
                box.Visible = value;
            }
        }

        public ICommandBar ParentBar
        {
            get { return hostBar; }
        }

        #endregion

        #region Events

        /// <summary>
        /// A click passes this control to the host bar, which runs the representative command.
        /// </summary>
        private void box_ItemClick(object sender, EventArgs e)
        {
            hostBar.InvokeCommand(this);
        }

        #endregion
    }

    
}
