using Devart.Diagram;

namespace Devart.SytaTor.SqlServer.Profiler
{
    /// <summary>A line of text under a plan diagram's node (its name, objects or cost), Offset pixels below the node. Written from 038's ObjectTypeCommentModel and the plan diagram.</summary>
    internal class OperationTextCommentModel : CommentModel
    {
        public OperationTextCommentModel(OperationModel holderModel, ShapeAlignStyle align, int offset)
            : base(holderModel, align)
        {
            Offset = offset;
        }

        public int Offset { get; }
    }
}
