/*
 * Sorts objects into the model's locally changed, remotely changed and conflicted lists by a
 * three-way comparison of database (Db), source folder (Sf) and database folder (Df). Db and Sf
 * are each compared against Df in parallel. Objects whose names appear in both results are then
 * compared directly, Db against Sf. BuildResult walks the Db–Df result, pairs each object with its
 * same-name Sf–Df entry and removes both. Sf–Df entries left unmatched are handled last as remote
 * changes. After that, the three results are disposed.
 */
using System.Collections.Generic;
using Devart.SytaTor.Comparison.Data;
using System.Threading;
using System.Threading.Tasks;
using Devart.SytaTor.Compare;
using Devart.SytaTor.SourceControl.Utils;
using Devart.Shell;
using Devart.SytaTor;
using Error = Devart.Shell.Common.Error;
using ComparisonState = Devart.SytaTor.Compare.ComparisonState;

namespace Devart.SytaTor.SourceControl
{
    internal class ThreeWayCompareAlgorithmItem : AlgorithmItem
    {
        public ThreeWayCompareAlgorithmItem(SourceControlModel sourceControlModel, SourceControlProperties properties)
            : base(sourceControlModel, properties)
        {
        }

        protected override void ExecuteInternal(CancellationToken cancellationToken)
        {
            Execute(cancellationToken);
        }

        private void Execute(CancellationToken cancellationToken)
        {
            // Each compare TaskInfo takes this item's TaskInfo as its last argument.
            TaskInfo compareDbDfInfo = new TaskInfo(AlgorithmItemType.Compare, DataSourceType.Database, DataSourceType.DatabaseFolder, this.TaskInfo);
            TaskInfo compareSfDfInfo = new TaskInfo(AlgorithmItemType.Compare, DataSourceType.SourceFolder, DataSourceType.DatabaseFolder, this.TaskInfo);
            TaskInfo compareDbSfInfo = new TaskInfo(AlgorithmItemType.Compare, DataSourceType.Database, DataSourceType.SourceFolder, this.TaskInfo);

            IComparisonResult comparisonResultDbDf = null;
            IComparisonResult comparisonResultSfDf = null;

            // Both tasks are created unstarted and write their results into the captured locals.
            // Those locals are read only after WaitAll below.
            Task taskDbDf = new Task(() =>
            {
                comparisonResultDbDf = AlgorithmUtils.DoCompare(
                Properties.DatabaseRepository.DbObjects,
                Properties.DatabaseFolderRepository.DbObjects,
                Properties.AlgorithmItems,
                cancellationToken, compareDbDfInfo);
            }, cancellationToken);

            Task taskSfDf = new Task(() =>
            {
                comparisonResultSfDf = AlgorithmUtils.DoCompare(
                        Properties.SourceFolderRepository.DbObjects,
                        Properties.DatabaseFolderRepository.DbObjects,
                        Properties.AlgorithmItems,
                        cancellationToken, compareSfDfInfo);
            }, cancellationToken);

            cancellationToken.ThrowIfCancellationRequested();

            taskDbDf.Start();
            taskSfDf.Start();

            // Both comparisons must finish before their results are read. A failure in either task
            // surfaces here from WaitAll.
            Task.WaitAll(taskDbDf, taskSfDf);

            cancellationToken.ThrowIfCancellationRequested();

            IComparisonResult comparisonResultDbSf = null;
            List<IDbObject> databaseComparisonObjectSource = new List<IDbObject>();
            List<IDbObject> scriptComparisonObjectSource = new List<IDbObject>();

            // The direct Db–Sf comparison runs only when at least one name appears in both
            // results. Otherwise comparisonResultDbSf stays null, and BuildResult's three-way step
            // adds nothing.
            if (ValidateComparisonResults(comparisonResultDbDf, comparisonResultSfDf, databaseComparisonObjectSource,
                                          scriptComparisonObjectSource))
            {
                comparisonResultDbSf = AlgorithmUtils.DoCompare(databaseComparisonObjectSource, scriptComparisonObjectSource,
                                          Properties.AlgorithmItems, cancellationToken, compareDbSfInfo);
            }

            BuildResult(comparisonResultDbDf, comparisonResultSfDf, comparisonResultDbSf, cancellationToken);
            comparisonResultDbDf.TryDispose();
            comparisonResultSfDf.TryDispose();
            comparisonResultDbSf.TryDispose();
        }

