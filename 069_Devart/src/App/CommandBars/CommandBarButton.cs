/*
 * Represents a menu-bar button that can also head a submenu. CreateBarItem builds a MenuBarItem,
 * registers it with the manager's BarManager and wires its popup and click handlers. UpdateState
 * refreshes the item's name, description, enablement, visibility and caption. When no SetOwnerBar
 * call has been made, menu stays null and only the command-based refresh runs.
 */
namespace App.CommandBars
{
    #region Using directives

    using System.ComponentModel;

    using Devart.Shell;
    using Devart.Shell.Studio.Services.CommandBars;

    #endregion

    internal class CommandBarButton : CommandBarControl
    {
        #region Fields

        /// <summary>
        /// Owning container whose Controls decide this button's enablement, visibility, fallback
        /// caption and whether its popup may open.
        /// </summary>
        private CommandBarContainer menu;

        #endregion

        public CommandBarButton(ICommandBar commandBar, CommandBarControlType commandBarControlType,
          ICommand command, int barManagerID)
          : base(commandBar, commandBarControlType, command, barManagerID)
        {
        }

        internal void SetOwnerBar(ICommandBar bar)
        {
            // The cast throws InvalidCastException if bar is not a CommandBarContainer.
            menu = (CommandBarContainer)(object)bar;
        }

        public override void UpdateState(bool updateCmd)
        {
            base.UpdateState(updateCmd);

            if (updateCmd && GetBarItem() != null)
            {
                if (Command != null)
                {
                    // Example: Group "Edit" and Name "Copy" give the name "Edit.Copy".
                    GetBarItem().Name = Command.Group + "." + Command.Name;
                }
                GetBarItem().Description = GetBarItem().Hint;
            }

            if (menu != null)
            {
                // A button without a command acts as a submenu header: it is enabled when the
                // container has at least one control, and visible when any child is.
                if (Command == null)
                {
                    Enabled = menu.Controls.Count > 0;
                    bool visible = false;
                    foreach (CommandBarControl control in menu.Controls)
                    {
                        if (control.Command != null)
                        {
                            ((ICommandTarget)ServiceManager.Commands).UpdateCommand(control.Command, null);
                            if (control.Command.Visible)
                                visible = true;
                        }
                        else
                        {
                            // A child without a command always counts as visible.
                            visible = true;
                        }

                        // The loop stops at the first visible child, so later commands are not
                        // refreshed here.
                        if (visible)
                            break;
                    }

                    Visible = visible;
                }

                if (string.IsNullOrEmpty(Caption))
                {
                    // Falls back to the container's DisplayName only when no caption is set.
                    Caption = menu.DisplayName;
                }
            }
        }

        protected override void CreateBarItem()
        {
            MenuBarItem item = new MenuBarItem(GetManager().BarManager, string.Empty)
            {
                Id = GetManager().BarManager.GetNewItemId(),
                Tag = this
            };
            item.AddPopupHandler(new System.EventHandler<System.ComponentModel.CancelEventArgs>(OnMenuShowing));
            ((DevExpress.XtraBars.BarItem)item).ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(OnItemClick);

            GetManager().BarManager.Items.Add((DevExpress.XtraBars.BarItem)item);
            SetBarItem(item);
        }

        protected virtual void OnMenuShowing(object sender, CancelEventArgs e)
        {
            // Cancels the popup when the item is disabled, has no owner container, or the
            // container is empty.
            e.Cancel = !GetBarItem().Enabled || menu == null || menu.Controls.Count == 0;
        }

        protected virtual void OnItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            // The inClick flag skips nested activation while one is in progress, and finally
            // clears it even if activation throws.
            if (!inClick)
            {
                inClick = true;
                try
                {
                    GetManager().ActivateMenuItem(this);
                }
                finally
                {
                    inClick = false;
                }
            }
        }
    }
}
