/*
 * Builds a popup menu that hangs off a sub item of another bar and fills it lazily. The
 * constructor asks the owner bar for a Popup control, links that PopupPresenter to this menu, and
 * hooks the sub item's BeforePopup and Popup events once the popup exists. The menu's controls are
 * created on the first BeforePopup, and on every opening they are updated and refreshed. A
 * ListView command's items are rebuilt as buttons each time the menu opens. The command-bar
 * service's PopupMenuVisible flag is set while the menu is open and cleared after an item runs or
 * the main menu closes without a pressed link.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

using DevExpress.XtraBars;

using Devart.Shell;

namespace RP {
	#region Popup Presenter - BarManager

	/// <summary>
	/// Presents a popup menu hosted by a sub item of another bar.
	/// </summary>
	internal class PopupMenuPresenter : BarPresenter {
		protected string ownerName;
		protected ICommand command;
		/// <summary>
		/// Set on the first BeforePopup so controls are created only once; IsCreated reports it.
		/// </summary>
		protected bool created;
		/// <summary>
		/// Buttons built for list items, kept so the next opening can remove them from the manager
		/// before building new ones.
		/// </summary>
		private readonly List<BarItem> listButtons = new List<BarItem>();

		#region Constructors - General

		/// <summary>
		/// Initializes a new instance of the <see cref="PopupMenuPresenter"/> class. 
		/// </summary>
		/// <param name="manager">Form's controls manager.</param>
		/// <param name="owner">Bar presenter that hosts the popup menu.</param>
		/// <param name="name">Popup menu's name.</param>
		/// <param name="text">Popup menu's text.</param>
		/// <param name="position">Position of the popup menu in its owner.</param>
		/// <param name="command">Underlying command.</param>
		/// <param name="id">Popup menu's id.</param>
		public PopupMenuPresenter(BarManager manager, IBarPresenter owner, string name, string text, int position, ICommand command, Guid id) : base(manager, CommandBarType.MenuBar, name, text, id) {
			// A null owner stops construction with OperationCanceledException.
			if (owner == null)
				throw new OperationCanceledException();

			this.command = command;
			ownerName = owner.Name;

			// Relies on the owner returning a PopupPresenter for a Popup control; otherwise popup
			// is null and the next line throws.
			PopupPresenter popup = owner.CreateControl(command, CommandBarControlType.Popup, position) as PopupPresenter;
			popup.SetMenu(this);
			// If the popup already exists, its sub item is configured now; otherwise the handler
			// waits for the popup's created event.
			if (popup.IsCreated())
				OnPopupCreated(popup, EventArgs.Empty);
			else
				popup.AddCreatedHandler(new EventHandler(OnPopupCreated));

			// Only menus owned by the bar named "CRMainMenu" clear PopupMenuVisible on close-up.
			if (ownerName == "CRMainMenu")
				((BarSubItem)popup.GetBarItem()).CloseUp += new EventHandler(OnCloseUp);

			// control holds the PopupPresenter rather than the sub item; the overrides below go
			// through it to reach the BarSubItem.
			control = popup;
		}

		#endregion

		#region Public Properties

		public override string GetOwnerName() {
			return ownerName;
		}

		public override bool Visible {
			get { return ((PopupPresenter)control).Visible; }
			set { ((PopupPresenter)control).Visible = value; }
		}

		public override LinksInfo GetLinksInfo() {
			return ((BarSubItem)((PopupPresenter)control).GetBarItem()).LinksPersistInfo;
		}

		public override BarItemLinkCollection GetLinks() {
			return ((BarSubItem)((PopupPresenter)control).GetBarItem()).ItemLinks;
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// The finally block clears PopupMenuVisible even when the item throws, except for a nested
		/// popup, whose submenu stays open.
		/// </summary>
		public override void ExecuteItem(PresentationItem item) {
			try {
				base.ExecuteItem(item);
			} finally {
				if (!(item is NestedPopupPresenter))
					((CommandBarService)ServiceManager.CommandBars).PopupMenuVisible = false;
			}
		}

		#endregion

		#region Protected Methods

		protected override bool IsCreated() {
			return created;
		}

		protected override PresentationItem CreateBarItem(ICommand command, CommandBarControlType type, int position) {
			PresentationItem item;
			switch (type) {
				case CommandBarControlType.Button:
					item = new BarButtonPresenter(this, type, command, position);
					break;
				case CommandBarControlType.Popup:
					item = new NestedPopupPresenter(this, type, command, position);
					break;
				default:
					throw new ArgumentException(String.Format(CultureInfo.CurrentCulture, "Controls of type '{0}' are not supported.", type.ToString()));
			}

			return item;
		}

		protected override void InternalClear() {
			PopupPresenter popup = (PopupPresenter)control;
			((BarSubItem)popup.GetBarItem()).ClearLinks();

			// The owner is looked up by name when clearing; if it no longer exists, the popup
			// control is not removed from it.
			IBarPresenter owner = ((CommandBarService)ServiceManager.CommandBars).FindPresenter(ownerName);
			if (owner != null)
				owner.RemoveControl(popup);
		}

		protected virtual void OnBeforePopup(object sender, EventArgs e) {
			if (!created) {
				created = true;
				CreateControls();
			}

			((CommandBarService)ServiceManager.CommandBars).PopupMenuVisible = true;
			// Runs on every opening, not just the first, so states reflect the current context.
			UpdateControls();
			RefreshItems();

			// For a ListView command, the sub item's links are replaced by its items each time the
			// menu opens.
			ListView list = command as ListView;
			if (list != null)
				LoadListItems((BarSubItem)sender, list);
		}

		protected virtual void OnPopup(object sender, EventArgs e) {
			// Each link's open sub-control redoes its layout before the menu's item layout is
			// updated.
			foreach (BarCustomContainerItemLink link in ((BarItem)sender).Links) {
				if (link.SubControl != null)
					link.SubControl.LayoutChanged();
			}

			UpdateItemsLayout();
		}

		#endregion

		#region Private Methods

		private void LoadListItems(BarSubItem subItem, ListView list) {
			// Items must load synchronously because the buttons are built right after LoadItems
			// returns.
			if (list.LoadAsync)
				throw new NotSupportedException("Async loading is not supported for popup menus");

			list.LoadItems();
			subItem.ClearLinks();
			// Old buttons are removed from the manager as well as unlinked, so repeated openings
			// don't pile up items.
			foreach (BarItem oldButton in listButtons)
				barManager.Items.Remove(oldButton);
			listButtons.Clear();

			bool beginGroup = false;
			foreach (object listItem in list.Items) {
				string caption = listItem.ToString();
				// A "MenuItemSeparator" entry adds no button but makes the next real item begin a
				// group. For example, A, separator, B puts a divider between A and B; consecutive
				// separators act as one, and a trailing one has no effect.
				if (caption.Equals("MenuItemSeparator")) {
					beginGroup = true;
				} else {
					BarButtonItem button = new BarButtonItem(barManager, caption);
					listButtons.Add(button);
					button.Name = command.Group + "." + command.Name;
					button.Id = BarManager.GetNewItemId();
					// Each button invokes the menu's command through the command service, passing
					// its own list item as extra info.
					button.ItemClick += (s, ea) => ((ICommandTarget)ServiceManager.Commands).InvokeCommand(command, listItem);

					// Compared by reference, the selected item's button is shown as checked.
					if (listItem == list.SelectedItem) {
						button.ButtonStyle = BarButtonStyle.Check;
						button.Down = true;
					}

					if (beginGroup) {
						subItem.AddItem(button).BeginGroup = true;
						beginGroup = false;
					} else {
						subItem.AddItem(button);
					}
				}
			}
		}

		private void OnCloseUp(object sender, EventArgs e) {
			// Clears the flag only when no link was pressed; when an item was clicked, ExecuteItem
			// clears it instead.
			if (barManager.SelectionInfo.PressedLink == null)
				((CommandBarService)ServiceManager.CommandBars).PopupMenuVisible = false;
		}

		private void OnPopupCreated(object sender, EventArgs e) {
			PopupPresenter popup = (PopupPresenter)sender;
			// A non-empty DisplayName becomes the popup's caption; the sub item is also named
			// after this presenter.
			if (!string.IsNullOrEmpty(DisplayName))
				popup.Caption = DisplayName;

			BarSubItem subItem = (BarSubItem)popup.GetBarItem();
			subItem.Name = Name;
			subItem.Popup += new EventHandler(OnPopup);
			subItem.BeforePopup += new EventHandler(OnBeforePopup);
		}

		#endregion
	}

	#endregion
}
