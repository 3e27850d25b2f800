/*
 * When a focus response is validated, copies the world location and size of the plan operation
 * controller's focusing shape onto the response shape.
 */
using Devart.Diagram;

namespace Devart.SytaTor.QueryProfiler.Diagram
{
    public class PlanOperationFocusCommandHandler : FocusCommandHandler
    {
        public PlanOperationFocusCommandHandler(Controller controller, ControllerService controllerService)
            : base(controller, controllerService)
        {
        }

        protected override void ValidateResponse(Command command)
        {
            IShape focusingShape = ((PlanOperationModelController) this.Controller).GetFocusingShape();
            // Without a focusing shape, the response shape keeps its current location and size.
            if (focusingShape != null)
            {
                this.ResponseShape.Location = focusingShape.GetWorldLocation();
                this.ResponseShape.Size = focusingShape.Size;
            }
        }
    }
}
