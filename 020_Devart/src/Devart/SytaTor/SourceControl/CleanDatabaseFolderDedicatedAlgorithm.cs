/*
 * When the model holds at least one conflicted object marked as dropped, this algorithm removes
 * those conflicts from the model and compares an empty object list against their targets. It
 * synchronizes that result from the database side into the database folder and then refreshes the
 * database folder repository. AddTaskInfos and ExecuteInternal use the same HasDroppedConflicts
 * check, so the three task info fields are set exactly when execution needs them. ExecuteInternal
 * relies on AddTaskInfos having run first, because that is where those fields are assigned.
 */
namespace Devart.SytaTor.SourceControl {
	using System;
	using System.Collections.Generic;
	using Devart.SytaTor;
	using Devart.SytaTor.SourceControl.Utils;

	internal class CleanDatabaseFolderDedicatedAlgorithm : Devart.SytaTor.SourceControl.Algorithm {
		private TaskInfo compareTaskInfo;
		private TaskInfo synchronizeTaskInfo;
		private TaskInfo refreshTaskInfo;

		public CleanDatabaseFolderDedicatedAlgorithm(SourceControlModel sourceControlModel, SourceControlProperties properties) : 
				base(sourceControlModel, properties) {
		}

		protected override Devart.SytaTor.SourceControl.AlgorithmType AlgorithmType {
			get { return Devart.SytaTor.SourceControl.AlgorithmType.CleanDf; }
		}

		protected override void AddTaskInfos(List<ITaskInfo> tasks) {
			// When no conflict is dropped, this algorithm adds no tasks to the list and leaves its
			// task info fields unset.
			if (this.HasDroppedConflicts()) {
				this.compareTaskInfo = new TaskInfo(AlgorithmItemType.Compare, DataSourceType.Database, DataSourceType.DatabaseFolder, this.TaskInfo);
				this.synchronizeTaskInfo = new TaskInfo(AlgorithmItemType.Synchronize, DataSourceType.Database, DataSourceType.DatabaseFolder, this.TaskInfo);
				this.refreshTaskInfo = new TaskInfo(AlgorithmItemType.RefreshRepository, DataSourceType.DatabaseFolder, DataSourceType.None, this.TaskInfo);
				tasks.Add(this.compareTaskInfo);
				tasks.Add(this.synchronizeTaskInfo);
				tasks.Add(this.refreshTaskInfo);
			}
		}

		protected override void ExecuteInternal(ActionParams actionParams) {
			if (this.HasDroppedConflicts()) {
				// The first list is empty, so the comparison has objects only on its second side,
				// the dropped targets. Its result goes straight into the synchronize step.
				AlgorithmUtils.DoSynchronize(AlgorithmUtils.DoCompare(new List<IDbObject>(0), this.TakeDroppedConflictTargets(), this.Properties.AlgorithmItems, actionParams.CancellationToken, this.compareTaskInfo), DataSourceType.Database, DataSourceType.DatabaseFolder, this.Properties.AlgorithmItems, actionParams.CancellationToken, this.synchronizeTaskInfo);
				AlgorithmUtils.RefreshRepository(DataSourceType.DatabaseFolder, this.Properties.AlgorithmItems, actionParams.CancellationToken, this.refreshTaskInfo);
			}
		}

		private bool HasDroppedConflicts() {
			for (Int32 index = 0; index < this.SourceControlModel.ConflictedObjects.Count; index++) {
				if (this.SourceControlModel.ConflictedObjects[index].IsDropped) {
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// The targets of dropped conflicts are collected and their entries are removed from
		/// ConflictedObjects in the same pass. A second call therefore returns an empty list unless
		/// new dropped conflicts have been added.
		/// </summary>
		private IList<IDbObject> TakeDroppedConflictTargets() {
			IList<IDbObject> targets = new List<IDbObject>();
			for (Int32 index = 0; index < this.SourceControlModel.ConflictedObjects.Count; index++) {
				ComparisonObject conflict = this.SourceControlModel.ConflictedObjects[index];
				if (conflict.IsDropped) {
					targets.Add(conflict.Target);
					// The post-decrement undoes the loop's increment, so the element that shifts
					// into the removed slot is still checked. For example, with dropped items at 0
					// and 1, removing 0 moves the second item to 0 and index returns to 0.
					this.SourceControlModel.ConflictedObjects.RemoveAt(index--);
				}
			}
			return targets;
		}
	}
}
