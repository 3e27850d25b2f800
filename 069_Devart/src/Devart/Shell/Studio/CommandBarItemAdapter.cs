/*
 * Makes a command bar item take its visible and enabled status from the owning
 * CommandBarController. When the item is invoked while the inherited vk flag is unset, it sets the
 * flag and passes the item to the controller, then always initializes the combo box.
 */
using System;

using DevExpress.XtraBars;

using Devart.Shell;


namespace Devart.Shell.Studio
{
	internal sealed class CommandBarItemAdapter : CommandBarItemBase
	{
		private CommandBarController controller;

		public CommandBarItemAdapter(CommandBarController owner, BarManager barManager, Devart.Shell.ICommandBar category, string id, string text, int position, Devart.Shell.ICommand command)
			: base(barManager, category, id, text, position, command, System.Guid.Empty)
		{
			controller = owner;
		}


		public override CommandStatus QueryStatus(ICommandBarControl button)
		{
			return controller.QueryVisible(button);
		}


		public override CommandStatus ResolveStatus(ICommandBarControl button)
		{
			return controller.QueryEnabled(button);
		}

		protected override void OnInvoked(object sender, EventArgs e)
		{
			// Once vk is set, later invocations skip the controller call and only reinitialize the
			// combo box.
			if(!vk)
			{
				vk = true;
				controller.OnStdCategoryItemLinked((CommandBarNode)this, vj);
			}
			
			InitComboBox();
		}
	}
}
