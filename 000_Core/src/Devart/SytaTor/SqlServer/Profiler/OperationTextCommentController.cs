using System.Drawing;
using Devart.Diagram;

namespace Devart.SytaTor.SqlServer.Profiler
{
    /// <summary>
    /// Shows a text comment centered under its node, in the skin's font and colour; the cost comment follows the cost kind the profiler's service chooses. Not selectable, movable or deletable.
    /// </summary>
    internal class OperationTextCommentController : CommentController
    {
        private const int ObjectTextWidth = 150;
        private readonly ProfilerService profilerService;

        public OperationTextCommentController(ControllerService controllerService, IModel model)
            : base(controllerService, model)
        {
            var comment = (OperationTextCommentModel)model;
            var skin = controllerService.ViewService.GetService<ProfilerSkin>();
            comment.Color = Color.Transparent;
            if (skin != null)
            {
                comment.Font = skin.ItemFont;
                if (!skin.ModelForeColor.IsEmpty)
                    comment.TextColor = skin.ModelForeColor;
            }
            var objectComment = comment as ObjectTypeCommentModel;
            if (objectComment != null && !objectComment.TextFormatted)
                objectComment.FormatText(ObjectTextWidth);
            profilerService = controllerService.GetService<ProfilerService>();
            if (profilerService != null && IsCostComment)
            {
                profilerService.CostTypeChanged += ProfilerService_CostTypeChanged;
                UpdateCost(profilerService.CostType);
            }
        }

        private OperationTextCommentModel Comment => (OperationTextCommentModel)Model;

        private bool IsCostComment
        {
            get
            {
                CommentModel cost;
                return ((OperationModel)Comment.HolderModel).TryGetComment(CommentType.Cost, out cost) && cost == Comment;
            }
        }

        protected override void RegisterCommandHandlers()
        {
            base.RegisterCommandHandlers();
            CommandHandlers.RemoveAll<SelectCommand>();
            CommandHandlers.RemoveAll<DeleteCommand>();
            CommandHandlers.RemoveAll<MoveCommand>();
            CommandHandlers.RemoveAll<FocusCommand>();
        }

        /// <summary>Centers the text under the holder, Offset pixels below it.</summary>
        protected override void FillShape(IShape shapeToFill)
        {
            var holder = (OperationModel)Comment.HolderModel;
            var size = ControllerService.ViewService.FontHelper.MeasureString(Comment.Text ?? string.Empty, Comment.Font, StringFormat.GenericDefault);
            Comment.CommentOffset = new PointD(-size.WidthValue / 2, holder.Size.HeightValue / 2 + Comment.Offset);
            base.FillShape(shapeToFill);
        }

        protected override void ModelDeleting(object sender, System.EventArgs e)
        {
            if (profilerService != null)
                profilerService.CostTypeChanged -= ProfilerService_CostTypeChanged;
            base.ModelDeleting(sender, e);
        }

        private void ProfilerService_CostTypeChanged(object sender, Devart.Shell.EventArgs<CostTypeState> e)
        {
            UpdateCost(e.Value);
        }

        /// <summary>The cost comment: the node's share of the plan's operator, CPU or I/O cost, or nothing.</summary>
        private void UpdateCost(CostTypeState costType)
        {
            var node = ((OperationModel)Comment.HolderModel).BaseModel;
            double share;
            switch (costType)
            {
                case CostTypeState.CostCPU: share = node.EstCPUPercentCostValue; break;
                case CostTypeState.CostIO: share = node.EstIOPercentCostValue; break;
                case CostTypeState.CostOperator: share = node.EstOperatorPercentCostValue; break;
                default: Comment.Text = string.Empty; return;
            }
            Comment.Text = string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0}: {1:0} %", MsSqlProfilerSR.EstCost, double.IsNaN(share) ? 0 : share * 100);
        }
    }
}
