using Devart.Diagram;

namespace Devart.SytaTor.SqlServer.Profiler
{
	/// <summary>
	/// Represents the event paths to focus on some model and its child nodes.
	/// </summary>  
	internal class OperationFocusCommandHandler : FocusCommandHandler
	{
		/// <summary>
		/// Initializes a new instance of the Devart.SytaTor.SqlServer.Profiler.OperationFocusCommandHandler class.
		/// </summary>
		/// <param name="controller">The Devart.Diagram.Controller instance that this command handler will operate with.</param>
		/// <param name="controllerService">The Devart.Diagram.ControllerService instance that this command handler will operate with.</param>
		public OperationFocusCommandHandler(Controller controller, ControllerService controllerService)
			: base(controller, controllerService)
		{
		}

		/// <summary>
		/// Moves the response area onto the shape that the operation model controller wants focused.
		/// </summary>
		/// <param name="command">The Devart.Diagram.Command instance.</param>
		protected override void ValidateResponse(Command command)
		{
			// The cast throws InvalidCastException unless this handler is attached to an
			// OperationModelController.
			OperationModelController modelController = (OperationModelController)Controller;
			IShape focusingShape = modelController.GetFocusingShape();
			// With no shape to focus, the response area keeps its current location and size.
			if (focusingShape != null)
			{
				// World coordinates are used so the area lands on the shape's position in the
				// diagram as a whole.
				this.ResponseShape.Location = focusingShape.GetWorldLocation();
				this.ResponseShape.Size = focusingShape.Size;
			}
		}
	}
}
