/*
 * Popup menu variant whose menu opens whenever its bar item is enabled, without needing an
 * attached menu with child controls.
 */
using DevExpress.XtraBars;
using Devart.Shell;
using Devart.Shell.UIElements;

namespace Devart.Shell.Bars
{
  internal sealed class PopupMenuControl : BarSubItemControl
  {
    public PopupMenuControl(CommandBarItemContainer context, CommandBarControlType type, ICommand command, int flags)
      : base(context, type, command, flags)
    {
    }

    protected override void OnCanOpenMenu(BarCustomContainerItem item, ref bool canOpen)
    {
      canOpen = GetBarItem().Enabled;
    }
  }
}
