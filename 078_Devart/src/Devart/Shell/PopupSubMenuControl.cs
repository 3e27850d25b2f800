/*
 * Lets the sub-menu open whenever its bar item is enabled, even when the sub-menu is missing or
 * empty.
 */
using DevExpress.XtraBars;


namespace Devart.Shell {
  internal sealed class PopupSubMenuControl : SubMenuControl {

    public PopupSubMenuControl(IInternalCommandBar parentBar, CommandBarControlType type,
        ICommand command, int position)
      : base(parentBar, type, command, position) {
    }

    protected override void Button_CanOpenMenu(BarCustomContainerItem item, ref bool canOpen) {
      canOpen = barItem.Enabled;
    }
  }
}
