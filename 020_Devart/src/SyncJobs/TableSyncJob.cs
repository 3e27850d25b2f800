/*
 * Runs a three-step pass over skipped comparison pairs whose ignore state is set. CreateTasks
 * registers compare, generate and apply steps only when such a pair exists. Execute repeats that
 * check, takes those pairs' target objects out of the context's skipped list and compares them
 * against an empty object list. It then generates revision items from the Database side toward
 * LocalFolder and sets LocalFolder comparison mode. Execute uses the step fields that CreateTasks
 * assigns, so CreateTasks must run first.
 */
using System.Runtime.CompilerServices;
using Devart.SytaTor.SourceControl;
using System.Collections.Generic;
using Devart.SytaTor;
using TaskProgressModel;
using App.Services;
using vD2u6yh5GnpXnA8wecc;
using wtkCdOAcxBsrgdpY8a;
using EVeaRn4Jgfx3vSSOJa;
using I33iNMhypN2NDABk94J;
using ComparisonWorkflows;
using k8RpBxCtcehh2eLlOO;
using ttX9DIH5oooOY83OgU;

namespace SyncJobs
{
	class TableSyncJob : Tasks.Runners.TaskRunnerBase
	{
		private SyncStep compareStep;
		private SyncStep generateStep;
		private SyncStep applyStep;

		public TableSyncJob(TaskContext context, ServiceContext serviceContext)
			: base(context, serviceContext)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override AlgorithmType GetTaskKind()
		{
			return AlgorithmType.TableSync;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void CreateTasks(List<ITaskItem> tasks)
		{
			// With no flagged pair, no step is created or added and the three fields stay null.
			if (HasIgnoredItems())
			{
				compareStep = new SyncStep(ServiceKey.Compare, ComparisonSide.Database, ComparisonSide.LocalFolder, GetProgress());
				generateStep = new SyncStep(ServiceKey.Generate, ComparisonSide.Database, ComparisonSide.LocalFolder, GetProgress());
				applyStep = new SyncStep(ServiceKey.Apply, ComparisonSide.LocalFolder, ComparisonSide.None, GetProgress());
				tasks.Add(compareStep);
				tasks.Add(generateStep);
				tasks.Add(applyStep);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void Execute(ActionParameters parameters)
		{
			if (HasIgnoredItems())
			{
				// Arguments are evaluated before the call, so TakeIgnoredObjects has already
				// removed the flagged pairs from the skipped list when the comparison starts. The
				// comparison result feeds GenerateRevisionItems directly.
				ComparisonCommands.GenerateRevisionItems(ComparisonCommands.CompareObjects(new List<IDbObject>(), TakeIgnoredObjects(), GetOptions().GetRegistry(), parameters.GetCancellationToken(),
					compareStep), ComparisonSide.Database, ComparisonSide.LocalFolder, GetOptions().GetRegistry(),
					parameters.GetCancellationToken(), generateStep);

				ComparisonCommands.SetComparisonMode(ComparisonSide.LocalFolder, GetOptions().GetRegistry(), parameters.GetCancellationToken(), applyStep);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool HasIgnoredItems()
		{
			for (int i = 0; i < GetContext().GetSkippedItems().Count; i++)
			{
				if (GetContext().GetSkippedItems()[i].GetIgnoreState())
				{
					return true;
				}
			}
			return false;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private IList<IDbObject> TakeIgnoredObjects()
		{
			IList<IDbObject> objects = new List<IDbObject>();
			for (int i = 0; i < GetContext().GetSkippedItems().Count; i++)
			{
				ComparisonStates.ComparisonPair pair = GetContext().GetSkippedItems()[i];
				if (pair.GetIgnoreState())
				{
					objects.Add(pair.GetTarget());
					// Decrementing i after RemoveAt keeps the next pair from being skipped. With
					// [A flagged, B], A is removed at index 0 and i drops to -1. The loop raises i
					// to 0 and B is checked. Count is read again on every pass, so the bound
					// shrinks with each removal.
					GetContext().GetSkippedItems().RemoveAt(i--);
				}
			}
			return objects;
		}
	}
}
