using DevExpress.XtraBars;

using Devart.Shell;

namespace RP {
    /// <summary>
    /// Presents a sub item that opens a popup menu inside another popup menu.
    /// </summary>
    internal sealed class NestedPopupPresenter : PopupPresenter {
        public NestedPopupPresenter(IBarPresenter owner, CommandBarControlType type, ICommand command, int position) : base(owner, type, command, position) {
        }

        /// <summary>
        /// Nested popups open whenever the item is enabled, even if the menu has no controls yet,
        /// because their content may be created on opening.
        /// </summary>
        protected override void OnCanOpenMenu(BarCustomContainerItem item, ref bool canOpen) {
            canOpen = GetBarItem().Enabled;
        }
    }
}
