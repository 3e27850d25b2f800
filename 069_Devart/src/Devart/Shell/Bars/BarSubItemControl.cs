/*
 * Wraps a DevExpress BarSubItem as a submenu entry. When it has no command, its enabled and
 * visible state come from the child controls of the menu attached through SetMenu. Clicks go to
 * the owner's OnControlClick, and the base version opens the menu only when enabled and non-empty.
 */
using System;
using DevExpress.XtraEditors;
using DevExpress.XtraBars;
using Devart.Shell;
using Devart.Shell.UIElements;

namespace Devart.Shell.Bars
{
  internal class BarSubItemControl : BarItemControl
  {
    #region Fields
    
    private CommandBarMenu menu;

    #endregion
    
    public BarSubItemControl(CommandBarItemContainer context, Devart.Shell.CommandBarControlType type, Devart.Shell.ICommand command, int flags)
      : base(context, type, command, flags)
    {
    }

    public override void UpdateState(bool async)
    {
      base.UpdateState(async);
      if (async)
      {
        var control = GetBarItem();
        if (control != null)
        {
          // Builds the item name from group and name, e.g. group "File" and name "Open" give
          // "File.Open".
          if (this.Command != null)
            control.Name = this.Command.Group + "." + this.Command.Name;
          control.Description = control.Hint;
        }
      }

      if (this.menu != null)
      {
        if (this.Command == null)
        {
          this.Enabled = this.menu.Controls.Count > 0;
          bool visible = false;
          // Stops at the first visible child. A child without a command counts as visible, and a
          // child with a command is refreshed through the command service before its Visible is
          // read. An empty menu leaves both Visible and Enabled false.
          foreach (BarItemControl control in this.menu.Controls)
          {
            if (control.Command != null)
            {
              ((ICommandTarget)ServiceManager.Commands).UpdateCommand(control.Command, null);
              if (control.Command.Visible)
                visible = true;
            }
            else
            {
              visible = true;
            }
            if (visible)
              break;
          }
          this.Visible = visible;
        }
        // Falls back to the menu's display name only when no caption is set.
        if (String.IsNullOrEmpty(Caption))
          this.Caption = this.menu.DisplayName;
      }

    }

    internal void SetMenu(CommandBarItemContainer context)
    {
      this.menu = (CommandBarMenu) context;
    }

    protected override void CreateBarItem()
    {
      BarSubItem control = new BarSubItem(this.GetOwner().BarManager, String.Empty);
      control.Id = this.GetOwner().BarManager.GetNewItemId();
      control.Tag = this;
      control.CanOpenMenuEvent += this.OnCanOpenMenu;
      control.ItemClick += this.OnItemClick;
      this.GetOwner().BarManager.Items.Add(control);
      this.SetBarItem(control);
    }
    
    protected virtual void OnCanOpenMenu(BarCustomContainerItem item, ref bool canOpen)
    {
      canOpen = GetBarItem().Enabled && this.menu != null && this.menu.Controls.Count > 0;
    }

    protected virtual  void OnItemClick(object sender, ItemClickEventArgs e)
    {
      // IsExecuting blocks re-entrant clicks, and finally clears it even if the owner throws.
      if (!this.IsExecuting)
      {
        this.IsExecuting = true;
        try
        {
          this.GetOwner().OnControlClick(this);
        }
        finally
        {
          this.IsExecuting = false;
        }
      }
    }

  }
}
