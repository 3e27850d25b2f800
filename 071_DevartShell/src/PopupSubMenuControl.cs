/*
 * Submenu control whose menu may open whenever its bar item is enabled, without the base check for
 * a submenu with controls.
 */
using DevExpress.XtraBars;

namespace Devart.Shell
{
    internal sealed class PopupSubMenuControl: SubMenuControl
    {
        public PopupSubMenuControl(IInternalCommandBar parentBar, CommandBarControlType type, ICommand command,
            int position) : base(parentBar, type, command, position)
        {
        }

        protected override void Button_CanOpenMenu(BarCustomContainerItem item, ref bool canOpen)
        {
            canOpen = this.BarItem.Enabled;
        }
    }
}
