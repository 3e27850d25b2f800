using System.Drawing;
using Devart.Diagram;

namespace Devart.SytaTor.SqlServer.Profiler
{
    /// <summary>
    /// Shows a plan diagram's node as its operator's image, takes the focus and selection (not moves or deletes), tells the profiler's hint service when the mouse enters it, and shows a running operator's counters (Update).
    /// </summary>
    internal class OperationModelController : Controller
    {
        public OperationModelController(ControllerService controllerService, IModel model)
            : base(controllerService, model)
        {
        }

        private OperationModel Operation => (OperationModel)Model;

        /// <summary>The shape the focus frame goes around: the node's image.</summary>
        public IShape GetFocusingShape()
        {
            return Shape;
        }

        protected override void RegisterCommandHandlers()
        {
            base.RegisterCommandHandlers();
            CommandHandlers.RemoveAll<DeleteCommand>();
            CommandHandlers.RemoveAll<MoveCommand>();
            CommandHandlers.RemoveAll<FocusCommand>();
            CommandHandlers.Add(new OperationFocusCommandHandler(this, ControllerService));
        }

        protected override IShape CreateShape()
        {
            var shape = new RectangleShape(ControllerService.ViewService, this);
            var skin = ControllerService.ViewService.GetService<ProfilerSkin>();
            shape.BackColor = skin == null || skin.ModelBackColor.IsEmpty ? Color.Transparent : skin.ModelBackColor;
            shape.Image = Operation.Image;
            if (Operation.Image == null)
            {
                shape.BorderColor = Color.Gray;
                shape.Text = System.Convert.ToString(Operation.BaseModel.StatementValue);
            }
            shape.HintText = System.Convert.ToString(Operation.BaseModel.StatementValue);
            return shape;
        }

        public override bool Execute(Command command)
        {
            if (command is MouseEnterCommand)
                ControllerService.GetService<ProfilerDiagramToolTipService>()?.ShowModelTooltip(new DiagramHintEventArgs(Model));
            return base.Execute(command);
        }

        /// <summary>A running operator's counters: the rows it has handed on show on its link, which is animated while they flow.</summary>
        public void Update(OperatorCounterInfo counters)
        {
            if (counters == null || !counters.RowCount.HasValue)
                return;
            CommentModel comment;
            if (Operation.TryGetComment(CommentType.Link, out comment))
                (ControllerService.GetControllerForModel(comment) as OperationLinkCommentController)?.UpdateCaption(counters.RowCount.Value);
            foreach (var link in Operation.InLinks)
            {
                var linkController = ControllerService.GetControllerForModel(link) as OperationLinkController;
                if (linkController == null)
                    continue;
                if (counters.RowCount.Value > 0 && !counters.CloseTime.HasValue)
                    linkController.StartAnimation();
                else
                    linkController.StopAnimation();
            }
            Refresh();
        }
    }
}
