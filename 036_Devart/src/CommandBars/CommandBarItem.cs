/*
 * Pairs a command and its command info with the DevExpress bar item and link that display it. It
 * re-raises the bar item's click as its own Clicked event, with itself as sender, so a handler can
 * cast the sender back and reach the command.
 */
using System.Resources;

using Microsoft.Win32;

using EnvDTE;
using EnvDTE80;
using Microsoft.VisualStudio.CommandBars;

using Devart.Shell;
using Devart.Shell.Controls;
namespace AddInCommandBars
{
	internal class CommandBarItem
	{

		private ICommand command;
		private CommandInfo commandInfo;
		private DevExpress.XtraBars.BarItem barItem;
		private DevExpress.XtraBars.BarItemLink itemLink;

		public event DevExpress.XtraBars.ItemClickEventHandler Clicked;



		public CommandBarItem(ICommand command, CommandInfo commandInfo, DevExpress.XtraBars.BarItem barItem, DevExpress.XtraBars.BarItemLink itemLink)
		{
			this.command = command;
			this.commandInfo = commandInfo;
			this.barItem = barItem;
			barItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(OnItemClick);
			this.itemLink = itemLink;
		}

		private void OnItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
		{
			// With no subscriber the click is dropped.
			if (Clicked != null)
			{
				Clicked(this, e);
			}
		}

		public ICommand GetCommand()
		{
			return command;
		}

		public CommandInfo GetCommandInfo()
		{
			return commandInfo;
		}

		public DevExpress.XtraBars.BarItem GetBarItem()
		{
			return barItem;
		}

		public DevExpress.XtraBars.BarItemLink GetBarItemLink()
		{
			return itemLink;
		}
	}
}
