using Devart.Diagram;

namespace Devart.SytaTor.SqlServer.Profiler
{
    /// <summary>The link from a plan diagram's node (OutModel) to a node that feeds it rows (InModel); a real-time link is animated while rows flow.</summary>
    internal class OperationLinkModel : LinkModel
    {
        public OperationLinkModel(OperationModel outModel, OperationModel inModel, bool realTime)
            : base(outModel, inModel)
        {
            RealTime = realTime;
        }

        public bool RealTime { get; }

        /// <summary>What the link's width shows: rows or data size (set by the profiler's service).</summary>
        public LineWidthTypeState LineWidthState { get; set; }
    }
}
