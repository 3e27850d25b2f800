/*
 * Refreshes comparison state by running two independent branches at the same time and then a
 * read-only compare. The database branch sets Database comparison mode. The repository branch
 * executes an operation and then sets Repository mode. Execute waits for both branches before
 * resolving a ReadOnlyCompareJob from the registry and running it with the last step. CreateTasks
 * must run before Execute because the four step fields are assigned there.
 */
using System.Runtime.CompilerServices;
using Devart.SytaTor.SourceControl;
using System.Collections.Generic;
using TaskProgressModel;
using App.Services;
using vD2u6yh5GnpXnA8wecc;
using wtkCdOAcxBsrgdpY8a;
using EVeaRn4Jgfx3vSSOJa;
using I33iNMhypN2NDABk94J;
using SyncJobsReadOnly;
using ComparisonWorkflows;
using k8RpBxCtcehh2eLlOO;
using ttX9DIH5oooOY83OgU;
using System.Threading;

namespace SyncJobsParallel
{
	class ParallelSyncJob : Tasks.Runners.TaskRunnerBase
	{
		private SyncStep databaseModeStep;
		private SyncStep operationStep;
		private SyncStep repositoryModeStep;
		private SyncStep readOnlyCompareStep;

		public ParallelSyncJob(TaskContext context, ServiceContext serviceContext)
			: base(context, serviceContext)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override AlgorithmType GetTaskKind()
		{
			return AlgorithmType.Refresh;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void CreateTasks(List<ITaskItem> tasks)
		{
			databaseModeStep = new SyncStep(ServiceKey.Apply, ComparisonSide.Database,
				ComparisonSide.None, GetProgress());
			operationStep = new SyncStep(ServiceKey.Execute, ComparisonSide.Repository,
				ComparisonSide.None, GetProgress());
			repositoryModeStep = new SyncStep(ServiceKey.Apply, ComparisonSide.Repository,
				ComparisonSide.None, GetProgress());
			readOnlyCompareStep = new SyncStep(ServiceKey.ReadOnlyCompare, ComparisonSide.None,
				ComparisonSide.None, GetProgress());

			// Steps are listed in operation, repository, database, read-only order, which differs
			// from the order the fields are created.
			tasks.Add(operationStep);
			tasks.Add(repositoryModeStep);
			tasks.Add(databaseModeStep);
			tasks.Add(readOnlyCompareStep);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void Execute(ActionParameters parameters)
		{
			// The changed, selected and skipped lists are emptied before any step runs, so nothing
			// left from an earlier run survives into this one.
			GetContext().GetChangedItems().Clear();
			GetContext().GetSelectedItems().Clear();
			GetContext().GetSkippedItems().Clear();
			var databaseTask = new System.Threading.Tasks.Task(() => ComparisonCommands.SetComparisonMode(ComparisonSide.Database,
				GetOptions().GetRegistry(), parameters.GetCancellationToken(), databaseModeStep),
					parameters.GetCancellationToken());

			// Inside this task the operation finishes before Repository mode is set; only the two
			// tasks run concurrently with each other.
			var repositoryTask = new System.Threading.Tasks.Task(() =>
				{
					ComparisonCommands.ExecuteOperation(GetOptions().GetRegistry(), parameters.GetCancellationToken(), operationStep);
					ComparisonCommands.SetComparisonMode(ComparisonSide.Repository, GetOptions().GetRegistry(),
						parameters.GetCancellationToken(), repositoryModeStep);
				}, parameters.GetCancellationToken());

			// Both tasks are created but not yet started, so a cancellation already requested
			// throws here and neither task runs.
			parameters.GetCancellationToken().ThrowIfCancellationRequested();

			databaseTask.Start();
			repositoryTask.Start();

			// If either task faults or is canceled, WaitAll throws an AggregateException and the
			// read-only compare is never reached.
			System.Threading.Tasks.Task.WaitAll(databaseTask, repositoryTask);

			parameters.GetCancellationToken().ThrowIfCancellationRequested();

			RunReadOnlyCompare(readOnlyCompareStep, parameters.GetCancellationToken());
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void RunReadOnlyCompare(SyncStep step, CancellationToken token)
		{
			ReadOnlyCompareJob job = (ReadOnlyCompareJob)GetOptions().GetRegistry().Resolve(ServiceKey.ReadOnlyCompare);
			try
			{
				job.Run(token, step);
			}
			finally
			{
				// The resolved job is released in finally, so it goes back to the registry even
				// when Run throws or is canceled.
				GetOptions().GetRegistry().Release(job);
			}
		}
	}
}
