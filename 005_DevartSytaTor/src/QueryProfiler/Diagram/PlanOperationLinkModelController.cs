/*
 * Draws the link between plan operations with a pen whose width grows with the rows the in-model
 * reports. It also lays out the link's caption once the link has end points. CreateShape must run
 * before LayoutLinkComment, which reads the stored shape.
 */
using System;
using Devart.Diagram;

namespace Devart.SytaTor.QueryProfiler.Diagram
{
  public class PlanOperationLinkModelController : LinkController
  {
    private LinkShape linkShape;

    public PlanOperationLinkModelController(ControllerService controllerService, IModel model)
      : base(controllerService, model)
    {
    }

    public void LayoutLinkComment()
    {
      if (InOperationModel == null)
        return;
      if (InOperationModel.TryGetComment(CommentType.Link, out var comment))
      {
        // Layout is skipped only when both end points are still empty. A horizontal link (equal Y
        // values) puts the caption above it, and any other link puts it below.
        if (linkShape.InPoint.IsEmpty)
        {
          if (linkShape.OutPoint.IsEmpty)
            return;
        }
        ((PlanOperationLinkCommentController) base.ControllerService.GetControllerForModel((IModel) comment)).LayoutComment(linkShape.InPoint.Y == linkShape.OutPoint.Y);
      }
    }

    protected override IShape CreateShape()
    {
      this.linkShape = new LinkShape(base.ControllerService.Diagram.ViewService, this);
      this.ApplyLinkPen(this.linkShape);
      if (this.planLinkModel.InModel != null && this.planLinkModel.OutModel != null)
        this.linkShape.HintText = null;
      return (IShape) this.linkShape;
    }

    /// <summary>
    /// The cast throws for any model that is not a PlanOperationLinkModel.
    /// </summary>
    private PlanOperationLinkModel planLinkModel => (PlanOperationLinkModel) Model;

    /// <summary>
    /// Null when the link has no in-model or that model is not a plan operation; the pen then uses
    /// width 2 and no caption is laid out.
    /// </summary>
    private PlanOperationModel InOperationModel => this.planLinkModel?.InModel as PlanOperationModel;

    private void ApplyLinkPen(LinkShape shape)
    {
      // The width is the base-20 log of ActualRows, rounded, with a minimum of 2. For example,
      // 8000 rows gives 3 and 100 rows gives 2, and for zero rows the negative infinity is raised
      // to 2.
      var num = InOperationModel == null ? 2 : Convert.ToInt32(Math.Max(Math.Round(Math.Log(InOperationModel.BaseModel.GetProperty<double>("ActualRows"), 20.0)), 2.0));
      var profilerSkin = base.ControllerService.Diagram.ViewService.GetService<ProfilerSkin>();
      // The pen comes from the skin's per-width cache and is shared, so the colour and arrow cap
      // set here apply to every link of that width.
      if (shape.Pen.Color != profilerSkin.LinkColor || shape.Pen.Width != num)
      {
        shape.Pen = profilerSkin.GetLinkPen(num);
        shape.Pen.Color = profilerSkin.LinkColor;
      }
      shape.Pen.StartCap = System.Drawing.Drawing2D.LineCap.ArrowAnchor;
    }
  }
}
