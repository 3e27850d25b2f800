// Stand-in for the Devart.Diagram engine's buttons drawn on a diagram (a background, then a glyph, by the button's highlight) and its collapse buttons, which fold and unfold the box of the model that they belong to.
using System;
using System.Drawing;

namespace Devart.Diagram
{
    /// <summary>A model whose box can be folded to its fixed part (the caption, FixedHeight high).</summary>
    public interface ICollapsableModel : IModel
    {
        bool IsCollapsed { get; set; }
        Dimension FixedHeight { get; set; }
    }

    /// <summary>
    /// A button shape: its background, then its glyph, in its bounds. The engine's versions draw on the canvas interface
    /// or on the GDI canvas; the ICanvas overloads draw through the GdiCanvas ones unless a button draws there itself.
    /// </summary>
    public abstract class ButtonShapeBase : InteractionShape
    {
        protected ButtonShapeBase(ViewService service, Controller controller) : base(service, controller) { }

        public override void Paint(GdiCanvas canvas)
        {
            if (!Visible)
                return;
            RectangleF bounds = WorldBounds.ToRectangleF();
            DrawBackground((ICanvas)canvas, bounds.Location, bounds.Size);
            DrawGlyph((ICanvas)canvas, bounds.Location, bounds.Size);
        }

        protected virtual void DrawBackground(ICanvas canvas, PointF drawLocation, SizeF drawSize) { DrawBackground(canvas as GdiCanvas ?? new GdiCanvas(canvas.UsedGraphics), drawLocation, drawSize); }
        protected virtual void DrawGlyph(ICanvas canvas, PointF drawLocation, SizeF drawSize) { DrawGlyph(canvas as GdiCanvas ?? new GdiCanvas(canvas.UsedGraphics), drawLocation, drawSize); }
        protected virtual void DrawBackground(GdiCanvas canvas, PointF drawLocation, SizeF drawSize) { }
        protected virtual void DrawGlyph(GdiCanvas canvas, PointF drawLocation, SizeF drawSize) { }
    }

    /// <summary>The controller of a button: a click with the left button on its shape presses it.</summary>
    public interface IButtonController
    {
        void PerformButtonClick();
    }

    /// <summary>A check box drawn on the diagram (a column's check in a table).</summary>
    public class CheckButtonShape : ButtonShapeBase
    {
        public CheckButtonShape(ViewService service, IButtonController controller) : base(service, controller as Controller) { }

        public System.Windows.Forms.CheckState CheckState { get; set; }

        protected override void DrawGlyph(GdiCanvas canvas, PointF drawLocation, SizeF drawSize)
        {
            var box = new Rectangle(Point.Round(drawLocation), System.Drawing.Size.Round(drawSize));
            var state = CheckState == System.Windows.Forms.CheckState.Checked ? System.Windows.Forms.ButtonState.Checked : System.Windows.Forms.ButtonState.Normal;
            System.Windows.Forms.ControlPaint.DrawCheckBox(canvas.Graphics, box, state | System.Windows.Forms.ButtonState.Flat);
            if (CheckState == System.Windows.Forms.CheckState.Indeterminate)
                canvas.Graphics.FillRectangle(Brushes.Gray, Rectangle.Inflate(box, -3, -3));
        }
    }

    /// <summary>A button that shows whether its box is folded (IsCollapsed).</summary>
    public class CollapseButtonShape : ButtonShapeBase
    {
        public CollapseButtonShape(ViewService service, Controller controller) : base(service, controller) { }

        public bool IsCollapsed { get; set; }
    }

    /// <summary>The controller of a collapse button: a click folds or unfolds the model of the controller that it belongs to.</summary>
    public class CollapseButtonController : ButtonControllerBase
    {
        public CollapseButtonController(ControllerService controllerService, Controller collapsableController) : base(controllerService)
        {
            CollapsableController = collapsableController;
        }

        public Controller CollapsableController { get; }

        protected override IShape CreateShape() { return new CollapseButtonShape(ControllerService.ViewService, this); }

        protected override void OnClick(EventArgs e)
        {
            if (CollapsableController.Model is ICollapsableModel model)
            {
                model.IsCollapsed = !model.IsCollapsed;
                if (Shape is CollapseButtonShape button)
                    button.IsCollapsed = model.IsCollapsed;
            }
            base.OnClick(e);
        }
    }

    /// <summary>A collapse button drawn as a cross (a smaller button of the same kind).</summary>
    public class CollapseCrossController : CollapseButtonController
    {
        public CollapseCrossController(ControllerService controllerService, Controller collapsableController) : base(controllerService, collapsableController) { }
    }
    /// <summary>
    /// The controller of a box that folds to its fixed part: its shape is an outer shape holding the fixed part (the
    /// caption, FixedHeight high) and below it the collapsed part (the children's area), which is hidden while the
    /// model is collapsed.
    /// </summary>
    public abstract class CollapsableControllerBase : Controller
    {
        protected CollapsableControllerBase(ControllerService controllerService, IModel model) : base(controllerService, model) { }

        public IShape FixedShape { get; private set; }
        public IShape CollapsedShape { get; private set; }

        protected virtual IShape CreateOuterShape() { return new PanelShape(ControllerService.ViewService, this); }

        protected abstract void PopulateInnerShapes(IShape outerShape, IShape fixedShape, IShape collapsedShape);

        /// <summary>Places a child controller's shape in the collapsed part.</summary>
        protected internal override void AddChildShape(Controller childController)
        {
            ((ShapeBase)CollapsedShape).AddChild(childController.Shape);
        }

        protected override IShape CreateShape()
        {
            IShape outer = CreateOuterShape();
            FixedShape = new PanelShape(ControllerService.ViewService, this);
            CollapsedShape = new PanelShape(ControllerService.ViewService, this);
            ((ShapeBase)outer).AddChild(FixedShape);
            ((ShapeBase)outer).AddChild(CollapsedShape);
            PopulateInnerShapes(outer, FixedShape, CollapsedShape);
            return outer;
        }

        /// <summary>Sizes the fixed part to FixedHeight and the collapsed part to the rest, hidden while collapsed.</summary>
        protected override void FillShape(IShape shapeToFill)
        {
            base.FillShape(shapeToFill);
            if (FixedShape == null || !(Model is ICollapsableModel model))
                return;
            FixedShape.Size = new SizeD(shapeToFill.Size.Width, model.FixedHeight);
            CollapsedShape.Location = new PointD(Dimension.Empty, model.FixedHeight);
            CollapsedShape.Size = new SizeD(shapeToFill.Size.Width, new Dimension(Math.Max(0, shapeToFill.Size.HeightValue - model.FixedHeight.ToPixels()), MeasurementUnits.PixelUnit));
            CollapsedShape.Visible = !model.IsCollapsed;
        }
    }
}
