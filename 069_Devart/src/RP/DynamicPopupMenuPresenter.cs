/*
 * Hands a popup menu's content and command handling to an IDynamicMenuSource instead of the base
 * presenter. Every update and invocation of an item goes straight to the source.
 */
using System;

using DevExpress.XtraBars;

using Devart.Shell;

namespace RP {
    /// <summary>
    /// Presents a popup menu whose items are supplied by a menu source.
    /// </summary>
    internal sealed class DynamicPopupMenuPresenter : PopupMenuPresenter {
        private IDynamicMenuSource source;

        public DynamicPopupMenuPresenter(IDynamicMenuSource source, BarManager manager, IBarPresenter owner, string name, string text, int position, ICommand command)
            : base(manager, owner, name, text, position, command, Guid.Empty) {
            this.source = source;
        }

        public override CommandStatus UpdateCommand(IPresentationItem item) {
            return source.UpdateCommand(item);
        }

        public override CommandStatus InvokeCommand(IPresentationItem item, object selExtraInfo) {
            return source.InvokeCommand(item, selExtraInfo);
        }

        /// <summary>
        /// The source fills the menu only on the first opening; later openings only refresh the
        /// existing items and skip the base handler's control update and list loading.
        /// </summary>
        protected override void OnBeforePopup(object sender, EventArgs e) {
            if (!created) {
                created = true;
                source.PopulateMenu(this, command);
            }

            RefreshItems();
        }
    }
}
