/*
 * Extends the base schema comparison with one trailing step. CreateTasks appends a DatabaseCompare
 * step after the base steps. Execute runs the base work first and then hands that step to the
 * injected DatabaseComparer.
 */
using System.Runtime.CompilerServices;
using System.Collections.Generic;
using TaskProgressModel;
using App.Services;
using vD2u6yh5GnpXnA8wecc;
using wtkCdOAcxBsrgdpY8a;
using I33iNMhypN2NDABk94J;
using Comparison;
using ComparisonActions;
using k8RpBxCtcehh2eLlOO;
using ttX9DIH5oooOY83OgU;

namespace SyncJobsExtra
{
	class ExtraStepJob : SchemaComparisonAction
	{
		private SyncStep extraStep;
		private DatabaseComparer databaseComparer;

		public ExtraStepJob(TaskContext context, ServiceContext serviceContext, DatabaseComparer comparer)
			: base(context, serviceContext)
		{
			databaseComparer = comparer;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void CreateTasks(List<ITaskItem> tasks)
		{
			base.CreateTasks(tasks);
			extraStep = new SyncStep(AlgorithmType.DatabaseCompare,
				ComparisonSide.None, ComparisonSide.None, GetProgress());
			tasks.Add(extraStep);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void Execute(ActionParameters parameters)
		{
			base.Execute(parameters);
			// Depends on CreateTasks having run, since extraStep is only assigned there.
			databaseComparer.Run(parameters, extraStep);
		}
	}
}
