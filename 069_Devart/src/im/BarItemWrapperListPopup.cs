/*
 * Adapts a list command to the M0 member set by showing its items in a PopupWindowUndoRedoHistory
 * instead of a bar item. The constructor builds the popup, marks it as an undo list when the
 * command's name is "UndoListPopup", and subscribes to its ItemsSelected event. When the user
 * picks, the owner's InvokeCommand receives this wrapper and the popup's SelectedIndex.
 * RefreshItems reloads the list from the command, resizes the owner's popup container and selects
 * the first row.
 */
using System;

using DevExpress.XtraBars;

using Devart.Shell;

namespace im
{
    internal class BarItemWrapperListPopup : M0
    {
        protected qmq owner;

        private readonly Ymc listCommand;

        private string caption;

        private bool stripMnemonics;

        private Devart.Shell.CommandBarControlType type;

        private PopupWindowUndoRedoHistory popupWindow;

        public BarItemWrapperListPopup(m2 owner, Devart.Shell.CommandBarControlType type, Devart.Shell.IListCommand command)
        {
            // Casts to Ymc, so a list command of another type throws here.
            listCommand = (Ymc)command;
            this.owner = (qmq)(object)owner;
            Type = type;
            PopupWindowUndoRedoHistory window = new PopupWindowUndoRedoHistory();
            window.Undo = ((Devart.Shell.ICommand)command).Name == "UndoListPopup";
            window.Dock = System.Windows.Forms.DockStyle.Fill;
            PopupWindow = window;
            PopupWindow.ItemsSelected += new System.EventHandler(PopupWindow_ItemsSelected);
        }

        public void RefreshItems()
        {
            // The old rows are cleared and each item added by its ToString text, then the owner's
            // popup container is resized to PreferredHeight, which depends on the new row count.
            PopupWindow.Items.Clear();
            foreach (object item in listCommand.Items)
            {
                PopupWindow.Items.Add(item.ToString());
            }

            ((System.Windows.Forms.Control)(((object)owner as dmJ).GCoo() as DevExpress.XtraBars.PopupControlContainer)).Height = PopupWindow.PreferredHeight;
            // Selecting index 0 starts with just the first row marked and sets the label to the
            // single-action text.
            PopupWindow.SelectedIndex = 0;
        }

        /// <summary>
        /// Caption and StripMnemonics are only stored; nothing in this class reads them back into
        /// the popup.
        /// </summary>
        public string Caption
        {
            get
            {
                return caption;
            }

            set
            {
                caption = value;
            }
        }

        public bool StripMnemonics
        {
            get
            {
                return stripMnemonics;
            }

            set
            {
                stripMnemonics = value;
            }
        }

        public Devart.Shell.ICommand Command
        {
            get
            {
                return listCommand;
            }
        }

        /// <summary>
        /// Enabled and Visible go straight to the popup window.
        /// </summary>
        public bool Enabled
        {
            get
            {
                return PopupWindow.Enabled;
            }

            set
            {
                PopupWindow.Enabled = value;
            }
        }

        public int Position
        {
            get
            {
                return -1;
            }

            set
            {
                throw new System.InvalidOperationException("Position changing is not allowed.");
            }
        }

        /// <summary>
        /// Shortcut and ToolTip ignore assignments and always read as null and empty.
        /// </summary>
        public Devart.Shell.IShortcutTableEntry Shortcut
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
            get
            {
                return string.Empty;
            }

            set
            {
            }
        }

        public Devart.Shell.CommandBarControlType Type
        {
            get
            {
                return type;
            }

            protected set
            {
                type = value;
            }
        }

        public bool Visible
        {
            get
            {
                return PopupWindow.Visible;
            }

            set
            {
                PopupWindow.Visible = value;
            }
        }

        public m2 Owner
        {
            get
            {
                return owner;
            }
        }

        public PopupWindowUndoRedoHistory PopupWindow
        {
            get
            {
                return popupWindow;
            }

            set
            {
                popupWindow = value;
            }
        }

        /// <summary>
        /// SelectedIndex is the last selected row, so picking the third row passes 2 to
        /// InvokeCommand.
        /// </summary>
        private void PopupWindow_ItemsSelected(object sender, System.EventArgs e)
        {
            owner.InvokeCommand(this, PopupWindow.SelectedIndex);
        }
    }
}
