/*
 * This item compares database objects against source folder objects and sorts each differing entry
 * into the model. Plain differences go to LocallyChangedObjects, and both-changed or
 * changed-versus-dropped states go to ConflictedObjects. The comparison result is disposed once
 * the sorting is done.
 */
namespace Devart.SytaTor.SourceControl {
	using System.Threading;
	using Devart.SytaTor;
	using Devart.SytaTor.Compare;
	using Devart.SytaTor.Comparison.Data;
	using ObjectExtensions = Devart.Shell.ObjectExtensions;
	using Devart.SytaTor.SourceControl.Utils;

	internal class OneWayCompareAlgorithmItem : Devart.SytaTor.SourceControl.AlgorithmItem {
		public OneWayCompareAlgorithmItem(SourceControlModel sourceControlModel, SourceControlProperties properties) : 
				base(sourceControlModel, properties) {
		}

		protected override void ExecuteInternal(CancellationToken cancellationToken) {
			// A new compare task info is built on every execution, as a child of this item's
			// TaskInfo.
			TaskInfo compareTaskInfo = new TaskInfo(Devart.SytaTor.SourceControl.AlgorithmItemType.Compare, DataSourceType.Database, DataSourceType.SourceFolder, this.TaskInfo);
			IComparisonResult comparisonResult = AlgorithmUtils.DoCompare(this.Properties.DatabaseRepository.DbObjects, this.Properties.SourceFolderRepository.DbObjects, this.Properties.AlgorithmItems, cancellationToken, compareTaskInfo);
			this.CollectChanges(comparisonResult);
			// Disposal comes after every kept entry has been wrapped in a new ComparisonObject and
			// added to the model.
			ObjectExtensions.TryDispose(comparisonResult);
		}

		private void CollectChanges(IComparisonResult comparisonResult) {
			foreach (IComparisonObject comparisonObject in comparisonResult.ComparisonObjects) {
				// Entries are appended without clearing the lists first. The Source state, and any
				// state not listed here, adds nothing.
				switch (comparisonObject.State) {
					case ComparisonState.SourceOnly:
					case ComparisonState.TargetOnly:
					case ComparisonState.Different:
						this.SourceControlModel.LocallyChangedObjects.Add(new ComparisonObject(comparisonObject));
						break;
					case ComparisonState.BothChangedSource:
					case ComparisonState.BothChangedDifferent:
					case ComparisonState.SourceChangedTargetDropped:
					case ComparisonState.TargetChangedSourceDropped:
						this.SourceControlModel.ConflictedObjects.Add(new ComparisonObject(comparisonObject));
						break;
					case ComparisonState.Source:
						break;
				}
			}
		}
	}
}
