/*
 * Refreshes the state of the database, the source folder and the database folder, then runs a
 * three-way compare. AddTaskInfos builds the progress entries and ExecuteInternal runs the
 * matching steps. Both methods branch on whether the database folder path exists, so the entries
 * they create must match the steps taken. A missing folder is recreated and filled by the supplied
 * update algorithm instead of being cleaned.
 */
using System.Threading.Tasks;

using Devart.SytaTor.SourceControl.Utils;

namespace Devart.SytaTor.SourceControl
{
	// Internal class
    internal class RefreshDedicatedAlgorithm : Algorithm
    {
        /// <summary>
        /// Created in AddTaskInfos and passed to the matching steps in ExecuteInternal. The DF
        /// entries stay null when their step is skipped.
        /// </summary>
        private TaskInfo refreshDbTaskInfo;
        private TaskInfo checkoutTaskInfo;
        private TaskInfo refreshSourceFolderTaskInfo;
        private TaskInfo refreshDFTaskInfo;
        private TaskInfo updateDFTaskInfo;
        private TaskInfo compareTaskInfo;
        private TaskInfo cleanDFTaskInfo;
        /// <summary>
        /// Supplied by the caller and run only when the database folder has to be rebuilt. The
        /// clean algorithm is built here over the same model and properties.
        /// </summary>
        private UpdateDatabaseFolderDedicatedAlgorithm updateDFAlgorithm;
        private CleanDatabaseFolderDedicatedAlgorithm cleanDFAlgorithm;

        public RefreshDedicatedAlgorithm(SourceControlModel sourceControlModel, SourceControlProperties properties, UpdateDatabaseFolderDedicatedAlgorithm updateDfAlgorithm)
            : base(sourceControlModel, properties)
        {
            this.updateDFAlgorithm = updateDfAlgorithm;
            cleanDFAlgorithm = new CleanDatabaseFolderDedicatedAlgorithm(sourceControlModel, properties);
        }

        protected override AlgorithmType AlgorithmType
        {
            get { return AlgorithmType.Refresh; }
        }

        protected override void AddTaskInfos(System.Collections.Generic.List<ITaskInfo> tasks)
        {
            refreshDbTaskInfo = new TaskInfo(AlgorithmItemType.RefreshRepository, DataSourceType.Database, DataSourceType.None, TaskInfo);
            checkoutTaskInfo = new TaskInfo(AlgorithmItemType.Checkout, DataSourceType.SourceFolder, DataSourceType.None, TaskInfo);
            refreshSourceFolderTaskInfo = new TaskInfo(AlgorithmItemType.RefreshRepository, DataSourceType.SourceFolder, DataSourceType.None, TaskInfo);
            refreshDFTaskInfo = null;
            compareTaskInfo = new TaskInfo(AlgorithmItemType.ThreeWayCompare, DataSourceType.None, DataSourceType.None, TaskInfo);
            updateDFTaskInfo = null;
            cleanDFTaskInfo = null;

            // List order is not run order. The database refresh runs at the same time as the
            // checkout and source folder refresh.
            tasks.Add(checkoutTaskInfo);
            tasks.Add(refreshSourceFolderTaskInfo);
            tasks.Add(refreshDbTaskInfo);

            // A missing folder gets both a refresh entry and an update entry. An existing folder
            // with no DatabaseFolderRepository gets only a refresh entry. Otherwise no DF entry
            // comes before the compare.
            bool dfFolderDeleted = !System.IO.Directory.Exists(SourceControlModel.Options.DatabaseFolderPath);
            if (dfFolderDeleted)
            {
                refreshDFTaskInfo = new TaskInfo(AlgorithmItemType.RefreshRepository, DataSourceType.DatabaseFolder, DataSourceType.None, TaskInfo);
                tasks.Add(refreshDFTaskInfo);
                updateDFTaskInfo = new TaskInfo(AlgorithmType.UpdateDf, DataSourceType.DatabaseFolder, DataSourceType.None, TaskInfo);
                tasks.Add(updateDFTaskInfo);
            }
            else if (Properties.DatabaseFolderRepository == null)
            {
                refreshDFTaskInfo = new TaskInfo(AlgorithmItemType.RefreshRepository, DataSourceType.DatabaseFolder, DataSourceType.None, TaskInfo);
                tasks.Add(refreshDFTaskInfo);
            }

            tasks.Add(compareTaskInfo);

            if (!dfFolderDeleted)
            {
                cleanDFTaskInfo = new TaskInfo(AlgorithmType.CleanDf, DataSourceType.DatabaseFolder, DataSourceType.None, TaskInfo);
                tasks.Add(cleanDFTaskInfo);
            }
        }

