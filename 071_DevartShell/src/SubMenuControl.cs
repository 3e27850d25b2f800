/*
 * Represents a submenu entry as a DevExpress BarSubItem tied to a command bar given through
 * SetSubMenu. UpdateState names the item after its command, enables an entry without a command
 * only when the submenu has controls, and uses the submenu's display name when no caption is set.
 * The menu opens only when the item is enabled and the submenu has controls; clicks go to the
 * parent bar.
 */
using DevExpress.XtraBars;

namespace Devart.Shell
{
    internal class SubMenuControl : BarControlBase
    {
        private ICommandBar subMenu;
        
        public SubMenuControl(IInternalCommandBar parentBar, CommandBarControlType type, ICommand command, int position) 
            : base(parentBar, type, command, position)
        { }

        public override void UpdateState(bool byDefault)
        {
            base.UpdateState(byDefault);

            // A default update also copies the hint into the description.
            if (byDefault && this.barItem != null)
            {
                if (this.command != null)
                    this.barItem.Name = this.command.Group + "." + this.command.Name;
                this.barItem.Description = this.barItem.Hint;
            }
            if (this.subMenu != null)
            {
                if (command == null)
                    this.Enabled = this.subMenu.Controls.Count > 0;
                if (string.IsNullOrEmpty(this.Caption))
                    this.Caption = this.subMenu.DisplayName;
            }
        }

        internal void SetSubMenu(ICommandBar commandBar)
        {
            this.subMenu = commandBar;
        }

        protected override void CreateBarItem()
        {
            BarSubItem item = new BarSubItem(parentBar.BarManager, "");
            item.Id = parentBar.BarManager.GetNewItemId();
            item.Tag = this;
            item.CanOpenMenuEvent += Button_CanOpenMenu;
            item.ItemClick += Button_Click;
            parentBar.BarManager.Items.Add(item);
            this.BarItem = item;
        }

        protected virtual void Button_CanOpenMenu(BarCustomContainerItem item, ref bool canOpen)
        {
            canOpen = barItem.Enabled && this.subMenu != null && this.subMenu.Controls.Count > 0;
        }

        protected virtual void Button_Click(object sender, ItemClickEventArgs e)
        {
            // The executing flag drops clicks that arrive while the parent bar is still handling
            // this one.
            if (!executing)
            {
                executing = true;
                try
                {
                    parentBar.OnItemClicked(this);
                }
                finally
                {
                    executing = false;
                }
            }
        }
    }
}
