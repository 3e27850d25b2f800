/*
 * Shows a list command as a borderless popup container that holds a single
 * DevArtPresentationListView. InternalCreate builds the popup and the list item and passes the
 * item to the command. UpdateControls reloads the list when the command is enabled and the list is
 * visible. Invoking an item hides the popup before the base invocation runs, and ordinary controls
 * cannot be created.
 */
using System;

using DevExpress.XtraBars;
using DevExpress.XtraEditors;

using Devart.Shell;

namespace RP {
    internal class ListContainerPresenter : BarPresenter {
        private PopupControlContainer popup;
        private ListView listView;

        public ListContainerPresenter(BarManager manager, string name, Guid id, IListCommand listCommand) 
            : base(manager, CommandBarType.ListContainer, name, name, id) {

            // The list command must be a ListView; any other IListCommand makes this cast throw.
            listView = (ListView)listCommand;
        }

        public override bool Visible {
            get { return popup != null && popup.Visible; }
            // Visibility follows the popup itself, so assignments have no effect.
            set { /* do nothing */}
        }

        public override IPresentationItem CreateControl(ICommand command, CommandBarControlType type, int position) {
            throw new NotSupportedException();
        }

        public override CommandStatus InvokeCommand(IPresentationItem item, object selExtraInfo) {
            popup.HidePopup();

            return base.InvokeCommand(item, selExtraInfo);
        }

        protected override PresentationItem CreateBarItem(ICommand command, CommandBarControlType type, int position) {
            throw new NotSupportedException();
        }

        protected override void InternalCreate() {
            popup = new PopupControlContainer { BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder };
            var palv = new DevArtPresentationListView(this, CustomControlTypes.PresentationListView, listView);
            popup.Controls.Add(palv.ListControl);
            // The list item is the only control added here, which UpdateControls relies on when it
            // reads Controls[0].
            Controls.Add(palv);
            if (listView != null) listView.OnCommandBarCreated(palv);
            control = popup;
        }

        public override void UpdateControls(ref bool visible) {
            ListView view = listView;

            if (listView != null && GetControl() != null) {
                CommandStatus status = ((ICommandTarget)ServiceManager.Commands).UpdateCommand(listView, null);
                // The flag ends up true when the status is not Enabled or the list is hidden; the
                // reload below runs only when it is false.
                visible = status != CommandStatus.Enabled || !listView.Visible;

                if (!visible) {
                    // Items are loaded and pushed to the control only when the list has a load
                    // action.
                    if (view.LoadAction != null) {
                        view.LoadItems();
                        ((DevArtPresentationListView)Controls[0]).InvalidateItems();
                    }
                }
            }
        }
    }
}