        private void BuildResult(IComparisonResult comparisonResultDbDf, IComparisonResult comparisonResultSfDf, IComparisonResult comparisonResultDbSf, CancellationToken cancellationToken)
        {
            // Walking backwards lets RemoveAt(index) at the end of each pass drop the current
            // entry without shifting entries not yet visited.
            for (int index = comparisonResultDbDf.ComparisonObjects.Count - 1; index >= 0; index--)
            {
                cancellationToken.ThrowIfCancellationRequested();
                IComparisonObject comparisonObjectDbDf = comparisonResultDbDf.ComparisonObjects[index];
                // The matched Sf–Df entry is removed here, so the second loop sees only Sf–Df
                // objects that have no Db–Df counterpart.
                IComparisonObject comparisonObjectSfDf = GetComparisonObjectByNameAndRemove(comparisonObjectDbDf, comparisonResultSfDf.ComparisonObjects);

                // The Db side is tried first as a local change, then the Sf side as a remote
                // change. Only when neither applies are both sides compared against Db–Sf.
                // Example: Db–Df is DropDestination and Sf–Df is Updated, so the first call puts
                // the Db–Df object into the locally changed list.
                if (!AddConflictComparisonObjects(comparisonObjectDbDf, comparisonObjectSfDf, SourceControlModel.LocallyChangedObjects) &&
                    !AddConflictComparisonObjects(comparisonObjectSfDf, comparisonObjectDbDf, SourceControlModel.RemotelyChangedObjects))
                {
                    CompareDbRepositoryAndFileSystem(comparisonObjectDbDf, comparisonObjectSfDf, comparisonResultDbSf);
                }

                comparisonResultDbDf.ComparisonObjects.RemoveAt(index);
            }

            for (int index = comparisonResultSfDf.ComparisonObjects.Count - 1; index >= 0; index--)
            {
                cancellationToken.ThrowIfCancellationRequested();

                var comparisonObjectSfDf = comparisonResultSfDf.ComparisonObjects[index];
                // These objects have no Db–Df counterpart, so passing null makes each NotEqual
                // object a remote change. Objects in any other state are dropped without being
                // listed.
                AddConflictComparisonObjects(comparisonObjectSfDf, null, SourceControlModel.RemotelyChangedObjects);
                comparisonResultSfDf.ComparisonObjects.RemoveAt(index);
            }
        }

        /// <summary>
        /// Adds a wrapped copy of the first object in two cases. The first case: it has no
        /// counterpart and is NotEqual. The second case: the counterpart is Updated and the first
        /// object is DropDestination or NotImplemented. Returns true only when something was added.
        /// </summary>
        private bool AddConflictComparisonObjects(IComparisonObject firstComparisonObject, IComparisonObject secondComparisonObject, IList<ComparisonObject> comparisonObjects)
        {
            if (secondComparisonObject == null && firstComparisonObject.State == ComparisonState.NotEqual)
            {
                comparisonObjects.Add(new ComparisonObject(firstComparisonObject));
                return true;
            }

            if (secondComparisonObject != null && secondComparisonObject.State == ComparisonState.Updated)
            {
                if (firstComparisonObject.State == ComparisonState.DropDestination || firstComparisonObject.State == ComparisonState.NotImplemented)
                {
                    comparisonObjects.Add(new ComparisonObject(firstComparisonObject));
                    return true;
                }
            }

            return false;
        }

