/*
 * Compares objects from the source reader with those from the reader and narrows the result to a
 * chosen set of pairs. It then generates revision items from Repository to Database, sets Database
 * comparison mode and finishes with a database comparison through the injected DatabaseComparer.
 * CreateTasks builds the four steps in the same order Execute uses them, and the fields carry them
 * between the two calls.
 */
using System.Runtime.CompilerServices;
using Devart.SytaTor.SourceControl;
using System.Collections.Generic;
using Devart.SytaTor.Compare;
using TaskProgressModel;
using App.Services;
using vD2u6yh5GnpXnA8wecc;
using wtkCdOAcxBsrgdpY8a;
using EVeaRn4Jgfx3vSSOJa;
using I33iNMhypN2NDABk94J;
using Comparison;
using ComparisonWorkflows;
using MetadataFactories;
using Tasks.SimpleObjects;
using k8RpBxCtcehh2eLlOO;
using ttX9DIH5oooOY83OgU;

namespace lctMnet3tgJ8yRgMsJP
{
	class RepositoryCompareJob : Tasks.Runners.TaskRunnerBase
	{
		private DatabaseComparer databaseComparer;
		private SyncStep compareStep;
		private SyncStep generateStep;
		private SyncStep applyStep;
		private SyncStep databaseCompareStep;

		public RepositoryCompareJob(TaskContext context, ServiceContext serviceContext, DatabaseComparer comparer)
			: base(context, serviceContext)
		{
			databaseComparer = comparer;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override AlgorithmType GetTaskKind()
		{
			return AlgorithmType.Compare;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void CreateTasks(List<ITaskItem> tasks)
		{
			compareStep = new SyncStep(ServiceKey.Compare, ComparisonSide.Repository,
				ComparisonSide.Database, GetProgress());

			generateStep = new SyncStep(ServiceKey.Generate, ComparisonSide.Repository,
				ComparisonSide.Database, GetProgress());

			applyStep = new SyncStep(ServiceKey.Apply, ComparisonSide.Database,
				ComparisonSide.None, GetProgress());

			databaseCompareStep = new SyncStep(AlgorithmType.DatabaseCompare, ComparisonSide.LocalFolder,
				ComparisonSide.None, GetProgress());

			tasks.Add(compareStep);
			tasks.Add(generateStep);
			tasks.Add(applyStep);
			tasks.Add(databaseCompareStep);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void Execute(ActionParameters parameters)
		{
			IComparisonResult result = ComparisonCommands.CompareObjects(
				GetOptions().GetSourceReader().ReadObjects(), GetOptions().GetReader().ReadObjects(),
				GetOptions().GetRegistry(), parameters.GetCancellationToken(), compareStep);
			// filtered is the same reference as result, so whatever FilterComparisonResult changes
			// in it is seen by GenerateRevisionItems below.
			IComparisonResult filtered = result;
			// The cast throws InvalidCastException unless parameters is a SimpleObjectTask. When
			// GetObjects returns null, the context's selected items are used instead.
			IEnumerable<ComparisonStates.ComparisonPair> objects = ((SimpleObjectTask)parameters).GetObjects()
				?? GetContext().GetSelectedItems();
			MetadataProviderFactory.FilterComparisonResult(filtered, objects);
			ComparisonCommands.GenerateRevisionItems(result, ComparisonSide.Repository, ComparisonSide.Database,
				GetOptions().GetRegistry(), parameters.GetCancellationToken(), generateStep);
			ComparisonCommands.SetComparisonMode(ComparisonSide.Database, GetOptions().GetRegistry(),
				parameters.GetCancellationToken(), applyStep);

			// Runs last, after Database mode is set, using the step added fourth in CreateTasks.
			databaseComparer.Run(parameters, databaseCompareStep);
		}
	}
}
