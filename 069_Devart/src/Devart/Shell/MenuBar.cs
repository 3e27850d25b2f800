/*
 * Implements a drop-down menu that lives as a sub-menu control inside a named parent bar. The
 * constructor adds that control to the parent and keeps it as the native item, so visibility and
 * both link collections come from its DevExpress BarSubItem. The menu's own items are built only
 * on its first BeforePopup, which also refreshes command states and shortcuts and, for list
 * commands, rebuilds generated buttons. The shell's PopupMenuVisible flag is set when a menu opens
 * and cleared after a non-sub-menu click or a main menu close-up.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraBars;

namespace Devart.Shell
{
    internal class MenuBar : CommandBarBase
    {
        #region Fields

        protected string parentName;
        protected ICommand command;
        protected bool created;

        #endregion

        #region Constructors

        /// <summary>
        /// A null parent ends construction with OperationCanceledException. Caption and popup
        /// handlers are wired at once if the bar item exists, or later through BarItemCreated.
        /// </summary>
        public MenuBar(BarManager barManager, ICommandBar parentMenu, string name, string displayName, int position, ICommand command, Guid id)
            : base(barManager, CommandBarType.Menu, name, displayName, id)
        {
            if (parentMenu == null)
            {
                throw new OperationCanceledException();
            }

            this.command = command;
            this.parentName = parentMenu.Name;
            SubMenuControl subMenuControl = parentMenu.AddControl(command, CommandBarControlType.SubMenu, position) as SubMenuControl;
            subMenuControl.SetSubMenu(this);

            if (subMenuControl.Created)
            {
                subMenuControl_BarItemCreated(subMenuControl, EventArgs.Empty);
            }
            else
            {
                subMenuControl.BarItemCreated += subMenuControl_BarItemCreated;
            }

            if (parentName == "CRMainMenu")
            {
                ((BarSubItem)subMenuControl.BarItem).CloseUp += menuBar_CloseUp;
            }

            nativeItem = subMenuControl;
        }

        #endregion

        public override string ParentName
        {
            get
            {
                return this.parentName;
            }
        }

        public override bool Visible
        {
            get
            {
                return ((SubMenuControl)this.nativeItem).Visible;
            }
            set
            {
                ((SubMenuControl)this.nativeItem).Visible = value;
            }
        }

        public override LinksInfo LinksPersistInfo
        {
            get
            {
                return ((BarSubItem)((SubMenuControl)this.nativeItem).BarItem).LinksPersistInfo;
            }
        }

        public override BarItemLinkCollection BarItemLinks
        {
            get
            {
                return ((BarSubItem)((SubMenuControl)this.nativeItem).BarItem).ItemLinks;
            }
        }

        /// <summary>
        /// Unlike the base, this is a flag set on the first BeforePopup, so controls added earlier
        /// get no items until the menu first opens.
        /// </summary>
        protected override bool Created => created;

        /// <summary>
        /// Only buttons and nested sub-menus are supported; any other type throws ArgumentException
        /// before anything is added.
        /// </summary>
        protected override IInternalBarControl CreateBarControl(ICommand command, CommandBarControlType type, int position)
        {
            IInternalBarControl control;
            switch (type)
            {
                case CommandBarControlType.Button:
                    control = new CommandBarButton(this, type, command, position);
                    break;
                case CommandBarControlType.SubMenu:
                    control = new PopupSubMenuControl(this, type, command, position);
                    break;
                default:
                    throw new ArgumentException(string.Format(CultureInfo.CurrentCulture, "Controls of type '{0}' are not supported.", type.ToString()));
            }

            return control;
        }

        /// <summary>
        /// Replaces the per-control removal of the base: all links of the sub item are cleared at
        /// once, then this menu's entry is removed from its parent, which is how Delete takes the
        /// menu out of the parent bar.
        /// </summary>
        protected override void ClearLinks()
        {
            SubMenuControl nativeSubMenu = (SubMenuControl)nativeItem;
            ((BarSubItem)nativeSubMenu.BarItem).ClearLinks();
            ICommandBar pBar = ServiceManager.CommandBars[this.parentName];
            if (pBar != null)
            {
                pBar.RemoveControl(nativeSubMenu);
            }
        }

        /// <summary>
        /// The finally block clears the popup flag even if the command throws, unless the clicked
        /// control is a sub-menu control.
        /// </summary>
        public override void OnItemClicked(IInternalBarControl control)
        {
            try
            {
                base.OnItemClicked(control);
            }
            finally
            {
                if (!(control is PopupSubMenuControl))
                {
                    ((CommandBarService)ServiceManager.CommandBars).PopupMenuVisible = false;
                }
            }
        }
        
        /// <summary>
        /// Clears the popup flag only when no link is pressed at close-up time.
        /// </summary>
        private void menuBar_CloseUp(object sender, EventArgs e)
        {
            //Working only for main menu
            if (barManager.SelectionInfo.PressedLink == null)
            {
                ((CommandBarService)ServiceManager.CommandBars).PopupMenuVisible = false;
            }
        }

        /// <summary>
        /// An empty display name leaves the caption as it is; the BarSubItem takes the menu name
        /// and the popup handlers.
        /// </summary>
        private void subMenuControl_BarItemCreated(object sender, EventArgs e)
        {
            SubMenuControl smc = (SubMenuControl)sender;

            if (!string.IsNullOrEmpty(this.displayName))
            {
                smc.Caption = this.displayName;
            }

            BarSubItem subItem = (BarSubItem)smc.BarItem;
            subItem.Name = this.name;
            subItem.Popup += subMenu_Popup;
            subItem.BeforePopup += subMenu_BeforePopup;
        }

		/// <summary>
		/// created is set before CreateControls because CreateControlItem returns early while
		/// Created is false; in the other order nothing would be linked.
		/// </summary>
		protected virtual void subMenu_BeforePopup(object sender, EventArgs e)
		{
			if (!this.created)
			{
				this.created = true;
				this.CreateControls();
			}

			((CommandBarService)ServiceManager.CommandBars).PopupMenuVisible = true;
			this.UpdateControls();
			this.UpdateShortcuts();

			// Buttons from an earlier opening are found by their Group.Name name and disposed, all
			// links are cleared, and buttons are rebuilt from Items.
			if (this.command is IListCommand)
			{
				IListCommand listCmd = (IListCommand)this.command;

				if (listCmd.FillItems)
				{

					BarSubItem pSubItem = (BarSubItem)sender;
					for (int j = pSubItem.ItemLinks.Count - 1; j >= 0; j--)
					{
						BarItem oldItem = pSubItem.ItemLinks[j].Item;
						if (oldItem is BarButtonItem && oldItem.Name == command.Group + "." + command.Name)
						{
							oldItem.Dispose();
						}
					}
					pSubItem.ClearLinks();

					bool newGroup = false;
					// The index counts separators too: for A, MenuItemSeparator, B with
					// SelectedIndex 2, B is checked and begins a new group.
					for (int i = 0; i < listCmd.Items.Length; i++)
					{
						IListCommandItem listItem = listCmd.Items[i];
						if (listItem.Text.Equals("MenuItemSeparator"))
						{
							newGroup = true;
							continue;
						}

						BarButtonItem item = new BarButtonItem(this.barManager, listItem.Text);

						item.Name = command.Group + "." + command.Name;
						item.Id = this.BarManager.GetNewItemId();
						// listItem is declared inside the loop body, so each handler passes its
						// own item.
						item.ItemClick += delegate (object s, ItemClickEventArgs ea) { ServiceManager.Commands.InvokeCommand(command, listItem); };

						if (i == listCmd.SelectedIndex)
						{
							item.ButtonStyle = BarButtonStyle.Check;
							item.Down = true;
						}

                        if (newGroup)
                        {
                            pSubItem.AddItem(item).BeginGroup = true;
                            newGroup = false;
                        }
                        else
                        {
                            pSubItem.AddItem(item);
                        }
					}
				}
			}
        }

		protected virtual void subMenu_Popup(object sender, EventArgs e)
		{
			foreach (BarCustomContainerItemLink l in ((BarCustomContainerItem)sender).Links)
			{
				if (l.SubControl != null) l.SubControl.LayoutChanged();
			}

			this.OnPopup();
		}
	}
}
