using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using Devart.IoC;

namespace Devart.Shell.Compare
{
	/// <summary>
	/// Defines methods for displaying context menu.
	/// </summary>
	public class ContextMenuService : IContextMenuService
	{
		private readonly IocServiceProvider serviceProvider;
		private int openedContextMenuCount;


		#region Constructors
		public ContextMenuService(IocServiceProvider serviceProvider)
		{
			this.serviceProvider = serviceProvider;
		}
		#endregion Constructors


		#region Public Methods

		/// <summary>
		/// Occurs when the application need to show context menu.
		/// </summary>
		/// <param name="hostControl">
		/// Host control.
		/// </param>
		/// <param name="menuInfo">
		/// Structure that describes context menu content.
		/// </param>
		/// <param name="x">
		/// Position of the menu by horizontal.
		/// </param>
		/// <param name="y">
		/// Position of the menu by vertical.
		/// </param>
		/// <param name="shortcutProvider">
		/// Shortcut provider.
		/// </param>
		public void ShowContextMenu(Control hostControl, ContextMenuInfo menuInfo, int x, int y, IShortcutProvider shortcutProvider)
		{
			// Any exception while building or showing the menu goes to ReportError, which rethrows
			// it unless the operation-failed provider marks it handled.
			try
			{
				ContextMenuStrip contextMenuStrip = new ContextMenuStrip();
				ImageList imageList = new ImageList();
				imageList.ColorDepth = ColorDepth.Depth32Bit;
				imageList.ImageSize = new Size(16, 16);
				// The strip is cut into 16x16 images, so ContextMenuItemInfo.ImageIndex counts
				// 16-pixel tiles from the left of StripImages.
				imageList.Images.AddStrip(menuInfo.StripImages);
				contextMenuStrip.ImageList = imageList;

				foreach (ContextMenuItemInfo itemInfo in menuInfo.Items)
				{
					ToolStripItem menuItem = GetToolStripMenuItem(itemInfo, shortcutProvider);
					if (menuItem != null)
						contextMenuStrip.Items.Add(menuItem);
				}

				// A menu whose items were all null is never shown and never subscribes to
				// Opened/Closed, so the open counter is untouched.
				if (contextMenuStrip.Items.Count > 0)
				{
					contextMenuStrip.Opened += contextMenuStrip_Opened;
					contextMenuStrip.Closed += contextMenuStrip_Closed;

					// With a host control, x and y are client coordinates of that control; without
					// one they are screen coordinates.
					if (hostControl != null)
						contextMenuStrip.Show(hostControl, x, y);
					else
						contextMenuStrip.Show(x, y);
				}
				else
				{
					contextMenuStrip.Dispose();
					imageList.Dispose();
				}
			}
			catch (Exception error)
			{
				ReportError(error);
			}
		}

		/// <summary>
		/// Occurs when the application need to show context menu.
		/// </summary>
		/// <param name="menuInfo">
		/// Structure that describes context menu content.
		/// </param>
		/// <param name="x">
		/// Position of the menu by horizontal.
		/// </param>
		/// <param name="y">
		/// Position of the menu by vertical.
		/// </param>
		/// <param name="shortcutProvider">
		/// Shortcut provider.
		/// </param>
		public void ShowContextMenu(ContextMenuInfo menuInfo, int x, int y, IShortcutProvider shortcutProvider)
		{
			this.ShowContextMenu(null, menuInfo, x, y, shortcutProvider);
		}
		#endregion Public Methods


		#region Public Properties

		/// <summary>
		/// Checks whether a context menu is shown.
		/// </summary>
		public bool IsContextMenuShown
		{
			// Opened and Closed move the counter by one each, so nested or overlapping menus keep
			// it above zero until the last one closes.
			get { return openedContextMenuCount > 0; }
		}
		#endregion Public Properties


		#region Private Methods

		private IOperationFailedProvider GetOperationFailedProvider()
		{
			if (this.serviceProvider.CanResolve(typeof(IOperationFailedProvider)))
				return this.serviceProvider.Resolve<IOperationFailedProvider>();
			else
				return null;
		}

