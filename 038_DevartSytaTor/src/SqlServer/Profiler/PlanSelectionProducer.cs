/*
 * Turns left-button presses on the plan diagram into panning. After the base mouse-down handling,
 * Select(false) runs, and when the root controller supports SetViewPortCommand, a pan handler
 * starting at the press point is added as an active producer. The nested handler shows the default
 * cursor when it starts and switches to the drag-hand cursor on mouse moves.
 */
using System.Windows.Forms;
using Devart.Diagram;

namespace Devart.SytaTor.SqlServer.Profiler
{
    internal class PlanSelectionProducer : SelectionProducer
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
                // The event is marked handled before the panning check, so it stays handled
                // whether or not panning starts.
                e.Handled = true;
                if (ControllerService.RootController.IsCommandTypeSupported(typeof(SetViewPortCommand)))
                {
                    PlanPanInteractionHandler handler = new PlanPanInteractionHandler(ControllerService, ControllerService.InteractionService.ViewPortService);
                    handler.StartPoint = e.Point;
                    // The pan handler needs the press point as its start so that later moves are
                    // measured from where the drag began.
                    ControllerService.InteractionService.ProducerService.AddActiveProducer(handler);
                    return;
                }
            }
            else
            {
                // Buttons other than the left one get only the base behaviour and never start
                // panning.
                base.OnMouseDown(e);
            }
        }

        public class PlanPanInteractionHandler : PanInteractionHandler
        {
            public PlanPanInteractionHandler(ControllerService controllerService, ViewPortService viewPortService)
                : base(controllerService, viewPortService)
            {
            }

            /// <summary>
            /// The cursor is reset to the default on start, so it shows the drag hand only once the
            /// mouse actually moves.
            /// </summary>
            public override void Init()
            {
                base.Init();
                ControllerService.ViewService.DrawService.Cursor = DiagramCursors.Default;
            }

            protected override void OnMouseMove(DiagramMouseEventArgs e)
            {
                // The cursor is set only when it differs, so repeated moves do not assign it
                // again.
                if (ControllerService.ViewService.DrawService.Cursor != DiagramCursors.DragHand)
                {
                    ControllerService.ViewService.DrawService.Cursor = DiagramCursors.DragHand;
                }
                base.OnMouseMove(e);
            }
        }
    }
}
