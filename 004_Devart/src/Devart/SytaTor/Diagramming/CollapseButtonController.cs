/*
 * Gives a collapsible controller its button: CreateShape builds the local CollapseButtonShape,
 * starting expanded, with a fixed size of 15 by 15 pixels.
 */
using Devart.Diagram;

namespace Devart.SytaTor.Diagramming
{
  internal class CollapseButtonController : Devart.Diagram.CollapseButtonController
  {
    public CollapseButtonController(ControllerService controllerService, Devart.Diagram.Controller controller)
      : base(controllerService, controller)
    {
    }

    protected override IShape CreateShape()
    {
      return new CollapseButtonShape(ControllerService.ViewService, this)
             {
               IsCollapsed = false,
               Size = new SizeD(15.0, 15.0, MeasurementUnits.PixelUnit),
             };
    }
  }
}
