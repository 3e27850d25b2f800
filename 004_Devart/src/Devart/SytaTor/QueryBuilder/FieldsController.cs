/*
 * Keeps a vertically stacked, scrollable container of field rows sized to fit its children. When a
 * child changes size, UpdateSize calls CalculateMaxSize, which sums the heights of all child
 * models. The result becomes both Model.MaxSize and AutoScrollMinSize, so the scroll range follows
 * the content.
 */
using Devart.Diagram;
using Devart.SytaTor.Diagramming;

namespace Devart.SytaTor.QueryBuilder
{
    internal class FieldsController : ScrollContainerController, IAutoSizeController
    {
        public FieldsController(ControllerService controllerService, IModel model)
            : base(controllerService, model)
        {
            this.Shape.AlignStyle = ShapeAlignStyle.VerticalAlignToParent;
            this.AddTransParentCommandTypes(typeof(ClipboardPasteCommand));
        }

        protected override void RegisterCommandHandlers()
        {
            base.RegisterCommandHandlers();

            CommandHandlers.Add(new AddFieldCommandHandler(this, ControllerService));

            CommandHandlers.Add(new RemoveChildCommandHandler(this, ControllerService));
        }

        protected virtual SizeD CalculateMaxSize()
        {
            // The sum starts at zero in the model's own height unit. Children of 18 + 18 with a
            // minimum height of 50 give 50, and three children of 18 give 54. The width is always
            // taken from the current MaxSize.
            Dimension sumHeight = new Dimension(0d, Model.Size.Height.Unit);
            foreach (Model m in Model.Children)
            {
                sumHeight += m.Size.Height;
            }
            return new SizeD(Model.MaxSize.Width, Dimension.Max(sumHeight, Model.MinSize.Height));
        }

        protected override IShape CreateShape()
        {
            return new Devart.SytaTor.Diagramming.ScrollContainerShape(this.ControllerService.ViewService, this);
        }

        #region IAutoSizeController Members

        public void UpdateSize(Controller child)
        {
            Model.MaxSize = CalculateMaxSize();
            AutoScrollMinSize = Model.MaxSize;
        }

        #endregion
    }
}
