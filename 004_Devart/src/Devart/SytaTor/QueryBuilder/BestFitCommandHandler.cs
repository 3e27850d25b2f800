using System;
using Devart.Diagram;

namespace Devart.SytaTor.QueryBuilder
{
	/// <summary>
	/// Handler for the <see cref="BestFitCommand"/>.
	/// </summary>
	/// <remarks>
	/// Executes collapse and resize commands of table-shape for fitting table.
	/// </remarks>
	internal class BestFitCommandHandler : CommandHandler
	{
		/// <summary>
		/// Initializes a new instance of the <b>BestFitCommandHandler</b> class.
		/// </summary>
		/// <param name="controller">Controller to which the command handler will belong. The <see cref="CommandHandler.Controller"/> property will be set to this value.</param>
		/// <param name="controllerService">Controller service to which command handler's controller belongs. <see cref="CommandHandler.ControllerService"/> property will be set to this value.</param>
		public BestFitCommandHandler(Controller controller, ControllerService controllerService)
			:
			base(controller, controllerService)
		{
		}

		#region Public Methods

		/// <summary>
		/// Gets the registered command types.
		/// </summary>
		/// <returns><see cref="BestFitCommand"/> type.</returns>
		public override Type[] SupportedCommands()
		{
			return new Type[] { typeof(BestFitCommand) };
		}

		/// <summary>
		/// Gets the registered actions.
		/// </summary>
		/// <returns><see cref="BestFitAction"/> type.</returns>
		public override Type[] SupportedActions()
		{
			return new Type[] { typeof(BestFitAction) };
		}


		/// <summary>
		/// Tries to execute the <paramref name="command"/>.
		/// </summary>
		/// <param name="command">The <see cref="Command"/> to execute.</param>
		/// <returns>true if the <paramref name="command"/>was executed successfully,
		/// false otherwise, for example, if <paramref name="command"/> is of unsupported type.</returns>
		/// <remarks> <c>Execute</c> method of this handler performs additional verifications and executes a command
		/// only after they are completed successfully.</remarks>
		public override bool Execute(Command command)
		{
			// Only table controllers can be fitted; for any other controller nothing runs and the
			// method returns false.
			SimpleTableController controller = Controller as SimpleTableController;
			bool executed = false;
			// collapse
			if (controller != null)
			{
				// Collapse runs before the resize, so the size from GetAdjustedSize reflects the
				// shape after its collapse state has changed.
				executed |= Controller.Execute(new CollapseCommand(false));
				// The result is true if either the collapse or the resize reported success.
				executed |= controller.Execute(new ResizeCommand(controller, controller.GetAdjustedSize(false)));
			}
			return executed;
		}

		#endregion Public Methods
	}
}
