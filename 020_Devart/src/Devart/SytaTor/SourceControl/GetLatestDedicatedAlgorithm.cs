/*
 * Source folder changes are pulled into the database in a fixed sequence. The algorithm compares
 * source folder objects with database objects and narrows the result to a chosen set of objects.
 * It then synchronizes from the source folder into the database, refreshes the database
 * repository, and runs the injected database folder update. Each of the four task infos built in
 * AddTaskInfos is used by exactly one step of ExecuteInternal, and they are added to the list in
 * execution order.
 */
namespace Devart.SytaTor.SourceControl {
	using System.Collections.Generic;
	using Devart.SytaTor;
	using Devart.SytaTor.Compare;
	using Devart.SytaTor.SourceControl.Utils;

	internal class GetLatestDedicatedAlgorithm : Devart.SytaTor.SourceControl.Algorithm {
		private UpdateDatabaseFolderDedicatedAlgorithm updateDfAlgorithm;
		private TaskInfo compareTaskInfo;
		private TaskInfo synchronizeTaskInfo;
		private TaskInfo refreshTaskInfo;
		private TaskInfo updateDfTaskInfo;

		public GetLatestDedicatedAlgorithm(SourceControlModel sourceControlModel, SourceControlProperties properties, UpdateDatabaseFolderDedicatedAlgorithm updateDfAlgorithm) : 
				base(sourceControlModel, properties) {
			this.updateDfAlgorithm = updateDfAlgorithm;
		}

		protected override Devart.SytaTor.SourceControl.AlgorithmType AlgorithmType {
			get { return Devart.SytaTor.SourceControl.AlgorithmType.GetLatest; }
		}

		protected override void AddTaskInfos(List<ITaskInfo> tasks) {
			this.compareTaskInfo = new TaskInfo(AlgorithmItemType.Compare, DataSourceType.SourceFolder, DataSourceType.Database, this.TaskInfo);
			this.synchronizeTaskInfo = new TaskInfo(AlgorithmItemType.Synchronize, DataSourceType.SourceFolder, DataSourceType.Database, this.TaskInfo);
			this.refreshTaskInfo = new TaskInfo(AlgorithmItemType.RefreshRepository, DataSourceType.Database, DataSourceType.None, this.TaskInfo);
			this.updateDfTaskInfo = new TaskInfo(Devart.SytaTor.SourceControl.AlgorithmType.UpdateDf, DataSourceType.DatabaseFolder, DataSourceType.None, this.TaskInfo);
			tasks.Add(this.compareTaskInfo);
			tasks.Add(this.synchronizeTaskInfo);
			tasks.Add(this.refreshTaskInfo);
			tasks.Add(this.updateDfTaskInfo);
		}

		protected override void ExecuteInternal(ActionParams actionParams) {
			IComparisonResult comparisonResult = AlgorithmUtils.DoCompare(this.Properties.SourceFolderRepository.DbObjects, this.Properties.DatabaseRepository.DbObjects, this.Properties.AlgorithmItems, actionParams.CancellationToken, this.compareTaskInfo);
			// The cast requires actionParams to be a GetLatestParams; any other type throws
			// InvalidCastException. When its Objects is null, the filter uses the model's
			// RemotelyChangedObjects. The same comparisonResult object is then passed to
			// DoSynchronize.
			ComparisonUtils.FilterComparisonResult(comparisonResult, ((GetLatestParams)actionParams).Objects ?? this.SourceControlModel.RemotelyChangedObjects);
			AlgorithmUtils.DoSynchronize(comparisonResult, DataSourceType.SourceFolder, DataSourceType.Database, this.Properties.AlgorithmItems, actionParams.CancellationToken, this.synchronizeTaskInfo);
			AlgorithmUtils.RefreshRepository(DataSourceType.Database, this.Properties.AlgorithmItems, actionParams.CancellationToken, this.refreshTaskInfo);
			// The database folder update runs last, after the database repository has been
			// refreshed.
			this.updateDfAlgorithm.Execute(actionParams, this.updateDfTaskInfo);
		}
	}
}
