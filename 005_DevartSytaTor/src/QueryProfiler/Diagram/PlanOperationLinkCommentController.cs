/*
 * Controls the caption that sits on the link into a plan operation. At construction it takes the
 * font from the profiler skin and the text from UpdateCaption. LayoutComment later places the
 * caption relative to its holder operation. Select, delete, move and focus handlers are removed,
 * so the caption does not answer those commands itself.
 */
using Devart.Diagram;
using Devart.Shell.Common.Utils;

namespace Devart.SytaTor.QueryProfiler.Diagram
{
  public class PlanOperationLinkCommentController : CommentController
  {
    private readonly CommentModel linkCommentModel;
    private readonly PlanOperationModel planOperationModel;
    private readonly Devart.Diagram.Diagram diagram;

    public PlanOperationLinkCommentController(ControllerService controllerService, IModel model)
      : base(controllerService, model)
    {
      // The model must be a comment whose holder is a PlanOperationModel; any other type makes
      // these casts throw.
      linkCommentModel = (CommentModel) base.Model;
      planOperationModel = (PlanOperationModel) linkCommentModel.HolderModel;
      diagram = controllerService.Diagram;
      initLinkCommentController();
    }

    public void LayoutComment(bool above)
    {
      // The text is measured with the comment's own font, which the constructor sets before any
      // layout can run.
      var sizeD = diagram.ControllerService.ViewService.FontHelper.MeasureString(linkCommentModel.Text, linkCommentModel.Font, System.Drawing.StringFormat.GenericDefault);
      double sizeWidth = sizeD.WidthValue;
      double sizeHeight = sizeD.HeightValue;

      double num = WinUtils.ScaleFactor * 2;
      // Half the text height plus a gap of two scale units moves the caption up when above is
      // true, and down by 1.2 times that amount otherwise.
      double verticalOffset = (sizeHeight / 2 + num) * (above ? -1 : 1.2);
      double determinant = planOperationModel.Size.HeightValue * (WinUtils.ScaleFactor / 2);
      // Shifting left by half the text width centres the caption horizontally.
      linkCommentModel.CommentOffset = new PointD(-sizeWidth / 2, determinant + verticalOffset, new PixelUnit());
    }
    protected override void RegisterCommandHandlers()
    {
      base.RegisterCommandHandlers();
      base.CommandHandlers.RemoveAll<SelectCommand>();
      base.CommandHandlers.RemoveAll<DeleteCommand>();
      base.CommandHandlers.RemoveAll<MoveCommand>();
      base.CommandHandlers.RemoveAll<FocusCommand>();
    }

    private void initLinkCommentController()
    {
      var profilerSkin = diagram.ViewService.GetService<ProfilerSkin>();
      linkCommentModel.Font = profilerSkin.ItemFont;
      linkCommentModel.Text = UpdateCaption(planOperationModel.BaseModel);
    }

    /// <summary>
    /// Returns null here; subclasses supply the caption text from the plan node.
    /// </summary>
    protected virtual string UpdateCaption(IPlanViewModel planViewModel)
    {
      return null;
    }
  }
}
