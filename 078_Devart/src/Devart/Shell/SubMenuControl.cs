/*
 * Turns a command-bar entry into a DevExpress sub-menu item linked to a child command bar that is
 * set through SetSubMenu. The item opens only when it is enabled and the child bar has controls.
 * Its caption falls back to the child bar's display name, and a click is routed to the parent
 * bar's OnItemClicked.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraEditors.Controls;
using Devart.Shell.Controls;

namespace Devart.Shell {
  internal class SubMenuControl : BarControlBase {
    private ICommandBar subMenu;

    public SubMenuControl(IInternalCommandBar parentBar, CommandBarControlType type,
      ICommand command, int position)
      : base(parentBar, type, command, position) {
    }

    public override void UpdateState(bool byDefault) {
      base.UpdateState(byDefault);
      if ((byDefault) && (barItem != null)) {
        if (Command != null) {
          barItem.Name = Command.Group + "." + Command.Name;
        }
        barItem.Description = barItem.Hint;
      }
      // Without a command, the item is enabled only while the sub-menu has controls; an empty
      // caption is filled from the sub-menu's display name.
      if (subMenu != null) {
        if (Command == null)
          Enabled = subMenu.Controls.Count > 0;
        if (String.IsNullOrEmpty(Caption))
          Caption = subMenu.DisplayName;
      }
    }

    internal void SetSubMenu(ICommandBar commandBar) {
      subMenu = commandBar;
    }

    protected override void CreateBarItem() {
      BarSubItem button = new BarSubItem(parentBar.BarManager, "");
      button.Id = parentBar.BarManager.GetNewItemId();
      button.Tag = this;
      button.CanOpenMenu += new CanOpenMenuEventHandler(Button_CanOpenMenu);
      button.ItemClick += new ItemClickEventHandler(Button_Click);
      parentBar.BarManager.Items.Add(button);
      BarItem = button;
    }

    #region Events
    protected virtual void Button_CanOpenMenu(BarCustomContainerItem item, ref bool canOpen) {
      // The & binds tighter than &&, so a null subMenu makes the left side false and Count is
      // never read.
      canOpen = barItem.Enabled & (subMenu != null) && (subMenu.Controls.Count > 0);
    }

    protected virtual void Button_Click(object sender, ItemClickEventArgs e) {
      // The executing flag prevents a click from being handled again while OnItemClicked is still
      // running, and the finally block clears it even if that call throws.
      if (!executing) {
        executing = true;
        try {
          parentBar.OnItemClicked(this);
        }
        finally {
          executing = false;
        }
      }
    }
    #endregion
  }

}
