/*
 * Command bar menu control that suppresses its menu from opening whenever YG90() reports Enabled
 * as false.
 */
using Devart.Shell.Studio.Services.CommandBars;
using System.ComponentModel;

namespace AV
{
	sealed class CommandMenuControl : y98
	{
		public CommandMenuControl(ICommandBar commandBar, Devart.Shell.CommandBarControlType controlType, Devart.Shell.ICommand command, int index) : base(commandBar, controlType, command, index)
		{
		}

		protected override void OnMenuShowing(object sender, CancelEventArgs e)
		{
			// Cancel is true only when disabled, so an enabled result lets the menu show normally.
			e.Cancel = !YG90().Enabled;
		}
	}
}
