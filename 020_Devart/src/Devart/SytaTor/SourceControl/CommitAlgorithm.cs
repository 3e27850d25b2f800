/*
 * Commits database changes to version control. It compares database objects with source-folder
 * objects, narrows the result to the chosen objects and writes the differences into the source
 * folder. It then checks the resulting revision items in with the given comment and refreshes the
 * source-folder repository. AddTaskInfos creates one TaskInfo per stage, and ExecuteInternal
 * relies on those fields, passing each to the matching AlgorithmUtils call. If the check-in raises
 * a VersionControlException or is cancelled, the revision items produced by synchronization are
 * reverted and the exception is rethrown.
 */
using System;
using System.Collections.Generic;
using Devart.SytaTor.SourceControl.Utils;
using Devart.SytaTor.VersionControl;

namespace Devart.SytaTor.SourceControl
{
    internal class CommitAlgorithm : Algorithm
    {
        private TaskInfo compareTaskInfo;
        private TaskInfo synchronizeTaskInfo;
        private TaskInfo checkinTaskInfo;
        private TaskInfo otherOperationsTaskInfo;
        private TaskInfo refreshRepositoryTaskInfo;

        protected override AlgorithmType AlgorithmType
        {
			get { return AlgorithmType.Commit; }
		}

		public CommitAlgorithm(SourceControlModel sourceControlModel, SourceControlProperties properties)
			: base(sourceControlModel, properties)
		{
		}

		protected override void AddTaskInfos(List<ITaskInfo> tasks)
		{
			// Compare and synchronize run from Database (first source) to SourceFolder (second
			// source). The last three stages work on the source folder alone, so their second
			// source is None. Every stage is parented to this algorithm's own TaskInfo.
			compareTaskInfo = new TaskInfo(AlgorithmItemType.Compare, DataSourceType.Database, DataSourceType.SourceFolder, TaskInfo);
			synchronizeTaskInfo = new TaskInfo(AlgorithmItemType.Synchronize, DataSourceType.Database, DataSourceType.SourceFolder, TaskInfo);
			checkinTaskInfo = new TaskInfo(AlgorithmItemType.Checkin, DataSourceType.SourceFolder, DataSourceType.None, TaskInfo);
			otherOperationsTaskInfo = new TaskInfo(AlgorithmItemType.OtherOperations, DataSourceType.SourceFolder, DataSourceType.None, TaskInfo);
			refreshRepositoryTaskInfo = new TaskInfo(AlgorithmItemType.RefreshRepository, DataSourceType.SourceFolder, DataSourceType.None, TaskInfo);

			// Added in the same order in which ExecuteInternal runs the stages.
			tasks.Add(compareTaskInfo);
			tasks.Add(synchronizeTaskInfo);
			tasks.Add(checkinTaskInfo);
			tasks.Add(otherOperationsTaskInfo);
			tasks.Add(refreshRepositoryTaskInfo);
		}

		protected override void ExecuteInternal(ActionParams actionParams)
		{
			Compare.IComparisonResult comparisonResult = AlgorithmUtils.DoCompare(Properties.DatabaseRepository.DbObjects, Properties.SourceFolderRepository.DbObjects, Properties.AlgorithmItems, actionParams.CancellationToken, compareTaskInfo);

			// This is the same object, not a copy. Filtering it in place also narrows
			// comparisonResult, which DoSynchronize receives next.
			Compare.IComparisonResult synchComparisonResult = comparisonResult;
            // The cast assumes CommitParams. A null Objects list means every locally changed
            // object in the model is committed.
            IEnumerable<ComparisonObject> comparisonObjects = ((CommitParams)actionParams).Objects;
            if (comparisonObjects == null)
                comparisonObjects = SourceControlModel.LocallyChangedObjects;

            ComparisonUtils.FilterComparisonResult(synchComparisonResult, comparisonObjects);

			// The revision items returned here are what DoCommit checks in and what DoRevert rolls
			// back on failure.
			IList<IRevisionItem> referencedRevisionItems = AlgorithmUtils.DoSynchronize(comparisonResult, DataSourceType.Database, DataSourceType.SourceFolder, Properties.AlgorithmItems, actionParams.CancellationToken, synchronizeTaskInfo);

			// Only version-control errors and cancellation trigger a revert. Any other exception
			// propagates without restoring the source folder.
			try
			{
				AlgorithmUtils.DoCommit(referencedRevisionItems, ((CommitParams)actionParams).Comment, Properties.AlgorithmItems, actionParams.CancellationToken, checkinTaskInfo);
			}
            catch (VersionControlException)
			{
				// Reverting undoes the synchronized file changes before the original exception is
				// rethrown with its stack intact.
				AlgorithmUtils.DoRevert(referencedRevisionItems, Properties.AlgorithmItems, actionParams.CancellationToken, otherOperationsTaskInfo);
				throw;
			}
			catch (OperationCanceledException)
			{
				AlgorithmUtils.DoRevert(referencedRevisionItems, Properties.AlgorithmItems, actionParams.CancellationToken, otherOperationsTaskInfo);
				throw;
			}

			// On success no revert runs. DoNothing still receives otherOperationsTaskInfo, so that
			// stage is passed through.
			AlgorithmUtils.DoNothing(Properties.AlgorithmItems, actionParams.CancellationToken, otherOperationsTaskInfo);

			// Reloads the source-folder repository so it reflects the files that were just
			// committed.
			AlgorithmUtils.RefreshRepository(DataSourceType.SourceFolder, Properties.AlgorithmItems, actionParams.CancellationToken, refreshRepositoryTaskInfo);
		}
    }
}
