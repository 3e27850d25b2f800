/*
 * Button controller whose shape is an SQEditButtonShape bound to this controller and sized 15 by
 * 15 pixels.
 */
using Devart.Diagram;
using AkRO;

namespace Devart.SytaTor.QueryBuilder
{
	public class SQEditButtonController : ButtonControllerBase
	{
		public SQEditButtonController(ControllerService controllerService)
			: base(controllerService)
		{
		}

		protected override Devart.Diagram.IShape CreateShape()
		{
			SQEditButtonShape buttonShape = new SQEditButtonShape(this.ControllerService.ViewService, this);
			buttonShape.Size = new SizeD(15, 15, MeasurementUnits.PixelUnit);
			return buttonShape;
		}
	}
}
