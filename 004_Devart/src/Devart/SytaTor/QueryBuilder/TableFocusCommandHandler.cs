/*
 * Focus handler for a table controller that places its focus response over whatever shape
 * SimpleTableController.GetFocusingShape returns, instead of over the whole controller shape.
 */
using Devart.Diagram;
using System.Drawing;

namespace Devart.SytaTor.QueryBuilder
{
	/// <summary>
	/// Response is a focusing rectangle of the focusing shape (<see cref="SimpleTableController.GetFocusingShape"/>).
	/// </summary>
	internal class TableFocusCommandHandler : FocusCommandHandler
	{
		#region Constructors

		public TableFocusCommandHandler(Controller controller, ControllerService controllerService)
			:
			base(controller, controllerService)
		{
		}

		#endregion Constructors

		#region Overrides

		protected override IShape CreateDefaultResponse()
		{
			return base.CreateDefaultResponse();
		}

		protected override void ValidateResponse(Command command)
		{
			// When no focusing shape is returned, the response keeps its previous bounds; world
			// location is used so the response lines up even for nested shapes.
			IShape shape = ((SimpleTableController)Controller).GetFocusingShape();
			if (shape != null)
			{
				this.ResponseShape.Location = shape.GetWorldLocation();
				this.ResponseShape.Size = shape.Size;
			}
		}

		#endregion Overrides
	}
}
