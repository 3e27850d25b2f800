using Devart.Diagram;

namespace Devart.SytaTor.SqlServer.Profiler
{
    /// <summary>The count of rows (or their size) that a plan diagram's node hands to its parent, shown by the link between them (OperationLinkCommentController).</summary>
    internal class OperationLinkCommentModel : CommentModel
    {
        public OperationLinkCommentModel(OperationModel holderModel)
            : base(holderModel, ShapeAlignStyle.MiddleLeft)
        {
        }
    }
}
