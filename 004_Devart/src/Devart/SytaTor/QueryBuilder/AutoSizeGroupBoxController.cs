using Devart.Diagram;
using System;

namespace Devart.SytaTor.QueryBuilder
{
	/// <summary>
	/// Supports automatic changes of the controller's size depending on its content
	/// </summary>
	internal class AutoSizeGroupBoxController : GroupBoxController, IAutoSizeController
	{
		public AutoSizeGroupBoxController(ControllerService controllerService, IModel model)
			: base(controllerService, model)
		{
			// Auto alignment lets the box follow its content size.
			Shape.AlignStyle = ShapeAlignStyle.Auto;
			AddTransParentCommandTypes(new Type[] { typeof(ClipboardPasteCommand) });
		}

		protected override void RegisterCommandHandlers()
		{
			base.RegisterCommandHandlers();
			// These child add and remove handlers give the box a chance to resize when its
			// children change.
			CommandHandlers.Add(new AutoSizeChildContainerAddChildCommandHandler(this, ControllerService));
			CommandHandlers.Add(new RemoveChildCommandHandler(this, ControllerService));
		}

		/// <summary>
		/// Calculates a new maxsize of the controller, depending on its children. 
		/// If there are no children, this method returns the original max size of the controller.
		/// </summary>
		protected virtual SizeD CalculateMaxSize()
		{
			// Sums the child heights in the model's own unit; it never goes below MinSize.Height,
			// which also covers the case with no children.
			Dimension newHeight = new Dimension(0f, Model.Size.Height.Unit);
			foreach (Model child in Model.Children)
				newHeight += child.Size.Height;
			return new SizeD(Model.MaxSize.Width,
				Dimension.Max(newHeight, Model.MinSize.Height));
		}

		/// <summary>
		/// Updates the size of the controller
		/// </summary>				
		public void UpdateSize(Controller controller)
		{
			Model.MaxSize = CalculateMaxSize();
			// The scroll area tracks the new maximum size, so content taller than the view can
			// still be scrolled to.
			AutoScrollMinSize = Model.MaxSize;
		}
	}
}
