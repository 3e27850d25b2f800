/*
 * Fills the focus response with the world location and size of the shape the table controller is
 * focusing, and leaves the response unchanged when no shape is focused.
 */
using Devart.SytaTor.QueryBuilder;
using Devart.Diagram;
using System.Drawing;
using System.Runtime.CompilerServices;

namespace FocusCommands
{
  internal class FocusShapeHandler : FocusCommandHandler
  {
    [MethodImpl(MethodImplOptions.NoInlining)]
    public FocusShapeHandler(Controller controller, ControllerService service)
      : base(controller, service)
    {
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    protected override void ValidateResponse(Command command)
    {
      // Requires the controller to be a SimpleTableController.
      IShape shape = ((SimpleTableController) this.Controller).GetFocusingShape();
      if (shape == null)
        return;
      this.ResponseShape.Location = shape.GetWorldLocation();
      this.ResponseShape.Size = shape.Size;
    }
  }
}
