/*
 * Left mouse-down runs the base selection, marks the event handled and, when viewport changes are
 * supported, registers a nested pan handler anchored at the click point. Other buttons get only
 * the base behaviour.
 */
using Devart.Diagram;
using System.Windows.Forms;
using System.Drawing;

namespace Devart.SytaTor.SqlServer.Profiler
{
    class PlanSelectionProducer : SelectionProducer
    {
		public PlanSelectionProducer(ControllerService controllerService)
			: base(controllerService)
		{
		}

		protected override void OnMouseDown(DiagramMouseEventArgs e)
		{
			if (e.Button == MouseButtons.Left)
			{
				base.OnMouseDown(e);
				Select(false);
				e.Handled = true;

				// Without viewport command support no pan handler is added, so dragging after the
				// click does nothing.
				if (ControllerService.RootController.IsCommandTypeSupported(typeof(SetViewPortCommand)))
				{
					PlanPanInteractionHandler panHandler = new PlanPanInteractionHandler(ControllerService, ControllerService.InteractionService.ViewPortService);
					panHandler.StartPoint = e.Point;
					ControllerService.InteractionService.ProducerService.AddActiveProducer(panHandler);
				}
			}
			else
			{
				base.OnMouseDown(e);
			}

		}

		public class PlanPanInteractionHandler : PanInteractionHandler
		{
			public PlanPanInteractionHandler(ControllerService controllerService, ViewPortService viewPortService)
				: base(controllerService, viewPortService)
			{
			}

			public override void Init()
			{
				base.Init();
				ControllerService.ViewService.DrawService.Cursor = DiagramCursors.Default;
			}

			protected override void OnMouseMove(DiagramMouseEventArgs e)
			{
				// Init leaves the default cursor, so the drag hand appears only once the mouse
				// moves, and this check avoids resetting it on every move.
				if (ControllerService.ViewService.DrawService.Cursor != DiagramCursors.DragHand)
				{
					ControllerService.ViewService.DrawService.Cursor = DiagramCursors.DragHand;
				}
				base.OnMouseMove(e);
			}
		}
	}
}
