/*
 * Overrides OnCanOpenMenu so the menu may open exactly when q().Enabled is true, without
 * CommandBarMenu's requirement that an owner bar with controls is set.
 */
using Devart.Shell;
using DevExpress.Utils;
using DevExpress.Utils.Drawing;
using DevExpress.Utils.Menu;
using DevExpress.XtraBars;

internal sealed class CommandBarEditMenu : CommandBarMenu
{
	public CommandBarEditMenu(CommandBarHost manager, CommandBarControlType controlType, ICommand command, int width) : base(manager, controlType, command, width)
	{
	}

	protected override void OnCanOpenMenu(BarCustomContainerItem item, ref bool canOpen)
	{
		canOpen = this.q().Enabled;
	}
}
