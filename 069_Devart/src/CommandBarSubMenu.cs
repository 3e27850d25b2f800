/*
 * Wraps a command, or a command-less popup bar, as a DevExpress BarSubItem added to the bar
 * manager's items. The popup bar set through SetPopupBar decides whether the menu can open and
 * supplies a caption when none is set. For an entry without a command, the item is enabled only
 * when the popup bar holds controls. Clicks on the submenu item go to the host's ExecuteEntry,
 * with nested clicks ignored.
 */
using System.Collections;
using DevExpress.XtraBars;
using Devart.Shell;

internal class CommandBarSubMenu : CommandBarItemBase
{
    private ICommandBar popupBar;

    public CommandBarSubMenu(CommandBarHost host, CommandBarControlType type, ICommand command, int position)
        : base(host, type, command, position)
    {
    }

    public override void ApplyCommand(bool fullUpdate)
    {
        base.ApplyCommand(fullUpdate);
        if (fullUpdate && barItem != null)
        {
            if (itemCommand != null)
            {
                barItem.Name = itemCommand.Group + "." + itemCommand.Name;
            }
            barItem.Description = barItem.Hint;
        }
        if (popupBar != null)
        {
            if (itemCommand == null)
            {
                // Without a command, enablement follows the popup bar's control count; 0 controls
                // leaves the menu disabled.
                Enabled = ((ICollection)popupBar.Controls).Count > 0;
            }
            if (string.IsNullOrEmpty(Caption))
            {
                Caption = popupBar.DisplayName;
            }
        }
    }

    internal void SetPopupBar(ICommandBar bar)
    {
        popupBar = bar;
    }

    protected override void CreateBarItem()
    {
        BarSubItem subItem = new BarSubItem(hostBar.GetBarManager(), "");
        subItem.Id = hostBar.GetBarManager().GetNewItemId();
        subItem.Tag = this;
        subItem.CanOpenMenu += CanOpenMenu;
        subItem.ItemClick += OnItemClick;
        hostBar.GetBarManager().Items.Add(subItem);
        SetBarItem(subItem);
    }

    protected virtual void CanOpenMenu(BarCustomContainerItem item, ref bool canOpen)
    {
        // Opening needs an enabled item and a popup bar with at least one control.
        canOpen = barItem.Enabled && popupBar != null && ((ICollection)popupBar.Controls).Count > 0;
    }

    protected virtual void OnItemClick(object sender, ItemClickEventArgs e)
    {
        if (!isClicking)
        {
            isClicking = true;
            try
            {
                hostBar.ExecuteEntry(this);
            }
            finally
            {
                isClicking = false;
            }
        }
    }
}
