using Devart.Diagram;

namespace Devart.SytaTor.SqlServer.Profiler
{
    /// <summary>
    /// Represents the event paths to be executed when the mouse pointer enters the shape.
    /// </summary>
    public class OperationMouseEnterInteractionHandler : InteractionHandler
    {
        /// <summary>
        /// Initializes a new instance of the Devart.SytaTor.SqlServer.Profiler.OperationMouseEnterInteractionHandler class.
        /// </summary>
        /// <param name="controller">The Devart.Diagram.Controller instance that this interaction handler will operate with.</param>
        /// <param name="controllerService">The Devart.Diagram.ControllerService instance that this interaction handler will operate with.</param>
        public OperationMouseEnterInteractionHandler(Controller controller, ControllerService controllerService)
            : base(controller, controllerService)
        {
        }

        /// <param name="eventArgs">The Devart.Diagram.InteractionEventArgs instance containing the event data.</param>
        protected override void OnMouseEnter(InteractionEventArgs eventArgs)
        {
            // Entering a shape keeps exactly the standard behaviour. Without this call, the base
            // handling for entering a shape would not run at all.
            base.OnMouseEnter(eventArgs);
        }
    }
}
