/*
 * Writes database objects into the database folder during a commit or a get-latest.
 * ExecuteInternal first compares the database with the source folder and keeps only the
 * database-side objects found equal. It then compares those with the database folder and narrows
 * that result to the requested objects. It synchronizes from the database to the folder and
 * finally refreshes the folder repository. Each step reports progress to a task info created in
 * AddTaskInfos.
 */
using System.Collections.Generic;

using Devart.SytaTor.Compare;
using Devart.SytaTor.Comparison.Data;
using Devart.SytaTor.SourceControl.Utils;

namespace Devart.SytaTor.SourceControl
{
    // Internal class
    internal class UpdateDatabaseFolderDedicatedAlgorithm : Algorithm
    {
        TaskInfo compareDb2DbTaskInfo;
        TaskInfo refreshDataParserTaskInfo;
        TaskInfo compareDb2DfTaskInfo;
        TaskInfo synchronizeTaskInfo;

        public UpdateDatabaseFolderDedicatedAlgorithm(SourceControlModel sourceControlModel, SourceControlProperties properties)
            : base(sourceControlModel, properties)
        {
        }

        protected override AlgorithmType AlgorithmType
        {
            get { return AlgorithmType.UpdateDf; }
        }

        protected override void AddTaskInfos(System.Collections.Generic.List<ITaskInfo> tasks)
        {
            compareDb2DbTaskInfo = new TaskInfo(AlgorithmItemType.Compare, DataSourceType.Database, DataSourceType.SourceFolder, TaskInfo);
            refreshDataParserTaskInfo = new TaskInfo(AlgorithmItemType.RefreshRepository, DataSourceType.DatabaseFolder, DataSourceType.None, TaskInfo);
            compareDb2DfTaskInfo = new TaskInfo(AlgorithmItemType.Compare, DataSourceType.Database, DataSourceType.DatabaseFolder, TaskInfo);
            synchronizeTaskInfo = new TaskInfo(AlgorithmItemType.Synchronize, DataSourceType.Database, DataSourceType.DatabaseFolder, TaskInfo);

            // The refresh entry is listed second but runs last, after the synchronize.
            tasks.Add(compareDb2DbTaskInfo);
            tasks.Add(refreshDataParserTaskInfo);
            tasks.Add(compareDb2DfTaskInfo);
            tasks.Add(synchronizeTaskInfo);
        }        

        protected override void ExecuteInternal(ActionParams actionParams)
        {
            IComparisonResult compareResult = AlgorithmUtils.DoCompare(Properties.DatabaseRepository.DbObjects, Properties.SourceFolderRepository.DbObjects, Properties.AlgorithmItems, actionParams.CancellationToken, compareDb2DbTaskInfo);
            // Only objects equal between the database and the source folder go into this second
            // compare. Objects that differ from the source folder are not written to the folder
            // here.
            IComparisonResult compareDfResult = AlgorithmUtils.DoCompare(GetResultObjects(compareResult), Properties.DatabaseFolderRepository.DbObjects, Properties.AlgorithmItems, actionParams.CancellationToken, compareDb2DfTaskInfo);
            IEnumerable<ComparisonObject> objectsToSynchronize = null;

            // Commit uses its explicit objects or else the locally changed ones. Get-latest uses
            // its explicit objects or else the remotely changed ones. Any other params type leaves
            // this null.
            var commitParams = actionParams as CommitParams;
            if (commitParams != null)
                objectsToSynchronize = commitParams.Objects ?? SourceControlModel.LocallyChangedObjects;
            else
            {
                var getLatestParams = actionParams as GetLatestParams;
                if (getLatestParams != null)
                    objectsToSynchronize = getLatestParams.Objects ?? SourceControlModel.RemotelyChangedObjects;
            }

            ComparisonUtils.FilterComparisonResult(compareDfResult, objectsToSynchronize);

            AlgorithmUtils.DoSynchronize(compareDfResult, DataSourceType.Database, DataSourceType.DatabaseFolder, Properties.AlgorithmItems, actionParams.CancellationToken, synchronizeTaskInfo);

            // Run after the synchronize, so the repository is refreshed from the folder as it
            // stands after the write.
            AlgorithmUtils.RefreshRepository(DataSourceType.DatabaseFolder, Properties.AlgorithmItems, actionParams.CancellationToken, refreshDataParserTaskInfo);
        }

        /// <summary>
        /// Collects the Source side of each Equal comparison object. With EqualCount 0 the loop is
        /// skipped and an empty list is returned. For example, 5 objects with 3 Equal give a list
        /// of 3.
        /// </summary>
        private IList<IDbObject> GetResultObjects(IComparisonResult resultCompare)
        {
            var list = new List<IDbObject>();

            if (resultCompare.EqualCount > 0)
                foreach (IComparisonObject obj in resultCompare.ComparisonObjects)
                    if (obj.State == ComparisonState.Equal)
                        list.Add(obj.Source);

            return list;
        }
    }
}
