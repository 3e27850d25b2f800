/*
 * Nested sub-menu of a popup menu that hands command status, invocation and first-time item
 * creation to the owning PopupMenuBar, registering with an empty id.
 */
using DevExpress.XtraBars;
using System;

namespace Devart.Shell
{
    internal sealed class PopupSubMenuBar : MenuBar
    {
        PopupMenuBar popupMenu;

        public PopupSubMenuBar(PopupMenuBar popupMenu, BarManager barManager, ICommandBar parentBar, string name, string displayName, int position, ICommand command)
            : base(barManager, parentBar, name, displayName, position, command, Guid.Empty)
        {
            this.popupMenu = popupMenu;
        }

        public override CommandStatus UpdateCommand(ICommandBarControl control)
        {
            return popupMenu.UpdateCommand(control);
        }

        public override CommandStatus InvokeCommand(ICommandBarControl control)
        {
            return popupMenu.InvokeCommand(control);
        }

        /// <summary>
        /// Unlike the base, it neither sets the popup flag nor refreshes control states; it builds
        /// items once through the owner and updates shortcuts.
        /// </summary>
        protected override void subMenu_BeforePopup(object sender, EventArgs e)
        {
            if (!created)
            {
                created = true;
                popupMenu.CreateControls(this, command);
            }

            UpdateShortcuts();
        }
    }
}
