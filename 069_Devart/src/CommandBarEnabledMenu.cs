/*
 * A submenu that opens whenever its bar item is enabled, dropping the base requirement of a popup
 * bar that has controls.
 */
using DevExpress.XtraBars;
using Devart.Shell;

internal sealed class CommandBarEnabledMenu : CommandBarSubMenu
{
    public CommandBarEnabledMenu(CommandBarHost host, CommandBarControlType type, ICommand command, int position)
        : base(host, type, command, position)
    {
    }

    protected override void CanOpenMenu(BarCustomContainerItem item, ref bool canOpen)
    {
        canOpen = GetBarItem().Enabled;
    }
}
