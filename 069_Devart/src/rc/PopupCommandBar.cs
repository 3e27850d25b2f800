/*
 * Popup submenu bar that lives in a host bar as a CommandBarSubItem. The constructor asks the
 * host's Pzb for a Popup control, links it back with SetSubMenuBar and wires popup events as soon
 * as the sub item's BarSubItem exists. Its own controls are built lazily on the first BeforePopup.
 * Each opening sets the command bar service's PopupMenuVisible flag, updates the controls and, for
 * an IPopupListCommand, rebuilds list buttons. kNu9 and closing the main menu clear the flag, and
 * PNZR clears the links and hands the sub item back to the host bar found by name.
 */
namespace rc
{
    using Devart.Shell;
    using DevExpress.XtraBars;
    using DevExpress.XtraBars.Controls;
    using System;
    using System.Collections.Generic;
    using System.Globalization;

    internal class PopupCommandBar : PopupCommandBarBase
    {
        /// <summary>
        /// Host name kept for Xzl, the main-menu check and the FVL lookup in PNZR.
        /// </summary>
        protected string hostBarName;
        protected ICommand command;
        protected bool controlsCreated;
        private readonly List<BarItem> listItems = new List<BarItem>();

        public PopupCommandBar(BarManager manager, nH hostBar, string name, string displayName, int position, ICommand command, Guid id) : base(manager, CommandBarType.Popup, name, displayName, id)
        {
            // A missing host throws OperationCanceledException rather than ArgumentNullException.
            if (hostBar == null)
            {
                throw new OperationCanceledException();
            }
            this.command = command;
            this.hostBarName = hostBar.Name;
            // The "as" cast gives null for anything but a CommandBarSubItem, and the next line
            // then throws.
            CommandBarSubItem item = hostBar.Pzb(command, CommandBarControlType.Popup, position) as CommandBarSubItem;
            item.SetSubMenuBar(this);
            // Handlers are wired now if the item already exists; otherwise ItemCreated wires them
            // later.
            if (item.IsItemCreated())
            {
                this.OnItemCreated(item, EventArgs.Empty);
            }
            else
            {
                item.ItemCreated += new EventHandler(this.OnItemCreated);
            }
            // Only a bar hosted in "CRMainMenu" watches CloseUp to clear the popup-visible flag.
            if (this.hostBarName == "CRMainMenu")
            {
                ((BarSubItem) item.GetItem()).CloseUp += new EventHandler(this.OnMainMenuCloseUp);
            }
            // dgL holds the sub item; lNuN, eNuZ, PNZR and Visible cast it back.
            this.dgL = item;
        }

        protected virtual void OnBeforePopup(object sender, EventArgs e)
        {
            // Controls are built once through VNuP; later openings only refresh them through
            // UpdateControls and NPU.
            if (!this.controlsCreated)
            {
                this.controlsCreated = true;
                base.VNuP();
            }
            ((IPopupBarService) ServiceManager.CommandBars).PopupMenuVisible = true;
            this.UpdateControls();
            base.NPU();
            if (this.command is IPopupListCommand)
            {
                this.FillListItems((BarSubItem) sender, (IPopupListCommand) this.command);
            }
        }

        protected virtual void OnPopup(object sender, EventArgs e)
        {
            // Each open submenu control lays itself out again before SPQ runs.
            foreach (BarCustomContainerItemLink link in ((BarItem) sender).Links)
            {
                if (link.SubControl != null)
                {
                    link.SubControl.LayoutChanged();
                }
            }
            this.SPQ();
        }

        public override string Xzl() => 
            this.hostBarName;

        public override LinksInfo lNuN() => 
            ((BarLinkContainerItem) ((BarSubItem) ((CommandBarSubItem) this.dgL).GetItem())).LinksPersistInfo;

