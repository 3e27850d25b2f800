/*
 * Focus handler for table controllers: when a focus command's response is validated, it moves and
 * resizes the response shape to match the shape returned by GetFocusingShape.
 */
namespace FocusHandling {
    using Devart.SytaTor;
    using Devart.SytaTor.QueryBuilder;
    using Devart.Diagram;

    internal class TableFocusHandler : FocusCommandHandler {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public TableFocusHandler(Controller controller, ControllerService controllerService) : base(controller, controllerService) {
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override void ValidateResponse(Command command) {
            // The cast requires the handler's controller to be a SimpleTableController, or it
            // throws InvalidCastException; with no focusing shape the response shape keeps its
            // current bounds.
            var focusingShape = ((SimpleTableController)base.Controller).GetFocusingShape();
            if (focusingShape != null) {
                // The world location is copied rather than Location, so the response shape gets
                // the focusing shape's position in world coordinates.
                base.ResponseShape.Location = focusingShape.GetWorldLocation();
                base.ResponseShape.Size = focusingShape.Size;
            }
        }
    }
}
