/*
 * Handles focus for an operation's caption by passing it to the operation that owns the caption.
 * Displaying, erasing and executing a FocusCommand go to the holder's controller. Other commands
 * use the base behaviour on the link selection response layer.
 */
using Devart.Diagram;

namespace Devart.SytaTor.QueryProfiler.Diagram
{
  public class TextCommentFocusCommandHandler : FocusCommandHandler
  {
    public TextCommentFocusCommandHandler(Controller controller, ControllerService controllerService)
      : base(controller, controllerService)
    {
    }

    protected override IShape ResponseLayer()
    {
      return (IShape) this.ControllerService.ViewService.StaticResponseLayer.LinkSelectResponseLayer;
    }

    public override void DisplayResponse(Command command)
    {
      if (!(command is FocusCommand))
      {
        base.DisplayResponse(command);
      }
      else
      {
        // The controller must be a PlanOperationCommentModelController; with any other type, the
        // member access throws NullReferenceException.
        var holderModel = (this.Controller as PlanOperationCommentModelController).HolderModel;
        // If the holder has no controller, no focus response is shown.
        this.ControllerService.GetControllerForModel(holderModel)?.DisplayResponse(command);
      }
    }

    public override void EraseResponse(Command command)
    {
      if (!(command is FocusCommand))
      {
        base.EraseResponse(command);
      }
      else
      {
        var holderModel = (this.Controller as PlanOperationCommentModelController).HolderModel;
        var controllerForModel = this.ControllerService.GetControllerForModel(holderModel);
        controllerForModel?.EraseResponse(command);
      }
    }

    protected override IShape CreateDefaultResponse()
    {
      // The default response is a Select response for the caption's controller.
      return (IShape) new SelectionResponse(this.ControllerService.ViewService, Response.Select, this.Controller);
    }

    public override bool Execute(Command command)
    {
      if (!(command is FocusCommand))
        return base.Execute(command);
      var holderModel = (this.Controller as PlanOperationCommentModelController).HolderModel;
      var controllerForModel = this.ControllerService.GetControllerForModel(holderModel);
      // Returns false when the holder has no controller, and otherwise whatever that controller
      // returns.
      return controllerForModel != null && controllerForModel.Execute(command);
    }
  }
}
