/*
 * Turns a command into a BarSubItem that opens another presenter's menu. CreateItem builds the sub
 * item, registers it and wires its open and click handlers. SetMenu links the menu presenter whose
 * controls the sub item shows. Refresh takes the caption, enabled and visible state from that menu
 * when the item has no command of its own.
 */
using DevExpress.XtraBars;

using Devart.Shell;

namespace RP {
    /// <summary>
    /// Presents a sub item that opens a popup menu.
    /// </summary>
    internal class PopupPresenter : BarItemPresenter {
        private BarPresenter menu;

        public PopupPresenter(IBarPresenter owner, CommandBarControlType type, ICommand command, int position) : base(owner, type, command, position) {
        }

        public override void Refresh(bool initialized) {
            base.Refresh(initialized);

            // On initialization the bar item is named "Group.Name" from its command, and its
            // description copies its hint.
            if (initialized && GetBarItem() != null) {
                if (Command != null)
                    GetBarItem().Name = Command.Group + "." + Command.Name;
                GetBarItem().Description = GetBarItem().Hint;
            }

            if (menu != null) {
                // Without a command of its own, the item is enabled whenever the menu has any
                // controls.
                if (Command == null) {
                    Enabled = menu.Controls.Count > 0;

                    bool visible = false;
                    // The item stays visible if any child has no command or has a visible command
                    // after updating it, and the scan stops at the first such child; for example,
                    // a menu of two hidden commands leaves the item hidden.
                    foreach (BarItemPresenter item in menu.Controls) {
                        if (item.Command != null) {
                            ((ICommandTarget)ServiceManager.Commands).UpdateCommand(item.Command, null);
                            if (item.Command.Visible)
                                visible = true;
                        } else {
                            visible = true;
                        }

                        if (visible)
                            break;
                    }

                    Visible = visible;
                }

                // An empty caption falls back to the menu's display name.
                if (string.IsNullOrEmpty(Caption))
                    Caption = menu.DisplayName;
            }
        }

        internal void SetMenu(IBarPresenter menu) {
            this.menu = (BarPresenter)menu;
        }

        protected override void CreateItem() {
            BarSubItem subItem = new BarSubItem(GetPresenter().BarManager, string.Empty);
            subItem.Id = GetPresenter().BarManager.GetNewItemId();
            subItem.Tag = this;
            subItem.CanOpenMenuEvent += new CanOpenMenuEventHandler(OnCanOpenMenu);
            subItem.ItemClick += new ItemClickEventHandler(OnItemClick);

            GetPresenter().BarManager.Items.Add(subItem);
            SetBarItem(subItem);
        }

        protected virtual void OnCanOpenMenu(BarCustomContainerItem item, ref bool canOpen) {
            // The menu opens only when the item is enabled and the linked menu has at least one
            // control; NestedPopupPresenter checks only the enabled state.
            canOpen = GetBarItem().Enabled && menu != null && menu.Controls.Count > 0;
        }

        protected virtual void OnItemClick(object sender, ItemClickEventArgs e) {
            // The invoking flag ignores a click that arrives while ExecuteItem is still running,
            // and finally resets it even if execution throws.
            if (!invoking) {
                invoking = true;
                try {
                    GetPresenter().ExecuteItem(this);
                } finally {
                    invoking = false;
                }
            }
        }
    }
}
