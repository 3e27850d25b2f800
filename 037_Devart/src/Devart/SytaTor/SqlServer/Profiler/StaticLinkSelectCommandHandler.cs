/*
 * Supplies the select-response shape for a link: its layer, a default LinkResponse in the Select
 * state, and on validation a copy of the controller link's geometry in world coordinates.
 */
using Devart.Diagram;

namespace Devart.SytaTor.SqlServer.Profiler
{
	internal class StaticLinkSelectCommandHandler : SelectCommandHandlerBase
	{
		public StaticLinkSelectCommandHandler(Controller controller, ControllerService controllerService)
			: base(controller, controllerService)
		{
		}

		protected override IShape ResponseLayer()
		{
			return ControllerService.ViewService.StaticResponseLayer.LinkSelectResponseLayer;
		}

		protected override IShape CreateDefaultResponse()
		{
			return new LinkResponse(ControllerService.ViewService, Response.Select, Controller);
		}

		protected override void ValidateResponse(Command command)
		{
			base.ValidateResponse(command);
			// Both casts require LinkShape instances, so both the controller's shape and the
			// response shape must be links.
			LinkShape shape = (LinkShape)Controller.Shape;
			LinkShape actualResponse = (LinkShape)ResponseShape;
			actualResponse.State = Response.Select;
			// The points are converted with the source link's transform, so the response shares
			// world positions rather than the link's local coordinates.
			actualResponse.BendPoints = ViewUtils.ToWorldPoints(shape, shape.BendPoints);
			actualResponse.OutPoint = shape.ToWorldPoint(shape.OutPoint);
			actualResponse.InPoint = shape.ToWorldPoint(shape.InPoint);
		}
	}
}
