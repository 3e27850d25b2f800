/*
 * This algorithm rebuilds the model's change lists. It clears the locally changed, remotely
 * changed and conflicted lists, then runs two branches in parallel: a database repository refresh,
 * and a checkout followed by a source folder refresh. After waiting for both branches, it runs the
 * one-way compare item, which refills the locally changed and conflicted lists. Cancellation is
 * checked before the tasks start and again after they finish.
 */
namespace Devart.SytaTor.SourceControl {
	using System.Collections.Generic;
	using System.Threading;
	using System.Threading.Tasks;
	using Devart.SytaTor.SourceControl.Utils;

	internal class RefreshSharedAlgorithm : Devart.SytaTor.SourceControl.Algorithm {
		private TaskInfo refreshDatabaseTaskInfo;
		private TaskInfo checkoutTaskInfo;
		private TaskInfo refreshSourceFolderTaskInfo;
		private TaskInfo oneWayCompareTaskInfo;

		public RefreshSharedAlgorithm(SourceControlModel sourceControlModel, SourceControlProperties properties) : 
				base(sourceControlModel, properties) {
		}

		protected override Devart.SytaTor.SourceControl.AlgorithmType AlgorithmType {
			get { return Devart.SytaTor.SourceControl.AlgorithmType.Refresh; }
		}

		protected override void AddTaskInfos(List<ITaskInfo> tasks) {
			this.refreshDatabaseTaskInfo = new TaskInfo(AlgorithmItemType.RefreshRepository, DataSourceType.Database, DataSourceType.None, this.TaskInfo);
			this.checkoutTaskInfo = new TaskInfo(AlgorithmItemType.Checkout, DataSourceType.SourceFolder, DataSourceType.None, this.TaskInfo);
			this.refreshSourceFolderTaskInfo = new TaskInfo(AlgorithmItemType.RefreshRepository, DataSourceType.SourceFolder, DataSourceType.None, this.TaskInfo);
			this.oneWayCompareTaskInfo = new TaskInfo(AlgorithmItemType.OneWayCompare, DataSourceType.None, DataSourceType.None, this.TaskInfo);
			// The source folder steps are listed before the database refresh, even though the
			// fields are created in a different order.
			tasks.Add(this.checkoutTaskInfo);
			tasks.Add(this.refreshSourceFolderTaskInfo);
			tasks.Add(this.refreshDatabaseTaskInfo);
			tasks.Add(this.oneWayCompareTaskInfo);
		}

		protected override void ExecuteInternal(ActionParams actionParams) {
			this.SourceControlModel.LocallyChangedObjects.Clear();
			this.SourceControlModel.RemotelyChangedObjects.Clear();
			this.SourceControlModel.ConflictedObjects.Clear();
			// Both tasks are created but not started, so no work begins until the cancellation
			// check below has passed.
			Task databaseTask = new Task(() => AlgorithmUtils.RefreshRepository(DataSourceType.Database, this.Properties.AlgorithmItems, actionParams.CancellationToken, this.refreshDatabaseTaskInfo), actionParams.CancellationToken);
			Task sourceFolderTask = new Task(delegate {
				AlgorithmUtils.DoCheckout(this.Properties.AlgorithmItems, actionParams.CancellationToken, this.checkoutTaskInfo);
				AlgorithmUtils.RefreshRepository(DataSourceType.SourceFolder, this.Properties.AlgorithmItems, actionParams.CancellationToken, this.refreshSourceFolderTaskInfo);
			}, actionParams.CancellationToken);
			actionParams.CancellationToken.ThrowIfCancellationRequested();
			databaseTask.Start();
			sourceFolderTask.Start();
			// WaitAll throws an AggregateException if either task faults or is canceled, so the
			// one-way compare runs only when both branches succeed.
			Task.WaitAll(databaseTask, sourceFolderTask);
			actionParams.CancellationToken.ThrowIfCancellationRequested();
			this.RunOneWayCompare(this.oneWayCompareTaskInfo, actionParams.CancellationToken);
		}

		private void RunOneWayCompare(TaskInfo taskInfo, CancellationToken cancellationToken) {
			// The cast assumes OneWayCompare is registered as OneWayCompareAlgorithmItem, as
			// SharedSourceControl does. The finally block returns the locked item even if Execute
			// throws.
			OneWayCompareAlgorithmItem item = (OneWayCompareAlgorithmItem)this.Properties.AlgorithmItems.LockAlgorithmItem(Devart.SytaTor.SourceControl.AlgorithmItemType.OneWayCompare);
			try {
				item.Execute(cancellationToken, taskInfo);
			} finally {
				this.Properties.AlgorithmItems.UnlockAlgorithmItem(item);
			}
		}
	}
}
