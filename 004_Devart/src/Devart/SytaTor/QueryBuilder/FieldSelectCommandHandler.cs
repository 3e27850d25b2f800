using System;
using Devart.Diagram;

namespace Devart.SytaTor.QueryBuilder
{
	/// <summary>
	/// Handler for the <see cref="SelectCommand"/> for field model.
	/// </summary>
	/// <remarks>
	/// Handler changes the state of <see cref="Controller"/>.
	/// </remarks>
	internal class FieldSelectCommandHandler : CommandHandler
	{
		/// <summary>
		/// Initializes a new instance of the <b>FieldSelectCommandHandler</b> class.
		/// </summary>
		/// <param name="controller">Controller to which the command handler will belong. The <see cref="CommandHandler.Controller"/> property will be set to this value.</param>
		/// <param name="controllerService">Controller service to which command handler's controller belongs. <see cref="CommandHandler.ControllerService"/> property will be set to this value.</param>
		public FieldSelectCommandHandler(Controller controller, ControllerService controllerService)
			:
			base(controller, controllerService)
		{
		}

		#region Public Methods

		/// <summary>
		/// Changes the state of the <see cref="Controller"/>, so that it is highlighted or focused.
		/// </summary>
		public override void DisplayResponse(Command command)
		{
			// Every selected field is highlighted, but only the primary selection also gets focus.
			Controller.SetState(ControllerState.Highlighted, true);
			if (((SelectCommand)command).Primary)
			{
				Controller.SetState(ControllerState.Focused, true);
			}
			Controller.Refresh(true);
		}

		/// <summary>
		/// Resets the focused state of the <see cref="Controller"/>.
		/// </summary>
		public override void EraseResponse(Command command)
		{
			// Both the focus and the Highlighted state set in DisplayResponse are cleared here.
			Controller.SetState(ControllerState.Highlighted, false);
			Controller.SetState(ControllerState.Focused, false);
			Controller.Refresh(true);
		}

		/// <summary>
		/// Gets the registered command types.
		/// </summary>
		/// <returns><see cref="SelectCommand"/> type.</returns>
		public override Type[] SupportedCommands()
		{
			return new Type[] { typeof(SelectCommand) };
		}

		#endregion Public Methods
	}
}
