/*
 * Runs a database synchronization as a sequence of progress steps. CreateTasks picks the steps
 * from whether the database folder exists and whether a writer is configured, and Execute follows
 * the same branches: it clears exclusion lists, loads the source and remote sides in parallel,
 * clones into the folder when needed, runs the injected DatabaseComparer for a new folder, clears
 * the comparison cache and, for an existing folder, runs a table sync job. The step fields are
 * shared between the two methods, and those for branches not taken stay null.
 */
using System.Collections.Generic;
using Devart.SytaTor.SourceControl;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using App.Services;
using Comparison;
using DatabaseComparison.Tasks;
using SyncJobs;
using TaskProgressModel;
using Tasks.Runners;

namespace Synchronization
{
    internal class DatabaseSynchronizer : TaskRunnerBase
    {
        private SyncStep taskCheckRepository;
        private SyncStep taskDownloadXmlFile;
        private SyncStep taskPopulateDatabaseFolder;
        private SyncStep taskCheckCloneDatabase;
        private SyncStep taskCloneDatabase;
        private SyncStep taskLoadInitialSnapshot;
        private SyncStep taskClearCacheCompareResult;
        /// <summary>
        /// Injected comparer; Execute runs it only when the database folder had to be created.
        /// </summary>
        private readonly DatabaseComparer databaseComparer;
        /// <summary>
        /// Built with the same context and services as this runner; run only when the folder
        /// already existed.
        /// </summary>
        private readonly TableSyncJob tableSyncJob;

        public DatabaseSynchronizer(TaskContext context, ServiceContext services, DatabaseComparer comparer): base(context, services)
        {
            databaseComparer = comparer;
            tableSyncJob = new TableSyncJob(context, services);
        }

        protected override AlgorithmType GetTaskKind()
        {
            return AlgorithmType.DatabaseSync;
        }

        protected override void CreateTasks(List<ITaskItem> tasks)
        {
            taskLoadInitialSnapshot = new SyncStep(ServiceKey.Default, ComparisonSide.Source, ComparisonSide.Result, GetProgress());
            taskCheckRepository = new SyncStep(ServiceKey.OperationExecution, ComparisonSide.Remote, ComparisonSide.Result, GetProgress());
            taskCheckCloneDatabase = new SyncStep(ServiceKey.Default, ComparisonSide.Remote, ComparisonSide.Result, GetProgress());
            taskCloneDatabase = null;
            taskClearCacheCompareResult = new SyncStep(ServiceKey.DatabaseComparison, ComparisonSide.Result, ComparisonSide.Result, GetProgress());
            taskDownloadXmlFile = null;
            taskPopulateDatabaseFolder = null;
            tasks.Add(taskCheckRepository);
            tasks.Add(taskCheckCloneDatabase);
            tasks.Add(taskLoadInitialSnapshot);
            // Checked when the list is built; Execute checks the directory again and takes the
            // same branches.
            bool folderMissing = !Directory.Exists(GetContext().Options.DatabaseFolderPath);
            // A missing folder needs both a clone step and the comparer step; an existing folder
            // with no writer needs only the clone step.
            if (folderMissing)
            {
                taskCloneDatabase = new SyncStep(ServiceKey.Default, ComparisonSide.Folder, ComparisonSide.Result, GetProgress());
                tasks.Add(taskCloneDatabase);
                taskDownloadXmlFile = new SyncStep(AlgorithmType.DatabaseCompare, ComparisonSide.Folder, ComparisonSide.Result, GetProgress());
                tasks.Add(taskDownloadXmlFile);
            }
            else if (GetOptions().GetWriter() == null)
            {
                taskCloneDatabase = new SyncStep(ServiceKey.Default, ComparisonSide.Folder, ComparisonSide.Result, GetProgress());
                tasks.Add(taskCloneDatabase);
            }
            tasks.Add(taskClearCacheCompareResult);
            // Table sync is listed only for an existing folder, after the cache clearing step.
            if (!folderMissing)
            {
                taskPopulateDatabaseFolder = new SyncStep(AlgorithmType.TableSync, ComparisonSide.Folder, ComparisonSide.Result, GetProgress());
                tasks.Add(taskPopulateDatabaseFolder);
            }
        }

        protected override void Execute(ActionParameters actionParams)
        {
            // These are the lists DatabaseComparer falls back to when a task names no objects, so
            // each run starts without exclusions.
            GetContext().GetCurrentExclusions().Clear();
            GetContext().GetRemoteExclusions().Clear();
            GetContext().GetScriptExclusions().Clear();
            // Tasks are created unstarted so cancellation can be checked before either begins.
            var loadInitial1 = new Task(() => ComparisonWorkflows.ComparisonCommands.SetComparisonMode(ComparisonSide.Source, GetOptions().GetRegistry(), actionParams.GetCancellationToken(), taskLoadInitialSnapshot), actionParams.GetCancellationToken());
            // Runs the repository operation and then the remote mode setting in order, alongside
            // the source load.
            var loadInitial2 = new Task(() =>
            {
                ComparisonWorkflows.ComparisonCommands.ExecuteOperation(GetOptions().GetRegistry(), actionParams.GetCancellationToken(), taskCheckRepository);
                ComparisonWorkflows.ComparisonCommands.SetComparisonMode(ComparisonSide.Remote, GetOptions().GetRegistry(), actionParams.GetCancellationToken(), taskCheckCloneDatabase);
            }, actionParams.GetCancellationToken());
            actionParams.GetCancellationToken().ThrowIfCancellationRequested();
            loadInitial1.Start();
            loadInitial2.Start();
            // Blocks until both loads finish; a failure or cancellation in either surfaces as an
            // AggregateException.
            Task.WaitAll(loadInitial1, loadInitial2);
            actionParams.GetCancellationToken().ThrowIfCancellationRequested();
            bool folderMissing = !Directory.Exists(GetContext().Options.DatabaseFolderPath);
            // folderMissing keeps its value after the directory is created, so the table sync
            // below is skipped on this run.
            if (folderMissing)
            {
                Directory.CreateDirectory(GetContext().Options.DatabaseFolderPath);
                ComparisonWorkflows.ComparisonCommands.SetComparisonMode(ComparisonSide.Folder, GetOptions().GetRegistry(), actionParams.GetCancellationToken(), taskCloneDatabase);
                databaseComparer.Run(actionParams, taskDownloadXmlFile);
            }
            else if (GetOptions().GetWriter() == null)
            {
                ComparisonWorkflows.ComparisonCommands.SetComparisonMode(ComparisonSide.Folder, GetOptions().GetRegistry(), actionParams.GetCancellationToken(), taskCloneDatabase);
            }
            ClearCache(actionParams.GetCancellationToken(), taskClearCacheCompareResult);
            if (!folderMissing)
            {
                tableSyncJob.Run(actionParams, taskPopulateDatabaseFolder);
            }
        }
        
        /// <summary>
        /// Resolves the comparison task from the registry and releases it in the finally block even
        /// if Run throws or is cancelled; the cast throws InvalidCastException if another type is
        /// registered under this key.
        /// </summary>
        private void ClearCache(CancellationToken cancellationToken, ITaskItem actionTask)
        {
            var comparisonTask = (DatabaseComparisonTask) GetOptions().GetRegistry().Resolve(ServiceKey.DatabaseComparison);
            try
            {
                comparisonTask.Run(cancellationToken, actionTask);
            }
            finally
            {
                GetOptions().GetRegistry().Release(comparisonTask);
            }
        }
    }
}