		/// <summary>
		/// Gets tool strip menu item.
		/// </summary>
		/// <param name="itemInfo">Menu item info.</param>
		/// <param name="shortcutProvider">Shortcut provider.</param>
		/// <returns>Tool strip menu item.</returns>
		private ToolStripItem GetToolStripMenuItem(ContextMenuItemInfo itemInfo, IShortcutProvider shortcutProvider)
		{
			if (itemInfo == null)
				return null;

			// Explorer and separator items are checked first and get no Tag or click handler;
			// every other kind becomes a plain menu item.
			if (itemInfo is ExplorerContextMenuItemInfo)
			{
				ExplorerContextMenuItemInfo itemInfoEx = (ExplorerContextMenuItemInfo)itemInfo;
				return new ExplorerToolStripMenuItem(itemInfoEx.ItemPaths);
			}
			else if (itemInfo is SeparatorContextMenuItemInfo)
			{
				return new ToolStripSeparator();
			}
			else
			{
				ToolStripMenuItem menuItem = new ToolStripMenuItem();
				menuItem.Text = itemInfo.Name;
				menuItem.ImageIndex = itemInfo.ImageIndex;
				// The click handlers read the item info back from Tag, so Tag must keep the
				// original info object.
				menuItem.Tag = itemInfo;

				if (itemInfo is ActionContextMenuItemInfo)
				{
					ActionContextMenuItemInfo actionItemInfo = itemInfo as ActionContextMenuItemInfo;
					menuItem.Enabled = actionItemInfo.Enabled;
					// Shortcut text is looked up by the action's runtime type; with no provider
					// the shortcut column stays hidden.
					menuItem.ShowShortcutKeys = shortcutProvider != null;
					if (shortcutProvider != null)
						menuItem.ShortcutKeyDisplayString = shortcutProvider.GetShortcut(actionItemInfo.Action.GetType());
					menuItem.Click += menuItem_Click;
				}

				// These are separate ifs rather than else-ifs, so an info of more than one kind
				// gets every matching setting and handler.
				if (itemInfo is CustomActionContextMenuItemInfo)
				{
					CustomActionContextMenuItemInfo actionItemInfo = itemInfo as CustomActionContextMenuItemInfo;
					menuItem.Enabled = actionItemInfo.EnabledState;
					menuItem.Checked = actionItemInfo.CheckedState;
					menuItem.Click += menuItem_ClickCustom;
				}

				// Children go through the same conversion recursively, and null children are
				// skipped.
				if (itemInfo is ParentContextMenuItemInfo)
					foreach (ContextMenuItemInfo subItemInfo in (itemInfo as ParentContextMenuItemInfo).Items)
					{
						ToolStripItem subMenuItem = GetToolStripMenuItem(subItemInfo, shortcutProvider);
						if (subMenuItem != null)
							menuItem.DropDownItems.Add(subMenuItem);
					}

				return menuItem;
			}
		}

		/// <summary>
		/// Menu item click event handler.
		/// </summary>
		/// <param name="sender">Sender.</param>
		/// <param name="e">Event args.</param>
		private void menuItem_Click(object sender, EventArgs e)
		{
			try
			{
				ActionContextMenuItemInfo menuItemInfo = (sender as ToolStripMenuItem).Tag as ActionContextMenuItemInfo;
				// Enabled is checked again at click time, and Args being null picks the
				// parameterless Execute overload.
				if (menuItemInfo != null && menuItemInfo.Action != null && menuItemInfo.Enabled)
					if (menuItemInfo.Args != null)
						menuItemInfo.Action.Execute(menuItemInfo.Args);
					else
						menuItemInfo.Action.Execute();
			}
			catch (Exception error)
			{
				ReportError(error);
			}
		}

		/// <summary>
		/// Menu item click event handler for custom action.
		/// </summary>
		/// <param name="sender">Sender.</param>
		/// <param name="e">Event args.</param>
		private void menuItem_ClickCustom(object sender, EventArgs e)
		{
			try
			{
				CustomActionContextMenuItemInfo menuItemInfo = (sender as ToolStripMenuItem).Tag as CustomActionContextMenuItemInfo;
				if (menuItemInfo != null && menuItemInfo.InvokeMethod != null)
					menuItemInfo.InvokeMethod();
			}
			catch (Exception error)
			{
				ReportError(error);
			}
		}

		/// <summary>
		/// Show error.
		/// </summary>
		/// <param name="e">Exception.</param>
		private void ReportError(Exception e)
		{
			OperationFailedEventArgs args = new OperationFailedEventArgs(e);
			if (GetOperationFailedProvider() != null)
				GetOperationFailedProvider().ShowError(args);

			// Without a provider, Handled stays false and the exception is always rethrown to the
			// caller.
			if (!args.Handled)
				throw e;
		}

