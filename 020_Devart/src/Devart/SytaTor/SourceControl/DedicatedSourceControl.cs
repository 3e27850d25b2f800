/*
 * Registers the algorithm item types for this source control variant and builds four algorithm
 * objects. Refresh, commit and get-latest each pass work to one of those algorithms, with a
 * TaskInfo that names which side the data comes from and which side it goes to. Conflict
 * resolution takes each chosen object out of the conflicted list and puts it into the local or the
 * remote change list. For "theirs", the object is reversed first.
 */
using System.Collections.Generic;
using Devart.SytaTor.SourceControl.Utils;
using Devart.Shell;

namespace Devart.SytaTor.SourceControl
{
    internal class DedicatedSourceControl : SourceControl
    {
        private RefreshDedicatedAlgorithm refreshDedicated;
        private UpdateDatabaseFolderDedicatedAlgorithm updateDatabaseFolderDedicated;
        private CommitDedicatedAlgorithm commitDedicated;
        private GetLatestDedicatedAlgorithm getLatestDedicated;

        public DedicatedSourceControl(IIocContainer container, SourceControlModel sourceControlModel)
            : base(container, sourceControlModel)
        {
            // The registrations run before the algorithms below are built, and every algorithm
            // receives this same Properties object. Compare and RefreshRepository get 2 as the
            // last argument, and every other type gets 1.
            Properties.AlgorithmItems.Register(AlgorithmItemType.Compare, typeof(SchemaComparisonAlgorithmItem), 2);
            Properties.AlgorithmItems.Register(AlgorithmItemType.Synchronize, typeof(SchemaSynchronizationAlgorithmItem), 1);
            Properties.AlgorithmItems.Register(AlgorithmItemType.RefreshRepository, typeof(RefreshRepositoryAlgorithmItem), 2);
            Properties.AlgorithmItems.Register(AlgorithmItemType.Checkin, typeof(CheckinAlgorithmItem), 1);
            Properties.AlgorithmItems.Register(AlgorithmItemType.Revert, typeof(RevertAlgorithmItem), 1);
            Properties.AlgorithmItems.Register(AlgorithmItemType.Dummy, typeof(DummyAlgorithmItem), 1);
            Properties.AlgorithmItems.Register(AlgorithmItemType.Checkout, typeof(CheckoutAlgorithmItem), 1);
            Properties.AlgorithmItems.Register(AlgorithmItemType.ThreeWayCompare, typeof(ThreeWayCompareAlgorithmItem), 1);

            // This algorithm is built first because the other three take it as a constructor
            // argument, so all three share this one instance.
            updateDatabaseFolderDedicated = new UpdateDatabaseFolderDedicatedAlgorithm(Model, this.Properties);
            refreshDedicated = new RefreshDedicatedAlgorithm(Model, Properties, updateDatabaseFolderDedicated);
            commitDedicated = new CommitDedicatedAlgorithm(Model, Properties, updateDatabaseFolderDedicated);
            getLatestDedicated = new GetLatestDedicatedAlgorithm(Model, Properties, updateDatabaseFolderDedicated);
        }

        protected override void RefreshInternal(ActionParams actionParams)
        {
            // Refresh names no data source on either side (None to None). Commit below goes from
            // Database to SourceFolder, and get-latest goes the opposite way.
            refreshDedicated.Execute(actionParams, new TaskInfo(AlgorithmType.Refresh, DataSourceType.None, DataSourceType.None));
        }

        protected override void CommitInternal(ActionParams commitParams)
        {
            commitDedicated.Execute(commitParams, new TaskInfo(AlgorithmType.Commit, DataSourceType.Database, DataSourceType.SourceFolder));
        }

        protected override void GetLatestInternal(ActionParams getLatestParams)
        {
            getLatestDedicated.Execute(getLatestParams, new TaskInfo(AlgorithmType.GetLatest, DataSourceType.SourceFolder, DataSourceType.Database));

        }


        protected override void ResolveConflictMineInternal(IEnumerable<ComparisonObject> objects)
        {
            foreach (ComparisonObject comparisonObject in objects)
            {
                // Keeping "mine" turns the object into a local change. The same instance is added
                // to the local list and then removed from the conflicted list.
                Model.LocallyChangedObjects.Add(comparisonObject);
                Model.ConflictedObjects.Remove(comparisonObject);
            }
        }

        protected override void ResolveConflictTheirsInternal(IEnumerable<ComparisonObject> objects)
        {
            foreach (ComparisonObject comparisonObject in objects)
            {
                // Reverse is called only for its effect on the object, since no return value is
                // kept. The reversed object then joins the remotely changed list in place of the
                // conflict.
                ComparisonObject.Reverse(comparisonObject);
                Model.RemotelyChangedObjects.Add(comparisonObject);
                Model.ConflictedObjects.Remove(comparisonObject);
            }
        }
    }
}
