/*
 * Shows a context menu of commands on a DevExpress bar manager and routes clicks to the shell's
 * command bars service. Show builds a fresh popup with one button per command, each wrapped in a
 * CommandBarItem, and a click invokes the command with the selection and command target given at
 * construction. When the menu closes, handlers are detached and the created bar items are removed
 * from the manager and disposed, so repeated Show calls do not pile up items.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Resources;

using Microsoft.Win32;

using EnvDTE;
using EnvDTE80;
using Microsoft.VisualStudio.CommandBars;

using Devart.Shell;
using Devart.Shell.Controls;
using AddInCommandBars;
namespace PopupMenus
{
	internal class CommandPopupMenu
	{

		private DevExpress.XtraBars.PopupMenu popupMenu;
		private DevExpress.XtraBars.BarManager barManager;
		private ICollection selection;
		private ICommandTarget commandTarget;
		private List<CommandBarItem> items;


		public CommandPopupMenu(DevExpress.XtraBars.BarManager barManager, ICollection selection, ICommandTarget commandTarget)
		{
			this.barManager = barManager;
			this.selection = selection;
			this.commandTarget = commandTarget;
		}

		private void CreateItems(Dictionary<ICommand, CommandInfo> commands, DevExpress.XtraBars.BarManager manager)
		{
			items = new List<CommandBarItem>(commands.Count);
			DevExpress.XtraBars.BarButtonItem barButtonItem;
			DevExpress.XtraBars.BarItemLink itemLink;
			CommandBarItem item;
			foreach (KeyValuePair<ICommand, CommandInfo> current in commands)
			{
				barButtonItem = null;
				if (current.Value.ControlType == CommandBarControlType.Button)
				{
					barButtonItem = new DevExpress.XtraBars.BarButtonItem(manager, "");
				}
				else
				{
					// Only button commands are supported; any other control type throws here,
					// leaving the buttons already made for earlier commands in the menu.
					throw new NotSupportedException();
				}
				// The name joins group and name with a dot, so group Edit and name Copy give
				// Edit.Copy.
				barButtonItem.Name = current.Key.Group + "." + current.Key.Name;
				barButtonItem.Id = manager.GetNewItemId();
				barButtonItem.Caption = current.Key.Text;
				barButtonItem.Hint = current.Key.ToolTip;
				barButtonItem.Glyph = current.Key.Image;
				itemLink = popupMenu.ItemLinks.Add(barButtonItem);
				// Check style is set only for checked commands, before Down is assigned; unchecked
				// ones keep the default button style.
				if (!barButtonItem.Down && current.Key.Checked)
				{
					barButtonItem.ButtonStyle = DevExpress.XtraBars.BarButtonStyle.Check;
				}
				barButtonItem.Down = current.Key.Checked;
				item = new CommandBarItem(current.Key, current.Value, barButtonItem, itemLink);
				item.Clicked += new DevExpress.XtraBars.ItemClickEventHandler(OnItemClicked);
				items.Add(item);
			}
		}

		private void OnItemClicked(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
		{
			// The sender is the CommandBarItem, since it raises Clicked with itself.
			CommandBarItem item = (CommandBarItem)sender;
			ServiceManager.CommandBars.InvokeCommand(item.GetCommand(), selection, commandTarget);
		}

		public void Show(Point location, Dictionary<ICommand, CommandInfo> commands)
		{
			popupMenu = new DevExpress.XtraBars.PopupMenu();
			popupMenu.Manager = barManager;
			CreateItems(commands, barManager);
			popupMenu.CloseUp += new EventHandler(OnCloseUp);
			popupMenu.ShowPopup(location);
		}

		private void OnCloseUp(object sender, EventArgs e)
		{
			popupMenu.HidePopup();
			if (items != null)
			{
				foreach (CommandBarItem item in items)
				{
					item.Clicked -= new DevExpress.XtraBars.ItemClickEventHandler(OnItemClicked);
				}
			}
			// Bar items are gathered from the links before the menu is disposed, because the links
			// are reached through the menu.
			List<DevExpress.XtraBars.BarItem> barItems = new List<DevExpress.XtraBars.BarItem>();
			foreach (DevExpress.XtraBars.BarItemLink link in popupMenu.ItemLinks)
			{
				barItems.Add(link.Item);
			}
			popupMenu.Dispose();
			foreach (DevExpress.XtraBars.BarItem barItem in barItems)
			{
				// The buttons were created against the manager, so they are removed from its Items
				// as well as disposed.
				barManager.Items.Remove(barItem);
				barItem.Dispose();
			}
		}
	}
}
