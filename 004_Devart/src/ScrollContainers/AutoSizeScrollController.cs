/*
 * Makes a scroll container follow the total height of its children. UpdateSize sets the model's
 * MaxSize to the summed child heights, raised to at least the MinSize height, and keeps the
 * current MaxSize width. It then copies that size to AutoScrollMinSize, so the scrollable area
 * spans all the content.
 */
namespace ScrollContainers
{
  using System;
  using System.Windows.Forms;
  using Devart.Diagram;

  /// <summary>
  /// Represents a <see cref="ScrollContainerController"/> whose size follows the height of its children.
  /// </summary>
  class AutoSizeScrollController : ScrollContainerController, IAutoSizeController
  {
    #region Create methods

    /// <summary>
    /// Constructs a <b><see cref="AutoSizeScrollController"/></b> object.
    /// </summary>
    /// <param name="controllerService">The service of controllers.</param>
    /// <param name="model">The model.</param>
    public AutoSizeScrollController(ControllerService controllerService, IModel model)
      : base(controllerService, model)
    {
      // The shape is aligned to the top, and clipboard paste commands are registered as
      // transparent-parent command types.
      Shape.AlignStyle = ShapeAlignStyle.Top;
      AddTransParentCommandTypes(new Type[] { typeof(ClipboardPasteCommand) });
    }

    protected override void RegisterCommandHandlers()
    {
      base.RegisterCommandHandlers();

      CommandHandlers.Add(new ScrollContentCommandHandler(this, ControllerService));
      CommandHandlers.Add(new RemoveChildCommandHandler(this, ControllerService));
    }

    #endregion Create methods

    #region Accessible methods

    protected virtual SizeD CalculateMaxSize()
    {
      // The sum starts at zero in the model's own height unit, so child heights add onto it. For
      // example, three 18-high children give 54, which a MinSize height of 100 raises to 100.
      Dimension newHeight = new Dimension(0, Model.Size.Height.Unit);

      foreach (Devart.Diagram.Model child in Model.Children)
        newHeight += child.Size.Height;

      return new SizeD(Model.MaxSize.Width, Dimension.Max(newHeight, Model.MinSize.Height));
    }
    #endregion Accessible methods

    #region IAutoSizeController Members
    public void UpdateSize(Controller controller)
    {
      Model.MaxSize = CalculateMaxSize();
      // Must run after the MaxSize assignment, because it copies the newly computed value.
      this.AutoScrollMinSize = Model.MaxSize;
    }
    #endregion IAutoSizeController Members
  }
}
