using System;
using Devart.Diagram;

namespace Devart.SytaTor.QueryBuilder
{
	/// <summary>
	/// Handler for the <see cref="UpdateFieldCommand"/> command.
	/// </summary>
	/// <remarks>
	/// Creates the corresponding operation.
	/// </remarks>
	internal class UpdateFieldCommandHandler : CommandHandler
	{
		/// <summary>
		/// Constructs a new instance of the <see cref="UpdateFieldCommandHandler"/> class.
		/// </summary>
		/// <param name="controller">Controller to which the command handler will belong. The <see cref="CommandHandler.Controller"/> property will be set to this value.</param>
		/// <param name="controllerService">Controller service to which command handler's controller belongs. <see cref="Controller.ControllerService"/> property will be set to this value.</param>
		public UpdateFieldCommandHandler(Controller controller, ControllerService controllerService)
			:
			base(controller, controllerService)
		{
		}

		#region Public Methods

		/// <summary>
		/// Gets the registered command types.
		/// </summary>
		/// <returns><see cref="UpdateFieldCommand"/> type.</returns>
		public override Type[] SupportedCommands()
		{
			return new Type[] { typeof(UpdateFieldCommand) };
		}

		#endregion Public Methods

		#region Overrides

		/// <summary>
		/// Creates an instance of the <see cref="UpdateFieldOperation"/>.
		/// </summary>
		protected override Operation CreateOperation(Command command)
		{
			UpdateFieldCommand updateCommand = command as UpdateFieldCommand;
			// The operation receives both this controller's model and the command's origin field;
			// if the command is not an UpdateFieldCommand, the as-cast yields null and the access
			// throws.
			return new UpdateFieldOperation(Controller.Model, updateCommand.Origin);
		}

		#endregion Overrides
	}
}
