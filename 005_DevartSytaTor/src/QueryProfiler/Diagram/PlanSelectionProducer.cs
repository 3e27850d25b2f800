/*
 * Makes a left mouse press on the plan diagram call Select(false) and then, if the root controller
 * accepts viewport commands, start panning. The nested handler keeps the drag-hand cursor for the
 * whole pan.
 */
using System.Windows.Forms;
using Devart.Diagram;

namespace Devart.SytaTor.QueryProfiler.Diagram
{
  public class PlanSelectionProducer : SelectionProducer
  {
    public PlanSelectionProducer(ControllerService controllerService)
      : base(controllerService)
    {
    }

    protected override void OnMouseDown(DiagramMouseEventArgs e)
    {
      base.OnMouseDown(e);
      if (e.Button != MouseButtons.Left)
        return;

      // Runs for every left press, and the press is then marked handled.
      this.Select(false);
      e.Handled = true;
      // Panning needs SetViewPortCommand support; without it, nothing more happens after the
      // selection call.
      if (!this.ControllerService.RootController.IsCommandTypeSupported(typeof (SetViewPortCommand)))
        return;
      var producerService = this.ControllerService.InteractionService.ProducerService;
      var handler = new PlanPanInteractionHandler(this.ControllerService, this.ControllerService.InteractionService.ViewPortService)
      {
        StartPoint = e.Point
      };
      // The pan handler starts at the press point and is registered as an active producer.
      producerService.AddActiveProducer(handler);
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
        ControllerService.ViewService.DrawService.Cursor = DiagramCursors.DragHand;
      }

      protected override void OnMouseMove(DiagramMouseEventArgs e)
      {
        // The cursor is set again whenever it differs, so it stays a drag hand through the pan.
        if (ControllerService.ViewService.DrawService.Cursor != DiagramCursors.DragHand)
          ControllerService.ViewService.DrawService.Cursor = DiagramCursors.DragHand;
        base.OnMouseMove(e);
      }
    }
  }
}
