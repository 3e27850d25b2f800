/*
 * Wraps a ContentsList control as a presentation item for a list command, so a bar presenter can
 * show it inside a popup. The constructor builds the list and wires its selection event.
 * InvalidateItems refills the list from the command's Items using each item's ToString text and
 * resizes the popup to fit. A selection calls the owner's InvokeCommand with the number of
 * selected items. Position is fixed, and shortcut and tooltip ignore assignments.
 */
using System;
using System.Windows.Forms;

using DevExpress.XtraBars;

using Devart.Shell;

namespace RP {
    internal class DevArtPresentationListView : IPresentationItem {
        protected BarPresenter owner;
        private IListCommand listView;
        private string caption;
        private bool beginGroup;
        private CommandBarControlType type;
        private ContentsList list;

        #region Constructors - General

        /// <summary>
        /// Initializes a new instance of the <see cref="DevArtPresentationListView"/> class. 
        /// </summary>
        /// <param name="owner">Bar presenter that owns this instance.</param>
        /// <param name="type">Type of presentation item.</param>
        /// <param name="command">Underlying command.</param>
        public DevArtPresentationListView(IBarPresenter owner, CommandBarControlType type, IListCommand command) {
            listView = command;
            // The owner must be a BarPresenter; any other IBarPresenter makes this cast throw.
            this.owner = (BarPresenter)owner;
            Type = type;
            ListControl = new ContentsList();
            // Undo mode is turned on only for the command named "UndoListPopup"; the command must
            // also implement ICommand for this cast to succeed.
            ListControl.Undo = ((ICommand)command).Name == "UndoListPopup";
            ListControl.Dock = DockStyle.Fill;
            ListControl.AddItemsSelectedHandler(new EventHandler(OnItemsSelected));
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Clears and load the items without changing control settings.
        /// </summary>
        public void InvalidateItems() {
            ListControl.GetItems().Clear();
            foreach (object o in listView.Items)
                ListControl.GetItems().Add(o.ToString());

            ((owner as ListContainerPresenter).GetControl() as PopupControlContainer).Height = ListControl.GetItemsHeight();
            // Scrolls back to the top so a refilled list starts at its first entry.
            ListControl.SetFirstVisibleIndex(0);
        }

        #endregion

        #region Public Properties

        public string Caption {
            get { return caption; }
            set { caption = value; }
        }

        public bool BeginGroup {
            get { return beginGroup; }
            set { beginGroup = value; }
        }

        public ICommand Command {
            get { return (ICommand)listView; }
        }

        public bool Enabled {
            get { return ListControl.Enabled; }
            set { ListControl.Enabled = value; }
        }

        public int Position {
            // Always -1, and the setter throws, so callers cannot move this item.
            get { return -1; }
            set { throw new InvalidOperationException("Position changing is not allowed."); }
        }

        public IShortcutTableEntry Shortcut {
            get { return null; }
            set { }
        }

        public string ToolTip {
            get { return string.Empty; }
            set { }
        }

        public CommandBarControlType Type {
            get { return type; }
            protected set { type = value; }
        }

        public bool Visible {
            get { return ListControl.Visible; }
            set { ListControl.Visible = value; }
        }

        public IBarPresenter Owner {
            get { return owner; }
        }

        public ContentsList ListControl {
            get { return list; }
            set { list = value; }
        }

        #endregion

        #region Private Methods

        private void OnItemsSelected(object sender, EventArgs e) {
            // The extra info is the selected count; for example, selecting three entries sends 3.
            owner.InvokeCommand(this, ListControl.GetSelectedCount());
        }

        #endregion
    }
}
