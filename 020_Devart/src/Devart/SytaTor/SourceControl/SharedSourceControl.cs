/*
 * Source control in shared mode registers the algorithm item classes, keyed by item type, in the
 * shared AlgorithmItems. It then builds a refresh algorithm and a plain commit algorithm over the
 * same model and properties. Only refresh and commit are supported here. Get latest and both
 * conflict resolution operations throw NotSupportedException.
 */
namespace Devart.SytaTor.SourceControl {
	using System;
	using System.Collections.Generic;
	using Devart.Shell;

	internal class SharedSourceControl : Devart.SytaTor.SourceControl.SourceControl {
		private RefreshSharedAlgorithm refreshAlgorithm;
		private CommitAlgorithm commitAlgorithm;

		public SharedSourceControl(IIocContainer container, SourceControlModel sourceControlModel) : 
				base(container, sourceControlModel) {
			// Algorithms obtain items from this registry by type. OneWayCompare must map to
			// OneWayCompareAlgorithmItem because RefreshSharedAlgorithm casts the locked item to
			// that class.
			this.Properties.AlgorithmItems.Register(Devart.SytaTor.SourceControl.AlgorithmItemType.Compare, typeof(SchemaComparisonAlgorithmItem), 2);
			this.Properties.AlgorithmItems.Register(Devart.SytaTor.SourceControl.AlgorithmItemType.Synchronize, typeof(SchemaSynchronizationAlgorithmItem), 1);
			this.Properties.AlgorithmItems.Register(Devart.SytaTor.SourceControl.AlgorithmItemType.RefreshRepository, typeof(RefreshRepositoryAlgorithmItem), 2);
			this.Properties.AlgorithmItems.Register(Devart.SytaTor.SourceControl.AlgorithmItemType.Checkin, typeof(CheckinAlgorithmItem), 1);
			this.Properties.AlgorithmItems.Register(Devart.SytaTor.SourceControl.AlgorithmItemType.Revert, typeof(RevertAlgorithmItem), 1);
			this.Properties.AlgorithmItems.Register(Devart.SytaTor.SourceControl.AlgorithmItemType.Dummy, typeof(DummyAlgorithmItem), 1);
			this.Properties.AlgorithmItems.Register(Devart.SytaTor.SourceControl.AlgorithmItemType.Checkout, typeof(CheckoutAlgorithmItem), 1);
			this.Properties.AlgorithmItems.Register(Devart.SytaTor.SourceControl.AlgorithmItemType.OneWayCompare, typeof(OneWayCompareAlgorithmItem), 1);
			// Both algorithms receive this.Properties, so they share one AlgorithmItems registry
			// and the same repositories.
			this.refreshAlgorithm = new RefreshSharedAlgorithm(this.Model, this.Properties);
			this.commitAlgorithm = new CommitAlgorithm(this.Model, this.Properties);
		}

		protected override void GetLatestInternal(ActionParams actionParams) {
			throw new NotSupportedException();
		}

		protected override void RefreshInternal(ActionParams actionParams) {
			// Each call builds a new root task info with no parent.
			this.refreshAlgorithm.Execute(actionParams, new TaskInfo(Devart.SytaTor.SourceControl.AlgorithmType.Refresh, DataSourceType.None, DataSourceType.None));
		}

		protected override void CommitInternal(ActionParams commitParams) {
			// The commit task info runs from Database to SourceFolder and has no parent.
			this.commitAlgorithm.Execute(commitParams, new TaskInfo(Devart.SytaTor.SourceControl.AlgorithmType.Commit, DataSourceType.Database, DataSourceType.SourceFolder));
		}

		protected override void ResolveConflictMineInternal(IEnumerable<ComparisonObject> objects) {
			throw new NotSupportedException();
		}

		protected override void ResolveConflictTheirsInternal(IEnumerable<ComparisonObject> objects) {
			throw new NotSupportedException();
		}
	}
}
