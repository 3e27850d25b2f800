/*
 * Adds a docking-window list item to a popup menu. Each time the menu is about to open, the number
 * of document windows it lists is capped by the "WindowMenuItemsCount" option of the "Shell"
 * group.
 */
using System;

using DevExpress.XtraBars;

using Devart.Shell;

namespace RP {
    /// <summary>
    /// Presents the list of open windows in a popup menu.
    /// </summary>
    internal class WindowListPresenter : BarItemPresenter {
        public WindowListPresenter(PopupMenuPresenter owner, int position) : base(owner, CustomControlTypes.WindowList, null, position) {
            // The owner's control must be a PopupPresenter with a BarSubItem; the item is added to
            // that sub item's manager, and the value Add returns becomes its id.
            BarSubItem subItem = (owner.GetControl() as PopupPresenter).GetBarItem() as BarSubItem;
            GetBarItem().Id = subItem.Manager.Items.Add(GetBarItem());
            subItem.BeforePopup += new EventHandler(OnBeforePopup);
        }

        protected override void CreateItem() {
            SetBarItem(new BarDockingMenuItem());
            GetBarItem().ShowInCustomizationForm = false;
        }

        private void OnBeforePopup(object sender, EventArgs e) {
            IOptionGroup options = ServiceManager.Options.GetOptionGroup("Shell");
            // Without a "Shell" option group, the previous limit stays in place.
            if (options != null)
                ((BarDockingMenuItem)GetBarItem()).MaxDocuments = options.GetValue<int>("WindowMenuItemsCount");
        }
    }
}
