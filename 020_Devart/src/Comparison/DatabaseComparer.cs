/*
 * Compares database objects in two passes and prepares the result for the folder side. Execute
 * compares the reader's objects with the snapshot's, keeps the source objects found equal, then
 * compares those with the writer's objects. The second result is narrowed by the objects named in
 * the action parameters or by the context's exclusion lists, revision items are generated from it,
 * and the folder comparison mode is set. Each stage reports through one of the steps built in
 * CreateTasks.
 */
using System.Collections.Generic;
using Devart.SytaTor.SourceControl;
using Devart.SytaTor;
using Devart.SytaTor.Compare;
using App.Services;
using ComparisonStates;
using TaskProgressModel;
using Tasks.Named;
using Tasks.Runners;
using Tasks.SimpleObjects;

namespace Comparison
{
    internal class DatabaseComparer : TaskRunnerBase
    {
        private SyncStep taskComparisonDatabases;
        private SyncStep taskComparisonServers;
        private SyncStep taskComparisonFinal;
        private SyncStep taskClearCacheCompareResult;

        public DatabaseComparer(TaskContext context, ServiceContext services) : base(context, services)
        {
            
        }

        protected override AlgorithmType GetTaskKind()
        {
            return AlgorithmType.DatabaseCompare;
        }

        /// <summary>
        /// Execute passes these step fields to the comparison commands, so it relies on this method
        /// having run first.
        /// </summary>
        protected override void CreateTasks(List<ITaskItem> tasks)
        {
            taskComparisonDatabases = new SyncStep(ServiceKey.ObjectComparison, ComparisonSide.Source, ComparisonSide.Remote, GetProgress());
            taskComparisonServers = new SyncStep(ServiceKey.Default, ComparisonSide.Folder, ComparisonSide.Result, GetProgress());
            taskComparisonFinal = new SyncStep(ServiceKey.ObjectComparison, ComparisonSide.Source, ComparisonSide.Folder, GetProgress());
            taskClearCacheCompareResult = new SyncStep(ServiceKey.RevisionGeneration, ComparisonSide.Source, ComparisonSide.Folder, GetProgress());
            tasks.Add(taskComparisonDatabases);
            tasks.Add(taskComparisonServers);
            tasks.Add(taskComparisonFinal);
            tasks.Add(taskClearCacheCompareResult);
        }

        protected override void Execute(ActionParameters actionParams)
        {
            IComparisonResult compareFromDatabases = ComparisonWorkflows.ComparisonCommands.CompareObjects(GetOptions().GetReader().GetDbObjects(), GetOptions().GetSnapshot().GetDbObjects(), GetOptions().GetRegistry(), actionParams.GetCancellationToken(), taskComparisonDatabases);
            // Only objects equal between reader and snapshot take part here; for example, if 3 of
            // 10 objects were equal, the writer's objects are compared against those 3.
            IComparisonResult comparisonResult = ComparisonWorkflows.ComparisonCommands.CompareObjects(GetEqualSourceObjects(compareFromDatabases), GetOptions().GetWriter().GetDbObjects(), GetOptions().GetRegistry(), actionParams.GetCancellationToken(), taskComparisonFinal);

            // Stays null when the parameters are neither a NamedObjectTask nor a SimpleObjectTask,
            // and null is then what reaches the filter.
            IEnumerable<ComparisonPair> currentBlocks = null;
            var namedObjectTask = actionParams as NamedObjectTask;
            if (namedObjectTask != null)
            {
                // Objects named by the task are used; if it returns null, the context's current
                // exclusions are used instead.
                currentBlocks = namedObjectTask.GetObjects() ?? GetContext().GetCurrentExclusions();
            }
            else
            {
                var simpleObjectTask = actionParams as SimpleObjectTask;
                if (simpleObjectTask != null)
                {
                    // Same fallback, but to the remote exclusion list.
                    currentBlocks = simpleObjectTask.GetObjects() ?? GetContext().GetRemoteExclusions();
                }
            }

            // Filtering runs before revision items are generated, so they are built from the
            // narrowed result.
            MetadataFactories.MetadataProviderFactory.FilterComparisonResult(comparisonResult, currentBlocks);
            ComparisonWorkflows.ComparisonCommands.GenerateRevisionItems(comparisonResult, ComparisonSide.Source, ComparisonSide.Folder, GetOptions().GetRegistry(), actionParams.GetCancellationToken(), taskClearCacheCompareResult);
            ComparisonWorkflows.ComparisonCommands.SetComparisonMode(ComparisonSide.Folder, GetOptions().GetRegistry(), actionParams.GetCancellationToken(), taskComparisonServers);
        }
        
        /// <summary>
        /// Collects the Source side of each comparison object in the Equal state; the list is never
        /// null and is empty when nothing matched or EqualCount is zero.
        /// </summary>
        private IList<IDbObject> GetEqualSourceObjects(IComparisonResult comparisonResult)
        {
            IList<IDbObject> equalObjects = new List<IDbObject>();
            if (comparisonResult.EqualCount > 0L)
            {
                foreach (IComparisonObject comparisonObject in comparisonResult.ComparisonObjects)
                {
                    if (comparisonObject.State == ComparisonState.Equal)
                    {
                        equalObjects.Add(comparisonObject.Source);
                    }
                }
            }
            return equalObjects;
        }
    }
}
