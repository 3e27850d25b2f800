/*
 * This algorithm runs the base commit and then the injected database folder update. AddTaskInfos
 * appends one UpdateDf task info after the base tasks, and ExecuteInternal passes that task info
 * to the update algorithm.
 */
namespace Devart.SytaTor.SourceControl {
	using System.Collections.Generic;

	internal class CommitDedicatedAlgorithm : Devart.SytaTor.SourceControl.CommitAlgorithm {
		private TaskInfo updateDfTaskInfo;
		private UpdateDatabaseFolderDedicatedAlgorithm updateDfAlgorithm;

		public CommitDedicatedAlgorithm(SourceControlModel sourceControlModel, SourceControlProperties properties, UpdateDatabaseFolderDedicatedAlgorithm updateDfAlgorithm) : 
				base(sourceControlModel, properties) {
			this.updateDfAlgorithm = updateDfAlgorithm;
		}

		protected override void AddTaskInfos(List<ITaskInfo> tasks) {
			base.AddTaskInfos(tasks);
			this.updateDfTaskInfo = new TaskInfo(Devart.SytaTor.SourceControl.AlgorithmType.UpdateDf, DataSourceType.None, DataSourceType.None, this.TaskInfo);
			tasks.Add(this.updateDfTaskInfo);
		}

		protected override void ExecuteInternal(ActionParams actionParams) {
			base.ExecuteInternal(actionParams);
			// This runs only after base.ExecuteInternal returns normally. An exception from the
			// base commit skips the folder update.
			this.updateDfAlgorithm.Execute(actionParams, this.updateDfTaskInfo);
		}
	}
}
