/*
 * Gives a collapsible controller a CollapseCrossShape, which draws its own triangle glyph on the
 * skinned button background; it starts expanded at 11 by 11 pixels.
 */
using Devart.Diagram;

namespace Devart.SytaTor.Diagramming
{
  internal class CollapseCrossController : Devart.Diagram.CollapseCrossController
  {
    public CollapseCrossController(ControllerService controllerService, Devart.Diagram.Controller collapsableController)
      : base(controllerService, collapsableController)
    {
    }

    protected override IShape CreateShape()
    {
      return new CollapseCrossShape(ControllerService.ViewService, this)
             {
               IsCollapsed = false,
               Size = new SizeD(11.0, 11.0, MeasurementUnits.PixelUnit)
             };
    }
  }
}