		private void contextMenuStrip_Opened(object sender, EventArgs e)
		{
			++openedContextMenuCount;
		}

		private void contextMenuStrip_Closed(object sender, ToolStripDropDownClosedEventArgs e)
		{
			--openedContextMenuCount;
			// Disposal is posted so that item click handlers still run after the menu closes.
			ContextMenuStrip strip = sender as ContextMenuStrip;
			if (strip != null && strip.IsHandleCreated)
				strip.BeginInvoke(new MethodInvoker(delegate
				{
					ImageList images = strip.ImageList;
					strip.Dispose();
					if (images != null)
						images.Dispose();
				}));
		}
		#endregion Private Methods


		/// <summary>
		/// Defines methods for displaying explorer context menu.
		/// </summary>
		private class ExplorerToolStripMenuItem : ToolStripMenuItem
		{
			private ExplorerMenuProvider explorerMenuProvider;

			#region Constructors

			/// <summary>
			/// Constructor.
			/// </summary>
			/// <param name="itemPaths">Paths of the items to show the explorer menu for.</param>
			public ExplorerToolStripMenuItem(List<string> itemPaths)
			{
				// The ampersand makes X the access key.
				this.Text = "E&xplorer";

				// The Explorer submenu is built only when every path exists as a file or
				// directory; otherwise the item is hidden.
				if (IsValidItemPaths(itemPaths))
				{
					explorerMenuProvider = new ExplorerMenuProvider(itemPaths);
				}

				if (explorerMenuProvider != null && explorerMenuProvider.IsValid)
				{
					// This placeholder gives the item an arrow so the drop-down can open; the real
					// shell menu is queried only on the first open.
					this.DropDownItems.Add("?");
					this.DropDownOpening += ExplorerMenuItem_DropDownOpening;
				}
				else
					this.Visible = false;
			}
			#endregion Constructors


			#region Private Methods

			/// <summary>
			/// Dynamically creates a menu when opening a submenu.
			/// </summary>
			/// <param name="sender">Event sender.</param>
			/// <param name="e">Event args.</param>
			private void ExplorerMenuItem_DropDownOpening(object sender, EventArgs e)
			{
				this.DropDownItems.Clear();
				CreateSubMenus(DropDownItems, explorerMenuProvider.QueryMenu());
				// Unsubscribing here means the shell menu is queried once and then reused on later
				// opens.
				this.DropDownOpening -= ExplorerMenuItem_DropDownOpening;
			}

			/// <summary>
			/// Recursively traverses the menu items tree and creates submenus.
			/// </summary>
			/// <param name="menuItems">Menu items collection.</param>
			/// <param name="subMenu">Sub menu items.</param>
			private void CreateSubMenus(ToolStripItemCollection menuItems, List<ExplorerMenuItem> subMenu)
			{
				foreach (ExplorerMenuItem item in subMenu)
				{
					if (item.Separator)
					{
						menuItems.Add(new ToolStripSeparator());
					}
					else
					{
						ToolStripMenuItem menu = new ToolStripMenuItem();
						menu.Text = item.Text;
						menu.Image = item.Image;
						menu.Enabled = item.Enable;
						menu.Checked = item.Checked;
						menu.Tag = item;
						// Only leaf items invoke a verb; items with children just open their
						// submenu.
						if (item.SubMenu.Count > 0)
							CreateSubMenus(menu.DropDownItems, item.SubMenu);
						else
							menu.Click += ExplorerMenuItem_Click;
						menuItems.Add(menu);
					}
				}
			}

			/// <summary>
			/// Calls an explorer verb.
			/// </summary>
			/// <param name="sender">Event sender.</param>
			/// <param name="e">Event args.</param>
			private void ExplorerMenuItem_Click(object sender, EventArgs e)
			{
				explorerMenuProvider.InvokeMenuItem((ExplorerMenuItem)((ToolStripMenuItem)sender).Tag);
			}

			/// <summary>
			/// Check that all item paths exist as files or directories.
			/// </summary>
			/// <param name="itemPaths">The list of item paths.</param>
			/// <returns>true if every item path exists; otherwise, false.</returns>
			private bool IsValidItemPaths(List<string> itemPaths)
			{
				// An empty list counts as valid.
				foreach (string sourceValue in itemPaths)
				{
					if (!File.Exists(sourceValue) && !Directory.Exists(sourceValue))
						return false;
				}

				return true;
			}
			#endregion Private Methods
		}
	}
}
