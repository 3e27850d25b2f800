/*
 * Finds the extra objects that the selected objects depend on, for a parent Commit, GetLatest or
 * Undo operation. AddTaskInfos plans the stages. A dependency graph is built only for a source
 * whose cached dependencies on SourceControlModel are null. Compare and additional-dependency
 * stages are added only when IncludeDependencies is on, with their direction chosen by
 * ParentAlgorithmType. ExecuteInternal starts every planned build and compare stage as a
 * concurrent task and waits for all of them. It then passes the comparison to
 * GetAdditionalDependencies and appends each object found to the params' Result.
 */
using Devart.SytaTor.Compare;
using Devart.SytaTor.SourceControl.Utils;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Devart.SytaTor.SourceControl
{
    internal class GetDependentObjectsAlgorithm : Algorithm
    {
        private TaskInfo compareTaskInfo;
        private TaskInfo prepareDatabaseTask;
        private TaskInfo prepareSourceTask;
        private TaskInfo prepareDatabaseFolderTask;
        private TaskInfo additionalDependenciesTask;

        /// <summary>
        /// Must be Commit, GetLatest or Undo before AddTaskInfos runs. Any other value makes
        /// AddTaskInfos throw ArgumentException when IncludeDependencies is on.
        /// </summary>
        public AlgorithmType ParentAlgorithmType { get; set; }

		protected override AlgorithmType AlgorithmType
		{
			get { return AlgorithmType.GetDependencies; }
		}

		public GetDependentObjectsAlgorithm(SourceControlModel sourceControlModel, SourceControlProperties properties)
			: base(sourceControlModel, properties)
		{
		}

		protected override void AddTaskInfos(List<ITaskInfo> tasks)
		{
			// Clears stages left from an earlier plan. ExecuteInternal treats a null field as a
			// stage to skip.
			compareTaskInfo = prepareDatabaseTask = prepareSourceTask = prepareDatabaseFolderTask = additionalDependenciesTask = null;

			// A null dependency set means it has not been built since the repository was last
			// filled. RefreshRepositoryAlgorithmItem clears it after each fill.
			if (SourceControlModel.DatabaseDependencies == null)
			{
				prepareDatabaseTask = new TaskInfo(AlgorithmItemType.BuildDependencies, DataSourceType.Database, DataSourceType.None, TaskInfo);
				tasks.Add(prepareDatabaseTask);
			}

			if (SourceControlModel.SourceFolderDependencies == null)
			{
				prepareSourceTask = new TaskInfo(AlgorithmItemType.BuildDependencies, DataSourceType.SourceFolder, DataSourceType.None, TaskInfo);
				tasks.Add(prepareSourceTask);
			}

			// The database folder is only part of the DatabaseFolderBased workflow, so its
			// dependencies are built only there.
			if (SourceControlModel.Link.WorkflowType == DatabaseDevelopmentModelType.DatabaseFolderBased && SourceControlModel.DatabaseFolderDependencies == null)
			{
				prepareDatabaseFolderTask = new TaskInfo(AlgorithmItemType.BuildDependencies, DataSourceType.DatabaseFolder, DataSourceType.None, TaskInfo);
				tasks.Add(prepareDatabaseFolderTask);
			}

			if (SourceControlModel.Options.IncludeDependencies)
			{
				// Direction per parent: Commit compares Database to SourceFolder, GetLatest
				// compares SourceFolder to Database, and Undo compares the previous-state folder
				// to Database.
				switch (ParentAlgorithmType)
				{
					case AlgorithmType.Commit:
						compareTaskInfo = new TaskInfo(AlgorithmItemType.Compare, DataSourceType.Database, DataSourceType.SourceFolder, TaskInfo);
						additionalDependenciesTask = new TaskInfo(AlgorithmItemType.GetAdditionalDependencies, DataSourceType.Database, DataSourceType.SourceFolder, TaskInfo);
						break;

					case AlgorithmType.GetLatest:
						compareTaskInfo = new TaskInfo(AlgorithmItemType.Compare, DataSourceType.SourceFolder, DataSourceType.Database, TaskInfo);
						additionalDependenciesTask = new TaskInfo(AlgorithmItemType.GetAdditionalDependencies, DataSourceType.SourceFolder, DataSourceType.Database, TaskInfo);
						break;

					case AlgorithmType.Undo:
						// DatabaseFolderBased workflows keep the previous state in the database
						// folder; all others keep it in the source folder.
						DataSourceType dataSource = SourceControlModel.Link.WorkflowType == DatabaseDevelopmentModelType.DatabaseFolderBased ? DataSourceType.DatabaseFolder : DataSourceType.SourceFolder;
						compareTaskInfo = new TaskInfo(AlgorithmItemType.Compare, dataSource, DataSourceType.Database, TaskInfo);
						additionalDependenciesTask = new TaskInfo(AlgorithmItemType.GetAdditionalDependencies, dataSource, DataSourceType.Database, TaskInfo);
						break;

					default:
						throw new System.ArgumentException();
				}
				tasks.Add(compareTaskInfo);
				tasks.Add(additionalDependenciesTask);
			}
		}

		protected override void ExecuteInternal(ActionParams actionParams)
		{
			GetDependentObjectsParams getDependentObjectsParams = (GetDependentObjectsParams)actionParams;
			List<Task> dependenciesTasks = new List<Task>();
			// Used only by the Undo comparison. It is chosen the same way as the Undo data source
			// in AddTaskInfos, so the objects match the planned stage.
			IEnumerable<IDbObject> previousStateObjects = SourceControlModel.Link.WorkflowType == DatabaseDevelopmentModelType.DatabaseFolderBased ? Properties.DatabaseFolderRepository.DbObjects : Properties.SourceFolderRepository.DbObjects;

			// Each planned build runs on its own pool task, so the database, source-folder and
			// database-folder graphs are built concurrently.
			if (prepareDatabaseTask != null)
				dependenciesTasks.Add(Task.Factory.StartNew(() => AlgorithmUtils.BuildDependencies(DataSourceType.Database, Properties.AlgorithmItems, getDependentObjectsParams.CancellationToken, prepareDatabaseTask)));
			if (prepareSourceTask != null)
				dependenciesTasks.Add(Task.Factory.StartNew(() => AlgorithmUtils.BuildDependencies(DataSourceType.SourceFolder, Properties.AlgorithmItems, getDependentObjectsParams.CancellationToken, prepareSourceTask)));
			if (prepareDatabaseFolderTask != null)
				dependenciesTasks.Add(Task.Factory.StartNew(() => AlgorithmUtils.BuildDependencies(DataSourceType.DatabaseFolder, Properties.AlgorithmItems, getDependentObjectsParams.CancellationToken, prepareDatabaseFolderTask)));

			// Assigned inside the compare task and read only after WaitAll. It stays null when no
			// compare stage was planned.
			IComparisonResult comparisonResult = null;
			if (compareTaskInfo != null)
			{
				// The branches here must mirror the directions set in AddTaskInfos' switch, or the
				// comparison would not match its TaskInfo.
				dependenciesTasks.Add(Task.Factory.StartNew(() =>
					{
						if (ParentAlgorithmType == AlgorithmType.GetLatest)
							comparisonResult = AlgorithmUtils.DoCompare(Properties.SourceFolderRepository.DbObjects, Properties.DatabaseRepository.DbObjects, Properties.AlgorithmItems, actionParams.CancellationToken, compareTaskInfo);
						else if (ParentAlgorithmType == AlgorithmType.Commit)
							comparisonResult = AlgorithmUtils.DoCompare(Properties.DatabaseRepository.DbObjects, Properties.SourceFolderRepository.DbObjects, Properties.AlgorithmItems, actionParams.CancellationToken, compareTaskInfo);
						else if (ParentAlgorithmType == AlgorithmType.Undo)
							comparisonResult = AlgorithmUtils.DoCompare(previousStateObjects, Properties.DatabaseRepository.DbObjects, Properties.AlgorithmItems, actionParams.CancellationToken, compareTaskInfo);
					}));
			}
			// Blocks until every build and compare task finishes. A failure in any task surfaces
			// here as an AggregateException.
			Task.WaitAll(dependenciesTasks.ToArray());
			// additionalDependenciesTask is created only together with compareTaskInfo, so
			// comparisonResult has been assigned whenever this branch runs.
			if (additionalDependenciesTask != null)
			{
				// SourceTypeB is the comparison's target side: SourceFolder for Commit, Database
				// for GetLatest and Undo.
				foreach (ISchemaComparisonObject schemaObject in AlgorithmUtils.GetAdditionalDependencies(comparisonResult, getDependentObjectsParams.Objects, additionalDependenciesTask.SourceTypeB, Properties.AlgorithmItems, getDependentObjectsParams.CancellationToken, additionalDependenciesTask))
				{
					getDependentObjectsParams.Result.Add(schemaObject);
				}
			}
		}
	}
}
