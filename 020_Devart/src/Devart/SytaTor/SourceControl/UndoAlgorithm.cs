/*
 * Undoes local database changes. It compares the previous state with the live database: the
 * database folder in DatabaseFolderBased workflows, the source folder otherwise. It narrows the
 * result to the chosen objects and synchronizes from that state into the database. AddTaskInfos
 * creates the compare and synchronize TaskInfos, which ExecuteInternal hands to the matching
 * AlgorithmUtils calls.
 */
namespace Devart.SytaTor.SourceControl
{
    using Devart.SytaTor;
    using Devart.SytaTor.SourceControl.Utils;
    using System.Collections.Generic;

    internal class UndoAlgorithm : Algorithm
    {
        private TaskInfo compareTaskInfo;
        private TaskInfo synchronizeTaskInfo;

        public UndoAlgorithm(SourceControlModel sourceControlModel, SourceControlProperties properties) : base(sourceControlModel, properties)
        {
        }

        protected override void AddTaskInfos(List<ITaskInfo> tasks)
        {
            // Both stages run toward Database and are parented to this algorithm's TaskInfo.
            this.compareTaskInfo = new TaskInfo(AlgorithmItemType.Compare, DataSourceType.DatabaseFolder, DataSourceType.Database, this.TaskInfo);
            this.synchronizeTaskInfo = new TaskInfo(AlgorithmItemType.Synchronize, DataSourceType.DatabaseFolder, DataSourceType.Database, this.TaskInfo);
            tasks.Add(this.compareTaskInfo);
            tasks.Add(this.synchronizeTaskInfo);
        }

        protected override void ExecuteInternal(ActionParams actionParams)
        {
            Compare.IComparisonResult comparisonResult = AlgorithmUtils.DoCompare((this.SourceControlModel.Link.WorkflowType == DatabaseDevelopmentModelType.DatabaseFolderBased) ? this.Properties.DatabaseFolderRepository.DbObjects : this.Properties.SourceFolderRepository.DbObjects, this.Properties.DatabaseRepository.DbObjects, this.Properties.AlgorithmItems, actionParams.CancellationToken, this.compareTaskInfo);
            // An alias of the same object, so filtering it in place also narrows comparisonResult
            // before synchronization.
            Compare.IComparisonResult comparisonResult2 = comparisonResult;
            // A null Objects list means every locally changed object is reverted.
            IEnumerable<ComparisonObject> objects = ((ComparisonObjectsActionParams)actionParams).Objects;
            if (objects == null)
                objects = this.SourceControlModel.LocallyChangedObjects;

            ComparisonUtils.FilterComparisonResult(comparisonResult2, objects);
            // Writes the previous-state objects into the database. Unlike a commit, the returned
            // revision items are not needed because nothing is checked in.
            AlgorithmUtils.DoSynchronize(comparisonResult, (this.SourceControlModel.Link.WorkflowType == DatabaseDevelopmentModelType.DatabaseFolderBased) ? DataSourceType.DatabaseFolder : DataSourceType.SourceFolder, DataSourceType.Database, this.Properties.AlgorithmItems, actionParams.CancellationToken, this.synchronizeTaskInfo);
        }

        protected override AlgorithmType AlgorithmType
        {
            get
            {
                return AlgorithmType.Undo;
            }
        }
    }
}
