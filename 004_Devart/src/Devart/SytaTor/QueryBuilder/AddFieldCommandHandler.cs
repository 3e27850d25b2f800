using Devart.Diagram;

namespace Devart.SytaTor.QueryBuilder
{
	/// <summary>
	/// Handler for the <see cref="AddChildCommand"/>.
	/// </summary>
	/// <remarks>
	/// Verifies that the origin of <see cref="AddChildCommand"/> is <see cref="IFieldModel"/>.
	/// </remarks>
	internal class AddFieldCommandHandler : AddChildCommandHandler
	{
		/// <summary>
		/// Initializes a new instance of the <b>AddFieldCommandHandler</b> class.
		/// </summary>
		/// <param name="controller">Controller to which the command handler will belong. The <see cref="CommandHandler.Controller"/> property will be set to this value.</param>
		/// <param name="controllerService">Controller service to which command handler's controller belongs. <see cref="Controller.ControllerService"/> property will be set to this value.</param>
		public AddFieldCommandHandler(Controller controller, ControllerService controllerService)
			:
			base(controller, controllerService)
		{
		}

		#region Public Methods

		/// <summary>
		/// Validates whether the command is an <see cref="AddChildCommand"/> and whether its child model is a field model.
		/// </summary>
		public override bool IsCommandSupported(Command command)
		{
			// The cast is reached only when the base check passes, since && short-circuits, so an
			// unsupported command type never reaches it. Any child that is not a field model is
			// rejected.
			return base.IsCommandSupported(command) && ((AddChildCommand)command).Child is IFieldModel;
		}

		#endregion Public Methods
	}
}