        /// <summary>
        /// Loading is synchronous only. Old links and the buttons made by the previous opening are
        /// removed from bg6.Items first, so repeated openings do not pile up buttons. Items whose
        /// ToString is "MenuItemSeparator" only mark BeginGroup on the next button. Runs of
        /// separators collapse into one, and a trailing separator adds nothing. [A, separator, B]
        /// gives buttons A and B with a group line before B.
        /// </summary>
        private void FillListItems(BarSubItem subItem, IPopupListCommand listCommand)
        {
            if (listCommand.LoadAsync)
            {
                throw new NotSupportedException("Async loading is not supported for popup menus");
            }
            listCommand.LoadItems(System.Threading.CancellationToken.None);
            subItem.ClearLinks();
            foreach (BarItem oldItem in listItems)
                bg6.Items.Remove(oldItem);
            listItems.Clear();
            bool separatorPending = false;
            foreach (object current in listCommand.Items)
            {
                // The click lambda captures this item and passes it as the invoke argument.
                object listItem = current;
                string caption = listItem.ToString();
                if (caption.Equals("MenuItemSeparator"))
                {
                    separatorPending = true;
                }
                else
                {
                    BarButtonItem item = new BarButtonItem(bg6, caption) {
                        Name = this.command.Group + "." + this.command.Name,
                        Id = BarManager.GetNewItemId()
                    };
                    listItems.Add(item);
                    item.ItemClick += (s, ea) => ((ICommandTarget) ServiceManager.Commands).InvokeCommand(this.command, listItem);
                    // The selected item is matched by reference; its button is shown checked and
                    // pressed.
                    if (listItem == listCommand.SelectedItem)
                    {
                        item.ButtonStyle = BarButtonStyle.Check;
                        item.Down = true;
                    }
                    if (separatorPending)
                    {
                        subItem.AddItem(item).BeginGroup = true;
                        separatorPending = false;
                    }
                    else
                    {
                        subItem.AddItem(item);
                    }
                }
            }
        }

        public override BarItemLinkCollection eNuZ() => 
            ((BarCustomContainerItem) ((BarSubItem) ((CommandBarSubItem) this.dgL).GetItem())).ItemLinks;

        /// <summary>
        /// Tells the base class whether the lazy control build has happened.
        /// </summary>
        protected override bool JNZw() => 
            this.controlsCreated;

        /// <summary>
        /// Runs the control's command, then clears the popup-visible flag even if invoking throws;
        /// a nested popup control (PopupSubItem) leaves it set because its menu is still open.
        /// </summary>
        public override void kNu9(YU control)
        {
            try
            {
                base.kNu9(control);
            }
            finally
            {
                // The flag stays set after a PopupSubItem runs, because its menu is still open.
                if (!(control is PopupSubItem))
                {
                    ((IPopupBarService) ServiceManager.CommandBars).PopupMenuVisible = false;
                }
            }
        }

        private void OnMainMenuCloseUp(object sender, EventArgs e)
        {
            // Closing the main menu clears the flag only when no link is pressed; otherwise it
            // stays set.
            if (bg6.SelectionInfo.PressedLink == null)
            {
                ((IPopupBarService) ServiceManager.CommandBars).PopupMenuVisible = false;
            }
        }

        protected override YU XNZ2(ICommand command, CommandBarControlType type, int position)
        {
            // Only BarButton (a CommandBarButton) and Popup (a PopupSubItem) are built here. Any
            // other type throws ArgumentException naming the type.
            switch (type)
            {
                case CommandBarControlType.BarButton:
                    return new CommandBarButton(this, type, command, position);
                case CommandBarControlType.Popup:
                    return new PopupSubItem(this, type, command, position);
                default:
                    throw new ArgumentException(string.Format(CultureInfo.CurrentCulture, "Controls of type '{0}' are not supported.", new object[] { type.ToString() }));
            }
        }

        private void OnItemCreated(object sender, EventArgs e)
        {
            // A non-empty DisplayName becomes the caption. The item is then named after this bar,
            // replacing the "Group.Name" set by SetItem, and the popup handlers are attached.
            CommandBarSubItem item = (CommandBarSubItem) sender;
            if (!string.IsNullOrEmpty(base.DisplayName))
            {
                item.Caption = base.DisplayName;
            }
            BarSubItem subItem = (BarSubItem) item.GetItem();
            ((BarItem) subItem).Name = base.Name;
            ((BarCustomContainerItem) subItem).Popup += new EventHandler(this.OnPopup);
            ((BarCustomContainerItem) subItem).BeforePopup += new EventHandler(this.OnBeforePopup);
        }

        protected override void PNZR()
        {
            // The sub item's links are cleared, then it is handed to the host bar found by name,
            // if that bar still exists.
            CommandBarSubItem item = (CommandBarSubItem) this.dgL;
            ((BarLinkContainerItem) item.GetItem()).ClearLinks();
            nH nh = ((IPopupBarService) ServiceManager.CommandBars).FVL(this.hostBarName);
            if (nh != null)
            {
                nh.Yzv((CommandBarControl) item);
            }
        }

        /// <summary>
        /// Visibility belongs to the sub item that represents this bar in its host.
        /// </summary>
        public override bool Visible
        {
            get => 
                ((CommandBarSubItem) this.dgL).Visible;
            set => 
                ((CommandBarSubItem) this.dgL).Visible = value;
        }
    }
}
