/*
 * Controls the on-screen box of a plan operation. It builds a dashed panel with the operation icon
 * centred in it, plus small markers for warnings and parallel work. It colours the panel and
 * captions from the profiler skin and raises a hint request when the pointer enters. Focus is
 * drawn as an offset frame and handled by a plan-specific focus handler. GetCostColor maps a cost
 * value to a translucent skin colour.
 */
using System.Drawing;
using Devart.SytaTor.Diagram.Shapes;
using Devart.SytaTor.Diagramming;
using Devart.Diagram;
using Devart.Shell;
using Devart.Shell.Common.Utils;

namespace Devart.SytaTor.QueryProfiler.Diagram
{
  public class PlanOperationModelController : TransParentController
  {
    private DashedBorderPanelShape panelShape;
    private ImageProviderShape imageShape;

    public PlanOperationModelController(ControllerService controllerService, IModel model)
      : base(controllerService, model)
    {
    }

    protected ProfilerSkin Skin => base.ControllerService.ViewService.GetService<ProfilerSkin>();

    /// <summary>
    /// The cast ties this controller to PlanOperationModel; any other model throws here.
    /// </summary>
    protected PlanOperationModel OperationModel => (PlanOperationModel) Model;

    /// <summary>
    /// Null until CreateShape has run.
    /// </summary>
    public IShape GetFocusingShape() => (IShape) panelShape;

    public override bool Execute(Devart.Diagram.Command command)
    {
      // Pointer entry asks the tooltip service, which must be registered, to show a hint; the
      // command still goes on to the base handler.
      if (command is MouseEnterCommand)
        base.ControllerService.GetService<ProfilerDiagramToolTipService>().ShowModelTooltip(new DiagramHintEventArgs(Model));
      return base.Execute(command);
    }

    public override IShape CreateResponse(Response response)
    {
      // Only a focus request gets a response: a frame offset by -6 with square corners. Every
      // other request gets null.
      return response != Response.Focus ? (IShape) null : (IShape) new OffsetFocusResponse(base.ControllerService.ViewService, (Controller) this)
      {
        Offset = new Dimension(-6),
        RoundRadius = new Dimension(0)
      };
    }

    public override bool CanFocus() => true;

    public override bool CanSelect(SelectFlags selectFlags) => true;

    public static Color GetCostColor(double cost)
    {
      // Costs under 1 and NaN get no colour. Otherwise 10 falls in the second band, 18 in the
      // third and 75 in the last; values above 100 are capped first.
      if (cost < 1.0 || double.IsNaN(cost))
        return Color.Transparent;
      if (cost > 100.0)
        cost = 100.0;
      Color color;
      if (cost <= 3.0)
        color = ServiceManager.VisualStyle.GetColor(SkinColors.OneCost);
      else if (cost <= 15.0)
        color = ServiceManager.VisualStyle.GetColor(SkinColors.FiveCost);
      else if (cost <= 20.0)
        color = ServiceManager.VisualStyle.GetColor(SkinColors.TwentyFiveCost);
      else if (cost <= 60.0)
        color = ServiceManager.VisualStyle.GetColor(SkinColors.FiftyCost);
      else
        color = ServiceManager.VisualStyle.GetColor(SkinColors.OneHandredPlusCost);
      // Alpha 100 of 255 keeps the band colour translucent over the node.
      return Color.FromArgb(100, color);
    }

    protected override void RegisterCommandHandlers()
    {
      base.RegisterCommandHandlers();
      // The plan focus handler is added after the base handlers.
      base.CommandHandlers.Add((ControllerCommandHandler) new PlanOperationFocusCommandHandler((PlanOperationModelController) this, base.ControllerService));
    }

    protected override IShape CreateShape()
    {
      this.panelShape = new DashedBorderPanelShape(base.ControllerService.ViewService, (Controller) this)
      {
        Size = this.Model.Size,
        VisibilityMode = VisibilityMode.AboveFollower,
        SelectionMode = ShapeSelectionMode.None
      };
      this.imageShape = new ImageProviderShape(base.ControllerService.ViewService, (Controller) this);
      this.imageShape.BeginUpdate();
      this.panelShape.AddChild((IShape) this.imageShape);
      this.imageShape.Image = this.OperationModel.Image;
      this.imageShape.Size = new SizeD(new Dimension(32), new Dimension(32));
      // Centres the 32-unit icon; a 120 by 60 node puts it at (44, 14).
      this.imageShape.Location = new PointD(this.Model.Size.Width.Value / 2.0 - this.imageShape.Size.Width.Value / 2.0, this.Model.Size.Height.Value / 2.0 - this.imageShape.Size.Height.Value / 2.0);
      this.imageShape.EndUpdate();
      // Runs after the icon is placed; it does nothing here, and subclasses fill in captions.
      this.UpdateCaption();
      if (this.OperationModel.BaseModel.GetProperty<bool>("HasWarnings"))
        this.AddMarkerImage(21, new PointD(new Dimension(0), this.imageShape.Location.Y + new Dimension(18)));
      if (this.OperationModel.BaseModel.GetProperty<bool>("IsParallelAware"))
        this.AddMarkerImage(4577, new PointD(this.imageShape.Location.X + new Dimension(24.5), this.imageShape.Location.Y + new Dimension(19)));
      return (IShape) this.panelShape;
    }

    protected override void FillShape(IShape shapeToFill)
    {
      base.FillShape(shapeToFill);
      var profilerSkin = Skin;
      this.panelShape.Color = profilerSkin.ModelBackColor;
      // The Triggers caption, if present, keeps its own text colour; when it is absent, comment is
      // null and every caption gets the skin colour.
      this.OperationModel.TryGetComment(CommentType.Triggers, out var comment);
      foreach (var Model in this.OperationModel.GetComments())
      {
        // Reference comparison, so only that exact comment object is skipped.
        if ((object) Model != (object) comment)
          Model.TextColor = profilerSkin.ModelForeColor;
      }
    }

    protected virtual void UpdateCaption()
    {
    }

    /// <summary>
    /// Adds a 16-unit marker, fetched at 48 pixels, as a child of the panel; panelShape must
    /// already exist.
    /// </summary>
    private void AddMarkerImage(int imageId, PointD location)
    {
      var transparentImageShape = new TransparentImageShape(base.ControllerService.ViewService, this);
      transparentImageShape.BeginUpdate();
      this.panelShape.AddChild((IShape) transparentImageShape);
      transparentImageShape.Image = ServiceManager.Images.GetImage(imageId, 48, 48, SkinColors.Window);
      transparentImageShape.Size = new SizeD(new Dimension(16), new Dimension(16));
      transparentImageShape.Location = location;
      transparentImageShape.EndUpdate();
    }
  }
}