        protected override void ExecuteInternal(ActionParams actionParams)
        {
            // Empties the change lists up front, so nothing from an earlier refresh survives this
            // run.
            SourceControlModel.LocallyChangedObjects.Clear();
            SourceControlModel.RemotelyChangedObjects.Clear();
            SourceControlModel.ConflictedObjects.Clear();

            // Both tasks take the token. The source folder task runs the checkout and then the
            // refresh in sequence, while the database refresh runs beside it.
            var refreshDbTask = new Task(() =>
            {
                AlgorithmUtils.RefreshRepository(DataSourceType.Database, Properties.AlgorithmItems, actionParams.CancellationToken,
                                                 refreshDbTaskInfo);
            }, actionParams.CancellationToken);

            var refreshSourceFolderTask = new Task(() =>
            {
                AlgorithmUtils.DoCheckout(Properties.AlgorithmItems, actionParams.CancellationToken, checkoutTaskInfo);
                AlgorithmUtils.RefreshRepository(DataSourceType.SourceFolder, Properties.AlgorithmItems, actionParams.CancellationToken,
                                                 refreshSourceFolderTaskInfo);
            }, actionParams.CancellationToken);

            // Checked before the tasks start. WaitAll throws an AggregateException if either task
            // faults or is cancelled.
            actionParams.CancellationToken.ThrowIfCancellationRequested();

            refreshDbTask.Start();
            refreshSourceFolderTask.Start();
            Task.WaitAll(new[] { refreshDbTask, refreshSourceFolderTask });

            actionParams.CancellationToken.ThrowIfCancellationRequested();

            // Repeats the existence check made in AddTaskInfos. The folder is recreated before its
            // repository is refreshed.
            bool dfFolderDeleted = !System.IO.Directory.Exists(SourceControlModel.Options.DatabaseFolderPath);
            if (dfFolderDeleted)
            {
                System.IO.Directory.CreateDirectory(SourceControlModel.Options.DatabaseFolderPath);
                AlgorithmUtils.RefreshRepository(DataSourceType.DatabaseFolder, Properties.AlgorithmItems, actionParams.CancellationToken,
                                                 refreshDFTaskInfo);

                updateDFAlgorithm.Execute(actionParams, updateDFTaskInfo);
            }
            else if (Properties.DatabaseFolderRepository == null)
            {
                AlgorithmUtils.RefreshRepository(DataSourceType.DatabaseFolder, Properties.AlgorithmItems, actionParams.CancellationToken,
                                                 refreshDFTaskInfo);
            }

            // Unlocked in finally, so a compare that fails or is cancelled still releases the
            // item.
            var compareAlgorithm = (ThreeWayCompareAlgorithmItem)Properties.AlgorithmItems.LockAlgorithmItem(AlgorithmItemType.ThreeWayCompare);
            try
            {
                compareAlgorithm.Execute(actionParams.CancellationToken, compareTaskInfo);
            }
            finally
            {
                Properties.AlgorithmItems.UnlockAlgorithmItem(compareAlgorithm);
            }            

            // Uses the flag taken before the folder was recreated, so a rebuilt folder is not
            // cleaned in the same run.
            if (!dfFolderDeleted)
            {
				cleanDFAlgorithm.Execute(actionParams, cleanDFTaskInfo);
            }
        }
    }
}
