/*
 * Control backed by a DevExpress BarSubItem that opens a submenu bar. CreateItem builds the item,
 * registers it in the BarManager's Items and hooks the can-open and click events. After
 * SetSubMenuBar links the submenu, UpdateState derives enabled and visible from the submenu's
 * controls when there is no command, and fills an empty caption from the submenu's DisplayName.
 * The menu opens only when the item is enabled and the submenu has controls.
 */
namespace rc
{
    using Devart.Shell;
    using DevExpress.XtraBars;

    internal class CommandBarSubItem : CommandBarControl
    {
        private PopupCommandBarBase subMenuBar;

        public CommandBarSubItem(nH parent, CommandBarControlType type, ICommand command, int position) : base(parent, type, command, position)
        {
        }

        public override void UpdateState(bool full)
        {
            base.UpdateState(full);
            // A full update renames the item after its command and copies the hint into
            // Description.
            if (full && (this.GetItem() != null))
            {
                if (base.Command != null)
                {
                    this.GetItem().Name = base.Command.Group + "." + base.Command.Name;
                }
                this.GetItem().Description = this.GetItem().Hint;
            }
            if (this.subMenuBar != null)
            {
                // Without a command, the item is enabled when the submenu has any control. It is
                // visible if some child has no command, or has a command that is visible after the
                // command service updates it. The loop stops at the first such child, so later
                // commands are not updated. An empty submenu leaves the item disabled and hidden.
                if (base.Command == null)
                {
                    this.Enabled = this.subMenuBar.Controls.Count > 0;
                    bool anyVisible = false;
                    foreach (CommandBarControl current in this.subMenuBar.Controls)
                    {
                        if (current.Command != null)
                        {
                            ((ICommandTarget) ServiceManager.Commands).UpdateCommand(current.Command, null);
                            if (current.Command.Visible)
                            {
                                anyVisible = true;
                            }
                        }
                        else
                        {
                            anyVisible = true;
                        }
                        if (anyVisible)
                        {
                            break;
                        }
                    }
                    this.Visible = anyVisible;
                }
                // A caption set by the command wins; the submenu's DisplayName only fills an empty
                // one.
                if (string.IsNullOrEmpty(base.Caption))
                {
                    base.Caption = this.subMenuBar.DisplayName;
                }
            }
        }

        internal void SetSubMenuBar(nH subMenuBar)
        {
            this.subMenuBar = (PopupCommandBarBase) subMenuBar;
        }

        protected virtual void OnCanOpenMenu(BarCustomContainerItem item, ref bool canOpen)
        {
            // The menu opens only for an enabled item whose linked submenu has at least one
            // control.
            canOpen = base.GetItem().Enabled && ((this.subMenuBar != null) && (this.subMenuBar.Controls.Count > 0));
        }

        protected virtual void OnItemClick(object sender, ItemClickEventArgs e)
        {
            // Same guard as in CommandBarButton: a click during a running invocation is ignored,
            // and the flag is reset even if kNu9 throws.
            if (!this.invoking)
            {
                this.invoking = true;
                try
                {
                    this.GetParent().kNu9(this);
                }
                finally
                {
                    this.invoking = false;
                }
            }
        }

        protected override void CreateItem()
        {
            BarSubItem item = new BarSubItem(base.GetParent().BarManager, string.Empty);
            item.Id = base.GetParent().BarManager.GetNewItemId();
            item.Tag = this;
            item.CanOpenMenuEvent += new CanOpenMenuEventHandler(this.OnCanOpenMenu);
            item.ItemClick += new ItemClickEventHandler(this.OnItemClick);
            base.GetParent().BarManager.Items.Add(item);
            this.SetItem(item);
        }
    }
}
