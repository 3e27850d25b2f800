/*
 * Describes one task handed to the source control algorithms: either a whole algorithm or a single
 * algorithm item, the two data source types it works between, and an optional parent task for
 * nesting. The constructors come in pairs, so one of AlgorithmType and AlgorithmItemType carries
 * the given value and the other is set to None. State and Error are the only members that stay
 * settable after construction.
 */
using System;

namespace Devart.SytaTor.SourceControl
{
    internal class TaskInfo : ITaskInfo
    {
        public TaskInfo(AlgorithmItemType algorithmItemType, DataSourceType workflowSourceTypeA, DataSourceType workflowSourceTypeB)
        {
            this.AlgorithmItemType = algorithmItemType;
            this.AlgorithmType = AlgorithmType.None;
            this.SourceTypeA = workflowSourceTypeA;
            this.SourceTypeB = workflowSourceTypeB;
        }

        public TaskInfo(AlgorithmType algorithmType, DataSourceType workflowSourceTypeA, DataSourceType workflowSourceTypeB)
        {
            this.AlgorithmType = algorithmType;
            this.AlgorithmItemType = AlgorithmItemType.None;
            this.SourceTypeA = workflowSourceTypeA;
            this.SourceTypeB = workflowSourceTypeB;
        }

        /// <summary>
        /// Chains to the three-argument item constructor, so AlgorithmType is None, and then links
        /// the parent task.
        /// </summary>
        public TaskInfo(AlgorithmItemType algorithmItemType, DataSourceType workflowSourceTypeA, DataSourceType workflowSourceTypeB, ITaskInfo parent)
            : this(algorithmItemType, workflowSourceTypeA, workflowSourceTypeB)
        {
            this.Parent = parent;
        }

        public TaskInfo(AlgorithmType algorithmType, DataSourceType workflowSourceTypeA, DataSourceType workflowSourceTypeB, ITaskInfo parent)
            : this(algorithmType, workflowSourceTypeA, workflowSourceTypeB)
        {
            this.Parent = parent;
        }

        public AlgorithmItemType AlgorithmItemType { get; private set; }
        public AlgorithmType AlgorithmType { get; private set; }
        public DataSourceType SourceTypeA { get; private set; }
        public DataSourceType SourceTypeB { get; private set; }
        public ITaskInfo Parent { get; private set; }



        public Devart.SytaTor.Controls.TaskState State { get; set; }
        public Exception Error { get; set; }
    }

}
