/*
 * Compares the objects read by the scope's reader against those from its source reader, building
 * its own progress step from GetStatus. ReadResult then sorts each compared object into the
 * context's changed or skipped list by its comparison state.
 */
using System.Runtime.CompilerServices;
using Devart.SytaTor;
using Devart.SytaTor.Compare;
using App.Services;
using vD2u6yh5GnpXnA8wecc;
using EVeaRn4Jgfx3vSSOJa;
using I33iNMhypN2NDABk94J;
using App.Tasks;
using System.Threading;
using ComparisonWorkflows;
using ttX9DIH5oooOY83OgU;

namespace SyncJobsReadOnly
{
	class ReadOnlyCompareJob : TaskBase
	{
		public ReadOnlyCompareJob(TaskContext context, ServiceContext serviceContext)
			: base(context, serviceContext)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void Execute(CancellationToken token)
		{
			SyncStep step = new SyncStep(ServiceKey.Compare, ComparisonSide.Database, ComparisonSide.Repository, GetStatus());
			IComparisonResult result = ComparisonCommands.CompareObjects(GetScope().GetReader().ReadObjects(), GetScope().GetSourceReader().ReadObjects(), GetScope().GetRegistry(), token, step);
			ReadResult(result);
			result.TryDispose();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void ReadResult(IComparisonResult comparisonResultDbSf)
		{
			// A state outside the two case groups adds nothing to either list.
			foreach (IComparisonObject comparisonObject in comparisonResultDbSf.ComparisonObjects)
			{
				switch (comparisonObject.State)
				{
					// Missing, Different and NotMatching go to the changed list. The fix, ignore
					// and trigger states go to the skipped list. Each object is wrapped in a new
					// ComparisonPair.
					case ComparisonState.Missing:
					case ComparisonState.Different:
					case ComparisonState.NotMatching:
						GetContext().GetChangedItems().Add(new ComparisonStates.ComparisonPair(comparisonObject));
						break;
					case ComparisonState.DifferentInFix:
					case ComparisonState.MissingInFix:
					case ComparisonState.SkippedInIgnore:
					case ComparisonState.TriggerDifferent:
						GetContext().GetSkippedItems().Add(new ComparisonStates.ComparisonPair(comparisonObject));
						break;
				}
			}
		}
	}
}
