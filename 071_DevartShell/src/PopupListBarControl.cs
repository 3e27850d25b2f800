/*
 * Shows a list command's items in a ListBoxInfoControl hosted by a popup list bar and invokes the
 * command through the parent bar when an item is clicked. UpdateState reloads the items from the
 * command, sizes the popup container to the list's visible height and selects the first item.
 * Position is fixed at -1, shortcut and tool tip ignore assignments, and caption and its
 * visibility are only stored. Enabled, Visible, selection, width and the item list pass straight
 * to the list box.
 */
using System;
using System.Windows.Forms;
using DevExpress.XtraBars;

namespace Devart.Shell
{
    internal class PopupListBarControl : ICommandBarListBox, ICommandBarControl
    {
        protected IInternalCommandBar parentBar;
        protected CommandBarControlType type;

        private ListBoxInfoControl nativeListBox;
        private IListCommand command;
        private string caption;
        private bool showCaption;

        public PopupListBarControl(IInternalCommandBar parentBar, CommandBarControlType type, IListCommand command)
        {
            this.command = command;
            this.parentBar = parentBar;
            this.type = type;
            nativeListBox = new ListBoxInfoControl();
            // The list box is put in undo mode only for the command named UndoListPopup.
            nativeListBox.Undo = ((ICommand)command).Name == "UndoListPopup";
            nativeListBox.Dock = DockStyle.Fill;            
            nativeListBox.ItemClick += nativeListBox_ItemClick ;
        }

        public ListBoxInfoControl NativeListBox
        {
            get { return nativeListBox; }
        }

        #region ICommandBarControl Members

        /// <summary>
        /// The parent bar must be a PopupListBar whose native item is a PopupControlContainer,
        /// since its height is set from the refilled list's visible height.
        /// </summary>
        public void UpdateState()
        {
            this.nativeListBox.Items.Clear();
            foreach (IListCommandItem item in this.command.Items)
                this.nativeListBox.Items.Add(item.Text);
            ((parentBar as PopupListBar).NativeItem as PopupControlContainer).Height = this.nativeListBox.VisibleHeight;
            SelectedIndex = 0;
        }

        public string Caption
        {
            get { return this.caption; }
            set { this.caption = value; }
        }

        public bool CaptionVisible
        {
            get
            {
                return this.showCaption;
            }
            set
            {
                this.showCaption = value;
            }
        }

        public ICommand Command
        {
            get { return this.command; }
        }

        public bool Enabled
        {
            get { return nativeListBox.Enabled; }
            set { nativeListBox.Enabled = value; }
        }

        /// <summary>
        /// Position cannot change; any assignment throws InvalidOperationException.
        /// </summary>
        public int Position
        {
            get { return -1; }
            set { throw new InvalidOperationException("Position changing is not allowed."); }
        }

        public IShortcutTableEntry Shortcut
        {
            get { return null; }
            set {  }
        }

        public string ToolTip
        {
            get { return ""; }
            set {  }
        }

        public CommandBarControlType Type
        {
            get { return this.type; }
        }

        public bool Visible
        {
            get
            {
                return this.nativeListBox.Visible;
            }
            set
            {
                this.nativeListBox.Visible = value;
            }
        }

        #endregion

        public ICommandBar ParentBar
        {
            get { return this.parentBar; }
        }

        #region ICommandBarListBox Members

        public string this[int index]
        {
            get { return (string)nativeListBox.Items[index]; }
            set { nativeListBox.Items[index] = value; }
        }

        public int ItemCount
        {
            get { return nativeListBox.Items.Count; }
        }

        public int SelectedIndex
        {
            get { return nativeListBox.SelectedIndex; }
            set { nativeListBox.SelectedIndex = value; }
        }

        public int Width
        {
            get { return nativeListBox.Width; }
            set { nativeListBox.Width = value; }
        }

        public int AddItem(string item)
        {
            return this.nativeListBox.Items.Add(item);
        }

        public void ClearItems()
        {
            this.nativeListBox.Items.Clear();
        }

        public void RemoveItem(int index)
        {
            this.nativeListBox.Items.RemoveAt(index);
        }

        #endregion
        
        #region Event Handlers
        /// <summary>
        /// Any item click invokes the command through the parent bar with this control as the
        /// source.
        /// </summary>
        private void nativeListBox_ItemClick(object sender, EventArgs e)
        {
            this.parentBar.InvokeCommand(this);
        }

        
        #endregion
    }
}
