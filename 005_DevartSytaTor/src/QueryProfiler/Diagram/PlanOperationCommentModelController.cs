/*
 * Sets the comment font from the profiler skin and places the comment relative to its holder
 * shape, shortens long text when filling, and swaps the base select, delete, move and focus
 * handlers for a text comment focus handler.
 */
using Devart.Diagram;
using Devart.Shell.Common.Utils;

namespace Devart.SytaTor.QueryProfiler.Diagram
{
	public class PlanOperationCommentModelController : CommentController
	{
		private PlanOperationCommentModel commentModel;
		private PlanOperationModel holderModel;

		private readonly Devart.Diagram.Diagram diagram;

		public PlanOperationCommentModelController(ControllerService controllerService, IModel model) : base(controllerService, model)
		{
			// The diagram must be set before InitializeComponent, which reads its view service.
			this.diagram = controllerService.Diagram;
			this.InitializeComponent();
		}

		public PlanOperationModel HolderModel
		{
			get { return this.holderModel ?? (this.holderModel = this.commentModel.HolderModel as PlanOperationModel); }
		}

		protected override void FillShape(IShape shapeToFill)
		{
			base.FillShape(shapeToFill);

			// Text over 30 characters keeps its first 27 plus an ellipsis, so 40 characters become
			// exactly 30.
			if (this.commentModel.Text?.Length > 30)
				this.commentModel.Text = this.commentModel.Text.Substring(0, 27) + "...";
		}

		protected override void RegisterCommandHandlers()
		{
			base.RegisterCommandHandlers();

			this.CommandHandlers.RemoveAll<SelectCommand>();
			this.CommandHandlers.RemoveAll<DeleteCommand>();
			this.CommandHandlers.RemoveAll<MoveCommand>();
			this.CommandHandlers.RemoveAll<CommentMoveCommand>();
			this.CommandHandlers.RemoveAll<FocusCommand>();

			this.CommandHandlers.Add(new TextCommentFocusCommandHandler(this, this.ControllerService)); // the diagram's own; the engine may register handlers before the constructor has set diagram
		}

		/// <summary>
		/// The horizontal offset is half the holder width times the scale factor, so a width of 120
		/// at 1.5 gives 90; Bottom scales the holder height plus the offset, Top uses the negated
		/// offset unscaled, and any other alignment leaves CommentOffset unchanged.
		/// </summary>
		private void InitializeComponent()
		{
			var skin = diagram.ViewService.GetService<ProfilerSkin>();

			this.commentModel = (PlanOperationCommentModel)this.Model;
			this.commentModel.Font = skin.ItemFont;

			double widthOffset = HolderModel.Size.WidthValue / 2 * WinUtils.ScaleFactor;

			if (this.commentModel.Align == ShapeAlignStyle.Bottom)
			{
				var heightOffset = (this.HolderModel.Size.HeightValue + this.commentModel.Offset) * WinUtils.ScaleFactor;
				this.commentModel.CommentOffset = new PointD(widthOffset, heightOffset, new PixelUnit());
			}
			else if (this.commentModel.Align == ShapeAlignStyle.Top)
			{
				this.commentModel.CommentOffset = new PointD(widthOffset, -this.commentModel.Offset, new PixelUnit());
			}
		}
	}
}
