/*
 * Registers Activate Product and Deactivate Product commands in the Help group and can add
 * matching buttons to the help menu. Executing either command publishes ActivateProductEvent or
 * DeactivateProductEvent with the shell's product info. Update handlers show each command only
 * when ProductLicense reports it applies.
 */
using Devart.Shell;

namespace Devart.SytaTor.Trial
{
	public static class TrialUI
	{
		private static string ActivateProductCommand = "ActivateProduct";

		private static string DeactivateProductCommand = "DeactivateProduct";

		/// <summary>
		/// Buttons go at menuPosition and menuPosition + 1, so with the default 2010, Activate sits
		/// at 2010 and Deactivate at 2011.
		/// </summary>
		public static void SetupUI(int menuPosition = 2010, bool addBarControls = true)
		{
			ICommandService commands = ServiceManager.Commands;
			ICommandBarService commandBarService = App.GetCommandBarService();
			commands.AddCommand(TrialUI.ActivateProductCommand, "Standard", "Help", SR.ActivateProductCommandText, SR.ActivateProductCommandText, -1, CommandBehaviour.DynamicVisibility);
			commands.AddCommand(TrialUI.DeactivateProductCommand, "Standard", "Help", SR.DeactivateProductCommandText, SR.DeactivateProductCommandText, -1, CommandBehaviour.DynamicVisibility);
			if (addBarControls)
			{
				commandBarService.AddBarControl(CommandBarControlType.Button, TrialUI.ActivateProductCommand, "Standard", "CRHelpMenu", menuPosition, null);
				commandBarService.AddBarControl(CommandBarControlType.Button, TrialUI.DeactivateProductCommand, "Standard", "CRHelpMenu", menuPosition + 1, null);
			}
		}

		/// <summary>
		/// Each command gets an execute handler and an update handler under the Standard group,
		/// using the same names SetupUI registered.
		/// </summary>
		public static void RegisterCommandHandlers(ICommandTarget commandTarget)
		{
			commandTarget.RegisterCommandHandlers(TrialUI.ActivateProductCommand, "Standard", new CommandHandler(TrialUI.ActivateProductExecute), new CommandHandler(TrialUI.ActivateProductUpdate));
			commandTarget.RegisterCommandHandlers(TrialUI.DeactivateProductCommand, "Standard", new CommandHandler(TrialUI.DeactivateProductExecute), new CommandHandler(TrialUI.DeactivateProductUpdate));
		}

		private static void ActivateProductExecute(ICommand command, ref CommandStatus status, object parameter)
		{
			// Only the product info is set; the activation key and checked flag keep their
			// defaults when the dialog reads them.
			ActivateProductEventArgs activateProductEventArgs = new ActivateProductEventArgs();
			activateProductEventArgs.SetProductInfo(App.Shell.ProductInfo);
			EventAggregators.GetCurrent().GetEvent<ActivateProductEvent>().Publish(activateProductEventArgs);
		}

		private static void ActivateProductUpdate(ICommand command, ref CommandStatus status, object parameter)
		{
			// Visible and Enabled are set together; because CanActivate and CanDeactivate test the
			// same owner for null, only one of the two commands shows for a given owner state.
			command.Enabled = (command.Visible = ProductLicense.CanActivate);
			status = CommandStatus.None;
		}

		private static void DeactivateProductExecute(ICommand command, ref CommandStatus status, object parameter)
		{
			EventAggregators.GetCurrent().GetEvent<DeactivateProductEvent>().Publish(App.Shell.ProductInfo);
		}

		private static void DeactivateProductUpdate(ICommand command, ref CommandStatus status, object parameter)
		{
			command.Enabled = (command.Visible = ProductLicense.CanDeactivate);
			status = CommandStatus.None;
		}
	}
}