        private bool CompareDbRepositoryAndFileSystem(IComparisonObject comparisonObjectDbDf, IComparisonObject comparisonObjectSfDf, IComparisonResult comparisonResultDbSf)
        {
            // The three-way step needs both the direct Db–Sf result and the Sf–Df counterpart.
            // Without either, nothing is recorded.
            if (comparisonResultDbSf == null || comparisonObjectSfDf == null)
                return false;

            // Removes the same-name Db–Sf entry from that result as it is found, so each entry is
            // used once.
            IComparisonObject comparisonObjectDbSf = GetComparisonObjectByNameAndRemove(comparisonObjectDbDf, comparisonResultDbSf.ComparisonObjects);

            return CompareComparisonObjects(comparisonObjectDbDf, comparisonObjectSfDf, comparisonObjectDbSf);
        }

        private bool CompareComparisonObjects(IComparisonObject comparisonObjectDbDf, IComparisonObject comparisonObjectSfDf, IComparisonObject comparisonObjectDbSf)
        {
            // When both sides changed the same way (both NotEqual or both NotImplemented), it is a
            // conflict only if Db and Sf also differ from each other. If both ended up with the
            // same definition, Db–Sf is not NotEqual and nothing is added.
            if (comparisonObjectDbDf.State == ComparisonState.NotEqual && comparisonObjectSfDf.State == ComparisonState.NotEqual
                || comparisonObjectDbDf.State == ComparisonState.NotImplemented && comparisonObjectSfDf.State == ComparisonState.NotImplemented)
            {
                if (comparisonObjectDbSf.State == ComparisonState.NotEqual)
                {
                    SourceControlModel.ConflictedObjects.Add(new ComparisonObject(comparisonObjectDbSf));
                }
            }
            else if (comparisonObjectDbDf.State == ComparisonState.NotImplemented && comparisonObjectSfDf.State == ComparisonState.DropDestination
                || comparisonObjectDbDf.State == ComparisonState.DropDestination && comparisonObjectSfDf.State == ComparisonState.NotImplemented)
            {
                SourceControlModel.ConflictedObjects.Add(new ComparisonObject(comparisonObjectDbSf));
            }
            else if (comparisonObjectDbDf.State == ComparisonState.DropDestination && comparisonObjectSfDf.State == ComparisonState.DropDestination)
            {
                SourceControlModel.ConflictedObjects.Add(new ComparisonObject(comparisonObjectDbDf, true));
            }
            return false;
        }

        /// <summary>
        /// Matches by name through IndexOfTheSameNameComparisonObject. Returns null when there is
        /// no match, leaving the list unchanged.
        /// </summary>
        private IComparisonObject GetComparisonObjectByNameAndRemove(IComparisonObject comparisonObject, IList<IComparisonObject> comparisonObjects)
        {
            int index = ComparisonUtils.IndexOfTheSameNameComparisonObject(comparisonObject, comparisonObjects);

            if (index != -1)
            {
                IComparisonObject result = comparisonObjects[index];
                comparisonObjects.RemoveAt(index);
                return result;
            }

            return null;
        }

        /// <summary>
        /// Gathers the Source objects of every same-name pair across the two results without
        /// removing anything. Example: Db–Df holds A and B and Sf–Df holds B and C, so only B's
        /// sources are collected and the method returns true. It also returns true when the paired
        /// Sources are null and the lists stay empty.
        /// </summary>
        private bool ValidateComparisonResults(IComparisonResult comparisonResultDbDf, IComparisonResult comparisonResultSfDf, IList<IDbObject> databaseComparisonObjectSource, IList<IDbObject> scriptComparisonObjectSource)
        {
            bool foundConflict = false;

            for (int index = 0; index < comparisonResultDbDf.ComparisonObjects.Count; index++)
            {
                IComparisonObject comparisonObject = comparisonResultDbDf.ComparisonObjects[index];

                int indexSf = ComparisonUtils.IndexOfTheSameNameComparisonObject(comparisonObject, comparisonResultSfDf.ComparisonObjects);

                if (indexSf != -1)
                {
                    foundConflict = true;
                    if (comparisonObject.Source != null)
                        databaseComparisonObjectSource.Add(comparisonObject.Source);
                    var dbObject = comparisonResultSfDf.ComparisonObjects[indexSf].Source;
                    if (dbObject != null)
                        scriptComparisonObjectSource.Add(dbObject);
                }
            }

            return foundConflict;

        }
    }
}
