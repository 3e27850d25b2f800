/*
 * Root controller of a plan diagram. It enables image export, paints its back layer in the
 * profiler skin colour and has each link controller re-place its caption.
 */
using System;
using Devart.Diagram;

namespace Devart.SytaTor.QueryProfiler.Diagram
{
  public class PlanRootModelController : FreeFormRootController
  {
    public PlanRootModelController(ControllerService controllerService, IModel model)
      : base(controllerService, model)
    {
      this.RegisterAdditionalActions(new Type[1]
      {
        typeof (ExportToImageAction)
      });
    }

    public void LayoutLinkComments()
    {
      // Only children that are link controllers are laid out; the null-conditional call skips all
      // others.
      for (var index = 0; index < this.Children.Count; ++index)
        (this.Children[index] as PlanOperationLinkModelController)?.LayoutLinkComment();
    }

    protected override void FillShape(IShape shapeToFill)
    {
      base.FillShape(shapeToFill);
      // Without a registered skin, the base fill is left as it is.
      if (this.GetProfilerSkin() == null)
        return;
      this.BackLayer.Color = this.GetProfilerSkin().BackColor;
    }

    private ProfilerSkin GetProfilerSkin() => this.ControllerService.ViewService.GetService<ProfilerSkin>();
  }
}
